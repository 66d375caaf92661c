/*
 * Contract for a PDF converter that works through opaque IntPtr page handles: a handle from
 * loadPage is passed to savePage2Image and released with disposePageObj. It also reports page
 * count and size and joins image files into a PDF.
 */
using System;
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;

using ImageMagick;

namespace Prinovex.Model.PDFConvert
{
    // 互換性を確保するため、インターフェースは用意するけど、
    // マルチページ対応のため、PDFそのものを引数にするため、
    // 保持するPDFの数は制限なしとする
    public interface IPDFConverter : IDisposable
    {
        MSize getPageSize();

        int getNumOfPages();

        IntPtr loadPage(int page);

        void disposePageObj(IntPtr page_obj);

        bool savePage2Image(IntPtr page_obj, MSize size, string out_fname);

        bool saveImages2PDF(string pdf_path, string image_path, int image_count);
    }
}
