/*
 * Holds the error page's title, detail text and OK command for binding, and raises a change
 * notification whenever the title or detail is set.
 */
using Core.ViewModel;
using System.Windows.Input;

namespace Prinovex.Frame.Launcher.View.Support.Error.ViewModel
{
    class ErrorViewModel : ViewModelBase
    {
        /// <summary>
        /// Clears only the two texts, each raising a notification; OKCommand is left as assigned.
        /// </summary>
        public override void cleanUp()
        {
            ErrorTitle = null;
            ErrorDetail = null;
        }

        #region Binging Properties

        /// <summary>
        /// A plain auto-property, so assigning it raises no change notification.
        /// </summary>
        public ICommand OKCommand { get; set; }

        public string ErrorTitle
        {
            get
            {
                return this._error_title;
            }
            set
            {
                this._error_title = value;
                this.onPropertyChanged("ErrorTitle");
            }
        }
        private string _error_title;

        public string ErrorDetail
        {
            get
            {
                return this._error_detail;
            }
            set
            {
                this._error_detail = value;
                this.onPropertyChanged("ErrorDetail");
            }
        }
        private string _error_detail;

        #endregion
    }
}
