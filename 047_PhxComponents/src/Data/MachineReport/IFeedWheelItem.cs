/*
 * Feed wheel entry with manufacturer, optional group, side, optional model and interface, written
 * to and read from XML.
 */
using System.Xml;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.MachineReport;

public interface IFeedWheelItem
{
    string Manufacturer { get; set; }
    ushort? Group { get; set; }
    string Side { get; set; }
    FournisseurModel? Type { get; set; }
    string Interface { get; set; }
    void WriteXml(XElement parentNode);

    void ReadXml(XmlReader reader);
}
