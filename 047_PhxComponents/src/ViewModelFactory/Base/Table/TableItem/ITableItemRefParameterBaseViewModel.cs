namespace Phx.Components.ViewModelFactory.Base.Table.TableItem;

using JetBrains.Annotations;

using Phx.Components.Data;
using Phx.Components.UI.BasicControls.Validation;

/// <summary>
/// The table item reference base ViewModel interface.
/// </summary>
public interface ITableItemRefParameterBaseViewModel : ITableItemRefBaseViewModel, IIndicatorViewModel
{
  /// <summary>
  /// Gets or sets the color of the item.
  /// </summary>
  /// <value>The color of the item.</value>
  DataColor ItemColor { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether this instance is favorite.
  /// </summary>
  /// <value><c>true</c> if this instance is favorite; otherwise, <c>false</c>.</value>
  bool IsFavorite { get; set; }

  /// <summary>
  /// Gets a value indicating whether this instance is firmware.
  /// </summary>
  /// <value><c>true</c> if this instance is firmware; otherwise, <c>false</c>.</value>
  bool IsFirmware { get; }

  /// <summary>
  /// Gets or sets a value indicating whether this instance is from template.
  /// </summary>
  /// <value><c>true</c> if this instance is from template; otherwise, <c>false</c>.</value>
  bool IsFromTemplate { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether this instance is overwritable.
  /// </summary>
  /// <value><c>true</c> if this instance is overwritable; otherwise, <c>false</c>.</value>
  bool IsOverwritable { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether this instance is in setup.
  /// </summary>
  /// <value><c>true</c> if this instance is referenced; otherwise, <c>false</c>.</value>
  bool IsInSetup { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether this instance is used in sintral function.
  /// </summary>
  /// <value><c>true</c> if this instance is Sintral function; otherwise, <c>false</c>.</value>
  bool IsUsedInSintralFunction { get; set; }

  /// <summary>
  /// Gets or sets the display index.
  /// </summary>
  /// <value>The sort index.</value>
  /// <remarks>This index is for displaying only.</remarks>
  ushort SortIndex { get; set; }

  /// <summary>
  /// Gets or sets the matching name.
  /// </summary>
  /// <value>The matching name.</value>
  string MatchingName { get; set; }

  /// <summary>
  /// Gets the matching name validation.
  /// </summary>
  /// <value>The matching name validation.</value>
  Validator MatchingNameValidation { get; }
}
