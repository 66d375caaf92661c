/*
 * Drives a progress dialog while it compares two documents' rendered page images slot by slot,
 * writing a diff image, a thumbnail and page metadata for each slot. The constructor sizes the
 * progress bar from the shared PDFManager diff data. The cancel command only sets a flag, which
 * createDiffImage polls. createDiffImage checks that shared data, fixes page rotation, then
 * handles each slot in one of two ways. When both pages exist it runs the diff engine on a
 * background task. When only one exists it copies that page, stamps it and writes a white blank
 * image for the missing side.
 */
using Prinovex.Core.Config;
using Core.Helper;
using Core.ViewModel;
using Prinovex.Frame.Dialog.Progress.View;
using Prinovex.Frame.Dialog.Progress.ViewModel;
using Prinovex.Model;
using Prinovex.Model.Data;
using Prinovex.Model.Manager;
using SydeNex;
using Reactive.Bindings.Extensions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Rectangle = iTextSharp.text.Rectangle;

namespace Prinovex.Frame.Dialog.Progress.Presenter
{
    public class ProgressPresenter : DialogBase<ProgressView, ProgressViewModel>
    {
        /// <summary>
        /// Set only by the cancel command and read by createDiffImage at two points per slot and in
        /// its final result; nothing resets it, so a presenter stays canceled once set.
        /// </summary>
        private bool IsCanceled { get; set; }

        /// <summary>
        /// ダイアログのタイプを取得する
        /// </summary>
        /// <returns></returns>
        public override DialogType getType()
        {
            return DialogType.Progress;
        }

        /// <summary>
        /// The constructor is private, so callers build the presenter through
        /// CreatePresenterHelper, which is given the view, view model and presenter types.
        /// </summary>
        public static ProgressPresenter create()
        {
            return CreatePresenterHelper.create<ProgressView, ProgressViewModel, ProgressPresenter>(null, null, null);
        }

        private ProgressPresenter(ProgressView v, ProgressViewModel vm) : base(v, vm)
        {
            setupCommandObject();

            // PDFManager.Instance.PDFDiffData must be non-null here or this line throws; the
            // maximum is the number of slots createDiffImage will walk.
            ViewModel.ProgressMax.Value = PDFManager.Instance.PDFDiffData.DiffPageCount;
            ViewModel.WindowProgressText.Value = string.Format("{0} / {1} ページ目を読み込んでいます…", 1, ViewModel.ProgressMax.Value);

            // Whenever the window closes, FinishFunc is executed.
            View.ClosedAction = () =>
            {
                FinishFunc.execute();
            };
        }

        /// <summary>
        /// コマンドのセットアップ
        /// </summary>
        private void setupCommandObject()
        {
            // キャンセル
            ViewModel.RunCancelCommand.Subscribe(_ =>
            {
                // Only raises the flag: the loop sees it at its next check and returns false, so a
                // slot already past the second check still runs to completion.
                IsCanceled = true;
            })
            .AddTo(Disposables);
        }

        private struct ImageCheck
        {
            public bool Result { get; set; }
            public bool Error { get; set; }
            public string SmallPath { get; set; }
            public int LargeWidth { get; set; }
            public int LargeHeight { get; set; }
        }

