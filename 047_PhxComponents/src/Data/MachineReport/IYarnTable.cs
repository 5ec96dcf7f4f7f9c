/*
 * Enumerable yarn collection with total length and weight, filled from technic state and persisted
 * as XML.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.MachineReport;

public interface IYarnTable : IEnumerable<IYarnItem>
{
    IEnumerable<IYarnItem> Items { get; }
    double TotalLength { get; set; }
    double TotalWeight { get; set; }

    void Add(IYarnItem item);

    void Fill(ITechnicStateData state);

    void WriteXml(XElement parentNode);

    void ReadXml(XmlReader reader);
}
