using Phx.Components.ViewModelFactory.Base;
using System;

namespace Phx.Components.ViewModelFactory.Option.SymbolViewToolTip.DrawingType;

/// <summary>
/// Fixed list of ToolTipConfigurationDrawingType entries.
/// </summary>
public interface IToolTipConfigurationDrawingTypeViewModel : IStaticRepository<IToolTipConfigurationDrawingTypeItemViewModel>
{
}
