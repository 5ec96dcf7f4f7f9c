/*
 * Builds lookup tables that combine, mirror, name and score bit-flag restrictions for an element
 * A. BinaryRes holds restrictions relative to another element B, and UnaryRes holds restrictions
 * relative to borders and tracks. The static constructor fills every table once: symbol strings
 * first, then the cleanup tables, then the reverse table. The reverse table must come after the
 * cleanup tables because each mirrored mask is run through them. Callers merge restrictions by
 * OR-ing flags and indexing a cleanup table, swap the roles of A and B with ReverseRestrictions,
 * and compare two restriction sets with UnaryScore and BinaryScore, which return penalties where
 * lower is better.
 */
using System;

namespace Phx.Components.Technic.YarnAreaCalculator
{
    // Describes the positional relationships between two elements A and B
    internal static class YarnAreaRestrictions
    {
        /// <summary>
        /// Eight single-bit flags, so every combination fits in a byte and indexes the 256-entry
        /// tables directly. A merged value is either a mix of these bits with no conflict or
        /// exactly Conflict, because the cleanup table drops all other bits once a conflict is
        /// found.
        /// </summary>
        [Flags]
        internal enum BinaryRes : ushort
        {
            AleftB = 0x0001,     // "<"    // no interlacing (B can carry-through A)
            ArightB = 0x0002,    // ">"    // no interlacing (B can carry-through A)
            R1_AOuterOrOtherSideThanB = 0x0004,     // "O"    // A on outer track or different carriage
            R2_ASameSideAndInnerB = 0x0008,            // "i"    // A on same carriage and inner
            R3_AInnerOrOtherSideThanB = 0x0010,     // "I"    // A on inner track or different carriage
            R4_ASameSideAndOuterB = 0x0020,            // "o"    // A on same carriage and outer
            R5_AotherSideThanB = 0x0040,            // "‡"    // A on different carriage
            /// <summary>
            /// A mask already carrying this bit is treated as conflicting, so merging anything with
            /// Conflict stays Conflict.
            /// </summary>
            Conflict = 0x0080,    // "X"
        };

        /// <summary>
        /// 2^8 gives one entry per possible BinaryRes mask. It sizes the cleanup, reverse and
        /// symbol tables and bounds the loops that fill them.
        /// </summary>
        private static int numBinaryRestrictionMasks = 256;
        /// <summary>
        /// Sixteen flags filling a whole ushort: two hard border bits, four levels of left/right
        /// preference bits, one hard and four preference conflict bits added by the cleanup table,
        /// and AMustBeAloneOnTrack. In UnaryScore level 0 weighs most, and the weights fall with
        /// each level.
        /// </summary>
        [Flags]
        internal enum UnaryRes : ushort
        {
            /// <summary>
            /// If both hard border bits are in one mask, the cleanup table adds Conflict. If two
            /// compared sets hold them between them, UnaryScore returns int.MaxValue.
            /// </summary>
            AleftBorder = 0x0001,    
            ArightBorder = 0x0002,   

            ALeftBorderPreferedLevel0 = 0x0004,   // better to put A to next track to the right
            ARightBorderPreferedLevel0 = 0x0008,   // better to put A to next track to the left
            ALeftBorderPreferedLevel1 = 0x0010,   // worse to put A to next track to the right
            ARightBorderPreferedLevel1 = 0x0020,   // worse to put A to next track to the left
            ALeftBorderPreferedLevel2 = 0x0040,   // worse to put A to next track to the right
            ARightBorderPreferedLevel2 = 0x0080,   // worse to put A to next track to the left
            ALeftBorderPreferedLevel3 = 0x0100,   // worse to put A to next track to the right
            ARightBorderPreferedLevel3 = 0x0200,   // worse to put A to next track to the left
            /// <summary>
            /// The unary cleanup adds this bit on top of the input bits instead of replacing them,
            /// unlike the binary table. UnaryScore clears both hard border bits of any set that
            /// carries it.
            /// </summary>
            Conflict = 0x0400,
            /// <summary>
            /// Each PreferenceConflictLevelN is set when the left and right preferences of level N
            /// are both present, or when a hard border bit meets the opposite-side preference of
            /// that level. UnaryScore then clears both level-N preference bits.
            /// </summary>
            PreferenceConflictLevel0 = 0x0800,
            PreferenceConflictLevel1 = 0x1000,
            PreferenceConflictLevel2 = 0x2000,
            PreferenceConflictLevel3 = 0x4000,

            /// <summary>
            /// No rule here examines this bit. It passes through the cleanup table unchanged, stays
            /// inside UnaryRestrictionsThatAreNotConflictsMask, and in UnaryScore only adds 50 when
            /// the two sets disagree on it.
            /// </summary>
            AMustBeAloneOnTrack = 0x8000,
        }
        /// <summary>
        /// Lists every BinaryRes bit in ascending bit order. InitReverseRestrictions and
        /// InitRestrictionSymbols walk this list to split a mask into single flags, so symbol
        /// strings list flags in this order.
        /// </summary>
        private static BinaryRes[] binaryRestrictionList = { BinaryRes.AleftB, BinaryRes.ArightB, BinaryRes.R1_AOuterOrOtherSideThanB,
                BinaryRes.R2_ASameSideAndInnerB, BinaryRes.R3_AInnerOrOtherSideThanB, BinaryRes.R4_ASameSideAndOuterB, BinaryRes.R5_AotherSideThanB, BinaryRes.Conflict};
        /// <summary>
        /// Bits 0 to 9 plus bit 15, which excludes the five conflict bits 0x0400 to 0x4000.
        /// UnaryScore applies it before looking for opposing pairs.
        /// </summary>
        private static int UnaryRestrictionsThatAreNotConflictsMask = 0x83FF; // border and preference bits plus AMustBeAloneOnTrack
        /// <summary>
        /// 2^16 gives one entry for every ushort value, so the unary cleanup table covers all flag
        /// combinations and any UnaryRes is a valid index.
        /// </summary>
        private static int numUnaryRestrictionMasks = 65536;

