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

        [Fact]
        public void PDFManagerRendersAPDFAndATIFFIntoThePagesOfTheDiffData()
        {
            var dir = TestFiles.TempDir();
            var pdf = Path.Combine(dir, "before.pdf");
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
            TestFiles.Png(Path.Combine(dir, "1.png"), 60, 80, Brushes.Black);
            var tiff = Path.Combine(dir, "after.tif");
            Assert.True(new TIFFConverter(tiff).asyncConvertImage2TIFF(tiff, dir, 2).Result);

            // The engine as the start loads it (the install check asks its version), then the
            // dialog's callbacks, without the lists: counts, sizes, the page folders.
            PDFConverter.initializeEngine();
            Assert.True(PDFConverter.checkInstall());
            PDFManager.resetInstance();
            var manager = PDFManager.Instance;
            var diff_data = new PDFDiffData();
            manager.PDFDiffData = diff_data;
            int prev_count = 0, post_count = 0;
            List<SizeEx> prev_sizes = null, post_sizes = null;
            var prev_dir = "";
            var post_dir = "";
            manager.OnGetPrevCount = n => prev_count = n;
            manager.OnGetPostCount = n => post_count = n;
            manager.OnGetPrevPageSizes = s => prev_sizes = s;
            manager.OnGetPostPageSizes = s => post_sizes = s;
            manager.OnGetPrevTmpDirectoryPath = p => { prev_dir = p; diff_data.Prev.DirPath = Path.GetFileName(p); };
            manager.OnGetPostTmpDirectoryPath = p => { post_dir = p; diff_data.Post.DirPath = Path.GetFileName(p); };
            var success = false;
            manager.OnGetSuccess = r => success = r;

            var routine = manager.startRoutine(pdf, tiff);
            var finished = routine.Wait(120000);
            manager.Cancel = !finished;
            Assert.True(finished);
            Assert.True(success);

            Assert.Equal(2, prev_count);
            Assert.Equal(2, post_count);
            Assert.Equal(new[] { 595, 842 }, new[] { prev_sizes[0].Width, prev_sizes[0].Height });
            Assert.Equal(new[] { 842, 595 }, new[] { prev_sizes[1].Width, prev_sizes[1].Height });
            Assert.Equal(new[] { 60, 80 }, new[] { post_sizes[1].Width, post_sizes[1].Height });
            for (var i = 0; i < 2; i++)
            {
                diff_data.Prev.Pages.Add(new PDFPage { Index = i, PageNo = i + 1, PageSize = prev_sizes[i] });
                diff_data.Post.Pages.Add(new PDFPage { Index = i, PageNo = i + 1, PageSize = post_sizes[i] });
                Assert.Equal(new System.Drawing.Size(prev_sizes[i].Width, prev_sizes[i].Height), sizeOf(diff_data.Prev.getPageFullFilePath(i)));
                Assert.Equal(new System.Drawing.Size(60, 80), sizeOf(diff_data.Post.getPageFullFilePath(i)));
                Assert.Equal(new System.Drawing.Size(135, 180), sizeOf(Path.Combine(post_dir, "_" + i + ".png")));
            }
            Directory.Delete(prev_dir, true);
            Directory.Delete(post_dir, true);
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
    }
}
