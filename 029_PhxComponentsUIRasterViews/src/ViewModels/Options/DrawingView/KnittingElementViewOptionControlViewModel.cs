using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;

namespace Phx.Components.UI.RasterViews.ViewModels.Options.DrawingView;

/// <summary>
///   ViewModel for KnittingElementViewOptionControl (Normal Subview)
/// </summary>
/// <seealso cref="ViewOptionsControlViewModel{T}" />
public class KnittingElementViewOptionControlViewModel : ViewOptionsControlViewModel<IVmfKnittingElementViewOptionsViewModel>
{
    /// <summary>
    ///   Initializes a new instance of the <see cref="KnittingElementViewOptionControlViewModel" /> class.
    /// </summary>
    /// <param name="optionViewModel">The option view model.</param>
    /// <param name="isKw">if set to <c>true</c> [is knitwear].</param>
    public KnittingElementViewOptionControlViewModel(IVmfKnittingElementViewOptionsViewModel optionViewModel, bool isKw) : base(optionViewModel)
    {
        // IsKw is assigned after base construction. No border support means the options window is
        // not given the enlarged minimum height.
        IsKw = isKw;
    }

    /// <summary>
    ///   Gets a value indicating whether [support knitting element border].
    /// </summary>
    /// <value><c>true</c> if [support knitting element border]; otherwise, <c>false</c>.</value>
    public override bool SupportKnittingElementBorder => false;
}
