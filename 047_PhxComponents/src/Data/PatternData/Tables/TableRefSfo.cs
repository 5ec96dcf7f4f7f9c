/*
 * Sfo table: it creates TableItemRefSfo items, reports the Sfo kind, and hands out new keys from 1
 * upward instead of the base range.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Data.PatternData.Tables
{
    internal class TableRefSfo : TableRefParameterBase<ITableItemRefSfo>,ITableRefSfo
    {
        #region Constructors

        public TableRefSfo([NotNull] PatternProjectData patternProject) : base(patternProject)
        {
        }

        #endregion

        #region Factory

        public override ITableItemRefSfo CreateItem()
        {
            return new TableItemRefSfo(null);
        }

        #endregion

        #region IData

        public override TableKind Kind => TableKind.Sfo;

        #endregion

        #region ITableRefParameterBase
        /// <summary>
        /// Searches from 1 instead of 33001: with keys 1 and 2 used it returns 3. Key 65535 is
        /// never tried, and when all keys are taken it throws NotFiniteNumberException.
        /// </summary>
        public override Key16 GetNextFreeKey()
        {
            for (ushort index = 1; index < ushort.MaxValue; index++)
            {
                if (!ContainsKey((Key16)index))
                {
                    return new Key16(index);
                }
            }
            throw new System.NotFiniteNumberException("no more free keys available");
        }
        #endregion
    }
}
