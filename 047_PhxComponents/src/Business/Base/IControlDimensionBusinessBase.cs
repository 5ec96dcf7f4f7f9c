using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.ControlDimensioning;

namespace Phx.Components.Business.Base
{
    /// <summary>
    /// Control dimensioning operations shared by the grading and the line shape shaping.
    /// </summary>
    public interface IControlDimensionBusinessBase : IShapingBusinessBase
    {
        void RemoveControlDimensioning(ITableItemControlDimensioningViewModel tableItemControlDimensioningViewModel);
    }
}
