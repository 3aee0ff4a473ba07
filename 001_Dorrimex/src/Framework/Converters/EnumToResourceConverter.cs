using System;
using System.Globalization;
using System.Windows.Data;
using Dorrimex.Properties;

namespace Dorrimex.Framework.Converters
{
    /// <summary>
    /// Turns an enum value into the resource named "{parameter}_{value}", or into the value's name
    /// when there is no such resource. The resource is read in the culture of the resources, not
    /// the binding's culture.
    /// </summary>
    internal class EnumToResourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            var name = value.ToString();
            return Resources.ResourceManager.GetString($"{parameter}_{name}", Resources.Culture) ?? name;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
