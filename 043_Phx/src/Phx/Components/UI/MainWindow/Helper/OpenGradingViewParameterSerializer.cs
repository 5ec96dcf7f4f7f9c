/*
 * Maps an open-grading-view parameter to an XML element carrying a version and one serialization
 * Guid, and maps it back. Save looks at currentVersion to decide which layout to emit, and V1 is
 * the only layout it knows. Load parses the Version attribute into the same enum and fills the
 * parameter only when it equals V1. A wrong root name, a missing version or an unparsable version
 * returns a fresh default parameter.
 */
using System;
using System.Xml.Linq;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;

namespace Phx.Components.UI.MainWindow.Helper;

public static class OpenGradingViewParameterSerializer
{
    public static readonly XName RootElementName = "OpenGradingViewParameterData";
        
    /// <summary>
    /// Picks the layout Save writes; while it holds V1, the V1 branch runs and the throw is not
    /// reached.
    /// </summary>
    private static VersionEnum currentVersion = VersionEnum.V1;

    private enum Properties
    {
        // defining this version gave the opportunity to write
        // files in new versions. On reading you get the ability to read
        // every supported version
        Version,

        SerializationId,
    }
    private enum VersionEnum
    {
        V1,
    }

    public static XElement Save(OpenGradingViewParameter openSymbolViewParameter)
    {
        var retval = new XElement(RootElementName);

        if (currentVersion == VersionEnum.V1)
        {
            // Version: V1
            retval.SetAttributeValue("Version", VersionEnum.V1);
            retval.SetAttributeValue("SerializationId", openSymbolViewParameter.SerializationId);
        }
        else
        {
            throw new NotImplementedException($"OpenGradingViewParameterSerializer don't Support Version {currentVersion}");
        }

        return retval;
    }

    public static OpenGradingViewParameter Load(XElement element)
    {
        var parameter = new OpenGradingViewParameter();

        if (element.Name == RootElementName)
        {
            VersionEnum version;
            var versionAttribute = element.Attribute("Version");
            if (versionAttribute != null)
            {
                // Enum.TryParse also accepts numeric text: "0" loads as V1, while "5" parses to an
                // undefined value, fails the V1 check and yields defaults.
                if (!Enum.TryParse<VersionEnum>(versionAttribute.Value, out version))
                {
                    return parameter;
                }
            }
            else
            {
                return parameter;
            }

            if (version == VersionEnum.V1)
            {
                foreach (var attributeElement in element.Attributes())
                {
                    // Attributes with unknown names are ignored rather than rejected.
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
                            // Throws FormatException if the text is not a valid Guid, ending the
                            // load.
                            parameter.SerializationId = Guid.Parse(attributeElement.Value);
                            break;
                    }
                }
            }
        }

        return parameter;
    }
}
