/*
 * Describes one bobbin: the yarn carrier key and yarn it belongs to, its share of length and
 * weight, and optional feed wheel, tensioner and yarn brake settings, all readable and writable as
 * XML.
 */
using System.Xml;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.MachineReport;

public interface IBobbinItem
{
    ushort BobbinID { get; set; }
    Key16 YcID { get; set; }
    ushort YarnID { get; set; }
    double? Length { get; set; }
    double? PercentLength { get; set; }
    double? PercentWeight { get; set; }
    /// <summary>
    /// UseFeedWheel cannot be null, but the feed wheel group and type beside it can, so they may be
    /// missing even when it is set.
    /// </summary>
    bool UseFeedWheel { get; set; }
    ushort? FeedWheelGroup { get; set; }
    FournisseurModel? FeedWheelType { get; set; }
    int? MeasuringWheel { get; set; }
    int? TensionerPosition { get; set; }
    string YarnBrakeFKE { get; set; }
    string YarnBrakeFeedWheel { get; set; }
    string YarnBrakeTensioner { get; set; }
    YarnQualityUnit? WeightType { get; set; }
    double? Weight { get; set; }
    ushort? ThreadsInYarn { get; set; }
    string Vendor { get; set; }
    string Producer { get; set; }
    string Description { get; set; }
    void WriteXml(XElement parentNode);

    void ReadXml(XmlReader reader);
}
