/*
 * Converts a stitch-notation view parameter to and from one XML element. Save writes the
 * serialization id, the state id, the state kind from StateData and a "V3" version tag. Load fills
 * an expanded candidate and a technic candidate with the same ids. It returns the technic one only
 * when the StateKind attribute names Technic. Every other outcome returns the expanded one,
 * including a wrong element name, a missing version or an unknown version.
 */
using System;
using System.Runtime.InteropServices.ComTypes;
using System.Xml.Linq;

using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;

namespace Phx.Components.UI.MainWindow.Helper
{
    public static class OpenStitchNotationViewParameterSerializer
    {
        public static readonly XName RootElementName = "OpenStitchNotationViewParameterData";

        /// <summary>
        /// These are the attribute names Load recognises, matched case-sensitively; Load skips any
        /// other attribute.
        /// </summary>
        private enum Properties
        {
            Version,
            StateKind,
            SerializationId,
            StateId
        };

        /// <summary>
        /// The state kind is written by name, and Enum.Parse in Load reads it back to choose
        /// between the expanded and technic variants.
        /// </summary>
        public static XElement Save(OpenStitchNotationViewParameterBase openSymbolViewParameter)
        {
            XElement element = new XElement(RootElementName);
            element.SetAttributeValue("Version", "V3");
            element.SetAttributeValue("SerializationId", openSymbolViewParameter.SerializationId);
            element.SetAttributeValue("StateKind", openSymbolViewParameter.StateData.StateKind);
            element.SetAttributeValue("StateId", openSymbolViewParameter.SerializationStateId);
            return element;
        }

        public static OpenStitchNotationViewParameterBase Load(XElement element)
        {
            // Both variants are filled because the StateKind attribute may follow the id
            // attributes, so the result type is known only after the loop.
            OpenStitchNotationViewExpandedStateParameter expandedStateParameter =
                new OpenStitchNotationViewExpandedStateParameter();
            OpenStitchNotationViewTechnicStateParameter technicStateParameter =
                new OpenStitchNotationViewTechnicStateParameter();

            // For compatibility with old file, default is expanded
            bool isExpanded = true;

            if (element.Name == RootElementName)
            {
                XAttribute? versionAttribute = element.Attribute("Version");

                var version = string.Empty;
                if (versionAttribute != null) version = versionAttribute.Value;
                else return expandedStateParameter;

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
                                                // A malformed GUID makes Guid.Parse throw
                                                // FormatException, which ends the load.
                                                expandedStateParameter.SerializationId = Guid.Parse(attribute.Value);
                                                technicStateParameter.SerializationId = Guid.Parse(attribute.Value);
                                                break;
                                            }
                                        case Properties.StateKind:
                                            {
                                                // Enum.Parse throws ArgumentException for a value
                                                // that is not a StateKind name or number, so a bad
                                                // state kind aborts the load, while an unknown
                                                // attribute name is only skipped. Any valid kind
                                                // other than Technic, such as Design, leaves the
                                                // expanded result.
                                                if ((StateKind)Enum.Parse(
                                                        typeof(StateKind),
                                                        attribute.Value) == StateKind.Technic)
                                                {
                                                    isExpanded = false;
                                                }

                                                break;
                                            }
                                        case Properties.StateId:
                                            {
                                                expandedStateParameter.SerializationStateId = Guid.Parse(attribute.Value);
                                                technicStateParameter.SerializationStateId = Guid.Parse(attribute.Value);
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

            // For example, StateKind="Technic" with a StateId returns technicStateParameter
            // holding that state id, and an element with no StateKind returns
            // expandedStateParameter.
            if (isExpanded)
            {
                return expandedStateParameter;
            }

            return technicStateParameter;
        }
    }
}
