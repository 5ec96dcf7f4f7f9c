using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Phx.Components.Business.Localizing;
using Phx.Components.Business.Messages;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic;

namespace Phx.Components.Business;

internal class JacquardTransitionDesign : IJacquardTransitionDesign
{
  #region nested classes

  /// <summary>
  /// Class that holds the data of a found range with jacquard in the StateData.
  /// </summary>
  private class JacquardRangeInfo
  {
    #region properties
    /// <summary>
    /// Row where the range was found
    /// </summary>
    public IRowData RowInPattern { get; set; }

    /// <summary>
    /// Number of needle in the range where jacquard starts
    /// </summary>
    public int PositionFrom { get; set; }

    /// <summary>
    /// Number of needle in the range where jacquard stops
    /// </summary>
    public int PositionTo { get; set; }

    /// <summary>
    /// The jacquard key.
    /// </summary>
    public Key16 JacquardKey { get; set; }

    /// <summary>
    /// The PictureSide of the jacquard.
    /// </summary>
    public JacquardPictureSide PictureSide { get; set; }

    /// <summary>
    /// The type of the jacquard.
    /// </summary>
    public ModuleSubTypes JacquardType { get; set; }

    /// <summary>
    /// The rows with no jacquard and the length less than limit for needleaction filling.
    /// </summary>
    public List<IRowData> RowsToFillWithNeedleActions { get; set; }
    #endregion

    #region public methods
    /// <summary>
    /// Shallow copies the current instance.
    /// </summary>
    /// <returns>A new instance with same values.</returns>
    public JacquardRangeInfo CreateCopy()
    {
      // Shallow copy: the copy shares RowInPattern and the same RowsToFillWithNeedleActions list
      // with the source. Adding rows to that list through one copy changes it for all copies.
      return MemberwiseClone() as JacquardRangeInfo;
    }

    /// <summary>
    /// Determines whether the jacquard range should be filled with NeedleAction filling.
    /// </summary>
    /// <returns>
    ///   <c>true</c> if the jacquard range should be filled with NeedleAction filling; otherwise, <c>false</c>.
    /// </returns>
    public bool IsFillingNeedleaction => RowsToFillWithNeedleActions != null;
    #endregion
  }

  /// <summary>
  /// Class that holds the data of a found intersection in a row.
  /// </summary>
  private class RowIntersectionData
  {
    #region properties
    /// <summary>
    /// The row where the intersection was found.
    /// </summary>
    public IRowData Row { get; set; }

    /// <summary>
    /// Indicates whether the intersecting row is the last row of intersections.
    /// </summary>
    public bool IsLastInRange { get; set; }

    /// <summary>
    /// The jacquard keys of the jacquards in the intersection by needle.
    /// </summary>
    public Key16[] IntersectionJacquardKey { get; set; }

    /// <summary>
    /// The jacquard types of the jacquards in the intersection by needle.
    /// </summary>
    public ModuleSubTypes[] IntersectionJacquardType { get; set; }

    /// <summary>
    /// The KE keys of the modules in the intersection by needle.
    /// </summary>
    public KeKey16[] IntersectionKeKey { get; set; }
    #endregion
  }

  /// <summary>
  /// Class that holds the data for a selected row range.
  /// </summary>
  private class SelectionRangeInfo
  {
    #region properties
    /// <summary>
    /// Gets or sets from row index.
    /// </summary>
    /// <value>
    /// From row index.
    /// </value>
    public int FromRowIndex { get; set; }

    /// <summary>
    /// Gets or sets to row index.
    /// </summary>
    /// <value>
    /// To row index.
    /// </value>
    public int ToRowIndex { get; set; }
    #endregion
  }

  /// <summary>
  /// Gets or sets the trace switch for this class.
  /// </summary>
  // ReSharper disable once UnusedMember.Global
  public static TraceSwitch TraceSwitch { get; } = new("JacquardTransitionDesign.TraceSwitch", "JacquardTransitionDesign Trace Switch");
  #endregion

  #region fields
  // the list with found ranges that need jacquard transition modules
  private readonly List<JacquardRangeInfo> jacquardRanges = [];

  private IKEInsert keInsert;
  private IRegionizedModuleData keTransition;

  // the list with evidence messages
  private readonly List<EvidenceMessage> messages = [];

  // the reference table with jacquards
  private ITableRefJacquard tableJacquard;

  // the list with the selected ranges
  private readonly List<SelectionRangeInfo> selectedRanges = [];

  // The spans of the visual row ranges.
  // List is sorted from first to last.
  private List<Range<int>> visualRowRanges;
  #endregion

  #region properties

  /// <summary>
  /// Gets the IPatternData of the current pattern.
  /// </summary>
  private ISinglePatternData SinglePattern => StateData.SinglePattern;


  /// <summary>
  /// Gets or sets the count gap in rows, counted in rows in design.
  /// </summary>
  /// <value>
  /// The gap count.
  /// </value>
  public int CountGapInRows { get; set; }

