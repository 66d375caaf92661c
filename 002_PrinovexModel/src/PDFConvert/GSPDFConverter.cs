/*
 * Manages the lifetime of one native PDF converter handle from PrinovexEngineCore.dll, and
 * forwards page queries, page rendering and image-to-PDF saving to it. The constructor creates the
 * handle and loads the PDF path into it. Dispose, whether called directly or from the finalizer,
 * finalizes and then destroys the handle before zeroing it, so a second release does nothing.
 * Static helpers wrap engine-wide setup, version lookup, an install check, and a page count that
 * runs on a thread-pool thread.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

using System.Threading.Tasks;

namespace Prinovex.Model.PDFConvert
{
    /// <summary>
    /// Wraps one native converter handle for one PDF path. Every instance method forwards that
    /// handle. After Dispose, or after a failed create or load, the handle passed on is IntPtr.Zero.
    /// </summary>
    public class GSPDFConverter : IPDFConverter, IDisposable
    {
        #region ネイティブメソッド

        [DllImport("PrinovexEngineCore.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void initializeGSEngine();

        [DllImport("PrinovexEngineCore.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void finalizeGSEngine();

        [DllImport("PrinovexEngineCore.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr createGSPDFConverter();

        [DllImport("PrinovexEngineCore.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void disposeGSPDFConverter(IntPtr converter);

        [DllImport("PrinovexEngineCore.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool initializeGSPDFConverter(IntPtr converter, string pdf_path);

        [DllImport("PrinovexEngineCore.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void finalizeGSPDFConverter(IntPtr converter);

        [DllImport("PrinovexEngineCore.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern MSize getPageSizeFromGSPDFConverter(IntPtr converter);

        [DllImport("PrinovexEngineCore.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int getNumOfPagesFromGSPDFConverter(IntPtr converter);

        [DllImport("PrinovexEngineCore.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr loadPageFromGSPDFConverter(IntPtr converter, int page);

        [DllImport("PrinovexEngineCore.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void disposePageObjFromGSPDFConverter(IntPtr converter, IntPtr page_obj);

        [DllImport("PrinovexEngineCore.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool savePage2ImageFromGSPDFConverter(IntPtr converter, IntPtr page_obj, [In] MSize size, string out_fname, int selected_dpi);

        [DllImport("PrinovexEngineCore.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool saveImages2PDFFromGSPDFConverter(IntPtr converter, string pdf_path, string image_path, int image_count);

        [DllImport("PrinovexEngineCore.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        private static extern string getVersionGSPDFConverter();

        #endregion

        #region プロパティ

        /// <summary>
        /// Zero whenever no usable converter exists; both Dispose and the page-count guard test for
        /// that value.
        /// </summary>
        private IntPtr NativeConverter { get; set; }

        #endregion

        #region メソッド

        /// <summary>
        /// These engine-wide calls are separate from any converter handle, and they give the caller
        /// no result to check.
        /// </summary>
        public static void initializeEngine() { initializeGSEngine(); }
        public static void finalizeEngine() { finalizeGSEngine(); }
        public static string getVersion() { return getVersionGSPDFConverter(); }

        /// <summary>
        /// Reports only whether the native side can create a converter. A nonzero handle is
        /// finalized and destroyed at once, without loading any PDF, and true is returned.
        /// </summary>
        public static bool checkInstall()
        {
            var instance = createGSPDFConverter();
            if (instance == IntPtr.Zero) return false;
            finalizeGSPDFConverter(instance);
            disposeGSPDFConverter(instance);
            instance = IntPtr.Zero;
            return true;
        }

        #region 構築(Constructor)/解体(Destructor)

        public GSPDFConverter(string pdf_path)
        {
            // If creation yields a zero handle, the path is never loaded and the instance keeps
            // the zero handle. A PDF that fails to load releases the handle the same way.
            NativeConverter = createGSPDFConverter();
            if (NativeConverter != IntPtr.Zero && !initializeGSPDFConverter(NativeConverter, pdf_path))
            {
                Dispose();
            }
        }

        ~GSPDFConverter() { Dispose(false); }

        public void Dispose() { Dispose(true); }

        /// <summary>
        /// Releases the native handle on both the explicit path and the finalizer path, finalizing
        /// before destroying. Only the explicit path suppresses finalization, so an instance
        /// disposed by hand, including by a failed constructor, is not finalized again.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (NativeConverter != IntPtr.Zero)
            {
                finalizeGSPDFConverter(NativeConverter);
                disposeGSPDFConverter(NativeConverter);
                NativeConverter = IntPtr.Zero;
            }

            if (disposing)
            {
                GC.SuppressFinalize(this);
            }
        }

        #endregion
        public MSize getPageSize()
        {
            return getPageSizeFromGSPDFConverter(NativeConverter);
        }
        public int getNumOfPages()
        {
            // -1, as for an unreadable PDF, when nothing is loaded.
            return NativeConverter == IntPtr.Zero ? -1 : getNumOfPagesFromGSPDFConverter(NativeConverter);
        }
        /// <summary>
        /// The returned page object goes back through disposePageObj on this same instance, which
        /// passes the same handle alongside it.
        /// </summary>
        public IntPtr loadPage(int page)
        {
            return loadPageFromGSPDFConverter(NativeConverter, page);
        }
        public void disposePageObj(IntPtr page_obj)
        {
            disposePageObjFromGSPDFConverter(NativeConverter, page_obj);
        }
        /// <summary>
        /// Passes 0 in the dpi position, while convertAndSaveToImage forwards the caller's
        /// selected_dpi.
        /// </summary>
        public bool savePage2Image(IntPtr page_obj, MSize size, string out_fname)
        {
            return savePage2ImageFromGSPDFConverter(NativeConverter, page_obj, size, out_fname, 0);
        }
        /// <summary>
        /// Renders on a thread-pool thread with a zero page object instead of one from loadPage.
        /// The handle is read when the task runs, not when this method is called.
        /// </summary>
        public async Task<bool> convertAndSaveToImage(MSize size, string out_fname, int selected_dpi)
        {
            return await Task.Run(() => { return savePage2ImageFromGSPDFConverter(NativeConverter, IntPtr.Zero, size, out_fname, selected_dpi); });
        }

        /// <summary>
        /// Passes the target pdf_path, image_path and image_count to the native side unchanged;
        /// none of them is checked here.
        /// </summary>
        public bool saveImages2PDF(string pdf_path, string image_path, int image_count)
        {
            return saveImages2PDFFromGSPDFConverter(NativeConverter, pdf_path, image_path, image_count);
        }

        /// <summary>
        /// PDFファイルのページ数を取得
        /// </summary>
        /// <param name="pdf_path"></param>
        /// <returns></returns>
        public static async Task<int> getPDFPageCountAsync(string pdf_path)
        {
            // A missing file yields 0, while a file that exists but fails to load yields -1
            // through getNumOfPages, so callers can tell the two cases apart.
            if (!File.Exists(pdf_path)) { return 0; }

            System.Diagnostics.Trace.WriteLine("PDFのページ数を取得: " + pdf_path);

            return await Task.Run(() =>
            {
                // The using block releases the native handle on the pool thread before the count
                // is returned, including when the PDF failed to load.
                using (var converter = new GSPDFConverter(pdf_path))
                {
                    return converter.getNumOfPages();
                }
            }
            );
        }

        #endregion
    }
}
