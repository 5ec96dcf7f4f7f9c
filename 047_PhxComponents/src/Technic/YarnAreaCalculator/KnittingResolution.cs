using System;
using System.Collections.Generic;

namespace Phx.Components.Technic.YarnAreaCalculator
{
  /// <summary>
  /// This class covers the complete pattern of a stitch form from left to right
  /// and top to bottom. For each row it provides the intersections with the patterns.
  /// </summary>
  public class KnittingResolution
  {
    /// <summary>
    /// The expanded stitch form color of the knitting resolution
    /// </summary>
    public int Color;

    /// <summary>
    /// The number of columns
    /// </summary>
    private int numCols;

    /// <summary>
    /// The stored rows
    /// </summary>
    private KnittingRow[] rows;

    /// <summary>
    /// Array to map global row indizes into region indizes.
    /// </summary>
    private int[] regionOfRow;

    /// <summary>
    /// The index of the first row of a region.
    /// </summary>
    private int[] baseRowOfRegion;

    /// <summary>
    /// The rows for a single pattern under analysis
    /// </summary>
    private SpansOfSinglePattern[] yarnSegmentRows;

    /// <summary>
    /// The number of rows in all
    /// </summary>
    private int numRows;

    /// <summary>
    /// Initializes a new instance of the <see cref="KnittingResolution" /> class.
    /// </summary>
    /// <param name="numCols">The number cols.</param>
    /// <param name="yarnSegs">The linked yarn segments for a stock pattern.</param>
    /// <param name="color">The expanded stitch color to deal with</param>
    /// <param name="yarnSegmentRows">The rows for a single pattern under analysis.
    /// A region without rows has the value null.</param>
    internal KnittingResolution(int numCols, int color, List<LinkedYarnSegmentSpan> yarnSegs, SpansOfSinglePattern[] yarnSegmentRows)
    {
      this.numCols = numCols;
      this.Color = color;
      this.yarnSegmentRows = yarnSegmentRows;
      // One slot more than regions: entry i+1 is the running row total after region i, so region i
      // owns global rows baseRowOfRegion[i] up to baseRowOfRegion[i+1] minus one. For regions with
      // 3 rows, null and 2 rows this gives [0, 3, 3, 5].
      this.baseRowOfRegion = new int[this.yarnSegmentRows.Length + 1];
      for (int i = 0; i < yarnSegmentRows.Length; i++)
      {
        SpansOfSinglePattern spans = yarnSegmentRows[i];
        if (spans != null)
        {
          this.numRows += spans.Length;
        }
        this.baseRowOfRegion[i + 1] = this.numRows;
      }
      this.regionOfRow = new int[this.numRows];
      for (int i = 0; i < yarnSegmentRows.Length; i++)
      {
        // A null region has equal start and end bases, so no global row maps to it.
        for (int j = baseRowOfRegion[i]; j < baseRowOfRegion[i + 1]; j++)
        {
          this.regionOfRow[j] = i;
        }
      }
      this.rows = new KnittingRow[this.numRows];
      for (int j = 0; j < this.numRows; j++)
      {
        this.rows[j] = new KnittingRow();
      }

      int tmpSpanIndex = 0;
      foreach (LinkedYarnSegmentSpan y in yarnSegs)
      {
        // Span indices follow the order of yarnSegs, starting at 0.
        y.yarnAreaCalculationParameters.s = new KnittingSpan(tmpSpanIndex, y);
        tmpSpanIndex++;
        int rowBase = baseRowOfRegion[y.yarnAreaCalculationParameters.RegionIndex];
        // RowNumber counts within its region, so the region's base row turns it into a global row
        // index. It must lie below that region's row count.
        this.rows[y.RowNumber + rowBase].Spans.Add(y.yarnAreaCalculationParameters.s);
      }
    }

    /// <summary>
    /// Gets a knitting row.
    /// </summary>
    /// <param name="r">The row index.</param>
    /// <returns>The knitting row.</returns>
    internal KnittingRow GetRow(int r)
    {
      if (r >= this.rows.Length)
      {
        throw new System.ArgumentException();
      }
      if (r < 0)
      {
        throw new System.ArgumentException();
      }
      return rows[r];
    }

    /// <summary>
    /// Gets the number of rows.
    /// </summary>
    /// <value>The number of rows.</value>
    internal int NumRows { get { return this.rows.Length; } }

    /// <summary>
    /// The left and right border of a row.
    /// </summary>
    /// <param name="r">The row index.</param>
    /// <param name="leftTimes2">A reference to the left border in columns times 2.</param>
    /// <param name="rightTimes2">A reference to the right border pixel center in columns times 2.</param>
    internal void GetRowborders(int r, out int leftTimes2, out int rightTimes2)
    {
      leftTimes2 = 0;
      // Without spans the row covers the full width. The right border is the center of the last
      // column, e.g. 10 columns give 19.
      rightTimes2 = 2 * this.numCols - 1;

      if (r >= this.rows.Length)
      {
        throw new System.ArgumentException();
      }
      if (r < 0)
      {
        throw new System.ArgumentException();
      }

      int rowNumber = this.regionOfRow[r];

      int baseRow = this.baseRowOfRegion[rowNumber];
      // The row index passed on is local to the region.
      FormSpanRow spans = this.yarnSegmentRows[rowNumber].FormRow(r - baseRow);

      if (spans.Length == 0)
      {
        leftTimes2 = 0;
        rightTimes2 = 2 * this.numCols - 1;
      }
      else
      {
        leftTimes2 = spans[0].LeftColTimes2;
        rightTimes2 = spans[spans.Length - 1].RightColTimes2;
      }
    }

