/*
 * Knitting technique entry pairing an integer id with combinable cam flags, stored as XML.
 */
using System.Xml;
using System.Xml.Linq;

namespace Phx.Components.Data.MachineReport;

public interface IKnittingTechniqueItem
{
    int Id { get; set; }
    KnittingTechniqueCam Technique { get; set; }
    void WriteXml(XElement parentNode);

    void ReadXml(XmlReader reader);
}
