/*
 * Repository item with an icon and tooltip, keyed by ShapeSide, qualified because this namespace
 * shares that name.
 */
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeSide
{
    public interface IShapeSideItemViewModel : IStaticRepositoryItem<Phx.Components.Data.PatternData.Shape.ShapeSide>, IIndicatorWithIconResourceViewModel
    {
        string ToolTipText { get; }
    }
}
