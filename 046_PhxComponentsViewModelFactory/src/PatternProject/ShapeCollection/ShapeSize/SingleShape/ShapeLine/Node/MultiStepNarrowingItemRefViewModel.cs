/*
 * Presents one multi-step narrowing item to the UI. Five editable properties pass reads to the
 * wrapped item, and their setters write back inside an edit-model-value transaction only when the
 * value changes. The item's Changed event is translated into PropertyChanged for the matching
 * property and then relayed unchanged to ItemChanged subscribers. Two read-only members expose the
 * configured distance bounds for the view. The constructor subscribes to the item and Cleanup
 * unsubscribes, so every instance should be cleaned up when discarded.
 */
using System;
using System.Linq.Expressions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node {
    public class MultiStepNarrowingItemRefViewModel : BindingBase, IMultiStepNarrowingItemRefViewModel {
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        /// <summary>
        /// dataItem must not be null, since its Changed event is hooked here. From then on the item
        /// holds a reference to this instance.
        /// </summary>
        public MultiStepNarrowingItemRefViewModel(IMultiStepNarrowingItemRef dataItem)
        {
            DataItem = dataItem;
            DataItem.Changed += OnMultiStepNarrowingChanged;
        }

        public short Distance {
            get => DataItem.Distance;
            // Skips the transaction when the value is unchanged; for example, setting 5 when
            // Distance is already 5 does nothing. The value is passed on as given, with no
            // clamping to MinDistanceValue or MaxDistanceValue.
            set {
                if (Distance != value)
                    TransactionManagerHelper.UseTransaction(TransactionId.TransEditModelValue, () => DataItem.Distance = value);
            }
        }

        /// <summary>
        /// Read from ValueRanges each time so the view can bound its input. The minimum is signed
        /// and the maximum unsigned, matching the types of the range constants.
        /// </summary>
        public ushort MaxDistanceValue => ValueRanges.Table_ShapeLine_MultiStepNarrowing_Distance_MaxValue;

        public short MinDistanceValue => ValueRanges.Table_ShapeLine_MultiStepNarrowing_Distance_MinValue;

        public ushort Index {
            get => DataItem.Index;
            set {
                if (Index != value)
                    TransactionManagerHelper.UseTransaction(TransactionId.TransEditModelValue, () => DataItem.Index = value);
            }
        }

        public IMultiStepNarrowingItemRef DataItem { get; }

        /// <summary>
        /// Enum values are compared the same way as the numbers, so reassigning the current look
        /// opens no transaction.
        /// </summary>
        public ShapeNarrowingLook ShapeNarrowingLook {
            get => DataItem.ShapeNarrowingLook;
            set {
                if (ShapeNarrowingLook != value)
                    TransactionManagerHelper.UseTransaction(TransactionId.TransEditModelValue, () => DataItem.ShapeNarrowingLook = value);
            }
        }

        public ushort SteppingRowIndex {
            get => DataItem.SteppingRowIndex;
            set {
                if (SteppingRowIndex != value)
                    TransactionManagerHelper.UseTransaction(TransactionId.TransEditModelValue, () => DataItem.SteppingRowIndex = value);
            }
        }

        public ShapeOverlapWidthNarrowing ShapeOverlapWidthNarrowing {
            get => DataItem.ShapeOverlapWidthNarrowing;
            set {
                if (ShapeOverlapWidthNarrowing != value)
                    TransactionManagerHelper.UseTransaction(TransactionId.TransEditModelValue, () => DataItem.ShapeOverlapWidthNarrowing = value);
            }
        }

        /// <summary>
        /// Must mirror the constructor: it detaches from the item and then removes all ItemChanged
        /// handlers.
        /// </summary>
        public void Cleanup()
        {
            DataItem.Changed -= OnMultiStepNarrowingChanged;
            itemChangedUiWeakEvent.Clear();
        }

        public event EventHandler<EventArgs<MultiStepNarrowingItemRefProperties>> ItemChanged {
            add { itemChangedUiWeakEvent.Add(value); }
            remove { itemChangedUiWeakEvent.Remove(value); }
        }

        /// <summary>
        /// Changes that map to no case raise no PropertyChanged, but they still reach ItemChanged.
        /// </summary>
        private void OnMultiStepNarrowingChanged(object sender, EventArgs<MultiStepNarrowingItemRefProperties> e)
        {
            switch (e.Argument) {
            case MultiStepNarrowingItemRefProperties.Distance:
                OnPropertyChanged(() => Distance);
                break;
            case MultiStepNarrowingItemRefProperties.ShapeNarrowingLook:
                OnPropertyChanged(() => ShapeNarrowingLook);
                break;
            case MultiStepNarrowingItemRefProperties.ShapeOverlapWidthNarrowing:
                OnPropertyChanged(() => ShapeOverlapWidthNarrowing);
                break;
            case MultiStepNarrowingItemRefProperties.Index:
                OnPropertyChanged(() => Index);
                break;
            case MultiStepNarrowingItemRefProperties.SteppingRowIndex:
                OnPropertyChanged(() => SteppingRowIndex);
                break;
            }
            // Runs after the switch, so bound properties are notified before ItemChanged listeners
            // see the same argument, with this view model as sender.
            itemChangedUiWeakEvent.FireEvent(this, e);
        }
    }

}
