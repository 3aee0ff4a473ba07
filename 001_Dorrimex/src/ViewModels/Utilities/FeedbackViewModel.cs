/*
 * Backs the dialog for writing and sending problem, feedback and translation reports. The
 * constructor sets the report type and the culture choice. The ReportType setter adds logs and
 * settings attachments when switching to Problem and removes them when switching away, and the
 * CultureSelection setter rebuilds Cultures from the culture service and picks a default. Input
 * properties raise change notifications for IsSendEnabled, which also depends on the app service's
 * reporting status; that status is requested when the view loads and watched through
 * PropertyChanged until deactivation. Send and SaveReportToDisk both build a report through
 * GenerateReport and zip its attachments, then either upload it under a 5 MB cap or write the zip
 * to a chosen file.
 */
using System;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Dorrimex.Core;
using Dorrimex.Core.Notifications;
using Dorrimex.Core.Reporting;
using Dorrimex.Enums;
using Dorrimex.Framework;
using Dorrimex.Framework.Logging;
using Dorrimex.Properties;
using Dorrimex.Services.Interfaces;
using Caliburn.Micro;
using Microsoft.Win32;
using Calnovik.Shared.Reporting;

namespace Dorrimex.ViewModels.Utilities
{
    // This view model is responsible for sending feedback and problem reports.
    internal sealed class FeedbackViewModel : Screen
    {
        /// <summary>
        /// Every CultureSelection that Enumeration.GetAll returns, materialized once per instance
        /// as the choices for the culture selector.
        /// </summary>
        public CultureSelection[] CultureSelections { get; } = Enumeration.GetAll<CultureSelection>().ToArray();

        // *** VIEWMODEL STATE ***

        public BindableCollection<Framework.ListItem<CultureInfo>> Cultures { get; } = new BindableCollection<Framework.ListItem<CultureInfo>>();

        // ***********************

        public FeedbackViewModel()
        {
            // Design-time constructor: the list starts with only the add handler entry, here
            // without a logger. CultureSelection is not assigned; its setter reads
            // _cultureService, which this constructor leaves null.
            _attachments = new BindableCollection<ReportAttachment>(new[] { new ReportAttachmentAddHandler(null) });
            // Setting ReportType here runs the setter; Translation is not Problem, so no logs or
            // settings are added.
            ReportType = FeedbackReportType.Translation;
        }

        /// <summary>
        /// Fields are assigned before ReportType and CultureSelection, since those setters use
        /// _attachments, _logger and _cultureService.
        /// </summary>
        public FeedbackViewModel(ILogger logger, IAppService appService, ICultureService cultureService, IWindowManager windowManager, INotificationService notificationService)
        {
            AppService = appService;
            _logger = logger;
            _windowManager = windowManager;
            _cultureService = cultureService;
            _notificationService = notificationService;
            // The add handler is the only initial entry; AddAttachment inserts before the last
            // position, so this entry stays at the end of the list.
            _attachments = new BindableCollection<ReportAttachment>(new[] { new ReportAttachmentAddHandler(logger) });
            // Feedback is not Problem, so this assignment adds no attachments; switching to Problem
            // later adds logs and settings.
            ReportType = FeedbackReportType.Feedback;
            // Fills Cultures with the existing cultures and preselects the current culture.
            CultureSelection = CultureSelection.ExistingCulture;
        }

        // ***********************
        // *** VIEWMODEL PROPERTIES ***
        // ***********************

