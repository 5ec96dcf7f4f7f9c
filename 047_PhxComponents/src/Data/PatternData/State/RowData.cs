using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.CustomMeta;
using Phx.Components.Data.PatternData.DataStructures;
using Phx.Components.Data.PatternData.Exceptions;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;

namespace Phx.Components.Data.PatternData.State
{
  [DebuggerDisplay("RowNumber = {RowNumber} [{RowId}]")]
  internal partial class RowData : IRowData, IDataContractRef, IDataContract
  {
    [NotNull] private readonly StateDataBase parentState;
    [NotNull] private readonly RowMetaData metaData;
    private uint rowId;
    private bool isRowSelected;
    private RowKind rowKind;
    private int visualRowNumber;
    private Key16 regionOrSinglePatternKey;
    private JacWorkFlowYcKind jacWorkFlowYc;
    private KnitInAndOutInfo[] knitOutInfos;
    private bool isInsertedForStartInPendingForm;
    private HashSet<NeedleActionId> needleActionCache;
    private HashSet<WarpRotationKind> warpRotationCache;
    private byte aggregat;
    private static readonly Dictionary<ushort, ushort> oldNewSymbolIdsFor6_3;
    private static readonly Dictionary<ControlDataKind, string> controlDataTagNames;
    private static readonly Dictionary<string, ControlDataKind> tagNamesOfControlData;
    private static readonly bool isVerifyDuplicateInstances;
    private static readonly NeedleDataKind[] ExplicitResetNeedleDataKinds;

    /// <summary>
    /// Resolves the control data of one kind for this row. A row without its own entry, or one
    /// holding the default wrapper, gets the parent state's default. The default is flagged
    /// IsDefaultBuffer so that Set rejects it if it is passed back unchanged. Only TransferWay may
    /// come back null; any other kind without a default throws.
    /// </summary>
    public IControlDataBase GetOrDefault(ControlDataKind kind)
    {
      if (!usedControlData.TryGetValue(kind, out ControlDataBase controlData))
      {
        // Get default control data, if row does not use this kind of control data
        controlData = (ControlDataBase)parentState.DefaultControlData.Get(kind);
        if (controlData != null)
        {
          controlData.IsDefaultBuffer = true;
        }
      }

      // The wrapper is only a marker meaning "use the default", so it is never returned to
      // callers. It is swapped for the parent state's real default object.
      if (controlData == DefaultControlDataWrapper.Default)
      {
        controlData = (ControlDataBase)parentState.DefaultControlData.Get(kind);
        if (controlData != null)
        {
          controlData.IsDefaultBuffer = true;
        }
      }

      // TransferWay is allowed to have no default at all, so callers asking for it must handle
      // null.
      if (controlData == null && true /* kind != ControlDataKind.TransferWay: other version, no such member here */)
      {
        throw new UndefinedDefaultControlDataException(kind);
      }

      return controlData;
    }

    /// <summary>
    /// Typed variant of GetOrDefault with the same lookup and default rules. The cast goes through
    /// object, so a wrong T fails at runtime with an invalid cast.
    /// </summary>
    public T GetOrDefault<T>(ControlDataKind kind) where T : IControlDataBase
    {
      if (!usedControlData.TryGetValue(kind, out ControlDataBase controlData))
      {
        // Get default control data, if row does not use this kind of control data
        controlData = (ControlDataBase)parentState.DefaultControlData.Get(kind);
        if (controlData != null)
        {
          controlData.IsDefaultBuffer = true;
        }
      }

      if (controlData == DefaultControlDataWrapper.Default)
      {
        controlData = (ControlDataBase)parentState.DefaultControlData.Get(kind);
        if (controlData != null)
        {
          controlData.IsDefaultBuffer = true;
        }
      }

      if (controlData == null && true /* kind != ControlDataKind.TransferWay: other version, no such member here */)
      {
        throw new UndefinedDefaultControlDataException(kind);
      }

      return (T)(object)controlData;
    }

