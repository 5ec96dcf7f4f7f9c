/*
 * Abstract base for symbol tab view models. It keeps the parent symbols view model so derived tabs
 * can resolve symbols by id, and it relays language changes as a Translation change notification.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.StaticRepositories.Symbol;
using System.Linq;

namespace Phx.Components.UI.VmControls.KnittingElement.KnittingElementSymbols.Tabs;

public abstract class SymbolsViewModel : BindingBase
{
    protected SymbolsViewModel(KnittingElementSymbolsViewModel knittingElementSymbolsViewModel)
    {
        KnittingElementSymbolsViewModel = knittingElementSymbolsViewModel;
    }

    public virtual void ChangeLanguage()
    {
        OnPropertyChanged(() => Translation);
    }

    public KnittingElementSymbolsViewModel KnittingElementSymbolsViewModel { get; }

    protected ISymbolItemViewModel GetSymbolViewModel(SymbolId symbolId)
    {
        // Returns the first item whose Value matches, or null when none does; an unknown id throws
        // no exception.
        return KnittingElementSymbolsViewModel.SymbolViewModel.Items.FirstOrDefault(itm => itm.Value == symbolId);
    }
}
