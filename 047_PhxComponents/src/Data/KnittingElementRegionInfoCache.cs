/*
 * Keeps one colour per module region kind and converts that map to and from a compact XML string.
 * Parse reads an "rs" root whose "rg" children carry a kind attribute and a colour attribute, and
 * ToString writes the same element and attribute layout.
 */
using Phx.Components.Data.PatternData.KnittingElements;
using System.Xml.Linq;
using ModuleRegionKind = Phx.Components.Data.PatternData.KnittingElements.ModuleRegionKind;

namespace Phx.Components.Data;

public class KnittingElementRegionInfoCache
{
    private readonly Dictionary<ModuleRegionKind, DataColor> regions;

    /// <summary>
    /// The member names themselves become the element and attribute names through ToString(), so
    /// renaming a member changes the stored format.
    /// </summary>
    private enum XTagNames
    {
        rs, //regions
        rg, //region
        rgk, //regionKind
        rgc //regionColor
    }

    public KnittingElementRegionInfoCache()
    {
        regions = new Dictionary<ModuleRegionKind, DataColor>( );
    }

    public Dictionary<ModuleRegionKind, DataColor> Regions => regions;

    public void Add(ModuleRegionKind regionKind, DataColor regionColor)
    {
        // A null colour is ignored, so the map never holds null values.
        if (regionColor != null)
        {
            // The indexer assignment means a second Add for the same kind replaces its colour
            // instead of throwing.
            regions[regionKind] = regionColor;
        }
    }

    public static KnittingElementRegionInfoCache Parse(string stream)
    {
        XElement element = XElement.Parse(stream);

        // A root with another name, or one with no child elements, gives null rather than an empty
        // cache.
        if (element.Name.LocalName == XTagNames.rs.ToString( ) && element.HasElements)
        {
            KnittingElementRegionInfoCache result = new( );

            foreach (XElement child in element.Elements( ))
            {
                if (child.Name.LocalName == XTagNames.rg.ToString( ))
                {
                    ModuleRegionKind? regionKind = null;
                    DataColor? regionColor = null;
                    XAttribute? kindAttribute = child.Attribute(XTagNames.rgk.ToString( ));
                    if (kindAttribute != null && Enum.TryParse(kindAttribute.Value, out ModuleRegionKind aregionKind))
                    {
                        regionKind = aregionKind;
                    }
                    kindAttribute = child.Attribute(XTagNames.rgc.ToString( ));
                    if (kindAttribute != null)
                    {
                        regionColor = new DataColor(kindAttribute.Value);
                    }

                    // A region is skipped silently if either attribute is missing or the kind text
                    // is not a defined name.
                    if (regionKind != null && regionColor != null)
                    {
                        result.Add(regionKind.Value, regionColor);
                    }
                }
            }

            return result;
        }
        return null;
    }

    /// <summary>
    /// Wandelt den Cache in eine Zeichenkette um.
    /// </summary>
    /// <returns>
    /// Eine Zeichenkette, welche die Instanz repräsentiert.
    /// </returns>
    public override string ToString()
    {
        XElement element = new(XTagNames.rs.ToString());

        foreach (var region in regions)
        {
            XElement childElement = new(XTagNames.rg.ToString());
            childElement.SetAttributeValue(XTagNames.rgk.ToString(), region.Key);
            childElement.SetAttributeValue(XTagNames.rgc.ToString(), region.Value.ToHex());

            element.Add(childElement);
        }

        // DisableFormatting writes everything on a single line with no indentation.
        return element.ToString(SaveOptions.DisableFormatting);
    }
}
