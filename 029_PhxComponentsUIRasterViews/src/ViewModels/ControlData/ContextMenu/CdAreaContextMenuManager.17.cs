using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Knit;
using Phx.Components.Data.PatternData.Knit.Enum;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.SupplementaryRingItems;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.TableItems;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.AttribManagement.Attribs;
using Phx.Components.ViewModelFactory.Base.AttribManagement.Attribs.AttributeRelated;
using Phx.Components.ViewModelFactory.Base.AttribManagement.Attribs.AttributeReleated;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.MachineProject.MachineDataAggregation.MachineBandAdditionData;
using Phx.Components.ViewModelFactory.MachineProject.MachineDataAggregation.MachineBandAdditionData.AttribRelated;
using Phx.Components.ViewModelFactory.MachineProject.MachineDataAggregation.MachineNeedleBedData.AttribRelated;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.IntarsiaFilling;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.IntarsiaFilling.AttribRelated;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.YpiAdditional;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColumnCycleRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CycleRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PresserFootCorrection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RackingCorrectionRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ReclaimingRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthSecondRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;
using IControlDataYpiRw = Phx.Components.Data.PatternData.State.IControlDataYpiRw;
using YpiInstructionKind = Phx.Components.Data.PatternData.State.YpiInstructionKind;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu;
#region ControlData

public partial class CdAreaContextMenuManager : ICleanup
{

    /// <summary>
    /// The weak event lets subscribers be collected without unsubscribing from this manager.
    /// </summary>
    private readonly WeakEvent contextMenuTypeRemovedEvent = new();

    /// <summary>
    /// Cached menus are keyed by screen area kind. Entries stay until ResetContextMenu or a rebuild
    /// in GetContextMenuAndRefreshMenuItems replaces them.
    /// </summary>
    private readonly Dictionary<RasterImageControlDataKind, IEnumerable<ContextMenuItemBaseViewModel>>
        controlDataKindContextMenuItemsCache = [];

    public CdAreaContextMenuManager(DrawingViewViewModelBase drawingViewViewModelBase)
    {
        DrawingViewViewModelBase = drawingViewViewModelBase;
        // The global drawing-attributes subscription is tied to this instance's lifetime. Cleanup
        // detaches it through DetachEvents.
        GlobalStatus.DrawingAttributes.Changed += OnDrawingAttributesChanged;
        OpenTableInteractionViewModel = new(this);
        // The status view model may be absent, in which case no status changes are observed.
        if (DrawingViewViewModelBase.PatternProjectDataViewModel.StatusViewModel is not null)
        {
            DrawingViewViewModelBase.PatternProjectDataViewModel.StatusViewModel.PropertyChanged +=
                OnStatusViewModelPropertyChanged;
        }

        AttachEvents();
    }

    /// <summary>
    /// Note: May return empty if the current state does not contain any patterns!
    /// </summary>
    public Key16 ActiveSinglePatternKey =>
        (DrawingViewViewModelBase.StateData as ISinglePatternStateDataBase)?.SinglePattern.Key ??
        Key16.Empty;

    public DrawingViewViewModelBase DrawingViewViewModelBase
    {
        get; private set;
    }

    public IGlobalStatus GlobalStatus => DrawingViewViewModelBase.GlobalStatus;

    /// <summary>
    /// Represents the instance to handle the context menu for tables.
    /// </summary>
    public ContextMenuOpenTableInteractionViewModel OpenTableInteractionViewModel
    {
        get; private set;
    }

    internal HashSet<ControlDataKind> TableBasedControlData
    {
        get;
    } =
    [
        ControlDataKind.CarriageSpeed,
        // ControlDataKind.ScissorsPosition, (other version)
        // ControlDataKind.PresserFoot, (other version)
        ControlDataKind.RackingCorrection,
        // ControlDataKind.RackingCorrectionFrontAdditional, (other version)
        // ControlDataKind.RackingCorrectionRearAdditional, (other version)
        // ControlDataKind.RackingCorrectionLeftAdditional, (other version)
        // ControlDataKind.RackingCorrectionRightAdditional, (other version)
        // ControlDataKind.TakeDownCode, (other version)
        // ControlDataKind.TakeDownCodeAuxiliary, (other version)
        // ControlDataKind.StitchLength, (other version)
        // ControlDataKind.StitchLengthAuxiliary, (other version)
        // ControlDataKind.TempoCode, (other version)
        ControlDataKind.Ypi,
        // ControlDataKind.YpiAdditiveFunction, (other version)
        ControlDataKind.PresserFootCorrection,
    ];