        public CultureSelection CultureSelection
        {
            get => _cultureSelection;
            // No equality check: assigning the same value still rebuilds Cultures and resets
            // SelectedCulture.
            set
            {
                // The field is written first because the conditions below read it back through the
                // getter.
                _cultureSelection = value;
                Cultures.Clear();
                // ExistingCulture lists ExistingCultures only; any other choice lists
                // AvailableCultures plus a final item with a null body, shown with the
                // other-language label.
                Cultures.AddRange(
                    Equals(CultureSelection, CultureSelection.ExistingCulture)
                        ? _cultureService.ExistingCultures.Select(x => new Framework.ListItem<CultureInfo>(x, info => info.DisplayName))
                        : _cultureService
                            .AvailableCultures.Select(x => new Framework.ListItem<CultureInfo>(x, info => info.DisplayName))
                            .Concat(
                                new[]
                                {
                                    new Framework.ListItem<CultureInfo>(null, info => Resources.Feedback_Translation_OtherLanguage)
                                }));

                // For ExistingCulture, the item equal to CurrentCulture, or null if none matches;
                // otherwise the first item, which is the null-body item when AvailableCultures is
                // empty.
                SelectedCulture = Equals(_cultureSelection, CultureSelection.ExistingCulture) ? Cultures.FirstOrDefault(x => Equals(x.Body, _cultureService.CurrentCulture)) : Cultures.FirstOrDefault();

                NotifyOfPropertyChange(nameof(CultureSelection));
                // DescriptionHint depends on this choice for translation reports.
                NotifyOfPropertyChange(nameof(DescriptionHint));
            }
        }

        public Framework.ListItem<CultureInfo> SelectedCulture
        {
            get => _selectedCulture;
            set
            {
                // An equal item leaves the value unchanged and raises no notifications.
                if (Equals(value, _selectedCulture))
                {
                    return;
                }

                _selectedCulture = value;
                NotifyOfPropertyChange(nameof(SelectedCulture));
                // Translation reports need a selected culture item before they can be sent.
                NotifyOfPropertyChange(nameof(IsSendEnabled));
            }
        }

        public FeedbackReportType ReportType
        {
            get => _reportType;
            set
            {
                // Re-setting the current type returns here, so attachments are only added or
                // removed on a real change.
                if (value == _reportType)
                {
                    return;
                }

                _reportType = value;

                // Problem reports always carry logs and settings; switching away removes them, so
                // toggling types does not collect duplicates.
                if (value == FeedbackReportType.Problem)
                {
                    // Add logs if not added.
                    if (_attachments.FirstOrDefault(x => x.Type == ReportAttachmentType.Logs) is null)
                    {
                        // Goes through AddAttachment, so the entry is added only if its
                        // PerformPreAddActions returns true.
                        AddAttachment(ReportAttachmentType.Logs);
                    }

                    // Add settings if not added.
                    if (_attachments.FirstOrDefault(x => x.Type == ReportAttachmentType.Settings) is null)
                    {
                        AddAttachment(ReportAttachmentType.Settings);
                    }
                }
                else
                {
                    // Remove all log and settings attachments if report is not a `Problem`.
                    _attachments.RemoveRange(_attachments.Where(x => x.Type == ReportAttachmentType.Logs || x.Type == ReportAttachmentType.Settings).ToList());
                }

                NotifyOfPropertyChange(nameof(ReportType));
                // Caption, both hints and the send state all switch on ReportType.
                NotifyOfPropertyChange(nameof(ReportBlockCaption));
                NotifyOfPropertyChange(nameof(DescriptionHint));
                NotifyOfPropertyChange(nameof(EmailAddressHint));
                NotifyOfPropertyChange(nameof(IsSendEnabled));
            }
        }

        public bool IsSendCompleted
        {
            get => _isSendCompleted;
            // Set only by Send after the upload result arrives.
            private set
            {
                if (value == _isSendCompleted)
                {
                    return;
                }

                _isSendCompleted = value;
                NotifyOfPropertyChange(nameof(IsSendCompleted));
            }
        }

        public bool IsAutoGeneratedReport
        {
            get => _isAutoGeneratedReport;
            set
            {
                if (value == _isAutoGeneratedReport)
                {
                    return;
                }

                // When true, IsSendEnabled skips the per-type field checks.
                _isAutoGeneratedReport = value;
                NotifyOfPropertyChange(nameof(IsAutoGeneratedReport));
                NotifyOfPropertyChange(nameof(IsSendEnabled));
            }
        }

