using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;

namespace Phx.Components.UI.RasterViews.ViewModels.Options.DrawingView;

/// <summary>
///   ViewModel for JacquardOptionViewOptionControl (DesignView)
/// </summary>
/// <seealso cref="ViewOptionsControlViewModel{T}" />
public class JacquardOptionViewOptionControlViewModel : ViewOptionsControlViewModel<IVmfJacquardViewOptionsViewModel>
{
    /// <summary>
    ///   Initializes a new instance of the <see cref="JacquardOptionViewOptionControlViewModel" /> class.
    /// </summary>
    /// <param name="optionViewModel">The option view model.</param>
    public JacquardOptionViewOptionControlViewModel(IVmfJacquardViewOptionsViewModel optionViewModel) : base(optionViewModel)
    {
    }

    /// <summary>
    ///   Gets a value indicating whether [support knitting element border].
    /// </summary>
    /// <value><c>true</c> if [support knitting element border]; otherwise, <c>false</c>.</value>
    public override bool SupportKnittingElementBorder => false;
}
