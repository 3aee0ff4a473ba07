/*
 * The TypeConverter attribute sends conversion of each value through LocalizedEnumConverter.
 */
using Dorrimex.Framework.Utils;
using System.ComponentModel;

namespace Dorrimex.ViewModels
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    enum MainViewMode { Default, Advanced, Scanning }
}
