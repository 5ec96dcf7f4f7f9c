/*
 * Enumerable yarn feeder collection persisted as XML; Fill takes technic state and the owning
 * report.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.MachineReport;

public interface IYarnfeederTable : IEnumerable<IYarnfeederItem>
{
    IEnumerable<IYarnfeederItem> Items { get; }

    void Add(IYarnfeederItem item);

    void Fill(ITechnicStateData state, IMachineReport parent);

    void WriteXml(XElement parentNode);

    void ReadXml(XmlReader reader);
}
