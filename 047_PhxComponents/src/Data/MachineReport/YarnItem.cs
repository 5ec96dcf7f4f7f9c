/*
 * Holds one yarn's consumption figures for a machine report and converts them to and from a
 * "yarnItem" XML element. WriteXml builds the element with LINQ to XML, and ReadXml pulls values
 * back with a forward-only XmlReader, so the two must agree on element names. The feeder number is
 * stored as a zero-based ushort and appears in XML as a label such as "2B": FdfIdToName produces
 * it on write and FdfNameToId parses it on read. The static MachineReport.UsedVersion decides
 * which optional elements are written, while reading accepts every known element whatever the
 * version.
 */
using System;
using System.Xml;
using System.Xml.Linq;

using System.Globalization;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.MachineReport
{
    public class YarnItem : IYarnItem
    {
        /// <summary>
        /// Written as the id attribute of the yarnItem element; ReadXml does not read that
        /// attribute back.
        /// </summary>
        public ushort YarnKey
        { get; set; }

        /// <summary>
        /// Zero-based feeder number, counted in groups of four; it appears in XML as a label such
        /// as "1A".
        /// </summary>
        public ushort YarnFeederName
        { get; set; }

        /// <summary>
        /// Written lowercased; its presence also decides whether the weight element is written.
        /// </summary>
        public YarnQualityUnit? WeightType
        { get; set; }

        public double? Weight
        { get; set; }

        public double? PercentWeight
        { get; set; }

        public double? Length
        { get; set; }

        /// <summary>
        /// Written as lengthPercent from Version_1_5 onward and as percent below it; ReadXml
        /// accepts either name.
        /// </summary>
        public double? PercentLength
        { get; set; }

        public string Description
        { get; set; }

        /// <summary>
        /// Producer and Vendor are written only when UsedVersion is at least Version_2_0 and the
        /// value is non-empty.
        /// </summary>
        public string Producer
        { get; set; }

        public string Vendor
        { get; set; }

        /// <summary>
        /// Splits the number into a group of four, printed one-based, and a position within the
        /// group mapped to A to D. For example 5 gives 5 / 4 = 1 and 5 % 4 = 1, so "2B", and 0
        /// gives "1A".
        /// </summary>
        internal string FdfIdToName(int ycNum)
        {
            char[] yfNameSuffix = new char[] { 'A', 'B', 'C', 'D' };
            int yfNum = ycNum / 4;
            int ycSubNum = ycNum % 4;
            return string.Format("{0}{1}", yfNum + 1, yfNameSuffix[ycSubNum]);
        }

        /// <summary>
        /// Inverse of FdfIdToName: everything before the last character is the one-based group and
        /// the last character is the offset. For "2B", (2 - 1) * 4 = 4 plus 1 for B gives 5. If the
        /// prefix does not parse, as with "B", id stays 0 and only the letter counts, giving 1. A
        /// last character other than uppercase A to D adds nothing, and an empty name makes
        /// Substring throw.
        /// </summary>
        internal ushort FdfNameToId(string name)
        {
            ushort id = 0;
            ushort dg;
            if (ushort.TryParse(name.Substring(0, name.Length - 1), out dg))
            {
                id = (ushort)((dg - 1) * 4);
            }
            switch (name[name.Length - 1])
            {
                case 'A':
                    break;
                case 'B':
                    id++;
                    break;
                case 'C':
                    id += 2;
                    break;
                case 'D':
                    id += 3;
                    break;
            }
            return id;


        }
        /// <summary>
        /// The new element is attached to parentNode before its children are added, and the
        /// children appear in the order of the steps below.
        /// </summary>
        public void WriteXml(XElement parentNode)
        {
            XElement yarnItem = new XElement("yarnItem", new XAttribute("id", YarnKey.ToString()));
            parentNode.Add(yarnItem);

            yarnItem.Add(new XElement("yarnFeeder", FdfIdToName(YarnFeederName)));
            if (WeightType != null)
                yarnItem.Add(new XElement("weightType", WeightType == null ? null : WeightType.ToString().ToLower()));
            // Like weightType, the weight element is written only when WeightType is set.
            if (WeightType != null)
                yarnItem.Add(new XElement("weight", Weight == null ? null : Weight.Value.ToString("0.00", NumberFormatInfo.InvariantInfo)));
            // Values use the invariant "0.00" format, so 3.5 becomes "3.50" with a dot separator
            // in every culture. The weight percentage is left out below Version_1_5.
            if (PercentWeight != null && MachineReport.UsedVersion >= MachineReport.Version_1_5)
                yarnItem.Add(new XElement("weightPercent", PercentWeight == null ? null : PercentWeight.Value.ToString("0.00", NumberFormatInfo.InvariantInfo)));
            if (Length != null)
                yarnItem.Add(new XElement("length", Length == null ? null : Length.Value.ToString("0.00", NumberFormatInfo.InvariantInfo)));
            if (PercentLength != null)
            {
                if (MachineReport.UsedVersion >= MachineReport.Version_1_5)
                    yarnItem.Add(new XElement("lengthPercent", PercentLength == null ? null : PercentLength.Value.ToString("0.00", NumberFormatInfo.InvariantInfo)));
                else
                    yarnItem.Add(new XElement("percent", PercentLength == null ? null : PercentLength.Value.ToString("0.00", NumberFormatInfo.InvariantInfo)));
            }
            // Null or empty strings are left out rather than written as empty elements.
            if (!string.IsNullOrEmpty(Description))
                yarnItem.Add(new XElement("description", Description));
            if (MachineReport.UsedVersion >= MachineReport.Version_2_0)
            {
                if (!string.IsNullOrEmpty(Producer))
                    yarnItem.Add(new XElement("producer", Producer));
                if (!string.IsNullOrEmpty(Vendor))
                    yarnItem.Add(new XElement("vendor", Vendor));
            }
        }

        /// <summary>
        /// Expects the reader at or inside the yarnItem element and advances until that element's
        /// end tag, matched case-insensitively. For each recognised non-empty child, Read moves
        /// onto the text node and the value is taken from there. Empty elements, unknown elements
        /// and the id attribute are skipped, so those properties keep their previous values.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.EndElement:
                        if (string.Compare(reader.Name, "yarnItem", StringComparison.InvariantCultureIgnoreCase) == 0)
                            goto exit_loop;
                        break;
                    case XmlNodeType.Element:
                        // Empty elements such as <weight/> carry no text, so they are passed over
                        // and the property is left unchanged.
                        if (!reader.IsEmptyElement)
                        {
                            if (string.Compare("yarnFeeder", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                // ReadContentAsString leaves the reader on the child's end tag,
                                // which the outer loop's next Read steps past.
                                reader.Read();
                                this.YarnFeederName = FdfNameToId(reader.ReadContentAsString());
                                break;
                            }
                            else
                            if (string.Compare("weightType", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                reader.Read();
                                // Compares the text case-insensitively with the enum names, so the
                                // lowercased name written by WriteXml matches. Text that matches
                                // no name leaves WeightType unchanged.
                                foreach (YarnQualityUnit weightType in Enum.GetValues(typeof(YarnQualityUnit)))
                                    if (string.Compare(reader.Value, weightType.ToString(), StringComparison.InvariantCultureIgnoreCase) == 0)
                                    {
                                        this.WeightType = weightType;
                                        break;
                                    }
                                break;
                            }
                            else
                            if (string.Compare("weight", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                reader.Read();
                                // ReadContentAsDouble follows XML number rules, so the invariant
                                // text written above parses whatever the current culture;
                                // non-numeric text throws.
                                this.Weight = reader.ReadContentAsDouble();
                                break;
                            }
                            else
                            if (string.Compare("weightPercent", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                reader.Read();
                                this.PercentWeight = reader.ReadContentAsDouble();
                                break;
                            }
                            else
                            if (string.Compare("length", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                reader.Read();
                                this.Length = reader.ReadContentAsDouble();
                                break;
                            }
                            else
                            if (string.Compare("lengthPercent", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                reader.Read();
                                this.PercentLength = reader.ReadContentAsDouble();
                                break;
                            }
                            else
                            if (string.Compare("percent", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                // The pre-1.5 element name percent fills the same property as
                                // lengthPercent.
                                reader.Read();
                                this.PercentLength = reader.ReadContentAsDouble();
                                break;
                            }
                            else
                            if (string.Compare("description", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                reader.Read();
                                this.Description = reader.ReadContentAsString();
                                break;
                            }
                            else
                            if (string.Compare("producer", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                reader.Read();
                                this.Producer = reader.ReadContentAsString();
                                break;
                            }
                            else
                            if (string.Compare("vendor", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                reader.Read();
                                this.Vendor = reader.ReadContentAsString();
                                break;
                            }
                        }
                        break;
                }
            }
        exit_loop:
            return;
        }

    }
}
