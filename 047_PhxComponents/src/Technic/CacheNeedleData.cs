/*
 * Keeps one editable array per needle data kind for a single row, so needle data can be loaded,
 * changed needle by needle and written back as a whole. CreateCache allocates arrays filled with
 * defaults, and FillCacheData loads them from OriginalRow. Both touch only arrays that are still
 * null, so whichever runs first for a kind decides its starting content. The two CopyDirectData
 * overloads move values from another instance, either as a contiguous block or needle by needle
 * through per-needle index tables, and the SetDirect methods write single fields. Each of these
 * sets a per-kind changed flag when it writes. CopyChangedCachesToRow then pushes the arrays into
 * a destination row, optionally only those whose flag is set, and kinds in NotCachedKinds are
 * skipped silently while other unhandled kinds publish a warning message box through
 * EventAggregator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Every array and flag is a public field, so other code can read or replace them directly.
    /// CopyDirectData also writes into the source instance, both through FillCacheData and when it
    /// has to create the source's stitch-length flag arrays. A null array means the kind has not
    /// been created, filled or copied into yet; each method treats that state as a case of its own
    /// rather than as an error. Arrays produced by FillCacheData are new arrays built with Clone or
    /// Array.Copy, so edits made here do not change the buffers handed out by the row.
    /// </summary>
    public class CacheNeedleData
    {
        /// <summary>
        /// Row that FillCacheData reads from. When it is null, FillCacheData returns at once and
        /// CopyDirectData does not load the source. The needle-action branches of CopyDirectData
        /// also skip pre-allocating a colour array before clearing colours when this is null.
        /// </summary>
        public IRowData OriginalRow;
        /// <summary>
        /// Length used for arrays that FillCacheData and both CopyDirectData overloads allocate.
        /// Nothing in this class changes it after construction, so it can differ from
        /// CurrentNeedleCnt once CreateCache has been called with another count.
        /// </summary>
        public int OriginalNeedleCnt;
        /// <summary>
        /// Length used for arrays created by CreateCache. It is also the bound for the position
        /// checks in CopyDirectData and for the margin test in SetDirectShapeDockingFlag.
        /// CreateCache with a different count calls Init first. For example, a cache built for 200
        /// needles and then asked CreateCache(240, kinds) drops every array, sets this to 240 and
        /// allocates 240-element arrays, while arrays allocated lazily in CopyDirectData are still
        /// 200 long.
        /// </summary>
        public int CurrentNeedleCnt;

        /// <summary>
        /// One element per needle for the matching NeedleDataKind. When an array is null at
        /// write-back, CopyChangedCachesToRow clears the row buffer for most kinds instead of
        /// copying. It fills needle actions with NeedleActionId.Not, and for the source-row and
        /// source-needle kinds it hands null to the row.
        /// </summary>
        public SymbolId[] SymbolIdCache;
        public Key16[] ColorFrontCache;
        public Key16[] ColorRearCache;
        public NeedleActionId[] NaFrontCache;
        public NeedleActionId[] NaRearCache;
        public KeKey16[] KeKeyCache;
        public JKey16[] JacKeyCache;
        public Key16[] StitchLengthFrontCache;
        public Key16[] StitchLengthRearCache;
        /// <summary>
        /// Runs parallel to the stitch-length key arrays. An element is true when FillCacheData
        /// took that needle's key from the row's stitch-length control data instead of from the
        /// needle data. Every path here that creates or copies a stitch-length key array also
        /// creates or copies its flag array at the same positions, which keeps the two aligned.
        /// </summary>
        public bool[] StitchLengthFrontFromControlColumnCache;
        public bool[] StitchLengthRearFromControlColumnCache;
        public StitchLengthSecondKind[] StitchLengthSecondFrontCache;
        public StitchLengthSecondKind[] StitchLengthSecondRearCache;
        public ushort[] KeOffsetsXCache;
        public ushort[] KeOffsetsYCache;
        /// <summary>
        /// In CopyDirectData a value of 65535 counts as undefined when doSetOnlyDefinedData is set,
        /// and a destination array created there is prefilled with 65535. CreateCache, by contrast,
        /// leaves new arrays at zero.
        /// </summary>
        public ushort[] CaOffsetsXCache;
        public ushort[] CaOffsetsYCache;
        public KeKey16[] FormModuleKeyCache;
        public KeKey16[] FormModuleKeyL1Cache;
        public FormFlags[] ShapeFlagsCache;
        public FormFlags[] ShapeFlagsL1Cache;
        public byte[] TransferBlockingCache;
        public ExpandFlags[] ExpandFlagsCache;
        /// <summary>
        /// CreateCache and the CopyDirectData overloads prefill a new array with uint.MaxValue.
        /// FillCacheData instead allocates a zeroed array and copies the row data into it, so in
        /// that case positions outside the copied block hold 0.
        /// </summary>
        public uint[] SourceRowCache;
        public ushort[] SourceNeedleCache;
        public NeedleRangeMark[] NeedleRangeMarksCache;
        public Key16[] WarpYcColorCache;
        public WarpRotationKind[] WarpRotationCache;
        public DeleteFlags[] DeleteFlagsCache;
        public SystemModificationKind[] SystemModificationFrontCache;
        public SystemModificationKind[] SystemModificationRearCache;
        /// <summary>
        /// New arrays are pre-filled with KwLayer.L0L1, not with the enum default.
        /// </summary>
        public KwLayer[] RowLayerCache;
        public byte[] ColumnLayerCache;
        public FormPieceSeparationFlags[] FormPieceSeparationCache;
        public HashSet<NeedleDataKind>[] UsedNeedleDataKind;

        // to keep track on which cache data must be updated to af ActDataBases
        public bool isSymbolIdCacheChanged;
        public bool isColorFrontCacheChanged;
        public bool isColorRearCacheChanged;
        public bool isNaFrontCacheChanged;
        public bool isNaRearCacheChanged;
        public bool isKeKeyCacheChanged;
        public bool isJacKeyCacheChanged;
        public bool isStitchLengthFrontCacheChanged;
        public bool isStitchLengthRearCacheChanged;
        public bool isStitchLengthSecondFrontCacheChanged;
        public bool isStitchLengthSecondRearCacheChanged;
        public bool isKeOffsetsXCacheChanged;
        public bool isKeOffsetsYCacheChanged;
        public bool isCaOffsetsXCacheChanged;
        public bool isCaOffsetsYCacheChanged;
        public bool isFormModuleKeyCacheChanged;
        public bool isFormModuleKeyL1CacheChanged;
        public bool isShapeFlagsCacheChanged;
        public bool isShapeFlagsL1CacheChanged;
        public bool isTransferBlockingCacheChanged;
        public bool isExpandFlagsCacheChanged;
        public bool isSourceRowCacheChanged;
        public bool isSourceNeedleCacheChanged;
        public bool isNeedleRangeMarksCacheChanged;
        public bool isWarpYcColorCacheChanged;
        public bool isWarpRotationCacheChanged;
        public bool isDeleteFlagsCacheChanged;
        /// <summary>
        /// These two flags belong to SystemModificationFrontCache and SystemModificationRearCache.
        /// CreateCache, both CopyDirectData overloads and CopyChangedCachesToRow read and write
        /// them for those arrays.
        /// </summary>
        public bool isNotSunkenFrontCacheChanged;
        public bool isNotSunkenRearCacheChanged;
        public bool isRowLayerCacheChanged;
        public bool isFormPieceSeparationCacheChanged;

        // needle data kinds without a cache - they are skipped without a message
        private static readonly HashSet<NeedleDataKind> NotCachedKinds = new HashSet<NeedleDataKind>(
            new[] { 12, 18, 19, 21, 22, 23, 24, 25, 28, 29, 30, 31, 32, 33, 34, 37, 38, 39, 41, 42, 43, 45, 48, 49, 55 }
                .Select(bit => (NeedleDataKind)(1L << bit)));

        /// <summary>
        /// creates a new Cache Element
        /// </summary>
        /// <param name="row">source row</param>
        /// <param name="nrOfNeedles">number of needles</param>
        public CacheNeedleData(IRowData row, int nrOfNeedles)
        {
            // Both counts start equal. CreateCache may later change CurrentNeedleCnt, while
            // OriginalNeedleCnt keeps the count given here.
            OriginalRow = row;
            OriginalNeedleCnt = nrOfNeedles;
            CurrentNeedleCnt = nrOfNeedles;
            // Starts with the caches null, so the first CreateCache or FillCacheData call for a
            // kind decides how that kind is initialised.
            Init();
        }

        /// <summary>
        /// Initializes all data to make sure they can be recreated by the cache creation method
        /// </summary>
        public void Init()
        {
            // Neither OriginalRow nor the needle counts are touched here, so after Init a
            // FillCacheData call reloads the same row at the same length.
            SymbolIdCache = null;
            ColorFrontCache = null;
            ColorRearCache = null;
            NaFrontCache = null;
            NaRearCache = null;
            KeKeyCache = null;
            JacKeyCache = null;
            StitchLengthFrontCache = null;
            StitchLengthRearCache = null;
            StitchLengthFrontFromControlColumnCache = null;
            StitchLengthRearFromControlColumnCache = null;
            StitchLengthSecondFrontCache = null;
            StitchLengthSecondRearCache = null;
            KeOffsetsXCache = null;
            KeOffsetsYCache = null;
            CaOffsetsXCache = null;
            CaOffsetsYCache = null;
            FormModuleKeyCache = null;
            FormModuleKeyL1Cache = null;
            ShapeFlagsCache = null;
            ShapeFlagsL1Cache = null;
            TransferBlockingCache = null;
            ExpandFlagsCache = null;
            SourceRowCache = null;
            SourceNeedleCache = null;
            NeedleRangeMarksCache = null;
            WarpYcColorCache = null;
            WarpRotationCache = null;
            DeleteFlagsCache = null;
            SystemModificationFrontCache = null;
            SystemModificationRearCache = null;
            RowLayerCache = null;
            ColumnLayerCache = null;
            FormPieceSeparationCache = null;
            UsedNeedleDataKind = null;

            // A cleared flag makes CopyChangedCachesToRow skip that kind when
            // doSetOnlyModifiedData is true. The warp, delete, system-modification and row-layer
            // kinds are skipped on a cleared flag whatever that argument is.
            isSymbolIdCacheChanged = false;
            isColorFrontCacheChanged = false;
            isColorRearCacheChanged = false;
            isNaFrontCacheChanged = false;
            isNaRearCacheChanged = false;
            isKeKeyCacheChanged = false;
            isStitchLengthFrontCacheChanged = false;
            isStitchLengthRearCacheChanged = false;
            isStitchLengthSecondFrontCacheChanged = false;
            isStitchLengthSecondRearCacheChanged = false;
            isKeOffsetsXCacheChanged = false;
            isKeOffsetsYCacheChanged = false;
            isCaOffsetsXCacheChanged = false;
            isCaOffsetsYCacheChanged = false;
            isFormModuleKeyCacheChanged = false;
            isFormModuleKeyL1CacheChanged = false;
            isShapeFlagsCacheChanged = false;
            isShapeFlagsL1CacheChanged = false;
            isTransferBlockingCacheChanged = false;
            isExpandFlagsCacheChanged = false;
            isSourceRowCacheChanged = false;
            isSourceNeedleCacheChanged = false;
            isNeedleRangeMarksCacheChanged = false;
            isWarpYcColorCacheChanged = false;
            isWarpRotationCacheChanged = false;
            isDeleteFlagsCacheChanged = false;
            isNotSunkenFrontCacheChanged = false;
            isNotSunkenRearCacheChanged = false;
            isRowLayerCacheChanged = false;
            isFormPieceSeparationCacheChanged = false;
        }

        /// <summary>
        /// fills the data arrays with default data for all needle data kinds given in the parameter dataKinds
        /// </summary>
        /// <param name="nrOfNeedles">new needle count</param>
        /// <param name="dataKinds">requested data kinds for which the empty default arrays shall be created</param>
        public void CreateCache(int nrOfNeedles, NeedleDataKind[] dataKinds)
        {
            // Arrays of the old length cannot serve a different needle count, so the caches and
            // the listed change flags are dropped before the allocations below rebuild what is
            // requested.
            if (nrOfNeedles != CurrentNeedleCnt)
                Init();

            // Set after Init so every allocation in the loop uses the new count.
            CurrentNeedleCnt = nrOfNeedles;
            // A kind listed twice is harmless, because the second pass finds the array non-null
            // and leaves it alone.
            foreach (NeedleDataKind kind in dataKinds)
            {
                switch (kind)
                {
                    case NeedleDataKind.SymbolId:
                        // Only a null cache is replaced, so existing data and its changed flag
                        // survive the call. The flag is reset only together with a new allocation.
                        if (SymbolIdCache == null)
                        { SymbolIdCache = new SymbolId[CurrentNeedleCnt]; isSymbolIdCacheChanged = false; }
                        break;
                    case NeedleDataKind.ColorIndexFront:
                        if (ColorFrontCache == null)
                        { ColorFrontCache = new Key16[CurrentNeedleCnt]; isColorFrontCacheChanged = false; }
                        break;
                    case NeedleDataKind.ColorIndexRear:
                        if (ColorRearCache == null)
                        { ColorRearCache = new Key16[CurrentNeedleCnt]; isColorRearCacheChanged = false; }
                        break;
                    case NeedleDataKind.NeedleActionFront:
                        if (NaFrontCache == null)
                        {
                            // The array starts as all NeedleActionId.Not instead of the enum's
                            // zero value. This is the same value CopyChangedCachesToRow writes
                            // into a row when this cache is null, and the same prefill
                            // CopyDirectData uses when it creates the array.
                            NaFrontCache = new NeedleActionId[CurrentNeedleCnt]; isNaFrontCacheChanged = false;
                            for (int i = 0; i < CurrentNeedleCnt; i++)
                                NaFrontCache[i] = NeedleActionId.Not;
                        }
                        break;
                    case NeedleDataKind.NeedleActionRear:
                        if (NaRearCache == null)
                        {
                            NaRearCache = new NeedleActionId[CurrentNeedleCnt]; isNaRearCacheChanged = false;
                            for (int i = 0; i < CurrentNeedleCnt; i++)
                                NaRearCache[i] = NeedleActionId.Not;
                        }
                        break;
                    case NeedleDataKind.KeKey:
                        if (KeKeyCache == null)
                        { KeKeyCache = new KeKey16[CurrentNeedleCnt]; isKeKeyCacheChanged = false; }
                        break;
                    case NeedleDataKind.JacquardKey:
                        if (JacKeyCache == null)
                        { JacKeyCache = new JKey16[CurrentNeedleCnt]; isJacKeyCacheChanged = false; }
                        break;
                    case NeedleDataKind.StitchLengthIndexFront:
                        if (StitchLengthFrontCache == null)
                        {
                            // The flag array is created in the same step, so later copies in
                            // CopyDirectData can index both arrays by the same needle position.
                            StitchLengthFrontCache = new Key16[CurrentNeedleCnt]; StitchLengthFrontFromControlColumnCache = new bool[CurrentNeedleCnt];
                            isStitchLengthFrontCacheChanged = false;
                        }
                        break;
                    case NeedleDataKind.StitchLengthIndexRear:
                        if (StitchLengthRearCache == null)
                        {
                            // Rear counterpart of the front stitch-length pair, created together
                            // for the same reason.
                            StitchLengthRearCache = new Key16[CurrentNeedleCnt]; StitchLengthRearFromControlColumnCache = new bool[CurrentNeedleCnt];
                            isStitchLengthRearCacheChanged = false;
                        }
                        break;
                    case NeedleDataKind.StitchLengthSecondFront:
                        if (StitchLengthSecondFrontCache == null)
                        { StitchLengthSecondFrontCache = new StitchLengthSecondKind[CurrentNeedleCnt]; isStitchLengthSecondFrontCacheChanged = false; }
                        break;
                    case NeedleDataKind.StitchLengthSecondRear:
                        if (StitchLengthSecondRearCache == null)
                        { StitchLengthSecondRearCache = new StitchLengthSecondKind[CurrentNeedleCnt]; isStitchLengthSecondRearCacheChanged = false; }
                        break;
                    case NeedleDataKind.KeOffsetX:
                        if (KeOffsetsXCache == null)
                        { KeOffsetsXCache = new ushort[CurrentNeedleCnt]; isKeOffsetsXCacheChanged = false; }
                        break;
                    case NeedleDataKind.KeOffsetY:
                        if (KeOffsetsYCache == null)
                        { KeOffsetsYCache = new ushort[CurrentNeedleCnt]; isKeOffsetsYCacheChanged = false; }
                        break;
                    case NeedleDataKind.CaOffsetX:
                        if (CaOffsetsXCache == null)
                        { CaOffsetsXCache = new ushort[CurrentNeedleCnt]; isCaOffsetsXCacheChanged = false; }
                        break;
                    case NeedleDataKind.CaOffsetY:
                        if (CaOffsetsYCache == null)
                        { CaOffsetsYCache = new ushort[CurrentNeedleCnt]; isCaOffsetsYCacheChanged = false; }
                        break;
                    case NeedleDataKind.FormModuleKey:
                        if (FormModuleKeyCache == null)
                        { FormModuleKeyCache = new KeKey16[CurrentNeedleCnt]; isFormModuleKeyCacheChanged = false; }
                        break;
                    case NeedleDataKind.FormModuleKeyL1:
                        if (FormModuleKeyL1Cache == null)
                        { FormModuleKeyL1Cache = new KeKey16[CurrentNeedleCnt]; isFormModuleKeyL1CacheChanged = false; }
                        break;
                    case NeedleDataKind.FormFlags:
                        if (ShapeFlagsCache == null)
                        { ShapeFlagsCache = new FormFlags[CurrentNeedleCnt]; isShapeFlagsCacheChanged = false; }
                        break;
                    case NeedleDataKind.FormFlagsL1:
                        if (ShapeFlagsL1Cache == null)
                        { ShapeFlagsL1Cache = new FormFlags[CurrentNeedleCnt]; isShapeFlagsL1CacheChanged = false; }
                        break;
                    case NeedleDataKind.TransferBlocking:
                        if (TransferBlockingCache == null)
                        { TransferBlockingCache = new byte[CurrentNeedleCnt]; isTransferBlockingCacheChanged = false; }
                        break;
                    case NeedleDataKind.ExpandFlags:
                        if (ExpandFlagsCache == null)
                        { ExpandFlagsCache = new ExpandFlags[CurrentNeedleCnt]; isExpandFlagsCacheChanged = false; }
                        break;
                    case NeedleDataKind.SourceRow:
                        if (SourceRowCache == null)
                        {
                            SourceRowCache = new uint[CurrentNeedleCnt]; isSourceRowCacheChanged = false;
                            // Prefilled with uint.MaxValue. CopyDirectData uses the same prefill
                            // when it creates this array on the destination side.
                            for (int i = 0; i < CurrentNeedleCnt; i++)
                                SourceRowCache[i] = uint.MaxValue;
                        }
                        break;
                    case NeedleDataKind.SourceNeedle:
                        if (SourceNeedleCache == null)
                        {
                            SourceNeedleCache = new ushort[CurrentNeedleCnt]; isSourceNeedleCacheChanged = false;
                            // Prefilled with ushort.MaxValue, as CopyDirectData does when it
                            // allocates this array itself.
                            for (int i = 0; i < CurrentNeedleCnt; i++)
                                SourceNeedleCache[i] = ushort.MaxValue;
                        }
                        break;
                    case NeedleDataKind.NeedleRangeMarks:
                        if (NeedleRangeMarksCache == null)
                        { NeedleRangeMarksCache = new NeedleRangeMark[CurrentNeedleCnt]; isNeedleRangeMarksCacheChanged = false; }
                        break;
                    case NeedleDataKind.WarpYcColorKey:
                        if (WarpYcColorCache == null)
                        { WarpYcColorCache = new Key16[CurrentNeedleCnt]; isWarpYcColorCacheChanged = false; }
                        break;
                    case NeedleDataKind.WarpRotation:
                        if (WarpRotationCache == null)
                        { WarpRotationCache = new WarpRotationKind[CurrentNeedleCnt]; isWarpRotationCacheChanged = false; }
                        break;
                    case NeedleDataKind.FormPieceSeparation:
                        if (FormPieceSeparationCache == null)
                        { FormPieceSeparationCache = new FormPieceSeparationFlags[CurrentNeedleCnt]; isFormPieceSeparationCacheChanged = false; }
                        break;
                    case NeedleDataKind.DeleteFlags:
                        if (DeleteFlagsCache == null)
                        { DeleteFlagsCache = new DeleteFlags[CurrentNeedleCnt]; isDeleteFlagsCacheChanged = false; }
                        break;
                    case NeedleDataKind.SystemModificationFront:
                        if (SystemModificationFrontCache == null)
                        { SystemModificationFrontCache = new SystemModificationKind[CurrentNeedleCnt]; isNotSunkenFrontCacheChanged = false; }
                        break;
                    case NeedleDataKind.SystemModificationRear:
                        if (SystemModificationRearCache == null)
                        { SystemModificationRearCache = new SystemModificationKind[CurrentNeedleCnt]; isNotSunkenRearCacheChanged = false; }
                        break;
                    case NeedleDataKind.RowLayer:
                        if (RowLayerCache == null)
                        {
                            RowLayerCache = new KwLayer[CurrentNeedleCnt]; isRowLayerCacheChanged = false;
                            // Uses the same L0L1 prefill as CopyDirectData when it creates this
                            // cache on demand.
                            for (int i = 0; i < CurrentNeedleCnt; i++)
                                RowLayerCache[i] = KwLayer.L0L1;
                        }
                        break;
                    default:
                        // NotCachedKinds holds single-bit values built by shifting 1L left by each
                        // listed bit position, so the entry 12 becomes 1L << 12 = 4096. A kind in
                        // that set is ignored. Any other unhandled kind publishes one warning for
                        // each occurrence in dataKinds, so two unsupported entries produce two
                        // message boxes.
                        if (NotCachedKinds.Contains(kind))
                            break;
                        EventAggregator.Publish(new MessageBoxMessage
                        {
                            Title = "Color Arrangements expandieren",
                            Text = "nicht unterstützte Nadeldaten vorhanden",
                            Image = MessageBoxMessageImage.Warning
                        });
                        break;
                }
            }
        }

        /// <summary>
        /// fills the cache with the data of the source row
        /// </summary>
        /// <param name="dataKinds">data kind to fill</param>
        /// <param name="shiftDataNeedleCnt">need to shift the cache front row data</param>
        /// <param name="doUseControlDataForStitchLength">use the Control data for SL or not ( Color Arr. settings use it))</param>
        public void FillCacheData(NeedleDataKind[] dataKinds, int shiftDataNeedleCnt = 0, bool doUseControlDataForStitchLength = true)
        {
            // Without a source row nothing is loaded and the caches keep their current state.
            // CopyDirectData then skips every kind whose source cache is still null.
            if (OriginalRow == null)
                return;

            // Only null caches are loaded here; the system-modification kinds, which have no null
            // check, are the exception. A cache that CreateCache made earlier keeps its defaults
            // and is not overwritten with row data. Callers that want row content must call this
            // method first, as SetDirectExpandedFlag, SetDirectCi and SetDirectShapeDockingFlag
            // do.
            foreach (NeedleDataKind kind in dataKinds)
            {
                switch (kind)
                {
                    case NeedleDataKind.SymbolId:
                        if (SymbolIdCache == null)
                        {
                            // Most kinds follow this pattern. When the row buffer is shorter than
                            // OriginalNeedleCnt, it is copied into a zeroed array of full length
                            // starting at shiftDataNeedleCnt. Otherwise the buffer is cloned,
                            // keeping its own length, and the shift is ignored. For example, with
                            // OriginalNeedleCnt 10, a buffer of 8 and a shift of 2, the values
                            // land at positions 2 to 9 and positions 0 and 1 stay default.
                            OriginalRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out SymbolId[] symbolIdSrc);
                            if (symbolIdSrc.Length < OriginalNeedleCnt)
                            {
                                SymbolIdCache = new SymbolId[OriginalNeedleCnt];
                                // Array.Copy throws when the shift plus the buffer length exceeds
                                // OriginalNeedleCnt. With 10 needles, 8 values and a shift of 3 it
                                // raises ArgumentException, and a negative shift raises
                                // ArgumentOutOfRangeException.
                                Array.Copy(symbolIdSrc, 0, SymbolIdCache, shiftDataNeedleCnt, symbolIdSrc.Length);
                            }
                            else SymbolIdCache = (SymbolId[])symbolIdSrc.Clone();
                        }
                        break;
                    case NeedleDataKind.ColorIndexFront:
                        if (ColorFrontCache == null)
                        {
                            // Uses the same pad-or-clone handling as the symbol ids, applied to
                            // front colour keys.
                            OriginalRow.GetOrDefault<INeedleDataColorIndexFront>(kind).TryGetInternalBuffer(out Key16[] colorFront);
                            if (colorFront.Length < OriginalNeedleCnt)
                            {
                                ColorFrontCache = new Key16[OriginalNeedleCnt];
                                Array.Copy(colorFront, 0, ColorFrontCache, shiftDataNeedleCnt, colorFront.Length);
                            }
                            else ColorFrontCache = (Key16[])colorFront.Clone();
                        }
                        break;
                    case NeedleDataKind.ColorIndexRear:
                        if (ColorRearCache == null)
                        {
                            OriginalRow.GetOrDefault<INeedleDataColorIndexRear>(kind).TryGetInternalBuffer(out Key16[] colorRear);
                            if (colorRear.Length < OriginalNeedleCnt)
                            {
                                ColorRearCache = new Key16[OriginalNeedleCnt];
                                Array.Copy(colorRear, 0, ColorRearCache, shiftDataNeedleCnt, colorRear.Length);
                            }
                            else ColorRearCache = (Key16[])colorRear.Clone();
                        }
                        break;
                    case NeedleDataKind.NeedleActionFront:
                        if (NaFrontCache == null)
                        {
                            // Padding positions here hold the enum's zero value, not
                            // NeedleActionId.Not as in CreateCache, because Array.Copy fills only
                            // the shifted block.
                            OriginalRow.GetOrDefault<INeedleDataNeedleActionFront>(kind).TryGetInternalBuffer(out NeedleActionId[] naFront);
                            if (naFront.Length < OriginalNeedleCnt)
                            {
                                NaFrontCache = new NeedleActionId[OriginalNeedleCnt];
                                Array.Copy(naFront, 0, NaFrontCache, shiftDataNeedleCnt, naFront.Length);
                            }
                            else NaFrontCache = (NeedleActionId[])naFront.Clone();
                        }
                        break;
                    case NeedleDataKind.NeedleActionRear:
                        if (NaRearCache == null)
                        {
                            OriginalRow.GetOrDefault<INeedleDataNeedleActionRear>(kind).TryGetInternalBuffer(out NeedleActionId[] naRear);
                            if (naRear.Length < OriginalNeedleCnt)
                            {
                                NaRearCache = new NeedleActionId[OriginalNeedleCnt];
                                Array.Copy(naRear, 0, NaRearCache, shiftDataNeedleCnt, naRear.Length);
                            }
                            else NaRearCache = (NeedleActionId[])naRear.Clone();
                        }
                        break;
                    case NeedleDataKind.KeKey:
                        if (KeKeyCache == null)
                        {
                            // Uses the same pad-or-clone handling for the per-needle key data.
                            OriginalRow.GetOrDefault<INeedleDataKeKey>(kind).TryGetInternalBuffer(out KeKey16[] keKey);
                            if (keKey.Length < OriginalNeedleCnt)
                            {
                                KeKeyCache = new KeKey16[OriginalNeedleCnt];
                                Array.Copy(keKey, 0, KeKeyCache, shiftDataNeedleCnt, keKey.Length);
                            }
                            else KeKeyCache = (KeKey16[])keKey.Clone();
                        }
                        break;
                    case NeedleDataKind.JacquardKey:
                        if (JacKeyCache == null)
                        {
                            OriginalRow.GetOrDefault<INeedleDataJacquardKey>(kind).TryGetInternalBuffer(out JKey16[] jacKey);
                            if (jacKey.Length < OriginalNeedleCnt)
                            {
                                JacKeyCache = new JKey16[OriginalNeedleCnt];
                                Array.Copy(jacKey, 0, JacKeyCache, shiftDataNeedleCnt, jacKey.Length);
                            }
                            else JacKeyCache = (JKey16[])jacKey.Clone();
                        }
                        break;
                    case NeedleDataKind.StitchLengthIndexFront:
                        if (StitchLengthFrontCache == null)
                        {
                            // The control-column key is read even when
                            // doUseControlDataForStitchLength is false, but it is only used in the
                            // branch below.
                            var slFrontControlKey = OriginalRow.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront);

                            OriginalRow.GetOrDefault<INeedleDataStitchLengthIndexFront>(kind).TryGetInternalBuffer(out Key16[] stitchLengthFrontCacheVal);

                            // The control key is merged only when the caller allows it and the key
                            // passes IsKeyValid. Otherwise the needle data is taken as it is and
                            // the origin flags stay false.
                            if (doUseControlDataForStitchLength && slFrontControlKey.Key.IsKeyValid())
                            {
                                // replace 0 entry with valid stitch length control column key
                                StitchLengthFrontCache = new Key16[OriginalNeedleCnt];
                                StitchLengthFrontFromControlColumnCache = new bool[OriginalNeedleCnt];
                                // The loop walks the whole row buffer and writes index i + shift,
                                // so the buffer length plus the shift must not exceed
                                // OriginalNeedleCnt or an IndexOutOfRangeException follows. For
                                // example, with buffer [0, 5, 0], control key 7 and shift 0, the
                                // cache becomes [7, 5, 7] and the flags become [true, false,
                                // true].
                                for (var i = 0; i < stitchLengthFrontCacheVal.Length; i++)
                                {
                                    if (stitchLengthFrontCacheVal[i].Key == 0)
                                    {
                                        StitchLengthFrontCache[i + shiftDataNeedleCnt] = slFrontControlKey.Key ?? new Key16(0);
                                        // A needle is marked as coming from the control column
                                        // only if the substituted key is above zero. A null
                                        // control key that falls back to Key16(0) therefore leaves
                                        // the flag false.
                                        StitchLengthFrontFromControlColumnCache[i + shiftDataNeedleCnt] = StitchLengthFrontCache[i + shiftDataNeedleCnt].Key > 0;
                                    }
                                    else
                                        StitchLengthFrontCache[i + shiftDataNeedleCnt] = stitchLengthFrontCacheVal[i];
                                }
                            }
                            else
                            {
                                if (stitchLengthFrontCacheVal.Length < OriginalNeedleCnt)
                                {
                                    StitchLengthFrontCache = new Key16[OriginalNeedleCnt];
                                    Array.Copy(stitchLengthFrontCacheVal, 0, StitchLengthFrontCache, shiftDataNeedleCnt,
                                        stitchLengthFrontCacheVal.Length);
                                }
                                else StitchLengthFrontCache = (Key16[])stitchLengthFrontCacheVal.Clone();
                                // Created here as well, so both stitch-length arrays exist
                                // together after a fill even without control data.
                                StitchLengthFrontFromControlColumnCache = new bool[OriginalNeedleCnt];
                            }
                        }
                        break;
                    case NeedleDataKind.StitchLengthIndexRear:
                        if (StitchLengthRearCache == null)
                        {
                            var slFRearControlKey = OriginalRow.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear);

                            // Mirrors the front branch for the rear bed. The control key is looked
                            // up, zero entries are replaced when allowed, and the data is
                            // otherwise copied or cloned.
                            OriginalRow.GetOrDefault<INeedleDataStitchLengthIndexRear>(kind).TryGetInternalBuffer(out Key16[] stitchLengthRearCacheVal);

                            if (doUseControlDataForStitchLength && slFRearControlKey.Key.IsKeyValid())
                            {
                                // replace 0 entry with valid stitch length control column key
                                StitchLengthRearCache = new Key16[OriginalNeedleCnt];
                                StitchLengthRearFromControlColumnCache = new bool[OriginalNeedleCnt];
                                for (var i = 0; i < stitchLengthRearCacheVal.Length; i++)
                                {
                                    if (stitchLengthRearCacheVal[i].Key == 0)
                                    {
                                        StitchLengthRearCache[i + shiftDataNeedleCnt] = slFRearControlKey.Key ?? new Key16(0);
                                        StitchLengthRearFromControlColumnCache[i + shiftDataNeedleCnt] = StitchLengthRearCache[i + shiftDataNeedleCnt].Key > 0;
                                    }
                                    else
                                        StitchLengthRearCache[i + shiftDataNeedleCnt] = stitchLengthRearCacheVal[i];
                                }
                            }
                            else
                            {
                                if (stitchLengthRearCacheVal.Length < OriginalNeedleCnt)
                                {
                                    StitchLengthRearCache = new Key16[OriginalNeedleCnt];
                                    Array.Copy(stitchLengthRearCacheVal, 0, StitchLengthRearCache, shiftDataNeedleCnt,
                                        stitchLengthRearCacheVal.Length);
                                }
                                else StitchLengthRearCache = (Key16[])stitchLengthRearCacheVal.Clone();
                                StitchLengthRearFromControlColumnCache = new bool[OriginalNeedleCnt];
                            }
                        }
                        break;
                    case NeedleDataKind.StitchLengthSecondFront:
                        if (StitchLengthSecondFrontCache == null)
                        {
                            // Second stitch-length values use the plain pad-or-clone pattern, with
                            // no control-column merge.
                            OriginalRow.GetOrDefault<INeedleDataStitchLengthSecondFront>(kind).TryGetInternalBuffer(out StitchLengthSecondKind[] stitchLengthSecondFront);
                            if (stitchLengthSecondFront.Length < OriginalNeedleCnt)
                            {
                                StitchLengthSecondFrontCache = new StitchLengthSecondKind[OriginalNeedleCnt];
                                Array.Copy(stitchLengthSecondFront, 0, StitchLengthSecondFrontCache, shiftDataNeedleCnt, stitchLengthSecondFront.Length);
                            }
                            else StitchLengthSecondFrontCache = (StitchLengthSecondKind[])stitchLengthSecondFront.Clone();
                        }
                        break;
                    case NeedleDataKind.StitchLengthSecondRear:
                        if (StitchLengthSecondRearCache == null)
                        {
                            OriginalRow.GetOrDefault<INeedleDataStitchLengthSecondRear>(kind).TryGetInternalBuffer(out StitchLengthSecondKind[] stitchLengthSecondRear);
                            if (stitchLengthSecondRear.Length < OriginalNeedleCnt)
                            {
                                StitchLengthSecondRearCache = new StitchLengthSecondKind[OriginalNeedleCnt];
                                Array.Copy(stitchLengthSecondRear, 0, StitchLengthSecondRearCache, shiftDataNeedleCnt, stitchLengthSecondRear.Length);
                            }
                            else StitchLengthSecondRearCache = (StitchLengthSecondKind[])stitchLengthSecondRear.Clone();
                        }
                        break;
                    case NeedleDataKind.KeOffsetX:
                        if (KeOffsetsXCache == null)
                        {
                            // Offsets are raw ushort values copied with the pad-or-clone pattern.
                            // Padding positions hold 0, not the 65535 marker that CopyDirectData
                            // uses.
                            OriginalRow.GetOrDefault<INeedleDataKeOffsetX>(kind).TryGetInternalBuffer(out ushort[] keOffsetX);
                            if (keOffsetX.Length < OriginalNeedleCnt)
                            {
                                KeOffsetsXCache = new ushort[OriginalNeedleCnt];
                                Array.Copy(keOffsetX, 0, KeOffsetsXCache, shiftDataNeedleCnt, keOffsetX.Length);
                            }
                            else KeOffsetsXCache = (ushort[])keOffsetX.Clone();
                        }
                        break;
                    case NeedleDataKind.KeOffsetY:
                        if (KeOffsetsYCache == null)
                        {
                            OriginalRow.GetOrDefault<INeedleDataKeOffsetY>(kind).TryGetInternalBuffer(out ushort[] keOffsetY);
                            if (keOffsetY.Length < OriginalNeedleCnt)
                            {
                                KeOffsetsYCache = new ushort[OriginalNeedleCnt];
                                Array.Copy(keOffsetY, 0, KeOffsetsYCache, shiftDataNeedleCnt, keOffsetY.Length);
                            }
                            else KeOffsetsYCache = (ushort[])keOffsetY.Clone();
                        }
                        break;
                    case NeedleDataKind.CaOffsetX:
                        if (CaOffsetsXCache == null)
                        {
                            OriginalRow.GetOrDefault<INeedleDataCaOffsetX>(kind).TryGetInternalBuffer(out ushort[] caOffsetX);
                            if (caOffsetX.Length < OriginalNeedleCnt)
                            {
                                CaOffsetsXCache = new ushort[OriginalNeedleCnt];
                                Array.Copy(caOffsetX, 0, CaOffsetsXCache, shiftDataNeedleCnt, caOffsetX.Length);
                            }
                            else CaOffsetsXCache = (ushort[])caOffsetX.Clone();
                        }
                        break;
                    case NeedleDataKind.CaOffsetY:
                        if (CaOffsetsYCache == null)
                        {
                            OriginalRow.GetOrDefault<INeedleDataCaOffsetY>(kind).TryGetInternalBuffer(out ushort[] caOffsetY);
                            if (caOffsetY.Length < OriginalNeedleCnt)
                            {
                                CaOffsetsYCache = new ushort[OriginalNeedleCnt];
                                Array.Copy(caOffsetY, 0, CaOffsetsYCache, shiftDataNeedleCnt, caOffsetY.Length);
                            }
                            else CaOffsetsYCache = (ushort[])caOffsetY.Clone();
                        }
                        break;
                    case NeedleDataKind.FormModuleKey:
                        if (FormModuleKeyCache == null)
                        {
                            OriginalRow.GetOrDefault<INeedleDataFormModuleKey>(kind).TryGetInternalBuffer(out KeKey16[] formModuleKey);
                            if (formModuleKey.Length < OriginalNeedleCnt)
                            {
                                FormModuleKeyCache = new KeKey16[OriginalNeedleCnt];
                                Array.Copy(formModuleKey, 0, FormModuleKeyCache, shiftDataNeedleCnt, formModuleKey.Length);
                            }
                            else FormModuleKeyCache = (KeKey16[])formModuleKey.Clone();
                        }
                        break;
                    case NeedleDataKind.FormModuleKeyL1:
                        if (FormModuleKeyL1Cache == null)
                        {
                            OriginalRow.GetOrDefault<INeedleDataFormModuleKeyL1>(kind).TryGetInternalBuffer(out KeKey16[] formModuleKey);
                            if (formModuleKey.Length < OriginalNeedleCnt)
                            {
                                FormModuleKeyL1Cache = new KeKey16[OriginalNeedleCnt];
                                Array.Copy(formModuleKey, 0, FormModuleKeyL1Cache, shiftDataNeedleCnt, formModuleKey.Length);
                            }
                            else FormModuleKeyL1Cache = (KeKey16[])formModuleKey.Clone();
                        }
                        break;
                    case NeedleDataKind.FormFlags:
                        if (ShapeFlagsCache == null)
                        {
                            OriginalRow.GetOrDefault<INeedleDataFormFlags>(kind).TryGetInternalBuffer(out FormFlags[] formFlags);
                            if (formFlags.Length < OriginalNeedleCnt)
                            {
                                ShapeFlagsCache = new FormFlags[OriginalNeedleCnt];
                                Array.Copy(formFlags, 0, ShapeFlagsCache, shiftDataNeedleCnt, formFlags.Length);
                            }
                            else ShapeFlagsCache = (FormFlags[])formFlags.Clone();

                            // remove dockings - the layer dockings CI are solved in the layerCI flags, but handled in editor in shape column not key
                            // so that the color arrangement editor does not show all modules anymore after opening/saving because the dockingrows are also filled in the ci-column
                            // solution: remove docking flags from CI data iff there are some docking flags
                            // this method is only called when opening the document - so this is ok (otherwise this would clear also new dockings in the coloar arrangment dialog)
                            if (formFlags.Contains(FormFlags.AnyDockings))
                            {
                                // Enumerable.Contains compares whole values, so this loop runs
                                // only when some entry equals FormFlags.AnyDockings exactly. It
                                // then clears the docking bits from each cache entry up to the
                                // buffer length. The clearing acts on the cache copy, so the row's
                                // own buffer keeps its docking flags.
                                for (var i = 0; i < formFlags.Length; i++)
                                {
                                    // The mask test is non-zero when any docking bit is set. The
                                    // needle's other form bits are kept by the and-not below.
                                    if ((ShapeFlagsCache[i] & FormFlags.AnyDockings) > 0)
                                        ShapeFlagsCache[i] &= ~FormFlags.AnyDockings;
                                }

                            }
                        }
                        break;
                    case NeedleDataKind.FormFlagsL1:
                        if (ShapeFlagsL1Cache == null)
                        {
                            OriginalRow.GetOrDefault<INeedleDataFormFlagsL1>(kind).TryGetInternalBuffer(out FormFlags[] formFlagsL1);
                            if (formFlagsL1.Length < OriginalNeedleCnt)
                            {
                                ShapeFlagsL1Cache = new FormFlags[OriginalNeedleCnt];
                                Array.Copy(formFlagsL1, 0, ShapeFlagsL1Cache, shiftDataNeedleCnt, formFlagsL1.Length);
                            }
                            else ShapeFlagsL1Cache = (FormFlags[])formFlagsL1.Clone();

                            // remove dockings - the layer dockings CI are solved in the layerCI flags, but handled in editor in shape column not key
                            // so that the color arrangement editor does not appear all modules anymore after opening/saving because the dockingrows are also filled in the ci-column
                            // solution: remove docking flags from CI data iff there are some docking flags
                            // this method is only called when opening the docuemnt - so this is ok (otherwise this would clear also new dockings in the coloar arrangment dialog)
                            if (formFlagsL1.Contains(FormFlags.AnyDockings))
                            {
                                // Applies the same docking removal to the L1 copy as to the
                                // layer-0 form flags.
                                for (var i = 0; i < formFlagsL1.Length; i++)
                                {
                                    if ((ShapeFlagsL1Cache[i] & FormFlags.AnyDockings) > 0)
                                        ShapeFlagsL1Cache[i] &= ~FormFlags.AnyDockings;
                                }

                            }
                        }
                        break;
                    case NeedleDataKind.TransferBlocking:
                        if (TransferBlockingCache == null)
                        {
                            // Transfer blocking is one byte per needle and follows the usual
                            // pad-or-clone pattern.
                            OriginalRow.GetOrDefault<INeedleDataTransferBlocking>(kind).TryGetInternalBuffer(out byte[] tbk);
                            if (tbk.Length < OriginalNeedleCnt)
                            {
                                TransferBlockingCache = new byte[OriginalNeedleCnt];
                                Array.Copy(tbk, 0, TransferBlockingCache, shiftDataNeedleCnt, tbk.Length);
                            }
                            else TransferBlockingCache = (byte[])tbk.Clone();
                        }
                        break;
                    case NeedleDataKind.ExpandFlags:
                        if (ExpandFlagsCache == null)
                        {
                            // Expand flags follow the pad-or-clone pattern. SetDirectExpandedFlag
                            // relies on this branch to bring the row's existing flags in before it
                            // writes.
                            OriginalRow.GetOrDefault<INeedleDataExpandFlag>(kind).TryGetInternalBuffer(out ExpandFlags[] expandFlags);
                            if (expandFlags.Length < OriginalNeedleCnt)
                            {
                                ExpandFlagsCache = new ExpandFlags[OriginalNeedleCnt];
                                Array.Copy(expandFlags, 0, ExpandFlagsCache, shiftDataNeedleCnt, expandFlags.Length);
                            }
                            else ExpandFlagsCache = (ExpandFlags[])expandFlags.Clone();
                        }
                        break;
                    case NeedleDataKind.SourceRow:
                        if (SourceRowCache == null)
                        {
                            // Unlike the pad-or-clone kinds, this always allocates
                            // OriginalNeedleCnt elements and copies into them. A row buffer longer
                            // than OriginalNeedleCnt minus the shift makes Array.Copy throw, and
                            // uncovered positions stay 0.
                            OriginalRow.GetOrDefault<INeedleDataSourceRow>(kind).TryGetInternalBuffer(out uint[] sourceRow);
                            SourceRowCache = new uint[OriginalNeedleCnt];
                            Array.Copy(sourceRow, 0, SourceRowCache, shiftDataNeedleCnt, sourceRow.Length);
                        }
                        break;
                    case NeedleDataKind.SourceNeedle:
                        if (SourceNeedleCache == null)
                        {
                            // Uses the same always-allocate-and-copy handling as the source-row
                            // kind. Uncovered positions hold 0 rather than the ushort.MaxValue
                            // used by CreateCache.
                            OriginalRow.GetOrDefault<INeedleDataSourceNeedle>(kind).TryGetInternalBuffer(out ushort[] sourceNeedle);
                            SourceNeedleCache = new ushort[OriginalNeedleCnt];
                            Array.Copy(sourceNeedle, 0, SourceNeedleCache, shiftDataNeedleCnt, sourceNeedle.Length);
                        }
                        break;
                    case NeedleDataKind.NeedleRangeMarks:
                        if (NeedleRangeMarksCache == null)
                        {
                            OriginalRow.GetOrDefault<INeedleDataRangeMarks>(kind).TryGetInternalBuffer(out NeedleRangeMark[] rangeMarks);
                            if (rangeMarks.Length < OriginalNeedleCnt)
                            {
                                NeedleRangeMarksCache = new NeedleRangeMark[OriginalNeedleCnt];
                                Array.Copy(rangeMarks, 0, NeedleRangeMarksCache, shiftDataNeedleCnt, rangeMarks.Length);
                            }
                            else NeedleRangeMarksCache = (NeedleRangeMark[])rangeMarks.Clone();
                        }
                        break;
                    case NeedleDataKind.WarpYcColorKey:
                        if (WarpYcColorCache == null)
                        {
                            // Reads through the writeable view. OpenDirectData supplies the array
                            // for the copy, and CloseDirectData(true) ends the access before the
                            // next kind is handled. The result always has full length, with the
                            // block placed at the shift.
                            INeedleDataWarpYcColorKeyRw warpYcColorCachedSrcRw = OriginalRow.GetOrDefault<INeedleDataWarpYcColorKey>(kind).GetWriteable();
                            WarpYcColorCache = new Key16[OriginalNeedleCnt];
                            Array.Copy(warpYcColorCachedSrcRw.OpenDirectData(), 0, WarpYcColorCache, shiftDataNeedleCnt, warpYcColorCachedSrcRw.OpenDirectData().Length);
                            warpYcColorCachedSrcRw.CloseDirectData(true);
                        }
                        break;
                    case NeedleDataKind.WarpRotation:
                        if (WarpRotationCache == null)
                        {
                            // Uses the same writeable-view read as the warp colour kind, into a
                            // full-length array at the shift.
                            INeedleDataWarpRotationRw warpRotationCachedSrcRw = OriginalRow.GetOrDefault<INeedleDataWarpRotation>(kind).GetWriteable();
                            WarpRotationCache = new WarpRotationKind[OriginalNeedleCnt];
                            Array.Copy(warpRotationCachedSrcRw.OpenDirectData(), 0, WarpRotationCache, shiftDataNeedleCnt, warpRotationCachedSrcRw.OpenDirectData().Length);
                            warpRotationCachedSrcRw.CloseDirectData(true);
                        }
                        break;
                    case NeedleDataKind.DeleteFlags:
                        if (DeleteFlagsCache == null)
                        {
                            // Uses the same writeable-view read, producing a full-length
                            // delete-flags array.
                            INeedleDataDeleteFlagsRw deleteFlagsCachedSrcRw = OriginalRow.GetOrDefault<INeedleDataDeleteFlags>(kind).GetWriteable();
                            DeleteFlagsCache = new DeleteFlags[OriginalNeedleCnt];
                            Array.Copy(deleteFlagsCachedSrcRw.OpenDirectData(), 0, DeleteFlagsCache, shiftDataNeedleCnt, deleteFlagsCachedSrcRw.OpenDirectData().Length);
                            deleteFlagsCachedSrcRw.CloseDirectData(true);
                        }
                        break;
                    case NeedleDataKind.SystemModificationFront:
                        {
                            // This branch has no null check, so each call rebuilds the array from
                            // the row and replaces whatever the cache held. That includes values
                            // written into it by CopyDirectData since the last fill.
                            INeedleDataSystemModificationFrontRw notSunkenFrontCachedSrcRw = OriginalRow.GetOrDefault<INeedleDataSystemModificationFront>(kind).GetWriteable();
                            SystemModificationFrontCache = new SystemModificationKind[OriginalNeedleCnt];
                            Array.Copy(notSunkenFrontCachedSrcRw.OpenDirectData(), 0, SystemModificationFrontCache, shiftDataNeedleCnt, notSunkenFrontCachedSrcRw.OpenDirectData().Length);
                            notSunkenFrontCachedSrcRw.CloseDirectData(true);
                        }
                        break;
                    case NeedleDataKind.SystemModificationRear:
                        {
                            // Rebuilt on every call like the front array, with no null check.
                            INeedleDataSystemModificationRearRw notSunkenRearCachedSrcRw = OriginalRow.GetOrDefault<INeedleDataSystemModificationRear>(kind).GetWriteable();
                            SystemModificationRearCache = new SystemModificationKind[OriginalNeedleCnt];
                            Array.Copy(notSunkenRearCachedSrcRw.OpenDirectData(), 0, SystemModificationRearCache, shiftDataNeedleCnt, notSunkenRearCachedSrcRw.OpenDirectData().Length);
                            notSunkenRearCachedSrcRw.CloseDirectData(true);
                        }
                        break;
                    case NeedleDataKind.RowLayer:
                        // A row that does not use row-layer data leaves this cache null. A later
                        // CreateCache can still give it the L0L1 defaults, and CopyDirectData can
                        // create it on demand.
                        if (RowLayerCache == null && OriginalRow.UsedNeedleData.Contains(kind))
                        {
                            INeedleDataRowLayerRw needleDataRowLayerRw = OriginalRow.GetOrDefault<INeedleDataRowLayer>(NeedleDataKind.RowLayer).GetWriteable();
                            RowLayerCache = new KwLayer[OriginalNeedleCnt];
                            Array.Copy(needleDataRowLayerRw.OpenDirectData(), 0, RowLayerCache, shiftDataNeedleCnt, needleDataRowLayerRw.OpenDirectData().Length);
                            needleDataRowLayerRw.CloseDirectData(true);
                        }
                        break;
                    case NeedleDataKind.FormPieceSeparation:
                        if (FormPieceSeparationCache == null)
                        {
                            // Form-piece separation flags follow the pad-or-clone pattern.
                            OriginalRow.GetOrDefault<INeedleDataFormPieceSeparation>(kind).TryGetInternalBuffer(out FormPieceSeparationFlags[] formSeparation);
                            if (formSeparation.Length < OriginalNeedleCnt)
                            {
                                FormPieceSeparationCache = new FormPieceSeparationFlags[OriginalNeedleCnt];
                                Array.Copy(formSeparation, 0, FormPieceSeparationCache, shiftDataNeedleCnt, formSeparation.Length);
                            }
                            else FormPieceSeparationCache = (FormPieceSeparationFlags[])formSeparation.Clone();
                        }
                        break;
                    default:
                        // Kinds without a branch above follow the same NotCachedKinds rule as in
                        // CreateCache, with one warning per unsupported entry.
                        if (NotCachedKinds.Contains(kind))
                            break;
                        EventAggregator.Publish(new MessageBoxMessage
                        {
                            Title = "Color Arrangements expandieren",
                            Text = "nicht unterstützte Nadeldaten vorhanden",
                            Image = MessageBoxMessageImage.Warning
                        });
                        break;
                }
            }
        }

        /// <summary>
        /// overload
        /// copies the data from the source to the destination cache
        /// </summary>
        /// <param name="srcCacheData">source cache to copy data from</param>
        /// <param name="srcPos">position in the source cache array to start the copy process</param>
        /// <param name="destPos">position in the destination cache to start copy process</param>
        /// <param name="cntPos">count of data to copy</param>
        /// <param name="needleDataKinds">needle data type of the source</param>
        /// <param name="replacementColor">if needed - the replacement color</param>
        /// <param name="layer">the src layer to copy cis</param>
        /// <param name="doFillCache">controls if the src cach is to fill before data is copied</param>
        /// <param name="shiftDataNeedleCnt">in case we need to shifting the data</param>
        /// <param name="doSetOnlyDefinedData">if true - just copy data other than no needle action, color = 0, offset = 65535</param>
        public void CopyDirectData(CacheNeedleData srcCacheData, int srcPos, int destPos, int cntPos, NeedleDataKind[] needleDataKinds, Key16 replacementColor, ExpandCaData.LayerInfo layer, bool doFillCache = true, int shiftDataNeedleCnt = 0, bool doSetOnlyDefinedData = false)
        {
            // fill the source cache
            if (srcCacheData.OriginalRow != null & doFillCache)
                srcCacheData.FillCacheData(needleDataKinds, shiftDataNeedleCnt);

            // are the positions valid - correct?
            if (srcPos < 0 || destPos < 0 || srcPos + cntPos > srcCacheData.CurrentNeedleCnt || destPos + cntPos > CurrentNeedleCnt)
                throw new Exception("Position out of range!");

            // Before this loop the source is filled, unless doFillCache is false. The single &
            // evaluates both operands. The block is then checked against both instances'
            // CurrentNeedleCnt, so srcPos 10 with cntPos 5 needs a source count of at least 15.
            // For each kind the loop skips a null source cache, scans the block for a difference
            // and leaves the flag untouched if nothing differs. Otherwise it allocates a missing
            // destination with OriginalNeedleCnt elements and copies the block.
            foreach (NeedleDataKind kind in needleDataKinds)
            {
                // Reset for each kind, so one kind's difference does not force a copy of the next.
                bool dataChanged = false;
                switch (kind)
                {
                    case NeedleDataKind.SymbolId: // kye symbol id
                        if (srcCacheData.SymbolIdCache == null)
                            break;
                        // Declared in this switch section, so it is in scope for the whole switch.
                        // The KeKey and KeOffset branches reuse it by assignment.
                        var isDataValid = true;
                        // only fill defined data is set only copy data that is not prior fixed data, e.g. na is no needle 
                        if (doSetOnlyDefinedData && (ushort)srcCacheData.SymbolIdCache[srcPos] == 0 &&
                            (srcCacheData.NaFrontCache == null || NeedleActionIdExtensionInData.IsEmpty(srcCacheData.NaFrontCache[srcPos])) &&
                            (srcCacheData.NaRearCache == null || NeedleActionIdExtensionInData.IsEmpty(srcCacheData.NaRearCache[srcPos])))
                                isDataValid = false;

                        // The undefined-data test looks only at the first source needle. When
                        // srcPos holds symbol 0 and both needle actions there are empty or absent,
                        // the whole block is skipped, even if later needles carry symbols.
                        if (!isDataValid)
                            break;

                        // check if we have different data
                        for (var i = 0; i < cntPos; i++)
                        {
                            // A missing destination array counts as a difference, so the first
                            // copy into an empty cache always happens.
                            if (SymbolIdCache == null || srcCacheData.SymbolIdCache[srcPos + i] != SymbolIdCache[destPos + i])
                            {
                                dataChanged = true;
                                break;
                            }
                        }

                        if (!dataChanged)
                            break;

                        // Lazily created destinations use OriginalNeedleCnt, not CurrentNeedleCnt.
                        if (SymbolIdCache == null)
                            SymbolIdCache = new SymbolId[OriginalNeedleCnt];
                        Array.Copy(srcCacheData.SymbolIdCache, srcPos, SymbolIdCache, destPos, cntPos);
                        isSymbolIdCacheChanged = true;
                        break;
                    case NeedleDataKind.ColorIndexFront:
                        if (srcCacheData.ColorFrontCache == null)
                            break;

                        for (var i = 0; i < cntPos; i++)
                        {
                            // The scan compares the colour that would be written. With replacement
                            // 0 and doSetOnlyDefinedData false, source [3, 4] against destination
                            // [3, 4] finds no change. With replacement 9, destination [9, 9] finds
                            // no change, while [9, 2] does, after which both needles are set to 9.
                            var srcColor = srcCacheData.ColorFrontCache[srcPos + i].Key;
                            if (doSetOnlyDefinedData || replacementColor.Key != 0)
                                srcColor = replacementColor.Key;
                            if (ColorFrontCache == null || srcColor != ColorFrontCache[destPos + i].Key)
                            {
                                dataChanged = true;
                                break;
                            }
                        }

                        if (!dataChanged)
                            break;

                        if (ColorFrontCache == null)
                            ColorFrontCache = new Key16[OriginalNeedleCnt];

                        // With replacement 0 and doSetOnlyDefinedData true, the scan compared
                        // against 0 but the copy takes the source colours. Source [3, 4] with
                        // destination [0, 0] copies nothing, while destination [5, 0] makes the
                        // block [3, 4].
                        if (replacementColor.Key == 0)
                        {
                            Array.Copy(srcCacheData.ColorFrontCache, srcPos, ColorFrontCache, destPos, cntPos);
                        }
                        else
                        {
                            // Every destination needle in the block gets the replacement colour,
                            // whatever the source colours are.
                            for (var i = destPos; i < destPos + cntPos; i++)
                                ColorFrontCache[i] = replacementColor;
                        }

                        isColorFrontCacheChanged = true;
                        break;
                    case NeedleDataKind.ColorIndexRear:
                        if (srcCacheData.ColorRearCache == null)
                            break;

                        for (var i = 0; i < cntPos; i++)
                        {
                            // Rear-bed version of the front colour scan, with the same replacement
                            // rules and the same worked cases.
                            var srcColor = srcCacheData.ColorRearCache[srcPos + i].Key;
                            if (doSetOnlyDefinedData || replacementColor.Key != 0)
                                srcColor = replacementColor.Key;
                            if (ColorRearCache == null || srcColor != ColorRearCache[destPos + i].Key)
                            {
                                dataChanged = true;
                                break;
                            }
                        }

                        if (!dataChanged)
                            break;

                        if (ColorRearCache == null)
                            ColorRearCache = new Key16[OriginalNeedleCnt];

                        if (replacementColor.Key == 0)
                        {
                            Array.Copy(srcCacheData.ColorRearCache, srcPos, ColorRearCache, destPos, cntPos);
                        }
                        else
                        {
                            for (var i = destPos; i < destPos + cntPos; i++)
                                ColorRearCache[i] = replacementColor;
                        }

                        isColorRearCacheChanged = true;
                        break;
                    case NeedleDataKind.NeedleActionFront:
                        if (srcCacheData.NaFrontCache == null)
                            break;

                        for (var i = 0; i < cntPos; i++)
                        {
                            // The rear value is nullable. Without a rear cache it is null, which
                            // never equals Undefined, so the skip below cannot apply.
                            var SrcNaFrontVal = srcCacheData.NaFrontCache[srcPos + i];
                            var SrcNaRearVal = srcCacheData.NaRearCache?[srcPos + i];
                            if (doSetOnlyDefinedData)
                            {
                                // With doSetOnlyDefinedData, needles whose front and rear actions
                                // are both Undefined are left out of the scan. They are still
                                // overwritten by the block copy below if another needle differs.
                                if (SrcNaFrontVal == NeedleActionId.Undefined && SrcNaRearVal == NeedleActionId.Undefined) // nothing to set if all is empty
                                    continue;
                            }

                            if (NaFrontCache == null || SrcNaFrontVal != NaFrontCache[destPos + i])
                            {
                                // needle > blank - set color to empty
                                if (SrcNaFrontVal == NeedleActionId.OutsideForm)
                                {
                                    // Pre-allocating here means the FillCacheData call inside
                                    // SetDirectCi sees a non-null colour cache and does not load
                                    // the row colours, so the rest of this new array stays 0.
                                    // Without an OriginalRow, SetDirectCi falls back to
                                    // CreateCache instead.
                                    if (ColorFrontCache == null && OriginalRow != null)
                                        ColorFrontCache = new Key16[OriginalNeedleCnt];
                                    // Clears the destination's front colour for this one needle.
                                    SetDirectCi(destPos + i, 1, new Key16(0), IControlDataEnums.NeedleBed.Front);
                                }

                                dataChanged = true;
                                // The scan stops at the first differing needle, so only that
                                // needle's action can trigger the colour reset above.
                                break;
                            }
                        }

                        if (!dataChanged)
                            break;

                        // A new destination is prefilled with NeedleActionId.Not outside the
                        // copied block, matching CreateCache.
                        if (NaFrontCache == null)
                        {
                            NaFrontCache = new NeedleActionId[OriginalNeedleCnt];
                            for (var i = 0; i < OriginalNeedleCnt; i++)
                                NaFrontCache[i] = NeedleActionId.Not;
                        }

                        // The whole block is copied, including needles the scan skipped as
                        // Undefined.
                        Array.Copy(srcCacheData.NaFrontCache, srcPos, NaFrontCache, destPos, cntPos);
                        isNaFrontCacheChanged = true;
                        break;
                    case NeedleDataKind.NeedleActionRear:
                        if (srcCacheData.NaRearCache == null)
                            break;

                        for (var i = 0; i < cntPos; i++)
                        {
                            // Mirrors the front branch. The front value is nullable here, and an
                            // OutsideForm rear action clears the rear colour of the first
                            // differing needle.
                            var SrcNaFrontVal = srcCacheData.NaFrontCache?[srcPos + i];
                            var SrcNaRearVal = srcCacheData.NaRearCache[srcPos + i];
                            if (doSetOnlyDefinedData)
                            {
                                if (SrcNaFrontVal == NeedleActionId.Undefined && SrcNaRearVal == NeedleActionId.Undefined) // nothing to set if all is empty
                                    continue;
                            }

                            if (NaRearCache == null || SrcNaRearVal != NaRearCache[destPos + i])
                            {
                                // needle > blank - set color to empty
                                if (SrcNaRearVal == NeedleActionId.OutsideForm)
                                {
                                    if (ColorRearCache == null && OriginalRow != null)
                                        ColorRearCache = new Key16[OriginalNeedleCnt];
                                    SetDirectCi(destPos + i, 1, new Key16(0), IControlDataEnums.NeedleBed.Rear);
                                }

                                dataChanged = true;
                                break;
                            }
                        }

                        if (!dataChanged)
                            break;

                        if (NaRearCache == null)
                        {
                            NaRearCache = new NeedleActionId[OriginalNeedleCnt];
                            for (var i = 0; i < OriginalNeedleCnt; i++)
                                NaRearCache[i] = NeedleActionId.Not;
                        }

                        Array.Copy(srcCacheData.NaRearCache, srcPos, NaRearCache, destPos, cntPos);
                        isNaRearCacheChanged = true;
                        break;
                    case NeedleDataKind.KeKey:
                        if (srcCacheData.KeKeyCache == null)
                            break;

                        // Reuses the flag declared in the SymbolId section. As there, only the
                        // needle at srcPos decides whether the whole block is skipped.
                        isDataValid = true;
                        // only fill defined data is set only copy data that is not prior fixed data, e.g. na is no needle 
                        if (doSetOnlyDefinedData && srcCacheData.KeKeyCache[srcPos].Key == 0 &&
                            (srcCacheData.NaFrontCache == null || NeedleActionIdExtensionInData.IsEmpty(srcCacheData.NaFrontCache[srcPos])) &&
                            (srcCacheData.NaRearCache == null || NeedleActionIdExtensionInData.IsEmpty(srcCacheData.NaRearCache[srcPos])))
                            isDataValid = false;

                        if (!isDataValid)
                            break;

                        for (var i = 0; i < cntPos; i++)
                        {
                            if (KeKeyCache == null || srcCacheData.KeKeyCache[srcPos + i].Key != KeKeyCache[destPos + i].Key)
                            {
                                dataChanged = true;
                                break;
                            }
                        }

                        if (!dataChanged)
                            break;

                        if (KeKeyCache == null)
                            KeKeyCache = new KeKey16[OriginalNeedleCnt];
                        // Copies the whole block once any needle differs, so keys that were
                        // already equal are rewritten with the same values.
                        Array.Copy(srcCacheData.KeKeyCache, srcPos, KeKeyCache, destPos, cntPos);
                        isKeKeyCacheChanged = true;
                        break;
                    case NeedleDataKind.JacquardKey:
                        if (srcCacheData.JacKeyCache == null)
                            break;

                        for (var i = 0; i < cntPos; i++)
                        {
                            // Under doSetOnlyDefinedData a zero key is ignored in the scan only.
                            // When another needle differs, the block copy still writes the zeros.
                            var srcKey = srcCacheData.JacKeyCache[srcPos + i].Key;
                            if (doSetOnlyDefinedData && srcKey == 0) // copy only meaningful jacquard key and no default
                                continue;
                            if (JacKeyCache == null || srcKey != JacKeyCache[destPos + i].Key)
                            {
                                dataChanged = true;
                                break;
                            }
                        }

                        if (!dataChanged)
                            break;

                        if (JacKeyCache == null)
                            JacKeyCache = new JKey16[OriginalNeedleCnt];
                        Array.Copy(srcCacheData.JacKeyCache, srcPos, JacKeyCache, destPos, cntPos);
                        isJacKeyCacheChanged = true;
                        break;
                    case NeedleDataKind.StitchLengthIndexFront:
                        if (srcCacheData.StitchLengthFrontCache == null)
                            break;

                        for (var i = 0; i < cntPos; i++)
                        {
                            var srcKey = srcCacheData.StitchLengthFrontCache[srcPos + i].Key;
                            if (doSetOnlyDefinedData && srcKey == 0) // copy only meaningful stitch length and no default
                                continue;
                            // Zero stitch-length keys are skipped in the scan under
                            // doSetOnlyDefinedData, but the copy below still moves the whole
                            // block.
                            if (StitchLengthFrontCache == null || srcKey != StitchLengthFrontCache[destPos + i].Key)
                            {
                                dataChanged = true;
                                break;
                            }
                        }

                        if (!dataChanged)
                            break;

                        if (StitchLengthFrontCache == null)
                            StitchLengthFrontCache = new Key16[OriginalNeedleCnt];
                        if (StitchLengthFrontFromControlColumnCache == null)
                            StitchLengthFrontFromControlColumnCache = new bool[OriginalNeedleCnt];

                        // Guarantees the second Array.Copy has a source array. A newly created one
                        // is all false, so copied needles are marked as not taken from the control
                        // column. This writes into the source instance.
                        if (srcCacheData.StitchLengthFrontFromControlColumnCache == null) // maybe calling this multiple times - so make sure that we have the array for realy sl cache
                            srcCacheData.StitchLengthFrontFromControlColumnCache = new bool[srcCacheData.OriginalNeedleCnt];

                        Array.Copy(srcCacheData.StitchLengthFrontCache, srcPos, StitchLengthFrontCache, destPos, cntPos);
                        // Copying the flags together with the keys keeps each needle's origin
                        // marker with its key.
                        Array.Copy(srcCacheData.StitchLengthFrontFromControlColumnCache, srcPos, StitchLengthFrontFromControlColumnCache, destPos, cntPos);
                        isStitchLengthFrontCacheChanged = true;
                        break;
                    case NeedleDataKind.StitchLengthIndexRear:
                        if (srcCacheData.StitchLengthRearCache == null)
                            break;

                        for (var i = 0; i < cntPos; i++)
                        {
                            var srcKey = srcCacheData.StitchLengthRearCache[srcPos + i].Key;
                            if (doSetOnlyDefinedData && srcKey == 0) // copy only meaningful stitch length and no default
                                continue;
                            if (StitchLengthRearCache == null || srcKey != StitchLengthRearCache[destPos + i].Key)
                            {
                                dataChanged = true;
                                break;
                            }
                        }

                        if (!dataChanged)
                            break;

                        if (StitchLengthRearCache == null)
                            StitchLengthRearCache = new Key16[OriginalNeedleCnt];
                        if (StitchLengthRearFromControlColumnCache == null)
                            StitchLengthRearFromControlColumnCache = new bool[OriginalNeedleCnt];
                        // Rear counterpart: creates the source flag array if it is missing, so the
                        // flag copy has a source to read.
                        if (srcCacheData.StitchLengthRearFromControlColumnCache == null)
                            srcCacheData.StitchLengthRearFromControlColumnCache = new bool[srcCacheData.OriginalNeedleCnt];
                        Array.Copy(srcCacheData.StitchLengthRearCache, srcPos, StitchLengthRearCache, destPos, cntPos);
                        Array.Copy(srcCacheData.StitchLengthRearFromControlColumnCache, srcPos, StitchLengthRearFromControlColumnCache, destPos, cntPos);
                        isStitchLengthRearCacheChanged = true;
                        break;
                    case NeedleDataKind.StitchLengthSecondFront:
                        if (srcCacheData.StitchLengthSecondFrontCache == null)
                            break;

                        for (var i = 0; i < cntPos; i++)
                        {
                            var srcKey = srcCacheData.StitchLengthSecondFrontCache[srcPos + i];
                            // The enum is compared as a byte, so only the value 0 counts as
                            // undefined.
                            if (doSetOnlyDefinedData && (byte)srcKey == 0) // copy only meaningful stitch length and no default
                                continue;
                            if (StitchLengthSecondFrontCache == null || srcKey != StitchLengthSecondFrontCache[destPos + i])
                            {
                                dataChanged = true;
                                break;
                            }
                        }

                        if (!dataChanged)
                            break;

                        if (StitchLengthSecondFrontCache == null)
                            StitchLengthSecondFrontCache = new StitchLengthSecondKind[OriginalNeedleCnt];
                        Array.Copy(srcCacheData.StitchLengthSecondFrontCache, srcPos, StitchLengthSecondFrontCache, destPos, cntPos);
                        isStitchLengthSecondFrontCacheChanged = true;
                        break;
                    case NeedleDataKind.StitchLengthSecondRear:
                        if (srcCacheData.StitchLengthSecondRearCache == null)
                            break;

                        for (var i = 0; i < cntPos; i++)
                        {
                            var srcKey = srcCacheData.StitchLengthSecondRearCache[srcPos + i];
                            if (doSetOnlyDefinedData && (byte)srcKey == 0) // copy only meaningful stitch length and no default
                                continue;
                            if (StitchLengthSecondRearCache == null || srcKey != StitchLengthSecondRearCache[destPos + i])
                            {
                                dataChanged = true;
                                break;
                            }
                        }

                        if (!dataChanged)
                            break;

                        if (StitchLengthSecondRearCache == null)
                            StitchLengthSecondRearCache = new StitchLengthSecondKind[OriginalNeedleCnt];
                        Array.Copy(srcCacheData.StitchLengthSecondRearCache, srcPos, StitchLengthSecondRearCache, destPos, cntPos);
                        isStitchLengthSecondRearCacheChanged = true;
                        break;
                    case NeedleDataKind.KeOffsetX:
                        if (srcCacheData.KeOffsetsXCache == null)
                            break;

                        isDataValid = true;
                        // only fill defined data is set only copy data that is not prior fixed data, e.g. na is no needle 
                        if (doSetOnlyDefinedData && srcCacheData.KeOffsetsXCache[srcPos] == 65535 &&
                            (srcCacheData.NaFrontCache == null || NeedleActionIdExtensionInData.IsEmpty(srcCacheData.NaFrontCache[srcPos])) &&
                            (srcCacheData.NaRearCache == null || NeedleActionIdExtensionInData.IsEmpty(srcCacheData.NaRearCache[srcPos])))
                            isDataValid = false;

                        // Uses the same single-needle test as KeKey, with 65535 as the undefined
                        // offset.
                        if (!isDataValid)
                            break;

                        for (var i = 0; i < cntPos; i++)
                        {
                            if (KeOffsetsXCache == null || srcCacheData.KeOffsetsXCache[srcPos + i] != KeOffsetsXCache[destPos + i])
                            {
                                dataChanged = true;
                                break;
                            }
                        }

                        if (!dataChanged)
                            break;

                        if (KeOffsetsXCache == null)
                            KeOffsetsXCache = new ushort[OriginalNeedleCnt];
                        Array.Copy(srcCacheData.KeOffsetsXCache, srcPos, KeOffsetsXCache, destPos, cntPos);
                        isKeOffsetsXCacheChanged = true;
                        break;
                    case NeedleDataKind.KeOffsetY:
                        if (srcCacheData.KeOffsetsYCache == null)
                            break;

                        isDataValid = true;
                        // only fill defined data is set only copy data that is not prior fixed data, e.g. na is no needle 
                        if (doSetOnlyDefinedData && srcCacheData.KeOffsetsYCache[srcPos] == 65535 &&
                            (srcCacheData.NaFrontCache == null || NeedleActionIdExtensionInData.IsEmpty(srcCacheData.NaFrontCache[srcPos])) &&
                            (srcCacheData.NaRearCache == null || NeedleActionIdExtensionInData.IsEmpty(srcCacheData.NaRearCache[srcPos])))
                            isDataValid = false;

                        if (!isDataValid)
                            break;

                        for (var i = 0; i < cntPos; i++)
                        {
                            if (KeOffsetsYCache == null || srcCacheData.KeOffsetsYCache[srcPos + i] != KeOffsetsYCache[destPos + i])
                            {
                                dataChanged = true;
                                break;
                            }
                        }

                        if (!dataChanged)
                            break;

                        if (KeOffsetsYCache == null)
                            KeOffsetsYCache = new ushort[OriginalNeedleCnt];
                        Array.Copy(srcCacheData.KeOffsetsYCache, srcPos, KeOffsetsYCache, destPos, cntPos);
                        isKeOffsetsYCacheChanged = true;
                        break;
                    case NeedleDataKind.CaOffsetX:
                        if (srcCacheData.CaOffsetsXCache == null)
                            break;

                        for (var i = 0; i < cntPos; i++)
                        {
                            // Under doSetOnlyDefinedData a source offset of 65535 is ignored in
                            // the scan. Any other value that differs from the destination, or a
                            // missing destination, triggers the block copy.
                            if ((!doSetOnlyDefinedData || srcCacheData.CaOffsetsXCache[srcPos + i] != 65535) && // copy only meaningful FM index and no default
                                (CaOffsetsXCache == null || srcCacheData.CaOffsetsXCache[srcPos + i] != CaOffsetsXCache[destPos + i]))
                            {
                                dataChanged = true;
                                break;
                            }
                        }

                        if (!dataChanged)
                            break;

                        if (CaOffsetsXCache == null)
                        {
                            // The 65535 prefill makes positions outside the copied block read as
                            // undefined under the same convention the scan uses.
                            CaOffsetsXCache = new ushort[OriginalNeedleCnt];
                            for (var i = 0; i < OriginalNeedleCnt; i++)
                                CaOffsetsXCache[i] = 65535;
                        }
                        Array.Copy(srcCacheData.CaOffsetsXCache, srcPos, CaOffsetsXCache, destPos, cntPos);
                        isCaOffsetsXCacheChanged = true;
                        break;
                    case NeedleDataKind.CaOffsetY:
                        if (srcCacheData.CaOffsetsYCache == null)
                            break;

                        for (var i = 0; i < cntPos; i++)
                        {
                            if ((!doSetOnlyDefinedData || srcCacheData.CaOffsetsYCache[srcPos + i] != 65535) && // copy only meaningful FM index and no default
                                (CaOffsetsYCache == null || srcCacheData.CaOffsetsYCache[srcPos + i] != CaOffsetsYCache[destPos + i]))
                            {
                                dataChanged = true;
                                break;
                            }
                        }

                        if (!dataChanged)
                            break;

                        if (CaOffsetsYCache == null)
                        {
                            CaOffsetsYCache = new ushort[OriginalNeedleCnt];
                            for (var i = 0; i < OriginalNeedleCnt; i++)
                                CaOffsetsYCache[i] = 65535;
                        }
                        Array.Copy(srcCacheData.CaOffsetsYCache, srcPos, CaOffsetsYCache, destPos, cntPos);
                        isCaOffsetsYCacheChanged = true;
                        break;
                    case NeedleDataKind.FormModuleKey:
                        if (srcCacheData.FormModuleKeyCache == null)
                            break;

                        for (var i = 0; i < cntPos; i++)
                        {
                            // Key 0 is treated as undefined under doSetOnlyDefinedData; otherwise
                            // any key difference triggers the copy.
                            if ((!doSetOnlyDefinedData || srcCacheData.FormModuleKeyCache[srcPos + i].Key != 0) && // copy only meaningful FM index and no default
                                (FormModuleKeyCache == null || srcCacheData.FormModuleKeyCache[srcPos + i].Key != FormModuleKeyCache[destPos + i].Key))
                            {
                                dataChanged = true;
                                break;
                            }
                        }

                        if (!dataChanged)
                            break;

                        if (FormModuleKeyCache == null)
                            FormModuleKeyCache = new KeKey16[OriginalNeedleCnt];
                        Array.Copy(srcCacheData.FormModuleKeyCache, srcPos, FormModuleKeyCache, destPos, cntPos);
                        isFormModuleKeyCacheChanged = true;
                        break;
                    case NeedleDataKind.FormModuleKeyL1:
                        if (srcCacheData.FormModuleKeyL1Cache == null)
                            break;

                        for (var i = 0; i < cntPos; i++)
                        {
                            if ((!doSetOnlyDefinedData || srcCacheData.FormModuleKeyL1Cache[srcPos + i].Key != 0) && // copy only meaningful FM index and no default
                                (FormModuleKeyL1Cache == null || srcCacheData.FormModuleKeyL1Cache[srcPos + i].Key != FormModuleKeyL1Cache[destPos + i].Key))
                            {
                                dataChanged = true;
                                break;
                            }
                        }

                        if (!dataChanged)
                            break;

                        if (FormModuleKeyL1Cache == null)
                            FormModuleKeyL1Cache = new KeKey16[OriginalNeedleCnt];
                        Array.Copy(srcCacheData.FormModuleKeyL1Cache, srcPos, FormModuleKeyL1Cache, destPos, cntPos);
                        isFormModuleKeyL1CacheChanged = true;
                        break;
                    case NeedleDataKind.FormFlags:
                        if (srcCacheData.ShapeFlagsCache == null)
                            break;

                        for (var i = 0; i < cntPos; i++)
                        {
                            // A flags value of 0 is undefined under doSetOnlyDefinedData. Docking
                            // bits travel with the rest of the flags in the block copy.
                            if ((!doSetOnlyDefinedData || srcCacheData.ShapeFlagsCache[srcPos + i] != 0) &&
                                (ShapeFlagsCache == null || srcCacheData.ShapeFlagsCache[srcPos + i] != ShapeFlagsCache[destPos + i]))
                            {
                                dataChanged = true;
                                break;
                            }
                        }

                        if (!dataChanged)
                            break;

                        if (ShapeFlagsCache == null)
                            ShapeFlagsCache = new FormFlags[OriginalNeedleCnt];
                        Array.Copy(srcCacheData.ShapeFlagsCache, srcPos, ShapeFlagsCache, destPos, cntPos);
                        isShapeFlagsCacheChanged = true;
                        break;
                    case NeedleDataKind.FormFlagsL1:
                        if (srcCacheData.ShapeFlagsL1Cache == null)
                            break;

                        for (var i = 0; i < cntPos; i++)
                        {
                            if ((!doSetOnlyDefinedData || srcCacheData.ShapeFlagsL1Cache[srcPos + i] != 0) &&
                                (ShapeFlagsL1Cache == null || srcCacheData.ShapeFlagsL1Cache[srcPos + i] != ShapeFlagsL1Cache[destPos + i]))
                            {
                                dataChanged = true;
                                break;
                            }
                        }

                        if (!dataChanged)
                            break;

                        if (ShapeFlagsL1Cache == null)
                            ShapeFlagsL1Cache = new FormFlags[OriginalNeedleCnt];
                        Array.Copy(srcCacheData.ShapeFlagsL1Cache, srcPos, ShapeFlagsL1Cache, destPos, cntPos);
                        isShapeFlagsL1CacheChanged = true;
                        break;

                    case NeedleDataKind.TransferBlocking:
                        if (srcCacheData.TransferBlockingCache == null)
                            break;

                        for (var i = 0; i < cntPos; i++)
                        {
                            // A blocking byte of 0 is undefined under doSetOnlyDefinedData.
                            if ((!doSetOnlyDefinedData || srcCacheData.TransferBlockingCache[srcPos + i] != 0) && // copy only meaningful transfer blocking data and no default
                                (TransferBlockingCache == null || srcCacheData.TransferBlockingCache[srcPos + i] != TransferBlockingCache[destPos + i]))
                            {
                                dataChanged = true;
                                break;
                            }
                        }

                        if (!dataChanged)
                            break;

                        if (TransferBlockingCache == null)
                            TransferBlockingCache = new byte[OriginalNeedleCnt];
                        Array.Copy(srcCacheData.TransferBlockingCache, srcPos, TransferBlockingCache, destPos, cntPos);
                        isTransferBlockingCacheChanged = true;
                        break;
                    case NeedleDataKind.ExpandFlags:
                        if (srcCacheData.ExpandFlagsCache == null)
                            break;

                        for (var i = 0; i < cntPos; i++)
                        {
                            // Compared as ushort, so only the value 0 counts as undefined.
                            if ((!doSetOnlyDefinedData || (ushort)srcCacheData.ExpandFlagsCache[srcPos + i] != 0) && // copy only meaningful expand flags and no default
                                (ExpandFlagsCache == null || srcCacheData.ExpandFlagsCache[srcPos + i] != ExpandFlagsCache[destPos + i]))
                            {
                                dataChanged = true;
                                break;
                            }
                        }

                        if (!dataChanged)
                            break;

                        if (ExpandFlagsCache == null)
                            ExpandFlagsCache = new ExpandFlags[OriginalNeedleCnt];
                        Array.Copy(srcCacheData.ExpandFlagsCache, srcPos, ExpandFlagsCache, destPos, cntPos);
                        isExpandFlagsCacheChanged = true;
                        break;
                    case NeedleDataKind.SourceRow:
                        if (srcCacheData.SourceRowCache == null)
                            break;
                        // There is no difference scan for this kind. Whenever the source has data,
                        // the block is copied and the flag set.
                        if (SourceRowCache == null)
                        {
                            SourceRowCache = new uint[OriginalNeedleCnt];
                            for (var i = 0; i < CurrentNeedleCnt; i++)
                                SourceRowCache[i] = uint.MaxValue;
                        }

                        Array.Copy(srcCacheData.SourceRowCache, srcPos, SourceRowCache, destPos, cntPos);
                        isSourceRowCacheChanged = true;
                        break;
                    case NeedleDataKind.SourceNeedle:
                        if (srcCacheData.SourceNeedleCache == null)
                            break;
                        // Like the source-row kind, this is copied without a scan and prefilled
                        // with ushort.MaxValue when created.
                        if (SourceNeedleCache == null)
                        {
                            SourceNeedleCache = new ushort[OriginalNeedleCnt];
                            for (var i = 0; i < CurrentNeedleCnt; i++)
                                SourceNeedleCache[i] = ushort.MaxValue;
                        }

                        Array.Copy(srcCacheData.SourceNeedleCache, srcPos, SourceNeedleCache, destPos, cntPos);
                        isSourceNeedleCacheChanged = true;
                        break;
                    case NeedleDataKind.NeedleRangeMarks:
                        if (srcCacheData.NeedleRangeMarksCache == null)
                            break;

                        for (var i = 0; i < cntPos; i++)
                        {
                            // Compared as a byte; 0 is undefined under doSetOnlyDefinedData.
                            if ((!doSetOnlyDefinedData || (byte)srcCacheData.NeedleRangeMarksCache[srcPos + i] != 0) && // copy only meaningful range marks and no default
                                (NeedleRangeMarksCache == null || srcCacheData.NeedleRangeMarksCache[srcPos + i] != NeedleRangeMarksCache[destPos + i]))
                            {
                                dataChanged = true;
                                break;
                            }
                        }

                        if (!dataChanged)
                            break;

                        if (NeedleRangeMarksCache == null)
                            NeedleRangeMarksCache = new NeedleRangeMark[OriginalNeedleCnt];
                        Array.Copy(srcCacheData.NeedleRangeMarksCache, srcPos, NeedleRangeMarksCache, destPos, cntPos);
                        isNeedleRangeMarksCacheChanged = true;
                        break;

                    case NeedleDataKind.WarpYcColorKey:
                        // There is no difference scan and no undefined-data test. The block is
                        // copied and flagged whenever the source has the array.
                        if (srcCacheData.WarpYcColorCache == null)
                            break;
                        if (WarpYcColorCache == null)
                            WarpYcColorCache = new Key16[OriginalNeedleCnt];
                        Array.Copy(srcCacheData.WarpYcColorCache, srcPos, WarpYcColorCache, destPos, cntPos);
                        isWarpYcColorCacheChanged = true;
                        break;

                    case NeedleDataKind.WarpRotation:
                        if (srcCacheData.WarpRotationCache == null)
                            break;
                        if (WarpRotationCache == null)
                            WarpRotationCache = new WarpRotationKind[OriginalNeedleCnt];
                        Array.Copy(srcCacheData.WarpRotationCache, srcPos, WarpRotationCache, destPos, cntPos);
                        isWarpRotationCacheChanged = true;
                        break;

                    case NeedleDataKind.DeleteFlags:
                        // Copied unconditionally like the warp kinds.
                        if (srcCacheData.DeleteFlagsCache == null)
                            break;
                        if (DeleteFlagsCache == null)
                            DeleteFlagsCache = new DeleteFlags[OriginalNeedleCnt];
                        Array.Copy(srcCacheData.DeleteFlagsCache, srcPos, DeleteFlagsCache, destPos, cntPos);
                        isDeleteFlagsCacheChanged = true;
                        break;

                    case NeedleDataKind.SystemModificationFront:
                        if (srcCacheData.SystemModificationFrontCache == null)
                            break;
                        if (SystemModificationFrontCache == null)
                            SystemModificationFrontCache = new SystemModificationKind[OriginalNeedleCnt];
                        Array.Copy(srcCacheData.SystemModificationFrontCache, srcPos, SystemModificationFrontCache, destPos, cntPos);
                        // Flags the system-modification front array through its isNotSunken flag.
                        isNotSunkenFrontCacheChanged = true;
                        break;

                    case NeedleDataKind.SystemModificationRear:
                        if (srcCacheData.SystemModificationRearCache == null)
                            break;
                        if (SystemModificationRearCache == null)
                            SystemModificationRearCache = new SystemModificationKind[OriginalNeedleCnt];
                        Array.Copy(srcCacheData.SystemModificationRearCache, srcPos, SystemModificationRearCache, destPos, cntPos);
                        isNotSunkenRearCacheChanged = true;
                        break;

                    case NeedleDataKind.RowLayer:
                        if (srcCacheData.RowLayerCache == null)
                            break;
                        for (int i = 0; i < cntPos; i++)
                        {
                            // Row layers are compared without any undefined-data test, whatever
                            // doSetOnlyDefinedData is.
                            if (RowLayerCache == null || srcCacheData.RowLayerCache[srcPos + i] != RowLayerCache[destPos + i])
                            {
                                dataChanged = true;
                                break;
                            }
                        }

                        if (!dataChanged)
                            break;

                        if (RowLayerCache == null)
                        {
                            // Needles outside the block keep the L0L1 default.
                            RowLayerCache = new KwLayer[OriginalNeedleCnt];
                            for (var i = 0; i < OriginalNeedleCnt; i++)
                                RowLayerCache[i] = KwLayer.L0L1;
                        }
                        Array.Copy(srcCacheData.RowLayerCache, srcPos, RowLayerCache, destPos, cntPos);
                        isRowLayerCacheChanged = true;
                        break;

                    case NeedleDataKind.FormPieceSeparation:
                        if (srcCacheData.FormPieceSeparationCache == null)
                            break;

                        for (var i = 0; i < cntPos; i++)
                        {
                            // Compared as a byte; 0 is undefined under doSetOnlyDefinedData.
                            if ((!doSetOnlyDefinedData || (byte)srcCacheData.FormPieceSeparationCache[srcPos + i] != 0) && // copy only meaningful FM index and no default
                                (FormPieceSeparationCache == null || srcCacheData.FormPieceSeparationCache[srcPos + i] != FormPieceSeparationCache[destPos + i]))
                            {
                                dataChanged = true;
                                break;
                            }
                        }

                        if (!dataChanged)
                            break;

                        if (FormPieceSeparationCache == null)
                            FormPieceSeparationCache = new FormPieceSeparationFlags[OriginalNeedleCnt];
                        Array.Copy(srcCacheData.FormPieceSeparationCache, srcPos, FormPieceSeparationCache, destPos, cntPos);
                        isFormPieceSeparationCacheChanged = true;
                        break;

                    default:
                        // Unhandled kinds follow the NotCachedKinds rule, with one warning per
                        // unsupported entry.
                        if (NotCachedKinds.Contains(kind))
                            break;
                        EventAggregator.Publish(new MessageBoxMessage
                        {
                            Title = "Color Arrangements expandieren",
                            Text = "nicht unterstützte Nadeldaten vorhanden",
                            Image = MessageBoxMessageImage.Warning
                        });
                        break;

                } // end switch (kind)
            } // end foreach (NeedleDataKind kind in needleDataKinds)

        }

        /// <summary>
        /// overload
        /// copies the needled data from the source to the destination cache
        /// each dest needle need its own data kinds and its own index of data to get
        /// </summary>
        /// <param name="srcCacheData">source cache</param>
        /// <param name="needleDataKindFromSrc">array of needle data kinds per dest index and if available the needle data kind to read src data otherwise leave destination data since its not available</param>
        /// <param name="needleDataPosFromSrc">position of needed data in src (or int.Max Value if no data needed for this dest) to fill dest cache</param>
        /// <param name="destPos">startposition in dest cache array</param>
        /// <param name="cntPos">number of data to copy</param>
        /// <param name="colorFromSrc">if not 0 - the color in destination is to replace - each dest needled have its own value</param>
        /// <param name="layer">layer to set in the row layer data</param>
        /// <param name="doFillCache">if true, the fill data to the src cache object</param>
        /// <param name="shiftDataNeedleCnt">number of needles the source data is shifted by</param>
        /// <param name="doSetOnlyDefinedData">if true only set data that defined means dependent on na values - default data will not overwrite src value</param>
        public void CopyDirectData(CacheNeedleData srcCacheData, NeedleDataKind[][] needleDataKindFromSrc, int[] needleDataPosFromSrc,
            int destPos, int cntPos, Key16[] colorFromSrc, ExpandCaData.LayerInfo layer, bool doFillCache = true,
            int shiftDataNeedleCnt = 0, bool doSetOnlyDefinedData = false)
        {
            // Without both index tables nothing is loaded or copied.
            if (needleDataKindFromSrc == null || needleDataPosFromSrc == null)
                return;

            // Collecting into a set means FillCacheData sees each kind once. For example, needles
            // asking for [ColorIndexFront] and [ColorIndexFront, KeKey] produce the two kinds
            // ColorIndexFront and KeKey.
            var allNeededDataKindsFromSrc = new HashSet<NeedleDataKind>();

            // fill the source cache
            if (srcCacheData.OriginalRow != null & doFillCache)
            {
                // Both tables are indexed by the absolute destination needle destPos + i, not by
                // the offset i, so they must be at least destPos + cntPos long.
                for (var i = 0; i < cntPos; i++)
                    foreach (var kind in needleDataKindFromSrc[destPos + i])
                        allNeededDataKindsFromSrc.Add(kind);
                // The source is filled once for the union of kinds, before any needle is copied.
                srcCacheData.FillCacheData(allNeededDataKindsFromSrc.ToArray(), shiftDataNeedleCnt);
            }

            for (var i = 0; i < cntPos; i++)
            {
                // A null entry leaves that destination needle untouched.
                if (needleDataKindFromSrc[destPos + i] == null)
                    continue;

                var srcPos = needleDataPosFromSrc[destPos + i];
                // int.MaxValue marks a needle that takes nothing from the source.
                if (srcPos == int.MaxValue)
                    continue;

                // are the positions valid - correct?
                if (srcPos < 0 || destPos < 0 || srcPos >= srcCacheData.CurrentNeedleCnt || destPos + cntPos > CurrentNeedleCnt)
                    throw new Exception("Position out of range!");

                // The position check before this loop runs per needle. An out-of-range srcPos
                // therefore throws after earlier needles of the block have already been written.
                foreach (NeedleDataKind kind in needleDataKindFromSrc[destPos + i])
                {
                    switch (kind)
                    {
                        case NeedleDataKind.SymbolId: // key symbol
                            if (srcCacheData.SymbolIdCache == null)
                                break;

                            // Variables in switch sections share one scope, which is why the later
                            // branches use distinct names.
                            var dataIsValid = true;
                            // only fill defined data is set only copy data that is not prior fixed data, e.g. na is no needle 
                            if (doSetOnlyDefinedData && (ushort)srcCacheData.SymbolIdCache[srcPos] == 0 &&
                                (srcCacheData.NaFrontCache is null || NeedleActionIdExtensionInData.IsEmpty(srcCacheData.NaFrontCache[srcPos])) &&
                                (srcCacheData.NaRearCache is null || NeedleActionIdExtensionInData.IsEmpty(srcCacheData.NaRearCache[srcPos])))
                                dataIsValid = false;

                            if (!dataIsValid)
                                break;

                            // check if we have different data
                            if (SymbolIdCache != null && srcCacheData.SymbolIdCache[srcPos] == SymbolIdCache[destPos + i])
                                break;

                            // Reached only when the source symbol is valid and differs from the
                            // destination, or when the destination has no array yet.
                            if (SymbolIdCache == null)
                                SymbolIdCache = new SymbolId[OriginalNeedleCnt];
                            SymbolIdCache[destPos + i] = srcCacheData.SymbolIdCache[srcPos];
                            isSymbolIdCacheChanged = true;
                            break;
                        case NeedleDataKind.ColorIndexFront:
                            if (srcCacheData.ColorFrontCache == null)
                                break;

                            // colorFromSrc supplies one override per destination needle, and a
                            // null table acts as all zeros. With source colour 3 and no override,
                            // the destination gets 3; with override 9, it gets 9. With
                            // doSetOnlyDefinedData and no override, the comparison uses 0, so a
                            // destination already at 0 is left alone.
                            var srcKey = srcCacheData.ColorFrontCache[srcPos].Key;
                            var key16 = colorFromSrc?[destPos + i] ?? new Key16(0);
                            if (doSetOnlyDefinedData || key16.Key != 0)
                                srcKey = key16.Key;

                            if (ColorFrontCache != null && srcKey == ColorFrontCache[destPos + i].Key)
                                break;

                            if (ColorFrontCache == null)
                                ColorFrontCache = new Key16[OriginalNeedleCnt];

                            // With no override, the whole Key16 from the source is copied, not
                            // just its key number.
                            if (key16.Key == 0)
                            {
                                ColorFrontCache[destPos + i] = srcCacheData.ColorFrontCache[srcPos];
                            }
                            else
                            {
                                ColorFrontCache[destPos + i] = key16;
                            }

                            isColorFrontCacheChanged = true;
                            break;
                        case NeedleDataKind.ColorIndexRear:
                            if (srcCacheData.ColorRearCache == null)
                                break;

                            // Rear-bed version of the colour logic above, using the same
                            // per-needle override.
                            var srcKey2 = srcCacheData.ColorRearCache[srcPos].Key;
                            var key16_2 = colorFromSrc?[destPos + i] ?? new Key16(0);
                            if (doSetOnlyDefinedData || key16_2.Key != 0)
                                srcKey2 = key16_2.Key;

                            if (ColorRearCache != null && srcKey2 == ColorRearCache[destPos + i].Key)
                                break;

                            if (ColorRearCache == null)
                                ColorRearCache = new Key16[OriginalNeedleCnt];

                            if (key16_2.Key == 0)
                            {
                                ColorRearCache[destPos + i] = srcCacheData.ColorRearCache[srcPos];
                            }
                            else
                            {
                                ColorRearCache[destPos + i] = key16_2;
                            }

                            isColorRearCacheChanged = true;
                            break;
                        case NeedleDataKind.NeedleActionFront:
                            if (srcCacheData.NaFrontCache == null)
                                break;

                            var SrcNaFrontVal = srcCacheData.NaFrontCache[srcPos];
                            var SrcNaRearVal = srcCacheData.NaRearCache?[srcPos];
                            if (doSetOnlyDefinedData)
                            {
                                // The break leaves only this switch; the loop continues with the
                                // needle's next kind.
                                if (SrcNaFrontVal == NeedleActionId.Undefined && SrcNaRearVal == NeedleActionId.Undefined) // nothing to set if all is empty
                                    break;
                            }

                            // An equal action needs no write, and the colour reset below is
                            // skipped in that case as well.
                            if (NaFrontCache != null && SrcNaFrontVal == NaFrontCache[destPos + i])
                                break;

                            // needle > blank - set color to black
                            if (SrcNaFrontVal == NeedleActionId.OutsideForm)
                            {
                                if (ColorFrontCache == null && OriginalRow != null)
                                    ColorFrontCache = new Key16[OriginalNeedleCnt];
                                // Writes the colour directly instead of going through SetDirectCi,
                                // and flags the colour cache as changed.
                                ColorFrontCache[destPos + i] = new Key16(0);
                                isColorFrontCacheChanged = true;
                            }

                            if (NaFrontCache == null)
                            {
                                NaFrontCache = new NeedleActionId[OriginalNeedleCnt];
                                for (var k = 0; k < OriginalNeedleCnt; k++)
                                    NaFrontCache[k] = NeedleActionId.Not;
                            }
                            // A new array is prefilled with NeedleActionId.Not, so untouched
                            // needles match the CreateCache defaults.
                            NaFrontCache[destPos + i] = srcCacheData.NaFrontCache[srcPos];
                            isNaFrontCacheChanged = true;
                            break;
                        case NeedleDataKind.NeedleActionRear:
                            if (srcCacheData.NaRearCache == null)
                                break;

                            // Rear mirror of the front branch: the front value is nullable, and
                            // OutsideForm clears the rear colour.
                            var SrcNaFrontVal2 = srcCacheData.NaFrontCache?[srcPos];
                            var SrcNaRearVal2 = srcCacheData.NaRearCache[srcPos];
                            if (doSetOnlyDefinedData)
                            {
                                if (SrcNaFrontVal2 == NeedleActionId.Undefined && SrcNaRearVal2 == NeedleActionId.Undefined) // nothing to set if all is empty
                                    break;
                            }

                            if (NaRearCache != null && SrcNaRearVal2 == NaRearCache[destPos + i])
                                break;

                            // needle > blank - set color to black
                            if (SrcNaRearVal2 == NeedleActionId.OutsideForm)
                            {
                                if (ColorRearCache == null && OriginalRow != null)
                                    ColorRearCache = new Key16[OriginalNeedleCnt];
                                ColorRearCache[destPos + i] = new Key16(0);
                                isColorRearCacheChanged = true;
                            }

                            if (NaRearCache == null)
                            {
                                NaRearCache = new NeedleActionId[OriginalNeedleCnt];
                                for (var k = 0; k < OriginalNeedleCnt; k++)
                                    NaRearCache[k] = NeedleActionId.Not;
                            }
                            NaRearCache[destPos + i] = srcCacheData.NaRearCache[srcPos];
                            isNaRearCacheChanged = true;
                            break;
                        case NeedleDataKind.KeKey:
                            if (srcCacheData.KeKeyCache == null)
                                break;

                            var isDataValid = true;
                            // only fill defined data is set only copy data that is not prior fixed data, e.g. na is no needle 
                            if (doSetOnlyDefinedData && srcCacheData.KeKeyCache[srcPos].Key == 0 &&
                                (srcCacheData.NaFrontCache is null || NeedleActionIdExtensionInData.IsEmpty(srcCacheData.NaFrontCache[srcPos])) &&
                                (srcCacheData.NaRearCache is null || NeedleActionIdExtensionInData.IsEmpty(srcCacheData.NaRearCache[srcPos])))
                                isDataValid = false;

                            // && binds tighter than ||, so this skips when the data is undefined
                            // or when an existing destination already holds the same key.
                            if (!isDataValid || KeKeyCache != null && srcCacheData.KeKeyCache[srcPos].Key == KeKeyCache[destPos + i].Key)
                                break;

                            if (KeKeyCache == null)
                                KeKeyCache = new KeKey16[OriginalNeedleCnt];
                            KeKeyCache[destPos + i] = srcCacheData.KeKeyCache[srcPos];
                            isKeKeyCacheChanged = true;
                            break;
                        case NeedleDataKind.JacquardKey:
                            if (srcCacheData.JacKeyCache == null)
                                break;

                            var srcKey3 = srcCacheData.JacKeyCache[srcPos].Key;
                            // Skips a zero key under doSetOnlyDefinedData and any key the
                            // destination already holds.
                            if ((doSetOnlyDefinedData && srcKey3 == 0) || (JacKeyCache != null && srcKey3 == JacKeyCache[destPos + i].Key)) // copy only meaningful jacquard key and no default
                                break;

                            if (JacKeyCache == null)
                                JacKeyCache = new JKey16[OriginalNeedleCnt];
                            JacKeyCache[destPos + i] = srcCacheData.JacKeyCache[srcPos];
                            isJacKeyCacheChanged = true;
                            break;
                        case NeedleDataKind.StitchLengthIndexFront:
                            if (srcCacheData.StitchLengthFrontCache == null)
                                break;

                            var srcKey4 = srcCacheData.StitchLengthFrontCache[srcPos].Key;
                            if ((doSetOnlyDefinedData && srcKey4 == 0) || (StitchLengthFrontCache != null && srcKey4 == StitchLengthFrontCache[destPos + i].Key)) // copy only meaningful stitch length and no default
                                break;

                            if (StitchLengthFrontCache == null)
                                StitchLengthFrontCache = new Key16[OriginalNeedleCnt];
                            if (StitchLengthFrontFromControlColumnCache == null)
                                StitchLengthFrontFromControlColumnCache = new bool[OriginalNeedleCnt];

                            // Creates the source flag array if it is missing, so the copy of the
                            // origin marker below has a value to read. This changes the source
                            // instance.
                            if (srcCacheData.StitchLengthFrontFromControlColumnCache == null)
                                srcCacheData.StitchLengthFrontFromControlColumnCache = new bool[srcCacheData.OriginalNeedleCnt];
                            StitchLengthFrontCache[destPos + i] = srcCacheData.StitchLengthFrontCache[srcPos];
                            StitchLengthFrontFromControlColumnCache[destPos + i] = srcCacheData.StitchLengthFrontFromControlColumnCache[srcPos];
                            isStitchLengthFrontCacheChanged = true;
                            break;
                        case NeedleDataKind.StitchLengthIndexRear:
                            if (srcCacheData.StitchLengthRearCache == null)
                                break;

                            var srcKey5 = srcCacheData.StitchLengthRearCache[srcPos].Key;
                            if ((doSetOnlyDefinedData && srcKey5 == 0) || (StitchLengthRearCache != null && srcKey5 == StitchLengthRearCache[destPos + i].Key)) // copy only meaningful stitch length and no default
                                break;

                            if (StitchLengthRearCache == null)
                                StitchLengthRearCache = new Key16[OriginalNeedleCnt];
                            if (StitchLengthRearFromControlColumnCache == null)
                                StitchLengthRearFromControlColumnCache = new bool[OriginalNeedleCnt];
                            if (srcCacheData.StitchLengthRearFromControlColumnCache == null)
                                srcCacheData.StitchLengthRearFromControlColumnCache = new bool[srcCacheData.OriginalNeedleCnt];
                            StitchLengthRearCache[destPos + i] = srcCacheData.StitchLengthRearCache[srcPos];
                            StitchLengthRearFromControlColumnCache[destPos + i] = srcCacheData.StitchLengthRearFromControlColumnCache[srcPos];
                            isStitchLengthRearCacheChanged = true;
                            break;
                        case NeedleDataKind.StitchLengthSecondFront:
                            if (srcCacheData.StitchLengthSecondFrontCache == null)
                                break;

                            var srcKey6 = srcCacheData.StitchLengthSecondFrontCache[srcPos];
                            // The byte cast makes only the value 0 undefined; equal values need no
                            // write.
                            if ((doSetOnlyDefinedData && (byte)srcKey6 == 0) || (StitchLengthSecondFrontCache != null && srcKey6 == StitchLengthSecondFrontCache[destPos + i])) // copy only meaningful stitch length and no default
                                break;

                            if (StitchLengthSecondFrontCache == null)
                                StitchLengthSecondFrontCache = new StitchLengthSecondKind[OriginalNeedleCnt];
                            StitchLengthSecondFrontCache[destPos + i] = srcCacheData.StitchLengthSecondFrontCache[srcPos];
                            isStitchLengthSecondFrontCacheChanged = true;
                            break;
                        case NeedleDataKind.StitchLengthSecondRear:
                            if (srcCacheData.StitchLengthSecondRearCache == null)
                                break;

                            var srcKey7 = srcCacheData.StitchLengthSecondRearCache[srcPos];
                            if ((doSetOnlyDefinedData && (byte)srcKey7 == 0) || (StitchLengthSecondRearCache != null && srcKey7 == StitchLengthSecondRearCache[destPos + i])) // copy only meaningful stitch length and no default
                                break;

                            if (StitchLengthSecondRearCache == null)
                                StitchLengthSecondRearCache = new StitchLengthSecondKind[OriginalNeedleCnt];
                            StitchLengthSecondRearCache[destPos + i] = srcCacheData.StitchLengthSecondRearCache[srcPos];
                            isStitchLengthSecondRearCacheChanged = true;
                            break;
                        case NeedleDataKind.KeOffsetX:
                            if (srcCacheData.KeOffsetsXCache == null)
                                break;

                            var isDataValid1 = true;
                            // only fill defined data is set only copy data that is not prior fixed data, e.g. na is no needle 
                            if (doSetOnlyDefinedData && srcCacheData.KeOffsetsXCache[srcPos] == 65535 &&
                                (srcCacheData.NaFrontCache is null || NeedleActionIdExtensionInData.IsEmpty(srcCacheData.NaFrontCache[srcPos])) &&
                                (srcCacheData.NaRearCache is null || NeedleActionIdExtensionInData.IsEmpty(srcCacheData.NaRearCache[srcPos])))
                                isDataValid1 = false;

                            // Uses the same single-needle undefined test as KeKey, with 65535 as
                            // the undefined offset.
                            if (!isDataValid1 || KeOffsetsXCache != null && srcCacheData.KeOffsetsXCache[srcPos] == KeOffsetsXCache[destPos + i])
                                break;

                            if (KeOffsetsXCache == null)
                                KeOffsetsXCache = new ushort[OriginalNeedleCnt];
                            KeOffsetsXCache[destPos + i] = srcCacheData.KeOffsetsXCache[srcPos];
                            isKeOffsetsXCacheChanged = true;
                            break;
                        case NeedleDataKind.KeOffsetY:
                            if (srcCacheData.KeOffsetsYCache == null)
                                break;

                            var isDataValid2 = true;
                            // only fill defined data is set only copy data that is not prior fixed data, e.g. na is no needle 
                            if (doSetOnlyDefinedData && srcCacheData.KeOffsetsYCache[srcPos] == 65535 &&
                                (srcCacheData.NaFrontCache is null || NeedleActionIdExtensionInData.IsEmpty(srcCacheData.NaFrontCache[srcPos])) &&
                                (srcCacheData.NaRearCache is null || NeedleActionIdExtensionInData.IsEmpty(srcCacheData.NaRearCache[srcPos])))
                                isDataValid2 = false;
                            if (!isDataValid2 || KeOffsetsYCache != null && srcCacheData.KeOffsetsYCache[srcPos] == KeOffsetsYCache[destPos + i])
                                break;

                            if (KeOffsetsYCache == null)
                                KeOffsetsYCache = new ushort[OriginalNeedleCnt];
                            KeOffsetsYCache[destPos + i] = srcCacheData.KeOffsetsYCache[srcPos];
                            isKeOffsetsYCacheChanged = true;
                            break;
                        case NeedleDataKind.CaOffsetX:
                            // Skips the needle when there is no source array, when the offset is
                            // 65535 under doSetOnlyDefinedData, or when the existing value is
                            // equal.
                            if (srcCacheData.CaOffsetsXCache == null || doSetOnlyDefinedData && srcCacheData.CaOffsetsXCache[srcPos] == 65535 ||
                                (CaOffsetsXCache != null && srcCacheData.CaOffsetsXCache[srcPos] == CaOffsetsXCache[destPos + i]))
                                break;

                            if (CaOffsetsXCache == null)
                            {
                                // New destination offsets start at 65535, the undefined marker.
                                CaOffsetsXCache = new ushort[OriginalNeedleCnt];
                                for (var k = 0; k < OriginalNeedleCnt; k++)
                                    CaOffsetsXCache[k] = 65535;
                            }
                            CaOffsetsXCache[destPos + i] = srcCacheData.CaOffsetsXCache[srcPos];
                            isCaOffsetsXCacheChanged = true;
                            break;
                        case NeedleDataKind.CaOffsetY:
                            if (srcCacheData.CaOffsetsYCache == null || doSetOnlyDefinedData && srcCacheData.CaOffsetsYCache[srcPos] == 65535 ||
                                (CaOffsetsYCache != null && srcCacheData.CaOffsetsYCache[srcPos] == CaOffsetsYCache[destPos + i]))
                                break;

                            if (CaOffsetsYCache == null)
                            {
                                CaOffsetsYCache = new ushort[OriginalNeedleCnt];
                                for (var k = 0; k < OriginalNeedleCnt; k++)
                                    CaOffsetsYCache[k] = 65535;
                            }
                            CaOffsetsYCache[destPos + i] = srcCacheData.CaOffsetsYCache[srcPos];
                            isCaOffsetsYCacheChanged = true;
                            break;
                        case NeedleDataKind.FormModuleKey:
                            // Zero keys are undefined under doSetOnlyDefinedData; equal keys are
                            // skipped.
                            if (srcCacheData.FormModuleKeyCache == null || doSetOnlyDefinedData && srcCacheData.FormModuleKeyCache[srcPos].Key == 0 ||
                                (FormModuleKeyCache != null && srcCacheData.FormModuleKeyCache[srcPos].Key == FormModuleKeyCache[destPos + i].Key)) // copy only meaningful FM index and no default
                                break;

                            if (FormModuleKeyCache == null)
                                FormModuleKeyCache = new KeKey16[OriginalNeedleCnt];
                            FormModuleKeyCache[destPos + i] = srcCacheData.FormModuleKeyCache[srcPos];
                            isFormModuleKeyCacheChanged = true;
                            break;
                        case NeedleDataKind.FormModuleKeyL1:
                            if (srcCacheData.FormModuleKeyL1Cache == null || doSetOnlyDefinedData && srcCacheData.FormModuleKeyL1Cache[srcPos].Key == 0 ||
                                (FormModuleKeyL1Cache != null && srcCacheData.FormModuleKeyL1Cache[srcPos].Key == FormModuleKeyL1Cache[destPos + i].Key)) // copy only meaningful FM index and no default
                                break;

                            if (FormModuleKeyL1Cache == null)
                                FormModuleKeyL1Cache = new KeKey16[OriginalNeedleCnt];
                            FormModuleKeyL1Cache[destPos + i] = srcCacheData.FormModuleKeyL1Cache[srcPos];
                            isFormModuleKeyL1CacheChanged = true;
                            break;
                        case NeedleDataKind.FormFlags:
                            // Zero flags are undefined under doSetOnlyDefinedData; equal flags are
                            // skipped.
                            if (srcCacheData.ShapeFlagsCache == null || doSetOnlyDefinedData && srcCacheData.ShapeFlagsCache[srcPos] == 0 ||
                                (ShapeFlagsCache != null && srcCacheData.ShapeFlagsCache[srcPos] == ShapeFlagsCache[destPos + i]))
                                break;

                            if (ShapeFlagsCache == null)
                                ShapeFlagsCache = new FormFlags[OriginalNeedleCnt];
                            ShapeFlagsCache[destPos + i] = srcCacheData.ShapeFlagsCache[srcPos];
                            isShapeFlagsCacheChanged = true;
                            break;
                        case NeedleDataKind.FormFlagsL1:
                            if (srcCacheData.ShapeFlagsL1Cache == null || doSetOnlyDefinedData && srcCacheData.ShapeFlagsL1Cache[srcPos] == 0 ||
                                (ShapeFlagsL1Cache != null && srcCacheData.ShapeFlagsL1Cache[srcPos] == ShapeFlagsL1Cache[destPos + i]))
                                break;

                            if (ShapeFlagsL1Cache == null)
                                ShapeFlagsL1Cache = new FormFlags[OriginalNeedleCnt];
                            ShapeFlagsL1Cache[destPos + i] = srcCacheData.ShapeFlagsL1Cache[srcPos];
                            isShapeFlagsL1CacheChanged = true;
                            break;
                        case NeedleDataKind.TransferBlocking:
                            if (srcCacheData.TransferBlockingCache == null || doSetOnlyDefinedData && srcCacheData.TransferBlockingCache[srcPos] == 0 ||
                                (TransferBlockingCache != null && srcCacheData.TransferBlockingCache[srcPos] == TransferBlockingCache[destPos + i])) // copy only meaningful transfer blocking data and no default
                                break;

                            if (TransferBlockingCache == null)
                                TransferBlockingCache = new byte[OriginalNeedleCnt];
                            TransferBlockingCache[destPos + i] = srcCacheData.TransferBlockingCache[srcPos];
                            isTransferBlockingCacheChanged = true;
                            break;
                        case NeedleDataKind.ExpandFlags:
                            if (srcCacheData.ExpandFlagsCache == null || doSetOnlyDefinedData && (ushort)srcCacheData.ExpandFlagsCache[srcPos] == 0 ||
                                (ExpandFlagsCache != null && srcCacheData.ExpandFlagsCache[srcPos] == ExpandFlagsCache[destPos + i])) // copy only meaningful expandflags and no default
                                break;

                            if (ExpandFlagsCache == null)
                                ExpandFlagsCache = new ExpandFlags[OriginalNeedleCnt];
                            ExpandFlagsCache[destPos + i] = srcCacheData.ExpandFlagsCache[srcPos];
                            isExpandFlagsCacheChanged = true;
                            break;
                        case NeedleDataKind.SourceRow:
                            if (srcCacheData.SourceRowCache == null)
                                break;
                            if (SourceRowCache == null)
                            {
                                // No comparison is made: any source value is written and flagged.
                                SourceRowCache = new uint[OriginalNeedleCnt];
                                for (var k = 0; k < CurrentNeedleCnt; k++)
                                    SourceRowCache[k] = uint.MaxValue;
                            }

                            SourceRowCache[destPos + i] = srcCacheData.SourceRowCache[srcPos];
                            isSourceRowCacheChanged = true;
                            break;
                        case NeedleDataKind.SourceNeedle:
                            if (srcCacheData.SourceNeedleCache == null)
                                break;
                            if (SourceNeedleCache == null)
                            {
                                SourceNeedleCache = new ushort[OriginalNeedleCnt];
                                for (var k = 0; k < CurrentNeedleCnt; k++)
                                    SourceNeedleCache[k] = ushort.MaxValue;
                            }

                            SourceNeedleCache[destPos + i] = srcCacheData.SourceNeedleCache[srcPos];
                            isSourceNeedleCacheChanged = true;
                            break;
                        case NeedleDataKind.NeedleRangeMarks:
                            if (srcCacheData.NeedleRangeMarksCache == null || doSetOnlyDefinedData && (byte)srcCacheData.NeedleRangeMarksCache[srcPos] == 0 ||
                                (NeedleRangeMarksCache != null && srcCacheData.NeedleRangeMarksCache[srcPos] == NeedleRangeMarksCache[destPos + i])) // copy only meaningful range marks and no default
                                break;

                            if (NeedleRangeMarksCache == null)
                                NeedleRangeMarksCache = new NeedleRangeMark[OriginalNeedleCnt];
                            NeedleRangeMarksCache[destPos + i] = srcCacheData.NeedleRangeMarksCache[srcPos];
                            isNeedleRangeMarksCacheChanged = true;
                            break;

                        case NeedleDataKind.WarpYcColorKey:
                            if (srcCacheData.WarpYcColorCache == null)
                                break;
                            if (WarpYcColorCache == null)
                                WarpYcColorCache = new Key16[OriginalNeedleCnt];
                            // Warp, delete and system-modification values are written per needle
                            // without comparison or undefined test.
                            WarpYcColorCache[destPos + i] = srcCacheData.WarpYcColorCache[srcPos];
                            isWarpYcColorCacheChanged = true;
                            break;

                        case NeedleDataKind.WarpRotation:
                            if (srcCacheData.WarpRotationCache == null)
                                break;
                            if (WarpRotationCache == null)
                                WarpRotationCache = new WarpRotationKind[OriginalNeedleCnt];
                            WarpRotationCache[destPos + i] = srcCacheData.WarpRotationCache[srcPos];
                            isWarpRotationCacheChanged = true;
                            break;

                        case NeedleDataKind.DeleteFlags:
                            if (srcCacheData.DeleteFlagsCache == null)
                                break;
                            if (DeleteFlagsCache == null)
                                DeleteFlagsCache = new DeleteFlags[OriginalNeedleCnt];
                            DeleteFlagsCache[destPos + i] = srcCacheData.DeleteFlagsCache[srcPos];
                            isDeleteFlagsCacheChanged = true;
                            break;

                        case NeedleDataKind.SystemModificationFront:
                            if (srcCacheData.SystemModificationFrontCache == null)
                                break;
                            if (SystemModificationFrontCache == null)
                                SystemModificationFrontCache = new SystemModificationKind[OriginalNeedleCnt];
                            SystemModificationFrontCache[destPos + i] = srcCacheData.SystemModificationFrontCache[srcPos];
                            isNotSunkenFrontCacheChanged = true;
                            break;

                        case NeedleDataKind.SystemModificationRear:
                            if (srcCacheData.SystemModificationRearCache == null)
                                break;
                            if (SystemModificationRearCache == null)
                                SystemModificationRearCache = new SystemModificationKind[OriginalNeedleCnt];
                            SystemModificationRearCache[destPos + i] = srcCacheData.SystemModificationRearCache[srcPos];
                            isNotSunkenRearCacheChanged = true;
                            break;

                        case NeedleDataKind.RowLayer:
                            // This branch reads no source data. The needle's layer comes from the
                            // layer argument, and needles never touched keep the L0L1 default
                            // given at creation.
                            if (RowLayerCache == null)
                            {
                                RowLayerCache = new KwLayer[OriginalNeedleCnt];
                                for (var k = 0; k < OriginalNeedleCnt; k++)
                                    RowLayerCache[k] = KwLayer.L0L1;
                            }

                            // Exactly Front gives KwLayer.L0 and exactly Rear gives
                            // KwLayer.L1. Any value that has both bits set, possibly with other
                            // bits, gives KwLayer.L0L1. Any other value leaves the needle
                            // unchanged, but the cache is still marked as changed.
                            if (layer == ExpandCaData.LayerInfo.Front)
                                RowLayerCache[destPos + i] = KwLayer.L0;
                            else if (layer == ExpandCaData.LayerInfo.Rear)
                                RowLayerCache[destPos + i] = KwLayer.L1;
                            else if ((layer & ExpandCaData.LayerInfo.Front) > 0 && (layer & ExpandCaData.LayerInfo.Rear) > 0)
                                RowLayerCache[destPos + i] = KwLayer.L0L1;

                            isRowLayerCacheChanged = true;
                            break;

                        case NeedleDataKind.FormPieceSeparation:
                            // Skips missing source data, zero flags under doSetOnlyDefinedData,
                            // and equal values.
                            if (srcCacheData.FormPieceSeparationCache == null || doSetOnlyDefinedData && (byte)srcCacheData.FormPieceSeparationCache[srcPos] == 0 ||
                                (FormPieceSeparationCache != null && srcCacheData.FormPieceSeparationCache[srcPos] == FormPieceSeparationCache[destPos + i])) // copy only meaningful FM index and no default
                                break;

                            if (FormPieceSeparationCache == null)
                                FormPieceSeparationCache = new FormPieceSeparationFlags[OriginalNeedleCnt];

                            FormPieceSeparationCache[destPos + i] = srcCacheData.FormPieceSeparationCache[srcPos];
                            isFormPieceSeparationCacheChanged = true;
                            break;

                        default:
                            // Unhandled kinds follow the NotCachedKinds rule, with one warning per
                            // unsupported entry of that needle.
                            if (NotCachedKinds.Contains(kind))
                                break;
                            EventAggregator.Publish(new MessageBoxMessage
                            {
                                Title = "Color Arrangements expandieren",
                                Text = "nicht unterstützte Nadeldaten vorhanden",
                                Image = MessageBoxMessageImage.Warning
                            });
                            break;
                    } // end switch (kind)
                } // end foreach (NeedleDataKind kind in needleDataKinds)
            }
        }

        /// <summary>
        /// Writes an expand flag into a range of needles, loading the row's flags first so that
        /// untouched needles keep their row values. Positions outside the array are skipped
        /// silently instead of throwing. The changed flag is set even when no position was written.
        /// </summary>
        public void SetDirectExpandedFlag(int destPos, int cntPos, ExpandFlags flag, bool isAdditional = false)
        {
            var needed = new[] { NeedleDataKind.ExpandFlags };
            // Loading first matters: CreateCache alone would start from zeros, and the later
            // write-back would replace the row's existing flags with those zeros.
            FillCacheData(needed, 0);
            // Reached when there is no OriginalRow; the array then starts empty with
            // CurrentNeedleCnt elements.
            if (ExpandFlagsCache == null)
                CreateCache(CurrentNeedleCnt, needed);
            if (ExpandFlagsCache == null)
                return;
            var i = 0;
            while (i < cntPos)
            {
                // For example, destPos -2 with cntPos 5 writes only positions 0, 1 and 2.
                if (destPos + i < 0 || destPos + i >= ExpandFlagsCache.Length)
                {
                    i++;
                    continue;
                }
                if (isAdditional)
                {
                    ref ExpandFlags dest = ref ExpandFlagsCache[destPos + i];
                    // Additive mode ORs the bits, so an existing 0x0001 with flag 0x0004 becomes
                    // 0x0005. Without isAdditional, the needle's flags are replaced.
                    dest = (ExpandFlags)((ushort)dest | (ushort)flag);
                }
                else
                    ExpandFlagsCache[destPos + i] = flag;
                i++;
            }
            isExpandFlagsCacheChanged = true;
        }
        /// <summary>
        /// Sets one colour index on a range of needles of the front or rear bed, loading the row
        /// colours first. There is no bounds check, so a position outside the array throws
        /// IndexOutOfRangeException.
        /// </summary>
        public void SetDirectCi(int destPos, int cntPos, Key16 colorIndex, IControlDataEnums.NeedleBed needleBed)
        {
            // Any bed other than Front requests the rear colour kind here. The switch below throws
            // for those beds only once the loop body runs, so cntPos 0 returns without an
            // exception.
            var needed = needleBed == IControlDataEnums.NeedleBed.Front ? new[] { NeedleDataKind.ColorIndexFront } : new[] { NeedleDataKind.ColorIndexRear };
            FillCacheData(needed, 0);
            for (var i = 0; i < cntPos; i++)
                switch (needleBed)
                {
                    // other version: case IControlDataEnums.NeedleBed.Virtual:
                    // other version:     break;
                    // other version: case IControlDataEnums.NeedleBed.FrontPlateUpper:
                    // other version:     break;
                    // other version: case IControlDataEnums.NeedleBed.FrontPlateLower:
                    // other version:     break;
                    case IControlDataEnums.NeedleBed.Front:

                        // CreateCache runs at most on the first iteration, since the array is
                        // non-null afterwards, and it allocates with CurrentNeedleCnt.
                        if (ColorFrontCache == null)
                            CreateCache(CurrentNeedleCnt, needed);
                        ColorFrontCache[destPos + i] = colorIndex;
                        isColorFrontCacheChanged = true;
                        break;
                    case IControlDataEnums.NeedleBed.Rear:
                        if (ColorRearCache == null)
                            CreateCache(CurrentNeedleCnt, needed);
                        ColorRearCache[destPos + i] = colorIndex;
                        isColorRearCacheChanged = true;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(needleBed), needleBed, null);
                }
        }


        /// <summary>
        /// Adds a docking mark to a range of needles in the layer-0 or L1 form flags. Docking from
        /// left to right adds the right docking, and right to left adds the left docking, each
        /// through FormFlagsEncoder.
        /// </summary>
        public void SetDirectShapeDockingFlag(int destPos, int cntPos, ExpandCaData.DockingSymbols dockingInfo, bool isLayerFront)
        {
            if (dockingInfo == ExpandCaData.DockingSymbols.Undefined)
                return;
            // A left-to-right dock starting at needle 0, or a right-to-left dock ending at the
            // last needle, is dropped. For example, with 100 needles, destPos 95 and cntPos 5
            // reach 100 and the call returns.
            if ((dockingInfo == ExpandCaData.DockingSymbols.DockingLeftToRight && destPos == 0) || // do not dock at outer margin
                (dockingInfo == ExpandCaData.DockingSymbols.DockingRightToLeft && destPos + cntPos == CurrentNeedleCnt)) // or the other side
                    return;

            var needed = isLayerFront ? new[] { NeedleDataKind.FormFlags } : new[] { NeedleDataKind.FormFlagsL1 };

            // Loading the row's form flags goes through FillCacheData, which can strip existing
            // docking bits as described there, before the new docking is added.
            FillCacheData(needed);
            if (isLayerFront)
            {
                if (ShapeFlagsCache == null)
                    CreateCache(CurrentNeedleCnt, needed);
            }
            else
            {
                if (ShapeFlagsL1Cache == null)
                    CreateCache(CurrentNeedleCnt, needed);
            }

            for (var i = 0; i < cntPos; i++)
            {
                if (isLayerFront)
                {
                    switch (dockingInfo)
                    {
                        // Cannot be reached, because Undefined returned early; the case keeps the
                        // switch complete.
                        case ExpandCaData.DockingSymbols.Undefined:
                            // nothing to change
                            break;
                        case ExpandCaData.DockingSymbols.DockingLeftToRight:
                            FormFlagsEncoder.AddDockingRight(ref ShapeFlagsCache[destPos + i]);
                            break;
                        case ExpandCaData.DockingSymbols.DockingRightToLeft:
                            FormFlagsEncoder.AddDockingLeft(ref ShapeFlagsCache[destPos + i]);
                            break;
                    }
                    // Set once per needle, which has the same effect as setting it once after the
                    // loop when cntPos is above zero.
                    isShapeFlagsCacheChanged = true;
                }
                else
                {
                    switch (dockingInfo)
                    {
                        case ExpandCaData.DockingSymbols.Undefined:
                            // nothing to change
                            break;
                        case ExpandCaData.DockingSymbols.DockingLeftToRight:
                            FormFlagsEncoder.AddDockingRight(ref ShapeFlagsL1Cache[destPos + i]);
                            break;
                        case ExpandCaData.DockingSymbols.DockingRightToLeft:
                            FormFlagsEncoder.AddDockingLeft(ref ShapeFlagsL1Cache[destPos + i]);
                            break;
                    }
                    isShapeFlagsL1CacheChanged = true;
                }
            }
        }

        /// <summary>
        /// copies the direct data cache to the given destination row
        /// </summary>
        /// <param name="destRow">destination row</param>
        /// <param name="doSetOnlyModifiedData">controls if unchanged data from source are to copy or not</param>
        /// <param name="doSetFormPieceSeparationFlags">if false, ignore the formpieceseparation data</param>
        public void CopyChangedCachesToRow(IRowData destRow, bool doSetOnlyModifiedData = false, bool doSetFormPieceSeparationFlags = false)
        {
            // Walks every value of NeedleDataKind, not just the kinds held here, so each unhandled
            // value outside NotCachedKinds raises its warning on each call.
            foreach (NeedleDataKind kind in Enum.GetValues(typeof(NeedleDataKind)))
            {
                switch (kind)
                {
                    case NeedleDataKind.SymbolId: // key scmybol
                        // Most kinds are written only when doSetOnlyModifiedData is false or their
                        // flag is set.
                        if (doSetOnlyModifiedData && !isSymbolIdCacheChanged)
                            break;
                        // Each write follows the same order: get the row's data object, take a
                        // writeable view, fill the array from OpenDirectData, close it with
                        // CloseDirectData(true), then hand it back with Set.
                        INeedleDataSymbolIdRw pdm10dSrcSymbolId3Rw = destRow.GetOrDefault<INeedleDataSymbolId>(kind).GetWriteable();
                        // A null cache clears the row's buffer rather than leaving it as it was.
                        // Otherwise the cache's length of elements is copied, and a row buffer
                        // shorter than the cache makes Array.Copy throw.
                        if (SymbolIdCache == null)
                            Array.Clear(pdm10dSrcSymbolId3Rw.OpenDirectData(), 0, pdm10dSrcSymbolId3Rw.Length);
                        else
                            Array.Copy(SymbolIdCache, 0, pdm10dSrcSymbolId3Rw.OpenDirectData(), 0, SymbolIdCache.Length);
                        pdm10dSrcSymbolId3Rw.CloseDirectData(true);
                        destRow.Set(kind, pdm10dSrcSymbolId3Rw);
                        break;
                    case NeedleDataKind.ColorIndexFront:
                        if (doSetOnlyModifiedData && !isColorFrontCacheChanged)
                            break;
                        INeedleDataColorIndexFrontRw colorFrontRw = destRow.GetOrDefault<INeedleDataColorIndexFront>(kind).GetWriteable();
                        if (ColorFrontCache == null)
                            Array.Clear(colorFrontRw.OpenDirectData(), 0, colorFrontRw.Length);
                        else
                            Array.Copy(ColorFrontCache, 0, colorFrontRw.OpenDirectData(), 0, ColorFrontCache.Length);
                        colorFrontRw.CloseDirectData(true);
                        destRow.Set(kind, colorFrontRw);
                        break;
                    case NeedleDataKind.ColorIndexRear:
                        if (doSetOnlyModifiedData && !isColorRearCacheChanged)
                            break;
                        INeedleDataColorIndexRearRw colorRearRw = destRow.GetOrDefault<INeedleDataColorIndexRear>(kind).GetWriteable();
                        if (ColorRearCache == null)
                            Array.Clear(colorRearRw.OpenDirectData(), 0, colorRearRw.Length);
                        else
                            Array.Copy(ColorRearCache, 0, colorRearRw.OpenDirectData(), 0, ColorRearCache.Length);
                        colorRearRw.CloseDirectData(true);
                        destRow.Set(kind, colorRearRw);
                        break;
                    case NeedleDataKind.NeedleActionFront:
                        if (doSetOnlyModifiedData && !isNaFrontCacheChanged)
                            break;
                        INeedleDataNeedleActionFrontRw naFrontRw = destRow.GetOrDefault<INeedleDataNeedleActionFront>(kind).GetWriteable();
                        // A null needle-action cache writes NeedleActionId.Not into each needle
                        // through the indexer, matching the CreateCache default.
                        if (NaFrontCache == null)
                            for (int i = 0; i < naFrontRw.OpenDirectData().Length; i++)
                                naFrontRw[i] = NeedleActionId.Not;
                        else
                            Array.Copy(NaFrontCache, 0, naFrontRw.OpenDirectData(), 0, NaFrontCache.Length);
                        naFrontRw.CloseDirectData(true);
                        destRow.Set(kind, naFrontRw);
                        break;
                    case NeedleDataKind.NeedleActionRear:
                        if (doSetOnlyModifiedData && !isNaRearCacheChanged)
                            break;
                        INeedleDataNeedleActionRearRw naRearRw = destRow.GetOrDefault<INeedleDataNeedleActionRear>(kind).GetWriteable();
                        if (NaRearCache == null)
                            for (int i = 0; i < naRearRw.OpenDirectData().Length; i++)
                                naRearRw[i] = NeedleActionId.Not;
                        else
                            Array.Copy(NaRearCache, 0, naRearRw.OpenDirectData(), 0, NaRearCache.Length);
                        naRearRw.CloseDirectData(true);
                        destRow.Set(kind, naRearRw);
                        break;
                    case NeedleDataKind.KeKey:
                        if (doSetOnlyModifiedData && !isKeKeyCacheChanged)
                            break;
                        INeedleDataKeKeyRw keKeyRw = destRow.GetOrDefault<INeedleDataKeKey>(kind).GetWriteable();
                        if (KeKeyCache == null)
                            Array.Clear(keKeyRw.OpenDirectData(), 0, keKeyRw.Length);
                        else
                            Array.Copy(KeKeyCache, 0, keKeyRw.OpenDirectData(), 0, KeKeyCache.Length);
                        keKeyRw.CloseDirectData(true);
                        destRow.Set(kind, keKeyRw);
                        break;
                    case NeedleDataKind.JacquardKey:
                        if (doSetOnlyModifiedData && !isJacKeyCacheChanged)
                            break;
                        INeedleDataJacquardKeyRw jacquardKeyRw = destRow.GetOrDefault<INeedleDataJacquardKey>(kind).GetWriteable();
                        if (JacKeyCache == null)
                            Array.Clear(jacquardKeyRw.OpenDirectData(), 0, jacquardKeyRw.Length);
                        else
                            Array.Copy(JacKeyCache, 0, jacquardKeyRw.OpenDirectData(), 0, JacKeyCache.Length);
                        jacquardKeyRw.CloseDirectData(true);
                        destRow.Set(kind, jacquardKeyRw);
                        break;
                    case NeedleDataKind.StitchLengthIndexFront:
                        if (doSetOnlyModifiedData && !isStitchLengthFrontCacheChanged)
                            break;
                        INeedleDataStitchLengthIndexFrontRw stitchLengthIndexFrontRw = destRow.GetOrDefault<INeedleDataStitchLengthIndexFront>(kind).GetWriteable();
                        // The stitch-length key arrays are written back, but the origin flag
                        // arrays are not, since the row receives only the keys.
                        if (StitchLengthFrontCache == null)
                            Array.Clear(stitchLengthIndexFrontRw.OpenDirectData(), 0, stitchLengthIndexFrontRw.Length);
                        else
                            Array.Copy(StitchLengthFrontCache, 0, stitchLengthIndexFrontRw.OpenDirectData(), 0, StitchLengthFrontCache.Length);
                        stitchLengthIndexFrontRw.CloseDirectData(true);
                        destRow.Set(kind, stitchLengthIndexFrontRw);
                        break;
                    case NeedleDataKind.StitchLengthIndexRear:
                        if (doSetOnlyModifiedData && !isStitchLengthRearCacheChanged)
                            break;
                        INeedleDataStitchLengthIndexRearRw stitchLengthIndexRearRw = destRow.GetOrDefault<INeedleDataStitchLengthIndexRear>(kind).GetWriteable();
                        if (StitchLengthRearCache == null)
                            Array.Clear(stitchLengthIndexRearRw.OpenDirectData(), 0, stitchLengthIndexRearRw.Length);
                        else
                            Array.Copy(StitchLengthRearCache, 0, stitchLengthIndexRearRw.OpenDirectData(), 0, StitchLengthRearCache.Length);
                        stitchLengthIndexRearRw.CloseDirectData(true);
                        destRow.Set(kind, stitchLengthIndexRearRw);
                        break;
                    case NeedleDataKind.StitchLengthSecondFront:
                        if (doSetOnlyModifiedData && !isStitchLengthSecondFrontCacheChanged)
                            break;
                        INeedleDataStitchLengthSecondFrontRw stitchLengthSecondFrontRw = destRow.GetOrDefault<INeedleDataStitchLengthSecondFront>(kind).GetWriteable();
                        if (StitchLengthSecondFrontCache == null)
                            Array.Clear(stitchLengthSecondFrontRw.OpenDirectData(), 0, stitchLengthSecondFrontRw.Length);
                        else
                            Array.Copy(StitchLengthSecondFrontCache, 0, stitchLengthSecondFrontRw.OpenDirectData(), 0, StitchLengthSecondFrontCache.Length);
                        stitchLengthSecondFrontRw.CloseDirectData(true);
                        destRow.Set(kind, stitchLengthSecondFrontRw);
                        break;
                    case NeedleDataKind.StitchLengthSecondRear:
                        if (doSetOnlyModifiedData && !isStitchLengthSecondRearCacheChanged)
                            break;
                        INeedleDataStitchLengthSecondRearRw stitchLengthSecondRearRw = destRow.GetOrDefault<INeedleDataStitchLengthSecondRear>(kind).GetWriteable();
                        if (StitchLengthSecondRearCache == null)
                            Array.Clear(stitchLengthSecondRearRw.OpenDirectData(), 0, stitchLengthSecondRearRw.Length);
                        else
                            Array.Copy(StitchLengthSecondRearCache, 0, stitchLengthSecondRearRw.OpenDirectData(), 0, StitchLengthSecondRearCache.Length);
                        stitchLengthSecondRearRw.CloseDirectData(true);
                        destRow.Set(kind, stitchLengthSecondRearRw);
                        break;
                    case NeedleDataKind.KeOffsetX:
                        if (doSetOnlyModifiedData && !isKeOffsetsXCacheChanged)
                            break;
                        INeedleDataKeOffsetXRw keOffsetXRw = destRow.GetOrDefault<INeedleDataKeOffsetX>(kind).GetWriteable();
                        if (KeOffsetsXCache == null)
                            Array.Clear(keOffsetXRw.OpenDirectData(), 0, keOffsetXRw.Length);
                        else
                            Array.Copy(KeOffsetsXCache, 0, keOffsetXRw.OpenDirectData(), 0, KeOffsetsXCache.Length);
                        keOffsetXRw.CloseDirectData(true);
                        destRow.Set(kind, keOffsetXRw);
                        break;
                    case NeedleDataKind.KeOffsetY:
                        if (doSetOnlyModifiedData && !isKeOffsetsYCacheChanged)
                            break;
                        INeedleDataKeOffsetYRw keOffsetYRw = destRow.GetOrDefault<INeedleDataKeOffsetY>(kind).GetWriteable();
                        if (KeOffsetsYCache == null)
                            Array.Clear(keOffsetYRw.OpenDirectData(), 0, keOffsetYRw.Length);
                        else
                            Array.Copy(KeOffsetsYCache, 0, keOffsetYRw.OpenDirectData(), 0, KeOffsetsYCache.Length);
                        keOffsetYRw.CloseDirectData(true);
                        destRow.Set(kind, keOffsetYRw);
                        break;
                    case NeedleDataKind.CaOffsetX:
                        if (doSetOnlyModifiedData && !isCaOffsetsXCacheChanged)
                            break;
                        INeedleDataCaOffsetXRw caOffsetXRw = destRow.GetOrDefault<INeedleDataCaOffsetX>(kind).GetWriteable();
                        if (CaOffsetsXCache == null)
                            Array.Clear(caOffsetXRw.OpenDirectData(), 0, caOffsetXRw.Length);
                        else
                            Array.Copy(CaOffsetsXCache, 0, caOffsetXRw.OpenDirectData(), 0, CaOffsetsXCache.Length);
                        caOffsetXRw.CloseDirectData(true);
                        destRow.Set(kind, caOffsetXRw);
                        break;
                    case NeedleDataKind.CaOffsetY:
                        if (doSetOnlyModifiedData && !isCaOffsetsYCacheChanged)
                            break;
                        INeedleDataCaOffsetYRw caOffsetYRw = destRow.GetOrDefault<INeedleDataCaOffsetY>(kind).GetWriteable();
                        if (CaOffsetsYCache == null)
                            Array.Clear(caOffsetYRw.OpenDirectData(), 0, caOffsetYRw.Length);
                        else
                            Array.Copy(CaOffsetsYCache, 0, caOffsetYRw.OpenDirectData(), 0, CaOffsetsYCache.Length);
                        caOffsetYRw.CloseDirectData(true);
                        destRow.Set(kind, caOffsetYRw);
                        break;
                    case NeedleDataKind.FormModuleKey:
                        if (doSetOnlyModifiedData && !isFormModuleKeyCacheChanged)
                            break;
                        INeedleDataFormModuleKeyRw formModuleKeyRw = destRow.GetOrDefault<INeedleDataFormModuleKey>(kind).GetWriteable();
                        if (FormModuleKeyCache == null)
                            Array.Clear(formModuleKeyRw.OpenDirectData(), 0, formModuleKeyRw.Length);
                        else
                            Array.Copy(FormModuleKeyCache, 0, formModuleKeyRw.OpenDirectData(), 0, FormModuleKeyCache.Length);
                        formModuleKeyRw.CloseDirectData(true);
                        destRow.Set(kind, formModuleKeyRw);
                        break;
                    case NeedleDataKind.FormModuleKeyL1:
                        if (doSetOnlyModifiedData && !isFormModuleKeyL1CacheChanged)
                            break;
                        INeedleDataFormModuleKeyL1Rw formModuleKeyL1Rw = destRow.GetOrDefault<INeedleDataFormModuleKeyL1>(kind).GetWriteable();
                        if (FormModuleKeyL1Cache == null)
                            Array.Clear(formModuleKeyL1Rw.OpenDirectData(), 0, formModuleKeyL1Rw.Length);
                        else
                            Array.Copy(FormModuleKeyL1Cache, 0, formModuleKeyL1Rw.OpenDirectData(), 0, FormModuleKeyL1Cache.Length);
                        formModuleKeyL1Rw.CloseDirectData(true);
                        destRow.Set(kind, formModuleKeyL1Rw);
                        break;
                    case NeedleDataKind.FormFlags:
                        if (doSetOnlyModifiedData && !isShapeFlagsCacheChanged)
                            break;
                        INeedleDataFormFlagsRw formFlagsRw = destRow.GetOrDefault<INeedleDataFormFlags>(kind).GetWriteable();
                        if (ShapeFlagsCache == null)
                            Array.Clear(formFlagsRw.OpenDirectData(), 0, formFlagsRw.Length);
                        else
                            Array.Copy(ShapeFlagsCache, 0, formFlagsRw.OpenDirectData(), 0, ShapeFlagsCache.Length);
                        formFlagsRw.CloseDirectData(true);
                        destRow.Set(kind, formFlagsRw);
                        break;
                    case NeedleDataKind.FormFlagsL1:
                        if (doSetOnlyModifiedData && !isShapeFlagsL1CacheChanged)
                            break;
                        INeedleDataFormFlagsL1Rw formFlagsL1Rw = destRow.GetOrDefault<INeedleDataFormFlagsL1>(kind).GetWriteable();
                        if (ShapeFlagsL1Cache == null)
                            Array.Clear(formFlagsL1Rw.OpenDirectData(), 0, formFlagsL1Rw.Length);
                        else
                            Array.Copy(ShapeFlagsL1Cache, 0, formFlagsL1Rw.OpenDirectData(), 0, ShapeFlagsL1Cache.Length);
                        formFlagsL1Rw.CloseDirectData(true);
                        destRow.Set(kind, formFlagsL1Rw);
                        break;
                    case NeedleDataKind.TransferBlocking:
                        if (doSetOnlyModifiedData && !isTransferBlockingCacheChanged)
                            break;
                        INeedleDataTransferBlockingRw transferBlockingRw = destRow.GetOrDefault<INeedleDataTransferBlocking>(kind).GetWriteable();
                        if (TransferBlockingCache == null)
                            Array.Clear(transferBlockingRw.OpenDirectData(), 0, transferBlockingRw.Length);
                        else
                            Array.Copy(TransferBlockingCache, 0, transferBlockingRw.OpenDirectData(), 0, TransferBlockingCache.Length);
                        transferBlockingRw.CloseDirectData(true);
                        destRow.Set(kind, transferBlockingRw);
                        break;
                    case NeedleDataKind.ExpandFlags:
                        if (doSetOnlyModifiedData && !isExpandFlagsCacheChanged)
                            break;
                        INeedleDataExpandFlagRw expandFlagRw = destRow.GetOrDefault<INeedleDataExpandFlag>(kind).GetWriteable();
                        if (ExpandFlagsCache == null)
                            Array.Clear(expandFlagRw.OpenDirectData(), 0, expandFlagRw.Length);
                        else
                            Array.Copy(ExpandFlagsCache, 0, expandFlagRw.OpenDirectData(), 0, ExpandFlagsCache.Length);
                        expandFlagRw.CloseDirectData(true);
                        destRow.Set(kind, expandFlagRw);
                        break;
                    case NeedleDataKind.SourceRow:
                        if (doSetOnlyModifiedData && !isSourceRowCacheChanged)
                            break;
                        // With no cache, the row receives null for this kind instead of a cleared
                        // buffer.
                        INeedleDataSourceRowRw sourceRowRw = null;
                        if (SourceRowCache != null)
                        {
                            sourceRowRw = destRow.GetOrDefault<INeedleDataSourceRow>(kind).GetWriteable();
                            Array.Copy(SourceRowCache, 0, sourceRowRw.OpenDirectData(), 0, SourceRowCache.Length);
                            sourceRowRw.CloseDirectData(true);
                        }
                        destRow.Set(kind, sourceRowRw);
                        break;
                    case NeedleDataKind.SourceNeedle:
                        if (doSetOnlyModifiedData && !isSourceNeedleCacheChanged)
                            break;
                        // Uses the same null handover as the source-row kind.
                        INeedleDataSourceNeedleRw sourceNeedleRw = null;
                        if (SourceNeedleCache != null)
                        {
                            sourceNeedleRw = destRow.GetOrDefault<INeedleDataSourceNeedle>(kind).GetWriteable();
                            Array.Copy(SourceNeedleCache, 0, sourceNeedleRw.OpenDirectData(), 0, SourceNeedleCache.Length);
                            sourceNeedleRw.CloseDirectData(true);
                        }
                        destRow.Set(kind, sourceNeedleRw);
                        break;
                    case NeedleDataKind.NeedleRangeMarks:
                        if (doSetOnlyModifiedData && !isNeedleRangeMarksCacheChanged)
                            break;
                        INeedleDataRangeMarksRw rangeMarksRw = destRow.GetOrDefault<INeedleDataRangeMarks>(kind).GetWriteable();
                        if (NeedleRangeMarksCache == null)
                            Array.Clear(rangeMarksRw.OpenDirectData(), 0, rangeMarksRw.Length);
                        else
                            Array.Copy(NeedleRangeMarksCache, 0, rangeMarksRw.OpenDirectData(), 0, NeedleRangeMarksCache.Length);
                        rangeMarksRw.CloseDirectData(true);
                        destRow.Set(kind, rangeMarksRw);
                        break;

                    case NeedleDataKind.WarpYcColorKey:
                        // These warp, delete and system-modification kinds ignore
                        // doSetOnlyModifiedData and are written only when flagged. Within this
                        // class, each such flag is set only right after its array has been made
                        // non-null.
                        if (!isWarpYcColorCacheChanged)
                            break;
                        INeedleDataWarpYcColorKeyRw warpYcColorKeyRw = destRow.GetOrDefault<INeedleDataWarpYcColorKey>(kind).GetWriteable();
                        Array.Copy(WarpYcColorCache, 0, warpYcColorKeyRw.OpenDirectData(), 0, WarpYcColorCache.Length);
                        warpYcColorKeyRw.CloseDirectData(true);
                        destRow.Set(kind, warpYcColorKeyRw);
                        break;

                    case NeedleDataKind.WarpRotation:
                        if (!isWarpRotationCacheChanged)
                            break;
                        INeedleDataWarpRotationRw warpRotationRw = destRow.GetOrDefault<INeedleDataWarpRotation>(kind).GetWriteable();
                        Array.Copy(WarpRotationCache, 0, warpRotationRw.OpenDirectData(), 0, WarpRotationCache.Length);
                        warpRotationRw.CloseDirectData(true);
                        destRow.Set(kind, warpRotationRw);
                        break;

                    case NeedleDataKind.DeleteFlags:
                        if (!isDeleteFlagsCacheChanged)
                            break;
                        INeedleDataDeleteFlagsRw deleteFlagsRw = destRow.GetOrDefault<INeedleDataDeleteFlags>(kind).GetWriteable();
                        Array.Copy(DeleteFlagsCache, 0, deleteFlagsRw.OpenDirectData(), 0, DeleteFlagsCache.Length);
                        deleteFlagsRw.CloseDirectData(true);
                        destRow.Set(kind, deleteFlagsRw);
                        break;

                    case NeedleDataKind.SystemModificationFront:
                        if (!isNotSunkenFrontCacheChanged)
                            break;
                        INeedleDataSystemModificationFrontRw notSunkenFrontRw = destRow.GetOrDefault<INeedleDataSystemModificationFront>(kind).GetWriteable();
                        Array.Copy(SystemModificationFrontCache, 0, notSunkenFrontRw.OpenDirectData(), 0, SystemModificationFrontCache.Length);
                        notSunkenFrontRw.CloseDirectData(true);
                        destRow.Set(kind, notSunkenFrontRw);
                        break;

                    case NeedleDataKind.SystemModificationRear:
                        if (!isNotSunkenRearCacheChanged)
                            break;
                        INeedleDataSystemModificationRearRw notSunkenRearRw = destRow.GetOrDefault<INeedleDataSystemModificationRear>(kind).GetWriteable();
                        Array.Copy(SystemModificationRearCache, 0, notSunkenRearRw.OpenDirectData(), 0, SystemModificationRearCache.Length);
                        notSunkenRearRw.CloseDirectData(true);
                        destRow.Set(kind, notSunkenRearRw);
                        break;

                    case NeedleDataKind.RowLayer:
                        // Row layers are written only when flagged, and a null cache removes the
                        // kind from the row by setting null.
                        if (!isRowLayerCacheChanged)
                            break;

                        if (RowLayerCache == null)
                            destRow.Set(kind, null);
                        else
                        {
                            INeedleDataRowLayerRw rowLayerRw = destRow.GetOrDefault<INeedleDataRowLayer>(kind).GetWriteable();
                            Array.Copy(RowLayerCache, 0, rowLayerRw.OpenDirectData(), 0, RowLayerCache.Length);
                            rowLayerRw.CloseDirectData(true);
                            destRow.Set(kind, rowLayerRw);
                        }

                        break;

                    case NeedleDataKind.FormPieceSeparation:
                        // Form-piece separation follows the usual flag test, but its data reaches
                        // the row only when doSetFormPieceSeparationFlags is true.
                        if (doSetOnlyModifiedData && !isFormPieceSeparationCacheChanged)
                            break;
                        INeedleDataFormPieceSeparationRw formPieceSeparationFlagsRw = destRow.GetOrDefault<INeedleDataFormPieceSeparation>(kind).GetWriteable();
                        // With a non-null cache and doSetFormPieceSeparationFlags false, the
                        // buffer is closed and set back with whatever content GetOrDefault
                        // supplied.
                        if (FormPieceSeparationCache == null)
                            Array.Clear(formPieceSeparationFlagsRw.OpenDirectData(), 0, formPieceSeparationFlagsRw.Length);
                        else if (doSetFormPieceSeparationFlags)
                            Array.Copy(FormPieceSeparationCache, 0, formPieceSeparationFlagsRw.OpenDirectData(), 0, FormPieceSeparationCache.Length);
                        formPieceSeparationFlagsRw.CloseDirectData(true);
                        destRow.Set(kind, formPieceSeparationFlagsRw);
                        break;

                    default:
                        // Follows the same NotCachedKinds rule as the other methods.
                        if (NotCachedKinds.Contains(kind))
                            break;
                        EventAggregator.Publish(new MessageBoxMessage
                        {
                            Title = "Color Arrangements expandieren",
                            Text = "nicht unterstützte Nadeldaten vorhanden",
                            Image = MessageBoxMessageImage.Warning
                        });
                        break;
                }
            }
        }


        /// <summary>
        /// get NA front data from cache
        /// </summary>
        /// <param name="pos">current position</param>
        /// <param name="needleBed">needle bed</param>
        /// <returns>the NA value</returns>
        public NeedleActionId GetDirectNa(int pos, IControlDataEnums.NeedleBed needleBed)
        {
            // Reads one needle action without touching the row. A missing cache is created by
            // CreateCache and filled with NeedleActionId.Not, so row data appears only if
            // FillCacheData ran earlier. No bounds check is made on pos.
            var isFront = needleBed == IControlDataEnums.NeedleBed.Front;
            var needed = isFront ? new[] { NeedleDataKind.NeedleActionFront } : new[] { NeedleDataKind.NeedleActionRear };
            switch (needleBed)
            {
                case IControlDataEnums.NeedleBed.Front:
                    if (NaFrontCache == null)
                        CreateCache(CurrentNeedleCnt, needed);
                    // Returns Not for every needle of a newly created cache.
                    return NaFrontCache[pos];
                case IControlDataEnums.NeedleBed.Rear:
                    if (NaRearCache == null)
                        CreateCache(CurrentNeedleCnt, needed);
                    return NaRearCache[pos];
                // other version: case IControlDataEnums.NeedleBed.Virtual:
                // other version: case IControlDataEnums.NeedleBed.FrontPlateUpper:
                // other version: case IControlDataEnums.NeedleBed.FrontPlateLower:
                // Plates, Virtual and unknown beds have no cached action and return the default
                // NeedleActionId.
                default:
                    return default;
            }
        }
    }
}
