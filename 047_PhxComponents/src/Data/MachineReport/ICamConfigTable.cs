/*
 * Enumerable cam configuration entries, filled from technic state data and persisted as XML.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.MachineReport;

public interface ICamConfigTable : IEnumerable<ICamConfigItem>
{
    IEnumerable<ICamConfigItem> Items { get; }

    /// <summary>
    /// Maps each knitting system to a set of strings, so a duplicate entry for the same system is
    /// stored once.
    /// </summary>
    Dictionary<IControlDataEnums.KnittingSystem, HashSet<string>> CamModifictionsForSystem { get; set; }

    void Add(ICamConfigItem item);

    void Fill(ITechnicStateData state);

    void WriteXml(XElement parentNode);

    void ReadXml(XmlReader reader);
}
