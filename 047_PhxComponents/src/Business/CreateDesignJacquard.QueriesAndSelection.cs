using System.Collections.Generic;
using System.Collections;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Extensions;

namespace Phx.Components.Business
{
  /// <summary>Class <c>CreateDesignJacquard</c> encapsulates useful methods for working with jacquard patterns.</summary>
  internal partial class CreateDesignJacquard : ICreateDesignJacquard
  {
    /// <summary>Determines the position of the selected relief color in the color arrangement for a given jacquard ke.</summary>
    /// <param name="jacquardKeyOrId">The jacquard knitting element as <c>UnionKeKeyOrId</c> for which to find the relief color index.</param>
    /// <param name="colorsCount">The number of colors that should have the found color index (relief color index position).</param>
    /// <param name="pictureSide">The <c>JacquardPictureSide</c> of the wanted color index position.</param>
    /// <returns>
    /// The relief color index position for the jacquard.
    /// -1 if the jacquard does not contain a tile with <c>IsotropicColorIndex</c>-element.
    /// </returns>
    public int GetIndexOfReliefColor(UnionKeKeyOrId jacquardKeyOrId, int colorsCount, JacquardPictureSide pictureSide)
    {
      if (!IsInitialized) { return -1; }
      if (!ComputeOffset()) { return -1; }
      var ke = GetRegionizedKe(jacquardKeyOrId, false);
      if (ke == null) { return -1; }
      var tiles = ke.GetTilesOfKe(0, ke.StateData.NrOfRows - 1).ToList();

      // look for a tile with the same amount of colors and picture side
      var tile = GetActTile(colorsCount, pictureSide, tiles);
      if (tile == null) { return -1; }

      // search the IsotropicColorIndex in the tile
      var row = tile.RowList.FirstOrDefault(e => e.SymbolId == SymbolId.IsotropicIndex);
      if (row == null) { return -1; }

      // The color array row is indexed by the start of each search range, so each range stands for
      // one color, and its position in SearchRowRanges is the color index returned.
      var colorArrayRow = ke.StateData.GetRowByIndex(row.RowIndex).GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
      var countRange = 0;
      // The first range whose start needle holds the relief symbol wins. If there are no ranges,
      // or none holds that symbol, the result is -1.
      foreach (var entry in tile.SearchRowRanges)
      {
        if (colorArrayRow[entry.Span.Start] == SymbolId.ReliefNeedle)
        {
          return countRange;
        }
        countRange++;
      }
      return -1;
    }

    /// <summary>Gets the picture sides of a jacquard</summary>
    /// <param name="jacquardKeyOrId">The jacquard knitting element as <c>UnionKeKeyOrId</c> for which to find the picture sides.</param>
    /// <param name="colorsCount">The number of colors to consider when identifying the picture sides.</param>
    /// <returns>
    /// An enumeration of the picture sides,
    /// <c>null</c> if jacquard has not the type jacquard or the create design jacquard is not initialized.
    /// </returns>
    public IEnumerable<JacquardPictureSide>? GetPictureSidesFromKe(UnionKeKeyOrId jacquardKeyOrId,
      int colorsCount)
    {
      if (!IsInitialized) { return null; }
      if (!ComputeOffset()) { return null; }
      var ke = GetRegionizedKe(jacquardKeyOrId, false);
      if (ke != null)
      {
        // A knitting element that is not a jacquard gives null, while a knitting element that is
        // not found gives an empty list. Callers can tell the two apart.
        if (ke.ModuleType != ModuleTypes.JacquardElement) { return null; }
        var tiles = ke.GetTilesOfKe(0, ke.StateData.NrOfRows - 1).ToList();
        return tiles.FindAll(entry => entry.AttribValues?.ColorCount == colorsCount)
          .Where(tile => tile.AttribValues.JacquardPictureSide != null).Select(tile => (JacquardPictureSide)tile
            .AttribValues.JacquardPictureSide!)
          .ToList();
      }
      return new List<JacquardPictureSide>();
    }

