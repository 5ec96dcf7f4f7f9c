namespace Phx.Components.Data.PatternData.State;

using System;
using Data;
using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Comment
/// </summary>
public interface ICommentData : IDataContractRef, IDataContract, IPhxCloneable<ICommentData>, IEquatable<ICommentData>
{
  /// <summary>
  /// Occurs when something was changed
  /// </summary>
  event EventHandler<EventArgs<CommentDataProperties>> Changed;

  /// <summary>
  /// Copies content to the <paramref name="target"/>.
  /// </summary>
  /// <param name="target">Target comment</param>
  void CopyTo([NotNull] ICommentData target);

  /// <summary>
  /// Gets or sets the comment text.
  /// </summary>
  [NotNull]
  string Text { get; set; }

  /// <summary>
  /// Gets or sets the comment color.
  /// </summary>
  [NotNull]
  DataColor Color { get; set; }

  /// <summary>
  /// Gets or sets the comment column id. 
  /// </summary>
  uint ColumnId { get; set; }

  /// <summary>
  /// Gets or sets the comment row id.
  /// </summary>
  uint RowId { get; set; }

  /// <summary>
  /// Gets or sets the image data. If no image is set value will be null. The byte[] contains a png image.
  /// </summary>
  [CanBeNull]
  byte[]? ImageData { get; set; }

  /// <summary>
  /// Gets or sets the X-Position of the top left image corner
  /// </summary>
  short OffsetX { get; set; }

  /// <summary>
  /// Gets or sets the Y-Position of the top left image corner
  /// </summary>
  short OffsetY { get; set; }
}
