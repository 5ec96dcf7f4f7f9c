using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;

namespace Phx.Components.Business.Base
{
    /// <summary>
    /// Carries a changed stitch density item to the shapes that use it.
    /// </summary>
    public interface IStitchDensityBusinessBase : IShapingBusinessBase
    {
        void UpdateStitchDensity(ITableItemStitchDensityViewModel changedTableItemStitchDensityViewModel, TableItemRefStitchDensityProperties changedValue);
    }
}