    /// <summary>Gets all states with the given jacquard key within the needle area</summary>
    /// <param name="jacKey">The jacquard key as <c>Key16</c> for which to find all states with it.</param>
    /// <returns>An Array of all states with its jacquard key within the needle area.</returns>
    public IStateDataBase[] GetStatesWithJacquardInNeedleArea(Key16 jacKey)
    {
      if (!IsInitialized) { return new IStateDataBase[0]; }
      // Design, pattern element and editing pattern element states are merged with Union, so a
      // state that appears in more than one collection is checked only once.
      return GetAllDesignStates(patternProjectData).Cast<IStateDataBase>().Union(GetAllPatternElementStates(patternProjectData))
        .Union(GetAllEditingPatternElementStates(patternProjectData))
        .ToArray().Where(state => state.UsedInformation.IsTableKeyUsed(TableKind.Jacquard, jacKey)).ToArray();
    }

    /// <summary>Gets all color arrangement states with the given jacquard key.</summary>
    /// <param name="jacKey">The jacquard key as <c>Key16</c> for which to find all color arrangement states with it.</param>
    /// <returns>An Array of all color arrangement states with its jacquard key.</returns>
    public IColorArrangementStateData[] GetColorArrangementStatesWithJacquard(Key16 jacKey)
    {
      if (!IsInitialized) { return new IColorArrangementStateData[0]; }
      return patternProjectData.ColorArrangementCollection.ColorArrangements
        .Select(state => state.StateData)
        .Where(state => state.UsedInformation.IsTableKeyUsed(TableKind.Jacquard, jacKey))
        .ToArray();
    }

    /// <summary>Gets the stitch lengths of a jacquard knitting element.</summary>
    /// <param name="tableItemFromVM">
    /// <see cref="ITableItemRefJacquard" />-object which to add the found stitch lengths.
    /// </param>
    /// <returns>
    /// The <see cref="ITableItemRefJacquard" />-object which contains the stitch lengths.
    /// The returned ItemRefJacquard is null if the knitting element is not a jacquard or jacquard not in data.
    /// </returns>
    public ITableItemRefJacquard? GetStitchLengthFromKe(ITableItemRefJacquard tableItemFromVM)
    {
      if (!IsInitialized) { return null; }
      if (!ComputeOffset()) { return null; }
      if (tableItemFromVM.JacquardKnittingElement.IsEmpty) { return null; }
      var ke = GetRegionizedKe(tableItemFromVM.JacquardKnittingElement, false);
      if ((ke == null) || (ke.ModuleType != ModuleTypes.JacquardElement)) { return null; }
      var tiles = ke.GetTilesOfKe(0, ke.StateData.NrOfRows - 1).ToList();
      var jacquardColors = new List<IJacquardColorItemRef>();
      // The color keys are copied before the items are removed below, because each new item takes
      // its color and user flag from this list by position.
      tableItemFromVM.ColorSequence1Items.ForEach(item => jacquardColors.Add(item));

      var countItem = 0;

      // look for a tile with the same amount of colors and picture side
      var tile = GetActTile(jacquardColors.Count, tableItemFromVM.PictureSide, tiles);
      if (tile == null) { return null; }
      // Existing items are removed only after a matching tile is found, so a missing tile leaves
      // the table item unchanged.
      tableItemFromVM.ColorSequence1Items.ToList().ForEach(item => tableItemFromVM.RemoveJacquardColorItem(item));

      var sortIndex = 0;
      foreach (var row in tile.RowList.Where(e =>
                 e.SymbolId == SymbolId.StitchLengthFront ||
                 e.SymbolId == SymbolId.StitchLengthRear))
      {
        var rowSource = ke.StateData.GetRowByIndex(row.RowIndex);
        // Design rows are skipped and do not use up a color. Only non-design stitch length rows
        // give one item each, in tile row order.
        if (!rowSource.IsDesignRow)
        {
          var lenFront =
            rowSource.GetOrDefault<INeedleDataStitchLengthIndexFront>(
              NeedleDataKind.StitchLengthIndexFront)[0];
          var lenRear =
            rowSource.GetOrDefault<INeedleDataStitchLengthIndexRear>(
              NeedleDataKind.StitchLengthIndexRear)[0];
          // Key 0 on needle 0 is treated as unset, and the row's control data stitch length is
          // used instead when it has one.
          if (lenFront.Key == 0)
          {
            var key = rowSource.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind
              .StitchLengthFront).Key;
            if (key != null)

              lenFront = key.Value;
          }

          if (lenRear.Key == 0)
          {
            var key = rowSource.GetOrDefault<IControlDataStitchLengthRear>(
              ControlDataKind.StitchLengthRear).Key;
            if (key != null)
              lenRear = key.Value;
          }

          var item = tableItemFromVM.CreateJacquardColorItem();
          item.ColorKey = jacquardColors[countItem].ColorKey;
          item.StitchLengthFrontKey = lenFront;
          item.StitchLengthRearKey = lenRear;
          item.IsColorAddedByUser = jacquardColors[countItem].IsColorAddedByUser;
          // Each item takes two consecutive sort indices, so sequence 1 gets even numbers and
          // sequence 2 odd numbers: 0/1, 2/3, and so on.
          item.SortIndexSequence1 = sortIndex++;
          item.SortIndexSequence2 = sortIndex++;
          tableItemFromVM.AddJacquardColorItem(item);
          countItem++;
        }

        // Stops once every color has an item. If the tile has fewer stitch length rows than
        // colors, the remaining colors are left without items.
        if (countItem >= jacquardColors.Count)
        {
          break;
        }
      }

