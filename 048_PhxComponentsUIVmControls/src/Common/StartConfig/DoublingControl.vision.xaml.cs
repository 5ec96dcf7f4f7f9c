/*
 * Holds the doubling settings of a start configuration as dependency properties that a host view
 * binds to. These include on/off and visibility flags, a knitting action selector view model, left
 * and right widths, narrowing and look choices with their item lists, two distance modes with
 * fixed values, and validation state. The constructor points the inner LayoutGrid at the control
 * itself, so the markup inside binds straight to these properties. No property has a change
 * callback, coercion or validation, so values are stored and returned exactly as the host sets
 * them. Most value properties carry AffectsParentMeasure, so changing them makes the surrounding
 * container lay itself out again.
 */
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.DataTypes;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector;
using Phx.Components.ViewModelFactory.DefaultItems;
using System.Collections.ObjectModel;
using System.Windows;

namespace Phx.Components.UI.VmControls.Common.StartConfig;

public partial class DoublingControl : UserControlBase
{
    #region CONSTRUCTORS

    /// <summary>
    /// InitializeComponent must run first: LayoutGrid is a field that the generated markup loader
    /// fills in, so touching it earlier would dereference null.
    /// </summary>
    public DoublingControl()
    {
        InitializeComponent();
        // Only the inner grid is pointed at this instance, not the control itself. Bindings inside
        // the grid without an explicit source then resolve against these properties. Bindings a
        // parent places on this control's own properties still use the DataContext inherited from
        // outside.
        LayoutGrid.DataContext = this;
    }

    #endregion

    #region PROPERTIES

    #region TRANSLATION

    /// <summary>
    /// Reference-type property registered without a default value, so it is null until the host
    /// sets or binds a dictionary; the explicit null callback means a change triggers nothing
    /// beyond what dependent bindings do.
    /// </summary>
    public static readonly DependencyProperty TranslationProperty = DependencyProperty.Register(
        nameof(Translation),
        typeof(TranslationDictionary),
        typeof(DoublingControl),
        new PropertyMetadata(propertyChangedCallback: null));

    /// <summary>
    /// The wrapper only forwards to GetValue and SetValue; bindings, styles and XAML attributes
    /// write the dependency property directly, so logic added in these accessors would be skipped
    /// for those values.
    /// </summary>
    public TranslationDictionary Translation
    {
        get => (TranslationDictionary)GetValue(TranslationProperty);
        set => SetValue(TranslationProperty, value);
    }

    #endregion

    #region USE INVERSE DOUBLING

    /// <summary>
    /// Defaults to false. AffectsParentMeasure invalidates the parent's measure pass on every
    /// change, so the container re-lays out around whatever this flag shows or hides in the markup.
    /// </summary>
    public static readonly DependencyProperty UseInverseDoublingProperty = DependencyProperty.Register(
        nameof(UseInverseDoubling),
        typeof(bool),
        typeof(DoublingControl),
        new FrameworkPropertyMetadata(defaultValue: false, flags: FrameworkPropertyMetadataOptions.AffectsParentMeasure));

    public bool UseInverseDoubling
    {
        get => (bool)GetValue(UseInverseDoublingProperty);
        set => SetValue(UseInverseDoublingProperty, value);
    }

    #endregion

    #region IS DOUBLING ENABLE

    /// <summary>
    /// Plain PropertyMetadata with no default, so the value is the bool default false; unlike
    /// UseDoubling, changing it does not re-measure the parent.
    /// </summary>
    public static readonly DependencyProperty IsDoublingEnableProperty = DependencyProperty.Register(
        nameof(IsDoublingEnable),
        typeof(bool),
        typeof(DoublingControl),
        new PropertyMetadata(propertyChangedCallback: null));

    public bool IsDoublingEnable
    {
        get => (bool)GetValue(IsDoublingEnableProperty);
        set => SetValue(IsDoublingEnableProperty, value);
    }

    #endregion

    #region USE DOUBLING

