/*
 * Item limit for a top list. Each value equals its count, so casting Top50 to int gives 50, and
 * All is 1000000.
 */
using System.ComponentModel;
using Dorrimex.Framework.Utils;

namespace Dorrimex.Enums
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    internal enum TopType
    {
        Top5 = 5,
        Top10 = 10,
        Top50 = 50,
        Top100 = 100,
        Top500 = 500,
        All = 1000000,
    }
}
