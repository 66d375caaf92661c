/*
 * Starts the WPF application. It fills one Unity container with the system info provider, the
 * event aggregator, a Prism region manager and a dialog service, and makes that container
 * reachable through CommonServiceLocator. It then initializes the PDF and image-diff engines,
 * loads the proxy settings, opens the launcher window and awaits the license check, which picks
 * the launcher's first page. Later screen changes arrive as event-aggregator events:
 * go-to-launcher shows the launcher and may navigate, go-to-main-window hides it, terminate cleans
 * up the main presenter and shuts down, and reload-system repeats the license check. The engines
 * are finalized in OnExit.
 */
using System.Windows;
using CommonServiceLocator;
using Prinovex.Frame.Launcher;
using Prinovex.Frame.Launcher.View;
using Prinovex.Frame.Launcher.View.Support;
using Prinovex.Frame.Launcher.View.Support.Error.View;
using Prinovex.Frame.Launcher.View.Support.License.View;
using Prinovex.Frame.Launcher.View.Support.Main.MainView;
using Prinovex.Frame.Launcher.ViewModel;
using Prinovex.Frame.Launcher.ViewModel.Support;
using Prinovex.Model;
using Prinovex.Model.Events;
using Prinovex.Model.Manager;
using Prinovex.Model.Provider;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using Unity;
using Unity.ServiceLocation;

namespace Prinovex
{
    /// <summary>
    /// プログラムの開始: コンテナとサービスロケータ、エンジンとプロキシ設定、ランチャーとライセンスチェック
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Every navigation request in this class targets this one region.
        /// </summary>
        private const string ContentRegionName = "LauncherContentRegion";

        /// <summary>
        /// One container serves the whole application; the locator, region manager and dialog
        /// service all resolve from it.
        /// </summary>
        private IUnityContainer Container { get; } = new UnityContainer();

        /// <summary>
        /// Assigned in OnStartup after the event subscriptions are made; the go-to-launcher and
        /// go-to-main-window handlers dereference it.
        /// </summary>
        private LauncherWindow Launcher { get; set; }

        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // ServerAPI の静的コンストラクタが ISystemInfoProvider を引くので最初に登録する
            Container.RegisterSingleton<ISystemInfoProvider, SystemInfoProvider>();
            // Registered as an instance, so every resolve returns this same aggregator and all
            // publishers and subscribers share it.
            Container.RegisterInstance<IEventAggregator>(new EventAggregator());
            var locator = new UnityServiceLocator(Container);
            // From here on ServiceLocator.Current returns this locator; SystemInfoPresenter reads
            // ISystemInfoProvider through it.
            ServiceLocator.SetLocatorProvider(() => locator);

            // The resolver delegate builds the views and view models named below from the
            // container, so their constructor dependencies are injected.
            var regionManager = new RegionManager(t => Container.Resolve(t));
            // CheckLicenseAsync and ShowLauncher navigate with these keys; ErrorView is reached
            // with a type query such as type=offline.
            regionManager.RegisterForNavigation<MainView, LauncherMainViewModel>("LauncherMainView");
            regionManager.RegisterForNavigation<FileSelectView, FileSelectViewModel>("FileSelectView");
            regionManager.RegisterForNavigation<LicenseView, LicenseViewModel>("LicenseView");
            regionManager.RegisterForNavigation<ErrorView, ErrorViewModel>("ErrorView");
            Container.RegisterInstance<IRegionManager>(regionManager);

            var dialogService = new DialogService(t => Container.Resolve(t));
            // Callers pass these names to ShowDialog; OldThumbnailPresenter opens
            // "ColorSettingView", which maps to SettingWindow.
            dialogService.RegisterDialog<Frame.Dialog.ScalingSetting.View.ScalingSettingView, Frame.Dialog.ScalingSetting.ViewModel.ScalingSettingViewModel>("ScalingSettingView");
            dialogService.RegisterDialog<Frame.Dialog.Setting.View.SettingWindow, Frame.Dialog.Setting.ViewModel.SettingViewModel>("ColorSettingView");
            dialogService.RegisterDialog<Frame.Dialog.ProxySetting.View.ProxySettingView, Frame.Dialog.ProxySetting.ViewModel.ProxySettingViewModel>("ProxySettingView");
            Container.RegisterInstance<IDialogService>(dialogService);

            // エンジンと設定
            PDFConverter.initializeEngine();
            PDFConverter.checkInstall();
            ImageDiffManager.initializeEngine();
            // Loaded before the license check below makes its first request, because ServerAPI
            // builds each HTTP handler from ProxyInfoManager.
            ProxyInfoManager.Instance.loadProxyInfo();

