/*
 * Defines the built-in image category, passing its localized title and a case-insensitive set of
 * raster and vector image extensions to the base, and naming its icon resource.
 */
using System;
using System.Collections.Generic;
using Dorrimex.Enums;
using Dorrimex.Properties;

namespace Dorrimex.Core.FileTypes
{
	internal sealed class ImageFileTypeCategory : FileTypeCategory
	{
		/// <summary>
		/// '.jpg', '.jpeg' and '.jpe' are separate entries, each matched on its own.
		/// </summary>
		public ImageFileTypeCategory()
			: base(Resources.FileType_Images, new HashSet<string>(StringComparer.OrdinalIgnoreCase)
			{
				".ai", ".art", ".bmp", ".eps", ".dib", ".gif", ".ico", ".jfif", ".jp2", ".jpe",
				".jpeg", ".jpg", ".pct", ".pic", ".png", ".psd", ".tif", ".tiff", ".wmf", ".pcx",
				".rle", ".crw", ".dcx", ".tga", ".pix", ".vda", ".wpg"
			})
		{
		}

		public override FileCategoryKind Kind
		{
			get { return FileCategoryKind.Images; }
		}

		public override string FileCategoryResourceName
		{
			get { return "Canvas.Icon.Images"; }
		}
	}
}
