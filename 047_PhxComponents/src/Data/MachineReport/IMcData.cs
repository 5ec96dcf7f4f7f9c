/*
 * Machine data whose Type marks it as requirement or description; it combines flags for auxiliary
 * take-down, belt take-down, second tension and reclaiming with sections such as needle beds,
 * gauge, cam configuration and yarn feeders, all filled from technic state and stored as XML.
 */
using System.Xml;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.MachineReport;

public interface IMcData
{
    McDataType Type { get; set; }
    string McName { get; set; }
    int mcClass { get; set; }
    int ComponentType { get; set; }
    string McOsVersion { get; set; }
    bool AuxTakeDown { get; set; }
    bool BeltTakeDown { get; set; }
    bool SecondTension { get; set; }
    bool Reclaiming { get; set; }
    IComb Comb { get; }
    IPresserfoot PresserFoot { get; }
    IGauge Gauge { get; }
    INeedleBeds NeedleBeds { get; }
    IYarnLengthControl YarnLengthControl { get; }
    IClamp Clamp { get; }
    IYarnfeederTable YarnfeederTable { get; }
    ICamConfigTable CamConfigTable { get; }
    ITandem Tandem { get; }
    IFeedWheelTable FeedWheelTable { get; }

    /// <summary>
    /// Fill also receives the owning report, as the yarn feeder table's Fill does, which other
    /// sections here do not.
    /// </summary>
    void Fill(ITechnicStateData state, IMachineReport parent);

    void WriteXml(XElement parentNode);

    void ReadXml(XmlReader reader);
}
