/*
 * Counts and locates search and exchange hits in a knitting pattern's state data, as part of the
 * SearchAndReplace partial class. Control-data constraints yield lists of matching rows.
 * Needle-data constraints yield one BitArray per row, with one bit per needle. Pattern-element
 * searches slide a cached fragment over the source rows and mark hits that do not overlap. Needle
 * results are combined with AND and kept in CurrentStatus.Cache or ExchangeCache, so later calls
 * reuse them while those fields stay set. The count methods intersect the row lists with the
 * per-row bit arrays to report row counts, needle-hit sums and knitting-element counts, and the
 * search and exchange paths mirror each other over separate lists and caches.
 */
#nullable disable

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business
{
  /// <summary>Provides methods and properties for search and replace of data in a pattern.</summary>
  internal partial class SearchAndReplace : ISearchAndReplace
  {
    #region Search-Methods

    /// <summary>
    /// Builds a text command for a front/rear needle-data search over the current row range, with
    /// each enum value written through its string form. For example, with SearchRowIndexFrom 5,
    /// SearchRowIndexTo 20, front value 3 and rear value 0, the text reads "search From 5 To 20
    /// where NeedleData &lt;front&gt;=3,&lt;rear&gt;=0".
    /// </summary>
    private string BuildSearchCommand(NeedleDataKind needleDataKindFront, NeedleDataKind needleDataKindRear, int needleDataValueFront, int needleDataValueRear)
    {
      var result = "search From " + CurrentStatus.SearchRowIndexFrom + " To " + CurrentStatus.SearchRowIndexTo;
      result = result + " where NeedleData " + needleDataKindFront + "=" + needleDataValueFront + "," + needleDataKindRear + "=" + needleDataValueRear;

      // The extra condition that the pattern element is 0 is added only when the target state is
      // Yarn0 and both the front and rear kinds include their yarn-lock flag.
      // other version (no Yarn0 state, yarn lock or pattern element needle data kinds here):
      // if ((SearchTargetStateData.StateKind == StateKind.Yarn0) && (needleDataKindFront & NeedleDataKind.YarnLockFront) != 0 && (needleDataKindRear & NeedleDataKind.YarnLockRear) != 0)
      // {
      //   result = result + ","
      //            + NeedleDataKind.PatternElement + "=0";
      // }

      return result;
    }

    /// <summary>
    /// Single-kind variant with the same range prefix, so both overloads give commands of one
    /// shape, e.g. "search From 0 To 9 where NeedleData &lt;kind&gt;=1".
    /// </summary>
    private string BuildSearchCommand(NeedleDataKind needleDataKind, int needleDataValue)
    {
      var result = "search From " + CurrentStatus.SearchRowIndexFrom + " To " + CurrentStatus.SearchRowIndexTo;
      result = result + " where NeedleData " + needleDataKind + "=" + needleDataValue;

      return result;
    }

    /// <summary>
    /// A pattern-element search takes precedence over everything else. Otherwise the choice depends
    /// on which replace lists hold entries, while the called count methods read the search
    /// constraint lists. When both lists are filled, a row count and a needle-hit count are added
    /// together, e.g. 3 rows plus 12 needles gives 15. When both are empty the result is 0.
    /// </summary>
    private int CombineReplaceResultCount()
    {
      if (CurrentStatus.IsPatternElementSearch)
      {
        return GetSearchResultCountForPatternElement();
      }

      var anyControlSearchResult = CurrentStatus.ReplaceListControlData.Any();
      var anyNeedleSearchResult = CurrentStatus.ReplaceListNeedleData.Any();

      if (anyControlSearchResult || anyNeedleSearchResult)
      {
        if (!anyNeedleSearchResult)
        {
          return GetCombinedSearchResultCountForControlData();
        }

        if (!anyControlSearchResult)
        {
          return GetCombinedSearchResultCountForNeedleData();
        }
        else
        {
          return GetCombinedSearchResultCountForControlData() + GetCombinedSearchResultCountForNeedleData();
        }
      }

      return 0;
    }

    /// <summary>
    /// Finds hits of a pattern-element fragment in the source state that do not overlap, within the
    /// search rows. It marks every covered needle in the returned bit arrays and stores the hit
    /// count and the top-left positions on the constraint. A null fragment returns the initial
    /// all-false array and leaves the constraint untouched.
    /// </summary>
    private BitArray[] FindPatternElement(SearchConstraintPatternElement searchConstraintNeedleData)
    {
      IPatternElementData selectedFragment = searchConstraintNeedleData.PatternElement;
      var selectedFragmentHits = CreateInitialBitArray(false);

      if (selectedFragment == null)
      {
        return selectedFragmentHits;
      }

      // The fragment cache is filled from the fragment's own rows with no target row. Its third
      // argument is true, which is the only difference in construction from the search-side caches
      // built below.
      var selectedFragmentCache = new NeedleDataCache(searchConstraintNeedleData.PatternElementOptions, CurrentStatus.SearchInSelection, true);

      for (var i = 0; i < selectedFragment.StateData.NrOfRows; i++)
      {
        var row = selectedFragment.StateData.GetRowByIndex(i);

        selectedFragmentCache.FillCacheRowByRow(row, null);
      }

      var firstHits = new List<Position<int>>();

      var fragmentNeedleCount = selectedFragment.StateData.NrOfNeedles;

      var searchStateNeedleCount = SearchSourceStateData.NrOfNeedles;

      var searchStateCache = new Dictionary<int, NeedleDataCache>();

      var searchAreaRowIndexFrom = CurrentStatus.SearchRowIndexFrom;
      // This is the last start row at which the whole fragment still fits. For example, From 0, To
      // 9 and a 3-row fragment give start rows 0 to 7.
      var searchAreaRowIndexTo = CurrentStatus.SearchRowIndexTo - selectedFragment.StateData.NrOfRows + 1;

      var startNeedleIndex = 0;
      // This is the inclusive last start needle. For example, 10 needles and a 3-needle fragment
      // give starts 0 to 7.
      var endNeedleIndex = searchStateNeedleCount - fragmentNeedleCount;

      for (var searchAreaRowIndex = searchAreaRowIndexFrom; searchAreaRowIndex <= searchAreaRowIndexTo; searchAreaRowIndex++)
      {
        // One cache is built per candidate start row, covering that row and the following rows up
        // to the fragment height, with each source row paired with its target row. Rows for which
        // GetRowByIndex yields null are left out.
        var rowCache = new NeedleDataCache(searchConstraintNeedleData.PatternElementOptions, CurrentStatus.SearchInSelection, false);

        for (var rowOffset = 0; rowOffset < selectedFragment.StateData.NrOfRows; rowOffset++)
        {
          var sourceRow = SearchSourceStateData.GetRowByIndex(searchAreaRowIndex + rowOffset);
          var targetRow = SearchTargetStateData.GetRowByIndex(searchAreaRowIndex + rowOffset);

          if (sourceRow != null)
          {
            rowCache.FillCacheRowByRow(sourceRow, targetRow);
          }
        }

        // All caches are built before any matching starts, so marking a hit never changes the data
        // that later candidates are compared against.
        searchStateCache[searchAreaRowIndex] = rowCache;
      }

      // Rows are scanned top to bottom and needles left to right, so an earlier hit claims its
      // area first. A later candidate that overlaps it is then rejected by the preliminary test.
      for (var rowIndex = searchAreaRowIndexFrom; rowIndex <= searchAreaRowIndexTo; rowIndex++)
      {
        var searchStateCacheEntry = searchStateCache[rowIndex];

        for (var needleIndex = startNeedleIndex; needleIndex <= endNeedleIndex; needleIndex++)
        {
          var isMatch = true;

          for (var fragmentRowOffset = 0; fragmentRowOffset < selectedFragment.StateData.NrOfRows; fragmentRowOffset++)
          {
            // Preliminary test if another patternelement was already found in this area
            for (var fragmentNeedleOffset = 0; fragmentNeedleOffset < selectedFragment.StateData.NrOfNeedles; fragmentNeedleOffset++)
            {
              // Only rows inside the hit array are tested here; fragment rows past its end are
              // neither checked nor marked.
              if (selectedFragmentHits.Length > (rowIndex + fragmentRowOffset))
              {
                if (selectedFragmentHits[rowIndex + fragmentRowOffset][needleIndex + fragmentNeedleOffset])
                {
                  isMatch = false;
                  break;
                }
              }
            }

            if (!isMatch)
            {
              break;
            }

            // Compares fragment row fragmentRowOffset with the same offset in the candidate's
            // cache, starting at needleIndex and spanning fragmentNeedleCount needles. One
            // mismatching row ends the candidate.
            var test = selectedFragmentCache.Equals(searchStateCacheEntry, fragmentRowOffset, needleIndex, fragmentNeedleCount);

            if (!test)
            {
              isMatch = false;
            }

            if (!isMatch)
            {
              break;
            }
          }

          // The stored position is (needle, row), so X is the needle and Y is the row of the hit's
          // top-left corner. The knitting-element count reads it that way.
          if (isMatch)
          {
            lock (firstHits)
            {
              // Add if a match was found
              firstHits.Add(new Position<int>(needleIndex, rowIndex));
            }

            lock (selectedFragmentHits)
            {
              // Add all nedles found to BitArray
              for (var fragmentRowOffset = 0; fragmentRowOffset < selectedFragment.StateData.NrOfRows; fragmentRowOffset++)
              {
                if (selectedFragmentHits.Length > (rowIndex + fragmentRowOffset))
                {
                  for (var fragmentNeedleOffset = 0; fragmentNeedleOffset < fragmentNeedleCount; fragmentNeedleOffset++)
                  {
                    selectedFragmentHits[rowIndex + fragmentRowOffset][needleIndex + fragmentNeedleOffset] = true;
                  }
                }
              }

              // Jump to next area where new search is possible
              needleIndex += (selectedFragment.StateData.NrOfNeedles - 1);
            }
          }
        }
      }

      // CompleteHits counts fragment occurrences, not marked needles.
      searchConstraintNeedleData.CompleteHits = firstHits.Count;
      searchConstraintNeedleData.FirstHits = firstHits;

      return selectedFragmentHits;
    }

    /// <summary>
    /// Exchange counterpart of FindPatternElement, writing its results to the exchange constraint.
    /// Each row's cache is built just before that row is matched. The start rows run up to
    /// SearchRowIndexTo itself, and fragment rows past the end of the state are left out of the
    /// cache.
    /// </summary>
    private BitArray[] FindPatternElementForExchange(ExchangeConstraintPatternElement exchangeConstraintNeedleData)
    {
      IPatternElementData selectedFragment = exchangeConstraintNeedleData.PatternElement;
      var selectedFragmentHits = CreateInitialBitArray(false);

      if (selectedFragment == null)
      {
        return selectedFragmentHits;
      }

      var selectedFragmentCache = new NeedleDataCache(exchangeConstraintNeedleData.PatternElementOptions, CurrentStatus.SearchInSelection, true);

      for (var i = 0; i < selectedFragment.StateData.NrOfRows; i++)
      {
        var row = selectedFragment.StateData.GetRowByIndex(i);

        selectedFragmentCache.FillCacheRowByRow(row, null);
      }

      var firstHits = new List<Position<int>>();

      var fragmentNeedleCount = selectedFragment.StateData.NrOfNeedles;

      var searchState = SearchSourceStateData;

      // Adding 1 here and then looping with a strict less-than gives the same last start as the
      // search version. For example, 10 needles and a 3-needle fragment give 11 - 3 = 8 exclusive,
      // so starts 0 to 7.
      var searchStateNeedleCount = searchState.NrOfNeedles + 1;

      for (var rowIndex = CurrentStatus.SearchRowIndexFrom; rowIndex <= CurrentStatus.SearchRowIndexTo; rowIndex++)
      {
        var searchStateCacheEntry = new NeedleDataCache(exchangeConstraintNeedleData.PatternElementOptions, CurrentStatus.SearchInSelection, false);

        for (var rowOffset = 0; rowOffset < selectedFragment.StateData.NrOfRows; rowOffset++)
        {
          var sourceRow = searchState.GetRowByIndex(rowIndex + rowOffset);
          var targetRow = SearchTargetStateData.GetRowByIndex(rowIndex + rowOffset);

          if (sourceRow != null)
          {
            searchStateCacheEntry.FillCacheRowByRow(sourceRow, targetRow);
          }
        }

        for (var needleIndex = 0; needleIndex < searchStateNeedleCount - fragmentNeedleCount; needleIndex++)
        {
          var isMatch = true;

          for (var fragmentRowOffset = 0; fragmentRowOffset < selectedFragment.StateData.NrOfRows; fragmentRowOffset++)
          {
            // Preliminary test if another patternelement was already found in this area
            for (var fragmentNeedleOffset = 0; fragmentNeedleOffset < selectedFragment.StateData.NrOfNeedles; fragmentNeedleOffset++)
            {
              if (selectedFragmentHits.Length > (rowIndex + fragmentRowOffset))
              {
                if (selectedFragmentHits[rowIndex + fragmentRowOffset][needleIndex + fragmentNeedleOffset])
                {
                  isMatch = false;
                  break;
                }
              }
            }

            if (!isMatch)
            {
              break;
            }

            var test = selectedFragmentCache.Equals(searchStateCacheEntry, fragmentRowOffset, needleIndex, fragmentNeedleCount);

            if (!test)
            {
              isMatch = false;
            }

            if (!isMatch)
            {
              break;
            }
          }

          if (isMatch)
          {
            lock (firstHits)
            {
              // Add if a match was found
              firstHits.Add(new Position<int>(needleIndex, rowIndex));
            }

            lock (selectedFragmentHits)
            {
              // Add all nedles found to BitArray
              for (var fragmentRowOffset = 0; fragmentRowOffset < selectedFragment.StateData.NrOfRows; fragmentRowOffset++)
              {
                if (selectedFragmentHits.Length > (rowIndex + fragmentRowOffset))
                {
                  for (var fragmentNeedleOffset = 0; fragmentNeedleOffset < fragmentNeedleCount; fragmentNeedleOffset++)
                  {
                    selectedFragmentHits[rowIndex + fragmentRowOffset][needleIndex + fragmentNeedleOffset] = true;
                  }
                }
              }

              // Jump to next area where new search is possible
              needleIndex += (selectedFragment.StateData.NrOfNeedles - 1);
            }
          }
        }
      }

      exchangeConstraintNeedleData.CompleteHits = firstHits.Count;
      exchangeConstraintNeedleData.FirstHits = firstHits;

      return selectedFragmentHits;
    }

    /// <summary>
    /// Filters by each row's RowIndex value rather than by list position, with both ends inclusive.
    /// </summary>
    internal List<IRowData> GetSearchArea()
    {
      return SearchSourceStateData.Rows.Where(entry => entry.RowIndex >= CurrentStatus.SearchRowIndexFrom && entry.RowIndex <= CurrentStatus.SearchRowIndexTo).ToList();
    }

    /// <summary>
    /// Returns (rowCount, needleSum, knittingElementCount). Which counts are filled depends on
    /// which kinds of constraint exist: with only control data, needleSum stays 0, and with only
    /// needle data, rowCount stays 0.
    /// </summary>
    private Tuple<int, int, int> GetSearchResultCountForControlDataAndNeedleDataAndKnittingElement()
    {
      var controlDataExists = CurrentStatus.SearchConstraintsControlData.Any();
      var needleDataExists = CurrentStatus.SearchConstraintsNeedleData.Any();

      // Searching in control data
      var controlResult = GetControlDataSearchResult();

      // Searching in needle data
      var needleSearchArray = GetNeedleDataSearchResult();

      var rowCount = 0;
      var needleSum = 0;
      var knittingElementCount = 0;

      // If both types are constraints (AND) results must match
      if (needleDataExists && controlDataExists)
      {
        // The loop runs over positions i but indexes the bit array by row.RowIndex. It therefore
        // expects the row at position i to have a RowIndex inside the array.
        for (var i = 0; i < needleSearchArray.Length; i++)
        {
          var row = SearchSourceStateData.GetRowByIndex(i);

          // List.Contains compares by the rows' equality, and both lists hold rows taken from
          // SearchSourceStateData.
          var isControlResult = controlResult.Contains(row);

          var count = SearchAndReplaceUtilities.SumBitArray(needleSearchArray[row.RowIndex]);

          // This is an AND of both constraint kinds. For example, two control rows with 2 and 0
          // needle hits give rowCount 1 and needleSum 2.
          if (isControlResult && count > 0)
          {
            rowCount++;
            needleSum += count;
          }
        }
      }
      else if (controlDataExists)
      {
        // Only control result needed for found rows
        for (var i = 0; i < needleSearchArray.Length; i++)
        {
          var row = SearchSourceStateData.GetRowByIndex(i);

          if (controlResult.Contains(row))
          {
            rowCount++;
            // Only search for controlresult, so needle sum is not important
          }
        }
      }
      else if (needleDataExists)
      {
        // Only needle result needed for found rows, needlesum counts all needle hits (rows could include more than one found needle)
        for (var i = 0; i < needleSearchArray.Length; i++)
        {
          var row = SearchSourceStateData.GetRowByIndex(i);

          var count = SearchAndReplaceUtilities.SumBitArray(needleSearchArray[row.RowIndex]);

          if (count > 0)
          {
            needleSum += count;
          }
        }
      }

      // Get Knitting Element count
      knittingElementCount = GetSearchResultCountForKnittingElements();

      // The needle sum is kept in the search cache, where other code can read it without counting
      // again.
      CurrentStatus.Cache.SearchResultCountForNeedleData = needleSum;

      return new Tuple<int, int, int>(rowCount, needleSum, knittingElementCount);
    }

    /// <summary>
    /// Counts knitting-element hits for the needle constraint selected on the next line. When none
    /// is selected, the count stays 0.
    /// </summary>
    private int GetSearchResultCountForKnittingElements()
    {
      var controlDataExists = CurrentStatus.SearchConstraintsControlData.Any();
      var patternElementData = CurrentStatus.SearchConstraintsNeedleData.FirstOrDefault(itm => false /* other version: itm.Kind == NeedleDataKind.PatternElement */);

      // Searching in control data
      var controlResult = GetControlDataSearchResult();

      // Searching in needle data
      var needleSearchArray = GetNeedleDataSearchResult();

      var knittingElementCount = 0;

      // Calculate Size of Knitting Element
      if (patternElementData != null)
      {
        // The element size defines a rectangle that extends right and down from each stored
        // top-left position.
        var knittingElementSize = GetKnittingElementSize(false, false);

        // When the element is not expanded and cut modules are not searched, a stored position
        // counts only if every row of its rectangle is a control hit (when control constraints
        // exist) and every needle bit inside the rectangle is set.
        if (!IsKnittingElementExpanded)
        {
          // AsInstructed
          if (!patternElementData.SearchCutModules)
          {
            // Search if knitting element matches found knitting element positions (top/left position found in SearchAndReplace.FindPatternElement)
            foreach (var entry in patternElementData.KnittingElementPositions)
            {
              var isResult = true;

              for (var i = entry.Y; i < (entry.Y + knittingElementSize.Height); i++)
              {
                // If both types were searched for they are evaluated as an "AND"
                if (controlDataExists)
                {
                  var row = SearchSourceStateData.GetRowByIndex(i);
                  if (!controlResult.Contains(row))
                  {
                    isResult = false;
                    break;
                  }
                }

                // Check if need data values match the knitting element search
                for (var j = entry.X; j < (entry.X + knittingElementSize.Width); j++)
                {
                  // A rectangle that reaches past the cached bit arrays is rejected instead of
                  // being indexed out of range.
                  if (needleSearchArray.Length <= i)
                  {
                    // Size of patternstate cached is not the same as cached for needles yet
                    isResult = false;
                    break;
                  }

                  if (needleSearchArray[i].Length <= j)
                  {
                    // Size of patternstate cached is not the same as cached for needles yet
                    isResult = false;
                    break;
                  }

                  if (!needleSearchArray[i][j])
                  {
                    isResult = false;
                  }

                  if (!isResult)
                  {
                    break;
                  }
                }

                if (!isResult)
                {
                  break;
                }
              }

              if (isResult)
              {
                knittingElementCount++;
              }
            }
          }
          else
          {
            // For a cut-module search with control data, each distinct Y among the positions is
            // visited once through the hash set. When that row is a control hit, all of its needle
            // hits are added.
            if (controlDataExists)
            {
              // SearchInCutModules
              // Search if knitting element matches found knitting element positions (top/left position found in SearchAndReplace.FindPatternElement)
              // Get iteration count based on distinct Y positions found
              var distinctYPositions = patternElementData.KnittingElementPositions.Select(a => a.Y).ToHashSet();

              foreach (var i in distinctYPositions)
              {
                var row = SearchSourceStateData.GetRowByIndex(i);

                if (controlResult.Contains(row))
                {
                  knittingElementCount += SearchAndReplaceUtilities.SumBitArray(needleSearchArray[row.RowIndex]);
                }
              }
            }
            else
            {
              // SearchInCutModules
              // Search if knitting element matches anywhere in search area
              knittingElementCount = needleSearchArray.Sum(SearchAndReplaceUtilities.SumBitArray);
            }
          }
        }
        else
        {
          // An expanded element counts every set bit across all rows.
          knittingElementCount = needleSearchArray.Sum(SearchAndReplaceUtilities.SumBitArray);
        }
      }

      return knittingElementCount;
    }

    /// <summary>
    /// Exchange counterpart of the row and needle count. It reads ExchangeList* instead of the
    /// search constraints, has no knitting-element part, and stores the needle sum in
    /// ExchangeCache.
    /// </summary>
    private Tuple<int, int> GetExchangeResultCountForControlDataAndNeedleData()
    {
      var controlDataExists = CurrentStatus.ExchangeListControlData.Any();
      var needleDataExists = CurrentStatus.ExchangeListNeedleData.Any();

      // Searching in control data
      var controlResult = GetControlDataExchangeResult();

      // Searching in needle data
      var needleSearchArray = GetNeedleDataExchangeResult();

      var rowCount = 0;
      var needleSum = 0;

      // If both types are constraints (AND) results must match
      if (needleDataExists && controlDataExists)
      {
        for (var i = 0; i < needleSearchArray.Length; i++)
        {
          var row = SearchSourceStateData.GetRowByIndex(i);

          var isControlResult = controlResult.Contains(row);

          var count = SearchAndReplaceUtilities.SumBitArray(needleSearchArray[row.RowIndex]);

          if (isControlResult && count > 0)
          {
            rowCount++;
            needleSum += count;
          }
        }
      }
      else if (controlDataExists)
      {
        // Only control result needed for found rows
        for (var i = 0; i < needleSearchArray.Length; i++)
        {
          var row = SearchSourceStateData.GetRowByIndex(i);

          if (controlResult.Contains(row))
          {
            rowCount++;
            // Only search for controlresult, so needle sum is not important
          }
        }
      }
      else if (needleDataExists)
      {
        // Only needle result needed for found rows, needlesum counts all needle hits (rows could include more than one found needle)
        for (var i = 0; i < needleSearchArray.Length; i++)
        {
          var row = SearchSourceStateData.GetRowByIndex(i);

          var count = SearchAndReplaceUtilities.SumBitArray(needleSearchArray[row.RowIndex]);

          if (count > 0)
          {
            needleSum += count;
          }
        }
      }

      CurrentStatus.ExchangeCache.ExchangeResultCountForNeedleData = needleSum;

      return new Tuple<int, int>(rowCount, needleSum);
    }

    /// <summary>
    /// Counts rows that pass the control filter, where an empty control list lets every row pass.
    /// When needle constraints exist, a row also needs at least one set bit; otherwise it counts
    /// only if control rows exist. With neither kind of constraint the result is 0.
    /// </summary>
    private int GetCombinedSearchResultCountForControlData()
    {
      var needleDataExists = CurrentStatus.SearchConstraintsNeedleData.Any();

      // Searching in control data
      var controlResult = GetControlDataSearchResult();

      // Searching in needle data
      var needleSearchArray = GetNeedleDataSearchResult();

      var rowCount = 0;

      // Walk through all found rows in control rows
      // If there is at leat one hit in needle data add row count
      for (var i = 0; i < needleSearchArray.Length; i++)
      {
        var row = SearchSourceStateData.GetRowByIndex(i);

        // Rows are matched here by RowIndex rather than by row equality.
        if (controlResult.Any(itm => itm.RowIndex == row.RowIndex) || !controlResult.Any())
        {
          if (needleDataExists)
          {
            if (needleSearchArray[row.RowIndex].Cast<bool>().Contains(true))
            {
              rowCount++;
            }
          }
          else if (controlResult.Any())
          {
            rowCount++;
          }
        }
      }

      return rowCount;
    }

    /// <summary>
    /// Sums needle hits over rows that pass the control filter. Without needle constraints, each
    /// passing row adds the full width of row 0's bit array. For example, 4 control rows and 200
    /// needles give 800.
    /// </summary>
    private int GetCombinedSearchResultCountForNeedleData()
    {
      var needleDataExists = CurrentStatus.SearchConstraintsNeedleData.Any();

      // Searching in control data
      var controlResult = GetControlDataSearchResult();

      // Searching in needle data
      var needleSearchArray = GetNeedleDataSearchResult();

      var needleSum = 0;

      // With no control rows and no needle constraints, 0 is returned before any row is visited.
      if (!controlResult.Any() &&
          !needleDataExists)
      {
        return 0;
      }

      // Walk through all needle hits
      // If the row is part of control rows add needle hits to result
      for (var i = 0; i < needleSearchArray.Length; i++)
      {
        var row = SearchSourceStateData.GetRowByIndex(i);

        if (row != null)
        {
          if (controlResult.Any(itm => itm.RowIndex == row.RowIndex) || !controlResult.Any())
          {
            if (needleDataExists)
            {
              needleSum += needleSearchArray[row.RowIndex].Cast<bool>().Count(itm => itm);
            }
            else
            {
              needleSum += needleSearchArray[0].Length;
            }
          }
        }
      }

      return needleSum;
    }

    /// <summary>
    /// Builds control data for Cycles, RowRangeMarks or SintralPrint, and returns null for any
    /// other kind. An existing search constraint of that kind is reused, so the values are added
    /// onto it. Otherwise a new instance comes from DependencyInjectionFactory. Each int is cast to
    /// Key16 before it is added.
    /// </summary>
    private IControlDataBase GetControlDataFromValue(ControlDataKind controlDataKind, IEnumerable<int> values)
    {
      if (controlDataKind == ControlDataKind.Cycles)
      {
        IControlDataCyclesRw controlData = (IControlDataCyclesRw)CurrentStatus.SearchConstraintsControlData.Find(entry => entry.Kind == controlDataKind) ?? DependencyInjectionFactory.GetInstance<IControlDataCyclesRw>();

        foreach (int value in values)
        {
          controlData.Add((Key16)value);
        }

        return (IControlDataBase)controlData;
      }

      if (controlDataKind == ControlDataKind.RowRangeMarks)
      {
        IControlDataRowRangeMarksRw controlData = (IControlDataRowRangeMarksRw)CurrentStatus.SearchConstraintsControlData.Find(entry => entry.Kind == controlDataKind) ?? DependencyInjectionFactory.GetInstance<IControlDataRowRangeMarksRw>();

        foreach (int value in values)
        {
          controlData.Add((Key16)value);
        }

        return (IControlDataBase)controlData;
      }

      if (controlDataKind == ControlDataKind.SintralPrint)
      {
        IControlDataSintralPrintRw controlData = (IControlDataSintralPrintRw)CurrentStatus.SearchConstraintsControlData.Find(entry => entry.Kind == controlDataKind) ?? DependencyInjectionFactory.GetInstance<IControlDataSintralPrintRw>();

        foreach (int value in values)
        {
          controlData.Add((Key16)value);
        }

        return (IControlDataBase)controlData;
      }

      return null;
    }

    /// <summary>
    /// Keeps a row only when every control constraint's ResultRows has an entry with the same
    /// RowIndex. All rows of the source state are scanned, not only the search range. With no
    /// constraints it returns an empty list, which the count methods treat as no control filter.
    /// </summary>
    private List<IRowData> GetControlDataSearchResult()
    {
      var result = new List<IRowData>();

      if (!CurrentStatus.SearchConstraintsControlData.Any())
      {
        return result;
      }

      for (var i = 0; i < SearchSourceStateData.NrOfRows; i++)
      {
        var row = SearchSourceStateData.GetRowByIndex(i);

        var allControlDataItemsMatch = true;

        foreach (var entry in CurrentStatus.SearchConstraintsControlData)
        {
          var findMatch = entry.ResultRows.Find(entry1 => entry1.RowIndex == row.RowIndex);

          if (findMatch == null)
          {
            allControlDataItemsMatch = false;
            break;
          }
        }

        if (allControlDataItemsMatch)
        {
          result.Add(row);
        }
      }

      return result;
    }

    /// <summary>
    /// Exchange counterpart of the control-data search. A constraint whose ResultRows is null
    /// places no restriction on rows, so if every constraint has null ResultRows, every row is
    /// returned.
    /// </summary>
    private List<IRowData> GetControlDataExchangeResult()
    {
      var result = new List<IRowData>();

      if (!CurrentStatus.ExchangeListControlData.Any())
      {
        return result;
      }

      for (var i = 0; i < SearchSourceStateData.NrOfRows; i++)
      {
        var row = SearchSourceStateData.GetRowByIndex(i);

        var allControlDataItemsMatch = true;

        foreach (var entry in CurrentStatus.ExchangeListControlData)
        {
          if (entry.ResultRows != null)
          {
            var findMatch = entry.ResultRows.Find(entry1 => entry1.RowIndex == row.RowIndex);

            if (findMatch == null)
            {
              allControlDataItemsMatch = false;
              break;
            }
          }
        }

        if (allControlDataItemsMatch)
        {
          result.Add(row);
        }
      }

      return result;
    }

    /// <summary>
    /// Returns the combined per-row needle hits, reusing Cache.SearchResultNeedleData once it is
    /// set.
    /// </summary>
    private BitArray[] GetNeedleDataSearchResult()
    {
      if (CurrentStatus.Cache.SearchResultNeedleData != null)
      {
        return CurrentStatus.Cache.SearchResultNeedleData;
      }

      var result = CreateInitialBitArray(false);

      // Pattern-element results are returned directly and are not stored in the cache.
      if (CurrentStatus.IsPatternElementSearch)
      {
        // Search for pattern element
        if (CurrentStatus.SearchPatternElement.ResultPositions != null)
        {
          return CurrentStatus.SearchPatternElement.ResultPositions;
        }

        return result;
      }

      // With no needle constraints, a fresh all-false array is returned and not cached.
      if (!CurrentStatus.SearchConstraintsNeedleData.Any())
      {
        return result;
      }

      // Check if all search constraints are cached and evalutate cached data
      if (CurrentStatus.SearchConstraintsNeedleData.All(itm => itm.ResultPositions != null))
      {
        for (var i = 0; i < result.Length; i++)
        {
          BitArray temp = null;

          foreach (var searchConstraint in CurrentStatus.SearchConstraintsNeedleData)
          {
            if (temp == null)
            {
              temp = (BitArray)searchConstraint.ResultPositions[i].Clone();
            }
            else
            {
              var test = (BitArray)searchConstraint.ResultPositions[i].Clone();
              temp = temp.And(test);
            }
          }

          result[i] = temp;
        }
      }

      CurrentStatus.Cache.SearchResultNeedleData = result;

      return CurrentStatus.Cache.SearchResultNeedleData;
    }

    /// <summary>
    /// Exchange counterpart of GetNeedleDataSearchResult. It works on ExchangeListNeedleData and
    /// ExchangePatternElement and caches in ExchangeCache.ExchangeResultNeedleData under the same
    /// rules.
    /// </summary>
    private BitArray[] GetNeedleDataExchangeResult()
    {
      if (CurrentStatus.ExchangeCache.ExchangeResultNeedleData != null)
      {
        return CurrentStatus.ExchangeCache.ExchangeResultNeedleData;
      }

      var result = CreateInitialBitArray(false);

      if (CurrentStatus.IsPatternElementReplaceExchange)
      {
        // Search for pattern element
        if (CurrentStatus.ExchangePatternElement.ResultPositions != null)
        {
          return CurrentStatus.ExchangePatternElement.ResultPositions;
        }

        return result;
      }

      if (!CurrentStatus.ExchangeListNeedleData.Any())
      {
        return result;
      }

      // Check if all search constraints are cached and evalutate cached data
      if (CurrentStatus.ExchangeListNeedleData.All(itm => itm.ResultPositions != null))
      {
        for (var i = 0; i < result.Length; i++)
        {
          BitArray temp = null;

          foreach (var searchConstraint in CurrentStatus.ExchangeListNeedleData)
          {
            if (temp == null)
            {
              temp = (BitArray)searchConstraint.ResultPositions[i].Clone();
            }
            else
            {
              var test = (BitArray)searchConstraint.ResultPositions[i].Clone();
              temp = temp.And(test);
            }
          }

          result[i] = temp;
        }
      }

      CurrentStatus.ExchangeCache.ExchangeResultNeedleData = result;

      return CurrentStatus.ExchangeCache.ExchangeResultNeedleData;
    }

    #endregion
  }
}
