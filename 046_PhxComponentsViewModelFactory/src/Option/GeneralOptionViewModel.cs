/*
 * Holds general display options. It creates one tooltip-options view model, which is given this
 * instance, and one layout-options view model. It keeps two table filters as local fields that
 * start at Kw and notify only when they change. The fabric-thumbnail flag has no field: it is read
 * from and written to InterProcessData.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.ViewModelFactory.Option.Layout;
using Phx.Components.ViewModelFactory.Option.SymbolViewToolTip;

namespace Phx.Components.ViewModelFactory.Option;

public class GeneralOptionViewModel : BindingBase, IGeneralOptionViewModel
{
    /// <summary>
    /// Both filters start at Kw. The duplicate filter is stored separately, so changing one leaves
    /// the other as it is.
    /// </summary>
    private TableFilter activeTableFilter = TableFilter.Kw;
    private TableFilter activeTableFilterForDuplicate = TableFilter.Kw;

    public GeneralOptionViewModel()
    {
        // The tooltip options get this instance at construction.
        SymbolViewToolTipOptionViewModel = new SymbolViewToolTipOptionViewModel(this);
        LayoutOptionViewModel = new LayoutOptionViewModel();
    }

    public ISymbolViewToolTipOptionViewModel SymbolViewToolTipOptionViewModel { get; }
    public ILayoutOptionViewModel LayoutOptionViewModel { get; }

    public TableFilter ActiveTableFilterForDuplicate
    {
        get => activeTableFilterForDuplicate;
        set
        {
            // Setting the value it already has does nothing, so bindings are not notified again.
            if (ActiveTableFilterForDuplicate != value)
            {
                activeTableFilterForDuplicate = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public TableFilter ActiveTableFilter
    {
        get => activeTableFilter;
        set
        {
            if (ActiveTableFilter != value)
            {
                activeTableFilter = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool ShowKnittingElementFabricThumbnail
    {
        // Every read goes to InterProcessData, so the flag shows whatever that store holds now.
        get => InterProcessData.GetShowKnittingElementFabricThumbnail2();
        set
        {
            // Unlike the two filters, this setter notifies on every assignment, even when the
            // value is the same.
            InterProcessData.SetShowKnittingElementFabricThumbnail2(value);
            OnPropertyChanged(() => ShowKnittingElementFabricThumbnail);
        }
    }
}
