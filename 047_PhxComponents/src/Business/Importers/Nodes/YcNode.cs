/*
 * Import node derived from NodeBase that keeps a list of ITableItemRefYc items. Both WriteData
 * overloads return true without reading their arguments.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business.Importers.Nodes
{
    internal sealed class YcNode : NodeBase
    {
        // attributes
        private readonly List<ITableItemRefYc> items = new List<ITableItemRefYc>();

        /// <summary>
        /// Returns true whatever is passed, even null, so callers always see success from this
        /// node.
        /// </summary>
        public override bool WriteData(IPatternCollection patternCollection, ISinglePatternData[] singlePatterns)
        {
            return true;
        }

        public override bool WriteData(IPatternProjectData patternProjectData)
        {
            return true;
        }

        // methods
        public void Add(string yarnCarrier, int cabinetWidth, string description)
        {
        }
    }
}
