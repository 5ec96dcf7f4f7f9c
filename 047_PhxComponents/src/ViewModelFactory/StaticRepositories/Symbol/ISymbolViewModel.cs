/*
 * Static repository of symbol items. It offers two filtered subsets, a two-way mapping between
 * SymbolId and NeedleRangeMark, and item lookup by three different keys.
 */
using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.Symbol
{
    public interface ISymbolViewModel : IStaticRepository<ISymbolItemViewModel>
    {
        IEnumerable<ISymbolItemViewModel> GetAutomaticSymbolItems();

        IEnumerable<ISymbolItemViewModel> GetNeedleRangeMarkSymbolItems();

        /// <summary>
        /// Converts in the opposite direction to MapNeedleRangeMarkToSymbolId.
        /// </summary>
        NeedleRangeMark MapSymbolIdToNeedleRangeMark(SymbolId symbolId);

        SymbolId MapNeedleRangeMarkToSymbolId(NeedleRangeMark needleRangeMark);

        bool IsNeedleRangeMarkSymbolId(SymbolId symbolId);

        /// <summary>
        /// The three GetSymbol overloads are chosen at compile time by the argument's type.
        /// </summary>
        ISymbolItemViewModel GetSymbol(SymbolId symbolId);

        ISymbolItemViewModel GetSymbol(NeedleRangeMark needleRangeMark);

        ISymbolItemViewModel GetSymbol(WarpRotationKind warpRotation);
    }
}
