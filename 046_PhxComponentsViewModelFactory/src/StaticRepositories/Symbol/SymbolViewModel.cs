/*
 * Builds the repository of all symbol items from SymbolDictionary and answers lookups on it. The
 * constructor first creates one item per dictionary key and then marks the items that also appear
 * in NeedleRangeMarkDictionary, so the marking pass depends on the first pass having run. Two
 * derived lists are built lazily and cached. The needle-range-mark list is filtered from
 * InternalItems. The automatic aux list holds new objects with shifted ids, so ChangeLanguage
 * refreshes it separately.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Extensions;

namespace Phx.Components.ViewModelFactory.StaticRepositories.Symbol;

public class SymbolViewModel : StaticRepository<ISymbolItemViewModel, SymbolId>, ISymbolViewModel
{
    private IList<ISymbolItemViewModel> automaticAuxSymbols;
    private List<ISymbolItemViewModel> needleRangeMarkSymbols;

    public SymbolViewModel()
    {
        this.InternalItems = new AsyncObservableCollection<ISymbolItemViewModel>();
        foreach (var s in SymbolDictionary.Dictionary)
        {
            this.InternalItems.Add(this.CreateNewItem(s.Key));
        }

        foreach (var n in SymbolDictionary.NeedleRangeMarkDictionary)
        {
            // Keys missing from the main dictionary have no item, so GetSymbol returns null and
            // that mark is skipped.
            var item = this.GetSymbol(n.Key) as SymbolItemViewModel;
            if (item != null)
            {
                item.SetItemAsNeedleRangeMark(n.Value);
            }
        }
    }

    public IEnumerable<ISymbolItemViewModel> GetAutomaticSymbolItems()
    {
        if (this.automaticAuxSymbols == null)
        {
            this.automaticAuxSymbols = new List<ISymbolItemViewModel>();
            // Both bounds are inclusive. Each matching id is shifted by 800 and given the source
            // item's text key, so AutomaticAuxSymbols itself becomes AutomaticAuxSymbols + 800.
            // The new items are not added to InternalItems.
            foreach (var item in this.InternalItems.Where(itm => itm.Value >= SymbolId.AutomaticAuxSymbols && itm.Value <= SymbolId.AutomaticAuxSymbolsEnd))
            {
                var symbolId = item.Value;
                symbolId += 800;
                this.automaticAuxSymbols.Add(new SymbolItemViewModel(symbolId, item.TextResource));
            }
        }

        return this.automaticAuxSymbols;
    }

    public IEnumerable<ISymbolItemViewModel> GetNeedleRangeMarkSymbolItems()
    {
        // Computed once; later changes to InternalItems do not reach this cached list.
        if (this.needleRangeMarkSymbols == null)
        {
            this.needleRangeMarkSymbols = this.InternalItems
                .Where(itm => itm.IsNeedleRangeMarkSymbol).ToList();
        }

        return this.needleRangeMarkSymbols;
    }

    public ISymbolItemViewModel GetSymbol(SymbolId symbolId)
    {
        // Linear search that returns the first item with the id, or null when none exists.
        var symbol = this.InternalItems
            .FirstOrDefault(itm => itm.Value == symbolId);

        if (symbol != null)
        {
            return symbol;
        }

        return null;
    }

    public ISymbolItemViewModel GetSymbol(NeedleRangeMark needleRangeMark)
    {
        var symbol = this.GetNeedleRangeMarkSymbolItems()
            .FirstOrDefault(itm => itm.NeedleRangeMark == needleRangeMark);

        if (symbol != null)
        {
            return symbol;
        }

        return null;
    }

    public NeedleRangeMark MapSymbolIdToNeedleRangeMark(SymbolId symbolId)
    {
        // Indexes the dictionary directly, with no membership check; IsNeedleRangeMarkSymbolId
        // tests the same key set.
        return SymbolDictionary.NeedleRangeMarkDictionary[symbolId];
    }

    public SymbolId MapNeedleRangeMarkToSymbolId(NeedleRangeMark needleRangeMark)
    {
        // Returns the key of the first pair whose mark matches. When nothing matches,
        // FirstOrDefault yields a default pair, so the result is default(SymbolId).
        return SymbolDictionary.NeedleRangeMarkDictionary
            .FirstOrDefault(item => item.Value == needleRangeMark).Key;
    }

    public bool IsNeedleRangeMarkSymbolId(SymbolId symbolId)
    {
        return SymbolDictionary.NeedleRangeMarkDictionary.ContainsKey(symbolId);
    }

    public override void ChangeLanguage()
    {
        // Automatic items live outside InternalItems, so they are refreshed here. The null check
        // skips this step when that list was never built.
        this.automaticAuxSymbols?.ForEach(itm => itm.ChangeLanguage());
        base.ChangeLanguage();
    }

    internal sealed override ISymbolItemViewModel CreateNewItem(SymbolId value)
    {
        // Falls back to the id's ToString as the resource key when the id has no dictionary entry.
        if (SymbolDictionary.Dictionary.TryGetValue(value, out var displayResource))
        {
            return new SymbolItemViewModel(value, displayResource);
        }

        return new SymbolItemViewModel(value, value.ToString());
    }

    protected override void SetBaseInformation()
    {
        this.DisplayName = this.Translation["DesignSymbol_NeedleDataFindReplaceDialog"].ToString();
        this.IconResource = "AuxilarySymbols16";
        // Yields "AuxilarySymbols16_White" for the white icon variant.
        this.IconWhiteResource = IconResource + "_" + "White";
    }
    
    public ISymbolItemViewModel GetSymbol(WarpRotationKind warpRotation)
    {
        // The switch has only the discard arm, so every rotation returns null.
        return warpRotation switch
        {
            // WarpRotationKind.Rotation45Degree => this.GetSymbol(SymbolId.Rotation45Degree), (other version)
            // WarpRotationKind.Rotation90Degree => this.GetSymbol(SymbolId.Rotation90Degree), (other version)
            // WarpRotationKind.Rotation135Degree => this.GetSymbol(SymbolId.Rotation135Degree), (other version)
            // WarpRotationKind.Rotation180Degree => this.GetSymbol(SymbolId.Rotation180Degree), (other version)
            _ => null
        };
    }
}
