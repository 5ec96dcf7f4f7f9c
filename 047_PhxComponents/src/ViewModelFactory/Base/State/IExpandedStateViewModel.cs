namespace Phx.Components.ViewModelFactory.Base.State;

using Phx.Components.Data.PatternData.State;

/// <summary>
/// The design state base ViewModel interface.
/// </summary>
public interface IExpandedStateViewModel : ISinglePatternStateViewModelBase
{
  /// <summary>
  /// Gets the state data.
  /// </summary>
  /// <value>The design state data.</value>
  IExpandedStateData ExpandedStateData { get; }
}
