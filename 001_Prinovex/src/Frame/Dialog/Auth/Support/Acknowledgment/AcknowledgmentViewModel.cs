using Core.ViewModel;
using System.Windows.Input;

namespace Prinovex.Frame.Dialog.Auth.Support.Acknowledgment
{
    /// <summary>
    /// Message is set in the presenter constructor, after the view's DataContext.
    /// </summary>
    public class AcknowledgmentViewModel : ViewModelBase
    {
        private int _font_size = 10;
        
        public AcknowledgmentViewModel()
        {
        }

        /// <summary>
        /// Releases the Yes/No commands before the base cleanup.
        /// </summary>
        public override void CleanUp()
        {
            YesCommand = null;
            NoCommand = null;
            base.CleanUp();
        }


        private string _message = "";
        public string Message
        {
            get { return _message; }
            set
            {
                if (_message == value) return;
                _message = value;
                RaisePropertyChanged();
            }
        }


        public ICommand YesCommand { get; set; }
        public ICommand NoCommand { get; set; }


        public int FontSize
        {
            get { return _font_size; }
            set 
            {
                if (_font_size == value) return;
                _font_size = value;
                RaisePropertyChanged();
            }
        }
    }
}
