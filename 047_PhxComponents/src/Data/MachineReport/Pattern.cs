/*
 * Builds, writes and reads the pattern section of a machine report. Fill copies scalar facts from
 * an ITechnicStateData, such as machine name, row and needle counts, runtime, style number, size
 * and description, and then asks each owned table object to fill itself. WriteXml emits a
 * "pattern" element with those values, followed by each table's own output. ReadXml does the
 * reverse from an XmlReader positioned inside a "pattern" element. Fill and WriteXml gate the same
 * tables on MachineReport.UsedVersion, so a table filled for a version is also the one written for
 * it.
 */
#region Using Directives

using System.Xml;
using System.Xml.Linq;

using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;

#endregion

namespace Phx.Components.Data.MachineReport;

/// <summary>
/// Holds one pattern's header values plus the ten table objects. The table properties expose the
/// private fields, which start as empty instances and are only ever replaced by new ones, so they
/// are never null.
/// </summary>
public class Pattern : IPattern
{
    public string Computer { get; set; }

    public string DesignSystem { get; set; }

    public string Version { get; set; }

    public string Pathname { get; set; }

    public string KnittingTime { get; set; }

    public string OrderNumber { get; set; }

    public string MakingUpSize { get; set; }

    public string Comment { get; set; }

    /// <summary>
    /// Nullable so WriteXml can tell an unset height from zero; an unset value is written as an
    /// empty element.
    /// </summary>
    public int? PatternHeight { get; set; }

    public int? TechnicHeight { get; set; }

    public int? Width { get; set; }

    public int? KnittingTimeSeconds { get; set; }

    /// <summary>
    /// Not assigned by Fill; it gets a value only through ReadXml or a caller, and WriteXml omits
    /// it while it is null.
    /// </summary>
    public int? PartSize { get; set; }

    public ICounterTable CounterTable => counterTable;

    public IKnittingTechniquePattern KnittingTechniquePattern => knittingTechniquePattern;

    public IYarnTable YarnTable => yarnTable;

    public IBobbinTable BobbinTable => bobbinTable;

    public IStichlengthTable StichlengthTable => stitchLengthTable;

    public IMainTakeDownTable MainTakeDownTable => mainTakeDownTable;

    public IAuxTakeDownTable AuxTakeDownTable => auxTakeDownTable;

    public IBeltTakeDownTable BeltTakeDownTable => beltTakeDownTable;

    public ICarriageSpeedTable CarriageSpeedTable => carriageSpeedTable;

    public ICycleSwitchTable CycleSwitchTable => cycleSwitchTable;

    #region Fields

    private KnittingTechniquePattern knittingTechniquePattern = new();

    private CounterTable counterTable = new();

    private YarnTable yarnTable = new();

    private BobbinTable bobbinTable = new();

    private StichlengthTable stitchLengthTable = new();

    private MainTakeDownTable mainTakeDownTable = new();

    private AuxTakeDownTable auxTakeDownTable = new();

    private BeltTakeDownTable beltTakeDownTable = new();

    private CarriageSpeedTable carriageSpeedTable = new();

    private CycleSwitchTable cycleSwitchTable = new();

    #endregion Fields

    #region Methods

