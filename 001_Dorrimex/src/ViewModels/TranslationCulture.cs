/*
 * Wraps a culture for a language list: DisplayName pairs a native name with the English name, and
 * ToString returns the native name, capitalizing a leading lowercase Russian name.
 */
using System.Globalization;

namespace Dorrimex.ViewModels
{
    internal sealed class TranslationCulture
    {
        public TranslationCulture(CultureInfo cultureInfo)
        {
            CultureInfo = cultureInfo;
        }

        /// <summary>
        /// Specific cultures use the parent's native name, e.g. fr-FR gives "français - French
        /// (France)".
        /// </summary>
        public string DisplayName => CultureInfo.IsNeutralCulture
            ? $"{CultureInfo.NativeName} - {CultureInfo.EnglishName}"
            : $"{CultureInfo.Parent.NativeName} - {CultureInfo.EnglishName}";

        public CultureInfo CultureInfo { get; }

        public override string ToString() => CultureInfo.NativeName.StartsWith("русский") ? CultureInfo.NativeName.Replace("русский", "Русский") : CultureInfo.NativeName;
    }
}
