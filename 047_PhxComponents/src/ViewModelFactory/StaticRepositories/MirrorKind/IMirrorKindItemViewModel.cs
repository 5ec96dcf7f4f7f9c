using Phx.Components.Data.PatternData;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.MirrorKind;

/// <summary>
/// One entry of the fixed list that MirrorKindViewModel holds.
/// </summary>
public interface IMirrorKindItemViewModel : IStaticRepositoryItem<Data.PatternData.MirrorKind?>
{
}
