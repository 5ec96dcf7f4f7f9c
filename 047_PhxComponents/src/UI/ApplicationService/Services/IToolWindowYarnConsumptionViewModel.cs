/*
 * Adds a single entry point, StartYarnConsumptionCalculation, to the base tool window.
 */
namespace Phx.Components.UI.ApplicationService.Services;


public interface IToolWindowYarnConsumptionViewModel : IToolWindowViewModel
{
   void StartYarnConsumptionCalculation();
}