  /// <summary>
  /// Gets or sets the count of net needles displayed by the transition module in one row (FM+FP).
  /// </summary>
  /// <value>
  /// The net needles count.
  /// </value>
  public int CountNetNeedles { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether to do operation only with the jacquards with stitch transition method
  /// and where all the colors are the same.
  /// </summary>
  /// <value>
  /// <c>true</c> if transition is to do only with stitch transition and where all colors are the same; otherwise, <c>false</c>.
  /// </value>
  public bool DoOnlyWithStitchTransferAndSameColor { get; set; } = false;

  /// <summary>
  /// Gets or sets the IDesignStateData on which the operation is to do.
  /// </summary>
  /// <value>
  /// StateData.
  /// </value>
  public IDesignStateData StateData { get; set; }

  /// <summary>
  /// Gets or sets the key or id of transition net-end module.
  /// </summary>
  /// <value>
  /// MemberKey or Id of net-end module.
  /// </value>
  public UnionKeKeyOrId TransitionNetEndKeyOrId { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether to use selected area for editing.
  /// </summary>
  /// <value>
  /// <c>true</c> if to use selection for editing; otherwise, <c>false</c>.
  /// </value>
  public bool UseSelection { get; set; }

  #endregion

  #region public methods
  /// <summary>
  /// Inserts the transition modules between jacquard ranges.
  /// </summary>
  public void Process()
  {
    // Messages from a previous run are dropped first. Every exit path publishes the current list.
    messages.Clear();
    // check if there is a selected transition-net ke
    if (TransitionNetEndKeyOrId.IsEmpty)
    {
      // Nothing is computed without a transition module.
      messages.Add(new JTD_NoTransitionModuleMessage());
      PublishMessages();
      return;
    }

    // check if UseSelection is true and there is indeed selected area
    if (UseSelection && !StateData.IsSelected)
    {
      messages.Add(new JTD_NoSelectionInPatternMessage());
      PublishMessages();
      return;
    }

    // initialize some things 
    Initialize();

    // Compute selected areas
    ComputeSelection(UseSelection);

    // check if any area selected and is not empty
    if (selectedRanges == null || !selectedRanges.Any())
    {
      messages.Add(new JTD_NoJacquardInSearchAreaMessage());
      PublishMessages();
      return;
    }

    // find all ranges with jacquard that should be filled with transition modules
    GetJacquardRanges();

    // check if any jacquard range found
    if (!jacquardRanges.Any())
    {
      messages.Add(new JTD_NoNetEndRangesFoundMessage());
      PublishMessages();
      return;
    }

    // mark if any range is ok for the insert
    var anyRangeOk = false;

    // fill all jacquard-ranges with transition module if the row count is enough 
    // or fill with needleactions if row count is lower than required
    foreach (var jRInfo in jacquardRanges)
    {
      // A range may be split into several parts, each getting a transition or a needle-action
      // filling.
      foreach (var rI in GetRangesForFilling(jRInfo))
      {
        if (rI.IsFillingNeedleaction)
        {
          if (FillRangeWithNeedleAction(rI))
            anyRangeOk = true;
        }
        else
        {
          if (InsertTransition(rI))
            anyRangeOk = true;
        }
      }
    }

    // check if any range was filled by insert or with NeedleActions
    if (!anyRangeOk)
    {
      messages.Add(new JTD_NoNetEndRangesFoundMessage());
      PublishMessages();
      return;
    }
    PublishMessages();
  }

  /// <summary>
  /// Replaces the net-end-transition module with a new transition module.
  /// </summary>
  /// <param name="designState">The current StateData.</param>
  /// <param name="indexFirstRow">The index of the first row.</param>
  /// <param name="indexLastRow">The index of the last row.</param>
  /// <param name="firstColumnInside">The first column inside.</param>
  /// <param name="newKeTransition">The new ke transition.</param>
  /// <param name="keKey">The MemberKey of the ke to replace.</param>
  /// <param name="newKey">The MemberKey of the new ke.</param>
  /// <returns></returns>
  public bool ReplaceTransition(IDesignStateData designState, int indexFirstRow, int indexLastRow, 
                                int firstColumnInside, IRegionizedModuleData newKeTransition, KeKey16 keKey, KeKey16 newKey)
  {
    var oldKeys = new KeKey16[designState.NrOfNeedles];
    var previousKeys = new KeKey16[designState.NrOfNeedles];
    var jacquardRangesList = new List<JacquardRangeInfo>();
    var tableJacquards = designState.PatternProject.TableJacquard;

    foreach (var rw in designState.Rows.Where(entry => entry.RowIndex >= indexFirstRow && entry.RowIndex <= indexLastRow))
    {
      var keKeyLocal = rw.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);

      for (var i = firstColumnInside; i < designState.NrOfNeedles; i++)
        if (keKeyLocal[i].Key == keKey.Key)
          oldKeys[i] = keKey;

      var previousRow = designState.GetRowByIndex(rw.RowIndex - 1);
      // A range opens only where this row holds the module key and the row below did not. A module
      // several rows high therefore yields one range, not one per row.
      var isInJacquardRange = oldKeys[firstColumnInside].Key != KeKey16.Empty.Key && previousKeys[firstColumnInside].Key == KeKey16.Empty.Key;
      var from = isInJacquardRange ? firstColumnInside : -1;

      for (var i = firstColumnInside; i < designState.NrOfNeedles; i++)
      {
        if (isInJacquardRange)
        {
          // The range closes at the first cell that lacks the key, or that already carried it in
          // the row below.
          if (oldKeys[i].Key == KeKey16.Empty.Key || previousKeys[i].Key != KeKey16.Empty.Key)
          {
            var to = i - 1;
            isInJacquardRange = false;
            // The jacquard key is read from the row below the old module. The range is recorded on
            // that row, and the new module is inserted above it. Keys not in the jacquard table
            // produce no range.
            var key = previousRow?.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey)[from] ?? JKey16.Empty;
            if (tableJacquards.ContainsKey(key.UnFlaggedKey))
            {
              var jac = tableJacquards[key.UnFlaggedKey];
              jacquardRangesList.Add(new JacquardRangeInfo
              {
                RowInPattern = previousRow,
                JacquardKey = jac.Key,
                JacquardType = jac.JacquardType,
                PictureSide = jac.PictureSide,
                PositionFrom = from,
                PositionTo = to
              });
            }
          }
        }
        else
        {
          if (oldKeys[i].Key == KeKey16.Empty.Key || previousKeys[i].Key != KeKey16.Empty.Key)
            continue;
          from = i;
          isInJacquardRange = true;
        }
      }

      // A range still open at the last needle ends at NrOfNeedles - 1.
      if (isInJacquardRange)
      {
        var to = designState.NrOfNeedles - 1;
        var key = previousRow?.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey)[from] ?? JKey16.Empty;
        if (tableJacquards.ContainsKey(key.UnFlaggedKey))
        {
          var jac = tableJacquards[key.UnFlaggedKey];
          jacquardRangesList.Add(new JacquardRangeInfo
          {
            RowInPattern = previousRow,
            JacquardKey = jac.Key,
            JacquardType = jac.JacquardType,
            PictureSide = jac.PictureSide,
            PositionFrom = from,
            PositionTo = to
          });
        }
      }

      // the keys of this row become the keys of the previous row
      for (var i = firstColumnInside; i < designState.NrOfNeedles; i++)
      {
        // Shift the keys up one row. oldKeys must be empty again before the next row is scanned.
        previousKeys[i] = oldKeys[i];
        oldKeys[i] = KeKey16.Empty;
      }
    }

    // Insert the transition module
    if (jacquardRangesList.Any())
    {
      // StateData is replaced by the given state and re-initialized, so this call also changes
      // what later Process calls work on.
      StateData = designState;
      Initialize();
      TransitionNetEndKeyOrId = (UnionKeKeyOrId)newKey;

      // Inserted without IsRangeValidForInsert, so a replacement does not depend on
      // DoOnlyWithStitchTransferAndSameColor.
      foreach (var rI in jacquardRangesList)
        InsertTransition(rI, false);
    }

