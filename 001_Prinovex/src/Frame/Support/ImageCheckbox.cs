/*
 * Declares a RadioButton subclass styled by its own type key, so checking one clears the others in
 * its group.
 */
using System.Windows;
using System.Windows.Controls;

namespace Prinovex.Frame.Support
{
    internal class ImageCheckbox : RadioButton
    {
        static ImageCheckbox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageCheckbox), new FrameworkPropertyMetadata(typeof(ImageCheckbox)));
        }
    }
}
