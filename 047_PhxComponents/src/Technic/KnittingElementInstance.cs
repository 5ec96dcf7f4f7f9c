using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
    public class KnittingElementInstance
    {
        public readonly IList<PatternSpanUnit> PatternSpanUnitList;
        public CarriageDirection? OpenConnectionsCarDir;
        public int OpenConnectionsCnt;
        public bool IsCpHandleToghether;

        public KnittingElementInstance(bool isCpHandleTogether = false)
        {
            PatternSpanUnitList = [];
            IsCpHandleToghether = isCpHandleTogether;

            OpenConnectionsCnt = 0;
            OpenConnectionsCarDir = null;
        }

        /// <summary>
        /// Both null gives true; a null left side with a non-null right side gives false.
        /// </summary>
        public static bool operator ==(KnittingElementInstance first, KnittingElementInstance second)
        {
            if (first is null && second is null)
            {
                return true;
            }

            return first is not null && first.Equals(second);
        }

        public static bool operator !=(KnittingElementInstance first, KnittingElementInstance second)
        {
            return !(first == second);
        }

        public override bool Equals(object obj)
        {
            // Two instances are equal when their first spans share source row index and span
            // start; an instance whose list is empty, on either side, equals only itself.
            if (obj is KnittingElementInstance other
                && (PatternSpanUnitList.Count == 0 || other.PatternSpanUnitList.Count == 0))
            {
                return ReferenceEquals(this, other);
            }

            if (obj is not KnittingElementInstance second
                || PatternSpanUnitList.First().SrcRowIndex != second.PatternSpanUnitList.First().SrcRowIndex
                || PatternSpanUnitList.First().Span.Start != second.PatternSpanUnitList.First().Span.Start)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The hash is taken from the first span's source row index and span start, the same
        /// values that Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            if (PatternSpanUnitList is null || PatternSpanUnitList.Count == 0)
            {
                return 0;
            }

            return HashCode.Combine(PatternSpanUnitList.First().SrcRowIndex, PatternSpanUnitList.First().Span.Start);
        }
    }
}
