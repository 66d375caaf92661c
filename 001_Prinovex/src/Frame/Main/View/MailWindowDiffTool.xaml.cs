/*
 * Code-behind for a WPF user control whose layout lives entirely in its XAML.
 */
using System.Windows.Controls;

namespace Prinovex.Frame.Main.View
{
	/// <summary>
	/// MailWindowDiffTool.xaml の相互作用ロジック
	/// </summary>
	public partial class MailWindowDiffTool : UserControl
	{
		public MailWindowDiffTool()
		{
			// Loads the XAML markup and builds this control's child elements.
			this.InitializeComponent();
		}
	}
}
