/*
 * Internal Window subclass whose appearance comes from a default style keyed by its type.
 */
using System.Windows;

namespace Prinovex.Frame.Support
{
    class WindowChrome : Window
    {
        static WindowChrome()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WindowChrome), new FrameworkPropertyMetadata(typeof(WindowChrome)));
        }
    }
}
