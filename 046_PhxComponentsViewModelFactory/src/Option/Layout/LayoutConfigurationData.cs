/*
 * Reads and writes the saved layout configuration. It is a LayoutConfigurationData element with
 * Version and LastTimeSelectedLayout attributes and one child element per
 * LayoutConfigurationItemData. Save always writes the current version, V4. Load fills the object
 * only for V3 and V4 and returns false for V1, V2 or a missing version.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Phx.Components.ViewModelFactory.Option.Layout
{
    public class LayoutConfigurationData
    {
        //This is the current version of the Application Layout Configuration inheritance file.
        private VersionEnum CurrentVersion = VersionEnum.V4;

        public LayoutConfigurationData()
        {
        }

        #region Public Properties

        public Guid LastTimeSelectedLayout { get; set; }

        public IList<LayoutConfigurationItemData> Items { get; } = [];

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Returns false when the data must be rejected and true otherwise. That includes an
        /// element with another name, in which case nothing is loaded. Items is not cleared first,
        /// so loading twice appends.
        /// </summary>
        public Boolean Load(XElement element)
        {
            if (element.Name != RootElementName)
                return true;

            XAttribute? verionAtt = element.Attribute("Version");
            if (verionAtt is null)
                return false;

            // Parsing is case-sensitive and also accepts numbers, so "2" gives V3. A number beyond
            // the enum, such as "9", reaches the default case and returns true with nothing
            // loaded.
            if (!System.Enum.TryParse(verionAtt.Value, out VersionEnum versionEnum))
                return false;

            switch (versionEnum)
            {
                case VersionEnum.V1:
                case VersionEnum.V2:
                    return false;

                case VersionEnum.V3:
                case VersionEnum.V4:
                    foreach (XAttribute attribute in element.Attributes())
                    {
                        // Attributes whose names are not members of Properties are skipped without
                        // failing the load.
                        if (System.Enum.TryParse(attribute.Name.ToString(), out Properties propertiesEnum))
                        {
                            if (propertiesEnum is Properties.Version)
                                continue;

                            if (propertiesEnum is Properties.LastTimeSelectedLayout)
                            {
                                // An unparseable id leaves LastTimeSelectedLayout at its previous
                                // value and does not fail the load.
                                if (Guid.TryParse(attribute.Value.ToUpper(), out Guid lastLayout))
                                    LastTimeSelectedLayout = lastLayout;
                            }
                            else
                                return false;
                        }
                    }

                    foreach (XElement subElement in element.Elements())
                    {
                        LayoutConfigurationItemData itemData = new();
                        // The first child that fails to load makes the whole load return false,
                        // but items added before it stay in Items.
                        if (itemData.Load(subElement))
                            Items.Add(itemData);
                        else
                            return false;
                    }
                    break;
                default:
                    break;
            }

            return true;
        }

        public XElement Save()
        {
            XElement xmlRoot = new(RootElementName);
            // The enum is written by name, e.g. "V4", which is the form Load parses back.
            xmlRoot.SetAttributeValue("Version", CurrentVersion);
            xmlRoot.SetAttributeValue("LastTimeSelectedLayout", LastTimeSelectedLayout);

            foreach (LayoutConfigurationItemData item in Items)
            {
                XElement itemElement = item.Save();
                xmlRoot.Add(itemElement);
            }

            return xmlRoot;
        }

        #endregion Public Methods

        #region Private Constants

        private static readonly XName RootElementName = "LayoutConfigurationData";

        #endregion Private Constants

        #region Private Enums

        /// <summary>
        /// Member names must match the Version attribute text exactly, so renaming one stops files
        /// with that text from loading.
        /// </summary>
        private enum VersionEnum
        {
            V1,
            V2,
            V3,
            V4
        }

        private enum Properties
        {
            Version,
            LastTimeSelectedLayout
        }

        #endregion Private Enums
    }
}
