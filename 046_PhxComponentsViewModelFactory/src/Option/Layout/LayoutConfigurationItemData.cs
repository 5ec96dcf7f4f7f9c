/*
 * Reads and writes one layout entry as XML: an element named LayoutConfigurationItemData whose
 * attributes hold the scalar values and whose Layout and ViewConfiguration children each wrap one
 * XML element. Save always writes Version V2. Load accepts only V2 and maps each attribute or
 * child element name to a value of the private Properties enum to decide which property to fill.
 * Attributes are read before child elements, so a ViewConfiguration child that has content
 * replaces one parsed from an attribute of the same name.
 */
using System;
using System.Xml.Linq;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.ViewModelFactory.Option.Layout.Enum;

namespace Phx.Components.ViewModelFactory.Option.Layout
{
    public class LayoutConfigurationItemData
    {
        /// <summary>
        /// Load reads only elements with exactly this name, and Save always writes it, so the two
        /// stay symmetric.
        /// </summary>
        private static readonly XName XmlElementName = "LayoutConfigurationItemData";

        /// <summary>
        /// Enum.TryParse also accepts numeric text, so Version="0" parses as V1 and Version="1" as
        /// V2; Version="5" parses to an undefined value and reaches the default branch of the
        /// version switch.
        /// </summary>
        private enum VersionEnum
        {
            // ReSharper disable once InconsistentNaming
            V1,
            // ReSharper disable once InconsistentNaming
            V2,
        }

        /// <summary>
        /// The names must match attribute and child element names exactly, because the two-argument
        /// Enum.TryParse used in Load is case-sensitive; an attribute named "sortIndex" is simply
        /// skipped.
        /// </summary>
        private enum Properties
        {
            Version,
            SortIndex,
            UserDefinedName,
            TranslationNameKey,
            Layout,
            ViewConfiguration,
            MainWindowPositionSizeAndWindowsState,
            Type,
            PreviewImage,
            Id
        }

        public Guid Id { get; set; }

        /// <summary>
        /// Stored in XML as base64 text in the PreviewImage attribute.
        /// </summary>
        public byte[] ImageAsByteStream { get; set; }

        public XElement Layout { get; set; }

        public XElement ViewConfiguration { get; set; }

        public string MainWindowPositionSizeAndWindowsState { get; set; }

        public ushort SortIndex { get; set; }

        public string TranslationNameKey { get; set; }

        public LayoutType Type { get; set; }

        public string UserDefinedName { get; set; }

