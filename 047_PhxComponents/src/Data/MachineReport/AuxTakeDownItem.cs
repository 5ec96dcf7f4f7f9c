/*
 * Writes one auxiliary take-down setting as an element under a given parent, adding only the
 * children whose values are set. It reads the setting back from a reader positioned inside that
 * element, stopping at its end tag. Child names are matched case-insensitively, and unknown, empty
 * or missing children leave their property unchanged.
 */
using System.Xml;
using System.Xml.Linq;

namespace Phx.Components.Data.MachineReport;

/// <summary>
/// One auxiliary take-down setting as an "auxTakeDownItem" element whose id is its WPF index;
/// values that are not set are not written.
/// </summary>
internal class AuxTakeDownItem : IAuxTakeDownItem
{
    public ushort? Id { get; set; }
    public string OpenInstruction { get; set; }
    public byte? RotationSpeed { get; set; }
    public byte? Pressure { get; set; }
    public byte? SystemNumber { get; set; }
    public string Description { get; set; }

    public void WriteXml(XElement parentNode)
    {
        // A null Id becomes an empty id attribute, because Nullable ToString returns an empty
        // string when there is no value.
        var element = new XElement("auxTakeDownItem", new XAttribute("id", Id.ToString()));
        parentNode.Add(element);
        if (!string.IsNullOrEmpty(OpenInstruction))
            element.Add(new XElement("openInstruction", OpenInstruction));
        if (RotationSpeed != null)
            element.Add(new XElement("rotationSpeed", RotationSpeed));
        if (Pressure != null)
            element.Add(new XElement("pressure", Pressure));
        if (SystemNumber != null)
            element.Add(new XElement("systemNumber", SystemNumber));
        if (!string.IsNullOrEmpty(Description))
            element.Add(new XElement("description", Description));
    }

    public void ReadXml(XmlReader reader)
    {
        while (reader.Read())
        {
            // Consuming the item's own end tag here lets the table's reader continue with the next
            // sibling.
            if (reader.NodeType == XmlNodeType.EndElement && string.Compare(reader.Name, "auxTakeDownItem", StringComparison.InvariantCultureIgnoreCase) == 0)
                break;
            if (reader.NodeType != XmlNodeType.Element || reader.IsEmptyElement)
                continue;
            // Lowercasing the name makes "RotationSpeed" and "rotationspeed" match the same case.
            var name = reader.Name.ToLowerInvariant();
            // Moves from the start tag onto its text node, so the ReadContentAs calls below read
            // the element's content.
            _ = reader.Read();
            switch (name)
            {
                case "openinstruction": OpenInstruction = reader.ReadContentAsString(); break;
                // The content is read as an int and then narrowed to byte for the setting.
                case "rotationspeed": RotationSpeed = (byte) reader.ReadContentAsInt(); break;
                case "pressure": Pressure = (byte) reader.ReadContentAsInt(); break;
                case "systemnumber": SystemNumber = (byte) reader.ReadContentAsInt(); break;
                case "description": Description = reader.ReadContentAsString(); break;
            }
        }
    }
}
