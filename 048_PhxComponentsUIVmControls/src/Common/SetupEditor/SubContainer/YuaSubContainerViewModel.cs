/*
 * Sub-tab of the yarn carrier container that shows a TableYcControlViewModel for the current
 * single pattern's order. Without a pattern collection the constructor returns early, so no event
 * is subscribed and the table stays null. Otherwise the table is rebuilt on every change of
 * current single pattern. The handlers treat a null table as nothing to do, and Cleanup disposes
 * the table and unsubscribes only when a collection exists.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;
using Phx.Components.UI.VmControls.Common.Tables.Yc;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.SubContainer
{
  public class YuaSubContainerViewModel : ContainerViewModelBase<YarnCarrierSubTab>
  {
    public YuaSubContainerViewModel(YarnCarrierContainerViewModel yarnCarrierContainerViewModel)
       : base(YarnCarrierSubTab.Yua)
    {
      YarnCarrierContainerViewModel = yarnCarrierContainerViewModel;

      DataContract = null;
      // Stored so that Cleanup detaches from the same instance it subscribed to.
      PatternCollectionViewModel = YarnCarrierContainerViewModel.PatternProjectDataViewModel.PatternCollectionViewModel;

      // A null collection leaves this sub-tab empty, with no table and no subscription.
      if (PatternCollectionViewModel == null)
      {
        return;
      }
      PatternCollectionViewModel.CurrentSinglePatternChanged += OnCurrentSinglePatternChanged;

      UpdateTable();
    }

    public IPatternCollectionViewModel PatternCollectionViewModel { get; }

    public TableYcControlViewModel TableYcControlViewModel { get; private set; }

    public override int SortIndex => (int)ContainerValue;

    public YarnCarrierContainerViewModel YarnCarrierContainerViewModel { get; }

    public override IDataContract DataContract { get; }

    public override void ChangeLanguage()
    {
      Name = Translation["SetupData_YarnCarrierContainer_Yua"].ToString();
    }

    public override bool HandleHotKey(KeyEventArgs e)
    {
      // False while no table exists, so the hotkey counts as not handled.
      return TableYcControlViewModel != null && TableYcControlViewModel.HandleHotKey(e);
    }

    public override void HandlePreviewKeyUp(KeyEventArgs e)
    {
      TableYcControlViewModel?.HandlePreviewKeyUp(e);
    }

    public override void HandlePreviewKeyDown(KeyEventArgs e)
    {
      TableYcControlViewModel?.HandlePreviewKeyDown(e);
    }

    public override void Cleanup()
    {
      if (TableYcControlViewModel != null)
      {
        TableYcControlViewModel.Cleanup();
        TableYcControlViewModel = null;
      }
      // Matches the constructor's null check, since no handler was attached when the collection
      // was null.
      if (PatternCollectionViewModel != null)
      {
        PatternCollectionViewModel.CurrentSinglePatternChanged -= OnCurrentSinglePatternChanged;
      }
    }

    internal override void CommitTableEditBeforeClose()
    {
      // Commits the current cell in the table's grid; does nothing when the table or its grid is
      // null.
      TableYcControlViewModel?.CurrentDataGrid?.CommitEdit(DataGridEditingUnit.Cell, true);
    }

    private void OnCurrentSinglePatternChanged(object sender, EventArgs<ISinglePatternDataViewModel> e)
    {
      UpdateTable();
    }

    private void UpdateTable()
    {
      // The old table is cleaned up first, so only one table view model stays live.
      if (TableYcControlViewModel != null)
      {
        TableYcControlViewModel.Cleanup();
        TableYcControlViewModel = null;
      }

      if (YarnCarrierContainerViewModel.SetupEditorViewModel.CurrentSinglePatternDataViewModel == null)
      {
        OnPropertyChanged(() => TableYcControlViewModel); // Table -> null
        return;
      }

      var orderDataViewModel = YarnCarrierContainerViewModel.SetupEditorViewModel.CurrentSinglePatternDataViewModel.OrderDataViewModel;

      // Unlike the width sub-tab, this table receives the whole order view model together with the
      // project data.
      TableYcControlViewModel = new TableYcControlViewModel(YarnCarrierContainerViewModel.PatternProjectDataViewModel, orderDataViewModel);
      OnPropertyChanged(() => TableYcControlViewModel); // Table switch
    }
  }

}
