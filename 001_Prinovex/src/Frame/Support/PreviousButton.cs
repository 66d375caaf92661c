/*
 * Button subclass whose static constructor makes WPF look up a default style keyed by
 * PreviousButton.
 */
using System.Windows;
using System.Windows.Controls;

namespace Prinovex.Frame.Support
{
    public class PreviousButton : Button
    {
        static PreviousButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PreviousButton), new FrameworkPropertyMetadata(typeof(PreviousButton)));
        }
    }
}
