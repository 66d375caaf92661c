/*
 * Draws an on-canvas rectangle that the user first sizes, then resizes through eight edge and
 * corner handles or drags by its body. create builds the presenter, adds its view to the canvas,
 * stores the main view model and presenter, the parent element and the caller's list of
 * rectangles, then positions it and records the start data. While IsCreating holds, handle cursors
 * are hidden; the first left-button release ends creation, shows the buttons and restores the
 * resize cursors. Afterwards a press records the pressed shape and position, each mouse move
 * passes the pointer to updateSize, and each release calls removeSelect.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Prinovex.Frame.Support.Rect.ViewModel;
using Prinovex.Frame.Support.Rect.View;
using Prinovex.Frame.Main.Presenter;
using Prinovex.Frame.Main.ViewModel;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Input;
using Core.ViewModel;
using Core.Helper;
using Prinovex.Model.Selector;

namespace Prinovex.Frame.Support.Rect.Presenter
{
	public class CreateRectPresenter : SelectorPresenter<View.CreateRect, CreateRectViewModel>
	{
		public static CreateRectPresenter create(Point pos, Canvas canv, MainViewModel mvm, MainPresenter mp, FrameworkElement parent, List<CreateRectPresenter> rects)
		{
			var p = CreatePresenterHelper.create<View.CreateRect, CreateRectViewModel, CreateRectPresenter>();
			// The view goes on the canvas first, because the handlers cast View.Parent to Canvas.
			canv.Children.Add(p.getView());
			p.MainViewModel = mvm;
			p.MainPresenter = mp;
			p.parent = parent;
			// The caller's list itself is stored, so every rectangle created with it shares one
			// list.
			p.Rects = rects;
			p.move(pos, true);
			p.setPreData(pos);
			p.setCoodinate();

			return p;

		}
		private List<CollideInformation> CollideInformation = new List<CollideInformation>();
		private bool IsCreating { get; set; } = true;
		private List<CreateRectPresenter> Rects = new List<CreateRectPresenter>();

		private CreateRectPresenter(View.CreateRect v, CreateRectViewModel vm) : base(v, vm)
		{
			setEventObject();
			IsCreating = true;
			// margin is the handle width, the offset used when converting pointer positions into
			// edges.
			margin = CreateRectViewModel.ButtonWidth;
			setCursor(false);
			System.Windows.Input.Mouse.SetCursor(Cursors.None);
			foreach (var r in Rects)
			{
				CollideInformation.Add(new CollideInformation()
				{
					op_rect = r,
					right = false,
					bottom = false,
					left = false,
					top = false
				});
			}
		}
		private void setEventObject()
		{
			var v = View;

			// Only a press on a Rectangle (a handle or the body) becomes SelectedObject; the press
			// point is recorded in the parent canvas's coordinates.
			v.mouseDown += (object s, MouseEventArgs e) =>
			{
				IsSelected = true;
				if (s.GetType() == typeof(Rectangle))
				{
					SelectedObject = (Rectangle)s;
					setPreData(e.GetPosition((Canvas)View.Parent));
				}
			};
			View.MouseLeftButtonUp += (object s, MouseButtonEventArgs e) =>
			{
				if (IsCreating)
				{
					ViewModel.ButtonVisible = true;
					IsCreating = false;
					setCursor(true);
					setCoodinate();
					System.Windows.Input.Mouse.SetCursor(Cursors.Arrow);
				}
				removeSelect();
			};
			View.MouseMove += (object sender, MouseEventArgs e) =>
			{
				// updateSize does nothing unless a shape was pressed, so plain hovering only
				// changes the cursor.
				View.RectArea.Cursor = IsSelected ? Cursors.SizeAll : Cursors.Arrow;

				updateSize(e.GetPosition((Canvas)View.Parent));
			};
		}

		public View.CreateRect getView()
		{
			return View;
		}
		private void updateSize(Point now_pos)
		{
			// The smallest side is two handle widths plus the stroke, e.g. 10 + 10 + 2 = 22.
			var min_width = View.NWButton.Width * 2 + View.RectArea.StrokeThickness;
			if (SelectedObject != null)
			{
				// Each handle enables the edges it touches; the body enables all four and sets
				// isenter, which skips resizing and drags the whole rectangle through move
				// instead.
				bool move_left = SelectedObject == View.NWButton || SelectedObject == View.WButton || SelectedObject == View.SWButton
				|| SelectedObject == View.RectArea;
				bool move_top = SelectedObject == View.NWButton || SelectedObject == View.NButton || SelectedObject == View.NEButton
				|| SelectedObject == View.RectArea;
				bool move_right = SelectedObject == View.NEButton || SelectedObject == View.EButton || SelectedObject == View.SEButton
				|| SelectedObject == View.RectArea;
				bool move_bottom = SelectedObject == View.SWButton || SelectedObject == View.SButton || SelectedObject == View.SEButton
				|| SelectedObject == View.RectArea;
				bool isenter = SelectedObject == View.RectArea;
				var viewbox_width = MainViewModel.ViewboxWidth;
				var viewbox_height = MainViewModel.ViewboxHeight;
				// The parent's origin in canvas coordinates is the furthest left and top the
				// rectangle may reach.
				Point parent_point = parent.TranslatePoint(new Point(0, 0), (Canvas)View.Parent);

				//左右の拡大縮小処理
				if ((move_left || move_right) && !isenter)
				{
					if (move_left && View.Width > min_width)
					{
						double left_w = now_pos.X - margin;
						if (left_w + margin < parent_point.X)
						{
							left_w = parent_point.X - margin;
							var w = pre_width - parent_point.X + pre_left + margin;
							if (View.Width != w)
							{
								View.Width = w;
							}

						}
						Canvas.SetLeft(View, left_w);
					}
					if (move_right || Canvas.GetLeft(View) > parent_point.X - margin)
					{
						// Dragging the left edge keeps the right edge fixed: with pre_left 100,
						// pre_width 200, margin 10 and pointer X 150, left becomes 140 and width
						// 160, so the right edge stays at 300.
						double rightw = isenter ? View.Width :
							move_right ? now_pos.X - pre_left + margin :
							pre_width - now_pos.X + pre_left + margin;
						// The right edge is held inside the viewbox, then the width is floored at
						// min_width.
						if (move_right && rightw + Canvas.GetLeft(View) > viewbox_width)
						{
							rightw = viewbox_width - Canvas.GetLeft(View);
						}
						View.Width = rightw < min_width ? min_width : rightw;
					}
				}

				//上下の拡大縮小処理
				if ((move_top || move_bottom) && !isenter)
				{
					if (move_top && View.Height > min_width)
					{
						double top_h = now_pos.Y - margin;
						if (top_h + margin < parent_point.Y)
						{
							top_h = parent_point.Y - margin;
							var h = pre_height - parent_point.Y + pre_top + margin;
							if (View.Height != h)
							{
								View.Height = h;
							}

						}
						Canvas.SetTop(View, top_h);
					}
					if (move_bottom || Canvas.GetTop(View) > parent_point.Y - margin)
					{
						// Same rule as the width: dragging the top keeps the bottom edge at
						// pre_top + pre_height.
						double bottomh = isenter ? View.Height :
							move_bottom ? now_pos.Y - pre_top + margin :
							pre_height - now_pos.Y + pre_top + margin;
						if (move_bottom && bottomh + Canvas.GetTop(View) > viewbox_height)
						{
							bottomh = viewbox_height - Canvas.GetTop(View);
						}
						View.Height = bottomh < min_width ? min_width : bottomh;

					}
				}
				if (isenter)
				{
					move(now_pos, false);
				}
				setCoodinate();
			}
		}

		/// <summary>
		/// Sizes from a start and current point: each side is the pointer travel plus min_width,
		/// and left or top moves only when travel is negative. From (50,50) to (20,80) with
		/// pre_left 40 and min_width 22, left becomes 10 and width 52.
		/// </summary>
		public void setSize(Point pre_pos, Point now_pos)
		{
			var min_width = View.NWButton.Width * 2 + View.RectArea.StrokeThickness;

			var move = now_pos - pre_pos;
			bool left_flag = move.X < 0;
			bool top_flag = move.Y < 0;
			double left = pre_left + move.X;
			double top = pre_top + move.Y;
			// Travel past the canvas origin pins that edge at 0 and recomputes the travel from the
			// start point.
			if (left < 0)
			{
				left = 0;
				move.X = -pre_pos.X + View.NWButton.Width;
			}
			if (top < 0)
			{
				top = 0;
				move.Y = -pre_pos.Y + View.NWButton.Width;
			}
			double width = Math.Abs(move.X) + min_width;
			double height = Math.Abs(move.Y) + min_width;
			if (left_flag)
			{
				Canvas.SetLeft(View, left);
			}
			if (top_flag)
			{
				Canvas.SetTop(View, top);
			}

			// Width and height are then cut so the rectangle ends at the viewbox edge.
			if (Canvas.GetLeft(View) + width > MainViewModel.ViewboxWidth)
			{
				width = MainViewModel.ViewboxWidth - Canvas.GetLeft(View);
			}
			if (Canvas.GetTop(View) + height > MainViewModel.ViewboxHeight)
			{
				height = MainViewModel.ViewboxHeight - Canvas.GetTop(View);
			}
			View.Width = width;
			View.Height = height;
			setCoodinate();
		}

		private void setCursor(bool visible)
		{
			if (visible)
			{
				View.NWButton.Cursor = Cursors.SizeNWSE;
				View.NButton.Cursor = Cursors.SizeNS;
				View.NEButton.Cursor = Cursors.SizeNESW;
				View.WButton.Cursor = Cursors.SizeWE;
				View.EButton.Cursor = Cursors.SizeWE;
				View.SWButton.Cursor = Cursors.SizeNESW;
				View.SButton.Cursor = Cursors.SizeNS;
				View.SEButton.Cursor = Cursors.SizeNWSE;
			}
			else
			{
				// During creation the handles show no cursor, so only the drawing itself is
				// visible.
				View.NWButton.Cursor = Cursors.None;
				View.NButton.Cursor = Cursors.None;
				View.NEButton.Cursor = Cursors.None;
				View.WButton.Cursor = Cursors.None;
				View.EButton.Cursor = Cursors.None;
				View.SWButton.Cursor = Cursors.None;
				View.SButton.Cursor = Cursors.None;
				View.SEButton.Cursor = Cursors.None;
			}
		}

		public bool IsSelected
		{
			get { return ViewModel.IsSelected; }
			set
			{
				// Clearing the selection also drops SelectedObject, so later moves stop resizing
				// until the next press.
				if (!value)
				{
					SelectedObject = null;
				}
				ViewModel.IsSelected = value;
			}
		}
		private MainPresenter MainPresenter { get; set; }
	}

}
