/*
 * Code-behind that only loads this user control's XAML layout.
 */
using System.Windows.Controls;

namespace Prinovex.Frame.Main.View
{
	/// <summary>
	/// MainWindowEditTool.xaml の相互作用ロジック
	/// </summary>
	public partial class MainWindowEditTool : UserControl
	{
		public MainWindowEditTool()
		{
			// Named XAML elements are usable only after this call.
			InitializeComponent();
		}
	}
}
