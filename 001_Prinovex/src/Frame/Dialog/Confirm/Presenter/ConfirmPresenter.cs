/*
 * Builds and runs confirmation dialogs. create picks the window class for a ConfirmType and sets
 * topmost, title and text; runConfirm shows the dialog and turns the button pressed into a bool.
 * The OK command calls ContinueFunc and the cancel command calls FinishFunc. runConfirm's handlers
 * record which one ran and destroy the presenter. The constructor is private, so instances come
 * only from create.
 */
using Core.ViewModel;
using Prinovex.Core.Command;
using Prinovex.Frame.Dialog.Confirm.View;
using Prinovex.Frame.Dialog.Confirm.ViewModel;
using Prinovex.Model;
using Prism.Regions;
using System.Windows;
using Core.Presenter;
using Core.Helper;

namespace Prinovex.Frame.Dialog.Confirm.Presenter
{
    public class ConfirmPresenter : DialogBase<ConfirmBase, ConfirmViewModel>
    {
        public override DialogType getType()
        {
            return DialogType.Confirm;
        }

        /// <summary>
        /// Each ConfirmType maps to one view class. A type with no matching branch leaves v null,
        /// and the Topmost assignment then throws NullReferenceException.
        /// </summary>
        public static ConfirmPresenter create(ConfirmType type, string message,string title,bool topmost=false)
        {
            ConfirmBase v = null;
            if (type == ConfirmType.OKOnly)
            {
                v = new ConfirmOKOnly();

            }
            if (type == ConfirmType.OKCancel)
            {
                v = new ConfirmOKCancel();
            }
            if (type == ConfirmType.CancelOnly)
            {
                v = new ConfirmCancelOnly();
            }
            if (type == ConfirmType.CloseOnly)
            {
                v = new ConfirmCloseOnly();
            }
            if (type == ConfirmType.NoButton)
            {
                v = new ConfirmNoButton();
            }
            if (type == ConfirmType.YesCancel)
            {
                v = new ConfirmYesCancel();
            }
            if (type == ConfirmType.YesNo)
            {
                v = new ConfirmYesNo();
            }

            v.Topmost = topmost;

            var pres = new ConfirmPresenter(v, new ConfirmViewModel());
            pres.SetMainText(message, title);

            return pres;
            
        }
        public void SetMainText(string text,string title)
        {
            ViewModel.MainText = text;
            ViewModel.ConfirmTitle = title;
        }

        public static bool runConfirm(string message,string title="",ConfirmType type=ConfirmType.OKOnly,bool topmost=false)
        {
            // Starts true, so any ending other than the OK path reports true; only ContinueFunc
            // sets it to false.
            bool confirm_finish = true;
            ConfirmPresenter pres = null;

            // An empty title is replaced here by the "confirm" resource before it is used.
            if (string.IsNullOrEmpty(title)) title = (string)Application.Current.FindResource("confirm");

            if (pres == null)
            {
                
                pres = create(type, message,title, topmost);

                // Both handlers set pres to null after destroy, so a second invocation only sets
                // the flag.
                pres.FinishFunc = () =>
                {
                    confirm_finish = true;
                    if (pres != null)
                    {
                        pres.destroy();
                        pres = null;
                    }

                };

                pres.ContinueFunc = (obj) =>
                {
                    confirm_finish = false;
                    if (pres != null)
                    {
                        pres.destroy();
                        pres = null;
                    }

                };
                
            }
            // The result is read once showAndWait returns, after whichever handler ran has set
            // confirm_finish. For example, OK leads to ContinueFunc and false; Cancel leads to
            // FinishFunc and true.
            pres.showAndWait();

            return confirm_finish;
        }

        private ConfirmPresenter(ConfirmBase v,ConfirmViewModel vm) : base(v, vm)
        {
            setupCommandObject();
        }

        private void setupCommandObject()
        {
            ViewModel.RunOKCommand = new DelegateCommand
            {
                ExecuteHandler = (p) =>
                {
                    // OK passes null as the continue argument, which runConfirm's handler ignores.
                    ContinueFunc(null);
                }
            };

            ViewModel.RunCancelCommand = new DelegateCommand
            {
                ExecuteHandler = (p) =>
                {
                    FinishFunc();
                }
            };
        }


    }
}
