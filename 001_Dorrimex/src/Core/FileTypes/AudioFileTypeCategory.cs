/*
 * Defines the built-in audio category: a case-insensitive list of sound and playlist extensions
 * that the base class turns into default Extension objects, plus the category's kind and icon
 * resource key.
 */
using System;
using System.Collections.Generic;
using Dorrimex.Enums;
using Dorrimex.Properties;

namespace Dorrimex.Core.FileTypes
{
	internal sealed class AudioFileTypeCategory : FileTypeCategory
	{
		/// <summary>
		/// Entries compare ignoring case, so adding '.MP3' beside '.mp3' would not create a second
		/// default.
		/// </summary>
		public AudioFileTypeCategory()
			: base(Resources.FileType_Audio, new HashSet<string>(StringComparer.OrdinalIgnoreCase)
			{
				".8svx", ".aac", ".afc", ".aif", ".aifc", ".aiff", ".asx", ".au", ".bwf", ".cda",
				".cue", ".fla", ".flac", ".fpl", ".m3u", ".m3u8", ".m4a", ".m4b", ".m4r", ".mid", ".midi",
				".mka", ".mp+", ".mp1", ".mp2", ".mp3", ".mpc", ".mpp", ".oga", ".ogg", ".ogx", ".opus",
				".pls", ".rf64", ".snd", ".spx", ".svx", ".w64", ".wav", ".wave", ".wax", ".wma", ".wv", ".wvx"
			})
		{
		}

		public override FileCategoryKind Kind
		{
			get { return FileCategoryKind.Audio; }
		}

		public override string FileCategoryResourceName
		{
			get { return "Canvas.Icon.Audio"; }
		}
	}
}
