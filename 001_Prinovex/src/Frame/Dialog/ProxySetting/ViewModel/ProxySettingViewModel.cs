/*
 * Backs a Prism proxy-settings dialog. The constructor loads the shared ProxyInfoManager values
 * into reactive properties, and subscriptions keep the header colours and enabled flags in step
 * with the checkboxes. The connection test copies the current entries to the manager without
 * calling its save, then pings the server behind a loading overlay and reports the outcome in a
 * confirm box. OK validates the required fields, copies the entries, calls the manager's save and
 * raises RequestClose. Cancel only raises RequestClose, so whatever a connection test wrote to the
 * manager stays there.
 */
using Core.ViewModel;
using Prinovex.Frame.Dialog.Confirm.Presenter;
using Prinovex.Core.Net;
using Prinovex.Model;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Threading.Tasks;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Media;

namespace Prinovex.Frame.Dialog.ProxySetting.ViewModel
{
    /// <summary>
    /// プロキシ設定画面のViewModel
    /// </summary>
    public class ProxySettingViewModel : ViewModelBase, IDialogAware
    {
        public ReactiveProperty<string> DomainAddress { get; } = new ReactiveProperty<string>("");
        /// <summary>
        /// Host and port are plain strings, and CheckInfo only tests them for emptiness, so any
        /// non-empty text, numeric or not, is accepted.
        /// </summary>
        public ReactiveProperty<string> PortNumber { get; } = new ReactiveProperty<string>("");
        public ReactiveProperty<bool> AvailableProxyChecked { get; } = new ReactiveProperty<bool>(false);
        /// <summary>
        /// The true default lasts only until the constructor overwrites it with the manager's
        /// value.
        /// </summary>
        public ReactiveProperty<bool> AutoAcquisitionChecked { get; } = new ReactiveProperty<bool>(true);
        /// <summary>
        /// Derived rather than loaded: the AutoAcquisitionChecked subscription sets it to the
        /// inverse of that checkbox, so manual entry is enabled only while automatic acquisition is
        /// off.
        /// </summary>
        public ReactiveProperty<bool> ProxyIsEnabled { get; } = new ReactiveProperty<bool>();

        public ReactiveProperty<bool> AvailableAuthChecked { get; } = new ReactiveProperty<bool>(false);
        /// <summary>
        /// Derived from AvailableAuthChecked by its subscription and mirrors that checkbox.
        /// </summary>
        public ReactiveProperty<bool> ProxyAuthBorderEnabled { get; } = new ReactiveProperty<bool>();
        public ReactiveProperty<string> AuthIdText { get; } = new ReactiveProperty<string>("");
        public ReactiveProperty<string> PasswordText { get; } = new ReactiveProperty<string>("");
        public ReactiveProperty<bool> SaveAuthInfoChecked { get; } = new ReactiveProperty<bool>(false);

        /// <summary>
        /// CheckConnect shows it during the ping. When an exception escapes, the connection-test
        /// handler collapses it instead.
        /// </summary>
        public ReactiveProperty<Visibility> LoadingViewVisiblity { get; } = new ReactiveProperty<Visibility>(Visibility.Collapsed);

        /// <summary>
        /// Starts unset and gets its first brush when the subscriptions below run during
        /// construction.
        /// </summary>
        public ReactiveProperty<Brush> SettingProxyInfoHeaderTextColor { get; } = new ReactiveProperty<Brush>();

        public ReactiveProperty<Brush> SettingUserAuthInfoHeaderTextColor { get; } = new ReactiveProperty<Brush>();

        public ReactiveCommand PingCommand { get; } = new ReactiveCommand();
        public ReactiveCommand SaveAndCloseCommand { get; } = new ReactiveCommand();
        public ReactiveCommand RunOKCommand { get; } = new ReactiveCommand();
        public ReactiveCommand RunCancelCommand { get; } = new ReactiveCommand();
        public ReactiveCommand AuthViewOKCommand { get; } = new ReactiveCommand();
        public ReactiveCommand AuthViewCancelCommand { get; } = new ReactiveCommand();


