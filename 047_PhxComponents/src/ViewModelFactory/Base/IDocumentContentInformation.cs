namespace Phx.Components.ViewModelFactory.Base;

/// <summary>
/// Provides the focus, selection and open state of a document.
/// </summary>
public interface IDocumentContentInformation
{
  /// <summary>
  /// Gets a value indicating whether the document has the focus.
  /// </summary>
  /// <value><c>true</c> if the document has the focus; otherwise, <c>false</c>.</value>
  bool HasDocumentFocus { get; }

  /// <summary>
  /// Gets a value indicating whether the document is selected.
  /// </summary>
  /// <value><c>true</c> if the document is selected; otherwise, <c>false</c>.</value>
  bool HasDocumentSelection { get; }

  /// <summary>
  /// Gets a value indicating whether the document is open.
  /// </summary>
  /// <value><c>true</c> if the document is open; otherwise, <c>false</c>.</value>
  bool HasDocumentOpen { get; }

  /// <summary>
  /// Sets the document focus state.
  /// </summary>
  /// <param name="value">The focus state.</param>
  void SetDocumentFocus(bool value);

  /// <summary>
  /// Sets the document open state.
  /// </summary>
  /// <param name="value">The open state.</param>
  void SetDocumentOpen(bool value);

  /// <summary>
  /// Sets the document selection state.
  /// </summary>
  /// <param name="value">The selection state.</param>
  void SetDocumentSelection(bool value);
}
