/*
 * Writes one feed wheel group as a feedWheelItem element and reads it back. ReadXml takes the
 * group attribute itself from the start tag. Manufacturer, type, interface and side are written
 * only when set, and are read in any order and any case.
 */
using System.Xml;
using System.Xml.Linq;

using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.MachineReport;

/// <summary>
/// One feed wheel group as a "feedWheelItem" element whose attribute is its group key; values that
/// are not set are not written.
/// </summary>
internal class FeedWheelItem : IFeedWheelItem
{
    public string Manufacturer { get; set; }
    public ushort? Group { get; set; }
    public string Side { get; set; }
    public FournisseurModel? Type { get; set; }
    public string Interface { get; set; }

    public void WriteXml(XElement parentNode)
    {
        // A null Group writes an empty group attribute, which reads back as null.
        var element = new XElement("feedWheelItem", new XAttribute("group", Group.ToString()));
        parentNode.Add(element);
        if (!string.IsNullOrEmpty(Manufacturer))
            element.Add(new XElement("manufacturer", Manufacturer));
        if (Type != null)
            element.Add(new XElement("type", Type.ToString()));
        if (!string.IsNullOrEmpty(Interface))
            element.Add(new XElement("interface", Interface));
        if (!string.IsNullOrEmpty(Side))
            element.Add(new XElement("side", Side));
    }

    public void ReadXml(XmlReader reader)
    {
        // Must run while the reader is still on the start tag, before any Read moves it off.
        Group = ushort.TryParse(reader.GetAttribute("group"), out var group) ? group : null;
        // A self-closing element has no end tag, so the loop below would read past it; returning
        // here leaves the reader on the element.
        if (reader.IsEmptyElement)
            return;
        while (reader.Read())
        {
            if (reader.NodeType == XmlNodeType.EndElement && string.Compare(reader.Name, "feedWheelItem", StringComparison.InvariantCultureIgnoreCase) == 0)
                break;
            if (reader.NodeType != XmlNodeType.Element || reader.IsEmptyElement)
                continue;
            var name = reader.Name.ToLowerInvariant();
            _ = reader.Read();
            switch (name)
            {
                case "manufacturer": Manufacturer = reader.ReadContentAsString(); break;
                // Parsed case-sensitively; an unknown name gives null.
                case "type": Type = Enum.TryParse(reader.ReadContentAsString(), out FournisseurModel model) ? model : null; break;
                case "interface": Interface = reader.ReadContentAsString(); break;
                case "side": Side = reader.ReadContentAsString(); break;
            }
        }
    }
}
