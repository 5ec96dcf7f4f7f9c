/*
 * Repository item keyed by SymbolId that combines an icon indicator and mouse-over highlight
 * information with a WPF brush, a text resource and needle range mark data.
 */
using System.Windows.Media;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.Symbol
{
    public interface ISymbolItemViewModel : IStaticRepositoryItem<SymbolId>, IIndicatorWithIconResourceViewModel, IHighlightMouseOverInformation
    {
        Brush SymbolBrush { get; }

        string TextResource { get; }

        NeedleRangeMark NeedleRangeMark { get; }

        bool IsNeedleRangeMarkSymbol { get; }
    }
}
