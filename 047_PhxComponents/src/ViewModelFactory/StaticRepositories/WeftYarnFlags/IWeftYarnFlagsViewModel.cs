using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using System;

namespace Phx.Components.ViewModelFactory.StaticRepositories.WeftYarnFlags;

/// <summary>
/// Fixed list of WeftYarnFlags entries.
/// </summary>
public interface IWeftYarnFlagsViewModel : IStaticRepository<IWeftYarnFlagsItemViewModel>
{
}
