using System.Xml;
using System.Xml.Linq;

using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.MachineReport;

/// <summary>
/// The clamp the knit program needs: the clamp positions left and right of the machine's clamp
/// configuration and whether only every second one is used, when the pattern uses the clamp.
/// Nothing is written without clamp positions.
/// </summary>
internal class Clamp : IClamp
{
    public int Left { get; set; }
    public int Right { get; set; }
    public bool EverySecond { get; set; }

    public void Fill(ITechnicStateData state)
    {
        if (!state.SinglePattern.Configuration.UseClamp)
            return;
        var usedConfig = state.SinglePattern.Order.PatternCollection.MachineData.Attrib.Clamp.UsedConfig;
        Left = usedConfig.CountClampPosLeft;
        Right = usedConfig.CountClampPosRight;
        EverySecond = usedConfig.UseOnlyEverySecondClamp;
    }

    public void WriteXml(XElement parentNode)
    {
        if (Left == 0 && Right == 0)
            return;
        parentNode.Add(new XElement("clamp",
            new XElement("left", Left),
            new XElement("right", Right),
            new XElement("everySecond", EverySecond.ToString().ToLower())));
    }

    public void ReadXml(XmlReader reader)
    {
        while (reader.Read())
        {
            if (reader.NodeType == XmlNodeType.EndElement && string.Compare(reader.Name, "clamp", StringComparison.InvariantCultureIgnoreCase) == 0)
                break;
            if (reader.NodeType != XmlNodeType.Element || reader.IsEmptyElement)
                continue;
            var name = reader.Name.ToLowerInvariant();
            _ = reader.Read();
            switch (name)
            {
                case "left": Left = reader.ReadContentAsInt(); break;
                case "right": Right = reader.ReadContentAsInt(); break;
                case "everysecond": EverySecond = reader.ReadContentAsBoolean(); break;
            }
        }
    }
}
