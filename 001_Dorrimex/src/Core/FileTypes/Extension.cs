/*
 * Represents one file extension held by a category, with an on/off flag whose change notifications
 * the owning category listens to; equality and hashing ignore case, so '.JPG' and '.jpg' count as
 * one entry.
 */
using System;
using Caliburn.Micro;

namespace Dorrimex.Core.FileTypes
{
	internal sealed class Extension : PropertyChangedBase, IEquatable<Extension>
	{
		private bool _isEnabled = true;

		public Extension(string value, FileTypeCategory category)
		{
			Value = value;
			Category = category;
		}

		public FileTypeCategory Category { get; }

		public string Value { get; }

		#region Properties

		public bool IsEnabled
		{
			get { return _isEnabled; }
			set
			{
				// Skipping unchanged values stops the owning category from raising StateChanged on
				// no-op sets.
				if (value == _isEnabled) return;
				_isEnabled = value;
				NotifyOfPropertyChange("IsEnabled");
			}
		}

		#endregion

		#region Overrides

		public bool Equals(Extension other)
		{
			if (other == null)
				return false;

			if (this == other)
				return true;

			// Category and IsEnabled are ignored, so equal text from two categories compares
			// equal.
			return string.Equals(Value, other.Value, StringComparison.OrdinalIgnoreCase);
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			if (this == obj)
				return true;

			return obj is Extension && Equals((Extension)obj);
		}

		public override int GetHashCode()
		{
			if (Value == null)
				return 0;

			return StringComparer.OrdinalIgnoreCase.GetHashCode(Value);
		}

		public override string ToString()
		{
			return Value;
		}
		#endregion
	}
}
