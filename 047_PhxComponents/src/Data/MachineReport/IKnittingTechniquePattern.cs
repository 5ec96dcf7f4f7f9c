/*
 * Read-only ordered list of knitting technique pattern flags that grows only through Add,
 * persisted as XML.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;

namespace Phx.Components.Data.MachineReport;

public interface IKnittingTechniquePattern
{
    IReadOnlyList<KnittingTechniquePatternEnum> Items { get; }
    void Add(KnittingTechniquePatternEnum item);

    void WriteXml(XElement parentNode);

    void ReadXml(XmlReader reader);
}
