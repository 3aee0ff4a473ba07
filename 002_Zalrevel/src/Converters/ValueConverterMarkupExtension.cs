/*
 * Base class that lets a converter be written inline in XAML as a markup extension. ProvideValue
 * hands back the converter itself, so the object that was created and configured in markup is the
 * one the binding uses.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zalrevel.Converters
{
  public abstract class ValueConverterMarkupExtension<T> : MarkupExtension, IValueConverter where T : ValueConverterMarkupExtension<T>
  {
    public abstract object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      // T is the deriving converter type, so this cast returns the same instance with its property
      // values intact.
      return this as T;
    }

    public virtual object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Converters built on this base are one-way unless a derived class overrides ConvertBack.
      throw new NotSupportedException();
    }
  }
}
