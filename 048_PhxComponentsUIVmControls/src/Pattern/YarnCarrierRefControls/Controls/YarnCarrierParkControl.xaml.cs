/*
 * Hosts the yarn carrier park view and runs drag and drop between its slots, its track sliders and
 * the magazine. A left-button press records a start point, and the following mouse moves build a
 * DragDropInformation payload from the slot part under the pointer. During drag-over, each target
 * is checked against the view models or business rules, marked as checked, and recorded in
 * dragOverElements. A refused target gets AllowDrop false. On drop, the target location and item
 * are filled in and DropCommand runs. The recorded elements are restored when the modifier keys
 * change, when the buttons are released, or after a drop.
 */
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.Helpers.DragDrop;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Controls.Slot;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Helper;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.ViewModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Controls
{
    public partial class YarnCarrierParkControl : UserControl
    {
        /// <summary>
        /// Slots shown in the magazine; null by default.
        /// </summary>
        public static readonly DependencyProperty MagazineItemsSourceProperty =
            DependencyProperty.Register("MagazineItemsSource", typeof(IList<YcSlotViewModel>), typeof(YarnCarrierParkControl), new UIPropertyMetadata(null));

        public static readonly DependencyProperty RailsProperty =
            DependencyProperty.Register("Rails", typeof(IEnumerable<YcRailViewModel>), typeof(YarnCarrierParkControl), new PropertyMetadata(null));

        /// <summary>
        /// This flag and the next three visibility flags default to true. Of the remaining bool
        /// flags, only ShowNavigationButtons also defaults to true.
        /// </summary>
        public static readonly DependencyProperty IsSlotColorVisibleProperty =
           DependencyProperty.Register("IsSlotColorVisible", typeof(bool), typeof(YarnCarrierParkControl), new PropertyMetadata(true));

        public static readonly DependencyProperty IsTechnicalColorVisibleProperty =
          DependencyProperty.Register("IsTechnicalColorVisible", typeof(bool), typeof(YarnCarrierParkControl), new PropertyMetadata(true));

        public static readonly DependencyProperty IsFournisseurGroupVisibleProperty =
        DependencyProperty.Register("IsFournisseurGroupVisible", typeof(bool), typeof(YarnCarrierParkControl), new PropertyMetadata(true));

        public static readonly DependencyProperty IsYarnMeasureWheelVisibleProperty =
        DependencyProperty.Register("IsYarnMeasureWheelVisible", typeof(bool), typeof(YarnCarrierParkControl), new PropertyMetadata(true));

        /// <summary>
        /// Executed by OnDropElement with the completed DragDropInformation as its parameter. While
        /// it is null, drag-over checks still run, but a drop does nothing beyond the reset.
        /// </summary>
        public static readonly DependencyProperty DropCommandProperty =
            DependencyProperty.Register("DropCommand", typeof(ICommand), typeof(YarnCarrierParkControl), new PropertyMetadata(null));

        public static readonly DependencyProperty UseSmallVisualizationProperty =
        DependencyProperty.Register("UseSmallVisualization", typeof(bool), typeof(YarnCarrierParkControl), new PropertyMetadata(false));

        public static readonly DependencyProperty ShowShortRailsProperty =
            DependencyProperty.Register("ShowShortRails", typeof(bool), typeof(YarnCarrierParkControl), new PropertyMetadata(false));

        public static readonly DependencyProperty IsMagazineVisibleProperty =
           DependencyProperty.Register("IsMagazineVisible", typeof(bool), typeof(YarnCarrierParkControl), new PropertyMetadata(false));

        /// <summary>
        /// Passed to YcSlotViewModel.CanReceiveItem during drag-over, so the mode changes which
        /// slot-to-slot drops are accepted.
        /// </summary>
        public static readonly DependencyProperty YarnCarriersDataModeProperty =
            DependencyProperty.Register("YarnCarriersDataMode", typeof(YarnCarriersDataMode), typeof(YarnCarrierParkControl), new PropertyMetadata(YarnCarriersDataMode.AvailableYarnsAndCarriersActive));

        public static readonly DependencyProperty CanDragDropTracksProperty =
            DependencyProperty.Register("CanDragDropTracks", typeof(bool), typeof(YarnCarrierParkControl), new PropertyMetadata(false));

        public static readonly DependencyProperty IsTrackPositionFixedProperty =
            DependencyProperty.Register("IsTrackPositionFixed", typeof(bool), typeof(YarnCarrierParkControl), new PropertyMetadata(false));

        public static readonly DependencyProperty ShowTrackLocksProperty =
            DependencyProperty.Register("ShowTrackLocks", typeof(bool), typeof(YarnCarrierParkControl), new PropertyMetadata(false));

        public static readonly DependencyProperty ShowYlrGripperProperty =
            DependencyProperty.Register("ShowYlrGripper", typeof(bool), typeof(YarnCarrierParkControl), new PropertyMetadata(false));

        public static readonly DependencyProperty ShowNavigationButtonsProperty =
            DependencyProperty.Register("ShowNavigationButtons", typeof(bool), typeof(YarnCarrierParkControl), new PropertyMetadata(true));

        /// <summary>
        /// Drag helper owned by this control. OnPreviewMouseLeftButtonDown sets its StartPoint, and
        /// DragItem hands it the payload and the dragged element.
        /// </summary>
        private readonly DragAndDrop dragAndDrop;
        /// <summary>
        /// Every element whose AllowDrop or IsDragDropChecked was changed during the current drag,
        /// kept so ResetDragOverCheckList can undo those changes. Entries must be
        /// FrameworkElements, because the reset casts them.
        /// </summary>
        private readonly Collection<IDraggableBase> dragOverElements;
        /// <summary>
        /// Last seen key states of the drag; null until the first drag-over or continue query.
        /// </summary>
        private DragDropKeyStates? dragKeyModifiers;

        public YarnCarrierParkControl()
        {
            dragOverElements = new Collection<IDraggableBase>();
            dragAndDrop = new DragAndDrop(this);
            InitializeComponent();
        }

        public bool CanDragDropTracks
        {
            get
            {
                return (bool)GetValue(CanDragDropTracksProperty);
            }
            set
            {
                SetValue(CanDragDropTracksProperty, value);
            }
        }

        public ICommand DropCommand
        {
            get
            {
                return (ICommand)GetValue(DropCommandProperty);
            }
            set
            {
                SetValue(DropCommandProperty, value);
            }
        }

        public bool IsMagazineVisible
        {
            get
            {
                return (bool)GetValue(IsMagazineVisibleProperty);
            }
            set
            {
                SetValue(IsMagazineVisibleProperty, value);
            }
        }

        public bool IsSlotColorVisible
        {
            get
            {
                return (bool)GetValue(IsSlotColorVisibleProperty);
            }
            set
            {
                SetValue(IsSlotColorVisibleProperty, value);
            }
        }

        public bool IsTechnicalColorVisible
        {
            get
            {
                return (bool)GetValue(IsTechnicalColorVisibleProperty);
            }
            set
            {
                SetValue(IsTechnicalColorVisibleProperty, value);
            }
        }

        public bool IsFournisseurGroupVisible
        {
            get
            {
                return (bool)GetValue(IsFournisseurGroupVisibleProperty);
            }
            set
            {
                SetValue(IsFournisseurGroupVisibleProperty, value);
            }
        }

        public bool IsYarnMeasureWheelVisible
        {
            get
            {
                return (bool)GetValue(IsYarnMeasureWheelVisibleProperty);
            }
            set
            {
                SetValue(IsYarnMeasureWheelVisibleProperty, value);
            }
        }

        public bool IsTrackPositionFixed
        {
            get
            {
                return (bool)GetValue(IsTrackPositionFixedProperty);
            }
            set
            {
                SetValue(IsTrackPositionFixedProperty, value);
            }
        }

        public IList<YcSlotViewModel> MagazineItemsSource
        {
            get
            {
                return (IList<YcSlotViewModel>)GetValue(MagazineItemsSourceProperty);
            }
            set
            {
                SetValue(MagazineItemsSourceProperty, value);
            }
        }

        public IEnumerable<YcRailViewModel> Rails
        {
            get
            {
                return (IEnumerable<YcRailViewModel>)GetValue(RailsProperty);
            }

            set
            {
                SetValue(RailsProperty, value);
            }
        }

        public bool ShowNavigationButtons
        {
            get
            {
                return (bool)GetValue(ShowNavigationButtonsProperty);
            }
            set
            {
                SetValue(ShowNavigationButtonsProperty, value);
            }
        }

        public bool ShowShortRails
        {
            get
            {
                return (bool)GetValue(ShowShortRailsProperty);
            }
            set
            {
                SetValue(ShowShortRailsProperty, value);
            }
        }

        public bool ShowTrackLocks
        {
            get
            {
                return (bool)GetValue(ShowTrackLocksProperty);
            }
            set
            {
                SetValue(ShowTrackLocksProperty, value);
            }
        }

        public bool ShowYlrGripper
        {
            get
            {
                return (bool)GetValue(ShowYlrGripperProperty);
            }
            set
            {
                SetValue(ShowYlrGripperProperty, value);
            }
        }

        public bool UseSmallVisualization
        {
            get
            {
                return (bool)GetValue(UseSmallVisualizationProperty);
            }
            set
            {
                SetValue(UseSmallVisualizationProperty, value);
            }
        }

        public YarnCarriersDataMode YarnCarriersDataMode
        {
            get
            {
                return (YarnCarriersDataMode)GetValue(YarnCarriersDataModeProperty);
            }
            set
            {
                SetValue(YarnCarriersDataModeProperty, value);
            }
        }

        /// <summary>
        /// Any change in the key states clears all cached drop checks, because slot acceptance
        /// depends on the modifiers. For example, going from LeftMouseButton to LeftMouseButton
        /// plus ControlKey resets every target, and the next drag-over evaluates them again with
        /// Ctrl held.
        /// </summary>
        private DragDropKeyStates? DragKeyModifiers
        {
            get => dragKeyModifiers;
            set
            {
                if (dragKeyModifiers != value)
                {
                    dragKeyModifiers = value;
                    ResetDragOverCheckList();
                }
            }
        }

        /// <summary>
        /// Resets only when no key or button is held, meaning the drag ended outside. Leaving while
        /// the button is still down keeps the cached checks. The base handler is not called.
        /// </summary>
        protected override void OnDragLeave(DragEventArgs e)
        {
            if (e.KeyStates == DragDropKeyStates.None)
            {
                ResetDragOverCheckList();
            }
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            FrameworkElement element = e.OriginalSource as FrameworkElement;

            // Reads only the first data format. DragItem stores the payload under "LocalData", and
            // any payload that is not a DragDropInformation gives null, which skips all checks.
            DragDropInformation dropInfo = e.Data.GetData(e.Data.GetFormats()[0]) as DragDropInformation;
            // Assigned before any target is evaluated, so a modifier change clears stale results
            // before this element is judged.
            DragKeyModifiers = e.KeyStates;

            if ((element != null) && (dropInfo != null))
            {
                // Track drags can only land on a TrackSlider, and the slider's track view model
                // decides whether it accepts the dragged track.
                if (dropInfo.Unit == DragUnit.Track)
                {
                    TrackSlider trackSlider = VisualHelperClass.FindVisualParent<TrackSlider>(element);

                    if (trackSlider != null)
                    {
                        YcTrackViewModel tvm = dropInfo.FromDataItem as YcTrackViewModel;

                        // AllowDrop is only ever lowered here. Setting it back to true is left to
                        // ResetDragOverCheckList.
                        if (!trackSlider.YcTrackViewModel.CanReceiveItem(tvm, dropInfo.Unit))
                        {
                            trackSlider.AllowDrop = false;
                        }

                        trackSlider.IsDragDropChecked = true;
                        dragOverElements.Add(trackSlider);
                    }
                }
                else
                {
                    // Slot, yarn carrier and technical drags look for a slot under the pointer
                    // first, and only fall back to the magazine when no slot is found.
                    SlotControl slotControl = VisualHelperClass.FindVisualParent<SlotControl>(element);

                    if (slotControl != null)
                    {
                        // A slot is evaluated once per drag. Later drag-over events reuse the
                        // cached AllowDrop until a reset clears IsDragDropChecked.
                        if (!slotControl.IsDragDropChecked)
                        {
                            bool result = true;

                            // Slots inside the magazine are accepted without a check. A rail slot
                            // is also accepted when the dragged item is not a YcSlotViewModel,
                            // because result stays true.
                            if (!slotControl.IsInMagazine)
                            {
                                if (dropInfo.FromDataItem is YcSlotViewModel fromSlotData)
                                {
                                    result = ((YcSlotViewModel)slotControl.DataContext).CanReceiveItem(fromSlotData, dropInfo.Unit, DragKeyModifiers, YarnCarriersDataMode);
                                }
                            }

                            if (!result)
                            {
                                slotControl.AllowDrop = false;
                            }

                            slotControl.IsDragDropChecked = true;
                            dragOverElements.Add(slotControl);
                        }
                    }
                    else if (VisualHelperClass.FindVisualParent<MagazineControl>(element) is not null)
                    {
                        // The magazine is only checked when the source is a slot view model and
                        // the pointer is over a MagazinePartControl that has not been checked yet.
                        if (dropInfo.FromDataItem is YcSlotViewModel fromSlotData)
                        {
                            MagazinePartControl magazinePart = VisualHelperClass.FindVisualParent<MagazinePartControl>(element);

                            if ((magazinePart != null) && (!magazinePart.IsDragDropChecked))
                            {
                                // Undefined when the part name is none of the known names (the other
                                // version's fallback Middle is no base position here).
                                Data.PatternData.Tables.BasePosition actSelectedBasePosition = default; // other version: Data.PatternData.Tables.BasePosition.Middle
                                // The part's name selects the base position. For example,
                                // "PART_LeftSide" asks the business rules about a move to
                                // BasePosition.Left.
                                switch (magazinePart.Name)
                                {
                                    case "PART_LeftSide":
                                        actSelectedBasePosition = Data.PatternData.Tables.BasePosition.Left;
                                        break;

                                    // case "PART_MiddleSide": (other version: no middle base position here)
                                    //     actSelectedBasePosition = Data.PatternData.Tables.BasePosition.Middle;
                                    //     break;

                                    case "PART_RightSide":
                                        actSelectedBasePosition = Data.PatternData.Tables.BasePosition.Right;
                                        break;
                                }

                                Data.PatternData.Pattern.IOrderData orderData = fromSlotData.ParentViewModel.OrderDataViewModel.OrderData;
                                bool result = false;
                                // The business method matches the dragged unit. Any unit without a
                                // case leaves result false, which refuses the drop.
                                switch (dropInfo.Unit)
                                {
                                    case DragUnit.Slot:
                                        result = fromSlotData.ParentViewModel.YcViewBusiness.CanCompleteYcSlotObjectMovedToMagazin(fromSlotData.SenYc.DataItem, actSelectedBasePosition, orderData);
                                        break;

                                    case DragUnit.YarnCarrier:
                                        result = fromSlotData.ParentViewModel.YcViewBusiness.CanYarncarrierOfYcSlotObjectMovedToMagazin(fromSlotData.SenYc.DataItem, actSelectedBasePosition, orderData);
                                        break;

                                    case DragUnit.Technical:
                                        result = fromSlotData.ParentViewModel.YcViewBusiness.CanTechnicColorOfYcSlotObjectMovedToMagazin(fromSlotData.SenYc.DataItem, actSelectedBasePosition, orderData);
                                        break;
                                }

                                // Unlike slots, the magazine part receives the result directly, so
                                // an accepting part is set explicitly to true.
                                magazinePart.AllowDrop = result;
                                magazinePart.IsDragDropChecked = true;
                                dragOverElements.Add(magazinePart);
                            }
                        }
                    }
                }
            }

            base.OnDragOver(e);
        }

        /// <summary>
        /// Delegates to OnDropElement; the base handler is not called.
        /// </summary>
        protected override void OnDrop(DragEventArgs e)
        {
            OnDropElement(e);
        }

        /// <summary>
        /// Only single clicks set the start point, so a double click leaves the earlier one in
        /// place. The position is taken relative to the root element, because null is passed.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if ((e.ClickCount == 1) && (dragAndDrop is not null))
            {
                dragAndDrop.StartPoint = e.GetPosition(null);
            }
        }

        /// <summary>
        /// Checks for a drag start on every move before the base handling runs.
        /// </summary>
        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            HandleDrag(e);
            base.OnPreviewMouseMove(e);
        }

        /// <summary>
        /// Raised on the drag source while the drag is in progress. A state of None means every
        /// button and key was released, so all targets are restored. Otherwise the current
        /// modifiers are recorded, which resets the checks if they changed.
        /// </summary>
        protected override void OnQueryContinueDrag(QueryContinueDragEventArgs e)
        {
            if (e.KeyStates == DragDropKeyStates.None)
            {
                ResetDragOverCheckList();
            }
            else
            {
                DragKeyModifiers = e.KeyStates;
            }
        }

        /// <summary>
        /// Stores the payload under "LocalData", the format that OnDragOver and OnDropElement read
        /// back through GetFormats()[0]. The helper then gets the visual to drag, which is the slot
        /// or one of its color buttons, with Move and Link effects allowed.
        /// </summary>
        private void DragItem(DragDropInformation dragInfo, UIElement element, MouseEventArgs e)
        {
            dragAndDrop.DragAndDropData("LocalData", dragInfo);
            dragAndDrop.HandlePreviewMouseMove(element, e, DragDropEffects.Move | DragDropEffects.Link);
        }

        /// <summary>
        /// A drag starts only while the left button is pressed over a named element starting with
        /// "PART" inside a SlotControl. All other moves are ignored.
        /// </summary>
        private void HandleDrag(MouseEventArgs e)
        {
            if (dragAndDrop != null)
            {
                FrameworkElement element = e.OriginalSource as FrameworkElement;

                if ((element != null) && (e.MouseDevice.LeftButton == MouseButtonState.Pressed))
                {
                    SlotControl slotControl = VisualHelperClass.FindVisualParent<SlotControl>(element);
                    if (slotControl != null)
                    {
                        if (element.Name.StartsWith("PART"))
                        {
                            YcSlotViewModel slotData = slotControl.DataContext as YcSlotViewModel;
                            DragDropInformation dragInfo = new DragDropInformation
                            {
                                FromDataItem = slotData,
                                Unit = DragUnit.Slot
                            };

                            // A magazine slot is always dragged as a whole slot, without checking
                            // CanDragSlot, and it is dragged even when its DataContext is not a
                            // YcSlotViewModel. From depends on the base position; any other
                            // position leaves From at its initial value.
                            if (slotControl.IsInMagazine)
                            {
                                if (slotData != null)
                                {
                                    switch (slotData.SenYc.BasePosition)
                                    {
                                        case Data.PatternData.Tables.BasePosition.Left:
                                            dragInfo.From = DragLocation.MagazineLeftSide;
                                            break;

                                        // case Data.PatternData.Tables.BasePosition.Middle: (other version)
                                        //     dragInfo.From = DragLocation.MagazineMiddleSide;
                                        //     break;

                                        case Data.PatternData.Tables.BasePosition.Right:
                                            dragInfo.From = DragLocation.MagazineRightSide;
                                            break;
                                    }
                                }

                                DragItem(dragInfo, slotControl, e);
                            }
                            else
                            {
                                // The order of the checks sets the priority on a rail slot: whole
                                // slot first, then yarn color, then technic color. For example, a
                                // SlotAsEntity slot with CanDragSlot false falls through to the
                                // yarn-color test, which still needs the pointer over that part.
                                dragInfo.From = DragLocation.Rail;

                                if (slotData != null)
                                {
                                    if (((slotControl.SlotBehavior == SlotBehavior.SlotAsEntity) || slotControl.IsMouseOverSlotColorPart()) && slotData.CanDragSlot)
                                    {
                                        DragItem(dragInfo, slotControl, e);
                                    }
                                    else if (slotControl.IsMouseOverYarnColorPart() && slotData.CanDragYarnColor)
                                    {
                                        dragInfo.Unit = DragUnit.YarnCarrier;

                                        DragItem(dragInfo, slotControl.YarnColorButton, e);
                                    }
                                    else if (slotControl.IsMouseOverTechnicColorPart() && slotData.CanDragTechnicColor)
                                    {
                                        dragInfo.Unit = DragUnit.Technical;

                                        DragItem(dragInfo, slotControl.TechnicColorButton, e);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the target in a fixed order: the magazine first, for any payload, then a
        /// TrackSlider for track payloads, and otherwise a slot. For the magazine, only To is set,
        /// from the area under the pointer, and ToDataItem stays untouched.
        /// </summary>
        private void OnDropElement(DragEventArgs e)
        {
            DragDropInformation dropInfo = e.Data.GetData(e.Data.GetFormats()[0]) as DragDropInformation;

            if (dropInfo != null)
            {
                // A direct cast, so a non-FrameworkElement source throws here rather than reaching
                // the null check below.
                FrameworkElement targetElement = (FrameworkElement)e.OriginalSource;

                if (targetElement != null)
                {
                    MagazineControl magazineControl = VisualHelperClass.FindVisualParent<MagazineControl>(targetElement);

                    if (magazineControl != null)
                    {
                        dropInfo.To = magazineControl.WhichAreaIsElementOver(targetElement);
                    }
                    else if (dropInfo.FromDataItem is YcTrackViewModel)
                    {
                        TrackSlider trackSlider = VisualHelperClass.FindVisualParent<TrackSlider>(targetElement);

                        if (trackSlider != null)
                        {
                            dropInfo.To = DragLocation.Rail;
                            dropInfo.ToDataItem = trackSlider.YcTrackViewModel;
                        }
                    }
                    else
                    {
                        SlotControl slotControl = VisualHelperClass.FindVisualParent<SlotControl>(targetElement);

                        if (slotControl != null)
                        {
                            dropInfo.To = DragLocation.Rail;
                            dropInfo.ToDataItem = slotControl.DataContext as YcSlotViewModel;
                        }
                    }
                }

                // The key states at the moment of the drop are copied into the payload, so the
                // command can tell modifier-driven variants apart.
                dropInfo.KeyStates = e.KeyStates;

                // Without a source item the drop is ignored, but the reset below still runs.
                if ((DropCommand != null) && (dropInfo.FromDataItem != null))
                {
                    DropCommand.Execute(dropInfo);
                }
            }

            // Runs after every drop, even an unreadable one, so no target keeps a refused
            // AllowDrop into the next drag.
            ResetDragOverCheckList();
        }

        /// <summary>
        /// Puts AllowDrop back to true and clears the checked flag on every recorded element, then
        /// empties the list so the next drag-over evaluates each target again.
        /// </summary>
        private void ResetDragOverCheckList()
        {
            foreach (var element in dragOverElements)
            {
                ((FrameworkElement)element).AllowDrop = true;
                element.IsDragDropChecked = false;
            }

            dragOverElements.Clear();
        }
    }
}
