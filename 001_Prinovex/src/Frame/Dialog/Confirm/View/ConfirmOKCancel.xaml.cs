/*
 * Loads the ConfirmOKCancel layout; every other behavior of this dialog is inherited from
 * ConfirmBase.
 */
namespace Prinovex.Frame.Dialog.Confirm.View
{
    /// <summary>
    /// ConfirmOKCancel.xaml の相互作用ロジック
    /// </summary>
    public partial class ConfirmOKCancel : ConfirmBase
    {
        public ConfirmOKCancel()
        {
            InitializeComponent();
        }
    }
}
