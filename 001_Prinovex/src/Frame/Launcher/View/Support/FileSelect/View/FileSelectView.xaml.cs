/*
 * Code-behind for the file selection user control; its constructor only loads the XAML-defined
 * layout.
 */
using System.Windows.Controls;

namespace Prinovex.Frame.Launcher.View.Support.FileSelect.View
{
    /// <summary>
    /// FileSelectView.xaml の相互作用ロジック
    /// </summary>
    public partial class FileSelectView : UserControl
    {
        public FileSelectView()
		{
			InitializeComponent();
		}
    }
}
