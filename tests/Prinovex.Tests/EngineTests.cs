/*
 * Tests two image operations of the model: a two-page TIFF written from PNG files and read back
 * page by page, and the diff engine's output for a black before image and a white after image of
 * different sizes. The TIFF test checks page count, page sizes and colour; the diff test checks
 * the output size and one pixel read straight from the returned bitmap memory.
 */
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using Prinovex.Model;
using Prinovex.Model.PDFConvert;
using Xunit;

namespace Prinovex.Tests
{
    public class EngineTests
    {
        [Fact]
        public void TIFFConverterWritesAndReadsBackTwoPages()
        {
            var dir = TestFiles.TempDir();
            TestFiles.Png(Path.Combine(dir, "0.png"), 60, 80, Brushes.Red);
            TestFiles.Png(Path.Combine(dir, "1.png"), 80, 60, Brushes.Blue);
            var tiff = Path.Combine(dir, "out.tif");

            // A page count of 2 is passed, and the test expects 0.png and 1.png from the directory
            // to become the two pages.
            Assert.True(new TIFFConverter(tiff).asyncConvertImage2TIFF(tiff, dir, 2).Result);

            using (var converter = new TIFFConverter(tiff))
            {
                Assert.Equal(2, converter.getNumOfPages());
                var expected = new[] { new System.Drawing.Size(60, 80), new System.Drawing.Size(80, 60) };
                // getPageSize takes no page index, so the test expects each pass to see the next
                // page: 60x80 first, then 80x60.
                for (var i = 0; i < 2; i++)
                {
                    var size = converter.getPageSize();
                    Assert.Equal(expected[i], new System.Drawing.Size(size.Width, size.Height));
                    var png = Path.Combine(dir, "page" + i + ".png");
                    Assert.True(converter.convertAndSaveToImage(size, png).Result);
                    using (var bmp = new Bitmap(png))
                    {
                        Assert.Equal(expected[i], bmp.Size);
                        // Point (10, 10) lies inside both images: it must be red on page 0 and
                        // blue on page 1.
                        Assert.Equal(i == 0 ? System.Drawing.Color.Red.ToArgb() : System.Drawing.Color.Blue.ToArgb(), bmp.GetPixel(10, 10).ToArgb());
                    }
                }
            }
        }

        [Fact]
        public void UpdateDiffImageReturnsThePlainDifferenceAtTheBeforeSize()
        {
            var dir = TestFiles.TempDir();
            var prev = TestFiles.Png(Path.Combine(dir, "prev.png"), 60, 80, Brushes.Black);
            var post = TestFiles.Png(Path.Combine(dir, "post.png"), 80, 60, Brushes.White);

            ImageDiffManager.initializeEngine();
            var color = new ColorInfo { prev = new RGB { r = 255 }, post = new RGB { b = 255 }, org_alpha = 1 };
            var size = new MSize();
            var diff = ImageDiffManager.Instance.UpdateDiffImage(prev, post, color, TransformInfo.Default, new DiffInfo(), false, true, ref size);

            Assert.True(diff.valid());
            // The result takes the before image's 60x80 size rather than the after image's 80x60,
            // and the ref size reports the same values.
            Assert.Equal(60, diff.Width);
            Assert.Equal(80, diff.Height);
            Assert.Equal(60, size.Width);
            Assert.Equal(80, size.Height);
            // The stand-in's handle is {int width, int height, RGBA pixels}; (10, 10) is ink on the before page only.
            var pixel = Marshal.ReadIntPtr(diff.HBitmap, 8) + (10 * 60 + 10) * 4;
            // Opaque pure red is color.prev, the colour for ink that appears only on the before
            // page.
            Assert.Equal(new byte[] { 255, 0, 0, 255 }, new[] { Marshal.ReadByte(pixel), Marshal.ReadByte(pixel, 1), Marshal.ReadByte(pixel, 2), Marshal.ReadByte(pixel, 3) });
            diff.dispose();
        }
    }
}
