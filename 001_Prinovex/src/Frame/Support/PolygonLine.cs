/*
 * Repeat button that speeds up while held. Each Click, the first and every repeat, shortens the
 * repeat gap, and from the tenth click the level passed to OnNotifyClickEvent becomes 1. Pressing
 * or releasing resets the count, level and gap.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace Prinovex.Frame.Support
{
    /// <summary>
    /// 多角形ボタン
    /// </summary>
    public class PolygonLine : RepeatButton
    {
        public static readonly DependencyProperty IsUpProperty = DependencyProperty.Register("IsUp", typeof(bool), typeof(PolygonLine), new FrameworkPropertyMetadata(true));

        public PolygonLine()
        {

            // Both the wait before repeating and the starting gap between repeats are 500 ms.
            Delay = 500;
            Interval = 500;

            Click += onClick;
        }

        static PolygonLine()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PolygonLine), new FrameworkPropertyMetadata(typeof(PolygonLine)));
        }

        /// <summary>
        /// クリック時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void onClick(object sender, RoutedEventArgs e)
        {
            IntervalCount++;

            // The first nine clicks each cut 40 ms, e.g. 500 to 460 after one and 140 after nine;
            // the gap then stays at 140.
            if (IntervalCount < 10)
            {
                Interval -= 40;
            }
            else
            {
                Level = 1;
            }

            // Subscribers receive 0 until the tenth click of a hold, then 1.
            if (OnNotifyClickEvent != null) { OnNotifyClickEvent(Level); }            
        }

        /// <summary>
        /// Runs on both press and release, so each new hold starts again at 500 ms and level 0.
        /// </summary>
        protected override void OnIsPressedChanged(DependencyPropertyChangedEventArgs e)
        {
            //押下状態が変わった場合初期化
            Level = 0;
            IntervalCount = 0;
            Interval = 500;

            base.OnIsPressedChanged(e);
        }

        public bool IsUp
        {
            get { return (bool)GetValue(IsUpProperty); }
            set { SetValue(IsUpProperty, value); }
        }

        public Action<int> OnNotifyClickEvent { get; set; }

        /// <summary>
        /// クリック時の倍率
        /// </summary>
        private int Level { get; set; } = 0;

        /// <summary>
        /// クリック後何回クリックされたか確認用
        /// </summary>
        private int IntervalCount { get; set; } = 0;
    }
}
