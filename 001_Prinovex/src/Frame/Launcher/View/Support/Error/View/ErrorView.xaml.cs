using Prinovex.Model.Manager;
using System.Windows;
using System.Windows.Controls;

namespace Prinovex.Frame.Launcher.View.Support.Error.View
{
    /// <summary>
    /// ErrorView.xaml の相互作用ロジック
    /// </summary>
    public partial class ErrorView : UserControl
    {
        /// <summary>
        /// The launcher error page ("ErrorView"), bound to the Prism ErrorViewModel.
        /// </summary>
        public ErrorView()
        {
            InitializeComponent();
        }
    }
}
