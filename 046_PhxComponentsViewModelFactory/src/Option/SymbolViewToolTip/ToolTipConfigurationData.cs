using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace Phx.Components.ViewModelFactory.Option.SymbolViewToolTip;

/// <summary>
/// Tooltipconfiguration Item
/// </summary>
public class ToolTipConfigurationData
{
    /// <summary>
    /// The current version
    /// </summary>
    private VersionEnum CurrentVersion;

    /// <summary>
    /// First list element.
    /// </summary>
    private static readonly XName RootElementName = "ToolTipConfigurationData";

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    /// <value>
    /// The name.
    /// </value>
    public string Name { get; set; }

    /// <summary>
    /// Gets the items.
    /// </summary>
    /// <value>
    /// The items.
    /// </value>
    public IList<ToolTipConfigurationItemData> Items { get; } = new List<ToolTipConfigurationItemData>();

    /// <summary>
    /// Gets or sets the threshold numeric.
    /// </summary>
    /// <value>
    /// The threshold numeric.
    /// </value>
    public double ThresholdNumeric { get; set; }

    /// <summary>
    /// Gets or sets the type of the threshold reference.
    /// </summary>
    /// <value>
    /// The type of the threshold reference.
    /// </value>
    public ToolTipConfigurationThresholdType ThresholdReferenceType { get; set; }

    /// <summary>
    /// Gets or sets the threshold stitch.
    /// </summary>
    /// <value>
    /// The threshold stitch.
    /// </value>
    public ushort ThresholdStitch { get; set; }

    /// <summary>
    /// Gets or sets the type of the title.
    /// </summary>
    /// <value>
    /// The type of the title.
    /// </value>
    public ToolTipConfigurationTitleType TitleType { get; set; }

    /// <summary>
    /// Gets or sets the unit.
    /// </summary>
    /// <value>
    /// The unit.
    /// </value>
    public ToolTipConfigurationUnit Unit { get; set; }

    /// <summary>
    /// Loads the specified element.
    /// </summary>
    /// <param name="element">The element.</param>
    /// <returns>
    /// A value indicating whether the load operation was successful.
    /// </returns>
    public bool Load(XElement element)
    {
        // An element with another name is ignored, but true is still returned, so callers cannot
        // tell it was skipped.
        if (element.Name == ToolTipConfigurationData.RootElementName)
        {
            // Items are cleared before the version is checked, so an element with the right name
            // but no Version attribute leaves the list empty.
            this.Items.Clear();

            if (element.Attribute("Version") is XAttribute version)
            {
                // Enum.Parse throws on an unknown version name, so the else branch is reached only
                // for parseable values other than V1.
                if ((VersionEnum)System.Enum.Parse(typeof(VersionEnum), version.Value) == VersionEnum.V1)
                {
                    // all attributes (aka properties)
                    foreach (var attribute in element.Attributes())
                    {
                        // Every attribute must name a V1 property; any other name makes Enum.Parse
                        // throw, which aborts the load partway.
                        var currentProperty = (Properties)System.Enum.Parse(typeof(Properties), attribute.Name.ToString());
                        switch (currentProperty)
                        {
                            case Properties.Name:
                                this.Name = attribute.Value;
                                break;

                            case Properties.Unit:
                                this.Unit = (ToolTipConfigurationUnit)System.Enum.Parse(typeof(ToolTipConfigurationUnit), attribute.Value);
                                break;

                            case Properties.TitleType:
                                this.TitleType = (ToolTipConfigurationTitleType)System.Enum.Parse(typeof(ToolTipConfigurationTitleType), attribute.Value);
                                break;

                            case Properties.ThresholdNumeric:
                                // The threshold is parsed with invariant culture to match how it
                                // is written; text that does not parse leaves the previous value.
                                if (double.TryParse(attribute.Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out var doubleValue))
                                {
                                    this.ThresholdNumeric = doubleValue;
                                }
                                break;

                            case Properties.ThresholdStitch:
                                this.ThresholdStitch = ushort.Parse(attribute.Value);
                                break;

                            case Properties.ThresholdReferenceType:
                                this.ThresholdReferenceType = (ToolTipConfigurationThresholdType)System.Enum.Parse(typeof(ToolTipConfigurationThresholdType), attribute.Value);
                                break;

                            case Properties.Version:
                                break;

                            default:
                                throw new System.NotImplementedException($"ToolTipConfigItemData don't Support Property {currentProperty}");
                        }
                    }

                    // Each ToolTipElement
                    foreach (var childElement in element.Elements())
                    {
                        var item = new ToolTipConfigurationItemData();
                        // Items that fail to load, such as one with a type not valid for its
                        // category, are dropped without failing the whole configuration.
                        if (item.Load(childElement))
                        {
                            this.Items.Add(item);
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
        // CurrentVersion is never assigned, so it stays at its default, V1.
        var element = new XElement(ToolTipConfigurationData.RootElementName);

        switch (this.CurrentVersion)
        {
            case VersionEnum.V1:
                // Enum values are written by name, for example "V1", which is the form the
                // Enum.Parse calls in Load read back.
                element.SetAttributeValue("Version", VersionEnum.V1);
                element.SetAttributeValue("Name", this.Name);
                element.SetAttributeValue("Unit", this.Unit);
                element.SetAttributeValue("TitleType", this.TitleType);
                element.SetAttributeValue("ThresholdNumeric", this.ThresholdNumeric);
                element.SetAttributeValue("ThresholdStitch", this.ThresholdStitch);
                element.SetAttributeValue("ThresholdReferenceType", this.ThresholdReferenceType);

                foreach (var item in this.Items)
                {
                    var itemElement = item.Save();
                    element.Add(itemElement);
                }

                break;

            default:
                throw new System.NotImplementedException($"ToolTipConfigData don't Support Version {this.CurrentVersion}");
        }

        return element;
    }

    /// <summary>
    /// All Properties for version V1
    /// </summary>
    private enum Properties { Version, Name, Unit, TitleType, ThresholdNumeric, ThresholdStitch, ThresholdReferenceType }
    private enum VersionEnum { V1 }
}
