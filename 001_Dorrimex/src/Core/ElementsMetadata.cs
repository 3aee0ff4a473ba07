using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Windows.Media;
using Dorrimex.Framework;
using Dorrimex.Framework.FileSystem;
using Dorrimex.Framework.Logging;
using Caliburn.Micro;
using Microsoft.Win32;

namespace Dorrimex.Core
{
    /// <summary>
    ///     Cache responsible for collecting and operating with element's metadata: icons and type descriptions.
    /// </summary>
    internal class ElementsMetadata
    {
        /// <summary>
        /// Extensions that get the executable default icon and type when no actual metadata has
        /// been fetched yet.
        /// </summary>
        public static readonly HashSet<string> ExeExtensions = new HashSet<string>(new[] { ".exe", ".bat" },
                                                                                   StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Files with these extensions can carry their own icon, so their metadata is never shared
        /// through the per-extension cache and is fetched per file.
        /// </summary>
        public static readonly HashSet<string> IconMutableExtensions = new HashSet<string>(new[] { ".exe", ".lnk", ".ico" },
                                                                                           StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Cache key under which all ordinary folders share one metadata entry.
        /// </summary>
        private const string DirCacheId = "dir";

        /// <summary>
        ///     Значения по умолчанию для папок.
        /// </summary>
        private static readonly ElementMetadata FolderDefaults = WrapGetInfo(Shell.GetDefaultFolderInfo,
                                                                             "Unable to get default metadata for folder.");

        /// <summary>
        /// Defaults are computed once per process; on failure WrapGetInfo returns null and
        /// SetDefaults then leaves the element without an icon and type.
        /// </summary>
        private static readonly ElementMetadata ExeDefaults = WrapGetInfo(() => Shell.GetSFI(".exe", false),
                                                                          "Unable to get default metadata for executable file.");

        private static readonly ElementMetadata FileDefaults = WrapGetInfo(() => Shell.GetSFI("unknown", false),
                                                                           "Unable to get default metadata for file.");

        /// <summary>
        /// Higher rank moves an element later in SetActuals; extensions not listed get rank 0 and
        /// folders get -1, so folders go first.
        /// </summary>
        private static readonly Dictionary<string, int> ExtensionRanks = new Dictionary<string, int>
                                                                      {
                                                                          { ".lnk", 1 },
                                                                          { ".exe", 2 },
                                                                          { ".ico", 3 }
                                                                      };

        /// <summary>
        ///     Метаданные элементов FS. Сортирует все папки под одним идентификатором.
        /// </summary>
        private readonly ConcurrentDictionary<string, ElementMetadata> _metadata =
            new ConcurrentDictionary<string, ElementMetadata>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        ///     Папки, метаданные которых извлекаются индивидуально.
        ///     Например, пользовательские папки.
        /// </summary>
        private readonly HashSet<string> _specialFolders;

        /// <summary>
        ///     Собирает элементы, метаданные которых уже определены. Иконка извлекается из настоящего объекта.
        /// </summary>
        private readonly ConcurrentDictionary<string, ElementBase> _handledElements =
            new ConcurrentDictionary<string, ElementBase>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Seeds the shared folder entry and collects folders whose icons are fetched individually:
        /// known shell folders plus every direct subfolder of each user profile.
        /// </summary>
        public ElementsMetadata()
        {
            this._metadata.TryAdd(DirCacheId, FolderDefaults);
            this._specialFolders = new HashSet<string>(
                new[]
                {
                    Environment.GetFolderPath(Environment.SpecialFolder.Fonts),
                    Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                    Environment.GetFolderPath(Environment.SpecialFolder.MyMusic),
                    Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                    Environment.GetFolderPath(Environment.SpecialFolder.MyPictures),
                    Environment.GetFolderPath(Environment.SpecialFolder.MyVideos)
                }, StringComparer.OrdinalIgnoreCase);

            foreach (var folder in this.GetUserFolders().SelectMany(GetListableSubfolders))
                this._specialFolders.Add(folder);

            // A profile this user may not list, or one that no longer exists, adds no folders.
            IEnumerable<string> GetListableSubfolders(string path)
            {
                try
                {
                    return Directory.GetDirectories(path);
                }
                catch (Exception e) when (e is UnauthorizedAccessException || e is IOException)
                {
                    return new string[0];
                }
            }
        }

        /// <summary>
        ///     Устанавливает значения "по умолчанию" для элемента. Либо перезаписывает его данные.
        /// </summary>
        /// <param name="elementBase"> Элемент. </param>
        /// <param name="rewrite"> Флаг, указывающий, что следует перезаписать метаданные объекта. </param>
        /// <returns> Элемент с дефолтными значениями. </returns>
        public static ElementBase SetDefaults(ElementBase elementBase, bool rewrite = false)
        {
            // Folders take precedence over extension, so a folder named "x.exe" still gets folder
            // defaults.
            ElementMetadata metadata;
            if (elementBase.IsDir)
                metadata = FolderDefaults;
            else if (ExeExtensions.Contains(Path.GetExtension(elementBase.FullName)))
                metadata = ExeDefaults;
            else
                metadata = FileDefaults;

            if (metadata != null)
                Fill(elementBase, metadata, rewrite);

            return elementBase;
        }

        /// <summary>
        /// Kept out of SetDefaults, so that without shell metadata (where the image library cannot
        /// be loaded) elements are still made.
        /// </summary>
        private static void Fill(ElementBase elementBase, ElementMetadata metadata, bool rewrite)
        {
            // Without rewrite, only missing values are filled, so actual metadata set earlier is
            // kept.
            if (elementBase.Icon == null || rewrite)
                elementBase.Icon = metadata.Icon;

            if (string.IsNullOrEmpty(elementBase.Type) || rewrite)
                elementBase.Type = metadata.Type;
        }

        /// <summary>
        ///     Сбросить кэш.
        /// </summary>
        public void Reset()
        {
            // The shared folder entry is re-seeded after clearing, since FillMetadata relies on it
            // for ordinary folders.
            this._metadata.Clear();
            this._metadata.TryAdd(DirCacheId, FolderDefaults);
            this._handledElements.Clear();
        }

        /// <summary>
        ///     Устанавливает актуальные значения для иконок и типа элементов.
        /// </summary>
        /// <param name="elements"> Элементы для обработки. </param>
        public void SetActuals(IEnumerable<ElementBase> elements)
        {
            // Ordinary folders are skipped entirely here; only files and special folders get
            // actual metadata. Already handled paths are not fetched again.
            var workingElements =
                elements.Where(e => !this._handledElements.ContainsKey(e.FullName) && (!e.IsDir || this._specialFolders.Contains(e.FullName)))
                        .OrderBy(GetRank);

            foreach (var e in workingElements)
                this._handledElements.TryAdd(e.FullName, this.FillMetadata(e));
        }

        /// <summary>
        ///     Для каждой группы дубликатов устанавливает актуальные метаданные.
        /// </summary>
        /// <param name="dgs">Группы дубликатов.</param>
        public void SetActuals(IEnumerable<DuplicatesGroupBase> dgs)
        {
            // Snapshots are taken so the loops are not broken if the collections change while
            // metadata is fetched.
            foreach (var dg in dgs.ToList())
            {
                var first = true;
                foreach (var element in dg.Duplicates.ToList())
                {
                    // Every duplicate gets metadata, but only the first one's icon and type are
                    // shown for the group.
                    var full = this._handledElements.GetOrAdd(element.FullName, key => this.FillMetadata(element));

                    if (first)
                    {
                        dg.Icon = full.Icon;
                        dg.Type = full.Type;
                        first = false;
                    }
                }
            }
        }

        /// <summary>
        /// Turns any shell failure into a logged warning and a null result, so callers must handle
        /// null.
        /// </summary>
        private static ElementMetadata WrapGetInfo(Func<ShellFileInfo> getInfo, string failMessage)
        {
            try
            {
                return ToMetadata(getInfo());
            }
            catch (Exception exception)
            {
                IoC.Get<ILogger>().Warn(exception, failMessage);
                return null;
            }
        }

        /// <summary>
        /// Kept out of WrapGetInfo, so that where the icon and image libraries cannot be loaded
        /// the failure is raised inside its try, when this method is compiled.
        /// </summary>
        private static ElementMetadata ToMetadata(ShellFileInfo sfi)
        {
            return new ElementMetadata { Icon = IconHelper.ConvertIconToImageSource(sfi.Icon), Type = sfi.Type };
        }

        /// <summary>
        ///     Ранг элемента определяет его приоритетность в обработке. Чем выше ранг, тем ниже возможность того, что его метаданные
        ///     понадобятся позднее.
        /// </summary>
        /// <param name="element"> Элемента для которого нужно получить ранг. </param>
        /// <returns> Ранг. </returns>
        private static int GetRank(ElementBase element)
        {
            // Folders rank lowest so they are processed before any file.
            if (element.IsDir) return -1;

            var extension = Path.GetExtension(element.FullName);
            if (string.IsNullOrEmpty(extension) || !ExtensionRanks.TryGetValue(extension, out var rank)) rank = 0;

            return rank;
        }

        /// <summary>
        ///     Возвращает коллекцию, содержащую пользовательские папки.
        /// </summary>
        /// <returns> Коллекция путей. </returns>
        private IEnumerable<string> GetUserFolders()
        {
            var folders = new List<string>();
            try
            {
                // Each subkey of ProfileList is named by a SID; only account SIDs are kept, which
                // drops the well-known service profiles.
                using var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
                                                            RegistryView.Default);
                using var regKey = baseKey.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\ProfileList");

                if (regKey == null) return new List<string>();

                foreach (var sid in regKey.GetSubKeyNames())
                {
                    var securityIdentifier = new SecurityIdentifier(sid);
                    if (!securityIdentifier.IsAccountSid()) continue;

                    using var currentUser = regKey.OpenSubKey(sid);
                    // A profile without a path value is skipped.
                    if (currentUser?.GetValue("ProfileImagePath") is string path)
                    {
                        folders.Add(path);
                    }
                }

                return folders;
            }
            catch (Exception e)
            {
                IoC.Get<ILogger>().Warn(e, "Unable to get user folders paths.");
                return new List<string>();
            }
        }

        /// <summary>
        /// Picks a cache key: the extension for ordinary files, the shared folder key for ordinary
        /// folders, and an empty key for icon-carrying files, special folders and files without
        /// extension.
        /// </summary>
        private ElementBase FillMetadata(ElementBase element)
        {
            var ex = string.Empty;
            if (!element.IsDir)
            {
                var e = Path.GetExtension(element.FullName);

                if (!string.IsNullOrEmpty(e) && !IconMutableExtensions.Contains(e))
                    ex = e;
            }
            else
            {
                ex = this._specialFolders.Contains(element.FullName) ? string.Empty : DirCacheId;
            }

            ElementMetadata metadata;
            // An empty key always forces a fresh shell query; a cached entry missing its type or
            // icon is also refetched.
            if (ex == string.Empty || !this._metadata.TryGetValue(ex, out var metadataEntry) ||
                string.IsNullOrEmpty(metadataEntry.Type) || metadataEntry.Icon == null)
            {
                var fetched = WrapGetInfo(() => Shell.GetSFI(element.FullName, element.IsDir),
                                          $"Unable to get metadata for \"{element.FullName}\".");
                // A failed query is not cached, and the element keeps its defaults.
                if (fetched == null)
                    return element;

                // The fetched result overwrites the entry, so the empty key holds only the most
                // recent per-file result.
                metadata = this._metadata.AddOrUpdate(ex, fetched, (k, old) => fetched);
            }
            else
                metadata = metadataEntry;

            element.Icon = metadata.Icon;
            element.Type = metadata.Type;

            return element;
        }

        private class ElementMetadata
        {
            public ImageSource Icon { get; set; }
            public string      Type { get; set; }
        }
    }
}
