using System.Collections.Generic;
using System.Drawing;
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Prinovex.Model;
using Prinovex.Model.Data;
using Prinovex.Model.Manager;
using Prinovex.Model.PDFConvert;
using Xunit;

namespace Prinovex.Tests
{
    /// <summary>
    /// Jobs 5 and 6: the pages the pairing dialog renders, the pairs it hands on and the paths the diff step uses.
    /// </summary>
    public class ThumbnailTests
    {
        /// <summary>
        /// Read through a stream: the config folder's backslash is mapped only for managed file access.
        /// </summary>
        static System.Drawing.Size sizeOf(string path)
        {
            using (var stream = File.OpenRead(path))
            using (var bmp = new Bitmap(stream))
            {
                return bmp.Size;
            }
        }

        /// <summary>
        /// The engine as the start loads it (the install check asks its version), then the routine with the
        /// dialog's callbacks, without the lists: counts, sizes and page folders, before then after.
        /// </summary>
        static (int[] counts, List<SizeEx>[] sizes, string[] dirs) pair(string prev, string post, PDFDiffData diff_data)
        {
            PDFConverter.initializeEngine();
            Assert.True(PDFConverter.checkInstall());
            PDFManager.resetInstance();
            var manager = PDFManager.Instance;
            manager.PDFDiffData = diff_data;
            var counts = new int[2];
            var sizes = new List<SizeEx>[2];
            var dirs = new string[2];
            manager.OnGetPrevCount = n => counts[0] = n;
            manager.OnGetPostCount = n => counts[1] = n;
            manager.OnGetPrevPageSizes = s => sizes[0] = s;
            manager.OnGetPostPageSizes = s => sizes[1] = s;
            manager.OnGetPrevTmpDirectoryPath = p => { dirs[0] = p; diff_data.Prev.DirPath = Path.GetFileName(p); };
            manager.OnGetPostTmpDirectoryPath = p => { dirs[1] = p; diff_data.Post.DirPath = Path.GetFileName(p); };
            var success = false;
            manager.OnGetSuccess = r => success = r;

            var finished = manager.startRoutine(prev, post).Wait(120000);
            manager.Cancel = !finished;
            Assert.True(finished);
            Assert.True(success);
            return (counts, sizes, dirs);
        }

