namespace Phx.Components.ViewModelFactory.Base.State;

/// <summary>
/// The design state base ViewModel interface.
/// </summary>
public interface ISinglePatternStateViewModelBase : IStateBaseViewModel
{
  /// <summary>
  /// Gets the title of the document.
  /// </summary>
  /// <value>The title of the document.</value>
  string DocumentTitle { get; }
}
