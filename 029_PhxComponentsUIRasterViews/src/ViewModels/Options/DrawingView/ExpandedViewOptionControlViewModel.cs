using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;

namespace Phx.Components.UI.RasterViews.ViewModels.Options.DrawingView;

/// <summary>
///   ViewModel for ExpandedViewOptionControl (Normal Subview)
/// </summary>
/// <seealso cref="ViewOptionsControlViewModel{T}" />
public class ExpandedViewOptionControlViewModel : ViewOptionsControlViewModel<IVmfExpandedViewOptionsViewModel>
{
    /// <summary>
    ///   Initializes a new instance of the <see cref="ExpandedViewOptionControlViewModel" /> class.
    /// </summary>
    /// <param name="optionViewModel">The option view model.</param>
    /// <param name="isKw">if set to <c>true</c> [is knitwear].</param>
    public ExpandedViewOptionControlViewModel(IVmfExpandedViewOptionsViewModel optionViewModel, bool isKw) : base(optionViewModel)
    {
        // IsKw is assigned only after base construction has finished. No border support means the
        // options window gets no enlarged minimum height.
        IsKw = isKw;
    }

    /// <summary>
    ///   Gets a value indicating whether [support knitting element border].
    /// </summary>
    /// <value><c>true</c> if [support knitting element border]; otherwise, <c>false</c>.</value>
    public override bool SupportKnittingElementBorder => false;
}
