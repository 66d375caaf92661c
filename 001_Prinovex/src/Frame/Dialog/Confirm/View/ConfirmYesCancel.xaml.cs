/*
 * Loads the ConfirmYesCancel layout; every other behavior of this dialog is inherited from
 * ConfirmBase.
 */
namespace Prinovex.Frame.Dialog.Confirm.View
{
    /// <summary>
    /// ConfirmYesCancel.xaml の相互作用ロジック
    /// </summary>
    public partial class ConfirmYesCancel : ConfirmBase
    {
        public ConfirmYesCancel()
        {
            InitializeComponent();
        }
    }
}
