using System;
using System.Globalization;
using System.Windows.Data;
using Dorrimex.Properties;

namespace Dorrimex.Framework.Converters
{
    /// <summary>
    /// Turns an enum value into the resource named "{parameter}_{value}". The resource is read in
    /// the culture of the resources, not the binding's culture.
    /// </summary>
    internal class EnumToResourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Resources.ResourceManager.GetString($"{parameter}_{value}", Resources.Culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
