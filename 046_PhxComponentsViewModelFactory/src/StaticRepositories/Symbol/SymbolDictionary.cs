/*
 * Builds two lookup tables keyed by SymbolId: one maps a symbol to a text key string, and the
 * other maps a small set of symbols to a NeedleRangeMark value. The static constructor fills both
 * once, and the runtime runs it before the first access to either field, so a reader never sees a
 * table that is still being built. Most string values repeat the enum member name behind a
 * "SymbolId_" prefix. Three loops add numbered runs of keys past an explicit base, and all keys in
 * a run share one string. After construction, each key of the mark table also has an entry in the
 * string table. Both tables are filled with Add, so any key produced twice makes construction
 * throw, and the class then fails on every later access.
 */
using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.ViewModelFactory.StaticRepositories.Symbol
{
    /// <summary>
    /// Holds only static state and computes nothing on demand, so a lookup is one hash probe and
    /// any symbol not added below is simply absent. Reading either field through its indexer with
    /// an absent key throws KeyNotFoundException, while TryGetValue returns false. Callers that may
    /// hold symbols outside these lists therefore need TryGetValue or ContainsKey. Symbols are
    /// looked up by their underlying enum value, so a computed value that is not a named member
    /// still finds an entry when one of the loops below added it.
    /// </summary>
    public static class SymbolDictionary
    {
        /// <summary>
        /// Maps a symbol to its text key string. The readonly modifier fixes only the reference;
        /// the contents are an ordinary mutable Dictionary, so an Add or Remove made anywhere
        /// changes what every later reader sees. Many keys share one value, so the table cannot be
        /// turned into a string-to-symbol map without losing symbols. For example, every symbol
        /// from RepetitionWidthN+1 to RepetitionWidthN+99 maps to the same string as
        /// RepetitionWidthN itself.
        /// </summary>
        public static readonly Dictionary<SymbolId, string> Dictionary;

        /// <summary>
        /// Maps nine symbols to NeedleRangeMark values and holds no strings. NeedleAreaDelete maps
        /// to NeedleRangeMark.Empty rather than to a mark with a matching name, so a result of
        /// Empty from this table comes from that key. A symbol outside the nine has no entry at
        /// all, which is not the same as mapping to Empty: the indexer throws for it instead of
        /// returning a value.
        /// </summary>
        public static readonly Dictionary<SymbolId, NeedleRangeMark> NeedleRangeMarkDictionary;

        /// <summary>
        /// Runs once, before the first read of either field, and the runtime makes other threads
        /// wait until it finishes. The body is pure insertion: there is no lookup and no branching
        /// apart from the exit tests of the three loops. If any Add throws, the type stays
        /// uninitialised, and every later access to SymbolDictionary raises
        /// TypeInitializationException wrapping that first error. A single duplicate key therefore
        /// disables both tables, not just the entry that caused it.
        /// </summary>
        static SymbolDictionary()
        {
            // Created empty with the default capacity and grown as entries arrive. The loops alone
            // add 99 + 979 × 6 + 90 = 6,063 entries, on top of several hundred explicit ones, so
            // the table resizes several times during construction. It has to exist before the
            // first Dictionary.Add call further down.
            Dictionary = new();

            // The collection initializer calls Add for each pair, so the duplicate rule applies
            // here too: listing a symbol twice throws during type initialization. Each of these
            // nine symbols is also added to Dictionary further down. OccupancyGroup1 and
            // OccupancyGroup2 are in the Occupancy group, and the other seven are in the Needle
            // support group. So as long as neither table is changed later, any symbol found here
            // also has a text key. The two lists are maintained separately, so adding a mark here
            // does not create its string.
            NeedleRangeMarkDictionary = new()
            {
                { SymbolId.NeedleAreaStart, NeedleRangeMark.StartRange },
                { SymbolId.NeedleAreaRepeating1, NeedleRangeMark.RepeatRange1 },
                { SymbolId.NeedleAreaRepeating2, NeedleRangeMark.RepeatRange2 },
                { SymbolId.NeedleAreaEnd, NeedleRangeMark.EndRange },
                { SymbolId.NeedleAreaDelete, NeedleRangeMark.Empty },
                { SymbolId.ChangeNeedleActionStart, NeedleRangeMark.ChangeNeedleActionStart },
                { SymbolId.ChangeNeedleActionEnd, NeedleRangeMark.ChangeNeedleActionEnd },
                { SymbolId.OccupancyGroup1, NeedleRangeMark.OccupancyGroup1 },
                { SymbolId.OccupancyGroup2, NeedleRangeMark.OccupancyGroup2 },
            };

            // From here on, each call pairs one SymbolId with one string. Dictionary.Add, unlike
            // the indexer setter, throws ArgumentException when the key is already present, so
            // these lines also check that no two listed symbols share an underlying enum value.
            // The grouping comments below are for reading only; the table is flat and keeps no
            // trace of the groups. Insertion order has no effect on lookups.
            Dictionary.Add(SymbolId.ExecuteRowOverwriteRef, "SymbolId_ExecuteRowOverwriteRef");
            // The row-related entries in this first block each get a string built from the member
            // name as written. There is no numbering or suffix pattern here, so every entry stands
            // alone and a new member of this kind needs its own line.
            Dictionary.Add(SymbolId.ExecuteRowOverwrite, "SymbolId_ExecuteRowOverwrite");
            Dictionary.Add(SymbolId.ExecuteRowInsert, "SymbolId_ExecuteRowInsert");
            Dictionary.Add(SymbolId.InsertModeWithRowOffset, "SymbolId_InsertModeWithRowOffset");
            Dictionary.Add(SymbolId.SkipRow, "SymbolId_SkipRow");
            Dictionary.Add(SymbolId.CollectingRow, "SymbolId_CollectingRow");
            Dictionary.Add(SymbolId.SearchRow, "SymbolId_SearchRow");
            Dictionary.Add(SymbolId.SearchRowNeedleAllocation, "SymbolId_SearchRowNeedleAllocation");
            Dictionary.Add(SymbolId.RepeatRow, "SymbolId_RepeatRow");
            Dictionary.Add(SymbolId.AttributeRow, "SymbolId_AttributeRow");
            // This SymbolAux entry sits apart from the rest of the SymbolAux block in the Symbols
            // group. Its position does not affect lookup, but moving it into that block must not
            // leave a second copy behind, or construction throws.
            Dictionary.Add(SymbolId.SymbolAux_ASTERISK, "SymbolId_SymbolAux_ASTERISK");
            Dictionary.Add(SymbolId.RepFromLeftPatternColumn, "SymbolId_RepFromLeftPatternColumn");
            Dictionary.Add(SymbolId.RepFromRightPatternColumn, "SymbolId_RepFromRightPatternColumn");
            Dictionary.Add(SymbolId.RepFromLeftColorEdge, "SymbolId_RepFromLeftColorEdge");
            Dictionary.Add(SymbolId.RepFromRightColorEdge, "SymbolId_RepFromRightColorEdge");
            // The overwrite entries here are separate keys from ExcessWidth and ShapeExcessWidth
            // in the Shape columns group. Each keeps its own string, so looking up one never
            // returns the other's text.
            Dictionary.Add(SymbolId.ExcessWidthOverwrite, "SymbolId_ExcessWidthOverwrite");
            Dictionary.Add(SymbolId.ShapeExcessWidthOverwrite, "SymbolId_ShapeExcessWidthOverwrite");
            Dictionary.Add(SymbolId.RepeatColumn, "SymbolId_RepeatColumn");
            Dictionary.Add(SymbolId.SegmentBorder, "SymbolId_SegmentBorder");
            Dictionary.Add(SymbolId.OutsideFormSearchRow, "SymbolId_OutsideFormSearchRow");
            Dictionary.Add(SymbolId.JacquardRelief, "SymbolId_JacquardRelief");

            //Narrowing
            Dictionary.Add(SymbolId.NarrowingUnderneathN, "SymbolId_NarrowingUnderneathN");
            // The narrowing entries form runs: an N form, numbered forms 1 to 6, and the same
            // numbered forms with L0 and L1 suffixes, first for Underneath and then for Above.
            // That gives 2 × (1 + 6 + 6 + 6) = 38 entries. Every suffixed form keeps a distinct
            // string that repeats its own suffix, unlike the layered AddNo entries further down.
            Dictionary.Add(SymbolId.NarrowingUnderneath1, "SymbolId_NarrowingUnderneath1");
            Dictionary.Add(SymbolId.NarrowingUnderneath2, "SymbolId_NarrowingUnderneath2");
            Dictionary.Add(SymbolId.NarrowingUnderneath3, "SymbolId_NarrowingUnderneath3");
            Dictionary.Add(SymbolId.NarrowingUnderneath4, "SymbolId_NarrowingUnderneath4");
            Dictionary.Add(SymbolId.NarrowingUnderneath5, "SymbolId_NarrowingUnderneath5");
            Dictionary.Add(SymbolId.NarrowingUnderneath6, "SymbolId_NarrowingUnderneath6");
            // The L0 run begins here. No N form exists with an L0 or L1 suffix, so each suffixed
            // run holds exactly six entries, numbered 1 to 6.
            Dictionary.Add(SymbolId.NarrowingUnderneath1L0, "SymbolId_NarrowingUnderneath1L0");
            Dictionary.Add(SymbolId.NarrowingUnderneath2L0, "SymbolId_NarrowingUnderneath2L0");
            Dictionary.Add(SymbolId.NarrowingUnderneath3L0, "SymbolId_NarrowingUnderneath3L0");
            Dictionary.Add(SymbolId.NarrowingUnderneath4L0, "SymbolId_NarrowingUnderneath4L0");
            Dictionary.Add(SymbolId.NarrowingUnderneath5L0, "SymbolId_NarrowingUnderneath5L0");
            Dictionary.Add(SymbolId.NarrowingUnderneath6L0, "SymbolId_NarrowingUnderneath6L0");
            Dictionary.Add(SymbolId.NarrowingUnderneath1L1, "SymbolId_NarrowingUnderneath1L1");
            Dictionary.Add(SymbolId.NarrowingUnderneath2L1, "SymbolId_NarrowingUnderneath2L1");
            Dictionary.Add(SymbolId.NarrowingUnderneath3L1, "SymbolId_NarrowingUnderneath3L1");
            Dictionary.Add(SymbolId.NarrowingUnderneath4L1, "SymbolId_NarrowingUnderneath4L1");
            Dictionary.Add(SymbolId.NarrowingUnderneath5L1, "SymbolId_NarrowingUnderneath5L1");
            Dictionary.Add(SymbolId.NarrowingUnderneath6L1, "SymbolId_NarrowingUnderneath6L1");
            // The Above run repeats the Underneath layout exactly: N, then 1 to 6, then 1 to 6
            // with L0, then 1 to 6 with L1. Keeping the two runs parallel lets a maintainer spot a
            // skipped member by comparing them line by line.
            Dictionary.Add(SymbolId.NarrowingAboveN, "SymbolId_NarrowingAboveN");
            Dictionary.Add(SymbolId.NarrowingAbove1, "SymbolId_NarrowingAbove1");
            Dictionary.Add(SymbolId.NarrowingAbove2, "SymbolId_NarrowingAbove2");
            Dictionary.Add(SymbolId.NarrowingAbove3, "SymbolId_NarrowingAbove3");
            Dictionary.Add(SymbolId.NarrowingAbove4, "SymbolId_NarrowingAbove4");
            Dictionary.Add(SymbolId.NarrowingAbove5, "SymbolId_NarrowingAbove5");
            Dictionary.Add(SymbolId.NarrowingAbove6, "SymbolId_NarrowingAbove6");
            Dictionary.Add(SymbolId.NarrowingAbove1L0, "SymbolId_NarrowingAbove1L0");
            Dictionary.Add(SymbolId.NarrowingAbove2L0, "SymbolId_NarrowingAbove2L0");
            Dictionary.Add(SymbolId.NarrowingAbove3L0, "SymbolId_NarrowingAbove3L0");
            Dictionary.Add(SymbolId.NarrowingAbove4L0, "SymbolId_NarrowingAbove4L0");
            Dictionary.Add(SymbolId.NarrowingAbove5L0, "SymbolId_NarrowingAbove5L0");
            Dictionary.Add(SymbolId.NarrowingAbove6L0, "SymbolId_NarrowingAbove6L0");
            Dictionary.Add(SymbolId.NarrowingAbove1L1, "SymbolId_NarrowingAbove1L1");
            Dictionary.Add(SymbolId.NarrowingAbove2L1, "SymbolId_NarrowingAbove2L1");
            Dictionary.Add(SymbolId.NarrowingAbove3L1, "SymbolId_NarrowingAbove3L1");
            Dictionary.Add(SymbolId.NarrowingAbove4L1, "SymbolId_NarrowingAbove4L1");
            Dictionary.Add(SymbolId.NarrowingAbove5L1, "SymbolId_NarrowingAbove5L1");
            Dictionary.Add(SymbolId.NarrowingAbove6L1, "SymbolId_NarrowingAbove6L1");
            // Widening has only the forms 1 and 2, each in plain, L0 and L1 versions, for six
            // entries in total. There is no N form and no Above or Underneath split as there is
            // for narrowing.
            Dictionary.Add(SymbolId.Widening1, "SymbolId_Widening1");
            Dictionary.Add(SymbolId.Widening2, "SymbolId_Widening2");
            Dictionary.Add(SymbolId.Widening1L0, "SymbolId_Widening1L0");
            Dictionary.Add(SymbolId.Widening2L0, "SymbolId_Widening2L0");
            Dictionary.Add(SymbolId.Widening1L1, "SymbolId_Widening1L1");
            Dictionary.Add(SymbolId.Widening2L1, "SymbolId_Widening2L1");
            // This plain BindOff key is distinct from BindOffToRight, BindOffToLeft and
            // BindOffUndefined in the Actions group. Each of the four has its own string.
            Dictionary.Add(SymbolId.BindOff, "SymbolId_BindOff");

            //Occupancy
            Dictionary.Add(SymbolId.OccupiedOccupied, "SymbolId_OccupiedOccupied");
            // These nine entries combine two words taken from Occupied, Dontcare and Empty, so all
            // 3 × 3 ordered pairs appear once. The Dontcare–Dontcare pair is the member
            // OccDontcareDontcare, and its string keeps that exact prefix.
            Dictionary.Add(SymbolId.OccupiedDontcare, "SymbolId_OccupiedDontcare");
            Dictionary.Add(SymbolId.OccupiedEmpty, "SymbolId_OccupiedEmpty");
            Dictionary.Add(SymbolId.DontcareOccupied, "SymbolId_DontcareOccupied");
            Dictionary.Add(SymbolId.EmptyOccupied, "SymbolId_EmptyOccupied");
            Dictionary.Add(SymbolId.OccDontcareDontcare, "SymbolId_OccDontcareDontcare");
            Dictionary.Add(SymbolId.DontcareEmpty, "SymbolId_DontcareEmpty");
            Dictionary.Add(SymbolId.EmptyDontcare, "SymbolId_EmptyDontcare");
            Dictionary.Add(SymbolId.EmptyEmpty, "SymbolId_EmptyEmpty");
            // OccupancyGroup1 and OccupancyGroup2 are the only two keys from outside the Needle
            // support group that also appear in NeedleRangeMarkDictionary. Their marks are set at
            // the top of the constructor, and their strings are set here.
            Dictionary.Add(SymbolId.OccupancyGroup1, "SymbolId_OccupancyGroup1");
            Dictionary.Add(SymbolId.OccupancyGroup2, "SymbolId_OccupancyGroup2");

            //Special Gauges
            Dictionary.Add(SymbolId.SpecialGaugeE0250, "SymbolId_SpecialGaugeE0250");
            // There are 24 gauge entries: fourteen in the first run and ten in the run starting
            // with E0252. Each string copies its member name digit for digit. A new gauge member
            // needs both the enum member and a matching line here; otherwise lookups for it find
            // nothing.
            Dictionary.Add(SymbolId.SpecialGaugeE0300, "SymbolId_SpecialGaugeE0300");
            Dictionary.Add(SymbolId.SpecialGaugeE0350, "SymbolId_SpecialGaugeE0350");
            Dictionary.Add(SymbolId.SpecialGaugeE0400, "SymbolId_SpecialGaugeE0400");
            Dictionary.Add(SymbolId.SpecialGaugeE0500, "SymbolId_SpecialGaugeE0500");
            Dictionary.Add(SymbolId.SpecialGaugeE0600, "SymbolId_SpecialGaugeE0600");
            Dictionary.Add(SymbolId.SpecialGaugeE0700, "SymbolId_SpecialGaugeE0700");
            Dictionary.Add(SymbolId.SpecialGaugeE0800, "SymbolId_SpecialGaugeE0800");
            Dictionary.Add(SymbolId.SpecialGaugeE1000, "SymbolId_SpecialGaugeE1000");
            Dictionary.Add(SymbolId.SpecialGaugeE1200, "SymbolId_SpecialGaugeE1200");
            Dictionary.Add(SymbolId.SpecialGaugeE1400, "SymbolId_SpecialGaugeE1400");
            Dictionary.Add(SymbolId.SpecialGaugeE1600, "SymbolId_SpecialGaugeE1600");
            Dictionary.Add(SymbolId.SpecialGaugeE1800, "SymbolId_SpecialGaugeE1800");
            Dictionary.Add(SymbolId.SpecialGaugeE2000, "SymbolId_SpecialGaugeE2000");
            // This second run is not in ascending order of its digits. Order is irrelevant to the
            // hash lookup, so a new member may go anywhere in the run as long as it appears only
            // once.
            Dictionary.Add(SymbolId.SpecialGaugeE0252, "SymbolId_SpecialGaugeE0252");
            Dictionary.Add(SymbolId.SpecialGaugeE0352, "SymbolId_SpecialGaugeE0352");
            Dictionary.Add(SymbolId.SpecialGaugeE0502, "SymbolId_SpecialGaugeE0502");
            Dictionary.Add(SymbolId.SpecialGaugeE0602, "SymbolId_SpecialGaugeE0602");
            Dictionary.Add(SymbolId.SpecialGaugeE0702, "SymbolId_SpecialGaugeE0702");
            Dictionary.Add(SymbolId.SpecialGaugeE0802, "SymbolId_SpecialGaugeE0802");
            Dictionary.Add(SymbolId.SpecialGaugeE0902, "SymbolId_SpecialGaugeE0902");
            Dictionary.Add(SymbolId.SpecialGaugeE0152, "SymbolId_SpecialGaugeE0152");
            Dictionary.Add(SymbolId.SpecialGaugeE0202, "SymbolId_SpecialGaugeE0202");
            Dictionary.Add(SymbolId.SpecialGaugeE1002, "SymbolId_SpecialGaugeE1002");

            //CarrierDirection
            Dictionary.Add(SymbolId.CarrDirToRight, "SymbolId_CarrDirToRight");
            // Only these two carrier directions have entries. Any other SymbolId follows the
            // absent-key behaviour described on the class.
            Dictionary.Add(SymbolId.CarrDirToLeft, "SymbolId_CarrDirToLeft");

            //Left Right
            Dictionary.Add(SymbolId.LeftSide, "SymbolId_LeftSide");
            // LeftSide and RightSide are keys separate from the direction-bearing action symbols
            // such as StartToLeft or ToLeftFront. No entry is shared between them.
            Dictionary.Add(SymbolId.RightSide, "SymbolId_RightSide");

            //	Direction selection (One-to-one relationship between one symbol and the dummy to which it relates)
            Dictionary.Add(SymbolId.JacquardPictureSideFront, "SymbolId_JacquardPictureSideFront");
            // There are three keys here, Front, Rear and FrontAndRear, each with a string of its
            // own. The combined form is a key in its own right and not a merge of the other two.
            Dictionary.Add(SymbolId.JacquardPictureSideRear, "SymbolId_JacquardPictureSideRear");
            Dictionary.Add(SymbolId.JacquardPictureSideFrontAndRear, "SymbolId_JacquardPictureSideFrontAndRear");

            //Processing order
            Dictionary.Add(SymbolId.ProcessingOrderN, "SymbolId_ProcessingOrderN");
            // The order and width runs each consist of N plus the forms 1 to 9, ten entries
            // apiece. Unlike RepetitionWidthN and AlternativeExcessWidthN, no loop extends these
            // runs. A value computed as ProcessingOrderN or ProcessingWidthN plus an offset is
            // therefore a key only if it equals one of the listed members.
            Dictionary.Add(SymbolId.ProcessingOrder1, "SymbolId_ProcessingOrder1");
            Dictionary.Add(SymbolId.ProcessingOrder2, "SymbolId_ProcessingOrder2");
            Dictionary.Add(SymbolId.ProcessingOrder3, "SymbolId_ProcessingOrder3");
            Dictionary.Add(SymbolId.ProcessingOrder4, "SymbolId_ProcessingOrder4");
            Dictionary.Add(SymbolId.ProcessingOrder5, "SymbolId_ProcessingOrder5");
            Dictionary.Add(SymbolId.ProcessingOrder6, "SymbolId_ProcessingOrder6");
            Dictionary.Add(SymbolId.ProcessingOrder7, "SymbolId_ProcessingOrder7");
            Dictionary.Add(SymbolId.ProcessingOrder8, "SymbolId_ProcessingOrder8");
            Dictionary.Add(SymbolId.ProcessingOrder9, "SymbolId_ProcessingOrder9");
            Dictionary.Add(SymbolId.ProcessingWidthN, "SymbolId_ProcessingWidthN");
            Dictionary.Add(SymbolId.ProcessingWidth1, "SymbolId_ProcessingWidth1");
            Dictionary.Add(SymbolId.ProcessingWidth2, "SymbolId_ProcessingWidth2");
            Dictionary.Add(SymbolId.ProcessingWidth3, "SymbolId_ProcessingWidth3");
            Dictionary.Add(SymbolId.ProcessingWidth4, "SymbolId_ProcessingWidth4");
            Dictionary.Add(SymbolId.ProcessingWidth5, "SymbolId_ProcessingWidth5");
            Dictionary.Add(SymbolId.ProcessingWidth6, "SymbolId_ProcessingWidth6");
            Dictionary.Add(SymbolId.ProcessingWidth7, "SymbolId_ProcessingWidth7");
            Dictionary.Add(SymbolId.ProcessingWidth8, "SymbolId_ProcessingWidth8");
            Dictionary.Add(SymbolId.ProcessingWidth9, "SymbolId_ProcessingWidth9");
            // The two neck distance keys cover a boundary stated in the member names themselves.
            // There is one entry for each side of that boundary, not one per distance.
            Dictionary.Add(SymbolId.NeckDistance3AndSmaller, "SymbolId_NeckDistance3AndSmaller");
            Dictionary.Add(SymbolId.NeckDistanceFrom4, "SymbolId_NeckDistanceFrom4");

            //Layer
            Dictionary.Add(SymbolId.Layer0, "SymbolId_Layer0");
            // Layer0 and Layer1 are separate keys from the L0 and L1 suffixes used in other
            // groups, and from LayerFront, LayerBoth and LayerRear in the Jacquard group. Group1
            // and Group2 are likewise separate from OccupancyGroup1 and OccupancyGroup2.
            Dictionary.Add(SymbolId.Layer1, "SymbolId_Layer1");
            Dictionary.Add(SymbolId.Group1, "SymbolId_Group1");
            Dictionary.Add(SymbolId.Group2, "SymbolId_Group2");

            //Jacquard net
            Dictionary.Add(SymbolId.JacquardNetAll, "SymbolId_JacquardNetAll");
            // There are five net entries: All, then 1x1 to 1x4. The symbols after them in this
            // block each stand alone with a string that matches their member name.
            Dictionary.Add(SymbolId.JacquardNet1x1, "SymbolId_JacquardNet1x1");
            Dictionary.Add(SymbolId.JacquardNet1x2, "SymbolId_JacquardNet1x2");
            Dictionary.Add(SymbolId.JacquardNet1x3, "SymbolId_JacquardNet1x3");
            Dictionary.Add(SymbolId.JacquardNet1x4, "SymbolId_JacquardNet1x4");
            Dictionary.Add(SymbolId.StripeTwillJacBackSide, "SymbolId_StripeTwillJacBackSide");
            Dictionary.Add(SymbolId.KnittingInOrOutInSeparateRow, "SymbolId_KnittingInOrOutInSeparateRow");
            Dictionary.Add(SymbolId.SwivelYarnCarrier, "SymbolId_SwivelYarnCarrier");
            Dictionary.Add(SymbolId.WeftYarnFixingRow, "SymbolId_WeftYarnFixingRow");
            Dictionary.Add(SymbolId.KwDockingToRight, "SymbolId_KwDockingToRight");

            Dictionary.Add(SymbolId.KwMasterPiece, "SymbolId_KwMasterPiece");
            Dictionary.Add(SymbolId.KwDockingToLeft, "SymbolId_KwDockingToLeft");
            Dictionary.Add(SymbolId.KnotKnittingInOut, "SymbolId_KnotKnittingInOut");
            // RepetitionWidthN is added with its own name first, and the loop below reuses exactly
            // this string for the next 99 values. Removing this line would leave the base without
            // an entry while its offsets kept one.
            Dictionary.Add(SymbolId.RepetitionWidthN, "SymbolId_RepetitionWidthN");
            // The loop adds 99 keys, RepetitionWidthN+1 through RepetitionWidthN+99, and maps each
            // to the base's string. For example, i = 1 gives the value one above RepetitionWidthN
            // and i = 99 the value 99 above; i = 100 fails the test and ends the loop. The counter
            // starts at 1 because offset 0 is the base added on the line above, and starting at 0
            // would add that key twice and throw. No other key added in this constructor may have
            // a value inside that span.
            for (ushort i = 1; i < 100; ++i)
                Dictionary.Add((SymbolId)(SymbolId.RepetitionWidthN + i), "SymbolId_RepetitionWidthN");

            //	Multi gauge
            Dictionary.Add(SymbolId.MultiGaugeCoarse, "SymbolId_MultiGaugeCoarse");
            // The four multi gauge keys form two separate pairs, Coarse/Fine and Front/Rear, and
            // each key gets its own string.
            Dictionary.Add(SymbolId.MultiGaugeFine, "SymbolId_MultiGaugeFine");
            Dictionary.Add(SymbolId.MultiGaugeFront, "SymbolId_MultiGaugeFront");
            Dictionary.Add(SymbolId.MultiGaugeRear, "SymbolId_MultiGaugeRear");

            //	Connections
            Dictionary.Add(SymbolId.Connection, "SymbolId_Connection");
            // Connection and ConstantConnection are distinct keys with distinct strings, so a
            // string lookup can tell them apart.
            Dictionary.Add(SymbolId.ConstantConnection, "SymbolId_ConstantConnection");

            //	Needle support
            Dictionary.Add(SymbolId.NeedleAreaStart, "SymbolId_NeedleAreaStart");
            // These seven keys are seven of the nine keys in NeedleRangeMarkDictionary: here they
            // get text keys, and at the top of the constructor they get their marks. The two
            // tables are filled independently, so editing this list does not update the other
            // table.
            Dictionary.Add(SymbolId.NeedleAreaRepeating1, "SymbolId_NeedleAreaRepeating1");
            Dictionary.Add(SymbolId.NeedleAreaRepeating2, "SymbolId_NeedleAreaRepeating2");
            Dictionary.Add(SymbolId.NeedleAreaEnd, "SymbolId_NeedleAreaEnd");
            Dictionary.Add(SymbolId.NeedleAreaDelete, "SymbolId_NeedleAreaDelete");
            Dictionary.Add(SymbolId.ChangeNeedleActionStart, "SymbolId_ChangeNeedleActionStart");
            Dictionary.Add(SymbolId.ChangeNeedleActionEnd, "SymbolId_ChangeNeedleActionEnd");

            //	Colors
            Dictionary.Add(SymbolId.WeftYarnWithOverlyingStitchToTheLeft, "SymbolId_WeftYarnWithOverlyingStitchToTheLeft");
            // The eight entries here combine left or right with overlying or underneath, once with
            // the WeftYarnWith prefix and once without it: 2 × 2 × 2 = 8 keys, each with its own
            // string.
            Dictionary.Add(SymbolId.WeftYarnWithUnderneathStitchToTheLeft, "SymbolId_WeftYarnWithUnderneathStitchToTheLeft");
            Dictionary.Add(SymbolId.WeftYarnWithOverlyingStitchToTheRight, "SymbolId_WeftYarnWithOverlyingStitchToTheRight");
            Dictionary.Add(SymbolId.WeftYarnWithUnderneathStitchToTheRight, "SymbolId_WeftYarnWithUnderneathStitchToTheRight");
            Dictionary.Add(SymbolId.OverlyingStitchToTheLeft, "SymbolId_OverlyingStitchToTheLeft");
            Dictionary.Add(SymbolId.UnderneathStitchToTheLeft, "SymbolId_UnderneathStitchToTheLeft");
            Dictionary.Add(SymbolId.OverlyingStitchToTheRight, "SymbolId_OverlyingStitchToTheRight");
            Dictionary.Add(SymbolId.UnderneathStitchToTheRight, "SymbolId_UnderneathStitchToTheRight");

            //	Actions
            Dictionary.Add(SymbolId.ToRightRear, "SymbolId_ToRightRear");
            // The first four actions pair right or left with rear or front. The eight Petinet
            // entries that follow cover front or rear, right or left, and plain or RackingFirst,
            // which is 2 × 2 × 2 = 8 distinct keys.
            Dictionary.Add(SymbolId.ToLeftRear, "SymbolId_ToLeftRear");
            Dictionary.Add(SymbolId.ToRightFront, "SymbolId_ToRightFront");
            Dictionary.Add(SymbolId.ToLeftFront, "SymbolId_ToLeftFront");
            Dictionary.Add(SymbolId.FrontStitchPetinetToRight, "SymbolId_FrontStitchPetinetToRight");
            Dictionary.Add(SymbolId.FrontStitchPetinetToLeft, "SymbolId_FrontStitchPetinetToLeft");
            Dictionary.Add(SymbolId.RearStitchPetinetToRight, "SymbolId_RearStitchPetinetToRight");
            Dictionary.Add(SymbolId.RearStitchPetinetToLeft, "SymbolId_RearStitchPetinetToLeft");
            Dictionary.Add(SymbolId.FrontStitchPetinetToRightRackingFirst, "SymbolId_FrontStitchPetinetToRightRackingFirst");
            Dictionary.Add(SymbolId.FrontStitchPetinetToLeftRackingFirst, "SymbolId_FrontStitchPetinetToLeftRackingFirst");
            Dictionary.Add(SymbolId.RearStitchPetinetToRightRackingFirst, "SymbolId_RearStitchPetinetToRightRackingFirst");
            Dictionary.Add(SymbolId.RearStitchPetinetToLeftRackingFirst, "SymbolId_RearStitchPetinetToLeftRackingFirst");
            Dictionary.Add(SymbolId.DashedLine, "SymbolId_DashedLine");
            // The three BindOff direction keys sit beside the plain BindOff key from the Narrowing
            // group. None of them shares a string with it.
            Dictionary.Add(SymbolId.BindOffToRight, "SymbolId_BindOffToRight");
            Dictionary.Add(SymbolId.BindOffToLeft, "SymbolId_BindOffToLeft");
            Dictionary.Add(SymbolId.BindOffUndefined, "SymbolId_BindOffUndefined");
            // The four From keys and the four Start keys each cover left, right, top and bottom.
            // They are separate keys from the CarrDir, LeftSide and RightSide entries.
            Dictionary.Add(SymbolId.FromLeftToRight, "SymbolId_FromLeftToRight");
            Dictionary.Add(SymbolId.FromRightToLeft, "SymbolId_FromRightToLeft");
            Dictionary.Add(SymbolId.FromBottomToTop, "SymbolId_FromBottomToTop");
            Dictionary.Add(SymbolId.FromTopToBottom, "SymbolId_FromTopToBottom");
            Dictionary.Add(SymbolId.StartToLeft, "SymbolId_StartToLeft");
            Dictionary.Add(SymbolId.StartToRight, "SymbolId_StartToRight");
            Dictionary.Add(SymbolId.StartToTop, "SymbolId_StartToTop");
            Dictionary.Add(SymbolId.StartToBottom, "SymbolId_StartToBottom");
            Dictionary.Add(SymbolId.SeparatingLine, "SymbolId_SeparatingLine");
            Dictionary.Add(SymbolId.Dash, "SymbolId_Dash");
            Dictionary.Add(SymbolId.Plus, "SymbolId_Plus");
            Dictionary.Add(SymbolId.DesignSymbolX, "SymbolId_DesignSymbolX");
            // The four triangle keys cover the four combinations of left or right with top or
            // bottom, listed in an order that does not affect lookup.
            Dictionary.Add(SymbolId.TriangleLeftTop, "SymbolId_TriangleLeftTop");
            Dictionary.Add(SymbolId.TriangleRightBottom, "SymbolId_TriangleRightBottom");
            Dictionary.Add(SymbolId.TriangleLeftBottom, "SymbolId_TriangleLeftBottom");
            Dictionary.Add(SymbolId.TriangleRightTop, "SymbolId_TriangleRightTop");
            // SymbolId.Empty is a key with its own string here. It has nothing to do with the
            // NeedleRangeMark.Empty value that NeedleAreaDelete maps to in the other table.
            Dictionary.Add(SymbolId.Empty, "SymbolId_Empty");
            Dictionary.Add(SymbolId.DesignSymbol1337, "SymbolId_DesignSymbol1337");
            Dictionary.Add(SymbolId.Filled, "SymbolId_Filled");
            Dictionary.Add(SymbolId.DesignSymbol1339, "SymbolId_DesignSymbol1339");
            Dictionary.Add(SymbolId.Shaded, "SymbolId_Shaded");
            // The stitch and tuck entries come in groups of four: front or rear, stitch or tuck,
            // first with transfer and then plain. The combined front-and-rear group follows,
            // covering all 2 × 2 pairings of stitch and tuck.
            Dictionary.Add(SymbolId.FrontStitchWithTransfer, "SymbolId_FrontStitchWithTransfer");
            Dictionary.Add(SymbolId.RearStitchWithTransfer, "SymbolId_RearStitchWithTransfer");
            Dictionary.Add(SymbolId.FrontTuckWithTransfer, "SymbolId_FrontTuckWithTransfer");
            Dictionary.Add(SymbolId.RearTuckWithTransfer, "SymbolId_RearTuckWithTransfer");
            Dictionary.Add(SymbolId.FrontStitch, "SymbolId_FrontStitch");
            Dictionary.Add(SymbolId.RearStitch, "SymbolId_RearStitch");
            Dictionary.Add(SymbolId.FrontTuck, "SymbolId_FrontTuck");
            Dictionary.Add(SymbolId.RearTuck, "SymbolId_RearTuck");
            Dictionary.Add(SymbolId.FrontStitchRearStitch, "SymbolId_FrontStitchRearStitch");
            Dictionary.Add(SymbolId.FrontStitchRearTuck, "SymbolId_FrontStitchRearTuck");
            Dictionary.Add(SymbolId.FrontTuckRearStitch, "SymbolId_FrontTuckRearStitch");
            Dictionary.Add(SymbolId.FrontTuckRearTuck, "SymbolId_FrontTuckRearTuck");
            // The float and split stitch keys pair front or rear, with and without transfer, and
            // each has its own string. Float itself has a single plain entry.
            Dictionary.Add(SymbolId.FloatWithTransferToTheFront, "SymbolId_FloatWithTransferToTheFront");
            Dictionary.Add(SymbolId.FloatWithTransferToTheRear, "SymbolId_FloatWithTransferToTheRear");
            Dictionary.Add(SymbolId.Float, "SymbolId_Float");
            Dictionary.Add(SymbolId.SplitStitchInFrontWithTransfer, "SymbolId_SplitStitchInFrontWithTransfer");
            Dictionary.Add(SymbolId.SplitStitchInRearWithTransfer, "SymbolId_SplitStitchInRearWithTransfer");
            Dictionary.Add(SymbolId.SplitStitchInFront, "SymbolId_SplitStitchInFront");
            Dictionary.Add(SymbolId.SplitStitchInRear, "SymbolId_SplitStitchInRear");
            // The transfer-bearing combinations list a front part, a rear part and a transfer
            // direction. Each combination is a separate key, so no entry is derived from its
            // parts.
            Dictionary.Add(SymbolId.FrontStitchWithTransferToTheRear, "SymbolId_FrontStitchWithTransferToTheRear");
            Dictionary.Add(SymbolId.RearStitchWithTransferToTheFront, "SymbolId_RearStitchWithTransferToTheFront");
            Dictionary.Add(SymbolId.FrontStitchRearStitchWithTransferToTheRear, "SymbolId_FrontStitchRearStitchWithTransferToTheRear");
            Dictionary.Add(SymbolId.FrontStitchRearStitchWithTransferToTheFront, "SymbolId_FrontStitchRearStitchWithTransferToTheFront");
            Dictionary.Add(SymbolId.FrontStitchRearTuckWithTransferToTheRear, "SymbolId_FrontStitchRearTuckWithTransferToTheRear");
            Dictionary.Add(SymbolId.FrontTuckRearStitchWithTransferToTheFront, "SymbolId_FrontTuckRearStitchWithTransferToTheFront");
            Dictionary.Add(SymbolId.FrontTuckRearTuckWithTransferToTheRear, "SymbolId_FrontTuckRearTuckWithTransferToTheRear");
            Dictionary.Add(SymbolId.FrontTuckRearTuckWithTransferToTheFront, "SymbolId_FrontTuckRearTuckWithTransferToTheFront");
            // The tubular run covers all four pairings of stitch or float on front and rear.
            Dictionary.Add(SymbolId.TubularFrontStitchRearStitch, "SymbolId_TubularFrontStitchRearStitch");
            Dictionary.Add(SymbolId.TubularFrontFloatRearStitch, "SymbolId_TubularFrontFloatRearStitch");
            Dictionary.Add(SymbolId.TubularFrontStitchRearFloat, "SymbolId_TubularFrontStitchRearFloat");
            Dictionary.Add(SymbolId.TubularFrontFloatRearFloat, "SymbolId_TubularFrontFloatRearFloat");
            // The weft yarn transfer keys come in front and rear versions, each once plain and
            // once with the AutoTransfer suffix. The CastOff versions follow as a further
            // front/rear pair.
            Dictionary.Add(SymbolId.WeftYarnWithTransferToTheRear, "SymbolId_WeftYarnWithTransferToTheRear");
            Dictionary.Add(SymbolId.WeftYarnWithTransferToTheFront, "SymbolId_WeftYarnWithTransferToTheFront");
            Dictionary.Add(SymbolId.WeftYarnWithTransferToTheRearAutoTransfer, "SymbolId_WeftYarnWithTransferToTheRearAutoTransfer");
            Dictionary.Add(SymbolId.WeftYarnWithTransferToTheFrontAutoTransfer, "SymbolId_WeftYarnWithTransferToTheFrontAutoTransfer");
            Dictionary.Add(SymbolId.WeftYarnWithCastOffFront, "SymbolId_WeftYarnWithCastOffFront");
            Dictionary.Add(SymbolId.WeftYarnWithCastOffRear, "SymbolId_WeftYarnWithCastOffRear");
            // The cast-off combinations repeat one front and rear stitch base with different
            // cast-off and transfer suffixes. Each suffix set is its own key with its own string.
            Dictionary.Add(SymbolId.FrontStitchRearStitchWithCastOffRear, "SymbolId_FrontStitchRearStitchWithCastOffRear");
            Dictionary.Add(SymbolId.FrontStitchRearStitchWithTransferToTheFrontAndCastOffRear, "SymbolId_FrontStitchRearStitchWithTransferToTheFrontAndCastOffRear");
            Dictionary.Add(SymbolId.FrontStitchRearStitchWithCastOffFront, "SymbolId_FrontStitchRearStitchWithCastOffFront");
            Dictionary.Add(SymbolId.FrontStitchRearStitchWithTransferToTheRearAndCastOffFront, "SymbolId_FrontStitchRearStitchWithTransferToTheRearAndCastOffFront");
            Dictionary.Add(SymbolId.FrontStitchWithCastOffFront, "SymbolId_FrontStitchWithCastOffFront");
            Dictionary.Add(SymbolId.RearStitchWithCastOffRear, "SymbolId_RearStitchWithCastOffRear");
            Dictionary.Add(SymbolId.NoAction, "SymbolId_NoAction");
            // The transfer run holds twelve keys: To, OptionalTo, ToAdditional,
            // OptionalToAdditional, FromAdditional and OptionalFromAdditional, each for rear and
            // front.
            Dictionary.Add(SymbolId.TransferToRear, "SymbolId_TransferToRear");
            Dictionary.Add(SymbolId.TransferToFront, "SymbolId_TransferToFront");
            Dictionary.Add(SymbolId.OptionalTransferToRear, "SymbolId_OptionalTransferToRear");
            Dictionary.Add(SymbolId.OptionalTransferToFront, "SymbolId_OptionalTransferToFront");
            Dictionary.Add(SymbolId.TransferToAdditionalRear, "SymbolId_TransferToAdditionalRear");
            Dictionary.Add(SymbolId.TransferToAdditionalFront, "SymbolId_TransferToAdditionalFront");
            Dictionary.Add(SymbolId.OptionalTransferToAdditionalRear, "SymbolId_OptionalTransferToAdditionalRear");
            Dictionary.Add(SymbolId.OptionalTransferToAdditionalFront, "SymbolId_OptionalTransferToAdditionalFront");
            Dictionary.Add(SymbolId.TransferFromAdditionalRear, "SymbolId_TransferFromAdditionalRear");
            Dictionary.Add(SymbolId.TransferFromAdditionalFront, "SymbolId_TransferFromAdditionalFront");
            Dictionary.Add(SymbolId.OptionalTransferFromAdditionalRear, "SymbolId_OptionalTransferFromAdditionalRear");
            Dictionary.Add(SymbolId.OptionalTransferFromAdditionalFront, "SymbolId_OptionalTransferFromAdditionalFront");
            // The cast-off, loop sinking and special cast-off entries each have front, rear and
            // combined forms. Two mixed keys in between pair cast-off on one side with loop
            // sinking on the other.
            Dictionary.Add(SymbolId.CastOffFront, "SymbolId_CastOffFront");
            Dictionary.Add(SymbolId.CastOffRear, "SymbolId_CastOffRear");
            Dictionary.Add(SymbolId.CastOffFrontCastOffRear, "SymbolId_CastOffFrontCastOffRear");
            Dictionary.Add(SymbolId.LoopSinkingFront, "SymbolId_LoopSinkingFront");
            Dictionary.Add(SymbolId.LoopSinkingRear, "SymbolId_LoopSinkingRear");
            Dictionary.Add(SymbolId.LoopSinkingFrontLoopSinkingRear, "SymbolId_LoopSinkingFrontLoopSinkingRear");
            Dictionary.Add(SymbolId.CastOffFrontLoopSinkingRear, "SymbolId_CastOffFrontLoopSinkingRear");
            Dictionary.Add(SymbolId.LoopSinkingFrontCastOffRear, "SymbolId_LoopSinkingFrontCastOffRear");
            Dictionary.Add(SymbolId.SpecialCastOffFront, "SymbolId_SpecialCastOffFront");
            Dictionary.Add(SymbolId.SpecialCastOffRear, "SymbolId_SpecialCastOffRear");
            Dictionary.Add(SymbolId.SpecialCastOffFrontSpecialCastOffRear, "SymbolId_SpecialCastOffFrontSpecialCastOffRear");
            Dictionary.Add(SymbolId.OtionalCollectKwLayer, "SymbolId_OtionalCollectKwLayer");
            // The directional transfers repeat the transfer families with ToRight or ToLeft added.
            // This first run of eight combines rear or front with left or right, plain and
            // optional.
            Dictionary.Add(SymbolId.TransferToRearToRight, "SymbolId_TransferToRearToRight");
            Dictionary.Add(SymbolId.TransferToFrontToLeft, "SymbolId_TransferToFrontToLeft");
            Dictionary.Add(SymbolId.TransferToRearToLeft, "SymbolId_TransferToRearToLeft");
            Dictionary.Add(SymbolId.TransferToFrontToRight, "SymbolId_TransferToFrontToRight");
            Dictionary.Add(SymbolId.OptionalTransferToRearToRight, "SymbolId_OptionalTransferToRearToRight");
            Dictionary.Add(SymbolId.OptionalTransferToFrontToLeft, "SymbolId_OptionalTransferToFrontToLeft");
            Dictionary.Add(SymbolId.OptionalTransferToRearToLeft, "SymbolId_OptionalTransferToRearToLeft");
            Dictionary.Add(SymbolId.OptionalTransferToFrontToRight, "SymbolId_OptionalTransferToFrontToRight");
            // The ToLeft and ToRight runs for additional transfers hold eight keys each. Within
            // the ToRight run, front is listed before rear for the From entries, which has no
            // effect on lookup.
            Dictionary.Add(SymbolId.TransferToAdditionalRearToLeft, "SymbolId_TransferToAdditionalRearToLeft");
            Dictionary.Add(SymbolId.TransferToAdditionalFrontToLeft, "SymbolId_TransferToAdditionalFrontToLeft");
            Dictionary.Add(SymbolId.TransferFromAdditionalRearToLeft, "SymbolId_TransferFromAdditionalRearToLeft");
            Dictionary.Add(SymbolId.TransferFromAdditionalFrontToLeft, "SymbolId_TransferFromAdditionalFrontToLeft");
            Dictionary.Add(SymbolId.OptionalTransferToAdditionalRearToLeft, "SymbolId_OptionalTransferToAdditionalRearToLeft");
            Dictionary.Add(SymbolId.OptionalTransferToAdditionalFrontToLeft, "SymbolId_OptionalTransferToAdditionalFrontToLeft");
            Dictionary.Add(SymbolId.OptionalTransferFromAdditionalRearToLeft, "SymbolId_OptionalTransferFromAdditionalRearToLeft");
            Dictionary.Add(SymbolId.OptionalTransferFromAdditionalFrontToLeft, "SymbolId_OptionalTransferFromAdditionalFrontToLeft");
            Dictionary.Add(SymbolId.TransferToAdditionalRearToRight, "SymbolId_TransferToAdditionalRearToRight");
            Dictionary.Add(SymbolId.TransferToAdditionalFrontToRight, "SymbolId_TransferToAdditionalFrontToRight");
            Dictionary.Add(SymbolId.OptionalTransferToAdditionalRearToRight, "SymbolId_OptionalTransferToAdditionalRearToRight");
            Dictionary.Add(SymbolId.OptionalTransferToAdditionalFrontToRight, "SymbolId_OptionalTransferToAdditionalFrontToRight");
            Dictionary.Add(SymbolId.TransferFromAdditionalFrontToRight, "SymbolId_TransferFromAdditionalFrontToRight");
            Dictionary.Add(SymbolId.TransferFromAdditionalRearToRight, "SymbolId_TransferFromAdditionalRearToRight");
            Dictionary.Add(SymbolId.OptionalTransferFromAdditionalFrontToRight, "SymbolId_OptionalTransferFromAdditionalFrontToRight");
            Dictionary.Add(SymbolId.OptionalTransferFromAdditionalRearToRight, "SymbolId_OptionalTransferFromAdditionalRearToRight");
            // TransparentSymbol closes the Actions group and gets a string that matches its name
            // like the others.
            Dictionary.Add(SymbolId.TransparentSymbol, "SymbolId_TransparentSymbol");

            // Symbols
            Dictionary.Add(SymbolId.SymbolAux_EXCLAM, "SymbolId_SymbolAux_EXCLAM");
            // The SymbolAux keys are named after characters in capitals, and each string repeats
            // the member name exactly. This block holds 23 of them, from EXCLAM to DEGREE,
            // followed by ten digits and 2 × 26 letters.
            Dictionary.Add(SymbolId.SymbolAux_QUOTEDBL, "SymbolId_SymbolAux_QUOTEDBL");
            Dictionary.Add(SymbolId.SymbolAux_NUMBERSIGN, "SymbolId_SymbolAux_NUMBERSIGN");
            Dictionary.Add(SymbolId.SymbolAux_DOLLAR, "SymbolId_SymbolAux_DOLLAR");
            Dictionary.Add(SymbolId.SymbolAux_PERCENT, "SymbolId_SymbolAux_PERCENT");
            Dictionary.Add(SymbolId.SymbolAux_AMPERSAND, "SymbolId_SymbolAux_AMPERSAND");
            Dictionary.Add(SymbolId.SymbolAux_QUOTESINGLE, "SymbolId_SymbolAux_QUOTESINGLE");
            Dictionary.Add(SymbolId.SymbolAux_PARENLEFT, "SymbolId_SymbolAux_PARENLEFT");
            Dictionary.Add(SymbolId.SymbolAux_PARENRIGHT, "SymbolId_SymbolAux_PARENRIGHT");
            Dictionary.Add(SymbolId.SymbolAux_PLUS, "SymbolId_SymbolAux_PLUS");
            Dictionary.Add(SymbolId.SymbolAux_COMMA, "SymbolId_SymbolAux_COMMA");
            Dictionary.Add(SymbolId.SymbolAux_MINUS, "SymbolId_SymbolAux_MINUS");
            Dictionary.Add(SymbolId.SymbolAux_PERIOD, "SymbolId_SymbolAux_PERIOD");
            Dictionary.Add(SymbolId.SymbolAux_SLASH, "SymbolId_SymbolAux_SLASH");
            Dictionary.Add(SymbolId.SymbolAux_COLON, "SymbolId_SymbolAux_COLON");
            Dictionary.Add(SymbolId.SymbolAux_SEMICOLON, "SymbolId_SymbolAux_SEMICOLON");
            Dictionary.Add(SymbolId.SymbolAux_LESS, "SymbolId_SymbolAux_LESS");
            Dictionary.Add(SymbolId.SymbolAux_EQUAL, "SymbolId_SymbolAux_EQUAL");
            Dictionary.Add(SymbolId.SymbolAux_GREATER, "SymbolId_SymbolAux_GREATER");
            Dictionary.Add(SymbolId.SymbolAux_QUESTION, "SymbolId_SymbolAux_QUESTION");
            Dictionary.Add(SymbolId.SymbolAux_ASCIICIRCUM, "SymbolId_SymbolAux_ASCIICIRCUM");
            Dictionary.Add(SymbolId.SymbolAux_PARAGRAPH, "SymbolId_SymbolAux_PARAGRAPH");
            Dictionary.Add(SymbolId.SymbolAux_DEGREE, "SymbolId_SymbolAux_DEGREE");
            // There are ten digit keys, NUM_0 to NUM_9, in ascending order, with no loop. A value
            // computed as SymbolAux_NUM_0 plus an offset is a key only if it equals one of these
            // members.
            Dictionary.Add(SymbolId.SymbolAux_NUM_0, "SymbolId_SymbolAux_NUM_0");
            Dictionary.Add(SymbolId.SymbolAux_NUM_1, "SymbolId_SymbolAux_NUM_1");
            Dictionary.Add(SymbolId.SymbolAux_NUM_2, "SymbolId_SymbolAux_NUM_2");
            Dictionary.Add(SymbolId.SymbolAux_NUM_3, "SymbolId_SymbolAux_NUM_3");
            Dictionary.Add(SymbolId.SymbolAux_NUM_4, "SymbolId_SymbolAux_NUM_4");
            Dictionary.Add(SymbolId.SymbolAux_NUM_5, "SymbolId_SymbolAux_NUM_5");
            Dictionary.Add(SymbolId.SymbolAux_NUM_6, "SymbolId_SymbolAux_NUM_6");
            Dictionary.Add(SymbolId.SymbolAux_NUM_7, "SymbolId_SymbolAux_NUM_7");
            Dictionary.Add(SymbolId.SymbolAux_NUM_8, "SymbolId_SymbolAux_NUM_8");
            Dictionary.Add(SymbolId.SymbolAux_NUM_9, "SymbolId_SymbolAux_NUM_9");
            // The lowercase run has 26 keys, A to Z, and the uppercase run below has another 26. A
            // letter in one case and the same letter in the other are separate keys with separate
            // strings.
            Dictionary.Add(SymbolId.SymbolAux_LOWTEXT_A, "SymbolId_SymbolAux_LOWTEXT_A");
            Dictionary.Add(SymbolId.SymbolAux_LOWTEXT_B, "SymbolId_SymbolAux_LOWTEXT_B");
            Dictionary.Add(SymbolId.SymbolAux_LOWTEXT_C, "SymbolId_SymbolAux_LOWTEXT_C");
            Dictionary.Add(SymbolId.SymbolAux_LOWTEXT_D, "SymbolId_SymbolAux_LOWTEXT_D");
            Dictionary.Add(SymbolId.SymbolAux_LOWTEXT_E, "SymbolId_SymbolAux_LOWTEXT_E");
            Dictionary.Add(SymbolId.SymbolAux_LOWTEXT_F, "SymbolId_SymbolAux_LOWTEXT_F");
            Dictionary.Add(SymbolId.SymbolAux_LOWTEXT_G, "SymbolId_SymbolAux_LOWTEXT_G");
            Dictionary.Add(SymbolId.SymbolAux_LOWTEXT_H, "SymbolId_SymbolAux_LOWTEXT_H");
            Dictionary.Add(SymbolId.SymbolAux_LOWTEXT_I, "SymbolId_SymbolAux_LOWTEXT_I");
            Dictionary.Add(SymbolId.SymbolAux_LOWTEXT_J, "SymbolId_SymbolAux_LOWTEXT_J");
            Dictionary.Add(SymbolId.SymbolAux_LOWTEXT_K, "SymbolId_SymbolAux_LOWTEXT_K");
            Dictionary.Add(SymbolId.SymbolAux_LOWTEXT_L, "SymbolId_SymbolAux_LOWTEXT_L");
            Dictionary.Add(SymbolId.SymbolAux_LOWTEXT_M, "SymbolId_SymbolAux_LOWTEXT_M");
            Dictionary.Add(SymbolId.SymbolAux_LOWTEXT_N, "SymbolId_SymbolAux_LOWTEXT_N");
            Dictionary.Add(SymbolId.SymbolAux_LOWTEXT_O, "SymbolId_SymbolAux_LOWTEXT_O");
            Dictionary.Add(SymbolId.SymbolAux_LOWTEXT_P, "SymbolId_SymbolAux_LOWTEXT_P");
            Dictionary.Add(SymbolId.SymbolAux_LOWTEXT_Q, "SymbolId_SymbolAux_LOWTEXT_Q");
            Dictionary.Add(SymbolId.SymbolAux_LOWTEXT_R, "SymbolId_SymbolAux_LOWTEXT_R");
            Dictionary.Add(SymbolId.SymbolAux_LOWTEXT_S, "SymbolId_SymbolAux_LOWTEXT_S");
            Dictionary.Add(SymbolId.SymbolAux_LOWTEXT_T, "SymbolId_SymbolAux_LOWTEXT_T");
            Dictionary.Add(SymbolId.SymbolAux_LOWTEXT_U, "SymbolId_SymbolAux_LOWTEXT_U");
            Dictionary.Add(SymbolId.SymbolAux_LOWTEXT_V, "SymbolId_SymbolAux_LOWTEXT_V");
            Dictionary.Add(SymbolId.SymbolAux_LOWTEXT_W, "SymbolId_SymbolAux_LOWTEXT_W");
            Dictionary.Add(SymbolId.SymbolAux_LOWTEXT_X, "SymbolId_SymbolAux_LOWTEXT_X");
            Dictionary.Add(SymbolId.SymbolAux_LOWTEXT_Y, "SymbolId_SymbolAux_LOWTEXT_Y");
            Dictionary.Add(SymbolId.SymbolAux_LOWTEXT_Z, "SymbolId_SymbolAux_LOWTEXT_Z");
            Dictionary.Add(SymbolId.SymbolAux_UPPERTEXT_A, "SymbolId_SymbolAux_UPPERTEXT_A");
            Dictionary.Add(SymbolId.SymbolAux_UPPERTEXT_B, "SymbolId_SymbolAux_UPPERTEXT_B");
            Dictionary.Add(SymbolId.SymbolAux_UPPERTEXT_C, "SymbolId_SymbolAux_UPPERTEXT_C");
            Dictionary.Add(SymbolId.SymbolAux_UPPERTEXT_D, "SymbolId_SymbolAux_UPPERTEXT_D");
            Dictionary.Add(SymbolId.SymbolAux_UPPERTEXT_E, "SymbolId_SymbolAux_UPPERTEXT_E");
            Dictionary.Add(SymbolId.SymbolAux_UPPERTEXT_F, "SymbolId_SymbolAux_UPPERTEXT_F");
            Dictionary.Add(SymbolId.SymbolAux_UPPERTEXT_G, "SymbolId_SymbolAux_UPPERTEXT_G");
            Dictionary.Add(SymbolId.SymbolAux_UPPERTEXT_H, "SymbolId_SymbolAux_UPPERTEXT_H");
            Dictionary.Add(SymbolId.SymbolAux_UPPERTEXT_I, "SymbolId_SymbolAux_UPPERTEXT_I");
            Dictionary.Add(SymbolId.SymbolAux_UPPERTEXT_J, "SymbolId_SymbolAux_UPPERTEXT_J");
            Dictionary.Add(SymbolId.SymbolAux_UPPERTEXT_K, "SymbolId_SymbolAux_UPPERTEXT_K");
            Dictionary.Add(SymbolId.SymbolAux_UPPERTEXT_L, "SymbolId_SymbolAux_UPPERTEXT_L");
            Dictionary.Add(SymbolId.SymbolAux_UPPERTEXT_M, "SymbolId_SymbolAux_UPPERTEXT_M");
            Dictionary.Add(SymbolId.SymbolAux_UPPERTEXT_N, "SymbolId_SymbolAux_UPPERTEXT_N");
            Dictionary.Add(SymbolId.SymbolAux_UPPERTEXT_O, "SymbolId_SymbolAux_UPPERTEXT_O");
            Dictionary.Add(SymbolId.SymbolAux_UPPERTEXT_P, "SymbolId_SymbolAux_UPPERTEXT_P");
            Dictionary.Add(SymbolId.SymbolAux_UPPERTEXT_Q, "SymbolId_SymbolAux_UPPERTEXT_Q");
            Dictionary.Add(SymbolId.SymbolAux_UPPERTEXT_R, "SymbolId_SymbolAux_UPPERTEXT_R");
            Dictionary.Add(SymbolId.SymbolAux_UPPERTEXT_S, "SymbolId_SymbolAux_UPPERTEXT_S");
            Dictionary.Add(SymbolId.SymbolAux_UPPERTEXT_T, "SymbolId_SymbolAux_UPPERTEXT_T");
            Dictionary.Add(SymbolId.SymbolAux_UPPERTEXT_U, "SymbolId_SymbolAux_UPPERTEXT_U");
            Dictionary.Add(SymbolId.SymbolAux_UPPERTEXT_V, "SymbolId_SymbolAux_UPPERTEXT_V");
            Dictionary.Add(SymbolId.SymbolAux_UPPERTEXT_W, "SymbolId_SymbolAux_UPPERTEXT_W");
            Dictionary.Add(SymbolId.SymbolAux_UPPERTEXT_X, "SymbolId_SymbolAux_UPPERTEXT_X");
            Dictionary.Add(SymbolId.SymbolAux_UPPERTEXT_Y, "SymbolId_SymbolAux_UPPERTEXT_Y");
            Dictionary.Add(SymbolId.SymbolAux_UPPERTEXT_Z, "SymbolId_SymbolAux_UPPERTEXT_Z");

            // Jacquard Symbols
            Dictionary.Add(SymbolId.JacFloatWithoutTransfer, "SymbolId_JacFloatWithoutTransfer");
            // The Jacquard entries are mostly PictureFront and PictureRear pairs, nine pairs in
            // all. JacFloatWithoutTransfer and JacPictureFrontAndRear stand alone, which makes
            // twenty entries.
            Dictionary.Add(SymbolId.JacStitchWithTransferPictureFront, "SymbolId_JacStitchWithTransferPictureFront");
            Dictionary.Add(SymbolId.JacStitchWithTransferPictureRear, "SymbolId_JacStitchWithTransferPictureRear");
            Dictionary.Add(SymbolId.JacTransferPictureFront, "SymbolId_JacTransferPictureFront");
            Dictionary.Add(SymbolId.JacTransferPictureRear, "SymbolId_JacTransferPictureRear");
            Dictionary.Add(SymbolId.JacStitchWithoutTransferPictureFront, "SymbolId_JacStitchWithoutTransferPictureFront");
            Dictionary.Add(SymbolId.JacStitchWithoutTransferPictureRear, "SymbolId_JacStitchWithoutTransferPictureRear");
            Dictionary.Add(SymbolId.JacNetReliefWithTransferPictureFront, "SymbolId_JacNetReliefWithTransferPictureFront");
            Dictionary.Add(SymbolId.JacNetReliefWithTransferPictureRear, "SymbolId_JacNetReliefWithTransferPictureRear");
            Dictionary.Add(SymbolId.JacNetNeedlePictureFront, "SymbolId_JacNetNeedlePictureFront");
            Dictionary.Add(SymbolId.JacNetNeedlePictureRear, "SymbolId_JacNetNeedlePictureRear");
            Dictionary.Add(SymbolId.JacNetPictureFront, "SymbolId_JacNetPictureFront");
            Dictionary.Add(SymbolId.JacNetPictureRear, "SymbolId_JacNetPictureRear");
            Dictionary.Add(SymbolId.JacStripeTwillPictureFront, "SymbolId_JacStripeTwillPictureFront");
            Dictionary.Add(SymbolId.JacStripeTwillPictureRear, "SymbolId_JacStripeTwillPictureRear");
            Dictionary.Add(SymbolId.JacReliefWithTransferPictureFront, "SymbolId_JacReliefWithTransferPictureFront");
            Dictionary.Add(SymbolId.JacReliefWithTransferPictureRear, "SymbolId_JacReliefWithTransferPictureRear");
            Dictionary.Add(SymbolId.JacPictureFrontAndRear, "SymbolId_JacPictureFrontAndRear");
            Dictionary.Add(SymbolId.JacTwillStitchPictureFront, "SymbolId_JacTwillStitchPictureFront");
            Dictionary.Add(SymbolId.JacTwillStitchPictureRear, "SymbolId_JacTwillStitchPictureRear");

            // Column Symbols
            Dictionary.Add(SymbolId.SkipColumn, "SymbolId_SkipColumn");
            // There are forty keys numbered jac01 to jac40, each name also carrying a character
            // token such as PERIOD or UPPERTEXT_A. They are separate keys from the SymbolAux
            // entries with the same tokens, so SymbolAux_PERIOD and Special_PERIOD_jac01 each need
            // their own line.
            Dictionary.Add(SymbolId.Special_PERIOD_jac01, "SymbolId_Special_PERIOD_jac01");
            Dictionary.Add(SymbolId.Special_UPPERTEXT_A_jac02, "SymbolId_Special_UPPERTEXT_A_jac02");
            Dictionary.Add(SymbolId.Special_UPPERTEXT_Y_jac03, "SymbolId_Special_UPPERTEXT_Y_jac03");
            Dictionary.Add(SymbolId.Special_UPPERTEXT_T_jac04, "SymbolId_Special_UPPERTEXT_T_jac04");
            Dictionary.Add(SymbolId.Special_ASTERISK_jac05, "SymbolId_Special_ASTERISK_jac05");
            Dictionary.Add(SymbolId.Special_UPPERTEXT_I_jac06, "SymbolId_Special_UPPERTEXT_I_jac06");
            Dictionary.Add(SymbolId.Special_PLUS_jac07, "SymbolId_Special_PLUS_jac07");
            Dictionary.Add(SymbolId.Special_UPPERTEXT_B_jac08, "SymbolId_Special_UPPERTEXT_B_jac08");
            Dictionary.Add(SymbolId.Special_UPPERTEXT_G_jac09, "SymbolId_Special_UPPERTEXT_G_jac09");
            Dictionary.Add(SymbolId.Special_UPPERTEXT_H_jac10, "SymbolId_Special_UPPERTEXT_H_jac10");
            Dictionary.Add(SymbolId.Special_UPPERTEXT_O_jac11, "SymbolId_Special_UPPERTEXT_O_jac11");
            Dictionary.Add(SymbolId.Special_UPPERTEXT_W_jac12, "SymbolId_Special_UPPERTEXT_W_jac12");
            Dictionary.Add(SymbolId.Special_UPPERTEXT_Z_jac13, "SymbolId_Special_UPPERTEXT_Z_jac13");
            Dictionary.Add(SymbolId.Special_UPPERTEXT_E_jac14, "SymbolId_Special_UPPERTEXT_E_jac14");
            Dictionary.Add(SymbolId.Special_UPPERTEXT_K_jac15, "SymbolId_Special_UPPERTEXT_K_jac15");
            Dictionary.Add(SymbolId.Special_UPPERTEXT_L_jac16, "SymbolId_Special_UPPERTEXT_L_jac16");
            Dictionary.Add(SymbolId.Special_UPPERTEXT_M_jac17, "SymbolId_Special_UPPERTEXT_M_jac17");
            Dictionary.Add(SymbolId.Special_UPPERTEXT_P_jac18, "SymbolId_Special_UPPERTEXT_P_jac18");
            Dictionary.Add(SymbolId.Special_UPPERTEXT_Q_jac19, "SymbolId_Special_UPPERTEXT_Q_jac19");
            Dictionary.Add(SymbolId.Special_LOWTEXT_A_jac20, "SymbolId_Special_LOWTEXT_A_jac20");
            Dictionary.Add(SymbolId.Special_LOWTEXT_Y_jac21, "SymbolId_Special_LOWTEXT_Y_jac21");
            Dictionary.Add(SymbolId.Special_LOWTEXT_T_jac22, "SymbolId_Special_LOWTEXT_T_jac22");
            Dictionary.Add(SymbolId.Special_LOWTEXT_I_jac23, "SymbolId_Special_LOWTEXT_I_jac23");
            Dictionary.Add(SymbolId.Special_LOWTEXT_B_jac24, "SymbolId_Special_LOWTEXT_B_jac24");
            Dictionary.Add(SymbolId.Special_LOWTEXT_G_jac25, "SymbolId_Special_LOWTEXT_G_jac25");
            Dictionary.Add(SymbolId.Special_LOWTEXT_H_jac26, "SymbolId_Special_LOWTEXT_H_jac26");
            Dictionary.Add(SymbolId.Special_LOWTEXT_O_jac27, "SymbolId_Special_LOWTEXT_O_jac27");
            Dictionary.Add(SymbolId.Special_LOWTEXT_W_jac28, "SymbolId_Special_LOWTEXT_W_jac28");
            Dictionary.Add(SymbolId.Special_LOWTEXT_Z_jac29, "SymbolId_Special_LOWTEXT_Z_jac29");
            Dictionary.Add(SymbolId.Special_LOWTEXT_E_jac30, "SymbolId_Special_LOWTEXT_E_jac30");
            Dictionary.Add(SymbolId.Special_LOWTEXT_K_jac31, "SymbolId_Special_LOWTEXT_K_jac31");
            Dictionary.Add(SymbolId.Special_LOWTEXT_L_jac32, "SymbolId_Special_LOWTEXT_L_jac32");
            Dictionary.Add(SymbolId.Special_LOWTEXT_M_jac33, "SymbolId_Special_LOWTEXT_M_jac33");
            Dictionary.Add(SymbolId.Special_LOWTEXT_P_jac34, "SymbolId_Special_LOWTEXT_P_jac34");
            Dictionary.Add(SymbolId.Special_LOWTEXT_Q_jac35, "SymbolId_Special_LOWTEXT_Q_jac35");
            Dictionary.Add(SymbolId.Special_MINUS_jac36, "SymbolId_Special_MINUS_jac36");
            Dictionary.Add(SymbolId.Special_EQUAL_jac37, "SymbolId_Special_EQUAL_jac37");
            Dictionary.Add(SymbolId.Special_UPPERTEXT_N_jac38, "SymbolId_Special_UPPERTEXT_N_jac38");
            Dictionary.Add(SymbolId.Special_UPPERTEXT_S_jac39, "SymbolId_Special_UPPERTEXT_S_jac39");
            Dictionary.Add(SymbolId.Special_UPPERTEXT_X_jac40, "SymbolId_Special_UPPERTEXT_X_jac40");

            // Shape columns
            Dictionary.Add(SymbolId.ReferenceColumn, "SymbolId_ReferenceColumn");
            // The shape column keys come in left and right pairs, and each string matches its
            // member name.
            Dictionary.Add(SymbolId.LeftShapeColumn, "SymbolId_LeftShapeColumn");
            Dictionary.Add(SymbolId.RightShapeColumn, "SymbolId_RightShapeColumn");
            Dictionary.Add(SymbolId.LeftShapePartColumn, "SymbolId_LeftShapePartColumn");
            Dictionary.Add(SymbolId.RightShapePartColumn, "SymbolId_RightShapePartColumn");
            // This plain AlternativeExcessWidth is its own key. It is distinct from
            // AlternativeExcessWidth1 to 9 and AlternativeExcessWidthN in the last group, and from
            // the loop-generated values that follow AlternativeExcessWidthN.
            Dictionary.Add(SymbolId.AlternativeExcessWidth, "SymbolId_AlternativeExcessWidth");
            Dictionary.Add(SymbolId.LeftPatternBorder, "SymbolId_LeftPatternBorder");
            Dictionary.Add(SymbolId.RightPatternBorder, "SymbolId_RightPatternBorder");
            // The ExcessWidth and ShapeExcessWidth families each have a plain form plus
            // FromLeftPatternColumn and FromRightPatternColumn forms, three keys apiece, with no
            // sharing of strings.
            Dictionary.Add(SymbolId.ExcessWidth, "SymbolId_ExcessWidth");
            Dictionary.Add(SymbolId.ExcessWidthFromLeftPatternColumn, "SymbolId_ExcessWidthFromLeftPatternColumn");
            Dictionary.Add(SymbolId.ExcessWidthFromRightPatternColumn, "SymbolId_ExcessWidthFromRightPatternColumn");
            Dictionary.Add(SymbolId.ShapeExcessWidth, "SymbolId_ShapeExcessWidth");
            Dictionary.Add(SymbolId.ShapeExcessWidthFromLeftPatternColumn, "SymbolId_ShapeExcessWidthFromLeftPatternColumn");
            Dictionary.Add(SymbolId.ShapeExcessWidthFromRightPatternColumn, "SymbolId_ShapeExcessWidthFromRightPatternColumn");
            Dictionary.Add(SymbolId.BorderProcessing, "SymbolId_BorderProcessing");

            // Jacquard
            Dictionary.Add(SymbolId.JacquardCa, "SymbolId_JacquardCa");
            // The transfer families here each have a plain form and L0 and L1 forms, so
            // ShapeTransfer, StructureTransfer and StructureTransferForbidden add three keys each.
            // Every one of those keys keeps its own suffixed string.
            Dictionary.Add(SymbolId.LayerFront, "SymbolId_LayerFront");
            Dictionary.Add(SymbolId.LayerBoth, "SymbolId_LayerBoth");
            Dictionary.Add(SymbolId.LayerRear, "SymbolId_LayerRear");
            Dictionary.Add(SymbolId.ShapeTransfer, "SymbolId_ShapeTransfer");
            Dictionary.Add(SymbolId.ShapeTransferL0, "SymbolId_ShapeTransferL0");
            Dictionary.Add(SymbolId.ShapeTransferL1, "SymbolId_ShapeTransferL1");
            Dictionary.Add(SymbolId.StructureTransfer, "SymbolId_StructureTransfer");
            Dictionary.Add(SymbolId.StructureTransferL0, "SymbolId_StructureTransferL0");
            Dictionary.Add(SymbolId.StructureTransferL1, "SymbolId_StructureTransferL1");
            Dictionary.Add(SymbolId.StructureTransferForbidden, "SymbolId_StructureTransferForbidden");
            Dictionary.Add(SymbolId.StructureTransferForbiddenL0, "SymbolId_StructureTransferForbiddenL0");
            Dictionary.Add(SymbolId.StructureTransferForbiddenL1, "SymbolId_StructureTransferForbiddenL1");
            Dictionary.Add(SymbolId.AutoTransfer, "SymbolId_AutoTransfer");

            // Other
            Dictionary.Add(SymbolId.DeleteAligningSymbols, "SymbolId_DeleteAligningSymbols");

            // Warp
            Dictionary.Add(SymbolId.WarpFrontClockWise, "SymbolId_WarpFrontClockWise");
            // The four warp keys cover front or rear with clockwise or counter-clockwise.
            Dictionary.Add(SymbolId.WarpFrontCounterClockWise, "SymbolId_WarpFrontCounterClockWise");
            Dictionary.Add(SymbolId.WarpRearCounterClockWise, "SymbolId_WarpRearCounterClockWise");
            Dictionary.Add(SymbolId.WarpRearClockWise, "SymbolId_WarpRearClockWise");

            // NoIncrement
            Dictionary.Add(SymbolId.RefNoIncrement0, "SymbolId_RefNoIncrement0");
            // The NoIncrement run has Ref and Add families, each with plain, L0 and L1 forms
            // numbered 0 to 2, which is 2 × 9 = 18 keys. The four Layer keys follow, for 22
            // entries in all. These members are distinct from the RefNo and AddNo bases used by
            // the loop under Others.
            Dictionary.Add(SymbolId.RefNoIncrement1, "SymbolId_RefNoIncrement1");
            Dictionary.Add(SymbolId.RefNoIncrement2, "SymbolId_RefNoIncrement2");
            Dictionary.Add(SymbolId.RefNoIncrementL0_0, "SymbolId_RefNoIncrementL0_0");
            Dictionary.Add(SymbolId.RefNoIncrementL0_1, "SymbolId_RefNoIncrementL0_1");
            Dictionary.Add(SymbolId.RefNoIncrementL0_2, "SymbolId_RefNoIncrementL0_2");
            Dictionary.Add(SymbolId.RefNoIncrementL1_0, "SymbolId_RefNoIncrementL1_0");
            Dictionary.Add(SymbolId.RefNoIncrementL1_1, "SymbolId_RefNoIncrementL1_1");
            Dictionary.Add(SymbolId.RefNoIncrementL1_2, "SymbolId_RefNoIncrementL1_2");
            Dictionary.Add(SymbolId.AddNoIncrement0, "SymbolId_AddNoIncrement0");
            Dictionary.Add(SymbolId.AddNoIncrement1, "SymbolId_AddNoIncrement1");
            Dictionary.Add(SymbolId.AddNoIncrement2, "SymbolId_AddNoIncrement2");
            Dictionary.Add(SymbolId.AddNoIncrementL0_0, "SymbolId_AddNoIncrementL0_0");
            Dictionary.Add(SymbolId.AddNoIncrementL0_1, "SymbolId_AddNoIncrementL0_1");
            Dictionary.Add(SymbolId.AddNoIncrementL0_2, "SymbolId_AddNoIncrementL0_2");
            Dictionary.Add(SymbolId.AddNoIncrementL1_0, "SymbolId_AddNoIncrementL1_0");
            Dictionary.Add(SymbolId.AddNoIncrementL1_1, "SymbolId_AddNoIncrementL1_1");
            Dictionary.Add(SymbolId.AddNoIncrementL1_2, "SymbolId_AddNoIncrementL1_2");
            Dictionary.Add(SymbolId.RefNoIncrementLayerL0, "SymbolId_RefNoIncrementLayerL0");
            Dictionary.Add(SymbolId.RefNoIncrementLayerL1, "SymbolId_RefNoIncrementLayerL1");
            Dictionary.Add(SymbolId.AddNoIncrementLayerL0, "SymbolId_AddNoIncrementLayerL0");
            Dictionary.Add(SymbolId.AddNoIncrementLayerL1, "SymbolId_AddNoIncrementLayerL1");

            // RefNo
            Dictionary.Add(SymbolId.RefNo0, "SymbolId_RefNo0");
            // RefNo runs from 0 to 20 here, 21 entries, while the AddNo group below starts at 1.
            // The loop under Others uses RefNo0 and AddNo0 as its bases and starts its offset at
            // 21, so it does not itself produce offsets 0 to 20 from either base.
            Dictionary.Add(SymbolId.RefNo1, "SymbolId_RefNo1");
            Dictionary.Add(SymbolId.RefNo2, "SymbolId_RefNo2");
            Dictionary.Add(SymbolId.RefNo3, "SymbolId_RefNo3");
            Dictionary.Add(SymbolId.RefNo4, "SymbolId_RefNo4");
            Dictionary.Add(SymbolId.RefNo5, "SymbolId_RefNo5");
            Dictionary.Add(SymbolId.RefNo6, "SymbolId_RefNo6");
            Dictionary.Add(SymbolId.RefNo7, "SymbolId_RefNo7");
            Dictionary.Add(SymbolId.RefNo8, "SymbolId_RefNo8");
            Dictionary.Add(SymbolId.RefNo9, "SymbolId_RefNo9");
            Dictionary.Add(SymbolId.RefNo10, "SymbolId_RefNo10");
            Dictionary.Add(SymbolId.RefNo11, "SymbolId_RefNo11");
            Dictionary.Add(SymbolId.RefNo12, "SymbolId_RefNo12");
            Dictionary.Add(SymbolId.RefNo13, "SymbolId_RefNo13");
            Dictionary.Add(SymbolId.RefNo14, "SymbolId_RefNo14");
            Dictionary.Add(SymbolId.RefNo15, "SymbolId_RefNo15");
            Dictionary.Add(SymbolId.RefNo16, "SymbolId_RefNo16");
            Dictionary.Add(SymbolId.RefNo17, "SymbolId_RefNo17");
            Dictionary.Add(SymbolId.RefNo18, "SymbolId_RefNo18");
            Dictionary.Add(SymbolId.RefNo19, "SymbolId_RefNo19");
            Dictionary.Add(SymbolId.RefNo20, "SymbolId_RefNo20");

            // AddNo
            Dictionary.Add(SymbolId.AddNo1, "SymbolId_AddNo1");
            // There are twenty AddNo keys, 1 to 20, each string matching its member name. These
            // strings are reused by the AddNoL0 and AddNoL1 groups further down.
            Dictionary.Add(SymbolId.AddNo2, "SymbolId_AddNo2");
            Dictionary.Add(SymbolId.AddNo3, "SymbolId_AddNo3");
            Dictionary.Add(SymbolId.AddNo4, "SymbolId_AddNo4");
            Dictionary.Add(SymbolId.AddNo5, "SymbolId_AddNo5");
            Dictionary.Add(SymbolId.AddNo6, "SymbolId_AddNo6");
            Dictionary.Add(SymbolId.AddNo7, "SymbolId_AddNo7");
            Dictionary.Add(SymbolId.AddNo8, "SymbolId_AddNo8");
            Dictionary.Add(SymbolId.AddNo9, "SymbolId_AddNo9");
            Dictionary.Add(SymbolId.AddNo10, "SymbolId_AddNo10");
            Dictionary.Add(SymbolId.AddNo11, "SymbolId_AddNo11");
            Dictionary.Add(SymbolId.AddNo12, "SymbolId_AddNo12");
            Dictionary.Add(SymbolId.AddNo13, "SymbolId_AddNo13");
            Dictionary.Add(SymbolId.AddNo14, "SymbolId_AddNo14");
            Dictionary.Add(SymbolId.AddNo15, "SymbolId_AddNo15");
            Dictionary.Add(SymbolId.AddNo16, "SymbolId_AddNo16");
            Dictionary.Add(SymbolId.AddNo17, "SymbolId_AddNo17");
            Dictionary.Add(SymbolId.AddNo18, "SymbolId_AddNo18");
            Dictionary.Add(SymbolId.AddNo19, "SymbolId_AddNo19");
            Dictionary.Add(SymbolId.AddNo20, "SymbolId_AddNo20");

            // RefNoL0
            Dictionary.Add(SymbolId.RefNoL0_1, "SymbolId_RefNoL0_1");
            // The RefNoL0 and RefNoL1 groups each list members 1 to 20 and keep their own suffixed
            // strings. In that they differ from the layered AddNo groups, which reuse the plain
            // AddNo text.
            Dictionary.Add(SymbolId.RefNoL0_2, "SymbolId_RefNoL0_2");
            Dictionary.Add(SymbolId.RefNoL0_3, "SymbolId_RefNoL0_3");
            Dictionary.Add(SymbolId.RefNoL0_4, "SymbolId_RefNoL0_4");
            Dictionary.Add(SymbolId.RefNoL0_5, "SymbolId_RefNoL0_5");
            Dictionary.Add(SymbolId.RefNoL0_6, "SymbolId_RefNoL0_6");
            Dictionary.Add(SymbolId.RefNoL0_7, "SymbolId_RefNoL0_7");
            Dictionary.Add(SymbolId.RefNoL0_8, "SymbolId_RefNoL0_8");
            Dictionary.Add(SymbolId.RefNoL0_9, "SymbolId_RefNoL0_9");
            Dictionary.Add(SymbolId.RefNoL0_10, "SymbolId_RefNoL0_10");
            Dictionary.Add(SymbolId.RefNoL0_11, "SymbolId_RefNoL0_11");
            Dictionary.Add(SymbolId.RefNoL0_12, "SymbolId_RefNoL0_12");
            Dictionary.Add(SymbolId.RefNoL0_13, "SymbolId_RefNoL0_13");
            Dictionary.Add(SymbolId.RefNoL0_14, "SymbolId_RefNoL0_14");
            Dictionary.Add(SymbolId.RefNoL0_15, "SymbolId_RefNoL0_15");
            Dictionary.Add(SymbolId.RefNoL0_16, "SymbolId_RefNoL0_16");
            Dictionary.Add(SymbolId.RefNoL0_17, "SymbolId_RefNoL0_17");
            Dictionary.Add(SymbolId.RefNoL0_18, "SymbolId_RefNoL0_18");
            Dictionary.Add(SymbolId.RefNoL0_19, "SymbolId_RefNoL0_19");
            Dictionary.Add(SymbolId.RefNoL0_20, "SymbolId_RefNoL0_20");

            // RefNoL1
            Dictionary.Add(SymbolId.RefNoL1_1, "SymbolId_RefNoL1_1");
            Dictionary.Add(SymbolId.RefNoL1_2, "SymbolId_RefNoL1_2");
            Dictionary.Add(SymbolId.RefNoL1_3, "SymbolId_RefNoL1_3");
            Dictionary.Add(SymbolId.RefNoL1_4, "SymbolId_RefNoL1_4");
            Dictionary.Add(SymbolId.RefNoL1_5, "SymbolId_RefNoL1_5");
            Dictionary.Add(SymbolId.RefNoL1_6, "SymbolId_RefNoL1_6");
            Dictionary.Add(SymbolId.RefNoL1_7, "SymbolId_RefNoL1_7");
            Dictionary.Add(SymbolId.RefNoL1_8, "SymbolId_RefNoL1_8");
            Dictionary.Add(SymbolId.RefNoL1_9, "SymbolId_RefNoL1_9");
            Dictionary.Add(SymbolId.RefNoL1_10, "SymbolId_RefNoL1_10");
            Dictionary.Add(SymbolId.RefNoL1_11, "SymbolId_RefNoL1_11");
            Dictionary.Add(SymbolId.RefNoL1_12, "SymbolId_RefNoL1_12");
            Dictionary.Add(SymbolId.RefNoL1_13, "SymbolId_RefNoL1_13");
            Dictionary.Add(SymbolId.RefNoL1_14, "SymbolId_RefNoL1_14");
            Dictionary.Add(SymbolId.RefNoL1_15, "SymbolId_RefNoL1_15");
            Dictionary.Add(SymbolId.RefNoL1_16, "SymbolId_RefNoL1_16");
            Dictionary.Add(SymbolId.RefNoL1_17, "SymbolId_RefNoL1_17");
            Dictionary.Add(SymbolId.RefNoL1_18, "SymbolId_RefNoL1_18");
            Dictionary.Add(SymbolId.RefNoL1_19, "SymbolId_RefNoL1_19");
            Dictionary.Add(SymbolId.RefNoL1_20, "SymbolId_RefNoL1_20");

            // AddNoL1
            Dictionary.Add(SymbolId.AddNoL1_1, "SymbolId_AddNo1");
            // Each key is an AddNoL1 member, but its value is the plain AddNo string with the same
            // number; for example, AddNoL1_3 gets "SymbolId_AddNo3". A string lookup therefore
            // returns the same text for AddNo3, AddNoL0_3 and AddNoL1_3, even though all three are
            // distinct keys.
            Dictionary.Add(SymbolId.AddNoL1_2, "SymbolId_AddNo2");
            Dictionary.Add(SymbolId.AddNoL1_3, "SymbolId_AddNo3");
            Dictionary.Add(SymbolId.AddNoL1_4, "SymbolId_AddNo4");
            Dictionary.Add(SymbolId.AddNoL1_5, "SymbolId_AddNo5");
            Dictionary.Add(SymbolId.AddNoL1_6, "SymbolId_AddNo6");
            Dictionary.Add(SymbolId.AddNoL1_7, "SymbolId_AddNo7");
            Dictionary.Add(SymbolId.AddNoL1_8, "SymbolId_AddNo8");
            Dictionary.Add(SymbolId.AddNoL1_9, "SymbolId_AddNo9");
            Dictionary.Add(SymbolId.AddNoL1_10, "SymbolId_AddNo10");
            Dictionary.Add(SymbolId.AddNoL1_11, "SymbolId_AddNo11");
            Dictionary.Add(SymbolId.AddNoL1_12, "SymbolId_AddNo12");
            Dictionary.Add(SymbolId.AddNoL1_13, "SymbolId_AddNo13");
            Dictionary.Add(SymbolId.AddNoL1_14, "SymbolId_AddNo14");
            Dictionary.Add(SymbolId.AddNoL1_15, "SymbolId_AddNo15");
            Dictionary.Add(SymbolId.AddNoL1_16, "SymbolId_AddNo16");
            Dictionary.Add(SymbolId.AddNoL1_17, "SymbolId_AddNo17");
            Dictionary.Add(SymbolId.AddNoL1_18, "SymbolId_AddNo18");
            Dictionary.Add(SymbolId.AddNoL1_19, "SymbolId_AddNo19");
            Dictionary.Add(SymbolId.AddNoL1_20, "SymbolId_AddNo20");

            // AddNoL0
            Dictionary.Add(SymbolId.AddNoL0_1, "SymbolId_AddNo1");
            // AddNoL0 follows the same pattern as AddNoL1: keys 1 to 20, each mapped to the plain
            // AddNo string with the matching number.
            Dictionary.Add(SymbolId.AddNoL0_2, "SymbolId_AddNo2");
            Dictionary.Add(SymbolId.AddNoL0_3, "SymbolId_AddNo3");
            Dictionary.Add(SymbolId.AddNoL0_4, "SymbolId_AddNo4");
            Dictionary.Add(SymbolId.AddNoL0_5, "SymbolId_AddNo5");
            Dictionary.Add(SymbolId.AddNoL0_6, "SymbolId_AddNo6");
            Dictionary.Add(SymbolId.AddNoL0_7, "SymbolId_AddNo7");
            Dictionary.Add(SymbolId.AddNoL0_8, "SymbolId_AddNo8");
            Dictionary.Add(SymbolId.AddNoL0_9, "SymbolId_AddNo9");
            Dictionary.Add(SymbolId.AddNoL0_10, "SymbolId_AddNo10");
            Dictionary.Add(SymbolId.AddNoL0_11, "SymbolId_AddNo11");
            Dictionary.Add(SymbolId.AddNoL0_12, "SymbolId_AddNo12");
            Dictionary.Add(SymbolId.AddNoL0_13, "SymbolId_AddNo13");
            Dictionary.Add(SymbolId.AddNoL0_14, "SymbolId_AddNo14");
            Dictionary.Add(SymbolId.AddNoL0_15, "SymbolId_AddNo15");
            Dictionary.Add(SymbolId.AddNoL0_16, "SymbolId_AddNo16");
            Dictionary.Add(SymbolId.AddNoL0_17, "SymbolId_AddNo17");
            Dictionary.Add(SymbolId.AddNoL0_18, "SymbolId_AddNo18");
            Dictionary.Add(SymbolId.AddNoL0_19, "SymbolId_AddNo19");
            Dictionary.Add(SymbolId.AddNoL0_20, "SymbolId_AddNo20");

            // Shapes
            Dictionary.Add(SymbolId.Shape4000, "SymbolId_Shape4000");
            // The shape keys each stand alone and have strings matching their names. The suspend
            // and align entries come in inside and outside pairs.
            Dictionary.Add(SymbolId.ShapeOutside, "SymbolId_ShapeOutside");
            Dictionary.Add(SymbolId.ShapeSuspendDownInside, "SymbolId_ShapeSuspendDownInside");
            Dictionary.Add(SymbolId.ShapeSuspendDownOutside, "SymbolId_ShapeSuspendDownOutside");
            Dictionary.Add(SymbolId.ShapeSuspendUpInside, "SymbolId_ShapeSuspendUpInside");
            Dictionary.Add(SymbolId.ShapeSuspendUpOutside, "SymbolId_ShapeSuspendUpOutside");
            Dictionary.Add(SymbolId.ShapeAlignToLeftOutside, "SymbolId_ShapeAlignToLeftOutside");
            Dictionary.Add(SymbolId.ShapeAlignToRightOutside, "SymbolId_ShapeAlignToRightOutside");
            Dictionary.Add(SymbolId.ShapeAlignToLeftInside, "SymbolId_ShapeAlignToLeftInside");
            Dictionary.Add(SymbolId.ShapeAlignToRightInside, "SymbolId_ShapeAlignToRightInside");
            Dictionary.Add(SymbolId.ShapeGore, "SymbolId_ShapeGore");

            // Others
            for (ushort i = 21; i < 1000; ++i)
            {
                // For each offset i from 21 to 999, which is 979 values, the loop body adds one
                // key past each of six bases, 5,874 keys in all. For example, i = 21 adds each of
                // RefNo0, RefNoL0_0, RefNoL1_0, AddNo0, AddNoL0_0 and AddNoL1_0 plus 21, and i =
                // 1000 ends the loop. The six ranges, each 979 wide, must not overlap one another
                // or any explicit key, because the first repeated value throws and aborts type
                // initialization.
                Dictionary.Add((SymbolId)(SymbolId.RefNo0 + i), "SymbolId_RefNo0");
                // The base members ending in _0 serve here only as the starting point of the
                // arithmetic, and their strings are the shared values for the whole run. The loop
                // never adds offset 0 of any base.
                Dictionary.Add((SymbolId)(SymbolId.RefNoL0_0 + i), "SymbolId_RefNoL0_0");
                Dictionary.Add((SymbolId)(SymbolId.RefNoL1_0 + i), "SymbolId_RefNoL1_0");
                // All three AddNo bases, plain, L0 and L1, share the single string
                // "SymbolId_AddNo0" for their loop keys. This matches how the named AddNoL0 and
                // AddNoL1 lines reuse the plain AddNo strings.
                Dictionary.Add((SymbolId)(SymbolId.AddNo0 + i), "SymbolId_AddNo0");
                Dictionary.Add((SymbolId)(SymbolId.AddNoL0_0 + i), "SymbolId_AddNo0");
                Dictionary.Add((SymbolId)(SymbolId.AddNoL1_0 + i), "SymbolId_AddNo0");
            }

            // CA form piece numbers
            Dictionary.Add(SymbolId.CaFormPieceNo0, "SymbolId_CaFormPieceNo0");
            // There are thirty-two keys, 0 to 31, each with its own string. No loop extends this
            // run, so a value computed as CaFormPieceNo0 plus an offset above 31 is not a key
            // unless it coincides with some other entry.
            Dictionary.Add(SymbolId.CaFormPieceNo1, "SymbolId_CaFormPieceNo1");
            Dictionary.Add(SymbolId.CaFormPieceNo2, "SymbolId_CaFormPieceNo2");
            Dictionary.Add(SymbolId.CaFormPieceNo3, "SymbolId_CaFormPieceNo3");
            Dictionary.Add(SymbolId.CaFormPieceNo4, "SymbolId_CaFormPieceNo4");
            Dictionary.Add(SymbolId.CaFormPieceNo5, "SymbolId_CaFormPieceNo5");
            Dictionary.Add(SymbolId.CaFormPieceNo6, "SymbolId_CaFormPieceNo6");
            Dictionary.Add(SymbolId.CaFormPieceNo7, "SymbolId_CaFormPieceNo7");
            Dictionary.Add(SymbolId.CaFormPieceNo8, "SymbolId_CaFormPieceNo8");
            Dictionary.Add(SymbolId.CaFormPieceNo9, "SymbolId_CaFormPieceNo9");
            Dictionary.Add(SymbolId.CaFormPieceNo10, "SymbolId_CaFormPieceNo10");
            Dictionary.Add(SymbolId.CaFormPieceNo11, "SymbolId_CaFormPieceNo11");
            Dictionary.Add(SymbolId.CaFormPieceNo12, "SymbolId_CaFormPieceNo12");
            Dictionary.Add(SymbolId.CaFormPieceNo13, "SymbolId_CaFormPieceNo13");
            Dictionary.Add(SymbolId.CaFormPieceNo14, "SymbolId_CaFormPieceNo14");
            Dictionary.Add(SymbolId.CaFormPieceNo15, "SymbolId_CaFormPieceNo15");
            Dictionary.Add(SymbolId.CaFormPieceNo16, "SymbolId_CaFormPieceNo16");
            Dictionary.Add(SymbolId.CaFormPieceNo17, "SymbolId_CaFormPieceNo17");
            Dictionary.Add(SymbolId.CaFormPieceNo18, "SymbolId_CaFormPieceNo18");
            Dictionary.Add(SymbolId.CaFormPieceNo19, "SymbolId_CaFormPieceNo19");
            Dictionary.Add(SymbolId.CaFormPieceNo20, "SymbolId_CaFormPieceNo20");
            Dictionary.Add(SymbolId.CaFormPieceNo21, "SymbolId_CaFormPieceNo21");
            Dictionary.Add(SymbolId.CaFormPieceNo22, "SymbolId_CaFormPieceNo22");
            Dictionary.Add(SymbolId.CaFormPieceNo23, "SymbolId_CaFormPieceNo23");
            Dictionary.Add(SymbolId.CaFormPieceNo24, "SymbolId_CaFormPieceNo24");
            Dictionary.Add(SymbolId.CaFormPieceNo25, "SymbolId_CaFormPieceNo25");
            Dictionary.Add(SymbolId.CaFormPieceNo26, "SymbolId_CaFormPieceNo26");
            Dictionary.Add(SymbolId.CaFormPieceNo27, "SymbolId_CaFormPieceNo27");
            Dictionary.Add(SymbolId.CaFormPieceNo28, "SymbolId_CaFormPieceNo28");
            Dictionary.Add(SymbolId.CaFormPieceNo29, "SymbolId_CaFormPieceNo29");
            Dictionary.Add(SymbolId.CaFormPieceNo30, "SymbolId_CaFormPieceNo30");
            Dictionary.Add(SymbolId.CaFormPieceNo31, "SymbolId_CaFormPieceNo31");

            // Alternative excess widths
            Dictionary.Add(SymbolId.AlternativeExcessWidth1, "SymbolId_AlternativeExcessWidth1");
            // AlternativeExcessWidth1 to 9 and AlternativeExcessWidthN are listed by name, each
            // with its own string. These keys are separate from the plain AlternativeExcessWidth
            // in the Shape columns group.
            Dictionary.Add(SymbolId.AlternativeExcessWidth2, "SymbolId_AlternativeExcessWidth2");
            Dictionary.Add(SymbolId.AlternativeExcessWidth3, "SymbolId_AlternativeExcessWidth3");
            Dictionary.Add(SymbolId.AlternativeExcessWidth4, "SymbolId_AlternativeExcessWidth4");
            Dictionary.Add(SymbolId.AlternativeExcessWidth5, "SymbolId_AlternativeExcessWidth5");
            Dictionary.Add(SymbolId.AlternativeExcessWidth6, "SymbolId_AlternativeExcessWidth6");
            Dictionary.Add(SymbolId.AlternativeExcessWidth7, "SymbolId_AlternativeExcessWidth7");
            Dictionary.Add(SymbolId.AlternativeExcessWidth8, "SymbolId_AlternativeExcessWidth8");
            Dictionary.Add(SymbolId.AlternativeExcessWidth9, "SymbolId_AlternativeExcessWidth9");
            Dictionary.Add(SymbolId.AlternativeExcessWidthN, "SymbolId_AlternativeExcessWidthN");
            // The counter starts at 10, not 1 as in the RepetitionWidthN loop, so this adds
            // AlternativeExcessWidthN+10 through AlternativeExcessWidthN+99, 90 keys, all mapped
            // to the N string. For example, i = 10 gives N+10, i = 99 gives N+99, and i = 100 ends
            // the loop. Offsets 1 to 9 from N are not generated here, and none of the 90 values
            // may equal a key added earlier in this constructor.
            for (ushort i = 10; i < 100; ++i)
                Dictionary.Add((SymbolId)(SymbolId.AlternativeExcessWidthN + i), "SymbolId_AlternativeExcessWidthN");
        }
    }
}
