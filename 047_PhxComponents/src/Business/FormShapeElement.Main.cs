using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business;

/// <summary>
/// The main piece of the shape element rasterizer: one shape element of a single shape, its lines
/// by half (left and right), and the raster matrix its lines are drawn into. The other pieces fill,
/// border and mark the raster form from this matrix.
/// </summary>
internal partial class FormShapeElement
{
    /// <summary>
    /// The z-index given to the needles outside the base element, so that no element drawn later
    /// (whose z-index is compared with ">=") writes there.
    /// </summary>
    private const int ZINDEX_OUTSIDE = int.MaxValue;

    /// <summary>
    /// Keys of the row meta data that hold the gore needle area of a row, per side.
    /// </summary>
    private const string GoreNeedleAreaLeft = "GoreNeedleAreaLeft";
    private const string GoreNeedleAreaRight = "GoreNeedleAreaRight";

    private readonly DataReferences dataReferences;
    private readonly IShapeElementData shapeElement;
    private RasterFormShapeElementInfo rasterFormShapeElementInfo;

    private FormShapeLines shapeLinesLeft;
    private FormShapeLines shapeLinesRight;

    // The border colour item made for each shape line (by line key).
    private readonly Dictionary<ushort, Key16> lineKeyToBorderKeyMapping = new();

    // Working state of the fills, the fade out and the symbols.
    private int elementRowIndex;
    private int elementColumnIndex = -1;
    private FadeOutWorkingDataSet fadeOutWorkingDataSet;
    private Key16 colorOfShapesLastRow = Key16.Empty;
    private bool isMultiStepNarrowingForCalculation;
    private bool isMultiStepWideningForCalculation;
    private readonly Dictionary<ushort, ushort> narrowingRows = new();
    private readonly Dictionary<ushort, int> wideningRows = new();
    private readonly Dictionary<Key16, int> mainShapeLineInterlockRows = new();
    private readonly HashSet<KeKey16> bindOffKeys = new();
    private readonly Dictionary<ushort, Dictionary<int, GoreNeedleRange>> baseElementgoreNeedleRanges = new();
    private readonly IGoreDataRef temporaryEmptyGore = new MyGoreDataDummy();

    internal FormShapeElement(DataReferences dataReferences, IShapeElementData shapeElement)
    {
        this.dataReferences = dataReferences;
        this.shapeElement = shapeElement;
        rasterFormShapeElementInfo = new RasterFormShapeElementInfo();
    }

    #region Properties

    internal IShapeElementData ShapeElement => shapeElement;

    internal Key16 Key => shapeElement.Key;

    internal bool IsBaseShapeElement => shapeElement.ShapeElementType == ShapeElementType.Base;

    internal MirrorKind MirrorType => shapeElement.GeometryMirrorType;

    internal bool HasLeftHalf => shapeLinesLeft != null && shapeLinesLeft.Count > 0;

    internal bool HasRightHalf => shapeLinesRight != null && shapeLinesRight.Count > 0;

    /// <summary>
    /// All lines of the element, the left half first.
    /// </summary>
    internal IEnumerable<FormShapeLine> Lines => AllLines;

    internal IEnumerable<FormShapeLine> AllLines
    {
        get
        {
            IEnumerable<FormShapeLine> left = shapeLinesLeft?.Lines ?? Enumerable.Empty<FormShapeLine>();
            IEnumerable<FormShapeLine> right = shapeLinesRight?.Lines ?? Enumerable.Empty<FormShapeLine>();
            return left.Concat(right);
        }
    }

    /// <summary>
    /// The point both halves start from (their first line's start).
    /// </summary>
    internal Position<int> StartPoint => HasLeftHalf ? shapeLinesLeft.StartPoint : HasRightHalf ? shapeLinesRight.StartPoint : Position<int>.Empty;

    /// <summary>
    /// The direction a dart runs, kept by its fill for the narrowing and widening flags.
    /// </summary>
    internal bool IsDirectionToRightAtDart { get; private set; }