            var eventAggregator = Container.Resolve<IEventAggregator>();
            eventAggregator.GetEvent<GoToLauncherEvent>().Subscribe(ShowLauncher);
            // The launcher is hidden, not closed, because its Closed event shuts the application
            // down.
            eventAggregator.GetEvent<GoToMainWindowEvent>().Subscribe(() => Launcher.Hide());
            // 終了の前にメイン画面の後始末（作業フォルダの削除、ライセンス情報の保存）
            eventAggregator.GetEvent<AppTerminateEvent>().Subscribe(() => { Container.Resolve<Frame.Main.Presenter.MainPresenter>().CleanUp(); Shutdown(); });
            // The publisher does not await this async lambda; the check completes later and then
            // navigates.
            eventAggregator.GetEvent<ReloadSystemEvent>().Subscribe(async () => await CheckLicenseAsync());

            // These are singletons, so the MainPresenter resolved at the end of startup is the
            // same one the terminate handler cleans up.
            Container.RegisterSingleton<Frame.Main.View.MainWindow>();
            Container.RegisterSingleton<Frame.Main.ViewModel.MainViewModel>();
            Container.RegisterSingleton<Frame.Main.Presenter.MainPresenter>();

            Launcher = new LauncherWindow();
            // Closing the launcher ends the application; hiding it does not.
            Launcher.Closed += (s, args) => Shutdown();
            Launcher.Show();
            // Awaited so that user info is loaded before MainPresenter is resolved below.
            await CheckLicenseAsync();
            // メイン画面は一度だけ作り、GoToMainWindowEvent まで隠しておく（利用者名と利用数はライセンスの読み込み後に読む）
            Container.Resolve<Frame.Main.Presenter.MainPresenter>();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Releases the engines started in OnStartup, before the base handler runs.
            PDFConverter.finalizeEngine();
            ImageDiffManager.finalizeEngine();
            base.OnExit(e);
        }

        /// <summary>
        /// 開始時のライセンスチェック。結果で LicenseViewModel と同じくページを選ぶ。
        /// ライセンスファイルが無い・読めない・認証されないときはライセンスページ。
        /// </summary>
        private async System.Threading.Tasks.Task CheckLicenseAsync()
        {
            // LoadAsync returns a result code and leaves the loaded state on the UserInfoManager
            // singleton, which is read next.
            var code = await UserInfoManager.Instance.LoadAsync();
            var user = UserInfoManager.Instance;
            string target;
            // Branches are tested in order. For example, a failed load while offline gives the
            // time error. A failed load while online with the version unavailable gives the
            // version error. A failed load with the version available and
            // LicenseNecessaryAfter2020 gives limited access. A success while offline gives the
            // offline error.
            if (code.isSuccess())
            {
                target = user.OnlineStatus ? "/LauncherMainView" : "ErrorView?type=offline";
            }
            else if (!user.OnlineStatus)
            {
                target = "ErrorView?type=time";
            }
            else if (!user.versionAvailable)
            {
                target = "ErrorView?type=version";
            }
            else if (code == ResultCode.LicenseNecessaryAfter2020 || code == ResultCode.Exceed_Instance_Count)
            {
                target = "ErrorView?type=limitedAccess";
            }
            else
            {
                target = "LicenseView";
            }
            // Resolving here each time returns the same registered region manager instance.
            Container.Resolve<IRegionManager>().RequestNavigate(ContentRegionName, target);
        }

        /// <summary>
        /// GoToLauncherEvent: ランチャーを出し、指定があればそのページへ
        /// </summary>
        private void ShowLauncher(LauncherType? type)
        {
            Launcher.Show();
            // Activate brings the launcher to the foreground after Show.
            Launcher.Activate();
            // A null type only shows the launcher and leaves its current page as it is.
            if (type == null)
            {
                return;
            }
            // LauncherType の並び順（Main, FileSelect, License, OfflineError, TimeError, VersionError, LimitedAccessError）
            string[] targets = { "/LauncherMainView", "FileSelectView", "LicenseView", "ErrorView?type=offline", "ErrorView?type=time", "ErrorView?type=version", "ErrorView?type=limitedAccess" };
            // The enum value is used directly as the array index, so it must be 0 to 6, one per
            // entry in order.
            Container.Resolve<IRegionManager>().RequestNavigate(ContentRegionName, targets[(int)type.Value]);
        }
    }
}
