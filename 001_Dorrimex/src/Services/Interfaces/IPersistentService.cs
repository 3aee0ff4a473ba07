/*
 * Declares a generic keyed store tied to a file path, plus four status values ranging from Ok to
 * Fatal.
 */
namespace Dorrimex.Services.Interfaces
{
    enum PersistentResultStatus { Ok, KeyNotFound, FileNotFound, Fatal }

    interface IPersistentService
    {
        string PersistentFilePath { get; }

        PersistentResult<T> GetValue<T>(string key);
        bool SetValue<T>(string key, T value);
        bool DeleteValue(string key);
        bool ContainsKey(string key);
        bool Clear();
    }
}
