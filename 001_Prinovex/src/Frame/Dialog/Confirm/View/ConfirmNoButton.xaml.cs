/*
 * Loads the ConfirmNoButton layout; every other behavior of this dialog is inherited from
 * ConfirmBase.
 */
namespace Prinovex.Frame.Dialog.Confirm.View
{
    /// <summary>
    /// ConfirmNoButton.xaml の相互作用ロジック
    /// </summary>
    public partial class ConfirmNoButton : ConfirmBase
    {
        public ConfirmNoButton()
        {
            InitializeComponent();
        }
    }
}
