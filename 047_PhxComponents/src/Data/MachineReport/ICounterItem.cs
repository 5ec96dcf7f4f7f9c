/*
 * Counter entry with identifier, description, current value and minimum and maximum values, stored
 * as XML.
 */
using System.Xml;
using System.Xml.Linq;

namespace Phx.Components.Data.MachineReport;

public interface ICounterItem
{
    ushort Id { get; set; }
    string Description { get; set; }
    ushort MaxValue { get; set; }
    ushort MinValue { get; set; }
    ushort Value { get; set; }

    void WriteXml(XElement parentNode);

    void ReadXml(XmlReader reader);
}
