using Phx.Components.Data;
using Phx.Components.Data.Filters;
using System.Collections;
using System.Runtime.InteropServices;

namespace Phx.Components.Native.Drawing;

/// <summary>
/// Manual fill with one grasper; the drawing element areas and insert points are supplied from
/// outside.
/// </summary>
public class Drawing2FillingManual : Drawing2, IDrawing2FillingManual
{

	#region --- members ---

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

	public virtual BitArray[]? FillingArea
	{
		get { return fillingArea; }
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

	/// <summary>
	/// This tool has no options, so there is nothing to reset, and CanResetDefaultOptions is always
	/// false.
	/// </summary>
	public override void ResetOptions()
	{
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool CanResetDefaultOptions()
	{
		return false;
	}

	/// <summary>
	/// Null is accepted. Each setter recalculates the hit points straight away, so setting both
	/// means two calculations.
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

	#endregion

}
