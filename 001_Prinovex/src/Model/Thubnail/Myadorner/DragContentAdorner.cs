/*
 * Draws a 70%-opaque copy of the dragged data, rendered with the given template, inside the host
 * panel of an adorner over the adorned element. Callers move it by passing pointer positions in
 * screen coordinates to SetScreenPosition.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Prinovex.Model.Thubnail.Myadorner
{
    public class DragContentAdorner : ControlHostAdornerBase
    {
        private readonly ContentPresenter _contentPresenter;

        private TranslateTransform _translate;
        private Point _offset;

        public DragContentAdorner(UIElement adornedElement, object draggedData, DataTemplate dataTemplate, Point offset)
            : base(adornedElement)
        {
            _contentPresenter = new ContentPresenter
            {
                Content = draggedData,
                ContentTemplate = dataTemplate,
                Opacity = 0.7
            };

            _translate = new TranslateTransform() { X = 0, Y = 0 };
            _contentPresenter.RenderTransform = _translate;
            _offset = offset;

            Host.Children.Add(_contentPresenter);

            // Top-left alignment makes the translate values mean the preview's top-left corner
            // within the adorned element, instead of an offset from a centred or stretched slot.
            _contentPresenter.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Left);
            _contentPresenter.SetValue(VerticalAlignmentProperty, VerticalAlignment.Top);
        }

        public void SetScreenPosition(Point screenPosition)
        {
            // The screen point is converted into the adorned element's coordinates and the grab
            // offset is subtracted, so the grabbed spot stays under the pointer. For example, a
            // pointer at local (120, 80) with offset (20, 10) puts the preview's corner at (100,
            // 70).
            Point pos = AdornedElement.PointFromScreen(screenPosition);
            _translate.X = pos.X - _offset.X;
            _translate.Y = pos.Y - _offset.Y;
            AdornerLayer.Update();
        }
    }
}