    /// <summary>
    /// Gets the maximum part number in all patterns.
    /// </summary>
    /// <returns>The maximum part number in all patterns.</returns>
    internal int GetMaxPartNumber()
    {
      // Stays 0 when every region is null.
      int num = 0;
      foreach (SpansOfSinglePattern yt in this.yarnSegmentRows)
      {
        if (yt != null)
        {
          num = Math.Max(num, yt.MaxPartNumber);
        }
      }
      return num;
    }

    /// <summary>
    /// The left and right border of a row for every pattern.
    /// </summary>
    /// <param name="r">The row index.</param>
    /// <param name="leftTimes2">A reference to the left border in columns times 2.</param>
    /// <param name="rightTimes2">A reference to the right border pixel center in columns times 2.</param>
    internal void GetRowbordersMultipart(int r, int[] leftTimes2, int[] rightTimes2)
    {
      // Max and min mark a part with no span in this row, which the check after the loop detects
      // as left greater than right. Both arrays are indexed by part number, so they need more
      // entries than the largest part number.
      for (int i = 0; i < leftTimes2.Length; i++)
      {
        leftTimes2[i] = int.MaxValue;
        rightTimes2[i] = int.MinValue;
      }

      if (r >= this.rows.Length)
      {
        throw new System.ArgumentException();
      }
      if (r < 0)
      {
        throw new System.ArgumentException();
      }

      int rowNumber = this.regionOfRow[r];

      int baseRow = this.baseRowOfRegion[rowNumber];
      FormSpanRow spans = this.yarnSegmentRows[rowNumber].FormRow(r - baseRow);

      foreach (FormSpan span in spans)
      {
        int partNum = span.PartNumber;
        // Part numbers below 1 take no part in the per-part borders. Index 0, like any part
        // without a span here, gets the whole-row border.
        if (partNum >= 1)
        {
          leftTimes2[partNum] = Math.Min(leftTimes2[partNum], span.LeftColTimes2);
          rightTimes2[partNum] = Math.Max(rightTimes2[partNum], span.RightColTimes2);
        }
      }
      for (int i = 0; i < leftTimes2.Length; i++)
      {
        if (leftTimes2[i] > rightTimes2[i])
        {
          // A part with no span in this row falls back to the border of the whole row, as in
          // GetRowborders.
          if (spans.Length == 0)
          {
            leftTimes2[i] = 0;
            rightTimes2[i] = 2 * this.numCols - 1;
          }
          else
          {
            leftTimes2[i] = spans[0].LeftColTimes2;
            rightTimes2[i] = spans[spans.Length - 1].RightColTimes2;
          }
        }
      }
    }

    /// <summary>
    /// Find yarn areas.
    /// </summary>
    /// <param name="yarnAreas">Put result here.</param>
    /// <param name="graph">Put underlying graph here.</param>
    /// <param name="flowOk">Put boolean telling if flow fully rerouted here.</param>
    internal void FindYarnAreasCSharpAndCPP(out YarnAreaDescriptor[] yarnAreas, out KnittingResolutionGraph graph, out bool flowOk)
    {
      graph = new KnittingResolutionGraph(this);
      graph.CreateGraphFromLinkedSpans(this.numRows);
      graph.SolveMinCostFlowCSharp();
      graph.SolveMinCostFlowCPP();

      // Flow values are copied only after both solvers have run, and the condensed graph is built
      // from them.
      graph.CopyFlowValues();
      graph.BuildCondensedGraph();
      graph.FindYarnAreasFromCondensedGraph(out yarnAreas, out flowOk);
    }

    /// <summary>
    /// The index is passed by ref and goes up by one per area, so further calls go on with the next
    /// free number.
    /// </summary>
    internal static void WriteYarnAreaIndexToYarnAreasAndSpanColors(ref ushort yarnAreaIndex, YarnAreaDescriptor[] yarnAreas, int colorToWrite)
    {
      foreach (YarnAreaDescriptor yad in yarnAreas)
      {
        yad.YarnAreaIndex = yarnAreaIndex;
        foreach (LinkedYarnSegmentSpan lys in yad.Spans)
        {
          foreach (LinkedYarnSegmentSpan.PerColorData dataPerColor in lys.dataPerColor)
          {
            // Only the color index without subcolor is compared, so every subcolor of the color
            // gets the area index.
            if (dataPerColor.ExpandedColor.Color.ColorIndexWithoutSubcolor == colorToWrite)
            {
              dataPerColor.YAIndex = yarnAreaIndex;
            }
          }
          // The original span gets the same index as the linked span.
          foreach (LinkedYarnSegmentSpan.PerColorData dataPerColor in lys.originalSpan.dataPerColor)
          {
            if (dataPerColor.ExpandedColor.Color.ColorIndexWithoutSubcolor == colorToWrite)
            {
              dataPerColor.YAIndex = yarnAreaIndex;
            }
          }
        }
        yarnAreaIndex++;
      }
    }
  }
}
