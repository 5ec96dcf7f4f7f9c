using System.Xml;
using System.Xml.Linq;

namespace Phx.Components.Data.MachineReport;

/// <summary>
/// One needle bed of the machine as an empty "needleBed" element with its type and whether it can
/// be split and racked as attributes.
/// </summary>
internal class NeedleBedItem : INeedleBedItem
{
    public NeedleBedType Type { get; set; }
    public bool Splitable { get; set; }
    public bool Racking { get; set; }

    public void WriteXml(XElement parentNode)
    {
        parentNode.Add(new XElement("needleBed",
            new XAttribute("type", Type.ToString().ToLower()),
            new XAttribute("splitable", Splitable.ToString().ToLower()),
            new XAttribute("racking", Racking.ToString().ToLower())));
    }

    /// <summary>
    /// Reads the attributes of the needleBed element the reader stands on.
    /// </summary>
    public void ReadXml(XmlReader reader)
    {
        Type = Enum.TryParse(reader.GetAttribute("type"), true, out NeedleBedType type) ? type : NeedleBedType.Undef;
        Splitable = string.Compare(reader.GetAttribute("splitable"), "true", StringComparison.InvariantCultureIgnoreCase) == 0;
        Racking = string.Compare(reader.GetAttribute("racking"), "true", StringComparison.InvariantCultureIgnoreCase) == 0;
    }
}
