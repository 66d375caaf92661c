/*
 * Drives the account dialog. The constructor wires four commands onto AuthViewModel and starts a
 * background load that fills the user name, masked license code, sub-code, converter version and
 * update notice. Releasing the license opens AcknowledgmentPresenter, whose ContinueFunc here
 * publishes a launcher switch to the license screen and hides this window. The usage command opens
 * NumberConfirmedPresenter. The update command asks for confirmation through
 * ConfirmPresenter.runConfirm before starting the updater next to the application. The account
 * load reads UserInfoManager first and falls back to the server only when no license code is
 * stored locally.
 */
using Core.Helper;
using Core.Presenter;
using CommonServiceLocator;
using Prinovex.Core.Command;
using Prinovex.Core.Net;
using Prinovex.Core.Net.Response;
using Prinovex.Frame.Dialog.Auth.Support.Acknowledgment;
using Prinovex.Frame.Dialog.Auth.Support.NumberConfirmed;
using Prinovex.Frame.Dialog.Auth.View;
using Prinovex.Frame.Dialog.Auth.ViewModel;
using Prinovex.Frame.Dialog.Confirm.Presenter;
using Prinovex.Frame.Launcher;
using Prinovex.Model.Events;
using Prinovex.Model.Manager;
using Prinovex.Model.PDFConvert;
using SydeNex;
using Prism.Events;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;

namespace Prinovex.Frame.Dialog.Auth.Presenter
{
    public class AuthPresenter : DialogBase<AuthWindow,AuthViewModel>
    {
        public Action OnLoggedOut { get; set; }

        /// <summary>
        /// These hold the most recent sub-dialog presenters; each run of the matching command
        /// replaces the previous instance with a new one.
        /// </summary>
        NumberConfirmedPresenter NumberConfirmedPresenter { get; set; }
        AcknowledgmentPresenter AcknowledgmentPresenter { get; set; }

        public AuthPresenter(AuthWindow v, AuthViewModel vm) : base(v, vm)
        {
            // Commands are assigned synchronously, before the background load starts, so the
            // buttons work while account data is still arriving.
            setupCommand();
            
            // Runs on a thread-pool thread, so the constructor returns before account data and the
            // version check arrive; the fields show their defaults until then. A failure is logged.
            var t = Task.Run(async () => { await setupAccount(); });
            t.ContinueWith(done => Log.write(done.Exception), TaskContinuationOptions.OnlyOnFaulted);
            
        }

        public static AuthPresenter create()
        {
            return CreatePresenterHelper.create<AuthWindow, AuthViewModel, AuthPresenter>();
        }


        public override DialogType getType()
        {
            return DialogType.Auth;
        }

