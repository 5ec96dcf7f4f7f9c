using JetBrains.Annotations;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.ViewModelFactory.Base.State;

/// <summary>
/// The contract of DesignStateViewModel, as its callers use it.
/// </summary>
public interface IDesignStateViewModel : ISinglePatternStateViewModelBase
{
}
