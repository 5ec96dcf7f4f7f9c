/*
 * Reclaiming table: it creates TableItemRefReclaiming items, reports the Reclaiming kind, and
 * finds the lowest PNP index no item uses.
 */
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Data.PatternData.Tables
{
    internal class TableRefReclaiming : TableRefParameterBase<ITableItemRefReclaiming>,ITableRefReclaiming
    {
        #region Constructors

        public TableRefReclaiming([NotNull] PatternProjectData patternProject) : base(patternProject)
        {
        }

        #endregion

        #region Factory

        public override ITableItemRefReclaiming CreateItem()
        {
            return new TableItemRefReclaiming(null);
        }

        #endregion

        #region IData

        public override TableKind Kind => TableKind.Reclaiming;

        #endregion

        #region ITableRefReclaiming

        /// <summary>
        /// Tries 1 through 100. An empty table needs no shortcut, because All is true on an empty
        /// snapshot, so 1 comes back at once. With all hundred used the result is null.
        /// </summary>
        public ushort? GetNextFreePNPIndex()
        {
            for (ushort index = 1; index <= 100; index++)
            {
                if (Items.All(_item => _item.PnpIndex != index))
                {
                    return index;
                }
            }
            return null;
        }

        #endregion
    }
}
