/*
 * Declares a Button subclass whose look comes from the default style keyed to its own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Prinovex.Frame.Support
{

    internal class BlackToBlueButton : Button
    {
        static BlackToBlueButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BlackToBlueButton), new FrameworkPropertyMetadata(typeof(BlackToBlueButton)));
        }
    }

}
