using Phx.Components.Data.PatternData;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.MirrorKind;

/// <summary>
/// Fixed list of MirrorKind entries.
/// </summary>
public interface IMirrorKindViewModel : IStaticRepository<IMirrorKindItemViewModel>
{
}
