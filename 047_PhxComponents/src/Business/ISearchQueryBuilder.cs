using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Phx.Components.Business;

///<summary>
/// Module for creating Search Query Strings for search in rows
/// </summary>
[Guid("9fdf8941-0690-4cfd-9f55-75ed5a528cc1")]
public interface ISearchQueryBuilder
{
	# region Complete rows search
	///<summary>
	///Search in row by index
	/// </summary>
	string SearchRowByIndex(int rowIndex);
	///<summary>
	///Search in row by id
	/// </summary>
	string SearchRowById(uint rowId);
	///<summary>
	///Search in rows by index from rowIndex to rowIndex (inclusive)
	/// </summary>
	string SearchRowsByIndex(int startRowIndex, int endRowIndex);
	///<summary>
	///Search in rows by id from rowId to rowId (inclusive)
	/// </summary>
	string SearchRowsById(uint startRowId, uint endRowId);

	///<summary>
	///Search in rows by id each rowId in rowId array
	/// </summary>
	string SearchRowsById(uint[] rowIds);

	///<summary>
	///Search in rows by index each index in rowIndexes array
	/// </summary>
	string SearchRowsByIndex(int[] rowIndexes);
	#endregion
	# region Search in choosen columns
	///<summary>
	///Search in specific columns by ids each columnId in columnIds array
	/// </summary>
	string SearchColumnsById(uint[] columnIds);
	///<summary>
	///Search in specific columns by indexes each columnIndex in columnIndexes array
	/// </summary>
	string SearchColumnsByIndex(int[] columnIndexes);
	#endregion
	#region Search in limited search range
	///<summary>
	///Search in point with column and row index
	/// </summary>
	string SearchPointByIndex(int columnIndex, int rowIndex);
	///<summary>
	///Search in point with column and row id
	/// </summary>
	string SearchPointById(uint columnId, uint rowId);
	///<summary>
	///Search in rectangle with lowerLeftColumnIndex, lowerLeftRowIndex, upperRightColumnIndex, upperRightRowIndex (the edges are inclusive)
	/// </summary>
	string SearchRectangleByIndex(int lowerLeftColumnIndex, int lowerLeftRowIndex, int upperRightColumnIndex, int upperRightRowIndex);
	///<summary>
	///Search in rectangle with lowerLeftColumnId, lowerLeftRowId, upperRightColumnId, upperRightRowId (the edges are inclusive)
	/// </summary>
	string SearchRectangleById(uint lowerLeftColumnId, uint lowerLeftRowId, uint upperRightColumnId, uint upperRightRowId);
	#endregion
	# region Search in parameter-list
	///<summary>
	///Search color with this key
	/// </summary>
	string SearchColor(Key16 keyOfColor);

    /// <summary>
    /// Search column with existing color and specific needle action (all NeedleActionIds must exist)
    /// Front and rear needle actions will be combined with and-logic 
    /// Front and/or rear can be filled with null, then only one needle action is checked
    /// </summary>
    string SearchColorAndNeedleAction(Key16? keyOfColor, NeedleActionId? naFront, NeedleActionId? naRear);

    /// <summary>
    /// Search column with existing color and/or specific needle action (all NeedleActionIds must exist)
    /// Front and rear needle actions will be combined with or-logic 
    /// Front and/or rear can be filled with null, then only one needle action is checked
    /// </summary>
    string SearchColorOrNeedleAction(Key16? keyOfColor, NeedleActionId? naFront, NeedleActionId? naRear);
	
    ///<summary>
	///Search knitting elemnt with this keyKey 
	/// </summary>
	string SearchKeKey(KeKey16 keKey);

	/// <summary>
	/// Search "needleAction" (with both position of exactly match, in other word the condition is that "needleActionFront" at front and "needleActionRear" at rear. "needleAction" will be e.x. "H_H" )
	/// </summary>
	string SearchNeedleAction(NeedleActionId needleActionFront, NeedleActionId needleActionRear);

	/// <summary>
	/// Searches inside selected region by use of or or logic between every selected cell
	/// </summary>
	string SearchSelectionFromPositionByIndex(int columnIndex, int rowIndex, bool useOrLogic = false, bool isRackingMode = false);

	/// <summary>
	/// Searches inside selected region by use of or or logic between every selected cell
	/// </summary>
	string SearchSelectionFromPositionById(uint columnId, uint rowId, bool useOrLogic = false, bool isRackingMode = false);

