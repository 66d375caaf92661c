/*
 * Magnifier window with two independent zoomable panes, each a scroll viewer around a scaled grid
 * and driven by its own slider. Dragging with the left button pans a pane, and the mouse wheel
 * steps the slider. When the slider changes the scale, the scroll-changed handler shifts the
 * offsets so the point under the mouse, or else the viewport centre, stays in place. Up and Down
 * keys are handed to actions supplied from outside. Left and right panes use identical logic on
 * separate fields and controls.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SydeNex;

namespace Prinovex.Frame.Thumbnail.View.Magnifier
{
    /// <summary>
    /// ThumbnailMagnifierView.xaml の相互作用ロジック
    /// </summary>
    public partial class ThumbnailMagnifierView : Window
    {
        /// <summary>
        /// Per-pane anchors in grid coordinates: the viewport centre after the last slider change
        /// and the mouse point before a wheel zoom. The third field holds the last drag position in
        /// viewer coordinates and is non-null only while a drag is active.
        /// </summary>
        private Point? lastCenterPositionOnTargetLeft;
        private Point? lastMousePositionOnTargetLeft;
        private Point? lastDragPointLeft;


        private Point? lastCenterPositionOnTargetRight;
        private Point? lastMousePositionOnTargetRight;
        private Point? lastDragPointRight;
        /// <summary>
        /// Page navigation callbacks invoked from PreviewKeyDown; they are set by the owning
        /// presenter.
        /// </summary>
        public Action UpKeyDown { get; set; }
        public Action DownKeyDown { get; set; }

        public ThumbnailMagnifierView()
        {
            InitializeComponent();
            scrollViewerLeft.ScrollChanged += LeftGrid_OnScrollViewerScrollChanged;
            scrollViewerLeft.MouseLeftButtonUp += LeftGrid_OnMouseLeftButtonUp;
            // Both the bubbling and the preview button-up events end the drag. The preview one
            // fires even if a child handles the click, and running the handler twice is harmless.
            scrollViewerLeft.PreviewMouseLeftButtonUp += LeftGrid_OnMouseLeftButtonUp;
            scrollViewerLeft.PreviewMouseWheel += LeftGrid_OnPreviewMouseWheel;
            scrollViewerLeft.PreviewMouseLeftButtonDown += LeftGrid_OnMouseLeftButtonDown;
            scrollViewerLeft.MouseMove += LeftGrid_OnMouseMove;
            sliderLeft.ValueChanged += LeftGrid_OnSliderValueChanged;

            scrollViewerRight.ScrollChanged += RightGrid_OnScrollViewerScrollChanged;
            scrollViewerRight.MouseLeftButtonUp += RightGrid_OnMouseLeftButtonUp;
            scrollViewerRight.PreviewMouseLeftButtonUp += RightGrid_OnMouseLeftButtonUp;
            scrollViewerRight.PreviewMouseWheel += RightGrid_OnPreviewMouseWheel;
            scrollViewerRight.PreviewMouseLeftButtonDown += RightGrid_OnMouseLeftButtonDown;
            scrollViewerRight.MouseMove += RightGrid_OnMouseMove;
            sliderRight.ValueChanged += RightGrid_OnSliderValueChanged;

        }

        /// <summary>
        /// Only acts during a drag. Each move scrolls by the distance since the previous move,
        /// opposite to the motion, so the content follows the cursor. Dragging 20 px right lowers
        /// the horizontal offset by 20.
        /// </summary>
        private void LeftGrid_OnMouseMove(object sender, MouseEventArgs e)
        {
            if (lastDragPointLeft.HasValue)
            {
                Point posNow = e.GetPosition(scrollViewerLeft);

                double dX = posNow.X - lastDragPointLeft.Value.X;
                double dY = posNow.Y - lastDragPointLeft.Value.Y;

                lastDragPointLeft = posNow;

                scrollViewerLeft.ScrollToHorizontalOffset(scrollViewerLeft.HorizontalOffset - dX);
                scrollViewerLeft.ScrollToVerticalOffset(scrollViewerLeft.VerticalOffset - dY);
            }
        }

        /// <summary>
        /// Captures the mouse so moves and release still arrive when the pointer leaves the viewer
        /// mid-drag.
        /// </summary>
        private void LeftGrid_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point mousePos = e.GetPosition(scrollViewerLeft);
            if (mousePos.X <= scrollViewerLeft.ViewportWidth && mousePos.Y < scrollViewerLeft.ViewportHeight) //make sure we still can use the scrollbars
            {
                scrollViewerLeft.Cursor = Cursors.SizeAll;
                lastDragPointLeft = mousePos;
                Mouse.Capture(scrollViewerLeft);
            }
        }

        /// <summary>
        /// Stores the cursor position on the grid before zooming so the scroll-changed handler can
        /// keep that point under the cursor. Each wheel event steps the slider by 0.1 whatever its
        /// size. Marking it handled stops the viewer from scrolling instead.
        /// </summary>
        private void LeftGrid_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            lastMousePositionOnTargetLeft = Mouse.GetPosition(gridLeft);

            if (e.Delta > 0)
            {
                sliderLeft.Value += 0.1;
            }

            if (e.Delta < 0)
            {
                sliderLeft.Value -= 0.1;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Resets cursor and capture and clears the drag point, which is what stops OnMouseMove
        /// from panning.
        /// </summary>
        private void LeftGrid_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            scrollViewerLeft.Cursor = Cursors.Arrow;
            scrollViewerLeft.ReleaseMouseCapture();
            lastDragPointLeft = null;
        }

        /// <summary>
        /// Applies the same factor to both axes, then records the viewport centre on the grid as
        /// the fallback anchor for zooms not started by the wheel.
        /// </summary>
        private void LeftGrid_OnSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            scaleTransformLeft.ScaleX = e.NewValue;
            scaleTransformLeft.ScaleY = e.NewValue;

            Point centerOfViewport = new Point(scrollViewerLeft.ViewportWidth / 2, scrollViewerLeft.ViewportHeight / 2);
            lastCenterPositionOnTargetLeft = scrollViewerLeft.TranslatePoint(centerOfViewport, gridLeft);
        }


        /// <summary>
        /// Only extent changes, which come from rescaling, are handled; plain scrolling passes
        /// through.
        /// </summary>
        private void LeftGrid_OnScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e.ExtentHeightChange != 0 || e.ExtentWidthChange != 0)
            {
                Point? targetBefore = null;
                Point? targetNow = null;

                // A wheel anchor takes priority and is used once, then cleared. Otherwise the
                // stored centre is compared with where the viewport centre now falls on the grid.
                if (!lastMousePositionOnTargetLeft.HasValue)
                {
                    if (lastCenterPositionOnTargetLeft.HasValue)
                    {
                        Point centerOfViewport = new Point(scrollViewerLeft.ViewportWidth / 2, scrollViewerLeft.ViewportHeight / 2);
                        Point centerOfTargetNow = scrollViewerLeft.TranslatePoint(centerOfViewport, gridLeft);

                        targetBefore = lastCenterPositionOnTargetLeft;
                        targetNow = centerOfTargetNow;
                    }
                }
                else
                {
                    targetBefore = lastMousePositionOnTargetLeft;
                    targetNow = Mouse.GetPosition(gridLeft);

                    lastMousePositionOnTargetLeft = null;
                }

                // Without any anchor, for example before the slider has ever moved, the offsets
                // are left as they are.
                if (targetBefore.HasValue)
                {
                    double dXInTargetPixels = targetNow.Value.X - targetBefore.Value.X;
                    double dYInTargetPixels = targetNow.Value.Y - targetBefore.Value.Y;

                    // Converts grid pixels to scroll pixels. At scale 2 the extent is twice the
                    // grid width, so an anchor drift of 10 grid px shifts the offset by 20.
                    double multiplicatorX = e.ExtentWidth / gridLeft.Width;
                    double multiplicatorY = e.ExtentHeight / gridLeft.Height;

                    double newOffsetX = scrollViewerLeft.HorizontalOffset - dXInTargetPixels * multiplicatorX;
                    double newOffsetY = scrollViewerLeft.VerticalOffset - dYInTargetPixels * multiplicatorY;

                    // Grid Width and Height default to NaN when not set explicitly, which makes
                    // the offsets NaN; the adjustment is skipped rather than scrolling to NaN.
                    if (double.IsNaN(newOffsetX) || double.IsNaN(newOffsetY))
                    {
                        return;
                    }

                    scrollViewerLeft.ScrollToHorizontalOffset(newOffsetX);
                    scrollViewerLeft.ScrollToVerticalOffset(newOffsetY);
                }
            }
        }




        /// <summary>
        /// Right-pane counterpart of LeftGrid_OnMouseMove, panning scrollViewerRight by each move's
        /// delta.
        /// </summary>
        private void RightGrid_OnMouseMove(object sender, MouseEventArgs e)
        {
            if (lastDragPointRight.HasValue)
            {
                Point posNow = e.GetPosition(scrollViewerRight);

                double dX = posNow.X - lastDragPointRight.Value.X;
                double dY = posNow.Y - lastDragPointRight.Value.Y;

                lastDragPointRight = posNow;
                scrollViewerRight.ScrollToHorizontalOffset(scrollViewerRight.HorizontalOffset - dX);
                scrollViewerRight.ScrollToVerticalOffset(scrollViewerRight.VerticalOffset - dY);
            }
        }

        /// <summary>
        /// Starts a right-pane drag only inside the viewport and captures the mouse for it.
        /// </summary>
        private void RightGrid_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point mousePos = e.GetPosition(scrollViewerRight);
            if (mousePos.X <= scrollViewerRight.ViewportWidth && mousePos.Y < scrollViewerRight.ViewportHeight) //make sure we still can use the scrollbars
            {
                scrollViewerRight.Cursor = Cursors.SizeAll;
                lastDragPointRight = mousePos;
                Mouse.Capture(scrollViewerRight);
            }
        }

        /// <summary>
        /// Records the cursor on gridRight and steps sliderRight by 0.1 per wheel event,
        /// suppressing normal scrolling.
        /// </summary>
        private void RightGrid_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            lastMousePositionOnTargetRight = Mouse.GetPosition(gridRight);

            if (e.Delta > 0)
            {
                sliderRight.Value += 0.1;
            }

            if (e.Delta < 0)
            {
                sliderRight.Value -= 0.1;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Ends a right-pane drag; safe to run twice for the same release.
        /// </summary>
        private void RightGrid_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            scrollViewerRight.Cursor = Cursors.Arrow;
            scrollViewerRight.ReleaseMouseCapture();
            lastDragPointRight = null;
        }

        /// <summary>
        /// Scales the right grid uniformly and records its viewport centre as the fallback zoom
        /// anchor.
        /// </summary>
        private void RightGrid_OnSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            scaleTransformRight.ScaleX = e.NewValue;
            scaleTransformRight.ScaleY = e.NewValue;

            Point centerOfViewport = new Point(scrollViewerRight.ViewportWidth / 2, scrollViewerRight.ViewportHeight / 2);
            lastCenterPositionOnTargetRight = scrollViewerRight.TranslatePoint(centerOfViewport, gridRight);
        }

        /// <summary>
        /// Right-pane counterpart of the extent-change correction, keeping the wheel point or
        /// viewport centre fixed across a zoom.
        /// </summary>
        private void RightGrid_OnScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e.ExtentHeightChange != 0 || e.ExtentWidthChange != 0)
            {
                Point? targetBefore = null;
                Point? targetNow = null;

                if (!lastMousePositionOnTargetRight.HasValue)
                {
                    if (lastCenterPositionOnTargetRight.HasValue)
                    {
                        Point centerOfViewport = new Point(scrollViewerRight.ViewportWidth / 2, scrollViewerRight.ViewportHeight / 2);
                        Point centerOfTargetNow = scrollViewerRight.TranslatePoint(centerOfViewport, gridRight);

                        targetBefore = lastCenterPositionOnTargetRight;
                        targetNow = centerOfTargetNow;
                    }
                }
                else
                {
                    targetBefore = lastMousePositionOnTargetRight;
                    targetNow = Mouse.GetPosition(gridRight);

                    lastMousePositionOnTargetRight = null;
                }

                if (targetBefore.HasValue)
                {
                    double dXInTargetPixels = targetNow.Value.X - targetBefore.Value.X;
                    double dYInTargetPixels = targetNow.Value.Y - targetBefore.Value.Y;

                    double multiplicatorX = e.ExtentWidth / gridRight.Width;
                    double multiplicatorY = e.ExtentHeight / gridRight.Height;

                    double newOffsetX = scrollViewerRight.HorizontalOffset - dXInTargetPixels * multiplicatorX;
                    double newOffsetY = scrollViewerRight.VerticalOffset - dYInTargetPixels * multiplicatorY;

                    if (double.IsNaN(newOffsetX) || double.IsNaN(newOffsetY))
                    {
                        return;
                    }

                    scrollViewerRight.ScrollToHorizontalOffset(newOffsetX);
                    scrollViewerRight.ScrollToVerticalOffset(newOffsetY);
                }
            }
        }

 

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {

        }

        /// <summary>
        /// Navigation keys go to the externally set actions. The event is not marked handled, so
        /// the keys still reach other handlers.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                 MethodEx.execute(UpKeyDown);
            }

            if (e.Key == Key.Down)
            {
                 MethodEx.execute(DownKeyDown);
            }
        }


    }

}
