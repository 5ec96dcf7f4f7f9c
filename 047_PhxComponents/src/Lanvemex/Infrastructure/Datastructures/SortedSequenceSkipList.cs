using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Phx.Infrastructure.Datastructures
{
    /// <summary>
    /// A skip-list-based sorted sequence.
    /// </summary>
    public class SortedSequenceSkipList<TKey, TValue> where TKey : IComparable<TKey>
    {
        public class ElementID
        {
            protected internal static uint IdCount;
            protected internal int Level;
            protected internal uint Id;
            protected internal ElementID Pred;
            protected internal ElementID Backward;
            protected internal ElementID[] Forward;
            protected internal int[] NumSkipped;
            protected internal TKey Key;
            protected internal TValue Value;

            public override string ToString()
            {
                string result = string.Empty;

                if (Key != null)
                {
                    result += Key.ToString() + "->";
                }
                else
                {
                    result += "null->";
                }

                return result;
            }

            protected internal ElementID(int numForwards)
            {
                // Arrays hold numForwards+1 entries because level is inclusive: a level-0 node has
                // one forward link.
                Forward = new ElementID[numForwards + 1];
                NumSkipped = new int[numForwards + 1];
                Level = numForwards;
            }

            protected internal uint ID_Number(ElementID p)
            {
                return p.Id;
            }
        }

        protected int level;
        protected ElementID header;
        protected ElementID stop;
        protected int count;
        protected IComparer<TKey> comp;

        public SortedSequenceSkipList(IComparer<TKey> comp)
        {
            // Seeds the bit buffer from a fixed-seed shared Random, so level choices repeat
            // between runs.
            randomBits = (uint)ran.Next();
            randomsLeft = BitsInRandom;
            level = 0;
            count = 0;

            /* set up the header and stop sentinels */
            header = new ElementID(MaxNumberOfLevels);
            // stop has level -1 and no forward links; it ends every level and its Pred is the last
            // item.
            stop = new ElementID(-1);
            stop.Backward = header;
            stop.Pred = header;
            for (int i = 0; i < MaxNumberOfLevels; i++)
            {
                header.Forward[i] = stop;
                // An empty list's gap from header to stop is one position at every level.
                header.NumSkipped[i] = 1;
            }
            header.Backward = null;
            header.Pred = null;

            this.comp = comp;
        }

        /// <summary>
        /// return the key field of an item
        /// </summary>
        public TKey Key(ElementID it)
        {
            return it.Key;
        }

        /// <summary>
        /// return the value field of an item
        /// </summary>
        public TValue Value(ElementID it)
        {
            return it.Value;
        }

        /// <summary>
        /// return an item with a search key of key, or null if no such item
        /// </summary>
        public ElementID Lookup(TKey key)
        {
            int l;
            ElementID result = Search(key, out l);
            if (l >= 0)
                return result;
            else
                return null;
        }

        /// <summary>
        /// If an item with key `key' exists in the sequence, then find it and
        /// change its value to `value'.  Otherwise insert a new item with key
        /// `key' and value `value' into the sequence.
        /// </summary>
        public ElementID Insert(TKey key, TValue value)
        {
            int l;
            ElementID pp = Search(key, out l);
            // A key greater than every stored key yields stop; step back so the new item is placed
            // after the last one.
            if (pp == stop)
                pp = pp.Pred;
            return InsertAt(pp, key, value);
        }

        public ElementID InsertAt(ElementID it, TKey key, TValue value)
        {
            int l;
            ElementID p = it;
            // it is taken as a neighbour of the key, and if the key is smaller the new item goes
            // before it; this assumes it is the Search result or its predecessor.
            if (p != header)
            {
                int k;
                if (comp == null)
                {
                    k = key.CompareTo(p.Key);
                }
                else
                {
                    k = comp.Compare(key, p.Key);
                }

                if (k == 0)
                {
                    p.Value = value;
                    return p;
                }
                else if (k < 0)
                    p = p.Pred;
            }

            l = RandomLevel();

            // A new level may rise only one above the current top. The header's skip count at that
            // new level spans all items to stop, which is count+1.
            if (l > level)
            {
                l = ++level;
                // count is not yet incremented here, so count+1 is the gap from header to stop
                // before this item is linked.
                header.NumSkipped[l] = count + 1;
            }

            ElementID qq = new ElementID(l);
            qq.Key = key;
            qq.Value = value;
            qq.Id = ElementID.IdCount++;
            count++;

            InsertItemAt(qq, p);
            return qq;
        }

        /// <summary>
        /// Locate the first item with a key greater than or equal to `key'.
        /// </summary>
        /// <returns>the item found, or null if no item has a key greater
        /// than or equal to `key'.</returns>
        public ElementID LocateSucc(TKey key)
        {
            int l;
            ElementID t = Search(key, out l);
            if (t != stop)
                return t;
            else
                return null;
        }

        /// <summary>
        /// Locate the last item with a key less than or equal to `key'.
        /// </summary>
        public ElementID LocatePred(TKey key)
        {
            int l;
            // Search returns the first item at or above the key; if it is not equal, the
            // predecessor is the last one below.
            ElementID pp = Search(key, out l);
            if (pp == stop)
                return Max();
            int k;
            if (comp == null)
            {
                k = key.CompareTo(pp.Key);
            }
            else
            {
                k = comp.Compare(key, pp.Key);
            }
            if (k != 0)
                pp = pp.Pred;
            if (pp != header)
                return pp;
            else
                return null;
        }

        public ElementID Locate(TKey key)
        {
            return this.LocateSucc(key);
        }

        /// <summary>
        /// Return the dictionary item that immediately follows `it' on the
        /// sequence owning `it', or nil if `it' is the last item of the sequence.
        /// </summary>
        public ElementID Succ(ElementID it)
        {
            ElementID t = it.Forward[0];
            if (t != stop)
                return t;
            else
                return null;
        }

        /// <summary>
        /// Return the dictionary item that immediately precedes `it' on the
        /// sequence owning `it', or nil if `it' is the first item of the sequence.
        /// </summary>
        public ElementID Pred(ElementID it)
        {
            ElementID t = it.Pred;
            if (t != header)
                return t;
            else
                return null;
        }

        /// <summary>
        /// return the first item of the sequence (with the smallest key),
        /// or null if the sequence is empty
        /// </summary>
        public ElementID Min()
        {
            ElementID t = header.Forward[0];
            if (t != stop)
                return t;
            else
                return null;
        }

        /// <summary>
        /// return the last item of the sequence (with the largest key),
        /// or null if the sequence is empty
        /// </summary>
        public ElementID Max()
        {
            ElementID t = stop.Pred;
            if (t != header)
                return t;
            else
                return null;
        }

        /// <summary>
        /// delete an item with search key `key' from dictionary `d'
        /// </summary>
        public void Del(TKey key)
        {
            int l;
            ElementID t = Search(key, out l);
            if (l >= 0)
                DelItem(t);
        }

        /// <summary>
        /// delete an item `it' from dictionary `d'
        /// </summary>
        public void DelItem(ElementID it)
        {
            RemoveItem(it);
            // Shrinks the current level while the top levels are empty, keeping level 0 as the
            // floor.
            while (header.Forward[level] == stop && level > 0)
                level--;
            count--;
        }

        /// <summary>
        /// change the value for a sequence item.
        /// </summary>
        public void ChangeValue(ElementID it, TValue v)
        {
            it.Value = v;
        }

        /// <summary>
        /// Reverse the items beginning with item 'a' and ending with item 'b'
        /// in the sequence.  Both 'a' and 'b' must be items in the same sequence.
        /// </summary>
        public void ReverseItems(ElementID a, ElementID b)
        {
            ElementID x;
            ElementID t = a;
            ElementID u = b;
            // Moves each item from a to just after b in turn, so b ends up first and a last. a
            // must come before b, or the loop never reaches b.
            while (t != u)
            {
                x = t;
                t = t.Forward[0];
                this.RemoveItem(x);
                this.InsertItemAt(x, u);
            }
        }

        /// <summary>
        /// clear a sequence: delete all items
        /// </summary>
        public void Clear()
        {
            // Resets only the sentinels; the former items keep their links but are no longer
            // reachable from header.
            level = 0;
            for (int i = 0; i < MaxNumberOfLevels; i++)
            {
                header.Forward[i] = stop;
                header.NumSkipped[i] = 1;
            }
            stop.Pred = header;
            count = 0;
        }

        /// <summary>
        /// count the number of items in a sequence
        /// </summary>
        public int Size()
        {
            return count;
        }

        /// <summary>
        /// determine if a sequence is empty
        /// </summary>
        public bool IsEmpty()
        {
            return this.Size() == 0;
        }

        /// <summary>
        /// return the first item of the sequence in seq order,
        /// or null if the sequence is empty
        /// </summary>
        public ElementID FirstItem()
        {
            ElementID t = header.Forward[0];
            if (t != stop)
                return t;
            else
                return null;
        }

        /// <summary>
        /// return the item of the sequence that immediately follows `it'
        /// in seq order or null if `it' is the last item of the sequence.
        /// </summary>
        public ElementID NextItem(ElementID it)
        {
            ElementID t = it.Forward[0];
            if (t != stop)
                return t;
            else
                return null;
        }

        public override string ToString()
        {
            var x = this.FirstItem();
            string result = string.Empty;

            while (x != null)
            {
                result += x.Key.ToString() + System.Environment.NewLine;
                x = this.NextItem(x);
            }

            return result;
        }

        private static Random ran = new Random(5);

        private uint randomBits;
        private int randomsLeft;

        /// <summary>
        /// Walks from the top level down; at each level it advances while the key is greater than
        /// the next node's key, so q ends as the first node at or after key. l is the level where
        /// an equal key was met, or -1 when no exact match exists.
        /// </summary>
        private ElementID Search(TKey key, out int l)
        {
            ElementID p = this.header;
            ElementID q = null;
            // Starts nonzero so an empty top level cannot look like an exact match.
            int k = 1; // for the sake of the algorithm
            int i;
            for (i = level; i >= 0; i--)
            {
                q = p.Forward[i];
                // Only nodes whose own level equals i are followed at level i; stop has level -1,
                // so it ends every level's scan without a key comparison.
                while (i == q.Level)
                {
                    if (comp == null)
                    {
                        k = key.CompareTo(q.Key);
                    }
                    else
                    {
                        k = comp.Compare(key, q.Key);
                    }

                    if (k <= 0)
                        break;
                    p = q;
                    q = p.Forward[i];
                }
                if (k == 0) break;
            }
            l = i;
            return q;
        }

        /// <summary>
        /// Links q in directly after p. j counts how many positions q lies past the node that owns
        /// each level, so NumSkipped stays the distance to the next node at that level. Example: if
        /// p skips 3 at level 0, q gets 3-0=2 and p gets 1.
        /// </summary>
        private void InsertItemAt(ElementID q, ElementID p)
        {
            q.Pred = p;
            p.Forward[0].Pred = q;

            int j = 0;
            for (int i = 0; i <= q.Level; ++i)
            {
                // When q is taller than p, climb the Backward chain to the nearest node tall
                // enough, adding the gaps passed so j stays correct.
                while (i > p.Level)
                {
                    int pLevel = p.Level;
                    p = p.Backward;
                    j += p.NumSkipped[pLevel];
                }
                ElementID r = p.Forward[i];

                q.Forward[i] = r;
                q.NumSkipped[i] = p.NumSkipped[i] - j;

                p.Forward[i] = q;
                p.NumSkipped[i] = j + 1;

                if (r.Level == i)
                {
                    r.Backward = q;
                }
            }

            q.Backward = p;

            // Levels above q's height still span q, so the owning node's skip count at each such
            // level grows by one.
            for (int i = q.Level + 1; i <= level; ++i)
            {
                while (i > p.Level)
                    p = p.Backward;
                ++p.NumSkipped[i];
            }
        }

        /// <summary>
        /// Undoes InsertItemAt: higher levels that jumped over the item lose one from their skip
        /// count, then each level the item owns is spliced out and its gap merged into the
        /// predecessor's.
        /// </summary>
        private void RemoveItem(ElementID it)
        {
            // update NumSkipped
            ElementID p = it;
            ElementID x = p.Backward;
            int i;

            ElementID last = null;

            // Debug checks that the Pred and Backward links still point at this item; a break here
            // means the links are inconsistent.
            if (p.Pred.Forward[0] != p)
            {
                Debugger.Break();
            }

            if (x.Forward[p.Level] != p)
            {
                Debugger.Break();
            }

            for (i = p.Level + 1; i <= level; i++)
            {
                while (i > x.Level)
                    x = x.Backward;
                x.NumSkipped[i]--;
            }

            int numK = count;

            // do removal work
            x = p.Backward;
            i = p.Level;
            while (i >= 0)
            {
                int k = 0;
                while (x.Forward[i] != p)
                {
                    x = x.Forward[i];
                    k++;
                    // More steps than there are items means the level list no longer reaches the
                    // item.
                    if (k > numK)
                    {
                        Debugger.Break();
                    }
                }
                last = p.Forward[i];
                x.Forward[i] = last;
                // Merged gap: e.g. x skipped 2 to reach p and p skipped 3 past it, so x now skips
                // 2+3-1=4.
                x.NumSkipped[i] = p.NumSkipped[i] + x.NumSkipped[i] - 1;
                if (last.Level == i)
                {
                    last.Backward = x;
                }

                i--;
            }
            // last is the level-0 successor, which must now point back to x.
            last.Pred = x;
        }

        private const int BitsInRandom = 31; /* # of bits needed in each call to random */
        private const int MaxNumberOfLevels = 32;

        /// <summary>
        /// Each two-bit group that comes out zero adds one level, so a level is kept with
        /// probability 1/4 per step. Bits left over from the last random draw are kept for the next
        /// call.
        /// </summary>
        private int RandomLevel()
        {
            int l;
            uint r = 0;
            uint br = randomBits;
            int reqd = randomsLeft;

            for (l = 0; r == 0; )
            {
                r = br & 3;
                br >>= 2;
                reqd -= 2;

                if (r == 0)
                    l++;

                // Refills the bit buffer when fewer than two unused bits remain.
                if (reqd < 2)
                {
                    br = (uint)ran.Next();
                    reqd = BitsInRandom;
                }
            }

            randomBits = br;
            randomsLeft = reqd;
            return l;
        }

        /// <summary>
        /// Adds the gaps along the Backward chain from the item up to the header. Header counts as
        /// position 0, so subtracting one gives a zero-based index: the first item yields 0.
        /// </summary>
        public int IndexOfElement(ElementID searchItem)
        {
            int r = 0;
            ElementID next = searchItem;
            ElementID prev = next.Backward;
            while (prev != null)
            {
                r += prev.NumSkipped[next.Level];
                next = prev;
                prev = prev.Backward;
            }
            return r - 1;
        }

        #region Range
        /// <summary>
        /// Returns an enumerable collection of all elements from <paramref name="a"/> to <paramref name="b"/>.
        /// </summary>
        /// <returns>The enumerable collection.</returns>
        /// <param name="a">The first element of the range.</param>
        /// <param name="b">The last element of the range.</param>
        public IEnumerable<ElementID> Range(ElementID a, ElementID b)
        {
            int indexA = this.IndexOfElement(a);
            int indexB = this.IndexOfElement(b);
            // Debug break when a is after b, because the walk would then run past b to stop.
            if (indexA > indexB)
                Debugger.Break();

            ElementID p = a;
            ElementID q = b;
            ElementID x;
            while (p != q)
            {
                x = p;
                yield return x;
                p = p.Forward[0];
            }
            // need to return the last element
            x = p;
            yield return x;
        }
        #endregion

        #region All
        private IEnumerable<ElementID> All_impl()
        {
            ElementID item = FirstItem();
            while (item != null)
            {
                yield return item;
                item = NextItem(item);
            }
        }
        public IEnumerable<ElementID> All()
        {
            return All_impl();
        }
        #endregion

        #region Element with Index
        /// <summary>
        /// Returns the element of a skip list with specified index
        /// </summary>
        /// <param name="index">specified index</param>
        /// <returns>element</returns>
        public ElementID ElementWithIndex(int index)
        {
            // Index is zero-based; header position 0 is skipped by adding one. At each level, jump
            // while the remaining distance still covers the gap.
            if (index >= this.count)
            {
                return null;
            }

            ElementID x = this.header;
            index++;
            for (int i = level; i >= 0;)
            {
                while (index >= x.NumSkipped[i])
                {
                    index -= x.NumSkipped[i];
                    x = x.Forward[i];
                }
                i--;
            }
            return x;
        }
        #endregion

        #region CheckSkipCounts
        /// <summary>
        /// Check correct NumSkipped entries.
        /// </summary>
        /// <returns>true/false</returns>
        public bool CheckSkipCounts()
        {
            // S[m] holds the position reached by following level-m skip counts; each node must sit
            // exactly where the counts of nodes below it predict.
            bool IsOK = true;
            int[] S = new int[MaxNumberOfLevels + 1];

            int j = 0;
            ElementID cur = header;
            while (cur != stop)
            {
                for (int m = 0; m <= cur.Level; m++)
                {
                    if (S[m] != j)
                    {
                        IsOK = false;
                    }
                }

                for (int m = 0; m <= cur.Level; m++)
                {
                    S[m] += cur.NumSkipped[m];
                }

                cur = cur.Forward[0];
                ++j;
            }

            return IsOK;
        }
        #endregion
    }
}
