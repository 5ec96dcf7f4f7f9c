/*
 * Gauge given as needle and hook strings, filled from technic state and stored as XML.
 */
using System.Xml;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.MachineReport;

public interface IGauge
{
    string Needle { get; set; }
    string Hook { get; set; }

    void Fill(ITechnicStateData state);

    void WriteXml(XElement parentNode);

    void ReadXml(XmlReader reader);
}
