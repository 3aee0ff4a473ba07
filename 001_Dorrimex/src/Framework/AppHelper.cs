using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Dorrimex.Core;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;

namespace Dorrimex.Framework
{
    /// <summary>
    /// Facts about the running application and the system, and the ways the application ends or
    /// starts itself again.
    /// </summary>
    internal static class AppHelper
    {
        private const int TokenElevationTypeInformationClass = 18;
        private const int ErrorCancelled = 1223;

        /// <summary>
        /// Values of the TOKEN_ELEVATION_TYPE enumeration. Default means the token is not split, so
        /// no elevation prompt can raise it; Limited is the filtered half of an administrator.
        /// </summary>
        public enum TokenElevationType
        {
            TokenElevationTypeDefault = 1,
            TokenElevationTypeFull,
            TokenElevationTypeLimited,
        }

        /// <summary>
        /// The code level this assembly is marked with by its AppUpdatePolicy attribute. Reads
        /// nothing from Global, whose initializer calls it first.
        /// </summary>
        public static CodeLevel GetAppCodeLevel()
        {
            return typeof(AppHelper).Assembly.GetCustomAttribute<AppUpdatePolicy>().CodeLevel;
        }

        /// <summary>
        /// The file version without trailing zero parts, keeping at least major.minor so that
        /// Version.Parse reads it: 1.2.0.0 gives "1.2", 1.2.3.0 gives "1.2.3".
        /// </summary>
        public static string ShortenVersion(FileVersionInfo versionInfo)
        {
            var parts = new[] { versionInfo.FileMajorPart, versionInfo.FileMinorPart, versionInfo.FileBuildPart, versionInfo.FilePrivatePart };
            var count = parts.Length;
            while (count > 2 && parts[count - 1] == 0)
            {
                count--;
            }

            return string.Join(".", parts.Take(count));
        }

        /// <summary>
        /// The Windows product name, release and build from the registry, since Environment
        /// reports 6.2 for every Windows after 8 to an application without a manifest saying
        /// otherwise. On other systems it is Environment's own description.
        /// </summary>
        public static string GetOsVersionEx()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return Environment.OSVersion.VersionString;
            }

            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
            {
                var release = key.GetValue("DisplayVersion") ?? key.GetValue("ReleaseId");
                return $"{key.GetValue("ProductName")} {release} (build {key.GetValue("CurrentBuildNumber")}.{key.GetValue("UBR")})";
            }
        }

        public static TokenElevationType GetTokenElevationType(WindowsIdentity identity)
        {
            if (!GetTokenInformation(identity.Token, TokenElevationTypeInformationClass, out var elevationType, sizeof(int), out _))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            return (TokenElevationType)elevationType;
        }

        /// <summary>
        /// Starts the program with administrator rights through the elevation prompt. A prompt the
        /// user declines starts nothing and is not an error.
        /// </summary>
        public static void RunElevated(string fileName, string arguments)
        {
            try
            {
                Process.Start(new ProcessStartInfo(fileName, arguments) { UseShellExecute = true, Verb = "runas" });
            }
            catch (Win32Exception e) when (e.NativeErrorCode == ErrorCancelled)
            {
            }
        }

        /// <summary>
        /// Ends the process at once with the given exit code: no window is asked whether it may
        /// close and the application's Exit event is not raised.
        /// </summary>
        public static void TerminateApplication(int exitCode)
        {
            Environment.Exit(exitCode);
        }

        /// <summary>
        /// Starts a new instance with the given arguments, each quoted, and shuts this one down the
        /// usual way, so its windows close and its Exit handler runs.
        /// </summary>
        public static void RestartApplication(params string[] args)
        {
            Process.Start(Global.ExecutableFilePath, string.Join(" ", args.Select(a => $"\"{a}\"")));
            Application.Current.Shutdown();
        }

        public static void CopyTextToClipboard(string text)
        {
            Clipboard.SetText(text);
        }

        /// <summary>
        /// The folder of the given update channel inside the user's Dropbox folder:
        /// &lt;Dropbox&gt;\Dorrimex\Updates\&lt;channelId&gt;. The Dropbox folder is the "path" of
        /// the "personal", else the "business" account in Dropbox's info.json, looked for in the
        /// roaming and then the local application data folder. Null when no info.json names one;
        /// the channel folder itself may not exist.
        /// </summary>
        public static async Task<DirectoryInfo> GetDropboxChannelFolder(string channelId, CancellationToken ct)
        {
            var infoFiles = new[] { Environment.SpecialFolder.ApplicationData, Environment.SpecialFolder.LocalApplicationData }
                .Select(f => Path.Combine(Environment.GetFolderPath(f), "Dropbox", "info.json"));

            foreach (var infoFile in infoFiles.Where(File.Exists))
            {
                ct.ThrowIfCancellationRequested();

                string json;
                using (var reader = new StreamReader(infoFile))
                {
                    json = await reader.ReadToEndAsync().ConfigureAwait(false);
                }

                var info = JObject.Parse(json);
                var root = (string)info["personal"]?["path"] ?? (string)info["business"]?["path"];
                if (!string.IsNullOrEmpty(root))
                {
                    return new DirectoryInfo(Path.Combine(root, Global.AppName, "Updates", channelId));
                }
            }

            return null;
        }

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool GetTokenInformation(IntPtr tokenHandle, int tokenInformationClass, out int tokenInformation, int tokenInformationLength, out int returnLength);
    }
}
