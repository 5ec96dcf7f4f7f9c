/*
 * Turns one bobbin's yarn and feeding settings into a bobbin element and reads them back from one.
 * WriteXml always writes the id attribute, the carrier key, the yarn id and the feed wheel flag.
 * Every other child is added only when its value is set or its text is non-empty, so a read leaves
 * those values at their defaults. ReadXml starts with the reader on the bobbin start tag and runs
 * to the matching end tag. It matches child names after lower-casing them, so element case does
 * not matter.
 */
using System.Globalization;
using System.Xml;
using System.Xml.Linq;

using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.MachineReport;

/// <summary>
/// One bobbin (a used yarn carrier's yarn) as a "bobbin" element whose only attribute is its id,
/// the form the bobbin table reads; values that are not set are not written, numbers with a
/// decimal point in every culture.
/// </summary>
internal class BobbinItem : IBobbinItem
{
    public ushort BobbinID { get; set; }
    public Key16 YcID { get; set; }
    public ushort YarnID { get; set; }
    public double? Length { get; set; }
    public double? PercentLength { get; set; }
    public double? PercentWeight { get; set; }
    public bool UseFeedWheel { get; set; }
    public ushort? FeedWheelGroup { get; set; }
    public FournisseurModel? FeedWheelType { get; set; }
    public int? MeasuringWheel { get; set; }
    public int? TensionerPosition { get; set; }
    public string YarnBrakeFKE { get; set; }
    public string YarnBrakeFeedWheel { get; set; }
    public string YarnBrakeTensioner { get; set; }
    public YarnQualityUnit? WeightType { get; set; }
    public double? Weight { get; set; }
    public ushort? ThreadsInYarn { get; set; }
    public string Vendor { get; set; }
    public string Producer { get; set; }
    public string Description { get; set; }

    public void WriteXml(XElement parentNode)
    {
        var element = new XElement("bobbin", new XAttribute("id", BobbinID));
        parentNode.Add(element);
        // Written as the carrier's numeric key; ReadXml rebuilds the Key16 from that number.
        element.Add(new XElement("ycId", YcID.Key));
        element.Add(new XElement("yarnId", YarnID));
        AddValue(element, "length", Length);
        AddValue(element, "lengthPercent", PercentLength);
        // Written in lower case; ReadXml parses it ignoring case, and an unknown name reads back
        // as null instead of failing.
        if (WeightType != null)
            element.Add(new XElement("weightType", WeightType.ToString().ToLower()));
        AddValue(element, "weight", Weight);
        AddValue(element, "weightPercent", PercentWeight);
        if (ThreadsInYarn != null)
            element.Add(new XElement("threadsInYarn", ThreadsInYarn));
        // Always written, as "true" or "false", both of which ReadContentAsBoolean accepts.
        element.Add(new XElement("useFeedWheel", UseFeedWheel.ToString().ToLower()));
        if (FeedWheelGroup != null)
            element.Add(new XElement("feedWheelGroup", FeedWheelGroup));
        // Written as the enum name; ReadXml parses it case-sensitively, so an unknown name or a
        // name in other case reads back as null.
        if (FeedWheelType != null)
            element.Add(new XElement("feedWheelType", FeedWheelType.ToString()));
        if (MeasuringWheel != null)
            element.Add(new XElement("measuringWheel", MeasuringWheel));
        if (TensionerPosition != null)
            element.Add(new XElement("tensionerPosition", TensionerPosition));
        AddText(element, "yarnBrakeFKE", YarnBrakeFKE);
        AddText(element, "yarnBrakeFeedWheel", YarnBrakeFeedWheel);
        AddText(element, "yarnBrakeTensioner", YarnBrakeTensioner);
        AddText(element, "producer", Producer);
        AddText(element, "vendor", Vendor);
        AddText(element, "description", Description);
    }

    /// <summary>
    /// Writes a set double with exactly two decimals and a point as separator, so 1.5 becomes
    /// "1.50" in any culture. Values are rounded to two places, so a read may not return the exact
    /// value written.
    /// </summary>
    private static void AddValue(XElement element, string name, double? value)
    {
        if (value != null)
            element.Add(new XElement(name, value.Value.ToString("0.00", NumberFormatInfo.InvariantInfo)));
    }

    /// <summary>
    /// Null and empty strings are both left out, so after a read both come back as null.
    /// </summary>
    private static void AddText(XElement element, string name, string value)
    {
        if (!string.IsNullOrEmpty(value))
            element.Add(new XElement(name, value));
    }

    /// <summary>
    /// Reads until the closing bobbin tag; the id is set by the table from the attribute.
    /// </summary>
    public void ReadXml(XmlReader reader)
    {
        // Each pass looks at one node. Only non-empty child elements carry a value; other nodes
        // and empty elements such as <length/> are passed over and leave their properties
        // unchanged.
        while (reader.Read())
        {
            if (reader.NodeType == XmlNodeType.EndElement && string.Compare(reader.Name, "bobbin", StringComparison.InvariantCultureIgnoreCase) == 0)
                break;
            if (reader.NodeType != XmlNodeType.Element || reader.IsEmptyElement)
                continue;
            // The name is taken before reader.Read() moves onto the element's text, because after
            // that move Name no longer holds the element name.
            var name = reader.Name.ToLowerInvariant();
            _ = reader.Read();
            switch (name)
            {
                case "ycid": YcID = new Key16((ushort) reader.ReadContentAsInt()); break;
                case "yarnid": YarnID = (ushort) reader.ReadContentAsInt(); break;
                case "length": Length = reader.ReadContentAsDouble(); break;
                case "lengthpercent": PercentLength = reader.ReadContentAsDouble(); break;
                case "weighttype":
                    WeightType = Enum.TryParse(reader.ReadContentAsString(), true, out YarnQualityUnit weightType) ? weightType : null;
                    break;
                case "weight": Weight = reader.ReadContentAsDouble(); break;
                case "weightpercent": PercentWeight = reader.ReadContentAsDouble(); break;
                case "threadsinyarn": ThreadsInYarn = (ushort) reader.ReadContentAsInt(); break;
                case "usefeedwheel": UseFeedWheel = reader.ReadContentAsBoolean(); break;
                case "feedwheelgroup": FeedWheelGroup = (ushort) reader.ReadContentAsInt(); break;
                case "feedwheeltype":
                    FeedWheelType = Enum.TryParse(reader.ReadContentAsString(), out FournisseurModel model) ? model : null;
                    break;
                case "measuringwheel": MeasuringWheel = reader.ReadContentAsInt(); break;
                case "tensionerposition": TensionerPosition = reader.ReadContentAsInt(); break;
                case "yarnbrakefke": YarnBrakeFKE = reader.ReadContentAsString(); break;
                case "yarnbrakefeedwheel": YarnBrakeFeedWheel = reader.ReadContentAsString(); break;
                case "yarnbraketensioner": YarnBrakeTensioner = reader.ReadContentAsString(); break;
                case "producer": Producer = reader.ReadContentAsString(); break;
                case "vendor": Vendor = reader.ReadContentAsString(); break;
                case "description": Description = reader.ReadContentAsString(); break;
            }
        }
    }
}
