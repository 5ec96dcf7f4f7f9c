using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.MultiSystemColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PlatingColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnToColorAssignmentRef;
using Phx.Translation;

#nullable enable

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;

/// <summary>
/// Represents an item in a table color repository.
/// </summary>
/// <seealso cref="TableItemRefBaseViewModel{ParentViewModel, DataItem}" />
/// <seealso cref="ITableItemColorViewModel" />
[System.Diagnostics.DebuggerDisplay("{DebuggerDisplay}")]
public class TableItemColorViewModel : TableItemRefBaseViewModel<TableColorViewModel, ITableItemRefColor>, ITableItemColorViewModel
{
    /// <summary>
    /// A dictionary mapping brush keys to their corresponding brush objects.
    /// <para>
    /// Do distinguish between different brushes the following convention is used for brush cache index1: 
    /// <para>0 => Normal (not selected) Brush</para>
    /// <para>1 => Selected Brush</para>
    /// </para>
    /// </summary>
    private readonly Dictionary<int, Brush> brushCache = [];

    /// <summary>
    /// The cached color type.
    /// </summary>
    private TableColorTypes? colorType;
    /// <summary>
    /// Weak event for <see cref="ItemChanged"/>.
    /// </summary>
    private readonly UiWeakEvent itemChangedUiWeakEvent = new();

    private bool isRecolorUpdate;

    private ITableItemMultiSystemColorViewModel? tableItemMultiSystemColorViewModel;

    private ITableItemPlatingColorViewModel? tableItemPlatingColorViewModel;

    private ITableItemYarnToColorAssignmentViewModel? tableItemYarnToColorAssignmentViewModel;


    private IOrderDataViewModel? attachedRecolorOrderDataViewModel;

    private IRecolorSlimStateViewModel? attachedRecolorSlimStateViewModel;

    /// <summary>
    /// Initializes a new instance of the <see cref="TableItemColorViewModel" /> class.
    /// </summary>
    /// <param name="parentViewModel">The parent view model.</param>
    /// <param name="tableDataItem">The table data item.</param>
    public TableItemColorViewModel(TableColorViewModel parentViewModel, ITableItemRefColor tableDataItem)
        : base(parentViewModel, tableDataItem)
    {
        // This subscription is removed in Cleanup.
        DataItem.TableItemChanged += OnTableItemChanged;
    }

    /// <summary>
    /// String to display additional debug information.
    /// </summary>
    public string DebuggerDisplay => $"{nameof(TableItemColorViewModel)} {nameof(Key)} : {Key.Key} \t {nameof(Description)} : {Description}";

    /// <summary>
    /// Gets the brush.
    /// </summary>
    public Brush Brush
    {
        get
        {
            // Slot 0 of the cache holds the normal brush and slot 1 holds the selected brush. Each
            // is built on first read and kept until UpdateBrush clears the cache.
            if (!brushCache.ContainsKey(0))
                brushCache[0] = TableColorBrushCreator.CreateBrush(this, false, true, HasSubItems, false);
            return brushCache[0];
        }
    }

    /// <summary>
    /// Gets the color type.
    /// </summary>
    public TableColorTypes ColorType
    {
        get
        {
            // Read once from the data item and cached for the life of this view model. Later
            // changes to DataItem.ColorType are not reflected here.
            colorType ??= DataItem.ColorType;
            return colorType.Value;
        }
    }

    /// <summary>
    /// Gets or sets the color in hexadecimal.
    /// </summary>
    public string ColorInHex
    {
        get { return ItemColor.ToHex(); }
        set
        {
            // The comparison with the current hex avoids opening an undo transaction when nothing
            // changes.
            if (ColorInHex != value)
            {
                var newColor = new DataColor(value);

                // The change is made inside a transaction so that it can be undone. The data item
                // then raises TableItemChanged, which refreshes the colour properties and the
                // brushes.
                TransactionManagerHelper.UseTransaction(TransactionId.ColorRefChange, () => DataItem.ItemColor = newColor);
            }
        }
    }

