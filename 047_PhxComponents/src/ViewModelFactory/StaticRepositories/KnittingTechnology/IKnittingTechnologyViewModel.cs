using Phx.Components.Data.PatternData;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.KnittingTechnology;

/// <summary>
/// Fixed list of KnittingTechnology entries.
/// </summary>
public interface IKnittingTechnologyViewModel : IStaticRepository<IKnittingTechnologyItemViewModel>
{
}
