/*
 * Holds the display state of a numbered point marker. The number chooses a colour that is applied
 * as a single brush to both the frame stroke and the centre fill, while the frame fill stays a
 * translucent black. Each brush property raises a notification only when a different brush
 * instance is assigned.
 */
using Core.ViewModel;
using System.Windows.Media;

namespace Prinovex.Frame.Support.ThreePoint.ViewModel
{
    internal class CreatePointViewModel : ViewModelBase
    {
        private int _point_number;
        private SolidColorBrush _frame_stroke;
        private SolidColorBrush _center_fill;

        /// <summary>
        /// Only stores the value and notifies. Unlike the rectangle view-model, it changes no
        /// colours.
        /// </summary>
        public bool IsSelected
        {
            get => _is_selected;
            set
            {
                if(value == _is_selected)
                {
                    return;
                }
                _is_selected = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// There is no equality guard, so each assignment, even of the same number, builds a new
        /// brush. FrameStroke and CenterFill therefore always raise changes and share that brush
        /// instance. Until the first assignment, both are null.
        /// </summary>
        public int PointNumber
        {
            get => _point_number;
            set 
            { 
                _point_number = value;
                var brush = new SolidColorBrush(colorOfNumber(value));
                FrameStroke = brush;
                CenterFill = brush;
            }
        }
        public static Color colorOfNumber(int num)
        {
            // Numbers 0 and 1 get red and green. 2 and any other value, including negatives, fall
            // through to blue.
            switch (num)
            {
                case 0:
                    return Color.FromRgb(255, 0, 0);
                case 1:
                    return Color.FromRgb(0, 210, 0);
                case 2:
                default:
                    return Color.FromRgb(14, 83, 211);
            }
        }
        public SolidColorBrush FrameStroke
        {
            get => _frame_stroke;
            set
            {
                if (value == _frame_stroke)
                {
                    return;
                }
                _frame_stroke = value;
                RaisePropertyChanged();
            }
        }
        public SolidColorBrush FrameFill
        {
            get => _frame_fill;
            set
            {
                if (value == _frame_fill)
                {
                    return;
                }
                _frame_fill = value;
                RaisePropertyChanged();
            }
        }
        public SolidColorBrush CenterFill
        {
            get => _center_fill;
            set
            {
                if (value == _center_fill)
                {
                    return;
                }
                _center_fill = value;
                RaisePropertyChanged();
            }
        }
        private bool _is_selected = true;
        /// <summary>
        /// Black at alpha 50 of 255, so the frame interior stays mostly transparent.
        /// </summary>
        private SolidColorBrush _frame_fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb(50, 0, 0, 0));
    }
}
