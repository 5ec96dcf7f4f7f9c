using System;
using System.Globalization;
using System.Xml.Linq;
using Phx.Components.Data;

namespace Phx.Components.ViewModelFactory.Option.FileOption;

/// <summary>
/// Options of one single pattern of the pattern file: which of its tool windows were open when the
/// file was closed; saved as one element per single pattern beside the pattern option elements.
/// </summary>
public class SinglePatternOption
{
    /// <summary>
    /// Name of the element that holds one single pattern option.
    /// </summary>
    public const string XElementName = "SinglePatternOption";

    public Key16 SinglePatternKey { get; set; }

    public bool WasToolWindowFormBorderColorOpen { get; set; } = false;

    public bool WasToolWindowFormMarksOpen { get; set; } = false;

    private enum SinglePatternOptionProperties
    {
        Version,
        SinglePatternKey,
        WasToolWindowFormBorderColorOpen,
        WasToolWindowFormMarksOpen,
    }

    /// <summary>
    /// Writes every property on every save; the key is written as its number.
    /// </summary>
    public XElement Save(XElement e)
    {
        e.SetAttributeValue(SinglePatternOptionProperties.Version.ToString(), "V1");
        e.SetAttributeValue(SinglePatternOptionProperties.SinglePatternKey.ToString(), SinglePatternKey.Key);
        e.SetAttributeValue(SinglePatternOptionProperties.WasToolWindowFormBorderColorOpen.ToString(), WasToolWindowFormBorderColorOpen);
        e.SetAttributeValue(SinglePatternOptionProperties.WasToolWindowFormMarksOpen.ToString(), WasToolWindowFormMarksOpen);
        return e;
    }

    /// <summary>
    /// Reads the attributes of a V1 element; a missing or other version reads nothing and returns
    /// false, a value that does not parse keeps the property as it was.
    /// </summary>
    public bool Load(XElement element)
    {
        string? version = element.Attribute(SinglePatternOptionProperties.Version.ToString())?.Value;
        if (version != "V1")
        {
            return false;
        }

        foreach (XAttribute xAttribute in element.Attributes())
        {
            if (!Enum.TryParse(xAttribute.Name.ToString(), out SinglePatternOptionProperties propertyName))
            {
                continue;
            }

            switch (propertyName)
            {
                case SinglePatternOptionProperties.SinglePatternKey:
                    if (ushort.TryParse(xAttribute.Value, NumberStyles.None, NumberFormatInfo.InvariantInfo, out ushort key))
                    {
                        SinglePatternKey = new Key16(key);
                    }
                    break;
                case SinglePatternOptionProperties.WasToolWindowFormBorderColorOpen:
                    if (bool.TryParse(xAttribute.Value, out bool formBorderColorOpen))
                    {
                        WasToolWindowFormBorderColorOpen = formBorderColorOpen;
                    }
                    break;
                case SinglePatternOptionProperties.WasToolWindowFormMarksOpen:
                    if (bool.TryParse(xAttribute.Value, out bool formMarksOpen))
                    {
                        WasToolWindowFormMarksOpen = formMarksOpen;
                    }
                    break;
            }
        }

        return true;
    }
}
