using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using System;

namespace Phx.Components.ViewModelFactory.Option.SymbolViewToolTip.ControlKind;

/// <summary>
/// Fixed list of ToolTipConfigurationControlKind entries.
/// </summary>
public interface IToolTipConfigurationControlKindViewModel : IStaticRepository<IToolTipConfigurationControlKindItemViewModel>
{
}
