/*
 * Places _count dots clockwise from the top on the largest centred circle, then lets the base size
 * the canvas and animation.
 */
using System;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace Prinovex.Frame.Support.LoadingRing
{
	/// <summary>
	/// Count dots on a circle filling the control, drawn in its Foreground.
	/// </summary>
	public class LoadingRing : LoadingSegments
	{
		protected override void init(double w, double h)
		{
			_canvas.Children.Clear();
			var r = Math.Min(w, h) / 2;
			var dot = r / 4;
			for (var i = 0; i < _count; i++)
			{
				var angle = 2 * Math.PI * i / _count;
				var ellipse = new Ellipse { Width = dot, Height = dot, Fill = Foreground };
				// For w = h = 100: r = 50 and dot = 12.5, so the first dot sits at Left 43.75, Top
				// 0.
				Canvas.SetLeft(ellipse, w / 2 + (r - dot / 2) * Math.Sin(angle) - dot / 2);
				Canvas.SetTop(ellipse, h / 2 - (r - dot / 2) * Math.Cos(angle) - dot / 2);
				_canvas.Children.Add(ellipse);
			}
			base.init(w, h);
		}
	}
}
