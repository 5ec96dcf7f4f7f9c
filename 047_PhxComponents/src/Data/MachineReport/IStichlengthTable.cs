/*
 * Enumerable collection of stitch length entries, which can be extended with Add, filled from
 * technic state and persisted as XML.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.MachineReport;

public interface IStichlengthTable : IEnumerable<IStichlengthItem>
{
    IEnumerable<IStichlengthItem> Items { get; }

    /// <summary>
    /// Type uses the StitchLengthType values, while NPK and its description are optional and kept
    /// beside the items.
    /// </summary>
    StitchLengthType Type { get; set; }
    int? NPK { get; set; }
    string NPKDescription { get; set; }

    void Add(IStichlengthItem item);

    void Fill(ITechnicStateData state);

    void WriteXml(XElement parentNode);

    void ReadXml(XmlReader reader);
}