      return tableItemFromVM;
    }

    /// <summary>
    /// Gets the bounding rectangle of the jacquard with the given jacquard table key.
    /// </summary>
    /// <param name="jacquardTableKey">The jacquard table key as <c>Key16</c> for which to find the bounding rectangle.</param>
    /// <param name="workArea">
    ///     Array of Bit Arrays with row wise entries which indicate if needle <c>idx</c> in the row
    ///     belongs to the specified jacquard table/sub key.
    /// </param>
    /// <param name="doIgnoreModuleKey">If equal to true, the modulekey of the knitting element will be ignored.</param>
    /// <param name="doIgnorePendingForm">If equal to true, when a pending figure is present, it must NOT be ignored.</param>
    /// <returns>True if the bounding rectangle is successfully computed, otherwise false.</returns>
    public bool GetWorkingAreaFromTableKey(Key16 jacquardTableKey, out BitArray[] workArea, bool doIgnoreModuleKey = true,
      bool doIgnorePendingForm = false)
    {
      if (!IsInitialized)
      {
        workArea = new BitArray[0];
        return false;
      }
      var moleculeJac =
        patternProjectData.ModuleCollection.ModuleRegionHosts.Where(host =>
          host.Module.ModuleType == ModuleTypes.JacquardElement);
      var parentKeyArray = moleculeJac.Select(host => host.Module.Key.UnFlaggedKey).ToArray();
      bool retVal = false;
      workArea = new BitArray[State.NrOfRows];
      var maxWidth = int.MinValue;
      var minWidth = int.MaxValue;
      var maxHeight = int.MinValue;
      var minHeight = int.MaxValue;

      var jKeyValue = jacquardTableKey.Key;
      var sourceState = GetWorkingSourceState(doIgnorePendingForm);
      foreach (var row in sourceState.Rows)
      {
        workArea[row.RowIndex] = new BitArray(sourceState.NrOfNeedles);
        // Both buffers are indexed by the same needle position i, so the key-key buffer is assumed
        // to be at least as long as the jacquard key buffer of the row.
        row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).TryGetInternalBuffer(out JKey16[] jKey);
        row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out KeKey16[] parentKeys);
        for (var i = 0; i < jKey.Length; i++)
        {
          // A needle belongs to the area when its unflagged jacquard key matches and its parent
          // knitting element is a jacquard module; with doIgnoreModuleKey true, the module check
          // is skipped and the key match alone decides.
          if (jKey[i].UnFlaggedKey.Key == jKeyValue &&
              (parentKeyArray.Contains(parentKeys[i].UnFlaggedKey) || doIgnoreModuleKey))
          {
            workArea[row.RowIndex][i] = true;
            retVal = true;
            maxWidth = Math.Max(maxWidth, i);
            minWidth = Math.Min(minWidth, i);

            maxHeight = Math.Max(maxHeight, row.RowIndex);
            minHeight = Math.Min(minHeight, row.RowIndex);
          }
        }
      }

      // A free sub key above zero means the key can carry sub keys. Only a main key (sub number 0)
      // whose first sub key exists in the table and is in use gets this second pass.
      if (tableJacquard.GetNextFreeSubKey(jacquardTableKey).Key > 0)
      {
        jacquardTableKey.GetJacquardMainAndSubNumber(out var mainNumber, out var subNumber);
        if (subNumber == 0)
        {
          // The sub key built here is main number with sub number 1, for example main 5 gives key
          // 5/1. It is only tested for existence and use; the pass below still marks needles by
          // the main key value.
          var jKeyNextFree = jacquardTableKey.CreateJacquardKey(mainNumber, 1);

          if (tableJacquard.Keys.Contains(jKeyNextFree) && State.UsedInformation
                .IsTableKeyUsed(TableKind.Jacquard, jKeyNextFree))
          {
            foreach (var row in sourceState.Rows)
            {
              // Unlike the first pass, this one ignores the parent knitting element key, so
              // matching needles outside jacquard modules are added too.
              var jaKeys = row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetUnflaggedData();
              for (var i = 0; i < jaKeys.Length; i++)
                if (jaKeys[i].Key == jKeyValue)
                {
                  workArea[row.RowIndex][i] = true;
                  retVal = true;
                }
            }
          }
        }
      }

      // From here the bounding box is measured only over needles that are both in the area and
      // carry a color main number above zero, so needles without a color do not widen it.
      var usedColorKeys = new HashSet<Key16>();
      isWorkingAreaInPattern = false;
      var minWidthInPattern = int.MaxValue;
      var minHeightInPattern = int.MaxValue;
      var maxHeightInPattern = 0;
      var maxWidthInPattern = 0;
      // idx counts rows in enumeration order and is used as the row index of workArea. This is
      // only right while sourceState.Rows is ordered by RowIndex starting at 0.
      var idx = 0;
      var entries = new bool[sourceState.NrOfNeedles];
      foreach (var row in sourceState.Rows)
      {
        // CopyTo requires entries to be at least as long as the bit array, so every row of
        // workArea must have been created with NrOfNeedles bits in the first loop.
        workArea[row.RowIndex].CopyTo(entries, 0);
        row.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexFront /* other version: ColorIndex */).TryGetInternalBuffer(out Key16[] needleArray);
        for (var col = 0; col < needleArray.Length; col++)
        {
          // Only the color main number counts, so color keys that differ only in their sub part
          // are collected once in usedColorKeys.
          var key = new Key16(needleArray[col].GetColorKeyMainNumber());
          if (key.Key > 0 && entries[col])
          {
            if (idx < minHeightInPattern)
            {
              minHeightInPattern = idx;
            }

            if (col < minWidthInPattern)
            {
              minWidthInPattern = col;
            }

            if (idx > maxHeightInPattern)
            {
              maxHeightInPattern = idx;
            }

            if (col > maxWidthInPattern)
            {
              maxWidthInPattern = col;
            }

            workArea[idx].Set(col, true);
            usedColorKeys.Add(key);
            isWorkingAreaInPattern = true;
          }
        }

        idx++;
      }

      if (isWorkingAreaInPattern)
      {
        colors = usedColorKeys.ToList();
        boundingRect.X = minWidthInPattern;
        boundingRect.Y = minHeightInPattern;
        // Width and height are inclusive counts: columns 3 to 7 give a width of 5.
        boundingRect.Width = maxWidthInPattern - minWidthInPattern + 1;
        boundingRect.Height = maxHeightInPattern - minHeightInPattern + 1;
      }
      else
      {
        // With no colored needle in the area, the rectangle becomes -1,-1 with size 0, and colors
        // keeps its previous value.
        boundingRect.Y = -1;
        boundingRect.X = -1;
        boundingRect.Width = 0;
        boundingRect.Height = 0;
      }

      // The return value reports only whether any needle matched the key. It can be true even when
      // the bounding rectangle was reset because no colored needle was found.
      return retVal;
    }

    /// <summary>
    /// Determines whether the attributes of two jacquard table item references are the same.
    /// </summary>
    /// <param name="item1">The first jacquard table item reference to compare.</param>
    /// <param name="item2">The second jacquard table item reference to compare.</param>
    /// <returns>
    ///   <c>true</c> if the attributes of the item1 and item2 are the same; otherwise, <c>false</c>.
    /// </returns>
    public bool HasSameAttributesStatic(ITableItemRefJacquard item1, ITableItemRefJacquard item2)
    {
      return HasSameAttributes(item1, item2, true);
    }

    /// <summary>
    /// Initializes the entire jacquard process with the given pattern element state in the initialization process.
    /// </summary>
    /// <param name="patternElementState1">Pattern Element State for the initialization process.</param>
    public void Init(IPatternElementStateData patternElementState1)
    {
      // Only one of the two states is kept. Clearing the other one means State and InitInternal
      // work from this source alone.
      patternElementState = patternElementState1;
      designState = null;
      InitInternal();
    }

    /// <summary>
    /// Initializes the entire jacquard process with the given design state in the initialization process.
    /// </summary>
    /// <param name="designState1">The design state.</param>
    public void Init(IDesignStateData designState1)
    {
      designState = designState1;
      patternElementState = null;
      InitInternal();
    }
    
    public bool IsInitialized => State != null;

    /// <summary>Gets or sets the jacquard area.</summary>
    /// <value>An array of bit arrays.</value>
    public BitArray[] JacquardArea
    {
      get => workingArea;
      set
      {
        // Assigning null resets the area to empty rows sized to the current state, and clears the
        // explicit flag.
        if (value != null)
        {
          isWorkingAreaExplicitSet = true;
          workingArea = value;
        }
        else
        {
          isWorkingAreaExplicitSet = false;
          workingArea = new BitArray[State.NrOfRows];
        }
      }
    }

    /// <summary>
    /// Removes not used jacquards from the table.
    /// This function finds all unused jacquards in the current data-set and removes them by table item.
    /// </summary>
    public void RemoveNotUsedJacuardsFromTable()
    {
      if (!IsInitialized) { return; }
      // The keys are copied into a set first, because entries are removed from tableJacquard
      // inside the loop.
      var tableKeys = tableJacquard.Select(item => item.Key).ToHashSet();
      var removeItem = false;
      foreach (var key in tableKeys)
      {
        var replaceItems = State.PatternProject.UsedInformation.TableKeyUsedReferences(TableKind.Jacquard, key);
        if (!replaceItems.Any() && tableJacquard.ContainsKey(key))
        {
          tableJacquard.Remove(key);
          removeItem = true;
        }
      }

      // Sort indices are rebuilt once after all removals, not once per removed key.
      if (removeItem)
      {
        UpdateSortIndexOfJacquardTable();
      }
    }

    /// <summary>
    /// Selects the jacquard in pattern process.
    /// This method and <see>
    ///   <cref>SelectJacquardInPattern</cref>
    /// </see>
    /// select all jacquards which contains the given jacquard table key or sub table key.
    /// </summary>
    /// <param name="jacquardTableKey">The jacquard table key.</param>
    /// <param name="states">
    /// The states which should be used when process the function. 
    /// If states = null all states collections will be used.
    /// </param>
    /// <returns>Returns true if the process is success.</returns>
    public bool SelectJacquardInPattern(Key16 jacquardTableKey, IStateDataBase[]? states = null)
    {
      return SelectJacquardsInPattern(new HashSet<Key16> { jacquardTableKey }, states);
    }

    /// <summary>
    /// Selects the jacquard in pattern process.
    /// This method and <see>
    ///   <cref>SelectJacquardsInPattern</cref>
    /// </see>
    /// select all jacquards which contains the given jacquard table key or sub table key.
    /// </summary>
    /// <param name="jacquardTableKeys">The jacquard table key.</param>
    /// <param name="states">
    /// The states which should be used when process the function. 
    /// If states = null all states collections will be used.
    /// </param>
    /// <returns>Returns true if the process is success.</returns>
    public bool SelectJacquardsInPattern(HashSet<Key16> jacquardTableKeys, IStateDataBase[]? states = null)
    {
      if (states == null)
      {
        // The initialization check runs only when states must be collected here. A caller-supplied
        // array is processed without it.
        if (!IsInitialized) { return false; }
        var design = GetAllDesignStates(patternProjectData).Cast<IStateDataBase>();
        var pattern = GetAllPatternElementStates(patternProjectData);
        states = design.Union(pattern)
          .ToArray();
      }

      // precalc
      var jacquardTableKeysValue = jacquardTableKeys.Select(jacKey => jacKey.Key).ToHashSet();

      // process
      var retVal = false;
      // Only design and pattern element states are processed; other state types in the array are
      // ignored. Every state is visited even after one returns true.
      foreach (var state in states.OfType<IDesignStateData>())
        retVal |= SelectJacquardsInState(state, jacquardTableKeysValue);

      foreach (var state in states.OfType<IPatternElementStateData>())
      {
        var retIsSelected = SelectJacquardsInState(state, jacquardTableKeysValue);
        retVal |= retIsSelected;
      }

      return retVal;
    }

    /// <summary>Sets the jacquards to intarsia.</summary>
    /// <param name="tableItems">The  table items <c>ITableItemRefJacquard</c> to change to intarsia.</param>
    /// <param name="states">
    /// The states which should be used when process the function. 
    /// If states = null all states collections will be used.
    /// </param>
    /// <returns>
    /// Array of <c>ITableItemRefJacquard</c> which contains the table items that are still in use.
    /// </returns>
    public ITableItemRefJacquard[] SetJacquardsToIntarsia(IEnumerable<ITableItemRefJacquard> tableItems,
      IStateDataBase[]? states = null)
    {
      if (!IsInitialized) { return new ITableItemRefJacquard[0]; }
      var tableRefs = tableItems.ToArray();
      // All items are converted before used information is refreshed, so the usage checks below
      // see the final state of the data.
      tableRefs.ForEach(item => SetJacquardToIntarsiaInternal(item, states));

      // update used information
      (states ?? GetAllDesignStates(patternProjectData).Cast<IStateDataBase>().Union(GetAllPatternElementStates(patternProjectData)).Union(GetAllEditingPatternElementStates(patternProjectData)).ToArray()).ForEach(state => state.UpdateUsedInformation());

      var resultTableRefs = new List<ITableItemRefJacquard>();
      foreach (var itemRef in tableRefs)
      {
        var refStates = GetStatesWithJacquardInNeedleArea(itemRef.Key);
        var refCaStates = GetColorArrangementStatesWithJacquard(itemRef.Key);
        // An item is dropped from the table only when neither a needle area nor a color
        // arrangement still refers to its key. Otherwise it is returned as still in use.
        if (!refStates.Any() && !refCaStates.Any())
        {
          var sortTable = false;
          if (tableJacquard.ContainsKey(itemRef.Key))
          {
            tableJacquard.Remove(itemRef.Key);
            sortTable = true;
          }

          if (sortTable)
          {
            UpdateSortIndexOfJacquardTable();
          }
        }
        else
        {
          resultTableRefs.Add(itemRef);
        }
      }

      return resultTableRefs.ToArray();
    }

    /// <summary>Sets the jacquards to intarsia.</summary>
    /// <param name="tableItem">The table item <c>ITableItemRefJacquard</c> to change to intarsia.</param>
    /// <param name="removeItemFromTableIfPossible">
    /// If true will remove the item from the table, otherwise it not removed.
    /// </param>
    /// <param name="states">
    /// The states which should be used when process the function. 
    /// If states = null all states collections will be used.
    /// </param>
    public void SetJacquardToIntarsia(ITableItemRefJacquard tableItem, bool removeItemFromTableIfPossible,
      IStateDataBase[]? states = null)
    {
      if (!IsInitialized) { return; }
      SetJacquardToIntarsiaInternal(tableItem, states);

      if (removeItemFromTableIfPossible)
      {
        // As in SetJacquardsToIntarsia, used information is refreshed first so the usage lookups
        // below reflect the conversion.
        (states ?? GetAllDesignStates(patternProjectData).Cast<IStateDataBase>().Union(GetAllPatternElementStates(patternProjectData)).Union(GetAllEditingPatternElementStates(patternProjectData)).ToArray()).ForEach(state => state.UpdateUsedInformation());
        var refStates = GetStatesWithJacquardInNeedleArea(tableItem.Key);
        var refCaStates = GetColorArrangementStatesWithJacquard(tableItem.Key);
        if (!refStates.Any() && !refCaStates.Any())
        {
          var sortTable = false;
          if (tableJacquard.ContainsKey(tableItem.Key))
          {
            tableJacquard.Remove(tableItem.Key);
            sortTable = true;
          }

          if (sortTable)
          {
            UpdateSortIndexOfJacquardTable();
          }
        }
      }
    }
  }
}
