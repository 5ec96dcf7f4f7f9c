/*
 * Computes the yarn carrier assignment for all regions of an order. ProcessRegions stores the
 * order, creates its recolor slim state and lets one lazily built YcAssignment run the
 * calculation, then records whether the carrier view stays editable. Later edits delegate to that
 * cached YcAssignment and refresh the slim state's transaction client. A FailedDisableEdit from
 * ProcessRegions blocks ReInit and ReassignYarnCarriers until a later ProcessRegions clears it.
 * Since order and recolorSlimState start null, members that read them need a ProcessRegions call
 * first. Messages accumulate across runs and are cleared only by ReInit, ReassignYarnCarriers and
 * RefreshDataFromDesign.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Tables = Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Technic;

internal partial class AllRegionRecolor : IAllRegionsRecolor, IDisposable
{
  #region Fields
  private IOrderData order;
  private IRecolorSlimStateData recolorSlimState;
  private List<EvidenceMessage> messages;
  private bool disposed;
  /// <summary>
  /// Holds the enum's default value until SetViewMode is called. YcAssignment takes the value
  /// current when it is constructed and receives later changes through SetViewMode.
  /// </summary>
  private IAllRegionsRecolor.ViewMode viewMode;
  /// <summary>
  /// Backs KnitInAndOutChanged, and UpdateKnitInAndOut fires it after every recalculation.
  /// </summary>
  private readonly UiWeakEvent knitInAndOutChangedUiWeakEvent = new();
  /// <summary>
  /// Set from each ProcessRegions result, and ReprocessRegions does not change it. While it is
  /// true, ReInit and ReassignYarnCarriers return FailedDisableEdit at once.
  /// </summary>
  private bool foundInvalidState;
  /// <summary>
  /// Null until the first assignment run, then reused by every later run and edit, which is why the
  /// members below check it for null.
  /// </summary>
  private YcAssignment ycAssignment;
  #endregion

  #region Constructor and Destructor

  public AllRegionRecolor()
  {
    messages = new List<EvidenceMessage>();
    this.foundInvalidState = false;
  }

  ~AllRegionRecolor()
  {
    this.Dispose(disposing: false);
  }

  #endregion

  #region Event

  public event EventHandler KnitInAndOutChanged
  {
    add => knitInAndOutChangedUiWeakEvent.Add(value);
    remove => knitInAndOutChangedUiWeakEvent.Remove(value);
  }

  #endregion

  #region IDisposable

  public void Dispose()
  {
    this.Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// Only marks the instance disposed, and a second call returns at once.
  /// </summary>
  protected virtual void Dispose(bool disposing)
  {
    if (disposed)
    {
      return;
    }

    disposed = true;
  }

  #endregion

  #region Interface Implementation - IRecolor
  public void SetViewMode(IAllRegionsRecolor.ViewMode mode)
  {
    if (viewMode == mode)
      return;
    viewMode = mode;
    // Before the first run there is no YcAssignment yet, and it takes viewMode when it is
    // constructed.
    ycAssignment?.SetViewMode(viewMode);
  }

  public IAllRegionsRecolor.ViewMode GetViewMode()
  {
    return viewMode;
  }

  public IOrderData Order => order;

  public RecolorStatus ReInit()
  {
    if (foundInvalidState)
      return RecolorStatus.FailedDisableEdit;
    // ReInit keeps the existing slim state and YcAssignment, gives the order a new Id and reruns
    // the calculation through ReprocessRegions with forced initialisation.
    order.Id = Guid.NewGuid();
    messages.Clear();
    var status = ReprocessRegions();
    // After recalculation the YC table fixed types are refreshed, then RemoveUnusedColors is given
    // the project's colour and colour parameter tables together with order.TableYc.
    DependencyInjectionFactory.GetInstance<IYcViewBusiness>().UpdateYcTableFixedType(order.RecolorSlimState);
    DependencyInjectionFactory.GetInstance<IUpdateColorParameterTable>().RemoveUnusedColors(order.PatternProject.TableColor, order.PatternProject.TableColorParameter, order.TableYc);
    return status;
  }

  public RecolorStatus ReassignYarnCarriers()
  {
    if (foundInvalidState)
      return RecolorStatus.FailedDisableEdit;

    messages.Clear();
    // Needs a YcAssignment from an earlier run. Messages are replaced by those of this
    // reassignment, and knit in/out is recomputed before Sintral names are written back, the same
    // order CalculateYarnCarrierAreasAndAssignYarnCarriers follows.
    var status = ycAssignment.ReassignYarnCarriers();
    messages.AddRange(ycAssignment.GetMessages());
    UpdateKnitInAndOut();
    ycAssignment.WriteBackSintralNames();
    DependencyInjectionFactory.GetInstance<IYcViewBusiness>().UpdateYcTableFixedType(order.RecolorSlimState);

    return status;
  }

  public RecolorStatus CalculateYcAndGenerateYcState(IOrderData order)
  {
    // Runs with writeOnlyTechnikAndRecognized, synchronizing and forceInit all false.
    // ProcessRegions already sets StateInformation, and the switch below sets it again from the
    // same result.
    var result = ProcessRegions(order, false, false, false);
    switch (result)
    {
      case RecolorStatus.Ok:
      case RecolorStatus.FailedEnableEdit:
        recolorSlimState.StateInformation = RecolorSlimStateInformation.PossibleToEditYcView;
        break;
      case RecolorStatus.FailedDisableEdit:
        recolorSlimState.StateInformation = RecolorSlimStateInformation.NotPossibleToEditYcView;
        break;
    }

    // Only Ok goes on to create the YC states. FailedEnableEdit leaves the view editable but
    // returns without creating them.
    if (result != RecolorStatus.Ok)
      return result;

    CreateYcStatesForAllRegionsOfOrder();

    return result;
  }

  public IEnumerable<EvidenceMessage> Messages()
  {
    return messages;
  }

  public IYcAssignment GetYcAssigment()
  {
    // Requires a YcAssignment from an earlier run.
    return ycAssignment.GetYcAssignmentNative();
  }

  public void DestroyRecolorState()
  {
    order.RemoveRecolorSlimState();
  }

  public RecolorStatus CalculateYcViewData(IOrderData order, bool forceInit)
  {
    var result = ProcessRegions(order, true, false, forceInit);
    return result;
  }

  public RecolorStatus ProcessRegions(IOrderData order, bool writeOnlyTechnikAndRecognized, bool synchronizing, bool forceInit)
  {
    var watch = new System.Diagnostics.Stopwatch();
    this.order = order;
    // Machine presets are merged into order.TableYc only when the order has single patterns and
    // the first one has no YC state yet.
    if ((Order.SinglePatterns.Any()) && (!Order.SinglePatterns[0].IsYcStateExisting))
      UpdateTechnicPresetsFromMachineAttributes(Order.TableYc);
    watch.Reset();
    watch.Start();
    // On failure nothing else runs, so ycAssignment, recolorSlimState and foundInvalidState keep
    // their previous values.
    if (!CreateRecolorSlimStateForAllRegions(synchronizing))
      return RecolorStatus.FailedNoRecolorSlimStateCreated;
    watch.Stop();
    watch.Reset();
    watch.Start();

    var recolorStatus = CalculateYarnCarrierAreasAndAssignYarnCarriers(forceInit, writeOnlyTechnikAndRecognized);
    if (recolorStatus == RecolorStatus.OKExpandedEqualToYc)
      recolorStatus = RecolorStatus.Ok;
    // Only FailedDisableEdit sets the flag. Any other status, including FailedEnableEdit, clears
    // it.
    foundInvalidState = recolorStatus == RecolorStatus.FailedDisableEdit;
    watch.Stop();
    switch (recolorStatus)
    {
      case RecolorStatus.Ok:
      case RecolorStatus.FailedEnableEdit:
      case RecolorStatus.OKExpandedEqualToYc:
        recolorSlimState.StateInformation = RecolorSlimStateInformation.PossibleToEditYcView;
        break;
      case RecolorStatus.FailedDisableEdit:
        recolorSlimState.StateInformation = RecolorSlimStateInformation.NotPossibleToEditYcView;
        break;
    }
    return recolorStatus;
  }

  public void UpdateKnitInAndOut()
  {
    if (ycAssignment != null)
    {
      ycAssignment.UpdateKnitInAndOut();
    }
    else
    {
      // Without a YcAssignment each single pattern is recalculated directly, iterating over a
      // ToArray snapshot of OrderedSinglePatterns.
      foreach (var pattern in order.OrderedSinglePatterns.ToArray())
      {
        MarkKnitInAndKnitOut.RecalculateDuringRecolor_Static(pattern);
      }
    }
    // Listeners are notified on both paths.
    knitInAndOutChangedUiWeakEvent.FireEvent(this, EventArgs.Empty);
  }

  public IEnumerable<EvidenceMessage> CheckYcAssignment()
  {
    // Returns null rather than an empty sequence before any order is set. Otherwise a new checker
    // runs on each call.
    if (order == null) return null;
    var checker = new FDFTrackAssignmentCalculation(order);
    return checker.Check();
  }

  public void SetYcDefinitionColorToYarnAreas(Key16 ycDefinitionColor, IList<uint> yarnAreasToSet)
  {
    if (ycAssignment != null)
    {
      ycAssignment.SetYcDefinitionColorToYarnAreas(ycDefinitionColor, yarnAreasToSet);

    }
    // The transaction client is updated even when there is no YcAssignment, so recolorSlimState
    // must already exist.
    recolorSlimState.UpdateTransactionClient();
  }

  public void UpdateYarnAreasForMovedTechnikcColor(Key16 movedYcTableItem, Key16 destinationYcTableItem)
  {
    if (ycAssignment != null)
    {
      ycAssignment.UpdateYarnAreasForMovedTechnikcColor(movedYcTableItem, destinationYcTableItem);

    }
    recolorSlimState.UpdateTransactionClient();
  }

  public void RecolorYarnCarriersToMagazine()
  {
    // Unlike the neighbouring edits, this one does not update the transaction client.
    ycAssignment?.RecolorYarnCarriersToMagazine(this);
  }

  public void ApplyTechnicPreset()
  {
    ycAssignment?.ApplyTechnicPreset();
    recolorSlimState.UpdateTransactionClient();
  }
  public void ReplaceYarnCarriers(Dictionary<Key16, Key16> ycOrMagazinMainNumbersToChange)
  {
    if (ycAssignment != null)
    {
      ycAssignment.ReplaceYarnCarriers(ycOrMagazinMainNumbersToChange);
    }

    recolorSlimState.UpdateTransactionClient();
  }

  public void UpdateYcItemProperty(Tables.ITableItemRefYc changedItem, Tables.TableItemRefYcProperties changedProperty)
  {
    // Only these two properties trigger work, and any other changed property is ignored.
    switch (changedProperty)
    {
      case Tables.TableItemRefYcProperties.IsForceUseForMachine:
        {
          ycAssignment?.UpdateIsUsedForMachine(changedItem);
          break;
        }
      case Tables.TableItemRefYcProperties.IsKnitInOppositeSide:
        UpdateKnitInAndOut();
        break;
    }
  }

  public int GetNrOfYarnCarriers()
  {
    // -1 signals that no assignment has run yet.
    return ycAssignment?.GetNrOfYarnCarriers() ?? -1;
  }

  #endregion

  private RecolorStatus ReprocessRegions()
  {
    var watch = new System.Diagnostics.Stopwatch();
    // Unlike ProcessRegions, presets are merged into the slim state's recolor YC table every time,
    // and no new slim state is created.
    UpdateTechnicPresetsFromMachineAttributes(recolorSlimState.TableYcRecolor);
    watch.Reset();
    watch.Start();
    var recolorStatus = CalculateYarnCarrierAreasAndAssignYarnCarriers(true, true);
    if (recolorStatus == RecolorStatus.OKExpandedEqualToYc)
      recolorStatus = RecolorStatus.Ok;
    switch (recolorStatus)
    {
      case RecolorStatus.Ok:
      case RecolorStatus.FailedEnableEdit:
        recolorSlimState.StateInformation = RecolorSlimStateInformation.PossibleToEditYcView;
        break;
      case RecolorStatus.FailedDisableEdit:
        recolorSlimState.StateInformation = RecolorSlimStateInformation.NotPossibleToEditYcView;
        break;
    }
    watch.Stop();
    // The elapsed time is written to an attached debugger under the category CLOCK.
    var data = "Time for Assign Yarn Carriers = " + watch.ElapsedMilliseconds + "\n";
    System.Diagnostics.Debugger.Log(0, "CLOCK", data);

    return recolorStatus;
  }

  private bool CreateRecolorSlimStateForAllRegions(bool synchronizing)
  {
    // recolorSlimState is replaced only when the order succeeds in creating a new slim state.
    if (!order.CreateRecolorSlimState(synchronizing))
      return false;
    recolorSlimState = order.RecolorSlimState;
    return true;
  }

  private RecolorStatus CalculateYarnCarrierAreasAndAssignYarnCarriers(bool initialisieren, bool writeOnlyTechnikAndRecognized)
  {
    if (ycAssignment == null)
      ycAssignment = new YcAssignment(order, viewMode);
    var status = ycAssignment.Run(initialisieren, writeOnlyTechnikAndRecognized);
    // OKExpandedEqualToYc is folded into Ok here, so callers never receive it from this method.
    if (status == RecolorStatus.OKExpandedEqualToYc)
      status = RecolorStatus.Ok;

    // Messages are appended, so callers that want a fresh list must clear them first.
    messages.AddRange(ycAssignment.GetMessages());
    switch (status)
    {
      case RecolorStatus.Ok:
      case RecolorStatus.FailedEnableEdit:
        recolorSlimState.StateInformation = RecolorSlimStateInformation.PossibleToEditYcView;
        break;
      case RecolorStatus.FailedDisableEdit:
        recolorSlimState.StateInformation = RecolorSlimStateInformation.NotPossibleToEditYcView;
        break;
    }

    // On these failures knit in/out and Sintral names are left unchanged, while FailedEnableEdit
    // still proceeds.
    if (status == RecolorStatus.FailedDisableEdit || status == RecolorStatus.FailedNoRecolorSlimStateCreated)
    {
      return status;
    }

    UpdateKnitInAndOut();
    ycAssignment.WriteBackSintralNames();

    return status;
  }

  public bool RefreshDataFromDesign()
  {
    messages.Clear();
    // A synchronizing run that returns false only when ProcessRegions reports
    // FailedNoRecolorSlimStateCreated, so FailedDisableEdit still yields true.
    return ProcessRegions(order, true, true, false) != RecolorStatus.FailedNoRecolorSlimStateCreated;
  }

  #region private methods

  private void UpdateTechnicPresetsFromMachineAttributes(Tables.ITableRefYc ycTableOrder)
  {
    var ycTableMachine = Order.PatternCollection.MachineData.Attrib.BaseData.TableYc;
    var tableTechnicColorMachine = ycTableMachine.TableTechnicColor;
    var tableTechnicColorOrder = ycTableOrder.TableTechnicColor;
    // First pass: Sintral-function colours not fixed to track and side adopt the machine's carrier
    // when it differs and is non-empty. This happens only if their current carrier is valid for
    // the machine and known to the machine YC table.
    foreach (var tcItemOrder in tableTechnicColorOrder.Where(item => item.IsFromSintralFunction && item.TechnicColorStateFixed != Tables.FixedType.FixedTrackAndSide))
    {
      if (tcItemOrder.AssignedYarnCarrierKey.Key != Key16.Empty.Key)
        if (ycTableOrder[tcItemOrder.AssignedYarnCarrierKey].IsValidForCurrentMachine && ycTableMachine.ContainsKey(tcItemOrder.AssignedYarnCarrierKey))
        {
          var tcItemMachine = tableTechnicColorMachine[tcItemOrder.Key];
          if (tcItemMachine.AssignedYarnCarrierKey.Key != tcItemOrder.AssignedYarnCarrierKey.Key && tcItemMachine.AssignedYarnCarrierKey.Key != Key16.Empty.Key)
          {
            var ycItemMachine = ycTableMachine[tcItemMachine.AssignedYarnCarrierKey];
            // BasePosition Left and L through LLLL count as left.
            var basePositionIsLeft = ycItemMachine.BasePosition == Tables.BasePosition.Left ||
              ycItemMachine.BasePosition == Tables.BasePosition.L || ycItemMachine.BasePosition == Tables.BasePosition.LL ||
              ycItemMachine.BasePosition == Tables.BasePosition.LLL || ycItemMachine.BasePosition == Tables.BasePosition.LLLL;
            // FixedLeft accepts only a left machine carrier and FixedRight only a non-left one.
            // For example, a FixedRight colour whose machine carrier sits at LL keeps its order
            // carrier.
            if (tcItemOrder.TechnicColorStateFixed != Tables.FixedType.FixedLeft ||
                basePositionIsLeft)
            {
              if (tcItemOrder.TechnicColorStateFixed == Tables.FixedType.FixedRight && basePositionIsLeft)
                continue;

              tcItemOrder.AssignedYarnCarrierKey = ycItemMachine.Key;
            }
          }
        }
    }

    // Second pass: non-Sintral colours without a carrier take the machine's carrier when it has
    // one, and carriers already set are never overwritten.
    foreach (var tcItemOrder in tableTechnicColorOrder)
    {
      if (!tcItemOrder.IsFromSintralFunction && tcItemOrder.AssignedYarnCarrierKey.Key == Key16.Empty.Key)
      {
        var tcItemMc = tableTechnicColorMachine[tcItemOrder.Key];
        if (tcItemMc.AssignedYarnCarrierKey.Key != Key16.Empty.Key)
        {
          var yarnCarrierKey = tcItemMc.AssignedYarnCarrierKey;
          if (tcItemOrder.AssignedYarnCarrierKey.Key == Key16.Empty.Key)
          {
            tcItemOrder.AssignedYarnCarrierKey = yarnCarrierKey;
          }
        }
      }
    }
  }
  #endregion
}
