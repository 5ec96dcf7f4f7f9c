/*
 * Main take-down entry with a fixed WMF value, optional WM limits and a description, stored as
 * XML.
 */
using System.Xml;
using System.Xml.Linq;

namespace Phx.Components.Data.MachineReport;

public interface IMainTakeDownItem
{
    ushort WMF { get; set; }
    ushort? WM { get; set; }
    ushort? WMmin { get; set; }
    ushort? WMmax { get; set; }
    ushort? WMNmin { get; set; }
    ushort? WMNmax { get; set; }
    string Description { get; set; }

    void WriteXml(XElement parentNode);

    void ReadXml(XmlReader reader);
}