    /// <summary>
    /// Same shape as UseInverseDoubling: false by default, with a parent re-measure on each change.
    /// </summary>
    public static readonly DependencyProperty UseDoublingProperty = DependencyProperty.Register(
            nameof(UseDoubling),
        typeof(bool),
        typeof(DoublingControl),
        new FrameworkPropertyMetadata(defaultValue: false, flags: FrameworkPropertyMetadataOptions.AffectsParentMeasure));

    public bool UseDoubling
    {
        get => (bool)GetValue(UseDoublingProperty);
        set => SetValue(UseDoublingProperty, value);
    }

    #endregion

    #region IS GKS MODE

    /// <summary>
    /// No default and no flags: false until set, and changes cause no layout invalidation.
    /// </summary>
    public static readonly DependencyProperty IsDoublingGksModeProperty = DependencyProperty.Register(
        nameof(IsDoublingGksMode),
        typeof(bool),
        typeof(DoublingControl),
        new PropertyMetadata(propertyChangedCallback: null));

    public bool IsDoublingGksMode
    {
        get => (bool)GetValue(IsDoublingGksModeProperty);
        set => SetValue(IsDoublingGksModeProperty, value);
    }

    #endregion

    #region IS KNITTING ELEMENT SELECTOR VISIBLE

    /// <summary>
    /// False by default, so the selector bound to this flag starts hidden unless the host turns it
    /// on.
    /// </summary>
    public static readonly DependencyProperty IsDoublingKeSelectorVisibleProperty = DependencyProperty.Register(
        nameof(IsDoublingKeSelectorVisible),
        typeof(bool),
        typeof(DoublingControl),
        new PropertyMetadata(propertyChangedCallback: null));

    public bool IsDoublingKeSelectorVisible
    {
        get => (bool)GetValue(IsDoublingKeSelectorVisibleProperty);
        set => SetValue(IsDoublingKeSelectorVisibleProperty, value);
    }

    #endregion

    #region DOUBLING KNITTING ELEMENT SELECTOR

    /// <summary>
    /// Holds a reference to a selector view model created elsewhere; it is null until assigned, so
    /// markup bound through it shows nothing until the host supplies one.
    /// </summary>
    public static readonly DependencyProperty DoublingKnittingActionSelectorViewModelProperty = DependencyProperty.Register(
        nameof(DoublingKnittingActionSelectorViewModel),
        typeof(KnittingActionSelectorViewModel),
        typeof(DoublingControl),
        new PropertyMetadata(propertyChangedCallback: null));

    public KnittingActionSelectorViewModel DoublingKnittingActionSelectorViewModel
    {
        get => (KnittingActionSelectorViewModel)GetValue(DoublingKnittingActionSelectorViewModelProperty);
        set => SetValue(DoublingKnittingActionSelectorViewModelProperty, value);
    }

    #endregion

    #region CAN DOUBLING EXCEED VALUES

    /// <summary>
    /// Bool with no default and no layout flag; the control only stores it for bindings and applies
    /// no limit logic itself.
    /// </summary>
    public static readonly DependencyProperty CanDoublingExceedValuesProperty = DependencyProperty.Register(
        nameof(CanDoublingExceedValues),
        typeof(bool),
        typeof(DoublingControl),
        new PropertyMetadata(propertyChangedCallback: null));

    public bool CanDoublingExceedValues
    {
        get => (bool)GetValue(CanDoublingExceedValuesProperty);
        set => SetValue(CanDoublingExceedValuesProperty, value);
    }

    #endregion

    #region IS DOUBLING SAME VALUE BOTH SIDES

    /// <summary>
    /// False by default; toggling it re-measures the parent, as with the other layout-affecting
    /// flags.
    /// </summary>
    public static readonly DependencyProperty IsDoublingSameValueBothSidesProperty = DependencyProperty.Register(
        nameof(IsDoublingSameValueBothSides),
        typeof(bool),
        typeof(DoublingControl),
        new FrameworkPropertyMetadata(defaultValue: false, flags: FrameworkPropertyMetadataOptions.AffectsParentMeasure));

    public bool IsDoublingSameValueBothSides
    {
        get => (bool)GetValue(IsDoublingSameValueBothSidesProperty);
        set => SetValue(IsDoublingSameValueBothSidesProperty, value);
    }

    #endregion

