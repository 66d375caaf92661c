/*
 * Drives the license registration screen: it builds the view and view model through create, and
 * initialize attaches two commands to the view model. The register command copies the entered
 * license and device number from the view's controls and rejects a license that is not exactly ten
 * characters. It then shows a busy indicator and sends the license, a MAC address and the user
 * details to UserInfoManager. The returned RegistStatus decides whether an error message is shown,
 * whether the busy indicator is hidden, and whether ContinueFunc is invoked to move the caller on.
 */
using Core.Helper;
using Prinovex.Core.Command;
using Prinovex.Frame.Dialog.Confirm.Presenter;
using Prinovex.Frame.Dialog.ProxySetting.Presenter;
using Prinovex.Frame.Launcher.View.Support.License.View;
using Prinovex.Frame.Launcher.View.Support.License.ViewModel;
using Prinovex.Frame.Support.ErrorMessage.Presenter;
using Prinovex.Model.Manager;
using Prinovex.Model.Repositories;
using SydeNex;
using System;
using System.Net.NetworkInformation;
using System.Windows;

namespace Prinovex.Frame.Launcher.View.Support.License.Presenter
{
    /// <summary>
    /// ライセンスPresenter
    /// </summary>
    public class LicensePresenter : LauncherBase<LicenseView, LicenseViewModel>
    {
		#region デバイスIDチェック完了後の処理
		/// <summary>
		/// Handed unchanged to registToServer as its last argument; this presenter never invokes it
		/// itself.
		/// </summary>
		public Action CompleteFunc { get; set; }
		#endregion

		#region 各種初期化
		/// <summary>
		/// 初期化
		/// </summary>
		public override void initialize()
        {
            // The base class runs first, then the commands are attached; until setupCommandObject
            // has run, the register and proxy buttons have no command.
            base.initialize();
            
            // 入力欄セットアップ
            setupCommandObject();
        }
        #endregion

        #region 破棄
        /// <summary>
        /// 破棄
        /// </summary>
        public override void cleanUp()
        {
            base.cleanUp();
        }
        #endregion

        #region メソッド
        /// <summary>
        /// プレゼンターを作成する
        /// </summary>
        public static LicensePresenter create(out LicenseView v)
        {
            // The constructor is private, so instances are obtained here; the created view is
            // returned to the caller through v.
            return CreatePresenterHelper.create<LicenseView, LicenseViewModel, LicensePresenter>(out v, null, null);
        }
        public override LauncherType getType()
        {
            return LauncherType.License;
        }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// 外部からの初期化を許可しない
        /// 必ずcreateメソッドを経由させる
        /// </summary>
        /// <param name="v">生成下View</param>
        /// <param name="vm">生成下ViewModel</param>
        private LicensePresenter(LicenseView v, LicenseViewModel vm) : base(v, vm)
        {
        }
        #endregion

