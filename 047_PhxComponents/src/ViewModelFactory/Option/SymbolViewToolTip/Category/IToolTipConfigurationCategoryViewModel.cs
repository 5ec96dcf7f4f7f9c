using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using System;

namespace Phx.Components.ViewModelFactory.Option.SymbolViewToolTip.Category;

/// <summary>
/// Fixed list of ToolTipConfigurationCategory entries.
/// </summary>
public interface IToolTipConfigurationCategoryViewModel : IStaticRepository<IToolTipConfigurationCategoryItemViewModel>
{
}
