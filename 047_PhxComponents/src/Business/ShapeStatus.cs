namespace Phx.Components.Business
{
    /// <summary>
    /// Where a repeat segment lies against the shape. A new segment gets 1 (inside) within a seek
    /// range and 0 (outside) else.
    /// </summary>
    public enum ShapeStatus
    {
        OutsideShape = 0,

        InsideShape = 1,

        OpeningShape,

        DataComplete,

        Outside = OutsideShape
    }
}
