/*
 * Wraps a jacquard color reference record as a bindable view model for one table row. Setters skip
 * unchanged values and otherwise write to the data item inside a named transaction, without
 * raising notifications themselves. Notifications come back through the data item's Changed event:
 * OnDataItemChanged raises the matching PropertyChanged notifications, then relays the same
 * property id to ItemChanged subscribers. The resolved color view model is cached and discarded
 * when the color key changes. Cleanup detaches from the data item and drops subscribers and the
 * cache.
 */
using System;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.JacquardRef;

/// <summary>
/// TableItemJacquardColorViewModel
/// </summary>
public class TableItemJacquardColorViewModel : BindingBase, ITableItemJacquardColorViewModel
{
    /// <summary>
    /// Cache for ColorItemViewModel; null means not yet resolved, or reset by a ColorKey change or
    /// by Cleanup.
    /// </summary>
    private ColorRef.ITableItemColorViewModel? colorItemViewModel;
    /// <summary>
    /// Holds the ItemChanged subscribers; the event's add and remove forward here, and Cleanup
    /// clears it.
    /// </summary>
    private readonly UiWeakEvent itemChangedUiWeakEvent = new();

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="parentViewModel"></param>
    /// <param name="jacquardColorItemRef"></param>
    public TableItemJacquardColorViewModel(TableItemJacquardViewModel parentViewModel, Data.PatternData.Tables.IJacquardColorItemRef jacquardColorItemRef)
    {
        ParentViewModel = parentViewModel;
        DataItem = jacquardColorItemRef;
        // The handler keeps this instance reachable from the data item until Cleanup removes it.
        DataItem.Changed += OnDataItemChanged;
    }

    /// <summary>
    /// IsRelief
    /// </summary>
    public bool IsRelief => SortIndexSequence1 == ParentViewModel.IndexOfReliefColor;

    /// <summary>
    /// ColorKey
    /// </summary>
    public Key16 ColorKey
    {
        get { return DataItem.ColorKey; }

        set
        {
            // An equal key returns at once, so no transaction is opened for a no-op;
            // PropertyChanged comes later from OnDataItemChanged, not from this setter.
            if (!ColorKey.Equals(value))
            {
                TransactionManagerHelper.UseTransaction(TransactionId.CCTableItemJacquardColorKeyPropertyChangedFromTableItemViewModel, () => DataItem.ColorKey = value);
            }
        }
    }

    public ColorRef.ITableItemColorViewModel? ColorItemViewModel
    {
        get
        {
            if (colorItemViewModel != null)
            {
                return colorItemViewModel;
            }

            // Walks the parent chain from the jacquard row through its parent and the project data
            // to the color table.
            var tableColor = ParentViewModel.ParentViewModel.PatternProjectDataViewModel.TableColorViewModel;

            // The assignment caches the first color whose Key equals ColorKey, but a missing color
            // leaves the cache null, so that lookup runs again on every read.
            return colorItemViewModel = tableColor.Items.FirstOrDefault(itm => itm.Key.Equals(ColorKey));
        }
    }

    /// <summary>
    /// DataItem
    /// </summary>
    public Data.PatternData.Tables.IJacquardColorItemRef DataItem { get; }

