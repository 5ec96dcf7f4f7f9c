/*
 * Wraps one symbol view model as a bindable repository of SymbolItemViewModel entries. The
 * constructor copies the display data and wraps every symbol, adding the automatic symbols only in
 * search mode. Items exposes the list read-only over InternalItems. UpdateUsedItems then marks
 * which of those entries occur in a pattern's needle data.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.StaticRepositories.Symbol;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.Symbol;

public class SymbolRepositoryViewModel : BindingBase, IRepository<SymbolItemViewModel>
{
    public SymbolRepositoryViewModel(ISymbolViewModel symbolViewModel, bool isSearchOption)
    {
        InternalItems = new ObservableCollection<SymbolItemViewModel>();
        DisplayName = symbolViewModel.DisplayName;
        IconResource = symbolViewModel.IconResource;
        // The white icon name is derived from the normal one, for example "Arrow" becomes
        // "Arrow_White".
        IconWhiteResource = IconResource + "_White";
        BackgroundColor = symbolViewModel.BackgroundColor;
        foreach (var symbol in symbolViewModel.Items)
        {
            InternalItems.Add(new SymbolItemViewModel(symbol));
        }
        if (isSearchOption)
        {
            foreach (var symbol in symbolViewModel.GetAutomaticSymbolItems())
            {
                InternalItems.Add(new SymbolItemViewModel(symbol));
            }
        }
        // Items wraps InternalItems instead of copying it, so later changes to InternalItems show
        // through Items.
        Items = new ReadOnlyObservableCollection<SymbolItemViewModel>(InternalItems);
    }
    public Color BackgroundColor { get; set; }
    public string DisplayName { get; set; }
    public string IconResource { get; set; }
    public string IconWhiteResource { get; set; }
    public ObservableCollection<SymbolItemViewModel> InternalItems { get; }
    public ReadOnlyObservableCollection<SymbolItemViewModel> Items { get; }
    /// <summary>
    /// Collects the symbol id of every needle in every row, removes duplicates, and sets
    /// IsUsedInPattern on each entry whose value is among them. For example, two rows of three
    /// needles give six ids before Distinct.
    /// </summary>
    public void UpdateUsedItems(IStateDataBase stateData)
    {
        var symbolDataList = stateData.Rows.ToList();
        var symbolIds = new List<SymbolId>();
        foreach (var symbolData in symbolDataList)
        {
            var symbolIdSet = symbolData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);

            // Reads the first NrOfNeedles positions of each row's symbol id set.
            for (var needleIndex = 0; needleIndex < stateData.NrOfNeedles; needleIndex++)
            {
                symbolIds.Add(symbolIdSet[needleIndex]);
            }
        }
        symbolIds = symbolIds.Distinct().ToList();
        foreach (var needleActionItemViewModel in InternalItems)
        {
            needleActionItemViewModel.IsUsedInPattern =
                symbolIds.Any(itm => itm == needleActionItemViewModel.InnerSymbolItemViewModel.Value);
        }
    }
}