        /// <summary>
        /// Returns false when the diff data, either document, or either document's DirPath counts
        /// as empty; createDiffImage then stops before touching any file.
        /// </summary>
        private bool checkDiffParams()
        {
            PDFDiffData data = PDFManager.Instance.PDFDiffData;
            if (data == null)
            {
                return false;
            }
            if (data.Prev == null)
            {
                return false;
            }
            if (data.Post == null)
            {
                return false;
            }
            if (data.Prev.DirPath.empty())
            {
                return false;
            }
            if (data.Post.DirPath.empty())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true only when the parameters were valid and no cancel was seen; detail_diff and
        /// all_cover go into DiffInfo, while select_dpi only scales the stamp on one-sided slots.
        /// </summary>
        public async Task<bool> createDiffImage(bool detail_diff, bool all_cover, int select_dpi)
        {
            Trace.WriteLine("差分画像の生成");

            if (!checkDiffParams())
            {
                return false;
            }

            // Calls FixRotate on every page of both documents before any image is compared.
            setRotateImage();

            // Example: all_cover true gives cover_level 1, false gives 0; both the bool and the
            // int are stored per slot through addPageInfo.
            int cover_level = all_cover == true ? 1 : 0;
            bool to_grayscale = PDFManager.Instance.PDFDiffData.GrayScale;
            // 差分情報の作成
            DiffInfo diff_info = new DiffInfo()
            {
                Karnel_size = new MSize(31, 31),
                Details_diff = detail_diff,
                option_threshold = 80.0f,
                Cover_level = cover_level,
            };

            PDFDiffData diff_data = PDFManager.Instance.PDFDiffData;
            int max_count = diff_data.DiffPageCount;
            PDFData prev = diff_data.Prev;
            PDFData post = diff_data.Post;
            string prev_dir = prev.DirPath;
            string post_dir = post.DirPath;

            List<PDFPage> prev_pages = prev.Pages;
            List<PDFPage> post_pages = post.Pages;

            Trace.WriteLine(string.Format("MaxCount: {0}", max_count));
            // Only slots below prev_pages.Count are processed; higher slots get no files and no
            // addPageInfo call, though the progress bar still advances through them.
            for (int i = 0; i < max_count; ++i)
            {
                // Progress is 1-based: at i = 0 the bar shows 1 and the text reads "1 / N"
                // followed by the localized loading_page resource.
                ViewModel.ProgressValue.Value = i + 1;
                ViewModel.WindowProgressText.Value = string.Format("{0} / {1}", i + 1, max_count) + (string)System.Windows.Application.Current.FindResource("loading_page");
                if (IsCanceled)
                {
                    return false;
                }

                if (i < prev_pages.Count)
                {

                    string dir_path = Core.Config.ConfigPath.ConfigDir;
                    string prev_page_path = null;
                    string post_page_path = null;

                    int prev_index = -1;
                    int post_index = -1;

                    try
                    {
                        // A PageNo of -1 marks a side with no page, leaving its path null. The
                        // file name uses the page's Index, which can differ from slot i. An
                        // exception here is logged and leaves any path not yet set null.
                        if (prev_pages[i].PageNo != -1)
                        {
                            prev_index = prev_pages[i].Index;
                            prev_page_path = Path.Combine(dir_path, prev_dir, string.Format("{0}.png", prev_index));
                        }

                        if (post_pages[i].PageNo != -1)
                        {
                            post_index = post_pages[i].Index;
                            post_page_path = Path.Combine(dir_path, post_dir, string.Format("{0}.png", post_index));
                        }
                    }
                    catch (Exception e)
                    {
                        Log.write(e);
                    }

                    // Outputs are named by slot: slot 2 writes 2.png and thumbnail _2.png in the
                    // diff directory under ConfigDir.
                    string diff_dir_path = Path.Combine(dir_path, diff_data.DiffDirPath);
                    string diff_path = Path.Combine(diff_dir_path, string.Format("{0}.png", i));
                    string thumbnail_path = Path.Combine(diff_dir_path, string.Format("_{0}.png", i));
                    MSize prev_diff_image_size = new MSize();
                    MSize post_diff_image_size = new MSize();

                    // The paper size defaults to the post page's size; only the prev-only branch
                    // replaces it with the prev page's size.
                    SizeEx pdf_size = post_pages[i].GetPageSize();
                    Rectangle output_paper_size = new Rectangle((float)pdf_size.Width, (float)pdf_size.Height);

                    if (IsCanceled)
                    {
                        return false;
                    }

                    // Stays DiffExists for two-sided slots and for one-sided slots whose image
                    // file is missing; those missing-file slots also keep zero sizes.
                    DiffStatus diff_status = DiffStatus.DiffExists;
                    if (!prev_page_path.empty() && !post_page_path.empty())
                    {
                        Trace.WriteLine(string.Format("両方存在: {0} ページ", i));
                        // Both real pages exist for this slot, so any blank images for it are
                        // deleted.
                        string prev_blank_path = PDFManager.Instance.PDFDiffData.Prev.getBlankFullFilePath(i);
                        string post_blank_path = PDFManager.Instance.PDFDiffData.Post.getBlankFullFilePath(i);

                        if (File.Exists(prev_blank_path))
                        {
                            File.Delete(prev_blank_path);
                        }
                        if (File.Exists(post_blank_path))
                        {
                            File.Delete(post_blank_path);
                        }

                        // Returns both images brought to matching sizes, and the following lines
                        // overwrite the source PNGs with them before the diff reads those paths.
                        var (prev_replaced_image, post_replaced_image) = ImageDiffManager.Instance.SizeAdjustmentImage(prev_page_path, post_page_path);
                        // 画像が変わっているかもしれないので保存しておく
                        ImageBridgeHelper.saveToPng(prev_replaced_image, prev_page_path);
                        ImageBridgeHelper.saveToPng(post_replaced_image, post_page_path);
                        // The comparison runs through updateImageAsync on a background task; the
                        // size the engine reports becomes the prev size.
                        var (diff_image, temp_size) = await updateImageAsync(prev_page_path, post_page_path, to_grayscale, diff_info);
                        prev_diff_image_size = temp_size;
                        // The post size is the diff width minus 2 at full height, e.g. a 1202×1700
                        // diff gives 1200×1700.
                        post_diff_image_size = new MSize(diff_image.Width - 2, diff_image.Height);
                        ImageBridgeHelper.saveToPng(diff_image, diff_path);
                        // The thumbnail _i.png comes from resizeImage, given the diff's height,
                        // width and 180.
                        ImageHelper.resizeImage(diff_path, thumbnail_path, diff_image.Height, diff_image.Width, 180);
                    }
                    else if (!prev_page_path.empty())
                    {
                        Trace.WriteLine(string.Format("Prevが存在: {0} ページ, Path: {1}", i, prev_page_path));
                        SizeEx size = prev_pages[i].GetPageSize();
                        output_paper_size = new Rectangle((float)size.Width, (float)size.Height);
                        if (File.Exists(prev_page_path))
                        {
                            File.Copy(prev_page_path, diff_path);
                            File.Copy(Path.Combine(dir_path, prev_dir, string.Format("_{0}.png", prev_index)), thumbnail_path);
                            // stamp_status false selects the prev-side stamp image and the user's
                            // prev color.
                            drawStamp(diff_data, i, false, UserInfoManager.Instance.PrevColorStr, select_dpi);

                            diff_status = DiffStatus.PrevOnly;

                            // Both sizes are the single image's size; an unreadable image yields a
                            // default MSize from getImageSize.
                            MSize pic_size = getImageSize(prev_page_path);
                            prev_diff_image_size = pic_size.clone();
                            post_diff_image_size = pic_size.clone();

                            // 片方が存在しない場合は空白画像を代用
                            string blank_path = Path.Combine(dir_path, post_dir, string.Format("{0}_blank.png", i));
                            // The white blank, sized like the existing page and saved as
                            // {i}_blank.png in the other document's directory, is written only
                            // when none exists, so an existing one is reused.
                            if (!File.Exists(blank_path))
                            {
                                Bitmap bmp = new Bitmap(pic_size.Width, pic_size.Height);
                                using (Graphics g = Graphics.FromImage(bmp))
                                {
                                    g.FillRectangle(Brushes.White, g.VisibleClipBounds);
                                }
                                bmp.Save(blank_path);
                            }
                        }
                    }
                    else if (!post_page_path.empty())
                    {
                        Trace.WriteLine(string.Format("Postが存在: {0} ページ, Path: {1}", i, post_page_path));
                        if (File.Exists(post_page_path))
                        {
                            File.Copy(post_page_path, diff_path);
                            File.Copy(Path.Combine(dir_path, post_dir, string.Format("_{0}.png", post_index)), thumbnail_path);
                            drawStamp(diff_data, i, true, UserInfoManager.Instance.PostColorStr, select_dpi);

                            diff_status = DiffStatus.PostOnly;
                            MSize pic_size = getImageSize(post_page_path);
                            prev_diff_image_size = pic_size.clone();
                            post_diff_image_size = pic_size.clone();

                            // 片方が存在しない場合は空白画像を代用
                            string blank_path = Path.Combine(dir_path, prev_dir, string.Format("{0}_blank.png", i));
                            if (!File.Exists(blank_path))
                            {
                                Bitmap bmp = new Bitmap(pic_size.Width, pic_size.Height);
                                using (Graphics g = Graphics.FromImage(bmp))
                                {
                                    g.FillRectangle(Brushes.White, g.VisibleClipBounds);
                                }
                                bmp.Save(blank_path);
                            }
                        }
                    }

                    // Called for every processed slot, whichever branch ran, with the threshold
                    // taken from diff_info.
                    diff_data.addPageInfo(i, prev_diff_image_size, post_diff_image_size, output_paper_size,
                    diff_status, all_cover, cover_level, diff_info.option_threshold);
                }
            }
            // Reached after the last slot; a cancel raised after the last in-loop check still
            // makes this false.
            return !IsCanceled;
        }

        /// <summary>
        /// 差分画像を作る
        /// </summary>
        /// <param name="prev_path"></param>
        /// <param name="post_path"></param>
        private Task<Tuple<ImageBridge, MSize>> updateImageAsync(string prev_path, string post_path, bool to_grayscale, DiffInfo diff_info)
        {
            return Task.Run(() =>
            {
                MSize tmp_size = new MSize();
                return Tuple.Create(ImageDiffManager.Instance.UpdateDiffImage(
                    prev_path, post_path,
                    UserInfoManager.Instance.ColorForEngine,
                    TransformInfo.Default, diff_info, to_grayscale, true, ref tmp_size), tmp_size);
            });
        }

        /// <summary>
        /// Loads the bitmap only to read its pixel size; any failure is traced and yields a default
        /// MSize rather than throwing.
        /// </summary>
        private MSize getImageSize(string path)
        {
            MSize size;
            try
            {
                using (var bmp = new Bitmap(path))
                {
                    size = new MSize()
                    {
                        Width = bmp.Width,
                        Height = bmp.Height
                    };
                    return size;
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
                size = new MSize();
            }
            return size;
        }

        /// <summary>
        /// Reads the diff image for index and draws a half-transparent stamp in its bottom-right
        /// corner. The result goes to a separate stamped file plus thumbnail, leaving the source
        /// image unchanged. Any exception, including an unparsable color_text, is logged and
        /// returns false.
        /// </summary>
        private bool drawStamp(PDFDiffData diff_data, int index, bool stamp_status, string color_text, int select_dpi)
        {
            try
            {
                string src_diff_full_path = diff_data.getDiffFileFullPath(index);
                string stamped_path = diff_data.getDiffStampFileFullPath(index);

                using (var bmp = new Bitmap(src_diff_full_path))
                {
                    using (var g = Graphics.FromImage(bmp))
                    {
                        FontConverter fcv = new FontConverter();
                        // Integer division: a 1200×1700 image gives size 1200 / 48 = 25.
                        Font font = new Font("MS UI Gothic", Math.Min(bmp.Width, bmp.Height) / 48, FontStyle.Bold);

                        ColorConverter cv = new ColorConverter();
                        using (SolidBrush subrush = new SolidBrush((Color)cv.ConvertFromString(color_text)))
                        {
                            // stamp_status true picks P_01ts_50, false picks P_03ts_50.
                            Bitmap stamp = stamp_status ? Properties.Resources.P_01ts_50 : Properties.Resources.P_03ts_50;
                            float stamp_width = stamp.Width;
                            float stamp_height = stamp.Height;


                            // select_dpi 1 and 2 enlarge the stamp, any other value keeps its
                            // native size; e.g. 100×40 at select_dpi 2 becomes 221×90.8.
                            switch (select_dpi){
                                case 1:
                                    stamp_width *= 1.63f;
                                    stamp_height *= 1.66f;
                                    break;
                                case 2:
                                    stamp_width *= 2.21f;
                                    stamp_height *= 2.27f;
                                    break;
                            } 
                            // Bottom-right placement: on a 1200×1700 image with a 221×90.8 stamp,
                            // x = 979 and y = 1609.2, and Round gives 979, 1609, 221 × 91.
                            float x = bmp.Width - stamp_width;
                            float y = bmp.Height - stamp_height;

                            // 半透明画像を描画する
                            ColorMatrix cmx = new ColorMatrix();
                            // Matrix33 scales alpha, so 0.5 halves the stamp's opacity.
                            cmx.Matrix33 = 0.5f;
                            ImageAttributes ia = new ImageAttributes();
                            ia.SetColorMatrix(cmx, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

                            g.DrawImage(stamp, System.Drawing.Rectangle.Round(new RectangleF(x, y, stamp_width, stamp_height)), 0, 0, stamp.Width, stamp.Height, GraphicsUnit.Pixel, ia);

                            // The stamped PNG then feeds a thumbnail made with resizeImage and
                            // 180.
                            bmp.Save(stamped_path, ImageFormat.Png);

                            ImageHelper.resizeImage(stamped_path, diff_data.getDiffStampThumbnailFullFilePath(index), bmp.Height, bmp.Width, 180);

                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.write(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// PDFの回転に必要な画像の回転を行う
        /// </summary>
        /// <returns></returns>
        private bool setRotateImage()
        {
            // Always returns true.
            PDFData prev = PDFManager.Instance.PDFDiffData.Prev;
            PDFData post = PDFManager.Instance.PDFDiffData.Post;
            for (var i = 0; i < prev.Pages.Count; ++i)
            {
                prev.FixRotate(i);
            }
            for (var i = 0; i < post.Pages.Count; ++i)
            {
                post.FixRotate(i);
            }
            return true;
        }

    }
}
