/*
 * Wraps the expanded-state data of a single pattern and reuses the single-pattern state base for
 * its title and change handling.
 */
using JetBrains.Annotations;

using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.ViewModelFactory.Base.State;

public class ExpandedStateViewModel(SinglePatternDataViewModel parentViewModel, [NotNull] IExpandedStateData stateData) 
    : SinglePatternStateViewModelBase(parentViewModel, stateData), IExpandedStateViewModel
{
    /// <summary>
    /// The as-cast gives null if State is not expanded-state data.
    /// </summary>
    public IExpandedStateData ExpandedStateData => State as IExpandedStateData;
}
