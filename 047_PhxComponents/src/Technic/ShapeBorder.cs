/*
 * Scans knitting-state rows in a clamped target range and turns their per-needle form module keys
 * and form flags into narrowing and widening attributes, once for ply 0 and, on KW states, once
 * more for ply 1. GetNarrowingWideningAttribs does the work. It splits each row's inside-shape
 * spans with SeparateInsideShapeSpans and pairs each row with the row after it.
 * GetSymbolInformations runs it in dictionary mode and stores the result in the state's custom
 * metadata. GetFormModuleInformation runs it in list mode and converts the result into
 * IFormSymbols, filtered through module data cached in dictKe. The constructor fixes the range and
 * the working row list, and the later calls overwrite shared fields such as _srcState,
 * _singlePattern, _sFlags and aTheSpans.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Collections;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Extensions;

using JetBrains.Annotations;

using static Phx.Components.Data.PatternData.State.ExpandFlags;
using static Phx.Components.Data.PatternData.State.NeedleDataKind;

using static Phx.Components.Data.PatternData.KnittingElements.ModuleTypes;

using static Phx.Components.Data.PatternData.KnittingTechnology;

using KwFormNrType = int ;

namespace Phx.Components.Technic
{
  internal partial class ShapeBorder : IShapeBorder
  {
    private const KwLayer NoLayer = (KwLayer)0xFE;
    private Phx.Components.Data.PatternData.State.IStateDataBase _srcState;
    /// <summary>
    /// These services are resolved from DependencyInjectionFactory by field initializers, which run
    /// before the constructor body.
    /// </summary>
    private readonly IKEInsert _kEInsert = DependencyInjectionFactory.GetInstance<IKEInsert>();
    private readonly IProcessUnitSharedMethods _sharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
    private readonly ISearchQueryBuilder searchSyntaxGenerator = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();
    private Phx.Components.Data.PatternData.Pattern.ISinglePatternData _singlePattern;
    private Phx.Components.Data.PatternData.FormFlags _sFlags;
    /// <summary>
    /// Reloaded from the state's ModuleCollection in the constructor and at the start of every
    /// GetNarrowingWideningAttribs call.
    /// </summary>
    private Phx.Components.Data.PatternData.KnittingElements.IModuleCollection _keCollection;
    /// <summary>
    /// Set from the state's ModuleCollection by GetFormModuleInformation and used there to resolve
    /// module keys while filling dictKe.
    /// </summary>
    private Phx.Components.Data.PatternData.KnittingElements.IModuleCollection keCollection;
    private readonly ITableRefJacquard tableJacquard;
    /// <summary>
    /// Built over the range after clamping and swapping, so it always receives a first index that
    /// is not greater than the last.
    /// </summary>
    private RowColDataCache _rowColDataCache;
    /// <summary>
    /// Inclusive bounds of the rows to work on; after the constructor the first is never greater
    /// than the last.
    /// </summary>
    private int _firstTargetRowIndex;
    private int _lastTargetRowIndex;
    private bool hasOnlyMoveBindOffSymbols;
    private ModuleTypes _shapeBorderModuleKind; // other version: = ModuleTypes.FormModule;
    /// <summary>
    /// One row per index of the target range in ascending order; both public entry points hand this
    /// list as the input array to GetNarrowingWideningAttribs.
    /// </summary>
    private List<IRowData> aListWorkUidRow = new List<IRowData>();
    /// <summary>
    /// 0xFFFF entries, each set to 255 by the constructor.
    /// </summary>
    private byte[] aJacquardPictureSide = new byte[0xFFFF];
    /// <summary>
    /// Seven separate 8-byte arrays, each allocated when the instance is created.
    /// </summary>
    private byte[][] aFormType = [new byte[8], new byte[8], new byte[8], new byte[8], new byte[8], new byte[8], new byte[8]];
    private readonly List<EvidenceMessage> _MessageList = new List<EvidenceMessage>();
    private Dictionary<Phx.Components.Data.PatternData.State.IRowData, List<List<KAFormModAttrib>>> customMetaKaFmAttribute;
    private List<Phx.Components.Data.PatternData.State.IRowData> customMetaKaFmRows;
    /// <summary>
    /// One slot per input row of the latest GetNarrowingWideningAttribs call, holding that row's
    /// inside-shape spans (span, piece number, side) as they were before separation.
    /// </summary>
    private (Phx.Components.Data.PhxSpan<int>, byte, byte)[][] aTheSpans;

    private KnittingTechnology _knittingTechnology;
    /// <summary>
    /// Maps a form module key value to its regionized module data; GetFormModuleInformation adds to
    /// it without clearing it, so entries from earlier calls remain.
    /// </summary>
    private Dictionary<uint, IRegionizedModuleData> dictKe = new Dictionary<uint, IRegionizedModuleData>();
    /// <summary>
    ///   ShapeBorder Schnittstelle: srcStateObj mit EINEM Stick für die Formmodule; zugehöriges Pattern.
    /// </summary>
    /// <param name="srcStateObj"> IStateDataBase mit einem Stick </param>
    /// <param name="singlePatternObj"> zugehöriges Pattern</param>
    public ShapeBorder([NotNull] Phx.Components.Data.PatternData.State.IStateDataBase srcStateObj, [NotNull] Phx.Components.Data.PatternData.Pattern.ISinglePatternData singlePatternObj, int firstTargetRowIndex, int lastTargetRowIndex)
    {
      this._srcState = srcStateObj;
      this._singlePattern = singlePatternObj;

      // Negative start indices are clamped to 0 and an end beyond the state is clamped to
      // NrOfRows - 1, e.g. (-3, 50) on a 40-row state becomes (0, 39).
      this._firstTargetRowIndex = (0 <= firstTargetRowIndex) ? firstTargetRowIndex : 0;
      this._lastTargetRowIndex = (lastTargetRowIndex < this._srcState.NrOfRows) ? lastTargetRowIndex : this._srcState.NrOfRows - 1;

      // Clamping can leave the bounds reversed, or the caller may pass them reversed; e.g. (30,
      // 10) on a 40-row state is swapped to (10, 30).
      if (this._firstTargetRowIndex > this._lastTargetRowIndex)
      {
        var tmp = this._firstTargetRowIndex;
        this._firstTargetRowIndex = this._lastTargetRowIndex;
        this._lastTargetRowIndex = tmp;
      }

      this._rowColDataCache = new RowColDataCache(this._srcState, this._firstTargetRowIndex, this._lastTargetRowIndex);

      // The state's module collection is read without a null check here; only the project taken
      // from it is null-checked below.
      this._keCollection = this._srcState.PatternProject.ModuleCollection;

      var patternProject = this._keCollection?.PatternProject;
      if (patternProject != null)
      {
        // tableJacquard is readonly, so it can only be assigned here; without a pattern project it
        // stays null.
        this.tableJacquard = patternProject.TableJacquard;
      }

      for (var i = 0; i < this.aJacquardPictureSide.Length; i++)
      {
        this.aJacquardPictureSide[i] = 255;
      }

      // Rows are collected inclusively, e.g. the range 3 to 5 gives three rows in the order 3, 4,
      // 5.
      this.aListWorkUidRow.Clear();
      for (var i = this._firstTargetRowIndex; i <= this._lastTargetRowIndex; i++)
      {
        var searchRow = this._srcState.GetRowByIndex(i);
        this.aListWorkUidRow.Add(searchRow);
      }

      // Without a single pattern the technology stays at the enum default (the other version's
      // Undefiniert has no member here).
      this._knittingTechnology = this._singlePattern?.KnittingTechnology ?? default /* other version: KnittingTechnology.Undefiniert */;
    }

    /// <summary>
    /// Eigenschaft: Ermittelt die Art der Leistenelemente (muss u.U. von außen gesetzt werden)
    /// </summary>
    public ModuleTypes ShapeBorderModuleKind
    {
      // Not initialized by the constructor, so it holds the enum default until a caller sets it.
      get => _shapeBorderModuleKind;
      set => _shapeBorderModuleKind = value;
    }
    public bool HasOnlyMoveBindOffSymbols
    {
      get => hasOnlyMoveBindOffSymbols;
      set => hasOnlyMoveBindOffSymbols = value;
    }
    public bool HasCollectMessages { get; set; }

    public List<EvidenceMessage> MessageList
    {
      // Returns the same list instance on every call, so callers that add or clear entries change
      // the instance's own list.
      get { return _MessageList; }
    }

    /// <summary>
    /// GetSymbolInformations sets it to true only for the length of its GetNarrowingWideningAttribs
    /// call; GetFormModuleInformation sets it to false before its own call.
    /// </summary>
    public bool IsRecognitionNoStep { get; set; } = false;

    /// <summary>
    /// Recognizes attributes for the working rows and stores them in the state's metadata as a
    /// dictionary keyed by row, each value holding one list per ply.
    /// </summary>
    public void GetSymbolInformations()
    {
      var aListFormModul = new List<List<List<KAFormModAttrib>>>();
      var aListRanges = new List<List<List<RangeInfo>>>();

      var retFormModulRowDict = new Dictionary<Phx.Components.Data.PatternData.State.IRowData, List<List<KAFormModAttrib>>>();
      SearchSettings sps = new SearchSettings();
      sps.Init();
      sps.SpanLength = 1;
      // other version: sps.Presetting = HasSpanLengthCond | HasInsertWidth;
      sps.IsUp = false;
      sps.IsOnlyInVisualRow = false;

      IsRecognitionNoStep = true;

      // Dictionary mode: results are keyed by row, and the two local lists are only there to
      // satisfy the ref parameters.
      this.GetNarrowingWideningAttribs(this.aListWorkUidRow.ToArray(), ref aListFormModul, ref aListRanges, ref retFormModulRowDict, true);

      IsRecognitionNoStep = false;
      // Metadata changes only when at least one row produced attributes; otherwise any earlier
      // KaFormModulAttribute and MoveCount entries stay as they were.
      if (retFormModulRowDict.Any())
      {
        var cmiKaDict = this._srcState.MetaData.GetCustomMetaData("KaFormModulAttribute");
        if (cmiKaDict != null)
        {
          // The old entry is removed first, so afterwards the key holds only this run's
          // dictionary.
          this._srcState.MetaData.RemoveCustomMetaData("KaFormModulAttribute");
        }
        this._srcState.MetaData.SetCustomMetaData("KaFormModulAttribute", new CustomMetaDataItem() { Value = retFormModulRowDict });
        // Whenever a new attribute dictionary is stored, any MoveCount entry is removed as well.
        var cmiMoveCount = this._srcState.MetaData.GetCustomMetaData("MoveCount");
        if (cmiMoveCount != null)
        {
          this._srcState.MetaData.RemoveCustomMetaData("MoveCount");
        }
      }

    }
    /// <summary>
    /// Returns one entry per row that has attributes; each entry holds exactly two slots (ply 0,
    /// ply 1), and each non-null slot lists the symbols that passed HasTakeSymbolToList with their
    /// sub-entries.
    /// </summary>
    public IList<IList<IList<IFormSymbols>>> GetFormModuleInformation(bool isSubTypeWideningCorrection)
    {
      var formModulList = new List<List<List<KAFormModAttrib>>>();
      var bindingList = new List<List<List<RangeInfo>>>();

      var dicKadata = new Dictionary<Phx.Components.Data.PatternData.State.IRowData, List<List<KAFormModAttrib>>>();

      this.keCollection = this._srcState.PatternProject.ModuleCollection;

      // KW states carry a second ply in FormModuleKeyL1, so both key kinds are scanned.
      var plyMax = 1;
      if (this._srcState.IsStateKw)
      {
        plyMax = 2;
      }

      // All rows of the state are scanned, not just the target range, so keys met in the target
      // rows can be resolved wherever their module is used.
      foreach (var iRow in this._srcState.Rows)
      {
        for (var ply = 0; ply < plyMax; ply++)
        {
          var ndk = ply == 0 ? NeedleDataKind.FormModuleKey : NeedleDataKind.FormModuleKeyL1;

          var idata = iRow.GetOrDefault<INeedleDataBase<KeKey16>>(ndk);
          var occurrences = idata.Occurrences.ToList();

          foreach (var keKey in occurrences)
          {
            if (keKey.Key != 0)
            {
              // Each non-zero key is resolved through the module collection; a null result, or a
              // module whose own key is 0, is not cached.
              var keEle = this.keCollection.GetRegionizedModule(keKey);
              if ((keEle != null) && (keEle.Key.Key != 0))
              {
                if (!this.dictKe.ContainsKey((uint)keEle.Key.Key))
                {
                  this.dictKe.Add((uint) keKey.Key, keEle);
                }
              }
            }
          }
        } //for(var ply=0; ply<plyMax;ply++)
      } //foreach(var iRow in this._srcState.Rows)

      this.IsRecognitionNoStep = false;
      // List mode: each row that yields attributes adds one two-slot list, with null in a slot
      // whose ply produced nothing.
      this.GetNarrowingWideningAttribs(this.aListWorkUidRow.ToArray(), ref formModulList, ref bindingList, ref dicKadata, false);

      // These two values remember the last key looked up across all rows and entries, so
      // consecutive sub-attributes with the same module key skip the dictionary lookup; a miss
      // resets them to Empty and null, which drops entries until a known key appears.
      var keKeyBef = KeKey16.Empty;
      IRegionizedModuleData? keElementDataBef = null;
      IList<IList<IList<IFormSymbols>>> retValueList = new List<IList<IList<IFormSymbols>>>();
      formModulList.ForEach(j =>
      {
        if (j != null)
        {
          var formSymbolsList = new List<IList<IFormSymbols>>();

            j.ForEach(l =>
          {
            if (l != null)
            {
              var list = new List<IFormSymbols>();

              l.ForEach(kam =>
              {
                if (kam != null)
                {
                  // One FormSymbols is built per attribute and kept only if at least one of its
                  // sub-attributes passes the module check.
                  var formSymbols = new FormSymbols
                  {
                    Row = kam.IRow,
                    BorderPosLeft = kam.BorderPositionLeft,
                    BorderPosRight = kam.BorderPositionRight,
                    ShapeStepDir = kam.ShapeStepDirection,
                    EntryDir = kam.EntryDirection,
                    BorderStepLeft = kam.BorderRackStepLeft,
                    BorderStepRight = kam.BorderRackStepRight,
                    IsBorderDockingOrGore = kam.IsShapeFlagsOut,
                    FormNr = kam.KwFormNr,
                    ListFormSymbolEntry = new List<IFormSymbols.IFormSymbolEntry>(),
                  };

                  kam.ListModSubAttribs.ForEach(kams =>
                  {
                    if (kams != null)
                    {
                      if (keKeyBef.Key != kams.FModulKey.Key)
                      {
                        if (this.dictKe.TryGetValue((uint) kams.FModulKey.Key, out var foundKe))
                        {
                          keKeyBef = kams.FModulKey;
                          keElementDataBef = foundKe;
                        }
                        else
                        {
                          keKeyBef = KeKey16.Empty;
                          keElementDataBef = null;
                        }
                      }

                      if (keElementDataBef != null)
                      {
                        // Entries are kept or dropped according to the cached module data and the
                        // isSubTypeWideningCorrection switch.
                        var hasSymbol = HasTakeSymbolToList(keElementDataBef, isSubTypeWideningCorrection);
                        if (hasSymbol)
                        {
                          IFormSymbols.IFormSymbolEntry entry = new FormSymbols.FormSymbolEntry
                          {
                                    InsertPos = kams.XInsertPos
                                    , BorderPos = kams.BorderPosition
                                    , Row = kams.IRowInsert
                                    , Width = kams.NarrowWideningWidth
                                    , SymbolFormFlags = kams.FormFlags
                                    , RackStep = kams.RackStep
                                    , ShapeStepDir = kams.ShapeStepDirection
                                    , EntryDir = kams. EntryDirection
                                    , ModuleType = kams.FormModKeyKind
                                    , ModuleSubType = keElementDataBef.ModuleSubType
                                    , Side = kams.Side
                                    , ColumnMark = kams.ColumnMark
                                    , MainKey = kams.MainKey
                                    , FormModulKey = kams.FModulKey
                                    , Layer = kams.Layer
                          };
                          formSymbols.ListFormSymbolEntry.Add(entry);
                        }
                      }
                    }
                  });
                  if (formSymbols.ListFormSymbolEntry.Count > 0)
                  {
                    list.Add(formSymbols);
                  }
                }
              });

              // An empty ply is stored as null rather than skipped, so index 0 always stays ply 0
              // and index 1 always stays ply 1.
              if (list.Any())
              {
                formSymbolsList.Add(list);
              }
              else
              {
                formSymbolsList.Add(null);
              }
            }
            else
            {
              formSymbolsList.Add(null);
            }
          });

          // Only rows with two slots and at least one non-null slot are returned, e.g. [null,
          // list] is kept while [null, null] is dropped.
          if (2 == formSymbolsList.Count)
          {
            if (formSymbolsList.Any(i => i != null))
            {
              retValueList.Add(formSymbolsList);
            }
          }
        }
      });
      return retValueList;
    }

    /// <summary>
    /// Cuts each span into consecutive pieces that keep its piece number and side: a maximal run of
    /// border elements, a maximal run of docking needles, a maximal run of basic gore needles, and
    /// the plain stretches between them. E.g. span 10 to 19 with border needles at 12 and 13 and a
    /// docking at 17 gives 10-11, 12-13, 14-16, 17 and 18-19. Border is tested before docking and
    /// docking before gore, and a run continues only while its own test holds.
    /// </summary>
    public void SeparateInsideShapeSpans(Phx.Components.Data.PatternData.State.IRowData iRd, ref List<(Phx.Components.Data.PhxSpan<int>, byte, byte)> spList
      , Phx.Components.Data.PatternData.KnittingElements.ModuleTypes moduleType, Phx.Components.Data.PatternData.FormFlags sFlags
      , Phx.Components.Data.PatternData.State.IStateDataBase sState, Phx.Components.Data.PatternData.Pattern.ISinglePatternData sPattern, bool hasDoL1)
    {
      // When HasValidMembers returns false, spList is returned unchanged.
      if (!this.HasValidMembers())
      {
        return;
      }

      // hasDoL1 selects the ply 1 key and flag data; otherwise ply 0 data is read.
      var pieceDataKind = hasDoL1 ? NeedleDataKind.FormModuleKeyL1 : NeedleDataKind.FormModuleKey;
      var flagsTypDataKind = hasDoL1 ? NeedleDataKind.FormFlagsL1 : NeedleDataKind.FormFlags;

      var keKeyList = iRd.GetOrDefault<INeedleDataBase<Phx.Components.Data.KeKey16>>(pieceDataKind);
      var kwFormKeyList = iRd.GetOrDefault<INeedleDataBase<Phx.Components.Data.PatternData.FormFlags>>(flagsTypDataKind);

      var aInShapeSpans = new List<(Phx.Components.Data.PhxSpan<int> span, byte, byte b)>();
      // These assignments replace the instance's pattern and state, so later calls on this
      // instance use the values passed here.
      this._singlePattern = sPattern;
      this._srcState = sState;
      foreach (var spWithPieceNumber in spList)
      {
        var spWPN = spWithPieceNumber;
        var spStart = spWPN.Item1.Start;
        // The stop is inclusive; a span with count 0 gives a stop below the start, so the loop
        // never runs and the trailing check adds nothing, which drops that span.
        var spStop = spWPN.Item1.Start + spWPN.Item1.Count - 1;
        var pieceNr = spWPN.Item2;
        var side = spWPN.Item3;
        var s = spStart;
        var spanStart = s;
        // spanStop starts one needle before the span, so spanStop + 1 is always the first needle
        // not yet placed in an output piece.
        var spanStop = s - 1;
        while (s <= spStop)
        {
          if (this.IsBorderElement(s, keKeyList))
          {
            if (spanStop + 1 < s) //Speichere den Außenraum ab
            {
              spanStart = spanStop + 1;
              spanStop = s - 1;
              aInShapeSpans.Add(new ValueTuple<PhxSpan<int>, byte, byte>(new PhxSpan<int>(spanStart, spanStop - spanStart + 1), pieceNr, side));
            }

            spanStart = s;
            while (s <= spStop && IsBorderElement(s, keKeyList))
            {
              s++;
            }

            spanStop = s - 1;
            aInShapeSpans.Add(new ValueTuple<PhxSpan<int>, byte, byte>(new PhxSpan<int>(spanStart, spanStop - spanStart + 1), pieceNr, side));
            continue;
          }

          if ((kwFormKeyList[s] & Phx.Components.Data.PatternData.FormFlags.AnyDockings) != 0)
          {
            if (spanStop + 1 < s)
            {
              spanStart = spanStop + 1; //Speichere den Außenraum ab
              spanStop = s - 1;
              aInShapeSpans.Add(new ValueTuple<PhxSpan<int>, byte, byte>(new PhxSpan<int>(spanStart, spanStop - spanStart + 1), pieceNr, side));
            }

            spanStart = s;
            while ((s <= spStop) && ((kwFormKeyList[s] & Phx.Components.Data.PatternData.FormFlags.AnyDockings) != 0))
            {
              s++;
            }

            spanStop = s - 1;
            aInShapeSpans.Add(new ValueTuple<PhxSpan<int>, byte, byte>(new PhxSpan<int>(spanStart, spanStop - spanStart + 1), pieceNr, side));
            continue;
          }

          if ((kwFormKeyList[s] & Phx.Components.Data.PatternData.FormFlags.BasicGore) != 0)
          {
            if (spanStop + 1 < s)
            {
              spanStart = spanStop + 1; //Speichere den Außenraum ab
              spanStop = s - 1;
              aInShapeSpans.Add(new ValueTuple<PhxSpan<int>, byte, byte>(new PhxSpan<int>(spanStart, spanStop - spanStart + 1), pieceNr, side));
            }

            spanStart = s;
            while ((s <= spStop) && ((kwFormKeyList[s] & Phx.Components.Data.PatternData.FormFlags.BasicGore) != 0))
            {
              s++;
            }

            spanStop = s - 1;
            aInShapeSpans.Add(new ValueTuple<PhxSpan<int>, byte, byte>(new PhxSpan<int>(spanStart, spanStop - spanStart + 1), pieceNr, side));
            continue;
          }

          // other version (form flag HeelSelvage):
          // if ((kwFormKeyList[s] & FormFlags.HeelSelvage) != 0)
          // {
          //   if (spanStop + 1 < s)
          //   {
          //     spanStart = spanStop + 1;
          //     spanStop = s - 1;
          //     aInShapeSpans.Add(new ValueTuple<PhxSpan<int>, byte, byte>(new PhxSpan<int>(spanStart, spanStop - spanStart + 1), pieceNr, side));
          //   }

          //   spanStart = s;
          //   while ((s <= spStop) && ((kwFormKeyList[s] & FormFlags.HeelSelvage) != 0))
          //   {
          //     s++;
          //   }

          //   //Erstes koplettes Element
          //   spanStop = s - 1;
          //   aInShapeSpans.Add(new ValueTuple<PhxSpan<int>, byte, byte>(new PhxSpan<int>(spanStart, spanStop - spanStart + 1), pieceNr, side));
          //   continue;
          // }

          // other version (form flag SidewaysSelvageStopLeft):
          // if ((kwFormKeyList[s] & FormFlags.SidewaysSelvageStopLeft) != 0)
          // {
          //   // A left stop ends the current stretch including the stop needle itself, e.g. a gap
          //   // from 15 and a stop at 17 gives 15-17.
          //   spanStart = spanStop + 1; //Speichere den Außenraum ab
          //   spanStop = s;
          //   aInShapeSpans.Add(new ValueTuple<PhxSpan<int>, byte, byte>(new PhxSpan<int>(spanStart, spanStop - spanStart + 1), pieceNr, side));

          //   s++;
          //   continue;
          // }

          // other version (form flag SidewaysSelvageStopRight):
          // if ((kwFormKeyList[s] & FormFlags.SidewaysSelvageStopRight) != 0)
          // {
          //   // A right stop ends the current stretch before the stop needle, and the stop needle
          //   // itself belongs to no span; a stop right after a closed span yields a span with count
          //   // 0.
          //   spanStart = spanStop + 1;
          //   spanStop = s - 1;
          //   aInShapeSpans.Add(new ValueTuple<PhxSpan<int>, byte, byte>(new PhxSpan<int>(spanStart, spanStop - spanStart + 1), pieceNr, side));

          //   s++;
          //   continue;
          // }

          s++;
          continue;
        }

        // Emits the plain stretch after the last run, e.g. 18-19 in the example above; it is
        // skipped when a run ended exactly at the span's stop.
        if (spanStop < spStop)
        {
          spanStart = spanStop + 1;
          spanStop = spStop;
          aInShapeSpans.Add(new ValueTuple<PhxSpan<int>, byte, byte>(new PhxSpan<int>(spanStart, spanStop - spanStart + 1), pieceNr, side));
        }
      }

      // The caller's variable is pointed at the new list; the list object originally passed in is
      // left unchanged.
      spList = aInShapeSpans;
    }

    #region aus der CpsB

    /// <summary>
    ///   Von der Zeile auf der ich bin ermittle ich die entsprechenden Infos der Brettchen.
    /// </summary>
    /// <param name="hasFillDictionary"> wichtig beim SearchFree ist das andere Reporting</param>
    public bool GetNarrowingWideningAttribs([NotNull] IRowData[] aInRowData, ref List<List<List<KAFormModAttrib>>> retFormModulRowList,
      ref List<List<List<RangeInfo>>> retBindingInfoList, ref Dictionary<IRowData, List<List<KAFormModAttrib>>> retFormModulRowDict, bool hasFillDictionary)
    {
      // Returns false without touching any output when there are no rows, or when the output
      // needed by the chosen mode (dictionary or list) is null.
      if ((aInRowData == null) || (aInRowData.Length == 0) || ((retFormModulRowList == null) && !hasFillDictionary) || ((retFormModulRowDict == null) && hasFillDictionary))
      {
        return false;
      }

      // Reallocated on every call with one slot per input row; rows that are null or have only
      // default keys keep a null slot.
      this.aTheSpans = new (Phx.Components.Data.PhxSpan<int>, byte, byte)[aInRowData.Length][];
      //Achtung !!! auch für Kw Stack2 (zweiflechtig gestrickte Bündchen)
      FormFlagsEncoder.AddKnitThroughNeckLeft(ref this._sFlags);
      FormFlagsEncoder.AddKnitThroughNeckRight(ref this._sFlags);

      this._keCollection = this._srcState.PatternProject.ModuleCollection;

      for (var startIndex =0; startIndex < aInRowData.Length; startIndex++) //Für alle Zeilen machen
      {
        var searchRow = aInRowData[startIndex];
        if (searchRow == null)
        {
          continue;
        }

        var plyMax = 1;
        if (this._srcState.IsStateKw)
        {
          plyMax = 2;
        }

        var plyCount = 0; //Schlaufenarten: erst ply = 0 später auch ply 1; FormModuleKey;FormModuleKeyL1
        var isPlyL2 = false;
        // Each ply has its own default key; a ply whose occurrences all equal that default has
        // nothing to recognize and is skipped, e.g. a KW row with an all-default L1 only processes
        // ply 0.
        var defKey = this._srcState.DefaultNeedleData.DefaultFormModuleKey;

        var plyFormKeyL0 = searchRow.GetOrDefault<INeedleDataBase<KeKey16>>(NeedleDataKind.FormModuleKey).GetWriteable();
        List<List<KAFormModAttrib>>? plyAttrFmList = null;
        List<List<RangeInfo>>? plyRefinfoList = null;
        while (plyCount < plyMax)
        {
          if (plyCount > 0)
          {
            isPlyL2 = true;
            defKey = this._srcState.DefaultNeedleData.DefaultFormModuleKeyL1;
            plyFormKeyL0 = searchRow.GetOrDefault<INeedleDataBase<KeKey16>>(NeedleDataKind.FormModuleKeyL1).GetWriteable();
          }

          //Wenn FormModuleKey.Occurrences leer ist
          if ((plyFormKeyL0 == null) || plyFormKeyL0.Occurrences.All(kk => (defKey.Key == kk.Key)))
          {
            plyCount++;
            continue;
          }

          //Innenraumspans holen
          var inShapeSpans = searchRow.GetInsideShapeSpansWithPieceNumbers() as List<(Phx.Components.Data.PhxSpan<int>, byte, byte)>;

          // The unseparated spans are copied before separation replaces inShapeSpans, and ??=
          // keeps the first processed ply's copy when ply 1 runs.
          this.aTheSpans[startIndex] ??= inShapeSpans.ToArray();

          this.SeparateInsideShapeSpans(searchRow, ref inShapeSpans, default /* other version: ModuleTypes.FormModule */, this._sFlags, this._srcState,
            this._singlePattern, isPlyL2);

          // The successor row is the next input row if there is one; otherwise it is the state's
          // next row by index. So the last row of the range is still compared, and only the
          // state's final row has no partner and yields nothing.
          IRowData? calcRow = null;
          var inShapeSpans2 = inShapeSpans;
          if ((startIndex + 1) < aInRowData.Length)
          {
            calcRow = aInRowData[startIndex + 1];

            inShapeSpans2 = calcRow.GetInsideShapeSpansWithPieceNumbers() as List<(Phx.Components.Data.PhxSpan<int>, byte, byte)>;
            this.SeparateInsideShapeSpans(calcRow, ref inShapeSpans2, default /* other version: ModuleTypes.FormModule */, this._sFlags, this._srcState,
              this._singlePattern, isPlyL2);
          }
          else if ((searchRow.RowIndex + 1) < this._srcState.NrOfRows)
          {
            calcRow = this._srcState.GetRowByIndex(searchRow.RowIndex + 1);

            inShapeSpans2 = calcRow.GetInsideShapeSpansWithPieceNumbers() as List<(Phx.Components.Data.PhxSpan<int>, byte, byte)>;
            this.SeparateInsideShapeSpans(calcRow, ref inShapeSpans2, default /* other version: ModuleTypes.FormModule */, this._sFlags, this._srcState,
              this._singlePattern, isPlyL2);
          }
          if (calcRow != null)
          {
            var resultListKaFm = new List<KAFormModAttrib>();
            List<RangeInfo>? bindingArray = null;
            // Binding ranges are collected only when the caller supplied a binding list.
            if (retBindingInfoList != null)
            {
              bindingArray = new List<RangeInfo>();
            }

            var bIsOk = GetNarrowingWideningSymbols(searchRow, calcRow, inShapeSpans, inShapeSpans2, ref resultListKaFm,
              ref bindingArray, isPlyL2);
            if (bIsOk)
            {
              //das obere Ende der Zeit ist noch nach ply 0
              if (resultListKaFm.Any())
              {
                // The two slots stand for ply 0 and ply 1 and are created only here, so both index
                // checks below always pass; a slot stays null when its ply produced no attributes.
                plyAttrFmList ??= new List<List<KAFormModAttrib>> { null, null };

                if (!isPlyL2 && (0 < plyAttrFmList.Count))
                {
                  plyAttrFmList[0] = resultListKaFm;
                }

                if (isPlyL2 && (1 < plyAttrFmList.Count))
                {
                  plyAttrFmList[1] = resultListKaFm;
                }
              }

              if ((retBindingInfoList != null) && bindingArray.Any())
              {
                plyRefinfoList ??= new List<List<RangeInfo>> { null, null };

                if (!isPlyL2 && (0 < plyRefinfoList.Count))
                {
                  plyRefinfoList[0] = bindingArray;
                }

                if (isPlyL2 && (1 < plyRefinfoList.Count))
                {
                  plyRefinfoList[1] = bindingArray;
                }
              }
            }
          } //if(calcRow != null)

          plyCount++;
        }
        if ((plyAttrFmList != null) && plyAttrFmList.Any())
        {
          if (hasFillDictionary)
          {
            // Dictionary.Add throws on a key that is already present, so the same row appearing
            // twice in the input, or already present in a dictionary the caller passed in, causes
            // an exception.
            retFormModulRowDict.Add(searchRow, plyAttrFmList);
          }
          else
          {
            retFormModulRowList.Add(plyAttrFmList);
          }
        }

        if ((plyRefinfoList != null) && plyRefinfoList.Any())
        {
          retBindingInfoList.Add(plyRefinfoList);
        }
      }

      //Wenn retFormModulRowList.Count > 0 . Entweder für retFormModulRowList oder für retFormModulRowDict
      return ((!hasFillDictionary && (0 < retFormModulRowList.Count)) || (hasFillDictionary && (0 < retFormModulRowDict.Count)));
    }

    #endregion Aus der cpsB
  }
}
