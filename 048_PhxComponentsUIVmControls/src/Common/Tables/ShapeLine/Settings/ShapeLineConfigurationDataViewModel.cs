/*
 * Holds shape line table settings, a ShowAttributes flag plus a list of
 * ShapeLineConfigurationItemData entries, and converts them to and from an XML element. Save
 * writes a versioned root element with each item's element as a child. Load reads the same shape
 * back and passes each child to the item's own Load.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Common.Tables.ShapeLine.Settings;

public class ShapeLineConfigurationDataViewModel : BindingBase
{
    private enum VersionEnum
    {
        V1,
    }

    private enum Properties
    {
        Version,
        ShowAttributes,
    }

    private static readonly XName RootElementName = "ShapeLineConfigurationData";

    /// <summary>
    /// Selects the format Save writes; V1 is the only member.
    /// </summary>
    private VersionEnum CurrentVersion = VersionEnum.V1;

    private bool showAttributes = false;

    public bool ShowAttributes
    {
        get => showAttributes;
        set
        {
            // Change notification fires only when the value actually changes.
            if (this.ShowAttributes != value)
            {
                showAttributes = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Load appends here without clearing, so loading into an already filled instance adds to the
    /// existing entries.
    /// </summary>
    public IList<ShapeLineConfigurationItemData> Items { get; } = new List<ShapeLineConfigurationItemData>();

    public bool Load(XElement element)
    {
        // An element with another name is ignored, and Load still returns true.
        if (element.Name == RootElementName)
        {
            // The Version attribute is required: reading Value throws when it is missing, and
            // Enum.Parse throws for a name that is not in VersionEnum.
            VersionEnum rootVersion = (VersionEnum)Enum.Parse(typeof(VersionEnum), element.Attribute("Version")!.Value);

            switch (rootVersion)
            {
                case VersionEnum.V1:
                    foreach (var xAttribute in element.Attributes())
                    {
                        // Every attribute name, Version included, must be a Properties member, or
                        // Enum.Parse throws.
                        var property = (Properties)Enum.Parse(typeof(Properties), xAttribute.Name.ToString());
                        switch (property)
                        {
                            case Properties.ShowAttributes:
                                // bool.TryParse ignores case, so "true" and "TRUE" both work; an
                                // unreadable value leaves ShowAttributes as it was.
                                if (bool.TryParse(xAttribute.Value.ToUpper(), out var propValue))
                                {
                                    this.ShowAttributes = propValue;
                                }
                                break;
                            case Properties.Version:
                                break;
                            default:
                                throw new NotImplementedException($"LayoutConfigurationData don't Support Property {property}");
                        }
                    }

                    foreach (XElement xElement in element.Elements())
                    {
                        ShapeLineConfigurationItemData itemData = new();
                        // Items whose Load returns false, such as one with an unknown column name,
                        // are dropped.
                        if (itemData.Load(xElement))
                        {
                            this.Items.Add(itemData);
                        }
                    }
                    break;
                default:
                    throw new NotImplementedException($"LayoutConfigurationData don't Support Version {this.CurrentVersion}");
            }
        }
        return true;
    }

    public XElement Save()
    {
        XElement rt = new(RootElementName);
        switch (this.CurrentVersion)
        {
            case VersionEnum.V1:
                // The enum is written by its name, V1, which is the text Load parses back; the
                // bool is written as true or false.
                rt.SetAttributeValue("Version", VersionEnum.V1);
                rt.SetAttributeValue("ShowAttributes", this.ShowAttributes);
                foreach (ShapeLineConfigurationItemData item in this.Items)
                {
                    XElement itemElement = item.Save();
                    rt.Add(itemElement);
                }
                break;
            default:
                throw new NotImplementedException($"LayoutConfigurationData don't Support Version {this.CurrentVersion}");
        }
        return rt;
    }
}
