/*
 * Runs the main comparison window. It passes keyboard, mouse, scroll and size input from the main
 * scroll viewer to callbacks assigned from outside, and runs a manual cut-out editor over the
 * displayed difference image. Modes arrive as NotifyModeChange events: RECT and LASSO dim the
 * background and let the user drag a box or draw a lasso on EditCanvas. ImageCuttingAsync turns
 * that shape into layers through ImageDiffManager, and CutImage_Layout places them as movable
 * grids with thumbnail entries. CutImageInfoList, FocusGridName, FocusListItem and PrevSubCutPath
 * are shared by every step: CreateBackGroundAsync stamps the placed pieces back onto the page,
 * writes prevMoved/prevUnmoved PNGs under OutputDirPath and returns the moved image, the unmoved
 * image and the placed position. COMPLETE and CLOSED merge the pieces, and COMPLETE publishes the
 * updated page through OrderUpdatePageInfo.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Threading;
using System.Threading.Tasks;
using Prism.Events;
using Prinovex.Frame.Main.ViewModel;
using Prinovex.Frame.Main.View.Rect;
using Prinovex.Frame.Main.View.ThreePoints;
using Prinovex.Frame.Dialog.Confirm.Presenter;
using Prinovex.Model;
using Prinovex.Model.Events;
using Prinovex.Model.Extensions;
using Prinovex.Model.Manager;
using Prinovex.Model.Data;
using SydeNex;
using System.Diagnostics;
using static Prinovex.Frame.Main.ViewModel.MainViewModel;
using MahApps.Metro.Controls;
using System.Windows.Controls.Primitives;
using Prinovex.Frame.Launcher.ViewModel;
using Prinovex.Frame.Launcher;
using Prinovex.Core.Config;
using ConfigPath = Prinovex.Core.Config.ConfigPath;
using Path = System.IO.Path;

namespace Prinovex.Frame.Main.View
{
    /// <summary>
    /// メイン画面
    /// </summary>
    public partial class MainWindow : Window, IPrinovexView
    {
        /// <summary>
        /// Fixed code; every instance reports itself as the Main view.
        /// </summary>
        public ViewCodes ViewCode => ViewCodes.Main;

        /// <summary>
        /// ウィンドウ閉じる時ロック
        /// </summary>
        private object ClosingLockObj { get; } = new object();

        #region メニューと比較画面コントロールコールバック
        /// <summary>
        /// Each callback below is assigned from outside and is invoked through MethodEx.execute by
        /// the handlers in this class, never called directly.
        /// </summary>
        public Action PrinovexWindow_PreviewKeyDown { get; set; }
        public Action PrinovexWindow_PreviewKeyUp { get; set; }
        public Action PrinovexWindow_MouseRightButtonUp { get; set; }
        public Action PrinovexWindow_MouseLeftButtonUp { get; set; }
        public Action PrinovexWindow_MouseLeftButtonDown { get; set; }

        /// <summary>
        /// The bool handed to the four cursor callbacks is _is_ctr, so it tells the receiver
        /// whether Ctrl was held when the arrow key went down.
        /// </summary>
        public Action<bool> PrinovexWindow_PressedKeyUpCursor { get; set; }
        public Action<bool> PrinovexWindow_PressedKeyDownCursor { get; set; }
        public Action<bool> PrinovexWindow_PressedKeyLeftCursor { get; set; }
        public Action<bool> PrinovexWindow_PressedKeyRightCursor { get; set; }
        public Action PrinovexWindow_PressedKeyDelete { get; set; }
        public Action PrinovexWindow_PressedKeyShift { get; set; }
        public Action PrinovexWindow_ReleasedKeyShift { get; set; }
        /// <summary>
        /// Fires on key-up of the top-row 1 or 2 keys; there is no matching key-down callback.
        /// </summary>
        public Action PrinovexWindow_ReleasedKeyD1D2 { get; set; }
        #endregion

        #region  differenceEditor_コントロールコールバック
        /// <summary>
        /// Receives the pointer position relative to MainScrollViewer first and relative to
        /// MainImage second.
        /// </summary>
        public Action<Point, Point> MainScrollViewer_MouseMove { get; set; }
        public Action<Size> MainScrollViewer_SizeChanged { get; set; }
        /// <summary>
        /// Receives extent-to-image ratios for width and height, not scroll offsets; see
        /// mainScrollViewer_ScrollChanged for how they are derived.
        /// </summary>
        public Action<double, double> MainScrollViewer_ScrollChanged { get; set; }
        /// <summary>
        /// Receives the raw wheel delta and the pointer position measured on MainImage.
        /// </summary>
        public Action<int, Point> MainScrollViewer_PreviewMouseWheel { get; set; }
        public Action<Point> MainScrollViewer_PreviewMouseLeftButtonDown { get; set; }
        /// <summary>
        /// Shared by the right-click handlers of MainImage, EditGrid and SourceImage, each of which
        /// passes a point relative to its own element.
        /// </summary>
        public Action<Point> MainImage_MouseRightButtonDown { get; set; }

        /// <summary>
        /// Assigned from outside; no code in this class invokes it.
        /// </summary>
        public Action<string> ScaleEditor_DataContextChangedHandler { get; set; }
        #endregion

        #region メンバー変数

        /// <summary>
        /// Set on Ctrl key-down only while the scroll viewer is active, and cleared on any Ctrl
        /// key-up; it is forwarded with arrow keys and makes Ctrl+wheel events handled.
        /// </summary>
        private bool _is_ctr = false;
        /// <summary>
        /// mainScrollViewerがアクティブかどうかが格納。
        /// </summary>
        bool _mainscrollviewer_acitived = false;
        //same 管理
        bool MainScrollViewer_Actived
        {
            // The two active flags exclude each other: switching this one on while the thumbnail
            // area is active leaves it off. Example: with the list focused, if the scroll viewer's
            // GotFocus arrives before the list's LostFocus, the flag stays false and arrow keys
            // are not intercepted until the next GotFocus.
            set
            {
                if (_mainscrollviewer_acitived == value)
                {
                    return;
                }

                if (value && _thumbnailarea_actived)
                {
                    _mainscrollviewer_acitived = false;
                    return;
                }
                _mainscrollviewer_acitived = value;
            }
            get => _mainscrollviewer_acitived;
        }
        /// <summary>
        /// サムネイルエリア(リスト部)がアクティブかどうかを格納。
        /// </summary>
        bool _thumbnailarea_actived = false;
        //same 管理
        bool ThumbnailArea_Actived
        {
            // Same exclusion rule as the scroll viewer flag, with the roles swapped.
            set
            {
                if (_thumbnailarea_actived == value)
                {
                    return;
                }

                if (value && _mainscrollviewer_acitived)
                {
                    _thumbnailarea_actived = false;
                    return;
                }
                _thumbnailarea_actived = value;
            }
            get => _thumbnailarea_actived;
        }

        /// <summary>
        /// Outline colours of a cut piece on EditCanvas: green while grabbed or nudged by keys, red
        /// once released or snapped.
        /// </summary>
        private SolidColorBrush SelectedCutPartsColor = new SolidColorBrush(Colors.LightGreen);
        private SolidColorBrush UnSelectedCutPartsColor = new SolidColorBrush(Colors.Red);
        /// <summary>
        /// EditState is the mode from NotifyModeChange, and the EditCanvas mouse handlers act only
        /// in RECT or LASSO. PreEditState records the last prepared or cancelled mode and is reset
        /// to NONE after layout, merge and cleanup.
        /// </summary>
        private EditType EditState { get; set; } = EditType.NONE;
        private EditType PreEditState { get; set; } = EditType.NONE;
        /// <summary>
        /// True from lasso press to lasso release; moves are only recorded while it is set.
        /// </summary>
        bool IsDrawing = false;

        /// <summary>
        /// Only the last entry is read back, by CutImage_Layout in LASSO mode; short strokes are
        /// taken out again in MouseUp_Lasso and the rest stay until CleanUpInfo.
        /// </summary>
        private List<Polyline> MyPolylines = new List<Polyline>(); // ひとまとまりの Polyline を連ねて保持する
        private Polyline MyPolyline;                               // ペンツールの線
        /// <summary>
        /// Held in EditCanvas coordinates; it sizes and places every grid and thumbnail that
        /// CutImage_Layout builds for the current cut.
        /// </summary>
        DoubleRect BoundingRect;                                   // マウス操作で選択した領域
        /// <summary>
        /// Running counter behind the CutImage_N names and CutImageTmp_N files; it only grows, and
        /// CleanUpInfo sets it back to 0.
        /// </summary>
        int ImageNumber = 0;
        int NowPageNumber = 0;
        /// <summary>
        /// Page whose temp PNGs are deleted on the next page change, after which it becomes the new
        /// page.
        /// </summary>
        int PrePageNumber = 0;
        /// <summary>
        /// Prev-side image that cutting and background building read from; it moves between the
        /// page, blank and cut-out edit files and the temp PNGs in OutputDirPath as an edit goes
        /// on.
        /// </summary>
        string PrevSubCutPath = "";
        /// <summary>
        /// Post-side image every diff in this class is made against; set on page change and, when a
        /// post blank exists, in ChangeOpacity.
        /// </summary>
        string NowPostPath = "";

        /// <summary>
        /// Working folder for all temp PNGs (prev-cut_N, prevMoved_N, prevUnmoved_N, N.png,
        /// Nbackup.png, CutImageTmp_N); it is created on demand before files are written.
        /// </summary>
        string OutputDirPath = Path.Combine(ConfigPath.ConfigDir, "CutImageFolder");

        /// <summary>
        /// Shown while a piece is grabbed or nudged; it is rebuilt by CreateBackGroundAsync from
        /// the set pieces other than the focused one.
        /// </summary>
        private BitmapSource MainImageForMoved;
        /// <summary>
        /// Shown when no piece is being dragged; it includes the focused piece stamped at its
        /// stored position.
        /// </summary>
        public BitmapSource MainImageForUnMoved;
        /// <summary>
        /// Image shown before the first cut of a session; a cancel with no pieces left puts it
        /// back, and ending the session clears it.
        /// </summary>
        private BitmapSource FirstDiffImage;

        /// <summary>
        /// FocusGridName names the EditCanvas grid that nudging, snapping and background building
        /// treat as focused; FocusListItem names the selected thumbnail; PreFocusItem remembers the
        /// grid visible before a new cut so a cancel can show it again. An empty string means none.
        /// </summary>
        string FocusGridName = "";
        string FocusListItem = "";
        string PreFocusItem = "";
        /// <summary>
        /// A value type, so entries in CutImageInfoList are changed by copying out, editing and
        /// writing back by index. Position is the piece's image top-left on EditCanvas (grid corner
        /// plus AdjustMargin), BasePosition is where it was cut, and IsSet means the grid sits on
        /// EditCanvas rather than being parked in StackCanvas.
        /// </summary>
        public struct CutImageInfo
        {
            public string Name;
            public Image Image;
            public Point Position;
            public Point BasePosition;
            public bool IsSet;
            public int BasePageNumber;
            public Layer layer;
        }
        /// <summary>
        /// Entries are matched to their EditCanvas or StackCanvas grid and their thumbnail by the
        /// shared Name.
        /// </summary>
        List<CutImageInfo> CutImageInfoList = new List<CutImageInfo>();

        /// <summary>
        /// AdjustMargin pads every cut grid on each side: a bounding box at Left 100 and Width 40
        /// gives a grid at 95 that is 50 wide, since AdjustPlusSize is 10.
        /// </summary>
        private static class Constants
        {
            public static int AdjustMargin = 5;
            public static int AdjustPlusSize = AdjustMargin * 2;
        }
        #endregion

        #region プロパティ
        /// <summary>
        /// Grab point inside the dragged grid, in the grid's own coordinates.
        /// </summary>
        Point PrePos { get; set; }
        /// <summary>
        /// True from a grab on a piece until its release handler runs.
        /// </summary>
        bool IsMoving { get; set; }
        /// <summary>
        /// ドラッグイベント取得モジュール
        /// </summary>
        IDragEvent DragEventReceiver { get; set; }
        /// <summary>
        /// ドラッグ中フラグ
        /// </summary>
        bool IsDrag { get; set; }
        /// <summary>
        /// Press point of a rectangle drag; it is the fixed corner for DrawDragRect and for the
        /// final Rect passed to the drag receiver.
        /// </summary>
        Point DragInitPos { get; set; }
        private IEventAggregator EventAggregator { get; }
        /// <summary>
        /// ロード中か
        /// </summary>
        bool LoadingImage;

        /// <summary>
        /// Debounce timer for arrow-key nudges; PressedKeyCursorMoveImage creates it and its own
        /// callback disposes it.
        /// </summary>
        private Timer MoveManagementTimer;

        /// <summary>
        /// ウィンドウが閉じているかどうかを保持するプロパティ
        /// </summary>
        private bool IsClosing { get; set; }

        /// <summary>
        /// Invoked with true when the cut-out session ends (no pieces left, or cleanup) and with
        /// false when a parked piece is put back.
        /// </summary>
        public Action<bool> CancelCutoutMode;
        #endregion

        /// <summary>
        /// init component & event assign & event subscribe
        /// </summary>
        public MainWindow(IEventAggregator eventAggregator) : base()
        {
            // Must run first so the named controls exist before the handlers below attach to them.
            InitializeComponent();

            this.EventAggregator = eventAggregator;

            //イベントハンドラ追加
            
            MainScrollViewer.MouseRightButtonUp += delegate { MethodEx.execute(this.PrinovexWindow_MouseRightButtonUp); };//右クリック
            MainScrollViewer.MouseLeftButtonUp += prinovexWindow_MouseLeftButtonUp;
            // The key handlers hang on MainScrollViewer, so they only see keys while focus is
            // inside it.
            MainScrollViewer.PreviewKeyUp += prinovexWindow_PreviewKeyUp;
            MainScrollViewer.PreviewKeyDown += prinovexWindow_PreviewKeyDown;
            MainScrollViewer.ScrollChanged += mainScrollViewer_ScrollChanged;
            MainScrollViewer.SizeChanged += mainScrollViewer_SizeChanged;//ディファレンス全体のサイズが変わったときのリアル比例スケール
            MainScrollViewer.MouseMove += mainScrollViewer_MouseMove;
            MainScrollViewer.PreviewMouseWheel += mainScrollViewer_PreviewMouseWheel;//マウスホイール値が変更した時にマウスを中心に拡大縮小
            MainScrollViewer.MouseLeftButtonUp += prinovexWindow_MouseLeftButtonUp;//メインスクロールビューで取得できないスクリーン上のどこか
            MainScrollViewer.PreviewMouseLeftButtonDown += mainScrollViewer_PreviewMouseLeftButtonDown;//left click main scroll viewer
            MainImage.MouseRightButtonDown += mainImage_MouseRightButtonDown;
            EditGrid.MouseRightButtonDown += EditGrid_MouseRightButtonDown;
            SourceImage.MouseRightButtonDown += Source_MouseRightButtonDown;

            //event subscribe
            EventAggregator.GetEvent<GoToLauncherEvent>().Subscribe(_ => Hide());
            // Going to the launcher or thumbnail dialog only hides the window, and
            // GoToMainWindowEvent shows the same instance again.
            EventAggregator.GetEvent<GoToMainWindowEvent>().Subscribe(() => { Show(); });
            EventAggregator.GetEvent<GoToThumbnailDialogEvent>().Subscribe(_ => { Hide(); });

            //Closingハンドラの追加
            Closing += OnClosing;
            // The DataContext is read only once loading is done; when it is not an IDragEvent the
            // receiver stays null and the rectangle handlers skip it.
            this.Loaded += (s, e) =>
            {
                DragEventReceiver = this.DataContext as IDragEvent;
            };

            // On each page change the prev source is taken in priority order: manual cut-out edit
            // file, then blank file, then page file; the post source is the blank file or else the
            // page file. Example: a page with only a prev blank file sets PrevSubCutPath to that
            // blank path.
            EventAggregator.GetEvent<NotifyPageChange>().Subscribe(index =>
            {
                NowPageNumber = index;

                PDFDiffData data = PDFManager.Instance.PDFDiffData;

                string prev_edit_path = data.Prev.getCutoutEditFullFilePath(index); //マニュアルカット画像のファイルパス
                string prev_blank_path = data.Prev.getBlankFullFilePath(index);     //差分エリアが設定されていないかつマニュアルカットされていない場合こちらのファイルパスが入ります
                string post_blank_path = data.Post.getBlankFullFilePath(index);     //差分エリアが設定されていない場合こちらのファイルパスが入ります

                if (File.Exists(prev_edit_path))
                {
                    PrevSubCutPath = prev_edit_path;
                }
                else if (File.Exists(prev_blank_path))
                {
                    PrevSubCutPath = prev_blank_path;
                }
                else
                {
                    PrevSubCutPath = data.Prev.getPageFullFilePath(index);
                }

                if (File.Exists(post_blank_path))
                {
                    NowPostPath = post_blank_path;
                }
                else
                {
                    NowPostPath = data.Post.getPageFullFilePath(index);
                }

                // Both cached images are reset to what MainImage shows now, so grabbing a piece
                // cannot bring back an image from the previous page.
                MainImageForMoved = MainImage.Source as BitmapSource;
                MainImageForUnMoved = MainImage.Source as BitmapSource;

                // Focus is cleared and the edit overlay hidden, but CutImageInfoList and the three
                // panels keep their content.
                FocusGridName = "";
                FocusListItem = "";
                PreFocusItem = "";
                EditCanvas.Cursor = Cursors.Arrow;
                EditGrid.Visibility = Visibility.Collapsed;
                // Deletes the non-grayscale temp PNGs of the page being left, then moves
                // PrePageNumber on; gprev-cut and gprevUnmoved files are not deleted here.
                DeleteFile(Path.Combine(OutputDirPath,string.Format("prev-cut_{0}.png",PrePageNumber)));
                DeleteFile(Path.Combine(OutputDirPath,string.Format("prevMoved_{0}.png",PrePageNumber)));
                DeleteFile(Path.Combine(OutputDirPath,string.Format("prevUnmoved_{0}.png",PrePageNumber)));
                PrePageNumber = NowPageNumber;
            });

            EventAggregator.GetEvent<NotifyModeChange>().Subscribe(sender =>
            {
                this.EditState = sender;
                // IMAGEARRAY, CUTOUT, NONE and other values fall to default and change nothing
                // beyond EditState.
                switch (EditState)
                {
                    // IMAGEARRAY, CUTOUTのときは一旦なにも行わない
                    default:
                        break;
                    case EditType.RECT:
                    case EditType.LASSO:
                        PreparationCutting();
                        break;
                    case EditType.CANCEL:
                        // The arrow cursor means no drawing mode is armed, so cancel only syncs
                        // the cancel button with whether EditCanvas holds anything.
                        if (EditCanvas.Cursor == Cursors.Arrow)
                        {
                            EditCancelButton.IsChecked = !CollectionEx.empty(EditCanvas.Children);
                            break;
                        }

                        // From here an armed RECT or LASSO mode is disarmed.
                        EditCanvas.Cursor = Cursors.Arrow;
                        PreEditState = EditType.CANCEL;

                        //キャンバスにImageが1つも存在しない
                        if (CollectionEx.empty(EditCanvas.Children))
                        {
                            // With nothing on the canvas the pre-cut image returns and the session
                            // ends through CancelCutoutMode(true).
                            EditGrid.Visibility = Visibility.Collapsed;
                            if (FirstDiffImage != null)
                            {
                                MainImage.Source = FirstDiffImage;
                            }

                            PDFDiffData data = PDFManager.Instance.PDFDiffData;
                            var _prev_file_path = data.Prev.getPageFullFilePath(NowPageNumber);//元画像に戻す

                            var _prev_path = data.Prev.getCutoutEditFullFilePath(NowPageNumber);

                            string _image_back_up_path = (Path.Combine(OutputDirPath, string.Format("{0}backup.png",NowPageNumber)));
                            // A cut-edited page with no cut-out edit file but with Nbackup.png has
                            // that backup copied over its page file; the backup is then deleted,
                            // the edited flag cleared and the resized page size reset.
                            if (data.PageInfoList[NowPageNumber].IsCutEdited)
                            {
                                if (!File.Exists(_prev_path) && File.Exists(_image_back_up_path))
                                {
                                    File.Copy(_image_back_up_path, _prev_file_path,true);
                                    DeleteFile(_image_back_up_path);
                                    data.PageInfoList[NowPageNumber].IsCutEdited = false;
                                    data.Prev.Pages[NowPageNumber].ResetResizedPageSize();
                                }
                            }

                            EditCancelButton.IsChecked = false;
                            CancelCutoutMode.Invoke(true);
                            FirstDiffImage = null;
                        }
                        else
                        {
                            // With pieces present the unmoved background returns and the grid
                            // hidden by PreparationCutting is shown again; if PreFocusItem names
                            // no grid the handler returns here and leaves the buttons as they
                            // were.
                            MainImage.Source = MainImageForUnMoved;
                            var grid = EditCanvas.Children.OfType<Grid>().FirstOrDefault(el => el.Name == PreFocusItem);
                            if (grid == null)
                            {
                                return;
                            }
                            grid.Visibility = Visibility.Visible;
                            // Thumbnail outlines go back to red, skipping the white fill
                            // rectangle.
                            foreach (var component in StackCutImagePanel.Children.OfType<Grid>())
                            {
                                foreach (var node in component.Children.OfType<Rectangle>())
                                {
                                    if (node.Name != "fillOnlyRect")
                                    {
                                        node.Stroke = new SolidColorBrush(Colors.Red);
                                    }
                                }
                            }
                            EditCancelButton.IsChecked = true;
                            EditMergeButton.IsEnabled = true;
                        }
                        break;
                    // カット完了
                    case EditType.COMPLETE:
                        // COMPLETE and CLOSED both go through MergeAllImage, which branches on the
                        // type it is given.
                        MergeAllImage(EditState);
                        break;
                    case EditType.CLOSED:
                        MergeAllImage(EditState);
                        break;
                    case EditType.PICKUP:
                        // Snaps the focused piece only when the snap toggle is on and pieces
                        // exist. With no focus the ring is turned off and a dialog asks for a
                        // target, and with no snap it is only turned off;
                        // ObjectAdsorptionProcessing turns it off itself.
                        EventAggregator.GetEvent<NotifyDisplayStateLoadingRingEvent>().Publish((true, "preparing_cut"));
                        if (AdsorpButton.IsChecked == true && !CollectionEx.empty(EditCanvas.Children))
                        {
                            if (string.IsNullOrEmpty(FocusGridName))
                            {
                                EventAggregator.GetEvent<NotifyDisplayStateLoadingRingEvent>().Publish((false, ""));
                                ConfirmPresenter.runConfirm((string)Application.Current.FindResource("select_target_image"), (string)Application.Current.FindResource("confirm"),ConfirmType.OKOnly, true);
                            }
                            else
                            {
                                var grid = EditCanvas.Children.OfType<Grid>().FirstOrDefault(e => e.Name == FocusGridName);
                                ObjectAdsorptionProcessing(grid);
                            }
                        }
                        else
                        {
                            EventAggregator.GetEvent<NotifyDisplayStateLoadingRingEvent>().Publish((false, ""));
                        }
                        break;
                }
            });
        }
        /// <summary>
        /// Queued on the dispatcher so the mode handler returns at once. It hides every cut grid,
        /// remembers the last visible one in PreFocusItem, marks the thumbnails of set pieces
        /// green, dims the background through ChangeOpacity, shows EditGrid and arms the cursor: a
        /// cross for RECT, an up arrow for LASSO.
        /// </summary>
        private void PreparationCutting()
        {
            this.Dispatcher.BeginInvoke(new Action(async () => {
                EventAggregator.GetEvent<NotifyDisplayStateLoadingRingEvent>().Publish((true, "preparing_cut"));
                // Read before the await so the cursor and PreEditState follow the mode that
                // started this preparation.
                bool is_rect = EditState == EditType.RECT;

                EditCancelButton.IsChecked = false;//モード切り替えしたから
                EditMergeButton.IsEnabled = false;//切り取り始めたから
                // Taken only once per session, so repeated cuts keep the image from before the
                // first one.
                if (FirstDiffImage == null)
                {
                    FirstDiffImage = MainImage.Source as BitmapSource;
                }

                //切り取り用意
                foreach (var node in EditCanvas.Children.OfType<Grid>())
                {
                    if (node.Visibility == Visibility.Visible)
                    {
                       PreFocusItem = node.Name;
                    }
                    node.Visibility = Visibility.Hidden;
                }

                Trace.WriteLine($"CutImageInfoList_Count: {CutImageInfoList.Count}");

                //切り取り画像一覧の赤い枠を緑に
                foreach (var component in StackCutImagePanel.Children.OfType<Grid>())
                {
                    // CheckedかUncheckedを判定
                    var _info = new CutImageInfo();
                    // Looks the thumbnail up by name; with no match the default struct has IsSet
                    // false, so the outline is left unchanged.
                    foreach (var rect_node in CutImageInfoList)
                    {
                        Trace.WriteLine("TargetName: " + rect_node.Name + ", GridName: " + component.Name);
                        if (rect_node.Name == component.Name)
                        {
                            _info = rect_node;
                        }
                    }
                    foreach (var node in component.Children.OfType<Rectangle>())
                    {
                        if (node.Name != "fillOnlyRect" && _info.IsSet)//CheckedのみStroke更新
                        {
                            node.Stroke = new SolidColorBrush(Colors.Green);
                        }
                    }
                }

                //背景を薄く
                MainImage.Source = await ChangeOpacity();

                //矩形切り取りnot線切り取り
                EditGrid.Visibility = Visibility.Visible;
                if (is_rect)
                {
                    EditCanvas.Cursor = Cursors.Cross;
                    PreEditState = EditType.RECT;
                }
                else
                {
                    EditCanvas.Cursor = Cursors.UpArrow;
                    PreEditState = EditType.LASSO;
                }

                EventAggregator.GetEvent<NotifyDisplayStateLoadingRingEvent>().Publish((false, ""));
            }));
        }

        /// <summary>
        /// ウィンドウのクローズ
        /// </summary>
        public void Close()
        {
            // The lock and IsClosing make base.Close run at most once. OnClosing is unhooked first
            // because it cancels every close, so without that this call would never close the
            // window; any exception is swallowed.
            lock(ClosingLockObj)
            {
                try
                {
                    //クローズしていたら何もしない
                    if (this.IsClosing)
                    {
                        return;
                    }
                    //閉鎖判定フラグON
                    this.IsClosing = true;

                    //閉鎖ハンドラを除去する
                    this.Closing -= OnClosing;

                    //ウィンドウ閉じる
                    base.Close();
                }
                catch (Exception)
                {
                    //一連の動作に失敗したら何もしない
                    return;
                }
            }
        }

        /// <summary>
        /// ウィンドウが閉じる時の機能
        /// </summary>
        /// <remarks>
        /// 終わるかどうかの確認ダイアログ
        /// </remarks>
        public void OnClosing(object sender, CancelEventArgs e)
        {
            //閉鎖前ハンドラを呼出してから閉鎖
            this.EventAggregator.GetEvent<CheckAppTerminateEvent>().Publish();
            // Every close request that does not come through Close() is cancelled, and handling is
            // left to CheckAppTerminateEvent subscribers.
            e.Cancel = true;
        }

        private void prinovexWindow_MouseLeftButtonUp(object sender, MouseButtonEventArgs args)
        {
            MethodEx.execute(PrinovexWindow_MouseLeftButtonUp);
        }

        private void prinovexWindow_PreviewKeyUp(object sender, KeyEventArgs args)
        {
            // Key-up is handled whether or not the scroll viewer is active, so releasing Ctrl
            // always clears _is_ctr.
            if (args.Key == Key.LeftShift || args.Key == Key.RightShift)
            {
                MethodEx.execute(PrinovexWindow_ReleasedKeyShift);
            }
            if (args.Key == Key.LeftCtrl || args.Key == Key.RightCtrl)
            {
                MethodEx.execute(PrinovexWindow_PreviewKeyUp);
                _is_ctr = false;
            }
            if (args.Key == Key.D1 || args.Key == Key.D2)
            {
                MethodEx.execute(PrinovexWindow_ReleasedKeyD1D2);
            }
        }

        //メインスクロールビューかリストにマウスネイルがあるときのキーボードの動きを管理
        private void prinovexWindow_PreviewKeyDown(object sender, KeyEventArgs args)
        {
            // Keys are only intercepted while the scroll viewer is active. Handled is set first so
            // arrow keys do not scroll the viewer, and the arrow branches return with it still
            // set; Delete, Back, Shift and Ctrl fall through and are un-handled at the end.
            if (MainScrollViewer_Actived)
            {
                // デフォルトの動作を無効化
                args.Handled = true;
                //Ctr->0にしたい
                if (args.Key == Key.LeftCtrl || args.Key == Key.RightCtrl)
                {
                    MethodEx.execute(PrinovexWindow_PreviewKeyDown);
                    _is_ctr = true;
                }
                //↑↓←→　ページ切り替え　boolで拡大に拡大
                if (args.Key == Key.Up)
                {
                    // Example: Ctrl pressed, then Up: _is_ctr is true, so the up callback receives
                    // true.
                    MethodEx.execute(PrinovexWindow_PressedKeyUpCursor, _is_ctr);
                    return;
                }
                else if(args.Key == Key.Down)
                {
                    MethodEx.execute(PrinovexWindow_PressedKeyDownCursor, _is_ctr);
                    return;
                }else if(args.Key == Key.Left)
                {
                    MethodEx.execute(PrinovexWindow_PressedKeyLeftCursor, _is_ctr);
                    return;
                }else if(args.Key == Key.Right)
                {
                    MethodEx.execute(PrinovexWindow_PressedKeyRightCursor, _is_ctr);
                    return;
                }else if(args.Key == Key.Delete||args.Key == Key.Back)
                {
                    MethodEx.execute(PrinovexWindow_PressedKeyDelete);
                }
                else if (args.Key == Key.LeftShift || args.Key == Key.RightShift)
                {
                    MethodEx.execute(PrinovexWindow_PressedKeyShift);
                }
                args.Handled = false;
            }
        }

        /// <summary>
        /// The four focus handlers feed the exclusive active flags; only the scroll viewer flag
        /// gates key handling.
        /// </summary>
        private void MainScrollViewer_GotFocus(object sender, RoutedEventArgs e)
        {
            MainScrollViewer_Actived = true;
        }

        private void MainScrollViewer_LostFocus(object sender, RoutedEventArgs e)
        {
            MainScrollViewer_Actived = false;

        }

        private void ThubnailArea_GotFocus(object sender, RoutedEventArgs e)
        {
            ThumbnailArea_Actived = true;

        }

        private void ThubnailArea_LostFocus(object sender, RoutedEventArgs e)
        {
            ThumbnailArea_Actived = false;

        }

        /// <summary>
        /// Both positions come from the same event, so the receiver gets one pointer in two
        /// coordinate spaces.
        /// </summary>
        private void mainScrollViewer_MouseMove(object sender, MouseEventArgs args)
        {
            var mainScrollViewerPos = args.GetPosition(this.MainScrollViewer);
            var mainImagePoint = args.GetPosition(this.MainImage);

            MethodEx.execute(MainScrollViewer_MouseMove, mainScrollViewerPos, mainImagePoint);
        }

        //EditGridが表示されていない時メインスクロールビュー上でのマウス左クリック
        private void mainScrollViewer_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs args)
        {
            Point pos = args.GetPosition(this.MainScrollViewer);

            // While the edit overlay is visible, left clicks belong to EditCanvas and are not
            // forwarded.
            if (EditGrid.Visibility != Visibility.Visible)
            {
                MethodEx.execute(MainScrollViewer_PreviewMouseLeftButtonDown, pos);
            }
        }

        /// <summary>
        /// Only extent changes, such as a zoom, get past this check.
        /// </summary>
        private void mainScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs args)
        {
            // 拡大によるスクロール以外は無視
            if (0 == args.ExtentHeightChange && 0 == args.ExtentWidthChange)
            {
                return;
            }

            //スケールでエディターをたてよこます
            var width = args.ExtentWidth / MainImage.ActualWidth;
            // Ratios are extent over rendered image size: an extent 2000 wide over an image 800
            // wide gives 2.5.
            var height = args.ExtentHeight / MainImage.ActualHeight;

            // Forwarded only while EditGrid is collapsed.
            if (this.EditGrid.Visibility == Visibility.Collapsed)
            {
                MethodEx.execute(MainScrollViewer_ScrollChanged, width, height);
            }
        }
        /// <summary>
        /// Size changes are passed on only while the edit overlay is not visible.
        /// </summary>
        private void mainScrollViewer_SizeChanged(object sender, SizeChangedEventArgs args)
        {
            //先に Extent が変更される→DiffrenceEditor_ExtentChanged→ViewportよりExtentを調整
            if (this.EditGrid.Visibility != Visibility.Visible)
            {
                MethodEx.execute(MainScrollViewer_SizeChanged, args.NewSize);
            }
        }
        //配下ViewModelに渡
        private void mainScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs args)
        {
            // Wheel zoom is forwarded only with the overlay hidden; with Ctrl held the event is
            // also marked handled so the scroll viewer does not scroll as well.
            Point pos = Mouse.GetPosition(this.MainImage);
            if (this.EditGrid.Visibility != Visibility.Visible)
            {
                MethodEx.execute(MainScrollViewer_PreviewMouseWheel, args.Delta, pos);
            }
            System.Console.WriteLine("Wheel");
            if (_is_ctr) {
                System.Console.WriteLine("Ctrl Wheel");
                args.Handled = true;
            }
        }
        private void stampComboBox_SelectionChanged(object sender, SelectionChangedEventArgs args)
        {
        }

        private void mainImage_MouseRightButtonDown(object sender, MouseEventArgs args)
        {
            Point pos = args.GetPosition(this.MainImage);

            //矩形枠　中の対象矩形　右クリック
            MethodEx.execute(MainImage_MouseRightButtonDown, pos);

        }

        /// <summary>
        /// Uses the same callback as the MainImage right click, but the point is relative to
        /// EditGrid.
        /// </summary>
        private void EditGrid_MouseRightButtonDown(object sender, MouseEventArgs args)
        {
            Point pos = args.GetPosition(this.EditGrid);
            MethodEx.execute(MainImage_MouseRightButtonDown, pos);
        }

        private void Source_MouseRightButtonDown(object sender, MouseEventArgs args)
        {
            Point pos = args.GetPosition(this.SourceImage);
            MethodEx.execute(MainImage_MouseRightButtonDown, pos);
        }

        #region EditCanvasイベント
        /// <summary>
        /// マウスカーソル押下
        /// </summary>
        /// <param name="sender">イベント呼出し元</param>
        /// <param name="e">イベント情報</param>
        private void OnMouseDown_EditCanvas(object sender, MouseButtonEventArgs e)
        {
            // Canvas input is routed to the rectangle or lasso tool by EditState; other modes
            // ignore it.
            if (EditState == EditType.RECT)
            {
                MouseDown_Rect(e);
            }
            else if (EditState == EditType.LASSO)
            {
                MouseDown_Lasso(e);
            }
        }

        /// <summary>
        /// マウスポインタ位置更新
        /// </summary>
        /// <param name="sender">イベント呼出し元</param>
        /// <param name="e">イベント情報</param>
        private void OnMouseMove_EditCanvas(object sender, MouseEventArgs e)
        {
            if (this.EditState == EditType.RECT)
            {
                MouseMove_Rect(e);
            }
            else if (this.EditState == EditType.LASSO)
            {
                MouseMove_Lasso(e);
            }
        }

        /// <summary>
        /// マウスカーソル解放
        /// </summary>
        /// <param name="sender">イベント呼出し元</param>
        /// <param name="e">イベント情報</param>
        private void OnMouseUp_EditCanvas(object sender, MouseButtonEventArgs e)
        {
            if (this.EditState == EditType.RECT)
            {
                MouseUp_Rect(e);
            }
            else if (this.EditState == EditType.LASSO)
            {
                MouseUp_Lasso();
            }
        }

        /// <summary>
        /// Rect描画　プレス時
        /// </summary>
        /// <param name="e">マウスボタン時変化情報</param>
        private void MouseDown_Rect(MouseButtonEventArgs e)
        {
            Point pos = e.GetPosition(this.EditCanvas);
            // Capturing the mouse keeps move and release events coming when the pointer leaves
            // EditCanvas.
            this.EditCanvas.CaptureMouse();
            this.IsDrag = true;
            this.DragInitPos = pos;
            // A new press starts with no area, so a release without a move is a plain click.
            this.BoundingRect = new DoubleRect() { Left = pos.X, Top = pos.Y };
            // Any earlier selection held by the drag receiver is cleared before the new one
            // starts.
            if (DragEventReceiver != null)
                DragEventReceiver.OnDragClear();
            FocusGridName = "";
        }

        /// <summary>
        /// Rect描画　ムーブ時
        /// </summary>
        /// <param name="e">マウスボタン時変化情報</param>
        private void MouseMove_Rect(MouseEventArgs e)
        {
            // Moves count only between a press on the canvas and its release.
            if (!this.IsDrag)
            {
                return;
            }

            Point pos = e.GetPosition(this.EditCanvas);
            DrawDragRect(pos);
        }

        /// <summary>
        /// Rect描画リーリース時
        /// </summary>
        /// <param name="e">マウスボタン時変化情報</param>
        private void MouseUp_Rect(MouseButtonEventArgs e)
        {
            // Without a drag in progress the release only resets the cursor and checks the cancel
            // button.
            if (!this.IsDrag)
            {
                this.IsDrag = false;
                // カレントデフォルトカーソルを変更
                this.EditCanvas.Cursor = Cursors.Arrow;
                EditCancelButton.IsChecked = true;
                return;
            }

            //　ここから通常　非同期処理
            this.Dispatcher.BeginInvoke(new Action(async () =>
            {
                // This runs after the lines that follow BeginInvoke, so IsDrag is already false
                // and the cursor already the arrow; the event args are read from here, after the
                // release has finished.
                EventAggregator.GetEvent<NotifyDisplayStateLoadingRingEvent>().Publish((true, "progress_cut"));
                Point pos = e.GetPosition(this.EditCanvas);
                // The release point is clamped into EditGrid: in a 600×800 grid a release at (-20,
                // 900) becomes (0, 799).
                var existPos = ExistsOutsideRangeEditGrid(pos);

                //切り取るためのImageもマウスを離してる間も重なって欲しいから
                PDFManager.Instance.PDFDiffData.CreateBackUpDiffImage(NowPageNumber, PDFManager.Instance.PDFDiffData.getImagePath(NowPageNumber,true));

                // マウスキャプチャを解除
                EditCanvas.ReleaseMouseCapture();

                // The Rect spans the press point and the clamped release point, whichever order
                // they are in.
                var rect = new System.Windows.Rect(this.DragInitPos, existPos);
                //選択した範囲を座標で背景に流し込む
                if (this.DragEventReceiver != null)
                {
                    this.DragEventReceiver.OnDragSelectedRect(rect);
                }

                //矩形範囲を先に踏襲していた中から絞る
                var polilines = new PointCollection[] {
            this.BoundingRect.ToPointCollection(this.EditCanvas, this.MainImage) };

                //Rect作成用の矩形を先に踏襲していた中から探して削除する
                Rectangle _drag_rect = this.EditCanvas.Children.OfType<Rectangle>().FirstOrDefault(el => el.Name == "tmp");
                // Removes the green rubber band drawn by DrawDragRect before cutting.
                this.EditCanvas.Children.Remove(_drag_rect);//Rect用の矩形オブジェクトの消滅

                //普通にクリックしただけだったら無意味なので何もせず終了
                if (BoundingRect.Height < 15d && BoundingRect.Width < 15d)
                {
                    // Only a box under 15 in both directions counts as a click, so a 10×200 box is
                    // still cut. Publishing CANCEL re-enters the mode handler on this same thread.
                    EventAggregator.GetEvent<NotifyModeChange>().Publish(EditType.CANCEL);

                    // ドラッグ中フラグを解除
                    this.IsDrag = false;
                }
                else
                {
                    //上部で絞った座標を利用して　CutしたImageを切り取って２値化します
                    Layer[] layers = await ImageCuttingAsync(polilines);//ImageCuttingAsyncメソッドの切り取りが完了してから処理するので、前の順番の処理の状態や完成してるかが影響を与える

                    // CutImage_Layout handles both a null (failed) and an empty layer array
                    // itself.
                    await CutImage_Layout(layers);
                    EventAggregator.GetEvent<NotifyCutoutFinishEvent>().Publish();
                }
                EventAggregator.GetEvent<NotifyDisplayStateLoadingRingEvent>().Publish((false, ""));
            }));


            // Runs before the queued cut above starts.
            this.IsDrag = false;

            // カレントデフォルトカーソルを変更
            this.EditCanvas.Cursor = Cursors.Arrow;

            EditCancelButton.IsChecked = true;
        }
        /// <summary>
        /// Rebuilds the rubber band on every move, normalised so width and height are positive.
        /// Example: press (200,150) and pointer (120,300) give left 120, top 150, size 80×150, and
        /// BoundingRect takes the same values.
        /// </summary>
        private void DrawDragRect(Point pos)
        {
            var existPos = ExistsOutsideRangeEditGrid(pos);
            var rect = new Rectangle()
            {
                Width = Math.Abs(DragInitPos.X - existPos.X),
                Height = Math.Abs(DragInitPos.Y - existPos.Y),
                Fill = new SolidColorBrush(Colors.Transparent),
                Stroke = new SolidColorBrush(Colors.LightGreen),//矩形描ける　線描画時も
                StrokeThickness = 2,
                Name = "tmp"
            };
            var left = Math.Min(this.DragInitPos.X, existPos.X);
            var top = Math.Min(this.DragInitPos.Y, existPos.Y);
            //現在位置を設定する
            Canvas.SetLeft(rect, left);
            Canvas.SetTop(rect, top);

            this.BoundingRect = new DoubleRect()
            {
                Left = left,
                Top = top,
                Width = rect.Width,
                Height = rect.Height
            };

            //配下に同じ名前のオブジェクトがないか探します
            Rectangle preRect = this.EditCanvas.Children.OfType<Rectangle>().FirstOrDefault(e => e.Name == "tmp");

            //前のツール使用時の名残削除、NEW作成を表示
            this.EditCanvas.Children.Remove(preRect);
            // The old tmp rectangle is removed first, so the canvas only ever holds one band.
            this.EditCanvas.Children.Add(rect);
        }
        /// <summary>
        /// Clamps a point into [0, ActualWidth-1] × [0, ActualHeight-1] of EditGrid; Point is a
        /// struct, so the caller's copy is not changed.
        /// </summary>
        private Point ExistsOutsideRangeEditGrid(Point pos)
        {
            //EditGrid以外はみださない
            if (pos.X >= EditGrid.ActualWidth)
            {
                pos.X = EditGrid.ActualWidth - 1;
            }

            if (pos.Y >= EditGrid.ActualHeight)
            {
                pos.Y = EditGrid.ActualHeight - 1;
            }

            if (pos.X < 0)
            {
                pos.X = 0;
            }

            if (pos.Y < 0)
            {
                pos.Y = 0;
            }
            if (pos.X > EditGrid.ActualWidth - 1)
            {
                pos.X = EditGrid.ActualWidth - 1;
            }

            if (pos.Y > EditGrid.ActualHeight - 1)
            {
                pos.Y = EditGrid.ActualHeight - 1;
            }
            return pos;
        }

        /// <summary>
        /// Lasso描画　プレス時
        /// </summary>
        /// <param name="e">マウスボタン時変化情報</param>
        private void MouseDown_Lasso(MouseButtonEventArgs e)
        {
            // Each stroke gets a new polyline added both to MyPolylines and to the canvas;
            // MouseMove_Lasso appends its points.
            IsDrawing = true;
            this.EditCanvas.CaptureMouse();

            MyPolyline = new Polyline();
            MyPolyline.Stroke = Brushes.LightGreen;
            MyPolyline.StrokeThickness = 2;
            MyPolyline.StrokeLineJoin = PenLineJoin.Round;
            MyPolylines.Add(MyPolyline);
            this.EditCanvas.Children.Add(MyPolyline);
            FocusGridName = "";
        }

        /// <summary>
        /// Lasso描画　ムーブ時
        /// </summary>
        /// <param name="e">マウスボタン時変化情報</param>
        private void MouseMove_Lasso(MouseEventArgs e)
        {
            // Points are added only while the left button is held, and each one is clamped into
            // EditGrid.
            if (e.LeftButton == MouseButtonState.Pressed && IsDrawing)
            {
                Point pos = e.GetPosition(this.EditCanvas);
                var existPos = ExistsOutsideRangeEditGrid(pos);
                MyPolyline.Points.Add(existPos);
            }
        }

        /// <summary>
        /// Lasso描画　リリース時
        /// </summary>
        private void MouseUp_Lasso()
        {
            if (!IsDrawing) return;

            // Called before the stroke length is checked, so it also runs for a stroke that is
            // thrown away.
            PDFManager.Instance.PDFDiffData.CreateBackUpDiffImage(NowPageNumber, PDFManager.Instance.PDFDiffData.getImagePath(NowPageNumber,true));

            IsDrawing = false;
            EditCanvas.ReleaseMouseCapture();

            // Strokes of fewer than 10 points are removed and treated as a cancel.
            if (MyPolyline.Points.Count < 10)
            {
                MyPolylines.Remove(MyPolyline);
                this.EditCanvas.Children.Remove(MyPolyline);
                EventAggregator.GetEvent<NotifyModeChange>().Publish(EditType.CANCEL);
                return;
            }

            this.Dispatcher.BeginInvoke(new Action(async () => {
                EventAggregator.GetEvent<NotifyDisplayStateLoadingRingEvent>().Publish((true, "progress_cut"));
                //polylineが囲っている範囲の座標を切り出し
                BoundingRect = ExPolyline.boundingRect(MyPolyline);

                // The bounding rect is taken in EditCanvas space for laying out the grid, while
                // the cut polygon is translated into MainImage coordinates for the engine.
                var polilines = new PointCollection[] {
                    ExPolyline.toPointCollection(MyPolyline, this.EditCanvas, this.MainImage) };

                // The first point is appended after the cut polygon has been taken, closing the
                // outline that CutImage_Layout later copies from MyPolylines.
                MyPolyline.Points.Add(MyPolyline.Points[0]);

                // The drawn stroke leaves the canvas; CutImage_Layout draws a red copy inside the
                // new grid.
                this.EditCanvas.Children.Remove(MyPolyline);

                // 周囲と切り離された切り抜きたい部分だけ切り出し可能にする
                Layer[] layers = await ImageCuttingAsync(polilines);
                await CutImage_Layout(layers);
                EventAggregator.GetEvent<NotifyCutoutFinishEvent>().Publish();
                EventAggregator.GetEvent<NotifyDisplayStateLoadingRingEvent>().Publish((false, ""));
            }));

            // カレントデフォルトカーソルを変更
            this.EditCanvas.Cursor = Cursors.Arrow;

            EditCancelButton.IsChecked = true;
        }
        #endregion

        #region 画像掃除コードEditorGridイベント
        /// <summary>
        /// Grabbing a piece focuses it, turns its outline green, shows its half-transparent image
        /// and switches the background to MainImageForMoved.
        /// </summary>
        private void OnMouseDown_MoveImage(object sender, MouseButtonEventArgs e)
        {
            Grid _grid = sender as Grid;
            FocusGridName = _grid.Name;
            foreach (var child in _grid.Children.OfType<Rectangle>())
            {
                //オブジェクト囲うツタがくい時
                child.Stroke = SelectedCutPartsColor;
            }
            foreach (var child in _grid.Children.OfType<Polyline>())
            {
                child.Stroke = SelectedCutPartsColor;
            }
            foreach (var child in _grid.Children.OfType<Image>())
            {
                //オブジェクト表示
                child.Visibility = Visibility.Visible;
            }

            //背景の画像も掃除した後の画像に変わる
            MainImage.Source = MainImageForMoved;


            _grid.CaptureMouse();
            PrePos = e.GetPosition(_grid);
            IsMoving = true;
        }
        /// <summary>
        /// Shifts the grid by the pointer's offset from the grab point. The offset is measured
        /// inside the grid, which moves with it, so PrePos stays valid: grab at (10,10), pointer at
        /// (14,7) in grid coordinates moves the grid by (+4,-3).
        /// </summary>
        private void OnMouseMove_MoveImage(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed
                && IsMoving)
            {
                var _grid = sender as Grid;
                var x = e.GetPosition(_grid).X - PrePos.X;
                var y = e.GetPosition(_grid).Y - PrePos.Y;

                var left = Canvas.GetLeft(_grid);
                var top = Canvas.GetTop(_grid);
                Canvas.SetLeft(_grid, left + x);
                Canvas.SetTop(_grid, top + y);
            }
        }
        /// <summary>
        /// The outline turns red and the image is hidden at once, below; the queued block then
        /// stores the new position, rebuilds the background (snapping when the toggle is on) and
        /// moves the grid to the point the engine returns.
        /// </summary>
        private void OnMouseUp_MoveImage(object sender, MouseButtonEventArgs e)
        {
            Grid grid = sender as Grid;

            if (IsMoving)
            {

                this.Dispatcher.BeginInvoke(new Action(async () =>
                {
                    EventAggregator.GetEvent<NotifyDisplayStateLoadingRingEvent>().Publish((true, "auto_matching"));
                    IsMoving = false;
                    grid.ReleaseMouseCapture();

                    // The stored position is the image top-left: grid corner plus AdjustMargin.
                    Point point = new Point()
                    {
                        X = Canvas.GetLeft(grid) + Constants.AdjustMargin,
                        Y = Canvas.GetTop(grid) + Constants.AdjustMargin
                    };
                    UpdateCutImageInfo_Position(grid.Name, point);

                    bool fit_flag = false;
                    if (AdsorpButton.IsChecked == true)
                    {
                        fit_flag = true;
                    }
                    //背景は最初静止画
                    var image_mats = await CreateBackGroundAsync(fit_flag, false);
                    // Item3[0] is taken as the piece's image top-left; with an empty
                    // CutImageInfoList it is (0,0).
                    var point2 = new Point() { X = image_mats.Item3[0].X, Y = image_mats.Item3[0].Y };

                    Canvas.SetLeft(grid, point2.X - Constants.AdjustMargin);
                    Canvas.SetTop(grid, point2.Y - Constants.AdjustMargin);

                    UpdateCutImageInfo_Position(grid.Name, point2);

                    MainImageForUnMoved = image_mats.Item2;
                    MainImage.Source = MainImageForUnMoved;
                    EventAggregator.GetEvent<NotifyDisplayStateLoadingRingEvent>().Publish((false, ""));
                }));
            }

            foreach (var child in grid.Children.OfType<Rectangle>())
            {
                child.Stroke = UnSelectedCutPartsColor;
            }
            foreach (var child in grid.Children.OfType<Polyline>())
            {
                child.Stroke = UnSelectedCutPartsColor;
            }
            foreach (var child in grid.Children.OfType<Image>())
            {
                child.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Nudges the focused piece by (x, y) px and shows it as being dragged. The snap runs when
        /// the debounce timer fires. With no focused piece nothing is moved and no snap is set.
        /// </summary>
        public void PressedKeyCursorMoveImage(int x, int y)
        {
            // Only the first nudge of a burst creates a timer; later nudges, while LoadingImage is
            // true, only restart it with Change(1000, 0), so snapping runs once about a second
            // after the last key. Example: three presses 300 ms apart move the piece three times
            // and snap once.
            try
            {
                var grid = EditCanvas.Children.OfType<Grid>().FirstOrDefault(e => e.Name == FocusGridName);
                if (grid == null) return;
                //ロード画像中は変えない
                if (LoadingImage == false)
                {
                    MoveManagementTimer = new System.Threading.Timer((state) =>
                    {
                        // Runs on a thread-pool thread; it disposes the timer and leaves the UI
                        // work to ObjectAdsorptionProcessing, which marshals to the dispatcher.
                        MoveManagementTimer.Dispose();
                        EventAggregator.GetEvent<NotifyDisplayStateLoadingRingEvent>().Publish((true, "auto_matching"));
                        ObjectAdsorptionProcessing(grid);
                        LoadingImage = false;//処理落違う画面切り替わり問題解消
                    });
                }
                MoveManagementTimer.Change(1000, 0);
                //PageUpDownでロード画像
                LoadingImage = true;
                foreach (var child in grid.Children.OfType<Rectangle>())
                {
                    //オブジェクト囲うツタがくい時
                    child.Stroke = SelectedCutPartsColor;
                }
                foreach (var child in grid.Children.OfType<Polyline>())
                {
                    child.Stroke = SelectedCutPartsColor;
                }
                foreach (var child in grid.Children.OfType<Image>())
                {
                    //オブジェクト表示
                    child.Visibility = Visibility.Visible;
                }

                //背景の画像も掃除した後の画像に変わる
                MainImage.Source = MainImageForMoved;

                // The grid corner moves by (x, y) and the stored position is that corner plus
                // AdjustMargin, as in the drag handler.
                var _pos = new Point()
                {
                    X = Canvas.GetLeft(grid) + x,
                    Y = Canvas.GetTop(grid) + y
                };
                Canvas.SetLeft(grid, _pos.X);
                Canvas.SetTop(grid, _pos.Y);
                UpdateCutImageInfo_Position(grid.Name, new Point(_pos.X + Constants.AdjustMargin, _pos.Y + Constants.AdjustMargin));
            }
            catch (Exception e)
            {
                // Exceptions are logged and not rethrown, so a failed nudge leaves the piece where
                // it was last set.
                Trace.WriteLine("PressedKeyCursorMoveImage_Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Dispatcher.Invoke with an async lambda returns once the lambda reaches its first await,
        /// so the rebuild finishes later and exceptions raised after that point do not reach this
        /// catch.
        /// </summary>
        private void ObjectAdsorptionProcessing(Grid grid)
        {
            try
            {
                Dispatcher.Invoke(new Action(async () =>
                {
                    //背景は最初静止画
                    var image_mats = await CreateBackGroundAsync((bool)AdsorpButton.IsChecked, false);
                    // The engine point minus the margin gives the grid corner for the snapped
                    // piece.
                    var point2 = new Point() { X = image_mats.Item3[0].X - Constants.AdjustMargin, Y = image_mats.Item3[0].Y - Constants.AdjustMargin };

                    Canvas.SetLeft(grid, point2.X);
                    Canvas.SetTop(grid, point2.Y);

                    // The stored position is the image's top-left (the grid corner plus the margin),
                    // as the drag and the key nudge store it.
                    UpdateCutImageInfo_Position(grid.Name, new Point(point2.X + Constants.AdjustMargin, point2.Y + Constants.AdjustMargin));

                    // After snapping the piece is shown as released: red outline, image hidden,
                    // unmoved background.
                    foreach (var child in grid.Children.OfType<Rectangle>())
                    {
                        //オブジェクト囲うツタがくい時
                        child.Stroke = UnSelectedCutPartsColor;
                    }
                    foreach (var child in grid.Children.OfType<Polyline>())
                    {
                        child.Stroke = UnSelectedCutPartsColor;
                    }
                    foreach (var child in grid.Children.OfType<Image>())
                    {
                        //オブジェクト表示
                        child.Visibility = Visibility.Hidden;
                    }

                    //背景の画像も掃除した後の画像に変わる
                    MainImageForUnMoved = image_mats.Item2;
                    MainImage.Source = MainImageForUnMoved;
                    EventAggregator.GetEvent<NotifyDisplayStateLoadingRingEvent>().Publish((false, ""));
                }));
            }
            catch (Exception e)
            {
                Trace.WriteLine("ObjectAdsorptionProcessing_Exception: " + e.Message);
            }
        }
        #endregion

        #region CutImageListイベント
        /// <summary>
        /// Clicking the thumbnail of a parked piece (IsSet false) does nothing. Clicking the
        /// selected thumbnail again deselects it and hides its grid; clicking another selects it,
        /// shows only its grid and rebuilds MainImageForMoved.
        /// </summary>
        private void OnMouseDown_CutImageList(object sender, MouseButtonEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(async () =>
            {
                Grid grid = sender as Grid;
                foreach (var check in CutImageInfoList)
                {
                    if (check.Name == grid.Name && check.IsSet == false)
                    {
                        return;
                    }
                }
                UnselectAllCutImage();
                if (FocusListItem == grid.Name)
                {
                    EditCancelButton.IsChecked = false;
                    FocusListItem = "";
                    FocusGridName = "";
                    EditCanvas.Children.OfType<Grid>().FirstOrDefault(el => el.Name == grid.Name).Visibility = Visibility.Hidden;//overlapしている

                }
                else
                {
                    EditCancelButton.IsChecked = true;

                    foreach (var child in grid.Children.OfType<Canvas>())
                    {
                        child.Background = new SolidColorBrush(Colors.White);
                    }
                    foreach (var child in grid.Children.OfType<Rectangle>())
                    {
                        if (child.Name != "fillOnlyRect")
                        {
                            child.Stroke = new SolidColorBrush(Colors.Red);
                        }
                    }
                    FocusListItem = grid.Name;
                    FocusGridName = FocusListItem;

                    //一つでも編集オブジェクトが表示されていたら消す
                    foreach (var child_grid in EditCanvas.Children.OfType<Grid>())
                    {
                        child_grid.Visibility = Visibility.Hidden;
                    }
                    EditCanvas.Children.OfType<Grid>().FirstOrDefault(el => el.Name == grid.Name).Visibility = Visibility.Visible;//overlapしている

                    // With move_only_need true only the moved image is used here; the unmoved one
                    // shown on screen is left alone.
                    var image_info = await CreateBackGroundAsync((bool)AdsorpButton.IsChecked, true);
                    MainImageForMoved = image_info.Item1;
                }
            }));
        }
        /// <summary>
        /// Hovering whitens the overlay of a set piece's thumbnail; parked thumbnails keep their
        /// black overlay.
        /// </summary>
        private void OnMouseOver_CutImageList(object sender, MouseEventArgs e)
        {
            Grid grid = sender as Grid;
            foreach (var check in CutImageInfoList)
            {
                if (check.Name == grid.Name && check.IsSet == false)
                {
                    return;
                }
            }
            foreach (var child in grid.Children.OfType<Canvas>())
            {
                child.Background = new SolidColorBrush(Colors.White);
            }
        }
        /// <summary>
        /// Leaving clears the overlay unless the thumbnail is the selected one.
        /// </summary>
        private void OnMouseLeave_CutImageList(object sender, MouseEventArgs e)
        {
            Grid grid = sender as Grid;
            foreach (var check in CutImageInfoList)
            {
                if (check.Name == grid.Name && check.IsSet == false)
                {
                    return;
                }
            }
            if (grid.Name != FocusListItem)
            {
                foreach (var child in grid.Children.OfType<Canvas>())
                {
                    child.Background = new SolidColorBrush(Colors.Transparent);
                }
            }
        }
        /// <summary>
        /// Resets every set thumbnail to a transparent overlay and green outline, skipping the fill
        /// rectangle; parked thumbnails keep their black overlay and blue outline.
        /// </summary>
        private void UnselectAllCutImage()
        {
            foreach (var component in StackCutImagePanel.Children.OfType<Grid>())
            {
                // CheckedかUncheckedを判定
                var _check = new CutImageInfo();
                foreach (var _check_node in CutImageInfoList)
                {
                    if (_check_node.Name == component.Name)
                    {
                        _check = _check_node;
                    }
                }
                foreach (var child in component.Children.OfType<Canvas>())
                {
                    if (_check.IsSet)
                    {
                        child.Background = new SolidColorBrush(Colors.Transparent);
                    }
                }
                foreach (var node in component.Children.OfType<Rectangle>())
                {
                    if (node.Name != "fillOnlyRect" && _check.IsSet)//CheckedのみStroke更新
                    {
                        Trace.WriteLine("UnselectAllCutImage");
                        node.Stroke = new SolidColorBrush(Colors.Green);
                    }
                }
            }
        }

        /// <summary>
        /// Parks a piece. The menu can belong to the piece's grid on EditCanvas or to its
        /// thumbnail; from the canvas, _main_el becomes that grid and _grid switches to the
        /// thumbnail, whose menu then offers Add instead of Remove.
        /// </summary>
        private void MenuItem_Remove_Click(object sender, RoutedEventArgs e)
        {
            var _grid = (((e.Source as MenuItem).Parent as ContextMenu).PlacementTarget as Grid);
            var _main_el = EditCanvas.Children.OfType<Grid>().FirstOrDefault(el => el.Name == _grid.Name);//手動切り抜き領域で見つからないならば
            if (EditCanvas.Children.Contains(_grid))//手動切り抜き領域ージの周りベースのところ
            {
                _main_el = _grid;
                _grid = StackCutImagePanel.Children.OfType<Grid>().FirstOrDefault(el => el.Name == _main_el.Name);//アイテム側のグリッド

                //contextmenu 非表示
                foreach (MenuItem contextmenu_item in _grid.ContextMenu.Items)
                {
                    if (contextmenu_item.Name == "Remove")
                    {
                        contextmenu_item.Visibility = Visibility.Collapsed;
                    }
                    if (contextmenu_item.Name == "Add")
                    {
                        contextmenu_item.Visibility = Visibility.Visible;
                    }
                }
            }
            else
            {
                (sender as MenuItem).Visibility = Visibility.Collapsed;
                TreeHelper.FindChild<MenuItem>((sender as MenuItem).Parent, "Add").Visibility = Visibility.Visible;
            }

            // The grid moves to StackCanvas and stays there until Add brings it back; with IsSet
            // false, background building skips it.
            EditCanvas.Children.Remove(_main_el);
            StackCanvas.Children.Add(_main_el);

            CutImageInfo cutImageInfo = new CutImageInfo();
            for (int i = 0; i < CutImageInfoList.Count; ++i)
            {
                if (CutImageInfoList[i].Name == _grid.Name)
                {
                    cutImageInfo = CutImageInfoList[i];
                    cutImageInfo.IsSet = false;
                    CutImageInfoList[i] = cutImageInfo;
                }
            }

            EditCancelButton.IsChecked = false;

            FocusGridName = "";
            FocusListItem = "";

            // A parked thumbnail gets a blue outline, a black overlay and a page label counted
            // from 1, so BasePageNumber 0 shows as page 1.
            foreach (var child in _grid.Children.OfType<Rectangle>())
            {
                child.Stroke = new SolidColorBrush(Colors.Blue);
            }

            foreach (var child in _grid.Children.OfType<Canvas>())
            {
                child.Background = new SolidColorBrush(Colors.Black);
                foreach (var node in child.Children.OfType<TextBlock>())
                {
                    node.Text = (string)Application.Current.FindResource("page") + string.Format("{0}", cutImageInfo.BasePageNumber + 1);
                }
            }

            // On the UI thread Invoke runs the async lambda only up to its first await, so this
            // handler returns before the rebuild; if EditCanvas is empty afterwards the session
            // ends and the page info is published.
            this.Dispatcher.Invoke(new Action(async () =>
            {
                var _image_info = await CreateBackGroundAsync(false, false);
                MainImageForUnMoved = _image_info.Item2;
                MainImage.Source = MainImageForUnMoved;
                MainImageForMoved = _image_info.Item1;
                //切り取り領域が無くなるとmerge button not active
                if (CollectionEx.empty(EditCanvas.Children))
                {
                    EditMergeButton.IsEnabled = false;
                    EditGrid.Visibility = Visibility.Collapsed;
                    FirstDiffImage = null;
                    CancelCutoutMode.Invoke(true);
                    UpdatePageInfo();
                }
            }));
        }
        /// <summary>
        /// Reverse of Remove: it marks the piece set, moves its grid from StackCanvas back onto
        /// EditCanvas, swaps the thumbnail menu back to Remove, selects it and rebuilds both
        /// backgrounds without snapping.
        /// </summary>
        private void MenuItem_Add_Click(object sender, RoutedEventArgs e)
        {
            UnselectAllCutImage();

            PDFManager.Instance.PDFDiffData.CreateBackUpDiffImage(NowPageNumber, PDFManager.Instance.PDFDiffData.getImagePath(NowPageNumber,true));

            var _grid = (((e.Source as MenuItem).Parent as ContextMenu).PlacementTarget as Grid);

            //中身Chechedで　Underlineだったら　解除
            //コードの都合上理解おき
            foreach (var child in _grid.Children.OfType<Canvas>())
            {
                child.Background = new SolidColorBrush(Colors.Transparent);
                foreach (var node in child.Children.OfType<TextBlock>())
                {
                    node.Text = "";
                }
            }

            CutImageInfo cutImageInfo = new CutImageInfo();
            for (int i = 0; i < CutImageInfoList.Count; ++i)
            {
                if (CutImageInfoList[i].Name == _grid.Name)
                {
                    cutImageInfo = CutImageInfoList[i];
                    cutImageInfo.IsSet = true;
                    CutImageInfoList[i] = cutImageInfo;
                }
            }

            EditGrid.Visibility = Visibility.Visible;
            // The grid is hidden while it moves; the loop below hides every grid and then reveals
            // only this one.
            var _main_el = StackCanvas.Children.OfType<Grid>().FirstOrDefault(el => el.Name == _grid.Name);
            _main_el.Visibility = Visibility.Hidden;
            StackCanvas.Children.Remove(_main_el);
            EditCanvas.Children.Add(_main_el);

            (sender as MenuItem).Visibility = Visibility.Collapsed;
            TreeHelper.FindChild<MenuItem>((sender as MenuItem).Parent, "Remove").Visibility = Visibility.Visible;
            CancelCutoutMode.Invoke(false);
            EditCancelButton.IsChecked = true;
            foreach (var child in _grid.Children.OfType<Canvas>())
            {
                child.Background = new SolidColorBrush(Colors.White);
            }

            foreach (var node in _grid.Children.OfType<Rectangle>())
            {
                if (node.Name != "fillOnlyRect")
                {
                    node.Stroke = new SolidColorBrush(Colors.Red);
                }
            }

            FocusListItem = _grid.Name;
            FocusGridName = FocusListItem;
            //一つでも編集オブジェクトが表示されていたら消す
            foreach (var child_grid in EditCanvas.Children.OfType<Grid>())
            {
                child_grid.Visibility = Visibility.Hidden;
            }
            EditCanvas.Children.OfType<Grid>().FirstOrDefault(el => el.Name == _grid.Name).Visibility = Visibility.Visible;//overlapしている

            this.Dispatcher.Invoke(new Action(async () =>
            {
                //基本背景
                var _image_info = await CreateBackGroundAsync(false, false);
                MainImageForUnMoved = _image_info.Item2;
                MainImage.Source = MainImageForUnMoved;
                MainImageForMoved = _image_info.Item1;
                EditMergeButton.IsEnabled = true;

                //Checkが外された時ある
                if (FocusGridName == "")
                {
                    EditCancelButton.IsChecked = false;
                }
            }));
        }

        /// <summary>
        /// Removes a piece for good and puts its pixels back at BasePosition. A piece from another
        /// page has that page's cut-out edit image re-stamped, saved as N.png and published; a
        /// piece from this page goes through RebackImage.
        /// </summary>
        private void MenuItem_Reback_Click(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(async () =>
            {
                EventAggregator.GetEvent<NotifyDisplayStateLoadingRingEvent>().Publish((true, "reback_cut_image"));
                var _grid = (((e.Source as MenuItem).Parent as ContextMenu).PlacementTarget as Grid);

                var _info = from CutImageInfo x in CutImageInfoList
                            where x.Name == _grid.Name
                            select x;

                // FirstOrDefault on a struct sequence yields a default entry when no name matches.
                var _cut_info = _info.FirstOrDefault();

                if (_cut_info.BasePageNumber != NowPageNumber)//アクティブで変わってしまったページを情報更新
                {
                    PDFDiffData _diff_data = PDFManager.Instance.PDFDiffData;
                    var _prev_edit_path = _diff_data.Prev.getCutoutEditFullFilePath(_cut_info.BasePageNumber);
                    var _source_image = await CreateStoredImageAsync(_prev_edit_path, new Layer[] { _cut_info.layer }, new Point[] { new Point() { X = _cut_info.BasePosition.X, Y = _cut_info.BasePosition.Y } },false);

                    var _stored_image = _source_image.Item1;

                    var _post_path = _diff_data.Post.getPageFullFilePath(_cut_info.BasePageNumber);
                    string _renamed_page_image_path = Path.Combine(OutputDirPath, string.Format("{0}.png",_cut_info.BasePageNumber));
                    DeleteFile(_renamed_page_image_path);
                    _stored_image.saveToPng(_renamed_page_image_path);

                    BitmapSource _update_image = DefaultDiffImageCreater(_renamed_page_image_path, _post_path).source() as BitmapSource;
                    MSize _new_edit_size = new MSize() { Width = (int)_update_image.Width, Height = (int)_update_image.Height };

                    EventAggregator.GetEvent<OrderUpdatePageInfo>().Publish((_update_image, _new_edit_size, _cut_info.BasePageNumber, true));
                }

                //CutImage削除 階層がそもそも違うからね
                var _grid_main = (_cut_info.IsSet ? EditCanvas : StackCanvas).Children.OfType<Grid>().FirstOrDefault(el => el.Name == _cut_info.Name);
                // The grid is looked up on EditCanvas or StackCanvas according to IsSet, matching
                // where Remove and Add put it.
                if (FocusGridName == _grid_main.Name)
                {
                    FocusGridName = "";
                }
                (_cut_info.IsSet ? EditCanvas : StackCanvas).Children.Remove(_grid_main);

                //いんげんドキュメント削除 階層同じだからね
                var _grid_sub = StackCutImagePanel.Children.OfType<Grid>().FirstOrDefault(el => el.Name == _cut_info.Name);
                if (FocusListItem == _grid_sub.Name)
                {
                    FocusListItem = "";
                }
                StackCutImagePanel.Children.Remove(_grid_sub);

                if (_cut_info.BasePageNumber == NowPageNumber)
                {
                    var _reback_image_info = RebackImage(_cut_info);
                    // PrevSubCutPath follows the re-stamped prev-cut file, so the rebuild below
                    // starts from the restored pixels.
                    PrevSubCutPath = _reback_image_info.Item1;
                }
                // The entry is put back as unset while CreateBackGroundAsync runs, so that build
                // skips it, and is removed for good right after.
                CutImageInfoList.Remove(_cut_info);
                _cut_info.IsSet = false;
                CutImageInfoList.Add(_cut_info);
                //基本背景画像作る
                var image_info = await CreateBackGroundAsync(false, false);
                CutImageInfoList.Remove(_cut_info);
                MainImageForUnMoved = image_info.Item2;
                MainImage.Source = MainImageForUnMoved;
                MainImageForMoved = image_info.Item1;
                EditCancelButton.IsChecked = false;

                //切り取り領域が無くなると画像が完成し merge button not active
                if (CollectionEx.empty(EditCanvas.Children))
                {
                    EditMergeButton.IsEnabled = false;
                    FirstDiffImage = null;
                    EditGrid.Visibility = Visibility.Collapsed;
                    CancelCutoutMode.Invoke(true);

                    if (_cut_info.BasePageNumber == NowPageNumber)
                    {
                        UpdatePageInfo();
                    }
                }
                EventAggregator.GetEvent<NotifyDisplayStateLoadingRingEvent>().Publish((false, ""));
            }));
        }
        #endregion

        #region 編集機能を管理するメソッド
        /// <summary>
        /// Returns "" when the file is missing; otherwise the same folder and extension with bk
        /// added to the name, e.g. dir\p3.png becomes dir\p3bk.png.
        /// </summary>
        private string createImageBackupPath(string org_path)
        {
            if (false == File.Exists(org_path))
            {
                return "";
            }

            string org_file_name = Path.GetFileNameWithoutExtension(org_path);
            string org_ext = Path.GetExtension(org_path);
            string backup_file_name = org_file_name + "bk" + org_ext;
            return Path.Combine(Path.GetDirectoryName(org_path), backup_file_name);
        }
        /// <summary>
        /// File.Copy without overwrite fails when the backup already exists; any failure is logged
        /// and reported as false.
        /// </summary>
        private bool createImageBackup(string org_path)
        {
            string backup_path = createImageBackupPath(org_path);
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
        /// 切り取りモード時背景を薄く
        /// </summary>
        /// <returns></returns>
        private async Task<BitmapSource> ChangeOpacity()
        {
            // Picks PrevSubCutPath for the dimmed view. With a cut-out edit file and an existing
            // prevUnmoved_N it uses the latest prev-cut file (gprev-cut in grayscale) or else
            // N.png; with the edit file alone it uses that; otherwise the blank file, then the
            // page file.
            PDFDiffData _diff_data = PDFManager.Instance.PDFDiffData;
            var _prev_file_path = _diff_data.Prev.getPageFullFilePath(NowPageNumber);
            var _prev_edit_path = _diff_data.Prev.getCutoutEditFullFilePath(NowPageNumber);
            var _prev_blank_path = _diff_data.Prev.getBlankFullFilePath(NowPageNumber);
            var _post_blank_path = _diff_data.Post.getBlankFullFilePath(NowPageNumber);

            if (File.Exists(_prev_edit_path))
            {
                if (File.Exists(Path.Combine(OutputDirPath,string.Format("prevUnmoved_{0}.png", NowPageNumber))))
                {
                    string _file_name;
                    if (PDFManager.Instance.PDFDiffData.GrayScale)
                    {
                        _file_name = string.Format("gprev-cut_{0}.png", NowPageNumber);
                    }
                    else
                    {
                        _file_name = string.Format("prev-cut_{0}.png", NowPageNumber);
                    }

                    // 通常カットファイルがあるならこれを土台にして更に手動カットしていく
                    string _auto_file_path = Path.Combine(OutputDirPath, _file_name);
                    if (File.Exists(_auto_file_path))
                    {
                        PrevSubCutPath = _auto_file_path; //最新の自動切り抜き画像
                    }
                    else
                    {
                        PrevSubCutPath = Path.Combine(OutputDirPath, string.Format("{0}.png", NowPageNumber));
                    }
                }
                else
                {
                    PrevSubCutPath = _prev_edit_path;
                }
            }
            else if (File.Exists(_prev_blank_path))
            {
                PrevSubCutPath = _prev_blank_path;
            }
            else
            {
                PrevSubCutPath = _prev_file_path;
            }

            // When the chosen file does not exist, the moved image of this page is used instead.
            if (!File.Exists(PrevSubCutPath))
            {
                //移動しているけど　（手動も自動もまだ見たいなのとか）
                PrevSubCutPath = Path.Combine(OutputDirPath, string.Format("prevMoved_{0}.png", NowPageNumber));
            }

            Trace.WriteLine("ここのPrevSubCutPass: " + PrevSubCutPath);

            // NowPostPath changes here only when a post blank exists; otherwise it keeps its
            // page-change value.
            if (File.Exists(_post_blank_path))
            {
                NowPostPath = _post_blank_path;
            }

            //編集Gridが表示された際に元範囲が Edit をベースとした backup.jpg ファイルを作る
            string _path = Path.Combine(OutputDirPath, string.Format("{0}backup.png",NowPageNumber));
            // Nbackup.png is made once per page, and only while the page has no cut-out edit file;
            // the CANCEL branch later copies it back over the page file. A bk copy beside the page
            // file is also made if missing.
            if (File.Exists(_prev_file_path) && !File.Exists(_path) && !File.Exists(_prev_edit_path) )
            {
                // ファイルが存在し、バックアップファイルが存在しない場合にバックアップファイルが作られます。
                // ※ただし、現在の表示プレビュー画像は編集向けマニュアルカット編集画像ではない場合に限ります
                if (!Directory.Exists(OutputDirPath))
                {
                    Directory.CreateDirectory(OutputDirPath);
                }
                File.Copy(_prev_file_path, _path);

                if (!File.Exists(createImageBackupPath(_prev_file_path)))
                {
                    createImageBackup(_prev_file_path);
                }
            }

            float opacity = 0.3f;
            Trace.WriteLine("OpcityDiffImageAsync_PrevSubCutPath: " + PrevSubCutPath);
            BitmapSource source = (await OpcityDiffImageAsync(PrevSubCutPath, NowPostPath, opacity)).source() as BitmapSource;
            // Runs after the dimmed image is built and may mark the page as cut-edited.
            UpdateSizeInfo();
            return source;
        }
        /// <summary>
        /// NGは　ImageBridge.valid()で不正値取得可能
        /// </summary>
        /// <param name="prev_path"></param>
        /// <param name="post_path"></param>
        /// <param name="opacity"></param>
        /// <returns></returns>
        private async Task<ImageBridge> OpcityDiffImageAsync(string prev_path, string post_path, float opacity)
        {
            // The engine call runs on the thread pool, with paths and opacity captured from the
            // arguments.
            return await Task.Run(() =>
            {
                return ImageDiffManager.Instance.OpacityDiffImage(
                   prev_path,
                   post_path,
                   UserInfoManager.Instance.ColorForEngine,
                   opacity);
            });
        }

        /// <summary>
        /// 手動でする見たいな選択した棘　状態を保持する　＊＊＊
        /// </summary>
        /// <param name="layers"></param>
        /// <param name="positions"></param>
        /// <returns>マットとポインタの配列を返却</returns>
        private async Task<(ImageBridge, PointD[])> CreateStoredImageAsync(string edit_path ,Layer[] layers, Point[] positions,bool fit = false)
        {
            // Returns the stamped image and the engine's points; callers take Item2[0] as the
            // placed position of the piece.
            return await Task.Run(() =>
            {
                var _source_info = ImageDiffManager.Instance.CreateStoredImage(
                    edit_path,
                    MainImage.ActualWidth,
                    MainImage.ActualHeight,
                    layers,
                    positions,
                    fit
                    );
                return (_source_info.Item1, _source_info.Item2);
            });
        }

        /// <summary>
        /// 手動カットを行った場合の元ページのサイズ更新と画像保存
        /// </summary>
        private void UpdateSizeInfo()
        {
            Trace.WriteLine("UpdateSizeInfo");
            // Skipped for pages with a prev blank file. Otherwise a page file whose pixel size
            // equals PrevSize changes nothing, and a different size is recorded as the Edit size
            // with IsCutEdited set.
            if (File.Exists(PDFManager.Instance.PDFDiffData.Prev.getBlankFullFilePath(NowPageNumber)))
            {
                // ブランクの場合は通らないように
                return;
            }
            PDFDiffData _diff_data = PDFManager.Instance.PDFDiffData;
            // The using block disposes the bitmap, which releases the page file once its size has
            // been read.
            using (System.Drawing.Bitmap _org_prev_bm = new System.Drawing.Bitmap(_diff_data.Prev.getPageFullFilePath(NowPageNumber))) // 手動カット画像より「元ファイル」
            {
                PageInfo _page_info = _diff_data.PageInfoList[NowPageNumber];
                if (_org_prev_bm.Width == _page_info.PrevSize.Width)
                {
                    if (_org_prev_bm.Height == _page_info.PrevSize.Height)
                    {
                        return;
                    }
                }

                _page_info.PrevSizeRenewSize();

                _page_info.PrevSizes[TransformIndexEx.value(PageInfo.TransformIndex.Edit)].Width = _org_prev_bm.Width;
                _page_info.PrevSizes[TransformIndexEx.value(PageInfo.TransformIndex.Edit)].Height = _org_prev_bm.Height;
                _page_info.IsCutEdited = true;           // IsCutEdit をtrue
                _diff_data.PageInfoList[NowPageNumber] = _page_info;

                PDFPage _target_pdf = _diff_data.Prev.Pages[NowPageNumber];
                ROTATE.TYPE _prev_rotate = _target_pdf.GetPageSize().RotateType;
                SizeEx _post_page_size = _diff_data.Post.Pages[NowPageNumber].GetPageSize();
                // The prev PDF page is resized to the post page's size but keeps its own rotation.
                _target_pdf.SetResizedPageSize(_post_page_size.Width, _post_page_size.Height, _prev_rotate);
            }
        }
        /// <summary>
        /// 各画像バリューの情報まで進化させたImage一覧切り取りメソッド
        /// </summary>
        /// <param name="polilines"></param>
        /// <returns></returns>
        private async Task<Layer[]> ImageCuttingAsync(PointCollection[] polilines)
        {
            // Cuts the polygon out of PrevSubCutPath through the engine, saves what is left as
            // prev-cut_N (gprev-cut_N in grayscale), points PrevSubCutPath there and rebuilds
            // MainImageForMoved. It returns null on any exception and an empty array when the
            // engine finds nothing.
            try
            {
                if (!Directory.Exists(OutputDirPath))
                {
                    Directory.CreateDirectory(OutputDirPath);
                }

                return await Task.Run(() =>
                {
                    ImageBridge img = new ImageBridge();
                    Layer[] layers = new Layer[0];
                    // The engine call is marshalled to the UI thread, where MainImage sizes are
                    // read; the file and diff work after it stays on the pool thread.
                    Dispatcher.Invoke(() =>
                    {
                        var _result = ImageDiffManager.Instance.PickupSelectedLayerImage(
                            PrevSubCutPath,
                            MainImage.ActualWidth,
                            MainImage.ActualHeight,
                            polilines,
                            OutputDirPath,
                            UserInfoManager.Instance.ColorForEngine
                        );
                        img = _result.Item1;
                        // The engine gives null when it finds nothing; the empty array stands for that
                        layers = _result.Item2 ?? layers;
                    });

                    //画像は常に更新　移動しても常にこれの画像に更新
                    // 1初回時movedとprev_cutdiffが同じ状態になるので注意  2 切り取りしてない
                    string _file_name;
                    if (PDFManager.Instance.PDFDiffData.GrayScale)
                    {
                        _file_name = string.Format("gprev-cut_{0}.png", NowPageNumber);
                    }
                    else
                    {
                        _file_name = string.Format("prev-cut_{0}.png", NowPageNumber);
                    }
                    PrevSubCutPath = Path.Combine(OutputDirPath, _file_name);
                    Trace.WriteLine("ここのタイミング: " + PrevSubCutPath);

                    //動いていないベースの画像をdiff化で移動魔法
                    MainImageForMoved = DefaultDiffImageCreater(PrevSubCutPath, NowPostPath).source() as BitmapSource;
                    //サブ切り取り画像を表示画像に更新
                    img.saveToPng(PrevSubCutPath);//とりあえずだけど　これでMoved保存を行わなくて解決　二重保存しなくていむめん
                    // The page number in the file name is read when this line runs, not when the
                    // cut began.
                    return layers;
                });
            }
            catch (Exception e)
            {
                Trace.WriteLine("ImageCuttingAsync: " + e.Message);
                return null;
            }
        }
        /// <summary>
        /// Imageを取得した配下でグループ化して　ポジションを更新します
        /// </summary>
        /// <param name="layers"></param>
        /// <returns></returns>
        private async Task CutImage_Layout(Layer[] layers)
        {
            // For each layer it builds two grids sharing the name CutImage_N: a movable piece on
            // EditCanvas and a 180×150 thumbnail in StackCutImagePanel. Each gets a set
            // CutImageInfo at BoundingRect's top-left on the current page, and the background is
            // then built once for all of them.
            Trace.WriteLine("CutImage_Layout");
            // A failed cut (null) is reported. With no layers nothing is laid out and the mode is
            // left as it was.
            if (layers == null)
            {
                ConfirmPresenter.runConfirm((string)Application.Current.FindResource("fail_cut"), (string)Application.Current.FindResource("confirm"), ConfirmType.OKOnly, true);
                return;
            }
            if (layers.Length == 0)
            {
                return;
            }

            foreach (var _layer in layers)
            {
                CutImageInfo _info = new CutImageInfo();
                _info.layer = _layer;

                //切り抜いたファイルパス　御概要
                string _temp_image_file_path = Path.Combine(OutputDirPath, string.Format("CutImageTmp_{0}.png",ImageNumber));
                // Saved as a file because both the piece image and the thumbnail are loaded from a
                // path.
                _layer.Image.saveToPng(_temp_image_file_path);
                //文字列はBitmapImage型に自動変換する
                Grid _grid = new Grid();
                // This name is the key that links the piece grid, the thumbnail and the
                // CutImageInfoList entry.
                _grid.Name = $"CutImage_{ImageNumber}";
                _grid.Tag = _layer.Label;
                // The grid is the bounding box padded by AdjustMargin on every side; the image and
                // outline inside it are the box's own size.
                _grid.Width = this.BoundingRect.Width + Constants.AdjustPlusSize;
                _grid.Height = this.BoundingRect.Height + Constants.AdjustPlusSize;
                Canvas.SetLeft(_grid, this.BoundingRect.Left - Constants.AdjustMargin);
                Canvas.SetTop(_grid, this.BoundingRect.Top - Constants.AdjustMargin);
                _grid.Background = new SolidColorBrush(Colors.Transparent);
                _grid.MouseLeftButtonDown += OnMouseDown_MoveImage;
                _grid.MouseLeftButtonUp += OnMouseUp_MoveImage;
                _grid.MouseMove += OnMouseMove_MoveImage;

                //一つ一つのItemの右クリックメニュー
                ContextMenu _contextMenu = new ContextMenu();
                MenuItem _removeItem = new MenuItem();
                _removeItem.Header = (string)Application.Current.FindResource("remove_from_page");
                _removeItem.Click += MenuItem_Remove_Click;
                _contextMenu.Items.Add(_removeItem);
                _grid.ContextMenu = _contextMenu;
                _grid.IsEnabled = true;
                _grid.Focusable = true;

                Image _image = new Image();
                _image.Source = ImageControlEx.getImageSource(_temp_image_file_path);
                _image.Width = this.BoundingRect.Width;
                _image.Height = this.BoundingRect.Height;
                _image.Opacity = 0.5;
                // The half-transparent image stays hidden until the piece is grabbed or nudged.
                _image.Visibility = Visibility.Hidden;
                _grid.Children.Add(_image);

                switch (EditState)
                {
                    case EditType.RECT:

                        Rectangle _rect = new Rectangle();
                        _rect.Width = this.BoundingRect.Width;
                        _rect.Height = this.BoundingRect.Height;
                        _rect.Stroke = new SolidColorBrush(Colors.Red);
                        _rect.StrokeThickness = 2;
                        _grid.Children.Add(_rect);
                        break;

                    case EditType.LASSO:
                        Polyline _polyline = new Polyline();
                        PointCollection _point_collection = new PointCollection();

                        // Lasso points are moved from canvas space into the grid: point minus the
                        // box's top-left mapped to MainImage, plus the margin. With no offset
                        // between canvas and image, box left 100 and point x 130 give 130 - 100 +
                        // 5 = 35.
                        foreach (var point in MyPolylines[MyPolylines.Count - 1].Points)
                        {
                            Point _point = new Point();
                            Point _point_pos = new Point()
                            {
                                X = this.BoundingRect.Left,
                                Y = this.BoundingRect.Top
                            };

                            _point_pos = EditCanvas.TranslatePoint(_point_pos, MainImage);
                            _point.X = point.X - _point_pos.X + Constants.AdjustMargin;
                            _point.Y = point.Y - _point_pos.Y + Constants.AdjustMargin;
                            _point_collection.Add(_point);
                        }
                        _polyline.Points = _point_collection;
                        _polyline.Stroke = new SolidColorBrush(Colors.Red);
                        _polyline.StrokeThickness = 2;
                        _grid.Children.Add(_polyline);

                        break;
                }
                EditCanvas.Children.Add(_grid);
                FocusGridName = _grid.Name;

                Grid _new_grid = new Grid();

                _new_grid.Height = 150d;
                _new_grid.Width = 180d;

                //一番目はマージン調整
                if (CollectionEx.empty(_new_grid.Children))
                {
                    _new_grid.Margin = new Thickness(5, 5, 5, 0);
                }
                else
                {
                    _new_grid.Margin = new Thickness(5, 8, 5, 0);
                }
                _new_grid.MouseMove += OnMouseOver_CutImageList;
                _new_grid.MouseLeave += OnMouseLeave_CutImageList;
                _new_grid.MouseLeftButtonDown += OnMouseDown_CutImageList;
                _new_grid.Name = $"CutImage_{ImageNumber}";

                //リストの方の右クリック　ラベルに合わせて非表示にしないといけない
                ContextMenu _new_contextMenu = new ContextMenu();
                MenuItem _subRemoveItem = new MenuItem();
                _subRemoveItem.Name = "Remove";
                _subRemoveItem.Header = (string)Application.Current.FindResource("remove_from_page");
                _subRemoveItem.Click += MenuItem_Remove_Click;
                _new_contextMenu.Items.Add(_subRemoveItem);

                MenuItem _subAddItem = new MenuItem();
                _subAddItem.Name = "Add";
                _subAddItem.Header = (string)Application.Current.FindResource("add_to_page");
                _subAddItem.Click += MenuItem_Add_Click;
                _subAddItem.Visibility = Visibility.Collapsed;
                _new_contextMenu.Items.Add(_subAddItem);

                MenuItem _subRebackItem = new MenuItem();
                _subRebackItem.Name = "Reback";
                _subRebackItem.Header = (string)Application.Current.FindResource("reback_before_cut");
                _subRebackItem.Click += MenuItem_Reback_Click;
                _new_contextMenu.Items.Add(_subRebackItem);

                _new_grid.ContextMenu = _new_contextMenu;

                Rectangle _fill_rect = new Rectangle();
                _fill_rect.Name = "fillOnlyRect";
                _fill_rect.Fill = Brushes.White;
                Image _image_thumb = new Image();

                string _resized_image_file_path = Path.Combine(OutputDirPath, "resized.png");
                // The thumbnail is resized into resized.png and loaded, then both temp files are
                // deleted.
                ImageHelper.resizeImage(_temp_image_file_path, _resized_image_file_path, (int)_image.Height, (int)_image.Width, (int)_new_grid.Width);
                DeleteFile(_temp_image_file_path);
                _image_thumb.Source = ImageControlEx.getImageSource(_resized_image_file_path) as BitmapSource;
                DeleteFile(_resized_image_file_path);

                // Fits the piece into 180×150 keeping its aspect; the limit ratio is 150/180 ≈
                // 0.83. A 100×200 piece (ratio 2) is height-bound, so the fill is 150 tall and 75
                // wide; a 300×100 piece is width-bound, 180 wide and 60 tall.
                var _rate = _new_grid.Height / _new_grid.Width;
                if (_image.Height / _image.Width > _rate)
                {
                    _fill_rect.Height = _new_grid.Height;
                    _fill_rect.Width = _fill_rect.Height * _image.Width / _image.Height;
                    _image_thumb.Height = _new_grid.Height;
                }
                else
                {
                    _fill_rect.Width = _new_grid.Width;
                    _fill_rect.Height = _fill_rect.Width * _image.Height / _image.Width;
                    _image_thumb.Width = _new_grid.Width;
                }

                Canvas _wrapCanvas = new Canvas();
                _wrapCanvas.Height = _new_grid.Height;
                _wrapCanvas.Width = _new_grid.Width;
                _wrapCanvas.Background = new SolidColorBrush(Colors.White);
                _wrapCanvas.Opacity = 0.4;
                System.Windows.Shapes.Rectangle _stroke_rect = new System.Windows.Shapes.Rectangle();
                _stroke_rect.StrokeThickness = 1;
                _stroke_rect.Stroke = new SolidColorBrush(Colors.Red);
                _stroke_rect.Height = _new_grid.Height;
                // The label stays empty until the piece is parked, when MenuItem_Remove_Click
                // fills in the page number.
                TextBlock _text_block = new TextBlock { Margin = new Thickness(5), FontSize = 25, Foreground = new SolidColorBrush(Colors.White) };
                Canvas.SetLeft(_text_block, 35);
                Canvas.SetTop(_text_block, 30);
                _wrapCanvas.Children.Add(_text_block);

                _new_grid.Children.Add(_fill_rect);
                _new_grid.Children.Add(_image_thumb);
                _new_grid.Children.Add(_wrapCanvas);
                _new_grid.Children.Add(_stroke_rect);

                //リストでは１つしか表示できないから
                UnselectAllCutImage();
                // The new thumbnail becomes the selected one, after all others were reset just
                // above.
                StackCutImagePanel.Children.Add(_new_grid);
                FocusListItem = _new_grid.Name;
                _info.Name = _new_grid.Name;
                _info.Image = _image;
                _info.Position.X = this.BoundingRect.Left;
                _info.Position.Y = this.BoundingRect.Top;
                _info.IsSet = true;
                _info.BasePageNumber = NowPageNumber;
                _info.BasePosition = _info.Position;//発行時間は始めだけ　position + horan
                CutImageInfoList.Add(_info);
                // Each layer gets its own number, so names and temp files do not repeat.
                ImageNumber++;
            }

            // Snap follows the toggle, so with it off the engine places the piece where it was
            // cut.
            bool fit_flag = false;
            if (AdsorpButton.IsChecked == true)
            {
                fit_flag = true;
            }
            //複数ある場合が考慮されていない
            var _mats = await CreateBackGroundAsync(fit_flag, false);
            //切り取った画像の位置確定
            var _last_grid = EditCanvas.Children.OfType<Grid>().FirstOrDefault(el => el.Name == $"CutImage_{ImageNumber - 1}");
            // The background is built once after all layers are added. Only the last layer's
            // grid, the focused one, is repositioned from Item3[0]; ImageNumber has already
            // advanced past this cut's layers.
            Canvas.SetLeft(_last_grid, _mats.Item3[0].X - Constants.AdjustMargin);
            Canvas.SetTop(_last_grid, _mats.Item3[0].Y - Constants.AdjustMargin);

            // Only the repositioned last piece gets its stored position replaced by the engine's
            // point.
            for (int i = 0; i < CutImageInfoList.Count; ++i)
            {
                if (CutImageInfoList[i].Name == _last_grid.Name)
                {
                    CutImageInfo _info = CutImageInfoList[i];
                    _info.Position = new Point() { X = _mats.Item3[0].X, Y = _mats.Item3[0].Y };
                    CutImageInfoList[i] = _info;
                }
            }

            MainImageForUnMoved = _mats.Item2;
            MainImage.Source = MainImageForUnMoved;
            MainImageForMoved = _mats.Item1;

            EditMergeButton.IsEnabled = true;

            // Mode returns to NONE so canvas input is ignored until another RECT or LASSO mode
            // arrives.
            EditState = EditType.NONE;
            PreEditState = EditType.NONE;
        }

        /// <summary>
        /// HACK: モード切替に併せてReset処理と編集済みPDFダウンロード｜画像ビュー表示更新でもCALLしてる
        /// 切り抜き画像をMergeしてImage更新（ディファレンス令和表示画像を更新する）
        /// </summary>
        private void MergeAllImage(EditType editType)
        {
            // Queued on the dispatcher. It removes the grid, thumbnail and entry of every set
            // piece, walking backwards so RemoveAt skips nothing, while parked pieces stay.
            // PrevSubCutPath becomes prevUnmoved_N and the screen shows MainImageForUnMoved;
            // COMPLETE then publishes the page and CLOSED clears all state.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                EventAggregator.GetEvent<NotifyDisplayStateLoadingRingEvent>().Publish((true, "merge_cut_image"));
                EditCancelButton.IsChecked = false;

                BitmapSource preImage = MainImage.Source as BitmapSource;

                for (int i = CutImageInfoList.Count - 1; i >= 0; i--)
                {
                    if (CutImageInfoList[i].IsSet)// IsSet が trueならばCutImage用領域＆リストの方の削除
                    {
                        Grid _grid_main = EditCanvas.Children.OfType<Grid>().FirstOrDefault(el => el.Name == CutImageInfoList[i].Name); //Imageと切り取り用Panel削除
                        if (FocusGridName == _grid_main.Name)
                        {
                            FocusGridName = "";
                        }
                        EditCanvas.Children.Remove(_grid_main);//_grid_imageはContextMenu対処法が不明

                        Grid _grid_sub = StackCutImagePanel.Children.OfType<Grid>().FirstOrDefault(el => el.Name == CutImageInfoList[i].Name);
                        if (FocusListItem == _grid_sub.Name)
                        {
                            FocusListItem = "";
                        }
                        StackCutImagePanel.Children.Remove(_grid_sub);

                        CutImageInfoList.RemoveAt(i);// 共通
                    }
                }

                if (PDFManager.Instance.PDFDiffData != null)
                {
                    string _file_name;
                    if (PDFManager.Instance.PDFDiffData.GrayScale)
                    {
                        _file_name = string.Format("gprevUnmoved_{0}.png", NowPageNumber);
                    }
                    else
                    {
                        _file_name = string.Format("prevUnmoved_{0}.png", NowPageNumber);
                    }
                    PrevSubCutPath = Path.Combine(OutputDirPath, _file_name);
                }

                BitmapSource afterImage = MainImageForUnMoved;
                MainImage.Source = afterImage;

                //rectcanvasをからにして、補助線、ポイント消去
                EditGrid.Visibility = Visibility.Collapsed;

                //ここもっと下のほうで評価　editState=editType やっぱ通らない
                EditState = EditType.NONE;
                if (editType == EditType.COMPLETE)
                {
                    EditMergeButton.IsEnabled = false;
                    PreEditState = EditType.COMPLETE;

                    FirstDiffImage = null;
                    UpdatePageInfo();
                }
                else if (editType == EditType.CLOSED)
                {
                    CleanUpInfo();
                }

                EventAggregator.GetEvent<NotifyDisplayStateLoadingRingEvent>().Publish((false, ""));
            }));
        }

        /// <summary>
        /// Builds backgrounds in two passes: all set pieces except the focused one are stamped onto
        /// PrevSubCutPath and saved as prevMoved_N, then the focused piece is stamped onto that
        /// file and saved as prevUnmoved_N. It returns (moved, unmoved, points of the last pass);
        /// with an empty list it returns the current images and (0,0).
        /// </summary>
        private async Task<(BitmapSource, BitmapSource, PointD[])> CreateBackGroundAsync(bool fit, bool move_only_need)
        {
            PointD _point = new PointD() { X = 0, Y = 0 };
            PointD[] _points = { _point };

            int _size = CutImageInfoList.Count;

            if (_size == 0)
            {
                return (MainImageForMoved, MainImage.Source as BitmapSource, _points);
            }

            List<Layer> g_layer = new List<Layer>();
            List<Point> g_positions = new List<Point>();
            // Holds at most one focused piece; if FocusGridName matches no set entry, slot 0 stays
            // null.
            Layer[] focus_layers = new Layer[1];
            Point[] focus_positions = new Point[1];

            for (int i = 0; i < _size; i++)
            {
                if (CutImageInfoList[i].IsSet)
                {
                    if (CutImageInfoList[i].Name != FocusGridName)
                    {
                        g_layer.Add(CutImageInfoList[i].layer);
                        g_positions.Add(CutImageInfoList[i].Position);
                        Trace.WriteLine("DebugA");
                    }
                    else
                    {
                        focus_layers[0] = CutImageInfoList[i].layer;
                        focus_positions[0] = CutImageInfoList[i].Position;
                        Trace.WriteLine("DebugB");
                    }
                }

            }

            Layer[] g_layer_array = new Layer[g_layer.Count];
            Point[] g_positions_array = new Point[g_positions.Count];

            for (int i = 0; i < g_layer.Count; i++)
            {
                g_layer_array[i] = g_layer[i];
                g_positions_array[i] = g_positions[i];
            }

            // A plain substring test: for page 3, prev-cut_3.png, prevUnmoved_3.png and 3.png keep
            // the current path, and any other path falls back to the blank file or the page file.
            if (!PrevSubCutPath.Contains(string.Format("{0}.png",NowPageNumber)))
            {
                PDFDiffData data = PDFManager.Instance.PDFDiffData;
                var _prev_blank_path = data.Prev.getBlankFullFilePath(NowPageNumber);
                var _prev_file_path = data.Prev.getPageFullFilePath(NowPageNumber);
                if (File.Exists(_prev_blank_path))
                {
                    PrevSubCutPath = _prev_blank_path;
                }
                else
                {
                    PrevSubCutPath = _prev_file_path;
                }
            }
            (ImageBridge, PointD[]) _source_info = await CreateStoredImageAsync(PrevSubCutPath, g_layer_array, g_positions_array, fit);
            ImageBridge _stored_image = _source_info.Item1;
            PointD[] _points_array = _source_info.Item2;

            //里で移動している編集後の静止画
            string _path = Path.Combine(OutputDirPath, "prevMoved_" + NowPageNumber + ".png");
            Trace.WriteLine("prevMoved: " + _path);
            if (File.Exists(_path))
            {
                DeleteFile(_path);
                Trace.WriteLine("prevMoved削除");
            }
            // prevMoved_N is deleted first and written again on every build.
            _stored_image.saveToPng(_path);

            BitmapSource moved_image = DefaultDiffImageCreater(_path, NowPostPath).source() as BitmapSource;

            //動いた背景を画像化
            if (FocusGridName == "" | move_only_need)
            {
                // Reached when no piece is focused (the one the second build would stamp) or only
                // the moved image is wanted.
                // prevMoved is copied to prevUnmoved (gprevUnmoved when GrayScale is on), and the
                // same image is returned twice with the points from the first build.
                string _unmoved_file_path = Path.Combine(OutputDirPath, (PDFManager.Instance.PDFDiffData.GrayScale ? "g" : "") + "prevUnmoved_" + NowPageNumber + ".png");
                try
                {
                    File.Copy(_path, _unmoved_file_path, true);
                }
                catch (Exception exception)
                {
                    Trace.WriteLine(exception.Message);
                }
                return (moved_image, moved_image,_points_array);
            }

            (ImageBridge, PointD[]) _source_info_mats_unmoved = await CreateStoredImageAsync(_path, focus_layers, focus_positions, fit);
            // The second pass stamps the focused piece onto prevMoved_N, so the unmoved image is
            // the moved one plus that piece, and its points describe the focused piece.
            ImageBridge _stored_image_mat_unmoved = _source_info_mats_unmoved.Item1;
            PointD[] _points_array_unmoved = _source_info_mats_unmoved.Item2;

            string _unmoved_file_name;

            if (PDFManager.Instance.PDFDiffData.GrayScale)
            {
                _unmoved_file_name = string.Format("gprevUnmoved_{0}.png",NowPageNumber);
            }
            else
            {
                _unmoved_file_name = string.Format("prevUnmoved_{0}.png",NowPageNumber);
            }

            string _unmoved_path = Path.Combine(OutputDirPath, _unmoved_file_name);

            if (File.Exists(_unmoved_path))
            {
                DeleteFile(_unmoved_path);
            }
            _stored_image_mat_unmoved.saveToPng(_unmoved_path);

            BitmapSource unmoved_image = DefaultDiffImageCreater(_unmoved_path, NowPostPath).source() as BitmapSource;

            return (moved_image, unmoved_image, _points_array_unmoved);
        }

        /// <summary>
        /// Stamps the piece at its BasePosition onto PrevSubCutPath without fitting, synchronously
        /// on the calling thread, saves the result as prev-cut_N and returns that path with its
        /// diff image.
        /// </summary>
        private (string, BitmapSource) RebackImage(CutImageInfo info)
        {
            Layer[] _layers = { info.layer };
            Point[] _points = { info.BasePosition };
            Trace.WriteLine("RebackImage_PrevSubCutPath: " + PrevSubCutPath);
            ImageBridge _stored_image = ImageDiffManager.Instance.CreateStoredImage(
                PrevSubCutPath,
                MainImage.ActualWidth,
                MainImage.ActualHeight,
                _layers,
                _points,
                false
                ).Item1;

            string _file_name;

            if (PDFManager.Instance.PDFDiffData.GrayScale)
            {
                _file_name = string.Format("gprev-cut_{0}.png", NowPageNumber);
            }
            else
            {
                _file_name = string.Format("prev-cut_{0}.png", NowPageNumber);
            }

            string _path = Path.Combine(OutputDirPath, _file_name);

            _stored_image.saveToPng(_path);
            BitmapSource _update_image = DefaultDiffImageCreater(_path, NowPostPath).source() as BitmapSource;
            return (_path, _update_image);
        }

        /// <summary>
        /// Diffs a prev file against a post file with fixed settings and the current grayscale
        /// flag; every moved, unmoved and re-stamped image in this class goes through it, but the
        /// dimmed view does not.
        /// </summary>
        private ImageBridge DefaultDiffImageCreater(string prevPath, string postPath)
        {
            MSize _diff_size = new MSize();

            bool _grayScale = PDFManager.Instance.PDFDiffData.GrayScale;

            DiffInfo _diffInfo = new DiffInfo
            {
                Karnel_size = new MSize(31, 31),
                Details_diff = false,
                option_threshold = 80,
                Cover_level = 1
            };

            // The size written back through _diff_size is not used.
            return ImageDiffManager.Instance.UpdateDiffImage(
                prevPath,
                postPath,
                UserInfoManager.Instance.ColorForEngine,
                TransformInfo.Default,
                _diffInfo,
                _grayScale,
                true,
                ref _diff_size
                );
        }
        /// <summary>
        /// Publishes what MainImage shows, with the ScaleEditor pixel size, for the current page,
        /// then renames PrevSubCutPath to N.png, replacing an older one, and points PrevSubCutPath
        /// there. Example: on page 2, prevUnmoved_2.png becomes 2.png.
        /// </summary>
        private void UpdatePageInfo()
        {
            BitmapSource _edit_image = MainImage.Source as BitmapSource;
            MSize _new_size = new MSize() { Width = DiffTool.ScaleEditor.HorizontalPixel, Height = DiffTool.ScaleEditor.VerticalPixel };
            EventAggregator.GetEvent<OrderUpdatePageInfo>().Publish((_edit_image, _new_size, NowPageNumber, true));

            string _renamed_page_image_path = Path.Combine(OutputDirPath,  NowPageNumber + ".png" );
            Trace.WriteLine("renamed_file: " + _renamed_page_image_path);
            Trace.WriteLine("PrevSubCutPath: " + PrevSubCutPath);
            if (!PrevSubCutPath.Equals(_renamed_page_image_path))
            {
                DeleteFile(_renamed_page_image_path);
                if (File.Exists(PrevSubCutPath))
                {
                    File.Move(PrevSubCutPath, _renamed_page_image_path);
                }
            }
            PrevSubCutPath = _renamed_page_image_path;
        }
        #endregion

        /// <summary>
        /// Updates every entry with this name; names come from the growing ImageNumber, so at most
        /// one matches, and an unknown name changes nothing.
        /// </summary>
        private void UpdateCutImageInfo_Position(string name, Point point)
        {
            for (int i = 0; i < CutImageInfoList.Count; ++i)
            {
                if (CutImageInfoList[i].Name == name)
                {
                    Trace.WriteLine(string.Format("UpdateCutImageInfo_PositionName: {0}, Point: {1} - {2}", name, point.X, point.Y));
                    CutImageInfo tmp = CutImageInfoList[i];
                    tmp.Position = new Point() { X = point.X, Y = point.Y };
                    CutImageInfoList[i] = tmp;
                }
            }
        }

        /// <summary>
        /// Missing files are ignored; a read-only flag is cleared first so Delete is not refused
        /// for it, and other failures are logged, not thrown.
        /// </summary>
        private void DeleteFile(string file_path)
        {
            FileInfo _info = new FileInfo(file_path);
            if (_info.Exists)
            {
                if ((_info.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    _info.Attributes = FileAttributes.Normal;
                }
                try
                {
                    _info.Delete();
                }
                catch (Exception e)
                {
                    Log.write(e);
                }
            }
            _info = null;
        }

        /// <summary>
        /// Full reset when the editor is closed. The page numbers go to 0, so the next page change
        /// deletes page 0's temp PNGs.
        /// </summary>
        private void CleanUpInfo()
        {
            EditCanvas.Children.Clear();
            StackCanvas.Children.Clear();
            StackCutImagePanel.Children.Clear();
            // UDF_SetButtonsのマージボタン:ONAbleカラーをデフォルトに戻す
            EditCancelButton.IsChecked = false;
            EditMergeButton.IsEnabled = false;
            AdsorpButton.IsChecked = false;
            CancelCutoutMode.Invoke(true);
            MyPolylines.Clear();
            ImageNumber = 0;
            NowPageNumber = 0;
            PrePageNumber = 0;
            FocusGridName = "";
            FocusListItem = "";
            PreFocusItem = "";
            CutImageInfoList.Clear();
            this.EditState = EditType.NONE;
            this.PreEditState = EditType.NONE;
        }
    }
}
