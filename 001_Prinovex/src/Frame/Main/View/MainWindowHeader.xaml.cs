/*
 * User control code-behind with no behavior beyond loading its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Prinovex.Frame.Main.View
{
	/// <summary>
	/// MainWindowHeader.xaml の相互作用ロジック
	/// </summary>
	public partial class MainWindowHeader : UserControl
	{
		public MainWindowHeader()
		{
			// Must run before any element named in the XAML is accessed.
			this.InitializeComponent();
		}
	}
}
