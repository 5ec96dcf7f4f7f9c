/*
 * Reads and writes an open-raster-view jacquard parameter as one XML element whose attributes give
 * the version, serialization id, offset, duplicate flag and state id. Save always produces the V3
 * form. Load accepts only that form; it walks the attributes and routes each recognized name to
 * the matching parser. Any other root name, a missing Version or a different version returns a
 * default parameter.
 */
using System;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;

namespace Phx.Components.UI.MainWindow.Helper;

public static class OpenRasterViewJacquardParameterSerializer
{
    public static readonly XName RootElementName = "OpenRasterViewJacquardParameterData";

    private enum Properties
    {
        Version,

        SerializationId,

        Offset,

        OpenDuplicate,

        StateId
    }

    public static OpenRasterViewJacquardParameter Load(XElement element)
    {
        // Doubles as the fallback result, so early returns hand back an object with constructor
        // defaults.
        var temp = new OpenRasterViewJacquardParameter();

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

            // Compared as a plain string: "V3" only, case included.
            if (version == "V3")
            {
                foreach (var attributeElement in element.Attributes())
                {
                    // Enum.TryParse is case-sensitive here, so an attribute named "offset" is
                    // skipped rather than read.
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
                            // The offset text is parsed by Position<ushort>.Parse, which has to
                            // understand whatever Save wrote for Offset.
                            temp.Offset = Position<ushort>.Parse(attributeElement.Value);
                            break;

                        case Properties.OpenDuplicate:
                            // Accepts "true" or "false" in any case and throws on any other text.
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

    public static XElement Save(OpenRasterViewJacquardParameter openRasterViewKnittingElementParameter)
    {
        var retval = new XElement(RootElementName);


        // Version: V3
        retval.SetAttributeValue("Version", "V3");
        retval.SetAttributeValue("SerializationId", openRasterViewKnittingElementParameter.SerializationId);
        retval.SetAttributeValue("Offset", openRasterViewKnittingElementParameter.Offset);
        retval.SetAttributeValue("OpenDuplicate", openRasterViewKnittingElementParameter.OpenDuplicate);

        // Stored as a Guid string so that Guid.Parse in Load can restore it.
        retval.SetAttributeValue("StateId", openRasterViewKnittingElementParameter.SerializationStateId);

        return retval;
    }
}