    internal RasterFormShapeElementInfo.FairIsleJagCalculationData JagData { get; set; }

    // The symbol steps each element writes; ShapeToForm turns them off where its working mode
    // does not need them.
    internal bool IsUsingNarrowing { get; set; } = true;
    internal bool IsUsingWidening { get; set; } = true;
    internal bool IsUsingBindOff { get; set; } = true;
    internal bool IsUsingStitchLengthAtBorder { get; set; } = true;

    #endregion

    #region Lines

    /// <summary>
    /// Reads the element's lines from the shape line table, by half, in the table's order, and
    /// expands their groups, repeats and rests.
    /// </summary>
    internal void ReadShapeLines(ITableRefShapeLine tableShapeLine)
    {
        shapeLinesLeft = new FormShapeLines(this, LineLocation.LeftHalf,
            shapeElement.IsClockwiseTurningForLeftLines ? RotationType.Clockwise : RotationType.CounterClockwise);
        shapeLinesRight = new FormShapeLines(this, LineLocation.RightHalf,
            shapeElement.IsClockwiseTurningForRightLines ? RotationType.Clockwise : RotationType.CounterClockwise);

        foreach (var lineKey in shapeElement.ShapeLineKeys)
        {
            var tableLine = tableShapeLine[lineKey];
            if (tableLine == null)
                continue;

            var mainLineKey = tableLine.IsSubItem ? lineKey.CreateShapeLineKey(lineKey.GetShapeLineMainNumber(), 0) : lineKey;
            var formShapeLine = new FormShapeLine(dataReferences, tableLine, mainLineKey);
            if (tableLine.LineLocationForMainLine == LineLocation.LeftHalf)
                shapeLinesLeft.AddLine(formShapeLine);
            else
                shapeLinesRight.AddLine(formShapeLine);
        }

        shapeLinesLeft.ExpandLines();
        shapeLinesRight.ExpandLines();
        shapeLinesLeft.CalculateAbsolutCoordinates();
        shapeLinesRight.CalculateAbsolutCoordinates();
    }

    internal FormShapeLine GetLine(ushort key)
    {
        return shapeLinesLeft?[key] ?? shapeLinesRight?[key];
    }

    internal FormShapeLine GetLine(Key16 key) => GetLine(key.Key);

    internal void Move(Position<int> offset)
    {
        shapeLinesLeft?.Move(offset);
        shapeLinesRight?.Move(offset);
    }

    /// <summary>
    /// Moves the element from the shape's origin to its anchor, the element's absolute position in
    /// stitches (two needles a stitch in the 1x1 technique).
    /// </summary>
    internal void MoveToAnchorPoint()
    {
        var anchor = shapeElement.ElementAnchorRef.PositionElementAbsolutStitches;
        int factor = dataReferences.Is1x1Technic ? 2 : 1;
        Move(new Position<int>(anchor.X * factor, anchor.Y));
    }

    internal ShapeBoundingBox CalculateBoundingBox()
    {
        var box = new ShapeBoundingBox();
        foreach (var lines in new[] { shapeLinesLeft, shapeLinesRight })
        {
            if (lines == null || lines.Count == 0)
                continue;
            var linesBox = lines.CalculateBoundingBox();
            if (!linesBox.IsEmpty)
            {
                box.Add(linesBox.Min);
                box.Add(linesBox.Max);
            }
        }
        return box;
    }

    internal void TraceData()
    {
        Trace.WriteLine($"ShapeElement {shapeElement.Key.Key} {shapeElement.ShapeElementType} Z={shapeElement.ZIndex}");
        shapeLinesLeft?.TraceData();
        shapeLinesRight?.TraceData();
    }

