/*
 * Passes the thumbnail ListBox's preview drag, mouse and key events to delegate properties, so all
 * handling logic lives in whoever assigns them. Each handler hands over the ListBox itself,
 * together with the event's OriginalSource or a pointer position. Positions are turned from
 * ListBox-relative into screen coordinates. A delegate left unset is skipped by the
 * null-conditional call, so its events are dropped. Mouse moves reach the receiver only while the
 * left button is held.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Prinovex.Frame.Main.View.Thumbnail
{
    /// <summary>
    /// MainThumbnailView.xaml の相互作用ロジック
    /// The list's events go to the actions its presenter sets; points are in screen coordinates.
    /// </summary>
    public partial class MainThumbnailView : UserControl
    {
        public MainThumbnailView()
        {
            InitializeComponent();
        }

        public Action<ItemsControl, object> ThumbnailPreviewDragEnter { get; set; }
        public Action ThumbnailPreviewDragLeave { get; set; }
        public Action<Point> ThumbnailPreviewDragOver { get; set; }
        public Action<ItemsControl, object> ThumbnailPreviewDrop { get; set; }
        public Action<ItemsControl, Point, DependencyObject> ThumbnailPreviewMouseLeftButtonDown { get; set; }
        public Action<ItemsControl, Point> ThumbnailPreviewMouseMove { get; set; }
        public Action ThumbnailPreviewMouseUp { get; set; }
        public Action<Key> ThumbnailPreviewKeyDown { get; set; }

        /// <summary>
        /// PointToScreen needs the ListBox to be attached to a presentation source, otherwise it
        /// throws InvalidOperationException.
        /// </summary>
        private Point screenPoint(MouseEventArgs e)
        {
            return ListBox.PointToScreen(e.GetPosition(ListBox));
        }

        private void onPreviewDragEnter(object sender, DragEventArgs e)
        {
            // OriginalSource is the innermost element hit, which may be a part inside an item
            // template rather than the ListBox or the item.
            ThumbnailPreviewDragEnter?.Invoke(ListBox, e.OriginalSource);
        }

        private void onPreviewDragLeave(object sender, DragEventArgs e)
        {
            ThumbnailPreviewDragLeave?.Invoke();
        }

        private void onPreviewDragOver(object sender, DragEventArgs e)
        {
            // Same conversion as screenPoint, written out here because DragEventArgs is not a
            // MouseEventArgs.
            ThumbnailPreviewDragOver?.Invoke(ListBox.PointToScreen(e.GetPosition(ListBox)));
        }

        private void onPreviewDrop(object sender, DragEventArgs e)
        {
            ThumbnailPreviewDrop?.Invoke(ListBox, e.OriginalSource);
        }

        private void onPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The cast uses as, so a hit source that is not a DependencyObject arrives as null.
            ThumbnailPreviewMouseLeftButtonDown?.Invoke(ListBox, screenPoint(e), e.OriginalSource as DependencyObject);
        }

        private void onPreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Moves made with the left button up end here, so the receiver never sees hover
            // movement.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            ThumbnailPreviewMouseMove?.Invoke(ListBox, screenPoint(e));
        }

        private void onPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            ThumbnailPreviewMouseUp?.Invoke();
        }

        private void onPreviewKeyDown(object sender, KeyEventArgs e)
        {
            ThumbnailPreviewKeyDown?.Invoke(e.Key);
        }
    }
}
