using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Prinovex.Frame.Support.LoadingRing
{
	/// <summary>
	/// A canvas of shapes animated while IsLoading is true; subclasses build the shapes and the
	/// storyboard.
	/// </summary>
	public abstract class LoadingRingBase : ContentControl
	{
		public static readonly DependencyProperty IsLoadingProperty =
		DependencyProperty.Register(
		"IsLoading",
		typeof(bool),
		typeof(LoadingRingBase),
		new UIPropertyMetadata(false, (o, e) =>
		{
			var ins = (LoadingRingBase)o;
			ins._loading = (bool)e.NewValue;
			if (!ins._loading && ins._anime_storyboard != null) { ins._anime_storyboard.Stop(); }
			ins.updateAnimation();
		}));
		public bool IsLoading
		{
			get { return (bool)GetValue(IsLoadingProperty); }
			set { SetValue(IsLoadingProperty, value); }
		}

		protected LoadingRingBase()
		{
			Content = _canvas;
			SizeChanged += (s, e) => init(ActualWidth, ActualHeight);
		}

		/// <summary>
		/// Sizes the canvas and rebuilds the animation.
		/// </summary>
		protected virtual void init(double w, double h)
		{
			_canvas.Width = w;
			_canvas.Height = h;
			updateAnimation();
		}
		protected abstract void updateAnimation();

		protected Canvas _canvas = new Canvas();
		protected bool _loading;
		protected Storyboard _anime_storyboard;
		protected double _duration = 1.0;
	}
}
