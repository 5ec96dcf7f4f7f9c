/*
 * Lists the counter entries of the cycle table that the knit program needs, and writes and reads
 * them as a counter element of counterItem children. Fill asks the shared process-unit methods for
 * the cycle entries referenced by any row of the technic state. It keeps counter-type entries used
 * there or in a Sintral function, sorted by counter number, each with its value, range and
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
/// The row counters the knit program uses: cycle table entries of type counter that a row of the
/// technic state or a Sintral function refers to, by counter number.
/// </summary>
internal class CounterTable : ICounterTable
{
    private readonly List<ICounterItem> table = [];

    public IEnumerable<ICounterItem> Items => table;

    public IEnumerator<ICounterItem> GetEnumerator() => table.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public void Add(ICounterItem item) => table.Add(item);

    public void Fill(ITechnicStateData state)
    {
        var singlePattern = state.SinglePattern;
        var processUnitSharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
        // The state has to be set before GetTableEntriesFromState is called; rows 0 to NrOfRows -
        // 1 span the whole state.
        processUnitSharedMethods.State = state;
        var usedTableData = processUnitSharedMethods.GetTableEntriesFromState(0, state.NrOfRows - 1);

        foreach (var cycle in singlePattern.Order.PatternCollection.PatternProject.TableCycle
                     .Where(e => e.ItemType == TableItemCycleType.Counter && (e.IsUsedInSintralFunction || usedTableData[TableKind.Cycle].Contains(e.Key)))
                     .OrderBy(e => e.Counter))
        {
            Add(new CounterItem
            {
                Id = cycle.Counter,
                Value = cycle.GetValue(singlePattern),
                MinValue = cycle.MinValue,
                MaxValue = cycle.MaxValue,
                Description = TranslationManager.GetTextByGID(cycle.GetDescription(singlePattern))
            });
        }
    }

    public void WriteXml(XElement parentNode)
    {
        var element = new XElement("counter");
        parentNode.Add(element);
        foreach (var item in table)
            item.WriteXml(element);
    }

    public void ReadXml(XmlReader reader)
    {
        while (reader.Read())
        {
            if (reader.NodeType == XmlNodeType.EndElement && string.Compare(reader.Name, "counter", StringComparison.InvariantCultureIgnoreCase) == 0)
                break;
            // A counterItem is read only when it has content and an id that parses as a ushort. An
            // empty one, or one with an id such as -1 or 70000, is passed over, and this loop then
            // meets its children and ignores them.
            if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement &&
                string.Compare(reader.Name, "counterItem", StringComparison.InvariantCultureIgnoreCase) == 0 &&
                ushort.TryParse(reader.GetAttribute("id"), out var id))
            {
                var item = new CounterItem { Id = id };
                item.ReadXml(reader);
                table.Add(item);
            }
        }
    }
}
