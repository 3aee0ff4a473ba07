/*
 * Base class for an extension category: it wraps extension strings as Extension objects, keeps the
 * defaults apart from the live, editable list, and reports changes through property notifications
 * and StateChanged. An Extension in the live list is subscribed to while present, so toggling it
 * updates HasDisabledExtensions and raises StateChanged. Disabling a category unchecks it and
 * checking one enables it. Edits pause collection notifications and refresh once at the end.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Dorrimex.Enums;
using Dorrimex.Properties;
using Caliburn.Micro;

namespace Dorrimex.Core.FileTypes
{
	internal abstract class FileTypeCategory : PropertyChangedBase
	{
		private readonly HashSet<Extension> _defaultExtensions;
		private readonly BindableCollection<Extension> _extensions;
		private bool _isCustomExtensionRules;
		private bool _isEnabled = true;
		private bool _isChecked;
		private bool _isNotifying = true;

		protected FileTypeCategory(string title, HashSet<string> defaultExtensions)
		{
			// The same default objects also seed the live list, so toggling a default changes it
			// in both collections.
			_defaultExtensions = new HashSet<Extension>(defaultExtensions.OrderBy(ext => ext).Select(x =>
			{
				var extension = new Extension(x, this);
				extension.PropertyChanged += ExtensionPropertyChanged;
				return extension;
			}));

			_extensions = new BindableCollection<Extension>(_defaultExtensions);
			Title = title;
		}

		/// <summary>
		/// Raised when the category is enabled or disabled, checked or unchecked, or a subscribed
		/// extension is toggled.
		/// </summary>
		public event EventHandler StateChanged;

		public abstract FileCategoryKind Kind { get; }

		public abstract string FileCategoryResourceName { get; }

		#region Properties

		public string Title { get; }

		public Canvas Icon
		{
			get
			{
				// Gives null when the resource is missing or is not a Canvas.
				return Application.Current.TryFindResource(FileCategoryResourceName) as Canvas;
			}
		}

		public IReadOnlyCollection<Extension> DefaultExtensions
		{
			get { return _defaultExtensions; }
		}

		public IReadOnlyCollection<Extension> Extensions
		{
			get { return _extensions; }
		}

		public bool HasDisabledExtensions
		{
			get { return _extensions.Any(ext => !ext.IsEnabled); }
		}

		public bool IsCustomExtensionRules
		{
			get { return _isCustomExtensionRules; }
			protected set
			{
				if (value == _isCustomExtensionRules) return;
				_isCustomExtensionRules = value;
				NotifyOfPropertyChange("IsCustomExtensionRules");
			}
		}

		public bool IsEnabled
		{
			get { return _isEnabled; }
			set
			{
				if (value == _isEnabled) return;
				_isEnabled = value;

				// The setters do not recurse: IsChecked only forces enabling when set to true, and
				// this only unchecks.
				if (!_isEnabled)
					IsChecked = false;

				NotifyOfPropertyChange("IsEnabled");
				OnStateChanged();
			}
		}

		public bool IsChecked
		{
			get { return _isChecked; }
			set
			{
				if (value == _isChecked) return;
				_isChecked = value;

				if (_isChecked)
					IsEnabled = true;

				NotifyOfPropertyChange("IsChecked");
				OnStateChanged();
			}
		}

		#endregion

		#region Extension Related Methods

		public static FileTypeCategory Create(FileCategoryKind categoryKind)
		{
			switch (categoryKind)
			{
				case FileCategoryKind.Images:
					return new ImageFileTypeCategory();
				case FileCategoryKind.Audio:
					return new AudioFileTypeCategory();
				case FileCategoryKind.Video:
					return new VideoFileTypeCategory();
				case FileCategoryKind.Compressed:
					return new CompressedFileTypeCategory();
				case FileCategoryKind.Applications:
					return new ApplicationFileTypeCategory();
				case FileCategoryKind.Documents:
					return new DocumentsFileTypeCategory();
				case FileCategoryKind.Custom:
					return new CustomFileTypeCategory();
				default:
					throw new ArgumentOutOfRangeException("categoryKind", categoryKind, null);
			}
		}

		public void AddExtensions(IEnumerable<string> extensions)
		{
			_extensions.IsNotifying = false;
			foreach (var item in extensions)
			{
				string value = item;

				if (!IsCustomExtensionRules)
				{
					// Without custom rules, a value must start with a dot or contain none: 'mp3'
					// becomes '.mp3', '.mp3' is kept, and 'a.mp3' is skipped.
					int startIndex = value.IndexOf(".", StringComparison.OrdinalIgnoreCase);

					if (startIndex == -1)
					{
						value = value.Insert(0, ".");
					}
					else if (startIndex != 0)
						continue;
				}

				Extension ext = new Extension(value, this);
				// Contains uses Extension equality, so a case variant of an existing entry ('.JPG'
				// beside '.jpg') is dropped.
				if (!_extensions.Contains(ext))
				{
					ext.PropertyChanged += ExtensionPropertyChanged;
					_extensions.Add(ext);
				}
			}

			_extensions.IsNotifying = true;
			_extensions.Refresh();
		}

		public void RemoveExtensions(IEnumerable<string> extensions)
		{
			IList<string> lstExt = extensions as IList<string> ?? extensions.ToList();
			// Matching here is exact and case-sensitive: 'jpg' and '.JPG' do not match '.jpg'.
			HashSet<string> temp = new HashSet<string>(lstExt);
			List<Extension> extensionsToRemove = _extensions
				.Where(x => temp.Contains(x.Value))
				.ToList();

			RemoveExtensions(extensionsToRemove);
		}

		public void RemoveExtensions(IEnumerable<Extension> extensions)
		{
			_extensions.IsNotifying = false;
			foreach (var extension in extensions)
			{
				// Detaching the handler only on a successful remove keeps handlers paired with
				// list membership.
				if (_extensions.Remove(extension))
				{
					extension.PropertyChanged -= ExtensionPropertyChanged;
				}
			}

			_extensions.IsNotifying = true;
			_extensions.Refresh();
		}

		public void Reset()
		{
			_extensions.IsNotifying = false;
			// Every current handler is detached first, so dropped user-added extensions keep no
			// link to this category.
			_extensions.Apply(ext => ext.PropertyChanged -= ExtensionPropertyChanged);
			_extensions.Clear();

			foreach (var ext in _defaultExtensions)
			{
				// Each default is re-enabled while unsubscribed, so Reset raises neither
				// StateChanged nor a HasDisabledExtensions notification.
				ext.IsEnabled = true;
				ext.PropertyChanged += ExtensionPropertyChanged;
				_extensions.Add(ext);
			}

			_extensions.IsNotifying = true;
			_extensions.Refresh();
		}

		private void ExtensionPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			// Only IsEnabled toggles matter, since they change HasDisabledExtensions and the
			// category state.
			if (propertyChangedEventArgs.PropertyName == "IsEnabled")
			{
				NotifyOfPropertyChange("HasDisabledExtensions");
				OnStateChanged();
			}
		}
		#endregion

		protected virtual void OnStateChanged()
		{
			if (_isNotifying)
				StateChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
