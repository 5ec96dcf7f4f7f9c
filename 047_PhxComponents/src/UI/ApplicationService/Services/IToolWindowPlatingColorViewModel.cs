/*
 * Adds to the base tool window a Show overload taking plating color keys.
 */
namespace Phx.Components.UI.ApplicationService.Services;

using Phx.Components.Data;

public interface IToolWindowPlatingColorViewModel : IToolWindowViewModel
{
   void Show(Key16[] platingColorKeys);

}
