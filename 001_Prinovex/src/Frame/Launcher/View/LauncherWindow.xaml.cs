/*
 * Window code-behind whose constructor only loads the layout and bindings defined in its XAML.
 */
using System.Windows;

namespace Prinovex.Frame.Launcher.View
{
    /// <summary>
    /// ランチャーウィンドウ。中身は LauncherContentRegion への遷移で切り替わる
    /// </summary>
    public partial class LauncherWindow : Window
    {
        public LauncherWindow()
        {
            InitializeComponent();
        }
    }
}
