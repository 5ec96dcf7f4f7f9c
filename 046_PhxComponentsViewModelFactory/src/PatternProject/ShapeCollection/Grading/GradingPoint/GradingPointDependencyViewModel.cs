/*
 * Wraps one grading point dependency record for the UI. Reads pass straight through to
 * GradingPointDependencyData, and each setter writes only when the value differs, inside a
 * GradingEditor transaction. The record's Changed event is handled by OnDataItemChanged, which
 * raises property notifications, drops the matching cached point view model and re-fires the
 * change to this object's own weak Changed subscribers. Each key property has a companion property
 * that resolves the key to a grading point view model from the grandparent's Items and caches it.
 * Cleanup detaches from the record and releases the caches and subscribers.
 */
#region Using

using System;
using System.Diagnostics;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;

#endregion Using

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;

/// <summary>
/// The debugger shows Kind together with the parent grading point's own debugger text.
/// </summary>
[DebuggerDisplay("{DebuggerDisplay}")]
public class GradingPointDependencyViewModel : BindingBase, IGradingPointDependencyViewModel
{
    /// <summary>
    /// Holds the Changed subscribers. OnDataItemChanged fires it after each data change, and
    /// Cleanup clears it.
    /// </summary>
    private readonly UiWeakEvent itemChangedUiWeakEvent = new();

    /// <summary>
    /// Caches the lookup result for KindAxisGradingPoint1. It is null until first read and is reset
    /// by OnDataItemChanged when that key changes and by Cleanup. The four fields below follow the
    /// same pattern for their own keys.
    /// </summary>
    private ITableItemGradingPointViewModel kindAxisGradingPoint1ViewModel;

    private ITableItemGradingPointViewModel kindAxisGradingPoint2ViewModel;

    private ITableItemGradingPointViewModel kindMirrorGradingPointAxisViewModel;

    private ITableItemGradingPointViewModel kindMirrorGradingPointMirroredViewModel;

    private ITableItemGradingPointViewModel kindPositionGradingPointViewModel;

    /// <summary>
    /// Initializes a new instance of the <see cref="GradingPointDependencyViewModel"/> class.
    /// </summary>
    public GradingPointDependencyViewModel(TableItemGradingPointViewModel parentViewModel, IGradingPointDependencyRef gradingPointDependencyRef)
    {
        ParentViewModel = parentViewModel;
        GradingPointDependencyData = gradingPointDependencyRef;
        // Cleanup removes this handler again. Until then, the data record keeps notifying this
        // view model.
        GradingPointDependencyData.Changed += OnDataItemChanged;
    }

    /// <summary>
    /// Gets the debugger display.
    /// </summary>
    /// <value>The debugger display.</value>
    public string DebuggerDisplay => $"{nameof(GradingPointDependencyViewModel)} {nameof(Kind)} : {Kind} \t {nameof(TableItemGradingPointViewModel)} : {ParentViewModel.DebuggerDisplay}";

    /// <summary>
    /// Gets the parent view model.
    /// </summary>
    /// <value>The parent view model.</value>
    public TableItemGradingPointViewModel ParentViewModel { get; }

    /// <inheritdoc />
    public void Cleanup()
    {
        // Unsubscribe first so no further data change reaches this object, then drop the cached
        // point view models and every Changed subscriber.
        GradingPointDependencyData.Changed -= OnDataItemChanged;
        kindPositionGradingPointViewModel = null;
        kindAxisGradingPoint1ViewModel = null;
        kindAxisGradingPoint2ViewModel = null;
        kindMirrorGradingPointAxisViewModel = null;
        kindMirrorGradingPointMirroredViewModel = null;
        itemChangedUiWeakEvent.Clear();
    }

    /// <inheritdoc />
    public IGradingPointDependencyRef GradingPointDependencyData { get; }

    /// <inheritdoc />
    public bool IsMirroredOnVerticalOriginAxis => Kind == GradingPointDependendyKind.Mirror
                                                  && Orientation == GradingPointDependencyOrientation.OnVerticalAxis
                                                  && KindMirrorGradingPointAxis.HasValue && KindMirrorGradingPointAxis.Value.Key == Key16.Empty.Key;

