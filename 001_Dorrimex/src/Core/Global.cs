/*
 * Gathers the application's fixed names, link constants, command-line words, file names and
 * formats, and computes paths and version text once when the class is first used. The static
 * readonly fields run in the order written, so each path built from another is initialized after
 * the one it uses. MachineId and SkipUacAvailable are the only settable members and are assigned
 * at run time rather than here.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Dorrimex.Framework;
using Calnovik.Shared.Licensing;

namespace Dorrimex.Core
{
  internal static class Global
  {
    // ====================================================== //

    public const string Norravan = "solnero";
    public const string NorravanWebsiteUri = "https://vendor.example";
    public const byte AppId = 2;
    public const string AppName = "Dorrimex";
    public const string AppAdvanced = "Advanced";
    public const string AppFullName = "solnero Dorrimex";
    public const string AppMail = "dorrimex@vendor.example";
    public const string AppMailUri = "mailto:dorrimex@vendor.example";
    public const string AppTwitterUri = "https://twitter.example/dorrimex";
    public const string AppFbUri = "https://facebook.example/dorrimex";
    public const string AppTelegramUri = "https://telegram.example/dorrimex";
    public const string AppVkUri = "https://vk.example/dorrimex";
    public const string AppWebsiteUri = "https://dorrimex.example";
    /// <summary>
    /// The privacy, EULA and pricing links are joined to AppWebsiteUri at compile time, so changing
    /// the site constant updates all three.
    /// </summary>
    public const string AppPrivacyPolicyUri = AppWebsiteUri + "/privacy";
    public const string AppEulaUri = AppWebsiteUri + "/eula";
    public const string AppLocalizationUri =
      "https://code.example/dorrimex/blob/master/LOCALIZATION.md";
    public const string AppUpgradeUri = AppWebsiteUri + "/pricing";
    public const string AppRestoreKeyUri = "https://store.example/account";
    public const string AppSubscriptionDetailsUri = "https://store.example/account";
    public const string PayPalDonateUsdUri =
      "https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=PAYPAL_BUTTON_ID_USD";
    public const string PayPalDonateEurUri =
      "https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=PAYPAL_BUTTON_ID_EUR";
    public const string PayPalDonateRurUri =
      "https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=PAYPAL_BUTTON_ID_RUR";
    public const string AppGitHubReleasesUri = "https://code.example/dorrimex/releases";
    public const string AppGitHubChangelogUri = "https://code.example/dorrimex/blob/master/CHANGELOG.md";
    public const string AppIssuesUri = "https://code.example/dorrimex/issues";

    public const string SkipUacTaskName = "DorrimexSkipUAC";
    public const string SkipUacTaskDescription =
      "This task allows Dorrimex to run with the highest privileges bypassing the User Account Control elevation prompt. No need to delete this task using Task Scheduler. You can manage the task creation in Dorrimex settings.";
    /// <summary>
    /// Windows Task Scheduler replaces $(Arg0) with the first argument passed when the task is
    /// started.
    /// </summary>
    public const string SkipUacTaskArguments = "$(Arg0)";

    /// <summary>
    /// These words are matched against the command-line arguments the program receives.
    /// </summary>
    public const string SkipUacArgument = "uac";
    public const string SelfElevatedArgument = "self-elevated";
    public const string ResetArgument = "reset";
    public const string LogsFolderName = "Logs";
    public const string LicenseFileName = "License.lic";
    /// <summary>
    /// Const string concatenation, so it becomes "© 2020 solnero" at compile time.
    /// </summary>
    public const string Copyright = "© 2020 " + Norravan;
    public const string StackTraceAttachmentFileName = "StackTrace.txt";
    public const string ReportBodyAttachmentFileName = "Report.txt";
    public const string ChangelogFilename = "changelog.json";
    /// <summary>
    /// Separators and the trailing Z are quoted literals, so parsing and formatting don't vary with
    /// culture, e.g. "2020-05-01T12:00:00Z".
    /// </summary>
    public const string ChangelogUtcFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'";
    public const string TrialProductKey = "TRIAL";
    /// <summary>
    /// Five groups of five characters separated by dashes.
    /// </summary>
    public const string ProductKeyMask = "XXXXX-XXXXX-XXXXX-XXXXX-XXXXX";
    public const string UpdateExeFileName = "update.exe";

    public static Guid MachineId { get; set; }

    /// <summary>
    /// Read once from the assembly; it picks the version suffix below and is compared with the
    /// update channels' CodeLevel values.
    /// </summary>
    public static readonly CodeLevel CodeLevel = AppHelper.GetAppCodeLevel();

    public static readonly string ExecutableFilePath = Assembly.GetExecutingAssembly().Location;
    /// <summary>
    /// Relies on ExecutableFilePath being initialized above; moving this above that line would pass
    /// null.
    /// </summary>
    public static readonly string ExecutableFolderPath = Path.GetDirectoryName(ExecutableFilePath);
    public static readonly FileVersionInfo FileVersion = FileVersionInfo.GetVersionInfo(ExecutableFilePath);
    public static readonly string VersionString = AppHelper.ShortenVersion(FileVersion);

    /// <summary>
    /// VersionString "1.2" at Beta level in a 64-bit process gives "1.2 beta (64-bit)", while a
    /// Stable build in a 32-bit process gives just "1.2".
    /// </summary>
    public static readonly string FriendlyVersion =
      VersionString + (CodeLevel != CodeLevel.Stable ? " " + CodeLevel.ToString().ToLowerInvariant() : string.Empty) +
      (Environment.Is64BitProcess ? " (64-bit)" : string.Empty);

    /// <summary>
    /// The EULA, external licenses and changelog files are expected beside the executable.
    /// </summary>
    public static readonly string EulaFilePath = Path.Combine(ExecutableFolderPath, "LICENSE");
    public static readonly string ExternalLicensesFilePath = Path.Combine(ExecutableFolderPath, "external-licenses.json");
    public static readonly string ChangelogFilePath = Path.Combine(ExecutableFolderPath, ChangelogFilename);

    /// <summary>
    /// Three roots share the Norravan\AppName subfolder layout: machine-wide common data here,
    /// per-user local data next and per-user roaming data after that.
    /// </summary>
    public static readonly string CommonAppDataFolderPath = Path.Combine(
      Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Norravan, AppName);

    public static readonly string LocalAppDataFolderPath = Path.Combine(
      Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Norravan, AppName);

    /// <summary>
    /// Snapshots sit under the per-user local folder, while the config and filters files sit under
    /// the roaming folder.
    /// </summary>
    public static readonly string SnapshotFolderPath = Path.Combine(LocalAppDataFolderPath, "Snapshots");

    public static readonly string AppDataFolderPath =
      Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Norravan, AppName);

    public static readonly string ConfigFilePath = Path.Combine(AppDataFolderPath, "config.json");
    public static readonly string FiltersFilePath = Path.Combine(AppDataFolderPath, "filters.json");
    /// <summary>
    /// Loaded from an embedded resource when the class is first touched.
    /// </summary>
    public static readonly string PublicKey = Utils.GetResourceString("Dorrimex.RsaKeys.PublicKey.xml");

    public static bool SkipUacAvailable { get; set; }
  }
}
