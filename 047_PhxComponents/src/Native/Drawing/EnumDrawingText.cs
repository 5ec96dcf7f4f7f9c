namespace Phx.Components.Native.Drawing
{
    /// <summary>
    /// Text start position from.
    /// </summary>
    // ReSharper disable once InconsistentNaming
    public enum StartpointType
    {
        /// <summary>
        /// Upper left corner of the bounding box.
        /// </summary>
        Corner,

        /// <summary>
        /// Vertical and horizontal center of the bounding box.
        /// </summary>
        Center,

        /// <summary>
        /// Upper left corner of the bounding box, on circle outline if angle is between 0 and 90.
        /// </summary>
        CircleOutline,

        /// <summary>
        /// Vertical and horizontal center of the bounding box with corrected baseline by 50 percent of characters height.
        /// </summary>
        CenterCircleOutline,
    }

    /// <summary>
    ///  Enumeration of the angle for rotation clockwise.
    /// </summary>
    public enum TextRotationKind
    {
        /// <summary>No rotation.</summary>
        Degree0 = 0,

        /// <summary>90 ° rotation clockwise.</summary>
        Degree90 = 1,

        /// <summary>180 ° rotation clockwise.</summary>
        Degree180 = 2,

        /// <summary>270 ° rotation clockwise.</summary>
        Degree270 = 3,
    }
}
