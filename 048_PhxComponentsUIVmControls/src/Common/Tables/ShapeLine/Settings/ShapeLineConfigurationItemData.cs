/*
 * Stores one column's visibility for the shape line settings and reads or writes it as a versioned
 * XML element; these elements are the children of ShapeLineConfigurationDataViewModel's root.
 */
using System.Xml.Linq;

namespace Phx.Components.UI.VmControls.Common.Tables.ShapeLine.Settings;

public class ShapeLineConfigurationItemData
{
    private enum VersionEnum
    {
        V1,
    }

    private enum Properties
    {
        Version,
        ColumnIdentifier,
        IsVisible,
    }

    private static readonly XName XmlElementName = "ShapeLineConfigurationItemData";

    private VersionEnum CurrentVersion = VersionEnum.V1;

    internal TableShapeLineControlViewModelBase.ShapeLineColumns ColumnIdentifier { get; set; }

    public bool IsVisible { get; set; }

    public bool Load(XElement element)
    {
        // Other element names leave the object untouched and return true.
        if (element.Name == XmlElementName)
        {
            // Reading Value throws if the Version attribute is missing.
            VersionEnum rootVersion = (VersionEnum)Enum.Parse(typeof(VersionEnum), element.Attribute("Version")!.Value);

            switch (rootVersion)
            {
                case VersionEnum.V1:

                    foreach (var xAttribute in element.Attributes())
                    {
                        // Each attribute name must be a Properties member, or Enum.Parse throws.
                        var property = (Properties)Enum.Parse(typeof(Properties), xAttribute.Name.ToString());
                        switch (property)
                        {
                            case Properties.IsVisible:
                                // bool.Parse throws on any text other than true or false in any
                                // case, unlike the TryParse used for ShowAttributes.
                                this.IsVisible = bool.Parse(xAttribute.Value);
                                break;
                            case Properties.ColumnIdentifier:
                                // An unreadable column name makes Load return false at once, so
                                // the caller discards this item even if IsVisible was already
                                // read.
                                if (Enum.TryParse(xAttribute.Value, out TableShapeLineControlViewModelBase.ShapeLineColumns colIdentifier))
                                {
                                    this.ColumnIdentifier = colIdentifier;
                                }
                                else
                                {
                                    return false;
                                }

                                break;
                            case Properties.Version:
                                break;
                            default:
                                throw new NotImplementedException($"LayoutConfigurationItemData don't Support Property {property}");
                        }
                    }
                    break;
                default:
                    throw new NotImplementedException($"LayoutConfigurationItemData don't Support Version {this.CurrentVersion}");
            }
        }
        return true;
    }

    public XElement Save()
    {
        XElement rt = new(XmlElementName);
        switch (this.CurrentVersion)
        {
            case VersionEnum.V1:
                rt.SetAttributeValue("Version", VersionEnum.V1);
                // Written as the enum member name, which Enum.TryParse in Load reads back.
                rt.SetAttributeValue("ColumnIdentifier", this.ColumnIdentifier);
                rt.SetAttributeValue("IsVisible", this.IsVisible);
                break;
            default:
                throw new NotImplementedException($"LayoutConfigurationItemData don't Support Version {this.CurrentVersion}");
        }
        return rt;
    }
}
