/*
 * Builds a modal-style error dialog that shows a support code and a detail text, with a button
 * that expands or collapses the details. The static helpers call create to wire a new view and
 * view model to a presenter, attach a FinishFunc that destroys the presenter, then call
 * showAndWait. The OK command only runs FinishFunc, so closing behavior depends on the callback
 * each caller attaches. The toggle command reads ToggleChecked to choose the detail visibility and
 * the sign on the button.
 */
using Prinovex.Frame.Support.ErrorMessage.View;
using Prinovex.Frame.Support.ErrorMessage.ViewModel;
using Prinovex.Frame.Dialog;
using Prinovex.Core.Command;
using System;
using System.Text;

namespace Prinovex.Frame.Support.ErrorMessage.Presenter
{
    /// <summary>
    /// error message presenter
    /// </summary>
    public class ErrorMessagePresenter : DialogBase<ErrorMessageView,ErrorMessageViewModel>
    {

        /// <summary>
        /// dialog type
        /// </summary>
        /// <returns>DialogType：ErrorMessage</returns>
        public override DialogType getType()
        {
            return DialogType.ErrorMessage;
        }

        /// <summary>
        /// create error dialog
        /// </summary>
        /// <param name="support_code">code</param>
        /// <param name="details_text">error message details</param>
        /// <param name="topmost">topmost.default is true</param>
        /// <returns></returns>
        public static ErrorMessagePresenter create(string support_code ,string details_text, bool topmost = true)
        {
            ErrorMessageView v = new ErrorMessageView();
            // Topmost is set on the view before the presenter exists, so the setting is in place
            // before the dialog is first shown.
            v.Topmost = topmost;
            ErrorMessageViewModel vm = new ErrorMessageViewModel();
            ErrorMessagePresenter ret = new ErrorMessagePresenter(v, vm);
            // Filling the text in create means every dialog made here already has both texts
            // before showAndWait.
            ret.SetMainText(support_code ,details_text);
            return ret;
        }

        /// <summary>
        /// Set the display text in the dialog
        /// </summary>
        /// <param name="support_code">code</param>
        /// <param name="details_text">error message details</param>
        public void SetMainText(string support_code, string details_text)
        {
            // Both values go straight onto the view model with no null or empty check, so the view
            // shows whatever the caller passes.
            ViewModel.SupportCodeText = support_code;
            ViewModel.DatailsText = details_text;
        }

        /// <summary>
        /// display the error message
        /// </summary>
        /// <param name="support_code">code</param>
        /// <param name="details_text">error message details</param>
        /// <param name="topmost">topmost.default is true</param>
        /// <returns></returns>
        public static bool setErrorMessage(string support_code,string details_text, bool topmost = true)
        {
            bool confirm_finish = true;
            ErrorMessagePresenter pres = null;
            if (pres == null)
            {
                pres = create(support_code, details_text, topmost);
                // The closure captures pres, so the OK command can destroy this presenter and
                // clear the local reference. The null check inside keeps a second run from calling
                // destroy again.
                pres.FinishFunc = new Action(() =>
                {
                    confirm_finish = true;
                    if (pres != null)
                    {
                        pres.destroy();
                        pres = null;
                    }
                });
            }
            // Each call builds a fresh presenter, so repeated errors each get their own dialog.
            pres.showAndWait();

            return confirm_finish;
        }

        /// <summary>
        /// Displays the stack trace of the exception in the error message.
        /// </summary>
        /// <param name="e">exception</param>
        /// <param name="support_code">code</param>
        /// <param name="topmost">topmost.default is true</param>
        /// <returns></returns>
        public static bool setCatchErrorLog(Exception e, string support_code, bool topmost = true)
        {
            bool confirm_finish = true;
            ErrorMessagePresenter pres = null;
            StringBuilder sb = new StringBuilder();
            // TargetSite can be null, and the null-conditional then adds nothing, so a message
            // reads like "App : Boom [  ]".
            sb.AppendLine(e.Source + " : " + e.Message + " [ " + e.TargetSite?.ToString() + " ]");
            // For an exception that was never thrown, StackTrace is null and AppendLine adds only
            // a line break.
            sb.AppendLine(e.StackTrace);
            if (pres == null)
            {
                // A null support code becomes an empty string, so the view model never receives
                // null here.
                pres = create(support_code??"", sb.ToString(), topmost);
                pres.FinishFunc = new Action(() =>
                {
                    confirm_finish = true;
                    if (pres != null)
                    {
                        pres.destroy();
                        pres = null;
                    }
                });
            }
            pres.showAndWait();

            return confirm_finish;
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="v">View</param>
        /// <param name="vm">ViewModel</param>
        private ErrorMessagePresenter(ErrorMessageView v , ErrorMessageViewModel vm):base(v ,vm)
        {
            // The commands must exist before the view binds to them, so they are created during
            // construction.
            setupCommandObject();
            // Details start with the toggle unchecked. The toggle content and visibility are only
            // updated when the toggle command first runs.
            ViewModel.ToggleChecked = false;
        }

        /// <summary>
        /// Create a ViewModel command
        /// </summary>
        private void setupCommandObject()
        {
            ViewModel.RunOKCommand = new DelegateCommand()
            {
                ExecuteHandler = p =>
                {
                    // The OK button has no closing logic of its own. It delegates to the
                    // FinishFunc that the caller assigned after construction.
                    FinishFunc();
                }
            };
            ViewModel.DetailsToggleCommand = new DelegateCommand()
            {
                ExecuteHandler = p =>
                {
                    // The handler reads ToggleChecked when it runs. True shows the details with
                    // "－", and any other value collapses them with "＋".
                    if(ViewModel.ToggleChecked == true)
                    {
                        ViewModel.ToggleContent = "－";
                        ViewModel.DatailesVisible = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        ViewModel.ToggleContent = "＋";
                        ViewModel.DatailesVisible = System.Windows.Visibility.Collapsed;
                    }
                }
            };
        }
    }
    

}
