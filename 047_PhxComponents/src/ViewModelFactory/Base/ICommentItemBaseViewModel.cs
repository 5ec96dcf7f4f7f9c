namespace Phx.Components.ViewModelFactory.Base;

using System;
using System.ComponentModel;

using Phx.Components.Data.PatternData.State;

/// <summary>
/// The interface for the comment data ViewModels.
/// </summary>
public interface ICommentItemBaseViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
  /// <summary>
  /// Occurs when an item has changed.
  /// </summary>
  event EventHandler<EventArgs<CommentDataProperties>>? ItemChanged;

  /// <summary>
  /// Gets the column index calculated with the pattern references.
  /// </summary>
  /// <value>The calculated column index.</value>
  int CalculatedColumnIndex { get; }

  /// <summary>
  /// Gets the row index calculated with the pattern references.
  /// </summary>
  /// <value>The calculated row index.</value>
  int CalculatedRowIndex { get; }

  /// <summary>
  /// Gets or sets the column reference ID.
  /// </summary>
  /// <value>The column reference ID.</value>
  uint ColumnId { get; set; }

  /// <summary>
  /// Gets the comment data.
  /// </summary>
  /// <value>The comment data.</value>
  ICommentData CommentData { get; }

  /// <summary>
  /// Gets or sets the comment X offset to the position in the raster.
  /// </summary>
  /// <value>The comment X offset.</value>
  short OffsetX { get; set; }

  /// <summary>
  /// Gets or sets the comment Y offset to the position in the raster.
  /// </summary>
  /// <value>The comment Y offset.</value>
  short OffsetY { get; set; }

  /// <summary>
  /// Gets or sets the row reference ID.
  /// </summary>
  /// <value>The row reference ID.</value>
  uint RowId { get; set; }

  /// <summary>
  /// Deletes this comment.
  /// </summary>
  void Delete();

  /// <summary>
  /// Resets the offset.
  /// </summary>
  void ResetOffset();

  /// <summary>
  /// Updates the calculated properties.
  /// </summary>
  /// <remarks>Call this function to update the RowId and ColumnId reference values with the hashcode retrieved from
  /// the LogicValueRepository.</remarks>
  void UpdateCalculatedProperties();
}
