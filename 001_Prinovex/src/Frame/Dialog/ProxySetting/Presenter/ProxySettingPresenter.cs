/*
 * Runs the proxy setting dialog: initialize copies the current ProxyInfoManager values into the
 * view model and wires the OK and Cancel commands. OK reads the entered values and lets
 * setProxyInfo check them and test a connection through them. It then stores them with
 * saveProxyInfo and continues. A failed check shows a warning and leaves the dialog open. Cancel
 * only finishes the dialog. ProxyInfoManager.Instance is the shared state that both methods read
 * and write.
 */
using Core.Task.Task;
using Core.ViewModel;
using Prinovex.Core.Command;
using Prinovex.Core.Net;
using Prinovex.Frame.Dialog.Confirm.Presenter;
using Prinovex.Frame.Dialog.ProxySetting.View;
using Prinovex.Frame.Dialog.ProxySetting.ViewModel;
using Prinovex.Model;
using Prinovex.Model.SceneModel.Database;
using SydeNex;
using Module.Task;
using System;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace Prinovex.Frame.Dialog.ProxySetting.Presenter
{
	/// <summary>
	/// Presenter：ProxySettingPresenter
	/// </summary>
	public class ProxySettingPresenter : DialogBase<ProxySettingView, ProxySettingViewModel>
	{
		#region 初期化
		/// <summary>
		/// 画面コンストラクタ
		/// </summary>
		public override void initialize()
		{
			base.initialize();

			// Loads the stored settings so the dialog opens showing them.
			ViewModel.ProxyEnableIsChecked = ProxyInfoManager.Instance.ProxyEnable;
			ViewModel.DomainAddress = ProxyInfoManager.Instance.ProxyAddress;
			ViewModel.PortNumber = ProxyInfoManager.Instance.ProxyPort;

			// コマンド用オブジェクトの設定
			setupCommandObject();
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
		public override DialogType getType() { return DialogType.ProxySetting; }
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
		public static ProxySettingPresenter create()
		{
			return Core.Helper.CreatePresenterHelper.create<ProxySettingView, ProxySettingViewModel, ProxySettingPresenter>();
		}
		#endregion

		#region コンストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="v"></param>
		/// <param name="vm"></param>
		private ProxySettingPresenter(ProxySettingView v, ProxySettingViewModel vm) : base(v, vm) { }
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
				ExecuteHandler = async p =>
				{
					// The values are read once here, so the check, the connection test and the
					// save all use the same values even if the fields change while the ping is
					// awaited.
					bool enable = ViewModel.ProxyIsEnabled;
					string address = ViewModel.DomainAddress;
                    string port = ViewModel.PortNumber;

					// プロキシ設定
					if (!await setProxyInfo(enable, address, port)) return;

					// ファイルへ書き出し
					saveProxyInfo(enable, address, port);

					// 閉じる
					ContinueFunc(null);
				},
			};
			#endregion

			#region キャンセルボタンを押したとき
			ViewModel.RunCancelCommand = new DelegateCommand
			{
				ExecuteHandler = p =>
				{					
					// 閉じる
					FinishFunc();
				}
			};
			#endregion
		}
		#endregion

		#region ウインドウ用メソッド
		/// <summary>
		/// プロキシ情報を設定する
		/// </summary>
		/// <param name="enable">プロキシを使用するか？</param>
		/// <param name="address">アドレス</param>
		/// <param name="port">ポート番号</param>
		private async Task<bool> setProxyInfo(bool enable, string address, string port)
		{
			// プロキシ機能を使用しない場合
			if (!enable) return true;
			// プロキシ情報が空だったら
            if(address.empty() || port.empty())
			{
                // 警告表示
                ConfirmPresenter.runConfirm("プロキシ情報が入力されていません。", "警告", ConfirmType.OKOnly, false);
				// An empty address or port stops OK only when the proxy is enabled; a disabled
				// proxy skips every check and the ping and goes straight to saving.
				return false;
            }

			// アドレスが全角文字だったら
			if (System.Text.Encoding.GetEncoding("Shift-JIS").GetByteCount(address) != address.Length)
			{
				// 警告表示
				ConfirmPresenter.runConfirm("アドレスは半角文字で入力してください。", "警告", ConfirmType.OKOnly, false);
				// Shift-JIS encodes ASCII in one byte and full-width characters in two, so any
				// full-width character makes the byte count exceed the length: "ｐroxy" is 5
				// characters but 6 bytes and is rejected, while "proxy" is 5 and 5.
				return false;
			}

			// pingみたいな軽い処理で接続を試す
			// The entered values are applied first, so the ping goes through them; a failed test
			// puts the previous ones back.
			var instance = ProxyInfoManager.Instance;
			// The current trio is kept as a tuple so that a failed test can restore all three
			// values at once.
			var previous = (instance.ProxyEnable, instance.ProxyAddress, instance.ProxyPort);
			(instance.ProxyEnable, instance.ProxyAddress, instance.ProxyPort) = (enable, address, port);
			// The ping is awaited with the new values already in place, so other code that reads
			// ProxyInfoManager during the await sees the entered values.
			if (ResultCodeEx.isSuccess(await ServerAPI2.ping()))
			{
				// On success the entered values stay applied; saveProxyInfo then writes the same
				// values again and persists them.
				return true;
			}
			else
			{
				(instance.ProxyEnable, instance.ProxyAddress, instance.ProxyPort) = previous;
				// 警告表示
				ConfirmPresenter.runConfirm("接続に失敗しました。プロキシ情報をご確認ください。", "警告", ConfirmType.OKOnly, false);
				return false;
			}
		}
		/// <summary>
		/// プロキシ情報を保存する
		/// </summary>
		/// <param name="enable"></param>
		/// <param name="address"></param>
		/// <param name="port"></param>
		private static void saveProxyInfo(bool enable, string address, string port)
		{
			// Also runs when the proxy is disabled, so the address and port as entered are stored
			// with the false flag.
			var instance = ProxyInfoManager.Instance;
			instance.ProxyEnable = enable;
			instance.ProxyAddress = address;
			instance.ProxyPort = port;
			instance.saveProxyInfo();
		}
		#endregion
	}
}
