/*
 * Wraps one plating yarn carrier record as a bindable item of its parent table view model.
 * Property getters read straight from DataItem, and setters write back only when the value
 * differs, through TransactionManagerHelper. The color and plating color view models that match
 * the stored keys are looked up in the pattern project's tables and cached. When DataItem raises
 * TableItemChanged, the handler raises property changes, drops the stale cached lookup, and passes
 * the change on to this item's own subscribers and to the parent table. Cleanup undoes the
 * subscription made in the constructor.
 */
using System.Diagnostics;
using System.Windows.Media;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PlatingColorRef;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.PlatingYarnCarrierRef;

[DebuggerDisplay("{DebuggerDisplay}")]
public class TableItemPlatingYarnCarrierViewModel
: TableItemRefBaseViewModel<TablePlatingYarnCarrierViewModel, ITableItemRefPlatingYarnCarrier>
, ITableItemPlatingYarnCarrierViewModel
{
    /// <summary>
    /// Cached lookups for the properties of the same name; OnTableItemChanged and Cleanup reset
    /// them to null so the next read searches the table again.
    /// </summary>
    private ITableItemColorViewModel? tableItemColorViewModel;
    /// <summary>
    /// Holds ItemChanged handlers; Cleanup clears it, and OnTableItemChanged fires it for each
    /// DataItem change.
    /// </summary>
    private readonly UiWeakEvent itemChangedUiWeakEvent = new();
    private ITableItemPlatingColorViewModel? platingColorViewModel;
    /// <summary>
    /// One cache per yarn carrier slot, each paired with YarnCarrierColorNKey,
    /// YarnCarrierColorNViewModel and the YcColorNKey case in OnTableItemChanged.
    /// </summary>
    private ITableItemColorViewModel? yarnCarrierColor1ViewModel;
    private ITableItemColorViewModel? yarnCarrierColor2ViewModel;
    private ITableItemColorViewModel? yarnCarrierColor3ViewModel;
    private ITableItemColorViewModel? yarnCarrierColor4ViewModel;
    private ITableItemColorViewModel? yarnCarrierColor5ViewModel;
    private ITableItemColorViewModel? yarnCarrierColor6ViewModel;
    private ITableItemColorViewModel? yarnCarrierColor7ViewModel;
    private ITableItemColorViewModel? yarnCarrierColor8ViewModel;

    public TableItemPlatingYarnCarrierViewModel(TablePlatingYarnCarrierViewModel parentViewModel, ITableItemRefPlatingYarnCarrier tableDataItem)
    : base(parentViewModel, tableDataItem)
    {
        // The subscription must be removed in Cleanup; until then DataItem holds a reference back
        // to this view model.
        DataItem.TableItemChanged += OnTableItemChanged;
    }

    public string DebuggerDisplay => $"{nameof(TableItemPlatingYarnCarrierViewModel)} {nameof(Key)} : {Key.Key}";

    public string IndicatorText => string.Empty;

    /// <summary>
    /// Walks three parents up, from the table to the pattern collection, to reach the project's
    /// color and plating color tables.
    /// </summary>
    private IPatternCollectionViewModel PatternCollectionViewModel => ParentViewModel.ParentViewModel.ParentViewModel;

    /// <summary>
    /// ??= stores only a non-null match, so while no color has this key the table is searched again
    /// on every read. The same pattern repeats for slots 2 to 8.
    /// </summary>
    public ITableItemColorViewModel? YarnCarrierColor1ViewModel => yarnCarrierColor1ViewModel ??= PatternCollectionViewModel.PatternProjectDataViewModel.TableColorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(YarnCarrierColor1Key));

    public ITableItemColorViewModel? YarnCarrierColor2ViewModel => yarnCarrierColor2ViewModel ??= PatternCollectionViewModel.PatternProjectDataViewModel.TableColorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(YarnCarrierColor2Key));

    public ITableItemColorViewModel? YarnCarrierColor3ViewModel => yarnCarrierColor3ViewModel ??= PatternCollectionViewModel.PatternProjectDataViewModel.TableColorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(YarnCarrierColor3Key));

    public ITableItemColorViewModel? YarnCarrierColor4ViewModel => yarnCarrierColor4ViewModel ??= PatternCollectionViewModel.PatternProjectDataViewModel.TableColorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(YarnCarrierColor4Key));

    public ITableItemColorViewModel? YarnCarrierColor5ViewModel => yarnCarrierColor5ViewModel ??= PatternCollectionViewModel.PatternProjectDataViewModel.TableColorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(YarnCarrierColor5Key));

    public ITableItemColorViewModel? YarnCarrierColor6ViewModel => yarnCarrierColor6ViewModel ??= PatternCollectionViewModel.PatternProjectDataViewModel.TableColorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(YarnCarrierColor6Key));

    public ITableItemColorViewModel? YarnCarrierColor7ViewModel => yarnCarrierColor7ViewModel ??= PatternCollectionViewModel.PatternProjectDataViewModel.TableColorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(YarnCarrierColor7Key));

    public ITableItemColorViewModel? YarnCarrierColor8ViewModel => yarnCarrierColor8ViewModel ??= PatternCollectionViewModel.PatternProjectDataViewModel.TableColorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(YarnCarrierColor8Key));

    /// <summary>
    /// Goes through the ItemColor setter, so a new color becomes a DataColor and is written inside
    /// a transaction; assigning the current color does nothing.
    /// </summary>
    public Color Color
    {
        get => ItemColor.Color;
        set
        {
            if (ItemColor.Color != value)
            {
                ItemColor = new DataColor(value);
            }
        }
    }

    /// <summary>
    /// Matches the color table by this item's own Key, not by any yarn carrier key, which is why a
    /// Key change resets this cache.
    /// </summary>
    public ITableItemColorViewModel? TableItemColorViewModel => tableItemColorViewModel ??= PatternCollectionViewModel.PatternProjectDataViewModel.TableColorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(Key));

    public string Description
    {
        get => DataItem.Description;
        set
        {
            // Skipping equal values avoids an empty transaction and a TableItemChanged event that
            // would refresh bindings for no change.
            if (!Description.Equals(value))
            {
                TransactionManagerHelper.UseTransaction(TransactionId.None, () => DataItem.Description = value);
            }
        }
    }

    public DataColor ItemColor
    {
        get => DataItem.ItemColor;
        set
        {
            if (!ItemColor.Equals(value))
            {
                TransactionManagerHelper.UseTransaction(TransactionId.None, () => DataItem.ItemColor = value);
            }
        }
    }

    /// <summary>
    /// Builds a new array on every read, always eight entries in slot order 1 to 8, whatever value
    /// each slot holds.
    /// </summary>
    public Key16[] YarnCarrierColorKeys => [YarnCarrierColor1Key, YarnCarrierColor2Key, YarnCarrierColor3Key, YarnCarrierColor4Key, YarnCarrierColor5Key, YarnCarrierColor6Key, YarnCarrierColor7Key, YarnCarrierColor8Key];

    public Key16 PlatingColorKey
    {
        get => DataItem.PlatingColorKey;
        set
        {
            if (!PlatingColorKey.Equals(value))
            {
                TransactionManagerHelper.UseTransaction(TransactionId.None, () => DataItem.PlatingColorKey = value);
            }
        }
    }

    /// <summary>
    /// Searches TablePlatingColorViewModel rather than the color table; the PlatingColorKey case of
    /// OnTableItemChanged resets the cache.
    /// </summary>
    public ITableItemPlatingColorViewModel? PlatingColorViewModel => platingColorViewModel ??= PatternCollectionViewModel.PatternProjectDataViewModel.TablePlatingColorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(PlatingColorKey));

    public Key16 YarnCarrierColor1Key
    {
        get => DataItem.YcColor1Key;
        set
        {
            if (!YarnCarrierColor1Key.Equals(value))
            {
                TransactionManagerHelper.UseTransaction(TransactionId.None, () => DataItem.YcColor1Key = value);
            }
        }
    }

    public Key16 YarnCarrierColor2Key
    {
        get => DataItem.YcColor2Key;
        set
        {
            if (!YarnCarrierColor2Key.Equals(value))
            {
                TransactionManagerHelper.UseTransaction(TransactionId.None, () => DataItem.YcColor2Key = value);
            }
        }
    }

    public Key16 YarnCarrierColor3Key
    {
        get => DataItem.YcColor3Key;
        set
        {
            if (!YarnCarrierColor3Key.Equals(value))
            {
                TransactionManagerHelper.UseTransaction(TransactionId.None, () => DataItem.YcColor3Key = value);
            }
        }
    }

    public Key16 YarnCarrierColor4Key
    {
        get => DataItem.YcColor4Key;
        set
        {
            if (!YarnCarrierColor4Key.Equals(value))
            {
                TransactionManagerHelper.UseTransaction(TransactionId.None, () => DataItem.YcColor4Key = value);
            }
        }
    }

    public Key16 YarnCarrierColor5Key
    {
        get => DataItem.YcColor5Key;
        set
        {
            if (!YarnCarrierColor5Key.Equals(value))
            {
                TransactionManagerHelper.UseTransaction(TransactionId.None, () => DataItem.YcColor5Key = value);
            }
        }
    }

    public Key16 YarnCarrierColor6Key
    {
        get => DataItem.YcColor6Key;
        set
        {
            if (!YarnCarrierColor6Key.Equals(value))
            {
                TransactionManagerHelper.UseTransaction(TransactionId.None, () => DataItem.YcColor6Key = value);
            }
        }
    }

    public Key16 YarnCarrierColor7Key
    {
        get => DataItem.YcColor7Key;
        set
        {
            if (!YarnCarrierColor7Key.Equals(value))
            {
                TransactionManagerHelper.UseTransaction(TransactionId.None, () => DataItem.YcColor7Key = value);
            }
        }
    }

    public Key16 YarnCarrierColor8Key
    {
        get => DataItem.YcColor8Key;
        set
        {
            if (!YarnCarrierColor8Key.Equals(value))
            {
                TransactionManagerHelper.UseTransaction(TransactionId.None, () => DataItem.YcColor8Key = value);
            }
        }
    }

    /// <summary>
    /// Forwards DataItem.NonZeroYcColorKeys directly, without the eight-slot layout of
    /// YarnCarrierColorKeys.
    /// </summary>
    public IEnumerable<Key16> YarnCarrierColors => DataItem.NonZeroYcColorKeys;

    /// <summary>
    /// Forwarded from DataItem as is; each tuple pairs a color key with a second key.
    /// </summary>
    public IEnumerable<(Key16 colorKey, Key16 ypiKey)> ColorAndYpiKeys => DataItem.ColorAndYpiKeys;

    /// <summary>
    /// Orders items of this type by the difference of their numeric keys: keys 3 and 7 give 3 - 7 =
    /// -4, so key 3 sorts first, and equal keys give 0. Any other object is compared by the base
    /// class.
    /// </summary>
    public override int CompareTo(object? obj)
    {
        return obj is TableItemPlatingYarnCarrierViewModel itm ? Key.Key - itm.Key.Key : base.CompareTo(obj);
    }

    /// <summary>
    /// Handlers are kept in the UiWeakEvent rather than a delegate field, and are raised after
    /// every DataItem change that OnTableItemChanged receives.
    /// </summary>
    public event EventHandler<EventArgs<TableItemRefPlatingYarnCarrierProperties>> ItemChanged
    {
        add => itemChangedUiWeakEvent.Add(value);
        remove => itemChangedUiWeakEvent.Remove(value);
    }

    /// <summary>
    /// Unsubscribes from DataItem, drops every cached lookup, and removes all ItemChanged handlers,
    /// so no further change notifications come from this item.
    /// </summary>
    public override void Cleanup()
    {
        DataItem.TableItemChanged -= OnTableItemChanged;
        tableItemColorViewModel = null;
        platingColorViewModel = null;
        yarnCarrierColor1ViewModel = null;
        yarnCarrierColor2ViewModel = null;
        yarnCarrierColor3ViewModel = null;
        yarnCarrierColor4ViewModel = null;
        yarnCarrierColor5ViewModel = null;
        yarnCarrierColor6ViewModel = null;
        yarnCarrierColor7ViewModel = null;
        yarnCarrierColor8ViewModel = null;
        itemChangedUiWeakEvent.Clear();
    }

    public override string ToString() => DebuggerDisplay;

    /// <summary>
    /// Runs for every DataItem change. For a key property, it raises the key property, nulls that
    /// key's cached view model, then raises the view model property. Clearing before raising makes
    /// a bound getter search again with the new key instead of returning the old match.
    /// </summary>
    private void OnTableItemChanged(object? sender, EventArgs<TableItemRefPlatingYarnCarrierProperties> eventArgs)
    {
        switch (eventArgs.Argument)
        {
            // A Key change also affects the color lookup, since TableItemColorViewModel matches on
            // Key.
            case TableItemRefPlatingYarnCarrierProperties.Key:
                OnPropertyChanged(() => Key);
                tableItemColorViewModel = null;
                OnPropertyChanged(() => TableItemColorViewModel);
                break;
            // Color and ItemColor both read DataItem.ItemColor, so both are raised.
            case TableItemRefPlatingYarnCarrierProperties.ItemColor:
                OnPropertyChanged(() => Color);
                OnPropertyChanged(() => ItemColor);
                break;
            case TableItemRefPlatingYarnCarrierProperties.Description:
                OnPropertyChanged(() => Description);
                break;
            // Same clear-then-notify order as the yarn carrier slots below, but for the plating
            // color table.
            case TableItemRefPlatingYarnCarrierProperties.PlatingColorKey:
                OnPropertyChanged(() => PlatingColorKey);
                platingColorViewModel = null;
                OnPropertyChanged(() => PlatingColorViewModel);
                break;
            // Cases 1 to 8 map YcColorNKey to the matching key, cache and view model properties; a
            // slot's case must reset its own cache or that slot shows its previous color.
            case TableItemRefPlatingYarnCarrierProperties.YcColor1Key:
                OnPropertyChanged(() => YarnCarrierColor1Key);
                yarnCarrierColor1ViewModel = null;
                OnPropertyChanged(() => YarnCarrierColor1ViewModel);
                break;
            case TableItemRefPlatingYarnCarrierProperties.YcColor2Key:
                OnPropertyChanged(() => YarnCarrierColor2Key);
                yarnCarrierColor2ViewModel = null;
                OnPropertyChanged(() => YarnCarrierColor2ViewModel);
                break;
            case TableItemRefPlatingYarnCarrierProperties.YcColor3Key:
                OnPropertyChanged(() => YarnCarrierColor3Key);
                yarnCarrierColor3ViewModel = null;
                OnPropertyChanged(() => YarnCarrierColor3ViewModel);
                break;
            case TableItemRefPlatingYarnCarrierProperties.YcColor4Key:
                OnPropertyChanged(() => YarnCarrierColor4Key);
                yarnCarrierColor4ViewModel = null;
                OnPropertyChanged(() => YarnCarrierColor4ViewModel);
                break;
            case TableItemRefPlatingYarnCarrierProperties.YcColor5Key:
                OnPropertyChanged(() => YarnCarrierColor5Key);
                yarnCarrierColor5ViewModel = null;
                OnPropertyChanged(() => YarnCarrierColor5ViewModel);
                break;
            case TableItemRefPlatingYarnCarrierProperties.YcColor6Key:
                OnPropertyChanged(() => YarnCarrierColor6Key);
                yarnCarrierColor6ViewModel = null;
                OnPropertyChanged(() => YarnCarrierColor6ViewModel);
                break;
            case TableItemRefPlatingYarnCarrierProperties.YcColor7Key:
                OnPropertyChanged(() => YarnCarrierColor7Key);
                yarnCarrierColor7ViewModel = null;
                OnPropertyChanged(() => YarnCarrierColor7ViewModel);
                break;
            case TableItemRefPlatingYarnCarrierProperties.YcColor8Key:
                OnPropertyChanged(() => YarnCarrierColor8Key);
                yarnCarrierColor8ViewModel = null;
                OnPropertyChanged(() => YarnCarrierColor8ViewModel);
                break;
        }
        // Runs for every argument, including one with no case above, so subscribers and the parent
        // hear of each change. Each gets its own EventArgs carrying the same property value.
        itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefPlatingYarnCarrierProperties>(eventArgs.Argument));
        ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefPlatingYarnCarrierProperties>(eventArgs.Argument));
    }
}
