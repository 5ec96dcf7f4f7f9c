/*
 * Builds the machine section of the report from the pattern's machine data and writes and reads it
 * as an mcData element. Fill sets the type to requirement and copies the scalar machine values. It
 * then has each part fill itself from the same state. WriteXml writes the scalars first and then
 * each part as a child element in a fixed order. ReadXml replaces a part with a new instance
 * whenever its element appears, and reads scalar children in any order.
 */
using System.Xml;
using System.Xml.Linq;

using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.MachineReport;

/// <summary>
/// The machine section of the report, an "mcData" element whose first attribute is its type
/// ("requirement" or "description", the form the report reads). Fill gives the requirement: the
/// machine the knit program is made for, as the pattern's machine data describes it (the values the
/// knit program's McDb and MachineData sections take).
/// </summary>
internal class McData : IMcData
{
    /// <summary>
    /// The parts are fields so that ReadXml can swap in new instances, while the interface
    /// properties below always expose whichever instance is current.
    /// </summary>
    private Comb comb = new();
    private Presserfoot presserFoot = new();
    private Gauge gauge = new();
    private NeedleBeds needleBeds = new();
    private YarnLengthControl yarnLengthControl = new();
    private Clamp clamp = new();
    private YarnfeederTable yarnfeederTable = new();
    private CamConfigTable camConfigTable = new();
    private Tandem tandem = new();
    private FeedWheelTable feedWheelTable = new();

    public McDataType Type { get; set; }
    public string McName { get; set; }
    public int mcClass { get; set; }
    public int ComponentType { get; set; }
    public string McOsVersion { get; set; }
    public bool AuxTakeDown { get; set; }
    public bool BeltTakeDown { get; set; }
    public bool SecondTension { get; set; }
    public bool Reclaiming { get; set; }
    public IComb Comb => comb;
    public IPresserfoot PresserFoot => presserFoot;
    public IGauge Gauge => gauge;
    public INeedleBeds NeedleBeds => needleBeds;
    public IYarnLengthControl YarnLengthControl => yarnLengthControl;
    public IClamp Clamp => clamp;
    public IYarnfeederTable YarnfeederTable => yarnfeederTable;
    public ICamConfigTable CamConfigTable => camConfigTable;
    public ITandem Tandem => tandem;
    public IFeedWheelTable FeedWheelTable => feedWheelTable;

    public void Fill(ITechnicStateData state, IMachineReport parent)
    {
        var attrib = state.SinglePattern.Order.PatternCollection.MachineData.Attrib;
        Type = McDataType.Requirement;
        McName = attrib.BaseData.TypeName;
        mcClass = attrib.BaseData.ClassId;
        ComponentType = attrib.BaseData.ComponentType;
        McOsVersion = attrib.BaseData.McOsVersion;
        AuxTakeDown = attrib.AuxTakeDown.IsEnabled;
        // Belt take-down counts only when the machine has it and it is enabled; if either is false
        // the result is false.
        BeltTakeDown = attrib.BandTakeDown.IsAvailable && attrib.BandTakeDown.IsEnabled;
        SecondTension = attrib.System.IsSecondStitchLength;
        Reclaiming = attrib.System.IsReclaiming;

        comb.Fill(state);
        presserFoot.Fill(state);
        gauge.Fill(state);
        needleBeds.Fill(state);
        clamp.Fill(state);
        // Takes the bobbin numbers of its carriers from the report's pattern section.
        yarnfeederTable.Fill(state, parent);
        camConfigTable.Fill(state);
        tandem.Fill(state);
        feedWheelTable.Fill(state);
    }

