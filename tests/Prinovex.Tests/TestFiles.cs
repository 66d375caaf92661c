using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Prinovex.Tests
{
    /// <summary>
    /// Input that the tests make for themselves.
    /// </summary>
    static class TestFiles
    {
        public static string TempDir()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        }

        /// <summary>
        /// A white page image with a 10-pixel square of ink at (5, 5); a JPEG when the name ends in .jpg.
        /// </summary>
        public static string Png(string path, int w, int h, Brush ink)
        {
            using (var bmp = new Bitmap(w, h))
            {
                using (var g = Graphics.FromImage(bmp)) { g.Clear(Color.White); g.FillRectangle(ink, 5, 5, 10, 10); }
                bmp.Save(path, path.EndsWith(".jpg") ? ImageFormat.Jpeg : ImageFormat.Png);
            }
            return path;
        }

        /// <summary>
        /// A one-page A4 PDF holding the given text.
        /// </summary>
        public static string Pdf(string path, string text)
        {
            using (var stream = new FileStream(path, FileMode.Create))
            {
                var doc = new iTextSharp.text.Document(iTextSharp.text.PageSize.A4);
                iTextSharp.text.pdf.PdfWriter.GetInstance(doc, stream);
                doc.Open();
                doc.Add(new iTextSharp.text.Paragraph(text));
                doc.Close();
            }
            return path;
        }
    }
}
