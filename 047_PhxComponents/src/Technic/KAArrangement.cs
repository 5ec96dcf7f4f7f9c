using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic.RowInfoDataNsp;

namespace Phx.Components.Technic
{
	/// <summary>
	/// Access to one module arrangement (KA) for the KA creation chain (written: declared nowhere in
	/// the first commit; KACreateUtil, KACreate, ProcessUnitExpandKa and MASegments use it through
	/// IKAArrangement and a few members of the class). It reads the arrangement as the built code
	/// writes it: rows 0 to 2 are the function rows (attribute, repeat and search row, by
	/// ModuleAttributeId, as KACreateUtil writes a module's attributes into them), column 0 is the
	/// leading column, and every other column carries the module key and the module's visual row
	/// (KeKey / KeOffsetY) of the module placed there. A segment is a run of columns that hold the
	/// same module key and visual row, or the same needle actions and colour for a needle-action
	/// module without key. The row kinds of a segment are KEAreaTyp values (RowInfoData.GetKEAreaTyp
	/// over the segment's columns).
	/// </summary>
	public class KAArrangement : IKAArrangement
	{
		/// <summary>
		/// The number of function rows in front of the module rows (MASegments and KeKaSegment
		/// read module data from row 3 on).
		/// </summary>
		private const int FunctionRowCount = (int)ModuleAttributeId.MaxId;

		/// <summary>
		/// The value the callers test for "no such row" in the transfer row queries.
		/// </summary>
		private const int NoTransferRow = -3;

		private readonly IKEInsert ik;
		private readonly Dictionary<ModulGroup, Tuple<IRowData, IRowData>> groupRows = new Dictionary<ModulGroup, Tuple<IRowData, IRowData>>();

		private IModuleArrangementData ka;
		private List<KeKaSegment> segments;
		private IRowInfoData[] kaIRowInfoData;

		public KAArrangement(IStateDataBase statePat, IKEInsert ik, IKACreateUtil kaCreateUtil)
		{
			StateDataPat = statePat;
			this.ik = ik;
			MaxVisualRow = -1;
			KnitRowReferenceInKA = null;
			TransferRowReferenceInKA = NoTransferRow;
			LastKnitCastOffLoopSinkingRow = -1;
		}

		#region Properties

		public IModuleArrangementData KA
		{
			get => ka;
			set
			{
				ka = value;
				segments = null;
				kaIRowInfoData = null;
				groupRows.Clear();
			}
		}

		public IStateDataBase StateDataPat { get; set; }

		public bool IsGlobalKA { get; set; }

		public bool IsGlobalStartKA { get; set; }

		public bool IsKnitAndWearModePat { get; set; }

		public int KaNumber { get; set; }

		public int MaxVisualRow { get; set; }

		public int OldSizeKA { get; set; }

		public IRowData KnitRowReferenceInKA { get; set; }

		public int TransferRowReferenceInKA { get; set; }

		public int LastKnitCastOffLoopSinkingRow { get; set; }

		public IRowData ReferenceKnitRowInVisualRow { get; set; }

		public int RowsUp { get; set; }

		public int RowsDown { get; set; }

		public bool IsAdditionalNaColorInserted { get; set; }

		/// <summary>
		/// The row infos of the arrangement's rows, by row index.
		/// </summary>
		public IRowInfoData[] KaIRowInfoData => GetKeRowInfoData();

		private int NrOfRows => ka?.StateData?.NrOfRows ?? 0;

		#endregion

		#region Row queries

		public IRowInfoData[] GetKeRowInfoData(bool bRecalc = false)
		{
			if ((kaIRowInfoData == null || bRecalc) && ka?.StateData != null)
			{
				var rows = ka.StateData.Rows;
				kaIRowInfoData = new IRowInfoData[rows.Count];
				for (int i = 0; i < rows.Count; i++)
				{
					kaIRowInfoData[i] = ik.GetRowInfoDataI(rows[i], ka.StateData);
				}
			}
			return kaIRowInfoData ?? Array.Empty<IRowInfoData>();
		}