    /// <summary>
    /// Populates the header values and then the tables from one technic state, reading through
    /// state.SinglePattern and its order's pattern collection. Metadata can be absent; Pathname and
    /// OrderNumber then become null, and Comment falls back to the pattern description.
    /// </summary>
    public void Fill(ITechnicStateData state)
    {
        var patternCollection = state.SinglePattern.Order.PatternCollection;
        var metaData = patternCollection.PatternProject.PatternCollection?.MetaData;

        Computer = Environment.MachineName;
        // Design system and version are fixed literals, not taken from the state.
        DesignSystem = "CREATE PLUS";
        Version = "2.11.3700.0";

        Pathname = metaData?.FilePath;
        // Visual rows, technic rows and needles map to pattern height, technic height and width.
        PatternHeight = state.NrOfVisualRows;
        TechnicHeight = state.NrOfRows;
        Width = state.NrOfNeedles;

        // Without a runtime both time values keep their previous values, and WriteXml omits them
        // while they are unset.
        if (state.SinglePattern.Runtime.HasValue)
        {
            // Convert.ToInt32 rounds to the nearest integer with halves going to even: 90.5 s
            // becomes 90 and 91.5 s becomes 92.
            KnittingTimeSeconds = Convert.ToInt32(state.SinglePattern.Runtime.Value.TotalSeconds);
            // The hh specifier is only the hours component, so whole days are dropped: a runtime
            // of 1 day 2 hours gives "02:00:00" while KnittingTimeSeconds is 93600.
            KnittingTime = state.SinglePattern.Runtime.Value.ToString(@"hh\:mm\:ss");
        }

        OrderNumber = metaData?.StyleNumber;

        // The size is the first shape size whose single shapes include the shape of the first
        // pending form. With no pending forms or no matching size, MakingUpSize keeps its previous
        // value.
        if (state.SinglePattern.PendingForms.Any())
        {
            var size = patternCollection.PatternProject.ShapeCollection.ShapeSizes
                .FirstOrDefault(sz => sz.SingleShapes.Contains(state.SinglePattern.PendingForms[0].SingleShape));

            if (size != null)
            {
                MakingUpSize = size.Name;
            }
        }

        Comment = metaData?.ArticleDescription;

        // An empty article description is treated the same as a missing one.
        if (string.IsNullOrEmpty(Comment))
        {
            Comment = state.SinglePattern.Description;
        }

        // Technique, counter and yarn tables are filled for every report version; the others only
        // from version 1.5 or 2.0 on, matching the gates in WriteXml.
        knittingTechniquePattern.Fill(state);
        counterTable.Fill(state);
        yarnTable.Fill(state);

        if (MachineReport.UsedVersion >= MachineReport.Version_1_5)
        {
            stitchLengthTable.Fill(state);
            mainTakeDownTable.Fill(state);
            auxTakeDownTable.Fill(state);
            beltTakeDownTable.Fill(state);
            carriageSpeedTable.Fill(state);
            cycleSwitchTable.Fill(state);
        }

        if (MachineReport.UsedVersion >= MachineReport.Version_2_0)
        {
            bobbinTable.Fill(state);
        }
    }

    /// <summary>
    /// Appends the "pattern" element to parentNode first and fills it afterwards, so the element
    /// stays attached even if a later step throws. Computer through width are always written, and a
    /// null value produces an empty element. The remaining scalars are written only when set, and
    /// the tables follow under the same version gates as Fill.
    /// </summary>
    public void WriteXml(XElement parentNode)
    {
        var element = new XElement("pattern");
        parentNode.Add(element);
        element.Add(new XElement("computer", Computer));
        element.Add(new XElement("designSystem", DesignSystem));
        element.Add(new XElement("version", Version));
        element.Add(new XElement("pathname", Pathname));
        element.Add(new XElement("patternHeight", PatternHeight));
        element.Add(new XElement("technicHeight", TechnicHeight));
        element.Add(new XElement("width", Width));

        if (!string.IsNullOrEmpty(KnittingTime))
        {
            element.Add(new XElement("knittingTime", KnittingTime));
        }

        if (KnittingTimeSeconds.HasValue)
        {
            element.Add(new XElement("knittingTimeSeconds", KnittingTimeSeconds));
        }

        if (!string.IsNullOrEmpty(OrderNumber))
        {
            element.Add(new XElement("orderNumber", OrderNumber));
        }

        if (!string.IsNullOrEmpty(MakingUpSize))
        {
            element.Add(new XElement("makingUpSize", MakingUpSize));
        }

        if (PartSize != null)
        {
            element.Add(new XElement("partSize", PartSize));
        }

        if (!string.IsNullOrEmpty(Comment))
        {
            element.Add(new XElement("comment", Comment));
        }

        // The thumbnail entry is always the fixed name preview.png, whatever the pattern.
        element.Add(new XElement("thumbnail", "preview.png"));

        knittingTechniquePattern.WriteXml(element);
        counterTable.WriteXml(element);
        yarnTable.WriteXml(element);

        // Under an older report version these tables are skipped even when they hold data, for
        // example after ReadXml.
        if (MachineReport.UsedVersion >= MachineReport.Version_1_5)
        {
            stitchLengthTable.WriteXml(element);
            mainTakeDownTable.WriteXml(element);
            auxTakeDownTable.WriteXml(element);
            beltTakeDownTable.WriteXml(element);
            carriageSpeedTable.WriteXml(element);
            cycleSwitchTable.WriteXml(element);
        }

        if (MachineReport.UsedVersion >= MachineReport.Version_2_0)
        {
            bobbinTable.WriteXml(element);
        }
    }

