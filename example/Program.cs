/*
 * Takes a password and an enumeration mode from the command line and passes the password through
 * the SecureString extension helpers, printing each form it takes. It then builds an
 * EnumerateRequest and writes it to standard output as XML. The exit code is 2 for too few
 * arguments, 1 when converting the bytes back fails, and 0 otherwise.
 */
using System;
using System.Security;
using System.Xml;
using System.Xml.Serialization;
using Common.Utils;
using Intel.Manageability.WSManagement;

namespace Example
{

  internal static class Program
  {
    private static int Main(string[] args)
    {
      if (args.Length < 2)
      {
        Console.Error.WriteLine("usage: <password> <enumeration mode> [<filter element XML>]");
        return 2;
      }
      SecureString password = args[0].ConvertToSecureString();
      byte[] bytes = password.ConvertToByteArray();
      Console.WriteLine(Convert.ToHexString(bytes));
      SecureString readBack;
      try
      {
        // Converting an empty byte array throws ArgumentException, so this conversion is guarded
        // and failure returns 1.
        readBack = bytes.ConvertByteArrayToSecureString();
      }
      catch (ArgumentException e)
      {
        Console.Error.WriteLine(e.Message);
        return 1;
      }
      Console.WriteLine(readBack.ConvertToString());
      Console.WriteLine(new string(password.ConvertToCharArray()));
      Console.WriteLine(readBack.ValueEquals(password));

      EnumerateRequest request = new EnumerateRequest { EnumerationMode = args[1] };
      if (args.Length > 2)
      {
        XmlDocument document = new XmlDocument();
        document.LoadXml(args[2]);
        // The root element of the parsed third argument becomes the request's filter and is
        // serialized with the request.
        request.filter = document.DocumentElement;
      }
      new XmlSerializer(typeof(EnumerateRequest)).Serialize(Console.Out, request);
      Console.WriteLine();
      return 0;
    }
  }

}
