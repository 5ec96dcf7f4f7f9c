/*
 * Converts an open-raster-view color-arrange parameter to an XML element and back, using
 * attributes for version, serialization id, offset, duplicate flag and state id. Save writes the
 * V3 layout without conditions. Load checks the root name and the exact "V3" tag, then dispatches
 * each attribute by name to a parser for its field. Unknown attributes are skipped, while
 * malformed values make the parsers throw.
 */
using System;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;

namespace Phx.Components.UI.MainWindow.Helper;

public static class OpenRasterViewColorArrangeElementParameterSerializer
{
    public static readonly XName RootElementName = "OpenRasterViewColorArrangeElementParameterData";

    private enum Properties
    {
        Version,

        SerializationId,

        Offset,

        OpenDuplicate,

        StateId
    }

    public static OpenRasterViewCaParameter Load(XElement element)
    {
        // Returned as-is on every early exit, so callers get default field values when the element
        // is not a V3 color-arrange element.
        var temp = new OpenRasterViewCaParameter();

        if (element.Name == RootElementName)
        {
            string version;
            var versionAttribute = element.Attribute("Version");
            if (versionAttribute != null)
            {
                version = versionAttribute.Value;
            }
            else
            {
                return temp;
            }

            // An exact string compare, so any other tag, including different casing, leaves all
            // defaults.
            if (version == "V3")
            {
                foreach (var attributeElement in element.Attributes())
                {
                    if (!Enum.TryParse<Properties>(attributeElement.Name.ToString(), out var parsedProperty))
                    {
                        continue;
                    }

                    switch (parsedProperty)
                    {
                        case Properties.Version:
                            // nothing to do here
                            break;

                        case Properties.SerializationId:
                            temp.SerializationId = Guid.Parse(attributeElement.Value);
                            break;

                        case Properties.Offset:
                            // Relies on Position<ushort>.Parse accepting the text that Save
                            // produced from the Offset value.
                            temp.Offset = Position<ushort>.Parse(attributeElement.Value);
                            break;

                        case Properties.OpenDuplicate:
                            // Boolean.Parse ignores case, so both the lowercase "true" that the
                            // XML attribute conversion produces and "True" load; other text throws
                            // FormatException.
                            temp.OpenDuplicate = Boolean.Parse(attributeElement.Value);
                            break;

                        case Properties.StateId:
                            temp.SerializationStateId = Guid.Parse(attributeElement.Value);
                            break;
                    }
                }
            }
        }

        return temp;
    }

    public static XElement Save(OpenRasterViewCaParameter openRasterViewColorArrangeElementParameter)
    {
        var retval = new XElement(RootElementName);


        // Version: V3
        retval.SetAttributeValue("Version", "V3");
        retval.SetAttributeValue("SerializationId", openRasterViewColorArrangeElementParameter.SerializationId);
        retval.SetAttributeValue("Offset", openRasterViewColorArrangeElementParameter.Offset);
        // A bool is stored as "true" or "false".
        retval.SetAttributeValue("OpenDuplicate", openRasterViewColorArrangeElementParameter.OpenDuplicate);
        retval.SetAttributeValue("StateId", openRasterViewColorArrangeElementParameter.SerializationStateId);

        return retval;
    }
}
