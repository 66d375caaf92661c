/*
 * A WPF value converter that shows an enum value as its display name and maps a display name back
 * to its enum value.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace SydeNex
{
    public class DisplayAttributeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DisplayAttributeBasedObjectDataProvider.GetDisplayName((Enum)value);
        }

        /// <summary>
        /// Checks each value of targetType in GetValues order. The first one whose display name
        /// matches wins, and no match throws InvalidOperationException from First.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // 表示名(Convert の結果)から元の列挙値に戻す
            return Enum.GetValues(targetType).OfType<Enum>().First(e => Equals(DisplayAttributeBasedObjectDataProvider.GetDisplayName(e), value));
        }
    }
}