        #region プライベートメソッド
        /// <summary>
        /// ViewModelにコマンドをセットアップする
        /// </summary>
        private void setupCommandObject()
        {
			#region プロキシ設定ボタン
			// プロキシ設定ボタン
			ViewModel.RunProxySettingCommand = new DelegateCommand
            {
                ExecuteHandler = p => {
                    // プロキシ設定プレゼンターを作成して表示
                    ProxySettingPresenter pres = ProxySettingPresenter.create();
                    // Both the finish and continue callbacks destroy the proxy presenter, so
                    // however the dialog ends it is torn down; the continue callback ignores its
                    // argument.
                    pres.FinishFunc = new Action(pres.destroy);
                    pres.ContinueFunc = obj => pres.destroy();
                    pres.showAndWait();
                }
            };
            #endregion

            #region 登録ボタン
            // 登録ボタン
            ViewModel.RunRegistCommand = new DelegateCommand
            {
                ExecuteHandler = async p =>
                {
                    // 入力された内容をセットする
                    ViewModel.LicenseText = View.License.Text;
                    // Values are read straight from the License and Sub controls at the moment of
                    // the press, then stored in the view model before any check runs.
                    ViewModel.DeviceNumberText = View.Sub.Text;

                    // ライセンスコードの桁数チェック
                    if (ViewModel.LicenseText.Length != 10)
                    {
                        // Only a ten-character code passes; for example, a six-character entry
                        // shows the lack_licensecode message and returns before the busy indicator
                        // appears, so nothing needs resetting.
                        string warningMessage = (string)Application.Current.FindResource("lack_licensecode");
                        Console.WriteLine("kore: " + warningMessage);
                        ConfirmPresenter.runConfirm(warningMessage, "登\u3000録", ConfirmType.OKOnly,false);
                        return;
                    };

                    // 実行中アイコンを表示
                    ViewModel.CheckVisible = Visibility.Visible;

                    // MACアドレスを取得する
                    PhysicalAddress mac_address = getMacAddress();

                    // ライセンス登録実行
                    RegistStatus registStatus = await UserInfoManager.Instance.registToServer(ViewModel.LicenseText, mac_address.ToString(), ViewModel.DeviceNumberText,ViewModel.UserNameText,ViewModel.MailAddressText,CompleteFunc);

                    // Failed, FailedServerError and ViewClose only hide the busy indicator via
                    // changeCheckConfirmStatus; FailedWithNetworkError and LicenseOverwrite first
                    // report a support code built from the view and a detail code. VersionError
                    // leaves the indicator as it is and passes VersionError to ContinueFunc, while
                    // Success hides the indicator and then passes null. A status matched by no
                    // case changes nothing.
                    switch (registStatus)
                    {
                        case RegistStatus.Failed:
                            // 通信失敗の場合はライセンス確認ビューの実行中アイコンを非表示にする
                            changeCheckConfirmStatus();
                            break;
                        case RegistStatus.FailedWithNetworkError:
                            // ネットワークエラー
                            ErrorMessagePresenter.setErrorMessage(
                                SupportCode.create(View, NetworkErrorDetailCode.Unknown).ToString(),
                                (string)Application.Current.FindResource("network_error"),
                                true
                                );
                            changeCheckConfirmStatus();
                            break;
                        case RegistStatus.FailedServerError:
                            //クエリ送信ではAPIから受け取る情報がなく、エラー処理できないが、
                            //プロキシ設定ビュー内でエラーの可能性があるので、通信失敗処理
                            changeCheckConfirmStatus();
                            break;
                        case RegistStatus.LicenseOverwrite:
                            // すでにライセンスが登録されている
                            ErrorMessagePresenter.setErrorMessage(
                                SupportCode.create(View, APIErrorDetailCode.PermissionDenyDevice).ToString(),
                                (string)Application.Current.FindResource("fail_keep_lisence"),
                                true
                                );
                            changeCheckConfirmStatus();
                            break;
                        case RegistStatus.VersionError:
                            // バージョンチェック
                            // 登録失敗のためFuncは呼ばない
                            // バージョンチェック用のコードを返す
                            ContinueFunc.Invoke(RegistStatus.VersionError);
                            break;
                        case RegistStatus.ViewClose:
                            // 必要な処理は呼び出し先で記載済み
                            //ask文を下げ、登録に失敗した場合の処理
                            changeCheckConfirmStatus();
                            break;
                        case RegistStatus.Success:
                            changeCheckConfirmStatus();
                            // ViewChange代わりに、ContinueFuncを呼ぶ
                            ContinueFunc.Invoke(null);
                            break;
                    }
                    return;
                }
            };
            #endregion
        }
        #endregion

        #region 処理
        /// <summary>
		/// パソコンのMACアドレスを取得する
		/// </summary>
		private static PhysicalAddress getMacAddress()
        {
            // Returns the address of the first Ethernet or Wi-Fi interface in the order
            // GetAllNetworkInterfaces lists them, whichever of the two types comes first; other
            // interface types such as loopback are skipped, and null comes back when none match.
            foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces())
            {
                // 有線LANのMACアドレス
                if (n.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                {
                    return n.GetPhysicalAddress();
                }
                // 無線LANのMACアドレス
                else if (n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                {
                    return n.GetPhysicalAddress();
                }
            }
            return null;
        }
        #endregion

        /// <summary>
        /// CheckConfirmの状態を変更する
        /// </summary>
        private void changeCheckConfirmStatus()
        {
            // CheckConfirmを非表示
            if (ViewModel.CheckVisible != Visibility.Visible)
            { return; }

            // Only a Visible indicator is collapsed; a Collapsed or Hidden value is left as it is,
            // so a Hidden indicator is not turned into Collapsed.
            ViewModel.CheckVisible = Visibility.Collapsed;
        }
    }
}
