/*
 * Code-behind for the license release confirmation window; it only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Prinovex.Frame.Dialog.Auth.Support.Acknowledgment
{
    /// <summary>
    /// AcknowledgmentView.xaml の相互作用ロジック
    /// </summary>
    public partial class AcknowledgmentView : Window
    {
        public AcknowledgmentView()
        {
            InitializeComponent();
        }
    }
}
