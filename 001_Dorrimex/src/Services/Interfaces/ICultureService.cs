/*
 * Declares the cultures the app offers and uses, and applies a culture either from settings or by
 * a given name.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Dorrimex.Services.Interfaces
{
    interface ICultureService
    {
        IList<CultureInfo> AvailableCultures { get; }
        IList<CultureInfo> ExistingCultures { get; }
        CultureInfo CurrentCulture { get; }

        void SetCultureFromSettings();
        void UseSpecifiedCultureOnly(string culture);
    }
}