    #region DOUBLING RECALCULATE POSITIONS

    /// <summary>
    /// False by default and re-measures the parent on change.
    /// </summary>
    public static readonly DependencyProperty RecalculateDoublingPositionsProperty = DependencyProperty.Register(
        nameof(RecalculateDoublingPositions),
        typeof(bool),
        typeof(DoublingControl),
        new FrameworkPropertyMetadata(defaultValue: false, flags: FrameworkPropertyMetadataOptions.AffectsParentMeasure));
    
    public bool RecalculateDoublingPositions
    {
        get => (bool)GetValue(RecalculateDoublingPositionsProperty);
        set => SetValue(RecalculateDoublingPositionsProperty, value);
    }

    #endregion

    #region IS DWRP VISIBLE

    /// <summary>
    /// Visibility flag for the recalculate option; it starts false, hidden, and re-measures the
    /// parent when toggled.
    /// </summary>
    public static readonly DependencyProperty IsRecalculateDoublingPositionsVisibleProperty = DependencyProperty.Register(
        nameof(IsRecalculateDoublingPositionsVisible),
        typeof(bool),
        typeof(DoublingControl),
        new FrameworkPropertyMetadata(defaultValue: false, flags: FrameworkPropertyMetadataOptions.AffectsParentMeasure));

    public bool IsRecalculateDoublingPositionsVisible
    {
        get => (bool)GetValue(IsRecalculateDoublingPositionsVisibleProperty);
        set => SetValue(IsRecalculateDoublingPositionsVisibleProperty, value);
    }

    #endregion

    #region IS DWRP ENABLED

    /// <summary>
    /// The only flag in this control that defaults to true, so the recalculate option starts
    /// enabled unless the host sets it to false.
    /// </summary>
    public static readonly DependencyProperty IsRecalculateDoublingPositionsEnabledProperty = DependencyProperty.Register(
        nameof(IsRecalculateDoublingPositionsEnabled),
        typeof(bool),
        typeof(DoublingControl),
        new FrameworkPropertyMetadata(defaultValue: true, flags: FrameworkPropertyMetadataOptions.AffectsParentMeasure));

    public bool IsRecalculateDoublingPositionsEnabled
    {
        get => (bool)GetValue(IsRecalculateDoublingPositionsEnabledProperty);
        set => SetValue(IsRecalculateDoublingPositionsEnabledProperty, value);
    }

    #endregion

    #endregion

    #region Width

    #region DOUBLING WIDTH (LEFT)

    /// <summary>
    /// The default must be written as (ushort)0: a plain 0 boxes as int, and Register throws
    /// ArgumentException when the default's type does not match ushort. Valid widths are 0 to
    /// 65535.
    /// </summary>
    public static readonly DependencyProperty DoublingWidthLeftProperty = DependencyProperty.Register(
        nameof(DoublingWidthLeft),
        typeof(ushort),
        typeof(DoublingControl),
        new FrameworkPropertyMetadata(defaultValue: (ushort)0, flags: FrameworkPropertyMetadataOptions.AffectsParentMeasure));

    public ushort DoublingWidthLeft
    {
        // The unboxing cast holds because the property system only stores ushort values here; a
        // SetValue with another type throws instead of storing it.
        get => (ushort)GetValue(DoublingWidthLeftProperty);
        set => SetValue(DoublingWidthLeftProperty, value);
    }

    #endregion

    #region DOUBLING WIDTH (RIGHT)

    /// <summary>
    /// Mirrors the left width: ushort, default (ushort)0, re-measures the parent on change.
    /// </summary>
    public static readonly DependencyProperty DoublingWidthRightProperty = DependencyProperty.Register(
        nameof(DoublingWidthRight),
        typeof(ushort),
        typeof(DoublingControl),
        new FrameworkPropertyMetadata(defaultValue: (ushort)0, flags: FrameworkPropertyMetadataOptions.AffectsParentMeasure));

    public ushort DoublingWidthRight
    {
        get => (ushort)GetValue(DoublingWidthRightProperty);
        set => SetValue(DoublingWidthRightProperty, value);
    }

    #endregion

    #region SHAPE OVERLAP WIDTH NARROWING