    /// <summary>
    /// The visual element under the mouse cursor in any drawing.<br/>
    /// Triggered by:<br/>
    /// 1. Mouse drags without running application behavior attached<br/>
    /// 2. Mouse Left Button Down<br/>
    /// Access by:<br/>
    /// pattern drawing manager, to set any context menu values<br/>
    /// The set routine in the ViewModels combine both triggers to raise PropertyChanged event<br/>
    /// to fire up the RecalculateItemCommand accordingly
    /// </summary>
    public ITableItemRefBaseViewModel TableItemVmUnderCursor
    {
        get => tableItemVmUnderCursor;
        set
        {
            // Only a changed item is stored. No notification is raised here.
            if (tableItemVmUnderCursor != value)
            {
                tableItemVmUnderCursor = value;
            }
        }
    }

    /// <summary>
    /// Hack to distinguish whether the mouse is located at an area whose context menu should have
    /// the insert / select routine.
    /// </summary>
    public YcUiSectionId VisibleYcUiSection
    {
        get; set;
    }

    #region CreateContextMenu

    /// <summary>
    /// The quarter-shot instruction object is created once and captured by both commands. Drawing
    /// and setting the default therefore share the same instance.
    /// </summary>
    private ContextMenuRepositoryItemViewModel CreateQwShotContextMenuRepositoryItemViewModel(List<IControlDataItemYpiAdditionalViewModel> additionalItemViewModels)
    {
        IControlDataYpiRw qwShot = DependencyInjectionFactory.GetInstance<IControlDataYpiRw>();
        qwShot.SetYpiInstruction(YpiInstructionKind.Qw);
        return new(
                    ControlDataKind.Ypi,
                    additionalItemViewModels.FirstOrDefault(d => d.YpiInstructionKind == YpiInstructionKind.Qw))
        {
            ContextMenuCdAreaActiveItemCommand = new(() => SetGlobalStatusAndStartDrawing(ControlDataKind.Ypi, qwShot)),
            ContextMenuCdDefaultAreaActiveItemCommand = new(() => SetDefaultControlData(qwShot)),
        };
    }

    #endregion

    #region Region Node handlers (SupplementaryRings)

    /// <summary>
    /// Region node specific creation routine for a control data item.
    /// </summary>
    /// <param name="kind">The kind of table item.</param>
    /// <param name="repositoryItem">The supposed item of a table repository.</param>
    /// <returns>The <see cref="IRepositoryItem"/> from the given parameters.</returns>
    private IRepositoryItem GetTableExRepositoryItem(TableKind kind, IRepositoryItem repositoryItem)
    {
        switch (kind)
        {
            case TableKind.Cycle:
                return new TableItemCycleViewModelRegionNode(
                      repositoryItem as ITableItemCycleViewModel, Key16.Empty);
            case TableKind.ColumnCycle:
                return new TableItemColumnCycleViewModelRegionNode(
                      repositoryItem as ITableItemColumnCycleViewModel, Key16.Empty);
            case TableKind.TakeDownMain:
                // Collection and single-pattern projects show only band take-down data, and only
                // when the machine's band take-down is available. Otherwise they show none. Every
                // other project kind shows all.
                return new TableItemTakeDownMainViewModelRegionNode(
                      repositoryItem as ITableItemTakeDownMainViewModel,
                      Key16.Empty,
                      /* other version: the project kinds PatternCollection and SinglePattern are not here, so the test is false:
                      DrawingViewViewModelBase.PatternProjectDataViewModel is { ProjectKind: PatternProjectKind.PatternCollection } ||
                      DrawingViewViewModelBase.PatternProjectDataViewModel is { ProjectKind: PatternProjectKind.SinglePattern }
                          ? DrawingViewViewModelBase.PatternProjectDataViewModel.PatternCollectionViewModel is not null && DrawingViewViewModelBase.PatternProjectDataViewModel
                                      .PatternCollectionViewModel.MachineDataViewModel
                                      .MachineBandTakeDownViewModel.IsAvailable
                                ? UiTakeDownDataVisibility.Band
                                : UiTakeDownDataVisibility.None
                          : */ UiTakeDownDataVisibility.All);
            case TableKind.TakeDownAuxiliary:
                return new TableItemTakeDownAuxiliaryViewModelRegionNode(
                      repositoryItem as ITableItemTakeDownAuxiliaryViewModel, Key16.Empty);
            case TableKind.CarriageSpeed:
                return new TableItemCarriageSpeedViewModelRegionNode(
                      repositoryItem as ITableItemCarriageSpeedViewModel, Key16.Empty);
            case TableKind.StitchLength:
                return new TableItemStitchLengthViewModelRegionNode(
                      repositoryItem as ITableItemStitchLengthViewModel, Key16.Empty);
            case TableKind.RackingCorrection:
            {
                TableItemRackingCorrectionViewModelRegionNode rackingCorrectionRegionNode =
                    new(repositoryItem as ITableItemRackingCorrectionViewModel, Key16.Empty);
                // Both conditions test the same value, so this branch is taken for every project
                // kind other than PatternCollection, and both additional racking directions are
                // shown.
                if (true /* other version: DrawingViewViewModelBase.PatternProjectData.ProjectKind != PatternProjectKind.PatternCollection (twice; no such kind here) */)
                {
                    rackingCorrectionRegionNode.IsAdditionalFrontRearVisible = true;
                    rackingCorrectionRegionNode.IsAdditionalLeftRightVisible = true;
                }
                else if (DrawingViewViewModelBase.PatternProjectData.PatternCollection.MachineData.Attrib.NeedleBed.Count > 2)
                {
                    rackingCorrectionRegionNode.IsAdditionalFrontRearVisible =
                        !DrawingViewViewModelBase.PatternProjectData.PatternCollection.MachineData.Attrib.NeedleBed.IsAdditionalBedDivisible;
                    rackingCorrectionRegionNode.IsAdditionalLeftRightVisible = !rackingCorrectionRegionNode.IsAdditionalFrontRearVisible;
                }

                return rackingCorrectionRegionNode;
            }
            case TableKind.StitchLengthSecond:
                return new TableItemStitchLengthSecondViewModelRegionNode(
                      repositoryItem as ITableItemStitchLengthSecondViewModel, Key16.Empty);
            case TableKind.Reclaiming:
                return new TableItemReclaimingViewModelRegionNode(
                      repositoryItem as ITableItemReclaimingViewModel, Key16.Empty);
            case TableKind.Ypi:
                return new TableItemYpiViewModelRegionNode(repositoryItem as ITableItemYpiViewModel,
                                  Key16.Empty);
            case TableKind.PresserFootCorrection:
                return new TableItemPresserFootCorrectionViewModelRegionNode(
                      repositoryItem as ITableItemPresserFootCorrectionViewModel, Key16.Empty);
            default:
                // Kinds without a region node wrapper are returned unchanged.
                return repositoryItem;
        }
    }

