namespace Phx.Components.ViewModelFactory.Base;

/// <summary>
/// Provides the mouse over highlight state.
/// </summary>
public interface IHighlightMouseOverInformation
{
  /// <summary>
  /// Gets a value indicating whether the item is highlighted by the mouse over.
  /// </summary>
  /// <value><c>true</c> if highlighted; otherwise, <c>false</c>.</value>
  bool HasHighlightMouseOver { get; }

  /// <summary>
  /// Sets the mouse over highlight state.
  /// </summary>
  /// <param name="value">The highlight state.</param>
  void SetHighlightMouseOver(bool value);
}
