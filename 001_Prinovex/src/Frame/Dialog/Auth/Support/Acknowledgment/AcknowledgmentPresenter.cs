/*
 * Confirms license release. The constructor builds the message from resources, adding extra text
 * when PDFManager holds diff data, and binds Yes and No. Yes runs the release in a fixed order:
 * server notifications, local reset, hide, logout event, then the caller's ContinueFunc. No only
 * closes the window.
 */
using Core.Presenter;
using CommonServiceLocator;
using Prinovex.Core.Command;
using Prinovex.Core.Net;
using Prinovex.Frame.Launcher;
using Prinovex.Model.Events;
using Prinovex.Model.Manager;
using Prism.Events;
using System;
using System.Windows;

namespace Prinovex.Frame.Dialog.Auth.Support.Acknowledgment
{
    public class AcknowledgmentPresenter : PresenterBase<AcknowledgmentView, AcknowledgmentViewModel>
    {
        public Action ContinueFunc { get; set; }

        public AcknowledgmentPresenter(AcknowledgmentView v, AcknowledgmentViewModel vm) : base(v, vm)
        {

            ViewModel.Message=(string)Application.Current.FindResource("cancel_license_now");

            if (PDFManager.Instance.PDFDiffData != null)
            {
                ViewModel.Message += (string)Application.Current.FindResource("delete_NowDate");
                
            }
            setupCommand();
        }

        private void setupCommand()
        {
            ViewModel.YesCommand = new DelegateCommand
            {
                ExecuteHandler = async (p) =>
                {
                    // Floating licenses tell the server the app is terminating before
                    // unregistering; other buy types go straight to unregist. If an awaited call
                    // throws, none of the later local steps run.
                    if (UserInfoManager.Instance.BuyType == BuyTypes.Floating)
                    {
                        await ServerAPI.NotifyAppTerminate();
                    }
                    await ServerAPI.unregist();

                    // Local state is reset only after both server calls complete, so PDF data and
                    // the licence are still present while the server steps run.
                    PDFManager.resetInstance();

                    UserInfoManager.Instance.ClearLicence();

                    View.Hide();

                    //ログアウトを実行
                    var ea = CommonServiceLocator.ServiceLocator.Current.TryResolve<IEventAggregator>();
                    ea?.GetEvent<LoggedOutEvent>().Publish();

                    // ContinueFunc runs last, after the window is hidden and LoggedOutEvent is
                    // published; AuthPresenter uses it to switch the launcher.
                    ContinueFunc?.Invoke();
                }
            };
            ViewModel.NoCommand = new DelegateCommand
            {
                ExecuteHandler = (p) =>
                {
                    // No closes the window rather than hiding it, and performs no release or
                    // callback.
                    View.Close();
                }
            };
        }


    }
}
