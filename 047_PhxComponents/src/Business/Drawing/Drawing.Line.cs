/*
 * Implements a line drawing whose graspers are either the two ends of one segment or, in
 * multi-line mode, the corners of a polyline. Each add or move of a grasper runs one pipeline
 * against a reference grasper: align to the element grid for knitting-element rendering, record
 * the raw pointer in posBeforeCalculating, snap by angle or line type through
 * CalculateSnappingAnglePosition, apply parity, then round to elements larger than 1x1.
 * RenderDrawing turns consecutive grasper pairs into row spans keyed by Y through a SpanRenderer
 * branch chosen per line type, then recounts drawing elements and the hit bounding box. A lazily
 * built static table of step ratios, shared by all instances, drives the fixed-stepping snap.
 */
using System;

namespace Phx.Components.Business.Drawing
{
  /// <summary>
  /// Represents the drawing line.
  /// </summary>
  public class DrawingLine : Drawing
  {
    /// <summary>
    /// One entry of the stepping table: a run of StepX pixels along X per StepY pixels along Y, the
    /// angle of that run measured from the X axis, and the angle band around it that snaps to this
    /// run. The snapping lookup reads only StepX, StepY and the degree band.
    /// </summary>
    public class FixedLineStepInfo
    {
      public int StepX { get; set; }
      public int StepY { get; set; }

      /// <summary>
      /// The band is half-open, minimum inclusive and maximum exclusive, as tested in
      /// CalculateSnappingAnglePosition; an entry whose degree maximum stays 0 is never put into
      /// the table.
      /// </summary>
      public double AngleRadian { get; set; }
      public double AngleRangeRadianMin { get; set; }
      public double AngleRangeRadianMax { get; set; }
      public double AngleDegree { get; set; }
      public double AngleRangeDegreeMin { get; set; }
      public double AngleRangeDegreeMax { get; set; }

      public override string ToString()
      {
        return $"Step {StepX}x {StepY}y   angle={AngleDegree}°  range: {AngleRangeDegreeMin}° .. {AngleRangeDegreeMax}°  ";
      }
    }
    private Native.Drawing.LineTypeKind lineType;

    /// <summary>
    /// Copies of graspers 0 and 1 taken when LineType switches to a constrained type, so that
    /// switching back to Free can put the earlier line back.
    /// </summary>
    private readonly Data.Position<int>[] oldGraspers = new Data.Position<int>[2];

    /// <summary>
    /// Pointer position after element-grid alignment but before snapping and parity.
    /// CalculatePositionWithParityFixed uses it to pick a direction when the snapped line has no X
    /// or no Y extent, so each caller sets it before calling CalculatePositionWithParity.
    /// </summary>
    private Data.Position<int> posBeforeCalculating;

    private Native.Drawing.RasterType renderAlgorithm;

    private int snappingAngle;

    public static System.Diagnostics.BooleanSwitch TraceSwitch { get; } = new System.Diagnostics.BooleanSwitch("DrawingLine", string.Empty);

    /// <summary>
    /// True while the backup in oldGraspers is still the line to restore. Adding or moving a
    /// grasper under FixedStepping or Fixed45 (any non-Free type for temporary graspers) sets it
    /// false, so a later switch to Free keeps the edited line.
    /// </summary>
    private bool doRestoreLine = true;

    /// <summary>
    /// Dash pattern: a dash of dots elements followed by a gap of spaces elements; dashed rendering
    /// is used only when Spaces is non-zero and dots is positive.
    /// </summary>
    private int spaces;

    private int dots = 1;

    /// <summary>
    /// Text returned by the fixed-stepping and even-with-remainder renderers; RenderDrawing resets
    /// it to empty on every render that draws the line, so after a multi-line render it belongs to
    /// the last segment.
    /// </summary>
    private string infoText;

    /// <summary>
    /// Initializes a new instance of the <see cref="DrawingLine"/> class.
    /// </summary>
    public DrawingLine()
    {
      // Centered adjustment here, together with dots 1 and spaces 0 from the field initialisers,
      // are the same values LoadDefaultSettings restores and CanResetSettings compares against.
      ThicknessMode = ThicknessMode.Auto;
      ThicknessAdjustment = Native.Drawing.Adjustment.Centered;
      this.ParityModeX = Parity.Undefined;
      this.ParityModeY = Parity.Undefined;
      this.renderAlgorithm = Native.Drawing.RasterType.OneTimesOne;
    }

    /// <summary>
    /// Shared by every DrawingLine and built once on first read of FixedLineStepInfos. It holds the
    /// shallow runs (StepX 1 to 500, StepY 1) in order of falling angle, then their mirrored steep
    /// runs in order of rising angle.
    /// </summary>
    private static System.Collections.Generic.List<FixedLineStepInfo> fixedLineStepInfos;
    public static System.Collections.Generic.List<FixedLineStepInfo> FixedLineStepInfos
    {
      get
      {
        // Builds steps up to 501 pixels; the widest run gets no band and is dropped, so the
        // shallowest snapping run is 500 pixels.
        if (fixedLineStepInfos == null)
        {
          InitFixedLineStepInfos(501);
        }

        return fixedLineStepInfos;
      }
    }

