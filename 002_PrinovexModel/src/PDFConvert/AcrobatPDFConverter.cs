/*
 * Wraps a native PDF converter in LanreToCore.dll through P/Invoke. The static engine calls are
 * kept apart from the per-instance native handle. Each instance creates a handle and loads one PDF
 * path into it. A page object from loadPage is passed to savePage2Image and released with
 * disposePageObj. Dispose or the finalizer tears the handle down once.
 */
using System;
using System.Runtime.InteropServices;

namespace Prinovex.Model.PDFConvert
{
    /// <summary>
    /// PDFを画像に変換するもの
    /// </summary>
    public class AcrobatPDFConverter : IPDFConverter, IDisposable
    {
        public static void initializeEngine()
        {
            initializeAcrobatEngine();
        }
        public static void finalizeEngine()
        {
            finalizeAcrobatEngine();
        }
        /// <summary>
        /// Each import uses Cdecl and default marshaling, so strings go out as ANSI and bool
        /// results are read as 4-byte Win32 BOOL values.
        /// </summary>
        [DllImport("LanreToCore.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void initializeAcrobatEngine();
        [DllImport("LanreToCore.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void finalizeAcrobatEngine();
        [DllImport("LanreToCore.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr createAcrobatPDFConverter();
        [DllImport("LanreToCore.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void disposeAcrobatPDFConverter(IntPtr converter);
        [DllImport("LanreToCore.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern bool initializeAcrobatPDFConverter(IntPtr converter, string pdf_path);
        [DllImport("LanreToCore.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void finalizeAcrobatPDFConverter(IntPtr converter);
        [DllImport("LanreToCore.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern MSize getPageSizeFromAcrobatPDFConverter(IntPtr converter);
        [DllImport("LanreToCore.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int getNumOfPagesFromAcrobatPDFConverter(IntPtr converter);
        [DllImport("LanreToCore.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr loadPageFromAcrobatPDFConverter(IntPtr converter, int page);
        [DllImport("LanreToCore.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void disposePageObjFromAcrobatPDFConverter(IntPtr converter, IntPtr page_obj);
        [DllImport("LanreToCore.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern bool savePage2ImageFromAcrobatPDFConverter(IntPtr converter, IntPtr page_obj, MSize size, string out_fname);
        [DllImport("LanreToCore.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern bool saveImages2PDFFromAcrobatPDFConverter(IntPtr converter, string pdf_path, string image_path, int image_count);
        
        /// <summary>
        /// A zero handle means nothing is loaded, either because creation or loading failed or
        /// because Dispose already ran.
        /// </summary>
        private IntPtr NativeConverter { get; set; }

        public AcrobatPDFConverter(string pdf_path)
        {
            NativeConverter = createAcrobatPDFConverter();
            // If creation fails the handle stays zero, so the path is not loaded and Dispose skips
            // native cleanup. A PDF that fails to load releases the handle the same way.
            if (NativeConverter != IntPtr.Zero && !initializeAcrobatPDFConverter(NativeConverter, pdf_path))
            {
                // Calling the public Dispose here also runs GC.SuppressFinalize, so an instance
                // that failed to load never reaches the finalizer.
                Dispose();
            }
        }
        /// <summary>
        /// Runs native cleanup only when Dispose was never called, because a successful Dispose
        /// suppresses finalization.
        /// </summary>
        ~AcrobatPDFConverter()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
        }
        /// <summary>
        /// The native side is finalized before the handle is freed. Zeroing the handle afterwards
        /// makes any later call, from Dispose or the finalizer, skip native cleanup.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (NativeConverter != IntPtr.Zero)
            {
                finalizeAcrobatPDFConverter(NativeConverter);
                disposeAcrobatPDFConverter(NativeConverter);
                NativeConverter = IntPtr.Zero;
            }
            // GC.SuppressFinalize is called only on the explicit path, since a running finalizer
            // has nothing left to suppress.
            if (disposing)
            {
                GC.SuppressFinalize(this);
            }
        }
        /// <summary>
        /// Unlike getNumOfPages, this does not check the handle and forwards it directly.
        /// </summary>
        public MSize getPageSize()
        {
            return getPageSizeFromAcrobatPDFConverter(NativeConverter);
        }
        public int getNumOfPages()
        {
            // -1, as for an unreadable PDF, when nothing is loaded.
            return NativeConverter == IntPtr.Zero ? -1 : getNumOfPagesFromAcrobatPDFConverter(NativeConverter);
        }
        /// <summary>
        /// The returned IntPtr is a native page object that belongs to this converter, and it is
        /// passed back through disposePageObj to release it.
        /// </summary>
        public IntPtr loadPage(int page)
        {
            return loadPageFromAcrobatPDFConverter(NativeConverter, page);
        }
        public void disposePageObj(IntPtr page_obj)
        {
            disposePageObjFromAcrobatPDFConverter(NativeConverter, page_obj);
        }
        /// <summary>
        /// The size argument sets the output dimensions, and the bool reports whether the native
        /// write succeeded.
        /// </summary>
        public bool savePage2Image(IntPtr page_obj, MSize size, string out_fname)
        {
            return savePage2ImageFromAcrobatPDFConverter(NativeConverter, page_obj, size, out_fname);
        }
        public bool saveImages2PDF(string pdf_path, string image_path, int image_count)
        {
            return saveImages2PDFFromAcrobatPDFConverter(NativeConverter, pdf_path, image_path, image_count);
        }
    }
}
