/*
 * Runs the launcher window by putting one page at a time into menu_area: a main menu, a file
 * picker, a license form or an error page. initialize wires the terminate callback and the view's
 * handlers, builds the sub-presenters with their views, shows MainView and then checks the app
 * version for an update alert. Each sub-presenter reports back through ContinueFunc or BackFunc,
 * and these call goTo to pick the next page. cleanUp closes the window and clears the view model,
 * sub-presenters and views.
 */
using System;
using System.Windows;
using System.Threading.Tasks;
using System.Windows.Media.Animation;

using Core.Core.Class;
using Core.Presenter;
using Core.Helper;

using PrinovexEngine.Action;

using Prinovex.Core.Command;
using Prinovex.Model.Data;
using Prinovex.Model.Info;
using Prinovex.Model.Context;
using Prinovex.Model.Manager;
using Prinovex.Model.Comparer;
using Prinovex.Frame.Main.ViewModel;
using SydeNex;
using SydeNex.Constant;
using Prinovex.Frame.Launcher.View;
using Prinovex.Frame.Launcher.View.Support.Main.MainView;
using Prinovex.Frame.Launcher.View.Support.FileSelect.View;
using Prinovex.Frame.Launcher.View.Support.License.View;
using Prinovex.Frame.Launcher.View.Support.Error.View;
using Prinovex.Frame.Launcher.View.Support.Main.ViewModel;
using Prinovex.Frame.Launcher.View.Support.FileSelect.Presenter;
using Prinovex.Frame.Launcher.View.Support.License.Presenter;
using Prinovex.Frame.Launcher.View.Support.Error.Presenter;

namespace Prinovex.Frame.Launcher.Presenter
{
    public class LauncherPresenter : PresenterBase<LauncherWindow, MainViewModel>
    {
        private FileSelectPresenter FileSelectPresenter { get; set; }

        private LicensePresenter LicensePresenter { get; set; }

        private ErrorPresenter ErrorPresenter { get; set; }

        private MainView MainView { get; set; }

        /// <summary>
        /// Filled through the out argument of FileSelectPresenter.create in setupCommand, like
        /// LicenseView and ErrorView below, and read by goTo.
        /// </summary>
        private FileSelectView FileSelectView;

        private LicenseView LicenseView;

        private ErrorView ErrorView;

        #region インスタンスメソッド

        /// <summary>
        /// Order matters: setupEvent wires the Loaded handler before the window is shown, and
        /// setupCommand must run before MainView is added to menu_area.
        /// </summary>
        public override async void initialize()
        {
            base.initialize();
            // Lets the view end the app: this launcher is cleaned up first, then the main view
            // model's terminate command runs.
            View.TerminateApp = () =>
            {
                // The command is taken before cleanUp, which drops the view model.
                var terminate = ViewModel.TerminateCommandFromLauncher;
                cleanUp();
                terminate.Execute(null);
            };
            setupEvent();
            setupCommand();
            View.menu_area.Children.Add(MainView);

            // Runs after MainView is already in menu_area; any non-null result only turns on the
            // update alert, and the returned URL is not otherwise used here.
            var url = await UserInfoManager.Instance.checkAppVersion();
            if (url != null)
            {
                ViewModel.UpdateAlertVisible = true;
            }
        }

        /// <summary>
        /// Repeats the check at the end of initialize: a non-null result from checkAppVersion sets
        /// UpdateAlertVisible.
        /// </summary>
        private async Task checkVersion()
        {
            var url = await UserInfoManager.Instance.checkAppVersion();
            if (url != null)
            {
                ViewModel.UpdateAlertVisible = true;
            }
        }

        /// <summary>
        /// goTo and the delegates set in setupCommand read the fields cleared here.
        /// </summary>
        public override void cleanUp()
        {
            if (View != null)
            {
                View.Close();
            }
            this.ViewModel = null;
            FileSelectPresenter = null;
            LicensePresenter = null;
            ErrorPresenter = null;
            MainView = null;
            FileSelectView = null;
            LicenseView = null;
            ErrorView = null;
            base.cleanUp();
        }

        public void show()
        {
            View.Show();
        }

        /// <summary>
        /// Only calls show; the menu fade-in is started by the Loaded handler from setupEvent, not
        /// here.
        /// </summary>
        public void showAndStartAnimation()
        {
            show();
        }

        public void hide()
        {
            View.Hide();
        }

        public void close()
        {
            View.Close();
        }

        #endregion

        #region プライベートメソッド

