/*
 * Holds one segment's position, size, row references and per-row lists, and answers lookups over
 * them. Init sets positions and row references to -1, sizes to 0 and keys to empty, and drops both
 * cached color lists. KnitRowReferenceSegment == -1 is the only invalid mark used by
 * IsSegmentDataValid and InValidateSegmentData. The color lookups scan AColorIndex from row 3
 * onward; GetFirstColorRows caches its result in ColorsRowList and CalculateColorsHeightList
 * builds on that cache, so AColorIndex must be filled before either is first called. The
 * connection queries read AConnect, which must be assigned before they run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
	/// <summary>
	/// Segment record whose list properties are set from outside; nothing here allocates them
	/// except the enable vector.
	/// </summary>
	public class KeKaSegment : IKeKaSegment
	{
		public int XStart { get; set; }
		public int Width { get; set; }
		public int Height { get; set; }
		public int XRepeat { get; set; }
		public int LenRepeat { get; set; }
		public int KnitRowReferenceSegment { get; set; }
		public int FirstTransferRow { get; set; }
		public int FirstCastOffLoopSinkingRow { get; set; }
		public int LastKnitCastOffLoopSinkingRow { get; set; }
		/// <summary>
		/// Returned instead of FirstTransferRow when GetFirstTransferRow is called with true; Init
		/// sets both to -1.
		/// </summary>
		public int FirstTransferRowOrginal { get; set; }
		/// <summary>
		/// Returned instead of LastKnitCastOffLoopSinkingRow when GetLastKnitCastOffLoopSinkingRow
		/// is called with true.
		/// </summary>
		public int LastKnitCastOffLoopSinkingRowOrginal { get; set; }
		public int VisualRowSegment { get; set; }
		public KeKey16 KeKeySegment { get; set; }
		public Key16 SearchColor { get; set; }
		public NeedleActionId NaNaFront { get; set; }
		public NeedleActionId NaNaRear { get; set; }
		public AttribSide? AttributeSideSegment { get; set; }
		public int CoverWidthSegment { get; set; }
		public bool IsNotMoveTransfer { get; set; }

		public bool HasJustIncludeRangeMarks1 { get; set; }
		public bool HasJustIncludeRangeMarks2 { get; set; }
		public bool HasJustAllRangeMarks { get; set; }
		public int CountConnectionNrs { get; set; }
		public bool IsConnectionSegment { get; set; }

		private IList<int> modulAreaTyp;
		public IList<int> ModulAreaTyp
		{
			get { return modulAreaTyp; }
			set { modulAreaTyp = value; }
		}
		/// <summary>
		/// One byte per knit row; 0 means not connected, and equal nonzero values in several rows
		/// form one connection group, as IsConnectedFirstRow reads them.
		/// </summary>
		private IList<byte> aConnect;
		public IList<byte> AConnect
		{
			get { return aConnect; }
			set { aConnect = value; }
		}
		private IList<RackingRelation> aRackingRelation;
		public IList<RackingRelation> ARackingRelation
		{
			get { return aRackingRelation; }
			set { aRackingRelation = value; }
		}
		private IList<Key16> aColorIndex;
		public IList<Key16> AColorIndex
		{
			get { return aColorIndex; }
			set { aColorIndex = value; }
		}

		private IList<bool> aVJAV;
		public IList<bool> AVJAV { get { return aVJAV; } set { aVJAV = value; } }
		/// <summary>
		/// Created lazily by GetEnableVector and not cleared by Init, so it keeps the Width and
		/// Height in force at its first creation.
		/// </summary>
		private bool[][] aEnableVector;
		private bool isSegmentWithColor = false;

		/// <summary>
		/// Cache filled by GetFirstColorRows; Init or the setter resets it, which forces a rescan
		/// of AColorIndex.
		/// </summary>
		private List<Tuple<Key16, int>> colorsRowList = null;
		public List<Tuple<Key16, int>> ColorsRowList { get { return colorsRowList; } set { colorsRowList = value; } }
		private List<Tuple<Key16, int>> colorsHeightList = null;
		public List<Tuple<Key16, int>> ColorsHeightList { get { return colorsHeightList; } set { colorsHeightList = value; } }

		public bool IsSingleCastOffLoopSinkingRow { get; set; }
		public bool IsSingleTransferRow { get; set; }

		public bool IsSegmentWithColor { get { return isSegmentWithColor; } set { isSegmentWithColor = value; } }
		/// <summary>
		/// These four flags split on two tests: IsSegmentWithColor, and whether the KeKeySegment
		/// key equals the empty key; the two NA variants also need NaNaFront or NaNaRear other than
		/// Undefined, so an empty key with both undefined makes all four false.
		/// </summary>
		public bool IsSegmentWithModulAndColor { get { return isSegmentWithColor && !KeKey16.Empty.Key.Equals(KeKeySegment.Key); } }
		public bool IsSegmentWithModulNoColor { get { return !isSegmentWithColor && !KeKey16.Empty.Key.Equals(KeKeySegment.Key); } }
		public bool IsSegmentWithNaAndColor { get { return isSegmentWithColor && KeKey16.Empty.Key.Equals(KeKeySegment.Key) && (NaNaFront != NeedleActionId.Undefined || NaNaRear != NeedleActionId.Undefined); } }
		public bool IsSegmentWithNaNoColor { get { return !isSegmentWithColor && KeKey16.Empty.Key.Equals(KeKeySegment.Key) && (NaNaFront != NeedleActionId.Undefined || NaNaRear != NeedleActionId.Undefined); } }

		public KeKaSegment()
		{
			Init();
		}
		/// <summary>
		/// Leaves NaNaFront, NaNaRear, AttributeSideSegment, CoverWidthSegment, the range-mark
		/// flags and every list untouched, so a reused instance keeps those values.
		/// </summary>
		public void Init()
		{
			XStart = -1;
			Width = 0;
			Height = 0;
			XRepeat = -1;
			LenRepeat = 0;
			KnitRowReferenceSegment = -1;
			FirstTransferRow = -1;
			LastKnitCastOffLoopSinkingRow = -1;
			FirstTransferRowOrginal = -1;
			LastKnitCastOffLoopSinkingRowOrginal = -1;
			FirstCastOffLoopSinkingRow = -1;
			VisualRowSegment = -1;
			KeKeySegment = KeKey16.Empty;
			SearchColor = Key16.Empty;
			IsNotMoveTransfer = false;
			CountConnectionNrs = 0;
			IsConnectionSegment = false;
			IsSegmentWithColor = false;
			this.colorsRowList = null;
			this.colorsHeightList = null;
		}

		/// <summary>
		/// Validity rests only on KnitRowReferenceSegment; InValidateSegmentData sets it back to -1
		/// and changes nothing else.
		/// </summary>
		public bool IsSegmentDataValid()
		{
			return !(-1 == KnitRowReferenceSegment);
		}

		public void InValidateSegmentData()
		{
			KnitRowReferenceSegment = -1;
		}

		public int GetFirstTransferRow(bool bOrginal)
		{
			if (bOrginal)
			{
				return FirstTransferRowOrginal;
			}
			else
			{
				return FirstTransferRow;
			}
		}
		public int GetFirstCastOffLoopSinkingRow()
		{
			return FirstCastOffLoopSinkingRow;
		}
		public int GetLastKnitCastOffLoopSinkingRow(bool bOrginal)
		{
			if (bOrginal)
			{
				return LastKnitCastOffLoopSinkingRowOrginal;
			}
			else
			{
				return LastKnitCastOffLoopSinkingRow;
			}
		}

		/// <summary>
		/// Returns the first row from 3 upward whose key equals color, else the first non-empty
		/// row, else -1; for example with rows 3 to 5 holding Empty, A and B, color B gives 5, an
		/// unknown color gives 4, and fewer than four rows give -1.
		/// </summary>
		public int GetFirstColorRowIndex(Key16 color)
		{
			// erste Farbe als Rückgabewert, falls die gesuchte Farbe nicht gefunden wird !!!
			int first = (-1);

			// die ersten 3 Zeilen enthalten hier keine gültigen Farben mehr
			for (int rowI = 3; rowI < aColorIndex.Count; rowI++)
			{
				// hier in der Schleife auch nach der ersten Farbe suchen,
				if ((-1 == first) && (!Key16.Empty.Key.Equals(aColorIndex[rowI].Key)))
				{
					first = rowI;
				}

				if (color.Key.Equals(aColorIndex[rowI].Key))
				{
					return rowI;
				}
			}
			return first;
		}

		/// <summary>
		/// Same scan as the overload without a search color: the first non-empty row from 3 upward,
		/// or -1.
		/// </summary>
		public int GetFirstColorRowIndex()
		{
			// die ersten 3 Zeilen enthalten hier keine gültigen Farben mehr
			for (int rowI = 3; rowI < aColorIndex.Count; rowI++)
			{
				// hier in der Schleife auch nach der ersten Farbe suchen,
				if (!Key16.Empty.Key.Equals(aColorIndex[rowI].Key))
				{
					return rowI;
				}
			}

			return -1;
		}


		/// <summary>
		/// Builds one (color, first row) pair per distinct non-empty Key16 in row order; once a
		/// non-null list exists it is returned unchanged even if AColorIndex changed later.
		/// </summary>
		public List<Tuple<Key16, int>> GetFirstColorRows()
		{
			if (this.colorsRowList != null)
			{
				return this.colorsRowList;
			}
			// keine Segmente mit Null-Modulen
			HashSet<Key16> colors = new HashSet<Key16>();

			// die ersten 3 Zeilen enthalten hier keine gültigen Farben mehr
			for (int rowI = 3; rowI < aColorIndex.Count; rowI++)
			{
				// hier in der Schleife auch nach der ersten Farbe suchen,
				if (!Key16.Empty.Key.Equals(aColorIndex[rowI].Key) && !colors.Contains(aColorIndex[rowI]))
				{
					colors.Add(aColorIndex[rowI]);
					// The list is created only when a color is found, so with no colors the method
					// returns null and the next call scans again.
					if (this.colorsRowList == null)
					{
						this.colorsRowList = new List<Tuple<Key16, int>>();
					}
					this.colorsRowList.Add(new Tuple<Key16, int>(aColorIndex[rowI], rowI));

				}
			}
			return this.colorsRowList;
		}
		/// <summary>
		/// Null until CalculateColorsHeightList runs, and again after Init.
		/// </summary>
		public List<Tuple<Key16, int>> GetColorsHeightList()
		{
			return this.colorsHeightList;
		}
		/// <summary>
		/// For each color from GetFirstColorRows, height is the 1-based position of that color's
		/// first row inside its dictionary row list; e.g. RowIndex values 10, 12, 14 with first row
		/// 12 give height 2. A missing color or row gives 1.
		/// </summary>
		public void CalculateColorsHeightList(Dictionary<Key16, List<Tuple<IRowData, uint>>> dictModuleColorRows)
		{
			// Replaced on every call, so a null dictionary or no colors leaves an empty list
			// rather than null.
			this.colorsHeightList = new List<Tuple<Key16, int>>();
			if (dictModuleColorRows == null)
			{
				return;
			}
			this.GetFirstColorRows()?.ForEach((i) =>
			{
				if(dictModuleColorRows.TryGetValue(i.Item1, out var rows))
				{
					var idx=rows.FindIndex(r => i.Item2 == r.Item1.RowIndex);
					if (-1 != idx)
					{
						this.colorsHeightList.Add(new Tuple<Key16, int>(i.Item1, idx+1));
					}
					else
					{
						this.colorsHeightList.Add(new Tuple<Key16, int>(i.Item1, 1));
					}
				}
				else
				{
					this.colorsHeightList.Add(new Tuple<Key16, int>(i.Item1, 1));
				}
			});

		}
		/// <summary>
		/// Allocates Height rows of Width entries, all false, on first call and returns the same
		/// array afterwards; while Width or Height is 0 it returns null and allocates nothing.
		/// </summary>
		public bool[][] GetEnableVector()
		{
			if (aEnableVector != null)
			{
				return aEnableVector;
			}

			if (0 != Width && 0 != Height)
			{
				aEnableVector = new bool[Height][];
				for (int rowI = 0; rowI < Height; rowI++)
				{
					aEnableVector[rowI] = new bool[Width];
				}
			}
			return aEnableVector;
		}

		/// <summary>
		/// Without isCollective, the four known ranges map to themselves. With isCollective, either
		/// repeat range gives RepeatRange on the first entry and RepeatRange2 after it, and
		/// EndRange gives StartRange on the first entry and EndRange after it; all other inputs
		/// give Undefined.
		/// </summary>
		public MaSegmentRange GetTheMaskRangeMark(MaSegmentRange eSegmentRange, bool isCollective, bool isFirstEntry)
		{
			if (isCollective == false)
			{
				switch (eSegmentRange)
				{
					case MaSegmentRange.StartRange:
						return MaSegmentRange.StartRange;
					case MaSegmentRange.RepeatRange:
						return MaSegmentRange.RepeatRange;
					case MaSegmentRange.RepeatRange2:
						return MaSegmentRange.RepeatRange2;
					case MaSegmentRange.EndRange:
						return MaSegmentRange.EndRange;
					default:
						break;
				}
			}
			else if (MaSegmentRange.RepeatRange == eSegmentRange || MaSegmentRange.RepeatRange2 == eSegmentRange || MaSegmentRange.EndRange == eSegmentRange)
			{
				if (MaSegmentRange.RepeatRange == eSegmentRange || MaSegmentRange.RepeatRange2 == eSegmentRange)
				{
					if (isFirstEntry == true)
						return MaSegmentRange.RepeatRange;
					else
						return MaSegmentRange.RepeatRange2;
				}
				else
				{
					// EndRange
					if (isFirstEntry == true)
						return MaSegmentRange.StartRange;
					else
						return MaSegmentRange.EndRange;
				}
			}

			return MaSegmentRange.Undefined;
		}

		public bool IsConnected(int nKRow)
		{
			// Rows outside AConnect count as not connected instead of throwing.
			if (nKRow < 0 || nKRow >= aConnect.Count)
			{
				return false;
			}
			return 0 != aConnect[nKRow];
		}

		/// <summary>
		/// True only for a connected row whose byte appears in no earlier row; with AConnect 0, 5,
		/// 5, 7, rows 1 and 3 give true and row 2 gives false.
		/// </summary>
		public bool IsConnectedFirstRow(int nKRow)
		{
			if (nKRow < 0 || nKRow >= aConnect.Count)
			{
				return false;
			}
			if (nKRow == 0)
			{
				return 0 != aConnect[nKRow];
			}
			if (aConnect[nKRow] == 0)
			{
				return false;
			}
			byte currUid = aConnect[nKRow];
			for (int rowi = nKRow - 1; 0 <= rowi; rowi--)
			{
				if (currUid == aConnect[rowi])
				{
					return false;
				}
			}
			return true;
		}
	}
}
