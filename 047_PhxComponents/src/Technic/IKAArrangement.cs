using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Phx.Components.Technic
{
	/// <summary>
	/// This class implements the functionality of the KA access. It supports the access to the
	/// features of the global or local module arrangements. A given module arrangement is based
	/// on their segments to determine additional or modified features that are not tracked
	/// within the persistent arrangements (like reference row ids).
	/// </summary>
	public interface IKAArrangement
	{
		/// <summary>
		/// The module arrangement being accessed. IsGlobalKA, IsGlobalStartKA and
		/// IsKnitAndWearModePat must be set before UpdateDataAndSetReferenzRowId is called.
		/// </summary>
		IModuleArrangementData KA { get; set; }

		IStateDataBase StateDataPat { get; set; }

		bool IsGlobalKA { get; set; }

		bool IsGlobalStartKA { get; set; }

		bool IsKnitAndWearModePat { get; set; }

		int KaNumber { get; set; }

		int MaxVisualRow { get; set; }

		int OldSizeKA { get; set; }

		/// <summary>
		/// Sets KnitRowReferenceInKA as a side effect, so read that property only after this call.
		/// </summary>
		int GetKnitRowReferenceId(bool testAndSet = false);

		/// <summary>
		/// the visual row if for the referenced NA.
		/// This is set by GetKnitRowReferenceId()
		/// </summary>
		IRowData KnitRowReferenceInKA { get; set; }

		int TransferRowReferenceInKA { get; set; }

		int LastKnitCastOffLoopSinkingRow { get; set; }

		IRowData ReferenceKnitRowInVisualRow { get; set; }

		int RowsUp { get; set; }

		int RowsDown { get; set; }

		bool IsAdditionalNaColorInserted { get; set; }

		/// <summary>
		/// Get TfReferenzRow in the visual row
		/// </summary>
		int GetTransferRowReferenceId();

		int GetLastKnitCastOffLoopSinkingRowId();

		int GetLastKnittingRowId();

		/// <summary>
		/// With (redToKnit) the red Rows are converted into knitting rows for local Arrangements VRow, SRow.
		/// The Visual rows are recalculated from the given segments,
		/// isGlobalKA, isGlobalStartKA and IsKnitAndWearModePat must be set before calling.
		/// For compatibility reasons the references to knit and nonknit rows for local KAs are updated too.
		/// Predecessor = KA::RecalcRowsIfVRow   (version 17)
		/// Predecessor = KA::CalculateReferenzRowId   (version 19)
		/// </summary>
		void UpdateDataAndSetReferenzRowId(bool hasSetSymbolExecuteRowOverwriteRef, bool acceptNoKnitRows = false);

		/// <summary>
		/// Validate the KAArrangement for correct needle selector entries.
		/// </summary>
		/// <param name="onlyNaColorKAArrangement">True for validating the KAArrangement only with NA-Colors, false if all KAArrangements should be checked</param>
		void ValidateKAArrangement(bool onlyNaColorKAArrangement);

		/// <summary>
		/// Get nxk For Reference-RowId
		/// Attention: KA::RecalcRowsIfVRow must be called in advance.
		/// </summary>
		/// <param name="nx">the position nx</param>
		/// <returns>Returns the Knit Reference Row</returns>
		int GetKnitRowReferenceInKASegment(int nx);

		/// <returns> the Row-index of first exchange row. -1 if it does not exist </returns>
		int GetKaFirstExcRowIndex();

		/// <returns> the Row-index of beginning of research area. -1 if it does not exist </returns>
		int GetKaSearchRowIndex();

		/// <summary>
		/// Like the other row index getters, the result is expected to be -1 when the row is
		/// absent.
		/// </summary>
		int GetKaRepeatRowIndex();

		int GetKaAttributRowIndex();

		/// <returns> for given nx the transer row before this Knitting element </returns>
		int GetFirstTransfRowSeg(int nx, bool bOrginal = false);

		#region I/II/III  Segments access

		/// <summary>
		/// Retrieve the list of segments (see II) for the kind of the current KA,
		/// If a local KA has an auto inserted NA in visualrows -> return clone segment list, because it must not modified.
		/// </summary>
		[NotNull]
		IReadOnlyList<IKeKaSegment> GetSegments();

		/// <summary>
		/// Retrieve the segment at the given position. If there are some parts of
		/// the KNITTING  ELEMENT outside the registerd segments (III) it returns NULL.
		/// </summary>
		IKeKaSegment GetSegAtPosition(int nx);

		/// <summary>
		/// The segment queries take a needle position nx. GetSegAtPosition returns null outside the
		/// registered segments.
		/// </summary>
		ushort GetKeKeySeg(int nx);

		/// <summary>
		/// Retrieve the visual row at the given position
		/// </summary>
		int GetVisualRowSeg(int nx);

		int GetCoverWidthSeg(int nx);

		/// <summary>
		/// Retrieve the current attribute, if there is one in the 
		/// given  segment at the given position.
		/// </summary>
		AttribSide? GetAttributeSideSeg(int nx);

		#endregion

		/// <summary>
		/// Remove all color assignments from the given ModuleArrangement.
		/// Make all color assingnments that have no corresponding modul (for example deleting a ke without deleting the KA).
		/// This will fix issue BPS-47636 when loading a corrupt pattern file.
		/// </summary>
		void InValidateSegmentDataIfKeKeyIsNotInDictionary(IKeKaSegment pMMS);

		/// <summary>
		/// Number of needle beds, used to size the outer dimension of enable vectors.
		/// </summary>
		int GetNeedleBedCount();

		bool HasHandleWithNaColor();

		bool IsKAArrangementWithNaColor();

		IReadOnlyList<Tuple<Key16, int>> GetColorsHeightList( IKeKaSegment pMMS );

		IRowInfoData[] GetKeRowInfoData(bool bRecalc = false);

		/// <summary>
		/// pEnableVector is a jagged array and is modified in place. firstRepeatRangePos reports
		/// the first position of the repeat range.
		/// </summary>
		void MaskEnableVector(IKeKaSegment pMMS, MaSegmentRange eSegmentRange, AttribSide side, int segmentRangeLen, bool[][] pEnableVector, bool isAccurately, out int firstRepeatRangePos);

		void MaskEnableVector(IKeKaSegment pMMS, int startColumn, int length, bool[][] pEnableVector, bool isEnable = true);

		/// <summary>
		/// Sets every entry of the enable vector for the segment to value, typically before it is
		/// masked.
		/// </summary>
		void InitEnableVector(IKeKaSegment pMMS, bool[][] pEnableVector, bool value);

		void InitializeReferenceRow(int colStart, int count);

		// Calculates the values for colStart, lenStart, colEnd and lenEnd in all side and border cases
		void GetInsertDatas(int colFirstLeft, int colRepeat, int colRepeat2, int xSize, int lenRepeatReference, int lenRepeatReference2, int lenRepeat, int lenRepeat2, AttribSide side, KwMasterAndDocking kwMasterDocking, KwMasterAndDocking kwMasterDockingBase, out int colStart, out int lenStart, out int colEnd, out int lenEnd);

		// Helper methodes for  CaCaRowConverter
		IReadOnlyDictionary<Key16, List<Tuple<IRowData, uint>>> GetColorAssignmentsFromModuleSegments();

		/// <summary>
		/// Returns rows paired with positions where a needle action of the given color can be
		/// inserted.
		/// </summary>
		IReadOnlyList<Tuple<IRowData, uint>> GetRowsWithColorForNaInsertion(Key16 color);

		// Helper methodes for KaDisplaySplitter2
		bool GetBorderRows(ModulGroup group, out IRowData lowerBorderRow, out IRowData upperBorderRow, out IRowData prevRangeLastRow);

		/// <summary>
		/// Sets the first and last row of the group, to be read back through GetBorderRows.
		/// </summary>
		void SetFirstAndLastRow(ModulGroup group, IRowData firstRow, IRowData lastRow);
	}
}
