/*
 * Holds one take-down entry keyed by WMF, with optional wm, min, max and n-range values and a
 * description. It maps the entry to and from a mainTakeDownItem element, with WMF as the id
 * attribute and the other values as child elements.
 */
using System.Xml;
using System.Xml.Linq;
using System;

namespace Phx.Components.Data.MachineReport
{
    public class MainTakeDownItem : IMainTakeDownItem
    {
        public ushort WMF { get; set; }
        public ushort? WM { get; set; }
        public ushort? WMmin { get; set; }
        public ushort? WMmax { get; set; }
        public ushort? WMNmin { get; set; }
        public ushort? WMNmax { get; set; }
        public string? Description { get; set; }

        public void WriteXml(XElement parentNode)
        {
            XElement node = new XElement("mainTakeDownItem", new XAttribute("id", WMF.ToString()));
            parentNode.Add(node);
            // A null value gives an empty child element; description is the only child left out
            // entirely when it is empty.
            node.Add(new XElement("wm", WM));
            node.Add(new XElement("wmMin", WMmin));
            node.Add(new XElement("wmMax", WMmax));
            node.Add(new XElement("nMin", WMNmin));
            node.Add(new XElement("nMax", WMNmax));
            if (!string.IsNullOrEmpty(Description))
                node.Add(new XElement("description", Description));
        }

        public void ReadXml(XmlReader reader)
        {
            // Reads child elements until </mainTakeDownItem>. The id attribute is not read here,
            // so WMF keeps its current value. Self-closing children leave their properties
            // unchanged, so nulls written by WriteXml stay null.
            while (reader.Read())
            {
                XmlNodeType nType = reader.NodeType;
                if (nType == XmlNodeType.EndElement && string.Compare(reader.Name, "mainTakeDownItem", StringComparison.InvariantCultureIgnoreCase) == 0)
                    break;
                if (nType == XmlNodeType.Element && !reader.IsEmptyElement)
                {
                    if (string.Compare("wm", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        reader.Read();
                        // ReadContentAsInt throws on text that is not an integer. The result is
                        // narrowed to ushort: in an unchecked context, 70000 becomes 4464 and -1
                        // becomes 65535.
                        WM = (ushort)reader.ReadContentAsInt();
                    }
                    else if (string.Compare("wmMin", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        reader.Read();
                        WMmin = (ushort)reader.ReadContentAsInt();
                    }
                    else if (string.Compare("wmMax", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        reader.Read();
                        WMmax = (ushort)reader.ReadContentAsInt();
                    }
                    else if (string.Compare("nMin", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        reader.Read();
                        WMNmin = (ushort)reader.ReadContentAsInt();
                    }
                    else if (string.Compare("nMax", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        reader.Read();
                        WMNmax = (ushort)reader.ReadContentAsInt();
                    }
                    else if (string.Compare("description", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        reader.Read();
                        Description = reader.ReadContentAsString();
                    }
                }
            }
        }
    }
}
