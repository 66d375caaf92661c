using System.Windows;

namespace Prinovex.Frame.Dialog.Setting.View
{
	/// <summary>
	/// SettingWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class SettingWindow : Window
	{
		/// <summary>
		/// The named colour pickers exist only after InitializeComponent returns.
		/// </summary>
		public SettingWindow()
		{
			InitializeComponent();
		}
	}
}
