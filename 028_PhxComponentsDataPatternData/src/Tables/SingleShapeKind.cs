namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Specifies the kinds of single shape.
    /// </summary>
    public enum SingleShapeKind
    {
        /// <summary>
        /// Values are explicit, so a new kind takes a new number instead of reusing one.
        /// </summary>
        None = 0,
        Torso = 1,
        Sleeve = 2,
        SleeveLeft = 3,
        SleeveRight = 4,
        Collar = 5,
        Blend = 6,
        LeftLeg = 7,
        RightLeg = 8,
        Skirt = 9,
        Head = 10,

        /// <summary>
        /// A fabric piece made as a line shape (the line shape business gives it to its new pieces).
        /// </summary>
        LineShape = 11,

        /// <summary>
        /// A fabric piece made for a body shape (the grading business gives it to its new pieces).
        /// </summary>
        BodyShape = 12,

        /// <summary>
        /// A fabric piece made from a group of shapes (the grading business's grouped pieces).
        /// </summary>
        ShapeGroup = 13,
    }
}
