using System;

namespace Phx.Components.Business
{
    /// <summary>
    /// What a needle of an enlarged shape raster belongs to, when a shape is made from a pattern.
    /// A needle can carry several marks at once, so each is one bit; None is the raster's initial
    /// value.
    /// </summary>
    [Flags]
    public enum ShapeInfoType : ushort
    {
        None = 0,

        OutsideForm = 1 << 0,

        InsideShape = 1 << 1,

        Hole = 1 << 2,

        Neck = 1 << 3,

        VNeck = 1 << 4,

        KnitThroughNeck = 1 << 5,

        Gore = 1 << 6,

        Docking = 1 << 7,

        Start = 1 << 8,

        Separation = 1 << 9,

        FormPieceDivision = 1 << 10,

        BorderColorDivision = 1 << 11,
    }
}
