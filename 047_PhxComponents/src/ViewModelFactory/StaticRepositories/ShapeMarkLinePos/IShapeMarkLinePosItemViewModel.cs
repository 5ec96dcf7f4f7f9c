/*
 * Repository item with an icon and tooltip, keyed by ShapeMarkLinePos, qualified because this
 * namespace shares that name.
 */
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeMarkLinePos
{
    public interface IShapeMarkLinePosItemViewModel : IStaticRepositoryItem<Phx.Components.Data.PatternData.Shape.ShapeMarkLinePos>, IIndicatorWithIconResourceViewModel
    {
        string ToolTipText { get; }
    }
}
