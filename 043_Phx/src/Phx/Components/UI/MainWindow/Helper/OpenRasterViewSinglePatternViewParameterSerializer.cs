/*
 * Converts a single-pattern raster view parameter to and from one XML element. The StateKind
 * attribute decides the concrete parameter type, and it can appear anywhere among the attributes.
 * So Load builds one candidate of each of the four concrete types, copies every shared value into
 * all of them, and picks the candidate that matches the state kind only at the end. It falls back
 * to the design variant. Save writes the shared fields, a "V3" version tag and the state kind
 * taken from StateData, so Load can choose the same variant again.
 */
using System;
using System.Xml.Linq;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;

namespace Phx.Components.UI.MainWindow.Helper
{
    public static class OpenRasterViewSinglePatternViewParameterSerializer
    {
        /// <summary>
        /// Load checks the element name against this before it reads anything.
        /// </summary>
        public static readonly XName RootElementName = "OpenRasterViewSinglePatternViewParameterData";

        /// <summary>
        /// These are the attribute names Load recognises. Enum.TryParse ignores any other name,
        /// including one that differs only in case.
        /// </summary>
        private enum Properties
        {
            Version,
            SerializationId,
            Offset,
            OpenDuplicate,
            StateKind,
            StateId
        }

        public static OpenRasterViewSinglePatternViewParameterBase? Load(XElement element)
        {
            // All four candidates are filled at the same time because the StateKind attribute may
            // come after the other attributes, so the target type is known only when the loop
            // ends.
            OpenRasterViewSinglePatternDesignViewParameter designViewParameter = new OpenRasterViewSinglePatternDesignViewParameter();
            OpenRasterViewSinglePatternExpandedViewParameter expandedViewParameter = new OpenRasterViewSinglePatternExpandedViewParameter();
            OpenRasterViewSinglePatternTechnicViewParameter technicViewParameter = new OpenRasterViewSinglePatternTechnicViewParameter();
            OpenRasterViewSinglePatternPartlyExpandedViewParameter partlyExpandedViewParameter = new OpenRasterViewSinglePatternPartlyExpandedViewParameter();
            // Design is the result when the StateKind attribute is absent or cannot be parsed, or
            // when the element name or version means nothing is read.
            StateKind stateKind = StateKind.Design;
            if (element.Name == RootElementName)
            {
                XAttribute? versionAttribute = element.Attribute("Version");

                // A missing Version attribute makes Load return null, so callers must handle null.
                // A wrong element name or an unknown version still returns a design parameter.
                var version = string.Empty;
                if (versionAttribute != null) version = versionAttribute.Value;
                else return null;

                switch (version)
                {
                    case "V3":
                        {
                            foreach (XAttribute attribute in element.Attributes())
                            {
                                if (Enum.TryParse(attribute.Name.ToString(), out Properties id))
                                {
                                    switch (id)
                                    {
                                        case Properties.Version: break;
                                        case Properties.SerializationId:
                                            {
                                                // The attribute value is parsed once for each
                                                // candidate. A malformed GUID throws FormatException
                                                // on the first call and aborts the load.
                                                designViewParameter.SerializationId = Guid.Parse(attribute.Value);
                                                expandedViewParameter.SerializationId = Guid.Parse(attribute.Value);
                                                technicViewParameter.SerializationId = Guid.Parse(attribute.Value);
                                                partlyExpandedViewParameter.SerializationId = Guid.Parse(attribute.Value);
                                                break;
                                            }
                                        case Properties.Offset:
                                            {
                                                designViewParameter.Offset = Position<ushort>.Parse(attribute.Value);
                                                expandedViewParameter.Offset = Position<ushort>.Parse(attribute.Value);
                                                technicViewParameter.Offset = Position<ushort>.Parse(attribute.Value);
                                                partlyExpandedViewParameter.Offset = Position<ushort>.Parse(attribute.Value);
                                                break;
                                            }
                                        case Properties.OpenDuplicate:
                                            {
                                                designViewParameter.OpenDuplicate = bool.Parse(attribute.Value);
                                                expandedViewParameter.OpenDuplicate = bool.Parse(attribute.Value);
                                                technicViewParameter.OpenDuplicate = bool.Parse(attribute.Value);
                                                partlyExpandedViewParameter.OpenDuplicate = bool.Parse(attribute.Value);
                                                break;
                                            }
                                        case Properties.StateId:
                                            {
                                                designViewParameter.SerializationStateId = Guid.Parse(attribute.Value);
                                                expandedViewParameter.SerializationStateId = Guid.Parse(attribute.Value);
                                                technicViewParameter.SerializationStateId = Guid.Parse(attribute.Value);
                                                partlyExpandedViewParameter.SerializationStateId = Guid.Parse(attribute.Value);
                                                break;
                                            }
                                        case Properties.StateKind:
                                            {
                                                // A state kind that cannot be parsed is skipped
                                                // rather than thrown, and the kind set before is
                                                // kept. Enum.TryParse also accepts numeric text, so
                                                // a number that matches no named member is stored
                                                // and later falls to the design arm.
                                                if (!Enum.TryParse(attribute.Value, out StateKind result))
                                                {
                                                    break;
                                                }

                                                stateKind = result;

                                                break;
                                            }
                                    }
                                }
                            }

                            break;
                        }

                    default: break;
                }
            }

            // Maps the kind to its candidate. For example, StateKind="Technic" returns
            // technicViewParameter with the shared id, offset, duplicate flag and state id. Design
            // and every other value return designViewParameter.
            return stateKind switch
            {
                StateKind.Expanded => expandedViewParameter,
                StateKind.Technic => technicViewParameter,
                StateKind.PartialExpanded => partlyExpandedViewParameter,
                _ => designViewParameter
            };
        }

        public static XElement Save(OpenRasterViewSinglePatternViewParameterBase openRasterViewSinglePatternViewParameterBase)
        {
            XElement element = new XElement(RootElementName);
            element.SetAttributeValue("Version", "V3");
            element.SetAttributeValue("SerializationId", openRasterViewSinglePatternViewParameterBase.SerializationId);
            element.SetAttributeValue("Offset", openRasterViewSinglePatternViewParameterBase.Offset);
            element.SetAttributeValue("OpenDuplicate", openRasterViewSinglePatternViewParameterBase.OpenDuplicate);
            element.SetAttributeValue("StateId", openRasterViewSinglePatternViewParameterBase.SerializationStateId);
            // The enum is written by name, which is the text Enum.TryParse in Load expects. A
            // saved Expanded, Technic or PartialExpanded kind therefore loads as the matching
            // variant, and any other kind loads as the design variant.
            element.SetAttributeValue("StateKind", openRasterViewSinglePatternViewParameterBase.StateData.StateKind);
            return element;
        }
    }
}
