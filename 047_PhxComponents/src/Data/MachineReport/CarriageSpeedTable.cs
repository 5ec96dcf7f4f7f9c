/*
 * Gathers the carriage speed settings for a knit program from the pattern's configuration and its
 * carriage speed table, and writes and reads them as a carriageSpeed element. Fill copies the five
 * configured values. It then asks the shared process-unit methods which table entries the technic
 * state's rows refer to. It keeps only indirect speed entries that are in the setup, used by a
 * Sintral function or referenced by a row. WriteXml puts the five values first and the items after
 * them; ReadXml accepts them in any order.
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
/// The carriage speeds of the knit program: the configured MSECI, MSECC, MSECNPJ and MSECK values
/// and the carriage speed table entries without a direct value that the knit program's data section
/// writes as its MsecList, in MSEC order.
/// </summary>
internal class CarriageSpeedTable : ICarriageSpeedTable
{
    /// <summary>
    /// Fill and ReadXml both append without clearing, so running either again on the same table
    /// adds the entries again.
    /// </summary>
    private readonly List<ICarriageSpeedItem> table = [];

    public ushort MSECI { get; set; }
    public ushort MSECC { get; set; }
    public ushort MSECNPJ { get; set; }
    public ushort MSECK { get; set; }
    public ushort MSECKrows { get; set; }

    public IEnumerable<ICarriageSpeedItem> Items => table;

    public IEnumerator<ICarriageSpeedItem> GetEnumerator() => table.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public void Add(ICarriageSpeedItem item) => table.Add(item);

    public void Fill(ITechnicStateData state)
    {
        var singlePattern = state.SinglePattern;
        var configurationData = singlePattern.Configuration;
        MSECI = configurationData.ValueMsecI;
        MSECC = configurationData.ValueMsecC;
        MSECNPJ = configurationData.ValueMsecNpj;
        MSECK = configurationData.ValueMsecK;
        MSECKrows = configurationData.MsecKRows;

        var processUnitSharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
        // The state is handed over before asking for the entries used in rows 0 to NrOfRows - 1,
        // which covers every row of the state.
        processUnitSharedMethods.State = state;
        var usedTableData = processUnitSharedMethods.GetTableEntriesFromState(0, state.NrOfRows - 1);

        // Direct-value speeds are never listed. The rest are sorted by MSEC index, so an entry
        // with index 3 comes before one with index 7 whatever their table order.
        foreach (var speed in singlePattern.Order.PatternCollection.PatternProject.TableCarriageSpeed
                     .Where(e => !e.IsDirectValue && (e.IsInSetup || e.IsUsedInSintralFunction || usedTableData[TableKind.CarriageSpeed].Contains(e.Key)))
                     .OrderBy(e => e.MsecIndex))
        {
            Add(new CarriageSpeedItem
            {
                Id = speed.MsecIndex,
                Value = speed.GetSpeed(singlePattern),
                Description = TranslationManager.GetTextByGID(speed.GetDescription(singlePattern))
            });
        }
    }

    public void WriteXml(XElement parentNode)
    {
        var element = new XElement("carriageSpeed");
        parentNode.Add(element);
        element.Add(new XElement("mseci", MSECI));
        element.Add(new XElement("msecc", MSECC));
        element.Add(new XElement("msecnpj", MSECNPJ));
        element.Add(new XElement("mseck", MSECK));
        element.Add(new XElement("mseckRows", MSECKrows));
        foreach (var item in table)
            item.WriteXml(element);
    }

    public void ReadXml(XmlReader reader)
    {
        while (reader.Read())
        {
            if (reader.NodeType == XmlNodeType.EndElement && string.Compare(reader.Name, "carriageSpeed", StringComparison.InvariantCultureIgnoreCase) == 0)
                break;
            // Empty elements are skipped here, so an empty carriageSpeedItem adds no entry even if
            // it has an id.
            if (reader.NodeType != XmlNodeType.Element || reader.IsEmptyElement)
                continue;
            if (string.Compare(reader.Name, "carriageSpeedItem", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                // A missing or out-of-range id leaves Id null, but the item is still added.
                var item = new CarriageSpeedItem { Id = ushort.TryParse(reader.GetAttribute("id"), out var id) ? id : null };
                item.ReadXml(reader);
                table.Add(item);
                continue;
            }
            var name = reader.Name.ToLowerInvariant();
            // Moves onto the element's text so ReadContentAsInt reads the value.
            _ = reader.Read();
            switch (name)
            {
                case "mseci": MSECI = (ushort) reader.ReadContentAsInt(); break;
                case "msecc": MSECC = (ushort) reader.ReadContentAsInt(); break;
                case "msecnpj": MSECNPJ = (ushort) reader.ReadContentAsInt(); break;
                case "mseck": MSECK = (ushort) reader.ReadContentAsInt(); break;
                case "mseckrows": MSECKrows = (ushort) reader.ReadContentAsInt(); break;
            }
        }
    }
}
