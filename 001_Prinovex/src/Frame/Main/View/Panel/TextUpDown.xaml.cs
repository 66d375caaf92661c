/*
 * A numeric text box with up and down buttons that hands every value change to callbacks set by
 * its host, then displays the returned value with two decimals. Clicks pass their level to
 * OnIncreaseValue or OnDecreaseValue, and Return passes the parsed text through OnUpdateValue.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Prinovex.Frame.Main.View.Panel
{
	public partial class TextUpDown : UserControl
	{
		#region プロパティ
		public Func<int, double> OnIncreaseValue { get; set; }
		public Func<int, double> OnDecreaseValue { get; set; }
		public Func<double, double> OnUpdateValue { get; set; }
		#endregion

		public TextUpDown()
		{
			InitializeComponent();
			setupEvent();
		}
		
		#region プライベートメソッド

		private void setupEvent()
		{
			TextBoxButton.UpButton.OnNotifyClickEvent = (level) =>
			{
				// Clicking up re-enables the down button, and clicking down re-enables up.
				if (!TextBoxButton.DownButton.IsEnabled)
				{
					TextBoxButton.DownButton.IsEnabled = true;
				}

				double result = 0;

				// With no callback set, result stays 0 and the box shows 0.00.
				if (OnIncreaseValue != null)
				{
					result = OnIncreaseValue(level);
				}

				updateText(result);
			};

			TextBoxButton.DownButton.OnNotifyClickEvent = (level) =>
			{
				if(!TextBoxButton.UpButton.IsEnabled)
				{
					TextBoxButton.UpButton.IsEnabled = true;
				}

				double result = 0;

				if (OnDecreaseValue != null)
				{
					result = OnDecreaseValue(level);
				}

				updateText(result);
			};

			#region 入力欄

			ScaleFactor.TextChanged += (s, e) =>
			{
				if(IsChangeFromControl)
				{
					return;
				}
			};

			ScaleFactor.KeyDown += (s, e) =>
			{
				if(e.Key != Key.Return)
				{
					return;
				}

				if(IsChangeFromControl)
				{
					return;
				}

				double result = 0.0;
				// Text that does not parse leaves result at 0, which is still passed on.
				double.TryParse(ScaleFactor.Text, out result);

				if (OnUpdateValue != null)
				{
					result = OnUpdateValue(result);
				}

				updateText(result);
			};
			#endregion
		}
		#endregion

		#region パブリックメソッド

		public void updateText(double value)
		{
			// The flag is raised only around the Text write, so handlers can tell this change from
			// typing. For example, 1.5 is shown as 1.50.
			IsChangeFromControl = true;
			ScaleFactor.Text = string.Format("{0:f2}", value);
			IsChangeFromControl = false;
		}

		public double getPercent()
		{
			double percent = 100;

			double.TryParse(ScaleFactor.Text, out percent);

			return percent;
		}

		public void reset(double value)
		{
			TextBoxButton.UpButton.IsEnabled = true;
			TextBoxButton.DownButton.IsEnabled = true;
			updateText(value);
		}
		#endregion

		private bool IsChangeFromControl { get; set; }
	}
}
