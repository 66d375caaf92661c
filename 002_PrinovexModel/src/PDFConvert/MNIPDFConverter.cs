/*
 * Declares a disposable contract for loading PDF pages as ImageMagick images, saving them as image
 * files, and combining a counted set of images into a PDF.
 */
using ImageMagick;

namespace Prinovex.Model.PDFConvert
{
    public interface MNIPDFConverter : System.IDisposable
    {
        MSize getPageSize(MagickImage page_obj);
        int getNumOfPages();

        MagickImage loadPage(int page);
        void disposePageObj(MagickImage page_obj);
        bool savePage2Image(MagickImage page_obj, MSize size, string out_fname);
        bool saveImages2PDF(string pdf_path, string image_path, int image_count);
    }
}
