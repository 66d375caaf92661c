/*
 * View model for a selectable point marker whose brushes follow its selection state. It starts
 * selected, with a red frame stroke, frame fill and center fill. Changing IsSelected raises its
 * own notification and swaps FrameStroke and CenterFill to red when selected or black when not,
 * and each of those raises its own notification as well. IsSelected leaves FrameFill unchanged.
 */
using Core.ViewModel;
using System.Windows.Media;

namespace Prinovex.Model.ThreePoint
{
    class PointModel : ViewModelBase
    {
        /// <summary>
        /// Starts true so that the initial red brushes match the selected state.
        /// </summary>
        private bool _is_selected = true;

        public bool IsSelected
        {
            get
            {
                return this._is_selected;
            }
            set
            {
                if (value == this._is_selected)
                    return;

                this._is_selected = value;
                this.RaisePropertyChanged("IsSelected");

                // New brushes are built on each change, and because the brush setters compare by
                // reference, each of these assignments raises PropertyChanged.
                FrameStroke = new SolidColorBrush(value ? Color.FromRgb(255, 0, 0) : Color.FromRgb(0, 0, 0));
                CenterFill = new SolidColorBrush(value ? Color.FromRgb(255, 0, 0) : Color.FromRgb(0, 0, 0));
            }
        }

        private SolidColorBrush _frame_stroke = new SolidColorBrush(Color.FromRgb(255, 0, 0));

        public SolidColorBrush FrameStroke
        {
            get
            {
                return this._frame_stroke;
            }
            set
            {
                if (value == this._frame_stroke)
                    return;

                this._frame_stroke = value;
                this.RaisePropertyChanged("FrameStroke");
            }
        }


        private SolidColorBrush _frame_fill = new SolidColorBrush(Color.FromRgb(255, 0, 0));

        public SolidColorBrush FrameFill
        {
            get
            {
                return this._frame_fill;
            }
            set
            {
                if (value == this._frame_fill)
                    return;

                this._frame_fill = value;
                this.RaisePropertyChanged("FrameFill");
            }
        }


        private SolidColorBrush _center_fill = new SolidColorBrush(Color.FromRgb(255, 0, 0));

        public SolidColorBrush CenterFill
        {
            get
            {
                return this._center_fill;
            }
            set
            {
                if (value == this._center_fill)
                    return;

                this._center_fill = value;
                this.RaisePropertyChanged("CenterFill");
            }
        }
    }
}