    /// <summary>
    /// Stores control data for this row, with an undo entry and a change report. Kinds without a
    /// default in the parent state, GroupIndices and PunchingDisplayService are ignored. Null
    /// removes the row's entry, and the default wrapper is stored as a plain marker without undo.
    /// </summary>
    public void Set(ControlDataKind kind, IControlDataBaseRw value)
    {
      // A kind with no default in the parent state is never stored per row.
      if (!parentState.DefaultControlData.ContainsKind(kind))
      {
        // Own default not defined -> never modify control data -> otherwise use default
        return;
      }

      switch (kind)
      {
        // other version: case ControlDataKind.GroupIndices: (no such kind here)
        // other version: case ControlDataKind.PunchingDisplayService: (no such kind here)
          // These control data modifications are not part of the undoable changes of a row
          // return;
      }

      if (value == null)
      {
        Remove(kind);
        return;
      }
      
      if (value == DefaultControlDataWrapper.Default)
      {
        usedControlData[kind] = value as ControlDataBase;
        return;
      }

      // A default buffer handed out by GetOrDefault must not become row data; callers must clone
      // it first.
      if (((ControlDataBase)value).IsDefaultBuffer)
      {
        throw new ArgumentException("value");
      }

      ((ControlDataBase)value).IsUndoAbility = parentState.IsUndoAbility;

      // When undo is on, the row stores a clone, so later changes to the caller's instance do not
      // alter the stored state or the undo record.
      if (parentState.IsUndoAbility)
      {
        // Check for attaching undo of state data from last transaction
        var clonedValue = (ControlDataBase)value.PhxClone();
        var currentTask = Components.Data.PatternData.TransactionManagerAccess.Instance?.Current;
        var isTransactionOpened = (currentTask != null) && currentTask.IsOpened;
        ITaskItemDataObject taskItem = null;
        // The previous entry (or null) is read into the task item before the store below
        // overwrites it. The parameters are kind, old value, new value.
        if (isTransactionOpened)
        {
          taskItem = currentTask!.CreateDataObjectElement(parentState);
          taskItem.Type = TransactionModification.Changed;
          taskItem.Reference = this;
          taskItem.Parameters.Add(kind);
          taskItem.Parameters.Add(usedControlData.ContainsKey(kind) ? usedControlData[kind] : null);
          taskItem.Parameters.Add(clonedValue);
        }

        usedControlData[kind] = clonedValue;

        if (isTransactionOpened)
        {
          // The item is added only after the new value is stored. It is locked on the task because
          // other callers may add to the same task.
          lock (currentTask!)
          {
            currentTask.Add(taskItem);
          }
        }
      }
      else
      {
        // Diagnostic only: it traces when another row holds the very same instance. Nothing is
        // changed or thrown.
        if (isVerifyDuplicateInstances)
        {
          foreach (var row in State.Rows)
          {
            if (row.GetOrDefault(kind) == value && row != this)
            {
              var message = "Duplicate reference to ControlData " + kind + ". Check for GetWriteable() and possibly use PhxClone()";
              Trace.WriteLine(message);
              Trace.WriteLine(new StackTrace(true));
            }
          }
        }
        usedControlData[kind] = (ControlDataBase)value;
      }

      var changeReport = parentState.ChangeReport;
      if (changeReport != null)
      {
        lock (changeReport)
        {
          changeReport.Kind |= StateDataChangedMessage.ChangeKind.ControlDataChanged;
          changeReport.ChangedControlData.Add(kind);
          changeReport.ChangedRows.Add(RowIndex);
        }
      }

      // Racking also shifts the rear-bed needle data, so each racking change is pushed into the
      // rear needle data objects.
      if (kind == ControlDataKind.RackingRearValue)
      {
        var rackingRear = (ControlDataRackingRearValue)value;

        // In pattern states, in pattern elements whose source is neither Link nor Created, and in
        // the listed module types, an absolute racking is turned into a delta. Its value becomes
        // the previous row's racking plus the given one. Example: previous row 2, given 3, stored
        // as delta with value 5. With no previous row the value stays as given.
        if (rackingRear.RackingRelationInstruction == RackingRelation.Absolute)
        {
          var convertToDelta = false;

          switch (parentState.StateKind)
          {
            // other version: case StateKind.Pattern: (no such kind here)
              // convertToDelta = true;
              // break;
            case StateKind.PatternElement:
            {
              var patternElementState = (PatternElementStateData)parentState;
              if (true /* patternElementState.PatternElement.MetaData.Source != PatternElementSource.Link: other version, no such member here */ &&
                  true /* patternElementState.PatternElement.MetaData.Source != PatternElementSource.Created: other version, no such member here */)
              {
                convertToDelta = true;
              }

              break;
            }

            // other version: case StateKind.Module: (no such kind here)
              // var moduleType = ((IModuleStateData)parentState).Module.ModuleType;
              // switch (moduleType)
              // {
                // other version: case ModuleTypes.KnitCam: (no such kind here)
                // other version: case ModuleTypes.KnitCamBackup: (no such kind here)
                // other version: case ModuleTypes.UpperPlatina: (no such kind here)
                // other version: case ModuleTypes.LowerPlatina: (no such kind here)
                  // convertToDelta = true;
                  // break;
              // }

              // break;
          }

          if (convertToDelta)
          {
            rackingRear.SetRackingRelationInstruction(RackingRelation.Relative);
            var previousRow = parentState.GetPreviousRow(this);
            if (previousRow != null)
            {
              // A null racking on the previous row or on this value counts as 0.
              var racking = previousRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? 0;
              racking += rackingRear.Value ?? 0;
              rackingRear.SetValue(racking);
            }
          }
        }

        // A null racking leaves the rear needle data unchanged.
        if (rackingRear.Value != null)
        {
          UpdateNeedleDataRacking(rackingRear.Value.Value);
        }
      }
    }

