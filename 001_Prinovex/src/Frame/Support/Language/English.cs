/*
 * A content control that takes its default style from a theme style keyed by its own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Prinovex.Frame.Support.Language
{
	class English:ContentControl
	{
		static English()
		{
			DefaultStyleKeyProperty.OverrideMetadata(
				typeof(English),
				new FrameworkPropertyMetadata(typeof(English)));
		}
	}
}
