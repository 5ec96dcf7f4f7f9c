namespace Phx.Components.Technic
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  using Business;

  using Data;
  using Data.PatternData;
  using Data.PatternData.KnittingElements;
  using Data.PatternData.Machine;
  using Data.PatternData.State;
  using Data.PatternData.Tables;


  using Extensions;

  using Infrastructure;

  using Messages;

  /// <summary>
  /// Binding-Off process unit.
  /// </summary>
  public partial class ProcessUnitBindingOff : ProcessUnitTechnicBase, IProcessUnitBindingOff
  {

    #region fields
    /// <summary>
    /// The referenced YC.
    /// </summary>
    private ITableRefYc tableYcRef;

    /// <summary>
    /// The KE for region dependency (is different to KE 'start' table entry)
    /// </summary>
    private Dictionary<KeKey16, IRegionizedModuleData> dictKeRegionDatasLocal;

    /// <summary>
    /// The table plating
    /// </summary>
    private ITableRefPlatingColor tablePlating;

    /// <summary>
    /// The table plating yc
    /// </summary>
    private ITableRefPlatingYarnCarrier tablePlatingYc;

    /// <summary>
    /// The table color
    /// </summary>
    private ITableRefColor tableColor;

    /// <summary>
    /// The technic color mapper
    /// </summary>
    private TechnicColorMapper technicColorMapper;

    /// <summary>
    /// Flag: There is more than one PIECE
    /// </summary>
    private bool hasMoreFabricNumbers;

    /// <summary>
    /// Flag: Is PR Sort Rows performed
    /// </summary>
    private bool isPUSortRowsPerformed;

    /// <summary>
    /// The machine data.
    /// </summary>
    private IMachineData machineData;

    /// <summary>
    /// The shared methods.
    /// </summary>
    private IProcessUnitSharedMethods sharedMethods;

    /// <summary>
    /// The ke insert.
    /// </summary>
    private IKEInsert keInsert;

    /// <summary>
    /// The ke regionized binding off.
    /// </summary>
    private IRegionizedModuleData keRegionizedBindingOff;

    /// <summary>
    /// The act ke tile.
    /// </summary>
    private KeTile actKeTile;

    /// <summary>
    /// The minimum width of the act ke tile.
    /// </summary>
    private int actKeTileMinWidth;

    /// <summary>
    /// The inside spans.
    /// </summary>
    private IEnumerable<PhxSpan<int>> actInsideSpans;

    /// <summary>
    /// The length mark range start.
    /// </summary>
    private int lengthMarkRangeStart;

    /// <summary>
    /// The act range information.
    /// </summary>
    private RangeInfo actRangeInfo;

    /// <summary>
    /// The first act range info reference row index.
    /// </summary>
    private int? firstActRangeInfoReferenceRowIndex;

    /// <summary>
    /// The act range info reference row index.
    /// </summary>
    private int actRangeInfoReferenceRowIndex;

    /// <summary>
    /// The act range info reference row id.
    /// </summary>
    private uint actRangeInfoReferenceRowId;
    /// <summary>
    /// The first range information done.
    /// </summary>
    private bool firstRangeInfoDone;

    /// <summary>
    /// The is insert not mark rows below ref row.
    /// </summary>
    private bool isInsertNotMarkRowsBelowRefRow;

    /// <summary>
    /// The is mark range found
    /// </summary>
    private bool isMarkRangesFound;

    /// <summary>
    /// The shape range list state.
    /// </summary>
    private IEnumerable<ShapeRangeInfo> shapeRangeListState;

    /// <summary>
    /// Fast binding off.
    /// </summary>
    private bool isFastBindingOff;

    /// <summary>
    /// Max Rack first and second bed.
    /// </summary>
    private sbyte maxRacking;

    /// <summary>
    /// The absolute racking.
    /// </summary>
    private sbyte actAbsoluteRacking;

    /// <summary>
    /// The machine type kind.
    /// </summary>
    private McTypeKind mcTypeKind;

    /// <summary>
    /// The has KE additional NB.
    /// </summary>
    private bool hasKeAdditionalNB;

    /// <summary>
    /// The direction.
    /// </summary>
    private CarriageDirection direction;

    /// <summary>
    /// The default CD stitch length.
    /// </summary>
    private Key16? defaultCdStitchLengthFront;

    /// <summary>
    /// The default CD stitch length.
    /// </summary>
    private Key16? defaultCdStitchLengthRear;

    /// <summary>
    /// Any bind off's inserted.
    /// </summary>
    private bool isAnyBindOffInserted;

    /// <summary>
    /// The is the reference row of a bind off with range marks.
    /// </summary>
    private bool isRefRowOfBindOffWithRangeMarks;

    /// <summary>
    /// List of RowIds, the stitch length code of which has already been evaluated.
    /// </summary>
    private List<uint> stitchLengthEvaluatedRowId;

    #endregion

    /// <summary>
    /// Gets technic action abbreviation.
    /// </summary>
    public override string UnitAbbreviation => EvidenceMessageKind.BIO.ToString();

    /// <summary>Starts the whole process unit.</summary>
    public override void Start()
    {
      // Runs over every row of the technic state; with zero rows the upper bound is -1.
      this.Start(0, this.State.NrOfRows - 1);
    }

    /// <summary>
    /// Starts the process unit.
    /// </summary>
    /// <param name="fromRowIndex">From row index.</param>
    /// <param name="toRowIndex">To row index.</param>
    public void Start(int fromRowIndex, int toRowIndex)
    {
      // Messages from an earlier run are cleared first so that each run only reports its own
      // binding-off findings.
      this.ClearMessages();
      this.messagesBindingOff.Clear();
      this.tableYcRef = this.Order.TableYc;
      this.tablePlating = this.Order.PatternProject.TablePlatingColor;
      this.tablePlatingYc = this.Order.TablePlatingYarnCarrier;
      this.keInsert = DependencyInjectionFactory.GetInstance<IKEInsert>();
      this.keInsert.IsTechnicMode = true;
      this.keInsert.IsAutoCorrectionSourceRowAndNeedle = true;
      this.sharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
      this.sharedMethods.State = this.State;
      this.tableColor = this.State.PatternProject.TableColor;
      this.technicColorMapper = new TechnicColorMapper(this.tableColor);
      // The checks below run in order and later matches overwrite earlier ones, so a machine with
      // more than two beds that is divisible or racks its additional rear bed ends up as type r or
      // t even if it also has a second stitch length or autarc carriers.
      this.mcTypeKind = McTypeKind.unspecific;
      this.machineData = this.State.FindMachineData();
      if (this.machineData != null)
      {
        if (this.machineData.Attrib.System.IsSecondStitchLength)
        {
          this.mcTypeKind = McTypeKind.mcType_s;
        }

        if (this.machineData.Attrib.SupportedYc.IsYcTypeAutarc)
        {
          this.mcTypeKind = McTypeKind.mcType_a;
        }

        if (this.machineData.Attrib.NeedleBed.Count > 2)
        {
          if (this.machineData.Attrib.NeedleBed.IsAdditionalBedDivisible)
          {
            this.mcTypeKind = McTypeKind.mcType_r;
          }
          else if (this.machineData.Attrib.NeedleBed.MaxRackAdditionalBedRear > 0)
          {
            this.mcTypeKind = McTypeKind.mcType_t;
          }
        }
      }

      // Evaluate if one of the PUsortRows exists in order to check, if BindOff positions must be recalculated due to other Actions inserted before.
      // Reason: PR changes locations of the the RowIndexes that shall be selected and thus MUST be evaluated first.
      if (this.State.MetaData.GetCustomMetaData("IsPUSortRowsPerformed") != null)
      {
        this.isPUSortRowsPerformed = true;
      }

      this.bindingOffRanges = this.sharedMethods.GetBindingOffRanges();

      // Without marked binding-off ranges nothing is changed and no messages are produced.
      if (0 == this.bindingOffRanges.Count)
      {
        return;
      }

      // detect a partial intersection
      var withError = this.bindingOffRanges.Where(range => true /* other version: range.ErrorCode != RangeInfo.BindingOffErrorCode.NoKnittingFoundAtShapeBorder */ && range.Row.MetaData.GetCustomMetaData("IsBindOffInserted") == null).ToList();
      // Error ranges are only reported after a sort-rows pass, and ranges whose row already
      // carries the "IsBindOffInserted" mark are left out so that an earlier insertion is not
      // reported again.
      if (withError.Count != 0 && this.isPUSortRowsPerformed)
      {
        var rangeGroup = withError.GroupBy(range => range.ErrorCode);
        bool returnAfterError = false;

        // error group: by error code
        foreach (var error in rangeGroup)
        {
          // This case never occurs here because the filter above already removes this code; the
          // check only keeps the loop consistent.
          if (false /* other version: error.Key == RangeInfo.BindingOffErrorCode.NoKnittingFoundAtShapeBorder */)
          {
            continue;
          }

          // The message position is taken from the first range of the group, while every range in
          // the group adds its own search rectangle.
          var posErr = State.GetPositionIdsAtIndex(error.First().FromNeedleOrg, error.First().Row.RowIndex);

          List<string> searches = new();
          foreach (var range in error)
          {
            // split error messages by rects
            var posFrom = State.GetPositionIdsAtIndex(range.FromNeedleOrg, range.Row.RowIndex);
            var posTo = State.GetPositionIdsAtIndex(range.ToNeedleOrg, range.Row.RowIndex);
            searches.Add(searchSyntaxGenerator.SearchRectangleById(posFrom.X, posFrom.Y, posTo.X, posTo.Y));
          }

          switch (error.Key)
          {
            // Undefined errors stop the whole run, but only after every error group has added its
            // messages.
            case RangeInfo.BindingOffErrorCode.Undefined:
              returnAfterError = true; // continue with error messages before diagnosis
              break;
            case RangeInfo.BindingOffErrorCode.NoKnittingFound:
              this.AddMessageBindingOff(new BIO_MissingKnittingActionsMessage(this.State, searches, posErr)); // inform about missing knitting actions
              break;
            default:
              // Any other error code has no message mapping and aborts with an exception.
              throw new ArgumentOutOfRangeException();
          }
        }

        if (returnAfterError)
        {
          return;
        }
      }

      if (!this.sharedMethods.GetKnittingElementsFromBindingOffRanges(this.bindingOffRanges, out this.dictKeRegionDatasLocal, true))
      {
        return;
      }

      // Any knitting element with a negative version is treated as invalidated and stops the run
      // before anything is inserted.
      IRegionizedModuleData keInvalidated =
        this.dictKeRegionDatasLocal.Select(d => d.Value)
          .FirstOrDefault(i => i.MetaData.ValidOfVersion < 0);

      if (keInvalidated != null)
      {
        this.AddMessageBindingOff(new BIO_InvalidKnittingElementMessage(keInvalidated.MetaData.Name, null));
        return;
      }

      // Only elements with a version of exactly -1 are caught here, and only those referenced by a
      // binding-off range.
      var badKeWithShapeBorder =
        this.bindingOffRanges.Where(
            i => this.dictKeRegionDatasLocal.TryGetValue(
                i.KeKey,
                out IRegionizedModuleData keWithShapeBorder) && keWithShapeBorder?.MetaData.ValidOfVersion == -1)
          .ToList();

      if (badKeWithShapeBorder.Count != 0)
      {
        this.dictKeRegionDatasLocal.TryGetValue(badKeWithShapeBorder.First().KeKey, out IRegionizedModuleData value);

        if (value != null)
        {
          this.AddMessageBindingOff(new BIO_KeNotValidMessage(value.MetaData.Name, null));
        }

        return;
      }

      foreach (RangeInfo range in bindingOffRanges)
      {
        if (range.IsValid)
        {
          // After a sort-rows pass a row that already holds an inserted binding-off is dropped, so
          // the same range is not inserted twice.
          if (this.isPUSortRowsPerformed && range.Row.MetaData.GetCustomMetaData("IsBindOffInserted") != null)
          {
            range.IsValid = false;
          }
          else if (range.IsLeftSideAtShapeBorder == range.IsRightSideAtShapeBorder)
          {
            range.BindOffDirection = GetCarriageDirection(range.Row, range.FromNeedle, range.ToNeedle, range.Ycolors);
          }
          else if (range.IsLeftSideAtShapeBorder)
          {
            range.BindOffDirection = CarriageDirection.RightToLeft;
          }
          else if (range.IsRightSideAtShapeBorder)
          {
            range.BindOffDirection = CarriageDirection.LeftToRight;
          }
        }
      }

      // Ranges that are invalid or still have no direction are removed, so every range after this
      // point has a direction.
      this.bindingOffRanges.RemoveAll(range => !range.IsValid || null == range.BindOffDirection);

      if (this.bindingOffRanges.Count == 0)
      {
        return;
      }

      // The distinct piece numbers in ascending order, for example ranges on pieces 3, 1, 3 give
      // [1, 3].
      var pieceNumbes = this.bindingOffRanges.Select(i => i.MultiPieceNumber).Distinct().OrderBy(i => i).ToList();

      // check if there is more than one piece
      this.hasMoreFabricNumbers = this.bindingOffRanges.Any(i => i.MultiPieceNumber > 1);

      foreach (KeyValuePair<KeKey16, IRegionizedModuleData> region in this.dictKeRegionDatasLocal)
      {
        // all of the fabric numbers (in case of no PIECE, only one)
        List<(byte fabricNo, IRegionizedModuleData Yc)> dictFabricKey = new() { (1, region.Value) };

        // Piece 1 always uses the original element; every other piece gets its own clone, so
        // changing its technic colors leaves the shared element untouched.
        if (this.hasMoreFabricNumbers)
        {
          // make other YC-tables for other PIECES
          foreach (byte pieceNumber in pieceNumbes)
          {
            if (pieceNumber != 1)
            {
              dictFabricKey.Add((pieceNumber, (IRegionizedModuleData)((IPhxCloneable<IModuleData>)region.Value).PhxClone()));
            }
          }

          foreach (var yc in dictFabricKey)
          {
            this.ChangeTechnicColor(yc.fabricNo, yc.Yc);
          }
        }

        // Every region gets an entry, even when there is only one piece.
        this.dictKeRegionDatasFabricNumberLocal.Add(region.Key, dictFabricKey);
      }

      if (!this.AdjustShapeBorder())
      {
        return;
      }

      this.defaultCdStitchLengthFront =
        this.State.DefaultControlData.Get<IControlDataStitchLengthFront>(
            ControlDataKind.StitchLengthFront)
          .Key;

      this.defaultCdStitchLengthRear =
        this.State.DefaultControlData.Get<IControlDataStitchLengthRear>(
            ControlDataKind.StitchLengthRear)
          .Key;

      this.InsertBindingOff();

      // If nothing was inserted, carriage direction and transfers are not recalculated.
      if (!this.isAnyBindOffInserted)
      {
        return;
      }

      // Position of left YC differs from position of right YC. For this reason, check single YC positions again in order to produce an error, if bind off with two YC shall be inserted (and yield a error)
      DependencyInjectionFactory.GetInstance<IUsedFlagChecker>().DetermineUsedYcForTechnicState(this.State, this.Order.TableYc, true);

      // if there are still items in the NoTad list, produce an error.
      if (this.setYCColors.Any())
      {
        this.setYCColors.ForEach(i => this.AddMessageBindingOff(new BIO_RangeNoSuitableYCMessage(i.Key, null)));
      }

      IProcessUnitCarriageDirection carriageDirection = DependencyInjectionFactory.GetInstance<IProcessUnitCarriageDirection>();
      carriageDirection.Init(this.State);
      IProcessUnitAutomaticTransferCalculation automaticTransfer = DependencyInjectionFactory.GetInstance<IProcessUnitAutomaticTransferCalculation>();
      automaticTransfer.Init(this.State);
      int rangeToRowIndex;

      // determine range entirely for automatic transfer
      int minRowToIndex = -1, maxRowToIndex = -1;

      // für alle errechneten Ranges der automatischen Transfers
      foreach (var bindingOffRange in this.bindingOffRanges)
      {
        if (bindingOffRange.IsValid)
        {
          // Without a last update row, recalculation runs to the final row; otherwise it stops one
          // row before it.
          if (bindingOffRange.LastUpdateRow == null)
          {
            rangeToRowIndex = this.State.NrOfRows - 1;
          }
          else
          {
            rangeToRowIndex = bindingOffRange.LastUpdateRow.RowIndex - 1;
          }

          carriageDirection.Start(bindingOffRange.FirstUpdateRow.RowIndex, rangeToRowIndex);
          if (carriageDirection.Messages.Any())
          {
            foreach (EvidenceMessage message in carriageDirection.Messages)
            {
              this.AddMessageBindingOff(message);
            }

            // The first range whose carriage direction recalculation reports messages stops the
            // run, so later ranges are not recalculated.
            return;
          }

          // TAO-5399: Align with PR to reduce AdjustedKnitRow errors and recalculate section states correctly
          this.sharedMethods.BeautifyKnitRows(bindingOffRange.FirstUpdateRow.RowIndex, rangeToRowIndex, true, true);

          var visLis = this.keInsert.GetVisRowRange(this.State, bindingOffRange.FirstUpdateRow.RowId, RowDataType.TechnicRowType, out int visRowToIndex)?.ToList();
          // Transfer calculation starts at the first row of the visual row group when one exists,
          // and one row earlier so that the row before the change is included. For example, a
          // group starting at index 12 gives start 11.
          int? gap = visLis?.FirstOrDefault()?.RowIndex;
          int automaticTransferCalculationStartIndex = gap ?? bindingOffRange.FirstUpdateRow.RowIndex;
          automaticTransferCalculationStartIndex--;

          // TAO-5399: If physically inserted ker row has a wrong Index >= 0, do NOT run Automatic Transfers.

          if (0 <= automaticTransferCalculationStartIndex && 0 <= visRowToIndex)
          {
            // Old deliver technic is removed before automatic transfers are recalculated over the
            // same span.
            this.DeleteDeliverTechnic(automaticTransferCalculationStartIndex, visRowToIndex);

            automaticTransfer.Start(automaticTransferCalculationStartIndex, visRowToIndex);

            // Tracks the smallest start and the largest end over all ranges; -1 means no range has
            // been processed yet.
            if (-1 == minRowToIndex || automaticTransferCalculationStartIndex < minRowToIndex)
            {
              minRowToIndex = automaticTransferCalculationStartIndex;
            }

            if (maxRowToIndex < visRowToIndex)
            {
              maxRowToIndex = visRowToIndex;
            }
          }
        }
      }

      // Iterate through YSS/YGS pairs
      foreach (var range2YC in bindingOffRanges2Yc)
      {
        if (range2YC.rangeLeft.LastUpdateRow == null)
        {
          rangeToRowIndex = this.State.NrOfRows - 1;
        }
        else
        {
          rangeToRowIndex = range2YC.rangeLeft.LastUpdateRow.RowIndex - 1;
        }

        carriageDirection.Start(range2YC.rangeLeft.FirstUpdateRow.RowIndex, rangeToRowIndex);
        if (carriageDirection.Messages.Any())
        {
          foreach (EvidenceMessage message in carriageDirection.Messages)
          {
            this.AddMessageBindingOff(message);
          }

          return;
        }

        // TAO-5399: Align with PR to reduce AdjustedKnitRow errors and recalculate section states correctly
        this.sharedMethods.BeautifyKnitRows(range2YC.rangeLeft.FirstUpdateRow.RowIndex, rangeToRowIndex, true, true);

        // IsInsertAutomaticTransferRequired is true from FirstUpdatedRow to last updated row by default, but if we inserted a start element, also run transfers from the corresponding shape border
        var visLis = this.keInsert.GetVisRowRange(this.State, range2YC.rangeLeft.FirstUpdateRow.RowId, RowDataType.TechnicRowType, out int visRowToIndex)?.ToList();
        var gap = visLis?.FirstOrDefault()?.RowIndex;
        var automaticTransferCalculationStartIndex = gap ?? range2YC.rangeLeft.FirstUpdateRow.RowIndex;
        automaticTransferCalculationStartIndex--;
        if (0 <= automaticTransferCalculationStartIndex && 0 <= visRowToIndex)
        {
          this.DeleteDeliverTechnic(automaticTransferCalculationStartIndex, visRowToIndex);

          automaticTransfer.Start(automaticTransferCalculationStartIndex, visRowToIndex);

          if (-1 == minRowToIndex || automaticTransferCalculationStartIndex < minRowToIndex)
          {
            minRowToIndex = automaticTransferCalculationStartIndex;
          }

          if (maxRowToIndex < visRowToIndex)
          {
            maxRowToIndex = visRowToIndex;
          }
        }
      }

      // When no transfer run has happened, the yarn carrier ranges are not recomputed.
      if (0 > minRowToIndex || 0 > maxRowToIndex)
      {
        return;
      }

      // delete automatic transfers when insert binding off position at racking or transfers to complete past transfers with racking.
      var visRowNumber = this.State.GetRowByIndex(maxRowToIndex).VisualRowNumber;
      // The span is widened by three visual rows so that transfers changed past the last range,
      // for example through racking, are covered.
      visRowNumber += 3;

      // get last row index for automatic transfers
      _ = this.keInsert.GetVisRowRange(this.State, visRowNumber, RowDataType.TechnicRowType, out maxRowToIndex);
      // When the widened visual row lies past the end, the last row of the state is used instead.
      maxRowToIndex = -1 == maxRowToIndex ? this.State.NrOfRows - 1 : maxRowToIndex;

      this.sharedMethods.ComputeYcRangesOfRows(minRowToIndex, maxRowToIndex, false);
    }

  }
}
