/*
 * Exposes general options: tooltip and layout sub-view-models, separate active table filters for
 * normal and duplicate use, and a switch for fabric thumbnails of knitting elements.
 */
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Option.Layout;
using Phx.Components.ViewModelFactory.Option.SymbolViewToolTip;
using System.ComponentModel;
using Phx.Components.UI.BasicControls.Enums;

namespace Phx.Components.ViewModelFactory.Option;

public interface IGeneralOptionViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
    ISymbolViewToolTipOptionViewModel SymbolViewToolTipOptionViewModel { get; }

    ILayoutOptionViewModel LayoutOptionViewModel { get; }

    TableFilter ActiveTableFilterForDuplicate { get; set; }

    TableFilter ActiveTableFilter { get; set; }

    bool ShowKnittingElementFabricThumbnail { get; set; }
}
