/*
 * Bindable state for the release confirmation: a message, Yes/No commands, and a font size that
 * notifies only on real changes.
 */
using Core.ViewModel;
using System.Windows.Input;

namespace Prinovex.Frame.Dialog.Auth.Support.Acknowledgment
{
    public class AcknowledgmentViewModel : ViewModelBase
    {
        private int _font_size = 10;
        
        public AcknowledgmentViewModel()
        {
        }

        /// <summary>
        /// Commands are dropped before the base cleanup so the view model releases the presenter's
        /// handlers.
        /// </summary>
        public override void CleanUp()
        {
            YesCommand = null;
            NoCommand = null;
            base.CleanUp();
        }


        /// <summary>
        /// This property raises no change notification, so later changes are not pushed to the
        /// view.
        /// </summary>
        public string Message { get; set; }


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
