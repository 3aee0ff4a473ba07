/*
 * Keeps the application running with administrator rights and manages its Windows shell
 * integration. EnsureAdminRight, called with the launch arguments, either starts another instance
 * with elevation and ends the current one, or, when already elevated, finishes setup and reapplies
 * shell settings after a reset. One shared scheduled task definition, AppUacSchedule, is both the
 * optional route for relaunching without a prompt and the thing the UAC setting creates or
 * deletes. The TrySet methods write or delete context-menu registry keys and turn any failure into
 * a logged warning, a user notification and a false result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using Dorrimex.Core;
using Dorrimex.Core.Notifications;
using Dorrimex.Framework;
using Dorrimex.Framework.Logging;
using Dorrimex.Properties;
using Dorrimex.Services.Interfaces;
using Microsoft.Win32;

namespace Dorrimex.Services.Implementations
{
    internal sealed class IntegrationService : IIntegrationService
    {
        /// <summary>
        /// Shared by EnsureAdminRight, which runs it with the relaunch arguments, and
        /// SetSkipUacWarning, which creates or deletes it.
        /// </summary>
        private static readonly WindowsSchedule AppUacSchedule = new WindowsSchedule("DorrimexSkipUAC", Global.ExecutableFilePath, "$(Arg0)")
        {
            Author = "Sample Author",
            Description = "This task allows Dorrimex to run with the highest privileges bypassing the User Account Control elevation prompt. No need to delete this task using Task Scheduler. You can manage the task creation in Dorrimex settings."
        };

        private readonly ILogger _logger;

        private readonly ISettingsService _settingsService;

        private readonly INotificationService _notificationService;

        public IntegrationService(ILogger logger, ISettingsService settingsService, INotificationService notificationService)
        {
            _logger = logger;
            _settingsService = settingsService;
            _notificationService = notificationService;
        }

        /// <summary>
        /// When the process lacks the Administrator role this method does not finish normally: it
        /// either throws or reaches TerminateApplication after starting another instance.
        /// </summary>
        public void EnsureAdminRight(string[] appArgs)
        {
            using (WindowsIdentity user = WindowsIdentity.GetCurrent())
            {
                WindowsPrincipal principal = new WindowsPrincipal(user);
                bool isElevated = principal.IsInRole(WindowsBuiltInRole.Administrator);
                // Elevation counts as possible when the process is already elevated or its token
                // elevation type is anything other than Default; only then is the "uac" marker
                // passed on.
                bool canElevate = isElevated || AppHelper.GetTokenElevationType(user) != AppHelper.TokenElevationType.TokenElevationTypeDefault;
                if (!isElevated)
                {
                    // An instance started by the fallback relaunch carries "self-elevated"; if it
                    // still lacks rights, throwing here prevents an endless chain of relaunches.
                    if (appArgs.Contains("self-elevated"))
                    {
                        throw new Exception("Unable to get administrator rights.");
                    }
                    List<string> args = new List<string>(appArgs);
                    if (canElevate)
                    {
                        args.Add("uac");
                    }
                    // The reset request is forwarded so the elevated instance, which checks for
                    // "reset" at the end of this method, performs ResetShellSettings in place of
                    // this one.
                    if (_settingsService.IsSettingsReset)
                    {
                        args.Add("reset");
                    }
                    // Each argument is wrapped in quotes after any trailing backslash is doubled:
                    // the argument C:\ becomes "C:\\" rather than "C:\", where the last backslash
                    // would escape the closing quote.
                    string newAppArgs = string.Join(" ", args.Select(a => $"\"{EscapeLastBackslash(a)}\""));
                    // Short-circuit order matters: the scheduled task is tried only when elevation
                    // is possible, skipping the prompt is enabled and the task exists; if any of
                    // these is false or TryRun reports failure, the fallback relaunch with
                    // "self-elevated" is used.
                    if (!canElevate || !_settingsService.SkipUacWarning || !AppUacSchedule.CheckExistence() || !AppUacSchedule.TryRun(newAppArgs))
                    {
                        AppHelper.RunElevated(Global.ExecutableFilePath, $"{newAppArgs} \"self-elevated\"");
                    }
                    // Reached on both relaunch paths, so this non-elevated instance is ended with
                    // code 0 either way.
                    AppHelper.TerminateApplication(0);
                }
                else if (_settingsService.SkipUacWarning && appArgs.Contains("uac") && !AppUacSchedule.CheckExistence())
                {
                    // In the elevated instance, a "uac" argument together with the SkipUacWarning
                    // setting creates the task if it is missing, so later launches can take the
                    // task route.
                    AppUacSchedule.Create();
                }
            }
            // The reset request comes either from this process's settings or from the "reset"
            // argument forwarded by a non-elevated instance.
            if (_settingsService.IsSettingsReset || appArgs.Contains("reset"))
            {
                ResetShellSettings();
            }
        }

        /// <summary>
        /// Failures are never rethrown: each TrySet method logs a warning, shows a notification and
        /// returns false, which ResetShellSettings uses to adjust the stored setting.
        /// </summary>
        public bool TrySetUacWarning(bool enabled)
        {
            try
            {
                SetSkipUacWarning(enabled);
                return true;
            }
            catch (Exception ex)
            {
                _logger.Warn(ex, "Unable to set UAC warning.");
                _notificationService.Notify(Resources.Settings_Error_SetUacWarning, type: NotificationType.Warning);
                return false;
            }
        }

        public bool TrySetContextMenuRunOnDrive(bool enabled)
        {
            try
            {
                if (enabled)
                {
                    AddCmRunOnDrive();
                }
                else
                {
                    RemoveCmRunOnDrive();
                }
                return true;
            }
            catch (Exception ex)
            {
                _logger.Warn(ex, "Unable to set context menu for drives.");
                _notificationService.Notify(Resources.Settings_Error_SetContextMenuDrive, type: NotificationType.Warning);
                return false;
            }
        }

        public bool TrySetContextMenuRunOnFolder(bool enabled)
        {
            try
            {
                if (enabled)
                {
                    AddCmRun();
                }
                else
                {
                    RemoveCmRun();
                }
                return true;
            }
            catch (Exception ex)
            {
                _logger.Warn(ex, "Unable to set context menu for folders.");
                _notificationService.Notify(Resources.Settings_Error_SetContextMenuFolder, type: NotificationType.Warning);
                return false;
            }
        }

        /// <summary>
        /// Acts only when the task's current existence differs from the requested state, so
        /// repeated calls with the same value do nothing.
        /// </summary>
        private static void SetSkipUacWarning(bool enabled)
        {
            bool isEnabled = AppUacSchedule.CheckExistence();
            if (enabled && !isEnabled)
            {
                AppUacSchedule.Create();
            }
            else if (!enabled && isEnabled)
            {
                AppUacSchedule.Delete();
            }
        }

        /// <summary>
        /// Adds two entries: one on folders, where %1 is the clicked folder, and one on a folder's
        /// background, where %V is the folder being shown; both commands pass "d" before the path.
        /// </summary>
        private static void AddCmRun()
        {
            string icon = Global.ExecutableFilePath;
            Registry.SetValue(@"HKEY_CLASSES_ROOT\Directory\shell\Dorrimex", "", Resources.Settings_Shell_OpenWith_p2_OpenWithApp);
            Registry.SetValue(@"HKEY_CLASSES_ROOT\Directory\shell\Dorrimex", "Icon", icon);
            // The program path and "%1" are quoted so paths with spaces stay one argument.
            Registry.SetValue(@"HKEY_CLASSES_ROOT\Directory\shell\Dorrimex\command", "", $@"""{icon}"" d ""%1""");
            Registry.SetValue(@"HKEY_CLASSES_ROOT\Directory\Background\shell\Dorrimex", "", Resources.Settings_Shell_OpenWith_p2_OpenWithApp);
            Registry.SetValue(@"HKEY_CLASSES_ROOT\Directory\Background\shell\Dorrimex", "Icon", icon);
            Registry.SetValue(@"HKEY_CLASSES_ROOT\Directory\Background\shell\Dorrimex\command", "", $@"""{icon}"" d ""%V""");
        }

        private static void AddCmRunOnDrive()
        {
            string icon = Global.ExecutableFilePath;
            Registry.SetValue(@"HKEY_CLASSES_ROOT\Drive\shell\Dorrimex", "", Resources.Settings_Shell_OpenWith_p2_OpenWithApp);
            Registry.SetValue(@"HKEY_CLASSES_ROOT\Drive\shell\Dorrimex", "Icon", icon);
            // The drive entry uses the same label, icon and "d" argument as the folder entries.
            Registry.SetValue(@"HKEY_CLASSES_ROOT\Drive\shell\Dorrimex\command", "", $@"""{icon}"" d %1");
        }

        /// <summary>
        /// Passing false makes a missing key no error, so removing entries that were never added
        /// still succeeds.
        /// </summary>
        private static void RemoveCmRun()
        {
            Registry.ClassesRoot.DeleteSubKeyTree(@"Directory\shell\Dorrimex", false);
            Registry.ClassesRoot.DeleteSubKeyTree(@"Directory\Background\shell\Dorrimex", false);
        }

        private static void RemoveCmRunOnDrive()
        {
            Registry.ClassesRoot.DeleteSubKeyTree(@"Drive\shell\Dorrimex", false);
        }

        /// <summary>
        /// Applies each stored shell setting to the system; when applying one fails, its stored
        /// value is flipped, so the setting records the opposite of what was requested.
        /// </summary>
        private void ResetShellSettings()
        {
            if (!TrySetContextMenuRunOnFolder(_settingsService.ShellAddCmRun))
            {
                _settingsService.ShellAddCmRun = !_settingsService.ShellAddCmRun;
            }
            if (!TrySetContextMenuRunOnDrive(_settingsService.ShellAddCmRunDrive))
            {
                _settingsService.ShellAddCmRunDrive = !_settingsService.ShellAddCmRunDrive;
            }
            if (!TrySetUacWarning(_settingsService.SkipUacWarning))
            {
                _settingsService.SkipUacWarning = !_settingsService.SkipUacWarning;
            }
        }

        /// <summary>
        /// Inserting at str.Length appends one more backslash; an empty string or one ending in any
        /// other character comes back unchanged.
        /// </summary>
        private static string EscapeLastBackslash(string str)
        {
            return str.EndsWith(@"\") ? str.Insert(str.Length, @"\") : str;
        }
    }
}
