/*
 * Cycle table: it creates TableItemRefCycle items, reports the Cycle kind, and finds the lowest RS
 * index no item uses.
 */
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Data.PatternData.Tables
{
    internal class TableRefCycle : TableRefParameterBase<ITableItemRefCycle>,ITableRefCycle
    {
        #region Constructors

        public TableRefCycle([NotNull] PatternProjectData patternProject) : base(patternProject)
        {
        }

        #endregion

        #region Factory

        public override ITableItemRefCycle CreateItem()
        {
            return new TableItemRefCycle(null);
        }

        #endregion

        #region IData

        public override TableKind Kind => TableKind.Cycle;

        #endregion

        #region ITableRefCycle

        /// <summary>
        /// Tries 1 through 39 and returns the first value absent from every item's RSIndex. For
        /// example, with 1 and 3 used it returns 2; with all thirty-nine used it returns null.
        /// </summary>
        public ushort? GetNextFreeRSIndex()
        {
            if (items.Count == 0)
            {
                return 1;
            }
            for (ushort index = 1; index <= 39; index++)
            {
                if (Items.All(tableItemRefCycle => tableItemRefCycle.RSIndex != index))
                {
                    return index;
                }
            }
            return null;
        }

        #endregion
    }
}
