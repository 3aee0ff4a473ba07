/*
 * Choice for running executables; its converter shows the choice as localized text.
 */
using System.ComponentModel;
using Dorrimex.Framework.Utils;

namespace Dorrimex.Enums
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    internal enum ExeRunAction
    {
        Ask,
        Deny,
        Allow,
    }
}
