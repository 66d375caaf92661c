/*
 * Holds the display state of a rectangle element: its selection state drives both the rectangle
 * brush and the button brush, and brush changes reach bound views through RaisePropertyChanged.
 * Mouse handling is not done here; three settable delegate properties carry handlers supplied from
 * outside, and a static button width is shared by every instance.
 */
using Core.ViewModel;
using Microsoft.Win32;
using Prinovex.Frame.Support.Rect.View;
using System;
using System.Windows.Input;
using System.Windows.Media;

namespace Prinovex.Frame.Support.Rect.ViewModel
{
    public class CreateRectViewModel : ViewModelBase
    {
        private bool _button_visible;

        /// <summary>
        /// Selecting updates ButtonVisible first, then sets RectColor to red when selected and blue
        /// otherwise. Because the field starts true, assigning true to a new instance returns early
        /// and leaves the button brush at its initial value.
        /// </summary>
        public bool IsSelected
        {
            get => _is_selected;
            set
            {
                if (_is_selected == value)
                {
                    return;
                }
                _is_selected = value;

                ButtonVisible = value;
                RectColor = value ?
                      new SolidColorBrush(Color.FromRgb(255, 0, 0))
                    : new SolidColorBrush(Color.FromRgb(0, 0, 255));

                RaisePropertyChanged();
            }
        }
        public bool ButtonVisible
        {
            get => _button_visible;
            // Raises no change notification of its own. Bindings see the switch through
            // ButtonColor, which becomes solid red when visible and a fully transparent brush
            // (alpha 0) when hidden.
            set
            {
                if (value == _button_visible)
                {
                    return;
                }
                _button_visible = value;

                ButtonColor = value ?
                      new SolidColorBrush(Color.FromRgb(214, 19, 19)) 
                    : new SolidColorBrush(Color.FromArgb(0,0, 0,0));
            }
        }
        public SolidColorBrush ButtonColor
        {
            get => _button_color;
            set
            {
                // SolidColorBrush does not override equality, so this is a reference check. Any
                // newly built brush, even one with the same colour, passes and raises a change.
                if (value == _button_color)
                {
                    return;
                }
                _button_color = value;
                RaisePropertyChanged();
            }
        }
        public SolidColorBrush RectColor
        {
            get => _rect_color;
            set
            {
                if (_rect_color == value)
                {
                    return;
                }
                _rect_color = value;
                RaisePropertyChanged();
            }
        }

        #region 定数
        public static double ButtonWidth => _button_width;
        #endregion

        #region メソッド
        public Func<object, MouseButtonEventArgs, bool> MouseDown { get; set; }
        public Func<object, MouseEventArgs, bool> MouseMove { get; set; }
        public Func<object, MouseButtonEventArgs, bool> MouseUP { get; set; }
        #endregion

        #region private
        private bool _is_selected = true;
        /// <summary>
        /// Starts as black at alpha 1, almost invisible, rather than the alpha-0 brush used for the
        /// hidden state.
        /// </summary>
        private SolidColorBrush _button_color =
            new SolidColorBrush(Color.FromArgb(1, 0, 0, 0));
        private SolidColorBrush _rect_color =
            new SolidColorBrush(Color.FromRgb(255,0,0));
        /// <summary>
        /// Static, so every instance reports the same width of 4.
        /// </summary>
        private static double _button_width = 4;
        #endregion
    }
}
