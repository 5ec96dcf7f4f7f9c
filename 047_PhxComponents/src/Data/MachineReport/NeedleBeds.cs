/*
 * Describes the machine's needle beds for the machine report and moves that description in and out
 * of XML. Fill copies the bed count, width, gauge needle count and divisibility from the pattern's
 * machine attributes and builds one item per bed. WriteXml writes the scalar values and then the
 * items sorted by bed type. ReadXml rebuilds the same state from a reader inside the needleBeds
 * element. Items are kept in a dictionary keyed by bed type, so each type appears at most once.
 */
using System.Globalization;
using System.Xml;
using System.Xml.Linq;

using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.MachineReport;

/// <summary>
/// The machine's needle beds as a "needleBeds" element: their count, the bed width in inches and in
/// needles, whether the additional beds can be split, and one item per bed (front and rear, the
/// additional beds on a four-bed machine) that racks when its racking maximum is above zero.
/// </summary>
internal class NeedleBeds : INeedleBeds
{
    /// <summary>
    /// Assigning a type that is already present replaces its item. The write order comes from
    /// sorting the keys, not from the order of insertion.
    /// </summary>
    private readonly Dictionary<NeedleBedType, INeedleBedItem> beds = [];

    public int Count { get; set; }
    public double WidthInInch { get; set; }
    public int WidthInNeedle { get; set; }
    public bool IsSplitable { get; set; }

    /// <summary>
    /// A bed type the machine does not have gives null.
    /// </summary>
    public INeedleBedItem this[NeedleBedType nb]
    {
        get => beds.TryGetValue(nb, out var item) ? item : null;
        set => beds[nb] = value;
    }

    public void Fill(ITechnicStateData state)
    {
        var attrib = state.SinglePattern.Order.PatternCollection.MachineData.Attrib;
        var needleBed = attrib.NeedleBed;
        Count = needleBed.Count;
        WidthInInch = needleBed.Width;
        WidthInNeedle = attrib.Gauges.NeedleCount;
        IsSplitable = needleBed.IsAdditionalBedDivisible;
        // Racking needs a maximum above zero. A maximum of 0 or below gives a bed that does not
        // rack.
        this[NeedleBedType.Front] = new NeedleBedItem { Type = NeedleBedType.Front, Racking = needleBed.MaxRackFront > 0 };
        this[NeedleBedType.Rear] = new NeedleBedItem { Type = NeedleBedType.Rear, Racking = needleBed.MaxRackRear > 0 };
        // Only a count of exactly 4 adds the two additional beds. Fill never removes items, so
        // additional beds added by an earlier fill stay in place.
        if (needleBed.Count == 4)
        {
            this[NeedleBedType.AuxFront] = new NeedleBedItem { Type = NeedleBedType.AuxFront, Splitable = IsSplitable, Racking = needleBed.MaxRackAdditionalBedFront > 0 };
            this[NeedleBedType.AuxRear] = new NeedleBedItem { Type = NeedleBedType.AuxRear, Splitable = IsSplitable, Racking = needleBed.MaxRackAdditionalBedRear > 0 };
        }
    }

    public void WriteXml(XElement parentNode)
    {
        var element = new XElement("needleBeds");
        parentNode.Add(element);
        element.Add(new XElement("count", Count));
        // Invariant formatting always writes a dot, so 50.5 becomes "50.5" under any culture,
        // which ReadContentAsDouble reads back.
        element.Add(new XElement("widthInInch", WidthInInch.ToString(NumberFormatInfo.InvariantInfo)));
        element.Add(new XElement("widthInNeedle", WidthInNeedle));
        // Lowered to "true" or "false", the form ReadContentAsBoolean accepts. bool.ToString alone
        // gives "True".
        element.Add(new XElement("splitable", IsSplitable.ToString().ToLower()));
        foreach (var item in beds.OrderBy(e => e.Key))
            item.Value.WriteXml(element);
    }

    public void ReadXml(XmlReader reader)
    {
        while (reader.Read())
        {
            if (reader.NodeType == XmlNodeType.EndElement && string.Compare(reader.Name, "needleBeds", StringComparison.InvariantCultureIgnoreCase) == 0)
                break;
            if (reader.NodeType != XmlNodeType.Element)
                continue;
            var name = reader.Name.ToLowerInvariant();
            if (name == "needlebed")
            {
                var item = new NeedleBedItem();
                item.ReadXml(reader);
                this[item.Type] = item;
                continue;
            }
            // An empty element has no text, so the matching property keeps its current value.
            if (reader.IsEmptyElement)
                continue;
            // Moves from the start tag onto its text, so the ReadContentAs calls below read the
            // value.
            _ = reader.Read();
            switch (name)
            {
                case "count": Count = reader.ReadContentAsInt(); break;
                case "widthininch": WidthInInch = reader.ReadContentAsDouble(); break;
                case "widthinneedle": WidthInNeedle = reader.ReadContentAsInt(); break;
                case "splitable": IsSplitable = reader.ReadContentAsBoolean(); break;
            }
        }
    }
}
