/*
 * Pins the behaviour of the Common.Utils SecureString extensions. A string becomes a read-only
 * SecureString, reads back as chars or a string, and becomes UTF-8 bytes. Those bytes must turn
 * back into an equal SecureString. Null input makes ConvertToString throw ArgumentNullException
 * and ConvertToByteArray throw SecureStringConversionException. An empty array is rejected with
 * the message "Password is empty".
 */
using System;
using System.Security;
using Common.Utils;
using Xunit;

namespace Manageability.Tests
{

  public class SecureStringExtensionsTests
  {
    [Fact]
    public void ConvertToSecureStringKeepsCharactersAndIsReadOnly()
    {
      SecureString secure = "abc".ConvertToSecureString();
      Assert.True(secure.IsReadOnly());
      Assert.Equal("abc", secure.ConvertToString());
    }

    [Fact]
    public void ConvertToStringRejectsNull()
    {
      Assert.Throws<ArgumentNullException>(() => ((SecureString)null).ConvertToString());
    }

    [Fact]
    public void ConvertToCharArrayReadsCharacters()
    {
      // 'ä' counts as one char, so three characters give an array of three.
      Assert.Equal(new[] { 'p', 'ä', 's' }, "päs".ConvertToSecureString().ConvertToCharArray());
    }

    [Fact]
    public void ConvertToByteArrayGivesUtf8()
    {
      SecureString secure = "é".ConvertToSecureString();
      byte[] bytes = secure.ConvertToByteArray();
      Assert.Equal(new byte[] { 0xC3, 0xA9 }, bytes);
      // "é" is 1 UTF-16 char but 2 UTF-8 bytes, so the byte count can exceed Length.
      Assert.True(bytes.Length > secure.Length);
      Assert.Throws<SecureStringConversionException>(() => ((SecureString)null).ConvertToByteArray());
    }

    [Fact]
    public void ConvertByteArrayToSecureStringRoundTripsAndRejectsEmpty()
    {
      SecureString secure = "pässwörd".ConvertToSecureString();
      // "pässwörd" has 8 chars but gives 10 bytes, so the round trip checks multi-byte decoding.
      Assert.True(secure.ConvertToByteArray().ConvertByteArrayToSecureString().ValueEquals(secure));
      ArgumentException error = Assert.Throws<ArgumentException>(() => new byte[0].ConvertByteArrayToSecureString());
      Assert.Equal("Password is empty", error.Message);
    }

    [Fact]
    public void ValueEqualsComparesContentAndLength()
    {
      SecureString secure = "abc".ConvertToSecureString();
      Assert.True(secure.ValueEquals("abc".ConvertToSecureString()));
      Assert.False(secure.ValueEquals("abd".ConvertToSecureString()));
      // "abc" is a prefix of "abcd", so this case is false only if lengths are compared.
      Assert.False(secure.ValueEquals("abcd".ConvertToSecureString()));
    }
  }

}
