/*
 * Shows the Ycli sub-tab of the yarn carrier container by wrapping a Ycli table control view
 * model. The constructor gets TableYcliViewModel from the pattern project data through the
 * parent's setup editor, wraps it, and copies the icon and data table from the control's
 * TableBaseViewModel. The tab name is taken from that table's display name on each language
 * change. Key events and cleanup go straight to the control, and only the final commit is
 * null-guarded.
 */
using System.Windows.Input;
using Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;
using Phx.Components.UI.VmControls.Common.Tables.Ycli;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.Data.PatternData;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.SubContainer;

public class YcliSubContainerViewModel : ContainerViewModelBase<YarnCarrierSubTab>
{
    /// <summary>
    /// No null checks guard the chain from the parent to TableYcliViewModel, so every link must be
    /// set before this runs.
    /// </summary>
    public YcliSubContainerViewModel(YarnCarrierContainerViewModel yarnCarrierContainerViewModel) : base(YarnCarrierSubTab.Ycli)
    {
        YarnCarrierContainerViewModel = yarnCarrierContainerViewModel;
        TableYcliControlViewModel = new TableYcliControlViewModel(YarnCarrierContainerViewModel.SetupEditorViewModel.PatternProjectDataViewModel.TableYcliViewModel);
        IconResource = TableYcliControlViewModel.TableBaseViewModel.IconResource;
        DataContract = TableYcliControlViewModel.TableBaseViewModel.DataTable;
    }

    /// <summary>
    /// The numeric value of YarnCarrierSubTab.Ycli sets where this tab sorts among the carrier
    /// sub-tabs.
    /// </summary>
    public override int SortIndex => (int)ContainerValue;

    public TableYcliControlViewModel TableYcliControlViewModel { get; }

    public YarnCarrierContainerViewModel YarnCarrierContainerViewModel { get; }

    public override IDataContract DataContract { get; }

    public override void ChangeLanguage()
    {
        // The name is read from the table on each call, so it tracks the table's display name
        // after a language change.
        Name = TableYcliControlViewModel.TableBaseViewModel.DisplayName;
    }

    public override bool HandleHotKey(KeyEventArgs e)
    {
        return TableYcliControlViewModel.HandleHotKey(e);
    }

    public override void HandlePreviewKeyUp(KeyEventArgs e)
    {
        TableYcliControlViewModel.HandlePreviewKeyUp(e);
    }

    public override void HandlePreviewKeyDown(KeyEventArgs e)
    {
        TableYcliControlViewModel.HandlePreviewKeyDown(e);
    }

    public override void Cleanup()
    {
        TableYcliControlViewModel.Cleanup();
    }

    internal override void CommitTableEditBeforeClose()
    {
        // A missing control or a missing current grid skips the commit.
        TableYcliControlViewModel?.CurrentDataGrid?.CommitEdit();
    }
}
