/*
 * Code-behind for a user control that loads its XAML content and adds no behaviour.
 */
using System.Windows.Controls;

namespace Prinovex.Frame.Dialog.Thumbnail.View.Support.CancelModal
{
    /// <summary>
    /// CancelModalView.xaml の相互作用ロジック
    /// </summary>
    public partial class CancelModalView : UserControl
    {
        public CancelModalView()
        {
            InitializeComponent();
        }
    }
}
