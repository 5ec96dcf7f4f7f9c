/*
 * Stitch length tool window contract whose four Show methods have the same signatures as the
 * stitch length ones on the setup data window.
 */
namespace Phx.Components.UI.ApplicationService.Services;

using Phx.Components.Data;

public interface IToolWindowStitchLengthConfigurationViewModel : IToolWindowViewModel 
{
   void ShowStitchLength(Key16[] stitchLengthKeys);
   void ShowStitchLengthMainItems(Key16[] stitchLengthKeys);
   void ShowStitchLength();
   void ShowStitchLengthIfVisible(Key16[] stitchLengthKeys);
}
