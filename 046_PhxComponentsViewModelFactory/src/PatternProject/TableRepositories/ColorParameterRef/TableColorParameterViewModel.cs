/*
 * Wraps a color parameter table in a view model: each data row gets one item view model, and the
 * table lets callers find related items and listen for parameter changes. The constructor wraps
 * every existing row, then sets the base class's used and referenced flags once all items exist.
 * OnItemAdded skips rows that are already wrapped and records the row whose key is the default
 * key. Seven weak events, one per parameter kind, are raised through FireParameterEvent overloads,
 * and Cleanup empties them all before the base cleanup runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.Parameter;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef;

public class TableColorParameterViewModel
    : 
        TableRefBaseViewModel<ITableRefColorParameter, ITableItemRefColorParameter, ITableItemColorParameterViewModel>,
        ITableColorParameterViewModel
{
    #region private fields

    /// <summary>
    /// Each parameter kind has its own weak event, so a subscriber to one kind never receives
    /// notices for another.
    /// </summary>
    private readonly UiWeakEvent additionalParameterChangedUiWeakEvent = new();
    private readonly UiWeakEvent borderProcessingParameterChangedUiWeakEvent = new();
    private readonly UiWeakEvent clampParameterChangedUiWeakEvent = new();
    private readonly UiWeakEvent intarsiaBindingParameterChangedUiWeakEvent = new();
    private readonly UiWeakEvent knitInParameterChangedUiWeakEvent = new();
    private readonly UiWeakEvent knitOutParameterChangedUiWeakEvent = new();
    private readonly UiWeakEvent yarnCarrierParameterChangedUiWeakEvent = new();

    #endregion

    #region v methods & properties

    #region Classification

    /// <summary>
    /// Filters InternalItems to the concrete item type again on every enumeration, so it always
    /// reflects the current list without a separate copy to keep in sync.
    /// </summary>
    public IEnumerable<TableItemColorParameterViewModel> MyItems => InternalItems.OfType<TableItemColorParameterViewModel>();

    public PatternProjectDataViewModel ParentViewModel { get; }

    /// <summary>
    /// Exposes the concrete parent through the base class's interface-typed property, so base code
    /// reaches the same object as ParentViewModel.
    /// </summary>
    public override IPatternProjectDataViewModel PatternProjectDataViewModel => ParentViewModel;

    /// <summary>
    /// Stays null when no row carries the default key.
    /// </summary>
    public ITableItemColorParameterViewModel DefaultItem { get; private set; }

    public Guid UndoGroupId { get; set; }

    #endregion

    #region LifeTime

    /// <summary>
    /// The parent is stored before any rows are wrapped, because item view models created in
    /// OnItemAdded receive this table and may reach the project through it.
    /// </summary>
    public TableColorParameterViewModel(PatternProjectDataViewModel parentViewModel, ITableRefColorParameter table)
        : base(table)
    {
        ParentViewModel = parentViewModel;

        // OnItemAdded is sealed, so these calls from the constructor always run the body below and
        // not an override in a subclass.
        foreach (var item in DataTable)
        {
            OnItemAdded(item);
        }

        // Both flag passes run only after the loop has given every row a view model.
        InitUsedFlags();
        InitReferencedFlags();
    }

    /// <summary>
    /// The events are emptied before base.Cleanup, so no subscriber is called during the base
    /// teardown.
    /// </summary>
    public override void Cleanup()
    {
        additionalParameterChangedUiWeakEvent.Clear();
        borderProcessingParameterChangedUiWeakEvent.Clear();
        clampParameterChangedUiWeakEvent.Clear();
        intarsiaBindingParameterChangedUiWeakEvent.Clear();
        knitInParameterChangedUiWeakEvent.Clear();
        knitOutParameterChangedUiWeakEvent.Clear();
        yarnCarrierParameterChangedUiWeakEvent.Clear();
        base.Cleanup();
    }
    
    #endregion

    /// <inheritdoc />
    protected sealed override ITableItemColorParameterViewModel OnItemAdded(ITableItemRefColorParameter item)
    {
        // A row that already has a view model is skipped and null is returned, so adding the same
        // row twice never creates two items.
        if (MyItems.All(itm => itm.DataItem != item))
        {
            var itemViewModel = new TableItemColorParameterViewModel(this, item);

            Factory.AddSyncToUiThread<ITableItemColorParameterViewModel>(InternalItems, itemViewModel);
            // The default test happens after the item is added; if several rows carried the
            // default key, the last one added would become DefaultItem.
            if (itemViewModel.Key.Equals(TableColorParameterConstants.DefaultItemKey))
            {
                DefaultItem = itemViewModel;
            }

            return itemViewModel;
        }

        return null;
    }

    protected override void SetBaseInformation() {}

    #region public methods
    
    /// <summary>
    /// Matches on MainIndex alone, so a sub item and its main item both resolve to the same result.
    /// For example, any item with MainIndex 4 returns the first main item with MainIndex 4, which
    /// can be the item passed in. The result is null when no main item has that index.
    /// </summary>
    public TableItemColorParameterViewModel GetMainItem(TableItemColorParameterViewModel parentViewModel)
    {
        return MyItems.FirstOrDefault(itm => itm.IsMainItem && itm.MainIndex == parentViewModel.MainIndex);
    }

    /// <summary>
    /// Returns a new list of every sub item that shares the given item's MainIndex; the list is
    /// empty when none match. For example, an item with MainIndex 4 yields all sub items whose
    /// MainIndex is 4.
    /// </summary>
    public IList<TableItemColorParameterViewModel> GetSubItems(TableItemColorParameterViewModel parentViewModel)
    {
        return MyItems.Where(itm => itm.IsSubItem && itm.MainIndex == parentViewModel.MainIndex).ToList();
    }

    #endregion

    #endregion

    #region v events

    #region KnitOutParameter
    
    /// <summary>
    /// Subscriptions are stored in the weak event and not in a delegate field, so add and remove go
    /// straight to it.
    /// </summary>
    public event EventHandler<EventArgs<IKnitOutParameterViewModel, KnitOutParameterRefProperties>> KnitOutParameterChanged
    {
        add => knitOutParameterChangedUiWeakEvent.Add(value);
        remove => knitOutParameterChangedUiWeakEvent.Remove(value);
    }

    /// <summary>
    /// The compiler chooses the overload from the argument type. Passing a
    /// KnitOutParameterViewModel reaches this method and only KnitOutParameterChanged subscribers.
    /// The table itself is the sender.
    /// </summary>
    public void FireParameterEvent(KnitOutParameterViewModel parameterViewModel, KnitOutParameterRefProperties eventArgs)
    {
        knitOutParameterChangedUiWeakEvent.FireEvent(this, new EventArgs<IKnitOutParameterViewModel, KnitOutParameterRefProperties>(parameterViewModel, eventArgs));
    }
    
    #endregion

    #region KnitInParameter

    public event EventHandler<EventArgs<IKnitInParameterViewModel, KnitInParameterRefProperties>> KnitInParameterChanged
    {
        add => knitInParameterChangedUiWeakEvent.Add(value);
        remove => knitInParameterChangedUiWeakEvent.Remove(value);
    }

    public void FireParameterEvent(KnitInParameterViewModel parameterViewModel, KnitInParameterRefProperties eventArgs)
    {
        knitInParameterChangedUiWeakEvent.FireEvent(this, new EventArgs<IKnitInParameterViewModel, KnitInParameterRefProperties>(parameterViewModel, eventArgs));
    }
    
    #endregion

    #region BorderProcessingParameter
    
    public event EventHandler<EventArgs<IBorderProcessingParameterViewModel, BorderProcessingParameterRefProperties>> BorderProcessingParameterChanged
    {
        add => borderProcessingParameterChangedUiWeakEvent.Add(value);
        remove => borderProcessingParameterChangedUiWeakEvent.Remove(value);
    }

    public void FireParameterEvent(BorderProcessingParameterViewModel parameterViewModel, BorderProcessingParameterRefProperties eventArgs)
    {
        borderProcessingParameterChangedUiWeakEvent.FireEvent(this, new EventArgs<IBorderProcessingParameterViewModel, BorderProcessingParameterRefProperties>(parameterViewModel, eventArgs));
    }
    
    #endregion

    #region ClampParameter
    
    public event EventHandler<EventArgs<IClampParameterViewModel, ClampParameterRefProperties>> ClampProcessingParameterChanged
    {
        add => clampParameterChangedUiWeakEvent.Add(value);
        remove => clampParameterChangedUiWeakEvent.Remove(value);
    }

    /// <summary>
    /// Unlike the knit and border overloads, which take concrete view models, this one takes the
    /// interface type, so any IClampParameterViewModel can raise ClampProcessingParameterChanged.
    /// </summary>
    public void FireParameterEvent(IClampParameterViewModel parameterViewModel, ClampParameterRefProperties eventArgs)
    {
        clampParameterChangedUiWeakEvent.FireEvent(this, new EventArgs<IClampParameterViewModel, ClampParameterRefProperties>(parameterViewModel, eventArgs));
    }

    #endregion

    #region IntarsiaBindingParameter
    
    public event EventHandler<EventArgs<IIntarsiaBindingParameterViewModel, IntarsiaBindingParameterRefProperties>> IntarsiaBindingParameterChanged
    {
        add => intarsiaBindingParameterChangedUiWeakEvent.Add(value);
        remove => intarsiaBindingParameterChangedUiWeakEvent.Remove(value);
    }

    public void FireParameterEvent(IIntarsiaBindingParameterViewModel parameterViewModel, IntarsiaBindingParameterRefProperties eventArgs)
    {
        intarsiaBindingParameterChangedUiWeakEvent.FireEvent(this, new EventArgs<IIntarsiaBindingParameterViewModel, IntarsiaBindingParameterRefProperties>(parameterViewModel, eventArgs));
    }

    #endregion

    #region YarnCarrierParameter
    
    public event EventHandler<EventArgs<IYarnCarrierParameterViewModel, YarnCarrierParameterRefProperties>> YarnCarrierParameterChanged
    {
        add => yarnCarrierParameterChangedUiWeakEvent.Add(value);
        remove => yarnCarrierParameterChangedUiWeakEvent.Remove(value);
    }

    public void FireParameterEvent(IYarnCarrierParameterViewModel parameterViewModel, YarnCarrierParameterRefProperties eventArgs)
    {
        yarnCarrierParameterChangedUiWeakEvent.FireEvent(this, new EventArgs<IYarnCarrierParameterViewModel, YarnCarrierParameterRefProperties>(parameterViewModel, eventArgs));
    }

    #endregion

    #region AdditionalParameter

    public event EventHandler<EventArgs<IAdditionalParameterViewModel, AdditionalParameterRefProperties>> AdditionalParameterChanged
    {
        add => additionalParameterChangedUiWeakEvent.Add(value);
        remove => additionalParameterChangedUiWeakEvent.Remove(value);
    }

    public void FireParameterEvent(IAdditionalParameterViewModel parameterViewModel, AdditionalParameterRefProperties eventArgs)
    {
        additionalParameterChangedUiWeakEvent.FireEvent(this, new EventArgs<IAdditionalParameterViewModel, AdditionalParameterRefProperties>(parameterViewModel, eventArgs));
    }

    #endregion

    #endregion
}