    /// <summary>
    /// Registered with no metadata, so the default is null. A collection placed in metadata would
    /// be one instance shared by every DoublingControl; here each host must assign its own
    /// collection before any items appear.
    /// </summary>
    public static readonly DependencyProperty ShapeOverlapWidthNarrowingItemsProperty = DependencyProperty.Register(
        nameof(ShapeOverlapWidthNarrowingItems),
        typeof(ObservableCollection<ShapeOverlapWidthNarrowingItemWrapperViewModel>),
        typeof(DoublingControl));

    public ObservableCollection<ShapeOverlapWidthNarrowingItemWrapperViewModel> ShapeOverlapWidthNarrowingItems
    {
        get => (ObservableCollection<ShapeOverlapWidthNarrowingItemWrapperViewModel>)GetValue(ShapeOverlapWidthNarrowingItemsProperty);
        set => SetValue(ShapeOverlapWidthNarrowingItemsProperty, value);
    }

    #endregion

    #region SHAPE OVERLAP WIDTH NARROWING

    /// <summary>
    /// default(ShapeOverlapWidthNarrowing) gives a default of exactly the registered type, which
    /// Register requires; the selection re-measures the parent when it changes.
    /// </summary>
    public static readonly DependencyProperty ShapeOverlapWidthNarrowingProperty = DependencyProperty.Register(
        nameof(ShapeOverlapWidthNarrowing),
        typeof(ShapeOverlapWidthNarrowing),
        typeof(DoublingControl),
        new FrameworkPropertyMetadata(defaultValue: default(ShapeOverlapWidthNarrowing), flags: FrameworkPropertyMetadataOptions.AffectsParentMeasure));

    public ShapeOverlapWidthNarrowing ShapeOverlapWidthNarrowing
    {
        // The property type and the property share a name; the cast inside the getter names the
        // type, resolved the same way as in the registration above.
        get => (ShapeOverlapWidthNarrowing)GetValue(ShapeOverlapWidthNarrowingProperty);
        set => SetValue(ShapeOverlapWidthNarrowingProperty, value);
    }

    #endregion

    #region LOOK OPTIONS

    /// <summary>
    /// Like the narrowing items, this has no metadata and stays null until the host provides a
    /// collection.
    /// </summary>
    public static readonly DependencyProperty DoublingLookItemsProperty = DependencyProperty.Register(
    nameof(DoublingLookItems),
    typeof(ObservableCollection<ShapeNarrowingLookItemWrapperViewModel>),
    typeof(DoublingControl));

    public ObservableCollection<ShapeNarrowingLookItemWrapperViewModel> DoublingLookItems
    {
        get => (ObservableCollection<ShapeNarrowingLookItemWrapperViewModel>)GetValue(DoublingLookItemsProperty);
        set => SetValue(DoublingLookItemsProperty, value);
    }

    #endregion

    #region LOOK SELECTION

    /// <summary>
    /// Selected look, defaulting to default(ShapeNarrowingLook) so the metadata default matches the
    /// registered type.
    /// </summary>
    public static readonly DependencyProperty DoublingLookProperty = DependencyProperty.Register(
        nameof(DoublingLook),
        typeof(ShapeNarrowingLook),
        typeof(DoublingControl),
        new FrameworkPropertyMetadata(defaultValue: default(ShapeNarrowingLook), flags: FrameworkPropertyMetadataOptions.AffectsParentMeasure));

    public ShapeNarrowingLook DoublingLook
    {
        get => (ShapeNarrowingLook)GetValue(DoublingLookProperty);
        set => SetValue(DoublingLookProperty, value);
    }

    #endregion

    #region DISTANCE TO MIDDLE MODE

    /// <summary>
    /// Both distance properties use DistanceMode with its type default; each mode is paired with a
    /// fixed-value property further down.
    /// </summary>
    public static readonly DependencyProperty DoublingDistanceToMiddleModeProperty = DependencyProperty.Register(
        nameof(DoublingDistanceToMiddleMode),
        typeof(DistanceMode),
        typeof(DoublingControl),
        new FrameworkPropertyMetadata(defaultValue: default(DistanceMode), flags: FrameworkPropertyMetadataOptions.AffectsParentMeasure));