		/// <summary>
		/// The reference knit row: the first knitting row from the first exchange row on; with
		/// testAndSet the first exchange row stands in when the arrangement knits nowhere (the
		/// callers index the row infos with the result). Sets KnitRowReferenceInKA.
		/// </summary>
		public int GetKnitRowReferenceId(bool testAndSet = false)
		{
			var infos = GetKeRowInfoData();
			int first = Math.Max(GetKaFirstExcRowIndex(), 0);
			for (int i = first; i < infos.Length; i++)
			{
				if (infos[i].IsKnitRow)
				{
					KnitRowReferenceInKA = infos[i].IRowData;
					return i;
				}
			}
			if (testAndSet && first < infos.Length)
			{
				KnitRowReferenceInKA = infos[first].IRowData;
				return first;
			}
			KnitRowReferenceInKA = null;
			return -1;
		}

		public int GetTransferRowReferenceId()
		{
			var infos = GetKeRowInfoData();
			TransferRowReferenceInKA = NoTransferRow;
			for (int i = Math.Max(GetKaFirstExcRowIndex(), 0); i < infos.Length; i++)
			{
				if (infos[i].IsTransferRow)
				{
					TransferRowReferenceInKA = i;
					break;
				}
			}
			return TransferRowReferenceInKA;
		}

		public int GetLastKnitCastOffLoopSinkingRowId()
		{
			var infos = GetKeRowInfoData();
			LastKnitCastOffLoopSinkingRow = -1;
			for (int i = infos.Length - 1; Math.Max(GetKaFirstExcRowIndex(), 0) <= i; i--)
			{
				if (infos[i].IsKnitRow || infos[i].IsCastOffLoopSinkRow)
				{
					LastKnitCastOffLoopSinkingRow = i;
					break;
				}
			}
			return LastKnitCastOffLoopSinkingRow;
		}

