/*
 * Comb type for the machine data, filled from technic state and stored as XML.
 */
using System.Xml;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.MachineReport;

public interface IComb
{
    CombType Type { get; set; }

    void Fill(ITechnicStateData state);

    void WriteXml(XElement parentNode);

    void ReadXml(XmlReader reader);
}