    public DistanceMode DoublingDistanceToMiddleMode
    {
        get => (DistanceMode)GetValue(DoublingDistanceToMiddleModeProperty);
        set => SetValue(DoublingDistanceToMiddleModeProperty, value);
    }

    #endregion

    #region DISTANCE TO EACH OTHER MODE

    /// <summary>
    /// Same pattern as the distance-to-middle mode, stored independently so the two modes can
    /// differ.
    /// </summary>
    public static readonly DependencyProperty DoublingDistanceToEachOtherModeProperty = DependencyProperty.Register(
        nameof(DoublingDistanceToEachOtherMode),
        typeof(DistanceMode),
        typeof(DoublingControl),
        new FrameworkPropertyMetadata(defaultValue: default(DistanceMode), flags: FrameworkPropertyMetadataOptions.AffectsParentMeasure));

    public DistanceMode DoublingDistanceToEachOtherMode
    {
        get => (DistanceMode)GetValue(DoublingDistanceToEachOtherModeProperty);
        set => SetValue(DoublingDistanceToEachOtherModeProperty, value);
    }

    #endregion

    #region DISTANCE TO MIDDLE FIXED VALUE

    /// <summary>
    /// ushort with a (ushort)0 default for the same type-match reason as the widths; it holds 0 to
    /// 65535.
    /// </summary>
    public static readonly DependencyProperty DoublingDistanceToMiddleFixedValueProperty = DependencyProperty.Register(
        nameof(DoublingDistanceToMiddleFixedValue),
        typeof(ushort),
        typeof(DoublingControl),
        new FrameworkPropertyMetadata(defaultValue: (ushort)0, flags: FrameworkPropertyMetadataOptions.AffectsParentMeasure));

    public ushort DoublingDistanceToMiddleFixedValue
    {
        get => (ushort)GetValue(DoublingDistanceToMiddleFixedValueProperty);
        set => SetValue(DoublingDistanceToMiddleFixedValueProperty, value);
    }

    #endregion

    #region DISTANCE TO EACH OTHER FIXED VALUE

    /// <summary>
    /// Independent of the middle fixed value; it starts at 0 and re-measures the parent on change.
    /// </summary>
    public static readonly DependencyProperty DoublingDistanceToEachOtherFixedValueProperty = DependencyProperty.Register(
        nameof(DoublingDistanceToEachOtherFixedValue),
        typeof(ushort),
        typeof(DoublingControl),
        new FrameworkPropertyMetadata(defaultValue: (ushort)0, flags: FrameworkPropertyMetadataOptions.AffectsParentMeasure));

    public ushort DoublingDistanceToEachOtherFixedValue
    {
        get => (ushort)GetValue(DoublingDistanceToEachOtherFixedValueProperty);
        set => SetValue(DoublingDistanceToEachOtherFixedValueProperty, value);
    }

    #endregion

    #endregion

    #region VALIDATION ERRORS

    /// <summary>
    /// The metadata is given only a default, false, with no flags; unlike most neighbours, toggling
    /// the error state does not invalidate the parent's layout.
    /// </summary>
    public static readonly DependencyProperty HasValidationErrorProperty = DependencyProperty.Register(
        nameof(HasValidationError),
        typeof(bool),
        typeof(DoublingControl),
        new FrameworkPropertyMetadata(false));

    public bool HasValidationError
    {
        get => (bool)GetValue(HasValidationErrorProperty);
        set => SetValue(HasValidationErrorProperty, value);
    }

    #region INVALID INPUT

    /// <summary>
    /// Defaults to an empty string rather than null, so readers get a non-null string until someone
    /// explicitly sets null; changes re-measure the parent.
    /// </summary>
    public static readonly DependencyProperty InvalidInputProperty = DependencyProperty.Register(
        nameof(InvalidInput),
        typeof(string),
        typeof(DoublingControl),
        new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsParentMeasure));

    public string InvalidInput
    {
        get => (string)GetValue(InvalidInputProperty);
        set => SetValue(InvalidInputProperty, value);
    }

    #endregion

    #endregion
}
