/*
 * Enumerable collection of cycle switch entries, which can be extended with Add, filled from
 * technic state and persisted as XML.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.MachineReport;

public interface ICycleSwitchTable : IEnumerable<ICycleSwitchItem>
{
    IEnumerable<ICycleSwitchItem> Items { get; }

    void Add(ICycleSwitchItem item);

    void Fill(ITechnicStateData state);

    void WriteXml(XElement parentNode);

    void ReadXml(XmlReader reader);
}
