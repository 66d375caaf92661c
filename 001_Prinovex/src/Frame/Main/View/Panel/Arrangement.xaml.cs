/*
 * Hosts a WPF panel that scales a width and a height by percentages and reports the resulting
 * pixel sizes through bindable commands. Each axis keeps a percent, a current pixel value and an
 * original pixel value. A new percent is clamped, then the pixel value is recomputed as
 * percent/100 of the original, and the axis command is executed with it. The two TextUpDown
 * controls call back into the panel through delegates to step or set the percent. While the axes
 * are connected, a change to either axis is copied to the other, and the horizontal control is
 * disabled.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Prinovex.Frame.Main.View.Panel
{
    /// <summary>
    /// Arrangement.xaml の相互作用ロジック
    /// </summary>
    public partial class Arrangement : UserControl
    {
        /// <summary>
        /// Percent bounds used by updateValue. Reaching either bound disables the matching step
        /// button.
        /// </summary>
        private static readonly int MAX_PERCENT = 300;
        private static readonly int MIN_PERCENT = 1;

        /// <summary>
        /// Step sizes for the two increment levels, which getRateOfChange picks between. They
        /// default to 1 and 10, and onIncDecSelectionChanged rewrites them together.
        /// </summary>
        private static readonly DependencyProperty Level1RateOfChangeProperty = DependencyProperty.Register("Level1RateOfChange", typeof(double), typeof(Arrangement), new FrameworkPropertyMetadata(1.0));
        private static readonly DependencyProperty Level2RateOfChangeProperty = DependencyProperty.Register("Level2RateOfChange", typeof(double), typeof(Arrangement), new FrameworkPropertyMetadata(10.0));
        /// <summary>
        /// The current pixel size sent through the update commands. It is always derived from the
        /// matching Org value and the axis percent.
        /// </summary>
        public static readonly DependencyProperty HorizontalPixelProperty = DependencyProperty.Register("HorizontalPixel", typeof(int), typeof(Arrangement), new FrameworkPropertyMetadata(100));
        public static readonly DependencyProperty VerticalPixelProperty = DependencyProperty.Register("VerticalPixel", typeof(int), typeof(Arrangement), new FrameworkPropertyMetadata(100));
        /// <summary>
        /// The reference size that the percentages are taken from, so 100% gives back exactly this
        /// value.
        /// </summary>
        public static readonly DependencyProperty HorizontalOrgPixelProperty = DependencyProperty.Register("HorizontalOrgPixel", typeof(int), typeof(Arrangement), new FrameworkPropertyMetadata(100));
        public static readonly DependencyProperty VerticalOrgPixelProperty = DependencyProperty.Register("VerticalOrgPixel", typeof(int), typeof(Arrangement), new FrameworkPropertyMetadata(100));
        /// <summary>
        /// Commands receive the new pixel count as an int parameter. CanExecute is queried with
        /// null, not with that value.
        /// </summary>
        public static readonly DependencyProperty HorizontalValueUpdateCommandProperty = DependencyProperty.Register("HorizontalValueUpdateCommand", typeof(ICommand), typeof(Arrangement), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
        public static readonly DependencyProperty VerticalValueUpdateCommandProperty = DependencyProperty.Register("VerticalValueUpdateCommand", typeof(ICommand), typeof(Arrangement), new FrameworkPropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// The last accepted percent per axis, kept after clamping. The step callbacks add to or
        /// subtract from these values.
        /// </summary>
        private double HorizontalPercent { get; set; } = 100;
        private double VerticalPercent { get; set; } = 100;
        private bool _is_connect = false;

        public Arrangement()
        {
            // initValue must run after setupEvent and InitializeComponent, because it touches the
            // named child controls and the connect state.
            InitializeComponent();
            setupEvent();
            initValue();
        }

        private double Level1RateOfChange
        {
            get { return (double)GetValue(Level1RateOfChangeProperty); }
            set { SetValue(Level1RateOfChangeProperty, value); }
        }

        private double Level2RateOfChange
        {
            get { return (double)GetValue(Level2RateOfChangeProperty); }
            set { SetValue(Level2RateOfChangeProperty, value); }
        }
        /// <summary>
        /// 値をセット
        /// </summary>
        public int HorizontalPixel
        {
            get { return (int)GetValue(HorizontalPixelProperty); }
            set { SetValue(HorizontalPixelProperty, value); }
        }
        /// <summary>
        /// 値をセット
        /// </summary>
        public int VerticalPixel
        {
            get { return (int)GetValue(VerticalPixelProperty); }
            set { SetValue(VerticalPixelProperty, value); }
        }
        /// <summary>
        /// オリジナル値
        /// </summary>
        public int HorizontalOrgPixel
        {
            get { return (int)GetValue(HorizontalOrgPixelProperty); }
            set { SetValue(HorizontalOrgPixelProperty, value); }
        }
        /// <summary>
        /// オリジナル値
        /// </summary>
        public int VerticalOrgPixel
        {
            get { return (int)GetValue(VerticalOrgPixelProperty); }
            set { SetValue(VerticalOrgPixelProperty, value); }
        }
        /// <summary>
        /// 値更新コマンド
        /// </summary>
        public ICommand HorizontalValueUpdateCommand
        {
            get { return (ICommand)GetValue(HorizontalValueUpdateCommandProperty); }
            set { SetValue(HorizontalValueUpdateCommandProperty, value); }
        }
        /// <summary>
        /// 値更新コマンド
        /// </summary>
        public ICommand VerticalValueUpdateCommand
        {
            get { return (ICommand)GetValue(VerticalValueUpdateCommandProperty); }
            set { SetValue(VerticalValueUpdateCommandProperty, value); }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void initValue()
        {
            // 接続する
            IsConnect = true;

            // 100%を初期値とする
            HorizontalPixel = HorizontalOrgPixel;
            // Only the horizontal command is not executed here. The pixel values are assigned
            // directly from the originals, with no clamping or command call.
            HorizontalPercent = 100;
            HorizontalTextUpDown.reset(100);

            // Selects the third entry of the step-size combo box as the starting step.
            IncDecComboBox.SelectedIndex = 2;

            VerticalPixel = VerticalOrgPixel;
            VerticalPercent = 100;
            VerticalTextUpDown.reset(100);
        }

        /// <summary>
        /// サイズフォームの値を再セットする
        /// サイズフォームでペイン値を更新したら呼ばないと
        /// 値が連動(接続)している時に問題が出る
        /// </summary>
        public void setupFromSizeForm()
        {
            // The pixels are first reset to the originals, so the next lines scale from the
            // original size rather than compounding on an already scaled value.
            VerticalPixel = VerticalOrgPixel;
            HorizontalPixel = HorizontalOrgPixel;
            VerticalPercent = VerticalTextUpDown.getPercent();
            HorizontalPercent = HorizontalTextUpDown.getPercent();
            // Values are truncated toward zero and not clamped here. For example, a percent of 150
            // and an original of 200 give 300, while 33 and 250 give 82 (82.5 truncated).
            VerticalPixel = (int)(VerticalPercent / 100 * VerticalPixel);
            HorizontalPixel = (int)(HorizontalPercent / 100 * HorizontalPixel);

            // 更新値をセットして呼ぶ
            if (VerticalValueUpdateCommand != null && VerticalValueUpdateCommand.CanExecute(null))
            {
                VerticalValueUpdateCommand.Execute(VerticalPixel);
            }
            if (HorizontalValueUpdateCommand != null && HorizontalValueUpdateCommand.CanExecute(null))
            {
                HorizontalValueUpdateCommand.Execute(HorizontalPixel);
            }
        }

        /// <summary>
        /// テキストの値を更新
        /// </summary>
        public void UpdateTextValue(double width, double height)
        {
            // パーセントのテキストを更新
            HorizontalTextUpDown.updateText(width);
            // The text controls are set first. The following updates pass false, so neither axis
            // is copied to the other, but both commands still run with clamped values.
            VerticalTextUpDown.updateText(height);
            updateHorizontalValue(width, false);
            updateVerticalValue(height, false);
        }



        /// <summary>
        /// テキストの値を更新
        /// 画面の値だけ更新する場合
        /// </summary>
        public void UpdateTextOnlyValue(double width, double height)
        {
            // パーセントのテキストを更新
            HorizontalTextUpDown.updateText(width);
            // Only the displayed text and the stored percents change. The pixel properties keep
            // their old values, and no command is executed.
            VerticalTextUpDown.updateText(height);
            this.HorizontalPercent = width;
            this.VerticalPercent = height;
        }



        /// <summary>
        /// イベント類をセットアップ
        /// </summary>
        private void setupEvent()
        {
            // 水平方向
            HorizontalTextUpDown.OnIncreaseValue = (level) =>
            {
                // The level passed by the control picks the step size. The returned percent is the
                // value after clamping, not the raw sum.
                updateHorizontalValue(HorizontalPercent + getRateOfChange(level), IsConnect);
                return HorizontalPercent;
            };
            HorizontalTextUpDown.OnDecreaseValue = (level) =>
            {
                updateHorizontalValue(HorizontalPercent - getRateOfChange(level), IsConnect);
                return HorizontalPercent;
            };

            // A directly typed value goes through the same clamping path as the step buttons.
            HorizontalTextUpDown.OnUpdateValue = (value) =>
            {
                updateHorizontalValue(value, IsConnect);
                return HorizontalPercent;
            };

            // 垂直方向
            VerticalTextUpDown.OnIncreaseValue = (level) =>
            {
                updateVerticalValue(VerticalPercent + getRateOfChange(level), IsConnect);
                return VerticalPercent;
            };
            VerticalTextUpDown.OnDecreaseValue = (level) =>
            {
                updateVerticalValue(VerticalPercent - getRateOfChange(level), IsConnect);
                return VerticalPercent;
            };
            VerticalTextUpDown.OnUpdateValue = (value) =>
            {
                updateVerticalValue(value, IsConnect);
                return VerticalPercent;
            };

            // 接続ボタン
            ConnectButton.OnConnectChanged = (check) =>
            {
                // Switching the connect state only affects later edits. The two axes are not
                // resynchronized when connect is turned on.
                IsConnect = check;
            };

        }

        /// <summary>
        /// 値を更新
        /// </summary>
        /// <param name="percent">更新値</param>
        /// <param name="update_vertical">垂直方向の値も更新するか</param>
        private void updateHorizontalValue(double percent, bool update_vertical)
        {
            // A local copy is used because a property cannot be passed by ref.
            int pixel = HorizontalPixel;
            updateValue(ref percent, HorizontalTextUpDown, ref pixel, HorizontalOrgPixel, HorizontalValueUpdateCommand);
            Trace.WriteLine(string.Format("横方向の倍率: {0}, {1}", pixel, HorizontalOrgPixel));
            // The percent was clamped inside updateValue, so the stored value always lies between
            // 1 and 300.
            HorizontalPercent = percent;
            HorizontalPixel = pixel;

            // The linked call passes false, which stops the two axes from updating each other in
            // an endless loop. The other axis's text then shows the clamped percent.
            if(update_vertical)
            {
                updateVerticalValue(percent, false);
                VerticalTextUpDown.updateText(percent);
            }
        }

        /// <summary>
        /// 値を更新
        /// </summary>
        /// <param name="percent">更新値</param>
        /// <param name="update_horizontal">水平方向の値も更新するか</param>
        private void updateVerticalValue(double percent, bool update_horizontal)
        {
            // This mirrors updateHorizontalValue. When connected, it is the vertical control that
            // drives both axes, because the horizontal one is disabled.
            int pixel = VerticalPixel;
            updateValue(ref percent, VerticalTextUpDown, ref pixel, VerticalOrgPixel, VerticalValueUpdateCommand);
            VerticalPercent = percent;
            VerticalPixel = pixel;

            // The horizontal axis takes the already clamped vertical percent, so both axes end at
            // the same percentage.
            if (update_horizontal)
            {
                updateHorizontalValue(percent, false);
                HorizontalTextUpDown.updateText(percent);
            }
        }

        /// <summary>
        /// 値を更新
        /// </summary>
        /// <param name="new_percent">ターゲットのパーセント</param>
        /// <param name="text_updown">更新対象</param>
        /// <param name="pixel_store">結果値を格納する</param>
        /// <param name="org_pixel">オリジナルのピクセル</param>
        /// <param name="update_command">値を更新するためのコマンド</param>
        private static void updateValue(ref double new_percent, TextUpDown text_updown, ref int pixel_store, int org_pixel, ICommand update_command)
        {
            // Both buttons are enabled again unless a bound is hit. For example, 295 + 10 = 305 is
            // clamped to 300 and disables Up, while 0.5 becomes 1 and disables Down.
            bool increase = true;
            bool decrease = true;
            // The bounds are inclusive, so landing exactly on 300 or 1 also disables the matching
            // button.
            if (new_percent >= MAX_PERCENT)
            {
                new_percent = MAX_PERCENT;
                increase = false;
            }
            else if (new_percent <= MIN_PERCENT)
            {
                new_percent = MIN_PERCENT;
                decrease = false;
            }
            text_updown.TextBoxButton.UpButton.IsEnabled = increase;
            text_updown.TextBoxButton.DownButton.IsEnabled = decrease;

            // フレームを更新
            pixel_store = (int)((new_percent) / 100 * org_pixel);

            // 更新値をセットして呼ぶ
            if (update_command != null && update_command.CanExecute(null))
            {
                update_command.Execute(pixel_store);
            }
        }

        /// <summary>
        /// 変動幅を取得する
        /// </summary>
        private double getRateOfChange(int level)
        {
            // Level 0 selects the small step, and any other level selects the large one.
            if (level == 0)
            {
                return Level1RateOfChange;
            }
            return Level2RateOfChange;
        }

        /// <summary>
        /// 変動幅のコンボボックスが変更された場合
        /// </summary>
        private void onIncDecSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The handler returns early when nothing is selected or the item text does not parse
            // as a number, which leaves the current step sizes in place.
            var selected = (ComboBoxItem)IncDecComboBox.SelectedItem;
            if (selected == null)
            {
                return;
            }
            double rate = 0;
            if (!double.TryParse((string)selected.Content, out rate))
            {
                return;
            }
            // The large step is always ten times the small one. For example, an item "5" gives
            // steps of 5 and 50.
            Level1RateOfChange = rate;
            Level2RateOfChange = rate * 10;
        }

        /// <summary>
        /// The setter acts only on an actual change. It keeps the connect button's check state in
        /// step and disables horizontal editing while the axes are linked. Because the field starts
        /// false, the first assignment of true in initValue always applies.
        /// </summary>
        private bool IsConnect
        {
            get { return _is_connect; }
            set
            {
                if (_is_connect == value)
                {
                    return;
                }
                _is_connect = value;

                ConnectButton.setCheckStatus(value);
                HorizontalTextUpDown.IsEnabled = !value;
            }
        }
    }
}
