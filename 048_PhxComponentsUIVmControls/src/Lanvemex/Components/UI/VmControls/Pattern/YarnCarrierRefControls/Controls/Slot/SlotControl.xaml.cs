using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Tables;
using static Phx.Components.Data.PatternData.Tables.ColorRanges;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.Helpers.DragDrop;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Helper;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.ViewModel;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.ViewModelTechPreset;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Controls.Slot;

[TemplatePart(Name="PART_SlotColor", Type=typeof(Button))]
[TemplatePart(Name="PART_YarnColor", Type=typeof(Button))]
[TemplatePart(Name="PART_TechnicalColor", Type=typeof(Button))]
public partial class SlotControl : DraggableBaseControl
{
    private const string SlotColorName = "PART_SlotColor";
    private const string YarnColorName = "PART_YarnColor";
    private const string TechnicColorName = "PART_TechnicalColor";
    private readonly DragAndDrop dragAndDrop;
    public Button? SlotColorButton { get; private set; }
    public Button? YarnColorButton { get; private set; }
    public Button? TechnicColorButton { get; private set; }

    public static readonly DependencyProperty SlotColorProperty =
        DependencyProperty.Register("SlotColor", typeof(Brush), typeof(SlotControl), new PropertyMetadata(null));

    public static readonly DependencyProperty YarnColorProperty =
        DependencyProperty.Register("YarnColor", typeof(Brush), typeof(SlotControl), new PropertyMetadata(null));

    public static readonly DependencyProperty TechnicalColorProperty =
        DependencyProperty.Register("TechnicalColor", typeof(Brush), typeof(SlotControl), new PropertyMetadata(null));

    public static readonly DependencyProperty TechnicalColorTypeProperty =
        DependencyProperty.Register("TechnicalColorType", typeof(YarnColorRanges), typeof(SlotControl),
            new PropertyMetadata(default(YarnColorRanges) /* other version: YarnColorRanges.Unknown */));

    public static readonly DependencyProperty IsSlotColorVisibleProperty =
        DependencyProperty.Register("IsSlotColorVisible", typeof(bool), typeof(SlotControl),
            new PropertyMetadata(true));

    public static readonly DependencyProperty IsMultiTechnicColorProperty =
        DependencyProperty.Register("IsMultiTechnicColor", typeof(bool), typeof(SlotControl),
            new PropertyMetadata(false));

    public static readonly DependencyProperty FournisseurGroupProperty =
        DependencyProperty.Register("FournisseurGroup", typeof(Key16?), typeof(SlotControl),
            new PropertyMetadata(default(Key16?)));

    public static readonly DependencyProperty MeasureWheelNumberProperty =
        DependencyProperty.Register("MeasureWheelNumber", typeof(byte), typeof(SlotControl),
            new PropertyMetadata((byte)0));

    public static readonly DependencyProperty IsTechnicalColorVisibleProperty =
        DependencyProperty.Register("IsTechnicalColorVisible", typeof(bool), typeof(SlotControl),
            new PropertyMetadata(true));

    public static readonly DependencyProperty IsFournisseurGroupVisibleProperty =
        DependencyProperty.Register("IsFournisseurGroupVisible", typeof(bool), typeof(SlotControl),
            new PropertyMetadata(true));

    public static readonly DependencyProperty IsYarnMeasureWheelVisibleProperty =
        DependencyProperty.Register("IsYarnMeasureWheelVisible", typeof(bool), typeof(SlotControl),
            new PropertyMetadata(true));

    public static readonly DependencyProperty UseSmallVisualizationProperty =
        DependencyProperty.Register("UseSmallVisualization", typeof(bool), typeof(SlotControl),
            new PropertyMetadata(false));

    public static readonly DependencyProperty YarnCarrierTypeProperty = DependencyProperty.Register(
        "YarnCarrierType", typeof(YcType), typeof(SlotControl),
        new PropertyMetadata(default(YcType) /* other version: YcType.Nylon */));

    public static readonly DependencyProperty IsSintralProperty =
        DependencyProperty.Register("IsSintral", typeof(bool), typeof(SlotControl), new PropertyMetadata(false));

    public static readonly DependencyProperty IsTechnicOnlyProperty =
        DependencyProperty.Register("IsTechnicOnly", typeof(bool), typeof(SlotControl), new PropertyMetadata(false));

