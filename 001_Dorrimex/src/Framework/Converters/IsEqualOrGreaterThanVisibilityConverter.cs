/*
 * Turns the Boolean answer of an inner IsEqualOrGreaterThanConverter into a Visibility, where true
 * shows the element and false collapses it. The value, target type, parameter and culture reach
 * the inner converter unchanged. Because ConvertBack refuses to run, only one-way bindings can use
 * it.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Dorrimex.Framework.Converters
{
    [ValueConversion(sourceType: typeof(double), targetType: typeof(Visibility))]
    internal class IsEqualOrGreaterThanVisibilityConverter : IValueConverter
    {
        #region Private Fields

        private readonly IsEqualOrGreaterThanConverter _conv;

        #endregion Private Fields

        #region Public Constructors

        public IsEqualOrGreaterThanVisibilityConverter()
        {
            _conv = new IsEqualOrGreaterThanConverter();
        }

        #endregion Public Constructors

        #region Public Methods

        public System.Object Convert(System.Object value, System.Type targetType, System.Object parameter, CultureInfo culture)
        {
            // Any inner result that is not a Boolean, including null, becomes UnsetValue so the
            // binding falls back to its default.
            if (!(_conv.Convert(value, targetType, parameter, culture) is Boolean isEqualOrGreater))
            {
                return DependencyProperty.UnsetValue;
            }

            return isEqualOrGreater ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion Public Methods
    }
}
