/*
 * Declares a Button subclass whose appearance comes from the default style keyed to its own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Prinovex.Frame.Support
{
    internal class ImageButton : Button
    {
        static ImageButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageButton), new FrameworkPropertyMetadata(typeof(ImageButton)));
        }
    }
}
