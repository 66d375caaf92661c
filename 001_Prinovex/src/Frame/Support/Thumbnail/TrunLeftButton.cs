/*
 * Button subclass with no added behavior; WPF styles it through the default style keyed by
 * TrunLeftButton.
 */
using System.Windows;
using System.Windows.Controls;

namespace Prinovex.Frame.Support.Thumbnail
{
    public class TrunLeftButton : Button
    {
        static TrunLeftButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TrunLeftButton), new FrameworkPropertyMetadata(typeof(TrunLeftButton)));
        }
    }
}
