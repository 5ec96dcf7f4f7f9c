/*
 * Presser foot correction table: it creates TableItemRefPresserFootCorrection items, reports the
 * PresserFootCorrection kind, and finds the lowest ESCI index no item uses.
 */
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Data.PatternData.Tables
{
    internal class TableRefPresserFootCorrection : TableRefParameterBase<ITableItemRefPresserFootCorrection>,ITableRefPresserFootCorrection
    {
        #region Constructors

        public TableRefPresserFootCorrection([NotNull] PatternProjectData patternProject) : base(patternProject)
        {
        }

        #endregion

        #region Factory

        public override ITableItemRefPresserFootCorrection CreateItem()
        {
            return new TableItemRefPresserFootCorrection(null);
        }

        #endregion

        #region IData

        public override TableKind Kind => TableKind.PresserFootCorrection;

        #endregion

        #region ITableRefPresserFootCorrection

        /// <summary>
        /// Tries 1 through 50 against each item's EsciIndex. With 1, 2 and 4 used it returns 3;
        /// with all fifty used it returns null. An empty table gives 1 at once.
        /// </summary>
        public ushort? GetNextFreeESCIIndex()
        {
            if (items.Count == 0)
            {
                return 1;
            }
            for (ushort index = 1; index <= 50; index++)
            {
                if (Items.All(tableItemRefPresserFootCorrection => tableItemRefPresserFootCorrection.EsciIndex != index))
                {
                    return index;
                }
            }
            return null;
        }

        #endregion
    }
}
