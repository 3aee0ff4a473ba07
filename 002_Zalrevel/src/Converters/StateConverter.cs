/*
 * Returns whichever of the four configured objects matches the incoming state value. Any state
 * that has not been set, and any value outside the four cases, gives null.
 */
using System;
using Zalrevel.Behaviors;

namespace Zalrevel.Converters
{
  public class StateConverter : ValueConverterMarkupExtension<StateConverter>
  {
    public object Normal { get; set; }

    public object Hover { get; set; }

    public object Pressed { get; set; }

    public object Disabled { get; set; }

    public override object Convert(
      object value,
      Type targetType,
      object parameter,
      System.Globalization.CultureInfo culture)
    {
      // The value must be the behaviors' States enum. Anything else fails in this cast.
      switch ((States)value)
      {
        case States.Normal:
          return Normal;

        case States.Pressed:
          return Pressed;

        case States.Hover:
          return Hover;

        case States.Disabled:
          return Disabled;
      }

      return null;
    }
  }
}
