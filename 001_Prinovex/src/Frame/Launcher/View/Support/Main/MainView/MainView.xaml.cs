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
		/// The view is an empty grid and has no content or behaviour of its own.
		/// </summary>
		public MainView()
		{
			InitializeComponent();
		}
	}
}
