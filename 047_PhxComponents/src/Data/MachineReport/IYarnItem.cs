/*
 * Yarn entry keyed by yarn and feeder number, with an optional weight unit and weight, length and
 * percentage shares, plus description, producer and vendor, all written to and read from XML.
 */
using System.Xml;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.MachineReport;

public interface IYarnItem
{
    ushort YarnKey { get; set; }
    ushort YarnFeederName { get; set; }
    YarnQualityUnit? WeightType { get; set; }
    double? Weight { get; set; }
    double? PercentWeight { get; set; }
    double? Length { get; set; }
    double? PercentLength { get; set; }
    string Description { get; set; }
    string Producer { get; set; }
    string Vendor { get; set; }

    void WriteXml(XElement parentNode);

    void ReadXml(XmlReader reader);
}
