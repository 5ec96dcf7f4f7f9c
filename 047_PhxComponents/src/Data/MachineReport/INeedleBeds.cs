/*
 * Needle bed summary with count, width and a splitable flag, filled from technic state and stored
 * as XML.
 */
using System.Xml;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.MachineReport;

public interface INeedleBeds
{
    int Count { get; set; }
    double WidthInInch { get; set; }
    int WidthInNeedle { get; set; }
    bool IsSplitable { get; set; }
    /// <summary>
    /// Indexed by needle bed type, giving one item for each kind of bed.
    /// </summary>
    INeedleBedItem this[NeedleBedType nb] { get; set; }

    void Fill(ITechnicStateData state);

    void WriteXml(XElement parentNode);

    void ReadXml(XmlReader reader);
}
