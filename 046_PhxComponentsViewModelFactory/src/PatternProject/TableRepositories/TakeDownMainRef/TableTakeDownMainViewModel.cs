/*
 * Manages the take-down main reference table: it wraps the table data (DataTable), keeps one item
 * view model per data item in InternalItems and passes table and item changes on through two weak
 * events. The constructor builds item view models for the rows already present, sets the used and
 * referenced flags, sets up the IndexDirect validator and only then subscribes to table property
 * changes. Item view models report their changes back through FireItemChangeEvent. The display
 * name is a translation key; SetDisplayNameResource switches the key and rebuilds DisplayName.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Validation;
using ValidationHelper = Phx.Components.ViewModelFactory.Base.ValidationHelper;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Translation;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef;

public class TableTakeDownMainViewModel :
    TableRefParameterBaseViewModel<ITableRefTakeDownMain, ITableItemRefTakeDownMain, ITableItemTakeDownMainViewModel, ITableItemRefNodeTakeDownMain,
        ITableItemNodeTakeDownMainViewModel>, ITableTakeDownMainViewModel
{
    private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();
    private readonly UiWeakEvent tablePropertyChangedUiWeakEvent = new UiWeakEvent();

    /// <summary>
    /// Translation key used for DisplayName until SetDisplayNameResource sets another one.
    /// </summary>
    private string displayNameResource = "SymbolView_Tooltip_TitleWazTypeUndefined";

    public TableTakeDownMainViewModel(PatternProjectDataViewModel parentViewModel, ITableRefTakeDownMain table) : base(parentViewModel, table)
    {
        BackgroundColor = ApplicationSettings.DefaultColors.ColorGroupTakeDown;
        IconResource = nameof(ResourceHelper.TakeDownModuleCd16);
        IconWhiteResource = IconResource + "_White";

        ParentViewModel = parentViewModel;

        // Existing rows go through the same OnItemAdded path as new ones, so they also get a sort
        // index and a view model.
        foreach (var item in DataTable)
        {
            OnItemAdded(item);
        }

        // Called only after the loop, once every existing row has its item view model.
        InitUsedFlags();
        InitReferencedFlags();

        //Init IndexDirect Rule
        IndexDirectValidation = new Validator();
        // IndexDirect values are accepted only from 1 to 50.
        var rule = new ValidationHelper.IndexDirectRule { Minimum = 1, Maximum = 50 };
        IndexDirectValidation.AddRule(rule);

        // Subscribed last, so table changes during construction raise no notifications.
        DataTable.TablePropertyChanged += OnTablePropertyChanged;
    }

    public bool IsShowWMFData
    {
        get => DataTable.IsShowWMFData;
        set
        {
            if (IsShowWMFData != value)
            {
                // The transaction is opened only on a real change; the notification arrives later
                // through OnTablePropertyChanged.
                TransactionManagerHelper.UseTransaction(TransactionId.TableTakeDownMainRefIsShowWMFData, () => DataTable.IsShowWMFData = value);
            }
        }
    }

    public bool IsShowWBFData
    {
        get => DataTable.IsShowWBFData;
        set
        {
            if (IsShowWBFData != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.TableTakeDownMainRefIsShowWBFData, () => DataTable.IsShowWBFData = value);
            }
        }
    }

    /// <summary>
    /// Gets the Displayname.
    /// </summary>
    public string DisplayNameResource
    {
        get => displayNameResource;

        private set
        {
            // Returning early on an equal key avoids a needless change notification.
            if (DisplayNameResource == value)
            {
                return;
            }

            displayNameResource = value;
            OnAutoPropertyChanged();
        }
    }

    public Validator IndexDirectValidation { get; }

    #region Overrides

    public override ITableItemRefTakeDownMain CreateItem()
    {
        var item = base.CreateItem();
        // Each newly created item starts with its main node value set to 0.
        item.MainNode.Value = 0;
        return item;
    }

    #endregion

    #region Events

    /// <summary>
    ///     Triggered when one of the items in this repository changed.
    /// </summary>
    public event EventHandler<EventArgs<ITableItemTakeDownMainViewModel, TableItemRefTakeDownMainProperties>> ItemChanged
    {
        add => itemChangedUiWeakEvent.Add(value);
        remove => itemChangedUiWeakEvent.Remove(value);
    }

    /// <summary>
    ///     Triggered when the reference table properties have changed.
    /// </summary>
    public event EventHandler<EventArgs<TableRefTakeDownMainProperties>> TablePropertyChanged
    {
        add => tablePropertyChangedUiWeakEvent.Add(value);
        remove => tablePropertyChangedUiWeakEvent.Remove(value);
    }

    /// <summary>
    /// Detaches from the table and drops item-change listeners before the base cleanup runs.
    /// </summary>
    public override void Cleanup()
    {
        DataTable.TablePropertyChanged -= OnTablePropertyChanged;
        itemChangedUiWeakEvent.Clear();
        base.Cleanup();
    }

    /// <summary>
    /// Item view models call this to publish their change as a table-level ItemChanged event that
    /// carries both the item and the changed property.
    /// </summary>
    internal void FireItemChangeEvent(TableItemTakeDownMainViewModel tableItemTakeDownMainViewModel,
        EventArgs<TableItemRefTakeDownMainProperties> e)
    {
        itemChangedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemTakeDownMainViewModel, TableItemRefTakeDownMainProperties>(tableItemTakeDownMainViewModel, e.Argument));
    }

    #endregion

    /// <summary>
    /// This method must be called after the creation of the reference table. Therefore several addition fields has to be prepared first.
    /// </summary>
    /// <returns>The item view model, or null if the item is already present.</returns>
    protected sealed override ITableItemTakeDownMainViewModel OnItemAdded(ITableItemRefTakeDownMain item)
    {
        // The duplicate check compares data objects, so a data item that already has a view model
        // gets null back.
        if (MyItems.All(itm => itm.DataItem != item))
        {
            // A SortIndex of 0 counts as unset: the item goes after the items with the same
            // IsFirmware flag, so with two firmware items already present, a new firmware item
            // gets 3.
            if (item.SortIndex == 0)
            {
                item.SortIndex = (ushort)(InternalItems.Count(itm => itm.IsFirmware == item.IsFirmware) + 1);
            }

            var itemViewModel = new TableItemTakeDownMainViewModel(this, item);

            // The new view model is added with AddSyncToUiThread.
            InternalItems.AddSyncToUiThread(itemViewModel);

            return itemViewModel;
        }

        return null;
    }

    protected override void SetBaseInformation()
    {
        // Looks up the current key in Translation and stores the result as the shown DisplayName.
        DisplayName = Translation[DisplayNameResource].ToString();
    }

    /// <summary>
    /// Setting the key alone only raises its own notification; calling SetBaseInformation
    /// afterwards refreshes DisplayName as well.
    /// </summary>
    internal void SetDisplayNameResource(string s)
    {
        DisplayNameResource = s;
        SetBaseInformation();
    }

    #region EventHandler

    private void OnTablePropertyChanged(object sender, EventArgs<TableRefTakeDownMainProperties> e)
    {
        // Only the two show flags map to properties of this view model; any other argument is only
        // forwarded.
        switch (e.Argument)
        {
            case TableRefTakeDownMainProperties.IsShowWMFData:
                OnPropertyChanged(() => IsShowWMFData);
                break;
            case TableRefTakeDownMainProperties.IsShowWBFData:
                OnPropertyChanged(() => IsShowWBFData);
                break;
        }

        // Every table property change is passed on to the TablePropertyChanged listeners, whether
        // or not a case above handled it.
        tablePropertyChangedUiWeakEvent.FireEvent(this, new EventArgs<TableRefTakeDownMainProperties>(e.Argument));
    }

    #endregion

}
