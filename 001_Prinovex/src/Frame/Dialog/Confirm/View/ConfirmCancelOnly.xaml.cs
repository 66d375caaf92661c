/*
 * Loads the ConfirmCancelOnly layout; every other behavior of this dialog is inherited from
 * ConfirmBase.
 */
namespace Prinovex.Frame.Dialog.Confirm.View
{
    /// <summary>
    /// ConfirmCancelOnly.xaml の相互作用ロジック
    /// </summary>
    public partial class ConfirmCancelOnly : ConfirmBase
    {
        public ConfirmCancelOnly()
        {
            InitializeComponent();
        }
    }
}
