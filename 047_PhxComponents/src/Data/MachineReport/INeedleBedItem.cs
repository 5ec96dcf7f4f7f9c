/*
 * Needle bed entry with its type and splitable and racking flags, stored as XML.
 */
using System.Xml;
using System.Xml.Linq;

namespace Phx.Components.Data.MachineReport;

public interface INeedleBedItem
{
    NeedleBedType Type { get; set; }
    bool Splitable { get; set; }
    bool Racking { get; set; }

    void WriteXml(XElement parentNode);

    void ReadXml(XmlReader reader);
}
