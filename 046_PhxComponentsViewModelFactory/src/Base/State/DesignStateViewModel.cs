using JetBrains.Annotations;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.ViewModelFactory.Base.State;

/// <summary>
/// Defines the <see cref="DesignStateViewModel" />.
/// </summary>
public class DesignStateViewModel : SinglePatternStateViewModelBase, IDesignStateViewModel
{
	/// <summary>
	/// Initializes a new instance of the <see cref="DesignStateViewModel" /> class.
	/// </summary>
	/// <param name="parentViewModel">The parentViewModel<see cref="SinglePatternDataViewModel" />.</param>
	/// <param name="stateData">The stateData<see cref="IDesignStateData" />.</param>
	public DesignStateViewModel(SinglePatternDataViewModel parentViewModel, [NotNull] IDesignStateData stateData)
		: base(parentViewModel, stateData)
	{
	}
}