    /// <summary>
    /// Gets the list of all configurable YPI items.
    /// </summary>
    /// <returns>Configurable YPI items.</returns>
    private IEnumerable<ITableItemRefParameterBaseViewModel> GetYpiTableItemRefParameterBaseViewModels()
    {
        ITableYpiViewModel tableYpiViewModel = DrawingViewViewModelBase.PatternProjectDataViewModel.TableYpiViewModel;
        if (tableYpiViewModel is not null)
        {
            // Three groups are listed in order: used or favorite firmware items, then items used
            // in Sintral functions, then the remaining used or favorite items. Each group is
            // sorted by SortIndex. Union drops items already listed in an earlier group, so each
            // item appears once, at its first group's position.
            return tableYpiViewModel.Items
                    .Where(d => d.IsFirmware && (d.IsUsed || d.IsFavorite)).OrderBy(d => d.SortIndex)
                    .Union(tableYpiViewModel.Items
                                .Where(d => d.IsUsedInSintralFunction).OrderBy(d => d.SortIndex))
                    .Union(tableYpiViewModel.Items
                                .Where(d => !d.IsFirmware && !d.IsUsedInSintralFunction &&
                                            (d.IsUsed || d.IsFavorite))
                                .OrderBy(d => d.SortIndex));
        }

        // Null, not an empty sequence, when no YPI table exists, so callers must check for null.
        return null;
    }

    #endregion

    public void Cleanup()
    {
        // Events are detached before the view model reference is cleared, because detaching may
        // need to reach it.
        DetachEvents();
        // After Cleanup, members that go through DrawingViewViewModelBase, such as GlobalStatus
        // and ActiveSinglePatternKey, throw.
        DrawingViewViewModelBase = null;
        OpenTableInteractionViewModel?.Cleanup();
        OpenTableInteractionViewModel = null;
    }

    public event EventHandler<ControlDataKind> ContextMenuTypeRemoved
    {
        add => contextMenuTypeRemovedEvent.Add(value);
        remove => contextMenuTypeRemovedEvent.Remove(value);
    }

