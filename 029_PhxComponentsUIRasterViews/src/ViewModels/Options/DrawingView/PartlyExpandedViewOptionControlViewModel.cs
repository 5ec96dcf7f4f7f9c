using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;

namespace Phx.Components.UI.RasterViews.ViewModels.Options.DrawingView;

/// <summary>
///   ViewModel for PartlyExpandedViewOptionControl (Normal Subview)
/// </summary>
/// <seealso cref="ViewOptionsControlViewModel{T}" />
public class PartlyExpandedViewOptionControlViewModel : ViewOptionsControlViewModel<IVmfPartlyExpandedViewOptionsViewModel>
{
    /// <summary>
    ///   Initializes a new instance of the <see cref="PartlyExpandedViewOptionControlViewModel" /> class.
    /// </summary>
    /// <param name="optionViewModel">The option view model.</param>
    /// <param name="isKw">if set to <c>true</c> [is knitwear].</param>
    public PartlyExpandedViewOptionControlViewModel(IVmfPartlyExpandedViewOptionsViewModel optionViewModel, bool isKw) : base(optionViewModel)
    {
        // IsKw is assigned after base construction and is not seen by the base constructor. No
        // border support means the options window keeps its default minimum height.
        IsKw = isKw;
    }

    /// <summary>
    ///   Gets a value indicating whether [support knitting element border].
    /// </summary>
    /// <value><c>true</c> if [support knitting element border]; otherwise, <c>false</c>.</value>
    public override bool SupportKnittingElementBorder => false;
}
