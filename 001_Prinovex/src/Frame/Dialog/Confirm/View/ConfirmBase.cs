/*
 * Empty WPF Window subclass whose constructor adds nothing to Window's own setup.
 */
using System.Windows;

namespace Prinovex.Frame.Dialog.Confirm.View
{
    public class ConfirmBase : Window
    {
        public ConfirmBase()
        {
        }
    }
}
