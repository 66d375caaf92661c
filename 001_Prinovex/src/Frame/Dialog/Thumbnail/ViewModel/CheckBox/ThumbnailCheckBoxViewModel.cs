/*
 * Holds the checked state of a single thumbnail check box for binding. It starts checked, and
 * raises IsChecked only when the value actually changes.
 */
using Core.ViewModel;

namespace Prinovex.Frame.Dialog.Thumbnail.ViewModel.CheckBox
{
    public class ThumbnailCheckBoxViewModel : ViewModelBase
    {
        bool _is_checked;

        public ThumbnailCheckBoxViewModel() : base()
        {
            _is_checked = true;
        }

        public bool IsChecked
        {
            get
            {
                return _is_checked;
            }
            set
            {
                if (_is_checked == value) return;
                _is_checked = value;
                RaisePropertyChanged("IsChecked");
            }
        }


    }
}
