/*
 * Repository item keyed by a ShapeSideAnchor value, with an icon resource indicator and tooltip
 * text.
 */
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeMarkAlignment
{
    public interface IShapeMarkAlignmentItemViewModel : IStaticRepositoryItem<ShapeSideAnchor>, IIndicatorWithIconResourceViewModel
    {
        string ToolTipText { get; }
    }
}