        public ProxySettingViewModel(IDialogService dialogService)
        {
            this.DialogService = dialogService;

            // The stored values are copied in before any Subscribe call. A ReactiveProperty emits
            // its current value on subscribing, so that first emission already reflects the stored
            // settings and sets the initial colours and flags.
            ProxyInfoManager manager = ProxyInfoManager.Instance;
            AvailableProxyChecked.Value = manager.AvailableProxy;
            AutoAcquisitionChecked.Value = manager.AutoAcquisition;
            DomainAddress.Value = manager.ProxyAddress;
            PortNumber.Value = manager.ProxyPort;
            SaveAuthInfoChecked.Value = manager.SaveAuthInfoChecked;
            AuthIdText.Value = manager.ProxyAuthID;
            PasswordText.Value = manager.ProxyAuthPassword;
            AvailableAuthChecked.Value = manager.AvailableAuthChecked;


            // Example: proxy on with auto off gives black, auto on gives light grey whatever the
            // proxy box says, and proxy off gives light grey. The AutoAcquisitionChecked handler
            // applies the same rule, so a change to either checkbox repaints the header the same
            // way.
            AvailableProxyChecked.Subscribe(result =>
            {
                if (AutoAcquisitionChecked.Value)
                {
                    SettingProxyInfoHeaderTextColor.Value = new SolidColorBrush(Colors.LightGray);
                }
                else
                {
                    var color = result ? Colors.Black : Colors.LightGray;
                    SettingProxyInfoHeaderTextColor.Value = new SolidColorBrush(color);
                }
            }).AddTo(Disposables);

            AutoAcquisitionChecked.Subscribe(result =>
            {
                var color = result || !AvailableProxyChecked.Value ? Colors.LightGray : Colors.Black;
                SettingProxyInfoHeaderTextColor.Value = new SolidColorBrush(color);

                // Only automatic acquisition decides this flag; the proxy checkbox does not affect
                // it.
                ProxyIsEnabled.Value = !result;

            }).AddTo(Disposables);

            // Turning authentication on paints its header black and enables the credential area.
            // Turning it off greys and disables the area without clearing the typed text.
            AvailableAuthChecked.Subscribe(result =>
            {
                var color = result ? Colors.Black : Colors.LightGray;
                SettingUserAuthInfoHeaderTextColor.Value = new SolidColorBrush(color);

                ProxyAuthBorderEnabled.Value = result;

            }).AddTo(Disposables);

            this.setupCommandObject();
        }

        public override void CleanUp()
        {
            base.CleanUp();
        }

        /// <summary>
        /// ダイアログがOPENした時に呼び出す
        /// </summary>
        /// <param name="parameters"></param>
        public void OnDialogOpened(IDialogParameters parameters) { }

        /// <summary>
        /// ダイアログが閉じた際に呼び出す
        /// </summary>
        public void OnDialogClosed() { }

        /// <summary>
        /// ダイアログで利用するコマンドオブジェクトのセットアップ
        /// </summary>
        private void setupCommandObject()
        {
            //疎通確認ボタン押下
            this.PingCommand.Subscribe(async _ =>
            {
                // Any exception from saving or pinging is caught so an async void handler cannot
                // crash the application; it hides the loading overlay and is reported as a failed
                // test.
                try
                {
                    // Passing false copies the entries into the manager but skips the manager's
                    // saveProxyInfo call.
                    this.saveProxyInfo(false);
                    // Passing true makes CheckConnect show a success message as well; the returned
                    // bool is discarded here.
                    await CheckConnect(true);
                }
                catch (Exception)
                {
                    LoadingViewVisiblity.Value = Visibility.Collapsed;
                    ConfirmPresenter.runConfirm((string)Application.Current.FindResource("conn_failed_msg"), (string)Application.Current.FindResource("conn_result"), ConfirmType.OKOnly, false);
                }
            }).AddTo(Disposables);

            //OKボタン押下
            this.SaveAndCloseCommand.Subscribe(async _ =>
            {
                // CheckInfo warns and keeps the dialog open when a manual proxy or authentication is
                // on with empty host, port or credentials.
                if (!CheckInfo()) return;
                // Reached only after CheckInfo passes; passing true also calls the manager's
                // saveProxyInfo.
                this.saveProxyInfo(true);

                // OK and Cancel both raise a new parameterless DialogResult. The null-conditional
                // call does nothing when no handler is attached.
                RequestClose?.Invoke(new DialogResult());
            }).AddTo(Disposables);

            //キャンセルボタン押下
            this.RunCancelCommand.Subscribe(_ =>
            {
                RequestClose?.Invoke(new DialogResult());
            }).AddTo(Disposables);
        }

