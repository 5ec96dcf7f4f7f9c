namespace Phx.Components.ViewModelFactory.Base.State;

using System;
using System.Collections.ObjectModel;

using JetBrains.Annotations;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.ActionCommands;

/// <summary>
/// The state base ViewModel interface.
/// </summary>
public interface IStateBaseViewModel : IRepositoryBindingBase
{
  /// <summary>
  /// Gets the comments collection.
  /// </summary>
  /// <value>The comment collection.</value>
  ReadOnlyObservableCollection<ICommentItemBaseViewModel> CommentsCollection { get; }

  /// <summary>
  /// Gets the delete comment command.
  /// </summary>
  /// <value>The delete comment command.</value>
  ActionRibbonCommand<ICommentItemBaseViewModel> DeleteCommentCommand { get; }

  /// <summary>
  /// Gets the reset comment offset command.
  /// </summary>
  /// <value>The reset comment offset command.</value>
  ActionRibbonCommand<ICommentItemBaseViewModel> ResetCommentOffsetCommand { get; }

  /// <summary>
  /// Gets the evidence messages.
  /// </summary>
  /// <value>The evidence messages.</value>
  [NotNull]
  IEvidenceMessageData[] EvidenceMessages { get; }

  /// <summary>
  /// Gets the id of the data.
  /// </summary>
  /// <value>The id.</value>
  Guid Id { get; }

  /// <summary>
  /// Gets or sets a value indicating whether this comments are visible.
  /// </summary>
  /// <value><c>true</c> if this comments are visible; otherwise, <c>false</c>.</value>
  bool IsCommentsVisible { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether this is StitchDensity in Inch.
  /// </summary>
  /// <value><c>true</c> if this is StitchDensity in Inch; otherwise, <c>false</c>.</value>
  bool IsStitchDensityInInch { get; set; }

  /// <summary>
  /// Gets the state ViewModel is kw (kilogram).
  /// </summary>
  /// <value><c>true</c> if this state is kw measurement based; otherwise, <c>false</c>.</value>
  bool IsStateKw { get; }

  /// <summary>
  /// Gets or sets the multi fabric piece count. (MultiFabric-Hintergrund-Aufmaschung)
  /// </summary>
  /// <value>The multi fabric piece count.</value>
  int MultiFabricPieceCount { get; set; }

  /// <summary>
  /// Gets the needles.
  /// </summary>
  /// <value>The needles.</value>
  int Needles { get; }

  /// <summary>
  /// Gets the number of rows (<see cref="ISizeSpecificData.HeightInRows" />).
  /// </summary>
  /// <value>The rows.</value>
  int Rows { get; }

  /// <summary>
  /// Gets the state data.
  /// </summary>
  /// <value>The state data.</value>
  IStateDataBase State { get; }

  /// <summary>
  /// Gets or sets the stitch density needles.
  /// </summary>
  /// <value>The stitch density needles.</value>
  double StitchDensityNeedles { get; set; }

  /// <summary>
  /// Gets or sets the stitch density rows.
  /// </summary>
  /// <value>The stitch density rows.</value>
  double StitchDensityRows { get; set; }

  /// <summary>
  /// Gets the visual rows.
  /// </summary>
  /// <value>The visual rows.</value>
  int VisualRows { get; }

  /// <summary>
  /// Gets the watermark. It's the highest LastChange value of this or related data.
  /// </summary>
  /// <value>The Watermark.</value>
  ulong Watermark { get; }

  /// <summary>
  /// Creates the and add image comment.
  /// </summary>
  /// <param name="bitmapSource">The bitmap source.</param>
  /// <param name="columnId">The column id.</param>
  /// <param name="rowId">The row id.</param>
  void CreateAndAddImageComment(
    System.Windows.Media.Imaging.BitmapSource bitmapSource,
    uint columnId,
    uint rowId);

  /// <summary>
  /// Creates the and add pin1 comment.
  /// </summary>
  /// <param name="columnId">The column id.</param>
  /// <param name="rowId">The row id.</param>
  void CreateAndAddPin1Comment(uint columnId, uint rowId);

  /// <summary>
  /// Creates the and add pin2 comment.
  /// </summary>
  /// <param name="columnId">The column id.</param>
  /// <param name="rowId">The row id.</param>
  void CreateAndAddPin2Comment(uint columnId, uint rowId);

  /// <summary>
  /// Creates the and add pin3 comment.
  /// </summary>
  /// <param name="columnId">The column id.</param>
  /// <param name="rowId">The row id.</param>
  void CreateAndAddPin3Comment(uint columnId, uint rowId);

  /// <summary>
  /// Creates the and add pin4 comment.
  /// </summary>
  /// <param name="columnId">The column id.</param>
  /// <param name="rowId">The row id.</param>
  void CreateAndAddPin4Comment(uint columnId, uint rowId);

  /// <summary>
  /// Creates the and add text comment.
  /// </summary>
  /// <param name="text">The text.</param>
  /// <param name="columnId">The column id.</param>
  /// <param name="rowId">The row id.</param>
  void CreateAndAddTextComment(
    string text,
    uint columnId,
    uint rowId);

  /// <summary>
  /// Deletes the comment.
  /// </summary>
  /// <param name="commentDataViewModel">The comment data view model.</param>
  void DeleteComment(ICommentItemBaseViewModel commentDataViewModel);

  /// <summary>
  /// Resets the offset.
  /// </summary>
  /// <param name="commentDataViewModel">The comment data view model.</param>
  void ResetOffset(ICommentItemBaseViewModel commentDataViewModel);
}
