namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Defines all properties of class <see cref="CommentData"/>.
/// </summary>
public enum CommentDataProperties
{
    /// <summary>
    /// Gets text as memo.
    /// </summary>
    Text,

    /// <summary>
    /// Gets/sets colors in ARGB.
    /// </summary>
    Color,

    /// <summary>
    /// Gets/sets column position.
    /// </summary>
    ColumnId,

    /// <summary>
    /// Gets/sets row position.
    /// </summary>
    RowId,

    /// <summary>
    /// Gets/sets image object.
    /// </summary>
    ImageData,

    /// <summary>
    /// Gets/sets the X-Offset of the image.
    /// </summary>
    OffsetX,

    /// <summary>
    /// Gets/sets the Y-Offset of the image.
    /// </summary>
    OffsetY
}
