/*
 * Builds the analysis graph of knitting elements for a pattern in two passes over its rows. The
 * first pass walks each row in carriage order across all beds and turns needle actions into
 * elements chained between per-row sentinels. A per-bed, per-column skyline holds the latest
 * elements on each needle, so each new element gets its lower neighbours and the covered elements
 * get it as upper neighbour. After the last row the skyline is flushed, and the second pass
 * re-reads the rows to link each row's elements as left and right neighbours, storing one starting
 * element per row. ProcessPattern fills the arrays that GetSpansOfRow and GetRowInfos read, so it
 * has to run first.
 */
using System;

namespace Phx.Components.Technic
{
	internal class CYCCreateAnalysisData
	{
		/// <summary>
		/// Set from the pattern sizes on each ProcessPattern call; all per-row arrays are sized by
		/// it.
		/// </summary>
		internal int NumRows;
		private int NumCols;
		private int NumBeds;
		private int numFdfs;
		/// <summary>
		/// Four beds by NumCols cells, each holding the elements most recently placed on that
		/// needle that no later element has covered yet; a new element takes them as lower
		/// neighbours and the cell is cleared.
		/// </summary>
		private CYCKnittingElementList[][] skyline;
		/// <summary>
		/// Row-end sentinels: a row's elements form a doubly linked chain from FirstInRow through
		/// NextInRow to LastInRow, in the order the carriage meets them.
		/// </summary>
		private CYCKnittingElement[] FirstInRow;
		private CYCKnittingElement[] LastInRow;
		private CYCCarriageDirection[] CDInRow;
		/// <summary>
		/// Per row, four racking amounts indexed by bed; Left and Right are the same array unless
		/// the row has four beds with a nonzero RI_Bed04 or RI_Bed05 racking.
		/// </summary>
		private CYCRackingDifference[][] RackingAmountOfRowLeft;
		private CYCRackingDifference[][] RackingAmountOfRowRight;
		private CYCKnittingElement[][] spansOfRow;
		private CYCRowAttributes[] rowAttribs;
		/// <summary>
		/// Indexed by bed: beds 1 and 3 append new elements to a skyline cell, beds 0 and 2 prepend
		/// them.
		/// </summary>
		private bool[] transferToFrontOfList;
		/// <summary>
		/// Lookup tables indexed by the numeric value of a CYCNeedleAction, 16 entries each, filled
		/// in the constructor.
		/// </summary>
		private bool[] CYCNeedleActionIsKnitting;
		private bool[] CYCNeedleActionIsTransfer;
		private CYCKnittingElement.KnittingElementType[] KETypeForNeedleAction;
		/// <summary>
		/// Order in which beds are visited at each column: ascending when the carriage moves right,
		/// descending when it moves left.
		/// </summary>
		private int[] bedOrderLeft4;
		private int[] bedOrderRight4;
		private int[] bedOrderLeft2;
		private int[] bedOrderRight2;
		/// <summary>
		/// Destination bed of each transfer action, indexed by needle action; entries for other
		/// actions stay 0 and are read only when CYCNeedleActionIsTransfer is true.
		/// </summary>
		private int[] transferDestinationBed;

		/// <summary>
		/// Returns null for rows that produced no elements, otherwise a one-element array holding
		/// the element at the start of the row's RightNeighbor chain.
		/// </summary>
		internal CYCKnittingElement[] GetSpansOfRow(int row)
		{
			return this.spansOfRow[row];
		}

		internal void GetRowInfos(int row, out CYCRowAttributes attribs)
		{
			attribs = this.rowAttribs[row];
		}

