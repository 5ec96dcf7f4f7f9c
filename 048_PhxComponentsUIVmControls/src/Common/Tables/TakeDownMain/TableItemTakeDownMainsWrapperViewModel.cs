using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef;
using Phx.Components.ViewModelFactory.StaticRepositories.BeltActionType;
using Phx.Components.ViewModelFactory.StaticRepositories.WMNType;

namespace Phx.Components.UI.VmControls.Common.Tables.TakeDownMain;

/// <summary>
/// Row wrapper for one take-down entry: the main row of an entry or one row per single-pattern
/// node. The belt action of the row's node decides which stored value the belt value column shows,
/// how it is validated and whether it can be edited.
/// </summary>
public class TableItemTakeDownMainsWrapperViewModel :
    TableItemBaseWrapperViewModel<
        ITableItemRefTakeDownMain,
        ITableItemTakeDownMainViewModel,
        ITableItemRefNodeTakeDownMain,
        ITableItemNodeTakeDownMainViewModel>
{
    public TableItemTakeDownMainsWrapperViewModel(
        TableTakeDownMainControlViewModel parentViewModel,
        ITableItemTakeDownMainViewModel itemViewModel) :
        base(itemViewModel, WrapperType.MainItem, true)
    {
        ParentViewModel = parentViewModel;
        CurrentNodeViewModel = ItemViewModel.MainNodeViewModel;
    }

    public TableItemTakeDownMainsWrapperViewModel(
        TableTakeDownMainControlViewModel parentViewModel,
        ITableItemTakeDownMainViewModel itemViewModel,
        ITableItemNodeTakeDownMainViewModel singlePatternNode) :
        base(itemViewModel, WrapperType.SinglePatternItem, true)
    {
        ParentViewModel = parentViewModel;
        CurrentNodeViewModel = singlePatternNode;
    }

    #region Properties

    public TableTakeDownMainControlViewModel ParentViewModel { get; private set; }

    /// <summary>
    /// Switching back to a direct value is blocked while the entry is used in a Sintral function.
    /// </summary>
    public override bool CanChangeToDirectValue =>
        ItemViewModel.ItemType == TableItemTakeDownMainType.Index && !ItemViewModel.IsUsedInSintralFunction;

    public override bool CanChangeToIndexValue =>
        ItemViewModel.ItemType == TableItemTakeDownMainType.Direct;

    public override bool CanDrag
    {
        get
        {
            if (!IsMainItem)
            {
                return false;
            }

            // Where firmware and own entries are shown together or only own ones, firmware entries
            // stay fixed (as in the other tables); the firmware view sorts them among themselves.
            if (ParentViewModel.ActiveTableFilter is TableFilter.Used or TableFilter.Own && ItemViewModel.IsFirmware)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Only main rows accept drops, so single-pattern rows never become targets.
    /// </summary>
    public override bool CanDrop => IsMainItem;

    public override bool IsInGlobalStatus
    {
        get => base.IsInGlobalStatus;
        set
        {
            if (IsInGlobalStatus == value)
            {
                return;
            }

            base.IsInGlobalStatus = value;
            ParentViewModel.SetItemToGlobalStatus(this);
        }
    }

    /// <summary>
    /// The kinds of take-down the WMN column offers.
    /// </summary>
    public IEnumerable<IWmnTypeItemViewModel> WmnTypes => Phx.Components.ViewModelFactory.ViewModel.Factory.GetWmnTypeViewModel().Items;

    /// <summary>
    /// The belt actions the belt action column offers.
    /// </summary>
    public IEnumerable<IBeltActionTypeItemViewModel> BeltTypes => Phx.Components.ViewModelFactory.ViewModel.Factory.GetBeltActionTypeViewModel().Items;

    /// <summary>
    /// The belt value of the node's belt action: the belt value for Wb, the relieve value for
    /// WbRelieve, none for any other action. Setting a value writes it to the stored value of the
    /// current action; an empty value is ignored.
    /// </summary>
    public double? BeltValue
    {
        get => CurrentNodeViewModel?.BeltAction switch
        {
            BeltActionType.Wb => CurrentNodeViewModel.BeltWbValue,
            BeltActionType.WbRelieve => (double?)CurrentNodeViewModel.BeltRelieveValue,
            _ => null
        };
        set
        {
            if (!value.HasValue || Equals(BeltValue, value))
            {
                return;
            }

            switch (CurrentNodeViewModel.BeltAction)
            {
                case BeltActionType.Wb:
                    CurrentNodeViewModel.BeltWbValue = value.Value;
                    break;
                case BeltActionType.WbRelieve:
                    // The relieve value is a whole number; the range rule keeps it within a byte.
                    CurrentNodeViewModel.BeltRelieveValue = (byte)value.Value;
                    break;
            }
        }
    }

    /// <summary>
    /// The belt value can be edited only for an action that has a value.
    /// </summary>
    public bool IsBeltValueEnable => CurrentNodeViewModel?.BeltAction is BeltActionType.Wb or BeltActionType.WbRelieve;

    /// <summary>
    /// The range of the node's belt action; a Wb value has at most one decimal place. A new
    /// validator is built on every read, so the view reads it again after the action changes.
    /// </summary>
    public Validator BeltValueValidation
    {
        get
        {
            var validator = new Validator();
            var rangeRule = new RangeRule();
            switch (CurrentNodeViewModel?.BeltAction)
            {
                case BeltActionType.Wb:
                    rangeRule.Minimum = CurrentNodeViewModel.ValueRangeMinimumBeltValue_Wb;
                    rangeRule.Maximum = CurrentNodeViewModel.ValueRangeMaximumBeltValue_Wb;
                    validator.AddRule(new DecimalPlacesRule { DecimalPlaces = 1 });
                    break;
                case BeltActionType.WbRelieve:
                    rangeRule.Minimum = CurrentNodeViewModel.ValueRangeMinimumBeltValue_WbRelieve;
                    rangeRule.Maximum = CurrentNodeViewModel.ValueRangeMaximumBeltValue_WbRelieve;
                    break;
            }

            validator.AddRule(rangeRule);
            return validator;
        }
    }

    /// <summary>
    /// Zero (no turn back) or a value within the turn-back range.
    /// </summary>
    public Validator TurnBackValidation
    {
        get
        {
            var validator = new Validator();
            var range = new MultiRangeRule();
            range.Ranges.Add(new BasicControls.Validation.Range(0, 0));
            range.Ranges.Add(new BasicControls.Validation.Range(ValueRanges.Table_TakeDownMain_WmTurnBack_MinValue, ValueRanges.Table_TakeDownMain_WmTurnBack_MaxValue));
            validator.AddRule(range);
            return validator;
        }
    }

    #endregion

    public override bool CanDropItem(IDataGridDragDropItem dataGridDragDropItem)
    {
        // Firmware and non-firmware rows must not be mixed by a drop.
        if (dataGridDragDropItem is TableItemTakeDownMainsWrapperViewModel item)
        {
            return ItemViewModel.IsFirmware == item.ItemViewModel.IsFirmware;
        }

        return true;
    }

    #region Public Methods

    public override void ChangeToDirectValue()
    {
        ItemViewModel.ItemType = TableItemTakeDownMainType.Direct;
    }

    public override void ChangeToIndexValue()
    {
        ItemViewModel.ItemType = TableItemTakeDownMainType.Index;
    }

    /// <summary>
    /// Also resets the current node to the main node, so this is meant for main-item wrappers.
    /// </summary>
    public void SetParent(TableTakeDownMainControlViewModel tableTakeDownMainControlViewModel)
    {
        ParentViewModel = tableTakeDownMainControlViewModel;
        CurrentNodeViewModel = ItemViewModel.MainNodeViewModel;
    }

    #endregion

    #region Methods

    internal override void InitItemViewModel()
    {
        base.InitItemViewModel();
        ItemViewModel.ItemChanged += OnItemChanged;
    }

    public override void Cleanup()
    {
        base.Cleanup();
        ItemViewModel.ItemChanged -= OnItemChanged;
        if (CurrentNodeViewModel != null)
        {
            CurrentNodeViewModel.NodeChanged -= OnNodeChanged;
        }
    }

    /// <summary>
    /// The belt columns follow the node the row shows.
    /// </summary>
    internal override void OnCurrentNodeViewModelChanged(ITableItemNodeTakeDownMainViewModel oldValue, ITableItemNodeTakeDownMainViewModel newValue)
    {
        if (oldValue != null)
        {
            oldValue.NodeChanged -= OnNodeChanged;
        }

        if (newValue != null)
        {
            newValue.NodeChanged += OnNodeChanged;
        }
    }

    #endregion

    #region Implementation of the row list

    protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefTakeDownMain,
        ITableItemTakeDownMainViewModel,
        ITableItemRefNodeTakeDownMain,
        ITableItemNodeTakeDownMainViewModel>> GetInternalItems()
    {
        return ParentViewModel.InternalItems;
    }

    protected override int GetMaxSortIndex()
    {
        return ParentViewModel.GetMaxSortIndex();
    }

    protected override void OnAddSinglePatternItems(IList<ITableItemNodeTakeDownMainViewModel> newItems)
    {
        ParentViewModel.CreateAndAddSinglePatternItems(this, newItems.ToList());
    }

    protected override IEnumerable<TableItemBaseWrapperViewModel<
        ITableItemRefTakeDownMain,
        ITableItemTakeDownMainViewModel,
        ITableItemRefNodeTakeDownMain,
        ITableItemNodeTakeDownMainViewModel>> OnRemoveSinglePatternItems(IList<ITableItemNodeTakeDownMainViewModel> oldItems)
    {
        return ParentViewModel.OnRemoveSinglePatternItems(oldItems.ToList());
    }

    protected override void ReorderItems(int newSortIndex)
    {
        ParentViewModel.ReorderItems(this, newSortIndex);
    }

    #endregion

    #region Events

    private void OnItemChanged(object sender, EventArgs<TableItemRefTakeDownMainProperties> e)
    {
        switch (e.Argument)
        {
            case TableItemRefTakeDownMainProperties.ItemColor:
                OnPropertyChanged(() => ItemColor);
                break;
            // All three sort index columns show the same value.
            case TableItemRefTakeDownMainProperties.SortIndex:
                OnPropertyChanged(() => SortIndex);
                OnPropertyChanged(() => SortIndexForWorkWithGroup);
                OnPropertyChanged(() => SortIndexForWorkWithOrder);
                break;
            case TableItemRefTakeDownMainProperties.IsUsedInSintralFunction:
                OnPropertyChanged(() => IsNotUsedInSintralFunction);
                OnPropertyChanged(() => CanChangeToDirectValue);
                break;
            case TableItemRefTakeDownMainProperties.ItemType:
                OnPropertyChanged(() => CanChangeToDirectValue);
                OnPropertyChanged(() => CanChangeToIndexValue);
                break;
        }
    }

    private void OnNodeChanged(object sender, EventArgs<TableItemRefNodeTakeDownMainProperties> e)
    {
        switch (e.Argument)
        {
            // A new action changes which value is shown, its validator and whether it is enabled.
            case TableItemRefNodeTakeDownMainProperties.BeltAction:
                OnPropertyChanged(() => BeltValue);
                OnPropertyChanged(() => BeltValueValidation);
                OnPropertyChanged(() => IsBeltValueEnable);
                break;
            case TableItemRefNodeTakeDownMainProperties.BeltWbValue:
            case TableItemRefNodeTakeDownMainProperties.BeltRelieveValue:
                OnPropertyChanged(() => BeltValue);
                break;
        }
    }

    #endregion
}
