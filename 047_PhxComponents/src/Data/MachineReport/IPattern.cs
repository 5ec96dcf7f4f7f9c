/*
 * Pattern section of the machine report, grouping the counter, bobbin, stitch length, take-down,
 * carriage speed and cycle switch tables and the technique pattern with descriptive values such as
 * order number, sizes and dimensions; Fill populates it from technic state, and WriteXml and
 * ReadXml persist it.
 */
using System.Xml;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.MachineReport;

public interface IPattern
{
    ICounterTable CounterTable { get; }
    IKnittingTechniquePattern KnittingTechniquePattern { get; }
    IBobbinTable BobbinTable { get; }
    IStichlengthTable StichlengthTable { get; }
    IMainTakeDownTable MainTakeDownTable { get; }
    IAuxTakeDownTable AuxTakeDownTable { get; }
    IBeltTakeDownTable BeltTakeDownTable { get; }
    ICarriageSpeedTable CarriageSpeedTable { get; }
    ICycleSwitchTable CycleSwitchTable { get; }

    string Comment { get; set; }
    string Computer { get; set; }
    string DesignSystem { get; set; }
    string KnittingTime { get; set; }
    /// <summary>
    /// Knitting time is held both as a string and as an optional number of seconds.
    /// </summary>
    int? KnittingTimeSeconds { get; set; }
    string MakingUpSize { get; set; }
    string OrderNumber { get; set; }
    int? PartSize { get; set; }
    string Pathname { get; set; }
    int? PatternHeight { get; set; }
    int? TechnicHeight { get; set; }
    string Version { get; set; }
    int? Width { get; set; }


    void Fill(ITechnicStateData state);

    void WriteXml(XElement parentNode);

    void ReadXml(XmlReader reader);
}
