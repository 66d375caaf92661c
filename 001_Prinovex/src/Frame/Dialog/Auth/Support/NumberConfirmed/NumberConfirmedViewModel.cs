/*
 * Bindable counters for the usage dialog; each setter raises PropertyChanged only when the value
 * actually changes.
 */
using Core.ViewModel;
using Prinovex.Model.Manager;

namespace Prinovex.Frame.Dialog.Auth.Support.NumberConfirmed
{
    public class NumberConfirmedViewModel:ViewModelBase
    {
        private int _current_used_sheets = 0;
        /// <summary>
        /// Stays null until the presenter sets either the limit or the unlimited text.
        /// </summary>
        private string _available_sheets = null;

        public NumberConfirmedViewModel()
        {
        }


        /// <summary>
        /// Holds the sum computed by NumberConfirmedPresenter, not a single value read from user
        /// data.
        /// </summary>
        public int CurrentUsedSheets
        {
            get { return _current_used_sheets; }
            set {
                if (_current_used_sheets == value) return;
                _current_used_sheets = value;
                RaisePropertyChanged();
            }
        }
        public string AvailableSheets
        {
            get { return _available_sheets; }
            set 
            {
                if (_available_sheets == value) return;
                _available_sheets = value;
                RaisePropertyChanged();
            }
        }

    }
}
