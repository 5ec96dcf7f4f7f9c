/*
 * Expands the KE references and the needle-action/colour runs in a pattern's rows into KA
 * arrangements that iKaCU keeps, then has iKaCU insert the matching KA rows back into the pattern.
 * Start resolves the source state and calls Expand. Expand first checks and indexes the KEs and
 * KAs (InitKENrVRowField), registers the global KA numbers (GetGlobalKaArr), copies KE technic
 * data over KE spans (Substitute) and then runs ExpandStructKAs. ExpandStructKAs makes a
 * registration pass over every row (CalculateModulsToKnittingArr) and an insertion pass over
 * iKaCU's work rows (GetAreaInfos, then InsertAreaInfos, then DoSetOffsets); form modules are
 * handled last. The passes share per-row buffer fields that GetArrayDatas must load first, and
 * TKA.XStart values that carry each lookup's result from one pass to the next.
 */
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using Phx.Extensions;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Holds all expansion state in instance fields that the steps below read and overwrite, so one
    /// instance runs one expansion at a time and the steps must run in the order Expand calls them.
    /// </summary>
    public class ProcessUnitExpandKa : ProcessUnitExpandedBase, IProcessUnitExpandKa
    {
        // The "no layer" of another version (KwLayer.Undefined): the per-file "no layer" mark.
        private const KwLayer NoLayer = (KwLayer)0xFE;

        /// <summary>
        /// Tracks whether a given KE visual row, or a given NA/colour key, has been found in one
        /// KA. GetKATKAList creates one TKA for each KA number with XStart -1.
        /// CalculateModulsToKnittingArr changes XStart to -2, -3 or -4, and
        /// CheckValidationOfAreaInfo replaces -2 with the real start position once that position is
        /// looked up.
        /// </summary>
        public class TKA
        {
            public Key16 KANr { set; get; }
            // XStart >   -1 : XStart      >= 0
            // XStart  = -1 : not checked  <  0
            // XStart  = -2 : YES          >= 0
            // XStart  = -3 : NO           <  0
            // XStart  = -4 : Annotation   >= 0
            public int XStart { set; get; }
            /// <summary>
            /// Set by CheckValidationOfAreaInfo from the left don't-care count of
            /// CalculateDontCareAreas; InsertAreaInfos uses it to shorten the repeat step and,
            /// negated, as OffsetMultipleInsert.
            /// </summary>
            public int DCares { set; get; }
            public int MinDCaresLeft { set; get; }
            public int MinDCaresRight { set; get; }
            /// <summary>
            /// For KE rows with a range-mark sequence, the span width plus the tile expansion width
            /// that this TKA stands for; TKAs for such rows are matched on this width. GetKATKAList
            /// sets it to -1.
            /// </summary>
            public int NewWidth { set; get; }
            // if true new entries for the width and column must be added
            public bool IsAddTmp { set; get; }
            public TKA()
            {
                
            }
        }

        /// <summary>
        /// Describes one run of needles in a row. The run is either a KE span (ModNr set) or an
        /// NA/colour span (KeyNaColor set, ModSizex 1). GetAreaInfos builds it,
        /// CheckValidationOfAreaInfo attaches the TKA and sets the type and counts, and
        /// InsertAreaInfos and DoSetOffsets use the result.
        /// </summary>
        public class AreaInfo
        {
            public IRowData Row { set; get; }
            /// <summary>
            /// First needle of the run. InsertAreaInfos moves it past the full repeats before it
            /// inserts the remainder, so its value changes after that call.
            /// </summary>
            public int PosTo { set; get; } = -1;
            /// <summary>
            /// Number of needles in the run. AdjustInsertAreaInfo replaces it with the search
            /// length for range-mark sequences.
            /// </summary>
            public int Length { set; get; }
            /// <summary>
            /// Non-zero only for NA/colour runs; it is the key that iKaCU.GetKeyByNasAndColors
            /// returns for the front/rear NAs and colours.
            /// </summary>
            public uint KeyNaColor { set; get; }
            public Key16 Color { set; get; }
            /// <summary>
            /// A reference into dictTKAVRowArrP or dictNaTKAArrP. XStart written through it is
            /// therefore seen by every other AreaInfo and pass that shares the same TKA.
            /// </summary>
            public TKA Tka;
            public KeKey16 ModNr { set; get; } = KeKey16.Empty;
            public JKey16 JacModNr { set; get; } = JKey16.Empty;
            public IKeData KeData { set; get; }
            /// <summary>
            /// Width of the module, or of its tile when the KE has tiles. Together with DontCares
            /// it gives the repeat step ModSizex - DontCares, for example 6 - 1 = 5 needles per
            /// repeat.
            /// </summary>
            public int ModSizex { set; get; }
            public int DontCares { set; get; }
            public byte StateMod { set; get; }
            /// <summary>
            /// The KE visual row: the needle's y offset plus KeData.VisualRowOffset. It indexes the
            /// per-KE TKA arrays.
            /// </summary>
            public int VRow { set; get; }
            /// <summary>
            /// KE x offset at the run's first needle, as returned by GetSpanLength.
            /// </summary>
            public ushort XOffset { set; get; }
            /// <summary>
            /// Needles left of the run that may be filled from the module's leading don't-cares;
            /// ExpansionR is the same for the right side. GetSpanLength computes both.
            /// </summary>
            public int ExpansionL { set; get; }
            public int ExpansionR { set; get; }
            public KeTile KeTile { set; get; }
            public int TileNumber { set; get; }
            public int VRowIndex { set; get; }
            /// <summary>
            /// Column of the first and of the last non-don't-care in the KE row, or -1 when not
            /// set; used to decide expansions and the remainder masking.
            /// </summary>
            public int FirstNoDontCare { set; get; } = -1;
            public int LastNoDontCare { set; get; } = -1;
            public bool HasVRowRangeMarkSequenz { get; set; }
            /// <summary>
            /// Search length for range-mark rows. It is passed by ref to IsModulInKnittingArr and
            /// later used as the replacement width in AdjustInsertAreaInfo.
            /// </summary>
            public int LenSearch;
            /// <summary>
            /// CheckValidationOfAreaInfo sets it from the kind of KA segment found. InsertAreaInfos
            /// uses it to choose which of its three passes handles the entry.
            /// </summary>
            public enum EAreaInfoType
            {
                eUndefinedInfo = 0,
                eColorVRowInfo = 1,
                eColorlessVRowInfo = 2,
                eColorNaInfo = 3,
                eColorlessNaInfo = 4,
                eUnnecessaryInfo = 5
            }
            public EAreaInfoType InfoType;
            /// <summary>
            /// True once CheckValidationOfAreaInfo has resolved the entry; only valid entries go
            /// into the three insertion lists.
            /// </summary>
            public bool IsValidInfo;
            /// <summary>
            /// nCount is the number of full repeats and nRest the leftover needles: Length 13 with
            /// step 5 gives nCount 2 and nRest 3.
            /// </summary>
            public int nCount;
            public int nRest;
            /// <summary>
            /// Pairs of colour and height for the KA segment; read to give NA/colour spans their
            /// height.
            /// </summary>
            public IReadOnlyList<Tuple<Key16, int>> ColorsHeightList;
            /// <summary>
            /// Cached first colour row of the segment behind this entry; -1 means it has not been
            /// computed yet.
            /// </summary>
            public int FirstColorRowIndexInSegment { get; set; } = -1;
            /// <summary>
            /// Height taken from the matching colour segment; InsertAreaInfos uses 1 when no match
            /// is found.
            /// </summary>
            public int nHeight = 0;
            public int ExpansionWidth { get; set; }
            /// <summary>
            /// Keeps AdjustInsertAreaInfo from replacing the KE data twice, because both
            /// CheckValidationOfAreaInfo and InsertAreaInfos call it for the same entry.
            /// </summary>
            public bool IsDoneAdjustInsertAreaInfo { get; set; }
            /// <summary>
            /// Set in KW mode when a widening form module that steps away from a row edge follows
            /// the run; passed on as IsStartDoubling.
            /// </summary>
            public bool isStartDoubling;
            public bool IsGlobalStartKA { get; set; }
            /// <summary>
            /// Set when InsertAreaInfos has moved the run's needles to another pattern row; passed
            /// on to CalculateInsertRows.
            /// </summary>
            public bool IsNoCaAndColorlessVRowInfoMoved { set; get; } = false;
        }

        /// <summary>
        /// When null at Start, State is used and stored here.
        /// </summary>
        public IStateDataBase StateDataBase { get; set; }
        public IModuleCollection ModuleCollection { get; set; }
        public IModuleArrangementCollection ModuleArrangementCollection { get; set; }

        private NeedleDataKind[] needleDataKinds;
        private NeedleDataKind needleDataKindsMa;
        // contain the first key of each start row
        private KeKey16[] keysStart;
        /// <summary>
        /// Snapshot of the source rows taken in InitKENrVRowField and indexed by row index in
        /// Substitute and CalculateModulsToKnittingArr.
        /// </summary>
        private IRowData[] srcIRowDatas;
        /// <summary>
        /// Filled by GetCountStartRow; GetGlobalKaArr hands its values in order to the global start
        /// KAs as MaxVisualRow.
        /// </summary>
        private List<int> vecRowStartKArr;
        private IKACreateUtil iKaCU;
        //matches  expanded modul key to matrix, number of tiles, matrix
        // [ ke.Key, vRowIndex ] returns number of cols per modul
        // [ ke.Key ]            returns null if modul contains only tiles
        private Dictionary<ushort, List<TKA>[]> dictTKAVRowArrP;
        // [ indexInColor ]      returns 1 if there is Color  in row 
        // [ indexInNA    ]      returns 1 if there is NA     in row
        // [ indexInColor ]      returns 2 if there is NA and Color in the "Row"
        // matches  expanded modul key to matrix, number of tiles, matrix for modul without color in matrix.
        private Dictionary<uint, List<TKA>> dictNaTKAArrP;
        // matches  expanded modul key to matrix, number of tiles, matrix
        // [ ke.Key ]            returns -1 if not checked
        // [ ke.Key ]            returns  0 if drawing module is not used as a module array
        // [ ke.Key ]            returns  1 if no other colors whithout NAs
        // [ ke.Key ]            returns  2 if column
        // [ ke.Key ]            returns  3 if other
        private Dictionary<ushort, int[]> dictModVRowI;
        // Make sure that insertRow is looked up at most once
        private Key16[] aKey16Fail;
        
        /// <summary>
        /// All KA keys followed by every global KA number. GetKATKAList builds one TKA per entry,
        /// so each TKA list covers every KA number.
        /// </summary>
        private List<Key16> arrListKey16s;
        
        /// <summary>
        /// KA numbering built by InitKENrVRowField: real KA keys stay below KaGlobal_1, the global
        /// KAs run from KaGlobal_1 up to KaGlobal_A1 - 1, and the global start KAs run from
        /// KaGlobal_A1 up to MaxKaNrSize - 1.
        /// </summary>
        private int MaxKaNrSize { get; set; }
        private int KaGlobal_1 { get; set; }
        /// <summary>
        /// The global KA currently in use while rows are scanned; CheckGlobalKa may move it to
        /// another global number.
        /// </summary>
        private int KaGlobal_X { get; set; }
        private int KaGlobal_A1 { get; set; }
        private int KaCountStart { get; set; }
        /// <summary>
        /// Copied from the source state's IsStateKw; turns on the form-module and layer handling.
        /// </summary>
        private bool IsKwMode { get; set; }

        /// <summary>
        /// Range stored by StartNew; InitKENrVRowField reads it to count the start rows.
        /// </summary>
        int fromRowIndex;
        int toRowIndex;
        //-----------------------------------------------------------------------------------
        // In the following attributes is access to Data of the Control
        //-----------------------------------------------------------------------------------
        INeedleDataKeKeyRw aKey16Nr;
        /// <summary>
        /// Writeable views for the row most recently loaded by GetArrayDatas; the internal buffers
        /// further down belong to the same row.
        /// </summary>
        INeedleDataKeOffsetXRw asXOffset;
        INeedleDataKeOffsetYRw asYOffset;
        INeedleDataNeedleActionFrontRw aNaFront;
        INeedleDataNeedleActionRearRw aNaRear;
        /// <summary>
        /// Loaded only in DoSetOffsets, and only when colours are to be cleared there.
        /// </summary>
        INeedleDataNeedleActionFrontRw xNaFront;
        INeedleDataNeedleActionRearRw xNaRear;
        INeedleDataColorIndexFrontRw aColorFront;
        INeedleDataColorIndexRearRw aColorRear;
        INeedleDataSymbolIdRw aSymbolId;
        INeedleDataJacquardKeyRw aJacquardKey;
    
        /// <summary>
        /// Supplies the default x/y offsets, which mark "no KE offset" throughout the scans.
        /// </summary>
        IDefaultNeedleData defaultNeedleData;
        /// <summary>
        /// Reset in InitKENrVRowField and set to the single row of the scratch module in
        /// ExpandStructKAs.
        /// </summary>
        IRowData tmpIRowData;
        
        //---------------------------------------------------------------------------------------
        // Backdoors for data Arrays of Controller
        //---------------------------------------------------------------------------------------
        KeKey16[] aKey16NrInternal;
        /// <summary>
        /// Raw per-needle buffers that the scan loops index directly by needle number.
        /// </summary>
        ushort[] asXOffsetInternal;
        ushort[] asYOffsetInternal;
        NeedleActionId[] aNaFrontInternal;
        NeedleActionId[] aNaRearInternal;
        Key16[] aColorFrontInternal;
        Key16[] aColorRearInternal;
        SymbolId[] aSymbolIdInternal;
        JKey16[] aJacquardKeyInternal;
        /// <summary>
        /// Per-needle layer, read only in KW mode to pick the layer for CalculateInsertRows.
        /// </summary>
        KwLayer[] aKwLayerInternal;
        // Memory for the Backdoors
        KeKey16[] aKey16FormModul;
        /// <summary>
        /// Filled only in KW mode together with the form-module keys, from the L1 set or the base
        /// set.
        /// </summary>
        FormFlags[] aFormFlags;
        //---------------------------------------------------
        // Storage
        //---------------------------------------------------
        bool hasFormModulesInRow; // Some changes are necessary if the row has form-modules
        /// <summary>
        /// Work rows that iKaCU returns after InitWorkData; the insertion pass walks these rather
        /// than srcIRowDatas.
        /// </summary>
        List<IRowData> listWorkMdvRow;
        /// <summary>
        /// Bounds of every needle scan; the shown code always sets them to the full needle range.
        /// </summary>
        int nFirstInsideCol;
        int nLastInsideCol;

        /// <summary>
        /// Run after expansion for states that are not KW.
        /// </summary>
        private IProcessUnitMoveSymbols iMoveSymbols;
        private IKEInsert iKe;
        /// <summary>
        /// Inserter used for rows whose racking control data reports IsVjaV; Substitute sets it to
        /// relative racking.
        /// </summary>
        private IKEInsert iKeRel;
        private IKAFromSelection iKAFromS;

        /// <summary>
        /// AreaInfos of the current row; cleared before each row is collected.
        /// </summary>
        private List<AreaInfo> areaInfos;
        /// <summary>
        /// Entries of type eColorVRowInfo for the current row, used to look up heights for NA
        /// spans.
        /// </summary>
        private List<AreaInfo> areaInfosColorVRow;
        /// <summary>
        /// Merged runs of NA entries with one colour, used only for height lookup.
        /// </summary>
        private List<AreaInfo> areaInfosSpans;
        // Debug only
        int isDebugReplaceAutomaticDataToValues = 0;

        /// <summary>
        /// Uses the name of the EKA message kind as the unit abbreviation.
        /// </summary>
        public override string UnitAbbreviation => EvidenceMessageKind.EKA.ToString();
        /// <summary>
        /// Entry point: resolves the state, expands every row, removes the form-module metadata,
        /// logs the elapsed time and, outside KW mode, moves the symbols.
        /// </summary>
        public override void Start()
        {
            // The single-pattern setting must reach iKaCU before any lookup runs.
            iKaCU.SinglePattern = SinglePattern;
            int fromRowIndexS, toRowIndexS;
            // Both branches cover all rows; the only difference is that a missing StateDataBase
            // falls back to State.
            if (StateDataBase == null)
            {
                StateDataBase = State;
                fromRowIndexS = 0;
                toRowIndexS = StateDataBase.NrOfRows - 1;
            }
            else
            {
                fromRowIndexS = 0;
                toRowIndexS = StateDataBase.NrOfRows - 1;
            }

            // start measurement
            var timer = DateTime.Now;
            // When expansion stops early nothing after this runs, so the metadata, the timing log
            // and the symbol move are all skipped.
            if (!StartNew(fromRowIndexS, toRowIndexS))
            {
                return;
            }
            //Remove
            var arrMetaDataModul = StateDataBase.MetaData.GetCustomMetaData("KaFormModulAttribute");
            // Removes the "KaFormModulAttribute" entry only when it is present.
            if (arrMetaDataModul != null)
            {
                StateDataBase.MetaData.RemoveCustomMetaData("KaFormModulAttribute");
            }

            // Wall-clock time between the two DateTime.Now readings, written to an attached
            // debugger under the category "CLOCK".
            var elapsedTime = DateTime.Now - timer;
            string strTime = "Total Time for Expand KA: " + elapsedTime.ToString() + " = " + elapsedTime.TotalMilliseconds.ToString() + "mSec\n";
            System.Diagnostics.Debugger.Log(0, "CLOCK", strTime);
            // The symbol move is skipped when State is null or is a KW state.
            if(State != null && !State.IsStateKw)
            {
                iMoveSymbols.Init(State);
                iMoveSymbols.Start();
            }
        }

        /// <summary>
        /// Stores the range in fields because InitKENrVRowField reads it, not the arguments.
        /// </summary>
        public bool StartNew(int fromRowIndexSI, int toRowIndexRI)
        {
            // Only the fields are set here; Expand gets the same values as arguments.
            fromRowIndex = fromRowIndexSI;
            toRowIndex = toRowIndexRI;
            // The returned value tells Start whether to continue.
            return Expand(fromRowIndex, toRowIndex);
        }
        /// <summary>
        /// Runs the steps in a fixed order: indexing, global KAs, substitution, structure modules,
        /// form modules and clean-up. It returns false only when InitKENrVRowField rejects the
        /// input, after that method has added its message.
        /// </summary>
        public bool Expand(int fromRowIndexEI, int toRowIndexEI)
        {
            //--------------------------------------------------------------------------------------------------------------------
            // Get all Informations from TC and from CA control what is required for EXpand KA
            //--------------------------------------------------------------------------------------------------------------------
            if (!InitKENrVRowField())
            {
                // Also reached for an invalid KE or a Jacquard symbol row; no row has been changed
                // by then.
                return false;
            }
            // Needs the number ranges that InitKENrVRowField computed.
            GetGlobalKaArr();
            //-------------------------------------------------------------
            // Collect All Technic Elements form Drawing Module Area
            //-------------------------------------------------------------
            Substitute(fromRowIndexEI, toRowIndexEI);
            // Reads the colours that the substitution step just wrote into the pattern rows.
            ExpandStructKAs(fromRowIndexEI, toRowIndexEI);
            // Debug switch: when it is 1, form modules and clean-up are skipped.
            if (1 == isDebugReplaceAutomaticDataToValues)
            {
                return true;
            }
            // Form modules are inserted only after all structure modules.
            ExpandFormKAs(fromRowIndexEI, toRowIndexEI);
            // Clean-up that iKaCU does over the same row range.
            iKaCU.ClearColorPositionsWithoutNaOrKe(fromRowIndexEI, toRowIndexEI);
            // Removes start rows that stayed empty.
            iKaCU.RemoveEmptyStartRows();

            // Marks the state as expanded; the null-conditional calls skip this when State or its
            // metadata is null.
            State?.MetaData?.SetCustomMetaData("IsExpandedKa",
            new CustomMetaDataItem { Value = true });

            // Forwards the errors that iKaCU collected to this unit's messages.
            AddMessage(iKaCU.KAUtilsErrorList);
            //-------------------------------------------------------------
            return true;
        }
        /// <summary>
        /// Expand Strukture Modules
        /// </summary>
        /// <param name="fromRowIndexEI"></param>
        /// <param name="toRowIndexEI"></param>
        public void ExpandStructKAs(int fromRowIndexEI, int toRowIndexEI)
        {
            // Builds a one-row scratch module as wide as the pattern, with undo off; its offset
            // buffers hold the new KE offsets for each row before DoSetOffsets copies them into
            // the row. Then the registration pass runs, and the insertion pass walks every work
            // row.
            var tmpKnCpRowEx = DependencyInjectionFactory.GetInstance<IModuleData>(ModuleTypes.Undefined /* other version: ModuleTypes.KECell */);
            int nxSize = StateDataBase.NrOfNeedles;
            // One row of nxSize needles, so every needle index used later fits the scratch
            // buffers.
            tmpKnCpRowEx.Create(nxSize, 1, default(KnittingTechnology) /* other version: KnittingTechnology.Unspecified */);
            tmpKnCpRowEx.StateData.IsUndoAbility = false;
           
            //------------------------
            // Temporary Row
            tmpIRowData = tmpKnCpRowEx.StateData.GetRowByIndex(0);
            // Scratch x/y offset buffers that DoSetOffsets refills with defaults for each row
            // group.
            var xXOffset = tmpIRowData.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
            var yYOffset = tmpIRowData.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
            // Per-needle marks that DoSetOffsets clears for each group; a needle marked 1 may have
            // its colours cleared there.
            byte[] multiGg = new byte[nxSize];

            // The work rows must be set up before GetListWorkUidRow is called.
            iKaCU.InitWorkData(fromRowIndexEI, toRowIndexEI);
            listWorkMdvRow = iKaCU.GetListWorkUidRow().ToList();
            //-------------------------------------------------------------
            // Collect All Technic Elements form Drawing Module Area
            //-------------------------------------------------------------
            CalculateModulsToKnittingArr(fromRowIndexEI, toRowIndexEI);
            // Both registration passes must finish before any row is inserted, because insertion
            // relies on the TKA states they set.
            CalculateFormModulsToKnittingArr(fromRowIndexEI, toRowIndexEI);

            if (1 == isDebugReplaceAutomaticDataToValues)
            {
                return;
            }

            // Checks and dumps the KAs after registration and before insertion.
            iKaCU.CheckDimensions();
            iKaCU.DumpKAs();

            // Starts global KA tracking again from the first global number.
            KaGlobal_X = KaGlobal_1;
            int tmpXCA = Key16.Empty.Key;
            int tmpXMA = Key16.Empty.Key;
            // -1 makes the first row always load its CA/MA data.
            int nOldVisRow = -1;
            bool isCAInRow = false;
            // Collects the rows that received inserted entries; DoSetOffsets clears their symbols.
            HashSet<IRowData> hasRowEntry = new HashSet<IRowData>();
            IKAArrangement iKARR = null;
            IModuleArrangementData iKA = null;
            bool hasNormalNaInRow = false;
            //do empty searches every time the visual row changes
            foreach (var r in listWorkMdvRow)
            {
                // Rows of one visual row share the same KA, so the lookup below runs only when the
                // visual row number changes.
                int nY = r.VisualRowNumber;
                hasRowEntry.Clear();
                if (nY != nOldVisRow)
                {
                    // Reset for each visual row and updated by GetAreaInfos for each row within
                    // it.
                    hasNormalNaInRow = false;
                    nOldVisRow = nY;
                    // A missing CA or MA control value counts as the empty key.
                    tmpXCA = r.GetOrDefault<IControlDataCA>(ControlDataKind.CA).Key?.Key ?? Key16.Empty.Key;
                    tmpXMA = r.GetOrDefault<IControlDataMa>(ControlDataKind.MA).Key?.Key ?? Key16.Empty.Key;
                    isCAInRow = 0 != tmpXCA;
                    // Rows without an MA entry use the global KA that iKaCU assigns to this visual
                    // row.
                    if (0 == tmpXMA)
                    {
                        tmpXMA = iKaCU.GetGlobalKnitArr(nY);
                    }
                    iKA = iKaCU.GetKnitArrOfNumber( tmpXMA );
                    iKARR = iKaCU.GetKnittingArrData( tmpXMA );
                }
                // Rows whose KA cannot be resolved are left unchanged.
                if (null == iKA || null == iKARR)
                {
                    continue;
                }
                // Non-global KAs whose metadata version is negative are skipped.
                if (!iKARR.IsGlobalKA && iKARR.KA.MetaData.ValidOfVersion < 0)
                {
                    continue;
                }
                // iKaCU works on this KA for all the per-row calls below.
                iKaCU.SetKnitRowArr(iKA);

                // Loads the row buffers that every later step of this iteration reads.
                if (!GetArrayDatas(r))
                {
                    continue;;
                }
                // True when any needle carries a Jacquard key; passed on as isJacquardRow, which
                // turns on special mode.
                bool isCheckForWhiteProblem = aJacquardKey?.Any(i => JKey16.Empty.Key != i.Key) ?? false;
                nFirstInsideCol = 0;
                nLastInsideCol = StateDataBase.NrOfNeedles - 1;

                // The reference row of the KA, given to PerformInsertFromKA as KnitRowReferenceKa.
                IRowData iKnitRwDRefArr = iKARR.GetKeRowInfoData(false)[iKARR.GetKnitRowReferenceId()].IRowData;
                // Built as 1 for knit rows, otherwise from 0x02 for transfer rows and 0x04 for
                // cast-off-loop-sink rows; passed on as StatePattern.
                byte ubState = 0;

                if (!r.IsKnitRow)
                {
                    // A row that is both a transfer row and a cast-off-loop-sink row gets 0x06.
                    ubState |= (byte)(r.IsTransferRow ? 0x02 : 0);
                    ubState |= (byte)(r.IsCastOffLoopSinkRow ? 0x04 : 0);
                    //--------------------------------------------------------------------
                    // Transfer-Row or Cast-Off-Loop-Sink Row
                    //--------------------------------------------------------------------
                    if (r.IsTransferRow && !r.IsCastOffLoopSinkRow && !MoreRowsInVisRow(nFirstInsideCol, nLastInsideCol, aKey16Nr, asYOffset))
                    {
                        // A transfer-only row whose KEs each cover one technic row, and that has
                        // no KE keys at all, only has stray colours removed and is not expanded.
                        if (aKey16Nr.Occurrences.All(m => KeKey16.Empty.Key == m.Key))
                        {
                            CheckForColorEntries(r, nFirstInsideCol, nLastInsideCol);
                            continue;
                        }
                    }

                    // The else branch catches a cast-off-loop-sink row that is not a transfer row
                    // and has no multi-row KE and no KE key; all other non-knit rows are searched
                    // like knit rows.
                    if (r.IsTransferRow || !r.IsCastOffLoopSinkRow || MoreRowsInVisRow(nFirstInsideCol, nLastInsideCol, aKey16Nr, asYOffset) || !aKey16Nr.Occurrences.All(m => KeKey16.Empty.Key == m.Key))
                    {
                        // Search for new modules
                    }
                    else
                    {
                        CheckForColorEntries(r, nFirstInsideCol, nLastInsideCol);
                        continue;
                    }
                }
                else
                {
                    // Knit rows always use state 1, whatever their transfer flags are.
                    ubState = 1;
                }

                // Collects this row's spans; the result carries hasNormalNaInRow on to the next
                // row of the same visual row.
                areaInfos.Clear();
                hasNormalNaInRow = GetAreaInfos(nxSize, r, isCAInRow, hasNormalNaInRow, true);
                // Classifies the spans and inserts KA rows for them; hasRowEntry gains every row
                // that received data.
                InsertAreaInfos(tmpXMA, iKA, isCAInRow, iKARR, r, tmpXCA, isCheckForWhiteProblem, ubState, iKnitRwDRefArr, yYOffset, xXOffset, ref hasRowEntry);
                // Rewrites the offsets of spans whose KE was not placed in the KA.
                DoSetOffsets(xXOffset, yYOffset, multiGg, nxSize, hasRowEntry);
            }
        }

        /// <summary>
        /// Loads the writeable views and internal buffers of every needle data kind the scans read
        /// into the shared fields. It returns false only for a null row, and in KW mode it also
        /// picks the form-module buffers that match the row's layer.
        /// </summary>
        private bool GetArrayDatas(IRowData r)
        {
            if(r == null) return false;
            aKey16Nr = r.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
            asXOffset = r.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
            asYOffset = r.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
            aNaFront = r.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
            aNaRear = r.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
            aColorFront = r.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
            aColorRear = r.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
            aSymbolId = r.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
            aJacquardKey = r.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetWriteable();

            // Directly access to Backdoors needed here
            r.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out aKey16NrInternal);
            r.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).TryGetInternalBuffer(out asXOffsetInternal);
            r.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).TryGetInternalBuffer(out asYOffsetInternal);
            r.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out aNaFrontInternal);
            r.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out aNaRearInternal);
            r.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out aColorFrontInternal);
            r.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out aColorRearInternal);
            r.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out aSymbolIdInternal);
            r.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).TryGetInternalBuffer(out aJacquardKeyInternal);
            r.GetOrDefault<INeedleDataRowLayer>(NeedleDataKind.RowLayer).TryGetInternalBuffer(out aKwLayerInternal);

            // Outside KW mode the form-module fields are not reloaded.
            if (! IsKwMode) return true;

            // A row without KW layer control data is treated as L0.
            KwLayer tmpL = r.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer)?.KnittingLayer ?? KwLayer.L0 /* other version: KwLayer.Background */;
            if (KwLayer.L1 /* other version: KwLayer.Uppermost (the L1 variants below) */ == tmpL )
            {
                r.GetOrDefault<INeedleDataFormModuleKeyL1>(NeedleDataKind.FormModuleKeyL1).TryGetInternalBuffer(out aKey16FormModul);
                r.GetOrDefault<INeedleDataFormFlagsL1>(NeedleDataKind.FormFlagsL1).TryGetInternalBuffer(out aFormFlags);
                // True when at least one needle of the chosen layer has a form-module key.
                hasFormModulesInRow = r.GetOrDefault<INeedleDataFormModuleKeyL1>(NeedleDataKind.FormModuleKeyL1).
                    GetWriteable().Occurrences.Any(i => i.Key != KeKey16.Empty.Key);
            }
            else
            {
                r.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).TryGetInternalBuffer(out aKey16FormModul);
                r.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).TryGetInternalBuffer(out aFormFlags);
                hasFormModulesInRow = r.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).
                                              GetWriteable().Occurrences.Any(i => i.Key != KeKey16.Empty.Key);
            }
            return true;
        }
        /// <summary>
        /// search similar elements in a specific row
        /// </summary>
        /// <param name="nSizex"> number of needles</param>
        /// <param name="iRow"> </param>
        /// <param name="isCAInRow"> true : there are Ca control datas in a row</param>
        /// <param name="hasNormalNaInRow">true : if one NA in the row is okay</param>
        /// <param name="isWithNaColor">true : if expanded modul have color</param>
        private bool GetAreaInfos(int nSizex, IRowData iRow, bool isCAInRow, bool hasNormalNaInRow, bool isWithNaColor)
        {
            // Scans the needles from left to right and adds one AreaInfo for each NA/colour run
            // and each KE span it can resolve. The index is moved past each accepted run. It
            // returns true as soon as any scanned needle is not a usable KE needle; otherwise it
            // returns the value passed in.
            ushort usYOffset = (ushort)defaultNeedleData.DefaultKeOffsetYValue;
            // The running offset and module key are the previous span's values; they are passed to
            // GetSpanLength as the "before" values, and every rejected needle resets them.
            ushort usXOffset = (ushort)defaultNeedleData.DefaultKeOffsetXValue;
            KeKey16 usModNr = KeKey16.Empty;
            
            // Whether the row has knitting, cast-off-loop-sinking and transfer NAs on either bed.
            bool isContainsNA = aNaFront.Occurrences.Any(i => NeedleActionIdExtensionInData.IsKnitting(i)) ||
                                aNaRear.Occurrences.Any(i => NeedleActionIdExtensionInData.IsKnitting(i));
            bool isContainsCOL =
                aNaFront.Occurrences.Any(i => NeedleActionIdExtensionInData.IsCastOffLoopSinking(i)) ||
                aNaRear.Occurrences.Any(i => NeedleActionIdExtensionInData.IsCastOffLoopSinking(i));
            
            bool isContainsT =
                aNaFront.Occurrences.Any(i => NeedleActionIdExtensionInData.IsTransfer(i)) ||
                aNaRear.Occurrences.Any(i => NeedleActionIdExtensionInData.IsTransfer(i));

            // if there are color without NAs   <=>  (isContainsNA == 0) && (isContainsCOL == 0) && (isContainsT == 0)
            bool checkOnColorsL = (isContainsNA && isContainsCOL) || (isContainsNA && isContainsT) || (isContainsCOL && isContainsT) || isWithNaColor;

            // The span handling moves nx inside the loop, so each accepted run is visited only
            // once.
            for (int nx = nFirstInsideCol; nx < nSizex && nx <= nLastInsideCol; nx++)
            {
                // search in a row for color w/o NA
                // single positions only
                bool checkOnColorsL2 = checkOnColorsL;

                // NA/colour candidates: no CA in the row, no symbol, KE or Jacquard key, and a
                // non-zero NA on both beds.
                if (checkOnColorsL2 &&
                    !isCAInRow &&                         // no CAs in the row
                    0 == aSymbolIdInternal[nx] &&         // no symbols
                    KeKey16.Empty.Key == aKey16NrInternal[nx].Key &&  // no KEs
                    JKey16.Empty.Key == aJacquardKeyInternal[nx].Key &&  // no JacKey Color
                    0 != aNaFrontInternal[nx] &&           // no  NA front
                    0 != aNaRearInternal[nx] &&           // no  NA rear
                    true /* other version: NeedleActionId.Hold != aNaFrontInternal[nx] */ && // no  NoLoop front
                    true /* other version: NeedleActionId.Hold != aNaRearInternal[nx] */ && // no  NoLoop rear
                    true /* other version: NeedleActionId.Won != aNaFrontInternal[nx] */ && // no   Won front
                    true /* other version: NeedleActionId.Won != aNaRearInternal[nx] */     // no   Won rear
                    )
                {
                    // At least one bed must carry an NA other than Not.
                    if (NeedleActionId.Not != aNaFrontInternal[nx] ||
                       NeedleActionId.Not != aNaRearInternal[nx])
                    {
                        // Counts the run of needles with the same NAs and colours and no symbol,
                        // KE or Jacquard key.
                        GetSpanLength(nx, out int nSpanLen);
                        if (0 < nSpanLen)
                        {
                            var naColorKeyId = iKaCU.GetKeyByNasAndColors(aNaFrontInternal[nx],
                                aNaRearInternal[nx], aColorFrontInternal[nx],
                                aColorRearInternal[nx], false);
                            // A key of 0 means iKaCU knows no KE for this NA/colour pair, so the
                            // run is skipped without an entry.
                            if (0 < naColorKeyId)
                            {
                                // At the moment we accept only transfers, loop Sinks or KAs with Color.
                                if (isWithNaColor && !isCAInRow || 
                                    NeedleActionIdExtensionInData.IsTransfer(aNaFrontInternal[nx]) ||
                                    NeedleActionIdExtensionInData.IsCastOffLoopSinking(aNaFrontInternal[nx]) ||
                                    NeedleActionIdExtensionInData.IsTransfer(aNaRearInternal[nx]) ||
                                    NeedleActionIdExtensionInData.IsCastOffLoopSinking(aNaRearInternal[nx]))
                                {
                                    // A missing KE for a known key resets the running values and
                                    // goes on to the next needle.
                                    var keDataNaColor = iKaCU.GetNaKeDataByKey(naColorKeyId);

                                    if (keDataNaColor == null)
                                    {
                                        usYOffset = (ushort)defaultNeedleData.DefaultKeOffsetYValue;
                                        usXOffset = (ushort)defaultNeedleData.DefaultKeOffsetXValue;
                                        usModNr = KeKey16.Empty;
                                        continue;
                                    }

                                    byte ubStateMod = 0;
                                    // ORs every state byte of the first visual row of the first
                                    // tile into one mask.
                                    keDataNaColor.KeVisualRowState[0][0].ForEach(i => ubStateMod |= i);

                                    areaInfos.Add(new AreaInfo()
                                    {
                                        Row = iRow, PosTo = nx, Length = nSpanLen, KeyNaColor = naColorKeyId,
                                        Color = iKaCU.GetColorByKey(naColorKeyId), KeData = keDataNaColor,  ModSizex = 1,
                                        StateMod = ubStateMod
                                    });
                                }
                            }

                            // Moves to the run's last needle, for example from 10 to 14 for a run
                            // of 5, so the loop's increment continues at 15.
                            nx += nSpanLen - 1;
                        }
                    }
                }

                // KE candidates: a symbol and a KE key, with no Jacquard key.
                if (0 != aSymbolIdInternal[nx] &&
                    KeKey16.Empty.Key != aKey16NrInternal[nx].Key &&
                    0 == aJacquardKeyInternal[nx].Key)
                {
                    // The key must index aKey16Fail, both offsets must differ from the defaults,
                    // and the key must not already be recorded as unresolvable.
                    if (aKey16NrInternal[nx].Key < iKaCU.MaxModNrSize &&
                        defaultNeedleData.DefaultKeOffsetXValue != asXOffsetInternal[nx] &&
                        defaultNeedleData.DefaultKeOffsetYValue != asYOffsetInternal[nx] &&
                        0 == aKey16Fail[aKey16NrInternal[nx].Key].Key)
                    {
                        var usModNrL = aKey16NrInternal[nx];
                        var usYOffsetL = asYOffsetInternal[nx];
                        IKeData keData = iKaCU.GetKeDataByKey((uint)usModNrL.Key);
                        // The key is recorded in aKey16Fail, so later needles with it skip the
                        // lookup.
                        if (null == keData)
                        {
                            aKey16Fail[usModNrL.Key].Key = usModNrL.Key;
                            usYOffset = (ushort)defaultNeedleData.DefaultKeOffsetYValue;
                            usXOffset = (ushort)defaultNeedleData.DefaultKeOffsetXValue;
                            usModNr = KeKey16.Empty;
                            continue;
                        }

                        KeTile keT = null;
                        int nAllWidth = keData.Width;

                        // convert Row Y to Tile and Matrix coordinations
                        int allVRowY = usYOffsetL + keData.VisualRowOffset;

                        bool hasVRowRangeMarkSequenz = false;
                        // For tiled KEs this maps the row to a tile and a row within it; the width
                        // then becomes the tile width ToNeedle - FromNeedle + 1.
                        if (keData.GetTileNumberAndVRowIndex(allVRowY, out int tileNr, out int vRowIndex))
                        {

                            // An out-of-range tile drops the needle.
                            if (tileNr < 0 || tileNr >= keData.NumberTiles)
                            {
                                usYOffset = (ushort)defaultNeedleData.DefaultKeOffsetYValue;
                                usXOffset = (ushort)defaultNeedleData.DefaultKeOffsetXValue;
                                usModNr = KeKey16.Empty;
                                continue;
                            }

                            keT = keData.KeTiles[tileNr];
                            nAllWidth = keT.ToNeedle - keT.FromNeedle + 1;
                            hasVRowRangeMarkSequenz = keData.VisualRowsIsRangeMark[tileNr][vRowIndex];
                        }
                        else
                        {
                            // A KE without tiles uses tile 0 and the visual row itself as the
                            // index.
                            tileNr = 0;
                            vRowIndex = allVRowY;
                        }

                        // Rows outside the KE's visual rows drop the needle.
                        if (vRowIndex >= keData.NumberVisualRows || vRowIndex < 0)
                        {
                            usYOffset = (ushort)defaultNeedleData.DefaultKeOffsetYValue;
                            usXOffset = (ushort)defaultNeedleData.DefaultKeOffsetXValue;
                            usModNr = KeKey16.Empty;
                            continue;
                        }

                        // Don't-care count, first and last non-don't-care come from the same tile
                        // row.
                        var nDCares = keData.VisualRowDontCares[tileNr][vRowIndex];

                        byte ubStateMod = 0;
                        keData.KeVisualRowState[tileNr][vRowIndex].ForEach(i => ubStateMod |= i);

                        int nx2 = nx;
                        int FirstNoDontCare = keData.VisualRowFirstNoDontCares[tileNr][vRowIndex];
                        int LastNoDontCare = keData.VisualRowLastNoDontCares[tileNr][vRowIndex];
                        int ExpansionL, ExpansionR, nSpanLen;

                        // Returns the run length and the KE x offset at nx. The previous span's y
                        // offset, x offset and module are passed so that ExpansionL is added only
                        // when this span differs from it.
                        GetSpanLength(
                            usYOffsetL, nx, usModNrL.Key, isCAInRow, nAllWidth, nDCares,
                            FirstNoDontCare, LastNoDontCare,
                            usYOffset, usXOffset, usModNr.Key, hasVRowRangeMarkSequenz,
                            out usXOffset, out nSpanLen, out ExpansionL, out ExpansionR);
                        // A zero length means the needle did not match its own key/offset pattern.
                        if (0 == nSpanLen)
                        {
                            usYOffset = (ushort)defaultNeedleData.DefaultKeOffsetYValue;
                            usXOffset = (ushort)defaultNeedleData.DefaultKeOffsetXValue;
                            usModNr = KeKey16.Empty;
                            continue;
                        }

                        //
                        // Fit for KW mode
                        bool isStartDoubling = false;
                        // KW doubling check, done only for start KEs in rows that contain form
                        // modules.
                        if (IsKwMode && hasFormModulesInRow && 
                            usModNrL.Key < keysStart.Length && KeKey16.Empty.Key != keysStart[usModNrL.Key].Key)
                        {
                            // first check the beginning of the row
                            int indexBef = nx > 0 ? nx - 1 : 0;
                            // indexBef is 0 when the run starts at needle 0 or 1; indexAft is the
                            // last needle when the run ends at one of the last two needles, for
                            // example at 98 or 99 with 100 needles.
                            int indexAft = nx + nSpanLen < nSizex ? nx + nSpanLen : nSizex - 1;

                            if (  0 == indexBef ||
                                 false /* other version: NeedleActionId.Won == aNaFrontInternal[indexBef] */ ||
                                 false /* other version: NeedleActionId.Won == aNaRearInternal[indexBef] */ )
                            {
                                // Searches right from the run start for the first form-module key;
                                // doubling is set only when that key is a widening form module
                                // stepping to the right.
                                for (int ii = nx; ii < nSizex && ii <= nLastInsideCol; ii++)
                                {
                                    if (false /* other version: NeedleActionId.Won == aNaFrontInternal[ii] || NeedleActionId.Won == aNaRearInternal[ii] */)
                                        break;
                                    if (KeKey16.Empty.Key != aKey16FormModul[ii].Key)
                                    {
                                        ModuleTypes eType = iKe.GetKnittingElementType(State.PatternProject.ModuleCollection, State, SinglePattern, aKey16FormModul[ii]);
                                        if (ModuleTypes.WideningFormModule /* other version: ModuleTypes.Increasing */ != eType ||
                                           ShapeSteppingDirection.ToRight != FormFlagsEncoder.GetNarrowingSteppingDirection(aFormFlags[ii]))
                                        {
                                            break;        
                                        }
                                        isStartDoubling = true;
                                        break;
                                    }
                                }
                            }

                            // check the end of a row 
                            if (nSizex - 1 == indexAft ||
                               false /* other version: NeedleActionId.Won == aNaFrontInternal[indexAft] */ ||
                               false /* other version: NeedleActionId.Won == aNaRearInternal[indexAft] */)
                            {
                                // Same check from the run end leftwards, for a widening form
                                // module stepping to the left.
                                for (int ii = nx + nSpanLen - 1; 0 <= ii && nFirstInsideCol <= ii; ii--)
                                {
                                    if (false /* other version: NeedleActionId.Won == aNaFrontInternal[ii] || NeedleActionId.Won == aNaRearInternal[ii] */)
                                        break;
                                    if (KeKey16.Empty.Key != aKey16FormModul[ii].Key)
                                    {
                                        ModuleTypes eType = iKe.GetKnittingElementType(State.PatternProject.ModuleCollection, State, SinglePattern, aKey16FormModul[ii]);
                                        if (ModuleTypes.WideningFormModule /* other version: ModuleTypes.Increasing */ != eType || 
                                            ShapeSteppingDirection.ToLeft != FormFlagsEncoder.GetNarrowingSteppingDirection(aFormFlags[ii]))
                                        {
                                            break;
                                        }
                                        isStartDoubling = true;
                                        break;
                                    }
                                }
                            }
                        }
                        // Fit for KW mode
                        //--------------------------------

                        // insert substituteModelsArea
                        Key16 nModuleColorKey = aColorFrontInternal[nx];
                        // The colour is taken from the first needle before nx moves to the run's
                        // last needle.
                        nx += nSpanLen - 1;

                        // A module made only of don't-cares would give a zero repeat step, so it
                        // is dropped.
                        if (nAllWidth - nDCares <= 0)
                        {
                            usYOffset = (ushort)defaultNeedleData.DefaultKeOffsetYValue;
                            usXOffset = (ushort)defaultNeedleData.DefaultKeOffsetXValue;
                            usModNr = KeKey16.Empty;
                            continue;
                        }

                        // Visual rows at or beyond iKaCU.MaxModSizey are dropped.
                        if (iKaCU.MaxModSizey <= allVRowY)
                        {
                            usYOffset = (ushort)defaultNeedleData.DefaultKeOffsetYValue;
                            usXOffset = (ushort)defaultNeedleData.DefaultKeOffsetXValue;
                            usModNr = KeKey16.Empty;
                            continue;
                        }
                        // Extra width of the tile, used to match the TKA of range-mark rows.
                        var ExpansionWidth = keData.KeTiles != null  ? keData.KeTiles[tileNr].ExcessWidth + keData.KeTiles[tileNr].ShapeExcessWidth : 0;
                        areaInfos.Add(new AreaInfo()
                        {
                            Row = iRow, PosTo = nx2, Length = nSpanLen, Color = nModuleColorKey, ModNr = usModNrL, KeData = keData,
                            ModSizex = nAllWidth, DontCares = nDCares, StateMod = ubStateMod, VRow = allVRowY, XOffset = usXOffset,
                            ExpansionL = ExpansionL, ExpansionR = ExpansionR,
                            KeTile = keT, TileNumber = tileNr, VRowIndex = vRowIndex, FirstNoDontCare = FirstNoDontCare, LastNoDontCare = LastNoDontCare,
                            HasVRowRangeMarkSequenz = hasVRowRangeMarkSequenz, ExpansionWidth = ExpansionWidth, isStartDoubling = isStartDoubling
                        });
                        // Keeps this span as the "before" values for the next KE span.
                        usYOffset = usYOffsetL;
                        usModNr = usModNrL;
                    }
                    else
                    {
                        // KE needles that fail the key or offset checks count as normal needles.
                        hasNormalNaInRow = true;

                        // pre set null for offset values
                        usYOffset = (ushort)defaultNeedleData.DefaultKeOffsetYValue;
                        usXOffset = (ushort)defaultNeedleData.DefaultKeOffsetXValue;
                        usModNr = KeKey16.Empty;
                        continue;
                    }
                }
                else
                {
                    // Every needle that is neither a KE nor part of an accepted NA run lands here.
                    hasNormalNaInRow = true;

                    // pre set null for offset values
                    usYOffset = (ushort)defaultNeedleData.DefaultKeOffsetYValue;
                    usXOffset = (ushort)defaultNeedleData.DefaultKeOffsetXValue;
                    usModNr = KeKey16.Empty;
                }
            }

            return hasNormalNaInRow;
        }

        /// <summary>
        /// Expand Formular Modules
        /// </summary>
        /// <param name="fromRowIndexEI"></param>
        /// <param name="toRowIndexEI"></param>
        public void ExpandFormKAs(int fromRowIndexEI, int toRowIndexEI)
        {
            // Inserts the form modules of the row range by way of iKaCU.
            iKaCU.InsertFormModuls(fromRowIndexEI, toRowIndexEI); 
        }
        // calculate
        private void CalculateModulsToKnittingArr(int fromRowIndexCI, int toRowIndexCI)
        {
            // First pass over every row in the range. It collects each row's spans, and for each
            // KE visual row or NA/colour key not yet checked in the row's KA it looks for the
            // module in that KA. When the module is missing it inserts the structure module into
            // the KA, or, for NA/colour spans, defers it with XStart -4. The deferred keys are
            // inserted after the loop and the reference rows of the KAs touched there are reset.
            KaGlobal_X = KaGlobal_1;
            int nArrNr = 0;
            bool isCheckForWhiteProblem = false;
            nFirstInsideCol = 0;
            nLastInsideCol = StateDataBase.NrOfNeedles - 1;
            int nxSize = StateDataBase.NrOfNeedles;

            int nOldVisRow = -1;

            IKAArrangement iKARR = null;
            IModuleArrangementData iKA = null;

            bool isCAInRow = false;

            // Only the first AreaInfo seen for each key is kept in either dictionary.
            Dictionary<uint, AreaInfo> colorAreaInf = new Dictionary<uint, AreaInfo>(); // Color -> AreaInfo Structure witch contains a AI w/o color
            Dictionary<uint, AreaInfo> naAreaInf =  new Dictionary<uint, AreaInfo>();    // NA    -> AreaInfo Structure witch contains a AI w  color

            // Walks all source rows in the range, not only the work rows.
            for (int nOfRow = fromRowIndexCI; nOfRow <= toRowIndexCI; nOfRow++)
            {
                IRowData r = srcIRowDatas[nOfRow];
                int nY = r.VisualRowNumber;
                if (nY != nOldVisRow)
                {
                    nOldVisRow = nY;
                    int tmpXCA = r.GetOrDefault<IControlDataCA>(ControlDataKind.CA).Key?.Key?? Key16.Empty.Key;
                    isCAInRow = 0 != tmpXCA;
                    int tmpXMA = r.GetOrDefault<IControlDataMa>(ControlDataKind.MA).Key?.Key ?? Key16.Empty.Key;
                    nArrNr = tmpXMA;
                    if (0 == nArrNr)
                    {
                        nArrNr = iKaCU.GetGlobalKnitArr(nY);
                    }
                    iKA = iKaCU.GetKnitArrOfNumber(nArrNr);
                    iKARR = iKaCU.GetKnittingArrData(nArrNr);
                }
                if (null == iKA || null == iKARR)
                {
                    continue;
                }
                if (!iKARR.IsGlobalKA && iKARR.KA.MetaData.ValidOfVersion < 0)
                {
                    continue;
                }
                // Global non-start KAs can be replaced by another global KA chosen for this visual
                // row and width; KaGlobal_X carries that choice on to later rows.
                if (iKARR.IsGlobalKA && !iKARR.IsGlobalStartKA)
                {
                    int nSearchKA = iKaCU.CheckGlobalKa(KaGlobal_X,nY, Math.Abs(nLastInsideCol - nFirstInsideCol + 1 ) );
                    if (nSearchKA != KaGlobal_X)
                    {
                        KaGlobal_X = nSearchKA;
                        nArrNr = KaGlobal_X;
                        iKA = iKaCU.GetKnitArrOfNumber(nArrNr);
                        iKARR = iKaCU.GetKnittingArrData(nArrNr);
                        if (null == iKA || null == iKARR)
                        {
                            continue;
                        }
                    }
                }
                // iKaCU must work on the chosen KA before the module checks.
                iKaCU.SetKnitRowArr(iKA);

                if (!GetArrayDatas(r))
                {
                    continue;
                }
                areaInfos.Clear();
                // if the row contains a NA w/o Color,
                // or if we are in KA mode then true otherwise false
                bool hasNormalNaInRow = false;
                // Validates the KA before spans are looked up in it.
                iKARR.ValidateKAArrangement(true);
                // The return value is not used here; only the entries added to areaInfos count.
                GetAreaInfos(nxSize, r, isCAInRow, hasNormalNaInRow, true);
                
                foreach (var aInf in areaInfos)
                {
                    // test for corruped KEs AND NAs
                    if (KeKey16.Empty.Key == aInf.ModNr.Key && 0 == aInf.KeyNaColor)
                        continue;
                    // Entries whose width is made up only of don't-cares are skipped.
                    if (aInf.ModSizex - aInf.DontCares == 0)
                        continue;

                    if (!iKaCU.IsModulValidForKArr(aInf.ModNr, aInf.KeyNaColor, isCheckForWhiteProblem))
                    {
                        continue;
                    }
                    // Full repeats and remainder, for example 13 needles with step 5 give 2 and 3;
                    // a run with neither is skipped.
                    int ModCounts = aInf.Length / (aInf.ModSizex  - aInf.DontCares);
                    int Rest      = aInf.Length % (aInf.ModSizex  - aInf.DontCares);
                    if (0 >= ModCounts && 0 >= Rest) {
                        continue;
                    }
                    
                    TKA tka;
                    if (KeKey16.Empty.Key != aInf.ModNr.Key)
                    {
                        // A KE with no TKA array, or a visual row beyond it, is skipped.
                        if (!dictTKAVRowArrP.TryGetValue(aInf.ModNr.Key, out List<TKA>[] tkaEx) || tkaEx == null || aInf.VRow >= tkaEx.Length)
                        {
                            continue;
                        }
                        // TKA lists are created the first time a visual row is used.
                        if (tkaEx[aInf.VRow] == null)
                        {
                            tkaEx[aInf.VRow] = GetKATKAList(arrListKey16s);
                        }

                        // Matches on KA number and, for range-mark rows, also on total width.
                        tka = (tkaEx)[aInf.VRow].FirstOrDefault(i => i.KANr.Key == nArrNr && (  !aInf.HasVRowRangeMarkSequenz || (aInf.Length + aInf.ExpansionWidth == i.NewWidth)));
                        if (tka == null)
                        {
                            // Only range-mark rows get a new TKA for an unseen width; it starts
                            // unchecked.
                            if (!aInf.HasVRowRangeMarkSequenz)
                            {
                                continue;
                            }
                            // Create a new TKA in case of a normal KE with grafics and with or w/o symbols
                            Key16 key16L = new Key16() { Key = (ushort)nArrNr };
                            tka = new TKA() { KANr = key16L, XStart = -1, DCares = 0, IsAddTmp = false, NewWidth = aInf.Length + aInf.ExpansionWidth };
                            tkaEx[aInf.VRow].Add(tka);
                        }
                    }
                    else
                    {
                        // The NA/colour list is created on first use; an unknown KA number is
                        // skipped.
                        if (!dictNaTKAArrP.TryGetValue(aInf.KeyNaColor, out List<TKA> tka1))
                        {
                            dictNaTKAArrP.Add(aInf.KeyNaColor, tka1 = GetKATKAList(arrListKey16s));
                        }
                        tka = tka1.FirstOrDefault(i => i.KANr.Key == nArrNr);
                        // Okay
                        if (tka == null)
                        {
                            continue;
                        }
                    }

                    // Range-mark rows search with the TKA's width; other rows pass 0.
                    int searchLen = aInf.HasVRowRangeMarkSequenz ? tka.NewWidth : 0;
                    // Each TKA is checked only once; later spans reuse its state.
                    if (-1 == tka.XStart)
                    {
                        // Found in the KA: marked -2 so that CheckValidationOfAreaInfo looks up
                        // the real position later.
                        if (iKaCU.IsModulInKnittingArr(iKA, aInf.KeData.KeElemData.Id,
                            aInf.ModNr, aInf.KeyNaColor, aInf.VRow, out var newXStart, out _, ref searchLen,
                            out var nDcaresL, out var minDCaresLeft, out var minDCaresRight, 
                            out var nColWidthR,
                            -1, 
                            0, 0,
                            ShapeNarrowingLook.Underlying, ShapeNarrowingLook.Underlying, 0, 0, 0, null, -1, null, null, null, null))
                        {
                            tka.XStart = -2;
                            iKaCU.CheckDimensions(aInf.KeData.KeElemData, aInf.VRow, aInf.KeTile, searchLen);
                        }
                        else if (IsModuleArrVisRow(aInf.KeData, aInf.VRow) || 0 < aInf.KeyNaColor)
                        {
                            // NA/colour spans go to one of two dictionaries, depending on whether
                            // their key maps to a colour, and wait with XStart -4.
                            if (0 < aInf.KeyNaColor)
                            {
                                // it is a modul with color
                                if (Key16.Empty.Key != iKaCU.GetColorByKey(aInf.KeyNaColor).Key)
                                {
                                    if (!colorAreaInf.ContainsKey(aInf.KeyNaColor))
                                    {
                                        colorAreaInf.Add(aInf.KeyNaColor, aInf);
                                    }
                                }
                                // To find the same module with color
                                else if (!naAreaInf.ContainsKey(aInf.KeyNaColor))
                                {
                                    naAreaInf.Add(aInf.KeyNaColor, aInf);
                                }

                                tka.XStart = -4;
                            }
                            else
                            {
                                // Width of the inserted module: the tile width, or the TKA width
                                // for range-mark rows; -1 is passed when there is no tile.
                                int FromNeedle = 0;
                                int ToNeedle = - 1;

                                if (aInf.KeTile != null)
                                {
                                    FromNeedle = aInf.KeTile.FromNeedle;
                                    ToNeedle = aInf.HasVRowRangeMarkSequenz ? tka.NewWidth : aInf.KeTile.ToNeedle - aInf.KeTile.FromNeedle + 1;
                                }
                                uint key  = aInf.KeData.KeElemData.Key.Key;
                                // Inserts the structure module into the current KA and marks it
                                // found.
                                iKaCU.InsertStructureModulToArr(key, aInf.KeData.KeElemData,
                                    aInf.VRow, newXStart, true, true, aInf.KeTile,
                                    FromNeedle, ToNeedle, aInf.HasVRowRangeMarkSequenz);
                                tka.XStart = -2;
                                //the new ones, which appear through double knitting, have no lines and therefore they are knitting rows.

                                tka.IsAddTmp = true;
                                // The KA's data and reference row are brought up to date after
                                // each insertion.
                                iKARR?.UpdateDataAndSetReferenzRowId(false);
                            }
                        }
                        else
                        {
                            // Not placed in the KA; DoSetOffsets later rewrites the offsets of
                            // such spans.
                            tka.XStart = -3;
                        }
                    }
                }
            }
            // Each KA touched by the deferred insertions is listed once, so that its reference row
            // is reset once.
            HashSet<ushort> iKaHashSet = new HashSet<ushort>(); 
            List<IKAArrangement> iKaArrangements = new List<IKAArrangement>();
            // NA-only keys: each pending TKA (-4) gets the module inserted into its KA without a
            // colour position, and is marked found and added.
            foreach (KeyValuePair<uint, AreaInfo> kvP in naAreaInf )
            {
                if (dictNaTKAArrP.TryGetValue(kvP.Key, out List<TKA> tkaList))
                {
                    tkaList.ForEach(tka =>
                    {
                        if (-4 == tka.XStart)
                        {
                            uint keyNaColor = (kvP).Value.KeyNaColor;
                            tka.XStart = -2;
                            tka.IsAddTmp = true;

                            iKA = iKaCU.GetKnitArrOfNumber(tka.KANr.Key);
                            iKARR = iKaCU.GetKnittingArrData(tka.KANr.Key);

                            if (null != iKA && null != iKARR)
                            {
                                if (!iKaHashSet.Contains(tka.KANr.Key))
                                {
                                    iKaHashSet.Add(tka.KANr.Key);
                                    iKaArrangements.Add(iKARR);
                                }

                                iKaCU.SetKnitRowArr(iKA);
                                iKaCU.InsertStructureModulToArr(keyNaColor, 
                                    (kvP).Value.KeData.KeElemData,
                                    (kvP).Value.VRow, -1, true, true, null, 0, -1, false);
                                iKARR?.UpdateDataAndSetReferenzRowId(false);
                            }
                        }
                    });
                }
            }

            // Colour keys: each pending TKA becomes -3 unless its KA has rows that carry this
            // colour for NA insertion; then it becomes -2.
            foreach (KeyValuePair<uint, AreaInfo> kvP  in colorAreaInf )
            {
                if (dictNaTKAArrP.TryGetValue(kvP.Key, out List<TKA> tkaList))
                {
                    foreach (var tka in tkaList)
                    {
                        if (-4 == tka.XStart)
                        {
                            uint keyModCol = (kvP).Value.KeyNaColor;
                            tka.XStart = -3;
                            tka.IsAddTmp = true;

                            iKA = iKaCU.GetKnitArrOfNumber(tka.KANr.Key);
                            iKARR = iKaCU.GetKnittingArrData(tka.KANr.Key);

                            if (null != iKA && null != iKARR)
                            {
                                if (!iKaHashSet.Contains(tka.KANr.Key))
                                {
                                    iKaHashSet.Add(tka.KANr.Key);
                                    iKaArrangements.Add(iKARR);
                                }
                                iKaCU.SetKnitRowArr(iKA);
                                // Validated before the KA is asked for its colour rows.
                                iKARR.ValidateKAArrangement(false);

                                Key16 keyNaCol = iKaCU.GetColorByKey(kvP.Key);
                                IReadOnlyList<Tuple<IRowData, uint>> rowIndexReferencePosition =
                                    iKARR.GetRowsWithColorForNaInsertion(keyNaCol);
                                if (rowIndexReferencePosition != null)
                                {
                                    tka.XStart = -2;
                                    foreach (Tuple<IRowData, uint> itemTuple in rowIndexReferencePosition)
                                    {
                                        IRowData iKnitRow = itemTuple.Item1;
                                        int nXMAPositionRow = -1;

                                        // uint.MaxValue means no column; the position stays -1 and
                                        // IsAddTmp stays true.
                                        if (uint.MaxValue != itemTuple.Item2)
                                        {
                                            // convert color id to MA column id
                                            nXMAPositionRow =
                                                iKA.StateData.GetColumnByUid(itemTuple.Item2)?.ColumnIndex ?? -1;
                                            tka.IsAddTmp = false;
                                        }

                                        int allWidth = iKA.StateData.NrOfNeedles;
                                        int allWidthCA = (kvP).Value.KeData.KeElemData.StateData.NrOfNeedles;

                                        // The source column is the colour's MA column and the
                                        // target column is the KA's old width, so the copy adds a
                                        // column at the right edge.
                                        Position<int> posSrc = new Position<int>(nXMAPositionRow, iKnitRow.RowIndex);
                                        Position<int> posDst = new Position<int>(allWidth, iKnitRow.RowIndex);

                                        // Inserts the module bound to the KA row that carries this
                                        // colour.
                                        iKaCU.InsertStructureModulToArr(keyModCol,
                                            (kvP).Value.KeData.KeElemData,
                                            (kvP).Value.VRow, -1, true, true, null, 0, -1, false, false, false, (int)itemTuple.Item1.RowId);
                                        // Copies the column in every row from the colour row to
                                        // the last row; nothing is copied when the position is 0
                                        // or less.
                                        while (0 < nXMAPositionRow && null != iKnitRow)
                                        {
                                            // Action
                                            posSrc.Y = iKnitRow.RowIndex;
                                            posDst.Y = iKnitRow.RowIndex;
                                            iKe.InsertTo(iKA.StateData, iKA.StateData, posSrc, posDst, allWidthCA, 1 /*lenSearch*/, needleDataKindsMa);
                                            // Next Row
                                            iKnitRow = iKA.StateData.GetNextRow(iKnitRow);
                                        }
                                    }

                                    iKARR?.UpdateDataAndSetReferenzRowId(false);
                                    // Records on the KA that an NA colour was added.
                                    iKARR.IsAdditionalNaColorInserted = true;
                                }
                            }
                        }
                    }
                }
            }
            foreach (var iKaArrangement in iKaArrangements)
            {
                if (null != iKaArrangement && null != iKaArrangement.KA)
                {
                    // Resets the reference row over needles 1 to width - 1 of each KA touched
                    // above.
                    iKaArrangement.InitializeReferenceRow(1, iKaArrangement.KA.StateData.NrOfNeedles - 1);
                }
            }
        }

        /// <summary>
        /// Second pass for one row. It classifies the row's spans, gives NA spans the height of
        /// matching colour segments, and then inserts KA rows in three passes: colour module rows,
        /// NA rows, colourless module rows. For each span it asks iKaCU for the destination row and
        /// copies the full repeats and then the remainder from the KA segment, optionally masked by
        /// the segment's enable vector.
        /// </summary>
        private void InsertAreaInfos(
            int nArrNr, IModuleArrangementData iKA, bool bCAInRow, IKAArrangement iKARR, IRowData r, int nCaArrNr, bool isJacquardRow, byte ubStatePat, IRowData iKnitRwDRefArr,
            INeedleDataKeOffsetYRw yYSrc, INeedleDataKeOffsetXRw xXSrc, ref HashSet<IRowData> hasRowEntry)
        {
            // Must run first: it attaches the TKA and sets InfoType, IsValidInfo and the counts
            // that the lists below filter on.
            CheckValidationOfAreaInfo(nArrNr, iKA, bCAInRow, iKARR, r);
            
            areaInfosColorVRow = areaInfos.Where(i=> AreaInfo.EAreaInfoType.eColorVRowInfo ==  i.InfoType).ToList();
            // NA-colour and colourless module spans, in row order.
            var infosNa = areaInfos.Where(i => AreaInfo.EAreaInfoType.eColorNaInfo == i.InfoType ||
                                                 AreaInfo.EAreaInfoType.eColorlessVRowInfo == i.InfoType).ToArray();

            areaInfosSpans.Clear();

            // Heights are given only in rows without CA.
            if (!bCAInRow && 0 != infosNa.Length)
            {
                // Merges neighbouring list entries of one colour, for example A(0,4), A(4,2),
                // B(6,3) into A(0,6) and B(6,3); positions are not checked for gaps.
                var aInfEx = new AreaInfo() {Color = infosNa[0].Color, PosTo = infosNa[0].PosTo, Length = infosNa[0].Length };
                int ii = 1;
                for (; ii < infosNa.Length; ii++)
                {
                    if (aInfEx.Color.Key == infosNa[ii].Color.Key)
                    {
                        aInfEx.Length += infosNa[ii].Length;
                    }
                    else
                    {
                        areaInfosSpans.Add(aInfEx);
                        aInfEx = new AreaInfo() { Color = infosNa[ii].Color, PosTo = infosNa[ii].PosTo, Length = infosNa[ii].Length };
                    }
                }
                areaInfosSpans.Add(aInfEx);
                areaInfosSpans.ForEach(i =>
                {
                    // A colour module entry that ends where the span starts is preferred, then one
                    // that starts where the span ends, then any entry holding that colour.
                    var aInf = areaInfosColorVRow.FirstOrDefault(k => k.ColorsHeightList?.FirstOrDefault(c => c.Item1.Key == i.Color.Key) != null && k.PosTo + k.Length == i.PosTo) ??
                               areaInfosColorVRow.FirstOrDefault(k => k.ColorsHeightList?.FirstOrDefault(c => c.Item1.Key == i.Color.Key) != null && k.PosTo == i.PosTo + i.Length)
                               ?? areaInfosColorVRow.FirstOrDefault(k =>
                                   k.ColorsHeightList?.FirstOrDefault(c => c.Item1.Key == i.Color.Key) != null);
                    // Defaults to 1 when no colour module entry lists this colour.
                    i.nHeight =  aInf?.ColorsHeightList?.FirstOrDefault(c => c.Item1.Key == i.Color.Key)?.Item2 ?? 1;
                });
                foreach (var aInf in areaInfos)
                {
                    if (AreaInfo.EAreaInfoType.eColorNaInfo == aInf.InfoType ||
                        AreaInfo.EAreaInfoType.eColorlessVRowInfo == aInf.InfoType)
                    {
                        // Each member entry takes the height of the merged span that contains its
                        // PosTo.
                        aInf.nHeight = areaInfosSpans.FirstOrDefault(
                            i => i.Color.Key == aInf.Color.Key && i.PosTo <= aInf.PosTo &&
                                 aInf.PosTo < i.PosTo + i.Length)?.nHeight ?? 1;
                    }
                }
            }

            // Only valid entries go into the three lists, in this order: colour modules, NA spans,
            // colourless modules.
            var colModulAreInfos = 
                                          (from aInf in areaInfos where  (aInf.IsValidInfo &&  AreaInfo.EAreaInfoType.eUnnecessaryInfo != aInf.InfoType && AreaInfo.EAreaInfoType.eColorVRowInfo == aInf.InfoType) select aInf).ToList();

            var colorlessNaAreaInfos =
                                        (from aInf in areaInfos where  (aInf.IsValidInfo &&  AreaInfo.EAreaInfoType.eUnnecessaryInfo != aInf.InfoType && (AreaInfo.EAreaInfoType.eColorlessNaInfo == aInf.InfoType || AreaInfo.EAreaInfoType.eColorNaInfo == aInf.InfoType)) select aInf).ToList();

            var colorlessModulAreInfos = 
                                             (from aInf in areaInfos where  (aInf.IsValidInfo &&  AreaInfo.EAreaInfoType.eUnnecessaryInfo != aInf.InfoType && AreaInfo.EAreaInfoType.eColorlessVRowInfo == aInf.InfoType) select aInf).ToList();

            // Fixed pass order 1, 2, 3; the colourless pass can use results of the first two.
            int xxInfoType = 1;
            while (xxInfoType < 4)
            {
                List<AreaInfo> areaInfosL;
                switch (xxInfoType)
                {
                    case 1:
                        areaInfosL = colModulAreInfos;
                        break;
                    case 2:
                        areaInfosL = colorlessNaAreaInfos;
                        break;
                    case 3:
                        areaInfosL = colorlessModulAreInfos;
                        break;
                    default:
                        xxInfoType++;
                        continue;
                }

                if (null == areaInfosL)
                {
                    xxInfoType++;
                    continue;
                }

                // Without CA, a colourless module span may be moved to the pattern row of the
                // first colour row of a segment with the same colour and height, looked up first
                // among NA spans and then among colour modules.
                if (!bCAInRow && 3 == xxInfoType)
                {
                    foreach (var aInf in areaInfosL)
                    {
                        if (!aInf.IsValidInfo ||
                            AreaInfo.EAreaInfoType.eUnnecessaryInfo == aInf.InfoType ||
                            AreaInfo.EAreaInfoType.eColorlessVRowInfo != aInf.InfoType)
                        {
                            continue;
                        }

                        var backup = colorlessNaAreaInfos?.FirstOrDefault(i => aInf.Color.Key == i.Color.Key && aInf.nHeight == i.nHeight)
                              ?? colModulAreInfos?.FirstOrDefault(i => aInf.Color.Key == i.Color.Key && aInf.nHeight == i.nHeight);
                        // The first colour row of that segment is computed once and cached.
                        if (backup != null && -1 == backup.FirstColorRowIndexInSegment)
                        {
                            GetSegAtPosition(iKARR, backup, out var tkaXStar, out var pMMSl);
                            backup.FirstColorRowIndexInSegment = pMMSl?.GetFirstColorRowIndex() ?? -1;
                        }
                        // Only when that row is not before the KA's first exc row index.
                        if (backup != null && (backup.FirstColorRowIndexInSegment >= iKARR.GetKaFirstExcRowIndex()))
                        {
                            // Copies the span's needles to the target row at the same position,
                            // resets them in the current row, and from then on treats the target
                            // as the span's row.
                            var src = iKaCU.GetAssignedPatternRowFromMaRowIndex(aInf.Row.RowId, iKARR.KA.StateData.GetRowByIndex(backup.FirstColorRowIndexInSegment));
                            if (!ReferenceEquals(aInf.Row, src))
                            {
                                aInf.Row.CopyNeedles(aInf.PosTo, aInf.PosTo, aInf.Length, needleDataKinds, ConsiderRacking.SourceAndDestinationPosition, src);
                                aInf.Row.ResetNeedleData((ushort)aInf.PosTo, aInf.Length, true, needleDataKinds);
                                aInf.Row = src;
                                aInf.IsNoCaAndColorlessVRowInfoMoved = true;
                            }
                        }
                    }
                }

                foreach (var aInf in areaInfosL)
                {
                    // Skips entries still carrying a marker (every XStart of -1 or below) and
                    // range-mark entries without a KE variant of the needed width.
                    if (-1 >= aInf.Tka.XStart || !AdjustInsertAreaInfo(aInf, aInf.LenSearch, ref aInf.nCount, ref aInf.nRest))
                    {
                        continue;
                    }

                    // For NA colour spans of height above 1, segment and start may move to the
                    // matching segment further down.
                    GetSegAtPosition(iKARR, aInf, out var tkaXStart, out var pMMS );
                    
                    // other version (search presets): ExpandFlags allExpPreSetting;
                    KwLayer tmpLayer = NoLayer /* other version: KwLayer.Undefined */;
                    // In KW mode the layer of the span's first needle is used when PosTo lies
                    // inside the buffer.
                    if( IsKwMode )
                    {
                        if (0 <= aInf.PosTo && aInf.PosTo < aKwLayerInternal.Length )
                        {
                            tmpLayer = aKwLayerInternal[aInf.PosTo];
                        }
                        // other version (search presets): allExpPreSetting = (ExpandFlags)((KwLayer.Background == tmpLayer) ?
                        // other version (search presets):     (ushort)ExpandFlags.EXPAND_SPECIAL_KNOT : (ushort)ExpandFlags.EXPAND_SPECIAL_INC_DEC);
                    }
                    // other version (search presets): else
                    // other version (search presets): {
                    // other version (search presets):     allExpPreSetting = ExpandFlags.EXPAND_KA | ExpandFlags.EXPAND_SPECIAL;
                    // other version (search presets): }
                    
                    ICalculateInsertRows iKaCICl = iKaCU.GetCalculateInsertRows();

                    iKaCICl.RowData = aInf.Row;
                    iKaCICl.NX = aInf.PosTo;
                    iKaCICl.BorderNX = -1;
                    iKaCICl.BorderRackStep = 0;
                    // other version (search presets): iKaCICl.ExpandPresetting = allExpPreSetting;
                    iKaCICl.SpanLen = aInf.Length;
                    iKaCICl.KANumber = new Key16() { Key = (ushort)nArrNr };
                    iKaCICl.CANumber = new Key16() { Key = (ushort)nCaArrNr };
                    // CA mode is on whenever the row has a non-empty CA number.
                    iKaCICl.IsUseCaMode = !(Key16.Empty.Key == iKaCICl.CANumber.Key);
                    iKaCICl.IsSpecialMode = isJacquardRow || iKARR.HasHandleWithNaColor();
                    iKaCICl.IsOriginalMaWithNaColor = iKARR.IsKAArrangementWithNaColor();
                    iKaCICl.XMaPosition = tkaXStart;
                    iKaCICl.StatePattern = ubStatePat;
                    iKaCICl.StateModul = aInf.StateMod;
                    iKaCICl.Layer = tmpLayer;
                    iKaCICl.IsNoCaAndColorlessVRowInfoMoved = aInf.IsNoCaAndColorlessVRowInfoMoved;

                    // Returns the uid of the row to insert into; uint.MaxValue means none, and the
                    // span is skipped.
                    uint nRowUid = iKaCU.CalculateInsertRows(iKaCICl);
                    
                    if (uint.MaxValue == nRowUid)
                    {
                        continue;
                    }

                    int nXMAPosition = tkaXStart;
                    int DontCare = aInf.Tka.DCares;

                    // A don't-care count equal to the module width is treated as 0, so the step
                    // never becomes 0.
                    if (DontCare == aInf.ModSizex)
                    {
                        DontCare = 0;
                    }

                    // Bit 0 is set unless the TKA was added in this run; module-row entries also
                    // get 0x20 and 0x40.
                    int selectFlags = !aInf.Tka.IsAddTmp ? 1 : 0;
                    if (AreaInfo.EAreaInfoType.eColorVRowInfo == aInf.InfoType ||
                        AreaInfo.EAreaInfoType.eColorlessVRowInfo == aInf.InfoType)
                    {
                        selectFlags |= 0x20;
                        selectFlags |= 0x40;
                    }

                    IRowData iDestKnitRow = StateDataBase.GetRowByUid(nRowUid);
                    IPerformInsertFromKAData iPerIFKAD =  null;

                    // KE x offset measured from the tile's first needle, for example offset 7 with
                    // FromNeedle 4 gives 3.
                    ushort usSpanningYOffset = aInf.XOffset;
            
                    if (null != aInf.KeTile)
                    {
                        usSpanningYOffset -= (ushort) aInf.KeTile.FromNeedle;
                    }

                    bool[][] vecPBMask = null;
                    MaSegmentRange vecPBMaskRange = MaSegmentRange.Undefined;

                    // An enable vector is used only when the segment has range marks of either
                    // kind.
                    if (pMMS != null)
                    {
                        if (pMMS.HasJustIncludeRangeMarks1 || pMMS.HasJustIncludeRangeMarks2)
                        {
                            // other version: vecPBMaskRange = (pMMS.HasJustIncludeRangeMarks2) ? MaSegmentRange.LeftOrRightSide : MaSegmentRange.LeftSide;
                            vecPBMask = pMMS.GetEnableVector();
                            iKARR.InitEnableVector(pMMS, vecPBMask, false);
                        }
                    }

                    // No insert data is built when the span has neither repeats nor remainder.
                    if (0 < aInf.nCount || 0 < aInf.nRest)
                    {
                        iPerIFKAD = iKaCU.GetPerformInsertFromKAData();
                        iPerIFKAD.IKA = iKA;
                        iPerIFKAD.KnitRowReferenceKa = iKnitRwDRefArr;
                        iPerIFKAD.VisualRow = aInf.VRow;
                        iPerIFKAD.KeData = aInf.KeData;
                        iPerIFKAD.ModulColorLut = aInf.KeData.ColorLut;
                        iPerIFKAD.ColorCount = aInf.KeData.ColorCount;
                        iPerIFKAD.DestState = StateDataBase;
                        iPerIFKAD.DestKnitRow = iDestKnitRow;
                        iPerIFKAD.OriginalKnitRow = r;
                        iPerIFKAD.ModulNr = aInf.ModNr.Key;
                        iPerIFKAD.XOffset = usSpanningYOffset;
                        iPerIFKAD.XOffsetColorSearchRange = usSpanningYOffset;
                        iPerIFKAD.ModulPosition = aInf.XOffset;
                        iPerIFKAD.OffsetMultipleInsert = -DontCare;
                        iPerIFKAD.TileNumber = aInf.TileNumber;
                        iPerIFKAD.InsertFromMAMask = selectFlags;
                        iPerIFKAD.PBEnablePosition = vecPBMask;
                        iPerIFKAD.IsStartDoubling = aInf.isStartDoubling;
                    }

                    int nCountAll = aInf.nCount;
                    // Full repeats: the insert starts at PosTo minus the module offset, so the
                    // first copy lines up with module column 0.
                    if (null != iPerIFKAD && 0 < aInf.nCount)
                    {
                        iPerIFKAD.PositionFromKa = nXMAPosition;
                        iPerIFKAD.DeletePositionTo = aInf.PosTo;
                        iPerIFKAD.DeleteLength = aInf.nCount * (aInf.ModSizex - aInf.DontCares);
                        iPerIFKAD.PositionTo = aInf.PosTo - usSpanningYOffset;
                        iPerIFKAD.Length = aInf.ModSizex;
                        // Masked insert in three calls: one first repeat, then the middle repeats,
                        // then one last repeat, each with its own left/right mask; for example
                        // nCount 5 gives 1, 3 and 1.
                        if (vecPBMask != null)
                        {
                            // example: repeat 666 wrong
                            iKARR.MaskEnableVector(pMMS, vecPBMaskRange, AttribSide.LeftSide, pMMS.Width, vecPBMask, false, out var rightMode);
                            // The left part of the first repeat is masked when the span starts
                            // inside the module and has a left expansion.
                            if (0 < usSpanningYOffset && 0 < aInf.ExpansionL)
                            {
                                int leftMod = -1 != rightMode ? rightMode : (usSpanningYOffset + 1);
                                iKARR.MaskEnableVector(pMMS,0, leftMod, iPerIFKAD.PBEnablePosition, true);
                            }

                            if (0 == usSpanningYOffset)
                            {
                                iKARR.MaskEnableVector(pMMS,0, pMMS.Width - DontCare, iPerIFKAD.PBEnablePosition, true);
                            }

                            // nCount is used up here; nCountAll keeps the original value for the
                            // remainder.
                            int count0 = 1;
                            aInf.nCount -= 1;
                            int count1 = (0 < aInf.nCount) ? 1 : 0;
                            aInf.nCount -= 1;
                            int count2 = (0 < aInf.nCount) ? aInf.nCount : 0;

                            // The right side is masked when there is a right expansion, or when
                            // none is needed because the span reaches the module's right edge.
                            if (0 < aInf.ExpansionR || (0 == aInf.ExpansionR && usSpanningYOffset + pMMS.Width - DontCare == pMMS.Width))
                            {
                                iKARR.MaskEnableVector(pMMS, usSpanningYOffset, pMMS.Width - usSpanningYOffset, iPerIFKAD.PBEnablePosition, true);
                            }

                            iPerIFKAD.Count = count0;
                            iKaCU.PerformInsertFromKA(iPerIFKAD);

                            // Moves past the first repeat and restores the mask before the middle
                            // repeats.
                            iPerIFKAD.PositionTo += count0 * (aInf.ModSizex - DontCare);
                            iKARR.InitEnableVector(pMMS, vecPBMask, false);
                            iKARR.MaskEnableVector(pMMS, vecPBMaskRange, AttribSide.LeftSide, pMMS.Width, vecPBMask, false, out _);

                            if (0 < aInf.ExpansionR || 
                                (0 == aInf.ExpansionR && usSpanningYOffset + pMMS.Width - DontCare == pMMS.Width))
                            {
                                iKARR.MaskEnableVector(pMMS, usSpanningYOffset, pMMS.Width - usSpanningYOffset, iPerIFKAD.PBEnablePosition, true);
                            }

                            if ( 0 < count2)
                            {
                                iPerIFKAD.Count = count2;
                                iKaCU.PerformInsertFromKA(iPerIFKAD);

                                iPerIFKAD.PositionTo += count2 * (aInf.ModSizex - DontCare);
                            }
                            
                            // The last repeat is inserted at the position reached after the middle
                            // ones.
                            if (0 < count1)
                            {
                                iPerIFKAD.Count = count1;
                                iKaCU.PerformInsertFromKA(iPerIFKAD);
                            }
                        }
                        else
                        {
                            // Without a mask all repeats go in one call.
                            iPerIFKAD.Count = aInf.nCount;
                            var _1 = iKaCU.PerformInsertFromKA(iPerIFKAD);
                        }
                        hasRowEntry.Add(aInf.Row);
                    }
                    // Remainder: PosTo is moved past the full repeats, for example 20 + 2 × 5 =
                    // 30.
                    if (null != iPerIFKAD && 0 < aInf.nRest)
                    {
                        aInf.PosTo += nCountAll * (aInf.ModSizex - DontCare);
                        iPerIFKAD.DeletePositionTo = aInf.PosTo;
                        
                        iPerIFKAD.DeleteLength = aInf.nRest;
                        // Masked remainder: a whole module width is inserted with only the
                        // remainder columns enabled.
                        if (vecPBMask != null)
                        {
                            //if row is changed to another row this may not work
                            //special masking
                            iKARR.MaskEnableVector(pMMS, usSpanningYOffset, aInf.nRest, iPerIFKAD.PBEnablePosition, true);
                            if (0 < usSpanningYOffset && 0 < aInf.ExpansionL)
                            {
                                iKARR.MaskEnableVector(pMMS,0, usSpanningYOffset + aInf.nRest, iPerIFKAD.PBEnablePosition, true);
                            }

                            // When the remainder ends on the last non-don't-care and there is no
                            // right expansion, the remainder columns are masked again.
                            if (0 == aInf.ExpansionR && usSpanningYOffset + aInf.nRest - 1 == aInf.LastNoDontCare)
                            {
                                iKARR.MaskEnableVector(pMMS, usSpanningYOffset, aInf.nRest, iPerIFKAD.PBEnablePosition, true);
                            }

                            if (0 < aInf.ExpansionR || (0 == aInf.ExpansionR && usSpanningYOffset + aInf.nRest == pMMS.Width))
                            {
                                iKARR.MaskEnableVector(pMMS, usSpanningYOffset, pMMS.Width - usSpanningYOffset, iPerIFKAD.PBEnablePosition, true);
                            }

                            iPerIFKAD.PositionFromKa = nXMAPosition;
                            iPerIFKAD.PositionTo = aInf.PosTo - usSpanningYOffset;
                            iPerIFKAD.Length = aInf.ModSizex;
                            iPerIFKAD.Count = 1;
                        }
                        else
                        {
                            // Unmasked remainder: starts at the module offset inside the KA and
                            // copies only nRest columns plus expansions.
                            iPerIFKAD.PositionFromKa = nXMAPosition + usSpanningYOffset;
                            iPerIFKAD.XOffsetColorSearchRange = 0;
                            iPerIFKAD.PositionTo = aInf.PosTo;
                            
                            // The left expansion is included only when the span starts on the
                            // first non-don't-care.
                            if (usSpanningYOffset == aInf.FirstNoDontCare)
                            {
                                iPerIFKAD.PositionFromKa -= aInf.ExpansionL;
                                iPerIFKAD.PositionTo -= aInf.ExpansionL;
                            }

                            // Clamped to the module width, for example 3 + 2 + 1 = 6 becomes 5 for
                            // width 5.
                            iPerIFKAD.Length = aInf.nRest + aInf.ExpansionL + aInf.ExpansionR;
                            iPerIFKAD.Length = Math.Min(iPerIFKAD.Length, aInf.ModSizex);
                            iPerIFKAD.Count = 1;
                        }                        
                        var _2 = iKaCU.PerformInsertFromKA(iPerIFKAD);
                        hasRowEntry.Add(aInf.Row);
                    }
                }
                xxInfoType++;
            }
        }
        
        /// <summary>
        /// For each row among the current spans, writes new KE offsets for spans whose TKA stayed
        /// -3, taking y from the KE's technic row id and x from the row's current x offset. It
        /// clears the row's symbol data when the row received offsets or inserted entries.
        /// </summary>
        private void DoSetOffsets(INeedleDataKeOffsetXRw xXSrc, INeedleDataKeOffsetYRw yYSrc, byte[] multiGg, int nSizex, HashSet<IRowData> hasRowEntry)
        {
            foreach (var rowGroup in areaInfos.GroupBy(i => i.Row))
            {
                bool isSetOffset = false;
                bool isClearColor = false;

                // Scratch buffers are reset for every group, so offsets do not carry over from one
                // row to the next.
                xXSrc.Fill(0, nSizex, defaultNeedleData.DefaultKeOffsetXValue);
                yYSrc.Fill(0, nSizex, defaultNeedleData.DefaultKeOffsetYValue);

                if (multiGg != null)
                {
                    Array.Clear(multiGg, 0, multiGg.Length);
                }
                IRowData iKaRW = null;
                bool isASXOffsetAdjusted = false;

                foreach (var aInf in rowGroup)
                {
                    // All entries of a group share one row, so this ends up as the group's row.
                    iKaRW = aInf.Row;
                    //Change offset
                    if (null == aInf.Tka || -3 != aInf.Tka.XStart)
                    {
                        continue;;
                    }
                    // The x offsets are reloaded from the group's row, because moved spans may
                    // belong to a row other than the one GetArrayDatas loaded.
                    if (!isASXOffsetAdjusted)
                    {
                        asXOffset = iKaRW.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
                        isASXOffsetAdjusted = true;  
                    }
                    // Fills the scratch buffers for the span and sets the flags for writing back.
                    AdjustOffsets(yYSrc, xXSrc, multiGg, ref isSetOffset, ref isClearColor, aInf);
                }

                // Only needles where both scratch values differ from the defaults are copied into
                // the row.
                if (isSetOffset)
                {
                    int nx = nFirstInsideCol;
                    asYOffset = iKaRW.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
                    
                    if (isClearColor)
                    {
                        aColorFront = iKaRW.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                        aColorRear = iKaRW.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                        xNaFront = iKaRW.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                        xNaRear = iKaRW.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                    }
                    
                    for (; nx < nSizex && nx <= nLastInsideCol; nx++)
                    {
                        if ( defaultNeedleData.DefaultKeOffsetXValue != xXSrc[nx]  &&
                            defaultNeedleData.DefaultKeOffsetYValue != yYSrc[nx])
                        {
                            asXOffset[nx] = xXSrc[nx];
                            asYOffset[nx] = yYSrc[nx];

                            if (multiGg != null)
                            {
                                // white problem fixed
                                if (isClearColor && (byte)1 == multiGg[nx] )
                                {
                                    // Colours are cleared on a marked needle only when both beds
                                    // are empty or Not.
                                    if (NeedleActionIdExtensionInData.IsEmptyOrNANot(xNaFront[nx]) &&
                                        NeedleActionIdExtensionInData.IsEmptyOrNANot(xNaRear[nx]))
                                    {
                                        aColorFront[nx] = Key16.Empty;
                                        aColorRear[nx] = Key16.Empty;
                                    }
                                }
                            }

                        }
                    }
                    // Writes the changed offsets back to the row.
                    iKaRW.Set(NeedleDataKind.KeOffsetX, asXOffset);
                    iKaRW.Set(NeedleDataKind.KeOffsetY, asYOffset);
                    
                    if (isClearColor)
                    {
                        iKaRW.Set(NeedleDataKind.ColorIndexFront, aColorFront);
                        iKaRW.Set(NeedleDataKind.ColorIndexRear, aColorRear);
                    }
            
                }

                // Rows that were not changed keep their symbols.
                if (hasRowEntry.Contains(iKaRW) || isSetOffset )
                {
                    if (null != iKaRW)
                    {
                        iKaRW.Set(NeedleDataKind.SymbolId, null);
                    }
                }
            }
        }

        /// <summary>
        ///  NO CA CASE
        ///  Set Correct Offset for the transfer/cast-off Groupe
        ///  KA structure modul fill complete white control row and set allways offset 0,0 !!!
        /// </summary>
        /// <param name="yYSrc"></param>
        /// <param name="xXSrc"></param>
        /// <param name="multiGg"></param>
        /// <param name="hasDoSetOffset"></param>
        /// <param name="hasClearColor"></param>
        /// <param name="aInf"></param>
        private void AdjustOffsets(INeedleDataKeOffsetYRw yYSrc, INeedleDataKeOffsetXRw xXSrc, byte[] multiGg, 
            ref bool hasDoSetOffset, ref bool hasClearColor,
            AreaInfo aInf)
        {
            // ke offset is normalized to row 0
            ushort ubYOffset = (ushort)aInf.KeData.VisualRowTechnicRowId[aInf.TileNumber][aInf.VRowIndex];

            int nLengthClear = 0;
            int nWidthOffset = aInf.KeData.VisualRowOffset;

            // In case of a structured modul we set ke/offset zero else the correct setting of the normalized ke in the row
            bool isModulTypeStructure = false /* other version: ModuleSubTypes.Transfer == aInf.KeData.KeElemData.ModuleSubType */;

            // Gives every needle of the span the y offset of the KE's technic row id for its tile
            // row and keeps the row's current x offset; for example PosTo 10 with Length 3 sets
            // needles 10 to 12.
            int nCount = 0;
            int newPos = aInf.PosTo;

            while (nCount < aInf.Length)
            {
                yYSrc[newPos] = ubYOffset;
                xXSrc[newPos] = asXOffset[newPos];
                if (isModulTypeStructure)
                {
                    multiGg[newPos] = 1;
                }
                nCount++;
                newPos++;
            }

            // The flags are set only for non-empty spans.
            if (0 < aInf.Length)
            {
                hasDoSetOffset = true;
                if (isModulTypeStructure)
                {
                    hasClearColor = true;
                }
            }
        }

        /// <summary>
        /// Returns the KA segment at the TKA start. For NA colour spans higher than 1, it checks
        /// the segment height - 1 further on (start 8 with height 3 checks 10) and uses it when
        /// that segment's NA/colour key equals the span's key.
        /// </summary>
        private void GetSegAtPosition(IKAArrangement iKARR, AreaInfo aInf, out int tkaXStart, out IKeKaSegment pMMS)
        {
            tkaXStart = aInf.Tka.XStart;
            pMMS = iKARR.GetSegAtPosition(tkaXStart);
            // FIX for NA with Color enlargement 
            int heightReal = AreaInfo.EAreaInfoType.eColorNaInfo == aInf.InfoType ? aInf.nHeight - 1 : 0;
            if (0 < heightReal)
            {
                IKeKaSegment pMMSLoc = iKARR.GetSegAtPosition(tkaXStart + heightReal);
                uint naColorKey = iKaCU.GetKeyByNasAndColors(pMMSLoc.NaNaFront, pMMSLoc.NaNaRear, pMMSLoc.SearchColor, pMMSLoc.SearchColor, false);
                if (aInf.KeyNaColor == naColorKey)
                {
                    pMMS = pMMSLoc;
                    tkaXStart = tkaXStart + heightReal;
                }
            }
        }

        /// <summary>
        /// Attaches a TKA to each span in the row, computes repeats and remainder, and classifies
        /// the span by the KA segment at its start. Found spans (XStart -2 or a position) get a
        /// real start, a type, a don't-care count and the valid flag. Spans not placed in the KA
        /// (-3) are typed without a segment. Spans that are unchecked (-1) or still pending (-4)
        /// stay invalid.
        /// </summary>
        private void CheckValidationOfAreaInfo(int nArrNr, IModuleArrangementData iKA,
            bool bCAInRow, IKAArrangement iKARR, IRowData r)
        {
            foreach (var aInf in areaInfos)
            {
                if (aInf.ModSizex - aInf.DontCares == 0)
                {
                    continue;
                }

                TKA  tka;
                if ((KeKey16.Empty.Key != aInf.ModNr.Key || 0 != aInf.KeyNaColor))
                {
                    if (aInf.Tka == null)
                    {
                        if (KeKey16.Empty.Key != aInf.ModNr.Key)
                        {
                            if (!dictTKAVRowArrP.TryGetValue(aInf.ModNr.Key, out List<TKA>[] tkaEx) || tkaEx == null ||
                                aInf.VRow >= tkaEx.Length)
                            {
                                continue;
                            }

                            if (tkaEx[aInf.VRow] == null)
                            {
                                tkaEx[aInf.VRow] = GetKATKAList(arrListKey16s);
                            }

                            // Same lookup as in the registration pass, but no TKA is created here;
                            // a range-mark span without a matching width keeps a null Tka and is
                            // ignored.
                            aInf.Tka = tkaEx[aInf.VRow]
                                .FirstOrDefault(i => (i.KANr.Key == nArrNr && (!aInf.HasVRowRangeMarkSequenz ||
                                                                              (aInf.Length + aInf.ExpansionWidth ==
                                                                               i.NewWidth))));
                        }
                        else
                        {
                            if (!dictNaTKAArrP.TryGetValue(aInf.KeyNaColor, out List<TKA> tka1))
                            {
                                dictNaTKAArrP.Add(aInf.KeyNaColor, tka1 = GetKATKAList(arrListKey16s));
                            }

                            aInf.Tka = tka1.FirstOrDefault(i => i.KANr.Key == nArrNr);
                        }
                    }

                    if (aInf.Tka != null)
                    {
                        aInf.nCount = aInf.Length / (aInf.ModSizex - aInf.DontCares);
                        aInf.nRest = aInf.Length % (aInf.ModSizex - aInf.DontCares);
                        aInf.LenSearch = aInf.HasVRowRangeMarkSequenz ? aInf.Tka.NewWidth : 0;
                        // -2 is resolved to the actual start now and stored in the shared TKA, so
                        // later spans with the same TKA use the position directly.
                        if (-2 == aInf.Tka.XStart || -1 < aInf.Tka.XStart)
                        {
                            if (-2 == aInf.Tka.XStart)
                            {
                                if (!iKaCU.IsModulInKnittingArr(iKA,aInf.KeData.KeElemData.Id,
                                    aInf.ModNr, aInf.KeyNaColor, aInf.VRow, out var newXStart,
                                    out _, ref aInf.LenSearch, out var tmpDCares,
                                    out var minLeft, out var minRight, out var minWidthR, -1,
                                    0,
                                    0,
                                    ShapeNarrowingLook.Underlying, ShapeNarrowingLook.Underlying, 0, 0, 0, null, -1, null, null, null, null))
                                {
                                    // A module no longer found leaves the entry invalid and XStart
                                    // at -2.
                                    continue;;
                                }
                                aInf.Tka.XStart = newXStart;
                            }
                            
                            aInf.IsGlobalStartKA = iKARR.IsGlobalStartKA;
                            // The segment kind checks run in a fixed order; the first one that
                            // matches sets the type.
                            var pMMSKA = iKARR.GetSegAtPosition(aInf.Tka.XStart);

                            if (pMMSKA != null)
                            {
                                if (pMMSKA.IsSegmentWithModulNoColor)
                                {
                                    aInf.InfoType = AreaInfo.EAreaInfoType.eColorlessVRowInfo;
                                }
                                else if (pMMSKA.IsSegmentWithNaNoColor)
                                {
                                    aInf.InfoType = AreaInfo.EAreaInfoType.eColorlessNaInfo;
                                }
                                else if (pMMSKA.IsSegmentWithModulAndColor)
                                {
                                    aInf.InfoType = AreaInfo.EAreaInfoType.eColorVRowInfo;

                                    // A colour module segment whose first colour rows lack this
                                    // span's colour is treated as colourless.
                                    var firstCol = pMMSKA.GetFirstColorRows();
                                    if (firstCol != null && firstCol.All(i => i.Item1.Key != aInf.Color.Key))
                                    {
                                        aInf.InfoType = AreaInfo.EAreaInfoType.eColorlessVRowInfo;
                                    }

                                    // Height lists are read only for KAs that are not global start
                                    // KAs.
                                    if (!aInf.IsGlobalStartKA)
                                    {
                                        aInf.ColorsHeightList = iKARR.GetColorsHeightList(pMMSKA);
                                    }
                                }
                                else if (pMMSKA.IsSegmentWithNaAndColor)
                                {
                                    aInf.InfoType = AreaInfo.EAreaInfoType.eColorNaInfo;
                                }
                                else
                                {
                                    aInf.InfoType = AreaInfo.EAreaInfoType.eUnnecessaryInfo;
                                }

                                // convert KA position to MA position
                                int nXMAPositionTemp;

                                // With CA, the reference row comes from the KA segment; -3 there
                                // falls back to the KA's reference row.
                                if (bCAInRow)
                                {
                                    nXMAPositionTemp = iKARR.GetKnitRowReferenceInKASegment(aInf.Tka.XStart);
                                    if (-3 == nXMAPositionTemp)
                                    {
                                        nXMAPositionTemp = iKARR.GetKnitRowReferenceId();
                                    }
                                }
                                else
                                {
                                    nXMAPositionTemp = iKARR.GetKnitRowReferenceId();
                                }

                                // The don't-care count comes from a one-row rectangle at the KA
                                // start, as wide as the module.
                                if (AdjustInsertAreaInfo(aInf, aInf.LenSearch, ref aInf.nCount, ref aInf.nRest))
                                {
                                    Rect tmpRect = new Rect(aInf.Tka.XStart, nXMAPositionTemp, aInf.ModSizex, 1.0);
                                    iKe.GetRowInfoDataI(r, StateDataBase).CalculateDontCareAreas(iKARR.GetKeRowInfoData(false), out var minDCaresLeft,
                                        out var minDCaresRight, tmpRect);
                                    aInf.Tka.DCares = minDCaresLeft;
                                    aInf.IsValidInfo = true;
                                }
                            }
                        }
                        // KE not visible
                        else if (-3 == aInf.Tka.XStart)
                        {
                            // Mod but no Color
                            if (KeKey16.Empty.Key != aInf.ModNr.Key)
                            {
                                // Spans not placed in the KA are still marked valid;
                                // InsertAreaInfos skips them because of their negative start, and
                                // DoSetOffsets handles them.
                                aInf.InfoType = AreaInfo.EAreaInfoType.eColorlessVRowInfo;
                            }
                            else
                            {
                                aInf.InfoType = AreaInfo.EAreaInfoType.eUnnecessaryInfo;
                            }
                            aInf.IsValidInfo = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For range-mark spans, replaces the KE data once by the variant of the given tile and
        /// width, then takes that width as length and module width and recomputes repeats and
        /// remainder; for example width 9 with no don't-cares gives 1 and 0. It returns false only
        /// when no variant exists.
        /// </summary>
        private bool AdjustInsertAreaInfo(AreaInfo aInf, int lenSearch, ref int nCount, ref int nRest)
        {
            if (aInf.HasVRowRangeMarkSequenz && !aInf.IsDoneAdjustInsertAreaInfo)
            {
                IKeData newKeData = iKaCU.GetKeDataByKey(aInf.KeData.KeElemData.Key, (ushort)aInf.TileNumber,
                    (ushort) lenSearch);
                if (newKeData == null)
                {
                    return false;
                }
                aInf.Length = lenSearch;
                aInf.ModSizex = lenSearch;
                aInf.KeData = newKeData;
                // The variant is addressed as tile 0, and its first tile becomes the span's tile.
                aInf.TileNumber = 0;
                aInf.KeTile = newKeData.KeTiles[0];
                aInf.DontCares = newKeData.VisualRowDontCares[aInf.TileNumber][aInf.VRowIndex];
                aInf.IsDoneAdjustInsertAreaInfo = true;
                nCount = aInf.Length / (aInf.ModSizex - aInf.DontCares);
                nRest = aInf.Length % (aInf.ModSizex - aInf.DontCares);
            }

            return true;
        }

        /// <summary>
        /// Tells whether a KE visual row should be inserted into a KA. It caches a per-row marker
        /// in dictModVRowI: 2 when the KE marks the row as a module-array row, 1 otherwise. The
        /// answer is true for marker 2, for start KEs and for KEs that have colours.
        /// </summary>
        private bool IsModuleArrVisRow([NotNull] IKeData keData, int vRow)
        {
            if (!dictModVRowI.TryGetValue(keData.KeIndex.Key, out int[] valModVRow))
            {
                return false;
            }
            if (valModVRow == null || vRow >= valModVRow.Length)
            {
                return false;
            }
            // Technic/Structure row
            if (-1 == valModVRow[vRow])
            {
                // The tile for the check comes from the KE's row mapping, or is 0 when the KE has
                // no tiles.
                if (keData.IsModuleArrVisRow(vRow, keData.GetTileNumberAndVRowIndex(vRow, out var vRowTile, out _) ? vRowTile : 0))
                {
                    valModVRow[vRow] = 2;
                }
                else
                {
                    valModVRow[vRow] = 1;
                }
            }
            // Without start keys every row counts as not insertable.
            if (null == keysStart)
            {
                return false;
            }
            if (1 < valModVRow[vRow] || 0 != keysStart[keData.KeIndex.Key].Key || 0 < keData.ColorCount)
            {
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// For each row, copies the NAs and colours of each KE span from the KE's technic reference
        /// row into the pattern. Full repeats are copied first and then the remainder. Control data
        /// is not inserted and source colours are used where the target is empty; both inserter
        /// flags are set back afterwards.
        /// </summary>
        private void Substitute(int fromRowIndexSI, int toRowIndexSI)
        {
            int nxSize = StateDataBase.NrOfNeedles;
            // DefaultMaValue, wobei "setModKey" nicht gesetzt wird (=0)
            NeedleDataKind ssMa = NeedleDataKind.NeedleActionFront |
                                  NeedleDataKind.NeedleActionRear;
            // Only NA and colour data of both beds is copied.
            ssMa |= NeedleDataKind.ColorIndexFront |
                    NeedleDataKind.ColorIndexRear /* other version: |
                    NeedleDataKind.KnittingModeFront |
                    NeedleDataKind.KnittingModeRear */;
            //----------------------------------------------------------
            nFirstInsideCol = 0;
            nLastInsideCol = StateDataBase.NrOfNeedles - 1;

            // Both inserters must have these settings before the loop and are set back after it.
            iKe.DoInsertControlData = false;
            iKe.UseSrcColorOnEmpty = true;
            iKeRel.DoInsertControlData = false;
            iKeRel.UseSrcColorOnEmpty = true;
            iKeRel.IsRelativeRacking = true;
            //
            for (int nIndex = fromRowIndexSI; nIndex <= toRowIndexSI; nIndex++)
            {
                Position<int> posSrcA = Position<int>.Empty;
                Position<int> posDstA = Position<int>.Empty;
                
                IRowData r = srcIRowDatas[nIndex];
		        // Rows whose racking control data reports IsVjaV use the relative inserter.
		        bool isVJACA = r?.GetOrDefault<IControlDataKnittingInRacking>(ControlDataKind.KnittingInRacking)?.IsVjaV ?? false;
                int nXCA = r?.GetOrDefault<IControlDataCA>(ControlDataKind.CA).Key?.Key ?? Key16.Empty.Key;
                bool isCAInRow = 0 != nXCA;
                INeedleDataSymbolId tmpSymbolId = r.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
                INeedleDataKeKey tmpKeKey = r.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);
                INeedleDataKeOffsetX tmpKeOffX = r.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX);
                INeedleDataKeOffsetY tmpKeOffY = r.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY);
                INeedleDataJacquardKey tmpJacquardKey = r.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey);

                tmpSymbolId.TryGetInternalBuffer(out var aSymbolIdSs);
                tmpKeKey.TryGetInternalBuffer(out var aKey16NrSKey);
                tmpKeOffX.TryGetInternalBuffer(out var asXOffsetSX);
                tmpKeOffY.TryGetInternalBuffer(out var asYOffsetSY);
                tmpJacquardKey.TryGetInternalBuffer(out var aJacquardKeyS);

                int nXStart = nFirstInsideCol;
                for (; nXStart < nxSize && nXStart <= nLastInsideCol; nXStart++)
                {
                    // Same KE candidate test as the insertion pass, with the key bounds checked
                    // here.
                    if (0 != aSymbolIdSs[nXStart] &&
                        0 != aKey16NrSKey[nXStart].Key &&
                        aKey16NrSKey[nXStart].Key < iKaCU.MaxModNrSize &&
                        defaultNeedleData.DefaultKeOffsetXValue != asXOffsetSX[nXStart] &&
                        defaultNeedleData.DefaultKeOffsetYValue != asYOffsetSY[nXStart] &&
                        0 == aJacquardKeyS[nXStart].Key)
                    {
                        Key16 usModNrSy;
                        usModNrSy.Key = aKey16NrSKey[nXStart].Key;
                        var usYOffsetSy = asYOffsetSY[nXStart];
                        IKeData keData = iKaCU.GetKeDataByKey(usModNrSy.Key);

                        // Skips every needle of an unknown key; the decrement lets the loop's
                        // increment land on the first needle with another key.
                        if (null == keData)
                        {
                            while (nXStart < nxSize && nXStart <= nLastInsideCol)
                            {
                                if (usModNrSy.Key != aKey16NrSKey[nXStart].Key)
                                {
                                    break;
                                }
                                nXStart++;
                            }
                            // the position with the other key is checked again
                            nXStart--;
                            continue;
                        }
                        int AllWidthN = keData.Width;
                        // Only tile 0 is used here; rows outside the KE's visual rows move on by
                        // one needle.
                        int allVRowY = usYOffsetSy + keData.VisualRowOffset;
                        if (allVRowY >= keData.NumberVisualRows || allVRowY < 0)
                        {
                            continue;
                        }
                        var nDCaresSy = keData.VisualRowDontCares[0][allVRowY];
                        var nxTmp = nXStart;
                        // Counts the needles that continue the key and offset sequence from
                        // nXStart.
                        GetSpanLength(asYOffsetSY, asXOffsetSX, aKey16NrSKey, usYOffsetSy, nXStart, usModNrSy.Key, isCAInRow, AllWidthN,  nDCaresSy, out var usXOffsetSX, out var nSpanLenXSX);
                        if (0 == nSpanLenXSX)
                        {
                            continue;
                        }
                        // Moves to the span's last needle so the loop continues after it.
                        nXStart += nSpanLenXSX - 1;
                        
                        //
                        // ===================================================================================
                        // find the right color RingCopy (insert modul to temporäre Row)
                        if (AllWidthN - nDCaresSy <= 0)
                        {
                            continue;
                        }
                        if (iKaCU.MaxModSizey <= allVRowY)
                        {
                            continue;
                        }

                        // Full repeats and remainder, for example span 13 with width 6 and 1
                        // don't-care gives 2 repeats from nxTmp and 3 needles from nxTmp + 10.
                        int nAllSearchLen = nSpanLenXSX / (AllWidthN - nDCaresSy);
                        int nLen = nSpanLenXSX % (AllWidthN - nDCaresSy);
                        // The source row is the KE's technic reference row for that visual row.
                        posSrcA.Y = keData.VisualRowsTechnicReferenceRowId[0][allVRowY];
                        posDstA.Y = r.RowIndex;
                        
                        if (isVJACA)
                        {
                            if (0 < nAllSearchLen)            
                            {
                                posSrcA.X = usXOffsetSX; 
                                posDstA.X = nxTmp; 
                                int _ = AllWidthN - nDCaresSy;
                                iKeRel.InsertTo(keData.KeElemData.StateData, StateDataBase, posSrcA, posDstA, _, nAllSearchLen, ssMa);
                            }

                            if (0 < nLen)       
                            {
                                posSrcA.X = usXOffsetSX; 
                                // The remainder is placed after the full repeats. The step here is
                                // the repeat length above, AllWidthN -
                                // nDCaresSy.
                                posDstA.X = nxTmp + (AllWidthN - nDCaresSy) * nAllSearchLen;
                                iKeRel.InsertTo(keData.KeElemData.StateData, StateDataBase, posSrcA, posDstA, nLen, 1, ssMa);
                            }
                        }
                        else
                        { 
                            if (0 < nAllSearchLen)            
                            {
                                posSrcA.X = usXOffsetSX; 
                                posDstA.X = nxTmp;
                                int _ = AllWidthN - nDCaresSy;
                                iKe.InsertTo(keData.KeElemData.StateData, StateDataBase, posSrcA, posDstA, _, nAllSearchLen, ssMa);
                            }

                            if (0 < nLen)       
                            {
                                posSrcA.X = usXOffsetSX; 
                                posDstA.X = nxTmp + (AllWidthN - nDCaresSy) * nAllSearchLen;
                                iKe.InsertTo(keData.KeElemData.StateData, StateDataBase, posSrcA, posDstA, nLen, 1, ssMa);
                            }
                        }
                    }
                }
            }
            //----------------------------------------------------------
            iKe.DoInsertControlData = true;
            // Restores the inserter settings that the insertion pass relies on.
            iKe.UseSrcColorOnEmpty = false;
            iKeRel.DoInsertControlData = true;
            iKeRel.UseSrcColorOnEmpty = false;
        }

        /// <summary>
        /// get span length for visual rows
        /// </summary>
        /// <param name="usYOffset">offset in y direction of the modul</param>
        /// <param name="nx">x position to start</param>
        /// <param name="usModNr">modul id</param>
        /// <param name="isCAInRow">true: there is a CA entry in the row</param>
        /// <param name="nModSizex">full length of the Modul</param>
        /// <param name="nDCares">number of don't cares in the modul</param>
        /// <param name="firstNoDontCare">column position of the first no don't care</param>
        /// <param name="lastNoDontCare">column position of the last no don't care</param>
        /// <param name="usYOffsetBef">before ke y position in case of vRowRangeMarkSequenz</param>
        /// <param name="usXOffsetBef">before ke x position in case of vRowRangeMarkSequenz</param>
        /// <param name="usModNrBef">before ke modul id in case of vRowRangeMarkSequenz</param>
        /// <param name="hasVRowRangeMarkSequenz">in case of vRowRangeMarkSequenz true otherwise false</param>
        /// <param name="usXOffset">x position of the ke in a structure</param>
        /// <param name="nLength">length of the spaning of the modul</param>
        /// <param name="nExpansionL">needles lefte of the modul possible by don't care</param>
        /// <param name="nExpansionR">needles right of the modul possible by don't care</param>
        private void GetSpanLength(
            ushort usYOffset, int nx, ushort usModNr, bool isCAInRow, int nModSizex, int nDCares, int firstNoDontCare, int lastNoDontCare,
            ushort usYOffsetBef, ushort usXOffsetBef, ushort usModNrBef, bool hasVRowRangeMarkSequenz,
            out ushort usXOffset, out int nLength, out int nExpansionL, out int nExpansionR)
        {
            // Counts consecutive needles with the module key and the front colour of the first
            // needle whose x offset rises by one from the starting offset. The first test groups
            // as (x matches or range mark) and y matches, because | binds tighter than &&. After a
            // full module width the count wraps back to the start offset for CA rows and
            // range-mark rows, and stops otherwise. Expansions are added at the end.
            nExpansionL = 0;
            nExpansionR = 0;
            nLength = 0;
            int nxSize = StateDataBase.NrOfNeedles;
            int nxTmp = nx;
            
            usXOffset = asXOffsetInternal[nxTmp];
            ushort usXOffsetXAdd = asXOffsetInternal[nxTmp];
            ushort usXOffsetTmp = usXOffset;
            bool setXOffset = false;
            
            int x = 0;
            int nModWidth = nModSizex - nDCares;
            int nStep = 0;
            Key16 sKey16 = aColorFrontInternal[nxTmp];
            
            while (nxTmp < nxSize && nxTmp <= nLastInsideCol && usModNr == aKey16NrInternal[nxTmp].Key && sKey16.Key == aColorFrontInternal[nxTmp].Key)
            {
                // normal case
                if (usXOffsetXAdd == asXOffsetInternal[nxTmp] | hasVRowRangeMarkSequenz && usYOffset == asYOffsetInternal[nxTmp])
                {
                    usXOffsetTmp = asXOffsetInternal[nxTmp];
                    nLength++;
                }
                // Error case x-offset jump from last to first row
                else
                {
                    // A y change ends the run; an x jump at the same y ends it and suppresses the
                    // right expansion.
                    if (usYOffset != asYOffsetInternal[nxTmp])
                    {
                        break;
                    }
                    // offset jump from Yn to Y0 and are no spaning modules there
                    setXOffset = true;
                    break;
                }
                nxTmp++;
                usXOffsetXAdd++;
                x++;
                // corruption problems
                if (nModWidth <= x)
                {
                    // CA := true i.e. jacquard blocks && correct
                    if (isCAInRow) 
                    {
                        // With CA or range marks, the expected x offset starts again at the run's
                        // first offset, for example 0, 1, 2, 3, 0, 1 for width 4.
                        x = 0;
                        usXOffsetXAdd = usXOffset;
                    }
                    else
                    {
                        if (hasVRowRangeMarkSequenz)
                        {
                            x = 0;
                            usXOffsetXAdd = usXOffset;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
            
            bool isNoChange = usYOffsetBef == usYOffset && usXOffsetBef == usXOffset && usModNrBef == usModNr;
            // The left expansion equals the starting offset and is added only when the span starts
            // on the first non-don't-care and is not a continuation of the previous span.
            if (firstNoDontCare == usXOffset && !isNoChange)
            {
                nExpansionL += usXOffset;
            }
            // Right expansion, for example width 8 ending at offset 5 gives 2.
            if (lastNoDontCare == usXOffsetTmp && !setXOffset)
            {
                nExpansionR += nModSizex - 1 - usXOffsetTmp;
            }
        }

        /// <summary>
        /// Variant used by Substitute on the buffers passed in: it requires the exact x sequence
        /// and the same y, and wraps only in CA rows; for example width 4 outside CA stops after 4
        /// needles.
        /// </summary>
        private void GetSpanLength(ushort[] asYOffsetSY, ushort[] asXOffsetSX, KeKey16[] aKey16NrSKey, ushort usYOffset, int nx, ushort usModNr, bool isCAInRow, int nModSizex, int nDCares, out ushort usXOffset, out int nLength)
        {
            nLength = 0;
            int nxSize = StateDataBase.NrOfNeedles;
            int nxTmp = nx;
            usXOffset = asXOffsetSX[nxTmp];
            ushort usXOffsetXAdd = asXOffsetSX[nxTmp];
            int x = 0;
            int nModWidth = nModSizex - nDCares;

            while (nxTmp < nxSize && nxTmp <= nLastInsideCol && usModNr == aKey16NrSKey[nxTmp].Key)
            {
                if (usXOffsetXAdd != asXOffsetSX[nxTmp] || usYOffset != asYOffsetSY[nxTmp])
                {
                    break;
                }
                nLength++;
                nxTmp++;
                usXOffsetXAdd++;
                x++;

                if (nModWidth <= x)
                {
                    if (!isCAInRow)
                    {
                        break;
                    }
                    x = 0;
                    usXOffsetXAdd = usXOffset;
                }
            }
        }

        /// <summary>
        /// get span length 
        /// </summary>
        /// <param name="nx">x position to start</param>
        /// <param name="nLength">legth of the same modules</param>
        private void GetSpanLength(int nx, out int nLength)
        {
            // Counts needles from nx with the same front/rear NAs and colours as nx and no symbol,
            // KE or Jacquard key; it returns 0 when nx is out of range.
            nLength = 0;
            int nxSize = StateDataBase.NrOfNeedles;
            int nxTmp = nx;
            if (nxTmp < 0 || nxTmp >= nxSize)
            {
                return;
            }
            NeedleActionId ssNaFront = aNaFrontInternal[nxTmp];
            NeedleActionId ssNaRear = aNaRearInternal[nxTmp];
            Key16 sKey16 = aColorFrontInternal[nxTmp];
            Key16 ssKey16  = aColorRearInternal[nxTmp];
            for (; nxTmp < nxSize && nxTmp <= nLastInsideCol; nxTmp++)
            {
                if (0 != aSymbolIdInternal[nxTmp] || Key16.Empty.Key != aKey16NrInternal[nxTmp].Key ||
                    JKey16.Empty.Key != aJacquardKeyInternal[nxTmp].Key ||
                    ssNaFront != aNaFrontInternal[nxTmp] ||
                    ssNaRear != aNaRearInternal[nxTmp] ||
                    sKey16.Key != aColorFrontInternal[nxTmp].Key ||
                    ssKey16.Key != aColorRearInternal[nxTmp].Key)
                {
                    break;
                }
                nLength++;
            }
        }

        /// <summary>
        /// is there more than one element in one visual row
        /// </summary>
        /// <param name="nxFrom"></param>
        /// <param name="nxTo"></param>
        /// <param name="aKey16NrVRw"></param>
        /// <param name="asYOffsetVRw"></param>
        /// <returns></returns>
        private bool MoreRowsInVisRow(int nxFrom, int nxTo, INeedleDataKeKeyRw aKey16NrVRw, INeedleDataKeOffsetYRw asYOffsetVRw)
        {
            // Returns true when any KE at a needle in the range has a visual row that spans more
            // than one technic row (tile 0). It also returns false on a bad range or when the row
            // buffers of the current row have not been loaded.
            if (nxFrom < 0 || nxFrom >= StateDataBase.NrOfNeedles ||
                nxTo < 0 || nxTo >= StateDataBase.NrOfNeedles ||
                null == aKey16NrVRw ||
                null == asXOffset ||
                null == asYOffsetVRw ||
                null == aNaRear)
            {
                return false;
            }

            int nxSize = StateDataBase.NrOfNeedles;

            var nxLocal = nxFrom;
            for (; nxLocal < nxSize && nxLocal <= nxTo; nxLocal++)
            {
                KeKey16 usModul = aKey16NrVRw[nxLocal];
                if (0 != usModul.Key && usModul.Key < iKaCU.MaxModNrSize)
                {
                    ushort vSrcY = asYOffsetVRw[nxLocal];

                    IKeData keData = iKaCU.GetKeDataByKey(usModul.Key);
                    if (null == keData)
                    {
                        continue;
                    }
                    // Visual rows beyond the KE are ignored.
                    int keVRow  = vSrcY + keData.VisualRowOffset;
                    if (keVRow >= keData.NumberVisualRows)
                    {
                        continue;
                    }

                    if (1 < keData.VisualRowRowsCount[0][keVRow])
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Snapshots the rows, rejects input with a KE of negative metadata version or with
        /// Jacquard symbol rows, and sizes the KA numbering. It then creates empty TKA arrays and
        /// row markers for each KE, registers a renamed clone of every KA, and clears the
        /// failed-key cache.
        /// </summary>
        private bool InitKENrVRowField()
        {
            tmpIRowData = null;
            // Falls back to State when Expand is called without StateDataBase set.
            if (null != StateDataBase)
            {
                srcIRowDatas = StateDataBase.Rows.ToArray();
                iKaCU.SrcState = StateDataBase;
                defaultNeedleData = StateDataBase.DefaultNeedleData;
            }
            else
            {
                srcIRowDatas = State.Rows.ToArray();
                iKaCU.SrcState = State;
                defaultNeedleData = State.DefaultNeedleData;
            }

            iKaCU.PatternData = PatternProject;

            // KE with future version exists
            var invalidKE = iKaCU.DictKe.Select(d => d.Value).FirstOrDefault(i => i.KeElemData.MetaData.ValidOfVersion < 0);
            if (invalidKE != null)
            {
                // Adds a message naming the first such KE and stops the expansion.
                AddMessage(new EKA_InvalidKnittingElementMessage(invalidKE.KeElemData.MetaData.Name, (IEnumerable<(uint? X, uint Y, ControlDataKind? OEM)>?)null));
                return false;
            }

            // Error Situation odd/even for first KE row
            var rowsJcSymbols = iKaCU.GetRowsJcSymbols();
            // Only the first Jacquard symbol row is reported; the message type depends on whether
            // that row has a CA.
            if (null != rowsJcSymbols && rowsJcSymbols.Any())
            {
                (IRowData, int) rowJc = rowsJcSymbols.FirstOrDefault();
                var pos = State.GetPositionIdsAtIndex(rowJc.Item2, rowJc.Item1.RowIndex);
                var searchQueryBuilder = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();
                var searchPoint = new List<string>() {searchQueryBuilder.SearchPointById(pos.X, pos.Y)};
                if (Key16.Empty.Key == (rowJc.Item1.GetOrDefault<IControlDataCA>(ControlDataKind.CA)?.Key?.Key ?? Key16.Empty.Key))
                {
                    AddMessage(new EKA_JacquardSymbolNoCaMessage(iKaCU.SrcState, searchPoint, pos));    
                }
                else
                {
                    AddMessage(new EKA_JacquardSymbolMessage(iKaCU.SrcState, searchPoint, pos));    
                }
                
                return false;
            }
            

            KaCountStart = 0;
            
            keysStart = iKaCU.GetStartKEKeys();
            // Counts the start rows in the stored range; vecRowStartKArr receives the values for
            // the start KAs.
            KaCountStart = iKaCU.GetCountStartRow(srcIRowDatas, fromRowIndex, toRowIndex, keysStart, out vecRowStartKArr);

            // Sum of Width over the visual rows of tile 0 of all drawing modules, for example
            // width 10 with 3 rows adds 30.
            long nSizeKeWithAllTiles = 0;
            foreach (KeyValuePair<uint, IKeData> keyValuePair in iKaCU.DictKe)
            {
                if (keyValuePair.Value.IsDrawingModul())
                {
                    var visualWidth = keyValuePair.Value.Width;
                    int tilesWithAllTiles = keyValuePair.Value.VisualRowRowsCount[0].Length;
                    for (int i = 0; i < tilesWithAllTiles; i++)
                    {
                        nSizeKeWithAllTiles += visualWidth;
                    }
                }
            }

            var iKeDataArr = iKaCU.DictKa.Select(v => (v.Value)).ToList();
            // Global KA count: the rounded ratio of that sum to the spare state width, plus 1; for
            // example 30 / 8 = 3.75 gives 4 + 1 = 5. A spare width of 0 uses ratio 1.
            int iGlScalier = (int)(((iKaCU.MaxStateWidth - StateDataBase.NrOfNeedles) == 0 ? 1.0 : (double)nSizeKeWithAllTiles / (double)(iKaCU.MaxStateWidth - StateDataBase.NrOfNeedles)) + 0.5) + 1;
            
            // Example: with iKaCU.MaxKaNrSize 10, 5 global KAs and 2 start rows, KaGlobal_1 is 11,
            // KaGlobal_A1 is 16 and MaxKaNrSize is 18.
            MaxKaNrSize = iKaCU.MaxKaNrSize;
            MaxKaNrSize += 1;
            KaGlobal_1 = MaxKaNrSize;
            MaxKaNrSize += iGlScalier;
            KaGlobal_A1 = MaxKaNrSize;
            MaxKaNrSize += KaCountStart;
            IsKwMode = iKaCU.SrcState.IsStateKw;

            // KA keys, then every global number from KaGlobal_1 up to MaxKaNrSize - 1.
            arrListKey16s = new List<Key16>();
            iKeDataArr.ForEach(i => arrListKey16s.Add(i.KaElemData.Key));
            for (int xx = 0; xx < (KaCountStart + iGlScalier); xx++)
            {
                arrListKey16s.Add(new Key16((ushort)(KaGlobal_1 + xx)));
            }
            dictTKAVRowArrP = new Dictionary<ushort, List<TKA>[]>();
            dictNaTKAArrP = new Dictionary<uint, List<TKA>>();
            dictModVRowI = new Dictionary<ushort, int[]>();
            
            iKaCU.DictKe.ForEach(ke =>
            {
                // One TKA slot and one marker per row of the KE's state; markers start at -1 (not
                // checked).
                List<TKA>[] matrixKa = new List<TKA>[ke.Value.KeElemData.StateData.NrOfRows];
                dictTKAVRowArrP.Add((ushort)ke.Key, matrixKa);
                int[] cIndexKa = new int[ke.Value.KeElemData.StateData.NrOfRows];
                for (int xx = 0; xx < ke.Value.KeElemData.StateData.NrOfRows; xx++)
                {
                    cIndexKa[xx] = -1;
                }
                dictModVRowI.Add((ushort)ke.Key, cIndexKa);
            });
            foreach (IKeData iKeData in iKeDataArr)
            {
                IKAArrangement ikaKA = iKaCU.GetKARRObject();

                // Works on a clone, so the KAs stored in the project stay unchanged.
                ikaKA.KA = ((IPhxCloneable<IModuleArrangementData>)iKeData.KaElemData).PhxClone();
                ikaKA.KaNumber = ikaKA.KA.Key.Key; 
                // The name is prefixed with iKaCU's temporary KA name.
                ikaKA.KA.MetaData.Name = iKaCU.GetTmpKAName() + ikaKA.KA.MetaData.Name; 
                ikaKA.IsGlobalKA = false;
                ikaKA.IsKnitAndWearModePat = iKaCU.SrcState.IsStateKw;
                ikaKA.OldSizeKA = ikaKA.KA.StateData.NrOfNeedles;
                iKaCU.InsertKnittingArrToList(ikaKA.KaNumber, ikaKA);
            }

            // One slot per possible module key; a non-zero entry marks a key whose KE could not be
            // resolved.
            aKey16Fail = new Key16[iKaCU.MaxModNrSize];
            var nFailTemp = iKaCU.MaxModNrSize;
            for (var nFail = 0; nFail < nFailTemp; nFail++)
            {
                aKey16Fail[nFail].Key = 0;
            }
            return true;
        }

        /// <summary>
        /// Registers one KA for each number from KaGlobal_1 up to MaxKaNrSize - 1, created empty in
        /// the given or the project collection. Those from KaGlobal_A1 on become start KAs and take
        /// their MaxVisualRow from vecRowStartKArr in order. An entry is registered even when
        /// creation returned null.
        /// </summary>
        private void GetGlobalKaArr()
        {
            int _ = 0;
            int nLineY = 0;
            int nlimKa = Math.Abs(MaxKaNrSize - KaGlobal_1);
            int nXATemp = Math.Abs(KaGlobal_A1 - KaGlobal_1);
            for (; _ < nlimKa; _++)
            {
                IModuleArrangementData iKA = iKAFromS.CreateEmptyKnittingArrangement(ModuleArrangementCollection != null ? ModuleArrangementCollection : PatternProject.ModuleArrangementCollection);
                IKAArrangement iKARR = iKaCU.GetKARRObject();

                if (null != iKARR)
                {
                    if (null != iKA)
                    {
                        iKARR.KA = iKA;
                        iKARR.KA.MetaData.Name = iKaCU.GetTmpKAName(); 
                        iKARR.KA.MetaData.Name += "Global " + (KaGlobal_1 + _); 
                        iKARR.OldSizeKA = iKA.StateData.NrOfNeedles;
                        iKARR.IsGlobalKA = true;
                        // With the example above, indices 5 and 6 (numbers 16 and 17) become start
                        // KAs.
                        if (_ >= nXATemp)
                        {
                            iKARR.IsGlobalStartKA = true;
                            if (nLineY < vecRowStartKArr.Count)
                            {
                                iKARR.MaxVisualRow = vecRowStartKArr[nLineY];
                            }
                            nLineY++;
                        }
                    }
                    iKARR.KaNumber = KaGlobal_1 + _;
                }
                iKaCU.InsertKnittingArrToList(KaGlobal_1 + _, iKARR);
            }
        }

        /// <summary>
        /// Builds one unchecked TKA (XStart -1, NewWidth -1) for each key; a null key list gives
        /// null.
        /// </summary>
        private List<TKA> GetKATKAList(List<Key16> arrListKey16)
        {
            if (null == arrListKey16)
            {
                return null;
            }
            var tkaList = new List<TKA>();
            foreach (var kEy in arrListKey16)
            {
                tkaList.Add( new TKA() {KANr = kEy, XStart = -1, DCares = 0,  IsAddTmp = false, NewWidth = -1} );
            }
            return tkaList;
        }

        /// <summary>
        /// CheckForColorEntries searches for entries with Color but the NAs, which surround it are no wito or weiß.
        /// </summary>
        /// <param name="r"></param>
        /// <param name="nFirstCol"></param>
        /// <param name="nLastCol"></param>
        /// <returns></returns>
        private void CheckForColorEntries(IRowData r, int nFirstCol, int nLastCol)
        {
            // Clears front and rear colours at needles whose NA on that bed is not knitting,
            // writing both the view and the internal buffer. Only the changed sides are set back
            // on the row, and the row's buffers must already be loaded by GetArrayDatas.
            if (null == r)
            {
                return;
            }
		    int nSize = r.State.NrOfNeedles;
		    bool wasFrontModification = false;
		    bool wasRearModification = false;

		    for (int nx = nFirstCol; nx <= nLastCol && nx < nSize; nx++)
		    {
		        if (Key16.Empty.Key != aColorFrontInternal[nx].Key && 
                    !NeedleActionIdExtensionInData.IsKnitting(aNaFrontInternal[nx]))
                { 
                    aColorFront[nx] = Key16.Empty;
                    aColorFrontInternal[nx] = Key16.Empty;
                    wasFrontModification = true; 
                }
                if (Key16.Empty.Key != aColorRearInternal[nx].Key &&  
                    !NeedleActionIdExtensionInData.IsKnitting(aNaRearInternal[nx]))
                {
                    aColorRear[nx] = Key16.Empty;
                    aColorRearInternal[nx] = Key16.Empty;
                    wasRearModification = true;
                }
            }

            // Colour data is written back only for a bed where a needle changed.
            if (wasFrontModification) {
                r.Set(NeedleDataKind.ColorIndexFront, aColorFront);
            }
            if (wasRearModification) {
                r.Set(NeedleDataKind.ColorIndexRear, aColorRear);
            }
        }
        
        private void CalculateFormModulsToKnittingArr(int fromRowIndexFI, int toRowIndexFI)
        {
            // Has iKaCU put the form modules of the range into the KAs, before the KAs are checked
            // and rows are inserted.
            iKaCU.InsertFormModulsToArr(fromRowIndexFI, toRowIndexFI);
        }
    }
}
