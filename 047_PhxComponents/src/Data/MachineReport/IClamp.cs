/*
 * Clamp settings with left and right integer values and an every-second flag, filled from technic
 * state and stored as XML.
 */
using System.Xml;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.MachineReport;

public interface IClamp
{
    int Left { get; set; }
    int Right { get; set; }
    bool EverySecond { get; set; }

    void Fill(ITechnicStateData state);

    void WriteXml(XElement parentNode);

    void ReadXml(XmlReader reader);
}
