/*
 * Racking correction table: it creates TableItemRefRackingCorrection items, reports the
 * RackingCorrection kind, and finds the lowest VCI index no item uses.
 */
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Data.PatternData.Tables
{
    internal class TableRefRackingCorrection : TableRefParameterBase<ITableItemRefRackingCorrection>,ITableRefRackingCorrection
    {
        #region Constructors

        public TableRefRackingCorrection([NotNull] PatternProjectData patternProject) : base(patternProject)
        {
        }

        #endregion

        #region Factory

        public override ITableItemRefRackingCorrection CreateItem()
        {
            return new TableItemRefRackingCorrection(null);
        }

        #endregion

        #region IData

        public override TableKind Kind => TableKind.RackingCorrection;

        #endregion

        #region ITableRefRackingCorrection

        /// <summary>
        /// Tries 1 through 50 against each item's VciIndex. With 1 used it returns 2; with all
        /// fifty used it returns null. An empty table gives 1 directly.
        /// </summary>
        public ushort? GetNextFreeVCIIndex()
        {
            if (items.Count == 0)
            {
                return 1;
            }
            for (ushort index = 1; index <= 50; index++)
            {
                if (Items.All(_item => _item.VciIndex != index))
                {
                    return index;
                }
            }
            return null;
        }

        #endregion
    }
}
