/*
 * Drag callbacks: clearing the drag, and reporting the selected area as a WPF Rect.
 */
using System.Windows;

namespace Prinovex.Frame.Main.View
{
    internal interface IDragEvent
    {
        void OnDragClear();

        void OnDragSelectedRect(System.Windows.Rect rect);
    }
}
