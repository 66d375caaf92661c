/*
 * Code-behind for the proxy settings dialog; because it is a UserControl, Prism's dialog service
 * shows it inside a window that the service provides.
 */
using System.Windows.Controls;

namespace Prinovex.Frame.Dialog.ProxySetting.View
{
    /// <summary>
    /// ProxySettingView.xaml の相互作用ロジック（Prism のダイアログ "ProxySettingView"）
    /// </summary>
    public partial class ProxySettingView : UserControl
    {
        public ProxySettingView()
        {
            InitializeComponent();
        }
    }
}
