/*
 * Drives the launcher's error screen. OnNavigatedTo reads the "type" navigation parameter and sets
 * the title, the message and which buttons are visible. ErrorTypeStr also feeds two derived flags
 * that choose between the proxy-setting button and the retry button. The four commands either
 * navigate the launcher region to LauncherMainView, retry the login, open the proxy dialog, or
 * publish ReloadSystemEvent. Every subscription is added to Disposables, so it lives only as long
 * as that collection does.
 */
using System;
using System.Linq;
using Core.ViewModel;
using Reactive.Bindings;
using Prism.Regions;
using Prism.Mvvm;
using Prism.Events;
using Prinovex.Model;
using Prinovex.Model.Manager;
using Prism.Services.Dialogs;
using Prinovex.Model.Events;
using System.Reactive.Linq;
using Reactive.Bindings.Extensions;

namespace Prinovex.Frame.Launcher.View.Support
{
    public sealed class ErrorViewModel : ViewModelBase
    {
        /// <summary>
        /// RequestNavigate targets the region registered under this name, and both navigating
        /// commands use it.
        /// </summary>
        private const string ContentRegionName = "LauncherContentRegion";
        public ReactiveCommand ProxySettingCommand { get; } = new ReactiveCommand();
        public ReactiveCommand UseOfflineCommand { get; } = new ReactiveCommand();
        public ReactiveCommand UseOnlineCommand { get; } = new ReactiveCommand();
        public ReactiveCommand RetryAccessCommand { get; } = new ReactiveCommand();
        /// <summary>
        /// エラー詳細
        /// </summary>

        public ReactiveProperty<string> Detail { get; } = new ReactiveProperty<string>();
        public ReactiveProperty<bool> LoginButtonVisible { get; } = new ReactiveProperty<bool>(false);
        public ReactiveProperty<bool> OfflineButtonVisible { get; } = new ReactiveProperty<bool>(true);
        /// <summary>
        /// The initial empty string makes ProxySettingVisible true and RetryAccessVisible false
        /// until a navigation supplies a type.
        /// </summary>
        public ReactiveProperty<string> ErrorTypeStr { get; } = new ReactiveProperty<string>("");

        /// <summary>
        /// Derived in the constructor from ErrorTypeStr and true only for "limitedAccess";
        /// ProxySettingVisible is its exact complement.
        /// </summary>
        public ReactiveProperty<bool> RetryAccessVisible { get; }

        public ReactiveProperty<bool> ProxySettingVisible { get; }

        private IRegionManager RegionManager { get; }

        private IEventAggregator EventAggregator { get; }

        private IDialogService DialogService { get; }


        /// <summary>
        /// リージョンマネージャコンストラクタ
        /// </summary>
        /// <param name="regionManager"></param>
        public ErrorViewModel(IRegionManager regionManager, IEventAggregator eventAggregator, IDialogService dialogService)
        {
            RegionManager = regionManager;
            EventAggregator = eventAggregator;
            DialogService = dialogService;

            // 使用する
            UseOnlineCommand.Subscribe(async () =>
            {
                // User info is reloaded before OnlineStatus is read, so the check reflects the new
                // login attempt; a login the server refuses does not pass.
                var code = await UserInfoManager.Instance.LoadAsync();
                // Both a successful load result and a true OnlineStatus are required before
                // leaving the error screen.
                if (code.isSuccess() && UserInfoManager.Instance.OnlineStatus)
                    RegionManager.RequestNavigate(ContentRegionName, "/LauncherMainView");
                else
                {
                    // On failure the view stays on the error screen and only an OK-only warning is
                    // shown.
                    Dialog.Confirm.Presenter.ConfirmPresenter.runConfirm(
                                            "ログインに失敗しました。",
                                            "警告",
                                            Dialog.Confirm.Presenter.ConfirmType.OKOnly,
                                            false);
                }
            }).AddTo(Disposables);

            UseOfflineCommand.Subscribe(() =>
            {
                // LauncherMainView'へ遷移
                RegionManager.RequestNavigate(ContentRegionName, "/LauncherMainView");
            }).AddTo(Disposables);
            ProxySettingCommand.Subscribe(() =>
            {
                // Show opens the proxy dialog without blocking, and the empty callback means its
                // result is not used here.
                DialogService.Show("ProxySettingView", new DialogParameters(), (result) =>
                {

                });
            }).AddTo(Disposables);
            RetryAccessCommand.Subscribe(() =>
            {
                // Retrying is left entirely to subscribers of ReloadSystemEvent, which is
                // published with no payload; this view model does not navigate.
                EventAggregator.GetEvent<ReloadSystemEvent>().Publish();
            }).AddTo(Disposables);


            // The two flags are complements. For example, "limitedAccess" shows retry and hides
            // proxy, while "offline", "time", "version" or a null type shows proxy and hides
            // retry.
            ProxySettingVisible = ErrorTypeStr.Select(x => (x != "limitedAccess")).ToReactiveProperty().AddTo(Disposables);
            RetryAccessVisible = ErrorTypeStr.Select(x => (x == "limitedAccess")).ToReactiveProperty().AddTo(Disposables);
        }

        public override void CleanUp()
        {
            base.CleanUp();
        }

        /// <summary>
        /// 遷移時にエラー内容を表示する
        /// </summary>
        /// <param name="navigationContext"></param>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // The "as string" cast yields null when the parameter is missing or not a string, so
            // no branch below matches and Title and Detail keep their earlier values.
            var type = navigationContext.Parameters["type"] as string;
            // This is assigned before the branches, so the retry and proxy flags update even for a
            // type that no branch handles.
            ErrorTypeStr.Value = type;
            if (type == "offline")
            {
                // StockTime is treated as seconds from now. For example, 3600 read at 10:00 gives
                // a deadline shown as 11:00 in yyyy/MM/dd HH:mm form.
                double time = UserInfoManager.Instance.StockTime;

                var errorTime = System.DateTime.Now.AddSeconds(time);
                // FindResource throws when no "warning" resource can be found.
                Title.Value = (string)System.Windows.Application.Current.FindResource("warning");
                Detail.Value = $"お使いのPCはオフラインです。" + "\r\n" + $"{errorTime:yyyy/MM/dd HH:mm} までにインターネットに接続して起動してください。";
                LoginButtonVisible.Value = true;
                OfflineButtonVisible.Value = true;
            }
            else if (type == "time")
            {
                Title.Value = "ネットワークエラー";
                Detail.Value = $"オフライン利用期限が過ぎました。ネットワークに接続してください。";
                LoginButtonVisible.Value = true;
                OfflineButtonVisible.Value = false;
            }
            else if (type == "version")
            {
                Title.Value =  "バージョンエラー";
                Detail.Value = $"現在のライセンスでこのバージョンは使用できません。";
                LoginButtonVisible.Value = false;
                OfflineButtonVisible.Value = false;
            }
            else if(type == "limitedAccess")
            {
                Title.Value = "同時利用数制限エラー";
                Detail.Value = $"お使いのライセンスは同時利用数の上限に達しているため"+"\r\n"+"現在利用できません。";
                LoginButtonVisible.Value = false;
                OfflineButtonVisible.Value = false;
            }
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
        }

    }

}
