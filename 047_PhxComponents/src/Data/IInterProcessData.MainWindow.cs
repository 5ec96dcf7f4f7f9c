namespace Phx.Components.Data;

/// <summary>
/// The interprocess values that the main window reads when another instance notifies it.
/// </summary>
public partial interface IInterProcessData
{
    string GetActiveInstanceByFileName();

    Guid GetRepositoryKnittingElementChanged();

    Guid GetRepositoryYarnElementChanged();
}
