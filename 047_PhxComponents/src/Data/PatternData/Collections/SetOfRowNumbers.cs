/*
 * Holds a set of non-negative row numbers in two parallel forms: a growable array of 64-bit words
 * with one bit per row, used for constant-time membership tests, and a list that keeps the rows in
 * the order they were added, used for enumeration and copying. The constructor sizes the bit array
 * from the parent's row count, and Add grows it when a larger row arrives. Add and Remove update
 * both forms together so that they always hold the same rows. Bulk set operations and the
 * ICollection Add overload throw NotSupportedException.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.PatternData.Collections
{
    public class SetOfRowNumbers : ISet<Int32>, IReadOnlyCollection<Int32>
    {
        /// <summary>
        /// This may be null, and then the default 64-row capacity is used.
        /// </summary>
        private readonly IStateDataBase parent;

        /// <summary>
        /// Word item / 64 holds row item at bit item % 64. Rows beyond the last word are simply not
        /// members.
        /// </summary>
        private UInt64[] bitmask;
        /// <summary>
        /// Count and enumeration come from this list, so their order is insertion order rather than
        /// numeric order.
        /// </summary>
        private readonly List<Int32> rowNumbers;

        /// <summary>
        /// The initial capacity is at least 64 rows, or twice NrOfRows when the parent has 64 or
        /// more rows, which leaves room before Add has to grow the array.
        /// </summary>
        public SetOfRowNumbers(IStateDataBase parent)
        {
            this.parent = parent;

            this.rowNumbers = new List<Int32>();

            Int32 ns;
            if (this.parent != null)
            {
                ns = this.parent.NrOfRows;

                if (ns < 64)
                {
                    ns = 64;
                }
                else
                {
                    ns *= 2;
                }
            }
            else
            {
                ns = 64;
            }

            // This rounds bits up to whole words. For 100 rows, ns becomes 200 and the array gets
            // (200 + 63) / 64 = 4 words.
            this.bitmask = new UInt64[(ns + (64 - 1)) / 64];
        }

        #region ISet<Int32> Members

        public Int32 Count
        {
            get { return this.rowNumbers.Count; }
        }

        public Boolean IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Negative rows are rejected, because they have no word index.
        /// </summary>
        public Boolean Add(Int32 item)
        {
            if (item < 0)
            {
                return false;
            }

            Int32 index = item / 64;
            // Growth copies the old words into an array of 2 * index words. With 4 words, row 300
            // has index 4, so the array grows to 8 words.
            if (index >= this.bitmask.Length)
            {
                var temp = new UInt64[2 * index];
                for (Int32 i = 0; i < this.bitmask.Length; i++)
                {
                    temp[i] = this.bitmask[i];
                }

                this.bitmask = temp;
            }

            // Masking with 0x3F takes the low six bits as the bit position. Row 300 maps to bit 44
            // of word 4.
            UInt64 mask = (UInt64)1 << (item & 0x3F);

            if ((this.bitmask[index] & mask) == 0)
            {
                this.bitmask[index] |= mask;
                this.rowNumbers.Add(item);

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Every word is zeroed rather than reallocated, so the grown capacity is kept.
        /// </summary>
        public void Clear()
        {
            for (Int32 i = 0; i < this.bitmask.Length; i++)
            {
                this.bitmask[i] = 0;
            }

            this.rowNumbers.Clear();
        }

        /// <summary>
        /// Rows that are negative or beyond the current words are reported absent without growing
        /// the array.
        /// </summary>
        public Boolean Contains(Int32 item)
        {
            if (item < 0)
            {
                return false;
            }

            Int32 index = item / 64;
            if (index >= this.bitmask.Length)
            {
                return false;
            }

            UInt64 mask = (UInt64)1 << (item & 0x3F);

            if ((this.bitmask[index] & mask) == 0)
            {
                return false;
            }

            return true;
        }

        public void CopyTo(Int32[] array, Int32 arrayIndex)
        {
            for (Int32 i = 0; i < this.rowNumbers.Count; i++)
            {
                array[arrayIndex + i] = this.rowNumbers[i];
            }
        }

        /// <summary>
        /// This hands out the list's own enumerator, which throws InvalidOperationException if the
        /// set is changed while it is being used.
        /// </summary>
        public IEnumerator<Int32> GetEnumerator()
        {
            return this.rowNumbers.GetEnumerator();
        }

        public Boolean Remove(Int32 item)
        {
            // The Contains check rules out negative and out-of-range rows before they can be used
            // to index the words.
            if (!this.Contains(item))
            {
                return false;
            }

            Int32 index = item / 64;
            UInt64 mask = (UInt64)1 << (item & 0x3F);

            if ((this.bitmask[index] & mask) == 0)
            {
                return false;
            }
            else
            {
                this.bitmask[index] = this.bitmask[index] & ~mask;
                // List.Remove scans linearly, so removal cost grows with the number of stored
                // rows.
                this.rowNumbers.Remove(item);

                return true;
            }
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.rowNumbers.GetEnumerator();
        }

        #endregion

        #region ISet<Int32> Members

        /// <summary>
        /// This member and the other set-algebra operations throw on every call.
        /// </summary>
        public void ExceptWith(IEnumerable<Int32> other)
        {
            throw new NotSupportedException();
        }

        public void IntersectWith(IEnumerable<Int32> other)
        {
            throw new NotSupportedException();
        }

        public Boolean IsProperSubsetOf(IEnumerable<Int32> other)
        {
            throw new NotSupportedException();
        }

        public Boolean IsProperSupersetOf(IEnumerable<Int32> other)
        {
            throw new NotSupportedException();
        }

        public Boolean IsSubsetOf(IEnumerable<Int32> other)
        {
            throw new NotSupportedException();
        }

        public Boolean IsSupersetOf(IEnumerable<Int32> other)
        {
            throw new NotSupportedException();
        }

        public Boolean Overlaps(IEnumerable<Int32> other)
        {
            throw new NotSupportedException();
        }

        public Boolean SetEquals(IEnumerable<Int32> other)
        {
            throw new NotSupportedException();
        }

        public void SymmetricExceptWith(IEnumerable<Int32> other)
        {
            throw new NotSupportedException();
        }

        public void UnionWith(IEnumerable<Int32> other)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region ICollection<Int32> Members

        /// <summary>
        /// Inserting through the ICollection interface is refused, so callers need the Boolean Add.
        /// </summary>
        void ICollection<Int32>.Add(Int32 item)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