    /// <summary>
    /// Reads child elements until the closing "pattern" tag, matching names case-insensitively, in
    /// any order. Because reader.Read descends into every node, an element with a known name is
    /// picked up even when it is nested inside an unknown one. Empty elements are skipped and leave
    /// their value unchanged.
    /// </summary>
    public void ReadXml(XmlReader reader)
    {
        while (reader.Read())
        {
            var nodeType = reader.NodeType;

            if (nodeType == XmlNodeType.EndElement && string.Compare(reader.Name, "pattern", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                break;
            }

            if (nodeType == XmlNodeType.Element && !reader.IsEmptyElement)
            {
                switch (reader.Name)
                {
                    // Each table case replaces its field with a fresh instance before reading, so
                    // data from Fill or an earlier read is discarded rather than merged.
                    case { } name when string.Compare("knittingTechnique", name, StringComparison.InvariantCultureIgnoreCase) == 0:
                        knittingTechniquePattern = new();
                        knittingTechniquePattern.ReadXml(reader);
                        break;

                    case { } name when string.Compare("cycleSwitch", name, StringComparison.InvariantCultureIgnoreCase) == 0:
                        cycleSwitchTable = new();
                        cycleSwitchTable.ReadXml(reader);
                        break;

                    case { } name when string.Compare("counter", name, StringComparison.InvariantCultureIgnoreCase) == 0:
                        counterTable = new();
                        counterTable.ReadXml(reader);
                        break;

                    case { } name when string.Compare("yarn", name, StringComparison.InvariantCultureIgnoreCase) == 0:
                        yarnTable = new();
                        yarnTable.ReadXml(reader);
                        break;

                    case { } name when string.Compare("stitchLength", name, StringComparison.InvariantCultureIgnoreCase) == 0:
                        stitchLengthTable = new();
                        stitchLengthTable.ReadXml(reader);
                        break;

                    case { } name when string.Compare("mainTakeDown", name, StringComparison.InvariantCultureIgnoreCase) == 0:
                        mainTakeDownTable = new();
                        mainTakeDownTable.ReadXml(reader);
                        break;

                    case { } name when string.Compare("auxTakeDown", name, StringComparison.InvariantCultureIgnoreCase) == 0:
                        auxTakeDownTable = new();
                        auxTakeDownTable.ReadXml(reader);
                        break;

                    case { } name when string.Compare("beltTakeDown", name, StringComparison.InvariantCultureIgnoreCase) == 0:
                        beltTakeDownTable = new();
                        beltTakeDownTable.ReadXml(reader);
                        break;

                    case { } name when string.Compare("carriageSpeed", name, StringComparison.InvariantCultureIgnoreCase) == 0:
                        carriageSpeedTable = new();
                        carriageSpeedTable.ReadXml(reader);
                        break;

                    case { } name when string.Compare("bobbins", name, StringComparison.InvariantCultureIgnoreCase) == 0:
                        // Unlike the other tables, the bobbin table gets the reader after one
                        // extra Read. It is therefore positioned on the node after the "bobbins"
                        // start tag rather than on the element itself.
                        if (!reader.IsEmptyElement)
                        {
                            _ = reader.Read();
                            bobbinTable = new();
                            bobbinTable.ReadXml(reader);
                        }
                        break;

                    case { } name when string.Compare("computer", name, StringComparison.InvariantCultureIgnoreCase) == 0:
                        if (!reader.IsEmptyElement)
                        {
                            // Steps from the start tag to its text node and reads that text as the
                            // value.
                            _ = reader.Read();
                            Computer = reader.ReadContentAsString();
                        }
                        break;

                    case { } name when string.Compare("designSystem", name, StringComparison.InvariantCultureIgnoreCase) == 0:
                        if (!reader.IsEmptyElement)
                        {
                            _ = reader.Read();
                            DesignSystem = reader.ReadContentAsString();
                        }
                        break;

                    case { } name when string.Compare("version", name, StringComparison.InvariantCultureIgnoreCase) == 0:
                        if (!reader.IsEmptyElement)
                        {
                            _ = reader.Read();
                            Version = reader.ReadContentAsString();
                        }
                        break;

                    case { } name when string.Compare("pathname", name, StringComparison.InvariantCultureIgnoreCase) == 0:
                        if (!reader.IsEmptyElement)
                        {
                            _ = reader.Read();
                            Pathname = reader.ReadContentAsString();
                        }
                        break;

                    case { } name when string.Compare("patternHeight", name, StringComparison.InvariantCultureIgnoreCase) == 0:
                        if (!reader.IsEmptyElement)
                        {
                            _ = reader.Read();
                            // ReadContentAsInt throws if the text is not a valid integer, which
                            // aborts the whole read.
                            PatternHeight = reader.ReadContentAsInt();
                        }
                        break;

                    case { } name when string.Compare("technicHeight", name, StringComparison.InvariantCultureIgnoreCase) == 0:
                        if (!reader.IsEmptyElement)
                        {
                            _ = reader.Read();
                            TechnicHeight = reader.ReadContentAsInt();
                        }
                        break;

                    case { } name when string.Compare("width", name, StringComparison.InvariantCultureIgnoreCase) == 0:
                        if (!reader.IsEmptyElement)
                        {
                            _ = reader.Read();
                            Width = reader.ReadContentAsInt();
                        }
                        break;

                    case { } name when string.Compare("knittingTime", name, StringComparison.InvariantCultureIgnoreCase) == 0:
                        if (!reader.IsEmptyElement)
                        {
                            _ = reader.Read();
                            KnittingTime = reader.ReadContentAsString();
                        }
                        break;

                    case { } name when string.Compare("knittingTimeSeconds", name, StringComparison.InvariantCultureIgnoreCase) == 0:
                        if (!reader.IsEmptyElement)
                        {
                            _ = reader.Read();
                            KnittingTimeSeconds = reader.ReadContentAsInt();
                        }
                        break;

                    case { } name when string.Compare("orderNumber", name, StringComparison.InvariantCultureIgnoreCase) == 0:
                        if (!reader.IsEmptyElement)
                        {
                            _ = reader.Read();
                            OrderNumber = reader.ReadContentAsString();
                        }
                        break;

                    case { } name when string.Compare("makingUpSize", name, StringComparison.InvariantCultureIgnoreCase) == 0:
                        if (!reader.IsEmptyElement)
                        {
                            _ = reader.Read();
                            MakingUpSize = reader.ReadContentAsString();
                        }
                        break;

                    case { } name when string.Compare("partSize", name, StringComparison.InvariantCultureIgnoreCase) == 0:
                        if (!reader.IsEmptyElement)
                        {
                            _ = reader.Read();
                            PartSize = reader.ReadContentAsInt();
                        }
                        break;

                    case { } name when string.Compare("comment", name, StringComparison.InvariantCultureIgnoreCase) == 0:
                        if (!reader.IsEmptyElement)
                        {
                            _ = reader.Read();
                            Comment = reader.ReadContentAsString();
                        }
                        break;
                }
            }
        }
    }

    #endregion Methods
}
