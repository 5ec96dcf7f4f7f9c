using System;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YcliRef;

namespace Phx.Components.UI.VmControls.Common.Tables.Ycli.DetailView
{
  public class YcliDetailViewWrapperViewModel : BindingBase, ICleanup
  {
    #region Constructors

    /// <summary>
    /// Subscribes to the item's ValueChanged, so Cleanup must be called to detach this wrapper from
    /// the item view model.
    /// </summary>
    public YcliDetailViewWrapperViewModel(YcliDetailViewControlViewModel parentViewModel, ITableItemNodeYcliYarnCarrierValueViewModel itemViewModel)
    {
      ParentViewModel = parentViewModel;
      ItemViewModel = itemViewModel;
      ItemViewModel.ValueChanged += OnValueChanged;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Only index-value items accept a null carrier value.
    /// </summary>
    public bool CanBeNull => ItemViewModel.TableItemNodeYcliViewModel.TableItemYcliViewModel.ItemType == TableItemYcliType.IndexValue;

    /// <summary>
    /// A single-pattern sub node may be null only when its item key is 100 or more; keys below 100
    /// give false.
    /// </summary>
    public bool CanBeNullInSinglePatternItem => ItemViewModel.TableItemNodeYcliViewModel.IsSubNode && !(ItemViewModel.TableItemNodeYcliViewModel.TableItemYcliViewModel.Key.Key < 100);

    public ITableItemNodeYcliYarnCarrierValueViewModel  ItemViewModel { get; }

    public YcliDetailViewControlViewModel ParentViewModel { get; }

    #endregion
    #region Methods

    public void Cleanup()
    {
      ItemViewModel.ValueChanged -= OnValueChanged;
    }

    /// <summary>
    /// Every listed property is handled as a no-op; the handler raises no property notifications.
    /// </summary>
    private void OnValueChanged(object sender, EventArgs<YcliYarnCarrierValueProperties> e)
    {
      switch (e.Argument)
      {
        // case YcliYarnCarrierValueProperties.All: (other version)
        //   break;
        // case YcliYarnCarrierValueProperties.ActiveConstant: (other version)
        //   break;
        // case YcliYarnCarrierValueProperties.InLong: (other version)
        //   break;
        // case YcliYarnCarrierValueProperties.OutLong: (other version)
        //   break;
        // case YcliYarnCarrierValueProperties.LayValue: (other version)
        //   break;
        // case YcliYarnCarrierValueProperties.TubeFeeder: (other version)
        //   break;
        // case YcliYarnCarrierValueProperties.MaschineTableId: (other version)
        //   break;
        // case YcliYarnCarrierValueProperties.TensionType: (other version)
        //   break;
        // case YcliYarnCarrierValueProperties.InLat: (other version)
        //   break;
      }
    }

    #endregion
  }
}