		internal CYCCreateAnalysisData()
		{
			this.transferToFrontOfList = new bool[] { false, true, false, true };
			this.CYCNeedleActionIsKnitting = new bool[] { false, true, true, false, false, false, false, false, false, true, true, false, false, true, true, true };
			this.CYCNeedleActionIsTransfer = new bool[] { false, false, false, true, true, true, true, true, true, false, false, false, false, false, false, false };
			// Maps each needle action to the element type it creates; this table and the two flag
			// tables must stay in the order of CYCNeedleAction.
			this.KETypeForNeedleAction = new CYCKnittingElement.KnittingElementType[]
			{
				CYCKnittingElement.KnittingElementType.Invalid,
				CYCKnittingElement.KnittingElementType.Masche,
				CYCKnittingElement.KnittingElementType.Fang,
				CYCKnittingElement.KnittingElementType.Transfer,
				CYCKnittingElement.KnittingElementType.Transfer,
				CYCKnittingElement.KnittingElementType.Transfer,
				CYCKnittingElement.KnittingElementType.Transfer,
				CYCKnittingElement.KnittingElementType.Transfer,
				CYCKnittingElement.KnittingElementType.Transfer,
				CYCKnittingElement.KnittingElementType.Masche,
				CYCKnittingElement.KnittingElementType.Masche,
				CYCKnittingElement.KnittingElementType.Drop,
				CYCKnittingElement.KnittingElementType.Strech,
				CYCKnittingElement.KnittingElementType.Flottung,
				CYCKnittingElement.KnittingElementType.Fang,
				CYCKnittingElement.KnittingElementType.Masche
			};
			this.bedOrderLeft4 = new int[4];
			this.bedOrderRight4 = new int[4];
			this.bedOrderLeft2 = new int[2];
			this.bedOrderRight2 = new int[2];
			// These loops give bedOrderRight4 = {0,1,2,3}, bedOrderLeft4 = {3,2,1,0},
			// bedOrderRight2 = {0,1} and bedOrderLeft2 = {1,0}.
			for (int i = 0; i < 4; i++)
			{
				this.bedOrderRight4[i] = i;
			}
			for (int i = 0; i < 4; i++)
			{
				this.bedOrderLeft4[i] = 4 - i - 1;
			}
			for (int i = 0; i < 2; i++)
			{
				this.bedOrderRight2[i] = i;
			}
			for (int i = 0; i < 2; i++)
			{
				this.bedOrderLeft2[i] = 2 - i - 1;
			}
			this.transferDestinationBed = new int[16];
			this.transferDestinationBed[(int)CYCNeedleAction.GebenNachHinten] = 1;
			this.transferDestinationBed[(int)CYCNeedleAction.GebenNachVorne] = 0;
			this.transferDestinationBed[(int)CYCNeedleAction.GebenNachHintenVonZusatz] = 1;
			this.transferDestinationBed[(int)CYCNeedleAction.GebenNachVorneVonZusatz] = 0;
			this.transferDestinationBed[(int)CYCNeedleAction.GebenAufZusatzHinten] = 3;
			this.transferDestinationBed[(int)CYCNeedleAction.GebenAufZusatzVorne] = 2;
		}

		internal void ProcessPattern(CYCPatternAccess pa, Phx.Components.Data.PatternData.Config.IConfigurationData configData)
		{
			// Sizes can change between calls; InitSkylineAndStorage reallocates only what no
			// longer fits.
			pa.GetSizes(out this.NumRows, out this.NumCols, out this.NumBeds, out this.numFdfs);
			this.InitSkylineAndStorage();
			CYCRowInfo rowInfo = CYCRowInfo.EmptyRowInfo();
			this.rowAttribs = new CYCRowAttributes[this.NumRows];
			bool yCIncludeRowsWithCA = configData.YcCombineIncludeRowsWithCA;

			for (int row = 0; row < this.NumRows; row++)
			{
				pa.GetNextRow(ref rowInfo);
				// Each row's attributes are built from the previous row's attributes, with null
				// for row 0.
				this.rowAttribs[row] = new CYCRowAttributes(rowInfo, row > 0 ? this.rowAttribs[row - 1] : null, yCIncludeRowsWithCA);
				this.CDInRow[row] = rowInfo.CD;
				// Rows must come in order, since the skyline carries elements from one row into
				// the next.
				this.ProcessRowPhase1(row, rowInfo);
			}

			// Called with the last row's info. Every bed of the skyline is flushed, whatever that
			// row's bed count.
			this.SaveSkyline(rowInfo);

			#region Phase 2

			// Phase 2 needs the finished chains of phase 1, so the rows are read again from the
			// start.
			pa.RestartFromFirstRow();
			// Rebuilt on every call; rows without elements keep a null entry.
			this.spansOfRow = new CYCKnittingElement[this.NumRows][];

			for (int row = 0; row < this.NumRows; row++)
			{
				pa.GetNextRow(ref rowInfo);
				this.ProcessRowPhase2(row, rowInfo);
			}

			#endregion Phase 2
		}

