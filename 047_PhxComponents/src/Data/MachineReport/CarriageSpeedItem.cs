/*
 * Writes one carriage speed entry as a carriageSpeedItem element and reads back its value and
 * description. The table sets Id from the attribute before ReadXml runs.
 */
using System.Xml;
using System.Xml.Linq;

namespace Phx.Components.Data.MachineReport;

/// <summary>
/// One carriage speed (MSEC) entry as a "carriageSpeedItem" element whose id is its MSEC index.
/// </summary>
internal class CarriageSpeedItem : ICarriageSpeedItem
{
    public ushort? Id { get; set; }
    public ushort? Value { get; set; }
    public string Description { get; set; }

    public void WriteXml(XElement parentNode)
    {
        // A null Id still writes the attribute, with empty text.
        var element = new XElement("carriageSpeedItem", new XAttribute("id", Id.ToString()));
        parentNode.Add(element);
        // Value and description are left out when unset, so they stay null after a read.
        if (Value != null)
            element.Add(new XElement("value", Value));
        if (!string.IsNullOrEmpty(Description))
            element.Add(new XElement("description", Description));
    }

    public void ReadXml(XmlReader reader)
    {
        // Reads until the closing tag and skips empty children.
        while (reader.Read())
        {
            if (reader.NodeType == XmlNodeType.EndElement && string.Compare(reader.Name, "carriageSpeedItem", StringComparison.InvariantCultureIgnoreCase) == 0)
                break;
            if (reader.NodeType != XmlNodeType.Element || reader.IsEmptyElement)
                continue;
            var name = reader.Name.ToLowerInvariant();
            _ = reader.Read();
            switch (name)
            {
                case "value": Value = (ushort) reader.ReadContentAsInt(); break;
                case "description": Description = reader.ReadContentAsString(); break;
            }
        }
    }
}
