using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;

namespace Phx.Components.UI.RasterViews.ViewModels.Options.DrawingView;

/// <summary>
///   ViewModel for PatternElementOptionViewOptionControl (DesignView)
/// </summary>
/// <seealso cref="ViewOptionsControlViewModel{T}" />
public class PatternElementOptionViewOptionControlViewModel : ViewOptionsControlViewModel<IVmfPatternElementViewOptionsViewModel>
{
    /// <summary>
    ///   Initializes a new instance of the <see cref="PatternElementOptionViewOptionControlViewModel" /> class.
    /// </summary>
    /// <param name="optionViewModel">The option view model.</param>
    /// <param name="isKw">if set to <c>true</c> [is knitwear].</param>
    public PatternElementOptionViewOptionControlViewModel(IVmfPatternElementViewOptionsViewModel optionViewModel, bool isKw) : base(optionViewModel)
    {
        // IsKw is assigned after base construction. This view supports the border colour, so the
        // controller gives the window a minimum height of 260.
        IsKw = isKw;
    }

    /// <summary>
    ///   Gets a value indicating whether [support knitting element border].
    /// </summary>
    /// <value><c>true</c> if [support knitting element border]; otherwise, <c>false</c>.</value>
    public override bool SupportKnittingElementBorder => true;
}
