/*
 * Describes how one yarn is fed at a yarn feeder, covering feed wheel, measuring wheel, tensioner
 * and brake settings, and converts it to and from a "yarnItem" XML element. WriteXml always writes
 * useFeedWheel, writes the feed wheel details only when UseFeedWheel is true, and leaves out null
 * or empty values. ReadXml reads every known child whatever that flag holds. Several XML names
 * differ from the property names (feedWheelType, count, yarnBrakeTension), so both methods must be
 * changed together.
 */
using System;
using System.Xml;
using System.Xml.Linq;

using System.Globalization;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.MachineReport
{
    public class YarnfeederYarnItem : IYarnfeederYarnItem
    {
        /// <summary>
        /// Written as the id attribute; ReadXml does not read it back.
        /// </summary>
        public int YarnId { get; set; }


        /// <summary>
        /// Can be null, false or true; only true causes the feed wheel details to be written.
        /// </summary>
        public bool? UseFeedWheel { get; set; }


        /// <summary>
        /// Written only when UseFeedWheel is true and this value is non-null.
        /// </summary>
        public bool? FeedWheelDeviation { get; set; }


        /// <summary>
        /// Serialized under the element name feedWheelType.
        /// </summary>
        public FeedWheelTechnicType? FeedWheelTechnicType { get; set; }


        public int? FeedWheelGroup { get; set; }


        /// <summary>
        /// Typed as FournisseurModel, but ReadXml only recognises values that also exist in the
        /// FeedWheelName enum.
        /// </summary>
        public FournisseurModel? FeedWheelName { get; set; }


        public int? MeasuringWheel { get; set; }


        /// <summary>
        /// Held in tenths in memory; 35 is written as "3.5" and read back as 35.
        /// </summary>
        public int? TensionerPosition { get; set; }


        public string YarnBrakeFKE { get; set; }

        public string YarnBrakeFeedWheel { get; set; }

        /// <summary>
        /// Serialized under the element name yarnBrakeTension.
        /// </summary>
        public string YarnBrakeTensioner { get; set; }

        /// <summary>
        /// Serialized under the element name count.
        /// </summary>
        public int? YarnCount { get; set; }
        /// <summary>
        /// Bezeichnung Garn
        /// </summary>
        public string YarnIdentifier { get; set; }

        public string YarnThreadingSide { get; set; }

        public string Description { get; set; }

        public void WriteXml(XElement parentNode)
        {
            XElement yarnItem = new XElement("yarnItem", new XAttribute("id", YarnId.ToString()));
            parentNode.Add(yarnItem);
            
            
            
            // bool.ToString gives "True" or "False", and lowercasing yields the "true" or "false"
            // form that ReadContentAsBoolean accepts. A null value produces an empty useFeedWheel
            // element, which ReadXml skips.
            yarnItem.Add(new XElement("useFeedWheel", UseFeedWheel == null ? null : UseFeedWheel.ToString().ToLower() ));
            // A null or false flag drops all feed wheel details, even when those properties hold
            // values.
            if (UseFeedWheel == true)
            {
                if (FeedWheelDeviation != null)
                    yarnItem.Add(new XElement("feedWheelDeviation",
                        FeedWheelDeviation == null ? null : FeedWheelDeviation.ToString().ToLower() ));
                if (FeedWheelGroup != null)
                    yarnItem.Add(new XElement("feedWheelGroup", FeedWheelGroup == null ? null : FeedWheelGroup.ToString()));
                if (FeedWheelTechnicType != null)
                    yarnItem.Add(new XElement("feedWheelType", 
                        FeedWheelTechnicType == null ? null : FeedWheelTechnicType.ToString() ));
                if (FeedWheelName != null)
                    yarnItem.Add(new XElement("feedWheelName", FeedWheelName == null ? null : FeedWheelName.ToString()));
                if (MeasuringWheel != null)
                    yarnItem.Add(new XElement("measuringWheel", MeasuringWheel == null ? null : MeasuringWheel.ToString()));
                // Requires Version_2_0 or later. The value is divided by 10 and formatted
                // invariantly with one decimal, so 35 gives "3.5" and 7 gives "0.7".
                if (TensionerPosition != null && MachineReport.UsedVersion >= MachineReport.Version_2_0)
                    yarnItem.Add(new XElement("tensionerPosition", (TensionerPosition.Value / 10.0).ToString("0.0", NumberFormatInfo.InvariantInfo)));
            }
            // These fields do not depend on the feed wheel flag and are written whenever they are
            // set.
            if (YarnCount != null)
                yarnItem.Add(new XElement("count", YarnCount == null ? null : YarnCount.ToString()));
            if (!string.IsNullOrEmpty(YarnIdentifier))
                yarnItem.Add(new XElement("identifier", YarnIdentifier));
            if (!string.IsNullOrEmpty(YarnThreadingSide))
                yarnItem.Add(new XElement("threadingSide", YarnThreadingSide));
            if (!string.IsNullOrEmpty(YarnBrakeFKE))
                yarnItem.Add(new XElement("yarnBrakeFKE", YarnBrakeFKE));
            if (!string.IsNullOrEmpty(YarnBrakeFeedWheel))
                yarnItem.Add(new XElement("yarnBrakeFeedWheel", YarnBrakeFeedWheel));
            if (!string.IsNullOrEmpty(YarnBrakeTensioner))
                yarnItem.Add(new XElement("yarnBrakeTension", YarnBrakeTensioner));
            if (!string.IsNullOrEmpty(Description))
                yarnItem.Add(new XElement("description", Description));
        }

        /// <summary>
        /// Expects the reader at or inside the yarnItem element and advances until its end tag,
        /// matched case-insensitively. Each recognised non-empty child is read from its text node.
        /// Empty and unknown elements are skipped, and properties whose elements are absent keep
        /// their previous values.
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
                        if (!reader.IsEmptyElement)
                        {
                            if (string.Compare("useFeedWheel", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                reader.Read();
                                // Accepts the XML boolean forms true, false, 1 and 0; other text
                                // throws.
                                this.UseFeedWheel = reader.ReadContentAsBoolean();
                                break;
                            }
                            else
                            if (string.Compare("feedWheelDeviation", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                reader.Read();
                                this.FeedWheelDeviation = reader.ReadContentAsBoolean();
                                break;
                            }
                            else
                            if (string.Compare("feedWheelGroup", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                reader.Read();
                                this.FeedWheelGroup = reader.ReadContentAsInt();
                                break;
                            }
                            else
                            if (string.Compare("feedWheelType", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                reader.Read();
                                // Compares the text case-insensitively with the enum names; with
                                // no match, FeedWheelTechnicType stays unchanged.
                                foreach (FeedWheelTechnicType feedWheelType in Enum.GetValues(typeof(FeedWheelTechnicType)))
                                    if (string.Compare(feedWheelType.ToString(), reader.Value, StringComparison.InvariantCultureIgnoreCase) == 0)
                                        this.FeedWheelTechnicType = feedWheelType;
                                break;
                            }
                            else
                            if (string.Compare("feedWheelName", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                reader.Read();
                                // Walks the FeedWheelName values, converts each numerically to
                                // FournisseurModel and compares that type's name with the text. A
                                // written name is therefore accepted only if its FournisseurModel
                                // value is also defined in FeedWheelName.
                                foreach (FeedWheelName feedWheelName in Enum.GetValues(typeof(FeedWheelName)))
                                {
                                    FournisseurModel feederQuality = (FournisseurModel)feedWheelName;
                                    if (string.Compare(feederQuality.ToString(), reader.Value, StringComparison.InvariantCultureIgnoreCase) == 0)
                                        this.FeedWheelName = feederQuality;
                                }
                                break;
                            }
                            else
                            if (string.Compare("measuringWheel", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                reader.Read();
                                this.MeasuringWheel = reader.ReadContentAsInt();
                                break;
                            }
                            else
                            if (string.Compare("tensionerPosition", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                reader.Read();
                                // Reverses the scaling used on write, so "3.5" becomes 35. The
                                // cast truncates toward zero and drops any further digits, so
                                // "3.57" gives 35.
                                this.TensionerPosition = (int)(reader.ReadContentAsDouble () * 10);
                                break;
                            }
                            else
                            if (string.Compare("count", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                reader.Read();
                                // Throws if the text is not an integer.
                                this.YarnCount = reader.ReadContentAsInt();
                                break;
                            }
                            else
                            if (string.Compare("identifier", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                reader.Read();
                                this.YarnIdentifier = reader.ReadContentAsString();
                                break;
                            }
                            else
                            if (string.Compare("threadingSide", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                reader.Read();
                                this.YarnThreadingSide = reader.ReadContentAsString();
                                break;
                            }
                            else
                            if (string.Compare("yarnBrakeFKE", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                reader.Read();
                                this.YarnBrakeFKE = reader.ReadContentAsString();
                                break;
                            }
                            else
                            if (string.Compare("yarnBrakeFeedWheel", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                reader.Read();
                                this.YarnBrakeFeedWheel = reader.ReadContentAsString();
                                break;
                            }
                            else
                            if (string.Compare("yarnBrakeTension", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                // The element name yarnBrakeTension fills YarnBrakeTensioner,
                                // matching the name WriteXml uses.
                                reader.Read();
                                this.YarnBrakeTensioner = reader.ReadContentAsString();
                                break;
                            }
                            else
                            if (string.Compare("description", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                reader.Read();
                                this.Description = reader.ReadContentAsString();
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