    /// <summary>
    /// Represents the description of a color.
    /// </summary>
    public string Description
    {
        get
        {
            switch (ColorType)
            {
                case TableColorTypes.PlatingColor:
                    // A plating colour uses the plating table's name when a matching entry exists,
                    // and otherwise falls back to the name derived from the key.
                    return TableItemPlatingColorViewModel != null
                        ? TableItemPlatingColorViewModel.PlatingColorName
                        : Key.GetPlatingColorName();
                // case TableColorTypes.EmptyColor: (other version)
                //     return TranslationManager.Translation["TableColor_EmptyColorText"].ToString();
                default:
                    // Other types store a translation identifier, so the text follows the current
                    // language. ChangeLanguage raises Description for this reason.
                    return TranslationManager.GetTextByGID(DataItem.Description);
            }
        }
        set
        {
            if (Description != value)
            {
                // A description equal to the displayed one opens no transaction.
                TransactionManagerHelper.UseTransaction(TransactionId.ColorRefDescriptionChange, () => DataItem.Description = value);
            }
        }

    }

    /// <summary>
    /// Gets a value indicating whether this instance has sub items.
    /// </summary>
    public bool HasSubItems => !IsSubItem && ParentViewModel.InternalItems.Any(itm => itm.IsSubItem && itm.MainIndex == MainIndex);

    /// <summary>
    /// The indicator index.
    /// </summary>
    public string IndicatorIndex
    {
        get
        {
            if (!IsSubItem)
                return MainIndex.ToString();
            return $"{MainIndex}/{SubIndex}";
        }
    }

