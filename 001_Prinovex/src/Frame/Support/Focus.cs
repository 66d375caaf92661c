/*
 * Label with a FocusChange dependency property that holds one of three focus states, defaulting to
 * NonActive. Its look comes from the default style keyed to its type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Prinovex.Frame.Support
{
    public class Focus : Label
    {
        public static readonly DependencyProperty FocusChangeProperty;

        /// <summary>
        /// Byte-backed enum; NonActive is its zero value and also the registered default of
        /// FocusChange.
        /// </summary>
        public enum FocusStatus : byte
        {
            NonActive,
            ThumbnailActive,
            MainActive
        }

        static Focus()
        {
            FocusChangeProperty = DependencyProperty.Register("FocusChange", typeof(FocusStatus), typeof(Focus), new FrameworkPropertyMetadata(FocusStatus.NonActive));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Focus), new FrameworkPropertyMetadata(typeof(Focus)));
        }

        public FocusStatus FocusChange
        {
            get { return (FocusStatus)GetValue(FocusChangeProperty); }
            set { SetValue(FocusChangeProperty, value); }
        }
    }
}
