using System;
using System.Globalization;
using System.Windows.Data;

namespace SydeNex
{
    public class DisplayAttributeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DisplayAttributeBasedObjectDataProvider.GetEnumValues((Enum)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Enum.ToObject(targetType, value);
        }
    }
}
