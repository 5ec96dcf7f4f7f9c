namespace Phx.Components.ViewModelFactory.Base;

/// <summary>
/// The data repository item interface for the read only data collection.
/// </summary>
public interface IStaticRepositoryItem : IIndicatorWithIconResourceViewModel
{
  /// <summary>
  /// Gets the display text.
  /// </summary>
  /// <value>The display text.</value>
  string DisplayText { get; }

  /// <summary>
  /// Gets a value indicating whether this <see cref="IStaticRepositoryItem"/> has additional value.
  /// </summary>
  /// <value><c>true</c> if has additional value; otherwise, <c>false</c>.</value>
  bool HasAdditionalValue { get; }
}
