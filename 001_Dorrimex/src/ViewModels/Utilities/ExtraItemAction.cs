/*
 * The TypeConverter attribute sends conversion of each value through LocalizedEnumConverter.
 */
using Dorrimex.Framework.Utils;
using System.ComponentModel;

namespace Dorrimex.ViewModels.Utilities
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    enum ExtraItemAction { Skip, Delete, Different }
}
