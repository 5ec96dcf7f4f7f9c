/*
 * Collects the auxiliary take-down entries a pattern uses and keeps them in WPF index order. It
 * serialises them as an "auxTakeDown" element holding one child per item, and rebuilds them from
 * XML. Fill appends to the list, so calling it twice, or after ReadXml, adds duplicate items.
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
/// The auxiliary take-down settings the knit program uses, in WPF order: the entries the knit
/// program's data section writes as its AuxWazList; empty when the machine's auxiliary take-down is
/// off.
/// </summary>
internal class AuxTakeDownTable : IAuxTakeDownTable
{
    private readonly List<IAuxTakeDownItem> table = [];

    public IEnumerable<IAuxTakeDownItem> Items => table;

    public IEnumerator<IAuxTakeDownItem> GetEnumerator() => table.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public void Add(IAuxTakeDownItem item) => table.Add(item);

    public void Fill(ITechnicStateData state)
    {
        var singlePattern = state.SinglePattern;
        // When auxiliary take-down is off, Fill adds nothing and the table stays as it was.
        if (!singlePattern.Order.PatternCollection.MachineData.Attrib.AuxTakeDown.IsEnabled)
            return;

        var processUnitSharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
        // The state must be assigned before the query below, because the entries are gathered from
        // that state.
        processUnitSharedMethods.State = state;
        // Gathers the table entries referenced by rows 0 through NrOfRows - 1, which covers every
        // row of the state.
        var usedTableData = processUnitSharedMethods.GetTableEntriesFromState(0, state.NrOfRows - 1);

        // An entry is kept if it is in the setup, used by a Sintral function, or referenced by any
        // row. For example, WPF indexes 5 and 2 are written as 2 then 5.
        foreach (var takeDown in singlePattern.Order.PatternCollection.PatternProject.TableTakeDownAuxiliary
                     .Where(e => e.IsInSetup || e.IsUsedInSintralFunction || usedTableData[TableKind.TakeDownAuxiliary].Contains(e.Key))
                     .OrderBy(e => e.WPFIndex))
        {
            Add(new AuxTakeDownItem
            {
                Id = takeDown.WPFIndex,
                OpenInstruction = takeDown.GetTakeDownAuxiliaryOpenInstruction(singlePattern)?.ToString(),
                RotationSpeed = takeDown.GetRotationSpeed(singlePattern),
                Pressure = takeDown.GetPressure(singlePattern),
                SystemNumber = takeDown.GetSystemNumber(singlePattern),
                Description = TranslationManager.GetTextByGID(takeDown.GetDescription(singlePattern))
            });
        }
    }

    public void WriteXml(XElement parentNode)
    {
        var element = new XElement("auxTakeDown");
        parentNode.Add(element);
        foreach (var item in table)
            item.WriteXml(element);
    }

    public void ReadXml(XmlReader reader)
    {
        while (reader.Read())
        {
            if (reader.NodeType == XmlNodeType.EndElement && string.Compare(reader.Name, "auxTakeDown", StringComparison.InvariantCultureIgnoreCase) == 0)
                break;
            if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement &&
                string.Compare(reader.Name, "auxTakeDownItem", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                // A missing or non-numeric id gives a null Id. The empty id that WriteXml emits
                // for a null Id therefore reads back as null.
                var item = new AuxTakeDownItem { Id = ushort.TryParse(reader.GetAttribute("id"), out var id) ? id : null };
                // The item consumes everything up to its own end tag. Empty items are skipped
                // above, because their end tag would never come.
                item.ReadXml(reader);
                table.Add(item);
            }
        }
    }
}