		/// <summary>
		/// Reuses existing arrays of matching size on a second run and only clears the loop lists. The row-end
		/// sentinels are linked to each other only when they are first created.
		/// </summary>
		private void InitSkylineAndStorage()
		{
			// Always four skyline beds, even for two-bed patterns, so the transfer destinations 2
			// and 3 and the four-bed order index an existing bed.
			if (this.skyline == null || this.skyline[0].Length != this.NumCols)
			{
				this.skyline = new CYCKnittingElementList[4][];

				for (int i = 0; i < this.skyline.GetLength(0); i++)
				{
					this.skyline[i] = new CYCKnittingElementList[this.NumCols];
				}
			}

			for (int i = 0; i < this.skyline.GetLength(0); i++)
			{
				for (int x = 0; x < this.NumCols; x++)
				{
					if (this.skyline[i][x] == null)
					{
						this.skyline[i][x] = new CYCKnittingElementList();
					}
					else
					{
						this.skyline[i][x].Clear();
					}
				}
			}

			bool needToConnect = false;
			if (this.FirstInRow == null || this.FirstInRow.Length != this.NumRows)
			{
				needToConnect = true;
				this.FirstInRow = new CYCKnittingElement[this.NumRows];

				for (int row = 0; row < this.NumRows; row++)
				{
					this.FirstInRow[row] = CYCKnittingElement.CYCKnittingElementRowEnd();
				}
			}

			if (this.LastInRow == null || this.LastInRow.Length != this.NumRows)
			{
				needToConnect = true;
				this.LastInRow = new CYCKnittingElement[this.NumRows];

				for (int row = 0; row < this.NumRows; row++)
				{
					this.LastInRow[row] = CYCKnittingElement.CYCKnittingElementRowEnd();
				}
			}

			if (needToConnect)
			{
				for (int row = 0; row < this.NumRows; row++)
				{
					this.FirstInRow[row].NextInRow = this.LastInRow[row];
					this.LastInRow[row].PreviousInRow = this.FirstInRow[row];
				}
			}

			if (this.CDInRow == null || this.CDInRow.Length != this.NumRows)
			{
				this.CDInRow = new CYCCarriageDirection[this.NumRows];
			}

			// Only the outer arrays are allocated here; each row's entries are replaced in
			// ProcessRowPhase1.
			if (this.RackingAmountOfRowLeft == null || this.RackingAmountOfRowLeft.Length != this.NumRows)
			{
				this.RackingAmountOfRowLeft = new CYCRackingDifference[this.NumRows][];
			}

			if (this.RackingAmountOfRowRight == null || this.RackingAmountOfRowRight.Length != this.NumRows)
			{
				this.RackingAmountOfRowRight = new CYCRackingDifference[this.NumRows][];
			}
		}

		/// <summary>
		/// Index 0 is the reference bed with zero racking and index 1 always comes from RI_Bed01;
		/// without the four-bed flag indices 2 and 3 stay default. For four beds they come from
		/// RI_Bed02 and RI_Bed03, unless RI_Bed04 or RI_Bed05 is nonzero: then the left array takes
		/// RI_Bed04 for both and a separate right array takes RI_Bed05 for both, e.g. RI_Bed04 = 0
		/// and RI_Bed05 = 2 give left[2..3] = 0 and right[2..3] = 2.
		/// </summary>
		private void CalculateRackingDifferences(ref CYCRowInfo rowInfo,
			out CYCRackingDifference[] rackingValueLeft, out CYCRackingDifference[] rackingValueRight)
		{
			rackingValueLeft = new CYCRackingDifference[4];
			// While no separate right values exist both outputs are one array, so reference
			// comparisons between them are true.
			rackingValueRight = rackingValueLeft;
			rackingValueLeft[0].Amount = 0;
			rackingValueLeft[0].Kind = CYCRackingKind.RC_Undefiniert;
			rackingValueLeft[1] = rowInfo.RackDiff[(int)CYCRackingIndex.RI_Bed01];

			if ((rowInfo.flags & CYCRowInfo.RowFlags.Contains4ed) != 0)
			{
				rackingValueLeft[2] = rowInfo.RackDiff[(int)CYCRackingIndex.RI_Bed02];
				rackingValueLeft[3] = rowInfo.RackDiff[(int)CYCRackingIndex.RI_Bed03];

				if (rowInfo.RackDiff[(int)CYCRackingIndex.RI_Bed04].Amount != 0 ||
					rowInfo.RackDiff[(int)CYCRackingIndex.RI_Bed05].Amount != 0)
				{
					rackingValueRight = new CYCRackingDifference[4];
					rackingValueRight[0] = rackingValueLeft[0];
					rackingValueRight[1] = rackingValueLeft[1];
					rackingValueLeft[2] = rowInfo.RackDiff[(int)CYCRackingIndex.RI_Bed04];
					rackingValueLeft[3] = rowInfo.RackDiff[(int)CYCRackingIndex.RI_Bed04];
					rackingValueRight[2] = rowInfo.RackDiff[(int)CYCRackingIndex.RI_Bed05];
					rackingValueRight[3] = rowInfo.RackDiff[(int)CYCRackingIndex.RI_Bed05];
				}
			}
		}

		/// <summary>
		/// Starts one step before the first handled position, because UpdateColumneIndexes steps
		/// before each column is processed. Moving right with NumCols = 10 and maxRacking = 2, col
		/// = -3 and a bed racked by 2 starts at -1; moving left, col = 13 and the right racking
		/// values are used. Only the first numBeds entries get racking, the rest stay 0.
		/// </summary>
		private void InitColumneIndexes(int maxRacking, CYCRackingDifference[] rackingValueLeft, CYCRackingDifference[] rackingValueRight,
			CYCCarriageDirection carriageDirection,
			out CYCRackingDifference[] rackingValue, out int col, out int[] bedCols, int numBeds)
		{
			bedCols = new int[4];

			if (carriageDirection == CYCCarriageDirection.CD_ToTheRight)
			{
				col = -maxRacking - 1;
				bedCols[0] = col;

				for (int i = 1; i < numBeds; i++)
				{
					bedCols[i] = col + rackingValueLeft[i].Amount;
				}

				rackingValue = rackingValueLeft;
			}
			else
			{
				col = this.NumCols + maxRacking + 1;
				bedCols[0] = col;

				for (int i = 1; i < numBeds; i++)
				{
					bedCols[i] = col + rackingValueRight[i].Amount;
				}

				rackingValue = rackingValueRight;
			}
		}

