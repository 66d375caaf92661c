using System;
using System.Globalization;
using Prinovex.Model.Converter;

namespace Prinovex.Model.Types
{
    public class DisplayImageTypeToBooleanConverter : ValueConverterBase<DisplayImageType, bool>
    {
        public override bool Convert(DisplayImageType value, Type targetType, object parameter, CultureInfo culture)
        {
            DisplayImageType threshold;
            // The parameter must be a DisplayImageType value rather than a string; anything else
            // throws.
            if (parameter is DisplayImageType)
                threshold = (DisplayImageType)parameter;
            else
                throw new ArgumentException("parameter");

            return (value == threshold);
        }

        public override DisplayImageType ConvertBack(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            DisplayImageType threshold;
            if (parameter is DisplayImageType)
                threshold = (DisplayImageType)parameter;
            else
                throw new ArgumentException("parameter");

            // Unchecking maps to Diff whatever the parameter, so a false from any bound control
            // selects Diff.
            if( !value )
            {
                return DisplayImageType.Diff;
            }

            return threshold;
        }
    }
}
