/*
 * Collects the belt take-down entries from the main take-down table that a pattern uses, ordered
 * by WMF index. It serialises them as a "beltTakeDown" element with one child per item, and
 * rebuilds them from XML. Fill appends without clearing, so repeated calls duplicate items.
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
/// The belt take-down settings the knit program uses, in WMF order: the main take-down entries
/// without a direct value that the knit program's data section writes as its BandWazList; empty
/// unless the machine's belt take-down is available and on.
/// </summary>
internal class BeltTakeDownTable : IBeltTakeDownTable
{
    private readonly List<IBeltTakeDownItem> table = [];

    public IEnumerable<IBeltTakeDownItem> Items => table;

    public IEnumerator<IBeltTakeDownItem> GetEnumerator() => table.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public void Add(IBeltTakeDownItem item) => table.Add(item);

    public void Fill(ITechnicStateData state)
    {
        var singlePattern = state.SinglePattern;
        var attrib = singlePattern.Order.PatternCollection.MachineData.Attrib;
        // Both checks must pass. A machine whose belt take-down is available but switched off
        // yields no entries.
        if (!attrib.BandTakeDown.IsAvailable || !attrib.BandTakeDown.IsEnabled)
            return;

        var processUnitSharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
        // Assigned before the query, so the entries are gathered from this state.
        processUnitSharedMethods.State = state;
        var usedTableData = processUnitSharedMethods.GetTableEntriesFromState(0, state.NrOfRows - 1);

        // Direct-value entries are always excluded. The rest are kept if they are in the setup,
        // used by a Sintral function, or referenced by a row in 0 through NrOfRows - 1. They are
        // then sorted by WMF index, so indexes 7 and 3 come out as 3 then 7.
        foreach (var takeDown in singlePattern.Order.PatternCollection.PatternProject.TableTakeDownMain
                     .Where(e => !e.IsDirectValue && (e.IsInSetup || e.IsUsedInSintralFunction || usedTableData[TableKind.TakeDownMain].Contains(e.Key)))
                     .OrderBy(e => e.WMFIndex))
        {
            Add(new BeltTakeDownItem
            {
                Id = takeDown.WMFIndex,
                Action = takeDown.GetBeltAction(singlePattern)?.ToString(),
                Value = takeDown.GetBeltWbValue(singlePattern),
                Description = TranslationManager.GetTextByGID(takeDown.GetDescription(singlePattern))
            });
        }
    }

    public void WriteXml(XElement parentNode)
    {
        var element = new XElement("beltTakeDown");
        parentNode.Add(element);
        foreach (var item in table)
            item.WriteXml(element);
    }

    public void ReadXml(XmlReader reader)
    {
        while (reader.Read())
        {
            if (reader.NodeType == XmlNodeType.EndElement && string.Compare(reader.Name, "beltTakeDown", StringComparison.InvariantCultureIgnoreCase) == 0)
                break;
            if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement &&
                string.Compare(reader.Name, "beltTakeDownItem", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                // A missing or non-numeric id leaves Id null. This matches the empty attribute
                // that WriteXml writes for a null Id.
                var item = new BeltTakeDownItem { Id = ushort.TryParse(reader.GetAttribute("id"), out var id) ? id : null };
                // Empty items are not passed in, since ReadXml reads until an end tag that an
                // empty element never produces.
                item.ReadXml(reader);
                table.Add(item);
            }
        }
    }
}
