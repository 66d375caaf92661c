/*
 * Presents the version dialog; the OK command and the window closing both call FinishFunc, so
 * either way ends the dialog identically.
 */
using Prinovex.Core.Command;
using Core.Helper;
using Prinovex.Frame.Dialog.Version.View;
using Prinovex.Frame.Dialog.Version.ViewModel;
using System;
using System.Windows;

namespace Prinovex.Frame.Dialog.Version.Presenter
{
    public class VersionPresenter : DialogBase<VersionWindow, VersionViewModel>
    {
        /// <summary>
        /// ダイアログのタイプを取得する
        /// </summary>
        /// <returns></returns>
        public override DialogType getType()
        {
            return DialogType.Version;
        }

        public static VersionPresenter create()
        {
            return CreatePresenterHelper.create<VersionWindow, VersionViewModel, VersionPresenter>(null, null, null);
        }

        private VersionPresenter(VersionWindow v, VersionViewModel vm) : base(v, vm)
        {
            setupCommandObject();

            View.ClosedAction = () =>
            {
                FinishFunc();
            };
        }

        private void setupCommandObject()
        {
            // The command is assigned here, by the presenter, and cleared again by the view
            // model's CleanUp.
            ViewModel.RunOKCommand = new DelegateCommand
            {
                ExecuteHandler = (p) =>
                {
                    FinishFunc();
                }
            };
        }
    }
}
