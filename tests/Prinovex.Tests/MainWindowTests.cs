/*
 * Tests the page data behind the main window, built by a helper that adds two pages of equal size:
 * page 0 has differences and page 1 exists only after. Edits reach a page's transform by cloning
 * it, changing the clone and committing it with setTransform. The IsAutoScaled flag chooses which
 * transform slot a commit goes to. Image and thumbnail paths depend on the shared stamp setting,
 * so the stamp test puts that setting back in a finally block.
 */
using System.IO;
using Prinovex.Model;
using Prinovex.Model.Data;
using Prinovex.Model.Manager;
using Xunit;

namespace Prinovex.Tests
{
    /// <summary>
    /// The page data that the main window reads and writes as pages change, below the window.
    /// </summary>
    public class MainWindowTests
    {
        /// <summary>
        /// Both pages are 100×200 with equal sizes, so the tests can tell apart a page with
        /// differences (0) and one without (1).
        /// </summary>
        static PDFDiffData twoPages(string dir)
        {
            var data = new PDFDiffData { DiffDirPath = dir, DiffPageCount = 2 };
            data.addPageInfo(0, new MSize(100, 200), new MSize(100, 200), iTextSharp.text.PageSize.A4, DiffStatus.DiffExists, false, 0, 80.0f);
            data.addPageInfo(1, new MSize(100, 200), new MSize(100, 200), iTextSharp.text.PageSize.A4, DiffStatus.PostOnly, false, 0, 80.0f);
            return data;
        }

        [Fact]
        public void ARectangleMovedDownKeepsItsSize()
        {
            var rect = new DoubleRect { Left = 10, Top = 20, Width = 30, Height = 40 };
            // Moves by (5, 7): Left 10→15 and Top 20→27, while Width 30 and Height 40 stay.
            rect.Transform(5, 7);
            Assert.Equal(new[] { 15.0, 27, 30, 40 }, new[] { rect.Left, rect.Top, rect.Width, rect.Height });
        }

        // Arrow keys, then the scale and rotate editors, as MainPresenter.offerTranslate and TransformAsync do.
        [Fact]
        public void ManualMoveScaleAndRotateStayWithTheirPageAndItsCorrectionSlot()
        {
            var data = twoPages("diff");
            var page = data.PageInfoList[0];

            var moved = page.Transform.clone();
            moved.translate(10, -1);
            page.setTransform(moved);
            var transform = page.Transform.clone();
            transform.scaled_size(150, 300);
            transform.Angle = 1.5f;
            page.setTransform(transform);

            Assert.Equal(new MSize(150, 300), page.Transform.ScaledSize);
            Assert.Equal(1.5f, page.Transform.Angle);
            Assert.Equal(10, page.Transform.Translate.X);
            Assert.Equal(-1, page.Transform.Translate.Y);
            // Page 1 still has its original 100×200, so the edits went only to page 0.
            Assert.Equal(new MSize(100, 200), data.PageInfoList[1].Transform.ScaledSize);

            // An automatically corrected page keeps its own transform; the manual one returns with a reset.
            page.IsAutoScaled = true;
            // While IsAutoScaled is set, this -2.0 angle goes to the automatic slot, so the manual
            // 1.5 angle and 150×300 size come back once the flag is cleared.
            var auto = page.Transform.clone();
            auto.Angle = -2.0f;
            page.setTransform(auto);
            page.IsAutoScaled = false;
            Assert.Equal(1.5f, page.Transform.Angle);
            Assert.Equal(new MSize(150, 300), page.Transform.ScaledSize);
        }

        [Fact]
        public void WithTheStampOnAPageWithoutDifferencesShowsAndExportsItsStampedImage()
        {
            var dir = Path.Combine(Path.GetTempPath(), "diff");
            var data = twoPages(dir);
            try
            {
                // StampStatus belongs to a shared singleton, and the finally block resets it for
                // the other tests.
                UserInfoManager.Instance.StampStatus = StampStatus.Center;
                // With the stamp on, page 0 (DiffExists) keeps the plain thumbnail, while page 1
                // (no differences) gets the "s" name for its thumbnail, image and export.
                Assert.Equal(Path.Combine(dir, "_0.png"), data.getThumbnailPath(0));
                Assert.Equal(Path.Combine(dir, "_1s.png"), data.getThumbnailPath(1));
                Assert.Equal(Path.Combine(dir, "1s.png"), data.getImagePath(1, true));
                Assert.Equal(Path.Combine(dir, "1s.png"), data.getOutputPDFData()[1].PagePath);

                // With the stamp off, page 1 goes back to its plain names.
                UserInfoManager.Instance.StampStatus = StampStatus.None;
                Assert.Equal(Path.Combine(dir, "_1.png"), data.getThumbnailPath(1));
                Assert.Equal(Path.Combine(dir, "1.png"), data.getOutputPDFData()[1].PagePath);
            }
            finally
            {
                UserInfoManager.Instance.StampStatus = StampStatus.None;
            }
        }
    }
}
