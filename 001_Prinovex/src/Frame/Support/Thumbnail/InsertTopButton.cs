/*
 * Behavior-free Button subclass whose appearance comes from the default style registered for
 * InsertTopButton.
 */
using System.Windows;
using System.Windows.Controls;

namespace Prinovex.Frame.Support.Thumbnail
{
    public class InsertTopButton : Button
    {
        static InsertTopButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(InsertTopButton), new FrameworkPropertyMetadata(typeof(InsertTopButton)));
        }
    }
}
