/*
 * Drives a license registration screen where the user enters a license code, a device number and a
 * mail address, and the register command is enabled only while the license code passes its
 * attribute validation. Running the command shows a check indicator and reads the MAC address of
 * the first Ethernet adapter, or else the first Wi-Fi adapter. It sends these values through
 * UserInfoManager, then either reports an error through ErrorMessagePresenter or navigates the
 * launcher content region to the main view or an error view. Entering the view clears all three
 * input fields.
 */
using System.ComponentModel.DataAnnotations;
using System.Net.NetworkInformation;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Prinovex.Frame.Support.ErrorMessage.Presenter;
using Prinovex.Model;
using Prinovex.Model.Manager;
using SydeNex;
using Core.ViewModel;
using Prism.Events;
using Prism.Regions;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Prism.Services.Dialogs;

namespace Prinovex.Frame.Launcher.View.Support
{
    public class LicenseViewModel : ViewModelBase
    {
        /// <summary>
        /// Every navigation in this class targets this region, so the main view and each ErrorView
        /// variant replace its content.
        /// </summary>
        private const string ContentRegionName = "LauncherContentRegion";

        public ReactiveCommand ProxySettingCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// The nested attribute below applies only after the constructor calls SetValidateAttribute
        /// on this property.
        /// </summary>
        [LicenseCodeValidation]
        public ReactiveProperty<string> LicenseText { get; } = new ReactiveProperty<string>("");
        public ReactiveProperty<string> DeviceNumberText { get; } = new ReactiveProperty<string>("");
        public ReactiveProperty<string> MailAddressText { get; } = new ReactiveProperty<string>("");

        public ReactiveCommand RegistCommand { get; }

        /// <summary>
        /// Set true when registration starts, and reset to false in every outcome except
        /// VersionError, which navigates away instead.
        /// </summary>
        public ReactiveProperty<bool> CheckVisible { get; } = new ReactiveProperty<bool>(false);

        private IEventAggregator EventAggregator { get; }

        private IRegionManager RegionManager { get; }

        private IDialogService DialogService { get; }

        public LicenseViewModel(
            IRegionManager regionManager,
            IEventAggregator eventAggregator,
            IDialogService dialogService)
        {
            this.EventAggregator = eventAggregator;
            this.RegionManager = regionManager;
            this.DialogService = dialogService;
            // Must run before RegistCommand is built, because ObserveHasErrors reports the errors
            // this attribute validation produces.
            this.LicenseText.SetValidateAttribute(() => this.LicenseText);

            // Can-execute is the negation of the error state, so the command is disabled while the
            // code is invalid; true is the starting can-execute value until the error stream
            // emits.
            this.RegistCommand = this.LicenseText.ObserveHasErrors
                .Select(x => !x)
                .ToReactiveCommand(true);
            // Both subscriptions go into the base Disposables, so they end when the view model is
            // disposed.
            this.RegistCommand.Subscribe(async () =>
            {
                await RegistAsync();
            }).AddTo(base.Disposables);

            this.ProxySettingCommand.Subscribe(() =>
            {
                // Opens the proxy dialog without blocking, passes no parameters and ignores its
                // result.
                this.DialogService.Show("ProxySettingView", new DialogParameters(), (result) => { });
            }).AddTo(base.Disposables);
        }

        /// <summary>
        /// Setting LicenseText to null fails LicenseCodeValidation, so RegistCommand is disabled
        /// each time the view is entered until a valid code is typed.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext) {
            // 親クラスの処理を継承させる
            base.OnNavigatedTo(navigationContext);

            // TextBoxを空に
            this.LicenseText.Value = null;
            this.DeviceNumberText.Value = null;
            this.MailAddressText.Value = null;

        }

