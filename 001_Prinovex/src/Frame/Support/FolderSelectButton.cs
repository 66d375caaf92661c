/*
 * Plain Button subclass whose only code points WPF at a default style keyed by FolderSelectButton.
 */
using System.Windows;
using System.Windows.Controls;

namespace Prinovex.Frame.Support
{
    public class FolderSelectButton : Button
    {
        static FolderSelectButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FolderSelectButton), new FrameworkPropertyMetadata(typeof(FolderSelectButton)));
        }
    }
}
