/*
 * Sub-tab of the yarn carrier container that shows a width table for the current single pattern.
 * The table view model is rebuilt from scratch each time the pattern collection reports a new
 * current single pattern, and is set to null when there is none, with a change notice either way
 * so bindings follow. The key handlers tolerate a null table, and Cleanup disposes the table and
 * detaches from the pattern collection event.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;
using Phx.Components.UI.VmControls.Common.Tables.YcWidth;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YcRef;
using System;
using System.Windows.Input;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.SubContainer
{
  public class YcWidthSubContainerViewModel : ContainerViewModelBase<YarnCarrierSubTab>
  {
    public YcWidthSubContainerViewModel(YarnCarrierContainerViewModel yarnCarrierContainerViewModel)
       : base(YarnCarrierSubTab.YcWidth)
    {
      YarnCarrierContainerViewModel = yarnCarrierContainerViewModel;

      // This sub-tab has no data contract of its own; the getter-only property stays null.
      DataContract = null;
      // The subscription keeps this object reachable from the pattern collection until Cleanup
      // removes it.
      YarnCarrierContainerViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternChanged += OnCurrentSinglePatternChanged;

      UpdateTable();
    }

    public override int SortIndex => (int)ContainerValue;

    [CanBeNull]
    public TableYcWidthControlViewModel TableYcWidthControlViewModel { get; set; }

    public YarnCarrierContainerViewModel YarnCarrierContainerViewModel { get; }

    public override IDataContract DataContract { get; }

    public override void ChangeLanguage()
    {
      Name = Translation["SetupData_YarnCarrierContainer_YcWidth"].ToString();
    }

    public override bool HandleHotKey(KeyEventArgs e)
    {
      // Returns false, meaning not handled, while no table exists.
      return TableYcWidthControlViewModel != null && TableYcWidthControlViewModel.HandleHotKey(e);
    }

    public override void HandlePreviewKeyUp(KeyEventArgs e)
    {
      TableYcWidthControlViewModel?.HandlePreviewKeyUp(e);
    }

    public override void HandlePreviewKeyDown(KeyEventArgs e)
    {
      TableYcWidthControlViewModel?.HandlePreviewKeyDown(e);
    }

    public override void Cleanup()
    {
      if (TableYcWidthControlViewModel != null)
      {
        TableYcWidthControlViewModel.Cleanup();
        TableYcWidthControlViewModel = null;
      }

      // Must run so the pattern collection stops calling UpdateTable on a cleaned-up
      // sub-container.
      YarnCarrierContainerViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternChanged -= OnCurrentSinglePatternChanged;
    }

    internal override void CommitTableEditBeforeClose()
    {
    }

    private void OnCurrentSinglePatternChanged(object sender, EventArgs<ISinglePatternDataViewModel> e)
    {
      UpdateTable();
    }

    private void UpdateTable()
    {
      // The previous table is cleaned up before it is replaced, so at most one table view model
      // per sub-container is live.
      if (TableYcWidthControlViewModel != null)
      {
        TableYcWidthControlViewModel.Cleanup();
        TableYcWidthControlViewModel = null;
      }

      if (YarnCarrierContainerViewModel.SetupEditorViewModel.CurrentSinglePatternDataViewModel == null)
      {
        OnPropertyChanged(() => TableYcWidthControlViewModel); // Table -> null
        return;
      }

      var orderDataViewModel = YarnCarrierContainerViewModel.SetupEditorViewModel.CurrentSinglePatternDataViewModel.OrderDataViewModel;

      // Built from the project data and the Yc table of the current pattern's order.
      TableYcWidthControlViewModel = new TableYcWidthControlViewModel(YarnCarrierContainerViewModel.SetupEditorViewModel.PatternProjectDataViewModel, orderDataViewModel.TableYcViewModel);

      OnPropertyChanged(() => TableYcWidthControlViewModel); // Table switch
    }
  }
}
