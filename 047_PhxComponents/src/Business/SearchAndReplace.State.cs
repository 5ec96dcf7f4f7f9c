using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Business
{
  /// <summary>
  /// Class for Search and Replace (FC-185321)
  /// </summary>
  internal partial class SearchAndReplace : ISearchAndReplace
  {
    /// <summary>
    /// Provides an instance of a <see cref="ISearchQueryParser"/>.
    /// </summary>
    private readonly ISearchQueryParser searchQueryParser = DependencyInjectionFactory.GetInstance<ISearchQueryParser>();

    /// <summary>
    /// Initializes a new instance of the <see cref="SearchAndReplace" /> class.
    /// </summary>
    public SearchAndReplace()
    {
      // Both handlers and the status receive this instance, so they are created before any other
      // member is used.
      ReplaceNeedleDataHandler = new ReplaceNeedleDataHandler(this);
      SelectionHandler = new SelectionHandler(this);

      CurrentStatus = new SearchAndReplaceStatus(this);
    }

    /// <summary>
    /// Gets or sets a value indicating whether additive selection mode is activated.
    /// </summary>
    /// <value><c>true</c> if [additive selection mode]; otherwise, <c>false</c>.</value>
    public bool DoAddSelectionRange { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is additive selection on.
    /// </summary>
    /// <value>
    ///   <c>true</c> if [additive selection on]; otherwise, <c>false</c>.
    /// </value>
    public bool DoAddExchangeRange { get; set; }

    /// <summary>
    /// Gets or sets the direction of the search.
    /// </summary>
    public SearchDirection SearchDirection { get; set; }

    /// <summary>
    /// The source for the search.
    /// </summary>
    public IStateDataBase? SearchSourceStateData { get; private set; }

    /// <summary>
    /// The target for the search.
    /// </summary>
    public IStateDataBase? SearchTargetStateData { get; private set; }

    /// <summary>
    /// Get or set the current working area mode.
    /// </summary>
    public WorkingArea WorkingArea { get; set; }

    /// <summary>
    /// Gets the edging type.
    /// </summary>
    public EdgingType EdgingType { get; private set; }

    /// <summary>
    /// Gets the current status.
    /// </summary>
    /// <value>
    /// The current status.
    /// </value>
    internal SearchAndReplaceStatus CurrentStatus { get; }

    /// <summary>
    /// Gets the replace needle data handler.
    /// </summary>
    internal ReplaceNeedleDataHandler ReplaceNeedleDataHandler { get; }

    /// <summary>
    /// Gets the selection handler.
    /// </summary>
    internal SelectionHandler SelectionHandler { get; }

    /// <summary>
    /// Get or set working mode
    /// Available implemented modes are singlejersey and combiline (only for
    /// purposes of differentiated full needle application handling)
    /// Still not implemented and handled: doublejersey and jacquard
    /// </summary>
    public WorkingMode WorkingMode { get; set; }

    /// <summary>
    /// Gets the current search hit.
    /// </summary>
    public Position<int>? GetCurrentSearchHit()
    {
      if (SelectionHandler.IsActualHitPositionFound)
      {
        // A selection position one past the last needle of the row is reported as needle 0 of the
        // same row, so callers never get an X equal to NrOfNeedles.
        if (CurrentStatus.SelectionPosition.X == SearchTargetStateData.NrOfNeedles)
        {
          return new Position<int>(0, CurrentStatus.SelectionPosition.Y);
        }

        return CurrentStatus.SelectionPosition;
      }

      // Null means the selection handler has no hit at the current position; SelectionPosition is
      // not consulted then.
      return null;
    }

    /// <summary>
    /// Replaces the datas with update after transaction close.
    /// </summary>
    /// <param name="stateDataChangedMessages">The kind of change.</param>
    public void UpdateAfterTransactionClose(IList<StateDataChangedMessage> stateDataChangedMessages)
    {
      // The search range is refreshed on every transaction close, even when no search update
      // follows.
      UpdateSearchRange();

      var doUpdateSearch = false;
      // Change kinds, needle data kinds and control data kinds are gathered over all messages
      // first, so UpdateSearch sees the whole transaction and not only the message that triggered
      // it.
      List<StateDataChangedMessage.ChangeKind> messageKindsAll = new List<StateDataChangedMessage.ChangeKind>();
      List<NeedleDataKind> changedNeedleDataKinds = new List<NeedleDataKind>();
      HashSet<ControlDataKind> changedControlDataKinds = new HashSet<ControlDataKind>();

      foreach (var stateDataChangedMessage in stateDataChangedMessages)
      {
        messageKindsAll.Add(stateDataChangedMessage.Kind);

        foreach (var changedNeedleData in stateDataChangedMessage.ChangedNeedleData)
        {
          changedNeedleDataKinds.Add(changedNeedleData);
        }

        foreach (var changedControlData in stateDataChangedMessage.ChangedControlData)
        {
          changedControlDataKinds.Add(changedControlData);
        }
      }

      // The constraint check does not depend on the message, so with no needle or control
      // constraints and no pattern element search no message ever triggers an update.
      foreach (var stateDataChangedMessage in stateDataChangedMessages)
      {
        if (CurrentStatus.SearchConstraintsControlData.Any() ||
            CurrentStatus.SearchConstraintsNeedleData.Any() ||
            CurrentStatus.IsPatternElementSearch)
        {
          // Any control data change, a size change, or any needle data change other than Selected
          // is enough to refresh, and the first match ends the scan.
          if (stateDataChangedMessage.ChangedControlData.Any())
          {
            doUpdateSearch = true;
            break;
          }

          if (stateDataChangedMessage.Kind.HasFlag(StateDataChangedMessage.ChangeKind.SizeChanged))
          {
            doUpdateSearch = true;
            break;
          }

          if (stateDataChangedMessage.ChangedNeedleData.Any(itm => itm != NeedleDataKind.Selection))
          {
            doUpdateSearch = true;
            break;
          }

          // A change to Selected alone matters only when searching in the selection; otherwise
          // selection changes, including those made by this class, do not start a new search.
          if (CurrentStatus.SearchInSelection)
          {
            if (stateDataChangedMessage.ChangedNeedleData.Any(itm => itm == NeedleDataKind.Selection))
            {
              doUpdateSearch = true;
              break;
            }
          }
        }
      }

      if (doUpdateSearch)
      {
        UpdateSearch(messageKindsAll, changedNeedleDataKinds, changedControlDataKinds);
      }
    }

    /// <summary>
    /// Replaces the datas with workingArea kind.
    /// </summary>
    /// <param name="workingArea">Type of the workingArea.</param>
    /// <param name="moduleRegionData">The module region.</param>
    public void UpdateWorkingArea(WorkingArea workingArea, IModuleRegionData? moduleRegionData = null)
    {
      // Nothing is recomputed when the working area is unchanged, and then the module region
      // argument is ignored.
      if (WorkingArea != workingArea)
      {
        WorkingArea = workingArea;
        CurrentStatus.WorkingModuleRegionData = moduleRegionData;
        // The range is set before the needle and control data are rebuilt, and the hits are
        // selected last, because each step reads the result of the one before.
        UpdateSearchRange();

        UpdateSearchNeedleData();
        UpdateSearchControlData();

        UpdateSearchHits();
      }
    }

    /// <summary>
    /// Updates the working mode.
    /// </summary>
    /// <param name="workingMode">The working mode.</param>
    public void UpdateWorkingMode(WorkingMode workingMode)
    {
      WorkingMode = workingMode;
    }

    /// <summary>
    /// Updates the pattern element mode.
    /// </summary>
    /// <param name="isPatternElementSearch">The is pattern element search.</param>
    /// <param name="isPatternElementReplaceExchange">The is pattern element replace exchange.</param>
    public void UpdatePatternElementMode(bool isPatternElementSearch, bool isPatternElementReplaceExchange)
    {
      // Hits are reselected right away so the highlighting follows the new mode.
      CurrentStatus.IsPatternElementSearch = isPatternElementSearch;
      CurrentStatus.IsPatternElementReplaceExchange = isPatternElementReplaceExchange;

      UpdateSearchHits();
    }

    /// <summary>
    /// Clears all constraints and resets search RegEx templates.
    /// </summary>
    public void ClearAllConstraints()
    {
      // Search, replace and exchange lists are all emptied; caches and the current selection are
      // left as they are.
      CurrentStatus.SearchConstraintsControlData.Clear();
      CurrentStatus.SearchConstraintsNeedleData.Clear();
      CurrentStatus.ReplaceListControlData.Clear();
      CurrentStatus.ReplaceListNeedleData.Clear();
      CurrentStatus.ExchangeListNeedleData.Clear();
      CurrentStatus.ExchangeListControlData.Clear();
    }

    /// <summary>
    /// Gets the debug status.
    /// </summary>
    /// <returns>String.</returns>
    public string GetDebugStatus()
    {
      return string.Empty;
    }

    /// <summary>
    /// Changes the source state.
    /// </summary>
    /// <param name="newSearchSourceStateData">The new search source state data.</param>
    public void ChangeSourceState(IStateDataBase newSearchSourceStateData)
    {
      // The source is compared by reference, so an equal but distinct state object still restarts
      // the search.
      if (!ReferenceEquals(SearchSourceStateData, newSearchSourceStateData))
      {
        SearchSourceStateData = newSearchSourceStateData;

        // Interrupt clears the old highlighting and caches before Proceed rebuilds them from the
        // new source.
        Interrupt();
        Proceed();
      }
    }

    /// <summary>
    /// Interrupt search process.
    /// </summary>
    public void Interrupt()
    {
      // Only the target state is cleared, because the highlighting is written there.
      IStateDataBase seachState = SearchTargetStateData;

      //
      //clear the select
      //
      for (int iRow = 0; iRow < seachState.NrOfRows; iRow++)
      {
        IRowData rowData = seachState.GetRowByIndex(iRow);

        INeedleDataSelectionRw needleDataSelection = rowData.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).GetWriteable();

        for (int iNeedle = 0; iNeedle < seachState.NrOfNeedles; iNeedle++)
        {
          // Selected and AdditiveSelected are removed from every needle; other selection bits such
          // as Pointer are kept.
          needleDataSelection[iNeedle] = needleDataSelection[iNeedle] & ~SelectionKind.Selection;
          // other version (no additive selection kind here): needleDataSelection[iNeedle] = needleDataSelection[iNeedle] & ~SelectionKind.AdditiveSelected;
        }

        // The selection marks on control data are cleared for both kinds as well.
        // other version: rowData.ClearSelectedCds(SelectionKind.AdditiveSelected);

        rowData.ClearSelectedCds(SelectionKind.Selection);

        // The writeable copy must be stored back into the row, or the cleared bits have no effect.
        rowData.Set(NeedleDataKind.Selection, needleDataSelection);
      }

      // Both caches are reset so the next count is computed again and not taken from the old
      // state.
      CurrentStatus.Cache.ResetSearchCache();
      CurrentStatus.ExchangeCache.ResetExchangeCache();
    }

    /// <summary>
    /// Proceed search process.
    /// </summary>
    public void Proceed()
    {
      // The range and the search and exchange data are rebuilt before the selection handler runs,
      // because it works on this data.
      UpdateSearchRange();

      UpdateSearchNeedleData();
      UpdateSearchControlData();

      UpdateExchangeNeedleData();
      UpdateExchangeControlData();

      SelectionHandler.Proceed();

      // Search hits are selected only when there is something to search for, so an empty query
      // leaves the pattern unmarked.
      if (CurrentStatus.SearchConstraintsNeedleData.Any() ||
          CurrentStatus.SearchConstraintsControlData.Any() ||
          CurrentStatus.SearchPatternElement.PatternElement != null)
      {
        UpdateSearchHits();
      }

      // Exchange hits follow the same rule, using the exchange lists and the exchange pattern
      // element.
      if (CurrentStatus.ExchangeListNeedleData.Any() ||
          CurrentStatus.ExchangeListControlData.Any() ||
          CurrentStatus.ExchangePatternElement.PatternElement != null)
      {
        UpdateExchangeHits();
      }
    }

    /// <summary>
    /// Updates the search forward.
    /// </summary>
    /// <param name="searchDirection">The search direction.</param>
    public void UpdateSearchDirection(SearchDirection searchDirection)
    {
      SearchDirection = searchDirection;

      // Changing direction moves straight to the next hit in the new direction.
      SelectionHandler.SelectNextSearchHit();
    }

    /// <summary>
    /// Gets the search result count.
    /// </summary>
    /// <param name="searchResultMode">The search result mode.</param>
    /// <returns>int.</returns>
    public int GetSearchResultCount(SearchResultMode searchResultMode)
    {
      switch (searchResultMode)
      {
        case SearchResultMode.NeedleResult:

          // The needle count is cached until Interrupt resets the cache; the other modes are
          // counted on every call.
          if (CurrentStatus.Cache.SearchResultCount.HasValue)
          {
            return CurrentStatus.Cache.SearchResultCount.Value;
          }

          // Each row's set bits are summed, so the count is the number of hit needles, not the
          // number of hit rows.
          int needleNeedleResultCount = GetNeedleDataSearchResult().Sum(SearchAndReplaceUtilities.SumBitArray);
          CurrentStatus.Cache.SearchResultCount = needleNeedleResultCount;

          return needleNeedleResultCount;

        case SearchResultMode.KnittingElementResult:
          return GetKnittingElementResult();

        case SearchResultMode.ControlResult:
          return GetControlDataSearchResult().Count;

        case SearchResultMode.ReplaceResult:
          return CombineReplaceResultCount();

        default:
          // Modes not listed here count as zero.
          return 0;
      }
    }

    /// <summary>
    /// Gets the exchange result count.
    /// </summary>
    /// <param name="searchResultMode">The search result mode.</param>
    /// <returns>int.</returns>
    public int GetExchangeResultCount(SearchResultMode searchResultMode)
    {
      switch (searchResultMode)
      {
        case SearchResultMode.NeedleResult:

          // Same caching as the search count, held in the exchange cache.
          if (CurrentStatus.ExchangeCache.ExchangeResultCount.HasValue)
          {
            return CurrentStatus.ExchangeCache.ExchangeResultCount.Value;
          }

          int needleResultCount = GetNeedleDataExchangeResult().Sum(SearchAndReplaceUtilities.SumBitArray);
          CurrentStatus.ExchangeCache.ExchangeResultCount = needleResultCount;

          return needleResultCount;

        case SearchResultMode.KnittingElementResult:
          return GetKnittingElementExchangeResult();

        case SearchResultMode.ControlResult:
          return GetControlDataExchangeResult().Count;

        default:
          // The replace mode has no exchange count and gives zero here.
          return 0;
      }
    }

    /// <summary>
    /// Combines the search result count.
    /// </summary>
    /// <returns>Tuple&lt;System.Int32, System.Int32, System.Int32&gt;.</returns>
    public Tuple<int, int, int> GetCombineSearchResultCounts()
    {
      return CombineSearchResultCount();
    }

    /// <summary>
    /// Combines the exchange result count.
    /// </summary>
    /// <returns>Tuple&lt;System.Int32, System.Int32&gt;.</returns>
    public Tuple<int, int> GetCombineExchangeResultCounts()
    {
      return CombineExchangeResultCount();
    }

    /// <summary>
    /// Updates the edging type.
    /// </summary>
    /// <param name="currentEdgingType">The current edging type.</param>
    public void UpdateEdgingType(EdgingType currentEdgingType)
    {
      EdgingType = currentEdgingType;
      // A new edging type can move the current search position, so it is updated at once.
      SelectionHandler.UpdateSearchPosition();
    }

    /// <summary>
    /// Inits the specified target state data.
    /// </summary>
    /// <param name="patternProjectData">The pattern project data.</param>
    /// <param name="stateData">The target state data.</param>
    /// <param name="workingArea">The workingArea kind.</param>
    /// <param name="workingMode">The working mode.</param>
    /// <param name="searchDirection">The search direction.</param>
    /// <param name="currentEdgingType">The current edging type.</param>
    public void Init(IPatternProjectData patternProjectData, IStateDataBase stateData, WorkingArea workingArea, WorkingMode workingMode, SearchDirection searchDirection, EdgingType currentEdgingType)
    {
      PatternProjectData = patternProjectData;
      // With a single state the search reads and marks the same data, so source and target are the
      // same object.
      SearchSourceStateData = stateData;
      SearchTargetStateData = stateData;
      WorkingArea = workingArea;
      WorkingMode = workingMode;
      SearchDirection = searchDirection;
      EdgingType = currentEdgingType;

      UpdateSearchRange();
      // Init clears the search and replace lists but leaves the exchange lists untouched.
      CurrentStatus.SearchConstraintsNeedleData.Clear();
      CurrentStatus.SearchConstraintsControlData.Clear();
      CurrentStatus.ReplaceListControlData.Clear();
      CurrentStatus.ReplaceListNeedleData.Clear();
    }

    /// <summary>
    /// Inits the specified source state data.
    /// </summary>
    /// <param name="patternProjectData">The pattern project data.</param>
    /// <param name="searchSourceStateData">The source state data.</param>
    /// <param name="searchTargetStateData">The target state data.</param>
    /// <param name="workingArea">The workingArea kind.</param>
    /// <param name="workingMode">The working mode.</param>
    /// <param name="searchDirection">The search direction.</param>
    /// <param name="currentEdgingType">The current edging type.</param>
    public void Init(IPatternProjectData patternProjectData, IStateDataBase searchSourceStateData, IStateDataBase searchTargetStateData, WorkingArea workingArea, WorkingMode workingMode, SearchDirection searchDirection, EdgingType currentEdgingType)
    {
      PatternProjectData = patternProjectData;
      SearchSourceStateData = searchSourceStateData;
      SearchTargetStateData = searchTargetStateData;
      WorkingArea = workingArea;
      WorkingMode = workingMode;
      SearchDirection = searchDirection;
      EdgingType = currentEdgingType;

      UpdateSearchRange();
      CurrentStatus.SearchConstraintsNeedleData.Clear();
      CurrentStatus.SearchConstraintsControlData.Clear();
      CurrentStatus.ReplaceListControlData.Clear();
      CurrentStatus.ReplaceListNeedleData.Clear();
    }

    /// <summary>
    /// Gets the pattern data.
    /// </summary>
    public IPatternProjectData? PatternProjectData { get; private set; }

    /// <summary>
    /// With a null result the hits are built from the current search and can be shifted by racking;
    /// a result passed in is used exactly as given.
    /// </summary>
    internal void SelectSearchHits(BitArray[]? needleDataResult, bool selectAdditional)
    {
      if (needleDataResult is null)
      {
        needleDataResult = CreateSearchResult();

        for (int iRow = 0; iRow < needleDataResult.Length; iRow++)
        {
          // A row whose only hit lies in its last column is widened to the whole row, for example
          // a row of 10 with only bit 9 set gets all 10 bits set. Rows with more hits stay as they
          // are.
          if (needleDataResult[iRow].Cast<bool>().Any(itm => itm) && needleDataResult[iRow][needleDataResult[iRow].Length - 1])
          {
            if (needleDataResult[iRow].Cast<bool>().Count(itm => itm) == 1)
            {
              for (int iNeedle = 0; iNeedle < needleDataResult[iRow].Length; iNeedle++)
              {
                needleDataResult[iRow][iNeedle] = true;
              }
            }
          }
        }

        // The racking offset shifts only the freshly built result, by the current Y and X racking
        // values.
        if (CurrentStatus.HasRackingOffset)
        {
          needleDataResult = SearchAndReplaceUtilities.RackingBitArrayToOffset(needleDataResult, CurrentStatus.RackingOffsetY, CurrentStatus.RackingOffsetX);
        }
      }

      for (int iy = 0; iy < needleDataResult.Length; iy++)
      {
        // Rows are addressed by the result's index, so the result must not have more rows than the
        // target state, nor a row longer than its needle selection.
        IRowData rowData = SearchTargetStateData.GetRowByIndex(iy);
        INeedleDataSelectionRw needleDataSelection = rowData.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).GetWriteable();

        for (int ix = 0; ix < needleDataResult[iy].Length; ix++)
        {
          if (needleDataResult[iy][ix])
          {
            // Hits get the Pointer bit added, and other selection bits on the needle stay set.
            needleDataSelection[ix] |= SelectionKind.Selection;
          }
          else if (!selectAdditional)
          {
            needleDataSelection[ix] &= ~SelectionKind.Selection;
          }
        }

        // The row must be given the writeable copy back for the Pointer changes to take effect.
        rowData.Set(NeedleDataKind.Selection, needleDataSelection);
      }
    }

    /// <summary>
    /// Works like SelectSearchHits, but on the exchange result and the exchange racking offsets.
    /// </summary>
    internal void SelectExchangeHits(BitArray[]? needleDataResult, bool selectAdditional)
    {
      if (needleDataResult is null)
      {
        needleDataResult = CreateExchangeResult();

        for (int iRow = 0; iRow < needleDataResult.Length; iRow++)
        {
          if (needleDataResult[iRow].Cast<bool>().Any(itm => itm) && needleDataResult[iRow][needleDataResult[iRow].Length - 1])
          {
            if (needleDataResult[iRow].Cast<bool>().Count(itm => itm) == 1)
            {
              for (int iNeedle = 0; iNeedle < needleDataResult[iRow].Length; iNeedle++)
              {
                needleDataResult[iRow][iNeedle] = true;
              }
            }
          }
        }

        if (CurrentStatus.HasRackingOffsetExchange)
        {
          needleDataResult = SearchAndReplaceUtilities.RackingBitArrayToOffset(needleDataResult, CurrentStatus.RackingOffsetYExchange, CurrentStatus.RackingOffsetXExchange);
        }
      }

      for (int iy = 0; iy < needleDataResult.Length; iy++)
      {
        var rowData = SearchTargetStateData.GetRowByIndex(iy);
        var needleDataSelection = rowData.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).GetWriteable();

        for (int ix = 0; ix < needleDataResult[iy].Length; ix++)
        {
          if (needleDataResult[iy][ix])
          {
            needleDataSelection[ix] |= SelectionKind.Selection;
          }
          else if (!selectAdditional)
          {
            needleDataSelection[ix] &= ~SelectionKind.Selection;
          }
        }

        rowData.Set(NeedleDataKind.Selection, needleDataSelection);
      }
    }

    /// <summary>
    /// Gets a value indicating whether knitting element display is expanded or compressed.
    /// </summary>
    internal bool IsKnittingElementExpanded => SearchTargetStateData.StateKind != StateKind.KnittingElement && true /* other version: SearchTargetStateData.StateKind != StateKind.PatternBuilder */;

    /// <summary>
    /// The name becomes "SaR#" followed by one more than the largest number found after that prefix
    /// among existing elements. For example SaR#1 and SaR#3 give SaR#4. The count starts at 1, so
    /// if only names with no number exist the result is SaR#2.
    /// </summary>
    private static void SetDebugNameInPatternElement(IPatternElementData patternElement, IPatternProjectData patternData)
    {
      patternElement.MetaData.Name = "SaR#";

      var duplicatedElements =
          patternData.PatternElementCollection.PatternElements.Where(itm => itm.MetaData.Name.StartsWith(patternElement.MetaData.Name)).ToArray();

      if (duplicatedElements.Any())
      {
        // Every name that starts with the prefix is read, so a suffix that is not a number is
        // skipped by TryParse.
        var allIdsInUse = duplicatedElements.Select(itm => itm.MetaData.Name.Substring(patternElement.MetaData.Name.Length));

        int i = 1;

        foreach (var item in allIdsInUse)
        {
          if (int.TryParse(item, System.Globalization.NumberStyles.Integer, null, out int value))
          {
            if (value > i)
            {
              i = value;
            }
          }
        }

        patternElement.MetaData.Name += $"{i + 1}";
      }
      else
      {
        // With no element carrying the prefix the first name is SaR#1.
        patternElement.MetaData.Name += "1";
      }
    }

    /// <summary>
    /// Gets the complete knitting element result.
    /// </summary>
    /// <returns>Requested knitting element result.</returns>
    private int GetKnittingElementResult()
    {
      int result = 0;
      SearchConstraintNeedleData? setting = CurrentStatus.SearchConstraintsNeedleData.FirstOrDefault(itm => itm.Kind == NeedleDataKind.KeKey);

      // With no knitting element constraint the count is zero, whatever else matches.
      if (setting != null)
      {
        System.Windows.Size knSize = GetKnittingElementSize();
        BitArray[] needleResult = GetNeedleDataSearchResult();

        // In compressed display an element counts once, and only when every needle of its block
        // from its position is a hit. In expanded display every hit needle counts.
        if (!IsKnittingElementExpanded)
        {
          foreach (var pos in setting.KnittingElementPositions)
          {
            bool knFound = true;

            for (int iy = pos.Y; iy < pos.Y + knSize.Height; iy++)
            {
              for (int ix = pos.X; ix < pos.X + knSize.Width; ix++)
              {
                // A block running past the result rows or the row length is not counted.
                if (needleResult.Length <= iy)
                {
                  knFound = false;
                  break;
                }

                if (needleResult[iy].Length <= ix)
                {
                  knFound = false;
                  break;
                }

                if (!needleResult[iy][ix])
                {
                  knFound = false;
                }

                if (!knFound)
                {
                  break;
                }
              }

              if (!knFound)
              {
                break;
              }
            }

            if (knFound)
            {
              result++;
            }
          }

          return result;
        }

        result = needleResult.Sum(SearchAndReplaceUtilities.SumBitArray);
      }

      return result;
    }

    /// <summary>
    /// Gets the total knitting element result for current exchange search.
    /// </summary>
    /// <returns>Requested knitting element result.</returns>
    private int GetKnittingElementExchangeResult()
    {
      int result = 0;
      ExchangeNeedleData? exSetting = CurrentStatus.ExchangeListNeedleData.FirstOrDefault(itm => itm.Kind == NeedleDataKind.KeKey);

      if (exSetting != null)
      {
        // The exchange size is taken with the flags for the exchange side, and the counting
        // follows the same rules as the search count.
        System.Windows.Size exKnSize = GetKnittingElementSize(false, true);
        BitArray[] needleDataResult = GetNeedleDataExchangeResult();

        if (!IsKnittingElementExpanded)
        {
          foreach (var pos in exSetting.KnittingElementPositions)
          {
            bool knFound = true;

            for (int iy = pos.Y; iy < pos.Y + exKnSize.Height; iy++)
            {
              for (int ix = pos.X; ix < pos.X + exKnSize.Width; ix++)
              {
                if (needleDataResult.Length <= iy)
                {
                  knFound = false;
                  break;
                }

                if (needleDataResult[iy].Length <= ix)
                {
                  knFound = false;
                  break;
                }

                if (!needleDataResult[iy][ix])
                {
                  knFound = false;
                }

                if (!knFound)
                {
                  break;
                }
              }

              if (!knFound)
              {
                break;
              }
            }

            if (knFound)
            {
              result++;
            }
          }

          return result;
        }

        result = needleDataResult.Sum(SearchAndReplaceUtilities.SumBitArray);
      }

      return result;
    }

    /// <summary>
    /// Gets the result of the pattern element search.
    /// </summary>
    /// <returns>Requested knitting element result.</returns>
    private int GetSearchResultCountForPatternElement()
    {
      return CurrentStatus.SearchPatternElement.CompleteHits;
    }

    /// <summary>
    /// Gets the result of the exchange pattern element search.
    /// </summary>
    /// <returns>Requested knitting element result.</returns>
    private int GetExchangeResultCountForPatternElement()
    {
      return CurrentStatus.ExchangePatternElement.CompleteHits;
    }

    /// <summary>
    /// Updates the cache for the current search and selects search hits.
    /// </summary>
    /// <param name="messageKind">Requested kind of message.</param>
    /// <param name="needleDataKinds">Requested kind of needle data.</param>
    /// <param name="changedControlDataKinds">The changed control data kinds.</param>
    private void UpdateSearch(IList<StateDataChangedMessage.ChangeKind> messageKind, IList<NeedleDataKind> needleDataKinds, IEnumerable<ControlDataKind> changedControlDataKinds)
    {
      // All change kinds are combined into one flag value; an empty list gives the default kind,
      // so nothing is refreshed except the hits.
      var mkind = messageKind.FirstOrDefault();

      foreach (var messageKindItem in messageKind)
      {
        mkind |= messageKindItem;
      }

      bool doUpdateNeedleData = false;
      bool doUpdateControlData = false;
      List<NeedleDataKind> localNeedleDataKinds = new List<NeedleDataKind>();
      List<ControlDataKind> localControlDataKinds = new List<ControlDataKind>();

      // A size change rebuilds all needle and control data, since every position may have moved.
      if (mkind.HasFlag(StateDataChangedMessage.ChangeKind.SizeChanged))
      {
        doUpdateNeedleData = true;
        doUpdateControlData = true;
      }
      else
      {
        if (mkind.HasFlag(StateDataChangedMessage.ChangeKind.NeedleDataChanged))
        {
          // A pattern element search needs all needle data rebuilt; otherwise only the changed
          // kinds are updated.
          if (CurrentStatus.IsPatternElementSearch)
          {
            doUpdateNeedleData = true;
          }
          else
          {
            foreach (var needleDataKind in needleDataKinds)
            {
              localNeedleDataKinds.Add(needleDataKind);
            }
          }
        }

        // When searching in the selection, a selection change alters the searched area, so
        // everything is rebuilt.
        if (CurrentStatus.SearchInSelection && needleDataKinds.Contains(NeedleDataKind.Selection))
        {
          doUpdateControlData = true;
          doUpdateNeedleData = true;
        }

        if (mkind.HasFlag(StateDataChangedMessage.ChangeKind.ControlDataChanged) ||
            mkind.HasFlag(StateDataChangedMessage.ChangeKind.DefaultControlDataChanged))
        {
          foreach (var changedControlDataKind in changedControlDataKinds)
          {
            // Racking changes shift the needle positions, so all needle data is rebuilt as well as
            // the changed control kinds.
            if (false /* other version: changedControlDataKind == ControlDataKind.RackingCourseY */ ||
                changedControlDataKind == ControlDataKind.RackingRearValue)
            {
              doUpdateNeedleData = true;
            }

            localControlDataKinds.Add(changedControlDataKind);
          }
        }
      }

      if (doUpdateNeedleData)
      {
        UpdateSearchNeedleData();
        UpdateExchangeNeedleData();
      }
      else
      {
        // Without a full rebuild each changed kind is updated once for the search and once for the
        // exchange; a repeated kind is updated again.
        foreach (var localNeedleDataKind in localNeedleDataKinds)
        {
          UpdateSearchNeedleData(localNeedleDataKind);
          UpdateExchangeNeedleData(localNeedleDataKind);
        }
      }

      if (doUpdateControlData)
      {
        UpdateSearchControlData();
        UpdateExchangeControlData();
      }
      else
      {
        foreach (var localControlDataKind in localControlDataKinds)
        {
          UpdateSearchControlData(localControlDataKind);
          UpdateExchangeControlData(localControlDataKind);
        }
      }

      // Hits are always reselected at the end, after the data they depend on is current.
      UpdateSearchHits();
    }

    private Tuple<int, int, int> CombineSearchResultCount()
    {
      if (CurrentStatus.IsPatternElementSearch)
      {
        // In pattern element mode only the middle value holds a count, the number of complete
        // pattern element hits; the outer two are zero.
        return new Tuple<int, int, int>(0, GetSearchResultCountForPatternElement(), 0);
      }

      (int x1, int x2, int x3) = GetSearchResultCountForControlDataAndNeedleDataAndKnittingElement();
      return new Tuple<int, int, int>(x1, x2, x3);
    }

    private Tuple<int, int> CombineExchangeResultCount()
    {
      if (CurrentStatus.IsPatternElementReplaceExchange)
      {
        // In pattern element exchange mode the second value holds the complete hits and the first
        // is zero.
        return new Tuple<int, int>(0, GetExchangeResultCountForPatternElement());
      }

      return GetExchangeResultCountForControlDataAndNeedleData();
    }
  }
}
