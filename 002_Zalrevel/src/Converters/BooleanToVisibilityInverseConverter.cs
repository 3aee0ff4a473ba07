/*
 * Maps a bool to the opposite Visibility by negating it before handing it to the standard
 * BooleanToVisibilityConverter, so true gives Collapsed and false gives Visible. Converting back
 * returns true for Collapsed or Hidden and false for Visible.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;

namespace Zalrevel.Converters
{ 
  public class BooleanToVisibilityInverseConverter : IValueConverter
  {
    private readonly BooleanToVisibilityConverter _conv;

    public BooleanToVisibilityInverseConverter()
    {
      _conv = new BooleanToVisibilityConverter();
    }

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // The value is cast straight to bool, so the binding source must supply a bool.
      return _conv.Convert(!(bool)value, targetType, parameter, culture);
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      var b = _conv.ConvertBack(value, targetType, parameter, culture);
      return b != null && !(bool)b;
    }
  }
}
