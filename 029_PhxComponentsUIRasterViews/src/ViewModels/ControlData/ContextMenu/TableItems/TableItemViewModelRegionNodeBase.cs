/*
 * Holds a table item and a region key, and leaves it to subclasses to decide which node view model
 * is the main one and which belongs to the region. From those two it derives HasRegionNode.
 * Whenever the key changes, it also tells bindings to re-read RegionNodeViewModel and
 * HasRegionNode, because subclasses compute these on each read rather than storing them.
 */
using System;
using System.ComponentModel;
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.TableItems;

internal abstract class TableItemViewModelRegionNodeBase<TTableItemVm, TRegionNodeVm> : BindingBase,
    ITableItemViewModelRegionNode
    where TTableItemVm : ITableItemRefBaseViewModel
    where TRegionNodeVm : IRepositoryBindingBase
{
    protected TableItemViewModelRegionNodeBase(TTableItemVm tableItemViewModel, Key16 regionNodeKey)
    {
        // Assigned through the property setter, so its change check and notifications apply here
        // too.
        RegionNodeKey = regionNodeKey;
        TableItemViewModel = tableItemViewModel;
    }

    #region Interface implementations of ITableItemViewModelRegionNode

    /// <inheritdoc />
    public bool HasRegionNode => !RegionNodeViewModel.Equals(MainNodeViewModel);

    public abstract TRegionNodeVm MainNodeViewModel { get; }

    public TTableItemVm SpecificTableItemViewModel => (TTableItemVm)TableItemViewModel;

    [Obsolete("Don't use it.")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void ChangeLanguage()
    {
    }

    #endregion

    #region AutoProperties of TableItemViewModelRegionNodeBase

    private Key16 regionNodeKey;

    /// <inheritdoc />
    public Key16 RegionNodeKey
    {
        get => regionNodeKey;
        set
        {
            // Only Key is compared, so a value with an equal Key is ignored even if it differs in
            // other respects.
            if (regionNodeKey.Key != value.Key)
            {
                regionNodeKey = value;
                OnAutoPropertyChanged();
                OnPropertyChanged(() => RegionNodeViewModel);
                OnPropertyChanged(() => HasRegionNode);
            }
        }
    }

    #endregion

    #region Properties of TableItemViewModelRegionNodeBase

    public abstract TRegionNodeVm RegionNodeViewModel { get; }

    /// <inheritdoc />
    public TTableItemVm TableItemViewModel { get; }

    /// <summary>
    /// The explicit implementation exposes the same object under the base interface type.
    /// </summary>
    ITableItemRefBaseViewModel ITableItemViewModelRegionNode.TableItemViewModel => TableItemViewModel;

    #endregion
}
