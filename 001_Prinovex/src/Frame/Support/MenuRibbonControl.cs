/*
 * Tab control styled by its own type key. Its static constructor also assigns the style key for
 * MenuRibbonItem.
 */
using System.Windows;
using System.Windows.Controls;

namespace Prinovex.Frame.Support
{
    
    internal class MenuRibbonControl : TabControl
    {
        static MenuRibbonControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MenuRibbonControl), new FrameworkPropertyMetadata(typeof(MenuRibbonControl)));
            // MenuRibbonItem has no static constructor, so its key is overridden only once this
            // type initializer has run. Another override for it elsewhere would throw, because
            // metadata can be overridden only once per type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MenuRibbonItem), new FrameworkPropertyMetadata(typeof(MenuRibbonItem)));
        }

    }
}
