/*
 * Maps a DisplayImageType to a boolean by comparing it with the enum passed as the converter
 * parameter. Convert returns true only on equality. ConvertBack returns the parameter for true and
 * DisplayImageType.Diff for false. A parameter that is not a DisplayImageType throws
 * ArgumentException in both directions.
 */
using System;
using System.Globalization;
using Prinovex.Model.Converter;

namespace Prinovex.Model.Types
{
    public class DisplayImageTypeToBooleanConverter : ValueConverterBase<DisplayImageType, bool>
    {
        public override bool Convert(DisplayImageType value, Type targetType, object parameter, CultureInfo culture)
        {
            DisplayImageType image_type;
            if (parameter is DisplayImageType)
                image_type = (DisplayImageType)parameter;
            else
                throw new ArgumentException("parameter");

            return (value == image_type);
        }

        public override DisplayImageType ConvertBack(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            DisplayImageType image_type;
            if (parameter is DisplayImageType)
                image_type = (DisplayImageType)parameter;
            else
                throw new ArgumentException("parameter");

            // Any unchecked option maps back to Diff, whichever option was unchecked.
            if( !value )
            {
                return DisplayImageType.Diff;
            }

            return image_type;
        }
    }
}
