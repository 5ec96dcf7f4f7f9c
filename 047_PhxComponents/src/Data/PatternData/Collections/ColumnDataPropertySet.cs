/*
 * Keeps a small set of ColumnDataProperty flag values in two views that stay in step: an array of
 * the added values in insertion order, and mask, the bitwise OR of those values, which answers
 * membership tests. Only Add, Remove and Clear change state, and each keeps count, the used part
 * of the array and mask consistent with one another. Count, enumeration and CopyTo read only the
 * first count slots of the array. The set-algebra members and the ICollection Add overload throw
 * NotSupportedException, so items go in and out one at a time through the Boolean Add and Remove.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.PatternData.Collections
{
    public class ColumnDataPropertySet : ISet<ColumnDataProperty>, IReadOnlyCollection<ColumnDataProperty>
    {
        /// <summary>
        /// The array in each instance gets one slot per declared enum member, and this lookup runs
        /// once for the type.
        /// </summary>
        private static readonly Array allValues = Enum.GetValues(typeof(ColumnDataProperty));

        /// <summary>
        /// Slots 0 to count-1 hold the current items in the order they were added. Slots past count
        /// can still hold old values after Remove or Clear, but nothing reads them.
        /// </summary>
        private ColumnDataProperty[] values;
        /// <summary>
        /// This is the bitwise OR of every stored item, and membership is judged from it rather
        /// than from the array.
        /// </summary>
        private ColumnDataProperty mask;
        private Int32 count;

        public ColumnDataPropertySet()
        {
            this.values = new ColumnDataProperty[allValues.Length];
        }

        #region ISet<ColumnDataProperty> Members

        public Int32 Count
        {
            get { return this.count; }
        }

        public Boolean IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// A zero item has no bits, so it is rejected. An item is stored only when none of its bits
        /// are set yet. With a stored item of bit value 4 (mask 4), adding 4 or 6 returns false,
        /// while adding 1 fills slot count and makes mask 5.
        /// </summary>
        public Boolean Add(ColumnDataProperty item)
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
        /// Resetting mask and count is enough here, because the array entries become unreachable
        /// once readers stop at count zero.
        /// </summary>
        public void Clear()
        {
            this.mask = 0;
            this.count = 0;
        }

        /// <summary>
        /// The result is true when any bit of item is in mask, so a multi-bit item counts as
        /// present even if only one of its bits was added. A zero item always gives false.
        /// </summary>
        public Boolean Contains(ColumnDataProperty item)
        {
            if ((this.mask & item) == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// This does no bounds checking of its own, so a target array with fewer than arrayIndex +
        /// count slots throws IndexOutOfRangeException partway through the copy.
        /// </summary>
        public void CopyTo(ColumnDataProperty[] array, Int32 arrayIndex)
        {
            for (Int32 i = 0; i < this.count; i++)
            {
                array[arrayIndex + i] = this.values[i];
            }
        }

        public IEnumerator<ColumnDataProperty> GetEnumerator()
        {
            for (Int32 i = 0; i < this.count; i++)
            {
                yield return this.values[i];
            }
        }

        public Boolean Remove(ColumnDataProperty item)
        {
            if (item == 0)
            {
                return false;
            }

            if ((this.mask & item) == 0)
            {
                return false;
            }

            // Values equal to the item are skipped while the survivors are shifted down in order;
            // the bits are cleared only after a stored match was found.
            Int32 n = 0;

            for (Int32 i = 0; i < this.count; i++)
            {
                if (this.values[i] != item)
                {
                    this.values[n] = this.values[i];
                    n++;
                }
            }

            // This is reached when item shares bits with mask but equals no stored value, such as
            // a combined flag. Every survivor was then copied onto itself, so the set is
            // unchanged.
            if (n == this.count)
            {
                return false;
            }

            this.mask = this.mask & ~item;

            // Add refuses a value already present, so exactly one stored entry matched and the
            // count drops by one.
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

        #region ISet<ColumnDataProperty> Members

        /// <summary>
        /// This member and the other set-algebra members below throw on every call.
        /// </summary>
        public void ExceptWith(IEnumerable<ColumnDataProperty> other)
        {
            throw new NotSupportedException();
        }

        public void IntersectWith(IEnumerable<ColumnDataProperty> other)
        {
            throw new NotSupportedException();
        }

        public Boolean IsProperSubsetOf(IEnumerable<ColumnDataProperty> other)
        {
            throw new NotSupportedException();
        }

        public Boolean IsProperSupersetOf(IEnumerable<ColumnDataProperty> other)
        {
            throw new NotSupportedException();
        }

        public Boolean IsSubsetOf(IEnumerable<ColumnDataProperty> other)
        {
            throw new NotSupportedException();
        }

        public Boolean IsSupersetOf(IEnumerable<ColumnDataProperty> other)
        {
            throw new NotSupportedException();
        }

        public Boolean Overlaps(IEnumerable<ColumnDataProperty> other)
        {
            throw new NotSupportedException();
        }

        public Boolean SetEquals(IEnumerable<ColumnDataProperty> other)
        {
            throw new NotSupportedException();
        }

        public void SymmetricExceptWith(IEnumerable<ColumnDataProperty> other)
        {
            throw new NotSupportedException();
        }

        public void UnionWith(IEnumerable<ColumnDataProperty> other)
        {
            throw new NotSupportedException();
        }

        #endregion
        
        #region ICollection<ColumnDataProperty> Members

        /// <summary>
        /// This ICollection overload throws, which leaves the public Boolean Add as the only way to
        /// insert.
        /// </summary>
        void ICollection<ColumnDataProperty>.Add(ColumnDataProperty item)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
