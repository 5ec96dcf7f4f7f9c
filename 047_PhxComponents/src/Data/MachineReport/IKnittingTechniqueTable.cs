/*
 * Enumerable collection of knitting technique entries that grows through Add and is persisted as
 * XML.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;

namespace Phx.Components.Data.MachineReport;

public interface IKnittingTechniqueTable : IEnumerable<IKnittingTechniqueItem>
{
    IEnumerable<IKnittingTechniqueItem> Items { get; }

    void Add(IKnittingTechniqueItem item);

    void WriteXml(XElement parentNode);

    void ReadXml(XmlReader reader);
}
