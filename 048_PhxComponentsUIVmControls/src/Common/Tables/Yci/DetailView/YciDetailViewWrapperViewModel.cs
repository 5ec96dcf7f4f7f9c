using System;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef;

namespace Phx.Components.UI.VmControls.Common.Tables.Yci.DetailView;

/// <summary>
/// Wraps one yarn-carrier value for the detail view and listens to its changes until Cleanup is
/// called.
/// </summary>
public class YciDetailViewWrapperViewModel : BindingBase, ICleanup
{
    public YciDetailViewWrapperViewModel(YciDetailViewControlViewModel parentViewModel, ITableItemNodeYciYarnCarrierValueViewModel itemViewModel)
    {
        ParentViewModel = parentViewModel;
        ItemViewModel = itemViewModel;
        ItemViewModel.ValueChanged += OnValueChanged;
    }
    
    public ITableItemNodeYciYarnCarrierValueViewModel ItemViewModel { get; }
    public YciDetailViewControlViewModel ParentViewModel { get; }

    /// <summary>
    /// Only feeder items may hold a null value.
    /// </summary>
    public bool CanBeNull => false /* other version: ItemViewModel.TableItemNodeYciViewModel.TableItemYciViewModel.ItemType == TableItemYciType.Feeder */;
    /// <summary>
    /// A null value in a single pattern item is allowed only for a sub node whose item key is 100
    /// or higher, for example key 100 but not key 99.
    /// </summary>
    public bool CanBeNullInSinglePatternItem => ItemViewModel.TableItemNodeYciViewModel.IsSubNode && ItemViewModel.TableItemNodeYciViewModel.TableItemYciViewModel.Key.Key >= 100;

    /// <summary>
    /// Unsubscribes from the item view model so it stops holding a reference to this wrapper.
    /// </summary>
    public void Cleanup()
    {
        ItemViewModel.ValueChanged -= OnValueChanged;
    }

    /// <summary>
    /// Every listed property currently ends in an empty case, so no change causes any action here.
    /// </summary>
    private void OnValueChanged(object? sender, EventArgs<YciYarnCarrierValueProperties> e)
    {
        var property = e.Argument;
        switch (property)
        {
            // case YciYarnCarrierValueProperties.WinderFeed: (other version)
            //     break;
            // case YciYarnCarrierValueProperties.TenMeterSpiralFeed: (other version)
            //     break;
            // case YciYarnCarrierValueProperties.HundredMetersSpiralFeed: (other version)
            //     break;
            // case YciYarnCarrierValueProperties.SpiralFeedOn: (other version)
            //     break;
            // case YciYarnCarrierValueProperties.SpiralFeedOff: (other version)
            //     break;

            // case YciYarnCarrierValueProperties.ColumnNumberWhenLarge: (other version)
            //     break;
            // case YciYarnCarrierValueProperties.ColumnNumberWhenSmall: (other version)
            //     break;
            // case YciYarnCarrierValueProperties.IsScratchGarnVisible: (other version)
            //     break;
            // case YciYarnCarrierValueProperties.NotifyWhenYcEndReached: (other version)
            //     break;
            // case YciYarnCarrierValueProperties.NotifyWhenOneContactThread: (other version)
            //     break;
            // case YciYarnCarrierValueProperties.NotifyWhenTwoContactThreads: (other version)
            //     break;
        }
    }
}
