using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Option.SymbolViewToolTip.DrawingType;

namespace Phx.Components.ViewModelFactory.Option.SymbolViewToolTip.NeedleKind;

/// <summary>
/// The contract of ToolTipConfigurationNeedleKindItemViewModel, as its callers use it.
/// </summary>
public interface IToolTipConfigurationNeedleKindItemViewModel : IToolTipRepositoryItem<ToolTipConfigurationNeedleKind>
{
}
