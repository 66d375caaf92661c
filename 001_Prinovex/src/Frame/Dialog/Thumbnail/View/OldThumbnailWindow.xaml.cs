/*
 * A window that reports ViewCodes.Thumbnail as its view code and turns the WPF drag, mouse,
 * selection, check-box and close events wired in its XAML into calls on public Action properties
 * set by the window's owner. Each handler pulls out what the receiver needs, such as the sender as
 * an ItemsControl, the event's original source, a screen point or the selected index, and hands it
 * on through MethodEx.execute. The close events go straight to null-conditional Invoke instead.
 * The handlers keep nothing between events, so every reaction depends on what the owner has
 * assigned before the event fires.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using SydeNex;

namespace Prinovex.Frame.Dialog.Thumbnail.View
{
    /// <summary>
    /// OldThumbnailWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class OldThumbnailWindow : Window, IPrinovexView
    {
        /// <summary>
        /// [View] ビュー取得メソッド
        /// </summary>
        public ViewCodes ViewCode { get { return ViewCodes.Thumbnail; } }



        public OldThumbnailWindow()
        {
            InitializeComponent();
        }



        /// <summary>
        /// A sender that is not an ItemsControl ends the handler without calling the action;
        /// OriginalSource may be a nested child of the item under the pointer rather than the item
        /// itself.
        /// </summary>
        private void listBox_PreviewDragEnter(object sender, DragEventArgs args)
        {
            var listBox = sender as System.Windows.Controls.ItemsControl;
            if (listBox == null) { return; }

            MethodEx.execute(ListBox_PreviewDragEnter, listBox, args.OriginalSource);
        }
        private void listBox_PreviewDragLeave(object sender, DragEventArgs args)
        {
            MethodEx.execute(ListBox_PreviewDragLeave);
        }
        private void listBox_PreviewDragOver(object sender, DragEventArgs args)
        {
            // The window-relative position becomes a screen point, so the receiver gets
            // coordinates that do not depend on which element raised the event.
            var point = this.PointToScreen(new Point(args.GetPosition(this).X, args.GetPosition(this).Y));
            MethodEx.execute(ListBox_PreviewDragOver, point);
        }
        private void listBox_PreviewDrop(object sender, DragEventArgs args)
        {
            var listBox = sender as System.Windows.Controls.ItemsControl;
            if (listBox == null) { return; }

            MethodEx.execute(ListBox_PreviewDrop, listBox, args.OriginalSource);
        }
        private void prevListBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs args)
        {
            var listBox = sender as System.Windows.Controls.ItemsControl;
            // Both casts must succeed before anything is forwarded. A click whose original source
            // is a content element such as a Run is not a FrameworkElement, so that click is
            // dropped.
            var target = args.OriginalSource as FrameworkElement;
            if (listBox == null || target == null) { return; }

            var point = this.PointToScreen(new Point(args.GetPosition(this).X, args.GetPosition(this).Y));
            MethodEx.execute(PrevListBox_PreviewMouseLeftButtonDown, listBox, point, target);
        }
        private void postListBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs args)
        {
            var listBox = sender as System.Windows.Controls.ItemsControl;
            var target = args.OriginalSource as FrameworkElement;
            if (listBox == null || target == null) { return; }

            var point = this.PointToScreen(new Point(args.GetPosition(this).X, args.GetPosition(this).Y));
            MethodEx.execute(PostListBox_PreviewMouseLeftButtonDown, listBox, point, target);
        }
        private void listBox_PreviewMouseMove(object sender, MouseEventArgs args)
        {
            // Unlike the mouse-down handlers, this one does not check the cast, so a sender that
            // is not an ItemsControl reaches the action as null.
            var listBox = sender as System.Windows.Controls.ItemsControl;
            var point = this.PointToScreen(new Point(args.GetPosition(this).X, args.GetPosition(this).Y));
            MethodEx.execute(ListBox_PreviewMouseMove, listBox, point);
        }
        private void prevListBox_PreviewMouseUp(object sender, MouseButtonEventArgs args)
        {
            MethodEx.execute(PrevListBox_PreviewMouseUp);
        }
        private void postListBox_PreviewMouseUp(object sender, MouseButtonEventArgs args)
        {
            MethodEx.execute(PostListBox_PreviewMouseUp);
        }
        private void prevlistBox_SelectionChanged(object sender, EventArgs args)
        {
            // The index is read from the named PrevListBox, not from the sender, and is -1 when
            // the selection has been cleared.
            MethodEx.execute(PrevListBox_SelectionChanged, PrevListBox.SelectedIndex);
        }
        private void postlistBox_SelectionChanged(object sender, EventArgs args)
        {
            MethodEx.execute(PostListBox_SelectionChanged, PostListBox.SelectedIndex);
        }
        private void checkStackPanel_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs args)
        {
            MethodEx.execute(CheckStackPanel_PreviewMouseLeftButtonUp);
        }
        private void pageNo_Checked(object sender, RoutedEventArgs args)
        {
            // Checked and Unchecked share one action, and the bool tells them apart: true for
            // checked, false for unchecked.
            MethodEx.execute(PageNo_ChangedCheckStatus, true);
        }
        private void pageNo_Unchecked(object sender, RoutedEventArgs args)
        {
            MethodEx.execute(PageNo_ChangedCheckStatus, false);
        }
        private void pageSize_Checked(object sender, RoutedEventArgs args)
        {
            MethodEx.execute(PageSize_ChangedCheckStatus, true);
        }
        private void pageSize_Unchecked(object sender, RoutedEventArgs args)
        {
            MethodEx.execute(PageSize_ChangedCheckStatus, false);
        }
        private void onClosed(object sender, EventArgs e)
        {
            // Runs after the window has closed, whereas WindowClosing runs before. The
            // CancelEventArgs is not passed on, so that callback cannot cancel the close.
            ClosedAction?.Invoke();
        }
        private void OnClosing(object sender, CancelEventArgs e)
        {
            WindowClosing?.Invoke();
        }
        public Action ClosedAction { get; set; }
        public Action WindowClosing { get; set; }
        /// <summary>
        /// Set by the owner. It receives the list, the screen point of the press and the element
        /// under it, and fires in the tunnelling preview phase, before child controls handle the
        /// press.
        /// </summary>
        public Action<System.Windows.Controls.ItemsControl, Point, FrameworkElement> PrevListBox_PreviewMouseLeftButtonDown { get; set; }
        public Action<System.Windows.Controls.ItemsControl, Point, FrameworkElement> PostListBox_PreviewMouseLeftButtonDown { get; set; }
        public Action<System.Windows.Controls.ItemsControl, Point> ListBox_PreviewMouseMove { get; set; }
        public Action PrevListBox_PreviewMouseUp { get; set; }
        public Action PostListBox_PreviewMouseUp { get; set; }
        /// <summary>
        /// Both drop and drag-enter receive the target list and the raw original source, which the
        /// receiver must cast itself.
        /// </summary>
        public Action<System.Windows.Controls.ItemsControl, object> ListBox_PreviewDrop { get; set; }
        public Action<System.Windows.Controls.ItemsControl, object> ListBox_PreviewDragEnter { get; set; }
        public Action ListBox_PreviewDragLeave { get; set; }
        public Action<Point> ListBox_PreviewDragOver { get; set; }
        /// <summary>
        /// Receives SelectedIndex as read when the event fires, so -1 means nothing is selected.
        /// </summary>
        public Action<int> PrevListBox_SelectionChanged { get; set; }
        public Action<int> PostListBox_SelectionChanged { get; set; }
        public Action CheckStackPanel_PreviewMouseLeftButtonUp { get; set; }
        public Action<bool> PageNo_ChangedCheckStatus { get; set; }
        public Action<bool> PageSize_ChangedCheckStatus { get; set; }
    }
}
