/*
 * Sub-tab of the yarn carrier container that shows the project's Ypi table. The table view model
 * is created once from the project's TableYpiViewModel and then supplies the icon, the fixed
 * DataContract and the display name, while key events, cleanup and the commit before close are
 * forwarded to it unchanged.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;
using Phx.Components.UI.VmControls.Common.Tables.Ypi;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject;
using System.Windows.Controls;
using System.Windows.Input;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.SubContainer
{
  public class YpiSubContainerViewModel : ContainerViewModelBase<YarnCarrierSubTab>
  {
    public YpiSubContainerViewModel(YarnCarrierContainerViewModel yarnCarrierContainerViewModel)
       : base(YarnCarrierSubTab.Ypi)
    {
      YarnCarrierContainerViewModel = yarnCarrierContainerViewModel;

      TableYpiControlViewModel = new TableYpiControlViewModel(YarnCarrierContainerViewModel.SetupEditorViewModel.PatternProjectDataViewModel.TableYpiViewModel);

      IconResource = TableYpiControlViewModel.TableBaseViewModel.IconResource;
      DataContract = TableYpiControlViewModel.TableBaseViewModel.DataTable;
    }

    public override int SortIndex => (int)ContainerValue;

    public TableYpiControlViewModel TableYpiControlViewModel { get; }

    public YarnCarrierContainerViewModel YarnCarrierContainerViewModel { get; }

    public override IDataContract DataContract { get; }

    public override void ChangeLanguage()
    {
      // Uses the table's DisplayName rather than a translation key.
      Name = TableYpiControlViewModel.TableBaseViewModel.DisplayName;
    }

    public override bool HandleHotKey(KeyEventArgs e)
    {
      return TableYpiControlViewModel.HandleHotKey(e);
    }

    public override void HandlePreviewKeyUp(KeyEventArgs e)
    {
      TableYpiControlViewModel.HandlePreviewKeyUp(e);
    }

    public override void HandlePreviewKeyDown(KeyEventArgs e)
    {
      TableYpiControlViewModel.HandlePreviewKeyDown(e);
    }

    public override void Cleanup()
    {
      TableYpiControlViewModel.Cleanup();
    }

    internal override void CommitTableEditBeforeClose()
    {
      // Commits the current cell and leaves edit mode, skipping the call when the table has no
      // current grid.
      TableYpiControlViewModel?.CurrentDataGrid?.CommitEdit(DataGridEditingUnit.Cell, true);
    }
  }
}
