/*
 * Cycle switch entry with identifier, description, current value and minimum and maximum values,
 * stored as XML.
 */
using System.Xml;
using System.Xml.Linq;

namespace Phx.Components.Data.MachineReport;

public interface ICycleSwitchItem
{
    ushort Id { get; set; }
    ushort Value { get; set; }
    ushort MinValue { get; set; }
    ushort MaxValue { get; set; }
    string Description { get; set; }

    void WriteXml(XElement parentNode);

    void ReadXml(XmlReader reader);
}
