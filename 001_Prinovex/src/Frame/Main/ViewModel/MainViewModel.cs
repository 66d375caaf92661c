/*
 * Holds the bindable state and commands of the main window: the title, user name and usage counts,
 * the thumbnail list, page numbers, zoom and loupe settings, color and stamp status, and the
 * rectangle and lasso editing tools. Most settable properties ignore equal values and raise change
 * notifications, some also for derived display properties such as WindowPdfSum or
 * ColorSettingText. ColorSetting, IsRecting and IsPointing each lock or unlock the same navigation
 * and scaling controls. They share the NowResetStatus flag when choosing the next
 * AutoScalingStatusType, which in turn drives ScalingButtonEnabled. Edit commands record which
 * edit button is pressed, publish an EditType through the Prism event aggregator and reset
 * DisplayImageType to Diff, and a NotifyCutoutFinishEvent clears the pressed state.
 */
using Core.ViewModel;
using Prism.Events;
using Reactive.Bindings;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Reactive.Bindings.Extensions;
using System.Text;
using System.Text.RegularExpressions;
using System.Reactive.Linq;
using Prinovex.Model;
using Prinovex.Model.Events;
using Prinovex.Model.Provider;
using Prinovex.Model.Thubnail;
using SydeNex;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Prinovex.Model.Manager;
using Prinovex.Model.Types;
using System.Windows.Media.Effects;
using Prinovex.Frame.Dialog.Confirm.Presenter;

namespace Prinovex.Frame.Main.ViewModel
{
    /// <summary>
    /// Derives from ViewModelBase, which supplies the Title, Disposables, RaisePropertyChanged,
    /// SetProperty and CleanUp members used below.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// 利用者ユーザーID
        /// </summary>
        private String _user_name;
        /// <summary>
        /// 利用者ユーザー数
        /// </summary>
        private int _user_num;
        /// <summary>
        /// 利用者数制限値
        /// </summary>
        private int _limit_num;
        /// <summary>
        /// サムネイル一覧
        /// </summary>
        private ObservableCollection<ThumbnailModel> _thumbnai_list;
        /// <summary>
        /// ページ全体の表示位置・拡縮率固定 チェック状態
        /// </summary>
        private bool _is_fixall_checked;
        /// <summary>
        /// ローディングクルクル表示
        /// </summary>
        private bool _loading_ring_visibility;
        /// <summary>
        /// プログレスリング進捗テキスト
        /// </summary>
        private string _progres_text;
        /// <summary>
        /// pdfページ総数
        /// </summary>
        private int _pdf_sum;
        /// <summary>
        /// 選択中のページ番号
        /// </summary>
        private int _pdf_selected_no;
        /// <summary>
        /// 拡大率
        /// </summary>
        private int _magnifying_power;
        /// <summary>
        /// ルーペ領域
        /// </summary>
        private Rect _loupe_view_box;
        /// <summary>
        /// メイン画面テキスト
        /// </summary>
        private String _main_text = "";
        /// <summary>
        /// 上書き保存有無
        /// </summary>
        private Visibility _save_confirm_visible = Visibility.Collapsed;
        /// <summary>
        /// サムネイル表示有無
        /// </summary>
        private bool _thumbnail_visibility = true;
        /// <summary>
        /// 各種メニュー実行可能要素
        /// </summary>
        private bool _is_enabled_previous;
        /// <summary>
        /// Like _is_enabled_previous, these start false and change only through their properties,
        /// which IsRecting and IsPointing set to the inverse of their own flag.
        /// </summary>
        private bool _is_enabled_next;
        private bool _is_enabled_page_text;
        /// <summary>
        /// 画像起動中画像
        /// </summary>
        private string _prev_file_name;
        /// <summary>
        /// Paired with _prev_file_name and exposed through PostFileName, which has the same
        /// equality guard.
        /// </summary>
        private string _post_file_name;
        /// <summary>
        ///カラー設定状況
        /// </summary>
        private bool _color_setting;
        /// <summary>
        /// コントロールキー状態
        /// </summary>
        private bool _is_ctrlkey_down;
        /// <summary>
        ///  mainwindow表示領域
        /// </summary>
        private bool _is_active_mainwindow;

        /// <summary>
        ///自動調整解除時表示
        /// </summary>
        private Visibility _cansel_all_auto_scaling_button_visibility = Visibility.Collapsed;

        /// <summary>
        ///最大化ボタン表示画像
        /// </summary>
        private string _maximize_button_image_source = "/Resources/Toolbar/fullscreen.png";
        /// <summary>
        ///制御不可項目制御
        /// </summary>
        private bool _enable_main_menu = true;
        /// <summary>
        /// These three start true. IsRecting switches all of them, IsPointing switches
        /// _enabled_file and _enable_scaling, and ColorSetting switches only _enable_scaling.
        /// </summary>
        private bool _enabled_file = true;
        private bool _enable_scaling = true;
        private bool _enable_scalingsublayeruser = true;
        /// <summary>
        /// 自動調整方法矢印図形
        /// </summary>
        private PointCollection _scaling_button_arrow = new PointCollection() { new Point(0, 0), new Point(5, 5), new Point(10, 0) };
        /// <summary>
        /// ズーム表示状態
        /// </summary>
        private Visibility _zoom_Image_visibility = Visibility.Collapsed;
        /// <summary>
        /// ルーペ画像
        /// </summary>
        private Visibility _magnifier_point_visibility = Visibility.Collapsed;
        /// <summary>
        /// ルーぺの画像ソース
        /// </summary>
        public ReactiveProperty<BitmapSource> ImageSource { get; } = new ReactiveProperty<BitmapSource>();
        /// <summary>
        /// 画像編集画面での画像ソース
        /// </summary>
        public ReactiveProperty<BitmapSource> SourceImageSource { get; } = new ReactiveProperty<BitmapSource>();
        /// <summary>
        ///表示
        /// </summary>
        private double _width = 1;
        /// <summary>
        /// The Viewbox size starts at 1 by 1 rather than 0, and its setters raise a change on every
        /// assignment.
        /// </summary>
        private double _height = 1;

        /// <summary>
        /// 3Dテクスチャに関連する変数
        /// </summary>
        private Visibility _prev_compare_visibility = Visibility.Collapsed;
        /// <summary>
        /// Both comparison overlays start collapsed; IsPointing shows them while pointing and
        /// collapses them again when pointing ends.
        /// </summary>
        private Visibility _post_compare_visibility = Visibility.Collapsed;

