using Phx.Components.ViewModelFactory.Base;
using System;

namespace Phx.Components.ViewModelFactory.Option.SymbolViewToolTip.NeedleKind;

/// <summary>
/// Fixed list of ToolTipConfigurationNeedleKind entries.
/// </summary>
public interface IToolTipConfigurationNeedleKindViewModel : IStaticRepository<IToolTipConfigurationNeedleKindItemViewModel>
{
}
