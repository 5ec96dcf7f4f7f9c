/*
 * Gathers the stitch length entries a pattern uses, together with the unit and the NPK setting,
 * and writes or reads them as a "stitchLength" element. Fill asks the process-unit helper which
 * table keys the rows reference, keeps the matching non-direct entries sorted by index, and
 * converts each one to a StichlengthItem. WriteXml and ReadXml then serialize the unit, the NPK
 * values and the items.
 */
#region Using Directives

using System.Collections;
using System.Xml;
using System.Xml.Linq;

using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Technic;
using Phx.Translation;

#endregion

namespace Phx.Components.Data.MachineReport;

public class StichlengthTable : IStichlengthTable, IEnumerable<IStichlengthItem>
{
    #region Fields

    /// <summary>
    /// Items are kept as the concrete type. Items and enumeration hand out this list itself.
    /// </summary>
    private readonly List<StichlengthItem> table = [];

    #endregion Fields

    #region Constructors

    public StichlengthTable()
    {
        Type = StitchLengthType.NP;
    }

    #endregion Constructors

    #region Properties

    public StitchLengthType Type { get; set; }

    public int? NPK { get; set; }

    public string NPKDescription { get; set; }

    public IEnumerable<IStichlengthItem> Items => table;

    #endregion Properties

    #region Methods

    public IEnumerator<IStichlengthItem> GetEnumerator()
    {
        return table.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// The cast accepts only StichlengthItem instances; any other IStichlengthItem throws
    /// InvalidCastException.
    /// </summary>
    public void Add(IStichlengthItem item)
    {
        table.Add((StichlengthItem) item);
    }

    public void Fill(ITechnicStateData state)
    {
        var patternCollection = state.SinglePattern.Order.PatternCollection;
        var configurationData = state.SinglePattern.Configuration;
        // State must be assigned to the helper before GetTableEntriesFromState is called. That
        // call then covers rows 0 through NrOfRows - 1, i.e. every row of the state.
        var processUnitSharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
        processUnitSharedMethods.State = state;
        var usedTableData = processUnitSharedMethods.GetTableEntriesFromState(0, state.NrOfRows - 1);

        // An entry is kept when it is not a direct value and is either part of the setup or
        // referenced by some row. Sorting by NpIndex fixes the output order.
        var stitchLengths = patternCollection.PatternProject.TableStitchLength
            .Where(e => !e.IsDirectValue && (e.IsInSetup || usedTableData[TableKind.StitchLength].Contains(e.Key)))
            .OrderBy(e => e.NpIndex);

        // A null NPK stays null; otherwise it is cast to int.
        NPK = configurationData.ValueNpk is null ? null : (int) configurationData.ValueNpk;
        NPKDescription = configurationData.CommentNpk;
        Type = configurationData.IsStitchLengthInMM ? StitchLengthType.MM : StitchLengthType.NP;

        // Items are appended to whatever the table already holds.
        foreach (var stitchLengthValue in stitchLengths)
        {
            IStichlengthItem item = new StichlengthItem();
            item.NpIndex = stitchLengthValue.NpIndex;

            if (configurationData.IsStitchLengthInMM)
            {
                // The stored value is divided by 100 before the conversion to double, so the
                // division follows the arithmetic of the returned type.
                item.Value = (double) (stitchLengthValue.GetMmValue(state.SinglePattern) / 100);
            }
            else
            {
                item.Value = (double) (stitchLengthValue.GetNpValue(state.SinglePattern) / 100);
            }

            item.Description = TranslationManager.GetTextByGID(stitchLengthValue.GetDescription(state.SinglePattern));
            Add(item);
        }
    }

    public void WriteXml(XElement parentNode)
    {
        var element = new XElement("stitchLength");
        parentNode.Add(element);
        // The unit is written as the lower-case enum name, "np" or "mm".
        element.Add(new XElement("npType", Type.ToString().ToLower()));

        if (NPK != null)
        {
            element.Add(new XElement("npk", NPK));
        }

        if (!string.IsNullOrEmpty(NPKDescription))
        {
            element.Add(new XElement("npk_description", NPKDescription));
        }

        foreach (var item in table)
        {
            ((IStichlengthItem) item).WriteXml(element);
        }
    }

    /// <summary>
    /// Reads until the closing "stitchLength" tag. Only an exact, case-sensitive "mm" switches Type
    /// to MM; any other npType text leaves Type unchanged, which is NP after construction.
    /// </summary>
    public void ReadXml(XmlReader reader)
    {
        while (reader.Read())
        {
            var nodeType = reader.NodeType;

            if (nodeType == XmlNodeType.EndElement && string.Compare(reader.Name, "stitchLength", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                break;
            }

            if (nodeType == XmlNodeType.Element)
            {
                if (string.Compare("npType", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0 && !reader.IsEmptyElement)
                {
                    _ = reader.Read();

                    if (string.CompareOrdinal(reader.ReadContentAsString(), "mm") == 0)
                    {
                        Type = StitchLengthType.MM;
                    }
                }

                if (string.Compare("npk", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0 && !reader.IsEmptyElement)
                {
                    _ = reader.Read();
                    NPK = reader.ReadContentAsInt();
                }
                else if (string.Compare("npk_description", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0 && !reader.IsEmptyElement)
                {
                    _ = reader.Read();
                    NPKDescription = reader.ReadContentAsString();
                }

                // An item is read only when it carries exactly one attribute, named id, whose
                // value parses as a ushort. Otherwise the item is skipped, and its children match
                // none of the names checked here.
                if (string.Compare("stitchLengthItem", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0 && (reader.AttributeCount == 1))
                {
                    _ = reader.MoveToNextAttribute();

                    if (string.Compare(reader.Name, "id", StringComparison.InvariantCultureIgnoreCase) == 0 &&
                        ushort.TryParse(reader.Value, out var id))
                    {
                        StichlengthItem item = new()
                        {
                            NpIndex = id
                        };

                        item.ReadXml(reader);
                        table.Add(item);
                    }
                }
            }
        }
    }

    #endregion Methods
}
