/*
 * Keeps the groupings of grading points owned by a GradingData, reached again by casting
 * Presenter. The table also finds the lowest free grouping key.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Grading;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables
{
    internal class TableRefGradingPointGrouping : TableRefBase<ITableItemRefGradingPointGrouping>, ITableRefGradingPointGrouping
    {
        public TableRefGradingPointGrouping([NotNull] GradingData gradingData) : base(gradingData)
        {
        }

        IGradingData ITableRefGradingPointGrouping.GradingData => (IGradingData)Presenter;

        [NotNull]
        internal GradingData GradingData => (GradingData)Presenter;

        public override ITableItemRefGradingPointGrouping CreateItem()
        {
            return new TableItemRefGradingPointGrouping(null);
        }

        public override TableKind Kind => TableKind.GradingPointGrouping;

        /// <summary>
        /// Builds each candidate directly as new Key16(i) and checks the items dictionary,
        /// returning the first gap. With keys 1, 2 and 4 in use, it returns Key16(3). Number 65535
        /// is never tried.
        /// </summary>
        public Key16 GetNextFreeMainKey()
        {
            for (ushort i = 1; i < ushort.MaxValue; i++)
            {
                if (!items.ContainsKey(new Key16(i)))
                {
                    return new Key16(i);
                }
            }

            //Alle Schlüssel sind vollständig verwendet.
            return Key16.Empty;
        }
    }
}
