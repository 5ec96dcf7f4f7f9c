/*
 * Holds the saved layout of one tool window (open and floating state, position, size, two flags
 * and a height) and moves it to and from the attributes of an XML element. Save stamps a "V1"
 * version attribute beside the values, and Load reads an element only when that attribute is
 * exactly "V1", so the two methods must change together. Any attribute that is missing leaves its
 * property at the current value.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Xml.Linq;
using Phx.Components.ViewModelFactory.Option.ViewOption;

namespace Phx.Components.ViewModelFactory.Option.FileOption;

public class ToolWindowLayoutInfo : IToolWindowLayoutInfo
{
    public bool IsOpen { get; set; } = false;
    public Point Position { get; set; }
    public Size Size { get; set; }
    public bool IsFloating { get; set; } = false;
    public bool WasTableColorParameterExpanded { get; set; } = false;
    public bool WasYarnMeasureWheelVisible { get; set; } = false;
    public double YcControlHeight { get; set; }

    /// <summary>
    /// Member names double as the XML attribute names, so renaming a member changes the stored
    /// format and stops older saved elements from loading.
    /// </summary>
    private enum ToolWindowLayoutInfoProperties
    {
        Version,
        IsOpen,
        Position,
        Size,
        IsFloating,
        WasTableColorParameterExpanded,
        WasYarnMeasureWheelVisible,
        YcControlHeight,
    }

    /// <summary>
    /// Writes every property onto the caller's element and returns that same element.
    /// SetAttributeValue replaces an attribute with the same name, so saving twice into one element
    /// adds no duplicates. Position and Size are stored in their string form, which ParseToPoint
    /// and ParseToSize must be able to read back in Load.
    /// </summary>
    public XElement Save(XElement e)
    {
        e.SetAttributeValue(ToolWindowLayoutInfoProperties.Version.ToString(), "V1");
        e.SetAttributeValue(ToolWindowLayoutInfoProperties.IsOpen.ToString(), IsOpen);
        e.SetAttributeValue(ToolWindowLayoutInfoProperties.Position.ToString(), Position);
        e.SetAttributeValue(ToolWindowLayoutInfoProperties.Size.ToString(), Size);
        e.SetAttributeValue(ToolWindowLayoutInfoProperties.IsFloating.ToString(), IsFloating);
        e.SetAttributeValue(ToolWindowLayoutInfoProperties.WasTableColorParameterExpanded.ToString(), WasTableColorParameterExpanded);
        e.SetAttributeValue(ToolWindowLayoutInfoProperties.WasYarnMeasureWheelVisible.ToString(), WasYarnMeasureWheelVisible);
        e.SetAttributeValue(ToolWindowLayoutInfoProperties.YcControlHeight.ToString(), YcControlHeight);
        return e;
    }

    /// <summary>
    /// Returns false without changing anything when Version is missing or not "V1". Otherwise it
    /// applies each recognised attribute and returns true; attributes with unknown names, and
    /// Version itself, match no case and are skipped.
    /// </summary>
    public bool Load(XElement element)
    {
        string? toolWindowLayoutInfoVersion =
            element.Attribute(ToolWindowLayoutInfoProperties.Version.ToString())?.Value;

        if (toolWindowLayoutInfoVersion == null)
        {
            return false;
        }

        if (toolWindowLayoutInfoVersion == "V1")
        {
            foreach (XAttribute xAttribute in element.Attributes())
            {
                // Name.ToString() puts a namespace in braces before a qualified name, so only
                // unqualified attribute names can match a member.
                if (Enum.TryParse(xAttribute.Name.ToString(), out ToolWindowLayoutInfoProperties propertyName))
                {
                    switch (propertyName)
                    {
                        case ToolWindowLayoutInfoProperties.IsOpen:
                            IsOpen = bool.Parse(xAttribute.Value);
                            break;
                        case ToolWindowLayoutInfoProperties.Position:
                            Position = xAttribute.Value.ParseToPoint();
                            break;
                        case ToolWindowLayoutInfoProperties.Size:
                            Size = xAttribute.Value.ParseToSize();
                            break;
                        case ToolWindowLayoutInfoProperties.IsFloating:
                            IsFloating = bool.Parse(xAttribute.Value);
                            break;
                        case ToolWindowLayoutInfoProperties.WasTableColorParameterExpanded:
                            WasTableColorParameterExpanded = bool.Parse(xAttribute.Value);
                            break;
                        case ToolWindowLayoutInfoProperties.WasYarnMeasureWheelVisible:
                            WasYarnMeasureWheelVisible = bool.Parse(xAttribute.Value);
                            break;
                        case ToolWindowLayoutInfoProperties.YcControlHeight:
                            // Parsed with the invariant culture, so "1.5E2" gives 150 in any
                            // locale. A value that fails to parse is skipped, and YcControlHeight
                            // keeps its previous value.
                            if (double.TryParse(xAttribute.Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out double doubleResult))
                            {
                                YcControlHeight = doubleResult;
                            }

                            break;
                    }
                }
            }

            return true;
        }

        return false;
    }
}
