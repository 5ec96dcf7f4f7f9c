/*
 * Reads and writes an open-fabric-view parameter as a single XML element whose attributes hold a
 * version tag, a serialization id, a state id and a state kind. Load walks the attributes once and
 * sets the ids on both an expanded-state and a technic-state object. After the walk, the state
 * kind read along the way selects which object is returned. Save emits the V3 attributes
 * unconditionally, in a form that Load's parsers accept.
 */
using System;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;

namespace Phx.Components.UI.MainWindow.Helper;

public static class OpenFabricViewParameterSerializer
{
    public static readonly XName RootElementName = "OpenFabricViewParameterData";

    private enum Properties
    {
        Version,

        StateKind,

        SerializationId,

        StateId
    }

    public static OpenFabricViewParameterBase Load(XElement element)
    {
        // Becomes false only when a StateKind attribute equals Technic; the final return checks
        // it.
        var hasValidStateData = true;
        var temp1 = new OpenFabricViewExpandedStateParameter();
        var temp2 = new OpenFabricViewTechnicStateParameter();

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
                // Without a Version attribute there is nothing to trust, so the default
                // expanded-state object comes back untouched.
                return temp1;
            }


            // Only the exact string "V3" is read; other versions keep every field at its default.
            if (version == "V3")
            {
                foreach (var attributeElement in element.Attributes())
                {
                    // Unrecognized attribute names are skipped silently, so extra attributes
                    // written by other code do not break loading.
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
                            temp1.SerializationId = Guid.Parse(attributeElement.Value);
                            // Guid.Parse accepts the hyphenated form that Save writes, and it
                            // throws FormatException on malformed text.
                            temp2.SerializationId = Guid.Parse(attributeElement.Value);
                            break;

                        case Properties.StateKind:
                            // Any other StateKind value keeps the expanded-state result; an
                            // unknown name throws here.
                            if ((StateKind) Enum.Parse(typeof(StateKind), attributeElement.Value) == StateKind.Technic)
                            {
                                hasValidStateData = false;
                            }

                            break;

                        case Properties.StateId:
                            temp1.SerializationStateId = Guid.Parse(attributeElement.Value);
                            temp2.SerializationStateId = Guid.Parse(attributeElement.Value);
                            break;
                    }
                }
            }
        }

        return hasValidStateData ? temp1 : temp2;
    }

    public static XElement Save(OpenFabricViewParameterBase openSymbolViewParameter)
    {
        var retval = new XElement(RootElementName);

        // Version: V3
        retval.SetAttributeValue("Version", "V3");
        retval.SetAttributeValue("SerializationId", openSymbolViewParameter.SerializationId);
        // Reads StateData.StateKind, so a parameter without StateData cannot be saved.
        retval.SetAttributeValue("StateKind", openSymbolViewParameter.StateData.StateKind);
        retval.SetAttributeValue("StateId", openSymbolViewParameter.SerializationStateId);
        return retval;
    }
}
