/*
 * Wires the launcher screen's commands to their actions, and each subscription is added to the
 * base class's Disposables. OpenFileCommand switches the LauncherContentRegion to FileSelectView.
 * OpenPrinovexFileCommand lets the user pick a file and publishes its path through
 * OpenPrinovexFileEvent. OutputLogCommand copies the log file to a place chosen in a save dialog.
 * The account and system info commands build a presenter, hook both of its callbacks to destroy
 * it, and then block in showAndWait. The proxy command opens a Prism dialog by name. The
 * constructor also starts a background version check that sets HasUpdate.
 */
using Prinovex.Frame.Dialog.Auth.Presenter;
using Prinovex.Frame.Dialog.SystemInfo.Presenter;
using Prinovex.Model;
using Prinovex.Model.Events;
using Prinovex.Model.Manager;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Windows;
using System.Windows.Forms;
using SydeNex;
using Core.ViewModel;
using System.IO;
using Application = System.Windows.Application;
using Prinovex.Core.Config;
using System.Threading.Tasks;

namespace Prinovex.Frame.Launcher.ViewModel
{
    /// <summary>
    /// Launcherメイン画面のViewModel
    /// </summary>
    public sealed class LauncherMainViewModel : ViewModelBase
    {
        #region Field

        /// <summary>
        /// LauncherContentリージョン
        /// </summary>
        private const string ContentRegionName = "LauncherContentRegion";
        
        #endregion

        #region プロパティ

        /// <summary>
        /// イベントアグリゲーター
        /// </summary>
		IEventAggregator EventAggregator { get; }

        /// <summary>
        /// リージョンマネージャー
        /// </summary>
		IRegionManager RegionManager { get; }

        /// <summary>
		/// ダイアログのサービス
		/// </summary>
		IDialogService DialogService { get; }

        /// <summary>
        /// アップデートの有無
        /// </summary>
        public ReactiveProperty<bool> HasUpdate { get; } = new ReactiveProperty<bool>(false);

        /// <summary>
        /// ファイル選択を押下した際に呼ばれるコマンド
        /// </summary>
		public ReactiveCommand OpenFileCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// おみおくり情報ファイル選択を押下した際に呼ばれるコマンド
        /// </summary>
		public ReactiveCommand OpenPrinovexFileCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// アカウント情報を押下した際に呼ばれるコマンド
        /// </summary>
		public ReactiveCommand AccountInfoCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// システム情報を押下した際に呼ばれるコマンド
        /// </summary>
		public ReactiveCommand SystemInfoCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// プロキシ設定を押下した際に呼ばれるコマンド
        /// </summary>
		public ReactiveCommand OpenProxySettingCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// ログ出力を押下した際に呼ばれるコマンド
        /// </summary>
        public ReactiveCommand OutputLogCommand { get; } = new ReactiveCommand();

        #endregion

