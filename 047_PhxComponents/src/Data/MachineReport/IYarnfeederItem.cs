/*
 * Yarn feeder with id, type, start position flags and linked bobbin IDs, holding an enumerable
 * list of its yarn entries and stored as XML.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.Machine;

namespace Phx.Components.Data.MachineReport;

public interface IYarnfeederItem : IEnumerable<IYarnfeederYarnItem>
{
    int Id { get; set; }
    YcType Type { get; set; }
    string Description { get; set; }
    /// <summary>
    /// Uses the same list type that the bobbin table's GetBobbinIDs returns.
    /// </summary>
    List<int> BobbinIDs { get; set; }
    bool IsStartPosLeft { get; set; }
    bool IsStartPosRight { get; set; }
    IEnumerable<IYarnfeederYarnItem> Items { get; }
    void Add(IYarnfeederYarnItem item);

    void WriteXml(XElement parentNode);

    void ReadXml(XmlReader reader);
}
