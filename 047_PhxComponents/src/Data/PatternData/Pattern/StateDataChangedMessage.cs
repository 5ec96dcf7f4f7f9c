/*
 * Describes a state-data change as bit flags in Kind, plus sets naming which rows, control data,
 * needle data, selection kinds, row and column properties and needles were affected. Kind has an
 * internal setter and the sets are public readonly collections, so both are filled in after
 * construction.
 */
#region Usings
using System;
using System.Collections.Generic;
using Phx.Components.Data.PatternData.Collections;
using Phx.Components.Data.PatternData.State;

#endregion Usings
namespace Phx.Components.Data.PatternData.Pattern
{
  public sealed class StateDataChangedMessage
  {
    [Flags]
    public enum ChangeKind
    {
      NeedleDataChanged = 1,
      ControlDataChanged = NeedleDataChanged << 1,
      DefaultControlDataChanged = ControlDataChanged << 1,
      ControlDataSelectionChanged = DefaultControlDataChanged << 1,
      /// <summary>
      /// Shifts by two, so ControlDataSelectionChanged is 8 and RegionAdded is 32; the members
      /// after it keep doubling up to ColumnChanged at 2048.
      /// </summary>
      RegionAdded = ControlDataSelectionChanged << 2,
      RegionRemoved = RegionAdded << 1,
      SizeChanged = RegionRemoved << 1,
      RegionChanged = SizeChanged << 1,
      DefaultControlDataOfRegionChanged = RegionChanged << 1,
      RowChanged = DefaultControlDataOfRegionChanged << 1,
      ColumnChanged = RowChanged << 1,
    }
    internal StateDataChangedMessage(IStateDataBase stateData)
    {
      StateData = stateData;
      // The row set is built from the given state data, while the other sets start empty.
      ChangedRows = new SetOfRowNumbers(stateData);
    }
    public ChangeKind Kind { get; internal set; }
    public IStateDataBase StateData { get; }
    public readonly SetOfRowNumbers ChangedRows;
    public readonly HashSet<ControlDataKind> ChangedControlData = new HashSet<ControlDataKind>();
    public readonly NeedleDataKindSet ChangedNeedleData = new NeedleDataKindSet();
    public readonly SelectionKindSet ChangedSelectionKinds = new SelectionKindSet();
    public readonly RowDataPropertySet ChangedRowDataProperty = new RowDataPropertySet();
    public readonly ColumnDataPropertySet ChangedColumnDataProperty = new ColumnDataPropertySet();
    public readonly HashSet<int> ChangedNeedles = new HashSet<int>();
  }
}