        /// <summary>
        /// Returns false for version V1, for an unparsable or undefined version, and for an
        /// attribute whose name maps to a Properties value with no case of its own. Values that
        /// fail to parse in ushort.Parse, Enum.Parse or Convert.FromBase64String throw, and Load
        /// does not catch those exceptions.
        /// </summary>
        public bool Load(XElement element)
        {
            if (element.Name == XmlElementName && element.Attribute("Version") != null)
            {
                VersionEnum version;

                var xVersion = element.Attribute("Version");

                if (xVersion != null)
                {
                    if (!System.Enum.TryParse(xVersion.Value, out version))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }

                // Example: Version="V2" runs both loops, Version="V1" returns false straight away,
                // and Version="V3" has already returned false at the TryParse above.
                switch (version)
                {
                    case VersionEnum.V1:
                        // deprecated
                        return false;

                    case VersionEnum.V2:
                        foreach (var xAttribute in element.Attributes())
                        {
                            Properties property;
                            // Attribute names that match no Properties value are ignored, so
                            // unknown attributes do not make Load fail.
                            if (System.Enum.TryParse(xAttribute.Name.ToString(), out property))
                            {
                                switch (property)
                                {
                                    case Properties.Version:
                                        // Nothing to do
                                        break;
                                    case Properties.SortIndex:
                                        // Throws FormatException for non-numeric text and
                                        // OverflowException for values above 65535.
                                        SortIndex = ushort.Parse(xAttribute.Value);
                                        break;
                                    case Properties.TranslationNameKey:
                                        TranslationNameKey = xAttribute.Value;
                                        break;
                                    case Properties.UserDefinedName:
                                        UserDefinedName = xAttribute.Value;
                                        break;
                                    case Properties.ViewConfiguration:
                                        XElement viewConfiguration;
                                        // If the attribute text does not parse as XML,
                                        // ViewConfiguration keeps its earlier value and loading
                                        // continues.
                                        if (XmlHelper.TryParseXElement(xAttribute.Value, out viewConfiguration))
                                        {
                                            ViewConfiguration = viewConfiguration;
                                        }

                                        break;
                                    case Properties.MainWindowPositionSizeAndWindowsState:
                                        MainWindowPositionSizeAndWindowsState = xAttribute.Value;
                                        break;
                                    case Properties.Type:
                                        // Accepts the enum name that Save writes, for example
                                        // "Default"; an unknown name throws ArgumentException.
                                        Type = (LayoutType)System.Enum.Parse(typeof(LayoutType), xAttribute.Value);
                                        break;
                                    case Properties.PreviewImage:
                                        ImageAsByteStream = Convert.FromBase64String(xAttribute.Value);
                                        break;
                                    case Properties.Id:
                                        Guid id;
                                        if (Guid.TryParse(xAttribute.Value.ToUpper(), out id))
                                        {
                                            Id = id;
                                        }

                                        break;
                                    // Of the Properties values, only Layout has no case here, so
                                    // an attribute named Layout makes Load return false.
                                    default:
                                        return false;
                                }
                            }
                        }

                        // Only Layout and ViewConfiguration are read from child elements; any
                        // other child is ignored.
                        foreach (var xElement in element.Elements())
                        {
                            Properties property;
                            if (System.Enum.TryParse(xElement.Name.ToString(), out property))
                            {
                                switch (property)
                                {
                                    case Properties.Layout:
                                        // A wrapper with no child element, which is what Save
                                        // writes for a null value, leaves the property unchanged;
                                        // only the first child is used.
                                        if (xElement.HasElements)
                                        {
                                            Layout = xElement.FirstElement();
                                        }

                                        break;
                                    case Properties.ViewConfiguration:
                                        if (xElement.HasElements)
                                        {
                                            ViewConfiguration = xElement.FirstElement();
                                        }

                                        break;
                                }
                            }
                        }

                        break;

                    default:
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Produces the shape that Load reads: scalar values as attributes, and Layout and
        /// ViewConfiguration each nested inside a wrapper element with the same name.
        /// </summary>
        public XElement Save()
        {
            var returnValue = new XElement(XmlElementName);

            returnValue.SetAttributeValue("Version", VersionEnum.V2);
            // The Guid and the enums are written with ToString, so Type becomes a name such as
            // "Current", which Enum.Parse in Load turns back into the enum.
            returnValue.SetAttributeValue("Id", Id);
            returnValue.SetAttributeValue("SortIndex", SortIndex);
            // SetAttributeValue with a null value writes no attribute, so a null
            // TranslationNameKey, UserDefinedName or window state is omitted and stays unset after
            // Load.
            returnValue.SetAttributeValue("TranslationNameKey", TranslationNameKey);
            returnValue.SetAttributeValue("UserDefinedName", UserDefinedName);
            returnValue.SetAttributeValue("MainWindowPositionSizeAndWindowsState", MainWindowPositionSizeAndWindowsState);
            returnValue.SetAttributeValue("Type", Type);

            if (ImageAsByteStream != null)
            {
                returnValue.SetAttributeValue("PreviewImage", Convert.ToBase64String(ImageAsByteStream));
            }

            // Adding null content adds nothing, so a null Layout is saved as an empty <Layout/>
            // wrapper.
            var xNew = new XElement("Layout");
            xNew.Add(Layout);
            returnValue.Add(xNew);

            xNew = new XElement("ViewConfiguration");
            xNew.Add(ViewConfiguration);
            returnValue.Add(xNew);

            return returnValue;
        }
    }
}
