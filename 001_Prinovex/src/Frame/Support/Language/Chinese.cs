/*
 * A content control that takes its default style from a theme style keyed by its own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Prinovex.Frame.Support.Language
{
	class Chinese:ContentControl
	{
		static Chinese()
		{
			DefaultStyleKeyProperty.OverrideMetadata(
				typeof(Chinese),
				new FrameworkPropertyMetadata(typeof(Chinese)));
		}
	}
}
