// Stand-in for the native drawing hit point engine under the drawing tools of 039 (Drawing2 and its
// tools): the hit point matrix (CHitPointMatrix, built by Module1.wh / NativeModule.
// ConstructHitPointMatrix, destroyed by Module1.wi), the spray can engine, and the engine's managed
// face that no file holds (Drawing2Wrapper, which hands a tool to the engine, and Drawing2Helper,
// which builds a tool's matrix and renders a pattern element from hit points). It finds no hit
// points: a matrix it builds stays empty, marking an area or filling a mask in it adds nothing, its
// counts are zero, it has no extent and lists nothing; the spray can engine holds nothing to flush.
// Snapping gives the position back as it is given, the info text of a calculation is empty, and no
// pattern element is rendered.
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native.Drawing;

/// <summary>Which part of the drawing engine a hit point matrix is built for.</summary>
internal enum HitPointMatrixProvider
{
    undefined,
    HitPointMatrixProviderDefault,
    HPMP_CLOUD_OF_POINTS_ELEMENT,
    Function,
}

/// <summary>Kind of a hit point in the matrix.</summary>
internal enum HitPointKind : byte
{
    Regular,
}

/// <summary>The spray can engine of one spray can tool.</summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
public struct CNativeDrawingSprayCan
{
    public void Construct()
    {
    }

    public void Destruct()
    {
    }

    public void Flush()
    {
    }
}

internal partial class Module1
{
    /// <summary>Constructs an empty hit point matrix in place, for drawing elements of the given size.</summary>
    internal static unsafe CHitPointMatrix* wh(CHitPointMatrix* matrix, int widthOfDrawingElement, int heightOfDrawingElement, HitPointMatrixProvider provider) => matrix;

    /// <summary>Destructs a hit point matrix in place; an empty matrix holds nothing to release.</summary>
    internal static unsafe void wi(CHitPointMatrix* matrix)
    {
    }
}

internal static unsafe partial class NativeModule
{
    internal static CHitPointMatrix* ConstructHitPointMatrix(CHitPointMatrix* matrix, int widthOfDrawingElement, int heightOfDrawingElement, HitPointMatrixProvider provider) =>
        Module1.wh(matrix, widthOfDrawingElement, heightOfDrawingElement, provider);

    internal static bool GetHitPointMatrixExtent(CHitPointMatrix* matrix, int* left, int* top, int* right, int* bottom) => false;

    internal static void SetKwLayersInHitPointMatrix(CHitPointMatrix* matrix, KwLayer kwLayerMode, KwLayer* kwLayersOfDrawingElement, int countOfKwLayers)
    {
    }

    internal static int GetCountOfHitPoints(CHitPointMatrix* matrix, HitPointKind hitPointKind) => 0;

    internal static void GetCountOfDrawingElementsAndHitPoints(CHitPointMatrix* matrix, int* countOfDrawingElements, int* countOfHitPoints)
    {
        *countOfDrawingElements = 0;
        *countOfHitPoints = 0;
    }

    internal static bool SetDrawingElementArea(CHitPointMatrix* matrix, int x, int y, int width, int height) => false;

    internal static void CalculateHitPointsForFillingArea(CHitPointMatrix* matrix, int widthOfDrawingElement, int heightOfDrawingElement, int horizontalStateOffset,
        byte* fillingArea, int widthOfFillingArea, int heightOfFillingArea, EdgingType edgingMode, int startX, int startY)
    {
    }

    internal static string HitPointMatrixToString(CHitPointMatrix* matrix, int offsetX, int offsetY, bool showValidYinMatrix) => string.Empty;
}

namespace Phx.Components.Native.Drawing
{
    /// <summary>Builds the hit point matrix of a drawing tool handed over by its wrapper.</summary>
    internal static class Drawing2Helper
    {
        internal static unsafe CHitPointMatrix* CreateHitPointMatrix(int widthOfDrawingElement, int heightOfDrawingElement)
        {
            var matrix = (CHitPointMatrix*)Module1.@new((ulong)sizeof(CHitPointMatrix));
            return Module1.wh(matrix, widthOfDrawingElement, heightOfDrawingElement, HitPointMatrixProvider.HitPointMatrixProviderDefault);
        }

        internal static unsafe CHitPointMatrix* CreateHitPointMatrix(Business.Drawing.Drawing2Wrapper drawing, Dimension<int> sizeOfDrawingElement) =>
            CreateHitPointMatrix(sizeOfDrawingElement.Width, sizeOfDrawingElement.Height);

        internal static unsafe CHitPointMatrix* CreateHitPointMatrix(Business.Drawing.Drawing2Wrapper drawing, Dimension<int> sizeOfDrawingElement, Dimension<int> offset, bool isClipped) =>
            CreateHitPointMatrix(sizeOfDrawingElement.Width, sizeOfDrawingElement.Height);

        /// <summary>Renders the pattern element of a cloud's hit points through the echo: none.</summary>
        internal static IPatternElementData CreatePatternElement(ICloudOfPointsInformation cloudOfPoints, IRasterImageEchoBusinessNdArea echo) => null;
    }
}

namespace Phx.Components.Business.Drawing
{
    /// <summary>Hands a drawing tool (its graspers and options) to the drawing engine.</summary>
    public class Drawing2Wrapper
    {
        public void Init(IDrawing2 drawing)
        {
        }

        /// <summary>Replaces the graspers handed to the engine, without the tool's adjustments.</summary>
        public void SetGrasperPure(IEnumerable<Position<int>> graspers)
        {
        }

        /// <summary>The text the engine wrote about its last calculation.</summary>
        public string GetInfotext() => string.Empty;

        public Position<int> CalculateSnappingAnglePosition_Static(Position<int> originPosition, Position<int> position, int snappingAngle,
            LineTypeKind lineType, Dimension<int> sizeOfDrawingElement, SteppingPresetParam steppingPreset) => position;
    }

    /// <summary>The stepping options that the engine snaps a line end to.</summary>
    public class SteppingPresetParam
    {
        public SteppingPresetKind SteppingPresetKindX { get; set; }

        public SteppingPresetKind SteppingPresetKindY { get; set; }

        public ushort SteppingPresetValueX { get; set; }

        public ushort SteppingPresetValueY { get; set; }

        public Dimension<int> SizeOfDrawingElement { get; set; }

        public bool IsFirstHorizontalThenVertical { get; set; }
    }
}
