/*
 * Widens a Thickness by 2 units on the left and on the right. For example, 4,1,4,1 becomes
 * 6,1,6,1. Inputs that are not a Thickness yield UnsetValue, so the binding falls back.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Zalrevel.Converters
{ 
  public class TextControlPaddingConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      if (value is Thickness)
      {
        var thickness = (Thickness)value;
        return new Thickness(thickness.Left + 2, thickness.Top, thickness.Right + 2, thickness.Bottom);
      }

      return DependencyProperty.UnsetValue;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
