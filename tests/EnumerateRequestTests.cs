/*
 * Checks how XmlSerializer maps EnumerateRequest. The root must be Enumerate in the WS-Enumeration
 * namespace, and EnumerationMode and Filter must be children in the WS-Management namespace.
 * Deserializing the output must give back the same mode and filter markup, and a null filter must
 * write no element at all.
 */
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Intel.Manageability.WSManagement;
using Xunit;

namespace Manageability.Tests
{

  public class EnumerateRequestTests
  {
    private const string Wsman = "http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd";
    /// <summary>
    /// Both tests share this one serializer, so the writing and reading use the same mapping.
    /// </summary>
    private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(EnumerateRequest));

    private static string Write(EnumerateRequest request)
    {
      StringWriter writer = new StringWriter();
      Serializer.Serialize(writer, request);
      return writer.ToString();
    }

    [Fact]
    public void WritesNamespacesAndFilterAndReadsBack()
    {
      XmlDocument document = new XmlDocument();
      document.LoadXml("<w:Filter xmlns:w=\"" + Wsman + "\">x</w:Filter>");
      string xml = Write(new EnumerateRequest { EnumerationMode = "EnumerateEPR", filter = document.DocumentElement });

      XElement root = XElement.Parse(xml);
      XNamespace wsen = "http://schemas.xmlsoap.org/ws/2004/09/enumeration";
      Assert.Equal(wsen + "Enumerate", root.Name);
      Assert.Equal("EnumerateEPR", (string)root.Element(XName.Get("EnumerationMode", Wsman)));
      Assert.Equal("x", (string)root.Element(XName.Get("Filter", Wsman)));

      EnumerateRequest read = (EnumerateRequest)Serializer.Deserialize(new StringReader(xml));
      Assert.Equal("EnumerateEPR", read.EnumerationMode);
      // Compares OuterXml because the read filter is a new XmlElement, not the same object.
      Assert.Equal(document.DocumentElement.OuterXml, read.filter.OuterXml);
    }

    [Fact]
    public void NullFilterIsLeftOut()
    {
      XElement root = XElement.Parse(Write(new EnumerateRequest { EnumerationMode = "EnumerateObjectAndEPR" }));
      Assert.Null(root.Element(XName.Get("Filter", Wsman)));
      // With no filter, EnumerationMode must be the root's only child.
      Assert.Single(root.Elements());
    }
  }

}
