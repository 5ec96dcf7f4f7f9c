using System.Collections.Generic;
using System.Runtime.InteropServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;


namespace Phx.Components.Technic
{
	/// <summary>
	/// Matches pattern rows against a module and replaces them; the matched results are written
	/// back with InsertMatchedItemsToKe.
	/// </summary>
	[Guid("EAEE463F-CDFD-4316-AB39-99569CF2EF54")]
	public interface IKEMatching
	{
		/// <summary><para>Replaces the matching result in the KecreateResult.</para></summary>
		/// <value> C sets aufrufen - Color _Yc Color.</value>
		List<MatchingInsertInfo> InsertInfo { set; }
		
		/// <summary><para>Get the list of NA-color-pairs with Origin and Target.</para></summary>
		List<MatchingOutInfo> MatchingList { get; }

		/// <summary>Inserts the matched items to the KneittingElement to create writeResult.</summary>
		/// <remarks>to insert befor use the MatchRangeToKnittingElementOrList, because this method sets the charackteristics to write</remarks>
		/// <param name="generatedKe">
		/// It must be an interface of IRegionizedModuleData, NotNull!
		/// </param>
		/// <param name="tile">The tile.</param>
		/// <param name="rowList">The row list.</param>
		/// <param name="startColumn">The start column.</param>
		/// <param name="posInDstKe">If -1, We have no archimedean spiral ???.</param>
		/// <param name="count">Archimedean spiral ???.</param>
		/// <param name="vrInTile">The visual row in the tile.</param>
		void InsertMatchedItemsToKe(IRegionizedModuleData generatedKe, KeTile tile,
			IReadOnlyCollection<IRowData> rowList, int startColumn, int posInDstKe, int count, int vrInTile);

		/// <summary><para>Perform a match-and-replace operation on a pattern row, using a module as reference.</para></summary>
		/// <remarks>
		/// Parameter module is to choose in the order of the batch:
		/// presets > symbol properties > knit element ???
		/// <para>if the rowlist (InsertInfo) is created (and not written to knit element) we have also to call MatchRangeToKnittingElementOrList().</para>
		/// </remarks>
		IModuleData MatchRangeToKnittingElementOrList(bool createList, IRowData patternRow, KeTile tile, IModuleData module, KnittingTechnology technology, out bool[] needleMatched, bool ignoreNeedleAllocation, int startRowIndex = -1, int lastRowIndex = int.MaxValue);

		/// <summary><para>Perform a match-and-replace operation on a single pattern row, using a module as reference.</para></summary>
		/// <remarks><para>This method is deprecated, use MatchRangeToKnittingElementOrList instead.</para></remarks>
		IPatternElementData MatchRange(IRowData patternRow, PhxSpan<int> rangeInPattern, KeTile tile, IModuleData module, out bool[] needleMatched, bool ignoreNeedleAllocation, int startRowIndex = -1, int lastRowIndex = int.MaxValue);
		/// <summary><para>Gets a matrix of matchinginfos.</para></summary>
		/// <remarks> 
		/// <para>Warning: you have to call InsertMatchedItemsToKe() in order to call the methods MergeInverse or MergeAttributesIn.</para>
		/// </remarks>
		/// <value> A new one (count > 0) or the source is returned.</value>
		List<MatchingOutInfo> MatchRangeList(IRowData patternRow, PhxSpan<int> rangeInPattern, KeTile tile, IModuleData module, out bool[] needleMatched, bool ignoreNeedleAllocation,
			int startRowIndex = -1, int lastRowIndex = int.MaxValue);
	}
}