        /// <summary>
        /// Static field initializers run before this body, so the mask counts and
        /// binaryRestrictionList are already set. InitConflicts must run before
        /// InitReverseRestrictions, which reads binaryCleanupTable to normalize each reversed mask.
        /// InitRestrictionSymbols depends on neither.
        /// </summary>
        static YarnAreaRestrictions()
        {
            InitRestrictionSymbols();
            InitConflicts();
            InitReverseRestrictions();
        }

        /// <summary>
        /// ORs the two restrictions and normalizes the result through the precomputed table.
        /// Example: O (0x04) with I (0x10) gives 0x14, which the table maps to ‡ (0x40); &lt; with
        /// &gt; maps to Conflict. Merging with 0 returns the other input normalized. Both arguments
        /// must stay within the eight defined bits, or the index falls outside the 256-entry table.
        /// </summary>
        internal static BinaryRes MergeBinaryRestrictions(BinaryRes res1, BinaryRes res2)
        {
            var resM = res1 | res2;
            resM = binaryCleanupTable[(ushort)resM];
            return resM;
        }
        /// <summary>
        /// Uses the same OR-then-lookup scheme with the 65536-entry table. Example: AleftBorder
        /// (0x0001) with ARightBorderPreferedLevel0 (0x0008) gives 0x0009, which comes back as
        /// 0x0809 with PreferenceConflictLevel0 added.
        /// </summary>
        internal static UnaryRes MergeUnaryRestrictions(UnaryRes res1, UnaryRes res2)
        {
            UnaryRes resM = res1 | res2;
            resM = unaryCleanupTable[(ushort)resM];
            return resM;
        }
        /// <summary>
        /// Indexed by a raw OR of flags; each entry is the normalized mask or Conflict. Filled once
        /// by InitConflicts.
        /// </summary>
        private static BinaryRes[] binaryCleanupTable;
        /// <summary>
        /// Maps every raw unary mask to itself plus any conflict bits it implies.
        /// </summary>
        private static UnaryRes[] unaryCleanupTable;
        // Report conflicts
        private static void InitConflicts()
        {
            // Visits all 256 raw masks and applies the rule blocks in a fixed sequence: O, i, I,
            // o, then ‡. Later blocks see bits that earlier blocks removed or added, so reordering
            // the blocks changes results.
            binaryCleanupTable = new BinaryRes[numBinaryRestrictionMasks];
            for (ushort i = 0; i < numBinaryRestrictionMasks; i++)
            {
                bool conflict = false;
                // merged is the working copy that the rules rewrite, while i stays as the input
                // for the Conflict and left/right tests.
                uint merged = i;
                // Keeping an existing Conflict bit as a conflict makes Conflict absorbing under
                // MergeBinaryRestrictions.
                if ((i & (ushort)(BinaryRes.Conflict)) != 0)
                    conflict = true;

                // left-left-right
                if (((i & (ushort)(BinaryRes.AleftB)) != 0 && (i & (ushort)(BinaryRes.ArightB)) != 0))
                    conflict = true;
                // outer-inner-OtherSide
                if ((merged & (ushort)(BinaryRes.R1_AOuterOrOtherSideThanB)) != 0)
                {
                    // outer and SameSideAndInner: conflict
                    if ((merged & (ushort)(BinaryRes.R2_ASameSideAndInnerB)) != 0)
                        conflict = true;
                    // outer and inner: replace both with OtherSide
                    if ((merged & (ushort)(BinaryRes.R3_AInnerOrOtherSideThanB)) != 0)
                    {
                        merged &= ~(uint)(BinaryRes.R1_AOuterOrOtherSideThanB);
                        merged &= ~(uint)(BinaryRes.R3_AInnerOrOtherSideThanB);
                        merged |= (ushort)(BinaryRes.R5_AotherSideThanB);
                    }
                    // outer-SameSideAndOuter: keep the stronger one
                    if ((merged & (ushort)(BinaryRes.R4_ASameSideAndOuterB)) != 0)
                    {
                        // O with o keeps o and drops O, so 0x24 becomes 0x20.
                        merged &= ~(uint)(BinaryRes.R1_AOuterOrOtherSideThanB);
                    }
                    // ‡ absorbs O, so 0x44 becomes 0x40.
                    if ((merged & (ushort)(BinaryRes.R5_AotherSideThanB)) != 0)
                    {
                        merged &= ~(uint)(BinaryRes.R1_AOuterOrOtherSideThanB);
                    }
                }
                // inner-outer-OtherSide
                if ((merged & (ushort)(BinaryRes.R2_ASameSideAndInnerB)) != 0)
                {
                    // inner-outer-OtherSide: gives inner/outer conflict
                    if ((merged & (ushort)(BinaryRes.R1_AOuterOrOtherSideThanB)) != 0)
                        conflict = true;
                    if ((merged & (ushort)(BinaryRes.R3_AInnerOrOtherSideThanB)) != 0)
                        merged &= ~(uint)(BinaryRes.R3_AInnerOrOtherSideThanB);
                    // Consequences for OtherSide
                    if ((merged & (ushort)(BinaryRes.R4_ASameSideAndOuterB)) != 0)
                        conflict = true;
                    if ((merged & (ushort)(BinaryRes.R5_AotherSideThanB)) != 0)
                        conflict = true;
                }
                // inner-OtherSide-outer
                if ((merged & (ushort)(BinaryRes.R3_AInnerOrOtherSideThanB)) != 0)
                {
                    // inner-OtherSide-Outside: replace inner->OtherSide
                    if ((merged & (ushort)(BinaryRes.R1_AOuterOrOtherSideThanB)) != 0)
                    {
                        // Same rewrite as in the O block; 0x14 ends as 0x40 whichever block
                        // handles it.
                        merged &= ~(uint)(BinaryRes.R3_AInnerOrOtherSideThanB);
                        merged &= ~(uint)(BinaryRes.R1_AOuterOrOtherSideThanB);
                        merged |= (ushort)(BinaryRes.R5_AotherSideThanB);
                    }
                    if ((merged & (ushort)(BinaryRes.R2_ASameSideAndInnerB)) != 0)
                        merged &= ~(uint)(BinaryRes.R3_AInnerOrOtherSideThanB);
                    if ((merged & (ushort)(BinaryRes.R4_ASameSideAndOuterB)) != 0)
                        conflict = true;
                    // ‡ absorbs I, so 0x50 becomes 0x40.
                    if ((merged & (ushort)(BinaryRes.R5_AotherSideThanB)) != 0)
                        merged &= ~(uint)(BinaryRes.R3_AInnerOrOtherSideThanB);
                }
                // outer-SameSideAndInner-inner->outer
                if ((merged & (ushort)(BinaryRes.R4_ASameSideAndOuterB)) != 0)
                {
                    // o absorbs O: 0x24 becomes 0x20.
                    if ((merged & (ushort)(BinaryRes.R1_AOuterOrOtherSideThanB)) != 0)
                        merged &= ~(uint)(BinaryRes.R1_AOuterOrOtherSideThanB);
                    // outer-SameSideAndInner-inner->outer
                    if ((merged & (ushort)(BinaryRes.R2_ASameSideAndInnerB)) != 0)
                        conflict = true;
                    if ((merged & (ushort)(BinaryRes.R3_AInnerOrOtherSideThanB)) != 0)
                        conflict = true;
                    if ((merged & (ushort)(BinaryRes.R5_AotherSideThanB)) != 0)
                        conflict = true;
                }
                // OtherSide versus same side restrictions
                if ((merged & (ushort)(BinaryRes.R5_AotherSideThanB)) != 0)
                {
                    if ((merged & (ushort)(BinaryRes.R1_AOuterOrOtherSideThanB)) != 0)
                        merged &= ~(uint)(BinaryRes.R1_AOuterOrOtherSideThanB);
                    if ((merged & (ushort)(BinaryRes.R2_ASameSideAndInnerB)) != 0)
                        conflict = true;
                    if ((merged & (ushort)(BinaryRes.R3_AInnerOrOtherSideThanB)) != 0)
                        merged &= ~(uint)(BinaryRes.R3_AInnerOrOtherSideThanB);
                    if ((merged & (ushort)(BinaryRes.R4_ASameSideAndOuterB)) != 0)
                        conflict = true;
                }
                // A conflict discards every other bit, so callers only need to test for Conflict.
                // The < and > bits are never rewritten, only checked against each other.
                if (conflict)
                    binaryCleanupTable[i] = BinaryRes.Conflict;
                else
                    binaryCleanupTable[i] = (BinaryRes)merged;
            }
            // unary restriction simply have fewer conflicts
            unaryCleanupTable = new UnaryRes[numUnaryRestrictionMasks];
            // Each entry keeps every input bit and only gains conflict markers, so merging unary
            // restrictions never removes a bit.
            for (int i = 0; i < unaryCleanupTable.Length; i++)
            {
                // The array starts zeroed, so this stores i itself as the base value.
                unaryCleanupTable[i] |= (UnaryRes)(ushort)i;
                // The three branches are exclusive. With AleftBorder set, the right-side
                // preferences of every level are tested. Otherwise, with ArightBorder set, the
                // left-side preferences are tested. Otherwise only the level-0 left/right pair is
                // tested. Levels 1 to 3 are tested for a left/right pair below in every case.
                if ((i & (int)(UnaryRes.AleftBorder)) != 0)
                {
                    // Both hard borders set: 0x0003 becomes 0x0403.
                    if ((i & (int)(UnaryRes.ArightBorder)) != 0)
                        unaryCleanupTable[i] = unaryCleanupTable[i] | UnaryRes.Conflict;
                    // AleftBorder with ARightBorderPreferedLevel0 (0x0009) becomes 0x0809. Levels
                    // 1 to 3 follow the same pattern.
                    if ((i & (int)(UnaryRes.ARightBorderPreferedLevel0)) != 0)
                        unaryCleanupTable[i] = unaryCleanupTable[i] | UnaryRes.PreferenceConflictLevel0;
                    if ((i & (int)(UnaryRes.ARightBorderPreferedLevel1)) != 0)
                        unaryCleanupTable[i] = unaryCleanupTable[i] | UnaryRes.PreferenceConflictLevel1;
                    if ((i & (int)(UnaryRes.ARightBorderPreferedLevel2)) != 0)
                        unaryCleanupTable[i] = unaryCleanupTable[i] | UnaryRes.PreferenceConflictLevel2;
                    if ((i & (int)(UnaryRes.ARightBorderPreferedLevel3)) != 0)
                        unaryCleanupTable[i] = unaryCleanupTable[i] | UnaryRes.PreferenceConflictLevel3;
                }
                else if ((i & (int)(UnaryRes.ArightBorder)) != 0)
                {
                    // Mirror case: ArightBorder with ALeftBorderPreferedLevel1 (0x0012) becomes
                    // 0x1012.
                    if ((i & (int)(UnaryRes.ALeftBorderPreferedLevel0)) != 0)
                        unaryCleanupTable[i] = unaryCleanupTable[i] | UnaryRes.PreferenceConflictLevel0;
                    if ((i & (int)(UnaryRes.ALeftBorderPreferedLevel1)) != 0)
                        unaryCleanupTable[i] = unaryCleanupTable[i] | UnaryRes.PreferenceConflictLevel1;
                    if ((i & (int)(UnaryRes.ALeftBorderPreferedLevel2)) != 0)
                        unaryCleanupTable[i] = unaryCleanupTable[i] | UnaryRes.PreferenceConflictLevel2;
                    if ((i & (int)(UnaryRes.ALeftBorderPreferedLevel3)) != 0)
                        unaryCleanupTable[i] = unaryCleanupTable[i] | UnaryRes.PreferenceConflictLevel3;
                }
                else if ((i & (int)(UnaryRes.ALeftBorderPreferedLevel0)) != 0)
                {
                    // Both level-0 preferences with no hard border: 0x000C becomes 0x080C. When a
                    // border bit is set, the branches above already mark this pair through the
                    // opposite-side preference.
                    if ((i & (int)(UnaryRes.ARightBorderPreferedLevel0)) != 0)
                        unaryCleanupTable[i] = unaryCleanupTable[i] | UnaryRes.PreferenceConflictLevel0;
                }
                // Levels 1 to 3 sit outside the else-if chain, so a left/right pair is marked even
                // when a hard border is set. Example: 0x0030 becomes 0x1030.
                if ((i & (int)(UnaryRes.ALeftBorderPreferedLevel1)) != 0)
                {
                    if ((i & (int)(UnaryRes.ARightBorderPreferedLevel1)) != 0)
                        unaryCleanupTable[i] = unaryCleanupTable[i] | UnaryRes.PreferenceConflictLevel1;
                }
                if ((i & (int)(UnaryRes.ALeftBorderPreferedLevel2)) != 0)
                {
                    if ((i & (int)(UnaryRes.ARightBorderPreferedLevel2)) != 0)
                        unaryCleanupTable[i] = unaryCleanupTable[i] | UnaryRes.PreferenceConflictLevel2;
                }
                // Level-3 pair: 0x0300 becomes 0x4300.
                if ((i & (int)(UnaryRes.ALeftBorderPreferedLevel3)) != 0)
                {
                    if ((i & (int)(UnaryRes.ARightBorderPreferedLevel3)) != 0)
                        unaryCleanupTable[i] = unaryCleanupTable[i] | UnaryRes.PreferenceConflictLevel3;
                }
            }
        }

