/*
 * Overlays an insertion cursor on the adorned element. It is stretched across the element's width
 * and pinned to the bottom edge, or to the top edge when showInTop is true, marking an insertion
 * point above or below the element.
 */
using System.Windows;

namespace Prinovex.Model.Thubnail.Myadorner
{
    public class InsertionAdorner :ControlHostAdornerBase
    {
        private readonly InsertionCursor _insertionCursor;

        public InsertionAdorner(UIElement adornedElement, bool showInTop = false)
            : base(adornedElement)
        {
            _insertionCursor = new InsertionCursor();
            Host.Children.Add(_insertionCursor);
            _insertionCursor.SetValue(VerticalAlignmentProperty, showInTop ? VerticalAlignment.Top : VerticalAlignment.Bottom);
            _insertionCursor.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
        }
    }
}
