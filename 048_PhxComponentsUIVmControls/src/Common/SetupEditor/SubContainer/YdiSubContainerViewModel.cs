/*
 * Sub-tab of the yarn carrier container that shows the project's Ydi table. Its table view model
 * is built once in the constructor from the project's TableYdiViewModel and is never replaced. Its
 * icon, DataContract and display name come from that table, and every key event, cleanup and
 * commit goes straight to it.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;
using Phx.Components.UI.VmControls.Common.Tables.Ydi;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject;
using System.Windows.Controls;
using System.Windows.Input;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.SubContainer
{
  public class YdiSubContainerViewModel : ContainerViewModelBase<YarnCarrierSubTab>
  {
    public YdiSubContainerViewModel(YarnCarrierContainerViewModel yarnCarrierContainerViewModel)
       : base(YarnCarrierSubTab.Ydi)
    {
      YarnCarrierContainerViewModel = yarnCarrierContainerViewModel;

      TableYdiControlViewModel = new TableYdiControlViewModel(YarnCarrierContainerViewModel.SetupEditorViewModel.PatternProjectDataViewModel.TableYdiViewModel);

      IconResource = TableYdiControlViewModel.TableBaseViewModel.IconResource;
      // The DataContract is fixed to the Ydi DataTable for the container's lifetime.
      DataContract = TableYdiControlViewModel.TableBaseViewModel.DataTable;
    }

    public override int SortIndex => (int)ContainerValue;

    public IPatternProjectDataViewModel PatternProjectDataViewModel => YarnCarrierContainerViewModel.SetupEditorViewModel.PatternProjectDataViewModel;

    public TableYdiControlViewModel TableYdiControlViewModel { get; }

    public YarnCarrierContainerViewModel YarnCarrierContainerViewModel { get; }

    public override IDataContract DataContract { get; }

    public override void ChangeLanguage()
    {
      // Uses the table's own DisplayName instead of a translation key.
      Name = TableYdiControlViewModel.TableBaseViewModel.DisplayName;
    }

    public override bool HandleHotKey(KeyEventArgs e)
    {
      return TableYdiControlViewModel.HandleHotKey(e);
    }

    public override void HandlePreviewKeyUp(KeyEventArgs e)
    {
      TableYdiControlViewModel.HandlePreviewKeyUp(e);
    }

    public override void HandlePreviewKeyDown(KeyEventArgs e)
    {
      TableYdiControlViewModel.HandlePreviewKeyDown(e);
    }

    public override void Cleanup()
    {
      TableYdiControlViewModel.Cleanup();
    }

    internal override void CommitTableEditBeforeClose()
    {
      // Commits the cell being edited in the table's current grid and ends edit mode; nothing
      // happens when no grid is present.
      TableYdiControlViewModel?.CurrentDataGrid?.CommitEdit(DataGridEditingUnit.Cell, true);
    }
  }
}
