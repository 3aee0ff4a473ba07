/*
 * Reads a volume's NTFS Master File Table directly and turns it into a tree of FileSystemEntry
 * objects. ReadMft checks the boot sector and reads the MFT's own record to learn where the table
 * and its in-use bitmap lie. It then parses every used record into a FileRecord and folds
 * extension records into their base records. ConvertToFileSystemEntries rebuilds full paths by
 * walking each record's parent reference up to the self-parented root, caching entries by record
 * and name index; FilterFileSystemEntries then marks or detaches entries according to the
 * CollectingParameters. The same path string serves both as the volume to open and as the root of
 * every built name, and each stage reports progress and honours cancellation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Dorrimex.Framework.Logging;
using Dorrimex.Core.FileSystem.Foundation;
using Dorrimex.Core.FileSystem.Ntfs.Internal;

namespace Dorrimex.Core.FileSystem.Ntfs
{
	/// <summary>
	/// Serves the driver, enumerator and explorer roles through one pipeline; an instance holds
	/// only the logger, so every call reads the volume again from scratch.
	/// </summary>
	internal class NtfsDriver : IFsDriver, IFsEnumerator, IFsExplorer
	{
        #region Properties

        private const string DriverName = "NtfsDriver";


		public string Name => DriverName;

		private readonly ILogger _logger;
		#endregion
		#region Construction

		public NtfsDriver(ILogger logger)
		{
			_logger = logger;
		}

		#endregion

		/// <summary>
		/// Opens the volume only to read its boot sector and reports whether the OEM id matches;
		/// the buffer is disposed before returning.
		/// </summary>
		public bool IsAvailable(string driveLetter)
		{
			using (var volume = new VirtualVolumeBuffer(driveLetter))
			{
				return TryReadNtfsBootSector(volume, out _);
			}
		}

		/// <summary>
		/// Runs the read, convert and filter stages and returns the full names of the surviving
		/// entries; entries that only received a SkipCode are still among them, because filtering
		/// marks them rather than dropping them.
		/// </summary>
		public IReadOnlyList<string> EnumerateDown(string path, CollectingParameters collectingParameters,
			CancellationToken ct, IStageProgress progress)
		{
			var recordList = ReadMft(path, ct, progress);
			var container = ConvertToFileSystemEntries(path, recordList, ct, progress);
			var filteredContainer = FilterFileSystemEntries(path, container, collectingParameters, ct, progress);
			return filteredContainer.Select(e => e.FullName).ToList();
		}
		public IReadOnlyList<FileSystemEntry> TraverseUp(IReadOnlyList<string> paths, CancellationToken ct, IStageProgress progress)
		{
			throw new NotImplementedException("NTFS driver can scan only whole volume, not one file system entry.");
		}

		/// <summary>
		/// Same pipeline as EnumerateDown, but returns the entries with their parent, child and
		/// hard-link relations intact.
		/// </summary>
		public IReadOnlyList<FileSystemEntry> TraverseDown(string path, CollectingParameters collectingParameters, CancellationToken ct,
			IStageProgress progress)
		{
			var recordList = ReadMft(path, ct, progress);
			var container = ConvertToFileSystemEntries(path, recordList, ct, progress);
			return FilterFileSystemEntries(path, container, collectingParameters, ct, progress);
		}

		#region Filtering
		/// <summary>
		/// Visits the entries once, in list order, and the first matching rule wins. Detached
		/// entries lose their Parent and are dropped by the final Where; marked entries keep their
		/// place and only gain a SkipCode.
		/// </summary>
		private static IReadOnlyList<FileSystemEntry> FilterFileSystemEntries(string rootPath, IReadOnlyList<FileSystemEntry> entries,
			CollectingParameters cp, CancellationToken ct, IStageProgress progress)
		{
			progress.ReportStage(Properties.Resources.Fs_FilteringFileRecords, false, DriverName);
			for (var i = 0; i < entries.Count; i++)
			{
				ct.ThrowIfCancellationRequested();
				var entry = entries[i];
				ProgressHelper.ReportPercent(progress, i + 1, entries.Count);
				//has NTFS metadata
				if (IsNtfsMetadata(entry.FullName))
                {
					// Metadata entries are detached together with their whole subtree and get no
					// code, since they vanish from the result.
					OrphanEntry(entry, false);
					continue;
				}
				//previously skipped
				if (entry.Attributes.HasFlag(FileAttributes.Directory) && entry.SkipCode != null)
				{
					// A directory that already carries a code stays in the result, but its
					// descendants are detached.
					OrphanEntry(entry, true);
					continue;
				}
				//already filtered
				if (entry.SkipCode != null)
				{ 
					// Files that are already marked, such as UnableToReadSize from conversion,
					// keep their first code and skip the remaining checks.
					continue;
				}
				//is voluntary not gained
				if (entry.Attributes.HasFlag(FileAttributes.Directory) && entry.Attributes.HasFlag(FileAttributes.ReparsePoint))
				{ 
					// Directory reparse points stay in the result with a code, but they are not
					// descended into: their children are detached.
					entry.SkipCode = SkipCode.ReparsePoint;
					OrphanEntry(entry, true);
					continue;
				}

				// The ?. combined with == true treats a missing pattern set as no match, so null
				// filters exclude nothing.
				if (entry.Attributes.HasFlag(FileAttributes.Directory) && cp.ExcludedDirPatterns?.Check(entry.FullName) == true)
				{
					entry.SkipCode = SkipCode.FilterByPath;
					OrphanEntry(entry, true);
					continue;
				}

				// Excluded files are only marked; unlike directories, they have no subtree to
				// detach.
				if (!entry.Attributes.HasFlag(FileAttributes.Directory) && cp.ExcludedFilePatterns?.Check(entry.FullName) == true)
				{
					entry.SkipCode = SkipCode.FilterByPath;
					continue;
				}
				if (!entry.Attributes.HasFlag(FileAttributes.Directory) && cp.ExcludedFileAttributes?.Check(entry.Attributes) == true)
				{
					entry.SkipCode = SkipCode.FilterByAttributes;
					continue;
				}
				// This is the last rule, so no continue is needed after it; the size is cast to
				// long for the check.
				if (!entry.Attributes.HasFlag(FileAttributes.Directory) && cp.ExcludedFileSizes?.Check((long)entry.Size) == true)
				{
					entry.SkipCode = SkipCode.FilterBySize;
				}
			}
			// The root also has no Parent, so it is kept by comparing its name case-insensitively
			// with rootPath. Any other entry without a Parent was detached above and is removed.
			return entries.Where(e=>e.Parent != null || string.Equals(e.FullName, rootPath, StringComparison.OrdinalIgnoreCase)).ToList();
		}

		/// <summary>
		/// Clears Parent on the entry, unless onlyNested is set, and always clears it on every
		/// Child partner, recursively. Hard-link relations are not followed, and the entry's own
		/// Child relations are left in place. The partner list is copied with ToList before the
		/// recursion walks it.
		/// </summary>
		private static void OrphanEntry(FileSystemEntry entry, bool onlyNested)
		{
			if(!onlyNested)
            {
				entry.Parent = null;
			}
			foreach (var nested in entry.Relations
				.Where(r => r.Type == RelationType.Child)
				.Select(r => r.Partner).ToList())
			{
				OrphanEntry(nested, false);
			}
		}
		#endregion

		#region MFT otherworldly converting
		private IReadOnlyList<FileSystemEntry> ConvertToFileSystemEntries(string rootPath, IReadOnlyList<FileRecord?> fileRecords, CancellationToken ct,
			IStageProgress progress)
		{
			// Key is (record number, index into that record's Names), so each hard-link name of a
			// record gets its own entry.
			var entries = new Dictionary<(int recordIndex, int recordNameIndex), FileSystemEntry>();
			progress.ReportStage(Properties.Resources.Fs_NormalizingData, false, DriverName);

			//accumulate FileSystemEntry together
			for (var recordIndex = 0; recordIndex < fileRecords.Count; recordIndex++)
			{
				ct.ThrowIfCancellationRequested();
				ProgressHelper.ReportPercent(progress, recordIndex + 1, fileRecords.Count);
				// Records that are unused, unreadable or nameless produce no entry.
				if (fileRecords[recordIndex] == null || fileRecords[recordIndex].Value.Names == null ||
				    !fileRecords[recordIndex].Value.Names.Any())
				{
					continue;
				}

				//have being already processed by non-base record?
				if (fileRecords[recordIndex].Value.BaseRecordIndex != null)
				{
					// Extension records were already merged into their base records in ReadMft, so
					// they produce no entry of their own.
					continue;
				}

				var nameIndex = 0;
				while (nameIndex < fileRecords[recordIndex].Value.Names.Length)
				{
					// The two lambdas expose the dictionary as a lookup that returns null on a
					// miss and as a store. HandleFileRecord can therefore build and cache
					// ancestors while it recurses.
					var entry = HandleFileRecord(rootPath, fileRecords, recordIndex, nameIndex, ct,
						index => !entries.TryGetValue(index, out var value) ? null : value,
						(index, fsEntry) => entries[index] = fsEntry);
					if (entry != null)
					{
						//append own hard links as FSEs related to any other links
						for (var nextNameIndex = nameIndex - 1; nextNameIndex >= 0; nextNameIndex--)
						{
							// Links this name with every earlier name of the same record, in both
							// directions; for a record with three names, name 2 is linked to names
							// 1 and 0.
							var related = entries[(recordIndex, nextNameIndex)];
							entry.Relations.Add(new FileSystemRelation(related, RelationType.HardLink));
							related.Relations.Add(new FileSystemRelation(entry, RelationType.HardLink));
						}
					}

					nameIndex++;
				}
			}

			// Includes ancestors that were created on demand while resolving their children;
			// records whose parent chain failed were never stored.
			return entries.Values.ToList();
		}

		/// <summary>
		/// Resolves one (record, name) pair to an entry, recursing up the parent chain until it
		/// reaches a cached entry or the root. Unresolvable parents return null, which propagates
		/// down to every descendant. An empty name or a parent that is not a directory throws
		/// instead, which aborts the whole conversion.
		/// </summary>
		private FileSystemEntry HandleFileRecord(string rootPath,
			IReadOnlyList<FileRecord?> records, int recordIndex, int recordNameIndex,
			CancellationToken ct, Func<(int recordIndex, int recordNameIndex), FileSystemEntry> getFsEntry,
			Action<(int recordIndex, int recordNameIndex), FileSystemEntry> addFsEntry, StringBuilder fullNameBuilder = null)
        {
			ct.ThrowIfCancellationRequested();

			if (!records[recordIndex].HasValue)
			{
				throw new ArgumentException($@"Record index {recordIndex} specifies at null record.");
			}

			var fileRecord = records[recordIndex].Value;

			var recordName = fileRecord.Names[recordNameIndex];

			if (string.IsNullOrEmpty(recordName.Name))
			{
				throw new Exception($"File record {recordIndex} has no name for {recordName.ParentIndex} parent.");
			}

			//has FileSystemEntry already been processed?
			var existFsEntry = getFsEntry((recordIndex, recordNameIndex));
			if (existFsEntry != null)
			{
				return existFsEntry;
			}

			// Out-of-range, missing or nameless parents are logged and return null, so this record
			// and its descendants are left out.
			if ((ulong)recordName.ParentIndex >= (ulong)records.Count)
			{
				_logger.Debug($"[NTFS Driver] Parent record {recordName.ParentIndex} is out of MFT. Current record name: \"{recordName.Name}\", index: {recordIndex}.");
				return null;
			}

			if (!records[(int)recordName.ParentIndex].HasValue)
			{
				_logger.Debug($"[NTFS Driver] Parent record {recordName.ParentIndex} must not be null. Current record name: \"{recordName.Name}\", index: {recordIndex}.");
				return null;
			}

			var parentFileRecord = records[(int)recordName.ParentIndex].Value;

			if (!parentFileRecord.Attributes.HasFlag(FileAttributes.Directory))
			{
				throw new Exception($"Parent record {recordName.ParentIndex} must be a directory.");
			}

			if (parentFileRecord.Names == null || !parentFileRecord.Names.Any())
			{
				_logger.Debug(
					$"[NTFS Driver] Parent record {recordName.ParentIndex} has no any file names. Current record name: \"{recordName.Name}\", index: {recordIndex}.");
				return null;
			}

			// One builder is shared by the whole recursion. The innermost call writes the topmost
			// known path first, and each returning level appends one more component, so after the
			// recursive call the builder holds the parent's full name.
			fullNameBuilder = fullNameBuilder ?? new StringBuilder();

			//processing root
			if (recordIndex == recordName.ParentIndex)
			{
				// Seeds the shared builder so that the waiting child levels append their names
				// after rootPath.
				fullNameBuilder.Insert(0, rootPath);
				var rootFsEntry = new FileSystemEntry
				{
					FullName = rootPath,
					Attributes = fileRecord.Attributes,
					Size = fileRecord.Size ?? 0,
					ChangeTime = DateTime.FromFileTimeUtc((long)fileRecord.ChangeTime),
					CreationTime = DateTime.FromFileTimeUtc((long)fileRecord.CreationTime)
				};
				addFsEntry((recordIndex, recordNameIndex), rootFsEntry);
				return rootFsEntry;
			}

			//get parent FileSystemEntry
			var parent = getFsEntry.Invoke((
				(int)recordName.ParentIndex, 0));
			if (parent == null)
			{
				parent = HandleFileRecord(
					rootPath, records,
					(int)recordName.ParentIndex, 0, ct,
					getFsEntry, addFsEntry, fullNameBuilder);
				//parent couldn't be resolved, so neither can this record
				if (parent == null)
				{
					return null;
				}
			}
			else
			{
				// For a cached parent, its stored full name becomes the prefix; no recursion is
				// needed.
				fullNameBuilder.Append(parent.FullName);
			}

			// Adds a separator unless the prefix already ends with one: with root "C:\", the name
			// "Windows" gives "C:\Windows", and then "System32" gives "C:\Windows\System32".
			if (fullNameBuilder.Length > 1 &&
				fullNameBuilder[fullNameBuilder.Length - 1] !=
				Path.DirectorySeparatorChar)
			{
				fullNameBuilder.Append(Path.DirectorySeparatorChar);
			}

			// Times are raw FILETIME values, converted as UTC; a missing size becomes 0.
			var fileSystemEntry = new FileSystemEntry
			{
				FullName = fullNameBuilder.Append(recordName.Name).ToString(),
				Parent = parent,
				Attributes = fileRecord.Attributes,
				Size = fileRecord.Size ?? 0,
				ChangeTime = DateTime.FromFileTimeUtc((long)fileRecord.ChangeTime),
				CreationTime = DateTime.FromFileTimeUtc((long)fileRecord.CreationTime)
			};
			// Files without a readable data size stay in the tree but are marked; directories are
			// never marked this way.
			if (fileRecord.Size == null && !fileRecord.Attributes.HasFlag(FileAttributes.Directory))
			{
				fileSystemEntry.SkipCode = SkipCode.UnableToReadSize;
			}

			// The Child relation lets OrphanEntry reach this entry from its parent later.
			parent.Relations.Add(new FileSystemRelation(fileSystemEntry, RelationType.Child));
			addFsEntry((recordIndex, recordNameIndex), fileSystemEntry);

			return fileSystemEntry;
		}

        #endregion

        #region General Things

        /// <summary>
        /// Checks only the first path component after the volume part. "C:\$Mft" gives "$Mft", and
        /// "C:\$Extend\X" gives "$Extend"; both match. "C:\Users\$Mft" gives "Users" and does not
        /// match.
        /// </summary>
        public static bool IsNtfsMetadata(string fullName)
		{
			if (String.IsNullOrEmpty(fullName))
			{
				return false;
			}

			var firstColon = fullName.IndexOf(Path.VolumeSeparatorChar);
			var firstBackslash = fullName.IndexOf(Path.DirectorySeparatorChar);

			var secondBackslash =
				firstBackslash >= 0 ? fullName.IndexOf(Path.DirectorySeparatorChar, firstBackslash + 1) : -1;

			// A colon at index 0 counts as absent; with no separator at all, there is no component
			// to test.
			if (firstColon <= 0 && firstBackslash < 0)
			{
				return false;
			}

			// The component starts after whichever of the colon and first separator comes later,
			// so "C:\" and "C:" prefixes are both skipped.
			var startIndex = firstBackslash > firstColon ? firstBackslash : firstColon;
			startIndex += 1;

			if (startIndex >= fullName.Length)
			{
				return false;
			}

			// Without a second separator, the rest of the string is the component.
			var reportedName = fullName.Substring(startIndex,
				secondBackslash > 0 ? secondBackslash - startIndex : fullName.Length - startIndex);

			return ReservedNames.Contains(reportedName);
		}
		#endregion

		#region NTFS structs

        /// <summary>
        /// Pack = 1 with sequential layout mirrors the on-disk bytes without padding. The fields
        /// add up to 512 bytes and are read from volume offset 0.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private readonly struct PartitionBootSector
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public readonly byte[] JumpInstruction;

            public readonly ulong OemId; // magic "NTFS    "
            public readonly ushort BytesPerSector;
            public readonly byte SectorsPerCluster;
            public readonly ushort ReservedSectors;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public readonly byte[] AlwaysZero1;
            public readonly ushort NotUsed1;
            public readonly byte MediaDescriptor;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public readonly byte[] AlwaysZero2;
            public readonly ushort SectorsPerTrack;
            public readonly ushort NumberOfHeads;
            public readonly uint HiddenSectors;
            public readonly uint NotUsed2;
            public readonly uint NotUsed3;
            public readonly ulong TotalSectors;
            public readonly ulong MftLcn;
            public readonly ulong MftMirrLcn;
            public readonly byte ClustersPerMftRecord;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public readonly byte[] NotUsed4;
            public readonly uint ClustersPerIndexBuffer;
            public readonly ulong VolumeSerialNumber;
            public readonly uint NtfsChecksum;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 426)]
            public readonly byte[] BootStrapCode;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public readonly byte[] Signature;
        }

        /// <summary>
        /// Header at the start of each MFT record. Flags, BaseFileRecord, AttributeOffset and the
        /// update sequence fields drive TryReadFileRecord.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct FileRecordHeader
        {
            public RecordHeader RecordHeader;
            public ushort SequenceNumber;
            public ushort LinkCount;
            public ushort AttributeOffset;
            public ushort Flags;
            public uint BytesInUse;
            public uint BytesAllocated;
            public FileReference BaseFileRecord;
            public ushort NextAttributeNumber;
            public ushort Padding;
            public uint MFTRecordNumber;
            public ushort UpdateSeqNum;
        }

        /// <summary>
        /// The record number is split into 32 low bits and 16 high bits; the parser rejects
        /// references whose high part is nonzero.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct FileReference
        {
            public uint NumberLowPart;
            public ushort NumberHighPart;
            public ushort SequenceNumber;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct RecordHeader
        {
            public RecordType Type;
            public ushort UsaOffset;
            public ushort UsaCount;
            public ulong Lsn;
        }

        /// <summary>
        /// Only this value is accepted; any other type in a record header makes TryReadFileRecord
        /// return false.
        /// </summary>
        private enum RecordType : uint
		{
			File = 0x454C4946
		}

		/// <summary>
		/// The parser acts on StandardInformation, FileName, Data and Bitmap, and stops at
		/// EndOfAttributes. It skips every other type by its Length.
		/// </summary>
		private enum AttributeType : uint
		{
			AttributeInvalid = 0x00,					/* Not defined by Windows */
			AttributeStandardInformation = 0x10,
			AttributeAttributeList = 0x20,
			AttributeFileName = 0x30,
			AttributeObjectId = 0x40,
			AttributeSecurityDescriptor = 0x50,
			AttributeVolumeName = 0x60,
			AttributeVolumeInformation = 0x70,
			AttributeData = 0x80,
			AttributeIndexRoot = 0x90,
			AttributeIndexAllocation = 0xA0,
			AttributeBitmap = 0xB0,
			AttributeReparsePoint = 0xC0,
			AttributeEAInformation = 0xD0,
			AttributeEA = 0xE0,
			AttributePropertySet = 0xF0,
			AttributeLoggedUtilityStream = 0x100,
			EndOfAttributes = 0xFFFFFFFF             /* Not defined by Windows */
        }

		/// <summary>
		/// Common prefix of every attribute. Length advances to the next attribute, and Nonresident
		/// selects the resident or non-resident layout that follows.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		private class AttributeHeader
		{
			public AttributeType AttributeType;
			public uint Length;
			public byte Nonresident;
			public byte NameLength;
			public ushort NameOffset;
			public ushort Flags;
			public ushort AttributeNumber;
		}

		/// <summary>
		/// ValueOffset is relative to the attribute's start and locates the value inside the
		/// record.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		private class ResidentAttribute
		{
			public AttributeHeader Header;
			public uint ValueLength;
			public ushort ValueOffset;
			public ushort Flags;
		}

		/// <summary>
		/// DataSize gives a file's size; RunArrayOffset, relative to the attribute's start, locates
		/// the run list decoded by GetFragments.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		private class NonResidentAttribute
		{
			public AttributeHeader Header;
			public ulong StartingVcn;
			public ulong LastVcn;
			public ushort RunArrayOffset;
			public byte CompressionUnit;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
			public byte[] AlignmentOrReserved;
			public ulong AllocatedSize;
			public ulong DataSize;
			public ulong InitializedSize;
			public ulong CompressedSize;
		}

		/// <summary>
		/// Only CreationTime, FileChangeTime and FileAttributes are copied into the FileRecord.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		private struct StandardInformationAttribute
		{
			public ulong CreationTime;
			public ulong FileChangeTime;
			public ulong MftChangeTime;
			public ulong LastAccessTime;
			public uint FileAttributes;
			public uint MaximumVersions;
			public uint VersionNumber;
			public uint ClassId;
			public uint OwnerId;
			public uint SecurityId;
			public ulong QuotaCharge;
			public ulong Usn;
		}

		/// <summary>
		/// Name holds only the first character; the rest of the UTF-16 name follows it in the
		/// buffer and is read separately using NameLength.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		private struct FileNameAttribute
		{
			public FileReference ParentDirectory;
			public ulong CreationTime;
			public ulong ChangeTime;
			public ulong LastWriteTime;
			public ulong LastAccessTime;
			public ulong AllocatedSize;
			public ulong DataSize;
			public uint FileAttributes;
			public uint AlignmentOrReserved;
			public byte NameLength;
			public FileNameType NameType;
			public char Name;
		}

		/// <summary>
		/// A Win32 name replaces whatever name was read first; all other types are kept only when
		/// no name exists yet.
		/// </summary>
		private enum FileNameType : byte
		{
			Posix = 0x00,
			Win32 = 0x01,
			Dos = 0x02,
			Win32AndDos = 0x03
		}

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		private struct AttributeListAttribute
		{
			public AttributeType AttributeType;
			public ushort Length;
			public byte NameLength;
			public byte NameOffset;
			public ulong LowestVcn;
			public FileReference FileReferenceNumber;
			public ushort Instance;
		}

        #endregion

		#region MFT otherworldly parsing

		/// <summary>
		/// None is used for ordinary records; All is used for the MFT's own record, so that its
		/// data runs and bitmap are collected.
		/// </summary>
		[Flags]
		private enum OptionalAttributeFlags
		{
			None = 0,
			Data = 0b0010,
			Bitmap = 0b0100,
			All = -1
		}

        /// <summary>
        /// Size of the common attribute prefix, used to bound the attribute loop.
        /// </summary>
        private static readonly uint AttributeHeaderSize = (uint)Marshal.SizeOf<AttributeHeader>();
        /// <summary>
        /// Top-level names treated as NTFS metadata by IsNtfsMetadata, compared case-insensitively.
        /// </summary>
        private static readonly HashSet<string> ReservedNames = new HashSet<string>(new[]
		{
			"$Mft",
			"$MftMirr",
			"$LogFile",
			"$Volume",
			"$AttrDef",
			"$Bitmap",
			"$Boot",
			"$BadClus",
			"$Secure",
			"$UpCase",
			"$Extend"
		},StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Record 0 describes the MFT itself. Its data runs turn later offsets into positions
		/// inside the MFT stream, and its bitmap tells which records are in use. Each used record
		/// is read once, and extension records are merged into their base whichever of the two
		/// comes first.
		/// </summary>
		private FileRecord?[] ReadMft(string volumeLetter, CancellationToken ct, IStageProgress progress)
		{
			using (var volumeBuffer = new VirtualVolumeBuffer(volumeLetter))
			{
				if (!TryReadNtfsBootSector(volumeBuffer, out var bootSector))
				{
					throw new Exception($"NTFS isn't found on \"{volumeLetter}\".");
				}

				// For example, 8 sectors per cluster at 512 bytes give 4096-byte clusters.
				volumeBuffer.VolumeClusterSize = (uint)bootSector.SectorsPerCluster * bootSector.BytesPerSector;
				// A value of 128 or more encodes a power of two: 246 gives 1 << 10 = 1024 bytes.
				// Smaller values count clusters, so 1 with 4096-byte clusters gives 4096 bytes.
				var recordSizeBytes = (uint)(bootSector.ClustersPerMftRecord >= 128
					? 1L << (byte)(256 - bootSector.ClustersPerMftRecord)
					: bootSector.ClustersPerMftRecord * bootSector.SectorsPerCluster * bootSector.BytesPerSector);
				// Byte offset of the MFT's first record; for example, cluster 786432 times 8 times
				// 512 gives 3221225472.
				var lcnOffset = bootSector.MftLcn * bootSector.SectorsPerCluster * bootSector.BytesPerSector;

				FileRecord fileRecord;
				Fragment[] bitmapFragments, dataFragments;
				// The MFT record must be readable and must have a data size, otherwise the record
				// count cannot be derived.
				if (!TryReadFileRecord(volumeBuffer, recordSizeBytes, lcnOffset, OptionalAttributeFlags.All, out fileRecord, out bitmapFragments, out dataFragments) ||
					!fileRecord.Size.HasValue)
				{
					throw new Exception("Unable to read MFT record");
				}

				// Order matters: GetBitmap points the buffer's virtual space at the bitmap runs,
				// and only afterwards are the data runs set, so that record offsets resolve inside
				// the MFT stream.
				var bitmap = GetBitmap(volumeBuffer, bitmapFragments);
				volumeBuffer.VirtualSpaceFragments = dataFragments;

				// For example, a 256 MiB MFT with 1024-byte records holds 262144 records.
				var fileRecordCount = fileRecord.Size.Value / recordSizeBytes;
				//last record may be non-used, check it by bitmap index
				var recordIndexTo = bitmap.Length > (int)fileRecordCount
					? (int)fileRecordCount
					: bitmap.Length;

				progress.ReportStage(Properties.Resources.Fs_ReadingMft, false, DriverName);
				// Indexed by record number; unused or unreadable records stay null.
				var recordList = new FileRecord?[recordIndexTo];
				// Maps a base record number to the extension records that appeared before it.
				var extensionMap = new Dictionary<int, List<int>>();

				for (var recordIndex = 0; recordIndex < recordIndexTo; recordIndex++)
				{
					ct.ThrowIfCancellationRequested();
					ProgressHelper.ReportPercent(progress, recordIndex + 1, recordIndexTo);
					//check record is used
					FileRecord record;
					// Records are read without optional attributes at record size times index
					// within the MFT stream; bits that are not set are skipped.
					if (bitmap[recordIndex] &&
					    TryReadFileRecord(volumeBuffer, recordSizeBytes,
						    recordSizeBytes * (ulong) recordIndex, OptionalAttributeFlags.None, out record, out _, out _))
					{
						recordList[recordIndex] = record;
						//is this extension for base record we already parsed?
						if (record.BaseRecordIndex != null)
						{
							//base record is out of MFT, nothing to merge into
							if ((ulong) record.BaseRecordIndex.Value >= (ulong) recordIndexTo)
							{
								_logger.Debug($"[NTFS Driver] Base record {record.BaseRecordIndex.Value} is out of MFT. Extension record index: {recordIndex}.");
							}
							//if base record is parsed, just copy attribute to it
							else if (recordList[(int) record.BaseRecordIndex.Value] != null)
							{
								MergeExtensionIntoBase(recordList, (int) record.BaseRecordIndex.Value, recordIndex);
							}
							// if base record isn't parsed, we should wait for it
							else
							{
								if (extensionMap.TryGetValue((int) record.BaseRecordIndex.Value, out var list))
								{
									list.Add(recordIndex);
								}
								else
								{
									extensionMap.Add((int) record.BaseRecordIndex.Value,
										new List<int> {recordIndex});
								}
							}
						}
						//is there extension item for starting scan node record?
						else if (extensionMap.TryGetValue(recordIndex, out var extensionList))
						{
							// Drains the extensions that arrived before their base, then removes
							// the key; extensions whose base never turns up stay unmerged.
							foreach (var extensionIndex in extensionList)
							{
								MergeExtensionIntoBase(recordList, recordIndex, extensionIndex);
							}

							extensionMap.Remove(recordIndex);
						}
					}
				}

				return recordList;
			}
		}

		/// <summary>
		/// Keeps everything from the base record except Size, where the larger known value wins: a
		/// base with no size and an extension with 4096 give 4096. Names and attributes from the
		/// extension are not copied.
		/// </summary>
		private static void MergeExtensionIntoBase(IList<FileRecord?> records, int baseIndex,int extensionIndex)
		{
			// Does nothing if either record is missing.
			if (!records[baseIndex].HasValue || !records[extensionIndex].HasValue)
			{
				return;
			}
			var @base = records[baseIndex].Value;
			var ext = records[extensionIndex].Value;
			var newFileRecord = new FileRecord
			{
				Names = @base.Names,
				Attributes = @base.Attributes,
				CreationTime = @base.CreationTime,
				ChangeTime = @base.ChangeTime,
				Data = @base.Data,
				Bitmap = @base.Bitmap,
				Size = ext.Size != null && (@base.Size == null || ext.Size > @base.Size)
					? ext.Size
					: @base.Size
			};
			records[baseIndex] = newFileRecord;
		}

		private static bool TryReadNtfsBootSector(VolumeBuffer volumeBuffer, out PartitionBootSector bootSector)
		{
			// The buffer size is set to 0 only for this read and is restored afterwards.
			volumeBuffer.BufferSize = 0;
			bootSector = volumeBuffer.Read<PartitionBootSector>(0);
			volumeBuffer.BufferSize = VolumeBuffer.DefaultBufferSize;
			// Only the OEM id is compared; no other boot sector field is validated.
			return bootSector.OemId == 0x202020205346544E;
		}

		/// <summary>
		/// Reads every bitmap run into one contiguous array. With run ends at VCN 2 and 5 and
		/// 4096-byte clusters, the buffer holds 20480 bytes, and 8192 and then 12288 bytes are
		/// copied.
		/// </summary>
		private static BitArray GetBitmap(VirtualVolumeBuffer volumeBuffer, Fragment[] bitmapFragments)
		{
			volumeBuffer.BufferSize = 0;
			// Leaves the buffer's virtual space pointing at the bitmap runs; ReadMft replaces this
			// afterwards.
			volumeBuffer.VirtualSpaceFragments = bitmapFragments;
			var buffer = new byte[bitmapFragments[bitmapFragments.Length - 1].NextVcn * volumeBuffer.VolumeClusterSize];
			long index = 0;
			for (var i = 0; i < bitmapFragments.Length; i++)
			{
				var size =
					(uint) ((long) bitmapFragments[i].NextVcn - (i > 0 ? (long) bitmapFragments[i - 1].NextVcn : 0)) *
					volumeBuffer.VolumeClusterSize;
				// Positions at the run's start in virtual space, which is the previous run's end
				// times the cluster size, and loads size bytes into Value.
				volumeBuffer.GetPositionInBuffer(((ulong)(i > 0 ? (long) bitmapFragments[i-1].NextVcn : 0)) * volumeBuffer.VolumeClusterSize, size);
				Array.Copy(volumeBuffer.Value, 0, buffer, index, size);
				index += size;
			}
			volumeBuffer.BufferSize = VolumeBuffer.DefaultBufferSize;
			// BitArray takes the low bit of each byte first, so bit i is the in-use flag of record
			// i.
			return new BitArray(buffer);
		}

		/// <summary>
		/// Parses one record into a FileRecord. It returns false for a foreign type, a failed
		/// fix-up, an unused record, a 48-bit base reference, or a non-resident name or standard
		/// information attribute. Fragments are filled only when the matching optional flag is
		/// given.
		/// </summary>
		private bool TryReadFileRecord(VolumeBuffer volumeBuffer, uint bytesPerRecord, 
			ulong offset, OptionalAttributeFlags optionalAttributes,
			out FileRecord fileRecord, out Fragment[] bitmapFragments, out Fragment[] dataFragments)
		{
			fileRecord = new FileRecord();
			bitmapFragments = new Fragment[0];
			dataFragments = new Fragment[0];
			var header = volumeBuffer.Read<FileRecordHeader>(offset);
			if (header.RecordHeader.Type != RecordType.File)
			{
				return false;
			}
			// The fix-up has to run before any attribute is read, because it restores the real
			// last two bytes of each sector in the buffer.
			if (!TryFixUpBuffer(volumeBuffer, bytesPerRecord, ref offset, ref header))
			{
				return false;
			}

			//check not used record
			if ((header.Flags & 0x0001) != 0x0001)
			{
				return false;
			}
			//check directory record
			if ((header.Flags & 0x0002) == 0x0002)
			{
				fileRecord.Attributes |= FileAttributes.Directory;
			}
			//check extension record
			if ((((ulong)header.BaseFileRecord.NumberHighPart << 32) + header.BaseFileRecord.NumberLowPart) != 0)
			{
				// Base references above 32 bits are logged and rejected rather than truncated.
				if (header.BaseFileRecord.NumberHighPart > 0)
				{
					_logger.Debug($"[NTFS Driver] File extension record with 48 bits base file reference is not supported. Record header offset: {offset}");
					return false;
				}
				fileRecord.BaseRecordIndex = header.BaseFileRecord.NumberLowPart;
			}
			
			//rest bytes for parse
			var bytesRest = offset + bytesPerRecord - header.AttributeOffset -
			                AttributeHeaderSize;
			var offsetAttribute = offset + header.AttributeOffset;
			// The loop ends at EndOfAttributes, at a zero length, or once the offset passes the
			// bound.
			while (offsetAttribute <= bytesRest)
			{
				var attributeHeader = volumeBuffer.Read<AttributeHeader>(offsetAttribute);

				if (attributeHeader.AttributeType == AttributeType.EndOfAttributes)
				{
					break;
				}
				switch (attributeHeader.AttributeType)
				{
					//read direction attribute from standard information only from base record
					//https://github.com/libyal/libfsntfs/blob/main/documentation/New%20Technologies%20File%20System%20(NTFS).asciidoc#file_attribute_flags
					case AttributeType.AttributeStandardInformation:
						// A value that is still 0, or only the Directory flag from the header,
						// means no standard information has been read yet, so only the first one
						// counts; OR keeps the Directory flag.
						if ((int)fileRecord.Attributes == 0 || fileRecord.Attributes == FileAttributes.Directory)
						{
							// if read directory attribute from non-resident attribute
							if(attributeHeader.Nonresident != 0)
							{
								_logger.Debug($"[NTFS Driver] Collecting {nameof(StandardInformationAttribute)} as non-resident attribute is not supported. Attribute offset: {offsetAttribute}.");
								return false;
							}

							// The size check runs only when the attribute is longer than 24 + 48
							// bytes; a shorter attribute is read without it.
							var si = ReadResidentAttribute<StandardInformationAttribute>(volumeBuffer, 
								ref offsetAttribute,
								attributeHeader.Length > 24 + 48 ,out _, out _);
							fileRecord.Attributes |= (FileAttributes) si.FileAttributes;
							fileRecord.CreationTime = si.CreationTime;
							fileRecord.ChangeTime = si.FileChangeTime;
						}
						break;
					//read attributes from file names attribute
					//https://github.com/libyal/libfsntfs/blob/main/documentation/New%20Technologies%20File%20System%20(NTFS).asciidoc#file_attribute_flags_1
					case AttributeType.AttributeFileName:
					{
						// if read directory attribute from non-resident attribute
						if(attributeHeader.Nonresident != 0)
						{
							_logger.Debug($"[NTFS Driver] Collecting {nameof(FileNameAttribute)} as non-resident attribute is not supported. Attribute offset: {offsetAttribute}.");
							return false;
						}

						var fn = ReadResidentAttribute<FileNameAttribute>(volumeBuffer, 
							ref offsetAttribute,
							true,out var sizeOfType, out var valueOffset);
						//no name yet or win32?
						if ((!(fileRecord.Names?.Any() ?? false)) 
						    || fn.NameType == FileNameType.Win32)
						{
							if (fn.ParentDirectory.NumberHighPart > 0)
							{
								_logger.Debug($"[NTFS Driver] {nameof(FileNameAttribute)} with 48 bits file reference is not supported. Attribute offset: {offsetAttribute}.");
								return false;
							}
							// sizeOfType - 1 is where the Name field starts in the value.
							// NameLength counts UTF-16 characters, so the byte count is doubled.
							var dataIndex = volumeBuffer.GetPositionInBuffer(offsetAttribute + valueOffset + (ulong)sizeOfType - 1, 0);
							var fileName = new FileName(
								Encoding.Unicode.GetString(volumeBuffer.Value, (int) dataIndex, fn.NameLength * 2),
								fn.ParentDirectory.NumberLowPart);

							// Names from this method hold at most one element, which a later Win32
							// name overwrites in place.
							if (fileRecord.Names?.Any() ?? false)
							{
								fileRecord.Names[0] = fileName;
							}
							else
							{
								fileRecord.Names = new[] {fileName};
							}
						}
						break;
					}
					case AttributeType.AttributeData:
						// Only the first data attribute sets the size.
						if (fileRecord.Size == null)
						{
							fileRecord.Size = GetSize(volumeBuffer, ref attributeHeader, ref offsetAttribute);
						}
						if ((optionalAttributes & OptionalAttributeFlags.Data) == OptionalAttributeFlags.Data)
						{
							fileRecord.Data = ReadAnyAttribute(volumeBuffer, ref offsetAttribute, ref attributeHeader,
								out dataFragments);
						}
						break;
					case AttributeType.AttributeBitmap:
						if ((optionalAttributes & OptionalAttributeFlags.Bitmap) == OptionalAttributeFlags.Bitmap)
						{
							fileRecord.Bitmap = ReadAnyAttribute(volumeBuffer, ref offsetAttribute,
								ref attributeHeader, out bitmapFragments);
						}
						break;
				}

				// A zero length would repeat the same attribute forever, so it ends the loop.
				if (attributeHeader.Length <= 0)
				{
					break;
				}

				offsetAttribute += attributeHeader.Length;
			}

			return true;
		}

		/// <summary>
		/// Applies the update sequence array. The last two bytes of each sector must equal the
		/// first array entry, and they are then replaced by the saved entry for that sector. For a
		/// 1024-byte record with 512-byte sectors and UsaCount 3, bytes 510–511 and 1022–1023 are
		/// restored from entries 1 and 2.
		/// </summary>
		private bool TryFixUpBuffer(VolumeBuffer volumeBuffer, uint bytesPerRecord, ref ulong offset, ref FileRecordHeader record)
		{
			var positionBufferIndex = volumeBuffer.GetPositionInBuffer(offset, 0);
			var usaOffsetIndex = (int)(positionBufferIndex + record.RecordHeader.UsaOffset);
			// A count of 0 or 1 means there are no sectors to fix.
			if (record.RecordHeader.UsaCount <= 1)
			{
				return true;
			}
			for (var k = 1; k < record.RecordHeader.UsaCount; k++)
			{
				// The index of the last two bytes of sector k, relative to the record's position
				// in the buffer.
				var fixableSectorIndex = (int)(positionBufferIndex + volumeBuffer.VolumeSectorSize * k - 2);
				//beyond the the bounds of the file
				if (fixableSectorIndex - positionBufferIndex >= bytesPerRecord)
				{
					_logger.Debug($"[NTFS Driver] Fixable sector \"{k}\" is out of file record. MFT may be corrupt. MFT number: {record.MFTRecordNumber}. Volume offset bytes: {offset}.");
					return false;
				}
				if (record.RecordHeader.UsaOffset + k * 2 + 1 >= bytesPerRecord)
				{
					_logger.Debug($"[NTFS Driver] Update sequence entry \"{k}\" is out of file record. MFT may be corrupt. MFT number: {record.MFTRecordNumber}. Volume offset bytes: {offset}.");
					return false;
				}
				// A mismatch means a torn or damaged sector, and the record is rejected.
				if (volumeBuffer.Value[fixableSectorIndex] != volumeBuffer.Value[usaOffsetIndex] || 
				    volumeBuffer.Value[fixableSectorIndex + 1] != volumeBuffer.Value[usaOffsetIndex + 1])
				{
					_logger.Debug($"[NTFS Driver] Last two bytes of fixable sector \"{k}\" don't equal USN. MFT may be corrupt. MFT number: {record.MFTRecordNumber}. Volume offset bytes: {offset}.");
					return false;
				}
				// The bytes are modified directly in the shared buffer, so later reads of this
				// record see the corrected values.
				volumeBuffer.Value[fixableSectorIndex] = volumeBuffer.Value[usaOffsetIndex + k * 2];
				volumeBuffer.Value[fixableSectorIndex + 1] = volumeBuffer.Value[usaOffsetIndex + k * 2 + 1];
			}

			return true;
		}

		/// <summary>
		/// Reads the resident header at offset and then T at offset + ValueOffset. When checkSize
		/// is set, it throws if T is larger than the stored value.
		/// </summary>
		private static T ReadResidentAttribute<T>(VolumeBuffer volumeBuffer, ref ulong offset, bool checkSize, out int sizeOfType,
			out ushort valueOffset)
		{
			var attribute = volumeBuffer.Read<ResidentAttribute>(offset);
			sizeOfType = Marshal.SizeOf<T>();
			valueOffset = attribute.ValueOffset;
			if (checkSize && sizeOfType > attribute.ValueLength)
			{
				throw new Exception($"{typeof(T).Name} exceeds resident attribute size.");
			}
			return volumeBuffer.Read<T>(offset + attribute.ValueOffset);
		}

		/// <summary>
		/// Copies the raw value bytes of a resident attribute.
		/// </summary>
		private static byte[] ReadResidentAttribute(VolumeBuffer volumeBuffer, ref ulong offset)
		{
			var attribute = volumeBuffer.Read<ResidentAttribute>(offset);
			var result = new byte[attribute.ValueLength];
			Array.Copy(volumeBuffer.Value, volumeBuffer.GetPositionInBuffer(offset + attribute.ValueOffset, 0), result, 0, attribute.ValueLength);
			return result;
		}

		/// <summary>
		/// Returns the bytes of a resident attribute with no fragments, or the runs of a
		/// non-resident attribute with an empty byte array, never both.
		/// </summary>
		private static byte[] ReadAnyAttribute(VolumeBuffer volumeBuffer, ref ulong offset, ref AttributeHeader attributeHeader, out Fragment[] fragments)
		{
			//resident?
			if (attributeHeader.Nonresident == 0)
			{
				fragments = new Fragment[0];
				var value = ReadResidentAttribute(volumeBuffer, ref offset);
				return value;
			}
			fragments = GetFragments(volumeBuffer, ref attributeHeader, ref offset).ToArray();
			return new byte[0];
		}

		/// <summary>
		/// The logical size is DataSize for a non-resident attribute and the value length for a
		/// resident one.
		/// </summary>
		private static ulong GetSize(VolumeBuffer volumeBuffer, ref AttributeHeader attributeHeader, ref ulong offset)
		{
			var result = attributeHeader.Nonresident != 0
				? volumeBuffer.Read<NonResidentAttribute>(offset).DataSize
				: volumeBuffer.Read<ResidentAttribute>(offset).ValueLength;
			return result;
		}

		/// <summary>
		/// Decodes the run list into fragments that hold an absolute LCN and the VCN where the run
		/// ends. The header byte 0x21 means a 1-byte length and a 2-byte offset; a length of 24 and
		/// an offset of 1000 give the fragment (1000, 24). A next run with offset -200 and length
		/// 10 gives (800, 34).
		/// </summary>
		private static List<Fragment> GetFragments(VolumeBuffer volumeBuffer, ref AttributeHeader attributeHeader, ref ulong offset)
		{
			var attribute = volumeBuffer.Read<NonResidentAttribute>(offset);

			var vcnFragments = new List<Fragment>(50);
			long lcn = 0;
			long nextVcn = 0;

			var runIndexOffset = (uint)volumeBuffer.GetPositionInBuffer(offset + attribute.RunArrayOffset, 0);
			var runArrayLength = attributeHeader.Length > attribute.RunArrayOffset
				? attributeHeader.Length - attribute.RunArrayOffset
				: 0u;
			// Decoding is bounded by both the attribute's length and the buffer's length.
			var maxIndexOffset = (uint)Math.Min((long)runIndexOffset + runArrayLength, volumeBuffer.Value.Length);
			while (runIndexOffset < maxIndexOffset)
			{
				var saveClusterLength = volumeBuffer.Value[runIndexOffset];
				//Upper 4 bits: Offset field size
				var offsetFieldSize = (byte) (saveClusterLength >> 4);

				//Lower 4 bits: Length field size
				var lengthFieldSize = (byte) (saveClusterLength & 0xF);

				//Zero byte is end of the run array.
				if (lengthFieldSize == 0)
				{
					break;
				}

				//field sizes above 8 bytes or a run beyond the run array are invalid
				if (lengthFieldSize > 8 || offsetFieldSize > 8 ||
				    (long)runIndexOffset + 1 + lengthFieldSize + offsetFieldSize > maxIndexOffset)
				{
					break;
				}

				//The actual number of VCN clusters over which the data is sparsely allocated
				//The actual on-disk length can only be determined by rendering the run   
				var clusterLength = ToInt64(volumeBuffer.Value, runIndexOffset + 1, lengthFieldSize, false);

				//The offset (in clusters) of this run from the start of the file, or from the start of the VCN that this MFT record starts holds
				var clusterOffset =
					ToInt64(volumeBuffer.Value, runIndexOffset + (uint) (lengthFieldSize + 1), offsetFieldSize, true);

				// Run offsets are signed and relative to the previous run's LCN, and lengths
				// accumulate into the end VCN.
				lcn += clusterOffset;
				nextVcn += clusterLength;

				vcnFragments.Add(new Fragment((ulong)lcn, (ulong)nextVcn));

				runIndexOffset += 1u + lengthFieldSize + offsetFieldSize;
			}
			return vcnFragments;
		}

		/// <summary>
		/// Assembles up to 8 little-endian bytes into a long, padding with 0xFF when signed and the
		/// top given byte is 0x80 or more, and with 0x00 otherwise. The signed bytes F0 FF give
		/// -16; the unsigned byte F0 gives 240.
		/// </summary>
		private static long ToInt64(byte[] value, uint startIndex, byte length, bool signed)
		{
			var isNegative = value[startIndex + length - 1] >= 0x80;

			byte Value(byte relatedIndex) =>
				(byte) (relatedIndex < length
					? value[startIndex + relatedIndex]
					: isNegative & signed ? 0xFF : 0x00);
			var high = Value(0) | Value(1) << 8 | Value(2) << 16 | Value(3) << 24;
			var low = Value(4) | Value(5) << 8 | Value(6) << 16 | Value(7) << 24;
			return ((uint)high) | ((long)low << 32);
		}
        #endregion
    }
}
