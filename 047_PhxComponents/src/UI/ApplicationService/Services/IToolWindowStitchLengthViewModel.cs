/*
 * Declares the same four stitch length Show signatures as
 * IToolWindowStitchLengthConfigurationViewModel. Its fully qualified Key16 names the same type as
 * the imported one.
 */
namespace Phx.Components.UI.ApplicationService.Services;

using Phx.Components.Data;

public interface IToolWindowStitchLengthViewModel : IToolWindowViewModel
{
   void ShowStitchLength(Phx.Components.Data.Key16[] stitchLengthKeys);
   void ShowStitchLengthMainItems(Phx.Components.Data.Key16[] stitchLengthKeys);
   void ShowStitchLength();
   void ShowStitchLengthIfVisible(Phx.Components.Data.Key16[] stitchLengthKeys);
}
