/*
 * Assigns each yarn carrier area of an order's pattern spans to a track and position of the
 * machine's yarn carriers. It then writes the chosen carrier keys back into needle data and into
 * the carrier, technic colour, multisystem and plating tables. Run is the main path:
 * FindTrackInformations fills the track fields, CreateSortedYcAreas builds working copies,
 * restriction matrices are built, and CalculateTrackAssignment is called with ever looser
 * IgnoreRule values until its DLX exact cover succeeds. Check runs one loose assignment on rebuilt
 * spans plus table checks. Both share S and the track fields, and both release sorted areas in
 * finally.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Data.PatternData.Machine;
using System.Runtime.InteropServices;
using System.Linq.Expressions;
using System.Diagnostics;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Business;
using Phx.Components.Technic.Messages;
using Phx.Components.Technic.YarnAreaCalculator;
using Phx.Components.Technic.YarnCarrierTrackAssignmentM1;
using Phx.Components.Infrastructure.Algorithms.Combinatorics;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Holds per-order data read in the constructor plus track layout fields that Run and Check
    /// both overwrite through FindTrackInformations, so calls on one instance must not overlap; S
    /// also stays between calls and is reused by Check.
    /// </summary>
    internal class FDFTrackAssignmentCalculation
    {
        /// <summary>
        /// The main colour numbers of the yarn carrier and magazine colour ranges, as
        /// <see cref="ColorTableKeyExtension"/> gives them: yarn carrier colours 65-128 (64
        /// carriers, four per track), magazine colours 129-168.
        /// </summary>
        internal enum Key
        {
            /// <summary>No colour (<see cref="Key16.Empty"/>).</summary>
            Empty = 0,
            /// <summary>
            /// Subtracting FirstYarnCarrier gives the zero-based carrier index used everywhere as a
            /// bit position and as track * 4 + column; for example key 78 gives index 13, which is
            /// track 3, column 1, and bit 13 of the valid-carrier mask.
            /// </summary>
            FirstYarnCarrier = 65,
            LastYarnCarrier = 128,
            FirstMagazin = 129,
            LastMagazin = 168,
        }

        /// <summary>
        /// Status returned by Valid4ElementSets64.CreateFromRestrictions and switched on in
        /// CalculateTrackAssignment: values 5 to 8 add a message, set zOrderIgnored and fail, 9 and
        /// 10 add a message and fail, and every other value lets the cover search go on.
        /// </summary>
        public enum TrackAssignmentStatusMessageID
        {
            TrackAssignmentSuccessfull = 0,

            TrackAssignmentZCheckOk = 1,

            TrackAssignmentToManyYarnCarriers = 2,
            TrackAssignmentNotPossibleNoCoverageOfTracksPossible = 3,
            TrackAssignmentNoZOrderFound = 4,

            TrackAssignmentNoZOrderPossibleOnlyCirclesExist = 5,
            TrackAssignmentNoZOrderPossibleAtLeastOneCircleExists = 6,
            TrackAssignmentNoZOrderPossibleToManyZLayersRequired = 7,
            TrackAssignmentNoZOrderPossibleZOrderConflictsWithFixedTracks = 8,
            TrackAssignmentNoZOrderPossibleYarnCarrierFixedToNonExistentTrack = 9,
            TrackAssignmentNoZOrderPossibleToManyYarnCarriersFixedOnSameTrack = 10,
        }

        // structures used to calculate a yc assignment

        // table which rules are disabled
        private static bool[] ignoreTechnic = new bool[] { false, false, true, true, true, true };
        /// <summary>
        /// Indexed by (int)IgnoreRule like ignoreTechnic above, so all three tables need exactly
        /// one entry per rule in declaration order. True here, for rules 2 and 5, means a dropped
        /// technic preset still keeps its left or right border as a unary restriction in
        /// FindFixedTracksColumnesAndDepthOrder.
        /// </summary>
        private static bool[] keepTechnicSide = new bool[] { false, false, true, false, false, true };
        /// <summary>
        /// True for rules 1 to 4: CalculateTrackAssignment then clears useUsersPreferedYCSide,
        /// which is passed as doZorder, so CalculateZOrder is skipped and no smaller/larger masks
        /// are built.
        /// </summary>
        private static bool[] ignoreZOrder = new bool[] { false, true, true, true, true, false };

        /// <summary>
        /// Relaxation levels tried from the lowest value upward by the rule loop in Run; the first
        /// level that yields an assignment wins and every level above IgnoreNothing adds a notice.
        /// IgnoreEverything still ends as a failure there, because it only proves that some cover
        /// exists.
        /// </summary>
        private enum IgnoreRule
        {
            IgnoreNothing = 0,
            IgnoreZOrder = 1,
            IgnoreTechnicPresetKeepLeftRightRestrictions = 2,
            IgnoreTechnicPreset = 3,
            IgnoreEverything = 4,
            /// <summary>
            /// Used by the probing calls before the rule loop: ignoreTechnic drops technic presets,
            /// keepTechnicSide keeps their sides and ignoreZOrder is false, so z-order problems
            /// show up.
            /// </summary>
            IgnoreEverythingExceptZOrderAndYcPreset = 5
        }

        /// <summary>
        /// Source of the recolor state, single patterns and tables that are read and written;
        /// fancyMode and secureYarnInsertion are copied from it once and never change afterwards.
        /// </summary>
        private readonly IOrderData order;
        private readonly FancyStitchMode fancyMode;
        /// <summary>
        /// When true, Run builds a YcAssignmentArgyleSecureYarnInsertion helper whose intarsia
        /// track proposals CalculateTrackAssignment may apply.
        /// </summary>
        private readonly bool secureYarnInsertion;

        /// <summary>
        /// Needle count of the recolor state; (numCols + 1) / 2 is passed to every
        /// BuildRestrictionMatrix call, for example 201 needles give 101 and 200 give 100.
        /// </summary>
        private readonly int numCols;

        /// <summary>
        /// Span data of the order: Run assigns its argument after the track check, Check creates it
        /// when still null and otherwise reuses it with new pattern spans.
        /// </summary>
        private SpansOfOrder S;

        /// <summary>
        /// Built once from the order's track table; SetBlockedPositions asks it which side of each
        /// track is locked.
        /// </summary>
        private YarnCarrierTrackInformation ycTrackInfo;

        /// <summary>
        /// Defaults to 12 and is replaced by the gauge's value only when machine data exists and a
        /// gauge element with its id is found.
        /// </summary>
        private float needlesPerInch;

        /// <summary>
        /// Number of carriers valid for the current machine; more sorted yc areas than this can
        /// never all be placed, which both Run and CalculateTrackAssignment test.
        /// </summary>
        private int numYcsTotal;

        /// <summary>
        /// Highest Track number among valid carriers; table tracks are numbered from 1, while
        /// arrays here use 0 to numTracks - 1.
        /// </summary>
        private int numTracks;
        /// <summary>
        /// Positions per track derived from the common base position range in
        /// CheckValidYarnCarriers, for example a range of -2..2 gives 4 and 1..2 gives 2.
        /// </summary>
        private int numPositionsPerTrack;
        /// <summary>
        /// Smallest base position of the first track's range; CalculateLeftSideInfos turns it into
        /// the left-side table and the column shift used when keys are written.
        /// </summary>
        private int minPosAllTracks;

        /// <summary>
        /// Reads everything it needs from order at once; RecolorSlimState is dereferenced here for
        /// the needle count and machine data, so it has to be present.
        /// </summary>
        public FDFTrackAssignmentCalculation(IOrderData order)
        {
            this.order = order;
            this.secureYarnInsertion = false;
            // this.fancyMode = FancyStitchMode.Float; (other version: FancyStitchMode holds no Float)
            this.secureYarnInsertion = order.IsRecolorSecureYarnInsertion;
            this.fancyMode = order.RecolorFancyMode;


            // Needle count is taken from the recolor state, not from the design state.
            numCols = this.order.RecolorSlimState.NrOfNeedles;
            ycTrackInfo = new YarnCarrierTrackInformation(order.TableYcTrack);


            // The default stays whenever machine data or a matching gauge element cannot be found.
            needlesPerInch = 12;
            IMachineData machineData = this.order.RecolorSlimState.FindMachineData();
            if (machineData != null)
            {
                // Finds the gauge element whose Id equals the machine's gauge id; FirstOrDefault
                // yields null when none matches.
                GaugeElement element = GaugeDefinition.GaugeElements.FirstOrDefault(r => r.Id == machineData.Attrib.Gauges.GaugeId);
                if (element != null)
                {
                    needlesPerInch = (float)element.NeedlesPerInch;
                }
            }

            // NumberOfBitsSet.DoInit runs in the constructor, so it has happened before any Run or
            // Check on this instance.
            NumberOfBitsSet.DoInit();
        }

        /// <summary>
        /// Returns Ok on success, FailedDisableEdit for an unsupported track layout or when a
        /// message with code 190 arises in the duplicate check, and FailedEnableEdit for all other
        /// failures. YcColorPerYcAreaFromYCACalculation holds one carrier or magazine key per yc
        /// area or is null; writeOnlyTechnikAndRecognized limits which areas receive keys;
        /// initialisieren suppresses the too-many message and is passed to write-back.
        /// </summary>
        public RecolorStatus Run(List<EvidenceMessage> messages, SpansOfOrder spansOfOrder, int[] YcColorPerYcAreaFromYCACalculation, bool writeOnlyTechnikAndRecognized, bool initialisieren)
        {
            int i;
            // The index into this array matches the index into S.SpansOfSinglePattern;
            // RowIndexsInRecolorSlimState of each entry turns span rows into recolor-state rows
            // for message rectangles.
            ISinglePatternData[] rowIndexToIndicesInRecolorSlimState = this.order.OrderedSinglePatterns.ToArray();
            int numPatterns = rowIndexToIndicesInRecolorSlimState.Length;

            // Remembers each area's current key before it is overwritten; the write-back steps and
            // UpdateYarnAreaPolygons later find an entry's new key by matching this old key, and
            // the finally block empties it again.
            foreach (YcArea area in spansOfOrder.YcAreas)
            {
                area.oldYcOrMagazinKey = area.ycOrMagazinKey;
            }

            // The recolor table is used whenever a recolor state exists; the order's plain table
            // serves only as the alternative.
            ITableRefYc ycTable;
            if (this.order.RecolorSlimState != null)
            {
                ycTable = this.order.RecolorSlimState.TableYcRecolor;
            }
            else
            {
                ycTable = this.order.TableYc;
            }

            bool leftRightSideRestrictionsAllowed;
            ulong maskOfValidYarnCarriers;
            (int, int)[] posRangePerTrack;
            bool ok;
            // Fills numTracks, numPositionsPerTrack, numYcsTotal and minPosAllTracks plus the
            // valid-carrier mask and per-track ranges; every later step that sizes arrays by
            // tracks or positions depends on this call.
            FindTrackInformations(ycTable, messages, out leftRightSideRestrictionsAllowed, out maskOfValidYarnCarriers, out this.numTracks, out this.numPositionsPerTrack, out this.numYcsTotal, out this.minPosAllTracks, out posRangePerTrack, out ok);

            if (!ok)
            {
                // The unsupported-layout message was already added inside FindTrackInformations.
                return RecolorStatus.FailedDisableEdit;
            }

            // S is assigned before the try so that the finally block can always release its sorted
            // copies.
            this.S = spansOfOrder;
            try
            {
                for (int row = 0; row < numPatterns; row++)
                {
                    // Knit-in and knit-out data is created for each pattern before substitution
                    // and sorting work on the areas.
                    YarnColorAndCarrierUtils.CreateKnitInAndOut(S.SpansOfSinglePattern[row], row, S.ColorFactory, S);
                }

                // Copies each technic colour's assigned carrier key into its yc area;
                // CreateSortedYcAreas sorts by this value for areas without an old key.
                SetAssignedYarnCarriersForAllTechniccolors(S);

                // SubstituteIndex -1 marks every area as independent before the substitution calls
                // below mark areas that share another area's carrier.
                foreach (YcArea area in S.YcAreas)
                {
                    area.SubstituteIndex = -1;
                }

                S.SubstituteYCColorByTechnicColor();

                // Builds one preset per yc area from the previous calculation. A preset becomes -1
                // when it equals any area's design colour, or when it is a carrier key in 65..128
                // whose bit in the valid mask is clear; other values, including magazine keys and
                // 0, stay. For example 70 with bit 5 clear becomes -1 while 130 stays 130. Areas
                // beyond the input array get -1.
                int[] technicColorPresets = null;
                if (YcColorPerYcAreaFromYCACalculation != null)
                {
                    technicColorPresets = new int[S.YcAreas.Count];
                    for (i = 0; i < technicColorPresets.Length; i++)
                    {
                        if (i < YcColorPerYcAreaFromYCACalculation.Length)
                        {
                            if (S.YcAreas.Any(r => r.DesignColorKey.Key == YcColorPerYcAreaFromYCACalculation[i]))
                            {
                                // do not allow to place yarn carrier colors on itself
                                technicColorPresets[i] = -1;
                            }
                            else if (YcColorPerYcAreaFromYCACalculation[i] < (int)Key.FirstYarnCarrier
                                || YcColorPerYcAreaFromYCACalculation[i] > (int)Key.LastYarnCarrier
                                || (maskOfValidYarnCarriers & ((ulong)1 << YcColorPerYcAreaFromYCACalculation[i] - (int)Key.FirstYarnCarrier)) != 0)
                            {
                                // Kept: either outside the carrier range, such as a magazine key,
                                // or a carrier valid on this machine.
                                technicColorPresets[i] = YcColorPerYcAreaFromYCACalculation[i];
                            }
                            // Positions for technicolors exist, but no yarn carrier assigned
                            else
                            {
                                technicColorPresets[i] = -1;
                            }
                        }
                        else
                        {
                            technicColorPresets[i] = -1;
                        }
                    }
                }

                if (technicColorPresets != null)
                {
                    // The presets are applied to the area substitution before sorted areas are
                    // built.
                    S.SubstituteYCAreaByTechnicColor(technicColorPresets);
                }

                int substituteThisYcArea;
                int byThisYcArea;

                int[] ycIndexToStartFromTheRight;
                // ycIndexToStartFromTheRight from this scan goes into every BuildRestrictionMatrix
                // call of this run.
                FindRibColorAndFirstNonTechnicColorsFromSpans(S, out substituteThisYcArea, out byThisYcArea, out ycIndexToStartFromTheRight);

                bool tooManyColors = false;

                // Each independent area needs its own carrier. With more than numYcsTotal, only
                // technic areas and areas with a positive preset are sorted and written, and
                // outside initialisation the run still writes and then ends with FailedEnableEdit.
                int numYcAreas = spansOfOrder.YcAreas.Count((r) => r.SubstituteIndex < 0);
                bool calculateOnlyTechnikAndRecognized = false;
                if (numYcAreas > this.numYcsTotal)
                {
                    calculateOnlyTechnikAndRecognized = true;
                    writeOnlyTechnikAndRecognized = true;
                    if (!initialisieren)
                    {
                        // The message counts the independent areas, for example 40 areas against
                        // 32 valid carriers.
                        messages.Add(new YCA_TrackAssignmentToManyYarnCarriersMessage(numYcAreas, null));
                        tooManyColors = true;
                    }
                }

                // Sorted copies must exist before part numbers, the duplicate check, weft flags
                // and every restriction matrix, all of which index areas by sorted position.
                spansOfOrder.SortedYcAreas = CreateSortedYcAreas(spansOfOrder, technicColorPresets, calculateOnlyTechnikAndRecognized);
                spansOfOrder.CalculateNumPartsInOrderAndPartNumbersOfSortedYcAreas(messages);


                // Two sorted areas with the same carrier or magazine design colour cannot both be
                // placed. If any message with code 190 is present afterwards, editing is disabled;
                // otherwise editing stays enabled.
                if (!CheckYCOrMagazinColorsUsedMoreThanOnce(spansOfOrder, messages))
                {
                    if (messages.Count(x => x.MessageCode == 190) > 0)
                    {
                        return RecolorStatus.FailedDisableEdit;
                    }
                    return RecolorStatus.FailedEnableEdit;
                }

                // WriteBackWeftYcsAndSetYcTypes reads these flags at the end of the run.
                SetWeftYarnFlagsInYcAreas(S);


                // Marks sorted areas that had a carrier before but whose knit-in-opposite-side
                // flag no longer matches the previous carrier's; bit n stands for sorted index n.
                // For example area 3, previously opposite and now not, sets bit 3. These are the
                // previous assignments Run may drop when no cover is found.
                ulong maskOfAutomaticInvertedKnitAreas = 0;
                foreach (YcArea ycArea in spansOfOrder.SortedYcAreas)
                {
                    if (ycArea.YcColorFromLastRecolor.Key != 0
                        && ycArea.LastYcWasKnitInOpositeSide != ycArea.YcOrMagazinIsKnitInOpositeSide)
                    {
                        maskOfAutomaticInvertedKnitAreas |= ((ulong)1) << ycArea.YcAreaIndex;
                    }
                }


                // One flag per track position; CalculateLeftSideInfos fills it together with the
                // shift that maps solver positions to carrier columns.
                bool[] isLeftSide = new bool[this.numPositionsPerTrack];

                int columeShift;
                CalculateLeftSideInfos(this.minPosAllTracks, isLeftSide, out columeShift);

                ulong[] equivalentYcAreas = null;

                // Equivalent areas are only searched when the order has more than one part;
                // otherwise the array stays null.
                if (spansOfOrder.numPartsInOrder > 1)
                {
                    spansOfOrder.FindEquivalentYcAreas(out equivalentYcAreas);
                }

                spansOfOrder.RecalculateAutomaticKnitInOppiteSide(leftRightSideRestrictionsAllowed);

                ulong automaticInvertedKnitAreasToIgnore = 0;
                // Restriction matrices keyed by the mask of areas whose automatic opposite-side
                // knitting is ignored; key 0 is the base matrix. A null value records that
                // building for that mask produced messages, so no mask is built twice.
                Dictionary<ulong, YarnCarrierAreaRestrictionMatrix> dictionaryOfMatrices = new Dictionary<ulong, YarnCarrierAreaRestrictionMatrix>();

                YarnCarrierAreaRestrictionMatrix restrictionMatrix = YarnCarrierAreaRestrictionMatrix.BuildRestrictionMatrix(
                    S,
                    order,
                    needlesPerInch,
                    (numCols + 1) / 2,
                    leftRightSideRestrictionsAllowed,
                    ycIndexToStartFromTheRight,
                    this.order.RecolorSlimState,
                    isLeftSide,
                    automaticInvertedKnitAreasToIgnore,
                    0,
                    null,
                    equivalentYcAreas,
                    out List<EvidenceMessage> messages2);
                dictionaryOfMatrices.Add(0, restrictionMatrix);
                // Any message from the base matrix ends the run before an assignment is tried.
                if (messages2.Count > 0)
                {
                    messages.AddRange(messages2);
                    return RecolorStatus.FailedEnableEdit;
                }

                restrictionMatrix.Dump();

                int[][] ycAssignment = null;
                // Enum.GetValues returns the six rules in ascending value order, so the loop index
                // equals the rule value and can index the rule tables.
                Array rules = Enum.GetValues(typeof(IgnoreRule));

                // One message list per rule; index 0 is also reused by the preset branch and is
                // the list reported when every rule fails.
                List<EvidenceMessage>[] assignmentMessages = new List<EvidenceMessage>[rules.Length];
                string ignoredTechnicPresets = string.Empty;
                // Mask of sorted areas whose technic preset was kept by the partial-ignore step; 0
                // means none was kept.
                ulong technicIgnoreMask = 0;
                // Sorted areas whose previous assignment was dropped; ulong.MaxValue means every
                // previous assignment was dropped.
                ulong ignoredAutomaticKnitInOppositeSideMask = 0;
                int precalcRowsWithNormalColors = 0;
                this.S.ColorFactory.ContainsSchussOrAbdeckfaden();

                // Collects messages of the probing calls; they are reported only when the probe
                // found that z-order had to be ignored.
                List<EvidenceMessage> onlyZOrderTest = new List<EvidenceMessage>();

                bool usesAutarcYarnCarriersOnly = order.RecolorSlimState.FindMachineData().Attrib.SupportedYc.IsYcTypeAutarc;

                YcAssignmentArgyleSecureYarnInsertion ycAssignmentArgyleSecureYarnInsertion = null;
                // The helper is kept only when its input data is valid, so
                // CalculateTrackAssignment skips the intarsia step whenever it is null.
                if (secureYarnInsertion)
                {
                    ycAssignmentArgyleSecureYarnInsertion = new YcAssignmentArgyleSecureYarnInsertion(S, usesAutarcYarnCarriersOnly);
                    if (!ycAssignmentArgyleSecureYarnInsertion.InputDataIsValid())
                    {
                        ycAssignmentArgyleSecureYarnInsertion = null;
                    }
                }

                bool calculationOk;
                bool zOrderIgnored;

                // With presets, a second matrix including them is built and probed with rule 5. If
                // the probe reports that z-order is impossible, it runs again without z-order and
                // collects into assignmentMessages[0].
                if (technicColorPresets != null)
                {
                    YarnCarrierAreaRestrictionMatrix secondRestrictions = YarnCarrierAreaRestrictionMatrix.BuildRestrictionMatrix(
                    S,
                    order,
                    needlesPerInch,
                    (numCols + 1) / 2,
                    leftRightSideRestrictionsAllowed,
                    ycIndexToStartFromTheRight,
                    this.order.RecolorSlimState,
                    isLeftSide,
                    automaticInvertedKnitAreasToIgnore,
                    0,
                    technicColorPresets,
                    equivalentYcAreas,
                    out List<EvidenceMessage> messages3);

                    // ignore yc presets because they are all useless as they already match the pattern above.
                    IgnoreRule ignoreRule = IgnoreRule.IgnoreEverythingExceptZOrderAndYcPreset;

                    assignmentMessages[0] = new List<EvidenceMessage>();
                    calculationOk = CalculateTrackAssignment(
                        secondRestrictions,
                        ycAssignmentArgyleSecureYarnInsertion,
                        ignoreRule,
                        0,
                        onlyZOrderTest,
                        maskOfValidYarnCarriers,
                        posRangePerTrack,
                        0,
                        false,
                        precalcRowsWithNormalColors,
                        this.fancyMode,
                        this.numPositionsPerTrack,
                        this.minPosAllTracks,
                        this.ycTrackInfo,
                        numYcsTotal,
                        numTracks,
                        isLeftSide,
                        columeShift,
                        this.S,
                        equivalentYcAreas,
                        out ycAssignment,
                        out ulong maskOfKnowUncoverableIndices,
                        out zOrderIgnored);

                    // zOrderIgnored from the probe is kept and passed to every later call, so
                    // z-order stays off for the rest of the run.
                    if (zOrderIgnored)
                    {
                        calculationOk = CalculateTrackAssignment(
                        secondRestrictions,
                        ycAssignmentArgyleSecureYarnInsertion,
                        ignoreRule,
                        0,
                        assignmentMessages[0],
                        maskOfValidYarnCarriers,
                        posRangePerTrack,
                        0,
                        zOrderIgnored,
                        precalcRowsWithNormalColors,
                        this.fancyMode,
                        this.numPositionsPerTrack,
                        this.minPosAllTracks,
                        this.ycTrackInfo,
                        numYcsTotal,
                        numTracks,
                        isLeftSide,
                        columeShift,
                        this.S,
                        equivalentYcAreas,
                        out ycAssignment,
                        out maskOfKnowUncoverableIndices,
                        out bool zOrderIgnored2);
                    }

                    // A working preset matrix replaces the base matrix for the rule loop below.
                    if (calculationOk)
                    {
                        restrictionMatrix = secondRestrictions;
                    }
                    else
                    {
                        // Areas without a previous carrier are removed from the uncoverable mask,
                        // since only previous assignments can be dropped.
                        foreach (YcArea area in spansOfOrder.SortedYcAreas)
                        {
                            if (area.YcColorFromLastRecolor.Key == 0)
                            {
                                maskOfKnowUncoverableIndices &= ~(1u << area.YcAreaIndex);
                            }
                        }

                        // When the solver named uncoverable areas, their previous assignments are
                        // dropped all together first and then, on success, one or two at a time;
                        // otherwise every previous assignment is dropped at once.
                        if (maskOfKnowUncoverableIndices is not 0)
                        {
                            // The matrix key keeps only areas that are also in the inverted-knit
                            // mask, while the full uncoverable mask goes to the assignment call;
                            // uncoverable 0b1010 with inverted 0b0010 builds key 0b0010 and passes
                            // 0b1010.
                            ulong maskN = maskOfAutomaticInvertedKnitAreas & maskOfKnowUncoverableIndices;
                            if (!dictionaryOfMatrices.ContainsKey(maskN))
                            {
                                YarnCarrierAreaRestrictionMatrix nextHelpMatrix = YarnCarrierAreaRestrictionMatrix.BuildRestrictionMatrix(
                                    S,
                                    order,
                                    needlesPerInch,
                                    (numCols + 1) / 2,
                                    leftRightSideRestrictionsAllowed,
                                    ycIndexToStartFromTheRight,
                                    this.order.RecolorSlimState,
                                    isLeftSide,
                                    automaticInvertedKnitAreasToIgnore,
                                    maskN,
                                    technicColorPresets,
                                    equivalentYcAreas,
                                    out List<EvidenceMessage> messages4);
                                // A matrix that produced messages is cached as null, and its
                                // assignment is skipped, leaving calculationOk false from the
                                // failed probe.
                                if (messages4.Count > 0)
                                {
                                    nextHelpMatrix = null;
                                }
                                
                                dictionaryOfMatrices.Add(maskN, nextHelpMatrix);
                            }
                            YarnCarrierAreaRestrictionMatrix nextMatrix = dictionaryOfMatrices[maskN];

                            if (nextMatrix is not null)
                            {
                                assignmentMessages[0] = new List<EvidenceMessage>();
                                calculationOk = CalculateTrackAssignment(
                                    nextMatrix,
                                    ycAssignmentArgyleSecureYarnInsertion,
                                    ignoreRule,
                                    0,
                                    assignmentMessages[0],
                                    maskOfValidYarnCarriers,
                                    posRangePerTrack,
                                    maskOfKnowUncoverableIndices,
                                    zOrderIgnored,
                                    precalcRowsWithNormalColors,
                                    this.fancyMode,
                                    this.numPositionsPerTrack,
                                    this.minPosAllTracks,
                                    this.ycTrackInfo,
                                    numYcsTotal,
                                    numTracks,
                                    isLeftSide,
                                    columeShift,
                                    this.S,
                                    equivalentYcAreas,
                                    out ycAssignment,
                                    out ulong maskOfKnowUncoverableIndices2,
                                    out bool zOrderIgnored2);
                            }

                            if (calculationOk)
                            {
                                // Dropping all named assignments works; the subset search below
                                // tries to keep as many of them as possible.
                                ignoredAutomaticKnitInOppositeSideMask = maskOfKnowUncoverableIndices;

                                // try to ignore as few previous assignments as possible
                                int numUncoverable = MaskListConversions.PopCount(maskOfKnowUncoverableIndices);
                                int[] bitIndices = MaskListConversions.MaskToList(maskOfKnowUncoverableIndices);
                                // Single areas are tried first. Pairs are tried only when the last
                                // single attempt left calculationOk false; the first succeeding
                                // subset replaces the ignore mask and the matrix and ends the
                                // search.
                                for (int subsetSize = 1; subsetSize <= 2; subsetSize++)
                                {
                                    if (numUncoverable < subsetSize || (subsetSize > 1 && calculationOk))
                                    {
                                        break;
                                    }

                                    // Index combinations into bitIndices: with uncoverable bits
                                    // {2, 5} and size 1 they are [0] and [1], giving masks 1 << 2
                                    // and 1 << 5.
                                    int[][] combinations = NChoosK.AllPossibleCombinations(numUncoverable, subsetSize);
                                    foreach (int[] combination in combinations)
                                    {
                                        ulong subsetMask = MaskListConversions.ListToMask(combination.Select(s => bitIndices[s]).ToArray());
                                        // As above, the cache key keeps only inverted-knit areas,
                                        // while subsetMask itself goes to the assignment.
                                        ulong maskS = maskOfAutomaticInvertedKnitAreas & subsetMask;
                                        if (!dictionaryOfMatrices.ContainsKey(maskS))
                                        {
                                            YarnCarrierAreaRestrictionMatrix subsetHelpMatrix = YarnCarrierAreaRestrictionMatrix.BuildRestrictionMatrix(
                                                S,
                                                order,
                                                needlesPerInch,
                                                (numCols + 1) / 2,
                                                leftRightSideRestrictionsAllowed,
                                                ycIndexToStartFromTheRight,
                                                this.order.RecolorSlimState,
                                                isLeftSide,
                                                automaticInvertedKnitAreasToIgnore,
                                                maskS,
                                                technicColorPresets,
                                                equivalentYcAreas,
                                                out List<EvidenceMessage> messages5);
                                            if (messages5.Count > 0)
                                            {
                                                subsetHelpMatrix = null;
                                            }
                                            dictionaryOfMatrices.Add(maskS, subsetHelpMatrix);
                                        }
                                        YarnCarrierAreaRestrictionMatrix subsetMatrix = dictionaryOfMatrices[maskS];
                                        if (subsetMatrix is not null)
                                        {
                                            assignmentMessages[0] = new List<EvidenceMessage>();
                                            calculationOk = CalculateTrackAssignment(
                                                subsetMatrix,
                                                ycAssignmentArgyleSecureYarnInsertion,
                                                ignoreRule,
                                                0,
                                                assignmentMessages[0],
                                                maskOfValidYarnCarriers,
                                                posRangePerTrack,
                                                subsetMask,
                                                zOrderIgnored,
                                                precalcRowsWithNormalColors,
                                                this.fancyMode,
                                                this.numPositionsPerTrack,
                                                this.minPosAllTracks,
                                                this.ycTrackInfo,
                                                numYcsTotal,
                                                numTracks,
                                                isLeftSide,
                                                columeShift,
                                                this.S,
                                                equivalentYcAreas,
                                                out ycAssignment,
                                                out _,
                                                out _);
                                        }
                                        if (subsetMatrix is not null && calculationOk)
                                        {
                                            ignoredAutomaticKnitInOppositeSideMask = subsetMask;
                                            restrictionMatrix = subsetMatrix;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Without named areas, the whole inverted-knit mask keys the matrix
                            // and ulong.MaxValue tells the assignment to ignore every previous
                            // carrier.
                            ulong maskN = maskOfAutomaticInvertedKnitAreas;
                            if (!dictionaryOfMatrices.ContainsKey(maskN))
                            {
                                YarnCarrierAreaRestrictionMatrix nextHelpMatrix = YarnCarrierAreaRestrictionMatrix.BuildRestrictionMatrix(
                                    S,
                                    order,
                                    needlesPerInch,
                                    (numCols + 1) / 2,
                                    leftRightSideRestrictionsAllowed,
                                    ycIndexToStartFromTheRight,
                                    this.order.RecolorSlimState,
                                    isLeftSide,
                                    automaticInvertedKnitAreasToIgnore,
                                    maskN,
                                    technicColorPresets,
                                    equivalentYcAreas,
                                    out List<EvidenceMessage> messages4);
                                if (messages4.Count > 0)
                                {
                                    nextHelpMatrix = null;
                                }
                                dictionaryOfMatrices.Add(maskN, nextHelpMatrix);
                            }
                            YarnCarrierAreaRestrictionMatrix nextMatrix = dictionaryOfMatrices[maskN];
                            if (nextMatrix is not null)
                            {
                                assignmentMessages[0] = new List<EvidenceMessage>();
                                calculationOk = CalculateTrackAssignment(
                                    nextMatrix,
                                    ycAssignmentArgyleSecureYarnInsertion,
                                    ignoreRule,
                                    0,
                                    assignmentMessages[0],
                                    maskOfValidYarnCarriers,
                                    posRangePerTrack,
                                    ulong.MaxValue,
                                    zOrderIgnored,
                                    precalcRowsWithNormalColors,
                                    this.fancyMode,
                                    this.numPositionsPerTrack,
                                    this.minPosAllTracks,
                                    this.ycTrackInfo,
                                    numYcsTotal,
                                    numTracks,
                                    isLeftSide,
                                    columeShift,
                                    this.S,
                                    equivalentYcAreas,
                                    out ycAssignment,
                                    out ulong maskOfKnowUncoverableIndices2,
                                    out bool zOrderIgnored2);
                            }
                            if (calculationOk)
                            {
                                ignoredAutomaticKnitInOppositeSideMask = ulong.MaxValue;
                                restrictionMatrix = nextMatrix;
                            }
                        }
                    }
                }
                else
                {
                    // Without presets, one probe with rule 5 on the base matrix only finds out
                    // whether z-order has to be ignored; its result is overwritten by the rule
                    // loop.
                    calculationOk = CalculateTrackAssignment(
                        restrictionMatrix,
                        ycAssignmentArgyleSecureYarnInsertion,
                        IgnoreRule.IgnoreEverythingExceptZOrderAndYcPreset,
                        0,
                        onlyZOrderTest,
                        maskOfValidYarnCarriers,
                        posRangePerTrack,
                        0,
                        false,
                        precalcRowsWithNormalColors,
                        this.fancyMode,
                        this.numPositionsPerTrack,
                        this.minPosAllTracks,
                        this.ycTrackInfo,
                        numYcsTotal,
                        numTracks,
                        isLeftSide,
                        columeShift,
                        this.S,
                        equivalentYcAreas,
                        out ycAssignment,
                        out _,
                        out zOrderIgnored);
                }

                int ruleIndex;
                // Runs the rules from strictest to loosest and stops at the first success, so
                // ruleIndex names the winning rule; when none works ruleIndex ends at rules.Length
                // and calculationOk is false.
                for (ruleIndex = 0; ruleIndex < rules.Length; ruleIndex++)
                {
                    IgnoreRule ignoreRule = (IgnoreRule)rules.GetValue(ruleIndex);
                    assignmentMessages[ruleIndex] = new List<EvidenceMessage>();

                    calculationOk = CalculateTrackAssignment(restrictionMatrix, 
                        ycAssignmentArgyleSecureYarnInsertion,
                        ignoreRule, 
                        0, 
                        assignmentMessages[ruleIndex], 
                        maskOfValidYarnCarriers,
                        posRangePerTrack,
                        ignoredAutomaticKnitInOppositeSideMask,
                        zOrderIgnored,
                        precalcRowsWithNormalColors,
                        this.fancyMode,
                        this.numPositionsPerTrack,
                        this.minPosAllTracks,
                        this.ycTrackInfo,
                        numYcsTotal,
                        numTracks,
                        isLeftSide,
                        columeShift,
                        this.S,
                        equivalentYcAreas,
                        out ycAssignment,
                        out _,
                        out _);

                    if (calculationOk)
                    {
                        // When the winning rule dropped technic presets, variants that keep some
                        // of them are tried, most kept first, and the first that works is used.
                        // The last variant keeps none and so repeats the call that just succeeded.
                        if (ignoreTechnic[(int)ignoreRule])
                        {
                            // we still need to ignore technic presets from technic editor,
                            //   so check for partial and then for complete removal
                            var technicColorMaskVariants = CalculateTechnicPresetIgnoreMasks(S);
                            // No variants exist for zero or more than seven such areas; the full
                            // drop of the winning rule is then kept.
                            if (technicColorMaskVariants is null)
                            {
                                break;
                            }
                            for (int k = 0; k < technicColorMaskVariants.Length; k++)
                            {
                                assignmentMessages[ruleIndex] = new List<EvidenceMessage>();
                                calculationOk = CalculateTrackAssignment(restrictionMatrix,
                                    ycAssignmentArgyleSecureYarnInsertion,
                                    ignoreRule,
                                    technicColorMaskVariants[k].Item1, 
                                    assignmentMessages[ruleIndex], 
                                    maskOfValidYarnCarriers,
                                    posRangePerTrack,
                                    ignoredAutomaticKnitInOppositeSideMask,
                                    zOrderIgnored,
                                    precalcRowsWithNormalColors,
                                    this.fancyMode,
                                    this.numPositionsPerTrack,
                                    this.minPosAllTracks,
                                    this.ycTrackInfo,
                                    numYcsTotal,
                                    numTracks,
                                    isLeftSide,
                                    columeShift,
                                    this.S,
                                    equivalentYcAreas,
                                    out ycAssignment,
                                    out _,
                                    out _);
                                if (calculationOk)
                                {
                                    // Item3 names the dropped presets and Item1 marks the kept
                                    // ones.
                                    ignoredTechnicPresets = technicColorMaskVariants[k].Item3;
                                    technicIgnoreMask = technicColorMaskVariants[k].Item1;
                                    break;
                                }
                            }
                        }
                        break;
                    }
                }

                // Messages of the winning rule, plus the probe messages when z-order had to be
                // ignored.
                if (calculationOk)
                {
                    messages.AddRange(assignmentMessages[ruleIndex]);
                    if (zOrderIgnored)
                    {
                        messages.AddRange(onlyZOrderTest);
                    }

                    // Levels above IgnoreNothing add a notice naming what had to be relaxed.
                    if (ruleIndex > 0)
                    {
                        // output messages which is typical for the ignored rules
                        switch ((IgnoreRule)rules.GetValue(ruleIndex))
                        {
                            case IgnoreRule.IgnoreNothing:
                                break;
                            case IgnoreRule.IgnoreZOrder:
                                messages.Add(new YCA_ZOrderIgnoredMessage(null));
                                break;
                            case IgnoreRule.IgnoreTechnicPreset:
                                // A zero mask means no technic preset was kept; otherwise the
                                // notice lists the names of those that were dropped.
                                if (technicIgnoreMask == 0)
                                {
                                    messages.Add(new YCA_TechnicPresetHadToBeIgnoredMessage(null));
                                }
                                else
                                {
                                    messages.Add(new YCA_TechnicPresetPartialyIgnoredMessage(ignoredTechnicPresets, null));
                                }
                                break;
                            case IgnoreRule.IgnoreTechnicPresetKeepLeftRightRestrictions:
                                messages.Add(new YCA_TechnicPresetHadToBeIgnoredMessage(null));
                                break;
                            // IgnoreEverything only proves that some assignment exists; it is
                            // reported with the strict rule's messages and turned into a failure.
                            case IgnoreRule.IgnoreEverything:
                                messages.AddRange(assignmentMessages[0]);
                                messages.Add(new YCA_TechnicPresetExistsIfSintralFdfsAreIgnoredMessage(null));
                                calculationOk = false;
                                break;
                            case IgnoreRule.IgnoreEverythingExceptZOrderAndYcPreset:
                                break;
                        }
                    }

                    // Reports dropped previous assignments: one general notice for all, or per
                    // dropped sorted area a notice with its previous carrier's name and a
                    // rectangle for every span of that area.
                    if (ignoredAutomaticKnitInOppositeSideMask == ulong.MaxValue)
                    {
                        messages.Add(new YCA_PreviousYcAssignmentIgnoredMessage(null));
                    }
                    else if (ignoredAutomaticKnitInOppositeSideMask is not 0)
                    {
                        foreach (int bit in MaskListConversions.MaskToList(ignoredAutomaticKnitInOppositeSideMask))
                        {
                            string name = ColorFactory.GetNameForColorIndex(spansOfOrder.SortedYcAreas[bit].YcColorFromLastRecolor.Key, ycTable);
                            List<BackReferenceRectangle> rects = new();
                            for (int row = 0; row < spansOfOrder.SpansOfSinglePattern.Length; row++)
                            {
                                // row counts patterns and x counts rows inside the pattern, so
                                // indicesInRecolorState[x] is the recolor-state row; columns are
                                // halved from the doubled span values, e.g. LeftColTimes2 10 gives
                                // column 5.
                                int[] indicesInRecolorState = rowIndexToIndicesInRecolorSlimState[row].RowIndexsInRecolorSlimState;
                                for (int x = 0; x < spansOfOrder.SpansOfSinglePattern[row].Length; x++)
                                {
                                    foreach (YarnSegmentSpan span in spansOfOrder.SpansOfSinglePattern[row].ColorRow(x))
                                    {
                                        if (span.dataPerColor is not null)
                                        {
                                            foreach (LinkedYarnSegmentSpan.PerColorData item in span.dataPerColor)
                                            {
                                                if (spansOfOrder.YcAreas[spansOfOrder.YarnAreas[item.YAIndex].YcAreaIndex].SortedYcArea != null
                                                    && spansOfOrder.YcAreas[spansOfOrder.YarnAreas[item.YAIndex].YcAreaIndex].SortedYcArea.YcAreaIndex == bit)
                                                {
                                                    var y = indicesInRecolorState[x];
                                                    rects.Add(BackReferenceRectangle.ConstructWithStartAndEndPoint((uint)span.LeftColTimes2 / 2, (uint)y, (uint)span.RightColTimes2 / 2, (uint)y));
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            YCA_PreviousYcAssignmentPartiallyIgnoredMessage message  = new(name, null);
                            rects.ForEach(message.Data.BackReferenceRectangles.Rectangles.Add);
                            messages.Add(message);
                        }
                    }
                }

                // A lone blocked-tracks message from the strict rule is shown as the general
                // no-coverage message instead.
                if (!calculationOk)
                {
                    if (assignmentMessages[0].Count == 1 && assignmentMessages[0][0] is YCA_TrackAssignmentNotPossibleDueToBlockedTracksMessage)
                    {
                        messages.Add(new YCA_TrackAssignmentNoCoverageOfTracksPossibleMessage(null));
                    }
                    else
                    {
                        messages.AddRange(assignmentMessages[0]);
                    }

                    // Nothing has been written to the tables at this point, so a failure leaves
                    // them unchanged.
                    return RecolorStatus.FailedEnableEdit;
                }

                // now we can transfer our calculation back into the colori yarn carrier fields
                // do this now and forget the calculation

                // first to the sorted yc areas
                for (int trackIndex = 0; trackIndex < numTracks; trackIndex++)
                {
                    for (int x = 0; x < this.numPositionsPerTrack; x++)
                    {
                        int xxx = x;

                        // Spezialregeln für Cp, 5 bzw 3 stellig, sonst Startindex=1
                        if (this.numPositionsPerTrack == 1)
                        {
                            xxx += columeShift;
                        }
                        else if (this.numPositionsPerTrack == 2)
                        {
                            xxx += columeShift;
                        }

                        // Two positions with shift 1 on track 3: x 0 gives 13, key 78. With four
                        // positions the shift is always 0, so the column equals x.
                        int absIndex = trackIndex * 4 + xxx;

                        // calculation for every track was delivered
                        if (ycAssignment[trackIndex] != null)
                        {
                            // Indices at or above the number of sorted areas belong to pseudo
                            // carriers that only block a position, so nothing is written for them.
                            if (S.SortedYcAreas.Length > ycAssignment[trackIndex][x])
                            {
                                // area index of track assignment
                                int areaIndex = ycAssignment[trackIndex][x];

                                bool setTechnicolor = true;
                                // In the limited mode only technic and sintral areas, areas whose
                                // previous carrier is exactly this key (previous 78 with absIndex
                                // 13), and areas without previous carrier whose design colour is a
                                // carrier colour receive the key.
                                if (writeOnlyTechnikAndRecognized)
                                {
                                    setTechnicolor = false;
                                    YcArea ycArea = S.SortedYcAreas[areaIndex];

                                    if (ycArea.DesignColorKey.GetTableColorType() == TableColorTypes.TechnicColor ||
                                        ycArea.IsSintral)
                                    {
                                        setTechnicolor = true;
                                    }
                                    else if (ycArea.YcColorFromLastRecolor.Key != 0)
                                    {
                                        if(ycArea.YcColorFromLastRecolor.Key == (absIndex + 65))
                                        { 
                                            setTechnicolor = true;
                                        }
                                    }
                                    else if (ycArea.DesignColorKey.GetTableColorType() == TableColorTypes.YarnCarrierColor)
                                    {
                                        setTechnicolor = true;
                                    }
                                }

                                if (setTechnicolor)
                                {
                                    ushort newColor = (ushort)(absIndex + (ushort)Key.FirstYarnCarrier);

                                    // Every yarn area whose yc area maps to this sorted area gets
                                    // the key; then the sorted area itself gets it along with the
                                    // opposite-side flag chosen in the restriction matrix.
                                    for (int yai = 0; yai < S.YarnAreas.Length; yai++)
                                    {
                                        YarnArea yarnArea = S.YarnAreas[yai];

                                        YcArea partOfAssignedYcArea = S.YcAreas[yarnArea.YcAreaIndex].SortedYcArea;
                                        if (partOfAssignedYcArea != null && partOfAssignedYcArea.YcAreaIndex == areaIndex)
                                        {
                                            yarnArea.ycKey.Key = newColor;
                                        }
                                    }
                                    S.SortedYcAreas[areaIndex].ycOrMagazinKey.Key = newColor;
                                    S.SortedYcAreas[areaIndex].WriteKnitInOpositeSide = restrictionMatrix.IsKnitInOpositeSide[areaIndex];
                                }
                            }
                        }
                    }
                }


                // yc assignment into S.YcAreas.YcOrMagazinKey.Key
                foreach (YcArea area in this.S.YcAreas)
                {
                    if (area.SortedYcArea != null)
                    {
                        area.ycOrMagazinKey = area.SortedYcArea.ycOrMagazinKey;
                        area.WriteKnitInOpositeSide = area.SortedYcArea.WriteKnitInOpositeSide;
                    }
                }

                // Non-sintral technic colours lose their carrier here; WriteBackYcAndTcTable then
                // sets it again for each technic area that received a key.
                this.ClearAllTechnikYarnCarriers(this.S.ColorFactory.order.RecolorSlimState.TableYcRecolor);



                var sw = new Stopwatch();

                sw.Start();
                // Runs after the keys are on the areas, because write-back maps each old key to
                // the new key on the same area.
                WriteBackYarnCarriers(this.S, order, initialisieren);
                sw.Stop();

                // Yarn area data is updated last, again by matching old keys, which the finally
                // block clears afterwards.
                UpdateYarnAreaPolygons(S);

                // With too many areas, assignments were still written for the recognised areas,
                // yet the run reports failure.
                if (tooManyColors)
                {
                    return RecolorStatus.FailedEnableEdit;
                }
                return RecolorStatus.Ok;
            }
            finally
            {
                // Runs on every exit, including early returns, so old keys never carry over to the
                // next run and sorted copies are always released.
                if (spansOfOrder != null)
                {
                    foreach (YcArea yca in spansOfOrder.YcAreas)
                    {
                        yca.oldYcOrMagazinKey.Key = Key16.Empty.Key;
                    }

                    S.DeleteSortedYcAreas();
                }
            }
        }

        /// <summary>
        /// Rebuilds weft flags: all are cleared, then the weft bits of every per-colour item in
        /// every linked span are ORed into its yc area and that area's sorted copy. Bits only
        /// accumulate, so an area used by two weft kinds holds both, which the exact-value
        /// comparisons elsewhere treat as no single kind.
        /// </summary>
        private static void SetWeftYarnFlagsInYcAreas(SpansOfOrder spansOfOrder)
        {
            foreach (YcArea ycArea in spansOfOrder.YcAreas)
            {
                ycArea.weftYarnFalgs = (ExpandedColorFlags)0 /* Nothing */;
            } 
            
            if (spansOfOrder.SortedYcAreas is not null)
            {
                foreach (YcArea ycArea in spansOfOrder.SortedYcAreas)
                {
                    ycArea.weftYarnFalgs = (ExpandedColorFlags)0 /* Nothing */;
                }
            }

            for (var sp = 0; sp < spansOfOrder.SpansOfSinglePattern.Length; sp++)
            {
                for (int row = 0; row < spansOfOrder.SpansOfSinglePattern[sp].Length; row++)
                {
                    foreach (LinkedYarnSegmentSpan coloredSpan in spansOfOrder.SpansOfSinglePattern[sp].LinkedColorRow(row))
                    {
                        if (coloredSpan.Color is null)
                        {
                            continue;
                        }
                        foreach (LinkedYarnSegmentSpan.PerColorData item in coloredSpan.dataPerColor)
                        {
                            if ((item.PerColorFlags & ExpandedColorFlags.MaskIsSchussfaden) != (ExpandedColorFlags)0 /* Nothing */)
                            {
                                int ycAreaIdx = spansOfOrder.YarnAreas[item.YAIndex].YcAreaIndex;

                                var ycArea = spansOfOrder.YcAreas[ycAreaIdx];

                                // The OR is skipped when the area already holds exactly these
                                // bits; otherwise the new bits are added.
                                if ((ycArea.weftYarnFalgs & ExpandedColorFlags.MaskIsSchussfaden) != (item.PerColorFlags & ExpandedColorFlags.MaskIsSchussfaden))
                                {
                                    ycArea.weftYarnFalgs |= item.PerColorFlags & ExpandedColorFlags.MaskIsSchussfaden;
                                    if (ycArea.SortedYcArea != null)
                                    {
                                        ycArea.SortedYcArea.weftYarnFalgs |= item.PerColorFlags & ExpandedColorFlags.MaskIsSchussfaden;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds sorted copies of the independent areas, in the limited mode only of technic areas
        /// and areas with a positive preset. Copies are ordered by old key or, when empty, assigned
        /// carrier index: old keys 70, empty with 66, and 130 sort as 66, 70, 130. Each area, and
        /// each substitute through its target, points to its copy; copies are renumbered 0..n-1 and
        /// get their previous-recolor data from the presets.
        /// </summary>
        private static YcArea[] CreateSortedYcAreas(SpansOfOrder S, int[] YcColorPerYcArea, bool calculateOnlyTechnikAndRecognized)
        {
            List<YcArea> sortedList;
            int sortedListCapacity;

            if (calculateOnlyTechnikAndRecognized)
            {
                sortedListCapacity = 0;
                foreach (YcArea area in S.YcAreas)
                {
                    if (area.SubstituteIndex < 0)
                    {
                        if ((YcColorPerYcArea != null && YcColorPerYcArea[area.YcAreaIndex] > 0)
                            ||
                             (area.DesignColorKey.GetTableColorType() == TableColorTypes.TechnicColor)
                           )
                        {
                            sortedListCapacity++;
                        }
                    }
                }
            }
            else
            {
                sortedListCapacity = S.YcAreas.Count((r) => r.SubstituteIndex < 0);
            }

            sortedList = new List<YcArea>(sortedListCapacity);

            foreach (YcArea area in S.YcAreas)
            {
                // Clears links from an earlier run so excluded areas end up without a copy.
                area.SortedYcArea = null;
            }

            foreach (YcArea area in S.YcAreas)
            {
                if (area.SubstituteIndex < 0)
                {
                    if (!calculateOnlyTechnikAndRecognized
                        || (YcColorPerYcArea != null && YcColorPerYcArea[area.YcAreaIndex] > 0)
                        || (area.DesignColorKey.GetTableColorType() == TableColorTypes.TechnicColor))
                    {
                        sortedList.Add(new YcArea(area));
                    }
                }
            }

            // List.Sort is not stable, so copies with equal sort keys may end in any order.
            sortedList.Sort((YcArea a, YcArea b) =>
                {
                    int aa = a.oldYcOrMagazinKey.Key != (ushort)Key.Empty ? a.oldYcOrMagazinKey.Key : a.AssignedYarnCarrierIndex;
                    int bb = b.oldYcOrMagazinKey.Key != (ushort)Key.Empty ? b.oldYcOrMagazinKey.Key : b.AssignedYarnCarrierIndex;

                    return aa - bb;
                });

            // Links are set while copies still carry their original area index; the renumbering
            // below overwrites it.
            for (int sortedIndex = 0; sortedIndex < sortedList.Count; sortedIndex++)
            {
                YcArea sortedYcArea = sortedList[sortedIndex];
                S.YcAreas[sortedYcArea.YcAreaIndex].SortedYcArea = sortedYcArea;
            }

            foreach (YcArea area in S.YcAreas)
            {
                if (area.SubstituteIndex >= 0)
                {
                    // Substitute areas get their target's copy; in the limited mode only when the
                    // target's preset is positive, otherwise they stay without a copy.
                    if (!calculateOnlyTechnikAndRecognized || ((YcColorPerYcArea != null && YcColorPerYcArea[area.SubstituteIndex] > 0)))
                    {
                        area.SortedYcArea = S.YcAreas[area.SubstituteIndex].SortedYcArea;
                    }
                }
            }

            // From here on a copy's YcAreaIndex is its sorted index, the bit position used in
            // every mask of the run.
            for (int i = 0; i < sortedList.Count; i++)
            {
                sortedList[i].YcAreaIndex = i;
            }

            // Previous-recolor data is reset; the current opposite-side flag comes from the key's
            // recolor table entry or, for technic areas, from their assigned carrier's entry.
            foreach (YcArea area in sortedList)
            {
                area.YcColorFromLastRecolor.Key = 0;
                area.LastYcWasKnitInOpositeSide = false;

                area.YcOrMagazinIsKnitInOpositeSide = false;
                if (area.ycOrMagazinKey.GetTableColorType() == TableColorTypes.YarnCarrierColor ||
                    area.ycOrMagazinKey.GetTableColorType() == TableColorTypes.MagazinColor
                    )
                {
                    if (S.ColorFactory.order.RecolorSlimState.TableYcRecolor[area.ycOrMagazinKey].IsKnitInOppositeSide)
                    {
                        area.YcOrMagazinIsKnitInOpositeSide = true;
                    }
                }
                else if (area.DesignColorKey.GetTableColorType() == TableColorTypes.TechnicColor)
                {
                    Key16 assignedYC = new Key16((ushort)area.AssignedYarnCarrierIndex);
                    if (assignedYC.GetTableColorType() == TableColorTypes.YarnCarrierColor ||
                        assignedYC.GetTableColorType() == TableColorTypes.MagazinColor
                        )
                    {
                        if (S.ColorFactory.order.RecolorSlimState.TableYcRecolor[assignedYC].IsKnitInOppositeSide)
                        {
                            area.YcOrMagazinIsKnitInOpositeSide = true;
                        }
                    }
                }
            }

            // Presets become the previous carrier of the copy; a substitute area's preset is
            // written to its target's copy. The previous opposite-side flag is read from the
            // order's own table, not the recolor table.
            if (YcColorPerYcArea != null)
            {
                // first pass, ignore colors which do not matter for template calculation
                for (int i = 0; i < YcColorPerYcArea.Length; i++)
                {
                    YcArea area = S.YcAreas[i];

                    if (area.SubstituteIndex >= 0)
                    {
                        area = S.YcAreas[area.SubstituteIndex];
                    }

                    if (YcColorPerYcArea[i] > 0)
                    {
                        Key16 color = (Key16)(ushort)YcColorPerYcArea[i];
                        area.SortedYcArea.YcColorFromLastRecolor = color;

                        if (color.GetTableColorType() == TableColorTypes.YarnCarrierColor || color.GetTableColorType() == TableColorTypes.MagazinColor)
                        {
                            area.SortedYcArea.LastYcWasKnitInOpositeSide = S.ColorFactory.order.TableYc[color].IsKnitInOppositeSide;
                        }
                    }
                }
            }

            return sortedList.ToArray();
        }

        /// <summary>
        /// For each yarn area data of the recolor state, replaces its first carrier or magazine key
        /// by the new key of the single yc area whose old key matched. Technic colours fall back to
        /// matching the design colour's low 8 bits. With no match or several matches the entry
        /// stays unchanged.
        /// </summary>
        private void UpdateYarnAreaPolygons(SpansOfOrder spansOfOrder)
        {
            foreach (IYarnAreaData yad in this.order.RecolorSlimState.GetAllYarnAreaData())
            {
                Key16 designColor = yad.DesignColorKey;
                TableColorTypes cType = designColor.GetTableColorType();
                Key16 magazinColor = yad.YcOrMagazinKeys.First();

                if (cType == TableColorTypes.TechnicColor)
                {
                    var candidates = spansOfOrder.YcAreas.Where(r => r.oldYcOrMagazinKey.Key == magazinColor.Key).Select(r => r.ycOrMagazinKey).ToArray();
                    Key16 newMagazin = Key16.Empty;
                    if (candidates.Length == 1)
                    {
                        newMagazin = candidates[0];
                    }

                    if (newMagazin.Key <= 0)
                    {
                        candidates = spansOfOrder.YcAreas.Where(r => r.DesignColorKey.Key == (designColor.Key & 0xff)).Select(r => r.ycOrMagazinKey).ToArray();
                        if (candidates.Length == 1)
                        {
                            newMagazin = candidates[0];
                        }
                    }

                    if (newMagazin.Key > 0)
                    {
                        yad.RemoveYcOrMagazinKey(magazinColor);
                        yad.AddYcOrMagazinKey(newMagazin);
                    }
                }
                else
                {
                    // we record all sorted yc areas in the ycOrMagazinKey field
                    var candidates = spansOfOrder.YcAreas.Where(r => r.oldYcOrMagazinKey.Key == magazinColor.Key).Select(r => r.ycOrMagazinKey).ToArray();
                    Key16 newMagazin = Key16.Empty;
                    if (candidates.Length == 1)
                    {
                        newMagazin = candidates[0];
                    }

                    if (newMagazin.Key > 0)
                    {
                        yad.RemoveYcOrMagazinKey(magazinColor);
                        yad.AddYcOrMagazinKey(newMagazin);
                    }
                }
            }
        }

        /// <summary>
        /// Reads and validates the carrier layout; ok is false with a message when it is
        /// unsupported. minPosAllTracks is taken from the first track's range.
        /// </summary>
        private static void FindTrackInformations(ITableRefYc ycTable, List<EvidenceMessage> messages, out bool leftRightSideRestrictionsAllowed, out ulong maskOfValidYarnCarriers, out int numTracks, out int numPositionsPerTrack, out int numYcTotal, out int minPosAllTracks, out (int, int)[] posRangePerTrack, out bool ok)
        {
            int maxNumFdfs = 0;
            FindMaskOfValidYarnCarriers(ycTable, out maskOfValidYarnCarriers, out numYcTotal, out numTracks, out posRangePerTrack);


            ok = CheckValidYarnCarriers(maxNumFdfs, numTracks, posRangePerTrack, out numPositionsPerTrack, messages, out leftRightSideRestrictionsAllowed);

            minPosAllTracks = posRangePerTrack.Select(r => r.Item1).First();
        }

        /// <summary>
        /// Lists every way to keep or drop the technic presets of sorted areas whose assigned
        /// carrier lies in 65..128 and which are not sintral. Each variant holds the mask of kept
        /// indices, its bit count and the names of dropped areas, most kept first. Areas at indices
        /// 1 and 4 named A and B give 0b10010 with "", 0b10 with "B", 0b10000 with "A", and 0 with
        /// "A, B". Returns null for none or more than seven, capping variants at 128.
        /// </summary>
        private static (ulong, int, string)[] CalculateTechnicPresetIgnoreMasks(SpansOfOrder spansOfOrder)
        {
            // Counts set bits by clearing the lowest one per pass, e.g. 0b10010 takes two passes.
            int SparseBitcount(ulong n)
            {
                int count = 0;
                while (n != 0)
                {
                    count++;
                    n &= n - 1;
                }
                return count;
            }
            List<(int ycArea, string name)> fdfYcAreas = new();
            for (int i = 0; i < spansOfOrder.SortedYcAreas.Length; i++)
            {
                var area = spansOfOrder.SortedYcAreas[i];
                if (area.AssignedYarnCarrierIndex >= 65 && area.AssignedYarnCarrierIndex <= 128 && !area.IsSintral)
                {
                    fdfYcAreas.Add((i, ColorFactory.GetNameForColorIndex(area.DesignColorKey.Key, spansOfOrder.ColorFactory.ycTable)));
                }
            }

            int n = fdfYcAreas.Count;
            if (n > 7 || n == 0)
            {
                return null;
            }

            int count = 1 << fdfYcAreas.Count;
            (ulong, int bitCount, string)[] res = new (ulong, int, string)[count];
            for (int variant = 0; variant < count; variant++)
            {
                StringBuilder builder = new();
                string delimiter = "";
                for (int bit = 0; bit < n; bit++)
                {
                    if ((variant & (1 << bit)) != 0)
                    {
                        res[variant].Item1 |= (ulong)1 << fdfYcAreas[bit].ycArea;
                    }
                    else
                    {
                        builder.Append(delimiter);
                        delimiter = ", ";
                        builder.Append(fdfYcAreas[bit].name);
                    }
                }

                res[variant].Item3 = builder.ToString();
                res[variant].Item2 = SparseBitcount(res[variant].Item1);
            }

            // Descending by bit count; the order among variants with the same count is not
            // defined.
            Array.Sort(res, (a, b) => b.Item2 - a.bitCount);

            return res;
        }

        /// <summary>
        /// Checks the current setup without writing a new assignment back: spans are rebuilt from
        /// the recolor state with one yarn area and yc area per distinct colour, an assignment with
        /// IgnoreEverything tests coverage, then plating, track position, invalid colour and weft
        /// checks run. Returns the messages when a step fails and null when everything passes.
        /// </summary>
        public IEnumerable<EvidenceMessage> Check()
        {
            var patDatas = this.order.OrderedSinglePatterns.ToArray();

            int numPatterns = patDatas.Length;

            try
            {
                // A fresh colour factory; a second one is created below as the span set's own
                // factory.
                ColorFactory colorFactory = new ColorFactory(this.order, false);

                List<EvidenceMessage> resultingMessages = new List<EvidenceMessage>();

                bool leftRightSideRestrictionsAllowed;


                ulong maskOfValidYarnCarriers;
                (int, int)[] posRangePerTrack;
                bool ok;
                FindTrackInformations(colorFactory.ycTable, resultingMessages, out leftRightSideRestrictionsAllowed, out maskOfValidYarnCarriers, out numTracks, out numPositionsPerTrack, out this.numYcsTotal, out minPosAllTracks, out posRangePerTrack, out ok);

                if (!ok)
                {
                    return resultingMessages;
                }

                if (this.S == null)
                {
                    // S is created once; a later Check replaces only the pattern spans and
                    // rebuilds yarn and yc areas below.
                    this.S = new SpansOfOrder(this.order, colorFactory, new ColorFactory(this.order, false), numPatterns);
                }
                else
                {
                    this.S.SpansOfSinglePattern = new SpansOfSinglePattern[numPatterns];
                }

                for (int row = 0; row < this.S.SpansOfSinglePattern.Length; row++)
                {
                    // Spans are built from yc and design colours, expanded, and given knit-in and
                    // knit-out data without a span set.
                    this.S.SpansOfSinglePattern[row] = YarnColorAndCarrierUtils.FindSpans(this.order.RecolorSlimState, patDatas[row].RowIndexsInRecolorSlimState, row, colorFactory, null, YarnColorAndCarrierUtils.FindSpansInputRule.YCColorsDesignColors);
                    YarnColorAndCarrierUtils.ExpandColorsOfSpans(this.S.SpansOfSinglePattern[row], colorFactory,
                        false, null);
                    YarnColorAndCarrierUtils.CreateKnitInAndOut(this.S.SpansOfSinglePattern[row], row, colorFactory, null);
                }



                ColorEntry[] allColorss = colorFactory.AllColors.ToArray();

                // With no colours there is nothing to check, and the list is returned as it
                // stands.
                if (allColorss.Count() == 0)
                {
                    return resultingMessages;
                }

                // create and assign yarn areas
                Dictionary<int, int> areaAssignment = new Dictionary<int, int>();
                int yaCount = 0;
                foreach (var spansO in this.S.SpansOfSinglePattern)
                {
                    for (int x = 0; x < spansO.Length; x++)
                    {
                        foreach (var span in spansO.LinkedColorRow(x))
                        {
                            foreach (var ud in span.dataPerColor)
                            {
                                int yaIndex;
                                int yaKey = ud.ExpandedColor.Color.ColorIndex;

                                if (areaAssignment.ContainsKey(yaKey))
                                {
                                    yaIndex = areaAssignment[yaKey];
                                }
                                else
                                {

                                    yaIndex = yaCount;
                                    yaCount++;

                                    areaAssignment.Add(yaKey, yaIndex);

                                }
                                ud.YAIndex = yaIndex;
                            }

                            foreach (var ud in span.originalSpan.dataPerColor)
                            {
                                int yaIndex;
                                int yaKey = ud.ExpandedColor.Color.ColorIndex;

                                if (areaAssignment.ContainsKey(yaKey))
                                {
                                    yaIndex = areaAssignment[yaKey];
                                }
                                else
                                {

                                    yaIndex = yaCount;
                                    yaCount++;

                                    areaAssignment.Add(yaKey, yaIndex);

                                }
                                ud.YAIndex = yaIndex;
                            }

                        }
                    }
                }

                // Each yarn area gets a yc area with the same index, with design key and carrier
                // key both set to the colour index, so old and new key start equal.
                S.YarnAreas = new YarnArea[yaCount];
                foreach (var kvp in areaAssignment)
                {
                    int key = kvp.Key;
                    int index = kvp.Value;
                    S.YarnAreas[index] = new YarnArea(index);
                    S.YarnAreas[index].DesignColorKey = new Key16((ushort)key);
                    S.YarnAreas[index].ycKey = new Key16((ushort)key);
                    S.YarnAreas[index].YcAreaIndex = index;
                }

                S.YcAreas = new List<YcArea>(yaCount);
                for (int index = 0; index < yaCount; index++)
                {
                    YcArea yca = new YcArea(index, S.YarnAreas[index].DesignColorKey);
                    yca.oldYcOrMagazinKey = S.YarnAreas[index].ycKey;
                    yca.ycOrMagazinKey = S.YarnAreas[index].ycKey;
                    yca.Usage = YcAreaUsage.InPattern;

                    S.YcAreas.Add(yca);
                }

                S.LoadAll_IsForceUseForMachine_AndAll_IsFromSintralFunction_YarnCarriers(this.order.PatternCollection.PatternProject);


                SetAssignedYarnCarriersForAllTechniccolors(S);

                S.SubstituteYCColorByTechnicColor();

                // Technic areas whose key still equals their design colour take their assigned
                // carrier key instead.
                foreach (YcArea yca in S.YcAreas)
                {
                    if (yca.ycOrMagazinKey.Key == yca.DesignColorKey.Key
                       && ((yca.ycOrMagazinKey.GetTableColorType() == TableColorTypes.TechnicColor) && (yca.AssignedYarnCarrierIndex != 0)))
                    {
                        yca.ycOrMagazinKey.Key = (ushort)yca.AssignedYarnCarrierIndex;
                    }

                }

                S.SortedYcAreas = CreateSortedYcAreas(S, null, false);
                S.CalculateNumPartsInOrderAndPartNumbersOfSortedYcAreas(resultingMessages);


                // The count check happens before any matrix is built, as in Run.
                if (S.SortedYcAreas.Length > numYcsTotal)
                {
                    resultingMessages.Add(new YCA_TrackAssignmentToManyYarnCarriersMessage(S.SortedYcAreas.Length, null));
                    return resultingMessages;
                }


                bool[] isLeftSide = new bool[this.numPositionsPerTrack];
                int columeShift;
                CalculateLeftSideInfos(this.minPosAllTracks, isLeftSide, out columeShift);


                ulong[] equivalentYcAreas = null;

                YarnCarrierAreaRestrictionMatrix restrictionMatrix = YarnCarrierAreaRestrictionMatrix.BuildRestrictionMatrix(
                    S,
                    this.order,
                    this.needlesPerInch,
                    (this.numCols + 1) / 2,
                    leftRightSideRestrictionsAllowed,
                    null,
                    this.order.RecolorSlimState,
                    isLeftSide,
                    0,
                    0,
                    null,
                    equivalentYcAreas,
                    out List<EvidenceMessage> messages2);
                if (messages2.Count > 0)
                {
                    return messages2;
                }


                int[][] ycAssignment = null;

                // IgnoreEverything drops technic presets and z-order, so this call only tests
                // whether any cover of the tracks exists; its messages go straight into the
                // result.
                if (CalculateTrackAssignment(restrictionMatrix,
                    null, 
                    IgnoreRule.IgnoreEverything,
                    0,
                    resultingMessages,
                    maskOfValidYarnCarriers,
                    posRangePerTrack,
                    0,
                    true,
                    0,
                    this.fancyMode,
                    numPositionsPerTrack,
                    minPosAllTracks,
                    ycTrackInfo,
                    numYcsTotal,
                    numTracks,
                    isLeftSide,
                    columeShift,
                    this.S,
                    equivalentYcAreas,
                    out ycAssignment, 
                    out _, 
                    out _))
                {
                    // KWMode stays false here and is passed to ColorChecker.CheckMemberColors.
                    bool KWMode = false;
                    if (false /* this.order.PatternProject.ProjectKind == PatternProjectKind.Recoloring: other version */)
                    {
                        KWMode = true;
                    }

                    // check if platings use members which are the same yarn carrier
                    ok = CheckPlatingAndMultisystemColors(colorFactory, KWMode, resultingMessages);
                    if (!ok)
                    {
                        return resultingMessages;
                    }

                    ok = CheckInnerPositionEmptyButOuterPositionOccupied(numTracks, colorFactory.ycTable, colorFactory.tcTable, resultingMessages);
                    if (!ok)
                    {
                        return resultingMessages;
                    }

                    ok = CheckQWAndQTTrackRestrictions(numTracks, colorFactory.ycTable, colorFactory.tcTable, resultingMessages);
                    if (!ok)
                    {
                        return resultingMessages;
                    }

                    // Atomic non-substitute colours that are plain yarn or magazine colours are
                    // errors; one message collects a rectangle per affected span row.
                    bool hasError = false;
                    foreach (ColorEntry ce in colorFactory.AtomicNonSubstituteColors)
                    {
                        if (ce.IsYarn || ce.IsMagazin)
                        {
                            hasError = true;
                            break;
                        }
                    }

                    if (hasError)
                    {
                        List<BackReferenceRectangle> rects = new ();
                        for (int row = 0; row < S.SpansOfSinglePattern.Length; row++)
                        {
                            int[] indicesInRecolorState = patDatas[row].RowIndexsInRecolorSlimState;
                            for (int x = 0; x < S.SpansOfSinglePattern[row].Length; x++)
                            {
                                foreach (YarnSegmentSpan span in S.SpansOfSinglePattern[row].ColorRow(x))
                                {
                                    bool isError = false;
                                    if (span.dataPerColor is not null)
                                    {
                                        foreach (LinkedYarnSegmentSpan.PerColorData item in span.dataPerColor)
                                        {
                                            isError |= item.ExpandedColor.Color.IsMagazin || item.ExpandedColor.Color.IsYarn;
                                        }
                                    }
                                    if (isError)
                                    {
                                        var y = indicesInRecolorState[x];
                                        rects.Add(BackReferenceRectangle.ConstructWithStartAndEndPoint((uint)span.LeftColTimes2 / 2, (uint)y, (uint)span.RightColTimes2 / 2, (uint)y));
                                    }
                                }
                            }
                        }
                        YCA_FoundInvalidColorMessage message = new(null);
                        rects.ForEach(message.Data.BackReferenceRectangles.Rectangles.Add);
                        resultingMessages.Add(message);
                    }

                    // ensure that all plating colors have valid member colors and vice versa


                    bool result1 = CheckMultisystemMemberColors(colorFactory, resultingMessages);

                    // ADF here is read from the recolor state's machine data, while
                    // CheckWeftYarnFlags reads it from the first single pattern.
                    bool isADFMachine = this.order.RecolorSlimState.FindMachineData().Attrib.SupportedYc.IsYcTypeAutarc;

                    bool result2 = CheckAllPlatingMemberColors(colorFactory, isADFMachine, resultingMessages);

                    // Weft flags must be rebuilt on the new areas before CheckWeftYarnFlags reads
                    // them.
                    SetWeftYarnFlagsInYcAreas(S);

                    bool result3 = CheckWeftYarnFlags(S, resultingMessages);
                    if (hasError || !result1 || !result2 || !result3)
                    {
                        return resultingMessages;
                    }
                    else
                    {

                        // Null, not an empty list, signals that every check passed.
                        return null;
                    }

                }
                else
                {
                    return resultingMessages;
                }
            }
            finally
            {
                // Sorted copies are released even when a check returned early.
                if (this.S is not null)
                {
                    this.S.DeleteSortedYcAreas();
                }
            }
        }

        /// <summary>
        /// Verifies that each yc area with a carrier key and a single weft kind uses a carrier of
        /// the matching inlay type, adding one conflict message per mismatch. Autarc machines, read
        /// from the first single pattern's design state, pass without checks. Areas holding several
        /// weft bits fall to the default case and pass.
        /// </summary>
        private static bool CheckWeftYarnFlags(SpansOfOrder S, List<EvidenceMessage> messages)
        {
            bool result = true;
            IOrderData order = S.Order;

            ITableRefYc tableYc = order.RecolorSlimState.TableYcRecolor;
            if (order.SinglePatterns[0].DesignState.FindMachineData().Attrib.SupportedYc.IsYcTypeAutarc)
            {
                return true;
            }


            foreach (YcArea ycArea in S.YcAreas)
            {
                if (ycArea.ycOrMagazinKey.GetTableColorType() == TableColorTypes.YarnCarrierColor)
                {
                    ITableItemRefYc ycItem = tableYc[ycArea.ycOrMagazinKey];


                    ExpandedColorFlags onlyKPlatingFlag = ycArea.weftYarnFalgs & ExpandedColorFlags.MaskIsSchussfaden;
                    if ((int)onlyKPlatingFlag is not 0)
                    {
                        YcType ycType = ycItem.YarnCarrierType;
                        string name = ColorFactory.GetNameForColorIndex(ycItem.Key.Key, tableYc);
                        switch (onlyKPlatingFlag)
                        {
                            case ExpandedColorFlags.IsQ:
                                if (ycType != YcType.InlayThread)
                                {
                                    messages.Add(new YCA_YCTypeConflictMessage(name, "Weft Yarn Q", null));
                                    result = false;
                                }
                                break;
                            case ExpandedColorFlags.IsQt1:
                                if (ycType != YcType.InlayThreadQt1)
                                {
                                    messages.Add(new YCA_YCTypeConflictMessage(name, "Weft Yarn Qt1", null));
                                    result = false;
                                }
                                break;
                            case ExpandedColorFlags.IsQt2:
                                if (ycType != YcType.InlayThreadQt2)
                                {
                                    messages.Add(new YCA_YCTypeConflictMessage(name, "Weft Yarn Qt2", null));
                                    result = false;
                                }
                                break;
                            case ExpandedColorFlags.IsQt3:
                                if (ycType != YcType.InlayThreadQt3)
                                {
                                    messages.Add(new YCA_YCTypeConflictMessage(name, "Weft Yarn Qt3", null));
                                    result = false;
                                }
                                break;
                            case ExpandedColorFlags.IsQw:
                                if (ycType != YcType.InlayThreadQw)
                                {
                                    messages.Add(new YCA_YCTypeConflictMessage(name, "Weft Yarn Qw", null));
                                    result = false;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }


            return result;
        }

        /// <summary>
        /// For each multisystem colour, compares member slots pairwise: two members whose keys are
        /// carrier keys different from their design colours and whose carriers share a track make
        /// the colour invalid. The first such pair adds the message and stops that colour's search;
        /// for example carriers on track 2 in slots 1 and 3 give one message.
        /// </summary>
        private static bool CheckMultisystemMemberColors(ColorFactory colorFactory, List<EvidenceMessage> messages)
        {
            bool result = true;

            IOrderData order = colorFactory.order;

            IPatternProjectData project = order.PatternCollection.PatternProject;
            ITableRefMultiSystemYarnCarrier tableMS = order.RecolorSlimState.TableMultiSystemYarnCarrierRecolor;
            ITableRefMultiSystemColor multiSystemTable = project.TableMultiSystemColor;
            ITableRefYc tableYc = order.RecolorSlimState.TableYcRecolor;


            foreach (ColorEntry ce in colorFactory.AllColors)
            {
                if (ce.IsMultiSystem)
                {
                    Key16 key = (Key16)(ushort)ce.ColorIndex;

                    ITableItemRefMultiSystemYarnCarrier item = tableMS[key];

                    bool sameTrackFound = false;
                    // i runs over slots 0..4 and other over the later slots up to 5, so each pair
                    // is compared once.
                    for (int i = 0; i < 5 && !sameTrackFound; i++)
                    {
                        Key16 designColor = item.GetDesignColorForYcCalculationOnly(i);
                        Key16 ycOrMagazin = item.GetYcOrPlatingColorKey(i);

                        if (ycOrMagazin.Key != Key16.Empty.Key && designColor.Key != ycOrMagazin.Key &&
                            ycOrMagazin.GetTableColorType() == TableColorTypes.YarnCarrierColor)
                        {
                            // check all other colors
                            for (int other = i + 1; other < 6; other++)
                            {
                                Key16 designColorOther = item.GetDesignColorForYcCalculationOnly(other);
                                Key16 ycOrMagazinOther = item.GetYcOrPlatingColorKey(other);

                                if (ycOrMagazinOther.Key != Key16.Empty.Key &&
                                    designColorOther.Key != ycOrMagazinOther.Key &&
                                    ycOrMagazinOther.GetTableColorType() == TableColorTypes.YarnCarrierColor)
                                {
                                    // check if yc assignment is wrong
                                    ITableItemRefYc ycPointerYc = tableYc[ycOrMagazin];
                                    ITableItemRefYc ycPointerOtherYc = tableYc[ycOrMagazinOther];

                                    if (ycPointerYc.Track == ycPointerOtherYc.Track)
                                    {
                                        messages.Add(new YCA_MSColorOnSameTrackMessage(ce.Name, null));
                                        result = false;

                                        sameTrackFound = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Collects the carrier members of one plating colour and checks them only when every
        /// non-empty member is a carrier or magazine key. Pairs in the QR list with equal cabinet
        /// width, in the Q list with equal left or right engaging width, and off ADF machines two
        /// U-plus-minus carriers with equal left or right engaging width each add one message for
        /// the plating colour.
        /// </summary>
        private static bool CheckPlatingMemberColors(ColorFactory colorFactory, bool isAdfMachine, Key16 plKey, List<EvidenceMessage> messages)
        {
            bool result = true;
            IOrderData order = colorFactory.order;

            ITableRefPlatingYarnCarrier tablePL = order.RecolorSlimState.TablePlatingYarnCarrierRecolor;
            ITableRefYc tableYc = order.RecolorSlimState.TableYcRecolor;

            ITableItemRefPlatingYarnCarrier pl = tablePL[plKey];

            int nextColorIndex = 0;
            int nextYCCount = 0;


            List<Key16> ycsWithQPlating = new List<Key16>();
            List<Key16> ycsWithQRPlating = new List<Key16>();
            List<Key16> ycsWithKPlating = new List<Key16>();
            List<Key16> ycsUsedInMPlatings = new List<Key16>();
            List<Key16> otherYcs = new List<Key16>();

            for (int nCol = 0; nCol < pl.NumberOfColors; nCol++)
            {
                Key16 ycKey = pl.GetYcColorKey(nCol);
                WeftYarnFlags onlyWeftFlag = pl.GetWeftYarnFlags(nCol);

                if (ycKey.Key != Key16.Empty.Key)
                {
                    nextYCCount++;
                    if (ycKey.GetTableColorType() == TableColorTypes.YarnCarrierColor ||
                        ycKey.GetTableColorType() == TableColorTypes.MagazinColor)
                    {
                        nextColorIndex++;
                        if (false /* onlyWeftFlag == WeftYarnFlags.MPartOne: other version */)
                        {
                            ycsUsedInMPlatings.Add(ycKey);
                        }
                        else if (false /* onlyWeftFlag == WeftYarnFlags.MPartThree: other version */)
                        {
                            ycsWithQRPlating.Add(ycKey);
                        }
                        else if (false /* onlyWeftFlag == WeftYarnFlags.MPartTwo: other version */)
                        {
                            ycsWithQPlating.Add(ycKey);
                        }
                        else if (false /* onlyWeftFlag == WeftYarnFlags.KRPart: other version */)
                        {
                            ycsWithKPlating.Add(ycKey);
                        }
                        else if (false /* onlyWeftFlag == WeftYarnFlags.KRPartSingular: other version */)
                        {
                            ycsWithKPlating.Add(ycKey);
                        }
                        else if (false /* onlyWeftFlag == WeftYarnFlags.K2RandomPattern: other version */)
                        {
                            ycsWithKPlating.Add(ycKey);
                        }
                        else
                        {
                            otherYcs.Add(ycKey);
                        }
                    }
                }
            }


            // nextColorIndex counts carrier or magazine members and nextYCCount all non-empty
            // ones; three members including one technic key give 2 and 3, and no check runs.
            if (nextColorIndex == nextYCCount)
            {
                // check raport yarn carriers
                bool found1 = false;
                bool found2 = false;
                bool foundk = false;

                if (ycsWithQRPlating.Count > 1)
                {
                    for (int index1 = 0; index1 < ycsWithQRPlating.Count; index1++)
                    {
                        // Each pair is visited in both orders, which only sets the same flag
                        // twice.
                        for (int index2 = 0; index2 < ycsWithQRPlating.Count; index2++)
                        {
                            if (index1 != index2)
                            {
                                Key16 ycKey1 = ycsWithQRPlating[index1];
                                Key16 ycKey2 = ycsWithQRPlating[index2];

                                ITableItemRefYc yc1 = tableYc[ycKey1];
                                ITableItemRefYc yc2 = tableYc[ycKey2];


                                if (yc1.CabinetWidth == yc2.CabinetWidth)
                                {
                                    foundk = true;
                                }
                            }
                        }
                    }
                }


                if (ycsWithQPlating.Count > 1)
                {

                    for (int index1 = 0; index1 < ycsWithQPlating.Count; index1++)
                    {
                        for (int index2 = 0; index2 < ycsWithQPlating.Count; index2++)
                        {
                            if (index1 != index2)
                            {
                                Key16 ycKey1 = ycsWithQPlating[index1];
                                Key16 ycKey2 = ycsWithQPlating[index2];

                                ITableItemRefYc yc1 = tableYc[ycKey1];
                                ITableItemRefYc yc2 = tableYc[ycKey2];


                                if (yc1.EngagingWidthLeft == yc2.EngagingWidthLeft ||
                                    yc1.EngagingWidthRight == yc2.EngagingWidthRight)
                                {
                                    found1 = true;
                                }
                            }
                        }
                    }

                }

                if (!isAdfMachine && otherYcs.Count > 1)
                {
                    for (int index1 = 0; index1 < otherYcs.Count; index1++)
                    {
                        for (int index2 = 0; index2 < otherYcs.Count; index2++)
                        {
                            if (index1 != index2)
                            {
                                Key16 ycKey1 = otherYcs[index1];
                                Key16 ycKey2 = otherYcs[index2];

                                ITableItemRefYc yc1 = tableYc[ycKey1];
                                ITableItemRefYc yc2 = tableYc[ycKey2];


                                if (yc1.YarnCarrierType == yc2.YarnCarrierType)
                                {
                                    if (yc1.YarnCarrierType == YcType.UPlusMinus)
                                    {
                                        if (yc1.EngagingWidthLeft == yc2.EngagingWidthLeft ||
                                            yc1.EngagingWidthRight == yc2.EngagingWidthRight)
                                        {
                                            found2 = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }




                if (found1)
                {
                    messages.Add(new YCA_InvalidPlatingYcAssignment_QSMessage(ColorTableKeyExtension.GetPlatingYcName(plKey), null));
                    result = false;
                }
                if (found2)
                {
                    messages.Add(new YCA_InvalidPlatingYcAssignmentMessage(ColorTableKeyExtension.GetPlatingYcName(plKey), null));
                    result = false;
                }
                if (foundk)
                {
                    messages.Add(new YCA_InvalidPlatingYcAssignment_MitnahmeMessage(ColorTableKeyExtension.GetPlatingYcName(plKey), null));
                    result = false;
                }

            }

            return result;
        }

        /// <summary>
        /// Checks every plating colour directly and every plating member in slots 0..5 of each
        /// multisystem colour; results are ANDed so all checks run. A plating colour met several
        /// times is checked, and reported, several times.
        /// </summary>
        private static bool CheckAllPlatingMemberColors(ColorFactory colorFactory, bool isAdfMachine, List<EvidenceMessage> messages)
        {
            bool result = true;
            ITableRefMultiSystemYarnCarrier tableMS = colorFactory.order.RecolorSlimState.TableMultiSystemYarnCarrierRecolor;

            foreach (ColorEntry ce in colorFactory.AllColors)
            {
                Key16 key = (Key16)(ushort)ce.ColorIndex;
                if (key.GetTableColorType() == TableColorTypes.PlatingYcColor)
                {
                    result &= CheckPlatingMemberColors(colorFactory, isAdfMachine, key, messages);
                }
                else if (key.GetTableColorType() == TableColorTypes.MultiSystemYcColor)
                {
                    Key16 key2 = (Key16)(ushort)ce.ColorIndex;

                    ITableItemRefMultiSystemYarnCarrier item = tableMS[key2];

                    for (int i = 0; i < 6; i++)
                    {
                        Key16 ycOrPlatingKey = item.GetYcOrPlatingColorKey(i);

                        if (ycOrPlatingKey.Key != Key16.Empty.Key && ycOrPlatingKey.GetTableColorType() == TableColorTypes.PlatingYcColor)
                        {
                            result &= CheckPlatingMemberColors(colorFactory, isAdfMachine, ycOrPlatingKey, messages);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// For each track, tests whether an inner position is empty while an outer one on the same
        /// side is occupied. Carriers 65..128 are read four per track; occupied means used or
        /// assigned to a used technic colour. Positions with base L..LLLL are scanned from column 0
        /// up, the others from column 3 down, and an empty position after an occupied one marks the
        /// track. Tracks are listed 1-based, e.g. "1 3 ".
        /// </summary>
        private static bool CheckInnerPositionEmptyButOuterPositionOccupied(int numTracks, ITableRefYc ycTable, ITableRefTechnicColor tcTable, List<EvidenceMessage> messages)
        {
            bool[] hasAssignment = new bool[64];
            bool[] isPresentOnMachine = new bool[64];
            bool[] isRightSide = new bool[64];


            for (int i = 0; i < 64; i++)
            {
                ITableItemRefYc yc = ycTable[(Key16)(i + 65)];

                if (yc.IsValidForCurrentMachine)
                {
                    isPresentOnMachine[i] = true;
                }

                if (yc.YcData.IsUsed)
                {
                    hasAssignment[i] = true;
                }
                if (yc.BasePosition is BasePosition.L or BasePosition.LL or BasePosition.LLL or BasePosition.LLLL)
                {
                    isRightSide[i] = true;
                }
            }

            foreach (ITableItemRefTechnicColor tc in tcTable)
            {
                if (tc.IsUsed)
                {
                    // Only indices below 64 are recorded.
                    int ycIndex = tc.AssignedYarnCarrierKey.Key - 65;
                    if (ycIndex < 64)
                    {
                        hasAssignment[ycIndex] = true;
                    }
                }
            }

            HashSet<int> tracksIllegalState = new HashSet<int>();


            for (int track = 0; track < numTracks; track++)
            {
                // left side
                bool hasset = false;
                for (int i = 0; i < 4; i++)
                {
                    int ni = 4 * track + i;
                    if (isPresentOnMachine[ni] && isRightSide[ni])
                    {
                        if (hasAssignment[ni])
                        {
                            hasset = true;
                        }
                        else if (hasset)
                        {
                            tracksIllegalState.Add(track);
                        }
                    }
                }
                // right side
                hasset = false;
                for (int i = 3; i >= 0; i--)
                {
                    int ni = 4 * track + i;
                    if (isPresentOnMachine[ni] && !isRightSide[ni])
                    {
                        if (hasAssignment[ni])
                        {
                            hasset = true;
                        }
                        else if (hasset)
                        {
                            tracksIllegalState.Add(track);
                        }
                    }
                }
            }

            if (tracksIllegalState.Count > 0)
            {
                string tracksMessage = string.Empty;
                foreach (int j in tracksIllegalState)
                {
                    tracksMessage = tracksMessage + (j + 1).ToString() + " ";
                }

                messages.Add(new YCA_InnerTrackPositionEmptyButOuterOccupiedMessage(tracksMessage, null));

                return false;
            }

            return true;
        }

        /// <summary>
        /// Per track, among present and occupied carriers, a Qw carrier may not share the track
        /// with a carrier that is neither Qw nor Qt, and a Qt carrier must be alone, so two Qt, or
        /// one Qt with any other, mark the track. Occupied here also covers carriers forced for the
        /// machine. Both messages can be added in one call.
        /// </summary>
        private static bool CheckQWAndQTTrackRestrictions(int numTracks, ITableRefYc ycTable, ITableRefTechnicColor tcTable, List<EvidenceMessage> messages)
        {
            int displayCount = 64;
            bool[] hasAssignment = new bool[displayCount];
            bool[] isPresentOnMachine = new bool[displayCount];
            bool[] isQWItem = new bool[displayCount];
            bool[] isQTItem = new bool[displayCount];

            for (int i = 0; i < displayCount; i++)
            {
                ITableItemRefYc yc = ycTable[(Key16)(i + 65)];

                if (yc.IsValidForCurrentMachine)
                {
                    isPresentOnMachine[i] = true;
                }

                if (yc.YcData.IsUsed || yc.IsForceUseForMachine)
                {
                    hasAssignment[i] = true;
                }

                if (yc.YarnCarrierType == YcType.InlayThreadQw)
                {
                    isQWItem[i] = true;
                }
                if (yc.YarnCarrierType == YcType.InlayThreadQt1 || yc.YarnCarrierType == YcType.InlayThreadQt2 || yc.YarnCarrierType == YcType.InlayThreadQt3)
                {
                    isQTItem[i] = true;
                }
            }

            foreach (ITableItemRefTechnicColor tc in tcTable)
            {
                if (tc.IsUsed)
                {
                    int ycIndex = tc.AssignedYarnCarrierKey.Key - 65;
                    if (ycIndex < displayCount)
                    {
                        hasAssignment[ycIndex] = true;
                    }
                }
            }

            HashSet<int> tracksIllegalState1 = new HashSet<int>();
            HashSet<int> tracksIllegalState2 = new HashSet<int>();

            for (int track = 0; track < numTracks; track++)
            {
                bool hasQW = false;
                bool hasOther = false;
                int colorCount = 0;

                for (int i = 0; i < 4; i++)
                {
                    int ni = 4 * track + i;
                    if (isPresentOnMachine[ni] && hasAssignment[ni])
                    {
                        if (isQTItem[ni])
                        {
                            colorCount++;
                        }
                        else if (isQWItem[ni])
                        {
                            hasQW = true;
                        }
                        else
                        {
                            hasOther = true;
                        }
                    }
                }

                if (hasOther && hasQW)
                {
                    tracksIllegalState1.Add(track);
                }

                // One Qt with a Qw also marks the track, e.g. Qt1 in column 0 and Qw in column 2.
                if ((colorCount > 1) || ((colorCount == 1) && (hasOther || hasQW)))
                {
                    tracksIllegalState2.Add(track);
                }
            }

            bool found = false;

            if (tracksIllegalState1.Count > 0)
            {
                string tracksMessage = string.Empty;
                foreach (int j in tracksIllegalState1)
                {
                    tracksMessage = tracksMessage + (j + 1).ToString() + " ";
                }

                messages.Add(new YCA_InvalidYCTypeCombinationOnTrack_QWAndNonQWMessage(tracksMessage, null));
                found = true;

            }

            if (tracksIllegalState2.Count > 0)
            {
                string tracksMessage = string.Empty;
                foreach (int j in tracksIllegalState2)
                {
                    tracksMessage = tracksMessage + (j + 1).ToString() + " ";
                }

                messages.Add(new YCA_InvalidYCTypeCombinationOnTrack_QTMessage(tracksMessage, null));
                found = true;

            }

            if (found)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Reports empty plating and multisystem colours, then classifies every colour with
        /// ColorChecker.CheckMemberColors, stores the kind on the entry and turns each error kind
        /// into its message. All colours are visited, so one call can add several messages.
        /// </summary>
        private bool CheckPlatingAndMultisystemColors(ColorFactory colorFactory, bool KWMode, List<EvidenceMessage> messages)
        {
            bool good = true;

            foreach (ColorEntry ce in colorFactory.AllColors)
            {
                if (ce.IsPlating && !ce.MemberColors.Any())
                {
                    good = false;
                    var message = new YCA_EmptyPlatingColorUsedMessage(ce.Name, null);

                    messages.Add(message);
                }
                if (ce.IsMultiSystem && !ce.MemberColors.Any())
                {
                    var message = new YCA_EmptyMultisystemColorUsedMessage(ce.Name, null);

                    messages.Add(message);
                    good = false;
                }

                // The check uses the colour index without subcolour.
                var binState = ColorChecker.CheckMemberColors(order, (Key16)(ushort)ce.ColorIndexWithoutSubcolor, KWMode, out string error);

                ce.ColorKind = binState;
                switch (binState)
                {
                    case ColorChecker.ColorKind.MSErrorWrongNumberOfColors:
                        {
                            var message = new YCA_MSErrorWrongNumberOfColorsMessage(ce.Name, null);
                            messages.Add(message);
                            good = false;
                        }
                        break;
                    case ColorChecker.ColorKind.MSErrorDifferentYarnColors:
                        {
                            var message = new YCA_MSErrorDifferentYarnColorsMessage(ce.Name, null);
                            messages.Add(message);
                            good = false;
                        }
                        break;
                    case ColorChecker.ColorKind.MsErrorSameMagazinOrYcColorMoreThanOnce:
                        {
                            var message = new YCA_MsErrorSameMagazinOrYcColorMoreThanOnceMessage(ce.Name, null);
                            messages.Add(message);
                            good = false;
                        }
                        break;
                    case ColorChecker.ColorKind.MsErrorPlatingWrong:
                        {
                            var message = new YCA_MsErrorPlatingWrongMessage(ce.Name, null);
                            messages.Add(message);
                            good = false;
                        }
                        break;
                    case ColorChecker.ColorKind.MsErrorWrongColorCombination:
                        {
                            var message = new YCA_MsErrorWrongColorCombinationMessage(ce.Name, null);
                            messages.Add(message);
                            good = false;
                        }
                        break;
                    case ColorChecker.ColorKind.PtErrorIdenticalColors:
                        {
                            var message = new YCA_PTErrorSameColorMoreThanOnceMessage(ce.Name, null);
                            messages.Add(message);
                            good = false;
                        }
                        break;
                    case ColorChecker.ColorKind.PtErrorWrongNumberOfColors:
                        {
                            var message = new YCA_PTErrorWrongNumberOfColorsMessage(ce.Name, null);
                            messages.Add(message);
                            good = false;
                        }
                        break;
                    case ColorChecker.ColorKind.PtErrorWrongColorCombination:
                        {
                            var message = new YCA_PtErrorWrongColorCombinationMessage(ce.Name, null);
                            messages.Add(message);
                            good = false;
                        }
                        break;
                    case ColorChecker.ColorKind.PtErrorWrongYCForMachine:
                        {
                            var message = new YCA_YcColorsInPlatingColorAreNotSupportedOnCurrentKnittingMachineMessage(ce.Name, error, null);
                            messages.Add(message);
                            good = false;
                        }
                        break;
                    // nothing to do
                    case ColorChecker.ColorKind.OK: break;
                    case ColorChecker.ColorKind.MsOkMagazinOrYC: break;
                    case ColorChecker.ColorKind.MsOkYarnColor: break;
                    case ColorChecker.ColorKind.MsOkPlatingYarnColors: break;
                    case ColorChecker.ColorKind.MsOkPlatingYcColors: break;
                    case ColorChecker.ColorKind.Plating: break;
                }
            }

            return good;
        }

        /// <summary>
        /// Calculate a track assignment for the given restrictions matrix.
        /// </summary>
        private static bool CalculateTrackAssignment(YarnCarrierAreaRestrictionMatrix restrictionMatrix,
            YcAssignmentArgyleSecureYarnInsertion ycAssignmentArgyleSecureYarnInsertion,
            IgnoreRule ignoreRule,
            ulong ignoreMask,
            List<EvidenceMessage> messages,
            ulong maskOfValidYarnCarriers,
            (int, int)[] posRangePerTrack,
            ulong ignorefixedYcsFromYcStateMask,
            bool doNotCalculateZOrder,
            int trackRangeDelta,
            FancyStitchMode fancyMode,
            int numPositionsPerTrack,
            int minPosAllTracks,
            YarnCarrierTrackInformation ycTrackInfo,
            int numYcsTotal,
            int numTracks,
            bool[] isLeftSide,
            int columeShift,
            SpansOfOrder s,
            ulong[] masksOfEquivalentYcAreas,
            out int[][] trackAssignment,
            out ulong maskOfKnowUncoverableIndices,
            out bool zOrderIgnored)
        {
            // Turns a restriction matrix into a track table in stages: fixed tracks, columns and
            // z-order from FindFixedTracksColumnesAndDepthOrder; candidate sets from
            // Valid4ElementSets64; an exact cover from the DLX solver with as few relaxations as
            // possible; spreading areas onto empty tracks; and a legal order of tracks and of
            // positions on each. trackAssignment[track][position] holds a sorted index or a pseudo
            // index. maskOfKnowUncoverableIndices is set only when the first cover fails.
            trackAssignment = null;
            maskOfKnowUncoverableIndices = 0;

            int[] fixedTrack;
            int[] fixedColumn;
            ulong[] maskOfSmallerYCs;
            bool[] isSmalerThanSomething;
            bool[] isLargerThanSomething;

            // Preferred side is used (Float mode is another version's) only when z-order is
            // neither skipped by the caller nor by the rule table.
            bool useUsersPreferedYCSide = true /* fancyMode != FancyStitchMode.Float: other version */;
            // Passed as mainColorIsRear, so CalculateZOrder here records the enclosing span's area
            // as the smaller element of each pair.
            bool useLongFloat = false /* fancyMode == FancyStitchMode.Long: other version */;
            zOrderIgnored = false;

            // Either the caller or the rule table can turn off z-order and preferred sides.
            if (doNotCalculateZOrder)
            {
                useUsersPreferedYCSide = false;
            }
            if (ignoreZOrder[(int)ignoreRule])
            {
                useUsersPreferedYCSide = false;
            }

            YarnAreaCalculator.YarnAreaRestrictions.UnaryRes[] additionalLeftRightRestrictions;
            int numPseudoYarnCarriersUsed;
            (int, int)[] trackRange;
            // Fails when a column preset falls outside the track's positions, without a message,
            // or when blocked positions cannot be placed, with one.
            if (!FindFixedTracksColumnesAndDepthOrder(ycTrackInfo, out fixedTrack, out fixedColumn, out maskOfSmallerYCs, out isSmalerThanSomething, out isLargerThanSomething, out additionalLeftRightRestrictions, out numPseudoYarnCarriersUsed, out trackRange, messages, useUsersPreferedYCSide, useLongFloat, columeShift,
                ignoreRule, ignoreMask, ignorefixedYcsFromYcStateMask, trackRangeDelta, posRangePerTrack, numTracks, numPositionsPerTrack, maskOfValidYarnCarriers, s))
            {
                return false;
            }

            if (s.SortedYcAreas.Length > numYcsTotal)
            {
                messages.Add(new YCA_TrackAssignmentToManyYarnCarriersMessage(s.SortedYcAreas.Length, null));
                return false;
            }

            // Relaxations the set builder may use; their order here is the order in which the
            // greedy loop below tries to give them up.
            ProblemKind[] allRules = new ProblemKind[]
            {
                ProblemKind.IgnoreZOrderBlockHigh,
                ProblemKind.IgnoreZOrderBlockLow,
                ProblemKind.IgnoreZOrder,
                ProblemKind.IgnoreQMustBeAloneOnTrack,
                ProblemKind.IgnoreMultipartMustBeOnSameTrack,
                ProblemKind.IgnoredPreferedTrackSideLevel3,
                ProblemKind.IgnoredPreferedTrackSideLevel2,
                ProblemKind.IgnoredPreferedTrackSideLevel1, 
                ProblemKind.IgnoredPreferedTrackSideLevel0,
                ProblemKind.MoreThan3YarnCarriersOnTrack,
                ProblemKind.MoreThan2YarnCarriersOnTrack,
                ProblemKind.MoreThan1YarnCarrierOnTrack
            };

            ProblemKind allRulesOr = 0;
            foreach (ProblemKind rule in allRules)
            {
                allRulesOr |= rule;
            }

            // Sets are sized from the matrix plus pseudo carriers that block positions.
            Valid4ElementSets64 sets = new Valid4ElementSets64(restrictionMatrix.GetSize(), numPseudoYarnCarriersUsed, numTracks, numPositionsPerTrack, isLeftSide, columeShift);

            var result = sets.CreateFromRestrictions(restrictionMatrix, additionalLeftRightRestrictions, fixedTrack, fixedColumn, maskOfSmallerYCs, isSmalerThanSomething, isLargerThanSomething, trackRange, maskOfValidYarnCarriers, masksOfEquivalentYcAreas, allRulesOr);
            // Unless the rule is IgnoreEverything or IgnoreZOrder, valid secure-insertion data
            // lets the intarsia algorithm propose tracks. They are tried on a copy of the fixed
            // tracks; if the sets then report another status they are rebuilt from the original
            // presets, and if both report ZCheckOk the proposal is also written into fixedTrack
            // for the ordering steps.
            if (ycAssignmentArgyleSecureYarnInsertion is not null && ycAssignmentArgyleSecureYarnInsertion.InputDataIsValid()
                 && ignoreRule != IgnoreRule.IgnoreEverything
                 && ignoreRule != IgnoreRule.IgnoreZOrder
                 && ycAssignmentArgyleSecureYarnInsertion.CalculateYcAssignmentForIntarsiaAreas(restrictionMatrix, sets, fixedTrack, fixedColumn, numTracks, numPositionsPerTrack, true /* fancyMode != FancyStitchMode.Short: other version */))
            {
                int[] intarsiaTrackPreset = ycAssignmentArgyleSecureYarnInsertion.YcAssignmentFromM1IntartsiaAlgorithm();
                int[] newTrackPreset = (int[])fixedTrack.Clone();

                if (TransferPresetsToFixedTracks(intarsiaTrackPreset, newTrackPreset))
                {
                    TrackAssignmentStatusMessageID newResult = sets.CreateFromRestrictions(restrictionMatrix, additionalLeftRightRestrictions, newTrackPreset, fixedColumn, maskOfSmallerYCs, isSmalerThanSomething, isLargerThanSomething, trackRange, maskOfValidYarnCarriers, masksOfEquivalentYcAreas, allRulesOr);
                    if (result != newResult)
                    {
                        sets.CreateFromRestrictions(restrictionMatrix, additionalLeftRightRestrictions, fixedTrack, fixedColumn, maskOfSmallerYCs, isSmalerThanSomething, isLargerThanSomething, trackRange, maskOfValidYarnCarriers, masksOfEquivalentYcAreas, allRulesOr);
                    }
                    else if (result == TrackAssignmentStatusMessageID.TrackAssignmentZCheckOk)
                    {
                        TransferPresetsToFixedTracks(intarsiaTrackPreset, fixedTrack);
                    }
                }
            }

            // Z-order problems (5 to 8) tell Run to retry without z-order; preset problems (9 and
            // 10) fail outright.
            switch (result)
            {
                case TrackAssignmentStatusMessageID.TrackAssignmentNoZOrderPossibleOnlyCirclesExist:
                    messages.Add(new YCA_TrackAssignmentNoZOrderPossibleOnlyCirclesExistMessage(null));
                    zOrderIgnored = true;
                    return false;
                case TrackAssignmentStatusMessageID.TrackAssignmentNoZOrderPossibleAtLeastOneCircleExists:
                    messages.Add(new YCA_TrackAssignmentNoZOrderPossibleAtLeastOneCircleExistsMessage(null));
                    zOrderIgnored = true;
                    return false;
                case TrackAssignmentStatusMessageID.TrackAssignmentNoZOrderPossibleToManyZLayersRequired:
                    messages.Add(new YCA_TrackAssignmentNoZOrderPossibleToManyZLayersRequiredMessage(null));
                    zOrderIgnored = true;
                    return false;
                case TrackAssignmentStatusMessageID.TrackAssignmentNoZOrderPossibleZOrderConflictsWithFixedTracks:
                    messages.Add(new YCA_TrackAssignmentNoZOrderPossibleZOrderConflictsWithFixedTracksMessage(null));
                    zOrderIgnored = true;
                    return false;
                case TrackAssignmentStatusMessageID.TrackAssignmentNoZOrderPossibleYarnCarrierFixedToNonExistentTrack:
                    messages.Add(new YCA_TrackAssignmentNoZOrderPossibleYarnCarrierFixedToNonExistentTrackMessage(null));
                    return false;
                case TrackAssignmentStatusMessageID.TrackAssignmentNoZOrderPossibleToManyYarnCarriersFixedOnSameTrack:
                    messages.Add(new YCA_TrackAssignmentNoZOrderPossibleTooManyYarnCarriersFixedOnSameTrackMessage(null));
                    return false;
                default:
                    break;
            }

            // Keeps only the relaxations the sets actually need.
            ProblemKind problemkind = sets.OverallProblemMask;
            allRulesOr &= problemkind;

            FdfTrackAssignmentDLX dlxSolver = new FdfTrackAssignmentDLX();
            // First cover with every needed relaxation allowed; when even that fails, the solver's
            // uncoverable indices go back to Run so it can drop previous assignments.
            bool ok = dlxSolver.FindCoverage64(sets, out ulong[] solution);

            if (!ok)
            {
                messages.Add(new YCA_TrackAssignmentNoCoverageOfTracksPossibleMessage(null));
                maskOfKnowUncoverableIndices = sets.MaskOfKnownUncoverableIndices;
                return false;
            }
            // Calls SetMinDistance with classes from MaxDistanceClass downward and keeps the first
            // class that still covers; curParIndex stays at that class.
            int curParIndex = sets.MaxDistanceClass();
            for (; curParIndex >= 0; curParIndex--)
            {
                sets.SetMinDistance(curParIndex, allRulesOr);
                ok = dlxSolver.FindCoverage64(sets, out solution);
                if (ok)
                {
                    break;
                }
            }

            // Greedy: each needed relaxation is switched off in turn and switched back on only
            // when the cover then fails; with IgnoreZOrder and MoreThan1YarnCarrierOnTrack needed,
            // the first may have to stay while the second can go.
            foreach (ProblemKind problem in allRules)
            {
                if ((problemkind & problem) != 0)
                {
                    allRulesOr &= ~problem;
                    sets.SetMinDistance(curParIndex, allRulesOr);

                    ok = dlxSolver.FindCoverage64(sets, out solution);
                    if (!ok)
                    {
                        allRulesOr |= problem;
                    }
                }
            }

            // When z-order still has to be ignored, tries keeping it by allowing crowded tracks
            // and z-order blocks instead; if that covers, it tries classes 6 down to 0 and adopts
            // the first that works, then tries to give up the four extra relaxations again.
            if ((allRulesOr & ProblemKind.IgnoreZOrder) is not 0)
            {
                ProblemKind[] zRules = new ProblemKind[]
                {
                    ProblemKind.MoreThan2YarnCarriersOnTrack,
                    ProblemKind.MoreThan3YarnCarriersOnTrack,
                    ProblemKind.IgnoreZOrderBlockHigh,
                    ProblemKind.IgnoreZOrderBlockLow
                };
                ProblemKind bestProblem = allRulesOr;
                bestProblem &= ~ProblemKind.IgnoreZOrder;

                foreach (ProblemKind problem in zRules)
                {
                    bestProblem |= problem;
                }
                sets.SetMinDistance(0, bestProblem);
                ok = dlxSolver.FindCoverage64(sets, out solution);

                if (ok)
                {
                    for (curParIndex = 6; curParIndex >= 0; curParIndex--)
                    {
                        sets.SetMinDistance(curParIndex, bestProblem);
                        ok = dlxSolver.FindCoverage64(sets, out solution);
                        if (ok)
                        {
                            allRulesOr = bestProblem;
                            break;
                        }

                    }

                }

                foreach (ProblemKind problem in zRules)
                {
                    if ((problemkind & problem) != 0)
                    {
                        allRulesOr &= ~problem;
                        sets.SetMinDistance(curParIndex, allRulesOr);

                        ok = dlxSolver.FindCoverage64(sets, out solution);
                        if (!ok)
                        {
                            allRulesOr |= problem;
                        }
                    }
                }
            }
            else if ((allRulesOr & ProblemKind.IgnoreLockedTracks) is not 0)
            {
                allRulesOr &= ~ProblemKind.IgnoreLockedTracks;
                sets.SetMinDistance(curParIndex, allRulesOr);

                ok = dlxSolver.FindCoverage64(sets, out solution);
                if (!ok)
                {
                    allRulesOr |= ProblemKind.IgnoreLockedTracks;
                }
            }


            // The last probe may have failed after an earlier success, so the cover is recomputed
            // with the final rules to make solution match them.
            if (!ok)
            {
                sets.SetMinDistance(curParIndex, allRulesOr);
                ok = dlxSolver.FindCoverage64(sets, out solution);
            }

            if (!ok)
            {
                messages.Add(new YCA_TrackAssignmentNoCoverageOfTracksPossibleMessage(null));
                return false;
            }

            // Notices for relaxations that stayed on; Run reads the blocked-tracks notice to
            // choose its failure message.
            if ((allRulesOr & ProblemKind.IgnoreLockedTracks) is not 0)
            {
                messages.Add(new YCA_TrackAssignmentNotPossibleDueToBlockedTracksMessage(null));
            }

            if ((allRulesOr & ProblemKind.IgnoreZOrder) is not 0)
            {
                messages.Add(new YCA_TrackAssignmentZOrderRequirementsIgnoredMessage(null));
            }

            if ((allRulesOr & ProblemKind.IgnoreMultipartMustBeOnSameTrack) is not 0)
            {
                messages.Add(new YCA_MultipartYcsNotOnSameTrackMessage(null));
            }
            if ((allRulesOr & ProblemKind.IgnoreQMustBeAloneOnTrack) is not 0)
            {
                messages.Add(new YCA_QYarnCarrierCouldNotBePlacedALoneOnATrackMessage(null));
            }

            // every node has a different number of products
            int[] widthPerArea = new int[sets.numPositions];
            // widthPerArea
            for (int i = 0; i < restrictionMatrix.AreaInfos.Length; i++)
            {
                widthPerArea[i] = restrictionMatrix.AreaInfos[i].numStiches;
            }


            // Equivalent areas are never moved between tracks.
            ulong maskOfEquvalentPositions = 0;
            if (masksOfEquivalentYcAreas is not null)
            {
                foreach (ulong mask in masksOfEquivalentYcAreas)
                {
                    maskOfEquvalentPositions |= mask;
                }
            }

            // For each track's bitmask (bits 0..31 as area indices), movable areas are real ones
            // without fixed track or column and not equivalent; countFifteen counts all real areas
            // on the track.
            List<int>[] movableBits = new List<int>[solution.Length];

            // k1, k2, k3 per track
            int[] countFifteen = new int[solution.Length];

            for (int sol = 0; sol < solution.Length; sol++)
            {
                movableBits[sol] = new List<int>();

                ulong nextSol = solution[sol];

                for (int bit = 0; bit < 32; bit++)
                {
                    // verify if bit at position nextInex is movable
                    if ((nextSol & ((ulong)1 << bit)) != 0)
                    {
                        if (bit < restrictionMatrix.AreaInfos.Length)
                        {
                            if (fixedTrack[bit] < 0 &&
                                fixedColumn[bit] < 0 &&
                                (maskOfEquvalentPositions & ((ulong)1 << bit)) == 0)
                            {
                                movableBits[sol].Add(bit);
                            }

                            // count FDF occurences for determination of spare tracks when
                            // there would be more than 3 yarn carriers on a track
                            countFifteen[sol]++;
                        }
                    }
                }
            }

            // How many areas a track may give away while keeping at least one: with two or more
            // real areas, all movable ones, less one when every area is movable. A track with two
            // movable and one fixed area gives 2; one with two movable only gives 1.
            int[] posEmptyPerTrack = new int[solution.Length];

            List<int> zeroBits = new List<int>();
            List<MovableYC> movable = new List<MovableYC>();


            // Empty tracks receive areas in the loop below.
            for (int sol = 0; sol < solution.Length; sol++)
            {
                if (solution[sol] == 0)
                {
                    zeroBits.Add(sol);
                }

                if (movableBits[sol].Count > 0 && countFifteen[sol] >= 2)
                {

                    if (movableBits[sol].Count == countFifteen[sol])
                    {
                        posEmptyPerTrack[sol] += movableBits[sol].Count - 1;
                    }
                    else
                    {
                        posEmptyPerTrack[sol] += movableBits[sol].Count;
                    }
                }

                foreach (int bitIndex in movableBits[sol])
                {
                    movable.Add(new MovableYC(sol, bitIndex, widthPerArea[bitIndex]));
                }
            }

            // sort for descendig numStitches
            movable.Sort((a, b) =>
                {
                    return b.Score - a.Score;
                });

            // Each empty track takes the last movable area whose track still has spare; entries
            // from tracks without spare are dropped while searching. Once the list is empty,
            // remaining empty tracks stay empty.
            foreach (int destIndex in zeroBits)
            {
                bool found = false;
                int count = 0;
                // take highest scoring from last
                while (!found)
                {
                    count = movable.Count;
                    if (count == 0)
                    {
                        break;
                    }

                    MovableYC item = movable.Last();
                    movable.RemoveAt(count - 1);

                    if (posEmptyPerTrack[item.Track] > 0)
                    {
                        found = true;

                        // Bits stay below 32, so the uint masks keep every area bit.
                        solution[item.Track] &= ~(uint)((ulong)1 << item.Bit);
                        solution[destIndex] |= (uint)((ulong)1 << item.Bit);

                        posEmptyPerTrack[item.Track]--;
                    }
                }

                if (count == 0)
                {
                    break;
                }
            }

            // Total stitches per track after the moves, for FindLegalOrderOfTracks.
            int[] distance = new int[solution.Length];

            for (int sol = 0; sol < solution.Length; sol++)
            {
                distance[sol] = 0;
                for (int bit = 0; bit < 32; bit++)
                {
                    if ((solution[sol] & (1ul << bit)) is not 0)
                    {
                        distance[sol] += widthPerArea[bit];
                    }
                }
            }

            // Limit passed to FindLegalOrderOfTracks; with locked tracks ignored it becomes the
            // count of yc areas.
            int maxstitches = 64;
            if ((allRulesOr & ProblemKind.IgnoreLockedTracks) is not 0)
            {
                maxstitches = s.YcAreas.Count;
            }

            // No legal order of tracks means no assignment, reported as no z-order found.
            if (!dlxSolver.FindLegalOrderOfTracks(maskOfSmallerYCs, fixedTrack, trackRange, solution, distance, out ulong[] listOfLegalBitOrders, maxstitches, allRulesOr))
            {
                messages.Add(new YCA_TrackAssignmentNoZOrderFoundMessage(null));
                return false;
            }

            // A track whose order cannot be found fails the call without a message.
            trackAssignment = new int[numTracks][];
            for (int sol = 0; sol < numTracks; sol++)
            {
                dlxSolver.FindOrderOnTrack(listOfLegalBitOrders[sol], allRulesOr, out trackAssignment[sol]);
                if (trackAssignment[sol] is null)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Derives from the smallest base position which solver positions are on the left and the
        /// shift from position to carrier column. One position: -1 is left with shift 1, else right
        /// with shift 2. Two: -2 both left, -1 left then right with shift 1, 1 both right with
        /// shift 2; other values leave both right with shift 0. Four: the first -min positions are
        /// left, shift 0, e.g. -2 gives left, left, right, right.
        /// </summary>
        private static void CalculateLeftSideInfos(int minPosAllTracks, bool[] isLeftSide, out int columeShift)
        {
            columeShift = 0;
            // 0-1
            if (isLeftSide.Length == 1)
            {
                if (minPosAllTracks == -1)
                {
                    isLeftSide[0] = true;
                    columeShift = 1;
                }
                else
                {
                    isLeftSide[0] = false;
                    columeShift = 2;
                }
            }
            else if (isLeftSide.Length == 2)
            {
                if (minPosAllTracks == -2)
                {
                    isLeftSide[0] = true;
                    isLeftSide[1] = true;
                    columeShift = 0;
                }
                else if (minPosAllTracks == -1)
                {
                    isLeftSide[0] = true;
                    isLeftSide[1] = false;
                    columeShift = 1;
                }
                else if (minPosAllTracks == 1)
                {
                    isLeftSide[0] = false;
                    isLeftSide[1] = false;
                    columeShift = 2;
                }
            }
            else
            {
                if (minPosAllTracks == -4)
                {
                    isLeftSide[0] = true;
                    isLeftSide[1] = true;
                    isLeftSide[2] = true;
                    isLeftSide[3] = true;
                    columeShift = 0;
                }
                else if (minPosAllTracks == -3)
                {
                    isLeftSide[0] = true;
                    isLeftSide[1] = true;
                    isLeftSide[2] = true;
                    isLeftSide[3] = false;
                    columeShift = 0;
                }
                else if (minPosAllTracks == -2)
                {
                    isLeftSide[0] = true;
                    isLeftSide[1] = true;
                    isLeftSide[2] = false;
                    isLeftSide[3] = false;
                    columeShift = 0;
                }
                else if (minPosAllTracks == -1)
                {
                    isLeftSide[0] = true;
                    isLeftSide[1] = false;
                    isLeftSide[2] = false;
                    isLeftSide[3] = false;
                    columeShift = 0;
                }
                else
                {
                    isLeftSide[0] = false;
                    isLeftSide[1] = false;
                    isLeftSide[2] = false;
                    isLeftSide[3] = false;
                    columeShift = 0;
                }
            }
        }


        /// <summary>
        /// Scans all spans for the colour whose index without subcolour is 201 and for the first
        /// and last non-technic span up to each pattern's first full-width row holding a magazine
        /// span. That row's magazine area becomes the pattern's ycIndexToStartFromTheRight, 0 when
        /// no such row exists. When colour 201 occurs and both spans exist, it picks one area to
        /// substitute by another, plating and multisystem spans excluded.
        /// </summary>
        private static void FindRibColorAndFirstNonTechnicColorsFromSpans(SpansOfOrder spansOfOrder, out int substituteThisYcArea, out int byThisYcArea, out int[] ycIndexToStartFromTheRight)
        {
            SpansOfSinglePattern[] spans = spansOfOrder.SpansOfSinglePattern;
            substituteThisYcArea = -1;
            byThisYcArea = -1;

            ycIndexToStartFromTheRight = new int[spans.Length];

            LinkedYarnSegmentSpan.PerColorData firstColor = null;
            LinkedYarnSegmentSpan.PerColorData lastColor = null;
            bool foundY = false;
            int YIndex = -1;

            for (int p = 0; p < spans.Length; p++)
            {
                // These flags reset per pattern, while firstColor keeps the first span of the
                // whole order and lastColor the last one seen before a cut-off row.
                bool seenOnLeftFullRow = false;
                bool seenOnLeftFullRowAndPastIt = false;
                for (int y = 0; y < spans[p].Length; y++)
                {
                    YarnSegmentSpanRow row = spans[p].ColorRow(y);

                    foreach (YarnSegmentSpan span in row)
                    {
                        if (span.Color is not null)
                        {
                            if (span.Color.ColorIndexWithoutSubcolor == 201)
                            {
                                foundY = true;
                                // Records the area of the last span found with colour 201.
                                YIndex = spansOfOrder.YarnAreas[span.dataPerColor[0].YAIndex].YcAreaIndex;
                            }

                            if (!span.Color.IsTechnic)
                            {
                                // Only the first full-width row with a magazine span sets the
                                // start index; rows after it stop updating firstColor and
                                // lastColor.
                                if (row.IsFullWidthRow && !seenOnLeftFullRow && span.Color.IsMagazin)
                                {
                                    seenOnLeftFullRow = true;

                                    ycIndexToStartFromTheRight[p] = spansOfOrder.YarnAreas[span.dataPerColor[0].YAIndex].YcAreaIndex;
                                }
                                if (!seenOnLeftFullRowAndPastIt)
                                {
                                    if (firstColor == null)
                                    {
                                        firstColor = span.dataPerColor[0];
                                    }
                                    lastColor = span.dataPerColor[0];
                                }

                            }
                        }
                    }

                    if (seenOnLeftFullRow)
                    {
                        seenOnLeftFullRowAndPastIt = true;
                    }
                }
            }

            if (!foundY)
            {
                return;
            }

            if (firstColor is null || lastColor is null)
            {
                return;
            }

            bool YCInTCModeEnabled = false;
            if (foundY)
            {
                // Whether technic colour 201's assigned carrier is a carrier colour decides the
                // direction of the substitution.
                if (spansOfOrder.ColorFactory.order.RecolorSlimState.TableTechnicColorRecolor[(Key16)(ushort)201].AssignedYarnCarrierKey.GetTableColorType() == TableColorTypes.YarnCarrierColor)
                {
                    YCInTCModeEnabled = true;
                }
            }

            // do not allow plating or multi system colors
            if (firstColor.ExpandedColor.PlatingColor != null || firstColor.ExpandedColor.MultisystemColor != null)
            {
                firstColor = null;
            }
            bool firstIsYarnCarrier = firstColor?.ExpandedColor.Color.IsYarnCarrier ?? false;

            if (lastColor.ExpandedColor.PlatingColor != null || lastColor.ExpandedColor.MultisystemColor != null)
            {
                lastColor = null;
            }
            bool lastIsYarnCarrier = lastColor?.ExpandedColor.Color.IsYarnCarrier ?? false;

            // In this mode the last, or else the first, chosen area that is not itself a carrier
            // is substituted by the 201 area; otherwise the 201 area is substituted by the last
            // chosen area.
            if (YCInTCModeEnabled)
            {
                if (lastColor != null && !lastIsYarnCarrier)
                {
                    substituteThisYcArea = spansOfOrder.YarnAreas[lastColor.YAIndex].YcAreaIndex;
                    byThisYcArea = YIndex;
                }
                else if (firstColor != null && !firstIsYarnCarrier)
                {
                    substituteThisYcArea = spansOfOrder.YarnAreas[firstColor.YAIndex].YcAreaIndex;
                    byThisYcArea = YIndex;
                }
            }
            else
            {
                if (lastColor != null)
                {
                    substituteThisYcArea = YIndex;
                    byThisYcArea = spansOfOrder.YarnAreas[lastColor.YAIndex].YcAreaIndex;
                }
            }
        }

        /// <summary>
        /// Each technic area receives its technic colour's assigned key; other areas keep their
        /// value.
        /// </summary>
        private static void SetAssignedYarnCarriersForAllTechniccolors(SpansOfOrder spansOfOrder)
        {
            ITableRefTechnicColor tableTC = spansOfOrder.ColorFactory.order.RecolorSlimState.TableTechnicColorRecolor;

            foreach (YcArea ycArea in spansOfOrder.YcAreas)
            {
                if (ycArea.DesignColorKey.GetTableColorType() == TableColorTypes.TechnicColor)
                {
                    ITableItemRefTechnicColor tcItem = tableTC[ycArea.DesignColorKey];
                    ycArea.AssignedYarnCarrierIndex = tcItem.AssignedYarnCarrierKey.Key;
                }
            }
        }

        /// <summary>
        /// Sintral technic colours keep their carrier; every other technic colour is marked unused
        /// and loses its key.
        /// </summary>
        private void ClearAllTechnikYarnCarriers(ITableRefYc ycTable)
        {
            foreach (ITableItemRefTechnicColor tcItem in ycTable.TableTechnicColor)
            {
                if (!tcItem.IsFromSintralFunction)
                {
                    tcItem.IsUsedByTechnicalColor = false;
                    tcItem.AssignedYarnCarrierKey = Key16.Empty;
                }
            }
        }

        /// <summary>
        /// Needle data, carrier and technic colour tables, multisystem and plating members, then
        /// weft carrier types; each step reads the new keys already stored on yarn and yc areas.
        /// </summary>
        private static void WriteBackYarnCarriers(SpansOfOrder spansOfOrder, IOrderData order, bool initialisieren)
        {
            WriteBackNeedleData(spansOfOrder, order);
            WriteBackYcAndTcTable(spansOfOrder, initialisieren);
            WriteBackMultisystem(spansOfOrder);
            WriteBackPlating(spansOfOrder);
            WriteBackWeftYcsAndSetYcTypes(spansOfOrder);
        }

        /// <summary>
        /// For each pattern row with a recolor row (negative indices are skipped), writes the yarn
        /// area's new key into the front and rear yc definition cells covered by each atomic
        /// non-technic span. Only non-zero cells are overwritten, so cells without a definition
        /// stay empty. The low byte of the key is written, e.g. 70 stays 70.
        /// </summary>
        private static void WriteBackNeedleData(SpansOfOrder spansOfOrder, IOrderData order)
        {
            int[][] rowIndexsInRecolorSlimState = order.OrderedSinglePatterns.Select(s => s.RowIndexsInRecolorSlimState).ToArray();

            for (int p = 0; p < spansOfOrder.SpansOfSinglePattern.Length; p++)
            {
                for (int y=0; y<spansOfOrder.SpansOfSinglePattern[p].Length; y++)
                {

                    int ys = rowIndexsInRecolorSlimState[p][y];
                    if (ys >= 0)
                    {
                        IRowData row = order.RecolorSlimState.GetRowByIndex(ys);

                        INeedleDataYcDefinitionColorKeyFrontRw ischussFrontRw = row.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).GetWriteable();
                        INeedleDataYcDefinitionColorKeyRearRw ischussRearRw =row.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear).GetWriteable();

                        INeedleDataNeedleAction frontAction = row.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionFront);
                        INeedleDataNeedleAction rearAction = row.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionRear);


                        foreach (LinkedYarnSegmentSpan span in spansOfOrder.SpansOfSinglePattern[p].LinkedColorRow(y))
                        {
                            if (span.Color is not null)
                            {
                                if (span.Color.IsAtomic && !span.Color.IsTechnic)
                                {
                                    int yarnKey = -1;
                                    if (span.dataPerColor[0].YAIndex >= 0)
                                    {
                                        yarnKey = spansOfOrder.YarnAreas[span.dataPerColor[0].YAIndex].ycKey.Key;
                                    }

                                    if (yarnKey >= 0)
                                    {
                                        uint yarnIndex = (uint)(yarnKey & 0xff);
                                        span.CalculateRanges(ischussFrontRw.Length, ischussRearRw.Length,
                                            out int rangeLeftFront, out int rangeRightFront, out int rangeLeftBack, out int rangeRightBack);
                                        for (int i = rangeLeftFront; i <= rangeRightFront; i++)
                                        {
                                            ushort u16xvalue = (ushort)yarnIndex;
                                            if (true /* frontAction[i] != NeedleActionId.OutOfWork: other version */ && ischussFrontRw[i].Key != 0)
                                            {
                                                ischussFrontRw[i] = (Key16)u16xvalue;
                                            }
                                        }

                                        for (int i = rangeLeftBack; i <= rangeRightBack; i++)
                                        {
                                            ushort u16xvalue = (ushort)yarnIndex;
                                            if (true /* rearAction[i] != NeedleActionId.OutOfWork: other version */ && ischussRearRw[i].Key != 0)
                                            {
                                                ischussRearRw[i] = (Key16)u16xvalue;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // The writeable views are stored back into the row with Set.
                        row.Set(NeedleDataKind.YcDefinitionColorKeyFront, ischussFrontRw);
                        row.Set(NeedleDataKind.YcDefinitionColorKeyRear, ischussRearRw);

                    }
                }
            }
        }

        /// <summary>
        /// Writes new keys into the carrier and technic colour tables. Technic areas set their
        /// colour's carrier and that carrier's opposite-side flag; areas that had a magazine move
        /// its entry to the new key through CopyYCEntryNormal; areas that had a carrier update its
        /// flags. Carriers 65..127 not written are reinitialised, and with initialisieren
        /// ResetSen2ToSen4Data runs.
        /// </summary>
        private static void WriteBackYcAndTcTable(SpansOfOrder spansOfOrder, bool initialisieren)
        {
            IYcViewBusiness yb = DependencyInjectionFactory.GetInstance<IYcViewBusiness>();

            ITableRefYc ycTable = spansOfOrder.ColorFactory.ycTable;
            ITableRefTechnicColor tcTable = spansOfOrder.ColorFactory.tcTable;

            HashSet<int> shouldBePresent = new HashSet<int> ();
            foreach (YcArea yca in spansOfOrder.YcAreas)
            {
                if ((yca.ycOrMagazinKey.Key >= 0) && (yca.oldYcOrMagazinKey.Key >= (int)Key.FirstMagazin && yca.oldYcOrMagazinKey.Key <= (int)Key.LastMagazin))
                {
                    shouldBePresent.Add(yca.oldYcOrMagazinKey.Key);
                }

            }

            // Index is key - 65 as unsigned, so keys below 65 wrap to large values and magazine
            // keys give 64 or more; both fall outside the 63 tracked entries.
            const int numValid = 63;
            bool[] areWritten = new bool[numValid];

            for (int i = 0; i < spansOfOrder.YcAreas.Count; i++)
            {

                YcArea yca = spansOfOrder.YcAreas[i];
                if (yca.DesignColorKey.GetTableColorType() == TableColorTypes.TechnicColor)
                {
                    if (yca.ycOrMagazinKey.Key != (ushort)Key.Empty)
                    {
                        ITableItemRefYc ycItem = ycTable[yca.ycOrMagazinKey];

                        ITableItemRefTechnicColor tcItem = tcTable[yca.DesignColorKey];

                        ycItem.IsKnitInOppositeSide = yca.WriteKnitInOpositeSide;
                        tcItem.IsUsedByTechnicalColor = true;
                        tcItem.AssignedYarnCarrierKey = yca.ycOrMagazinKey;

                        uint validIndex = (uint)(yca.ycOrMagazinKey.Key - (int)Key.FirstYarnCarrier);
                        if (validIndex < numValid)
                        {
                            areWritten[validIndex] = true;
                        }
                    }
                }
                else if (yca.oldYcOrMagazinKey.Key >= (int)Key.FirstMagazin && yca.oldYcOrMagazinKey.Key <= (int)Key.LastMagazin)
                {
                    if (yca.ycOrMagazinKey.Key > 0)
                    {
                        Key16 oldKey = yca.oldYcOrMagazinKey;

                        // The old magazine is cleared before the copy; when old and new are the
                        // same entry, the flags are set again below.
                        ITableItemRefYc oldMagazin = ycTable[oldKey];
                        oldMagazin.YcData.IsUsedByDesignColor = false;
                        oldMagazin.AssignedYarnColor = Key16.Empty;

                        ITableItemRefYc newMagazin = ycTable[yca.ycOrMagazinKey];

                        uint validIndex = (uint)(yca.ycOrMagazinKey.Key - (int)Key.FirstYarnCarrier);
                        if (validIndex < numValid)
                        {
                            areWritten[validIndex] = true;
                        }

                        CopyUtilities.CopyYCEntryNormal(oldMagazin, newMagazin, yb, initialisieren);

                        newMagazin.AssignedYarnColor = yca.DesignColorKey;
                        newMagazin.IsKnitInOppositeSide = yca.WriteKnitInOpositeSide;

                        newMagazin.YcData.IsUsedByDesignColor = true;
                        if (yca.IsSintral)
                        {
                            newMagazin.YcData.IsFromSintralFunction = true;
                        }
                    }
                }
                else if (yca.oldYcOrMagazinKey.Key >= (int)Key.FirstYarnCarrier && yca.oldYcOrMagazinKey.Key <= (int)Key.LastYarnCarrier)
                {

                    // The entry of the old carrier key is updated, while areWritten is marked from
                    // the new key.
                    ITableItemRefYc ycItem = ycTable[yca.oldYcOrMagazinKey];

                    uint validIndex = (uint)(yca.ycOrMagazinKey.Key - (int)Key.FirstYarnCarrier);
                    if (validIndex < numValid)
                    {
                        areWritten[validIndex] = true;
                    }

                    ycItem.IsKnitInOppositeSide = yca.WriteKnitInOpositeSide;

                    // An entry without assigned colour gets the old key; an entry whose own key
                    // equals the design colour gets the design colour.
                    if (ycItem.AssignedYarnColor.Key == Key16.Empty.Key)
                    {
                        ycItem.AssignedYarnColor = yca.oldYcOrMagazinKey; // sorted
                    }
                    else if (ycItem.Key.Key == yca.DesignColorKey.Key)
                    {
                        ycItem.AssignedYarnColor = yca.DesignColorKey;
                    }

                    if ((yca.Usage & YcAreaUsage.InPattern) != 0)
                    {
                        ycItem.YcData.IsUsedByDesignColor = true;
                    }
                    if ((yca.Usage & YcAreaUsage.FromYcTableIsFromSintralFunction) != 0)
                    {
                        ycItem.YcData.IsFromSintralFunction = true;
                    }

                    if ((yca.Usage & YcAreaUsage.FromWarpYc) != 0)
                    {
                        ycItem.YcData.IsUsedByDesignColor = true;
                        ycItem.AssignedYarnColor = yca.DesignColorKey;
                    }
                }
            }

            // Every tracked carrier that no area wrote is reset.
            for (int i = 0; i < numValid; i++)
            {
                if (!areWritten[i])
                {
                    Key16 key;
                    key.Key = (ushort)(i + (int)Key.FirstYarnCarrier);
                    ITableItemRefYc itemRefYC = ycTable[key];

                    yb.InitYcItemWithoutStaticData(itemRefYC, initialisieren);
                }


            }

            if (initialisieren)
            {
                yb.ResetSen2ToSen4Data(ycTable);
            }

        }
        /// <summary>
        /// Replaces each multisystem member key in its six slots by the new key of the single yc
        /// area whose old key matches; unmatched or ambiguous keys stay. Keys 0 and 65535 are
        /// written back unchanged.
        /// </summary>
        private static void WriteBackMultisystem(SpansOfOrder spansOfOrder)
        {
            foreach (ITableItemRefMultiSystemYarnCarrier msItem in spansOfOrder.ColorFactory.MultiSystemTableOut)
            {
                for (int i = 0; i < 6; i++)
                {
                    Key16 pColor = msItem.GetYcOrPlatingColorKey(i);
                    if (pColor.Key != 0 && pColor.Key != unchecked((ushort)-1))
                    {
                        Key16[] ycPointerColors = spansOfOrder.YcAreas.Where(r => r.oldYcOrMagazinKey.Key == pColor.Key).Select(r => r.ycOrMagazinKey).ToArray();

                        Key16 ycPointerColor = Key16.Empty;
                        if (ycPointerColors.Length == 1)
                        {
                            ycPointerColor = ycPointerColors[0];
                        }

                        if (ycPointerColor.Key > 0)
                        {
                            msItem.SetYcOrPlatingColorKey(i, ycPointerColor);
                        }
                    }
                    else
                    {
                        msItem.SetYcOrPlatingColorKey(i, pColor);
                    }
                }
            }
        }

        /// <summary>
        /// Same mapping for plating members over eight slots; technic keys without an old-key match
        /// fall back to areas whose design colour is that key.
        /// </summary>
        private static void WriteBackPlating(SpansOfOrder spansOfOrder)
        {
            foreach (ITableItemRefPlatingYarnCarrier plItem in spansOfOrder.ColorFactory.PlatingYcTableOut)
            {
                for (int i = 0; i < 8; i++)
                {
                    Key16 pColor = plItem.GetYcColorKey(i);
                    if (pColor.Key != 0 && pColor.Key != unchecked((ushort)-1))
                    {
                        Key16[] ycPointerColors = spansOfOrder.YcAreas.Where(r => r.oldYcOrMagazinKey.Key == pColor.Key).Select(r => r.ycOrMagazinKey).ToArray();

                        if (ycPointerColors.Length == 0 && pColor.GetTableColorType() == TableColorTypes.TechnicColor)
                        {
                            ycPointerColors = spansOfOrder.YcAreas.Where(r => r.DesignColorKey.Key == pColor.Key).Select(r => r.ycOrMagazinKey).ToArray();
                        }

                        Key16 ycPointerColor = Key16.Empty;
                        if (ycPointerColors.Length == 1)
                        {
                            ycPointerColor = ycPointerColors[0];
                        }

                        if (ycPointerColor.Key > 0)
                        {
                            plItem.SetYcColorKey(i, ycPointerColor);
                        }
                    }
                    else
                    {
                        plItem.SetYcColorKey(i, pColor);
                    }
                }
            }
        }

        /// <summary>
        /// On non-ADF machines, sets the carrier type of every area keyed to a carrier or magazine
        /// holding exactly one weft kind. The cabinet width is the machine's width for that type
        /// times two, rounded, e.g. 2.3 gives 5; when the machine lists no such type the carrier
        /// keeps its width. Entries that already have the type are left alone.
        /// </summary>
        private static void WriteBackWeftYcsAndSetYcTypes(SpansOfOrder spansOfOrder)
        {
            IMachineData machine = spansOfOrder.Order.SinglePatterns[0].DesignState.FindMachineData();
            bool isADFMachine = (machine.Attrib.SupportedYc.IsYcTypeAutarc);

            int? widthQ = null;
            int? widthQw = null;
            int? widthQT1 = null;
            int? widthQT2 = null;
            int? widthQT3 = null;
            int? widthReg = null;

            foreach (var item in machine.Attrib.SupportedYc.PossibleYcTypes)
            {
                if (item != null)
                {
                    if (item.YcType == YcType.InlayThread)
                    {
                        widthQ = (int)Math.Round(item.Width * 2, 0);
                    }
                    if (item.YcType == YcType.InlayThreadQw)
                    {
                        widthQw = (int)Math.Round(item.Width * 2, 0);
                    }
                    if (item.YcType == YcType.InlayThreadQt1)
                    {
                        widthQT1 = (int)Math.Round(item.Width * 2, 0);
                    }
                    if (item.YcType == YcType.InlayThreadQt2)
                    {
                        widthQT2 = (int)Math.Round(item.Width * 2, 0);
                    }
                    if (item.YcType == YcType.InlayThreadQt3)
                    {
                        widthQT3 = (int)Math.Round(item.Width * 2, 0);
                    }
                    if (item.YcType == YcType.Normal)
                    {
                        widthReg = (int)Math.Round(item.Width * 2, 0);
                    }
                }
            }

            foreach (YcArea item in spansOfOrder.YcAreas)
            {
                // for assign yarn carrier
                if (item.ycOrMagazinKey.Key >= 0)
                {
                    if (item.ycOrMagazinKey.GetTableColorType() == TableColorTypes.YarnCarrierColor)
                    {
                        ITableItemRefYc yarnCarrierI = spansOfOrder.ColorFactory.ycTable[item.ycOrMagazinKey];
                        if ((item.weftYarnFalgs & ExpandedColorFlags.MaskIsSchussfaden) != 0 && !isADFMachine)
                        {
                            ExpandedColorFlags weftflag = (item.weftYarnFalgs);
                            if (weftflag == ExpandedColorFlags.IsQ)
                            {
                                if (yarnCarrierI.YarnCarrierType != YcType.InlayThread)
                                {
                                    if (widthQ.HasValue)
                                    {
                                        yarnCarrierI.SetTypeAndCabinetWidth(YcType.InlayThread, widthQ.Value);
                                    }
                                    else
                                    {
                                        yarnCarrierI.SetTypeAndCabinetWidth(YcType.InlayThread, yarnCarrierI.CabinetWidth);
                                    }
                                }
                            }
                            else if (weftflag == ExpandedColorFlags.IsQw)
                            {
                                if (yarnCarrierI.YarnCarrierType != YcType.InlayThreadQw)
                                {
                                    if (widthQw.HasValue)
                                    {
                                        yarnCarrierI.SetTypeAndCabinetWidth(YcType.InlayThreadQw, widthQw.Value);
                                    }
                                    else
                                    {
                                        yarnCarrierI.SetTypeAndCabinetWidth(YcType.InlayThreadQw, yarnCarrierI.CabinetWidth);
                                    }
                                }
                            }
                            else if (weftflag == ExpandedColorFlags.IsQt1)
                            {
                                if (yarnCarrierI.YarnCarrierType != YcType.InlayThreadQt1)
                                {
                                    if (widthQT1.HasValue)
                                    {
                                        yarnCarrierI.SetTypeAndCabinetWidth(YcType.InlayThreadQt1, widthQT1.Value);
                                    }
                                    else
                                    {
                                        yarnCarrierI.SetTypeAndCabinetWidth(YcType.InlayThreadQt1, yarnCarrierI.CabinetWidth);
                                    }
                                }
                            }
                            else if (weftflag == ExpandedColorFlags.IsQt2)
                            {
                                if (yarnCarrierI.YarnCarrierType != YcType.InlayThreadQt2)
                                {
                                    if (widthQT2.HasValue)
                                    {
                                        yarnCarrierI.SetTypeAndCabinetWidth(YcType.InlayThreadQt2, widthQT2.Value);
                                    }
                                    else
                                    {
                                        yarnCarrierI.SetTypeAndCabinetWidth(YcType.InlayThreadQt2, yarnCarrierI.CabinetWidth);
                                    }
                                }
                            }
                            else if (weftflag == ExpandedColorFlags.IsQt3)
                            {
                                if (yarnCarrierI.YarnCarrierType != YcType.InlayThreadQt3)
                                {
                                    if (widthQT3.HasValue)
                                    {
                                        yarnCarrierI.SetTypeAndCabinetWidth(YcType.InlayThreadQt3, widthQT3.Value);
                                    }
                                    else
                                    {
                                        yarnCarrierI.SetTypeAndCabinetWidth(YcType.InlayThreadQt3, yarnCarrierI.CabinetWidth);
                                    }
                                }
                            }
                        }
                    }
                    else if (item.ycOrMagazinKey.GetTableColorType() == TableColorTypes.MagazinColor)
                    {
                        ITableItemRefYc yarnCarrierI = spansOfOrder.ColorFactory.ycTable[item.ycOrMagazinKey];
                        if ((item.weftYarnFalgs & (ExpandedColorFlags.MaskIsSchussfaden)) != 0 && !isADFMachine)
                        {
                            ExpandedColorFlags weftflag = (item.weftYarnFalgs);
                            if (weftflag == ExpandedColorFlags.IsQ)
                            {
                                if (yarnCarrierI.YarnCarrierType != YcType.InlayThread)
                                {
                                    if (widthQ.HasValue)
                                    {
                                        yarnCarrierI.SetTypeAndCabinetWidth(YcType.InlayThread, widthQ.Value);
                                    }
                                    else
                                    {
                                        yarnCarrierI.SetTypeAndCabinetWidth(YcType.InlayThread, yarnCarrierI.CabinetWidth);
                                    }
                                }
                            }
                            else if (weftflag == ExpandedColorFlags.IsQw)
                            {
                                if (yarnCarrierI.YarnCarrierType != YcType.InlayThreadQw)
                                {
                                    if (widthQw.HasValue)
                                    {
                                        yarnCarrierI.SetTypeAndCabinetWidth(YcType.InlayThreadQw, widthQw.Value);
                                    }
                                    else
                                    {
                                        yarnCarrierI.SetTypeAndCabinetWidth(YcType.InlayThreadQw, yarnCarrierI.CabinetWidth);
                                    }
                                }
                            }
                            else if (weftflag == ExpandedColorFlags.IsQt1)
                            {
                                if (yarnCarrierI.YarnCarrierType != YcType.InlayThreadQt1)
                                {
                                    if (widthQT1.HasValue)
                                    {
                                        yarnCarrierI.SetTypeAndCabinetWidth(YcType.InlayThreadQt1, widthQT1.Value);
                                    }
                                    else
                                    {
                                        yarnCarrierI.SetTypeAndCabinetWidth(YcType.InlayThreadQt1, yarnCarrierI.CabinetWidth);
                                    }
                                }
                            }
                            else if (weftflag == ExpandedColorFlags.IsQt2)
                            {
                                if (yarnCarrierI.YarnCarrierType != YcType.InlayThreadQt2)
                                {
                                    if (widthQT2.HasValue)
                                    {
                                        yarnCarrierI.SetTypeAndCabinetWidth(YcType.InlayThreadQt2, widthQT2.Value);
                                    }
                                    else
                                    {
                                        yarnCarrierI.SetTypeAndCabinetWidth(YcType.InlayThreadQt2, yarnCarrierI.CabinetWidth);
                                    }
                                }
                            }
                            else if (weftflag == ExpandedColorFlags.IsQt3)
                            {
                                if (yarnCarrierI.YarnCarrierType != YcType.InlayThreadQt3)
                                {
                                    if (widthQT3.HasValue)
                                    {
                                        yarnCarrierI.SetTypeAndCabinetWidth(YcType.InlayThreadQt3, widthQT3.Value);
                                    }
                                    else
                                    {
                                        yarnCarrierI.SetTypeAndCabinetWidth(YcType.InlayThreadQt3, yarnCarrierI.CabinetWidth);
                                    }
                                }
                            }
                        }
                    }

                    if (item.ycOrMagazinKey.GetTableColorType() == TableColorTypes.MagazinColor ||
                        item.ycOrMagazinKey.GetTableColorType() == TableColorTypes.YarnCarrierColor
                        )
                    {
                        if (false /* spansOfOrder.Order.PatternProject.ProjectKind == PatternProjectKind.Recoloring: other version */
                            && !isADFMachine
                            && (false /* spansOfOrder.ColorFactory.ycTable[item.ycOrMagazinKey].YarnCarrierType == YcType.Undefined: other version */)
                            && (widthReg.HasValue)
                            )
                        {
                            spansOfOrder.ColorFactory.ycTable[item.ycOrMagazinKey].SetTypeAndCabinetWidth(YcType.Normal, widthReg.Value);
                        }
                    }
                }
            }


            IPatternProjectData project;
            project = spansOfOrder.ColorFactory.order.PatternProject;
            // The checker comes from the DI factory; without a project or checker the analysis
            // step is skipped.
            var checker = DependencyInjectionFactory.GetInstance<IUsedFlagChecker>();
            if (project != null && checker != null)
            {

                var patternAnalysisDatas = checker.GetPatternAnalysisDataForYcColorsAndTechnicColors(project, spansOfOrder.ColorFactory.order);

                if (patternAnalysisDatas != null)
                {
                    ITableRefYc tableYc = spansOfOrder.ColorFactory.ycTable;
                    ITableRefTechnicColor tableTC = spansOfOrder.ColorFactory.tcTable;

                    foreach (var ycData in patternAnalysisDatas)
                    {
                        if (tableTC.ContainsKey(ycData.TechnicColor))
                        {
                            ITableItemRefTechnicColor tcItem = tableTC[ycData.TechnicColor];
                            if (tableYc.ContainsKey(tcItem.AssignedYarnCarrierKey))
                            {
                                // we found the TC color which may have no valid YC assignment
                                ITableItemRefYc yarnCarrierI = tableYc[tcItem.AssignedYarnCarrierKey];
                                var mcItem = machine.Attrib.SupportedYc.PossibleYcTypes.FirstOrDefault(x => x.YcType == ycData.YarnCarrierType);
                                if (mcItem != null)
                                {
                                    if (false /* yarnCarrierI.YarnCarrierType == YcType.Undefined: other version */)
                                    {
                                        yarnCarrierI.SetTypeAndCabinetWidth(ycData.YarnCarrierType, (int)Math.Round(mcItem.Width * 2));
                                        if (ycData.EngagingWidthLeft != null)
                                        {
                                            yarnCarrierI.EngagingWidthLeft = ycData.EngagingWidthLeft.Value;
                                        }
                                        if (ycData.EngagingWidthRight != null)
                                        {
                                            yarnCarrierI.EngagingWidthRight = ycData.EngagingWidthRight.Value;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds solver presets: fixedTracks and fixedColumnes hold a track and column per index
        /// or -1, sized tracks * positions so pseudo carriers fit after the real areas. Sources in
        /// order: a valid carrier as old key, else an assigned technic carrier unless the rule
        /// drops it, else the previous recolor carrier. Columns are then shifted to positions,
        /// blocked positions get pseudo carriers and z-order masks are built when asked.
        /// </summary>
        private static bool FindFixedTracksColumnesAndDepthOrder(YarnCarrierTrackInformation ycTrackInfo, out int[] fixedTracks, out int[] fixedColumnes, out ulong[] maskOfSmalerElements, out bool[] isSmalerThanSomething, out bool[] isLargerThanSomething,
                out YarnAreaCalculator.YarnAreaRestrictions.UnaryRes[] additionalUnaryRestrictions, out int numPseudoYarnCarriersUsed, 
                out (int, int)[] trackRange, List<EvidenceMessage> messages, bool doZorder, bool mainColorIsRear, int columeShift, 
                IgnoreRule ignoreRule, ulong technicIgnoreMask, ulong ignorefixedYcsFromYcStateMask, int trackRangeDelta, 
                (int, int)[] posRangePerTrack, int numTracks, int numPositionsPerTrack, ulong maskOfValidYarnCarriers, SpansOfOrder s)
        {
            bool ok = true;
            numPseudoYarnCarriersUsed = 0;

            int numPositions = numTracks * numPositionsPerTrack;

            fixedTracks = new int[numPositions];                 // -1 == no track preset
            fixedColumnes = new int[numPositions];               // -1 == no column preset
            additionalUnaryRestrictions = new YarnAreaCalculator.YarnAreaRestrictions.UnaryRes[numPositions];
            maskOfSmalerElements = null;
            isSmalerThanSomething = null;
            isLargerThanSomething = null;

            trackRange = null;

            for (int i = 0; i < fixedTracks.Length; i++)
            {
                fixedTracks[i] = -1;
                fixedColumnes[i] = -1;
                additionalUnaryRestrictions[i] = (YarnAreaCalculator.YarnAreaRestrictions.UnaryRes)0; // UnaryRes.Nothing (other version: no member holds 0)
            }

            int[] blockedPositions = new int[numTracks];


            foreach (YcArea area in s.SortedYcAreas)
            {
                int ocm = area.oldYcOrMagazinKey.Key;
                int assingedYcIndex = area.YcAreaIndex;
                int techIndex = area.AssignedYarnCarrierIndex;
                bool sintralPosition = area.IsSintral;
                int ycFromLastRecolor = -1;
                // The previous recolor carrier counts only when this area's bit in
                // ignorefixedYcsFromYcStateMask is clear.
                if(area.YcColorFromLastRecolor.Key != 0)
                {
                    if ((ignorefixedYcsFromYcStateMask & (uint)(1 << assingedYcIndex)) == 0)
                    {
                        ycFromLastRecolor = area.YcColorFromLastRecolor.Key;
                    }
                }
                // overwrite static positions from yarn carrier editor
                if (ocm >= (int)Key.FirstYarnCarrier && ocm <= (int)Key.LastYarnCarrier)
                {
                    // Only carriers valid on this machine are used as presets; key 70 gives index
                    // 5, track 1, column 1 when bit 5 is set.
                    if (((long)maskOfValidYarnCarriers & ((long)1 << (ocm - (int)Key.FirstYarnCarrier))) != 0)
                    {
                        fixedTracks[assingedYcIndex] = (ocm - (int)Key.FirstYarnCarrier) / 4;
                        fixedColumnes[assingedYcIndex] = (ocm - (int)Key.FirstYarnCarrier) % 4;
                    }
                }
                else
                {
                    if (techIndex != -1)
                    {
                        if ((techIndex >= (int)Key.FirstYarnCarrier) && (techIndex <= (int)Key.LastYarnCarrier))
                        {
                            // Kept when the rule keeps technic presets, for sintral areas, or when
                            // the partial-ignore mask keeps this area.
                            if (!ignoreTechnic[(int)ignoreRule] || sintralPosition || ((technicIgnoreMask & ((ulong)1 << assingedYcIndex)) != 0))
                            {
                                fixedTracks[assingedYcIndex] = (techIndex - (int)Key.FirstYarnCarrier) / 4;
                                fixedColumnes[assingedYcIndex] = (techIndex - (int)Key.FirstYarnCarrier) % 4;
                            }
                            else if (keepTechnicSide[(int)ignoreRule])
                            {
                                // Columns 0 and 1 count as the left border, 2 and 3 as the right.
                                if ((techIndex - (int)Key.FirstYarnCarrier) % 4 < 2)
                                {
                                    additionalUnaryRestrictions[assingedYcIndex] = YarnAreaCalculator.YarnAreaRestrictions.UnaryRes.AleftBorder;
                                }
                                else
                                {
                                    additionalUnaryRestrictions[assingedYcIndex] = YarnAreaCalculator.YarnAreaRestrictions.UnaryRes.ArightBorder;
                                }
                            }
                        }

                        // For old key 208 with an assigned carrier in range: on four-position
                        // tracks column 1 blocks position 0 and column 2 blocks position 3 of that
                        // track; otherwise, when the valid mask equals 0x44CCCC44 and no preset
                        // exists, the column becomes columeShift.
                        if (ocm == 208)
                        {
                            bool ignoreTC = maskOfValidYarnCarriers == 0x44CCCC44ul;

                            if (techIndex >= (int)Key.FirstYarnCarrier && techIndex <= (int)Key.LastYarnCarrier)
                            {
                                int track = (techIndex - (int)Key.FirstYarnCarrier) / 4;
                                int position = (techIndex - (int)Key.FirstYarnCarrier) % 4;
                                // place on left side of track?
                                if (numPositionsPerTrack == 4)
                                {
                                    if (position == 1)
                                    {
                                        blockedPositions[track] |= (1 << 0);
                                    }
                                    else if (position == 2)
                                    {
                                        blockedPositions[track] |= (1 << 3);
                                    }
                                }
                                else
                                {
                                    if (ignoreTC && fixedColumnes[assingedYcIndex] < 0 && fixedTracks[assingedYcIndex] < 0)
                                    {
                                        fixedColumnes[assingedYcIndex] = columeShift;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // fix track from yarn carrier state
                        // react only if yarn carrier color was assigned in previous recolor and the user
                        // did not set the white in the yarn carrier config
                        if(ycFromLastRecolor >= 0)
                        {
                            if ((ycFromLastRecolor >= (int)Key.FirstYarnCarrier) && (ycFromLastRecolor <= (int)Key.LastYarnCarrier))
                            {
                                fixedTracks[assingedYcIndex] = (ycFromLastRecolor - (int)Key.FirstYarnCarrier) / 4;
                                fixedColumnes[assingedYcIndex] = (ycFromLastRecolor - (int)Key.FirstYarnCarrier) % 4;
                            }
                        }
                    }
                }

                // Two positions: the column minus the shift must be 0 or 1; shift 1 turns column 2
                // into 1 but column 0 into -1, which fails the call.
                if ((numPositionsPerTrack == 2) && (assingedYcIndex < fixedColumnes.Length))
                {
                    if (fixedColumnes[assingedYcIndex] >= 0)
                    {
                        fixedColumnes[assingedYcIndex] -= columeShift;
                        if (fixedColumnes[assingedYcIndex] < 0 || fixedColumnes[assingedYcIndex] > 1)
                        {
                            return false;
                        }
                    }
                }

                // One position: only column 2 is accepted and becomes position 0.
                if (numPositionsPerTrack == 1)
                {
                    if (fixedColumnes[assingedYcIndex] >= 0)
                    {
                        if (fixedColumnes[assingedYcIndex] != 2)
                        {
                            return false;
                        }
                        else
                        {
                            fixedColumnes[assingedYcIndex] -= 2;
                        }
                    }
                }

            }

            // A negative count adds the blocked-tracks message and sets ok false, but the z-order
            // arrays are still built.
            numPseudoYarnCarriersUsed = SetBlockedPositions(ycTrackInfo, posRangePerTrack, numTracks, numPositionsPerTrack, s, ref blockedPositions, ref fixedTracks, ref fixedColumnes);

            if (numPseudoYarnCarriersUsed < 0)
            {
                messages.Add(new YCA_TrackAssignmentNotPossibleDueToBlockedTracksMessage(null));
                ok = false;
            }

            maskOfSmalerElements = new ulong[numPositions];
            isSmalerThanSomething = new bool[numPositions];
            isLargerThanSomething = new bool[numPositions];

            if (doZorder)
            {
                CalculateZOrder(s, maskOfSmalerElements, isSmalerThanSomething, isLargerThanSomething, mainColorIsRear);
            }

            return ok;
        }

        /// <summary>
        /// Marks positions to block per track as a bitmask: bit 0 when the track's smallest
        /// position differs from the global one, bit 1 when its largest differs, and every position
        /// on a locked side. Returns -1 when a blocked position holds a fixed area or blocked plus
        /// real areas exceed all positions; otherwise adds pseudo carriers after the sorted areas
        /// and returns their count. 8 tracks of 4, 10 areas and 3 blocked fit (13 ≤ 32), using
        /// indices 10 to 12.
        /// </summary>
        private static int SetBlockedPositions(YarnCarrierTrackInformation ycTrackInfo, (int, int)[] posRangePerTrack, int numTracks, int numPositionsPerTrack, SpansOfOrder s, ref int[] columesToBlock, ref int[] fixedTracks, ref int[] fixedColumnes)
        {
            int numPseudoYarnCarriersUsed = 0;

            int minPosAllTracks = posRangePerTrack.Min(r => r.Item1);
            int maxPosAllTracks = posRangePerTrack.Max(r => r.Item2);

            for (int i = 0; i < numTracks; i++)
            {
                if (posRangePerTrack[i].Item1 != minPosAllTracks)
                {
                    columesToBlock[i] |= 1;
                }
                if (posRangePerTrack[i].Item2 != maxPosAllTracks)
                {
                    columesToBlock[i] |= (1 << 1);
                }
            }

            bool[] isLeftSide = new bool[numPositionsPerTrack];
            // The side table here comes from the global minimum over all tracks.
            CalculateLeftSideInfos(minPosAllTracks, isLeftSide, out int columeShift);

            for (int y = 0; y < numTracks; y++)
            {
                if (ycTrackInfo.IsLeftSideLocked(y))
                {
                    for (int i = 0; i < isLeftSide.Length; i++)
                    {
                        if (isLeftSide[i])
                        {
                            columesToBlock[y] |= 1 << i;
                        }
                    }
                }
                if (ycTrackInfo.IsRightSideLocked(y))
                {
                    for (int i = 0; i < isLeftSide.Length; i++)
                    {
                        if (!isLeftSide[i])
                        {
                            columesToBlock[y] |= 1 << i;
                        }
                    }
                }
            }

            int requiredPseudoYarnCarriers = 0;
            bool tooMuchPseudoYarnCarriers = false;

            for (int i = 0; i < numTracks; i++)
            {
                for (int j = 0; j < isLeftSide.Length; j++)
                {
                    if ((columesToBlock[i] & (1 << j)) != 0)
                    {
                        if (CanBlockPosition(fixedTracks, fixedColumnes, i, j))
                        {
                            requiredPseudoYarnCarriers++;
                        }
                        else
                        {
                            tooMuchPseudoYarnCarriers = true;
                        }
                    }
                }
            }

            if (requiredPseudoYarnCarriers + s.SortedYcAreas.Length <= numTracks * numPositionsPerTrack
                && !tooMuchPseudoYarnCarriers)
            {
                for (int i = 0; i < numTracks; i++)
                {
                    for (int j = 0; j < isLeftSide.Length; j++)
                    {
                        if ((columesToBlock[i] & (1 << j)) != 0)
                        {
                            BlockPosition(s, fixedTracks, fixedColumnes, i, j, ref numPseudoYarnCarriersUsed);
                        }
                    }
                }
            }
            else
            {
                return -1;
            }

            return numPseudoYarnCarriersUsed;
        }

        /// <summary>
        /// Derives stacking pairs from spans enclosing a narrow span in the same visual row. Rows
        /// without a visual row number join the previous one, starting at 0. For two atomic spans
        /// where span1 strictly encloses span2 and span2 is under 4 half-columns wide, the pair
        /// (span1's sorted area, span2's sorted area) is recorded; pairs seen both ways are
        /// removed. Each remaining pair sets one bit in maskOfSmalerElements, direction chosen by
        /// mainColorIsRear.
        /// </summary>
        private static void CalculateZOrder(SpansOfOrder s, ulong[] maskOfSmalerElements, bool[] isSmalerThanSomething, bool[] isLargerThanSomething, bool mainColorIsRear)
        {
            HashSet<Tuple<int, int>> smallIsOnBigColors = new HashSet<Tuple<int, int>>();

            for (int pattern = 0; pattern < s.SpansOfSinglePattern.Length; pattern++)
            {
                // visual row indices
                int[] helper = new int[s.SpansOfSinglePattern[pattern].Length];

                int minY = int.MaxValue;
                int maxY = int.MinValue;
                for (int y = 0; y < s.SpansOfSinglePattern[pattern].Length; y++)
                {
                    YarnSegmentSpanRow row = s.SpansOfSinglePattern[pattern].ColorRow(y);
                    helper[y] = -1;
                    foreach (YarnSegmentSpan checkSpan in row)
                    {
                        if (checkSpan.VisualRowNumber >= 0)
                        {
                            helper[y] = checkSpan.VisualRowNumber;
                            minY = Math.Min(minY, checkSpan.VisualRowNumber);
                            maxY = Math.Max(maxY, checkSpan.VisualRowNumber);
                            break;
                        }
                    }
                }

                // A pattern without visual rows ends the whole method, so nothing is recorded for
                // any pattern.
                if (minY > maxY)
                {
                    return;
                }

                List<YarnSegmentSpan>[] allSpansSortedByRowAscending = new List<YarnSegmentSpan>[maxY + 1];
                int currentRow = 0;
                for (int y = 0; y < s.SpansOfSinglePattern[pattern].Length; y++)
                {
                    if (helper[y] >= 0)
                    {
                        currentRow = helper[y];
                    }

                    if (allSpansSortedByRowAscending[currentRow] == null)
                    {
                        allSpansSortedByRowAscending[currentRow] = new List<YarnSegmentSpan>();
                    }

                    allSpansSortedByRowAscending[currentRow].AddRange(s.SpansOfSinglePattern[pattern].ColorRow(y));
                }


                for (int y = 0; y < allSpansSortedByRowAscending.Length; y++)
                {
                    var list = allSpansSortedByRowAscending[y];
                    if (list == null || list.Count == 0)
                    {
                        continue;
                    }

                    foreach (YarnSegmentSpan span1 in list)
                    {
                        foreach (YarnSegmentSpan span2 in list)
                        {
                            if (span1 != span2)
                            {
                                if (span1.Color is not null && span2.Color is not null)
                                {
                                    if (span1.LeftColTimes2 < span2.LeftColTimes2
                                        && span1.RightColTimes2 > span2.RightColTimes2)
                                    {

                                        ColorEntry col1 = span1.Color;
                                        ColorEntry col2 = span2.Color;

                                        if (col1.IsAtomic && col2.IsAtomic)
                                        {
                                            int smaller = s.YcAreas[s.YarnAreas[span1.dataPerColor[0].YAIndex].YcAreaIndex].SortedYcArea?.YcAreaIndex ?? -1;

                                            int larger = s.YcAreas[s.YarnAreas[span2.dataPerColor[0].YAIndex].YcAreaIndex].SortedYcArea?.YcAreaIndex ?? -1;


                                            if (smaller >= 0 && larger >= 0)
                                            {
                                                var pair = new Tuple<int, int>(smaller, larger);

                                                if (!smallIsOnBigColors.Contains(pair))
                                                {
                                                    // span2 from doubled 10 to 12 is 2 half-columns wide
                                                    // and counts; one from 10 to 14 does not.
                                                    if (span2.RightColTimes2 - span2.LeftColTimes2 < 4)
                                                    {

                                                        smallIsOnBigColors.Add(pair);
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


            // Pairs found in both directions, such as (0, 2) and (2, 0), cancel out and are
            // removed.
            List<Tuple<int, int>> toRemove = new List<Tuple<int, int>>();

            // clear all tuples which occur two times i.e. 0->2 and 2->0
            foreach (Tuple<int, int> tuple in smallIsOnBigColors)
            {
                var swappedTuple = new Tuple<int, int>(tuple.Item2, tuple.Item1);

                if (smallIsOnBigColors.Contains(swappedTuple))
                {
                    toRemove.Add(tuple);
                    toRemove.Add(swappedTuple);
                }
            }

            foreach (var tuple in toRemove)
            {
                smallIsOnBigColors.Remove(tuple);
            }

            foreach (Tuple<int, int> tuple in smallIsOnBigColors)
            {
                int smaller = tuple.Item1;
                int larger = tuple.Item2;

                if (!mainColorIsRear)
                {
                    isSmalerThanSomething[smaller] = true;
                    isLargerThanSomething[larger] = true;

                    // Pair (1, 4) sets bit 1 in maskOfSmalerElements[4].
                    maskOfSmalerElements[larger] |= (uint)1 << smaller;
                }
                else
                {
                    isSmalerThanSomething[larger] = true;
                    isLargerThanSomething[smaller] = true;

                    maskOfSmalerElements[smaller] |= (uint)1 << larger;
                }
            }
        }

        /// <summary>
        /// A position can be blocked only when no fixed area, real or pseudo, already sits on it.
        /// </summary>
        private static bool CanBlockPosition(int[] fixedTracks, int[] fixedColumnes, int trackIndex, int colume)
        {
            bool canBlockIndex = true;

            for (int i = 0; i < fixedTracks.Length; i++)
            {
                if (fixedTracks[i] == trackIndex
                    && fixedColumnes[i] == colume)
                {
                    canBlockIndex = false;
                    break;
                }
            }

            return canBlockIndex;
        }

        /// <summary>
        /// Gives the next pseudo carrier index, sorted count plus pseudo count, the position after
        /// the same occupancy test.
        /// </summary>
        private static void BlockPosition(SpansOfOrder s, int[] fixedTracks, int[] fixedColumnes, int trackIndex, int colume, ref int numPseudoYarnCarriersUsed)
        {
            bool canBlockIndex = true;

            for (int i = 0; i < fixedTracks.Length; i++)
            {
                if (fixedTracks[i] == trackIndex
                    && fixedColumnes[i] == colume)
                {
                    canBlockIndex = false;
                    break;
                }
            }

            if (canBlockIndex)
            {
                int pseudoYarnCarrierIndex = s.SortedYcAreas.Length + numPseudoYarnCarriersUsed;
                fixedColumnes[pseudoYarnCarrierIndex] = colume;
                fixedTracks[pseudoYarnCarrierIndex] = trackIndex;
                numPseudoYarnCarriersUsed++;
            }
        }
        /// <summary>
        /// Scans carriers 65..128: valid ones set bit key - 65 and are counted, and the highest
        /// Track number gives the track count. Each track's range is the min and max base position
        /// of its valid carriers, L..LLLL as -1..-4, R..RRRR as 1..4, Left -1 and Right 1. Tracks
        /// without valid carriers keep (int.MaxValue, int.MinValue); an unknown base position
        /// counts as int.MaxValue.
        /// </summary>
        private static void FindMaskOfValidYarnCarriers(ITableRefYc ycTable, out ulong maskOfValidYarnCarriers, out int numValidYarnCarriers, out int numValidTracks, out (int, int)[] posRangePerTrack)
        {
            numValidYarnCarriers = 0;
            numValidTracks = 0;

            maskOfValidYarnCarriers = 0;
            for (int y = (int)Key.FirstYarnCarrier; y <= (int)Key.LastYarnCarrier; y++)
            {
                ITableItemRefYc yc = ycTable[(Key16)y];
                if (yc.IsValidForCurrentMachine)
                {
                    maskOfValidYarnCarriers |= ((ulong)1) << y - (int)Key.FirstYarnCarrier;
                    numValidYarnCarriers++;
                    numValidTracks = Math.Max(numValidTracks, yc.Track);
                }
            }

            posRangePerTrack = new (int, int)[numValidTracks];
            for (int i = 0; i < numValidTracks; i++)
            {
                posRangePerTrack[i] = (int.MaxValue, int.MinValue);
            }
            for (int y = (int)Key.FirstYarnCarrier; y <= (int)Key.LastYarnCarrier; y++)
            {
                ITableItemRefYc yc = ycTable[(Key16)y];
                if (yc.IsValidForCurrentMachine)
                {
                    var nextTrack = yc.Track - 1;

                    int pos;
                    switch (yc.BasePosition)
                    {
                        case BasePosition.L: pos = -1;
                            break;
                        case BasePosition.LL: pos = -2;
                            break;
                        case BasePosition.LLL: pos = -3;
                            break;
                        case BasePosition.LLLL: pos = -4;
                            break;
                        case BasePosition.Left: pos = -1;
                            break;

                        case BasePosition.R: pos = 1;
                            break;
                        case BasePosition.RR: pos = 2;
                            break;
                        case BasePosition.RRR: pos = 3;
                            break;
                        case BasePosition.RRRR: pos = 4;
                            break;
                        case BasePosition.Right: pos = 1;
                            break;
                        default: pos = int.MaxValue;
                            break;
                    }

                    posRangePerTrack[nextTrack].Item1 = Math.Min(posRangePerTrack[nextTrack].Item1, pos);
                    posRangePerTrack[nextTrack].Item2 = Math.Max(posRangePerTrack[nextTrack].Item2, pos);
                }
            }

        }

        /// <summary>
        /// Accepts 6, 8, 10, 12 or 16 tracks. Positions per track: with both sides, zero is skipped
        /// (-2..2 gives 4); one-sided ranges count inclusively (1..2 gives 2). All tracks must
        /// share track 0's range unless the heinrich layout applies. More than 10 tracks allow at
        /// most 2 positions; 2 positions need a minimum of -1, -2 or 1, and 4 positions a minimum
        /// of -2.
        /// </summary>
        private static bool CheckValidYarnCarriers(int maxNumFdfs, int nTracks, (int, int)[] posRangePerTrack, out int numPositionsOnTrack, List<EvidenceMessage> messages, out bool leftRightSideRestrictionsAllowed)
        {
            numPositionsOnTrack = 0;
            leftRightSideRestrictionsAllowed = true;

            switch (nTracks)
            {
                case 6:
                case 8:
                case 10:
                case 12:
                case 16:
                {
                    int minPosAllTracks = posRangePerTrack.Min(r => r.Item1);
                    int maxPosAllTracks = posRangePerTrack.Max(r => r.Item2);

                    // Left and right restrictions are allowed only when positions exist on both
                    // sides.
                    if (minPosAllTracks < 0 && maxPosAllTracks > 0)
                    {
                        numPositionsOnTrack = (maxPosAllTracks - minPosAllTracks);
                        leftRightSideRestrictionsAllowed = true;
                    }

                    else if (minPosAllTracks > 0 && maxPosAllTracks > 0)
                    {
                        numPositionsOnTrack = (maxPosAllTracks - minPosAllTracks) + 1;
                        leftRightSideRestrictionsAllowed = false;
                    }
                    else if (minPosAllTracks < 0 && maxPosAllTracks < 0)
                    {
                        numPositionsOnTrack = -minPosAllTracks + maxPosAllTracks + 1;
                        leftRightSideRestrictionsAllowed = false;
                    }

                    // heinrich: 8 tracks all starting at 1, tracks 2..5 ending at 2 and the others
                    // at 1.
                    bool heinrich = nTracks == 8 && posRangePerTrack.All(r => r.Item1 == 1);
                    if (heinrich)
                    {
                        for (int i = 0; i < nTracks; i++)
                        {
                            if (i >= 2 && i <= 5)
                            {
                                heinrich &= posRangePerTrack[i].Item2 == 2;
                            }
                            else
                            {
                                heinrich &= posRangePerTrack[i].Item2 == 1;
                            }
                        }
                    }

                    if (!heinrich)
                    {
                        for (int i = 0; i < nTracks; i++)
                        {
                            if (posRangePerTrack[0].Item1 != posRangePerTrack[i].Item1 || posRangePerTrack[0].Item2 != posRangePerTrack[i].Item2)
                            {
                                messages.Add(new YCA_TrackYarnCarrierArrangementNotSupportedMessage(i + 1, null));
                                return false;
                            }
                        }
                    }

                    if (nTracks > 10 && numPositionsOnTrack > 2)
                    {
                        messages.Add(new YCA_YarnCarrierConfigurationNotSupportedMessage(null));
                        return false;
                    }

                    if (numPositionsOnTrack == 2)
                    {
                        if (minPosAllTracks != -1 && minPosAllTracks != -2 && minPosAllTracks != 1)
                        {
                            messages.Add(new YCA_YarnCarrierConfigurationNotSupportedMessage(null));
                            return false;
                        }
                    }
                    else if (numPositionsOnTrack == 4)
                    {
                        if (minPosAllTracks != -2)
                        {
                            messages.Add(new YCA_YarnCarrierConfigurationNotSupportedMessage(null));
                            return false;
                        }
                    }

                    return true;
                }
                default: break;
            }

            messages.Add(new YCA_TrackConfigurationNotSupportedMessage(nTracks, null));
            return false;
        }

        /// <summary>
        /// Collects one rectangle per matching per-colour item for each requested sorted index, so
        /// one span can add several identical rectangles.
        /// </summary>
        private static List<BackReferenceRectangle> GetBackReferenceRectanglesForSortedYcAreaInidices(SpansOfOrder S, IEnumerable<int> sYcIndices)
        {
            ISinglePatternData[] rowIndexToIndicesInRecolorSlimState = S.Order.OrderedSinglePatterns.ToArray();
            var pdebugRects = new List<BackReferenceRectangle>();
            foreach (int sYcIndex in sYcIndices)
            {
                for (int pattern = 0; pattern < S.SpansOfSinglePattern.Length; pattern++)
                {
                    int[] indicesInRecolorState = rowIndexToIndicesInRecolorSlimState[pattern].RowIndexsInRecolorSlimState;
                    for (int row = 0; row < S.SpansOfSinglePattern[pattern].Length; row++)
                    {
                        foreach (YarnSegmentSpan span in S.SpansOfSinglePattern[pattern].ColorRow(row))
                        {
                            if (span.dataPerColor is not null)
                            {
                                foreach (LinkedYarnSegmentSpan.PerColorData item in span.dataPerColor)
                                {
                                    if (S.YcAreas[S.YarnAreas[item.YAIndex].YcAreaIndex].SortedYcArea is not null
                                        && S.YcAreas[S.YarnAreas[item.YAIndex].YcAreaIndex].SortedYcArea.YcAreaIndex == sYcIndex)
                                    {
                                        var y = indicesInRecolorState[row];
                                        pdebugRects.Add(BackReferenceRectangle.ConstructWithStartAndEndPoint((uint)(span.LeftColTimes2) / 2, (uint)y, (uint)(span.RightColTimes2) / 2, (uint)y));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return pdebugRects;
        }

        /// <summary>
        /// Groups sorted areas with the same carrier or magazine design colour; each member gets
        /// its own message with its rectangles, and later members are marked so they are not
        /// grouped again. Sorted 0, 2 and 5 sharing key 70 give three messages.
        /// </summary>
        private static bool CheckYCOrMagazinColorsUsedMoreThanOnce(SpansOfOrder S, List<EvidenceMessage> messages)
        {
            YcArea[] sortedYcAreas = S.SortedYcAreas;
            bool[] checkedAreaIndex = new bool[sortedYcAreas.Length];

            bool ok = true;

            for (int i = 0; i < sortedYcAreas.Length; i++)
            {
                if (!checkedAreaIndex[i])
                {
                    List<int> indices = new List<int>();

                    YcArea first = sortedYcAreas[i];
                    if (first.DesignColorKey.GetTableColorType() == TableColorTypes.YarnCarrierColor ||
                        first.DesignColorKey.GetTableColorType() == TableColorTypes.MagazinColor)
                    {
                        bool found = false;
                        for (int other = i + 1; other < sortedYcAreas.Length; other++)
                        {
                            YcArea area = sortedYcAreas[other];

                            if (first.DesignColorKey.Key == area.DesignColorKey.Key)
                            {
                                checkedAreaIndex[other] = true;
                                found = true;
                                if (indices.Count == 0)
                                {
                                    indices.Add(i);
                                }
                                indices.Add(other);
                            }
                        }

                        if (found)
                        {
                            ok = false;

                            string name = ColorFactory.GetNameForColorIndex(first.DesignColorKey.Key, S.ColorFactory.ycTable);
                            foreach(int index in indices)
                            {
                                EvidenceMessage message;
                                if (first.DesignColorKey.GetTableColorType() == TableColorTypes.YarnCarrierColor)
                                {
                                    message = new YCA_YarnCarrierColorUsedMoreThanOnceMessage(name, null);
                                }
                                else
                                {
                                    message = new YCA_MagazinColorUsedMoreThanOnceMessage(name, null);
                                }

                                var pdebugRects = GetBackReferenceRectanglesForSortedYcAreaInidices(S, new List<int> { index });
                                pdebugRects.ForEach(message.Data.BackReferenceRectangles.Rectangles.Add);
                                messages.Add(message);
                            }
                        }
                    }
                }
            }

            return ok;
        }

        /// <summary>
        /// A movable area candidate: Track is the solution's track index, Bit the sorted index and
        /// Score its stitch count.
        /// </summary>
        private class MovableYC
        {
            internal int Track;
            internal int Bit;
            internal int Score;

            internal MovableYC(int track, int bit, int score)
            {
                this.Track = track;
                this.Bit = bit;
                this.Score = score;
            }

            public override string ToString()
            {
                return "(" + Track.ToString() + "," + Bit.ToString() + ") -> " + Score.ToString();
            }
        }

        /// <summary>
        /// Copies non-negative presets into fixedTracks and returns false at the first index that
        /// already has a track; entries copied before that stay written. Presets [-1, 2, 0] on [-1,
        /// -1, 1] write 2 at index 1, then stop at index 2.
        /// </summary>
        private static bool TransferPresetsToFixedTracks(int[] presets, int[] fixedTracks)
        {
            for (int i = 0; i < presets.Length; i++)
            {
                if (presets[i] >= 0)
                {
                    if (fixedTracks[i] >= 0)
                    {
                        return false;
                    }
                    fixedTracks[i] = presets[i];
                }
            }

            return true;
        }
    }
}
