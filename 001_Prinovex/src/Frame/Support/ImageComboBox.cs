/*
 * ComboBox subclass styled by its own type key. It adds a bindable Source image, registered as a
 * dependency property.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Prinovex.Frame.Support
{
    internal class ImageComboBox : ComboBox
    {
        public static readonly DependencyProperty SourceProperty;
        
        static ImageComboBox()
        {
            // default(ImageSource) is null, so Source stays empty until it is set or bound.
            SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource), typeof(ImageComboBox), new FrameworkPropertyMetadata(default(ImageSource)));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageComboBox), new FrameworkPropertyMetadata(typeof(ImageComboBox)));
        }
        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }
    }
}
