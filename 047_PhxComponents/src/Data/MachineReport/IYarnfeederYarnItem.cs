/*
 * Settings for one yarn on a yarn feeder: feed wheel use, group, model and technique, measuring
 * wheel, tensioner, yarn brakes, count, identifier and threading side, all stored as XML.
 */
using System.Xml;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.MachineReport;

public interface IYarnfeederYarnItem
{
    int YarnId { get; set; }

    /// <summary>
    /// These nullable flags let a value be missing rather than false, unlike UseFeedWheel on bobbin
    /// items.
    /// </summary>
    bool? UseFeedWheel { get; set; }

    bool? FeedWheelDeviation { get; set; }

    FeedWheelTechnicType? FeedWheelTechnicType { get; set; }

    int? FeedWheelGroup { get; set; }

    FournisseurModel? FeedWheelName { get; set; }

    int? MeasuringWheel { get; set; }

    int? TensionerPosition { get; set; }

    string YarnBrakeFKE { get; set; }

    string YarnBrakeFeedWheel { get; set; }

    string YarnBrakeTensioner { get; set; }

    int? YarnCount { get; set; }

    string YarnIdentifier { get; set; }

    string YarnThreadingSide { get; set; }

    string Description { get; set; }

    void WriteXml(XElement parentNode);

    void ReadXml(XmlReader reader);
}
