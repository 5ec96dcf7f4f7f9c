/*
 * SfoInit table: it creates TableItemRefSfoInit items, reports the SfoInit kind, and allocates
 * keys starting at 1 rather than at the base class's 33001.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Data.PatternData.Tables
{
    internal class TableRefSfoInit : TableRefParameterBase<ITableItemRefSfoInit>,ITableRefSfoInit
    {
        #region Constructors

        public TableRefSfoInit([NotNull] PatternProjectData patternProject) : base(patternProject)
        {
        }

        #endregion

        #region Factory

        public override ITableItemRefSfoInit CreateItem()
        {
            return new TableItemRefSfoInit(null);
        }

        #endregion

        #region IData

        public override TableKind Kind => TableKind.SfoInit;

        #endregion

        #region ITableRefParameterBase
        /// <summary>
        /// Returns the lowest unused key from 1 to 65534; with 1, 2 and 3 used it returns 4. It
        /// throws NotFiniteNumberException when none is free.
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
