/*
 * Shows the Yci sub-tab of the yarn carrier container around a Yci table control view model. The
 * constructor takes TableYciViewModel from the pattern project data reached through the parent's
 * setup editor, wraps it, and copies the icon and data table from the control's
 * TableBaseViewModel. The name follows that table's display name. Key events and cleanup are
 * passed to the control without null checks, and only the commit guards against nulls.
 */
using System.Windows.Input;
using Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;
using Phx.Components.UI.VmControls.Common.Tables.Yci;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.Data.PatternData;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.SubContainer;

public class YciSubContainerViewModel : ContainerViewModelBase<YarnCarrierSubTab>
{
    /// <summary>
    /// The parent's setup editor and pattern project data must be present, because the constructor
    /// dereferences them directly.
    /// </summary>
    public YciSubContainerViewModel(YarnCarrierContainerViewModel yarnCarrierContainerViewModel) : base(YarnCarrierSubTab.Yci)
    {
        YarnCarrierContainerViewModel = yarnCarrierContainerViewModel;
        TableYciControlViewModel = new TableYciControlViewModel(YarnCarrierContainerViewModel.SetupEditorViewModel.PatternProjectDataViewModel.TableYciViewModel);
        IconResource = TableYciControlViewModel.TableBaseViewModel.IconResource;
        DataContract = TableYciControlViewModel.TableBaseViewModel.DataTable;
    }

    /// <summary>
    /// The sort position is the numeric value of YarnCarrierSubTab.Yci, which is given to the base.
    /// </summary>
    public override int SortIndex => (int)ContainerValue;

    public TableYciControlViewModel TableYciControlViewModel { get; }

    public YarnCarrierContainerViewModel YarnCarrierContainerViewModel { get; }

    public override IDataContract DataContract { get; }

    public override void ChangeLanguage()
    {
        // Re-read on each language change so the tab shows the table's current display name.
        Name = TableYciControlViewModel.TableBaseViewModel.DisplayName;
    }

    public override bool HandleHotKey(KeyEventArgs e)
    {
        return TableYciControlViewModel.HandleHotKey(e);
    }

    public override void HandlePreviewKeyUp(KeyEventArgs e)
    {
        TableYciControlViewModel.HandlePreviewKeyUp(e);
    }

    public override void HandlePreviewKeyDown(KeyEventArgs e)
    {
        TableYciControlViewModel.HandlePreviewKeyDown(e);
    }

    public override void Cleanup()
    {
        TableYciControlViewModel.Cleanup();
    }

    internal override void CommitTableEditBeforeClose()
    {
        // No commit happens when the control or its current grid is null.
        TableYciControlViewModel?.CurrentDataGrid?.CommitEdit();
    }
}
