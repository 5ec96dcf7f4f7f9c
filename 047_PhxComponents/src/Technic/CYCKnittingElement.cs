using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using static Phx.Components.Technic.CYCKnittingElement;

namespace Phx.Components.Technic
{
	/// <summary>
	/// One action of one needle in one row, linked into the row chain, to the loops below and above
	/// it, and to its row neighbours.
	/// </summary>
	public class CYCKnittingElement
	{
		public KnittingElementType Typ;
		internal CYCNeedleAction NeedleAction;
		internal Data.Key16 FdfIndex;
		internal CYCFdfMovement FdfMovement;
		public KEFalgs Flags;

		public bool IgnoreDuringOrder;

		//CycKnittingElementRowEnd at the end/start of the row for last/first element
		public CYCKnittingElement NextInRow;

		public CYCKnittingElement PreviousInRow;

		public CYCKnittingElement[] LowerNeighbors;

		public CarriageDirection? Cd;
		public Data.PatternData.State.IRowData RowOfKE;

		#region analysis

		//columneNumbersPerRow[rowIndex] = colnr used by the element in this row
		public short[] ColumneNumbersPerRow;
		public List<short> ColumneNumbersPerRowTemp;

		/// <summary>
		/// Left null for loops that stay on the needle after the last row.
		/// </summary>
		public CYCKnittingElement UpperNeighbor;

		// row of this KE
		public int KnitRow;

		/// <summary>
		/// Columne of this mesh. Starts with 0 at the start of the lines
		/// (== 0).
		/// </summary>
		public short KnitCol;

		/// <summary>
		/// Index of the bed the mesh is on.
		/// </summary>
		public short Bed;

		public CYCKnittingElement LeftNeighbor;
		public CYCKnittingElement RightNeighbor;
		public CycSpan SpanOfKE;

		#endregion analysis

		#region construction

		internal CYCKnittingElement(
			CYCKnittingElement.KnittingElementType typ, CYCNeedleAction needleAction,
			int row, short col, short bed, Data.Key16 fdfIndex,
			CYCFdfMovement fdfMovement,
			CYCKnittingElementList lowerNeighbors,
			CarriageDirection? cd,
			Data.PatternData.State.IRowData rowOfKE,
			bool ignoreDuringOrder)		// important for removal of fdf eg leerfaden before a two color section
		{
			this.Typ = typ;
			this.NeedleAction = needleAction;
			this.KnitRow = row;
			this.KnitCol = col;
			this.Bed = bed;
			this.FdfIndex = fdfIndex;
			this.FdfMovement = fdfMovement;
			this.IgnoreDuringOrder = ignoreDuringOrder;
			this.RowOfKE = rowOfKE;
			this.Cd = cd;

			if (lowerNeighbors != null)
			{
				this.LowerNeighbors = new CYCKnittingElement[lowerNeighbors.Count];
				// Takes a snapshot of the loop list. Later changes to that list do not affect
				// LowerNeighbors.
				lowerNeighbors.CopyTo(this.LowerNeighbors, 0);
			}
		}

		/// <summary>
		/// Row-end sentinel with row, column and bed -1 and no lower neighbours. Phase 2 uses it to
		/// detect the end of a row.
		/// </summary>
		internal static CYCKnittingElement CYCKnittingElementRowEnd()
		{
			return new CYCKnittingElement(
																 CYCKnittingElement.KnittingElementType.RowEnd,
																 CYCNeedleAction.Nichts,
																 -1,
																 -1,
																 -1,
																 Phx.Components.Data.Key16.Empty,
																 null,
																 null,
																 default(CarriageDirection),
																 null, false);
		}

		#endregion construction

		/// <summary>
		/// The bits can be combined. A split stitch gets Left or Right, and its tuck gets
		/// IsSplitTuck.
		/// </summary>
		[Flags]
		public enum KEFalgs
		{
			IsSplitLoopLeft = 1,
			IsSplitLoopRight = 2,
			IsSplitTuck = 4,
			IsIntarsiaBinding = 8,
		}

		/// <summary>
		/// Values are not in the order of KETypeForNeedleAction, so that table maps by name only.
		/// </summary>
		public enum KnittingElementType : byte
		{
			Invalid = 0,
			Masche,
			Fang,
			Transfer,
			Strech,
			Drop,
			Flottung,
			RowEnd
		}
	}
}
