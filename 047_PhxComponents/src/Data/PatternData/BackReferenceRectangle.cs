namespace Phx.Components.Data.PatternData
{
    /// <summary>
    /// A rectangle that is used to determine a set of patternstates that all overlap a stitch in the given rectangle
    /// </summary>
    public struct BackReferenceRectangle
    {
        /// <summary>
        /// The x (left) coordinate of the rectangle
        /// </summary>
        public uint X;
        /// <summary>
        /// The y (top) coordinate of the rectangle
        /// </summary>
        public uint Y;
        /// <summary>
        /// The width of the rectangle in stitches
        /// </summary>
        public short Width;
        /// <summary>
        /// The height of the rectangle in rows
        /// </summary>
        public short Height;

        /// <summary>
        /// Constructs a new backreference from the top left point and the width/height
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public static BackReferenceRectangle ConstructWithPointAndWidth(uint x, uint y, short width, short height)
        {
            // Values are stored as given; nothing checks the size for zero or negative.
            return new BackReferenceRectangle { X = x, Y = y, Width = width, Height = height };
        }

        /// <summary>
        /// Constructs a new backreference from the top left point and the bottom right (corners of the rectangle)
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="x2"></param>
        /// <param name="y2"></param>
        public static BackReferenceRectangle ConstructWithStartAndEndPoint(uint x, uint y, uint x2, uint y2)
        {
            // Width and height are end minus start, cast to short; an end before the start wraps
            // in unsigned arithmetic first, and a span above 32767 does not fit a short.
            return new BackReferenceRectangle { X = x, Y = y, Width = (short)(x2 - x), Height = (short)(y2 - y) };
        }

        /// <summary>
        /// Returns the position of the pin
        /// </summary>
        public Position<uint> PinPosition => new Position<uint>(X, Y);

        public override string ToString()
        {
            return $"BackReferenceRectangle [ X: {X} Y: {Y}  Width={Width}  Height={Height} ]";
        }
    }
}
