/*
 * Copies the machine's needle and hook gauge texts from the pattern's machine data and writes and
 * reads them as a gauge element. Empty texts are left out on write and so stay null after a read.
 */
using System.Xml;
using System.Xml.Linq;

using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.MachineReport;

/// <summary>
/// The machine's needle gauge and hook gauge texts as a "gauge" element.
/// </summary>
internal class Gauge : IGauge
{
    public string Needle { get; set; }
    public string Hook { get; set; }

    public void Fill(ITechnicStateData state)
    {
        var gauges = state.SinglePattern.Order.PatternCollection.MachineData.Attrib.Gauges;
        Needle = gauges.Gauge;
        Hook = gauges.Hook;
    }

    public void WriteXml(XElement parentNode)
    {
        // The gauge element is always written, even when both texts are empty.
        var element = new XElement("gauge");
        parentNode.Add(element);
        if (!string.IsNullOrEmpty(Needle))
            element.Add(new XElement("needle", Needle));
        if (!string.IsNullOrEmpty(Hook))
            element.Add(new XElement("hook", Hook));
    }

    public void ReadXml(XmlReader reader)
    {
        while (reader.Read())
        {
            if (reader.NodeType == XmlNodeType.EndElement && string.Compare(reader.Name, "gauge", StringComparison.InvariantCultureIgnoreCase) == 0)
                break;
            // Empty child elements are skipped, so <needle/> leaves Needle unchanged; other names
            // are read past and ignored.
            if (reader.NodeType != XmlNodeType.Element || reader.IsEmptyElement)
                continue;
            var name = reader.Name.ToLowerInvariant();
            _ = reader.Read();
            if (name == "needle")
                Needle = reader.ReadContentAsString();
            else if (name == "hook")
                Hook = reader.ReadContentAsString();
        }
    }
}
