/*
 * Empty splash view model that adds nothing to the ViewModelBase it extends.
 */
using System.Windows;

namespace Prinovex.Frame.SplashOld.ViewModel
{
    public class SplashViewModel : global::Core.ViewModel.ViewModelBase
    {

    }
}
