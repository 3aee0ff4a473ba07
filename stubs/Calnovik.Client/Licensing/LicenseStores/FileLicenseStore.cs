// Stand-in for the file licence store of the maker's client library, written from the calls this program makes.
using System;
using System.IO;

namespace Calnovik.Client.Licensing.LicenseStores
{
    /// <summary>
    /// Keeps the licence in License.lic in the program's roaming app data folder (solnero\Dorrimex).
    /// </summary>
    public sealed class FileLicenseStore : ILicenseStore
    {
        private const string LicenseFileName = "License.lic";

        private readonly string _filePath;

        public FileLicenseStore()
            : this(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "solnero", "Dorrimex"))
        {
        }

        internal FileLicenseStore(string folderPath)
        {
            _filePath = Path.Combine(folderPath, LicenseFileName);
        }

        public string Load()
        {
            return File.Exists(_filePath) ? File.ReadAllText(_filePath) : null;
        }

        public void Delete()
        {
            if (File.Exists(_filePath))
            {
                File.Delete(_filePath);
            }
        }
    }
}
