/*
 * Decides when two evidence messages count as equal: same message code, same short sign and,
 * element by element in order, the same back-reference pin offsets, pin positions, state selection
 * queries and rectangles.
 */
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Data.PatternData
{
    /// <summary>
    /// Comparer that considers Messagecode, shortsign and backreferences
    /// </summary>
    public sealed class EvidenceMessageDataComparer : IEqualityComparer<IEvidenceMessageData>
    {
        public bool Equals(IEvidenceMessageData m1, IEvidenceMessageData m2)
        {
            // The same instance, including both sides being null, is equal without further checks.
            if (ReferenceEquals(m1, m2))
            {
                return true;
            }

            // Only one side can be null here, so the two differ.
            if (m1 is null || m2 is null)
            {
                return false;
            }

            // SequenceEqual compares each list in order, so the same items in a different order
            // make the messages unequal.
            if (m1.MessageCode == m2.MessageCode
                && m1.ShortSign == m2.ShortSign
                && m1.BackReferencePins.PinOffsets.SequenceEqual(m2.BackReferencePins.PinOffsets)
                && m1.BackReferencePins.PinPositions.SequenceEqual(m2.BackReferencePins.PinPositions)
                && m1.BackReferenceStateSelections.SelectionQueries.SequenceEqual(m2.BackReferenceStateSelections.SelectionQueries)
                && m1.BackReferenceRectangles.Rectangles.SequenceEqual(m2.BackReferenceRectangles.Rectangles))
            {
                return true;
            }

            return false;
        }

        public int GetHashCode(IEvidenceMessageData m)
        {
            var codeHash = m.MessageCode.GetHashCode();
            var shortSignHash = m.ShortSign.GetHashCode();
            // The hash uses the pin and selection container objects' own hashes rather than their
            // items, leaves rectangles out, and combines the four parts with XOR.
            var pinHash = m.BackReferencePins.GetHashCode();
            var selectionsHash = m.BackReferenceStateSelections.GetHashCode();
            return codeHash ^ shortSignHash ^ pinHash ^ selectionsHash;
        }
    }
}
