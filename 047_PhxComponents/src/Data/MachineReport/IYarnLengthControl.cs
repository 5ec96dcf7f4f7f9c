/*
 * Yarn length control type with left and right counts, stored as XML.
 */
using System.Xml;
using System.Xml.Linq;

namespace Phx.Components.Data.MachineReport;

public interface IYarnLengthControl
{
    YarnLengthControlType Type { get; set; }
    int CountLeft { get; set; }
    int CountRight { get; set; }

    void WriteXml(XElement parentNode);

    void ReadXml(XmlReader reader);
}
