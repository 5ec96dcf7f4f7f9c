/*
 * Wraps one multi-step widening item for data binding. Reads pass straight through to the data
 * item, and a setter opens a transaction only when the new value differs. Each value change
 * arrives back through the data item's Changed event, which is turned into a property-changed
 * notification and then passed on to ItemChanged subscribers. Cleanup detaches from the data item
 * and drops those subscribers.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

#endregion

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node;

public class MultiStepWideningItemRefViewModel : BindingBase, IMultiStepWideningItemRefViewModel
{
    public MultiStepWideningItemRefViewModel(IMultiStepWideningItemRef dataItem)
    {
        DataItem = dataItem;
        // The data item's event now holds a reference to this view model, so it stays reachable
        // from the data item until Cleanup unsubscribes.
        DataItem.Changed += OnMultiStepWideningItemChanged;
    }

    public short Distance
    {
        get => DataItem.Distance;
        set
        {
            // An equal value opens no transaction; the setter raises no notification itself, since
            // OnMultiStepWideningItemChanged does that once the data item reports the change.
            if (Distance != value)
                TransactionManagerHelper.UseTransaction(TransactionId.SetDistance, delegate
                {
                    return DataItem.Distance = value;
                });
        }
    }

    public UInt16 MaxDistanceValue => ValueRanges.Table_ShapeLine_MultiStepNarrowing_Distance_MaxValue;

    public Int16 MinDistanceValue => ValueRanges.Table_ShapeLine_MultiStepNarrowing_Distance_MinValue;

    public UInt16 Index
    {
        get => DataItem.Index;
        set
        {
            if (Index != value)
                TransactionManagerHelper.UseTransaction(TransactionId.SetIndex,
                    delegate { return DataItem.Index = value; });
        }
    }

    public IMultiStepWideningItemRef DataItem { get; }

    public ShapeOverlapWidthWidening ShapeOverlapWidthWidening
    {
        get => DataItem.ShapeOverlapWidthWidening;
        set
        {
            if (ShapeOverlapWidthWidening != value)
                TransactionManagerHelper.UseTransaction(TransactionId.SetShapeOverlapWidthWidening,
                    delegate { return DataItem.ShapeOverlapWidthWidening = value; });
        }
    }

    public void Cleanup()
    {
        DataItem.Changed -= OnMultiStepWideningItemChanged;
        _itemChangedUiWeakEvent.Clear();
    }

    public event EventHandler<EventArgs<MultiStepWideningItemRefProperties>> ItemChanged
    {
        add { _itemChangedUiWeakEvent.Add(value); }
        remove { _itemChangedUiWeakEvent.Remove(value); }
    }

    private void OnMultiStepWideningItemChanged(object sender, EventArgs<MultiStepWideningItemRefProperties> e)
    {
        // An argument not listed here raises no property notification but is still forwarded
        // below.
        switch (e.Argument)
        {
            case MultiStepWideningItemRefProperties.Distance:
                OnPropertyChanged(() => Distance);
                break;
            case MultiStepWideningItemRefProperties.ShapeOverlapWidthWidening:
                OnPropertyChanged(() => ShapeOverlapWidthWidening);
                break;
            case MultiStepWideningItemRefProperties.Index:
                OnPropertyChanged(() => Index);
                break;
        }

        // Subscribers hear of the change only after the bound property has been notified, and they
        // receive the data item's own event arguments.
        _itemChangedUiWeakEvent.FireEvent(this, e);
    }

    private readonly UiWeakEvent _itemChangedUiWeakEvent = new();
}
