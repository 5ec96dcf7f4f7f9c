/*
 * Declares value types whose byte layout is fixed field by field, so their memory can be copied to
 * and from unmanaged code as raw bytes. Structs with LayoutKind.Explicit place every field at a
 * stated byte offset, and Pack = 1 adds no padding. Each size given below is therefore the last
 * offset plus that field's width. The types carry no behavior, so any code reading these bytes
 * depends on the offsets, field types and order staying exactly as written.
 */
using System.Runtime.InteropServices;
using Phx.Infrastructure.Graphics;

namespace Phx.Components.Native;

public class Direct3dInterfaceTypes
{
    /// <summary>
    /// The three FloatVector2d fields sit 8 bytes apart, so each must take 8 bytes, since a larger
    /// one would overlap the next field. The struct totals 48 bytes, ending with InBoundLightness
    /// at offset 44.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct BezeirsControlPointInfo
    {
        [FieldOffset(0)] public FloatVector2d PatternU;
        [FieldOffset(8)] public FloatVector2d LineWidth;
        [FieldOffset(16)] public FloatVector2d Pos;
        [FieldOffset(24)] public uint RGBColor;
        [FieldOffset(28)] public uint KeIndex;
        [FieldOffset(32)] public float OutboundZ;
        [FieldOffset(36)] public float InboundZ;
        [FieldOffset(40)] public float OutboundLightness;
        [FieldOffset(44)] public float InBoundLightness;
    }

    /// <summary>
    /// 16 bytes: a color, an X/Y float pair, then Index at offset 12.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct IntersectionInfo
    {
        [FieldOffset(0)] public int Color;
        [FieldOffset(4)] public float X;
        [FieldOffset(8)] public float Y;
        [FieldOffset(12)] public uint Index;
    }


    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct LineInfo
    {
        [FieldOffset(0)] public int Color;
        [FieldOffset(4)] public float X1;
        [FieldOffset(8)] public float Y1;
        [FieldOffset(12)] public float X2;
        [FieldOffset(16)] public float Y2;
        [FieldOffset(20)] public uint Index;
    }

    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct PointWithColorInfo
    {
        [FieldOffset(0)] public float X;
        [FieldOffset(4)] public float Y;
        [FieldOffset(8)] public float Z;
        [FieldOffset(12)] public float W;
        [FieldOffset(16)] public uint Color;
    }

    /// <summary>
    /// Sequential rather than explicit layout: two ints back to back, Width first, 8 bytes in all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SIZE
    {
        public int Width;
        public int Height;
    }

    /// <summary>
    /// The four byte fields share one 4-byte span at offsets 24 to 27, so Index lands at 28 and the
    /// struct is 32 bytes. Widening any of them would run into Index.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct StichInfo
    {
        [FieldOffset(0)] public int Color;
        [FieldOffset(4)] public float BaseRow;
        [FieldOffset(8)] public float HeadRow;
        [FieldOffset(12)] public float BaseCol;
        [FieldOffset(16)] public float HeadCol;
        [FieldOffset(20)] public int Flags;
        [FieldOffset(24)] public byte TopZ;
        [FieldOffset(25)] public byte Typ;
        [FieldOffset(26)] public byte UpperTyp;
        [FieldOffset(27)] public byte MiddleZIndex;
        [FieldOffset(28)] public uint Index;
    }

    /// <summary>
    /// Six floats end at offset 28, four single bytes fill 28 to 31, and Index at 32 gives 36
    /// bytes.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct TuckInfo
    {
        [FieldOffset(0)] public int Color;
        [FieldOffset(4)] public float LeftRow;
        [FieldOffset(8)] public float RightRow;
        [FieldOffset(12)] public float CenterRow;
        [FieldOffset(16)] public float LeftCol;
        [FieldOffset(20)] public float RightCol;
        [FieldOffset(24)] public float CenterCol;
        [FieldOffset(28)] public byte LeftKETyp;
        [FieldOffset(29)] public byte RightKETyp;
        [FieldOffset(30)] public byte TopZ;
        [FieldOffset(31)] public byte UpperTyp;
        [FieldOffset(32)] public uint Index;
    };

    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct VectorInfo
    {
        [FieldOffset(0)] public int Color;
        [FieldOffset(4)] public float X;
        [FieldOffset(8)] public float Y;
        [FieldOffset(12)] public float Dx;
        [FieldOffset(16)] public float Dy;
    }

    /// <summary>
    /// The two shorts fill offsets 20 to 23 and the four bytes fill 24 to 27. This keeps NumZValues
    /// and Index on 4-byte boundaries at 28 and 32, for a total of 36 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct ZFloatInfo
    {
        [FieldOffset(0)] public int Color;
        [FieldOffset(4)] public float LeftRow;
        [FieldOffset(8)] public float RightRow;
        [FieldOffset(12)] public float LeftCol;
        [FieldOffset(16)] public float RightCol;

        [FieldOffset(20)] public short LeftKind;
        [FieldOffset(22)] public short RightKind;

        [FieldOffset(24)] public byte LeftKETyp;
        [FieldOffset(25)] public byte RightKETyp;
        [FieldOffset(26)] public byte LeftZIndex;
        [FieldOffset(27)] public byte RightZIndex;
        [FieldOffset(28)] public int NumZValues;
        [FieldOffset(32)] public uint Index;
    }

    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct ZInfo
    {
        [FieldOffset(0)] public float UValue;
        [FieldOffset(4)] public int ZIndex;
    }
}
