/*
 * Turns a ThreePointProgressStepType into a boolean by comparing it with the step passed as
 * converter parameter. A parameter of any other type throws ArgumentException. Binding works one
 * way only, since ConvertBack throws NotSupportedException.
 */
using System;
using System.Globalization;
using Prinovex.Model.Converter;

namespace Prinovex.Model.Types
{
    public class ThreePointProgressStepTypeToBooleanConverter : ValueConverterBase<ThreePointProgressStepType, bool>
    {
        /// <summary>
        /// value <= parameter なら true を返す
        /// </summary>
        public override bool Convert(ThreePointProgressStepType value, Type targetType, object parameter, CultureInfo culture)
        {
            ThreePointProgressStepType threshold;
            if (parameter is ThreePointProgressStepType)
                threshold = (ThreePointProgressStepType)parameter;
            else
                throw new ArgumentException("parameter");

            // The comparison uses the enums' underlying integers, so the declared order decides
            // the result: if the threshold's value is 2, values 1 and 2 give true and 3 gives
            // false.
            return ((int)value <= (int)threshold);
        }

        public override ThreePointProgressStepType ConvertBack(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
