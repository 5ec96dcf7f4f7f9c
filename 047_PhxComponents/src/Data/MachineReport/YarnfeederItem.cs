/*
 * Holds one yarn carrier of the machine report with its bobbin ids and yarn items, and moves it in
 * and out of XML. Yarn items are appended through Add and enumerated in insertion order. WriteXml
 * writes the id attribute, the scalar children, one bobbinId per id and then each yarn item.
 * ReadXml reads the same layout back from a reader placed on the start tag.
 */
using System.Collections;
using System.Xml;
using System.Xml.Linq;

using Phx.Components.Data.PatternData.Machine;

namespace Phx.Components.Data.MachineReport;

/// <summary>
/// One yarn carrier the knit program uses as a "yarnfeederItem" element whose id is the carrier
/// key: its type, description, start side, the bobbins of the report's bobbin table it feeds and
/// its yarn items.
/// </summary>
internal class YarnfeederItem : IYarnfeederItem
{
    private readonly List<IYarnfeederYarnItem> table = [];

    public int Id { get; set; }
    public YcType Type { get; set; }
    public string Description { get; set; }
    public List<int> BobbinIDs { get; set; } = [];
    /// <summary>
    /// Both flags can be true at once. Two startPos elements are then written, left first.
    /// </summary>
    public bool IsStartPosLeft { get; set; }
    public bool IsStartPosRight { get; set; }

    public IEnumerable<IYarnfeederYarnItem> Items => table;

    public IEnumerator<IYarnfeederYarnItem> GetEnumerator() => table.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public void Add(IYarnfeederYarnItem item) => table.Add(item);

    public void WriteXml(XElement parentNode)
    {
        var element = new XElement("yarnfeederItem", new XAttribute("id", Id));
        parentNode.Add(element);
        element.Add(new XElement("type", Type.ToString()));
        if (!string.IsNullOrEmpty(Description))
            element.Add(new XElement("description", Description));
        if (IsStartPosLeft)
            element.Add(new XElement("startPos", "left"));
        if (IsStartPosRight)
            element.Add(new XElement("startPos", "right"));
        foreach (var bobbinId in BobbinIDs)
            element.Add(new XElement("bobbinId", bobbinId));
        foreach (var item in table)
            item.WriteXml(element);
    }

    public void ReadXml(XmlReader reader)
    {
        // A missing or non-numeric id gives 0, which replaces any earlier id.
        Id = int.TryParse(reader.GetAttribute("id"), out var id) ? id : 0;
        // A self-closing element has no end tag, so without this return the loop below would read
        // past it.
        if (reader.IsEmptyElement)
            return;
        while (reader.Read())
        {
            if (reader.NodeType == XmlNodeType.EndElement && string.Compare(reader.Name, "yarnfeederItem", StringComparison.InvariantCultureIgnoreCase) == 0)
                break;
            // Empty child elements are skipped, so a self-closing yarnItem adds nothing and an
            // empty type keeps the current value.
            if (reader.NodeType != XmlNodeType.Element || reader.IsEmptyElement)
                continue;
            var name = reader.Name.ToLowerInvariant();
            if (name == "yarnitem")
            {
                var item = new YarnfeederYarnItem { YarnId = int.TryParse(reader.GetAttribute("id"), out var yarnId) ? yarnId : 0 };
                item.ReadXml(reader);
                Add(item);
                continue;
            }
            _ = reader.Read();
            switch (name)
            {
                case "type": Type = Enum.TryParse(reader.ReadContentAsString(), true, out YcType type) ? type : default; break;
                case "description": Description = reader.ReadContentAsString(); break;
                case "startpos":
                    var side = reader.ReadContentAsString();
                    // Because of |=, a second startPos never clears a side set before it. Text
                    // other than left or right sets neither flag.
                    IsStartPosLeft |= string.Compare(side, "left", StringComparison.InvariantCultureIgnoreCase) == 0;
                    IsStartPosRight |= string.Compare(side, "right", StringComparison.InvariantCultureIgnoreCase) == 0;
                    break;
                // Ids are appended, so their order and any duplicates are kept. The list is never
                // cleared, so reading into a used instance adds to it.
                case "bobbinid": BobbinIDs.Add(reader.ReadContentAsInt()); break;
            }
        }
    }
}