    public void WriteXml(XElement parentNode)
    {
        // Lower-cased enum name; ReadXml parses it ignoring case.
        var element = new XElement("mcData", new XAttribute("type", Type.ToString().ToLower()));
        parentNode.Add(element);
        // The scalar elements are always written; a null text gives an empty element.
        element.Add(new XElement("mcName", McName));
        element.Add(new XElement("mcClass", mcClass));
        element.Add(new XElement("componentType", ComponentType));
        element.Add(new XElement("mcOsVersion", McOsVersion));
        element.Add(new XElement("auxTakeDown", AuxTakeDown.ToString().ToLower()));
        element.Add(new XElement("beltTakeDown", BeltTakeDown.ToString().ToLower()));
        element.Add(new XElement("secondTension", SecondTension.ToString().ToLower()));
        element.Add(new XElement("reclaiming", Reclaiming.ToString().ToLower()));
        comb.WriteXml(element);
        presserFoot.WriteXml(element);
        gauge.WriteXml(element);
        needleBeds.WriteXml(element);
        // Nothing fills the yarn length control; it is written once a read has given it a type.
        if (yarnLengthControl.Type != YarnLengthControlType.Undef)
            yarnLengthControl.WriteXml(element);
        clamp.WriteXml(element);
        yarnfeederTable.WriteXml(element);
        camConfigTable.WriteXml(element);
        tandem.WriteXml(element);
        feedWheelTable.WriteXml(element);
    }

    /// <summary>
    /// Reads until the closing mcData tag. The report has already read the type attribute; the type
    /// follows from which of its two sections this is.
    /// </summary>
    public void ReadXml(XmlReader reader)
    {
        // Type is set only when the reader sits on an attribute node whose text parses, ignoring
        // case, as a McDataType; otherwise it keeps its current value.
        if (reader.NodeType == XmlNodeType.Attribute && Enum.TryParse(reader.Value, true, out McDataType type))
            Type = type;
        while (reader.Read())
        {
            if (reader.NodeType == XmlNodeType.EndElement && string.Compare(reader.Name, "mcData", StringComparison.InvariantCultureIgnoreCase) == 0)
                break;
            // Only non-empty elements are handled: an empty <comb/> keeps the existing part, and
            // an empty scalar element keeps its value.
            if (reader.NodeType != XmlNodeType.Element || reader.IsEmptyElement)
                continue;
            var name = reader.Name.ToLowerInvariant();
            switch (name)
            {
                // Each part gets a new instance, so nothing from Fill or an earlier read mixes
                // with what is read. The part reads up to its own closing tag, and continue moves
                // on to the next node, skipping the scalar branch.
                case "comb": comb = new(); comb.ReadXml(reader); continue;
                case "presserfoot": presserFoot = new(); presserFoot.ReadXml(reader); continue;
                case "gauge": gauge = new(); gauge.ReadXml(reader); continue;
                case "needlebeds": needleBeds = new(); needleBeds.ReadXml(reader); continue;
                case "yarnlengthcontrol": yarnLengthControl = new(); yarnLengthControl.ReadXml(reader); continue;
                case "clamp": clamp = new(); clamp.ReadXml(reader); continue;
                case "yarnfeeder": yarnfeederTable = new(); yarnfeederTable.ReadXml(reader); continue;
                case "camconfig": camConfigTable = new(); camConfigTable.ReadXml(reader); continue;
                case "tandem": tandem = new(); tandem.ReadXml(reader); continue;
                case "feedwheel": feedWheelTable = new(); feedWheelTable.ReadXml(reader); continue;
            }
            // Reached only for scalar children; this moves onto their text before it is read.
            // Unknown names are read past and ignored.
            _ = reader.Read();
            switch (name)
            {
                case "mcname": McName = reader.ReadContentAsString(); break;
                case "mcclass": mcClass = reader.ReadContentAsInt(); break;
                case "componenttype": ComponentType = reader.ReadContentAsInt(); break;
                case "mcosversion": McOsVersion = reader.ReadContentAsString(); break;
                // Read as XML booleans, so "true", "false", "1" and "0" are accepted.
                case "auxtakedown": AuxTakeDown = reader.ReadContentAsBoolean(); break;
                case "belttakedown": BeltTakeDown = reader.ReadContentAsBoolean(); break;
                case "secondtension": SecondTension = reader.ReadContentAsBoolean(); break;
                case "reclaiming": Reclaiming = reader.ReadContentAsBoolean(); break;
            }
        }
    }
}