    public static readonly DependencyProperty SlotStateProperty = DependencyProperty.Register("SlotState",
        typeof(SlotState), typeof(SlotControl), new PropertyMetadata(SlotState.SlotNotSet));

    public static readonly DependencyProperty SlotBehaviorProperty =
        DependencyProperty.Register("SlotBehavior", typeof(SlotBehavior), typeof(SlotControl),
            new PropertyMetadata(SlotBehavior.SlotAsEntity));

    public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly",
        typeof(bool), typeof(SlotControl), new PropertyMetadata(false));

    public static readonly DependencyProperty IsSelectableProperty = DependencyProperty.Register("IsSelectable",
        typeof(bool), typeof(SlotControl), new PropertyMetadata(true));

    public static readonly DependencyProperty IsInMagazineProperty = DependencyProperty.Register("IsInMagazine",
        typeof(bool), typeof(SlotControl), new PropertyMetadata(false));

    public static readonly DependencyProperty IsSlotHighlightedProperty = DependencyProperty.Register(
        "IsSlotHighlighted", typeof(bool), typeof(SlotControl), new PropertyMetadata(false));

    public static readonly DependencyProperty IsYarnCarrierHighlightedProperty = DependencyProperty.Register(
        "IsYarnCarrierHighlighted", typeof(bool), typeof(SlotControl), new PropertyMetadata(false));

    public static readonly DependencyProperty IsTechnicalAreaHighlightedProperty = DependencyProperty.Register(
        "IsTechnicalAreaHighlighted", typeof(bool), typeof(SlotControl), new PropertyMetadata(false));

    public static readonly DependencyProperty IsSlotSelectedProperty =
        DependencyProperty.Register("IsSlotSelected", typeof(bool), typeof(SlotControl), new PropertyMetadata(false));

    public static readonly DependencyProperty IsYarnCarrierSelectedProperty = DependencyProperty.Register(
        "IsYarnCarrierSelected", typeof(bool), typeof(SlotControl), new PropertyMetadata(false));

    public static readonly DependencyProperty IsTechnicSelectedProperty =
        DependencyProperty.Register("IsTechnicSelected", typeof(bool), typeof(SlotControl),
            new PropertyMetadata(false));

    public static readonly DependencyProperty IsTechnicColorUsedProperty = DependencyProperty.Register(
        "IsTechnicColorUsed", typeof(bool), typeof(SlotControl), new PropertyMetadata(false));

    public static readonly DependencyProperty TechnicColorStateFixedProperty = DependencyProperty.Register(
        "TechnicColorStateFixed", typeof(FixedType), typeof(SlotControl), new PropertyMetadata(default(FixedType) /* other version: FixedType.Default */));

    public static readonly DependencyProperty YcColorStateFixedProperty = DependencyProperty.Register(
        "YcColorStateFixed", typeof(FixedType), typeof(SlotControl), new PropertyMetadata(default(FixedType) /* other version: FixedType.Default */));

    public static readonly DependencyProperty ActiveSenProperty = DependencyProperty.Register("ActiveSen",
        typeof(SenUsage), typeof(SlotControl), new PropertyMetadata(SenUsage.Sen1));

    public SlotControl()
    {
        // The designer skips loading the XAML, so the template parts and handlers do not exist
        // there.
        if (!DesignerProperties.GetIsInDesignMode(this)) InitializeComponent();
        // One drag helper per control keeps the payload of the drag that started here.
        dragAndDrop = new DragAndDrop(this);
    }

    /// <summary>
    ///     Gets or sets a value indicating whether this instance is in magazine.
    /// </summary>
    public bool IsInMagazine
    {
        get => (bool)GetValue(IsInMagazineProperty);
        set => SetValue(IsInMagazineProperty, value);
    }

    /// <summary>
    ///     Gets or sets a value indicating whether this instance is read only.
    /// </summary>
    public bool IsReadOnly
    {
        get => (bool)GetValue(IsReadOnlyProperty);
        set => SetValue(IsReadOnlyProperty, value);
    }

    /// <summary>
    ///     Gets or sets a value indicating whether this instance is selectable.
    /// </summary>
    public bool IsSelectable
    {
        get => (bool)GetValue(IsSelectableProperty);
        set => SetValue(IsSelectableProperty, value);
    }

    public bool IsSintral
    {
        get => (bool)GetValue(IsSintralProperty);
        set => SetValue(IsSintralProperty, value);
    }

    /// <summary>
    ///     Gets or sets a value indicating whether this instance is slot color visible.
    /// </summary>
    public bool IsSlotColorVisible
    {
        get => (bool)GetValue(IsSlotColorVisibleProperty);
        set => SetValue(IsSlotColorVisibleProperty, value);
    }

    /// <summary>
    ///     Gets or sets a value indicating whether this instance is multi technic color.
    /// </summary>
    public bool IsMultiTechnicColor
    {
        get => (bool)GetValue(IsMultiTechnicColorProperty);
        set => SetValue(IsMultiTechnicColorProperty, value);
    }

    /// <summary>
    ///     Gets or sets a value indicating whether this instance is slot highlighted.
    /// </summary>
    public bool IsSlotHighlighted
    {
        get => (bool)GetValue(IsSlotHighlightedProperty);
        set => SetValue(IsSlotHighlightedProperty, value);
    }

    /// <summary>
    ///     Gets or sets a value indicating whether this instance is slot selected.
    /// </summary>
    public bool IsSlotSelected
    {
        get => (bool)GetValue(IsSlotSelectedProperty);
        set => SetValue(IsSlotSelectedProperty, value);
    }

    /// <summary>
    ///     Gets or sets a value indicating whether this instance is technical area highlighted.
    /// </summary>
    public bool IsTechnicalAreaHighlighted
    {
        get => (bool)GetValue(IsTechnicalAreaHighlightedProperty);
        set => SetValue(IsTechnicalAreaHighlightedProperty, value);
    }

    /// <summary>
    ///     Gets or sets a value indicating whether this instance is technical color visible.
    /// </summary>
    public bool IsTechnicalColorVisible
    {
        get => (bool)GetValue(IsTechnicalColorVisibleProperty);
        set => SetValue(IsTechnicalColorVisibleProperty, value);
    }

    public bool IsFournisseurGroupVisible
    {
        get => (bool)GetValue(IsFournisseurGroupVisibleProperty);
        set => SetValue(IsFournisseurGroupVisibleProperty, value);
    }

    public bool IsYarnMeasureWheelVisible
    {
        get => (bool)GetValue(IsYarnMeasureWheelVisibleProperty);
        set => SetValue(IsYarnMeasureWheelVisibleProperty, value);
    }

    public Key16? FournisseurGroup
    {
        get => (Key16?)GetValue(FournisseurGroupProperty);
        set => SetValue(FournisseurGroupProperty, value);
    }

    public byte MeasureWheelNumber
    {
        get => (byte)GetValue(MeasureWheelNumberProperty);
        set => SetValue(MeasureWheelNumberProperty, value);
    }

    /// <summary>
    ///     Gets or sets a value indicating whether this instance is technic color used.
    /// </summary>
    public bool IsTechnicColorUsed
    {
        get => (bool)GetValue(IsTechnicColorUsedProperty);
        set => SetValue(IsTechnicColorUsedProperty, value);
    }

    /// <summary>
    ///     Gets or sets a value indicating whether this instance is technic only.
    /// </summary>
    public bool IsTechnicOnly
    {
        get => (bool)GetValue(IsTechnicOnlyProperty);
        set => SetValue(IsTechnicOnlyProperty, value);
    }

    /// <summary>
    ///     Gets or sets a value indicating whether this instance is technic selected.
    /// </summary>
    public bool IsTechnicSelected
    {
        get => (bool)GetValue(IsTechnicSelectedProperty);
        set => SetValue(IsTechnicSelectedProperty, value);
    }

    /// <summary>
    ///     Gets or sets a value indicating whether this instance is yarn carrier highlighted.
    /// </summary>
    public bool IsYarnCarrierHighlighted
    {
        get => (bool)GetValue(IsYarnCarrierHighlightedProperty);
        set => SetValue(IsYarnCarrierHighlightedProperty, value);
    }

    /// <summary>
    ///     Gets or sets a value indicating whether this instance is yarn carrier selected.
    /// </summary>
    public bool IsYarnCarrierSelected
    {
        get => (bool)GetValue(IsYarnCarrierSelectedProperty);
        set => SetValue(IsYarnCarrierSelectedProperty, value);
    }

    /// <summary>
    ///     Gets or sets the slot behavior.
    /// </summary>
    /// <value>
    ///     The slot behavior.
    /// </value>
    public SlotBehavior SlotBehavior
    {
        get => (SlotBehavior)GetValue(SlotBehaviorProperty);
        set => SetValue(SlotBehaviorProperty, value);
    }

    /// <summary>
    ///     Gets or sets the color of the slot.
    /// </summary>
    /// <value>
    ///     The color of the slot.
    /// </value>
    public Brush SlotColor
    {
        get => (Brush)GetValue(SlotColorProperty);
        set => SetValue(SlotColorProperty, value);
    }

    /// <summary>
    ///     Gets or sets the state of the slot.
    /// </summary>
    /// <value>
    ///     The state of the slot.
    /// </value>
    public SlotState SlotState
    {
        get => (SlotState)GetValue(SlotStateProperty);
        set => SetValue(SlotStateProperty, value);
    }

    /// <summary>
    ///     Gets or sets the color of the technical.
    /// </summary>
    /// <value>
    ///     The color of the technical.
    /// </value>
    public Brush TechnicalColor
    {
        get => (Brush)GetValue(TechnicalColorProperty);
        set => SetValue(TechnicalColorProperty, value);
    }

    /// <summary>
    ///     Gets or sets the type of the technical color.
    /// </summary>
    /// <value>
    ///     The type of the technical color.
    /// </value>
    public YarnColorRanges TechnicalColorType
    {
        get => (YarnColorRanges)GetValue(TechnicalColorTypeProperty);
        set => SetValue(TechnicalColorTypeProperty, value);
    }

    /// <summary>
    ///     Gets or sets a value indicating whether [use small invisualize].
    /// </summary>
    /// <value>
    ///     <c>True</c> if [use small invisualize]; otherwise, <c>false</c>.
    /// </value>
    public bool UseSmallVisualization
    {
        get => (bool)GetValue(UseSmallVisualizationProperty);
        set => SetValue(UseSmallVisualizationProperty, value);
    }

    /// <summary>
    ///     Gets or sets the type of the yarn carrier.
    /// </summary>
    /// <value>
    ///     The type of the yarn carrier.
    /// </value>
    public YcType YarnCarrierType
    {
        get => (YcType)GetValue(YarnCarrierTypeProperty);
        set => SetValue(YarnCarrierTypeProperty, value);
    }

    /// <summary>
    ///     Gets or sets the color of the yarn.
    /// </summary>
    /// <value>
    ///     The color of the yarn.
    /// </value>
    public Brush YarnColor
    {
        get => (Brush)GetValue(YarnColorProperty);
        set => SetValue(YarnColorProperty, value);
    }

    /// <summary>
    ///     Gets or sets a value if it is allowed to change the techncoloritem
    /// </summary>
    public FixedType TechnicColorStateFixed
    {
        get => (FixedType)GetValue(TechnicColorStateFixedProperty);
        set => SetValue(TechnicColorStateFixedProperty, value);
    }

    /// <summary>
    ///     Gets or sets a value if it is allowed to change the stateitem
    /// </summary>
    public FixedType YcColorStateFixed
    {
        get => (FixedType)GetValue(YcColorStateFixedProperty);
        set => SetValue(YcColorStateFixedProperty, value);
    }

    public SenUsage ActiveSen
    {
        get => (SenUsage)GetValue(ActiveSenProperty);
        set => SetValue(ActiveSenProperty, value);
    }

    /// <summary>
    /// Static so a colour pick tool can call it without a control reference. Returns true only when
    /// the pointer is inside a slot whose data context is a YcSlotViewModel; the pick-up colour is
    /// then replaced, never added twice, since the key is removed before it is added again.
    /// </summary>
    public static bool HandlePickColor()
    {
        // Test if Mouse is over an element
        if (Mouse.DirectlyOver is FrameworkElement mouseElement)
        {
            // Find the wheel underneath the mouse
            var wheel = VisualHelperClass.FindVisualParent<SlotControl>(mouseElement);
            if (wheel?.DataContext is YcSlotViewModel dataItem)
            {
                // Other version: DrawingAttributeKind (walked) holds no picked yarn carrier colour.
                // IGlobalStatus globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
                // globalStatus.DrawingAttributes.Remove(DrawingAttributeKind.PickUpYarnCarrierColor);
                // globalStatus.DrawingAttributes.Add(DrawingAttributeKind.PickUpYarnCarrierColor,
                //     dataItem.SenYc?.YarnCarrierColorViewModel.DataItem);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    ///     Dragenters the event of the dataitem object.
    /// </summary>
    /// <param name="e">
    ///     The e.
    /// </param>
    protected override void OnDragEnter(DragEventArgs e)
    {
        // A first format holding an object of another type reads as null, so it is skipped like a
        // null payload.
        var dragInfo =
            e.Data.GetData(e.Data.GetFormats()[0]) as DragDropInformation;

        if (dragInfo is not null) HandleDragDropVisualition(dragInfo);

        base.OnDragEnter(e);
    }

    /// <summary>
    ///     Handles the once event of the DragLeave.
    /// </summary>
    /// <param name="e">The e.</param>
    protected override void OnDragLeave(DragEventArgs e)
    {
        // Clears all three highlights, whatever unit set them, so a leave after any drag leaves
        // the slot unmarked.
        ResetDragDropValues();
        base.OnDragLeave(e);
    }

    /// <summary>
    ///     Drops the dragged control onto it.
    /// </summary>
    /// <param name="e">The <see cref="System.Windows.DragEventArgs" /> instance containing the event data.</param>
    protected override void OnDrop(DragEventArgs e)
    {
        // The drop is handled before the highlights are cleared, so the highlight stays visible
        // until the assignment is done.
        OnDropElement(e);
        ResetDragDropValues();
        base.OnDrop(e);
    }

    /// <summary>
    ///     When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding
    ///     layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />. In simplest terms, this means the
    ///     method is called just before a UI element displays in an application. For more information, see Remarks.
    /// </summary>
    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        if (Template is not null)
        {
            // Parts are looked up by name and cast with "as", so a template without a part, or
            // with a part that is not a Button, leaves the property null.
            SlotColorButton = GetTemplateChild(SlotColorName) as Button;
            YarnColorButton = GetTemplateChild(YarnColorName) as Button;
            TechnicColorButton = GetTemplateChild(TechnicColorName) as Button;
        }
    }

    /// <summary>
    /// Slots in the magazine never get a drop highlight; only the area matching the dragged unit is
    /// marked.
    /// </summary>
    private void HandleDragDropVisualition(DragDropInformation dragInfo)
    {
        if (!IsInMagazine)
            switch (dragInfo.Unit)
            {
                case DragUnit.Slot:
                    IsSlotHighlighted = true;
                    break;

                case DragUnit.YarnCarrier:
                    IsYarnCarrierHighlighted = true;
                    break;

                case DragUnit.Technical:
                    IsTechnicalAreaHighlighted = true;
                    break;

                // Other units leave every highlight unchanged.
                default:
                    break;
            }
    }

    /// <summary>
    ///     Handles the once event of the ClickSlotColor control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
    private void OnSlotColorClicked(object sender, RoutedEventArgs e)
    {
        // All three parts toggle the same slot selection, so a click on any part selects or
        // deselects the whole slot.
        IsSlotSelected = !IsSlotSelected;
    }

    /// <summary>
    ///     Handles the once event of the TechnicalColor control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
    private void OnTechnicalColorClicked(object sender, RoutedEventArgs e)
    {
        IsSlotSelected = !IsSlotSelected;
    }

    /// <summary>
    ///     Handles the once event of the ClickYarnColor control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
    private void OnYarnColorClicked(object sender, RoutedEventArgs e)
    {
        IsSlotSelected = !IsSlotSelected;
    }

    /// <summary>
    /// Called on both leave and drop; a drag that is cancelled without a leave keeps its highlight.
    /// </summary>
    private void ResetDragDropValues()
    {
        IsSlotHighlighted = false;
        IsTechnicalAreaHighlighted = false;
        IsYarnCarrierHighlighted = false;
    }

    /// <summary>
    /// These read the template buttons without a null check; they must only be called after the
    /// template has been applied and contains the named part.
    /// </summary>
    public bool IsMouseOverSlotColorPart()
    {
        return SlotColorButton.IsMouseDirectlyOver;
    }

    public bool IsMouseOverYarnColorPart()
    {
        return YarnColorButton.IsMouseDirectlyOver;
    }

    public bool IsMouseOverTechnicColorPart()
    {
        return TechnicColorButton.IsMouseDirectlyOver;
    }

    /// <summary>
    /// Starts a drag only while the left button is held and the pointer is on a menu item whose
    /// data context is a colour; the source slot view model is taken two levels up the visual tree
    /// from that menu item.
    /// </summary>
    private void UIElement_OnPreviewMouseMove(object sender, MouseEventArgs e)
    {
        if (e.MouseDevice.LeftButton == MouseButtonState.Pressed)
        {
            // dragging
            var fe = VisualHelperClass.FindVisualParent<MenuItem>(e.OriginalSource as FrameworkElement);
            // drag data
            if (fe is not null)
                if (fe.DataContext is ITableItemColorViewModel dataitem)
                {
                    var node1 = VisualTreeHelper.GetParent(fe);
                    if (node1 is not null)
                    {
                        var node2 = VisualTreeHelper.GetParent(node1);
                        var slotcontrol = (node2 as FrameworkElement)?.DataContext as YcSlotViewModel;

                        if (slotcontrol is not null)
                        {
                            DragDropInformation dragInfo = new()
                            {
                                FromDataItem = dataitem,
                                Unit = DragUnit.Slot
                            };
                            // Maps the base position of the source carrier to the magazine side;
                            // any other position leaves From at its default.
                            switch (slotcontrol.SenYc.BasePosition)
                            {
                                case BasePosition.Left: // the magazine's left side (as the park control)
                                    dragInfo.From = DragLocation.MagazineLeftSide;
                                    break;
                                // case BasePosition.MiddleBase: (other version: no middle base position here)
                                //     dragInfo.From = DragLocation.MagazineMiddleSide;
                                //     break;
                                case BasePosition.Right: // the magazine's right side
                                    dragInfo.From = DragLocation.MagazineRightSide;
                                    break;
                            }

                            DragItem(dragInfo, fe, e);
                        }
                        else
                        {
                            // When the grandparent is not an order slot, a technical preset slot
                            // is tried; both build the same payload, so they differ only in the
                            // view model read.
                            var presetslot = (node2 as FrameworkElement)?.DataContext as YcSlotTechPresetViewModel;
                            if (presetslot is not null)
                            {
                                DragDropInformation dragInfo = new()
                                {
                                    FromDataItem = dataitem,
                                    Unit = DragUnit.Slot
                                };
                                switch (presetslot.SenYc.BasePosition)
                                {
                                    case BasePosition.Left: // the magazine's left side (as the park control)
                                        dragInfo.From = DragLocation.MagazineLeftSide;
                                        break;
                                    // case BasePosition.MiddleBase: (other version: no middle base position here)
                                    //     dragInfo.From = DragLocation.MagazineMiddleSide;
                                    //     break;
                                    case BasePosition.Right: // the magazine's right side
                                        dragInfo.From = DragLocation.MagazineRightSide;
                                        break;
                                }

                                DragItem(dragInfo, fe, e);
                            }
                        }
                    }
                }
        }
    }

    /// <summary>
    ///     Drags the item to the location given.
    /// </summary>
    /// <param name="dragInfo">The drag information.</param>
    /// <param name="element">The element.</param>
    /// <param name="e">The <see cref="MouseEventArgs" /> instance containing the event data.</param>
    private void DragItem(DragDropInformation dragInfo, UIElement element, MouseEventArgs e)
    {
        // The payload is stored under a fixed format name, and the drop side reads the first
        // format, so this name must stay the first one on the data object.
        dragAndDrop.DragAndDropData("LocalData", dragInfo);
        // Move and link are both offered, so a target may accept either effect.
        dragAndDrop.HandlePreviewMouseMove(element, e, DragDropEffects.Move | DragDropEffects.Link);
    }

    /// <summary>
    ///     Handles an element dropped onto this slot.
    /// </summary>
    /// <param name="e"></param>
    private void OnDropElement(DragEventArgs e)
    {
        // we have an pattern color ref or a pattern color
        var dragInfo =
            e.Data.GetData(e.Data.GetFormats()[0]) as DragDropInformation;

        // some dragsources dont allow dragging objects, e.g. the magazine of the yarn
        if (dragInfo is not null)
        {
            if (dragInfo.FromDataItem is ITableItemColorViewModel colorItemSource)
            {
                SlotControl? slotControlSource = null;
                // The drop target is found from the element under the pointer, not from this
                // control, so the slot that receives the colour is the nearest SlotControl above
                // that element.
                if (e.OriginalSource is FrameworkElement sourceFrameworkElement)
                {
                    slotControlSource = VisualHelperClass.FindVisualParent<SlotControl>(sourceFrameworkElement);
                    if (slotControlSource is not null)
                    {
                        // Every drop that reaches a slot is recorded as going to the rail,
                        // whatever the source location.
                        dragInfo.To = DragLocation.Rail;
                        if (slotControlSource.DataContext is YcSlotViewModel slotit)
                            dragInfo.ToDataItem = slotit;
                        else
                            dragInfo.ToDataItem = slotControlSource.DataContext as YcSlotTechPresetViewModel;
                    }
                }

                // Key states are copied before the business calls so the drop carries the modifier
                // keys held at release.
                dragInfo.KeyStates = e.KeyStates;

                if (dragInfo.ToDataItem is YcSlotViewModel viewModelSlot)
                {
                    // Both lookups go through the recolor slim state; when that view model is null
                    // the chain gives null, and the drop is skipped for order slots.
                    ITableItemRefTechnicColor techniccolorref = viewModelSlot.ParentViewModel.OrderDataViewModel
                        .RecolorSlimStateViewModel?.RecolorSlimState.TableTechnicColorRecolor[colorItemSource.Key];
                    // Only a technical colour already listed in the recolor state of the order is
                    // handled; a colour with no entry there leaves the order unchanged.
                    if (techniccolorref is not null)
                    {
                        ITableItemRefYc yarncarrier = viewModelSlot.ParentViewModel.OrderDataViewModel
                            .RecolorSlimStateViewModel?.RecolorSlimState.TableYcRecolor[
                                techniccolorref.AssignedYarnCarrierKey];
                        // The move is checked first and the technical colour is set only when the
                        // business layer allows it; a refused move is dropped without any feedback
                        // to the user.
                        if (viewModelSlot.ParentViewModel.YcViewBusiness.
                                CanTechnicColorOfYcSlotObjectMovedToPosition(yarncarrier,
                                viewModelSlot.SenYc.DataItem, viewModelSlot.ParentViewModel.OrderDataViewModel.OrderData,
                                0))
                            viewModelSlot.ParentViewModel.YcViewBusiness.RailControlSetTechnicColor(
                                yarncarrier, viewModelSlot.SenYc.DataItem,
                                viewModelSlot.ParentViewModel.OrderDataViewModel.OrderData,
                                techniccolorref.Key.Key);
                    }
                }
                else
                {
                    // For a preset slot the assignment goes to the technical colour table in the
                    // machine base data, and only when the preset's carrier table is not
                    // temporary.
                    if (dragInfo.ToDataItem is YcSlotTechPresetViewModel dataItem &&
                        dataItem.ParentViewModel.TableYcViewModel.IsTemporaryTable == false)
                    {
                        var tableCollectionItem = dataItem.ParentViewModel.YarnCarrierPropertiesTechPresetViewModel
                            .PatternProjectDataViewModel.PatternCollectionViewModel?.MachineDataViewModel
                            .MachineData.Attrib.BaseData.TableTechnicColor[colorItemSource.Key];
                        // Only an existing table entry is changed; a colour key absent from the
                        // table is ignored.
                        if (tableCollectionItem is not null)
                            tableCollectionItem.AssignedYarnCarrierKey = dataItem.SenYc.Key;
                    }
                }

                // This branch excludes the one above: temporary tables write to the technical yarn
                // data of the preset item instead of the machine base data.
                if (dragInfo.ToDataItem is YcSlotTechPresetViewModel data2Item &&
                    data2Item.ParentViewModel.TableYcViewModel.IsTemporaryTable)
                {
                    // Set technical color to collection element for technical preset
                    var tableItem = data2Item.ParentViewModel.YarnCarrierPropertiesTechPresetViewModel
                        .TableItemYcViewModel?.TechnicYarnDataViewModel
                        .TableTechnicColor[colorItemSource.Key];
                    // A colour not in the preset's technical colour table leaves the preset
                    // unchanged.
                    if (tableItem != null)
                    {
                        tableItem.AssignedYarnCarrierKey = data2Item.SenYc.Key;
                    }
                }
            }
        }
    }
}