	/// <summary>
	/// Searches inside selected region by use of or or logic between every selected cell
	/// </summary>
	string SearchSelectionFromPosition(bool useOrLogic = false, bool isRackingMode = false);
	#endregion
	#region Search of jacquard keys
	///<summary>
	///Search jacquard keys from startRowIndex to endRowIndex (inclusive)
	/// </summary>
	string SearchJacquardsByIndex(HashSet<Key16> jacKeys, int startRowIndex, int endRowIndex);
	///<summary>
	///Search jacquard keys from startRowId to endRowId (inclusive)
	/// </summary>
	string SearchJacquardsById(HashSet<Key16> jacKeys, uint startRowId, uint endRowId);
	///<summary>
	///Search jacquard key jacKey from startRowIndex to endRowIndex (inclusive)
	/// </summary>
	string SearchJacquardByIndex(Key16 jacKey, int startRowIndex, int endRowIndex);
	///<summary>
	///Search jacquard key jacKey from startRowId to endRowId (inclusive)
	/// </summary>
	string SearchJacquardById(Key16 jacKey, uint startRowId, uint endRowId);
	# endregion
	#region Search of ND facette values
	///<summary>
	///Search needle data kinds with their values from startRowId to endRowId (inclusive)
	/// </summary>
	string SearchNeedleDataKindsById(List<(NeedleDataKind ndKind, object value)> needleDataKinds, uint startRowId, uint endRowId);
    # endregion
    # region search of CD values
	#region SearchControlDataToSetByRowId
	/// <summary>
    /// Outputs a search string consisting of a std::bitset/Format16 search query and 00_000_Index to be searched for,
    /// where the value specified in cdValue is searched for.
    /// </summary>
    /// <param name="rowId">specified rowId</param>
    /// <param name="controlDataToSet">controlDataToSet to set</param>
    /// <returns>search string</returns>
	string SearchControlDataToSetByRowId(uint rowId, ControlDataKind controlDataToSet);

    /// <summary>
    /// Outputs a search string consisting of a std::bitset/Format16 search query and 00_000_Index to be searched for,
    /// where the value specified in cdValue is searched for.
    /// </summary>
    /// <param name="rowId">specified rowId</param>
    /// <param name="controlDataToSet">controlDataToSet to set</param>
    /// <returns>search string</returns>
	string SearchControlDataToSetByRowId(uint rowId, ControlDataKind[] controlDataToSet);
	#endregion
	#region SearchControlDataToSetByRowIndex
	/// <summary>
    /// Outputs a search string consisting of a std::bitset/Format16 search query and 00_000_Index to be searched for,
    /// where the value specified in cdValue is searched for.
    /// </summary>
    /// <param name="rowIndex">specified rowIndex</param>
    /// <param name="controlDataToSet">controlDataToSet to set</param>
    /// <returns>search string</returns>
	string SearchControlDataToSetByRowIndex(int rowIndex, ControlDataKind controlDataToSet);

    /// <summary>
    /// Outputs a search string consisting of a std::bitset/Format16 search query and 00_000_Index to be searched for,
    /// where the value specified in cdValue is searched for.
    /// </summary>
    /// <param name="rowIndex">specified rowIndex</param>
    /// <param name="controlDataToSet">controlDataToSet to set</param>
    /// <returns>search string</returns>
	string SearchControlDataToSetByRowIndex(int rowIndex, ControlDataKind[] controlDataToSet);
	#endregion
	#region SearchControlDataToSetByRowIds
	/// <summary>
    /// Outputs a search string consisting of a std::bitset/Format16 search query and 00_000_Index to be searched for,
    /// where the value specified in cdValue is searched for.
    /// </summary>
    /// <param name="rowIds">specified elments as arrays</param>
    /// <param name="controlDataToSet">controlDataToSet to set</param>
    /// <returns>search string</returns>
	string SearchControlDataToSetByRowId(uint[] rowIds, ControlDataKind controlDataToSet);

    /// <summary>
    /// Outputs a search string consisting of a std::bitset/Format16 search query and 00_000_Index to be searched for,
    /// where the value specified in cdValue is searched for.
    /// </summary>
    /// <param name="rowIds">specified elments as arrays</param>
    /// <param name="controlDataToSet">controlDataToSet to set</param>
    /// <returns>search string</returns>
	string SearchControlDataToSetByRowId(uint[] rowIds, ControlDataKind[] controlDataToSet);
	#endregion
	#region SearchControlDataToSetByRowIndexes
	/// <summary>
    /// Outputs a search string consisting of a std::bitset/Format16 search query and 00_000_Index to be searched for,
    /// where the value specified in cdValue is searched for.
    /// </summary>
    /// <param name="rowIndexes">specified elments as arrays</param>
    /// <param name="controlDataToSet">controlDataToSet to set</param>
    /// <returns>search string</returns>
	string SearchControlDataToSetByRowIndex(int[] rowIndexes, ControlDataKind controlDataToSet);

    /// <summary>
    /// Outputs a search string consisting of a std::bitset/Format16 search query and 00_000_Index to be searched for,
    /// where the value specified in cdValue is searched for.
    /// </summary>
    /// <param name="rowIndexes">specified elments as arrays</param>
    /// <param name="controlDataToSet">controlDataToSet to set</param>
    /// <returns>search string</returns>
	string SearchControlDataToSetByRowIndex(int[] rowIndexes, ControlDataKind[] controlDataToSet);
    #endregion
    # endregion
    # region search For Special Features
    # region search of formFlags
	/// <summary>
	/// Outputs a search string consisting of a std::bitset/Format16 search query, ND_INDEX_FORM_FLAGS and the corresponding value ndValue to be searched for,
	/// where the value specified in formFlags is searched for. Please note that in contrast to the search for search for all the flags set are taken into account
	/// and that ndIndex cannot be chosen if flags are explicitly to be searched for.
	/// </summary>
	string SearchFormFlags(FormFlags formFlag, bool useFlaggedSearch);

	/// <summary>
	/// Outputs a unified search string containing all found data as an active element found in the text search.
    /// </summary>
	string SearchFormFlagsWithFormModules(KeKey16 formModuleKey, FormFlags formFlag);
    #endregion
	#endregion
}
