namespace Phx.Components.ViewModelFactory.StaticRepositories.RasterImageControlDataKind;

/// <summary>
/// The translation keys the control data kind items name by nameof(Resource.X) (declared nowhere);
/// each constant is its own key, as in StringResources.
/// </summary>
internal static class Resource
{
    public const string ViewModelFactory_ControlDataCollectionClamp_Header = nameof(ViewModelFactory_ControlDataCollectionClamp_Header);
    public const string RasterImageControlDataKind_WarpCamElementFront = nameof(RasterImageControlDataKind_WarpCamElementFront);
    public const string RasterImageControlDataKind_WarpCamElementRear = nameof(RasterImageControlDataKind_WarpCamElementRear);
    public const string RasterImageControlDataKind_NeedleBedDistance = nameof(RasterImageControlDataKind_NeedleBedDistance);
    public const string RasterImageControlDataKind_WarpYarnCarrierCorrection = nameof(RasterImageControlDataKind_WarpYarnCarrierCorrection);
}
