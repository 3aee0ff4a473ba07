/*
 * The TypeConverter attribute sends conversion of each value through LocalizedEnumConverter.
 */
using Dorrimex.Framework.Utils;
using System.ComponentModel;

namespace Dorrimex.ViewModels.Content
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    enum DuplicatesViewMode { Search, Groups }
}
