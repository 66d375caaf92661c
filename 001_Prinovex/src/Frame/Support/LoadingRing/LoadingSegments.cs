/*
 * Animates a ring of shapes so that a bright segment sweeps around while the others fade behind
 * it. Count, default 16, sets how many opacity steps exist; changing it stores the new value and
 * re-runs init with the canvas's current size. updateAnimation builds one stepped opacity
 * animation per shape on the canvas, phase-shifted by the shape's index, and replaces the
 * storyboard, starting it only while loading.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;

namespace Prinovex.Frame.Support.LoadingRing
{
	public abstract class LoadingSegments : LoadingRingBase
	{
		/// <summary>
		/// Equal values return early, so the layout is rebuilt only on a real change.
		/// </summary>
		protected void OnCountChanged(int old_value, int new_value)
		{
			if(old_value == new_value)
			{
				return;
			}
			_count = new_value;
			init(_canvas.Width, _canvas.Height);
		}
		private static readonly DependencyProperty CountProperty =
		DependencyProperty.Register(
		"Count",
		typeof(int),
		typeof(LoadingSegments),
		new UIPropertyMetadata(16, (o, e) =>
		{
			var ins = o as LoadingSegments;
			if (ins != null)
				ins.OnCountChanged((int)e.OldValue, (int)e.NewValue);
		}));
		public int Count
		{
			get { return (int)GetValue(CountProperty); }
			set { SetValue(CountProperty, value); }
		}
		protected override void updateAnimation()
		{
			if (_loading)
			{
				if (_anime_storyboard != null) { _anime_storyboard.Stop(); }
			}
			// Opacities fall linearly from 1 and never reach 0: with 16 steps c is 1/15.5, so
			// ops[0] is 1 and ops[15] is about 0.03.
			var ops = new double[_count];
			var c = 1.0 / (ops.Length - 0.5);
			for (var i = 0; i < ops.Length; i++) ops[i] = 1 - Math.Pow(c * i, 1);
			int num = 0;

			_anime_storyboard = new Storyboard();
			foreach (var item in _canvas.Children)
			{
				if (item is Shape)
				{
					Shape child = (Shape)item;
					child.Opacity = ops[num % ops.Length];
					var animation = new DoubleAnimationUsingKeyFrames();
					animation.Duration = new Duration(TimeSpan.FromSeconds(_duration));
					// At step i, shape num shows ops[(i - num) mod count], so the shape whose
					// index equals i is at full opacity and the peak moves one shape per step.
					for (var i = 0; i < ops.Length; i++)
						animation.KeyFrames.Add(new DiscreteDoubleKeyFrame(ops[(i + (_count - num)) % ops.Length], KeyTime.FromPercent((double)i / ops.Length)));

					Storyboard.SetTarget(animation, child);
					Storyboard.SetTargetProperty(animation, new PropertyPath("Opacity"));
					_anime_storyboard.Children.Add(animation);
					num++;
				}
			}
			_anime_storyboard.AutoReverse = false;
			_anime_storyboard.RepeatBehavior = RepeatBehavior.Forever;
			if (_loading) { _anime_storyboard.Begin(); }
		}
		/// <summary>
		/// Seeded from the registered default so it matches Count before any change callback fires.
		/// </summary>
		protected int _count = (int)CountProperty.DefaultMetadata.DefaultValue;
	}
}