    /// <inheritdoc />
    public GradingPointDependendyKind Kind => GradingPointDependencyData.Kind;

    /// <inheritdoc />
    public Key16? KindAxisGradingPoint1
    {
        get => GradingPointDependencyData.KindAxisGradingPoint1;
        set
        {
            // Nullable Equals compares both HasValue and the value. Assigning the current key, or
            // null when it is already null, therefore opens no transaction and writes nothing.
            if (!KindAxisGradingPoint1.Equals(value))
            {
                TransactionManagerHelper.UseTransaction(TransactionId.GradingEditor, () => GradingPointDependencyData.KindAxisGradingPoint1 = value);
            }
        }
    }

    /// <inheritdoc />
    public ITableItemGradingPointViewModel KindAxisGradingPoint1ViewModel
    {
        // Resolves the key by a linear search of the grandparent's Items. Because ??= stores only
        // a non-null result, a key with no matching item is searched again on every read, while a
        // found item stays cached until OnDataItemChanged or Cleanup clears the field. Without a
        // key it returns null and leaves the cache untouched.
        get => KindAxisGradingPoint1.HasValue
            ? kindAxisGradingPoint1ViewModel ??= ParentViewModel.ParentViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(KindAxisGradingPoint1.Value))
            : null;
    }

    /// <inheritdoc />
    public Key16? KindAxisGradingPoint2
    {
        get => GradingPointDependencyData.KindAxisGradingPoint2;
        set
        {
            if (!KindAxisGradingPoint2.Equals(value))
            {
                TransactionManagerHelper.UseTransaction(TransactionId.GradingEditor, () => GradingPointDependencyData.KindAxisGradingPoint2 = value);
            }
        }
    }

    /// <inheritdoc />
    public ITableItemGradingPointViewModel KindAxisGradingPoint2ViewModel
    {
        // Uses the same lookup and caching as the first axis point, keyed by
        // KindAxisGradingPoint2.
        get => KindAxisGradingPoint2.HasValue
            ? kindAxisGradingPoint2ViewModel ??= ParentViewModel.ParentViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(KindAxisGradingPoint2.Value))
            : null;
    }

    /// <inheritdoc />
    public Key16? KindMirrorGradingPointAxis
    {
        get => GradingPointDependencyData.KindMirrorGradingPointAxis;
        set
        {
            if (!KindMirrorGradingPointAxis.Equals(value))
            {
                TransactionManagerHelper.UseTransaction(TransactionId.GradingEditor, () => GradingPointDependencyData.KindMirrorGradingPointAxis = value);
            }
        }
    }

    /// <inheritdoc />
    public ITableItemGradingPointViewModel KindMirrorGradingPointAxisViewModel
    {
        // Uses the same lookup and caching, keyed by KindMirrorGradingPointAxis.
        get => KindMirrorGradingPointAxis.HasValue
            ? kindMirrorGradingPointAxisViewModel ??= ParentViewModel.ParentViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(KindMirrorGradingPointAxis.Value))
            : null;
    }

    /// <inheritdoc />
    public Key16? KindMirrorGradingPointMirrored
    {
        get => GradingPointDependencyData.KindMirrorGradingPointMirrored;
        set
        {
            if (!KindMirrorGradingPointMirrored.Equals(value))
            {
                TransactionManagerHelper.UseTransaction(TransactionId.GradingEditor, () => GradingPointDependencyData.KindMirrorGradingPointMirrored = value);
            }
        }
    }

    /// <inheritdoc />
    public ITableItemGradingPointViewModel KindMirrorGradingPointMirroredViewModel
    {
        // Uses the same lookup and caching, keyed by KindMirrorGradingPointMirrored.
        get => KindMirrorGradingPointMirrored.HasValue
            ? kindMirrorGradingPointMirroredViewModel ??= ParentViewModel.ParentViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(KindMirrorGradingPointMirrored.Value))
            : null;
    }

    /// <inheritdoc />
    public Key16? KindPositionGradingPoint
    {
        get => GradingPointDependencyData.KindPositionGradingPoint;
        set
        {
            if (!KindPositionGradingPoint.Equals(value))
            {
                TransactionManagerHelper.UseTransaction(TransactionId.GradingEditor, () => GradingPointDependencyData.KindPositionGradingPoint = value);
            }
        }
    }

    /// <inheritdoc />
    public ITableItemGradingPointViewModel KindPositionGradingPointViewModel
    {
        // Uses the same lookup and caching, keyed by KindPositionGradingPoint.
        get => KindPositionGradingPoint.HasValue
            ? kindPositionGradingPointViewModel ??= ParentViewModel.ParentViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(KindPositionGradingPoint.Value))
            : null;
    }

    /// <inheritdoc />
    public GradingPointDependencyOrientation Orientation
    {
        get => GradingPointDependencyData.Orientation;
        set
        {
            // An unchanged enum value skips the transaction, just as in the key setters.
            if (Orientation != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.GradingEditor, () => GradingPointDependencyData.Orientation = value);
            }
        }
    }

    /// <inheritdoc />
    public event EventHandler<EventArgs<GradingPointDependencyRefProperties>> Changed
    {
        // Handlers are stored in the UiWeakEvent rather than in a delegate field, and
        // OnDataItemChanged fires them.
        add => itemChangedUiWeakEvent.Add(value);
        remove => itemChangedUiWeakEvent.Remove(value);
    }

    /// <inheritdoc />
    public override string ToString()
    {
        return DebuggerDisplay;
    }

    /// <summary>
    /// For a key property, the handler first announces the key, then clears that key's cached view
    /// model, then announces the companion property. Kind and Orientation have no cache to clear.
    /// </summary>
    private void OnDataItemChanged(object sender, EventArgs<GradingPointDependencyRefProperties> e)
    {
        switch (e.Argument)
        {
            case GradingPointDependencyRefProperties.Kind:
                OnPropertyChanged(() => Kind);

                break;
            case GradingPointDependencyRefProperties.Orientation:
                OnPropertyChanged(() => Orientation);

                break;
            case GradingPointDependencyRefProperties.KindMirrorGradingPointMirrored:
                OnPropertyChanged(() => KindMirrorGradingPointMirrored);
                // Clearing comes before the companion notification; otherwise a binding that reads
                // it in response would get the stale cached item.
                kindMirrorGradingPointMirroredViewModel = null;
                OnPropertyChanged(() => KindMirrorGradingPointMirroredViewModel);

                break;
            case GradingPointDependencyRefProperties.KindMirrorGradingPointAxis:
                OnPropertyChanged(() => KindMirrorGradingPointAxis);
                kindMirrorGradingPointAxisViewModel = null;
                OnPropertyChanged(() => KindMirrorGradingPointAxisViewModel);

                break;
            case GradingPointDependencyRefProperties.KindAxisGradingPoint1:
                OnPropertyChanged(() => KindAxisGradingPoint1);
                kindAxisGradingPoint1ViewModel = null;
                OnPropertyChanged(() => KindAxisGradingPoint1ViewModel);

                break;
            case GradingPointDependencyRefProperties.KindAxisGradingPoint2:
                OnPropertyChanged(() => KindAxisGradingPoint2);
                kindAxisGradingPoint2ViewModel = null;
                OnPropertyChanged(() => KindAxisGradingPoint2ViewModel);

                break;
            case GradingPointDependencyRefProperties.KindPositionGradingPoint:
                OnPropertyChanged(() => KindPositionGradingPoint);
                kindPositionGradingPointViewModel = null;
                OnPropertyChanged(() => KindPositionGradingPointViewModel);

                break;
        }

        // This runs after the switch for every argument, including ones with no case, so
        // subscribers see each data change with this view model as sender.
        itemChangedUiWeakEvent.FireEvent(this, new EventArgs<GradingPointDependencyRefProperties>(e.Argument));
    }
}
