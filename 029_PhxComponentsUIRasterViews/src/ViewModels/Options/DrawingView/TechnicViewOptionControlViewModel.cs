using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;

namespace Phx.Components.UI.RasterViews.ViewModels.Options.DrawingView;

/// <summary>
///   ViewModel for TechnicViewOptionControl (Normal Subview)
/// </summary>
/// <seealso cref="ViewOptionsControlViewModel{T}" />
public class TechnicViewOptionControlViewModel : ViewOptionsControlViewModel<IVmfTechnicViewOptionsViewModel>
{
    /// <summary>
    ///   Initializes a new instance of the <see cref="TechnicViewOptionControlViewModel" /> class.
    /// </summary>
    /// <param name="optionViewModel">The option view model.</param>
    /// <param name="isKw">if set to <c>true</c> [is knitwear].</param>
    public TechnicViewOptionControlViewModel(IVmfTechnicViewOptionsViewModel optionViewModel, bool isKw) : base(optionViewModel)
    {
        // IsKw is set after the base constructor has run, so base construction cannot depend on
        // it. A false SupportKnittingElementBorder means the controller keeps the default window
        // height.
        IsKw = isKw;
    }

    /// <summary>
    ///   Gets a value indicating whether [support knitting element border].
    /// </summary>
    /// <value><c>true</c> if [support knitting element border]; otherwise, <c>false</c>.</value>
    public override bool SupportKnittingElementBorder => false;
}
