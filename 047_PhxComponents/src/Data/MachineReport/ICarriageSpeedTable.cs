/*
 * Enumerable carriage speed entries, filled from technic state data and persisted as XML.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.MachineReport;

public interface ICarriageSpeedTable : IEnumerable<ICarriageSpeedItem>
{
    /// <summary>
    /// Five fixed ushort values kept beside the item list and set independently of Add.
    /// </summary>
    ushort MSECI { get; set; }
    ushort MSECC { get; set; }
    ushort MSECNPJ { get; set; }
    ushort MSECK { get; set; }
    ushort MSECKrows { get; set; }

    IEnumerable<ICarriageSpeedItem> Items { get; }

    void Add(ICarriageSpeedItem item);

    void Fill(ITechnicStateData state);

    void WriteXml(XElement parentNode);

    void ReadXml(XmlReader reader);
}