        //通信を行い、疎通確認を行う処理
        private async Task<bool> CheckConnect(bool conn_check_only = true)
        {
            // The loading overlay is hidden here only after Ping returns normally; if Ping throws,
            // the connection-test handler hides it.
            LoadingViewVisiblity.Value = Visibility.Visible;
            var result = await ServerAPI.Ping();
            LoadingViewVisiblity.Value = Visibility.Collapsed;

            // A result that ResultCodeEx.isSuccess rejects shows the failure message and returns
            // false, whatever conn_check_only is. On success the message appears only when
            // conn_check_only is true.
            if (ResultCodeEx.isSuccess(result))
            {
                if (conn_check_only) //疎通確認ボタンの時に成功メッセージを出す
                {
                    ConfirmPresenter.runConfirm((string)Application.Current.FindResource("conn_success"), (string)Application.Current.FindResource("conn_result"), ConfirmType.OKOnly, false);
                }
            }
            else
            {
                ConfirmPresenter.runConfirm((string)Application.Current.FindResource("conn_failed_msg"), (string)Application.Current.FindResource("conn_result"), ConfirmType.OKOnly, false);
                return false;
            }

            return true;
        }

        //入力を確認する
        private bool CheckInfo()
        {
            // Example: proxy on, auto off and port empty shows the warning and returns false. With
            // auto on, host and port are not checked at all.
            if (AvailableProxyChecked.Value == true
                && AutoAcquisitionChecked.Value != true)
            {
                if (string.IsNullOrEmpty(DomainAddress.Value) || string.IsNullOrEmpty(PortNumber.Value))
                {
                    ConfirmPresenter.runConfirm("プロキシ情報が入力されていません。", "警告", ConfirmType.OKOnly, false);
                    return false;
                }
            }

            // The proxy check runs first, so when both sections are incomplete only the proxy
            // warning appears.
            if (AvailableAuthChecked.Value == true)
            {
                if (string.IsNullOrEmpty(AuthIdText.Value) || string.IsNullOrEmpty(PasswordText.Value))
                {
                    ConfirmPresenter.runConfirm("認証情報が入力されていません。", "警告", ConfirmType.OKOnly, false);
                    return false;
                }
            }

            return true;
        }

        //入力されたプロキシ情報の保存
        private void saveProxyInfo(bool save)
        {
            // The entered values are read into locals before any manager property is written.
            var availableProxy = this.AvailableProxyChecked.Value;
            var autoAcquisition = this.AutoAcquisitionChecked.Value;
            var domain = this.DomainAddress.Value;
            var port = this.PortNumber.Value;
            var availableAuth = this.AvailableAuthChecked.Value;
            var saveAuthInfo = this.SaveAuthInfoChecked.Value;
            var authId = this.AuthIdText.Value;
            var password = this.PasswordText.Value;

            ProxyInfoManager manager = ProxyInfoManager.Instance;
            manager.AvailableProxy = availableProxy;
            manager.AutoAcquisition = autoAcquisition;
            manager.ProxyAddress = domain;
            manager.ProxyPort = port;
            manager.AvailableAuthChecked = availableAuth;
            manager.SaveAuthInfoChecked = saveAuthInfo;
            // With authentication off, the stored ID and password become empty strings even if
            // text is still typed in the fields.
            if (availableAuth == false)
            {
                manager.ProxyAuthID = "";
                manager.ProxyAuthPassword = "";
            }
            else
            {
                manager.ProxyAuthID = authId;
                manager.ProxyAuthPassword = password;
            }

            // Only the OK path passes true; the connection test leaves the values in the manager
            // without this call.
            if (save)
            {
                manager.saveProxyInfo();
            }
        }

        #region IDialogAwareの継承で必要なメンバ
        /// <summary>
        /// Looked up in the application resources on every read; FindResource throws when the key
        /// is missing.
        /// </summary>
        public string Title => Application.Current.FindResource("proxy_setting").ToString();
        private IDialogService DialogService { get; }

        public event Action<IDialogResult> RequestClose;

        public bool CanCloseDialog()
        {
            return true;
        }
        #endregion
    }
}
