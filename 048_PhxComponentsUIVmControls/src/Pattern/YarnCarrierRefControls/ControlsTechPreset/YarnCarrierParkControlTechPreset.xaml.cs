/*
 * Shows yarn carrier rails and lets the user drag parts of rail slots onto other slots. Mouse down
 * records a start point, and a move with the left button held starts a drag from the slot part
 * under the mouse. Drag-over asks each target slot once whether it can take the item, and drop
 * completes the payload and runs DropCommand. Visited slots are tracked in dragOverElements and
 * restored by ResetDragOverCheckList when the drag ends or its modifier keys change.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.Helpers.DragDrop;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Controls;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Controls.Slot;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Helper;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.ViewModelTechPreset;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.ControlsTechPreset

{
    public partial class YarnCarrierParkControlTechPreset : UserControl
    {
        public static readonly DependencyProperty RailsProperty =
            DependencyProperty.Register(
            "Rails",
            typeof(System.Collections.Generic.IEnumerable<YcRailTechPresetViewModel>),
            typeof(YarnCarrierParkControlTechPreset),
            new PropertyMetadata(null));

        public static readonly DependencyProperty IsSlotColorVisibleProperty =
            DependencyProperty.Register(
                "IsSlotColorVisible",
            typeof(bool),
            typeof(YarnCarrierParkControlTechPreset),
            new PropertyMetadata(true));

        public static readonly DependencyProperty IsTechnicalColorVisibleProperty =
            DependencyProperty.Register(
            "IsTechnicalColorVisible",
        typeof(bool),
        typeof(YarnCarrierParkControlTechPreset),
        new PropertyMetadata(true));

        #region DragDrop

        /// <summary>
        /// Executed on drop with the completed DragDropInformation as parameter; while null, drops
        /// run no command.
        /// </summary>
        public static readonly DependencyProperty DropCommandProperty =
            DependencyProperty.Register(
            "DropCommand",
            typeof(ICommand),
            typeof(YarnCarrierParkControlTechPreset),
            new PropertyMetadata(null));

        public static readonly DependencyProperty UseSmallVisualizationProperty =
            DependencyProperty.Register(
            "UseSmallVisualization",
            typeof(bool),
            typeof(YarnCarrierParkControlTechPreset),
            new PropertyMetadata(false));

        public static readonly DependencyProperty IsTrackPositionFixedProperty =
            DependencyProperty.Register(
            "IsTrackPositionFixed",
            typeof(bool),
            typeof(YarnCarrierParkControlTechPreset),
            new PropertyMetadata(true));

        public static readonly DependencyProperty ShowTrackLocksProperty =
            DependencyProperty.Register(
                "ShowTrackLocks",
                typeof(bool),
                typeof(YarnCarrierParkControlTechPreset),
                new PropertyMetadata(false));

        public static readonly DependencyProperty ShowNavigationButtonsProperty =
            DependencyProperty.Register(
            "ShowNavigationButtons",
            typeof(bool),
            typeof(YarnCarrierParkControlTechPreset),
            new PropertyMetadata(false));

        /// <summary>
        /// Drag helper for this control; it keeps the StartPoint set on mouse down and receives the
        /// payload and mouse move in DragItem.
        /// </summary>
        readonly DragAndDrop dragAndDrop;

        /// <summary>
        /// Slots already evaluated in the current drag: each has IsDragDropChecked set and possibly
        /// AllowDrop cleared, and ResetDragOverCheckList undoes both.
        /// </summary>
        readonly Collection<IDraggableBase> dragOverElements;
        /// <summary>
        /// Last key and mouse-button state seen during a drag; null until the first drag event.
        /// </summary>
        private DragDropKeyStates? dragKeyModifiers;

        public YarnCarrierParkControlTechPreset()
        {
            this.dragOverElements = new Collection<IDraggableBase>();
            this.dragAndDrop = new DragAndDrop(this);
            InitializeComponent();
        }

        public ICommand DropCommand
        {
            get { return (ICommand)GetValue(DropCommandProperty); }
            set { SetValue(DropCommandProperty, value); }
        }

        public bool IsSlotColorVisible
        {
            get { return (bool)GetValue(IsSlotColorVisibleProperty); }
            set { SetValue(IsSlotColorVisibleProperty, value); }
        }

        public bool IsTechnicalColorVisible
        {
            get { return (bool)GetValue(IsTechnicalColorVisibleProperty); }
            set { SetValue(IsTechnicalColorVisibleProperty, value); }
        }

        public bool IsTrackPositionFixed
        {
            get { return (bool)GetValue(IsTrackPositionFixedProperty); }
            set { SetValue(IsTrackPositionFixedProperty, value); }
        }

        public System.Collections.Generic.IEnumerable<YcRailTechPresetViewModel> Rails
        {
            get { return (System.Collections.Generic.IEnumerable<YcRailTechPresetViewModel>)GetValue(RailsProperty); }
            set { SetValue(RailsProperty, value); }
        }

        public bool ShowNavigationButtons
        {
            get { return (bool)GetValue(ShowNavigationButtonsProperty); }
            set { SetValue(ShowNavigationButtonsProperty, value); }
        }

        public bool ShowTrackLocks
        {
            get { return (bool)GetValue(ShowTrackLocksProperty); }
            set { SetValue(ShowTrackLocksProperty, value); }
        }

        public bool UseSmallVisualization
        {
            get { return (bool)GetValue(UseSmallVisualizationProperty); }
            set { SetValue(UseSmallVisualizationProperty, value); }
        }

        /// <summary>
        /// A state change invalidates every earlier slot check because CanReceiveItem takes these
        /// modifiers. Pressing Ctrl mid-drag, for example, re-enables all visited slots so they are
        /// asked again on the next drag-over.
        /// </summary>
        DragDropKeyStates? DragKeyModifiers
        {
            get
            {
                return this.dragKeyModifiers;
            }
            set
            {
                if (this.dragKeyModifiers != value)
                {
                    this.dragKeyModifiers = value;
                    this.ResetDragOverCheckList();
                }
            }
        }

        protected override void OnDragLeave(DragEventArgs e)
        {
            // None means no mouse button or key is held any more; while a button is still down the
            // checks are kept because the drag may come back.
            if (e.KeyStates == DragDropKeyStates.None)
            {
                this.ResetDragOverCheckList();
            }
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            FrameworkElement currentElement = e.OriginalSource as FrameworkElement;
            // Only the first data format is read, and it must hold a DragDropInformation; any
            // other payload is ignored.
            DragDropInformation dragItemInfo = e.Data.GetData(e.Data.GetFormats()[0]) as DragDropInformation;
            // Set before the slot check so a modifier change clears the list first and the slot
            // below is judged with the current keys.
            this.DragKeyModifiers = e.KeyStates;

            if (currentElement != null && dragItemInfo != null)
            {
                SlotControl slot = currentElement.FindVisualParent<SlotControl>();
                // A slot is evaluated once per drag until the list is reset, so CanReceiveItem is
                // not called on every drag-over event.
                if (slot != null && !slot.IsDragDropChecked)
                {
                    bool isAbleForDrop = true;
                    // Magazine slots, and payloads that are not slot view models, are never
                    // refused here.
                    if (!slot.IsInMagazine)
                    {
                        if (dragItemInfo.FromDataItem is YcSlotTechPresetViewModel YcSlot)
                        {
                            // The target slot's DataContext is cast directly, so every rail slot
                            // is expected to carry a YcSlotTechPresetViewModel.
                            isAbleForDrop = ((YcSlotTechPresetViewModel)slot.DataContext).CanReceiveItem(
                            YcSlot,
                            dragItemInfo.Unit,
                            this.DragKeyModifiers);
                        }
                    }

                    // Clearing AllowDrop stops this slot acting as a drop target; the slot is
                    // recorded below so the flag is restored later.
                    if (!isAbleForDrop)
                    {
                        // Fast and simple solution for handling wrong elements: Shortest way!
                        slot.AllowDrop = false;
                    }

                    slot.IsDragDropChecked = true;
                    dragOverElements.Add(slot);
                }
            }

            base.OnDragOver(e);
        }

        protected override void OnDrop(DragEventArgs e)
        {
            this.OnDropElement(e);
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Only a single click sets the start point; a double click keeps the earlier value.
            if (e.ClickCount == 1 && this.dragAndDrop != null)
            {
                // Get the point where the drag and drop begins
                this.dragAndDrop.StartPoint = e.GetPosition(null);
            }
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            this.HandleDrag(e);
            base.OnPreviewMouseMove(e);
        }

        protected override void OnQueryContinueDrag(QueryContinueDragEventArgs e)
        {
            // Raised on the drag source. Releasing everything ends the drag and restores visited
            // slots; otherwise the states go through DragKeyModifiers so a modifier change
            // triggers a re-check.
            if (e.KeyStates == DragDropKeyStates.None)
            {
                this.ResetDragOverCheckList();
            }
            else
            {
                this.DragKeyModifiers = e.KeyStates;
            }
        }

        void DragItem(DragDropInformation dragInfo, UIElement element, MouseEventArgs e)
        {
            // Stored under the format name LocalData; OnDragOver and OnDropElement read whichever
            // format comes first and expect a DragDropInformation there.
            this.dragAndDrop.DragAndDropData("LocalData", dragInfo);
            this.dragAndDrop.HandlePreviewMouseMove(element, e, DragDropEffects.Move | DragDropEffects.Link);
        }

        void HandleDrag(MouseEventArgs e)
        {
            if (this.dragAndDrop != null)
            {
                FrameworkElement currentElement = e.OriginalSource as FrameworkElement;
                // A drag starts only while the left button is held over an element inside a
                // SlotControl whose Name begins with PART.
                if (null != currentElement &&
                    e.MouseDevice.LeftButton == MouseButtonState.Pressed)
                {
                    SlotControl slotControl = currentElement.FindVisualParent<SlotControl>();
                    if (slotControl != null &&
                       currentElement.Name.StartsWith("PART"))
                    {
                        YcSlotTechPresetViewModel item = slotControl.DataContext as YcSlotTechPresetViewModel;

                        // !Drag and Drop Element coming from rail, and no from Magazine!
                        var dragInfo = new DragDropInformation()
                        {
                            FromDataItem = item,
                            Unit = DragUnit.Slot,
                        };

                        // Magazine slots never start a drag here; only rail slots do, with From
                        // set to Rail.
                        if (!slotControl.IsInMagazine)
                        {
                            dragInfo.From = DragLocation.Rail;

                            if (item != null)
                            {
                                // Parts are tried in the order slot, yarn colour, technical
                                // colour, and the first permitted one starts the drag and returns.
                                // Example: if SlotBehavior is not SlotAsEntity and the mouse is
                                // over the yarn colour part with CanDragYarnColor true, this block
                                // is skipped and YarnColorButton is dragged with Unit YarnCarrier.
                                if (slotControl.SlotBehavior == SlotBehavior.SlotAsEntity ||
                                    slotControl.IsMouseOverSlotColorPart())
                                {
                                    // When the whole slot may not be dragged, control falls
                                    // through so a colour part under the mouse can still be
                                    // dragged.
                                    if (item.CanDragSlot)
                                    {
                                        this.DragItem(dragInfo, slotControl, e);
                                        return;
                                    }
                                }

                                if (slotControl.IsMouseOverYarnColorPart())
                                {
                                    if (item.CanDragYarnColor)
                                    {
                                        dragInfo.Unit = DragUnit.YarnCarrier;
                                        this.DragItem(dragInfo, slotControl.YarnColorButton, e);
                                        return;
                                    }
                                }

                                if (slotControl.IsMouseOverTechnicColorPart())
                                {
                                    if (item.CanDragTechnicColor)
                                    {
                                        dragInfo.Unit = DragUnit.Technical;
                                        this.DragItem(dragInfo, slotControl.TechnicColorButton, e);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        void OnDropElement(DragEventArgs e)
        {
            DragDropInformation dragInfo = e.Data.GetData(e.Data.GetFormats()[0]) as DragDropInformation;

            if (dragInfo != null)
            {
                // The target is the SlotControl around the element under the drop point; a drop
                // outside any slot leaves To and ToDataItem as the payload already had them.
                FrameworkElement currentElement = (FrameworkElement)e.OriginalSource;
                if (currentElement != null)
                {
                    SlotControl slot = currentElement.FindVisualParent<SlotControl>();
                    if (slot != null)
                    {
                        dragInfo.To = DragLocation.Rail;
                        // Null when the slot's DataContext is not a YcSlotTechPresetViewModel,
                        // even though To is still set to Rail.
                        dragInfo.ToDataItem = slot.DataContext as YcSlotTechPresetViewModel;
                    }
                }

                // Copied so the command can tell a plain drop from one made with a modifier held.
                dragInfo.KeyStates = e.KeyStates;
                if (this.DropCommand != null)
                {
                    // A drag started by HandleDrag already has From set to Rail and a non-null
                    // FromDataItem, so for it this test hinges on To.
                    if (dragInfo.From != DragLocation.Unset &&
                        dragInfo.To != DragLocation.Unset &&
                        dragInfo.FromDataItem != null)
                    {
                        this.DropCommand.Execute(dragInfo);
                    }
                }
            }

            // Reached on every drop, with or without a usable payload, so no slot stays disabled
            // after the drag.
            this.ResetDragOverCheckList();
        }

        void ResetDragOverCheckList()
        {
            // Every visited slot gets AllowDrop back to true, including slots that were never
            // refused.
            foreach (IDraggableBase element in this.dragOverElements)
            {
                ((FrameworkElement)element).AllowDrop = true;
                element.IsDragDropChecked = false;
            }

            this.dragOverElements.Clear();
        }
        #endregion
    }
}
