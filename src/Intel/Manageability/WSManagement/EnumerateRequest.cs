/*
 * Maps the WS-Enumeration Enumerate request body, carrying a WS-Management EnumerationMode element
 * and any filter element as raw XML.
 */
using System.Xml;
using System.Xml.Serialization;

namespace Intel.Manageability.WSManagement
{

  [XmlRoot("Enumerate", Namespace = "http://schemas.xmlsoap.org/ws/2004/09/enumeration")]
  public struct EnumerateRequest
  {
    [XmlElement(Namespace = "http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd")]
    public string EnumerationMode;

    [XmlAnyElement]
    public XmlElement filter;

  }

}
