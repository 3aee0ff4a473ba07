/*
 * Turns any bound value into a bool that is true only when the value is null. The converter is
 * one-way, since ConvertBack throws.
 */
using System;
using System.Windows.Data;

namespace Zalrevel.Converters
{
  public class IsNullConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      return value == null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
