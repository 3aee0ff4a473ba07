using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Dorrimex.Core;
using Dorrimex.Framework.Logging;
using Dorrimex.Services.Interfaces;

namespace Dorrimex.Services.Implementations
{
    /// <summary>
    /// Chooses the UI culture: the one named on the command line, else the language saved in the
    /// settings, else the system's, else English. The built-in resources are English; every other
    /// existing culture is a folder beside the executable holding the satellite assembly.
    /// </summary>
    internal sealed class CultureService : ICultureService
    {
        private static readonly CultureInfo DefaultCulture = CultureInfo.GetCultureInfo("en");

        private readonly ILogger _logger;
        private readonly ISettingsService _settings;

        public CultureService(ILogger logger, ISettingsService settings)
        {
            _logger = logger;
            _settings = settings;

            ExistingCultures = new[] { DefaultCulture }.Concat(FindSatelliteCultures()).Distinct().ToList();
            AvailableCultures = CultureInfo.GetCultures(CultureTypes.NeutralCultures)
                .Where(c => !Equals(c, CultureInfo.InvariantCulture) && !ExistingCultures.Contains(c))
                .OrderBy(c => c.DisplayName)
                .ToList();
            CurrentCulture = CultureInfo.CurrentUICulture;
        }

        /// <summary>
        /// Languages with no translation yet.
        /// </summary>
        public IList<CultureInfo> AvailableCultures { get; }

        /// <summary>
        /// Cultures the application has resources for, English first.
        /// </summary>
        public IList<CultureInfo> ExistingCultures { get; }

        public CultureInfo CurrentCulture { get; private set; }

        /// <summary>
        /// Applies the saved language (an IETF tag) when a translation exists for it or for its
        /// neutral parent; otherwise the system's UI language on the same terms; otherwise English.
        /// </summary>
        public void SetCultureFromSettings()
        {
            var saved = string.IsNullOrEmpty(_settings.Language)
                ? null
                : CultureInfo.GetCultureInfoByIetfLanguageTag(_settings.Language);

            Apply(FindExisting(saved) ?? FindExisting(CultureInfo.InstalledUICulture) ?? DefaultCulture);
        }

        /// <summary>
        /// Applies the named culture for this run whether or not a translation exists for it, and
        /// saves nothing. An unknown name falls back to the settings.
        /// </summary>
        public void UseSpecifiedCultureOnly(string culture)
        {
            CultureInfo cultureInfo;
            try
            {
                cultureInfo = CultureInfo.GetCultureInfo(culture);
            }
            catch (CultureNotFoundException e)
            {
                _logger.Warn(e, $"Culture \"{culture}\" from the command line is unknown.");
                SetCultureFromSettings();
                return;
            }

            Apply(cultureInfo);
        }

        private CultureInfo FindExisting(CultureInfo culture)
        {
            if (culture == null)
            {
                return null;
            }

            return ExistingCultures.FirstOrDefault(c => Equals(c, culture)) ??
                   ExistingCultures.FirstOrDefault(c => Equals(c, culture.Parent));
        }

        private void Apply(CultureInfo culture)
        {
            _logger.Info($"UI culture: \"{culture.Name}\".");

            CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
        }

        private static IEnumerable<CultureInfo> FindSatelliteCultures()
        {
            var resourcesFileName = Path.GetFileNameWithoutExtension(Global.ExecutableFilePath) + ".resources.dll";

            return new DirectoryInfo(Global.ExecutableFolderPath).EnumerateDirectories()
                .Where(dir => File.Exists(Path.Combine(dir.FullName, resourcesFileName)))
                .Select(dir => CultureInfo.GetCultureInfo(dir.Name));
        }
    }
}
