using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using SydeNex;

namespace Prinovex.Frame.Dialog.Fileselect.View
{
	/// <summary>
	/// FileSelectWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class FileSelectWindow : Window
	{
		#region 初期化
		/// <summary>
		/// 初期化
		/// </summary>
		public FileSelectWindow()
		{
			InitializeComponent();
		}
		#endregion

		#region イベント処理
		/// <summary>
		/// 画面が閉じられた
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void onClosed(object sender, EventArgs e)
		{
			// ClosedAction is optional; when it is unset, closing the window does nothing more.
			if (ClosedAction != null)
			{
				ClosedAction();
			}
		}
		#endregion

		#region プロパティ
		/// <summary>
		/// The owner assigns this to run once the window has closed.
		/// </summary>
		public Action ClosedAction { get; set; }
		#endregion
	}
}
