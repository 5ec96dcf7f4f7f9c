/*
 * Writes one belt take-down setting as an element under a given parent, adding only the children
 * whose values are set. It reads the setting back from inside that element until its end tag.
 * Children are matched case-insensitively, and unknown or empty children are ignored.
 */
using System.Xml;
using System.Xml.Linq;

namespace Phx.Components.Data.MachineReport;

/// <summary>
/// One belt take-down setting as a "beltTakeDownItem" element whose id is its WMF index; values
/// that are not set are not written.
/// </summary>
internal class BeltTakeDownItem : IBeltTakeDownItem
{
    public ushort? Id { get; set; }
    public string Action { get; set; }
    public ushort? Value { get; set; }
    public string Description { get; set; }

    public void WriteXml(XElement parentNode)
    {
        // A null Id is written as an empty id attribute.
        var element = new XElement("beltTakeDownItem", new XAttribute("id", Id.ToString()));
        parentNode.Add(element);
        if (!string.IsNullOrEmpty(Action))
            element.Add(new XElement("action", Action));
        if (Value != null)
            element.Add(new XElement("value", Value));
        if (!string.IsNullOrEmpty(Description))
            element.Add(new XElement("description", Description));
    }

    public void ReadXml(XmlReader reader)
    {
        while (reader.Read())
        {
            // Stopping on the item's own end tag leaves the table's reader at the next sibling.
            if (reader.NodeType == XmlNodeType.EndElement && string.Compare(reader.Name, "beltTakeDownItem", StringComparison.InvariantCultureIgnoreCase) == 0)
                break;
            if (reader.NodeType != XmlNodeType.Element || reader.IsEmptyElement)
                continue;
            var name = reader.Name.ToLowerInvariant();
            // Steps onto the element's text so the content can be read.
            _ = reader.Read();
            switch (name)
            {
                case "action": Action = reader.ReadContentAsString(); break;
                // The integer content is narrowed to ushort.
                case "value": Value = (ushort) reader.ReadContentAsInt(); break;
                case "description": Description = reader.ReadContentAsString(); break;
            }
        }
    }
}
