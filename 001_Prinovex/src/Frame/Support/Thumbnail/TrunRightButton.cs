/*
 * Button subclass whose only code directs WPF to the default style keyed by TrunRightButton.
 */
using System.Windows;
using System.Windows.Controls;

namespace Prinovex.Frame.Support.Thumbnail
{
    public class TrunRightButton : Button
    {
        static TrunRightButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TrunRightButton), new FrameworkPropertyMetadata(typeof(TrunRightButton)));
        }
    }
}
