/*
 * Stores the single pattern groups of a pattern project in a Key16 table. Items are created
 * through CreateItem, and GetNextFreeKey numbers them by returning the lowest key, counting from
 * 1, that has no entry.
 */
using Phx.Components.Data.PatternData.PatternProject;
using System;

namespace Phx.Components.Data.PatternData.Tables
{
    internal class TableRefSinglePatternGroup : TableRefBase<ITableItemRefSinglePatternGroup>, ITableRefSinglePatternGroup
    {
        public TableRefSinglePatternGroup([JetBrains.Annotations.NotNull] PatternProjectData patternProject)
            : base(patternProject)
        { }

        IPatternProjectData ITableRefSinglePatternGroup.PatternProject => PatternProject;

        [JetBrains.Annotations.NotNull]
        internal PatternProjectData PatternProject => (PatternProjectData)Presenter;

        public override ITableItemRefSinglePatternGroup CreateItem()
        {
            return new TableItemRefSinglePatternGroup(null);
        }

        public override TableKind Kind => TableKind.SinglePatternGroups;

        /// <summary>Return the next unused key for this table</summary>
        /// <returns>Key16</returns>
        public Key16 GetNextFreeKey()
        {
            // there is one limitation - it can't be bigger than http://www.cplusplus.com/reference/limits/numeric_limits/
            for (ushort key = 1; key < ushort.MaxValue; key++)
            {
                // Keys 1 to 65534 are tried, because the loop stops before ushort.MaxValue.
                // Example: with keys 1 and 2 taken, it returns 3.
                if (!items.ContainsKey((Key16)key))
                {
                    return new Key16(key);
                }
            }

            // Reached only when all 65534 keys in the range are in use.
            throw new NotFiniteNumberException("no more free keys available");
        }
    }
}