		/// <summary>
		/// Steps col and every bed column one position in carriage direction and returns true once
		/// col has passed the far end. With NumCols = 10 and maxRacking = 2 the handled columns are
		/// -2 to 12 in both directions, so a bed whose racking stays fixed reaches every needle
		/// from 0 to 9.
		/// </summary>
		private bool UpdateColumneIndexes(int maxRacking, CYCRackingDifference[] rackingValueLeft, CYCRackingDifference[] rackingValueRight,
			ref int col, int[] bedCols, ref CYCRackingDifference[] rackingValue,
			CYCCarriageDirection cd, bool contains4Bed)
		{
			bool ready;

			if (cd == CYCCarriageDirection.CD_ToTheRight)
			{
				col = col + 1;

				ready = col > this.NumCols + maxRacking;

				bedCols[0]++;
				bedCols[1]++;
				bedCols[2]++;
				bedCols[3]++;

				if (contains4Bed)
				{
					if (bedCols[(int)CYCBed.B3] > this.NumCols / 2)
					{
						bedCols[(int)CYCBed.B3] = col + rackingValueRight[(int)CYCBed.B3].Amount;
						rackingValue = rackingValueRight;
					}
					if (bedCols[(int)CYCBed.B4] > this.NumCols / 2)
					{
						bedCols[(int)CYCBed.B4] = col + rackingValueRight[(int)CYCBed.B4].Amount;
						rackingValue = rackingValueRight;
					}
				}
			}
			else
			{
				col = col - 1;

				ready = col < -maxRacking;

				bedCols[0]--;
				bedCols[1]--;
				bedCols[2]--;
				bedCols[3]--;

				// Moving left, the beds switch back to left racking when the left position reaches
				// the middle. Otherwise they are parked at -1, which the caller skips as no
				// needle.
				if (contains4Bed && rackingValue == rackingValueRight && bedCols[(int)CYCBed.B3] <= this.NumCols / 2)
				{
					// Example: NumCols = 10, col = 4 and a left racking of 1 for B3 give 5 <= 5,
					// so both beds return to left racking; a left racking of 2 gives 6 and parks
					// them.
					if (col + rackingValueLeft[(int)CYCBed.B3].Amount <= this.NumCols / 2)
					{
						bedCols[(int)CYCBed.B3] = col + rackingValueLeft[(int)CYCBed.B3].Amount;
						bedCols[(int)CYCBed.B4] = col + rackingValueLeft[(int)CYCBed.B4].Amount;
						rackingValue = rackingValueLeft;
					}
					else
					{
						bedCols[(int)CYCBed.B3] = -1;
						bedCols[(int)CYCBed.B4] = -1;
					}
				}
			}

			return ready;
		}

		/// <summary>
		/// Detaches every element still in the skyline from any upper neighbour, turns its
		/// temporary column list into ColumneNumbersPerRow and empties every cell.
		/// </summary>
		private void SaveSkyline(CYCRowInfo rowInfo)
		{
			int numAllBeds = 2;

			if ((rowInfo.flags & CYCRowInfo.RowFlags.Contains4ed) != 0)
			{
				numAllBeds = 4;
			}

			CYCRackingDifference[] rackingAmountOfRow = new CYCRackingDifference[numAllBeds];
			rackingAmountOfRow[0].Amount = 0;
			rackingAmountOfRow[0].Kind = CYCRackingKind.RC_Undefiniert;
			rackingAmountOfRow[1] = rowInfo.RackDiff[(int)CYCRackingIndex.RI_Bed01];

			if (numAllBeds == 4)
			{
				rackingAmountOfRow[2] = rowInfo.RackDiff[(int)CYCRackingIndex.RI_Bed02];
				rackingAmountOfRow[3] = rowInfo.RackDiff[(int)CYCRackingIndex.RI_Bed03];
			}

			for (int col = 0; col < this.NumCols; col++)
			{
				for (int bed = 0; bed < this.skyline.Length; bed++)
				{
					CYCKnittingElementList[] loop = this.skyline[bed];

					if (loop != null)
					{
						int meshesInColumn = col;

						foreach (CYCKnittingElement masch in loop[meshesInColumn])
						{
							// No later element covered these, so their upper neighbour ends as
							// null.
							masch.UpperNeighbor = null;

							//set columneNumbersPerRow
							CYCKnittingElement curMasch = masch;

							if (curMasch.ColumneNumbersPerRowTemp != null)
							{
								curMasch.ColumneNumbersPerRow = new short[curMasch.ColumneNumbersPerRowTemp.Count];
								curMasch.ColumneNumbersPerRowTemp.CopyTo(curMasch.ColumneNumbersPerRow);
								curMasch.ColumneNumbersPerRowTemp.Clear();
								curMasch.ColumneNumbersPerRowTemp = null;
							}
						}

						// clean skyline
						loop[meshesInColumn].Clear();
					}
				}
			}
		}

