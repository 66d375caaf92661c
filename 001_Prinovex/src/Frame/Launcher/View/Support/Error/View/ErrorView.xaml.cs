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
        /// The view binds ErrorTitle, ErrorDetail and OKCommand. The presenter hides okButton for
        /// some errors.
        /// </summary>
        public ErrorView()
        {
            InitializeComponent();
        }
    }
}
