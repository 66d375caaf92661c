/*
 * Plain Button subclass; its type serves as the key for the default style WPF applies.
 */
using System.Windows;
using System.Windows.Controls;

namespace Prinovex.Frame.Support.Thumbnail
{
    public class MoveButton : Button
    {
        static MoveButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MoveButton), new FrameworkPropertyMetadata(typeof(MoveButton)));
        }
    }
}
