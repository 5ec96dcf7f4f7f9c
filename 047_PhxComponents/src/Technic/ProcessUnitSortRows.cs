/*
 * Reorders and splits the pattern's rows so that separate knitting areas of one row get their own
 * carriage passes. Start prepares a shared sort-rows helper and the per-row pattern data, then
 * runs up to three passes in order: a V-neck standard separation, an intarsia separation, and a CA
 * split for tandem machines that use the comb. Each pass rebuilds srcDataRowList from
 * patternDataByRowIndex, moves BindedPatternSpans between rows and hands the rows to DoExpand.
 * Initialize is called again, and the row data re-read, after a standard pass that found work and
 * before the CA split. Auto carriage directions are then fixed from yarn carrier ranges, and knit
 * rows are tidied.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;

namespace Phx.Components.Technic {

  public class ProcessUnitSortRows : ProcessUnitTechnicBase, IProcessUnitSortRows
  {
    /// <summary>
    /// One entry per main yarn carrier color and fabric piece group. It holds the V-neck side the
    /// carrier last knitted on, its direction, and whether it ended at the shape border.
    /// SeparateStandard fills it and IsChangeSideNecessary reads it to decide whether a side is
    /// finished. DoChangePart drops a side's entries when knitting switches to the other side.
    /// </summary>
    private readonly List<YcPosition> ycPositions = [ ];
    /// <summary>
    /// Weft-row problems that SeparateIntarsia collects before it returns false. Start turns all of
    /// them into a single message, with one search rectangle per problem.
    /// </summary>
    private readonly List<ErrorMessageWeftRowProblem> queryListWeftRowProblem = [ ];
    /// <summary>
    /// Needle count per inch of the machine gauge. Half of it is the distance, in needles, below
    /// which an ikat plating unit close to the outer shape edge gets its own span; with 14 needles
    /// per inch the limit is 7.
    /// </summary>
    private Double needlesPerInch;
    /// <summary>
    /// Pattern data indexed by original row index. Start fetches it again after every later
    /// Initialize, so each pass reads the rows left by the previous pass.
    /// </summary>
    private SortRowsPatternData[] patternDataByRowIndex;
    /// <summary>
    /// Supplies the direction tests, the opposite direction and the final BeautifyKnitRows step. It
    /// is bound to State in Start.
    /// </summary>
    private IProcessUnitSharedMethods sharedMethods;
    /// <summary>
    /// Builds the per-row pattern data and receives each pass's finished row list through DoExpand.
    /// </summary>
    private ISortRowsCommonFunctions sortRowsMethods;
    /// <summary>
    /// Working row list of the current pass. Rows are inserted into it, so once a split has
    /// happened a position in this list no longer matches the row's OriginalRowIndex.
    /// </summary>
    private List<SrcAndDestDataRow> srcDataRowList;
    /// <summary>
    /// Plating tables, consulted only to tell whether two plating yarn carrier colors both use ikat
    /// plating.
    /// </summary>
    private ITableRefPlatingColor tablePlating;
    private ITableRefPlatingYarnCarrier tablePlatingYc;
    /// <summary>
    /// True when the machine's yarn carriers are of the autarc type. It gates ikat plating and the
    /// ikat needle count used for span breaks.
    /// </summary>
    private Boolean isAdf;
    private Boolean doKeepShape;
    /// <summary>
    /// Set by CreateSrcDataRowListForStandard when any row is a V-neck standard situation. Without
    /// it, SeparateStandard leaves the rows untouched and Start skips the second Initialize.
    /// </summary>
    private Boolean isAnyStandardSituationFound;
    /// <summary>
    /// CA keys read from the custom metadata. It stays null when the metadata entry is absent, and
    /// the CA split is then skipped.
    /// </summary>
    private HashSet<Key16> caKeysDuplicatedForMTS;
    /// <summary>
    /// Builds the search strings attached to weft-row messages.
    /// </summary>
    private ISearchQueryBuilder searchSyntaxGenerator;
    /// <summary>
    /// UInt32.MaxValue means no row has been recorded yet. SeparateStandard stores the row ID of
    /// the first row that has an explicit carriage direction and hands a span to a waiting row.
    /// </summary>
    private UInt32 firstRowIdWithInvalidCarriageDirection;
    /// <summary>
    /// Directions already tried for the current visual row and gauge mode. GetNextDirection appends
    /// to it and clears it when a full cycle ends.
    /// </summary>
    private List<CarriageDirection?> usedCarriageDirections;
    /// <summary>
    /// Fixed order in which GetNextDirection falls back to untried directions; null stands for
    /// spans without a direction.
    /// </summary>
    private List<CarriageDirection?> carriageDirectionsToCheck;
    /// <summary>
    /// Index of the last knit row, or the last row index when no row knits. IsChangeSideNecessary
    /// ends a side at or past it.
    /// </summary>
    private Int32 lastKnittingRow;
    /// <summary>
    /// Per original row index, the KnittingPart sides already marked for a cast-off loop-sink row.
    /// Sides are combined with | and tested with &amp;, so each side acts as a bit.
    /// </summary>
    private KnittingPart[] castOffLoopSinkRowSide;
    #region Helper Classes

    /// <summary>
    /// Tracked state of one main yarn carrier color within one fabric piece group. IsAtShapeBorder
    /// true means the carrier does not hold its side open in IsChangeSideNecessary.
    /// </summary>
    private class YcPosition
    {
      public UInt16 SingleMainColor { get; set; }
      public Byte TmpFabricPieceGroup { get; set; }
      public KnittingPart ActKnittingPart { get; set; }
      public CarriageDirection? ActCarDir { get; set; }
      public Boolean IsAtShapeBorder { get; set; }
    }

    /// <summary>
    /// Side-tracking state for one fabric piece group in SeparateStandard. DoStartNew makes the
    /// next two-area row choose the starting side from its spans. RowIndexLeft and RowIndexRight
    /// hold the last original row index handled on each side, -1 before any, and comparing them
    /// tells which side is behind.
    /// </summary>
    private class VNeckSituation
    {
      public Boolean DoStartNew;
      public KnittingPart ActKnittingPart;
      public Int32 RowIndexLeft;
      public Int32 RowIndexRight;

      public VNeckSituation()
      {
        DoStartNew     = true;
        ActKnittingPart= KnittingPart.Undefined;
        RowIndexLeft   = -1;
        RowIndexRight  = -1;
      }
    }
    
    /// <summary>
    /// A weft-row problem: the column index span of the offending span and the ID of its source
    /// row.
    /// </summary>
    private class ErrorMessageWeftRowProblem
    {
      public PhxSpan<Int32> errorSpan;
      public UInt32 errorRowId;
    }
    #endregion


    /// <summary>
    /// Messages of this unit are filed under the SOR kind.
    /// </summary>
    public override String UnitAbbreviation => EvidenceMessageKind.SOR.ToString();


    /// <summary>
    /// Runs over every row, then marks the unit as performed in the custom metadata. The mark is
    /// written even when the ranged run stopped early.
    /// </summary>
    public override void Start()
    {
      this.Start(0, State.NrOfRows - 1);
      //set CustomMetaData to "Performed", so that high order PU knows, that this PU has been performed
      State.MetaData.SetCustomMetaData("IsPUSortRowsPerformed", new CustomMetaDataItem {Value = true});
    }


    /// <summary>
    /// fromRowIndex is where the standard pass and the CA split start walking rows. toRowIndex
    /// stops the standard pass at the first row holding a span from a later source row. The
    /// intarsia pass and the final BeautifyKnitRows cover all rows.
    /// </summary>
    public void Start(Int32 fromRowIndex, Int32 toRowIndex)
    {
      Trace.WriteLine("ProcessUnitSortRows started...");
      Stopwatch stopwatch = new Stopwatch();
      stopwatch.Start();
      // Before Initialize, the helper is given the state and told to build pattern spans by
      // extra-row stitch length but not by connection-point modules.
      this.sortRowsMethods                                 = DependencyInjectionFactory.GetInstance<ISortRowsCommonFunctions>();
      this.sortRowsMethods.StateData                       = this.State;
      this.sortRowsMethods.DoPatternSpansByStitchLengthExtraRow = true;
      this.sortRowsMethods.DoPatternSpansByConnectionPointModules = false;
      // If the helper cannot initialize, its messages become this unit's messages and nothing else
      // runs.
      if (!this.sortRowsMethods.Initialize(true))
      {
        foreach (EvidenceMessage evidenceMessage in this.sortRowsMethods.Messages)
        {
          this.AddMessage(evidenceMessage);
        }
        return;
      }
      // Machine attributes and a known gauge are required; the gauge supplies needlesPerInch.
      IMcAttrib mcAttrib = State.FindMachineData()?.Attrib;
      if (mcAttrib == null)
        throw new Exception("No machine attributes found!");
      GaugeElement gauge = GaugeDefinition.Find(mcAttrib.Gauges.GaugeId);
      if (gauge == null)
        throw new Exception("Invalid gauge id found!");

      // Only present when the metadata holds it; otherwise caKeysDuplicatedForMTS stays null and
      // the CA split is skipped.
      CustomMetaDataItem caKeysMetaData = State.MetaData.GetCustomMetaData("CaKeysDuplicatedForMTS");
      if (caKeysMetaData != null)
        this.caKeysDuplicatedForMTS                      = (HashSet<Key16>)caKeysMetaData.Value;
      this.needlesPerInch                   = gauge.NeedlesPerInch;
      this.patternDataByRowIndex            = this.sortRowsMethods.GetPatternDataByRowIndex();
      this.sharedMethods                    = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
      this.sharedMethods.State              = this.State;
      this.searchSyntaxGenerator = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();
      // Resets the marker so that SeparateStandard records the first such row of this run.
      this.firstRowIdWithInvalidCarriageDirection = UInt32.MaxValue;
      this.tablePlating = PatternProject.TablePlatingColor;
      this.tablePlatingYc = Order.TablePlatingYarnCarrier;
      
      IMachineData machine = State.FindMachineData();
      // False when no machine data is found, because the property pattern fails on null.
      this.isAdf = machine is {Attrib.SupportedYc.IsYcTypeAutarc: true};
      this.doKeepShape = true;
      this.srcDataRowList = [ ];

      // The standard V-neck pass runs only outside the Kw state and only with the Standard
      // separation instruction.
      if (!State.IsStateKw)
      {
        if (Configuration.SeparatePatternAreasInstruction == SeparatePatternAreasInstruction.Standard)
        {
          if (!SeparateStandard(fromRowIndex, toRowIndex))
            return;

          // The standard pass changes rows through DoExpand only when it found a standard
          // situation. Only then are the helper and the pattern data refreshed before the intarsia
          // pass.
          if (isAnyStandardSituationFound)
          {
            if (!this.sortRowsMethods.Initialize(true))
              return;

            this.patternDataByRowIndex = this.sortRowsMethods.GetPatternDataByRowIndex();
          }
        }
      }
      

      // A failed intarsia pass reports the collected weft-row problems as one message and ends the
      // run. When the list is empty, nothing more is added here.
      if (!SeparateIntarsia(fromRowIndex, toRowIndex))
      {
        if (this.queryListWeftRowProblem.Any())
        {
          List<ValueTuple<UInt32?, UInt32, ControlDataKind?>> comparisonRows = new List<(UInt32?, UInt32, ControlDataKind?)>();
          List<String> searchQueryList   = new List<String>();
          foreach (ErrorMessageWeftRowProblem problemRow in queryListWeftRowProblem)
          {
            (UInt32?, UInt32, ControlDataKind?) tmp = (null, problemRow.errorRowId, ControlDataKind.LockRearrangeRow);
            // Each problem adds a comparison entry of kind LockRearrangeRow for its row ID, paired
            // with a one-row search rectangle.
            comparisonRows.Add(tmp);
            // The span holds column indices, and its last column is Start + Count - 1. A span
            // starting at 10 with count 5 therefore searches the columns at indices 10 to 14,
            // translated to their column IDs.
            UInt32 startColId = State.GetColumnByIndex(problemRow.errorSpan.Start).ColumnId;
            UInt32 endColId   = State.GetColumnByIndex(problemRow.errorSpan.Start + problemRow.errorSpan.Count - 1).ColumnId;
            searchQueryList.Add(this.searchSyntaxGenerator.SearchRectangleById(startColId, problemRow.errorRowId, endColId, problemRow.errorRowId));
          }
          this.AddMessage(new Messages.SOR_WeftRowProblemMessage(State, searchQueryList, comparisonRows));
        }
        return;
      }
      
      // The CA split needs duplicated CA keys, an available and enabled tandem, and comb usage.
      // The pattern match also rejects a null key set.
      if (this.caKeysDuplicatedForMTS is {Count: > 0} && this.MachineData.Attrib.Tandem.IsAvailable && this.MachineData.Attrib.Tandem.IsEnabled && Configuration.CombUsage == CombUsage.Comb)
      {
        // The intarsia pass has already expanded the rows, so the helper and the data are rebuilt
        // before the split reads them.
        if (!this.sortRowsMethods.Initialize(true))
          return;
        this.patternDataByRowIndex = this.sortRowsMethods.GetPatternDataByRowIndex();
        if (!this.SeparateCaForMts(fromRowIndex, toRowIndex))
        {
          return;
          
        }
      }

      // For rows that carry yarn carrier ranges, an auto carriage direction is replaced by an
      // explicit one when every range with a direction agrees. Directions LeftToRight, null,
      // LeftToRight reduce to one value and set LeftToRight; mixed directions leave the row on
      // auto.
      foreach (IRowData row in State.Rows.Where(tmpRow => tmpRow.MetaData.GetCustomMetaData("YcColorRanges") != null))
      {
        IControlDataCarriageDirection cdCarDir = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
        if (cdCarDir.IsAuto || false /* cdCarDir.CarriageDirectionInstruction == CarriageDirection.Unknown: other version */)
        {
          HashSet<CarriageDirection?> directions = ((List<YcRangeInfo>)row.MetaData.GetCustomMetaData("YcColorRanges").Value).Select(range => range.Direction).Where(dir => dir != null).ToHashSet();
          if (directions.Count == 1)
          {
            CarriageDirection? dir = directions.First();
            if (dir.HasValue)
            {
              // The new instruction is applied to a writable form of the control data and stored
              // back with Set.
              IControlDataCarriageDirectionRw cdCarDirRw = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).GetWriteable();
              cdCarDirRw.SetCarriageDirectionInstruction(dir.Value);
              row.Set(ControlDataKind.CarriageDirection, cdCarDirRw);
            }
          }
        }
      }
      
      // Tidies knit rows over the whole state, regardless of the range given.
      sharedMethods.BeautifyKnitRows(0, State.NrOfRows - 1, true, false);
      stopwatch.Stop();
    }
    

    
    /// <summary>
    /// Builds one source row per pattern row for the CA split, unlike the intarsia list, which
    /// skips rows without shape spans. Needle data comes from PhxClone. Every sub fabric piece
    /// becomes at most one BindedPatternSpan holding all pattern units inside its areas.
    /// </summary>
    private List<SrcAndDestDataRow> CreateSrcDataRowListForCaForMts()
    {
      List<SrcAndDestDataRow> newSrcDataRowList = [ ];

      for (Int32 iRow = 0; iRow < patternDataByRowIndex.Length; iRow++)
      {
        SrcAndDestDataRow srcDataRow = new SrcAndDestDataRow(iRow) {OriginalVisRowNumber = patternDataByRowIndex[iRow].visualRowNumber, OriginalCarriageDirection = patternDataByRowIndex[iRow].cdCarDir, MetaDataKnitOutInfo = patternDataByRowIndex[iRow].knitOutInfo,
          NdKeKey = (INeedleDataKeKey)((INeedleDataBase)patternDataByRowIndex[iRow].ndKeKey).PhxClone(), NdKeOffsetY = (INeedleDataKeOffsetY)((INeedleDataBase)patternDataByRowIndex[iRow].ndKeOffsetY).PhxClone(), NdFormModuleKey = (INeedleDataFormModuleKey)((INeedleDataBase)patternDataByRowIndex[iRow].ndFormModuleKey).PhxClone(),
          YcRangesOfRow = patternDataByRowIndex[iRow].ycRangesOfRow == null ? null : patternDataByRowIndex[iRow].ycRangesOfRow.ToList(), IsCaSet = patternDataByRowIndex[iRow].CdControlData[(Int32)ControlDataKind.CA] != null && !patternDataByRowIndex[iRow].CdControlData[(Int32)ControlDataKind.CA].IsAuto, IsBindOffInserted = patternDataByRowIndex[iRow].isBindOffInserted};

        // Shape spans need the row's form module keys and the next row's front needle actions. The
        // last row has no next row, so an array of Float of the same width is used instead.
        srcDataRow.NdFormModuleKey.TryGetInternalBuffer(out KeKey16[] ndFormModuleKeyCache);
        NeedleActionId[]  ndNaFrontNextRowCache;
        if (iRow < patternDataByRowIndex.Length - 1)
          patternDataByRowIndex[iRow + 1].ndNaFront.TryGetInternalBuffer(out ndNaFrontNextRowCache);
        else
          ndNaFrontNextRowCache = Enumerable.Repeat(NeedleActionId.Float, ndFormModuleKeyCache.Length).ToArray();

        // Begin of a new shaping area occurs:
        foreach ((PhxSpan<Int32>, Byte, Byte) shapeSpan in patternDataByRowIndex[iRow].shapeSpans)
        {
          // Every shape span starts as master on both sides; the split later clears this for
          // shapes that a moved span overlaps.
          ShapeSpanData shapeSpanData = new ShapeSpanData() {ShapeSpan = shapeSpan, IsMasterLeft = true, IsMasterRight = true,
             BindOffSpans = this.FindBindOffSpans(shapeSpan.Item1, ndFormModuleKeyCache, ndNaFrontNextRowCache)};
          srcDataRow.ShapeSpans.Add(shapeSpanData);
        }

        // Shape spans are grouped by sub fabric piece number. A unit belongs to a group when it
        // starts at or after the first area's start and ends no later than the last area's end.
        // With areas 10..19 and 30..39, a unit at 25..28 is included, while one at 35..42 is not.
        foreach (IGrouping<Byte, (PhxSpan<Int32>, Byte, Byte)> group in patternDataByRowIndex[iRow].shapeSpans.GroupBy(a => a.Item2).ToList())
        {
          List<PhxSpan<Int32>> knitAreaSpans = group.Select(a => a.Item1).ToList();
          List<PatternSpanUnit> caSpans      = patternDataByRowIndex[iRow].patternSpanUnits.Where(a => a.Span.Start >= knitAreaSpans.First().Start && !(a.Span.Start + a.Span.Count > knitAreaSpans.Last().Start + knitAreaSpans.Last().Count)).ToList();
          if (caSpans.Any())
          {
            BindedPatternSpan bindedPatternSpan = new BindedPatternSpan();
            // A group whose units AddRangePatternSpanUnits rejects adds no span.
            if (bindedPatternSpan.AddRangePatternSpanUnits(caSpans))
              srcDataRow.BindedPatternSpanList.Add(bindedPatternSpan);
          }
        }

        newSrcDataRowList.Add(srcDataRow);
      }

      return newSrcDataRowList;
    }


    /// <summary>
    /// Splits runs of consecutive rows that knit with a duplicated CA key in one carriage
    /// direction. After such a run ends, each of its rows keeps one BindedPatternSpan, and every
    /// other span moves to a new inserted row placed right after the run. The expanded rows go to
    /// DoExpand, and visual row numbers are renumbered from the first split position.
    /// </summary>
    private Boolean SeparateCaForMts(Int32 fromRowIndex, Int32 toRowIndex)
    {
      this.srcDataRowList.Clear();
      this.srcDataRowList = this.CreateSrcDataRowListForCaForMts();
      
      // for insertion of comb std message
      Int32 minVisRowIndexWithAffectedRows = -1;
      // Direction of the previous row. A change closes the current run even when both rows
      // qualify.
      CarriageDirection? carDir            = null;
      // Position and length of the current run in srcDataRowList; Empty means no run is open.
      PhxSpan<Int32> intarsiaAreaSpan      = PhxSpan<Int32>.Empty;
      for (Int32 iRow = fromRowIndex; iRow < this.srcDataRowList.Count; iRow++)
      {
        SrcAndDestDataRow actSrcDataRow = this.srcDataRowList[iRow];
        Key16             actCA               = Key16.Empty;
        // An unset or invalid CA key leaves Key16.Empty, which the duplicated-key test treats like
        // any other key.
        if (this.patternDataByRowIndex[actSrcDataRow.OriginalRowIndex].CdControlData[(Int32)ControlDataKind.CA] is IControlDataCA cdCA && cdCA.Key.IsKeyValid())
          actCA = cdCA.Key!.Value;

        // Closes the open run at the first row that does not continue it. That is a row with a CA
        // key outside the duplicated set, a non-knit row, a row without explicit direction, or a
        // row whose direction differs from the previous row's.
        if (!this.caKeysDuplicatedForMTS!.Contains(actCA) ||
            !this.patternDataByRowIndex[actSrcDataRow.OriginalRowIndex].isKnitRow ||
            !this.patternDataByRowIndex[actSrcDataRow.OriginalRowIndex].cdCarDir.HasValue ||
            this.patternDataByRowIndex[actSrcDataRow.OriginalRowIndex].cdCarDir != carDir)
        {
          if (intarsiaAreaSpan != PhxSpan<Int32>.Empty)
          {
            // Remembers the first list position where rows were inserted, for the renumbering at
            // the end.
            if(minVisRowIndexWithAffectedRows == -1)
              minVisRowIndexWithAffectedRows = iRow;

            // Run rows lie before iRow, so inserting at iRow leaves their positions unchanged.
            for (Int32 iIntarsiaRow = intarsiaAreaSpan.Start; iIntarsiaRow < intarsiaAreaSpan.Start + intarsiaAreaSpan.Count; iIntarsiaRow++)
            {
              // The loop has no increment and repeats while the row still holds more than one
              // span. It relies on MoveSpanTo taking the moved span out of the source row's list.
              for (Int32 iBindedSpan = 1; iBindedSpan < this.srcDataRowList[iIntarsiaRow].BindedPatternSpanList.Count; )
              {
                SrcAndDestDataRow newIntarsiaDataRow = new SrcAndDestDataRow(this.srcDataRowList[iIntarsiaRow].OriginalRowIndex) {IsInsertedRow = true, OriginalVisRowNumber = this.srcDataRowList[iIntarsiaRow].OriginalVisRowNumber, 
                  NdKeKey = (INeedleDataKeKey)this.srcDataRowList[iIntarsiaRow].NdKeKey.PhxClone(), NdKeOffsetY = (INeedleDataKeOffsetY)this.srcDataRowList[iIntarsiaRow].NdKeOffsetY.PhxClone(), NdFormModuleKey = (INeedleDataFormModuleKey)this.srcDataRowList[iIntarsiaRow].NdFormModuleKey.PhxClone(),
                  IsCaSet = this.srcDataRowList[iIntarsiaRow].IsCaSet, CalculatedCarriageDirection = this.srcDataRowList[iIntarsiaRow].CalculatedCarriageDirection, IsVNeckStandardSituationFound = this.srcDataRowList[iIntarsiaRow].IsVNeckStandardSituationFound, IsBindOffInserted = this.srcDataRowList[iIntarsiaRow].IsBindOffInserted};
                // Which span moves depends on the run direction. With spans A, B, C and
                // LeftToRight, index Count - 2 moves B, then A, and C stays. Otherwise index 1
                // moves B, then C, and A stays.
                Int32 rightIndex = iBindedSpan;
                if (this.sharedMethods.IsDirectionLeftToRight(carDir))
                  rightIndex = this.srcDataRowList[iIntarsiaRow].BindedPatternSpanList.Count - 1 - iBindedSpan;

                BindedPatternSpan moveSpan = this.srcDataRowList[iIntarsiaRow].BindedPatternSpanList[rightIndex];
                this.srcDataRowList[iIntarsiaRow].MoveSpanTo(moveSpan, newIntarsiaDataRow, false);
                // The new row goes in at iRow and iRow advances. Inserted rows thus follow the run
                // in creation order, and iRow keeps pointing at the row that closed the run.
                this.srcDataRowList.Insert(iRow, newIntarsiaDataRow);
                // Shapes that overlap the moved span stop being master in the source row. The new
                // row gets every shape with inverted master flags, so within each pair a shape is
                // master in exactly one of the two rows.
                foreach (ShapeSpanData shape in this.srcDataRowList[iIntarsiaRow].ShapeSpans)
                {
                  if (shape.ShapeSpan.Item1.Start < (moveSpan.Span.Start + moveSpan.Span.Count) && shape.ShapeSpan.Item1.Start + shape.ShapeSpan.Item1.Count > moveSpan.Span.Start)
                  {
                    shape.IsMasterLeft  = false;
                    shape.IsMasterRight = false;
                  }

                  ShapeSpanData newShapeData = new ShapeSpanData() {ShapeSpan = shape.ShapeSpan, IsMasterLeft = !shape.IsMasterLeft, IsMasterRight = !shape.IsMasterRight, TmpSubFabricPieceNumber = shape.TmpSubFabricPieceNumber};
                  newIntarsiaDataRow.ShapeSpans.Add(newShapeData);
                }

                iRow++;
              }
            }

            // The run is closed even when none of its rows had more than one span.
            intarsiaAreaSpan = PhxSpan<Int32>.Empty;
          }
        }

        // A qualifying row opens a run or extends it by one. A row whose direction changed closed
        // the old run above and opens a new one here.
        if (this.caKeysDuplicatedForMTS.Contains(actCA) && this.patternDataByRowIndex[actSrcDataRow.OriginalRowIndex].isKnitRow && this.patternDataByRowIndex[actSrcDataRow.OriginalRowIndex].cdCarDir.HasValue)
        {
          if (intarsiaAreaSpan == PhxSpan<Int32>.Empty)
            intarsiaAreaSpan = new PhxSpan<Int32>(iRow, 1);
          else
            intarsiaAreaSpan.Count++;
        }

        carDir = this.patternDataByRowIndex[actSrcDataRow.OriginalRowIndex].cdCarDir;
      }

      this.sortRowsMethods.DoExpand(this.srcDataRowList.ToArray(), true, true);

      // Visual row numbers are renumbered only when a run was split, starting at the first split
      // position.
      if (minVisRowIndexWithAffectedRows != -1)
        State.UpdateVisualRowNumbers(minVisRowIndexWithAffectedRows);

      return true;
    }

    /// <summary>
    /// Builds the source rows for the intarsia pass, only for rows with shape spans. For each
    /// carriage direction, the row's pattern units are put in knitting order and chained into
    /// BindedPatternSpans. A new span starts at the first unit and wherever a rule below requires a
    /// break; a unit may instead join an earlier span of its own yarn carrier color.
    /// </summary>
    private List<SrcAndDestDataRow> CreateSrcDataRowListForIntarsia()
    {
      List<SrcAndDestDataRow> newSrcDataRowList = [ ];
      IConfigurationData      configurationData = this.Configuration;
      Boolean                 isStash           = false;
      // Width limit for ikat plating units. It is 0 on machines without autarc carriers, so that
      // rule then only matches an empty unit.
      Int32                   cntNdSystemsSilk  = this.isAdf ? configurationData.IkatNeedleCountForSystemSplit : 0;

      for (Int32 iRow = 0; iRow < patternDataByRowIndex.Length; iRow++)
      {
        SrcAndDestDataRow srcDataRow = new SrcAndDestDataRow(iRow) {OriginalVisRowNumber = patternDataByRowIndex[iRow].visualRowNumber, OriginalCarriageDirection = patternDataByRowIndex[iRow].cdCarDir, MetaDataKnitOutInfo = patternDataByRowIndex[iRow].knitOutInfo,
          NdKeKey = (INeedleDataKeKey)((INeedleDataBase)patternDataByRowIndex[iRow].ndKeKey).PhxClone(), NdKeOffsetY = (INeedleDataKeOffsetY)((INeedleDataBase)patternDataByRowIndex[iRow].ndKeOffsetY).PhxClone(), NdFormModuleKey = (INeedleDataFormModuleKey)((INeedleDataBase)patternDataByRowIndex[iRow].ndFormModuleKey).PhxClone(),
          YcRangesOfRow = patternDataByRowIndex[iRow].ycRangesOfRow == null ? null : patternDataByRowIndex[iRow].ycRangesOfRow.ToList(), IsCaSet = patternDataByRowIndex[iRow].CdControlData[(Int32)ControlDataKind.CA] != null && !patternDataByRowIndex[iRow].CdControlData[(Int32)ControlDataKind.CA].IsAuto, IsBindOffInserted = patternDataByRowIndex[iRow].isBindOffInserted};
        if (patternDataByRowIndex[iRow].shapeSpans.Any())
        {
          srcDataRow.NdFormModuleKey.TryGetInternalBuffer(out KeKey16[] ndFormModuleKeyCache);
          NeedleActionId[]  ndNaFrontNextRowCache;
          if (iRow < patternDataByRowIndex.Length - 1)
            patternDataByRowIndex[iRow + 1].ndNaFront.TryGetInternalBuffer(out ndNaFrontNextRowCache);
          else
            ndNaFrontNextRowCache = Enumerable.Repeat(NeedleActionId.Float, ndFormModuleKeyCache.Length).ToArray();

          foreach ((PhxSpan<Int32>, Byte, Byte) shapeSpan in patternDataByRowIndex[iRow].shapeSpans)
          {
            // Begin of a new shaping area occurs:
            ShapeSpanData shapeSpanData = new ShapeSpanData()
            {
              ShapeSpan = shapeSpan, IsMasterLeft = true, IsMasterRight = true,
              BindOffSpans = this.FindBindOffSpans(shapeSpan.Item1, ndFormModuleKeyCache, ndNaFrontNextRowCache)
            };
            srcDataRow.ShapeSpans.Add(shapeSpanData);
          }

          BindedPatternSpan tmpBindedPatternSpan;
          // Outer needle bounds of the row's shape, taking the shape spans as listed left to
          // right: the first area's start and the last area's end, both inclusive.
          Int32             keepShapeFirst = patternDataByRowIndex[iRow].shapeSpans.First().Item1.Start;
          Int32             keepShapeLast  = patternDataByRowIndex[iRow].shapeSpans.Last().Item1.Start + patternDataByRowIndex[iRow].shapeSpans.Last().Item1.Count - 1;
          // Each distinct carriage direction, null included, is chained separately.
          foreach (CarriageDirection? carDir in patternDataByRowIndex[iRow].patternSpanUnits.Select(ps => ps.CarDir).ToHashSet())
          {
            List<PatternSpanUnit> psUnitsWithSpecificCarDir = patternDataByRowIndex[iRow].patternSpanUnits.Where(ps => ps.CarDir == carDir).ToList();
            if (psUnitsWithSpecificCarDir.Count > 1)
            {
              // Knitting order is ascending start for LeftToRight and descending end otherwise. In
              // the other direction, of units 10..19 and 30..39 the one ending at 40 comes first.
              if (this.sharedMethods.IsDirectionLeftToRight(carDir))
                psUnitsWithSpecificCarDir.Sort((a, b) => a.Span.Start - b.Span.Start);
              else
                psUnitsWithSpecificCarDir.Sort((a, b) => (b.Span.Start + b.Span.Count) - (a.Span.Start + a.Span.Count));
            }

            PatternSpanUnit               lastPatternSpanUnit = null;
            BindedPatternSpan             bindedPatternSpan   = null;
            Boolean                       isFirst             = true;
            // Units without a direction all go into one span, without applying the rules below.
            if (carDir == null)
            {
              bindedPatternSpan = new BindedPatternSpan();
              foreach (PatternSpanUnit actUnit in psUnitsWithSpecificCarDir)
              {
                bindedPatternSpan.AddPatternSpanUnit(actUnit);
              }
              srcDataRow.BindedPatternSpanList.Add(bindedPatternSpan);
            }
            else
            {
              foreach (PatternSpanUnit actUnit in psUnitsWithSpecificCarDir)
              {
                Boolean needNewSpan      = false;
                Key16 actStitchLengthForExtraRow  = actUnit.StitchLengthForExtraRow;
                Key16 lastStitchLengthForExtraRow = lastPatternSpanUnit?.StitchLengthForExtraRow ?? Key16.Empty;
                // True when either unit has an extra-row stitch length key and the two keys
                // differ. Keys 5 and empty, or 5 and 7, give true; 5 and 5, or both empty, give
                // false.
                Boolean isStitchLengthForExtraRowExtracted = ((actStitchLengthForExtraRow.Key != Key16.Empty.Key) ||
                 (lastStitchLengthForExtraRow.Key != Key16.Empty.Key)) &&
                !(actStitchLengthForExtraRow.Key == lastStitchLengthForExtraRow.Key);
                Boolean isLeftRightSeparationNecessary = false;

                // Break rules in priority order: first unit, changed extra-row stitch length,
                // changed multigauge state (only without CA), then the yarn feeder checks.
                if (isFirst)
                  needNewSpan = true;
                else if (isStitchLengthForExtraRowExtracted)
                  needNewSpan = true;
                else if (!srcDataRow.IsCaSet && (actUnit.IsMultigauge != lastPatternSpanUnit!.IsMultigauge))
                  needNewSpan = true;
                else
                {
                  Boolean separateColor1Found = false;
                  Boolean separateColor2Found = false;
                  // IsAnySameYarnfeederUsed reports whether the two units share a feeder and sets
                  // two separate-color flags. A shared feeder without the first flag counts as
                  // inline weft reducing and breaks the span.
                  Boolean isWeftReducing      = lastPatternSpanUnit != null && this.sortRowsMethods.IsAnySameYarnfeederUsed(lastPatternSpanUnit.YcDefinitionColor, actUnit.YcDefinitionColor, out separateColor1Found, out separateColor2Found);
                  Boolean isWeftReducingInline    = isWeftReducing && !separateColor1Found;
                  // Both flags set means the two units reduce weft at the same row index. They
                  // stay together only for ikat plating on an autarc machine, and only while the
                  // checks below pass.
                  Boolean foundWeftReducingAtSameRowIndex = separateColor1Found && separateColor2Found;
                  if (isWeftReducingInline && !isStash)
                    needNewSpan = true;
                  else if (foundWeftReducingAtSameRowIndex)
                  {
                    Boolean isIkatPlating = false;
                    // Ikat plating needs both main colors to be plating yarn carrier colors whose
                    // plating colors are both marked ikat, on an autarc machine.
                    if (((Key16)actUnit.YcDefinitionColor.GetColorKeyMainNumber()).GetTableColorType() == TableColorTypes.PlatingYcColor && ((Key16)lastPatternSpanUnit.YcDefinitionColor.GetColorKeyMainNumber()).GetTableColorType() == TableColorTypes.PlatingYcColor)
                    {
                      ITableItemRefPlatingYarnCarrier carrierActUnit = this.tablePlatingYc[actUnit.YcDefinitionColor];
                      ITableItemRefPlatingYarnCarrier carriedLastUnit = this.tablePlatingYc[lastPatternSpanUnit.YcDefinitionColor];
                      isIkatPlating = this.isAdf && this.tablePlating[carrierActUnit.PlatingColorKey].IsIkatPlating && this.tablePlating[carriedLastUnit.PlatingColorKey].IsIkatPlating;

                    }

                    if (!isIkatPlating)
                      needNewSpan = true;
                    else if (bindedPatternSpan.PatternSpanUnitList.Count > 1 && lastPatternSpanUnit.Span.Count <= cntNdSystemsSilk)
                      needNewSpan = true;
                    else if (this.sharedMethods.IsDirectionLeftToRight(carDir) && ((keepShapeLast - actUnit.Span.Start + 1) < needlesPerInch / 2))
                      needNewSpan = true;
                    else if (this.sharedMethods.IsDirectionRightToLeft(carDir) && ((actUnit.Span.Start + actUnit.Span.Count - keepShapeFirst) < needlesPerInch / 2))
                      needNewSpan = true;
                  }
                  else if (!srcDataRow.IsCaSet)
                  {
                    // Without CA, units that share no feeder are separated. With CA they stay
                    // together when no rule above applies.
                    if (!isWeftReducing)
                      needNewSpan = true;
                    else
                    {
                      // Check if a span as to be separated for the left/right side of a jump of plating part (circle micro color):
                      foreach (PatternSpanUnit compareUnit in this.patternDataByRowIndex.Where(a => a.visualRowNumber == srcDataRow.OriginalVisRowNumber).SelectMany(a => a.patternSpanUnits).ToList())
                      {
                        if (!ReferenceEquals(compareUnit, actUnit))
                        {
                          // A match is any other unit of the same visual row that has the same
                          // direction and a different source row, uses another definition color,
                          // yet shares a yarn carrier color.
                          if (compareUnit.CarDir == actUnit.CarDir && compareUnit.SrcRowIndex != actUnit.SrcRowIndex && compareUnit.YcDefinitionColor.Key != actUnit.YcDefinitionColor.Key && compareUnit.YcColorKeys.Intersect(actUnit.YcColorKeys).Any())
                          {
                            isLeftRightSeparationNecessary = true;
                            needNewSpan                    = true;
                            break;
                          }
                        }
                      }
                    }
                  }
                }

                if (needNewSpan)
                {
                  // The finished span is stored before a new one starts; an empty or absent span
                  // is not added.
                  if (bindedPatternSpan != null && bindedPatternSpan.PatternSpanUnitList.Any())
                  {
                    srcDataRow.BindedPatternSpanList.Add(bindedPatternSpan);
                    bindedPatternSpan = null;
                  }

                  // For a plain yarn carrier color break, the unit may join an earlier span of
                  // this row made only of its own color. A candidate is rejected when another span
                  // carrying that color lies on the same side of the unit and either reaches past
                  // the candidate's end on the left side or ends before it on the right side.
                  if (!isStitchLengthForExtraRowExtracted &&
                      !isLeftRightSeparationNecessary &&
                      actUnit.YcDefinitionColor.GetTableColorType() == TableColorTypes.YarnCarrierColor)
                  {
                    // check if a span exists, which has the same YC and starts or ends inside the actual unprocessed span  ..
                    tmpBindedPatternSpan = srcDataRow.BindedPatternSpanList.FirstOrDefault(bps1 => bps1.PatternSpanUnitList.All(u => u.YcDefinitionColor.Key == actUnit.YcDefinitionColor.Key) && !srcDataRow.BindedPatternSpanList.Any(bps2 => bps1.Span.Start < actUnit.Span.Start && bps2.Span.Start < actUnit.Span.Start &&
                      (bps2.Span.Start + bps2.Span.Count) > (bps1.Span.Start + bps1.Span.Count) && bps2.YcColorKeys.Contains(actUnit.YcDefinitionColor) || bps1.Span.Start > actUnit.Span.Start && bps2.Span.Start > actUnit.Span.Start &&
                      (bps2.Span.Start + bps2.Span.Count) < (bps1.Span.Start + bps1.Span.Count) && bps2.YcColorKeys.Contains(actUnit.YcDefinitionColor)));

                    // After a join no current span is open, so the next unit that needs no break
                    // starts a new span.
                    if (tmpBindedPatternSpan != null)
                    {
                      tmpBindedPatternSpan.AddPatternSpanUnit(actUnit);
                      lastPatternSpanUnit = actUnit;
                      isFirst             = false;
                      continue;
                    }
                  }
                }

                if (bindedPatternSpan == null)
                  bindedPatternSpan = new BindedPatternSpan();

                bindedPatternSpan.AddPatternSpanUnit(actUnit);
                lastPatternSpanUnit = actUnit;
                isFirst             = false;
              }

              // The last open span of this direction is stored after the loop.
              if (bindedPatternSpan != null && bindedPatternSpan.PatternSpanUnitList.Any())
                srcDataRow.BindedPatternSpanList.Add(bindedPatternSpan);
            }
          }

          // Rows without shape spans are left out of the intarsia list.
          newSrcDataRowList.Add(srcDataRow);
        }
      }

      return newSrcDataRowList;
    }

    /// <summary>
    /// Rebuilds the row order visual row by visual row. Within one visual row, the spans of all its
    /// source rows are taken one at a time in a chosen order, and each becomes its own destination
    /// row through AddSpanToTmpList. The chosen span is removed from its source row, and emptied
    /// source rows drop out. Finished visual rows are appended to finalDataRowList, which DoExpand
    /// receives at the end. When a second InlayRow-locked row turns up in one visual row, a
    /// weft-row problem is queued and false is returned.
    /// </summary>
    private Boolean SeparateIntarsia(Int32 fromRowIndex, Int32 toRowIndex)
    {
      this.srcDataRowList.Clear();
      this.usedCarriageDirections = [ ];
      // GetNextDirection falls back in this order once the opposite direction has been tried.
      this.carriageDirectionsToCheck = [ CarriageDirection.RightToLeft, CarriageDirection.LeftToRight, null ];
      this.srcDataRowList = this.CreateSrcDataRowListForIntarsia();


      List<SrcAndDestDataRow> finalDataRowList = [ ];
     
      // Start value for GetNextMainDirection. A first visual row with mixed directions and no
      // better clue begins RightToLeft, the opposite of this value.
      CarriageDirection? lastMainCarDir = CarriageDirection.LeftToRight;
      // Visual numbers are walked from the first row's number to the last row's; numbers without
      // rows are skipped.
      Int32 firstVisRow                 = this.srcDataRowList.First().OriginalVisRowNumber;
      Int32 lastVisRow                  = this.srcDataRowList.Last().OriginalVisRowNumber;
      for (Int32 visNr = firstVisRow; visNr <= lastVisRow; visNr++)
      {
        List<SrcAndDestDataRow> srcDataRowListOfVisRow = this.srcDataRowList.Where(dr => dr.OriginalVisRowNumber == visNr).ToList();

        if (srcDataRowListOfVisRow.Any())
        {
          // With a CA row, only the first source row's spans are offered in each step, and the
          // follow-up chaining below is not used.
          Boolean hasCaRow = srcDataRowListOfVisRow.Any(static entry => entry.IsCaSet);
          this.usedCarriageDirections.Clear();
          // Number of original rows in this visual row. AddSpanToTmpList marks every destination
          // row beyond this count as inserted.
          Int32               cntRowsOfCurrentVR      = srcDataRowListOfVisRow.Count;
          List<SrcAndDestDataRow> tmpOrderedDataRowList   = [ ];
          // The main direction alternates between visual rows whose spans give no clear choice.
          lastMainCarDir = this.GetNextMainDirection(lastMainCarDir, srcDataRowListOfVisRow);
          CarriageDirection? actCarDir             = lastMainCarDir;
          SByte                     lastRackingValue  = 0;
          Boolean isAnyFieldFound         = false;
          Boolean doCheckFollowingSpans   = false;
          Boolean isRackingValueSet       = false;
          // The pass starts with multigauge spans if any span of the visual row is multigauge. It
          // switches gauge mode once the current mode has nothing left to place.
          Boolean isMultigauge = srcDataRowListOfVisRow.SelectMany(a => a.BindedPatternSpanList).Any(a => a.IsMultigauge);
          do
          {
            Boolean foundAnyField = false;
            List<BindedPatternSpan> waitingSpans = hasCaRow ? srcDataRowListOfVisRow.First().BindedPatternSpanList.ToList() : srcDataRowListOfVisRow.SelectMany(entry => entry.BindedPatternSpanList).ToList();
            bool isCurrentKnitRow = true;
            // After a span was placed (without CA), the pass first tries to continue from it
            // before searching by direction.
            if (doCheckFollowingSpans && tmpOrderedDataRowList.Any() && tmpOrderedDataRowList.Last().BindedPatternSpanList.Any())
            {
              // Spans sharing the last placed span's jacquard key are taken next, one after
              // another, while one is free. A free span matches the gauge mode or is a knit row,
              // no waiting span of an earlier source row is a non-knit row or overlaps it in
              // needles, and no other span of its own source row shares a yarn color. The last
              // free candidate in list order wins.
              UInt16? lastJacquardKey = tmpOrderedDataRowList.Last().BindedPatternSpanList.Last().JacquardKey;
              if (lastJacquardKey != Key16.Empty.Key)
              {
                do
                {
                  BindedPatternSpan nextBindedPatternSpan = null;
                  foreach (BindedPatternSpan tmpSpan in waitingSpans)
                  {
                     if (tmpSpan.JacquardKey == lastJacquardKey)
                     {
                       if ((tmpSpan.IsMultigauge == isMultigauge) || (tmpSpan.IsKnitRow))
                         if (!waitingSpans.Any(ws => ws.SrcRowIndex < tmpSpan.SrcRowIndex && (!ws.IsKnitRow || (ws.Span.Start <= tmpSpan.Span.Start + tmpSpan.Span.Count - 1 && !(ws.Span.Start + ws.Span.Count - 1 < tmpSpan.Span.Start))))
                             && !waitingSpans.Any(ws => !ReferenceEquals(ws, tmpSpan) && ws.SrcRowIndex == tmpSpan.SrcRowIndex && ws.YcColorKeys.Intersect(tmpSpan.YcColorKeys).Any()))
                                nextBindedPatternSpan = tmpSpan;
                     }
                  }

                  if (nextBindedPatternSpan == null)
                  {
                    isCurrentKnitRow = false;
                    break;
                  }

                  SrcAndDestDataRow sourceRow = srcDataRowListOfVisRow.Find(entry => entry.OriginalRowIndex == nextBindedPatternSpan.SrcRowIndex);
                  this.AddSpanToTmpList(nextBindedPatternSpan, visNr, cntRowsOfCurrentVR, sourceRow, tmpOrderedDataRowList);

                  // RemoveSpan takes the span out of its source row. A source row left without
                  // spans is dropped, and the waiting list is rebuilt from all remaining rows.
                  sourceRow.RemoveSpan(nextBindedPatternSpan, true);
                  if (!sourceRow.BindedPatternSpanList.Any())
                      srcDataRowListOfVisRow.Remove(sourceRow);

                  waitingSpans = srcDataRowListOfVisRow.SelectMany(entry => entry.BindedPatternSpanList).ToList();
                  foundAnyField = true;
                } while (isCurrentKnitRow);
              }

              // The chain then continues while the last placed knit span does not end on the shape
              // border in its direction: its end on a shape's end for LeftToRight, its start on a
              // shape's start for RightToLeft. The one waiting span that uses a yarn color already
              // placed in this visual row, and is not held back by an earlier source row, is
              // placed next. No candidate, or more than one, ends the chain.
              isCurrentKnitRow = true;
              while (isCurrentKnitRow)
              {
                if (!tmpOrderedDataRowList.Any() || !tmpOrderedDataRowList.Last().BindedPatternSpanList.Any())
                  break;

                SrcAndDestDataRow lastTmpRow =tmpOrderedDataRowList.Last();
                BindedPatternSpan lastTmpSpan  = lastTmpRow.BindedPatternSpanList.Last();
                if (!lastTmpSpan.IsKnitRow ||
                    (this.sharedMethods.IsDirectionLeftToRight(lastTmpSpan.CarDir) && lastTmpRow.ShapeSpans.Any(shape => (shape.ShapeSpan.Item1.Start + shape.ShapeSpan.Item1.Count) == lastTmpSpan.Span.Start + lastTmpSpan.Span.Count)) ||
                    (this.sharedMethods.IsDirectionRightToLeft(lastTmpSpan.CarDir) && lastTmpRow.ShapeSpans.Any(shape => (shape.ShapeSpan.Item1.Start == lastTmpSpan.Span.Start))))
                  break;


                List<Key16> mainColors = tmpOrderedDataRowList.SelectMany(entry => entry.BindedPatternSpanList).SelectMany(a => a.YcColorKeys).ToList();
                List<BindedPatternSpan> consideringSpans = waitingSpans.Where(ws => ws.YcColorKeys.Any(color => mainColors.Contains(color) &&
                                                                                                                !waitingSpans.Any(ps => ps.SrcRowIndex < ws.SrcRowIndex && (!ps.IsKnitRow || (ps.Span.Start <= ws.Span.Start + ws.Span.Count - 1 && !(ps.Span.Start + ps.Span.Count - 1 < ws.Span.Start)))))).ToList();
                BindedPatternSpan bindedSpanWithMainColor = consideringSpans.Count == 1 ? consideringSpans.First() : null;
                
                if (bindedSpanWithMainColor == null)
                {
                  isCurrentKnitRow = false;
                }
                else
                {
                  SrcAndDestDataRow sourceRow = srcDataRowListOfVisRow.Find(entry => entry.OriginalRowIndex == bindedSpanWithMainColor.SrcRowIndex);
                  this.AddSpanToTmpList(bindedSpanWithMainColor, visNr, cntRowsOfCurrentVR, sourceRow, tmpOrderedDataRowList);

                  sourceRow.RemoveSpan(bindedSpanWithMainColor, true);
                  if (!sourceRow.BindedPatternSpanList.Any())
                      srcDataRowListOfVisRow.Remove(sourceRow);

                  waitingSpans = srcDataRowListOfVisRow.SelectMany(entry => entry.BindedPatternSpanList).ToList();
                  foundAnyField = true;
                }
              }

              // The chain runs once per placed span.
              doCheckFollowingSpans = false;
            }

            // Main selection takes waiting spans in the current direction and gauge mode (non-knit
            // spans in any mode). After the first pick it also requires the last racking value.
            List<BindedPatternSpan> consideringSpans2 = [ ];
            foreach (BindedPatternSpan bindedSpan in waitingSpans)
            {
              Boolean keepBindedSpan = true;
              if (bindedSpan.CarDir == actCarDir)
              {
                if ((bindedSpan.IsMultigauge == isMultigauge) || !bindedSpan.IsKnitRow)
                {
                  if (!isRackingValueSet || (bindedSpan.RackingValue == lastRackingValue))
                  {
                    // A candidate is held back by any waiting span of an earlier source row that
                    // is a non-knit row, that shares a yarn color but runs in another direction,
                    // or whose units overlap the candidate's units in needles. Units 10..19 and
                    // 19..30 overlap; 10..19 and 20..30 do not.
                    foreach (BindedPatternSpan tmpBindedSpan in waitingSpans)
                    {
                      if (tmpBindedSpan.SrcRowIndex < bindedSpan.SrcRowIndex)
                      {
                        if (!tmpBindedSpan.IsKnitRow)
                        {
                          keepBindedSpan = false;
                          break;
                        }
                        if (tmpBindedSpan.YcColorKeys.Intersect(bindedSpan.YcColorKeys).Any())
                        {
                          if (tmpBindedSpan.CarDir != bindedSpan.CarDir)
                          {
                            keepBindedSpan = false;
                            break;
                          }
                        }

                        foreach (PatternSpanUnit tmpSpanUnit in tmpBindedSpan.PatternSpanUnitList)
                        {
                          foreach (PatternSpanUnit actSpanUnit in bindedSpan.PatternSpanUnitList)
                          {
                            if (tmpSpanUnit.Span.Start <= actSpanUnit.Span.Start + actSpanUnit.Span.Count - 1 && tmpSpanUnit.Span.Start + tmpSpanUnit.Span.Count - 1 >= actSpanUnit.Span.Start)
                            {
                              keepBindedSpan = false;
                              break;
                            }
                          }


                          if (!keepBindedSpan)
                            break;
                        }
                      }
                    }

                    if (keepBindedSpan)
                      consideringSpans2.Add(bindedSpan);
                  }
                }
              }
            }

            // When a knit candidate exists, a candidate is also dropped if a non-candidate span of
            // its own source row shares a yarn color and lies earlier in that span's direction:
            // further left for LeftToRight, further right for RightToLeft.
            if (consideringSpans2.Any(cs => cs.IsKnitRow) && waitingSpans.Count > 1)
            {
              List<BindedPatternSpan> restWaitingSpans = waitingSpans.Where(ws => !consideringSpans2.Contains(ws)).ToList();
              consideringSpans2 = consideringSpans2.Where(cs => !restWaitingSpans.Any(rw => rw.SrcRowIndex == cs.SrcRowIndex && rw.YcColorKeys.Intersect(cs.YcColorKeys).Any() && (this.sharedMethods.IsDirectionLeftToRight(rw.CarDir) && rw.Span.Start < cs.Span.Start || this.sharedMethods.IsDirectionRightToLeft(rw.CarDir) && rw.Span.Start > cs.Span.Start))).ToList();
            }
            if (consideringSpans2.Any())
            {
              // Several candidates are ordered by source row when there is no direction, by
              // descending end for LeftToRight, and by ascending start otherwise; the first one is
              // taken.
              if (consideringSpans2.Count > 1)
              {
                if (actCarDir == null)
                  consideringSpans2.Sort((a, b) => a.SrcRowIndex - b.SrcRowIndex);
                else if (this.sharedMethods.IsDirectionLeftToRight(actCarDir))
                  consideringSpans2.Sort((a, b) => (b.Span.Start + b.Span.Count) - (a.Span.Start + a.Span.Count));
                else
                  consideringSpans2.Sort((a, b) => a.Span.Start - b.Span.Start);
              }

              BindedPatternSpan nextBindedPatternSpan = null;
              // A later candidate replaces the choice when the two share a yarn color whose range
              // runs in the same defined direction in both source rows.
              foreach (BindedPatternSpan bindedSpan in consideringSpans2)
              {
                if (nextBindedPatternSpan == null)
                  nextBindedPatternSpan = bindedSpan;
                else
                {
                  List<Key16> colorsOfBindedSpans = nextBindedPatternSpan.YcColorKeys.Where(color => bindedSpan.YcColorKeys.Contains(color)).ToList();
                  if (colorsOfBindedSpans.Any())
                  {
                    SrcAndDestDataRow srcRowOfActBindedSpan = srcDataRowListOfVisRow.Find(entry => entry.OriginalRowIndex == bindedSpan.SrcRowIndex);
                    SrcAndDestDataRow srcRowOfNextBindedSpan = srcDataRowListOfVisRow.Find(entry => entry.OriginalRowIndex == nextBindedPatternSpan.SrcRowIndex);
                    foreach (Key16 ycColor in colorsOfBindedSpans)
                    {
                      YcRangeInfo rangeActBinded = srcRowOfActBindedSpan.YcRangesOfRow.FirstOrDefault(color => color.SingleMainYcColor == ycColor.Key);
                      YcRangeInfo rangeNextBinded = srcRowOfNextBindedSpan.YcRangesOfRow.FirstOrDefault(color => color.SingleMainYcColor == ycColor.Key);
                      if (rangeActBinded != null && rangeNextBinded != null && rangeActBinded.Direction.HasValue && rangeNextBinded.Direction.HasValue && rangeActBinded.Direction == rangeNextBinded.Direction)
                        nextBindedPatternSpan = bindedSpan;

                    }
                  }
                }
              }

              // The placed span enables the follow-up chain for the next step (without CA). It
              // also fixes the racking value that later picks in this direction must match.
              if (nextBindedPatternSpan != null)
              {
                SrcAndDestDataRow sourceRow = srcDataRowListOfVisRow.Find(entry => entry.OriginalRowIndex == nextBindedPatternSpan.SrcRowIndex);
                this.AddSpanToTmpList(nextBindedPatternSpan, visNr, cntRowsOfCurrentVR, sourceRow, tmpOrderedDataRowList);
                sourceRow.RemoveSpan(nextBindedPatternSpan, true);
                if (!sourceRow.BindedPatternSpanList.Any())
                    srcDataRowListOfVisRow.Remove(sourceRow);

                foundAnyField = true;
                doCheckFollowingSpans = !hasCaRow;
                isRackingValueSet = true;
                lastRackingValue = nextBindedPatternSpan.RackingValue;
              }
            }

            isAnyFieldFound |= foundAnyField;

            // After a pick, the loop stays in the current direction and mode while some remaining
            // span has the current gauge mode.
            if (foundAnyField && !srcDataRowListOfVisRow.SelectMany(a => a.BindedPatternSpanList).All(bps => bps.IsMultigauge != isMultigauge))
              continue;

            // If nothing was placed and spans of the current mode are left, the racking lock is
            // lifted and the next direction is tried. GetNextDirection returns false only after a
            // whole cycle placed nothing.
            if (srcDataRowListOfVisRow.Any())
            {
              if (!srcDataRowListOfVisRow.SelectMany(a => a.BindedPatternSpanList).All(bps => bps.IsMultigauge != isMultigauge))
              {
                isRackingValueSet = false;
                lastRackingValue = 0;
                if (this.GetNextDirection(lastMainCarDir, ref actCarDir, ref isAnyFieldFound))
                  continue;
              }
            }

            // The gauge mode flips from multigauge to normal and the loop goes on. From normal it
            // flips to multigauge, unless no multigauge span is left, which ends the visual row.
            // The tried directions are cleared for the new mode.
            if (isMultigauge)
            {
              isMultigauge = false;
              this.usedCarriageDirections.Clear();
            }
            else
            {
              isMultigauge = true;
              if (srcDataRowListOfVisRow.SelectMany(a => a.BindedPatternSpanList).All(bps => bps.IsMultigauge != isMultigauge))
                break;
              this.usedCarriageDirections.Clear();
            }
          } while (srcDataRowListOfVisRow.Any());

          // Spans the selection did not place are appended in source row order, so no span is
          // lost.
          if (srcDataRowListOfVisRow.SelectMany(a => a.BindedPatternSpanList).Any())
          {
            foreach (SrcAndDestDataRow dataRowOfVisRow in srcDataRowListOfVisRow)
            {
              foreach (BindedPatternSpan binding in dataRowOfVisRow.BindedPatternSpanList)
              {
                this.AddSpanToTmpList(binding, visNr, cntRowsOfCurrentVR, dataRowOfVisRow, tmpOrderedDataRowList);
              }

              dataRowOfVisRow.RemoveSpans(dataRowOfVisRow.BindedPatternSpanList, true);
            }
          }


          // When more than one destination row of this visual row carries an InlayRow-locked span,
          // the scan below records a weft-row problem at the next InlayRow-locked row after the
          // first one and fails the pass.
          if (tmpOrderedDataRowList.Count(dataRow => dataRow.BindedPatternSpanList.Any(bps => (this.patternDataByRowIndex[bps.SrcRowIndex].CdControlData[(Int32)ControlDataKind.LockRearrangeRow] is IControlDataLockRearrangeRow lockRowInsert) && (lockRowInsert.LockInstruction == LockInstructionKind.InlayRow || false /* lockRowInsert.LockInstruction == LockInstructionKind.Repeat: other version */))) > 1)
          {
            SrcAndDestDataRow[] tmpOrderedDataRows = tmpOrderedDataRowList.ToArray();
            Int32 indexBeginMultiSpanWithLocksCashmere = -1;
            Int32 indexEndMultiSpanWithLocksCashmere   = -1;
            for (Int32 i = 0; i < tmpOrderedDataRows.Length; i++)
            {
              BindedPatternSpan lockSpan1 = tmpOrderedDataRows[i].BindedPatternSpanList.FirstOrDefault(bps => (this.patternDataByRowIndex[bps.SrcRowIndex].CdControlData[(Int32)ControlDataKind.LockRearrangeRow] is IControlDataLockRearrangeRow lockRowInsert) && lockRowInsert.LockInstruction == LockInstructionKind.InlayRow);
              if (lockSpan1 != null)
              {
                if (indexBeginMultiSpanWithLocksCashmere >= 0)
                {
                  Int32 srcRowIndex = tmpOrderedDataRows[i].BindedPatternSpanList.First(bps => (this.patternDataByRowIndex[bps.SrcRowIndex].CdControlData[(Int32)ControlDataKind.LockRearrangeRow] is IControlDataLockRearrangeRow lockRowInsert) && lockRowInsert.LockInstruction == LockInstructionKind.InlayRow).SrcRowIndex;
                  UInt32 rowId    = this.State.GetRowByIndex(srcRowIndex).RowId;
                  // The problem keeps the source row's ID and the lock span's column index span;
                  // Start turns it into the message.
                  ErrorMessageWeftRowProblem errorMessage = new ErrorMessageWeftRowProblem {errorRowId = rowId, errorSpan = lockSpan1.Span};
                  this.queryListWeftRowProblem.Add(errorMessage);

                  return false;
                }

                indexBeginMultiSpanWithLocksCashmere = i;
                indexEndMultiSpanWithLocksCashmere   = -1;
              }
              else
              {
                BindedPatternSpan lockSpan2 = tmpOrderedDataRows[i].BindedPatternSpanList.FirstOrDefault(bps => (this.patternDataByRowIndex[bps.SrcRowIndex].CdControlData[(Int32)ControlDataKind.LockRearrangeRow] is IControlDataLockRearrangeRow lockRowInsert) && false /* lockRowInsert.LockInstruction == LockInstructionKind.Repeat: other version */);
                if (lockSpan2 != null)
                {
                  if (indexEndMultiSpanWithLocksCashmere >= 0)
                  {
                    Int32 srcRowIndex = tmpOrderedDataRows[i].BindedPatternSpanList.First(bps => (this.patternDataByRowIndex[bps.SrcRowIndex].CdControlData[(Int32)ControlDataKind.LockRearrangeRow] is IControlDataLockRearrangeRow lockRowInsert) && false /* lockRowInsert.LockInstruction == LockInstructionKind.Repeat: other version */).SrcRowIndex;
                    Int32 unsignedSpanIndex = this.sharedMethods.IsDirectionLeftToRight(tmpOrderedDataRows[i].CalculatedCarriageDirection) ? lockSpan2.Span.Start : (lockSpan2.Span.Start + lockSpan2.Span.Count - 1);
                    Position<UInt32> position = this.State.GetPositionIdsAtIndex(unsignedSpanIndex, srcRowIndex);
                    String searchQuery = this.searchSyntaxGenerator.SearchRowById(position.Y);
                    this.AddMessage(new Messages.SOR_WeftRowProblemMessage(State, searchQuery, position));
                    return false;
                  }

                  if (i == 0)
                  {
                    if (finalDataRowList.Any() && finalDataRowList.Last().BindedPatternSpanList.All(bps => (this.patternDataByRowIndex[bps.SrcRowIndex].CdControlData[(Int32)ControlDataKind.LockRearrangeRow] is IControlDataLockRearrangeRow lockRowInsert) && (lockRowInsert.LockInstruction != LockInstructionKind.InlayRow)))
                    {
                      Int32 srcRowIndex = tmpOrderedDataRows[i].BindedPatternSpanList.First(bps => (this.patternDataByRowIndex[bps.SrcRowIndex].CdControlData[(Int32)ControlDataKind.LockRearrangeRow] is IControlDataLockRearrangeRow lockRowInsert) && false /* lockRowInsert.LockInstruction == LockInstructionKind.Repeat: other version */).SrcRowIndex;
                      Int32 unsignedSpanIndex = this.sharedMethods.IsDirectionLeftToRight(tmpOrderedDataRows[i].CalculatedCarriageDirection) ? lockSpan2.Span.Start : (lockSpan2.Span.Start + lockSpan2.Span.Count - 1);
                      Position<UInt32> position = this.State.GetPositionIdsAtIndex(unsignedSpanIndex, srcRowIndex);
                      String searchQuery = this.searchSyntaxGenerator.SearchRowById(position.Y);
                      this.AddMessage(new Messages.SOR_WeftRowProblemMessage(State, searchQuery, position));
                      return false;
                    }
                  }
                  else if (indexBeginMultiSpanWithLocksCashmere != i - 1)
                  {
                    Int32 srcRowIndex = tmpOrderedDataRows[i].BindedPatternSpanList.First(bps => (this.patternDataByRowIndex[bps.SrcRowIndex].CdControlData[(Int32)ControlDataKind.LockRearrangeRow] is IControlDataLockRearrangeRow lockRowInsert) && false /* lockRowInsert.LockInstruction == LockInstructionKind.Repeat: other version */).SrcRowIndex;
                    Int32 unsignedSpanIndex = this.sharedMethods.IsDirectionLeftToRight(tmpOrderedDataRows[i].CalculatedCarriageDirection) ? lockSpan2.Span.Start : (lockSpan2.Span.Start + lockSpan2.Span.Count - 1);
                    Position<UInt32> position = this.State.GetPositionIdsAtIndex(unsignedSpanIndex, srcRowIndex);
                    String searchQuery = this.searchSyntaxGenerator.SearchRowById(position.Y);
                    this.AddMessage(new Messages.SOR_WeftRowProblemMessage(State, searchQuery, position));
                    return false;
                  }

                  indexEndMultiSpanWithLocksCashmere   = i;
                  indexBeginMultiSpanWithLocksCashmere = -1;
                }
              }
            }
          }

          finalDataRowList.AddRange(tmpOrderedDataRowList);
        }
      }


      // DoExpand receives the whole ordered list once, with both flags off.
      this.sortRowsMethods.DoExpand(finalDataRowList.ToArray(), false, false);


      return true;
    }

    /// <summary>
    /// Chooses the direction a visual row starts with. A CA row dictates it through its first span.
    /// Otherwise a single direction among the spans wins; next, the common direction of the spans
    /// not covered by an overlapping span of an earlier source row. Next comes the same test
    /// narrowed to the lowest source row when the first row has two shape spans, and finally the
    /// direction opposite to the last main direction.
    /// </summary>
    private CarriageDirection? GetNextMainDirection(CarriageDirection? lastMainCarDir, IEnumerable<SrcAndDestDataRow> srcDataRowListOfVisRow)
    {
      List<SrcAndDestDataRow> srcDataRowList = srcDataRowListOfVisRow.ToList();
      if (srcDataRowList.Any(entry => entry.IsCaSet))
        return srcDataRowList.First(a => a.BindedPatternSpanList.Any()).BindedPatternSpanList.First().CarDir;


      IEnumerable<BindedPatternSpan> spansInVisRow = srcDataRowList.SelectMany(entry => entry.BindedPatternSpanList).ToArray();
      HashSet<CarriageDirection?> carDirInVisRow = spansInVisRow.Select(entry => entry.CarDir).ToHashSet();
      if (carDirInVisRow.Count == 1)
        return carDirInVisRow.First();

      // A span is a first span when no span of an earlier source row overlaps it in needles. With
      // 0..9 from row 1 and 5..14 and 20..29 from row 2, the first spans are 0..9 and 20..29.
      List<BindedPatternSpan> firstSpans = spansInVisRow.Where(ws => !spansInVisRow.Any(ps =>  ps.SrcRowIndex < ws.SrcRowIndex && ps.Span.Start <= ws.Span.Start + ws.Span.Count - 1 && !(ps.Span.Start + ps.Span.Count - 1 < ws.Span.Start))).ToList();
      if (firstSpans.Count == 1 || firstSpans.Select(entry => entry.CarDir).ToHashSet().Count == 1)
        return firstSpans.First().CarDir;

      if (srcDataRowList.Count() > 1 && srcDataRowList.First().ShapeSpans.Count == 2)
      {
        List<BindedPatternSpan> tmpSpans = firstSpans;
        // Keeps only first spans for which no other first span has a smaller source row index.
        firstSpans = tmpSpans.Where(cs => !tmpSpans.Any(tmp => tmp.SrcRowIndex < cs.SrcRowIndex)).ToList();
        if (firstSpans.Count == 1 || firstSpans.Select(entry => entry.CarDir).ToHashSet().Count == 1)
          return firstSpans.First().CarDir;
      }

      // Alternates against the previous main direction. When that had no direction, any direction
      // of this visual row is taken in set order; null also comes back when the row has no spans.
      if (this.sharedMethods.IsDirectionLeftToRight(lastMainCarDir))
        return CarriageDirection.RightToLeft;
      if (this.sharedMethods.IsDirectionRightToLeft(lastMainCarDir))
        return CarriageDirection.LeftToRight;
      if (carDirInVisRow.Any())
        return carDirInVisRow.First();


      return null;
    }


    /// <summary>
    /// Advances actCarDir to the next untried direction for the current visual row and gauge mode.
    /// The current direction is marked as tried, and its opposite comes next if untried, then the
    /// first untried of RightToLeft, LeftToRight and null. Starting from LeftToRight, the order is
    /// LeftToRight, RightToLeft, null. Once all three are tried, a cycle without any placed span
    /// returns false; otherwise the cycle restarts at startCarDir with isAnyFieldFound reset.
    /// </summary>
    private Boolean GetNextDirection(CarriageDirection? startCarDir, ref CarriageDirection? actCarDir, ref Boolean isAnyFieldFound)
    {
      // Anything other than the two directions is recorded as null.
      CarriageDirection? addedCarDir = null;
      if (this.sharedMethods.IsDirectionLeftToRight(actCarDir))
        addedCarDir = CarriageDirection.LeftToRight;
      else if (this.sharedMethods.IsDirectionRightToLeft(actCarDir))
        addedCarDir = CarriageDirection.RightToLeft;

      this.usedCarriageDirections.Add(addedCarDir);

      if (addedCarDir == CarriageDirection.LeftToRight || addedCarDir == CarriageDirection.RightToLeft)
      {
        CarriageDirection? contrareDir = this.sharedMethods.GetContrareDirection(addedCarDir);
        if (!this.usedCarriageDirections.Contains(contrareDir))
        {
          actCarDir = contrareDir;
          return true;
        }
      }

      foreach (CarriageDirection? nextCarriageDirection in this.carriageDirectionsToCheck)
      {
        if (!this.usedCarriageDirections.Contains(nextCarriageDirection))
        {
          actCarDir = nextCarriageDirection;
          return true;
        }
      }

      if (isAnyFieldFound == false)
      {
        this.usedCarriageDirections.Clear();
        return false;
      }

      this.usedCarriageDirections.Clear();
      isAnyFieldFound = false;
      actCarDir       = startCarDir;
      
      return true;
    }

    /// <summary>
    /// Turns one BindedPatternSpan into a new destination row appended to tmpDataRowList, with
    /// needle data from the span's source row and fresh shape spans. The row counts as inserted
    /// once the list already holds as many non-inserted rows as the visual row originally had. With
    /// 2 original rows, the first two appended rows are not inserted and the third is.
    /// </summary>
    private void AddSpanToTmpList(BindedPatternSpan bindedSpan, Int32 visRowNr, Int32 cntRowsOfCurrentVR, SrcAndDestDataRow waitingRow, List<SrcAndDestDataRow> tmpDataRowList)
    {
      Boolean isInsertedRow     = tmpDataRowList.Count(dr => !dr.IsInsertedRow) >= cntRowsOfCurrentVR;
      SrcAndDestDataRow newDataRow = new SrcAndDestDataRow(bindedSpan.SrcRowIndex)
      {
        IsInsertedRow = isInsertedRow, OriginalVisRowNumber = visRowNr, NdKeKey = (INeedleDataKeKey)((INeedleDataBase)this.patternDataByRowIndex[bindedSpan.SrcRowIndex].ndKeKey).PhxClone(),
        NdKeOffsetY = (INeedleDataKeOffsetY)((INeedleDataBase)this.patternDataByRowIndex[bindedSpan.SrcRowIndex].ndKeOffsetY).PhxClone(), NdFormModuleKey = (INeedleDataFormModuleKey)((INeedleDataBase)this.patternDataByRowIndex[bindedSpan.SrcRowIndex].ndFormModuleKey).PhxClone(),
        IsCaSet = this.patternDataByRowIndex[bindedSpan.SrcRowIndex].CdControlData[(Int32)ControlDataKind.CA] != null && !this.patternDataByRowIndex[bindedSpan.SrcRowIndex].CdControlData[(Int32)ControlDataKind.CA].IsAuto, CalculatedCarriageDirection = bindedSpan.CarDir,
        OriginalCarriageDirection = waitingRow.OriginalCarriageDirection, IsBindOffInserted = waitingRow.IsBindOffInserted
      };
      newDataRow.NdFormModuleKey.TryGetInternalBuffer(out KeKey16[] ndFormModuleKeyCache);
      NeedleActionId[] ndNaFrontNextRowCache;
      if (bindedSpan.SrcRowIndex < this.patternDataByRowIndex.Length - 1)
        this.patternDataByRowIndex[bindedSpan.SrcRowIndex + 1].ndNaFront.TryGetInternalBuffer(out ndNaFrontNextRowCache);
      else
        ndNaFrontNextRowCache = Enumerable.Repeat(NeedleActionId.Float, ndFormModuleKeyCache.Length).ToArray();
      
      foreach ((PhxSpan<Int32>, Byte, Byte) shapeSpan in this.patternDataByRowIndex[bindedSpan.SrcRowIndex].shapeSpans)
      {
        ShapeSpanData shape = new ShapeSpanData()  {ShapeSpan = shapeSpan, IsMasterLeft = true, IsMasterRight = true,
          BindOffSpans = this.FindBindOffSpans(shapeSpan.Item1, ndFormModuleKeyCache, ndNaFrontNextRowCache)};
        newDataRow.ShapeSpans.Add(shape);
      }

      // The caller removes the span from the waiting row after this call, through RemoveSpan or
      // RemoveSpans.
      waitingRow.CopySpanTo(bindedSpan, newDataRow, true);
      
      // When the previous destination row has set-out-of-shape spans and the same number of shape
      // spans, the new row inherits them. Per shape, it also adds the overlap of each of the
      // previous row's spans with that shape's bind-off spans: a span 10..19 and a bind-off span
      // 15..24 add the span 15..19.
      if (tmpDataRowList.Any())
      {
        SrcAndDestDataRow lastTmpFilledDataRow = tmpDataRowList.Last();
        if (lastTmpFilledDataRow.ShapeSpans.Any(a => a.SetOutOfShapeSpans.Any()) && lastTmpFilledDataRow.ShapeSpans.Count == newDataRow.ShapeSpans.Count)
        {
          Int32 cntShapeSpans = lastTmpFilledDataRow.ShapeSpans.Count;
          for (Int32 i = 0; i < cntShapeSpans; i++)
          {
            newDataRow.ShapeSpans[i].SetOutOfShapeSpans.AddRange(lastTmpFilledDataRow.ShapeSpans[i].SetOutOfShapeSpans);
            for (Int32 j = 0; j < lastTmpFilledDataRow.ShapeSpans[i].BindOffSpans.Count; j++)
            {
              PhxSpan<Int32> actBindOffSpan = lastTmpFilledDataRow.ShapeSpans[i].BindOffSpans[j];
              foreach (BindedPatternSpan tmpBindedSpan in lastTmpFilledDataRow.BindedPatternSpanList)
              {
                if (tmpBindedSpan.Span.Start < (actBindOffSpan.Start + actBindOffSpan.Count) && (tmpBindedSpan.Span.Start + tmpBindedSpan.Span.Count) >= actBindOffSpan.Start)
                {
                  Int32 start = Math.Max(tmpBindedSpan.Span.Start, actBindOffSpan.Start);
                  Int32 end   = Math.Min(tmpBindedSpan.Span.Start + tmpBindedSpan.Span.Count, actBindOffSpan.Start + actBindOffSpan.Count);
                  PhxSpan<Int32> resultBindOffSpan = new PhxSpan<Int32>(start, end - start);
                  newDataRow.ShapeSpans[i].SetOutOfShapeSpans.Add(resultBindOffSpan);
                }
              }
            }
          }
        }
      }

      tmpDataRowList.Add(newDataRow);
    }

    /// <summary>
    /// Builds one source row per pattern row for the V-neck standard pass, marks the rows that are
    /// standard situations and splits their units into left and right spans. It also resets
    /// castOffLoopSinkRowSide and finds lastKnittingRow for IsChangeSideNecessary.
    /// </summary>
    private List<SrcAndDestDataRow> CreateSrcDataRowListForStandard()
    {
      this.castOffLoopSinkRowSide = new KnittingPart[patternDataByRowIndex.Length];
      List<SrcAndDestDataRow> newSrcDataRowList = [ ];
      // With no knit row at all, the last row index is kept.
      this.lastKnittingRow = patternDataByRowIndex.Length - 1;
      for (Int32 iRow = patternDataByRowIndex.Length - 1; iRow >= 0; iRow--)
      {
        if (patternDataByRowIndex[iRow].isKnitRow)
        {
          this.lastKnittingRow = iRow;
          break;
        }
      }

      for (Int32 iRow = 0; iRow < patternDataByRowIndex.Length; iRow++)
      {
        SrcAndDestDataRow srcDataRow = new SrcAndDestDataRow(iRow) {OriginalVisRowNumber = patternDataByRowIndex[iRow].visualRowNumber, OriginalCarriageDirection = patternDataByRowIndex[iRow].cdCarDir, MetaDataKnitOutInfo = patternDataByRowIndex[iRow].knitOutInfo,
          NdKeKey = (INeedleDataKeKey)((INeedleDataBase)patternDataByRowIndex[iRow].ndKeKey).PhxClone(), NdKeOffsetY = (INeedleDataKeOffsetY)((INeedleDataBase)patternDataByRowIndex[iRow].ndKeOffsetY).PhxClone(), NdFormModuleKey = (INeedleDataFormModuleKey)((INeedleDataBase)patternDataByRowIndex[iRow].ndFormModuleKey).PhxClone(),
          YcRangesOfRow = patternDataByRowIndex[iRow].ycRangesOfRow == null ? null : patternDataByRowIndex[iRow].ycRangesOfRow.ToList(), IsCaSet = patternDataByRowIndex[iRow].CdControlData[(Int32)ControlDataKind.CA] != null && !patternDataByRowIndex[iRow].CdControlData[(Int32)ControlDataKind.CA].IsAuto};

        srcDataRow.NdFormModuleKey.TryGetInternalBuffer(out KeKey16[] ndFormModuleKeyCache);
        NeedleActionId[]  ndNaFrontNextRowCache;
        if (iRow < patternDataByRowIndex.Length - 1)
          patternDataByRowIndex[iRow + 1].ndNaFront.TryGetInternalBuffer(out ndNaFrontNextRowCache);
        else
          ndNaFrontNextRowCache = Enumerable.Repeat(NeedleActionId.Float, ndFormModuleKeyCache.Length).ToArray();

        List<IGrouping<Byte, (PhxSpan<Int32>, Byte, Byte)>> shapeSpanGroups = patternDataByRowIndex[iRow].shapeSpans.GroupBy(shapeSpan => shapeSpan.Item2).ToList();
        // Two groups of one area each count as one piece split in two, so their shape spans get
        // sub piece number 0. isEachGroupSplit means every group has exactly two areas; it is also
        // true for a row without shape spans, since All over no groups is true.
        Boolean isTwoSingleAreaGroups = shapeSpanGroups.Count == 2 && shapeSpanGroups.All(group => group.Select(span => span.Item1).Count() == 1);
        Boolean isEachGroupSplit      = shapeSpanGroups.All(group => group.Select(span => span.Item1).Count() == 2);

        foreach ((PhxSpan<Int32>, Byte, Byte) shapeSpan in patternDataByRowIndex[iRow].shapeSpans)
        {
          ShapeSpanData shapeSpanData = new ShapeSpanData() {ShapeSpan = shapeSpan, IsMasterLeft = true, IsMasterRight = true,
            BindOffSpans = this.FindBindOffSpans(shapeSpan.Item1, ndFormModuleKeyCache, ndNaFrontNextRowCache)};
          shapeSpanData.TmpSubFabricPieceNumber = isTwoSingleAreaGroups ? (Byte)0 : shapeSpan.Item2;
          srcDataRow.ShapeSpans.Add(shapeSpanData);
        }

        if (isTwoSingleAreaGroups || isEachGroupSplit)
        {
          // A row without an explicit carriage direction qualifies outright. With a direction,
          // only a single group can qualify, and only if at most one of its areas holds pattern
          // units. Several groups with a direction are not marked here.
          if (!srcDataRow.OriginalCarriageDirection.HasValue)
            srcDataRow.IsVNeckStandardSituationFound = true;
          else if (shapeSpanGroups.Count == 1)
          {
            Boolean isStandardSituation    = true;
            Boolean isAreaWithPatternFound = false;
            foreach (PhxSpan<Int32> areaSpan in shapeSpanGroups.First().Select(shapeSpan => shapeSpan.Item1).ToList())
            {
              if (patternDataByRowIndex[iRow].patternSpanUnits.Any(span => span.Span.Start >= areaSpan.Start && !(span.Span.Start + span.Span.Count > areaSpan.Start + areaSpan.Count)))
              {
                if (isAreaWithPatternFound)
                {
                  isStandardSituation = false;
                  break;
                }

                isAreaWithPatternFound = true;
              }
            }

            srcDataRow.IsVNeckStandardSituationFound = isStandardSituation;
          }
        }

        KnittingPart side = KnittingPart.Left;
        foreach (IGrouping<Byte, (PhxSpan<Int32>, Byte, Byte)> group in shapeSpanGroups)
        {
          List<PhxSpan<Int32>> knitAreaSpans = group.Select(shapeSpan => shapeSpan.Item1).ToList();
          // More than two areas bind all units from the first to the last area into one span,
          // without setting a side.
          if (knitAreaSpans.Count > 2)
          {
            BindedPatternSpan bindedPatternSpan = new BindedPatternSpan();
            if (bindedPatternSpan.AddRangePatternSpanUnits(patternDataByRowIndex[iRow].patternSpanUnits.Where(span => span.Span.Start >= knitAreaSpans.First().Start && !(span.Span.Start + span.Span.Count > knitAreaSpans.Last().Start + knitAreaSpans.Last().Count))))
              srcDataRow.BindedPatternSpanList.Add(bindedPatternSpan);
          }
          else
          {
            // In a two-area group the first area is Left and the second Right. A single area is
            // Undefined, except for two single-area groups: side carries over between groups, so
            // the first group's area is Left and the second's Right.
            if (!isTwoSingleAreaGroups)
              side = knitAreaSpans.Count == 2 ? KnittingPart.Left : KnittingPart.Undefined;

            foreach (PhxSpan<Int32> areaSpan in knitAreaSpans)
            {
              List<PatternSpanUnit> areaUnits = patternDataByRowIndex[iRow].patternSpanUnits.Where(span => span.Span.Start >= areaSpan.Start && !(span.Span.Start + span.Span.Count > areaSpan.Start + areaSpan.Count)).ToList();
              if (areaUnits.Any())
              {
                BindedPatternSpan bindedPatternSpan = new BindedPatternSpan();
                if (bindedPatternSpan.AddRangePatternSpanUnits(areaUnits))
                {
                  bindedPatternSpan.SideOfVNeckStandardKnitting = side;
                  srcDataRow.BindedPatternSpanList.Add(bindedPatternSpan);
                }
              }

              side = KnittingPart.Right;
            }
          }
        }

        // One qualifying row is enough for SeparateStandard to do its work.
        if (srcDataRow.IsVNeckStandardSituationFound)
          this.isAnyStandardSituationFound = true;

        newSrcDataRowList.Add(srcDataRow);
      }

      return newSrcDataRowList;
    }

    /// <summary>
    /// Knits the two sides of a V-neck one after the other. Walking rows from fromRowIndex, for
    /// each fabric piece group it keeps the span of the side being knitted in place and moves the
    /// other side's span to a waiting row. When a side is finished, the waiting rows are inserted
    /// after the current row and the side flips. Rows that are not standard situations flush the
    /// waiting rows and restart the side choice. The list then goes to DoExpand, and visual rows
    /// are renumbered from the first affected row.
    /// </summary>
    private Boolean SeparateStandard(Int32 fromRowIndex, Int32 toRowIndex)
    {
      this.srcDataRowList.Clear();
      this.srcDataRowList = this.CreateSrcDataRowListForStandard();
      
      
      if (!this.isAnyStandardSituationFound)
        return true;
      

      List<SrcAndDestDataRow> pseudoDataRowList = [ ];
      Int32 minVisRowIndexWithAffectedRows = -1;
      
      // Group keys are used directly as indices into these nine slots.
      VNeckSituation[] vNeckSituations = new VNeckSituation[9];
      for (Int32 i = 0; i < 9; i++)
      {
        vNeckSituations[i] = new VNeckSituation();
      }
      
      // srcDataRowList grows as waiting rows are inserted, so the bound is read again on each
      // step.
      for (Int32 iRow = fromRowIndex; iRow < this.srcDataRowList.Count; iRow++)
      {
        SrcAndDestDataRow actSrcDataRow = this.srcDataRowList[iRow];

        // Reaching such a row places all waiting rows after the current row and ends the walk.
        if (actSrcDataRow.BindedPatternSpanList.Any(ps => ps.SrcRowIndex > toRowIndex)) // Affected tiles belong to a row beneath the selected suggestions.
        {
          for (Byte fabricPieceGroupIndex = 0; fabricPieceGroupIndex < 9; fabricPieceGroupIndex++)
          {
            this.InsertWaitingSpans(iRow, pseudoDataRowList, fabricPieceGroupIndex, vNeckSituations[fabricPieceGroupIndex].ActKnittingPart);
          }

          break;
        }


        // A row breaks the V-neck sequence when it is not a standard situation, has a nonzero CA
        // key, or is locked as an InlayRow.
        if (!actSrcDataRow.IsVNeckStandardSituationFound || (((IControlDataCA)this.patternDataByRowIndex[actSrcDataRow.OriginalRowIndex].CdControlData[(Int32)ControlDataKind.CA])?.Key ?? Key16.Empty).Key != 0 || (this.patternDataByRowIndex[actSrcDataRow.OriginalRowIndex].CdControlData[(Int32)ControlDataKind.LockRearrangeRow] is IControlDataLockRearrangeRow cdLockRearrangeRow && (cdLockRearrangeRow.LockInstruction == LockInstructionKind.InlayRow || false /* cdLockRearrangeRow.LockInstruction == LockInstructionKind.Repeat: other version */)))
        {
          if (pseudoDataRowList.Any())
          {
            // Pending waiting rows are first placed after the previous row, with every group
            // switching side. The loop's increment then brings this row back to be checked again.
            --iRow;
            for (Byte fabricPieceGroupIndex = 0; fabricPieceGroupIndex < 9; fabricPieceGroupIndex++)
            {
              this.InsertWaitingSpans(iRow, pseudoDataRowList, fabricPieceGroupIndex, vNeckSituations[fabricPieceGroupIndex].ActKnittingPart);
              this.DoChangePart(fabricPieceGroupIndex, ref vNeckSituations[fabricPieceGroupIndex].ActKnittingPart);
            }

            continue;
          }

          // With nothing pending, every group chooses its side afresh at its next two-area row.
          for (Int32 i = 0; i < 9; i++)
          {
            vNeckSituations[i].DoStartNew = true;
          }
        }
        else
        {
          Int32 actRowNumberVisual = -1;
          IEnumerable<IGrouping<Byte, ShapeSpanData>> shapeSpanGroups = actSrcDataRow.ShapeSpans.GroupBy(a => a.TmpSubFabricPieceNumber);

          // A non-knit row met before any span was deferred only records row indices. A two-area
          // group marks this row on the current side, and the other side advances to at least this
          // row; with no side, both are set. The side may change here as well.
          if (!this.patternDataByRowIndex[actSrcDataRow.OriginalRowIndex].isKnitRow && !pseudoDataRowList.Any())
          {
            actRowNumberVisual = actSrcDataRow.OriginalVisRowNumber;
            foreach (IGrouping<Byte, ShapeSpanData> group in shapeSpanGroups)
            {
              if (group.Select(a => a.ShapeSpan.Item1).Count() == 2)
              {
                if (vNeckSituations[group.Key].ActKnittingPart == KnittingPart.Right)
                {
                  vNeckSituations[group.Key].RowIndexRight = actSrcDataRow.OriginalRowIndex;
                  vNeckSituations[group.Key].RowIndexLeft  = Math.Max(vNeckSituations[group.Key].RowIndexLeft, actSrcDataRow.OriginalRowIndex);
                }
                else if (vNeckSituations[group.Key].ActKnittingPart == KnittingPart.Left)
                {
                  vNeckSituations[group.Key].RowIndexLeft  = actSrcDataRow.OriginalRowIndex;
                  vNeckSituations[group.Key].RowIndexRight = Math.Max(vNeckSituations[group.Key].RowIndexRight, actSrcDataRow.OriginalRowIndex);
                }
                else
                {
                  vNeckSituations[group.Key].RowIndexLeft  = actSrcDataRow.OriginalRowIndex;
                  vNeckSituations[group.Key].RowIndexRight = actSrcDataRow.OriginalRowIndex;
                }

                if (this.IsChangeSideNecessary(iRow, group.Key, vNeckSituations[group.Key].ActKnittingPart, vNeckSituations[group.Key].RowIndexLeft, vNeckSituations[group.Key].RowIndexRight, actRowNumberVisual))
                  this.DoChangePart(group.Key, ref vNeckSituations[group.Key].ActKnittingPart);
              }
              else
              {
                vNeckSituations[group.Key].RowIndexLeft  = actSrcDataRow.OriginalRowIndex;
                vNeckSituations[group.Key].RowIndexRight = actSrcDataRow.OriginalRowIndex;
              }
            }
          }
          else
          {
            foreach (IGrouping<Byte, ShapeSpanData> groupedShapeSpan in shapeSpanGroups)
            {
              List<(PhxSpan<Int32> ShapeSpan, Byte TmpSubFabricPieceNumber, Byte UseNumber)> shapeSpans = groupedShapeSpan.Select(a => a.ShapeSpan).ToList();
              if (shapeSpans.Count == 2)
              {
                (PhxSpan<Int32> ShapeSpan, Byte TmpSubFabricPieceNumber, Byte UseNumber) shapeSpanLeft  = shapeSpans.First();
                (PhxSpan<Int32> ShapeSpan, Byte TmpSubFabricPieceNumber, Byte UseNumber) shapeSpanRight = shapeSpans.Last();
                // Start of a sequence: with two spans in the group, knitting starts on the Right
                // side and the left span waits. A single span starts on its own side, and a group
                // without spans is skipped for this row.
                if (vNeckSituations[groupedShapeSpan.Key].DoStartNew)
                {
                  if (minVisRowIndexWithAffectedRows == -1)
                    minVisRowIndexWithAffectedRows = iRow;

                  List<BindedPatternSpan> bindedPatternSpans = actSrcDataRow.BindedPatternSpanList.Where(a => a.Span.Start >= shapeSpanLeft.ShapeSpan.Start && !(a.Span.Start + a.Span.Count > shapeSpanRight.ShapeSpan.Start + shapeSpanRight.ShapeSpan.Count)).ToList();
                  if (bindedPatternSpans.Count == 2)
                    vNeckSituations[groupedShapeSpan.Key].ActKnittingPart = KnittingPart.Right;
                  else if (!bindedPatternSpans.Any())
                    continue;
                  else
                    vNeckSituations[groupedShapeSpan.Key].ActKnittingPart = bindedPatternSpans.First().Span.Start < shapeSpanRight.ShapeSpan.Start ? KnittingPart.Left : KnittingPart.Right;

                  vNeckSituations[groupedShapeSpan.Key].DoStartNew = false;
                }

                // The span on the side not being knitted: for Right, the span starting inside the
                // left area; for Left, the one starting inside the right area.
                BindedPatternSpan nextBindedSpan = null;
                if (vNeckSituations[groupedShapeSpan.Key].ActKnittingPart == KnittingPart.Right)
                  nextBindedSpan = actSrcDataRow.BindedPatternSpanList.FirstOrDefault(ps => ps.Span.Start >= shapeSpanLeft.ShapeSpan.Start && ps.Span.Start < (shapeSpanLeft.ShapeSpan.Start + shapeSpanLeft.ShapeSpan.Count));
                else if (vNeckSituations[groupedShapeSpan.Key].ActKnittingPart == KnittingPart.Left)
                  nextBindedSpan = actSrcDataRow.BindedPatternSpanList.FirstOrDefault(ps => ps.Span.Start >= shapeSpanRight.ShapeSpan.Start && ps.Span.Start < (shapeSpanRight.ShapeSpan.Start + shapeSpanRight.ShapeSpan.Count));

                // 1. add new row, if it doesn't exist
                if (nextBindedSpan != null)
                {
                  if (this.firstRowIdWithInvalidCarriageDirection == UInt32.MaxValue && actSrcDataRow.OriginalCarriageDirection.HasValue)
                  {
                    UInt32 rowId = this.State.GetRowByIndex(actSrcDataRow.OriginalRowIndex).RowId;
                    this.firstRowIdWithInvalidCarriageDirection = rowId;
                  }

                  Boolean      newRowAdded = false;
                  // Each source row has at most one waiting row; another group of the same row
                  // adds its shape spans and span to it.
                  SrcAndDestDataRow existingDataRow = pseudoDataRowList.FirstOrDefault(a => a.OriginalRowIndex == actSrcDataRow.OriginalRowIndex);
                  if (existingDataRow == null)
                  {
                    existingDataRow = new SrcAndDestDataRow(actSrcDataRow.OriginalRowIndex) {OriginalVisRowNumber = actSrcDataRow.OriginalVisRowNumber, OriginalCarriageDirection = actSrcDataRow.OriginalCarriageDirection, IsVNeckStandardSituationFound = actSrcDataRow.IsVNeckStandardSituationFound,
                      NdKeKey                       = (INeedleDataKeKey)((INeedleDataBase)this.patternDataByRowIndex[actSrcDataRow.OriginalRowIndex].ndKeKey).PhxClone(), NdKeOffsetY = (INeedleDataKeOffsetY)((INeedleDataBase)this.patternDataByRowIndex[actSrcDataRow.OriginalRowIndex].ndKeOffsetY).PhxClone(),
                      NdFormModuleKey               = (INeedleDataFormModuleKey)((INeedleDataBase)this.patternDataByRowIndex[actSrcDataRow.OriginalRowIndex].ndFormModuleKey).PhxClone(), IsCaSet = this.patternDataByRowIndex[actSrcDataRow.OriginalRowIndex].CdControlData[(Int32)ControlDataKind.CA] != null && !this.patternDataByRowIndex[actSrcDataRow.OriginalRowIndex].CdControlData[(Int32)ControlDataKind.CA].IsAuto, IsBindOffInserted = this.patternDataByRowIndex[actSrcDataRow.OriginalRowIndex].isBindOffInserted};
                    newRowAdded = true;
                  }

                  // The waiting row's master flags mark the deferred side. Knitting Right makes
                  // the left shape master in the waiting row; knitting Left makes the right shape
                  // master.
                  Boolean fromLeftSide = vNeckSituations[groupedShapeSpan.Key].ActKnittingPart != KnittingPart.Left;
                  ShapeSpanData shapeSpanDataNew = new ShapeSpanData() {ShapeSpan = shapeSpanLeft, IsMasterLeft = fromLeftSide, IsMasterRight = fromLeftSide, TmpSubFabricPieceNumber = groupedShapeSpan.Key};
                  existingDataRow.ShapeSpans.Add(shapeSpanDataNew);
                  shapeSpanDataNew = new ShapeSpanData() {ShapeSpan = shapeSpanRight, IsMasterLeft = !fromLeftSide, IsMasterRight = !fromLeftSide, TmpSubFabricPieceNumber = groupedShapeSpan.Key};
                  existingDataRow.ShapeSpans.Add(shapeSpanDataNew);

                  actSrcDataRow.MoveSpanTo(nextBindedSpan, existingDataRow, false);

                  if (newRowAdded)
                    pseudoDataRowList.Add(existingDataRow);
                }

                // 2. save row index
                if (vNeckSituations[groupedShapeSpan.Key].ActKnittingPart == KnittingPart.Right)
                  vNeckSituations[groupedShapeSpan.Key].RowIndexRight = actSrcDataRow.OriginalRowIndex;
                else
                  vNeckSituations[groupedShapeSpan.Key].RowIndexLeft = actSrcDataRow.OriginalRowIndex;

                // 3. determine new knitting part ..
                BindedPatternSpan actBindedPatternSpan = null;
                // The span of the side being knitted; a row with none left on this side is marked
                // for removal.
                if (vNeckSituations[groupedShapeSpan.Key].ActKnittingPart == KnittingPart.Right)
                {
                  actBindedPatternSpan = actSrcDataRow.BindedPatternSpanList.FirstOrDefault(ps => ps.Span.Start >= shapeSpanRight.ShapeSpan.Start && ps.Span.Start < (shapeSpanRight.ShapeSpan.Start + shapeSpanRight.ShapeSpan.Count));
                }
                else if (vNeckSituations[groupedShapeSpan.Key].ActKnittingPart == KnittingPart.Left)
                {
                  actBindedPatternSpan = actSrcDataRow.BindedPatternSpanList.FirstOrDefault(ps => ps.Span.Start >= shapeSpanLeft.ShapeSpan.Start && ps.Span.Start < (shapeSpanLeft.ShapeSpan.Start + shapeSpanLeft.ShapeSpan.Count));
                }

                if (actBindedPatternSpan == null)
                  actSrcDataRow.DoRemoveRow = true;
                else
                {
                  // Once more than one waiting row holds this group, the source row's shape on the
                  // deferred side stops being master.
                  if (pseudoDataRowList.Where(pr => pr.ShapeSpans.Any(a => a.TmpSubFabricPieceNumber == groupedShapeSpan.Key)).Count() > 1)
                  {
                    if (vNeckSituations[groupedShapeSpan.Key].ActKnittingPart == KnittingPart.Left)
                    {
                      ShapeSpanData shapeSpanData = groupedShapeSpan.Last();
                      shapeSpanData.IsMasterLeft  = false;
                      shapeSpanData.IsMasterRight = false;
                    }

                    if (vNeckSituations[groupedShapeSpan.Key].ActKnittingPart == KnittingPart.Right)
                    {
                      ShapeSpanData shapeSpanData = groupedShapeSpan.First();
                      shapeSpanData.IsMasterLeft  = false;
                      shapeSpanData.IsMasterRight = false;
                    }
                  }

                  actRowNumberVisual = actSrcDataRow.OriginalVisRowNumber;
                  if (actSrcDataRow.YcRangesOfRow != null)
                  {
                    // Updates carrier positions for every directed yarn carrier range that starts
                    // or ends inside the knitted span. A range 5..12 against a span 10..19 counts,
                    // because its end falls inside.
                    foreach (YcRangeInfo range in actSrcDataRow.YcRangesOfRow.Where(a => a.Direction.HasValue && (a.Span.Start >= actBindedPatternSpan.Span.Start && a.Span.Start < (actBindedPatternSpan.Span.Start + actBindedPatternSpan.Span.Count) || a.Span.Start + a.Span.Count > actBindedPatternSpan.Span.Start && !(a.Span.Start + a.Span.Count > actBindedPatternSpan.Span.Start + actBindedPatternSpan.Span.Count))))
                    {
                      YcPosition ycPosition = ycPositions.FirstOrDefault(yc => yc.SingleMainColor == range.SingleMainYcColor && yc.TmpFabricPieceGroup == groupedShapeSpan.Key);
                      if (ycPosition == null)
                      {
                        ycPosition = new YcPosition {SingleMainColor = range.SingleMainYcColor, TmpFabricPieceGroup = groupedShapeSpan.Key};
                        ycPositions.Add(ycPosition);
                      }

                      ycPosition.ActKnittingPart = vNeckSituations[groupedShapeSpan.Key].ActKnittingPart;
                      // The knit-out direction takes precedence over the range direction.
                      ycPosition.ActCarDir       = range.DirectionForKnitOut ?? range.Direction;
                      // A carrier counts as at the shape border when it knits out with
                      // KnitOutToPosition -1, when knit-out is prohibited, or when it runs outward
                      // and ends on the side's outer needle. On the Left side running RightToLeft,
                      // its leftmost position (knit-out target, else range start) must equal the
                      // first area's start. On the Right side running LeftToRight, its rightmost
                      // position must equal the last area's end. Running inward gives false.
                      if (range.DirectionForKnitOut.HasValue && range.KnitOutToPosition == -1)
                        ycPosition.IsAtShapeBorder = true;
                      else if (range.IsKnitOutProhibited)
                          ycPosition.IsAtShapeBorder = true;
                      else
                      {
                        switch (vNeckSituations[groupedShapeSpan.Key].ActKnittingPart)
                        {
                          case KnittingPart.Left:
                            {
                              if (this.sharedMethods.IsDirectionRightToLeft(ycPosition.ActCarDir))
                              {
                                Int32 actSpanIndexMin = range.KnitOutToPosition != -1 ? range.KnitOutToPosition : range.Span.Start;
                                ycPosition.IsAtShapeBorder = groupedShapeSpan.First().ShapeSpan.Item1.Start == actSpanIndexMin;
                              }
                              else
                                ycPosition.IsAtShapeBorder = false;
                              break;
                            }

                          case KnittingPart.Right:
                            {
                              if (this.sharedMethods.IsDirectionLeftToRight(ycPosition.ActCarDir))
                              {
                                Int32 actSpanIndexMax = range.KnitOutToPosition != -1 ? range.KnitOutToPosition : range.Span.Start + range.Span.Count - 1;
                                ycPosition.IsAtShapeBorder = (groupedShapeSpan.Last().ShapeSpan.Item1.Start + groupedShapeSpan.Last().ShapeSpan.Item1.Count - 1) == actSpanIndexMax;
                              }
                              else
                                ycPosition.IsAtShapeBorder = false;
                              break;
                            }
                        }
                      }
                    }
                  }

                  //Check if possibly a change of the side is necessary 
                  if (this.IsChangeSideNecessary(iRow, groupedShapeSpan.Key, vNeckSituations[groupedShapeSpan.Key].ActKnittingPart, vNeckSituations[groupedShapeSpan.Key].RowIndexLeft, vNeckSituations[groupedShapeSpan.Key].RowIndexRight, actRowNumberVisual))
                  {
                    // When the side is finished, the waiting rows of this group go in after the
                    // current row. The group then switches side and drops the old side's carrier
                    // positions.
                    this.InsertWaitingSpans(iRow, pseudoDataRowList, groupedShapeSpan.Key, vNeckSituations[groupedShapeSpan.Key].ActKnittingPart);
                    this.DoChangePart(groupedShapeSpan.Key, ref vNeckSituations[groupedShapeSpan.Key].ActKnittingPart);
                  }
                }

              }
            }
          }
        }
      }

      // DoExpand receives srcDataRowList including the inserted waiting rows. Visual rows are
      // renumbered only if a sequence started.
      this.sortRowsMethods.DoExpand(this.srcDataRowList.ToArray(), true, true);

      if (minVisRowIndexWithAffectedRows != -1)
        State.UpdateVisualRowNumbers(minVisRowIndexWithAffectedRows);


      return true;
    }

    /// <summary>
    /// Decides whether the current side of a group is finished after the row at actIndex; at or
    /// past the last knit row it always is. Otherwise the side must not be behind the other side.
    /// Its carriers must be at the shape border, or, at the end of a visual row or before a
    /// non-knit row, be heading outward or at the border. The remaining checks look at cast-off
    /// loop-sink rows, transfer rows and the next row.
    /// </summary>
    private Boolean IsChangeSideNecessary(Int32 actIndex, Byte actFabricPieceGroup, KnittingPart actKnittingPart, Int32 rowIndexLeft, Int32 rowIndexRight, Int32 actRowNumberVisual)
    {
      if (this.srcDataRowList[actIndex].OriginalRowIndex >= this.lastKnittingRow)
        return true;

      // Only a side at least as far as the other may end. Knitting Right with RowIndexRight 12 and
      // RowIndexLeft 10 goes on to the checks; Right with 8 against 10 returns false.
      if ((actKnittingPart == KnittingPart.Right && rowIndexRight >= rowIndexLeft) || (actKnittingPart == KnittingPart.Left && rowIndexLeft >= rowIndexRight))
      {
        KnittingPart tmpPart = actKnittingPart;
        List<YcPosition> list = this.ycPositions.Where(yc => yc.TmpFabricPieceGroup == actFabricPieceGroup && yc.ActKnittingPart == tmpPart).ToList();
        // All over no carriers is true, so a side without tracked carriers passes.
        Boolean cond = list.All(yc => yc.IsAtShapeBorder);
        if (!cond && (actRowNumberVisual != this.srcDataRowList[actIndex + 1].OriginalVisRowNumber || !this.patternDataByRowIndex[this.srcDataRowList[actIndex + 1].OriginalRowIndex].isKnitRow))
        {
          if (actKnittingPart == KnittingPart.Right && list.All(yc => this.sharedMethods.IsDirectionLeftToRight(yc.ActCarDir) || yc.IsAtShapeBorder) || actKnittingPart == KnittingPart.Left && list.All(yc => this.sharedMethods.IsDirectionRightToLeft(yc.ActCarDir) || yc.IsAtShapeBorder))
            cond = true;
        }

        if (!cond)
          return false;

        // A cast-off loop-sink row ends the side unless this side is already marked for it in
        // castOffLoopSinkRowSide.
        if (this.patternDataByRowIndex[this.srcDataRowList[actIndex].OriginalRowIndex].isCastOffLoopSinkRow && (this.castOffLoopSinkRowSide[this.srcDataRowList[actIndex].OriginalRowIndex] & actKnittingPart) == 0)
          return true;

        // When the next row is in a new visual row, a knit next row ends the side unless this row
        // transfers. A non-knit pair ends it only when this side is strictly ahead, and a knit row
        // followed by a non-knit row ends it.
        if (actIndex < this.srcDataRowList.Count - 1 && this.srcDataRowList[actIndex + 1].OriginalRowIndex <= this.lastKnittingRow)
        {
          Int32 nextActIndex       = actIndex + 1;
          Boolean isSideChangeNecessary = true;
          if (actRowNumberVisual != this.srcDataRowList[nextActIndex].OriginalVisRowNumber)
          {
            if (this.patternDataByRowIndex[this.srcDataRowList[nextActIndex].OriginalRowIndex].isKnitRow)
              isSideChangeNecessary = !this.patternDataByRowIndex[this.srcDataRowList[actIndex].OriginalRowIndex].isTransferRow;
            else if (!this.patternDataByRowIndex[this.srcDataRowList[actIndex].OriginalRowIndex].isKnitRow)
              isSideChangeNecessary = actKnittingPart == KnittingPart.Left ? (rowIndexLeft > rowIndexRight) : (rowIndexRight > rowIndexLeft);

            return isSideChangeNecessary;
          }

          // In the same visual row, a next row that is no standard situation ends the side. A next
          // cast-off loop-sink row marks this side on it and keeps the side, as does a transfer
          // row with both sides at the same index.
          if (!this.srcDataRowList[nextActIndex].IsVNeckStandardSituationFound)
            return true;

          if (this.patternDataByRowIndex[this.srcDataRowList[nextActIndex].OriginalRowIndex].isCastOffLoopSinkRow)
          {
            this.castOffLoopSinkRowSide[this.srcDataRowList[nextActIndex].OriginalRowIndex] |= actKnittingPart;
            isSideChangeNecessary                                                           =  false;
          }

          if (this.patternDataByRowIndex[this.srcDataRowList[actIndex].OriginalRowIndex].isTransferRow && rowIndexLeft == rowIndexRight)
            isSideChangeNecessary = false;

          return isSideChangeNecessary;
        }

        // Without a following row up to the last knit row, the side ends.
        return true;
      }

      return false;
    }

    /// <summary>
    /// Drops the carrier positions of the group's current side and flips the side; Left and
    /// Undefined both become Right.
    /// </summary>
    private void DoChangePart(Byte actFabricPieceGroup, ref KnittingPart actKnittingPart)
    {
      KnittingPart part = actKnittingPart;
      foreach (YcPosition ycPosition in this.ycPositions.Where(yc => yc.TmpFabricPieceGroup == actFabricPieceGroup && yc.ActKnittingPart == part).ToList())
      {
        this.ycPositions.Remove(ycPosition);
      }

      if (actKnittingPart == KnittingPart.Right)
        actKnittingPart = KnittingPart.Left;
      else
        actKnittingPart = KnittingPart.Right;
    }

    /// <summary>
    /// Moves the waiting spans of one fabric piece group into srcDataRowList right after
    /// currentIndex, inserting new rows in waiting-list order. A waiting row's spans go to a later
    /// row of the same original row if one exists, otherwise to a new inserted row. Waiting rows
    /// left without spans are removed from the waiting collection after the walk.
    /// </summary>
    private void InsertWaitingSpans(Int32 currentIndex, ICollection<SrcAndDestDataRow> waitingDataRowList, Byte actFabricPieceGroup, KnittingPart actKnittingPart)
    {
      Int32 insertIndex = currentIndex + 1;
      List<SrcAndDestDataRow> removeRowList = [ ];
      foreach (SrcAndDestDataRow waitingDataRow in waitingDataRowList)
      {
        List<ShapeSpanData> list = waitingDataRow.ShapeSpans.Where(a => a.TmpSubFabricPieceNumber == actFabricPieceGroup).ToList();
        List<ShapeSpanData> shapeSpans = list.ToList();
        if (shapeSpans.Any())
        {
          List<ShapeSpanData> tmpShapeSpansOfActRow = this.srcDataRowList[currentIndex].ShapeSpans.Where(a => a.TmpSubFabricPieceNumber == actFabricPieceGroup).ToList();

          // When the current row has the same two areas, the bind-off spans of the side being
          // knitted become the set-out-of-shape spans of the waiting row's matching shape. The
          // list reference is assigned, so both shapes share one list.
          if (currentIndex > 0 && tmpShapeSpansOfActRow.Count == 2 && tmpShapeSpansOfActRow.Count == shapeSpans.Count)
          {
            if (actKnittingPart == KnittingPart.Left && tmpShapeSpansOfActRow[0].BindOffSpans.Any())
              shapeSpans[0].SetOutOfShapeSpans = tmpShapeSpansOfActRow[0].BindOffSpans;
            else if (actKnittingPart == KnittingPart.Right && tmpShapeSpansOfActRow[1].BindOffSpans.Any())
              shapeSpans[1].SetOutOfShapeSpans = tmpShapeSpansOfActRow[1].BindOffSpans;
          }

          // Past the end of the list, rows are appended. A waiting row that holds only this
          // group's shapes goes in whole and leaves the waiting list; otherwise only this group's
          // spans move to a new appended row.
          if (insertIndex >= this.srcDataRowList.Count)
          {
            if (shapeSpans.Count == waitingDataRow.ShapeSpans.Count)
            {
              waitingDataRow.IsInsertedRow = true;
              this.srcDataRowList.Add(waitingDataRow);
              ++insertIndex;
              removeRowList.Add(waitingDataRow);
              continue;
            }

            SrcAndDestDataRow newDataRow = new SrcAndDestDataRow(waitingDataRow.OriginalRowIndex) {IsInsertedRow = true, OriginalVisRowNumber = waitingDataRow.OriginalVisRowNumber, NdKeKey = (INeedleDataKeKey)waitingDataRow.NdKeKey.PhxClone(), NdKeOffsetY = (INeedleDataKeOffsetY)waitingDataRow.NdKeOffsetY.PhxClone(), NdFormModuleKey = (INeedleDataFormModuleKey)waitingDataRow.NdFormModuleKey.PhxClone(), IsCaSet = waitingDataRow.IsCaSet, CalculatedCarriageDirection = waitingDataRow.CalculatedCarriageDirection, IsVNeckStandardSituationFound = waitingDataRow.IsVNeckStandardSituationFound, IsBindOffInserted = waitingDataRow.IsBindOffInserted};
            foreach (ShapeSpanData shapeData in shapeSpans)
            {
              // A span belongs to a shape when its start lies inside the shape's area.
              foreach (BindedPatternSpan unprocessedBindedSpan in waitingDataRow.BindedPatternSpanList.Where(a => a.Span.Start >= shapeData.ShapeSpan.Item1.Start && a.Span.Start < (shapeData.ShapeSpan.Item1.Start + shapeData.ShapeSpan.Item1.Count)).ToList())
              {
                waitingDataRow.MoveSpanTo(unprocessedBindedSpan, newDataRow, false);
              }

              ShapeSpanData shapeSpanDataNew = new ShapeSpanData() {ShapeSpan = shapeData.ShapeSpan, IsMasterLeft = shapeData.IsMasterLeft, IsMasterRight = shapeData.IsMasterRight, TmpSubFabricPieceNumber = shapeData.TmpSubFabricPieceNumber};
              newDataRow.ShapeSpans.Add(shapeSpanDataNew);
            }

            this.srcDataRowList.Add(newDataRow);
            ++insertIndex;
          }
          else
          {
            // Only rows after the current one are searched for the same original row.
            SrcAndDestDataRow existingDataRow = this.srcDataRowList.Skip(currentIndex + 1).ToList().FirstOrDefault(a => a.OriginalRowIndex == waitingDataRow.OriginalRowIndex);
            Boolean      isNewRow          = false;
            if (existingDataRow == null)
            {
              existingDataRow = new SrcAndDestDataRow(waitingDataRow.OriginalRowIndex) {IsInsertedRow = true, OriginalVisRowNumber = waitingDataRow.OriginalVisRowNumber, NdKeKey = (INeedleDataKeKey)waitingDataRow.NdKeKey.PhxClone(), NdKeOffsetY = (INeedleDataKeOffsetY)waitingDataRow.NdKeOffsetY.PhxClone(), NdFormModuleKey = (INeedleDataFormModuleKey)waitingDataRow.NdFormModuleKey.PhxClone(), IsCaSet = waitingDataRow.IsCaSet, CalculatedCarriageDirection = waitingDataRow.CalculatedCarriageDirection, IsVNeckStandardSituationFound = waitingDataRow.IsVNeckStandardSituationFound, IsBindOffInserted = waitingDataRow.IsBindOffInserted};
              isNewRow                    = true;
            }

            foreach (ShapeSpanData shapeData in shapeSpans)
            {
              foreach (BindedPatternSpan unprocessedBindedSpan in waitingDataRow.BindedPatternSpanList.Where(a => a.Span.Start >= shapeData.ShapeSpan.Item1.Start && a.Span.Start < (shapeData.ShapeSpan.Item1.Start + shapeData.ShapeSpan.Item1.Count)).ToList())
              {
                waitingDataRow.MoveSpanTo(unprocessedBindedSpan, existingDataRow, false);
              }

              ShapeSpanData shapeSpanDataNew = new ShapeSpanData() {ShapeSpan = shapeData.ShapeSpan, IsMasterLeft = shapeData.IsMasterLeft, IsMasterRight = shapeData.IsMasterRight, SetOutOfShapeSpans = shapeData.SetOutOfShapeSpans, TmpSubFabricPieceNumber = shapeData.TmpSubFabricPieceNumber};
              existingDataRow.ShapeSpans.Add(shapeSpanDataNew);
            }

            if (isNewRow)
            {
              this.srcDataRowList.Insert(insertIndex, existingDataRow);
              ++insertIndex;
            }
          }

          // Emptied waiting rows are collected and removed after the loop, because the collection
          // is being enumerated.
          if (!waitingDataRow.BindedPatternSpanList.Any())
            removeRowList.Add(waitingDataRow);
        }
      }

      foreach (SrcAndDestDataRow removeRow in removeRowList)
      {
        waitingDataRowList.Remove(removeRow);
      }
    }

    /// <summary>
    /// Collects marked needle indices within a shape span into spans. Consecutive indices extend
    /// the open span, and a gap closes it and opens a new one, so indices 4, 5, 6 and 9 give the
    /// spans 4..6 and 9..9.
    /// </summary>
    private List<PhxSpan<Int32>> FindBindOffSpans(PhxSpan<Int32> shapeSpan, KeKey16[] ndFormModuleKeyCache, NeedleActionId[] ndNaFrontNextRowCache)
    {
      List<PhxSpan<Int32>> bindOffSpans = [ ];
      PhxSpan<Int32> actSpan     = PhxSpan<Int32>.Empty;
      for (Int32 i = shapeSpan.Start; i < (shapeSpan.Start + shapeSpan.Count); i++)
      {
        if (ndFormModuleKeyCache[i].Key != 0 && (!this.doKeepShape || ndNaFrontNextRowCache[i] == NeedleActionId.Float) && false /* this.PatternProject.ModuleCollection.GetModuleType(ndFormModuleKeyCache[i]) == ModuleTypes.FalseTubularBindOff: other version */)
        {
          if (actSpan != PhxSpan<Int32>.Empty && i > (actSpan.Start + actSpan.Count))
          {
            bindOffSpans.Add(actSpan);
            actSpan = new PhxSpan<Int32>(i, 1);
          }
          else if (actSpan == PhxSpan<Int32>.Empty)
          {
            actSpan = new PhxSpan<Int32>(i, 1);
          }
          else if (i == actSpan.Start + actSpan.Count)
          {
            actSpan.Count++;
          }
        }
      }

      // The span still open after the loop is added last.
      if (actSpan != PhxSpan<Int32>.Empty)
        bindOffSpans.Add(actSpan);

      return bindOffSpans;
    }
  }
}
