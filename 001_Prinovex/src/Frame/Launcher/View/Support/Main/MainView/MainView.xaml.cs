using System.Windows;
using System.Windows.Controls;

namespace Prinovex.Frame.Launcher.View.Support.Main.MainView
{
	/// <summary>
	/// MainView.xaml の相互作用ロジック
	/// </summary>
	public partial class MainView : UserControl
	{
		/// <summary>
		/// The launcher main page ("LauncherMainView"), bound to LauncherMainViewModel.
		/// </summary>
		public MainView()
		{
			InitializeComponent();
		}
	}
}
