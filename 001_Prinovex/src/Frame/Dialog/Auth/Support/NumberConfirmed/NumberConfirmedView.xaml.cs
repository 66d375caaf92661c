/*
 * Code-behind for the sheet usage window; it only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Prinovex.Frame.Dialog.Auth.Support.NumberConfirmed
{
    /// <summary>
    /// NumberConfirmedView.xaml の相互作用ロジック
    /// </summary>
    public partial class NumberConfirmedView : Window
    {
        public NumberConfirmedView()
        {
            InitializeComponent();
        }
    }
}
