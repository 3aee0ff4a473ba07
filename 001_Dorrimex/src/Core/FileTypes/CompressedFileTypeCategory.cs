/*
 * Defines the built-in category for archive and disk-image extensions, giving the base class its
 * localized title and default extension set, and reporting kind Compressed with its icon key.
 */
using System;
using System.Collections.Generic;
using Dorrimex.Enums;
using Dorrimex.Properties;

namespace Dorrimex.Core.FileTypes
{
	internal sealed class CompressedFileTypeCategory : FileTypeCategory
	{
		/// <summary>
		/// Both '.gz' and '.gzip' are listed, and each becomes its own Extension.
		/// </summary>
		public CompressedFileTypeCategory()
			: base(Resources.FileType_Compressed, new HashSet<string>(StringComparer.OrdinalIgnoreCase)
			{
				".ace", ".arj", ".bz2", ".cab", ".gzip", ".iso", ".jar", ".lzh",
				".rar", ".tar", ".uue", ".xz", ".z", ".zip", ".7z", ".7-zip", ".gz", ".tgz", ".txz", ".lzma"
			})
		{
		}

		public override FileCategoryKind Kind
		{
			get { return FileCategoryKind.Compressed; }
		}

		public override string FileCategoryResourceName
		{
			get { return "Canvas.Icon.Compressed"; }
		}
	}
}