    /// <summary>
    /// The Kw layer a column of the form is knitted in: the raster mode's own layer, and for a
    /// folded piece (L0L1 / L1L0) the first layer left of the shape's middle and the second right
    /// of it.
    /// </summary>
    internal RasterFormMode GetTargetKwLayerForPosition(int column)
    {
        var mode = dataReferences.RasterFormMode;
        switch (mode)
        {
            case RasterFormMode.F1:
            case RasterFormMode.L0Kw:
                return RasterFormMode.L0;
            case RasterFormMode.F2:
            case RasterFormMode.L1Kw:
                return RasterFormMode.L1;
            case RasterFormMode.L0L1:
                return column < dataReferences.BaseMiddleX ? RasterFormMode.L0 : RasterFormMode.L1;
            case RasterFormMode.L1L0:
                return column < dataReferences.BaseMiddleX ? RasterFormMode.L1 : RasterFormMode.L0;
            default:
                return mode;
        }
    }

    #endregion

    #region Rasterize

    /// <summary>
    /// Draws the element's lines into its raster matrix (the size of the target form) and marks
    /// the cells inside them: a cell with a left border opens a field, a cell with a right border
    /// closes it, both included. FirstValidRow stays -1 when nothing lies inside the form.
    /// </summary>
    internal void Rasterize()
    {
        var info = new RasterFormShapeElementInfo();
        var tempMatrix = new TemporaryRasterMatrix();
        if (HasLeftHalf)
            shapeLinesLeft.DoRasterize(info, tempMatrix);
        if (HasRightHalf)
            shapeLinesRight.DoRasterize(info, tempMatrix);

        int width = dataReferences.TargetWidth;
        int height = dataReferences.TargetHeight;
        info.Matrix = new LineMatrix[height, width];
        info.FirstValidRow = -1;
        info.FirstValidColumn = int.MaxValue;
        info.LastValidRow = -1;
        info.LastValidColumn = -1;
        info.LogicalLeft = tempMatrix.MinX;
        info.LogicalBottom = tempMatrix.MinY;

        if (tempMatrix.MinY <= tempMatrix.MaxY)
        {
            for (int row = Math.Max(0, tempMatrix.MinY); row <= Math.Min(height - 1, tempMatrix.MaxY); row++)
            {
                bool inside = false;
                for (int column = Math.Max(0, tempMatrix.MinX); column <= Math.Min(width - 1, tempMatrix.MaxX); column++)
                {
                    var cell = tempMatrix.Get(row, column);
                    if (cell.leftKey != 0)
                        inside = true;
                    cell.isInside = inside || cell.rightKey != 0;
                    if (cell.rightKey != 0)
                        inside = false;
                    info.Matrix[row, column] = cell;

                    if (cell.isInside || cell.leftKey != 0 || cell.rightKey != 0 || cell.topKey != 0 || cell.bottomKey != 0)
                    {
                        if (info.FirstValidRow == -1)
                            info.FirstValidRow = row;
                        info.LastValidRow = row;
                        info.FirstValidColumn = Math.Min(info.FirstValidColumn, column);
                        info.LastValidColumn = Math.Max(info.LastValidColumn, column);
                    }
                }
            }
        }

        if (info.FirstValidRow == -1)
        {
            info.FirstValidColumn = 0;
        }
        rasterFormShapeElementInfo = info;
    }

    #endregion

    #region Context of the border colour, stitch length and narrowing passes

    private struct CreateFormBorderColorForLineStruct
    {
        internal ITableRefFormBorderColor targetTableFormBorderColor;
        internal ITableRefFormBorderColor copyTableFormBorderColor;
    }

    private struct FindValuesForLineStruct
    {
        internal Form form;
    }

    private struct NarrowingPositionsStruct
    {
        internal Form form;
        internal (int, int) currentStepping;
        internal Dictionary<ushort, (KeKey16 key, bool multipleNarrowing, ushort width, FormFlags formFlags)> narrowingPositions;
        internal ICalculateMultiSteppings calculateMultiSteppings;
    }

    #endregion
}
