using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Prinovex.Model.Thubnail.Myadorner
{
    /// <summary>
    /// An adorner that hosts controls in a Grid over the adorned element; it adds itself to the
    /// element's adorner layer and leaves it on Detach.
    /// </summary>
    public abstract class ControlHostAdornerBase : Adorner
    {
        protected AdornerLayer AdornerLayer { get; }
        protected Grid Host { get; } = new Grid();

        protected ControlHostAdornerBase(UIElement adornedElement)
            : base(adornedElement)
        {
            AdornerLayer = AdornerLayer.GetAdornerLayer(adornedElement);
            AddVisualChild(Host);
            AdornerLayer.Add(this);
        }

        public void Detach()
        {
            AdornerLayer.Remove(this);
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => Host;

        protected override Size ArrangeOverride(Size finalSize)
        {
            Host.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}
