/*
 * Computes yarn carrier positions and overrun offsets row by row. The geometry is delegated to a
 * native runtime that keeps its own per-carrier state, addressed by zero-based track and index on
 * track. Initialize resolves the shared services, resets the native runtime, sends the machine
 * configuration and per-carrier global data, and computes absolute start positions; Run calls it
 * on first use. Run then walks the rows, sends each row's shape borders and each carrier's move to
 * the native calculation, mirrors the results into ycStateDict and writes offsets and metadata
 * back into the rows. Save and restore calls keep three snapshots under one index: the managed
 * carrier dictionary, the native state and the collected row data. The collision, presser foot and
 * binding helpers index ycStateDict directly, so they need carriers that Run has already moved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic.Structures;
using Phx.Components.Technic;
using System.Runtime.InteropServices;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic
{
    public partial class ProcessUnitOverrunCalculator : ProcessUnitTechnicBase, IProcessUnitOverrunCalculator
    {
        #region Native method definitions
        /// <summary>
        /// Every native entry point uses the Cdecl convention and works on one shared native state,
        /// so the order of calls matters. Struct arguments passed by value are inputs only.
        /// CalculatePosition and CalculateAbsoluteStartPosition take a ref MovedYcType and
        /// GetYarnCarrierState takes an out one; these are the calls through which native results
        /// reach the managed side.
        /// </summary>
        [DllImport("Dalranix.Cps.Runtime.dll", EntryPoint = "SetMachineConfiguration", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetMachineConfiguration_Native(MachineConfigurationType machineConfiguration);

        /// <summary>
        /// Called from InitPatternGlobalData with the configured YDF as read, not the ydf field
        /// that is clamped to at least 1. It also receives the shape flag, the chosen start needle,
        /// the pattern width in needles and the needle bed width multiplied by 32.
        /// </summary>
        [DllImport("Dalranix.Cps.Runtime.dll", EntryPoint = "SetPatternGlobalData", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetPatternGlobalData_Native(int ydf, bool shape, int senStartNeedleIndex, int patternWidth, int needleBedWidthNic32);

        /// <summary>
        /// trackIndex is zero-based, which is why every caller passes Track - 1. ycIndex is the
        /// carrier's IndexOnTrack from basePosDict.
        /// </summary>
        [DllImport("Dalranix.Cps.Runtime.dll", EntryPoint = "SetPatternGlobalYcData", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetPatternGlobalYcData_Native(int trackIndex, int ycIndex, GlobalYcDataType globalYcData);

        /// <summary>
        /// Takes nine left and nine right edges indexed by fabric piece. Run sends the current
        /// row's edges before it calculates any carrier of that row, so CalculatePosition sees the
        /// borders of the row it works on.
        /// </summary>
        [DllImport("Dalranix.Cps.Runtime.dll", EntryPoint = "SetBorderInfo", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetBorderInfo_Native(BorderInfoType borderInfo);

        /// <summary>
        /// Reads the move described in movedYc and writes positions, overruns and flags back into
        /// the same struct. This is why Run and CalculateVirtualPosition pass ycData by ref and
        /// read its fields afterwards.
        /// </summary>
        [DllImport("Dalranix.Cps.Runtime.dll", EntryPoint = "CalculatePosition", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool CalculatePosition_Native(int trackIndex, int ycIndex, ref MovedYcType movedYc);

        /// <summary>
        /// Stores the native carrier state under an integer slot. The managed SaveState calls it
        /// right after copying ycStateDict, so both sides hold a snapshot under the same index.
        /// </summary>
        [DllImport("Dalranix.Cps.Runtime.dll", EntryPoint = "SaveState", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SaveState_Native(int index);
        
        /// <summary>
        /// Its result is combined with the row data restore in RestoreState. The managed dictionary
        /// has already been restored by the time it is called.
        /// </summary>
        [DllImport("Dalranix.Cps.Runtime.dll", EntryPoint = "RestoreState", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool RestoreState_Native(int index);

        /// <summary>
        /// Frees one native snapshot slot; ReleaseSavedState pairs it with the matching row data
        /// release.
        /// </summary>
        [DllImport("Dalranix.Cps.Runtime.dll", EntryPoint = "ReleaseSavedState", CallingConvention = CallingConvention.Cdecl)]
        private static extern void ReleaseSavedState_Native(int index);

        [DllImport("Dalranix.Cps.Runtime.dll", EntryPoint = "ReleaseAllSavedStates", CallingConvention = CallingConvention.Cdecl)]
        private static extern void ReleaseAllSavedStates_Native();

        /// <summary>
        /// Called first in Initialize, before any configuration or carrier data is sent.
        /// </summary>
        [DllImport("Dalranix.Cps.Runtime.dll", EntryPoint = "Reset", CallingConvention = CallingConvention.Cdecl)]
        private static extern void Reset_Native();

        [DllImport("Dalranix.Cps.Runtime.dll", EntryPoint = "SetYarnCarriersUnused", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetYarnCarriersUnused_Native();

        /// <summary>
        /// Overwrites the native record of one carrier. CalculateAbsoluteStartPositions uses it to
        /// seed the initial record. Run uses it to push a border-adjusted absolute position back,
        /// so the next native move starts from there.
        /// </summary>
        [DllImport("Dalranix.Cps.Runtime.dll", EntryPoint = "SetYarnCarrierState", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetYarnCarrierState_Native(int trackIndex, int ycIndex, MovedYcType movedYc);

        /// <summary>
        /// Returns the full native record of one carrier, so Run can change a single field and
        /// write the rest back unchanged.
        /// </summary>
        [DllImport("Dalranix.Cps.Runtime.dll", EntryPoint = "GetYarnCarrierState", CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetYarnCarrierState_Native(int trackIndex, int ycIndex, out MovedYcType movedYc);
        
        /// <summary>
        /// border is a needle index, 0 when the carrier starts in the clamp. homePos is HL for
        /// left-based carriers and HR otherwise. The computed start is read back from
        /// yc.AbsolutePosNic32.
        /// </summary>
        [DllImport("Dalranix.Cps.Runtime.dll", EntryPoint = "CalculateAbsoluteStartPosition", CallingConvention = CallingConvention.Cdecl)]
        private static extern void CalculateAbsoluteStartPosition_Native(int trackIndex, int ycIndex, int border, bool bLeft, ref MovedYcType yc);

        [DllImport("Dalranix.Cps.Runtime.dll", EntryPoint = "GetSlotPositionNic32", CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetSlotPositionNic32_Native(int trackIndex, int homePos, bool left);

        /// <summary>
        /// Exposed unchanged through the public GetMinimumBorderDistanceNic32.
        /// </summary>
        [DllImport("Dalranix.Cps.Runtime.dll", EntryPoint = "GetMinimumBorderDistanceNic32", CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetMinimumBorderDistanceNic32_Native(int trackIndex, int homePos, bool left);

        /// <summary>
        /// Takes the carrier type as an int; InitPatternGlobalData caches the result per carrier in
        /// needleCollisionRangesNic32.
        /// </summary>
        [DllImport("Dalranix.Cps.Runtime.dll", EntryPoint = "GetNeedleCollisionRangeNic32", CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetNeedleCollisionRangeNic32_Native(int ycType);

        /// <summary>
        /// Receives the clampsEnabled value that InitPatternGlobalData computes from the clamp
        /// settings.
        /// </summary>
        [DllImport("Dalranix.Cps.Runtime.dll", EntryPoint = "SetClampBedState", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetClampBedState_Native(bool clampsEnabled);

        [DllImport("Dalranix.Cps.Runtime.dll", EntryPoint = "SetClampConfiguration", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetClampConfiguration_native(Phx.Components.Technic.Classes.OvrClampConfiguration Configuration);

        /// <summary>
        /// Exposed unchanged through the public GetClampPosNIC32, with the same zero-based track
        /// convention.
        /// </summary>
        [DllImport("Dalranix.Cps.Runtime.dll", EntryPoint = "GetClampPosNIC32", CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetClampPosNIC32_Native(int trackIndex, int ycIndex);
        #endregion

        #region fields
        /// <summary>
        /// Number of carriers per track, from the machine attributes. It is also the stride of the
        /// flat carrier index (track - 1) * maxYcOnTrack + indexOnTrack that Run passes to
        /// collectedRowData.GetCurrentYC; with 8 per track, track 2 index 3 gives 11.
        /// </summary>
        private int maxYcOnTrack = 0;
        /// <summary>
        /// First needle of the pattern on the bed. InitPatternGlobalData chooses it from the comb
        /// usage and the start position setting, and the NeedlePositionConverter is built from it.
        /// </summary>
        private int senStartNeedle = 0;
        /// <summary>
        /// Number of used carriers that received a track slot. Run compares it with a row's moved
        /// plus not-moved carriers to decide whether the native state can be resumed or must be
        /// rebuilt from row 0.
        /// </summary>
        private int yarnCarrierCount = 0;
        /// <summary>
        /// Indexed by 1-based track, with slot 0 unused. Each entry holds how many used carriers
        /// sit on that track and is the base for the default left home count, count - indexOnTrack.
        /// </summary>
        private int[] ycOnTrack = null;
        /// <summary>
        /// [track, indexOnTrack] gives the carrier key. Indexes follow base position order from
        /// LLLL to RRRR, with unused positions skipped.
        /// </summary>
        private Key16[,] ycOrderOnTrack = null;
        private bool hasShape = false;
        /// <summary>
        /// Backs IsCompleteCalculation. When set, Run no longer stops at toRowIndex; it runs on
        /// toward the last row and tracks changed carriers in modifiedYc.
        /// </summary>
        private bool checkForCompletion = false;
        private bool initialized = false;
        /// <summary>
        /// When set, Run first runs the forced-to-end allocation over the requested range and then
        /// computes binding positions for every row it processes.
        /// </summary>
        private bool isCalculateBindings = false;
        /// <summary>
        /// True when the machine's system distance is above 8.0; InitPatternGlobalData uses it to
        /// choose staggering distances.
        /// </summary>
        private bool isCoarse = false;
        /// <summary>
        /// True only when clamping is configured and not disabled after knit-in; this value is sent
        /// to the native side as the clamp bed state.
        /// </summary>
        private bool clampsEnabled = false;
        /// <summary>
        /// True when the machine lists an Autarkic carrier type among its supported types.
        /// </summary>
        private bool isAdfMachine = false;
        private bool overlappingPresserFootRangesInRow = false;
        /// <summary>
        /// This field and the next three come from the machine's carrier type table in
        /// InitMachineConfiguration. Each is doubled when read and stays 0 when the matching
        /// carrier type is absent. GetMinimumYcDistance is their only reader.
        /// </summary>
        private int outwardSwivelDistanceNic32 = 0;
        private int reducedDistanceNic32 = 0;
        private int swiveledIN2DistanceNic32 = 0;
        private int boldDropWidthNic32 = 0;
        /// <summary>
        /// Machine-wide engaging width, taken from the UPlusMinus carrier type. While it stays 0,
        /// InitPatternGlobalData and ChangeYarnCarrierType send zero engaging widths for every
        /// carrier.
        /// </summary>
        private int defaultEngagingWidth10mm = 0;
        /// <summary>
        /// Configured YDF, stored as at least 1. Run converts it into the Nic32 step that border
        /// shifts are compared against.
        /// </summary>
        private int ydf = 0;
        /// <summary>
        /// 12 when the gauge has more than 8 needles per inch, 18 otherwise.
        /// CalculateStartOffsetPosDeziNic moves the kick position of autarkic and warp carriers by
        /// this amount when the move is not plating autarkic.
        /// </summary>
        private int adfSwivelOffsetNic32 = 0;
        private double sysDistance = 0.0;
        /// <summary>
        /// Needles per inch of the machine gauge. It selects adfSwivelOffsetNic32 and is handed to
        /// the NeedlePositionConverter.
        /// </summary>
        private double needlesPerInch = 0.0;
        private IProcessUnitSharedMethods shared;
        private IProcessUnitSharedData sharedData;
        private YarnCarrierMetaData ycMetaData;
        /// <summary>
        /// Collected per-row data service. Run updates it for each processed shape row before
        /// reading per-track and per-carrier values from it, and it takes part in every save,
        /// restore and release.
        /// </summary>
        private ICollectedRowData collectedRowData;
        /// <summary>
        /// Built in InitPatternGlobalData from the start needle and the gauge. Every needle and
        /// Nic32 conversion in this class goes through it, so it is null until that method runs.
        /// </summary>
        private NeedlePositionConverter converter;
        /// <summary>
        /// Border metadata attached to rows. A new instance is made only when the borders change,
        /// so consecutive rows with equal borders share one instance.
        /// </summary>
        private ShapeBorderMetaData shapeMetaData;
        private INeedleAllocationCalculator allocCalc;
        /// <summary>
        /// First row Run saw with a piece number above 1. For left-to-right carriers last moved
        /// before that row, border spending uses the rightmost existing right edge instead of the
        /// edge of their own piece.
        /// </summary>
        private IRowData firstRowWithMultiplePieces;

        /// <summary>
        /// The machine's presser foot type. Only TypeW and TypeWK make Run read the per-row W and E
        /// presser foot control data.
        /// </summary>
        private Phx.Components.Data.PatternData.Machine.PresserFootType presserFootType;

        /// <summary>
        /// When false, Run still drives the native calculation and updates the managed carrier
        /// state. It writes no offsets, control data or carrier metadata back into rows.
        /// </summary>
        private bool isUpdatePattern = true;
        /// <summary>
        /// Two track groups by nine fabric pieces, indexed [trackGroup, piece]. For each carrier,
        /// Run reads the moving ranges, writes the range validity flags and copies both groups into
        /// the carrier's state after its move.
        /// </summary>
        private CombinedPresserFootRanges[,] wPresserFootRanges = new CombinedPresserFootRanges[,]
        {
            {new CombinedPresserFootRanges(), new CombinedPresserFootRanges(), new CombinedPresserFootRanges(),
            new CombinedPresserFootRanges(), new CombinedPresserFootRanges(), new CombinedPresserFootRanges(),
            new CombinedPresserFootRanges(), new CombinedPresserFootRanges(), new CombinedPresserFootRanges()},
            {new CombinedPresserFootRanges(), new CombinedPresserFootRanges(), new CombinedPresserFootRanges(),
            new CombinedPresserFootRanges(), new CombinedPresserFootRanges(), new CombinedPresserFootRanges(),
            new CombinedPresserFootRanges(), new CombinedPresserFootRanges(), new CombinedPresserFootRanges()}
        };

        /// <summary>
        /// Same layout as wPresserFootRanges, for the other presser foot. When both feet are
        /// active, the smaller of the two left limits and the larger of the two right limits are
        /// used.
        /// </summary>
        private CombinedPresserFootRanges[,] ePresserFootRanges = new CombinedPresserFootRanges[,]
        {
            {new CombinedPresserFootRanges(), new CombinedPresserFootRanges(), new CombinedPresserFootRanges(),
            new CombinedPresserFootRanges(), new CombinedPresserFootRanges(), new CombinedPresserFootRanges(),
            new CombinedPresserFootRanges(), new CombinedPresserFootRanges(), new CombinedPresserFootRanges()},
            {new CombinedPresserFootRanges(), new CombinedPresserFootRanges(), new CombinedPresserFootRanges(),
            new CombinedPresserFootRanges(), new CombinedPresserFootRanges(), new CombinedPresserFootRanges(),
            new CombinedPresserFootRanges(), new CombinedPresserFootRanges(), new CombinedPresserFootRanges()}
        };

        /// <summary>
        /// Indexed by fabric piece. Run scans the move range for raised needles only when the entry
        /// for the carrier's piece differs from int.MinValue; the array starts filled with 0.
        /// </summary>
        private int[] firstRaisedNeedle = new int[9];
        private int[] lastRaisedNeedle = new int[9];
        /// <summary>
        /// Per-piece flags, copied into each carrier's state after its move in Run.
        /// </summary>
        private bool[] firstRaisedNeedleOnFrontBed = new bool[9];
        private bool[] lastRaisedNeedleOnFrontBed = new bool[9];

        /// <summary>
        /// int.MinValue means no row has been processed. Run reads it to decide whether it can
        /// continue after the last row or must start from row 0, and sets it after each row it
        /// finishes.
        /// </summary>
        private int lastProcessedRowIndex = int.MinValue;

        /// <summary>
        /// 256 entries indexed by the byte value of a NeedleActionId. Initialize fills it once from
        /// the shared service, so the per-needle scans in Run make no service calls.
        /// </summary>
        private bool[] isNeedleRaisingAction = null;
        /// <summary>
        /// Track, index on track and base position of every used carrier, rebuilt by
        /// InitPatternGlobalData. Most methods index it directly, so a key that is not in it throws
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<Key16, TrackAssignmentMetaData> basePosDict = new Dictionary<Key16, TrackAssignmentMetaData>();
        /// <summary>
        /// Straight and swiveled default overruns per carrier. Run adds the swiveled value,
        /// multiplied by 10, to nonzero swiveled corrections.
        /// </summary>
        private Dictionary<Key16, DefaultOverrunValues> defaultOverrunsDict = new Dictionary<Key16, DefaultOverrunValues>();
        /// <summary>
        /// Current and previous managed state of every carrier that has moved at least once. Run
        /// adds a carrier on its first move; snapshots copy this dictionary, and the collision and
        /// binding helpers read it.
        /// </summary>
        private Dictionary<Key16, YcStateContainer> ycStateDict = new Dictionary<Key16, YcStateContainer>();
        /// <summary>
        /// Absolute start position per carrier, computed natively at initialization. Run uses it as
        /// the previous position of a carrier on that carrier's first move.
        /// </summary>
        private Dictionary<Key16, double> startPositionsDict = new Dictionary<Key16, double>();
        /// <summary>
        /// Managed snapshots, keyed by the same index as the native and row data snapshots.
        /// </summary>
        private Dictionary<int, SavedState> storedStates = new Dictionary<int, SavedState>();
        private Dictionary<Key16, int> needleCollisionRangesNic32 = new Dictionary<Key16, int>();
        private Dictionary<Key16, int> staggeringDistancesNic32 = new Dictionary<Key16, int>();
        /// <summary>
        /// Keys of carriers whose offsets changed in the last row they moved in, kept only while
        /// checkForCompletion is set. Past toRowIndex, an empty set ends the processing of the
        /// current row's carriers.
        /// </summary>
        private HashSet<ushort> modifiedYc = new HashSet<ushort>();
        /// <summary>
        /// Presser foot attributes by type id, filled in InitMachineConfiguration;
        /// AdjustPresserFootRanges reads DeltaA and DeltaB from it.
        /// </summary>
        private Dictionary<PresserFootTypeId, IMcAttribPresserFootItem> availablePresserFootTypes = new Dictionary<PresserFootTypeId, IMcAttribPresserFootItem>();
        /// <summary>
        /// Maps a carrier key value to its track. Initialize fills keys 65 to 128, hence 129 slots,
        /// and Run reads tracks from here rather than from the carrier table.
        /// </summary>
        private int[] ColorIdToTrack = new int[129];

        /// <summary>
        /// Provides custom meta-data values.
        /// </summary>
        private string CustomMetaDataKind_ShapeBorderMetaData_String = null;
        /// <summary>
        /// These metadata keys are assigned in Initialize and stay null until then, so any method
        /// that reads row metadata through them needs Initialize to have run. A few calls use the
        /// same words as literal strings instead.
        /// </summary>
        private string CustomMetaDataKind_YcMetaDataDict_String = null;
        private string CustomMetaDataKind_BindingDict_String = null;
        private string CustomMetaDataKind_YcKickDataDict_String = null;
        private string CustomMetaDataKind_InversePlating_String = null;
        #endregion

        /// <summary>
        /// One snapshot: copies of every carrier's current and previous state, plus the row index
        /// reached when it was taken.
        /// </summary>
        private struct SavedState
        {
            public Dictionary<Key16, YcStateContainer> containerDict;
            public int lastProcessedRowIndex;
        }

        #region Properties
        public int DefaultEngagingWidth10mm
        {
            get { return defaultEngagingWidth10mm; }
        }
        #endregion
        /// <summary>
        /// Reads the table built in Initialize; before that the array is null and this call throws
        /// NullReferenceException.
        /// </summary>
        public bool IsNeedleRaisingAction(NeedleActionId na)
        {
            return isNeedleRaisingAction[(byte)na];
        }
        public int GetClampPosNIC32(int trackIndex, int ycIndex)
        {
            return GetClampPosNIC32_Native(trackIndex, ycIndex);
        }
        /// <summary>
        /// Order matters here. The services must exist before State is handed to them, and
        /// Reset_Native must come before any configuration. InitPatternGlobalData must precede
        /// CalculateAbsoluteStartPositions, because the latter reads basePosDict and ycOnTrack
        /// built by it.
        /// </summary>
        public void Initialize()
        {
            //internal services
            shared = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
            sharedData = DependencyInjectionFactory.GetInstance<IProcessUnitSharedData>();
            collectedRowData = DependencyInjectionFactory.GetInstance<ICollectedRowData>();
            shared.State = State; //dont move up the chain, as its not allowed to write state because its a readonly state

            // Dropping the managed carrier state here keeps it in step with the native reset
            // below; carriers reappear in ycStateDict only when Run moves them.
            this.ycStateDict.Clear();
            // The collected row data gets the state and pattern here, before Run updates it row by
            // row.
            collectedRowData.Initialize(State, this.SinglePattern);

            //Initialize native functions, set static architecture dependents variables
            Reset_Native();
            InitMachineConfiguration();
            InitPatternGlobalData();
            // Also fills startPositionsDict and seeds the native record of every used carrier.
            CalculateAbsoluteStartPositions();

            // Used only when isCalculateBindings is set, for the forced-to-end allocation at the
            // start of Run.
            allocCalc = DependencyInjectionFactory.GetInstance<INeedleAllocationCalculator>();
            // 256 slots cover every byte value, so casting any NeedleActionId to byte stays in
            // range.
            this.isNeedleRaisingAction = new bool[256];
            foreach (NeedleActionId na in Enum.GetValues(typeof(NeedleActionId)))
                this.isNeedleRaisingAction[(byte)na] = this.shared.IsNeedleRaisingAction(na);

            CustomMetaDataKind_ShapeBorderMetaData_String = "ShapeBorderMetaData";
            CustomMetaDataKind_YcMetaDataDict_String = "YcMetaDataDict";
            CustomMetaDataKind_BindingDict_String = "BindingDict";
            CustomMetaDataKind_YcKickDataDict_String = "YcKickDataDict";
            CustomMetaDataKind_InversePlating_String = "IsInversePlating";

            // Unfortunately, the shared YC table is not fully initialized before this point.
            var tableYc = Order.TableYc;
            // Keys 65 to 128 inclusive, 64 entries, are mapped from the yarn carrier table; all
            // other slots keep track 0.
            for (ushort colorId = 65; colorId <= 128; colorId++)
            {
                ColorIdToTrack[colorId] = tableYc[(Key16)colorId].Track;
            }

            // Run checks this flag and calls Initialize on first use.
            initialized = true;
        }

        /// <summary>
        /// Returns the stored instance for track group 0 or 1 and piece 0 to 8; other indexes throw
        /// IndexOutOfRangeException.
        /// </summary>
        public CombinedPresserFootRanges WPresserFootRanges(int trackGroup, int pieceIndex)
        {
            return wPresserFootRanges[trackGroup, pieceIndex];
        }

        public CombinedPresserFootRanges EPresserFootRanges(int trackGroup, int pieceIndex)
        {
            return ePresserFootRanges[trackGroup, pieceIndex];
        }

        public NeedlePositionConverter Converter
        {
            get { return converter; }
        }

        public ICollectedRowData CollectedRowData
        {
            get { return collectedRowData; }
        }

        /// <summary>
        /// After setting this property the unit is no longer able to stop after the last touched row index. It will continue to calculate until all yarn carriers reached their end positions.
        /// Warning: The effect of this property cannot be undone.
        /// </summary>
        public bool IsCompleteCalculation
        {
            get { return checkForCompletion; }
            set { checkForCompletion = value; }
        }

        /// <summary>
        /// Setting it changes where Run resumes: int.MinValue makes any later call with
        /// fromRowIndex above 0 start again from row 0.
        /// </summary>
        public int LastProcessedRowIndex
        {
            get { return lastProcessedRowIndex; }
            set { lastProcessedRowIndex = value; }
        }

        /// <summary>
        /// Returns the internal dictionary itself, so callers see, and can change, the values Run
        /// uses to seed each carrier's first move.
        /// </summary>
        public Dictionary<Key16, double> GetAbsoluteYcStartPositions()
        {
            return startPositionsDict;
        }

        public int AdfSwivelOffsetNic32
        {
            get { return adfSwivelOffsetNic32; }
        }

        public bool AreClampsEnabled
        {
            get { return clampsEnabled; }
        }

        public bool HasShape
        {
            get { return hasShape; }
        }

        public bool IsAdfMachine
        {
            get { return isAdfMachine; }
        }

        public bool OverlappingPresserFootRangesInRow
        {
            get { return overlappingPresserFootRangesInRow; }
        }

        /// <summary>
        /// Each carrier's current and previous state is copied through CopyTo into fresh objects,
        /// so later moves cannot change the snapshot. The native and row data snapshots are then
        /// taken under the same index. An existing snapshot at that index is replaced.
        /// </summary>
        public void SaveState(int index)
        {
            // A fresh dictionary for every snapshot, so snapshots at different indexes never share
            // containers.
            SavedState state = new SavedState();
            state.containerDict = new Dictionary<Key16, YcStateContainer>();
            foreach (var entry in ycStateDict)
            {
                YcStateContainer container = new YcStateContainer();
                container.current = new YarnCarrierState();
                container.prev = new YarnCarrierState();
                entry.Value.current.CopyTo(container.current);
                entry.Value.prev.CopyTo(container.prev);
                state.containerDict[entry.Key] = container;
            }
            // The row index is stored so that a restore also restores where Run continues.
            state.lastProcessedRowIndex = lastProcessedRowIndex;
            storedStates[index] = state;
            
            SaveState_Native(index);
            // The row data is snapshotted last, under the same index.
            collectedRowData.SaveState(index);
        }

        public bool RestoreState(int index)
        {
            SavedState savedState;
            // An unknown index returns false before any state is touched.
            if (storedStates.TryGetValue(index, out savedState) == false)
                return false;

            // Carriers in the snapshot are restored in place when they are present in ycStateDict,
            // and recreated with new state objects when they are absent.
            foreach (var entry in savedState.containerDict)
            {
                if (ycStateDict.ContainsKey(entry.Key))
                {
                    entry.Value.current.CopyTo(ycStateDict[entry.Key].current);
                    entry.Value.prev.CopyTo(ycStateDict[entry.Key].prev);
                }
                else
                {
                    YcStateContainer container = new YcStateContainer();
                    container.prev = new YarnCarrierState();
                    container.current = new YarnCarrierState();
                    entry.Value.current.CopyTo(container.current);
                    entry.Value.prev.CopyTo(container.prev);
                    ycStateDict[entry.Key] = container;
                }
            }

            // ToArray copies the keys first, so removing entries in the loop below does not modify
            // the dictionary being enumerated. Carriers that first moved after the snapshot are
            // removed this way.
            var entriesToRemove = ycStateDict.Keys.ToArray().Where(k => !savedState.containerDict.ContainsKey(k));
            foreach (var entryToRemove in entriesToRemove)
                ycStateDict.Remove(entryToRemove);

            lastProcessedRowIndex = savedState.lastProcessedRowIndex;

            // The native restore runs first, and && skips the row data restore when it returns
            // false. The managed state above has already been restored in either case.
            return RestoreState_Native(index) && collectedRowData.RestoreState(index);
        }

        /// <summary>
        /// Hands out the snapshot dictionary itself, not a copy; changing it changes what a later
        /// RestoreState applies.
        /// </summary>
        public bool GetSavedState(int index, out Dictionary<Key16, YcStateContainer> savedStateDict)
        {
            SavedState savedState;
            if (storedStates.TryGetValue(index, out savedState) == false)
            {
                savedStateDict = null;
                return false;
            }

            savedStateDict = savedState.containerDict;
            return true;
        }

        /// <summary>
        /// Releases the native and row data slots for this index.
        /// </summary>
        public void ReleaseSavedState(int index)
        {
            ReleaseSavedState_Native(index);
            collectedRowData.ReleaseSavedState(index);
        }

        public void ReleaseAllSavedStates()
        {
            ReleaseAllSavedStates_Native();
            collectedRowData.ReleaseAllSavedStates();
        }

        /// <summary>
        /// Resends the borders Run stored on a row to the native side. Rows that never got that
        /// metadata, such as rows without shape spans, make this throw.
        /// </summary>
        public void RestoreNativeShapeBordersFromMetaData(IRowData row)
        {
            CustomMetaDataItem meta = row.MetaData.GetCustomMetaData("ShapeBorderMetaData");
            if (meta != null)
            {
                // The stored arrays are passed to the native call as they are.
                ShapeBorderMetaData borders = (ShapeBorderMetaData)meta.Value;

                BorderInfoType borderInfo;
                borderInfo.ShapeEdgesLeft = borders.ShapeEdgesLeft;
                borderInfo.ShapeEdgesRight = borders.ShapeEdgesRight;
                SetBorderInfo_Native(borderInfo);
            }
            else
            {
                throw new Exception("Internal Error: No ShapeBorderMetaData found in Row " + row.RowNumber + "!");
            }
        }

        public bool IsUpdatePattern
        {
            get { return isUpdatePattern; }
            set { isUpdatePattern = value; }
        }

        public bool IsCalculateBindings
        {
            get { return isCalculateBindings; }
            set { isCalculateBindings = value; }
        }

        /// <summary>
        /// Returns the live dictionary that Run updates, not a copy.
        /// </summary>
        public Dictionary<Key16, YcStateContainer> GetCurrentYcState()
        {
            return ycStateDict;
        }

        public Dictionary<Key16, int> NeedleCollisionRangesNic32
        {
            get { return needleCollisionRangesNic32; }
        }

        public Dictionary<Key16, int> StaggeringDistancesNic32
        {
            get { return staggeringDistancesNic32; }
        }
        /// <summary>
        /// Overwrite the base class to ignore the scripting properties
        /// </summary>
        public override void Start()
        {
            // Processes every row of the pattern, 0 to NrOfRows - 1.
            this.Start(0, State.NrOfRows - 1);
        }
        /// <summary>
        /// Run may begin before or after fromRowIndex when the stored native state does not fit
        /// that row.
        /// </summary>
        public void Start(int fromRowIndex, int toRowIndex)
        {
            Run(fromRowIndex, toRowIndex);
        }

        public int GetMinimumBorderDistanceNic32(int trackIndex, int homePos, bool left)
        {
            return GetMinimumBorderDistanceNic32_Native(trackIndex, homePos, left);
        }

        #region Init functions
        /// <summary>
        /// Builds the native machine configuration from the machine attributes. It also caches what
        /// the rest of the class needs: presser foot types, gauge, coarse flag, ADF offset and the
        /// carrier distances used by GetMinimumYcDistance.
        /// </summary>
        public void InitMachineConfiguration()
        {
            var machineData = State.FindMachineData();
            var attrib = machineData.Attrib;

            // InitPatternGlobalData reads the same attributes again and sets maxYcOnTrack to the
            // same value.
            int trackCount = attrib.TrackYcConfig.TrackCount;
            maxYcOnTrack = attrib.TrackYcConfig.YcCountPerTrack;

            // IsCoarse is true when the system distance is above 8.0, so 9.0 gives true and 8.0
            // gives false. IsWarpSupported is true when any of the three autarkic warp types is
            // supported.
            var machineConfiguration = new MachineConfigurationType
            {
                TrackCount = trackCount,
                YcPerTrack = maxYcOnTrack,
                IsOKC = true,
                IsAfdf = attrib.SupportedYc.IsYcTypeAutarc,
                IsWarpSupported = attrib.SupportedYc.PossibleYcTypes.Any(supportedYc => supportedYc.YcType == YcType.AutarcWarp1Inch || supportedYc.YcType == YcType.AutarcWarp2Inch || supportedYc.YcType == YcType.AutarcWarpHole),
                NeedleCount = attrib.Gauges.NeedleCount,
                IsCoarse = attrib.System.SysDistance > 8.0,
                GaugeId = attrib.Gauges.GaugeId
            };

            presserFootType = attrib.System.PresserFootType;
            isCoarse = machineConfiguration.IsCoarse;
            sysDistance = attrib.System.SysDistance;

            // Every possible presser foot type id is stored with its info, so later lookups by id
            // fail only for types the machine does not list.
            foreach (PresserFootTypeId presserFootTypeID in attrib.PresserFoot.PossibleTypeIDs())
                availablePresserFootTypes[presserFootTypeID] = attrib.PresserFoot.GetPresserFootInfo(presserFootTypeID);

            var ge = GaugeDefinition.Find(attrib.Gauges.GaugeId);

            // An unknown gauge id stops initialization here, before anything is sent to the native
            // side.
            if (ge == null)
                throw new Exception("Invalid gauge id found!");

            // Gauge is set after the object initializer because it needs the gauge definition
            // found above.
            machineConfiguration.Gauge = ge.NeedlesPerInch;
            this.needlesPerInch = ge.NeedlesPerInch;

            // For example, a 12-needle gauge gives 12 and a 7-needle gauge gives 18.
            if (needlesPerInch > 8)
                adfSwivelOffsetNic32 = 12;
            else
                adfSwivelOffsetNic32 = 18;

            // Sent only after Gauge is filled, so the native side receives the complete
            // configuration.
            SetMachineConfiguration_Native(machineConfiguration);

            // Materialized once because it is searched several times below.
            var supportedYc = attrib.SupportedYc.PossibleYcTypes.ToList();

            // With WidthOffset 2.3 the swiveled distance is ceil(4.6) = 5, and with
            // WidthOffsetNegativ 1.7 the reduction is floor(3.4) = 3. A missing value counts as 0
            // and gives 0.
            var ycWithWidthOffset = supportedYc.FirstOrDefault(yc => yc.YcType == YcType.Normal2);
            if (ycWithWidthOffset != null)
            {
                swiveledIN2DistanceNic32 = (int)Math.Ceiling(ycWithWidthOffset.WidthOffset.GetValueOrDefault() * 2);
                reducedDistanceNic32 = (int)Math.Floor(ycWithWidthOffset.WidthOffsetNegativ.GetValueOrDefault() * 2);
            }

            // defaultEngagingWidth10mm stays 0 unless the UPlusMinus type has an engaging width.
            var ycWithEngagingWidth = supportedYc.FirstOrDefault(yc => yc.YcType == YcType.UPlusMinus);
            if (ycWithEngagingWidth != null)
            {
                if (ycWithEngagingWidth.EngagingWidth.HasValue)
                {
                    defaultEngagingWidth10mm = ycWithEngagingWidth.EngagingWidth.Value;
                }
            }

            // The first Intarsia1 or Intarsia2 entry supplies the outward swivel distance as
            // ceil(WidthOffsetLR * 2); for example, 1.2 gives 3.
            var ycWithWidthOffsetLR = supportedYc.FirstOrDefault(yc => yc.YcType == YcType.Intarsia2 || yc.YcType == YcType.Intarsia1);
            if (ycWithWidthOffsetLR != null)
            {
                if (ycWithWidthOffsetLR.WidthOffsetLR.HasValue)
                {
                    outwardSwivelDistanceNic32 = (int)Math.Ceiling(ycWithWidthOffsetLR.WidthOffsetLR.Value * 2);
                }
            }

            // The integer bolt drop width is doubled, so 3 gives 6; GetMinimumYcDistance adds it
            // whenever an inlay thread carrier is involved.
            var ycWithBoldDrop = supportedYc.FirstOrDefault(yc => yc.YcType == YcType.InlayThread);
            if (ycWithBoldDrop != null)
            {
                if (ycWithBoldDrop.BoltDropWidth.HasValue)
                {
                    boldDropWidthNic32 = ycWithBoldDrop.BoltDropWidth.Value * 2;
                }
            }
            // Only the presence of an Autarkic entry matters here.
            var ycAdf = supportedYc.FirstOrDefault(yc => yc.YcType == YcType.Autarkic);
            isAdfMachine = ycAdf != null;
        }

        /// <summary>
        /// Rebuilds every per-carrier track structure from scratch and resets lastProcessedRowIndex
        /// to int.MinValue, so Run can call it again when the native state must start over. It
        /// sends clamp data, pattern data and one global record per used carrier to the native
        /// side. It also publishes the track layout as state metadata for other components.
        /// </summary>
        public void InitPatternGlobalData()
        {
            var machineData = State.FindMachineData();
            var attrib = machineData.Attrib;
            var config = Configuration;

            int trackCount = attrib.TrackYcConfig.TrackCount;
            maxYcOnTrack = attrib.TrackYcConfig.YcCountPerTrack;
            // Eight slots, one per base position from LLLL at 0 to RRRR at 7, refilled for each
            // track.
            Key16[] tmpTrackYarnCarriers = new Key16[8];
            var possibleYcTypes = attrib.SupportedYc.PossibleYcTypes.ToList();

            // All three collections are cleared so that a repeated call rebuilds them without
            // leftovers.
            basePosDict.Clear();
            defaultOverrunsDict.Clear();
            modifiedYc.Clear();
            // Sized trackCount + 1 so that tracks can be indexed from 1.
            ycOnTrack = new int[trackCount + 1];
            // The second dimension is the machine's number of carriers per track.
            ycOrderOnTrack = new Key16[trackCount + 1, attrib.TrackYcConfig.YcCountPerTrack];
            // Marks the native state as fresh, so Run treats every row as not yet processed.
            lastProcessedRowIndex = int.MinValue;
            // A YDF of 0 or less is stored as 1; SetPatternGlobalData_Native below still receives
            // the raw value.
            ydf = config.YDF <= 0 ? 1 : config.YDF;
            var tableYc = Order.TableYc;

            this.clampsEnabled = Configuration.UseClamp && !Configuration.IsClampingDisableAfterKnitIn;
            // The clamp bed state is sent before the clamp configuration.
            SetClampBedState_Native(clampsEnabled);
            var clampConfig = this.MachineData.Attrib.Clamp.UsedConfig;

            // set clamp configuration
            Phx.Components.Technic.Classes.OvrClampConfiguration clampConfiguration = new Phx.Components.Technic.Classes.OvrClampConfiguration();
            // Values are copied unchanged; only the target names carry the Inch suffix.
            clampConfiguration.CollectionClamp = clampConfig.CollectionClamp;
            clampConfiguration.CountClampPosLeft = clampConfig.CountClampPosLeft;
            clampConfiguration.CountClampPosRight = clampConfig.CountClampPosRight;
            clampConfiguration.DistanceBetweenClampPosInch = clampConfig.DistanceBetweenClampPos;
            clampConfiguration.DistanceCatchhook1Clamp1Inch = clampConfig.DistanceCatchhook1Clamp1; 
            clampConfiguration.DistanceClampToOuterNeedleInch = clampConfig.DistanceClampToOuterNeedle; 
            clampConfiguration.IsMotorDrivenClamp = clampConfig.IsMotorDrivenClamp;
            clampConfiguration.MotorClampPosLeft = clampConfig.MotorClampPosLeft;
            clampConfiguration.MotorClampPosRight = clampConfig.MotorClampPosRight;
            clampConfiguration.PositionCatchhook2 = clampConfig.PositionCatchhook2;
            clampConfiguration.UseOnlyEverySecondClamp = clampConfig.UseOnlyEverySecondClamp;

            // hardcode this interface, because we dont have this parameter in the GUI
            // 1 == MotorDrivenClampTypeFrontBack
            clampConfiguration.MotorDrivenClampType = 1;

            SetClampConfiguration_native(clampConfiguration);

            hasShape = State.Rows.Any(row => row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).Occurrences.Any(tmpNa => false /* tmpNa == NeedleActionId.Raise: other version */));

            // Fill yarn carrier order on track and precalculate alignment data needed for native code
            for (int track = 1; track <= trackCount; track++)
            {
                // Each track starts with every slot at key 0, which marks a free slot, so carriers
                // of the previous track are not carried over.
                for (int i = 0; i < tmpTrackYarnCarriers.GetLength(0); i++)
                    tmpTrackYarnCarriers[i] = new Key16(0);

                // A later used carrier with the same base position on the same track overwrites
                // the earlier one in its slot.
                foreach (var itemYc in tableYc)
                {
                    if (State.UsedYarnCarriers.Contains(itemYc.Key) && itemYc.Track == track)
                    {
                        switch (itemYc.BasePosition)
                        {
                            case BasePosition.L: tmpTrackYarnCarriers[3] = itemYc.Key; break;
                            case BasePosition.LL: tmpTrackYarnCarriers[2] = itemYc.Key; break;
                            case BasePosition.LLL: tmpTrackYarnCarriers[1] = itemYc.Key; break;
                            case BasePosition.LLLL: tmpTrackYarnCarriers[0] = itemYc.Key; break;
                            case BasePosition.R: tmpTrackYarnCarriers[4] = itemYc.Key; break;
                            case BasePosition.RR: tmpTrackYarnCarriers[5] = itemYc.Key; break;
                            case BasePosition.RRR: tmpTrackYarnCarriers[6] = itemYc.Key; break;
                            case BasePosition.RRRR: tmpTrackYarnCarriers[7] = itemYc.Key; break;
                            // Used carriers with an undefined, plain Left or plain Right base
                            // position stop initialization, because they have no slot in the
                            // eight-slot layout.
                            case BasePosition.Undefined:
                            case BasePosition.Left:
                            case BasePosition.Right:
                                throw new Exception("Yarn carrier with unsupported base position found!");
                        }
                    }
                }

                // Compacts the occupied slots into consecutive indexes from the left. With LL, L
                // and R used on a track, LL gets 0, L gets 1, R gets 2, and ycOnTrack for that
                // track becomes 3.
                int indexOnTrack = 0;
                for (int i = 0; i <= tmpTrackYarnCarriers.GetUpperBound(0); i++)
                {
                    Key16 colorId = tmpTrackYarnCarriers[i];

                    if (colorId.Key > 0)
                    {
                        // Records the carrier's 1-based track and its compacted index.
                        TrackAssignmentMetaData ycData = new TrackAssignmentMetaData
                        {
                            Track = track,
                            IndexOnTrack = indexOnTrack,
                            BasePosition = tableYc[colorId].BasePosition
                        };
                        ycOrderOnTrack[track, indexOnTrack] = colorId;

                        if (++indexOnTrack > maxYcOnTrack)
                            throw new Exception("Internal error: Too many yarn carriers on track!");

                        // Add throws if the same key was already placed.
                        basePosDict.Add(colorId, ycData);

                        // Updated after each placement, so it ends as the number of carriers on
                        // the track.
                        ycOnTrack[track] = indexOnTrack;
                    }
                }
            }
            // Counts only carriers placed on tracks 1 to trackCount.
            yarnCarrierCount = basePosDict.Count;

            // Other components read these three structures by name from the state metadata.
            State.MetaData.SetCustomMetaData("YcPerTrack", new CustomMetaDataItem { Value = ycOnTrack });
            State.MetaData.SetCustomMetaData("YcTrackAssignment", new CustomMetaDataItem { Value = basePosDict });
            State.MetaData.SetCustomMetaData("YcOrderOnTrack", new CustomMetaDataItem { Value = ycOrderOnTrack });

            var sen1StartPosition = config.Sen1StartPosition;

            // Comb usage forces start needle 0. Otherwise, on a 200-needle bed with a 100-needle
            // pattern, AtLastNeedle gives 100 and AtNeedleBedCenter gives 50 by integer division.
            // AtFirstNeedle and unknown values leave the field as it was, 0 unless an earlier call
            // set it.
            if (config.CombUsage == CombUsage.Comb || config.CombUsage == CombUsage.KnittingPieceTransition)
            {
                senStartNeedle = 0;
            }
            else
            {
                switch (sen1StartPosition)
                {
                    case Sen1StartPosition.AtFirstNeedle:
                        break;
                    case Sen1StartPosition.AtLastNeedle:
                        senStartNeedle = attrib.Gauges.NeedleCount - State.NrOfNeedles;
                        break;
                    case Sen1StartPosition.AtNeedleBedCenter:
                        senStartNeedle = (attrib.Gauges.NeedleCount - State.NrOfNeedles) / 2;
                        break;
                    case Sen1StartPosition.AtNeedle:
                        senStartNeedle = (int)config.Sen1StartAtNeedleIndex;
                        break;
                    default:
                        break;
                }
            }

            // The needle bed width is multiplied by 32 and truncated, so 40.55 gives 1297.6 and
            // then 1297.
            SetPatternGlobalData_Native(config.YDF, hasShape, senStartNeedle, State.NrOfNeedles, (int)(attrib.NeedleBed.Width * 32));
            // Built only after the start needle is known, because every needle-to-Nic32 conversion
            // is offset by it.
            converter = new NeedlePositionConverter(senStartNeedle, needlesPerInch);

            // Only used carriers whose key is a yarn carrier color get a native global record, a
            // collision range and a staggering distance.
            tableYc.Where(yc => State.UsedYarnCarriers.Contains(yc.Key) && (yc.Key.GetTableColorType() == TableColorTypes.YarnCarrierColor)).ForEach(yc =>
            {
                GlobalYcDataType globalYcData = new GlobalYcDataType();
                globalYcData.CabinetWidthNic = 0;
                globalYcData.OverrunNotSwiveledNic = 0;
                globalYcData.OverrunYcSwiveledNic = 0;
                // Falls back to the Normal type, or to the first supported type when Normal is
                // absent; First throws if the machine lists no types.
                YcType defaultYcType = possibleYcTypes.FirstOrDefault(x => x.YcType == YcType.Normal)?.YcType ?? possibleYcTypes.First().YcType;

                if (true /* yc.YarnCarrierType != YcType.Unknown: other version */)
                    defaultYcType = yc.YarnCarrierType;

                // Missing overrun values are sent as int.MinValue. A carrier type the machine does
                // not list leaves both overruns and the width at 0.
                foreach (var tmpYcType in possibleYcTypes)
                {
                    if (tmpYcType.YcType == defaultYcType)
                    {
                        if (tmpYcType.OverRunPathStraight.HasValue)
                            globalYcData.OverrunNotSwiveledNic = tmpYcType.OverRunPathStraight.Value;
                        else
                            globalYcData.OverrunNotSwiveledNic = int.MinValue;
                        if (tmpYcType.OverRunPathSwivel.HasValue)
                            globalYcData.OverrunYcSwiveledNic = tmpYcType.OverRunPathSwivel.Value;
                        else
                            globalYcData.OverrunYcSwiveledNic = int.MinValue;
                        // The width is rounded up, so 7.2 becomes 8 and 7.0 stays 7.
                        globalYcData.CabinetWidthNic = (int)Math.Ceiling(tmpYcType.Width);
                        break;
                    }
                }

                globalYcData.Type = (int)yc.YarnCarrierType;

                /*
                * This data should only be provided if engaging width is set machine-wise. Additionally the values may not be zero for every yarn carrier. 
                * This could cause some issues.
                */
                if (defaultEngagingWidth10mm > 0 && yc.EngagingWidthLeft > 0 && yc.EngagingWidthRight > 0)
                {
                    // Reached only when the machine default and both of the carrier's widths are
                    // positive; otherwise all three values are sent as 0.
                    globalYcData.Ua10mm = yc.EngagingWidthLeft;
                    globalYcData.Ub10mm = yc.EngagingWidthRight;
                    globalYcData.DefaultEngagingWidth10mm = defaultEngagingWidth10mm;
                }
                else
                {
                    globalYcData.Ua10mm = 0;
                    globalYcData.Ub10mm = 0;
                    globalYcData.DefaultEngagingWidth10mm = 0;
                }

                Key16 colorId = yc.Key;
                // basePosDict has just been built, so every used carrier placed on a track has its
                // index here.
                int indexOnTrack = basePosDict[colorId].IndexOnTrack;
                DefaultOverrunValues defaultOverruns;
                defaultOverruns.NotSwiveledNic = globalYcData.OverrunNotSwiveledNic;
                defaultOverruns.SwiveledNic = globalYcData.OverrunYcSwiveledNic;
                // The dictionary is cleared at the start of this method, so Add throws only for a
                // carrier processed twice in one call.
                defaultOverrunsDict.Add(colorId, defaultOverruns);

                // The left side is decided by the upper bound LLLL alone. The inner carrier is the
                // one nearest the center: L on the left, R on the right.
                globalYcData.BasePosLeft = tableYc[colorId].BasePosition <= BasePosition.LLLL;

                if (globalYcData.BasePosLeft)
                {
                    globalYcData.IsInnerYc = tableYc[colorId].BasePosition == BasePosition.L;
                }
                else
                {
                    globalYcData.IsInnerYc = tableYc[colorId].BasePosition == BasePosition.R;
                }

                // Zero-based track index, as all native calls expect.
                SetPatternGlobalYcData_Native(yc.Track - 1, indexOnTrack, globalYcData);

                // The native collision range depends only on the carrier type.
                needleCollisionRangesNic32[colorId] = GetNeedleCollisionRangeNic32_Native((int)yc.YarnCarrierType);

                // Plating double carriers get 24; other carriers get 18 on coarse machines and 12
                // otherwise.
                if (yc.YarnCarrierType == YcType.PlatingDoubleArms || yc.YarnCarrierType == YcType.PlatingDoubleEylet)
                    staggeringDistancesNic32[colorId] = 24;
                else if (isCoarse)
                    staggeringDistancesNic32[colorId] = 18;
                else
                    staggeringDistancesNic32[colorId] = 12;
            });

            // Published so that other components can read the same default overruns.
            this.State.MetaData.SetCustomMetaData("DefaultOverrunValues", new CustomMetaDataItem { Value = this.defaultOverrunsDict });
        }

        /// <summary>
        /// Works in two passes. The first pass finds, for each carrier, the shape edge of the first
        /// row with shape spans in which the carrier appears, either in the carrier control data
        /// or, on a warp rotation row, in the warp key buffer. The second pass seeds a native
        /// record for every used carrier and asks the native side for its absolute start position.
        /// </summary>
        public void CalculateAbsoluteStartPositions()
        {
            var tableYc = Order.TableYc;
            var tableYdi = PatternProject.TableYdi;
            // Edge needle per carrier key, found in the first pass.
            Dictionary<Key16, int> firstYcKickPosDict = new Dictionary<Key16, int>();

            for (int i = 0; i < State.NrOfRows; i++)
            {
                // Rows are visited in order, so the first row in which a carrier appears decides
                // its edge.
                IRowData row = State.GetRowByIndex(i);
                IControlDataYcs controlData = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);
                var insideShapeSpans = row.GetInsideShapeSpans().ToArray();

                // Rows without shape spans contribute nothing.
                if (insideShapeSpans.Length != 0)
                {
                    // The left edge is the start of the first span and the right edge is the last
                    // needle of the last span. Spans starting at 10 with count 50 and at 100 with
                    // count 20 give 10 and 119.
                    int insideShapeLeft = insideShapeSpans[0].Start;
                    int insideShapeRight = insideShapeSpans.Last().Start + insideShapeSpans.Last().Count - 1;

                    foreach (IControlDataYc tmpControlData in controlData)
                    {
                        Key16 colorId = tmpControlData.YcColorKey;

                        if (firstYcKickPosDict.ContainsKey(colorId) == false)
                        {
                            var tmpYc = tableYc[colorId];

                            // Carriers based at L to LLLL take the left edge; all others take the
                            // right edge.
                            if (tmpYc.BasePosition >= BasePosition.L && tmpYc.BasePosition <= BasePosition.LLLL)
                            {
                                firstYcKickPosDict.Add(colorId, insideShapeLeft);
                            }
                            else
                            {
                                firstYcKickPosDict.Add(colorId, insideShapeRight);
                            }
                        }
                    }
                    // On warp rotation rows, carriers named only in the warp key buffer also get
                    // edges.
                    if (row.IsWarpRotationRow())
                    {
                        var warpArray = row.GetOrDefault<INeedleDataWarpYcColorKey>(NeedleDataKind.WarpYcColorKey);
                        warpArray.TryGetInternalBuffer(out var warpKeys);

                        // Key 0 entries are dropped and repeated keys collapsed before the edge
                        // lookup.
                        var warpKeyHashSet = warpKeys.Where(a => a.Key != 0).ToHashSet();

                        foreach (var warpKey in warpKeyHashSet)
                        {
                            if (firstYcKickPosDict.ContainsKey(warpKey) == false)
                            {
                                var tmpYc = tableYc[warpKey];

                                if (tmpYc.BasePosition >= BasePosition.L && tmpYc.BasePosition <= BasePosition.LLLL)
                                {
                                    firstYcKickPosDict.Add(warpKey, insideShapeLeft);
                                }
                                else
                                {
                                    firstYcKickPosDict.Add(warpKey, insideShapeRight);
                                }
                            }
                        }
                    }
                }

            }

            // @HACK: Current patterns have every track on the same Ydx table element and it is setup to be fixed, so that we only need to check the
            //        first element in the table. This table cannot be adjusted in any of our components except for the projectsettings component,
            //        which should not be used in production mode.
            //        However this design leads to really bad performing selectors if they need to call GetPositionLeft() or GetPositionRight(),
            //        so this needs to be redesigned at some point.
            var ydi = tableYdi.FirstOrDefault(x => x.IsDirectValue);

            // Requires a direct-value Ydi entry, because ydi is dereferenced below for every used
            // carrier.
            foreach (var yc in tableYc.Where(itm => State.UsedYarnCarriers.Contains(itm.Key)))
            {
                MovedYcType ycData;

                Key16 colorId = yc.Key;
                // The basePosDict lookup throws for a used carrier that was not placed on a track.
                int indexOnTrack = basePosDict[colorId].IndexOnTrack;

                // The default left home count is the number of carriers on the track minus the
                // index: with 3 carriers, index 0 gets 3 and index 2 gets 1. A nonzero pattern
                // value is capped by that number.
                if (yc.GetLeftHomePosition(this.SinglePattern) == 0) {
                    /*
                     * @HACK: This leads to an unexpected behaviour, if the yarn carrier is allocated from right to left, because
                     *        it is homed to the left needle side as far as the Cps.Vision.Runtime goes. I have corrected that
                     *        behavior with native code, so it does not have to be corrected here.
                     */
                    ycData.HL = ycOnTrack[yc.Track] - indexOnTrack;
                }
                else {
                    ycData.HL = Math.Min(yc.GetLeftHomePosition(this.SinglePattern), ycOnTrack[yc.Track] - indexOnTrack);
                }

                // The default right home count is index + 1: index 0 gets 1 and index 2 gets 3. A
                // nonzero pattern value is capped the same way.
                if (yc.GetRightHomePosition(this.SinglePattern) == 0) {
                    ycData.HR = indexOnTrack + 1;
                }
                else {
                    ycData.HR = Math.Min(yc.GetRightHomePosition(this.SinglePattern), indexOnTrack + 1);
                }

                // The same left test as the edge lookup above: L to LLLL inclusive.
                bool basePosLeft = yc.BasePosition >= BasePosition.L && yc.BasePosition <= BasePosition.LLLL;

                // clc_OVR_StartPositionClamp
                ycData.InClamp = Configuration.UseClamp;

                // Every field is assigned because ycData is a local struct that must be definitely
                // assigned before it is passed by value; positions start at 0 or int.MinValue.
                ycData.MoveFrom = 0;
                ycData.MoveTo = 0;
                ycData.MaxOverrunDeziNic = 0;
                ycData.OverrunDeziNic = 0;
                // A left-based carrier starts with LeftToRight false and a right-based one with
                // true.
                ycData.LeftToRight = !basePosLeft;
                ycData.SEN_Flag = false;
                ycData.WaitPos = false;
                ycData.WaitPosOffset = 0;
                ycData.Swiveled = false;
                ycData.IsPlatingAutarkic = false;
                ycData.EngagingWidthLeft = 0;
                ycData.EngagingWidthRight = 0;
                // A null Ydi position for the track is sent as 0.
                ycData.YDLeftDeziNic = ydi.GetPositionLeft(SinglePattern, yc.Track).GetValueOrDefault();
                ycData.YDRightDeziNic = ydi.GetPositionRight(SinglePattern, yc.Track).GetValueOrDefault();
                ycData.CorrectionValueLeftDeziNic = 0;
                ycData.CorrectionValueRightDeziNic = 0;
                ycData.AbsolutePosNic32 = 0;
                ycData.MaxAbsolutePosNic32 = 0;
                ycData.System = 0;
                ycData.NeedleCollisionRangeBegin = int.MinValue;
                ycData.NeedleCollisionRangeEnd = int.MinValue;
                // Carriers start outside the knit border.
                ycData.OutsideKnitBorder = true;
                ycData.IsInlayThread = false;	// Is calculated in NEON
                ycData.IsWeavePresserFootActive = false;
                ycData.IsKnitInPresserFootActive = false;
                ycData.LeftPresserFootPosNic32 = int.MinValue;
                ycData.RightPresserFootPosNic32 = int.MinValue;
                ycData.LeftPresserFootRefPosNic32 = int.MinValue;
                ycData.RightPresserFootRefPosNic32 = int.MinValue;
                ycData.FirstRaisedNeedle = int.MinValue;
                ycData.LastRaisedNeedle = int.MinValue;
                ycData.LeftPresserFootRangeValid = false;
                ycData.RightPresserFootRangeValid = false;
                ycData.IsOverCollectionClampBed = false;
                ycData.FabricPieceNumber = 0;

                // The baseline record is written first so that the start position call below works
                // from it.
                SetYarnCarrierState_Native(yc.Track - 1, indexOnTrack, ycData);

                // Only carriers found in a shape row, or starting in the clamp, get an entry in
                // startPositionsDict.
                if (firstYcKickPosDict.ContainsKey(colorId) || ycData.InClamp)
                {
                    // In the clamp the border passed is 0; otherwise it is the edge found above.
                    // The home count passed is HL for left-based carriers and HR for the others.
                    CalculateAbsoluteStartPosition_Native(yc.Track - 1, basePosLeft ? ycData.HL : ycData.HR, ycData.InClamp ? 0 : firstYcKickPosDict[colorId], basePosLeft, ref ycData);
                    // The native result becomes the carrier's start position.
                    startPositionsDict[colorId] = ycData.AbsolutePosNic32;
                }
            }
        }

        /// <summary>
        /// Recomputes one carrier's native global record for another type. Overruns and cabinet
        /// width come from newYcType, while Type keeps the pattern's carrier type. Missing overrun
        /// values stay 0 here instead of int.MinValue, and the default overrun entry is replaced.
        /// </summary>
        public void ChangeYarnCarrierType(Key16 colorId, YcType newYcType)
        {
            var tableYc = Order.TableYc;
            var machineData = State.FindMachineData();
            var possibleYcTypes = machineData.Attrib.SupportedYc.PossibleYcTypes;
            var yarnCarrierProperties = tableYc[colorId];

            // Set global yarn carrier data for the attached yarn carrier type
            GlobalYcDataType globalYcData = new GlobalYcDataType();

            globalYcData.CabinetWidthNic = 0;
            globalYcData.OverrunNotSwiveledNic = 0;
            globalYcData.OverrunYcSwiveledNic = 0;
            YcType defaultYcType = possibleYcTypes.FirstOrDefault(x => x.YcType == YcType.Normal)?.YcType ?? possibleYcTypes.First().YcType;

            if (true /* newYcType != YcType.Unknown: other version */)
                defaultYcType = newYcType;

            foreach (var tmpYcType in possibleYcTypes)
            {
                if (tmpYcType.YcType == defaultYcType)
                {
                    if (tmpYcType.OverRunPathStraight.HasValue)
                        globalYcData.OverrunNotSwiveledNic = tmpYcType.OverRunPathStraight.Value;
                    if (tmpYcType.OverRunPathSwivel.HasValue)
                        globalYcData.OverrunYcSwiveledNic = tmpYcType.OverRunPathSwivel.Value;
                    globalYcData.CabinetWidthNic = (int)Math.Ceiling(tmpYcType.Width);
                    break;
                }
            }

            // Type is the pattern's carrier type, not newYcType.
            globalYcData.Type = (int)yarnCarrierProperties.YarnCarrierType;	// In the moment we still use the yarn carrier type from the pattern.

            /*
             * This data should only be provided if engaging width is set machine-wise. Additionally the values may not be zero for every yarn carrier.
             * This could cause some issues.
             */
            if (defaultEngagingWidth10mm > 0 && yarnCarrierProperties.EngagingWidthLeft > 0 && yarnCarrierProperties.EngagingWidthRight > 0)
            {
                globalYcData.Ua10mm = yarnCarrierProperties.EngagingWidthLeft;
                globalYcData.Ub10mm = yarnCarrierProperties.EngagingWidthRight;
                globalYcData.DefaultEngagingWidth10mm = defaultEngagingWidth10mm;
            }
            else
            {
                globalYcData.Ua10mm = 0;
                globalYcData.Ub10mm = 0;
                globalYcData.DefaultEngagingWidth10mm = 0;
            }

            int indexOnTrack = basePosDict[colorId].IndexOnTrack;
            DefaultOverrunValues defaultOverruns;
            defaultOverruns.NotSwiveledNic = globalYcData.OverrunNotSwiveledNic;
            defaultOverruns.SwiveledNic = globalYcData.OverrunYcSwiveledNic;

            // Remove followed by Add replaces the entry, and also works when the key was absent.
            defaultOverrunsDict.Remove(colorId);
            defaultOverrunsDict.Add(colorId, defaultOverruns);

            globalYcData.BasePosLeft = tableYc[colorId].BasePosition <= BasePosition.LLLL;

            if (globalYcData.BasePosLeft)
            {
                globalYcData.IsInnerYc = tableYc[colorId].BasePosition == BasePosition.L;
            }
            else
            {
                globalYcData.IsInnerYc = tableYc[colorId].BasePosition == BasePosition.R;
            }

            // Replaces the native record for this carrier; needleCollisionRangesNic32 and
            // staggeringDistancesNic32 keep their values.
            SetPatternGlobalYcData_Native(yarnCarrierProperties.Track - 1, indexOnTrack, globalYcData);
        }
        #endregion

        #region traverse
        /// <summary>
        /// Processes rows from fromRowIndex to toRowIndex, or further with checkForCompletion. It
        /// keeps the managed carrier state, the native state and each row's control data and
        /// metadata in step. Rows must be processed in order, because each native move starts from
        /// the carrier positions left by the rows before it.
        /// </summary>
        private void Run(int fromRowIndex, int toRowIndex)
        {
            if (!initialized)
                Initialize();

            // One struct is reused for every carrier of every row. Fields not reassigned per
            // carrier, such as System and the presser foot flags, keep the values set during the
            // row setup.
            MovedYcType ycData = new MovedYcType();
            // In auto direction mode the first row alternates away from this value, so it runs
            // RightToLeft.
            CarriageDirection carriageDirection = CarriageDirection.LeftToRight;

            // Machine attributes supply the needle bed count for the allocation call and the track
            // count for track groups.
            var machineData = State.FindMachineData();
            var attrib = machineData.Attrib;

            // Skip all rows until we are at the valid state to process row-id = fromRowIndex
            if (fromRowIndex > 0 && lastProcessedRowIndex != fromRowIndex - 1 && lastProcessedRowIndex != fromRowIndex)
            {
                // This block runs when the native state does not end right before fromRowIndex or
                // at it; at fromRowIndex itself, that row is processed again. With
                // lastProcessedRowIndex 40 and fromRowIndex 50, processing restarts at 41 when row
                // 50 accounts for every carrier.
                var controlData = State.GetRowByIndex(fromRowIndex).GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);

                // A state past the requested row cannot be rewound here.
                if (lastProcessedRowIndex > fromRowIndex)
                    throw new Exception("Internal error: OverrunCalculator is in a state ABOVE the requested row!");

                // Completion tracking starts empty whenever the start row is adjusted.
                modifiedYc.Clear();

                // Check if each yarn carrier has been processed yet
                if (controlData.Count + controlData.NotMovedYCs.Count() != yarnCarrierCount)
                {
                    // If not, we need to initialize the native side with the row
                    InitPatternGlobalData();
                    fromRowIndex = 0;
                }
                else if (lastProcessedRowIndex != int.MinValue)
                {
                    // If got a valid native state, we can continue on the next row after the last processed row
                    fromRowIndex = lastProcessedRowIndex + 1;
                }
                else
                {
                    fromRowIndex = 0;
                }
            }

            // The forced-to-end allocation runs once over the whole range, before any row; a
            // needle bed count above 2 is passed as the flag for additional beds.
            if (isCalculateBindings)
            {
                allocCalc.CalculateForcedToEndRow(State, attrib.NeedleBed.Count > 2, attrib.NeedleBed.IsAdditionalBedDivisible, false, (ushort)fromRowIndex, (ushort)toRowIndex, false);
            }

            // Construct base case border state
            BorderInfoType borderInfo;
            // Nine slots per side, as in every border array here. This copy holds the borders last
            // sent after a change, and bordersChanged compares against it.
            borderInfo.ShapeEdgesLeft = new int[9];
            borderInfo.ShapeEdgesRight = new int[9];

            // When resuming mid-pattern, the previous row's stored borders seed the comparison, so
            // an unchanged row is recognized as unchanged.
            if (fromRowIndex > 0)
            {
                var mtd = State.GetRowByIndex(fromRowIndex - 1).MetaData.GetCustomMetaData(CustomMetaDataKind_ShapeBorderMetaData_String);
                if (mtd != null && mtd.Value != null)
                {
                    shapeMetaData = (ShapeBorderMetaData)mtd.Value;

                    for (int i = 0; i < shapeMetaData.ShapeEdgesLeft.Length; i++)
                    {
                        borderInfo.ShapeEdgesLeft[i] = shapeMetaData.ShapeEdgesLeft[i];
                        borderInfo.ShapeEdgesRight[i] = shapeMetaData.ShapeEdgesRight[i];
                    }
                }
            }

            // With checkForCompletion set, the toRowIndex bound no longer applies, and the
            // NrOfRows check below is what ends the loop.
            for (int rowIndex = fromRowIndex; checkForCompletion || rowIndex <= toRowIndex; rowIndex++)
            {
                if (rowIndex >= State.NrOfRows)
                    break;

                IRowData row = State.GetRowByIndex(rowIndex);
                // GetWriteable gives the control data that receives this row's offsets; row.Set
                // stores it back when isUpdatePattern is set.
                IControlDataYcsRw controlData = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                IControlDataCarriageDirection controlDataCarriageDirection = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
                IControlDataKnittingSystem controlDataKnittingSystem = row.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem);
                // Rear racking value, 0 when unset; in the raised needle scan, front needle i
                // meets rear needle i - endFromRack.
                var endFromRack = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value.GetValueOrDefault();
                // Per-row carrier metadata, stored on the row when isUpdatePattern is set.
                Dictionary<Key16, YarnCarrierMetaData> yarnCarrierMetaDataDict = new Dictionary<Key16, YarnCarrierMetaData>();
                // Spans come with their piece numbers, in row order.
                var insideShapeSpans = row.GetInsideShapeSpansWithPieceNumbers().ToArray();

                // Border calculation was skipped because IsDummyRow indicates that there are no literals in that row (performance optimization)
                if (insideShapeSpans.Length == 0)
                {
                    // Calculate YPxt offsets for current row
                    if (isCalculateBindings)
                        CalculateBindingPosition(rowIndex);

                    // The row counts as processed, but the native side and the carrier states are
                    // not touched. No border metadata is stored, and the auto direction does not
                    // alternate.
                    lastProcessedRowIndex = rowIndex;
                }
                else
                {
                    BorderInfoType tmpBorderInfo;
                    // -1 marks a piece with no span in this row.
                    tmpBorderInfo.ShapeEdgesLeft = new int[9];
                    tmpBorderInfo.ShapeEdgesRight = new int[9];

                    for (int i = 0; i < tmpBorderInfo.ShapeEdgesLeft.Length; i++)
                    {
                        tmpBorderInfo.ShapeEdgesLeft[i] = tmpBorderInfo.ShapeEdgesRight[i] = -1;
                    }

                    // Fill native border info object
                    int lastPiece = -1;
                    // Consecutive spans of one piece merge: the first sets the left edge and each
                    // span moves the right edge. Spans at 10 with count 50 and at 70 with count
                    // 30, both in piece 1, give edges 10 and 99. A piece number of 0 or less
                    // counts as piece 1.
                    bool handledLastPiece = false;
                    foreach (var tuple in insideShapeSpans)
                    {
                        var span = tuple.Item1;
                        int piece = tuple.Item2 > 0 ? tuple.Item2 : 1;

                        // Recorded once; later rows do not replace it.
                        if (piece > 1 && firstRowWithMultiplePieces == null)
                            firstRowWithMultiplePieces = row;

                        if (piece != lastPiece)
                            handledLastPiece = false;

                        if (handledLastPiece == false)
                        {
                            tmpBorderInfo.ShapeEdgesLeft[piece] = span.Start;
                            handledLastPiece = true;
                            lastPiece = piece;
                        }

                        tmpBorderInfo.ShapeEdgesRight[piece] = span.Start + span.Count - 1;
                    }

                    // Compares against the last borders sent after a change. Slot 0 is -1 here but
                    // starts at 0 in borderInfo, so the first row of a run from row 0 counts as
                    // changed.
                    bool bordersChanged = false;

                    for (int i = 0; i < tmpBorderInfo.ShapeEdgesLeft.Length; i++)
                    {
                        // Stops at the first differing slot.
                        if (tmpBorderInfo.ShapeEdgesLeft[i] != borderInfo.ShapeEdgesLeft[i] || tmpBorderInfo.ShapeEdgesRight[i] != borderInfo.ShapeEdgesRight[i])
                        {
                            bordersChanged = true;
                            break;
                        }
                    }

                    //Performance Optimization: Only update the shape borders when they change
                    if (bordersChanged)
                    {
                        // A new metadata object is created only on change; rows with equal borders
                        // keep referencing the previous one.
                        shapeMetaData = new ShapeBorderMetaData { ShapeEdgesLeft = new int[9], ShapeEdgesRight = new int[9] };

                        for (int i = 0; i < tmpBorderInfo.ShapeEdgesLeft.Length; i++)
                        {
                            shapeMetaData.ShapeEdgesLeft[i] = tmpBorderInfo.ShapeEdgesLeft[i];
                            shapeMetaData.ShapeEdgesRight[i] = tmpBorderInfo.ShapeEdgesRight[i];

                            borderInfo.ShapeEdgesLeft[i] = tmpBorderInfo.ShapeEdgesLeft[i];
                            borderInfo.ShapeEdgesRight[i] = tmpBorderInfo.ShapeEdgesRight[i];
                        }
                    }

                    // The metadata and the native borders are set for every shape row, whether its
                    // borders changed or not.
                    row.MetaData.SetCustomMetaData(CustomMetaDataKind_ShapeBorderMetaData_String, new CustomMetaDataItem { Value = shapeMetaData });
                    SetBorderInfo_Native(tmpBorderInfo);
                    // Must run before the collected YD and YC values are read for this row's
                    // carriers.
                    collectedRowData.Update(row);

                    IEnumerable<IControlDataYcRw> orderedControlData;

                    // The direction alternates from the one kept from the last horizontal row. Run
                    // starts with LeftToRight, so a run whose first horizontal row is auto treats
                    // that row as RightToLeft with the control data order unchanged.
                    if (controlDataCarriageDirection.IsAuto)
                    {
                        switch (carriageDirection)
                        {
                            case CarriageDirection.RightToLeft:
                                carriageDirection = CarriageDirection.LeftToRight;
                                // The enum names are read inverted throughout this method. The
                                // order follows the new direction, as in the explicit branches
                                // below: RightToLeft keeps the control data order and LeftToRight
                                // reverses it.
                                orderedControlData = controlData.Reverse();
                                break;
                            case CarriageDirection.LeftToRight:
                                // RightToLeft keeps the control data order, as in the explicit
                                // branch.
                                carriageDirection = CarriageDirection.RightToLeft;
                                orderedControlData = controlData;
                                break;

                            default:
                                throw new Exception("Invalid carriage direction found!");
                        }
                    }
                    else
                    {
                        // An explicit instruction sets the direction that later auto rows
                        // alternate from.
                        switch (controlDataCarriageDirection.CarriageDirectionInstruction)
                        {
                            case CarriageDirection.RightToLeft:
                            // case CarriageDirection.RightToLeft_2: (other version)
                                carriageDirection = CarriageDirection.RightToLeft;
                                orderedControlData = controlData;
                                break;
                            case CarriageDirection.LeftToRight:
                            // case CarriageDirection.LeftToRight_2: (other version)
                                carriageDirection = CarriageDirection.LeftToRight;
                                orderedControlData = controlData.Reverse();
                                break;
                            case CarriageDirection.VerticalLowerPosYCA:
                            case CarriageDirection.VerticalUpperPosYCA:
                            case CarriageDirection.VerticalKnittingPosYCA:
                                // Rows without a horizontal carriage move don't move any yarn
                                // carrier. Only the metadata of carriers that have moved before is
                                // carried forward, with the raised flag taken from the upper position.
                                // That lets later rows still find fabric piece and border
                                // distances.
                                if (isUpdatePattern)
                                {
                                    // Update automatically calculated positions for all YCs which are not active in this row
                                    foreach (IControlDataYcRw yc in controlData)
                                    {
                                        // Here the control data lists the row's carriers, and none
                                        // of them moves.
                                        Key16 colorId = yc.YcColorKey;
                                        YcStateContainer tmpYarnCarrierState;

                                        // Carriers that have never moved have no state and no
                                        // earlier metadata, so nothing is carried forward for
                                        // them.
                                        if (ycStateDict.TryGetValue(colorId, out tmpYarnCarrierState))
                                        {
                                            YarnCarrierState yarnCarrierState = tmpYarnCarrierState.current;

                                            // Only VerticalUpperPosYCA marks the carrier raised.
                                            // The raised flag later makes the presser foot check
                                            // skip the carrier and excludes it from binding
                                            // updates for not-moved carriers.
                                            yarnCarrierState.Raised = controlDataCarriageDirection.CarriageDirectionInstruction == CarriageDirection.VerticalUpperPosYCA;

                                            // The metadata comes from the row where the carrier
                                            // last moved, which holds it only if isUpdatePattern
                                            // was set when that row was processed.
                                            var yarnCarrierMetaDataDictY = (Dictionary<Key16, YarnCarrierMetaData>)ycStateDict[colorId].current.RowMoved.MetaData.GetCustomMetaData(CustomMetaDataKind_YcMetaDataDict_String).Value;
                                            ycMetaData = new YarnCarrierMetaData();
                                            ycMetaData.fabricPieceNumber = yarnCarrierMetaDataDictY[colorId].fabricPieceNumber;
                                            ycMetaData.distanceToLeftFabricBorderNic32 = yarnCarrierMetaDataDictY[colorId].distanceToLeftFabricBorderNic32;
                                            ycMetaData.distanceToRightFabricBorderNic32 = yarnCarrierMetaDataDictY[colorId].distanceToRightFabricBorderNic32;
                                            ycMetaData.currentDirection = controlDataCarriageDirection.CarriageDirectionInstruction.Value;
                                            
                                            // The direction recorded is the vertical instruction
                                            // value.
                                            yarnCarrierMetaDataDict.Add(colorId, ycMetaData);
                                        }
                                    }

                                    // With isUpdatePattern off, a vertical row does not advance
                                    // lastProcessedRowIndex.
                                    lastProcessedRowIndex = rowIndex;

                                    // Replaces any earlier carrier metadata of this row.
                                    row.MetaData.SetCustomMetaData(CustomMetaDataKind_YcMetaDataDict_String, new CustomMetaDataItem { Value = yarnCarrierMetaDataDict });
                                }

                                if (isCalculateBindings)
                                {
                                    // Binding positions are still computed for vertical rows;
                                    // CalculateBindingPosition then only carries the previous
                                    // row's bindings forward.
                                    CalculateBindingPosition(rowIndex, borderInfo);
                                }

                                // Nothing to do at this point, so just skip this row
                                continue;

                            // Any other direction value stops the run.
                            default:
                                throw new Exception("Invalid carriage direction found!");
                        }
                    }

                    // rowDirection starts as the row direction; a carrier with IsReverseRun flips
                    // it below.
                    CarriageDirection rowDirection = carriageDirection;

                    switch (controlDataKnittingSystem.KnittingSystemInstruction)
                    {
                        case IControlDataEnums.KnittingSystem.None:
                            ycData.System = 0;
                            break;
                        // case IControlDataEnums.KnittingSystem.None2: ycData.System = 0; break; (other version)
                        // case IControlDataEnums.KnittingSystem.FlatResetting: ycData.System = 1; break; (other version)
                        // case IControlDataEnums.KnittingSystem.FlatAccelerated: ycData.System = 2; break; (other version)
                        // case IControlDataEnums.KnittingSystem.PlatingAccelerated: ycData.System = 3; break; (other version)
                        // case IControlDataEnums.KnittingSystem.FlatKnit: ycData.System = 4; break; (other version)
                        // case IControlDataEnums.KnittingSystem.PlatingKnit: ycData.System = 5; break; (other version)
                        // case IControlDataEnums.KnittingSystem.PlatingRest: ycData.System = 6; break; (other version)
                        // The System values are fixed codes agreed with the native runtime,
                        // including the negative ones. The switch must not be reordered into
                        // ordinal values.
                        // case IControlDataEnums.KnittingSystem.PlatingResetting: ycData.System = -1; break; (other version)
                        // case IControlDataEnums.KnittingSystem.BottomLevel: ycData.System = -2; break; (other version)
                        default:
                            ycData.System = 0;
                            break;
                    }

                    // On TypeW and TypeWK machines a foot counts as active when its row setting is
                    // not auto.
                    switch (this.presserFootType)
                    {
                        case Phx.Components.Data.PatternData.Machine.PresserFootType.TypeW:
                        case Phx.Components.Data.PatternData.Machine.PresserFootType.TypeWK:
                            var ctrlPfW = row.GetOrDefault<IControlDataPresserFootW>(ControlDataKind.PresserFootW);
                            ycData.IsWeavePresserFootActive = !ctrlPfW.IsAuto;

                            var ctrlPfE = row.GetOrDefault<IControlDataPresserFootE>(ControlDataKind.PresserFootE);
                            ycData.IsKnitInPresserFootActive = !ctrlPfE.IsAuto;
                            break;
                        default:
                            ycData.IsWeavePresserFootActive = false;
                            ycData.IsKnitInPresserFootActive = false;
                            break;
                    }

                    // Check if the presser foot needs to be raised for this row according to the insideShapeSpans.
                    bool hasPresserFootPlate = false;
                    // All nine piece slots are checked, including ones marked -1.
                    // GetPresserFootRanges decides for each whether a plate exists. One piece with
                    // a plate is enough to keep both presser foot flags.
                    // GetPresserFootRanges is declared nowhere and no code shows how a piece's
                    // presser foot ranges are computed, so no plate is found and both presser foot
                    // flags are cleared below:
                    // for (int shapeIdx = 0; shapeIdx < borderInfo.ShapeEdgesLeft.Length; shapeIdx++)
                    // {
                    //     hasPresserFootPlate
                    //         |= GetPresserFootRanges(row, borderInfo.ShapeEdgesLeft[shapeIdx], borderInfo.ShapeEdgesRight[shapeIdx], shapeIdx, ycData.IsWeavePresserFootActive, ycData.IsKnitInPresserFootActive);
                    // }

                    if (!hasPresserFootPlate)
                    {
                        ycData.IsWeavePresserFootActive = false;
                        ycData.IsKnitInPresserFootActive = false;
                    }

                    // Check if one yarn carrier has to spent the border due to borders changing from one row to the next.
                    if (isUpdatePattern)
                    {
                        // Filled only with carriers whose last move ended outside the knit border
                        // at a recorded border position. Carriers that are clamped, waiting, at
                        // SEN, over the collection clamp bed or excluded from border tracking are
                        // left out.
                        Key16[] ycsToSpendBorder = new Key16[ycStateDict.Count];
                        int ycsToSpendBorderCount = 0;

                        // Clearing first leaves only this row's border adjustments in the control
                        // data.
                        controlData.ClearYcBorderTrackingPositions();

                        // Every carrier with state is examined, including carriers that are not in
                        // this row.
                        foreach (var ycState in ycStateDict)
                        {
                            int tmpTrack = ColorIdToTrack[(int)ycState.Key.Key];
                            int indexOnTrack = basePosDict[ycState.Key].IndexOnTrack;
                            // collectedRowData addresses carriers by the flat index (track - 1) *
                            // maxYcOnTrack + indexOnTrack.
                            CollectedYC cycoll = collectedRowData.GetCurrentYC((tmpTrack - 1) * maxYcOnTrack + indexOnTrack);
                            // The tracking flag is refreshed from the current row for every
                            // carrier with state, not only for the candidates.
                            ycState.Value.current.BorderTrackingDisabled = cycoll.BorderTrackingDisabled;

                            // A BorderPosNic32 of -1 means the carrier's last move recorded no
                            // open border.
                            if (!cycoll.BorderTrackingDisabled
                                && ycState.Value.current.OutsideKnitBorder
                                && !ycState.Value.current.InClamp
                                && !ycState.Value.current.IsOverCollectionClampBed
                                && !ycState.Value.current.WaitPos
                                && !ycState.Value.current.SEN_Flag
                                && ycState.Value.current.BorderPosNic32 != -1)
                            {
                                ycsToSpendBorder[ycsToSpendBorderCount++] = ycState.Key;
                            }
                        }

                        /*
                        * VisionMandate 1211 / CPSVision #32258
                        * This border setup only work, if the yarn carrier did an automatic move to a border. The border is set to the value the yarn
                        * carrier is currently at position. So I have to check what border the yarn carrier was automatically moved to. And if there
                        * is a new one in the shape I will move the yarn carrier to the new border. The move can only happen if the border or range
                        * have been changed to a wider range (from single or multi piece to multi piece is also wider).
                        * So the last shape border was 1-800 (needles) and this shape border is 2-900 we want to change the border positions of yarn
                        * carrier that was last auto-spent on needle 800 and where the border position hasnt been manually changed to needle 900.
                        */
                        bool isRightMovingDirection = rowDirection == CarriageDirection.RightToLeft;
                        // One YDF needle range in Nic32. A shift of at least one step moves the
                        // carrier by the full shift. With a step of 32 and a border moving from
                        // 3200 to 3280, needlesMoved is 2.5, the position grows by 80 and the
                        // border becomes 3280; a shift of 20 changes nothing.
                        int incrementPerYarnCarrier = converter.NeedleRangeToNic32(ydf, RoundingType.RoundCommercial);

                        // Only the first ycsToSpendBorderCount slots are filled.
                        for (int i = 0; i < ycsToSpendBorderCount; i++)
                        {
                            Key16 colorId = ycsToSpendBorder[i];

                            YarnCarrierMetaData tmpYarnCarrierMetaDataDict;
                            // A carrier is skipped when the row it last moved in holds no metadata
                            // entry for it.
                            if (((Dictionary<Key16, YarnCarrierMetaData>)ycStateDict[colorId].current.RowMoved.MetaData.GetCustomMetaData(CustomMetaDataKind_YcMetaDataDict_String).Value).TryGetValue(colorId, out tmpYarnCarrierMetaDataDict))
                            {
                                YarnCarrierState ycState = ycStateDict[colorId].current;

                                int newShapeBorder;
                                double needlesMoved;
                                bool adjustedBorder = false;
                                // A carrier that last moved left to right follows the right edge
                                // of its piece; any other carrier follows the left edge. A piece
                                // without an edge in this row is skipped.
                                if (ycState.LeftToRight)
                                {
                                    if (borderInfo.ShapeEdgesRight[tmpYarnCarrierMetaDataDict.fabricPieceNumber] == -1)
                                        continue;

                                    newShapeBorder = converter.NeedlePositionToNic32(borderInfo.ShapeEdgesRight[tmpYarnCarrierMetaDataDict.fabricPieceNumber], RoundingType.RoundCommercial);

                                    // Left-to-right carriers last moved before the first
                                    // multi-piece row take the rightmost existing right edge,
                                    // scanning from slot 8 down.
                                    if (firstRowWithMultiplePieces != null && ycStateDict[colorId].current.RowMoved.RowIndex < firstRowWithMultiplePieces.RowIndex)
                                    {
                                        for (int shapeIdx = borderInfo.ShapeEdgesRight.Length - 1; shapeIdx >= 0; shapeIdx--)
                                        {
                                            if (borderInfo.ShapeEdgesRight[shapeIdx] != -1)
                                            {
                                                newShapeBorder = converter.NeedlePositionToNic32(borderInfo.ShapeEdgesRight[shapeIdx], RoundingType.RoundCommercial);
                                                break;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    if (borderInfo.ShapeEdgesLeft[tmpYarnCarrierMetaDataDict.fabricPieceNumber] == -1)
                                        continue;

                                    newShapeBorder = converter.NeedlePositionToNic32(borderInfo.ShapeEdgesLeft[tmpYarnCarrierMetaDataDict.fabricPieceNumber], RoundingType.RoundCommercial);
                                }

                                // isRightMovingDirection is true for RightToLeft because of the
                                // inverted naming. Only widening is followed: a border moves
                                // outward in the direction of travel and is never pulled back.
                                if (isRightMovingDirection)
                                {
                                    if (newShapeBorder > ycState.BorderPosNic32)
                                    {
                                        needlesMoved = (newShapeBorder - ycState.BorderPosNic32) / (double)incrementPerYarnCarrier;
                                        if (needlesMoved >= 1.0)
                                        {
                                            ycState.AbsolutePosNic32 += incrementPerYarnCarrier * needlesMoved;
                                            ycState.BorderPosNic32 = newShapeBorder;
                                            adjustedBorder = true;
                                        }
                                    }
                                }
                                else
                                {
                                    if (newShapeBorder < ycState.BorderPosNic32)
                                    {
                                        needlesMoved = (ycState.BorderPosNic32 - newShapeBorder) / (double)incrementPerYarnCarrier;
                                        if (needlesMoved >= 1.0)
                                        {
                                            ycState.AbsolutePosNic32 -= (incrementPerYarnCarrier * needlesMoved);
                                            ycState.BorderPosNic32 = newShapeBorder;
                                            adjustedBorder = true;
                                        }
                                    }
                                }

                                // Only adjusted carriers are written to the control data and the
                                // native state.
                                if (adjustedBorder)
                                {
                                    // The control data receives the position rounded half up by
                                    // adding 0.5 and truncating, so 3280.5 becomes 3281.
                                    int tmpTrack = ColorIdToTrack[(int)colorId.Key];
                                    int indexOnTrack = basePosDict[colorId].IndexOnTrack;

                                    // We have to adjust the absolute position of the yarn carrier, because we need that information for the next move
                                    // and the move will get its information from our pinned native memory and not from the c# code.

                                    controlData.SetYcBorderTrackingPosition(colorId, (int)(ycState.AbsolutePosNic32 + 0.5));

                                    MovedYcType tmpMovedYc;
                                    // The full native record is read, only the absolute position
                                    // is changed and the record is written back, so every other
                                    // native field keeps its value and the next native move starts
                                    // from the new position.
                                    GetYarnCarrierState_Native(tmpTrack - 1, indexOnTrack, out tmpMovedYc);
                                    tmpMovedYc.AbsolutePosNic32 = ycState.AbsolutePosNic32;
                                    SetYarnCarrierState_Native(tmpTrack - 1, indexOnTrack, tmpMovedYc);
                                }
                            }
                        }
                    }
                    
                    // orderedControlData holds the row's carriers in the order chosen by the
                    // direction above.
                    foreach (IControlDataYcRw controlDataYc in orderedControlData)
                    {
                        Key16 colorId = controlDataYc.YcColorKey;
                        int tmpTrack = ColorIdToTrack[(int)colorId.Key];	// Fast access for dic

                        YcStateContainer storedStateContainer;
                        // True when the carrier moved in an earlier row or earlier in this row; it
                        // decides how the carrier's state is stored after the native call.
                        bool hasYcBeenMoved = ycStateDict.TryGetValue(colorId, out storedStateContainer);

                        // A carrier missing from basePosDict is not marked as used in the carrier
                        // table.
                        if (!basePosDict.ContainsKey(colorId))
                            throw new Exception("Yarn carrier with Key " + colorId.Key + " is used in pattern but it is not marked as used in the yc table!");

                        // Zero-based index of the carrier among the used carriers of its track.
                        int indexOnTrack = basePosDict[colorId].IndexOnTrack;

                        // A new metadata object per carrier, since each one is stored in the row's
                        // dictionary.
                        ycMetaData = new YarnCarrierMetaData();

                        // Set movedYcData for current row config
                        CollectedYD cydcoll = collectedRowData.GetCurrentYD(tmpTrack);
                        // Collected values for the carrier's track and for the carrier itself.
                        CollectedYC cycoll = collectedRowData.GetCurrentYC((tmpTrack - 1) * maxYcOnTrack + indexOnTrack);

                        // Nonzero home counts in the control data win; otherwise the defaults from
                        // CalculateAbsoluteStartPositions apply, without the cap.
                        ycData.HL = ((controlDataYc.HomePosLeft.HasValue && controlDataYc.HomePosLeft.Value != 0) ? controlDataYc.HomePosLeft.Value : (ycOnTrack[tmpTrack] - indexOnTrack));
                        ycData.HR = ((controlDataYc.HomePosRight.HasValue && controlDataYc.HomePosRight.Value != 0) ? controlDataYc.HomePosRight.Value : (indexOnTrack + 1));

                        // Both needle positions equal to ushort.MaxValue mean the carrier has no
                        // needle range in this row; it is treated as clamped and marked outside.
                        if (false /* controlDataYc.Clamp == ClampInstruction.MovedToInClampingPosition || controlDataYc.Clamp == ClampInstruction.CrossedIn: other version */ || (controlDataYc.ColorPosLeftNeedle == ushort.MaxValue && controlDataYc.ColorPosRightNeedle == ushort.MaxValue))
                        {
                            ycData.InClamp = true;
                            controlDataYc.IsOutside = true;
                        }
                        else
                        {
                            ycData.InClamp = false;
                        }

                        // The flip changes rowDirection itself, which the following carriers of
                        // this row then start from.
                        if (controlDataYc.IsReverseRun)
                        {
                            switch (rowDirection)
                            {
                                case CarriageDirection.RightToLeft:
                                    rowDirection = CarriageDirection.LeftToRight;
                                    break;
                                case CarriageDirection.LeftToRight:
                                    rowDirection = CarriageDirection.RightToLeft;
                                    break;
                            }
                        }

                        // Recorded after any reverse-run flip.
                        ycMetaData.currentDirection = rowDirection;

                        // Under the inverted naming, RightToLeft moves from the left needle to the
                        // right one and sets LeftToRight. Left 20 and right 80 give MoveFrom 20
                        // and MoveTo 80; the other direction gives MoveFrom 80 and MoveTo 20.
                        if (rowDirection == CarriageDirection.RightToLeft)
                        {
                            ycData.MoveFrom = controlDataYc.ColorPosLeftNeedle;
                            ycData.MoveTo = controlDataYc.ColorPosRightNeedle;
                            ycData.LeftToRight = true;
                        }
                        else
                        {
                            ycData.MoveFrom = controlDataYc.ColorPosRightNeedle;
                            ycData.MoveTo = controlDataYc.ColorPosLeftNeedle;
                            ycData.LeftToRight = false;
                        }

                        int fabricPieceNumber = -1;
                        // A carrier without needles keeps its last piece, or piece 1 on its first
                        // move. Otherwise the first piece whose edges enclose both needles wins:
                        // edges 10 and 99 enclose a move between 20 and 80. No match, or piece 0,
                        // becomes piece 1.
                        if (controlDataYc.ColorPosLeftNeedle == ushort.MaxValue && controlDataYc.ColorPosRightNeedle == ushort.MaxValue)
                        {
                            fabricPieceNumber = hasYcBeenMoved ? storedStateContainer.current.FabricPieceNumber : 1;
                        }
                        else
                        {
                            //Search for fabric piece. YC has to be entirely inside the fabric piece.
                            for (int i = 0; i < borderInfo.ShapeEdgesLeft.Length; i++)
                            {
                                if (borderInfo.ShapeEdgesLeft[i] <= controlDataYc.ColorPosLeftNeedle && borderInfo.ShapeEdgesRight[i] >= controlDataYc.ColorPosRightNeedle)
                                {
                                    fabricPieceNumber = i;
                                    break;
                                }
                            }
                        }
                        // Piece numbers at or below 0 do not get past this point, so piece indexes
                        // from here on are 1 to 8.
                        if (fabricPieceNumber <= 0)
                            fabricPieceNumber = 1;

                        ycMetaData.fabricPieceNumber = fabricPieceNumber;

                        // Each border mode sets all four flags, so nothing leaks from the previous
                        // carrier in the reused struct; SenPos also marks the carrier outside.
                        switch (controlDataYc.BorderPos)
                        {
                            case IControlDataEnums.YCBorderPos.SenPos:
                                ycData.SEN_Flag = true;
                                ycData.WaitPos = false;
                                ycData.WaitPosOffset = 0;
                                ycData.IsOverCollectionClampBed = false;
                                controlDataYc.IsOutside = true;
                                break;
                            case IControlDataEnums.YCBorderPos.Undefined:
                                ycData.SEN_Flag = false;
                                ycData.WaitPos = false;
                                ycData.WaitPosOffset = 0;
                                ycData.IsOverCollectionClampBed = false;
                                break;
                            // WPos passes the needle offset from the control data as the waiting
                            // offset.
                            case IControlDataEnums.YCBorderPos.WPos:
                                ycData.SEN_Flag = false;
                                ycData.WaitPos = true;
                                ycData.WaitPosOffset = controlDataYc.BorderPosOffsetNeedle;
                                ycData.IsOverCollectionClampBed = false;
                                break;
                            // ClampPos marks the carrier as over the collection clamp bed.
                            case IControlDataEnums.YCBorderPos.ClampPos:
                                ycData.SEN_Flag = false;
                                ycData.WaitPos = false;
                                ycData.WaitPosOffset = 0;
                                ycData.IsOverCollectionClampBed = true;
                                break;
                            // Any other border mode stops the run.
                            default:
                                throw new Exception("Invalid border position found!");
                        }

                        // The swivel and plating flags come straight from the control data.
                        ycData.Swiveled = controlDataYc.IsSwing;
                        ycData.IsPlatingAutarkic = controlDataYc.IsPlatingAutarc;

                        // in moving range base position property is not determined correctly if the row state is left unknown 

                        ycData.IsInlayThread = IsInlayThread(row, controlDataYc.UsedYcPlatingColorKey, colorId, ycData.LeftToRight, cycoll, out bool isQsInlayThread, out int engagingWidthLeft, out int engagingWidthRight);
                        // The engaging widths are IsInlayThread's out values and stay 0 unless it
                        // loaded them from a Ypi entry.
                        ycData.EngagingWidthLeft = engagingWidthLeft;
                        ycData.EngagingWidthRight = engagingWidthRight;
                        // Reset for each carrier because ycData is reused.
                        ycData.FirstRaisedNeedle = int.MinValue;
                        ycData.LastRaisedNeedle = int.MinValue;

                        // Scans the move range from its low end for the first needle raised on
                        // either bed, then from its high end for the last one. The rear bed is
                        // read at i - endFromRack, and the front needle number i is stored in both
                        // cases. With racking 2, needle 30 is checked on the front at 30 and on
                        // the rear at 28.
                        if (firstRaisedNeedle[fabricPieceNumber] != int.MinValue)
                        {
                            row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out var needleActionFront);
                            row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out var needleActionRear);
                            // first and last are the low and high ends of the move, whatever its
                            // direction.
                            var first = ycData.MoveFrom <= ycData.MoveTo ? ycData.MoveFrom : ycData.MoveTo;
                            var last = ycData.MoveFrom <= ycData.MoveTo ? ycData.MoveTo : ycData.MoveFrom;
                            for (var i = first; i <= last; i++)
                            {
                                // Needles outside 0 to NrOfNeedles - 1 are skipped on each bed.
                                if (i >= 0 && i < this.State.NrOfNeedles && this.IsNeedleRaisingAction(needleActionFront[i]))
                                {
                                    ycData.FirstRaisedNeedle = i;
                                    break;
                                }
                                var idx = i - endFromRack;
                                if (idx >= 0 && idx < this.State.NrOfNeedles && this.IsNeedleRaisingAction(needleActionRear[idx]))
                                {
                                    ycData.FirstRaisedNeedle = i;
                                    break;
                                }
                            }
                            // The last raised needle is searched only when a first one exists, so
                            // either both are set or both stay int.MinValue.
                            if (ycData.FirstRaisedNeedle != int.MinValue)
                            {
                                for (var i = last; i >= first; i--)
                                {
                                    if (i >= 0 && i < this.State.NrOfNeedles && this.IsNeedleRaisingAction(needleActionFront[i]))
                                    {
                                        ycData.LastRaisedNeedle = i;
                                        break;
                                    }
                                    var idx = i - endFromRack;
                                    if (idx >= 0 && idx < this.State.NrOfNeedles && this.IsNeedleRaisingAction(needleActionRear[idx]))
                                    {
                                        ycData.LastRaisedNeedle = i;
                                        break;
                                    }
                                }
                            }

                            if (ycData.IsInlayThread == false && ycData.FirstRaisedNeedle != int.MinValue)
                            {
                                var idx = ycData.FirstRaisedNeedle;
                                if (idx >= 0 && idx < this.State.NrOfNeedles)
                                {
                                    if (false /* needleActionFront[idx] == NeedleActionId.StandardBoldFrontKnit ||
                                        needleActionFront[idx] == NeedleActionId.StandardBoldRearKnit: other version */)
                                    {
                                        ycData.IsInlayThread = true;
                                    }
                                }
                                idx -= endFromRack;
                                if (idx >= 0 && idx < this.State.NrOfNeedles)
                                {
                                    if (false /* needleActionRear[idx] == NeedleActionId.StandardBoldFrontKnit ||
                                        needleActionRear[idx] == NeedleActionId.StandardBoldRearKnit: other version */)
                                    {
                                        ycData.IsInlayThread = true;
                                    }
                                }
                            }
                        }

                        // Store previous values for YdOptimize and Correction, since we always have to re-calculate them (they are not updated while the algorithm runs)
                        if (controlDataYc.YdOptimizeLeftDeziNic != 0)
                            ycData.YDLeftDeziNic = controlDataYc.YdOptimizeLeftDeziNic;
                        else
                            ycData.YDLeftDeziNic = cydcoll.LeftDeziNic;

                        // A nonzero optimize value from the control data overrides the collected
                        // value; 0 selects the collected one.
                        if (controlDataYc.YdOptimizeRightDeziNic != 0)
                            ycData.YDRightDeziNic = controlDataYc.YdOptimizeRightDeziNic;
                        else
                            ycData.YDRightDeziNic = cydcoll.RightDeziNic;

                        // Without a correction in the control data, the collected one is used: KIa
                        // and KIb when the carrier swivels, Ka and Kb otherwise.
                        if (controlDataYc.CorrectionLeftDeziNic != 0)
                            ycData.CorrectionValueLeftDeziNic = controlDataYc.CorrectionLeftDeziNic;
                        else
                            ycData.CorrectionValueLeftDeziNic = ycData.Swiveled ? cycoll.KIa : cycoll.Ka;

                        if (controlDataYc.CorrectionRightDeziNic != 0)
                            ycData.CorrectionValueRightDeziNic = controlDataYc.CorrectionRightDeziNic;
                        else
                            ycData.CorrectionValueRightDeziNic = ycData.Swiveled ? cycoll.KIb : cycoll.Kb;

                        // Nonzero swiveled corrections get the swiveled default overrun added,
                        // multiplied by 10, so a default of 3 adds 30.
                        if (ycData.Swiveled && ycData.CorrectionValueLeftDeziNic != 0)
                            ycData.CorrectionValueLeftDeziNic += (int)(this.defaultOverrunsDict[colorId].SwiveledNic * 10.0);

                        if (ycData.Swiveled && ycData.CorrectionValueRightDeziNic != 0)
                            ycData.CorrectionValueRightDeziNic += (int)(this.defaultOverrunsDict[colorId].SwiveledNic * 10.0);

                        // The track group indexes the presser foot range arrays.
                        int trackGroup = shared.GetTrackGroupIndex(basePosDict[colorId].Track, attrib.TrackYcConfig.TrackCount);
                        // Non-QS inlay carriers use the inlay moving range; all others use the
                        // plain moving range. The left limit is the smaller of the active feet's
                        // left begins and the right limit the larger of their right ends. An
                        // inactive foot contributes int.MaxValue or int.MinValue so it never wins;
                        // with no active foot both limits stay at those values.
                        if (ycData.IsInlayThread && !isQsInlayThread)
                        {
                            ycData.LeftPresserFootPosNic32 = Math.Min(ycData.IsWeavePresserFootActive ? wPresserFootRanges[trackGroup, fabricPieceNumber].MovingInlay.LeftRangeBeginNic32 : int.MaxValue,
                                                                      ycData.IsKnitInPresserFootActive ? ePresserFootRanges[trackGroup, fabricPieceNumber].MovingInlay.LeftRangeBeginNic32 : int.MaxValue);
                            ycData.RightPresserFootPosNic32 = Math.Max(ycData.IsWeavePresserFootActive ? wPresserFootRanges[trackGroup, fabricPieceNumber].MovingInlay.RightRangeEndNic32 : int.MinValue,
                                                                       ycData.IsKnitInPresserFootActive ? ePresserFootRanges[trackGroup, fabricPieceNumber].MovingInlay.RightRangeEndNic32 : int.MinValue);
                        }
                        else
                        {
                            ycData.LeftPresserFootPosNic32 = Math.Min(ycData.IsWeavePresserFootActive ? wPresserFootRanges[trackGroup, fabricPieceNumber].Moving.LeftRangeBeginNic32 : int.MaxValue,
                                                                      ycData.IsKnitInPresserFootActive ? ePresserFootRanges[trackGroup, fabricPieceNumber].Moving.LeftRangeBeginNic32 : int.MaxValue);
                            ycData.RightPresserFootPosNic32 = Math.Max(ycData.IsWeavePresserFootActive ? wPresserFootRanges[trackGroup, fabricPieceNumber].Moving.RightRangeEndNic32 : int.MinValue,
                                                                       ycData.IsKnitInPresserFootActive ? ePresserFootRanges[trackGroup, fabricPieceNumber].Moving.RightRangeEndNic32 : int.MinValue);
                        }
                        // The reference positions come from the W ranges whether or not that foot
                        // is active.
                        ycData.LeftPresserFootRefPosNic32 = wPresserFootRanges[trackGroup, fabricPieceNumber].LeftPresserFootRefPosNic32;
                        ycData.RightPresserFootRefPosNic32 = wPresserFootRanges[trackGroup, fabricPieceNumber].RightPresserFootRefPosNic32;

                        // Output fields are zeroed before the native call fills them.
                        ycData.MaxOverrunDeziNic = 0;
                        ycData.OverrunDeziNic = 0;
                        ycData.AbsolutePosNic32 = 0;
                        ycData.MaxAbsolutePosNic32 = 0;
                        ycData.NeedleCollisionRangeBegin = 0;
                        ycData.NeedleCollisionRangeEnd = 0;
                        ycData.OutsideKnitBorder = false;
                        ycData.FabricPieceNumber = fabricPieceNumber;

                        // Both validity flags start false and are set only when a foot is active.
                        ycData.LeftPresserFootRangeValid = false;
                        ycData.RightPresserFootRangeValid = false;

                        // Validate if the pressor foot range is as great as the yarn carrier width.
                        if (ycData.IsWeavePresserFootActive || ycData.IsKnitInPresserFootActive)
                        {
                            // Among this row's carriers whose left needle lies inside the piece,
                            // finds the leftmost left needle and the rightmost right needle. The
                            // current carrier is valid on a side only if it reaches that extreme.
                            // The result is written into both track groups of both feet for this
                            // piece, so later carriers of the row overwrite it.
                            int leftMostPfRangeNic32 = int.MaxValue;
                            int rightMostPfRangeNic32 = int.MinValue;

                            foreach (var tmpYc in controlData)
                            {
                                if ((tmpYc.ColorPosLeftNeedle >= borderInfo.ShapeEdgesLeft[fabricPieceNumber]) && (tmpYc.ColorPosLeftNeedle <= borderInfo.ShapeEdgesRight[fabricPieceNumber]))
                                {
                                    leftMostPfRangeNic32 = Math.Min(leftMostPfRangeNic32, tmpYc.ColorPosLeftNeedle);
                                    rightMostPfRangeNic32 = Math.Max(rightMostPfRangeNic32, tmpYc.ColorPosRightNeedle);
                                }
                            }

                            // Carriers covering 20 to 80 and 50 to 120 in one piece give 20 and
                            // 120, so the first carrier is valid on the left side only.
                            ycData.LeftPresserFootRangeValid = (controlDataYc.ColorPosLeftNeedle == leftMostPfRangeNic32);
                            ycData.RightPresserFootRangeValid = (controlDataYc.ColorPosRightNeedle == rightMostPfRangeNic32);

                            wPresserFootRanges[0, fabricPieceNumber].LeftPresserFootRangeValid = ycData.LeftPresserFootRangeValid;
                            wPresserFootRanges[1, fabricPieceNumber].LeftPresserFootRangeValid = ycData.LeftPresserFootRangeValid;
                            ePresserFootRanges[0, fabricPieceNumber].LeftPresserFootRangeValid = ycData.LeftPresserFootRangeValid;
                            ePresserFootRanges[1, fabricPieceNumber].LeftPresserFootRangeValid = ycData.LeftPresserFootRangeValid;

                            wPresserFootRanges[0, fabricPieceNumber].RightPresserFootRangeValid = ycData.RightPresserFootRangeValid;
                            wPresserFootRanges[1, fabricPieceNumber].RightPresserFootRangeValid = ycData.RightPresserFootRangeValid;
                            ePresserFootRanges[0, fabricPieceNumber].RightPresserFootRangeValid = ycData.RightPresserFootRangeValid;
                            ePresserFootRanges[1, fabricPieceNumber].RightPresserFootRangeValid = ycData.RightPresserFootRangeValid;
                        }

                        // Positions, overruns and flags read below come from this call.
                        CalculatePosition_Native(tmpTrack - 1, indexOnTrack, ref ycData);

                        // Saved before the control data is overwritten so the completion check can
                        // compare against them.
                        int oldOffsetPosLeftDeziNic = controlDataYc.OffsetPosLeftDeziNic;
                        int oldOffsetPosRightDeziNic = controlDataYc.OffsetPosRightDeziNic;

                        // update stored values from previous row
                        if (hasYcBeenMoved)
                        {
                            // prev is refreshed only when the carrier last moved in another row,
                            // so a second move in the same row keeps prev as the state before this
                            // row.
                            if (storedStateContainer.current.RowMoved.RowId != row.RowId)
                                storedStateContainer.current.CopyTo(storedStateContainer.prev);

                            storedStateContainer.current.ImportData(ycData);
                        }
                        else
                        {
                            // On a first move, prev carries only the start position from
                            // startPositionsDict, so the carrier must have an entry there.
                            storedStateContainer = new YcStateContainer();
                            storedStateContainer.current = new YarnCarrierState(ycData);
                            storedStateContainer.prev = new YarnCarrierState();
                            ycStateDict[colorId] = storedStateContainer;
                            storedStateContainer.prev.AbsolutePosNic32 = startPositionsDict[colorId];
                        }

                        // The row reference lets later rows and helpers compare move rows and read
                        // this row's metadata.
                        storedStateContainer.current.RowMoved = row;
                        // The colors used by this move, which the inverse plating test reads
                        // later.
                        storedStateContainer.current.DesignColor = controlDataYc.UsedDesignColorKey;
                        storedStateContainer.current.YcPlatingColor = controlDataYc.UsedYcPlatingColorKey;
                        storedStateContainer.current.YcDefinitionColor = controlDataYc.UsedYcDefinitionColorKey;
                        storedStateContainer.current.IsQsInlayThread = isQsInlayThread;
                        storedStateContainer.current.FirstRaisedNeedleOnFrontBed = firstRaisedNeedleOnFrontBed[fabricPieceNumber];
                        storedStateContainer.current.LastRaisedNeedleOnFrontBed = lastRaisedNeedleOnFrontBed[fabricPieceNumber];

                        // The piece's presser foot ranges are copied into the carrier state, so
                        // the helpers later work with the ranges of the row in which the carrier
                        // moved.
                        wPresserFootRanges[0, fabricPieceNumber].CopyTo(storedStateContainer.current.WPresserFootRanges[0]);
                        wPresserFootRanges[1, fabricPieceNumber].CopyTo(storedStateContainer.current.WPresserFootRanges[1]);
                        ePresserFootRanges[0, fabricPieceNumber].CopyTo(storedStateContainer.current.EPresserFootRanges[0]);
                        ePresserFootRanges[1, fabricPieceNumber].CopyTo(storedStateContainer.current.EPresserFootRanges[1]);

                        int overrunBeginPosDeziNic = 0;

                        // A carrier with a needle range gets its start offset and start position
                        // from CalculateStartOffsetPosDeziNic. A carrier without one has its start
                        // position cleared, and its start offset stays 0.
                        if (controlDataYc.ColorPosLeftNeedle != ushort.MaxValue || controlDataYc.ColorPosRightNeedle != ushort.MaxValue)
                        {
                            overrunBeginPosDeziNic = CalculateStartOffsetPosDeziNic(colorId, ycData);
                        }
                        else
                        {
                            storedStateContainer.current.AbsoluteStartPosNic32 = 0;
                        }

                        if (isUpdatePattern)
                        {
                            // Under the inverted naming a RightToLeft move ends on the right, so
                            // the overrun goes to the right offset and the start offset to the
                            // left; the maximum offsets follow the same split. Every value is cast
                            // to short.
                            if (rowDirection == CarriageDirection.RightToLeft)
                            {
                                controlDataYc.OffsetPosRightDeziNic = (short)ycData.OverrunDeziNic;
                                controlDataYc.OffsetPosLeftDeziNic = (short)overrunBeginPosDeziNic;
                                controlDataYc.MaxOffsetPosRightDeziNic = (short)ycData.MaxOverrunDeziNic;
                                controlDataYc.MaxOffsetPosLeftDeziNic = (short)overrunBeginPosDeziNic;
                            }
                            else
                            {
                                controlDataYc.OffsetPosRightDeziNic = (short)overrunBeginPosDeziNic;
                                controlDataYc.OffsetPosLeftDeziNic = (short)ycData.OverrunDeziNic;
                                controlDataYc.MaxOffsetPosRightDeziNic = (short)overrunBeginPosDeziNic;
                                controlDataYc.MaxOffsetPosLeftDeziNic = (short)ycData.MaxOverrunDeziNic;
                            }

                            // Positions are rounded half up by adding 0.5 before the cast, so
                            // 1234.6 becomes 1235.
                            controlDataYc.AbsoluteYcPosNic32 = (short)(ycData.AbsolutePosNic32 + 0.5);
                            controlDataYc.MaxAbsoluteYcPosNic32 = (short)(ycData.MaxAbsolutePosNic32 + 0.5);
                            controlDataYc.IsOutside = ycData.OutsideKnitBorder;
                            controlDataYc.IsWeft = ycData.IsInlayThread;
                            controlDataYc.IsQs = isQsInlayThread;
                            // The start position is cast to short without rounding.
                            controlDataYc.AbsoluteYcStartPosNic32 = (short)storedStateContainer.current.AbsoluteStartPosNic32;
                        }

                        // Reset so that only a carrier ending outside the knit border carries an
                        // open border position into the next row.
                        storedStateContainer.current.BorderPosNic32 = -1;

                        // YC distances from border
                        double ycPosNic32;
                        int shapeBorderNic32;
                        
                        // The left distance is set only when the position lies right of the edge:
                        // position 3300.4 with edge 3200 gives 100. Otherwise the field is not
                        // set.
                        shapeBorderNic32 = converter.NeedlePositionToNic32(borderInfo.ShapeEdgesLeft[fabricPieceNumber], RoundingType.RoundCommercial);
                        ycPosNic32 = ycData.AbsolutePosNic32;
                        if (ycPosNic32 > shapeBorderNic32)
                        {
                            ycMetaData.distanceToLeftFabricBorderNic32 = (int)(ycPosNic32 + 0.5) - shapeBorderNic32;
                        }
                        // A carrier that moved leftward and ended outside the knit border records
                        // the left edge as its open border, which border spending in later rows
                        // can move outward.
                        if (storedStateContainer.current.LeftToRight == false && storedStateContainer.current.OutsideKnitBorder && ycPosNic32 > 0)
                        {
                            // store the open border position for the yarn carrier, required to handle collisions when knitting from right to left
                            storedStateContainer.current.BorderPosNic32 = shapeBorderNic32;
                        }

                        shapeBorderNic32 = converter.NeedlePositionToNic32(borderInfo.ShapeEdgesRight[fabricPieceNumber], RoundingType.RoundCommercial);
                        // The right distance needs a positive position left of the right edge:
                        // edge 3400 and position 3300.4 give 100.
                        if (ycPosNic32 > 0 && shapeBorderNic32 > ycPosNic32)
                        {
                            ycMetaData.distanceToRightFabricBorderNic32 = shapeBorderNic32 - (int)(ycPosNic32 + 0.5);
                        }
                        // A carrier that moved rightward records the right edge instead.
                        if (storedStateContainer.current.LeftToRight && storedStateContainer.current.OutsideKnitBorder && ycPosNic32 > 0)
                        {
                            // store the open border position for the yarn carrier, required to handle collisions when knitting from left to right
                            storedStateContainer.current.BorderPosNic32 = shapeBorderNic32;
                        }

                        // Flagged when the row's explicit instruction maps to the same LeftToRight
                        // value as the carrier's previous move, the move does not start on either
                        // piece edge, and the carrier changes between two different plating design
                        // colors. The flag is stored per row, so the value written for the last
                        // carrier processed is the one kept.
                        bool isInversePlating = false;
                        if (hasYcBeenMoved
                            && ((controlDataCarriageDirection.CarriageDirectionInstruction == CarriageDirection.RightToLeft && ycStateDict[colorId].prev.LeftToRight)
                                    || (controlDataCarriageDirection.CarriageDirectionInstruction == CarriageDirection.LeftToRight && ycStateDict[colorId].prev.LeftToRight == false))
                                 && (ycData.MoveFrom != borderInfo.ShapeEdgesLeft[fabricPieceNumber]) && (ycData.MoveFrom != borderInfo.ShapeEdgesRight[fabricPieceNumber])
                                 && (storedStateContainer.current.DesignColor.GetTableColorType() == TableColorTypes.PlatingColor)
                                 && (ycStateDict[colorId].prev.DesignColor.GetTableColorType() == TableColorTypes.PlatingColor)
                                 && (storedStateContainer.current.DesignColor.Key != ycStateDict[colorId].prev.DesignColor.Key))
                        {
                            isInversePlating = true;
                        }

                        CalculateCumulatedFloats(storedStateContainer.current);

                        if (isUpdatePattern)
                        {
                            yarnCarrierMetaDataDict.Add(colorId, ycMetaData);
                            row.MetaData.SetCustomMetaData(CustomMetaDataKind_InversePlating_String, new CustomMetaDataItem { Value = isInversePlating });
                        }

                        if (checkForCompletion)
                        {
                            // Keep track of yarn carriers that have not been in there desired position
                            if (oldOffsetPosLeftDeziNic != controlDataYc.OffsetPosLeftDeziNic || oldOffsetPosRightDeziNic != controlDataYc.OffsetPosRightDeziNic)
                            {
                                modifiedYc.Add(colorId.Key);
                            }
                            else
                            {
                                modifiedYc.Remove(colorId.Key);
                            }

                            if (rowIndex > toRowIndex && !modifiedYc.Any())
                                break;
                        }
                    }

                    if (isUpdatePattern)
                    {
                        row.Set(ControlDataKind.Ycs, controlData);
                        row.MetaData.SetCustomMetaData(CustomMetaDataKind_YcMetaDataDict_String, new CustomMetaDataItem { Value = yarnCarrierMetaDataDict });
                    }

                    if (isCalculateBindings)
                    {
                        CalculateBindingPosition(rowIndex, borderInfo);
                    }

                    lastProcessedRowIndex = rowIndex;
                }
            }
        }

        public int CalculateStartOffsetPosDeziNic(Key16 colorId, MovedYcType ycData)
        {
            int startOffsetPosDeziNic = 0;

            var ycState = ycStateDict[colorId];
            var ycProperties = Order.TableYc[colorId];

            /*
             * Evan if we cannot use virtual end positions; we have to use them to get the kick and insert not on the hemstitches
             * but on the full pass before the hemstitch.
             * @HACK: This kick and insert positioning are done while spending the borders. They aren't done here.
             */
            var machineData = State.FindMachineData();
            var attrib = machineData.Attrib;

            if (ycState.prev != null)
            {
                ycState.current.AbsoluteStartPosNic32 = ycState.prev.AbsolutePosNic32;

                /*
                 * @HACK: Yarn carriers without kick and insert will not have an absolute start position, so they wont get a start position offset here.
                 * The code will be done in the else section for this if-statement.
                 */
                if (ycState.current.AbsoluteStartPosNic32 > 0)
                {
                    if (ycState.current.LeftToRight)
                    {
                        startOffsetPosDeziNic = ((int)Math.Round(converter.NeedlePositionToNic32(ycState.current.MoveFrom) - ycState.prev.AbsolutePosNic32, MidpointRounding.AwayFromZero)) * 5;
                    }
                    else
                    {
                        startOffsetPosDeziNic = ((int)Math.Round(ycState.prev.AbsolutePosNic32 - converter.NeedlePositionToNic32(ycState.current.MoveFrom), MidpointRounding.AwayFromZero)) * 5;
                    }
                }

                if (ycProperties.YarnCarrierType == YcType.Autarkic || ycProperties.YarnCarrierType == YcType.AutarcWarp1Inch ||
                    ycProperties.YarnCarrierType == YcType.AutarcWarp2Inch || ycProperties.YarnCarrierType == YcType.AutarcWarpHole)
                {
                    if (ycState.current.IsInlayThread == false || ycState.current.LeftToRight != ycState.prev.LeftToRight)
                    {
                        /*
                           * VisionMandate 1311 / CPSV-34303
                           * Adapted from code above because the kick&insert position is on the first/last raised needle
                           * or if none raised pos leftmost/rightmost needle.
                           */
                        if (ycState.current.AbsoluteStartPosNic32 > 0)
                        {
                            if (ycState.current.LeftToRight)
                            {
                                if (ycState.current.FirstRaisedNeedle == int.MinValue)
                                {
                                    int leftMostNeedlePosNic32 = converter.NeedlePositionToNic32(ycState.current.MoveFrom, RoundingType.RoundDown);

                                    ycState.current.AbsoluteStartPosNic32 = Math.Min(ycState.current.AbsoluteStartPosNic32, leftMostNeedlePosNic32);
                                }
                                else
                                {
                                    int firstRaisedNeedlePosNic32 = converter.NeedlePositionToNic32(ycState.current.MoveFrom, RoundingType.RoundDown) -
                                                                       (ycData.IsPlatingAutarkic ? 24 : adfSwivelOffsetNic32);

                                    ycState.current.AbsoluteStartPosNic32 = Math.Min(ycState.current.AbsoluteStartPosNic32, firstRaisedNeedlePosNic32);

                                    if (Math.Abs(ycState.current.AbsoluteStartPosNic32 - firstRaisedNeedlePosNic32) < 0.01)
                                    {
                                        startOffsetPosDeziNic = (ycData.IsPlatingAutarkic ? 24 : adfSwivelOffsetNic32) * 5;
                                    }
                                    else
                                    {
                                        startOffsetPosDeziNic = ((int)Math.Round(converter.NeedlePositionToNic32(ycState.current.MoveFrom) - ycState.current.AbsoluteStartPosNic32,
                                                                                 MidpointRounding.AwayFromZero)) * 5;
                                    }
                                }
                            }
                            else
                            {
                                if (ycState.current.LastRaisedNeedle == int.MinValue)
                                {
                                    int rightMostNeedlePosNic32 = converter.NeedlePositionToNic32(ycState.current.MoveFrom, RoundingType.RoundUp);

                                    ycState.current.AbsoluteStartPosNic32 = Math.Max(ycState.current.AbsoluteStartPosNic32, rightMostNeedlePosNic32);
                                }
                                else
                                {
                                    int lastRaisedNeedlePosNic32 = converter.NeedlePositionToNic32(ycState.current.MoveFrom, RoundingType.RoundUp) +
                                                                       (ycData.IsPlatingAutarkic ? 24 : adfSwivelOffsetNic32);

                                    ycState.current.AbsoluteStartPosNic32 = Math.Max(ycState.current.AbsoluteStartPosNic32, lastRaisedNeedlePosNic32);
                                    if (Math.Abs(ycState.current.AbsoluteStartPosNic32 - lastRaisedNeedlePosNic32) < 0.01)
                                    {
                                        startOffsetPosDeziNic = (ycData.IsPlatingAutarkic ? 24 : adfSwivelOffsetNic32) * 5;
                                    }
                                    else
                                    {
                                        startOffsetPosDeziNic = ((int)Math.Round(ycState.current.AbsoluteStartPosNic32 - converter.NeedlePositionToNic32(ycState.current.MoveFrom),
                                                                                    MidpointRounding.AwayFromZero)) * 5;
                                    }
                                }
                            }

                        }
                    }
                }
            }
            return startOffsetPosDeziNic;
        }

        public int GetLeftmostPresserFootPosNic32Moving(YarnCarrierState ycState, int trackGroup)
        {
            int tmpPfr;

            if (ycState.IsInlayThread)
            {
                tmpPfr = Math.Min(ycState.IsWeavePresserFootActive ? ycState.WPresserFootRanges[trackGroup].MovingInlay.LeftRangeBeginNic32 : int.MaxValue,
                                  ycState.IsKnitInPresserFootActive ? ycState.EPresserFootRanges[trackGroup].MovingInlay.LeftRangeBeginNic32 : int.MaxValue);
            }
            else
            {
                tmpPfr = Math.Min(ycState.IsWeavePresserFootActive ? ycState.WPresserFootRanges[trackGroup].Moving.LeftRangeBeginNic32 : int.MaxValue,
                                  ycState.IsKnitInPresserFootActive ? ycState.EPresserFootRanges[trackGroup].Moving.LeftRangeBeginNic32 : int.MaxValue);
            }

            return tmpPfr;
        }

        public int GetRightmostPresserFootPosNic32Moving(YarnCarrierState ycState, int trackGroup)
        {
            int tmpPfr;

            if (ycState.IsInlayThread)
            {
                tmpPfr = Math.Max(ycState.IsWeavePresserFootActive ? ycState.WPresserFootRanges[trackGroup].MovingInlay.RightRangeEndNic32 : int.MinValue,
                                  ycState.IsKnitInPresserFootActive ? ycState.EPresserFootRanges[trackGroup].MovingInlay.RightRangeEndNic32 : int.MinValue);
            }
            else
            {
                tmpPfr = Math.Max(ycState.IsWeavePresserFootActive ? ycState.WPresserFootRanges[trackGroup].Moving.RightRangeEndNic32 : int.MinValue,
                                  ycState.IsKnitInPresserFootActive ? ycState.EPresserFootRanges[trackGroup].Moving.RightRangeEndNic32 : int.MinValue);
            }

            return tmpPfr;
        }

        public int GetLeftmostPresserFootPosNic32Parking(YarnCarrierState ycState, int trackGroup)
        {
            return Math.Min(ycState.IsWeavePresserFootActive ? ycState.WPresserFootRanges[trackGroup].Parking.LeftRangeBeginNic32 : int.MaxValue,
                            ycState.IsKnitInPresserFootActive ? ycState.EPresserFootRanges[trackGroup].Parking.LeftRangeBeginNic32 : int.MaxValue);
        }

        public int GetRightmostPresserFootPosNic32Parking(YarnCarrierState ycState, int trackGroup)
        {
            return Math.Max(ycState.IsWeavePresserFootActive ? ycState.WPresserFootRanges[trackGroup].Parking.RightRangeEndNic32 : int.MinValue,
                            ycState.IsKnitInPresserFootActive ? ycState.EPresserFootRanges[trackGroup].Parking.RightRangeEndNic32 : int.MinValue);
        }

        public void CalculateVirtualPosition(Key16 colorId)
        {
            int indexOnTrack = basePosDict[colorId].IndexOnTrack;
            int trackIndex = basePosDict[colorId].Track;

            MovedYcType ycData;
            ycStateDict[colorId].current.ExportData(out ycData);

            CalculatePosition_Native(trackIndex - 1, indexOnTrack, ref ycData);
            ycStateDict[colorId].current.ImportData(ycData);

            CalculateStartOffsetPosDeziNic(colorId, ycData);
        }

        public bool CheckYcCollision(Key16 colorIdMoved, out YarnCarrierCollisionInfo collisionInfo, bool skipAdfMoveBackCheck = false)
        {
            var tableYc = Order.TableYc;
            YcStateContainer ycState = ycStateDict[colorIdMoved];
            double currentPos = ycState.current.MaxAbsolutePosNic32;
            collisionInfo.additionalDistance = 0;
            collisionInfo.blockingYc.Key = 0;
            collisionInfo.movedYc.Key = 0;
            collisionInfo.passing = false;
            collisionInfo.adfMoveBackCollision = false;

            foreach (var ycCompItem in ycStateDict)
            {
                Key16 colorIdComp = ycCompItem.Key;

                if (ycCompItem.Key.Key != colorIdMoved.Key)
                {
                    var ycInfo1 = basePosDict[colorIdMoved];
                    var ycInfo2 = basePosDict[colorIdComp];

                    if (ycInfo1.Track == ycInfo2.Track)
                    {
                        var ycPropsMoved = tableYc[colorIdMoved];
                        var ycPropsComp = tableYc[colorIdComp];

                        YcStateContainer ycStateComp = ycCompItem.Value;
                        double comparePosition;

                        if (ycState.current.RowMoved.RowIndex == ycStateComp.current.RowMoved.RowIndex)
                        {
                            if (ycState.current.LeftToRight)
                            {
                                if (ycStateComp.current.LeftToRight)
                                {
                                    comparePosition = ycStateComp.prev.AbsolutePosNic32;
                                }
                                else
                                {
                                    comparePosition = ycStateComp.current.MaxAbsolutePosNic32;
                                }
                            }
                            else if (!ycStateComp.current.LeftToRight)
                            {
                                comparePosition = ycStateComp.prev.AbsolutePosNic32;
                            }
                            else
                            {
                                comparePosition = ycStateComp.current.MaxAbsolutePosNic32;
                            }
                        }
                        else
                        {
                            if (ycStateComp.current.OutsideKnitBorder && ycState.prev.OutsideKnitBorder)
                            {
                                continue;
                            }
                            comparePosition = ycStateComp.current.AbsolutePosNic32;
                        }

                        double minYcDistance;

                        if (comparePosition == ycStateComp.prev.AbsolutePosNic32)
                        {
                            minYcDistance = GetMinimumYcDistance(ycState.current, ycStateComp.prev, ycPropsMoved, ycPropsComp);
                        }
                        else
                        {
                            minYcDistance = GetMinimumYcDistance(ycState.current, ycStateComp.current, ycPropsMoved, ycPropsComp);
                        }

                        double absoluteYcDistance;

                        /* @BUSINESS say if the position of the moved yarn carrier is 0 there is no
                            * track alignment yet. Therefore we can ignore any collision resolving.
                            * Otherwise we can trigger unexpected behaviour.
                            * CPSV-33111
                            */
                        if (!skipAdfMoveBackCheck)
                        {
                            if (ycPropsMoved.YarnCarrierType == YcType.Autarkic ||
                                ycPropsMoved.YarnCarrierType == YcType.AutarcWarp1Inch ||
                                ycPropsMoved.YarnCarrierType == YcType.AutarcWarp2Inch ||
                                ycPropsMoved.YarnCarrierType == YcType.AutarcWarpHole)
                            {
                                if (ycState.current.AbsoluteStartPosNic32 != 0.0 && ycStateComp.current.AbsolutePosNic32 != 0.0)
                                {
                                    if (ycInfo1.IndexOnTrack < ycInfo2.IndexOnTrack)
                                    {
                                        absoluteYcDistance = ycStateComp.current.AbsolutePosNic32 - ycState.current.AbsoluteStartPosNic32;
                                    }
                                    else
                                    {
                                        absoluteYcDistance = ycState.current.AbsoluteStartPosNic32 - ycStateComp.current.AbsolutePosNic32;
                                    }

                                    if (absoluteYcDistance < minYcDistance)
                                    {
                                        collisionInfo.additionalDistance = (short)Math.Max(converter.Nic32RangeToNeedle(minYcDistance - absoluteYcDistance, RoundingType.RoundUp), 1);
                                        collisionInfo.blockingYc = colorIdComp;
                                        collisionInfo.movedYc = colorIdMoved;
                                        collisionInfo.passing = absoluteYcDistance < 0.0;
                                        collisionInfo.adfMoveBackCollision = true;

                                        return true;
                                    }
                                }
                            }
                        }

                        if (comparePosition != 0.0 && currentPos != 0.0)
                        {
                            if (ycInfo1.IndexOnTrack < ycInfo2.IndexOnTrack)
                            {
                                absoluteYcDistance = comparePosition - currentPos;
                            }
                            else
                            {
                                absoluteYcDistance = currentPos - comparePosition;
                            }

                            if (absoluteYcDistance < 0.0)
                            {
                                bool passingYc;
                                if ((int)ycPropsMoved.BasePosition < (int)ycPropsComp.BasePosition)
                                {
                                    if (ycStateComp.current.OutsideKnitBorder && !ycState.current.OutsideKnitBorder)
                                    {
                                        passingYc = ycState.current.MoveTo >= ycStateComp.current.MoveTo;
                                    }
                                    else
                                    {
                                        passingYc = ycState.current.MoveTo > ycStateComp.current.MoveTo;
                                    }
                                }
                                else
                                {
                                    if (ycStateComp.current.OutsideKnitBorder && !ycState.current.OutsideKnitBorder)
                                    {
                                        passingYc = ycState.current.MoveTo <= ycStateComp.current.MoveTo;
                                    }
                                    else
                                    {
                                        passingYc = ycState.current.MoveTo < ycStateComp.current.MoveTo;
                                    }
                                }

                                if (passingYc)
                                {
                                    // there is no overlapping so we can pass on the same needle.
                                    collisionInfo.additionalDistance = 0;
                                    collisionInfo.blockingYc = colorIdComp;
                                    collisionInfo.movedYc = colorIdMoved;
                                    collisionInfo.passing = true;

                                    return true;
                                }
                            }

                            if (absoluteYcDistance < minYcDistance)
                            {
                                collisionInfo.additionalDistance = (short)Math.Max(converter.Nic32RangeToNeedle(minYcDistance - absoluteYcDistance, RoundingType.RoundUp), 1);
                                collisionInfo.blockingYc = colorIdComp;
                                collisionInfo.movedYc = colorIdMoved;

                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        public int GetMinimumYcDistance(YarnCarrierState ycStateMoved, YarnCarrierState ycStateComp, ITableItemRefYc ycPropsMoved, ITableItemRefYc ycPropsComp)
        {
            int minYcDistance = (ycPropsMoved.CabinetWidth + ycPropsComp.CabinetWidth) / 2;

            if (ycPropsMoved.YarnCarrierType == YcType.InlayThread || ycPropsComp.YarnCarrierType == YcType.InlayThread)
            {
                if (ycPropsMoved.YarnCarrierType == YcType.InlayThread && ycPropsComp.YarnCarrierType == YcType.Normal)
                {
                    minYcDistance = (ycPropsMoved.CabinetWidth + (ycPropsComp.CabinetWidth * 2)) / 2;
                }
                else if (ycPropsMoved.YarnCarrierType == YcType.Normal && ycPropsComp.YarnCarrierType == YcType.InlayThread)
                {
                    minYcDistance = ((ycPropsMoved.CabinetWidth * 2) + ycPropsComp.CabinetWidth) / 2;
                }

                minYcDistance += boldDropWidthNic32;
            }

            if (ycPropsMoved.YarnCarrierType == YcType.Intarsia2 || ycPropsMoved.YarnCarrierType == YcType.Intarsia1)   /*preaparedness for SymetricalIntarsiaCarrier*/
            {
                if (ycStateMoved.Swiveled && ycStateComp.Swiveled && ycStateMoved.LeftToRight != ycStateComp.LeftToRight)
                {
                    minYcDistance += outwardSwivelDistanceNic32;
                }
                if (ycPropsComp.YarnCarrierType == YcType.Normal2)
                {
                    if (ycStateMoved.Swiveled)
                    {
                        minYcDistance += swiveledIN2DistanceNic32;
                    }
                    else
                    {
                        minYcDistance -= reducedDistanceNic32;
                    }
                }
            }

            if ((ycPropsMoved.YarnCarrierType == YcType.Normal2) && (ycPropsComp.YarnCarrierType == YcType.Intarsia2 || ycPropsComp.YarnCarrierType == YcType.Intarsia1))
            {
                if (ycStateComp.Swiveled)
                {
                    minYcDistance += swiveledIN2DistanceNic32;
                }
                else
                {
                    minYcDistance -= reducedDistanceNic32;
                }
            }

            return minYcDistance;
        }
        #endregion

        public override string UnitAbbreviation
        {
            get { return EvidenceMessageKind.OVR.ToString(); }
        }

        public void ReleaseMemory()
        {
            ;
        }

        public bool IsKnittingAction(NeedleActionId needleAction)
        {
            switch (needleAction)
            {
                // case NeedleActionId.StandardHoldAuxiliaryFrontKnit: (other version)
                // case NeedleActionId.StandardHoldAuxiliaryRearKnit: (other version)
                // case NeedleActionId.StandardKnitFront: (other version)
                // case NeedleActionId.StandardKnitRear: (other version)
                // case NeedleActionId.StandardPlatingKnitFront: (other version)
                // case NeedleActionId.StandardPlatingKnitRear: (other version)
                // case NeedleActionId.StandardKnitFrontAndRear: (other version)
                // case NeedleActionId.StandardPlatingKnitFrontAndRear: (other version)
                // case NeedleActionId.StandardTuckFrontKnitRear: (other version)
                    // return true;
            }
            return false;
        }

        public bool IsMainDeliverAction(NeedleActionId needleAction)
        {
            switch (needleAction)
            {
                // case NeedleActionId.StandardDeliverMainFrontKnit: (other version)
                // case NeedleActionId.StandardDeliverMainRearKnit: (other version)
                // case NeedleActionId.StandardBoldFrontKnit: (other version)
                // case NeedleActionId.StandardBoldRearKnit: (other version)
                // case NeedleActionId.StandardDeliverMainAndTuckSliderRear: (other version)
                    // return true;
            }
            return false;
        }

        public bool IsCastOffAction(NeedleActionId needleAction)
        {
            switch (needleAction)
            {
                // case NeedleActionId.StandardCastOff: (other version)
                // case NeedleActionId.StandardPlatingCastOff: (other version)
                // case NeedleActionId.StandardBoldCastOff: (other version)
                    // return true;
            }
            return false;
        }

        public bool IsAuxDeliverAction(NeedleActionId needleAction)
        {
            if (false /* needleAction == NeedleActionId.StandardDeliverAuxiliaryFrontKnit || needleAction == NeedleActionId.StandardDeliverAuxiliaryRearKnit: other version */)
            {
                return true;
            }
            return false;
        }

        public bool IsAuxReceiveAction(NeedleActionId needleAction)
        {
            if (false /* needleAction == NeedleActionId.StandardHoldAuxiliaryFrontKnit || needleAction == NeedleActionId.StandardHoldAuxiliaryRearKnit: other version */)
            {
                return true;
            }
            return false;
        }

        #region CalculateBindingPosition
        private void CalculateBindingPosition(int rowIndex)
        {
            BorderInfoType borderInfo;
            borderInfo.ShapeEdgesLeft = new int[9];
            borderInfo.ShapeEdgesRight = new int[9];

            for (int i = 0; i < borderInfo.ShapeEdgesLeft.Length; i++)
            {
                borderInfo.ShapeEdgesLeft[i] = 0;
                borderInfo.ShapeEdgesRight[i] = State.NrOfNeedles;
            }

            CalculateBindingPosition(rowIndex, borderInfo);
		}

        private void CalculateBindingPosition(int rowIndex, BorderInfoType borderInfo)
        {
            IRowData row = State.GetRowByIndex(rowIndex);
            IControlDataYcs controlData = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);
            INeedleDataNeedleActionFront needleActionFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
            INeedleDataNeedleActionRear needleActionRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);

            int fwdRackingRear = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value.GetValueOrDefault();
            int fwdRackingAuxFront = row.GetOrDefault<IControlDataRackingAdditionalFrontValue>(ControlDataKind.RackingAdditionalFrontValue).Value.GetValueOrDefault();
            int fwdRackingAuxRear = row.GetOrDefault<IControlDataRackingAdditionalRearValue>(ControlDataKind.RackingAdditionalRearValue).Value.GetValueOrDefault();

            INeedleDataNeedleAllocationFront needleAllocationFront = null;
            INeedleDataNeedleAllocationRear needleAllocationRear = null;
            bool hasMainDelivers = false;

            Dictionary<Key16, YcKickData> ycKickMetaData = (Dictionary<Key16, YcKickData>)row.MetaData.GetCustomMetaData(CustomMetaDataKind_YcKickDataDict_String)?.Value;
            Dictionary<Key16, YcBindingMetaData> bindingDict;

            CustomMetaDataItem bindingMetaItem = row.MetaData.GetCustomMetaData(CustomMetaDataKind_BindingDict_String);
            if (bindingMetaItem != null)
            {
                bindingDict = (Dictionary<Key16, YcBindingMetaData>)bindingMetaItem.Value;
                bindingDict.Clear();
            }
            else
            {
                bindingDict = new Dictionary<Key16, YcBindingMetaData>();
            }

            if (rowIndex > 0)
            {
                IRowData prevRow = State.GetRowByIndex(rowIndex - 1);
                CustomMetaDataItem prevBindingMetaItem = prevRow.MetaData.GetCustomMetaData(CustomMetaDataKind_BindingDict_String);
                if (prevBindingMetaItem != null)
                {
                    Dictionary<Key16, YcBindingMetaData> prevBindingDict = (Dictionary<Key16, YcBindingMetaData>)prevBindingMetaItem.Value;

                    foreach (var key in prevBindingDict.Keys)
                    {
                        bindingDict[key] = prevBindingDict[key];
                    }
                }

                needleAllocationFront = prevRow.GetOrDefault<INeedleDataNeedleAllocationFront>(NeedleDataKind.NeedleAllocationFront);
                needleAllocationRear = prevRow.GetOrDefault<INeedleDataNeedleAllocationRear>(NeedleDataKind.NeedleAllocationRear);
            }

            var ctrlCarriageDirection = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
            if (shared.IsVerticalDirection(ctrlCarriageDirection.CarriageDirectionInstruction))
            {
                // Store the result immediately so that other components do not have to check the same thing.
                row.MetaData.SetCustomMetaData("BindingDict", new CustomMetaDataItem { Value = bindingDict });
                return;
            }

            YcBindingMetaData metaData = new YcBindingMetaData();
            metaData.needlePos = -1;

            foreach (IControlDataYc controlDataYc in controlData)
            {
                Key16 colorId = controlDataYc.YcColorKey;
                YcStateContainer stateContainer = ycStateDict[colorId];

                if (controlDataYc.ColorPosLeftNeedle != ushort.MaxValue || controlDataYc.ColorPosRightNeedle != ushort.MaxValue)
                {
                    metaData.rightOfNeedle = stateContainer.current.LeftToRight;

                    if (stateContainer.current.FirstRaisedNeedle == int.MinValue)
                    {
                        // cannot find needle with pullup action
                        if (!bindingDict.ContainsKey(colorId))
                        {
                            metaData.needlePos = (stateContainer.current.LeftToRight) ? 0 : State.NrOfNeedles - 1;
                            bindingDict[colorId] = metaData;

                            metaData = new YcBindingMetaData();
                            metaData.needlePos = -1;
                        }
                    }
                    else
                    {
                        if (stateContainer.current.LeftToRight)
                        {

                            for (int i = stateContainer.current.MoveTo; i >= stateContainer.current.MoveFrom; i--)
                            {
                                int p = i - fwdRackingRear;

                                if (IsDeliverAction(needleActionFront[i]))
                                {
                                    hasMainDelivers = true;
                                    metaData.onRearBed = true;
                                    metaData.needlePos = p;
                                    break;
                                }
                                if (IsDeliverAction(needleActionRear[p]))
                                {
                                    hasMainDelivers = true;
                                    metaData.onRearBed = false;
                                    metaData.needlePos = i;
                                    break;
                                }
                                if (IsKnittingAction(needleActionRear[p]))
                                {
                                    metaData.onRearBed = true;
                                    metaData.needlePos = p;
                                    break;
                                }
                                if(IsKnittingAction(needleActionFront[i]))
                                {
                                    metaData.onRearBed = false;
                                    metaData.needlePos = i;
                                    break;
                                }
                            }
                        }
                        else
                        {

                            for (int i = stateContainer.current.MoveTo; i <= stateContainer.current.MoveFrom; i++)
                            {
                                int p = i - fwdRackingRear;

                                if (IsDeliverAction(needleActionFront[i]))
                                {
                                    hasMainDelivers = true;
                                    metaData.onRearBed = true;
                                    metaData.needlePos = p;
                                    break;
                                }
                                if (IsDeliverAction(needleActionRear[p]))
                                {
                                    hasMainDelivers = true;
                                    metaData.onRearBed = false;
                                    metaData.needlePos = i;
                                    break;
                                }
                                if (IsKnittingAction(needleActionFront[i]))
                                {
                                    metaData.onRearBed = false;
                                    metaData.needlePos = i;
                                    break;
                                }
                                if (IsKnittingAction(needleActionRear[p]))
                                {
                                    metaData.onRearBed = true;
                                    metaData.needlePos = p;
                                    break;
                                }
                            }
                        }

                        bindingDict[colorId] = metaData;
                        metaData = new YcBindingMetaData();
                        metaData.needlePos = -1;
                    }
                }
            }

            if (hasMainDelivers || row.IsTransferRow || row.IsCastOffRow)
            {
            // check if yarn carriers are moved by transfer action

            if (needleAllocationFront != null)
            {
                foreach (Key16 colorId in bindingDict.Keys.ToArray())
                {
                    metaData = bindingDict[colorId];
                    bool rightOfNeedle = metaData.rightOfNeedle;

                    if (ycStateDict[colorId].current.RowMoved.RowIndex != rowIndex && !metaData.capturedByTransfer && metaData.needlePos >= 0)
                    {
                        if (metaData.onAuxFrontBed)
                        {
                            int auxFrontIndex = metaData.needlePos + fwdRackingAuxFront - fwdRackingRear;

                            if (auxFrontIndex >= 0 && auxFrontIndex < State.NrOfNeedles && IsAuxReceiveAction(needleActionRear[auxFrontIndex]))
                            {
                                metaData = new YcBindingMetaData { onRearBed = true, needlePos = auxFrontIndex, rightOfNeedle = rightOfNeedle, bindingPosMovedByTransfer = true };
                                bindingDict[colorId] = metaData;
                            }
                        }
                        else if (metaData.onAuxRearBed)
                        {
                            int auxRearIndex = metaData.needlePos + fwdRackingAuxRear;

                            if (auxRearIndex >= 0 && auxRearIndex < State.NrOfNeedles && IsAuxReceiveAction(needleActionFront[auxRearIndex]))
                            {
                                metaData = new YcBindingMetaData { onRearBed = false, needlePos = auxRearIndex, rightOfNeedle = rightOfNeedle, bindingPosMovedByTransfer = true };
                                bindingDict[colorId] = metaData;
                            }
                        }
                        else if (metaData.onRearBed)
                        {

                            int frontIndex = metaData.needlePos;
                            int rearIndex = frontIndex + fwdRackingRear;

                            if (IsMainDeliverAction(needleActionRear[frontIndex]))
                            {
                                if (rearIndex >= 0 && rearIndex < State.NrOfNeedles && needleAllocationRear[frontIndex] != 0)
                                {
                                    metaData = new YcBindingMetaData { onRearBed = false, needlePos = rearIndex, rightOfNeedle = rightOfNeedle, bindingPosMovedByTransfer = true };
                                    bindingDict[colorId] = metaData;
                                }
                            }
                            else if (IsAuxDeliverAction(needleActionRear[frontIndex]))
                            {
                                int auxFrontIndex = rearIndex - fwdRackingAuxFront;
                                if (auxFrontIndex >= 0 && auxFrontIndex < State.NrOfNeedles && needleAllocationRear[frontIndex] != 0)
                                {
                                    metaData = new YcBindingMetaData { onAuxFrontBed = true, needlePos = auxFrontIndex, rightOfNeedle = rightOfNeedle, bindingPosMovedByTransfer = true };
                                    bindingDict[colorId] = metaData;
                                }
                            }
                        }
                        else
                        {
                            int rearIndex = metaData.needlePos;
                            int frontIndex = rearIndex - fwdRackingRear;

                            if (IsMainDeliverAction(needleActionFront[rearIndex]))
                            {
                                if (frontIndex >= 0 && frontIndex < State.NrOfNeedles && needleAllocationFront[rearIndex] != 0)
                                {
                                    metaData = new YcBindingMetaData { onRearBed = true, needlePos = frontIndex, rightOfNeedle = rightOfNeedle, bindingPosMovedByTransfer = true };
                                    bindingDict[colorId] = metaData;
                                }
                            }
                            else if (IsAuxDeliverAction(needleActionFront[rearIndex]))
                            {
                                int auxRearIndex = rearIndex - fwdRackingAuxRear;
                                if (auxRearIndex >= 0 && auxRearIndex < State.NrOfNeedles && needleAllocationFront[rearIndex] != 0)
                                {
                                    metaData = new YcBindingMetaData { onAuxRearBed = true, needlePos = auxRearIndex, rightOfNeedle = rightOfNeedle, bindingPosMovedByTransfer = true };
                                    bindingDict[colorId] = metaData;
                                }
                            }
                        }
                    }
                }
            }
            }
            if (rowIndex == 0)
            {
                // Store the result immediately so that other components do not have to check the same thing.
                row.MetaData.SetCustomMetaData("BindingDict", new CustomMetaDataItem { Value = bindingDict });
                return;
            }

            //update position for auto spent yarn carriers
            foreach (var item in controlData.NotMovedYCs)
            {
                Key16 colorId = item.Key;
                uint lineNumber = item.Value;

                if (ycStateDict.ContainsKey(colorId) && lineNumber != int.MaxValue)
                {
                    YarnCarrierState ycState = ycStateDict[colorId].current;
                    if (!ycState.Raised)
                    {
                        if (!IsWeftYarnCarrier(colorId))
                        {
                            if (bindingDict.TryGetValue(colorId, out metaData))
                            {
                                var autoInserted = ycState.RowMoved.MetaData.GetCustomMetaData("IsInsertedByCollisionPrevention");
                                if (autoInserted == null || (bool)autoInserted.Value == false)
                                {
                                    int floatFrom = int.MinValue;
                                    int floatTo = int.MinValue;

                                    YcKickData kickData;
                                    if (ycKickMetaData != null && ycKickMetaData.TryGetValue(colorId, out kickData))
                                    {
                                        floatFrom = kickData.floatFrom;
                                        floatTo = kickData.floatTo;
                                    }

                                    var ycProperties = Order.TableYc[colorId];

                                    int ycNewNeedle = metaData.needlePos;
                                    int ycPosNeedle = converter.Nic32PositionToNeedle(ycState.AbsolutePosNic32, RoundingType.RoundCommercial);
                                    int ycMoveFrom = ycState.MoveFrom;
                                    int ycMoveTo = ycState.MoveTo;

                                    IRowData ycRow = ycState.RowMoved;
                                    Dictionary<Key16, YcBindingMetaData> ycBindingMetaData = (Dictionary<Key16, YcBindingMetaData>)ycRow.MetaData.GetCustomMetaData(CustomMetaDataKind_BindingDict_String)?.Value;
                                    if (ycBindingMetaData != null)
                                    {
                                        if (ycBindingMetaData[colorId].onRearBed)
                                        {
                                            var ycFwdRackingRear = ycRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value
                                                .GetValueOrDefault();
                                            int ycDiffRackedOvers = fwdRackingRear - ycFwdRackingRear;
                                            ycMoveFrom += ycDiffRackedOvers;
                                            ycMoveTo += ycDiffRackedOvers;
                                        }
                                        if (ycMoveTo != ycNewNeedle
                                            && (ycState.FirstRaisedNeedle == int.MinValue
                                                || (metaData.rightOfNeedle && ycNewNeedle < ycMoveTo)
                                                || (!metaData.rightOfNeedle && ycNewNeedle > ycMoveTo)))
                                        {
                                            if (ycPosNeedle > ycNewNeedle)
                                            {
                                                for (int i = ycPosNeedle; i > ycNewNeedle; i--)
                                                {
                                                    if (i >= floatFrom && i <= floatTo)
                                                    {
                                                        continue;
                                                    }

                                                    if (ycState.LeftToRight)
                                                    {
                                                        if (i < ycMoveFrom)
                                                            continue;

                                                        if (i > ycMoveTo)
                                                            continue;
                                                    }
                                                    else
                                                    {
                                                        if (i > ycMoveFrom || i < ycMoveTo)
                                                            continue;
                                                    }

                                                    int p = i - fwdRackingRear;

                                                    if (p >= 0 && p < State.NrOfNeedles)
                                                    {
                                                        if (IsKnittingAction(needleActionRear[p]))
                                                        { //Change yarn carrier bindingPos from FEB to REB (knitting action) and break
                                                            bool otherYcInRange = false;
                                                            foreach (var tmpYc in controlData)
                                                            {
                                                                var tmpColorId = tmpYc.YcColorKey;

                                                                if (ycStateDict[tmpColorId].current.LeftToRight == ycState.LeftToRight
                                                                    && i >= tmpYc.ColorPosLeftNeedle
                                                                    && i <= tmpYc.ColorPosRightNeedle
                                                                    && Order.TableYc[tmpColorId].Track < ycProperties.Track)
                                                                {
                                                                    otherYcInRange = true;
                                                                    break;
                                                                }
                                                            }
                                                            if (otherYcInRange)
                                                            {
                                                                YcBindingMetaData m = new YcBindingMetaData { needlePos = p, onRearBed = true, rightOfNeedle = metaData.rightOfNeedle };
                                                                bindingDict[colorId] = m;
                                                                break;
                                                            }
                                                        }
                                                        else if (IsDeliverAction(needleActionRear[p]) && (needleAllocationRear[p]) != 0)
                                                        { //Change yarn carrier bindingPos from FBB to FEB (deliver action) and break
                                                            YcBindingMetaData m = new YcBindingMetaData { needlePos = i, onRearBed = false, rightOfNeedle = ycState.LeftToRight, capturedByTransfer = true };
                                                            bindingDict[colorId] = m;
                                                            break;
                                                        }
                                                    }

                                                    if (i >= 0 && i < State.NrOfNeedles)
                                                    {
                                                        if (IsKnittingAction(needleActionFront[i]))
                                                        { //Change yarn carrier bindingPos from REB to FEB (knitting action) and break
                                                            bool otherYcInRange = false;
                                                            foreach (var tmpYc in controlData)
                                                            {
                                                                var tmpColorId = tmpYc.YcColorKey;

                                                                if (ycStateDict[tmpColorId].current.LeftToRight == ycState.LeftToRight
                                                                    && i >= tmpYc.ColorPosLeftNeedle
                                                                    && i <= tmpYc.ColorPosRightNeedle
                                                                    && Order.TableYc[tmpColorId].Track > ycProperties.Track)
                                                                {
                                                                    otherYcInRange = true;
                                                                    break;
                                                                }
                                                            }
                                                            if (!otherYcInRange)
                                                                continue;

                                                            YcBindingMetaData m = new YcBindingMetaData { needlePos = i, onRearBed = false, rightOfNeedle = metaData.rightOfNeedle };
                                                            bindingDict[colorId] = m;
                                                            break;
                                                        }
                                                        else if (IsDeliverAction(needleActionFront[i]) && (needleAllocationFront[i]) != 0)
                                                        {
                                                            //Change yarn carrier bindingPos from FBB to FEB (deliver action) and break
                                                            YcBindingMetaData m = new YcBindingMetaData { needlePos = p, onRearBed = true, rightOfNeedle = ycState.LeftToRight, capturedByTransfer = true };
                                                            bindingDict[colorId] = m;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                for (int i = ycPosNeedle; i < ycNewNeedle; i++)
                                                {
                                                    if (i >= floatFrom && i <= floatTo)
                                                    {
                                                        continue;
                                                    }

                                                    if (ycState.LeftToRight)
                                                    {
                                                        if (i < ycMoveFrom)
                                                            continue;

                                                        if (i > ycMoveTo)
                                                            continue;
                                                    }
                                                    else
                                                    {
                                                        if (i > ycMoveFrom || i < ycMoveTo)
                                                            continue;
                                                    }

                                                    int p = i - fwdRackingRear;

                                                    if (i >= 0 && i < State.NrOfNeedles)
                                                    {
                                                        // Change yarn carrier from FBB to FEB
                                                        if (IsKnittingAction(needleActionFront[i]))
                                                        { //Change yarn carrier bindingPos to + FEB (knitting action direction)
                                                            bool otherYcInRange = false;
                                                            foreach (var tmpYc in controlData)
                                                            {
                                                                var tmpColorId = tmpYc.YcColorKey;

                                                                if (ycStateDict[tmpColorId].current.LeftToRight == ycState.LeftToRight
                                                                    && i >= tmpYc.ColorPosLeftNeedle
                                                                    && i <= tmpYc.ColorPosRightNeedle
                                                                    && Order.TableYc[tmpColorId].Track > ycProperties.Track)
                                                                {
                                                                    otherYcInRange = true;
                                                                    break;
                                                                }
                                                            }
                                                            if (otherYcInRange)
                                                            {
                                                                YcBindingMetaData m = new YcBindingMetaData { needlePos = i, onRearBed = false, rightOfNeedle = metaData.rightOfNeedle };
                                                                bindingDict[colorId] = m;
                                                                break;
                                                            }
                                                        }
                                                        else if (IsDeliverAction(needleActionFront[i]) && (needleAllocationFront[i]) != 0)
                                                        { //Change yarn carrier bindingPos from REB to FEB (deliver action) and break
                                                            YcBindingMetaData m = new YcBindingMetaData { needlePos = p, onRearBed = true, rightOfNeedle = ycState.LeftToRight, capturedByTransfer = true };
                                                            bindingDict[colorId] = m;
                                                            break;
                                                        }
                                                    }

                                                    if (p >= 0 && p < State.NrOfNeedles)
                                                    {
                                                        // we only have to check position if new position is on rear bed
                                                        if (IsKnittingAction(needleActionRear[p]))
                                                        {
                                                            //Change yarn carrier bindingPos to + REB (knitting action direction)
                                                            bool otherYcInRange = false;
                                                            foreach (var tmpYc in controlData)
                                                            {
                                                                var tmpColorId = tmpYc.YcColorKey;

                                                                if (ycStateDict[tmpColorId].current.LeftToRight == ycState.LeftToRight
                                                                    && i >= tmpYc.ColorPosLeftNeedle
                                                                    && i <= tmpYc.ColorPosRightNeedle
                                                                    && Order.TableYc[tmpColorId].Track < ycProperties.Track)
                                                                {
                                                                    otherYcInRange = true;
                                                                    break;
                                                                }
                                                            }
                                                            if (!otherYcInRange)
                                                                continue;

                                                            YcBindingMetaData m = new YcBindingMetaData { needlePos = p, onRearBed = true, rightOfNeedle = metaData.rightOfNeedle };
                                                            bindingDict[colorId] = m;
                                                            break;
                                                        }
                                                        else if (IsDeliverAction(needleActionRear[p]) && (needleAllocationRear[p]) != 0)
                                                        {
                                                            //Change yarn carrier bindingPos from FEB to FBB (deliver action) and break
                                                            YcBindingMetaData m = new YcBindingMetaData { needlePos = i, onRearBed = false, rightOfNeedle = ycState.LeftToRight, capturedByTransfer = true };
                                                            bindingDict[colorId] = m;
                                                            break;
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

            // Store the result immediately so that other components do not have to check the same thing.
            row.MetaData.SetCustomMetaData("BindingDict", new CustomMetaDataItem { Value = bindingDict });
            return;
        }

        private bool IsWeftYarnCarrier(Key16 colorId)
        {
            ITableItemRefYc yarnCarrierProps = Order.TableYc[colorId];
            if (yarnCarrierProps.YarnCarrierType == YcType.AutarcWarp1Inch || yarnCarrierProps.YarnCarrierType == YcType.AutarcWarp2Inch || yarnCarrierProps.YarnCarrierType == YcType.AutarcWarpHole)
            {
                return true;
            }
            else
                return false;
        }
        #endregion

        #region CheckYcCollision
        private bool RangesOverlap(int range1Left, int range1Right, int range2Left, int range2Right)
        {
            if (range1Left >= range2Left && range1Left <= range2Right)
            {
                return true;
            }
            if (range1Right >= range2Left && range1Right <= range2Right)
            {
                return true;
            }
            if (range1Left <= range2Left && range1Right >= range2Right)
            {
                return true;
            }
            return false;
        }        
                        
        public bool IsYcInsidePresserFootRange(Key16 colorIdMoved, Key16 colorIdComp, out int additionalDistance)
        {
            YarnCarrierState ycState = ycStateDict[colorIdMoved].current;
            YarnCarrierState ycStateComp = ycStateDict[colorIdComp].current;

            if (!ycState.IsWeavePresserFootActive && !ycState.IsKnitInPresserFootActive)
            {
                additionalDistance = 0;
                return false;
            }

            bool isSameYc = colorIdMoved.Key == colorIdComp.Key;

            if (ycState.RowMoved.RowIndex == ycStateComp.RowMoved.RowIndex)
            {
                ycStateComp = ycStateDict[colorIdComp].prev;
            }

            var machineData = State.FindMachineData();
            var attrib = machineData.Attrib;
            int trackGroup = shared.GetTrackGroupIndex(basePosDict[colorIdComp].Track, attrib.TrackYcConfig.TrackCount);
            CombinedPresserFootRanges presserFootRangeMoving = new CombinedPresserFootRanges(ycStateDict[colorIdMoved].current.WPresserFootRanges[trackGroup]);

            if (colorIdMoved.Key == colorIdComp.Key)
            {
                if (ycState.IsInlayThread == true)
                {
                    // Intarsia moves are handled by the intarsia check alone but we dont have to check for same yarn carrier moving.
                    // Yarn carrier will be outside presser foot alway. Any colltion will be detected and solved with intarsia checks.
                    additionalDistance = 0;
                    return false;
                }
                ycStateComp = new YarnCarrierState();
                ycStateDict[colorIdComp].prev.CopyTo(ycStateComp);
                ycStateComp.AbsolutePosNic32 = ycState.AbsoluteStartPosNic32;

                if (IsMovingYcInsidePresserFootRange(presserFootRangeMoving, ycStateComp, out additionalDistance, isSameYc))
                {
                    return true;
                }
                // fallthru to also check parking range on the moving yarn carrier
            }
            else
            {
                /* Border info changes and no comb or knitin yet. Then we should check the current border only. As the previous one might
                 * eventually have been overlong and the current yarn carrier is checked agains its wrong possition.
                 */
                if (ycState.IsWeavePresserFootActive)
                {
                    if (ycStateComp.Swiveled == true)
                    {
                        if (ycState.LeftToRight)
                        {
                            presserFootRangeMoving.Parking.LeftRangeEndNic32 -= sharedData.OffsetBeforeRefPointSwiveledNic32;
                            presserFootRangeMoving.Parking.RightRangeBeginNic32 += sharedData.OffsetAfterRefPointSwiveledNic32;
                        }
                        else
                        {
                            presserFootRangeMoving.Parking.LeftRangeEndNic32 -= sharedData.OffsetAfterRefPointSwiveledNic32;
                            presserFootRangeMoving.Parking.RightRangeBeginNic32 += sharedData.OffsetBeforeRefPointSwiveledNic32;
                        }
                    }
                    else
                    {
                        if (ycState.LeftToRight)
                        {
                            presserFootRangeMoving.Parking.LeftRangeEndNic32 -= sharedData.OffsetBeforeRefPointNotSwiveledNic32;
                            presserFootRangeMoving.Parking.RightRangeBeginNic32 += sharedData.OffsetAfterRefPointNotSwiveledNic32;
                        }
                        else
                        {
                            presserFootRangeMoving.Parking.LeftRangeEndNic32 -= sharedData.OffsetAfterRefPointNotSwiveledNic32;
                            presserFootRangeMoving.Parking.RightRangeBeginNic32 += sharedData.OffsetBeforeRefPointNotSwiveledNic32;
                        }
                    }
                }

                if (IsParkingYcInsidePresserFootRange(presserFootRangeMoving, ycStateComp, out additionalDistance, isSameYc))
                {
                    return true;
                }
            }

            var presserFootRange = ycStateDict[colorIdMoved].current.EPresserFootRanges[trackGroup];
            return IsParkingYcInsidePresserFootRange(presserFootRange, ycStateComp, out additionalDistance, isSameYc);
        }

        public bool IsParkingYcInsidePresserFootRange(CombinedPresserFootRanges presserFootRange, YarnCarrierState ycComp, out int additionalDistance, bool isSameYc = false)
        {
            additionalDistance = 0;
            return IsYcInsidePresserFootRange(presserFootRange.Parking, presserFootRange.LeftPresserFootRangeValid, presserFootRange.RightPresserFootRangeValid, ycComp, out additionalDistance, isSameYc);
        }

        public bool IsMovingYcInsidePresserFootRange(CombinedPresserFootRanges presserFootRange, YarnCarrierState ycComp, out int additionalDistance, bool isSameYc = false)
        {
            additionalDistance = 0;
            return IsYcInsidePresserFootRange(presserFootRange.Moving, presserFootRange.LeftPresserFootRangeValid, presserFootRange.RightPresserFootRangeValid, ycComp, out additionalDistance, isSameYc);
        }

        public bool IsMovingInlayYcInsidePresserFootRange(CombinedPresserFootRanges presserFootRange, YarnCarrierState ycComp, out int additionalDistance, bool isSameYc = false)
        {
            additionalDistance = 0;
            return IsYcInsidePresserFootRange(presserFootRange.MovingInlay, presserFootRange.LeftPresserFootRangeValid, presserFootRange.RightPresserFootRangeValid, ycComp, out additionalDistance, isSameYc);
        }

        public bool IsYcInsidePresserFootRange(PresserFootRanges presserFootRange, bool leftPresserFootRangeValid, bool rightPresserFootRangeValid, YarnCarrierState ycComp, out int additionalDistance, bool isSameYc = false)
        {
            bool result = false;
            additionalDistance = 0;

            // move in checking algorithm to when b is known to be raised
            if (ycComp.Raised)
                return false;

            if (ycComp.LeftToRight)
            {
                // when yc that is moved is right of comp there can only be a overlap and thereby and collision
                // when the movement is left -> right

                if (leftPresserFootRangeValid && ycComp.AbsolutePosNic32 >= presserFootRange.LeftRangeBeginNic32 && ycComp.AbsolutePosNic32 <= presserFootRange.LeftRangeEndNic32)
                {
                    result = true;

                    if (isSameYc)
                    {
                        // if the same yarn carrier moves we are only interested in collisions when
                        // the yc exits presser foot range
                        double additionalDist = presserFootRange.LeftRangeEndNic32 - ycComp.AbsolutePosNic32;

                        if (additionalDist > 0)
                        {
                            additionalDistance = Math.Max(Converter.Nic32RangeToNeedle(additionalDist, RoundingType.RoundUp), 1);
                            return true;
                        }
                    }
                    else
                    {
                        additionalDistance = -1;
                    }
                }
                else if (rightPresserFootRangeValid && ycComp.AbsolutePosNic32 >= presserFootRange.RightRangeBeginNic32 && ycComp.AbsolutePosNic32 <= presserFootRange.RightRangeEndNic32)
                {
                    double additionalDist = presserFootRange.RightRangeEndNic32 - ycComp.AbsolutePosNic32;

                    if (additionalDist > 0)
                    {
                        additionalDistance = Math.Max(Converter.Nic32RangeToNeedle(additionalDist, RoundingType.RoundUp), 1);
                        return true;
                    }
                }
            }
            else
            {
                // when yc that is moved is left of comp there can only be a overlap and thereby and collision
                // when the movement is right -> left
                if (leftPresserFootRangeValid && ycComp.AbsolutePosNic32 >= presserFootRange.LeftRangeBeginNic32 && ycComp.AbsolutePosNic32 <= presserFootRange.LeftRangeEndNic32)
                {
                    // check if other yc position is inside move range of moving yc               
                    double additionalDist = ycComp.AbsolutePosNic32 - presserFootRange.LeftRangeBeginNic32;

                    if (additionalDist > 0)
                    {
                        additionalDistance = Math.Max(Converter.Nic32RangeToNeedle(additionalDist, RoundingType.RoundUp), 1);
                        return true;
                    }
                }
                else if (rightPresserFootRangeValid && ycComp.AbsolutePosNic32 >= presserFootRange.RightRangeBeginNic32 && ycComp.AbsolutePosNic32 <= presserFootRange.RightRangeEndNic32)
                {
                    result = true;

                    if (isSameYc)
                    {
                        // if the same yarn carrier moves we are only interested in collisions when
                        // the yc exits presser foot range
                        double additionalDist = ycComp.AbsolutePosNic32 - presserFootRange.RightRangeBeginNic32;

                        if (additionalDist > 0)
                        {
                            additionalDistance = Math.Max(Converter.Nic32RangeToNeedle(additionalDist, RoundingType.RoundUp), 1);
                            return true;
                        }
                    }
                    else
                    {
                        additionalDistance = -1;
                    }
                }
            }

            return result;
        }

        #region adjust presser foot ranges
        public void AdjustPresserFootRanges(ref CombinedPresserFootRanges pfr, bool leftToRight, PresserFootTypeKind type)
        {
            AdjustPresserFootRanges(ref pfr.Parking, leftToRight, type);
            AdjustPresserFootRanges(ref pfr.Moving, leftToRight, type);
            AdjustPresserFootRanges(ref pfr.MovingInlay, leftToRight, type);
        }

        public void AdjustPresserFootRanges(ref PresserFootRanges pfr, bool leftToRight, PresserFootTypeKind type)
        {
            if (type == 0)
                return;

            double deltaA;
            double deltaB;

            if (type == PresserFootTypeKind.Type3AB)
            {
                // Deltas are scaled by 32/25.4. For example, 2.54 becomes 3.2. The type with both
                // deflectors takes the larger DeltaA and the smaller DeltaB of the two side types,
                // so its range is the widest of both.
                deltaA = availablePresserFootTypes[PresserFootTypeId.Type_AbweiserLinks].DeltaA * 32 / 25.4;
                deltaB = availablePresserFootTypes[PresserFootTypeId.Type_AbweiserLinks].DeltaB * 32 / 25.4;
                deltaA = Math.Max(deltaA, availablePresserFootTypes[PresserFootTypeId.Type_AbweiserRechts].DeltaA * 32 / 25.4);
                deltaB = Math.Min(deltaB, availablePresserFootTypes[PresserFootTypeId.Type_AbweiserRechts].DeltaB * 32 / 25.4);
            }
            else
            {
                deltaA = availablePresserFootTypes[new PresserFootTypeConversion().ConvertEnumToPresserFootTypeId(type)].DeltaA * 32 / 25.4;
                deltaB = availablePresserFootTypes[new PresserFootTypeConversion().ConvertEnumToPresserFootTypeId(type)].DeltaB * 32 / 25.4;
            }

            pfr.LeftRangeBeginNic32 -= (int)Math.Ceiling(deltaA - deltaB);
            pfr.RightRangeEndNic32 += (int)Math.Ceiling(deltaA - deltaB);
        }
        #endregion
        #endregion

        #region IsInlayThread
        public bool IsInlayThread(IRowData row, Key16 ycPlatingColorKey, Key16 ycColor, bool leftToRight, CollectedYC currentYC, out bool isQsInlayThread, out int engagingWidthLeft, out int engagingWidthRight)
        {
            var tableYpi = PatternProject.TableYpi;

            bool hasEngagingWidthData = false;

            isQsInlayThread = false;
            engagingWidthLeft = 0;
            engagingWidthRight = 0;

            var ycPlatingInstruction = row.GetOrDefault<IControlDataYpi>(ControlDataKind.Ypi);

            if (false /* ycPlatingInstruction.YpiInstruction == YpiInstructionKind.InlayOnYpiWithCutter ||
                ycPlatingInstruction.YpiInstruction == YpiInstructionKind.InlayOnYpiWithoutCutter ||
                ycPlatingInstruction.YpiInstruction == YpiInstructionKind.InlayMachineSettingsOnYpiWithCutter ||
                ycPlatingInstruction.YpiInstruction == YpiInstructionKind.InlayMachineSettingsOnYpiWithoutCutter ||
                ycPlatingInstruction.YpiInstruction == YpiInstructionKind.InlayCrossingOnYpiWithCutter: other version */)
            {
                return true;
            }

            if (false /* ycPlatingInstruction.YpiInstruction == YpiInstructionKind.YpiSelectionMachine: other version */)
            {
                var ycPlatingKey = ycPlatingInstruction.Key;
                if (ycPlatingKey.HasValue && ycPlatingKey.Value.Key != Key16.Empty.Key)
                {
                    var itemYpi = tableYpi[ycPlatingKey.Value];

                    engagingWidthLeft = itemYpi.GetEngagingWidthLeft(this.SinglePattern);
                    engagingWidthRight = itemYpi.GetEngagingWidthRight(this.SinglePattern);
                    hasEngagingWidthData = true;

                    if (leftToRight && (engagingWidthRight + currentYC.InsertPositionOffset) < (-2380 / 5))
                    {
                        return true;
                    }
                    if (!leftToRight && (engagingWidthLeft + currentYC.InsertPositionOffset) < (-2380 / 5))
                    {
                        return true;
                    }
                }
            }

            if (ycPlatingColorKey.GetTableColorType() == TableColorTypes.PlatingYcColor)
            {
                var platingYc = Order.TablePlatingYarnCarrier[ycPlatingColorKey];
                int ycIndex = platingYc.YcColorKeys.ToList().IndexOf(ycColor);
                var platingItem = platingYc.GetColorAndYpiKey(ycIndex);
                var ycYpiKey = platingItem.Item2;				// Key16.Empty (0) if no QS item defined

                var weftYarnFlag = platingYc.GetColorAndWeftYarnFlags(ycIndex).Item2;
                if (/* weftYarnFlag == WeftYarnFlags.InlayCrossingOnCutter ||
                    weftYarnFlag == WeftYarnFlags.InlayOnCutter ||
                    weftYarnFlag == WeftYarnFlags.InlayOnMachineSettings ||
                    weftYarnFlag == WeftYarnFlags.InlayOnNotCutter || (other version) */
                    weftYarnFlag == WeftYarnFlags.Qs
                    /* || weftYarnFlag == WeftYarnFlags.QSInlayElastiPrint (other version) */)
                {
                    isQsInlayThread = weftYarnFlag == WeftYarnFlags.Qs;

                    return !isQsInlayThread;
                /*
                * VisionUAT #851
                * As of now QS_INLAY is not supported. The aux device has to be setup manually.
                * Due to this QS_INLAY is not trated as a move. CPSV-22817
                */
                /*
                * CPSVision #36668 / VisionUBN #824
                * In here we check if new Metadata for right and left engage width are set and if they are valid.
                * So we can determine if we should overwrite the insert pos.
                */
                }
                else if (ycYpiKey.Key != Key16.Empty.Key)
                {
                    if (!hasEngagingWidthData)
                    {
                        var itemYpi = tableYpi[ycYpiKey];

                        engagingWidthLeft = itemYpi.GetEngagingWidthLeft(this.SinglePattern);
                        engagingWidthRight = itemYpi.GetEngagingWidthRight(this.SinglePattern);

                        if (leftToRight && (engagingWidthRight + currentYC.InsertPositionOffset) < (-2380 / 5))
                        {
                            return true;
                        }
                        if (!leftToRight && (engagingWidthLeft + currentYC.InsertPositionOffset) < (-2380 / 5))
                        {
                            return true;
                        }
                    }
                }
            }

            if (currentYC.InsertPositionOffset < (-2380 / 5))
            {
                return true;
            }

            if (false /* row.GetOrDefault<IControlDataLockRearrangeRow>(ControlDataKind.LockRearrangeRow).LockInstruction.GetValueOrDefault() ==
                    LockInstructionKind.BlockFormationAndKickInFKM630: other version */)
            {
                return true;
            }

            return false;
        }
        #endregion

        private string YcColorToName(Key16 colorId)
        {
            ITableItemRefYc tmpYcProps = Order.TableYc[colorId];
            return tmpYcProps.Track + tmpYcProps.BasePosition.ToString() + "(" + colorId.Key.ToString() + ")";
        }
        public bool IsDeliverAction(NeedleActionId needleAction)
        {
            switch (needleAction)
            {
                // case NeedleActionId.StandardDeliverMainFrontKnit: (other version)
                // case NeedleActionId.StandardDeliverMainRearKnit: (other version)
                // case NeedleActionId.StandardBoldFrontKnit: (other version)
                // case NeedleActionId.StandardBoldRearKnit: (other version)
                // case NeedleActionId.StandardDeliverMainAndTuckSliderRear: (other version)
                    // return true;
            }
            return false;
        }

        private void CalculateCumulatedFloats(YarnCarrierState ycState)
        {
            IRowData row = ycState.RowMoved;
            row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out var needleActionFront);
            row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out var needleActionRear);
            int offsetRear = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value.GetValueOrDefault();

            int needleCount = State.NrOfNeedles;

            if (ycState.InClamp)
            {
                ycState.CumulatedFloatRangeLeft = int.MinValue;
                ycState.CumulatedFloatRangeRight = int.MinValue;
                return;
            }

            int rangeLeft = int.MinValue;
            int rangeRight = int.MinValue;
            bool collectData = true;

            if (ycState.LeftToRight)
            {
                for (int i = ycState.MoveTo; i >= ycState.MoveFrom; i--)
                {
                    int j = i - offsetRear;

                    NeedleActionId needleActionMain = needleActionFront[i];
                    bool isSkipped;

                    if (false /* needleActionMain == NeedleActionId.StandardTuckRearTransferMainBCut
                        || needleActionMain == NeedleActionId.StandardTuckRearTransferMain: other version */)
                    {
                        isSkipped = true;
                    }
                    else
                    {
                        isSkipped = false;
                    }

                    if (isSkipped == false)
                    {
                        collectData = false;
                        break;
                    }

                    if (j >= 0 && j < needleCount)
                    {
                        NeedleActionId needleActionAux = needleActionRear[j];

                        if (false /* needleActionAux == NeedleActionId.StandardTuckRearTransferMainBCut
                            || needleActionAux == NeedleActionId.StandardTuckRearTransferAux: other version */)
                        {
                            isSkipped = true;
                        }
                        else
                        {
                            isSkipped = false;
                        }

                        if (isSkipped == false)
                        {
                            collectData = false;
                            break;
                        }
                    }


                    if (i == ycState.MoveTo)
                    {
                        rangeLeft = rangeRight = i;
                    }
                    else
                    {
                        rangeLeft = i;
                    }
                }
            }
            else
            {
                for (int i = ycState.MoveTo; i <= ycState.MoveFrom; i++)
                {
                    int j = i - offsetRear;

                    NeedleActionId needleActionMain = needleActionFront[i];
                    bool isSkipped;

                    if (false /* needleActionMain == NeedleActionId.StandardTuckRearTransferMainBCut || needleActionMain == NeedleActionId.StandardTuckRearTransferMain: other version */)
                    {
                        isSkipped = true;
                    }
                    else
                    {
                        isSkipped = false;
                    }

                    if (isSkipped == false)
                    {
                        collectData = false;
                        break;
                    }

                    if (j >= 0 && j < needleCount)
                    {
                        NeedleActionId needleActionAux = needleActionRear[j];

                        if (false /* needleActionAux == NeedleActionId.StandardTuckRearTransferMainBCut || needleActionAux == NeedleActionId.StandardTuckRearTransferAux: other version */)
                        {
                            isSkipped = true;
                        }
                        else
                        {
                            isSkipped = false;
                        }

                        if (isSkipped == false)
                        {
                            collectData = false;
                            break;
                        }
                    }

                    if (i == ycState.MoveTo)
                    {
                        rangeLeft = rangeRight = i;
                    }
                    else
                    {
                        rangeRight = i;
                    }
                }
            }

            if (collectData)
            {
                if (ycState.CumulatedFloatRangeLeft == int.MinValue)
                {
                    ycState.CumulatedFloatRangeLeft = rangeLeft;
                }
                else
                {
                    ycState.CumulatedFloatRangeLeft = Math.Min(ycState.CumulatedFloatRangeLeft, rangeLeft);
                }

                ycState.CumulatedFloatRangeRight = Math.Max(ycState.CumulatedFloatRangeRight, rangeRight);
            }
            else
            {
                ycState.CumulatedFloatRangeLeft = rangeLeft;
                ycState.CumulatedFloatRangeRight = rangeRight;
            }
        }
    }
}
