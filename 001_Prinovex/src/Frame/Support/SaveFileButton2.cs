/*
 * Button subclass distinct from SaveFileButton; its own style key lets the theme give it a
 * separate default style.
 */
using System.Windows;
using System.Windows.Controls;

namespace Prinovex.Frame.Support
{
    public class SaveFileButton2 : Button
    {
        static SaveFileButton2()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SaveFileButton2), new FrameworkPropertyMetadata(typeof(SaveFileButton2)));
        }
    }
}
