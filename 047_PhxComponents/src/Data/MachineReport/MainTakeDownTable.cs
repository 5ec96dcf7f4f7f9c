using System.Collections;
using System.Xml;
using System.Xml.Linq;

using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Technic;
using Phx.Translation;

namespace Phx.Components.Data.MachineReport;

/// <summary>
/// The main take-down settings the knit program uses, in WMF order: the entries the knit program's
/// data section writes as its MainWazList (in the setup, used by a Sintral function or by a row).
/// </summary>
internal class MainTakeDownTable : IMainTakeDownTable
{
    private readonly List<IMainTakeDownItem> table = [];

    public IEnumerable<IMainTakeDownItem> Items => table;

    public IEnumerator<IMainTakeDownItem> GetEnumerator() => table.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public void Add(IMainTakeDownItem item) => table.Add(item);

    public void Fill(ITechnicStateData state)
    {
        var singlePattern = state.SinglePattern;
        var attrib = singlePattern.Order.PatternCollection.MachineData.Attrib;
        // As in the knit program: with the belt take-down working and no comb, the belt table
        // stands for the main take-down.
        if (attrib.BandTakeDown.IsAvailable && attrib.BandTakeDown.IsEnabled && singlePattern.Configuration.CombUsage != CombUsage.Comb)
            return;

        var processUnitSharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
        processUnitSharedMethods.State = state;
        var usedTableData = processUnitSharedMethods.GetTableEntriesFromState(0, state.NrOfRows - 1);

        foreach (var takeDown in singlePattern.Order.PatternCollection.PatternProject.TableTakeDownMain
                     .Where(e => e.IsInSetup || e.IsUsedInSintralFunction || usedTableData[TableKind.TakeDownMain].Contains(e.Key))
                     .OrderBy(e => e.WMFIndex))
        {
            Add(new MainTakeDownItem
            {
                WMF = takeDown.WMFIndex.GetValueOrDefault(),
                WM = takeDown.GetValue(singlePattern),
                WMmin = takeDown.GetMinValue(singlePattern),
                WMmax = takeDown.GetMaxValue(singlePattern),
                WMNmin = takeDown.GetMinNeedles(singlePattern),
                WMNmax = takeDown.GetMaxNeedles(singlePattern),
                Description = TranslationManager.GetTextByGID(takeDown.GetDescription(singlePattern))
            });
        }
    }

    public void WriteXml(XElement parentNode)
    {
        var element = new XElement("mainTakeDown");
        parentNode.Add(element);
        foreach (var item in table)
            item.WriteXml(element);
    }

    public void ReadXml(XmlReader reader)
    {
        while (reader.Read())
        {
            if (reader.NodeType == XmlNodeType.EndElement && string.Compare(reader.Name, "mainTakeDown", StringComparison.InvariantCultureIgnoreCase) == 0)
                break;
            // The item does not read its own id (WMF), so it is taken from the attribute here.
            if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement &&
                string.Compare(reader.Name, "mainTakeDownItem", StringComparison.InvariantCultureIgnoreCase) == 0 &&
                ushort.TryParse(reader.GetAttribute("id"), out var id))
            {
                var item = new MainTakeDownItem { WMF = id };
                item.ReadXml(reader);
                table.Add(item);
            }
        }
    }
}
