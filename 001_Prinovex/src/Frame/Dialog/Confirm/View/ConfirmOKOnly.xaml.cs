/*
 * Loads the ConfirmOKOnly layout; every other behavior of this dialog comes from ConfirmBase.
 */
namespace Prinovex.Frame.Dialog.Confirm.View
{
    /// <summary>
    /// ConfirmOKOnly.xaml の相互作用ロジック
    /// </summary>
    public partial class ConfirmOKOnly : ConfirmBase
    {
        public ConfirmOKOnly()
        {
            InitializeComponent();
        }
    }
}
