/*
 * A content control that takes its default style from a theme style keyed by its own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Prinovex.Frame.Support.Language
{
	class Japanese:ContentControl
	{
		static Japanese()
		{
			DefaultStyleKeyProperty.OverrideMetadata(
				typeof(Japanese),
				new FrameworkPropertyMetadata(typeof(Japanese)));
		}
	}
}
