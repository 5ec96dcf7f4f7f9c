using System.Windows.Media;

using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;
using Phx.Components.ViewModelFactory.Option.ViewOption.Symbol.Common;

namespace Phx.Components.UI.RasterViews.ViewModels.Options.DrawingView;

/// <summary>
///   Base class for ViewModel for subviews (normal, expanded...)
/// </summary>
/// <seealso cref="Phx.Components.UI.BasicControls.BaseClasses.BindingBase" />
/// <seealso cref="Phx.Components.Infrastructure.ICleanup" />
public abstract class ViewOptionsControlViewModel : BindingBase, ICleanup
{
    /// <summary>
    ///   Gets a value indicating whether [support knitting element border].
    /// </summary>
    /// <value><c>true</c> if [support knitting element border]; otherwise, <c>false</c>.</value>
    public abstract bool SupportKnittingElementBorder { get; }

    /// <summary>
    ///   Cleanups this instance.
    /// </summary>
    public abstract void Cleanup();

    /// <summary>Handles the language changed event.</summary>
    public abstract void OnLanguageChanged();

    /// <summary>
    ///   Gets a value indicating whether this instance is knitwear.
    /// </summary>
    /// <value><c>true</c> if this instance is knitwear; otherwise, <c>false</c>.</value>
    public bool IsKw { get; protected set; }
}

/// <summary>
///   Base class for ViewModel for subviews (normal, expanded...) with corresponding OptionViewModel
/// </summary>
/// <typeparam name="TOptionViewModel">The type of the t option view model.</typeparam>
/// <seealso cref="Phx.Components.UI.RasterViews.ViewModels.Options.DrawingView.ViewOptionsControlViewModel" />
public abstract class ViewOptionsControlViewModel<TOptionViewModel> : ViewOptionsControlViewModel where TOptionViewModel : IVmfRasterViewBaseOptionsViewModel
{
    /// <summary>
    ///   Initializes a new instance of the <see cref="ViewOptionsControlViewModel" /> class.
    /// </summary>
    /// <param name="optionViewModel">The option view model.</param>
    protected ViewOptionsControlViewModel(TOptionViewModel optionViewModel)
    {
        // OptionViewModel must be set first, because GridOptionViewModel and every value below are
        // read through it.
        OptionViewModel = optionViewModel;
        IsMainLineVisible = GridOptionViewModel.IsMainLineVisible;
        // Each ColorOption starts from the grid's stored colour. Edits flow back only through the
        // ColorChanged handlers attached below.
        KnittingElementBorderColorOption = new ColorOption(GridOptionViewModel.ColorsAndSettingsForRasterViewsData.KnittingElementBordersColor);
        SingleStitchAllocationColorOption = new ColorOption(GridOptionViewModel.ColorsAndSettingsForRasterViewsData.SingleStitchAllocationColor);
        SingleStitchAllocationL0ColorOption = new ColorOption( GridOptionViewModel.ColorsAndSettingsForRasterViewsData.KwSingleStitchL0AllocationColor);
        SingleStitchAllocationL1ColorOption = new ColorOption( GridOptionViewModel.ColorsAndSettingsForRasterViewsData.KwSingleStitchL1AllocationColor);
        MultiStitchAllocationColorOption = new ColorOption(GridOptionViewModel.ColorsAndSettingsForRasterViewsData.MultiStitchAllocationColor);
        MultipleStitchAllocationL0ColorOption = new ColorOption( GridOptionViewModel.ColorsAndSettingsForRasterViewsData.KwMultiStitchL0AllocationColor);
        MultipleStitchAllocationL1ColorOption = new ColorOption( GridOptionViewModel.ColorsAndSettingsForRasterViewsData.KwMultiStitchL1AllocationColor);

        MainLineColorOption = new ColorOption(GridOptionViewModel.MainLine);
        HelpLineColorOption = new ColorOption(GridOptionViewModel.HelpLine);
        // Handlers are attached after all options are built, so the starting values above never
        // write back to the grid data.
        KnittingElementBorderColorOption.ColorChanged += OnKnittingElementBorderColorChanged;
        SingleStitchAllocationColorOption.ColorChanged += OnSingleStitchAllocationColorOptionChanged;
        MultiStitchAllocationColorOption.ColorChanged += OnMultiStitchAllocationColorOptionChanged;
        SingleStitchAllocationL0ColorOption.ColorChanged += OnSingleStitchAllocationL0ColorOptionChanged;
        SingleStitchAllocationL1ColorOption.ColorChanged += OnSingleStitchAllocationL1ColorOptionChanged;
        MultipleStitchAllocationL0ColorOption.ColorChanged += OnMultiStitchAllocationL0ColorOptionChanged;
        MultipleStitchAllocationL1ColorOption.ColorChanged+= OnMultiStitchAllocationL1ColorOptionChanged;
        MainLineColorOption.ColorChanged += OnMainLineColorChanged;
        HelpLineColorOption.ColorChanged += OnHelpLineColorChanged;

        MainLineDistance = GridOptionViewModel.MainLineDistance;
        MainLineOffsetX = GridOptionViewModel.MainLineOffsetX;
        MainLineOffsetY = GridOptionViewModel.MainLineOffsetY;
    }

