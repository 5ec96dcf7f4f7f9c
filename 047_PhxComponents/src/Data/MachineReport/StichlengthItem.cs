/*
 * One stitch length entry, made of an index written as the id attribute, a numeric value and an
 * optional description, serialized to and from a "stitchLengthItem" element.
 */
#region Using Directives

using System.Xml;
using System.Xml.Linq;

using Phx.Components.Data.PatternData.Tables;

#endregion

namespace Phx.Components.Data.MachineReport;

public class StichlengthItem : IStichlengthItem
{
    public ushort? NpIndex { get; set; }

    public double? Value { get; set; }

    public string Description { get; set; }

    public void WriteXml(XElement parentNode)
    {
        // An item missing either its index or its value is left out of the output entirely.
        if (NpIndex == null || Value == null)
        {
            return;
        }

        var element = new XElement("stitchLengthItem", new XAttribute("id", NpIndex.ToString()));

        parentNode.Add(element);

        // Uses two decimals and invariant culture: 2.5 becomes "2.50" and 3.456 becomes "3.46".
        element.Add(new XElement("value", Value?.ToString("0.00", System.Globalization.NumberFormatInfo.InvariantInfo)));

        if (!string.IsNullOrEmpty(Description))
        {
            element.Add(new XElement("description", Description));
        }
    }

    /// <summary>
    /// Reads value and description until the closing tag. NpIndex is not read here; the caller sets
    /// it from the id attribute.
    /// </summary>
    public void ReadXml(XmlReader reader)
    {
        while (reader.Read())
        {
            var nodeType = reader.NodeType;

            if (nodeType == XmlNodeType.EndElement && string.Compare(reader.Name, "stitchLengthItem", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                break;
            }

            if (nodeType == XmlNodeType.Element && !reader.IsEmptyElement)
            {
                if (string.Compare("value", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    _ = reader.Read();
                    Value = reader.ReadContentAsDouble();
                }
                else if (string.Compare("description", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    _ = reader.Read();
                    Description = reader.ReadContentAsString();
                }
            }
        }
    }
}
