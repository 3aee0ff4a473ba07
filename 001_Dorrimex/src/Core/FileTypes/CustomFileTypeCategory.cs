/*
 * Defines the user-defined category: it has no default extensions and a fixed title, and it starts
 * disabled.
 */
using System;
using System.Collections.Generic;
using Dorrimex.Enums;

namespace Dorrimex.Core.FileTypes
{
	internal sealed class CustomFileTypeCategory : FileTypeCategory
	{
		public CustomFileTypeCategory()
			: base("Custom", new HashSet<string>(StringComparer.OrdinalIgnoreCase))
		{
			// Makes AddExtensions store entries as given instead of forcing a leading dot.
			IsCustomExtensionRules = true;
			IsEnabled = false;
		}

		public override FileCategoryKind Kind
		{
			get { return FileCategoryKind.Custom; }
		}

		public override string FileCategoryResourceName
		{
			get { return "Canvas.Icon.Custom"; }
		}
	}
}
