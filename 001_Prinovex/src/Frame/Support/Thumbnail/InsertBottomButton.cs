/*
 * Button subclass with no logic; overriding DefaultStyleKey ties it to a style keyed by
 * InsertBottomButton.
 */
using System.Windows;
using System.Windows.Controls;

namespace Prinovex.Frame.Support.Thumbnail
{
    public class InsertBottomButton : Button
    {
        static InsertBottomButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(InsertBottomButton), new FrameworkPropertyMetadata(typeof(InsertBottomButton)));
        }
    }
}
