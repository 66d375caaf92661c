using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Prinovex.Model.Thubnail.Myadorner
{
    /// <summary>
    /// Adorner that hosts controls in a Grid (Host) over the adorned element; it attaches itself to
    /// the element's adorner layer on creation and leaves it on Detach.
    /// </summary>
    public class ControlHostAdornerBase : Adorner
    {
        protected Grid Host { get; } = new Grid();

        protected AdornerLayer AdornerLayer { get; }

        public ControlHostAdornerBase(UIElement adornedElement)
            : base(adornedElement)
        {
            AdornerLayer = AdornerLayer.GetAdornerLayer(adornedElement);
            AddVisualChild(Host);
            AdornerLayer?.Add(this);
        }

        public void Detach()
        {
            AdornerLayer?.Remove(this);
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index)
        {
            return Host;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            Host.Measure(constraint);
            return base.MeasureOverride(constraint);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Host.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}
