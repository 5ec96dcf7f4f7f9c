using System.Collections;
using System.Xml;
using System.Xml.Linq;

using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.MachineReport;

/// <summary>
/// The feed wheels the knit program needs: one item per feed wheel group of the order, with the
/// model the group names and the maker, bus and side of the machine's active feed wheel type (the
/// protocols the knit program's FeedWheelList names: Memminger serial or CAN, BTSR CAN, LGL CAN).
/// Empty when the machine has no active feed wheel type.
/// </summary>
internal class FeedWheelTable : IFeedWheelTable
{
    private readonly List<IFeedWheelItem> table = [];

    public IEnumerable<IFeedWheelItem> Items => table;

    public IEnumerator<IFeedWheelItem> GetEnumerator() => table.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public void Add(IFeedWheelItem item) => table.Add(item);

    public void Fill(ITechnicStateData state)
    {
        var feedWheel = state.SinglePattern.Order.PatternCollection.MachineData.Attrib.FeedWheel;
        var feedWheelType = feedWheel.GetCurrentActiveFeedWheelType();
        if (feedWheelType == FeedWheelType.None)
            return;

        var manufacturer = feedWheelType switch
        {
            FeedWheelType.BTSR_CAN => "BTSR",
            FeedWheelType.LGL_CAN => "LGL",
            _ => "Memminger"
        };
        var busInterface = feedWheelType == FeedWheelType.Memminger_EFS_Serial ? "Serial" : "CAN";
        var side = feedWheel.GetSide(feedWheelType).ToString();
        foreach (var group in state.SinglePattern.Order.TableFournisseurGroup)
        {
            Add(new FeedWheelItem { Group = group.Key.Key, Type = group.Model, Manufacturer = manufacturer, Interface = busInterface, Side = side });
        }
    }

    public void WriteXml(XElement parentNode)
    {
        if (table.Count == 0)
            return;
        var element = new XElement("feedWheel");
        parentNode.Add(element);
        foreach (var item in table)
            item.WriteXml(element);
    }

    public void ReadXml(XmlReader reader)
    {
        while (reader.Read())
        {
            if (reader.NodeType == XmlNodeType.EndElement && string.Compare(reader.Name, "feedWheel", StringComparison.InvariantCultureIgnoreCase) == 0)
                break;
            if (reader.NodeType == XmlNodeType.Element && string.Compare(reader.Name, "feedWheelItem", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                var item = new FeedWheelItem();
                item.ReadXml(reader);
                Add(item);
            }
        }
    }
}