		/// <summary>
		/// Collects every movement of the row whose inclusive range FromCol..ToCol contains col, in
		/// the row's order; e.g. movements over 0..5 and 4..9 both match col 4. The output arrays
		/// must hold every possible match, which the caller sizes to numFdfs.
		/// </summary>
		private static void FindFdfsForColume(
			CYCRowInfo rowInfo,
			int col,
			out int numFdfsUsed,
			ref Phx.Components.Data.Key16[] fdfsUsed,
			ref CYCFdfMovement[] fdfMovementUsed)
		{
			numFdfsUsed = 0;

			for (int fdf = 0; fdf < rowInfo.NumFdfMovements; fdf++)
			{
				if (rowInfo.FdfMovement[fdf].FromCol <= col &&
					rowInfo.FdfMovement[fdf].ToCol >= col)
				{
					fdfsUsed[numFdfsUsed] = rowInfo.FdfMovement[fdf].FdfKey;
					fdfMovementUsed[numFdfsUsed] = rowInfo.FdfMovement[fdf];
					numFdfsUsed++;
				}
			}
		}

		/// <summary>
		/// Walks the row's carriage path column by column and, at each column, every bed in
		/// bedOrder. Each handled needle action turns into new elements appended to the row chain;
		/// the elements in that needle's skyline cell become their lower neighbours and get a new
		/// element as upper neighbour. The new elements are then stored in the destination bed's
		/// cell so the next row finds them. Nichts, and any action the switch does not list, leave
		/// the cell unchanged.
		/// </summary>
		private void ProcessRowPhase1(int knitRow, CYCRowInfo rowInfo)
		{
			int numRealBeds = 2;
			int[] bedOrder;

			if ((rowInfo.flags & CYCRowInfo.RowFlags.Contains4ed) != 0)
			{
				numRealBeds = 4;

				if (rowInfo.CD == CYCCarriageDirection.CD_ToTheRight)
				{
					bedOrder = this.bedOrderRight4;
				}
				else
				{
					bedOrder = this.bedOrderLeft4;
				}
			}
			else
			{
				if (rowInfo.CD == CYCCarriageDirection.CD_ToTheRight)
				{
					bedOrder = this.bedOrderRight2;
				}
				else
				{
					bedOrder = this.bedOrderLeft2;
				}
			}

			Phx.Components.Data.Key16[] fdfsUsed = new Phx.Components.Data.Key16[this.numFdfs];
			CYCFdfMovement[] fdfMovementUsed = new CYCFdfMovement[this.numFdfs];

			int numFdfsUsed;

			CYCKnittingElement[] createdKEs = new CYCKnittingElement[this.numFdfs];
			CYCKnittingElement[] createdKEsForReceiverBed = new CYCKnittingElement[this.numFdfs];

			#region Init Linked List

			// The chain is rebuilt from the sentinel, dropping whatever the row held before; a row
			// without elements ends with its two sentinels linked directly.
			CYCKnittingElement lastCYCKE = this.FirstInRow[knitRow];
			lastCYCKE.NextInRow = null;
			lastCYCKE.PreviousInRow = null;

			#endregion Init Linked List

			short maxRacking = 0;

			// maxRacking is the largest absolute racking of the row's five values, e.g. amounts 0,
			// 2, -3, 0, 1 give 3; it widens the walk so racked beds still reach every needle.
			for (int bed = 0; bed < 5; bed++)
			{
				maxRacking = Math.Max(maxRacking, (short)Math.Abs(rowInfo.RackDiff[bed].Amount));
			}

			// calculation of the racking values leads to a map that
			// maps the right and the left racking targets to the current carriage direction
			this.CalculateRackingDifferences(ref rowInfo, out this.RackingAmountOfRowLeft[knitRow],
				out this.RackingAmountOfRowRight[knitRow]);

			// initialisation of the colume indices

			CYCRackingDifference[] rackingValueLeft = this.RackingAmountOfRowLeft[knitRow];
			CYCRackingDifference[] rackingValueRight = this.RackingAmountOfRowRight[knitRow];

			int[] transferDestinationBedDependingOnGivInst = this.transferDestinationBed;

			CYCRackingDifference[] rackingValue;
			int col;
			int[] bedCols;

			this.InitColumneIndexes(maxRacking, rackingValueLeft, rackingValueRight, rowInfo.CD,
				out rackingValue, out col, out bedCols, numRealBeds);

			// update racking values on the fly
			while (true)
			{
				// this line's done
				if (this.UpdateColumneIndexes(maxRacking, rackingValueLeft, rackingValueRight, ref col, bedCols, ref rackingValue,
					rowInfo.CD, (rowInfo.flags & CYCRowInfo.RowFlags.Contains4ed) != 0))
				{
					break;
				}

				for (short bedIdx = 0; bedIdx < numRealBeds; bedIdx++)
				{
					short bed = (short)(bedOrder[bedIdx]);

					CYCKnittingElementList[] loopsOfBed = this.skyline[bed];

					if (rowInfo.NAs[bed] == null)
					{
						continue;
					}

					short curBedCol = (short)(bedCols[bed]);

					// first and last col are empty cols where no loop action
					// is modeled, because there is no needle
					if (curBedCol < 0 || curBedCol >= this.NumCols)
					{
						continue;
					}

					int numNewKEs = 0;
					CYCNeedleAction NAOfCurKE = rowInfo.NAs[bed][curBedCol];

					numFdfsUsed = 0;
					// Only knitting actions on beds up to B2 are split by yarn movement, matched
					// against the carriage column col rather than the bed column. Everything else,
					// and a knitting action no movement covers, gives one element with Key16.Empty
					// and no movement.
					if (bed <= (int)CYCBed.B2 && this.CYCNeedleActionIsKnitting[(int)NAOfCurKE])
					{
						FindFdfsForColume(rowInfo, col, out numFdfsUsed, ref fdfsUsed, ref fdfMovementUsed);
					}

					if (numFdfsUsed == 0)
					{
						numFdfsUsed = 1;
						fdfsUsed[0] = Phx.Components.Data.Key16.Empty;
						fdfMovementUsed[0] = null;
					}

					// col runs past both ends of the row, so outside IgnoreDuringOrder the flag
					// defaults to false.
					bool ignoreDuringOrder = col >= 0 && col < rowInfo.IgnoreDuringOrder.Length ? rowInfo.IgnoreDuringOrder[col] : false;

					#region Analyse of workings in current series / span

					CYCKnittingElement.KnittingElementType ketype = this.KETypeForNeedleAction[(int)NAOfCurKE];

					switch (NAOfCurKE)
					{
						case CYCNeedleAction.Nichts:
							// continue the current span - nothing is to be done here
							break;
						case CYCNeedleAction.Masche:
						case CYCNeedleAction.Fang:
						case CYCNeedleAction.GebenNachHinten:
						case CYCNeedleAction.GebenNachVorne:
						case CYCNeedleAction.GebenAufZusatzHinten:
						case CYCNeedleAction.GebenAufZusatzVorne:
						case CYCNeedleAction.GebenNachHintenVonZusatz:
						case CYCNeedleAction.GebenNachVorneVonZusatz:
						case CYCNeedleAction.Abwerfen:
						case CYCNeedleAction.Kullieren:
						case CYCNeedleAction.Flottung:
						case CYCNeedleAction.NotSunkenTuck:
						case CYCNeedleAction.NotSunkenStitch:
							{
								// all of these are one-element actions and so can be done here

								for (int index = 0; index < numFdfsUsed; index++)
								{
									// One element per matched movement, e.g. two movements over
									// this column give two elements; each copies the cell's
									// current elements as its lower neighbours.
									CYCKnittingElement newKE = new CYCKnittingElement(
															ketype,
															NAOfCurKE,
															knitRow, curBedCol, bed,
															fdfsUsed[index],
															fdfMovementUsed[index],
															loopsOfBed[curBedCol],
															rowInfo.OriginalCD,
															rowInfo.rowData,
															ignoreDuringOrder);

									lastCYCKE.NextInRow = newKE;
									newKE.PreviousInRow = lastCYCKE;
									lastCYCKE = newKE;
									createdKEs[numNewKEs] = newKE;
									numNewKEs++;
								}

								// Each covered element gets a new element as upper neighbour; with
								// several new elements the last one created wins.
								foreach (CYCKnittingElement loop in loopsOfBed[curBedCol])
								{
									for (int index = 0; index < numNewKEs; index++)
									{
										loop.UpperNeighbor = createdKEs[index];
									}
								}

								// Cleared so these elements are not covered again by later rows.
								loopsOfBed[curBedCol].Clear();

								int destBed;

								// A transfer moves the new elements to the bed from
								// transferDestinationBed at that bed's current column; other
								// actions keep them on their own bed.
								if (this.CYCNeedleActionIsTransfer[(int)NAOfCurKE])
								{
									destBed = transferDestinationBedDependingOnGivInst[(int)NAOfCurKE];
								}
								else
								{
									destBed = bed;
								}

								CYCKnittingElementList[] destLoops = this.skyline[destBed];
								int destCol = bedCols[destBed];

								// A destination outside the needle range leaves the new elements
								// out of the skyline, so no later element links to them.
								if (destCol < 0 || destCol >= destLoops.Length)
								{
									continue;
								}

								// The add direction follows the source bed and elements are added
								// one by one, so new A and B before an existing X give X, A, B
								// when appended and B, A, X when prepended.
								if (this.transferToFrontOfList[bed] == true)
								{
									for (int index = 0; index < numNewKEs; index++)
									{
										destLoops[destCol].AddLast(createdKEs[index]);
									}
								}
								else
								{
									for (int index = 0; index < numNewKEs; index++)
									{
										destLoops[destCol].AddFirst(createdKEs[index]);
									}
								}
							}
							break;
						case CYCNeedleAction.GebenSplitNachVorne:
						case CYCNeedleAction.GebenSplitNachHinten:
							{
								// A split creates, per matched movement, a stitch on the knitting
								// bed and a tuck on the other bed at that bed's current column;
								// GebenSplitNachHinten knits on B1 and tucks on B2,
								// GebenSplitNachVorne the reverse.
								short otherBed;
								short knittingBed;

								bool knittingBedIsOnTheLeftSide;

								if (rowInfo.NAs[bed][curBedCol] == CYCNeedleAction.GebenSplitNachHinten)
								{
									otherBed = (short)CYCBed.B2;
									knittingBed = (short)CYCBed.B1;
									knittingBedIsOnTheLeftSide = true;
								}
								else
								{
									otherBed = (short)CYCBed.B1;
									knittingBed = (short)CYCBed.B2;
									knittingBedIsOnTheLeftSide = false;
								}

								/* this determines wether the new loop goes left or right */

								bool newLoopGoesToTheRight = (knittingBedIsOnTheLeftSide == (rowInfo.CD == CYCCarriageDirection.CD_ToTheRight));

								short colOtherBed = (short)bedCols[otherBed];

								short curCol = curBedCol;

								for (int idx = 0; idx < numFdfsUsed; idx++)
								{
									// insert loops into KE row
									CYCKnittingElement marschInNadel, fangInNadel;

									if (newLoopGoesToTheRight)
									{
										marschInNadel = new CYCKnittingElement(
											CYCKnittingElement.KnittingElementType.Masche,
											NAOfCurKE,
											knitRow, curCol, knittingBed,
											fdfsUsed[idx],
											fdfMovementUsed[idx],
											this.skyline[knittingBed][curCol],
											rowInfo.OriginalCD,
											rowInfo.rowData,
											ignoreDuringOrder);

										lastCYCKE.NextInRow = marschInNadel;
										marschInNadel.PreviousInRow = lastCYCKE;
										lastCYCKE = marschInNadel;

										// The tuck gets no lower neighbours, so it does not take
										// over elements of the other bed's cell.
										fangInNadel = new CYCKnittingElement(
											CYCKnittingElement.KnittingElementType.Fang,
											NAOfCurKE,
											knitRow, colOtherBed, otherBed,
											fdfsUsed[idx],
											fdfMovementUsed[idx],
											null,
											rowInfo.OriginalCD,
											rowInfo.rowData,
											ignoreDuringOrder);

										lastCYCKE.NextInRow = fangInNadel;
										fangInNadel.PreviousInRow = lastCYCKE;
										lastCYCKE = fangInNadel;
									}
									else
									{
										fangInNadel = new CYCKnittingElement(
											CYCKnittingElement.KnittingElementType.Fang,
											NAOfCurKE,
											knitRow, colOtherBed, otherBed,
											fdfsUsed[idx],
											fdfMovementUsed[idx],
											null,
											rowInfo.OriginalCD,
											rowInfo.rowData,
											ignoreDuringOrder);

										lastCYCKE.NextInRow = fangInNadel;
										fangInNadel.PreviousInRow = lastCYCKE;
										lastCYCKE = fangInNadel;

										marschInNadel = new CYCKnittingElement(
											CYCKnittingElement.KnittingElementType.Masche,
											NAOfCurKE,
											knitRow, curCol, knittingBed,
											fdfsUsed[idx],
											fdfMovementUsed[idx],
											this.skyline[knittingBed][curCol],
											rowInfo.OriginalCD,
											rowInfo.rowData,
											ignoreDuringOrder);

										lastCYCKE.NextInRow = marschInNadel;
										marschInNadel.PreviousInRow = lastCYCKE;
										lastCYCKE = marschInNadel;
									}

									// insert loops into skyline

									createdKEs[numNewKEs] = marschInNadel;
									createdKEsForReceiverBed[numNewKEs] = fangInNadel;
									numNewKEs++;

									// The stitch is flagged as the right split loop when B1 knits
									// and as the left one when B2 knits.
									if (knittingBedIsOnTheLeftSide)
										marschInNadel.Flags |= CYCKnittingElement.KEFalgs.IsSplitLoopRight;
									else
										marschInNadel.Flags |= CYCKnittingElement.KEFalgs.IsSplitLoopLeft;

									fangInNadel.Flags |= CYCKnittingElement.KEFalgs.IsSplitTuck;

									// Elements in the current bed's cell at curCol are covered by
									// the stitch; when several movements match, the last stitch
									// created wins.
									foreach (CYCKnittingElement upperNeighbour in loopsOfBed[curCol])
									{
										upperNeighbour.UpperNeighbor = marschInNadel;
									}
								}

								loopsOfBed[curCol].Clear();

								// Stitches go to the knitting bed's cell and tucks to the other
								// bed's cell, each added in the direction that bed's
								// transferToFrontOfList entry gives.
								if (this.transferToFrontOfList[knittingBed] == true)
								{
									for (int idx = 0; idx < numNewKEs; idx++)
									{
										this.skyline[knittingBed][curCol].AddLast(createdKEs[idx]);
									}
								}
								else
								{
									for (int idx = 0; idx < numNewKEs; idx++)
									{
										this.skyline[knittingBed][curCol].AddFirst(createdKEs[idx]);
									}
								}

								// A tuck column outside the needle range keeps the tucks out of
								// the skyline; the stitches are already stored.
								if (colOtherBed < 0 || colOtherBed >= this.skyline[otherBed].Length)
								{
									continue;
								}

								if (this.transferToFrontOfList[otherBed] == true)
								{
									for (int idx = 0; idx < numNewKEs; idx++)
									{
										this.skyline[otherBed][colOtherBed].AddLast(createdKEsForReceiverBed[idx]);
									}
								}
								else
								{
									for (int idx = 0; idx < numNewKEs; idx++)
									{
										this.skyline[otherBed][colOtherBed].AddFirst(createdKEsForReceiverBed[idx]);
									}
								}
							}
							break;
					}
					#endregion Analyse of workings in current series / span
				}
			}

			// Closes the chain at the row's end sentinel, so phase 2 can walk from FirstInRow to
			// LastInRow.
			lastCYCKE.NextInRow = this.LastInRow[knitRow];
			this.LastInRow[knitRow].PreviousInRow = lastCYCKE;
		}

