/*
 * Wraps one YCLI table data item for the UI. Getters read straight from the data item, and setters
 * write to it inside a transaction. Changes reported by the data item become property-change
 * notifications and are forwarded twice: to this item's ItemChanged listeners and, through the
 * parent table's FireItemChangeEvent, to the table's listeners. The constructor subscribes to
 * TableItemChanged and Cleanup detaches it, so Cleanup must run before the instance is dropped.
 * Node rows are created in OnNodeAdded, and a YcliIndex change makes each node refresh its
 * sortable index.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using static Phx.Components.ViewModelFactory.Base.ValidationHelper;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Extensions;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YcliRef;

/// <summary>
/// Base class for YCL-Tabelleneinträge
/// </summary>
[DebuggerDisplay("{DebuggerDisplay}")]
public class TableItemYcliViewModel : TableItemRefParameterBaseViewModel<TableYcliViewModel, ITableItemRefYcli,
                                          ITableItemNodeYcliViewModel, ITableItemRefNodeYcli>, ITableItemYcliViewModel
{
   /// <summary>
   /// Backs the ItemChanged event; Cleanup removes all of its handlers at once.
   /// </summary>
   private readonly UiWeakEvent itemChangedUiWeakEvent = new();

   public TableItemYcliViewModel(TableYcliViewModel parentViewModel, ITableItemRefYcli tableDataItem) : base(
      parentViewModel, tableDataItem)
   {
      // This subscription keeps the view model tied to the data item until Cleanup removes it.
      DataItem.TableItemChanged += OnTableItemChanged;
   }

   /// <summary>
   /// Gets the <see cref="IndexValidation" />.
   /// </summary>
   public Validator IndexValidation
   {
      // A new Validator is built on every read, so the denied values always match the table's
      // items at the moment of reading.
      get
      {
         var validator = new Validator();
         validator.AddRule(new DenyEmptyValueRule());

         var bannedStrings = new BannedStringRule {
            BannedChars = "()[]{}"
         };
         validator.AddRule(bannedStrings);

         var denyValuesRule = new DenyValuesRule();
         // Collects every item's index as text, this item's own included, and then removes a
         // single occurrence of this item's index. With indices 1, 2, 2 and this item being one of
         // the 2s, the denied list is 1, 2, so a duplicate 2 is still rejected.
         var otherIndices = ParentViewModel.InternalItems.Select(itm => itm.YcliIndex.ToString()).ToList();
         otherIndices.Remove(YcliIndex.ToString());
         denyValuesRule.DeniedValues = otherIndices;
         validator.AddRule(denyValuesRule);

         // Minimum 1 and Maximum 20 are passed to IndexDirectRule as the allowed index bounds.
         IndexDirectRule rule = new IndexDirectRule
         {
             Minimum = decimal.One,
             Maximum = 20
         };
         validator.AddRule(rule);
         return validator;
      }
   }

   /// <summary>
   /// Gets a representation of
   /// this instance, optimised for the debugger
   /// </summary>
   public string DebuggerDisplay
   {
      // A Key.Key of 7 shows as "TableItemYcliViewModel Key : 7".
      get { return $"{nameof(TableItemYcliViewModel)} {nameof(Key)} : {Key.Key}"; }
   }

   public override string IndicatorText
   {
      get
      {
         if (false /* ItemType == TableItemYcliType.Standard: other version */)
         {
            if (YcliIndex.HasValue)
            {
               return YcliIndex.ToString();
            }

            return StaticTableItem.UndefinedIndex;
         }

         return string.Empty;
      }
   }

   public TableItemYcliType ItemType
   {
      get { return DataItem.ItemType; }

      set
      {
         // Skips the transaction when the value is unchanged.
         if (ItemType != value)
         {
            // No property change is raised here; the notification comes from OnTableItemChanged.
            TransactionManagerHelper.UseTransaction((TransactionId)60343, () => DataItem.ItemType = value);
         }
      }
   }

   /// <summary>
   /// Gets or sets the YCli index. This is a single value for the whole pattern and doesn't change even a node (colour) is removed or added.
   /// </summary>
   /// <value>The YCli index.</value>
   public ushort? YcliIndex
   {
      get { return DataItem.YcliIndex; }

      set
      {
         // Lifted comparison: null against 3 counts as a change, and null against null does not.
         if (YcliIndex != value)
         {
            // Like ItemType, the write happens only inside a transaction, and the notification is
            // left to OnTableItemChanged.
            TransactionManagerHelper.UseTransaction((TransactionId)90147, () => DataItem.YcliIndex = value);
         }
      }
   }

   public event EventHandler<EventArgs<TableItemRefYcliProperties>> ItemChanged
   {
      add { itemChangedUiWeakEvent.Add(value); }
      remove { itemChangedUiWeakEvent.Remove(value); }
   }

   /// <summary>
   /// Gets a single cell.
   /// </summary>
   public ITableItemSinglePatternValueYcliViewModel GetSinglePatternValueYcli(
      ISinglePatternDataViewModel singlePatternDataViewModel)
   {
      // A new cell view model is created on each call; nothing is cached.
      return new TableItemSinglePatternYcliValuesViewModel(this, singlePatternDataViewModel);
   }

   /// <summary>
   /// Tells the ViewModel to clean up all methods and bindings.
   /// </summary>
   public override void Cleanup()
   {
      // Detaching first keeps data changes from reaching a view model that is being torn down,
      // before the listeners and the base state are cleared.
      DataItem.TableItemChanged -= OnTableItemChanged;

      itemChangedUiWeakEvent.Clear();

      base.Cleanup();
   }

   public override string ToString()
   {
      return DebuggerDisplay;
   }

   /// <summary>
   /// Returns null and creates nothing when a view model for this node data item already exists.
   /// </summary>
   protected override ITableItemNodeYcliViewModel OnNodeAdded(ITableItemRefNodeYcli newItem, bool initial)
   {
      // Check if item already exist in collection

      if (NodeViewModels.All(itm => itm.NodeItem != newItem))
      {
         var itm = new TableItemNodeYcliViewModel(this, newItem);

         // During initial loading the node is added directly; later additions go through
         // Factory.AddSyncToUiThread.
         if (initial)
         {
            NodeViewModels.Add(itm);
         }
         else
         {
            Factory.AddSyncToUiThread(NodeViewModels, itm);
         }

         return itm;
      }

      return null;
   }

   /// <summary>
   /// Is called when an <see cref="ITableItemRefYcli" /> in the pattern data changes.
   /// </summary>
   private void OnTableItemChanged(object sender, EventArgs<TableItemRefYcliProperties> e)
   {
      // Maps each changed data property to the view model property that bindings observe; any
      // other value raises no property notification but is still forwarded below.
      switch (e.Argument)
      {
         case TableItemRefYcliProperties.Key:
            OnPropertyChanged(() => Key);
            break;
         // The indicator colour depends on the item colour, so both are refreshed.
         case TableItemRefYcliProperties.ItemColor:
            OnPropertyChanged(() => ItemColor);
            OnPropertyChanged(() => IndicatorColor);
            break;
         case TableItemRefYcliProperties.IsFavorite:
            OnPropertyChanged(() => IsFavorite);
            break;
         case TableItemRefYcliProperties.IsFirmware:
            OnPropertyChanged(() => IsFirmware);
            break;
         case TableItemRefYcliProperties.IsOverwritable:
            OnPropertyChanged(() => IsOverwritable);
            break;
         case TableItemRefYcliProperties.IsInSetup:
            OnPropertyChanged(() => IsInSetup);
            break;
         case TableItemRefYcliProperties.IsUsedInSintralFunction:
            OnPropertyChanged(() => IsUsedInSintralFunction);
            break;
         case TableItemRefYcliProperties.SortIndex:
            OnPropertyChanged(() => SortIndex);
            break;
         case TableItemRefYcliProperties.ItemType:
            OnPropertyChanged(() => ItemType);
            break;
         case TableItemRefYcliProperties.YcliIndex:
            OnPropertyChanged(() => YcliIndex);
            // Every node's sortable index is derived from this index, so each node is told to
            // re-notify.
            NodeViewModels.OfType<TableItemNodeYcliViewModel>().ForEach(itm => itm.UpdateIndex());
            break;
         case TableItemRefYcliProperties.MatchingName:
            OnPropertyChanged(() => MatchingName);
            break;
         case TableItemRefYcliProperties.IsFromTemplate:
            OnPropertyChanged(() => IsFromTemplate);
            break;
      }

      // Per-item listeners are notified first, then the table re-raises the change with this item
      // attached.
      itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefYcliProperties>(e.Argument));
      ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefYcliProperties>(e.Argument));
   }
}