        private async Task RegistAsync()
        {
            //チェック画像を表示
            this.CheckVisible.Value = true;

            //macアドレス取得
            PhysicalAddress mac = getMacAddress();

            // PhysicalAddress.ToString gives the address as hex digits without separators.
            RegistStatus registStatus = await UserInfoManager.Instance.registToServer(this.LicenseText.Value, mac.ToString(), this.DeviceNumberText.Value, this.MailAddressText.Value);

            switch (registStatus)
            {
                //通常通信失敗
                case RegistStatus.Failed:
                // registToServer has already shown its error dialog
                case RegistStatus.ShowErrorDialog:
                    this.CheckVisible.Value = false;
                    break;
                //ネットワーク周りのエラー
                case RegistStatus.FailedWithNetworkError:
                    // The support code pairs the Regist view code with a detail code, and the
                    // message text is looked up by key in the application resources.
                    ErrorMessagePresenter.setErrorMessage(SupportCode.create(ViewCodes.Regist, NetworkErrorDetailCode.UnknownError).ToString(), ((string)Application.Current.FindResource("network_error")), true);
                    this.CheckVisible.Value = false;
                    break;
                //サーバー側でのエラー
                case RegistStatus.FailedServerError:
                    ErrorMessagePresenter.setErrorMessage(SupportCode.create(ViewCodes.Regist, NetworkErrorDetailCode.InternalServerError).ToString(), ((string)Application.Current.FindResource("server_error")), true);
                    this.CheckVisible.Value = false;
                    break;
                //APIでの通信エラー
                case RegistStatus.LicenseOverwrite:
                    ErrorMessagePresenter.setErrorMessage(SupportCode.create(ViewCodes.Regist, APIErrorDetailCode.LicenseOverwrite).ToString(), ((string)Application.Current.FindResource("fail_keep_lisence")), true);
                    this.CheckVisible.Value = false;
                    break;
                //バージョンエラー
                case RegistStatus.VersionError:
                    // Navigates straight to the version error view and leaves CheckVisible as it
                    // was.
                    RegionManager.RequestNavigate(ContentRegionName, "ErrorView?type=version");
                    break;
                //ビュー終了
                case RegistStatus.ViewClose:
                    this.CheckVisible.Value = false;
                    break;

                //ライセンス登録成功のあとはライセンスのチェックを行い次Viewへ
                case RegistStatus.Success:
                    this.CheckVisible.Value = false;
                    // Example of the branches below: if the load fails while OnlineStatus is
                    // false, the time error view opens. If it fails online with versionAvailable
                    // false, the version view opens. If it fails online with the version available
                    // and the result is LicenseNecessaryAfter2020, the limitedAccess view opens.
                    // Any other failure still goes to the main view.
                    ResultCode resultCode = await UserInfoManager.Instance.LoadAsync();
                    if (ResultCodeEx.isSuccess(resultCode))
                    {
                        // After a successful load, the online status alone decides between the
                        // offline error view and the main view.
                        if (!UserInfoManager.Instance.OnlineStatus)
                            RegionManager.RequestNavigate(ContentRegionName, "ErrorView?type=offline");
                        else
                            RegionManager.RequestNavigate(ContentRegionName, "/LauncherMainView");
                    }
                    else if (!UserInfoManager.Instance.OnlineStatus)
                    {
                        RegionManager.RequestNavigate(ContentRegionName, "ErrorView?type=time");
                    }
                    else if (!UserInfoManager.Instance.versionAvailable)
                    {
                        RegionManager.RequestNavigate(ContentRegionName, "ErrorView?type=version");
                    }
                    else if (resultCode == ResultCode.LicenseNecessaryAfter2020)
                    {
                        RegionManager.RequestNavigate(ContentRegionName, "ErrorView?type=limitedAccess");
                    }
                    else
                    {
                        RegionManager.RequestNavigate(ContentRegionName, "/LauncherMainView");
                    }
                    break;
            }


        }
        /// <summary>
        /// Scans the adapter list twice so Ethernet wins over Wi-Fi whatever the order; for
        /// adapters [Wi-Fi, Ethernet], the Ethernet address is returned. Adapter up or down state
        /// is not checked.
        /// </summary>
        private static PhysicalAddress getMacAddress()
        {
            // ネットワークインターフェイスの一覧を取得する
            var nics = NetworkInterface.GetAllNetworkInterfaces();

            // 一覧からイーサネットのみを取得する
            foreach (var nic in nics)
            {
                // NetworkInterfaceTypeプロパティの値がイーサネットのみを取得
                if (nic.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                {
                    // GetPhysicalAddress メソッドでMACアドレスを取得
                    return nic.GetPhysicalAddress();
                }
            }

            foreach (var nic in nics)
            {
                if (nic.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                {
                    // GetPhysicalAddress メソッドでMACアドレスを取得
                    return nic.GetPhysicalAddress();
                }
            }

            // Reached when no adapter is Ethernet or Wi-Fi, for example when only loopback or
            // tunnel adapters exist.
            return null;

        }

        /// <summary>
        /// Accepts only a non-blank string of exactly ten characters and does not check which
        /// characters they are: "ABCDE12345" passes, while "ABCDE1234" fails.
        /// </summary>
        private class LicenseCodeValidation : ValidationAttribute
        {
            public override bool IsValid(object value)
            {
                // The as-cast turns any non-string value into null, so such values are rejected
                // below.
                string code = value as string;
                if (code == null)
                {
                    return false;
                }
                if (string.IsNullOrWhiteSpace(code))
                {
                    return false;
                }
                // Length counts UTF-16 code units, so leading or trailing spaces count toward the
                // ten.
                return code.Length == 10;
            }
        }
    }
}