    /// <summary>
    /// Builds the table in three passes over a temporary list: compute each run's angle, give each
    /// run the band halfway to its neighbours, then copy the runs that have a band into
    /// fixedLineStepInfos and append a mirrored copy of each for angles above 45 degrees.
    /// </summary>
    private static void InitFixedLineStepInfos(int maxWidthOfStep)
    {
      var tempFixedLineStepInfos = new System.Collections.Generic.List<FixedLineStepInfo>();
      fixedLineStepInfos = new System.Collections.Generic.List<FixedLineStepInfo>();
      // Index i is the run length, so entry 0 is the vertical run at 90 degrees and entry 1 the
      // diagonal at 45; entry 0 only serves as the steeper neighbour of entry 1.
      for (int i = 0; i <= maxWidthOfStep; i++)
      {
        var stepInfo = new FixedLineStepInfo();
        stepInfo.StepX = i;
        stepInfo.StepY = 1;
        // Atan2(1, i) is the angle of one row per i columns, e.g. i = 3 gives about 18.43 degrees
        // and i = 4 about 14.04 degrees.
        stepInfo.AngleRadian = System.Math.Atan2(1, i);
        stepInfo.AngleDegree = stepInfo.AngleRadian * 360 / (2 * System.Math.PI);

        tempFixedLineStepInfos.Add(stepInfo);
      }

      // The first and last entries are skipped because each band needs both neighbours; they keep
      // a band maximum of 0 and are filtered out below.
      for (int i = 1; i < tempFixedLineStepInfos.Count - 1; i++)
      {
        // Band edges are the midpoints to the next shallower run (i + 1) and the next steeper run
        // (i - 1).
        double minRange = tempFixedLineStepInfos[i].AngleRadian - (tempFixedLineStepInfos[i].AngleRadian - tempFixedLineStepInfos[i + 1].AngleRadian) / 2;
        double maxRange = tempFixedLineStepInfos[i].AngleRadian + (tempFixedLineStepInfos[i - 1].AngleRadian - tempFixedLineStepInfos[i].AngleRadian) / 2;
        maxRange = System.Math.Min(45, maxRange);
        tempFixedLineStepInfos[i].AngleRangeRadianMin = minRange;
        tempFixedLineStepInfos[i].AngleRangeRadianMax = maxRange;

        // For i = 3: min = 18.43 - (18.43 - 14.04) / 2 = 16.23 and max = 18.43 + (26.57 - 18.43) /
        // 2 = 22.5, so 16.23 <= angle < 22.5 snaps to runs of three.
        minRange = tempFixedLineStepInfos[i].AngleDegree - (tempFixedLineStepInfos[i].AngleDegree - tempFixedLineStepInfos[i + 1].AngleDegree) / 2;
        maxRange = tempFixedLineStepInfos[i].AngleDegree + (tempFixedLineStepInfos[i - 1].AngleDegree - tempFixedLineStepInfos[i].AngleDegree) / 2;
        // The cap makes the diagonal's band end where its mirrored copy begins: for i = 1 the
        // midpoint 67.5 becomes 45, so the shallow diagonal covers about 35.78 up to 45 degrees.
        maxRange = System.Math.Min(45, maxRange);
        tempFixedLineStepInfos[i].AngleRangeDegreeMin = minRange;
        tempFixedLineStepInfos[i].AngleRangeDegreeMax = maxRange;
      }

      // Starting at 1 keeps the vertical entry 0 out of the table; the widest run is dropped by
      // its zero band.
      for (int i = 1; i < tempFixedLineStepInfos.Count; i++)
      {
        var stepInfo = tempFixedLineStepInfos[i];
        if (stepInfo.AngleRangeDegreeMax != 0)
        {
          fixedLineStepInfos.Add(stepInfo);
        }
      }

      // Mirrors each shallow run across the diagonal: steps swap, and angle and band become 90
      // minus the original with min and max exchanged. Run 2 (26.57 degrees, band 22.5 to 35.78)
      // becomes StepX 1, StepY 2 at 63.43 with band 54.22 to 67.5; run 1 becomes the band 45 to
      // 54.22.
      for (int i = 1; i < tempFixedLineStepInfos.Count; i++)
      {
        var stepInfo = new FixedLineStepInfo();
        FixedLineStepInfo temp = tempFixedLineStepInfos[i];
        stepInfo.StepX = temp.StepY;
        stepInfo.StepY = temp.StepX;
        stepInfo.AngleDegree = 90 - temp.AngleDegree;
        stepInfo.AngleRangeDegreeMax = 90 - temp.AngleRangeDegreeMin;
        stepInfo.AngleRangeDegreeMin = 90 - temp.AngleRangeDegreeMax;
        stepInfo.AngleRadian = 90 - temp.AngleRadian;
        stepInfo.AngleRangeRadianMax = 90 - temp.AngleRangeRadianMin;
        stepInfo.AngleRangeRadianMin = 90 - temp.AngleRangeRadianMax;

        // Same filter as above, tested on the source run, so only mirrors of runs 1 to 500 are
        // added, giving 1000 entries in all.
        if (temp.AngleRangeDegreeMax != 0)
        {
          fixedLineStepInfos.Add(stepInfo);
        }
      }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DrawingLine"/> class.
    /// </summary>
    /// <param name="withMultiLine">The with multi line.</param>
    public DrawingLine(bool withMultiLine)
        : this()
    {
      // IsMultiLine has only a getter, so the mode is fixed at construction.
      this.IsMultiLine = withMultiLine;
    }

    /// <summary>
    /// Gets or sets the center point.
    /// </summary>
    /// <value>The center point.</value>
    public override Data.Position<int> CenterPoint
    {
      get
      {
        // Returns the empty position whatever the graspers are.
        return Data.Position<int>.Empty;
      }
    }

    /// <summary>
    /// gets or sets the dots.
    /// </summary>
    /// <value>The dots.</value>
    [System.ComponentModel.Category("Dashed line")]
    public int Dots
    {
      get
      {
        return this.dots;
      }

      set
      {
        // Equal values raise no change event; the same pattern holds for the other setters here.
        if (this.dots != value)
        {
          this.dots = value;
          this.OnChanged(DrawingProperty.DrawingLineDots);
        }
      }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="DrawingLine"/> has fixed number of graspers.
    /// </summary>
    /// <value>
    /// 	<c>true</c> if this instance has fixed number of graspers; otherwise, <c>false</c>.
    /// </value>
    public override bool HasFixedNumberOfGraspers
    {
      get
      {
        return !this.IsMultiLine;
      }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is multi line.
    /// </summary>
    /// <value>
    /// 	<c>true</c> if this instance is multi line; otherwise, <c>false</c>.
    /// </value>
    public bool IsMultiLine { get; }

    /// <summary>
    /// Gets or sets the type of the line.
    /// </summary>
    /// <value>The type of the line.</value>
    [System.ComponentModel.Description("Type of line")]
    [System.ComponentModel.Category("Other")]
    public Native.Drawing.LineTypeKind LineType
    {
      get
      {
        return this.lineType;
      }

      set
      {
        if (this.lineType != value)
        {
          this.lineType = value;
          // Changing to any type except Free with at least two graspers backs up the first two
          // graspers and moves grasper 1 so the line from grasper 0 fits the new type; with fewer
          // graspers only the type and the change event change.
          if (this.lineType != Native.Drawing.LineTypeKind.Free && this.Count >= 2)
          {
            // backup grasper
            this.oldGraspers[0] = this[0];
            this.oldGraspers[1] = this[1];

            // recalculate grasper
            Data.Position<int> position = CalculateSnappingAnglePosition(
                this[0],
                this[1],
                0,
                this.lineType,
                this.YFactor,
                this.SizeOfDrawingElement,
                new SteppingPresetParam());
            // The new end comes from snap angle 0 and a fresh SteppingPresetParam rather than
            // SteppingPresetParameter, so only the type constraint and the fresh parameter's
            // settings apply.
            this[1] = position;
            // The backup just taken counts as restorable until a grasper is edited under a
            // constrained type.
            this.doRestoreLine = true;
          }
          else
          {
            // Returning to Free puts the backup back only if no grasper edit has cleared
            // doRestoreLine since the backup.
            if (this.doRestoreLine && this.lineType == Native.Drawing.LineTypeKind.Free && this.Count >= 2)
            {
              // restore grasper
              this[0] = this.oldGraspers[0];
              this[1] = this.oldGraspers[1];
            }
          }

          this.OnChanged(DrawingProperty.DrawingLineLineType);
        }
      }
    }

    /// <summary>
    /// Gets or sets the stepping preset parameter.
    /// </summary>
    /// <value>The stepping preset parameter.</value>
    [System.ComponentModel.Description("Stepping preset parameter")]
    [System.ComponentModel.Category("Other")]
    public SteppingPresetParam SteppingPresetParameter { get; set; }

    /// <summary>
    /// Gets the maximum number of graspers of the drawing.
    /// </summary>
    /// <value>The maximum number of graspers.</value>
    public override int MaxGraspers
    {
      get
      {
        if (!this.IsMultiLine)
        {
          // A single line has a start and an end grasper; a multi-line accepts any number.
          return 2; // start point and end point for simple lines
        }

        return int.MaxValue;
      }
    }

    /// <summary>
    /// Gets or sets the render algorithm.
    /// </summary>
    /// <value>The render algorithm.</value>
    public Native.Drawing.RasterType RenderAlgorithm
    {
      get
      {
        return this.renderAlgorithm;
      }

      set
      {
        if (this.renderAlgorithm != value)
        {
          this.renderAlgorithm = value;
          this.OnChanged(DrawingProperty.DrawingLineRenderAlgorithm);
        }
      }
    }

    /// <summary>
    /// Gets or sets the snapping angle.
    /// </summary>
    /// <value>The snapping angle.</value>
    [System.ComponentModel.Description("Snapping Angle")]
    [System.ComponentModel.Category("Other")]
    public int SnappingAngle
    {
      get
      {
        return this.snappingAngle;
      }

      set
      {
        if (this.snappingAngle != value)
        {
          this.snappingAngle = value;
          this.OnChanged(DrawingProperty.DrawingLineSnappingAngle);
        }
      }
    }

    /// <summary>
    /// gets or sets the spaces.
    /// </summary>
    /// <value>The spaces.</value>
    [System.ComponentModel.Category("Dashed line")]
    public int Spaces
    {
      get
      {
        // Any half gauge on columns or rows reports 0 spaces, which turns every dashed render here
        // into a solid one and keeps CanResetSettings from counting a stored spaces value.
        if (this.HalfGaugeColumns == Native.Drawing.HalfGaugeType.None && this.HalfGaugeRows == Native.Drawing.HalfGaugeType.None)
        {
          return this.spaces;
        }

        return 0;
      }

      set
      {
        if (this.spaces != value)
        {
          this.spaces = value;
          this.OnChanged(DrawingProperty.DrawingLineSpaces);
        }
      }
    }

    /// <summary>
    /// Gets the info text.
    /// </summary>
    /// <value>
    /// The info text.
    /// </value>
    internal string InfoText
    {
      get
      {
        return this.infoText;
      }
    }

    /// <summary>
    /// Gets the render drawing.
    /// </summary>
    /// <value>The render drawing.</value>
    protected override System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<Data.PhxSpan<int>>> RenderDrawing
    {
      get
      {
        // In single-hit-point mode only grasper 0 is rendered as one point, and none of the
        // counting and bounding below runs.
        if (this.UseStartPointAsSingleHitPoint)
        {
          var startPointSpans = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<Data.PhxSpan<int>>>();
          if (this.graspers.Count > 0)
          {
            var startPointRenderer = new SpanRenderer(this.graspers[0], this.graspers[0], startPointSpans);
            startPointRenderer.Render(this.graspers[0].X, this.graspers[0].Y);
          }

          return startPointSpans;
        }

        var pixelSpans = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<Data.PhxSpan<int>>>();
        this.infoText = string.Empty;

        // A single line with other than two graspers: one grasper gives a single 1-pixel span
        // keyed by its Y, any other count gives no spans.
        if (!this.IsMultiLine && this.Count != 2)
        {
          // only do render line when two points set
          // or display start point always, when only one point set
          if (this.Count == 1)
          {
            var spans = new System.Collections.Generic.List<Data.PhxSpan<int>>();
            spans.Add(new Data.PhxSpan<int>(this.graspers[0].X, 1));
            pixelSpans.Add(this.graspers[0].Y, spans);
          }

          return pixelSpans;
        }

        // A zero thickness or an empty multi-line renders nothing.
        if (this.Thickness == 0 || this.Count == 0)
        {
          return pixelSpans;
        }

        // This copy is the array handed to NormalizeGraspers and the one the segment loop reads.
        Data.Position<int>[] clone = this.graspers.ToArray();

        // Square rendering draws in element units and stretches the result afterwards; it is used
        // for knitting-element rendering, or when a stepping preset is set and the element is
        // larger than 1x1.
        bool renderAlgorithmSquare = this.RenderAlgorithm == Native.Drawing.RasterType.Knittingelement;
        if (SteppingPresetParameter != null)
        {
          if (SizeOfDrawingElement.Height > 1 || SizeOfDrawingElement.Width > 1)
          {
            renderAlgorithmSquare = true;
          }
        }

        var renderer = new SpanRenderer(pixelSpans, this.Thickness, this.ThicknessMode);
        renderer.ThicknessAdjustment = this.ThicknessAdjustment;
        // In square mode the renderer sees 1x1 elements because the points are in element units;
        // otherwise it gets the real element size.
        renderer.ElementSize = (renderAlgorithmSquare ? new Data.Dimension<int>(1, 1) : this.SizeOfDrawingElement);

        this.CountOfDrawingElements = 0;
        int xOffset = 0;
        int yOffset = 0;

        if (renderAlgorithmSquare)
        {
          // Converts the copied points for element-unit drawing; the returned offsets are added
          // back when the bounding box and spans are scaled to pixels below.
          DrawingElementHelper.NormalizeGraspers(clone, this.SizeOfDrawingElement, out xOffset, out yOffset);
        }

        // A single line draws only the segment from grasper 0 to grasper 1; a multi-line draws one
        // segment per consecutive pair, so three graspers give two segments.
        int maxCount = this.IsMultiLine ? this.Count : 2;

        for (int i = 1; i < maxCount; i++)
        {
          Data.Position<int> posA = clone[i - 1];
          Data.Position<int> posB = clone[i];

          renderer.SetStartAndEndpoints(posA, posB);

          // FixedStepping on 1x1 elements uses the fixed renderer, on larger elements the
          // even-with-remainder renderer; both branches store the renderer's returned text in
          // infoText.
          if (this.lineType == Native.Drawing.LineTypeKind.FixedStepping)
          {
            if (this.SizeOfDrawingElement.Width == 1 && this.SizeOfDrawingElement.Height == 1)
            {
              if (this.Spaces != 0 && this.dots > 0)
              {
                this.infoText = renderer.RenderDashedLineFixed(posA, posB, this.Spaces, this.dots);
              }
              else
              {
                this.infoText = renderer.RenderLineFixed(posA, posB);
              }
            }
            else
            {
              if (this.Spaces != 0 && this.dots > 0)
              {
                this.infoText = renderer.RenderDashedLineEvenWithRemainder(posA, posB, this.Spaces, this.dots, true);
              }
              else
              {
                this.infoText = renderer.RenderLineEvenWithRemainder(posA, posB, true);
              }
            }
          }
          else if (this.lineType == Native.Drawing.LineTypeKind.Fixed45)
          {
            // Fixed45 uses the same fixed renderer as FixedStepping but leaves infoText empty.
            if (this.Spaces != 0 && this.dots > 0)
            {
              renderer.RenderDashedLineFixed(posA, posB, this.Spaces, this.dots);
            }
            else
            {
              renderer.RenderLineFixed(posA, posB);
            }
          }
          else if (this.lineType == Native.Drawing.LineTypeKind.SteppingPreset && this.SteppingPresetParameter != null)
          {
            // SteppingPreset always goes through the dashed renderer, even when Spaces is 0, after
            // handing the preset to the renderer; without a preset the type falls through to the
            // plain branch at the end.
            renderer.SteppingPresetParameter = this.SteppingPresetParameter;
            renderer.RenderDashedLine(posA, posB, this.Spaces, this.dots);
          }
          else if (this.LineType == Native.Drawing.LineTypeKind.EvenWithRemainder)
          {
            if (this.Spaces != 0 && this.dots > 0)
            {
              this.infoText = renderer.RenderDashedLineEvenWithRemainder(posA, posB, this.Spaces, this.dots, true);
            }
            else
            {
              this.infoText = renderer.RenderLineEvenWithRemainder(posA, posB, true);
            }
          }
          else
          {
            // Free and any other type draw a plain line, or a dashed one when Spaces is non-zero
            // and dots positive.
            if (this.Spaces != 0 && this.dots > 0)
            {
              renderer.RenderDashedLine(posA, posB, this.Spaces, this.dots);
            }
            else
            {
              renderer.RenderLine(posA, posB);
            }
          }

          // Recounts the renderer's whole span table after each segment, so the total covers all
          // segments drawn so far.
          this.CountOfDrawingElements = 0;
          foreach (System.Collections.Generic.List<Data.PhxSpan<int>> spans in renderer.PixelSpans.Values)
          {
            foreach (Data.PhxSpan<int> span in spans)
            {
              this.CountOfDrawingElements += span.Count;
            }
          }

          // The renderer accumulates all segments in its PixelSpans, which is what the property
          // returns.
          pixelSpans = renderer.PixelSpans;
        }

        // Variable half gauge on either axis post-processes the combined spans of all segments.
        if (this.HalfGaugeColumns == Native.Drawing.HalfGaugeType.Variable || this.HalfGaugeRows == Native.Drawing.HalfGaugeType.Variable)
        {
          CalculateHalfGauge(ref pixelSpans);
        }

        // Hit bounds in pixels are the renderer's extremes, widened right and up by the element
        // size minus 1 because the last element covers that many extra pixels, e.g. MostRight 20
        // with width 3 gives 22.
        this.HitPointsBoundingLeft = renderer.MostLeft;
        this.HitPointsBoundingRight = renderer.MostRight + this.WidthOfDrawingElement - 1;
        this.HitPointsBoundingBottom = renderer.MostBottom;
        this.HitPointsBoundingTop = renderer.MostTop + this.HeightOfDrawingElement - 1;

        if (renderAlgorithmSquare)
        {
          // Square mode replaces those bounds by scaling element units back to pixels: with width
          // 3 and xOffset 1, MostLeft 2 gives 2 * 3 + 1 = 7 and MostRight 4 gives 4 * 3 + 3 - 1 +
          // 1 = 15.
          this.HitPointsBoundingLeft = renderer.MostLeft * this.WidthOfDrawingElement + xOffset;
          this.HitPointsBoundingRight = renderer.MostRight * this.WidthOfDrawingElement + this.WidthOfDrawingElement - 1 + xOffset;
          this.HitPointsBoundingBottom = renderer.MostBottom * this.HeightOfDrawingElement + yOffset;
          this.HitPointsBoundingTop = renderer.MostTop * this.HeightOfDrawingElement + this.HeightOfDrawingElement - 1 + yOffset;

          // Stretches the element-unit spans to full element size in pixels, using the same
          // offsets.
          pixelSpans = DrawingElementHelper.StrechingPixelsForElements(pixelSpans, this.SizeOfDrawingElement, xOffset, yOffset);
        }

        return pixelSpans;
      }
    }

    /// <summary>
    /// Adds the grasper.
    /// </summary>
    /// <param name="position">The position.</param>
    /// <returns></returns>
    public override bool AddGrasper(ref Data.Position<int> position)
    {
      // Constraints apply only once two graspers exist, measured from the grasper second from the
      // end; with fewer graspers this method passes the position to the base unchanged.
      if (this.Count >= 2)
      {
        if (this.RenderAlgorithm == Native.Drawing.RasterType.Knittingelement)
        {
          if (this.SizeOfDrawingElement.Width > 1 || this.SizeOfDrawingElement.Height > 1)
          {
            // test for Type Knittingelement and SizeOfDrawingElement > 1x1
            var elementWidth = this.SizeOfDrawingElement.Width;
            var elementHeight = this.SizeOfDrawingElement.Height;
            var tempOriginPos = this[this.Count - 2];
            var tempNewPos = position;
            // For knitting elements larger than 1x1 the offset from the reference is cut toward
            // the reference to whole elements: width 3, reference X 2, pointer X 10 gives 8 % 3 =
            // 2, so X becomes 8. C# % keeps the sign, so reference 10 and pointer 2 give X 4.
            position.X = position.X - ((tempNewPos.X - tempOriginPos.X) % elementWidth);
            position.Y = position.Y - ((tempNewPos.Y - tempOriginPos.Y) % elementHeight);
          }
        }

        // Recorded before snapping so the parity step can see where the pointer really was.
        this.posBeforeCalculating = position;

        // Only FixedStepping and Fixed45 force snapping here, unlike AddTemporaryGrasper, which
        // snaps for every non-Free type; a positive SnappingAngle snaps for any type.
        var doCalculateSnappingAngle = this.lineType == Native.Drawing.LineTypeKind.FixedStepping || this.lineType == Native.Drawing.LineTypeKind.Fixed45;

        if (this.SnappingAngle > 0 | doCalculateSnappingAngle)
        {
          position = CalculateSnappingAnglePosition(
              this[this.Count - 2],
              position,
              this.snappingAngle,
              this.lineType,
              this.YFactor,
              this.SizeOfDrawingElement,
              this.SteppingPresetParameter ?? new SteppingPresetParam());
        }

        // Parity runs after snapping, so it trims the snapped end point rather than the raw
        // pointer.
        position = this.CalculatePositionWithParity(this[this.Count - 2], position);

        if (doCalculateSnappingAngle)
        {
          // Editing a grasper under a fixed type drops the backup taken by the LineType setter.
          this.doRestoreLine = false;
        }

        // Plain 1x1 rendering with bigger elements rounds the offset to whole elements last, after
        // snapping and parity.
        if (this.RenderAlgorithm == Native.Drawing.RasterType.OneTimesOne)
        {
          if (this.SizeOfDrawingElement.Height > 1 || this.SizeOfDrawingElement.Width > 1)
          {
            position = CalculatePositionForDrawingElementGreater1x1(this[this.Count - 2], position, this.SizeOfDrawingElement);
          }
        }
      }

      // The ref parameter carries the adjusted position into the base and back to the caller.
      return base.AddGrasper(ref position);
    }

    /// <summary>
    /// Adds the temporary grasper.
    /// </summary>
    /// <param name="position">The position.</param>
    /// <returns></returns>
    public override bool AddTemporaryGrasper(ref Data.Position<int> position)
    {
      if (this.Count >= 2)
      {
        if (this.RenderAlgorithm == Native.Drawing.RasterType.Knittingelement)
        {
          if (this.SizeOfDrawingElement.Width > 1 || this.SizeOfDrawingElement.Height > 1)
          {
            //// test for Type Knittingelement and SizeOfDrawingElement > 1x1
            int elementWidth = this.SizeOfDrawingElement.Width;
            int elementHeight = this.SizeOfDrawingElement.Height;
            Data.Position<int> tempOriginPos = this[this.Count - 2];
            Data.Position<int> tempNewPos = position;
            position.X = position.X - ((tempNewPos.X - tempOriginPos.X) % elementWidth);
            position.Y = position.Y - ((tempNewPos.Y - tempOriginPos.Y) % elementHeight);
          }
        }

        this.posBeforeCalculating = position;

        // Snaps for any type other than Free, so EvenWithRemainder and SteppingPreset previews are
        // snapped too, and a positive SnappingAngle snaps even Free lines.
        if (this.SnappingAngle > 0 || this.lineType != Native.Drawing.LineTypeKind.Free)
        {
          position = CalculateSnappingAnglePosition(
              this[this.Count - 2],
              position,
              this.snappingAngle,
              this.lineType,
              this.YFactor,
              this.SizeOfDrawingElement,
              this.SteppingPresetParameter ?? new SteppingPresetParam());
        }

        position = this.CalculatePositionWithParity(this[this.Count - 2], position);

        // Any non-Free type clears the restore flag for temporary graspers.
        if (this.lineType != Native.Drawing.LineTypeKind.Free)
        {
          this.doRestoreLine = false;
        }

        if (this.RenderAlgorithm == Native.Drawing.RasterType.OneTimesOne)
        {
          if (this.SizeOfDrawingElement.Height > 1 || this.SizeOfDrawingElement.Width > 1)
          {
            position = CalculatePositionForDrawingElementGreater1x1(this[this.Count - 2], position, this.SizeOfDrawingElement);
          }
        }
      }

      // A single line takes the temporary point only while Count is at most 2 and then reports
      // whether Count is still below 2; a multi-line always takes it and returns true.
      if (this.HasFixedNumberOfGraspers)
      {
        if (this.Count <= this.MaxGraspers)
        {
          this.AddTemporary(position);
        }

        return this.Count < this.MaxGraspers;
      }
      else
      {
        this.AddTemporary(position);
        return true;
      }
    }

    /// <summary>
    /// Determines whether this instance [can reset settings].
    /// </summary>
    /// <returns>
    /// 	<c>true</c> if this instance [can reset settings]; otherwise, <c>false</c>.
    /// </returns>
    public override bool CanResetSettings()
    {
      // True when any of the three settings differs from its default; Spaces is read through the
      // property, so under half gauge a stored value counts as 0.
      return this.ThicknessAdjustment != Native.Drawing.Adjustment.Centered
              || this.Dots != 1
              || this.Spaces != 0;
    }

    /// <summary>
    /// Moves the grasper.
    /// </summary>
    /// <param name="grasperIndex">Index of the grasper.</param>
    /// <param name="position">The position.</param>
    /// <param name="doSuppressChangeEvent">if set to <c>true</c> change event shall be suppressed.</param>
    /// <returns></returns>
    public override bool MoveGrasper(int grasperIndex, ref Data.Position<int> position, bool doSuppressChangeEvent)
    {
      if (this.Count >= 2)
      {
        // The reference is the previous grasper, or grasper 1 when grasper 0 is moved, so each end
        // of a two-point line is constrained relative to the other end.
        var referenceGrasperIndex = grasperIndex == 0 ? 1 : grasperIndex - 1;

        if (this.RenderAlgorithm == Native.Drawing.RasterType.Knittingelement)
        {
          if (this.SizeOfDrawingElement.Width > 1 || this.SizeOfDrawingElement.Height > 1)
          {
            ////// test for Type Knittingelement and SizeOfDrawingElement > 1x1
            int elementWidth = this.SizeOfDrawingElement.Width;
            int elementHeight = this.SizeOfDrawingElement.Height;
            Data.Position<int> tempOriginPos = this[referenceGrasperIndex];
            Data.Position<int> tempNewPos = position;
            position.X = position.X - ((tempNewPos.X - tempOriginPos.X) % elementWidth);
            position.Y = position.Y - ((tempNewPos.Y - tempOriginPos.Y) % elementHeight);
          }
        }

        this.posBeforeCalculating = position;

        var doCalculateSnappingAngle = this.lineType == Native.Drawing.LineTypeKind.FixedStepping || this.lineType == Native.Drawing.LineTypeKind.Fixed45;

        if (this.SnappingAngle > 0 | doCalculateSnappingAngle)
        {
          position = CalculateSnappingAnglePosition(
              this[referenceGrasperIndex],
              position,
              this.snappingAngle,
              this.lineType,
              this.YFactor,
              this.SizeOfDrawingElement,
              this.SteppingPresetParameter ?? new SteppingPresetParam());
        }

        position = this.CalculatePositionWithParity(this[referenceGrasperIndex], position);

        if (doCalculateSnappingAngle)
        {
          this.doRestoreLine = false;
        }

        if (this.RenderAlgorithm == Native.Drawing.RasterType.OneTimesOne)
        {
          if (this.SizeOfDrawingElement.Height > 1 || this.SizeOfDrawingElement.Width > 1)
          {
            position = CalculatePositionForDrawingElementGreater1x1(this[referenceGrasperIndex], position, this.SizeOfDrawingElement);
          }
        }
      }

      // The grasper is stored even with fewer than two graspers, where no constraint applies; the
      // change event is raised unless the caller suppresses it, and the method always returns
      // true.
      this[grasperIndex] = position;

      if (!doSuppressChangeEvent)
      {
        this.OnChanged(DrawingProperty.DrawingGraspers);
      }

      return true;
    }

    /// <summary>
    /// Calculates the position that the parity fits to the line.
    /// <remarks>
    /// If the parity not fit the parity is ignored. In this case the fixedPosition is the same than old fixedPosition.
    /// </remarks>
    /// </summary>
    /// <param name="fixedPosition">The fixed Position.</param>
    /// <param name="freePosition">The free Position.</param>
    /// <returns></returns>
    protected override Data.Position<int> CalculatePositionWithParity(Data.Position<int> fixedPosition, Data.Position<int> freePosition)
    {
      // Fixed types use the static parity routine, which reads posBeforeCalculating as set by the
      // caller; other types use the base rule.
      if (this.lineType == Native.Drawing.LineTypeKind.FixedStepping || this.lineType == Native.Drawing.LineTypeKind.Fixed45)
      {
        // The routine adjusts the local freePosition copy in place, and that copy is what is
        // returned.
        CalculatePositionWithParityFixed(ref fixedPosition, ref freePosition, this.ParityModeX, this.ParityModeY, this.posBeforeCalculating);
      }
      else
      {
        return base.CalculatePositionWithParity(fixedPosition, freePosition);
      }

      return freePosition;
    }

    /// <summary>
    /// Creates the spans with height.
    /// </summary>
    /// <param name="heightOfRasterElement">Height of raster element.</param>
    /// <param name="widthOfRasterElement">Width of raster element.</param>
    /// <param name="renderSpans">The render spans.</param>
    protected override void CreateSpansOnFullHeight(ushort heightOfRasterElement, ushort widthOfRasterElement, SpanRenderer renderSpans)
    {
      // Inclusive pixel width between the left and right grasper bounds, e.g. 3 to 14 gives 12.
      int graspersWidth = this.GraspersBoundingRight - this.GraspersBoundingLeft + 1;
      int dashLength = this.Spaces + this.Dots;
      // Elements per row: dots for each full dash period plus the dots of the partial period.
      // Width 12, Spaces 2, Dots 3: 12 / 5 * 3 = 6 plus Min(3, 12 % 5) = 2 gives 8. A zero period
      // counts 0.
      int countOfGrabbers = dashLength == 0 ? 0 : graspersWidth / dashLength * this.Dots;
      countOfGrabbers += dashLength == 0 ? 0 : Math.Min(this.Dots, graspersWidth % dashLength);
      // Draws the dashed row at each element-height step from 0 through the canvas height
      // inclusive, adding the per-row count each time; CountOfDrawingElements is added to, not
      // reset.
      for (int i = 0; i <= this.CanvasSize.Height; i += heightOfRasterElement)
      {
        var positionStart = new Data.Position<int>(this.GraspersBoundingLeft, i);
        var positionEnd = new Data.Position<int>(this.GraspersBoundingLeft + graspersWidth - 1, i);
        renderSpans.RenderDashedLine(positionStart, positionEnd, this.Spaces, this.Dots);
        this.CountOfDrawingElements += countOfGrabbers;
      }
    }

    /// <summary>
    /// Creates the spans with width.
    /// </summary>
    /// <param name="heightOfRasterElement">Height of raster element.</param>
    /// <param name="widthOfRasterElement">Width of raster element.</param>
    /// <param name="renderSpans">The render spans.</param>
    protected override void CreateSpansOnFullWidth(ushort heightOfRasterElement, ushort widthOfRasterElement, SpanRenderer renderSpans)
    {
      int i = 0;
      int j = 0;
      // Walks rows from the bottom to the top grasper bound, drawing Dots full-width rows and then
      // skipping Spaces rows; i counts drawn rows of the current dash, j skipped rows. Dots 2,
      // Spaces 1 gives draw, draw, skip, draw, draw, skip.
      for (int y = this.GraspersBoundingBottom; y <= this.GraspersBoundingTop; y += heightOfRasterElement)
      {
        if (i >= this.Dots)
        {
          // The row that ends the gap is drawn as the first row of the next dash, hence i = 1;
          // with Spaces 0 no row is skipped.
          if (j >= this.Spaces)
          {
            renderSpans.Render(0, y, this.CanvasSize.Width);
            // Each full-width row counts canvas width divided by element width, plus one,
            // elements.
            this.CountOfDrawingElements += (this.CanvasSize.Width / widthOfRasterElement) + 1;
            i = 1;
            j = 0;
          }
          else
          {
            j++;
          }
        }
        else
        {
          renderSpans.Render(0, y, this.CanvasSize.Width);
          this.CountOfDrawingElements += (this.CanvasSize.Width / widthOfRasterElement) + 1;
          i++;
        }
      }
    }
    /// <summary>
    /// Rounds the offset of position from originPosition to whole elements on one axis only: the Y
    /// offset when the line is vertical or steeper than the element's height-to-width ratio,
    /// otherwise the X offset. The other axis is kept, and an element smaller than 2 on both axes
    /// returns the position unchanged.
    /// </summary>
    internal static Data.Position<int> CalculatePositionForDrawingElementGreater1x1(Data.Position<int> originPosition, Data.Position<int> position, Data.Dimension<int> dmSize)
    {
      if (dmSize.Height < 2 && dmSize.Width < 2)
      {
        return position;
      }

      int yDiff = position.Y - originPosition.Y;
      int xDiff = position.X - originPosition.X;

      // A zero X offset takes the vertical branch before this quotient matters.
      double diffQuotient = xDiff.Equals(0) ? 1 : Math.Abs((double)yDiff) / Math.Abs((double)xDiff);
      double rasterElementQuotient = (double)dmSize.Height / (double)dmSize.Width;

      // With a 4x4 element, offset (2, 7) has quotient 3.5 > 1, so Y is rounded; offset (7, 2)
      // rounds X.
      if (xDiff == 0 || (xDiff != 0 && diffQuotient > rasterElementQuotient))
      {
        if (dmSize.Height > 1)
        {
          // A remainder below half an element rounds toward the origin, otherwise up to the next
          // multiple: height 4 turns 5 into 4 and 7 into 8. A negative offset has a negative
          // remainder, always below the half, so -7 becomes -4.
          if ((yDiff % dmSize.Height) < (dmSize.Height / 2))
          {
            yDiff -= yDiff % dmSize.Height;
          }
          else
          {
            yDiff += (dmSize.Height - (yDiff % dmSize.Height));
          }
        }
      }
      else
      {
        // Same rounding on X with the element width.
        if (dmSize.Width > 1)
        {
          if ((xDiff % dmSize.Width) < (dmSize.Width / 2))
          {
            xDiff -= xDiff % dmSize.Width;
          }
          else
          {
            xDiff += (dmSize.Width - (xDiff % dmSize.Width));
          }
        }
      }

      position.X = originPosition.X + xDiff;
      position.Y = originPosition.Y + yDiff;
      return position;
    }
    /// <summary>
    /// Applies even-only parity on a fixed-type line by moving the free end one pixel on the parity
    /// axis and step pixels on the other, so the stepping ratio stays whole. Signs point from the
    /// free end toward the fixed end; when an axis has no extent the raw pointer
    /// posBeforeCalculating picks the side.
    /// </summary>
    internal static void CalculatePositionWithParityFixed(ref Data.Position<int> fixedPosition, ref Data.Position<int> freePosition, Parity parityModeX, Parity parityModeY, Data.Position<int> posBeforeCalculating)
    {
      int signX = fixedPosition.X - freePosition.X > 0 ? 1 : -1;
      int signY = fixedPosition.Y - freePosition.Y > 0 ? 1 : -1;

      // Inclusive pixel counts per axis; step is the longer count divided by the shorter, or 0
      // when the shorter count is 1. From (0,0) to (8,2): dx 9, dy 3, step 3.
      int dx = Math.Abs(fixedPosition.X - freePosition.X) + 1;
      int dy = Math.Abs(fixedPosition.Y - freePosition.Y) + 1;

      int step;

      if (dx < dy)
      {
        step = dx > 1 ? dy / dx : 0;
      }
      else
      {
        step = dy > 1 ? dx / dy : 0;
      }

      // A horizontal line has no Y direction, so the pointer's side of the fixed point sets signY;
      // the X case below works the same way.
      if (fixedPosition.Y - freePosition.Y == 0)
      {
        if (fixedPosition.Y - posBeforeCalculating.Y < 0)
        {
          signY = -1;
        }
        else
        {
          signY = 1;
        }
      }

      if (fixedPosition.X - freePosition.X == 0)
      {
        if (fixedPosition.X - posBeforeCalculating.X < 0)
        {
          signX = -1;
        }
        else
        {
          signX = 1;
        }
      }

      // diff is ±1 when the inclusive X count is odd and 0 when it is even, since C# % keeps the
      // sign of the left side. Fixed X 0, free X 4 gives diff -1 and X 3; free X -4 gives diff 1
      // and X -5; both counts become even.
      if (parityModeX == Parity.OnlyEven)
      {
        int diff = (fixedPosition.X - freePosition.X + 1) % 2;
        freePosition.Y -= signY * step * diff;
        freePosition.X -= signX * diff;
      }

      // Same on Y, moving X by step pixels.
      if (parityModeY == Parity.OnlyEven)
      {
        int diff = (fixedPosition.Y - freePosition.Y + 1) % 2;
        freePosition.X -= signX * step * diff;
        freePosition.Y -= signY * diff;
      }
    }

    /// <summary>
    /// Returns calcPosition constrained relative to originPosition. It works on absolute offsets
    /// and restores signs at the end, measures the angle from inclusive pixel counts with Y divided
    /// by yFactor, then by line type picks a fixed-stepping run from the table, snaps to 0, 45 or
    /// 90 degrees, rounds to stepping-preset multiples, or snaps to the nearest multiple of
    /// snapAngle keeping the length.
    /// </summary>
    internal static Data.Position<int> CalculateSnappingAnglePosition(
        Data.Position<int> originPosition,
        Data.Position<int> calcPosition,
        int snapAngle,
        Native.Drawing.LineTypeKind lineType,
        double yFactor,
        Data.Dimension<int> sizeOfDrawingElement,
        SteppingPresetParam steppingPresetParameter = null)
    {
      Data.Position<int> shiftPosition = calcPosition;
      // Free and EvenWithRemainder lines with no snap angle are returned unchanged.
      if (snapAngle == 0 && (lineType == Native.Drawing.LineTypeKind.Free || lineType == Native.Drawing.LineTypeKind.EvenWithRemainder))
      {
        return shiftPosition; // if we have no snapping angle and free line
      }

      // FixedStepping with elements larger than 1x1 is also left unchanged here.
      if (lineType == Native.Drawing.LineTypeKind.FixedStepping)
      {
        if (sizeOfDrawingElement.Height > 1 || sizeOfDrawingElement.Width > 1)
        {
          return shiftPosition;
        }
      }

      ////first layer: getting absolute x/y distance
      int targetDifferenceX = calcPosition.X - originPosition.X;
      int targetDifferenceY = calcPosition.Y - originPosition.Y;

      // A sign of 0 on an axis with no offset keeps that axis at the origin.
      int signX = targetDifferenceX < 0 ? -1 : (targetDifferenceX > 0) ? 1 : 0;
      int signY = targetDifferenceY < 0 ? -1 : (targetDifferenceY > 0) ? 1 : 0;

      if (targetDifferenceX < 0)
      {
        targetDifferenceX = -targetDifferenceX;
      }

      if (targetDifferenceY < 0)
      {
        targetDifferenceY = -targetDifferenceY;
      }

      // The +1 terms count pixels inclusively, so (0,0) to (9,2) measures atan(3 / 10) = 16.70
      // degrees; yFactor scales Y before the angle is taken.
      double angleOfDelta = Math.Atan((targetDifferenceY + 1) / yFactor / (targetDifferenceX + 1));

      double angleOfDeltaInDegree = angleOfDelta * 360 / (2 * Math.PI);

      bool doSnapBetweenTwoPosition = lineType == Native.Drawing.LineTypeKind.FixedStepping || lineType == Native.Drawing.LineTypeKind.Fixed45;
      // Fixed types compare the raw angle with bands; other types add half the snap angle so the
      // truncation below rounds to the nearest multiple.
      double angleSector = angleOfDeltaInDegree + ((doSnapBetweenTwoPosition ? 0f : snapAngle) / 2f);

      // Truncating angleSector / snapAngle picks the multiple: snap 15 with angle 24.44 gives
      // sector 31.94, 2 whole steps, so 30 degrees.
      double snapToAngleInRadians = (snapAngle * (int)(angleSector / snapAngle) * 2 * Math.PI) / 360;
      // deltaXWithSnapping holds the vertical offset and deltaYWithSnapping the horizontal one, as
      // applied at the end; starting from the input offsets means any case that sets nothing
      // returns calcPosition.
      int deltaXWithSnapping = targetDifferenceY;
      int deltaYWithSnapping = targetDifferenceX;

      if (lineType == Native.Drawing.LineTypeKind.FixedStepping)
      {
        if (sizeOfDrawingElement.Height == 1 && sizeOfDrawingElement.Width == 1)
        {
          //// second layer: determine fixed-stepping with as int
          for (int count = 0; count < FixedLineStepInfos.Count; count++)
          {
            // The first entry whose band holds the angle wins; if none does, e.g. below the
            // 500-pixel band, the offsets stay as given.
            var stepInfo = FixedLineStepInfos[count];

            // Shallow angles fit whole runs of StepX pixels along X, one row per run.
            if (angleSector <= 45)
            {
              double ruleMin = stepInfo.AngleRangeDegreeMin;
              double ruleMax = stepInfo.AngleRangeDegreeMax;

              if (angleSector >= ruleMin && angleSector < ruleMax)
              {
                if (stepInfo.StepX == 0)
                {
                  break;
                }

                // xt is the number of whole runs in the inclusive X count, dropping a partial run.
                // From (0,0) to (9,2) the band 16.23 to 22.5 gives StepX 3: xt = 10 / 3 = 3, X
                // offset 3 * 3 - 1 = 8, Y offset 2, ending at (8,2).
                int xt = (targetDifferenceX + 1) / stepInfo.StepX;
                deltaYWithSnapping = (xt) * stepInfo.StepX - 1;
                deltaXWithSnapping = xt - 1;

                break;
              }
            }
            else if (angleSector <= 90)
            {
              double ruleMin = stepInfo.AngleRangeDegreeMin;
              double ruleMax = stepInfo.AngleRangeDegreeMax;

              if (angleSector >= ruleMin && angleSector < ruleMax)
              {
                if (stepInfo.StepY == 0)
                {
                  break;
                }

                // Steep angles mirror this with whole runs of StepY rows per column: offset (2,9)
                // at 73.3 degrees falls in the band 67.5 to 73.77 with StepY 3 and ends at (2,8).
                int xt = (targetDifferenceY + 1) / stepInfo.StepY;
                deltaXWithSnapping = (xt) * stepInfo.StepY - 1;
                deltaYWithSnapping = xt - 1;
                break;
              }
            }
          }
        }
      }
      else if (lineType == Native.Drawing.LineTypeKind.Fixed45)
      {
        // Below 22.5 degrees or with no Y offset the line turns horizontal, at 67.5 or more or
        // with no X offset vertical, otherwise diagonal with the vertical offset copied from the
        // horizontal, e.g. (10,7) at 36 degrees becomes (10,10).
        if (angleSector < 22.5 || targetDifferenceY.Equals(0))
        {
          deltaXWithSnapping = 0;
        }
        else if (angleSector >= 67.5 || targetDifferenceX.Equals(0))
        {
          deltaYWithSnapping = 0;
        }
        else if (angleSector >= 22.5 && angleSector < 67.5)
        {
          deltaXWithSnapping = deltaYWithSnapping;
        }
      }
      else if (lineType == Native.Drawing.LineTypeKind.SteppingPreset && steppingPresetParameter != null)
      {
        // Each offset is rounded up to a multiple of its step: element width or height for
        // VariableOdd, twice that for VariableEven, preset value times size for Fixed. Rounding up
        // uses (d / s + 1) * s, e.g. 5 with step 2 becomes 6.
        if (steppingPresetParameter.SteppingPresetKindX == Native.Drawing.SteppingPresetKind.VariableOdd)
        {
          int tempStepX = steppingPresetParameter.SizeOfDrawingElement.Width;
          if (deltaYWithSnapping % tempStepX != 0)
          {
            deltaYWithSnapping = ((deltaYWithSnapping / tempStepX) + 1) * tempStepX;
          }

          if (steppingPresetParameter.SteppingPresetKindY == Native.Drawing.SteppingPresetKind.VariableOdd)
          {
            int tempStepY = steppingPresetParameter.SizeOfDrawingElement.Height;
            if (deltaXWithSnapping % tempStepY != 0)
            {
              deltaXWithSnapping = ((deltaXWithSnapping / tempStepY) + 1) * tempStepY;
            }
          }
          else if (steppingPresetParameter.SteppingPresetKindY == Native.Drawing.SteppingPresetKind.VariableEven)
          {
            int tempStepY = steppingPresetParameter.SizeOfDrawingElement.Height * 2;
            if (deltaXWithSnapping % tempStepY != 0)
            {
              deltaXWithSnapping = ((deltaXWithSnapping / tempStepY) + 1) * tempStepY;
            }
          }
          else if (steppingPresetParameter.SteppingPresetKindY == Native.Drawing.SteppingPresetKind.Fixed)
          {
            // A Fixed Y step counts how many steps the rounded vertical offset covers and makes
            // the horizontal offset at least that many X steps.
            int tempStepY = steppingPresetParameter.SteppingPresetValueY * steppingPresetParameter.SizeOfDrawingElement.Height;
            if (tempStepY != 0)
            {
              int countSteps = deltaXWithSnapping / tempStepY;
              if (deltaXWithSnapping % tempStepY != 0)
              {
                deltaXWithSnapping = (countSteps + 1) * tempStepY;
                countSteps = deltaXWithSnapping / tempStepY;
              }

              // X step 1, Y step 2, vertical 5: rounded to 6, 3 steps, so the horizontal offset is
              // at least 3.
              deltaYWithSnapping = Math.Max(deltaYWithSnapping, countSteps * tempStepX);
            }
          }
        }
        else if (steppingPresetParameter.SteppingPresetKindX == Native.Drawing.SteppingPresetKind.VariableEven)
        {
          int tempStepX = steppingPresetParameter.SizeOfDrawingElement.Width * 2;
          if (deltaYWithSnapping % tempStepX != 0)
          {
            deltaYWithSnapping = ((deltaYWithSnapping / tempStepX) + 1) * tempStepX;
          }

          if (steppingPresetParameter.SteppingPresetKindY == Native.Drawing.SteppingPresetKind.VariableOdd)
          {
            int tempStepY = steppingPresetParameter.SizeOfDrawingElement.Height;
            if (deltaXWithSnapping % tempStepY != 0)
            {
              deltaXWithSnapping = ((deltaXWithSnapping / tempStepY) + 1) * tempStepY;
            }
          }
          else if (steppingPresetParameter.SteppingPresetKindY == Native.Drawing.SteppingPresetKind.VariableEven)
          {
            int tempStepY = steppingPresetParameter.SizeOfDrawingElement.Height * 2;
            if (deltaXWithSnapping % tempStepY != 0)
            {
              deltaXWithSnapping = ((deltaXWithSnapping / tempStepY) + 1) * tempStepY;
            }
          }
          else if (steppingPresetParameter.SteppingPresetKindY == Native.Drawing.SteppingPresetKind.Fixed)
          {
            int tempStepY = steppingPresetParameter.SteppingPresetValueY * steppingPresetParameter.SizeOfDrawingElement.Height;
            if (tempStepY != 0)
            {
              int countSteps = deltaXWithSnapping / tempStepY;
              if (deltaXWithSnapping % tempStepY != 0)
              {
                deltaXWithSnapping = (countSteps + 1) * tempStepY;
                countSteps = deltaXWithSnapping / tempStepY;
              }

              deltaYWithSnapping = Math.Max(deltaYWithSnapping, countSteps * tempStepX);
            }
          }
        }
        else if (steppingPresetParameter.SteppingPresetKindX == Native.Drawing.SteppingPresetKind.Fixed)
        {
          // A Fixed X step drives the line: the horizontal offset is rounded up to whole steps and
          // countSteps sets the vertical offset from it. A zero X step leaves both offsets
          // unchanged.
          int tempStepX = steppingPresetParameter.SteppingPresetValueX * steppingPresetParameter.SizeOfDrawingElement.Width;
          if (tempStepX != 0)
          {
            int countSteps = deltaYWithSnapping / tempStepX;
            if (deltaYWithSnapping % tempStepX != 0)
            {
              deltaYWithSnapping = (countSteps + 1) * tempStepX;
              countSteps = deltaYWithSnapping / tempStepX;
            }

            if (steppingPresetParameter.SteppingPresetKindY == Native.Drawing.SteppingPresetKind.VariableOdd)
            {
              int tempStepY = steppingPresetParameter.SizeOfDrawingElement.Height;
              // VariableOdd Y is not rounded here, only raised to at least countSteps element
              // heights.
              deltaXWithSnapping = Math.Max(countSteps * tempStepY, deltaXWithSnapping);
            }
            else if (steppingPresetParameter.SteppingPresetKindY == Native.Drawing.SteppingPresetKind.VariableEven)
            {
              int tempStepY = steppingPresetParameter.SizeOfDrawingElement.Height * 2;
              if (deltaXWithSnapping % tempStepY != 0)
              {
                deltaXWithSnapping = ((deltaXWithSnapping / tempStepY) + 1) * tempStepY;
              }

              deltaXWithSnapping = Math.Max(countSteps * tempStepY, deltaXWithSnapping);
            }
            else if (steppingPresetParameter.SteppingPresetKindY == Native.Drawing.SteppingPresetKind.Fixed)
            {
              int tempStepY = steppingPresetParameter.SteppingPresetValueY * steppingPresetParameter.SizeOfDrawingElement.Height;
              // Fixed on both axes ties the offsets exactly: X step 2, Y step 1, horizontal 7
              // rounds to 8, 4 steps, vertical 4.
              deltaXWithSnapping = countSteps * tempStepY;
            }
          }
        }
      }
      else
      {
        // The remaining types snap by angle while keeping the offset's length; an angle already on
        // the multiple keeps the offset.
        if (!angleOfDelta.Equals(snapToAngleInRadians))
        {
          // Length is measured with Y divided by yFactor and without the +1 terms used for the
          // angle.
          double hypotenuse = Math.Sqrt((targetDifferenceY * targetDifferenceY) / (yFactor * yFactor) + targetDifferenceX * targetDifferenceX);
          // A snapped 90 or 270 degrees keeps only the vertical offset, 0 or 180 only the
          // horizontal one, so the other axis is exactly 0.
          if (snapToAngleInRadians.Equals(Math.PI / 2) || snapToAngleInRadians.Equals((3 * Math.PI) / 2))
          {
            deltaXWithSnapping = targetDifferenceY;
            deltaYWithSnapping = 0;
          }
          else if (snapToAngleInRadians.Equals(0) || snapToAngleInRadians.Equals(Math.PI))
          {
            deltaXWithSnapping = 0;
            deltaYWithSnapping = targetDifferenceX;
          }
          else
          {
            // Otherwise the length is projected and truncated: offset (10,4), snap 15 gives 30
            // degrees and length 10.77, so (9,5) with yFactor 1.
            deltaYWithSnapping = (int)(Math.Cos(snapToAngleInRadians) * hypotenuse);
            deltaXWithSnapping = (int)(Math.Sin(snapToAngleInRadians) * hypotenuse * yFactor);
          }
        }
      }

      // Signs restore the quadrant, the vertical offset going on Y and the horizontal one on X.
      shiftPosition.Y = originPosition.Y + (deltaXWithSnapping * signY);
      shiftPosition.X = originPosition.X + (deltaYWithSnapping * signX);

      return shiftPosition;
    }

    /// <summary>
    /// Overload with yFactor 1, a 1x1 element and no stepping preset.
    /// </summary>
    internal static Data.Position<int> CalculateSnappingAnglePosition(
        Data.Position<int> originPosition,
        Data.Position<int> calcPosition,
        int snapAngle,
        Native.Drawing.LineTypeKind lineType)
    {
      return CalculateSnappingAnglePosition(
          originPosition,
          calcPosition,
          snapAngle,
          lineType,
          1.0,
          new Data.Dimension<int>(1, 1));
    }

    /// <summary>
    /// Free line snapped by angle only, with the given yFactor and a 1x1 element.
    /// </summary>
    internal static Data.Position<int> CalculateSnappingAnglePosition(
        Data.Position<int> originPosition,
        Data.Position<int> calcPosition,
        int snapAngle,
        double yFactor)
    {
      return CalculateSnappingAnglePosition(
          originPosition,
          calcPosition,
          snapAngle,
          Native.Drawing.LineTypeKind.Free,
          yFactor,
          new Data.Dimension<int>(1, 1));
    }

    /// <summary>
    /// Free line snapped by angle with yFactor 1 and a 1x1 element.
    /// </summary>
    internal static Data.Position<int> CalculateSnappingAnglePosition(
        Data.Position<int> originPosition,
        Data.Position<int> calcPosition,
        int snapAngle)
    {
      return CalculateSnappingAnglePosition(
          originPosition,
          calcPosition,
          snapAngle,
          Native.Drawing.LineTypeKind.Free);
    }

    /// <summary>
    /// Sets the three values CanResetSettings compares against; Dots and Spaces raise change events
    /// only if they differ.
    /// </summary>
    internal override void LoadDefaultSettings()
    {
      this.ThicknessAdjustment = Native.Drawing.Adjustment.Centered;
      this.Dots = 1;
      this.Spaces = 0;
    }
  }
}
