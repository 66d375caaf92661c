/*
 * Button subclass in the thumbnail namespace whose static constructor assigns a default style
 * keyed by its type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Prinovex.Frame.Support.Thumbnail
{
    public class DeleteButton : Button
    {
        static DeleteButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DeleteButton), new FrameworkPropertyMetadata(typeof(DeleteButton)));
        }
    }
}
