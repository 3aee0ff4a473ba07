/*
 * Defines the built-in category for executable and library files, giving the base class its
 * localized title, two default extensions and the key of its icon resource.
 */
using System;
using System.Collections.Generic;
using Dorrimex.Enums;
using Dorrimex.Properties;

namespace Dorrimex.Core.FileTypes
{
	internal sealed class ApplicationFileTypeCategory : FileTypeCategory
	{
		public ApplicationFileTypeCategory()
			: base(Resources.FileType_Applications, new HashSet<string>(StringComparer.OrdinalIgnoreCase) { ".exe", ".dll" })
		{
		}

		public override FileCategoryKind Kind
		{
			get { return FileCategoryKind.Applications; }
		}

		public override string FileCategoryResourceName
		{
			get { return "Canvas.Icon.Applications"; }
		}
	}
}
