/*
 * Implements the manual filling tool with one grasper. Hit points come either from explicitly
 * given drawing-element positions or, when no positions are given, from a per-row bit mask. Each
 * setter for the mask or for a position list stores its input and calls
 * TriggerCalculationOfHitPoints, so the next hit-point calculation sees it. The tool has no
 * options to reset.
 */
using System;
using Phx.Components.Data;
using Phx.Components.Data.Filters;
using System.Collections;
using System.Runtime.InteropServices;

namespace Phx.Components.Native.Drawing;

public class Drawing2FillingManual : Drawing2, IDrawing2FillingManual
{

	#region --- members ---

	/// <summary>
	/// fillingAreaMaxX and fillingAreaMaxY hold the mask's width and row count. The FillingArea
	/// setter recomputes them, and they are passed to the helper together as the mask size.
	/// </summary>
	private BitArray[]? fillingArea = null;
	private Position<int>[]? drawingElementAreas = null;
	private Position<int>[]? drawingElementInsertPositions = null;
	private int fillingAreaMaxX = 0;
	private int fillingAreaMaxY = 0;
	private bool isDrawingWithSelection = false;

	#endregion

	#region --- constructors ---

	public Drawing2FillingManual()
		: base(DrawingToolKind.FillingManual)
	{
	}

	#endregion

	#region --- properties ---

	/// <summary>
	/// One BitArray per row; the mask is as wide as its widest row.
	/// </summary>
	public virtual BitArray[]? FillingArea
	{
		get { return fillingArea; }
		set
		{
			fillingArea = value;
			// A null mask gives a 0 by 0 size, and null rows are skipped when finding the width.
			// Example: rows of length 5, null and 8 give MaxY 3 and MaxX 8.
			fillingAreaMaxY = (value != null) ? value.Length : 0;
			fillingAreaMaxX = 0;
			for (int rowIndex = 0; rowIndex < fillingAreaMaxY; rowIndex++)
			{
				if (value[rowIndex] != null && value[rowIndex].Length > fillingAreaMaxX)
				{
					fillingAreaMaxX = value[rowIndex].Length;
				}
			}

			TriggerCalculationOfHitPoints();
		}
	}

	public virtual bool IsDrawingWithSelection
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get { return isDrawingWithSelection; }
		[param: MarshalAs(UnmanagedType.U1)]
		set { isDrawingWithSelection = value; }
	}

	public override int MaxGraspers
	{
		get { return 1; }
	}

	public override bool HasFixedNumberOfGraspers
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get { return true; }
	}

	#endregion

	#region --- functions ---

	public override void ResetOptions()
	{
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool CanResetDefaultOptions()
	{
		return false;
	}

	/// <summary>
	/// Passing null clears this list. When both lists are null, the calculation falls back to the
	/// mask.
	/// </summary>
	public virtual void SetDrawingElementsAreas(Position<int>[]? dePositions)
	{
		this.drawingElementAreas = dePositions;

		TriggerCalculationOfHitPoints();
	}

	public virtual void SetDrawingElementsInsertPoints(Position<int>[]? dePositions)
	{
		this.drawingElementInsertPositions = dePositions;

		TriggerCalculationOfHitPoints();
	}

	/// <summary>
	/// A drawing element is placed at each given area and insert point. Without them the mask is
	/// filled from the grasper.
	/// </summary>
	protected override unsafe void CalculateHitPointsAlgorithm()
	{
		CHitPointMatrix* hitPoints = this.cloudOfPoints.HitPoints;

		// This branch is taken if either list is non-null, even an empty one, and the mask is then
		// ignored. A null list is walked as an empty array.
		if (this.drawingElementAreas != null || this.drawingElementInsertPositions != null)
		{
			foreach (Position<int> dePosition in this.drawingElementAreas ?? Array.Empty<Position<int>>())
			{
				// Areas and insert points are marked the same way, each with this.ade as the
				// element extent.
				HitPointMatrixHelper.SetDrawingElementAreaInMatrix(hitPoints, dePosition, this.ade);
			}
			foreach (Position<int> dePosition in this.drawingElementInsertPositions ?? Array.Empty<Position<int>>())
			{
				HitPointMatrixHelper.SetDrawingElementAreaInMatrix(hitPoints, dePosition, this.ade);
			}
		}
		else if (this.fillingArea != null && this.graspers.Count > 0)
		{
			Dimension<int> fillingAreaSize = new Dimension<int>(this.fillingAreaMaxX, this.fillingAreaMaxY);

			// Offset 0 is passed in the position where the selection tool passes its horizontal
			// state offset.
			HitPointMatrixHelper.CalculateDrawingElementHitpointsForFillingArea(hitPoints, this.ade,
				0, this.fillingArea, fillingAreaSize, this.edgingMode, this.graspers[0]);
		}

		// GC.KeepAlive keeps this object reachable until the work with the native matrix pointer
		// above has finished.
		GC.KeepAlive(this);
	}

	#endregion

}
