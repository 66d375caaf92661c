/*
 * Loads the ConfirmYesNo layout; every other behavior of this dialog comes from ConfirmBase.
 */
namespace Prinovex.Frame.Dialog.Confirm.View
{
    /// <summary>
    /// ConfirmYesNo.xaml の相互作用ロジック
    /// </summary>
    public partial class ConfirmYesNo : ConfirmBase
    {
        public ConfirmYesNo()
        {
            InitializeComponent();
        }
    }
}
