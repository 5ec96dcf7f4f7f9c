using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using System;

namespace Phx.Components.ViewModelFactory.StaticRepositories.LinkingRowPositionKind;

/// <summary>
/// Fixed list of LinkingRowPositionKind entries.
/// </summary>
public interface ILinkingRowPositionKindViewModel : IStaticRepository<ILinkingRowPositionKindItemViewModel>
{
}
