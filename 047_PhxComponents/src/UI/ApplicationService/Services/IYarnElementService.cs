/*
 * Single operation updating a yarn element within a pattern project view model and returning a
 * bool.
 */
namespace Phx.Components.UI.ApplicationService.Services;

using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.ViewModelFactory.PatternProject;

public interface IYarnElementService
{
   bool UpdateYarnElement (IYarnBaseElementData ye, IPatternProjectDataViewModel patternProjectDataViewModel);
}
