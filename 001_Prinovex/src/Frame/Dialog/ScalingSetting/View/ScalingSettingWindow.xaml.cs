/*
 * Code-behind for the scaling settings window; its constructor only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Prinovex.Frame.Dialog.ScalingSetting.View {
    /// <summary>
    /// ScalingSettingWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ScalingSettingWindow : Window {
        public ScalingSettingWindow() {
            InitializeComponent();
        }
    }
}