    /// <summary>
    /// Gets the items for the context menu of current mouse over state pattern area.
    /// Delivers the context menu content for every mouse right button click (down).
    /// We don't have a CoG Right Mouse Down or a Drag&amp;Drop with Right Mouse event handlers
    /// that sets the current translated values. The IControlDataBase.Value parameter is never set.
    /// </summary>
    /// <param name="rasterImageControlDataKind">The <see cref="RasterImageControlDataKind"/> that refers to the area on the
    /// screen under the mouse cursor.</param>
    /// <returns>The context menu content or null if in current mode no context menu shall be created.</returns>
    public IEnumerable<ContextMenuItemBaseViewModel> GetContextMenuAndRefreshMenuItems(RasterImageControlDataKind? rasterImageControlDataKind)
    {
        if (!rasterImageControlDataKind.HasValue)
        {
            return null;
        }

        RasterImageControlDataKind contextKey = rasterImageControlDataKind.Value;

        // Big job of checking whether to repopulate the context menu first:
        // Some setting has been changed during the last ACTION that requires to build up a new version of a items.
        // Some menu entries have checkboxes or checkmarks that need to be set when context menu fires up; the last state is saved in the contextMenu item itself!
        if (this.controlDataKindContextMenuItemsCache.ContainsKey(contextKey))
        {
            // A cached menu is rebuilt when its favorite flags changed. Region menus are always
            // rebuilt, because their content depends on state that is not tracked here.
            if (HasControlDataTypeFavoriteFlagAndHasFavoriteFlagChanged(contextKey)
                || false /* other version: contextKey is RasterImageControlDataKind.ManufacturingAreaRegion or RasterImageControlDataKind.RegionNodeArea (no region indicator kinds here) */)
            {
                CreateAndCacheContextMenu(contextKey);
            }
        }

        // Covers both the first request and a cache entry that a ResetContextMenu call removed.
        if (!this.controlDataKindContextMenuItemsCache.ContainsKey(contextKey))
        {
            CreateAndCacheContextMenu(contextKey);
            // Region indicators map to ControlDataKind.None. Only those update the global state
            // flag when they are built.
            if (rasterImageControlDataKind.ToControlDataKind() == (ControlDataKind)0 /* ControlDataKind.None (other version; 0 is "no control data kind" here) */)
            {
                UpdateGlobalStateFlag(contextKey);
            }
        }

        // Creating the menu can leave the cache untouched for this kind. Null then tells the
        // caller to show no menu.
        if (!this.controlDataKindContextMenuItemsCache.ContainsKey(contextKey))
        {
            return null;
        }

        // Only check if it's not a region indicator
        if (rasterImageControlDataKind.ToControlDataKind() != (ControlDataKind)0 /* ControlDataKind.None (other version; 0 is "no control data kind" here) */)
        {
            // Values and checkmarks live in the cached items, so they are refreshed for the row
            // under the mouse on every open. Region indicators have no row values to refresh.
            RefreshMenuItemValues(rasterImageControlDataKind.ToControlDataKind(), DrawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated);
        }

        return this.controlDataKindContextMenuItemsCache[contextKey];
    }

