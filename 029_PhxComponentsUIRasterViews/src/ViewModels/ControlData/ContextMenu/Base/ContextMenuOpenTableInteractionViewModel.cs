/*
 * Builds a context-menu item that opens the table tool window for the control data under the mouse
 * in a raster drawing view and, where it can, selects the referenced table item.
 * UpdateTableDependentCommands finds the control data from the default area, a state row or the
 * needle-bed-distance bar. It returns early when that object is the same one as last time.
 * Otherwise it resets the caption and item view model, then switches on the data's interface to
 * pick an icon and a helper that returns a tuple of delegates. One of the three Set... methods
 * wraps that tuple in a single ActionCommand, used for both the CD-area and default-area entries.
 * ContextMenuManager is read on every update, so the update must run before Cleanup clears it.
 */
using System;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Native;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection.RowRangeMarkRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColumnCycleRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CycleRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FournisseurIndexRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PresserFootCorrection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RackingCorrectionRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ReclaimingRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RowSintralFunctionCallRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SintralPrintRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthSecondRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YcliRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base
{
    public partial class ContextMenuOpenTableInteractionViewModel : ContextMenuItemStandardViewModel
    {
        /// <summary>
        /// Holds a resource key such as "SymbolView_MenuItem_ActivateTable", not translated text;
        /// each new control data resets it, and the Set... methods switch it to the "select item"
        /// key when a selection action exists.
        /// </summary>
        private string displayTextResource;

        private string displayTextHotKey;
        /// <summary>
        /// The control data resolved on the previous update, compared by reference so that repeated
        /// mouse moves over the same data do not rebuild the commands. It starts as null, so an
        /// update that also resolves null returns before setting anything.
        /// </summary>
        private IControlDataBase lastControlData;
        /// <summary>
        /// Cleared on every new control data; GetRowRangeMarkCommands sets it when it finds exactly
        /// one matching table item.
        /// </summary>
        private ITableItemRefBaseViewModel tableItemRefBaseViewModel;

        /// <summary>
        /// Marks the item as an open-table command; the manager supplies the drawing view whose
        /// mouse position and state data drive every update.
        /// </summary>
        public ContextMenuOpenTableInteractionViewModel(CdAreaContextMenuManager contextMenuManager)
        {
            this.ContextMenuManager = contextMenuManager;
            this.ContextMenuItemType = ContextMenuItemType.OpenTableCommand;
        }

        /// <summary>
        /// Like the other setters here, notifies only on a real change, so repeated assignments of
        /// the same hotkey text during updates raise no events.
        /// </summary>
        public string DisplayTextHotkey
        {
            get => this.displayTextHotKey;

            set
            {
                if (this.displayTextHotKey != value)
                {
                    this.displayTextHotKey = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public string DisplayTextResource
        {
            get => this.displayTextResource;

            set
            {
                if (this.displayTextResource != value)
                {
                    this.displayTextResource = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Derived from TableItemRefBaseViewModel; that setter raises its change notification
        /// because it has no setter of its own.
        /// </summary>
        public bool HasTableItemVm => this.TableItemRefBaseViewModel != null;

        public ITableItemRefBaseViewModel TableItemRefBaseViewModel
        {
            get => this.tableItemRefBaseViewModel;

            // Private so that only the update path decides which table item the menu refers to;
            // raising HasTableItemVm first keeps bindings on the flag in step with the item.
            private set
            {
                if (this.tableItemRefBaseViewModel != value)
                {
                    this.tableItemRefBaseViewModel = value;
                    this.OnPropertyChanged(() => this.HasTableItemVm);
                    this.OnAutoPropertyChanged();
                }
            }
        }

        private CdAreaContextMenuManager ContextMenuManager { get; set; }

        /// <summary>
        /// Drops the manager reference; UpdateTableDependentCommands dereferences it, so it must
        /// not be called after this.
        /// </summary>
        public override void Cleanup()
        {
            this.ContextMenuManager = null;
        }

        /// <summary>
        /// Rebuilds the command and caption for whatever control data lies under the mouse,
        /// converting the raster kind to a ControlDataKind first. Nothing changes when there is no
        /// tool window service, the mouse is below the last row, or the data is unchanged.
        /// </summary>
        public void UpdateTableDependentCommands(RasterImageControlDataKind currentRasterImageControlDataKindUnderMouse)
        {
            ControlDataKind controlDataKind = currentRasterImageControlDataKindUnderMouse.ToControlDataKind();
            var toolWindowManagerService = DependencyInjectionFactory.GetInstance<IApplicationService>()?.ToolWindowManagerService;
            // The row index is not validated, so it can reach or pass the row count: with NrOfRows
            // 10, a Y of 10 or more returns here before any state lookup.
            if (toolWindowManagerService is null || false /* controlDataKind == ControlDataKind.Undefined (other version) */ ||
                this.ContextMenuManager.DrawingViewViewModelBase.StateData.NrOfRows <= this.ContextMenuManager.DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated.Y)
            {
                return;
            }

            // The areas are checked in a fixed order: the default area reads the default data of
            // the hovered kind. The CD area needs a validated state row index of zero or more and
            // reads that row of the topmost state. The needle-bed bar always uses
            // NeedleBedDistance, whatever kind is under the mouse.
            IControlDataBase controlData = null;
            if (this.ContextMenuManager.DrawingViewViewModelBase.IsMouseOverCdDefaultArea)
            {
                controlData = this.ContextMenuManager.DrawingViewViewModelBase.StateData.DefaultControlData.Get(controlDataKind);
            }
            else if (this.ContextMenuManager.DrawingViewViewModelBase.IsMouseOverCdArea && this.ContextMenuManager.DrawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated >= 0)
            {
                controlData = StateDataBusinessHelper.GetRowByIndexOfTopmostState(this.ContextMenuManager.DrawingViewViewModelBase, this.ContextMenuManager.DrawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated).GetOrDefault(controlDataKind);
            }
            else if (this.ContextMenuManager.DrawingViewViewModelBase.IsMouseOverNdBarArea)
            {
                controlData = this.ContextMenuManager.DrawingViewViewModelBase.StateData.DefaultControlData.Get(ControlDataKind.NeedleBedDistance);
            }

            // Reference comparison: staying on the same data object keeps the existing command and
            // caption, while a different object of the same kind still rebuilds them.
            if (this.lastControlData == controlData)
            {
                return;
            }

            // Resets to the plain "activate table" caption and no selected item before the switch;
            // the Set... helpers raise the caption to "activate and select" only when they receive
            // a selection action.
            this.lastControlData = controlData;
            this.TableItemRefBaseViewModel = null;
            this.DisplayTextResource = "SymbolView_MenuItem_ActivateTable";
            this.DisplayTextHotkey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.DrawingViewSwitchToCdPropertyTable, typeof(IHotkeyConfigurationDrawingView)).TranslatedText;

            // The first matching case wins, so case order decides which branch runs for an object
            // implementing several of these interfaces. Data matching no case leaves the caption
            // reset but the command properties as they were.
            switch (controlData)
            {
                case IControlDataCarriageSpeed cs:
                    this.IconResource = "CarriageSpeed16";
                    this.SetContextMenuCommands(this.GetCarriageSpeedCommands(toolWindowManagerService, cs));
                    break;
                case IControlDataTakeDownMain tdm:
                    this.IconResource = "MainTakeDown16";
                    this.SetContextMenuCommands(this.GetTakeDownMainCommands(toolWindowManagerService, tdm));
                    break;
                case IControlDataTakeDownAuxiliary tda:
                    this.IconResource = "AuxTakeDown16";
                    this.SetContextMenuCommands(this.GetTakeDownAuxiliaryCommands(toolWindowManagerService, tda));

                    break;
                // Front and rear variants share one helper; the side that does not apply is passed
                // as null.
                case IControlDataStitchLengthSecondFront npsa:
                    this.IconResource = "StitchLengthSecondFront16";
                    this.SetContextMenuCommands(this.GetStitchLengthSecondCommands(toolWindowManagerService, npsa, null));
                    break;
                case IControlDataStitchLengthSecondRear npsr:
                    this.IconResource = "StitchLengthSecondRear16";
                    this.SetContextMenuCommands(this.GetStitchLengthSecondCommands(toolWindowManagerService, null, npsr));
                    break;
                case IControlDataStitchLengthFront npa:
                    this.IconResource = "StitchLengthFront16";
                    this.SetContextMenuCommands(this.GetStitchLengthCommands(toolWindowManagerService, npa, null));
                    break;
                case IControlDataStitchLengthRear npr:
                    this.IconResource = "StitchLengthRear16";
                    this.SetContextMenuCommands(this.GetStitchLengthCommands(toolWindowManagerService, null, npr));
                    break;
                case IControlDataCycles cls:
                    this.IconResource = "Cycle16";
                    this.SetContextMenuCommands(this.GetCycleCommands(toolWindowManagerService, cls));
                    break;
                case IControlDataColumnCycles cls:
                    this.IconResource = "ColumnCycles16";
                    this.SetContextMenuCommands(this.GetColumnCycleCommands(toolWindowManagerService, cls));
                    break;
                case IControlDataYci yci:
                    this.IconResource = "YarnCarrierCorrectionYCI16";
                    this.SetContextMenuCommands(this.GetYciCommands(toolWindowManagerService, yci));
                    break;
                case IControlDataYcli ycli:
                    this.IconResource = "Ycli16";
                    this.SetContextMenuCommands(this.GetYcliCommands(toolWindowManagerService, ycli));
                    break;
                case IControlDataYdi ydi:
                    this.IconResource = "YarnCarrierStaggeringYDI16";
                    this.SetContextMenuCommands(this.GetYdiCommands(toolWindowManagerService, ydi));
                    break;
                case IControlDataYpi ypi:
                    this.IconResource = "YarnCarrierPlatingYPI16";
                    this.SetContextMenuCommands(this.GetYpiCommands(toolWindowManagerService, ypi));
                    break;
                case IControlDataReclaimingFront reclaimingFront:
                    this.IconResource = "ReclaimingFront16";
                    this.SetContextMenuCommands(this.GetReclaimingCommands(toolWindowManagerService, reclaimingFront, null));
                    break;
                case IControlDataReclaimingRear reclaimingRear:
                    this.IconResource = "ReclaimingRear16";
                    this.SetContextMenuCommands(this.GetReclaimingCommands(toolWindowManagerService, null, reclaimingRear));
                    break;
                // Both Sintral kinds go through SetSintralContextMenuCommands instead of
                // SetContextMenuCommands, though the two build the command the same way.
                case IControlDataSintralPrint sp:
                    this.IconResource = "SintralPrint16";
                    this.SetSintralContextMenuCommands(this.GetSintralPrintCommands(toolWindowManagerService, sp));
                    break;
                case IControlDataSintralFunction sintralFunction:
                    this.IconResource = "SintralFunction16";
                    this.SetSintralContextMenuCommands(this.GetSintralFunctionCommands(toolWindowManagerService, sintralFunction));
                    break;
                case IControlDataRackingCorrection rc:
                    this.IconResource = "RackingCorrection16";
                    this.SetContextMenuCommands(this.GetRcCommands(toolWindowManagerService, rc));
                    break;
                case IControlDataPresserFootCorrection rc:
                    this.IconResource = "PresserFootCorrection16";
                    this.SetContextMenuCommands(this.GetPresserFootCorrectionCommands(toolWindowManagerService, rc));
                    break;
                case IControlDataRowRangeMarks rowRangeMarks:
                    this.IconResource = "RowRangeMark16";
                    // A null factory means the state data is not module state data, so no command
                    // is set for this row-range mark.
                    var twCommand = this.GetRowRangeMarkCommands(toolWindowManagerService, rowRangeMarks);
                    if (twCommand.CreateTwViewModel == null)
                    {
                        break;
                    }

                    this.SetTwContextMenuCommands(twCommand);
                    break;

                // SetContextMenuCommands invokes TwActivation without a null check, so this branch
                // sets the command only when an activation exists.
                case IControlDataFournisseur controlDataFournisseur:
                    this.IconResource = "Dummy16";
                    var fournisseurCommand = this.GetFournisseurCommands(toolWindowManagerService, controlDataFournisseur);
                    if (fournisseurCommand.TwActivation == null)
                    {
                        break;
                    }

                    this.SetContextMenuCommands(fournisseurCommand);
                    break;
                case IControlDataNeedleBedDistance controlDataNeedleBedDistance:
                    this.IconResource = "NeedleBedDistance16";
                    this.SetContextMenuCommands(this.GetNeedleBedDistanceCommands(toolWindowManagerService, controlDataNeedleBedDistance));
                    break;
            }
        }

        /// <summary>
        /// Returns a factory for the row-range-mark tool window and an optional action that scrolls
        /// to and selects one table item. Both are null when the state data has no module. The tool
        /// window is fetched or created right away; the factory only hands it back when the command
        /// runs.
        /// </summary>
        private (Func<IToolWindowViewModel> CreateTwViewModel, Action TwCommand) GetRowRangeMarkCommands(
            IToolWindowManagerService twService, IControlDataRowRangeMarks rowRangeMarks)
        {
            var moduleTable = (this.ContextMenuManager.DrawingViewViewModelBase.StateData as IModuleStateData)?.Module;

            if (moduleTable is not null)
            {
                var twRowRangeMark = twService.GetOrCreateToolWindowRowRangeMarkViewModel(moduleTable);
                Action twCommand = null;
                // Selection is only offered for one explicit key: with two keys, or an auto or
                // transparent mark, twCommand stays null and the caption stays "activate table".
                if (rowRangeMarks.Keys.Length == 1 && !rowRangeMarks.IsAuto && !rowRangeMarks.IsTransparent)
                {
                    var tableRowRangeMark = ViewModel.Factory.GetTableRowRangeMarkViewModel(moduleTable.TableRowRangeMark);
                    // Matches by the inner Key value against the first key; if the table view
                    // model or a matching item is missing, the menu just opens the window.
                    var itemVm = tableRowRangeMark?.Items.FirstOrDefault(itm => itm.Key.Key == rowRangeMarks.Keys[0].Key);
                    if (itemVm is not null)
                    {
                        this.TableItemRefBaseViewModel = itemVm;
                        twCommand = () => twRowRangeMark.ScrollAndSelectedItem(itemVm);
                    }
                }

                return (() => twRowRangeMark, twCommand);
            }

            // The casts give the null literals the tuple's element types, which the tuple
            // expression needs.
            return ((Func<IToolWindowViewModel>)null, (Action)null);
        }

        /// <summary>
        /// Wraps activation plus optional selection into one command run when the menu item is
        /// invoked. TwActivation is called unconditionally, so callers must pass a non-null one.
        /// Selection runs after activation so that the table window exists when the item is
        /// selected.
        /// </summary>
        private void SetContextMenuCommands((Action TwActivation, Action TableItemSelection) tuple)
        {
            this.ContextMenuCdAreaActiveItemCommand = new ActionCommand(() =>
            {
                tuple.TwActivation();
                tuple.TableItemSelection?.Invoke();
            });

            if (tuple.TableItemSelection != null)
            {
                this.DisplayTextResource = "SymbolView_MenuItem_ActivateTableAndSelectItem";
                this.DisplayTextHotkey = HotkeyConfiguration
                    .GetHotKeyForCommand(HotkeyActions.DrawingViewSwitchToCdPropertyTable, typeof(IHotkeyConfigurationDrawingView))
                    .TranslatedText;
            }

            // The default-area entry shares the same command instance, so both menu locations do
            // the same thing.
            this.ContextMenuCdDefaultAreaActiveItemCommand = this.ContextMenuCdAreaActiveItemCommand;
        }

        /// <summary>
        /// Variant for factories that return the tool window: the returned view model is shown,
        /// with a null result skipped, before the optional item action runs.
        /// </summary>
        private void SetTwContextMenuCommands((Func<IToolWindowViewModel> CreateTwViewModel, Action TwCommand) twCommand)
        {
            this.ContextMenuCdAreaActiveItemCommand = new ActionCommand(() =>
            {
                twCommand.CreateTwViewModel()?.Show();
                twCommand.TwCommand?.Invoke();
            });

            if (twCommand.TwCommand != null)
            {
                this.DisplayTextResource = "SymbolView_MenuItem_ActivateTableAndSelectItem";
                this.DisplayTextHotkey = HotkeyConfiguration
                    .GetHotKeyForCommand(HotkeyActions.DrawingViewSwitchToCdPropertyTable, typeof(IHotkeyConfigurationDrawingView))
                    .TranslatedText;
            }

            this.ContextMenuCdDefaultAreaActiveItemCommand = this.ContextMenuCdAreaActiveItemCommand;
        }

        /// <summary>
        /// Same sequence as SetContextMenuCommands for Sintral print and function data: activation
        /// is required, selection is optional, and the caption changes only when selection exists.
        /// </summary>
        private void SetSintralContextMenuCommands((Action TwActivation, Action TableItemSelection) twCommand)
        {
            this.ContextMenuCdAreaActiveItemCommand = new ActionCommand(() =>
            {
                twCommand.TwActivation();
                twCommand.TableItemSelection?.Invoke();
            });

            if (twCommand.TableItemSelection != null)
            {
                this.DisplayTextResource = "SymbolView_MenuItem_ActivateTableAndSelectItem";
                this.DisplayTextHotkey = HotkeyConfiguration
                    .GetHotKeyForCommand(HotkeyActions.DrawingViewSwitchToCdPropertyTable, typeof(IHotkeyConfigurationDrawingView))
                    .TranslatedText;
            }

            this.ContextMenuCdDefaultAreaActiveItemCommand = this.ContextMenuCdAreaActiveItemCommand;
        }
    }
}
