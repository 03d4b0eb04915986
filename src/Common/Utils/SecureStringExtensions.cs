/*
 * Converts passwords between SecureString, UTF-8 byte arrays, char arrays and plain strings, and
 * compares two SecureStrings by value. Each method that reads a SecureString copies it into
 * unmanaged memory through Marshal, reads it there, then zeroes and frees that memory in a finally
 * block, so the buffer is cleared even if reading throws. ConvertByteArrayToSecureString decodes
 * UTF-8 and passes the text to ConvertToSecureString, which returns a read-only instance.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace Common.Utils
{

  internal static class SecureStringExtensions
  {
    /// <summary>
    /// Shared by ConvertToByteArray and ConvertByteArrayToSecureString, so bytes produced by one
    /// decode correctly in the other.
    /// </summary>
    public static readonly Encoding ENCODING = Encoding.UTF8;

    public static byte[] ConvertToByteArray(this SecureString password)
    {
      if (password == null)
      {
        throw new SecureStringConversionException("Cannot convert a null password");
      }
      // Starts at IntPtr.Zero so the variable is definitely assigned when the finally block frees
      // it.
      IntPtr passwordPtr = IntPtr.Zero;
      string plainPassword;
      try
      {
        passwordPtr = Marshal.SecureStringToGlobalAllocUnicode(password);
        plainPassword = Marshal.PtrToStringUni(passwordPtr);
      }
      finally
      {
        Marshal.ZeroFreeGlobalAllocUnicode(passwordPtr);
      }
      // Re-encodes as UTF-8, so non-ASCII characters take more than one byte each and the length
      // differs from password.Length.
      return (plainPassword != null) ? ENCODING.GetBytes(plainPassword) : null;
    }

    public static SecureString ConvertByteArrayToSecureString(this byte[] arrayToConvert)
    {
      if (arrayToConvert.Length == 0)
      {
        throw new ArgumentException("Password is empty");
      }
      IntPtr passwordPtr = Marshal.StringToBSTR(ENCODING.GetString(arrayToConvert));

      try
      {
        return Marshal.PtrToStringBSTR(passwordPtr).ConvertToSecureString();
      }
      finally
      {
        Marshal.ZeroFreeBSTR(passwordPtr);
        GC.Collect();
      }
    }

    public static char[] ConvertToCharArray(this SecureString password)
    {
      // Sized by password.Length, the count of UTF-16 chars, so Marshal.Copy copies exactly the
      // characters and leaves out the null terminator.
      char[] array = new char[password.Length];
      var ptrToStr = IntPtr.Zero;
      try
      {
        ptrToStr = Marshal.SecureStringToCoTaskMemUnicode(password);
        Marshal.Copy(ptrToStr, array, 0, password.Length);
      }
      finally
      {
        // Skips the free when SecureStringToCoTaskMemUnicode threw before a pointer was assigned.
        if (ptrToStr != IntPtr.Zero)
        {
          Marshal.ZeroFreeCoTaskMemUnicode(ptrToStr);
        }
      }
      return array;
    }

    public static string ConvertToString(this SecureString password)
    {
      if (password == null)
      {
        throw new ArgumentNullException("Password is empty");
      }
      IntPtr passwordPtr = Marshal.SecureStringToBSTR(password);

      try
      {
        return Marshal.PtrToStringBSTR(passwordPtr);
      }
      finally
      {
        Marshal.ZeroFreeBSTR(passwordPtr);
      }
    }

    public static SecureString ConvertToSecureString(this string password)
    {
      SecureString secureString = new SecureString();
      foreach (char c in password)
      {
        secureString.AppendChar(c);
      }
      // Once read-only, any further AppendChar or other change on the returned instance throws
      // InvalidOperationException.
      secureString.MakeReadOnly();
      return secureString;
    }
    public static bool ValueEquals(this SecureString password, SecureString value)
    {
      IntPtr passwordPtr = IntPtr.Zero;
      IntPtr valuePtr = IntPtr.Zero;

      try
      {
        passwordPtr = Marshal.SecureStringToBSTR(password);
        valuePtr = Marshal.SecureStringToBSTR(value);
        // A BSTR keeps its length in bytes, without the terminator, in the four bytes before the
        // pointer; for "abc" this reads 6.
        int passwordLength = Marshal.ReadInt32(passwordPtr, -4);
        int valueLength = Marshal.ReadInt32(valuePtr, -4);
        if (passwordLength != valueLength)
        {
          return false;
        }
        // Walks every byte of the equal-length buffers and returns false at the first difference.
        for (int i = 0; i < passwordLength; i++)
        {
          byte passwordByte = Marshal.ReadByte(passwordPtr, i);
          byte valueByte = Marshal.ReadByte(valuePtr, i);
          if (passwordByte != valueByte)
          {
            return false;
          }
        }
      }
      finally
      {
        // Either pointer can still be zero if one of the conversions threw.
        if (passwordPtr != IntPtr.Zero)
        {
          Marshal.ZeroFreeBSTR(passwordPtr);
        }
        if (valuePtr != IntPtr.Zero)
        {
          Marshal.ZeroFreeBSTR(valuePtr);
        }
      }
      return true;
    }
  }

  public class SecureStringConversionException : Exception
  {
    public SecureStringConversionException()
    {
    }

    public SecureStringConversionException(string message) : base(message)
    {
    }

    public SecureStringConversionException(string message, Exception innerException) : base(message, innerException)
    {
    }

  }
}
