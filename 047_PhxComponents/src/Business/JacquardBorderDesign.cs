/*
 * Fills the offset between a jacquard range on one row and a range with the same colors on the
 * next row with jacquard, shortened at its outer end by a step width, so the edges form steps
 * along the carriage direction. Process runs a fixed pipeline over the rows that hold jacquard,
 * either all of them or only those inside the selection. It orders each row's jacquard colors,
 * cuts rows into runs of equal jacquard key, assigns alternating carriage directions, chains
 * adjacent runs with equal colors and derives insert ranges between neighbouring rows. The insert
 * ranges are split by what currently lies on their needles, linked to overlapping ranges on the
 * same row and drawn through an ICreateDesignJacquard, which gets a new jacquard table item when
 * the chosen one lacks colors or does not use automatic colors. Every intermediate result lives in
 * an instance field that later steps read, so the steps only work in the order Process calls them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Business.Messages;
using Phx.Extensions;

namespace Phx.Components.Business
{
  /// <summary>
  /// Holds all working data in instance fields that Process clears or rebuilds at the start of each
  /// call, so every run starts from empty lists.
  /// </summary>
  internal class JacquardBorderDesign : IJacquardBorderDesign
  {
    #region Properties

    /// <summary>
    /// Static, so all instances share it. Process sets its level to Off before any traced step, so
    /// the diagnostic blocks guarded by it are skipped during a run.
    /// </summary>
    internal static readonly TraceSwitch TraceSwitch = new TraceSwitch("JacquardBorderDesign.TraceSwitch", string.Empty);

    #endregion Properties

    #region IJacquardBorderDesign Members

    /// <summary>
    /// When true, rows whose carriage direction is automatic get the computed alternating direction
    /// written back into the pattern. When false, the direction is only used inside this run.
    /// </summary>
    public bool DoSetCarriageDirection { get; set; }
    /// <summary>
    /// Direction given to the first row of every selected row range. FindJacquardInsertRange also
    /// uses it in place of the row direction when a row's direction is automatic.
    /// </summary>
    public CarriageDirection StartCarriageDirection { get; set; }
    /// <summary>
    /// Pattern that is searched and changed. It must be set before Process, which reads rows,
    /// columns, selection, messages and the jacquard table from it.
    /// </summary>
    public IDesignStateData StateData { get; set; }
    /// <summary>
    /// Needles left uncovered at the outer end of a left-side insert. The insert starts this many
    /// needles to the right of the wider range's start.
    /// </summary>
    public int StepWidthLeft { get; set; }
    /// <summary>
    /// Needles taken off the outer end of a right-side insert. For example, a wider range ending at
    /// 30 with a width of 2 gives an insert ending at 28.
    /// </summary>
    public int StepWidthRight { get; set; }
    /// <summary>
    /// Restricts both the rows searched and the insert ranges to the selection. If it is set and
    /// nothing is selected, Process stops with a message.
    /// </summary>
    public bool UseSelection { get; set; }

    /// <summary>
    /// Returns false when the selection is required but empty, when no row in the search area holds
    /// jacquard, or when no insert range results; in that last case it publishes nothing. Otherwise
    /// it draws every insert range and returns true only when no message was raised.
    /// </summary>
    public bool Process()
    {
      // Because this runs before every traced step, raising the switch level from outside has no
      // effect on a run.
      TraceSwitch.Level = TraceLevel.Off;

      // The working lists are emptied first, so results of an earlier call never mix into this
      // one. combinedJacquardRanges and carriageDirections are cleared by the methods that fill
      // them.
      this.messages.Clear();
      this.selectedRanges.Clear();
      this.jacquardRanges.Clear();
      this.insertRanges.Clear();
      this.sortedJacquardColorsOfRows.Clear();
      // With UseSelection set but nothing selected, the run ends here and the no-selection message
      // is published to StateData.
      if (UseSelection && !StateData.IsSelected)
      {
        this.messages.Add(new JBD_NoSelectionInPatternMessage(null));
        PublishMessages();
        return false;
      }

      ComputeSelection(UseSelection);
      // ComputeSelection only adds ranges of rows that hold jacquard, so an empty list means no
      // jacquard in the search area.
      if (this.selectedRanges == null || !this.selectedRanges.Any())
      {
        this.messages.Add(new JBD_NoJacquardInSearchAreaMessage());
        PublishMessages();
        return false;
      }

      // The blocks guarded by TraceSwitch only build local text and change Debug indentation. None
      // of them changes data that the pipeline uses.
      if (TraceSwitch.Level > TraceLevel.Off)
      {
        Debug.IndentLevel++;
        for (int index = 0; index < this.selectedRanges.Count; index++)
        {
          var actRange = this.selectedRanges[index];
        }
        Debug.IndentLevel--;
      }

      // The color order of every searched row is fixed before any range is read, because
      // InsertJacquardToRange later looks up sortedJacquardColorsOfRows for each insert row and
      // extends that list in place.
      foreach (var actRange in selectedRanges)
      {
        for (int rowIndex = actRange.FromRowIndex; rowIndex <= actRange.ToRowIndex; rowIndex++)
        {
          DetermineOrderdJacquardColorsOfRow(rowIndex);
        }
      }

      if (TraceSwitch.Level > TraceLevel.Off && this.sortedJacquardColorsOfRows.Any())
      {
        Debug.IndentLevel++;
        foreach (var jacAndColors in this.sortedJacquardColorsOfRows)
        {
          if (jacAndColors.Value.Any())
          {
            string jacColorsOfRowText = $"RowIndex:{jacAndColors.Key,3}  ";
            jacColorsOfRowText += "   colors: ";
            jacAndColors.Value.ForEach(_color => jacColorsOfRowText += _color.ToString() + ", ");
          }
        }
        Debug.IndentLevel--;
      }

      // Each row of each selected range is cut into runs of equal jacquard key. The runs are
      // appended to jacquardRanges in row order.
      foreach (var actRange in selectedRanges)
      {
        for (int rowIndex = actRange.FromRowIndex; rowIndex <= actRange.ToRowIndex; rowIndex++)
        {
          ComputeJacquardRangesOfRow(rowIndex);
        }
      }

      if (TraceSwitch.Level > TraceLevel.Off && this.jacquardRanges.Any())
      {
        Debug.IndentLevel++;
        int actRowIndex = this.jacquardRanges[0].Row.RowIndex;
        for (int index = 0; index < this.jacquardRanges.Count; index++)
        {
          var jacInfo = this.jacquardRanges[index];
          if (actRowIndex != jacInfo.Row.RowIndex)
          {
            actRowIndex = jacInfo.Row.RowIndex;
          }
          string jacRangeText = $"#{index,3} RowIndex:{jacInfo.Row.RowIndex,3}  POSITION: index={jacInfo.PositionIndex} From={jacInfo.PositionFrom,3} To={jacInfo.PositionTo,3}  JacquardKey={jacInfo.JacquardKey} LeftNB={jacInfo.JacquardKeyLeftNeighbor,2} RightNB={jacInfo.JacquardKeyRigthNeighbor,2}";
          jacRangeText += "   colors: ";
          jacInfo.Colors.ForEach(_color => jacRangeText += _color.Key.ToString() + ", ");
        }
        Debug.IndentLevel--;
      }

      // Carriage directions must exist before the insert search, which looks up carriageDirections
      // for the row of every range.
      CalculateAndSetCarriageDirection(this.StartCarriageDirection, this.DoSetCarriageDirection);
      // Assigned ahead of CombineJacquardRangesWithSameColors because
      // HasSameKnittingElementAndPictureSide reads this field. Both insert searches and
      // InsertJacquardToRange also index into it.
      this.tableJacquard = StateData.PatternProject.TableJacquard;

      // Adjacent runs of one row with identical color sequences are chained, so the next row is
      // compared against the whole chain rather than against each single run.
      CombineJacquardRangesWithSameColors();
      if (TraceSwitch.Level > TraceLevel.Off && this.combinedJacquardRanges.Any())
      {
        Debug.IndentLevel++;
        int actRowIndex = this.combinedJacquardRanges[0].Row.RowIndex;
        for (int index = 0; index < this.combinedJacquardRanges.Count; index++)
        {
          var jacInfo = this.combinedJacquardRanges[index];
          if (actRowIndex != jacInfo.Row.RowIndex)
          {
            actRowIndex = jacInfo.Row.RowIndex;
          }
          string jacRangeText = $"#{index,3} RowIndex:{jacInfo.Row.RowIndex,3}  POSITION: From={jacInfo.PositionFrom,3} To={jacInfo.PositionTo,3}  LeftNB={jacInfo.JacquardKeyLeftNeighbor,2} RightNB={jacInfo.JacquardKeyRightNeighbor,2}";
          jacRangeText += "  jacquards: ";
          foreach (var jacKeys in jacInfo.JacquardKeys)
          {
            jacRangeText += jacKeys.Key.ToString() + ", ";
          }
          jacRangeText += "  colors: ";
          jacInfo.Colors.ForEach(_color => jacRangeText += _color.Key.ToString() + ", ");
        }
        Debug.IndentLevel--;
      }

      // Each combined range is compared with the combined ranges of the next row. Every matching
      // offset adds one or more pieces to insertRanges.
      foreach (var foundJacRange in combinedJacquardRanges)
      {
        FindJacquardInsertRange(foundJacRange);
      }
      // No offset between matching ranges was found, or each was trimmed to nothing, so nothing is
      // drawn and no messages are published.
      if (!this.insertRanges.Any())
      {
        return false;
      }
      if (TraceSwitch.Level > TraceLevel.Off)
      {
        Debug.IndentLevel++;
        int actIndentRowIndex = this.insertRanges[0].Row.RowIndex;
        for (int index = 0; index < this.insertRanges.Count; index++)
        {
          var aa = this.insertRanges[index];
          if (actIndentRowIndex != aa.Row.RowIndex)
          {
            actIndentRowIndex = aa.Row.RowIndex;
          }

          string insertRangeText = $"#{index,3} RowIndex:{aa.Row.RowIndex,3}  InsertPOSITION: From={aa.InsertPositionFrom,3} To={aa.InsertPositionTo,3}  JacquardKey={aa.JacquardKey,2}  JacquardKeyAtInsertRange={aa.JacquardKeyAtInsertRange,2}  IsLeft={aa.IsLeft,5}  ";
          insertRangeText += "  colors: ";
          aa.Colors.ForEach(_color => insertRangeText += _color.Key.ToString() + ", ");
        }
        Debug.IndentLevel--;
      }

      // Insert ranges are grouped by row index because only ranges on the same row can share
      // needles.
      var insertRangesSortedByRow = insertRanges.GroupBy(a => a.Row.RowIndex);
      foreach (var insertRangesOnSameRow in insertRangesSortedByRow)
      {
        // For each piece, the other pieces of its row that start inside it, end inside it or
        // enclose it are stored in its OverlappingInsertRangeInfos. InsertJacquardToRange later
        // adds the colors of every overlapping piece's jacquard to the colors it draws.
        foreach (var info in insertRangesOnSameRow)
        {
          // all other info 
          var infosToCheckForOverlapping = insertRangesOnSameRow.Where(a => a != info
                                                                            // temp info starts inside an(other) info
                                                                            && (a.InsertPositionFrom >= info.InsertPositionFrom && a.InsertPositionFrom <= info.InsertPositionTo)
                                                                            // temp info ends inside an(other) info
                                                                            || (a.InsertPositionTo <= info.InsertPositionTo && a.InsertPositionTo >= info.InsertPositionFrom)
                                                                            // temp info is larger than an(other) info 
                                                                            || (a.InsertPositionFrom < info.InsertPositionFrom && a.InsertPositionTo > info.InsertPositionTo))
                                                           .ToList();
          // The piece itself passes the "ends inside" test, so it is removed from its own overlap
          // list here.
          infosToCheckForOverlapping.Remove(info);

          // infosToCheckForOverlap does contain overlappingcandiates
          info.OverlappingInsertRangeInfos.AddRange(infosToCheckForOverlapping);
        }
      }
      if (TraceSwitch.Level > TraceLevel.Off)
      {
        Debug.IndentLevel++;
        foreach (var insertInfo in insertRanges)
        {
          int actIndex = this.insertRanges.IndexOf(insertInfo);
          if (insertInfo.OverlappingInsertRangeInfos.Any())
          {
            string overlappText = $"+ Overlaps of #{actIndex}: ";
            foreach (var overlapp in insertInfo.OverlappingInsertRangeInfos)
            {
              int overlappIndex = this.insertRanges.IndexOf(overlapp);
              if (actIndex != overlappIndex)
              {
                overlappText += $" #{overlappIndex}  ";
              }
            }
          }
        }
        Debug.IndentLevel--;
      }

      // The drawer is resolved and initialised with StateData only once there is something to
      // draw. Every insert range is drawn through this one instance.
      createDesignJacquard = DependencyInjectionFactory.GetInstance<ICreateDesignJacquard>();
      createDesignJacquard.Init(StateData);

      // Pieces are drawn in the order they were found. Each call can append colors to the stored
      // row color order, which later calls on the same row then see.
      foreach (var insertRangeInfo in insertRanges)
      {
        InsertJacquardToRange(insertRangeInfo);
      }

      // After drawing, the pattern's usage information is refreshed, and the user-added flags of
      // the colors are recomputed for every item in the jacquard table.
      StateData.UpdateUsedInformation();
      this.tableJacquard.ForEach(jacItem =>
      {
        this.createDesignJacquard.UpdateUserAddedInfoOfJacquardColors((ITableItemRefJacquard)jacItem);
      });

      // Messages are only added by the early exits above, so reaching this point returns true.
      // PublishMessages still runs and drops old messages that carry the filtered ShortSign.
      PublishMessages();
      return !this.messages.Any();
    }

    #endregion IJacquardBorderDesign Members

    #region Methods

    /// <summary>
    /// Carriage-direction control data per row index, filled only for rows inside selectedRanges.
    /// For automatic rows it holds the writable copy that carries the computed direction.
    /// </summary>
    private readonly Dictionary<int, IControlDataCarriageDirection> carriageDirections = new Dictionary<int, IControlDataCarriageDirection>();
    /// <summary>
    /// Per row index, the row's colors in an order taken from its jacquards' color sequences.
    /// InsertJacquardToRange appends further colors to these lists.
    /// </summary>
    private readonly Dictionary<int, List<Key16>> sortedJacquardColorsOfRows = [];
    /// <summary>
    /// Chains of adjacent same-color runs for each row, rebuilt by every
    /// CombineJacquardRangesWithSameColors call.
    /// </summary>
    private readonly List<JacquardRangeCombineInfo> combinedJacquardRanges = [];
    /// <summary>
    /// Needle spans to fill, already split by MakeInsertRanges into pieces whose current content is
    /// uniform.
    /// </summary>
    private readonly List<JacquardInsertRangeInfo> insertRanges = new List<JacquardInsertRangeInfo>();
    /// <summary>
    /// Runs of equal nonzero jacquard key over all searched rows, in row order.
    /// </summary>
    private readonly List<JacquardRangeInfo> jacquardRanges = new List<JacquardRangeInfo>();
    /// <summary>
    /// Messages of the current run, appended to StateData by PublishMessages.
    /// </summary>
    private readonly List<EvidenceMessage> messages = new List<EvidenceMessage>();
    /// <summary>
    /// Inclusive row-index ranges of consecutive rows that hold jacquard.
    /// </summary>
    private readonly List<SelectionRangeInfo> selectedRanges = new List<SelectionRangeInfo>();

    /// <summary>
    /// Assigns directions row by row and restarts at carriageDirectionStart in each selected range.
    /// Rows that are not automatic keep their own instruction but still advance the alternation.
    /// With a start of LeftToRight, rows 5 to 8 are therefore counted as L, R, L, R whichever of
    /// them are automatic.
    /// </summary>
    private void CalculateAndSetCarriageDirection(CarriageDirection carriageDirectionStart, bool doSetDataToRows)
    {
      this.carriageDirections.Clear();
      foreach (var actRange in selectedRanges)
      {
        var carriageDirection = carriageDirectionStart;
        for (int rowIndex = actRange.FromRowIndex; rowIndex <= actRange.ToRowIndex; rowIndex++)
        {
          var row = StateData.GetRowByIndex(rowIndex);
          var ctrlCDir = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
          this.carriageDirections[rowIndex] = ctrlCDir;

          if (ctrlCDir.IsAuto)
          {
            // The row's existing control data is not changed. A writable copy gets the direction
            // and replaces it in carriageDirections, and it is stored in the row too only when
            // doSetDataToRows is set.
            var newCtrlCDir = ctrlCDir.GetWriteable();
            newCtrlCDir.SetCarriageDirectionInstruction(carriageDirection);
            this.carriageDirections[rowIndex] = newCtrlCDir as IControlDataCarriageDirection;
            if (doSetDataToRows)
              row.Set(ControlDataKind.CarriageDirection, newCtrlCDir);
          }

          // prepare carriagedirection for next row
          if (carriageDirection == CarriageDirection.LeftToRight)
          {
            // Any direction other than these two is passed on unchanged to the next row.
            carriageDirection = CarriageDirection.RightToLeft;
          }
          else if (carriageDirection == CarriageDirection.RightToLeft)
          {
            carriageDirection = CarriageDirection.LeftToRight;
          }
        }
      }
    }

    /// <summary>
    /// Within each row, a run joins the first candidate chain it touches end to end; if it touches
    /// none, it starts a new chain. Grouping is by row, so runs on different rows never combine.
    /// </summary>
    private void CombineJacquardRangesWithSameColors()
    {
      this.combinedJacquardRanges.Clear();
      var jacquardRangeSortedByRow = jacquardRanges.GroupBy(a => a.Row);
      foreach (var jacRangeOfRow in jacquardRangeSortedByRow)
      {
        var actTempCombinedJacRanges = new List<JacquardRangeCombineInfo>();
        foreach (var rangeInfo in jacRangeOfRow)
        {
          // A candidate must have exactly the same color sequence, in the same order, and the same
          // knitting element and picture side as the chain's first jacquard. AddJacquardRange then
          // checks adjacency.
          var foundJacRanges = actTempCombinedJacRanges.Where(a => a.Colors.SequenceEqual(rangeInfo.Colors)
            && a.JacquardKeys.Any() && HasSameKnittingElementAndPictureSide(a.JacquardKeys.First(), rangeInfo.JacquardKey)).ToArray();
          if (!foundJacRanges.Any())
          {
            var cc = new JacquardRangeCombineInfo(rangeInfo);
            actTempCombinedJacRanges.Add(cc);
          }
          else
          {
            bool isAdded = false;
            foreach (var foundJacRange in foundJacRanges)
            {
              if (foundJacRange.AddJacquardRange(rangeInfo))
              {
                isAdded = true;
                break;
              }
            }
            // The colors match but the run touches no candidate, as with runs 0–9 and 20–29 that
            // have a different run between them, so a separate chain starts.
            if (!isAdded)
            {
              var cc = new JacquardRangeCombineInfo(rangeInfo);
              actTempCombinedJacRanges.Add(cc);
            }
          }
        }
        this.combinedJacquardRanges.AddRange(actTempCombinedJacRanges);
      }
    }

    /// <summary>
    /// Cuts the row into maximal runs of equal unflagged jacquard key and records every run with a
    /// nonzero key. For keys 0,0,3,3,5,0 the start list becomes 2,4,5. That gives runs 2–3 with key
    /// 3 and 4–4 with key 5; the run starting at 5 has key 0 and is skipped.
    /// </summary>
    private void ComputeJacquardRangesOfRow(int rowIndex)
    {
      var row = StateData.GetRowByIndex(rowIndex);
      var jacKeys = row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey);
      var list = new List<int>();
      // A nonzero key at needle 0 starts a run there. The loop below also begins at needle 0 but
      // finds no change there, so that start is never listed twice.
      Key16 lastKey = jacKeys[0].UnFlaggedKey;
      if (lastKey.Key != 0)
      {
        list.Add(0);
      }
      int index;
      for (index = 0; index < jacKeys.Length; index++)
      {
        var val = jacKeys[index].UnFlaggedKey;
        if (val.Key != lastKey.Key)
        {
          list.Add(index);
          lastKey = val;
        }
      }

      var foundJacRanges = new List<JacquardRangeInfo>();
      for (int index1 = 0; index1 < list.Count; index1++)
      {
        int from = list[index1];
        if (jacKeys[from].Key > 0)
        {
          // A run ends one needle before the next listed start. The last run extends to needle
          // NrOfNeedles − 1.
          int to = index1 < list.Count - 1 ? list[index1 + 1] - 1 : StateData.NrOfNeedles - 1;

          var jacRangeInfo = new JacquardRangeInfo();
          jacRangeInfo.PositionFrom = from;
          jacRangeInfo.PositionTo = to;
          jacRangeInfo.JacquardKey = jacKeys[from].UnFlaggedKey;
          // Colors are the color keys of the jacquard's first color sequence, in table order. This
          // is the sequence that the combining and insert steps compare.
          jacRangeInfo.Colors = StateData.PatternProject.TableJacquard[jacRangeInfo.JacquardKey].ColorSequence1Items.Select(a => a.ColorKey).ToList();
          jacRangeInfo.Row = row;
          jacRangeInfo.PositionIndex = 0;
          jacRangeInfo.JacquardKeyLeftNeighbor = new Key16(0); // none
          jacRangeInfo.JacquardKeyRigthNeighbor = new Key16(0); // none

          // At either row edge the neighbour key stays Key16(0).
          if (jacRangeInfo.PositionFrom - 1 >= 0)
          {
            jacRangeInfo.JacquardKeyLeftNeighbor = jacKeys[jacRangeInfo.PositionFrom - 1].UnFlaggedKey;
          }
          if (jacRangeInfo.PositionTo + 1 < jacKeys.Length)
          {
            jacRangeInfo.JacquardKeyRigthNeighbor = jacKeys[jacRangeInfo.PositionTo + 1].UnFlaggedKey;
          }
          foundJacRanges.Add(jacRangeInfo);
        }
      }

      // Runs are numbered 1, 2, 3 … from the left only when a row has more than one. A single run
      // keeps PositionIndex 0.
      if (foundJacRanges.Count > 1)
      {
        int jacRangeIndex = 1;
        foreach (var foundJacRange in foundJacRanges)
        {
          foundJacRange.PositionIndex = jacRangeIndex;
          jacquardRanges.Add(foundJacRange);
          jacRangeIndex++;
        }
      }
      else if (foundJacRanges.Count == 1)
      {
        jacquardRanges.Add(foundJacRanges.First());
      }
    }

    /// <summary>
    /// Collects the rows that hold jacquard in the search area and turns them into ranges of
    /// consecutive row indexes. A row is searched whole when it is selected or when selection is
    /// ignored. Otherwise only the needle window between the first and last selected column or
    /// selected needle of that row is searched.
    /// </summary>
    private void ComputeSelection(bool useSelection)
    {
      var lstSelectedRows = new List<IRowData>();
      foreach (IRowData rowData1 in StateData.Rows)
      {
        var patternDataSelection = rowData1.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection);
        if (rowData1.IsRowSelected || !useSelection)
        {
          // only search for jacquard
          var isJacFound = rowData1.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).Occurrences.Any(e => e.Key > 0);
          if (isJacFound)
          {
            lstSelectedRows.Add(rowData1);
          }
        }
        else
        {
          // With no selected column and no selected needle in this row, num1 stays int.MaxValue,
          // so the Skip below leaves nothing and the row is not picked.
          int num1 = int.MaxValue;
          int num2 = int.MinValue;
          if (StateData.Columns.Any(a => a.IsColumnSelected))
          {
            // ColumnNumber minus one is used as a needle index into the row's jacquard keys.
            num1 = Math.Min(num1, StateData.Columns.First(a => a.IsColumnSelected).ColumnNumber - 1);
            num2 = Math.Max(num2, StateData.Columns.Last(a => a.IsColumnSelected).ColumnNumber - 1);
          }
          // The row's own selected needles widen the window. For example, selected columns 11–20
          // (needles 10–19) and selected needles 15–25 give the window 10–25.
          if (patternDataSelection.Occurrences.Any(e => (e & SelectionKind.Selected) == SelectionKind.Selected))
          {
            num1 = Math.Min(num1, patternDataSelection.IndexOf(patternDataSelection.First(a => (a & SelectionKind.Selected) == SelectionKind.Selected)));
            num2 = Math.Max(num2, patternDataSelection.LastIndexOf(patternDataSelection.Last(a => (a & SelectionKind.Selected) == SelectionKind.Selected)));
          }
          int num3 = num2 - num1 + 1;
          // only search for jacquard
          var isJacFound = rowData1.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).Skip(num1).Take(num3).Any(a=>a.UnFlaggedKey.Key > Key16.Empty.Key);
          if (isJacFound)
          {
            lstSelectedRows.Add(rowData1);
          }
        }
      }
      if (!lstSelectedRows.Any())
      {
        return;
      }
      if (lstSelectedRows.Count == 1)
      {
        var selRng = new SelectionRangeInfo { FromRowIndex = lstSelectedRows.First().RowIndex, ToRowIndex = lstSelectedRows.First().RowIndex };
        selectedRanges.Add(selRng);
        return;
      }
      // Rows are cut into ranges wherever the row index jumps. Row indexes 2, 3, 4 and 7 give the
      // ranges 2–4 and 7–7.
      int firstRowIndex = lstSelectedRows.First().RowIndex;
      for (int index = 1; index < lstSelectedRows.Count; ++index)
      {
        if (lstSelectedRows[index].RowIndex != lstSelectedRows[index - 1].RowIndex + 1)
        {
          var selRng = new SelectionRangeInfo { FromRowIndex = firstRowIndex, ToRowIndex = lstSelectedRows[index - 1].RowIndex };
          selectedRanges.Add(selRng);
          firstRowIndex = lstSelectedRows[index].RowIndex;
        }
      }
      var selRng2 = new SelectionRangeInfo { FromRowIndex = firstRowIndex, ToRowIndex = lstSelectedRows.Last().RowIndex };
      selectedRanges.Add(selRng2);
    }

    /// <summary>
    /// Trims the outer end of an insert range back to the selection, and does nothing when
    /// UseSelection is off. A right-side range loses needles from InsertPositionTo, and a left-side
    /// range loses them from InsertPositionFrom, until a selected needle or selected column is met.
    /// For a right-side range 10–15 with needles 10–12 selected, To drops to 12. With nothing
    /// selected inside, the width ends at zero and callers skip the range.
    /// </summary>
    private void CorrectRangeWithSelection(JacquardInsertRangeInfo rangeInfo)
    {
      if (UseSelection)
      {
        var columns = StateData.Columns.ToList();
        // The row's needle selection is used only when some needle equals exactly Selected.
        // Otherwise only column selection can trim, and with neither the range stays as it is.
        if (rangeInfo.Row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).Occurrences.Any(e => e == SelectionKind.Selected))
        {
          var page5PatternDataSelection = rangeInfo.Row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection);
          if (!rangeInfo.IsLeft)
          {
            for (int index = rangeInfo.InsertPositionTo; index >= rangeInfo.InsertPositionFrom; index--)
            {
              if (((page5PatternDataSelection[index] & SelectionKind.Selected) == SelectionKind.Selected) || (columns[index].IsColumnSelected))
              {
                break;
              }
              rangeInfo.InsertPositionTo--;
            }
          }
          else
          {
            for (int index = rangeInfo.InsertPositionFrom; index <= rangeInfo.InsertPositionTo; index++)
            {
              if (((page5PatternDataSelection[index] & SelectionKind.Selected) == SelectionKind.Selected) || (columns[index].IsColumnSelected))
              {
                break;
              }
              rangeInfo.InsertPositionFrom++;
            }
          }
        }
        else
        {
          if (StateData.Columns.Any(a => a.IsColumnSelected))
          {
            if (!rangeInfo.IsLeft)
            {
              for (int index = rangeInfo.InsertPositionTo; index >= rangeInfo.InsertPositionFrom; index--)
              {
                if (columns[index].IsColumnSelected)
                {
                  break;
                }
                rangeInfo.InsertPositionTo--;
              }
            }
            else
            {
              for (int index = rangeInfo.InsertPositionFrom; index <= rangeInfo.InsertPositionTo; index++)
              {
                if (columns[index].IsColumnSelected)
                {
                  break;
                }
                rangeInfo.InsertPositionFrom++;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Single-run form of the search below. It compares the run with runs of the next row that
    /// carry the same jacquard key instead of chains with equal colors, and requires the two to
    /// overlap rather than merely touch. Every piece gets the run's own key.
    /// </summary>
    private void FindJacquardInsertRange(JacquardRangeInfo rangeInfo)
    {
      var carriage = this.carriageDirections[rangeInfo.Row.RowIndex].CarriageDirectionInstruction;
      if (carriage.HasValue == false)
      {
        return;
      }
      var actCarriage = carriage.Value;
      foreach (var jacRangeInfo in this.jacquardRanges)
      {
        if (jacRangeInfo.Row.RowIndex == rangeInfo.Row.RowIndex + 1 && jacRangeInfo.JacquardKey.Key == rangeInfo.JacquardKey.Key)
        {
          // For an automatic row the start direction replaces the alternated one. The replacement
          // then stays for the remaining runs of this loop.
          if (this.carriageDirections[rangeInfo.Row.RowIndex].IsAuto)
          {
            // restore steppy direction
            actCarriage = this.StartCarriageDirection;
          }
          if (actCarriage == CarriageDirection.LeftToRight)
          {
            if (jacRangeInfo.PositionTo > rangeInfo.PositionTo && jacRangeInfo.PositionFrom <= rangeInfo.PositionTo)
            {
              var insertRangeInfo = new JacquardInsertRangeInfo();
              insertRangeInfo.InsertPositionFrom = rangeInfo.PositionTo + 1;
              insertRangeInfo.InsertPositionTo = jacRangeInfo.PositionTo - this.StepWidthRight;
              insertRangeInfo.Row = rangeInfo.Row;
              insertRangeInfo.JacquardKey = rangeInfo.JacquardKey;
              insertRangeInfo.IsLeft = false;
              CorrectRangeWithSelection(insertRangeInfo);

              if (insertRangeInfo.InsertPositionTo - insertRangeInfo.InsertPositionFrom + 1 > 0)
                this.insertRanges.AddRange(MakeInsertRanges(insertRangeInfo));
            }
            else if (jacRangeInfo.PositionTo < rangeInfo.PositionTo && jacRangeInfo.PositionTo >= rangeInfo.PositionFrom)
            {
              var insertRangeInfo = new JacquardInsertRangeInfo();
              insertRangeInfo.InsertPositionFrom = jacRangeInfo.PositionTo + 1;
              insertRangeInfo.InsertPositionTo = rangeInfo.PositionTo - this.StepWidthRight;
              insertRangeInfo.Row = jacRangeInfo.Row;
              insertRangeInfo.JacquardKey = rangeInfo.JacquardKey;
              insertRangeInfo.IsLeft = false;
              CorrectRangeWithSelection(insertRangeInfo);

              if (insertRangeInfo.InsertPositionTo - insertRangeInfo.InsertPositionFrom + 1 > 0)
                this.insertRanges.AddRange(MakeInsertRanges(insertRangeInfo));
            }
          }
          else if (actCarriage == CarriageDirection.RightToLeft)
          {
            if (jacRangeInfo.PositionFrom < rangeInfo.PositionFrom && jacRangeInfo.PositionTo >= rangeInfo.PositionFrom)
            {
              var insertRangeInfo = new JacquardInsertRangeInfo();
              insertRangeInfo.InsertPositionFrom = jacRangeInfo.PositionFrom + this.StepWidthLeft;
              int numberOfInsertPositions = rangeInfo.PositionFrom - insertRangeInfo.InsertPositionFrom;
              insertRangeInfo.InsertPositionTo = insertRangeInfo.InsertPositionFrom + numberOfInsertPositions - 1;
              insertRangeInfo.Row = rangeInfo.Row;
              insertRangeInfo.JacquardKey = rangeInfo.JacquardKey;
              insertRangeInfo.IsLeft = true;
              CorrectRangeWithSelection(insertRangeInfo);

              if (insertRangeInfo.InsertPositionTo - insertRangeInfo.InsertPositionFrom + 1 > 0)
                this.insertRanges.AddRange(MakeInsertRanges(insertRangeInfo));
            }
            else if (jacRangeInfo.PositionFrom > rangeInfo.PositionFrom && jacRangeInfo.PositionFrom <= rangeInfo.PositionTo)
            {
              var insertRangeInfo = new JacquardInsertRangeInfo();
              insertRangeInfo.InsertPositionFrom = rangeInfo.PositionFrom + this.StepWidthLeft;
              insertRangeInfo.InsertPositionTo = jacRangeInfo.PositionFrom - 1;
              insertRangeInfo.Row = jacRangeInfo.Row;
              insertRangeInfo.JacquardKey = rangeInfo.JacquardKey;
              insertRangeInfo.IsLeft = true;
              CorrectRangeWithSelection(insertRangeInfo);

              if (insertRangeInfo.InsertPositionTo - insertRangeInfo.InsertPositionFrom + 1 > 0)
                this.insertRanges.AddRange(MakeInsertRanges(insertRangeInfo));
            }
          }
        }
      }
    }

    /// <summary>
    /// Looks for a chain on the next row with the same color sequence and the same knitting element
    /// and picture side. It then fills the part by which one of the two sticks out beyond the
    /// other. Left to right fills at the right end and right to left at the left end. The filling
    /// goes to the row whose range stops short on that side and is shortened at its outer end by
    /// the step width.
    /// </summary>
    private void FindJacquardInsertRange(JacquardRangeCombineInfo actRangeInfo)
    {
      var keyEmpty = Key16.Empty.Key;
      var carriage = this.carriageDirections[actRangeInfo.Row.RowIndex].CarriageDirectionInstruction;
      // Without a direction instruction for this row, nothing is inserted.
      if (carriage.HasValue == false)
      {
        return;
      }
      var actCarriage = carriage.Value;

      // A distance of 1 lets ranges that only touch count as neighbours, and it places the insert
      // start just past the shorter range.
      int distance = 1;

      if (TraceSwitch.Level > TraceLevel.Error)
      {
        int idx = this.combinedJacquardRanges.IndexOf(actRangeInfo);
        string direction = "direction: ";
        if (actCarriage == CarriageDirection.LeftToRight)
        {
          direction += ">>";
        }
        else if (actCarriage == CarriageDirection.RightToLeft)
        {
          direction += "<<";
        }
        string jacKeyText = "  jacquards: ";
        foreach (var jacKeys in actRangeInfo.JacquardKeys)
        {
          jacKeyText += jacKeys.Key.ToString() + ", ";
        }
        Debug.IndentLevel++;
      }
      // iterate over all range with next row number
      foreach (var jacRangeInfo in this.combinedJacquardRanges)
      {
        // Only chains on the very next row index are compared, and
        // HasSameKnittingElementAndPictureSide looks only at the first jacquard of each chain.
        if (jacRangeInfo.Row.RowIndex == actRangeInfo.Row.RowIndex + 1 && jacRangeInfo.Colors.SequenceEqual(actRangeInfo.Colors)
            && HasSameKnittingElementAndPictureSide(jacRangeInfo.JacquardKeys.First(), actRangeInfo.JacquardKeys.First()))
        {
          // For an automatic row the start direction replaces the alternated one. The replacement
          // then stays for the remaining chains of this loop.
          if (this.carriageDirections[actRangeInfo.Row.RowIndex].IsAuto)
          {
            // restore steppy direction
            actCarriage = this.StartCarriageDirection;
          }
          if (TraceSwitch.Level > TraceLevel.Error)
          {
            int index1 = this.combinedJacquardRanges.IndexOf(actRangeInfo);
            int index2 = this.combinedJacquardRanges.IndexOf(jacRangeInfo);

            string direction = "direction: ";
            if (actCarriage == CarriageDirection.LeftToRight)
            {
              direction += ">>";
            }
            else if (actCarriage == CarriageDirection.RightToLeft)
            {
              direction += "<<";
            }
            Debug.IndentLevel++;
          }
          if (actCarriage == CarriageDirection.LeftToRight)
          {
            // left is part of colors, right is not
            if (jacRangeInfo.PositionTo > actRangeInfo.PositionTo && jacRangeInfo.PositionFrom <= (actRangeInfo.PositionTo + distance))
            {
              // Example: this range 10–20, next row 12–30, StepWidthRight 2, so the insert on this
              // row covers 21–28.
              var insertRangeInfo = new JacquardInsertRangeInfo();
              insertRangeInfo.InsertPositionFrom = actRangeInfo.PositionTo + distance;
              insertRangeInfo.InsertPositionTo = jacRangeInfo.PositionTo - this.StepWidthRight;
              insertRangeInfo.Row = actRangeInfo.Row;
              CorrectInsertJacquard(insertRangeInfo, actRangeInfo);
              insertRangeInfo.IsLeft = false;
              CorrectRangeWithSelection(insertRangeInfo);

              // If the step width is at least as wide as the offset, the width is zero or negative
              // and nothing is added.
              if (insertRangeInfo.InsertPositionTo - insertRangeInfo.InsertPositionFrom + 1 > 0)
              {
                this.insertRanges.AddRange(MakeInsertRanges(insertRangeInfo));
              }
            }
            else if (jacRangeInfo.PositionTo < actRangeInfo.PositionTo && jacRangeInfo.PositionTo >= (actRangeInfo.PositionFrom - distance))
            {
              // Example: this range 10–30, next row 5–20, StepWidthRight 2, so the insert on the
              // next row covers 21–28.
              var insertRangeInfo = new JacquardInsertRangeInfo();
              insertRangeInfo.InsertPositionFrom = jacRangeInfo.PositionTo + distance;
              insertRangeInfo.InsertPositionTo = actRangeInfo.PositionTo - this.StepWidthRight;
              insertRangeInfo.Row = jacRangeInfo.Row;
              CorrectInsertJacquard(insertRangeInfo, jacRangeInfo);
              insertRangeInfo.IsLeft = false;
              CorrectRangeWithSelection(insertRangeInfo);
              if (insertRangeInfo.InsertPositionTo - insertRangeInfo.InsertPositionFrom + 1 > 0)
              {
                this.insertRanges.AddRange(MakeInsertRanges(insertRangeInfo));
              }
            }
          }
          else if (actCarriage == CarriageDirection.RightToLeft)
          {
            // right is part of colors, left is not
            if (jacRangeInfo.PositionFrom < actRangeInfo.PositionFrom && jacRangeInfo.PositionTo >= (actRangeInfo.PositionFrom - distance))
            {
              // Example: this range 20–30, next row 10–25, StepWidthLeft 3. The insert on this row
              // starts at 13 and counts 20 − 13 = 7 needles, so it covers 13–19.
              var insertRangeInfo = new JacquardInsertRangeInfo();
              insertRangeInfo.InsertPositionFrom = jacRangeInfo.PositionFrom + this.StepWidthLeft;
              int numberOfInsertPositions = actRangeInfo.PositionFrom - insertRangeInfo.InsertPositionFrom;
              insertRangeInfo.InsertPositionTo = insertRangeInfo.InsertPositionFrom + numberOfInsertPositions - 1;
              insertRangeInfo.Row = actRangeInfo.Row;
              CorrectInsertJacquard(insertRangeInfo, actRangeInfo);
              insertRangeInfo.IsLeft = true;
              CorrectRangeWithSelection(insertRangeInfo);
              if (insertRangeInfo.InsertPositionTo - insertRangeInfo.InsertPositionFrom + 1 > 0)
              {
                this.insertRanges.AddRange(MakeInsertRanges(insertRangeInfo));
              }
            }
            else if (jacRangeInfo.PositionFrom > actRangeInfo.PositionFrom && jacRangeInfo.PositionFrom <= (actRangeInfo.PositionTo + distance))
            {
              // Example: this range 10–20, next row 15–30, StepWidthLeft 3, so the insert on the
              // next row covers 13–14.
              var insertRangeInfo = new JacquardInsertRangeInfo();
              insertRangeInfo.InsertPositionFrom = actRangeInfo.PositionFrom + this.StepWidthLeft;
              insertRangeInfo.InsertPositionTo = jacRangeInfo.PositionFrom - 1;
              insertRangeInfo.Row = jacRangeInfo.Row;
              CorrectInsertJacquard(insertRangeInfo, jacRangeInfo);
              insertRangeInfo.IsLeft = true;
              CorrectRangeWithSelection(insertRangeInfo);
              if (insertRangeInfo.InsertPositionTo - insertRangeInfo.InsertPositionFrom + 1 > 0)
              {
                this.insertRanges.AddRange(MakeInsertRanges(insertRangeInfo));
              }
            }
          }
          if (TraceSwitch.Level > TraceLevel.Error)
          {
            Debug.IndentLevel--;
          }
        }
      }
      if (TraceSwitch.Level > TraceLevel.Error)
      {
        Debug.IndentLevel--;
      }

      // Picks which jacquard of the chain the insert uses. It takes the first whose first color
      // sequence holds every color found on the insert needles as a color not added by the user.
      // If none qualifies, it falls back to the chain's first jacquard.
      void CorrectInsertJacquard(JacquardInsertRangeInfo jrInfo, JacquardRangeCombineInfo jrInfoCombined)
      {
        var foundColors = new HashSet<Key16>();
        // The internal color buffers are indexed directly by needle position over the insert span.
        jrInfo.Row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[] colorsFront);
        jrInfo.Row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[] colorRear);
        for (int i = jrInfo.InsertPositionFrom; i <= jrInfo.InsertPositionTo; i++)
        {
          foundColors.Add(colorsFront[i]);
          foundColors.Add(colorRear[i]);
        }

        var jaccAuto = jrInfoCombined.JacquardKeys.FirstOrDefault(_ =>
          foundColors.All(_Key => this.tableJacquard[_].ColorSequence1Items.Any(u => u.ColorKey.Key == _Key.Key && u.IsColorAddedByUser == false)));
        if (jaccAuto.Key != keyEmpty)
        {
          // found 
          jrInfo.JacquardKey = jaccAuto;
          return;
        }
        jrInfo.JacquardKey = jrInfoCombined.JacquardKeys.First();
      }
    }

    /// <summary>
    /// Both keys must exist in tableJacquard, which Process assigns before any caller runs.
    /// </summary>
    private bool HasSameKnittingElementAndPictureSide(Key16 jacKey1, Key16 jacKey2)
    {
      return this.tableJacquard[jacKey1].JacquardKnittingElement == this.tableJacquard[jacKey2].JacquardKnittingElement
             && this.tableJacquard[jacKey1].PictureSide == this.tableJacquard[jacKey2].PictureSide;
    }

    /// <summary>
    /// Draws one piece. It marks only the piece's needles as the working area and gathers the
    /// colors of the piece's current content, of the chosen jacquard and of every overlapping
    /// piece's jacquard. It orders those colors by the row's color order, then draws either the
    /// chosen table item or a new copy that carries exactly those colors.
    /// </summary>
    private void InsertJacquardToRange(JacquardInsertRangeInfo rangeInfo)
    {
      if (TraceSwitch.Level > TraceLevel.Error)
      {
        int index = this.insertRanges.IndexOf(rangeInfo);
        Debug.IndentLevel++;
      }
      var jacItem = this.tableJacquard[rangeInfo.JacquardKey];
      // One empty bit row per pattern row, indexed by RowIndex, with bits set only on this piece's
      // needles of its own row. The array is handed to the drawer as JacquardArea before drawing.
      var actOccupiedNeedles = new BitArray[StateData.NrOfRows];
      foreach (IRowData row in StateData.Rows)
      {
        actOccupiedNeedles[row.RowIndex] = new BitArray(StateData.NrOfNeedles);
      }
      for (int index = rangeInfo.InsertPositionFrom; index <= rangeInfo.InsertPositionTo; index++)
      {
        actOccupiedNeedles[rangeInfo.Row.RowIndex][index] = true;
      }
      createDesignJacquard.JacquardArea = actOccupiedNeedles;
      var colorsFromRangeAndJacNotSorted = new HashSet<Key16>();
      rangeInfo.Colors.ForEach(colorKey => colorsFromRangeAndJacNotSorted.Add(colorKey));
      jacItem.ColorSequence1Items.Select(a => a.ColorKey).ForEach(colorKey => colorsFromRangeAndJacNotSorted.Add(colorKey));

      foreach (var overlappingInsertRangeInfo in rangeInfo.OverlappingInsertRangeInfos)
      {
        this.tableJacquard[overlappingInsertRangeInfo.JacquardKey].ColorSequence1Items.Select(a => a.ColorKey).ForEach(colorKey => colorsFromRangeAndJacNotSorted.Add(colorKey));
      }
      if (TraceSwitch.Level > TraceLevel.Error && colorsFromRangeAndJacNotSorted.Any())
      {
        string txt = $"colorsFromRangeAndJacNotSorted: ";
        colorsFromRangeAndJacNotSorted.ForEach(_color => txt += _color.ToString() + ", ");
      }

      // The piece's row is always in sortedJacquardColorsOfRows, because chains and therefore
      // insert rows come only from rows of selectedRanges. Missing colors are appended to the
      // stored list itself, so later pieces on the same row see them.
      var colorsOfRangeOrdered = this.sortedJacquardColorsOfRows[rangeInfo.Row.RowIndex];
      foreach (var actColorKey in colorsFromRangeAndJacNotSorted)
      {
        if (colorsOfRangeOrdered.Contains(actColorKey) == false)
        {
          colorsOfRangeOrdered.Add(actColorKey);
        }
      }

      // Filtering the row order by the gathered set gives those colors in row order. For example,
      // row order 1,2,5,3 and the gathered set {3,1,5} give 1,5,3.
      var colorsFromRangeAndJacSorted = colorsOfRangeOrdered.Where(a => colorsFromRangeAndJacNotSorted.Contains(a)).ToList();
      if (TraceSwitch.Level > TraceLevel.Error && colorsFromRangeAndJacSorted.Any())
      {
        string txt = $"colorsFromRangeAndJacSorted: ";
        colorsFromRangeAndJacSorted.ForEach(_color => txt += _color.ToString() + ", ");
      }

      // The existing item is reused only when it already holds every gathered color and uses
      // automatic colors.
      var insertAllColors = true;
      foreach (var colorKey in colorsFromRangeAndJacSorted)
      {
        if (jacItem.ColorSequence1Items.Any(a => a.ColorKey.Key == colorKey.Key) == false)
        {
          insertAllColors = false;
        }
      }

      if (insertAllColors == false || jacItem.ColorUsage != JacquardUseColors.Auto)
      {
        // The new item is a copy under the next free main key, set to automatic colors and emptied
        // of its colors. It is then refilled with the gathered colors in row order, with stitch
        // length keys 0 and first-sequence sort indexes 0, 1, 2 ….
        var itemNew = this.tableJacquard.CreateItem();
        jacItem.CopyTo(itemNew, false);
        itemNew.Key = this.tableJacquard.GetNextFreeMainKey();
        itemNew.ColorUsage = JacquardUseColors.Auto;
        itemNew.ColorSequence1Items.ForEach(colorItem =>
        {
          itemNew.RemoveJacquardColorItem(colorItem);
        });
        Key16 stitchKeyFront = (Key16)0;
        Key16 stitchKeyRear = (Key16)0;

        int sortIndexSequence1 = 0;
        int sortIndexSequence2 = 0;

        foreach (var colorKey in colorsFromRangeAndJacSorted)
        {
          var item = itemNew.CreateJacquardColorItem();
          item.ColorKey = colorKey;
          item.StitchLengthFrontKey = stitchKeyFront;
          item.StitchLengthRearKey = stitchKeyRear;
          item.SortIndexSequence1 = sortIndexSequence1++;
          itemNew.AddJacquardColorItem(item);
        }

        // When the original item has a second sequence, the new item's second order is set equal
        // to its first.
        if (jacItem.ColorSequence2Items.Any())
        {
          foreach (var colorKey in colorsFromRangeAndJacSorted)
          {
            itemNew.ColorSequence1Items.First(a => a.ColorKey.Key == colorKey.Key).SortIndexSequence2 = sortIndexSequence2++;
          }
        }

        if (TraceSwitch.Level > TraceLevel.Error)
        {
          string colorsText = $"  colors: ";
          itemNew.ColorSequence1Items.ForEach(_color => colorsText += _color.ColorKey.ToString() + ", ");
        }
        this.createDesignJacquard.DrawJacquardToWorkingArea(itemNew, true);
      }
      else
      {
        this.createDesignJacquard.DrawJacquardToWorkingArea(jacItem, true);
      }
      if (TraceSwitch.Level > TraceLevel.Error)
      {
        Debug.IndentLevel--;
      }
    }

    /// <summary>
    ///   Possibly the Jacquard on the range covers the insert-range left,right or both sides 
    /// </summary>
    private List<JacquardInsertRangeInfo> MakeInsertRanges(JacquardInsertRangeInfo rangeInfo)
    {
      if (TraceSwitch.Level > TraceLevel.Error)
      {
        Debug.IndentLevel++;
        Debug.IndentLevel++;
      }

      // Splits the insert range into pieces of uniform content, one for each stretch of a single
      // plain color or a single jacquard, and gives each piece that content's colors. The range
      // must hold at least one needle because joint[0] is read; callers only pass ranges of
      // positive width.
      var list = new List<JacquardInsertRangeInfo>();
      var jacKeyRow = rangeInfo.Row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey);
      var colorsOfRow = rangeInfo.Row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
      // index is the width of the range and the length of joint.
      int index = rangeInfo.InsertPositionTo - rangeInfo.InsertPositionFrom + 1;
      int[] joint = new int[index];
      for (int i = 0; i < index; i++)
      {
        joint[i] = colorsOfRow[rangeInfo.InsertPositionFrom + i].Key;
      }
      for (int i = 0; i < index; i++)
      {
        if (jacKeyRow[rangeInfo.InsertPositionFrom + i].Key > 0)
        {
          // Needles holding a jacquard get its key with the SetJacquard bit, so a jacquard and a
          // plain color with the same number stay distinct; this relies on keys staying below that
          // bit. Example: needles 20–21 with color 4 and needles 22–25 with jacquard 7 give a
          // piece 20–21 with color 4 and a piece 22–25 with jacquard 7 and its colors.
          joint[i] = jacKeyRow[rangeInfo.InsertPositionFrom + i].UnFlaggedKey.Key | (ushort)JacquardMask.SetJacquard;
        }
      }

      int posStart = 0;
      // A piece is closed each time the value changes and ends one needle before the change. The
      // final piece is added after the loop.
      int lastJacKeyColor = joint[0];
      for (int i = 0; i < index; i++)
      {
        if (joint[i] != lastJacKeyColor)
        {
          var jacRangeInfo = new JacquardInsertRangeInfo();
          jacRangeInfo.InsertPositionFrom = rangeInfo.InsertPositionFrom + posStart;
          jacRangeInfo.InsertPositionTo = rangeInfo.InsertPositionFrom + i - 1;
          jacRangeInfo.JacquardKey = rangeInfo.JacquardKey;
          jacRangeInfo.IsLeft = rangeInfo.IsLeft;
          jacRangeInfo.Row = rangeInfo.Row;
          jacRangeInfo.Colors = new List<Key16>();
          // SetNoJacquard clears the flag bit to recover the jacquard key, and that jacquard's
          // first-sequence colors become the piece colors.
          if ((ushort)(joint[posStart] & 0x4000) == 0x4000)
          {
            jacRangeInfo.JacquardKeyAtInsertRange = (Key16)(joint[posStart] & (ushort)JacquardMask.SetNoJacquard);
            var fountItem = this.tableJacquard[jacRangeInfo.JacquardKeyAtInsertRange];
            jacRangeInfo.Colors.AddRange(fountItem.ColorSequence1Items.Select(a => a.ColorKey));
            if (TraceSwitch.Level > TraceLevel.Error)
            {
              string colorsText = $"  colors: ";
              jacRangeInfo.Colors.ForEach(_color => colorsText += _color.Key.ToString() + ", ");
            }
          }
          else
          {
            // Color key 0 adds no color, so a piece over needles without color has an empty color
            // list.
            if (joint[posStart] > 0)
            {
              jacRangeInfo.Colors.Add((Key16)joint[posStart]);
            }
            if (TraceSwitch.Level > TraceLevel.Error)
            {
              string colorsText = $"  colors: ";
              jacRangeInfo.Colors.ForEach(_color => colorsText += _color.Key.ToString() + ", ");
            }
          }
          list.Add(jacRangeInfo);
          lastJacKeyColor = joint[i];
          posStart = i;
        }
      }
      // Closes the last piece, from the last change to the range end. With no change at all, this
      // piece is the whole range.
      var lastInfo = new JacquardInsertRangeInfo();
      lastInfo.InsertPositionFrom = rangeInfo.InsertPositionFrom + posStart;
      lastInfo.InsertPositionTo = rangeInfo.InsertPositionFrom + index - 1;
      lastInfo.JacquardKey = rangeInfo.JacquardKey;
      lastInfo.IsLeft = rangeInfo.IsLeft;
      lastInfo.Row = rangeInfo.Row;
      lastInfo.Colors = new List<Key16>();
      if ((ushort)(joint[posStart] & 0x4000) == 0x4000)
      {
        lastInfo.JacquardKeyAtInsertRange = (Key16)(joint[posStart] & (ushort)JacquardMask.SetNoJacquard);
        var fountItem = this.tableJacquard[lastInfo.JacquardKeyAtInsertRange];
        lastInfo.Colors.AddRange(fountItem.ColorSequence1Items.Select(a => a.ColorKey));
        if (TraceSwitch.Level > TraceLevel.Error)
        {
          string colorsText = $"  colors: ";
          lastInfo.Colors.ForEach(_color => colorsText += _color.Key.ToString() + ", ");
        }
      }
      else
      {
        if (joint[posStart] > 0)
        {
          lastInfo.Colors.Add((Key16)joint[posStart]);
        }
        if (TraceSwitch.Level > TraceLevel.Error)
        {
          string colorsText = $"  colors: ";
          lastInfo.Colors.ForEach(_color => colorsText += _color.Key.ToString() + ", ");
        }
      }
      list.Add(lastInfo);
      if (TraceSwitch.Level > TraceLevel.Error)
      {
        Debug.IndentLevel--;
        Debug.IndentLevel--;
      }
      return list;
    }

    /// <summary>
    /// put all colors found in the row to a list ordered by the used jacquards
    /// it is used later to order the incomming insertions of jacquards
    /// </summary>
    private void DetermineOrderdJacquardColorsOfRow(int rowIndex, bool doDump = false)
    {
      var row = StateData.GetRowByIndex(rowIndex);
      var page5DataCollection = StateData.PatternProject.TableJacquard;
      var orderedColorsOfRow = new List<Key16>();
      // Distinct unflagged keys of the row. Keys not found in the jacquard table are skipped by
      // the TryGetValue below.
      var jacKeys = row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).Occurrences.Select(a => a.UnFlaggedKey).ToHashSet();
      if (doDump)
      {
        string dump = $"RowIndex {row.RowIndex,2}: JacKeys=";
        foreach (var jac in jacKeys)
        {
          dump += $"{jac} ";
        }
        Debug.IndentLevel++;
      }
      var jacsOfRow = new List<ITableItemRefJacquard>();
      // store all jacquards as item, which are used on a row
      foreach (var jacKey in jacKeys)
      {
        string colorsOfJac = $"Jacquard colors of Jacquard #{jacKey,2}: ";
        ITableItemRefJacquard jacItem;
        if (page5DataCollection.TryGetValue(jacKey, out jacItem))
        {
          jacItem.ColorSequence1Items.ForEach(_color => { colorsOfJac += $"{_color.ColorKey,2} "; });
          jacsOfRow.Add(jacItem);
        }
      }
      // Sorting by color count and then reversing puts the jacquards with the most colors first,
      // so the largest sequence seeds the order and smaller ones are fitted into it. Among equal
      // counts the order is not fixed, because List.Sort is not stable.
      jacsOfRow.Sort(CompareByCountOfColors);
      jacsOfRow.Reverse();
      // iterate over all jacauards in order begin with the longest count of colors
      foreach (var jacItem in jacsOfRow)
      {
        if (doDump)
        {
          Debug.IndentLevel++;
        }
        if (orderedColorsOfRow.Any() == false)
        {
          orderedColorsOfRow.AddRange(jacItem.ColorSequence1Items.Select(a => a.ColorKey));
        }
        else
        {
          // Each missing color is placed after the last ordered color that comes before it in this
          // jacquard's sequence, or else before the first ordered color that comes after it. For
          // example, order 1,2,3 and sequence 2,5,3 put 5 after 2, giving 1,2,5,3. A color with
          // neither neighbour ordered is left out here; InsertJacquardToRange appends it later
          // only if a piece needs it.
          var jacItemsWithNotContainedColorsOfRow = jacItem.ColorSequence1Items.Where(a => orderedColorsOfRow.Contains(a.ColorKey) == false).ToList();
          if (jacItemsWithNotContainedColorsOfRow.Any())
          {
            if (doDump)
            {
              Debug.IndentLevel++;
            }
            foreach (var colorNotInColorsOfRow in jacItemsWithNotContainedColorsOfRow)
            {
              // get all colors for storing (sort order)
              var colorsBefore = jacItem.ColorSequence1Items.Where(a => a.SortIndexSequence1 < colorNotInColorsOfRow.SortIndexSequence1).Select(a => a.ColorKey).ToList();
              var colorsAfter = jacItem.ColorSequence1Items.Where(a => a.SortIndexSequence1 > colorNotInColorsOfRow.SortIndexSequence1).Select(a => a.ColorKey).ToList();
              var actColorBefore = orderedColorsOfRow.LastOrDefault(a => colorsBefore.Contains(a));
              var hasBeforeColors = orderedColorsOfRow.Any(a => colorsBefore.Contains(a));

              var actColorAfter = orderedColorsOfRow.FirstOrDefault(a => colorsAfter.Contains(a));
              var hasAfterColors = orderedColorsOfRow.Any(a => colorsAfter.Contains(a));
              if (hasBeforeColors)
              {
                var indexOurColor = orderedColorsOfRow.IndexOf(actColorBefore);
                orderedColorsOfRow.Insert(indexOurColor + 1, colorNotInColorsOfRow.ColorKey);
              }
              else if (hasAfterColors)
              {
                var indexOurColor = orderedColorsOfRow.IndexOf(actColorAfter);
                orderedColorsOfRow.Insert(indexOurColor, colorNotInColorsOfRow.ColorKey);
              }
            }
            if (doDump)
            {
              Debug.IndentLevel--;
            }
          }
        }
        if (doDump)
        {
          Debug.IndentLevel--;
        }
      }
      if (doDump)
      {
        Debug.IndentLevel--;
      }
      // Stored per row and replaced if the row is processed again.
      this.sortedJacquardColorsOfRows[rowIndex] = orderedColorsOfRow;
    }

    /// <summary>
    /// Orders ascending by the number of first-sequence colors.
    /// </summary>
    private int CompareByCountOfColors(ITableItemRefJacquard jac1, ITableItemRefJacquard jac2)
    {
      return jac1.ColorSequence1Items.Count().CompareTo(jac2.ColorSequence1Items.Count());
    }

    /// <summary>
    /// Rebuilds the message list without the old messages carrying the ShortSign value tested here,
    /// then appends this run's messages.
    /// </summary>
    private void PublishMessages()
    {
      var EvidenceMessages = StateData.EvidenceMessages.Where(a => (int)a.ShortSign != 352256).ToList();
      // Comparing the counts before and after the filter shows whether any old message was
      // dropped. The array is written back only when something was removed or added.
      bool isModified = StateData.EvidenceMessages.Count() != EvidenceMessages.Count;
      if (this.messages.Any())
      {
        foreach (var message in this.messages)
        {
          EvidenceMessages.Add(message.Data);
        }
        isModified = true;
      }
      if (isModified)
      {
        StateData.EvidenceMessages = EvidenceMessages.ToArray();
      }
    }

    #endregion Methods

    #region Nested Types

    /// <summary>
    /// A chain of runs on one row that touch end to end and share one color sequence. Its span and
    /// neighbours come from the first and last run, so AddJacquardRange keeps the list ordered from
    /// left to right.
    /// </summary>
    private class JacquardRangeCombineInfo
    {
      public readonly List<JacquardRangeInfo> JacquardRangeInfos;

      public JacquardRangeCombineInfo(JacquardRangeInfo jacRange)
      {
        JacquardRangeInfos = [
          jacRange
        ];
      }

      /// <summary>
      /// Color sequence of the first run; AddJacquardRange keeps every run's sequence equal to it.
      /// </summary>
      public List<Key16> Colors => JacquardRangeInfos.First().Colors;
      public Key16 JacquardKeyLeftNeighbor => JacquardRangeInfos.First().JacquardKeyLeftNeighbor;
      public Key16 JacquardKeyRightNeighbor => JacquardRangeInfos.Last().JacquardKeyRigthNeighbor;
      /// <summary>
      /// Keys of the chained runs from left to right; the combining and insert steps compare only
      /// the first.
      /// </summary>
      public Key16[] JacquardKeys => JacquardRangeInfos.Select(a => a.JacquardKey).ToArray();
      public int PositionFrom => JacquardRangeInfos.First().PositionFrom;
      public int PositionTo => JacquardRangeInfos.Last().PositionTo;
      public IRowData Row => JacquardRangeInfos.First().Row;

      /// <summary>
      /// Adds a run only when it is on the same row, has the same color sequence and touches a
      /// chained run. A run starting at 20 goes right after a chained run ending at 19, and a run
      /// ending just before a chained run's start goes in front of it. Otherwise it returns false
      /// so the caller starts a new chain.
      /// </summary>
      public bool AddJacquardRange(JacquardRangeInfo jacquardRange)
      {
        if (this.Row != jacquardRange.Row)
        {
          return false;
        }
        if (!this.Colors.SequenceEqual(jacquardRange.Colors))
        {
          return false;
        }
        var jp = this.JacquardRangeInfos.Find(a => a.PositionTo + 1 == jacquardRange.PositionFrom);
        if (jp != null)
        {
          int index = this.JacquardRangeInfos.IndexOf(jp);
          this.JacquardRangeInfos.Insert(index + 1, jacquardRange);
          return true;
        }
        var jp2 = this.JacquardRangeInfos.Find(a => a.PositionFrom == jacquardRange.PositionTo + 1);
        if (jp2 != null)
        {
          int index = this.JacquardRangeInfos.IndexOf(jp2);
          this.JacquardRangeInfos.Insert(index, jacquardRange);
          return true;
        }
        return false;
      }
    }

    /// <summary>
    /// One maximal run of needles with the same nonzero jacquard key on one row, with inclusive
    /// positions.
    /// </summary>
    private class JacquardRangeInfo
    {
      #region Fields

      #endregion Fields

      #region Properties

      public List<Key16> Colors { get; set; }
      public Key16 JacquardKey { get; set; }
      public Key16 JacquardKeyLeftNeighbor { get; set; }
      /// <summary>
      /// Unflagged key of the needle just right of the run, or Key16(0) at the row end;
      /// JacquardKeyLeftNeighbor works the same way on the left.
      /// </summary>
      public Key16 JacquardKeyRigthNeighbor { get; set; }
      public int PositionFrom { get; set; }
      /// <summary>
      /// 1-based position of the run among the row's runs, or 0 when the row has a single run.
      /// </summary>
      public int PositionIndex { get; set; }
      public int PositionTo { get; set; }
      public IRowData Row { get; set; }

      #endregion Properties
    }

    /// <summary>
    /// A needle span to fill on one row. After MakeInsertRanges each piece has uniform current
    /// content.
    /// </summary>
    private class JacquardInsertRangeInfo
    {
      #region Fields

      #endregion Fields

      #region Properties

      /// <summary>
      /// Colors of the content currently on the piece's needles. These are the colors of
      /// JacquardKeyAtInsertRange when a jacquard is there, otherwise the single plain color, or
      /// none.
      /// </summary>
      public List<Key16> Colors { get; set; }
      /// <summary>
      /// True when the piece fills at the left end of a range, which comes from a right-to-left
      /// carriage. CorrectRangeWithSelection then trims InsertPositionFrom instead of
      /// InsertPositionTo.
      /// </summary>
      public bool IsLeft { get; set; }
      /// <summary>
      /// Jacquard drawn on the piece, chosen by CorrectInsertJacquard or taken from the single run.
      /// </summary>
      public Key16 JacquardKey { get; set; }
      /// <summary>
      /// Jacquard already present on the piece's needles. It is left at its default when the piece
      /// holds a plain color.
      /// </summary>
      public Key16 JacquardKeyAtInsertRange { get; set; }

      /// <summary>
      /// Inclusive needle positions; a piece is only kept while To − From + 1 is positive.
      /// </summary>
      public int InsertPositionFrom { get; set; }

      public int InsertPositionTo { get; set; }

      public IRowData Row { get; set; }
      /// <summary>
      /// Filled in Process with pieces of the same row that share needles with this one. Their
      /// jacquards' colors are added when drawing.
      /// </summary>
      public List<JacquardInsertRangeInfo> OverlappingInsertRangeInfos = new List<JacquardInsertRangeInfo>();

      #endregion Properties
    }

    /// <summary>
    /// Inclusive range of consecutive row indexes that all hold jacquard.
    /// </summary>
    private class SelectionRangeInfo
    {
      public int FromRowIndex { get; set; }

      public int ToRowIndex { get; set; }
    }

    /// <summary>
    /// Resolved and initialised in Process just before the drawing loop; InsertJacquardToRange
    /// needs it set.
    /// </summary>
    private ICreateDesignJacquard createDesignJacquard;

    /// <summary>
    /// Jacquard table of the pattern project, assigned in Process before the combining step.
    /// </summary>
    private ITableRefJacquard tableJacquard;

    /// <summary>
    /// The SetJacquard bit marks a value in MakeInsertRanges as a jacquard key. SetNoJacquard is
    /// its complement within 16 bits and clears that bit.
    /// </summary>
    [Flags]
    private enum JacquardMask : ushort
    {
      SetNoJacquard = 0xbfff,
      SetJacquard = 0x4000
    }

    #endregion Nested Types
  }
}
