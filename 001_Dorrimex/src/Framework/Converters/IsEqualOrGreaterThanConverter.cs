using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Dorrimex.Framework.Converters
{
    /// <summary>
    /// True when the value is equal to or greater than the parameter. Both are read as numbers in
    /// the invariant culture (the parameter usually comes from XAML as a string); when either is
    /// not a number the result is UnsetValue.
    /// </summary>
    [ValueConversion(sourceType: typeof(double), targetType: typeof(bool))]
    internal class IsEqualOrGreaterThanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!TryGetDouble(value, out var number) || !TryGetDouble(parameter, out var limit))
            {
                return DependencyProperty.UnsetValue;
            }

            return number >= limit;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private static bool TryGetDouble(object value, out double result)
        {
            result = 0;
            return value is IConvertible convertible &&
                   double.TryParse(convertible.ToString(CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out result);
        }
    }
}
