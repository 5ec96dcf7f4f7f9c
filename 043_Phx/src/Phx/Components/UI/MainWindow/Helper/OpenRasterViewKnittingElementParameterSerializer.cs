/*
 * Converts an open-raster-view knitting-element parameter to a single XML element and back.
 * Besides the version, ids, offset and duplicate flag, it carries a flag for opening with filter
 * options and, when present, the filter options as XML text stored inside an attribute. Save
 * writes the V3 attributes and adds FilterOptions only for a non-null value. Load accepts only a
 * matching root named element with the exact "V3" tag, and rebuilds the filter options by handing
 * that attribute text to KnittingElementFilterOptions.Load.
 */
using System;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;

namespace Phx.Components.UI.MainWindow.Helper;

public static class OpenRasterViewKnittingElementParameterSerializer
{
    public static readonly XName RootElementName = "OpenRasterViewKnittingElementParameterData";

    private enum Properties
    {
        Version,

        SerializationId,

        Offset,

        DoOpenWithFilterOption,
        /// <summary>
        /// Has no attribute when the parameter's FilterOptions is null, so Load then keeps whatever
        /// the constructor set.
        /// </summary>
        FilterOptions,

        OpenDuplicate,

        StateId
    }

    public static OpenRasterViewKnittingElementParameter Load(XElement element)
    {
        // Serves as both the result and the fallback, returned with constructor defaults on every
        // early exit.
        var temp = new OpenRasterViewKnittingElementParameter();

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

            // Only the exact text "V3" enters the loop; any other tag returns defaults.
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
                            temp.Offset = Position<ushort>.Parse(attributeElement.Value);
                            break;

                        case Properties.DoOpenWithFilterOption:
                            // Parsed case-insensitively; text other than true or false throws
                            // FormatException.
                            temp.DoOpenWithFilterOption = Boolean.Parse(attributeElement.Value);
                            break;

                        case Properties.FilterOptions:
                            // A new options object receives the attribute text, which is the
                            // compact XML string that Save stored.
                            var filterOptions = new KnittingElementFilterOptions();
                            filterOptions.Load(attributeElement.Value);
                            temp.FilterOptions = filterOptions;
                            break;

                        case Properties.OpenDuplicate:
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

    public static XElement Save(OpenRasterViewKnittingElementParameter openRasterViewKnittingElementParameter)
    {
        var retval = new XElement(RootElementName);


        // Version: V3
        retval.SetAttributeValue("Version", "V3");
        retval.SetAttributeValue("SerializationId", openRasterViewKnittingElementParameter.SerializationId);
        retval.SetAttributeValue("Offset", openRasterViewKnittingElementParameter.Offset);
        // Stored as lowercase "true" or "false" and read back with Boolean.Parse.
        retval.SetAttributeValue("DoOpenWithFilterOption", openRasterViewKnittingElementParameter.DoOpenWithFilterOption);

        retval.SetAttributeValue("OpenDuplicate", openRasterViewKnittingElementParameter.OpenDuplicate);

        retval.SetAttributeValue("StateId", openRasterViewKnittingElementParameter.SerializationStateId);

        // Skipping a null value keeps the element free of an empty FilterOptions attribute.
        if (openRasterViewKnittingElementParameter.FilterOptions != null)
        {
            // The string from Save must be well-formed XML with one root, or XElement.Parse
            // throws. Parsing and reprinting with DisableFormatting removes indentation, so the
            // attribute holds the XML on one line.
            var filterOptionString = XElement.Parse(openRasterViewKnittingElementParameter.FilterOptions.Save());
            retval.SetAttributeValue("FilterOptions", filterOptionString.ToString(SaveOptions.DisableFormatting));
        }

        return retval;
    }
}
