using System;
using System.Collections.ObjectModel;
using Phx.Components.UI.BasicControls.BaseClasses;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Extensions;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef;

/// <summary>
/// Node ViewModel base for nodes from tables containing <see cref="ITableItemRefNodeYci" />.
/// </summary>
public class TableItemNodeYciViewModel : TableItemNodeBaseViewModel<TableYciViewModel, ITableItemRefNodeYci>, ITableItemNodeYciViewModel
{
   /// <summary>
   /// The item changed ui weak event.
   /// </summary>
   private readonly UiWeakEvent itemChangedUiWeakEvent = new();

   /// <summary>
   /// Gets a collection of <see cref="ITableItemNodeYciYarnCarrierValueViewModel"/>.
   /// </summary>
   /// <value>The <see cref="YarnCarrierValues"/> collection.</value>
   private AsyncObservableCollection<ITableItemNodeYciYarnCarrierValueViewModel> YarnCarrierValues { get; } = new();

   /// <summary>
   /// Initializes a new instance of the <see cref="TableItemNodeYciViewModel"/> class.
   /// </summary>
   /// <param name="parentViewModel">The <see cref="TableItemYciViewModel" /> instance the row is based on.</param>
   /// <param name="node">The collection the item is from (Eg: Main table or sub table).</param>
   public TableItemNodeYciViewModel(TableItemYciViewModel parentViewModel, ITableItemRefNodeYci node) : base(parentViewModel.ParentViewModel, node)
   {
      // The base only receives the table, so the owning row is stored here for index lookups.
      ParentViewModel = parentViewModel;

      NodeItem.NodeChanged += OnNodeChanged;
      NodeItem.YarnCarrierCollectionChanged += OnCollectionChanged;

      // Carrier values must exist before the read-only wrapper is created, since the wrapper
      // exposes the same live collection.
      InitYarnCarrierValues();

      YarnCarrierCollection =
         new ReadOnlyObservableCollection<ITableItemNodeYciYarnCarrierValueViewModel>(YarnCarrierValues);
   }

   public ITableItemYciViewModel TableItemYciViewModel
   {
      get { return ParentViewModel; }
   }

   /// <summary>
   /// Gets the YCI index as <see cref="UInt32"/>. For Sorting.
   /// </summary>
   public uint? YciIndexSortable
   {
      get
      {
         // Unknown rows sort last by using the largest possible value.
         if (false /* ParentViewModel.ItemType == TableItemYciType.Unknown: other version */)
         {
            return uint.MaxValue;
         }
         if (ParentViewModel.YciIndex.HasValue)
         {
            if (IsMainNode)
            {
               // The main node takes index × 1000; for example index 7 gives 7000, and its other
               // nodes follow as 7000 plus the pattern key.
               return ParentViewModel.YciIndex.Value * 1000u;
            }

            // Pattern keys of 1000 or more would spill into the next index's range and break the
            // ordering.
            return ParentViewModel.YciIndex.Value * 1000u + NodeItem.SinglePatternKey.Key;
         }

         // Rows without an index return null, so they sort apart from indexed rows.
         return null;
      }
   }

   /// <summary>
   /// Returns null when no value exists for the given carrier number.
   /// </summary>
   public ITableItemNodeYciYarnCarrierValueViewModel this[byte yarnCarrierNumber] =>
      YarnCarrierValues.FirstOrDefault(itm => itm.YarnCarrierNumber == yarnCarrierNumber);

   /// <summary>
   /// Gets a reference back to the parent <see cref="ITableItemYciViewModel" /> instance
   /// </summary>
   public TableItemYciViewModel ParentViewModel { get; }

   public System.Collections.Generic.IEnumerable<IYciYarnCarrierValue> Values => NodeItem.Values;

   public ReadOnlyObservableCollection<ITableItemNodeYciYarnCarrierValueViewModel> YarnCarrierCollection
   {
      get;
   }

