/*
 * Static repository of shape element type items. It also exposes eight named items as properties,
 * so callers can reach a specific type such as base, neck, hole or dart without searching the
 * collection. Each property returns the repository's own item type.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeElementType
{
    public interface IShapeElementTypeViewModel : IStaticRepository<IShapeElementTypeItemViewModel>
    {
        IShapeElementTypeItemViewModel BaseItemViewModel { get; }
        IShapeElementTypeItemViewModel NeckItemViewModel { get; }
        IShapeElementTypeItemViewModel ImitatedNeckItemViewModel { get; }
        IShapeElementTypeItemViewModel GoreItemViewModel { get; }
        IShapeElementTypeItemViewModel HoleItemViewModel { get; }
        IShapeElementTypeItemViewModel DartItemViewModel { get; }
        IShapeElementTypeItemViewModel InsideItemViewModel { get; }
        IShapeElementTypeItemViewModel GoreInversItemViewModel { get; }
    }
}
