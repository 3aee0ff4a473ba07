/*
 * Converts a value to upper-case text through ToString and ToUpper, which uses the current thread
 * culture rather than the culture argument. Null passes through unchanged.
 */
using System;
using System.Windows.Data;

namespace Zalrevel.Converters
{
  public class UpperStringConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      if (value == null)
        return null;

      return value.ToString().ToUpper();
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