        // Invert the restrictions if AleftB -> BrightA etc
        private static BinaryRes[] reverseRestriction;
        /// <summary>
        /// Restates a relation from B's point of view by table lookup; the mask must stay within
        /// the eight BinaryRes bits. Example: &lt; with O (0x05) becomes &gt; with I (0x12).
        /// </summary>
        internal static BinaryRes ReverseRestrictions(BinaryRes res)
        {
            return reverseRestriction[(ushort)res];
        }
        /// <summary>
        /// Builds the table from a per-bit mirror map. Each set bit of a mask is replaced by its
        /// partner, the partners are OR-ed together, and the result is normalized through
        /// binaryCleanupTable.
        /// </summary>
        private static void InitReverseRestrictions()
        {
            reverseRestriction = new BinaryRes[numBinaryRestrictionMasks];
            BinaryRes[] reverseConstrutor;
            reverseConstrutor = new BinaryRes[numBinaryRestrictionMasks];
            // Only the eight single-bit slots are filled; the loop below reads the map only at
            // single-flag indexes.
            reverseConstrutor[(ushort)BinaryRes.AleftB] = BinaryRes.ArightB;
            reverseConstrutor[(ushort)BinaryRes.ArightB] = BinaryRes.AleftB;
            reverseConstrutor[(ushort)BinaryRes.R1_AOuterOrOtherSideThanB] = BinaryRes.R3_AInnerOrOtherSideThanB;
            reverseConstrutor[(ushort)BinaryRes.R2_ASameSideAndInnerB] = BinaryRes.R4_ASameSideAndOuterB;
            reverseConstrutor[(ushort)BinaryRes.R3_AInnerOrOtherSideThanB] = BinaryRes.R1_AOuterOrOtherSideThanB;
            reverseConstrutor[(ushort)BinaryRes.R4_ASameSideAndOuterB] = BinaryRes.R2_ASameSideAndInnerB;
            // ‡ and Conflict are their own mirrors, so reversing Conflict gives Conflict.
            reverseConstrutor[(ushort)BinaryRes.R5_AotherSideThanB] = BinaryRes.R5_AotherSideThanB;
            reverseConstrutor[(ushort)BinaryRes.Conflict] = BinaryRes.Conflict;
            for (int i=0; i< numBinaryRestrictionMasks; i++)
            {
                // Starts empty, so a mask of 0 reverses to 0.
                BinaryRes resM = 0;
                foreach(var res in binaryRestrictionList)
                {
                    if ((i & (ushort)res) != 0)
                        resM |= reverseConstrutor[(ushort)res];
                }
                resM = binaryCleanupTable[(ushort)resM];
                reverseRestriction[i] = resM;
            }
        }

