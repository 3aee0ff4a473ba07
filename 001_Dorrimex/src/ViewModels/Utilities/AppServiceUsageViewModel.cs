/*
 * Shows the user, as indented JSON, the data the app can send: a metrics packet from the app
 * service, a license identification object and a sample feedback report. It also lets the user
 * switch the sending of usage data on or off. The usage and feedback packets are rebuilt on every
 * property read by resolving IAppService from the IoC container, so they reflect the current
 * state. Changing SendUsageData writes straight to the settings service and raises change
 * notifications, so the view re-reads the feedback preview, whose MetricsPacket field depends on
 * that setting.
 */
using Dorrimex.Core;
using Dorrimex.Enums;
using Dorrimex.Framework;
using Dorrimex.Properties;
using Dorrimex.Services.Interfaces;
using Caliburn.Micro;
using Newtonsoft.Json;
using Calnovik.Shared.Reporting;

namespace Dorrimex.ViewModels.Utilities
{
    internal sealed class AppServiceUsageViewModel : Screen
    {
        /// <summary>
        /// Settings store read and written by SendUsageData and FeedbackDataPacket; it is assigned
        /// only by the injecting constructor.
        /// </summary>
        private readonly ISettingsService _settings;
        
        public bool IsSendUsageDataChangeable { get; } = true;

        public AppServiceUsageViewModel()
        {
            this.DisplayName = Resources.AppService_Usage_Title;
        }

        public AppServiceUsageViewModel(ISettingsService settings) : this()
        {
            _settings = settings;
        }

        /// <summary>
        /// Returns null when the app service cannot build a metrics packet, so the view shows
        /// nothing instead of an empty JSON object.
        /// </summary>
        public string UsageDataPacket
        {
            get
            {
                IAppService service = IoC.Get<IAppService>();
                if (!service.TryCreateMetricsPacket(out DorrimexMetricsPacket packet))
                {
                    return null;
                }

                return JsonConvert.SerializeObject(packet, Formatting.Indented);
            }
        }

        public string LicenseDataPacket => JsonConvert.SerializeObject(new
        {
            // numeric
            ProductId = Global.AppId,
            MachineId = Global.MachineId,
            ProductKey = "XXXXX-XXXXX-XXXXX-XXXXX-XXXXX"
        }, Formatting.Indented);


        public string FeedbackDataPacket
        {
            get
            {
                IAppService service = IoC.Get<IAppService>();
                service.TryCreateMetricsPacket(out DorrimexMetricsPacket packet);

                // The metrics packet is embedded only while the user allows sending usage data;
                // otherwise MetricsPacket serializes as null.
                return JsonConvert.SerializeObject(new
                {
                    ReportType = FeedbackReportType.Problem,
                    IncludeMetricsPacket = true,
                    IncludeScreenshot = false,
                    Title = "<user entered title>",
                    Message = "<user entered message>",
                    Exception = "<stack trace attached for bug report>",
                    Language = "<user selected language for translation report>",
                    MetricsPacket = _settings.SendUsageData ? packet : null
                }, Formatting.Indented);
            }
        }

        public bool SendUsageData
        {
            get => _settings.SendUsageData;
            set
            {
                // Returns early when the value is unchanged, so the settings store is not
                // rewritten and no notifications fire.
                if (value.Equals(_settings.SendUsageData))
                {
                    return;
                }
                _settings.SendUsageData = value;
                NotifyOfPropertyChange();
                // FeedbackDataPacket has no backing field, so raising its notification makes the
                // view call the getter again, which now includes or drops the metrics packet.
                NotifyOfPropertyChange(nameof(FeedbackDataPacket));
            }
        }

        public void GoToPrivacyPolicy()
        {
            WebHelper.OpenHyperlink(ExternalLinks.AppWebPrivacy);
        }
    }
}