    // Returns true whether or not any range was found or inserted.
    return true;
  }

  #endregion

  #region private methods
  /// <summary>
  /// Fills the Range with NeedleAction filling.
  /// </summary>
  /// <param name="rangeInfo">The jacquard range info.</param>
  /// <returns>Indicates if filling with NeedleActions was successful or was not done for any reason.</returns>
  private bool FillRangeWithNeedleAction(JacquardRangeInfo rangeInfo)
  {
    // check the range length
    var rowsToFill = rangeInfo.RowsToFillWithNeedleActions;
    if (rowsToFill == null || rowsToFill.Any(row => !IsRangeValidForInsert(row, rangeInfo.PositionFrom, rangeInfo.PositionTo, rangeInfo.PictureSide)))
      return false;

    // Diagonal knitting with duo flat knitting machines?
    var isSDiagonal = StateData.SinglePattern.KnittingTechnology == KnittingTechnology.Diagonal;

    // fill rows with net needle action and remove any kind of transition data
    foreach (var row in rowsToFill)
    {
      // get the writable data
      var keKeyRw = row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
      var dataKeXRw = row.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
      var dataKeYRw = row.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
      var symbolsIdRw = row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
      var needleActionFrontAllRw = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
      var needleActionRearAllRw = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();

      // remove any kind of transition data and setup net-knit needle actions for knit
      keKeyRw.Fill(rangeInfo.PositionFrom, rangeInfo.PositionTo - rangeInfo.PositionFrom + 1, KeKey16.Empty);
      dataKeXRw.Fill(rangeInfo.PositionFrom, rangeInfo.PositionTo - rangeInfo.PositionFrom + 1, 0);
      dataKeYRw.Fill(rangeInfo.PositionFrom, rangeInfo.PositionTo - rangeInfo.PositionFrom + 1, 0);
      symbolsIdRw.Fill(rangeInfo.PositionFrom, rangeInfo.PositionTo - rangeInfo.PositionFrom + 1, SymbolId.NoSymbol);

      // Diagonal ranges are filled in pairs. The even offset knits or holds, and the odd offset
      // floats below. Example: From 10 gives 10 Knit, 11 FloatBelow, 12 Knit, 13 FloatBelow on the
      // picture side.
      if (isSDiagonal)
      {
        // net data for diagonal knitting needs different needle actions
        if (rangeInfo.PictureSide is JacquardPictureSide.Front or JacquardPictureSide.FrontAndRear)
        {
          // Writes index i + 1, so the range is expected to span whole pairs.
          for (var i = rangeInfo.PositionFrom; i <= rangeInfo.PositionTo; i += 2)
          {
            needleActionFrontAllRw[i] = NeedleActionId.Stitch;
            needleActionFrontAllRw[i + 1] = NeedleActionId.FloatBelow;
            needleActionRearAllRw[i] = NeedleActionId.HoldingDown;
            needleActionRearAllRw[i + 1] = NeedleActionId.FloatBelow;
          }
        }
        else
        {
          for (var i = rangeInfo.PositionFrom; i <= rangeInfo.PositionTo; i += 2)
          {
            needleActionFrontAllRw[i] = NeedleActionId.HoldingDown;
            needleActionFrontAllRw[i + 1] = NeedleActionId.FloatBelow;
            needleActionRearAllRw[i] = NeedleActionId.Stitch;
            needleActionRearAllRw[i + 1] = NeedleActionId.FloatBelow;
          }
        }
      }
      else
      {
        // The picture side knits and the other side holds down. FrontAndRear is treated as front.
        if (rangeInfo.PictureSide is JacquardPictureSide.Front or JacquardPictureSide.FrontAndRear)
        {
          needleActionFrontAllRw.Fill(rangeInfo.PositionFrom, rangeInfo.PositionTo - rangeInfo.PositionFrom + 1, NeedleActionId.Stitch);
          needleActionRearAllRw.Fill(rangeInfo.PositionFrom, rangeInfo.PositionTo - rangeInfo.PositionFrom + 1, NeedleActionId.HoldingDown);
        }
        else
        {
          needleActionFrontAllRw.Fill(rangeInfo.PositionFrom, rangeInfo.PositionTo - rangeInfo.PositionFrom + 1, NeedleActionId.HoldingDown);
          needleActionRearAllRw.Fill(rangeInfo.PositionFrom, rangeInfo.PositionTo - rangeInfo.PositionFrom + 1, NeedleActionId.Stitch);
        }
      }

      // set the data back to row
      row.Set(NeedleDataKind.KeKey, keKeyRw);
      row.Set(NeedleDataKind.KeOffsetX, dataKeXRw);
      row.Set(NeedleDataKind.KeOffsetY, dataKeYRw);
      row.Set(NeedleDataKind.SymbolId, symbolsIdRw);
      row.Set(NeedleDataKind.NeedleActionFront, needleActionFrontAllRw);
      row.Set(NeedleDataKind.NeedleActionRear, needleActionRearAllRw);
    }
    return true;
  }

  /// <summary>
  /// Inserts the transition module in the jacquard range.
  /// </summary>
  /// <param name="fillingRangeInfo">The filling range info.</param>
  /// <param name="withValidRowRangeCheck">if set to <c>true</c> [with valid row range check].</param>
  /// <returns>Indicates if inserting was successful or was not done for any reason.</returns>
  private bool InsertTransition(JacquardRangeInfo fillingRangeInfo, bool withValidRowRangeCheck = true)
  {
    // initialize the transition module
    if (jacquardRanges.Any())
      keTransition = GetRegionizedKe(TransitionNetEndKeyOrId, SinglePattern.KnittingTechnology);

    // get KnittingTechnology
    if (keTransition == null)
    {
      // If nothing is loaded yet, the key's own knitting technology is used instead of the
      // pattern's.
      if (TransitionNetEndKeyOrId.KnittingTechnology.HasValue)
      {
        var kt = TransitionNetEndKeyOrId.KnittingTechnology.Value;
        keTransition = GetRegionizedKe(TransitionNetEndKeyOrId, kt);
      }
    }

    // Throws if the range's jacquard key is not in the jacquard table.
    var jacquardInRange = tableJacquard[new Key16(fillingRangeInfo.JacquardKey.Key)];
    var tile = GetTileFromKe(jacquardInRange.PictureSide, fillingRangeInfo.JacquardType, keTransition);
    if (tile == null)
      return false;

    // get data rows from tile
    var keTransitionDesignRows = GetDesignRowsFromTile(tile, keTransition);

    // get rows from maximal range under row until found countRowsInDesign
    var rowsForOverwrite = GetRowsForOverwriteTransition(fillingRangeInfo.RowInPattern, keTransitionDesignRows.Count, false);

    // should be valid for insert
    if (withValidRowRangeCheck && rowsForOverwrite.Any(row => !IsRangeValidForInsert(row, fillingRangeInfo.PositionFrom, fillingRangeInfo.PositionTo, 
                                                                                     fillingRangeInfo.PictureSide)))
      return false;

    // get all tile symbols that will be overwritten
    var actionTlbTiles = (ControlDataKind[])Enum.GetValues(typeof(ControlDataKind));
    // Uses the first repeat range not marked NetNoteRepeatBelow. Its span start is the X origin
    // inside the module, and its span count is the width copied per net needle.
    var repeatRowRange = tile.RepeatRowRanges.First(e => e.Symbol != SymbolId.NetNoteRepeatBelow);

    // get the net needles positions if jacquard type is FM or FP
    var posNetNeedles = GetPositionsOfNetNeedles(fillingRangeInfo.RowInPattern, jacquardInRange.PictureSide, 
      fillingRangeInfo.PositionFrom, fillingRangeInfo.PositionTo);

    // insert data
    var transitionRowIndex = 0;
    foreach (var keTransitionDesignRow in keTransitionDesignRows)
    {
      // check index
      if (transitionRowIndex < rowsForOverwrite.Count)
      {
        // setup indices
        var fromInKe = new Position<int>(0, 0);
        var toInKe = new Position<int>(0, 0);

        fromInKe.Y = keTransitionDesignRow.RowIndex;
        toInKe.Y = rowsForOverwrite[transitionRowIndex].RowIndex;

        if (posNetNeedles.Count > 0)
        {
          // insert data since net needles position
          for (var i = 0; i < posNetNeedles.Count - 1; i++)
          {
            fromInKe.X = repeatRowRange.Span.Start;
            toInKe.X = posNetNeedles[i];

            keInsert.InsertTo(keTransition.StateData, StateData, fromInKe, toInKe, repeatRowRange.Span.Count, 1,
                              NeedleDataKind.InstructionsKnitting, false, false, EdgingType.Exact,
                              false);
          }
          // on the rightmost net needle set also the rest of transition data
          var widthInKe = 1;
          // The rightmost net needle gets 1 column, or 2 for diagonal knitting, matching the
          // two-needle pairs used there.
          if (SinglePattern.KnittingTechnology == KnittingTechnology.Diagonal)
            widthInKe = 2;

          fromInKe.X = repeatRowRange.Span.Start;
          if (posNetNeedles.Count > 0)
            toInKe.X = posNetNeedles.Last();
          keInsert.InsertTo(keTransition.StateData, StateData, fromInKe, toInKe, widthInKe, 1,
                            NeedleDataKind.InstructionsKnitting, false, false,
                            EdgingType.Exact, false);
        }
        else
        {
          // Without net needles the first repeat column is stretched over the whole range.
          // Example: From 12 and To 19 give width 8.
          fromInKe.X = repeatRowRange.Span.Start;
          toInKe.X = fillingRangeInfo.PositionFrom;

          var widthInPattern = fillingRangeInfo.PositionTo - fillingRangeInfo.PositionFrom + 1;

          keInsert.InsertTo(keTransition.StateData, StateData, fromInKe, toInKe, repeatRowRange.Span.Count, widthInPattern,
                            NeedleDataKind.InstructionsKnitting, false, false, EdgingType.Exact,
                            false);
        }

        // insert the design control data rows
        keInsert.InsertControlDataTo(keTransition.StateData, StateData, fromInKe.Y, toInKe.Y, actionTlbTiles, true, true, 
                                     false, false);
      }

      transitionRowIndex++;
    }
    return true;
  }

  /// <summary>
  /// Initializes various subroutines in class.
  /// </summary>
  private void Initialize()
  {
    tableJacquard = StateData.PatternProject.TableJacquard;
    keInsert = DependencyInjectionFactory.GetInstance<IKEInsert>();
    keInsert.IsTechnicMode = false;
    
    // Visual row ranges are computed once per Initialize. A later change in row count needs a new
    // Initialize.
    visualRowRanges = StateData.GetVisualRowRanges(0, StateData.NrOfRows - 1).ToList();
  }

  /// <summary>
  /// Publish all messages in evidence drop list.
  /// </summary>
  private void PublishMessages()
  {
    // Entries with this short sign are removed from earlier runs before the new messages are
    // added. The array is replaced only when something was removed or added.
    var tempMessages = StateData.EvidenceMessages.Where(a => (int)a.ShortSign != 290816).ToList();
    var notify = StateData.EvidenceMessages.Length != tempMessages.Count;
    if (messages.Any())
    {
      foreach (var message in messages)
        tempMessages.Add(message.Data);
      notify = true;
    }
    if (notify)
      StateData.EvidenceMessages = tempMessages.ToArray();
  }

  /// <summary>
  /// Computes the selected areas on selected rows or by the jacquards in pattern.
  /// </summary>
  /// <param name="useSelection">if set to <c>true</c> [use selection].</param>
  private void ComputeSelection(bool useSelection)
  {
    selectedRanges.Clear();
    var rows = new List<IRowData>();

    // if selection is used
    if (useSelection)
    {
      // is there any selected columns in the pattern
      var anySelectedColumns = StateData.Columns.Any(a => a.IsColumnSelected);

      // Gets the rows with selection flag or with jacquard in selected columns (if any)
      foreach (var row in StateData.Rows)
      {
        // A row is considered when it is selected, when a cell has the Used flag, or when any
        // column is selected. Any selected column makes every row a candidate. Only rows with
        // jacquard are kept.
        if (!row.IsRowSelected &&
            !row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).Occurrences.Any(e => ((int)e & (int)SelectionKind.Used) == 
                                  (int)SelectionKind.Used) &&
            !anySelectedColumns)
          continue;

        if (row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).Occurrences.Any(e => e.Key > 0))
          rows.Add(row);
      }

      // no rows, nothing selected
      if (!rows.Any())
        return;

      // only 1 selected row
      if (rows.Count == 1)
      {
        var sri = new SelectionRangeInfo
        {
          FromRowIndex = rows.First().RowIndex,
          ToRowIndex = rows.First().RowIndex
        };
        selectedRanges.Add(sri);
      }
      else // there are selected rows and cells
      {
        // search for jacquards in the pattern and divide selection on some selected ranges of rows with jacquards
        var indexStart = rows.First().RowIndex;
        for (var i = 1; i < rows.Count; i++)
        {
          // Consecutive row indices form one range. Example: rows 3, 4, 5, 9, 10 give 3..5 and
          // 9..10.
          if (rows[i].RowIndex == rows[i - 1].RowIndex + 1)
            continue;
          var sri = new SelectionRangeInfo
          {
            FromRowIndex = indexStart,
            ToRowIndex = rows[i - 1].RowIndex
          };
          selectedRanges.Add(sri);
          indexStart = rows[i].RowIndex;
        }

        var sriLast = new SelectionRangeInfo
        {
          FromRowIndex = indexStart,
          ToRowIndex = rows.Last().RowIndex
        };
        selectedRanges.Add(sriLast);
      }
    }
    else // use whole pattern as area
    {
      var singlePattern = StateData.SinglePattern;
      // Without a start element the whole pattern is one range. With one, rows containing the
      // start element key are left out.
      var anyStart = !singlePattern.StartData.StartElementKeyOrId.IsEmpty;
      var jaquardFrontBack = new SelectionRangeInfo
      {
        FromRowIndex = 0,
        ToRowIndex = StateData.NrOfRows - 1
      };

      // if any starting element message
      if (!anyStart)
        selectedRanges.Add(jaquardFrontBack);
      else
      {
        // check the rows above the starting element
        var rowsData = StateData.Rows.ToList();

        // convert to KeKey
        var startKey = singlePattern.StartData.StartElementKeyOrId.GetKeKey(singlePattern.KnittingTechnology, MirrorKind.NotMirrored).Key;

        // search for startKey in KeKeys and setup in_start variable
        var inStart = rowsData[0].GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Occurrences.Any(a => startKey == a.Key);

        var inStartNext = inStart;

        for (var i = 1; i < StateData.NrOfRows; i++)
        {
          // search for startKey in KeKeys and setup in start variable
          inStart = rowsData[i].GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Occurrences.Any(a => startKey == a.Key);

          // The range is closed when the start element begins and reopened after it ends. Example:
          // start element in rows 5..7 of 20 gives 0..4 and 8..19.
          if (inStartNext != inStart)
          {
            if (inStart)
            {
              // start was found, so this is the end of range that should be processed
              jaquardFrontBack.ToRowIndex = i - 1;
              selectedRanges.Add(jaquardFrontBack);

            }
            else
            {
              // start was over but not found for now, original start here!
              jaquardFrontBack = new SelectionRangeInfo
              {
                FromRowIndex = i,
                ToRowIndex = StateData.NrOfRows - 1
              };
            }

            inStartNext = inStart;
          }
        }

        // if start wasn't found at all, add full range
        if (!inStart)
          selectedRanges.Add(jaquardFrontBack);
      }
    }
  }

  /// <summary>
  /// Corrects the range of jacquard (that width is less or equal with transition module-width) with selection.
  /// </summary>
  /// <param name="rangeInfo">The jacquard range info.</param>
  private void CorrectRangeWithSelection(JacquardRangeInfo rangeInfo)
  {
    if (UseSelection)
    {
      var columnsData = StateData.Columns.ToList();
      // When a cell equals Used exactly, both ends are trimmed to cells with the Used flag or in
      // selected columns. Otherwise they are trimmed by selected columns alone.
      if (rangeInfo.RowInPattern.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).Occurrences.Any(e =>
            e == SelectionKind.Used))
      {
        var selData = rangeInfo.RowInPattern.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection);
        // Trims the right end first, then the left end. A range with no selected needle ends with
        // PositionFrom above PositionTo.
        for (var i = rangeInfo.PositionTo; i >= rangeInfo.PositionFrom; i--)
        {
          if (((int)selData[i] & (int)SelectionKind.Used) == (int)SelectionKind.Used ||
              columnsData[i].IsColumnSelected)
            break;
          rangeInfo.PositionTo--;
        }

        for (var i = rangeInfo.PositionFrom; i <= rangeInfo.PositionTo; i++)
        {
          if (((int)selData[i] & (int)SelectionKind.Used) == (int)SelectionKind.Used ||
              columnsData[i].IsColumnSelected)
          {
            break;
          }
          rangeInfo.PositionFrom++;
        }
      }
      else
      {
        // correct from SelectedColumns
        if (StateData.Columns.Any(a => a.IsColumnSelected))
        {
          for (var i = rangeInfo.PositionTo; i >= rangeInfo.PositionFrom; i--)
          {
            if (columnsData[i].IsColumnSelected)
              break;
            rangeInfo.PositionTo--;
          }

          for (var i = rangeInfo.PositionFrom; i <= rangeInfo.PositionTo; i++)
          {
            if (columnsData[i].IsColumnSelected)
              break;
            rangeInfo.PositionFrom++;
          }
        }
      }
    }
  }

  /// <summary>
  /// Decreases the range that will be covered with net needles.
  /// </summary>
  /// <param name="jrInfo">The jacquard range info.</param>
  private void DecreaseRangeToNetNeedles(JacquardRangeInfo jrInfo)
  {
    var symbolsIdRo = jrInfo.RowInPattern.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);

    // is diagonal knitting
    if (SinglePattern.KnittingTechnology == KnittingTechnology.Diagonal)
    {
      if (jrInfo.PictureSide == JacquardPictureSide.Front || jrInfo.PictureSide == JacquardPictureSide.FrontAndRear)
      {
        for (var i = jrInfo.PositionFrom; i <= jrInfo.PositionTo; i++)
        {
          if (symbolsIdRo[i] == SymbolId.NetNormalFrontDiagonal ||
              symbolsIdRo[i] == SymbolId.NetReversedFrontDiagonal ||
              symbolsIdRo[i] == SymbolId.NetKnitToFrontDiagonal)
            break;
          jrInfo.PositionFrom++;
        }
        for (var i = jrInfo.PositionTo; i >= jrInfo.PositionFrom; i--)
        {
          if (symbolsIdRo[i] == SymbolId.NetNormalFrontDiagonal ||
              symbolsIdRo[i] == SymbolId.NetReversedFrontDiagonal ||
              symbolsIdRo[i] == SymbolId.NetKnitToFrontDiagonal)
            break;
          jrInfo.PositionTo--;
        }
      }
      else
      {
        for (var i = jrInfo.PositionFrom; i <= jrInfo.PositionTo; i++)
        {
          if (symbolsIdRo[i] == SymbolId.NetNormalRearDiagonal ||
              symbolsIdRo[i] == SymbolId.NetReversedRearDiagonal ||
              symbolsIdRo[i] == SymbolId.NetKnitToRearDiagonal)
            break;
          jrInfo.PositionFrom++;
        }
        for (var i = jrInfo.PositionTo; i >= jrInfo.PositionFrom; i--)
        {
          if (symbolsIdRo[i] == SymbolId.NetNormalRearDiagonal ||
              symbolsIdRo[i] == SymbolId.NetReversedRearDiagonal ||
              symbolsIdRo[i] == SymbolId.NetKnitToRearDiagonal)
            break;
          jrInfo.PositionTo--;
        }
      }

      // After trimming to the outer net needles, the diagonal range is extended by one so the last
      // pair is included. Example: net needles at 10 and 14 give 10..15.
      jrInfo.PositionTo++;
    }
    else
    {
      // Outside diagonal knitting, the front side looks for NetNormal with the Front flag and the
      // rear side for plain NetNormal.
      var searchedNetSymbol = (ushort)((jrInfo.PictureSide == JacquardPictureSide.Front ||
                                        jrInfo.PictureSide == JacquardPictureSide.FrontAndRear)
                                         ? SymbolId.NetNormal | SymbolId.Front
                                         : SymbolId.NetNormal);
      for (var i = jrInfo.PositionFrom; i <= jrInfo.PositionTo; i++)
      {
        if (symbolsIdRo[i] == (SymbolId)searchedNetSymbol)
          break;
        jrInfo.PositionFrom++;
      }

      for (var i = jrInfo.PositionTo; i >= jrInfo.PositionFrom; i--)
      {
        if (symbolsIdRo[i] == (SymbolId)searchedNetSymbol)
          break;
        jrInfo.PositionTo--;
      }
    }
  }

  /// <summary>
  /// Gets the count of net needles in jacquard range.
  /// </summary>
  /// <param name="jrInfo">The jacquard range info.</param>
  /// <returns>The count of net needles in jacquard range.</returns>
  private int GetCountOfNetNeedlesInRange(JacquardRangeInfo jrInfo)
  {
    var netNeedles = 0;
    var symbolsIdRo = jrInfo.RowInPattern.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
    
    // is diagonal knitting
    if (SinglePattern.KnittingTechnology == KnittingTechnology.Diagonal)
    {
      if (jrInfo.PictureSide == JacquardPictureSide.Front || jrInfo.PictureSide == JacquardPictureSide.FrontAndRear)
      {
        for (var i = jrInfo.PositionFrom; i <= jrInfo.PositionTo; i++)
        {
          if (symbolsIdRo[i] == SymbolId.NetNormalFrontDiagonal ||
              symbolsIdRo[i] == SymbolId.NetReversedFrontDiagonal ||
              symbolsIdRo[i] == SymbolId.NetKnitToFrontDiagonal)
            netNeedles++;
        }
      }
      else
      {
        for (var i = jrInfo.PositionFrom; i <= jrInfo.PositionTo; i++)
        {
          if (symbolsIdRo[i] == SymbolId.NetNormalRearDiagonal ||
              symbolsIdRo[i] == SymbolId.NetReversedRearDiagonal ||
              symbolsIdRo[i] == SymbolId.NetKnitToRearDiagonal)
            netNeedles++;
        }
      }
    }
    else
    {
      // is no diagonal knitting
      var searchedNetSymbol = (ushort)((jrInfo.PictureSide == JacquardPictureSide.Front ||
                                        jrInfo.PictureSide == JacquardPictureSide.FrontAndRear)
                                         ? SymbolId.NetNormal | SymbolId.Front
                                         : SymbolId.NetNormal);
      for (var i = jrInfo.PositionFrom; i <= jrInfo.PositionTo; i++)
      {
        if (symbolsIdRo[i] == (SymbolId)searchedNetSymbol)
          netNeedles++;
      }
    }
    return netNeedles;
  }

  /// <summary>
  /// Gets the design rows from tile.
  /// </summary>
  /// <param name="tile">The tile.</param>
  /// <param name="regKe">The registered ke.</param>
  /// <returns>The list with design rows from tile.</returns>
  private static List<IRowData> GetDesignRowsFromTile(KeTile tile, IRegionizedModuleData regKe)
  {
    // Only design rows of the tile are returned. Other tile rows are dropped and not counted.
    var rowDatas = tile.RowList.Select(rowData => regKe.StateData.GetRowByIndex(rowData.RowIndex)).Where(row => row.IsDesignRow).ToList();

    return rowDatas;
  }

  /// <summary>
  /// Gets the jacquard ranges for inserting transition modules.
  /// </summary>
  private void GetJacquardRanges()
  {
    jacquardRanges.Clear();

    // fill with intersection data
    var intersectionDatas = new List<RowIntersectionData>(); 
    var moduleCollection = StateData.PatternProject.ModuleCollection;
    foreach (var row in StateData.Rows)
    {
      var intersectionData = new RowIntersectionData();

      // is the row selected
      if (selectedRanges.Any(e => row.RowIndex >= e.FromRowIndex && row.RowIndex <= e.ToRowIndex))
      {
        if (SinglePattern != null)
        {
          if (row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).Occurrences.Any(e => e.Key > 0))
          {
            var intersectionJacquardKeys = new Key16[StateData.NrOfNeedles];
            var intersectionKe = new KeKey16[StateData.NrOfNeedles];
            var single = Enumerable.Repeat(ModuleSubTypes.Undefined, StateData.NrOfNeedles).ToArray();

            var jacquardN = row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey);
            var kekeyN = row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);
            var selectionD = row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection);

            // find in the row all jacquards
            for (var i = 0; i < jacquardN.Length; i++)
            {
              // is needle not selected?
              if (UseSelection && !row.IsRowSelected && ((int)selectionD[i] & (int)SelectionKind.Used) != 
                    (int)SelectionKind.Used && !StateData.GetColumnByIndex(i).IsColumnSelected)
                continue;

              if (jacquardN[i].Key > 0)
              {
                // get ke and jacquard type
                var regHost = moduleCollection.GetModuleRegionHost(kekeyN[i].UnFlaggedKey);
                // Needles whose module is unknown, or is a jumping device, are left out of the
                // intersection.
                var jacType = regHost == null ? ModuleSubTypes.Undefined : (ModuleSubTypes)((IRegionizedModuleData)regHost.Module).ModuleSubType;

                // add jacquard to range entry
                if (jacType != ModuleSubTypes.XXXXJumpingDevice &&
                    jacType != ModuleSubTypes.Undefined)
                {
                  intersectionKe[i] = kekeyN[i];
                  intersectionJacquardKeys[i] = jacquardN[i].UnFlaggedKey;
                  single[i] = jacType;
                }
              }
            }

            intersectionData.IntersectionKeKey = intersectionKe;
            intersectionData.IntersectionJacquardType = single;
            intersectionData.IntersectionJacquardKey = intersectionJacquardKeys;
            intersectionData.Row = row;
            intersectionData.IsLastInRange = false;
            intersectionDatas.Add(intersectionData);
          }
        }
      }
    }

    // Is list with intersectionData empty
    if (intersectionDatas.Any())
    {
      // mark last row element
      intersectionDatas.Last().IsLastInRange = true;
      // mark any last row element in current row
      for (var i = 0; i < intersectionDatas.Count - 1; i++)
      {
        var ird = intersectionDatas[i];
        // A gap of two or more row indices ends a block, so the row before the gap is last in its
        // range.
        if (intersectionDatas[i + 1].Row.RowIndex - ird.Row.RowIndex >= 2)
          ird.IsLastInRange = true;
      }

      // Walks the rows bottom to top in adjacent pairs. v keeps the jacquard types that the lower
      // row has and the upper row lacks, i.e. where jacquard ends.
      for (var j = intersectionDatas.Count - 1; j > 0; j--)
      {
        var currentRow = intersectionDatas[j];
        var prevRow = intersectionDatas[j - 1];
        if (prevRow.Row.RowIndex == currentRow.Row.RowIndex - 1)
        {
          // check intersections between currentRow and previousRow
          var v = new ModuleSubTypes[StateData.NrOfNeedles];

          // The appearing jacquards before the end of jacquard in current row 
          // will be replaced with jacquards that follow in the range after the first jacquard in next row.
          for (var i = 0; i < StateData.NrOfNeedles; i++)
          {
            if (currentRow.IntersectionJacquardType[i] == ModuleSubTypes.Undefined && 
                prevRow.IntersectionJacquardType[i] > ModuleSubTypes.Undefined)
            {
              v[i] = prevRow.IntersectionJacquardType[i];
            }
          }

          MakeRangesFromIntersection(prevRow.Row, prevRow.IntersectionJacquardKey, v);

          // make ranges for current row after intersection
          if (currentRow.IsLastInRange)
            MakeRangesFromIntersection(currentRow.Row, currentRow.IntersectionJacquardKey, currentRow.IntersectionJacquardType);
        }
      }
    }
  }

  /// <summary>
  /// Gets the KE either directly or access via id from PhxSolution.
  /// </summary>
  /// <param name="idKe">The id corresponding to the ke.</param>
  /// <param name="doLocalize"> Set to true if ke is to be localized. </param>
  /// <returns>KE from Database.</returns>
  private IRegionizedModuleData GetKeFromDbAndLocalize(UnionKeKeyOrId idKe, bool doLocalize=true)
  {
    // get ke from library via gui
    var phxProcessUnit = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
    phxProcessUnit.State = StateData;
    // Modules reported as coming from M1 are rejected with a message.
    if (phxProcessUnit.GetKeDataFromGuid(idKe.Id, out var request, null) == KeFromDbReturnValue.KeIsFromM1)
    {
      messages.Add(new JTD_UnsupportedM1ModuleMessage(idKe.Id));
      return null;
    }

    if (request == null)
    {
      // no ke in db
      messages.Add(new JTD_KeNotInDbMessage(idKe.Id));
      return null;
    }

    // regionize and convert to technic (for knitting or diagonal-knitting)
    var regionKindOfKe = SinglePattern.KnittingTechnology == KnittingTechnology.Diagonal ? ModuleRegionKind.FwaModuleRegion0 : ModuleRegionKind.Undefined;
    if (idKe.KnittingTechnology.HasValue)
      regionKindOfKe = idKe.KnittingTechnology == KnittingTechnology.Diagonal ? ModuleRegionKind.FwaModuleRegion0 : ModuleRegionKind.Undefined;

    IRegionizedModuleData moduleRegion;
    if (doLocalize)
    {
      // Localization runs with the transaction paused, and it is resumed right after.
      TransactionManagerInstance.PauseTransaction();
      var localizeModule = DependencyInjectionFactory.GetInstance<ILocalizer>();
      localizeModule.LocalizeKnittingElement(request, StateData.PatternProject.ModuleCollection, out var hostInDb);
      moduleRegion = hostInDb?.GetRegionizedModule(regionKindOfKe);
      TransactionManagerInstance.ResumeTransaction();
    }
    else
    {
      // no localization, use given module
      var hostWithoutDb = DependencyInjectionFactory.GetInstance<IModuleRegionHost>();
      hostWithoutDb.Module = request;
      moduleRegion = hostWithoutDb.GetRegionizedModule(regionKindOfKe);
    }

    // check the regionized ke, there should be a 55- or 55-90+ or 55-90- variant
    if (moduleRegion == null)
    {
      // The message depends on the variant that was looked for, all-needle or 1x1.
      if (regionKindOfKe == ModuleRegionKind.Undefined)
        messages.Add(new JTD_KeVariantErrorAllNeedlesMessage());
      else
        messages.Add(new JTD_KeVariantError1x1Message());

      return null;
    }

    return moduleRegion;
  }

  /// <summary>
  /// Gets the positions of net needles in the row for the jacquard.
  /// </summary>
  /// <param name="row">The current row.</param>
  /// <param name="pictureSide">The picture side of the jacquard.</param>
  /// <param name="fromPos">From position in the row.</param>
  /// <param name="toPos">To position in the row.</param>
  /// <returns>The list with found needle positions, or empty list if nothing found.</returns>
  private List<int> GetPositionsOfNetNeedles(IRowData row, JacquardPictureSide pictureSide, int fromPos, int toPos)
  {
    var posNetNeedles = new List<int>();
    var symbolsIdRO = row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);

    // is diagonal knitting
    if (SinglePattern.KnittingTechnology == KnittingTechnology.Diagonal)
    {
      if (pictureSide == JacquardPictureSide.Front || pictureSide == JacquardPictureSide.FrontAndRear)
      {
        for (var i = fromPos; i <= toPos; i++)
        {
          if (symbolsIdRO[i] == SymbolId.NetNormalFrontDiagonal ||
              symbolsIdRO[i] == SymbolId.NetReversedFrontDiagonal ||
              symbolsIdRO[i] == SymbolId.NetKnitToFrontDiagonal)
            posNetNeedles.Add(i);
        }
      }
      else
      {
        for (var i = fromPos; i <= toPos; i++)
        {
          if (symbolsIdRO[i] == SymbolId.NetNormalRearDiagonal ||
              symbolsIdRO[i] == SymbolId.NetReversedRearDiagonal ||
              symbolsIdRO[i] == SymbolId.NetKnitToRearDiagonal)
            posNetNeedles.Add(i);
        }
      }
    }
    else
    {
      // is no diagonal knitting
      var searchedNetSymbol = (ushort)(((pictureSide == JacquardPictureSide.Front) ||
                                        (pictureSide == JacquardPictureSide.FrontAndRear)) ? SymbolId.NetNormal | SymbolId.Front 
                                        : SymbolId.NetNormal);
      for (var i = fromPos; i <= toPos; i++)
      {
        if (symbolsIdRO[i] == (SymbolId)searchedNetSymbol)
          posNetNeedles.Add(i);
      }
    }
    return posNetNeedles;
  }


  /// <summary>
  /// Gets the jacquard ranges for fillings.
  /// </summary>
  /// <param name="jrInfo">The jacquard range info.</param>
  /// <param name="nextRow">The next row in pattern.</param>
  /// <returns>The list with jacquard ranges for filling.</returns>
  private List<JacquardRangeInfo> GetRangesForFilling(JacquardRangeInfo jrInfo, IRowData nextRow = null)
  {
    var rowToFills = new List<IRowData>();

    if (nextRow == null)
    {
      nextRow = jrInfo.RowInPattern;
      nextRow = StateData.GetNextRow(nextRow);
    }

    if (jrInfo.RowsToFillWithNeedleActions != null)
      rowToFills.AddRange(jrInfo.RowsToFillWithNeedleActions);

    // The count starts at the index distance to the next row, so a directly adjacent row counts 1.
    // Each further empty row adds one.
    var emptyRowCount = nextRow == null ? 0 : nextRow.RowIndex - jrInfo.RowInPattern.RowIndex;
    var returnList = new List<JacquardRangeInfo>();

    while (nextRow != null)
    {
      // Only the columns of the current range are compared. Jacquard outside
      // PositionFrom..PositionTo does not stop the upward search.
      var jacquardKeys = nextRow.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).Skip(jrInfo.PositionFrom).
                                 Take(jrInfo.PositionTo - jrInfo.PositionFrom + 1).
                                 Select(a => a.UnFlaggedKey).ToList();

      // check if next row has empty cells for the jacquard range
      if (!jacquardKeys.Any(e => e.Key > 0))
      {
        // empty cells: check if next row has fewer rows between than minimal row count
        if (emptyRowCount >= CountGapInRows)
        {
          // no more rows to fill, return jrInfo to be filled
          jrInfo.RowsToFillWithNeedleActions = null;
          returnList.Add(jrInfo);
          return returnList;
        }
        rowToFills.Add(nextRow);
      }
      else
      {
        // jacquard cells: setup filling
        jrInfo.RowsToFillWithNeedleActions = rowToFills;

        returnList = SplitJacquardRangeInfo(jrInfo, jacquardKeys, nextRow);

        return returnList;
      }

      // increment empty rows count and get next row
      emptyRowCount++;
      nextRow = StateData.GetNextRow(nextRow);
    }

    // no more rows
    jrInfo.RowsToFillWithNeedleActions = null;
    returnList.Add(jrInfo);

    return returnList;
  }

  /// <summary>
  /// Gets the KE either directly or access via id from PhxSolution.
  /// </summary>
  /// <param name="idKe">The id corresponding to the KE.</param>
  /// <param name="knittingTechnology">The knitting technology of the pattern.</param>
  /// <param name="doLocalize"> Local copies of library pattern is to be used? </param>
  private IRegionizedModuleData GetRegionizedKe(UnionKeKeyOrId idKe, KnittingTechnology knittingTechnology, bool doLocalize = true)
  {
    IRegionizedModuleData ke = null;
    if (idKe.IsId)
    {
      ke = GetKeFromDbAndLocalize(idKe, doLocalize);

      if (ke == null)
        return null;
    }
    else
    {
      // local ke
      var patternProject = StateData.PatternProject;
      // A local key not found in the module collection returns null.
      if (patternProject.ModuleCollection.GetModuleRegionHost(idKe.Key)?.Module is { } keData)
      {
        var regionKindOfKe = knittingTechnology == KnittingTechnology.Diagonal ? ModuleRegionKind.FwaModuleRegion0 : ModuleRegionKind.Undefined;

        TransactionManagerInstance.PauseTransaction();
        var localizeModule = DependencyInjectionFactory.GetInstance<ILocalizer>();
        localizeModule.LocalizeKnittingElement(keData, patternProject.ModuleCollection, out var hostInDb);
        ke = hostInDb?.GetRegionizedModule(regionKindOfKe);
        TransactionManagerInstance.ResumeTransaction();
      }
    }

    return ke;
  }

  /// <summary>
  /// Gets the tile from KE suitable for insert transition.
  /// </summary>
  /// <param name="pictureSide">The picture side.</param>
  /// <param name="jacType">The jacquard type.</param>
  /// <param name="keTransitionLocal">The filled localized ke.</param>
  /// <returns>The tile from specified transition module.</returns>
  private static KeTile GetTileFromKe(JacquardPictureSide pictureSide, ModuleSubTypes jacType, IRegionizedModuleData keTransitionLocal)
  {
    if (keTransitionLocal == null)
      return null;

    // Tiles are gathered over all rows of the module.
    var tiles = keTransitionLocal.GetTilesOfKe(0, keTransitionLocal.StateData.NrOfRows - 1).ToList();
    if (tiles.Any())
    {
      // Tiles must match the picture side and contain a NetNoteEndBelow row. The symbols of that
      // row decide which jacquard type the tile fits.
      var sameSide = tiles.FindAll(e=>
                                     e.AttribValues?.JacquardPictureSide == pictureSide);
      if (sameSide.Any())
      {
        foreach (var sameTile in sameSide)
        {
          // get repeat ranges
          var s = sameTile.RowList.FirstOrDefault(e => e.SymbolId == SymbolId.NetNoteEndBelow);
          if (s == null)
            continue;

          // get symbols
          var symbols = keTransitionLocal.StateData.GetRowByIndex(s.RowIndex).GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);

          // Each module type needs its own note symbol in the tile's NetNoteEndBelow row.
          if (jacType == ModuleSubTypes.FwaJacquardModuleType1 && symbols.ToList().Contains(SymbolId.FwaNoteNetKnitToFront))
          {
            return sameTile;
          }

          if (jacType == ModuleSubTypes.FwaJacquardModuleType2 && symbols.ToList().Contains(SymbolId.FwaNoteNetKnitToRear))
          {
            return sameTile;
          }

          if (jacType == ModuleSubTypes.FwaJacquardModuleType3 && symbols.ToList().Contains(SymbolId.FwaNoteNetKnitToArbFront))
          {
            return sameTile;
          }

          if (jacType == ModuleSubTypes.FwaJacquardModuleType4 && symbols.ToList().Contains(SymbolId.FwaNoteNetKnitToArbRear))
          {
            return sameTile;
          }

          if (jacType == ModuleSubTypes.FwaJacquardModuleType5 && symbols.ToList().Contains(SymbolId.FwaNoteNoNet))
          {
            return sameTile;
          }

          if (jacType == ModuleSubTypes.FwaJacquardModuleType6 && symbols.ToList().Contains(SymbolId.FwaNoteNetReversedFront))
          {
            return sameTile;
          }
        }

        // If no tile matches the type, the third tile on the same side is used when at least three
        // exist.
        if (sameSide.Count >= 3)
          return sameSide.ElementAt(2);
      }
    }

    return null;
  }

  /// <summary>
  /// Determines whether the range is valid for insert.
  /// </summary>
  /// <param name="row">The row.</param>
  /// <param name="fromPos">From position in the row.</param>
  /// <param name="toPos">To position in the row.</param>
  /// <param name="pictureSide">The picture side of jacquard.</param>
  /// <returns>
  ///   <c>true</c> if range is valid for insert; otherwise, <c>false</c>.
  /// </returns>
  private bool IsRangeValidForInsert(IRowData row, int fromPos, int toPos, JacquardPictureSide pictureSide)
  {
    // Without the flag every range is accepted.
    if (!DoOnlyWithStitchTransferAndSameColor)
      return true;

    // colors must be equal
    var colorsDistinct = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront)
                            .Skip(fromPos).Take(toPos - fromPos + 1).ToList()
                            .FindAll(e => e.Key > 0).ToHashSet().Count;
    if (colorsDistinct > 1)
      return false;

    var l1 = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront)
                .Skip(fromPos).Take(toPos - fromPos + 1).ToHashSet();
    var l2 = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear)
                .Skip(fromPos).Take(toPos - fromPos + 1).ToHashSet();

    // all needles on the picture side should be Knit, otherwise all needles on the other side should be FloatBelow
    if (pictureSide == JacquardPictureSide.Front || pictureSide == JacquardPictureSide.FrontAndRear)
    {
      // Valid when the picture side is all Knit, or else the other side is all FloatBelow.
      if (l1.Any(e => e != NeedleActionId.Stitch))
      {
        if (l2.Any(e => e != NeedleActionId.FloatBelow))
          return false;
      }
    }
    else
    {
      if (l2.Any(e => e != NeedleActionId.Stitch))
      {
        if (l1.Any(e => e != NeedleActionId.FloatBelow))
          return false;
      }
    }
    return true;
  }

  /// <summary>
  /// Makes the ranges that should be inserted from intersection row between two ranges of jacquard.
  /// </summary>
  /// <param name="row">The row.</param>
  /// <param name="intersection">The intersection.</param>
  /// <param name="jacTypes">The jac types.</param>
  private void MakeRangesFromIntersection(IRowData row, Key16[] intersection, ModuleSubTypes[] jacTypes)
  {
    if (row == null)
      return;

    var pos = new List<int>();
    // pos collects the start of each run of equal types. Example: [A,A,None,B,B] gives 0, 2 and 3,
    // and thus ranges 0..1 (A) and 3..4 (B); the None run is skipped.
    var jacCurrType = jacTypes[0];
    if (jacCurrType != ModuleSubTypes.Undefined)
      pos.Add(0);

    if (SinglePattern == null)
      return;

    for (var i = 0; i < StateData.NrOfNeedles; i++)
    {
      if (jacTypes[i] == jacCurrType)
        continue;

      pos.Add(i);
      jacCurrType = jacTypes[i];
    }

    // get all inside shapes of the row to prevent including empty areas
    var rowShapes = row.GetInsideShapeSpans().ToList();

    // Each run's range ends one needle before the next change point, and the last run ends at
    // NrOfNeedles - 1.
    for (var i = 0; i < pos.Count; i++)
    {
      var from = pos[i];
      if (jacTypes[from] == ModuleSubTypes.Undefined)
        continue;

      var jrInfo = new JacquardRangeInfo { PositionFrom = from, JacquardType = jacTypes[from] };
      if (i < pos.Count - 1)
        jrInfo.PositionTo = pos[i + 1] - 1;
      else
        jrInfo.PositionTo = StateData.NrOfNeedles - 1;

      // A range covering exactly one inside shape span is skipped.
      if (rowShapes.Any(e => e.Start == jrInfo.PositionFrom && e.Start + e.Count - 1 == jrInfo.PositionTo))
        continue;

      // Type 6 is handled as jacquard only in diagonal knitting. It is always a filling candidate.
      var isJacquard = jrInfo.JacquardType == ModuleSubTypes.FwaJacquardModuleType2 ||
                       jrInfo.JacquardType == ModuleSubTypes.FwaJacquardModuleType3 ||
                       jrInfo.JacquardType == ModuleSubTypes.FwaJacquardModuleType4 ||
                       jrInfo.JacquardType == ModuleSubTypes.FwaJacquardModuleType5 ||
                       ((SinglePattern.KnittingTechnology == KnittingTechnology.Diagonal) &&
                       jrInfo.JacquardType == ModuleSubTypes.FwaJacquardModuleType6);

      // only rows with transitions insert and needleaction filling types are accepted
      var isNeedleFilling = jrInfo.JacquardType == ModuleSubTypes.FwaJacquardModuleType1 ||
                            jrInfo.JacquardType == ModuleSubTypes.FwaJacquardModuleType6;
      if (!isJacquard && !isNeedleFilling)
        continue;

      jrInfo.JacquardKey = intersection[from];
      jrInfo.RowInPattern = row;
      // Throws if the jacquard key is not in the jacquard table.
      jrInfo.PictureSide = tableJacquard[new Key16(jrInfo.JacquardKey.Key)].PictureSide;

      // correct range with selection if any made
      if (UseSelection)
        CorrectRangeWithSelection(jrInfo);

      var c = GetCountOfNetNeedlesInRange(jrInfo);
      // Ranges with at least CountNetNeedles net needles get a transition; jacquard types are
      // trimmed to their net needles first. Filling types with no net needle are added untrimmed.
      if (c >= CountNetNeedles)
      {
        // decrease to the net needles if jacquard
        if (isJacquard)
          DecreaseRangeToNetNeedles(jrInfo);
        jacquardRanges.Add(jrInfo);
      }
      else if ((c == 0) && isNeedleFilling)
      {
        // nothing to decrease here, add directly
        jacquardRanges.Add(jrInfo);
      }
    }
  }

  /// <summary>
  /// Gets the row range for net-end transition. It contains countRowsInDesign rows in design from rows between row.
  /// </summary>
  /// <param name="row">The row.</param>
  /// <param name="countRows">The count rows in design.</param>
  /// <param name="isBelow">if set to <c>true</c> [is below].</param>
  /// <returns>
  /// The list with the rows.
  /// </returns>
  private List<IRowData> GetRowsForOverwriteTransition(IRowData row, int countRows, bool isBelow)
  {
    var rowList = new List<IRowData>();

    // find in what range the row is and initialize to next/before range position index
    var visualRowIndex = visualRowRanges.FindIndex(e => row.RowIndex >= e.From && row.RowIndex <= e.To);

    // found below or above
    if (isBelow)
    {
      // The below direction returns nothing from the first visual range.
      if (visualRowIndex == 0)
        return rowList;

      var i = 0;
      while (i < countRows)
      {
        if (visualRowIndex == 0)
        {
          rowList.Reverse();
          return rowList;
        }
        visualRowIndex--;
        // One knit row is taken per visual range. A range without a knit row adds nothing, and the
        // search moves to the next range.
        if (visualRowIndex < 0) continue;
        var range = visualRowRanges.ElementAt(visualRowIndex);
        var j = range.To;
        while (j >= range.From)
        {
          row = StateData.GetRowByIndex(j);
          if (row.IsKnitRow)
          {
            rowList.Add(row);
            i++;
            break;
          }
          j--;
        }
      }
      rowList.Reverse();
    }
    else
    {
      var i = 0;
      while (i < countRows)
      {
        visualRowIndex++;
        // Stops at the last visual range and returns fewer rows than asked.
        if (visualRowIndex >= visualRowRanges.Count)
          break;
        var range = visualRowRanges.ElementAt(visualRowIndex);
        var j = range.From;
        while (j <= range.To)
        {
          row = StateData.GetRowByIndex(j);
          if (row.IsKnitRow)
          {
            rowList.Add(row);
            i++;
            break;
          }
          j++;
        }
      }
    }

    return rowList;
  }

  /// <summary>
  /// Splits the jacquard range information.
  /// This correct function is to avoid split of jacquards with transition-module.
  /// </summary>
  /// <param name="jrInfo">The jacquard range info.</param>
  /// <param name="jacKeysInJrInfo">The jacquard keys in jacquard range info.</param>
  /// <param name="nextRow">The next row.</param>
  /// <returns>The jacquard list for filling.</returns>
  private List<JacquardRangeInfo> SplitJacquardRangeInfo(JacquardRangeInfo jrInfo, List<Key16> jacKeysInJrInfo, IRowData nextRow)
  {
    var returnList = new List<JacquardRangeInfo>();
    var bufList = new List<JacquardRangeInfo>();
    // Splits the range by the next row's jacquard cells. Runs with a jacquard key are trimmed to
    // net needles and returned for a transition. Runs without one go to bufList, and the search
    // continues upward from the same nextRow. Example: From 20 and keys [5,5,0,0,7] give 20..21
    // (returned), 22..23 (searched further) and 24..24 (returned).
    var isMic = jacKeysInJrInfo.First().Key != 0;

    // split jrInfo
    var from = 0;
    // count is the index of the run's last cell relative to from, so PositionTo = PositionFrom +
    // from + count. It starts at -1 because the first cell is counted inside the loop.
    var count = -1;
    for (var i = 0; i < jacKeysInJrInfo.Count; i++)
    {
      if (isMic)
      {
        isMic = jacKeysInJrInfo[i].Key != 0;

        if (!isMic)
        {
          var jrInfoNew = jrInfo.CreateCopy();
          jrInfoNew.PositionFrom = jrInfo.PositionFrom + from;
          jrInfoNew.PositionTo = jrInfo.PositionFrom + from + count;
          DecreaseRangeToNetNeedles(jrInfoNew);
          from = i;
          count = 0;
          returnList.Add(jrInfoNew);
        }
        else
          count++;
      }
      else
      {
        isMic = jacKeysInJrInfo[i].Key != 0;
        if (isMic)
        {
          var jrInfoNew = jrInfo.CreateCopy();
          jrInfoNew.PositionFrom = jrInfo.PositionFrom + from;
          jrInfoNew.PositionTo = jrInfo.PositionFrom + from + count;
          from = i;
          count = 0;
          bufList.Add(jrInfoNew);
        }
        else
          count++;
      }
    }
    // The final run is closed here. isMic still holds the state of the last cell and decides which
    // list receives it.
    var jrInfoNew2 = jrInfo.CreateCopy();
    jrInfoNew2.PositionFrom = jrInfo.PositionFrom + from;
    jrInfoNew2.PositionTo = jrInfo.PositionFrom + from + count;

    if (!isMic)
    {
      // last jrInfo
      bufList.Add(jrInfoNew2);
    }
    else
    {
      DecreaseRangeToNetNeedles(jrInfoNew2);
      returnList.Add(jrInfoNew2);
    }

    // ok, get data for next rows
    foreach (var jrInf in bufList)
      returnList.AddRange(GetRangesForFilling(jrInf, nextRow));

    return returnList;
  }
  #endregion
}
