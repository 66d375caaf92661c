/*
 * Lets the user set a rotation angle that is kept between -180 and 180 degrees. Input comes from
 * an embedded TextUpDown box and an increment combo box. The constructor gives TextUpDown three
 * callbacks. Each callback wraps the stepped or typed angle, stores it in RotateDegree, runs
 * RotateValueUpdateCommand with it, and returns the stored angle for display. The combo box
 * selection sets the step sizes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Prinovex.Frame.Main.View.Panel
{
	public partial class RotateArrangement : UserControl
	{
		#region プロパティ
		/// <summary>
		/// Step size for button level 0. A valid combo box selection replaces it.
		/// </summary>
		private static readonly DependencyProperty Level1RateOfChangeProperty = 
			DependencyProperty.Register("Level1RateOfChange", typeof(double), typeof(RotateArrangement),
			new FrameworkPropertyMetadata(1.0));

		private double Level1RateOfChange
		{
			get { return (double)GetValue(Level1RateOfChangeProperty); }
			set { SetValue(Level1RateOfChangeProperty, value); }
		}

		/// <summary>
		/// Step size for any nonzero level, kept at ten times the level-0 step.
		/// </summary>
		private static readonly DependencyProperty Level2RateOfChangeProperty = 
			DependencyProperty.Register("Level2RateOfChange", typeof(double), typeof(RotateArrangement),
			new FrameworkPropertyMetadata(10.0));

		private double Level2RateOfChange
		{
			get { return (double)GetValue(Level2RateOfChangeProperty); }
			set { SetValue(Level2RateOfChangeProperty, value); }
		}

		public static readonly DependencyProperty RotateValueUpdateCommandProperty =
			DependencyProperty.Register("RotateValueUpdateCommand", typeof(ICommand), typeof(RotateArrangement),
			new FrameworkPropertyMetadata(null));

		/// <summary>
		/// Runs with each new angle that updateRotateValue stores. It is skipped when null or when
		/// CanExecute returns false.
		/// </summary>
		public ICommand RotateValueUpdateCommand
		{
			get { return (ICommand)GetValue(RotateValueUpdateCommandProperty); }
			set { SetValue(RotateValueUpdateCommandProperty, value); }
		}

		private static readonly DependencyProperty RotateDegreeProperty = 
			DependencyProperty.Register("RotateDegree", typeof(double), typeof(RotateArrangement),
			new FrameworkPropertyMetadata(0.0));

		public double RotateDegree
		{
			get { return (double)GetValue(RotateDegreeProperty); }
			set { SetValue(RotateDegreeProperty, value); }
		}
		#endregion

		public RotateArrangement()
		{
			InitializeComponent();
			setupEvent();
			initValue();
		}

		public void initValue()
		{
			RotateDegree = 0;
			RotateTextUpDown.updateText(RotateDegree);
			IncDecComboBox.SelectedIndex = 2;
		}

		/// <summary>
		/// Runs the command with a null parameter rather than the angle.
		/// </summary>
		public void setupFromRotateForm()
		{
			if (RotateValueUpdateCommand != null && RotateValueUpdateCommand.CanExecute(null))
			{
				RotateValueUpdateCommand.Execute(null);
			}
		}

		public void UpdateTextValue(double degree)
		{
			RotateTextUpDown.updateText(degree);
			updateRotateValue(degree);
		}

		/// <summary>
		/// Shows and stores the angle without wrapping it and without running the command.
		/// </summary>
		public void UpdateTextOnlyValue(double degree)
		{
			RotateTextUpDown.updateText(degree);
			RotateDegree = degree;
		}

		#region Event処理

		private void setupEvent()
		{
			RotateTextUpDown.OnIncreaseValue = (level) =>
				{
					// 175 plus a step of 10 gives 185, which wraps to -180 + 5 = -175.
					var newDegree = RotateDegree + getRateOfChange(level);
					if(newDegree > 180.0)
					{
						newDegree = -180 + Math.Abs(newDegree - 180);
					}
					updateRotateValue(newDegree);
					return RotateDegree;
				};

			RotateTextUpDown.OnDecreaseValue = (level) =>
				{
					// -175 minus 10 gives -185, which wraps to 180 - 5 = 175.
					var newDegree = RotateDegree - getRateOfChange(level);
					if (-180 > newDegree)
					{
						newDegree = 180 - Math.Abs(newDegree + 180);
					}
					updateRotateValue(newDegree);
					return RotateDegree;
				};

			RotateTextUpDown.OnUpdateValue = (value) =>
				{
					// The C# remainder keeps the input's sign: 370 gives 10 and -200 stays -200.
					// The checks then fold -200 to 160 and 200 to -160, while exactly ±180 is
					// kept.
					var newDegree = value % 360;
					if (newDegree < -180)
					{
						newDegree = 180 - Math.Abs(newDegree + 180);
					}
					else if (newDegree > 180)
					{
						newDegree = -180 + Math.Abs(newDegree - 180);
					}
					updateRotateValue(newDegree);
					return RotateDegree;
				};
		}

		private void updateRotateValue(double degree)
		{
			RotateDegree = degree;

			if (RotateValueUpdateCommand != null && RotateValueUpdateCommand.CanExecute(null))
			{
				RotateValueUpdateCommand.Execute(RotateDegree);
			}
		}

		private double getRateOfChange(int level)
		{
			// Level 0 picks the small step; every other level picks the large one.
			if (level == 0)
			{
				return Level1RateOfChange;
			}
			else
			{
				return Level2RateOfChange;
			}
		}

		private void onIncDecSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var comboBoxItem = (ComboBoxItem)IncDecComboBox.SelectedItem;
			if (comboBoxItem == null)
			{
				return;
			}
			var rate = 0.0;
			if (!double.TryParse((string)comboBoxItem.Content, out rate))
			{
				return;
			}

			// An item reading 5 gives steps of 5 and 50.
			Level1RateOfChange = rate;
			Level2RateOfChange = rate * 10;
		}
		#endregion
	}
}
