/*
 * Drives the launcher's error page. create builds the presenter together with its view and view
 * model. initialize wires the OK button to move the launcher on, and setup fills in the title and
 * message for one error kind. The offline case keeps OK available. The expired-offline and version
 * cases hide and disable it, so those pages offer no way forward through this button.
 */
using Core.Helper;
using Prinovex.Core.Command;
using Prinovex.Frame.Launcher.View.Support.Error.View;
using Prinovex.Frame.Launcher.View.Support.Error.ViewModel;
using Prinovex.Model.Manager;
using System;
using System.Windows;

namespace Prinovex.Frame.Launcher.View.Support.Error.Presenter
{
    class ErrorPresenter : LauncherBase<ErrorView, ErrorViewModel>
    {
        public static ErrorPresenter create(out ErrorView v)
        {
            return CreatePresenterHelper.create<ErrorView, ErrorViewModel, ErrorPresenter>(out v);
        }

        public override void cleanUp()
        {
            base.cleanUp();
        }

        public override void initialize()
        {
            base.initialize();

            this.ViewModel.OKCommand = new DelegateCommand()
            {
                ExecuteHandler = p =>
                {
                    // Passes null, as the error page has no result to hand on.
                    ContinueFunc(null);
                }
            };
        }

        public void setup(LauncherType type)
        {
            switch (type)
            {
                case LauncherType.OfflineError:
                    {
                        // StockTime is read as seconds; for example, 3600 gives a deadline one
                        // hour from now, shown to the minute in the message.
                        double stockTime = UserInfoManager.Instance.StockTime;
                        DateTime time = DateTime.Now.AddSeconds(stockTime);

                        ViewModel.ErrorTitle = "警告";
                        ViewModel.ErrorDetail = $"お使いのPCはオフラインです。\r\n{time:yyyy/MM/dd HH:mm} までにインターネットに接続して起動してください。";
                        break;
                    }
                case LauncherType.TimeError:
                    {
                        ViewModel.ErrorTitle = "ネットワークエラー";
                        ViewModel.ErrorDetail = $"オフライン利用期限が過ぎました。ネットワークに接続してください。";
                        // Collapsing and disabling the button means OKCommand cannot be reached
                        // from this page for this error.
                        View.okButton.Visibility = Visibility.Collapsed;
                        View.okButton.IsEnabled = false;
                        break;
                    }
                case LauncherType.VersionError:
                    {
                        ViewModel.ErrorTitle = "バージョンエラー";
                        ViewModel.ErrorDetail = $"現在のライセンスでこのバージョンは使用できません。";
                        View.okButton.Visibility = Visibility.Collapsed;
                        View.okButton.IsEnabled = false;
                        break;
                    }
            }
        }

        public override LauncherType getType() { return LauncherType.TimeError; }
        #region Private Method
        private ErrorPresenter(ErrorView v, ErrorViewModel vm) : base(v, vm) { }
        #endregion
    }
}