        /// <summary>
        /// 矩形作成操作　制御変数
        /// </summary>
        private bool _is_enabled_rect_create = true;
        private bool _is_enabled_create_rect = true;
        /// <summary>
        /// 矩形拡縮処理　操作ボタン名
        /// </summary>
        private string _point_left_button_content = "キャンセル";
        private string _point_right_button_content = "次へ";

        /// <summary>
        /// 左ポイントボタンクリックされたとき
        /// </summary>
        public ReactiveCommand PointLeftButtonCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 右ポイントボタンクリックされたとき
        /// </summary>
        public ReactiveCommand PointRightButtonCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 3点拡縮ステップ
        /// </summary>
        public ReactiveProperty<ThreePointProgressStepType> ThreePointProgressStep { get; } = new ReactiveProperty<ThreePointProgressStepType>(ThreePointProgressStepType.Step1);

        /// <summary>
        /// 各画面制御
        /// </summary>
        public ReactiveProperty<bool> IsEnabledWholeDisplay { get; } = new ReactiveProperty<bool>(false);
        /// <summary>
        /// Each Enabled flag is false for the screen being shown. The constructor subscriptions
        /// react when one of them becomes false: they enable the other button and show only the
        /// matching screen.
        /// </summary>
        public ReactiveProperty<bool> IsEnabledComparisonDisplay { get; } = new ReactiveProperty<bool>(true);
        public ReactiveProperty<bool> IsEnabledImageEditDisplay { get; } = new ReactiveProperty<bool>(true);

        /// <summary>
        /// Only the whole-page screen starts visible, which matches IsEnabledWholeDisplay starting
        /// as false.
        /// </summary>
        public ReactiveProperty<bool> IsVisibleWholeDisplay { get; } = new ReactiveProperty<bool>(true);
        public ReactiveProperty<bool> IsVisibleComparisonDisplay { get; } = new ReactiveProperty<bool>(false);
        public ReactiveProperty<bool> IsVisibleImageEditDisplay { get; } = new ReactiveProperty<bool>(false);

        /// <summary>
        /// miidel動作状態.
        /// </summary>
        public ReactiveProperty<bool> DisplayInProcessEnaled { get; } = new ReactiveProperty<bool>(true);

