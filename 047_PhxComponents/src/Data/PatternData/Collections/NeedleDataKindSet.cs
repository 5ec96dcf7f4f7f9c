/*
 * Holds a small set of NeedleDataKind flag values as an insertion-ordered array plus mask, the OR
 * of the stored values, and mask answers Contains. Add appends a value only when its bits are all
 * new. Remove compacts the array and rebuilds mask from the entries that remain. Readers see only
 * the first count slots. Bulk set operations and the ICollection Add overload throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.PatternData.Collections
{
    public class NeedleDataKindSet : ISet<NeedleDataKind>, IReadOnlyCollection<NeedleDataKind>
    {
        /// <summary>
        /// This holds the declared enum members, and its length fixes the array size for every
        /// instance.
        /// </summary>
        private static readonly Array allValues = Enum.GetValues(typeof(NeedleDataKind));

        /// <summary>
        /// The live items occupy indexes below count in insertion order. Entries past count are
        /// leftovers that no member reads.
        /// </summary>
        private NeedleDataKind[] values;
        /// <summary>
        /// This is the union of the stored items' bits, and it is kept equal to the OR of
        /// values[0..count-1].
        /// </summary>
        private NeedleDataKind mask;
        private Int32 count;

        public NeedleDataKindSet()
        {
            this.values = new NeedleDataKind[allValues.Length];
        }

        #region ISet<NeedleDataKind> Members

        public Int32 Count
        {
            get { return this.count; }
        }

        public Boolean IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Zero is rejected because it has no bits to record. An item overlapping mask in any bit
        /// is refused: with mask 3, adding 2 returns false, while adding 8 stores it and makes mask
        /// 11.
        /// </summary>
        public Boolean Add(NeedleDataKind item)
        {
            if (item == 0)
            {
                return false;
            }

            Boolean addItem = (this.mask & item) == 0;

            if (addItem)
            {
                this.values[this.count] = item;
                this.count += 1;

                this.mask = this.mask | item;
            }

            return addItem;
        }

        /// <summary>
        /// The array is left as it is, because dropping count to zero already hides every entry.
        /// </summary>
        public void Clear()
        {
            this.mask = 0;
            this.count = 0;
        }

        /// <summary>
        /// Any shared bit counts as a match, so a multi-bit item is reported present if even one of
        /// its bits was added. Zero never matches.
        /// </summary>
        public Boolean Contains(NeedleDataKind item)
        {
            if ((this.mask & item) == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The caller must supply room for count entries from arrayIndex onward, or the copy throws
        /// IndexOutOfRangeException partway through.
        /// </summary>
        public void CopyTo(NeedleDataKind[] array, Int32 arrayIndex)
        {
            for (Int32 i = 0; i < this.count; i++)
            {
                array[arrayIndex + i] = this.values[i];
            }
        }

        /// <summary>
        /// The iterator reads count and the array at each step, so an Add or Remove made during
        /// enumeration is not detected and shows up in the items still to come.
        /// </summary>
        public IEnumerator<NeedleDataKind> GetEnumerator()
        {
            for (Int32 i = 0; i < this.count; i++)
            {
                yield return this.values[i];
            }
        }

        public Boolean Remove(NeedleDataKind item)
        {
            if (item == 0)
            {
                return false;
            }

            // This cheap bit test skips the scan whenever the item cannot be stored.
            if ((this.mask & item) == 0)
            {
                return false;
            }

            // The mask is rebuilt from the remaining entries, which are compacted toward the front in
            // their original order.
            this.mask = 0;

            // n counts the survivors and doubles as the next write position, so it never runs
            // ahead of i.
            Int32 n = 0;

            for (Int32 i = 0; i < this.count; i++)
            {
                if (this.values[i] != item)
                {
                    this.values[n] = this.values[i];
                    this.mask = this.mask | this.values[i];
                    n++;
                }
            }

            // At most one matching entry is removed, because Add never stores the same value twice.
            Boolean removed = n != this.count;
            // On a match this shrinks the set by one. When no stored value equals item, such as a
            // combined flag that only overlaps, n equals count, the rebuilt mask matches the old
            // one, and nothing changes.
            this.count = n;

            return removed;
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            for (Int32 i = 0; i < this.count; i++)
            {
                yield return this.values[i];
            }
        }

        #endregion

        #region ISet<NeedleDataKind> Members

        /// <summary>
        /// This member and the other set-algebra members in this region throw unconditionally.
        /// </summary>
        public void ExceptWith(IEnumerable<NeedleDataKind> other)
        {
            throw new NotSupportedException();
        }

        public void IntersectWith(IEnumerable<NeedleDataKind> other)
        {
            throw new NotSupportedException();
        }

        public Boolean IsProperSubsetOf(IEnumerable<NeedleDataKind> other)
        {
            throw new NotSupportedException();
        }

        public Boolean IsProperSupersetOf(IEnumerable<NeedleDataKind> other)
        {
            throw new NotSupportedException();
        }

        public Boolean IsSubsetOf(IEnumerable<NeedleDataKind> other)
        {
            throw new NotSupportedException();
        }

        public Boolean IsSupersetOf(IEnumerable<NeedleDataKind> other)
        {
            throw new NotSupportedException();
        }

        public Boolean Overlaps(IEnumerable<NeedleDataKind> other)
        {
            throw new NotSupportedException();
        }

        public Boolean SetEquals(IEnumerable<NeedleDataKind> other)
        {
            throw new NotSupportedException();
        }

        public void SymmetricExceptWith(IEnumerable<NeedleDataKind> other)
        {
            throw new NotSupportedException();
        }

        public void UnionWith(IEnumerable<NeedleDataKind> other)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region ICollection<NeedleDataKind> Members

        /// <summary>
        /// Inserting through the ICollection interface is refused, so callers need the Boolean Add.
        /// </summary>
        void ICollection<NeedleDataKind>.Add(NeedleDataKind item)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
