/*
 * Lists the cycle table entries of type cycle switch that the knit program needs, and writes and
 * reads them as a cycleSwitch element of cycleSwitchItem children. Fill keeps only entries that
 * have an RS index and are used in a Sintral function or referenced by a row of the technic state.
 * It orders them by RS index and stores that index as the item id, together with value, range and
 * translated description.
 */
using System.Collections;
using System.Xml;
using System.Xml.Linq;

using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Technic;
using Phx.Translation;

namespace Phx.Components.Data.MachineReport;

/// <summary>
/// The switchable cycles the knit program uses: cycle table entries of type cycle switch with an
/// RS index that a row of the technic state or a Sintral function refers to, by RS index.
/// </summary>
internal class CycleSwitchTable : ICycleSwitchTable
{
    private readonly List<ICycleSwitchItem> table = [];

    public IEnumerable<ICycleSwitchItem> Items => table;

    public IEnumerator<ICycleSwitchItem> GetEnumerator() => table.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public void Add(ICycleSwitchItem item) => table.Add(item);

    public void Fill(ITechnicStateData state)
    {
        var singlePattern = state.SinglePattern;
        var processUnitSharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
        // Set before GetTableEntriesFromState, which is asked for every row, 0 to NrOfRows - 1.
        processUnitSharedMethods.State = state;
        var usedTableData = processUnitSharedMethods.GetTableEntriesFromState(0, state.NrOfRows - 1);

        foreach (var cycle in singlePattern.Order.PatternCollection.PatternProject.TableCycle
                     .Where(e => e.ItemType == TableItemCycleType.CycleSwitch && e.RSIndex.HasValue && (e.IsUsedInSintralFunction || usedTableData[TableKind.Cycle].Contains(e.Key)))
                     .OrderBy(e => e.RSIndex))
        {
            // The HasValue test in the filter is what makes the ! on RSIndex hold: every entry
            // reaching this point has an index.
            Add(new CycleSwitchItem
            {
                Id = cycle.RSIndex!.Value,
                Value = cycle.GetValue(singlePattern),
                MinValue = cycle.MinValue,
                MaxValue = cycle.MaxValue,
                Description = TranslationManager.GetTextByGID(cycle.GetDescription(singlePattern))
            });
        }
    }

    public void WriteXml(XElement parentNode)
    {
        var element = new XElement("cycleSwitch");
        parentNode.Add(element);
        foreach (var item in table)
            item.WriteXml(element);
    }

    public void ReadXml(XmlReader reader)
    {
        while (reader.Read())
        {
            if (reader.NodeType == XmlNodeType.EndElement && string.Compare(reader.Name, "cycleSwitch", StringComparison.InvariantCultureIgnoreCase) == 0)
                break;
            // Only non-empty cycleSwitchItem elements whose id parses as a ushort become items;
            // the item's own ReadXml then reads up to its closing tag.
            if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement &&
                string.Compare(reader.Name, "cycleSwitchItem", StringComparison.InvariantCultureIgnoreCase) == 0 &&
                ushort.TryParse(reader.GetAttribute("id"), out var id))
            {
                var item = new CycleSwitchItem { Id = id };
                item.ReadXml(reader);
                table.Add(item);
            }
        }
    }
}
