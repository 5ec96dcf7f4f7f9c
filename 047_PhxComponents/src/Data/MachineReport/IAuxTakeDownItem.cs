/*
 * Auxiliary take-down entry whose numeric settings are nullable, so an unset value differs from
 * zero; it is written to and read from XML.
 */
using System.Xml;
using System.Xml.Linq;

namespace Phx.Components.Data.MachineReport;

public interface IAuxTakeDownItem
{
    ushort? Id { get; set; }
    string OpenInstruction { get; set; }
    byte? RotationSpeed { get; set; }
    byte? Pressure { get; set; }
    byte? SystemNumber { get; set; }
    string Description { get; set; }

    void WriteXml(XElement parentNode);

    void ReadXml(XmlReader reader);
}
