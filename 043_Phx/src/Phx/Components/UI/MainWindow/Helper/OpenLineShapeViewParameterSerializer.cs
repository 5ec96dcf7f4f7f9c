/*
 * Saves and loads an open-line-shape-editor view parameter as one XML element holding a version, a
 * serialization Guid and a single-shape Guid. Save emits the V1 layout when currentVersion is V1
 * and throws for any other value. Load first parses the Version attribute into a private enum and
 * then copies the two Guids from matching attribute names. A root-name mismatch, a missing
 * Version, an unparsable Version or a version other than V1 returns a default parameter instead.
 */
using System;
using System.Xml.Linq;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;

namespace Phx.Components.UI.MainWindow.Helper;

public static class OpenLineShapeViewParameterSerializer
{
    public static readonly XName RootElementName = "OpenLineShapeEditorViewParameterData";

    /// <summary>
    /// Controls which layout Save produces; V1 is the only member, so the throw path needs a new
    /// enum member to ever run.
    /// </summary>
    private static VersionEnum currentVersion = VersionEnum.V1;

    /// <summary>
    /// Names here must equal the attribute names Save writes, because Load matches them by exact,
    /// case-sensitive text.
    /// </summary>
    private enum Properties
    {
        Version,
        SingleShapeGuid,
        SerializationId
    }

    private enum VersionEnum
    {
        V1,
    }

    public static OpenLineShapeViewParameter Load(XElement element)
    {
        var parameter = new OpenLineShapeViewParameter();

        if (element.Name == RootElementName)
        {
            VersionEnum version;
            var versionAttribute = element.Attribute("Version");
            if (versionAttribute != null)
            {
                // Numeric text such as "0" also parses, here to V1; a name that is not a member
                // returns the untouched parameter.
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
                            parameter.SerializationId = Guid.Parse(attributeElement.Value);
                            break;

                        case Properties.SingleShapeGuid:
                            // Both Guid reads throw FormatException on malformed text; the
                            // attribute order has no effect, since each case sets its own field.
                            parameter.SingleShapeGuid = Guid.Parse(attributeElement.Value);
                            break;
                    }
                }
            }
        }

        return parameter;
    }

    public static XElement Save(OpenLineShapeViewParameter openSymbolViewParameter)
    {
        var retval = new XElement(RootElementName);
        if (currentVersion == VersionEnum.V1)
        {
            retval.SetAttributeValue("Version", VersionEnum.V1);
            retval.SetAttributeValue("SerializationId", openSymbolViewParameter.SerializationId);
            // Written in Guid's hyphenated text form, which Guid.Parse in Load reads back.
            retval.SetAttributeValue("SingleShapeGuid", openSymbolViewParameter.SingleShapeGuid);
        }
        else
        {
            throw new NotImplementedException($"OpenLineShapeEditorViewParameterSerializer don't Support Version {currentVersion}");
        }

        return retval;
    }
}
