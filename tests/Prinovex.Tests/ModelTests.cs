using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using iTextSharp.text.pdf;
using Prinovex.Model;
using Prinovex.Model.PDFConvert;
using Xunit;

namespace Prinovex.Tests
{
    public class ModelTests
    {
        static string page(string dir, int i, int w, int h)
        {
            var path = Path.Combine(dir, i + ".png");
            using (var bmp = new Bitmap(w, h))
            {
                using (var g = Graphics.FromImage(bmp)) { g.Clear(Color.White); g.FillRectangle(Brushes.Red, 5, 5, 10, 10); }
                bmp.Save(path, ImageFormat.Png);
            }
            return path;
        }

        [Fact]
        public void SaveImages2PDFWritesEveryPageAtItsOutputSize()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            var pdf = Path.Combine(dir, "out.pdf");
            var data = new List<PDFOutputData>
            {
                new PDFOutputData { OutputSize = iTextSharp.text.PageSize.A4, PagePath = page(dir, 0, 60, 80) },
                new PDFOutputData { OutputSize = iTextSharp.text.PageSize.A3.Rotate(), PagePath = page(dir, 1, 80, 60) },
            };

            Assert.True(new iTextPDFConverter(pdf).saveImages2PDF(pdf, data, null));

            var sizes = iTextPDFConverter.getPageSizes(pdf);
            Assert.Equal(2, sizes.Count);
            var reader = new PdfReader(pdf);
            Assert.Equal(2, reader.NumberOfPages);
            Assert.Equal(595, (int)reader.GetPageSizeWithRotation(1).Width);
            Assert.Equal((int)iTextSharp.text.PageSize.A3.Height, (int)reader.GetPageSizeWithRotation(2).Width);
            reader.Close();
        }
    }
}
