using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using System.Windows;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ColorDefinitionMode;

/// <summary>
/// One entry of the fixed list that ColorDefinitionModeViewModel holds.
/// </summary>
public interface IColorDefinitionModeItemViewModel : IStaticRepositoryItem<Phx.Components.Data.PatternData.Yarn.ColorDefinitionMode>
{
}
