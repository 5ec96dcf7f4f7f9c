/*
 * Mutable list of presser foot types, filled from technic state and stored as XML.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.MachineReport;

public interface IPresserfoot
{
    List<PresserFootType> PresserFoot { get; set; }

    void Fill(ITechnicStateData state);

    void WriteXml(XElement parentNode);

    void ReadXml(XmlReader reader);
}