   public event EventHandler<EventArgs<TableItemRefNodeYciProperties>> NodeChanged
   {
      add { itemChangedUiWeakEvent.Add(value); }

      remove { itemChangedUiWeakEvent.Remove(value); }
   }

   /// <summary>
   /// Tells the ViewModel to clean up all methods and bindings.
   /// </summary>
   public override void Cleanup()
   {
      // The yarn carrier collection handler is detached here, like the node change handler.
      NodeItem.NodeChanged -= OnNodeChanged;
      NodeItem.YarnCarrierCollectionChanged -= OnCollectionChanged;

      // Each value view model is cleaned up before the list is emptied, so its own subscriptions
      // are released.
      YarnCarrierValues.ForEach(itm => ((ICleanup)itm).Cleanup());
      YarnCarrierValues.Clear();

      itemChangedUiWeakEvent.Clear();
   }

   /// <summary>
   /// Initializes the <see cref="ITableItemNodeYciYarnCarrierValueViewModel" /> objects for this item.
   /// </summary>
   private void InitYarnCarrierValues()
   {
      foreach (var yciYarnCarrierValue in NodeItem.Values)
      {
         TableItemNodeYciYarnCarrierValueViewModel itemYciYarnCarrierValueViewModel =
            new TableItemNodeYciYarnCarrierValueViewModel(this, yciYarnCarrierValue);

         YarnCarrierValues.Add(itemYciYarnCarrierValueViewModel);
      }
   }

   /// <summary>
   /// Is called when the yarn carrier values of the node change.
   /// </summary>
   private void OnCollectionChanged(object sender,
                                    EventArgs<YarnCarrierCollectionChangeType, IYciYarnCarrierValue> e)
   {
      switch (e.FirstArgument)
      {
         case YarnCarrierCollectionChangeType.Added:
            TableItemNodeYciYarnCarrierValueViewModel newItem =
               new TableItemNodeYciYarnCarrierValueViewModel(this, e.SecondArgument);

            YarnCarrierValues.Add(newItem);
            break;
         case YarnCarrierCollectionChangeType.Removed:
            // Removal matches by value reference; a value not held here is ignored.
            ITableItemNodeYciYarnCarrierValueViewModel? existingItemRemove =
               YarnCarrierValues.FirstOrDefault(itm => itm.YciYarnCarrierValue == e.SecondArgument);

            if (existingItemRemove != null)
            {
               YarnCarrierValues.Remove(existingItemRemove);
               ((TableItemNodeYciYarnCarrierValueViewModel)existingItemRemove).Cleanup();
            }

            break;
         case YarnCarrierCollectionChangeType.Exchanged:
            // Replace matches by carrier number, not reference, and adds the new value even when
            // no old one was found.
            ITableItemNodeYciYarnCarrierValueViewModel? existingItemReplace =
               YarnCarrierValues.FirstOrDefault(
                                                itm => itm.YarnCarrierNumber == e.SecondArgument.YarnCarrierNumber);

            if (existingItemReplace != null)
            {
               YarnCarrierValues.Remove(existingItemReplace);
               ((TableItemNodeYciYarnCarrierValueViewModel)existingItemReplace).Cleanup();
            }

            TableItemNodeYciYarnCarrierValueViewModel newItem2 =
               new TableItemNodeYciYarnCarrierValueViewModel(this, e.SecondArgument);

            YarnCarrierValues.Add(newItem2);

            break;
      }
   }

   /// <summary>
   /// Is called when an <see cref="ITableItemRefNodeYci" /> in the pattern data changes.
   /// </summary>
   private void OnNodeChanged(object sender, EventArgs<TableItemRefNodeYciProperties> e)
   {
      if (e.Argument == TableItemRefNodeYciProperties.Description)
      {
         OnPropertyChanged(() => Description);
      }

      itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefNodeYciProperties>(e.Argument));
   }

   /// <summary>
   /// Called by the owning row when its index changes, since the sort key depends on it.
   /// </summary>
   internal void UpdateIndex()
   {
      OnPropertyChanged(() => YciIndexSortable);
   }

}
