/*
 * Drives the main comparison window. It shows one page's diff image at a time from the shared
 * PDFManager data and lets the user zoom, pan, nudge, scale and rotate the prev page against the
 * post page, rewriting the diff image and its thumbnail on disk after each change.
 * PDFManager.Instance.PDFDiffData and its PageInfoList hold the page state; NowThumbnailIndex and
 * CurrentPageInfo mark the page on screen, and most handlers do nothing while that page info is
 * null. The constructor only wires view-model commands, view events and event-aggregator messages,
 * so all work starts from those callbacks. Three corrections run the image diff engine on thread
 * pool tasks and end in saveDiffImage: automatic (with sublayer variants), three matching points,
 * and user-drawn rectangles. Work can be saved as a zip of the work folders plus a JSON file named
 * data, reopened from one, or exported to PDF or TIFF.
 */
using Core.Presenter;
using Prinovex.Core.Command;
using Prinovex.Core.Config;
using ConfigPath = Prinovex.Core.Config.ConfigPath;
using Prinovex.Core.Net;
using Prinovex.Frame.Dialog;
using Prinovex.Frame.Dialog.Auth.Presenter;
using Prinovex.Frame.Dialog.Confirm.Presenter;
using Prinovex.Frame.Dialog.Progress.Presenter;
using Prinovex.Frame.Dialog.ScalingSetting.ViewModel;
using Prinovex.Frame.Dialog.SystemInfo.Presenter;
using Prinovex.Frame.Dialog.Thumbnail.Presenter;
using Prinovex.Frame.Launcher;
using Prinovex.Frame.Main.Presenter.Thumbnail;
using Prinovex.Frame.Main.View;
using Prinovex.Frame.Main.View.Thumbnail;
using Prinovex.Frame.Main.ViewModel;
using Prinovex.Frame.Support.ErrorMessage.Presenter;
using Prinovex.Frame.Support.Rect.Presenter;
using Prinovex.Frame.Support.Rect.View;
using Prinovex.Frame.Support.Rect.ViewModel;
using Prinovex.Frame.Support.ThreePoint.Presenter;
using Prinovex.Frame.Support.ThreePoint.View;
using Prinovex.Frame.Support.ThreePoint.ViewModel;
using Prinovex.Model;
using Prinovex.Model.Data;
using Prinovex.Model.Events;
using Prinovex.Model.Manager;
using Prinovex.Model.PDFConvert;
using Prinovex.Model.Thubnail;
using Prinovex.Model.Types;
using SydeNex;
using Prism.Events;
using Prism.Services.Dialogs;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using WinForms = System.Windows.Forms;
using DialogResult = System.Windows.Forms.DialogResult;
using Path = System.IO.Path;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace Prinovex.Frame.Main.Presenter
{
    /// <summary>
    /// Holds at most one open dialog presenter and one thumbnail strip: createDialog destroys the
    /// previous dialog before storing the new one, and loadThumbnailImages cleans up the previous
    /// strip before building another.
    /// </summary>
    public class MainPresenter : PresenterBase<MainWindow, MainViewModel>
    {
        /// <summary>
        /// Backing field of SelectedPoint; null when no three-point marker is picked, which is also
        /// what lets a left-button drag pan the view in updateImagePoint.
        /// </summary>
        private CreatePointPresenter _selected_point;
        /// <summary>
        /// Backing field of NowThumbnailIndex, a zero-based page index.
        /// </summary>
        private int _now_thumbnail_index;
        /// <summary>
        /// Page count taken from DiffPageCount when thumbnails load; it bounds the Next command and
        /// the all-pages auto-scaling loop.
        /// </summary>
        private int _max_page;
        /// <summary>
        /// Mouse position where a left-button pan started, in scroll viewer coordinates; null when
        /// no pan is in progress. The preview left-button handler sets it and the left-button-up
        /// handler clears it.
        /// </summary>
        private Point? _last_drag_pos;
        /// <summary>
        /// True after a work archive is opened: the next thumbnail load goes to the saved page
        /// instead of page 0, ChangePage does not save the page being left, and no usage is
        /// reported to the server. loadThumbnailImages clears it at the end.
        /// </summary>
        private bool _no_countup;
        /// <summary>
        /// Backing field of WindowRect.
        /// </summary>
        private double[] _window_rect;
        /// <summary>
        /// Raised while the color settings dialog is open, so the all-pages loops in TransformAsync
        /// and in the color change stop before their next page.
        /// </summary>
        private bool _colorChangeCancelFlag;
        /// <summary>
        /// DPI that came with the thumbnail dialog request, reused when returnThumbnailView reopens
        /// that dialog.
        /// </summary>
        private int SelectedDpi;

        private IEventAggregator EventAggregator { get; }
        private IDialogService DialogService { get; }

        /// <summary>
        /// The one dialog presenter currently open; destroyDialog destroys it and sets this back to
        /// null.
        /// </summary>
        private DialogPresenter DialogPresenter { get; set; }
        /// <summary>
        /// Thumbnail strip presenter, rebuilt by every loadThumbnailImages.
        /// </summary>
        private MainThumbnailPresenter MainThumbnailPresenter { get; set; }
        /// <summary>
        /// Index of the page on screen. The setter clears CurrentPageInfo before checking the
        /// value, so an out-of-range value (3 when DiffPageCount is 3) or missing diff data keeps
        /// the old index but leaves CurrentPageInfo null, and the transform and correction methods
        /// then skip their work.
        /// </summary>
        private int NowThumbnailIndex
        {
            get { return _now_thumbnail_index; }
            set
            {
                CurrentPageInfo = null;
                PDFDiffData diff_data = PDFManager.Instance.PDFDiffData;
                if (diff_data == null) return;
                if (value < 0 || diff_data.DiffPageCount <= value) return;
                _now_thumbnail_index = value;
                CurrentPageInfo = diff_data.PageInfoList[value];
            }
        }
        /// <summary>
        /// Page info for NowThumbnailIndex, or null after a rejected index; only the
        /// NowThumbnailIndex setter assigns it.
        /// </summary>
        private PageInfo CurrentPageInfo { get; set; }

        /// <summary>
        /// Left, top, width and height of the window saved before switchFullScreen stretched it
        /// over the work area; null while the window is in normal mode. Each assignment also swaps
        /// the maximize button icon to match.
        /// </summary>
        private double[] WindowRect
        {
            get { return _window_rect; }
            set
            {
                _window_rect = value;
                if (value == null)
                {
                    ViewModel.MaximizeButtonImageSource = "/Resources/Toolbar/fullscreen.png";
                    return;
                }
                ViewModel.MaximizeButtonImageSource = "/Resources/Toolbar/fullscreen_exit.png";
            }
        }

        /// <summary>
        /// The three reference dots drawn on a compare canvas by updateEllipses; index i belongs to
        /// point number i.
        /// </summary>
        private List<Ellipse> Ellipses = new List<Ellipse>();
        /// <summary>
        /// Three-point marker being moved. Choosing one makes it fully opaque and dims every other
        /// enabled point to half opacity; assigning null or the same marker leaves opacities as
        /// they are.
        /// </summary>
        private CreatePointPresenter SelectedPoint
        {
            get { return _selected_point; }
            set
            {
                if (ReferenceEquals(_selected_point, value)) return;
                _selected_point = value;
                if (value == null) return;
                _selected_point.getView().Opacity = 1;
                foreach (var p in ThreePointsManager.EnabledPoints)
                {
                    if (!ReferenceEquals(p, _selected_point)) p.getView().Opacity = 0.5;
                }
            }
        }

        /// <summary>
        /// Step of the three-point correction, kept in ThreePointsManager: on Prev the points are
        /// placed on the prev image, on Post on the post image. Each assignment reloads the main
        /// image, relabels both buttons, swaps the compare pane, refits the view and repositions
        /// points and dots.
        /// </summary>
        private ThreePointsSteps ThreePointsStep
        {
            get { return ThreePointsManager.ThreePointsStep; }
            set
            {
                ThreePointsManager.ThreePointsStep = value;
                // status is true on the Prev step: the left button then cancels and the right one
                // goes on, while on Post they go back and start the correction.
                bool status = value == ThreePointsSteps.Prev;
                ViewModel.PointLeftButtonContent = status ? (string)Application.Current.FindResource("cancel") : (string)Application.Current.FindResource("before");
                ViewModel.PointRightButtonContent = status ? (string)Application.Current.FindResource("next") : (string)Application.Current.FindResource("correction_start");

                // On the Prev step a cut-out edit image, when one exists on disk, is shown instead
                // of the prev page file.
                var setting_before_mode = File.Exists(PDFManager.Instance.PDFDiffData.Prev.getCutoutEditFullFilePath(NowThumbnailIndex));
                var path = getImagePath(status);
                if (status && setting_before_mode)
                    path = PDFManager.Instance.PDFDiffData.Prev.getCutoutEditFullFilePath(NowThumbnailIndex);
                ViewModel.ImageSource.Value = ImageControlEx.getImageSource(path) as BitmapSource;
                View.MainImage.Source = ImageControlEx.getImageSource(path) as BitmapSource;

                // Entering the Post step with the enabled slots empty creates three markers where
                // the stored unabled points lie; getPoint is a fraction of the image, so (0.25,
                // 0.5) on an 800 by 600 viewbox gives (200, 300).
                if (!status && ThreePointsManager.EnabledPoints[0] == null)
                {
                    for (var i = 0; i < 3; ++i)
                    {
                        ThreePointsManager.EnabledPoints[i] = createPoint(new Point(
                            ThreePointsManager.UnabledPoints[i].getPoint().X * ViewModel.ViewboxWidth,
                            ThreePointsManager.UnabledPoints[i].getPoint().Y * ViewModel.ViewboxHeight
                            ), i);
                    }
                }

                // Called after any new points exist, so all of them are in place when the
                // visibility for the step is applied.
                ThreePointsManager.setVisibility(ThreePointsStep);

                // The compare pane shows the other image: post while prev points are placed, prev
                // while post points are placed.
                ViewModel.PrevCompareVisibility = status ? Visibility.Collapsed : Visibility.Visible;
                ViewModel.PostCompareVisibility = status ? Visibility.Visible : Visibility.Collapsed;

                // Fit comes first because the compare size, the markers and the dots are all
                // computed from the new viewbox size.
                runFitMode();
                updateCompareImageSize();
                followAll();
                updateEllipses();

                // Step1 on Prev and Step2 on Post; the right button sets Step3 when the correction
                // starts.
                ViewModel.ThreePointProgressStep.Value = status ? ThreePointProgressStepType.Step1 : ThreePointProgressStepType.Step2;
            }
        }
        /// <summary>
        /// Write-only; shows or hides whichever compare image the current step displays (post on
        /// Prev, prev otherwise). The wheel zoom uses it when the view overflows the viewer.
        /// </summary>
        private Visibility CompareImageVisibility
        {
            set
            {
                if (ThreePointsStep == ThreePointsSteps.Prev)
                {
                    ViewModel.PostCompareVisibility = value;
                }
                else
                {
                    ViewModel.PrevCompareVisibility = value;
                }
            }
        }

        /// <summary>
        /// Rectangle picked in rectangle mode. Assigning it also tells the view model whether
        /// anything is selected; assigning the current value again does nothing.
        /// </summary>
        private CreateRectPresenter SelectedRect
        {
            get { return selected_rect; }
            set
            {
                if (selected_rect == value) { return; }
                ViewModel.IsSelecting = value != null;
                selected_rect = value;
            }
        }
        /// <summary>
        /// Rectangles of the page in rectangle mode. Their corners x1, y1, x2, y2 are fractions of
        /// the image; saveInfo and runAutoScalingWithSubLayerPerspectiveUser turn them into
        /// prev-image pixels.
        /// </summary>
        private List<CreateRectPresenter> rects = new List<CreateRectPresenter>();

        /// <summary>
        /// Chooses the engine for user rectangles in updateImageWithSubLayerAsync: set true by the
        /// Rect2 scaling type and false by Rect.
        /// </summary>
        public bool IsNewVerRecting { get; set; } = false;
        /// <summary>
        /// Turns rectangle mode on or off. Entering loads the prev image, frames it with a margin
        /// for the handles, rebuilds the page's saved rectangles and hooks the canvas mouse events;
        /// leaving stores the rectangles on the page, shows the diff image again and unhooks the
        /// events. The IsVisible checks skip the setup or teardown when the overlay is already in
        /// the wanted state.
        /// </summary>
        public bool IsRecting
        {
            get { return _is_recting; }
            set
            {
                if (value == _is_recting) return;
                _is_recting = value;
                Visibility visible = value ? Visibility.Visible : Visibility.Collapsed;
                if (value)
                {
                    PDFDiffData diff_data = PDFManager.Instance.PDFDiffData;
                    if (View.CreateRectView.IsVisible)
                    {
                        return;
                    }
                    IsRecting = true;
                    // Prefers the cut-out edit image; otherwise getImagePath(true) gives the prev
                    // page file, or its pre-correction backup when one exists.
                    string before_editimage_path = PDFManager.Instance.PDFDiffData.Prev.getCutoutEditFullFilePath(NowThumbnailIndex);
                    var path = File.Exists(before_editimage_path) ? before_editimage_path : getImagePath(true);

                    ViewModel.ImageSource.Value = ImageControlEx.getImageSource(path) as BitmapSource;
                    View.MainImage.Source = ImageControlEx.getImageSource(path) as BitmapSource;
                    // The image gets a ButtonWidth margin on every side, so the viewbox must
                    // change to keep the image area at its old aspect.
                    View.MainImage.Margin = new Thickness(CreateRectViewModel.ButtonWidth);
                    // The longer side is kept and the shorter one recomputed so the inner area
                    // keeps the ratio: a 1000 by 500 viewbox with ButtonWidth 20 has aspect 2, and
                    // its width becomes (500 - 40) * 2 + 40 = 960, leaving a 920 by 460 image.
                    if (ViewModel.ViewboxWidth > ViewModel.ViewboxHeight)
                    {
                        var aspect = ViewModel.ViewboxWidth / ViewModel.ViewboxHeight;
                        ViewModel.ViewboxWidth = (ViewModel.ViewboxHeight - CreateRectViewModel.ButtonWidth * 2) * aspect + CreateRectViewModel.ButtonWidth * 2;
                    }
                    else
                    {
                        var aspect = ViewModel.ViewboxHeight / ViewModel.ViewboxWidth;
                        ViewModel.ViewboxHeight = (ViewModel.ViewboxWidth - CreateRectViewModel.ButtonWidth * 2) * aspect + CreateRectViewModel.ButtonWidth * 2;
                    }

                    // Saved rectangles are prev-image pixels; dividing by PrevSize gives the
                    // fractions the rectangle presenters use, so x0 = 100 on a 2000 px wide page
                    // becomes 0.05.
                    var in_rects = diff_data.PageInfoList[NowThumbnailIndex].Rects;

                    // A fresh list; createRect adds every rectangle it builds to it.
                    rects = new List<CreateRectPresenter>();
                    if (in_rects != null)
                    {
                        for (var i = 0; i < in_rects.Length; ++i)
                        {
                            var rect = createRect(new Point(0, 0));
                            int width = CurrentPageInfo.PrevSize.Width;
                            int height = CurrentPageInfo.PrevSize.Height;
                            rect.x1 = (double)in_rects[i].x0 / width;
                            rect.y1 = (double)in_rects[i].y0 / height;
                            rect.x2 = (double)in_rects[i].x1 / width;
                            rect.y2 = (double)in_rects[i].y1 / height;
                            rect.IsSelected = false;
                            // Places the rectangle from its fractions at the current image size.
                            rect.followZoom();
                        }
                    }

                    // Hooked only on entry and removed on exit, so the handlers are attached once
                    // per session.
                    setMouseEvents();
                }
                else
                {
                    if (false == View.CreateRectView.IsVisible)
                    {
                        return;
                    }
                    // Must run before the canvas is cleared: saveInfo reads the rectangle list and
                    // writes the page's rectangles.
                    this.saveInfo();
                    View.MainImage.Margin = new Thickness(0);
                    View.RectCanvas.Children.Clear();
                    // Back to the diff image, from the same call setPreviewImage uses for the diff
                    // view.
                    string path = PDFManager.Instance.PDFDiffData.getImagePath(NowThumbnailIndex, true);
                    ViewModel.ImageSource.Value = ImageControlEx.getImageSource(path) as BitmapSource;
                    View.MainImage.Source = ImageControlEx.getImageSource(path) as BitmapSource;
                    releaseMouseEvents();
                }
                View.CreateRectView.Visibility = visible;
                View.RectCanvas.Visibility = visible;
                ViewModel.IsRecting = value;
            }
        }
        /// <summary>
        /// True from the create-rectangle command until the next mouse up or leave on the canvas;
        /// while true a mouse down starts a new rectangle instead of selecting one.
        /// </summary>
        public bool IsCreatingRect { get; private set; } = false;
        private CreateRectPresenter selected_rect = null;
        private bool _is_recting = false;

        /// <summary>
        /// Canvas point of the last mouse down; the fixed corner while a new rectangle is dragged
        /// out.
        /// </summary>
        public Point pre_pos;


        /// <summary>
        /// Whether blur is on for the page on screen; it is copied into DiffInfo.Use_bulur and the
        /// page's IsBlurUsed, and each change recolors the blur button.
        /// </summary>
        ReactiveProperty<bool> BlurManagement { get; } = new ReactiveProperty<bool>(false);
        /// <summary>
        /// Whether the stamp is shown; it tracks StampStatus being anything other than None and
        /// recolors the stamp button.
        /// </summary>
        ReactiveProperty<bool> StampManagement { get; } = new ReactiveProperty<bool>(false);

        /// <summary>
        /// Base diff settings for the engine calls. Every change assigns a fresh clone rather than
        /// editing the object in place; it starts with a 31 by 31 kernel and threshold 80.
        /// </summary>
        private DiffInfo DiffInfo { get; set; } = new DiffInfo()
        {
            Karnel_size = new MSize() { Width = 31, Height = 31 },

            option_threshold = 80       //画像補正: 閾値指定
        };
        /// <summary>
        /// Path of the work archive last opened; empty when none, in which case saving suggests the
        /// post file's name.
        /// </summary>
        private string _prinovex_filename = "";

        /// <summary>
        /// Loading overlay opened through NotifyDisplayStateLoadingRingEvent; null when none is
        /// showing.
        /// </summary>
        private MainLoading _main_loading;
        /// <summary>
        /// The setup calls only attach handlers; no page is loaded here, which happens later when a
        /// dialog or an opened archive calls loadThumbnailImages.
        /// </summary>
        public MainPresenter(MainWindow v, MainViewModel vm, IEventAggregator eventAggregator, IDialogService dialogService) : base(v, vm)
        {
            this.EventAggregator = eventAggregator;
            this.DialogService = dialogService;
            this.setupCommandObject();
            this.setupEventObject();
            this.setupPointsObject();
            this.setupRectObject();
            this.SetupEditImage();

            this.ViewModel.UserName = UserInfoManager.Instance.UserData.Name;
            // Shown usage adds the uses not yet reported to the server (OfflineCount) to the
            // server's count.
            this.ViewModel.UseNum = UserInfoManager.Instance.UserData.UserCount + UserInfoManager.Instance.OfflineCount;
            this.ViewModel.LimitNum = UserInfoManager.Instance.UserData.MaxCount;

            // Item1 carries the file paths and Item2 the DPI; the DPI is stored so
            // returnThumbnailView can reopen the dialog with the same value.
            var eventAggregatorGoToThum = this.EventAggregator.GetEvent<GoToThumbnailDialogEvent>();

            eventAggregatorGoToThum.Subscribe((paths) => {
                SelectedDpi = paths.Item2;
                this.createDialog(OldThumbnailPresenter.create(paths.Item1, paths.Item2, this.DialogService));
            });

            // Opening from outside: thumbnails load on the dispatcher only when the archive
            // opened, but the main window is requested either way.
            this.EventAggregator.GetEvent<OpenPrinovexFileEvent>().Subscribe(async (path) => {
                var is_open = await this.openFromPrinovexFile(path);
                if (is_open)
                {
                    await this.View.Dispatcher.InvokeAsync(async () => await this.loadThumbnailImages());
                }
                this.EventAggregator.GetEvent<GoToMainWindowEvent>().Publish();
            });

            // A true result from the confirmation keeps the application running; otherwise the
            // window closes before AppTerminateEvent is published.
            this.EventAggregator.GetEvent<CheckAppTerminateEvent>().Subscribe(() =>
            {
                if (ConfirmPresenter.runConfirm((string)Application.Current.FindResource("confirm_not_keeping_date"), (string)Application.Current.FindResource("confirm"), ConfirmType.YesNo, true)) return;

                this.View.Close();
                this.EventAggregator.GetEvent<AppTerminateEvent>().Publish();
            });

            // Each new non-null image points the magnifier back at the main image element.
            this.ViewModel.ImageSource.Subscribe(image =>
            {
                if (image == null) return;
                this.ViewModel.MagnigierImageSource.Value = this.View.MainImage;
            })
            .AddTo(this.Disposables);

            BlurManagement.Subscribe(res =>
            {
                this.ViewModel.BlurButtonBackGround.Value = res ? this.ViewModel.PressColor : this.ViewModel.NonPressColor;
            }).AddTo(this.Disposables);

            StampManagement.Subscribe(res =>
            {
                this.ViewModel.StampButtonBackGround.Value = res ? this.ViewModel.PressColor : this.ViewModel.NonPressColor;
            }).AddTo(this.Disposables);

            // 進捗バーが非表示の場合、表示する
            this.EventAggregator.GetEvent<NotifyDisplayStateLoadingRingEvent>()
                                .Subscribe(item =>
                                {
                                    // Item1 shows or hides the overlay and Item2 is the resource
                                    // key of its text; a hide request with no overlay open is
                                    // ignored.
                                    var res = item.Item1;
                                    var message = item.Item2;
                                    if (res)
                                    {
                                        // The new MainLoading disables the main menu and shows the
                                        // ring until it is disposed.
                                        _main_loading = new MainLoading(ViewModel, (string)Application.Current.FindResource(message));
                                        Trace.WriteLine("プログレス_表示");
                                    }
                                    else if (_main_loading != null)
                                    {
                                        _main_loading.Dispose();
                                        _main_loading = null;
                                        Trace.WriteLine("プログレス_非表示");
                                    }
                                }).AddTo(Disposables);
        }


        /// <summary>
        /// Discards the current work and returns to the launcher. With message true a true
        /// confirmation result cancels; then the work folders are deleted, the shared PDF data
        /// reset, and the page transform and display settings put back to defaults.
        /// </summary>
        private async Task ReturnToTop(bool message = true)
        {
            if (message && ConfirmPresenter.runConfirm((string)Application.Current.FindResource("delete_work"), (string)Application.Current.FindResource("confirm"), ConfirmType.YesNo, true)) return;
            this._prinovex_filename = "";
            this.EventAggregator.GetEvent<NotifyModeChange>().Publish(EditType.LauncherSelect);
            this.deleteDirectory();
            PDFManager.resetInstance();

            // true also deletes CutImageFolder.
            await this.ResetValue(true);
            ViewModel.AutoScalingStatusType.Value = AutoScalingStatus.Enable;
            this.ViewModel.DisplayImageType.Value = DisplayImageType.Diff;
            this.EventAggregator.GetEvent<GoToLauncherEvent>().Publish(LauncherType.Main);
        }

        /// <summary>
        /// Deletes every folder under the configuration folder except DEBUG and Log; files directly
        /// in it stay. A folder that cannot be deleted is logged and the loop goes on, so one
        /// locked file leaves only its folder behind.
        /// </summary>
        private void deleteDirectory()
        {
            var app_dir = ConfigPath.ConfigDir;
            var dirs = Directory.GetDirectories(app_dir);
            foreach (var dir in dirs)
            {
                if (Path.GetFileName(dir) == "DEBUG" || Path.GetFileName(dir) == "Log") { continue; }
                DirectoryInfo directory = new DirectoryInfo(dir);
                try
                {
                    directory.Delete(true);
                }
                catch (Exception e)
                {
                    Log.write(e);
                }
            }
        }


        /// <summary>
        /// Page change from code: the thumbnail is marked first, then ChangePage saves the page
        /// being left and shows the new one.
        /// </summary>
        private void updatePage(int index)
        {
            this.MainThumbnailPresenter.SetThumbnailSelected(index);
            this.ChangePage(index);
        }

        /// <summary>
        /// Leaves the main window for the thumbnail dialog of the same two files, with the DPI
        /// chosen before. A true confirmation result cancels, and nothing happens when no data is
        /// loaded.
        /// </summary>
        private async Task returnThumbnailView()
        {
            if (ConfirmPresenter.runConfirm((string)Application.Current.FindResource("delete_work"), (string)Application.Current.FindResource("confirm"), ConfirmType.YesNo, true)) return;
            var diff_data = PDFManager.Instance.PDFDiffData;
            if (diff_data == null) return;
            string prev_path = diff_data.Prev.FileName;
            string post_path = diff_data.Post.FileName;
            PDFPathTuple tuple = new PDFPathTuple(prev_path, post_path, diff_data.DiffDirPath);
            Trace.WriteLine("切り抜きモード終了処理_開始");
            EventAggregator.GetEvent<NotifyModeChange>().Publish(EditType.LauncherSelect);
            Trace.WriteLine("切り抜きモード終了処理_終了");
            // The dialog receives paths already copied out of the data, so the data reset below
            // does not affect it.
            this.createDialog(OldThumbnailPresenter.create(tuple, SelectedDpi, DialogService));
            // exitPoint runs only when the three-point view is showing, since it cleans up markers
            // that must exist; finishRect leaves rectangle mode and stores its rectangles.
            if (this.View.ThreePointsView.Visibility == Visibility.Visible)
            {
                exitPoint();
            }
            this.finishRect();
            this.View.Hide();
            PDFManager.resetInstance();
            this.ViewModel.DisplayImageType.Value = DisplayImageType.Diff;
            await this.ResetValue(true);
        }






        /// <summary>
        /// Moves the loupe to point_now. The loupe is a VisualBrush whose Viewbox is centered on
        /// the point, drawn on a canvas also centered on it. With attach_cursor true the system
        /// cursor is moved there too, and in rectangle mode the selected rectangle's outline is
        /// redrawn inside the loupe.
        /// </summary>
        private void updateMagnifyPoint(Point point_now, bool attach_cursor = true)
        {
            var brush = (VisualBrush)View.MagnifierRect.Fill;

            //変換後
            var pos_x = point_now.X;
            var pos_y = point_now.Y;

            /*
             * mainimageの左上座標(cursor_leftup)を計算し、画像の範囲外にカーソルがある時
             * 範囲内にpos_x / pos_yを修正する。
             */
            if (this.ViewModel.MagnifierPointVisibility == Visibility.Visible)
            {
                // While a marker indicator is shown the point is clamped to the image's rectangle:
                // with the image at x 40 and 800 wide, x 900 becomes 840.
                Point cursor_leftup = this.View.MainImage.TranslatePoint(new Point(0, 0), this.View.MainImageGrid);
                if (pos_x < cursor_leftup.X) { pos_x = cursor_leftup.X; }
                if (pos_y < cursor_leftup.Y) { pos_y = cursor_leftup.Y; }
                if (pos_x > cursor_leftup.X + View.MainImage.ActualWidth) { pos_x = cursor_leftup.X + View.MainImage.ActualWidth; }
                if (pos_y > cursor_leftup.Y + View.MainImage.ActualHeight) { pos_y = cursor_leftup.Y + View.MainImage.ActualHeight; }
            }


            // Viewbox is a Rect struct, so a copy is changed and assigned back.
            var rect = brush.Viewbox;
            var ofs_x = rect.Width / 2;
            var ofs_y = rect.Height / 2;

            var imgup_leftup = this.View.MainImage.TranslatePoint(new Point(0, 0), this.View.MainImageGrid);
            rect.X = pos_x - ofs_x + imgup_leftup.X;    //虫眼鏡表示画像の頭出し(上下左右の同じ座標にカーソルがくるようにCanavasにVisualBrushを表示)
            rect.Y = pos_y - ofs_y + imgup_leftup.Y;    //虫眼鏡表示画像の頭出し(上下左右の同じ座標にカーソルがくるようにCanavasにVisualBrushを表示)
            brush.Viewbox = rect;

            Canvas.SetLeft(View.magnifierCanvas, pos_x - View.MagnifierRect.Width / 2 + imgup_leftup.X); //原因不明の左右にズレを修正
            Canvas.SetTop(View.magnifierCanvas, pos_y - View.MagnifierRect.Height / 2 + imgup_leftup.Y);


            // Mouse moves with a marker indicator shown pass true, snapping the cursor to the
            // clamped point; PointToScreen gives the screen pixels the Windows Forms cursor needs.
            if (attach_cursor)
            {
                var point = View.MainImage.PointToScreen(new Point(pos_x, pos_y));
                WinForms.Cursor.Position = new System.Drawing.Point((int)point.X, (int)point.Y);
            }


            //四角ずれ修正
            if (IsRecting && SelectedRect != null)
            {
                var points = new PointCollection();
                // Loupe magnification is 4 over the loupe width in hundreds, so LoupeWidth 100, 50
                // and 25 give 4, 8 and 16. Each corner is its distance from the cursor times that
                // scale from the loupe center: x1 = 0.5 on an 800 wide image is 400, 10 px right
                // of a cursor at 390, so 40 px right of center at scale 4.
                var zoom_scale = 4.0 / (ViewModel.LoupeViewBox.Width / 100);
                points.Add(new Point(
                    (SelectedRect.x1 * View.MainImage.ActualWidth - point_now.X) * zoom_scale + View.MagnifierRect.Width / 2,
                    (SelectedRect.y1 * View.MainImage.ActualHeight - pos_y) * zoom_scale + View.MagnifierRect.Height / 2 + imgup_leftup.Y));
                points.Add(new Point(
                    (SelectedRect.x2 * View.MainImage.ActualWidth - point_now.X) * zoom_scale + View.MagnifierRect.Width / 2,
                    (SelectedRect.y1 * View.MainImage.ActualHeight - pos_y) * zoom_scale + View.MagnifierRect.Height / 2 + imgup_leftup.Y));
                points.Add(new Point(
                    (SelectedRect.x2 * View.MainImage.ActualWidth - point_now.X) * zoom_scale + View.MagnifierRect.Width / 2,
                    (SelectedRect.y2 * View.MainImage.ActualHeight - pos_y) * zoom_scale + View.MagnifierRect.Height / 2 - imgup_leftup.Y));
                points.Add(new Point(
                    (SelectedRect.x1 * View.MainImage.ActualWidth - point_now.X) * zoom_scale + View.MagnifierRect.Width / 2,
                    (SelectedRect.y2 * View.MainImage.ActualHeight - pos_y) * zoom_scale + View.MagnifierRect.Height / 2 - imgup_leftup.Y));
                View.RectLine.Points = points;
            }
            
        }

        /// <summary>
        /// Shows viewbox height over image height as a whole percentage rounded down: 600 over 1200
        /// gives 50. With no image the height stays -1 and the value comes out negative; nothing
        /// happens before the thumbnail list exists.
        /// </summary>
        private void updateImageMagnifyingPower()
        {
            if (this.ViewModel.ThumbnailList == null) return;
            double view_height = ViewModel.ViewboxHeight;
            double image_height = -1;
            if (ViewModel.ImageSource.Value != null)
            {
                image_height = ViewModel.ImageSource.Value.Height;
            }
            var magnifying_power = Math.Floor(view_height / image_height * 100);
            this.ViewModel.MagnifyingPower = (int)magnifying_power;
        }

        /// <summary>
        /// Sizes the viewbox so the whole image fits the scroll viewer at its aspect. The usable
        /// area is the viewer minus one scroll bar thickness each way, taken from the default size
        /// of a new Windows Forms scroll bar. One side is fitted first by image and view shape, and
        /// the other side is fitted instead when the first would overflow.
        /// </summary>
        private void runFitMode()
        {
            if (PDFManager.Instance.PDFDiffData == null)
            {
                return;
            }

            var view_height = View.MainScrollViewer.ActualHeight - new WinForms.HScrollBar().Height;
            var view_width = View.MainScrollViewer.ActualWidth - new WinForms.VScrollBar().Width;
            var image_height = -1.0;
            var image_width = -1.0;
            if (ViewModel.ImageSource.Value != null)
            {
                image_height = ViewModel.ImageSource.Value.Height;
                image_width = ViewModel.ImageSource.Value.Width;
            }
            // Example: a 1000 by 1414 tall image in an 800 by 600 view takes the inner else;
            // height 600 gives width 600 * 1000 / 1414 = 424, which fits in 800, so the viewbox
            // becomes 424 by 600.
            if (image_height > image_width) //高さ優先
            {
                // Tall image in a tall view: fit the width first and fall back to the height.
                if (view_height > view_width)
                {
                    var view_height_temp = View.MainScrollViewer.ActualHeight - new WinForms.HScrollBar().Height;
                    var scaled_width = view_width;
                    var scaled_height = scaled_width * image_height / image_width;
                    if (view_height_temp > scaled_height)
                    {
                        ViewModel.ViewboxWidth = scaled_width;
                        ViewModel.ViewboxHeight = scaled_height;
                    }
                    else if (ViewModel.ViewboxHeight != view_height_temp)
                    {
                        ViewModel.ViewboxWidth = view_height_temp * image_width / image_height;
                        ViewModel.ViewboxHeight = view_height_temp;
                    }
                }
                else
                {
                    // Tall image in a wide view: fit the height first and fall back to the width.
                    var view_width_temp = View.MainScrollViewer.ActualWidth - new WinForms.VScrollBar().Width;
                    var scaled_height = view_height;
                    var scaled_width = scaled_height * image_width / image_height;
                    if (view_width_temp > scaled_width)
                    {
                        ViewModel.ViewboxWidth = scaled_width;
                        ViewModel.ViewboxHeight = scaled_height;
                    }
                    else if (ViewModel.ViewboxWidth != view_width_temp)
                    {
                        ViewModel.ViewboxWidth = view_width_temp;
                        ViewModel.ViewboxHeight = view_width_temp * image_height / image_width;
                    }
                }
            }
            else
            {
                // Wide or square image: a tall view fits the height first and a wide view the
                // width first, each falling back to the other side.
                if (view_height > view_width)
                {
                    var view_width_temp = View.MainScrollViewer.ActualWidth - new WinForms.VScrollBar().Width;
                    var scaled_height = view_height;
                    var scaled_width = scaled_height * image_width / image_height;
                    if (view_width_temp > scaled_width)
                    {
                        ViewModel.ViewboxWidth = scaled_width;
                        ViewModel.ViewboxHeight = scaled_height;
                    }
                    else if (ViewModel.ViewboxWidth != view_width_temp)
                    {
                        ViewModel.ViewboxWidth = view_width_temp;
                        ViewModel.ViewboxHeight = view_width_temp * image_height / image_width;
                    }
                }
                else
                {
                    var view_height_temp = View.MainScrollViewer.ActualHeight - new WinForms.HScrollBar().Height;
                    var scaled_width = view_width;
                    var scaled_height = scaled_width * image_height / image_width;
                    if (view_height_temp > scaled_height)
                    {
                        ViewModel.ViewboxWidth = scaled_width;
                        ViewModel.ViewboxHeight = scaled_height;
                    }
                    else
                    {
                        ViewModel.ViewboxWidth = view_height_temp * image_width / image_height;
                        ViewModel.ViewboxHeight = view_height_temp;
                    }
                }
            }
            // -1 marks fit mode for MainScrollViewer_SizeChanged; the zoom box and typed zoom set
            // other values.
            this.ViewModel.MagnifyingPower = -1;
            // The combo is set to Fit only when it shows something else.
            if (View.DisplayTool.ImageZoomComboBox.SelectedIndex == (int)Zoom.Fit) return;
            View.DisplayTool.ImageZoomComboBox.SelectedIndex = (int)Zoom.Fit;
        }


        /// <summary>
        /// True while loadThumbnailImages runs; updateTransformAsync and threshold changes skip
        /// their redraw during that time.
        /// </summary>
        private bool LoadingImage = false;
        /// <summary>
        /// Builds the thumbnail strip for the loaded diff data, shows the first or the saved page,
        /// reports usage when the pages are new, and restores stamp, blur and correction level into
        /// the controls and DiffInfo. With no data it clears the image and hides the strip.
        /// </summary>
        private async Task loadThumbnailImages()
        {
            this.LoadingImage = true;
            View.Show();
            // The previous strip is cleaned up before a new one is created.
            if (this.MainThumbnailPresenter != null)
            {
                this.MainThumbnailPresenter.CleanUp();
            }
            this.MainThumbnailPresenter = null;
            PDFDiffData pdf_diff_data = PDFManager.Instance.PDFDiffData;
            if (pdf_diff_data == null)
            {
                ViewModel.ImageSource.Value = null;
                this.ViewModel.IsThumbnailViewShow = false;
                return;
            }
            this.ViewModel.IsThumbnailViewShow = true;
            this._max_page = pdf_diff_data.DiffPageCount;

            // One thumbnail per diff page, read from the thumbnail file on disk; Index is the
            // zero-based page.
            for (int i = 0; i < _max_page; i++)
            {
                var thumbnail = new ThumbnailModel();

                thumbnail.ImageDir = pdf_diff_data.DiffDirPath;
                thumbnail.Index = i;

                var path = pdf_diff_data.getThumbnailPath(i);
                thumbnail.ImageSource = ImageControlEx.getImageSource(path) as BitmapSource;

                this.ViewModel.ThumbnailList.Add(thumbnail);
            }

            this.MainThumbnailPresenter = MainThumbnailPresenter.create(out MainThumbnailView thumbnails);
            this.MainThumbnailPresenter.SetThubnailImages(ViewModel.ThumbnailList);

            // Opened from an archive: go to the page saved in LastIndex (is_save true still does
            // not save, since ChangePage checks _no_countup). A new comparison starts at page 0
            // without saving.
            if (this._no_countup)
            {
                this.ChangePage(pdf_diff_data.LastIndex, true);
                MainThumbnailPresenter.SelectedThumbnailNo = pdf_diff_data.LastIndex;
            }
            else
            {
                this.ChangePage(0, false);
                MainThumbnailPresenter.SelectedThumbnailNo = 0;
            }
            // Thumbnail clicks: -1 is no selection. While the edit canvas has content the move is
            // refused with a notice and the previous thumbnail is selected again.
            MainThumbnailPresenter.ThumbnailSelected = (selected_index) =>
            {
                if (selected_index == -1) { return; }

                if (View.EditCanvas.Children.Count != 0)
                {
                    ConfirmPresenter.runConfirm((string)Application.Current.FindResource("precautions_when_processing_cut_parts"), (string)Application.Current.FindResource("confirm"), ConfirmType.OKOnly, true);
                    MainThumbnailPresenter.RestoreSelection();
                    return;
                }

                this.ChangePage(selected_index);
                MainThumbnailPresenter.SelectedThumbnailNo = selected_index;
            };
            this.ViewModel.PdfSum = this.ViewModel.ThumbnailList.Count;
            this.ViewModel.IsEnabledPrevious = false;
            // Previous starts disabled on page 0; Next is enabled only with more than one page.
            this.ViewModel.IsEnabledNext = (this._max_page > 1);
            this.View.ThubnailArea.Children.Add(thumbnails);

            // Usage reporting sends this load's pages plus uses kept offline: 5 pages with 3
            // stored gives 8. On success the server's count is shown and the offline count drops
            // to 0; on failure it grows by 5 to 8 and the shown count is the stored count plus it.
            if (!this._no_countup)
            {
                int count = pdf_diff_data.DiffPageCount + UserInfoManager.Instance.OfflineCount;
                var user_data = UserInfoManager.Instance.UserData;
                string license_code = "";
                string sub_code = "";
                if (user_data.LicenseCode != null || !StringEx.empty(user_data.LicenseCode))
                {
                    license_code = user_data.LicenseCode;
                    if (!StringEx.empty(user_data.SubCode))
                    {
                        sub_code = user_data.SubCode;
                    }
                }
                // Date sent with the count, as year-month-day.
                string date = DateTime.Now.Date.ToString("yyyy-MM-dd");
                var count_result = await ServerAPI.countUp(license_code, sub_code, count, date);
                if (ResultCodeEx.isSuccess(count_result.Item1))
                {
                    this.ViewModel.UseNum = count_result.Item2.UserCount;
                    if (UserInfoManager.Instance.OfflineCount != 0)
                    {
                        UserInfoManager.Instance.OfflineCount = 0;
                    }
                }
                else
                {
                    UserInfoManager.Instance.OfflineCount += pdf_diff_data.DiffPageCount;
                    this.ViewModel.UseNum = UserInfoManager.Instance.UserData.UserCount + UserInfoManager.Instance.OfflineCount;
                }
                // Local info is saved after either outcome.
                UserInfoManager.Instance.saveLocalInfo();
            }

            // Refits here unless the zoom text shows the fit entry; in that case ChangePage,
            // called above, runs the fit itself.
            if (this.ViewModel.WindowMagnifyingPower != (string)Application.Current.FindResource("fit"))
                this.runFitMode();

            this.ViewModel.PrevFileName = pdf_diff_data.Prev.FileName;
            this.ViewModel.PostFileName = pdf_diff_data.Post.FileName;

            Keyboard.Focus(View.MainScrollViewer);
            this.ViewModel.IsEnabledMainMenuControl = true;

            this.ViewModel.StampStatus = UserInfoManager.Instance.StampStatus;
            // The stamp button follows the restored status, so its first press turns it off.
            StampManagement.Value = UserInfoManager.Instance.StampStatus != StampStatus.None;

            // Blur and correction level from the controls go into a new DiffInfo; Use_bulur is
            // true only when the blur button is on.
            var info = DiffInfo.clone();
            info.Use_bulur = false;
            if (BlurManagement.Value) { info.Use_bulur = true; }
            info.Cover_level = View.DisplayTool.MisalignmentCorrectionLevelComboBox.SelectedIndex;
            DiffInfo = info.clone();

            // Cleared last so later loads count usage again.
            this._no_countup = false;

            this.LoadingImage = false;
        }

        /// <summary>
        /// Shows the image of the page on screen through getImagePath, the diff image when
        /// select_diff_image is true. A load error is logged and clears the view model image.
        /// </summary>
        private void setPreviewImage(bool select_diff_image = true)
        {
            try
            {
                BitmapSource source = null;
                PDFDiffData diff_data = PDFManager.Instance.PDFDiffData;
                if (diff_data != null)
                {
                    source = ImageControlEx.getImageSource(diff_data.getImagePath(NowThumbnailIndex, select_diff_image)) as BitmapSource;
                }
                this.ViewModel.ImageSource.Value = source;
                this.View.MainImage.Source = source;
            }
            catch (Exception e)
            {
                Log.write(e);
                this.ViewModel.ImageSource.Value = null;
            }
        }

        /// <summary>
        /// Redisplays the diff image and sets Previous and Next for the position: with 3 pages,
        /// index 2 disables Next and enables Previous. With one page only Previous is touched at
        /// index 0, so Next keeps its earlier state.
        /// </summary>
        private void changePreviewImage()
        {
            this.setPreviewImage();

            if (this.NowThumbnailIndex == 0)
            {
                this.ViewModel.IsEnabledPrevious = false;

                if (!(this._max_page <= 1) && !this.ViewModel.IsEnabledNext)
                    this.ViewModel.IsEnabledNext = true;
            }
            else if (this.NowThumbnailIndex >= this.ViewModel.ThumbnailList.Count - 1)
            {
                this.ViewModel.IsEnabledNext = false;

                if (!(this._max_page <= 1) && !this.ViewModel.IsEnabledPrevious)
                    this.ViewModel.IsEnabledPrevious = true;
            }
            else
            {
                this.ViewModel.IsEnabledPrevious = true;
                this.ViewModel.IsEnabledNext = true;
            }
        }

        /// <summary>
        /// Pans by dragging: scrolls opposite to the mouse movement since the last call, so the
        /// image follows the cursor; moving right 30 px lowers the horizontal offset by 30. Nothing
        /// happens unless a pan started, or while a marker or rectangle is selected.
        /// </summary>
        private void updateImagePoint(Point now_pos)
        {
            if (this._last_drag_pos == null || this.SelectedPoint != null || this.selected_rect != null) { return; }

            var offset = now_pos - this._last_drag_pos.Value;
            this._last_drag_pos = now_pos;
            View.MainScrollViewer.ScrollToHorizontalOffset(View.MainScrollViewer.HorizontalOffset - offset.X);
            View.MainScrollViewer.ScrollToVerticalOffset(View.MainScrollViewer.VerticalOffset - offset.Y);



            // Applies the new scroll offsets at once instead of at the next layout pass.
            View.MainScrollViewer.UpdateLayout();
        }

        /// <summary>
        /// Command that opens the TDialogPres dialog by calling its public static parameterless
        /// create method through reflection; a type without such a method fails when the command
        /// runs.
        /// </summary>
        private ICommand createDialogCommand<TDialogPres>() where TDialogPres : DialogPresenter => new DelegateCommand
        {
            ExecuteHandler = (p) => this.createDialog(
                (DialogPresenter)typeof(TDialogPres).GetMethod("create").Invoke(null, null))
        };

        /// <summary>
        /// Opens p as the one dialog. ContinueFunc depends on the dialog type: the thumbnail dialog
        /// goes on to the diff progress, the progress dialog loads the thumbnails, and the setting
        /// dialogs just close. FinishFunc closes the dialog and, when the main window is hidden,
        /// requests the main window after progress or the launcher otherwise.
        /// </summary>
        private void createDialog(DialogPresenter p)
        {
            this.destroyDialog();
            this.DialogPresenter = p;
            switch (this.DialogPresenter.getType())
            {
                case DialogType.Thumbnail:
                    DialogPresenter.ContinueFunc = (obj) =>
                    {
                        this.ContinueToProgress(obj);
                    };
                    break;

                case DialogType.Progress:
                    DialogPresenter.ContinueFunc = async (obj) =>
                    {
                        await this.loadThumbnailImages();
                    };
                    break;

                case DialogType.Setting:
                    DialogPresenter.ContinueFunc = (obj) =>
                    {
                        this.destroyDialog();
                    };
                    break;
                case DialogType.ProxySetting:
                    DialogPresenter.ContinueFunc = (obj) =>
                    {
                        this.destroyDialog();
                    };
                    break;
            }

            // The type is read from the DialogPresenter field when the callback runs.
            DialogPresenter.FinishFunc = () =>
            {
                // ホーム画面の場合はメイン画面を表示する
                if (!View.IsVisible)
                {
                    if (ViewModel.SourceImageSource.Value != null)
                        ViewModel.SourceImageSource.Value = null;

                    if (DialogPresenter.getType() == DialogType.Progress)
                        EventAggregator.GetEvent<GoToMainWindowEvent>().Publish();
                    else
                        EventAggregator.GetEvent<GoToLauncherEvent>().Publish(null);
                }

                this.destroyDialog();
            };
            DialogPresenter.show();
        }

        /// <summary>
        /// Destroys the open dialog, if any, and clears the field; with none open it only clears
        /// it.
        /// </summary>
        private void destroyDialog()
        {
            if (this.DialogPresenter != null)
            {
                this.DialogPresenter.destroy();
            }
            Trace.WriteLine("DialogPresenter add NULL");
            this.DialogPresenter = null;
            Trace.WriteLine("DialogPresenter is NULL");
        }

        /// <summary>
        /// Runs after the thumbnail dialog. obj must expose public fields Item1 (bool), Item2
        /// (bool) and Item3 (int), as a value tuple does, read by reflection: Item1 goes to
        /// Details_diff, Item2 and Item3 to createDiffImage. It opens the progress dialog, waits
        /// for the diff images, then loads thumbnails on success or returns to the thumbnail dialog
        /// on failure.
        /// </summary>
        private async void ContinueToProgress(object obj)
        {
            var info = this.DiffInfo.clone();
            var detail = (bool)obj.GetType().GetField("Item1")
                                            .GetValue(obj);

            var cover = (bool)obj.GetType().GetField("Item2")
                                            .GetValue(obj);

            var cover_level = (int)obj.GetType().GetField("Item3")
                                            .GetValue(obj);

            info.Details_diff = detail;
            this.DiffInfo = info;
            var pp = ProgressPresenter.create();
            this.createDialog(pp);
            var result = await pp.createDiffImage(this.DiffInfo.Details_diff, cover, cover_level);

            // FinishFunc runs first, so the progress dialog is gone and the main window requested
            // before the pages load.
            MethodEx.execute(pp.FinishFunc);
            if (result)
            {
                MethodEx.execute(pp.ContinueFunc, null);
            }
            else
            {
                await this.returnThumbnailView();
            }
        }
        /// <summary>
        /// True only when text has no character outside 0 to 9: "150" passes, "15.0" and "-5" fail.
        /// An empty string also passes, so the caller tests for empty separately.
        /// </summary>
        private static bool isTextAllowed(string text)
        {
            // 数字以外の入力が可能な場合の正規表現
            var reg_ex = new Regex("[^0-9]+");

            return !reg_ex.IsMatch(text);
        }

        /// <summary>
        /// Saves to PDF, hides the saving notice and shows the outcome. index is passed through: -1
        /// from the export command, the page on screen from the single-page command.
        /// </summary>
        private async Task runSaveImage2PDF(string save_path, int index)
        {
            var result_string = await this.saveImage2PDF(save_path, () => {}, index) ? (string)Application.Current.FindResource("finish_keeping_pdf") : (string)Application.Current.FindResource("fail_keep_pdf");
            this.ViewModel.SaveConfirmVisible = Visibility.Collapsed;

            ConfirmPresenter.runConfirm(result_string, "", ConfirmType.OKOnly, false);
        }

        /// <summary>
        /// Builds the PDF from the diff data's output data with a logo image read from the
        /// application resources; created_callback goes to the converter's OnCreatedPDF.
        /// </summary>
        private async Task<bool> saveImage2PDF(string save_path, Action created_callback, int index)
        {
            PDFDiffData pdf = PDFManager.Instance.PDFDiffData;
            PDFConverter converter = new PDFConverter();
            converter.OnCreatedPDF = created_callback;
            var pdf_outputdata = pdf.getOutputPDFData();
            var logo_stream = Application.GetResourceStream(new Uri(@"Resources/v5/PRINOVEX5_Logo2_20.png", UriKind.Relative)).Stream;
            return await converter.asyncConvertImage2PDF(save_path, pdf_outputdata, System.Drawing.Image.FromStream(logo_stream), index);
        }
        /// <summary>
        /// Same flow as runSaveImage2PDF but writes a TIFF and shows the same two messages.
        /// </summary>
        private async Task runSaveImage2TIFF(string save_path)
        {
            Console.WriteLine(save_path);
            var result_string = await this.saveImage2TIFF(save_path, () => {}) ? (string)Application.Current.FindResource("finish_keeping_pdf") : (string)Application.Current.FindResource("fail_keep_pdf");
            this.ViewModel.SaveConfirmVisible = Visibility.Collapsed;

            ConfirmPresenter.runConfirm(result_string, "", ConfirmType.OKOnly, false);
        }

        /// <summary>
        /// Converts the diff folder's images, DiffPageCount of them, into a TIFF at save_path.
        /// </summary>
        private async Task<bool> saveImage2TIFF(string save_path, Action created_callback)
        {
            PDFDiffData pdf = PDFManager.Instance.PDFDiffData;
            TIFFConverter tiffConverter = new TIFFConverter(save_path);
            string diffDirPath = pdf.getDiffDirFullPath();
            int pageCount = pdf.DiffPageCount; //ページ合計数
            return await tiffConverter.asyncConvertImage2TIFF(save_path, diffDirPath, pageCount);
        }

        /// <summary>
        /// Handles arrow-key moves of x and y (1 or 10 steps). In three-point mode the selected
        /// marker moves; with cut-out content on the edit canvas that image moves; otherwise the
        /// page transform is shifted and the diff redrawn after the debounce in
        /// updateTransformAsync.
        /// </summary>
        private async Task offerTranslate(int x, int y)
        {
            if (this.ViewModel.IsPointing)
            {
                await this.transPointCursor(x, y);
            }
            else if (View.EditCanvas.Children.Count > 0)
            {
                TransEditImageCursor(x, y);
            }
            else
            {
                if (this.CurrentPageInfo == null)
                {
                    return;
                }

                // The shift is applied to a clone that is then set on the page, so the page gets a
                // new transform object.
                TransformInfo new_transform = this.CurrentPageInfo.Transform.clone();
                new_transform.translate(x, y);

                this.CurrentPageInfo.setTransform(new_transform);
                await this.updateTransformAsync();
            }
        }

        /// <summary>
        /// Restores the page on screen and the display controls to their defaults and redraws it.
        /// delete_cut_folder removes the whole CutImageFolder; reset_initial_state (the reset-all
        /// command) puts back the page's diff image from its backup when the page was cut out.
        /// Returns at once when no page is current.
        /// </summary>
        private async Task ResetValue(bool delete_cut_folder, bool reset_initial_state = false)
        {
            if (this.CurrentPageInfo == null)
            {
                return;
            }

            // New transform built from zeros and the scale editor's original pixel size, dropping
            // any move, scale or rotation.
            TransformInfo transform = new TransformInfo(
                0,
                0,
                View.DiffTool.ScaleEditor.HorizontalOrgPixel,
                View.DiffTool.ScaleEditor.VerticalOrgPixel,
                0);
            this.CurrentPageInfo.setTransform(transform);
            // true also clears the stamp check box.
            this.initScaleControl(true);

            View.DiffTool.RotateEditor.initValue();
            View.DiffTool.ScaleEditor.initValue();
            View.DisplayTool.LoupeComboBox.SelectedIndex = 0;
            View.DisplayTool.MisalignmentCorrectionLevelComboBox.SelectedIndex = 0;
            BlurManagement.Value = false;
            StampManagement.Value = false;
            this.ViewModel.StampStatus = StampStatus.None;
            UserInfoManager.Instance.StampStatus = StampStatus.None;

            // The page is redrawn with the reset transform before any cut-out files are touched.
            await this.TransformAsync();

            var CutImageFolderPath = Path.Combine(ConfigPath.ConfigDir, "CutImageFolder");
            if (delete_cut_folder && Directory.Exists(CutImageFolderPath))
            {
                Directory.Delete(CutImageFolderPath, true);
            }
            // Reset-all path: acts only when the page has a cut-out edit image and a backup diff
            // image.
            if (reset_initial_state && Directory.Exists(CutImageFolderPath))
            {
                var diff_data = PDFManager.Instance.PDFDiffData;

                bool is_cutout = diff_data != null && File.Exists(diff_data.Prev.getCutoutEditFullFilePath(NowThumbnailIndex));
                if (is_cutout)
                {
                    var backup_path = diff_data.GetBackupDiffImagePath(NowThumbnailIndex);
                    if (File.Exists(backup_path))
                    {
                        var path = PDFManager.Instance.PDFDiffData.getImagePath(NowThumbnailIndex, true);
                        var source = ImageControlEx.getImageSource(backup_path) as BitmapSource;
                        var sourceSizeAfterWorking = new MSize { Width = View.DiffTool.ScaleEditor.HorizontalOrgPixel, Height = View.DiffTool.ScaleEditor.VerticalOrgPixel };
                        // The backup image and original size go through OrderUpdatePageInfo with
                        // Item4 false, which shows it, stores the size and writes it as the diff
                        // image.
                        this.EventAggregator.GetEvent<OrderUpdatePageInfo>().Publish((source, sourceSizeAfterWorking, NowThumbnailIndex, false));
                        // The diff file is deleted first because File.Move fails when the target
                        // exists; the backup file then becomes the diff image.
                        deleteFile(path);
                        DeleteCutImageSet(NowThumbnailIndex);
                        File.Move(backup_path, path);
                        // The page is published again so listeners reload it.
                        this.ViewModel.NowPageNumber.Value = NowThumbnailIndex;
                        this.EventAggregator.GetEvent<NotifyPageChange>().Publish(NowThumbnailIndex);
                        diff_data.PageInfoList[NowThumbnailIndex].IsCutEdited = false;
                        diff_data.Prev.Pages[NowThumbnailIndex].ResetResizedPageSize();
                    }
                }
            }
        }

        /// <summary>
        /// Removes the five files named after page_num in CutImageFolder; missing ones are skipped.
        /// </summary>
        public void DeleteCutImageSet(int page_num)
        {
            var baseDir = ConfigPath.ConfigDir;
            var movingFilepath = Path.Combine(baseDir, "CutImageFolder", $"prevMoved_{page_num}.png");
            var restFilepath = Path.Combine(baseDir, "CutImageFolder", $"prevUnmoved_{page_num}.png");
            var showFilepath = Path.Combine(baseDir, "CutImageFolder", $"{page_num}.png");
            var tmpBackupFilepath = Path.Combine(baseDir, "CutImageFolder", $"{page_num}backup.png");
            var prevCutoutFilepath = Path.Combine(baseDir, "CutImageFolder", $"prev-cut_{page_num}.png");
            if (File.Exists(movingFilepath)) { File.Delete(movingFilepath); }
            if (File.Exists(restFilepath)) { File.Delete(restFilepath); }
            if (File.Exists(showFilepath)) { File.Delete(showFilepath); }
            if (File.Exists(tmpBackupFilepath)) { File.Delete(tmpBackupFilepath); }
            if (File.Exists(prevCutoutFilepath)) { File.Delete(prevCutoutFilepath); }
        }

        /// <summary>
        /// Applies the blur button and correction level to DiffInfo and the page, then redraws;
        /// with all, every page is redrawn. The display controls are disabled while the redraw
        /// runs.
        /// </summary>
        private async Task changeDiffMode(bool all)
        {
            if (this.CurrentPageInfo == null) { return; }
            var info = this.DiffInfo.clone();
            info.Use_bulur = BlurManagement.Value;
            info.Cover_level = View.DisplayTool.MisalignmentCorrectionLevelComboBox.SelectedIndex;
            this.DiffInfo = info.clone();
            this.CurrentPageInfo.CoverLevel = this.DiffInfo.Cover_level;
            this.CurrentPageInfo.IsBlurUsed = this.DiffInfo.Use_bulur;

            this.ViewModel.DisplayInProcessEnaled.Value = false;
            await this.TransformAsync(all);
            this.ViewModel.DisplayInProcessEnaled.Value = true;
        }

        /// <summary>
        /// Stores a new threshold in DiffInfo and the page and redraws the page on screen.
        /// </summary>
        private async Task changeDiffOption(float threshold)
        {
            var info = this.DiffInfo.clone();
            info.option_threshold = threshold;
            this.DiffInfo = info.clone();
            this.CurrentPageInfo.OptionThreshold = this.DiffInfo.option_threshold;

            this.ViewModel.DisplayInProcessEnaled.Value = false;
            await this.TransformAsync();
            this.ViewModel.DisplayInProcessEnaled.Value = true;
        }

        /// <summary>
        /// index is not used; changeDiffMode reads the level from the combo box itself.
        /// </summary>
        private async Task changeCoverLevel(int index)
        {
            await this.changeDiffMode(false);
        }

        /// <summary>
        /// Applies the scale and rotate editors to the page on screen, copies blur, threshold and
        /// correction level into DiffInfo and the page settings, and rewrites the diff image. With
        /// all, every page is redrawn with those three settings but keeps its own stored transform;
        /// only the page on screen takes the editor values.
        /// </summary>
        private async Task TransformAsync(bool all = false)
        {
            if (this.CurrentPageInfo == null)
            {
                return;
            }

            TransformInfo updated_transform = this.CurrentPageInfo.Transform;
            TransformInfo transform = updated_transform.clone();

            transform.scaled_size(
                View.DiffTool.ScaleEditor.HorizontalPixel,
                View.DiffTool.ScaleEditor.VerticalPixel);
            transform.Angle = (float)View.DiffTool.RotateEditor.RotateDegree;
            Trace.WriteLine($"サイズ拡縮処理: {View.DiffTool.ScaleEditor.HorizontalOrgPixel} - {View.DiffTool.ScaleEditor.VerticalOrgPixel}");

            this.CurrentPageInfo.setTransform(transform);

            // Index and settings are read once here, so the loops below use one set of values.
            var currentIndex = NowThumbnailIndex;

            var blur = BlurManagement.Value;
            var threshold = this.ViewModel.DiffOptionThreshold;
            var cover_level = View.DisplayTool.MisalignmentCorrectionLevelComboBox.SelectedIndex;

            PDFDiffData diff_data = PDFManager.Instance.PDFDiffData;

            try
            {
                if (diff_data != null)
                {
                    var diff_info = DiffInfo.clone();
                    diff_info.Use_bulur = diff_data.PageInfoList[currentIndex].IsBlurUsed = blur;
                    diff_info.option_threshold = diff_data.PageInfoList[currentIndex].OptionThreshold = threshold;
                    diff_info.Cover_level = diff_data.PageInfoList[currentIndex].CoverLevel = cover_level;
                    DiffInfo = diff_info.clone();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception: " + e.Message);
            }


            // All pages from the current one, wrapping round: with 4 pages and start 2 the order
            // is 2, 3, 0, 1. The color dialog's cancel flag is checked before each page.
            if (all)
            {
                PDFDiffData diff_data_all = PDFManager.Instance.PDFDiffData;

                int start = currentIndex;
                for (int i = start; i - start < diff_data.DiffPageCount; ++i)
                {
                    if (_colorChangeCancelFlag) break; // 色の変更リクエスト中にキャンセルされた場合はキャンセルする
                    var index = i % diff_data.DiffPageCount;

                    var prev_image_path = diff_data.Prev.getPageFullFilePath(index);
                    var post_image_path = diff_data.Post.getPageFullFilePath(index);
                    updated_transform = diff_data.PageInfoList[index].Transform;
                    transform = updated_transform.clone();

                    var diff_info = DiffInfo.clone();
                    diff_info.Use_bulur = diff_data_all.PageInfoList[index].IsBlurUsed = blur;
                    diff_info.option_threshold = diff_data_all.PageInfoList[index].OptionThreshold = threshold;
                    diff_info.Cover_level = diff_data_all.PageInfoList[index].CoverLevel = cover_level;
                    DiffInfo = diff_info.clone();

                    var diff_image = await this.updateDiffImageAsync(prev_image_path, post_image_path, transform, false);

                    var source = diff_image.source() as BitmapSource;
                    // current false with a source writes that image; it reaches the screen only
                    // when index is the page on screen.
                    saveDiffImage(index, false, source);
                }

            }
            else
            {
                // Blank pages yield no paths and are not redrawn.
                if (!tryGetCurrentPagePaths(out var prev_path, out var post_path))  return;

                Trace.WriteLine($"編集用画像の作成: {transform.Angle}, {transform.ScaledSize.Width} - {transform.ScaledSize.Height}");
                Trace.WriteLine("TransformAsync - Prev: " + prev_path + ", Post: " + post_path);
                var diff_image = await this.updateDiffImageAsync(prev_path, post_path, transform, false);
                var source = diff_image.source() as BitmapSource;
                saveDiffImage(currentIndex, true, source);
            }
        }

        /// <summary>
        /// Loads the page's scaled size, original prev size and angle into the scale and rotate
        /// editors; back_process also clears the stamp check box.
        /// </summary>
        private void initScaleControl(bool back_process = false)
        {
            if (this.CurrentPageInfo == null)
            {
                return;
            }

            View.DiffTool.ScaleEditor.HorizontalPixel = CurrentPageInfo.Transform.ScaledSize.Width;
            View.DiffTool.ScaleEditor.VerticalPixel = CurrentPageInfo.Transform.ScaledSize.Height;
            View.DiffTool.ScaleEditor.HorizontalOrgPixel = CurrentPageInfo.PrevSize.Width;
            View.DiffTool.ScaleEditor.VerticalOrgPixel = CurrentPageInfo.PrevSize.Height;
            View.DiffTool.RotateEditor.RotateDegree = CurrentPageInfo.Transform.Angle;

            if (back_process)
            {
                ViewModel.StampCheckBoxChecked.Value = false;
            }
        }


        /// <summary>
        /// Set by the cancel command to stop allAutoScaling; cleared when a new all-pages run
        /// starts.
        /// </summary>
        private bool _cancel_flag = false;
        /// <summary>
        /// Auto-corrects the pages from the one on screen to the last, without wrapping: from page
        /// 2 of 5 it does 2, 3 and 4. A false confirmation result proceeds. Pages already
        /// auto-scaled or without a diff are shown but skipped; cancel stops before the next page
        /// and re-enables the menu.
        /// </summary>
        private async Task allAutoScaling(double match_par)
        {
            if (!ConfirmPresenter.runConfirm((string)Application.Current.FindResource("confirm_auto_correction_under"), (string)Application.Current.FindResource("confirm"), ConfirmType.YesNo, true))
            {
                for (var i = NowThumbnailIndex; i < this._max_page; ++i)
                {
                    if (this._cancel_flag)
                    {
                        ViewModel.MainMenuFieldEnabled.Value = true;
                        break;
                    }

                    // updatePage saves the page left and makes page i current before the check, so
                    // CurrentPageInfo is page i here.
                    updatePage(i);
                    if (CurrentPageInfo.IsAutoScaled || !PDFManager.Instance.PDFDiffData.PageInfoList[i].HasDiff) continue;
                    await this.runAutoScalingAsync(false, false, match_par);
                }
            }
            ViewModel.CanselAllAutoScalingButton_Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Runs automatic correction on the page on screen and applies the size it returns.
        /// use_sublayer false uses perspective auto-scaling with match_par; true picks a sublayer
        /// engine, new_ver_sublayer choosing which. Returns false with no page, a blank page or an
        /// invalid engine image.
        /// </summary>
        private async Task<bool> runAutoScalingAsync(bool use_sublayer, bool new_ver_sublayer, double match_par)
        {
            if (this.CurrentPageInfo == null)
            {
                return false;
            }

            string prev_path;
            string post_path;
            if (!tryGetCurrentPagePaths(out prev_path, out post_path)) { return false; }

            using (new MainLoading(this.ViewModel, (string)Application.Current.FindResource("auto_correction_now")))
            {
                ViewModel.AutoScalingStatusType.Value = AutoScalingStatus.EnableReset;
                this.CurrentPageInfo.IsAutoScaled = true;

                // The prev file is copied to its bk backup only once, so repeated runs keep the
                // first original, which runResetAutoScalingAsync later moves back.
                if (File.Exists(createImageBackupPath(prev_path)) == false)
                {
                    createImageBackup(prev_path);
                }

                var enabled_gray_scale = PDFManager.Instance.PDFDiffData.GrayScale;

                TransformInfo transform = this.CurrentPageInfo.Transform.clone();

                var result = await this.updateImageAsync(prev_path, post_path, transform, enabled_gray_scale, false, use_sublayer, new_ver_sublayer, match_par);
                var image = result.Item1;
                // The engine failed (an empty image): the page keeps its image and is not marked
                // auto scaled.
                if (!image.valid())
                {
                    ViewModel.AutoScalingStatusType.Value = AutoScalingStatus.Enable;
                    this.CurrentPageInfo.IsAutoScaled = false;
                    return false;
                }
                // The size from the engine becomes the page's scaled size and its Auto entry in
                // PrevSizes.
                var diff_size = result.Item2.clone();

                ViewModel.ImageSource.Value = image.source() as BitmapSource;

                transform.scaled_size(diff_size);
                this.CurrentPageInfo.setTransform(transform);
                this.CurrentPageInfo.PrevSizes[TransformIndexEx.value(PageInfo.TransformIndex.Auto)] = diff_size.clone();

                this.initScaleControl();
                // current true writes the image just set on the view model.
                this.saveDiffImage(NowThumbnailIndex, true);
                Log.writeToFile("finish_autoscaling", true);

                return true;
            }
        }


        /// <summary>
        /// Undoes automatic correction: the bk backup replaces the prev file, the diff is
        /// recomputed with the stored transform and forced image load, and the page is saved. The
        /// page is marked not auto-scaled before the backup is checked, so a missing backup returns
        /// false with that mark already set.
        /// </summary>
        private async Task<bool> runResetAutoScalingAsync()
        {
            if (this.CurrentPageInfo == null)
            {
                return false;
            }

            string prev_path;
            string post_path;
            if (!tryGetCurrentPagePaths(out prev_path, out post_path)) { return false; }


            using (new MainLoading(this.ViewModel, (string)Application.Current.FindResource("cancel_auto_correction_now")))
            {
                ViewModel.AutoScalingStatusType.Value = AutoScalingStatus.Enable;
                this.CurrentPageInfo.IsAutoScaled = false;

                string backup_path = this.createImageBackupPath(prev_path);
                if (StringEx.empty(backup_path)) { return false; }

                if (!File.Exists(backup_path)) { return false; }

                // File.Move needs the target gone, so the prev file is deleted first; an error is
                // logged and false returned.
                try
                {
                    deleteFile(prev_path);
                    File.Move(backup_path, prev_path);
                }
                catch (Exception e)
                {
                    Log.write(e);
                    return false;
                }

                var image = await this.updateDiffImageAsync(prev_path, post_path, this.CurrentPageInfo.Transform, true);
                ViewModel.ImageSource.Value = image.source() as BitmapSource;

                this.initScaleControl();
                this.saveDiffImage(NowThumbnailIndex, true);

                return true;
            }
        }

        /// <summary>
        /// Runs one of three correction engines on a thread pool task and returns its image with
        /// the size it writes to diff_size. Tuple.Create reads diff_size after the engine call has
        /// filled it by ref, since arguments are evaluated left to right. Any exception, including
        /// one thrown inside the task and rethrown by await, returns default values instead.
        /// </summary>
        private async Task<Tuple<ImageBridge, MSize>> updateImageAsync(string prev_path, string post_path, TransformInfo transform, bool gray_scale, bool force_image_load, bool use_sublayer, bool new_ver_sublayer, double match_par)
        {
            try
            {
                if (use_sublayer == false)
                {
                    return await Task.Run(() =>
                    {
                        MSize diff_size = default(MSize);
                        return Tuple.Create(
                            ImageDiffManager.Instance.UpdateDiffImageWithAutoScalingPerspective(
                                prev_path, post_path,
                                UserInfoManager.Instance.ColorForEngine,
                                transform, this.DiffInfo,
                                gray_scale,
                                force_image_load,
                                ref diff_size,
                                match_par
                                ),
                            diff_size);
                    });
                }
                else
                {
                    return await Task.Run(() =>
                    {
                        MSize diff_size = default(MSize);

                        if (new_ver_sublayer)
                        {
                            return Tuple.Create(
                                ImageDiffManager.Instance.UpdateDiffImageWithSubLayer2(
                                    prev_path,
                                    post_path,
                                    UserInfoManager.Instance.ColorForEngine,
                                    transform, DiffInfo,
                                    gray_scale,
                                    force_image_load,
                                    ref diff_size
                                ),
                                diff_size);
                        }
                        else
                        {
                            return Tuple.Create(
                                ImageDiffManager.Instance.UpdateDiffImageWithSubLayerPerspective(
                                    prev_path, post_path,
                                    UserInfoManager.Instance.ColorForEngine,
                                    transform, this.DiffInfo,
                                    gray_scale,
                                    force_image_load,
                                    ref diff_size
                                    ),
                                diff_size);
                        }
                    });
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message ?? "");
                return Tuple.Create(default(ImageBridge), default(MSize));
            }
        }

        /// <summary>
        /// Plain diff of the two files with the given transform and the current DiffInfo on a
        /// thread pool task; force_image_load is passed to the engine.
        /// </summary>
        private async Task<ImageBridge> updateDiffImageAsync(string prev_path, string post_path, TransformInfo transform, bool force_image_load)
        {
            return await Task.Run(() => ImageDiffManager.Instance.diffWithTransform(
                prev_path, post_path,
                UserInfoManager.Instance.ColorForEngine,
                transform, this.DiffInfo,
                force_image_load));
        }

        private bool saveThumbnailImage(int index, bool current = true, BitmapSource source = null)
        {
            Trace.WriteLine("通過_2");
            PDFDiffData data = PDFManager.Instance.PDFDiffData;
            var diff_temp_path = Path.Combine(Path.Combine(ConfigPath.ConfigDir, data.DiffDirPath), HashGenerator.run(""));
            var thumbnail_image_path = data.getThumbnailPath(index);

            using (FileStream stream = new FileStream(diff_temp_path, FileMode.Create))
            {
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                if (NowThumbnailIndex == index && source != null)
                {
                    this.ViewModel.ImageSource.Value = source;
                    View.MainImage.Source = source;
                }
                var image = current ? this.ViewModel.ImageSource.Value : source;
                encoder.Frames.Add(BitmapFrame.Create(image));
                encoder.Save(stream);

                deleteFile(thumbnail_image_path);
                ImageHelper.resizeImage(diff_temp_path, thumbnail_image_path, image.PixelHeight, image.PixelWidth, 180);
            }
            deleteFile(diff_temp_path);

            this.changePreviewImage();
            ViewModel.ThumbnailList[index].ImageSource = ImageControlEx.getImageSource(thumbnail_image_path) as BitmapSource;
            return true;
        }

        /// <summary>
        /// Writes a page's diff image and refreshes its thumbnail. The image is the view model
        /// image when current is true, else source; a source for the page on screen is also
        /// displayed. It goes into a temporary PNG, is saved over the diff file through
        /// System.Drawing, and is shrunk into the thumbnail file with the value 180. Returns false
        /// with no displayed image, no data or no diff file.
        /// </summary>
        private bool saveDiffImage(int index, bool current = true, BitmapSource source = null)
        {
            PDFDiffData diff_data = PDFManager.Instance.PDFDiffData;
            if (ViewModel.ImageSource.Value == null) { return false; }
            if (diff_data == null) { return false; }

            var cash_dir = Path.Combine(ConfigPath.ConfigDir, diff_data.DiffDirPath);
            var diff_temp_path = Path.Combine(cash_dir, HashGenerator.run(""));

            var image_path = diff_data.getImagePath(index, true);
            if (!File.Exists(image_path))
            {
                return false;
            }

            using (FileStream stream = new FileStream(diff_temp_path, FileMode.Create))
            {
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                if (NowThumbnailIndex == index && source != null)
                {
                    this.ViewModel.ImageSource.Value = source;
                    View.MainImage.Source = source;
                }
                var image = current ? this.ViewModel.ImageSource.Value : source;
                encoder.Frames.Add(BitmapFrame.Create(image));
                encoder.Save(stream);
            }
            deleteFile(image_path);
            var thumbnail_image_path  = diff_data.getThumbnailPath(index);
            // The bitmap keeps the temporary file open until disposed, so that file is deleted
            // only after the using block.
            using (var bitmap = new System.Drawing.Bitmap(diff_temp_path))
            {
                bitmap.Save(image_path, System.Drawing.Imaging.ImageFormat.Png);
                deleteFile(thumbnail_image_path);
                ImageHelper.resizeImage(diff_temp_path, thumbnail_image_path, bitmap.Height, bitmap.Width, 180);
            }
            deleteFile(diff_temp_path);

            // Refreshes the main image and navigation buttons, then reloads the thumbnail from the
            // new file.
            this.changePreviewImage();
            thumbnail_image_path = diff_data.getThumbnailPath(index);
            this.ViewModel.ThumbnailList[index].ImageSource = ImageControlEx.getImageSource(thumbnail_image_path) as BitmapSource;
            return true;
        }
        
        /// <summary>
        /// Switches to page index: saves the page being left, shows the new one, sets the editor
        /// texts, restores the page's blur, threshold, correction level and auto-scaling state, and
        /// refits if the zoom was on fit. It is async void: steps before the dispatcher await run
        /// at once, so callers see the new NowThumbnailIndex and CurrentPageInfo immediately, while
        /// the rest finishes later.
        /// </summary>
        private async void ChangePage(int index, bool is_save = true)
        {
            // 遷移した時にソースページを表示しない
            ViewModel.DisplayImageType.Value = DisplayImageType.Diff;
            PDFDiffData pdf_diff_data = PDFManager.Instance.PDFDiffData;
            // Read before anything changes, so the fit check at the end uses the zoom the user
            // had.
            string now_zoom_power = this.ViewModel.WindowMagnifyingPower;
            var cutout_image_path = pdf_diff_data.Prev.getCutoutEditFullFilePath(index);
            var blank_prev_image_path = pdf_diff_data.Prev.getBlankFullFilePath(index);
            var blank_post_image_path = pdf_diff_data.Post.getBlankFullFilePath(index);
            // 現在選択しているページを出力する
            if (!this._no_countup && is_save &&
                pdf_diff_data.PageInfoList.Count > NowThumbnailIndex)
            {
                // Saves only when no archive was just opened, is_save is true and the old index is
                // still inside the page list.
                this.saveDiffImage(NowThumbnailIndex);
            }
            this.NowThumbnailIndex = index;
            this.ViewModel.NowPageNumber.Value = index;
            EventAggregator.GetEvent<NotifyPageChange>()
                .Publish(index);
            this.changePreviewImage();
            // Shown page number is one-based.
            this.ViewModel.PdfSelectedNo = this.NowThumbnailIndex + 1;
            updateImageMagnifyingPower();
            // Automatic correction is turned off for a page whose post image is blank, or whose
            // prev image is blank with no cut-out image.
            if ((!File.Exists(cutout_image_path) && File.Exists(blank_prev_image_path)) || File.Exists(blank_post_image_path))
            {
                this.ViewModel.AutoScalingButtonEnabled.Value = false;
            }
            else
            {
                this.ViewModel.AutoScalingButtonEnabled.Value = true;
            }


            // Scale as a percent: the scaled over original ratio rounded to two places times 100,
            // so 1500 over 2000 gives 75. A ratio of 0 (no scaled size) shows 100; other values
            // are kept within 1 to 300.
            double calc_width_ratio = Math.Round(1.0 * pdf_diff_data.PageInfoList[index].Transform.ScaledSize.Width / (1.0 * pdf_diff_data.PageInfoList[index].PrevSize.Width), 2, MidpointRounding.AwayFromZero) * 100;
            double calc_height_ratio = Math.Round(1.0 * pdf_diff_data.PageInfoList[index].Transform.ScaledSize.Height / (1.0 * pdf_diff_data.PageInfoList[index].PrevSize.Height), 2, MidpointRounding.AwayFromZero) * 100;
            if (calc_width_ratio == 0) { calc_width_ratio = 100; }
            else if (calc_width_ratio < 1.0) { calc_width_ratio = 1.0; }
            else if (calc_width_ratio > 300) { calc_width_ratio = 300; }
            if (calc_height_ratio == 0) { calc_height_ratio = 100; }
            else if (calc_height_ratio < 1.0) { calc_height_ratio = 1.0; }
            else if (calc_height_ratio > 300) { calc_height_ratio = 300; }


            // Editor texts are updated through the dispatcher.
            await this.View.Dispatcher.BeginInvoke(new Action(() =>
            {
                View.DiffTool.ScaleEditor.UpdateTextOnlyValue(calc_width_ratio, calc_height_ratio);
                View.DiffTool.RotateEditor.UpdateTextOnlyValue(pdf_diff_data.PageInfoList[index].Transform.Angle);
            }));



            this.initScaleControl();

            // The page's own blur, threshold and correction level go back into the controls.
            this.BlurManagement.Value = CurrentPageInfo.IsBlurUsed;
            // Read first: the threshold's redraw writes the combo's previous value into the page.
            var cover_level = CurrentPageInfo.CoverLevel;
            this.ViewModel.DiffOptionThreshold = CurrentPageInfo.OptionThreshold;
            View.DisplayTool.MisalignmentCorrectionLevelComboBox.SelectedIndex = cover_level;
            var auto_scaled = CurrentPageInfo.IsAutoScaled;
            // EnableReset for an auto-scaled page, Enable for one with a diff, Disable otherwise;
            // the next line makes a page without a diff Disable even when auto-scaled.
            ViewModel.AutoScalingStatusType.Value = auto_scaled ? AutoScalingStatus.EnableReset : (PDFManager.Instance.PDFDiffData.PageInfoList[NowThumbnailIndex].HasDiff) ? AutoScalingStatus.Enable : AutoScalingStatus.Disable;
            if (!CurrentPageInfo.HasDiff) { ViewModel.AutoScalingStatusType.Value = AutoScalingStatus.Disable; }

            if (now_zoom_power == (string)Application.Current.FindResource("fit"))
            {
                this.runFitMode();
            }
        }

        /// <summary>
        /// Toggles between normal size and the work area. With full true and no saved rectangle on
        /// a resizable window it saves the window's position and size, fills the primary work area
        /// and blocks resizing; with a saved rectangle it restores the size (and position when full
        /// is true) and clears it. The maximize command always passes true, so each press flips the
        /// state.
        /// </summary>
        private void switchFullScreen(bool full)
        {
            if (WindowRect == null & full && View.ResizeMode == ResizeMode.CanResize)
            {
                var workingArea = WinForms.Screen.PrimaryScreen.WorkingArea;

                WindowRect = new double[4];
                WindowRect[0] = View.Left;
                WindowRect[1] = View.Top;
                WindowRect[2] = View.ActualWidth;
                WindowRect[3] = View.ActualHeight;

                View.Left = SystemParameters.WorkArea.X;
                View.Top = SystemParameters.WorkArea.Y;
                View.Width = SystemParameters.WorkArea.Width;
                View.Height = SystemParameters.WorkArea.Height;
                View.ResizeMode = ResizeMode.NoResize;
            }
            else if (WindowRect != null && View.ResizeMode == ResizeMode.NoResize)
            {
                View.WindowState = WindowState.Normal;
                View.ResizeMode = ResizeMode.CanResize;
                if (full)
                {
                    View.Left = WindowRect[0];
                    View.Top = WindowRect[1];
                }
                View.Width = WindowRect[2];
                View.Height = WindowRect[3];
                WindowRect = null;
            }
        }

        /// <summary>
        /// Reloads every thumbnail and the main image from disk after the stamp setting changes;
        /// false when no data is loaded.
        /// </summary>
        private bool changeStampView()
        {
            PDFDiffData diff_data = PDFManager.Instance.PDFDiffData;
            if (diff_data == null)
            {
                return false;
            }
            for (var i = 0; i < this._max_page; ++i)
            {
                var thumbnail_image_path = diff_data.getThumbnailPath(i);
                this.ViewModel.ThumbnailList[i].ImageSource = ImageControlEx.getImageSource(thumbnail_image_path) as BitmapSource;
            }
            changePreviewImage();
            return true;
        }

        /// <summary>
        /// Copies org_path to its bk backup. Returns false when the original is missing or the copy
        /// fails, for example because a backup already exists, since this File.Copy does not
        /// overwrite.
        /// </summary>
        private bool createImageBackup(string org_path)
        {
            var backup_path = createImageBackupPath(org_path);
            if (StringEx.empty(backup_path))
            {
                return false;
            }

            try
            {
                File.Copy(org_path, backup_path);
            }
            catch (Exception e)
            {
                Log.write(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Backup name is the original name with bk before the extension, in the same folder:
        /// page_3.png gives page_3bk.png. Returns an empty string when the original does not exist.
        /// </summary>
        private string createImageBackupPath(string org_path)
        {
            if (!File.Exists(org_path)) { return ""; }
            String name = Path.GetFileNameWithoutExtension(org_path);
            String extension = Path.GetExtension(org_path);
            String fileName = name + "bk" + extension;
            return Path.Combine(Path.GetDirectoryName(org_path), fileName);
        }

        private DateTimeOffset CalledUpdateTransformTime { get; set; }
        /// <summary>
        /// Debounces transform redraws: each call stamps the time and waits 500 ms, and only a call
        /// with no newer one in that time redraws. Three presses 100 ms apart give one redraw, 500
        /// ms after the last. Skipped while thumbnails load.
        /// </summary>
        private async Task updateTransformAsync()
        {
            if (!this.LoadingImage)
            {
                this.CalledUpdateTransformTime = DateTimeOffset.Now;
                await Task.Delay(500);
                if ((DateTimeOffset.Now - this.CalledUpdateTransformTime) < TimeSpan.FromMilliseconds(500))
                {
                    return;
                }
                await this.TransformAsync();
            }
        }

        /// <summary>
        /// Picks the two files to compare for the page on screen. Prev is the cut-out edit image if
        /// present, else the page file; a blank prev without a cut-out, a blank post, or a missing
        /// or empty path returns false, and then the outputs may be null.
        /// </summary>
        private bool tryGetCurrentPagePaths(out string prev_path, out string post_path)
        {
            prev_path = null;
            post_path = null;

            PDFDiffData diff_data = PDFManager.Instance.PDFDiffData;
            if (diff_data == null) { return false; }

            var PrevData = PDFManager.Instance.PDFDiffData.Prev;
            var PostData = PDFManager.Instance.PDFDiffData.Post;

            string cutoutImagePath = PDFManager.Instance.PDFDiffData.Prev.getCutoutEditFullFilePath(NowThumbnailIndex);
            string BlankImagePath = PDFManager.Instance.PDFDiffData.Prev.getBlankFullFilePath(NowThumbnailIndex);

            bool CutoutImagePathExist = File.Exists(cutoutImagePath);
            bool BlankImagePathExist = File.Exists(BlankImagePath);

            if (CutoutImagePathExist)
            {
                prev_path = cutoutImagePath;
            }
            else if (BlankImagePathExist)
            {
                return false;
            }
            else
            {
                prev_path = PDFManager.Instance.PDFDiffData.Prev.getPageFullFilePath(NowThumbnailIndex);
            }


            if (File.Exists(diff_data.Post.getBlankFullFilePath(NowThumbnailIndex))) return false;
            post_path = PostData.getPageFullFilePath(NowThumbnailIndex);

            if (StringEx.empty(prev_path) || StringEx.empty(post_path)) { return false; }
            if (!File.Exists(prev_path)) { return false; }
            if (!File.Exists(post_path)) { return false; }

            return true;
        }

        /// <summary>
        /// サイズを取得します
        /// </summary>
        private SizeEx getImageSize(string path)
        {
            var image = new BitmapImage(new Uri(path));
            return SizeEx.Create(((int)image.Width), ((int)image.Height), ROTATE.TYPE.ROT_0);
        }

        /// <summary>
        /// Disables the button of the chosen display-settings tab; other names do nothing.
        /// </summary>
        private void ChangeSelectSetting(string now_tab)
        {
            switch (now_tab)
            {
                case "whole":
                    ViewModel.IsEnabledWholeDisplay.Value = false;
                    return;
                case "comparison":
                    ViewModel.IsEnabledComparisonDisplay.Value = false;
                    return;
                default:
                    return;
            }
        }

        private string getThumbnailImagePath(int index, bool prev)
        {
            var dir_path = prev ? PDFManager.Instance.PDFDiffData.Prev.DirPath : PDFManager.Instance.PDFDiffData.Post.DirPath;
            return Path.Combine(ConfigPath.ConfigDir + "\\" + dir_path, $"_{index}.png");
        }

        /// <summary>
        /// Path of the prev or post page file for the page on screen. For prev the bk backup is
        /// preferred when it exists, so callers get the page as it was before automatic correction.
        /// </summary>
        private string getImagePath(bool prev)
        {
            PDFDiffData diff_data = PDFManager.Instance.PDFDiffData;
            string path = prev ? diff_data.Prev.getPageFullFilePath(NowThumbnailIndex) : diff_data.Post.getPageFullFilePath(NowThumbnailIndex);
            if (prev)
            {
                string backup_path = createImageBackupPath(path);
                if (File.Exists(backup_path))
                {
                    path = backup_path;
                }
            }
            return path;
        }

        #region セットアップ
        /// <summary>
        /// Keyboard moves of a marker still inside their 500 ms wait; mouse moves update the loupe
        /// only while this is 0.
        /// </summary>
        private int show_magnifier_task_count = 0;
        /// <summary>
        /// Handles OrderUpdatePageInfo, whose tuple holds the new image, its size, the page index
        /// and a flag. The image is shown, the size becomes the page's scaled size and goes into
        /// the Edit slot of PrevSizes for a cut-edited page or the Auto slot otherwise, the editors
        /// are reloaded and the diff file rewritten.
        /// </summary>
        private void SetupEditImage()
        {
            this.EventAggregator.GetEvent<OrderUpdatePageInfo>().Subscribe(
                path => {
                    var source = path.Item1;
                    var source_size = path.Item2;
                    var i = path.Item3;
                    var pdfDiffData = PDFManager.Instance.PDFDiffData;
                    var info = pdfDiffData.PageInfoList[i];
                    var transform = info.Transform.clone();

                    this.ViewModel.ImageSource.Value = source;
                    this.View.MainImage.Source = source;

                    transform.scaled_size(source_size);
                    info.setTransform(transform);
                    if (info.IsCutEdited)
                    {
                        info.PrevSizes[TransformIndexEx.value(PageInfo.TransformIndex.Edit)] = source_size.clone();
                    }
                    else
                    {
                        info.PrevSizes[TransformIndexEx.value(PageInfo.TransformIndex.Auto)] = source_size.clone();
                    }
                    this.initScaleControl();

                    // With the flag false the given image is written; with true the view model
                    // image, which was set to the same image above.
                    if (!path.Item4)
                    {
                        this.saveDiffImage(path.Item3, current: path.Item4, source: path.Item1);
                        return;
                    }
                    this.saveDiffImage(path.Item3, current: true, source: null);

                })
                .AddTo(this.Disposables);

            // The view's cut-out cancel is forwarded to the view model.
            this.View.CancelCutoutMode = (status) =>
            {
                this.ViewModel.SwitchingDuringCutoutMode(status);
            };
        }

        /// <summary>
        /// Moves the cut-out image on the edit canvas by x and y; nothing happens when the canvas
        /// is empty.
        /// </summary>
        private void TransEditImageCursor(int x, int y)
        {
            if (this.View.EditCanvas.Children.Count == 0) return;

            this.View.PressedKeyCursorMoveImage(x, y);

        }

        #region 三点補正関連
        /// <summary>
        /// Wires the three-point buttons and the size events that keep markers, compare image and
        /// dots in place.
        /// </summary>
        private void setupPointsObject()
        {
            // Left button: on Prev it cancels, restoring the diff image and leaving the mode; on
            // Post it goes back to Prev.
            this.ViewModel.PointLeftButtonCommand.Subscribe(() =>
            {
                if (this.ThreePointsStep == ThreePointsSteps.Prev)
                {
                    this.ViewModel.ImageSource.Value = ImageControlEx.getImageSource(PDFManager.Instance.PDFDiffData.getImagePath(NowThumbnailIndex, true)) as BitmapSource;
                    View.MainImage.Source = ImageControlEx.getImageSource(PDFManager.Instance.PDFDiffData.getImagePath(NowThumbnailIndex, true)) as BitmapSource;
                    this.exitPoint();
                }
                else
                {
                    this.ThreePointsStep = ThreePointsSteps.Prev;
                }
            }).AddTo(this.Disposables);

            // Right button: on Prev it moves to Post; on Post it runs the linear correction, marks
            // the page resettable and leaves the mode.
            this.ViewModel.PointRightButtonCommand.Subscribe(async () =>
            {
                if (this.ThreePointsStep == ThreePointsSteps.Prev)
                {
                    this.ThreePointsStep = ThreePointsSteps.Post;
                }
                else
                {
                    this.ViewModel.ThreePointProgressStep.Value = ThreePointProgressStepType.Step3;
                    await this.runAutoScalingLinearAsync();
                    ViewModel.AutoScalingStatusType.Value = AutoScalingStatus.EnableReset;
                    this.exitPoint();
                }
            }).AddTo(this.Disposables);

            // Clicking a compare image switches to that image's step.
            this.View.PrevCompareImage.MouseDown += (s, e) => { this.ThreePointsStep = ThreePointsSteps.Prev; };
            this.View.PostCompareImage.MouseDown += (s, e) => { this.ThreePointsStep = ThreePointsSteps.Post; };
            this.View.PointCanvas.SizeChanged += (s, e) =>
            {
                this.followAll();
            };
            // Compare image and dots are resized only while three-point mode is on.
            this.View.MainImage.SizeChanged += (s, e) =>
            {
                if (this.ViewModel.IsPointing)
                {
                    this.updateCompareImageSize();
                    this.updateEllipses();
                }
            };
            this.View.SizeChanged += (s, e) =>
            {
                if (this.ViewModel.IsPointing)
                {
                    this.updateCompareImageSize();
                    this.updateEllipses();
                }
            };
        }

        /// <summary>
        /// Hides the three-point view, re-enables the menus and edit panel, and removes all markers
        /// and dots.
        /// </summary>
        private void exitPoint()
        {
            this.View.ThreePointsView.Visibility = Visibility.Collapsed;
            View.PointCanvas.Visibility = Visibility.Collapsed;
            this.ViewModel.IsPointing = false;
            this.ViewModel.ThreeOrRectEnabled.Value = true;
            this.ViewModel.MainMenuFieldEnabled.Value = true;
            this.ViewModel.IsVisibleEditPanel.Value = true;
            this.cleanAll();
        }

        /// <summary>
        /// Starts three-point correction: refused in rectangle mode, and with a message when the
        /// page has no diff (status Disable). Loads the prev image (cut-out or pre-correction) and
        /// the post image into the compare sources, enters the Prev step and places three markers
        /// 20 px in from the top-left, top-right and bottom-right corners of the viewbox. Errors go
        /// to the console.
        /// </summary>
        private void LinearPreparation()
        {
            if (View.CreateRectView.IsVisible) { return; }
            if (ViewModel.AutoScalingStatusType.Value == AutoScalingStatus.Disable)
            {
                ConfirmPresenter.runConfirm("差分対象が存在しないため、処理を続行できません。", (string)Application.Current.FindResource("confirm"), ConfirmType.OKOnly, true);
                return;
            }

            try
            {
                this.ViewModel.IsPointing = true;
                this.View.ThreePointsView.Visibility = Visibility.Visible;
                View.PointCanvas.Visibility = Visibility.Visible;

                var before_editimage_path = PDFManager.Instance.PDFDiffData.Prev.getCutoutEditFullFilePath(NowThumbnailIndex);
                var path = File.Exists(before_editimage_path) ? before_editimage_path : getImagePath(true);
                this.ViewModel.PrevCompareSource = ImageControlEx.getImageSource(path) as BitmapImage;
                this.ViewModel.PostCompareSource = ImageControlEx.getImageSource(getImagePath(false)) as BitmapImage;

                this.updateCompareImageSize();

                // Set before the markers are created; the step setter creates markers only on the
                // Post step.
                this.ThreePointsStep = ThreePointsSteps.Prev;

                ThreePointsManager.EnabledPoints[0] = this.createPoint(new Point(20, 20), 0);
                ThreePointsManager.EnabledPoints[1] = this.createPoint(new Point(ViewModel.ViewboxWidth - 20, 20), 1);
                ThreePointsManager.EnabledPoints[2] = this.createPoint(new Point(ViewModel.ViewboxWidth - 20, ViewModel.ViewboxHeight - 20), 2);
            }
            catch (Exception e)
            {
                Console.WriteLine("三点補正失敗: " + e);
            }
        }

        /// <summary>
        /// Runs the linear correction from three point pairs: prev_point comes from the unabled
        /// points scaled by PrevSize and post_point from the enabled points scaled by DiffSize, so
        /// (0.1, 0.2) on a 2000 by 3000 prev gives (200, 600). An existing bk backup is first moved
        /// back over the prev file and a fresh backup taken, so the correction starts from the
        /// original.
        /// </summary>
        private async Task<bool> runAutoScalingLinearAsync()
        {
            if (this.CurrentPageInfo == null) { return false; }


            PDFDiffData diff_data = PDFManager.Instance.PDFDiffData;
            var prev_point = new PointD[3];
            var post_point = new PointD[3];
            for (var i = 0; i < 3; ++i)
            {
                var unabled_point = ThreePointsManager.UnabledPoints[i].getPoint();
                var enabled_point = ThreePointsManager.EnabledPoints[i].getPoint();
                prev_point[i].X = unabled_point.X * CurrentPageInfo.PrevSize.Width;
                prev_point[i].Y = unabled_point.Y * CurrentPageInfo.PrevSize.Height;
                post_point[i].X = enabled_point.X * CurrentPageInfo.DiffSize.Width;
                post_point[i].Y = enabled_point.Y * CurrentPageInfo.DiffSize.Height;
            }


            if (!tryGetCurrentPagePaths(out var prev_path, out var post_path))  return false;


            using (new MainLoading(this.ViewModel, (string)Application.Current.FindResource("auto_correction_now")))
            {
                this.CurrentPageInfo.IsAutoScaled = true;

                // Deleted before the move because File.Move fails when the target exists.
                var prev_backup_path = this.createImageBackupPath(prev_path);
                if (File.Exists(prev_backup_path))
                {
                    File.Delete(prev_path);
                    File.Move(prev_backup_path, prev_path);
                }
                this.createImageBackup(prev_path);

                var enabled_gray_scale = diff_data.GrayScale;

                TransformInfo transform = this.CurrentPageInfo.Transform.clone();

                var result = await this.updateImageLinearAsync(prev_path, post_path, prev_point, post_point, transform, this.DiffInfo, enabled_gray_scale, true);
                var image = result.Item1;
                var diff_size = result.Item2.clone();

                ViewModel.ImageSource.Value = image.source() as BitmapSource;

                transform.scaled_size(diff_size);
                this.CurrentPageInfo.setTransform(transform);
                this.CurrentPageInfo.PrevSizes[TransformIndexEx.value(PageInfo.TransformIndex.Auto)] = diff_size.clone();

                this.initScaleControl();

                this.saveDiffImage(NowThumbnailIndex, true);

                return true;
            }
        }

        /// <summary>
        /// Moves the selected marker by whole image pixels from the keyboard and shows the loupe
        /// for 500 ms. pixel_step is shown width over pixel width: a 2000 px image drawn 500 wide
        /// gives 0.25, so a Ctrl step of 10 moves 2.5 view units.
        /// </summary>
        private async Task transPointCursor(int x, int y)
        {
            if (this.SelectedPoint == null)
            {
                return;
            }

            ++this.show_magnifier_task_count;
            var current_point = this.SelectedPoint.getPoint();
            if (this.ViewModel.ZoomImageVisibility != Visibility.Visible)
            {
                this.ViewModel.ZoomImageVisibility = Visibility.Visible;
                this.ViewModel.MagnifierPointVisibility = Visibility.Visible;
                this.showMagnifierPoint(this.SelectedPoint.getNumber(), new Point(current_point.X * this.ViewModel.ViewboxWidth, current_point.Y * this.ViewModel.ViewboxHeight));
            }

            // X,Y座標カーソル移動量補正
            // この処理を加えることでカーソル移動中に虫眼鏡位置がずれなくなる
            var pixel_step = this.View.MainImage.ActualWidth / this.ViewModel.ImageSource.Value.PixelWidth;
            var afterX = current_point.X * this.ViewModel.ViewboxWidth + pixel_step * x;
            var afterY = current_point.Y * this.ViewModel.ViewboxHeight + pixel_step * y;

            this.updateMagnifyPoint(new Point(afterX, afterY), false);
            this.SelectedPoint.move(new Point(afterX, afterY), true);

            await Task.Delay(500);

            // Only the last of overlapping calls still waiting hides the loupe and resets its
            // color.
            if (this.show_magnifier_task_count == 1)
            {
                this.ViewModel.ZoomImageVisibility = Visibility.Collapsed;
                this.ViewModel.MagnifierPointVisibility = Visibility.Collapsed;
                View.magnifierColor.Color = Color.FromRgb(17, 17, 17);
            }
            --this.show_magnifier_task_count;
        }

        /// <summary>
        /// Creates marker num at point on the point canvas. Pressing its frame selects it, colors
        /// the loupe for that number and raises the right-button handler to show the loupe;
        /// releasing hides the marker indicator and raises the right-button-up handler.
        /// </summary>
        private CreatePointPresenter createPoint(Point point, int num)
        {
            var presenter = CreatePointPresenter.create(point, this.View.PointCanvas, this.ViewModel, num, this.View.MainImage);
            presenter.getView().Frame.MouseDown += (s, e) =>
            {
                this.SelectedPoint = presenter;
                var p = e.GetPosition(this.View.MainImage);
                this.showMagnifierPoint(presenter.getNumber(), p);
                MethodEx.execute(this.View.MainImage_MouseRightButtonDown, p);

            };
            presenter.getView().Frame.MouseUp += (s, e) =>
            {
                this.ViewModel.MagnifierPointVisibility = Visibility.Collapsed;
                this.View.magnifierColor.Color = Color.FromRgb(17, 17, 17);
                MethodEx.execute(this.View.PrinovexWindow_MouseRightButtonUp);
            };
            return presenter;
        }

        private void showMagnifierPoint(int number, Point point)
        {
            View.magnifierColor.Color = CreatePointViewModel.colorOfNumber(number);
            this.ViewModel.MagnifierPointColor = new SolidColorBrush(CreatePointViewModel.colorOfNumber(number));
            this.ViewModel.MagnifierPointVisibility = Visibility.Visible;
        }

        /// <summary>
        /// Repositions the three enabled markers for the current image size; nothing happens before
        /// they exist.
        /// </summary>
        private void followAll()
        {
            if (ThreePointsManager.EnabledPoints[0] == null) {
                return;
            }
            foreach (var p in ThreePointsManager.EnabledPoints)
            {
                p.followZoom();
            }
        }

        /// <summary>
        /// Draws three reference dots on the compare image at the unabled points. The dots belong
        /// to the current step's compare canvas: when that canvas is empty, the list and the other
        /// canvas are cleared and three 10 px half-opaque dots, colored by number, are added to it.
        /// </summary>
        private void updateEllipses()
        {
            View.MainGrid.UpdateLayout();
            var is_previous = ThreePointsStep == ThreePointsSteps.Prev;
            var compare = is_previous ? View.PostCompareCanvas : View.PrevCompareCanvas;
            if (compare.Children.Count == 0 && CollectionEx.empty(Ellipses) == false)
            {
                Ellipses.Clear();
            }

            if (CollectionEx.empty(compare.Children))
            {
                (is_previous ? View.PrevCompareCanvas : View.PostCompareCanvas).Children.Clear();
                Ellipses.Clear();
            }

            if (CollectionEx.empty(Ellipses))
            {
                for (var i = 0; i < 3; ++i)
                {
                    var ellipse = new Ellipse();
                    ellipse.Width = 10;
                    ellipse.Height = 10;
                    ellipse.Opacity = 0.5;
                    ellipse.Fill = new SolidColorBrush(CreatePointViewModel.colorOfNumber(i));
                    Ellipses.Add(ellipse);
                    compare.Children.Add(ellipse);
                }
            }
            if (ThreePointsManager.UnabledPoints[0] != null)
            {
                View.MainGrid.UpdateLayout();
                for (var i = 0; i < 3; ++i)
                {
                    var ellipse = Ellipses[i];
                    var image = is_previous ? View.PostCompareImage : View.PrevCompareImage;
                    var zero = image.TranslatePoint(new Point(0, 0), compare);
                    // Fraction times shown size, minus half the dot, plus the image's offset in
                    // the canvas: 0.5 of a 400 wide image at offset 10 gives 0.5 * 400 - 5 + 10 =
                    // 205.
                    Canvas.SetLeft(ellipse, ThreePointsManager.UnabledPoints[i].getPoint().X * image.ActualWidth  - ellipse.Width  / 2.0 + zero.X);
                    Canvas.SetTop(ellipse,  ThreePointsManager.UnabledPoints[i].getPoint().Y * image.ActualHeight - ellipse.Height / 2.0 + zero.Y);
                }
            }
            else
            {
                // With no unabled points yet the dots are hidden.
                foreach (var e in Ellipses)
                {
                    e.Visibility = Visibility.Collapsed;
                }
            }

        }

        /// <summary>
        /// Removes every marker and dot and clears the three slots of both arrays. It expects all
        /// three enabled points to exist; unabled points are cleaned only when present.
        /// </summary>
        private void cleanAll()
        {
            foreach (var p in ThreePointsManager.EnabledPoints)
            {
                p.CleanUp();
            }
            if (ThreePointsManager.UnabledPoints[0] != null)
            {
                foreach (var p in ThreePointsManager.UnabledPoints)
                {
                    p.CleanUp();
                }
            }
            for (var i = 0; i < 3; ++i)
            {
                ThreePointsManager.EnabledPoints[i] = null;
                ThreePointsManager.UnabledPoints[i] = null;
            }

            // Each dot is removed from whichever canvas holds it.
            foreach (var e in Ellipses)
            {
                ((Canvas)e.Parent).Children.Remove(e);
            }
            Ellipses.Clear();
            this.SelectedPoint = null;
        }


        /// <summary>
        /// 自動補正(3頂点)
        /// </summary>
        private async Task<Tuple<ImageBridge, MSize>> updateImageLinearAsync(string prev_path, string post_path, PointD[] prev_point, PointD[] post_point, TransformInfo transform, DiffInfo diff, bool gray_scale, bool force_image_load)
        {
            return await Task.Run(() =>
            {
                MSize diff_size = default(MSize);
                return Tuple.Create(
                    ImageDiffManager.Instance.UpdateDiffImageWithAutoScalingLinear(
                        prev_path, post_path,
                        prev_point, post_point,
                        UserInfoManager.Instance.ColorForEngine,
                        transform, diff,
                        gray_scale,
                        force_image_load,
                        ref diff_size),
                    diff_size);
            });
        }





        /// <summary>
        /// Sizes the compare image beside the main image: half the viewbox width, or, when the main
        /// grid is wider than the viewer, the room beside the image grid after the scroll bar and
        /// both margins; negative room returns early. Height follows the source aspect. A shown
        /// pane hides below a fifth of the viewbox width and a hidden one shows once the viewbox
        /// plus a fifth fits: with viewbox 1000 and margin 10, hide under 180 wide, show when the
        /// viewer exceeds 1220.
        /// </summary>
        private void updateCompareImageSize()
        {
            var is_previous = ThreePointsStep == ThreePointsSteps.Prev;
            var compare = is_previous ? View.PostCompareImage : View.PrevCompareImage;
            var image_width = ViewModel.ViewboxWidth / 2;
            compare.Width = image_width;

            View.MainGrid.UpdateLayout();
            View.MainScrollViewer.UpdateLayout();

            /*
             * 三点補正編集の画像サイズは基本的にはmainimageの第一引数にViewModel.ViewboxWidth / 2が入るように計算されているが、
             * MainScrollViewerにスクロールバーが表示されている時は、
             * MainScrollViewer.ActualWidth - ScrollBar.width - MainImageGrid.ActualWidth(ビューボックスサイズが含まれている)
             * で計算してあげないと画像のサイズがズレる。
             *
             * スクロールバーの状態を確認してスクロールバーが表示されている時はComparisonColumnの表示が崩れないように
             * サイズを修正する。
            */
            if (View.MainGrid.ActualWidth > View.MainScrollViewer.ActualWidth)
            {
                var compare_width = View.MainScrollViewer.ActualWidth - SystemParameters.VerticalScrollBarWidth - View.MainImageGrid.ActualWidth;
                image_width = compare_width - compare.Margin.Left * 2;
                if (image_width < 0)
                {
                    return;
                }
            }

            var image_height = compare.Width * compare.Source.Height / compare.Source.Width;

            var visibility = ((is_previous ? ViewModel.PostCompareVisibility : ViewModel.PrevCompareVisibility) == Visibility.Visible);
            var enabled_render = (ViewModel.ViewboxWidth * 6 / 5 + compare.Margin.Left * 2 < View.MainScrollViewer.ActualWidth);
            var outbounds = (image_width + compare.Margin.Left * 2 < (ViewModel.ViewboxWidth / 5));
            var current_visibility = visibility ? Visibility.Visible : Visibility.Collapsed;
            if (visibility && outbounds)
            {
                current_visibility = Visibility.Collapsed;
                foreach (var e in Ellipses) { e.Visibility = Visibility.Collapsed; }
            }
            else if (!visibility && enabled_render)
            {
                current_visibility = Visibility.Visible;
                foreach (var e in Ellipses) { e.Visibility = Visibility.Visible; }
            }
            if (is_previous) this.ViewModel.PostCompareVisibility = current_visibility;
            else this.ViewModel.PrevCompareVisibility = current_visibility;
            compare.Width = image_width;
            compare.Height = image_height;
        }
        #endregion

        #region 四角補正関連
        /// <summary>
        /// Wires the rectangle-mode commands and keys.
        /// </summary>
        private void setupRectObject()
        {
            this.ViewModel.FinishDrawRectCommand = new DelegateCommand()
            {
                ExecuteHandler = (p) => this.finishRect()
            };
            // Arms creation: the next mouse down on the canvas starts a rectangle, and existing
            // ones are deselected.
            this.ViewModel.CreateRectCommand = new DelegateCommand()
            {
                ExecuteHandler = (p) =>
                {
                    this.IsCreatingRect = true;
                    View.RectCanvas.Cursor = System.Windows.Input.Cursors.Cross;
                    this.SelectedRect = null;
                    foreach (var r in rects)
                    {
                        r.IsSelected = false;
                    }
                    Keyboard.Focus(View.MainScrollViewer);
                }
            };

            this.ViewModel.DeleteRectCommand = new DelegateCommand()
            {
                ExecuteHandler = (p) => this.deleteRect(this.SelectedRect)
            };

            this.ViewModel.CancelRectScalingCommand = new DelegateCommand()
            {
                ExecuteHandler = (p) => this.finishRect()
            };
            // Runs correction with the drawn rectangles, marks the page resettable, and leaves the
            // mode, which stores the rectangles.
            this.ViewModel.ExecuteRectScalingCommand = new DelegateCommand()
            {
                // ユーザ指定サブレイヤー
                ExecuteHandler = async (p) =>
                {
                    await this.runAutoScalingWithSubLayerPerspectiveUser();
                    ViewModel.AutoScalingStatusType.Value = AutoScalingStatus.EnableReset;
                    this.finishRect();
                }
            };

            // Delete removes the selected rectangle, in rectangle mode only.
            View.PrinovexWindow_PressedKeyDelete = () =>
            {
                if (!this.ViewModel.IsRecting) return;
                this.deleteRect(this.SelectedRect);
            };

            // Holding Shift in rectangle mode shows the post page; PostPreview stops key repeat
            // from reloading it. Releasing shows the prev page file again.
            View.PrinovexWindow_PressedKeyShift += () =>
            {
                if (!this.ViewModel.IsRecting || this.ViewModel.PostPreview)
                {
                    return;
                }
                var path = PDFManager.Instance.PDFDiffData.Post.getPageFullFilePath(NowThumbnailIndex);
                this.ViewModel.ImageSource.Value = ImageControlEx.getImageSource(path) as BitmapSource;
                View.MainImage.Source = ImageControlEx.getImageSource(path) as BitmapSource;
                this.ViewModel.PostPreview = true;
            };

            View.PrinovexWindow_ReleasedKeyShift += () =>
            {
                if (!this.ViewModel.IsRecting)
                {
                    return;
                }
                var path = PDFManager.Instance.PDFDiffData.Prev.getPageFullFilePath(NowThumbnailIndex);
                this.ViewModel.ImageSource.Value = ImageControlEx.getImageSource(path) as BitmapSource;
                View.MainImage.Source = ImageControlEx.getImageSource(path) as BitmapSource;
                this.ViewModel.PostPreview = false;
            };
        }

        /// <summary>
        /// Attaches the canvas mouse handlers and the rectangle resize follower; paired with
        /// releaseMouseEvents, since attaching twice would run each handler twice.
        /// </summary>
        private void setMouseEvents()
        {
            View.RectCanvas.MouseDown += this.setCanvasMouseDown;
            View.RectCanvas.MouseUp += this.setCanvasMouseUp;
            View.RectCanvas.MouseMove += this.setCanvasMouseMove;
            View.RectCanvas.MouseLeave += this.setCanvasMouseLeave;
            View.MainImageGrid.SizeChanged += this.followAll;
        }

        private void releaseMouseEvents()
        {
            View.RectCanvas.MouseDown -= this.setCanvasMouseDown;
            View.RectCanvas.MouseUp -= this.setCanvasMouseUp;
            View.RectCanvas.MouseMove -= this.setCanvasMouseMove;
            View.RectCanvas.MouseLeave -= this.setCanvasMouseLeave;
            View.MainImageGrid.SizeChanged -= this.followAll;
        }

        /// <summary>
        /// Repositions every rectangle when the image grid is resized.
        /// </summary>
        private void followAll(object sender, SizeChangedEventArgs e)
        {
            foreach (var p in rects)
            {
                p.followZoom();
            }
        }

        /// <summary>
        /// In creation mode a new rectangle anchored at the press becomes selected. Otherwise each
        /// rectangle not under the mouse is deselected and, with none hit, the selection is
        /// cleared; a hit rectangle selects itself through its own handler from createRect.
        /// </summary>
        private void setCanvasMouseDown(object sender, System.Windows.Input.MouseEventArgs e)
        {
            pre_pos = e.GetPosition(View.RectCanvas);
            if (this.IsCreatingRect)
            {
                var r = this.createRect(e.GetPosition(View.RectCanvas));
                this.SelectedRect = r;
            }
            else
            {
                bool hit = false;
                foreach (var p in rects)
                {
                    if (p.getView().IsMouseOver)
                    {
                        hit = true;
                    }
                    else
                    {
                        p.IsSelected = false;
                    }
                }
                if (!hit) this.SelectedRect = null;
            }
        }

        /// <summary>
        /// Ends a press: removeSelect is called on the selected rectangle, and creation mode ends
        /// with the arrow cursor back.
        /// </summary>
        private void setCanvasMouseUp(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (this.SelectedRect != null)
                this.SelectedRect.removeSelect();

            if (this.IsCreatingRect)
            {
                this.IsCreatingRect = false;
                System.Windows.Input.Mouse.SetCursor(Cursors.No);
                View.RectCanvas.Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }

        /// <summary>
        /// While creating, the new rectangle spans from pre_pos to the mouse.
        /// </summary>
        private void setCanvasMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (this.IsCreatingRect && this.selected_rect != null)
                this.selected_rect.setSize(pre_pos, e.GetPosition(View.RectCanvas));
        }

        /// <summary>
        /// Leaving the canvas while creating fixes the rectangle at the exit point and ends
        /// creation, as a mouse up would.
        /// </summary>
        private void setCanvasMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (this.IsCreatingRect && this.selected_rect != null)
                this.selected_rect.setSize(pre_pos, e.GetPosition(View.RectCanvas));

            if (this.IsCreatingRect)
            {
                this.IsCreatingRect = false;
                System.Windows.Input.Mouse.SetCursor(Cursors.No);
                View.RectCanvas.Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }

        /// <summary>
        /// Removes a rectangle from canvas and list and clears the selection; null is ignored.
        /// </summary>
        public void deleteRect(CreateRectPresenter rect)
        {
            if (rect == null) { return; }
            View.RectCanvas.Children.Remove(rect.getView());
            rects.Remove(rect);
            this.SelectedRect = null;
        }

        private void updateRectSize()
        {
            foreach (var p in rects)
            {
                p.followZoom();
            }
        }

        /// <summary>
        /// Creates a rectangle presenter on the canvas and adds it to rects. Its mouse down selects
        /// it and deselects the rest; its right button shows the loupe and an outline starting
        /// empty, which later mouse moves redraw through updateMagnifyPoint; mouse up hides both.
        /// </summary>
        private CreateRectPresenter createRect(Point p)
        {
            var rect = CreateRectPresenter.create(p, View.RectCanvas, this.ViewModel, this, View.MainImage, this.rects);
            rect.getView().mouseDown += (s, _e) =>
            {
                this.SelectedRect = rect;
                foreach (var r in rects)
                {
                    if (r != this.SelectedRect)
                        r.IsSelected = false;
                }
            };
            rect.getView().mouseRightButtonDown += (s, e) =>
            {
                this.updateMagnifyPoint(e.GetPosition(View.MainImage), false);
                this.ViewModel.ZoomImageVisibility = Visibility.Visible;
                var point_collection = new PointCollection();

                View.RectLine.Visibility = Visibility.Visible;
                View.UpdateLayout();
                
                View.RectLine.Points = point_collection;
            };
            rect.getView().MouseUp += (s, e) =>
            {
                this.ViewModel.ZoomImageVisibility = Visibility.Collapsed;
                View.RectLine.Visibility = Visibility.Collapsed;
            };
            rects.Add(rect);
            return rect;
        }

        /// <summary>
        /// Converts the rectangles to prev-image pixels, truncating (0.25 of 2000 is 500), and runs
        /// the user-rectangle correction. As with three points, an existing bk backup is moved back
        /// over the prev file and a fresh one taken first.
        /// </summary>
        private async Task<bool> runAutoScalingWithSubLayerPerspectiveUser()
        {
            // 座標復元
            var rects = new MRect[this.rects.Count];
            // The local array shadows the field; this.rects is the presenter list.
            for (int i = 0; i < this.rects.Count; i++)
            {
                rects[i] = new MRect
                {
                    x0 = (int)(this.rects[i].x1 * CurrentPageInfo.PrevSize.Width),
                    y0 = (int)(this.rects[i].y1 * CurrentPageInfo.PrevSize.Height),
                    x1 = (int)(this.rects[i].x2 * CurrentPageInfo.PrevSize.Width),
                    y1 = (int)(this.rects[i].y2 * CurrentPageInfo.PrevSize.Height)
                };
            }

            if (!tryGetCurrentPagePaths(out var prev_path, out var post_path)) { return false; }

            // 自動補正
            using (new MainLoading(this.ViewModel, (string)Application.Current.FindResource("auto_correction_now")))
            {
                this.CurrentPageInfo.IsAutoScaled = true;

                var prev_backup_path = this.createImageBackupPath(prev_path);
                if (File.Exists(prev_backup_path))
                {
                    File.Delete(prev_path);
                    File.Move(prev_backup_path, prev_path);
                }
                this.createImageBackup(prev_path);

                var enabled_gray_scale = PDFManager.Instance.PDFDiffData.GrayScale;

                TransformInfo transform = this.CurrentPageInfo.Transform.clone();

                var result = await this.updateImageWithSubLayerAsync(prev_path, post_path, rects, transform, enabled_gray_scale, true);
                var image = result.Item1;
                var diff_size = result.Item2.clone();

                ViewModel.ImageSource.Value = image.source() as BitmapSource;

                transform.scaled_size(diff_size);
                this.CurrentPageInfo.setTransform(transform);
                this.CurrentPageInfo.PrevSizes[TransformIndexEx.value(PageInfo.TransformIndex.Auto)] = diff_size.clone();

                this.initScaleControl();

                this.saveDiffImage(NowThumbnailIndex, true);

                return true;
            }
        }

        /// <summary>
        /// 補正矩形サブレイヤー(UIでの座標補正あり、補助線） ※デフォルト
        /// </summary>
        private async Task<Tuple<ImageBridge, MSize>> updateImageWithSubLayerAsync(string prev_path, string post_path, MRect[] rects, TransformInfo transform, bool gray_scale, bool force_image_load)
        {
            // Runs on a thread pool task; diff_size is filled by ref before Tuple.Create reads it,
            // as in updateImageAsync, and IsNewVerRecting is read when the task runs.
            return await Task.Run(() =>
            {
                MSize diff_size = default(MSize);
                Trace.WriteLine($"IsNewVerRecting: {IsNewVerRecting}");
                // newverへの切り替え
                if (IsNewVerRecting)
                {
                    return Tuple.Create(
                        ImageDiffManager.Instance.updateDiffImageWithSubLayer2User(
                            prev_path, post_path,
                            rects,
                            UserInfoManager.Instance.ColorForEngine,
                            transform, this.DiffInfo,
                            gray_scale,
                            force_image_load,
                            ref diff_size),
                        diff_size);
                }

                return Tuple.Create(
                    ImageDiffManager.Instance.updateDiffImageWithSubLayerPerspectiveUser(
                        prev_path, post_path,
                        rects,
                        UserInfoManager.Instance.ColorForEngine,
                        transform, this.DiffInfo,
                        gray_scale,
                        force_image_load,
                        ref diff_size
                        ),
                    diff_size);
            });
        }

        /// <summary>
        /// Leaves rectangle mode, which stores the rectangles, and re-enables the menus and edit
        /// panel.
        /// </summary>
        private void finishRect()
        {
            IsRecting = false;
            ViewModel.ThreeOrRectEnabled.Value = true;
            ViewModel.MainMenuFieldEnabled.Value = true;
            ViewModel.IsVisibleEditPanel.Value = true;
        }

        /// <summary>
        /// Replaces the page's rectangles with the current list as prev-image pixels, truncated:
        /// 0.3333 on a 1000 px page gives 333, which reads back as 0.333. An empty list leaves an
        /// empty array.
        /// </summary>
        private void saveInfo()
        {
            PDFManager.Instance.PDFDiffData.PageInfoList[NowThumbnailIndex].Rects = new MRect[this.rects.Count];
            int width = CurrentPageInfo.PrevSize.Width;
            int height = CurrentPageInfo.PrevSize.Height;
            for (var i = 0; i < this.rects.Count; ++i)
            {
                PDFManager.Instance.PDFDiffData.PageInfoList[NowThumbnailIndex].Rects[i] = new MRect
                {
                    x0 = (int)(this.rects[i].x1 * width),
                    y0 = (int)(this.rects[i].y1 * height),
                    x1 = (int)(this.rects[i].x2 * width),
                    y1 = (int)(this.rects[i].y2 * height)
                };
            }
        }
        #endregion
        #endregion

        private void change2PrevImage(bool change_prev)
        {
            try
            {
                this.setPreviewImage(!change_prev);
                this.changeCoverdMaskStatus(change_prev);

            }
            catch (Exception ex)
            {
                Log.write(ex);
            }
        }

        private void changeCoverdMaskStatus(bool selectVisible)
        {
            var selectVisiblity = selectVisible ? Visibility.Visible : Visibility.Collapsed;
            var selectOpacity = selectVisible ? 1 : 0;
            this.View.thumbnail_list_mask.Visibility = selectVisiblity;
            this.View.thumbnail_list_mask.Opacity = selectOpacity;
            this.View.RectCanvas.Visibility = selectVisiblity;
        }

        #region "リソース解放"

        /// <summary>
        /// Closes the dialog, deletes the work folders and saves the user info before the base
        /// cleanup.
        /// </summary>
        public override void CleanUp()
        {
            this.destroyDialog();
            this.deleteDirectory();
            UserInfoManager.Instance.saveLocalInfo();
            base.CleanUp();
        }
        #endregion

        #region イベント処理
        /// <summary>
        /// Wires the view model commands; Subscribe-based ones are added to Disposables.
        /// </summary>
        private void setupCommandObject()
        {
            this.ViewModel.TerminateCommand.Subscribe(() =>
            {
                this.EventAggregator.GetEvent<CheckAppTerminateEvent>().Publish();
            }).AddTo(this.Disposables);
            this.ViewModel.MaximizeWindowCommand.Subscribe(() =>
            {
                this.switchFullScreen(true);
            }).AddTo(this.Disposables);
            this.ViewModel.MinimizeWindowCommand.Subscribe(() =>
            {
                View.WindowState = WindowState.Minimized;
            }).AddTo(this.Disposables);
            this.ViewModel.StartLauncherCommand.Subscribe(async () =>
            {
                await this.ReturnToTop();
            }).AddTo(this.Disposables);
            this.ViewModel.BackPreviewCommand.Subscribe(async () =>
            {
                await this.returnThumbnailView();
            }).AddTo(this.Disposables);
            this.ViewModel.ShowVersionCommand = this.createDialogCommand<AuthPresenter>();
            this.ViewModel.ShowSystemInfoCommand = this.createDialogCommand<SystemInfoPresenter>();
            // Copies the log file to a place the user picks, overwriting; nothing happens without
            // a log file.
            this.ViewModel.OutPutLogCommand.Subscribe(() =>
            {
                string source_path = ConfigPath.getLogFilePath();
                if (!File.Exists(source_path))
                {
                    return;
                }
                var saveFileDialog = new WinForms.SaveFileDialog();
                saveFileDialog.FilterIndex = 1;
                saveFileDialog.FileName = "log";
                if (saveFileDialog.ShowDialog() != DialogResult.OK) { return; }
                File.Copy(source_path, saveFileDialog.FileName, true);
            }).AddTo(this.Disposables);
            this.ViewModel.OpenProxySettingCommnad.Subscribe(_ =>
            {
                DialogService.Show("ProxySettingView", new DialogParameters(), result => { });
            }).AddTo(this.Disposables);
            this.ViewModel.OpenPrinovexFileCommand.Subscribe(async _ =>
            {
                var is_open = await this.openFromPrinovexFile("");
                if (is_open)
                {
                    await this.loadThumbnailImages();
                }
            }).AddTo(this.Disposables);
            // Saves the work as an archive. The name defaults to the archive last opened or the
            // post file; filter entry 1 selects light mode, which leaves the PDF files out. The
            // page on screen is saved and the notice shown, 500 ms pass, and only a .mii3 name is
            // written.
            this.ViewModel.SavePrinovexFileCommand.Subscribe(async () =>
            {
                System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
                saveFileDialog.FilterIndex = 1;
                saveFileDialog.FileName = Path.GetFileNameWithoutExtension(StringEx.empty(_prinovex_filename) ? PDFManager.Instance.PDFDiffData.Post.FileName :_prinovex_filename);
                saveFileDialog.Filter = (string)Application.Current.FindResource("select_prinovex");

                if (saveFileDialog.ShowDialog() != DialogResult.OK) { return; }

                this.ViewModel.MainText = (string)Application.Current.FindResource("keep_miidelfile");
                this.ViewModel.SaveConfirmVisible = Visibility.Visible;

                await Task.Delay(500);

                var check_lightmode = (saveFileDialog.FilterIndex == 1);

                this.saveDiffImage(NowThumbnailIndex, true);

                if (Path.GetExtension(saveFileDialog.FileName) == ".mii3")
                {
                    await this.saveToPrinovexFileAsync(saveFileDialog.FileName, check_lightmode);
                }
            }).AddTo(this.Disposables);
            // Export of all pages; index stays -1.
            this.ViewModel.ExportFileCommand.Subscribe(async () => await this.setupSaveFileAsync("pdf " + (string)Application.Current.FindResource("file") + "|*.pdf")).AddTo(this.Disposables);
            // Export of the page on screen only.
            this.ViewModel.SavePdfPageCommand.Subscribe(async () => await this.setupSaveFileAsync("pdf " + (string)Application.Current.FindResource("file") + "|*.pdf", NowThumbnailIndex)).AddTo(this.Disposables);
            this.ViewModel.RunPreviousCommand.Subscribe((_) =>
            {
                // Previous stops at the first page and Next at the last.
                if (NowThumbnailIndex <= 0) return;
                updatePage(NowThumbnailIndex - 1);
            }).AddTo(this.Disposables);
            this.ViewModel.RunNextCommand.Subscribe((_) =>
            {
                if (NowThumbnailIndex >= this._max_page - 1) return;
                updatePage(NowThumbnailIndex + 1);
            }).AddTo(this.Disposables);
            this.ViewModel.RunFitCommand.Subscribe((_) => this.runFitMode()).AddTo(this.Disposables);
            // Scale and rotate edits all go through the debounce.
            this.ViewModel.VerticalScaleChangedCommand.Subscribe(async (_) => await this.updateTransformAsync()).AddTo(this.Disposables);
            this.ViewModel.HorizontalScaleChangedCommand.Subscribe(async (_) => await this.updateTransformAsync()).AddTo(this.Disposables);
            this.ViewModel.RotateChangedCommand.Subscribe(async (_) => await this.updateTransformAsync()).AddTo(this.Disposables);
            // Opens the scaling dialog with the page's auto-scaled state and acts on its result by
            // scaling type.
            this.ViewModel.AutoScalingCommand.Subscribe((_) =>
            {
                var param = new DialogParameters();
                param.Add("is_auto_scaled", CurrentPageInfo.IsAutoScaled);

                DialogService.Show("ScalingSettingView", param, async (IDialogResult result) =>
                {
                    var check_scaling_type = result.Parameters.GetValue<ScalingType>("select_scaling_type");
                    var all_page = result.Parameters.GetValue<bool>("all_page");
                    var match_par_value = result.Parameters.GetValue<int>("match_par_value");


                    // 0.7 unless the dialog asks to save; then match_par_value 0 to 5 maps to 0.5
                    // to 1.0 in steps of 0.1 (3 gives 0.8), other values to 0.7, and the value is
                    // stored.
                    var match_par_double = 0.7;


                    /*データベースに保存するかを確認*/
                    if (result.Parameters.GetValue<bool>("save"))
                    {
                        /*画像補正モード(通常モード)選択*/
                        switch (match_par_value)
                        {
                            case 0:
                                match_par_double = 0.5;
                                break;
                            case 1:
                                match_par_double = 0.6;
                                break;
                            case 2:
                                match_par_double = 0.7;
                                break;
                            case 3:
                                match_par_double = 0.8;
                                break;
                            case 4:
                                match_par_double = 0.9;
                                break;
                            case 5:
                                match_par_double = 1;
                                break;
                            default:
                                match_par_double = 0.7;
                                break;
                        }

                        DistortionMatchParcentManager.Instance.DistortionMatchParcentValue = match_par_double.ToString();
                        DistortionMatchParcentManager.Instance.SaveDistortionInfo();

                    }

                    // Auto, Sublayer, Sublayer2 and Reset run after a confirmation, where a true
                    // result cancels; Rect, Rect2 and Three open an interactive mode and lock the
                    // menus until it ends.
                    switch (check_scaling_type)
                    {
                        case ScalingType.Auto:
                            // All pages: the cancel button is shown and the flag cleared before
                            // the loop.
                            if (all_page)
                            {
                                ViewModel.CanselAllAutoScalingButton_Visibility = Visibility.Visible;
                                this._cancel_flag = false;

                                await this.allAutoScaling(match_par_double);
                            }
                            else
                            {
                                if (ConfirmPresenter.runConfirm((string)Application.Current.FindResource("confirm_auto_correction"), (string)Application.Current.FindResource("confirm"), ConfirmType.YesNo, true)) return;

                                await this.runAutoScalingAsync(false, false, match_par_double);
                                ViewModel.DisplayImageType.Value = DisplayImageType.Diff;
                            }
                            break;
                        case ScalingType.Sublayer:
                            if (ConfirmPresenter.runConfirm((string)Application.Current.FindResource("confirm_auto_correction"), (string)Application.Current.FindResource("confirm"), ConfirmType.YesNo, true)) return;

                            await this.runAutoScalingAsync(true, false, match_par_double);
                            ViewModel.DisplayImageType.Value = DisplayImageType.Diff;
                            break;
                        case ScalingType.Sublayer2:
                            if (ConfirmPresenter.runConfirm((string)Application.Current.FindResource("confirm_auto_correction"), (string)Application.Current.FindResource("confirm"), ConfirmType.YesNo, true)) return;

                            // sublayer2
                            await this.runAutoScalingAsync(true, true, match_par_double);
                            ViewModel.DisplayImageType.Value = DisplayImageType.Diff;
                            break;
                        case ScalingType.Rect:
                            IsRecting = true;
                            ViewModel.ThreeOrRectEnabled.Value = false;
                            ViewModel.MainMenuFieldEnabled.Value = false;
                            IsNewVerRecting = false;
                            this.ViewModel.IsVisibleEditPanel.Value = false;
                            ViewModel.DisplayImageType.Value = DisplayImageType.Diff;
                            break;
                        case ScalingType.Rect2:
                            IsRecting = true;
                            ViewModel.ThreeOrRectEnabled.Value = false;
                            ViewModel.MainMenuFieldEnabled.Value = false;
                            IsNewVerRecting = true;
                            this.ViewModel.IsVisibleEditPanel.Value = false;
                            ViewModel.DisplayImageType.Value = DisplayImageType.Diff;
                            break;
                        case ScalingType.Three:
                            this.LinearPreparation();
                            ViewModel.ThreeOrRectEnabled.Value = false;
                            ViewModel.MainMenuFieldEnabled.Value = false;
                            this.ViewModel.IsVisibleEditPanel.Value = false;
                            ViewModel.DisplayImageType.Value = DisplayImageType.Diff;
                            break;
                        case ScalingType.Reset:
                            if (ConfirmPresenter.runConfirm((string)Application.Current.FindResource("confirm_recet_auto_correction"), (string)Application.Current.FindResource("confirm"), ConfirmType.YesNo, true)) return;                        
                            await this.runResetAutoScalingAsync();
                            ViewModel.DisplayImageType.Value = DisplayImageType.Diff;
                            break;
                    }
                });

            }).AddTo(this.Disposables);

            // Stops an all-pages auto-scaling run before its next page.
            this.ViewModel.CancelAllAutoScalingCommand.Subscribe((_) => 
            {
                this.ViewModel.CanselAllAutoScalingButton_Visibility = Visibility.Collapsed;
                this._cancel_flag = true;
                this.ViewModel.ProgresText = (string)Application.Current.FindResource("stop_auto_correction");
                ViewModel.DisplayImageType.Value = DisplayImageType.Diff;
            }).AddTo(this.Disposables);

            // Toggles blur for the page on screen and redraws it. For a page with a blank post
            // image, or a blank prev and no corrected image, a warning comes first and a true
            // result from it cancels.
            this.ViewModel.ChangeDiffCommand.Subscribe(async (_) =>
            {
                var prevImagePath = PDFManager.Instance.PDFDiffData.Prev.getBlankFullFilePath(NowThumbnailIndex);
                var postImagePath = PDFManager.Instance.PDFDiffData.Post.getBlankFullFilePath(NowThumbnailIndex);
                var correctImagePath = Path.Combine(ConfigPath.ConfigDir, "CutImageFolder", $"{NowThumbnailIndex}.png");
                var isExistCorrectImage = File.Exists(correctImagePath);
                if (File.Exists(postImagePath) || (!isExistCorrectImage && File.Exists(prevImagePath)))
                {
                    if(ConfirmPresenter.runConfirm((string)Application.Current.FindResource("no_exist_diff_warning"), (string)Application.Current.FindResource("confirm"), ConfirmType.OKOnly, true)) return;
                }

                BlurManagement.Value = !BlurManagement.Value;
                ViewModel.IsLoadingRingShow = true;
                ViewModel.DisplayImageType.Value = DisplayImageType.Diff;
                var text = BlurManagement.Value ? (string)Application.Current.FindResource("processing_highlighting") : (string)Application.Current.FindResource("unhighlight");
                ViewModel.ProgresText = text;
                await this.changeDiffMode(false);
                ViewModel.IsLoadingRingShow = false;
            }).AddTo(this.Disposables);
            this.ViewModel.ChangeDiffAllCommand.Subscribe(async (_) =>
            {
                await this.changeDiffMode(true);
                ViewModel.DisplayImageType.Value = DisplayImageType.Diff;
            }).AddTo(this.Disposables);
            // Redraws every page in the new colors from the page on screen, wrapping round, after
            // an OK and a false confirmation result. Blank pages and pages with missing files are
            // skipped; each page uses its own blur, threshold and correction level.
            this.ViewModel.ColorSettingCommand.Subscribe((_) =>
            {
                ViewModel.DisplayImageType.Value = DisplayImageType.Diff;
                PDFDiffData diff_data = PDFManager.Instance.PDFDiffData;
                // Set before the dialog opens so that any all-pages loop still running stops. It
                // is cleared when the dialog closes.
                _colorChangeCancelFlag = true;
                DialogService.Show("ColorSettingView", new DialogParameters(), async (IDialogResult result) =>
                {
                    _colorChangeCancelFlag = false;
                    if (result.Result != ButtonResult.OK) { return; }
                    if (ConfirmPresenter.runConfirm((string)Application.Current.FindResource("confirm_color_change"), (string)Application.Current.FindResource("confirm"), ConfirmType.YesNo, true)) return;
                    this.ViewModel.ColorSetting = true;
                    int start = NowThumbnailIndex;
                    for (int i = start; i - start < diff_data.DiffPageCount; ++i)
                    {
                        if (_colorChangeCancelFlag) break; // 色の変更リクエスト中にキャンセルされた場合はキャンセルする
                        var index = i % diff_data.DiffPageCount;
                        var prev_str = (File.Exists(diff_data.Prev.getCutoutEditFullFilePath(index))) ? diff_data.Prev.getCutoutEditFullFilePath(index) : diff_data.Prev.getPageFullFilePath(index);
                        var post_str = (diff_data.Post.getPageFullFilePath(index));
                        if (File.Exists(PDFManager.Instance.PDFDiffData.Prev.getBlankFullFilePath(index)) || File.Exists(PDFManager.Instance.PDFDiffData.Post.getBlankFullFilePath(index)) || prev_str == "" || post_str == "" || !File.Exists(prev_str) || !File.Exists(post_str)) { continue; }

                        var transform = diff_data.PageInfoList[index].Transform.clone();

                        var diff_info = DiffInfo.clone();
                        diff_info.Use_bulur = diff_data.PageInfoList[index].IsBlurUsed;
                        diff_info.option_threshold = diff_data.PageInfoList[index].OptionThreshold;
                        diff_info.Cover_level = diff_data.PageInfoList[index].CoverLevel;
                        DiffInfo = diff_info.clone();
                        var source = (await updateDiffImageAsync(prev_str, post_str, transform, false)).source() as BitmapSource;
                        saveDiffImage(index, false, source);
                    }
                    this.ViewModel.ColorSetting = false;
                    // The status ChangePage gives the page on screen.
                    ViewModel.AutoScalingStatusType.Value = !CurrentPageInfo.HasDiff ? AutoScalingStatus.Disable : CurrentPageInfo.IsAutoScaled ? AutoScalingStatus.EnableReset : AutoScalingStatus.Enable;
                });
            }).AddTo(this.Disposables);
            this.ViewModel.ButtonSizeSwitchedCommand.Subscribe(_ =>
            {
                this.ViewModel.ButtonSizeChangeWindowVisibility.Value = Visibility.Visible;
            }).AddTo(this.Disposables);

            this.ViewModel.SizeChangeOKCommand.Subscribe(_ =>
            {
                this.ViewModel.ButtonSizeChangeWindowVisibility.Value = Visibility.Collapsed;
            }).AddTo(this.Disposables);
            this.ViewModel.FourtySizeCommand.Subscribe(_ =>
            {
                this.ViewModel.FourtySizeSelectedColor.Value = this.ViewModel.PressColor;
                this.ViewModel.FiftySizeSelectedColor.Value = this.ViewModel.NonPressColor;
                this.ViewModel.FourtyButtonSelected.Value = true;
                this.ViewModel.FiftyButtonSelected.Value = false;

                // The icon size changes on the dispatcher, and only if 40 is still chosen when it
                // runs.
                this.View.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (this.ViewModel.FourtyButtonSelected.Value)
                    {
                        this.ViewModel.IconSize.Value = 40;
                    }
                }));
            }).AddTo(this.Disposables);
            this.ViewModel.FiftySizeCommand.Subscribe(_ =>
            {
                this.ViewModel.FourtySizeSelectedColor.Value = this.ViewModel.NonPressColor;
                this.ViewModel.FiftySizeSelectedColor.Value = this.ViewModel.PressColor;
                this.ViewModel.FourtyButtonSelected.Value = false;
                this.ViewModel.FiftyButtonSelected.Value = true;

                // Same as above for 50.
                this.View.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (this.ViewModel.FiftyButtonSelected.Value)
                    {
                        this.ViewModel.IconSize.Value = 50;
                    }
                }));
            }).AddTo(this.Disposables);

            // 表示周りの設定を変更した時#区分の選択
            this.ViewModel.SelectWholeDisplaySettingCommand.Subscribe(_ =>
            {
                this.ChangeSelectSetting("whole");
            }).AddTo(this.Disposables);
            // 表示周りの設定を変更した時#区分の選択
            this.ViewModel.SelectComparisonDisplaySettingCommand.Subscribe(_ =>
            {
                this.ChangeSelectSetting("comparison");
            }).AddTo(this.Disposables);
            // すべて既定値に戻す
            this.ViewModel.AllResetCommand.Subscribe(async _ =>
            {
                // A true confirmation result cancels; ResetValue(false, true) keeps CutImageFolder
                // and restores the page's backup diff image.
                if (ConfirmPresenter.runConfirm((string)Application.Current.FindResource("all_reset_str"), (string)Application.Current.FindResource("confirm"), ConfirmType.YesNo, true)) return;
                await this.ResetValue(false, true);
            }).AddTo(this.Disposables);
            // スタンプ切り替え
            this.ViewModel.StampSwitchedCommand.Subscribe(_ =>
            {
                // Each press flips between no stamp and Center, stores it for the user and reloads
                // the images.
                StampManagement.Value = !StampManagement.Value;
                ViewModel.StampStatus = StampManagement.Value ? StampStatus.Center : StampStatus.None;
                UserInfoManager.Instance.StampStatus = ViewModel.StampStatus;
                this.changeStampView();
            }).AddTo(this.Disposables);
        }

        /// <summary>
        /// Wires view events: sizing, keys, pan, wheel zoom, loupe, zoom box and diff option
        /// changes.
        /// </summary>
        private void setupEventObject()
        {
            // First layout: the viewbox fills the viewer minus scroll bars and both combos start
            // at entry 0.
            View.Loaded += (s, e) =>
            {
                ViewModel.ViewboxWidth = View.MainScrollViewer.ActualWidth - new WinForms.VScrollBar().Width;
                ViewModel.ViewboxHeight = View.MainScrollViewer.ActualHeight - new WinForms.HScrollBar().Height;
                View.DisplayTool.LoupeComboBox.SelectedIndex = 0;

                View.DisplayTool.MisalignmentCorrectionLevelComboBox.SelectedIndex = 0;

                updateImageMagnifyingPower();
            };
            // The view's preview key events set and clear the Ctrl flag that the wheel zoom reads.
            View.PrinovexWindow_PreviewKeyDown += () =>
            {
                ViewModel.IsCtrlKeyDown = true;
            };
            View.PrinovexWindow_PreviewKeyUp += () =>
            {
                ViewModel.IsCtrlKeyDown = false;
            };
            // Left button up ends a pan.
            View.PrinovexWindow_MouseLeftButtonUp += () =>
            {
                View.MainScrollViewer.Cursor = Cursors.Arrow;
                View.MainScrollViewer.ReleaseMouseCapture();
                this._last_drag_pos = null;
            };

            // Chooses the source view's image: Prev shows the cut-out image, else the blank image,
            // else the page file; Post shows the blank image or the page file; Diff clears it and
            // aims the loupe at the main image. The loads run through the dispatcher.
            this.ViewModel.DisplayImageType.Subscribe(type =>
            {
                switch (type)
                {
                    case DisplayImageType.Prev:
                        var prev_path = PDFManager.Instance.PDFDiffData.Prev.getPageFullFilePath(NowThumbnailIndex);
                        var cutout_path = PDFManager.Instance.PDFDiffData.Prev.getCutoutEditFullFilePath(NowThumbnailIndex);
                        var blank_path = PDFManager.Instance.PDFDiffData.Prev.getBlankFullFilePath(NowThumbnailIndex);
                        var cutout_exists = File.Exists(cutout_path);
                        var blank_exists = File.Exists(blank_path);
                        string prev_source_path = "";
                        if (cutout_exists) prev_source_path = cutout_path;
                        else if (blank_exists) prev_source_path = blank_path;
                        else prev_source_path = prev_path;

                        Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                        {
                            ViewModel.SourceImageSource.Value = ImageControlEx.getImageSource(prev_source_path) as BitmapImage;
                            ViewModel.MagnigierImageSource.Value = this.View.SourceImage;
                        }));
                        break;
                    case DisplayImageType.Post:
                        var post_path = PDFManager.Instance.PDFDiffData.Post.getPageFullFilePath(NowThumbnailIndex);
                        var post_blank_path = PDFManager.Instance.PDFDiffData.Post.getBlankFullFilePath(NowThumbnailIndex);
                        var post_blank_exists = File.Exists(post_blank_path);
                        string post_source_path = "";
                        if (post_blank_exists) post_source_path = post_blank_path;
                        else post_source_path = post_path;

                        Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                        {
                            ViewModel.SourceImageSource.Value = ImageControlEx.getImageSource(post_source_path) as BitmapSource;
                            ViewModel.MagnigierImageSource.Value = this.View.SourceImage;
                        }));
                        break;
                    case DisplayImageType.Diff:
                        ViewModel.SourceImageSource.Value = null;
                        Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                        {
                            ViewModel.MagnigierImageSource.Value = this.View.MainImage;
                        }));
                        break;
                }
            }).AddTo(this.Disposables);

            // Arrow keys move by 1, or 10 with Ctrl, and are ignored in rectangle mode; up is
            // negative y.
            View.PrinovexWindow_PressedKeyUpCursor = async (ctrl) =>
            {
                if (!this.ViewModel.IsRecting) await this.offerTranslate(0, (ctrl) ? -10 : -1);
            };
            View.PrinovexWindow_PressedKeyDownCursor = async (ctrl) =>
            {
                if (!this.ViewModel.IsRecting) await this.offerTranslate(0, (ctrl) ? 10 : 1);
            };
            View.PrinovexWindow_PressedKeyLeftCursor = async (ctrl) =>
            {
                if (!this.ViewModel.IsRecting) await this.offerTranslate((ctrl) ? -10 : -1, 0);
            };
            View.PrinovexWindow_PressedKeyRightCursor = async (ctrl) =>
            {
                if (!this.ViewModel.IsRecting) await this.offerTranslate((ctrl) ? 10 : 1, 0);
            };

            // Mouse moves pan the view and move the loupe, except while a keyboard marker move
            // owns the loupe.
            View.MainScrollViewer_MouseMove += (viewer_point, mag_point) =>
            {
                this.updateImagePoint(viewer_point);
                if (this.show_magnifier_task_count == 0)
                    this.updateMagnifyPoint(mag_point, this.ViewModel.MagnifierPointVisibility == Visibility.Visible);
            };
            // A pan starts only inside the viewport, so presses on the scroll bars do not start
            // one.
            View.MainScrollViewer_PreviewMouseLeftButtonDown += (mouse_pos) =>
            {
                if (mouse_pos.X <= View.MainScrollViewer.ViewportWidth && mouse_pos.Y < View.MainScrollViewer.ViewportHeight)
                {
                    View.MainScrollViewer.Cursor = Cursors.SizeAll;
                    this._last_drag_pos = mouse_pos;
                }
            };
            // Ctrl+wheel zooms in 5 % steps around the mouse: down 0.95, up 1.05, applied to the
            // image's shown size. Shrinking below 100 on either side and growing past five times
            // the image height are refused. The scroll offsets then move so the spot under the
            // mouse stays put.
            View.MainScrollViewer_PreviewMouseWheel += (delta, point) =>
            {
                if (!this.ViewModel.IsCtrlKeyDown) { return; }

                double magnify_coef = 0;
                if (delta < 0)
                {
                    magnify_coef = 0.95;
                }
                else
                {
                    magnify_coef = 1.05;
                }

                var scaledBoxwidth = this.ViewModel.ViewboxWidth * magnify_coef;
                var scaledBoxHeight = this.ViewModel.ViewboxHeight * magnify_coef;

                if (scaledBoxwidth < 100 && delta < 1 || scaledBoxHeight < 100 && delta < 1)
                {
                    return;
                }

                var image_height = -1.0;
                if (this.ViewModel.ImageSource.Value != null) image_height = this.ViewModel.ImageSource.Value.Height;

                if ((image_height * 5) < scaledBoxHeight)
                {
                    return;
                }

                // Half the growth each way, added to the scroll offsets below.
                var diff_point_main_and_scroll = new Point((View.MainImage.ActualWidth * magnify_coef - this.ViewModel.ViewboxWidth) / 2, (View.MainImage.ActualHeight * magnify_coef - this.ViewModel.ViewboxHeight) / 2);
                this.ViewModel.ViewboxWidth = View.MainImage.ActualWidth * magnify_coef;
                this.ViewModel.ViewboxHeight = View.MainImage.ActualHeight * magnify_coef;

                updateImageMagnifyingPower();

                var mouse_pos_from_main = Mouse.GetPosition(View.MainImage);
                var mouse_pos_from_scroll = Mouse.GetPosition(View.MainScrollViewer);

                double scrolled_x = 0.0;
                double scrolled_y = 0.0;

                scrolled_x = mouse_pos_from_main.X - mouse_pos_from_scroll.X + diff_point_main_and_scroll.X;
                scrolled_y = mouse_pos_from_main.Y - mouse_pos_from_scroll.Y + diff_point_main_and_scroll.Y;
                View.MainScrollViewer.ScrollToHorizontalOffset(scrolled_x);
                View.MainScrollViewer.ScrollToVerticalOffset(scrolled_y);
                View.MainScrollViewer.UpdateLayout();

                // While the view overflows the viewer the compare pane and main canvas are hidden;
                // they return, in three-point mode only, once it fits.
                if (this.ViewModel.ViewboxHeight > View.MainScrollViewer.ActualHeight || this.ViewModel.ViewboxWidth > View.MainScrollViewer.ActualWidth)
                {
                    this.CompareImageVisibility = Visibility.Collapsed;
                    this.ViewModel.MainCanvasVisibility = Visibility.Collapsed;
                }
                else
                {
                    if (this.ViewModel.IsPointing)
                    {
                        this.CompareImageVisibility = Visibility.Visible;
                        this.ViewModel.MainCanvasVisibility = Visibility.Visible;
                    }
                }
            };

            // On load the minimum size is lowered to the screen work area when that is smaller,
            // and the window shrunk to it.
            View.Loaded += (s, e) =>
            {
                var helper = new WindowInteropHelper(View);
                var screen = WinForms.Screen.FromHandle(helper.Handle);

                if (screen.WorkingArea.Width < View.MinWidth)
                {
                    View.MinWidth = (double)screen.WorkingArea.Width;
                    View.Width = (double)screen.WorkingArea.Width;
                }
                if (screen.WorkingArea.Height < View.MinHeight)
                {
                    View.MinHeight = (double)screen.WorkingArea.Height;
                    View.Height = (double)screen.WorkingArea.Height;
                }
            };
            // Resizes refit only in fit mode, marked by MagnifyingPower -1.
            View.MainScrollViewer_SizeChanged = (size) =>
            {
                if (this.ViewModel.MagnifyingPower == -1) this.runFitMode();
            };

            // Typed zoom: % is removed, and digits alone set the viewbox to image size times the
            // percent over 100, capped at 5: "250%" gives 2.5, "800" gives 5. MagnifyingPower
            // moves away from -1 so resizes stop refitting, then is recomputed. Ignored while
            // NowThumbnailIndex is -1.
            View.DisplayTool.ImageZoomComboBox_PreviewKeyDown = (text) =>
            {
                if (NowThumbnailIndex == -1)
                {
                    return;
                }

                text = text.Replace("%", "");
                if (isTextAllowed(text) && !StringEx.empty(text))
                {
                    double temp_value = 0;
                    try
                    {
                        temp_value = double.Parse(text) / 100;
                    }
                    catch (InvalidCastException e)
                    {
                        var supportCode = SupportCode.create(View, UIDetailCode.ImageunimplementedException);
                        ErrorMessagePresenter.setCatchErrorLog(e, supportCode.ToString(), true);
                        Log.write(e);
                        return;
                    }




                    if (temp_value < 0)
                    {
                        temp_value = 1;
                    }
                    else if (temp_value >= 5)
                    {
                        temp_value = 5;
                    }
                    var old_height = -1.0;
                    var old_width = -1.0;
                    if (this.ViewModel.ImageSource.Value != null)
                    {
                        old_height = this.ViewModel.ImageSource.Value.Height;
                        old_width = this.ViewModel.ImageSource.Value.Width;
                    }

                    this.ViewModel.ViewboxHeight = old_height * temp_value;
                    this.ViewModel.ViewboxWidth = old_width * temp_value;

                    this.ViewModel.MagnifyingPower = 1;
                    updateImageMagnifyingPower();
                }
                else
                {
                    // Input that is not numeric leaves the zoom unchanged and shows its current
                    // power, which stops refitting on resize.
                    this.ViewModel.MagnifyingPower = 0;
                    updateImageMagnifyingPower();
                }
            };
            // Loupe entries 0, 1 and 2 give square loupe boxes of 100, 50 and 25 from LoupeWidth.
            View.DisplayTool.LoupeComboBox_SelectionChanged += (index) =>
            {
                this.ViewModel.LoupeViewBox = new Rect(0, 0, LoupeWidth[index], LoupeWidth[index]);
            };


            View.DisplayTool.MisalignmentCorrectionLevelComboBox_SelectionChanged += async (index) => await this.changeCoverLevel(index);


            // Fixed zooms set the viewbox to image size times 0.1 up to 2; Fit runs runFitMode; -1
            // is no selection.
            View.DisplayTool.ImageZoomComboBox_SelectionChanged = (index) =>
            {
                if (index == -1) return;
                var zoom = (Zoom)index;

                double magnify_coef = 0;
                switch (zoom)
                {
                    case Zoom.Zoom10:
                        magnify_coef = 0.1;
                        break;
                    case Zoom.Zoom20:
                        magnify_coef = 0.2;
                        break;
                    case Zoom.Zoom50:
                        magnify_coef = 0.5;
                        break;
                    case Zoom.Zoom100:
                        magnify_coef = 1;
                        break;
                    case Zoom.Zoom200:
                        magnify_coef = 2;
                        break;
                    case Zoom.Fit:
                        runFitMode();
                        return;
                }

                var image_height = -1.0;
                var image_width = -1.0;
                if (this.ViewModel.ImageSource.Value != null)
                {
                    image_height = this.ViewModel.ImageSource.Value.Height;
                    image_width = this.ViewModel.ImageSource.Value.Width;
                }

                this.ViewModel.ViewboxHeight = image_height * magnify_coef;
                this.ViewModel.ViewboxWidth = image_width * magnify_coef;

                updateImageMagnifyingPower();
            };



            // Right button shows the loupe at the point; the window's right-button-up hides it.
            View.MainImage_MouseRightButtonDown += (point) =>
            {
                this.updateMagnifyPoint(point, false);
                this.ViewModel.ZoomImageVisibility = Visibility.Visible;
            };
            View.PrinovexWindow_MouseRightButtonUp += () =>
            {
                this.ViewModel.ZoomImageVisibility = Visibility.Collapsed;
            };

            this._cancel_flag = false;
            // Threshold changes are ignored with correction level 0 and blur off, and while
            // thumbnails load.
            this.ViewModel.DiffThresholdOptionValueChanged += async (v) =>
            {
                if (View.DisplayTool.MisalignmentCorrectionLevelComboBox.SelectedIndex == 0 && !this.BlurManagement.Value) return;
                if (!this.LoadingImage) await this.changeDiffOption(v);
            };

            this.ViewModel.CoverLevelValueChanged += async (index) =>
            {
                await this.changeCoverLevel(index);
            };
        }

        /// <summary>
        /// Opens a work archive and extracts it into the configuration folder. With an empty path a
        /// file dialog asks for it and a true discard confirmation result cancels; a given path
        /// must exist. Returns true on success and sets _no_countup, so the load restores the saved
        /// page without counting usage.
        /// </summary>
        public async Task<bool> openFromPrinovexFile(string path)
        {
            ConfirmPresenter temp_popup = null;

            if (StringEx.empty(path))
            {
                WinForms.OpenFileDialog dlg = new WinForms.OpenFileDialog()
                {
                    Title = (string)Application.Current.FindResource("select_file1"),
                    Filter = (string)Application.Current.FindResource("select_miidelfile"),
                    RestoreDirectory = true
                };

                this._prinovex_filename = "";
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    if (ConfirmPresenter.runConfirm((string)Application.Current.FindResource("delete_work"), (string)Application.Current.FindResource("confirm"), ConfirmType.YesNo, true)) return false;
                    this.deleteDirectory();
                    PDFManager.resetInstance();

                    await this.ResetValue(true);
                    this._prinovex_filename = dlg.FileName;
                }
                // Also reached when the dialog is cancelled, because _prinovex_filename was cleared
                // just above.
                if (StringEx.empty(this._prinovex_filename)) { return false; }

                // Notice without buttons, destroyed on every exit below.
                temp_popup = ConfirmPresenter.create(ConfirmType.NoButton, (string)Application.Current.FindResource("open_miidelfile"), (string)Application.Current.FindResource("dispose"), false);
                temp_popup.show();
            }
            else
            {
                if (!File.Exists(path))
                {
                    return false;
                }

                this._prinovex_filename = path;
            }

            string app_dir = ConfigPath.ConfigDir;
            // The archive must contain an entry named data holding the PDFDiffData JSON; without
            // it nothing is changed.
            using (var archive = ZipFile.Open(this._prinovex_filename, ZipArchiveMode.Read))
            {
                ZipArchiveEntry data_file = null;
                foreach (var extractfile in archive.Entries)
                {
                    if (extractfile.Name == "data")
                    {
                        data_file = extractfile;
                        break;
                    }
                }

                if (data_file == null)
                {
                    if (temp_popup != null)
                    {
                        temp_popup.destroy();
                        temp_popup = null;
                    }
                    return false;
                }

                using (var data_stream = new StreamReader(data_file.Open()))
                {
                    string data = data_stream.ReadToEnd();
                    var loaded_data = JsonEx.convertFromJson<PDFDiffData>(data);
                    // Each folder named in the JSON must resolve inside the configuration folder,
                    // so a name such as ..\other is rejected before anything is deleted or
                    // extracted.
                    if (!isInsideDirectory(app_dir, Path.Combine(app_dir, loaded_data.DiffDirPath)) ||
                        !isInsideDirectory(app_dir, Path.Combine(app_dir, loaded_data.Prev.DirPath)) ||
                        !isInsideDirectory(app_dir, Path.Combine(app_dir, loaded_data.Post.DirPath)))
                    {
                        if (temp_popup != null)
                        {
                            temp_popup.destroy();
                            temp_popup = null;
                        }
                        return false;
                    }
                    PDFManager.Instance.PDFDiffData = loaded_data;
                }


                // Old files in the target folders and CutImageFolder are removed because this
                // ExtractToDirectory does not overwrite and fails on an existing file; the
                // extracted data file is removed again as its content is already loaded.
                var data_temp = PDFManager.Instance.PDFDiffData;
                deleteFileInDirectory(Path.Combine(app_dir, data_temp.DiffDirPath));
                deleteFileInDirectory(Path.Combine(app_dir, data_temp.Prev.DirPath));
                deleteFileInDirectory(Path.Combine(app_dir, data_temp.Post.DirPath));
                deleteFileInDirectory(Path.Combine(app_dir, "CutImageFolder"));
                deleteFile(Path.Combine(app_dir, "data"));

                archive.ExtractToDirectory(Path.Combine(app_dir));
                deleteFile(Path.Combine(app_dir, "data"));
            }

            if (temp_popup != null)
            {
                temp_popup.destroy();
                temp_popup = null;
            }

            this._no_countup = true;
            return true;
        }

        /// <summary>
        /// Asks for an export file; the name defaults to a fixed prefix, the month and day without
        /// leading zeros, and the post file name. The page on screen is saved first. A .pdf name
        /// writes PDF with index; any other extension writes a TIFF of all pages.
        /// </summary>
        private async Task setupSaveFileAsync(string filetype, int index = -1)
        {
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog.FilterIndex = 1;
            saveFileDialog.FileName = "PRINOVEX_" + DateTime.Today.Month.ToString() + "_" + DateTime.Today.Day.ToString() + "_" + Path.GetFileNameWithoutExtension(PDFManager.Instance.PDFDiffData.Post.FileName);
            saveFileDialog.Filter = filetype;

            if (saveFileDialog.ShowDialog() != DialogResult.OK) { return; }

            this.saveDiffImage(NowThumbnailIndex, true);
            
            this.ViewModel.MainText = (string)Application.Current.FindResource("keep_pdffile");
            this.ViewModel.SaveConfirmVisible = Visibility.Visible;

            await Task.Delay(500);

            if (Path.GetExtension(saveFileDialog.FileName) == ".pdf")
            {
                await this.runSaveImage2PDF(saveFileDialog.FileName, index);
            }
            else
            {
                await this.runSaveImage2TIFF(saveFileDialog.FileName);
            }
        }

        /// <summary>
        /// Builds the archive and shows the finish message; nothing happens when no data is loaded.
        /// </summary>
        private async Task saveToPrinovexFileAsync(string save_path, bool check_lightmode = true)
        {
            PDFDiffData diff_data = PDFManager.Instance.PDFDiffData;
            if (diff_data == null) { return; }

            this.createDirectoryPrinovexFile(save_path, check_lightmode, diff_data);

            this.ViewModel.SaveConfirmVisible = Visibility.Collapsed;

            ConfirmPresenter.runConfirm((string)Application.Current.FindResource("finish_miidelfile"), "", ConfirmType.OKOnly, false);
        }

        /// <summary>
        /// Stages a copy of the work in ZipCache under the same folder names, zips it to save_path
        /// and deletes the stage. The diff, prev and post folders, CutImageFolder if present and
        /// the data file are copied; light mode drops the PDFs from prev and post, and cut files
        /// whose path contains prev are removed.
        /// </summary>
        private void createDirectoryPrinovexFile(string save_path, bool check_lightmode, PDFDiffData pdf_diff_data)
        {
            string app_dir = ConfigPath.ConfigDir;
            string works_cache_dir = Path.Combine(app_dir, "ZipCache");
            var diff_folder_name = pdf_diff_data.DiffDirPath;
            var diff_folder_cache_full_path = Path.Combine(works_cache_dir, diff_folder_name);
            var diff_folder_app_full_path = Path.Combine(app_dir, diff_folder_name);
            var prev_folder_name = pdf_diff_data.Prev.DirPath;
            var prev_folder_cache_full_path = Path.Combine(works_cache_dir, prev_folder_name);
            var prev_folder_app_full_path = Path.Combine(app_dir, prev_folder_name);
            var post_folder_name = pdf_diff_data.Post.DirPath;
            var post_folder_cache_full_path = Path.Combine(works_cache_dir, post_folder_name);
            var post_folder_app_full_path = Path.Combine(app_dir, post_folder_name);
            var cut_image_folder_name = "CutImageFolder";
            var cut_image_folder_cache_full_path = Path.Combine(works_cache_dir, cut_image_folder_name);
            var cut_image_folder_app_full_path = Path.Combine(app_dir, cut_image_folder_name);

            // Any previous stage is deleted so copyFiles, which does not overwrite, finds empty
            // folders.
            DirectoryInfo di = new DirectoryInfo(works_cache_dir);
            if (di.Exists)
            {
                di.Delete(true);
            }

            Directory.CreateDirectory(diff_folder_cache_full_path);
            Directory.CreateDirectory(prev_folder_cache_full_path);
            Directory.CreateDirectory(post_folder_cache_full_path);
            Directory.CreateDirectory(cut_image_folder_cache_full_path);

            savePDFData(works_cache_dir);
            copyFiles(diff_folder_app_full_path, diff_folder_cache_full_path);
            copyFiles(prev_folder_app_full_path, prev_folder_cache_full_path);
            copyFiles(post_folder_app_full_path, post_folder_cache_full_path);

            if (Directory.Exists(cut_image_folder_app_full_path))
            {
                copyFiles(cut_image_folder_app_full_path, cut_image_folder_cache_full_path);
            }



            // ZipFile.CreateFromDirectory fails when the archive already exists, so the old file
            // goes first.
            deleteFile(save_path);

            if (check_lightmode)
            {
                deleteFileInPDF(prev_folder_cache_full_path);
                deleteFileInPDF(post_folder_cache_full_path);
            }

            System.Diagnostics.Trace.WriteLine($"pagecount: {pdf_diff_data.DiffPageCount}");
            var cutoutFileList = Directory
                             .EnumerateFiles(cut_image_folder_cache_full_path)
                             .Where(x => x.Contains("prev"))
                             .ToList();

            foreach (var file in cutoutFileList)
            {
                System.Diagnostics.Trace.WriteLine($"{file}を消去します");
                deleteFile(file);
            }

            ZipFile.CreateFromDirectory(works_cache_dir, save_path);
            di.Delete(true);
        }

        /// <summary>
        /// Writes the diff data as JSON to a file named data in path after recording the page on
        /// screen as LastIndex. path is absolute here, so Path.Combine drops ConfigDir. Errors are
        /// logged and reported, not thrown.
        /// </summary>
        private void savePDFData(string path)
        {
            PDFDiffData data = PDFManager.Instance.PDFDiffData;
            var json_path = Path.Combine(ConfigPath.ConfigDir, path, "data");

            data.LastIndex = NowThumbnailIndex;

            try
            {

                using (FileStream stream = new FileStream(json_path, FileMode.Create, FileAccess.Write))
                {
                    using (StreamWriter writer = new StreamWriter(stream))
                    {
                        writer.WriteLine(JsonEx.convertToJson(data));
                    }
                }
            }
            catch (Exception e)
            {
                var supportCode = SupportCode.Create(ViewCodes.MainView, EnvironmentDetailCode.ImageSaveException);
                ErrorMessagePresenter.setCatchErrorLog(e, supportCode.ToString(), true);
                Log.write(e);
            }
        }

        /// <summary>
        /// Copies the top-level files only, without overwriting.
        /// </summary>
        private void copyFiles(string copy_from_path, string copy_to_path)
        {
            foreach (var file_name in Directory.GetFiles(copy_from_path))
            {
                string path = Path.Combine(copy_to_path, Path.GetFileName(file_name));
                File.Copy(file_name, path);
            }
        }

        /// <summary>
        /// True when path resolves to base_dir or a folder under it. Both are made absolute and end
        /// in one separator, so base\..\other fails and a sibling base2 does not match base; case
        /// is ignored.
        /// </summary>
        private static bool isInsideDirectory(string base_dir, string path)
        {
            var separators = new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            var base_full = Path.GetFullPath(base_dir).TrimEnd(separators) + Path.DirectorySeparatorChar;
            var target_full = Path.GetFullPath(path).TrimEnd(separators) + Path.DirectorySeparatorChar;
            return target_full.StartsWith(base_full, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Deletes the files directly in the folder; subfolders stay and a missing folder is
        /// ignored.
        /// </summary>
        private void deleteFileInDirectory(string dir_path)
        {
            if (!Directory.Exists(dir_path)) { return; }
            foreach (var file_name in Directory.GetFiles(dir_path))
            {
                deleteFile(file_name);
            }
        }

        /// <summary>
        /// Deletes the .pdf files directly in the folder.
        /// </summary>
        private void deleteFileInPDF(string dir_path)
        {
            if (!Directory.Exists(dir_path)) { return; }
            DirectoryInfo di = new DirectoryInfo(dir_path);
            foreach (FileInfo f in di.GetFiles("*.pdf"))
            {
                f.Delete();
            }
        }

        /// <summary>
        /// Deletes a file if it exists, clearing the read-only attribute first since
        /// FileInfo.Delete refuses read-only files. A failure is reported and logged, not thrown.
        /// </summary>
        private void deleteFile(string file_path)
        {
            FileInfo fi = new FileInfo(file_path);
            if (fi.Exists)
            {
                if ((fi.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    fi.Attributes = FileAttributes.Normal;
                }
                try
                {
                    fi.Delete();
                }
                catch (Exception e)
                {
                    var supportCode = SupportCode.create(View, BackGroundDetailCode.ImageImportException);
                    ErrorMessagePresenter.setCatchErrorLog(e, supportCode.ToString(), true);

                    Log.write(e);
                }
            }
            fi = null;
        }

        #endregion
        private Version getVer()
        {

            Assembly assemble = Assembly.GetExecutingAssembly();
            Version version = assemble.GetName().Version;

            return version;
        }
        public void show()
        {
            View.Show();
        }

        /// <summary>
        /// Values are the zoom combo box indexes, so the order must match its items.
        /// </summary>
        private enum Zoom
        {
            Zoom10 = 0,
            Zoom20 = 1,
            Zoom50 = 2,
            Zoom100 = 3,
            Zoom200 = 4,
            Fit = 5,
        }

        /// <summary>
        /// Loupe sizes by loupe combo index; updateMagnifyPoint turns them into 4, 8 and 16 times
        /// magnification.
        /// </summary>
        private static readonly int[] LoupeWidth = new int[] { 100, 50, 25, };

        /// <summary>
        /// Scoped busy state for using blocks: the constructor disables the main menu and shows the
        /// ring with the text, and Dispose undoes both.
        /// </summary>
        private class MainLoading : IDisposable
        {
            private MainViewModel _vm;

            public MainLoading(MainViewModel vm, string progress_text)
            {
                this._vm = vm;
                this._vm.MainMenuFieldEnabled.Value = false;
                this._vm.IsLoadingRingShow = true;

                this._vm.ProgresText = progress_text;
            }

            public void Dispose()
            {
                this._vm.IsLoadingRingShow = false;
                this._vm.MainMenuFieldEnabled.Value = true;
            }
        }
    }
}
