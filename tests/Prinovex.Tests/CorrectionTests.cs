using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ConfigPath = Prinovex.Core.Config.ConfigPath;
using Prinovex.Frame.Dialog.ScalingSetting.ViewModel;
using Prinovex.Model;
using Prinovex.Model.Data;
using SydeNex;
using Xunit;

namespace Prinovex.Tests
{
    /// <summary>
    /// Corrections: the distortion threshold kept in the user's config directory
    /// (%APPDATA%/Prinovex5), and the rectangles of rectangle-guided correction.
    /// </summary>
    public class CorrectionTests
    {
        [Fact]
        public void TheDistortionThresholdIsSavedAndReadBack()
        {
            var manager = DistortionMatchParcentManager.Instance;
            var path = ConfigPath.ConfigDir + "\\distortionMatchParcent.conf";
            var kept = File.Exists(path) ? File.ReadAllBytes(path) : null;
            try
            {
                // MainPresenter: the dialog's index 3 is 0.8, saved as text.
                manager.DistortionMatchParcentValue = 0.8.ToString();
                manager.SaveDistortionInfo();
                manager.DistortionMatchParcentValue = "";

                // ScalingSettingViewModel's constructor loads it and switches on the parsed value.
                Assert.True(manager.LoadDistortionInfo());
                Assert.Equal(0.8, double.Parse(manager.DistortionMatchParcentValue));
            }
            finally
            {
                if (kept == null) File.Delete(path); else File.WriteAllBytes(path, kept);
            }
        }

        [Fact]
        public void APageKeepsItsRectanglesAndTheSubLayerCorrectionIsGivenThem()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            var prev = Path.Combine(dir, "prev.png");
            var post = Path.Combine(dir, "post.png");
            using (var bmp = new Bitmap(200, 100)) { bmp.Save(prev, ImageFormat.Png); }
            using (var bmp = new Bitmap(200, 100)) { bmp.Save(post, ImageFormat.Png); }

            // MainPresenter.saveInfo: a rectangle at the fractions (0.2, 0.1)-(0.6, 0.5) of a
            // 200x100 before page is kept in the page's data in before-page pixels.
            var data = new PDFDiffData();
            var info = data.addPageInfo(0, new MSize(200, 100), new MSize(200, 100), new iTextSharp.text.Rectangle(595, 842), DiffStatus.DiffExists, false, 0, 0f);
            info.Rects = new[] { new MRect { x0 = 40, y0 = 10, x1 = 120, y1 = 50 } };

            // The work file keeps the diff data as JSON; opening it again restores the rectangle
            // at the same fractions of the page's before size.
            var kept = JsonEx.convertFromJson<PDFDiffData>(JsonEx.convertToJson(data)).PageInfoList[0];
            Assert.Equal(info.Rects, kept.Rects);
            Assert.Equal(new MSize(200, 100), kept.PrevSize);

            // runAutoScalingWithSubLayerPerspectiveUser gives the pixel rectangles to the engine.
            ImageDiffManager.initializeEngine();
            var size = new MSize();
            var diff = ImageDiffManager.Instance.updateDiffImageWithSubLayerPerspectiveUser(prev, post, kept.Rects,
                new ColorInfo { org_alpha = 1 }, TransformInfo.Default, new DiffInfo(), false, true, ref size);
            Assert.True(diff.valid());
            Assert.Equal(200, size.Width);
            diff.dispose();
            Directory.Delete(dir, true);
        }
    }
}
