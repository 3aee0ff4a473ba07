/*
 * Shows an element when a bool is false and hides it when true. It negates the value and hands it
 * to the framework's BooleanToVisibilityConverter, which is created once per instance.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace Dorrimex.Framework.Converters
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    [ValueConversion(typeof(bool), typeof(bool))]
    internal class BooleanToVisibilityInverseConverter : IValueConverter
    {
        #region Private Fields

        private readonly BooleanToVisibilityConverter _conv;

        #endregion Private Fields

        #region Public Constructors

        public BooleanToVisibilityInverseConverter()
        {
            _conv = new BooleanToVisibilityConverter();
        }

        #endregion Public Constructors

        #region Public Methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed bool, because the cast throws otherwise; false becomes
            // Visible and true becomes Collapsed.
            return _conv.Convert(!(bool) value, targetType, parameter, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var result = _conv.ConvertBack(value, targetType, parameter, culture);
            // The inner converter yields true only for Visible, so Visible maps back to false, any
            // other visibility maps to true, and a null result maps to false.
            return result != null && !(bool) result;
        }

        #endregion Public Methods
    }
}
