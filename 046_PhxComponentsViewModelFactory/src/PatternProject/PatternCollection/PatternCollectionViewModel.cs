/*
 * Presents an IPatternCollection to WPF. It mirrors the collection's orders as OrderDataViewModel
 * items, holds single-pattern view models that are added from outside, and tracks which single
 * pattern is current. The constructor subscribes to the collection's Changed and
 * OrdersCollectionChanged events. It then replays every existing order through the same handler
 * used for later additions, so loading and live edits share one path. Child view models report
 * order and configuration property changes through public methods, which re-raise them on weak
 * events. Cleanup detaches the subscriptions made here and cascades to the child view models, so
 * it must run before the instance is dropped.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Configuration;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.Status;
using Phx.Extensions;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection
{
  public class PatternCollectionViewModel : RepositoryBindingBase, IPatternCollectionViewModel
  {
    /// <summary>
    /// Stays null until DynamicOrderListCollectionView is first read, then is built once and
    /// reused.
    /// </summary>
    private ListCollectionView dynamicOrderListCollectionView;

    /// <summary>
    /// Each UiWeakEvent backs one public event through custom add/remove accessors; FireEvent on it
    /// raises that event.
    /// </summary>
    private readonly UiWeakEvent currentSinglePatternChangedWeakEvent = new UiWeakEvent("Current SinglePattern Changed Event");
    private readonly UiWeakEvent configurationPropertyChangeWeakEvent = new UiWeakEvent("PatternCollection.Configuration Change Event");
    private readonly UiWeakEvent orderPropertyChangeWeakEvent = new UiWeakEvent("PatternCollection.Order Change Event");
    private readonly UiWeakEvent singlePatternCollectionChangeWeakEvent = new UiWeakEvent("SinglePatternCollection Change Event");
    private readonly UiWeakEvent patternCollectionChangeWeakEvent = new UiWeakEvent("PatternCollection Change Event");

    /// <summary>
    /// Filled only through AddSinglePattern and emptied through RemovedSinglePattern; this class
    /// never creates single-pattern view models itself.
    /// </summary>
    public AsyncObservableCollection<ISinglePatternDataViewModel> AllSinglePatternItems { get; } = new AsyncObservableCollection<ISinglePatternDataViewModel>();

    public PatternCollectionViewModel(PatternProjectDataViewModel parentViewModel, IPatternCollection patternCollection)
    {
      ParentViewModel = parentViewModel;

      PatternCollection = patternCollection;

      // Cleanup removes this handler again; without that, the collection would keep calling into a
      // discarded view model.
      PatternCollection.Changed += OnPatternCollectionChanged;

      // die _allSinglePatterns Liste soll den Wert nicht ändern
      AllSinglePatternCollection = new ReadOnlyObservableCollection<ISinglePatternDataViewModel>(AllSinglePatternItems);


      // MachineDataViewModel stays null when MachineData or its Attrib is missing, which is why
      // Cleanup and ChangeLanguage reach it only through a null-conditional cast.
      if (PatternCollection.MachineData?.Attrib != null)
      {
        MachineDataViewModel = new MachineDataViewModel(this, PatternCollection.MachineData);
      }

      OrderItems = new AsyncObservableCollection<IOrderDataViewModel>();
      // Replaying each existing order as an Added event sends it through the handler below, so
      // sort-index defaulting and display-name refresh also apply to orders loaded with the
      // project.
      PatternCollection.OrdersCollectionChanged += OnOrderItemsCollectionChanged;
      foreach (IOrderData item in PatternCollection.Orders)
      {
        OnOrderItemsCollectionChanged(this, new EventArgs<OrdersCollectionChangeType, IOrderData>(OrdersCollectionChangeType.Added, item));
      }
      OrderCollection = new ReadOnlyObservableCollection<IOrderDataViewModel>(OrderItems);

      PatternCollectionMetaDataViewModel =
        new PatternCollectionMetaDataViewModel(this, PatternCollection.MetaData);

      ConfigurationDataViewModel =
        new ConfigurationDataViewModel(this, PatternCollection.PatternConfiguration);
    }

    /// <summary>
    /// PatternRepositories sind die zuoberste Ebene an Daten, darauf folgt die PatterCollection, die SinglePatterns
    /// werden aber direkt in den PatternRepositories abgelegt, nicht innerhalb der PatternCollection. Das vereinfacht
    /// sehr die Handhabung bei Join-Projekten.
    /// </summary>
    public ReadOnlyObservableCollection<ISinglePatternDataViewModel> AllSinglePatternCollection { get; }
    public PatternProjectDataViewModel ParentViewModel { get; }

    [NotNull]
    internal AsyncObservableCollection<IOrderDataViewModel> OrderItems { get; }

    public IConfigurationDataViewModel ConfigurationDataViewModel { get; }

    /// <summary>
    /// Recomputed on every read by scanning for the IsCurrent flag: null when no item is flagged,
    /// the first flagged item when several are.
    /// </summary>
    public ISinglePatternDataViewModel CurrentSinglePatternDataViewModel => AllSinglePatternItems.FirstOrDefault(itm => itm.IsCurrent);

    /// <summary>
    /// Not stored; the order handler raises PropertyChanged for it after every add or remove.
    /// </summary>
    public bool IsOnlyOneOrderAvailable => OrderCollection.Count == 1;

    /// <summary>
    /// Passes straight through to the data object; the WPF notification comes later from
    /// OnPatternCollectionChanged when the collection raises Changed.
    /// </summary>
    public bool IsWorkingWithOrders
    {
      get => PatternCollection.IsWorkingWithOrders;
      set => PatternCollection.IsWorkingWithOrders = value;
    }

    public bool IsWorkingWithGroups
    {
      get => PatternCollection.IsWorkingWithGroups;
      set => PatternCollection.IsWorkingWithGroups = value;
    }

    public IMachineDataViewModel MachineDataViewModel { get; }

    public IPatternCollectionMetaDataViewModel PatternCollectionMetaDataViewModel { get; }

    public ReadOnlyObservableCollection<IOrderDataViewModel> OrderCollection { get; }

    public IEnumerable DynamicOrderListCollectionView
    {
      get
      {
        if (dynamicOrderListCollectionView != null)
        {
          return dynamicOrderListCollectionView;
        }

        // Sorted ascending by SortIndex with live sorting, so an order whose SortIndex changes
        // moves in the view without the view being rebuilt; dummyItem is never assigned and only
        // feeds the expression given to Property.NameOf.
        dynamicOrderListCollectionView = new ListCollectionView(OrderItems);
        IOrderDataViewModel dummyItem = null;
        dynamicOrderListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => dummyItem.SortIndex), ListSortDirection.Ascending));
        dynamicOrderListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => dummyItem.SortIndex));
        dynamicOrderListCollectionView.IsLiveSorting = true;

        return dynamicOrderListCollectionView;
      }
    }

    public IPatternCollection PatternCollection { get; }

    public IProjectConfigurationData ProjectConfigurationData => PatternCollection.PatternConfiguration;

    public IPatternProjectDataViewModel PatternProjectDataViewModel => ParentViewModel;

    public event EventHandler<EventArgs<ISinglePatternDataViewModel>> CurrentSinglePatternChanged
    {
      add => currentSinglePatternChangedWeakEvent.Add(value);
      remove => currentSinglePatternChangedWeakEvent.Remove(value);
    }

    public void SetCurrentSinglePattern(ISinglePatternDataViewModel singlePatternDataViewModel)
    {
      // Selecting the already current item, or passing null when nothing is current, returns
      // without raising any event.
      if (CurrentSinglePatternDataViewModel == singlePatternDataViewModel)
      {
        return;
      }

      // Every item is cast to SinglePatternDataViewModel, so all entries in AllSinglePatternItems
      // must be of that concrete type.
      foreach (ISinglePatternDataViewModel itm in AllSinglePatternItems)
      {
        if (singlePatternDataViewModel != itm)
        {
          ((SinglePatternDataViewModel)itm).IsCurrent = false;
        }
      }

      // Passing null leaves every flag cleared, and the event below then carries null.
      if (singlePatternDataViewModel != null)
      {
        ((SinglePatternDataViewModel)singlePatternDataViewModel).IsCurrent = true;
      }

      // The flags are updated before the event, the PropertyChanged call and the status refresh,
      // so listeners already read the new current item.
      currentSinglePatternChangedWeakEvent.FireEvent(this, new EventArgs<ISinglePatternDataViewModel>(singlePatternDataViewModel));

      OnPropertyChanged(() => CurrentSinglePatternDataViewModel);
      ((StatusViewModel)PatternProjectDataViewModel.StatusViewModel).UpdateAfterCurrentSinglePatternChanged();
    }

    public event EventHandler<EventArgs<PatternCollectionProperties>> PatternCollectionChanged
    {
      add => patternCollectionChangeWeakEvent.Add(value);
      remove => patternCollectionChangeWeakEvent.Remove(value);
    }

    public ISinglePatternDataViewModel GetSinglePatternViewModel(ISinglePatternData singlePattern)
    {
      // Matches by reference with ==; returns null when no view model wraps this data object.
      return AllSinglePatternItems.FirstOrDefault(itm => itm.SinglePattern == singlePattern);
    }

    public ISinglePatternDataViewModel GetSinglePatternViewModel(Key16 singlePatternKey)
    {
      // Matches by Key.Equals; returns null when the key is not found.
      return AllSinglePatternItems.FirstOrDefault(itm => itm.Key.Equals(singlePatternKey));
    }

    public event EventHandler<EventArgs<SinglePatternsChangeType, ISinglePatternData>> SinglePatternCollectionChanged
    {
      add => singlePatternCollectionChangeWeakEvent.Add(value);
      remove => singlePatternCollectionChangeWeakEvent.Remove(value);
    }

    /// <summary>
    /// Children are cleaned before the handlers are detached; ConfigurationDataViewModel is cast to
    /// the concrete type and so must not be null.
    /// </summary>
    public override void Cleanup()
    {
      (MachineDataViewModel as MachineDataViewModel)?.Cleanup();

      ((ConfigurationDataViewModel)ConfigurationDataViewModel).Cleanup();

      PatternCollection.Changed -= OnPatternCollectionChanged;

      // Order view models are cleaned before this handler is removed, so an order event arriving
      // in between still finds them.
      OrderItems.OfType<OrderDataViewModel>().ForEach(itm => itm.Cleanup());
      PatternCollection.OrdersCollectionChanged -= OnOrderItemsCollectionChanged;

      currentSinglePatternChangedWeakEvent.Clear();
      orderPropertyChangeWeakEvent.Clear();
      singlePatternCollectionChangeWeakEvent.Clear();
      configurationPropertyChangeWeakEvent.Clear();

      EventAggregator.Unsubscribe(this);
    }

    public override void ChangeLanguage()
    {
      (MachineDataViewModel as MachineDataViewModel)?.ChangeLanguage();

      ((RepositoryBindingBase)ConfigurationDataViewModel).ChangeLanguage();

      // Forwards the language change to every order through the read-only wrapper over OrderItems.
      OrderCollection.ForEach(itm => itm.ChangeLanguage());
    }

    /// <summary>
    /// Lets code in this assembly raise SinglePatternCollectionChanged with this view model as
    /// sender.
    /// </summary>
    internal void OnSinglePatternCollectionChanged(SinglePatternsChangeType eFirstArgument, ISinglePatternData eSecondArgument)
    {
      singlePatternCollectionChangeWeakEvent.FireEvent(this, new EventArgs<SinglePatternsChangeType, ISinglePatternData>(eFirstArgument, eSecondArgument));
    }

    private void OnOrderItemsCollectionChanged(object sender, EventArgs<OrdersCollectionChangeType, IOrderData> e)
    {
      switch (e.FirstArgument)
      {
        case OrdersCollectionChangeType.Added:
          // The reference check skips an order that already has a view model, so an order reported
          // again as Added is not listed twice.
          if (OrderItems.All(itm => itm.OrderData != e.SecondArgument))
          {
            OrderDataViewModel dataViewModel = new OrderDataViewModel(this, e.SecondArgument);
            // Damit auch Projekte gehen, die noch keinen Sortindex haben, weil erstmal angelegt oder
            // aber aus einer älteren Version entpackt wurden.
            if (dataViewModel.SortIndex == 0)
            {
              // Example: with three orders already listed, a new order whose SortIndex is 0 is
              // given 4; the value is written into the order data, not only into the view model.
              dataViewModel.OrderData.SortIndex = (ushort)(OrderItems.Count + 1);
            }

            OrderItems.AddSyncToUiThread(dataViewModel);
          }
          break;
        case OrdersCollectionChangeType.Removed:
          // Removal looks the view model up by OrderData reference; an order without a view model
          // is ignored.
          OrderDataViewModel vm = (OrderDataViewModel)OrderItems.FirstOrDefault(itm => itm.OrderData == e.SecondArgument);
          if (vm != null)
          {
            vm.Cleanup();
            OrderItems.RemoveSyncToUiThread(vm);
          }
          break;
      }

      // Runs after Added and Removed alike, and also for change types the switch does not handle,
      // refreshing every remaining order's display name.
      OrderItems.OfType<OrderDataViewModel>().ForEach(itm => itm.UpdateDisplayName());

      OnPropertyChanged(() => IsOnlyOneOrderAvailable);
    }

    /// <summary>
    /// Both group and order mode changes trigger the same refresh of every single pattern, because
    /// each item updates its dependence on either mode together.
    /// </summary>
    private void OnPatternCollectionChanged(object sender, EventArgs<PatternCollectionProperties> e)
    {
      switch (e.Argument)
      {
        case PatternCollectionProperties.IsWorkingWithGroups:
          // Das ist sehr wichtig falls eine einfache Bestückung geladen wird, die 
          // Datenstruktur des Projektes aber IsWorkingWithGroups auf true.
          // Im Dialog über Musterreihenfolge muss sonst gleich Group markiert sein,
          // als wenn man die Einstellung von Hand ändert.
          OnPropertyChanged(() => IsWorkingWithGroups);
          AllSinglePatternItems.OfType<SinglePatternDataViewModel>().ForEach(itm => itm.UpdateWorkWithGroupsOrOrders());
          break;
        case PatternCollectionProperties.IsWorkingWithOrders:
          // Das ist sehr wichtig falls eine einfache Bestückung geladen wird, die 
          // Datenstruktur des Projektes aber IsWorkingWithGroups auf true.
          // Im Dialog über Musterreihenfolge muss sonst gleich Group markiert sein,
          // als wenn man die Einstellung von Hand ändert.
          OnPropertyChanged(() => IsWorkingWithOrders);
          AllSinglePatternItems.OfType<SinglePatternDataViewModel>().ForEach(itm => itm.UpdateWorkWithGroupsOrOrders());
          break;
      }
      // Forwarded for every property value, including those the switch above does not handle.
      patternCollectionChangeWeakEvent.FireEvent(this, new EventArgs<PatternCollectionProperties>(e.Argument));
    }

    public void OnOrderPropertyChanged(OrderDataViewModel orderDataViewModel, EventArgs<OrderDataProperties> e)
    {
      // Called by order view models; re-raised with the order view model as the first event
      // argument.
      orderPropertyChangeWeakEvent.FireEvent(this, new EventArgs<IOrderDataViewModel, OrderDataProperties>(orderDataViewModel, e.Argument));
    }

    public void OnConfigurationPropertyChanged(IConfigurationDataViewModel configurationDataViewModel, EventArgs<ConfigurationProperties> e)
    {
      // Called by the configuration view model; re-raised so listeners of this collection see
      // configuration changes too.
      configurationPropertyChangeWeakEvent.FireEvent(this, new EventArgs<IConfigurationDataViewModel, ConfigurationProperties>(configurationDataViewModel, e.Argument));
    }

    public event EventHandler<EventArgs<IConfigurationDataViewModel, ConfigurationProperties>> ConfigurationPropertyChanged
    {
      add => configurationPropertyChangeWeakEvent.Add(value);
      remove => configurationPropertyChangeWeakEvent.Remove(value);
    }

    public event EventHandler<EventArgs<IOrderDataViewModel, OrderDataProperties>> OrderPropertyChanged
    {
      add => orderPropertyChangeWeakEvent.Add(value);
      remove => orderPropertyChangeWeakEvent.Remove(value);
    }

    /// <summary>
    /// Hier kommen die SinglePatterns rein, diese mussen in diese Liste erscheinen, WPF muss dieses
    /// SinglePattern mit all seinen Propertys an- und abmelden, Wechsel an CurrentSinglePattern müssen sich dann auch ändern.
    /// </summary>
    internal void AddSinglePattern([NotNull] SinglePatternDataViewModel newItem)
    {
      // No duplicate check, so adding the same view model twice lists it twice.
      AllSinglePatternItems.Add(newItem);
    }

    internal void RemovedSinglePattern([NotNull] SinglePatternDataViewModel itemToRemove)
    {
      // Neither clears IsCurrent nor raises CurrentSinglePatternChanged; if the removed item was
      // current, CurrentSinglePatternDataViewModel silently stops returning it.
      AllSinglePatternItems.Remove(itemToRemove);
    }
  }
}
