/*
 * Compares and converts SecureString values by copying their characters out of BSTR buffers from
 * Marshal. Each BSTR is released with ZeroFreeBSTR, which wipes it before freeing. IsEqual also
 * clears its managed char arrays in its finally block. FromPlainString builds a read-only
 * SecureString from ordinary text.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;

namespace Zalrevel.Extensions
{
  public static class SecureStringExtensions
  {
    public static bool IsEqual(this SecureString left, SecureString right)
    {
      var leftLength = left.Length;
      // Strings of different lengths are rejected before any characters are copied out of the
      // secure strings.
      if (right.Length != leftLength)
        return false;

      var leftUnmanagedString = IntPtr.Zero;
      var rightUnmanagedString = IntPtr.Zero;

      // Both arrays use leftLength, which the check above has shown equals right.Length. Each Copy
      // therefore reads exactly that many UTF-16 characters.
      var leftString = new char[leftLength];
      var rightString = new char[leftLength];

      try
      {
        leftUnmanagedString = Marshal.SecureStringToBSTR(left);
        rightUnmanagedString = Marshal.SecureStringToBSTR(right);
        Marshal.Copy(leftUnmanagedString, leftString, 0, leftLength);
        Marshal.Copy(rightUnmanagedString, rightString, 0, leftLength);

        return rightString.SequenceEqual(leftString);
      }
      finally
      {
        if (leftUnmanagedString != IntPtr.Zero)
          Marshal.ZeroFreeBSTR(leftUnmanagedString);

        if (rightUnmanagedString != IntPtr.Zero)
          Marshal.ZeroFreeBSTR(rightUnmanagedString);

        // The managed copies are cleared whether the comparison returned or threw, so no plain
        // characters stay in these arrays.
        System.Array.Clear(leftString, 0, leftString.Length);
        System.Array.Clear(rightString, 0, rightString.Length);
      }
    }

    /// <summary>
    /// The returned string is an ordinary managed string holding the plain text. Only the unmanaged
    /// BSTR is wiped.
    /// </summary>
    public static string ToPlainString(this SecureString secureString)
    {
      var unmanagedString = IntPtr.Zero;
      try
      {
        unmanagedString = Marshal.SecureStringToBSTR(secureString);
        return Marshal.PtrToStringBSTR(unmanagedString);
      }
      finally
      {
        Marshal.ZeroFreeBSTR(unmanagedString);
      }
    }

    public static SecureString FromPlainString(this string plainString)
    {
      var secureString = new SecureString();

      foreach (var currentChar in plainString)
      {
        secureString.AppendChar(currentChar);
      }

      // MakeReadOnly means later AppendChar or other changes to the result throw.
      secureString.MakeReadOnly();
      return secureString;
    }

    public static byte[] ToByteArray(this SecureString input)
    {
      var unmanagedString = IntPtr.Zero;
      // Each BSTR character is a two-byte UTF-16 unit, so "abc" gives 6 bytes. The BSTR's length
      // prefix and terminator are not copied.
      var length = input.Length * 2;
      var array = new byte[length];
      try
      {
        unmanagedString = Marshal.SecureStringToBSTR(input);
        Marshal.Copy(unmanagedString, array, 0, length);                
      }
      finally
      {
        Marshal.ZeroFreeBSTR(unmanagedString);
      }

      // The returned array still holds the characters' bytes, and clearing it is left to the
      // caller.
      return array;
    }
  }
}
