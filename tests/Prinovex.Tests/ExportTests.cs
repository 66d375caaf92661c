/*
 * Tests export to PDF and the JSON data entry of the work file. The export test writes a two-page
 * PDF from diff PNGs with a logo and checks each page size. It also checks that the source PNGs
 * are left untouched, then exports again for a single page index and confirms that only that page
 * changes. The data test packs the serialized PDFDiffData into a zip as an entry named "data",
 * reads it back, and compares the whole JSON plus selected page fields.
 */
using System.Drawing;
using System.Linq;
using System.IO;
using System.IO.Compression;
using iTextSharp.text.pdf;
using Prinovex.Model;
using Prinovex.Model.Data;
using SydeNex;
using Xunit;

namespace Prinovex.Tests
{
    /// <summary>
    /// Export (MainPresenter.saveImage2PDF) and the work file's data entry (savePDFData / openFromPrinovexFile).
    /// </summary>
    public class ExportTests
    {
        [Fact]
        public void ExportWritesEveryPageWithTheLogoAndAOnePageExportReplacesOnlyThatPage()
        {
            var dir = TestFiles.TempDir();
            var data = new PDFDiffData { DiffDirPath = dir, DiffPageCount = 2 };
            // Page 0 is A4 portrait with a 160x240 image; page 1 is A3 turned to landscape with a
            // 240x160 image, matching the PNGs written below.
            data.addPageInfo(0, new MSize(160, 240), new MSize(160, 240), iTextSharp.text.PageSize.A4, DiffStatus.DiffExists, false, 0, 80.0f);
            data.addPageInfo(1, new MSize(240, 160), new MSize(240, 160), iTextSharp.text.PageSize.A3.Rotate(), DiffStatus.DiffExists, false, 0, 80.0f);
            TestFiles.Png(Path.Combine(dir, "0.png"), 160, 240, Brushes.White);
            TestFiles.Png(Path.Combine(dir, "1.png"), 240, 160, Brushes.White);
            var pdf = Path.Combine(dir, "out.pdf");
            var logo = new Bitmap(40, 10);
            using (var g = Graphics.FromImage(logo)) { g.Clear(Color.Black); }

            // No page index is passed, so every page is written.
            Assert.True(new PDFConverter().asyncConvertImage2PDF(pdf, data.getOutputPDFData(), logo).Result);

            var reader = new PdfReader(pdf);
            Assert.Equal(2, reader.NumberOfPages);
            // A4 is 595 points wide, and the rotated A3 page's width equals A3's height.
            Assert.Equal(595, (int)reader.GetPageSizeWithRotation(1).Width);
            Assert.Equal((int)iTextSharp.text.PageSize.A3.Height, (int)reader.GetPageSizeWithRotation(2).Width);
            reader.Close();
            // The logo goes on a copy: the diff image itself stays as it was.
            using (var diff = new Bitmap(Path.Combine(dir, "0.png")))
            {
                // Point (140, 238) is near the bottom-right corner of the 160x240 diff image; it
                // is still white after export.
                Assert.Equal(Color.White.ToArgb(), diff.GetPixel(140, 238).ToArgb());
            }
            // Export leaves no extra files in the diff directory, only the two PNGs and the PDF.
            Assert.Equal(new[] { "0.png", "1.png", "out.pdf" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n));

            // Both pages are set to A5, but only zero-based index 1 is passed, so page 1 stays 595
            // wide and only page 2 becomes A5.
            data.PageInfoList[0].OutputSize = iTextSharp.text.PageSize.A5;
            data.PageInfoList[1].OutputSize = iTextSharp.text.PageSize.A5;
            Assert.True(new PDFConverter().asyncConvertImage2PDF(pdf, data.getOutputPDFData(), logo, 1).Result);

            reader = new PdfReader(pdf);
            Assert.Equal(2, reader.NumberOfPages);
            Assert.Equal(595, (int)reader.GetPageSizeWithRotation(1).Width);
            Assert.Equal((int)iTextSharp.text.PageSize.A5.Width, (int)reader.GetPageSizeWithRotation(2).Width);
            reader.Close();
            Directory.Delete(dir, true);
        }

