using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System;
using System.Collections.Generic;

namespace Phx.Components.Data.MachineReport
{
    /// <summary>
    /// Set of pattern-level techniques. The HashSet drops duplicates, so Fill may add the same
    /// technique more than once.
    /// </summary>
    internal class KnittingTechniquePattern : IKnittingTechniquePattern
    {
        private readonly HashSet<KnittingTechniquePatternEnum> table = new HashSet<KnittingTechniquePatternEnum>();
        /// <summary>
        /// Builds a new list on each access. Its order follows the HashSet and is not guaranteed.
        /// </summary>
        public IReadOnlyList<KnittingTechniquePatternEnum> Items => table.ToList();
        public void Add(KnittingTechniquePatternEnum item) => table.Add(item);

        public void Fill(ITechnicStateData state)
        {
            // Knit-and-wear takes precedence: a knit-and-wear state never records 1x1, even with
            // 1x1 technology.
            if (state.IsStateKw)
                Add(KnittingTechniquePatternEnum.KnitAndWear);
            else if (false /* state.SinglePattern.KnittingTechnology == KnittingTechnology.Knitting1x1: other version, no such member here */)
                Add(KnittingTechniquePatternEnum.Technique_1x1);
            if (state.SinglePattern.PendingForms.Any())
                Add(KnittingTechniquePatternEnum.FullyFashion);

            if (state.SinglePattern.DesignState.UsedInformation.GetUsedTableKeys(TableKind.Jacquard).Any())
                Add(KnittingTechniquePatternEnum.Jacquard);
            if (false /* state.SinglePattern.DesignState.UsedInformation.GetUsedTableKeys(TableKind.Newneedle).Any(): other version, no such table kind here */)
                Add(KnittingTechniquePatternEnum.Plating);
            if (state.SinglePattern.DesignState.UsedInformation.GetUsedTableKeys(TableKind.StitchLengthSecond).Any())
                Add(KnittingTechniquePatternEnum.SecondStitchTension);
            foreach(Key16 moduleKey in state.SinglePattern.DesignState.UsedInformation.GetUsedKnittingElementKeys())
            {
                IModuleRegionHost? moduleHost = state.FindModulesDataPresenter().GetModuleRegionHost(moduleKey);
                // Module keys without a registered host are skipped silently.
                if (moduleHost is { })
                {
                    if (false /* moduleHost.Module.ModuleType == ModuleTypes.Structure: other version, no such member here */)
                        Add(KnittingTechniquePatternEnum.Structure);
                    if (false /* moduleHost.Module.ModuleSubType == ModuleSubTypes.FS_multiGauge_Module: other version, no such member here */)
                        Add(KnittingTechniquePatternEnum.MultiGauge);
                }
            }
        }

        public void WriteXml(XElement parentNode)
        {
            if (table.Count == 0)
                return;
            //	Only give technique if at least 1 technique is used, otherwise no entry (defaults to "standard")
            XElement node = new XElement("knittingTechnique");
            parentNode.Add(node);
            foreach (KnittingTechniquePatternEnum item in table)
            {
                // Only 1x1 needs a custom name because an identifier cannot start with a digit.
                // Every other value is written by its enum name. On reading, "1x1" is mapped
                // back explicitly because it does not parse through Enum.TryParse.
                string itemString = item switch
                {
                    KnittingTechniquePatternEnum.Technique_1x1 => "1x1",
                    _ => $"{item}",
                };
                node.Add(new XElement("knittingTechniqueItem", itemString));
            }
        }

        public void ReadXml(XmlReader reader)
        {
            bool advance = true;
            while ((!advance && !reader.EOF) || reader.Read())
            {
                advance = true;
                XmlNodeType nType = reader.NodeType;
                if (nType == XmlNodeType.EndElement && string.Compare(reader.Name, "knittingTechnique", StringComparison.InvariantCultureIgnoreCase) == 0)
                    break;
                // Empty elements are skipped. ReadElementContentAsString moves past the end tag,
                // so the next loop pass handles the current node without another Read.
                if (nType == XmlNodeType.Element && !reader.IsEmptyElement)
                {
                    if (string.Compare("knittingTechniqueItem", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        // Unknown item text is dropped without notice. Only unknown element names
                        // are logged.
                        string itemText = reader.ReadElementContentAsString();
                        advance = false;
                        if (itemText == "1x1")
                            table.Add(KnittingTechniquePatternEnum.Technique_1x1);
                        else if(Enum.TryParse(itemText, out KnittingTechniquePatternEnum tecno))
                            table.Add(tecno);
                    }
                    else
                        System.Diagnostics.Debug.WriteLine($"    KnittingTechniquePattern.ReadXml {reader.Name} not recognized");
                }
            }
        }
    }
}
