using System;
using Phx.Components.Data.PatternData.Tables;

using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using TranslationManager = Phx.Translation.TranslationManager;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CycleRef;




/// <summary>
/// The TableItemSinglePatternCycleValuesViewModel class.
/// </summary>
public class TableItemSinglePatternCycleValuesViewModel : TableItemSinglePatternValuesViewModelBase<TableItemCycleViewModel, TableCycleViewModel, ITableItemRefCycle, ITableItemNodeCycleViewModel, ITableItemRefNodeCycle>,
                                                          ITableItemSinglePatternValueCycleViewModel
{
    #region public constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="TableItemSinglePatternCycleValuesViewModel"/> class.
    /// </summary>
    /// <param name="parentViewModel">The parent view model.</param>
    /// <param name="singlePatternDataViewModel">The single pattern data view model.</param>
    public TableItemSinglePatternCycleValuesViewModel(TableItemCycleViewModel parentViewModel, ISinglePatternDataViewModel singlePatternDataViewModel)
        : base(parentViewModel, singlePatternDataViewModel)
    {
    }

    #endregion

    /// <summary>
    /// Gets the description.
    /// </summary>
    /// <value>The description.</value>
    public string Description => TranslationManager.GetTextByGID(ParentViewModel.DataItem.GetDescription(SinglePatternDataViewModel.SinglePattern));

    /// <summary>
    /// Gets the value.
    /// </summary>
    /// <value>The value.</value>
    public ushort Value => ParentViewModel.DataItem.GetValue(SinglePatternDataViewModel.SinglePattern);

    #region Protected Members

    /// <summary>
    /// Adds the change handler.
    /// </summary>
    /// <param name="item">The item.</param>
    protected override void AddChangeHandler(ITableItemNodeCycleViewModel item)
    {
        // Each node's NodeChanged is subscribed here and must be undone in RemoveChangeHandler, so
        // removed nodes stop raising Description or Value changes for this pattern.
        item.NodeChanged += NodeChanged;
    }

    /// <summary>
    /// Removes the change handler.
    /// </summary>
    /// <param name="item">The item.</param>
    protected override void RemoveChangeHandler(ITableItemNodeCycleViewModel item)
    {
        item.NodeChanged -= NodeChanged;
    }

    /// <summary>
    /// Adding or removing a node can change which key and value apply to this pattern, so both
    /// derived properties are raised without waiting for a node event.
    /// </summary>
    protected override void UpdateAfterNodeAddOrRemove()
    {
        OnPropertyChanged(() => Description);
        OnPropertyChanged(() => Value);
    }

    #endregion

    #region Private Members

    /// <summary>
    /// Nodes the changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs{TableItemRefNodeCycleProperties}"/> instance containing the event data.</param>
    private void NodeChanged(object sender, EventArgs<TableItemRefNodeCycleProperties> e)
    {
        // Only key and value changes matter here: the key drives Description and the value drives
        // Value. Other node properties are ignored.
        switch (e.Argument)
        {
            case TableItemRefNodeCycleProperties.SinglePatternKey:
                OnPropertyChanged(() => Description);
                break;
            case TableItemRefNodeCycleProperties.Value:
                OnPropertyChanged(() => Value);
                break;
        }
    }

    #endregion Private Members
}
