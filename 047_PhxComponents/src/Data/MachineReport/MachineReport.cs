/*
 * Assembles a machine report from a header, a pattern section and two machine-data sections, and
 * saves it to or loads it from an XML file. Fill builds the header, pattern and requirement
 * sections from the technic state. WriteXml places every non-null section under a configData root
 * whose schema location depends on UsedVersion. ReadXml scans a file and replaces each section it
 * finds. UsedVersion is shared static state that Header also consults.
 */
using Phx.Components.Data.PatternData.State;
using System.Configuration;
using System.Xml;
using System.Xml.Linq;
using System;

namespace Phx.Components.Data.MachineReport
{
    internal class MachineReport : IMachineReport
    {
        public static System.Version Version_1_0 = new System.Version(1, 0);
        public static System.Version Version_1_5 = new System.Version(1, 5);
        public static System.Version Version_2_0 = new System.Version(2, 0);

        /// <summary>
        /// Cache for UsedVersion; while it is null, the next read resolves the version again from
        /// the app settings.
        /// </summary>
        public static System.Version? usedVersion = null;
        public static System.Version UsedVersion
        {
            get
            {
                if (usedVersion is { })
                    return usedVersion;
                // The default is stored before the lookup, so an unrecognised setting such as
                // "3.0" leaves 1.5. The setting is compared with Version.ToString, which yields
                // "1.0", "1.5" and "2.0" here.
                usedVersion = Version_1_5;
                //	Default Version, wird überschrieben, falls "CFGX_VER" eine hinterlegte Version bestimmt
                try
                {
                    // AppSettingsReader.GetValue throws InvalidOperationException when CFGX_VER is
                    // absent; that exception is caught and the default stands.
                    string value = new AppSettingsReader().GetValue("CFGX_VER", typeof(string)).ToString();
                    if (value == Version_1_0.ToString())
                        usedVersion = Version_1_0;
                    else if (value == Version_1_5.ToString())
                        usedVersion = Version_1_5;
                    else if (value == Version_2_0.ToString())
                        usedVersion = Version_2_0;
                }
                catch (InvalidOperationException) { }
                return usedVersion;
            }
        }

        private Header? header;
        private Pattern? pattern;
        private McData? mcDataRequirement;
        private McData? mcDataDescription;

        /// <summary>
        /// All sections start null, and WriteXml skips a null section.
        /// </summary>
        public MachineReport()
        {
            header = null;
            pattern = null;
            mcDataRequirement = null;
            mcDataDescription = null;
        }

        public IHeader? Header => header;
        public IPattern? Pattern => pattern;
        public IMcData? McDataRequirement => mcDataRequirement;   //  Maschinenanforderungen
        public IMcData? McDataDescription => mcDataDescription;  //  Maschinenparameter

        //========================================================================================================
        public void Fill(ITechnicStateData state)
        {
            // Fill replaces header, pattern and requirement but leaves mcDataDescription as it
            // was, so after Fill on a new instance no description section is written.
            header = new Header();
            header.Fill(state);
            pattern = new Pattern();
            pattern.Fill(state);
            mcDataRequirement = new McData();
            // McDataRequirement returns the field assigned just above, and the report itself is
            // handed to McData.Fill.
            McDataRequirement.Fill(state, this);
        }

        public void WriteXml(string filename)
        {
            XDocument xdoc = new XDocument(new XProcessingInstruction("xml-stylesheet", "type=\"text/xsl\" href=\"patternreport.xsl\""));
            System.Xml.Linq.XNamespace xmlSchemaInstanceNamespace = XNamespace.Get("http://www.w3.org/2001/XMLSchema-instance");
            XElement rootNode = new XElement("configData");
            rootNode.Add(new XAttribute(XNamespace.Xmlns + "xsi", "http://www.w3.org/2001/XMLSchema-instance"));
            // Version equality is by value, so exactly one schema location, matching UsedVersion,
            // is added.
            if(UsedVersion == Version_1_0)
                rootNode.Add(new XAttribute(xmlSchemaInstanceNamespace + "noNamespaceSchemaLocation", @"..\Schema\cfgx_1.0.xsd"));
            if(UsedVersion == Version_1_5)
                rootNode.Add(new XAttribute(xmlSchemaInstanceNamespace + "noNamespaceSchemaLocation", @"..\Schema\cfgx_1.5.xsd"));
            if(UsedVersion == Version_2_0)
                rootNode.Add(new XAttribute(xmlSchemaInstanceNamespace + "noNamespaceSchemaLocation", @"..\Schema\cfgx_2.0.xsd"));

            xdoc.Add(rootNode);
            // Sections are written in the fixed order header, pattern, requirement, description;
            // Save overwrites an existing file.
            header?.WriteXml(rootNode);
            pattern?.WriteXml(rootNode);
            mcDataRequirement?.WriteXml(rootNode);
            mcDataDescription?.WriteXml(rootNode);
            xdoc.Save(filename);
        }

        public void ReadXml(string filename)
        {
            // Self-closing start elements are skipped, so <header/> leaves the current header
            // untouched. A section absent from the file keeps its previous value.
            XmlReader reader = XmlReader.Create(filename);
            while (reader.Read())
            {
                if (reader.IsStartElement() && !reader.IsEmptyElement)
                {
                    if (string.Compare(reader.Name, "header", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        header = new Header();
                        header.ReadXml(reader);
                    }
                    if (string.Compare(reader.Name, "pattern", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        pattern = new Pattern();
                        pattern.ReadXml(reader);
                    }
                    if (string.Compare(reader.Name, "mcData", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        // On an element, MoveToNextAttribute goes to the first attribute, so only
                        // that attribute is checked for type. An mcData whose first attribute is
                        // not type, or whose type is neither requirement nor description, is
                        // ignored.
                        reader.MoveToNextAttribute();
                        if (string.Compare(reader.Name, "type", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            if (string.Compare(reader.Value, "requirement", StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                mcDataRequirement = new McData();
                                mcDataRequirement.ReadXml(reader);
                            }
                            else if (string.Compare(reader.Value, "description", StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                mcDataDescription = new McData();
                                mcDataDescription.ReadXml(reader);
                            }
                        }
                    }
                }
            }
            reader.Close();
            reader.Dispose();
        }
    }
}
