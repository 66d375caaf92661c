/*
 * A user control whose constructor loads its markup and calls setupEvent, which attaches no
 * handlers.
 */
using System.Windows;
using System.Windows.Controls;

namespace Prinovex.Frame.Main.View.Panel
{
    /// <summary>
    /// ToggleButtonset.xaml の相互作用ロジック
    /// </summary>
	public partial class ToggleButtonset : UserControl
	{
		public ToggleButtonset()
		{
			InitializeComponent();
			setupEvent();
		}

		#region privateメソッド
		private void setupEvent()
		{
		}
		#endregion
	}
}
