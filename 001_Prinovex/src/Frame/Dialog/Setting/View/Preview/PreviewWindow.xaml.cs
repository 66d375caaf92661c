/*
 * Code-behind for a XAML user control whose constructor only loads its markup and adds no logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace Prinovex.Frame.Dialog.Setting.View.Preview
{
	/// <summary>
	/// PreviewWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class PreviewWindow : UserControl
	{
		public PreviewWindow()
		{
			InitializeComponent();
		}
	}
}
