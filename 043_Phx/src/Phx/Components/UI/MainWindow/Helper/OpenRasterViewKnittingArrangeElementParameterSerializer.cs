/*
 * Serializes an open-raster-view knitting-arrange parameter, the OpenRasterViewMaParameter type,
 * to an XML element and back. The attributes hold the version, serialization id, offset, duplicate
 * flag and state id. Save writes the V3 attributes every time. Load fills a fresh parameter only
 * when the root name matches and the version is exactly "V3", dispatching each known attribute
 * name to its parser. Unknown attributes are ignored; malformed Guid, bool or offset text throws.
 */
using System;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;

namespace Phx.Components.UI.MainWindow.Helper;

public static class OpenRasterViewKnittingArrangeElementParameterSerializer
{
    public static readonly XName RootElementName = "OpenRasterViewKnittingArrangeElementParameterData";

    private enum Properties
    {
        Version,

        SerializationId,

        Offset,

        OpenDuplicate,

        StateId
    }

    public static OpenRasterViewMaParameter Load(XElement element)
    {
        // Returned unchanged on any path that does not reach the V3 attribute loop.
        var temp = new OpenRasterViewMaParameter();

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

            // Any other version text, for example "V2", leaves the parameter at its defaults.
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
                            // Parsed by Position<ushort>.Parse from the text Save wrote for
                            // Offset; the two conversions must agree for a round trip.
                            temp.Offset = Position<ushort>.Parse(attributeElement.Value);
                            break;

                        case Properties.OpenDuplicate:
                            // Case-insensitive: "true" and "True" both give true; anything else
                            // throws FormatException.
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

    public static XElement Save(OpenRasterViewMaParameter openRasterViewKnittingArrangeElementParameter)
    {
        var retval = new XElement(RootElementName);


        // Version: V3
        retval.SetAttributeValue("Version", "V3");
        retval.SetAttributeValue("SerializationId", openRasterViewKnittingArrangeElementParameter.SerializationId);
        retval.SetAttributeValue("Offset", openRasterViewKnittingArrangeElementParameter.Offset);
        // Written as lowercase "true" or "false", which the Boolean.Parse call in Load accepts.
        retval.SetAttributeValue("OpenDuplicate", openRasterViewKnittingArrangeElementParameter.OpenDuplicate);
        retval.SetAttributeValue("StateId", openRasterViewKnittingArrangeElementParameter.SerializationStateId);

        return retval;
    }
}
