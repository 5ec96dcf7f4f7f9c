/*
 * Row wrapper for one color combination item in the color combination table. It holds the row's
 * visibility flag, which the table's collection view filters on, and asks its parent table view
 * model for the sibling rows and the maximum sort index. A change of global status is reported
 * back to the parent. InitItemViewModel subscribes to the item's ItemChanged, and Cleanup
 * unsubscribes it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorCombinationRef;

namespace Phx.Components.UI.VmControls.Common.Tables.ColorCombination;

public class TableItemColorCombinationWrapperViewModel : TableItemBaseWrapperViewModel<ITableItemRefColorCombination, ITableItemColorCombinationViewModel>
{

    #region Private Fields

    private bool isVisible = true;

    #endregion


    #region Constructor

    /// <summary>
    /// Wrappers built here get their parent at once; the parameterless constructor leaves
    /// ParentViewModel null until SetParent is called.
    /// </summary>
    public TableItemColorCombinationWrapperViewModel(TableColorCombinationControlViewModel parentViewModel, ITableItemColorCombinationViewModel itemViewModel) : base(itemViewModel, true)
    {
        ParentViewModel = parentViewModel;
    }

    public TableItemColorCombinationWrapperViewModel()
    {
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Needs ParentViewModel set, since a real change is forwarded to SetItemToGlobalStatus;
    /// setting the current value is ignored.
    /// </summary>
    public override bool IsInGlobalStatus {
        get => base.IsInGlobalStatus;
        set {
            if (IsInGlobalStatus != value) {
                base.IsInGlobalStatus = value;
                ParentViewModel.SetItemToGlobalStatus(this);
            }
        }
    }

    /// <summary>
    /// Raises property change only on a real change, which lets the parent's live filtering
    /// re-check this row.
    /// </summary>
    public bool IsVisible {
        get => isVisible;
        set {
            if (IsVisible != value) {
                isVisible = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public TableColorCombinationControlViewModel ParentViewModel { get; private set; }

    public override DataColor ItemColor { get; set; }

    public override ushort SortIndex { get; set; }

    #endregion

    #region Public Methods

    public void SetParent(TableColorCombinationControlViewModel tableColorControlViewModel)
    {
        ParentViewModel = tableColorControlViewModel;
    }

    #endregion

    #region Internal Methods

    internal override void InitItemViewModel()
    {
        base.InitItemViewModel();
        ItemViewModel.ItemChanged += OnItemChanged;
    }

    #endregion

    #region Protected Methods

    protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefColorCombination, ITableItemColorCombinationViewModel>> GetInternalItems()
    {
        return ParentViewModel.InternalItems;
    }

    protected override int GetMaxSortIndex()
    {
        return ParentViewModel.GetMaxSortIndex();
    }

    #endregion

    #region Private Methods

    private void OnItemChanged(object sender, EventArgs<TableItemRefColorCombinationProperties> e)
    {
        switch (e.Argument)
        {
            case TableItemRefColorCombinationProperties.Description:
                break;
            case TableItemRefColorCombinationProperties.Rating:
                break;
            // other version: TableItemRefColorCombinationProperties.IsHidden (no such property here)
            // case TableItemRefColorCombinationProperties.IsHidden:
            //     break;
        }
    }

    /// <summary>
    /// Removes the ItemChanged handler added in InitItemViewModel after the base cleanup has run.
    /// </summary>
    public override void Cleanup()
    {
        base.Cleanup();
        ItemViewModel.ItemChanged -= OnItemChanged;
    }
    #endregion

}