    /// <summary>Gets the grid option view model.</summary>
    /// <value>The grid option view model.</value>
    public IGridOptionViewModel GridOptionViewModel => OptionViewModel.GridOptionViewModel;

    /// <summary>
    ///   Gets the help line color option.
    /// </summary>
    /// <value>The help line color option.</value>
    public ColorOption HelpLineColorOption { get; }

    /// <summary>
    ///   Gets or sets a value indicating whether this instance is main line visible.
    /// </summary>
    /// <value><c>true</c> if this instance is main line visible; otherwise, <c>false</c>.</value>
    public bool IsMainLineVisible
    {
        // This has no local state and reads and writes straight through to GridOptionViewModel. A
        // change made there elsewhere shows on the next read but raises no notification here.
        get => GridOptionViewModel.IsMainLineVisible;
        set
        {
            // The value is compared with the grid's current value so that an unchanged value
            // raises no PropertyChanged.
            if (IsMainLineVisible != value)
            {
                GridOptionViewModel.IsMainLineVisible = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    ///   Gets the knitting element border color option.
    /// </summary>
    /// <value>The knitting element border color option.</value>
    public ColorOption KnittingElementBorderColorOption { get; }

    /// <summary>
    ///   Gets the main line color option.
    /// </summary>
    /// <value>The main line color option.</value>
    public ColorOption MainLineColorOption { get; }

    /// <summary>
    ///   Gets or sets the main line distance.
    /// </summary>
    /// <value>The main line distance.</value>
    public int MainLineDistance
    {
        // This is a pass-through to the grid option, like IsMainLineVisible. Only changes made
        // through this setter notify bindings.
        get => GridOptionViewModel.MainLineDistance;
        set
        {
            if (MainLineDistance != value)
            {
                GridOptionViewModel.MainLineDistance = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    ///   Gets or sets the main line off set x.
    /// </summary>
    /// <value>The main line off set x.</value>
    public int MainLineOffsetX
    {
        get => GridOptionViewModel.MainLineOffsetX;
        set
        {
            if (MainLineOffsetX != value)
            {
                GridOptionViewModel.MainLineOffsetX = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    ///   Gets or sets the main line off set y.
    /// </summary>
    /// <value>The main line off set y.</value>
    public int MainLineOffsetY
    {
        get => GridOptionViewModel.MainLineOffsetY;
        set
        {
            if (MainLineOffsetY != value)
            {
                GridOptionViewModel.MainLineOffsetY = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    ///   Gets the multiple stitch allocation l0 color option.
    /// </summary>
    /// <value>The multiple stitch allocation l0 color option.</value>
    public ColorOption MultipleStitchAllocationL0ColorOption { get; }

    /// <summary>
    ///   Gets the multiple stitch allocation L1 color option.
    /// </summary>
    /// <value>The multiple stitch allocation L1 color option.</value>
    public ColorOption MultipleStitchAllocationL1ColorOption { get; }

    /// <summary>
    ///   Gets the multi stitch allocation color option.
    /// </summary>
    /// <value>The multi stitch allocation color option.</value>
    public ColorOption MultiStitchAllocationColorOption { get; }

    /// <summary>
    ///   Gets the option view model.
    /// </summary>
    /// <value>The option view model.</value>
    public TOptionViewModel OptionViewModel { get; }

    /// <summary>
    ///   Gets the single stitch allocation color option.
    /// </summary>
    /// <value>The single stitch allocation color option.</value>
    public ColorOption SingleStitchAllocationColorOption { get; }

    /// <summary>
    ///   Gets the single stitch allocation l0 color option.
    /// </summary>
    /// <value>The single stitch allocation l0 color option.</value>
    public ColorOption SingleStitchAllocationL0ColorOption { get; }

    /// <summary>
    ///   Gets the single stitch allocation L1 color option.
    /// </summary>
    /// <value>The single stitch allocation L1 color option.</value>
    public ColorOption SingleStitchAllocationL1ColorOption { get; }

    /// <summary>
    ///   Cleanups this instance.
    /// </summary>
    public override void Cleanup()
    {
        // This must detach exactly the nine handlers attached in the constructor. Keep both lists
        // in step when adding a colour option.
        MainLineColorOption.ColorChanged -= OnMainLineColorChanged;
        HelpLineColorOption.ColorChanged -= OnHelpLineColorChanged;
        KnittingElementBorderColorOption.ColorChanged -= OnKnittingElementBorderColorChanged;
        SingleStitchAllocationColorOption.ColorChanged -= OnSingleStitchAllocationColorOptionChanged;
        MultiStitchAllocationColorOption.ColorChanged -= OnMultiStitchAllocationColorOptionChanged;
        SingleStitchAllocationL0ColorOption.ColorChanged -= OnSingleStitchAllocationL0ColorOptionChanged;
        SingleStitchAllocationL1ColorOption.ColorChanged -= OnSingleStitchAllocationL1ColorOptionChanged;
        MultipleStitchAllocationL0ColorOption.ColorChanged -= OnMultiStitchAllocationL0ColorOptionChanged;
        MultipleStitchAllocationL1ColorOption.ColorChanged -= OnMultiStitchAllocationL1ColorOptionChanged;
    }

    /// <summary>Handles the language changed event.</summary>
    public override void OnLanguageChanged()
    {
        // Raising Translation makes bound labels read their texts again in the new language.
        OnPropertyChanged(() => Translation);
    }

    /// <summary>
    ///   Called when [help line color changed].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The color.</param>
    private void OnHelpLineColorChanged(object sender, DataColor e)
    {
        // MainLine and HelpLine are typed as Color, so the DataColor's Color is taken. The raster data
        // colours below take the DataColor itself.
        GridOptionViewModel.HelpLine = HelpLineColorOption.DataColor.Color;
    }

    /// <summary>
    ///   Called when [knitting element border color changed].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="DataColor" /> instance containing the event data.</param>
    private void OnKnittingElementBorderColorChanged(object sender, DataColor e)
    {
        // The handler reads the option's current DataColor instead of the event argument. Both
        // hold the value just set by DataColor's setter.
        GridOptionViewModel.ColorsAndSettingsForRasterViewsData.KnittingElementBordersColor = KnittingElementBorderColorOption.DataColor;
    }

    /// <summary>
    ///   Called when [main line color changed].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="DataColor" /> instance containing the event data.</param>
    private void OnMainLineColorChanged(object sender, DataColor e)
    {
        GridOptionViewModel.MainLine = MainLineColorOption.DataColor.Color;
    }

    /// <summary>
    ///   Multis the stitch allocation color option changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="DataColor" /> instance containing the event data.</param>
    private void OnMultiStitchAllocationColorOptionChanged(object sender, DataColor e)
    {
        GridOptionViewModel.ColorsAndSettingsForRasterViewsData.MultiStitchAllocationColor = MultiStitchAllocationColorOption.DataColor;
    }

    /// <summary>
    ///   Called when [multi stitch allocation l0 color option changed].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="DataColor" /> instance containing the event data.</param>
    private void OnMultiStitchAllocationL0ColorOptionChanged(object sender, DataColor e)
    {
        GridOptionViewModel.ColorsAndSettingsForRasterViewsData.KwMultiStitchL0AllocationColor = MultipleStitchAllocationL0ColorOption.DataColor;
    }

    /// <summary>
    ///   Called when [multi stitch allocation L1 color option changed].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="DataColor" /> instance containing the event data.</param>
    private void OnMultiStitchAllocationL1ColorOptionChanged(object sender, DataColor e)
    {
        GridOptionViewModel.ColorsAndSettingsForRasterViewsData.KwMultiStitchL1AllocationColor = MultipleStitchAllocationL1ColorOption.DataColor;
    }

    /// <summary>
    ///   Called when [single stitch allocation color changed].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="DataColor" /> instance containing the event data.</param>
    private void OnSingleStitchAllocationColorOptionChanged(object sender, DataColor e)
    {
        GridOptionViewModel.ColorsAndSettingsForRasterViewsData.SingleStitchAllocationColor = SingleStitchAllocationColorOption.DataColor;
    }

    /// <summary>
    ///   Called when [single stitch allocation l0 color option changed].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="DataColor" /> instance containing the event data.</param>
    private void OnSingleStitchAllocationL0ColorOptionChanged(object sender, DataColor e)
    {
        GridOptionViewModel.ColorsAndSettingsForRasterViewsData.KwSingleStitchL0AllocationColor = SingleStitchAllocationL0ColorOption.DataColor;
    }

    /// <summary>
    ///   Called when [single stitch allocation L1 color option changed].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="DataColor" /> instance containing the event data.</param>
    private void OnSingleStitchAllocationL1ColorOptionChanged(object sender, DataColor e)
    {
        GridOptionViewModel.ColorsAndSettingsForRasterViewsData.KwSingleStitchL1AllocationColor = SingleStitchAllocationL1ColorOption.DataColor;
    }
}
