/*
 * Holds the text and the two commands that a confirmation dialog binds to.
 */
using Core.ViewModel;
using System.Windows.Input;

namespace Prinovex.Frame.Dialog.Confirm.ViewModel
{
    /// <summary>
    /// 確認ダイアログのビューモデル。文言とコマンドは表示前に ConfirmPresenter が設定する
    /// </summary>
    public class ConfirmViewModel : ViewModelBase
    {
        public ICommand RunOKCommand { get; set; }
        public ICommand RunCancelCommand { get; set; }

        /// <summary>
        /// These are plain auto-properties that raise no PropertyChanged, so a later change does
        /// not reach a view that is already bound.
        /// </summary>
        public string MainText { get; set; }
        public string ConfirmTitle { get; set; }
    }
}