    /// <summary>
    /// Stores the object as given, without clone, undo entry, change report or the default-kind
    /// check. Only PunchingDisplayService is skipped.
    /// </summary>
    public void SetDirect(ControlDataKind kind, [NotNull] IControlDataBaseRw dataArray)
    {
      switch (kind)
      {
        // other version: case ControlDataKind.PunchingDisplayService: (no such kind here)
          // These control data modifications are not part of the undoable changes of a row
          // return;
      }

      usedControlData[kind] = (ControlDataBase)dataArray;
    }


    /// <summary>
    /// TransferWay is left out, so copying and listing code never sees it.
    /// </summary>
    public ControlDataKind[] UsedControlData
    {
      get { return usedControlData.UsedKeys.Where(ucd => true /* ucd != ControlDataKind.TransferWay: other version, no such member here */).ToArray(); }
    }


    /// <summary>
    /// Drops the row's own entry so the default applies again, recording an undo item when a
    /// transaction is open and undo is on. PunchingDisplayService and kinds without a default are
    /// ignored.
    /// </summary>
    public void Remove(ControlDataKind kind)
    {
      switch (kind)
      {
        // other version: case ControlDataKind.PunchingDisplayService: (no such kind here)
          // return;
      }

      if (!parentState.DefaultControlData.ContainsKind(kind))
      {
        return;
      }

      {
        var currentTask = Components.Data.PatternData.TransactionManagerAccess.Instance?.Current;
        ITaskItemDataObject taskItem = null;
        if (((currentTask != null) && currentTask.IsOpened) && parentState.IsUndoAbility)
        {
          taskItem = currentTask.CreateDataObjectElement(parentState);
          taskItem.Type = TransactionModification.Removed;
          taskItem.Reference = this;
          taskItem.Parameters.Add(kind);
          taskItem.Parameters.Add(usedControlData.ContainsKey(kind) ? usedControlData[kind] : null);
          taskItem.Parameters.Add(null);
        }

        usedControlData.Remove(kind);

        if (taskItem != null)
        {
          lock (currentTask!)
          {
            currentTask.Add(taskItem);
          }
        }
      }

      if (parentState.ChangeReport != null)
      {
        parentState.ChangeReport.Kind |= StateDataChangedMessage.ChangeKind.ControlDataChanged;
        parentState.ChangeReport.ChangedControlData.Add(kind);
        parentState.ChangeReport.ChangedRows.Add(RowIndex);
      }

      // Removing a row racking means the default racking now applies, so the rear needle data is
      // shifted to that default. A default with no value leaves it as is.
      if (kind == ControlDataKind.RackingRearValue)
      {
        var defaultRacking = parentState.DefaultControlData.Get<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
        if (defaultRacking.Value.HasValue)
        {
          UpdateNeedleDataRacking(defaultRacking.Value.Value);
        }
      }
    }

    public bool IsDefault(ControlDataKind kind)
    {
      return !usedControlData.ContainsKey(kind) || (usedControlData[kind] == DefaultControlDataWrapper.Default);
    }

