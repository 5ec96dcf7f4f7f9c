/*
 * Shows the Pnp sub-tab of the stitch length container by wrapping a reclaiming table control view
 * model. The constructor reaches the shared pattern project data through the parent container's
 * setup editor, wraps its TableReclaimingViewModel in a new control, and copies that table's icon
 * and data table for the tab. Key handling, cleanup and the final grid commit all go straight to
 * the wrapped control, so the class keeps no state beyond the references set at construction.
 */
using Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;
using Phx.Components.UI.VmControls.Common.Tables.Reclaiming;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.Data.PatternData;
using System.Windows.Input;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.SubContainer;

public class StitchLengthPnpSubContainerViewModel : ContainerViewModelBase<StitchLengthSubTab>
{
    /// <summary>
    /// The parent must already have a setup editor with pattern project data, because the
    /// constructor follows that chain with no null checks.
    /// </summary>
    public StitchLengthPnpSubContainerViewModel(StitchLengthContainerViewModel stitchLengthContainerViewModel) : base(StitchLengthSubTab.Pnp)
    {
        StitchLengthContainerViewModel = stitchLengthContainerViewModel;
        TableReclaimingControlViewModel = new TableReclaimingControlViewModel(StitchLengthContainerViewModel.SetupEditorViewModel.PatternProjectDataViewModel.TableReclaimingViewModel);
        IconResource = TableReclaimingControlViewModel.TableBaseViewModel.IconResource;
        DataContract = TableReclaimingControlViewModel.TableBaseViewModel.DataTable;
    }

    /// <summary>
    /// The sort position is the numeric value of the sub-tab passed to the base, so tabs sort in
    /// the order of their enum values.
    /// </summary>
    public override int SortIndex => (int)ContainerValue;

    public TableReclaimingControlViewModel TableReclaimingControlViewModel { get; }

    public StitchLengthContainerViewModel StitchLengthContainerViewModel { get; }

    public override IDataContract DataContract { get; }

    public override void ChangeLanguage()
    {
        // The tab name is read from the wrapped table each time the language changes, so it
        // follows the display name that table reports at that moment.
        Name = TableReclaimingControlViewModel.TableBaseViewModel.DisplayName;
    }

    public override bool HandleHotKey(KeyEventArgs e)
    {
        return TableReclaimingControlViewModel.HandleHotKey(e);
    }

    public override void HandlePreviewKeyUp(KeyEventArgs e)
    {
        TableReclaimingControlViewModel.HandlePreviewKeyUp(e);
    }

    public override void HandlePreviewKeyDown(KeyEventArgs e)
    {
        TableReclaimingControlViewModel.HandlePreviewKeyDown(e);
    }

    public override void Cleanup()
    {
        TableReclaimingControlViewModel.Cleanup();
    }

    internal override void CommitTableEditBeforeClose()
    {
        // The null-conditional steps skip the commit when the control or its current grid is
        // absent.
        TableReclaimingControlViewModel?.CurrentDataGrid?.CommitEdit();
    }
}
