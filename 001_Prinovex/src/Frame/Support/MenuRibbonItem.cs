/*
 * Empty TabItem subclass; its default style key is set by MenuRibbonControl's static constructor.
 */
using System.Windows.Controls;

namespace Prinovex.Frame.Support
{
    internal class MenuRibbonItem : TabItem
    {
    }
}
