/*
 * A palette of ten colour buttons, ColorButton0 to ColorButton9, each painted from the matching
 * Color0 to Color9 property; the disabled button marks the selection. Selecting by a click or by
 * setting SelectedID goes through updateButtonSelected. It re-enables the previously selected
 * button, disables the new one and copies that button's palette colour into SelectedColor. After a
 * click, SelectChangedCommand is executed with the new ID when it can execute. Buttons and
 * properties are tied by their trailing digit, so the lookups by name and by reflection depend on
 * that naming.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SydeNex;
using System.Reflection;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Prinovex.Frame.Dialog.Setting.View.Colorpic
{
	/// <summary>
	/// ColorPicker.xaml の相互作用ロジック
	/// </summary>
	public partial class ColorPicker : UserControl
	{
		#region DependencyPropertyフィールド
		/// <summary>
		/// The ten registrations differ only in index; updateButtonSelected finds them again by the
		/// field name Color{n}Property, so renaming these fields breaks the colour lookup.
		/// </summary>
		public static readonly DependencyProperty Color0Property = createColorPorperty(0);
		public static readonly DependencyProperty Color1Property = createColorPorperty(1);
		public static readonly DependencyProperty Color2Property = createColorPorperty(2);
		public static readonly DependencyProperty Color3Property = createColorPorperty(3);
		public static readonly DependencyProperty Color4Property = createColorPorperty(4);
		public static readonly DependencyProperty Color5Property = createColorPorperty(5);
		public static readonly DependencyProperty Color6Property = createColorPorperty(6);
		public static readonly DependencyProperty Color7Property = createColorPorperty(7);
		public static readonly DependencyProperty Color8Property = createColorPorperty(8);
		public static readonly DependencyProperty Color9Property = createColorPorperty(9);
		public static readonly DependencyProperty SelectedIDProperty = DependencyProperty.Register(
			"SelectedID",
			typeof(Int32),
			typeof(ColorPicker),
			new FrameworkPropertyMetadata(	0,
											new PropertyChangedCallback((s, e) =>
											{
												int new_id = (int)e.NewValue;
												int old_id = (int)e.OldValue;
												ColorPicker picker = s as ColorPicker;
												if (picker == null) return;
												Button new_button = picker.FindName(GetControlName(new_id)) as Button;
												// The callback runs only when the value changes; an
												// ID with no matching button, such as 10, stops
												// here, leaving SelectedID at that value while the
												// buttons and SelectedColor keep the old selection.
												if (new_button == null) return;
												// The old button may be missing too;
												// updateButtonSelected then only disables the new
												// one.
												updateButtonSelected(new_button, picker.FindName(GetControlName(old_id)) as Button, picker);
											})));
		public static readonly DependencyProperty SelectChangedCommandProperty = DependencyProperty.Register("SelectChangedCommand", typeof(System.Windows.Input.ICommand), typeof(ColorPicker));
		/// <summary>
		/// Written by updateButtonSelected and by the Color callbacks; the owner reads it after a
		/// selection.
		/// </summary>
		public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
			"SelectedColor",
			typeof(Color),
			typeof(ColorPicker),
			new FrameworkPropertyMetadata(	Colors.Black));
		#endregion

		#region 初期化
		public ColorPicker()
		{
			InitializeComponent();

			// 初期選択：0番
			// 0 is the default, so assigning it fires no callback: button 0 is disabled and its
			// colour taken here, as a click would.
			SelectedID = updateButtonSelected(this.FindName(GetControlName(0)) as Button, null, this);
		}
		#endregion

		#region イベント処理
		/// <summary>
		/// 色ボタン左クリック
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void onClickMouseLeftButton(Object sender, RoutedEventArgs args)
		{
			Button button_ = sender as Button;
			if (button_ == null) return;

			// Passing the current button lets it be re-enabled. Assigning the returned ID then
			// fires the SelectedID callback, which repeats the same update with the same two
			// buttons and leaves the result unchanged. On a failure the returned 0 makes that
			// callback select button 0. A disabled button raises no Click, so the selected button
			// never reaches here.
			SelectedID = updateButtonSelected(button_, this.FindName(SelectedButtonName) as Button, this);

			// 文字色変更イベント
			if (SelectChangedCommand != null && SelectChangedCommand.CanExecute(SelectedID))
			{
				// The command receives the ID, not the colour; SettingPresenter reads
				// SelectedColor from the picker instead.
				SelectChangedCommand.Execute(SelectedID);
			}
		}

		// 0～9番の色ボタンを選択したときの処理
		private static Int32 updateButtonSelected(Button button, Button selected_button, ColorPicker picker)
		{
			// Returning 0 on a null button is why the constructor still leaves SelectedID at 0
			// when ColorButton0 cannot be found.
			if (button == null) return 0;
			try
			{
				// 選択元ボタンと選択先ボタンの名前から番号を切り出す
				char new_id_string = button.Name[button.Name.Length - 1];
				// Only the last character is taken: "ColorButton7" gives '7' and then 7. A name
				// that does not end in a digit throws before any button changes, and the catch
				// below handles it.
				int new_id = int.Parse(new_id_string.ToString());

				// 選択元ボタン
				if (selected_button != null)
				{
					selected_button.IsEnabled = true;
				}

				// 選択先ボタン
				button.IsEnabled = false;

				// 番号に対する色を、リフレクションを利用して切り出す
				Color count_color = Colors.Black;
				// For ID 7 this finds the static field Color7Property and reads this picker's
				// value of it; when no field or property is found, the colour stays Black.
				FieldInfo field = typeof(ColorPicker).GetField(String.Format("Color{0}Property", new_id), BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
				if (field != null)
				{
					DependencyProperty dependency_property = field.GetValue(null) as DependencyProperty;
					if (dependency_property != null)
					{
						count_color = (Color)picker.GetValue(dependency_property);
					}
				}
				// SelectedColor thus follows the palette entry of the newly selected button.
				picker.SelectedColor = count_color;
				return new_id;
			}
			catch (Exception e_)
			{
				// A failure is logged and reported to the caller as ID 0.
				Log.write(e_);
			}
			return 0;
		}
		#endregion

		#region メソッド
		/// <summary>
		/// Registers Color{index} with Black as its default. Setting it repaints the ■ glyph of the
		/// matching button, so index 4 pairs Color4 with ColorButton4, and sets SelectedColor when
		/// that button is the selected one.
		/// </summary>
		private static DependencyProperty createColorPorperty(int index)
		{
			string name = String.Format("Color{0}", index);
			string ctrl_name = GetControlName(index);
			return DependencyProperty.Register(
				name,
				typeof(Color),
				typeof(ColorPicker),
				new FrameworkPropertyMetadata(	Colors.Black,
												new PropertyChangedCallback((s, e) =>
												{
													Color color = (Color)e.NewValue;
													ColorPicker picker = s as ColorPicker;
													if (picker == null) return;
													Button color_button = picker.FindName(ctrl_name) as Button;
													if (color_button == null) return;
													color_button.Foreground = new SolidColorBrush(color);
													// A palette set after the selection also updates the selected colour.
													if (picker.SelectedID == index) picker.SelectedColor = color;
												})));
		}

		#region 色取得用アクセサ
		public Color Color0
		{
			get { return (Color)GetValue(Color0Property); }
			set { SetValue(Color0Property, value); }
		}

		public Color Color1
		{
			get { return (Color)GetValue(Color1Property); }
			set { SetValue(Color1Property, value); }
		}

		public Color Color2
		{
			get { return (Color)GetValue(Color2Property); }
			set { SetValue(Color2Property, value); }
		}

		public Color Color3
		{
			get { return (Color)GetValue(Color3Property); }
			set { SetValue(Color3Property, value); }
		}

		public Color Color4
		{
			get { return (Color)GetValue(Color4Property); }
			set { SetValue(Color4Property, value); }
		}

		public Color Color5
		{
			get { return (Color)GetValue(Color5Property); }
			set { SetValue(Color5Property, value); }
		}

		public Color Color6
		{
			get { return (Color)GetValue(Color6Property); }
			set { SetValue(Color6Property, value); }
		}

		public Color Color7
		{
			get { return (Color)GetValue(Color7Property); }
			set { SetValue(Color7Property, value); }
		}

		public Color Color8
		{
			get { return (Color)GetValue(Color8Property); }
			set { SetValue(Color8Property, value); }
		}

		public Color Color9
		{
			get { return (Color)GetValue(Color9Property); }
			set { SetValue(Color9Property, value); }
		}

		public Int32 SelectedID
		{
			get { return (Int32)GetValue(SelectedIDProperty); }
			set { SetValue(SelectedIDProperty, value); }
		}

		public Color SelectedColor
		{
			get { return (Color)GetValue(SelectedColorProperty); }
			set { SetValue(SelectedColorProperty, value); }
		}

		private String SelectedButtonName
		{
			// Derived from SelectedID, so the click handler can find the currently selected button
			// by name.
			get { return GetControlName(SelectedID); }
		}

		/// <summary>
		/// Index 3 gives "ColorButton3"; FindName only succeeds when the buttons are declared under
		/// exactly these names.
		/// </summary>
		private static string GetControlName(int index)
		{
			return String.Format("ColorButton{0}", index);
		}

		/// <summary>
		/// Set by the owner; when it is null, clicks change the selection without notifying anyone.
		/// </summary>
		public System.Windows.Input.ICommand SelectChangedCommand
		{
			get { return (System.Windows.Input.ICommand)GetValue(SelectChangedCommandProperty); }
			set { SetValue(SelectChangedCommandProperty, value); }
		}
		#endregion

		#endregion
	}
}
