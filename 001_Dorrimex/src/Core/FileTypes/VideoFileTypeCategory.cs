/*
 * Defines the built-in video category: a case-insensitive default list of video and related
 * extensions handed to the base along with the localized title, plus the category's kind and icon
 * resource key.
 */
using System;
using System.Collections.Generic;
using Dorrimex.Enums;
using Dorrimex.Properties;

namespace Dorrimex.Core.FileTypes
{
	internal sealed class VideoFileTypeCategory : FileTypeCategory
	{
		/// <summary>
		/// Each string becomes an Extension owned by this category, so toggling one here does not
		/// affect any other category's instances.
		/// </summary>
		public VideoFileTypeCategory()
			: base(Resources.FileType_Video, new HashSet<string>(StringComparer.OrdinalIgnoreCase)
			{
				".3g2", ".3ga", ".3gp", ".3gp2", ".3gpp", ".amv", ".asf", ".avi", ".bdmv", ".bik",
				".divx", ".dsa", ".dsm", ".dss", ".dsv", ".evo", ".f4v", ".flc", ".fli", ".flic", ".flv",
				".hdmov", ".ifo", ".ivf", ".m1v", ".m2p", ".m2t", ".m2ts", ".m2v", ".m4v", ".mkv",
				".mov", ".mp2v", ".mp4", ".mp4v", ".mpe", ".mpeg", ".mpg", ".mpls", ".mpv2", ".mpv4",
				".mts", ".ogm", ".ogv", ".pva", ".ram", ".rec", ".rm", ".rmm", ".rmvb", ".rp", ".rpm",
				".rt", ".smi", ".smil", ".smk", ".swf", ".tp", ".trp", ".ts", ".vob", ".webm", ".wm", ".wmp", ".wmv"
			})
		{
		}

		public override FileCategoryKind Kind
		{
			get { return FileCategoryKind.Video; }
		}

		public override string FileCategoryResourceName
		{
			get { return "Canvas.Icon.Video"; }
		}
	}
}
