/*
 * Belt take-down entry pairing an action string with an optional value, written to and read from
 * XML.
 */
using System.Xml;
using System.Xml.Linq;

namespace Phx.Components.Data.MachineReport;

public interface IBeltTakeDownItem
{
    ushort? Id { get; set; }
    string Action { get; set; }
    ushort? Value { get; set; }
    string Description { get; set; }

    void WriteXml(XElement parentNode);

    void ReadXml(XmlReader reader);
}
