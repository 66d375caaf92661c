/*
 * Wraps one native TIFF converter handle behind the same converter interface as the PDF wrapper,
 * forwarding page size, page count, rendering and multi-image TIFF writing. The constructor
 * creates the handle and loads the TIFF path into it. That load returns nothing, so a created
 * handle is kept whatever the file holds. TIFF has no per-page objects, so loadPage and
 * disposePageObj do nothing, and rendering receives a zero page object. Static helpers count pages
 * and build a list of page sizes, falling back to A4 in each page's orientation.
 */
using iTextSharp.text;
using System;

using System.IO;
using System.Runtime.InteropServices;

using System.Collections.Generic;
using System.Threading.Tasks;
using SydeNex;

namespace Prinovex.Model.PDFConvert
{
    public class TIFFConverter : IPDFConverter, IDisposable
    {
        #region ネイティブメソッド

        [DllImport("PrinovexEngineCore.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void initializeTIFFConverter(IntPtr converter, string tiff_path);

        [DllImport("PrinovexEngineCore.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void finalizeTIFFConverter(IntPtr converter);

        [DllImport("PrinovexEngineCore.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr createTIFFConverter();

        [DllImport("PrinovexEngineCore.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void disposeTIFFConverter(IntPtr converter);

        [DllImport("PrinovexEngineCore.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern MSize getPageSizeFromTIFFConverter(IntPtr converter);

        [DllImport("PrinovexEngineCore.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int getNumOfPagesFromTIFFConverter(IntPtr converter);

        [DllImport("PrinovexEngineCore.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool savePage2ImageFromTIFFConverter(IntPtr converter, IntPtr page_obj, [In] MSize size, string out_fname);

        [DllImport("PrinovexEngineCore.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool saveImages2TIFFFromTIFFConverter(IntPtr converter, string tiff_path, string image_path, int image_count);

        #endregion

        #region プロパティ

        /// <summary>
        /// Zero only when creation failed or after Dispose; nothing in this class zeroes it for a
        /// bad file.
        /// </summary>
        private IntPtr NativeConverter { get; set; }

        #endregion

        #region メソッド

        #region 構築(Constructor)/解体(Destructor)

        public TIFFConverter(string tiff_path)
        {
            NativeConverter = createTIFFConverter();
            if (NativeConverter != IntPtr.Zero)
            {
                initializeTIFFConverter(NativeConverter, tiff_path);
            }
        }

        ~TIFFConverter() { Dispose(false); }

        public void Dispose() { Dispose(true); }

        /// <summary>
        /// Finalizes, then destroys the native handle and zeroes it, so repeated calls do nothing;
        /// GC.SuppressFinalize runs only on the explicit path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (NativeConverter != IntPtr.Zero)
            {
                finalizeTIFFConverter(NativeConverter);
                disposeTIFFConverter(NativeConverter);
                NativeConverter = IntPtr.Zero;
            }

            if (disposing)
            {
                GC.SuppressFinalize(this);
            }
        }

        #endregion

        public MSize getPageSize() { return getPageSizeFromTIFFConverter(NativeConverter); }

        /// <summary>
        /// Returns the native count as is; getTIFFPageCountAsync and getPageSizes use it for their
        /// result and their loop bound.
        /// </summary>
        public int getNumOfPages()
        {
            return getNumOfPagesFromTIFFConverter(NativeConverter);
        }

        /// <summary>
        /// There is no per-page native object for TIFF: pages are rendered in order, so this
        /// returns a zero page object.
        /// </summary>
        public IntPtr loadPage(int page)
        {
            return IntPtr.Zero;
        }

        /// <summary>
        /// There is nothing to release, since loadPage never hands out a native object.
        /// </summary>
        public void disposePageObj(IntPtr page_obj)
        {
        }

        public bool savePage2Image(IntPtr page_obj, MSize size, string out_fname)
        {
            return savePage2ImageFromTIFFConverter(NativeConverter, page_obj, size, out_fname);
        }

        /// <summary>
        /// Unlike the PDF version, this takes no dpi parameter; the zero page object is passed on a
        /// thread-pool thread.
        /// </summary>
        public async Task<bool> convertAndSaveToImage(MSize size, string out_fname)
        {
            return await Task.Run(() => { return savePage2ImageFromTIFFConverter(NativeConverter, IntPtr.Zero, size, out_fname); });
        }

        /// <summary>
        /// This instance's own handle is not used. The method builds a second converter on
        /// tiff_path, writes image_count images from image_path into that same tiff_path, and
        /// disposes the converter on the pool thread. When StringEx.empty reports tiff_path,
        /// ArgumentException is thrown before any task starts.
        /// </summary>
        public async Task<bool> asyncConvertImage2TIFF(string tiff_path, string image_path, int image_count)
        {
            if (StringEx.empty(tiff_path)) { throw new ArgumentException(); }

            return await Task.Run(() =>
            {
                using (var converter = new TIFFConverter(tiff_path))
                {
                    return converter.saveImages2PDF(tiff_path, image_path, image_count);
                }
            });
        }

        /// <summary>
        /// Despite the interface method name, this forwards to the TIFF-writing native call, with
        /// pdf_path serving as the TIFF destination.
        /// </summary>
        public bool saveImages2PDF(string pdf_path, string image_path, int image_count)
        {
            return saveImages2TIFFFromTIFFConverter(NativeConverter, pdf_path, image_path, image_count);
        }

        /// <summary>
        /// TIFFファイルのページ数を取得
        /// </summary>
        /// <param name="tiff_path"></param>
        /// <returns></returns>
        public static async Task<int> getTIFFPageCountAsync(string tiff_path)
        {
            // A missing file yields 0 without creating a native handle.
            if (!File.Exists(tiff_path)) { return 0; }

            return await Task.Run(() =>
            {
                using (var converter = new TIFFConverter(tiff_path))
                {
                    return converter.getNumOfPages();
                }
            }
            );
        }

        /// <summary>
        /// tiffファイルのページサイズを取得
        /// </summary>
        /// <param name="tiff_path"></param>
        /// <returns></returns>
        public static List<SizeEx> getPageSizes(string tiff_path)
        {
            var page_sizes = new List<SizeEx>();
            // A missing file gives an empty list, not an exception.
            if (!File.Exists(tiff_path)) { return page_sizes; }

            using (var converter = new TIFFConverter(tiff_path))
            {
                var page_count = converter.getNumOfPages();
                // getPageSize takes no page index, so the loop count decides only how many entries
                // are added.
                for (var i = 0; i < page_count; i++)
                {
                    var pdfsize = converter.getPageSize();
                    var size = iTextPDFConverter.getSize(pdfsize.Width, pdfsize.Height);

                    var result = SizeEx.Create(0, 0, ROTATE.TYPE.CLOCK_WISE_0);
                    // A4 fallback in the page's orientation: a square or portrait page gives 595 x
                    // 842 points, and a page of 800 x 600 gives 842 x 595.
                    result.Width = (int)(pdfsize.Width <= pdfsize.Height ? PageSize.A4.Width : PageSize.A4.Height);
                    result.Height = (int)(pdfsize.Width <= pdfsize.Height ? PageSize.A4.Height : PageSize.A4.Width);
                    // Every entry keeps CLOCK_WISE_0 rotation, whichever size is chosen.
                    result.RotateType = ROTATE.TYPE.CLOCK_WISE_0;
                    // A size found by getSize replaces the A4 fallback, with its dimensions
                    // truncated to int and turned back when it matched with its sides swapped.
                    if (size != null)
                    {
                        // For example, if getSize returns a 595 x 842 size with Item2 true, the
                        // entry becomes 842 x 595.
                        result.Width = (int)(size.Item2 ? size.Item1.Height : size.Item1.Width);
                        result.Height = (int)(size.Item2 ? size.Item1.Width : size.Item1.Height);
                    }

                    page_sizes.Add(result);
                }
            }

            return page_sizes;
        }
        #endregion
    }
}