    /// <summary>
    /// IsColorAddedByUser
    /// </summary>
    public bool IsColorAddedByUser
    {
        get
        {
            return DataItem.IsColorAddedByUser;
        }

        set
        {
            if (IsColorAddedByUser != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.CCTableItemJacquardColorIsColorAddedByUserPropertyChangedFromTableItemViewModel, () => DataItem.IsColorAddedByUser = value);
            }
        }
    }

    /// <summary>
    /// ParentViewModel
    /// </summary>
    public TableItemJacquardViewModel ParentViewModel { get; }

    /// <summary>
    /// SortIndexSequence1
    /// </summary>
    public int SortIndexSequence1
    {
        get { return DataItem.SortIndexSequence1; }

        set
        {
            if (SortIndexSequence1 != value)
            {
                // IsRelief compares this value with the parent's IndexOfReliefColor. For example,
                // with IndexOfReliefColor 3, changing this from 2 to 3 turns IsRelief from false
                // to true.
                TransactionManagerHelper.UseTransaction(TransactionId.CCTableItemJacquardColorSortIndexSequence1PropertyChangedFromTableItemViewModel, () => DataItem.SortIndexSequence1 = value);
            }
        }
    }

    /// <summary>
    /// SortIndexSequence2
    /// </summary>
    public int SortIndexSequence2
    {
        get { return DataItem.SortIndexSequence2; }

        set
        {
            if (SortIndexSequence2 != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.CCTableItemJacquardColorSortIndexSequence2PropertyChangedFromTableItemViewModel, () => DataItem.SortIndexSequence2 = value);
            }
        }
    }

    /// <summary>
    /// StitchLengthFrontKey
    /// </summary>
    public Key16 StitchLengthFrontKey
    {
        get { return DataItem.StitchLengthFrontKey; }

        set
        {
            if (!StitchLengthFrontKey.Equals(value))
            {
                TransactionManagerHelper.UseTransaction(TransactionId.CCTableItemJacquardColorStitchLengthFrontKeyPropertyChangedFromTableItemViewModel, () => DataItem.StitchLengthFrontKey = value);
            }
        }
    }

    /// <summary>
    /// StitchLengthRearKey
    /// </summary>
    public Key16 StitchLengthRearKey
    {
        get { return DataItem.StitchLengthRearKey; }

        set
        {
            if (!StitchLengthRearKey.Equals(value))
            {
                TransactionManagerHelper.UseTransaction(TransactionId.CCTableItemJacquardColorStitchLengthRearKeyPropertyChangedFromTableItemViewModel, () => DataItem.StitchLengthRearKey = value);
            }
        }
    }

    /// <summary>
    /// ItemChanged
    /// </summary>
    public event EventHandler<EventArgs<JacquardColorItemRefProperties>> ItemChanged
    {
        // The event has no backing field; both accessors forward to the UiWeakEvent.
        add => itemChangedUiWeakEvent.Add(value);
        remove => itemChangedUiWeakEvent.Remove(value);
    }

    private void OnDataItemChanged(object? sender, EventArgs<JacquardColorItemRefProperties> e)
    {
        // A property id not listed here gets no PropertyChanged but is still relayed to
        // ItemChanged below.
        switch (e.Argument)
        {
            case JacquardColorItemRefProperties.ColorKey:
            {
                OnPropertyChanged(() => ColorKey);
                // The cache must be cleared before the ColorItemViewModel notification, so a
                // binding that rereads it resolves against the new key instead of getting the
                // stale color.
                colorItemViewModel = null;
                OnPropertyChanged(() => ColorItemViewModel);

                break;
            }

            case JacquardColorItemRefProperties.IsColorAddedByUser:
            {
                OnPropertyChanged(() => IsColorAddedByUser);
                break;
            }

            case JacquardColorItemRefProperties.StitchLengthFrontKey:
            {
                OnPropertyChanged(() => StitchLengthFrontKey);
                break;
            }

            case JacquardColorItemRefProperties.StitchLengthRearKey:
            {
                OnPropertyChanged(() => StitchLengthRearKey);
                break;
            }

            case JacquardColorItemRefProperties.SortIndexSequence1:
            {
                OnPropertyChanged(() => SortIndexSequence1);
                // IsRelief is derived from SortIndexSequence1, so its binding has to be refreshed
                // as well.
                UpdateRelief();
                break;
            }

            case JacquardColorItemRefProperties.SortIndexSequence2:
            {
                OnPropertyChanged(() => SortIndexSequence2);
                break;
            }
        }

        // Runs after the view model's own notifications, with this instance as sender and a new
        // args object carrying the same property id.
        itemChangedUiWeakEvent.FireEvent(this, new EventArgs<JacquardColorItemRefProperties>(e.Argument));
    }

    /// <inheritdoc />
    public void Cleanup()
    {
        // Unsubscribing first keeps later data changes from reaching an instance that is being
        // torn down.
        DataItem.Changed -= OnDataItemChanged;
        itemChangedUiWeakEvent.Clear();
        colorItemViewModel = null;
    }

    /// <summary>
    /// UpdateRelief
    /// </summary>
    public void UpdateRelief()
    {
        // IsRelief is computed on each read, so raising the notification is all that is needed to
        // refresh it.
        OnPropertyChanged(() => IsRelief);
    }
}
