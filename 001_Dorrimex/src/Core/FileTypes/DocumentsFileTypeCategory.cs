/*
 * Defines the built-in category for text, office and PDF documents, handing its localized title
 * and default extensions to the base and naming the icon resource the base looks up.
 */
using System;
using System.Collections.Generic;
using Dorrimex.Enums;
using Dorrimex.Properties;

namespace Dorrimex.Core.FileTypes
{
	internal sealed class DocumentsFileTypeCategory : FileTypeCategory
	{
		public DocumentsFileTypeCategory()
			: base(Resources.FileType_Documents, new HashSet<string>(StringComparer.OrdinalIgnoreCase)
			{
				".txt", ".doc", ".docx", ".xls", ".xlsx", ".xps", ".ppt", ".pptx", ".rtf", ".pdf"
			})
		{
		}

		public override FileCategoryKind Kind
		{
			get { return FileCategoryKind.Documents; }
		}

		public override string FileCategoryResourceName
		{
			get { return "Canvas.Icon.Documents"; }
		}
	}
}
