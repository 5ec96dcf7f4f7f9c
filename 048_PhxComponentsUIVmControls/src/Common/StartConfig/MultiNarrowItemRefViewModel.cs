/*
 * Adapts one narrowing step of a multi-step start configuration for data binding. Reads go
 * straight to the wrapped IMultiStepNarrowingItemRef, while setters write through to it and then
 * publish a ShapeEditorChangeInfoMessage for the parent's current shape. Changes raised by the
 * item itself arrive through its Changed event and are turned into PropertyChanged notifications,
 * so edits made elsewhere also reach the view. The selectable narrowing looks and overlap widths
 * come from repositories held by the owning StartConfigRefDistanceViewModel. The constructor
 * subscribes to the item, so Cleanup has to be called when this view model is discarded to drop
 * that subscription.
 */
using System;
using System.Linq;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Shape;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeNarrowingLook;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeOverlapWidthNarrowing;

namespace Phx.Components.UI.VmControls.Common.StartConfig
{
    public class MultiNarrowItemRefViewModel : BindingBase
    {
        public MultiNarrowItemRefViewModel(StartConfigRefDistanceViewModel startConfigDistanceViewModel,
                                           IMultiStepNarrowingItemRef multiNarrowItem)
        {
            StartConfigDistanceViewModel = startConfigDistanceViewModel;
            MultiNarrowItem = multiNarrowItem;
            // This subscription is removed only in Cleanup.
            MultiNarrowItem.Changed += OnDataItemChanged;
        }

        public bool CanDrag { get; } = true;
        public bool CanDrop { get; } = true;

        public int DisplayIndex
        {
            // Index is zero-based and the displayed value is one-based, so Index 0 shows as 1.
            get { return Index + 1; }
        }

        public int Distance
        {
            get { return MultiNarrowItem.Distance; }
            set
            {
                // Comparing first means an unchanged value writes nothing to the item and
                // publishes no change message.
                if (Distance != value)
                {
                    // The item stores a short, so in the default unchecked context a larger int
                    // wraps instead of throwing; for example, 40000 becomes -25536.
                    MultiNarrowItem.Distance = (short)value;
                    PublishChangeMessage();
                }
            }
        }

        public ushort Index
        {
            get { return MultiNarrowItem.Index; }
        }

        public IMultiStepNarrowingItemRef MultiNarrowItem { get; }

        public ShapeNarrowingLook NarrowingLook
        {
            get { return MultiNarrowItem.ShapeNarrowingLook; }
            set
            {
                if (NarrowingLook != value)
                {
                    MultiNarrowItem.ShapeNarrowingLook = value;
                    PublishChangeMessage();
                }
            }
        }

        public ShapeOverlapWidthNarrowing NarrowingOverlapWidth
        {
            get { return MultiNarrowItem.ShapeOverlapWidthNarrowing; }
            set
            {
                if (NarrowingOverlapWidth != value)
                {
                    MultiNarrowItem.ShapeOverlapWidthNarrowing = value;
                    PublishChangeMessage();
                }
            }
        }

        public IShapeNarrowingLookItemViewModel SelectedNarrowingLookItem
        {
            // Returns the repository entry whose Value equals the current look, or null when no
            // entry matches.
            get { return ShapeNarrowingLookViewModel.Items.FirstOrDefault(itm => itm.Value == NarrowingLook); }
            set
            {
                // A null entry, or one whose Value equals the current look, leaves the item
                // unchanged.
                if (value != null && value.Value != NarrowingLook)
                {
                    NarrowingLook = value.Value;
                }
            }
        }

        public IShapeOverlapWidthNarrowingItemViewModel SelectedNarrowingOverlapWidthItem
        {
            get { return ShapeOverlapWidthNarrowingViewModel.Items.FirstOrDefault(itm => itm.Value == NarrowingOverlapWidth); }
            set
            {
                // These entries carry a nullable Value, so an entry whose Value is null is ignored
                // and cannot clear the overlap width.
                if ((value != null) && (value.Value != null) && value.Value != NarrowingOverlapWidth)
                {
                    NarrowingOverlapWidth = value.Value.Value;
                }
            }
        }

        public IShapeNarrowingLookViewModel ShapeNarrowingLookViewModel
        {
            get { return StartConfigDistanceViewModel.ShapeNarrowingLookViewModel; }
        }

        public IShapeOverlapWidthNarrowingViewModel ShapeOverlapWidthNarrowingViewModel
        {
            get { return StartConfigDistanceViewModel.ShapeOverlapWidthNarrowingViewModel; }
        }

        public MultiStepSide Side
        {
            get { return MultiNarrowItem.Side; }
        }

        public StartConfigRefDistanceViewModel StartConfigDistanceViewModel { get; }

        public void Cleanup()
        {
            MultiNarrowItem.Changed -= OnDataItemChanged;
        }

        private void OnDataItemChanged(Object sender, EventArgs<MultiStepNarrowingItemRefProperties> e)
        {
            // Each changed data property raises PropertyChanged for the view-model members listed
            // under it. An Index change also refreshes DisplayIndex, because that value is derived
            // from Index, and any argument not listed raises nothing.
            switch (e.Argument)
            {
                case MultiStepNarrowingItemRefProperties.Distance:
                    OnPropertyChanged(() => Distance);
                    break;
                case MultiStepNarrowingItemRefProperties.ShapeNarrowingLook:
                    OnPropertyChanged(() => ShapeNarrowingLookViewModel);
                    break;
                case MultiStepNarrowingItemRefProperties.ShapeOverlapWidthNarrowing:
                    OnPropertyChanged(() => ShapeOverlapWidthNarrowingViewModel);
                    break;
                case MultiStepNarrowingItemRefProperties.Index:
                    OnPropertyChanged(() => Index);
                    OnPropertyChanged(() => DisplayIndex);
                    break;
                case MultiStepNarrowingItemRefProperties.Side:
                    OnPropertyChanged(() => Side);
                    break;
            }
        }

        private void PublishChangeMessage()
        {
            // Without a current single shape there is nothing to report, so the message is
            // skipped; the write to the item has already happened by then.
            if (StartConfigDistanceViewModel.ParentViewModel.SingleShapeDataViewModel != null)
            {
                EventAggregator.Publish(new ShapeEditorChangeInfoMessage(StartConfigDistanceViewModel.ParentViewModel
                                                                                                     .SingleShapeDataViewModel.SingleShape));
            }
        }
    }
}
