/*
 * Turns a SizePercentType value into a resource-key string of the form "SizePercent.X" for
 * display. Disk maps to "SizePercent.Drive", Folder maps to "SizePercent.Directory", and any other
 * member keeps its own name. Input that is not this enum yields UnsetValue, and converting back
 * throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Dorrimex.Enums;

namespace Dorrimex.ViewModels.Converters
{
    internal sealed class SizePercentTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // SizePercent names the disk and folder shares Drive and Directory.
            if (value is SizePercentType sizePercentType)
                return sizePercentType switch
                {
                    SizePercentType.Disk => "SizePercent.Drive",
                    SizePercentType.Folder => "SizePercent.Directory",
                    _ => $@"SizePercent.{sizePercentType}"
                };

            // UnsetValue tells WPF binding to use the fallback value instead of treating the
            // result as a real value such as null.
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
