/*
 * Builds a pair of actions for each kind of control data that a raster view's context menu can
 * point at. The first shows the matching table's tool window, and the second shows that window at
 * the control data's table item. Every getter passes the control data, its key, the current
 * pattern project's table items and the tool window service's show methods into GetTableCommands.
 * The front and rear variants use whichever of the two is non-null as both the data and the key
 * source. A Fournisseur entry with an instruction other than FournisseurInstructionKind.Key gets
 * neither action; every other kind always gets at least the activation action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base
{
    // The table commands that UpdateTableDependentCommands asks for (no file held them), written
    // after their row range mark sibling: the activation opens the control data's table; the
    // selection opens it at the item of the one key the control data holds (not auto, not
    // transparent) when the table has that item, which then is the entry's TableItemRefBaseViewModel.
    public partial class ContextMenuOpenTableInteractionViewModel
    {
        /// <summary>
        /// Read through the context menu manager on every access, so the tables come from whatever
        /// project the drawing view holds when a getter runs.
        /// </summary>
        private IPatternProjectDataViewModel PatternProject => this.ContextMenuManager.DrawingViewViewModelBase.PatternProjectDataViewModel;

        /// <summary>
        /// The same service method is passed twice. As an Action it resolves to the parameterless
        /// overload used for activation, and as an Action&lt;Key16[]&gt; it resolves to the
        /// overload taking keys, used for selection.
        /// </summary>
        private (Action TwActivation, Action TableItemSelection) GetCarriageSpeedCommands(IToolWindowManagerService twService, IControlDataCarriageSpeed controlData)
            => this.GetTableCommands(controlData, controlData.Key, this.PatternProject.TableCarriageSpeedViewModel.Items, twService.ShowCarriageSpeed, twService.ShowCarriageSpeed);

        private (Action TwActivation, Action TableItemSelection) GetTakeDownMainCommands(IToolWindowManagerService twService, IControlDataTakeDownMain controlData)
            => this.GetTableCommands(controlData, controlData.Key, this.PatternProject.TableTakeDownMainViewModel.Items, twService.ShowTakeDownMain, twService.ShowTakeDownMain);

        private (Action TwActivation, Action TableItemSelection) GetTakeDownAuxiliaryCommands(IToolWindowManagerService twService, IControlDataTakeDownAuxiliary controlData)
            => this.GetTableCommands(controlData, controlData.Key, this.PatternProject.TableTakeDownAuxiliaryViewModel.Items, twService.ShowTakeDownAuxiliary, twService.ShowTakeDownAuxiliary);

        /// <summary>One of front and rear is given, the other is null.</summary>
        private (Action TwActivation, Action TableItemSelection) GetStitchLengthSecondCommands(IToolWindowManagerService twService, IControlDataStitchLengthSecondFront front, IControlDataStitchLengthSecondRear rear)
            => this.GetTableCommands((IControlDataBase)front ?? rear, front != null ? front.Key : rear.Key, this.PatternProject.TableStitchLengthSecondViewModel.Items, twService.ShowStitchLengthSecond, twService.ShowStitchLengthSecond);

        /// <summary>One of front and rear is given, the other is null.</summary>
        private (Action TwActivation, Action TableItemSelection) GetStitchLengthCommands(IToolWindowManagerService twService, IControlDataStitchLengthFront front, IControlDataStitchLengthRear rear)
            => this.GetTableCommands((IControlDataBase)front ?? rear, front != null ? front.Key : rear.Key, this.PatternProject.TableStitchLengthViewModel.Items, twService.ShowStitchLength, twService.ShowStitchLength);

        /// <summary>
        /// Cycle data holds a Keys array rather than a single Key, so selection is offered only
        /// when exactly one key is present. With keys {4} the item with key 4 is selected; with {4,
        /// 7} only the table opens.
        /// </summary>
        private (Action TwActivation, Action TableItemSelection) GetCycleCommands(IToolWindowManagerService twService, IControlDataCycles controlData)
            => this.GetTableCommands(controlData, SingleKey(controlData.Keys), this.PatternProject.TableCycleViewModel.Items, twService.ShowCycle, twService.ShowCycle);

        private (Action TwActivation, Action TableItemSelection) GetColumnCycleCommands(IToolWindowManagerService twService, IControlDataColumnCycles controlData)
            => this.GetTableCommands(controlData, SingleKey(controlData.Keys), this.PatternProject.TableColumnCycleViewModel.Items, twService.ShowColumnCycle, twService.ShowColumnCycle);

        private (Action TwActivation, Action TableItemSelection) GetYciCommands(IToolWindowManagerService twService, IControlDataYci controlData)
            => this.GetTableCommands(controlData, controlData.Key, this.PatternProject.TableYciViewModel.Items, twService.ShowYci, twService.ShowYci);

        private (Action TwActivation, Action TableItemSelection) GetYcliCommands(IToolWindowManagerService twService, IControlDataYcli controlData)
            => this.GetTableCommands(controlData, controlData.Key, this.PatternProject.TableYcliViewModel.Items, twService.ShowYcli, twService.ShowYcli);

        private (Action TwActivation, Action TableItemSelection) GetYdiCommands(IToolWindowManagerService twService, IControlDataYdi controlData)
            => this.GetTableCommands(controlData, controlData.Key, this.PatternProject.TableYdiViewModel.Items, twService.ShowYdi, twService.ShowYdi);

        private (Action TwActivation, Action TableItemSelection) GetYpiCommands(IToolWindowManagerService twService, IControlDataYpi controlData)
            => this.GetTableCommands(controlData, controlData.Key, this.PatternProject.TableYpiViewModel.Items, twService.ShowYpi, twService.ShowYpi);

        /// <summary>One of front and rear is given, the other is null.</summary>
        private (Action TwActivation, Action TableItemSelection) GetReclaimingCommands(IToolWindowManagerService twService, IControlDataReclaimingFront front, IControlDataReclaimingRear rear)
            => this.GetTableCommands((IControlDataBase)front ?? rear, front != null ? front.Key : rear.Key, this.PatternProject.TableReclaimingViewModel.Items, twService.ShowReclaiming, twService.ShowReclaiming);

        private (Action TwActivation, Action TableItemSelection) GetSintralPrintCommands(IToolWindowManagerService twService, IControlDataSintralPrint controlData)
            => this.GetTableCommands(controlData, SingleKey(controlData.Keys), this.PatternProject.TableSintralPrintViewModel.Items, twService.ShowSintralPrint, twService.ShowSintralPrint);

        /// <summary>
        /// The function data's key is searched for in the row Sintral function call table, and that
        /// table's window is the one both actions open.
        /// </summary>
        private (Action TwActivation, Action TableItemSelection) GetSintralFunctionCommands(IToolWindowManagerService twService, IControlDataSintralFunction controlData)
            => this.GetTableCommands(controlData, controlData.Key, this.PatternProject.TableRowSintralFunctionCallViewModel.Items, twService.ShowRowSintralFunctionCall, twService.ShowRowSintralFunctionCall);

        private (Action TwActivation, Action TableItemSelection) GetRcCommands(IToolWindowManagerService twService, IControlDataRackingCorrection controlData)
            => this.GetTableCommands(controlData, controlData.Key, this.PatternProject.TableRackingCorrectionViewModel.Items, twService.ShowRackingCorrection, twService.ShowRackingCorrection);

        private (Action TwActivation, Action TableItemSelection) GetPresserFootCorrectionCommands(IToolWindowManagerService twService, IControlDataPresserFootCorrection controlData)
            => this.GetTableCommands(controlData, controlData.Key, this.PatternProject.TablePresserFootCorrectionViewModel.Items, twService.ShowPresserFootCorrection, twService.ShowPresserFootCorrection);

        /// <summary>Only a keyed Fournisseur instruction has a table entry; a CAL one opens nothing.</summary>
        private (Action TwActivation, Action TableItemSelection) GetFournisseurCommands(IToolWindowManagerService twService, IControlDataFournisseur controlData)
            => controlData.Instruction == FournisseurInstructionKind.Key
                ? this.GetTableCommands(controlData, controlData.Key, this.PatternProject.TableFournisseurIndexViewModel.Items, twService.ShowFournisseur, twService.ShowFournisseur)
                : (null, null);

        /// <summary>
        /// Unlike the other getters, selection here goes to ShowNeedleBedDistanceItem, a separate
        /// method from the one used for activation.
        /// </summary>
        private (Action TwActivation, Action TableItemSelection) GetNeedleBedDistanceCommands(IToolWindowManagerService twService, IControlDataNeedleBedDistance controlData)
            => this.GetTableCommands(controlData, controlData.Key, this.PatternProject.TableNeedleBedDistanceViewModel.Items, twService.ShowNeedleBedDistance, twService.ShowNeedleBedDistanceItem);

        /// <summary>
        /// A null array makes Length null, which does not equal 1, so null, empty and multi-key
        /// arrays all give null.
        /// </summary>
        private static Key16? SingleKey(Key16[] keys) => keys?.Length == 1 ? keys[0] : null;

        /// <summary>
        /// On a match this method also stores the found item in TableItemRefBaseViewModel while
        /// building the pair, before either action runs. As a result, the last getter that found a
        /// match decides which item that property holds.
        /// </summary>
        private (Action TwActivation, Action TableItemSelection) GetTableCommands(IControlDataBase controlData, Key16? key,
            IEnumerable<ITableItemRefBaseViewModel> items, Action showTable, Action<Key16[]> showTableItems)
        {
            // Auto and transparent control data are treated as having no item, so their key is
            // ignored and only the table opens.
            if (key is { } itemKey && !controlData.IsAuto && !controlData.IsTransparent)
            {
                // Items are matched on the Key inside each Key16 only. A null items list or no
                // match leaves itemVm null, and among duplicate keys the first one wins.
                var itemVm = items?.FirstOrDefault(itm => itm.Key.Key == itemKey.Key);
                if (itemVm is not null)
                {
                    this.TableItemRefBaseViewModel = itemVm;
                    // The selection lambda captures itemKey and passes it as a one-element array
                    // to the show method that takes keys.
                    return (showTable, () => showTableItems([itemKey]));
                }
            }

            // On this path TableItemRefBaseViewModel is left as it was rather than cleared, and
            // selection is null, so the pair holds only the activation action.
            return (showTable, null);
        }
    }
}
