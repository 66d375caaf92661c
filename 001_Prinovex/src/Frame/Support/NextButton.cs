/*
 * Button subclass with no behavior; its static constructor selects a default style keyed by its
 * type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Prinovex.Frame.Support
{
    public class NextButton : Button
    {
        static NextButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NextButton), new FrameworkPropertyMetadata(typeof(NextButton)));
        }
    }
}
