/*
 * Keeps the grading points that belong to a GradingData, which is passed to the base class and
 * read back by casting Presenter. The table also finds the lowest unused grading-point key.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Grading;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables
{
    internal class TableRefGradingPoint : TableRefBase<ITableItemRefGradingPoint>, ITableRefGradingPoint
    {
        public TableRefGradingPoint([NotNull] GradingData gradingData) : base(gradingData)
        {
        }

        IGradingData ITableRefGradingPoint.GradingData => (IGradingData)Presenter;

        [NotNull]
        internal GradingData GradingData => (GradingData)Presenter;

        public override ITableItemRefGradingPoint CreateItem()
        {
            return new TableItemRefGradingPoint(null);
        }

        public override TableKind Kind => TableKind.GradingPoint;

        /// <summary>
        /// Tries i from 1 while i &lt; ushort.MaxValue, so 65535 is never used. Each key comes from
        /// CreateGradingPointKey. The first key not in the table wins, and Key16.Empty comes back
        /// when every number is taken.
        /// </summary>
        public Key16 GetNextFreeMainKey()
        {
            Key16 key = Key16.Empty;
            for (ushort i = 1; i < ushort.MaxValue; i++)
            {
                key = key.CreateGradingPointKey(i);
                if (ContainsKey(key)) 
                    continue;
                return key;
            }

            return Key16.Empty;
        }
    }
}