    /// <summary>
    /// Gets a copy of the opposite control data value for data that contain front and rear or left and right counterpart
    /// </summary>
    /// <param name="controlDataHoldDown"></param>
    /// <param name="rowIndex"></param>
    /// <param name="checkDefault"></param>
    /// <returns></returns>
    internal IControlDataBaseRw GetOppositeHoldDown(IControlDataBase controlDataHoldDown, int rowIndex, bool checkDefault = false)
    {
        // Keeps front and rear hold-down opposite. When the front value is set, the rear value
        // becomes its negation. Example: front 3 sets rear to -3.
        if (controlDataHoldDown is IControlDataHoldDownFront controlDataHoldDownFront && controlDataHoldDownFront.Value.HasValue)
        {
            // A row index of -1 addresses the state's default control data rather than a pattern
            // row. The counterpart is taken writeable, so the caller receives a value it can
            // store.
            IControlDataHoldDownRearRw controlDataRear = rowIndex == -1
                                            ? (IControlDataHoldDownRearRw)this.DrawingViewViewModelBase.StateData.DefaultControlData.Get(ControlDataKind.HoldDownRear).GetWriteable()
                                            : (IControlDataHoldDownRearRw)this.DrawingViewViewModelBase.StateData.GetRowByIndex(rowIndex)
                                                .GetOrDefault(ControlDataKind.HoldDownRear).GetWriteable();

            // A missing rear value counts as 0 in the sum. Example: front 4 and rear null give 4,
            // so the rear is rewritten to -4. Front 2 and rear -2 give 0, so nothing is rewritten.
            int? holdDownFrontPlusRearValue = controlDataHoldDownFront.Value + controlDataRear.Value.GetValueOrDefault();

            // For the default row without checkDefault, the counterpart is always mirrored,
            // whatever the sum is.
            if (holdDownFrontPlusRearValue > 0 ||
                rowIndex == -1 && !checkDefault)
            {
                // The sbyte cast mirrors the value into the hold-down range. Negating -128 does
                // not fit in an sbyte and wraps back to -128.
                controlDataRear.SetValue((sbyte)(controlDataHoldDownFront.Value.Value * -1));
                return controlDataRear;
            }

            // With checkDefault, an unset counterpart is filled with 0 rather than the mirrored
            // value, so the pair is at least defined.
            if (controlDataRear.Value is null && checkDefault)
            {
                controlDataRear.SetValue(0);
                return controlDataRear;
            }

            // Null means the counterpart needs no change. Callers must treat null as "leave as
            // is", not as an error.
            return null;
        }

        // Mirror image of the front branch. A set rear value drives the front counterpart.
        if (controlDataHoldDown is IControlDataHoldDownRear controlDataHoldDownRear && controlDataHoldDownRear.Value.HasValue)
        {
            IControlDataHoldDownFrontRw controlDataFront = rowIndex == -1
                                            ? (IControlDataHoldDownFrontRw)this.DrawingViewViewModelBase.StateData.DefaultControlData.Get(ControlDataKind.HoldDownFront).GetWriteable()
                                            : (IControlDataHoldDownFrontRw)this.DrawingViewViewModelBase.StateData.GetRowByIndex(rowIndex)
                                                .GetOrDefault(ControlDataKind.HoldDownFront).GetWriteable();

            // As for the front, a missing front value counts as 0. Example: rear 5 and front null
            // give 5, so front becomes -5.
            int? holdDownFrontPlusRearValue = controlDataHoldDownRear.Value + controlDataFront.Value.GetValueOrDefault();

            if (holdDownFrontPlusRearValue > 0 ||
                rowIndex == -1 && !checkDefault)
            {
                controlDataFront.SetValue((sbyte)(controlDataHoldDownRear.Value.Value * -1));
                return controlDataFront;
            }

            if (controlDataFront.Value is null && checkDefault)
            {
                controlDataFront.SetValue(0);
                return controlDataFront;
            }

            return null;
        }

        // Reached for any kind other than hold-down front or rear, and for a hold-down without a
        // value.
        return null;
    }

    /// <summary>
    /// Reset the context menu for a given control data kind. Next time, we need to recalculate it with every recalculating event.
    /// </summary>
    /// <param name="kind">Kind of menu we need to reset</param>
    internal void ResetContextMenu(ControlDataKind kind)
    {
        // The casts assume ControlDataKind and RasterImageControlDataKind share numeric values for
        // the kinds that have menus. None is excluded because it stands for region indicators.
        if (kind == (ControlDataKind)0 /* ControlDataKind.None (other version; 0 is "no control data kind" here) */ ||
            !controlDataKindContextMenuItemsCache.ContainsKey((RasterImageControlDataKind)(byte)kind))
        {
            return;
        }

        controlDataKindContextMenuItemsCache.Remove((RasterImageControlDataKind)(byte)kind);
        // Listeners learn which kind was dropped from the cache, so they can discard their own
        // copies of that menu.
        contextMenuTypeRemovedEvent?.FireEvent(this, kind);
    }

    private void Add_Transparent_Default_Delete_MenuItems(ControlDataKind kind, ref List<ContextMenuItemBaseViewModel> menuItems)
    {
        // no transparent values for intarsia column adjustment position and left selvedge continuation weft selection
        if (kind is not 0 /* ControlDataKind.None (0 is "no control data kind" here); other version: not IntarsiaColumnAdjustmentPosition and not LeftSelvedgeContinuationWeft (no such kinds here) */)
        {
            ContextMenuItemBaseViewModel menuItemModel = GetTransparentItemOf(kind);

            if (menuItemModel is not null)
            {
                menuItems.Add(menuItemModel);
            }
        }

        // no default values for left selvedge continuation weft selection
        if (true /* other version: kind is not ControlDataKind.LeftSelvedgeContinuationWeft (no such kind here) */)
        {
            // Unlike the transparent and delete entries, the default entry is added without a null
            // check.
            ContextMenuItemBaseViewModel menuItemModel = GetDefaultItemOf(kind);
            menuItems.Add(menuItemModel);
        }

        // The CaMaKe view offers no delete entry.
        if (DrawingViewViewModelBase is not CaMaKeViewViewModel)
        {
            ContextMenuItemBaseViewModel menuItemModel = GetDeleteItemOf(kind);
            if (menuItemModel is not null)
            {
                menuItems.Add(menuItemModel);
            }
        }
    }
}
#endregion