    /// <summary>
    /// Gets the indicator label.
    /// </summary>
    public string IndicatorText
    {
        get
        {
            // add view info in case of empty colorRef or not used colorRef
            switch (ColorType)
            {
                // case TableColorTypes.EmptyColor: (other version)
                //     return Translation["TableColor_EmptyColorText"].ToString();
                // case TableColorTypes.OriginalState: (other version)
                //     return Description;
                case TableColorTypes.YarnColor:
                // case TableColorTypes.YarnSingle: (other version)
                    if (IsSubItem)
                        return $"{MainIndex}/{SubIndex}";
                    return MainIndex.ToString();
                case TableColorTypes.YarnCarrierColor:
                    if (IsSubItem)
                    {
                        // A sub item shows its main entry's description after "main/sub". If no
                        // main entry is found, it uses its own description instead.
                        var mainIndexColorRef = ParentViewModel.Items.FirstOrDefault(itm => itm.MainIndex == MainIndex);
                        return mainIndexColorRef != null ? $"{MainIndex}/{SubIndex} {mainIndexColorRef.Description}" : $"{MainIndex}/{SubIndex} {Description}";
                    }
                    return $"{MainIndex} {Description}";
                case TableColorTypes.TechnicColor:
                    if (IsSubItem)
                    {
                        var mainIndexColorRef = ParentViewModel.Items.FirstOrDefault(itm => itm.MainIndex == MainIndex);
                        // Unlike Yc, a sub item without a main entry falls through and shows only
                        // the main index with its own description.
                        if (mainIndexColorRef != null)
                            return $"{MainIndex}/{SubIndex} {mainIndexColorRef.Description}";
                    }
                    return $"{MainIndex} {Description}";
                case TableColorTypes.PlatingColor:
                    return TableItemPlatingColorViewModel != null ? TableItemPlatingColorViewModel.PlatingColorName : Key.GetPlatingColorName();
                case TableColorTypes.MultiSystemColor:
                    return TableItemMultiSystemColorViewModel != null ? TableItemMultiSystemColorViewModel.MultiSystemColorName : Key.GetMultiSystemColorName();
                // case TableColorTypes.YarnChange: (other version)
                // case TableColorTypes.PreLoopChange:
                //     return Description;

                // Types not listed here, and any added later, show no indicator text.
                default:
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// Gets a description of the used Yarn Carrier
    /// </summary>
    /// <value>
    /// The table color description.
    /// </value>
    public string UsedYarnCarrier
    {
        get
        {
            // Reading this property is what starts listening for recolour updates. Without this
            // call the value would never be raised again after carrier changes.
            CheckIfRecolorStateUpdateIsAvailable();

            var patternData = ParentViewModel.ParentViewModel.PatternCollectionViewModel?.CurrentSinglePatternDataViewModel;

            if (patternData == null)
                return string.Empty;

            //In Recolor mode. Hsa to be current single pattern!
            if (patternData.OrderDataViewModel.RecolorSlimStateViewModel == null)
            {
                return string.Empty;
            }

            var yc = patternData.OrderDataViewModel.RecolorSlimStateViewModel.TableYcViewModel;

            var items = new List<ITableItemYcViewModel>();
            switch (ColorType)
            {
                // case TableColorTypes.YarnSingle: (other version)
                //     items = [.. yc.Items.Where(x => x.AssignedYarnColor.Key == Key.Key && x.IsValidForCurrentMachine && x.IsUsed)];
                //     break;
                case TableColorTypes.YarnColor:
                    items = [.. yc.Items.Where(x => x.AssignedYarnColor.Key == Key.Key && x.IsValidForCurrentMachine && x.IsUsed)];
                    break;
                case TableColorTypes.TechnicColor:
                    // Technical yarn colours are matched by the whole key against the assigned
                    // technic colours, not by Key.Key.
                    items = [.. yc.Items.Where(x => x.TechnicYarnDataViewModel.AssignedTechnicColors.Contains(Key) && x.IsValidForCurrentMachine)];
                    break;
                default:
                    // Do nothing as there are no other ColorTypes that are connected with Yc's;
                    break;
            }
            // Zero matches gives an empty cell, one match gives that carrier's description, and
            // more than one gives "..." to keep the cell short. For example, two carriers using
            // colour 5 show "...".
            var yarnCarriersEntriesCount = items.Count;
            if (yarnCarriersEntriesCount <= 0)
                return string.Empty;
            if (yarnCarriersEntriesCount > 1)
                return "...";

            return items.First().YarnCarrierColorViewModel.Description;
        }
    }

    /// <summary>
    /// Gets the total aggregation of yaCs assigned to a given color (YarnSingle,Yarn)
    /// </summary>
    /// <value>
    /// The table color description.
    /// </value>
    public string YarnColorYarnCarriers
    {
        get
        {
            var result = string.Empty;
            var patternData = ParentViewModel.ParentViewModel.PatternCollectionViewModel?.CurrentSinglePatternDataViewModel;

            if (patternData == null)
            {
                return string.Empty;
            }

            if (patternData.OrderDataViewModel.RecolorSlimStateViewModel == null)
            {
                return string.Empty;
            }

            // Lists every carrier valid for the current machine and in use whose assigned yarn
            // colour has this key. One match returns its description alone. Several are joined by
            // commas, for example "A,B,C", with the trailing comma trimmed. None gives an empty
            // string.
            var occurrencesOfThisColor = patternData.OrderDataViewModel.RecolorSlimStateViewModel.TableYcViewModel.Items.Where(x => x.AssignedYarnColor.Key == Key.Key && x.IsValidForCurrentMachine && x.IsUsed).ToList();
            if (occurrencesOfThisColor.Count == 1)
            {
                return occurrencesOfThisColor.First().YarnCarrierColorViewModel.Description;
            }
            foreach (var item in occurrencesOfThisColor)
            {
                result += item.YarnCarrierColorViewModel.Description + ",";
            }
            result = result.TrimEnd(',');
            return result;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is a sub color.
    /// </summary>
    public bool IsSubItem => DataItem.IsSubItem;

    /// <summary>
    /// The (indicator) color.
    /// </summary>
    public Color IndicatorColor
    {
        get { return ItemColor.Color; }
        set
        {
            if (IndicatorColor != value)
                ItemColor = new DataColor(value);
        }
    }

    /// <summary>
    /// Gets the item color.
    /// </summary>
    public DataColor ItemColor
    {
        get { return DataItem.ItemColor; }
        set
        {
            if (ItemColor != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ColorRefChange, () => DataItem.ItemColor = value);
            }
        }
    }

    /// <summary>
    /// Gets the main index of the color.
    /// </summary>
    public ushort MainIndex => DataItem.MainIndex;

    /// <summary>
    /// Gets the selected brush.
    /// </summary>
    public Brush SelectedBrush
    {
        get
        {
            if (!brushCache.ContainsKey(1))
                brushCache[1] = TableColorBrushCreator.CreateBrush(this, true, true, HasSubItems, false);
            return brushCache[1];
        }
    }

    /// <summary>
    /// Gets the sub index of the color.
    /// </summary>
    public ushort SubIndex => DataItem.SubIndex;

    /// <summary>
    /// Gets the table color view model.
    /// </summary>
    public ITableColorViewModel TableColorViewModel => ParentViewModel;

    /// <summary>
    /// Gets the table item multi system color view model.
    /// </summary>
    public ITableItemMultiSystemColorViewModel? TableItemMultiSystemColorViewModel
    {
        get
        {
            // The lookup result is cached once it is not null. A null result is looked up again on
            // the next read.
            return tableItemMultiSystemColorViewModel ??= this
                .ParentViewModel
                ?.ParentViewModel
                ?.TableMultiSystemColorViewModel?
                .Items
                .FirstOrDefault(itm => itm.Key.Equals(Key));
        }
    }

    /// <summary>
    /// Gets the table item plating color view model.
    /// </summary>
    public ITableItemPlatingColorViewModel? TableItemPlatingColorViewModel
    {
        get
        {
            return tableItemPlatingColorViewModel ??= this
                .ParentViewModel
                ?.ParentViewModel
                ?.TablePlatingColorViewModel?
                .Items
                .FirstOrDefault(itm => itm.Key.Equals(Key));
        }
    }

    /// <summary>
    /// Gets the table item yarn to color assignment view model.
    /// </summary>
    public ITableItemYarnToColorAssignmentViewModel? TableItemYarnToColorAssignmentViewModel
    {
        get
        {
            return tableItemYarnToColorAssignmentViewModel ??= this
                .ParentViewModel
                ?.ParentViewModel
                ?.TableYarnToColorAssignmentViewModel?
                .Items
                .FirstOrDefault(itm => itm.Key.Equals(Key));
        }
    }

    /// <summary>
    /// Compares the current instance with another object of the same type and returns an integer that indicates whether the current instance precedes, follows, or occurs in the same position in the sort order as the other object.
    /// </summary>
    /// <param name="obj">An object to compare with this instance.</param>
    /// <returns>A value that indicates the relative order of the objects being compared.</returns>
    /// <exception cref="System.ArgumentException">obj is not the same type as this instance.</exception>
    public override int CompareTo(object? obj)
    {
        if (obj is TableItemColorViewModel c)
            return Key.Key - c.Key.Key;
        return base.CompareTo(obj);
    }

    /// <summary>
    /// Called when the item hast changed.
    /// </summary>
    public event EventHandler<EventArgs<TableItemRefColorProperties>>? ItemChanged
    {
        add => itemChangedUiWeakEvent.Add(value);
        remove => itemChangedUiWeakEvent.Remove(value);
    }

    /// <summary>
    /// Called when the UI culture of a language instance changed.
    /// </summary>
    public override void ChangeLanguage()
    {
        OnPropertyChanged(() => Description);
        base.ChangeLanguage();
    }

    /// <summary>
    /// Cleanup before this instance is destroyed.
    /// </summary>
    public override void Cleanup()
    {
        // Detaching from the data item stops it from keeping this view model alive and calling
        // into it after cleanup.
        DataItem.TableItemChanged -= OnTableItemChanged;
        if (isRecolorUpdate)
        {
            // Recolour handlers are removed only if they were ever attached.
            DetactchRecolorStateUpdates();
        }

        brushCache.Clear();
        itemChangedUiWeakEvent.Clear();
    }

    /// <summary>
    /// Returns a string indicating additional debug information.
    /// </summary>
    public override string ToString()
    {
        return DebuggerDisplay;
    }

    /// <summary>
    /// Updates the brush.
    /// </summary>
    public void UpdateBrush()
    {
        // Clearing first makes the next read of either brush rebuild it, so the raised
        // notifications pick up the new colour or sub item state.
        brushCache.Clear();
        OnPropertyChanged(() => Brush);
        OnPropertyChanged(() => SelectedBrush);
    }

    /// <summary>
    /// Updates the storage that this item has sub items.
    /// </summary>
    public void UpdateHasSubItems()
    {
        // The sub item state is part of the brush, which is built from HasSubItems, so the brushes
        // must be rebuilt too.
        OnPropertyChanged(() => HasSubItems);
        UpdateBrush();
    }

    /// <summary>
    /// Reraises the used changed.
    /// </summary>
    protected override void OnUsedChanged()
    {
        // Brushes are rebuilt before the base notification, so handlers of the base event see
        // brushes that already match the new used state.
        UpdateBrush();
        base.OnUsedChanged();
    }

    /// <summary>
    /// Subscribes at most once, and only when a recolour state exists, so the yarn carrier columns
    /// refresh when carriers or technical yarns change. It is reached lazily from the
    /// UsedYarnCarrier getter, so an item whose carrier column is never read never subscribes.
    /// </summary>
    private void CheckIfRecolorStateUpdateIsAvailable()
    {
        if (isRecolorUpdate)
        {
            return;
        }

        var patternData = ParentViewModel.ParentViewModel.PatternCollectionViewModel?.CurrentSinglePatternDataViewModel;

        if (patternData == null)
            return;

        var orderData = patternData.OrderDataViewModel;
        if (orderData.RecolorSlimStateViewModel == null)
        {
            return;
        }

        // We have a recolor state update, listen to changes on yarn carriers and technical yarns
        isRecolorUpdate = true;

        // The recolour state and order data are kept so that detaching removes the handlers from
        // the same instances they were added to, even after the current pattern has changed.
        attachedRecolorSlimStateViewModel = orderData.RecolorSlimStateViewModel;
        attachedRecolorOrderDataViewModel = orderData;
        attachedRecolorSlimStateViewModel.TableYcViewModel.ItemChanged += TableYcViewModelOnItemChanged;
        attachedRecolorSlimStateViewModel.TableYcViewModel.ItemSubNodeTechnicYarnChanged += TableYcViewModelOnItemSubNodeTechnicYarnChanged;
        attachedRecolorSlimStateViewModel.TableYcViewModel.ItemSubNodeYarnCarrierChanged += TableYcViewModelOnItemSubNodeYarnCarrierChanged;
        // Leaving recolour mode arrives through this event with a null argument, which clears the
        // flag and detaches everything attached here.
        attachedRecolorOrderDataViewModel.OrderData.RecolorSlimChanged += OrderDataOnRecolorSlimChanged;
    }

    /// <summary>
    /// Both references must be present to detach. They are cleared afterwards, so a second call
    /// does nothing.
    /// </summary>
    private void DetactchRecolorStateUpdates()
    {
        if (attachedRecolorSlimStateViewModel == null)
            return;
        if (attachedRecolorOrderDataViewModel == null)
            return;

        attachedRecolorSlimStateViewModel.TableYcViewModel.ItemChanged -= TableYcViewModelOnItemChanged;
        attachedRecolorSlimStateViewModel.TableYcViewModel.ItemSubNodeTechnicYarnChanged -= TableYcViewModelOnItemSubNodeTechnicYarnChanged;
        attachedRecolorSlimStateViewModel.TableYcViewModel.ItemSubNodeYarnCarrierChanged -= TableYcViewModelOnItemSubNodeYarnCarrierChanged;
        attachedRecolorOrderDataViewModel.OrderData.RecolorSlimChanged -= OrderDataOnRecolorSlimChanged;

        attachedRecolorSlimStateViewModel = null;
        attachedRecolorOrderDataViewModel = null;
    }

    private void OnTableItemChanged(object? sender, EventArgs<TableItemRefColorProperties> eventArgs)
    {
        switch (eventArgs.Argument)
        {
            case TableItemRefColorProperties.Key:
                OnPropertyChanged(() => Key);
                break;
            case TableItemRefColorProperties.ItemColor:
                OnPropertyChanged(() => IndicatorColor);
                OnPropertyChanged(() => ItemColor);
                OnPropertyChanged(() => ColorInHex);
                UpdateBrush();

                // A main item's colour change also redraws its sub items. Their brushes are
                // cleared here because the sub items' own data did not change.
                if (!IsSubItem)
                    foreach (var itm in ParentViewModel.Items.Where(itm => itm.MainIndex == MainIndex && itm.IsSubItem).OfType<TableItemColorViewModel>())
                        itm.UpdateBrush();
                break;
            case TableItemRefColorProperties.Description:
                OnPropertyChanged(() => Description);
                break;
        }
        // Both listeners are notified for every property, including ones not handled by the switch
        // above.
        itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefColorProperties>(eventArgs.Argument));
        ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefColorProperties>(eventArgs.Argument));
    }

    private void OrderDataOnRecolorSlimChanged(object? sender, EventArgs<IRecolorSlimStateData?> e)
    {
        //In Non-Recolor mode
        if (e.Argument == null)
        {
            // Cleared so that the next read of UsedYarnCarrier in a new recolour session can
            // attach again to the new state.
            isRecolorUpdate = false;
            DetactchRecolorStateUpdates();
        }
    }

    private void TableYcViewModelOnItemChanged(object? sender, EventArgs<ITableItemYcViewModel, TableItemRefYcProperties> e)
    {
        OnPropertyChanged(() => UsedYarnCarrier);
        OnPropertyChanged(() => YarnColorYarnCarriers);
    }

    private void TableYcViewModelOnItemSubNodeTechnicYarnChanged(object? sender, EventArgs<ITechnicYarnDataViewModel, TableItemRefTechnicColorProperties> e)
    {
        if (ColorType == TableColorTypes.TechnicColor)
            OnPropertyChanged(() => UsedYarnCarrier);
    }

    private void TableYcViewModelOnItemSubNodeYarnCarrierChanged(object? sender, EventArgs<IYcDataViewModel, YcProperties> e)
    {
        OnPropertyChanged(() => UsedYarnCarrier);
        OnPropertyChanged(() => YarnColorYarnCarriers);
    }
}