        /// <summary>
        /// Contains no await, so it runs to completion synchronously and only registers handlers on
        /// the view.
        /// </summary>
        private async void setupEvent()
        {
            View.Loaded += (s, e) =>
            {
                // After the splash view finishes, its callback fades menu_area from opacity 0 to 1
                // over one second.
                View.splash_view.startShow(() =>
                {
                    var storyboard = new Storyboard();
                    var animation = new DoubleAnimation
                    {
                        From = 0,
                        To = 1,
                        Duration = TimeSpan.FromSeconds(1)
                    };
                    Storyboard.SetTarget(animation, View.menu_area);
                    Storyboard.SetTargetProperty(animation, new PropertyPath(UIElement.OpacityProperty));
                    storyboard.Children.Add(animation);
                    ViewModel.DisplayAfterAnimationEndsEnabled = true;
                    storyboard.Begin();
                });
            };

            // The second callback ignores its check value and always opens the License page; the
            // first callback does nothing.
            View.CheckLicense = async () =>
            {
                await UserInfoManager.Instance.load(() =>
                {
                }, (check) =>
                {
                    goTo(LauncherType.License);
                });
            };
        }

        private void setupCommand()
        {
            // MainView shares the launcher's view model, so its bindings reach the OpenFileCommand
            // set at the end of this method.
            MainView = GenericHelper.CreateInstance<MainView>();
            MainView.DataContext = ViewModel;

            FileSelectPresenter = FileSelectPresenter.create(out FileSelectView);
            FileSelectPresenter.ContinueFunc = (obj) =>
            {
                // Cast with as, so an argument that is not a PDFPathTuple reaches the dialog as
                // null; the dialog delegate is called only when the view model has set it.
                PDFPathTuple pdfpath = obj as PDFPathTuple;
                if (ViewModel.CreateThumbnailDialog != null)
                {
                    ViewModel.CreateThumbnailDialog(pdfpath);
                }
            };
            FileSelectPresenter.BackFunc = (obj) =>
            {
                goTo(LauncherType.Main);
            };

            LicensePresenter = LicensePresenter.create(out LicenseView);
            LicensePresenter.ContinueFunc = (obj) =>
            {
                // A null argument or any status other than VersionError leads to Main; a non-null
                // argument must be a boxed RegistStatus for the cast to succeed.
                if (obj != null && (RegistStatus)obj == RegistStatus.VersionError)
                {
                    goTo(LauncherType.VersionError);
                }
                else
                {
                    goTo(LauncherType.Main);
                }
            };

            ErrorPresenter = ErrorPresenter.create(out ErrorView);
            ErrorPresenter.ContinueFunc = (obj) =>
            {
                goTo(LauncherType.Main);
            };

            // The command ignores its parameter and always shows the file picker.
            ViewModel.OpenFileCommand = new DelegateCommand()
            {
                ExecuteHandler = (p) =>
                {
                    goTo(LauncherType.FileSelect);
                }
            };
        }

        /// <summary>
        /// Clearing first keeps exactly one page in menu_area. For example,
        /// goTo(LauncherType.TimeError) clears the area, calls ErrorPresenter.setup(TimeError) and
        /// adds ErrorView; the three error cases share that one view, and an unlisted type leaves
        /// the area empty.
        /// </summary>
        public void goTo(LauncherType type)
        {
            View.menu_area.Children.Clear();
            switch (type)
            {
                case LauncherType.Main:
                    View.menu_area.Children.Add(MainView);
                    break;
                case LauncherType.FileSelect:
                    View.menu_area.Children.Add(FileSelectView);
                    break;
                case LauncherType.License:
                    // Both license text boxes are blanked each time the page is shown.
                    LicenseView.License.Text = "";
                    LicenseView.Sub.Text = "";
                    View.menu_area.Children.Add(LicenseView);
                    break;
                case LauncherType.OfflineError:
                    ErrorPresenter.setup(LauncherType.OfflineError);
                    View.menu_area.Children.Add(ErrorView);
                    break;

                case LauncherType.TimeError:
                    ErrorPresenter.setup(LauncherType.TimeError);
                    View.menu_area.Children.Add(ErrorView);
                    break;

                case LauncherType.VersionError:
                    ErrorPresenter.setup(LauncherType.VersionError);
                    View.menu_area.Children.Add(ErrorView);
                    break;
                default:
                    break;
            }
        }

        #endregion
        
        #region コンストラクタ

        /// <summary>
        /// Private, so instances come only from create.
        /// </summary>
        private LauncherPresenter(
            LauncherWindow v,
            MainViewModel vm
        ) : base(v, vm)
        {
        }

        public static LauncherPresenter create(MainViewModel mvm)
        {
            // Passes the view model and two null arguments to CreatePresenterHelper.create, naming
            // the window, view model and presenter types.
            return CreatePresenterHelper.create<LauncherWindow, MainViewModel, LauncherPresenter>(mvm, null, null);
        }
        #endregion
    }
}
