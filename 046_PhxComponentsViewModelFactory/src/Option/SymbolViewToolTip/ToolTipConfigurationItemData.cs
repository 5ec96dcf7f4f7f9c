/*
 * Reads and writes one tooltip entry as an XML element holding a sort index, a category and a
 * kind. ToolTipConfigurationData.Load creates one item per child element and keeps it only when
 * Load returns true, and ToolTipConfigurationData.Save nests each item's Save output. The Type
 * value is an enum whose actual enum type depends on Category, so Category must be read before
 * Type. Save writes the attributes in the order Load needs, so its own output reads back with the
 * same values.
 */
using System;
using System.Xml.Linq;

namespace Phx.Components.ViewModelFactory.Option.SymbolViewToolTip;

/// <summary>
/// The element data.
/// </summary>
public class ToolTipConfigurationItemData
{
    /// <summary>
    /// The current version
    /// </summary>
    private VersionEnum CurrentVersion = VersionEnum.V1;

    /// <summary>
    /// Each attribute name on an item element must match one of these names exactly; any other name
    /// makes Load throw from Enum.Parse.
    /// </summary>
    private enum Properties { Version, SortIndex, Category, Type }
    private enum VersionEnum { V1 }

    /// <summary>
    /// The element name.
    /// </summary>
    private static readonly XName XmlElementName = "ToolTipConfigurationItemData";

    /// <summary>
    /// Gets or sets the category.
    /// </summary>
    /// <value>
    /// The category.
    /// </value>
    public ToolTipConfigurationCategory Category { get; set; }

    /// <summary>
    /// Gets or sets the index of the sort.
    /// </summary>
    /// <value>
    /// The index of the sort.
    /// </value>
    public ushort SortIndex { get; set; }

    /// <summary>
    /// Gets or sets the type.
    /// </summary>
    /// <value>
    /// The type.
    /// </value>
    public Enum Type { get; set; }

    /// <summary>
    /// Loads the specified element.
    /// </summary>
    /// <param name="element">The element.</param>
    /// <returns>
    /// A value indicating whether the load operation was successful.
    /// </returns>
    public bool Load(XElement element)
    {
        // An element with another name, or one without a Version attribute, is left unread and
        // Load still returns true, so the caller adds an item with default values.
        if (element.Name == ToolTipConfigurationItemData.XmlElementName)
        {
            if (element.Attribute("Version") is XAttribute version)
            {
                // Version text that is neither a name nor a number of VersionEnum throws here from
                // Enum.Parse instead of reaching the else branch.
                if ((VersionEnum)System.Enum.Parse(typeof(VersionEnum), version.Value) == VersionEnum.V1)
                {
                    // Attributes are handled in document order, which matters for how Type is
                    // decoded below.
                    foreach (var attribute in element.Attributes())
                    {
                        var currentProperty = (Properties)Enum.Parse(typeof(Properties), attribute.Name.ToString());
                        switch (currentProperty)
                        {
                            case Properties.SortIndex:
                                // ushort.Parse uses the current culture and throws on text that is
                                // not numeric or lies outside 0 to 65535.
                                this.SortIndex = ushort.Parse(attribute.Value);
                                break;

                            case Properties.Category:
                                this.Category = (ToolTipConfigurationCategory)Enum.Parse(typeof(ToolTipConfigurationCategory), attribute.Value);
                                break;

                            case Properties.Type:
                                // Type is decoded with whatever Category holds when this attribute
                                // is reached; if Category comes later in the element, the category
                                // property's default value decides instead. Save writes Category
                                // before Type, so its own output decodes correctly.
                                switch (this.Category)
                                {
                                    case ToolTipConfigurationCategory.NeedleData:
                                        if (System.Enum.TryParse<ToolTipConfigurationNeedleKind>(attribute.Value, out var needleType))
                                        {
                                            this.Type = needleType;
                                        }
                                        else
                                        {
                                            // A Type text that is neither a name nor a number of
                                            // the category's enum returns false, so the caller
                                            // drops the item and the remaining attributes are not
                                            // read.
                                            return false;
                                        }

                                        break;

                                    case ToolTipConfigurationCategory.ControlData:
                                        if (System.Enum.TryParse<ToolTipConfigurationControlKind>(attribute.Value, out var controlType))
                                        {
                                            this.Type = controlType;
                                        }
                                        else
                                        {
                                            return false;
                                        }

                                        break;

                                    case ToolTipConfigurationCategory.Drawing:
                                        if (System.Enum.TryParse<ToolTipConfigurationDrawingType>(attribute.Value, out var drawingType))
                                        {
                                            this.Type = drawingType;
                                        }
                                        else
                                        {
                                            return false;
                                        }

                                        break;
                                }

                                // Also reached for a category outside the three cases above; Type
                                // then stays unchanged and loading continues without failing.
                                break;

                            case Properties.Version:
                                // Version was already checked above, so it needs no handling here.
                                break;

                            default:
                                throw new System.NotImplementedException($"ToolTipConfigItemData don't Support Property {currentProperty}");
                        }
                    }
                }
                else
                {
                    throw new System.NotImplementedException($"ToolTipConfigItemData don't Support Version {this.CurrentVersion}");
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Saves the orientation data as XML element.
    /// </summary>
    /// <returns>The XML element.</returns>
    public XElement Save()
    {
        var element = new XElement(ToolTipConfigurationItemData.XmlElementName);

        // CurrentVersion starts as V1 and nothing in this class changes it, so the V1 layout is
        // written.
        switch (this.CurrentVersion)
        {
            case VersionEnum.V1:
                element.SetAttributeValue("Version", VersionEnum.V1);
                element.SetAttributeValue("SortIndex", this.SortIndex);
                element.SetAttributeValue("Category", this.Category);
                // SetAttributeValue stores enums by their ToString name; a null Type removes the
                // attribute, so no Type is written and a later Load leaves Type unset.
                element.SetAttributeValue("Type", this.Type);
                break;

            default:
                throw new System.NotImplementedException($"ToolTipConfigItemData don't Support Version {this.CurrentVersion}");
        }

        return element;
    }
}
