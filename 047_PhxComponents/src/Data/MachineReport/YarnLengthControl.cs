/*
 * Carries a yarn length control's type and its left and right counts, written as a
 * yarnLengthControl element with type, left and right children and read back from an XmlReader.
 * Type starts as Undef, and ReadXml overwrites it only when the text names a known type.
 */
using System;
using System.Xml;
using System.Xml.Linq;


namespace Phx.Components.Data.MachineReport
{
    internal class YarnLengthControl : IYarnLengthControl
    {
        /// <summary>
        /// Undef is the value that remains after ReadXml when the type text is missing or not
        /// recognised.
        /// </summary>
        public YarnLengthControl()
        {
            this.Type = YarnLengthControlType.Undef;
        }
        public YarnLengthControlType Type { get; set; }


        public int CountLeft { get; set; }


        public int CountRight { get; set; }

        public void WriteXml(XElement parentNode)
        {
            XElement yarnLengthControl = new XElement("yarnLengthControl");
            parentNode.Add(yarnLengthControl);

            // Lowercased enum name, for example ASCON becomes "ascon", the form ReadXml's switch
            // expects. Undef is written as "undef", which ReadXml does not map, so a freshly
            // constructed object keeps Undef.
            yarnLengthControl.Add(new XElement("type", this.Type.ToString().ToLower()));
            yarnLengthControl.Add(new XElement("left", CountLeft.ToString()));
            yarnLengthControl.Add(new XElement("right", CountRight.ToString()));
        }

        /// <summary>
        /// Reads forward until the yarnLengthControl end tag, matched case-insensitively; empty and
        /// unknown child elements are skipped.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.EndElement:
                        if (string.Compare(reader.Name, "yarnLengthControl", StringComparison.InvariantCultureIgnoreCase) == 0)
                            goto exit_loop;
                        break;
                    case XmlNodeType.Element:
                        if (!reader.IsEmptyElement)
                        {
                            if (string.Compare("type", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                reader.Read();
                                // Only "ascon" and "stixx" are mapped after lowercasing; any other
                                // text leaves Type as it was.
                                switch (reader.Value.ToLower())
                                {
                                    case "ascon": this.Type = YarnLengthControlType.ASCON; break;
                                    case "stixx": this.Type = YarnLengthControlType.STIXX; break;
                                }
                                break;
                            }
                            else
                            if (string.Compare("left", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                reader.Read();
                                // Throws if the text is not an integer.
                                this.CountLeft = reader.ReadContentAsInt();
                                break;
                            }
                            else
                            if (string.Compare("right", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                reader.Read();
                                this.CountRight = reader.ReadContentAsInt();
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
