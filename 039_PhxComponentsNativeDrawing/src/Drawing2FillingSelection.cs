/*
 * Implements the selection-filling tool with one grasper. CalculateHitPointsAlgorithm hands the
 * filling mask, its size, the horizontal state offset, the edging mode and the first grasper to
 * HitPointMatrixHelper, which writes into the native hit-point matrix. Changes to
 * HorizontalStateOffset raise notifications, and the tool has no resettable options.
 */
using Phx.Components.Data;
using Phx.Components.Business;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData.State;
using System.Collections;
using System.Runtime.InteropServices;
using System.Windows;
using System.Xml.XPath;
using System.Windows.Media;
using System;

namespace Phx.Components.Native.Drawing;

public class Drawing2FillingSelection : Drawing2, IDrawing2FillingSelection
{

	#region --- members ---

	private BitArray[]? fillingArea = null;
	private int fillingAreaMaxX = 0;
	private int fillingAreaMaxY = 0;
	private int horizontalStateOffset = 0;
	private bool isRackingMode = false;

	#endregion

	#region --- constructors ---

	public Drawing2FillingSelection()
		: base(DrawingToolKind.FillingSelection)
	{
	}

	#endregion

	#region --- properties ---

	public virtual int HorizontalStateOffset
	{
		get { return horizontalStateOffset; }
		set
		{
			if (horizontalStateOffset != value)
			{
				horizontalStateOffset = value;
				OnPropertyChanged(nameof(HorizontalStateOffset));

				FireDrawingPropertyChanged(Drawing2PropertyKind.FillingSelection_HorizontalStateOffset);
			}
		}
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
	/// BeginInit and EndInit enclose nothing, because there are no options to restore.
	/// </summary>
	public override void ResetOptions()
	{
		BeginInit();

		EndInit();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool CanResetDefaultOptions()
	{
		return false;
	}

	protected override unsafe void CalculateHitPointsAlgorithm()
	{
		CHitPointMatrix* pHPosMatrix = this.cloudOfPoints.HitPoints;

		// Expects at least one grasper, since the list is indexed directly.
		Position<int> graspers = this.graspers[0];

		Dimension<int> fillingAreaSize = new Dimension<int>(this.fillingAreaMaxX, this.fillingAreaMaxY);

		HitPointMatrixHelper.CalculateDrawingElementHitpointsForFillingArea(pHPosMatrix, this.ade,
			this.horizontalStateOffset, this.fillingArea, fillingAreaSize, this.edgingMode, graspers);

		// Keeps this object reachable while the native matrix pointer is in use.
		GC.KeepAlive(this);
		return;
	}

	/// <summary>
	/// Builds a search parameter whose only needle-data criterion is Selection.
	/// </summary>
	static SearchParameter CreateSearchParameter()
	{
		SearchParameter searchParameter = new SearchParameter();
		searchParameter.NeedleDataSearchCriteria.Add(NeedleDataKind.Selection, SelectionKind.Selection);

		return searchParameter;
	}

	#endregion

}
