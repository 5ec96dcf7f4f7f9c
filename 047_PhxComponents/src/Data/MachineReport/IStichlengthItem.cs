/*
 * Stitch length entry with an optional NP index and value plus a description, stored as XML.
 */
using System.Xml;
using System.Xml.Linq;

namespace Phx.Components.Data.MachineReport;

public interface IStichlengthItem
{
    ushort? NpIndex { get; set; }
    double? Value { get; set; }
    string Description { get; set; }

    void WriteXml(XElement parentNode);

    void ReadXml(XmlReader reader);
}
