/*
 * Collects the report's knitting techniques as a flag value plus a list of per-system items, and
 * writes both into one knittingTechnique element. WriteXml emits a named entry for each set flag,
 * then each item's own element. ReadXml rebuilds only the item list from knittingTechniqueSystem
 * children.
 */
using Phx.Components.Data.PatternData.State;
using System.Xml;
using System.Xml.Linq;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Phx.Components.Data.MachineReport
{
    internal class KnittingTechniqueTable : IKnittingTechniqueTable
    {
        public KnittingTechniquePatternEnum UsedKnittingTechniquePattern { get; set; }

        private readonly List<IKnittingTechniqueItem> table = new List<IKnittingTechniqueItem>();

        /// <summary>
        /// Starts as Standard, which is not among the names in the WriteXml table.
        /// </summary>
        public KnittingTechniqueTable() => UsedKnittingTechniquePattern = KnittingTechniquePatternEnum.Standard;

        //  IKnittingTechniqueTable:
        public IEnumerable<IKnittingTechniqueItem> Items => table;

        public IEnumerator<IKnittingTechniqueItem> GetEnumerator() => table.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Add(IKnittingTechniqueItem item) => table.Add(item);

        /// <summary>
        /// Fill leaves both the flags and the item list unchanged.
        /// </summary>
        public void Fill(ITechnicStateData state)
        {
        }

        public void WriteXml(XElement parentNode)
        {
            (KnittingTechniquePatternEnum Mask, string Text)[] tableData = new[]
            {
                (KnittingTechniquePatternEnum.Plush, "Plush"),
                (KnittingTechniquePatternEnum.FlexibleStitch, "FlexibleStitch"),
                (KnittingTechniquePatternEnum.FullyFashion, "FullyFashion"),
                (KnittingTechniquePatternEnum.Split, "Split"),
                (KnittingTechniquePatternEnum.Intarsia, "Intarsia"),
                (KnittingTechniquePatternEnum.Jacquard, "Jacquard"),
                (KnittingTechniquePatternEnum.Structure, "Structure"),
                (KnittingTechniquePatternEnum.MultiGauge, "MultiGauge"),
                (KnittingTechniquePatternEnum.KnitAndWear, "KnitAndWear"),
                (KnittingTechniquePatternEnum.Technique_1x1, "1x1"),
                (KnittingTechniquePatternEnum.Plating, "Plating"),
                (KnittingTechniquePatternEnum.Stixx, "Stixx"),
                (KnittingTechniquePatternEnum.IntersystemicRacking, "IntersystemicRacking"),
                (KnittingTechniquePatternEnum.SecondStitchTension, "SecondStitchTension"),
                };
            // The knittingTechnique element is always written, even with no flag set and an empty
            // list.
            XElement node = new XElement("knittingTechnique");
            parentNode.Add(node);
            // Names follow table order, not bit order: a value holding the FullyFashion and
            // Jacquard bits writes FullyFashion, then Jacquard. Technique_1x1 is written as "1x1".
            foreach ((KnittingTechniquePatternEnum Mask, string Text) td in tableData)
                if ((UsedKnittingTechniquePattern & td.Mask) != 0)
                    node.Add(new XElement("knittingTechniqueItem", td.Text));
            foreach(IKnittingTechniqueItem item in table)
                item.WriteXml(node);
        }

        public void ReadXml(XmlReader reader)
        {
            // Reads until </knittingTechnique>. Only knittingTechniqueSystem elements with at
            // least one attribute become items; knittingTechniqueItem text entries are passed
            // over, so UsedKnittingTechniquePattern keeps its current value.
            while (reader.Read())
            {
                XmlNodeType nType = reader.NodeType;
                if (nType == XmlNodeType.EndElement && string.Compare(reader.Name, "knittingTechnique", StringComparison.InvariantCultureIgnoreCase) == 0)
                    break;
                if (nType == XmlNodeType.Element && string.Compare("knittingTechniqueSystem", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0 && reader.AttributeCount > 0)
                {
                    KnittingTechniqueItem itemData = new KnittingTechniqueItem();
                    itemData.ReadXml(reader);
                    table.Add(itemData);
                }
            }
        }
    }
}
