/*
 * Button subclass whose static constructor makes WPF pick the default style keyed by LoupeButton.
 */
using System.Windows;
using System.Windows.Controls;

namespace Prinovex.Frame.Support.Thumbnail
{
    public class LoupeButton : Button
    {
        static LoupeButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LoupeButton), new FrameworkPropertyMetadata(typeof(LoupeButton)));
        }
    }
}