        /// <summary>
        /// 変更前画像とモードレスダイアログのボタン色
        /// </summary>
        public ReactiveProperty<Brush> BlurButtonBackGround { get; } = new ReactiveProperty<Brush>(new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dddddd"))); // ガウシアンブラー結果画像ボタン背景色
        /// <summary>
        /// Starts with the same color string as BlurButtonBackGround and NonPressColor.
        /// </summary>
        public ReactiveProperty<Brush> StampButtonBackGround { get; } = new ReactiveProperty<Brush>(new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dddddd"))); // スタンプ付き画像ボタン背景色

        /// <summary>ダイアログの表示制御.</summary>
        public ReactiveProperty<Visibility> ButtonSizeChangeWindowVisibility { get; } = new ReactiveProperty<Visibility>(Visibility.Collapsed);

        /// <summary>
        /// ルーぺの画像ソース
        /// </summary>
        public ReactiveProperty<Visual> MagnigierImageSource { get; } = new ReactiveProperty<Visual>();

        /// <summary>
        /// 矩形処理の各種ReactiveCommand.
        /// </summary>
        public ReactiveCommand DrawRectCommand { get; } = new ReactiveCommand();
        /// <summary>
        /// These commands, together with DrawRectCommand, get their handlers in SetUpEditCommand,
        /// which the constructor calls.
        /// </summary>
        public ReactiveCommand DrawLessoCommand { get; } = new ReactiveCommand();
        public ReactiveCommand DrawCancelCommand { get; } = new ReactiveCommand();
        public ReactiveCommand AdsorpCommand { get; } = new ReactiveCommand();
        public ReactiveCommand MergeCommand { get; } = new ReactiveCommand();

        public ReactiveProperty<bool> IsVisibleEditPanel { get; } = new ReactiveProperty<bool>(true);

        /// <summary>
        /// Starts at Diff, and each edit command handler in SetUpEditCommand sets it back to Diff
        /// after publishing its mode.
        /// </summary>
        public ReactiveProperty<DisplayImageType> DisplayImageType { get; } = new  ReactiveProperty<DisplayImageType>(Model.Types.DisplayImageType.Diff);

        /// <summary>吸着ボタン色.</summary>
        public ReactiveProperty<SolidColorBrush> AdsorpButtonColor { get; set; } = new ReactiveProperty<SolidColorBrush>(new SolidColorBrush(Colors.Transparent));

        /// <summary>
        /// The adsorption button starts transparent with the plain magnet image; AdsorpCommand
        /// swaps in light green and the magnet-on image.
        /// </summary>
        public ReactiveProperty<string> AdsorpButtonImage { get; } = new ReactiveProperty<string>("/Resources/EditImage/magnet.png");

        /// <summary>矩形編集メニュー.</summary>
        public Visibility EditGridVisibility { get; set; } = Visibility.Collapsed;

        /// <summary>
        /// The icon size choice starts on 40: the 40 button is selected, its color string equals
        /// PressColor's, and the 50 button's equals NonPressColor's.
        /// </summary>
        public ReactiveProperty<Brush> FourtySizeSelectedColor { get; } = new ReactiveProperty<Brush>(new SolidColorBrush((Color)ColorConverter.ConvertFromString("#bcddee")));
        public ReactiveProperty<Brush> FiftySizeSelectedColor { get; } = new ReactiveProperty<Brush>(new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dddddd")));

        public ReactiveProperty<bool> FourtyButtonSelected { get; } = new ReactiveProperty<bool>(true);
        public ReactiveProperty<bool> FiftyButtonSelected { get; } = new ReactiveProperty<bool>(false);

        /// <summary>
        /// Starts at 40, matching FourtyButtonSelected being true.
        /// </summary>
        public ReactiveProperty<int> IconSize { get; } = new ReactiveProperty<int>(40);

        public ReactiveProperty<int> NowPageNumber { get; } = new ReactiveProperty<int>(0);

        /// <summary>
        /// ChangedEditButtonStatus swaps these between PressColor and NonPressColor; both start
        /// unpressed.
        /// </summary>
        public ReactiveProperty<Brush> EditRectButtonColor { get; } = new ReactiveProperty<Brush>(new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dddddd")));
        public ReactiveProperty<Brush> EditLassoButtonColor { get; } = new ReactiveProperty<Brush>(new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dddddd")));

        /// <summary>
        /// These are public fields, not properties. ChangedEditButtonStatus assigns these same
        /// brush instances to the edit button colors instead of creating new brushes.
        /// </summary>
        public SolidColorBrush PressColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#bcddee"));
        public SolidColorBrush NonPressColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dddddd"));

        /// <summary>
        /// Backing flags for IsSelecting and IsRecting; the IsRecting setter also locks the
        /// navigation and scaling controls.
        /// </summary>
        private bool _is_selecting;
        private bool _is_recting;

        /// <summary>
        /// _post_preview selects the text of RectImageLabel; _is_pointing backs IsPointing, whose
        /// setter has no equality guard.
        /// </summary>
        private bool _post_preview;
        private bool _is_pointing;
        /// <summary>
        /// Shared by ColorSetting, IsRecting and IsPointing. It is set when the auto-scaling status
        /// is EnableReset and cleared when it is Disable, so leaving one of those modes returns the
        /// status to EnableRun instead of Disable.
        /// </summary>
        private bool NowResetStatus;
        /// <summary>
        /// Records which edit button counts as pressed. Only ChangedEditButtonStatus writes these,
        /// and the draw commands read them to ignore a repeat click.
        /// </summary>
        private bool EditedRect = false;
        private bool EditedLasso = false;

        public ReactiveProperty<bool> AutoScalingButtonEnabled { get; } = new ReactiveProperty<bool>(true);

        /// <summary>
        /// Every change feeds ScalingButtonEnabled through the constructor subscription;
        /// ColorSetting, IsRecting and IsPointing write it.
        /// </summary>
        public ReactiveProperty<AutoScalingStatus> AutoScalingStatusType { get; } = new ReactiveProperty<AutoScalingStatus>();
        /// <summary>
        /// Derived value: true unless AutoScalingStatusType is Disable.
        /// </summary>
        public ReactiveProperty<bool> ScalingButtonEnabled { get; } = new ReactiveProperty<bool>();

        /// <summary>
        /// MainMenuFieldEnabled and ThreeOrRectEnabled always move together through
        /// SwitchingDuringCutoutMode.
        /// </summary>
        public ReactiveProperty<bool> MainMenuFieldEnabled { get; } = new ReactiveProperty<bool>(true);

        public ReactiveProperty<bool> ThreeOrRectEnabled { get; } = new ReactiveProperty<bool>(true);

        public ReactiveProperty<bool> StampCheckBoxChecked { get; } = new ReactiveProperty<bool>(false);

        public ReactiveCommand TerminateCommand { get; } = new ReactiveCommand();


        public ReactiveCommand OpenPrinovexFileCommand { get; } = new ReactiveCommand();

        public ReactiveCommand OpenProxySettingCommnad { get; } = new ReactiveCommand();
        /// <summary>
        /// 印付きファイル
        /// </summary>
        public ReactiveCommand SavePrinovexFileCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 画像を別名で保存
        /// </summary>
        public ReactiveCommand ExportFileCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// PDFページを保存 
        /// </summary>
        public ReactiveCommand SavePdfPageCommand { get; } = new ReactiveCommand();


        /// <summary>
        /// 比較画像起動
        /// </summary>
        public ReactiveCommand StartLauncherCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 比較画面から直前の画面へ戻る
        /// </summary>
        public ReactiveCommand BackPreviewCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 最大化ボタン
        /// </summary>
        public ReactiveCommand MaximizeWindowCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 最小化ボタン
        /// </summary>
        public ReactiveCommand MinimizeWindowCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// ログを出力する
        /// </summary>
        public ReactiveCommand OutPutLogCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 現在画像→前の画像へ
        /// </summary>
        public ReactiveCommand RunPreviousCommand { get; } = new ReactiveCommand();
        /// <summary>
        /// 現在画像→次の画像へ
        /// </summary>
        public ReactiveCommand RunNextCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 画像サイズにフィット
        /// </summary>
        public ReactiveCommand RunFitCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 縮尺をプルダウンで切り替え 
        /// </summary>
        public ReactiveCommand VerticalScaleChangedCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 拡縮率をプルダウンで切り替え 
        /// </summary>
        public ReactiveCommand HorizontalScaleChangedCommand { get; } = new ReactiveCommand();

        /// <summary>
        ///回転をプルダウンで切り替え 
        /// </summary>
        public ReactiveCommand RotateChangedCommand { get; } = new ReactiveCommand();

        /// <summary>
        ///自動調整ボタン押下
        /// </summary>
        public ReactiveCommand AutoScalingCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 自動調整解除ボタン
        /// </summary>
        public ReactiveCommand CancelAllAutoScalingCommand { get; } = new ReactiveCommand();

        /// <summary>
        ///差異検出を切り替え  
        /// </summary>
        public ReactiveCommand ChangeDiffCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 全てのページ差異を切り替える
        /// </summary>
        public ReactiveCommand ChangeDiffAllCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// カラー版ON/OFF切り替え
        /// </summary>
        public ReactiveCommand ColorSettingCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// アイコンサイズ切り替え
        /// </summary>
        public ReactiveCommand ButtonSizeSwitchedCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 全体表示
        /// </summary>
        public ReactiveCommand SelectWholeDisplaySettingCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 比較表示
        /// </summary>
        public ReactiveCommand SelectComparisonDisplaySettingCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 画像編集画面
        /// </summary>
        public ReactiveCommand SelectImageEditDisplaySettingCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 全てリセット
        /// </summary>
        public ReactiveCommand AllResetCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// サムネイル チェックボックスクリックされたとき（スタンプ）
        /// </summary>
        public ReactiveCommand StampSwitchedCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// ４０％ボタンクリックされたとき
        /// </summary>
        public ReactiveCommand FourtySizeCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// ５０％ボタンクリックされたとき
        /// </summary>
        public ReactiveCommand FiftySizeCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// OKボタンクリックされたとき
        /// </summary>
        public ReactiveCommand SizeChangeOKCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// Plain ICommand properties with public setters. The constructor does not assign them, and
        /// CleanUp sets most of them to null before the base cleanup.
        /// </summary>
        public ICommand OpenFileCommand { get; set; }
       
        public ICommand ShowVersionCommand { get; set; }
        public ICommand ShowSystemInfoCommand { get; set; }
        public ICommand AutoScalingSubLayerCommand { get; set; }

        public ICommand FinishDrawRectCommand { get; set; }
        public ICommand CreateRectCommand { get; set; }
        public ICommand ModeChangedCommand { get; set; }
        public ICommand DeleteRectCommand { get; set; }
        public ICommand ExecuteRectScalingCommand { get; set; }
        public ICommand CancelRectScalingCommand { get; set; }

        /// <summary>
        /// The Prism event aggregator passed to the constructor. It is used both to publish
        /// NotifyModeChange and to subscribe to NotifyCutoutFinishEvent.
        /// </summary>
        private IEventAggregator EventAggregator { get; }

        /// <summary>
        /// Wires all the derived state before returning: the screen-switch pairing, the edit
        /// commands, ScalingButtonEnabled and the reset when a cut-out finishes.
        /// </summary>
        public MainViewModel(ISystemInfoProvider systemInfoProvider, IEventAggregator eventAggregator)
        {
            EventAggregator = eventAggregator;
            // The list starts empty rather than null, so bindings to ThumbnailList see a
            // collection until CleanUp sets it to null.
            _thumbnai_list = new ObservableCollection<ThumbnailModel>();
            // The loupe rectangle starts at the origin with zero size.
            _loupe_view_box = new Rect(0, 0, 0, 0);
            // The window title is the fixed name followed by the version in parentheses, e.g.
            // "Prinovex5 ( x )".
            Title.Value = "Prinovex5 ( " + systemInfoProvider.AppVersion + " )";

            // In ReactiveProperty's default mode, subscribing delivers the current value at once.
            // This handler therefore runs immediately with false and shows the whole-page screen
            // from the start.
            IsEnabledWholeDisplay.Subscribe(_ =>
            {
                if (!IsEnabledWholeDisplay.Value)
                {
                    // Setting the other flag to true cannot enter that flag's own branch, so the
                    // two handlers do not call each other in a loop.
                    IsEnabledComparisonDisplay.Value = true;
                    IsVisibleWholeDisplay.Value = true;
                    IsVisibleComparisonDisplay.Value = false;
                    // The image-edit screen is hidden whichever of these two screens is chosen;
                    // IsEnabledImageEditDisplay has no handler here.
                    IsVisibleImageEditDisplay.Value = false;
                }
            }).AddTo(Disposables);

            // Mirror of the handler above: disabling the comparison button means the comparison
            // screen is shown.
            IsEnabledComparisonDisplay.Subscribe(_ =>
            {
                if (!IsEnabledComparisonDisplay.Value)
                {
                    IsEnabledWholeDisplay.Value = true;
                    IsVisibleWholeDisplay.Value = false;
                    IsVisibleComparisonDisplay.Value = true;
                    IsVisibleImageEditDisplay.Value = false;
                }
            }).AddTo(Disposables);

            // Attaches the handlers of the edit commands; until it runs, executing those commands
            // does nothing.
            SetUpEditCommand();

            AutoScalingStatusType.Subscribe(status =>
            {
                // Example: Disable gives false, and any other status, such as EnableRun, gives
                // true.
                ScalingButtonEnabled.Value = status != AutoScalingStatus.Disable;
            }).AddTo(Disposables);

            EventAggregator.GetEvent<NotifyCutoutFinishEvent>().Subscribe(() =>
            {
                // A finished cut-out clears both pressed edit buttons, so the next rectangle or
                // lasso click is no longer ignored.
                ChangedEditButtonStatus(false, false);
            }).AddTo(Disposables);
        }

        /// <summary>
        /// Drops the references to the external commands and the thumbnail list, then lets the base
        /// class finish. Afterwards ThumbnailList returns null.
        /// </summary>
        public override void CleanUp()
        {
            OpenFileCommand = null;
            ShowSystemInfoCommand = null;
            ShowVersionCommand = null;
            _thumbnai_list = null;
            CreateRectCommand = null;
            DeleteRectCommand = null;
            FinishDrawRectCommand = null;
            CreateRectCommand = null;
            ModeChangedCommand = null;
            DeleteRectCommand = null;
            ExecuteRectScalingCommand = null;
            CancelRectScalingCommand = null;
            base.CleanUp();
        }

        /// <summary>
        ///比較選択画面　開く
        /// </summary>
        public double LauncherMenuOpacity
        {
            get { return _launcher_menu_opacity; }
            set
            {
                // Uses an exact double comparison; the backing field declared below defaults to 0.
                if (_launcher_menu_opacity == value)
                    return;
                this._launcher_menu_opacity = value;
                RaisePropertyChanged("LauncherMenuOpacity");
            }
        }
        private double _launcher_menu_opacity;
        /// <summary>
        /// 利用者名
        /// </summary>
        public String UserName
        {
            get
            {
                return _user_name;
            }
            set
            {
                // A value equal to the current name, or one that StringEx.empty flags, is ignored,
                // so the stored name is never replaced by such a value.
                if (value == _user_name || StringEx.empty(value))
                    return;
                _user_name = value;
                // Only the display string is announced; bindings to UserName itself are not
                // notified.
                RaisePropertyChanged("WindowUserName");
            }
        }

        /// <summary>
        /// windowに表示する利用者情報
        /// </summary>
        public String WindowUserName
        {
            // Before any name is set, the field is null and the result is just the label prefix.
            get { return "ユーザー名 : " + _user_name; }
        }

        /// <summary>
        /// 利用者数
        /// </summary>
        public int UseNum
        {
            // UseNum has no getter; the value is read back only as text through WindowUseNum.
            set
            {
                if (value == this._user_num)
                    return;
                this._user_num = value;
                RaisePropertyChanged("WindowUseNum");
            }
        }

        /// <summary>
        /// windowに表示する利用者数
        /// </summary>
        public String WindowUseNum
        {
            get
            {
                StringBuilder builder = new StringBuilder("利用数 : ");
                // Negative counts mean unlimited here, but zero prints as 0: -1 gives "利用数 : 無制限"
                // and 3 gives "利用数 : 3".
                if (_user_num < 0)
                {
                    builder.Append("無制限");
                }
                else
                {
                    builder.Append(_user_num);
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// 人数制限
        /// </summary>
        public int LimitNum
        {
            // Write-only like UseNum; WindowLimitNum presents the value.
            set
            {
                if (value == this._limit_num)
                    return;
                this._limit_num = value;
                RaisePropertyChanged("WindowLimitNum");
            }
        }

        /// <summary>
        /// windowに表示する人数制限情報
        /// </summary>
        public String WindowLimitNum
        {
            get
            {
                StringBuilder builder = new StringBuilder("制限数 : ");
                // Unlike WindowUseNum, zero also counts as unlimited: 0 or -1 give "制限数 : 無制限" and
                // 5 gives "制限数 : 5".
                if (_limit_num <= 0)
                {
                    builder.Append("無制限");
                }
                else
                {
                    builder.Append(_limit_num);
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// メインウィンドウのサブテキスト
        /// </summary>
        public String MainText
        {
            get
            {
                return _main_text;
            }
            set
            {
                if (_main_text == value)
                    return;
                _main_text = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// 上書き保存有無
        /// </summary>
        public Visibility SaveConfirmVisible
        {
            get
            {
                return _save_confirm_visible;
            }
            set
            {
                if (_save_confirm_visible == value)
                    return;
                _save_confirm_visible = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// 　サムネイル表示有無
        /// </summary>
        public Visibility ThumbnailVisibility
        {
            get
            {
                // Derived from IsThumbnailViewShow, whose setter raises the change for this
                // property.
                if (IsThumbnailViewShow)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }
        public string ThumbnailText
        {
            get
            {
                if (IsThumbnailViewShow)
                {
                    // Each character is followed by a line break, so the caption stacks
                    // vertically: three characters when the list is shown, two when it is hidden.
                    return "非\r\n表\r\n示\r\n";
                }
                return "表\r\n示\r\n";
            }
        }

        public bool IsThumbnailViewShow
        {
            get
            {
                return _thumbnail_visibility;
            }
            set
            {
                if (_thumbnail_visibility == value)
                    return;
                // IsRecting and IsPointing hide the list by setting this to false while they are
                // active.
                _thumbnail_visibility = value;
                RaisePropertyChanged("ThumbnailText");
                RaisePropertyChanged("ThumbnailVisibility"); // サムネ一覧のVisibilityを連動して切替
            }
        }

        /// <summary>
        /// サムネイル一覧
        /// </summary>
        public ObservableCollection<ThumbnailModel> ThumbnailList
        {
            get
            {
                return _thumbnai_list;
            }
            set
            {
                // Empty or identical collections are ignored. ObservableCollection uses reference
                // equality, so a different instance with the same items still replaces the list.
                if (CollectionEx.empty(value) || Object.Equals(value, _thumbnai_list))
                    return;
                _thumbnai_list = value;
                RaisePropertyChanged();
            }
        }


        /// <summary>
        /// 調整後解除ボタン表示
        /// </summary>
        public Visibility CanselAllAutoScalingButton_Visibility
        {
            get
            {
                return _cansel_all_auto_scaling_button_visibility;
            }
            set
            {
                if (_cansel_all_auto_scaling_button_visibility == value)
                    return;
                _cansel_all_auto_scaling_button_visibility = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// ページ全体の表示位置・拡縮率固定 チェック状態
        /// </summary>
        public bool IsFixAllChecked
        {
            get
            {
                return _is_fixall_checked;
            }
            set
            {
                if (_is_fixall_checked == value)
                    return;
                _is_fixall_checked = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// ローディングクルクル表示
        /// </summary>
        public Visibility LoadingRingVisibility
        {
            get
            {
                // Recomputed from IsLoadingRingShow on every read.
                if (IsLoadingRingShow)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        public bool IsLoadingRingShow
        {
            get
            {
                return _loading_ring_visibility;
            }
            set
            {
                if (_loading_ring_visibility == value)
                    return;
                _loading_ring_visibility = value;
                // The view binds this flag (the ring's animation) and LoadingRingVisibility, which is derived from it.
                RaisePropertyChanged();
                RaisePropertyChanged("LoadingRingVisibility");
            }
        }

        /// <summary>
        /// プログレスリング進捗テキスト
        /// </summary>
        public string ProgresText
        {
            get
            {
                return _progres_text;
            }
            set
            {
                if (_progres_text == value)
                    return;
                _progres_text = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// pdfページ総数
        /// </summary>
        public int PdfSum
        {
            get
            {
                return _pdf_sum;
            }
            set
            {
                if (_pdf_sum == value)
                    return;
                _pdf_sum = value;
                RaisePropertyChanged();
                // The text form depends on PdfSum, so it is refreshed along with it.
                RaisePropertyChanged("WindowPdfSum");
            }
        }

        public string WindowPdfSum
        {
            get
            {
                // Example: a PdfSum of 12 reads as "/ 12".
                return "/ " + PdfSum;
            }
            set
            {
                try
                {
                    // Expects a bare integer such as "12"; Int32.Parse does not accept the
                    // getter's "/ 12" form.
                    PdfSum = Int32.Parse(value);
                }
                catch (FormatException e)
                {
                    // Unparsable text is logged and the total becomes 0. Null or out-of-range
                    // input throws ArgumentNullException or OverflowException, which this catch
                    // does not handle.
                    Log.write(e);
                    PdfSum = 0;
                }
            }
        }

        /// <summary>
        /// 選択中のページ番号
        /// </summary>
        public int PdfSelectedNo
        {
            get
            {
                return _pdf_selected_no;
            }
            set
            {
                if (_pdf_selected_no == value)
                    return;
                _pdf_selected_no = value;
                RaisePropertyChanged();
            }
        }

        public string WindowMagnifyingPower
        {
            get
            {
                // Any value of -1 or less means fit mode and shows the localized "fit" resource; a
                // value of 150 reads as "150%".
                if (MagnifyingPower <= -1)
                {
                    return (string)App.Current.FindResource("fit");
                }
                return MagnifyingPower.ToString() + "%";
            }
        }

        /// <summary>
        /// 倍率 ただし、版サイズにフィットしている時は-1
        /// </summary>
        public int MagnifyingPower
        {
            get
            {
                return _magnifying_power;
            }
            set
            {
                if (value == _magnifying_power)
                    return;
                _magnifying_power = value;
                // Only the formatted text is announced; MagnifyingPower itself raises no change.
                RaisePropertyChanged("WindowMagnifyingPower");
            }
        }

        /// <summary>
        /// ルーペ_表示領域
        /// </summary>
        public Rect LoupeViewBox
        {
            get
            {
                return _loupe_view_box;
            }
            set
            {
                // Rect equality compares position and size, so an identical box is ignored.
                if (_loupe_view_box == value)
                    return;
                _loupe_view_box = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// 差異分析オプション_差異検出有無.
        /// </summary>
        private float _diff_option_threshold;

        /// <summary>
        /// Called with the new threshold before PropertyChanged is raised, so a listener gets the
        /// value before the bindings update.
        /// </summary>
        public Action<float> DiffThresholdOptionValueChanged;

        /// <summary>
        /// 差異分析オプション_差異検出有無.
        /// </summary>
        public float DiffOptionThreshold
        {
            get { return _diff_option_threshold; }
            set
            {
                // Uses an exact float comparison: any different value, however small the
                // difference, fires both the callback and the notification.
                if (_diff_option_threshold == value)
                    return;
                _diff_option_threshold = value;
                DiffThresholdOptionValueChanged?.Invoke(_diff_option_threshold);
                RaisePropertyChanged();
            }
        }

        public Action<int> CoverLevelValueChanged;

        /// <summary>
        /// 最大化ボタン
        /// </summary>
        public string MaximizeButtonImageSource
        {
            get
            {
                return _maximize_button_image_source;
            }
            set
            {
                if (value == _maximize_button_image_source)
                    return;
                _maximize_button_image_source = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// 前の画像へボタン
        /// </summary>
        public bool IsEnabledPrevious
        {
            get { return _is_enabled_previous; }
            set
            {
                if (_is_enabled_previous == value)
                    return;
                _is_enabled_previous = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// 次の画像へボタン
        /// </summary>
        public bool IsEnabledNext
        {
            get { return _is_enabled_next; }
            set
            {
                if (_is_enabled_next == value)
                    return;
                _is_enabled_next = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// PID一覧実行不可
        /// </summary>
        public bool IsEnabledPageText
        {
            get { return _is_enabled_page_text; }
            set
            {
                if (_is_enabled_page_text == value)
                    return;
                _is_enabled_page_text = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// 起動前ファイル名称
        /// </summary>
        public string PrevFileName
        {
            get { return _prev_file_name; }
            set
            {
                if (_prev_file_name == value)
                    return;
                _prev_file_name = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// 起動後ファイル名称
        /// </summary>
        public string PostFileName
        {
            get { return _post_file_name; }
            set
            {
                if (_post_file_name == value)
                    return;
                _post_file_name = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// メインメニュー制御
        /// </summary>
        public bool IsEnabledMainMenuControl
        {
            get { return _enable_main_menu; }
            set
            {
                if (_enable_main_menu == value)
                    return;
                _enable_main_menu = value;
                RaisePropertyChanged();
            }
        }

        public bool IsEnabledFile
        {
            get { return _enabled_file; }
            set
            {
                if (_enabled_file == value)
                    return;

                _enabled_file = value;
                RaisePropertyChanged();
            }
        }
        public bool IsEnabledScaling
        {
            get { return _enable_scaling; }
            set
            {
                if (_enable_scaling == value)
                    return;

                _enable_scaling = value;
                RaisePropertyChanged();
            }
        }

        public bool AutoScalingSublayerUserEnabled
        {
            get { return _enable_scalingsublayeruser; }
            set
            {
                if (_enable_scalingsublayeruser == value)
                    return;

                _enable_scalingsublayeruser = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// 自動調整非固定 図形
        /// </summary>
        public PointCollection ScalingButtonArrow
        {
            get
            {
                return _scaling_button_arrow;
            }
            set
            {
                // Compared by reference, so a new collection with the same points still replaces
                // it. The initial points (0,0), (5,5) and (10,0) trace a V that points down, since
                // y grows downward in WPF.
                if (_scaling_button_arrow == value)
                    return;
                _scaling_button_arrow = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        ///カラーロード表示
        /// </summary>
        public Visibility ColorSettingLoadingVisibility
        {
            get
            {
                // Visible while color setting is on; ColorSettingIconVisibility is its inverse.
                if (ColorSetting)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// カラー表示テキスト
        /// </summary>
        public string ColorSettingText
        {
            get
            {
                // The resource keys are looked up on each read, and FindResource throws if a key
                // is missing.
                if (ColorSetting)
                {
                    return (string)App.Current.FindResource("canncel_change"); // 変更をキャンセル
                }
                return (string)App.Current.FindResource("color");
            }
        }

        /// <summary>
        /// カラー設定状況
        /// </summary>
        public bool ColorSetting
        {
            get
            {
                return _color_setting;
            }
            set
            {
                if (_color_setting == value)
                    return;
                _color_setting = value;
                // Color setting and scaling exclude each other: turning color on disables scaling,
                // and turning it off enables scaling again.
                IsEnabledScaling = !value; // 自動調整ボタン有効化
                // The status rule shared with IsRecting and IsPointing. From EnableReset, turning
                // color on sets NowResetStatus and gives EnableSubLayerUserRun, and turning it off
                // later finds the flag set and gives EnableRun. Starting from Disable clears the
                // flag, so on gives EnableSubLayerUserRun and off returns to Disable.
                if (AutoScalingStatusType.Value == AutoScalingStatus.EnableReset)
                {
                    NowResetStatus = true;
                    AutoScalingStatusType.Value = value ? AutoScalingStatus.EnableSubLayerUserRun : AutoScalingStatus.EnableRun;
                }
                else
                {
                    if (AutoScalingStatusType.Value == AutoScalingStatus.Disable)
                    {
                        // Reaching Disable clears the shared flag, so later changes fall back to
                        // Disable instead of EnableRun.
                        NowResetStatus = false;
                    }
                    if (NowResetStatus)
                    {
                        AutoScalingStatusType.Value = value ? AutoScalingStatus.EnableSubLayerUserRun : AutoScalingStatus.EnableRun;
                    }
                    else
                    {
                        AutoScalingStatusType.Value = value ? AutoScalingStatus.EnableSubLayerUserRun : AutoScalingStatus.Disable;
                    }
                }

                // The color flag itself is not announced; only the three properties derived from
                // it are.
                RaisePropertyChanged("ColorSettingLoadingVisibility");
                RaisePropertyChanged("ColorSettingIconVisibility");
                RaisePropertyChanged("ColorSettingText");
            }
        }



        /// <summary>
        /// カラー設定表示状況
        /// </summary>
        public Visibility ColorSettingIconVisibility
        {
            get
            {
                if (_color_setting)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// コントロールキーが押されているかどうか
        /// </summary>
        public bool IsCtrlKeyDown
        {
            get
            {
                return _is_ctrlkey_down;
            }
            set
            {
                if (_is_ctrlkey_down == value)
                    return;
                // No PropertyChanged is raised, so bindings do not see updates to this flag.
                _is_ctrlkey_down = value;
            }
        }

        /// <summary>
        /// mainWindowがアクティブかどうか
        /// </summary>
        public bool IsActiveMainWindow
        {
            get
            {
                return _is_active_mainwindow;
            }
            set
            {
                if (_is_active_mainwindow == value)
                    return;
                // Like IsCtrlKeyDown, the value is stored without any change notification.
                _is_active_mainwindow = value;
            }
        }

        /// <summary>
        /// ズーム表示
        /// </summary>
        public Visibility ZoomImageVisibility
        {
            get
            {
                return _zoom_Image_visibility;
            }
            set
            {
                if (_zoom_Image_visibility == value)
                    return;
                _zoom_Image_visibility = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// ルーぺの表示
        /// </summary>
        public Visibility MagnifierPointVisibility
        {
            get
            {
                return _magnifier_point_visibility;
            }
            set
            {
                if (_magnifier_point_visibility == value)
                    return;
                _magnifier_point_visibility = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        ///　ルーペ色
        /// </summary>
        private SolidColorBrush _magnifier_point_color;
        /// <summary>
        ///　スタンプ状態
        /// </summary>
        private StampStatus _stamp_status;

        /// <summary>
        ///　ルーペ色
        /// </summary>
        public SolidColorBrush MagnifierPointColor
        {
            get
            {
                return _magnifier_point_color;
            }
            set
            {
                // Brush instances are compared by reference.
                if (_magnifier_point_color == value)
                    return;
                _magnifier_point_color = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Viewboxの幅
        /// </summary>
        public double ViewboxWidth
        {
            get
            {
                return _width;
            }
            set
            {
                // There is no equality guard: every assignment raises a change, even with the same
                // size.
                _width = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Viewboxの高さ
        /// </summary>
        public double ViewboxHeight
        {
            get
            {
                return _height;
            }
            set
            {
                _height = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// スタンプの状態
        /// </summary>
        public StampStatus StampStatus
        {
            get
            {
                return _stamp_status;
            }
            set
            {
                if (_stamp_status == value)
                    return;
                _stamp_status = value;
                // StampStatusText is derived from the status, so it is refreshed as well.
                RaisePropertyChanged();
                Console.WriteLine("_stamp_status is changed.");
                RaisePropertyChanged("StampStatusText");
            }
        }

        public string StampStatusText
        {
            get
            {
                // Only StampStatus.Null shows the "nothing" text; every other status shows
                // "add_or_delete".
                if (_stamp_status == StampStatus.Null)
                {
                    return (string)App.Current.FindResource("nothing"); // 未設定
                }
                else
                {
                    return (string)App.Current.FindResource("add_or_delete"); // 追加-削除
                }
            }
            // Writes are accepted and discarded, so a two-way binding cannot change the text.
            set { }
        }


        public Visibility PrevCompareVisibility
        {
            get
            {
                return _prev_compare_visibility;
            }
            set
            {
                if (_prev_compare_visibility == value)
                    return;
                _prev_compare_visibility = value;
                RaisePropertyChanged();
            }
        }

        public Visibility PostCompareVisibility
        {
            get
            {
                return _post_compare_visibility;
            }
            set
            {
                if (_post_compare_visibility == value)
                    return;
                _post_compare_visibility = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// There is no initializer, and the default Visibility value is Visible, so the main canvas
        /// starts shown.
        /// </summary>
        private Visibility _main_canvas_visibility;
        public Visibility MainCanvasVisibility
        {
            get
            {
                return _main_canvas_visibility;
            }
            set
            {
                if (_main_canvas_visibility == value)
                    return;
                _main_canvas_visibility = value;
                RaisePropertyChanged();
            }
        }

        private BitmapImage _prev_compare_source;
        private BitmapImage _post_compare_source;

        public BitmapImage PrevCompareSource
        {
            get
            {
                return _prev_compare_source;
            }

            set
            {
                // Unlike the hand-written guards elsewhere, these two setters go through the base
                // class's SetProperty.
                SetProperty(ref _prev_compare_source, value);
            }
        }

        public BitmapImage PostCompareSource
        {
            get
            {
                return _post_compare_source;
            }

            set
            {
                SetProperty(ref _post_compare_source, value);
            }
        }

        public bool IsEnabledRectCreate
        {
            get
            {
                return _is_enabled_rect_create;
            }
            set
            {
                if (_is_enabled_rect_create == value)
                    return;
                _is_enabled_rect_create = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// A plain guarded flag; unlike IsRecting, it changes nothing else.
        /// </summary>
        public bool IsSelecting
        {
            get
            {
                return _is_selecting;
            }
            set
            {
                if (_is_selecting == value)
                    return;
                _is_selecting = value;
                RaisePropertyChanged();
            }
        }

        public bool IsRecting
        {
            get
            {
                return _is_recting;
            }
            set
            {
                if (_is_recting == value)
                    return;
                _is_recting = value;
                // While a rectangle is in progress, page navigation, rectangle creation, the
                // thumbnail list, and the file and scaling controls are all switched off. They are
                // switched back on when it ends.
                IsEnabledPrevious = !value;
                IsEnabledNext = !value;
                IsEnabledPageText = !value;
                IsEnabledRectCreate = !value;
                IsThumbnailViewShow = !value;
                IsEnabledFile = !value;
                IsEnabledScaling = !value;
                // The same auto-scaling status rule as in ColorSetting, using the shared
                // NowResetStatus flag.
                if (AutoScalingStatusType.Value == AutoScalingStatus.EnableReset)
                {
                    NowResetStatus = true;
                    AutoScalingStatusType.Value = value ? AutoScalingStatus.EnableSubLayerUserRun : AutoScalingStatus.EnableRun;
                }
                else
                {
                    if (AutoScalingStatusType.Value == AutoScalingStatus.Disable)
                    {
                        NowResetStatus = false;
                    }
                    if (NowResetStatus)
                    {
                        AutoScalingStatusType.Value = value ? AutoScalingStatus.EnableSubLayerUserRun : AutoScalingStatus.EnableRun;
                    }
                    else
                    {
                        AutoScalingStatusType.Value = value ? AutoScalingStatus.EnableSubLayerUserRun : AutoScalingStatus.Disable;
                    }
                }
                // Sub-layer user auto-scaling is toggled here, but not in ColorSetting or
                // IsPointing.
                AutoScalingSublayerUserEnabled = !value;
                // IsRecting is announced only after all the dependent properties have been
                // updated.
                RaisePropertyChanged();
            }
        }


        /// <summary>
        /// Not touched by IsRecting or IsPointing, which drive IsEnabledRectCreate instead.
        /// </summary>
        public bool IsEnabledCreateRect
        {
            get
            {
                return _is_enabled_create_rect;
            }
            set
            {
                if (_is_enabled_create_rect == value)
                    return;
                _is_enabled_create_rect = value;
                RaisePropertyChanged();
            }
        }

        public string RectImageLabel
        {
            get
            {
                // Labels the rectangle image: false shows "変更前" (before the change) and true shows
                // "変更後" (after the change).
                if (!PostPreview)
                {
                    return "変更前";
                }
                else
                {
                    return "変更後";
                }
            }
        }

        public bool PostPreview
        {
            get
            {
                return _post_preview;
            }
            set
            {
                if (_post_preview == value)
                    return;
                _post_preview = value;
                // Only the label is announced; PostPreview raises no change for itself.
                RaisePropertyChanged("RectImageLabel");
            }
        }

        public string PointLeftButtonContent
        {
            get
            {
                return _point_left_button_content;
            }
            set
            {
                if (value == _point_left_button_content)
                    return;
                _point_left_button_content = value;
                RaisePropertyChanged();
            }
        }


        public string PointRightButtonContent
        {
            get
            {
                return _point_right_button_content;
            }
            set
            {
                if (value == _point_right_button_content)
                    return;
                _point_right_button_content = value;
                RaisePropertyChanged();
            }
        }

        public bool IsPointing
        {
            get
            {
                return _is_pointing;
            }
            set
            {
                // There is no equality guard, so assigning the same value again reruns all the
                // updates below, including the status rule.
                _is_pointing = value;
                // Locks the same navigation, creation, thumbnail and file controls as IsRecting;
                // whichever of the two is set last decides their state.
                IsEnabledPrevious = !value;
                IsEnabledNext = !value;
                IsEnabledPageText = !value;
                IsEnabledRectCreate = !value;
                IsThumbnailViewShow = !value;
                IsEnabledFile = !value;

                //3点調整ボタン制御
                IsEnabledScaling = !value;
                // The same status rule as in ColorSetting and IsRecting, with the same shared
                // NowResetStatus.
                if (AutoScalingStatusType.Value == AutoScalingStatus.EnableReset)
                {
                    NowResetStatus = true;
                    AutoScalingStatusType.Value = value ? AutoScalingStatus.EnableSubLayerUserRun : AutoScalingStatus.EnableRun;
                }
                else
                {
                    if (AutoScalingStatusType.Value == AutoScalingStatus.Disable)
                    {
                        NowResetStatus = false;
                    }
                    if (NowResetStatus)
                    {
                        AutoScalingStatusType.Value = value ? AutoScalingStatus.EnableSubLayerUserRun : AutoScalingStatus.EnableRun;
                    }
                    else
                    {
                        AutoScalingStatusType.Value = value ? AutoScalingStatus.EnableSubLayerUserRun : AutoScalingStatus.Disable;
                    }
                }
                // Both comparison overlays are shown only while pointing. IsPointing raises no
                // PropertyChanged for itself; only the properties it sets do.
                var scaling_visibility = value ? Visibility.Visible : Visibility.Collapsed;
                PrevCompareVisibility = scaling_visibility;
                PostCompareVisibility = scaling_visibility;
            }
        }


        private static bool IsTextAllowed(String text)
        {
            // The pattern matches any run of characters other than digits, dot and minus, so text
            // passes only if it contains none: "12.5" and "-3" pass, "1a" fails. Only the
            // characters are checked, so "1.2.3" also passes, and an empty string passes because
            // nothing matches.
            Regex reg = new Regex("[^0-9.-]+"); // 半角数字以外を示す
            return !reg.IsMatch(text);
        }

        /// <summary>
        /// ボタンに押されているか否かを振り分けするメソッド
        /// </summary>
        /// <param name="checked_rect"></param>
        /// <param name="checked_lasso"></param>
        private void ChangedEditButtonStatus(bool checked_rect, bool checked_lasso)
        {
            // Both flags false means neither edit button is pressed; the draw commands check these
            // flags to ignore repeat clicks.
            this.EditedRect = checked_rect;
            this.EditedLasso = checked_lasso;

            // Assigns the shared PressColor or NonPressColor instances.
            this.EditRectButtonColor.Value = checked_rect ? PressColor : NonPressColor;
            this.EditLassoButtonColor.Value = checked_lasso ? PressColor : NonPressColor;
        }

        //**編集ボタンのコマンドプロパティ．
        private void SetUpEditCommand()
        {
            DrawRectCommand.Subscribe(() =>
            {
                // A second click while the rectangle button is already pressed does nothing, so
                // the mode event is not published twice.
                if (EditedRect)
                {
                    return;
                }
                ChangedEditButtonStatus(true, false);

                // The rectangle button publishes EditType.ScalingRect, and the lasso button below
                // publishes EditType.DrawRect.
                EventAggregator.GetEvent<NotifyModeChange>().Publish(EditType.ScalingRect);
                // Disables the main menu and the three-point and rectangle controls while editing;
                // in this class only MergeCommand enables them again.
                SwitchingDuringCutoutMode(false);
                DisplayImageType.Value = Model.Types.DisplayImageType.Diff;
            });

            DrawLessoCommand.Subscribe(() =>
            {
                if (EditedLasso)
                {
                    return;
                }
                ChangedEditButtonStatus(false, true);

                EventAggregator.GetEvent<NotifyModeChange>().Publish(EditType.DrawRect);
                SwitchingDuringCutoutMode(false);
                DisplayImageType.Value = Model.Types.DisplayImageType.Diff;
            });

            DrawCancelCommand.Subscribe(() =>
            {
                // There is no pressed-state guard: cancel always clears both buttons and publishes
                // RectCancel.
                ChangedEditButtonStatus(false, false);

                EventAggregator.GetEvent<NotifyModeChange>().Publish(EditType.RectCancel);
                DisplayImageType.Value = Model.Types.DisplayImageType.Diff;
            });

            MergeCommand.Subscribe(() =>
             {
                 //切り取りしますか？みたいなダイアログ.
                 bool dialog = ConfirmPresenter.runConfirm(((String)App.Current.FindResource("finish_cut")), (String)App.Current.FindResource("confirm"), ConfirmType.YesNo, true);

                 // When runConfirm returns true, the handler ends here and publishes nothing;
                 // false continues to the merge.
                 if (dialog)
                 {
                     return;
                 };


                 // After RectMerge is published, the menus are enabled again and both edit buttons
                 // are released.
                 EventAggregator.GetEvent<NotifyModeChange>().Publish(EditType.RectMerge);
                 SwitchingDuringCutoutMode(true);
                 DisplayImageType.Value = Model.Types.DisplayImageType.Diff;
                 ChangedEditButtonStatus(false, false);
             });

            AdsorpCommand.Subscribe(() =>
            {
                // Each run creates a new brush and sets the magnet-on image; nothing in this
                // handler switches them back.
                AdsorpButtonColor.Value = new SolidColorBrush(Colors.LightGreen);
                AdsorpButtonImage.Value = "/Resources/EditImage/magnet-on.png";

                EventAggregator.GetEvent<NotifyModeChange>().Publish(EditType.ModeAdsorption);

                DisplayImageType.Value = Model.Types.DisplayImageType.Diff;
            });
        }

        public void SwitchingDuringCutoutMode(bool display)
        {
            // A single flag drives both controls: false while a rectangle or lasso is being drawn,
            // true after a merge.
            ThreeOrRectEnabled.Value = display;
            MainMenuFieldEnabled.Value = display;
        }

        /// <summary>
        /// A plain auto-property: assigning a cursor raises no change notification.
        /// </summary>
        public System.Windows.Input.Cursor EditCanvasCursor { get; set; }
    }
}