    /// <summary>
    /// Determines whether the specified CD should be a wrapper pointing to a default CD.
    /// </summary>
    /// <param name="kind">The control data ID bits.</param>
    public bool IsDefaultControlDataWrapper(ControlDataKind kind)
    {
      return usedControlData[kind] == DefaultControlDataWrapper.Default;
    }

    /// <summary>
    /// Records the racking offset on every rear-bed needle data kind of this row. Missing kinds are
    /// created and set first, so each of the seven rear kinds carries the offset afterwards.
    /// </summary>
    public void UpdateNeedleDataRacking(sbyte racking)
    {
      if (usedNeedleData.ContainsKey(NeedleDataKind.ColorIndexRear))
      {
        var colorRear = GetOrDefault<NeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear);
        colorRear.RackingValue = racking;
      }
      else
      {
        var colorRear = Create<NeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear);
        colorRear.RackingValue = racking;
        Set(NeedleDataKind.ColorIndexRear, colorRear);
      }

      if (usedNeedleData.ContainsKey(NeedleDataKind.NeedleActionRear))
      {
        var needleActionRear = GetOrDefault<NeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
        needleActionRear.RackingValue = racking;
      }
      else
      {
        var needleActionRear = Create<NeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
        needleActionRear.RackingValue = racking;
        Set(NeedleDataKind.NeedleActionRear, needleActionRear);
      }

