/*
 * Represents a set of SelectionKind flags as an array of the added values plus mask, the bitwise
 * OR of those values. Add appends to the array and ORs into mask. Contains checks mask alone.
 * Remove compacts the array before clearing the item's bits from mask. Count bounds every read of
 * the array, and the bulk ISet members and the ICollection Add overload throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.PatternData.Collections
{
    public class SelectionKindSet : ISet<SelectionKind>, IReadOnlyCollection<SelectionKind>
    {
        private static readonly Array allValues = Enum.GetValues(typeof(SelectionKind));

        /// <summary>
        /// The array holds one slot per declared enum member, in the order the items were added.
        /// Only indexes below count are meaningful.
        /// </summary>
        private SelectionKind[] values;
        /// <summary>
        /// This is the combined bits of every stored item.
        /// </summary>
        private SelectionKind mask;
        private Int32 count;

        public SelectionKindSet()
        {
            this.values = new SelectionKind[allValues.Length];
        }

        #region ISet<SelectionKind> Members

        public Int32 Count
        {
            get { return this.count; }
        }

        public Boolean IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// A zero item, or one with a bit already in mask, is not stored. Starting from an empty
        /// set, adding 8 and then 1 gives mask 9 and count 2, and adding 8 again returns false.
        /// </summary>
        public Boolean Add(SelectionKind item)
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
        /// Clearing needs only mask and count, because entries past count are never read.
        /// </summary>
        public void Clear()
        {
            this.mask = 0;
            this.count = 0;
        }

        /// <summary>
        /// Any single shared bit is enough for true, so a combined flag can test present without
        /// being stored. Zero always tests absent.
        /// </summary>
        public Boolean Contains(SelectionKind item)
        {
            if ((this.mask & item) == 0)
            {
                return false;
            }

            return true;
        }

        public void CopyTo(SelectionKind[] array, Int32 arrayIndex)
        {
            for (Int32 i = 0; i < this.count; i++)
            {
                array[arrayIndex + i] = this.values[i];
            }
        }

        /// <summary>
        /// The iterator reads live fields on each step, so items added or removed during a loop
        /// affect what it yields next without raising an error.
        /// </summary>
        public IEnumerator<SelectionKind> GetEnumerator()
        {
            for (Int32 i = 0; i < this.count; i++)
            {
                yield return this.values[i];
            }
        }

        public Boolean Remove(SelectionKind item)
        {
            if (item == 0)
            {
                return false;
            }

            // An item with no bit in mask cannot be among the stored values, so the scan is
            // skipped.
            if ((this.mask & item) == 0)
            {
                return false;
            }

            // The loop packs the remaining entries to the front in order; the item's bits are then
            // removed from the mask.
            Int32 n = 0;

            for (Int32 i = 0; i < this.count; i++)
            {
                if (this.values[i] != item)
                {
                    this.values[n] = this.values[i];
                    n++;
                }
            }

            // An overlapping item that was never stored as such ends here, with the array and
            // count left as they were.
            if (n == this.count)
            {
                return false;
            }

            // This must come after the match check, so that a partial overlap does not clear bits
            // still owned by other entries.
            this.mask = this.mask & ~item;

            // Only one entry can equal item, so count drops by exactly one.
            this.count -= 1;

            return true;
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

        #region ISet<SelectionKind> Members

        /// <summary>
        /// This member and the other bulk set operations throw unconditionally.
        /// </summary>
        public void ExceptWith(IEnumerable<SelectionKind> other)
        {
            throw new NotSupportedException();
        }

        public void IntersectWith(IEnumerable<SelectionKind> other)
        {
            throw new NotSupportedException();
        }

        public Boolean IsProperSubsetOf(IEnumerable<SelectionKind> other)
        {
            throw new NotSupportedException();
        }

        public Boolean IsProperSupersetOf(IEnumerable<SelectionKind> other)
        {
            throw new NotSupportedException();
        }

        public Boolean IsSubsetOf(IEnumerable<SelectionKind> other)
        {
            throw new NotSupportedException();
        }

        public Boolean IsSupersetOf(IEnumerable<SelectionKind> other)
        {
            throw new NotSupportedException();
        }

        public Boolean Overlaps(IEnumerable<SelectionKind> other)
        {
            throw new NotSupportedException();
        }

        public Boolean SetEquals(IEnumerable<SelectionKind> other)
        {
            throw new NotSupportedException();
        }

        public void SymmetricExceptWith(IEnumerable<SelectionKind> other)
        {
            throw new NotSupportedException();
        }

        public void UnionWith(IEnumerable<SelectionKind> other)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region ICollection<SelectionKind> Members

        /// <summary>
        /// This ICollection overload throws, and callers must use the Boolean Add instead.
        /// </summary>
        void ICollection<SelectionKind>.Add(SelectionKind item)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
