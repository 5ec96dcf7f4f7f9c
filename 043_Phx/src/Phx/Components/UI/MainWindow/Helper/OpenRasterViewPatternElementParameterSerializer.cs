/*
 * Converts an OpenRasterViewPatternElementParameter to and from one XML element that holds each
 * field as an attribute. Save always writes every field plus a "V3" version tag. Load reads the
 * fields back only when the element name matches RootElementName and the version is exactly "V3";
 * in every other case it returns a parameter with default values.
 */
using System;
using System.Runtime.InteropServices.ComTypes;
using System.Xml.Linq;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;

namespace Phx.Components.UI.MainWindow.Helper
{
    public static class OpenRasterViewPatternElementParameterSerializer
    {
        /// <summary>
        /// Save gives its element this name, and Load reads nothing from an element with a
        /// different name.
        /// </summary>
        public static readonly XName RootElementName = "OpenRasterViewPatternElementParameterData";

        /// <summary>
        /// These are the attribute names Load recognises. Enum.TryParse matches them
        /// case-sensitively, so Load skips an attribute whose name is spelled in other casing or is
        /// not listed here.
        /// </summary>
        private enum Properties
        {
            Version,
            SerializationId,
            Offset,
            OpenDuplicate,
            StateId
        }

        public static OpenRasterViewPatternElementParameter Load(XElement element)
        {
            // The parameter is created before any checks, so every early exit returns a usable
            // object with default values and never null.
            OpenRasterViewPatternElementParameter parameter = new OpenRasterViewPatternElementParameter();
            if (element.Name == RootElementName)
            {
                XAttribute? versionAttribute = element.Attribute("Version");

                // A missing Version attribute ends the load at once and returns the defaults.
                var version = string.Empty;
                if (versionAttribute != null) version = versionAttribute.Value;
                else return parameter;

                switch (version)
                {
                    case "V3":
                        {
                            // Attributes are applied in document order, but each one sets a
                            // different field, so the order does not change the result.
                            foreach (XAttribute attribute in element.Attributes())
                            {
                                if (Enum.TryParse(attribute.Name.ToString(), out Properties id))
                                {
                                    switch (id)
                                    {
                                        case Properties.Version: break;
                                        case Properties.SerializationId:
                                            {
                                                // Guid.Parse here and bool.Parse below throw
                                                // FormatException on malformed text, so one bad
                                                // value aborts the whole load instead of falling
                                                // back to a default.
                                                parameter.SerializationId = Guid.Parse(attribute.Value);
                                                break;
                                            }
                                        case Properties.Offset:
                                            {
                                                // The text is the string form of Offset written by
                                                // Save, so Save's output and what
                                                // Position<ushort>.Parse accepts must use the same
                                                // format.
                                                parameter.Offset = Position<ushort>.Parse(attribute.Value);
                                                break;
                                            }
                                        case Properties.StateId:
                                            {
                                                // The attribute is named StateId in the XML but
                                                // fills SerializationStateId.
                                                parameter.SerializationStateId = Guid.Parse(attribute.Value);
                                                break;
                                            }
                                        case Properties.OpenDuplicate:
                                            {
                                                parameter.OpenDuplicate = bool.Parse(attribute.Value);
                                                break;
                                            }
                                    }
                                }
                            }

                            break;
                        }

                    // Any other version string returns the defaults without reading any attribute.
                    default: break;
                }
            }

            return parameter;
        }

        public static XElement Save(OpenRasterViewPatternElementParameter openRasterViewKnittingElementParameter)
        {
            XElement element = new XElement(RootElementName);
            // SetAttributeValue converts bool and Guid values to their XML text forms, for example
            // true becomes "true", and bool.Parse and Guid.Parse in Load read these back.
            element.SetAttributeValue("Version", "V3");
            element.SetAttributeValue("SerializationId", openRasterViewKnittingElementParameter.SerializationId);
            element.SetAttributeValue("Offset", openRasterViewKnittingElementParameter.Offset);
            element.SetAttributeValue("OpenDuplicate", openRasterViewKnittingElementParameter.OpenDuplicate);
            element.SetAttributeValue("StateId", openRasterViewKnittingElementParameter.SerializationStateId);
            return element;
        }
    }
}
