/*
 * Drives the colour setting dialog: initialize wires the commands and a Loaded handler that fills
 * the view model and the three colour pickers from UserInfoManager. While the dialog is open, each
 * picker change only copies its colour into the view model, and nothing is stored. OK reads the
 * pickers' colours and IDs straight from the view, saves them and closes with ButtonResult.OK.
 * Cancel closes with ButtonResult.None and leaves UserInfoManager unchanged.
 */
using System;
using Core.Presenter;
using Core.ViewModel;
using Prinovex.Core.Command;
using System.Windows;
using Core.Helper;
using Prinovex.Model;
using Prinovex.Model.Manager;
using Prinovex.Frame.Dialog.Setting.ViewModel;
using Prinovex.Frame.Dialog.Setting.View;
using Prism.Services.Dialogs;

namespace Prinovex.Frame.Dialog.Setting.Presenter
{
	/// <summary>
	/// The "ColorSettingView" dialog: the dialog service shows SettingWindow with a
	/// SettingViewModel, and SettingWindow joins them through create(v, vm).
	/// </summary>
	public class SettingPresenter : PresenterBase<SettingWindow, SettingViewModel>
	{
		#region 初期化
		/// <summary>
		/// 画面コンストラクタ
		/// </summary>
		public override void initialize()
		{
			base.initialize();

			// コマンド用オブジェクトの設定
			setupCommandObject();

			// イベント用オブジェクトの設定
			setupEventObject();
		}
		#endregion

		#region クリーンアップ
		/// <summary>
		/// クリーンアップ
		/// </summary>
		public override void cleanUp()
		{
			// 基底クラスのクリーンアップ
			base.cleanUp();
		}
		#endregion

		#region プロパティ
		public DialogType getType() { return DialogType.Setting; }
		#endregion

		#region ファクトリメソッド
		/// <summary>
		/// 画面生成処理
		/// </summary>
		/// <param name="create_*">
		/// コンパイル時に型情報が分かっていて、VM、Pの内部情報を変更したい場合はここに記述する。（遅延読み込みのＶＭとか）
		/// Presenterの内部情報を記述する場合は、わざわざ型を指定して生成しなくてもいいんじゃないか？という指摘が出てきそう。
		/// が、UserControlとかあるから汎用的に書いといた方がいいよね。いいかfunctionalにCreateできないそう。
		/// </param>
		public static SettingPresenter create(SettingWindow v = null, SettingViewModel vm = null)
		{
			return CreatePresenterHelper.create<SettingWindow, SettingViewModel, SettingPresenter>(vm, v);
		}
		#endregion

		#region コンストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="v"></param>
		/// <param name="vm"></param>
		private SettingPresenter(SettingWindow v,SettingViewModel vm) : base(v, vm) { }
		#endregion

		#region メソッド
		/// <summary>
		/// ボタン、項目などのコマンドセット
		/// </summary>
		private void setupCommandObject()
		{
			#region OKボタンを押したとき
			ViewModel.RunOKCommand = new DelegateCommand
			{
				ExecuteHandler = p =>
				{
					// テーマ色情報の保存
					UserInfoManager.Instance.PrevColor = View.PrevColorPicker.SelectedColor;
					// IDs are stored as strings; the Loaded handler parses them back with
					// Int32.Parse.
					UserInfoManager.Instance.PrevColorID = View.PrevColorPicker.SelectedID.ToString();
					UserInfoManager.Instance.PostColor = View.PostColorPicker.SelectedColor;
					UserInfoManager.Instance.PostColorID = View.PostColorPicker.SelectedID.ToString();
					UserInfoManager.Instance.BaseColor = View.BaseColorPicker.SelectedColor;
					UserInfoManager.Instance.BaseColorID = View.BaseColorPicker.SelectedID.ToString();
					// Runs after all six values are set, so they are persisted together.
					UserInfoManager.Instance.saveLocalInfo();

					// 閉じる
					ViewModel.close(ButtonResult.OK);
				},
			};
			#endregion

			#region キャンセルボタンを押したとき
			ViewModel.RunCancelCommand = new DelegateCommand
			{
				ExecuteHandler = p =>
				{					
					// 閉じる
					ViewModel.close(ButtonResult.None);
				}
			};
			#endregion

			#region 前の文字色を変えた時
			ViewModel.PrevSelectChangedCommand = new DelegateCommand
			{
				ExecuteHandler = p =>
				{
					// Reads the picker's SelectedColor, which updateButtonSelected has already set
					// before the picker executes this command.
					ViewModel.PrevColor = View.PrevColorPicker.SelectedColor;
				}
			};
			#endregion

			#region 後ろの文字色を変えた時
			ViewModel.PostSelectChangedCommand = new DelegateCommand
			{
				ExecuteHandler = p =>
				{
					ViewModel.PostColor = View.PostColorPicker.SelectedColor;
				}
			};
			#endregion

			#region 背景色色を変えた時
			ViewModel.BaseSelectChangedCommand = new DelegateCommand
			{
				ExecuteHandler = p =>
				{
					ViewModel.BaseColor = View.BaseColorPicker.SelectedColor;
				}
			};
			#endregion

			#region 初期値設定ボタンを押したとき
			ViewModel.SetInitialValueCommnad = new DelegateCommand
			{
				ExecuteHandler = p =>
				{
					// Assigning SelectedID fires the picker's change callback, which updates
					// SelectedColor, so the next line reads the new colour; if the ID was already
					// 7, no callback runs and SelectedColor keeps its current value.
					View.PrevColorPicker.SelectedID = 7;
					ViewModel.PrevColor = View.PrevColorPicker.SelectedColor;
					View.PostColorPicker.SelectedID = 0;
					ViewModel.PostColor = View.PostColorPicker.SelectedColor;
					View.BaseColorPicker.SelectedID = 0;
					ViewModel.BaseColor = View.BaseColorPicker.SelectedColor;
				}
			};
			#endregion
		}

		/// <summary>
		/// イベント設定
		/// </summary>
		private void setupEventObject()
		{
			View.Loaded += (s, e) =>
			 {
				 // The view model colours come from the stored colours, not from the pickers, so
				 // they are set even when an ID below fails to parse.
				 ViewModel.PrevColor = UserInfoManager.Instance.PrevColor;
				 ViewModel.PostColor = UserInfoManager.Instance.PostColor;
				 ViewModel.BaseColor = UserInfoManager.Instance.BaseColor;
				 try
				 {
					 // Int32.Parse throws on a null or non-numeric ID. The catch logs it and skips
					 // the remaining assignments, so a bad PrevColorID leaves all three pickers on
					 // their current selection.
					 View.PrevColorPicker.SelectedID = Int32.Parse(UserInfoManager.Instance.PrevColorID);
					 View.PostColorPicker.SelectedID = Int32.Parse(UserInfoManager.Instance.PostColorID);
					 View.BaseColorPicker.SelectedID = Int32.Parse(UserInfoManager.Instance.BaseColorID);
				 }
				 catch (Exception e_)
				 {
					 SydeNex.Log.write(e_);
				 }
			 };
		}
		#endregion
	}
}