        /// <summary>
        /// Holds a display string for every raw mask, built without cleanup. A contradictory mask
        /// such as 0x03 therefore shows as "&lt;,&gt;" rather than "X".
        /// </summary>
        private static string[] restrictionSymbol;
        private static void InitRestrictionSymbols()
        {
            restrictionSymbol = new string[numBinaryRestrictionMasks];
            // Only the single-bit slots get a symbol; the loop below reads only those slots.
            string[] symbol = new string[numBinaryRestrictionMasks];
            symbol[(ushort)BinaryRes.AleftB] = "<";
            symbol[(ushort)BinaryRes.ArightB] = ">";
            symbol[(ushort)BinaryRes.R1_AOuterOrOtherSideThanB] = "O";
            symbol[(ushort)BinaryRes.R2_ASameSideAndInnerB] = "i";
            symbol[(ushort)BinaryRes.R3_AInnerOrOtherSideThanB] = "I";
            symbol[(ushort)BinaryRes.R4_ASameSideAndOuterB] = "o";
            symbol[(ushort)BinaryRes.R5_AotherSideThanB] = "‡";
            symbol[(ushort)BinaryRes.Conflict] = "X";
            // Joins the symbols of the set bits with commas in binaryRestrictionList order. 0x14
            // gives "O,I", and 0 gives an empty string.
            for (int i= 0; i < numBinaryRestrictionMasks; i++)
            {
                string resM = string.Empty;
                foreach (var res in binaryRestrictionList)
                {
                    if ((i & (ushort)res) != 0)
                    {
                        // Puts a comma before every symbol except the first.
                        if (!string.IsNullOrEmpty(resM)) resM += ",";
                        resM += symbol[(ushort)res];
                    }
                }
                restrictionSymbol[i] = resM;
            }
        }
        /// <summary>
        /// Returns the precomputed text for a mask, which must stay within the eight defined bits.
        /// Being static with a BinaryRes parameter, it does not override object.ToString.
        /// </summary>
        internal static string ToString(BinaryRes res)
        {
            return restrictionSymbol[(ushort)res];
        }