        [Fact]
        public void TheWorkFilesDataEntryReadsBackAsTheDiffDataWithItsPages()
        {
            var dir = TestFiles.TempDir();
            // The paths are relative names, as kept inside a work file, not absolute paths on
            // disk.
            var data = new PDFDiffData { DiffDirPath = "diff", DiffPageCount = 2, LastIndex = 1 };
            data.Prev.DirPath = "prev";
            data.Prev.FileName = "before.pdf";
            data.Post.DirPath = "post";
            data.GrayScale = true;
            // The before size (100x200) and after size (98x200) differ, and the cover level is 2;
            // page 0 is later read back for its cover level and diff flag.
            data.addPageInfo(0, new MSize(100, 200), new MSize(98, 200), iTextSharp.text.PageSize.A4, DiffStatus.DiffExists, true, 2, 60.0f);
            var info = data.addPageInfo(1, new MSize(200, 100), new MSize(200, 100), iTextSharp.text.PageSize.A4.Rotate(), DiffStatus.PrevOnly, false, 0, 80.0f);
            info.IsAutoScaled = true;
            info.IsBlurUsed = true;
            // The transform is changed on a clone and then applied through setTransform, so the
            // page sees the new scaled size and angle as one change.
            var transform = info.Transform.clone();
            transform.scaled_size(210, 105);
            transform.Angle = 0.5f;
            info.setTransform(transform);
            info.Rects = new[] { new MRect { x0 = 10, y0 = 20, x1 = 30, y1 = 40 } };

            // As savePDFData writes it and ZipFile.CreateFromDirectory packs it.
            var cache = Directory.CreateDirectory(Path.Combine(dir, "ZipCache")).FullName;
            File.WriteAllText(Path.Combine(cache, "data"), JsonEx.convertToJson(data) + "\n");
            var zip = Path.Combine(dir, "work.mii3");
            // CreateFromDirectory stores the directory's files at the archive root under their own
            // names, so the entry can be fetched as "data".
            ZipFile.CreateFromDirectory(cache, zip);

            PDFDiffData loaded;
            using (var archive = ZipFile.Open(zip, ZipArchiveMode.Read))
            using (var reader = new StreamReader(archive.GetEntry("data").Open()))
            {
                loaded = JsonEx.convertFromJson<PDFDiffData>(reader.ReadToEnd());
            }

            // Comparing the full JSON covers every serialized field; the asserts that follow pin
            // particular values so a change in them is named directly.
            Assert.Equal(JsonEx.convertToJson(data), JsonEx.convertToJson(loaded));
            Assert.Equal(2, loaded.DiffPageCount);
            Assert.Equal(1, loaded.LastIndex);
            Assert.Equal("prev", loaded.Prev.DirPath);
            Assert.Equal("before.pdf", loaded.Prev.FileName);
            Assert.True(loaded.GrayScale);
            var page = loaded.PageInfoList[1];
            Assert.Equal(1, page.Index);
            Assert.True(page.IsAutoScaled);
            Assert.Equal(new MSize(210, 105), page.Transform.ScaledSize);
            Assert.Equal(0.5f, page.Transform.Angle);
            // The rotated A4 output size keeps A4's height as its width after the round trip.
            Assert.Equal(iTextSharp.text.PageSize.A4.Height, page.OutputSize.Width);
            Assert.Equal(30, page.Rects[0].x1);
            Assert.Equal(2, loaded.PageInfoList[0].CoverLevel);
            // Page 0 was added with DiffStatus.DiffExists, and HasDiff is expected to read back
            // true.
            Assert.True(loaded.PageInfoList[0].HasDiff);
            Directory.Delete(dir, true);
        }
    }
}