      if (usedNeedleData.ContainsKey(NeedleDataKind.StitchLengthIndexRear))
      {
        var stitchLengthIndexRear = GetOrDefault<NeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear);
        stitchLengthIndexRear.RackingValue = racking;
      }
      else
      {
        var stitchLengthIndexRear = Create<NeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear);
        stitchLengthIndexRear.RackingValue = racking;
        Set(NeedleDataKind.StitchLengthIndexRear, stitchLengthIndexRear);
      }

      if (usedNeedleData.ContainsKey(NeedleDataKind.StitchLengthSecondRear))
      {
        var stitchLengthSecondRear = GetOrDefault<NeedleDataStitchLengthSecondRear>(NeedleDataKind.StitchLengthSecondRear);
        stitchLengthSecondRear.RackingValue = racking;
      }
      else
      {
        var stitchLengthSecondRear = Create<NeedleDataStitchLengthSecondRear>(NeedleDataKind.StitchLengthSecondRear);
        stitchLengthSecondRear.RackingValue = racking;
        Set(NeedleDataKind.StitchLengthSecondRear, stitchLengthSecondRear);
      }

      if (usedNeedleData.ContainsKey(NeedleDataKind.NeedleAllocationRear))
      {
        var needleAllocationRear = GetOrDefault<NeedleDataNeedleAllocationRear>(NeedleDataKind.NeedleAllocationRear);
        needleAllocationRear.RackingValue = racking;
      }
      else
      {
        var needleAllocationRear = Create<NeedleDataNeedleAllocationRear>(NeedleDataKind.NeedleAllocationRear);
        needleAllocationRear.RackingValue = racking;
        Set(NeedleDataKind.NeedleAllocationRear, needleAllocationRear);
      }

      if (usedNeedleData.ContainsKey(NeedleDataKind.NeedleAllocationAuxRear))
      {
        var needleAllocationAuxRear = GetOrDefault<NeedleDataNeedleAllocationAuxRear>(NeedleDataKind.NeedleAllocationAuxRear);
        needleAllocationAuxRear.RackingValue = racking;
      }
      else
      {
        var needleAllocationAuxRear = Create<NeedleDataNeedleAllocationAuxRear>(NeedleDataKind.NeedleAllocationAuxRear);
        needleAllocationAuxRear.RackingValue = racking;
        Set(NeedleDataKind.NeedleAllocationAuxRear, needleAllocationAuxRear);
      }

      if (usedNeedleData.ContainsKey(NeedleDataKind.YcDefinitionColorKeyRear))
      {
        var ycDefinitionColorKeyRear = GetOrDefault<NeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear);
        ycDefinitionColorKeyRear.RackingValue = racking;
      }
      else
      {
        var ycDefinitionColorKeyRear = Create<NeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear);
        ycDefinitionColorKeyRear.RackingValue = racking;
        Set(NeedleDataKind.YcDefinitionColorKeyRear, ycDefinitionColorKeyRear);
      }

      var changeReport = parentState.ChangeReport;
      if (changeReport != null)
      {
        lock (changeReport)
        {
          changeReport.Kind |= StateDataChangedMessage.ChangeKind.NeedleDataChanged;
          changeReport.ChangedRows.Add(RowIndex);
        }
      }
    }


    void IRowData.CopyControlDataTo(IRowData targetRow)
    {
      CopyControlDataTo((RowData)targetRow);
    }

    void IRowData.CopyControlDataToWithUndo(IRowData targetRow)
    {
      CopyControlDataTo((RowData)targetRow, true);
    }

    /// <summary>
    /// Copies every used kind except TransferWay. Without undo the target's entries are overwritten
    /// directly, with no undo item or change report.
    /// </summary>
    public void CopyControlDataTo(RowData targetRow, bool withUndo = false)
    {
      foreach (var kind in UsedControlData)
      {
        CopyControlDataTo(targetRow, kind, withUndo);
      }
    }


    public void CopyControlDataTo(RowData targetRow, ControlDataKind kindToCopy, bool withUndo = false)
    {
      if (false /* kindToCopy == ControlDataKind.PunchingDisplayService: other version, no such member here */)
      {
        return;
      }

      // A default wrapper stays a wrapper in the target. Real data is cloned so the two rows never
      // share one instance.
      var controlData = IsDefaultControlDataWrapper(kindToCopy)
        ? (ControlDataBase)DefaultControlDataWrapper.Default
        : (ControlDataBase)GetOrDefault(kindToCopy).PhxClone();

      if (withUndo)
      {
        targetRow.Set(kindToCopy, controlData);
      }
      else
      {
        targetRow.usedControlData[kindToCopy] = controlData;
      }
    }


    /// <summary>
    /// Returns copies of the three selection sets, so callers cannot change the row's selection
    /// through them.
    /// </summary>
    public Dictionary<SelectionKind, HashSet<ControlDataKind>> ControlDataSelections
    {
      get
      {
        return new Dictionary<SelectionKind, HashSet<ControlDataKind>>
        {
          {
            SelectionKind.Selection,
            new HashSet<ControlDataKind>(controlDataSelections[SelectionKind.Selection])
          },
          {
            SelectionKind.SearchResult,
            new HashSet<ControlDataKind>(controlDataSelections[SelectionKind.SearchResult])
          },
          {
            SelectionKind.SearchHit,
            new HashSet<ControlDataKind>(controlDataSelections[SelectionKind.SearchHit])
          }
        };
      }
    }

    /// <summary>
    /// Only Selection, SearchResult and SearchHit are kept. Any other kind asserts in debug builds
    /// and yields an empty set.
    /// </summary>
    public HashSet<ControlDataKind> GetSelectedControlData(SelectionKind selectionKind)
    {
      switch (selectionKind)
      {
        case SelectionKind.Selection:
        case SelectionKind.SearchResult:
        case SelectionKind.SearchHit:
          return new HashSet<ControlDataKind>(controlDataSelections[selectionKind]);
      }

      Debug.Assert(false);
      return new HashSet<ControlDataKind>();
    }

    internal bool IsControlDataSelected(SelectionKind selectionKind)
    {
      return controlDataSelections[selectionKind].Count > 0;
    }

    /// <summary>
    /// Marks a trigger control as selected.
    /// </summary>
    /// <param name="kind">The control ID bits of the selected control data.</param>
    /// <param name="selectionkind">What kind of selection.</param>
    public void SelectCd(ControlDataKind kind, SelectionKind selectionkind = SelectionKind.Selection)
    {
      // Acts only when the kind is not yet selected, so repeated calls add no duplicate undo items
      // or reports. Unlike Set, the undo item is recorded whether or not the parent state has undo
      // on.
      if (!controlDataSelections[selectionkind].Contains(kind))
      {
        var currentTask = Components.Data.PatternData.TransactionManagerAccess.Instance?.Current;
        ITaskItemDataObject taskItem = null;
        if ((currentTask != null) && currentTask.IsOpened)
        {
          taskItem = currentTask.CreateDataObjectElement(parentState);
          taskItem.Type = TransactionModification.Select;
          taskItem.Reference = this;
          taskItem.Parameters.Add(kind);
        }

        controlDataSelections[selectionkind].Add(kind);

        if (taskItem != null)
        {
          lock (currentTask!)
          {
            currentTask.Add(taskItem);
          }
        }

        if (parentState.ChangeReport != null)
        {
          parentState.ChangeReport.Kind |= StateDataChangedMessage.ChangeKind.ControlDataSelectionChanged;
          parentState.ChangeReport.ChangedRows.Add(RowIndex);
        }
      }
    }

    /// <summary>
    /// Marks a trigger control as not selected anymore.
    /// </summary>
    /// <param name="kind">The control ID bits of the selected control data.</param>
    /// <param name="selectionkind">What kind of selection.</param>
    public void DeselectCd(ControlDataKind kind, SelectionKind selectionkind = SelectionKind.Selection)
    {
      // Acts only when the kind is selected, mirroring SelectCd.
      if (controlDataSelections[selectionkind].Contains(kind))
      {
        var currentTask = Components.Data.PatternData.TransactionManagerAccess.Instance?.Current;
        ITaskItemDataObject taskItem = null;
        if ((currentTask != null) && currentTask.IsOpened)
        {
          taskItem = currentTask.CreateDataObjectElement(parentState);
          taskItem.Type = TransactionModification.Deselect;
          taskItem.Reference = this;
          taskItem.Parameters.Add(kind);
        }

        controlDataSelections[selectionkind].Remove(kind);

        if (taskItem != null)
        {
          lock (currentTask!)
          {
            currentTask.Add(taskItem);
          }
        }

        if (parentState.ChangeReport != null)
        {
          parentState.ChangeReport.Kind |= StateDataChangedMessage.ChangeKind.ControlDataSelectionChanged;
          parentState.ChangeReport.ChangedRows.Add(RowIndex);
        }
      }
    }

    /// <summary>
    /// Clears selection status of trigger control areas.
    /// </summary>
    /// <param name="selectionKind">What kind of selection.</param>
    public void ClearSelectedCds(SelectionKind selectionKind)
    {
      // The set is copied first because DeselectCd removes from it while it is being walked.
      foreach (var kind in controlDataSelections[selectionKind].ToArray())
      {
        DeselectCd(kind, selectionKind);
      }
    }

    /// <summary>
    /// Clears selection status of all trigger control areas.
    /// </summary>
    public void ClearAllSelectionsOfControlData()
    {
      // Only the three kinds that hold control data selections are cleared. Each deselect goes
      // through DeselectCd so it is undoable.
      foreach (SelectionKind selectionKind in Enum.GetValues(typeof(SelectionKind)))
      {
        switch (selectionKind)
        {
          case SelectionKind.Selection:
          case SelectionKind.SearchResult:
          case SelectionKind.SearchHit:
          {
            foreach (var kind in controlDataSelections[selectionKind].ToArray())
            {
              DeselectCd(kind, selectionKind);
            }

            break;
          }
        }
      }
    }

    void IRowData.CopyControlDataSelectionTo(IRowData targetRow, bool withUndo)
    {
      CopyControlDataSelectionTo((RowData)targetRow, withUndo);
    }

    /// <summary>
    /// With undo, the target is cleared and then reselected kind by kind, which records undo items
    /// and reports. Without undo, the target's selection entries are replaced directly, with no
    /// undo item or report.
    /// </summary>
    public void CopyControlDataSelectionTo(RowData targetRow, bool withUndo = false)
    {
      if (withUndo)
      {
        targetRow.ClearAllSelectionsOfControlData();
        foreach (var regionSelectionKind in controlDataSelections.Keys)
        {
          var selectedKinds = controlDataSelections[regionSelectionKind];
          foreach (var kind in selectedKinds)
          {
            targetRow.SelectCd(kind, regionSelectionKind);
          }
        }
      }
      else
      {
        foreach (var regionSelectionKind in controlDataSelections.Keys)
        {
          targetRow.controlDataSelections[regionSelectionKind] = controlDataSelections[regionSelectionKind];
        }
      }
    }

    /// <summary>
    /// Copies all needle data kinds this row uses.
    /// </summary>
    public void CopyNeedles(int fromNeedle, int countNeedle, bool considerRacking, IRowData targetRow)
    {
      CopyNeedles(fromNeedle, countNeedle, considerRacking, usedNeedleData.Keys.ToArray(), targetRow);
    }

    /// <summary>
    /// Copies a needle range of the given kinds to the target row, starting at target needle 0.
    /// Front kinds use the range as given. Rear kinds, when racking is considered, use a window
    /// shifted by the racking and clipped to 0..NrOfNeedles. A count of 0 does nothing.
    /// </summary>
    public void CopyNeedles(int fromNeedle, int countNeedle, bool considerRacking, NeedleDataKind[] needleDataKind, IRowData targetRow)
    {
      if (countNeedle == 0)
      {
        // Nothing to do
        return;
      }

      var fromNeedleRear = fromNeedle;
      var countNeedleRear = countNeedle;
      var toNeedle = 0;
      var toNeedleRear = 0;

      if (considerRacking)
      {
        // Calculate rear needle index - fromNeedle + fromNeedleRear = row index of rear needle
        var rackingRear = (IControlDataRackingRearValue)GetOrDefault(ControlDataKind.RackingRearValue);
        if (rackingRear.Value != null)
        {
          // The rear start is the front start minus the racking. Example: fromNeedle 10, racking 3
          // gives fromNeedleRear 7.
          fromNeedleRear = fromNeedleRear - rackingRear.Value.Value;
        }

        // A shift towards higher needles can run past the end. Example: NrOfNeedles 100,
        // fromNeedle 95, count 5, racking -3 gives fromNeedleRear 98, and the count is cut to 2. A
        // start beyond the end copies nothing.
        if (fromNeedleRear > fromNeedle)
        {
          // Racking is to front
          if (fromNeedleRear + countNeedleRear > State.NrOfNeedles)
          {
            // Racked needles are out of pattern needle range -> reduce range of copying
            countNeedleRear = State.NrOfNeedles - fromNeedleRear;
            if (countNeedleRear < 0)
            {
              countNeedleRear = 0;
              toNeedleRear = 0;
              fromNeedleRear = 0;
            }
          }
        }
        else if (fromNeedleRear < fromNeedle)
        {
          // Racking is to back
          if (fromNeedleRear < 0)
          {
            // Racked needles are out of pattern needle range -> reduce range of copying
            toNeedleRear = -fromNeedleRear;
            countNeedleRear = countNeedle + fromNeedleRear;
            fromNeedleRear = 0;
            if (countNeedleRear < 0)
            {
              countNeedleRear = 0;
              toNeedleRear = 0;
            }
          }
        }
      }

      // Each kind is copied with its element type. TransferWay and unlisted kinds are skipped.
      foreach (var kind in needleDataKind)
      {
        switch (kind)
        {
          // other version: case NeedleDataKind.TransferWay: (no such kind here)
            // break;
          case NeedleDataKind.SymbolId:
            CopyFrontNeedleData<SymbolId>();
            break;
          case NeedleDataKind.ColorIndexFront:
          case NeedleDataKind.StitchLengthIndexFront:
          // other version: case NeedleDataKind.PolygonId: (no such kind here)
          // other version: case NeedleDataKind.BackgroundColor: (no such kind here)
          // other version: case NeedleDataKind.BackgroundColorRear: (no such kind here)
          // other version: case NeedleDataKind.UpperYarnType: (no such kind here)
          // other version: case NeedleDataKind.LowerYarnType: (no such kind here)
          // other version: case NeedleDataKind.EdgeSymbol: (no such kind here)
          // other version: case NeedleDataKind.SecondaryColor: (no such kind here)
          case NeedleDataKind.YcDefinitionColorKeyFront:
          // other version: case NeedleDataKind.DisplayColor: (no such kind here)
            CopyFrontNeedleData<Key16>();
            break;
          case NeedleDataKind.StitchLengthSecondFront:
            CopyFrontNeedleData<StitchLengthSecondKind>();
            break;
          case NeedleDataKind.NeedleActionFront:
            CopyFrontNeedleData<NeedleActionId>();
            break;
          case NeedleDataKind.KeKey:
          // other version: case NeedleDataKind.ModuleKey: (no such kind here)
          // other version: case NeedleDataKind.ModuleKeyAux: (no such kind here)
            CopyFrontNeedleData<KeKey16>();
            break;
          case NeedleDataKind.JacquardKey:
            CopyFrontNeedleData<JKey16>();
            break;
          // other version: case NeedleDataKind.JacTechnoColors: (no such kind here)
          // other version: case NeedleDataKind.JacTechnoColorsRear: (no such kind here)
          // other version: case NeedleDataKind.OilerWheelConfigBits: (no such kind here)
          // other version: case NeedleDataKind.RidgeFlags: (no such kind here)
          // other version: case NeedleDataKind.YarnCarrierFlags: (no such kind here)
            // CopyFrontNeedleData<ushort>();
            // break;
          case NeedleDataKind.FormFlags:
          // other version: case NeedleDataKind.FormFlagsRear: (no such kind here)
            CopyFrontNeedleData<FormFlags>();
            break;
          case NeedleDataKind.Selection:
          // other version: case NeedleDataKind.NeedleSelectionNavigator: (no such kind here)
          // other version: case NeedleDataKind.NeedleSelectionWorkflowDiagram: (no such kind here)
            CopyFrontNeedleData<SelectionKind>();
            break;
          // other version: case NeedleDataKind.CourseAssignment: (no such kind here)
          // other version: case NeedleDataKind.UserIndices: (no such kind here)
          // other version: case NeedleDataKind.UserFlags: (no such kind here)
            // CopyFrontNeedleData<uint>();
            // break;
          // other version: case NeedleDataKind.UserIndices2: (no such kind here)
            // CopyFrontNeedleData<int>();
            // break;
          case NeedleDataKind.SystemModificationFront:
            CopyFrontNeedleData<SystemModificationKind>();
            break;
          // other version: case NeedleDataKind.TreatmentBit: (no such kind here)
          // other version: case NeedleDataKind.TreatmentBitRear: (no such kind here)
          // other version: case NeedleDataKind.SpecialTreatment: (no such kind here)
          // other version: case NeedleDataKind.SpecialTreatmentRear: (no such kind here)
            // CopyFrontNeedleData<byte>();
            // break;
          case NeedleDataKind.RowLayer:
            CopyFrontNeedleData<KwLayer>();
            break;
          case NeedleDataKind.ExpandFlags:
            CopyFrontNeedleData<ExpandFlags>();
            break;
          case NeedleDataKind.FormPieceSeparation:
            CopyFrontNeedleData<FormPieceSeparationFlags>();
            break;
          case NeedleDataKind.NeedleAllocationFront:
          case NeedleDataKind.NeedleAllocationAuxFront:
            CopyFrontNeedleData<NeedleAllocationId>();
            break;
          // other version: case NeedleDataKind.SectorMarks: (no such kind here)
            // CopyFrontNeedleData<NeedleRangeMark>();
            // break;
          // other version: case NeedleDataKind.FabricKey: (no such kind here)
            // CopyFrontNeedleData<FKey32>();
            // break;
          case NeedleDataKind.DeleteFlags:
            CopyFrontNeedleData<DeleteFlags>();
            break;
          case NeedleDataKind.Transparency:
            CopyFrontNeedleData<NeedleTransparency>();
            break;
          case NeedleDataKind.WarpRotation:
            CopyFrontNeedleData<WarpRotationKind>();
            break;
          case NeedleDataKind.ColorIndexRear:
          case NeedleDataKind.StitchLengthIndexRear:
          case NeedleDataKind.YcDefinitionColorKeyRear:
            CopyRearNeedleData<Key16>();
            break;
          case NeedleDataKind.NeedleActionRear:
            CopyRearNeedleData<NeedleActionId>();
            break;
          case NeedleDataKind.NeedleAllocationRear:
          case NeedleDataKind.NeedleAllocationAuxRear:
            CopyRearNeedleData<NeedleAllocationId>();
            break;
          case NeedleDataKind.SystemModificationRear:
            CopyRearNeedleData<SystemModificationKind>();
            break;
          case NeedleDataKind.StitchLengthSecondRear:
            CopyRearNeedleData<StitchLengthSecondKind>();
            break;
          default:
            break;
        }

        // Front data always goes to target needle 0 over the full count.
        void CopyFrontNeedleData<T>()
        {
          targetRow.Set<T>(kind, Get<T>(kind, fromNeedle, countNeedle), toNeedle, 0, countNeedle);
        }

        // Rear data uses the racking-adjusted window computed above, not the front one.
        void CopyRearNeedleData<T>()
        {
          targetRow.Set<T>(kind, Get<T>(kind, fromNeedleRear, countNeedleRear), toNeedleRear, 0, countNeedleRear);
        }
      }
    }
  }
}
