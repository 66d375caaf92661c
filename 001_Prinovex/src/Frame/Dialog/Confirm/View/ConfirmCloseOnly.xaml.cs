/*
 * Loads the ConfirmCloseOnly layout; every other behavior of this dialog is inherited from
 * ConfirmBase.
 */
namespace Prinovex.Frame.Dialog.Confirm.View
{
    /// <summary>
    /// ConfirmCloseOnly.xaml の相互作用ロジック
    /// </summary>
    public partial class ConfirmCloseOnly : ConfirmBase
    {
        public ConfirmCloseOnly()
        {
            InitializeComponent();
        }
    }
}
