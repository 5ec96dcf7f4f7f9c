/*
 * Reads and writes one knittingTechniqueSystem element. The element carries the system's Id plus a
 * Technique flag set stored as five true/false attributes, one per cam flag, from a table shared
 * by WriteXml and ReadXml.
 */
using System.Xml;
using System.Xml.Linq;
using System;

namespace Phx.Components.Data.MachineReport
{
    internal class KnittingTechniqueItem : IKnittingTechniqueItem
    {
        public int Id { get; set; }
        public KnittingTechniqueCam Technique { get; set; }

        public void WriteXml(XElement parentNode)
        {
            XElement node = new XElement("knittingTechniqueSystem");
            parentNode.Add(node);

            (KnittingTechniqueCam Mask, string Attribute)[] table = new[]
            {
                (KnittingTechniqueCam.Standard, "standard"),
                (KnittingTechniqueCam.PlushLeft, "plushLeft"),
                (KnittingTechniqueCam.PlushRight, "plushRight"),
                (KnittingTechniqueCam.SplitFront, "splitFront"),
                (KnittingTechniqueCam.SplitRear, "splitRear"),
                };
            node.Add(new XAttribute("id", Id));
            // A flag is written as "true" when any of its bits are set in Technique, so all five
            // attributes always appear.
            foreach ((KnittingTechniqueCam mask, string attribute) in table)
                node.Add(new XAttribute(attribute, (Technique & mask) != 0 ? "true" : "false"));
        }

        /// <summary>
        /// Expects the reader on the element itself. The loop's first pass sees the element name,
        /// which matches neither id nor a flag, and MoveToNextAttribute then walks the attributes,
        /// leaving the reader on the last one.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            (KnittingTechniqueCam Mask, string Text)[] table = new[]
            {
                (KnittingTechniqueCam.Standard, "standard"),
                (KnittingTechniqueCam.PlushLeft, "plushLeft"),
                (KnittingTechniqueCam.PlushRight, "plushRight"),
                (KnittingTechniqueCam.SplitFront, "splitFront"),
                (KnittingTechniqueCam.SplitRear, "splitRear"),
                };
            if (reader.HasAttributes)
            {
                do
                {
                    if (string.Compare("id", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        if (int.TryParse(reader.Value, out int value))
                            Id = value;
                    }
                    else
                    {
                        foreach ((KnittingTechniqueCam mask, string text) in table)
                        {
                            if (string.Compare(text, reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                // Flags are only OR-ed in, so "false" or any other text leaves
                                // Technique unchanged, and bits set before the call stay set. An
                                // id that does not parse as int keeps the old Id.
                                if (string.Compare("true", reader.Value, StringComparison.InvariantCultureIgnoreCase) == 0)
                                    Technique |= mask;
                            }
                        }
                    }
                } while (reader.MoveToNextAttribute());
            }
        }
    }
}
