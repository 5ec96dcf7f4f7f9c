/*
 * Presents one color schema table row to the UI and keeps it in step with its data item. Setters
 * write through transactions, and only when the value differs. Property notifications and the item
 * and table ItemChanged events come from the data item's TableItemChanged event, not from the
 * setters. The yarn properties look the yarn key up in the project's yarn element collection.
 * NotCombinableItems mirrors the key array as resolved view models: InitNotCombinableItems builds
 * it once all table items exist, and UpdateNotCombinableItems adjusts it after each change of the
 * array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection.Common;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorSchemaRef;

public class TableItemColorSchemaViewModel :
    TableItemRefBaseViewModel<TableColorSchemaViewModel, ITableItemRefColorSchema>, ITableItemColorSchemaViewModel
{
    /// <summary>
    /// Backs this item's own ItemChanged event and is cleared in Cleanup.
    /// </summary>
    private readonly UiWeakEvent itemChangedUiWeakEvent = new();

    /// <summary>
    /// Replaced rather than mutated, and may hold null where a key matched no item in the table.
    /// </summary>
    private IEnumerable<ITableItemColorSchemaViewModel> notCombinableItems;

    public TableItemColorSchemaViewModel(
        [NotNull] TableColorSchemaViewModel parentViewModel,
        [NotNull] ITableItemRefColorSchema tableDataItem) : base(parentViewModel, tableDataItem)
    {
        // Unsubscribed in Cleanup.
        DataItem.TableItemChanged += OnTableItemChanged;

        notCombinableItems = new List<ITableItemColorSchemaViewModel>();
    }

    public YarnKey YarnKey
    {
        get => DataItem.YarnKey;
        set
        {
            if (YarnKey != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.GenericTextBoxChanged, () => DataItem.YarnKey = value);
            }
        }
    }

    /// <summary>
    /// Null when the project has no yarn element collection view model.
    /// </summary>
    public IYarnElementViewModel YarnElementViewModel => ParentViewModel.PatternProjectDataViewModel.YarnElementCollectionViewModel?.GetYarnElementViewModel(YarnKey);

    public IYarnColorCombinationViewModel YarnColorCombinationViewModel
    {
        get
        {
            IYarnColorCombinationViewModel combination = null;

            // Only texture and type view models carry a color collection, so any other element, or
            // none, leaves the combination null.
            switch (YarnElementViewModel)
            {
                case YarnTextureViewModel yarnTextureViewModel:
                    combination = yarnTextureViewModel.YarnColorCollectionViewModel.GetCombinationByYarnKey(YarnKey);
                    break;
                case YarnTypeViewModel yarnTypeViewModel:
                    combination = yarnTypeViewModel.YarnColorCollectionViewModel.GetCombinationByYarnKey(YarnKey);
                    break;
            }

            return combination;
        }
    }

    public BitmapSource YarnElementPreview
    {
        get
        {
            IYarnColorCombinationViewModel combination = null;

            switch (YarnElementViewModel)
            {
                case YarnTextureViewModel yarnTextureViewModel:
                    combination = yarnTextureViewModel.YarnColorCollectionViewModel.GetCombinationByYarnKey(YarnKey);
                    break;
                case YarnTypeViewModel yarnTypeViewModel:
                    combination = yarnTypeViewModel.YarnColorCollectionViewModel.GetCombinationByYarnKey(YarnKey);
                    break;
            }

            // Without a color combination for this key, the element's own large preview is shown.
            if (combination == null)
            {
                return YarnElementViewModel.LargePreview;
            }
            
            return combination.Preview;
        }
    }

    public bool CanBeUsedAsGroundColor
    {
        get => DataItem.CanBeUsedAsGroundColor;
        set
        {
            if (CanBeUsedAsGroundColor != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.GenericTextBoxChanged, () => DataItem.CanBeUsedAsGroundColor = value);
            }
        }
    }

    public bool CanBeUsedAsSecondColor
    {
        get => DataItem.CanBeUsedAsSecondColor;
        set
        {
            if (CanBeUsedAsSecondColor != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.GenericTextBoxChanged,
                    () => DataItem.CanBeUsedAsSecondColor = value);
            }
        }
    }

    [NotNull]
    public Key16[] SchemaItemKeysNotCombinable
    {
        get => DataItem.SchemaItemKeysNotCombinable;
        set
        {
            // Arrays compare by reference here, so assigning a new array with the same keys still
            // writes it.
            if (SchemaItemKeysNotCombinable != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.GenericTextBoxChanged,
                    () => DataItem.SchemaItemKeysNotCombinable = value);
            }
        }
    }

    public IEnumerable<ITableItemColorSchemaViewModel> NotCombinableItems => notCombinableItems;

    public override int CompareTo(object obj)
    {
        if (obj is TableItemColorSchemaViewModel tableItemColorSchemaViewModel)
        {
            // Orders by raw key: keys 5 and 3 give 2, which places this item after the other.
            return Key.Key - tableItemColorSchemaViewModel.Key.Key;
        }

        return base.CompareTo(obj);
    }

    public event EventHandler<EventArgs<TableItemRefColorSchemaProperties>> ItemChanged
    {
        add => itemChangedUiWeakEvent.Add(value);
        remove => itemChangedUiWeakEvent.Remove(value);
    }

    public override void Cleanup()
    {
        // Detaching from the data item stops it from calling back into this view model.
        DataItem.TableItemChanged -= OnTableItemChanged;

        itemChangedUiWeakEvent.Clear();
    }

    /// <summary>
    /// Maps the changed data property to view notifications, and a yarn key change also refreshes
    /// the derived element and preview.
    /// </summary>
    private void OnTableItemChanged(object sender, EventArgs<TableItemRefColorSchemaProperties> eventArgs)
    {
        switch (eventArgs.Argument)
        {
            case TableItemRefColorSchemaProperties.Key:
                this.OnPropertyChanged(() => Key);
                break;
            case TableItemRefColorSchemaProperties.YarnKey:
                this.OnPropertyChanged(() => YarnKey);
                this.OnPropertyChanged(() => YarnElementViewModel);
                this.OnPropertyChanged(() => YarnElementPreview);
                break;
            case TableItemRefColorSchemaProperties.CanBeUsedAsGroundColor:
                this.OnPropertyChanged(() => CanBeUsedAsGroundColor);
                break;
            case TableItemRefColorSchemaProperties.CanBeUsedAsSecondColor:
                this.OnPropertyChanged(() => CanBeUsedAsSecondColor);
                break;
            case TableItemRefColorSchemaProperties.SchemaItemKeysNotCombinable:
                this.OnPropertyChanged(() => SchemaItemKeysNotCombinable);
                // The list is rebuilt before NotCombinableItems is announced, so bindings read the
                // new entries.
                UpdateNotCombinableItems();
                this.OnPropertyChanged(() => NotCombinableItems);
                break;
        }

        // Both events fire for every argument, including ones with no matching case.
        itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefColorSchemaProperties>(eventArgs.Argument));
        ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefColorSchemaProperties>(eventArgs.Argument));
    }

    public void InitNotCombinableItems()
    {
        // An empty key array leaves the current list as it is.
        if (SchemaItemKeysNotCombinable.Any())
        {
            List<ITableItemColorSchemaViewModel> list = [];

            foreach (var schemaKey in SchemaItemKeysNotCombinable)
            {
                // A key with no matching item adds null: keys 2 and 9 with only item 2 present
                // give [item 2, null].
                var result = ParentViewModel.Items.FirstOrDefault(x => x.Key.Key == schemaKey.Key);
                list.Add(result);
            }

            notCombinableItems = list;
        }
    }

    /// <summary>
    /// Reconciles the list after the key array changed, handling one added or removed key per call.
    /// Equal lengths leave the list unchanged.
    /// </summary>
    private void UpdateNotCombinableItems()
    {
        // With more entries than keys, the first non-null entry whose key is gone is dropped:
        // [item 2, item 5] with keys [2] becomes [item 2].
        if (SchemaItemKeysNotCombinable.Any() && NotCombinableItems.Count() > SchemaItemKeysNotCombinable.Length)
        {
            List<ITableItemColorSchemaViewModel> list = new(NotCombinableItems);

            // Stops after the first removal, so only one stale entry is dropped per call.
            foreach (var notCombinableItem in NotCombinableItems)
            {
                if (notCombinableItem != null && !SchemaItemKeysNotCombinable.Contains(notCombinableItem.Key))
                {
                    list.Remove(notCombinableItem);
                    break;
                }
            }

            // No resolved item is stale, so the removed key was one that matched no item.
            if (list.Count == NotCombinableItems.Count())
            {
                list.Remove(null);
            }

            notCombinableItems = list;
        }
        else if (SchemaItemKeysNotCombinable.Any() && NotCombinableItems.Count() < SchemaItemKeysNotCombinable.Length)
        {
            List<ITableItemColorSchemaViewModel> list = new(NotCombinableItems);

            foreach (var notCombinableItem in SchemaItemKeysNotCombinable)
            {
                var result = ParentViewModel.Items.FirstOrDefault(x => x.Key.Key == notCombinableItem.Key);

                if (!NotCombinableItems.Contains(result))
                {
                    list.Add(result);
                    break;
                }
            }
            
            notCombinableItems = list;
        }
        else if (!SchemaItemKeysNotCombinable.Any() && NotCombinableItems.Any())
        {
            notCombinableItems = new List<ITableItemColorSchemaViewModel>();
        }
    }
}
