/*
 * Builds a per-row snapshot that stroke generation reads instead of querying the row again. The
 * constructor pulls control and needle data from an IRowData and derives flags for the needle
 * actions on each bed, the outermost needle-selecting positions shifted by rear racking, clamp,
 * plating, weft and presser-foot data, and an inlay-position check. It reads and updates
 * dictionaries owned by the caller: actYcPositions carries each Yc's last position from row to
 * row, and physSystemForDesignColor memoizes table lookups. CalculateRowRanges later turns the
 * needle extents into DeciNic ranges per direction and area, and it needs the previous row's
 * ranges already calculated. CacheCarriageSpeedFromRow fills the speed fields separately.
 */
using Phx.Components;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.TechnicStrokeGeneration;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Most fields are readonly and assigned once in the constructor, partly through out and ref
    /// arguments of private helpers. RangesOfNeedleSelection, CarSpeedKey and CarSpeedValue keep
    /// their defaults until CalculateRowRanges and CacheCarriageSpeedFromRow run. SintralCommands
    /// is replaced by a fresh instance in the constructor before it is filled.
    /// </summary>
    internal class RowDataCache
    {



        /// <summary>
        /// Holds the key returned by MultiSystemProcessing when the accessor has a multi-system
        /// yarn color table, and Key16.Empty otherwise. IsMultiSystemOptimized compares its Key
        /// against Key16.Empty.Key, and a multi-system row then gets whole-row ranges for both
        /// carriage directions in CalculateRowRanges.
        /// </summary>
        internal Key16 MultiSystemYcDefinitionColorKey;

        /// <summary>
        /// These are the outermost front-index positions where the front action, or the rear action
        /// shifted by RackingRearNeedles, is flagged in naIsNeedleSelection, as found by
        /// FindNaRange. With no such needle they stay int.MaxValue and int.MinValue, so Leftmost
        /// greater than Rightmost marks an empty row, which CalculateRowRange tests before
        /// converting positions.
        /// </summary>
        internal readonly int LeftmostUsedNeedleActionPosition;
        internal readonly int RightmostUsedNeedleActionPosition;


        /// <summary>
        /// Null when the row's carriage-direction control data is set to auto; CalculateRowRanges
        /// treats null as allowing both directions.
        /// </summary>
        internal readonly CarriageDirection? CarriageDirectionInRow;

        /// <summary>
        /// Null when the knitting-system control data is auto. A null value is one precondition for
        /// deriving KnitSysToUseForYarnCarrier and for splitting the row in
        /// CheckForRowDevidingOptimization.
        /// </summary>
        internal readonly IControlDataEnums.KnittingSystem? KnitSys;
        internal readonly IControlDataSystemFunction SysFunc;


        /// <summary>
        /// Set only when the row has a fixed carriage direction but no fixed knitting system. It
        /// comes from the physical system stored for the design color of the first usable Yc,
        /// mirrored for left-to-right travel by GetLogicalSystemForCarriagedirection; otherwise it
        /// is null.
        /// </summary>
        internal readonly IControlDataEnums.KnittingSystem? KnitSysToUseForYarnCarrier;

        internal readonly IControlDataTakeDownMain TakeDownMain;

        internal readonly IControlDataYci Yci;
        /// <summary>
        /// Holds the row's Ycs as read at the start of the constructor. The constructor iterates it
        /// for start positions, clamp checks, plating and presser-foot data, and CalculateRowRange
        /// iterates it again for the Yc part of each range.
        /// </summary>
        internal IControlDataYcs ControlDataYcs;
        internal readonly IControlDataCycles ControlDataCycles;
        internal readonly IControlDataPresserFootW ControlDataPresserFootW;
        internal readonly IControlDataPresserFootE ControlDataPresserFootE;
        internal readonly IControlDataPresserFootS ControlDataPresserFootS;
        internal readonly IControlDataStroke ControlDataStroke;


        internal readonly IControlDataComb ControlDataComb;

        internal readonly IControlDataKwLayer ControlDataKwLayer;
        internal readonly IControlDataLockRearrangeRow TechnicRowOrder;
        internal readonly IControlDataTakeDownFabricSensor FabricSensor;


        internal readonly IControlDataSeparateKnitAndTransfer SeparateKnitAndTransfer;




        /// <summary>
        /// Offset between front and rear needle indices: a front index cN pairs with rear index cN
        /// minus this value, so with 2 the front needle 10 is compared with rear needle 8. It is
        /// null when the racking value is unknown and 0 when absent. FindNaRange and the split
        /// search treat null as 0, while CheckForRowDevidingOptimization refuses to split when it
        /// is null.
        /// </summary>
        internal readonly sbyte? RackingRearNeedles;


        /// <summary>
        /// Normal when the row has no racking-type value or the value is empty.
        /// </summary>
        internal readonly RackingTypeKind RackingRearType;


        /// <summary>
        /// The additional-bed racking values default to 0 when the row has no value for them.
        /// </summary>
        internal readonly int RackingAdditionalFrontValue;

        internal readonly int RackingAdditionalRearValue;



        /// <summary>
        /// Kept so that GetNotSunkenAndDevoree1Sys and CacheCarriageSpeedFromRow can read further
        /// data from the row after the constructor has assigned it.
        /// </summary>
        internal readonly IRowData Row;

        /// <summary>
        /// Inside-shape spans of the row, passed to MultiSystemProcessing when the multi-system key
        /// is derived.
        /// </summary>
        internal readonly IEnumerable<PhxSpan<int>> ShapeRanges;

        internal readonly INeedleDataNeedleActionFront NeedleActionsFront;
        internal readonly INeedleDataNeedleActionRear NeedleActionsRear;


        /// <summary>
        /// True when a float occurs on either bed and none of the other actions tracked here occurs
        /// on either bed: loop sinking, cast off, deliver, additional-bed transfers, stitch, tuck
        /// or split stitch.
        /// </summary>
        internal readonly bool IsNaFloatOnlyInRow;

        /// <summary>
        /// Union of the front and rear flags for receiving from and delivering to the additional
        /// cross. Either one prevents the row split and triggers GetUsageOfAdditionalNeedleBeds.
        /// </summary>
        internal readonly bool HasTransferFromAddNb;

        internal readonly bool HasTransferToAddNb;

        /// <summary>
        /// Set in the constructor, and only when the state has a previous row, if any entry of this
        /// row's own front or rear allocation buffer differs from NeedleAllocationId.Empty.
        /// </summary>
        internal readonly bool HasFrontNeedleAllocation;

        internal readonly bool HasRearNeedleAllocation;
        /// <summary>
        /// HasWarpRotation is set when the warp-rotation data has any occurrence other than zero.
        /// IsWarpRotationOnlyInRow additionally requires both needle-action occurrence lists to be
        /// empty.
        /// </summary>
        internal readonly bool HasWarpRotation;

        internal readonly bool IsWarpRotationOnlyInRow;

        internal readonly bool IsNeedleAllocationFrontWithL1FromRowBevore;
        internal readonly bool IsNeedleAllocationRearWithL0FromRowBevore;

        /// <summary>
        /// The bed flags below are read from the occurrence lists of the needle-action data. They
        /// tell whether an action occurs somewhere in the row, not at which needle.
        /// </summary>
        internal readonly bool HasFrontLoopSinking;

        internal readonly bool HasRearLoopSinking;

        internal readonly bool HasFrontCastOff;

        internal readonly bool HasRearCastOff;
        internal readonly bool HasFrontDeliver;
        internal readonly bool HasRearDeliver;

        internal readonly bool HasFrontNbDeliverToAdditionalCross;
        internal readonly bool HasRearNbDeliverToAdditionalCross;

        internal readonly bool HasFrontNbReceiveFromAdditionalCross;
        internal readonly bool HasRearNbReceiveFromAdditionalCross;


        internal readonly bool HasFrontStitch;

        internal readonly bool HasRearStitch;

        internal readonly bool HasFrontTuck;

        internal readonly bool HasRearTuck;

        internal readonly bool HasFrontSplitStitch;

        internal readonly bool HasRearSplitStitch;
        internal readonly bool HasSystenFunctionKnittingOverSplitCurveFront;

        internal readonly bool HasFrontFloat;

        internal readonly bool HasRearFloat;




        /// <summary>
        /// Position each Yc of this row had before the row, taken from the caller's actYcPositions,
        /// with 0 for a Yc seen for the first time. It is null when the row has neither Ycs nor
        /// border-tracking positions, and also when the caller passes no actYcPositions.
        /// CalculateRowRange looks up every Yc of the row here unless the machine's Yc type is
        /// Autarc, so the dictionary needs to be filled.
        /// </summary>
        internal readonly Dictionary<Key16, int> YcStartPositions;


        /// <summary>
        /// Computed by CheckForIsAClampOnlyRow only when IsClampInRow is true; false otherwise.
        /// </summary>
        internal readonly bool IsAClampOnlyRow;


        /// <summary>
        /// True when some Yc moves to its clamp position and is not marked in the Yc table as
        /// excluded from clamping.
        /// </summary>
        internal readonly bool IsClampInRow;

        /// <summary>
        /// Null when the row has no Ycs. The constructor sets it from the first Yc and keeps
        /// updating it only while it is true, so one Yc whose used design color is not a plating
        /// color latches it to false. For example, the colors plating, plating give true, while
        /// plating, normal, plating give false.
        /// </summary>
        internal readonly bool? IsOnlyPlatingColorsInRow = null;
        /// <summary>
        /// Taken from the static Yc parameters of the last non-excluded Yc that moves to clamp;
        /// true when that Yc's base position is left.
        /// </summary>
        internal readonly bool IsClampAtLeftNeedleBedSideLeft;


        internal readonly uint RowId;
        internal readonly int RowIndex;

        internal readonly bool IsKnitRow;

        internal readonly bool IsTransferRow;

        internal readonly bool IsCastOffLoopSinkRow;

        /// <summary>
        /// True when at least one front index has a needle-selecting action both on the front and
        /// on its racking-shifted rear partner.
        /// </summary>
        internal readonly bool HasRRNeedleSelectionForKnitting;
        /// <summary>
        /// Null when GetUsageOfAdditionalNeedleBeds was not run. That happens when the row has no
        /// additional-bed transfer, the additional bed is not divisible, or no needle-bed width
        /// column data is given. Once the method has run, all six hold true or false.
        /// </summary>
        internal readonly bool? IsLeftAdditionalNeedleBedUsed;
        internal readonly bool? IsRightAdditionalNeedleBedUsed;
        internal readonly bool? IsTransferToLeftAdditionalNeedleBed;
        internal readonly bool? IsTransferToRightAdditionalNeedleBed;
        internal readonly bool? IsTransferFromLeftAdditionalNeedleBed;
        internal readonly bool? IsTransferFromRightAdditionalNeedleBed;
        /// <summary>
        /// Replaced in the constructor by a new instance and then filled by ParseForSintralCommands
        /// from the row's SintralPrint control data.
        /// </summary>
        internal RowSintralCommands SintralCommands;

        /// <summary>
        /// Filled by CheckForRowDevidingOptimization. When the row is not divisible, the two
        /// positions are int.MaxValue and int.MinValue; when it is divisible, they bound the left
        /// and right areas used by CalculateRowRange.
        /// </summary>
        internal readonly bool IsRowDevidableForOptimization;
        internal readonly int LeftDevidableAreaRightmostUsedNeedleActionPosition;

        internal readonly int RightDevidableAreaLeftmostUsedNeedleActionPosition;

        /// <summary>
        /// Flags found by substring search in the command text of the referenced SintralPrint table
        /// item, together with that item's execution definition.
        /// </summary>
        internal class RowSintralCommands
        {
            internal bool S0Y = false;
            internal bool YCR1R = false;
            internal bool YCR1L = false;
            internal bool YCR0R = false;
            internal bool YCR0L = false;
            internal SintralExecutionDefinitionType ExecutionDefinition;
        }
        /// <summary>
        /// Front color-index occurrences followed by the rear ones, so a color can appear more than
        /// once. The plating scan in the constructor stops at its first hit, so repeats do not
        /// change its result.
        /// </summary>
        internal readonly List<Key16> DesignColorsOfRow;
        /// <summary>
        /// True when a plating design color of the row has an entry in platingColorsWithQs whose
        /// list contains the color key of some Yc of this row.
        /// </summary>
        internal readonly bool IsRowContainingPlatingColorWithQs = false;
        /// <summary>
        /// Set only while YcStartPositions is being built, so it stays false when the caller passes
        /// no actYcPositions.
        /// </summary>
        internal readonly bool HasWeft = false;
        internal MultiSystemRangeInfo MsInfo = null;
        /// <summary>
        /// First and Last alias the lowest and highest members so that a loop can run from First to
        /// Last without naming the members. A member added after ClampOnly also needs Last moved.
        /// </summary>
        internal enum ClampActionToPerform
        {
            First = WithoutClamp,
            WithoutClamp = 0x00,
            Normal = 0x01,
            ClampOnly = 0x02,
            Last = ClampOnly,
        }

        /// <summary>
        /// Holds one horizontal range result from CalculateRowRange. The three pairs start as
        /// int.MaxValue and int.MinValue, so Left greater than Right means the range is empty. With
        /// and Without tell whether the extension from the previous row's preset needle selection
        /// is included.
        /// </summary>
        internal class RowRangeDeciNic
        {

            internal int LeftPosNeedleSelectionAndYcDeciNicWithNeedlePresetExtension = int.MaxValue;
            internal int RightPosNeedleSelectionAndYcDeciNicWithNeedlePresetExtension = int.MinValue;
            internal int LeftPosNeedleSelectionAndYcDeciNicWithoutNeedlePresetExtension = int.MaxValue;
            internal int RightPosNeedleSelectionAndYcDeciNicWithoutNeedlePresetExtension = int.MinValue;
            internal int LeftPosNeedleSelectionDeciNicWithoutNeedlePresetExtension = int.MaxValue;
            internal int RightPosNeedleSelectionDeciNicWithoutNeedlePresetExtension = int.MinValue;

            /// <summary>
            /// Set when CalculateRowRange widened the range because the previous row's outer needle
            /// lies more than the row-change margin beyond this row's.
            /// </summary>
            internal bool IsPreselectionValueAvailable = false;

            /// <summary>
            /// Shows only the pair that includes both the Yc positions and the preset extension.
            /// </summary>
            public override string ToString()
            {
                return "(" + LeftPosNeedleSelectionAndYcDeciNicWithNeedlePresetExtension.ToString() + "," + RightPosNeedleSelectionAndYcDeciNicWithNeedlePresetExtension.ToString() + ")";
            }
        }

        /// <summary>
        /// The Devoree and FlexPly flags are derived in the constructor from the system-function
        /// control data. The FrontAndRear variants of DevoreeOneSystem and FlexPly set both the
        /// front and the rear flag.
        /// </summary>
        internal readonly bool IsDevoree2SystemBindingThread;
        internal readonly bool IsDevoree2SystemMotivThread;
        internal readonly bool IsDevoree1SystemFront;
        internal readonly bool IsDevoree1SystemRear;
        internal readonly bool IsFlexPlyFront;
        internal readonly bool IsFlexPlyRear;

        /// <summary>
        /// Ordered by severity. AnalyseYcInlayPositions keeps the largest value found over all Ycs,
        /// so the numeric order of the members decides which result wins.
        /// </summary>
        internal enum InlayPositionCheckResult : byte
        {
            Ok = 0,
            AvoidUsageOfPreviousSystem = 1,
            AvoidUsageOfPreviousSystemIfTransferOrSplit = 2,
            NeedleSelectionOfCurrentSystemNotPossible = 3,
            CollisionOfCorrectedInlayWithSinker = 4,
        }
        /// <summary>
        /// Stays Ok unless the row has a Yci key and the caller passes the dictionary of modified
        /// inlay positions.
        /// </summary>
        internal InlayPositionCheckResult InlayPositionCheckData;
        /// <summary>
        /// Set by GetNotSunkenAndDevoree1Sys during construction.
        /// </summary>
        internal bool HasNotSunkenTuckFront = false;
        internal bool HasNotSunkenTuckRear = false;
        internal bool HasNotSunkenStitchFront = false;
        internal bool HasNotSunkenStitchRear = false;
        internal readonly IControlDataFournisseur FournisseurData;
        /// <summary>
        /// Indexed as [direction, ProcessRowArea]: row 0 holds the ranges for travel to the right,
        /// row 1 those for travel to the left. It is null until CalculateRowRanges runs, and
        /// entries for directions or areas that it skipped stay null.
        /// </summary>
        internal RowDataCache.RowRangeDeciNic[,] RangesOfNeedleSelection;

        // Intern caches
        internal Key16 CarSpeedKey = Key16.Empty;
        /// <summary>
        /// Zero, together with an empty CarSpeedKey, when the row has no carriage-speed key.
        /// CacheCarriageSpeedFromRow maps a table speed of exactly zero to 1.0, so with a key set
        /// the value is never zero.
        /// </summary>
        internal float CarSpeedValue = 0;

        /// <summary>
        /// True when this row and the row at the previous index both carry a needle-bed distance
        /// key and the keys differ.
        /// </summary>
        internal bool IsChangingNeedleBedDistanceRequiredNewStroke;

        internal readonly IControlDataCollectionClamp CollectionClamp;
        /// <summary>
        /// Presser-foot ranges and side requirements. They are reset with Init when neither the W
        /// nor the E presser-foot control data is set. Otherwise DetermineStandingThreadsArea
        /// builds them, and DetermineOptimalPresserFootSystemSide refines them when a weft Yc is
        /// found.
        /// </summary>
        internal readonly StandingThreadsForPresserFootChoosing standingThreadsForPresserFootChoosing;

        /// <summary>
        /// Computed only for knit rows and left false otherwise.
        /// </summary>
        internal readonly bool IsStitchLengthFrontExceedingValueDevidedCam;
        internal readonly bool IsStitchLengthRearExceedingValueForDevidedCam;

        #region private static constant values and methodes
        private const int CF_FDF_HALBE_MAULWEITE = 0x12;
        private const int CF_FDF_5_2ZOLL_HALBE_MAULWEITE = 0x10;
        private const int CF_FDF_HALBE_BOLZEN = 0x03;
        /// <summary>
        /// These are bounds on the shot length computed in Check_ValueOfInsertPosition. The NEXT
        /// pair limits the below-minimum and above-maximum bands, and the ES pair bounds the band
        /// checked when the W presser foot is used. UMH_MIN is also the default amount added to the
        /// shot length.
        /// </summary>
        private const int FDF_Q_SCHUSS_MIN = -8;
        private const int FDF_Q_SCHUSS_MAX = 45;
        private const int FDF_Q_SCHUSS_UMH_MIN = 15;
        private const int FDF_Q_SCHUSS_NEXT_MIN = -110;
        private const int FDF_Q_SCHUSS_NEXT_MAX = 110;
        private const int FDF_Q_SCHUSS_ES_MIN = 17;
        private const int FDF_Q_SCHUSS_ES_MAX = 50;

        /// <summary>
        /// Returns true only for a row flagged IsEmptyOrNANotRow that has at least one Yc, with
        /// every Yc moving to its clamp position. A row without Ycs gives false, and the loop stops
        /// at the first Yc that does not move to clamp.
        /// </summary>
        internal static bool CheckForIsAClampOnlyRow(IRowData row)
        {
            bool isClampOnly = row.IsEmptyOrNANotRow;

            if (isClampOnly)
            {
                IControlDataYcs controlDataYcs = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);
                if (controlDataYcs.Any())
                {
                    foreach (IControlDataYc yc in controlDataYcs)
                    {
                        if (!yc.IsMovementToClampPos())
                        {
                            isClampOnly = false;
                            break;
                        }
                    }
                }
                else
                {
                    isClampOnly = false;
                }
            }
            return isClampOnly;
        }
        /// <summary>
        /// Lookup tables indexed by the byte value of a NeedleActionId, with 141 entries each, so
        /// every id read through them must have a byte value of at most 140. They are shared by all
        /// instances and built once by InitStaticArrays.
        /// </summary>
        private static bool[] naIsRelevant;
        private static bool[] naIsNeedleSelection;
        private static bool[] naIsTransferNeedleSelectionToAdditionalBed;
        /// <summary>
        /// Builds the tables on the first call; later calls return at once because naIsRelevant is
        /// no longer null. Every entry starts as relevant, not selecting and not an additional-bed
        /// transfer, and the fixed ids below override those defaults.
        /// </summary>
        private void InitStaticArrays()
        {
            if (naIsRelevant != null)
            {
                return;
            }
            naIsRelevant = new bool[141];
            naIsNeedleSelection = new bool[141];
            naIsTransferNeedleSelectionToAdditionalBed = new bool[141];

            for (int i = 0; i < naIsRelevant.Length; i++)
            {
                naIsRelevant[i] = true;
                naIsNeedleSelection[i] = false;
                naIsTransferNeedleSelectionToAdditionalBed[i] = false;

            }
            naIsRelevant[byte.MinValue] = false;
            naIsRelevant[1] = false;
            naIsRelevant[2] = false;
            naIsRelevant[4] = false;

            // Ids flagged here count as needle selection in FindNaRange and
            // GetNextNeedleIndexWithInDirection.
            naIsNeedleSelection[32] = true;
            naIsNeedleSelection[33] = true;
            naIsNeedleSelection[34] = true;
            naIsNeedleSelection[128] = true;
            naIsNeedleSelection[129] = true;
            naIsNeedleSelection[130] = true;
            naIsNeedleSelection[132] = true;
            naIsNeedleSelection[133] = true;
            naIsNeedleSelection[138] = true;
            naIsNeedleSelection[139] = true;
            naIsNeedleSelection[64] = true;
            naIsNeedleSelection[65] = true;
            naIsNeedleSelection[66] = true;
            naIsNeedleSelection[67] = true;
            naIsNeedleSelection[68] = true;
            naIsNeedleSelection[69] = true;
            naIsNeedleSelection[70] = true;
            naIsNeedleSelection[71] = true;
            naIsNeedleSelection[136] = true;
            naIsNeedleSelection[137] = true;
            naIsNeedleSelection[140] = true;

            // Ids flagged here are the ones that GetUsageOfAdditionalNeedleBeds assigns to the
            // left or right additional bed. That method then tells deliveries from receptions by
            // comparing against NeedleActionId values.
            naIsTransferNeedleSelectionToAdditionalBed[65] = true;
            naIsTransferNeedleSelectionToAdditionalBed[66] = true;
            naIsTransferNeedleSelectionToAdditionalBed[68] = true;
            naIsTransferNeedleSelectionToAdditionalBed[69] = true;


        }


        /// <summary>
        /// Marks stitch and tuck actions on needles flagged with the NotSunken modification,
        /// separately for front and rear. Front and rear are indexed with the same cN, so the rear
        /// arrays must be at least as long as the front ones.
        /// </summary>
        private void GetNotSunkenAndDevoree1Sys(out bool hasNotSunkenTuckFront, out bool hasNotSunkenTuckRear, out bool hasNotSunkenStitchFront, out bool hasNotSunkenStitchRear)
        {
            // All four start false and only turn true; the scan covers every front index and does
            // not stop early.
            hasNotSunkenTuckFront = false;
            hasNotSunkenTuckRear = false;
            hasNotSunkenStitchFront = false;
            hasNotSunkenStitchRear = false;

            INeedleDataSystemModificationFront systemModificationFront = Row.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront);
            INeedleDataSystemModificationRear systemModificationRear = Row.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear);
            for (int cN = 0; cN < NeedleActionsFront.Length; cN++)
            {

                // Tests the NotSunken bit of the modification flags. A needle that has the bit but
                // an action other than stitch or tuck changes nothing.
                if (((byte)(systemModificationFront[cN] & SystemModificationKind.NotSunken)) != 0)
                {

                    switch (NeedleActionsFront[cN])
                    {
                        case NeedleActionId.Stitch:
                        // other version: case NeedleActionId.StitchSlider:
                        // other version: case NeedleActionId.StitchSliderHalf:
                            hasNotSunkenStitchFront = true;
                            break;
                        case NeedleActionId.Tuck:
                        // other version: case NeedleActionId.TuckSlider:
                            hasNotSunkenTuckFront = true;
                            break;
                    }
                }
                // The rear arrays are read at the same index as the front, with no racking shift.
                if (((byte)(systemModificationRear[cN] & SystemModificationKind.NotSunken)) != 0)
                {

                    switch (NeedleActionsRear[cN])
                    {
                        case NeedleActionId.Stitch:
                        // other version: case NeedleActionId.StitchSlider:
                        // other version: case NeedleActionId.StitchSliderHalf:
                            hasNotSunkenStitchRear = true;
                            break;
                        case NeedleActionId.Tuck:
                        // other version: case NeedleActionId.TuckSlider:
                            hasNotSunkenTuckRear = true;
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Scans every front index once. A front needle-selecting action counts at its own index; a
        /// rear one counts at the front index it pairs with, which is its rear index plus racking,
        /// and is skipped when that rear index falls outside the rear array. For example, with
        /// racking 3 a selecting rear action at rear index 5 is reported at front index 8. A null
        /// racking counts as 0, and with no selecting needle the outputs stay int.MaxValue and
        /// int.MinValue.
        /// </summary>
        private void FindNaRange(out int firstSetNeedleActionPosition, out int lastSetNeedleActionPosition, out bool hasRrNeedleSelectionForKnitting, int? rackingRearNeedles)
        {
            int rackingNeedles = 0;
            if (rackingRearNeedles.HasValue)
            {
                rackingNeedles = rackingRearNeedles.Value;
            }
            hasRrNeedleSelectionForKnitting = false;
            firstSetNeedleActionPosition = int.MaxValue;
            lastSetNeedleActionPosition = int.MinValue;

            for (int cN = 0; cN < NeedleActionsFront.Length; cN++)
            {
                // Kept so that the rear check below can tell whether both beds select at this
                // index, which is what sets the racked double-selection flag.
                bool hasFrontNeedleSelection = naIsNeedleSelection[(byte)NeedleActionsFront[cN]];
                if (naIsNeedleSelection[(byte)NeedleActionsFront[cN]])
                {
                    firstSetNeedleActionPosition = Math.Min(firstSetNeedleActionPosition, cN);
                    lastSetNeedleActionPosition = Math.Max(lastSetNeedleActionPosition, cN);

                }
                int rearPos = cN - rackingNeedles;
                if (rearPos >= 0 && rearPos < NeedleActionsRear.Length && naIsNeedleSelection[(byte)NeedleActionsRear[rearPos]])
                {
                    firstSetNeedleActionPosition = Math.Min(firstSetNeedleActionPosition, cN);
                    lastSetNeedleActionPosition = Math.Max(lastSetNeedleActionPosition, cN);
                    if (hasFrontNeedleSelection && naIsNeedleSelection[(byte)NeedleActionsRear[rearPos]])
                    {
                        hasRrNeedleSelectionForKnitting = true;
                    }
                }


            }


        }

        /// <summary>
        /// Walks from startIndex, inclusive, toward index 0 or toward the end of the front array.
        /// It returns the first index where the front action or the racking-shifted rear action
        /// selects a needle. If none is found it returns startIndex itself, so the result cannot
        /// tell a hit at startIndex from no hit. For example, searching left from 50 with
        /// selections at 47 and 40 returns 47.
        /// </summary>
        private int GetNextNeedleIndexWithInDirection(bool searchToDirectionLeft, int startIndex, int? rackingRearNeedles)
        {
            int invalidFoundIndex = startIndex;
            int rackingNeedles = 0;
            if (rackingRearNeedles.HasValue)
            {
                rackingNeedles = rackingRearNeedles.Value;
            }
            if (searchToDirectionLeft)
            {
                for (int cN = startIndex; cN >= 0; cN--)
                {
                    if (naIsNeedleSelection[(byte)NeedleActionsFront[cN]])
                    {
                        return cN;
                    }
                    int rearPos = cN - rackingNeedles;
                    if (rearPos >= 0 && rearPos < NeedleActionsRear.Length && naIsNeedleSelection[(byte)NeedleActionsRear[rearPos]])
                    {
                        return cN;
                    }
                }
            }
            else
            {

                for (int cN = startIndex; cN < NeedleActionsFront.Length; cN++)
                {
                    if (naIsNeedleSelection[(byte)NeedleActionsFront[cN]])
                    {
                        return cN;
                    }
                    int rearPos = cN - rackingNeedles;
                    if (rearPos >= 0 && rearPos < NeedleActionsRear.Length && naIsNeedleSelection[(byte)NeedleActionsRear[rearPos]])
                    {
                        return cN;
                    }
                }


            }
            return invalidFoundIndex;
        }

        /// <summary>
        /// Returns null when the racking value is marked unknown, the stored value when there is
        /// one, and 0 when the row has no racking control data of this type or its value is empty.
        /// </summary>
        private sbyte? GetRowRackingRear(IRowData row)
        {
            if (row.GetOrDefault(ControlDataKind.RackingRearValue) is IControlDataRackingRearValue ctd)
            {
                if (ctd.IsUnknown)
                {
                    return null;
                }
                var value = ctd.Value;
                if (value.HasValue)
                {
                    value = ctd.Value;
                    return value.Value;
                }
            }
            return 0;
        }
        private RackingTypeKind GetRowRackingRearType(IRowData row)
        {
            if (row.GetOrDefault(ControlDataKind.RackingRearType) is IControlDataRackingRearType ctd)
            {

                if (ctd.RackingType.HasValue)
                {
                    return ctd.RackingType.Value;
                }
            }
            return RackingTypeKind.Normal;
        }


        /// <summary>
        /// Returns 0 when the row lacks this value or the value is empty; the rear variant below
        /// works the same way.
        /// </summary>
        private int GetRackingAdditionalFrontValue(IRowData row)
        {
            if (row.GetOrDefault(ControlDataKind.RackingAdditionalFrontValue) is IControlDataRackingAdditionalFrontValue ctd)
            {

                if (ctd.Value.HasValue)
                {
                    return ctd.Value.Value;
                }
            }
            return 0;
        }

        private int GetRackingAdditionalRearValue(IRowData row)
        {
            if (row.GetOrDefault(ControlDataKind.RackingAdditionalRearValue) is IControlDataRackingAdditionalRearValue ctd)
            {
                if (ctd.Value.HasValue)
                {
                    return ctd.Value.Value;
                }
            }
            return 0;
        }
        /// <summary>
        /// Assigns every additional-bed transfer action to the left or right additional bed by
        /// column index. A front index up to ColumnNumber minus 1 counts as left and a higher one
        /// as right; the rear limit is lowered further by the racking. For example, with 200
        /// columns and racking 4 the front limit is 199 and the rear limit 195, so a rear action at
        /// index 197 counts as right. DeliverAdditionalCross and DeliverAutoAdditionalCross mark a
        /// transfer to that bed; any other flagged action marks a transfer from it.
        /// </summary>
        private void GetUsageOfAdditionalNeedleBeds(out bool? isLeftAdditionalNeedleBedUsed, out bool? isRightAdditionalNeedleBedUsed, out bool? isTransferToLeftAdditionalNeedleBed, out bool? isTransferToRightAdditionalNeedleBed, out bool? isTransferFromLeftAdditionalNeedleBed, out bool? isTransferFromRightAdditionalNeedleBed, IColumnData columnDataNeedleBedWidth)
        {

            isLeftAdditionalNeedleBedUsed = false;
            isRightAdditionalNeedleBedUsed = false;
            isTransferToLeftAdditionalNeedleBed = false;
            isTransferToRightAdditionalNeedleBed = false;
            isTransferFromLeftAdditionalNeedleBed = false;
            isTransferFromRightAdditionalNeedleBed = false;

            // A null racking counts as 0 when the rear limit is derived.
            int rackingNeedles = 0;
            if (RackingRearNeedles.HasValue)
            {
                rackingNeedles = RackingRearNeedles.Value;
            }
            int maxIndex = columnDataNeedleBedWidth.ColumnNumber - 1;
            int maxIndexRear = columnDataNeedleBedWidth.ColumnNumber - 1 - rackingNeedles;
            for (int cN = 0; cN < NeedleActionsFront.Length; cN++)
            {
                if (naIsTransferNeedleSelectionToAdditionalBed[(byte)NeedleActionsFront[cN]])

                {
                    if (cN <= maxIndex)
                    {
                        isLeftAdditionalNeedleBedUsed = true;
                        if ((NeedleActionsFront[cN] == NeedleActionId.DeliverAdditionalCross) || (NeedleActionsFront[cN] == NeedleActionId.DeliverAutoAdditionalCross))
                        {
                            isTransferToLeftAdditionalNeedleBed = true;
                        }
                        else
                        {
                            isTransferFromLeftAdditionalNeedleBed = true;
                        }
                    }
                    else
                    {
                        isRightAdditionalNeedleBedUsed = true;
                        if ((NeedleActionsFront[cN] == NeedleActionId.DeliverAdditionalCross) || (NeedleActionsFront[cN] == NeedleActionId.DeliverAutoAdditionalCross))
                        {
                            isTransferToRightAdditionalNeedleBed = true;
                        }
                        else
                        {
                            isTransferFromRightAdditionalNeedleBed = true;
                        }
                    }
                }

                // The rear array is read with the front index cN, so it must be at least as long
                // as the front array.
                if (naIsTransferNeedleSelectionToAdditionalBed[(byte)NeedleActionsRear[cN]])

                {
                    if (cN <= maxIndexRear)
                    {
                        isLeftAdditionalNeedleBedUsed = true;
                        if ((NeedleActionsRear[cN] == NeedleActionId.DeliverAdditionalCross) || (NeedleActionsRear[cN] == NeedleActionId.DeliverAutoAdditionalCross))
                        {
                            isTransferToLeftAdditionalNeedleBed = true;
                        }
                        else
                        {
                            isTransferFromLeftAdditionalNeedleBed = true;
                        }
                    }
                    else
                    {
                        isRightAdditionalNeedleBedUsed = true;
                        if ((NeedleActionsRear[cN] == NeedleActionId.DeliverAdditionalCross) || (NeedleActionsRear[cN] == NeedleActionId.DeliverAutoAdditionalCross))
                        {
                            isTransferToRightAdditionalNeedleBed = true;
                        }
                        else
                        {
                            isTransferFromRightAdditionalNeedleBed = true;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Does nothing when the table is null or when the SintralPrint data is auto or has no
        /// keys. For each non-empty key it looks up the table item and rewrites every flag from
        /// that item's command text, so when several keys are set the last non-empty one decides
        /// all flags.
        /// </summary>
        private void ParseForSintralCommands(IRowData row, ITableRefSintralPrint tableSinPrint)
        {
            if (tableSinPrint == null)
            {
                return;
            }
            IControlDataSintralPrint sintralCtr = row.GetOrDefault(ControlDataKind.SintralPrint) as IControlDataSintralPrint;
            if (sintralCtr != null && !sintralCtr.IsAuto && sintralCtr.Keys.Any())
            {
                foreach (Key16 key in sintralCtr.Keys)
                {
                    if (key.Key != Key16.Empty.Key)
                    {
                        /*
                                   5-13f Y-CR1/(CR1L|CR1R) Y-CR1 gibt Schalter Y-CR1R und Y-CR1L auf Einlagerichtung, deswegen sind in CPS zwei Kommandos vorgesehen
                                   15-2 Y-CR0/(CR0L|CR0R)  s.o.
					15-13 S0Y
                        */
                        ITableItemRefSintralPrint tableSinItem = tableSinPrint[key];
                        // String.Contains is an ordinal, case-sensitive search. Text that contains
                        // only Y-CR1 matches neither side-specific name, so the fallback below
                        // sets both sides. Text with Y-CR1R sets only the right flag, even though
                        // it also contains Y-CR1.
                        this.SintralCommands.YCR1R = tableSinItem.Command.Contains("Y-CR1R");
                        this.SintralCommands.YCR1L = tableSinItem.Command.Contains("Y-CR1L");
                        if (!SintralCommands.YCR1R && !SintralCommands.YCR1L)
                        {
                            if (tableSinItem.Command.Contains("Y-CR1"))
                            {
                                this.SintralCommands.YCR1L = true;
                                this.SintralCommands.YCR1R = true;
                            }
                        }
                        this.SintralCommands.YCR0R = tableSinItem.Command.Contains("Y-CR0R");
                        this.SintralCommands.YCR0L = tableSinItem.Command.Contains("Y-CR0L");
                        if (!SintralCommands.YCR0R && !SintralCommands.YCR0L)
                        {
                            if (tableSinItem.Command.Contains("Y-CR0"))
                            {
                                this.SintralCommands.YCR0L = true;
                                this.SintralCommands.YCR0R = true;
                            }
                        }
                        // S0Y ends up true when the text contains S0YCR0 or S0Y, and false
                        // otherwise.
                        if (tableSinItem.Command.Contains("S0YCR0"))
                        {
                            this.SintralCommands.S0Y = true;
                        }
                        else
                        {
                            this.SintralCommands.S0Y = tableSinItem.Command.Contains("S0Y");
                        }

                        // The execution definition comes from the same item as the flags, so it
                        // also follows the last non-empty key.
                        SintralCommands.ExecutionDefinition = tableSinItem.ExecutionDefinition;
                    }
                }
            }
        }


        /// <summary>
        /// Marks a transfer or cast-off/loop-sink row as divisible when it has no additional-bed
        /// transfer, no fixed knitting system, a known racking and no lock instruction. Its needle
        /// width divided by the gauge density must also exceed 0.75 times the system distance. The
        /// method reads fields set earlier in the constructor, so it must run after them. The two
        /// positions default to int.MaxValue and int.MinValue and keep those values unless the row
        /// is divisible.
        /// </summary>
        private void CheckForRowDevidingOptimization(IRowData row, IMachineData machineData, ref bool isDevidableForOpti, ref int leftDevidableAreaRightmostNeedlePos, ref int rightDevidableAreaLeftmostNeedlePos, int? rackingRearNeedles)
        {
            isDevidableForOpti = false;
            leftDevidableAreaRightmostNeedlePos = int.MaxValue;
            rightDevidableAreaLeftmostNeedlePos = int.MinValue;

            if ((IsTransferRow || IsCastOffLoopSinkRow) && !HasTransferFromAddNb && !HasTransferToAddNb && KnitSys == null && RackingRearNeedles != null)
            {
                if (row.GetOrDefault<IControlDataLockRearrangeRow>(ControlDataKind.LockRearrangeRow).LockInstruction == null)
                {

                    if ((((RightmostUsedNeedleActionPosition - LeftmostUsedNeedleActionPosition) / machineData.Attrib.Gauges.Density) > 0.75 * machineData.Attrib.System.SysDistance))
                    {
                        isDevidableForOpti = true;
                        // halfRowWidth holds the full width, and dividing it by 2 gives the
                        // middle. For example, outer positions 100 and 500 give a middle of 300.
                        // The left area then ends at the nearest selecting index at or left of
                        // 300, and the right area begins at the nearest one at or right of 301.
                        // Because 100 and 500 are themselves selecting, both searches find a
                        // needle within the row.
                        int halfRowWidth = RightmostUsedNeedleActionPosition - LeftmostUsedNeedleActionPosition;
                        int middleRow = LeftmostUsedNeedleActionPosition + halfRowWidth / 2;
                        leftDevidableAreaRightmostNeedlePos = GetNextNeedleIndexWithInDirection(true, middleRow, rackingRearNeedles);
                        rightDevidableAreaLeftmostNeedlePos = GetNextNeedleIndexWithInDirection(false, middleRow + 1, rackingRearNeedles);
                    }
                }
            }

        }

        internal bool IsMultiSystemOptimized => MultiSystemYcDefinitionColorKey.Key != Key16.Empty.Key;
        /// <summary>
        /// The order of steps matters. The static tables are built first, and racking is read
        /// before FindNaRange uses it. The action flags and row kinds exist before
        /// CheckForRowDevidingOptimization reads them, and this row's Yc positions are written into
        /// actYcPositions before DetermineOptimalPresserFootSystemSide enumerates that dictionary.
        /// actYcPositions and physSystemForDesignColor are changed in place, and the row's Ycs are
        /// written back when a clamping Yc is excluded.
        /// </summary>
        internal RowDataCache(IRowData row, Dictionary<Key16, int> actYcPositions, IColumnData columnDataNeedleBedWidth, StrokeGenGlobAccessor globAccessor, Dictionary<Key16, Dictionary<Key16, short>> yciKeyWithModifiedInlayPositionsForAdf, Dictionary<Key16, IList<Key16>> platingColorsWithQs, Dictionary<Key16, YcInSystem> physSystemForDesignColor, Dictionary<Key16, bool> stitchLengthStatusForDevidedCam)
        {
            // FindNaRange and the additional-bed check index the static tables, so the tables must
            // exist before those calls.
            InitStaticArrays();

            Row = row;
            NeedleActionsFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
            NeedleActionsRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
            IControlDataCarriageDirection carriageDataInRow = (IControlDataCarriageDirection)row.GetOrDefault(ControlDataKind.CarriageDirection);
            // Auto carriage directions and auto knitting systems are stored as null.
            CarriageDirectionInRow = carriageDataInRow.IsAuto ? null : carriageDataInRow.CarriageDirectionInstruction;
            IControlDataKnittingSystem kss = (IControlDataKnittingSystem)row.GetOrDefault(ControlDataKind.KnittingSystem);
            KnitSys = kss.IsAuto ? null : kss.KnittingSystemInstruction;
            ControlDataYcs = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);
            ControlDataCycles = row.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
            ControlDataPresserFootW = row.GetOrDefault<IControlDataPresserFootW>(ControlDataKind.PresserFootW);
            ControlDataPresserFootE = row.GetOrDefault<IControlDataPresserFootE>(ControlDataKind.PresserFootE);
            ControlDataPresserFootS = row.GetOrDefault<IControlDataPresserFootS>(ControlDataKind.PresserFootS);
            TechnicRowOrder = row.GetOrDefault<IControlDataLockRearrangeRow>(ControlDataKind.LockRearrangeRow);

            IControlDataSystemFunction sdf = row.GetOrDefault<IControlDataSystemFunction>(ControlDataKind.SystemFunction);
            IsDevoree2SystemBindingThread = sdf.SystemFunction.HasValue && sdf.SystemFunction.Value == SystemFunctionKind.BindingThread;
            IsDevoree2SystemMotivThread = sdf.SystemFunction.HasValue && sdf.SystemFunction.Value == SystemFunctionKind.MotifThread;
            SysFunc = sdf;
            FabricSensor = row.GetOrDefault<IControlDataTakeDownFabricSensor>(ControlDataKind.TakeDownFabricSensor);
            SeparateKnitAndTransfer = row.GetOrDefault<IControlDataSeparateKnitAndTransfer>(ControlDataKind.SeparateKnitAndTransfer);
            ControlDataStroke = row.GetOrDefault<IControlDataStroke>(ControlDataKind.Stroke);
            ControlDataComb = row.GetOrDefault<IControlDataComb>(ControlDataKind.Comb);
            ControlDataKwLayer = row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer);
            // Racking must be read before FindNaRange, which pairs front and rear needles by it.
            RackingRearNeedles = GetRowRackingRear(row);
            RackingRearType = GetRowRackingRearType(row);
            RackingAdditionalFrontValue = GetRackingAdditionalFrontValue(row);
            RackingAdditionalRearValue = GetRackingAdditionalRearValue(row);
            TakeDownMain = row.GetOrDefault<IControlDataTakeDownMain>(ControlDataKind.TakeDownMain);
            // The out arguments write straight into the readonly fields, which C# allows inside a
            // constructor.
            FindNaRange(out LeftmostUsedNeedleActionPosition, out RightmostUsedNeedleActionPosition, out HasRRNeedleSelectionForKnitting, RackingRearNeedles);
            GetNotSunkenAndDevoree1Sys(out HasNotSunkenTuckFront, out HasNotSunkenTuckRear, out HasNotSunkenStitchFront, out HasNotSunkenStitchRear);

            IsDevoree1SystemFront = IsDevoree1SystemFront || sdf.SystemFunction.HasValue && (sdf.SystemFunction.Value == SystemFunctionKind.DevoreeOneSystemFront || sdf.SystemFunction.Value == SystemFunctionKind.DevoreeOneSystemFrontAndRear);
            IsDevoree1SystemRear = IsDevoree1SystemRear || sdf.SystemFunction.HasValue && (sdf.SystemFunction.Value == SystemFunctionKind.DevoreeOneSystemRear || sdf.SystemFunction.Value == SystemFunctionKind.DevoreeOneSystemFrontAndRear);
            IsFlexPlyFront = IsFlexPlyFront || sdf.SystemFunction.HasValue && sdf.SystemFunction.Value == SystemFunctionKind.FlexPlyFrontAndRear;
            IsFlexPlyRear = IsFlexPlyRear || sdf.SystemFunction.HasValue && sdf.SystemFunction.Value == SystemFunctionKind.FlexPlyFrontAndRear;

            this.ShapeRanges = row.GetInsideShapeSpans();



            // Without the multi-system yarn color table the key stays empty and the row is not
            // treated as multi-system optimized.
            if (globAccessor?.TableMsYarnColor != null)
            {
                MultiSystemYcDefinitionColorKey = MultiSystemProcessing.GetMultiSystemYcDefinitonColorKey(row, globAccessor.TableMsYarnColor, globAccessor.TableMsYcColor, NeedleActionsFront, ShapeRanges);
            }
            else
            {
                MultiSystemYcDefinitionColorKey = Key16.Empty;
            }

            // The previous row only decides whether the allocation scan runs; the buffers scanned
            // below belong to this row.
            IRowData rowBefore = row.State.GetPreviousRow(row);
            this.HasFrontNeedleAllocation = false;
            this.HasRearNeedleAllocation = false;
            this.IsNeedleAllocationFrontWithL1FromRowBevore = false;
            this.IsNeedleAllocationRearWithL0FromRowBevore = false;
            if (rowBefore != null)
            {

                // The allocation arrays come from TryGetInternalBuffer, and each loop stops at the
                // first entry that is not Empty.
                row.GetOrDefault<INeedleDataNeedleAllocationFront>(NeedleDataKind.NeedleAllocationFront).TryGetInternalBuffer(out NeedleAllocationId[] needleAllocFront);
                row.GetOrDefault<INeedleDataNeedleAllocationRear>(NeedleDataKind.NeedleAllocationRear).TryGetInternalBuffer(out NeedleAllocationId[] needleAllocRear);

                foreach (NeedleAllocationId naId in needleAllocFront)
                {
                    if (naId != NeedleAllocationId.Empty)
                    {
                        this.HasFrontNeedleAllocation = true;
                        break;

                    }
                }
                foreach (NeedleAllocationId naId in needleAllocRear)
                {
                    if (naId != NeedleAllocationId.Empty)
                    {
                        this.HasRearNeedleAllocation = true;
                        break;
                    }
                }
                // other version: the single bed project kind (PatternProjectKind.SingleBed) and its PlateActivUsingQBl1 allocation
                // if (row.State.PatternProject.ProjectKind == PatternProjectKind.SingleBed)
                // {

                //     if (HasFrontNeedleAllocation)
                //     {
                //         foreach (NeedleAllocationId naId in needleAllocFront)
                //         {
                //             if (naId != NeedleAllocationId.PlateInactiv && naId == NeedleAllocationId.PlateActivUsingQBl1)
                //             {
                //                 this.IsNeedleAllocationFrontWithL1FromRowBevore = true;
                //                 break;
                //             }
                //         }
                //     }
                //     if (HasRearNeedleAllocation)
                //     {
                //         // Only the first allocation that is neither inactive nor
                //         // PlateActivUsingQBl1 matters; it sets the flag and ends the loop.
                //         foreach (NeedleAllocationId naId in needleAllocRear)
                //         {
                //             switch (naId)
                //             {
                //                 case NeedleAllocationId.PlateInactiv:
                //                     continue;
                //                 case NeedleAllocationId.PlateActivUsingQBl1:
                //                     continue;
                //                 default:
                //                     this.IsNeedleAllocationRearWithL0FromRowBevore = true;
                //                     break;
                //             }
                //             break;
                //         }
                //     }
                // }
            }


            // The flags below search these occurrence lists instead of scanning the needle arrays
            // position by position.
            List<NeedleActionId> occurrencesNaFront = NeedleActionsFront.Occurrences.ToList();
            List<NeedleActionId> occurrencesNaRear = NeedleActionsRear.Occurrences.ToList();

            List<NeedleActionId> occurrencesFront = occurrencesNaFront.FindAll(entry => true /* other version: (entry != NeedleActionId.Inactive) && (entry != NeedleActionId.Relevant) && (entry != NeedleActionId.Back) */);
            List<NeedleActionId> occurrencesRear = occurrencesNaRear.FindAll(entry => true /* other version: (entry != NeedleActionId.Inactive) && (entry != NeedleActionId.Relevant) && (entry != NeedleActionId.Back) */);


            this.HasFrontLoopSinking = (occurrencesFront.Contains(NeedleActionId.LoopSinking)) ? true : false;
            this.HasRearLoopSinking = (occurrencesRear.Contains(NeedleActionId.LoopSinking)) ? true : false;
            this.HasFrontCastOff = (occurrencesFront.Contains(NeedleActionId.CastOff)) || false /* other version: occurrencesFront.Contains(NeedleActionId.CastOffSlider) */ || false /* other version: occurrencesFront.Contains(NeedleActionId.SplitCastOffSlider) */ ?
                                        true : false;
            this.HasRearCastOff = (occurrencesRear.Contains(NeedleActionId.CastOff)) || false /* other version: occurrencesRear.Contains(NeedleActionId.CastOffSlider) */ || false /* other version: occurrencesRear.Contains(NeedleActionId.SplitCastOffSlider) */ ?
                                        true : false;
            this.HasFrontDeliver = (occurrencesFront.Contains(NeedleActionId.Deliver)) ||
                                        false /* other version: occurrencesFront.Contains(NeedleActionId.TransferSlider) */ ||
                                        false /* other version: occurrencesFront.Contains(NeedleActionId.DeliverSlider) */ ||
                                        (occurrencesFront.Contains(NeedleActionId.Deliver)) ||
                                        false /* other version: occurrencesFront.Contains(NeedleActionId.ReleaseHook) */ ||
                                        false /* other version: occurrencesFront.Contains(NeedleActionId.MediumStitch) */ ||
                                        false /* other version: occurrencesFront.Contains(NeedleActionId.SplitCastOffSlider) */ ?
                                         true : false;
            this.HasRearDeliver = (occurrencesRear.Contains(NeedleActionId.Deliver)) ||
                                        false /* other version: occurrencesRear.Contains(NeedleActionId.TransferSlider) */ ||
                                        false /* other version: occurrencesRear.Contains(NeedleActionId.DeliverSlider) */ ||
                                        (occurrencesRear.Contains(NeedleActionId.Deliver)) ||
                                          false /* other version: occurrencesRear.Contains(NeedleActionId.ReleaseHook) */ ||
                                        false /* other version: occurrencesRear.Contains(NeedleActionId.MediumStitch) */ ||
                                        false /* other version: occurrencesRear.Contains(NeedleActionId.SplitCastOffSlider) */ ?
                                         true : false;
            this.HasFrontNbDeliverToAdditionalCross = (occurrencesFront.Contains(NeedleActionId.DeliverAdditionalCross)) ||
                                        (occurrencesFront.Contains(NeedleActionId.DeliverAutoAdditionalCross)) ?
                                         true : false;
            this.HasRearNbDeliverToAdditionalCross = (occurrencesRear.Contains(NeedleActionId.DeliverAdditionalCross)) ||
                                        (occurrencesRear.Contains(NeedleActionId.DeliverAutoAdditionalCross)) ?
                                         true : false;
            this.HasFrontNbReceiveFromAdditionalCross = (occurrencesFront.Contains(NeedleActionId.ReceiveAdditionalCross)) ||
                                        (occurrencesFront.Contains(NeedleActionId.ReceiveAutoAdditionalCross)) ?
                                         true : false;
            this.HasRearNbReceiveFromAdditionalCross = (occurrencesRear.Contains(NeedleActionId.ReceiveAdditionalCross)) ||
                                        (occurrencesRear.Contains(NeedleActionId.ReceiveAutoAdditionalCross)) ?
                                         true : false;

            this.HasFrontStitch = (occurrencesFront.Contains(NeedleActionId.Stitch)) ||
                                        false /* other version: occurrencesFront.Contains(NeedleActionId.StitchSlider) */ ||
                                        false /* other version: occurrencesFront.Contains(NeedleActionId.StitchSliderHalf) */ ?
                                         true : false;
            this.HasRearStitch = (occurrencesRear.Contains(NeedleActionId.Stitch)) ||
                                        false /* other version: occurrencesRear.Contains(NeedleActionId.StitchSlider) */ ||
                                          false /* other version: occurrencesRear.Contains(NeedleActionId.StitchSliderHalf) */ ?
                                         true : false;
            this.HasFrontTuck = (occurrencesFront.Contains(NeedleActionId.Tuck)) ||
                                        false /* other version: occurrencesFront.Contains(NeedleActionId.TuckSlider) */ ?
                                         true : false;
            this.HasRearTuck = (occurrencesRear.Contains(NeedleActionId.Tuck)) ||
                                        false /* other version: occurrencesRear.Contains(NeedleActionId.TuckSlider) */ ?
                                         true : false;
            this.HasFrontSplitStitch = (occurrencesRear.Contains(NeedleActionId.SplitStitch)) ||
                                        false /* other version: occurrencesRear.Contains(NeedleActionId.SplitStitchSlider) */ ?
                                         true : false;
            this.HasRearSplitStitch = (occurrencesFront.Contains(NeedleActionId.SplitStitch)) ||
                                        false /* other version: occurrencesFront.Contains(NeedleActionId.SplitStitchSlider) */ ?
                                         true : false;
            this.HasFrontFloat = (occurrencesFront.Contains(NeedleActionId.Float)) ||
                                        false /* other version: occurrencesFront.Contains(NeedleActionId.FloatSlider) */ ||
                                        false /* other version: occurrencesFront.Contains(NeedleActionId.FloatSliderHalf) */ ?
                                         true : false;
            this.HasRearFloat = (occurrencesRear.Contains(NeedleActionId.Float)) ||
                                        false /* other version: occurrencesRear.Contains(NeedleActionId.FloatSlider) */ ||
                                        false /* other version: occurrencesRear.Contains(NeedleActionId.FloatSliderHalf) */ ?
                                         true : false;


            HasTransferFromAddNb = HasFrontNbReceiveFromAdditionalCross || HasRearNbReceiveFromAdditionalCross;
            HasTransferToAddNb = HasFrontNbDeliverToAdditionalCross || HasRearNbDeliverToAdditionalCross;

            // For example, a row with floats and tucks gives false, a row whose only tracked
            // action is float gives true, and a row without floats gives false whatever else it
            // has.
            IsNaFloatOnlyInRow = (HasFrontFloat || HasRearFloat) &&
                                            (
                                                !HasFrontLoopSinking && !HasRearLoopSinking
                                                &&
                                                !HasFrontCastOff && !HasRearCastOff
                                                &&
                                                !HasFrontDeliver && !HasRearDeliver
                                                &&
                                                !HasTransferFromAddNb && !HasTransferToAddNb
                                                &&
                                                !HasFrontStitch && !HasRearStitch
                                                &&
                                                !HasFrontTuck && !HasRearTuck
                                                &&
                                                !HasFrontSplitStitch && !HasRearSplitStitch
                                            );

            var warpRotation = row.GetOrDefault<INeedleDataWarpRotation>(NeedleDataKind.WarpRotation);
            // Warp-rotation values are compared as ushort with zero; only nonzero ones count.
            var wrUniqueOcc = warpRotation.Occurrences.Where(a => (ushort)a != 0).ToHashSet();
            if (wrUniqueOcc.Any())
            {
                HasWarpRotation = true;
                if (!occurrencesFront.Any() && !occurrencesRear.Any())
                {
                    IsWarpRotationOnlyInRow = true;
                }
            }

            // Only rows with an additional-bed transfer are split into left and right additional
            // beds, and only when the machine's additional bed is divisible and column data for
            // the needle-bed width is given. Otherwise the six nullable flags stay null.
            if (HasTransferFromAddNb || HasTransferToAddNb)
            {
                if (globAccessor.McConfigData.MachineData.Attrib.NeedleBed.IsAdditionalBedDivisible && columnDataNeedleBedWidth != null)
                {
                    GetUsageOfAdditionalNeedleBeds(out IsLeftAdditionalNeedleBedUsed, out IsRightAdditionalNeedleBedUsed, out IsTransferToLeftAdditionalNeedleBed, out IsTransferToRightAdditionalNeedleBed, out IsTransferFromLeftAdditionalNeedleBed, out IsTransferFromRightAdditionalNeedleBed, columnDataNeedleBedWidth);
                }
            }
            this.DesignColorsOfRow = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).Occurrences.ToList();
            this.DesignColorsOfRow.AddRange(row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).Occurrences.ToList());
            this.IsRowContainingPlatingColorWithQs = false;
            // The nested breaks stop the scan at the first plating color whose Qs list matches a
            // Yc of the row.
            if (platingColorsWithQs != null && platingColorsWithQs.Any())
            {
                foreach (Key16 key in DesignColorsOfRow)
                {
                    if (key.GetTableColorType() == TableColorTypes.PlatingColor)
                    {
                        if (platingColorsWithQs.ContainsKey(key))
                        {
                            foreach (IControlDataYc yc in ControlDataYcs)
                            {
                                if (platingColorsWithQs[key].Contains(yc.YcColorKey))
                                {
                                    this.IsRowContainingPlatingColorWithQs = true;
                                    break;
                                }
                            }
                        }
                        if (this.IsRowContainingPlatingColorWithQs)
                        {
                            break;
                        }
                    }
                }
            }
            // A system is derived for the Yc only when the row has a fixed carriage direction and
            // no fixed knitting system. The first Yc that gets this far decides, because the loop
            // breaks once a system is set or the stored physical system casts to 0.
            if (CarriageDirectionInRow.HasValue && KnitSys == null)
            {
                if (globAccessor?.McConfigData != null && globAccessor != null && physSystemForDesignColor != null && ControlDataYcs != null)
                {
                    foreach (IControlDataYc yc in ControlDataYcs)
                    {
                        Key16 colorKeyToGetInfos = yc.UsedDesignColorKey;
                        if (KnitSysToUseForYarnCarrier != null)
                        {
                            break;
                        }
                        // A plating design color is replaced by the design color of the plating
                        // slot whose Yc color matches this Yc. When no slot matches, the Yc is
                        // skipped.
                        if (colorKeyToGetInfos.GetTableColorType() == TableColorTypes.PlatingColor)
                        {
                            colorKeyToGetInfos = GetDesignColorForPlating(globAccessor.TablePlatingYcColor, yc.UsedYcPlatingColorKey, yc.YcColorKey);
                            if (colorKeyToGetInfos.Key == Key16.Empty.Key)
                            {
                                continue;
                            }
                        }
                        // The physical system for each design color is memoized in the caller's
                        // dictionary, so later rows skip the table lookup.
                        if (!physSystemForDesignColor.ContainsKey(colorKeyToGetInfos))
                        {
                            physSystemForDesignColor.Add(colorKeyToGetInfos, GetPhysicalSystemForDesignColor(globAccessor.TableColorparameter, colorKeyToGetInfos));
                        }
                        if ((int)physSystemForDesignColor[colorKeyToGetInfos] == 0)
                        {
                            break;
                        }
                        // The physical system is converted to a logical one, with MaxUsableKnitSys
                        // as the system count.
                        KnitSysToUseForYarnCarrier = GetLogicalSystemForCarriagedirection(CarriageDirectionInRow, (int)physSystemForDesignColor[colorKeyToGetInfos], globAccessor.McConfigData.MaxUsableKnitSys);
                        break;
                    }
                }
            }
            MsInfo = null;
            // Rows with neither Ycs nor border-tracking positions leave actYcPositions untouched.
            if (ControlDataYcs.Count == 0 && ControlDataYcs.YcBorderTrackingPositions == null)
            {

                this.YcStartPositions = null;
            }
            else if (actYcPositions != null)
            {
                // Each Yc's start is the position stored for it by earlier rows, or 0 the first
                // time. Its entry is then replaced by MaxAbsoluteYcPosNic32 so that the next row
                // starts from there. For example, with A=120 stored and Ycs A and B in the row,
                // the starts are A=120 and B=0, and afterwards the dictionary holds both Ycs'
                // maximum positions.
                this.YcStartPositions = new Dictionary<Key16, int>();
                if (ControlDataYcs != null)
                {
                    foreach (IControlDataYc yc in ControlDataYcs)
                    {
                        if (actYcPositions.ContainsKey(yc.YcColorKey))
                        {
                            this.YcStartPositions.Add(yc.YcColorKey, actYcPositions[yc.YcColorKey]);
                        }
                        else
                        {
                            this.YcStartPositions.Add(yc.YcColorKey, 0);
                        }
                        actYcPositions[yc.YcColorKey] = yc.MaxAbsoluteYcPosNic32;
                        if (yc.IsWeft)
                        {
                            this.HasWeft = true;
                        }
                    }
                }
                // Border-tracking positions are written last, so they overwrite the maximum
                // positions just stored for the same keys.
                if (ControlDataYcs.YcBorderTrackingPositions != null)
                {
                    foreach (KeyValuePair<Key16, int> ycTs in ControlDataYcs.YcBorderTrackingPositions)
                    {
                        actYcPositions[ycTs.Key] = ycTs.Value;
                    }
                }
            }

            // isExcludedYcColor latches once an excluded clamping Yc is seen. From then on, every
            // iteration rewrites the row's Ycs so that each excluded clamping Yc gets DontClamp,
            // and stores the result back with row.Set.
            bool isExcludedYcColor = false;
            this.IsClampInRow = false;
            this.IsOnlyPlatingColorsInRow = null;
            foreach (IControlDataYc yc in ControlDataYcs)
            {
                if (yc.IsMovementToClampPos())
                {
                    if (globAccessor.YcTable.ContainsKey(yc.YcColorKey) && globAccessor.YcTable[yc.YcColorKey].IsExcludingYcForClamping)
                    {
                        isExcludedYcColor = true;

                    }
                    else
                    {
                        this.IsClampInRow = true;
                        // YcStaticPara is indexed by the Yc key directly, so every non-excluded
                        // clamping Yc needs an entry there.
                        if (globAccessor.McConfigData.YcStaticPara[yc.YcColorKey].IsBasePositionIsLeft)
                        {
                            this.IsClampAtLeftNeedleBedSideLeft = true;
                        }
                        else
                        {
                            this.IsClampAtLeftNeedleBedSideLeft = false;
                        }
                    }
                }
                if (isExcludedYcColor)
                {
                    IControlDataYcsRw writeable = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                    foreach (IControlDataYcRw yc2 in writeable)
                    {
                        if (yc2.IsMovementToClampPos() && globAccessor.YcTable.ContainsKey(yc2.YcColorKey) && globAccessor.YcTable[yc2.YcColorKey].IsExcludingYcForClamping)
                        {
                            yc2.Clamp = ClampInstruction.DontClamp;
                            // other version: yc2.BorderPos = IControlDataEnums.YCBorderPos.Left;
                        }
                    }
                    row.Set(ControlDataKind.Ycs, writeable);
                }

                if (!IsOnlyPlatingColorsInRow.HasValue || (IsOnlyPlatingColorsInRow.HasValue && IsOnlyPlatingColorsInRow.Value))
                {
                    if (yc.UsedDesignColorKey.GetTableColorType() == TableColorTypes.PlatingColor)
                    {
                        this.IsOnlyPlatingColorsInRow = true;
                    }
                    else
                    {
                        this.IsOnlyPlatingColorsInRow = false;
                    }
                }

            }
            // The clamp-only check runs only when a non-excluded clamping Yc was found.
            if (this.IsClampInRow)
            {
                this.IsAClampOnlyRow = CheckForIsAClampOnlyRow(row);
            }
            else
            {
                this.IsAClampOnlyRow = false;
            }


            this.RowId = row.RowId;
            this.RowIndex = row.RowIndex;
            this.IsKnitRow = row.IsKnitRow;
            this.IsTransferRow = row.IsTransferRow;
            this.IsCastOffLoopSinkRow = row.IsCastOffLoopSinkRow;
            this.SintralCommands = new RowDataCache.RowSintralCommands();
            // A null accessor or a missing SintralPrint table leaves all command flags false.
            this.ParseForSintralCommands(row, globAccessor?.TableRefSinPrint);
            // This call needs IsTransferRow and IsCastOffLoopSinkRow, assigned just above, plus
            // the flags and positions set earlier.
            this.CheckForRowDevidingOptimization(row, globAccessor?.McConfigData.MachineData, ref IsRowDevidableForOptimization, ref this.LeftDevidableAreaRightmostUsedNeedleActionPosition, ref this.RightDevidableAreaLeftmostUsedNeedleActionPosition, RackingRearNeedles);

            CollectionClamp = row.GetOrDefault<IControlDataCollectionClamp>(ControlDataKind.CollectionClamp);

            // Presser-foot data is computed only when the W or E presser-foot control data is not
            // auto. The correction item is used only when its key exists in the correction table.
            bool hasPresserFootWAction = !this.ControlDataPresserFootW.IsAuto;
            bool hasPresserFootEAction = !this.ControlDataPresserFootE.IsAuto;
            if (hasPresserFootWAction || hasPresserFootEAction)
            {
                ITableItemRefPresserFootCorrection tableItemPresserFootCorrection = null;
                var presserFootCorrectionData = row.GetOrDefault<IControlDataPresserFootCorrection>(ControlDataKind.PresserFootCorrection);
                if (presserFootCorrectionData.Key.HasValue)
                {
                    if (globAccessor.TablePresserFootCorrection.ContainsKey(presserFootCorrectionData.Key))
                    {
                        tableItemPresserFootCorrection = globAccessor.TablePresserFootCorrection[presserFootCorrectionData.Key.Value];
                    }
                }
                standingThreadsForPresserFootChoosing = DetermineStandingThreadsArea(ControlDataYcs, globAccessor.YcTable, tableItemPresserFootCorrection, globAccessor.Gauge, CarriageDirectionInRow, NeedleActionsFront, globAccessor.PuStrokeGeneration.State.SinglePattern);

                // The side check needs inlay tracks, which exist only when a weft Yc was found in
                // the Yc table.
                if (standingThreadsForPresserFootChoosing.HasInlayFunction)
                {
                    DetermineOptimalPresserFootSystemSide(ref standingThreadsForPresserFootChoosing, actYcPositions, globAccessor.YcTable, globAccessor.ConverterNeedlePos, ControlDataYcs, hasPresserFootWAction, hasPresserFootEAction);
                }
            }
            else
            {
                standingThreadsForPresserFootChoosing.Init();
            }

            Yci = row.GetOrDefault<IControlDataYci>(ControlDataKind.Yci);
            InlayPositionCheckData = InlayPositionCheckResult.Ok;
            // The check runs only when the row has a Yci key and the caller passes modified inlay
            // positions; otherwise InlayPositionCheckData stays Ok.
            if (Yci.Key.HasValue)
            {
                if (yciKeyWithModifiedInlayPositionsForAdf != null)
                {
                    // The system distance is passed for the shot-length addition, and the W flag
                    // for the collision band.
                    InlayPositionCheckData = AnalyseYcInlayPositions(Yci.Key.Value, ControlDataYcs, yciKeyWithModifiedInlayPositionsForAdf, globAccessor.McConfigData.MachineData.Attrib.System.SysDistance, hasPresserFootWAction);
                }
            }
            if (IsKnitRow)
            {


                // The caller's dictionary maps stitch-length keys to whether they exceed the limit
                // for the DevidedCam. Keys missing from it count as not exceeding.
                this.IsStitchLengthFrontExceedingValueDevidedCam = IsStitchLengthExceedingMaxValueForDevidedCam(globAccessor, row, true, stitchLengthStatusForDevidedCam);
                this.IsStitchLengthRearExceedingValueForDevidedCam = IsStitchLengthExceedingMaxValueForDevidedCam(globAccessor, row, false, stitchLengthStatusForDevidedCam);



            }
            FournisseurData = row.GetOrDefault<IControlDataFournisseur>(ControlDataKind.Fournisseur);
            // Compares with the row at index RowIndex minus 1, fetched from globAccessor.State.
            IsChangingNeedleBedDistanceRequiredNewStroke = this.GetIsNeedleBedDistanceChanging(globAccessor.State, row);


            IControlDataSystemFunction csf = row.GetOrDefault<IControlDataSystemFunction>(ControlDataKind.SystemFunction);
            if (csf.SystemFunction.HasValue && false /* other version: (csf.SystemFunction.Value == SystemFunctionKind.Stricken || csf.SystemFunction.Value == SystemFunctionKind.F6Jacquard) */ && (HasFrontStitch || HasFrontTuck))
            {
                this.HasSystenFunctionKnittingOverSplitCurveFront = true;
            }
            else
            {
                this.HasSystenFunctionKnittingOverSplitCurveFront = false;
            }

        }






        /// <summary>
        /// Returns YcInSystem.Automatic when the design color has no entry in the color-parameter
        /// table.
        /// </summary>
        private YcInSystem GetPhysicalSystemForDesignColor(ITableRefColorParameter tableColorparameter, Key16 designColorKey)
        {
            if (tableColorparameter.ContainsKey(designColorKey))
            {
                return tableColorparameter[designColorKey].Additional.GetYcInSystem();
            }
            return YcInSystem.Automatic;
        }

        /// <summary>
        /// For right-to-left travel, or no direction, the physical system is returned unchanged;
        /// for left-to-right travel the numbering is mirrored. For example, with 4 systems physical
        /// 1 becomes |1−4|+1 = 4, physical 2 becomes 3, and physical 4 becomes 1.
        /// </summary>
        private IControlDataEnums.KnittingSystem? GetLogicalSystemForCarriagedirection(CarriageDirection? carriageDirectionInRow, int physSystem, int systemCount)
        {
            int kService = physSystem;
            if (carriageDirectionInRow == CarriageDirection.LeftToRight)
            {
                kService = Math.Abs(physSystem - systemCount) + 1;
            }

            return (IControlDataEnums.KnittingSystem)kService;
        }

        /// <summary>
        /// Checks the plating item's eight Yc color slots in order and returns the design color of
        /// the first slot whose key matches, passing the zero-based slot index to
        /// GetColorAndWeftYarnFlags. For example, a match in YcColor3Key reads index 2. Returns
        /// Key16.Empty when the plating table lacks the key or no slot matches.
        /// </summary>
        private Key16 GetDesignColorForPlating(ITableRefPlatingYarnCarrier tablePlatingYcColor, Key16 platingYcColor, Key16 ycColor)
        {
            if (tablePlatingYcColor.ContainsKey(platingYcColor))
            {
                var platingItem = tablePlatingYcColor[platingYcColor];
                if (platingItem.YcColor1Key.Key == ycColor.Key)
                {
                    return platingItem.GetColorAndWeftYarnFlags(0).Item1;
                }
                if (platingItem.YcColor2Key.Key == ycColor.Key)
                {
                    return platingItem.GetColorAndWeftYarnFlags(1).Item1;
                }
                if (platingItem.YcColor3Key.Key == ycColor.Key)
                {
                    return platingItem.GetColorAndWeftYarnFlags(2).Item1;
                }
                if (platingItem.YcColor4Key.Key == ycColor.Key)
                {
                    return platingItem.GetColorAndWeftYarnFlags(3).Item1;
                }
                if (platingItem.YcColor5Key.Key == ycColor.Key)
                {
                    return platingItem.GetColorAndWeftYarnFlags(4).Item1;
                }
                if (platingItem.YcColor6Key.Key == ycColor.Key)
                {
                    return platingItem.GetColorAndWeftYarnFlags(5).Item1;
                }
                if (platingItem.YcColor7Key.Key == ycColor.Key)
                {
                    return platingItem.GetColorAndWeftYarnFlags(6).Item1;
                }
                if (platingItem.YcColor8Key.Key == ycColor.Key)
                {
                    return platingItem.GetColorAndWeftYarnFlags(7).Item1;
                }
            }
            return Key16.Empty;
        }
        /// <summary>
        /// Row index 0 has no predecessor and gives false. Otherwise the result is true only when
        /// both rows carry a needle-bed distance key and their Key values differ; a missing key on
        /// either side gives false.
        /// </summary>
        private bool GetIsNeedleBedDistanceChanging(IStateDataBase state, IRowData row)
        {
            var rowIdx = row.RowIndex;
            if (rowIdx == 0)
            {
                return false;
            }
            IControlDataNeedleBedDistance ctrlDataNeBedDistThis = row.GetOrDefault<IControlDataNeedleBedDistance>(ControlDataKind.NeedleBedDistance);
            IControlDataNeedleBedDistance ctrlDataNeBedDistBefore = state.GetRowByIndex(rowIdx - 1).GetOrDefault<IControlDataNeedleBedDistance>(ControlDataKind.NeedleBedDistance);
            if (ctrlDataNeBedDistBefore.Key.HasValue)
            {
                if (ctrlDataNeBedDistThis.Key.HasValue)
                {
                    if (ctrlDataNeBedDistBefore.Key.Value.Key != ctrlDataNeBedDistThis.Key.Value.Key)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Collects the per-needle stitch-length keys of the chosen side and the row-level key. It
        /// returns true as soon as one of them maps to true in the status dictionary. Keys absent
        /// from the dictionary count as not exceeding, so an empty dictionary gives false.
        /// </summary>
        internal bool IsStitchLengthExceedingMaxValueForDevidedCam(StrokeGenGlobAccessor globAccessor, IRowData row, bool isFront, Dictionary<Key16, bool> stitchLengthExceedingValueForDevidedCam)
        {
            IList<Key16> stitchLengthKeysAboveSideA;
            Key16? stitchLengthKeyAboveSideC = null;
            if (isFront)
            {
                var ctrlDataStLenFront = row.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront);
                if (ctrlDataStLenFront.Key.HasValue)
                {
                    stitchLengthKeyAboveSideC = ctrlDataStLenFront.Key;
                }
                stitchLengthKeysAboveSideA = row.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).Occurrences.ToList();
            }
            else
            {
                var ctrlDataStLenRear = row.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear);
                if (ctrlDataStLenRear.Key.HasValue)
                {
                    stitchLengthKeyAboveSideC = ctrlDataStLenRear.Key;
                }
                stitchLengthKeysAboveSideA = row.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).Occurrences.ToList();
            }
            foreach (Key16 key in stitchLengthKeysAboveSideA)
            {
                if (stitchLengthExceedingValueForDevidedCam.ContainsKey(key))
                {
                    if (stitchLengthExceedingValueForDevidedCam[key] == true)
                    {
                        return true;
                    }
                }
            }
            if (stitchLengthKeyAboveSideC.HasValue)
            {
                if (stitchLengthExceedingValueForDevidedCam.ContainsKey(stitchLengthKeyAboveSideC.Value))
                {
                    if (stitchLengthExceedingValueForDevidedCam[stitchLengthKeyAboveSideC.Value] == true)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Allocates two direction rows and one column per ProcessRowArea value, then fills only
        /// the cells needed. A null direction allows both; LeftToRight fills only row 0 and
        /// RightToLeft only row 1, except that a multi-system row gets the whole-row range for
        /// both. The left and right areas are added only for divisible rows and only for allowed
        /// directions. For example, a fixed LeftToRight row that is neither divisible nor
        /// multi-system gets only the whole-row range in row 0.
        /// </summary>
        internal void CalculateRowRanges(StrokeGenGlobAccessor gA, RowDataCache rowBeforeFromTop)
        {
            // Columns are indexed by casting ProcessRowArea to int, so the enum values must run
            // from 0 up to the member count minus 1.
            RangesOfNeedleSelection = new RowDataCache.RowRangeDeciNic[2, Enum.GetValues(typeof(ProcessRowArea)).Length];
            bool toRight = !CarriageDirectionInRow.HasValue || CarriageDirectionInRow.Value != CarriageDirection.RightToLeft;
            bool toLeft = !CarriageDirectionInRow.HasValue || CarriageDirectionInRow.Value != CarriageDirection.LeftToRight;
            if (toRight || IsMultiSystemOptimized)
            {
                RangesOfNeedleSelection[0, (int)ProcessRowArea.LeftAndRightArear] = CalculateRowRange(gA, false, ProcessRowArea.LeftAndRightArear, rowBeforeFromTop);
            }
            if (toLeft || IsMultiSystemOptimized)
            {
                RangesOfNeedleSelection[1, (int)ProcessRowArea.LeftAndRightArear] = CalculateRowRange(gA, true, ProcessRowArea.LeftAndRightArear, rowBeforeFromTop);
            }
            if (IsRowDevidableForOptimization)
            {
                if (toRight)
                {
                    RangesOfNeedleSelection[0, (int)ProcessRowArea.LeftArea] = CalculateRowRange(gA, false, ProcessRowArea.LeftArea, rowBeforeFromTop);
                    RangesOfNeedleSelection[0, (int)ProcessRowArea.RightArea] = CalculateRowRange(gA, false, ProcessRowArea.RightArea, rowBeforeFromTop);
                }

                if (toLeft)
                {
                    RangesOfNeedleSelection[1, (int)ProcessRowArea.LeftArea] = CalculateRowRange(gA, true, ProcessRowArea.LeftArea, rowBeforeFromTop);
                    RangesOfNeedleSelection[1, (int)ProcessRowArea.RightArea] = CalculateRowRange(gA, true, ProcessRowArea.RightArea, rowBeforeFromTop);
                }
            }
        }
        /// <summary>
        /// Builds one RowRangeDeciNic in four steps. First the needle positions are scaled and
        /// widened, and that range is kept as the without-preset result. Then it may be widened
        /// toward the previous row's outer needles, and finally it is joined with the Yc positions.
        /// toLeft selects the previous-row comparison and the direction of the weft correction.
        /// When rowBeforeFromTop is given while preset selection is required, its
        /// RangesOfNeedleSelection array must already exist, because it is indexed without a null
        /// check.
        /// </summary>
        internal RowDataCache.RowRangeDeciNic CalculateRowRange(StrokeGenGlobAccessor gA, bool toLeft, ProcessRowArea areaToProcess, RowDataCache rowBeforeFromTop)
        {
            OptimData optData = gA.OptData;
            RowDataCache.RowRangeDeciNic ranges = new RowDataCache.RowRangeDeciNic();
            // nicWidth is the scale factor from needle index to range values, and the second value
            // is a margin in needles compared against position differences. For example, 16
            // needles per inch give nicWidth 10 and a margin of 72; 12 give 13.33 and 54.
            double nicWidth = (160.0 / (double)optData.nbInfo.needlesPerInch);
            int rowChangeDurationDezimm_5_00 = (int)(optData.nbInfo.needlesPerInch * 4.5);
            int leftRowStartPos = 0;
            int rightRowStartPos = 0;
            // The whole-row area uses both outer positions. The left area ends at, and the right
            // area starts at, the split positions from CheckForRowDevidingOptimization.
            switch (areaToProcess)
            {
                case ProcessRowArea.LeftAndRightArear:
                    leftRowStartPos = this.LeftmostUsedNeedleActionPosition;
                    rightRowStartPos = this.RightmostUsedNeedleActionPosition;
                    break;
                case ProcessRowArea.LeftArea:
                    leftRowStartPos = this.LeftmostUsedNeedleActionPosition;
                    rightRowStartPos = LeftDevidableAreaRightmostUsedNeedleActionPosition;
                    break;
                case ProcessRowArea.RightArea:
                    leftRowStartPos = this.RightDevidableAreaLeftmostUsedNeedleActionPosition;
                    rightRowStartPos = this.RightmostUsedNeedleActionPosition;
                    break;
            }
            int leftRange = int.MaxValue, rightRange = int.MinValue;
            // An empty range, with the left position above the right, skips the conversion and
            // keeps int.MaxValue and int.MinValue.
            if (leftRowStartPos <= rightRowStartPos)
            {
                // The pattern's first machine needle index is added only when it exceeds 1; values
                // 0 and 1 leave the positions unchanged.
                if (gA.FirstNeedleIndexOfPatternAtMaschine > 1)
                {
                    leftRowStartPos += gA.FirstNeedleIndexOfPatternAtMaschine;
                    rightRowStartPos += gA.FirstNeedleIndexOfPatternAtMaschine;
                }
                // Positions are scaled and floored to a multiple of 10. For example, with nicWidth
                // 13.33, position 100 gives 1333.3, divided by 10 that is 133.3, floored to 133,
                // and times 10 gives 1330.
                leftRange = (int)Math.Floor((double)((double)leftRowStartPos * nicWidth / 10)) * 10;
                rightRange = (int)Math.Floor((((double)rightRowStartPos * nicWidth) / 10)) * 10;

                // The range is then widened on both sides by SysDistance times 80, cast to int,
                // and by the carriage's reversal extension. While useKleinenUmrkehrAussenabstand
                // is true, it is narrowed again by 0x008c on each side.
                leftRange -= (int)(gA.McConfigData.MachineData.Attrib.System.SysDistance * 80);
                rightRange += (int)(gA.McConfigData.MachineData.Attrib.System.SysDistance * 80);

                bool useKleinenUmrkehrAussenabstand = true;
                leftRange -= optData.carInfo.UmkehrverlaengerungNadelauswahlDeziNic;
                if (useKleinenUmrkehrAussenabstand)
                {
                    leftRange += 0x008c;
                }

                rightRange += optData.carInfo.UmkehrverlaengerungNadelauswahlDeziNic;
                if (useKleinenUmrkehrAussenabstand)
                {
                    rightRange -= 0x008c;
                }
            }

            // The fixed offset 0x2594 is added only to a non-empty range, so the int.MaxValue and
            // int.MinValue markers are never shifted and cannot wrap around.
            if (leftRange <= rightRange)
            {
                leftRange += 0x2594;
                rightRange += 0x2594;
            }


            // These values are stored before any preset extension, so they are the without values.
            ranges.LeftPosNeedleSelectionDeciNicWithoutNeedlePresetExtension = leftRange;
            ranges.RightPosNeedleSelectionDeciNicWithoutNeedlePresetExtension = rightRange;
            // The preset extension needs the machine setting, a previous cache and a converted
            // range whose left end is not int.MaxValue. The previous row's whole-row range is
            // taken from direction row 0, or from row 1 when row 0 is null or empty.
            if (gA.McConfigData.IsPreSetNeedleSelectionRequired && rowBeforeFromTop != null && leftRange != int.MaxValue)
            {
                RowDataCache.RowRangeDeciNic rowRangeBevoreValidLeft = rowBeforeFromTop.RangesOfNeedleSelection[0, 0];
                if (rowRangeBevoreValidLeft == null || rowRangeBevoreValidLeft.LeftPosNeedleSelectionDeciNicWithoutNeedlePresetExtension == int.MaxValue)
                {
                    rowRangeBevoreValidLeft = rowBeforeFromTop.RangesOfNeedleSelection[1, 0];
                }
                if (rowRangeBevoreValidLeft != null && rowRangeBevoreValidLeft.LeftPosNeedleSelectionDeciNicWithoutNeedlePresetExtension != int.MaxValue)
                {
                    if (toLeft)
                    {
                        // When travelling left, the right end is pushed out if the previous row
                        // reaches further right by more than the margin. For example, with
                        // nicWidth 10 and margin 72, a previous rightmost of 400 and this row's
                        // 300 give 300 < 328, so rightRange grows by 100 × 10 = 1000 and
                        // IsPreselectionValueAvailable is set.
                        if (RightmostUsedNeedleActionPosition < rowBeforeFromTop.RightmostUsedNeedleActionPosition - rowChangeDurationDezimm_5_00)
                        {
                            rightRange += (int)((rowBeforeFromTop.RightmostUsedNeedleActionPosition - RightmostUsedNeedleActionPosition) * nicWidth);
                            ranges.IsPreselectionValueAvailable = true;
                        }
                        // For the right area, the left end is also pushed out by the distance
                        // between the area's split start and the previous row's leftmost needle.
                        if (areaToProcess == ProcessRowArea.RightArea)
                        {
                            if (RightDevidableAreaLeftmostUsedNeedleActionPosition > rowBeforeFromTop.LeftmostUsedNeedleActionPosition + rowChangeDurationDezimm_5_00)
                            {
                                leftRange -= (int)((RightDevidableAreaLeftmostUsedNeedleActionPosition - rowBeforeFromTop.LeftmostUsedNeedleActionPosition) * nicWidth);
                                ranges.IsPreselectionValueAvailable = true;
                            }
                        }
                    }
                    else
                    {
                        // Travelling right mirrors this. The left end moves out when this row's
                        // leftmost needle lies more than the margin to the right of the previous
                        // row's. For the left area, the right end is also extended toward the
                        // previous row's rightmost needle.
                        if (LeftmostUsedNeedleActionPosition > rowBeforeFromTop.LeftmostUsedNeedleActionPosition + rowChangeDurationDezimm_5_00)
                        {
                            leftRange -= (int)((LeftmostUsedNeedleActionPosition - rowBeforeFromTop.LeftmostUsedNeedleActionPosition) * nicWidth);
                            ranges.IsPreselectionValueAvailable = true;
                        }
                        if (areaToProcess == ProcessRowArea.LeftArea)
                        {
                            if (LeftDevidableAreaRightmostUsedNeedleActionPosition < rowBeforeFromTop.RightmostUsedNeedleActionPosition - rowChangeDurationDezimm_5_00)
                            {
                                rightRange += (int)((rowBeforeFromTop.RightmostUsedNeedleActionPosition - LeftDevidableAreaRightmostUsedNeedleActionPosition) * nicWidth);
                                ranges.IsPreselectionValueAvailable = true;

                            }
                        }
                    }
                }
            }

            // Builds a Yc range from five times each Yc's stored start and maximum positions. The
            // lower and higher of both ends are taken, so the order of start and end does not
            // matter. For example, start 200 and maximum 600 give 1000 to 3000.
            int leftYcRowRange = int.MaxValue;
            int rightYcRowRange = int.MinValue;
            foreach (IControlDataYc yc in ControlDataYcs)
            {
                // Machines with Autarc Feeder don't need extra space due to slow yarn feeder motion. So exclude this machine class here.
                if (!gA.McConfigData.MachineData.Attrib.SupportedYc.IsYcTypeAutarc)
                {
                    // YcStartPositions is indexed by key without a check, so each Yc of the row
                    // needs an entry there.
                    int yarnLeft = 5 * YcStartPositions[yc.YcColorKey];
                    int yarnRight = 5 * yc.MaxAbsoluteYcPosNic32;
                    // A weft Yc's range is shifted by five times its weft correction: toward
                    // higher values when travelling left, and toward lower values when travelling
                    // right.
                    if (yc.IsWeft)
                    {
                        if (toLeft)
                        {
                            yarnLeft += gA.McConfigData.YcStaticPara[yc.YcColorKey].CorrectionIfYcIsUsedAsWeftNic32 * 5;
                            yarnRight += gA.McConfigData.YcStaticPara[yc.YcColorKey].CorrectionIfYcIsUsedAsWeftNic32 * 5;
                        }
                        else
                        {
                            yarnLeft -= gA.McConfigData.YcStaticPara[yc.YcColorKey].CorrectionIfYcIsUsedAsWeftNic32 * 5;
                            yarnRight -= gA.McConfigData.YcStaticPara[yc.YcColorKey].CorrectionIfYcIsUsedAsWeftNic32 * 5;
                        }
                    }
                    leftYcRowRange = Math.Min(leftYcRowRange, yarnLeft);
                    leftYcRowRange = Math.Min(leftYcRowRange, yarnRight);
                    rightYcRowRange = Math.Max(rightYcRowRange, yarnLeft);
                    rightYcRowRange = Math.Max(rightYcRowRange, yarnRight);
                }
            }
            {
                int pOLeft = 0/*NeedleLow*/,pORight/*NeedleHigh*/ ;

                // Forms the union of the needle range and the Yc range. When one is empty the
                // other is used alone, and when both are empty the needle range's int.MaxValue and
                // int.MinValue markers are kept. The initial 0 is always overwritten.
                if (leftYcRowRange <= rightYcRowRange)
                {
                    if (leftRange <= rightRange)
                    {
                        pOLeft = Math.Min(leftRange, leftYcRowRange);
                        pORight = Math.Max(rightRange, rightYcRowRange);
                    }
                    else
                    {
                        pOLeft = leftYcRowRange;
                        pORight = rightYcRowRange;
                    }
                }
                else
                {
                    pOLeft = leftRange;
                    pORight = rightRange;
                }
                ranges.LeftPosNeedleSelectionAndYcDeciNicWithNeedlePresetExtension = pOLeft;
                ranges.RightPosNeedleSelectionAndYcDeciNicWithNeedlePresetExtension = pORight;
                {
                    // The same union again, but using the needle range saved before the preset
                    // extension.
                    int pLeft = 0/*NeedleLow*/,pRight/*NeedleHigh*/ ;
                    if (leftYcRowRange <= rightYcRowRange)
                    {
                        if (ranges.LeftPosNeedleSelectionDeciNicWithoutNeedlePresetExtension <= ranges.RightPosNeedleSelectionDeciNicWithoutNeedlePresetExtension)
                        {
                            pLeft = Math.Min(ranges.LeftPosNeedleSelectionDeciNicWithoutNeedlePresetExtension, leftYcRowRange);
                            pRight = Math.Max(ranges.RightPosNeedleSelectionDeciNicWithoutNeedlePresetExtension, rightYcRowRange);
                        }
                        else
                        {
                            pLeft = leftYcRowRange;
                            pRight = rightYcRowRange;
                        }
                    }
                    else
                    {
                        pLeft = ranges.LeftPosNeedleSelectionDeciNicWithoutNeedlePresetExtension;
                        pRight = ranges.RightPosNeedleSelectionDeciNicWithoutNeedlePresetExtension;
                    }
                    ranges.LeftPosNeedleSelectionAndYcDeciNicWithoutNeedlePresetExtension = pLeft;
                    ranges.RightPosNeedleSelectionAndYcDeciNicWithoutNeedlePresetExtension = pRight;
                    return ranges;
                }
            }
        }
        /// <summary>
        /// Reads the row's carriage-speed key and looks up its speed for the accessor's region,
        /// divided by 100, so a table value of 250 gives 2.5. Without a key, both fields are reset
        /// to zero and Key16.Empty.
        /// </summary>
        internal void CacheCarriageSpeedFromRow(StrokeGenGlobAccessor gA)
        {
            IControlDataCarriageSpeed cdCarSpeed = Row.GetOrDefault<IControlDataCarriageSpeed>(ControlDataKind.CarriageSpeed);
            if (cdCarSpeed.Key.HasValue)
            {
                this.CarSpeedKey = cdCarSpeed.Key.Value;
                this.CarSpeedValue = (float)gA.TableRefCarrSpeed[this.CarSpeedKey].GetSpeed(gA.Region) / 100.0f;
                if (CarSpeedValue.Equals(0))
                {
                    CarSpeedValue = 1.0f;

                }
            }
            else
            {
                this.CarSpeedValue = 0.0f;
                this.CarSpeedKey = Key16.Empty;
            }
        }
        /// <summary>
        /// Holds the presser-foot needle ranges for the W and E types, the span of inlay tracks,
        /// and the side each presser foot needs. Init puts the first track at Byte.MaxValue and the
        /// last at Byte.MinValue, so the first weft Yc's track replaces both through Math.Min and
        /// Math.Max.
        /// </summary>
        public struct StandingThreadsForPresserFootChoosing
        {
            public ushort StartNeedlePresserFootW;
            public ushort EndNeedlePresserFootW;
            public ushort StartNeedlePresserFootE;
            public ushort EndNeedlePresserFootE;
            public bool HasInlayFunctionForYcTypeQ;
            public bool HasInlayFunction;
            public byte FirstTrackInlayYc;   // равен 255 если Inlay Функция == 0
            public byte LastTrackInlayYc;  // равен 0 если Inlay Функция == 0

            public bool IsFrontPresserFootRequiredW;
            public bool IsRearPresserFootRequiredW;
            public bool IsFrontPresserFootRequiredE;
            public bool IsRearPresserFootRequiredE;
            public void Init()
            {
                StartNeedlePresserFootW = 0;
                EndNeedlePresserFootW = 0;
                StartNeedlePresserFootE = 0;
                EndNeedlePresserFootE = 0;
                HasInlayFunctionForYcTypeQ = false;
                HasInlayFunction = false;
                FirstTrackInlayYc = Byte.MaxValue;
                LastTrackInlayYc = Byte.MinValue;
                IsFrontPresserFootRequiredW = false;
                IsRearPresserFootRequiredW = false;
                IsFrontPresserFootRequiredE = false;
                IsRearPresserFootRequiredE = false;
            }
        }
        /// <summary>
        /// Only weft Ycs present in the Yc table contribute ranges. Each such Yc overwrites the
        /// four start and end needles with its own color positions, so the last one decides the
        /// ranges, while the track span accumulates over all of them. The Yc type check at the end
        /// of each pass sets HasInlayFunctionForYcTypeQ for InlayThread Ycs; weft Ycs missing from
        /// the table skip that check.
        /// </summary>
        internal static RowDataCache.StandingThreadsForPresserFootChoosing DetermineStandingThreadsArea(IControlDataYcs controlDataYcs, ITableRefYc ycTable, ITableItemRefPresserFootCorrection tableItemPresserFootCorrection, GaugeElement gauge, CarriageDirection? carriageDirectionInRow, INeedleDataNeedleActionFront needleActionsFront, ISinglePatternData state)
        {
            int numberOfNeedles = needleActionsFront.Length;
            RowDataCache.StandingThreadsForPresserFootChoosing standingThreads = new RowDataCache.StandingThreadsForPresserFootChoosing();
            standingThreads.Init();

            if (controlDataYcs.Any())
            {
                foreach (IControlDataYc yc in controlDataYcs)
                {
                    // Each distance starts at 22 for every Yc. A correction item lowers the down
                    // values and raises the up values by half of its Nic32 corrections.
                    double upPresserFootW = 22d;
                    double downPresserFootW = 22d;
                    double downPresserFootE = 22d;
                    double upPresserFootE = 22d;
                    if (yc.IsWeft)
                    {
                        if (!ycTable.ContainsKey(yc.YcColorKey))
                        {
                            continue;
                        }
                        standingThreads.HasInlayFunction = true;
                        byte track = ycTable[yc.YcColorKey].Track;
                        standingThreads.FirstTrackInlayYc = Math.Min(standingThreads.FirstTrackInlayYc, track);
                        standingThreads.LastTrackInlayYc = Math.Max(standingThreads.LastTrackInlayYc, track);
                        standingThreads.StartNeedlePresserFootW = (ushort)yc.ColorPosLeftNeedle;
                        standingThreads.EndNeedlePresserFootW = (ushort)yc.ColorPosRightNeedle;
                        standingThreads.StartNeedlePresserFootE = (ushort)yc.ColorPosLeftNeedle;
                        standingThreads.EndNeedlePresserFootE = (ushort)yc.ColorPosRightNeedle;
                        if (tableItemPresserFootCorrection != null)
                        {
                            double correctionDownW = tableItemPresserFootCorrection.GetWPresserFootDownCorrectionNic32(state) / 2d;
                            double correctionUpW = tableItemPresserFootCorrection.GetWPresserFootUpCorrectionNic32(state) / 2d;
                            downPresserFootW -= correctionDownW;
                            upPresserFootW += correctionUpW;
                            double correctionDownE = tableItemPresserFootCorrection.GetEPresserFootDownCorrectionNic32(state) / 2d;
                            double correctionUpE = tableItemPresserFootCorrection.GetEPresserFootUpCorrectionNic32(state) / 2d;
                            downPresserFootE -= correctionDownE;
                            upPresserFootE += correctionUpE;
                        }
                        // Distances are converted to needle counts by dividing by 16, multiplying
                        // by the gauge's needles per inch, and rounding up with CV_ToNextInteger.
                        // For example, without correction, 12 needles per inch give 22/16×12 =
                        // 16.5, rounded to 17, while 16 needles per inch give exactly 22.
                        int downPresserFootWGauge = CV_ToNextInteger(downPresserFootW / 16d * gauge.NeedlesPerInch);
                        int upPresserFootWGauge = CV_ToNextInteger(upPresserFootW / 16d * gauge.NeedlesPerInch);
                        int downPresserFootEGauge = CV_ToNextInteger(downPresserFootE / 16d * gauge.NeedlesPerInch);
                        int upPresserFootEGauge = CV_ToNextInteger(upPresserFootE / 16d * gauge.NeedlesPerInch);
                        // Left to right, the down count moves the start needle left and the up
                        // count moves the end needle right; right to left swaps which end each
                        // count moves. With no fixed direction, the ranges stay at the Yc's color
                        // positions.
                        if (carriageDirectionInRow == CarriageDirection.LeftToRight)
                        {
                            for (int pos = 1; pos <= downPresserFootWGauge; pos++)
                            {
                                // Each step stops at needle 0 or at the last needle index. The
                                // test comes before the move, so the bound can reach 0 but never
                                // go below it. For example, a start of 5 with a down count of 17
                                // stops at 0 after five steps.
                                if (standingThreads.StartNeedlePresserFootW <= 0 || standingThreads.StartNeedlePresserFootW >= numberOfNeedles - 1)
                                {
                                    break;
                                }
                                if (false /* other version: needleActionsFront[standingThreads.StartNeedlePresserFootW - 1] == NeedleActionId.Inactiv */)
                                {
                                    break;
                                }
                                standingThreads.StartNeedlePresserFootW--;
                            }
                            for (int pos = 1; pos <= upPresserFootWGauge; pos++)
                            {
                                if (standingThreads.EndNeedlePresserFootW <= 0 || standingThreads.EndNeedlePresserFootW >= numberOfNeedles - 1)
                                {
                                    break;
                                }
                                if (false /* other version: needleActionsFront[standingThreads.EndNeedlePresserFootW + 1] == NeedleActionId.Inactiv */)
                                {
                                    break;
                                }
                                standingThreads.EndNeedlePresserFootW++;
                            }
                            for (int pos = 1; pos <= downPresserFootEGauge; pos++)
                            {
                                if (standingThreads.StartNeedlePresserFootE <= 0 || standingThreads.StartNeedlePresserFootE >= numberOfNeedles - 1)
                                {
                                    break;
                                }
                                if (false /* other version: needleActionsFront[standingThreads.StartNeedlePresserFootE - 1] == NeedleActionId.Inactiv */)
                                {
                                    break;
                                }
                                standingThreads.StartNeedlePresserFootE--;
                            }
                            for (int pos = 1; pos <= upPresserFootEGauge; pos++)
                            {
                                if (standingThreads.EndNeedlePresserFootE <= 0 || standingThreads.EndNeedlePresserFootE >= numberOfNeedles - 1)
                                {
                                    break;
                                }
                                if (false /* other version: needleActionsFront[standingThreads.EndNeedlePresserFootE + 1] == NeedleActionId.Inactiv */)
                                {
                                    break;
                                }
                                standingThreads.EndNeedlePresserFootE++;
                            }
                        }
                        if (carriageDirectionInRow == CarriageDirection.RightToLeft)
                        {
                            for (int pos = 1; pos <= downPresserFootWGauge; pos++)
                            {
                                if (standingThreads.EndNeedlePresserFootW <= 0 || standingThreads.EndNeedlePresserFootW >= numberOfNeedles - 1)
                                {
                                    break;
                                }
                                if (false /* other version: needleActionsFront[standingThreads.EndNeedlePresserFootW + 1] == NeedleActionId.Inactiv */)
                                {
                                    break;
                                }
                                standingThreads.EndNeedlePresserFootW++;
                            }
                            for (int pos = 1; pos <= upPresserFootWGauge; pos++)
                            {
                                if (standingThreads.StartNeedlePresserFootW <= 0 || standingThreads.StartNeedlePresserFootW >= numberOfNeedles - 1)
                                {
                                    break;
                                }
                                if (false /* other version: needleActionsFront[standingThreads.StartNeedlePresserFootW - 1] == NeedleActionId.Inactiv */)
                                {
                                    break;
                                }
                                standingThreads.StartNeedlePresserFootW--;
                            }
                            for (int pos = 1; pos <= downPresserFootEGauge; pos++)
                            {
                                if (standingThreads.EndNeedlePresserFootE <= 0 || standingThreads.EndNeedlePresserFootE >= numberOfNeedles - 1)
                                {
                                    break;
                                }
                                if (false /* other version: needleActionsFront[standingThreads.EndNeedlePresserFootE + 1] == NeedleActionId.Inactiv */)
                                {
                                    break;
                                }
                                standingThreads.EndNeedlePresserFootE++;
                            }
                            for (int pos = 1; pos <= upPresserFootEGauge; pos++)
                            {
                                if (standingThreads.StartNeedlePresserFootE <= 0 || standingThreads.StartNeedlePresserFootE >= numberOfNeedles - 1)
                                {
                                    break;
                                }
                                if (false /* other version: needleActionsFront[standingThreads.StartNeedlePresserFootE - 1] == NeedleActionId.Inactiv */)
                                {
                                    break;
                                }
                                standingThreads.StartNeedlePresserFootE--;
                            }
                        }
                    }
                    if (ycTable[yc.YcColorKey].YarnCarrierType == YcType.InlayThread)
                    {
                        standingThreads.HasInlayFunctionForYcTypeQ = true; // вставка тоже Q и для этих плиток надо учитывать зоны ножек.
                    }
                }
            }
            return standingThreads;
        }
        /// <summary>
        /// For every Yc in actYcPositions that is not part of this row, the stored position is
        /// converted to a needle with commercial rounding. If it lies strictly inside the W or E
        /// range of a presser foot in use, its track is compared with the inlay track span: above
        /// the span needs the front presser foot, below needs the rear, inside needs both. For
        /// example, with inlay tracks 3 to 5, track 7 sets front, track 1 sets rear and track 4
        /// sets both. Flags are only set, never cleared.
        /// </summary>
        internal static void DetermineOptimalPresserFootSystemSide(ref RowDataCache.StandingThreadsForPresserFootChoosing standingThreadsForPresserFootChoosing, Dictionary<Key16, int> actYcPositions, ITableRefYc ycTable, NeedlePositionConverter converterNeedlePos, IControlDataYcs controlDataYcs, bool presserFootTypeWUsed, bool presserFootTypeEUsed)
        {
            // The dictionary already holds this row's end positions, written by the constructor
            // before this call. This row's Ycs are skipped, so the examined Ycs sit at positions
            // left by earlier rows or by this row's border tracking.
            foreach (KeyValuePair<Key16, int> yc in actYcPositions)
            {
                if (controlDataYcs.FirstOrDefault(y => y.YcColorKey.Key == yc.Key.Key) == null) //bestimme alle festen Linien
                {
                    int untilNeedle = converterNeedlePos.Nic32PositionToNeedle(yc.Value, RoundingType.RoundCommercial);
                    if (presserFootTypeWUsed)
                    {
                        if (untilNeedle > standingThreadsForPresserFootChoosing.StartNeedlePresserFootW && untilNeedle < standingThreadsForPresserFootChoosing.EndNeedlePresserFootW)
                        {
                            byte track = ycTable[yc.Key].Track;
                            if (track > standingThreadsForPresserFootChoosing.LastTrackInlayYc)
                            {
                                standingThreadsForPresserFootChoosing.IsFrontPresserFootRequiredW = true;
                            }
                            else if (track < standingThreadsForPresserFootChoosing.FirstTrackInlayYc)
                            {
                                standingThreadsForPresserFootChoosing.IsRearPresserFootRequiredW = true;
                            }
                            else
                            {
                                standingThreadsForPresserFootChoosing.IsFrontPresserFootRequiredW = true;
                                standingThreadsForPresserFootChoosing.IsRearPresserFootRequiredW = true;
                            }
                        }
                    }
                    if (presserFootTypeEUsed)
                    {
                        if (untilNeedle > standingThreadsForPresserFootChoosing.StartNeedlePresserFootE && untilNeedle < standingThreadsForPresserFootChoosing.EndNeedlePresserFootE)
                        {
                            byte track = ycTable[yc.Key].Track;
                            if (track > standingThreadsForPresserFootChoosing.LastTrackInlayYc)
                            {
                                standingThreadsForPresserFootChoosing.IsFrontPresserFootRequiredE = true;
                            }
                            else if (track < standingThreadsForPresserFootChoosing.FirstTrackInlayYc)
                            {
                                standingThreadsForPresserFootChoosing.IsRearPresserFootRequiredE = true;
                            }
                            else
                            {
                                standingThreadsForPresserFootChoosing.IsFrontPresserFootRequiredE = true;
                                standingThreadsForPresserFootChoosing.IsRearPresserFootRequiredE = true;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Adds 0.95 away from zero and truncates toward zero, so a fractional part above 0.05
        /// rounds away from zero. For example, 16.5 gives 17 and −16.5 gives −17, while 16.04 gives
        /// 16 and whole numbers such as 22 or 0 stay unchanged.
        /// </summary>
        private static int CV_ToNextInteger(double wert)
        {
            const double rundungExtend = 0.95;
            int erg;
            if (wert > 0)
            {
                erg = (int)(wert + rundungExtend);
            }
            else
            {
                erg = (int)(wert - rundungExtend);
            }
            return erg;
        }
        #endregion

        #region private verification methodes of inlay positions
        /// <summary>
        /// Returns Ok when there are no modified inlay positions, or none for this Yci key.
        /// Otherwise it checks each Yc of the row that has an entry and keeps the most severe
        /// result by enum order, so results 1 and 3 from two Ycs give 3.
        /// </summary>
        private static InlayPositionCheckResult AnalyseYcInlayPositions(Key16 yciKey, IControlDataYcs controlDataYcs, Dictionary<Key16, Dictionary<Key16, short>> yciKeyWithModifiedInlayPositionsForAdf, double sysDistance, bool presserFootTypeWUsed)
        {
            InlayPositionCheckResult analyseResult = InlayPositionCheckResult.Ok;
            if (yciKeyWithModifiedInlayPositionsForAdf == null || !yciKeyWithModifiedInlayPositionsForAdf.Any())
            {
                return analyseResult;
            }
            if (!yciKeyWithModifiedInlayPositionsForAdf.ContainsKey(yciKey))
            {
                return analyseResult;
            }
            Dictionary<Key16, short> insertPositions = yciKeyWithModifiedInlayPositionsForAdf[yciKey];
            foreach (IControlDataYc yc in controlDataYcs)
            {
                if (insertPositions.ContainsKey(yc.YcColorKey))
                {
                    InlayPositionCheckResult currentAnalyseResult = Check_ValueOfInsertPosition(insertPositions[yc.YcColorKey],sysDistance, yc, presserFootTypeWUsed);
                    if (currentAnalyseResult > analyseResult)
                    {
                        analyseResult = currentAnalyseResult;
                    }
                }
            }
            return analyseResult;
        }

        /// <summary>
        /// Only weft Ycs are checked; other Ycs give Ok. The insert position becomes a shot length
        /// through value / 10 × 32 / 25.4, truncated toward zero. To that, 13 is added when the
        /// system distance lies strictly between 5.1 and 5.3, and 15 otherwise. Later bands
        /// overwrite earlier ones, so the W presser-foot collision band wins where bands overlap.
        /// </summary>
        private static InlayPositionCheckResult Check_ValueOfInsertPosition(short insertPositionValueCentiMm, double sysDistance, IControlDataYc currentYc, bool presserFootTypeWUsed)
        {
            InlayPositionCheckResult checkResult = InlayPositionCheckResult.Ok;
            if (currentYc.IsWeft)
            {
                // For example, 100 gives 12.6, truncated to 12. With the default 15 added the shot
                // length is 27, which falls only into the collision band and counts only when the
                // W presser foot is used.
                int shotLen = (int)((insertPositionValueCentiMm / 10d * 32) / 25.4);

                int umh;
                if (sysDistance > 5.1 && sysDistance < 5.3)
                {
                    umh = 13;
                }
                else
                {
                    umh = FDF_Q_SCHUSS_UMH_MIN;
                }
                shotLen += umh;
                // Examples with the default addition: −200 gives −25 + 15 = −10, below −8, so
                // AvoidUsageOfPreviousSystem. −50 gives −6 + 15 = 9, below 15 but not below −8, so
                // AvoidUsageOfPreviousSystemIfTransferOrSplit.
                if (shotLen < FDF_Q_SCHUSS_MIN && shotLen > FDF_Q_SCHUSS_NEXT_MIN)
                {
                    checkResult = InlayPositionCheckResult.AvoidUsageOfPreviousSystem;
                }
                else if (shotLen < FDF_Q_SCHUSS_UMH_MIN && shotLen > FDF_Q_SCHUSS_NEXT_MIN)
                {
                    checkResult = InlayPositionCheckResult.AvoidUsageOfPreviousSystemIfTransferOrSplit;
                }
                // For example, 400 gives 50 + 15 = 65, above 45 and below 110, so
                // NeedleSelectionOfCurrentSystemNotPossible.
                if (shotLen > FDF_Q_SCHUSS_MAX && shotLen < FDF_Q_SCHUSS_NEXT_MAX)
                {
                    checkResult = InlayPositionCheckResult.NeedleSelectionOfCurrentSystemNotPossible;
                }
                // Examples with the W presser foot: 300 gives 37 + 15 = 52, which stays
                // NeedleSelectionOfCurrentSystemNotPossible. 250 gives 31 + 15 = 46, which first
                // lands in the not-possible band and is then overwritten by
                // CollisionOfCorrectedInlayWithSinker.
                if (presserFootTypeWUsed && shotLen > FDF_Q_SCHUSS_ES_MIN && shotLen < FDF_Q_SCHUSS_ES_MAX)
                {
                    checkResult = InlayPositionCheckResult.CollisionOfCorrectedInlayWithSinker;
                }
            }
            return checkResult;
        }
        #endregion
    }
}
