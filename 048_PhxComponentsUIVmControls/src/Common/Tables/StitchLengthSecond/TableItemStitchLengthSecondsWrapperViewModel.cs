using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Common.Tables.StitchLength;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthSecondRef;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Phx.Components.UI.VmControls.Common.Tables.StitchLengthSecond;

/// <summary>
/// Holds a table item object and provides all the data and functionality for a item in <c>TableStitchLengthSecondControl</c>
/// </summary>
public class TableItemStitchLengthSecondsWrapperViewModel : TableItemBaseWrapperViewModel<ITableItemRefStitchLengthSecond, ITableItemStitchLengthSecondViewModel, ITableItemRefNodeStitchLengthSecond, ITableItemNodeStitchLengthSecondViewModel>
{
    #region Constructors

    public TableItemStitchLengthSecondsWrapperViewModel(TableStitchLengthSecondControlViewModel parentViewModel, ITableItemStitchLengthSecondViewModel itemViewModel)
        : base(itemViewModel, WrapperType.MainItem, true)
    {
        ParentViewModel = parentViewModel;
        // A main item always shows the item's main node; the single pattern constructor shows the
        // node passed in.
        CurrentNodeViewModel = ItemViewModel.MainNodeViewModel;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="TableItemStitchLengthSecondsWrapperViewModel" /> class.
    /// </summary>
    /// <param name="parentViewModel">The parent view model.</param>
    /// <param name="itemViewModel">The item view model.</param>
    /// <param name="singlePatternNode">The single pattern node.</param>
    public TableItemStitchLengthSecondsWrapperViewModel(TableStitchLengthSecondControlViewModel parentViewModel, ITableItemStitchLengthSecondViewModel itemViewModel, ITableItemNodeStitchLengthSecondViewModel singlePatternNode)
        : base(itemViewModel, WrapperType.SinglePatternItem, true)
    {
        ParentViewModel = parentViewModel;
        CurrentNodeViewModel = singlePatternNode;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="TableItemStitchLengthSecondsWrapperViewModel"/> class.
    /// </summary>
    public TableItemStitchLengthSecondsWrapperViewModel()
    {

    }

    /// <summary>
    /// Direct value rows get a translated tooltip; all other types show none.
    /// </summary>
    public string IndexToolTip => ItemViewModel.ItemType == TableItemStitchLengthSecondType.DirectValue ? Translation["Table_DirectValue"].ToString() : string.Empty;

    #endregion Constructors

    #region Properties

    /// <summary>
    /// Gets a value indicating whether this instance can be dragged and the context menu is possible.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance can be dragged; otherwise, <c>false</c>.
    /// </value>
    public override bool CanDrag => IsMainItem && ((ParentViewModel.ActiveTableFilter != TableFilter.Order && ParentViewModel.ActiveTableFilter != TableFilter.Group) || !ItemViewModel.IsFirmware) && ((ItemViewModel.ItemType == TableItemStitchLengthSecondType.DirectValue) || (ItemViewModel.ItemType == TableItemStitchLengthSecondType.IndexValue));

    public override bool CanDrop => IsMainItem && ((ItemViewModel.ItemType == TableItemStitchLengthSecondType.DirectValue) || (ItemViewModel.ItemType == TableItemStitchLengthSecondType.IndexValue));

    /// <summary>
    /// A value used in a Sintral function has to keep its index, so it cannot become a direct
    /// value.
    /// </summary>
    public override bool CanChangeToDirectValue => ItemViewModel.ItemType == TableItemStitchLengthSecondType.IndexValue && !ItemViewModel.IsUsedInSintralFunction;

    public override bool CanChangeToIndexValue => ItemViewModel.ItemType == TableItemStitchLengthSecondType.DirectValue;
    /// <summary>
    /// An NpsIndex of 0 means no index, which locks the value and the index for editing.
    /// </summary>
    public bool CanEditNpsIndex => !ItemViewModel.IsUsedInSintralFunction && ItemViewModel.NpsIndex != 0;
    public bool CanEditValue => ItemViewModel.NpsIndex != 0;

    /// <summary>
    /// Gets the parent view model.
    /// </summary>
    public TableStitchLengthSecondControlViewModel ParentViewModel { get; private set; }

    /// <summary>
    /// Function to change type to constant.
    /// </summary>
    public override void ChangeToDirectValue()
    {
        ItemViewModel.ItemType = TableItemStitchLengthSecondType.DirectValue;
    }

    /// <summary>
    /// Function to change type to memory.
    /// </summary>
    public override void ChangeToIndexValue()
    {
        ItemViewModel.ItemType = TableItemStitchLengthSecondType.IndexValue;
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is in global status.
    /// </summary>
    public override bool IsInGlobalStatus
    {
        get => base.IsInGlobalStatus;
        set
        {
            // The parent is notified only on a real change, which avoids loops when the parent
            // writes the flag back.
            if (IsInGlobalStatus != value)
            {
                base.IsInGlobalStatus = value;
                ParentViewModel.SetItemToGlobalStatus(this);
            }
        }
    }

    public override bool IsInGlobalStatusFront
    {
        get => base.IsInGlobalStatusFront;

        set
        {
            if (IsInGlobalStatusFront != value)
            {
                base.IsInGlobalStatusFront = value;
                // Without Control held, front and rear act as exclusive choices; holding Control
                // lets both be set.
                if (Keyboard.Modifiers != ModifierKeys.Control)
                {
                    // The base setter is used so clearing rear does not notify the parent a second
                    // time.
                    base.IsInGlobalStatusRear = false;
                }

                ParentViewModel.SetItemToGlobalStatus(this);
            }
        }
    }

    public override bool IsInGlobalStatusRear
    {
        get => base.IsInGlobalStatusRear;

        set
        {
            if (IsInGlobalStatusRear != value)
            {
                base.IsInGlobalStatusRear = value;
                if (Keyboard.Modifiers != ModifierKeys.Control)
                {
                    // The base setter is used so clearing front does not notify the parent a
                    // second time.
                    base.IsInGlobalStatusFront = false;
                }

                ParentViewModel.SetItemToGlobalStatus(this);
            }
        }
    }

    public ushort? NpsIndex
    {
        // 0 is shown as null, so an empty cell means no index.
        get => ItemViewModel.NpsIndex == 0 ? null : ItemViewModel.NpsIndex;
        set
        {
            var orgValue = NpsIndex;
            // Unchanged values are not written back, so no spurious item change events fire.
            if (orgValue == value)
            {
                return;
            }

            ItemViewModel.NpsIndex = value;
        }
    }

    public System.Windows.Media.Brush NpsBrush => ImageLibrary.LoadDrawingBrush("NeedleActionTuck", false);

    #endregion Properties

    #region Methods

    /// <summary>
    /// Examine whether <paramref name="dataGridDragDropItem" /> can be dropped on this control.
    /// </summary>
    /// <param name="dataGridDragDropItem">A drag item.</param>
    /// <returns></returns>
    public override bool CanDropItem(IDataGridDragDropItem dataGridDragDropItem)
    {
        // Firmware and non-firmware rows may only be dropped among their own kind; other drag
        // items are always accepted.
        return dataGridDragDropItem is not TableItemStitchLengthSecondsWrapperViewModel dragItem || ItemViewModel.IsFirmware == dragItem.ItemViewModel.IsFirmware;
    }

    /// <summary>
    /// Sets the parent view model and the main node.
    /// </summary>
    /// <param name="tableStitchLengthSecondControlViewModel">The parent view model.</param>
    public void SetParent(TableStitchLengthSecondControlViewModel tableStitchLengthSecondControlViewModel)
    {
        // Rebinds an item built with the parameterless constructor, which sets neither parent nor
        // node.
        ParentViewModel = tableStitchLengthSecondControlViewModel;
        CurrentNodeViewModel = ItemViewModel.MainNodeViewModel;
    }

    /// <summary>
    /// Initializes the item view model.
    /// </summary>
    internal override void InitItemViewModel()
    {
        base.InitItemViewModel();
        // Subscribes after base init so model changes update the bound wrapper properties.
        ItemViewModel.ItemChanged += OnItemChanged;
    }

    /// <summary>
    /// Gets the internal items of <c>TableItemStitchLengthSecondsWrapperViewModel</c>.
    /// </summary>
    /// <returns>The collection of loaded config Items</returns>
    protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefStitchLengthSecond, ITableItemStitchLengthSecondViewModel, ITableItemRefNodeStitchLengthSecond, ITableItemNodeStitchLengthSecondViewModel>> GetInternalItems()
    {
        return ParentViewModel.InternalItems;
    }

    /// <summary>
    /// Gets the maximum of all valid sort indexes.
    /// </summary>
    /// <returns>The actual highest sort index.</returns>
    protected override int GetMaxSortIndex()
    {
        return ParentViewModel.GetMaxSortIndex();
    }

    /// <summary>
    /// Fired when single pattern items should be create and added to the parent control .
    /// </summary>
    /// <param name="newItems">List of new items.</param>
    protected override void OnAddSinglePatternItems(IList<ITableItemNodeStitchLengthSecondViewModel> newItems)
    {
        ParentViewModel.CreateAndAddSinglePatternItems(this, newItems.ToList());
    }

    /// <summary>
    /// Fired when single pattern items should be removed from the parent control.
    /// </summary>
    /// <param name="oldItems"></param>
    protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefStitchLengthSecond, ITableItemStitchLengthSecondViewModel, ITableItemRefNodeStitchLengthSecond, ITableItemNodeStitchLengthSecondViewModel>> OnRemoveSinglePatternItems(IList<ITableItemNodeStitchLengthSecondViewModel> oldItems)
    {
        return ParentViewModel.OnRemoveSinglePatternItems(oldItems.ToList());
    }

    /// <summary>
    /// Reorders the internal items.
    /// </summary>
    /// <param name="newSortIndex">New index in the collection.</param>
    protected override void ReorderItems(int newSortIndex)
    {
        ParentViewModel.ReorderItems(this, newSortIndex);
    }

    private void OnItemChanged(object? sender, EventArgs<TableItemRefStitchLengthSecondProperties> e)
    {
        switch (e.Argument)
        {
            case TableItemRefStitchLengthSecondProperties.ItemColor:
                {
                    OnPropertyChanged(() => ItemColor);
                }

                break;
            case TableItemRefStitchLengthSecondProperties.IsUsedInSintralFunction:
                {
                    OnPropertyChanged(() => IsNotUsedInSintralFunction);
                    OnPropertyChanged(() => CanEditNpsIndex);
                }
                break;
            case TableItemRefStitchLengthSecondProperties.NpsIndex:
                {
                    OnPropertyChanged(() => NpsIndex);
                    OnPropertyChanged(() => CanEditNpsIndex);
                    OnPropertyChanged(() => CanEditValue);
                    break;
                }
            case TableItemRefStitchLengthSecondProperties.SortIndex:
                {
                    // A sort index change moves the row in every sort mode, so all three index
                    // properties are refreshed.
                    OnPropertyChanged(() => SortIndex);
                    OnPropertyChanged(() => SortIndexForWorkWithGroup);
                    OnPropertyChanged(() => SortIndexForWorkWithOrder);
                }
                break;
            // other version: TableItemRefStitchLengthSecondProperties.IsNotUsedInNpsPattern (no such property here)
            // case TableItemRefStitchLengthSecondProperties.IsNotUsedInNpsPattern:
            //     OnPropertyChanged(() => IndexToolTip);
            //     break;
        }
    }

    #endregion Methods
}
