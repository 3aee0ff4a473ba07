/*
 * Picks a brush for one of the four interaction states. Hover, Pressed and Disabled fall back to a
 * copy of Normal with lower opacity when they are not set.
 */
using System;
using System.Windows.Media;
using Zalrevel.Behaviors;

namespace Zalrevel.Converters
{
  public class StateBrushConverter : ValueConverterMarkupExtension<StateBrushConverter>
  {
    public Brush Normal { get; set; }

    public Brush Hover { get; set; }

    public Brush Pressed { get; set; }

    public Brush Disabled { get; set; }

    public override object Convert(
      object value,
      Type targetType,
      object parameter,
      System.Globalization.CultureInfo culture)
    {
      switch ((States)value)
      {
        case States.Normal:
          // Without a Normal brush, Black is stored into Normal and returned. Later fallback
          // states then clone that stored brush.
          return Normal ?? (Normal = Brushes.Black);

        case States.Hover:
          // Example: with Normal set to a red brush and Hover unset, the result is a red copy with
          // Opacity 0.8. If Normal was never set or stored, the result is null.
          return Hover ?? CloneBrush(Normal, 0.8);

        case States.Pressed:
          return Pressed ?? CloneBrush(Normal, 0.7);

        case States.Disabled:
          return Disabled ?? CloneBrush(Normal, 0.38);

        default:
          return null;
      }
    }

    /// <summary>
    /// CloneCurrentValue returns a modifiable copy, so the opacity can be set even when the source,
    /// such as Brushes.Black, is frozen. The shared brush itself is never altered.
    /// </summary>
    private static Brush CloneBrush(Brush brush, double opacity)
    {
      if (brush != null)
      {
        var clone = brush.CloneCurrentValue();
        clone.Opacity = opacity;
        return clone;
      }

      return null;
    }
  }
}