        #region メソッド

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="eventAggregator">イベント集約クラス</param>
        public LauncherMainViewModel(IEventAggregator eventAggregator, IRegionManager regionManager, IDialogService dialogService)
        {
            // eventAggregator初期化
            this.EventAggregator = eventAggregator;

            // Used only by OpenFileCommand, to navigate the content region.
            this.RegionManager = regionManager;

            // Used only by OpenProxySettingCommand.
            this.DialogService = dialogService;

            // 元ファイルを開くコマンド初期化
			OpenFileCommand
				.Subscribe(() =>
				{
                    // 画面遷移
                    this.RegionManager.RequestNavigate(ContentRegionName, "FileSelectView");
				})
				.AddTo(this.Disposables);

            // おみおくり情報を開くコマンド初期化
            OpenPrinovexFileCommand
                .Subscribe(() =>
                {
                    // コモンダイアログのインスタンス作成
                    var commonDialog = new OpenFileDialog()
                    {
                        Title = (string)Application.Current.FindResource("select_file1"),
                        Filter = (string)Application.Current.FindResource("select_miidelfile"),
                        RestoreDirectory = true
                    };

                    //ファイル名
                    string selectedPath = commonDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK ? commonDialog.FileName : "";

                    // パスが空なら処理終了
                    if (StringEx.empty(selectedPath))
                    {
                        // A cancelled dialog gives an empty string, so the event is published only
                        // for a chosen file. The dialog's title and filter come from application
                        // resources.
                        return;
                    }

                    // おみおくり情報表示イベントを登録
                    this.EventAggregator.GetEvent<OpenPrinovexFileEvent>().Publish(selectedPath);
                })
                .AddTo(this.Disposables);

            // OutPutLogコマンド初期化
            OutputLogCommand
                .Subscribe(() =>
                {
                    // ログファイルのパスを取得する
                    string path = ConfigPath.getLogFilePath();
                    // When no log file exists, the command ends quietly and the save dialog is
                    // never shown.
                    if(!File.Exists(path))
                    {
                        return;
                    }

                    // コモンダイアログのインスタンス作成
                    var commonDialog = new SaveFileDialog();
                    commonDialog.FilterIndex = 1;
                    // Pre-fills the suggested file name in the save dialog as log.
                    commonDialog.FileName = "log";

                    // Cancelling leaves nothing copied. On OK the copy overwrites any file already
                    // at the chosen name.
                    if (commonDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    {
                        return;
                    }

                    // ファイルをコピーする
                    File.Copy(path, commonDialog.FileName, true);
                })
                .AddTo(this.Disposables);

            // アカウント情報ボタン押下時のコマンド
            AccountInfoCommand
                .Subscribe(() =>
                {
                    // 認証情報ダイアログのPresenterのインスタンスを取得
                    AuthPresenter pres = AuthPresenter.create();

                    //ダイアログのイベントを登録
                    pres.ContinueFunc += p =>
                    {
                        // destroy closes the view and runs CleanUp, and closing the view also ends
                        // the ShowDialog call inside showAndWait below. The captured local is then
                        // set to null through the closure, dropping the reference this command
                        // held.
                        pres.destroy();
                        pres = null;
                    };
                    // The finish callback does the same teardown, so whichever of the two
                    // callbacks the presenter invokes closes the dialog.
                    pres.FinishFunc += () =>
                    {
                        pres.destroy();
                        pres = null;
                    };

                    //ダイアログ表示
                    pres.showAndWait();
                })
                .AddTo(this.Disposables);

            // システム情報ボタン押下したときのコマンド
            SystemInfoCommand
                .Subscribe(() =>
                {
                    // システム情報ダイアログのPresenterのインスタンスを取得
                    SystemInfoPresenter pres = SystemInfoPresenter.create();

                    //ダイアログのイベントを登録
                    pres.ContinueFunc += p =>
                    {
                        // Same teardown as the account dialog: either callback closes the view,
                        // cleans up and drops the captured presenter.
                        pres.destroy();
                        pres = null;
                    };
                    pres.FinishFunc += () =>
                    {
                        pres.destroy();
                        pres = null;
                    };

                    //ダイアログ表示
                    pres.showAndWait();
                })
                .AddTo(this.Disposables);

            // プロキシ設定ボタン押下したときのコマンド
            OpenProxySettingCommand
                .Subscribe(() =>
                {
                    // Prism's Show opens the dialog registered as ProxySettingView without
                    // blocking and with no parameters. The empty callback ignores the dialog's
                    // result.
                    this.DialogService.Show("ProxySettingView", new DialogParameters(), result => { });
                })
                .AddTo(this.Disposables);

            // バージョンチェック
            Task.Run(async () =>
            {
                // Runs on the thread pool so the constructor returns at once. A null, empty or
                // blank message means no update; any other text sets HasUpdate to true.
                var msg = await UserInfoManager.Instance.CheckAppVersion();
                this.HasUpdate.Value = !string.IsNullOrWhiteSpace(msg);
            });
        }
        #endregion
    }
}
