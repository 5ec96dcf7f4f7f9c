/*
 * Column cycle table: it creates TableItemRefColumnCycle items, reports the ColumnCycle kind, and
 * finds the lowest RS index no item uses.
 */
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Data.PatternData.Tables
{
    internal class TableRefColumnCycle : TableRefParameterBase<ITableItemRefColumnCycle>,ITableRefColumnCycle
    {
        #region Constructors

        public TableRefColumnCycle([NotNull] PatternProjectData patternProject) : base(patternProject)
        {
        }

        #endregion

        #region Factory

        public override ITableItemRefColumnCycle CreateItem()
        {
            return new TableItemRefColumnCycle(null);
        }

        #endregion

        #region IData

        public override TableKind Kind => TableKind.ColumnCycle;

        #endregion

        #region ITableRefColumnCycle

        /// <summary>
        /// Tries 1 through 39 in order. With 1 and 2 used it returns 3; with all thirty-nine used
        /// it returns null. An empty table returns 1 at once.
        /// </summary>
        public ushort? GetNextFreeRSIndex()
        {
            if (items.Count == 0)
            {
                return 1;
            }
            for (ushort index = 1; index <= 39; index++)
            {
                if (Items.All(item => item.RSIndex != index))
                {
                    return index;
                }
            }
            return null;
        }

        #endregion
    }
}
