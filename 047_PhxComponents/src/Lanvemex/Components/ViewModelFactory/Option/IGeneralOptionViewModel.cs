using Lanvemex.Components.ViewModelFactory.Base;
using Lanvemex.Components.ViewModelFactory.Option.Layout;
using Lanvemex.Components.ViewModelFactory.Option.SymbolViewToolTip;
using System.ComponentModel;
using Lanvemex.Components.UI.BasicControls.Enums;

namespace Lanvemex.Components.ViewModelFactory.Option;

/// <summary>
/// General options, holding the tooltip and layout sub-options.
/// </summary>
public interface IGeneralOptionViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
    ISymbolViewToolTipOptionViewModel SymbolViewToolTipOptionViewModel { get; }

    ILayoutOptionViewModel LayoutOptionViewModel { get; }

    /// <summary>
    /// Table filter kept apart for duplicating, separate from ActiveTableFilter.
    /// </summary>
    TableFilter ActiveTableFilterForDuplicate { get; set; }

    TableFilter ActiveTableFilter { get; set; }

    bool ShowKnittingElementFabricThumbnail { get; set; }
}
