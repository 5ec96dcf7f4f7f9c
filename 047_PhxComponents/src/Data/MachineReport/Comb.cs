using System.Xml;
using System.Xml.Linq;

using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.MachineReport;

/// <summary>
/// The comb the knit program needs: the machine's comb type when the pattern uses the comb, else
/// none. Written as a "comb" element with the type names of the knit program's McDb section.
/// </summary>
internal class Comb : IComb
{
    private static readonly (CombType Type, string Name)[] names =
    [
        (CombType.CombNot, "NoComb"), (CombType.CombBaseClass, "Basic"), (CombType.CombCompactClass, "Compact"),
        (CombType.CombTopClass, "Top"), (CombType.CombSpecialClass, "ReducedHook"), (CombType.CombTCS, "TCS"),
        (CombType.CombPseudoForBeltTakeDown, "PseudoBandTakeDown"), (CombType.CombForBeltTakeDown, "BandTakeDown")
    ];

    public CombType Type { get; set; }

    public void Fill(ITechnicStateData state)
    {
        Type = state.SinglePattern.Configuration.CombUsage == CombUsage.Comb
            ? state.SinglePattern.Order.PatternCollection.MachineData.Attrib.Comb.TypeId
            : CombType.CombNot;
    }

    public void WriteXml(XElement parentNode)
    {
        parentNode.Add(new XElement("comb", new XElement("type", names.First(e => e.Type == Type).Name)));
    }

    public void ReadXml(XmlReader reader)
    {
        while (reader.Read())
        {
            if (reader.NodeType == XmlNodeType.EndElement && string.Compare(reader.Name, "comb", StringComparison.InvariantCultureIgnoreCase) == 0)
                break;
            if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement && string.Compare(reader.Name, "type", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                _ = reader.Read();
                var text = reader.ReadContentAsString();
                // An unknown name reads as no comb.
                Type = names.FirstOrDefault(e => string.Compare(e.Name, text, StringComparison.InvariantCultureIgnoreCase) == 0).Type;
            }
        }
    }
}
