namespace Phx.Components.ViewModelFactory.Base.State;

using JetBrains.Annotations;

using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;

/// <summary>
/// State view model of a pattern element. It exposes the element's local view model and declares
/// its own DocumentTitle, separate from the single pattern state base.
/// </summary>
public interface IPatternElementStateViewModel : IStateBaseViewModel
{
  /// <summary>
  /// Gets the pattern element local view model.
  /// </summary>
  /// <value>The pattern element local view model.</value>
  IPatternElementLocalViewModel PatternElementLocalViewModel { get; }

  /// <summary>
  /// Gets the title of the document.
  /// </summary>
  /// <value>The title of the document.</value>
  string DocumentTitle { get; }
}
