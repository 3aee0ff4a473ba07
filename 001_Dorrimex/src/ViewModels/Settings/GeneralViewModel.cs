/*
 * Exposes the general options page for binding. Each bool property reads straight from the
 * settings service and writes back only when the value really changes, raising PropertyChanged
 * after the write. The language list wraps every culture from the culture service. Picking a
 * different entry stores its language tag and, when it differs from the running UI culture, asks
 * in a modal dialog whether to restart. The feedback command opens a feedback dialog that is
 * preset for translation reports.
 */
using System;
using System.Globalization;
using System.Linq;
using Dorrimex.Framework;
using Dorrimex.Framework.Extensions;
using Dorrimex.Services.Interfaces;
using Dorrimex.Properties;
using Dorrimex.ViewModels.Utilities;
using Caliburn.Micro;
using Calnovik.Shared.Reporting;

namespace Dorrimex.ViewModels.Settings
{
    internal sealed class GeneralViewModel : Screen
    {
        private readonly ISettingsService _settings;
        private readonly IWindowManager _windowManager;
        private TranslationCulture _currentCulture;

        /// <summary>
        /// Creates an instance without services, so ExistingCultures stays null and the settings
        /// properties have no backing service. Only the three-argument constructor yields a working
        /// view model.
        /// </summary>
        public GeneralViewModel()
        {

        }

        public GeneralViewModel(ISettingsService settings, ICultureService cultureService, IWindowManager windowManager)
        {
            _settings = settings;
            _windowManager = windowManager;

            // Each culture from the service is wrapped in its own new TranslationCulture, so the
            // list holds fresh objects on every construction.
            ExistingCultures = new BindableCollection<TranslationCulture>(cultureService.ExistingCultures.Select(x => new TranslationCulture(x)));
            // The match uses CultureInfo equality. If no listed culture equals the service's
            // current culture, FirstOrDefault leaves the selection null.
            _currentCulture = ExistingCultures.FirstOrDefault(x => Equals(x.CultureInfo, cultureService.CurrentCulture));
        }

        public BindableCollection<TranslationCulture> ExistingCultures { get; }

        public TranslationCulture CurrentCulture
        {
            get => _currentCulture;
            set
            {
                // Re-selecting the culture that is already current returns here, so no
                // notification, no settings write and no restart prompt happen.
                if (value.Equals(_currentCulture))
                    return;

                _currentCulture = value;
                NotifyOfPropertyChange(() => CurrentCulture);
                // The tag (for example "de-DE") is saved before the restart question, so declining
                // the restart still applies the language on the next start. Switching back to the
                // culture the app is already running in skips the question.
                _settings.Language = value.CultureInfo.IetfLanguageTag;

                // Restart application after changing the language
                if (!Equals(CultureInfo.CurrentUICulture, _currentCulture.CultureInfo) && RestartApplicationQuestion())
                    AppHelper.RestartApplication();
            }
        }

        /// <summary>
        /// This property shows the pattern of every bool property below: the getter reads the live
        /// setting, and the equality check keeps repeated sets of the same value from writing or
        /// notifying.
        /// </summary>
        public bool FindDuplicatesByDefault
        {
            get => _settings.FindDuplicatesByDefault;
            set
            {
                if (value.Equals(_settings.FindDuplicatesByDefault))
                    return;

                _settings.FindDuplicatesByDefault = value;
                NotifyOfPropertyChange(() => FindDuplicatesByDefault);
            }
        }

        public bool UseAdvancedModeByDefault
        {
            get => _settings.UseAdvancedModeByDefault;
            set
            {
                if (value.Equals(_settings.UseAdvancedModeByDefault))
                    return;

                _settings.UseAdvancedModeByDefault = value;
                NotifyOfPropertyChange(() => UseAdvancedModeByDefault);
            }
        }

        public bool OpenContentMaximized
        {
            get => _settings.OpenContentMaximized;
            set
            {
                if (value.Equals(_settings.OpenContentMaximized))
                    return;

                _settings.OpenContentMaximized = value;
                NotifyOfPropertyChange(() => OpenContentMaximized);
            }
        }

        public bool CenterWindowWhenOpeningPane
        {
            get => _settings.CenterWindowWhenOpeningPane;
            set
            {
                if (value.Equals(_settings.CenterWindowWhenOpeningPane))
                    return;

                _settings.CenterWindowWhenOpeningPane = value;
                NotifyOfPropertyChange(() => CenterWindowWhenOpeningPane);
            }
        }

        public bool AnimateWindowCentering
        {
            get => _settings.AnimateWindowCentering;
            set
            {
                if (value.Equals(_settings.AnimateWindowCentering))
                    return;

                _settings.AnimateWindowCentering = value;
                NotifyOfPropertyChange(() => AnimateWindowCentering);
            }
        }

        public bool SaveScanSources
        {
            get => _settings.SaveScanSources;
            set
            {
                if (value.Equals(_settings.SaveScanSources))
                    return;

                _settings.SaveScanSources = value;
                NotifyOfPropertyChange(() => SaveScanSources);
            }
        }

        public bool RunScanAtStartup
        {
            get => _settings.RunScanAtStartup;
            set
            {
                if (value.Equals(_settings.RunScanAtStartup))
                    return;

                _settings.RunScanAtStartup = value;
                NotifyOfPropertyChange(() => RunScanAtStartup);
            }
        }

        /// <summary>
        /// The dialog comes from the IoC container, and its ReportType is set before ShowDialog so
        /// the form opens already in translation mode.
        /// </summary>
        public void ShowLanguageFeedback()
        {
            FeedbackViewModel vm = IoC.Get<FeedbackViewModel>();
            vm.ReportType = FeedbackReportType.Translation;

            _windowManager.ShowDialog(vm);
        }

        private bool RestartApplicationQuestion()
        {
            DialogViewModel vm = new DialogViewModel
            {
                Title = Resources.Language_Restart_Title,
                Text = Resources.Language_Restart_Desc,
                SubmitButtonName = Resources.Language_Restart_Restart,
                DiscardButtonName = Resources.Language_Restart_Cancel
            };
            // ShowDialog returns a nullable bool. Only true counts as consent; false or null, as
            // when the window is closed, means no restart.
            return _windowManager.ShowDialog(vm) == true;
        }
    }
}