        public bool IsReportTypeSelectionVisible
        {
            get => _isReportTypeSelectionVisible;
            set
            {
                if (value == _isReportTypeSelectionVisible)
                {
                    return;
                }

                // Starts true from its field initializer; only stored and notified here.
                _isReportTypeSelectionVisible = value;
                NotifyOfPropertyChange(nameof(IsReportTypeSelectionVisible));
            }
        }

        public bool IsBusy
        {
            get => _isBusy;
            // Private; Send sets it for the duration of one send.
            private set
            {
                if (value == _isBusy)
                {
                    return;
                }

                _isBusy = value;
                NotifyOfPropertyChange(nameof(IsBusy));
                // The button caption and the enabled state both read this flag.
                NotifyOfPropertyChange(nameof(SendBtnText));
                NotifyOfPropertyChange(nameof(IsSendEnabled));
            }
        }

        public bool IsFrownFeedback
        {
            get => _isFrownFeedback;
            set
            {
                if (value == _isFrownFeedback)
                {
                    return;
                }

                // Inverted into FeedbackReport.IsPositive when the report is generated.
                _isFrownFeedback = value;
                NotifyOfPropertyChange(nameof(IsFrownFeedback));
            }
        }

        public string Message
        {
            get => _message;
            set
            {
                if (value == _message)
                {
                    return;
                }

                _message = value;
                NotifyOfPropertyChange(nameof(Message));
                // Each text field feeds the per-type checks in IsSendEnabled.
                NotifyOfPropertyChange(nameof(IsSendEnabled));
            }
        }

        public string Subject
        {
            get => _subject;
            set
            {
                if (value == _subject)
                {
                    return;
                }

                _subject = value;
                NotifyOfPropertyChange(nameof(Subject));
                NotifyOfPropertyChange(nameof(IsSendEnabled));
            }
        }

