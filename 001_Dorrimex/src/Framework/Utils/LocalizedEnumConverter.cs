using System;
using System.ComponentModel;
using System.Globalization;
using Dorrimex.Properties;

namespace Dorrimex.Framework.Utils
{
    /// <summary>
    /// Shows an enum member as the resource named "{Enum}_{Member}", or as the member name when
    /// there is no such resource.
    /// </summary>
    internal class LocalizedEnumConverter : EnumConverter
    {
        public LocalizedEnumConverter(Type type)
            : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType != typeof(string))
            {
                return base.ConvertTo(context, culture, value, destinationType);
            }

            var name = value.ToString();
            return Resources.ResourceManager.GetString($"{EnumType.Name}_{name}", Resources.Culture) ?? name;
        }
    }
}
