/*
 * Builds and looks up the working data used to place knitting modules into module arrangements for
 * one source state block. Setting SrcState runs Init. InitWorkData then resets the per-row work
 * tables and the per-visual-row table of global arrangements. Arrangements live in
 * aKAArrangementList, which is filled by index through InsertKnittingArrToList. The first global
 * arrangement and the first global start arrangement are found lazily and cached in ModArrGlob_1
 * and ModArrGlob_A1. Module data is fetched from dictionaries keyed by a packed uint.
 * IsModulInKnittingArr scans an arrangement's search row for a column whose module key and stored
 * attributes match the request.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Technic
{
    public partial class KACreateUtil : IKACreateUtil
    {
        // Another version's "no layer" KwLayer values (None/Undefined/Undefiniert/Default) and its free
        // space layer, as in-memory per-file marks; never written out.
        private const KwLayer NoLayer = (KwLayer)0xFE;
        private const KwLayer FreeSpaceLayer = (KwLayer)0xFD;

        // Another version's NeedleDataKind.Full / the AllKw and AllIr masks: every needle data kind.
        private const NeedleDataKind AllNeedleDataKinds = (NeedleDataKind)(-1L);

        // The labels of the start, repeat and end span of a matching insert (another version's
        // StartSpan/RepeatSpan/EndSpan, read back from the matcher's list as First/Second/Last:
        // "second matches is the whole pattern repeat"); in memory only, never written to needle data.
        private const NeedleRangeMark StartSpanMark = (NeedleRangeMark)0xF0;
        private const NeedleRangeMark RepeatSpanMark = (NeedleRangeMark)0xF1;
        private const NeedleRangeMark EndSpanMark = (NeedleRangeMark)0xF2;


        #region Fields

        /// <summary>
        /// Name handed out by GetTmpKAName.
        /// </summary>
        public const string TmpMa = "TmpMA";

        private IStateDataBase srcState; // aktueller Stateblock, der gerade bearbeitet wird

        private IDefaultNeedleData defaultData;

        private int regionIndex;   // verwendete Regionsindex
        /// <summary>
        /// Backing field of MaxModSizey; only the property reads and writes it here.
        /// </summary>
        private int maxModulSizey;

        private int maxModulNrSize ; // Aktuelle Groesse eines ModulListenPlatzes (Nadelanzahl/2)
        private int maxKaNrSize ; // Aktuelle Groesse eines KAListenPlatzes
        /// <summary>
        /// Widest shape excess seen on the left and right by CheckDimensions(keItem, ...) for rows
        /// longer than the state. InitWorkData resets both to 0, and CheckDimensions() calls
        /// AdjustArraySizes only when one of them is positive.
        /// </summary>
        int appendCountLeft = 0;
        int appendCountRight = 0;

        private int colorCount = 0; // Anzahl der Farben, die verwendet werden sollen

        private ISinglePatternData singlePattern;

        #region Hashsets für InValid und Valid Module in Deutsch Anfangen

        /// <summary>
        /// Gültige Module
        /// </summary>
        private HashSet<KeKey16> hSetValidKeyNr = new HashSet<KeKey16>();

        /// <summary>
        /// Ungültige bekannte Module
        /// </summary>
        private HashSet<KeKey16> hSetInValidKeyNr = new HashSet<KeKey16>();

        /// <summary>
        /// Keys that IsModulValidForKArr found to be the picking-up element or the start element
        /// module. They are kept apart from hSetValidKeyNr so a caller can still accept them by
        /// passing bBundNotValid = false.
        /// </summary>
        private HashSet<KeKey16> hSetBundKeyNr = new HashSet<KeKey16>();

        #endregion

        Phx.Components.Data.PatternData.State.IRowData maxFilledRow;
        /// <summary>
        /// Needle count indexed by the raw module key. GetNrOfNeedles returns 0 for keys past its
        /// end or while it is null.
        /// </summary>
        private int[] aModulNrColSize;

        /// <summary>
        /// Arrangement index resolved for each visual row, with -1 meaning not yet resolved.
        /// InitWorkData sizes it as the number of visual rows plus one. GetGlobalKnitArr and
        /// CheckGlobalKa fill it.
        /// </summary>
        private int[] aGlobalVisualRowStart;


        private KAArrangement pKAArrangementData;
        private KeKey16[] pusModulNrAnfang;

        private bool[] aEnablePositions; // Positionen innerhalb des letzte Modules: soll gefüllt oder auslassen werden

        /// <summary>
        /// One freshly initialised TAssignRow per RowId of the rows registered by InitWorkData.
        /// Dictionary.Add throws if two rows in that range share a RowId.
        /// </summary>
        private Dictionary<uint, ITAssignRow> dictWorkUidRow;
        private Dictionary<uint, ITAssignRow> dictTransferRanges;
        private List<IRowData> aListWorkUidRow; // Rows mit allen Modulen

        private IColorLut[][] aColorLutWork; // Farbumwandlung

        private IModuleData iNotKnitElement;
        private IModuleCollection keCollection;
        private IModuleArrangementCollection kaCollection;

        private int nLastVisualRow;

        /// <summary>
        /// GetGlobalKnitArr returns 0 until InitWorkData has set this flag.
        /// </summary>
        private bool initWorkDataDone;
        /// <summary>
        /// Cleared by InitWorkData, so the next GetGlobalKnitArr call registers the global start
        /// arrangements again into the newly allocated aGlobalVisualRowStart.
        /// </summary>
        private bool globalStartRowsRegistered;

        private bool bInsertRowControlData;
        private bool bUseModulColor; // Module benutzen Farben (sonst AbfallModule)
        private bool isNoCopyML;
        private bool isNoCopySunken;
        private bool isCaAndReferenceRowNotModulRow;
        private bool bSplitGNAFlottung ;

        private bool isPatternRowIsKnitRowCanNotUsed;
        private bool isPatternRowIsNoKnitRowCanNotUsed;

        private byte ubStateModul;

        private bool isKwMode;

        #endregion

        #region Test-Settings
        private bool bInitDone;
        private bool bGlobalMatchingModuls;

        #endregion

        private List<List<List<KAFormModAttrib>>> kaFormModulRowList = new List<List<List<KAFormModAttrib>>>();

        private ShapeBorder shapeBorder; // created with the state in GetNarrowingWideningAttribs

        private RowColDataCache rowColDataCache; // created with the state in InitWorkData

        IFairIsleDoubling doublingI = new FairIsleDoubling();

        bool hasStateFormmodulsInserted = false;
        bool isAnyFormtransferInserted = false;
        List<IRowData> aTransferkey;
        bool hasMessageCaMaSegment = false;

        #region Properties

        /// <summary>
        /// Every assignment runs Init, including reassigning the same state, so the state must be
        /// complete before it is set.
        /// </summary>
        public IStateDataBase SrcState
        {
            get => srcState;
            set
            {
                srcState = value;
                Init();
            }
        }

        public IPatternProjectData PatternData { get; set; }

        public ISinglePatternData SinglePattern { get; set; }
        public int RegionIndex { get => regionIndex; set => regionIndex = value; }

        public bool IsKwMode { get => isKwMode; set => isKwMode = value; }
        public int MaxModSizey { get => maxModulSizey; protected set => maxModulSizey = value; }
        public int MaxModNrSize { get => maxModulNrSize; protected set => maxModulNrSize = value; }

        public int MaxKaNrSize { get => maxKaNrSize; protected set => maxKaNrSize = value; }

        /// <summary>
        /// Same value as the needle threshold used by CheckGlobalKa.
        /// </summary>
        public int MaxStateWidth => 5210;

        public int ColorCount
        {
            get => colorCount;
            set => colorCount = value;
        }

        /// <summary>
        /// These properties return the dictionary instances themselves, so changes made by callers
        /// are seen by the lookups below.
        /// </summary>
        public Dictionary<uint, IKeData> DictKe { get => dictKe; }

        public Dictionary<ushort, IKeData> DictKa { get => dictKa; }

        public Dictionary<uint, IKeData> DictNaKe { get => dictNaKe; }

        #endregion

        //Auswertung von KAArrangements muss Werte aus dieser Page auslesen!

        /// <summary>
        /// Erster Index im KAC zur Form der globalen KAs (ich weiss , etwas kryptisch ...
        /// </summary>
        public int ModArrGlob_1 { get; set; } = 0;
        /// <summary>
        /// aktueller Index im KAC zur Form der globalen KAs (wenn -1 dann kein globales KA gefunden
        /// </summary>
        public int ModArrGlob_X { get; set; } = 0;
        /// <summary>
        /// MaxVisualRow.
        /// </summary>
        public int MaxVisRowGlob_X { get; set; } = 0;

        /// <summary>
        /// Cached index of the first global start arrangement. 0 means not yet searched and -1
        /// means none exists. A match at index 0 leaves the value at 0, so the next call searches
        /// again.
        /// </summary>
        public int ModArrGlob_A1 { get; set; } = 0;

        #region Methods

        /// <summary>
        /// Set through SetKnitRowArr. IsModulInKnittingArr uses it to map a module guid to a global
        /// key.
        /// </summary>
        private IModuleArrangementData KacArr { get; set; }

        /// <summary>
        /// Acts only after CheckDimensions(keItem, ...) has recorded excess width on at least one
        /// side.
        /// </summary>
        public void CheckDimensions()
        {
            if (0 < appendCountLeft || 0 < appendCountRight)
            {
                AdjustArraySizes();
            }
        }
        /// <summary>
        /// Takes the first FormKeTile of the item and maps the visual row to a row index inside the
        /// tile, ignoring function rows. It returns early when either step fails or the index is
        /// outside KeTileVRowList.
        /// </summary>
        public void CheckDimensions(IRegionizedModuleData keItem, int nVRow, KeTile keTile, int length)
        {
            if (keItem == null || keTile == null) { return; }
            FormKeTile fKe = GetListFKeTile(keItem).FirstOrDefault();
            if (fKe == null) { return; }
            int nVIndex = ik.GetLogicalVisualRowInTileWithoutFunctionRows(keTile, nVRow);
            if (nVIndex < 0 || nVIndex >= fKe.KeTileVRowList.Count) { return; }

            // Packs key, tile and length the way GetKeUint does. For example, key 5, tile 2 and
            // length 100 give ((2<<10)+100)<<16 | 5 = 140771333.
            uint key = GetKeUint(keItem.Key, (ushort)keTile.TileNumber, (ushort)length);
            // Lock-Free flag ist für den VorschauCache (KABundCreateUtil.keyTileCache) erforderlich
            if (GetKeDataByKey(key) == null)
            { // Bisher waren alle Module bereits erzeugt und angereichert, bzw. waren schon vorhanden
                // Creates the repeat-range modules for this tile row only when no module data
                // exists yet for the packed key. Repeated calls for the same key therefore create
                // nothing more.
                CreateAndInsertRepeatRangeModuls(fKe, fKe.KeTileVRowList[nVIndex], -1, length, fKe.KeTileVRowList[nVIndex].formKeTile.Side, out _, out _, out _, out _, false, true);
            }

            // A length that fits the state needs no widening. Otherwise each side keeps the
            // largest excess seen, so the arrays are later grown once for the worst row.
            if (length <= SrcState.NrOfNeedles) { return; }
            if (0 < fKe.KeTileVRowList[nVIndex].ShapeExcessWidthLeft)
            {
                appendCountLeft = Math.Max(appendCountLeft, fKe.KeTileVRowList[nVIndex].ShapeExcessWidthLeft);
            }
            if (0 < fKe.KeTileVRowList[nVIndex].ShapeExcessWidthRight)
            {
                appendCountRight = Math.Max(appendCountRight, fKe.KeTileVRowList[nVIndex].ShapeExcessWidthRight);
            }
        }

        /// <summary>
        /// Must run before GetGlobalKnitArr. It clears the error list and creates the work
        /// collections on first use, then empties them so no rows from an earlier range survive.
        /// </summary>
        public void InitWorkData(int fromRowIndex, int toRowIndex)
        {
            KAUtilsErrorList.Clear();

            if (dictWorkUidRow == null)
            {
                dictWorkUidRow = new Dictionary<uint, ITAssignRow>();
            }

            if (dictTransferRanges == null)
            {
                dictTransferRanges = new Dictionary<uint, ITAssignRow>();
            }

            if (aListWorkUidRow == null)
            {
                aListWorkUidRow = new List<IRowData>();
            }

            if (aInsRowRange == null)
            {
                aInsRowRange = new List<IRowData>();
            }

            if (aTransferkey == null)
            {
                aTransferkey = new List<IRowData>();
            }

            dictWorkUidRow.Clear();
            dictTransferRanges.Clear();
            aListWorkUidRow.Clear();
            aInsRowRange.Clear();
            aTransferkey.Clear();

            appendCountLeft = 0;
            appendCountRight = 0;

            // The range is inclusive at both ends, and from > to registers no rows.
            for (int i = fromRowIndex; i <= toRowIndex; i++)
            {
                IRowData row = SrcState.GetRowByIndex(i);
                aListWorkUidRow.Add(row);

                uint key = row.RowId;

                TAssignRow asRow = new TAssignRow();
                asRow.Init();
                dictWorkUidRow.Add(key, asRow);
            }

            initWorkDataDone = true;
            globalStartRowsRegistered = false;

            // One slot longer than the visual row count, so the row number equal to that count is
            // still a valid index.
            aGlobalVisualRowStart = new int[SrcState.GetNrOfVisualRows() + 1];  // jede Reihe wird auf -1 initialisiert
            for (int i = 0; i < aGlobalVisualRowStart.Length; i++)
            {
                aGlobalVisualRowStart[i] = -1;
            }
        }


        public void SetKnitRowArr(IModuleArrangementData kacArr)
        {
            KacArr = kacArr;
        }

        /// <summary>
        /// Grows the list with fresh KAArrangement placeholders until nNumber is a valid index,
        /// then stores the arrangement there. For example, with 2 entries and nNumber 4, nAdd is 3,
        /// indices 2 to 4 are added, and index 4 is overwritten. A negative index or an arrangement
        /// without KA is refused.
        /// </summary>
        public bool InsertKnittingArrToList(int nNumber, IKAArrangement iKarr)
        {
            int count = aKAArrangementList.Count;
            if (nNumber < 0) { return false; }
            if (iKarr == null || iKarr.KA == null) { return false; }
            int nAdd;
            if (nNumber >= count)
            {
                nAdd = nNumber - count + 1;
                for (int i = 0; i < nAdd; i++)
                {
                    KAArrangement ka = new KAArrangement(SrcState, ik, this);
                    aKAArrangementList.Add(ka);
                }
            }
            aKAArrangementList[nNumber] = iKarr as KAArrangement;
            return true;
        }

        /// <summary>
        /// Returns the KA of the entry, or null for a missing list or an index out of range.
        /// </summary>
        public IModuleArrangementData GetKnitArrOfNumber(int nNumber)
        {
            if (aKAArrangementList == null) { return null; }
            if (nNumber < 0 || nNumber >= aKAArrangementList.Count) { return null; }
            return aKAArrangementList[nNumber].KA;
        }

        /// <summary>
        /// A non-zero ModArrGlob_1 is trusted as cached, and a cached -1 fails the range check and
        /// yields null. Otherwise it scans for the first global arrangement that is not a start
        /// arrangement. Unlike GetFirstGlobalKnitArrNr, a miss leaves ModArrGlob_1 at 0.
        /// </summary>
        public IModuleArrangementData GetFirstGlobalKnitArr()
        {
            if (aKAArrangementList == null) { return null; }
            int count = aKAArrangementList.Count;
            if (0 != ModArrGlob_1)
            { // ist bereits definiert ...
                if (ModArrGlob_1 < 0 || ModArrGlob_1 >= count) { return null; }
                return aKAArrangementList[ModArrGlob_1].KA;
            }
            for (int i = 0; i < count; i++)
            {
                if (aKAArrangementList[i].IsGlobalKA && !aKAArrangementList[i].IsGlobalStartKA)
                { // erstes, obere Grenze ist bereits definiert ...
                    ModArrGlob_1 = i;
                    return aKAArrangementList[ModArrGlob_1].KA;
                }
            }
            return null; ;
        }
        /// <summary>
        /// Same search as GetFirstGlobalKnitArr, but a miss stores -1, so later calls return -1 at
        /// once without scanning.
        /// </summary>
        public int GetFirstGlobalKnitArrNr()
        {
            if (aKAArrangementList == null) { return -1; }
            int count = aKAArrangementList.Count;
            if (0 != ModArrGlob_1)
            { // ist bereits definiert ...
                return ModArrGlob_1;
            }
            for (int i = 0; i < count; i++)
            {
                if (aKAArrangementList[i].IsGlobalKA && !aKAArrangementList[i].IsGlobalStartKA)
                { // erstes, obere Grenze ist bereits definiert ...
                    ModArrGlob_1 = i;
                    return ModArrGlob_1;
                }
            }
            ModArrGlob_1 = -1;
            return ModArrGlob_1; ;
        }

        /// <summary>
        /// Counterpart for global start arrangements, cached in ModArrGlob_A1 with the same 0 and
        /// -1 meanings.
        /// </summary>
        public int GetFirstGlobalStartKnitArrNr()
        {
            if (aKAArrangementList == null) { return -1; }
            int count = aKAArrangementList.Count;
            if (0 != ModArrGlob_A1)
            { // ist bereits definiert ...
                return ModArrGlob_A1;
            }
            for (int i = 0; i < count; i++)
            {
                if (aKAArrangementList[i].IsGlobalKA && aKAArrangementList[i].IsGlobalStartKA)
                { // erstes, obere Grenze ist bereits definiert ...
                    ModArrGlob_A1 = i;
                    return ModArrGlob_A1;
                }
            }
            ModArrGlob_A1 = -1;
            return ModArrGlob_A1; ;
        }


        public IKAArrangement GetKnittingArrData(int nNumber)
        {
            if (aKAArrangementList == null) { return null; }
            if (nNumber < 0 || nNumber >= aKAArrangementList.Count) { return null; }
            return aKAArrangementList[nNumber];
        }

        /// <summary>
        /// Matches by reference equality of the KA object.
        /// </summary>
        public IKAArrangement GetKnittingArrData(IModuleArrangementData iKA)
        {
            if (aKAArrangementList == null) { return null; }

            foreach (KAArrangement kaa in aKAArrangementList)
            {
                if (iKA == kaa.KA)
                {
                    return kaa;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns a new arrangement bound to the current state; it is not added to the list.
        /// </summary>
        public IKAArrangement GetKARRObject()
        {
            return new KAArrangement(SrcState, ik, this);
        }

        /// <summary>
        /// Finds the global arrangement for a visual row. The first call after InitWorkData records
        /// each global start arrangement at the index of its MaxVisualRow. After that, a row either
        /// hits that record or takes the first arrangement from ModArrGlob_1 onwards whose
        /// MaxVisualRow is at least the row or is -1 (open-ended). For example, with ModArrGlob_1 =
        /// 2, entry 2 ending at row 10 and entry 3 at -1, row 5 gives 2 and row 12 gives 3. Each
        /// result is cached per row.
        /// </summary>
        public int GetGlobalKnitArr(int nVisualRow)
        {
            if (!initWorkDataDone) return 0;
            int i;
            int count;
            // Achtung, hier muesste auch eine Pruefung auf Global erfolgen !
            if (0 == ModArrGlob_1 || !globalStartRowsRegistered)
            { // Muss nur einmal durchlaufen werden
                // A cached -1 from an earlier miss also ends here, since GetFirstGlobalKnitArrNr
                // returns it unchanged.
                if (-1 == GetFirstGlobalKnitArrNr()) { return -1; }
                count = aKAArrangementList.Count;
                for (i = ModArrGlob_1; i < count; i++)
                {
                    if (0 <= aKAArrangementList[i].MaxVisualRow && aKAArrangementList[i].IsGlobalStartKA)
                    {
                        aGlobalVisualRowStart[aKAArrangementList[i].MaxVisualRow] = i;
                    }
                }
                globalStartRowsRegistered = true;
            }

            if (nVisualRow < aGlobalVisualRowStart.Length)
            {
                if (-1 != aGlobalVisualRowStart[nVisualRow])
                {
                    return aGlobalVisualRowStart[nVisualRow];
                }
                // Reset first so ModArrGlob_X stays 0 when no arrangement covers the row. Rows
                // past the table, or rows with no match, also return 0.
                ModArrGlob_X = 0;
                count = aKAArrangementList.Count;
                i = ModArrGlob_1;
                if (i < 0) return -1;
                for (i = ModArrGlob_1; i < count; i++)
                {
                    if (nVisualRow <= aKAArrangementList[i].MaxVisualRow || -1 == aKAArrangementList[i].MaxVisualRow)
                    {
                        ModArrGlob_X = i;
                        MaxVisRowGlob_X = aKAArrangementList[i].MaxVisualRow;
                        aGlobalVisualRowStart[nVisualRow] = i;
                        return ModArrGlob_X;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Decides whether global arrangement nGlobArrNr can take nAddSize more needles. If its
        /// needles plus nAddSize reach 5210, it is closed at nVisualRow - 1 and the next index is
        /// returned. For example, 5000 + 300 = 5300 moves on, while 5000 + 200 = 5200 stays. The
        /// choice is stored for the row in aGlobalVisualRowStart.
        /// </summary>
        public int CheckGlobalKa(int nGlobArrNr, int nVisualRow, int nAddSize)
        {
            int glbalKathreshold = 5210;

            int count = aKAArrangementList.Count;
            int nGArrStart;
            if (nGlobArrNr < 0 || nGlobArrNr >= count) { return -1; }
            // Fills the first-global caches if they have not been searched yet, so the lower bound
            // check below has a value.
            if (0 == ModArrGlob_1)
            {
                GetFirstGlobalKnitArrNr();
            }
            if (0 == ModArrGlob_A1)
            {
                GetFirstGlobalStartKnitArrNr();
            }

            nGArrStart = nGlobArrNr;
            // Indices before the first global arrangement belong to non-global arrangements and
            // are refused.
            if (nGArrStart < ModArrGlob_1)
            {
                return -1;
            }
            // Wenn Untergrenze des trockenen PreKAs erreicht ist, wird nur noch dieses erste Glbale verwendet
            IKAArrangement iKar = GetKnittingArrData(nGArrStart);
            if (iKar == null) return -1;

            if (iKar.KA.StateData.NrOfNeedles + nAddSize >= glbalKathreshold)
            {
                iKar.MaxVisualRow = nVisualRow - 1;
                if (nVisualRow < aGlobalVisualRowStart.Length)
                {
                    aGlobalVisualRowStart[nVisualRow] = nGArrStart + 1;
                }
                return nGArrStart + 1;
            }
            else
            { // Wenn sie nicht den Grenzwert ueberschreiten ist das vorhandene Globale noch zu verwenden
                if (nVisualRow < aGlobalVisualRowStart.Length)
                {
                    aGlobalVisualRowStart[nVisualRow] = nGArrStart;
                }
            }
            return nGArrStart;
        }

        /// <summary>
        /// The index is only checked for being non-negative. The pattern comes from the current
        /// state when it is a design or expanded state, and null is returned for any other state.
        /// </summary>
        public ISinglePatternData GetSinglePatternByIndex(int iDx)
        {
            IStateDataBase? st = srcState;
            if (st == null) { return null; }
            if (iDx < 0) { return null; }

            if (st is IDesignStateData ds) { return ds.SinglePattern; }
            else if (st is IExpandedStateData es) { return es.SinglePattern; }
            else { return null; }
        }

        public int GetNrOfNeedles(KeKey16 keKeyNr)
        {
            if (aModulNrColSize != null && keKeyNr.Key < aModulNrColSize.Length)
            {
                return aModulNrColSize[keKeyNr.Key];
            }
            return 0;
        }

        public IKeData GetKeDataByKey(uint keKeyNr)
        {
            if (dictKe.TryGetValue(keKeyNr, out IKeData keData))
            {
                return keData;
            }
            return null;
        }

        /// <summary>
        /// GetKeUint returns 0 for an out-of-range tile or width, so such a request yields null
        /// instead of a lookup.
        /// </summary>
        public IKeData GetKeDataByKey(KeKey16 keKeyNrLocalized, ushort tileNr, ushort width)
        {
            uint key = GetKeUint(keKeyNrLocalized, tileNr, width);
            if (key == 0) return null;

            if (dictKe.TryGetValue(key, out IKeData keData))
            {
                return keData;
            }
            return null;
        }

        public IKeData GetKaDataByKey(ushort kaKeyNr)
        {
            if (dictKa.TryGetValue(kaKeyNr, out IKeData keData))
            {
                return keData;
            }
            return null;
        }

        /// <summary>
        /// Sucht ein Farbanimationselement für das aktuelle StateBlock
        /// </summary>
        /// <param name="keyNaColor">Key des Farbanimationselements im Aktuellen Stateblock</param>
        /// <returns>
        /// Das Farbanimationselement oder null
        /// </returns>
        public IKeData GetNaKeDataByKey(uint keyNaColor)
        {
            if (dictNaKe.TryGetValue(keyNaColor, out IKeData naKeData))
            {
                return naKeData;
            }
            else
            {

                // On a miss, the element is created from the colour key and the dictionary is read
                // again. The result is null if creation did not add an entry.
                CreateKnittingElementWithoutKeKey(keyNaColor);


                if (dictNaKe.TryGetValue(keyNaColor, out naKeData))
                {
                    return naKeData;
                }
            }

            return null;
        }

        /// <summary>
        /// Bits 0 to 15 hold the module key, bits 16 to 25 the width and bits 26 to 31 the tile.
        /// Because the width is below 1024, adding it to tile &lt;&lt; 10 never carries into the
        /// tile bits. A tile of 64 or more, or a width of 1024 or more, gives 0.
        /// </summary>
        public uint GetKeUint(KeKey16 keKeyNrLocalized, ushort tileNr, ushort narrowingWidth)
        {
            if (tileNr >= (1 << 6) || narrowingWidth >= (1 << 10)) { return 0; }    // ungueltige Werte
            return (((uint)tileNr << 10) + narrowingWidth) << 16 | keKeyNrLocalized.Key;
        }

        /// <summary>
        /// Recovers the low 16 bits written by GetKeUint; for example, 140771333 &amp; 0xffff is 5.
        /// </summary>
        public Key16 GetKeKey16(uint keKeyNrDict)
        {
            return (Key16)(ushort)(keKeyNrDict & 0xffff);
        }



        /// <summary>
        /// Returns the list itself, not a copy.
        /// </summary>
        public IList<IRowData> GetListFilledRows() {
            return aFilledRows;
        }

        public string GetTmpKAName()
        {
            return TmpMa;
        }

        /// <summary>
        /// Key 0 is an empty module: it counts as valid only when a colour element key is given.
        /// Other keys are answered from the three caches when possible. Otherwise the key is looked
        /// up in dictKe as a raw uint, which equals the packed key with tile 0 and width 0.
        /// </summary>
        public bool IsModulValidForKArr(KeKey16 keKeyNr, uint keyNaColor, bool bBundNotValid = true)
        {
            if (keKeyNr.Key == 0)
            {
                if (0 < keyNaColor)
                {
                    return true;
                }
                return false;
            }

            if (hSetValidKeyNr.Contains(keKeyNr)) return true;
            if (hSetInValidKeyNr.Contains(keKeyNr)) return false;
            if (bBundNotValid && hSetBundKeyNr.Contains(keKeyNr)) return false;

            bool retVal = false;
            if (dictKe.TryGetValue((uint)keKeyNr.Key, out IKeData _))
            {
                //  Sonder Code, Abfangen von Bundelementen (für die keine eigene ArrangementNr exisitert):
                singlePattern = GetSinglePatternByIndex(RegionIndex);
                IModuleCollection? moduleCollection = singlePattern?.Order.PatternCollection.PatternProject.ModuleCollection;
                // Only when a module host matches the start element's id is the key compared
                // against the picking-up and start element keys. Without such a host, every key
                // found in dictKe is treated as an ordinary valid module.
                IModuleRegionHost? moduleRegionHost = moduleCollection?.ModuleRegionHosts.FirstOrDefault(host =>
                    host.Module.Id == singlePattern.StartData.StartElementKeyOrId.Id);

                if (moduleRegionHost != null)
                {
                    if (keKeyNr.Key == singlePattern.PickingUpElementKeyOrId.Key.Key ||
                        (Guid.Empty != singlePattern.StartData.StartElementKeyOrId.Id &&
                         keKeyNr.Key == moduleRegionHost.Module.Key.Key))
                    {
                        // Recorded as a binding element even when it is returned as valid, so
                        // later calls with bBundNotValid = true reject it from the cache.
                        hSetBundKeyNr.Add(keKeyNr);
                        if (bBundNotValid)
                        {
                            return retVal;
                        }

                        retVal = true;
                        return retVal;
                    }
                }

                hSetValidKeyNr.Add(keKeyNr);
                retVal = true;
            }
            else
            {
                // Keys missing from dictKe are remembered as invalid, and later calls return false
                // without a lookup.
                hSetInValidKeyNr.Add(keKeyNr);
            }
            return retVal;
        }
        /// <summary>
        /// Scans the arrangement's search row for a column holding the module (or, for an empty
        /// key, the given needle actions and colours) that also matches every requested attribute.
        /// lenSearch is both input and output: a positive value on entry is the narrowing width to
        /// match, and on success it returns the module's search length. All position outputs start
        /// at -1 and all lengths at 0.
        /// </summary>
        public bool IsModulInKnittingArr(IModuleArrangementData kA, Guid guid, KeKey16 usModKey, uint keyNaColor, int nVisualRow, out int nxStart, out int  nxStartSearch, ref int lenSearch, out int nxRepeat, out int lenRepeat, out int  nxRepeat2, out int lenRepeat2, int nSide = -1, byte ubCoverWidth = 0, byte ubCoverWidth2 = 0, ShapeNarrowingLook shapeLying = ShapeNarrowingLook.Underlying, ShapeNarrowingLook shapeLying2 = ShapeNarrowingLook.Underlying, ushort distanceAttributeValue = 0, CompareAttribut searchComparison = CompareAttribut.Undefined, byte attributeNeck = 0, SymbolId[] naAllocSymbolId = null, int knittingElementTypes = -1, KwLayer? layer = null, KwMasterAndDocking? kwMasterDocking = null, AttribGroup? group = null, PhxSpan<int>? spanSegment = null)
        {
            int nLen = 0 < lenSearch ? lenSearch : 0;
            nxStart = -1;
            nxStartSearch = -1;
            lenSearch = 0;
            nxRepeat = -1;
            lenRepeat = 0;
            nxRepeat2 = -1;
            lenRepeat2 = 0;

            // When the arrangement assigns a global key to the guid, that key replaces the local
            // one while keeping the local region kind.
            Key16 globKey = KacArr?.GetKnittingElementAssignment(guid) ?? Key16.Empty;
            KeKey16 keKeyNr = (Key16.Empty.Key == globKey.Key) ? usModKey : new KeKey16(globKey, usModKey.ModuleRegionKind); // (global)
            if (KeKey16.Empty.Key == keKeyNr.Key && 0 == keyNaColor)
            {
                return false; // Leeres Modul
            }
            // NoLayer makes the layer test accept any row layer.
            KwLayer kwLayer = (layer != null) ? (KwLayer)layer : NoLayer;
            KwMasterAndDocking kwMasterAndDocking = (kwMasterDocking != null) ? (KwMasterAndDocking)kwMasterDocking : KwMasterAndDocking.Undefined;
            AttribGroup attribGroup = (group != null) ? (AttribGroup)group : AttribGroup.Undefined;

            // The arrangement state keeps module key, repeat sizes and attributes in fixed rows
            // addressed by ModuleAttributeId.
            IRowData rwSearch = kA.StateData.GetRowByIndex((int)ModuleAttributeId.Search);           // Suchreihe für Modulkey
            IRowData rwRepeat = kA.StateData.GetRowByIndex((int)ModuleAttributeId.Repeat);   // Suchreihe für WiederholungsGrößen (Narrowingwidth/Breite und ShapeLying)
            IRowData rwAttribut = kA.StateData.GetRowByIndex((int)ModuleAttributeId.Attribut);         // Suchreihe für Modulattribute

            NeedleActionId actFront = NeedleActionId.Undefined;
            NeedleActionId actRear = NeedleActionId.Undefined;
            Key16 colFront = Key16.Empty;
            Key16 colRear = Key16.Empty;
            if (0 < keyNaColor)
            {
                GetNasAndColorsByKey(keyNaColor, out actFront, out actRear, out colFront, out colRear);
            }

            KASearchAttributs attributs = new KASearchAttributs();

            attributs.KaSearchRowData = rwSearch;
            attributs.KaRepeatRowData = rwRepeat;
            attributs.KaAttributRowData = rwAttribut;

            attributs.KeKey =  rwSearch?.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);
            attributs.SrcRow =  rwSearch?.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow);
            attributs.LineKeyBottomLength =  rwSearch?.GetOrDefault<INeedleDataShapeLineKeyBottom>(NeedleDataKind.ShapeLineKeyBottom).GetWriteable();
            attributs.AFrontRw =  rwSearch?.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront)
                .GetWriteable();
            attributs.ARearRw =  rwSearch?.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear)
                .GetWriteable();
            attributs.AColorFrontRw =  rwSearch?.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront)
                .GetWriteable();
            attributs.AColorRearRw =  rwSearch?.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear)
                .GetWriteable();
            attributs.ARowLayerRw =  rwSearch?.GetOrDefault<INeedleDataRowLayer>(NeedleDataKind.RowLayer)
                .GetWriteable();
            attributs.ModKey = keKeyNr;
            attributs.VisualRow = nVisualRow;
            attributs.LengthNarrowingWidening = nLen;
            attributs.NaFront = actFront;
            attributs.NaRear = actRear;
            attributs.ColorFront = colFront;
            attributs.ColorRear = colRear;
            attributs.KnittingElementTypes = knittingElementTypes;
            attributs.LayerInOut = kwLayer;
            int iTo = kA.StateData.NrOfNeedles;
            int iFrom = 0;
            // Restricts the scan to the segment. The start is clamped to 0 before the count is
            // added, and the end to the needle count. For example, start -3 and count 10 scan
            // columns 0 to 9, and start 95 and count 10 on 100 needles scan 95 to 99.
            if (spanSegment.HasValue)
            {
                iFrom = spanSegment.Value.Start;
                iFrom = Math.Max(iFrom, 0);
                iTo = iFrom + spanSegment.Value.Count;
                iTo = Math.Min(iTo, kA.StateData.NrOfNeedles);
            }
              // Without a key row or a source row nothing can match, and the method returns false.
              if(attributs.KeKey!=null && attributs.SrcRow!=null)
              for (int i = iFrom; i < iTo; i++)
              {
                if (attributs.KeKey[i].Key == keKeyNr.Key)
                {
                    // An empty key matches on key value alone, so it additionally needs equal
                    // front and rear actions and colours.
                    if (KeKey16.Empty.Key != keKeyNr.Key ||
                        (attributs.AFrontRw[i] == actFront && attributs.ARearRw[i] == actRear && attributs.AColorFrontRw[i].Key == colFront.Key && attributs.AColorRearRw[i].Key == colRear.Key))
                    {
                        attributs.Column = i;
                        if (-1 == nxStart)
                        {
                            // Falls back to the first matching column; a later column whose source
                            // row equals the visual row takes precedence.
                            nxStart = i;
                        }
                        if (attributs.SrcRow[i] == nVisualRow)
                        {
                            nxStart = i;
                            // With no side, cover width or length filter, a non-empty key succeeds
                            // as soon as its visual row is found, without reading attributes.
                            if (-1 == nSide && 0 == ubCoverWidth && 0 == ubCoverWidth2 && 0 == nLen && KeKey16.Empty.Key != keKeyNr.Key)
                            {
                                return true;
                            }
                            if (0 == nLen || (attributs.LineKeyBottomLength != null && nLen == attributs.LineKeyBottomLength[i].Key))
                            {
                                if (NoLayer == kwLayer ||
                                    (attributs.ARowLayerRw != null && kwLayer == attributs.ARowLayerRw[i]))
                                {
                                    GetModulAttributs(attributs);
                                    // The scan resumes from the column that GetModulAttributs
                                    // leaves in attributs.Column. The repeat outputs are set even
                                    // when the attributes then fail.
                                    i = attributs.Column;
                                    nxRepeat = attributs.ColRepeatOut;
                                    lenRepeat = attributs.LenRepeatOut;
                                    nxRepeat2 = attributs.ColRepeatOut2;
                                    lenRepeat2 = attributs.LenRepeatOut2;

                                    // Both shape lying values must match in every case; every test
                                    // below can only clear doContinue.
                                    bool doContinue = attributs.ShapeLyingOut == shapeLying && attributs.ShapeLyingOut2 == shapeLying2;
                                    // Applies only when a cover width is requested. The module is
                                    // then rejected if its cover width differs, or if a second
                                    // cover width is requested and differs.
                                    if (0 == ubCoverWidth || (attributs.CoverWidthOut != ubCoverWidth || (0 == ubCoverWidth2 || attributs.CoverWidthOut2 != ubCoverWidth2) && 0 != ubCoverWidth2))
                                    {
                                        if (0 != ubCoverWidth) { doContinue = false; }
                                    }
                                    // Rejects a module whose side differs, but only when a side is
                                    // requested.
                                    if (-1 == nSide || (int)attributs.SideOut != nSide)
                                    {
                                        if (-1 != nSide) { doContinue = false; }
                                    }
                                    // The neck attribute is always compared, so a request for 0
                                    // accepts only modules whose neck is 0.
                                    if (attributs.AttribNeck != attributeNeck)
                                    {
                                        doContinue = false;
                                    }
                                    // A requested distance needs both the comparison kind and the
                                    // value to match. With no distance requested, only modules
                                    // without a distance value are accepted.
                                    if (0 != distanceAttributeValue)
                                    {
                                        if (attributs.ComparisonOut != searchComparison)
                                        {
                                            doContinue = false;
                                        }
                                        if (attributs.DistanceAttributeValueOut != distanceAttributeValue)
                                        {
                                            doContinue = false;
                                        }
                                    }
                                    else if (0 != attributs.DistanceAttributeValueOut)
                                    {
                                        doContinue = false;
                                    }
                                    // Master/docking and group are compared only when a non-zero
                                    // value is requested.
                                    if (0 == (byte)kwMasterAndDocking || attributs.KwMasterDockingOut != kwMasterAndDocking)
                                    {
                                        if ((byte)kwMasterAndDocking != 0) doContinue = false;
                                    }
                                    if (0 == (int)attribGroup || attributs.GroupOut != attribGroup)
                                    {
                                        if ((int)attribGroup != 0) doContinue = false;
                                    }
                                    // Compares the requested symbols over the length of the
                                    // module's own list; see CheckNaAllocationsEqual for how
                                    // shorter lists are handled.
                                    if (null != naAllocSymbolId && doContinue)
                                    {
                                        if (null == attributs.aAllocSymbolIdOut) doContinue = false;
                                        else doContinue = CheckNaAllocationsEqual(naAllocSymbolId, 0, attributs.aAllocSymbolIdOut, 0, attributs.aAllocSymbolIdOut.Length);
                                    }
                                    if (doContinue)
                                    {
                                        // nxStartSearch is only set when a search column is
                                        // reported, while lenSearch is always overwritten on
                                        // success.
                                        if (-1 != attributs.ColSearchOut)
                                        {
                                            nxStartSearch = attributs.ColSearchOut;
                                        }
                                        lenSearch = attributs.LenSearchOut;
                                        return true;
                                    } // Attribute stimmen nicht
                                }
                            }
                        }
                    }
                }
            }
            // Reached when no column in the range passed every test.
            return false;
        }



        /// <summary>
        /// Compares element pairs until nCount pairs have been checked or either array runs out. A
        /// list that is a matching prefix of the other, or a count of 0, therefore counts as equal.
        /// For example, [a, b] against [a, b, c] with count 3 gives true.
        /// </summary>
        public bool CheckNaAllocationsEqual(SymbolId[] naSymbolId1, int nxFrom1, SymbolId[] naSymbolId2, int nxFrom2, int nCount)
        {
            int iz1 = naSymbolId1.Length;
            int iz2 = naSymbolId2.Length;
            for (int i = 0; i < nCount && nxFrom1 + i < iz1 && nxFrom2 + i < iz2; i++)
            {
                if (naSymbolId1[nxFrom1 + i] != naSymbolId2[nxFrom2 + i])
                {
                    return false;
                }
            }
            return true;
        }


        #endregion
    }
}
