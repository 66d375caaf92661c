/*
 * Toggle button that passes each change of its checked state to a callback: true when checked,
 * false when unchecked. It also registers an IsDown dependency property that defaults to true. The
 * class itself never reads IsDown.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Prinovex.Frame.Support
{
    public class ConnectButton : ToggleButton
    {
        public System.Action<bool> OnConnectChanged { get; set; }

        public static readonly DependencyProperty IsDownProperty;

        static ConnectButton()
        {
            IsDownProperty = DependencyProperty.Register("IsDown", typeof(bool), typeof(ConnectButton), new FrameworkPropertyMetadata(true));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ConnectButton), new FrameworkPropertyMetadata(typeof(ConnectButton)));
        }

        public bool IsDown
        {
            get { return (bool)GetValue(IsDownProperty); }
            set { SetValue(IsDownProperty, value); }
        }

        public ConnectButton()
        {
            setupEvent();
        }

        /// <summary>
        /// Runs once from the constructor. Both handlers skip the call while OnConnectChanged is
        /// null, so the callback can be assigned after construction.
        /// </summary>
        private void setupEvent()
        {
            Checked += (s, e) => { if (OnConnectChanged != null) OnConnectChanged(true); };
            Unchecked += (s, e) => { if (OnConnectChanged != null) OnConnectChanged(false); };
        }

        /// <summary>
        /// Setting IsChecked raises Checked or Unchecked only when the value changes, so
        /// code-driven changes also reach OnConnectChanged. Assigning the current state calls
        /// nothing.
        /// </summary>
        public void setCheckStatus(bool check)
        {
            IsChecked = check;
        }
    }
}
