/*
 * Holds the colour dialog's commands and three preview colours, and serves as a Prism dialog view
 * model through IDialogAware. The presenter assigns the commands and sets the colours. Each colour
 * setter raises a change notification only for a new value. close raises RequestClose, which asks
 * the dialog service to close the window with the given result.
 */
using System;
using Core.ViewModel;
using Prism.Services.Dialogs;
using System.Windows;
using System.Windows.Media;

namespace Prinovex.Frame.Dialog.Setting.ViewModel
{
	public class SettingViewModel : ViewModelBase, IDialogAware
	{
		#region クリーンアップ
		/// <summary>
		/// クリーンアップ
		/// </summary>
		public override void cleanUp()
		{
			// コマンドインスタンスの消去
			RunOKCommand = null;
			// Dropping the command references releases their handlers, which capture the presenter
			// together with its view and view model.
			RunCancelCommand = null;
			PrevSelectChangedCommand = null;
			PostSelectChangedCommand = null;
			BaseSelectChangedCommand = null;
			SetInitialValueCommnad = null;

			// 基底クラスのクリーンアップ
			base.cleanUp();
		}
		#endregion

		#region プロパティ
		public System.Windows.Input.ICommand RunOKCommand { get; set; }
		public System.Windows.Input.ICommand RunCancelCommand { get; set; }
		public System.Windows.Input.ICommand PrevSelectChangedCommand { get; set; }
		public System.Windows.Input.ICommand PostSelectChangedCommand { get; set; }
		public System.Windows.Input.ICommand BaseSelectChangedCommand { get; set; }
		public System.Windows.Input.ICommand SetInitialValueCommnad { get; set; }

		public Color PrevColor
		{
			get { return _prev_color; }
			set
			{
				// 保持している色と同じだったら処理を抜ける
				if (_prev_color == value) return;

				// データ保持
				_prev_color = value;
				onPropertyChanged("PrevColor");
			}
		}
		public Color PostColor
		{
			get { return _post_color; }
			set
			{
				// 保持している色と同じだったら処理を抜ける
				if (_post_color == value) return;

				// データ保持
				_post_color = value;
				onPropertyChanged("PostColor");
			}
		}
		public Color BaseColor
		{
			get { return _base_color; }
			set
			{
				// 保持している色と同じだったら処理を抜ける
				if (_base_color == value) return;

				// データ保持
				_base_color = value;
				onPropertyChanged("BaseColor");
			}
		}
		#endregion

		#region ダイアログ
		/// <summary>
		/// FindResource throws when no resource with the key "color" exists, and the lookup is
		/// repeated each time the title is read.
		/// </summary>
		public string Title { get => Application.Current.FindResource("color").ToString(); }

		public event Action<IDialogResult> RequestClose;

		/// <summary>
		/// Closes the dialog; MainPresenter re-renders the pages only on ButtonResult.OK.
		/// </summary>
		public void close(ButtonResult result)
		{
			// The result carries empty parameters; with no subscriber, nothing happens.
			RequestClose?.Invoke(new DialogResult(result, new DialogParameters()));
		}

		/// <summary>
		/// Closing is never refused, so the window's own close button also ends the dialog.
		/// </summary>
		public bool CanCloseDialog() { return true; }
		public void OnDialogOpened(IDialogParameters parameters) { }
		public void OnDialogClosed() { }
		#endregion

		#region フィールド
		/// <summary>
		/// These start as the default Color, with all channels zero, until the presenter assigns
		/// them in the Loaded handler.
		/// </summary>
		Color _prev_color;
		Color _post_color;
		Color _base_color;
		#endregion
	}
}
