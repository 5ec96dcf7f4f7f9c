/*
 * Adds to the base tool window a Show overload taking multi-system color keys.
 */
namespace Phx.Components.UI.ApplicationService.Services;


public interface IToolWindowMultiSystemColorViewModel : IToolWindowViewModel
{
   void Show(Phx.Components.Data.Key16[] multiSystemColorKeys);
}
