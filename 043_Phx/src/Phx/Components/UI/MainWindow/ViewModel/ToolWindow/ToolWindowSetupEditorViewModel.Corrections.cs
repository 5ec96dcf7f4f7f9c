/*
 * Opens the setup editor tool window on its racking correction, presser foot correction or
 * reclaiming table, then selects the rows whose keys match the given keys. Each keyed method first
 * calls the matching parameterless Show method, filters the table view model's InternalItems by
 * key membership, and passes the resulting list to ScrollAndSelectedItem. The MainItems variants
 * also keep only rows flagged IsMainItem. The IfVisible variants do nothing while the window is
 * closed. Selected rows follow the table's row order, not the order of the keys array.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.VmControls.Common.SetupEditor;
using Phx.Components.UI.VmControls.Common.Tables.PresserFootCorrection;
using Phx.Components.UI.VmControls.Common.Tables.RackingCorrection;
using Phx.Components.UI.VmControls.Common.Tables.Reclaiming;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow;

public partial class ToolWindowSetupEditorViewModel : ToolWindowViewModelBase<SetupEditorViewModel>, IToolWindowSetupDataViewModel
{
    #region Public methods
    /// <summary>
    /// Opens the racking correction tab, then selects every row whose key appears in keys; an empty
    /// keys array passes an empty list to ScrollAndSelectedItem.
    /// </summary>
    public void ShowRackingCorrection(Data.Key16[] keys)
    {
        ShowRackingCorrection();
        TableRackingCorrectionControlViewModel viewModel = ToolWindowContentViewModel.RackingCorrectionContainerViewModel.TableRackingCorrectionControlViewModel;
        // keys.Contains scans the array once per row, so the cost grows with rows times keys.
        List<TableItemRackingCorrectionsWrapperViewModel> items = viewModel.InternalItems.Where(itm => keys.Contains(itm.ItemViewModel.Key)).ToList();
        viewModel.ScrollAndSelectedItem(items);
    }

    public void ShowRackingCorrectionMainItems(Data.Key16[] keys)
    {
        ShowRackingCorrection();
        TableRackingCorrectionControlViewModel viewModel = ToolWindowContentViewModel.RackingCorrectionContainerViewModel.TableRackingCorrectionControlViewModel;
        // A row must have a matching key and IsMainItem; with keys {A} and two rows keyed A, only
        // the one flagged as main is selected.
        List<TableItemRackingCorrectionsWrapperViewModel> items = viewModel.InternalItems.Where(itm => keys.Contains(itm.ItemViewModel.Key) && itm.IsMainItem).ToList();
        viewModel.ScrollAndSelectedItem(items);
    }

    public void ShowRackingCorrectionIfVisible(Data.Key16[] keys)
    {
        // Returning early keeps a closed window closed, whereas ShowRackingCorrection(keys) opens
        // it.
        if (!IsOpen) return;

        ShowRackingCorrection();
        TableRackingCorrectionControlViewModel viewModel = ToolWindowContentViewModel.RackingCorrectionContainerViewModel.TableRackingCorrectionControlViewModel;
        List<TableItemRackingCorrectionsWrapperViewModel> items = viewModel.InternalItems.Where(itm => keys.Contains(itm.ItemViewModel.Key)).ToList();
        viewModel.ScrollAndSelectedItem(items);
    }

    public void ShowPresserFootCorrection()
    {
        Show();
        // Show runs before ActiveMainTab is set, so the window is already open when the tab
        // changes.
        ToolWindowContentViewModel.ActiveMainTab = SetupEditorTab.PresserFootCorrection;
    }

    /// <summary>
    /// Follows the same steps as the racking variant, but against the presser foot correction
    /// table.
    /// </summary>
    public void ShowPresserFootCorrection(Data.Key16[] keys)
    {
        ShowPresserFootCorrection();
        TablePresserFootCorrectionControlViewModel viewModel = ToolWindowContentViewModel.PresserFootCorrectionContainerViewModel.TablePresserFootCorrectionControlViewModel;
        List<TableItemPresserFootCorrectionWrapperViewModel> items = viewModel.InternalItems.Where(itm => keys.Contains(itm.ItemViewModel.Key)).ToList();
        viewModel.ScrollAndSelectedItem(items);
    }

    public void ShowPresserFootCorrectionMainItems(Data.Key16[] keys)
    {
        ShowPresserFootCorrection();
        TablePresserFootCorrectionControlViewModel viewModel = ToolWindowContentViewModel.PresserFootCorrectionContainerViewModel.TablePresserFootCorrectionControlViewModel;
        List<TableItemPresserFootCorrectionWrapperViewModel> items = viewModel.InternalItems.Where(itm => keys.Contains(itm.ItemViewModel.Key) && itm.IsMainItem).ToList();
        viewModel.ScrollAndSelectedItem(items);
    }

    /// <summary>
    /// Does nothing while the window is closed; otherwise it behaves like
    /// ShowPresserFootCorrection(keys).
    /// </summary>
    public void ShowPresserFootCorrectionIfVisible(Data.Key16[] keys)
    {
        if (!IsOpen) return;

        ShowPresserFootCorrection();
        TablePresserFootCorrectionControlViewModel viewModel = ToolWindowContentViewModel.PresserFootCorrectionContainerViewModel.TablePresserFootCorrectionControlViewModel;
        List<TableItemPresserFootCorrectionWrapperViewModel> items = viewModel.InternalItems.Where(itm => keys.Contains(itm.ItemViewModel.Key)).ToList();
        viewModel.ScrollAndSelectedItem(items);
    }

    public void ShowReclaiming(Data.Key16[] keys)
    {
        ShowReclaiming();
        // The reclaiming table lives inside StitchLengthPnpSubContainerViewModel of the stitch
        // length container, so it is reached through both.
        var viewModel = ToolWindowContentViewModel.StitchLengthContainerViewModel.StitchLengthPnpSubContainerViewModel.TableReclaimingControlViewModel;
        List<TableItemReclaimingsWrapperViewModel> items = viewModel.InternalItems.Where(itm => keys.Contains(itm.ItemViewModel.Key)).ToList();
        viewModel.ScrollAndSelectedItem(items);
    }
    #endregion
}
