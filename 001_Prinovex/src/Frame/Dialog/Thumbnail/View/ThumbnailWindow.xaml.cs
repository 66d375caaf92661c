/*
 * Forwards mouse, drag-and-drop, selection and check-box events from the window's thumbnail lists
 * to public Action properties, so the window itself holds no drag or selection logic. Each handler
 * is wired from the XAML, filters or converts its event arguments, and calls the matching delegate
 * through MethodEx.execute. Pointer positions are passed on in screen coordinates, converted from
 * the window-relative position. Whoever opens the window assigns the delegates, and the handlers
 * share no state with each other.
 */
using SydeNex;
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;

namespace Prinovex.Frame.Dialog.Thumbnail.View
{
    /// <summary>
    /// ThumbnailWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ThumbnailWindow : Window
    {
        #region サムネイルのドラッグ＆ドロップ操作関連イベント
        /// <summary>
        /// Receives the list that got the press, the press point in screen coordinates, and the
        /// element under the pointer; it is invoked only when both casts in the handler succeed.
        /// </summary>
        public Action<ItemsControl, Point, FrameworkElement> PrevListBox_PreviewMouseLeftButtonDown
        {
            get;
            set;
        }

        /// <summary>
        /// Takes the same arguments as PrevListBox_PreviewMouseLeftButtonDown, but is fed by the
        /// post-side list handler.
        /// </summary>
        public Action<ItemsControl, Point, FrameworkElement> PostListBox_PreviewMouseLeftButtonDown
        {
            get;
            set;
        }

        /// <summary>
        /// Receives the list and the current pointer position in screen coordinates on every mouse
        /// move; the list argument can be null when the sender is not an ItemsControl.
        /// </summary>
        public Action<ItemsControl, Point> ListBox_PreviewMouseMove
        {
            get;
            set;
        }

        public Action PrevListBox_PreviewMouseUp
        {
            get;
            set;
        }

        public Action PostListBox_PreviewMouseUp
        {
            get;
            set;
        }

        /// <summary>
        /// Receives the target list and the event's OriginalSource, the innermost element under the
        /// drop point, typed only as Object.
        /// </summary>
        public Action<ItemsControl, Object> ListBox_PreviewDrop
        {
            get;
            set;
        }

        public Action<ItemsControl, Object> ListBox_PreviewDragEnter
        {
            get;
            set;
        }

        public Action ListBox_PreviewDragLeave
        {
            get;
            set;
        }

        /// <summary>
        /// Receives only the screen position; unlike enter and drop, no list is passed.
        /// </summary>
        public Action<Point> ListBox_PreviewDragOver
        {
            get;
            set;
        }

        /// <summary>
        /// Receives the list's SelectedIndex, which WPF sets to -1 when nothing is selected.
        /// </summary>
        public Action<int> PrevListBox_SelectionChanged
        {
            get;
            set;
        }

        public Action<int> PostListBox_SelectionChanged
        {
            get;
            set;
        }

        public Action CheckStackPanel_PreviewMouseLeftButtonUp
        {
            get;
            set;
        }

        /// <summary>
        /// One delegate serves both states: true comes from the Checked handler, false from
        /// Unchecked.
        /// </summary>
        public Action<bool> PageNo_ChangedCheckStatus
        {
            get;
            set;
        }
        #endregion

        public ThumbnailWindow()
        {
            // Builds the XAML tree and connects the handlers below; PrevListBox and PostListBox
            // are null until this has run.
            this.InitializeComponent();
        }

        /// <summary>
        /// サムネイル一覧 ドラッグ進入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void listBox_PreviewDragEnter(object sender, DragEventArgs args)
        {
            ItemsControl source = sender as ItemsControl;
            // Events from any sender that is not an ItemsControl are ignored, so this delegate is
            // never given a null list.
            if (source == null) { return; }
            MethodEx.execute(ListBox_PreviewDragEnter, source, args.OriginalSource);
        }

        /// <summary>
        /// サムネイル一覧 ドラッグ離脱
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void listBox_PreviewDragLeave(object sender, DragEventArgs args)
        {
            MethodEx.execute(ListBox_PreviewDragLeave);
        }

        /// <summary>
        /// サムネイル一覧 ドラッグ中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void listBox_PreviewDragOver(object sender, DragEventArgs args)
        {
            // GetPosition is relative to this window, and PointToScreen turns it into screen
            // pixels; for example, (10,20) in a window whose client origin sits at (100,200) on
            // screen becomes (110,220) at 100% scaling.
            Point point = this.PointToScreen(args.GetPosition(this));
            MethodEx.execute(ListBox_PreviewDragOver, point);
        }

        /// <summary>
        /// サムネイル一覧 ドロップ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void listBox_PreviewDrop(object sender, DragEventArgs args)
        {
            ItemsControl source = sender as ItemsControl;
            if (source == null) { return; }
            MethodEx.execute(ListBox_PreviewDrop, source, args.OriginalSource);
        }

        /// <summary>
        /// 前プレビュー 左ボタン押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void prevListBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs args)
        {
            ItemsControl source = sender as ItemsControl;
            FrameworkElement original = args.OriginalSource as FrameworkElement;

            // Both casts must succeed, so a press whose OriginalSource is not a FrameworkElement,
            // such as a text Run, never reaches the delegate.
            if (source == null || original == null) { return; }
            MethodEx.execute(PrevListBox_PreviewMouseLeftButtonDown, source, this.PointToScreen(args.GetPosition(this)), original);
        }

        /// <summary>
        /// プレビュー設定サムネイル一覧 左ボタン押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void postListBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs args)
        {
            ItemsControl source = sender as ItemsControl;
            FrameworkElement original = args.OriginalSource as FrameworkElement;

            if (source == null || original == null) { return; }
            MethodEx.execute(PostListBox_PreviewMouseLeftButtonDown, source, this.PointToScreen(args.GetPosition(this)), original);
        }

        /// <summary>
        /// サムネイル一覧 マウス移動
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void listBox_PreviewMouseMove(object sender, MouseEventArgs args)
        {
            ItemsControl source = sender as ItemsControl;
            // The result of the as cast is passed on without a null check, unlike the press, enter
            // and drop handlers.
            MethodEx.execute(ListBox_PreviewMouseMove, source, this.PointToScreen(args.GetPosition(this)));
        }

        /// <summary>
        /// 前プレビュー マウスボタン離す
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void prevListBox_PreviewMouseUp(object sender, MouseButtonEventArgs args)
        {
            MethodEx.execute(PrevListBox_PreviewMouseUp);
        }

        /// <summary>
        /// プレビュー設定サムネイル一覧 マウスボタン離す
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void postListBox_PreviewMouseUp(object sender, MouseButtonEventArgs args)
        {
            MethodEx.execute(PostListBox_PreviewMouseUp);
        }

        /// <summary>
        /// 前プレビュー選択変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void prevlistBox_SelectionChanged(object sender, EventArgs args)
        {
            // The index is read from the named PrevListBox element rather than from sender, so
            // this handler always reports that list whichever control raised the event.
            MethodEx.execute(PrevListBox_SelectionChanged, PrevListBox.SelectedIndex);
        }

        /// <summary>
        /// プレビュー設定サムネイル選択変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void postlistBox_SelectionChanged(object sender, EventArgs args)
        {
            // Likewise reads PostListBox directly, so the delegate gets -1 while that list has no
            // selection.
            MethodEx.execute(PostListBox_SelectionChanged, PostListBox.SelectedIndex);
        }

        /// <summary>
        /// チェックボックスパネル 左ボタン離す
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void checkStackPanel_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs args)
        {
            MethodEx.execute(CheckStackPanel_PreviewMouseLeftButtonUp);
        }

        /// <summary>
        /// ページチェックボックスにチェック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void pageNo_Checked(object sender, System.Windows.RoutedEventArgs args)
        {
            // Checked and Unchecked both share PageNo_ChangedCheckStatus and differ only in this
            // flag.
            MethodEx.execute(PageNo_ChangedCheckStatus, true);
        }

        /// <summary>
        /// ページチェックボックスからチェック解除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void pageNo_Unchecked(object sender, System.Windows.RoutedEventArgs args)
        {
            MethodEx.execute(PageNo_ChangedCheckStatus, false);
        }
    }
}
