/*
 * Tracks a set of RowDataProperty flags with an array that records additions in order and a mask
 * that ORs them together for membership checks. Add, Remove and Clear each update count, the array
 * prefix and mask together, so the three always describe the same items. Enumeration, CopyTo and
 * Count look only at the first count slots. Every bulk ISet operation and the ICollection Add
 * overload throw NotSupportedException.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.PatternData.Collections
{
    public class RowDataPropertySet : ISet<RowDataProperty>, IReadOnlyCollection<RowDataProperty>
    {
        /// <summary>
        /// Read once for the type, the enum's member count becomes each instance's array length.
        /// </summary>
        private static readonly Array allValues = Enum.GetValues(typeof(RowDataProperty));

        /// <summary>
        /// Indexes below count hold the items in the order they were added, and higher indexes are
        /// ignored.
        /// </summary>
        private RowDataProperty[] values;
        /// <summary>
        /// This is the OR of all stored items, and it is the only thing Add and Contains consult.
        /// </summary>
        private RowDataProperty mask;
        private Int32 count;

        public RowDataPropertySet()
        {
            this.values = new RowDataProperty[allValues.Length];
        }

        #region ISet<RowDataProperty> Members

        public Int32 Count
        {
            get { return this.count; }
        }

        public Boolean IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// A zero item is turned away. Otherwise the item is stored only if it shares no bit with
        /// mask. With mask 5, adding 4 fails, while adding 2 lands in slot count and raises mask to
        /// 7.
        /// </summary>
        public Boolean Add(RowDataProperty item)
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
        /// Nothing in the array is erased, because count zero already makes every slot unreadable.
        /// </summary>
        public void Clear()
        {
            this.mask = 0;
            this.count = 0;
        }

        /// <summary>
        /// This tests for overlap, not equality. If stored items give mask 5, asking for 6 returns
        /// true because of bit 4, and asking for 0 returns false.
        /// </summary>
        public Boolean Contains(RowDataProperty item)
        {
            if ((this.mask & item) == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Entries go to array[arrayIndex] through array[arrayIndex + count - 1], and a short array
        /// throws IndexOutOfRangeException.
        /// </summary>
        public void CopyTo(RowDataProperty[] array, Int32 arrayIndex)
        {
            for (Int32 i = 0; i < this.count; i++)
            {
                array[arrayIndex + i] = this.values[i];
            }
        }

        public IEnumerator<RowDataProperty> GetEnumerator()
        {
            for (Int32 i = 0; i < this.count; i++)
            {
                yield return this.values[i];
            }
        }

        /// <summary>
        /// Zero, or an item with no bit in mask, cannot be stored, so the method returns false
        /// before scanning.
        /// </summary>
        public Boolean Remove(RowDataProperty item)
        {
            if (item == 0)
            {
                return false;
            }

            if ((this.mask & item) == 0)
            {
                return false;
            }

            // Matching entries are dropped and the rest shift down, keeping their order; the bits
            // are cleared only after a stored match was found.
            Int32 n = 0;

            for (Int32 i = 0; i < this.count; i++)
            {
                if (this.values[i] != item)
                {
                    this.values[n] = this.values[i];
                    n++;
                }
            }

            // No stored value equalled item, so every entry was rewritten in place and the set
            // keeps its old state.
            if (n == this.count)
            {
                return false;
            }

            this.mask = this.mask & ~item;

            // Duplicates cannot exist because Add checks mask first, so exactly one entry was
            // dropped.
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

        #region ISet<RowDataProperty> Members

        /// <summary>
        /// This member and the rest of the set-algebra operations below throw on every call.
        /// </summary>
        public void ExceptWith(IEnumerable<RowDataProperty> other)
        {
            throw new NotSupportedException();
        }

        public void IntersectWith(IEnumerable<RowDataProperty> other)
        {
            throw new NotSupportedException();
        }

        public Boolean IsProperSubsetOf(IEnumerable<RowDataProperty> other)
        {
            throw new NotSupportedException();
        }

        public Boolean IsProperSupersetOf(IEnumerable<RowDataProperty> other)
        {
            throw new NotSupportedException();
        }

        public Boolean IsSubsetOf(IEnumerable<RowDataProperty> other)
        {
            throw new NotSupportedException();
        }

        public Boolean IsSupersetOf(IEnumerable<RowDataProperty> other)
        {
            throw new NotSupportedException();
        }

        public Boolean Overlaps(IEnumerable<RowDataProperty> other)
        {
            throw new NotSupportedException();
        }

        public Boolean SetEquals(IEnumerable<RowDataProperty> other)
        {
            throw new NotSupportedException();
        }

        public void SymmetricExceptWith(IEnumerable<RowDataProperty> other)
        {
            throw new NotSupportedException();
        }

        public void UnionWith(IEnumerable<RowDataProperty> other)
        {
            throw new NotSupportedException();
        }

        #endregion
        
        #region ICollection<RowDataProperty> Members

        /// <summary>
        /// The interface's void Add is blocked, so inserting needs the public Boolean Add.
        /// </summary>
        void ICollection<RowDataProperty>.Add(RowDataProperty item)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
