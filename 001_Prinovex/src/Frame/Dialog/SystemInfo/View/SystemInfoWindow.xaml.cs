/*
 * Code-behind for the system information window; it only loads its layout, and SystemInfoPresenter
 * supplies the data.
 */
using System.Windows;

namespace Prinovex.Frame.Dialog.SystemInfo.View
{
    /// <summary>
    /// SystemInfoWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SystemInfoWindow : Window
    {
        public SystemInfoWindow()
        {
            InitializeComponent();
        }
    }
}
