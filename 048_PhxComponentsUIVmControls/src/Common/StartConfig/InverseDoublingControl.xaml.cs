/*
 * Holds the inverse doubling settings of a start configuration as dependency properties for a host
 * view to bind. These are enable, use and visibility flags, a knitting action selector view model,
 * and left and right widths. The constructor binds the inner LayoutGrid to the control itself, so
 * the markup reads these properties directly. None of the properties has a callback, coercion or
 * validation. Values set by the host pass through unchanged, and properties registered with
 * AffectsParentMeasure re-lay out the surrounding container when they change.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.DataTypes;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector;
using System.Windows;

namespace Phx.Components.UI.VmControls.Common.StartConfig;

public partial class InverseDoublingControl : UserControlBase
{
    #region CONSTRUCTORS

    /// <summary>
    /// LayoutGrid only exists after InitializeComponent has loaded the markup, so these two lines
    /// must stay in this order.
    /// </summary>
    public InverseDoublingControl()
    {
        InitializeComponent();
        // Only the inner grid's DataContext is replaced. Bindings the parent puts on this control
        // keep resolving against the outer DataContext, while the grid's contents bind to this
        // instance.
        LayoutGrid.DataContext = this;
    }

    #endregion

    #region PROPERTIES

    #region TRANSLATION

    /// <summary>
    /// Null until the host sets it; the explicit null callback means the control reacts to no
    /// change itself.
    /// </summary>
    public static readonly DependencyProperty TranslationProperty = DependencyProperty.Register(
        nameof(Translation),
        typeof(TranslationDictionary),
        typeof(InverseDoublingControl),
        new PropertyMetadata(propertyChangedCallback: null));

    /// <summary>
    /// The accessors only forward to the property system; values coming from bindings or XAML
    /// bypass them, so logic placed here would not always run.
    /// </summary>
    public TranslationDictionary Translation
    {
        get => (TranslationDictionary)GetValue(TranslationProperty);
        set => SetValue(TranslationProperty, value);
    }

    #endregion

    #region USE INVERSE DOUBLING

    /// <summary>
    /// False by default; each change invalidates the parent's measure so the container lays out
    /// again.
    /// </summary>
    public static readonly DependencyProperty UseInverseDoublingProperty = DependencyProperty.Register(
        nameof(UseInverseDoubling),
        typeof(bool),
        typeof(InverseDoublingControl),
        new FrameworkPropertyMetadata(defaultValue: false, flags: FrameworkPropertyMetadataOptions.AffectsParentMeasure));

    public bool UseInverseDoubling
    {
        get => (bool)GetValue(UseInverseDoublingProperty);
        set => SetValue(UseInverseDoublingProperty, value);
    }

    #endregion

    #region IS INVERSE DOUBLING ENABLE

    /// <summary>
    /// No default in the metadata, so it reads false until set, and changes cause no layout work.
    /// </summary>
    public static readonly DependencyProperty IsInverseDoublingEnableProperty = DependencyProperty.Register(
        nameof(IsInverseDoublingEnable),
        typeof(bool),
        typeof(InverseDoublingControl),
        new PropertyMetadata(propertyChangedCallback: null));

    public bool IsInverseDoublingEnable
    {
        get => (bool)GetValue(IsInverseDoublingEnableProperty);
        set => SetValue(IsInverseDoublingEnableProperty, value);
    }

    #endregion

    #region USE DOUBLING

    /// <summary>
    /// Registered on this control type separately from the doubling control's property of the same
    /// name; false by default, and it re-measures the parent on change.
    /// </summary>
    public static readonly DependencyProperty UseDoublingProperty = DependencyProperty.Register(
            nameof(UseDoubling),
        typeof(bool),
        typeof(InverseDoublingControl),
        new FrameworkPropertyMetadata(defaultValue: false, flags: FrameworkPropertyMetadataOptions.AffectsParentMeasure));

    public bool UseDoubling
    {
        get => (bool)GetValue(UseDoublingProperty);
        set => SetValue(UseDoublingProperty, value);
    }

    #endregion

    #region IS GKS MODE

    /// <summary>
    /// Bool with no default and no layout flag: false until the host sets it.
    /// </summary>
    public static readonly DependencyProperty IsDoublingGksModeProperty = DependencyProperty.Register(
        nameof(IsDoublingGksMode),
        typeof(bool),
        typeof(InverseDoublingControl),
        new PropertyMetadata(propertyChangedCallback: null));

    public bool IsDoublingGksMode
    {
        get => (bool)GetValue(IsDoublingGksModeProperty);
        set => SetValue(IsDoublingGksModeProperty, value);
    }

    #endregion

    #region IS KNITTING ELEMENT SELECTOR VISIBLE

    /// <summary>
    /// Starts false, so the selector tied to it is hidden until the host turns it on.
    /// </summary>
    public static readonly DependencyProperty IsInverseDoublingKeSelectorVisibleProperty = DependencyProperty.Register(
        nameof(IsInverseDoublingKeSelectorVisible),
        typeof(bool),
        typeof(InverseDoublingControl),
        new PropertyMetadata(propertyChangedCallback: null));

    public bool IsInverseDoublingKeSelectorVisible
    {
        get => (bool)GetValue(IsInverseDoublingKeSelectorVisibleProperty);
        set => SetValue(IsInverseDoublingKeSelectorVisibleProperty, value);
    }

    #endregion

    #region INVERSE DOUBLING KNITTING ELEMENT SELECTOR

    /// <summary>
    /// Reference to a selector view model supplied by the host; null until assigned.
    /// </summary>
    public static readonly DependencyProperty InverseDoublingKnittingActionSelectorViewModelProperty = DependencyProperty.Register(
        nameof(InverseDoublingKnittingActionSelectorViewModel),
        typeof(KnittingActionSelectorViewModel),
        typeof(InverseDoublingControl),
        new PropertyMetadata(propertyChangedCallback: null));

    public KnittingActionSelectorViewModel InverseDoublingKnittingActionSelectorViewModel
    {
        get => (KnittingActionSelectorViewModel)GetValue(InverseDoublingKnittingActionSelectorViewModelProperty);
        set => SetValue(InverseDoublingKnittingActionSelectorViewModelProperty, value);
    }

    #endregion

    #region CAN INVERSE DOUBLING EXCEED VALUES

    /// <summary>
    /// Stored only for bindings; false by default, with no range logic in this class.
    /// </summary>
    public static readonly DependencyProperty CanInverseDoublingValuesProperty = DependencyProperty.Register(
        nameof(CanInverseDoublingValues),
        typeof(bool),
        typeof(InverseDoublingControl),
        new PropertyMetadata(propertyChangedCallback: null));

    public bool CanInverseDoublingValues
    {
        get => (bool)GetValue(CanInverseDoublingValuesProperty);
        set => SetValue(CanInverseDoublingValuesProperty, value);
    }

    #endregion

    #region IS INVERSE DOUBLING SAME VALUE BOTH SIDES

    /// <summary>
    /// False by default; a change re-measures the parent.
    /// </summary>
    public static readonly DependencyProperty IsInverseDoublingSameValueBothSidesProperty = DependencyProperty.Register(
        nameof(IsInverseDoublingSameValueBothSides),
        typeof(bool),
        typeof(InverseDoublingControl),
        new FrameworkPropertyMetadata(defaultValue: false, flags: FrameworkPropertyMetadataOptions.AffectsParentMeasure));

    public bool IsInverseDoublingSameValueBothSides
    {
        get => (bool)GetValue(IsInverseDoublingSameValueBothSidesProperty);
        set => SetValue(IsInverseDoublingSameValueBothSidesProperty, value);
    }

    #endregion

    #endregion

    #region Width

    #region INVERSE DOUBLING WIDTH (LEFT)

    /// <summary>
    /// The default is cast to ushort because Register throws ArgumentException when an int default
    /// is given for a ushort property; valid values are 0 to 65535.
    /// </summary>
    public static readonly DependencyProperty InverseDoublingWidthLeftProperty = DependencyProperty.Register(
        nameof(InverseDoublingWidthLeft),
        typeof(ushort),
        typeof(InverseDoublingControl),
        new FrameworkPropertyMetadata(defaultValue: (ushort)0, flags: FrameworkPropertyMetadataOptions.AffectsParentMeasure));

    public ushort InverseDoublingWidthLeft
    {
        get => (ushort)GetValue(InverseDoublingWidthLeftProperty);
        set => SetValue(InverseDoublingWidthLeftProperty, value);
    }

    #endregion

    #region INVERSE DOUBLING WIDTH (RIGHT)

    /// <summary>
    /// Same as the left width: a (ushort)0 default, and the parent is re-measured on each change.
    /// </summary>
    public static readonly DependencyProperty InverseDoublingWidthRightProperty = DependencyProperty.Register(
        nameof(InverseDoublingWidthRight),
        typeof(ushort),
        typeof(InverseDoublingControl),
        new FrameworkPropertyMetadata(defaultValue: (ushort)0, flags: FrameworkPropertyMetadataOptions.AffectsParentMeasure));

    public ushort InverseDoublingWidthRight
    {
        get => (ushort)GetValue(InverseDoublingWidthRightProperty);
        set => SetValue(InverseDoublingWidthRightProperty, value);
    }

    #endregion

    #endregion
}
