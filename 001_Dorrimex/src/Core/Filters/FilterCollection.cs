/*
 * Holds the user's filter groups for the UI and turns their check states into the set of filters
 * to apply. FilterCollection wraps each FilterGroup in a FilterGroupContainer, which wraps each
 * element in a FilterElementContainer. Check changes on either level, and edits of a group's
 * element list, travel up through Action callbacks that the collection installs, and come out as
 * one FiltersChanged event. GetActualFilters then collects the checked elements of checked groups.
 * FilterGroup also supplies the six built-in extension groups and their resource icons, and
 * JsonFilterElementConverter rebuilds concrete filter elements from stored JSON.
 */
using Dorrimex.Framework;
using Dorrimex.Framework.Conditions;
using Dorrimex.Services.Implementations;
using Caliburn.Micro;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Dorrimex.Core.Filters
{
    internal class FilterCollection : BindableCollection<FilterGroupContainer>
    {
        private bool _isEnabled;

        /// <summary>
        /// Hooks every initial group to OnFiltersChanged; groups added later are hooked in
        /// InsertItemBase, and replacement groups in SetItemBase.
        /// </summary>
        public FilterCollection(IReadOnlyCollection<FilterGroupContainer> filterGroups) : base(filterGroups)
        {
            filterGroups.Apply(fg =>
            {
                fg.OnCheckChanged = OnFiltersChanged;
                fg.OnFiltersCollectionChanged = OnFiltersChanged;
            });
        }

        protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);
            // Adding, removing, moving or replacing groups changes which filters apply, so every
            // collection change is also reported as FiltersChanged.
            OnFiltersChanged();
        }

        public event EventHandler FiltersChanged;
        private void OnFiltersChanged()
        {
            // IsNotifying comes from BindableCollection; while it is false, no FiltersChanged is
            // raised, whichever path called this.
            if (IsNotifying)
                FiltersChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (value == _isEnabled)
                    return;

                _isEnabled = value;
                NotifyOfPropertyChange(nameof(IsEnabled));
                // Switching the collection off or on flips GetActualFilters between empty and
                // full, so listeners are told.
                OnFiltersChanged();
            }
        }

        /// <summary>
        /// When disabled, this returns an empty set. Otherwise it walks the checked groups and
        /// takes the Filter of each checked container, and the set drops elements equal under
        /// FilterElement.Equals. Example: checked group A holds .jpg and .png with only .jpg
        /// checked, and checked group B holds .gif checked; the result is {.jpg, .gif}.
        /// </summary>
        public HashSet<FilterElement> GetActualFilters() =>
            IsEnabled
                ? new HashSet<FilterElement>(this.Where(fg => fg.IsChecked)
                                                 .SelectMany(fg => fg.Filters.Where(fc => fc.IsChecked)
                                                                             .Select(fc => fc.Filter)))
                : new HashSet<FilterElement>();

        protected override void InsertItemBase(int index, FilterGroupContainer item)
        {
            // The callbacks are assigned, not added to, so a group is wired only to the last
            // collection that inserted it.
            base.InsertItemBase(index, item);

            item.OnCheckChanged = OnFiltersChanged;
            item.OnFiltersCollectionChanged = OnFiltersChanged;
        }

        protected override void SetItemBase(int index, FilterGroupContainer item)
        {
            // Since we are going to replace an item of the collection with a new item (with same values, just clones),
            // to avoid OnFiltersChanged event being fired by the previous state of IsChecked property, we have to do:
            // 1) store the IsChecked state
            // 2) assign event handler to null
            // 3) replace the item
            // 4) set IsChecked state
            // 5) and then reassign the event handler
            // The reason for this approach is the assumption that from a programmer view to compare two objects or
            // serialize them, they are the same.
            bool isChecked = this[index].IsChecked;
            this[index].OnCheckChanged = null;
            this[index].OnFiltersCollectionChanged = null;

            base.SetItemBase(index, item);

            item.OnCheckChanged = OnFiltersChanged;
            item.OnFiltersCollectionChanged = OnFiltersChanged;
            item.IsChecked = isChecked;
        }
    }

    internal class FilterGroupContainer : CheckableItem, ICloneable
    {
        private string _displayName;
        private bool _isExpanded;

        /// <summary>
        /// Filters is a copy taken here, so elements added to group.Filters later do not appear in
        /// it. Each element container keeps this container as its Group, and its check changes
        /// reach OnCheckChanged through that link.
        /// </summary>
        public FilterGroupContainer(FilterGroup group) : base(false)
        {
            Group = group;
            Filters = new BindableCollection<FilterElementContainer>(group.Filters
                .Select(f => new FilterElementContainer(f, this)));

            // Only changes to the container list raise OnFiltersCollectionChanged. The callback is
            // null until FilterCollection assigns it, hence the null-conditional call.
            Filters.CollectionChanged += (sender, args) =>
            {
                OnFiltersCollectionChanged?.Invoke();
            };

            // DisplayName starts from the group's Name but is stored separately, so editing it
            // leaves group.Name unchanged.
            DisplayName = group.Name;
            // This is fixed at construction. It is true when the group's Id is one of the default
            // group ids, even if the group's name or filters were edited since.
            CanRestoreDefaults = FilterGroup.IsDefaultGroup(group, out var _);
        }

        public FilterGroup Group { get; }
        public BindableCollection<FilterElementContainer> Filters { get; }
        /// <summary>
        /// The count is taken anew on each read and raises no change notification of its own.
        /// </summary>
        public int EnabledFiltersCount => Filters.Count(f => f.IsChecked);

        public Action OnFiltersCollectionChanged { get; set; }

        public string DisplayName
        {
            get => _displayName;
            set
            {
                if (value == _displayName)
                    return;

                _displayName = value;
                NotifyOfPropertyChange(nameof(DisplayName));
            }
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                if (value == _isExpanded)
                    return;

                _isExpanded = value;
                NotifyOfPropertyChange(nameof(IsExpanded));
            }
        }

        public bool CanRestoreDefaults { get; }

        /// <summary>
        /// The clone shares the same FilterGroup but gets fresh containers. Its check, expanded and
        /// display-name state therefore come from the constructors rather than from this object,
        /// and FilterCollection.SetItemBase copies IsChecked back.
        /// </summary>
        public object Clone() =>
            new FilterGroupContainer(Group);

        public override string ToString() =>
            Group.ToString();
    }

    internal class FilterGroup : FilterBase, IEquatable<FilterGroup>
    {
        #region Properties

        /// <summary>
        /// State is kept out of JSON, so every loaded group starts as Unchanged.
        /// </summary>
        [JsonIgnore]
        public FilterGroupStateEnum State { get; set; } = FilterGroupStateEnum.Unchanged;

        #endregion

        #region Backing

        private string _name;
        private CheckEnum _operation;

        #endregion

        /// <summary>
        /// Used for groups the user creates and by Json.NET when reading. Id stays null, so such a
        /// group is not a default group unless JSON supplies an id.
        /// </summary>
        public FilterGroup()
        {
            Icon = GetGroupIcon("Custom");
            Filters = new BindableCollection<FilterElement>();
        }

        private FilterGroup(string id, string name, object icon, IEnumerable<FilterElement> filters)
        {
            Id = id;
            Name = name;
            Icon = icon;
            Filters = new BindableCollection<FilterElement>(filters);
        }

        /// <summary>
        /// The private setter still receives the stored id during JSON reading, because the
        /// property carries JsonProperty.
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; private set; }

        [JsonProperty("name")]
        public string Name
        {
            get => _name;
            set
            {
                if (value == _name)
                    return;

                _name = value;
                NotifyOfPropertyChange(nameof(Name));
            }
        }

        [JsonProperty("operation")]
        public CheckEnum Operation
        {
            get => _operation;
            set
            {
                if (value == _operation)
                    return;

                _operation = value;
                NotifyOfPropertyChange(nameof(Operation));
            }
        }

        /// <summary>
        /// A Geometry from the application's resources. Typed object so that no member of the
        /// group names a WPF type: groups are then made, compared and stored (Newtonsoft reads
        /// every property's type) where WPF's assemblies cannot be loaded.
        /// </summary>
        [JsonIgnore]
        public object Icon { get; set; }

        /// <summary>
        /// With no setter, Json.NET fills the collection the constructor created while reading.
        /// </summary>
        [JsonProperty("filters")]
        public BindableCollection<FilterElement> Filters { get; }

        /// <summary>
        /// Built once, from a separate call to NewDefaultGroups, so these instances are never the
        /// ones handed to callers. ToDictionary would throw on a repeated id.
        /// </summary>
        public static IReadOnlyDictionary<string, FilterGroup> DefaultGroups { get; } =
                                                   NewDefaultGroups().ToDictionary(g => g.Id, g => g);

        public static bool IsDefaultGroup(FilterGroup group, out FilterGroup originGroup)
        {
            originGroup = null;
            // A null Id returns false without a lookup. A match sets originGroup to the built-in
            // instance; for example, Id "Audio" yields the stored Audio group.
            return group.Id != null && DefaultGroups.TryGetValue(group.Id, out originGroup);
        }

        public static IEnumerable<FilterGroup> NewDefaultGroups()
        {
            // Each call builds new groups and new filter elements, so callers can edit the result
            // without changing DefaultGroups. Names come from localized resources, and each icon
            // key is the same as the group's id.
            return new List<FilterGroup>
            {
                new FilterGroup(
                    id: "Images",
                    name: Properties.Resources.FileType_Images,
                    icon: GetGroupIcon("Images"),
                    filters: GetFiltersFromExtensions(new[]
                    {
                        ".ai", ".art", ".bmp", ".eps", ".dib", ".gif", ".ico",
                        ".jfif", ".jp2", ".jpe", ".jpeg", ".jpg", ".pct", ".pic",
                        ".png", ".psd", ".tif", ".tiff", ".wmf", ".pcx", ".rle",
                        ".crw", ".dcx", ".tga", ".pix", ".vda", ".wpg"
                    })),

                new FilterGroup(
                    id: "Audio",
                    name: Properties.Resources.FileType_Audio,
                    icon: GetGroupIcon("Audio"),
                    filters: GetFiltersFromExtensions(new[]
                    {
                        ".8svx", ".aac", ".afc", ".aif", ".aifc", ".aiff", ".asx",
                        ".au", ".bwf", ".cda", ".cue", ".fla", ".flac", ".fpl",
                        ".m3u", ".m3u8", ".m4a", ".m4b", ".m4r", ".mid", ".midi",
                        ".mka", ".mp+", ".mp1", ".mp2", ".mp3", ".mpc", ".mpp",
                        ".oga", ".ogg", ".ogx", ".opus", ".pls", ".rf64", ".snd",
                        ".spx", ".svx", ".w64", ".wav", ".wave", ".wax",
                        ".wma", ".wv", ".wvx"
                    })),

                new FilterGroup(
                    id: "Video",
                    name: Properties.Resources.FileType_Video,
                    icon: GetGroupIcon("Video"),
                    filters: GetFiltersFromExtensions(new[]
                    {
                        ".3g2", ".3ga", ".3gp", ".3gp2", ".3gpp", ".amv", ".asf",
                        ".avi", ".bdmv", ".bik", ".divx", ".dsa", ".dsm", ".dss",
                        ".dsv", ".evo", ".f4v", ".flc", ".fli", ".flic", ".flv",
                        ".hdmov", ".ifo", ".ivf", ".m1v", ".m2p", ".m2t", ".m2ts",
                        ".m2v", ".m4v", ".mkv", ".mov", ".mp2v", ".mp4", ".mp4v",
                        ".mpe", ".mpeg", ".mpg", ".mpls", ".mpv2", ".mpv4", ".mts",
                        ".ogm", ".ogv", ".pva", ".ram", ".rec", ".rm", ".rmm",
                        ".rmvb", ".rp", ".rpm", ".rt", ".smi", ".smil", ".smk",
                        ".swf", ".tp", ".trp", ".ts", ".vob", ".webm", ".wm",
                        ".wmp", ".wmv"
                    })),

                new FilterGroup(
                    id: "Compressed",
                    name: Properties.Resources.FileType_Compressed,
                    icon: GetGroupIcon("Compressed"),
                    filters: GetFiltersFromExtensions(new[]
                    {
                        ".ace", ".arj", ".bz2", ".cab", ".gzip", ".iso", ".jar", ".lzh", ".rar",
                        ".tar", ".uue", ".xz", ".z", ".zip", ".7z", ".7-zip", ".gz", ".tgz", ".txz",
                        ".lzma"
                    })),

                new FilterGroup(
                    id: "Applications",
                    name: Properties.Resources.FileType_Applications,
                    icon: GetGroupIcon("Applications"),
                    filters: GetFiltersFromExtensions(new[]
                    {
                        ".exe", ".dll", ".bat"
                    })),

                new FilterGroup(
                    id: "Documents",
                    name: Properties.Resources.FileType_Documents,
                    icon: GetGroupIcon("Documents"),
                    filters: GetFiltersFromExtensions(new[]
                    {
                        ".txt", ".doc", ".docx", ".xls", ".xlsx", ".xps", ".ppt", ".pptx", ".rtf", ".pdf"
                    })),
            };
        }

        /// <summary>
        /// Every element runs on the item, in Filters order, and the results go with Operation to
        /// ConditionResult.Group, which decides how they combine. No element is skipped once the
        /// outcome is known.
        /// </summary>
        public override bool Check(OperationalItem item) =>
            Framework.Conditions.ConditionResult.Group(Operation, Filters.Select(f => f.Check(item)).ToArray());

        private static IEnumerable<ExtensionFilter> GetFiltersFromExtensions(string[] extensions)
        {
            // Each extension, dot included, becomes an exact-match ExtensionFilter; the private
            // constructor copies this lazy sequence into a BindableCollection.
            return extensions.Select(ext =>
                new ExtensionFilter(new StringCondition(StringConditionType.Equals, ext)));
        }

        /// <summary>
        /// Returns null when the resource is missing or is not a Geometry, and where WPF's
        /// assemblies cannot be loaded at all (never on Windows).
        /// </summary>
        private static object GetGroupIcon(string groupName)
        {
            try
            {
                // For "Images" this looks up the resource key Geometry.Filter.Images. Only
                // FileNotFoundException is caught, so other exceptions reach the caller.
                return FindGroupIcon(groupName);
            }
            catch (FileNotFoundException)
            {
                return null;
            }
        }

        /// <summary>
        /// Kept out of GetGroupIcon, so that a missing WPF assembly is raised inside its try, when
        /// this method is compiled.
        /// </summary>
        private static object FindGroupIcon(string groupName) =>
            Application.Current.TryFindResource($"Geometry.Filter.{groupName}") as Geometry;

        public bool Equals(FilterGroup other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Name, operation, id and filters are compared, with filters in order, so the same
            // elements in another order make the groups unequal. Icon and State are not compared.
            return string.Equals(_name, other._name)
                && _operation == other._operation
                && string.Equals(Id, other.Id)
                && Filters.SequenceEqual(other.Filters);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type match keeps a subclass from comparing equal to a plain FilterGroup.
            if (obj.GetType() != GetType()) return false;
            return Equals((FilterGroup)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Built from what Equals compares: the filter count stands for the filters, so
                // groups with equal filters in distinct collections hash alike.
                return ((Id != null ? Id.GetHashCode() : 0) * 397) ^ (Filters != null ? Filters.Count : 0);
            }
        }
    }

    internal class FilterElementContainer : CheckableItem, ICloneable
    {
        /// <summary>
        /// The element and its group container are shared with clones, not copied.
        /// </summary>
        public FilterElementContainer(FilterElement filter, FilterGroupContainer group) : base(true)
        {
            Filter = filter;
            Group = group;
        }

        public FilterElement Filter { get; }
        public FilterGroupContainer Group { get; }

        public object Clone() =>
            new FilterElementContainer(Filter, Group);

        public override string ToString() =>
            Filter.ToString();

        protected override void NotifyOfCheckChanged()
        {
            // Passes a check change to the owning group's OnCheckChanged, which FilterCollection
            // sets to OnFiltersChanged; with no group or no callback, nothing happens.
            Group?.OnCheckChanged?.Invoke();
        }
    }

    internal class JsonFilterElementConverter : JsonCreationConverter<FilterElement>
    {
        protected override FilterElement Create(Type objectType, JObject jObject)
        {
            // The name field picks the concrete class. The condition is then read from its own
            // JSON text as the type that class needs: StringCondition for extension and name
            // filters, IntegerCondition for size. A missing or unknown name ends in the exception
            // below.
            switch (jObject["name"]?.ToString())
            {
                case nameof(ExtensionFilter):
                    return new ExtensionFilter(
                        JsonConvert.DeserializeObject<Framework.Conditions.StringCondition>(jObject["condition"].ToString()));

                case nameof(NameFilter):
                    return new NameFilter(
                        JsonConvert.DeserializeObject<Framework.Conditions.StringCondition>(jObject["condition"].ToString()));

                case nameof(SizeFilter):
                    return new SizeFilter(
                        JsonConvert.DeserializeObject<Framework.Conditions.IntegerCondition>(jObject["condition"].ToString()));

                default:
                    throw new Exception($"Cannot deserialize filter. Unrecognized filter: {jObject}");
            }
        }
    }
}
