namespace Phx.Components.Technic;

/// <summary>
/// Container for meta data of shape borders.
/// </summary>
public class ShapeBorderMetaData
{
    /// <summary>
    /// Array of left border positions.
    /// </summary>
    public int[] ShapeEdgesLeft;

    /// <summary>
    /// Array of right border positions.
    /// </summary>
    public int[] ShapeEdgesRight;
}
