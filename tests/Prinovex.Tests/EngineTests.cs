using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Prinovex.Model;
using Prinovex.Model.PDFConvert;
using Xunit;

namespace Prinovex.Tests
{
    public class EngineTests
    {
        static string tempDir()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        }

        static string page(string dir, string name, int w, int h, System.Drawing.Brush ink)
        {
            var path = Path.Combine(dir, name);
            using (var bmp = new Bitmap(w, h))
            {
                using (var g = Graphics.FromImage(bmp)) { g.Clear(System.Drawing.Color.White); g.FillRectangle(ink, 5, 5, 10, 10); }
                bmp.Save(path, ImageFormat.Png);
            }
            return path;
        }

        static System.Drawing.Size sizeOf(string png)
        {
            using (var bmp = new Bitmap(png)) { return bmp.Size; }
        }

        [Fact]
        public void ConvertPDF2ImageRendersEveryPageWithItsThumbnail()
        {
            var dir = tempDir();
            var pdf = Path.Combine(dir, "in.pdf");
            using (var stream = new FileStream(pdf, FileMode.Create))
            {
                var doc = new Document(PageSize.A4);
                PdfWriter.GetInstance(doc, stream);
                doc.Open();
                doc.Add(new Paragraph("before"));
                doc.SetPageSize(PageSize.A3.Rotate());
                doc.NewPage();
                doc.Add(new Paragraph("after"));
                doc.Close();
            }

            PDFConverter.initializeEngine();
            Assert.False(string.IsNullOrEmpty(GSPDFConverter.getVersion()));
            var count = -1;
            List<SizeEx> sizes = null;
            var thumbs = new List<string>();
            var converter = new PDFConverter
            {
                OnGetPageCount = n => count = n,
                OnGetPageSizes = s => sizes = s,
                OnCreatedImage = (thumb, i) => thumbs.Add(thumb),
            };
            converter.asyncConvertPDF2Image(pdf).Wait();

            Assert.Equal(2, count);
            Assert.Equal(2, sizes.Count);
            Assert.Equal(2, thumbs.Count);
            for (var i = 0; i < 2; i++)
            {
                Assert.Equal(Path.Combine(Path.GetDirectoryName(thumbs[i]), "_" + i + ".png"), thumbs[i]);
                var image = sizeOf(Path.Combine(Path.GetDirectoryName(thumbs[i]), i + ".png"));
                Assert.Equal(sizes[i].Width, image.Width);
                Assert.Equal(sizes[i].Height, image.Height);
                Assert.Equal(180, System.Math.Max(sizeOf(thumbs[i]).Width, sizeOf(thumbs[i]).Height));
            }
            Assert.True(sizes[1].Width > sizes[1].Height);
            Directory.Delete(Path.GetDirectoryName(thumbs[0]), true);
        }

        [Fact]
        public void TIFFConverterWritesAndReadsBackTwoPages()
        {
            var dir = tempDir();
            page(dir, "0.png", 60, 80, Brushes.Red);
            page(dir, "1.png", 80, 60, Brushes.Blue);
            var tiff = Path.Combine(dir, "out.tif");

            Assert.True(new TIFFConverter(tiff).asyncConvertImage2TIFF(tiff, dir, 2).Result);

            using (var converter = new TIFFConverter(tiff))
            {
                Assert.Equal(2, converter.getNumOfPages());
                var expected = new[] { new System.Drawing.Size(60, 80), new System.Drawing.Size(80, 60) };
                for (var i = 0; i < 2; i++)
                {
                    var size = converter.getPageSize();
                    Assert.Equal(expected[i], new System.Drawing.Size(size.Width, size.Height));
                    var png = Path.Combine(dir, "page" + i + ".png");
                    Assert.True(converter.convertAndSaveToImage(size, png).Result);
                    using (var bmp = new Bitmap(png))
                    {
                        Assert.Equal(expected[i], bmp.Size);
                        Assert.Equal(i == 0 ? System.Drawing.Color.Red.ToArgb() : System.Drawing.Color.Blue.ToArgb(), bmp.GetPixel(10, 10).ToArgb());
                    }
                }
            }
        }

        [Fact]
        public void UpdateDiffImageReturnsThePlainDifferenceAtTheBeforeSize()
        {
            var dir = tempDir();
            var prev = page(dir, "prev.png", 60, 80, Brushes.Black);
            var post = page(dir, "post.png", 80, 60, Brushes.White);

            ImageDiffManager.initializeEngine();
            var color = new ColorInfo { prev = new RGB { r = 255 }, post = new RGB { b = 255 }, org_alpha = 1 };
            var size = new MSize();
            var diff = ImageDiffManager.Instance.UpdateDiffImage(prev, post, color, TransformInfo.Default, new DiffInfo(), false, true, ref size);

            Assert.True(diff.valid());
            Assert.Equal(60, diff.Width);
            Assert.Equal(80, diff.Height);
            Assert.Equal(60, size.Width);
            Assert.Equal(80, size.Height);
            // The stand-in's handle is {int width, int height, RGBA pixels}; (10, 10) is ink on the before page only.
            var pixel = Marshal.ReadIntPtr(diff.HBitmap, 8) + (10 * 60 + 10) * 4;
            Assert.Equal(new byte[] { 255, 0, 0, 255 }, new[] { Marshal.ReadByte(pixel), Marshal.ReadByte(pixel, 1), Marshal.ReadByte(pixel, 2), Marshal.ReadByte(pixel, 3) });
            diff.dispose();
        }
    }
}
