/*
 * View model that holds only a settable close command; CleanUp sets it to null before running the
 * base cleanup, and the empty constructor leaves it unset.
 */
using Core.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Prinovex.Frame.Dialog.InstallCheck.ViewModel
{
    public class InstallCheckViewModel : ViewModelBase
    {
        public InstallCheckViewModel()
        {

        }

        public override void CleanUp()
        {
            RunCloseCommand = null;
            base.CleanUp();
        }

        public ICommand RunCloseCommand { get; set; }

    }
}