		/// <summary>
		/// Links consecutive elements of the row chain as neighbours. Moving right, each element
		/// becomes the RightNeighbor of the one before it; moving left, each becomes the
		/// LeftNeighbor of the one before it. Either way the stored start is the element with no
		/// LeftNeighbor, from which RightNeighbor links cover the row: the chain head when moving
		/// right, its tail when moving left.
		/// </summary>
		protected void ProcessRowPhase2(int knitRow, CYCRowInfo rowInfo)
		{
			CYCKnittingElement left = this.FirstInRow[knitRow];
			CYCKnittingElement right = this.LastInRow[knitRow];

			CYCKnittingElement firstKEInSeries = null;
			CYCKnittingElement lastKEInSeries = null;

			// A row without elements returns here and leaves its spansOfRow entry null.
			if (left.NextInRow == right)
			{
				return;
			}

			left = left.NextInRow;

			for (; left != right; left = left.NextInRow)
			{
				CYCKnittingElement current = left;

				if (rowInfo.CD == CYCCarriageDirection.CD_ToTheRight)
				{
					if (firstKEInSeries == null)
					{
						firstKEInSeries = current;
					}
					if (lastKEInSeries != null)
					{
						this.CreateNeighbourLinks(lastKEInSeries, false, current, true);
					}
				}
				else
				{
					firstKEInSeries = current;
					if (lastKEInSeries != null)
					{
						this.CreateNeighbourLinks(current, false, lastKEInSeries, true);
					}
				}

				// set departure knitting element for back neighbour
				lastKEInSeries = current;
			}

			if (firstKEInSeries != null)
			{
				this.spansOfRow[knitRow] = new CYCKnittingElement[1];
				this.spansOfRow[knitRow][0] = firstKEInSeries;
			}
		}

		/// <summary>
		/// Sets one link on each side: an argument whose flag is true points to the other through
		/// LeftNeighbor, otherwise through RightNeighbor, and a null argument gets no link. Both
		/// callers pass false then true, giving leftKE.RightNeighbor = rightKE and
		/// rightKE.LeftNeighbor = leftKE.
		/// </summary>
		private void CreateNeighbourLinks(CYCKnittingElement leftKE, bool leftKELeftSide, CYCKnittingElement rightKE, bool rightKELeftSide)
		{
			if (leftKE != null && leftKELeftSide == true)
			{
				leftKE.LeftNeighbor = rightKE;
			}
			else if (leftKE != null)
			{
				leftKE.RightNeighbor = rightKE;
			}

			if (rightKE != null && rightKELeftSide == true)
			{
				rightKE.LeftNeighbor = leftKE;
			}
			else if (rightKE != null)
			{
				rightKE.RightNeighbor = leftKE;
			}
		}
	}
}
