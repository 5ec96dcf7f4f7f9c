/*
 * Puts the group relation table on a sub-tab of the Fournisseur setup container. The constructor
 * builds a table view model from the parent's pattern project, and each key, cleanup and commit
 * call goes to that table. Every use of the table goes through a null check, so each call becomes
 * a no-op when the table is absent. The data contract is null.
 */
using System.Windows.Controls;
using System.Windows.Input;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;
using Phx.Components.UI.VmControls.Common.Tables.GroupRelation;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.SubContainer;

public class GroupRelationSubContainerViewModel : ContainerViewModelBase<FournisseurSubTab>
{
    public override int SortIndex => (int)ContainerValue;

    [CanBeNull]
    public TableGroupRelationViewModel TableGroupRelationViewModel
    {
        get;
    }

    public FournisseurContainerViewModel FournisseurContainerViewModel
    {
        get;
    }

    public override IDataContract DataContract
    {
        get;
    }

    public GroupRelationSubContainerViewModel(FournisseurContainerViewModel fourisseurContainerViewModel)
        : base(FournisseurSubTab.GroupRelation)
    {
        // Set before the table is built, because the next line reads the project from this
        // container.
        FournisseurContainerViewModel = fourisseurContainerViewModel;
        TableGroupRelationViewModel = new TableGroupRelationViewModel(FournisseurContainerViewModel.PatternProjectDataViewModel);
        // The tab has no data contract of its own, so consumers of DataContract receive null.
        DataContract = null;
    }

    public override void ChangeLanguage()
    {
        base.Name = base.Translation["SetupData_FournisseurContainer_GroupRelation"].ToString();
    }

    public override bool HandleHotKey(KeyEventArgs e)
    {
        if (TableGroupRelationViewModel != null)
        {
            return TableGroupRelationViewModel.HandleHotKey(e);
        }
        // Without a table, no hotkey is handled.
        return false;
    }

    public override void HandlePreviewKeyUp(KeyEventArgs e)
    {
        TableGroupRelationViewModel?.HandlePreviewKeyUp(e);
    }

    public override void HandlePreviewKeyDown(KeyEventArgs e)
    {
        TableGroupRelationViewModel?.HandlePreviewKeyDown(e);
    }

    public override void Cleanup()
    {
        TableGroupRelationViewModel?.Cleanup();
    }

    internal override void CommitTableEditBeforeClose()
    {
        // Ends any row edit in the grid and commits it before the tab closes. Nothing happens when
        // the table or its grid is null.
        TableGroupRelationViewModel?.DataGridControl?.CommitEdit(DataGridEditingUnit.Row, exitEditingMode: true);
    }
}
