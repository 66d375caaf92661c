/*
 * Positions a selection frame view on a Canvas over a page element, keeps it inside the page, and
 * mirrors its place as fractions of the page. The frame is inset by margin on every side, so its
 * canvas position and size include that margin while x1, y1, x2 and y2 describe only the inner
 * area. setPreData records the drag start, move places and clamps the frame and then refreshes the
 * fractions, and followZoom rebuilds position and size from the fractions when the view box
 * changes.
 */
using Core.Presenter;
using Core.ViewModel;
using Prinovex.Frame.Main.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Prinovex.Model.Selector
{
    public class SelectorPresenter<TView, TViewModel> : PresenterBase<TView, TViewModel> where TView : FrameworkElement where TViewModel : ViewModelBase
    {
        /// <summary>
        /// Drag-start state captured by setPreData; when move is not following the cursor, it adds
        /// the cursor's travel to pre_left and pre_top.
        /// </summary>
        protected Point pre_pos;
        public FrameworkElement parent;
        protected double pre_width;
        protected double pre_height;
        protected double pre_left;
        protected double pre_top;
        protected double margin;

        public MainViewModel MainViewModel { get; set; }

        // 1つしか選択できないので、ここで制御します
        private FrameworkElement _selected_obj;

        /// <summary>
        /// Setting null releases the mouse capture held by the current object; setting an object
        /// captures the mouse for it.
        /// </summary>
        protected FrameworkElement SelectedObject
        {
            get
            {
                return _selected_obj;
            }
            set
            {
                if (value == null)
                {
                    if (_selected_obj != null)
                    {
                        _selected_obj.ReleaseMouseCapture();
                    }

                    _selected_obj = null;
                }
                else
                {
                    _selected_obj = value;
                    _selected_obj.CaptureMouse();
                }
            }
        }

        public SelectorPresenter(TView v, TViewModel vm) : base(v, vm) { }

        /// <summary>
        /// Clamp example: with page_offset.X 100 and margin 10, a nextX of 80 fails 80 + 10 &lt;
        /// 100 and becomes 90, which puts the inner edge on the page's left edge.
        /// </summary>
        public void move(Point now_pos, bool to_cursor = true)
        {
            var distance = now_pos - pre_pos;
            var nextX = to_cursor ? (now_pos.X) - this.margin : pre_left + distance.X;
            var nextY = to_cursor ? (now_pos.Y) - this.margin : pre_top + distance.Y;

            // Offset of the page inside the canvas.
            var page_offset = parent.TranslatePoint(new Point(0, 0), (Canvas)View.Parent);


            if (nextX + this.margin < page_offset.X)
            {
                nextX = page_offset.X - this.margin;
            }

            if (nextY + this.margin < page_offset.Y)
            {
                nextY = page_offset.Y - this.margin;
            }

            // The right and bottom checks compare against the page's far edge, page_offset plus
            // ActualWidth or ActualHeight, and pull the frame back by its own size.
            if (nextX - this.margin + View.Width > page_offset.X + parent.ActualWidth)
            {
                nextX = page_offset.X + parent.ActualWidth - View.Width + this.margin;
            }

            if (nextY - this.margin + View.Height > page_offset.Y + parent.ActualHeight)
            {
                nextY = page_offset.Y + parent.ActualHeight - View.Height + this.margin;
            }

            Canvas.SetLeft(View, nextX);
            Canvas.SetTop(View, nextY);

            // Fractions are refreshed only when MainViewModel is set, because setCoodinate reads
            // its view box size.
            if (this.MainViewModel != null)
            {
                this.setCoodinate();
            }
        }

        /// <summary>
        /// Call this at the start of a drag, before move with to_cursor false, since that branch
        /// offsets from pre_left, pre_top and pre_pos; it also calls setCoodinate, which reads
        /// MainViewModel.
        /// </summary>
        public void setPreData(Point pre_pos)
        {
            this.pre_pos = pre_pos;
            pre_width = View.Width;
            pre_height = View.Height;
            pre_left = Canvas.GetLeft(View);
            pre_top = Canvas.GetTop(View);

            setCoodinate();
        }

        public void removeSelect()
        {
            SelectedObject = default(FrameworkElement);
        }

        private void updateTrans(Point now_pos)
        {
        }

        /// <summary>
        /// Inverse of setCoodinate, taking the page width as ViewboxWidth minus twice
        /// page_offset.X: with ViewboxWidth 1000, offset 100, margin 10 and x1 0.125, the left edge
        /// becomes 800 * 0.125 - 10 + 100 = 190.
        /// </summary>
        public virtual void followZoom()
        {
            var page_offset = this.parent.TranslatePoint(new Point(0, 0), (Canvas)View.Parent);

            Canvas.SetLeft(View, ((MainViewModel.ViewboxWidth - page_offset.X * 2) * this.x1 - this.margin) + page_offset.X);
            Canvas.SetTop(View, ((MainViewModel.ViewboxHeight - page_offset.Y * 2) * this.y1 - this.margin) + page_offset.Y);

            View.Width = (MainViewModel.ViewboxWidth - page_offset.X * 2) * (this.x2 - this.x1) + (this.margin * 2);
            View.Height = (MainViewModel.ViewboxHeight - page_offset.Y * 2) * (this.y2 - this.y1) + (this.margin * 2);
        }

        /// <summary>
        /// Example: ViewboxWidth 1000, page_offset.X 100, left 190, margin 10 and width 420 give x1
        /// = (190 - 100 + 10) / 800 = 0.125 and x2 = 0.125 + 400 / 800 = 0.625. Results are clamped
        /// so x1 and y1 stay at or above 0 and x2 and y2 at or below 1.
        /// </summary>
        protected void setCoodinate()
        {
            var page_offset = this.parent.TranslatePoint(new Point(0, 0), (Canvas)View.Parent);

            x1 = (Canvas.GetLeft(View) - page_offset.X + this.margin) / (MainViewModel.ViewboxWidth - page_offset.X * 2);
            y1 = (Canvas.GetTop(View) - page_offset.Y + this.margin) / (MainViewModel.ViewboxHeight - page_offset.Y * 2);
            x2 = x1 + (View.Width - this.margin * 2) / (MainViewModel.ViewboxWidth - page_offset.X * 2);
            y2 = y1 + (View.Height - this.margin * 2) / (MainViewModel.ViewboxHeight - page_offset.Y * 2);

            if (x1 < 0)
            {
                x1 = 0;
            }

            if (y1 < 0)
            {
                y1 = 0;
            }

            if (x2 > 1)
            {
                x2 = 1;
            }

            if (y2 > 1)
            {
                y2 = 1;
            }
        }

        public double x1 { get; set; }

        public double y1 { get; set; }

        public double x2 { get; set; }

        public double y2 { get; set; }
    }
}
