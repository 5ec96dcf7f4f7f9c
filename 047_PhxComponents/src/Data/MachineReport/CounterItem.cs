using System.Xml;
using System.Xml.Linq;

namespace Phx.Components.Data.MachineReport;

/// <summary>
/// One row counter of the pattern (a cycle table entry of type counter), written as a
/// "counterItem" element whose id is the counter number.
/// </summary>
internal class CounterItem : ICounterItem
{
    public ushort Id { get; set; }
    public string Description { get; set; }
    public ushort MaxValue { get; set; }
    public ushort MinValue { get; set; }
    public ushort Value { get; set; }

    public void WriteXml(XElement parentNode)
    {
        var element = new XElement("counterItem", new XAttribute("id", Id));
        parentNode.Add(element);
        element.Add(new XElement("value", Value));
        element.Add(new XElement("min", MinValue));
        element.Add(new XElement("max", MaxValue));
        if (!string.IsNullOrEmpty(Description))
            element.Add(new XElement("description", Description));
    }

    /// <summary>
    /// Reads until the closing counterItem tag; the id is set by the table from the attribute.
    /// </summary>
    public void ReadXml(XmlReader reader)
    {
        while (reader.Read())
        {
            if (reader.NodeType == XmlNodeType.EndElement && string.Compare(reader.Name, "counterItem", StringComparison.InvariantCultureIgnoreCase) == 0)
                break;
            if (reader.NodeType != XmlNodeType.Element || reader.IsEmptyElement)
                continue;
            var name = reader.Name.ToLowerInvariant();
            _ = reader.Read();
            switch (name)
            {
                case "value": Value = (ushort) reader.ReadContentAsInt(); break;
                case "min": MinValue = (ushort) reader.ReadContentAsInt(); break;
                case "max": MaxValue = (ushort) reader.ReadContentAsInt(); break;
                case "description": Description = reader.ReadContentAsString(); break;
            }
        }
    }
}