        // Score solution
        // compare unary prelimitation
        // keep in mind: the result is a penalty, so lower is better
        internal static int UnaryScore(UnaryRes y, UnaryRes m)
        {
            // Use information that is stronger than unknown
            // Conflict stays conflict
            // all restrictions to conflicts are to be ignored
            if ((y & (UnaryRes.Conflict)) != 0)
            {
                // Together, the two masks clear both hard border bits of y when it carries
                // Conflict: the first lacks AleftBorder and the second lacks ArightBorder.
                // Example: 0x0403 becomes 0x0400. This relies on y having passed through the
                // cleanup table; a raw mask with both borders but no Conflict bit keeps them and
                // later scores int.MaxValue.
                y &= (UnaryRes.ArightBorder
                        | UnaryRes.ALeftBorderPreferedLevel0 | UnaryRes.ARightBorderPreferedLevel0
                        | UnaryRes.ALeftBorderPreferedLevel1 | UnaryRes.ARightBorderPreferedLevel1
                        | UnaryRes.ALeftBorderPreferedLevel2 | UnaryRes.ARightBorderPreferedLevel2
                        | UnaryRes.ALeftBorderPreferedLevel3 | UnaryRes.ARightBorderPreferedLevel3
                        | UnaryRes.Conflict | UnaryRes.PreferenceConflictLevel0
                        | UnaryRes.PreferenceConflictLevel1 | UnaryRes.PreferenceConflictLevel2
                        | UnaryRes.PreferenceConflictLevel3 | UnaryRes.AMustBeAloneOnTrack);
                y &= (UnaryRes.AleftBorder
                        | UnaryRes.ALeftBorderPreferedLevel0 | UnaryRes.ARightBorderPreferedLevel0
                        | UnaryRes.ALeftBorderPreferedLevel1 | UnaryRes.ARightBorderPreferedLevel1
                        | UnaryRes.ALeftBorderPreferedLevel2 | UnaryRes.ARightBorderPreferedLevel2
                        | UnaryRes.ALeftBorderPreferedLevel3 | UnaryRes.ARightBorderPreferedLevel3
                        | UnaryRes.Conflict | UnaryRes.PreferenceConflictLevel0
                        | UnaryRes.PreferenceConflictLevel1 | UnaryRes.PreferenceConflictLevel2
                        | UnaryRes.PreferenceConflictLevel3 | UnaryRes.AMustBeAloneOnTrack);
            }
            // Same pattern for each preference level: the conflict marker clears both preference
            // bits of its level and keeps itself. Example: 0x080C becomes 0x0800.
            if ((y & (UnaryRes.PreferenceConflictLevel0)) != 0)
            {
                y &= (UnaryRes.AleftBorder | UnaryRes.ArightBorder
                        | UnaryRes.ARightBorderPreferedLevel0
                        | UnaryRes.ALeftBorderPreferedLevel1 | UnaryRes.ARightBorderPreferedLevel1
                        | UnaryRes.ALeftBorderPreferedLevel2 | UnaryRes.ARightBorderPreferedLevel2
                        | UnaryRes.ALeftBorderPreferedLevel3 | UnaryRes.ARightBorderPreferedLevel3
                        | UnaryRes.Conflict | UnaryRes.PreferenceConflictLevel0
                        | UnaryRes.PreferenceConflictLevel1 | UnaryRes.PreferenceConflictLevel2
                        | UnaryRes.PreferenceConflictLevel3 | UnaryRes.AMustBeAloneOnTrack);
                y &= (UnaryRes.AleftBorder | UnaryRes.ArightBorder
                        | UnaryRes.ALeftBorderPreferedLevel0
                        | UnaryRes.ALeftBorderPreferedLevel1 | UnaryRes.ARightBorderPreferedLevel1
                        | UnaryRes.ALeftBorderPreferedLevel2 | UnaryRes.ARightBorderPreferedLevel2
                        | UnaryRes.ALeftBorderPreferedLevel3 | UnaryRes.ARightBorderPreferedLevel3
                        | UnaryRes.Conflict | UnaryRes.PreferenceConflictLevel0
                        | UnaryRes.PreferenceConflictLevel1 | UnaryRes.PreferenceConflictLevel2
                        | UnaryRes.PreferenceConflictLevel3 | UnaryRes.AMustBeAloneOnTrack);
            }
            // Level 1: 0x1030 becomes 0x1000.
            if ((y & (UnaryRes.PreferenceConflictLevel1)) != 0)
            {
                y &= (UnaryRes.AleftBorder | UnaryRes.ArightBorder
                        | UnaryRes.ALeftBorderPreferedLevel0 | UnaryRes.ARightBorderPreferedLevel0
                        | UnaryRes.ARightBorderPreferedLevel1
                        | UnaryRes.ALeftBorderPreferedLevel2 | UnaryRes.ARightBorderPreferedLevel2
                        | UnaryRes.ALeftBorderPreferedLevel3 | UnaryRes.ARightBorderPreferedLevel3
                        | UnaryRes.Conflict | UnaryRes.PreferenceConflictLevel0
                        | UnaryRes.PreferenceConflictLevel1 | UnaryRes.PreferenceConflictLevel2
                        | UnaryRes.PreferenceConflictLevel3 | UnaryRes.AMustBeAloneOnTrack);
                y &= (UnaryRes.AleftBorder | UnaryRes.ArightBorder
                        | UnaryRes.ALeftBorderPreferedLevel0 | UnaryRes.ARightBorderPreferedLevel0
                        | UnaryRes.ALeftBorderPreferedLevel1
                        | UnaryRes.ALeftBorderPreferedLevel2 | UnaryRes.ARightBorderPreferedLevel2
                        | UnaryRes.ALeftBorderPreferedLevel3 | UnaryRes.ARightBorderPreferedLevel3
                        | UnaryRes.Conflict | UnaryRes.PreferenceConflictLevel0
                        | UnaryRes.PreferenceConflictLevel1 | UnaryRes.PreferenceConflictLevel2
                        | UnaryRes.PreferenceConflictLevel3 | UnaryRes.AMustBeAloneOnTrack);
            }
            // Level 2: 0x20C0 becomes 0x2000.
            if ((y & (UnaryRes.PreferenceConflictLevel2)) != 0)
            {
                y &= (UnaryRes.AleftBorder | UnaryRes.ArightBorder
                        | UnaryRes.ALeftBorderPreferedLevel0 | UnaryRes.ARightBorderPreferedLevel0
                        | UnaryRes.ALeftBorderPreferedLevel1 | UnaryRes.ARightBorderPreferedLevel1
                        | UnaryRes.ARightBorderPreferedLevel2
                        | UnaryRes.ALeftBorderPreferedLevel3 | UnaryRes.ARightBorderPreferedLevel3
                        | UnaryRes.Conflict | UnaryRes.PreferenceConflictLevel0
                        | UnaryRes.PreferenceConflictLevel1 | UnaryRes.PreferenceConflictLevel2
                        | UnaryRes.PreferenceConflictLevel3 | UnaryRes.AMustBeAloneOnTrack);
                y &= (UnaryRes.AleftBorder | UnaryRes.ArightBorder
                        | UnaryRes.ALeftBorderPreferedLevel0 | UnaryRes.ARightBorderPreferedLevel0
                        | UnaryRes.ALeftBorderPreferedLevel1 | UnaryRes.ARightBorderPreferedLevel1
                        | UnaryRes.ALeftBorderPreferedLevel2
                        | UnaryRes.ALeftBorderPreferedLevel3 | UnaryRes.ARightBorderPreferedLevel3
                        | UnaryRes.Conflict | UnaryRes.PreferenceConflictLevel0
                        | UnaryRes.PreferenceConflictLevel1 | UnaryRes.PreferenceConflictLevel2
                        | UnaryRes.PreferenceConflictLevel3 | UnaryRes.AMustBeAloneOnTrack);
            }
            // Level 3: 0x4300 becomes 0x4000.
            if ((y & (UnaryRes.PreferenceConflictLevel3)) != 0)
            {
                y &= (UnaryRes.AleftBorder | UnaryRes.ArightBorder
                        | UnaryRes.ALeftBorderPreferedLevel0 | UnaryRes.ARightBorderPreferedLevel0
                        | UnaryRes.ALeftBorderPreferedLevel1 | UnaryRes.ARightBorderPreferedLevel1
                        | UnaryRes.ALeftBorderPreferedLevel2 | UnaryRes.ARightBorderPreferedLevel2
                        | UnaryRes.ARightBorderPreferedLevel3
                        | UnaryRes.Conflict | UnaryRes.PreferenceConflictLevel0
                        | UnaryRes.PreferenceConflictLevel1 | UnaryRes.PreferenceConflictLevel2
                        | UnaryRes.PreferenceConflictLevel3 | UnaryRes.AMustBeAloneOnTrack);
                y &= (UnaryRes.AleftBorder | UnaryRes.ArightBorder
                        | UnaryRes.ALeftBorderPreferedLevel0 | UnaryRes.ARightBorderPreferedLevel0
                        | UnaryRes.ALeftBorderPreferedLevel1 | UnaryRes.ARightBorderPreferedLevel1
                        | UnaryRes.ALeftBorderPreferedLevel2 | UnaryRes.ARightBorderPreferedLevel2
                        | UnaryRes.ALeftBorderPreferedLevel3
                        | UnaryRes.Conflict | UnaryRes.PreferenceConflictLevel0
                        | UnaryRes.PreferenceConflictLevel1 | UnaryRes.PreferenceConflictLevel2
                        | UnaryRes.PreferenceConflictLevel3 | UnaryRes.AMustBeAloneOnTrack);
            }

            // now do the comparing:
            if ((m & (UnaryRes.Conflict)) != 0)
            {
                // Applies the same clearing to m, so both sides are compared with their
                // contradicted bits removed.
                m &= (UnaryRes.ArightBorder
                        | UnaryRes.ALeftBorderPreferedLevel0 | UnaryRes.ARightBorderPreferedLevel0
                        | UnaryRes.ALeftBorderPreferedLevel1 | UnaryRes.ARightBorderPreferedLevel1
                        | UnaryRes.ALeftBorderPreferedLevel2 | UnaryRes.ARightBorderPreferedLevel2
                        | UnaryRes.ALeftBorderPreferedLevel3 | UnaryRes.ARightBorderPreferedLevel3
                        | UnaryRes.Conflict | UnaryRes.PreferenceConflictLevel0
                        | UnaryRes.PreferenceConflictLevel1 | UnaryRes.PreferenceConflictLevel2
                        | UnaryRes.PreferenceConflictLevel3 | UnaryRes.AMustBeAloneOnTrack);
                m &= (UnaryRes.AleftBorder
                        | UnaryRes.ALeftBorderPreferedLevel0 | UnaryRes.ARightBorderPreferedLevel0
                        | UnaryRes.ALeftBorderPreferedLevel1 | UnaryRes.ARightBorderPreferedLevel1
                        | UnaryRes.ALeftBorderPreferedLevel2 | UnaryRes.ARightBorderPreferedLevel2
                        | UnaryRes.ALeftBorderPreferedLevel3 | UnaryRes.ARightBorderPreferedLevel3
                        | UnaryRes.Conflict | UnaryRes.PreferenceConflictLevel0
                        | UnaryRes.PreferenceConflictLevel1 | UnaryRes.PreferenceConflictLevel2
                        | UnaryRes.PreferenceConflictLevel3 | UnaryRes.AMustBeAloneOnTrack);
            }
            if ((m & (UnaryRes.PreferenceConflictLevel0)) != 0)
            {
                m &= (UnaryRes.AleftBorder | UnaryRes.ArightBorder
                        | UnaryRes.ARightBorderPreferedLevel0
                        | UnaryRes.ALeftBorderPreferedLevel1 | UnaryRes.ARightBorderPreferedLevel1
                        | UnaryRes.ALeftBorderPreferedLevel2 | UnaryRes.ARightBorderPreferedLevel2
                        | UnaryRes.ALeftBorderPreferedLevel3 | UnaryRes.ARightBorderPreferedLevel3
                        | UnaryRes.Conflict | UnaryRes.PreferenceConflictLevel0
                        | UnaryRes.PreferenceConflictLevel1 | UnaryRes.PreferenceConflictLevel2
                        | UnaryRes.PreferenceConflictLevel3 | UnaryRes.AMustBeAloneOnTrack);
                m &= (UnaryRes.AleftBorder | UnaryRes.ArightBorder
                        | UnaryRes.ALeftBorderPreferedLevel0
                        | UnaryRes.ALeftBorderPreferedLevel1 | UnaryRes.ARightBorderPreferedLevel1
                        | UnaryRes.ALeftBorderPreferedLevel2 | UnaryRes.ARightBorderPreferedLevel2
                        | UnaryRes.ALeftBorderPreferedLevel3 | UnaryRes.ARightBorderPreferedLevel3
                        | UnaryRes.Conflict | UnaryRes.PreferenceConflictLevel0
                        | UnaryRes.PreferenceConflictLevel1 | UnaryRes.PreferenceConflictLevel2
                        | UnaryRes.PreferenceConflictLevel3 | UnaryRes.AMustBeAloneOnTrack);
            }
            if ((m & (UnaryRes.PreferenceConflictLevel1)) != 0)
            {
                m &= (UnaryRes.AleftBorder | UnaryRes.ArightBorder
                        | UnaryRes.ALeftBorderPreferedLevel0 | UnaryRes.ARightBorderPreferedLevel0
                        | UnaryRes.ARightBorderPreferedLevel1
                        | UnaryRes.ALeftBorderPreferedLevel2 | UnaryRes.ARightBorderPreferedLevel2
                        | UnaryRes.ALeftBorderPreferedLevel3 | UnaryRes.ARightBorderPreferedLevel3
                        | UnaryRes.Conflict | UnaryRes.PreferenceConflictLevel0
                        | UnaryRes.PreferenceConflictLevel1 | UnaryRes.PreferenceConflictLevel2
                        | UnaryRes.PreferenceConflictLevel3 | UnaryRes.AMustBeAloneOnTrack);
                m &= (UnaryRes.AleftBorder | UnaryRes.ArightBorder
                        | UnaryRes.ALeftBorderPreferedLevel0 | UnaryRes.ARightBorderPreferedLevel0
                        | UnaryRes.ALeftBorderPreferedLevel1
                        | UnaryRes.ALeftBorderPreferedLevel2 | UnaryRes.ARightBorderPreferedLevel2
                        | UnaryRes.ALeftBorderPreferedLevel3 | UnaryRes.ARightBorderPreferedLevel3
                        | UnaryRes.Conflict | UnaryRes.PreferenceConflictLevel0
                        | UnaryRes.PreferenceConflictLevel1 | UnaryRes.PreferenceConflictLevel2
                        | UnaryRes.PreferenceConflictLevel3 | UnaryRes.AMustBeAloneOnTrack);
            }
            if ((m & (UnaryRes.PreferenceConflictLevel2)) != 0)
            {
                m &= (UnaryRes.AleftBorder | UnaryRes.ArightBorder
                        | UnaryRes.ALeftBorderPreferedLevel0 | UnaryRes.ARightBorderPreferedLevel0
                        | UnaryRes.ALeftBorderPreferedLevel1 | UnaryRes.ARightBorderPreferedLevel1
                        | UnaryRes.ARightBorderPreferedLevel2
                        | UnaryRes.ALeftBorderPreferedLevel3 | UnaryRes.ARightBorderPreferedLevel3
                        | UnaryRes.Conflict | UnaryRes.PreferenceConflictLevel0
                        | UnaryRes.PreferenceConflictLevel1 | UnaryRes.PreferenceConflictLevel2
                        | UnaryRes.PreferenceConflictLevel3 | UnaryRes.AMustBeAloneOnTrack);
                m &= (UnaryRes.AleftBorder | UnaryRes.ArightBorder
                        | UnaryRes.ALeftBorderPreferedLevel0 | UnaryRes.ARightBorderPreferedLevel0
                        | UnaryRes.ALeftBorderPreferedLevel1 | UnaryRes.ARightBorderPreferedLevel1
                        | UnaryRes.ALeftBorderPreferedLevel2
                        | UnaryRes.ALeftBorderPreferedLevel3 | UnaryRes.ARightBorderPreferedLevel3
                        | UnaryRes.Conflict | UnaryRes.PreferenceConflictLevel0
                        | UnaryRes.PreferenceConflictLevel1 | UnaryRes.PreferenceConflictLevel2
                        | UnaryRes.PreferenceConflictLevel3 | UnaryRes.AMustBeAloneOnTrack);
            }
            if ((m & (UnaryRes.PreferenceConflictLevel3)) != 0)
            {
                m &= (UnaryRes.AleftBorder | UnaryRes.ArightBorder
                        | UnaryRes.ALeftBorderPreferedLevel0 | UnaryRes.ARightBorderPreferedLevel0
                        | UnaryRes.ALeftBorderPreferedLevel1 | UnaryRes.ARightBorderPreferedLevel1
                        | UnaryRes.ALeftBorderPreferedLevel2 | UnaryRes.ARightBorderPreferedLevel2
                        | UnaryRes.ARightBorderPreferedLevel3
                        | UnaryRes.Conflict | UnaryRes.PreferenceConflictLevel0
                        | UnaryRes.PreferenceConflictLevel1 | UnaryRes.PreferenceConflictLevel2
                        | UnaryRes.PreferenceConflictLevel3 | UnaryRes.AMustBeAloneOnTrack);
                m &= (UnaryRes.AleftBorder | UnaryRes.ArightBorder
                        | UnaryRes.ALeftBorderPreferedLevel0 | UnaryRes.ARightBorderPreferedLevel0
                        | UnaryRes.ALeftBorderPreferedLevel1 | UnaryRes.ARightBorderPreferedLevel1
                        | UnaryRes.ALeftBorderPreferedLevel2 | UnaryRes.ARightBorderPreferedLevel2
                        | UnaryRes.ALeftBorderPreferedLevel3
                        | UnaryRes.Conflict | UnaryRes.PreferenceConflictLevel0
                        | UnaryRes.PreferenceConflictLevel1 | UnaryRes.PreferenceConflictLevel2
                        | UnaryRes.PreferenceConflictLevel3 | UnaryRes.AMustBeAloneOnTrack);
            }
            // Drops the conflict markers before pairing, so only surviving border, preference and
            // AMustBeAloneOnTrack bits count in the opposing-pair tests.
            int mMasked = (ushort)m & (ushort)UnaryRestrictionsThatAreNotConflictsMask;
            UnaryRes yMasked = (UnaryRes)((ushort)y & (ushort)UnaryRestrictionsThatAreNotConflictsMask);
            // diff is the union of both sets, not their difference. A pair split across y and m
            // counts the same as a pair inside one set.
            UnaryRes diff = (UnaryRes)((ushort)mMasked | (ushort)yMasked);

            int err = 0;
            // Opposite hard borders across the two sets give the worst score, returned at once so
            // nothing is added to int.MaxValue. Example: y = 0x0001 and m = 0x0002 give a union of
            // 0x0003 and int.MaxValue.
            if ((diff & (UnaryRes.AleftBorder | UnaryRes.ArightBorder)) == (UnaryRes.AleftBorder | UnaryRes.ArightBorder))
            {
                // set err to max if the definitive border restrictions - left and right - are both set
                err = int.MaxValue;
                return err;
            }
            // next the border restrictions
            if ((diff & (UnaryRes.ALeftBorderPreferedLevel0 | UnaryRes.ARightBorderPreferedLevel0)) == (UnaryRes.ALeftBorderPreferedLevel0 | UnaryRes.ARightBorderPreferedLevel0))
            {
                // add 5000 to err if "better not to set both pref-0 restrictions"
                err += 5000;
            }
            // A level-1 pair adds 1000, level 2 adds 100 and level 3 adds 10. Among the pair
            // penalties alone, one pair at a lower level outweighs all higher-level pairs together
            // (5000 > 1000 + 100 + 10).
            if ((diff & (UnaryRes.ALeftBorderPreferedLevel1 | UnaryRes.ARightBorderPreferedLevel1)) == (UnaryRes.ALeftBorderPreferedLevel1 | UnaryRes.ARightBorderPreferedLevel1))
            {
                err += 1000;
            }
            if ((diff & (UnaryRes.ALeftBorderPreferedLevel2 | UnaryRes.ARightBorderPreferedLevel2)) == (UnaryRes.ALeftBorderPreferedLevel2 | UnaryRes.ARightBorderPreferedLevel2))
            {
                err += 100;
            }
            if ((diff & (UnaryRes.ALeftBorderPreferedLevel3 | UnaryRes.ARightBorderPreferedLevel3)) == (UnaryRes.ALeftBorderPreferedLevel3 | UnaryRes.ARightBorderPreferedLevel3))
            {
                err += 10;
            }
            // add up all restrictions that differ
            int outer = ((ushort)y ^ (ushort)m);
            int numBits = 0;
            // Each pass clears the lowest set bit, so the loop runs once per differing bit.
            for (; outer != 0; outer &= outer - 1)
                numBits++;
            // Example: y = 0x0010 and m = 0x0020 form a level-1 pair for +1000, and their XOR
            // 0x0030 has two bits for +100, so the score is 1100. Two identical sets taken from
            // the cleanup table score 0.
            err += numBits * 50;
            return err;
        }

        // compare binary prelimitation
        // keep in mind: the result is a penalty, so lower is better
        internal static int BinaryScore(BinaryRes y, BinaryRes m)
        {
            // Scores 100 for each bit on which the two masks differ, with no special weight for
            // Conflict. Example: y = 0x05 (<,O) and m = 0x14 (O,I) differ in 0x11, two bits,
            // giving 200.
            int outer = ( (ushort)y ^ (ushort)m);

            int numBits = 0;
            for (; outer != 0; outer &= outer - 1)
                numBits++;

            // Equal masks give 0; the highest value, with all eight bits different, is 800.
            return numBits * 100;
        }
    }
}
