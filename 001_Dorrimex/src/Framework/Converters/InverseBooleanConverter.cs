/*
 * Negates a bool in both binding directions and turns any non-bool input into
 * DependencyProperty.UnsetValue instead of throwing.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Dorrimex.Framework.Converters
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    [ValueConversion(typeof(bool), typeof(bool))]
    internal class InverseBooleanConverter : IValueConverter
    {
        #region Public Methods

        public System.Object Convert(System.Object value, System.Type targetType, System.Object parameter, CultureInfo culture)
        {
            // Null or any non-bool value yields UnsetValue, which makes the binding use its
            // FallbackValue or the target's default.
            if (!(value is Boolean boolVal))
            {
                return DependencyProperty.UnsetValue;
            }

            return !boolVal;
        }

        public System.Object ConvertBack(System.Object value, System.Type targetType, System.Object parameter, CultureInfo culture)
        {
            if (!(value is Boolean boolVal))
            {
                // Returning UnsetValue here means nothing is written back to the source property.
                return DependencyProperty.UnsetValue;
            }

            return !boolVal;
        }

        #endregion Public Methods
    }
}
