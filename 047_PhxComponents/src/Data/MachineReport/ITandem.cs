/*
 * Tandem mode and coupling width, filled from technic state and stored as XML.
 */
using System.Xml;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.MachineReport;

public interface ITandem
{
    TandemMode Mode { get; set; }
    double CouplingWidth { get; set; }

    void Fill(ITechnicStateData state);

    void WriteXml(XElement parentNode);

    void ReadXml(XmlReader reader);
}
