using Phx.Components.Data.PatternData;
using Phx.Components.ViewModelFactory.Base;
using System.Windows.Media;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeFlag;

/// <summary>
/// One entry of the fixed list that ShapeFlagViewModel holds.
/// </summary>
public interface IShapeFlagItemViewModel : IStaticRepositoryItem<Data.PatternData.FormFlags>
{
}
