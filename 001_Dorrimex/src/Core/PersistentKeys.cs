/*
 * Constant key strings for settings, update checks, activation, scan sources, states and groups.
 * Dotted names group related keys, and changing a key's text means values stored under the old
 * text are not found.
 */
namespace Dorrimex.Core
{
    internal static class PersistentKeys
    {
        public const string Settings = "settings";
        public const string LastCheckedUpdateDateTime = "update.lastChecked";
        public const string UpdateHash = "update.hash";
        public const string AutoActivationAttemptsCount = "autoActivation.attempts";
        public const string ScanSources = "scanSources";
        public const string HideActivationWindow = "startup.hideActivationWindow";
        public const string States = "states";
        public const string Groups = "groups";
    }
}