        private void setupCommand()
        {
            ViewModel.ReleaseLicenseCommand = new DelegateCommand
            {
                ExecuteHandler = (p) =>
                {
                    AcknowledgmentView tmp_view = new AcknowledgmentView();
                    AcknowledgmentViewModel tmp_vm = new AcknowledgmentViewModel();

                    AcknowledgmentPresenter = new AcknowledgmentPresenter(tmp_view, tmp_vm);

                    // += combines with any handler already on the new presenter; this handler runs
                    // after AcknowledgmentPresenter has unregistered and published its logout
                    // event.
                    AcknowledgmentPresenter.ContinueFunc += () =>
                     {
                         try
                         {
                             // Resolution or publish failures are swallowed so that View.Hide
                             // below still runs; a missing aggregator simply skips the publish.
                             var ea = CommonServiceLocator.ServiceLocator.Current.TryResolve<IEventAggregator>();
                             ea?.GetEvent<GoToLauncherEvent>().Publish(LauncherType.License);
                         }
                         catch (Exception) { }

                         View.Hide();

                     };

                    tmp_view.Show();
                }
            };

            ViewModel.NumberConfirmedCommand = new DelegateCommand
            {
                ExecuteHandler = (p) =>
                {
                    NumberConfirmedView tmp_view = new NumberConfirmedView();
                    NumberConfirmedViewModel tmp_vm = new NumberConfirmedViewModel();

                    NumberConfirmedPresenter = new NumberConfirmedPresenter(tmp_view,tmp_vm);
                    tmp_view.Show();
                }
            };

            


            ViewModel.UpdateCommand = new DelegateCommand
            {
                ExecuteHandler = (p) =>
                {
                    // runConfirm returns true when the dialog ends through its cancel path
                    // (FinishFunc) and false only through the OK path, so true here means the user
                    // declined and nothing is started.
                    if(ConfirmPresenter.runConfirm((string)Application.Current.FindResource("update_work"), (string)Application.Current.FindResource("confirm"), Prinovex.Frame.Dialog.Confirm.Presenter.ConfirmType.YesNo,true))
                    {
                        return;
                    }
                    try
                    {

                        // The updater is looked up in the application's base directory, not the
                        // working directory.
                        string file_path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateManagerApp.exe");
                        if (File.Exists(file_path))
                        {
                            Process prc = new Process()
                            {
                                StartInfo = { FileName = file_path }
                            };

                            prc.Start();
                        }
                        else
                        {
                            // When the updater is missing, a warning is shown and no process is
                            // killed.
                            ConfirmPresenter.runConfirm((string)Application.Current.FindResource("not_exist_updatemanagerapp_exe"), (string)Application.Current.FindResource("warning"), Prinovex.Frame.Dialog.Confirm.Presenter.ConfirmType.CloseOnly,true);
                            return;
                        }
                        // Reached only once the updater has started: every process named Prinovex
                        // is killed so that it can replace them.
                        foreach (Process proc in Process.GetProcessesByName("Prinovex"))
                        {
                            proc.Kill();
                        }

                    }
                    catch (Exception ex)
                    {
                        // Failures to start the updater or kill processes are written to the
                        // console only; no dialog is shown.
                        Console.WriteLine(ex);
                    }
                    
                }
            };

            ViewModel.RunOKCommand = new DelegateCommand
            {
                ExecuteHandler=(p)=>
                {
                    // OK closes this dialog through the FinishFunc inherited from DialogBase.
                    FinishFunc();
                }
            };
        }

        private async Task setupAccount()
        {
            // UserName is set before any await, so it still appears when the server lookup below
            // returns null and the method stops early.
            var user_data = UserInfoManager.Instance.UserData;
            ViewModel.UserName = user_data.Name;

            string licensecode = "";
            string subcode = "なし";

            // A locally stored license code takes precedence. In that branch the sub-code also
            // comes from local data; otherwise both come from the server response.
            if (user_data.LicenseCode != null && !user_data.LicenseCode.empty())
            {
                licensecode = user_data.LicenseCode;
                if (!user_data.SubCode.empty())
                {
                    subcode = user_data.SubCode;
                }
            }
            else
            {
                // If the server fallback returns null, the load ends, leaving license, sub-code,
                // converter version and update notice at their view-model defaults.
                var li=await getLicenseFromHash();

                if (li == null) return;

                if(li.Data.License!=null && !li.Data.License.empty())
                {
                    licensecode = li.Data.License;
                }
                if(!li.Data.Sub.empty())
                {
                    subcode = li.Data.Sub;
                }
            }

            if (licensecode == null) return;
            
            // Only the first three characters are shown, followed by seven asterisks whatever the
            // real length, so "ABC123456" becomes "ABC*******".
            ViewModel.LicenseCode = licensecode.Substring(0, 3) + "*******";
            ViewModel.SubCode = subcode;

            ViewModel.GSVersion = GSPDFConverter.getVersion();

            // A non-empty result is treated as a newer available version: its text is placed
            // between the two resource strings and the update button is shown. An empty or null
            // result collapses the button and shows the up-to-date text.
            string version = await UserInfoManager.Instance.CheckAppVersion();
            Console.WriteLine("バージョン："+version);
            if (!string.IsNullOrEmpty(version))
            {
                ViewModel.VersionTransmissionText = (string)Application.Current.FindResource("latest_version") + version + (string)Application.Current.FindResource("version_old");
                ViewModel.UpdateButtonVisibility = Visibility.Visible;
            }
            else
            {
                ViewModel.VersionTransmissionText = (string)Application.Current.FindResource("current_latest");
                ViewModel.UpdateButtonVisibility = Visibility.Collapsed;
            }
        }

        public async Task<LicenseInfo> getLicenseFromHash()
        {
            // Only the second tuple element, the license info, is returned; the first element is
            // discarded.
            return (await ServerAPI.getLicenseAndSub()).Item2;
        }

    }
}
