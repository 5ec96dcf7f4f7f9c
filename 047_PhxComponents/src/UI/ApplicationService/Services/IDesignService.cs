namespace Phx.Components.UI.ApplicationService.Services;

/// <summary>
/// Contract of the design service that the application service holds (Design.DesignService).
/// </summary>
public interface IDesignService
{
}
