/*
 * Enumerable bobbin collection with a total length, filled from technic state data and persisted
 * as XML.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.MachineReport;

public interface IBobbinTable : IEnumerable<IBobbinItem>
{
    IEnumerable<IBobbinItem> Items { get; }

    void Add(IBobbinItem item);

    double TotalLength { get; set; }

    void Fill(ITechnicStateData state);

    /// <summary>
    /// Returns the bobbin IDs matching the given ycKey as a mutable list.
    /// </summary>
    List<int> GetBobbinIDs(Key16 ycKey);

    void WriteXml(XElement parentNode);

    void ReadXml(XmlReader reader);
}
