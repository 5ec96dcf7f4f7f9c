/*
 * Splits a 32-bit universe, one bit per track, into eight disjoint 4-element masks taken from a
 * Valid4ElementSets instance, then assigns those masks to eight levels so that the precedence
 * masks between elements are respected. FindCoverage hands the partition search to DancingLinks,
 * and FindLegalOrderOfTracks levels the elements, places sets with fixed levels first and fills
 * the remaining levels greedily. Alongside this runs a bitmap machinery: pAllSets has one bit for
 * every 32-bit value, the CombineSubsets methods mark disjoint unions in it, and
 * CopyFromAllToSets8/12/16 transfer the marked masks into per-size bitmaps addressed by
 * combination rank. TryToBuildSubset reads the bitmap of the next smaller size to split a mask
 * into one valid 4-element set plus a rest, so a size's bitmap must be filled before masks of the
 * next size are split. The IndexOfCombination tables are static and shared by all instances.
 */
using Phx.Components.Infrastructure.Win32Helper;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Creates a permutation of 32 tracks onto two X-formers such that no collision occurs.
    /// 
    /// First part: Find a partition of the 32 tracks into 8 valid 4 element sets.
    /// Second part: Find a legal order of these sets.
    /// </summary>

    public class FdfTrackAssignment
    {
        /// <summary>
        /// Source of the valid 4-element sets; FindCoverage passes it to DancingLinks and
        /// FindOrderOnTrack asks it for a permutation.
        /// </summary>
        private Valid4ElementSets validSets;

        /// <summary>
        /// SetMask of every valid set, copied in the constructor; IndexedSets and the brute-force
        /// search read this array, and c4 holds its length.
        /// </summary>
        private UInt32[] p4;
        private int c4;

        /// <summary>
        /// Word count of pAllSets: 0x8000000 words of 32 bits give 2^32 bits, one per UInt32 value,
        /// so value v lives at word v &gt;&gt; 5, bit v &amp; 0x1F. At 4 bytes a word this array
        /// takes 512 MiB.
        /// </summary>
        private const int CountAllSets = 0x8000000;
        /// <summary>
        /// Array lengths of sets4 to sets16, which are read and written as bitmaps addressed by
        /// combination index, index n sitting at word n &gt;&gt; 5, bit n &amp; 0x1F.
        /// </summary>
        private const int NumSets4 = 1124;
        private const int NumSets8 = 328697;
        private const int NumSets12 = 7056027;
        private const int NumSets16 = 18783763;
        private const int NumThreadsX = 512;

        /// <summary>
        /// Built from p4; TryToBuildSubset reads its SetsIndexedByHighestBitFlat table and
        /// FindCoverage reads its GreedyCoverage.
        /// </summary>
        private IndexedSets indexed4BitSets;

        /// <summary>
        /// Each size's bitmap is read by TryToBuildSubset as the rest table for the next size up:
        /// sets4 for k = 8, sets8 for k = 12 and sets12 for k = 16. sets8, sets12 and sets16 are
        /// written both by the CopyFromAll methods and by successful splits.
        /// </summary>
        UInt32[] sets4;
        UInt32[] sets8;
        UInt32[] sets12;
        UInt32[] sets16;

        /// <summary>
        /// Four 32-bit fields at byte offsets 0, 4, 8 and 12 fill exactly the declared 16 bytes, so
        /// the layout does not depend on the runtime's field ordering.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 0x10)]
        struct ConstantBuffer
        {
            [FieldOffset(0x0)]
            public UInt32 NumBitInLongword;
            [FieldOffset(0x04)]
            public Int32 k;
            [FieldOffset(0x08)]
            public Int32 BaseIndex;
            [FieldOffset(0x0C)]
            public Int32 NumSetsTotal;

        };

        /// <summary>
        /// Bitmap over every 32-bit value; a set bit marks a mask reached by CombineSubsets or
        /// CombineSubsetsFromAll, and ClearAllSets resets it.
        /// </summary>
        private UInt32[] pAllSets;

        /// <summary>
        /// Order matters: the static index tables must exist before anything calls TryToBuildSubset
        /// or the CopyFromAll methods, and IndexedSets is built last from the finished p4 array.
        /// Every bitmap is allocated here, so construction alone reserves about 640 MB, 512 MiB of
        /// it for pAllSets and about 75 MB for sets16.
        /// </summary>
        public FdfTrackAssignment(Valid4ElementSets validSets)
        {
            this.validSets = validSets;
            // Runs before any use of NumberOfBitsSet.OnesCount, which CombineSubsetsFromAll and
            // FindSolutionInAll rely on.
            NumberOfBitsSet.DoInit();

            // Builds the shared static index tables only on the first construction; later
            // instances reuse them.
            DoInit();

            var validSetDescr = validSets.ValidSets;
            p4 = new UInt32[validSetDescr.Length];
            for (int i = 0; i < validSetDescr.Length; i++)
            {
                p4[i] = validSetDescr[i].SetMask;
            }
            c4 = p4.Length;

            sets4 = new UInt32[FdfTrackAssignment.NumSets4];
            sets8 = new UInt32[FdfTrackAssignment.NumSets8];
            sets12 = new UInt32[FdfTrackAssignment.NumSets12];
            sets16 = new UInt32[FdfTrackAssignment.NumSets16];
            pAllSets = new UInt32[FdfTrackAssignment.CountAllSets];

            indexed4BitSets = new IndexedSets(p4);
        }

        // p4 determines sets of 4 elements:
        public bool FindCoverage(out UInt32[] coverage)
        {
            var watch = Stopwatch.StartNew();

            // Eight slots because eight disjoint 4-element sets cover the 32 elements. A greedy
            // cover of length 8 is copied first, but a successful DancingLinks solve overwrites
            // all eight entries; when the solve fails the method returns false and coverage keeps
            // the greedy copy, or zeros if there was none.
            coverage = new UInt32[8];
            DancingLinks dlx;
            if(indexed4BitSets.GreedyCoverage.Length== 8)
            {
                for(int i= 0; i < 8; i++)
                {
                    coverage[i] = indexed4BitSets.GreedyCoverage[i];
                }
            }

            // DancingLinks works from validSets directly rather than from p4, and its Solution is
            // read back as eight masks.
            dlx = new DancingLinks(validSets);
            if (dlx.Solve())
            {
                for (int i = 0; i < 8; i++)
                {
                    coverage[i] = dlx.Solution[i];
                }
            }
            else return false;

            watch.Stop();

            return true;
        }

        /// <summary>
        /// Walks every k-element subset of the elements 0..31 in colex order, keeping the subset
        /// both as ascending positions in c[1..k] and as the bitmask maskOfPrevousElements, and
        /// counts the subsets TryToBuildSubset can split. Each successful split also marks the
        /// subset in the size-k bitmap, so a call fills sets8, sets12 or sets16 from the next
        /// smaller bitmap; a k other than 8 or 12 is treated as 16 there. For k = 2 the order is
        /// {0,1}, {0,2}, {1,2}, {0,3}, {1,3}, {2,3}, and so on.
        /// </summary>
        private int LexicographicIterateOverKElementSubsets(int k)
        {
            int count = 0;
            // c[k + 1] = 32 is a sentinel one past the largest element, so the carry loop below
            // stops when c[k] would reach 32.
            int[] c = new int[k + 3];
            int foundSets = 0;
            UInt32 maskOfPrevousElements = 0;

            // iFirstNotEqual is the position whose value can be raised directly to its own index;
            // while it is above zero, the next subset comes from that single step.
            int iFirstNotEqual = k;
            int previous = 0;
            for (int i = 1; i <= k; i++)
            {
                c[i] = i - 1;
                maskOfPrevousElements |= 1U << (i - 1);
            }
            c[k + 1] = 32;

            c[k + 2] = 0;

            iFirstNotEqual = k;
            while (true)
            {
                count++;
                {
                    UInt32 set4;
                    UInt32 otherSet;
                    var found = TryToBuildSubset(c, k, maskOfPrevousElements, out set4, out otherSet);
                    if (found)
                    {
                        foundSets++;
                    }
                }

                // Fast step: c[j] = j moves the element at position j up by one and j drops, e.g.
                // {0,1,2} for k = 3 becomes {0,1,3} with j = 2, then {0,2,3}, then {1,2,3}.
                // Clearing the old bit before setting the new one keeps the mask in step with c.
                if (iFirstNotEqual > 0)
                {
                    previous = iFirstNotEqual;
                    maskOfPrevousElements &= ~(1U << c[iFirstNotEqual]);
                    c[iFirstNotEqual] = previous;
                    maskOfPrevousElements |= 1U << c[iFirstNotEqual];
                    iFirstNotEqual--;
                    continue;
                }
                else if ((c[1] + 1) < c[2])
                {
                    maskOfPrevousElements &= ~(1U << c[1]);
                    c[1]++;
                    maskOfPrevousElements |= 1U << c[1];
                    continue;
                }

                else
                {
                    // Carry: reset the low positions to 0, 1, ... and find the first position i
                    // whose element can rise by one without hitting c[i + 1]; previous holds that
                    // raised value.
                    int i = 2;
                    for (; i <= k; i++)
                    {
                        c[i - 1] = i - 2;
                        previous = c[i] + 1;
                        if (previous != c[i + 1])
                            break;
                    }

                    // No such position up to k means c[k] already reached 31 with everything
                    // packed below it, so every subset has been visited. Otherwise the mask is
                    // rebuilt from scratch because several positions changed at once.
                    if (i <= k)
                    {
                        c[i] = previous;
                        iFirstNotEqual = i - 1;
                        maskOfPrevousElements = 0;
                        for (int j = 1; j <= k; j++)
                        {
                            maskOfPrevousElements |= 1U << (c[j]);
                        }
                        continue;
                    }
                    else
                        break;
                }
            }
            return foundSets;
        }

        /// <summary>
        /// Counts the ways to write mask16 as four disjoint masks from p4, trying only masks
        /// contained in mask16 and picking them at increasing indices so each index quadruple is
        /// counted once. The fourth mask must equal the remainder exactly, so the four must cover
        /// mask16 with nothing left over. coverage keeps the last partition found and stays zero
        /// when the count is 0; e.g. mask16 = 0xFFFF with p4 holding 0x000F, 0x00F0, 0x0F00 and
        /// 0xF000 gives 1.
        /// </summary>
        private int FindCoverageFor16ElementSetBruteForce(UInt32 mask16, out UInt32[] coverage)
        {
            coverage = new UInt32[4];
            // Given a set of 16 bits, find four sets out of the valid sets which constitute a partition of the 16 bits:
            int count = 0;
            int valid4Sets = 0;
            // The first pass only counts contained masks so the array below can be sized exactly;
            // the second pass fills it in the same order.
            foreach (var p in p4)
            {
                if ((p & mask16) != p)
                    continue;
                valid4Sets++;
            }

            uint[] valid4SetArray = new uint[valid4Sets];
            valid4Sets = 0;
            foreach (var p in p4)
            {
                if ((p & mask16) != p)
                    continue;
                valid4SetArray[valid4Sets] = p;
                valid4Sets++;
            }

            for (int i = 0; i < valid4Sets; i++)
            {
                var a = valid4SetArray[i];
                for (int j = i + 1; j < valid4Sets; j++)
                {
                    var b = valid4SetArray[j];
                    if ((a & b) != 0)
                        continue;
                    // c and then e accumulate the union chosen so far; the disjointness tests keep
                    // any element from being used twice.
                    var c = a | b;
                    for (int k = j + 1; k < valid4Sets; k++)
                    {
                        var d = valid4SetArray[k];

                        if ((c & d) != 0)
                            continue;
                        var e = c | d;

                        // What the first three masks leave uncovered; only an entry equal to it
                        // completes the partition.
                        var maskRemainder = mask16 & ~e;

                        for (int l = k + 1; l < valid4Sets; l++)
                        {
                            var f = valid4SetArray[l];
                            if (f == maskRemainder)
                            {
                                coverage[0] = a;
                                coverage[1] = b;
                                coverage[2] = d;
                                coverage[3] = maskRemainder;
                                count++;
                            }
                        }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Splits a mask with 16 set bits into four valid sets by peeling off one 4-element set at
        /// a time through TryToBuildSubset at sizes 16, 12 and 8, the rest of each step feeding the
        /// next. It reads sets12, sets8 and sets4, so those must be filled first. Return values are
        /// not checked: a failed step yields 0 for both outputs, and the later steps then work on
        /// an empty mask.
        /// </summary>
        private void FindCoverageFor16ElementSet(UInt32 mask16, out UInt32[] coverage)
        {
            coverage = new UInt32[4];

            // Positions are stored from index 1 upward in ascending order, matching how
            // TryToBuildSubset reads c[1..k]. The refills for 12 and 8 elements overwrite only the
            // low slots, and the stale higher slots are never read for the smaller k.
            int[] c1 = new int[17];
            int iCount = 1;

            for (int i = 0; i < 32; i++)
            {
                if ((mask16 & (1U << i)) == 0)
                    continue;
                c1[iCount] = i;
                iCount++;
            }
            UInt32 maskAddition, maskRemainder;


            // coverage[0] gets the 4-element set holding the highest element; maskRemainder is the
            // 12-element rest.
            TryToBuildSubset(c1, 16, mask16, out coverage[0], out maskRemainder);

            iCount = 1;
            for (int i = 0; i < 32; i++)
            {
                if ((maskRemainder & (1U << i)) == 0)
                    continue;
                c1[iCount] = i;
                iCount++;
            }

            TryToBuildSubset(c1, 12, maskRemainder, out coverage[1], out maskAddition);

            iCount = 1;
            for (int i = 0; i < 32; i++)
            {
                if ((maskAddition & (1U << i)) == 0)
                    continue;
                c1[iCount] = i;
                iCount++;
            }
            TryToBuildSubset(c1, 8, maskAddition, out coverage[2], out coverage[3]);
            return;
        }

        /// <summary>
        /// Tries to split mask, whose k elements are listed ascending in c[1..k], into one valid
        /// 4-element set and a (k - 4)-element rest already marked in the smaller bitmap. The
        /// 4-element set always contains the highest element c[k]: any partition puts that element
        /// in some block, so fixing it loses no solutions. On success it marks mask in the size-k
        /// bitmap and stops at the first hit; on failure both outputs stay 0.
        /// </summary>
        private bool TryToBuildSubset(int[] c, int k, uint mask, out UInt32 set4, out UInt32 otherSet)
        {
            bool found = false;

            set4 = 0;
            otherSet = 0;

            IndexOfCombination index4In;
            IndexOfCombination index4Out;
            UInt32[] setsIn;
            UInt32[] setsOut;

            // k selects the table pair: 8 reads sets4 and writes sets8, 12 reads sets8 and writes
            // sets12, and any other k reads sets12 and writes sets16.
            if (k == 8)
            {
                index4In = index4;
                index4Out = index8;
                setsIn = sets4;
                setsOut = sets8;
            }
            else if (k == 12)
            {
                index4In = index8;
                index4Out = index12;
                setsIn = sets8;
                setsOut = sets12;
            }
            else
            {
                index4In = index12;
                index4Out = index16;
                setsIn = sets12;
                setsOut = sets16;
            }

            UInt32 maskPrefixOf16;
            uint high16 = ((uint)mask) >> 16;
            uint low16 = (((uint)mask) & 0xFFFF);
            // Combination index of mask among all masks of the output size, summed from two tables
            // indexed by its upper and lower 16 bits.
            maskPrefixOf16 = index4Out.HighWordTable[high16] + index4Out.LowWordTable[low16];

            // Runs exactly once, with ii = k, so i is the largest element of mask.
            for (int ii = k; ii >= k; ii--)
            {
                var i = c[ii];
                UInt32 mask2 = UInt32.MaxValue;
                UInt32 withoutI = mask2 & ~(1U << i);
                // j takes each lower element down to c[3] and k3 each element below j down to
                // c[2], leaving room for a fourth element l below k3, so every triple i > j > k3
                // is tried once.
                for (int jj = ii - 1; jj >= 3; jj--)
                {
                    var j = c[jj];
                    UInt32 maskIn12 = withoutI & ~(1U << j);
                    for (int kk = jj - 1; kk >= 2; kk--)
                    {
                        var k3 = c[kk];
                        UInt32 noI_J_K = maskIn12 & ~(1U << k3);

                        // Packs (i, j, k3) as i * 1024 + j * 32 + k3; e.g. (20, 9, 4) gives 20772.
                        // The entry is used as a bit mask of fourth elements l, and ANDing it with
                        // mask drops those not in the current set.
                        int index = (((((int)i % 32) << 5) + ((int)j % 32)) << 5) + ((int)k3 % 32);

                        uint newMask = indexed4BitSets.SetsIndexedByHighestBitFlat[index];

                        newMask &= mask;

                        if (newMask == 0)
                            continue;

                        // setIJK is mask without i, j and k3; removing one more element l gives
                        // the (k - 4)-element rest to look up.
                        var setIJK = mask & noI_J_K;

                        uint value = 1;
                        // Only l below k3 is tried, so each 4-element block is reached from one
                        // ordering; value walks bit l alongside l.
                        for (int l = 0; l < k3; l++)
                        {
                            if ((newMask & value) == 0)
                            {
                                value <<= 1;
                                continue;
                            }

                            var subtract = setIJK & ~value;
                            // Combination index of the rest among (k - 4)-element masks; e.g.
                            // index 70 sits in word 2, bit 6 of setsIn.
                            UInt32 maskPrefix4 = index4In.HighWordTable[((uint)(subtract)) >> 16] + index4In.LowWordTable[((uint)(subtract)) & 0xFFFF];

                            UInt32 lexicographicIndex = maskPrefix4 >> 5;
                            int iW = (int)maskPrefix4 & 0x1F;
                            // A marked rest is already known to split into valid sets, so the
                            // block {i, j, k3, l} plus that rest splits mask.
                            found = ((setsIn[lexicographicIndex] & (1U << iW)) != 0);
                            if (found)
                            {
                                otherSet = subtract;
                                set4 = mask & ~otherSet;

                                var lexicographicIndexOut = maskPrefixOf16 >> 5;
                                int iW2 = (int)maskPrefixOf16 & 0x1F;
                                // Records mask itself as splittable, for use when the next size up
                                // is split.
                                setsOut[lexicographicIndexOut] |= (uint)(1U << iW2);
                                goto end;
                            }
                            value <<= 1;
                        }
                    }
                }
            }
        end:
            return found;
        }

        /// <summary>
        /// Runs CombineSubsetsFromAll on one thread per processor, each over a contiguous range of
        /// pAllSets words, and sums their counts after joining every thread. Each range has
        /// CountAllSets / numThreads words and the last one absorbs the remainder: with 6
        /// processors each range has 22369621 words and the last gets 2 more.
        /// </summary>
        private void CombineSubsetsFromAllParallel(int c1, UInt32[] p1, int numOnes2, out int cout, out long collisions)
        {
            uint numThreads;
            Win32Kernel32.SystenInfo systemInfo = new Win32Kernel32.SystenInfo();
            Win32Kernel32.GetSystemInfo(ref systemInfo);
            numThreads = systemInfo.dwNumberOfProcessors;

            uint[] startIndex = new uint[numThreads + 1];
            uint size = FdfTrackAssignment.CountAllSets / numThreads;

            startIndex[0] = 0;
            for (int i = 0; i < numThreads; i++)
            {
                startIndex[i + 1] = startIndex[i] + size;
            }
            // Overwrites the last boundary so the words lost to integer division still belong to
            // the final range.
            startIndex[numThreads] = FdfTrackAssignment.CountAllSets;

            var threads = new ThreadInfoCombineSubsetsFromAll[numThreads];

            for (int i = 0; i < numThreads; i++)
            {
                threads[i] = new ThreadInfoCombineSubsetsFromAll();
                threads[i].pThis = this;
                threads[i].FirstIndex = startIndex[i];
                // LastIndex is inclusive, matching the <= loop bound in CombineSubsetsFromAll.
                threads[i].LastIndex = startIndex[i + 1] - 1;
                threads[i].c1 = c1;
                threads[i].p1 = p1;
                threads[i].NumOnes2 = numOnes2;
                threads[i].cout = 0;
                threads[i].collisionsOut = 0;

                ParameterizedThreadStart start = new ParameterizedThreadStart(CombineSubsetsFromAllThread);

                threads[i].thread = new Thread(start);
                threads[i].thread.Name = "P" + i.ToString();
                threads[i].thread.Start(threads[i]);
            }
            cout = 0;
            collisions = 0;
            for (int i = 0; i < numThreads; i++)
            {
                // cout and collisionsOut are written by the worker and read only after Join
                // returns.
                threads[i].thread.Join();
                cout += threads[i].cout;
                collisions += threads[i].collisionsOut;
            }
        }

        /// <summary>
        /// Carries one worker's inputs, its inclusive word range and its two result counters
        /// between CombineSubsetsFromAllParallel and CombineSubsetsFromAllThread.
        /// </summary>
        class ThreadInfoCombineSubsetsFromAll
        {
            public FdfTrackAssignment pThis;
            public UInt32 FirstIndex;
            public UInt32 LastIndex;
            public int c1;
            public UInt32[] p1;
            public int NumOnes2;
            public int cout;
            public long collisionsOut;
            public Thread thread;
        };

        /// <summary>
        /// Marks in pAllSets every disjoint union of an entry from p1[0..c1) with one from
        /// p2[0..c2). An unmarked union is counted in cout and, when pout is given, appended to it,
        /// so pout needs room for every new union; an already marked union, including one reached
        /// from another pair, counts as a collision. E.g. a = 0x3 and b = 0xC give 0xF, bit 15 of
        /// word 0. Its reads and writes are plain, so it must not run while other threads write
        /// pAllSets.
        /// </summary>
        private void CombineSubsets(int c1, UInt32[] p1, int c2, UInt32[] p2, out int cout, UInt32[] pout, out long collisions)
        {
            cout = 0;
            collisions = 0;
            for (int i = 0; i < c1; i++)
            {
                UInt32 a = p1[i];
                for (int j = 0; j < c2; j++)
                {
                    UInt32 b = p2[j];

                    if ((a & b) != 0)
                        continue;
                    UInt32 c = a | b;

                    UInt32 lexicographicIndex = c >> 5;
                    int iW = (int)c & 0x1F;
                    if ((pAllSets[lexicographicIndex] & (1U << iW)) == 0)
                    {
                        pAllSets[lexicographicIndex] |= (1U << iW);
                        if (pout != null)
                            pout[cout] = c;
                        cout++;
                    }
                    else
                    {
                        collisions++;
                    }
                }
            }
        }

        /// <summary>
        /// Covers the whole bitmap: UInt32.MaxValue &gt;&gt; 5 is 0x7FFFFFF, the last word index of
        /// pAllSets.
        /// </summary>
        private void CombineSubsetsFromAll(int c1, UInt32[] p1, int numOnes2, out int cout, out long collisions)
        {
            CombineSubsetsFromAll(c1, p1, 0x0, UInt32.MaxValue >> 5, numOnes2, out cout, out collisions);
        }

        /// <summary>
        /// For every marked set with numOnes2 bits in word range [minSet, maxSet], marks its
        /// disjoint unions with each entry of p1. Threads running this on split ranges still write
        /// words outside their own range, so each bit is set and tested in one atomic step.
        /// </summary>
        private void CombineSubsetsFromAll(int c1, UInt32[] p1, UInt32 minSet, UInt32 maxSet, int numOnes2, out int cout, out long collisions)
        {
            int numberOfValidSets = 0;
            cout = 0;
            collisions = 0;
            for (UInt32 i = minSet; i <= maxSet; i++)
            {
                // c is the value held by bit 0 of word i; OR-ing a bit number onto it gives back
                // the set b that the bit stands for.
                UInt32 c = (i << 5);
                if (pAllSets[i] != 0)
                {
                    UInt32 a = pAllSets[i];
                    for (int iFirst = 0; iFirst < 32; iFirst++)
                    {
                        if ((a & (1U << iFirst)) == 0)
                            continue;

                        UInt32 b = c | (UInt32)iFirst;
                        // Only sets of size numOnes2 are extended, so unions made during this
                        // pass, which have more ones whenever p1 entries are nonempty, are not
                        // extended again even when another thread has already written them.
                        if (NumberOfBitsSet.OnesCount(b) != numOnes2)
                            continue;
                        numberOfValidSets++;
                        for (int j = 0; j < c1; j++)
                        {
                            UInt32 d = p1[j];

                            if ((d & b) != 0)
                                continue;

                            UInt32 e = d | b;

                            UInt32 lexicographicIndex = e >> 5;
                            int iW = (int)e & 0x1F;

                            // Interlocked.Or returns the word's prior value, so testing the bit in
                            // it tells whether this call set the bit; two threads reaching the
                            // same union count it once in cout and once as a collision.
                            if ((Interlocked.Or(ref pAllSets[lexicographicIndex], 1U << iW) & (1U << iW)) == 0)
                            {
                                cout++;
                            }
                            else
                            {
                                collisions++;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Zeroes all 0x8000000 words so a new combining pass starts from an empty bitmap.
        /// </summary>
        private void ClearAllSets()
        {
            for (int k = 0; k < CountAllSets; k++)
            {
                pAllSets[k] = 0;
            }
        }

        /// <summary>
        /// Levels the 32 elements by their precedence masks, checks the level count and the fixed
        /// levels, then places the eight coverage sets on levels 0 to 7 so that each set lies above
        /// every set holding an element it needs below it. maskOfSmalerElements[i] lists the
        /// elements that must sit below element i, and fixedTrack[i], when 0 or more, pins element
        /// i's set to that level; fixedTrack may be null. legalyOrderedCoverage[n] is the set on
        /// level n and stays null whenever the method returns false.
        /// </summary>
        public bool FindLegalOrderOfTracks(UInt32[] maskOfSmalerElements, int[] fixedTrack, UInt32[] coverage, out UInt32[] legalyOrderedCoverage)
        {
            legalyOrderedCoverage = null;
            const int TotalNumberOfTracks = 32;
            uint[] downLinks = new uint[TotalNumberOfTracks];
            downLinks[0] = 0;
            bool[] keyAssigned = new bool[TotalNumberOfTracks];
            for (int i = 0; i < TotalNumberOfTracks; i++)
            {
                // Elements with no predecessors form level 0; when there is none, the constraints
                // leave no starting point and the method fails.
                if (maskOfSmalerElements[i] == 0)
                {
                    downLinks[0] |= (((uint)1) << i);
                    keyAssigned[i] = true;
                }
            }
            if (downLinks[0] == 0)
            {
                return false;
            }

            // When nothing has predecessors and nothing is pinned, the coverage order is already
            // legal and is copied unchanged.
            if(downLinks[0]== UInt32.MaxValue)
            {
                if (fixedTrack == null)
                {
                    legalyOrderedCoverage = new uint[8];
                    Array.Copy(coverage, legalyOrderedCoverage, 8);
                    return true;
                };
            }


            int iteration = 0;
            bool conflictInFixedTrack = false;
            while (true)
            {
                bool newFound = false;
                // Each round copies the cumulative level set and adds every element whose
                // predecessors all lie in it, so downLinks[n] holds every element reachable by
                // level n. An element pinned below the level it first reaches cannot be placed and
                // flags a conflict; level-0 elements are never checked, since any pin is at least
                // 0.
                downLinks[iteration + 1] = downLinks[iteration];
                for (int i = 0; i < TotalNumberOfTracks; i++)
                {
                    if (keyAssigned[i])
                        continue;
                    if ((maskOfSmalerElements[i] & ~downLinks[iteration]) == 0)
                    {
                        downLinks[iteration + 1] |= (((uint)1) << i);
                        keyAssigned[i] = true;
                        newFound = true;
                        if (fixedTrack != null && fixedTrack[i] >= 0 && fixedTrack[i] < iteration + 1)
                            conflictInFixedTrack = true;
                    }
                }
                // Stops when a round adds nothing or the previous round already covered all 32
                // elements.
                if (!newFound || downLinks[iteration] == UInt32.MaxValue)
                {
                    break;
                }
                iteration++;
            }
            // An element never reached has predecessors that are never all reached, which means it
            // lies on or depends on a cycle, so no order exists.
            if (downLinks[iteration] != UInt32.MaxValue)
                return false;

            {
                // iteration is now the last level needed; more than eight levels, 0 to 7, cannot
                // be matched to eight sets.
                if (iteration > 7)
                    return false;

                if (conflictInFixedTrack)
                    return false;

                if (fixedTrack != null)
                {
                    // Eight levels of four elements hold the 32 elements, so a level with more
                    // than four pinned elements, or a pin above 7, cannot be met.
                    int[] tracksPerLevel = new int[8];
                    int outOfRange = 0;
                    for (int i = 0; i < TotalNumberOfTracks; i++)
                    {
                        if (fixedTrack[i] >= 0)
                        {
                            if (fixedTrack[i] > 7)
                                outOfRange++;
                            else
                                tracksPerLevel[fixedTrack[i]]++;
                        }
                    }
                    if (outOfRange != 0)
                        return false;
                    for (int i = 0; i < 8; i++)
                    {
                        if (tracksPerLevel[i] > 4)
                            return false;
                    }
                }

                // trialCoverage[i] gathers every element that must lie below some element of set
                // i.
                var trialCoverage = new UInt32[8];
                for (int i = 0; i < 8; i++)
                {
                    for (int j = 0; j < 32; j++)
                    {
                        if((coverage[i] & (((uint)1)<< j))!=0)
                        {
                            trialCoverage[i] |= maskOfSmalerElements[j];
                        }
                    }
                }

                UInt32[] mustBeBelow = new UInt32[8];

                int[] graph = new int[8];
                List<int>[] dependent = new List<int>[8];

                for (int i = 0; i < 8; i++)
                {
                    dependent[i] = new List<int>();
                }
                for (int i = 0; i < 8; i++)
                {
                    for (int j = 0; j < 8; j++)
                    {
                        if (i == j)
                            continue;
                        // Set j holds an element that must be below set i: j goes into
                        // mustBeBelow[i], graph[i] counts such prerequisite sets, and dependent[j]
                        // lists i so that placing j releases it. Needs inside one set are skipped
                        // by the i == j test.
                        if((trialCoverage[i]& coverage[j])!=0)
                        {
                            mustBeBelow[i] |= (uint)1 << j;
                            graph[i]++;
                            dependent[j].Add(i);
                        }
                    }
                }
                bool[] iAssigned = new bool[8];
                int[] order = new int[8];
                int[] highestPossible = new int[8];
                for (int i = 0; i < 8; i++)
                {
                    iAssigned[i] = false;
                    order[i] = -1;
                    // 7, the top level, is the default limit for sets that no fixed set
                    // constrains.
                    highestPossible[i] = 7;
                }

                // A set's level comes from its pinned elements; two pins in one set with different
                // levels make the order impossible.
                if (fixedTrack != null)
                {
                    int[] lift = new int[8];
                    for(int i= 0; i< 8; i++)
                    {
                        lift[i] = -1;
                    }
                    for(int i= 0; i < 8; i++)
                    {
                        for (int j = 0; j < 32; j++)
                        {
                            if ((coverage[i] & (((uint)1) << j)) != 0 && fixedTrack[j] >= 0)
                            {
                                if(lift[i] >= 0 && lift[i]!= fixedTrack[j])
                                {
                                    return false;
                                }
                                lift[i]= fixedTrack[j];
                            }
                        }
                    }
                    for(int i= 0; i < 8; i++)
                    {
                        if (lift[i] >= 0)
                        {
                            iAssigned[i] = true;
                            // Pinned sets take their level slot directly and are passed over by
                            // the greedy loop below.
                            order[lift[i]] = i;
                            for (int j= 0; j< 8; j++)
                            {
                                if ((mustBeBelow[i] & (1 << j)) != 0)
                                {
                                    // A set that must be below a fixed set can be at most one
                                    // level lower. If several fixed sets constrain j, the tightest
                                    // limit is kept.
                                    highestPossible[j] = Math.Min(highestPossible[j], lift[i] - 1);
                                }
                            }
                        }
                    }
                }

                // Fills the free levels from the bottom up. Among unplaced sets whose
                // prerequisites are all placed, the one with the lowest highestPossible is taken,
                // ties going to the lowest index because the comparison is strict; e.g. a set
                // limited to level 1 wins over one limited to 7. No eligible set, or a pick whose
                // limit is already below the current level, makes the order fail.
                for (int iNotAssigned = 0; iNotAssigned < 8; iNotAssigned++)
                {
                    if (order[iNotAssigned] < 0)
                    {
                        int tentativeResultIndex = -1;
                        int resultScore = 8;
                        for (int i = 0; i < 8; i++)
                        {
                            if (iAssigned[i])
                                continue;
                            if (graph[i] == 0 && highestPossible[i]< resultScore)
                            {
                                resultScore = highestPossible[i];
                                tentativeResultIndex = i;
                            }
                        }

                        if (tentativeResultIndex == -1)
                            return false;

                        if(highestPossible[tentativeResultIndex]< iNotAssigned)
                        {
                            return false;
                        }

                        iAssigned[tentativeResultIndex] = true;
                        order[iNotAssigned] = tentativeResultIndex;
                    }
                    // Placing a set, pinned or chosen, lowers the prerequisite count of each set
                    // that must lie above it.
                    foreach (int iLowerThan in dependent[order[iNotAssigned]])
                    {
                        graph[iLowerThan]--;
                    }
                }

                legalyOrderedCoverage = new uint[8];

                // Reorders the masks themselves, so legalyOrderedCoverage[n] is the mask placed on
                // level n.
                for (int i = 0; i < 8; i++)
                {
                    legalyOrderedCoverage[i] = coverage[order[i]];
                }


            }
            return true;
        }

        /// <summary>
        /// Lists the bit positions of trackCoverage in ascending order and asks validSets for a
        /// permutation of them under the given ProblemKind. bitsSet has four slots, so
        /// trackCoverage must have at most four bits set; unused slots stay 0.
        /// </summary>
        internal void FindOrderOnTrack(uint trackCoverage, ProblemKind toleratedProblems, out int[] trackAssignment)
        {

            int countBitsSet = 0;
            int[] bitsSet = new int[4];
            for (int j = 0; j < 32; j++)
            {
                if ((trackCoverage & (((long)1) << j)) == 0)
                    continue;
                bitsSet[countBitsSet] = j;
                countBitsSet++;
            }

            trackAssignment = validSets.FindValidPermuation(bitsSet, toleratedProblems);

        }

        /// <summary>
        /// Static, so every instance shares them; DoInit builds them on the first construction, and
        /// TryToBuildSubset, CopyFromAllToSets8/12 and FindSolutionInSets16 read them.
        /// </summary>
        static IndexOfCombination index4 = null;
        static IndexOfCombination index8 = null;
        static IndexOfCombination index12 = null;
        static IndexOfCombination index16 = null;

        /// <summary>
        /// Shared table queried for C(32, 16) by both FindSolution methods.
        /// </summary>
        private static PascalsTriangle pascalsTriangle = null;

        private void DoInit()
        {
            // A built index4 is taken to mean all five tables exist, since they are assigned
            // together below.
            if (index4 != null)
                return;

            index4 = new IndexOfCombination(32, 4);
            index8 = new IndexOfCombination(32, 8);
            index12 = new IndexOfCombination(32, 12);
            index16 = new IndexOfCombination(32, 16);
            pascalsTriangle = new PascalsTriangle(32);
        }

        /// <summary>
        /// Thread entry point: unpacks its ThreadInfoCombineSubsetsFromAll and writes both counts
        /// straight into that object's fields, which the starting thread reads after Join.
        /// </summary>
        private static void CombineSubsetsFromAllThread(object obj)
        {
            ThreadInfoCombineSubsetsFromAll threadInfo = (ThreadInfoCombineSubsetsFromAll)obj;
            threadInfo.pThis.CombineSubsetsFromAll(threadInfo.c1, threadInfo.p1, threadInfo.FirstIndex, threadInfo.LastIndex, threadInfo.NumOnes2, out threadInfo.cout, out threadInfo.collisionsOut);
        }

        /// <summary>
        /// Enumerates every 8-element mask with strictly decreasing positions iFirst &gt; ... &gt;
        /// iEight, each loop's lower bound leaving room for the positions below it. The outer loop
        /// fixes the highest element, so masks come in colex order and setlow is the rank of
        /// maskEight in that order: 0xFF has rank 0 and 0x17F rank 1. A mask marked in pAllSets
        /// sets bit setlow of sets8.
        /// </summary>
        private void CopyFromAllToSets8()
        {
            var watch = Stopwatch.StartNew();

            UInt32 setlow = 0;
            for (int iFirst = 7; iFirst < 32; iFirst++)
            {
                UInt32 maskFirst = (UInt32)1 << iFirst;
                for (int iSecond = 6; iSecond < iFirst; iSecond++)
                {
                    UInt32 maskSecond = maskFirst | (uint)1 << iSecond;
                    for (int iThird = 5; iThird < iSecond; iThird++)
                    {
                        uint maskThird = maskSecond | (uint)1 << iThird;
                        for (int iFourth = 4; iFourth < iThird; iFourth++)
                        {
                            uint maskFourth = maskThird | (uint)1 << iFourth;
                            for (int iFifth = 3; iFifth < iFourth; iFifth++)
                            {
                                uint maskFifth = maskFourth | (uint)1 << iFifth;
                                for (int iSixth = 2; iSixth < iFifth; iSixth++)
                                {
                                    uint maskSecond6 = maskFifth | (uint)1 << iSixth;
                                    for (int iSventh = 1; iSventh < iSixth; iSventh++)
                                    {
                                        uint maskSventh = maskSecond6 | (uint)1 << iSventh;
                                        for (int iEight = 0; iEight < iSventh; iEight++)
                                        {
                                            uint maskEight = maskSventh | (uint)1 << iEight;

                                            uint high16 = ((uint)maskEight) >> 16;
                                            uint low16 = (((uint)maskEight) & 0xFFFF);
                                            UInt32 maskPrefixOf16 = index8.HighWordTable[high16] + index8.LowWordTable[low16];

                                            UInt32 lexicographicIndexOut = maskEight >> 5;
                                            int iW2 = (int)maskEight & 0x1F;

                                            // is maskEight in pAll sets?
                                            if ((pAllSets[lexicographicIndexOut] & (1U << iW2)) != 0)
                                            {
                                                UInt32 lexicographicIndex = setlow >> 5;
                                                int iW = (int)setlow & 0x1F;
                                                sets8[lexicographicIndex] |= (uint)(1U << iW);
                                            }
                                            setlow++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            watch.Stop();
        }
        /// <summary>
        /// Same walk as CopyFromAllToSets8 for 12-element masks: 0xFFF has rank 0 and 0x17FF rank
        /// 1, and bit setlow of sets12 is set when the mask is marked in pAllSets.
        /// </summary>
        private void CopyFromAllToSets12()
        {
            var watch = Stopwatch.StartNew();

            UInt32 setlow = 0;
            for (int iFirst = 11; iFirst < 32; iFirst++)
            {
                UInt32 maskFirst = (UInt32)1 << iFirst;
                for (int iSecond = 10; iSecond < iFirst; iSecond++)
                {
                    UInt32 maskSecond = maskFirst | (uint)1 << iSecond;
                    for (int iThird = 9; iThird < iSecond; iThird++)
                    {
                        uint maskThird = maskSecond | (uint)1 << iThird;
                        for (int iFourth = 8; iFourth < iThird; iFourth++)
                        {
                            uint maskFourth = maskThird | (uint)1 << iFourth;
                            for (int iFifth = 7; iFifth < iFourth; iFifth++)
                            {
                                uint maskFifth = maskFourth | (uint)1 << iFifth;
                                for (int iSixth = 6; iSixth < iFifth; iSixth++)
                                {
                                    uint maskSecond6 = maskFifth | (uint)1 << iSixth;
                                    for (int iSventh = 5; iSventh < iSixth; iSventh++)
                                    {
                                        uint maskSventh = maskSecond6 | (uint)1 << iSventh;
                                        for (int iEight = 4; iEight < iSventh; iEight++)
                                        {
                                            uint maskEight = maskSventh | (uint)1 << iEight;
                                            for (int iNine = 3; iNine < iEight; iNine++)
                                            {
                                                uint maskNine = maskEight | (uint)1 << iNine;
                                                for (int iTen = 2; iTen < iNine; iTen++)
                                                {
                                                    uint maskTen = maskNine | (uint)1 << iTen;
                                                    for (int iEleven = 1; iEleven < iTen; iEleven++)
                                                    {
                                                        uint maskEleven = maskTen | (uint)1 << iEleven;
                                                        for (int iTwelve = 0; iTwelve < iEleven; iTwelve++)
                                                        {
                                                            uint maskTwelve = maskEleven | (uint)1 << iTwelve;

                                                            uint high16 = ((uint)maskTwelve) >> 16;
                                                            uint low16 = (((uint)maskTwelve) & 0xFFFF);
                                                            UInt32 maskPrefixOf16 = index12.HighWordTable[high16] + index12.LowWordTable[low16];

                                                            UInt32 lexicographicIndexOut = maskTwelve >> 5;
                                                            int iW2 = (int)maskTwelve & 0x1F;

                                                            // is maskTwelve in pAll sets?
                                                            if ((pAllSets[lexicographicIndexOut] & (1U << iW2)) != 0)
                                                            {
                                                                UInt32 lexicographicIndex = setlow >> 5;
                                                                int iW = (int)setlow & 0x1F;
                                                                sets12[lexicographicIndex] |= (uint)(1U << iW);
                                                            }
                                                            setlow++;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            watch.Stop();
        }
        /// <summary>
        /// Same walk for 16-element masks into sets16, with 0xFFFF at rank 0.
        /// </summary>
        private void CopyFromAllToSets16()
        {
            var watch = Stopwatch.StartNew();

            UInt32 setlow = 0;
            for (int iFirst = 15; iFirst < 32; iFirst++)
            {
                UInt32 maskFirst = (UInt32)1 << iFirst;
                for (int iSecond = 14; iSecond < iFirst; iSecond++)
                {
                    UInt32 maskSecond = maskFirst | (uint)1 << iSecond;
                    for (int iThird = 13; iThird < iSecond; iThird++)
                    {
                        uint maskThird = maskSecond | (uint)1 << iThird;
                        for (int iFourth = 12; iFourth < iThird; iFourth++)
                        {
                            uint maskFourth = maskThird | (uint)1 << iFourth;
                            for (int iFifth = 11; iFifth < iFourth; iFifth++)
                            {
                                uint maskFifth = maskFourth | (uint)1 << iFifth;
                                for (int iSixth = 10; iSixth < iFifth; iSixth++)
                                {
                                    uint maskSecond6 = maskFifth | (uint)1 << iSixth;
                                    for (int iSventh = 9; iSventh < iSixth; iSventh++)
                                    {
                                        uint maskSventh = maskSecond6 | (uint)1 << iSventh;
                                        for (int iEight = 8; iEight < iSventh; iEight++)
                                        {
                                            uint maskEight = maskSventh | (uint)1 << iEight;
                                            for (int iNine = 7; iNine < iEight; iNine++)
                                            {
                                                uint maskNine = maskEight | (uint)1 << iNine;
                                                for (int iTen = 6; iTen < iNine; iTen++)
                                                {
                                                    uint maskTen = maskNine | (uint)1 << iTen;
                                                    for (int iEleven = 5; iEleven < iTen; iEleven++)
                                                    {
                                                        uint maskEleven = maskTen | (uint)1 << iEleven;
                                                        for (int iTwelve = 4; iTwelve < iEleven; iTwelve++)
                                                        {
                                                            uint maskTwelve = maskEleven | (uint)1 << iTwelve;
                                                            for (int iThirteen = 3; iThirteen < iTwelve; iThirteen++)
                                                            {
                                                                uint maskThirteen = maskTwelve | (uint)1 << iThirteen;
                                                                for (int iFourteen = 2; iFourteen < iThirteen; iFourteen++)
                                                                {
                                                                    uint maskFourteen = maskThirteen | (uint)1 << iFourteen;
                                                                    for (int iFifteen = 1; iFifteen < iFourteen; iFifteen++)
                                                                    {
                                                                        uint maskFifteen = maskFourteen | (uint)1 << iFifteen;
                                                                        for (int iSixteen = 0; iSixteen < iFifteen; iSixteen++)
                                                                        {
                                                                            uint maskSixteen = maskFifteen | (uint)1 << iSixteen;

                                                                            // The cast to int turns negative when bit 31 is set,
                                                                            // and the unsigned shift >>> still keeps the word
                                                                            // index within 0..0x7FFFFFF.
                                                                            int maskPrefixOf16 = (int)maskSixteen;
                                                                            UInt32 lexicographicIndexOut = (uint)(maskPrefixOf16 >>> 5);
                                                                            int iW2 = (int)maskPrefixOf16 & 0x1F;

                                                                            // is maskSixteen in pAll sets?
                                                                            if ((pAllSets[lexicographicIndexOut] & (1U << iW2)) != 0)
                                                                            {
                                                                                UInt32 lexicographicIndex = setlow >> 5;
                                                                                int iW = (int)setlow & 0x1F;
                                                                                sets16[lexicographicIndex] |= (uint)(1U << iW);
                                                                            }
                                                                            setlow++;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            watch.Stop();
        }

        /// <summary>
        /// Looks for index pairs direct and N - 1 - direct, with N = C(32, 16), whose bits are both
        /// set in sets16, and turns the last such pair found into masks through index16. Since
        /// direct stays below N / 2, each pair is tested once. set1 and set2 stay 0 when no pair is
        /// marked.
        /// </summary>
        private void FindSolutionInSets16(out UInt32 set1, out UInt32 set2)
        {
            var watch = Stopwatch.StartNew();
            int countFound = 0;
            int firstfound = -1;
            int secondfound = -1;

            set1 = 0;
            set2 = 0;
            var choose16of32 = (int)pascalsTriangle.Choose_K_OutOf_N(32, 16);
            for (int direct = 0; direct < choose16of32 / 2; direct++)
            {
                UInt32 lexicographicIndexFirst = (uint)(direct >> 5);
                int iWFirst = direct & 0x1F;
                if ((sets16[lexicographicIndexFirst] & (1U << iWFirst)) != 0)
                {
                    int mirrored = choose16of32 - 1 - direct;
                    UInt32 lexicographicIndexSecond = (uint)(mirrored >> 5);
                    int iWSecond = mirrored & 0x1F;

                    if ((sets16[lexicographicIndexSecond] & (1U << iWSecond)) != 0)
                    {
                        firstfound = direct;
                        secondfound = mirrored;
                        countFound++;
                    }
                }
            }

            if (firstfound >= 0 && secondfound >= 0)
            {
                set1 = index16.CombinationFromIndex(firstfound);
                set2 = index16.CombinationFromIndex(secondfound);
            }
            watch.Stop();
        }
        /// <summary>
        /// Scans words 0 through 0x4000000 of pAllSets for marked 16-element masks b whose
        /// complement ~b is also marked, keeping the last pair found; both outputs stay 0 when
        /// there is none. Every word below 0x4000000 holds values with bit 31 clear, and exactly
        /// one of b and ~b has bit 31 clear, so each complementary pair is met from that side. E.g.
        /// b = 0xFFFF gives ~b = 0xFFFF0000, bit 0 of word 0x7FFF800.
        /// </summary>
        private void FindSolutionInAll(out UInt32 set1, out UInt32 set2)
        {
            var watch = Stopwatch.StartNew();
            int countFound = 0;

            set1 = 0;
            set2 = 0;
            var choose16of32 = pascalsTriangle.Choose_K_OutOf_N(32, 16);
            for (UInt32 i = 0; i <= 0x4000000; i++)
            {
                UInt32 c = (i << 5);
                if (pAllSets[i] != 0)
                {
                    UInt32 a = pAllSets[i];
                    for (int j = 0; j < 32; j++)
                    {
                        if ((a & (1U << j)) == 0)
                            continue;

                        UInt32 b = c | (UInt32)j;
                        if (NumberOfBitsSet.OnesCount(b) != 16)
                            continue;

                        UInt32 compliment = ~b;
                        var maskIndex = compliment >> 5;
                        int iW = (int)compliment & 0x1F;

                        if ((pAllSets[maskIndex] & (1U << iW)) != 0)
                        {
                            set1 = compliment;
                            set2 = b;
                            countFound++;
                        }
                    }
                }
            }
            watch.Stop();
        }


    }
}
