using Core.ViewModel;
using System.Windows.Input;

namespace Prinovex.Frame.Dialog.Confirm.ViewModel
{
    /// <summary>
    /// 確認ダイアログのビューモデル。コマンドは ConfirmPresenter が設定する
    /// </summary>
    public class ConfirmViewModel : ViewModelBase
    {
        public ICommand RunOKCommand { get; set; }
        public ICommand RunCancelCommand { get; set; }

        string _main_text = "";
        public string MainText
        {
            get { return _main_text; }
            set
            {
                if (_main_text == value) return;
                _main_text = value;
                RaisePropertyChanged();
            }
        }

        string _confirm_title = "";
        public string ConfirmTitle
        {
            get { return _confirm_title; }
            set
            {
                if (_confirm_title == value) return;
                _confirm_title = value;
                RaisePropertyChanged();
            }
        }
    }
}
