using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.Option.SymbolViewToolTip.DrawingType;

/// <summary>
/// The contract of ToolTipConfigurationDrawingTypeItemViewModel, as its callers use it.
/// </summary>
public interface IToolTipConfigurationDrawingTypeItemViewModel : IToolTipRepositoryItem<ToolTipConfigurationDrawingType>
{
}
