/*
 * Turns an open-fabric-view parameter into one XML element and back, using attributes for the
 * format version, two Guids and the state kind. Save has no branches, so it writes the V3 layout
 * on every call. Load cannot know which concrete parameter to return until it has seen the
 * StateKind attribute, so it fills an expanded-state and a technic-state candidate side by side
 * and picks one at the end. A wrong root name, a missing or different version, and unknown
 * attributes all lead to default values instead of an exception.
 */
using System;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;

namespace Phx.Components.UI.MainWindow.Helper;

public static class OpenFabricView2ParameterSerializer
{
    public static readonly XName RootElementName = "OpenFabricView2ParameterData";

    /// <summary>
    /// Attribute names that Load recognizes, matched by exact, case-sensitive name; an attribute in
    /// an XML namespace never matches because its name string includes the namespace.
    /// </summary>
    private enum Properties
    {
        Version,

        StateKind,

        SerializationId,

        StateId
    }

    public static OpenFabricView2ParameterBase Load(XElement element)
    {
        // Stays true unless a StateKind attribute reads Technic, and it alone decides which
        // candidate is returned, so a missing StateKind yields the expanded-state parameter.
        var hasValidStateData = true;
        var temp1 = new OpenFabricView2ExpandedStateParameter();
        var temp2 = new OpenFabricView2TechnicStateParameter();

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
                return temp1;
            }

            // Ordinal, case-sensitive compare, so "v3" or "V2" skips the loop and the caller
            // receives an expanded-state parameter with default ids.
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
                            // Both candidates get the id, because attribute order is free and the
                            // returned object is not known yet.
                            temp1.SerializationId = Guid.Parse(attributeElement.Value);
                            temp2.SerializationId = Guid.Parse(attributeElement.Value);
                            break;

                        case Properties.StateKind:
                            // Enum.Parse is case-sensitive and throws ArgumentException for a name
                            // that is not a StateKind member, so one bad value aborts the whole
                            // load.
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


    public static XElement Save(OpenFabricView2ParameterBase openSymbolViewParameter)
    {
        var retval = new XElement(RootElementName);

        // Version: V3
        retval.SetAttributeValue("Version", "V3");
        retval.SetAttributeValue("SerializationId", openSymbolViewParameter.SerializationId);
        // StateData must be non-null here; the enum is written by name, which is the form Load
        // parses back.
        retval.SetAttributeValue("StateKind", openSymbolViewParameter.StateData.StateKind);
        retval.SetAttributeValue("StateId", openSymbolViewParameter.SerializationStateId);

        return retval;
    }
}
