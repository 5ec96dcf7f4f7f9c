/*
 * Adapts one widening step of a multi-step start configuration for binding, in the same way as the
 * narrowing-step view model but with only a distance and an overlap width to edit. Setters write
 * to the wrapped IMultiStepWideningItemRef and then publish a ShapeEditorChangeInfoMessage for the
 * parent's current shape, and changes raised by the item are relayed as PropertyChanged. The
 * available overlap widths come from the owning StartConfigRefDistanceViewModel. The Changed
 * subscription made in the constructor lasts until Cleanup is called.
 */
using System;
using System.Linq;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Shape;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeOverlapWidthWidening;

namespace Phx.Components.UI.VmControls.Common.StartConfig
{
    public class MultiWidenItemRefViewModel : BindingBase
    {
        private readonly StartConfigRefDistanceViewModel startConfigDistanceViewModel;

        public MultiWidenItemRefViewModel(StartConfigRefDistanceViewModel startConfigDistanceViewModel,
                                          IMultiStepWideningItemRef multiWidenItem)
        {
            this.startConfigDistanceViewModel = startConfigDistanceViewModel;
            MultiWidenItem = multiWidenItem;
            MultiWidenItem.Changed += OnDataItemChanged;
        }

        public bool CanDrag { get; } = true;
        public bool CanDrop { get; } = true;

        public int DisplayIndex
        {
            // One-based position for display, so Index 3 shows as 4.
            get { return Index + 1; }
        }

        public int Distance
        {
            get { return MultiWidenItem.Distance; }
            set
            {
                // Values that have not changed are neither written to the item nor published.
                if (Distance != value)
                {
                    // Narrowed to short, so outside -32768..32767 the unchecked cast wraps instead
                    // of throwing.
                    MultiWidenItem.Distance = (short)value;
                    PublishChangeMessage();
                }
            }
        }

        public ushort Index
        {
            get { return MultiWidenItem.Index; }
        }

        public IMultiStepWideningItemRef MultiWidenItem { get; }


        public IShapeOverlapWidthWideningItemViewModel SelectedWideningOverlapWidthItem
        {
            // Null when no repository entry has the current width as its Value.
            get { return ShapeOverlapWidthWideningViewModel.Items.FirstOrDefault(itm => itm.Value == WideningOverlapWidth); }
            set
            {
                // A null entry, or one matching the current width, leaves the item untouched.
                if ((value != null) && value.Value != WideningOverlapWidth)
                {
                    WideningOverlapWidth = value.Value;
                }
            }
        }

        public IShapeOverlapWidthWideningViewModel ShapeOverlapWidthWideningViewModel
        {
            get { return startConfigDistanceViewModel.ShapeOverlapWidthWideningViewModel; }
        }

        public MultiStepSide Side
        {
            get { return MultiWidenItem.Side; }
        }

        public StartConfigRefDistanceViewModel StartConfigDistanceViewModel
        {
            get { return startConfigDistanceViewModel; }
        }

        public ShapeOverlapWidthWidening WideningOverlapWidth
        {
            get { return MultiWidenItem.ShapeOverlapWidthWidening; }
            set
            {
                // This is the same guard as in Distance: only a real change reaches the item and
                // the change message.
                if (WideningOverlapWidth != value)
                {
                    MultiWidenItem.ShapeOverlapWidthWidening = value;
                    PublishChangeMessage();
                }
            }
        }

        /// <summary>
        ///     Cleanup any used resources.
        /// </summary>
        public void Cleanup()
        {
            MultiWidenItem.Changed -= OnDataItemChanged;
        }

        /// <summary>
        ///     Event to notify property changes of the MultiStepWideningItemRef
        /// </summary>
        private void OnDataItemChanged(Object sender, EventArgs<MultiStepWideningItemRefProperties> e)
        {
            // Maps each item property to the members the view binds. Index also refreshes
            // DisplayIndex, and arguments not listed are ignored.
            switch (e.Argument)
            {
                case MultiStepWideningItemRefProperties.Distance:
                    OnPropertyChanged(() => Distance);
                    break;
                case MultiStepWideningItemRefProperties.ShapeOverlapWidthWidening:
                    OnPropertyChanged(() => ShapeOverlapWidthWideningViewModel);
                    break;
                case MultiStepWideningItemRefProperties.Index:
                    OnPropertyChanged(() => Index);
                    OnPropertyChanged(() => DisplayIndex);
                    break;
                case MultiStepWideningItemRefProperties.Side:
                    OnPropertyChanged(() => Side);
                    break;
            }
        }

        private void PublishChangeMessage()
        {
            // Publishing needs the parent's current single shape; without one, the item is still
            // updated but no message is published.
            if (StartConfigDistanceViewModel.ParentViewModel.SingleShapeDataViewModel != null)
            {
                EventAggregator.Publish(new ShapeEditorChangeInfoMessage(StartConfigDistanceViewModel.ParentViewModel
                                                                                                     .SingleShapeDataViewModel.SingleShape));
            }
        }
    }
}
