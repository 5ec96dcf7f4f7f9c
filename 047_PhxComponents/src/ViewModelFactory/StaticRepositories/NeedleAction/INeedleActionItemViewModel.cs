/*
 * Declares a needle action repository item keyed by NeedleActionIds, with an icon, mouse-over
 * highlighting and the ids again as their own property.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.NeedleAction;
public interface INeedleActionItemViewModel
    : IStaticRepositoryItem<NeedleActionIds>, IIndicatorWithIconResourceViewModel, IHighlightMouseOverInformation
{
    NeedleActionIds NeedleActionIds { get; }
}