		public int GetLastKnittingRowId()
		{
			var infos = GetKeRowInfoData();
			for (int i = infos.Length - 1; Math.Max(GetKaFirstExcRowIndex(), 0) <= i; i--)
			{
				if (infos[i].IsKnitRow)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// The first row after the function rows; -1 when the arrangement has none.
		/// </summary>
		public int GetKaFirstExcRowIndex() => FunctionRowCount < NrOfRows ? FunctionRowCount : -1;

		public int GetKaSearchRowIndex() => FunctionRowIndex(ModuleAttributeId.Search);

		public int GetKaRepeatRowIndex() => FunctionRowIndex(ModuleAttributeId.Repeat);

		public int GetKaAttributRowIndex() => FunctionRowIndex(ModuleAttributeId.Attribut);

		/// <summary>
		/// Recomputes the row infos and the segments, and sets the reference rows: the knit
		/// reference (or the row marked as execute row overwrite reference, when the caller set that
		/// symbol), the transfer reference, the last knit/cast-off row and the rows above and below
		/// the reference. Without knitting rows the reference stays unset when acceptNoKnitRows.
		/// </summary>
		public void UpdateDataAndSetReferenzRowId(bool hasSetSymbolExecuteRowOverwriteRef, bool acceptNoKnitRows = false)
		{
			if (ka?.StateData == null)
			{
				return;
			}
			GetKeRowInfoData(true);
			int reference = -1;
			if (hasSetSymbolExecuteRowOverwriteRef)
			{
				reference = FindRowBySymbol(s => s.IsExecuteRowOverwriteRef());
				if (0 <= reference)
				{
					KnitRowReferenceInKA = ka.StateData.GetRowByIndex(reference);
				}
			}
			if (reference < 0)
			{
				reference = GetKnitRowReferenceId(!acceptNoKnitRows);
			}
			ReferenceKnitRowInVisualRow = KnitRowReferenceInKA;
			RowsDown = reference < 0 ? 0 : reference - Math.Max(GetKaFirstExcRowIndex(), 0);
			RowsUp = reference < 0 ? 0 : NrOfRows - reference - 1;
			GetTransferRowReferenceId();
			GetLastKnitCastOffLoopSinkingRowId();
			segments = BuildSegments(reference);
		}

		#endregion

		#region Segments

		[JetBrains.Annotations.NotNull]
		public IReadOnlyList<IKeKaSegment> GetSegments()
		{
			return Segments;
		}

		public IKeKaSegment GetSegAtPosition(int nx) => GetSegAtPos(nx);

		/// <summary>
		/// The segment holding the column, null outside the registered segments.
		/// </summary>
		public KeKaSegment GetSegAtPos(int nx)
		{
			return Segments.FirstOrDefault(s => s.XStart <= nx && nx < s.XStart + s.Width);
		}

		public ushort GetKeKeySeg(int nx) => GetSegAtPos(nx)?.KeKeySegment.Key ?? KeKey16.Empty.Key;

		public int GetVisualRowSeg(int nx) => GetSegAtPos(nx)?.VisualRowSegment ?? -1;

		public int GetCoverWidthSeg(int nx) => GetSegAtPos(nx)?.CoverWidthSegment ?? 0;

		public AttribSide? GetAttributeSideSeg(int nx) => GetSegAtPos(nx)?.AttributeSideSegment;

		public int GetKnitRowReferenceInKASegment(int nx)
		{
			var seg = GetSegAtPos(nx);
			return seg != null && seg.IsSegmentDataValid() ? seg.KnitRowReferenceSegment : GetKnitRowReferenceId();
		}

		/// <summary>
		/// The first transfer row of the segment at the column; NoTransferRow (-3) when there is no
		/// segment or it has no transfer row.
		/// </summary>
		public int GetFirstTransfRowSeg(int nx, bool bOrginal = false)
		{
			int row = GetSegAtPos(nx)?.GetFirstTransferRow(bOrginal) ?? NoTransferRow;
			return row < 0 ? NoTransferRow : row;
		}

		/// <summary>
		/// The last knitting or cast-off/loop-sinking row of the segment at the column, else of the
		/// whole arrangement.
		/// </summary>
		public int GetLastKnitAbwKulRowSeg(int nx, bool bOrginal)
		{
			var seg = GetSegAtPos(nx);
			return seg != null ? seg.GetLastKnitCastOffLoopSinkingRow(bOrginal) : GetLastKnitCastOffLoopSinkingRowId();
		}

		public void InValidateSegmentDataIfKeKeyIsNotInDictionary(IKeKaSegment pMMS)
		{
			if (pMMS == null || ka == null || KeKey16.Empty.Key == pMMS.KeKeySegment.Key)
			{
				return;
			}
			if (Guid.Empty == ka.GetKnittingElementAssignment(new Key16(pMMS.KeKeySegment.Key)))
			{
				pMMS.InValidateSegmentData();
			}
		}

		/// <summary>
		/// Checks the module segments (only the needle-action segments with colour when asked) and
		/// invalidates those whose module is not assigned in the arrangement.
		/// </summary>
		public void ValidateKAArrangement(bool onlyNaColorKAArrangement)
		{
			foreach (var seg in Segments.Where(s => !onlyNaColorKAArrangement || s.IsSegmentWithNaAndColor))
			{
				InValidateSegmentDataIfKeKeyIsNotInDictionary(seg);
			}
		}

		public bool IsKAArrangementWithNaColor() => Segments.Any(s => s.IsSegmentWithNaAndColor);

		public bool HasHandleWithNaColor() => IsAdditionalNaColorInserted || IsKAArrangementWithNaColor();

		/// <summary>
		/// Per colour of the module segments: the arrangement rows that knit it with the column id of
		/// the segment's first column.
		/// </summary>
		public IReadOnlyDictionary<Key16, List<Tuple<IRowData, uint>>> GetColorAssignmentsFromModuleSegments()
		{
			return BuildColorAssignments();
		}

		public IReadOnlyList<Tuple<IRowData, uint>> GetRowsWithColorForNaInsertion(Key16 color)
		{
			return BuildColorAssignments().TryGetValue(color, out var rows) ? rows : null;
		}

		public IReadOnlyList<Tuple<Key16, int>> GetColorsHeightList(IKeKaSegment pMMS)
		{
			if (pMMS == null)
			{
				return null;
			}
			pMMS.CalculateColorsHeightList(BuildColorAssignments());
			return pMMS.GetColorsHeightList();
		}

		/// <summary>
		/// The segments of the new columns colStart .. colStart + count - 1 get their reference rows
		/// anew.
		/// </summary>
		public void InitializeReferenceRow(int colStart, int count)
		{
			if (ka?.StateData == null)
			{
				return;
			}
			GetKeRowInfoData(true);
			segments = BuildSegments(GetKnitRowReferenceId(true));
			foreach (var seg in segments.Where(s => s.XStart < colStart + count && colStart < s.XStart + s.Width))
			{
				seg.InValidateSegmentData();
				SetSegmentRows(seg, GetKnitRowReferenceId(true));
			}
		}

		#endregion

		#region Row kinds of a segment

		public bool IsRowOfKnitType(IKeKaSegment seg, int row) => RowType(seg, row) == KEAreaTyp.eKnittingTyp;

		public bool IsRowOfTransferType(IKeKaSegment seg, int row) => RowType(seg, row) == KEAreaTyp.eTransferTyp;

		/// <summary>
		/// A row that does not act in the segment (don't care, undefined) is left out when rows are
		/// assigned; an empty (not-knitting) row too when the caller ignores those.
		/// </summary>
		public bool IsRowIgnorable(IKeKaSegment seg, int row, bool isStructureTransfer, bool isIgnoreNotDown)
		{
			var typ = RowType(seg, row);
			return KEAreaTyp.eDontCareTyp == typ || KEAreaTyp.eUndefinedTyp == typ || (isIgnoreNotDown && KEAreaTyp.eNichtTyp == typ);
		}

		/// <summary>
		/// Only the transfer rows of the segment belong to a transfer entry.
		/// </summary>
		public bool IsNotNecessaryForTransferEntry(IKeKaSegment seg, int row, bool isFormTransfer)
		{
			return !IsRowOfTransferType(seg, row);
		}

		/// <summary>
		/// The racking difference of the asked bed against the base bed in the arrangement row.
		/// </summary>
		public int GetShiftValue(int row, IControlDataEnums.NeedleBed eBaseBed, IControlDataEnums.NeedleBed eAskBed)
		{
			var infos = GetKeRowInfoData();
			if (row < 0 || row >= infos.Length || !(infos[row] is RowInfoData info))
			{
				return 0;
			}
			return info.GetRackingDifferenz(info.IRowData, eBaseBed, eAskBed);
		}

		#endregion

		#region Enable vectors

		public int GetNeedleBedCount() => 2;

		public void InitEnableVector(IKeKaSegment pMMS, bool[][] pEnableVector, bool value)
		{
			if (pEnableVector == null)
			{
				return;
			}
			foreach (var row in pEnableVector.Where(r => r != null))
			{
				Array.Fill(row, value);
			}
		}

		public void MaskEnableVector(IKeKaSegment pMMS, int startColumn, int length, bool[][] pEnableVector, bool isEnable = true)
		{
			if (pEnableVector == null)
			{
				return;
			}
			foreach (var row in pEnableVector.Where(r => r != null))
			{
				for (int x = Math.Max(startColumn, 0); x < startColumn + length && x < row.Length; x++)
				{
					row[x] = isEnable;
				}
			}
		}

		/// <summary>
		/// Enables the columns of one range of the segment: the start range before the repeat, the
		/// repeat range (XRepeat, LenRepeat) and the end range after it; segmentRangeLen columns of
		/// it, counted from the left on the left side and from the right on the right side
		/// (isAccurately: only when the range is that long). firstRepeatRangePos is where the repeat
		/// range starts in the segment.
		/// </summary>
		public void MaskEnableVector(IKeKaSegment pMMS, MaSegmentRange eSegmentRange, AttribSide side, int segmentRangeLen, bool[][] pEnableVector, bool isAccurately, out int firstRepeatRangePos)
		{
			firstRepeatRangePos = -1;
			if (pMMS == null || pEnableVector == null)
			{
				return;
			}
			int repeatStart = pMMS.XRepeat < 0 ? 0 : pMMS.XRepeat - pMMS.XStart;
			int repeatLen = pMMS.XRepeat < 0 ? pMMS.Width : pMMS.LenRepeat;
			firstRepeatRangePos = repeatStart;
			int from, len;
			switch (eSegmentRange)
			{
				case MaSegmentRange.StartRange:
					from = 0; len = repeatStart;
					break;
				case MaSegmentRange.RepeatRange:
				case MaSegmentRange.RepeatRange2:
					from = repeatStart; len = repeatLen;
					break;
				case MaSegmentRange.EndRange:
					from = repeatStart + repeatLen; len = pMMS.Width - from;
					break;
				default:
					return;
			}
			if (isAccurately && len < segmentRangeLen)
			{
				return;
			}
			int take = Math.Min(len, segmentRangeLen);
			MaskEnableVector(pMMS, AttribSide.RightSide == side ? from + len - take : from, take, pEnableVector, true);
		}

		/// <summary>
		/// The start part (left of the repeat) and the end part (right of the last repeat) of a
		/// module of width xSize: on the right side the start part is the repeat's leading part of
		/// the reference length, on the left side the end part is the trailing part of it.
		/// </summary>
		public void GetInsertDatas(int colFirstLeft, int colRepeat, int colRepeat2, int xSize, int lenRepeatReference, int lenRepeatReference2, int lenRepeat, int lenRepeat2, AttribSide side, KwMasterAndDocking kwMasterDocking, KwMasterAndDocking kwMasterDockingBase, out int colStart, out int lenStart, out int colEnd, out int lenEnd)
		{
			colStart = colFirstLeft;
			lenStart = Math.Max(colRepeat - colFirstLeft, 0);
			int lastRepeat = 0 <= colRepeat2 ? colRepeat2 : colRepeat;
			int lastRepeatLen = 0 <= colRepeat2 ? lenRepeatReference2 : lenRepeatReference;
			colEnd = lastRepeat + lastRepeatLen;
			lenEnd = Math.Max(xSize - colEnd, 0);
			if (AttribSide.RightSide == side)
			{
				lenStart += Math.Max(lenRepeatReference - lenRepeat, 0);
			}
			else if (AttribSide.LeftSide == side)
			{
				int rest = Math.Max(lastRepeatLen - (0 <= colRepeat2 ? lenRepeat2 : lenRepeat), 0);
				colEnd -= rest;
				lenEnd += rest;
			}
		}

		#endregion

		#region Row assignment

		/// <summary>
		/// Writes the pattern rows of an assign row into the vector of arrangement rows: the
		/// reference row at the assign row's knit reference row, ADown below it (ascending) and AUp
		/// above it. With a transfer dictionary only rows not assigned yet are filled.
		/// </summary>
		public void AssignKaRowsToVector(TAssignRow tAssignRow, MAPatternRow[] paAssignVec, bool bCATransferDefault, uint nFromRow, uint nToRow, int nx, bool isStructureTransfer, bool isKaContourTransferKA, bool isFormTransfer, bool isTransferDictionary)
		{
			if (tAssignRow == null || paAssignVec == null)
			{
				return;
			}
			int reference = (int)tAssignRow.MaKnitReferenceRow;
			int downStart = reference - tAssignRow.ADown.Count;
			for (long k = nFromRow; k <= nToRow && k < paAssignVec.Length; k++)
			{
				var entry = paAssignVec[k];
				if (entry == null || (isTransferDictionary && uint.MaxValue != entry.UidRow))
				{
					continue;
				}
				uint uid = uint.MaxValue;
				IStructStructTranfer transfer = null;
				bool isConnected = false;
				if (k == reference)
				{
					uid = tAssignRow.UidReferenceRow;
					entry.IsReferenceRow = true;
				}
				else if (k < reference && downStart <= k)
				{
					transfer = tAssignRow.ADown[(int)(k - downStart)];
				}
				else if (reference < k && k - reference - 1 < tAssignRow.AUp.Count)
				{
					int up = (int)(k - reference - 1);
					transfer = tAssignRow.AUp[up];
					isConnected = up < tAssignRow.AConnect.Count && 0 != tAssignRow.AConnect[up];
				}
				if (transfer != null)
				{
					uid = transfer.RowUid;
					entry.FormIRowData = transfer.FormIRowData;
				}
				if (uint.MaxValue == uid)
				{
					continue;
				}
				entry.UidRow = uid;
				entry.UidRowReference = tAssignRow.UidReferenceRow;
				entry.IsDefinitionRow = true;
				entry.IsConnected = isConnected;
				entry.NAShiftRear = tAssignRow.NAShiftRear;
				entry.NAShiftFront = tAssignRow.NAShiftFront;
			}
		}

		public void AssignKaRowsToVector(TAssignRow tAssignRow, MAPatternRow[] paAssignVec, bool bCATransferDefault, int nx, bool isStructureTransfer, bool isKaContourTransferKA, bool isFormTransfer, bool isTransferDictionary)
		{
			if (paAssignVec == null || paAssignVec.Length == 0)
			{
				return;
			}
			AssignKaRowsToVector(tAssignRow, paAssignVec, bCATransferDefault, 0u, (uint)(paAssignVec.Length - 1), nx, isStructureTransfer, isKaContourTransferKA, isFormTransfer, isTransferDictionary);
		}

		#endregion

		#region Module groups

		/// <summary>
		/// The first and last row stored for the group, and the last row of the group before it;
		/// false while nothing is stored for the group.
		/// </summary>
		public bool GetBorderRows(ModulGroup group, out IRowData lowerBorderRow, out IRowData upperBorderRow, out IRowData prevRangeLastRow)
		{
			lowerBorderRow = null;
			upperBorderRow = null;
			prevRangeLastRow = groupRows.TryGetValue(group - 1, out var prev) ? prev.Item2 : null;
			if (!groupRows.TryGetValue(group, out var rows))
			{
				return false;
			}
			lowerBorderRow = rows.Item1;
			upperBorderRow = rows.Item2;
			return true;
		}

		public void SetFirstAndLastRow(ModulGroup group, IRowData firstRow, IRowData lastRow)
		{
			groupRows[group] = Tuple.Create(firstRow, lastRow);
		}

		#endregion

		#region Helpers

		private List<KeKaSegment> Segments => segments ??= BuildSegments(GetKnitRowReferenceId(true));

		private SymbolId GetRowSymbol(int rowIndex)
		{
			var row = ka?.StateData?.GetRowByIndex(rowIndex);
			if (row == null || row.State.NrOfNeedles < 1)
			{
				return SymbolId.None;
			}
			return row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)[0];
		}

		private int FunctionRowIndex(ModuleAttributeId id) => (int)id < NrOfRows ? (int)id : -1;

		private int FindRowBySymbol(Func<SymbolId, bool> test)
		{
			for (int i = 0; i < NrOfRows; i++)
			{
				if (test(GetRowSymbol(i)))
				{
					return i;
				}
			}
			return -1;
		}

		private KEAreaTyp RowType(IKeKaSegment seg, int row)
		{
			if (seg?.ModulAreaTyp != null && 0 <= row && row < seg.ModulAreaTyp.Count)
			{
				return (KEAreaTyp)seg.ModulAreaTyp[row];
			}
			var infos = GetKeRowInfoData();
			if (row < 0 || row >= infos.Length)
			{
				return KEAreaTyp.eUndefinedTyp;
			}
			var info = infos[row];
			return info.IsKnitRow ? KEAreaTyp.eKnittingTyp : info.IsTransferRow ? KEAreaTyp.eTransferTyp : info.IsCastOffLoopSinkRow ? KEAreaTyp.eAbwKulTyp : info.IsEmptyOrNANotRow ? KEAreaTyp.eNichtTyp : KEAreaTyp.eUndefinedTyp;
		}

		/// <summary>
		/// Splits the columns 1 .. n-1 into runs of the same module key and visual row (the first
		/// module row that holds a key at the column decides), or for columns without key the same
		/// needle actions and front colour of the first module row that acts there.
		/// </summary>
		private List<KeKaSegment> BuildSegments(int reference)
		{
			var result = new List<KeKaSegment>();
			var state = ka?.StateData;
			if (state == null || state.NrOfNeedles < 2)
			{
				return result;
			}
			int first = Math.Max(GetKaFirstExcRowIndex(), FunctionRowCount);
			int nrOfNeedles = state.NrOfNeedles;
			var rows = state.Rows.Where(r => first <= r.RowIndex).ToList();
			var keKeys = rows.Select(r => r.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable()).ToList();
			var offsetYs = rows.Select(r => r.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable()).ToList();
			var naFronts = rows.Select(r => r.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable()).ToList();
			var naRears = rows.Select(r => r.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable()).ToList();
			var colors = rows.Select(r => r.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable()).ToList();

			(KeKey16 key, int vrow, NeedleActionId front, NeedleActionId rear, ushort color) ColumnId(int x)
			{
				for (int r = 0; r < rows.Count; r++)
				{
					if (KeKey16.Empty.Key != keKeys[r][x].Key)
					{
						return (keKeys[r][x], offsetYs[r][x], NeedleActionId.Undefined, NeedleActionId.Undefined, 0);
					}
				}
				for (int r = 0; r < rows.Count; r++)
				{
					if (NeedleActionId.Undefined != naFronts[r][x] || NeedleActionId.Undefined != naRears[r][x])
					{
						return (KeKey16.Empty, -1, naFronts[r][x], naRears[r][x], colors[r][x].Key);
					}
				}
				return (KeKey16.Empty, -1, NeedleActionId.Undefined, NeedleActionId.Undefined, 0);
			}

			KeKaSegment seg = null;
			var last = ColumnId(0);
			for (int x = 1; x < nrOfNeedles; x++)
			{
				var id = ColumnId(x);
				bool isEmpty = KeKey16.Empty.Key == id.key.Key && NeedleActionId.Undefined == id.front && NeedleActionId.Undefined == id.rear;
				bool isSame = seg != null && id.key.Key == last.key.Key && id.vrow == last.vrow && id.front == last.front && id.rear == last.rear && id.color == last.color;
				if (!isSame)
				{
					seg = null;
					if (!isEmpty)
					{
						seg = new KeKaSegment
						{
							XStart = x,
							Width = 0,
							KeKeySegment = id.key,
							VisualRowSegment = id.vrow,
							NaNaFront = id.front,
							NaNaRear = id.rear,
						};
						result.Add(seg);
					}
				}
				if (seg != null)
				{
					seg.Width++;
				}
				last = id;
			}

			foreach (var s in result)
			{
				SetSegmentRows(s, reference);
			}
			return result;
		}

		/// <summary>
		/// The per-row data of a segment: its row kinds, colours, connections, racking relations and
		/// knitting in racking, its height (the module rows acting in it) and its reference, first
		/// transfer and last knit/cast-off rows.
		/// </summary>
		private void SetSegmentRows(KeKaSegment seg, int reference)
		{
			var infos = GetKeRowInfoData();
			var areaTypes = new List<int>(infos.Length);
			var colorsOfRows = new List<Key16>(infos.Length);
			var connect = new List<byte>(infos.Length);
			var racking = new List<RackingRelation>(infos.Length);
			var vjav = new List<bool>(infos.Length);
			int height = 0;
			seg.FirstTransferRow = -1;
			seg.LastKnitCastOffLoopSinkingRow = -1;
			seg.FirstCastOffLoopSinkingRow = -1;
			for (int r = 0; r < infos.Length; r++)
			{
				var info = infos[r];
				var typ = r < FunctionRowCount ? KEAreaTyp.eUndefinedTyp : ((RowInfoData)info).GetKEAreaTyp(info, seg.XStart, seg.Width);
				areaTypes.Add((int)typ);
				var color = r < FunctionRowCount ? Key16.Empty : info.IRowData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable()[seg.XStart];
				colorsOfRows.Add(color);
				connect.Add(0);
				racking.Add(info.RackingRelationInstruction);
				vjav.Add(KnittingInRacking.IsVjaV == info.KnittingInRacking);
				if (KEAreaTyp.eKnittingTyp <= typ)
				{
					height++;
				}
				if (KEAreaTyp.eTransferTyp == typ && seg.FirstTransferRow < 0)
				{
					seg.FirstTransferRow = r;
				}
				if (KEAreaTyp.eAbwKulTyp == typ && seg.FirstCastOffLoopSinkingRow < 0)
				{
					seg.FirstCastOffLoopSinkingRow = r;
				}
				if (KEAreaTyp.eKnittingTyp == typ || KEAreaTyp.eAbwKulTyp == typ)
				{
					seg.LastKnitCastOffLoopSinkingRow = r;
				}
			}
			seg.ModulAreaTyp = areaTypes;
			seg.AColorIndex = colorsOfRows;
			seg.AConnect = connect;
			seg.ARackingRelation = racking;
			seg.AVJAV = vjav;
			seg.Height = height;
			seg.FirstTransferRowOrginal = seg.FirstTransferRow;
			seg.LastKnitCastOffLoopSinkingRowOrginal = seg.LastKnitCastOffLoopSinkingRow;
			seg.IsSingleTransferRow = 1 == areaTypes.Count(t => (int)KEAreaTyp.eTransferTyp == t);
			seg.IsSingleCastOffLoopSinkingRow = 1 == areaTypes.Count(t => (int)KEAreaTyp.eAbwKulTyp == t);
			seg.IsSegmentWithColor = colorsOfRows.Skip(FunctionRowCount).Any(c => Key16.Empty.Key != c.Key);
			int knitRow = 0 <= reference && reference < areaTypes.Count && (int)KEAreaTyp.eKnittingTyp == areaTypes[reference]
				? reference
				: areaTypes.FindIndex(t => (int)KEAreaTyp.eKnittingTyp == t);
			seg.KnitRowReferenceSegment = 0 <= knitRow ? knitRow : reference;
			SetSegmentAttributes(seg);
		}

		/// <summary>
		/// What KACreateUtil writes for a module at its first column: the side symbol in the
		/// attribute row, the search colour and the form flags (cover width) in the search row.
		/// </summary>
		private void SetSegmentAttributes(KeKaSegment seg)
		{
			var attributeRow = ka.StateData.GetRowByIndex(GetKaAttributRowIndex());
			var side = attributeRow?.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)[seg.XStart];
			seg.AttributeSideSegment = SymbolId.RightSide == side ? AttribSide.RightSide : SymbolId.LeftSide == side ? AttribSide.LeftSide : null;
			var searchRow = ka.StateData.GetRowByIndex(GetKaSearchRowIndex());
			if (searchRow != null)
			{
				seg.SearchColor = searchRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable()[seg.XStart];
				seg.CoverWidthSegment = (int)FormFlagsEncoder.GetNarrowingOverlapWidth(searchRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable()[seg.XStart]);
			}
		}

		private Dictionary<Key16, List<Tuple<IRowData, uint>>> BuildColorAssignments()
		{
			var result = new Dictionary<Key16, List<Tuple<IRowData, uint>>>();
			var state = ka?.StateData;
			if (state == null)
			{
				return result;
			}
			foreach (var seg in Segments.Where(s => s.IsSegmentWithColor && s.AColorIndex != null))
			{
				uint columnId = state.GetColumnByIndex(seg.XStart)?.ColumnId ?? uint.MaxValue;
				for (int r = FunctionRowCount; r < seg.AColorIndex.Count; r++)
				{
					var color = seg.AColorIndex[r];
					if (Key16.Empty.Key == color.Key)
					{
						continue;
					}
					if (!result.TryGetValue(color, out var list))
					{
						result[color] = list = new List<Tuple<IRowData, uint>>();
					}
					var row = state.GetRowByIndex(r);
					if (row != null && !list.Any(t => t.Item1 == row))
					{
						list.Add(Tuple.Create(row, columnId));
					}
				}
			}
			return result;
		}

		#endregion
	}
}
