/*
 * Shows one disk's name, file system and space figures. Assigning Disk copies its name and file
 * system, computes free, total and used space strings plus a rounded used percentage, and
 * subscribes to the disk's Refreshed event. Each refresh recomputes only the space figures, and
 * replacing the disk first unsubscribes from the old one, so only the current disk updates the
 * control. The computed values are read-only dependency properties the template binds to.
 */
namespace Dorrimex.Controls
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using Dorrimex.Core;
	using Dorrimex.Framework;

	public class DiskControl : Control
	{
		#region Properties

		#region Dependency Properties

		/// <summary>
		/// Every displayed value is derived from this property, through OnDiskChanged.
		/// </summary>
		public static readonly DependencyProperty DiskProperty =
			DependencyProperty.Register("Disk", typeof(DiskElement), typeof(DiskControl), new PropertyMetadata(OnDiskChanged));

		public static readonly DependencyProperty ShowFileSystemProperty =
			DependencyProperty.Register("ShowFileSystem", typeof(bool), typeof(DiskControl), new PropertyMetadata(false));

		/// <summary>
		/// The read-only properties below are written only through their keys, by the private
		/// setters, so bindings can read them but not assign them.
		/// </summary>
		public static readonly DependencyPropertyKey FreeSpaceStringPropertyKey =
			DependencyProperty.RegisterReadOnly("FreeSpaceString", typeof(string), typeof(DiskControl),
				new PropertyMetadata(null));

		public static readonly DependencyProperty FreeSpaceStringProperty = FreeSpaceStringPropertyKey.DependencyProperty;

		public static readonly DependencyPropertyKey TotalSpaceStringPropertyKey =
			DependencyProperty.RegisterReadOnly("TotalSpaceString", typeof(string), typeof(DiskControl),
				new PropertyMetadata(null));

		public static readonly DependencyProperty TotalSpaceStringProperty = TotalSpaceStringPropertyKey.DependencyProperty;

		public static readonly DependencyPropertyKey UsedSpaceStringPropertyKey =
			DependencyProperty.RegisterReadOnly("UsedSpaceString", typeof(string), typeof(DiskControl),
				new PropertyMetadata(null));

		public static readonly DependencyProperty UsedSpaceStringProperty = UsedSpaceStringPropertyKey.DependencyProperty;

		public static readonly DependencyPropertyKey UsedSpacePercentPropertyKey =
			DependencyProperty.RegisterReadOnly("UsedSpacePercent", typeof(int), typeof(DiskControl),
				new PropertyMetadata());

		public static readonly DependencyProperty UsedSpacePercentProperty = UsedSpacePercentPropertyKey.DependencyProperty;

		public static readonly DependencyPropertyKey FileSystemPropertyKey =
			DependencyProperty.RegisterReadOnly("FileSystem", typeof(string), typeof(DiskControl), new PropertyMetadata());

		public static readonly DependencyProperty FileSystemProperty = FileSystemPropertyKey.DependencyProperty;

		public static readonly DependencyPropertyKey DiskNamePropertyKey =
			DependencyProperty.RegisterReadOnly("DiskName", typeof(string), typeof(DiskControl), new PropertyMetadata());

		public static readonly DependencyProperty DiskNameProperty = DiskNamePropertyKey.DependencyProperty;

		#endregion Dependency Properties

		#region Instance Properties

		/// <summary>
		/// The accessor is internal, but the property is registered publicly, so bindings and
		/// styles can still set it.
		/// </summary>
		internal DiskElement Disk
		{
			get => (DiskElement)GetValue(DiskProperty);
			set => SetValue(DiskProperty, value);
		}

		public bool ShowFileSystem
		{
			get => (bool)GetValue(ShowFileSystemProperty);
			set => SetValue(ShowFileSystemProperty, value);
		}

		public string FreeSpaceString
		{
			get => (string)GetValue(FreeSpaceStringProperty);
			private set => SetValue(FreeSpaceStringPropertyKey, value);
		}

		public string TotalSpaceString
		{
			get => (string)GetValue(TotalSpaceStringProperty);
			private set => SetValue(TotalSpaceStringPropertyKey, value);
		}

		public string UsedSpaceString
		{
			get => (string)GetValue(UsedSpaceStringProperty);
			private set => SetValue(UsedSpaceStringPropertyKey, value);
		}

		public int UsedSpacePercent
		{
			get => (int)GetValue(UsedSpacePercentProperty);
			private set => SetValue(UsedSpacePercentPropertyKey, value);
		}

		public string FileSystem
		{
			get => (string)GetValue(FileSystemProperty);
			private set => SetValue(FileSystemPropertyKey, value);
		}

		public string DiskName
		{
			get => (string)GetValue(DiskNameProperty);
			private set => SetValue(DiskNamePropertyKey, value);
		}

		#endregion Instance Properties

		#endregion Properties

		private static void OnDiskChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// The previous disk's refreshes no longer reach this control.
			if (d is DiskControl control && e.OldValue is DiskElement oldDisk) oldDisk.Refreshed -= control.OnDiskRefreshed;
			// When Disk is set to null the method stops after unsubscribing, so the last disk's
			// figures stay shown.
			if (!((d is DiskControl dc) && e.NewValue is DiskElement disk)) return;

			// Name and file system are read only here; a later Refreshed event does not update
			// them.
			dc.DiskName = disk.Name;
			dc.FileSystem = disk.FileSystem;

			// Filling the indicators before subscribing means the control shows figures at once
			// instead of waiting for the first refresh.
			UpdateIndicators(dc, disk);

			disk.Refreshed += dc.OnDiskRefreshed;
		}

		/// <summary>
		/// The sender is cast to DiskElement, so the event must be raised with the disk itself as
		/// sender.
		/// </summary>
		private void OnDiskRefreshed(object sender, EventArgs args) => UpdateIndicators(this, (DiskElement)sender);

		private static void UpdateIndicators(DiskControl dc, DiskElement de)
		{
			dc.FreeSpaceString = de.FreeSpace.ToFileSize(2);
			dc.TotalSpaceString = de.TotalSpace.ToFileSize(2);
			// Used space is the difference of the two totals, e.g. total 500 and free 125 gives
			// 375.
			dc.UsedSpaceString = (de.TotalSpace - de.FreeSpace).ToFileSize(2);

			// Converting to double before dividing keeps the fraction, so 375 of 500 gives 75. A
			// TotalSpace of zero counts as nothing used.
			var percent = de.TotalSpace == 0 ? 0 : (double)(de.TotalSpace - de.FreeSpace) / de.TotalSpace * 100;
			// Math.Round rounds halves to the even neighbour by default, so 62.5 becomes 62 and
			// 63.5 becomes 64.
			dc.UsedSpacePercent = (int)Math.Round(percent);
		}

		#region Constructors

		static DiskControl()
		{
			// Makes the theme look up the style keyed by DiskControl rather than Control's.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(DiskControl), new FrameworkPropertyMetadata(typeof(DiskControl)));
		}

		#endregion
	}
}
