/*
 * Declares a Button subclass whose look comes from the default style keyed to its own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Prinovex.Frame.Support
{

    internal class MaximizedButton : Button
    {
        static MaximizedButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MaximizedButton), new FrameworkPropertyMetadata(typeof(MaximizedButton)));
        }
    }

}
