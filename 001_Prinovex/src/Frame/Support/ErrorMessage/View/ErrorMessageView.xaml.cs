/*
 * Window code-behind whose constructor only loads the layout defined in its XAML file.
 */
using System.Windows;

namespace Prinovex.Frame.Support.ErrorMessage.View
{
    /// <summary>
    /// ErrorMessageView.xaml の相互作用ロジック
    /// </summary>
    public partial class ErrorMessageView : Window
    {
        public ErrorMessageView()
        {
            InitializeComponent();
        }
    }
}
