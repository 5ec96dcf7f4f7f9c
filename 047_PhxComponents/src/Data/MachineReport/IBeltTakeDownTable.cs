/*
 * Enumerable collection of belt take-down entries, which can be extended with Add, filled from
 * technic state data and persisted as XML.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.MachineReport;

public interface IBeltTakeDownTable : IEnumerable<IBeltTakeDownItem>
{
    IEnumerable<IBeltTakeDownItem> Items { get; }

    void Add(IBeltTakeDownItem item);

    void Fill(ITechnicStateData state);

    void WriteXml(XElement parentNode);

    void ReadXml(XmlReader reader);
}
