/*
 * Declares a Button subclass styled by its own type key that also carries an image source for its
 * template.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Prinovex.Frame.Support
{

    internal class ColoredButton : Button
    {
        static ColoredButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColoredButton), new FrameworkPropertyMetadata(typeof(ColoredButton)));
        }

        /// <summary>
        /// Plain auto-property, not a dependency property, so it cannot be a binding target and
        /// changing it raises no notification.
        /// </summary>
        public ImageSource Source { get; set; }

    }
}
