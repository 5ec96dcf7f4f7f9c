using System.Collections;
using System.Xml;
using System.Xml.Linq;

using Phx.Components.Business;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Translation;

namespace Phx.Components.Data.MachineReport;

/// <summary>
/// The yarn carriers the knit program uses (the technic state's used carriers, Sintral ones
/// included), in the order of the order's carrier table, as a "yarnfeeder" element.
/// </summary>
internal class YarnfeederTable : IYarnfeederTable
{
    private readonly List<IYarnfeederItem> table = [];

    public IEnumerable<IYarnfeederItem> Items => table;

    public IEnumerator<IYarnfeederItem> GetEnumerator() => table.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public void Add(IYarnfeederItem item) => table.Add(item);

    /// <summary>
    /// A carrier resting at a left base position starts on the left, one at a right base position
    /// on the right. Its bobbins are the ones the report's bobbin table gives it (none where the
    /// report version has no bobbin table).
    /// </summary>
    public void Fill(ITechnicStateData state, IMachineReport parent)
    {
        var singlePattern = state.SinglePattern;
        DependencyInjectionFactory.GetInstance<IUsedFlagChecker>().DetermineUsedYcForTechnicState(state, singlePattern.Order.TableYc, true);
        var usedYc = state.UsedYarnCarriers ?? [];
        foreach (var yc in singlePattern.Order.TableYc.Where(e => usedYc.Contains(e.Key)))
        {
            Add(new YarnfeederItem
            {
                Id = yc.Key.Key,
                Type = yc.YarnCarrierType,
                Description = TranslationManager.GetTextByGID(yc.GetDescription(singlePattern)),
                IsStartPosLeft = yc.BasePosition is BasePosition.Left or >= BasePosition.LLLL and <= BasePosition.L,
                IsStartPosRight = yc.BasePosition is BasePosition.Right or >= BasePosition.R and <= BasePosition.RRRR,
                BobbinIDs = parent?.Pattern?.BobbinTable?.GetBobbinIDs(yc.Key) ?? []
            });
        }
    }

    public void WriteXml(XElement parentNode)
    {
        var element = new XElement("yarnfeeder");
        parentNode.Add(element);
        foreach (var item in table)
            item.WriteXml(element);
    }

    public void ReadXml(XmlReader reader)
    {
        while (reader.Read())
        {
            if (reader.NodeType == XmlNodeType.EndElement && string.Compare(reader.Name, "yarnfeeder", StringComparison.InvariantCultureIgnoreCase) == 0)
                break;
            if (reader.NodeType == XmlNodeType.Element && string.Compare(reader.Name, "yarnfeederItem", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                var item = new YarnfeederItem();
                item.ReadXml(reader);
                Add(item);
            }
        }
    }
}