        public bool IsSendEnabled
        {
            get
            {
                // Reporting status is retrieved on view load event. Prevent sending until it is available.
                if (AppService.Status != StatusType.True)
                {
                    return false;
                }

                if (IsBusy)
                {
                    return false;
                }

                if (IsAutoGeneratedReport)
                {
                    return true;
                }

                switch (ReportType)
                {
                    case FeedbackReportType.Problem:
                        // Needs both fields: Subject "Crash" with an empty Message returns false.
                        return !string.IsNullOrEmpty(Subject) && !string.IsNullOrEmpty(Message);
                    case FeedbackReportType.Feedback:
                        return !string.IsNullOrEmpty(Message);
                    case FeedbackReportType.Translation:
                        // Also needs an email and a selected item; the other-language item has a
                        // null body but is itself non-null, so it counts.
                        return !string.IsNullOrEmpty(Message) && !string.IsNullOrEmpty(Email) && SelectedCulture != null;
                    default:
                        // Any type outside the three handled ones makes the getter throw.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public string Email
        {
            get => _email;
            set
            {
                if (value == _email)
                {
                    return;
                }

                _email = value;
                NotifyOfPropertyChange(nameof(Email));
                NotifyOfPropertyChange(nameof(IsSendEnabled));
            }
        }

        /// <summary>
        /// Caption switches while a send is in progress.
        /// </summary>
        public string SendBtnText => IsBusy ? Resources.Feedback_Sending : Resources.Feedback_Send;

        public string ReportBlockCaption
        {
            get
            {
                switch (ReportType)
                {
                    case FeedbackReportType.Problem:
                        return Resources.Feedback_ProblemReport_Title;
                    case FeedbackReportType.Feedback:
                        return Resources.Feedback_FeedbackReport_Title;
                    case FeedbackReportType.Translation:
                        return Resources.Feedback_TranslationReport_Title_p1_Want;
                    default:
                        // Unhandled types give an empty caption instead of throwing as
                        // IsSendEnabled does.
                        return string.Empty;
                }
            }
        }

        public string DescriptionHint
        {
            get
            {
                switch (ReportType)
                {
                    case FeedbackReportType.Problem:
                        return Resources.Feedback_ProblemReport_Desc;
                    case FeedbackReportType.Feedback:
                        return Resources.Feedback_FeedbackReport_Desc;
                    case FeedbackReportType.Translation:
                        // Shows the new-culture text unless ExistingCulture is chosen; a null
                        // CultureSelection also gets the new-culture text.
                        return !Equals(CultureSelection, CultureSelection.ExistingCulture) ? Resources.Feedback_TranslationReport_New_Desc : Resources.Feedback_TranslationReport_Existing_Desc;
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Email is required only for translation, matching the check in IsSendEnabled.
        /// </summary>
        public string EmailAddressHint => ReportType == FeedbackReportType.Translation ? Resources.Feedback_RequiredEmail : Resources.Feedback_OptionalEmail;

        /// <summary>
        /// Read-only view of the live list, including the trailing add handler entry.
        /// </summary>
        public IReadOnlyList<ReportAttachment> Attachments => _attachments;

        public IAppService AppService { get; }

        // ***********************
        // *** VIEWMODEL METHODS ***
        // ***********************

        public void GoToFeedbackEmail()
        {
            // Opens the feedback email link through WebHelper.
            WebHelper.OpenHyperlink(ExternalLinks.FeedbackEmail);
        }

        public void GoToLocalizationGuide()
        {
            // Opens the localization guide link through WebHelper.
            WebHelper.OpenHyperlink(ExternalLinks.AppLocalizationGuide);
        }

        /// <summary>
        /// IsBusy stays true for the whole run; the finally resets it on every exit, including the
        /// early return for an oversized zip.
        /// </summary>
        public async void Send()
        {
            IsBusy = true;
            try
            {
                // GenerateReport runs on the calling thread; only the zipping is moved to the
                // thread pool.
                var report = GenerateReport();

                // Zipping and analyzing the report is a heavy operation, so do it in separate thread.
                var attachmentData = await Task.Run(() => report.GetAttachmentZipData());

                // When GetAttachmentZipData returns null, the size check is skipped and
                // ZippedAttachment is set to null.
                if (attachmentData != null)
                {
                    // 5 MB is 5,242,880 bytes.
                    const int limit = 5 * 1024 * 1024;
                    if (attachmentData.Length > limit)
                    {
                        // Overshoot in whole kilobytes, truncated: a 5,244,000-byte zip is 1,120
                        // bytes over and is shown as 1.
                        var sizeOver = (attachmentData.Length - limit) / 1024;
                        ShowMessage(Resources.Feedback_AttachmentLimit_Title,
                            string.Format(Resources.Feedback_AttachmentLimit_Desc, sizeOver));
                        // Nothing is sent; the finally block still clears IsBusy.
                        return;
                    }
                }

                report.Report.ZippedAttachment = attachmentData;

                // IsSendCompleted raises its change notification before the delay below.
                IsSendCompleted = await AppService.SendFeedbackReportAsync(report.Report);
                if (IsSendCompleted)
                {
                    // Give user some time to see the message.
                    await Task.Delay(1000);
                    // The returned task is not awaited.
                    TryCloseAsync(true);
                }
                else
                {
                    // The dialog stays open with its inputs, and IsBusy is cleared afterwards, so
                    // Send can run again.
                    _notificationService.Notify(Resources.Feedback_Error_Send, "", NotificationType.Warning);
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Types not listed, such as Text, leave the attachment null, and the overload below
        /// ignores null.
        /// </summary>
        public void AddAttachment(ReportAttachmentType attachmentType, bool addToBeginning = false)
        {
            ReportAttachment attachment = null;
            switch (attachmentType)
            {
                case ReportAttachmentType.Image:
                    attachment = new ImageReportAttachment(_logger);
                    break;
                case ReportAttachmentType.Logs:
                    attachment = new LogsReportAttachment(_logger);
                    break;
                case ReportAttachmentType.Settings:
                    attachment = new SettingsReportAttachment(_logger);
                    break;
                case ReportAttachmentType.Filters:
                    attachment = new FiltersReportAttachment(_logger);
                    break;
            }

            AddAttachment(attachment, addToBeginning);
        }

        /// <summary>
        /// A null attachment, or a PerformPreAddActions result of false or null, aborts the add.
        /// </summary>
        public void AddAttachment(ReportAttachment attachment, bool addToBeginning = false)
        {
            if (attachment?.PerformPreAddActions() != true)
            {
                return;
            }

            // Inserts before the last item so the add handler stays last; with only that entry,
            // Count - 1 is 0 and the new item goes first.
            _attachments.Insert(addToBeginning ? 0 : Attachments.Count - 1, attachment);
        }

        public void RemoveAttachment(ReportAttachment reportAttachment)
        {
            // Wraps the single item so it gets the same CanRemove check as a multi-select delete.
            RemoveAttachments(new[] { reportAttachment });
        }

        public void PreviewKeyDown(KeyEventArgs e, IList selectedItems)
        {
            // Every selected item is cast to ReportAttachment, so the bound list must hold only
            // that type.
            var items = selectedItems.Cast<ReportAttachment>().ToArray();

            switch (e.Key)
            {
                case Key.Delete:
                {
                    // Only the Delete key is handled; other keys do nothing.
                    RemoveAttachments(items);
                    break;
                }
            }
        }

        // ***********************

        public void SaveReportToDisk()
        {
            // Default name is year-month-day_hour-minute-second, then the app name, then
            // "-Report", with a .zip extension.
            var dlg = new SaveFileDialog
                      {
                          Filter = Resources.ZipArchives + "|*.zip",
                          DefaultExt = ".zip",
                          FileName = $"{DateTime.Now:yyyy-MM-dd_HH-mm-ss}-{Global.AppName}-Report"
                      };

            var result = dlg.ShowDialog();

            // Cancel or close (false or null) leaves without saving.
            if (result != true)
            {
                return;
            }

            try
            {
                // False means there was nothing to zip; I/O and other exceptions go to the catch,
                // which logs them and shows their message.
                if (SaveReportIntoZip(dlg.FileName))
                {
                    ShowMessage(Resources.Feedback_ReportSaved, Resources.Feedback_ReportSavedTo + Environment.NewLine + dlg.FileName);
                }
                else
                {
                    ShowMessage(Resources.Feedback_ReportNotSaved, Resources.Feedback_NothingToSave);
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Unable to save feedback report to disk.");
                ShowMessage(Resources.Feedback_ReportNotSaved, e.Message);
            }
        }

        // ***********************
        // *** OVERRIDEN METHODS ***
        // ***********************

        protected override async void OnViewLoaded(object view)
        {
            // Design-time views skip the subscription and the status request.
            if (View.InDesignMode)
            {
                return;
            }

            // Removed again in OnDeactivateAsync; each Status change re-evaluates IsSendEnabled.
            AppService.PropertyChanged += AppServicePropertyChanged;

            // Until Status becomes True, IsSendEnabled returns false.
            if (AppService.Status != StatusType.Busy)
            {
                await AppService.GetReportingStatusAsync();
            }
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            await base.OnDeactivateAsync(close, cancellationToken);
            // AppService is null when the design-time constructor was used.
            if (AppService != null)
            {
                AppService.PropertyChanged -= AppServicePropertyChanged;
            }
        }

        // ***********************
        // *** VIEWMODEL METHODS ***
        // ***********************

        private ReportWithAttachments GenerateReport()
        {
            FeedbackReportBase report;
            // Read once so the switch and the report type cannot disagree.
            var reportType = ReportType;
            switch (reportType)
            {
                case FeedbackReportType.Problem:
                    report = new ProblemReport { IsAutoGenerated = IsAutoGeneratedReport };
                    break;
                case FeedbackReportType.Feedback:
                    report = new FeedbackReport { IsPositive = !IsFrownFeedback };
                    break;
                case FeedbackReportType.Translation:
                    // CultureInfo "de-DE" gives "German (Germany) (de-DE)"; the null-body item or
                    // no selection gives "Other".
                    report = new TranslationReport { Language = SelectedCulture?.Body != null ? $"{SelectedCulture.Body.EnglishName} ({SelectedCulture.Body.Name})" : "Other" };
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Copied for every report type, including fields that IsSendEnabled does not require.
            report.Subject = Subject;
            report.Message = Message;
            report.Email = Email;

            var resultReport = new ReportWithAttachments(_logger, report);

            // Exclude "AddAttachment" from report.
            foreach (var attachment in _attachments.Where(a => a.DisplayName != nameof(ReportAttachmentAddHandler)))
            {
                // Every entry except the add handler, which is matched by DisplayName, is added.
                resultReport.AddAttachment(attachment);

                // Extract Stack Trace from explanation if exist.
                if (attachment.Type == ReportAttachmentType.Text && attachment.FileName == "StackTrace.txt")
                {
                    if (attachment is TextReportAttachment textReportAttachment)
                    {
                        // Another incapsulation breach - stack trace become a report property.
                        if (resultReport.Report is ProblemReport problemReport)
                        {
                            // Only a ProblemReport gets the stack trace property; for other types
                            // the text attachment is still included.
                            problemReport.StackTrace = textReportAttachment.Text;
                        }
                    }
                }
            }

            // Add report message and stack trace as attachments.
            resultReport.AddFeedbackReportBodyAsAttachment();

            // The caller zips the attachments; GenerateReport itself does no zipping.
            return resultReport;
        }

        private void ShowMessage(string title, string message)
        {
            // Modal message with only an OK button.
            var dialog = new DialogViewModel
                         {
                             HideDiscardButton = true,
                             Title = title,
                             Text = message,
                             SubmitButtonName = Resources.Ok
                         };
            _windowManager.ShowDialog(dialog);
        }

        private bool SaveReportIntoZip(string fileName)
        {
            // Builds a fresh report on each call, so the file reflects the current fields and
            // attachments.
            var zip = GenerateReport().GetAttachmentZipData();
            // A null zip means nothing is written; the caller shows the nothing-to-save message.
            if (zip is null)
            {
                return false;
            }

            // File.WriteAllBytes overwrites an existing file at that path.
            File.WriteAllBytes(fileName, zip);
            return true;
        }

        private void AppServicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property changes on the app service are ignored.
            if (e.PropertyName == nameof(IAppService.Status))
            {
                NotifyOfPropertyChange(nameof(IsSendEnabled));
            }
        }

        private void RemoveAttachments(ReportAttachment[] items)
        {
            foreach (var reportAttachment in items)
            {
                // Items with CanRemove false stay in the list without any message.
                if (reportAttachment.CanRemove)
                {
                    _attachments.Remove(reportAttachment);
                }
            }
        }

        // ***********************

        private readonly BindableCollection<ReportAttachment> _attachments;
        private readonly ICultureService _cultureService;
        private readonly ILogger _logger;
        private readonly IWindowManager _windowManager;
        private readonly INotificationService _notificationService;

        private bool _isFrownFeedback;
        private bool _isBusy;
        private string _message;
        private string _subject;
        private bool _isAutoGeneratedReport;
        private bool _isSendCompleted;
        private FeedbackReportType _reportType;
        private string _email;
        private Framework.ListItem<CultureInfo> _selectedCulture;
        private CultureSelection _cultureSelection;
        /// <summary>
        /// The report type selector is visible unless a caller sets this to false.
        /// </summary>
        private bool _isReportTypeSelectionVisible = true;
    }
}
