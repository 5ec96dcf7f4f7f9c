using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.KnittingElementTypes;

/// <summary>
/// One entry of the fixed list that KnittingElementTypesViewModel holds.
/// </summary>
public interface IKnittingElementTypesItemViewModel : IStaticRepositoryItem<Data.PatternData.KnittingElements.KnittingElementTypes>
{
}
