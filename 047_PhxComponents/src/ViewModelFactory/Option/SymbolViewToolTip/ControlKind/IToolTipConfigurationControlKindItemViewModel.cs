using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Option.SymbolViewToolTip.DrawingType;

namespace Phx.Components.ViewModelFactory.Option.SymbolViewToolTip.ControlKind;

/// <summary>
/// The contract of ToolTipConfigurationControlKindItemViewModel, as its callers use it.
/// </summary>
public interface IToolTipConfigurationControlKindItemViewModel : IToolTipRepositoryItem<Option.SymbolViewToolTip.ToolTipConfigurationControlKind>
{
}