        [Fact]
        public void PDFManagerRendersATIFFAndAPDFIntoThePagesOfTheDiffData()
        {
            var dir = TestFiles.TempDir();
            var pdf = Path.Combine(dir, "after.pdf");
            using (var stream = new FileStream(pdf, FileMode.Create))
            {
                var doc = new Document(PageSize.A4);
                PdfWriter.GetInstance(doc, stream);
                doc.Open();
                doc.Add(new Paragraph("1"));
                doc.SetPageSize(PageSize.A4.Rotate());
                doc.NewPage();
                doc.Add(new Paragraph("2"));
                doc.Close();
            }
            TestFiles.Png(Path.Combine(dir, "0.png"), 60, 80, Brushes.Black);
            TestFiles.Png(Path.Combine(dir, "1.png"), 80, 60, Brushes.Black);
            var tiff = Path.Combine(dir, "before.tif");
            Assert.True(new TIFFConverter(tiff).asyncConvertImage2TIFF(tiff, dir, 2).Result);

            var diff_data = new PDFDiffData();
            var (counts, sizes, dirs) = pair(tiff, pdf, diff_data);

            Assert.Equal(new[] { 2, 2 }, counts);
            Assert.Equal(new[] { 595, 842 }, new[] { sizes[1][0].Width, sizes[1][0].Height });
            Assert.Equal(new[] { 842, 595 }, new[] { sizes[1][1].Width, sizes[1][1].Height });
            // Each TIFF page has its own size.
            var tiff_sizes = new[] { new System.Drawing.Size(60, 80), new System.Drawing.Size(80, 60) };
            for (var i = 0; i < 2; i++)
            {
                Assert.Equal(tiff_sizes[i], new System.Drawing.Size(sizes[0][i].Width, sizes[0][i].Height));
                diff_data.Prev.Pages.Add(new PDFPage { Index = i, PageNo = i + 1, PageSize = sizes[0][i] });
                diff_data.Post.Pages.Add(new PDFPage { Index = i, PageNo = i + 1, PageSize = sizes[1][i] });
                Assert.Equal(tiff_sizes[i], sizeOf(diff_data.Prev.getPageFullFilePath(i)));
                Assert.Equal(new System.Drawing.Size(sizes[1][i].Width, sizes[1][i].Height), sizeOf(diff_data.Post.getPageFullFilePath(i)));
            }
            Assert.Equal(new System.Drawing.Size(135, 180), sizeOf(Path.Combine(dirs[0], "_0.png")));
            Directory.Delete(dirs[0], true);
            Directory.Delete(dirs[1], true);
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// A conversion that renders every page reports success, and another PDF on the same converter
        /// gets its own folder.
        /// </summary>
        [Fact]
        public void PDFConverterReportsSuccessAndPutsAnotherPDFInItsOwnFolder()
        {
            var dir = TestFiles.TempDir();
            var pdfs = new[] { Path.Combine(dir, "a.pdf"), Path.Combine(dir, "b.pdf") };
            foreach (var pdf in pdfs) TestFiles.Pdf(pdf, pdf);
            PDFConverter.initializeEngine();
            var converter = new PDFConverter();
            Assert.True(converter.asyncConvertPDF2Image(pdfs[0]).Result);
            var first = converter.OnGetTmpDirectoryPath();
            Assert.True(converter.asyncConvertPDF2Image(pdfs[1]).Result);
            Assert.NotEqual(first, converter.OnGetTmpDirectoryPath());
            Assert.True(File.Exists(Path.Combine(first, "0.png")));
            Directory.Delete(first, true);
            Directory.Delete(converter.OnGetTmpDirectoryPath(), true);

            // The same PDF on both sides, started together, is converted twice, in two folders.
            var other = new PDFConverter();
            var both = new[] { converter.asyncConvertPDF2Image(pdfs[0]), other.asyncConvertPDF2Image(pdfs[0]) };
            Assert.True(both[0].Result && both[1].Result);
            Assert.NotEqual(converter.OnGetTmpDirectoryPath(), other.OnGetTmpDirectoryPath());
            Directory.Delete(converter.OnGetTmpDirectoryPath(), true);
            Directory.Delete(other.OnGetTmpDirectoryPath(), true);
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Page images are read as one-page TIFFs: one pixel a point, a landscape A4 snapped to A4 and kept
        /// landscape.
        /// </summary>
        [Fact]
        public void PDFManagerRendersAPNGAndAJPGAsOneLandscapePageEach()
        {
            var dir = TestFiles.TempDir();
            var png = TestFiles.Png(Path.Combine(dir, "before.png"), 840, 597, Brushes.Black);
            var jpg = TestFiles.Png(Path.Combine(dir, "after.jpg"), 840, 597, Brushes.Blue);

            var diff_data = new PDFDiffData();
            var (counts, sizes, dirs) = pair(png, jpg, diff_data);

            Assert.Equal(new[] { 1, 1 }, counts);
            Assert.Equal(new[] { 842, 595, 842, 595 }, new[] { sizes[0][0].Width, sizes[0][0].Height, sizes[1][0].Width, sizes[1][0].Height });
            diff_data.Prev.Pages.Add(new PDFPage { Index = 0, PageNo = 1, PageSize = sizes[0][0] });
            diff_data.Post.Pages.Add(new PDFPage { Index = 0, PageNo = 1, PageSize = sizes[1][0] });
            var prev = diff_data.Prev.getPageFullFilePath(0);
            var post = diff_data.Post.getPageFullFilePath(0);
            foreach (var (page, ink) in new[] { (prev, System.Drawing.Color.Black), (post, System.Drawing.Color.Blue) })
            {
                using (var stream = File.OpenRead(page))
                using (var bmp = new Bitmap(stream))
                {
                    Assert.Equal(new System.Drawing.Size(840, 597), bmp.Size);
                    var pixel = bmp.GetPixel(10, 10);
                    Assert.True(System.Math.Abs(pixel.R - ink.R) < 40 && System.Math.Abs(pixel.B - ink.B) < 40, pixel.ToString());
                }
            }
            Directory.Delete(dirs[0], true);
            Directory.Delete(dirs[1], true);
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Rows after a blank was inserted above the second before page, a row deleted and an after page turned
        /// right, as continue builds them; FixRotate is what the diff step runs on them first.
        /// </summary>
        [Fact]
        public void PairsHandedOnKeepBlanksAndTheRotationReachesThePageImage()
        {
            // An absolute DirPath keeps the pages in a temp folder (Path.Combine drops the config folder before it).
            var prev = new PDFData { DirPath = TestFiles.TempDir() };
            var post = new PDFData { DirPath = TestFiles.TempDir() };
            for (var i = 0; i < 3; i++)
            {
                TestFiles.Png(Path.Combine(prev.DirPath, i + ".png"), 40, 60, Brushes.Black);
                TestFiles.Png(Path.Combine(prev.DirPath, "_" + i + ".png"), 40, 60, Brushes.Black);
                TestFiles.Png(Path.Combine(post.DirPath, i + ".png"), 40, 60, Brushes.Black);
                TestFiles.Png(Path.Combine(post.DirPath, "_" + i + ".png"), 40, 60, Brushes.Black);
            }
            // As PDFPage.set leaves a page: not resized, and NO_ROTATE unless turned (the enum's 0 is a quarter turn).
            PDFPage page(int i, ROTATE.TYPE rotate = ROTATE.TYPE.NO_ROTATE)
            {
                var p = new PDFPage { Index = i, PageNo = i + 1, PageSize = SizeEx.Create(40, 60), PreRotate = rotate };
                p.ResetResizedPageSize();
                return p;
            }
            prev.Pages.AddRange(new[] { page(0), new PDFPage(), page(2) });
            post.Pages.AddRange(new[] { page(0), page(1, ROTATE.TYPE.CLOCK_WISE_90), page(2) });

            for (var i = 0; i < 3; i++)
            {
                prev.FixRotate(i);
                post.FixRotate(i);
            }

            Assert.Equal(-1, prev.Pages[1].PageNo);
            Assert.Equal(Path.Combine(prev.DirPath, "2.png"), prev.getPageFullFilePath(2));
            Assert.Equal(Path.Combine(prev.DirPath, "1_blank.png"), prev.getBlankFullFilePath(1));
            Assert.Equal(new System.Drawing.Size(40, 60), sizeOf(prev.getPageFullFilePath(0)));
            Assert.Equal(new System.Drawing.Size(60, 40), sizeOf(post.getPageFullFilePath(1)));
            Assert.Equal(new System.Drawing.Size(60, 40), sizeOf(Path.Combine(post.DirPath, "_1.png")));
            Assert.Equal(new[] { 60, 40 }, new[] { post.Pages[1].GetPageSize().Width, post.Pages[1].GetPageSize().Height });
            Assert.Equal(ROTATE.TYPE.NO_ROTATE, post.Pages[1].PreRotate);

            // Run again (back from the main window), the page is not turned twice.
            post.FixRotate(1);
            Assert.Equal(new System.Drawing.Size(60, 40), sizeOf(post.getPageFullFilePath(1)));
            Directory.Delete(prev.DirPath, true);
            Directory.Delete(post.DirPath, true);
        }

        [Fact]
        public void AddPageInfoKeepsTheScaledSizeAndTheDiffPathsFollowThePage()
        {
            var diff_data = new PDFDiffData { DiffDirPath = "diff", DiffPageCount = 2 };
            var info = diff_data.addPageInfo(1, new MSize(100, 200), new MSize(98, 200), new iTextSharp.text.Rectangle(595, 842), DiffStatus.PrevOnly, true, 1, 80.0f);

            Assert.Same(info, diff_data.PageInfoList[0]);
            Assert.Equal(1, info.Index);
            Assert.Equal(new MSize(100, 200), info.Transform.ScaledSize);
            Assert.Equal(new MSize(100, 200), info.PrevSize);
            Assert.Equal(new MSize(98, 200), info.DiffSize);
            Assert.False(info.HasDiff);

            var dir = Path.Combine(Prinovex.Core.Config.ConfigPath.ConfigDir, "diff");
            Assert.Equal(Path.Combine(dir, "1.png"), diff_data.getDiffFileFullPath(1));
            Assert.Equal(Path.Combine(dir, "1s.png"), diff_data.getDiffStampFileFullPath(1));
            Assert.Equal(Path.Combine(dir, "_1s.png"), diff_data.getDiffStampThumbnailFullFilePath(1));
            Assert.Null(diff_data.getDiffFileFullPath(2));
        }

        /// <summary>
        /// Each call copies the PDF into a folder of its own, named by its hash (calls in one millisecond
        /// too), and names the page image in that folder.
        /// </summary>
        [Fact]
        public void CreateImagesNamesThePageInTheFolderOfItsCopyCallAfterCall()
        {
            var dir = TestFiles.TempDir();
            var pdf = TestFiles.Pdf(Path.Combine(dir, "a.pdf"), "1");
            PDFManager.resetInstance();
            var folders = new HashSet<string>();
            for (var i = 0; i < 20; i++)
            {
                var image = PDFManager.Instance.createImages(i, pdf, i == 0);
                var folder = Path.GetDirectoryName(image);
                folders.Add(folder);
                Assert.Equal(i == 0 ? "_0.png" : i + ".png", Path.GetFileName(image));
                Assert.True(File.Exists(Path.Combine(folder, Path.GetFileName(folder) + ".pdf")), image);
            }
            Assert.Equal(20, folders.Count);
            foreach (var folder in folders) Directory.Delete(folder, true);
            Directory.Delete(dir, true);
        }
    }
}
