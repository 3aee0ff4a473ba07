using System;
using System.Collections.Generic;
using System.Linq;
using Dorrimex.Enums;
using Dorrimex.Framework.Conditions;
using Caliburn.Micro;

namespace Dorrimex.Core.FileTypes
{
	/// <summary>
	/// Manages the file type categories and their settings.
	/// </summary>
	[Obsolete]
	internal sealed class FileTypeManager : IFileTypeManager
	{
		/// <summary>
		/// Holds one category per FileCategoryKind, in enum order.
		/// </summary>
		private readonly BindableCollection<FileTypeCategory> _categories;
		/// <summary>
		/// Defaults are stored as wildcard patterns; settings strings store only the differences
		/// from these sets.
		/// </summary>
		private readonly HashSet<string> _defaultExcludedFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"desktop.ini", "index.dat", ".drv", ".inf", ".sys"
		};
		private readonly HashSet<string> _defaultExcludedFolders = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			@"*\winsxs*", @"?:\$recycle.bin*", @"?:\recycle?", @"?:\msocache", @"?:\system volume information",
			@"?:\perflogs"
		};

		/// <summary>
		/// Initializes a FileTypeManager.
		/// </summary>
		public FileTypeManager()
			: this(null, null, null, null)
		{
		}

		/// <summary>
		/// Initializes a FileTypeManager.
		/// </summary>
		/// <param name="categoryStates">A string to be parsed, containing the state of the categories.</param>
		/// <param name="userFileTypes">A string to be parsed, containing the custom types of the categories.</param>
		/// <param name="excludedFiles">A string to be parsed, containing the excluded files.</param>
		/// <param name="excludedFolders">A string to be parsed, containing the excluded folders.</param>
		public FileTypeManager(string categoryStates, string userFileTypes, string excludedFiles, string excludedFolders)
		{
			_categories = new BindableCollection<FileTypeCategory>();
			ExcludedFiles = new BindableCollection<string>();
			ExcludedFolders = new BindableCollection<string>();
			// The collections must exist before Initialize, which clears and refills them.
			Initialize(categoryStates, userFileTypes, excludedFiles, excludedFolders);
		}

		/// <summary>
		/// Gets all the file type categories.
		/// </summary>
		public IReadOnlyCollection<FileTypeCategory> Categories
		{
			get { return _categories; }
		}

		/// <summary>
		/// Gets all the excluded files.
		/// </summary>
		public BindableCollection<string> ExcludedFiles { get; }

		/// <summary>
		/// Gets all the excluded folders.
		/// </summary>
		public BindableCollection<string> ExcludedFolders { get; }

		/// <summary>
		/// Initializes the FileTypeManager.
		/// </summary>
		/// <param name="categoryStates">A string to be parsed, containing the state of the categories.</param>
		/// <param name="userFileTypes">A string to be parsed, containing the custom types of the categories.</param>
		/// <param name="excludedFiles">A string to be parsed, containing the excluded files.</param>
		/// <param name="excludedFolders">A string to be parsed, containing the excluded folders.</param>
		public void Initialize(string categoryStates, string userFileTypes, string excludedFiles, string excludedFolders)
		{
			// Everything is cleared first, so calling Initialize again replaces all state instead
			// of adding to it.
			ExcludedFiles.Clear();
			ExcludedFolders.Clear();
			_categories.Clear();

			// Start from a copy of the defaults and apply the saved "+item" / "-item" changes to
			// it, e.g. "foo.txt,-desktop.ini" adds foo.txt and drops desktop.ini.
			HashSet<string> temp = new HashSet<string>(_defaultExcludedFiles, StringComparer.OrdinalIgnoreCase);
			ProcessSetWithRawData(ref temp, excludedFiles);
			ExcludedFiles.AddRange(temp.OrderBy(x => x));

			temp = new HashSet<string>(_defaultExcludedFolders, StringComparer.OrdinalIgnoreCase);
			ProcessSetWithRawData(ref temp, excludedFolders);
			ExcludedFolders.AddRange(temp.OrderBy(x => x));

			foreach (var category in (FileCategoryKind[])Enum.GetValues(typeof(FileCategoryKind)))
			{
				_categories.IsNotifying = false;
				_categories.Add(FileTypeCategory.Create(category));
				_categories.IsNotifying = true;
				_categories.Refresh();
			}

			var tempCategoryStates = ParseCategoryStates(categoryStates);
			var tempUserFileTypes = ParseUserFileTypes(userFileTypes);
			// States are applied before extension edits, and categories are matched by class name,
			// the same key the settings strings are written with.
			if (tempCategoryStates.Any() || tempUserFileTypes.Any())
			{
				foreach (FileTypeCategory category in _categories)
				{
					string key = category.GetType().Name;
					bool state;
					if (tempCategoryStates.TryGetValue(key, out state))
					{
						category.IsEnabled = state;
					}

					Tuple<HashSet<string>, HashSet<string>> types;
					if (tempUserFileTypes.TryGetValue(key, out types))
					{
						category.AddExtensions(types.Item1);
						category.RemoveExtensions(types.Item2);
					}
				}
			}
		}

		/// <summary>
		/// Gets all included extensions.
		/// </summary>
		public HashSet<string> GetAllIncludedExtensions()
		{
			// Only the enabled extensions of enabled categories are included.
			return new HashSet<string>(_categories
				.Where(cat => cat.IsEnabled)
				.SelectMany(cat => cat.Extensions.Where(ext => ext.IsEnabled).Select(ext => ext.Value)), StringComparer.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Gets all the excluded folders as a <see cref="ConditionGroup{T}"/>.
		/// </summary>
		public ConditionGroup<string> GetAllExcludedFolders()
		{
			// A folder matches when at least one wildcard pattern matches it.
			return new ConditionGroup<string>(ExcludedFolders
				.Select<string, Condition<string>>(exf => new StringCondition(StringConditionType.Wildcard, exf))
				.ToArray(), CheckEnum.AtLeastOne);
		}

		/// <summary>
		/// Gets all the excluded files as a <see cref="ConditionGroup{T}"/>.
		/// </summary>
		public ConditionGroup<string> GetAllExcludedFiles()
		{
			return new ConditionGroup<string>(ExcludedFiles
				.Select<string, Condition<string>>(exf => new StringCondition(StringConditionType.Wildcard, exf))
				.ToArray(), CheckEnum.AtLeastOne);
		}

		/// <summary>
		/// Gets a string containing the extensions added or removed by the user.
		/// </summary>
		public string GetUserFileTypesSettingsString()
		{
			var tempList = new List<string>();
			foreach (FileTypeCategory category in Categories)
			{
				// Extension equality ignores case, so only real additions and removals are
				// written, e.g. "ImageFileTypeCategory|.xyz,-.bmp".
				var added = category.Extensions.Except(category.DefaultExtensions).Select(ext => ext.Value).ToList();
				var removed = category.DefaultExtensions.Except(category.Extensions).Select(ext => ext.Value).ToList();
				if (added.Count != 0 || removed.Count != 0)
				{
					added.AddRange(removed.Select(ext => ext.Insert(0, "-")));
					tempList.Add(category.GetType().Name + "|" + String.Join(",", added));
				}
			}

			return String.Join(";", tempList);
		}

		/// <summary>
		/// Gets a string containing the state of the categories.
		/// </summary>
		public string GetCategoryStatesSettingsString()
		{
			// Every category is written, e.g.
			// "AudioFileTypeCategory|True;CustomFileTypeCategory|False".
			List<string> tempList = Categories.Select(category => $"{category.GetType().Name}|{category.IsEnabled}")
				.ToList();

			return String.Join(";", tempList);
		}

		/// <summary>
		/// Gets a string containing the excluded files added or removed by the user.
		/// </summary>
		public string GetExcludedFilesSettingsString()
		{
			// Compared ignoring case, as the sets are, so a case-only change is not written as an
			// add and a removal (which reloads as the removal alone).
			var added = ExcludedFiles.Except(_defaultExcludedFiles, StringComparer.OrdinalIgnoreCase).ToList();
			var removed = _defaultExcludedFiles.Except(ExcludedFiles, StringComparer.OrdinalIgnoreCase).ToList();

			added.AddRange(removed.Select(excl => excl.Insert(0, "-")));

			return string.Join(",", added);
		}

		/// <summary>
		/// Gets a string containing the excluded folders added or removed by the user.
		/// </summary>
		public string GetExcludedFoldersSettingsString()
		{
			var added = ExcludedFolders.Except(_defaultExcludedFolders, StringComparer.OrdinalIgnoreCase).ToList();
			var removed = _defaultExcludedFolders.Except(ExcludedFolders, StringComparer.OrdinalIgnoreCase).ToList();

			added.AddRange(removed.Select(excl => excl.Insert(0, "-")));

			return string.Join(",", added);
		}

		/// <summary>
		/// Resets the excluded files and folders to their defaults.
		/// </summary>
		public void ResetExclusionsToDefaults()
		{
			ExcludedFiles.Clear();
			ExcludedFiles.AddRange(_defaultExcludedFiles.OrderBy(x => x));
			ExcludedFolders.Clear();
			ExcludedFolders.AddRange(_defaultExcludedFolders.OrderBy(x => x));
		}

		/// <summary>
		/// Parses "Name|.a,-.b;Name2|..." into added and removed sets per class name; entries with
		/// no name or no list are skipped.
		/// </summary>
		private static Dictionary<string, Tuple<HashSet<string>, HashSet<string>>> ParseUserFileTypes(string inputString)
		{
			var result = new Dictionary<string, Tuple<HashSet<string>, HashSet<string>>>();

			if (String.IsNullOrEmpty(inputString))
			{
				return result;
			}

			string[] substrs = inputString.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			foreach (string substr in substrs)
			{
				string[] subSubStrs = substr.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
				// RemoveEmptyEntries means "Name|" yields one part and is dropped.
				if (subSubStrs.Length >= 2 && !String.IsNullOrEmpty(subSubStrs[1]))
				{
					string[] fileTypeStrings = subSubStrs[1].Split(',');
					HashSet<string> addedExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
					HashSet<string> removedExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
					foreach (string fileTypeString in fileTypeStrings)
					{
						if (fileTypeString.StartsWith("-"))
						{
							removedExtensions.Add(fileTypeString.Remove(0, 1));
						}
						else
						{
							addedExtensions.Add(fileTypeString);
						}
					}

					if (addedExtensions.Any() || removedExtensions.Any())
						result.Add(subSubStrs[0], new Tuple<HashSet<string>, HashSet<string>>(addedExtensions, removedExtensions));
				}
			}

			return result;
		}

		private static Dictionary<string, bool> ParseCategoryStates(string inputString)
		{
			var result = new Dictionary<string, bool>();

			if (String.IsNullOrEmpty(inputString))
			{
				return result;
			}

			string[] substrs = inputString.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			foreach (string substr in substrs)
			{
				string[] subSubStrs = substr.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
				if (subSubStrs.Length >= 2)
				{
					// Convert.ToBoolean accepts only "True"/"False" (any case); other text throws,
					// and a repeated name also throws.
					result.Add(subSubStrs[0], Convert.ToBoolean(subSubStrs[1]));
				}
			}

			return result;
		}

		private static void ProcessSetWithRawData(ref HashSet<string> targetSet, string inputString)
		{
			if (String.IsNullOrEmpty(inputString))
			{
				return;
			}

			// Items are split on commas, so a pattern containing a comma cannot be stored.
			var subStrs = inputString.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			var exclusions = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			var removedExclusions = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

			foreach (var item in subStrs)
			{
				if (item.StartsWith("-"))
				{
					removedExclusions.Add(item.Remove(0, 1));
				}
				else
				{
					exclusions.Add(item);
				}
			}

			targetSet.UnionWith(exclusions);
			// Removals are applied after additions, so an item both added and removed ends up
			// absent.
			targetSet.ExceptWith(removedExclusions);
		}
	}
}
