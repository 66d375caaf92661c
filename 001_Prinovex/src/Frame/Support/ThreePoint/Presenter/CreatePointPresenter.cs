/*
 * Manages one numbered point marker that can be dragged on a Canvas. The static create method
 * builds the view and view-model, adds the view to the canvas, assigns the number, parent element
 * and main view-model, then positions the marker. The private constructor wires mouse handlers
 * onto the view's Frame: a press starts a drag, moving updates the position while dragging, and
 * releasing both buttons ends it. followZoom places the view from its stored coordinates and the
 * main view-model's viewbox size.
 */
using Core.Helper;
using Prinovex.Frame.Main.ViewModel;
using Prinovex.Frame.Support.ThreePoint.View;
using Prinovex.Frame.Support.ThreePoint.ViewModel;
using Prinovex.Model.Selector;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Prinovex.Frame.Support.ThreePoint.Presenter
{
    class CreatePointPresenter : SelectorPresenter<CreatePoint, CreatePointViewModel>
    {
        private bool mouseRight;

        /// <summary>
        /// The view is added to the canvas first because CleanUp and the mouse handlers cast
        /// View.Parent to Canvas. Setting PointNumber here also picks the marker colours.
        /// </summary>
        public static CreatePointPresenter create(System.Windows.Point pos, Canvas canv, MainViewModel mvm, int number, FrameworkElement parent)
        {
            var pres = CreatePresenterHelper.create<CreatePoint, CreatePointViewModel, CreatePointPresenter>();
            canv.Children.Add(pres.getView());

            pres.ViewModel.PointNumber = number;
            pres.parent = parent;
            pres.MainViewModel = mvm;

            pres.move(pos, true);
            pres.setPreData(pos);
            pres.setCoodinate();

            return pres;
        }
        public CreatePoint getView()
        {
            return View;
        }
        public override void CleanUp()
        {
            ((Canvas)View.Parent).Children.Remove(View);
            base.CleanUp();
        }
        public void hide()
        {
            View.Visibility = Visibility.Hidden;
        }
        public void show()
        {
            View.Visibility = Visibility.Visible;
        }
        public System.Windows.Point getPoint()
        {
            return new System.Windows.Point(x1, y1);
        }
        public int getNumber()
        {
            return ViewModel.PointNumber;
        }
        public override void followZoom()
        {
            if (MainViewModel == null)
            {
                return;
            }

            // Centres the view on the scaled point. With ViewboxWidth 800, x1 0.25 and a view 10
            // wide, Left becomes 800*0.25-5 = 195.
            Canvas.SetLeft(View, MainViewModel.ViewboxWidth * x1 - View.Width / 2);
            Canvas.SetTop(View, MainViewModel.ViewboxHeight * y1 - View.Height / 2);
        }

        #region private
        private CreatePointPresenter(CreatePoint v, CreatePointViewModel vm)
            : base(v, vm)
        {
            setEventObject();
            // Half the view width, read after the base constructor has stored the view.
            margin = View.Width / 2;
        }
        private void setEventObject()
        {
            // Fires for any mouse button, so a right press also makes the Frame the selected
            // object and starts a drag. The cursor is hidden while dragging.
            View.Frame.MouseDown += (object s, MouseButtonEventArgs e) =>
            {
                SelectedObject = View.Frame;
                setPreData(e.GetPosition((Canvas)View.Parent));

                View.Frame.Cursor = Cursors.None;
                move(e.GetPosition((Canvas)View.Parent), true);
                setCoodinate();
            };
            View.Frame.MouseRightButtonDown += (object s, MouseButtonEventArgs e) =>
            {
                mouseRight = true;
            };
            View.Frame.MouseMove += (object s, MouseEventArgs e) =>
            {
                // Moves only while this Frame is the selected object, that is, between a press and
                // a full release.
                if (SelectedObject == View.Frame)
                {
                    move(e.GetPosition((Canvas)View.Parent), true);
                    setCoodinate();
                }
            };
            View.Frame.MouseUp += (object s, MouseButtonEventArgs e) =>
            {
                // The drag ends only when both the left and right buttons are up, so releasing one
                // button while the other is held keeps dragging. The cursor then returns to
                // SizeAll.
                if (Mouse.LeftButton == MouseButtonState.Released &&
                    Mouse.RightButton == MouseButtonState.Released
                    )
                {
                    SelectedObject = null;
                    mouseRight = false;
                    View.Frame.Cursor = Cursors.SizeAll;
                }
            };
        }
        #endregion
    }
}
