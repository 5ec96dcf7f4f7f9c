using System.Collections.Generic;
using System.Linq;
using System.Text;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business {
    /// <summary>
    /// SearchQueryBuilder. Provides methods for generation of search queries of polymorphic types.<br></br>
    /// Inherits from: ISearchQueryBuilder
    /// </summary>
    internal class SearchQueryBuilder : ISearchQueryBuilder {
        /// <summary>
        /// Initializes a new instance of the <see cref="SearchQueryBuilder"/> class.
        /// </summary>
        public SearchQueryBuilder() {
        }

        /// <summary>
        /// Search specific row by index
        /// </summary>
        /// <param name="rowIndex">index of the row</param>
        /// <returns></returns>
        public string SearchRowByIndex(int rowIndex) {
            var query = new StringBuilder($"");
            query.AppendFormat($"{SearchArgumentType.Search} ");
            // From and To carry the same index, so the range covers exactly one row.
            query.AppendFormat($"{SearchArgumentType.From} {rowIndex} ");
            query.AppendFormat($"{SearchArgumentType.To} {rowIndex} ");

            return query.ToString();
        }

        /// <summary>
        /// Search specific row by Id
        /// </summary>
        /// <param name="rowId">Id of the row</param>
        /// <returns></returns>
        public string SearchRowById(uint rowId) {
            var query = new StringBuilder($"");
            // ColumnRowIdBased must lead the query. It is what separates an id-based query from
            // the same text read as indices.
            query.AppendFormat($"{SearchArgumentType.ColumnRowIdBased} ");
            query.AppendFormat($"{SearchArgumentType.Search} ");
            query.AppendFormat($"{SearchArgumentType.From} {rowId} ");
            query.AppendFormat($"{SearchArgumentType.To} {rowId} ");

            return query.ToString();
        }

        /// <summary>
        /// Search rows in range by index
        /// </summary>
        /// <param name="startRowIndex"></param>
        /// <param name="endRowIndex"></param>
        /// <returns></returns>
        public string SearchRowsByIndex(int startRowIndex, int endRowIndex) {
            var query = new StringBuilder($"");
            query.AppendFormat($"{SearchArgumentType.Search} ");
            query.AppendFormat($"{SearchArgumentType.From} {startRowIndex} ");
            query.AppendFormat($"{SearchArgumentType.To} {endRowIndex} ");

            return query.ToString();
        }

        public string SearchRowsById(uint startRowId, uint endRowId) {
            var query = new StringBuilder($"");
            query.AppendFormat($"{SearchArgumentType.ColumnRowIdBased} ");
            query.AppendFormat($"{SearchArgumentType.Search} ");
            query.AppendFormat($"{SearchArgumentType.From} {startRowId} ");
            query.AppendFormat($"{SearchArgumentType.To} {endRowId} ");

            return query.ToString();
        }

        /// <summary>
        /// Generates a selection search query based on a given array of ID-based rows
        /// </summary>
        /// <param name="rowIds">The UInt32-array of ID-based row IDs.</param>
        public string SearchRowsById(uint[] rowIds) {
            var query = new StringBuilder($"");
            query.AppendFormat($"{SearchArgumentType.ColumnRowIdBased} ");
            query.AppendFormat($"{SearchArgumentType.SeparatedRows} ");

            // Ids are joined with commas and no spaces, and nothing follows the last one. For
            // example, {3, 7, 12} gives "3,7,12". An empty array leaves the query ending after
            // "SeparatedRows ".
            for (int i = 0; i < rowIds.Length; ++i) {
                query.AppendFormat($"{rowIds[i]}");
                if (i < rowIds.Length - 1) {
                    query.AppendFormat($",");
                }
            }

            return query.ToString();
        }

        /// <summary>
        /// Generates a search query that returns a search result by rows, referenced via a given array of row-indices.
        /// </summary>
        /// <param name="rowIndexes">The array of row indices.</param>
        public string SearchRowsByIndex(int[] rowIndexes) {
            var query = new StringBuilder($"");
            query.AppendFormat($"{SearchArgumentType.SeparatedRows} ");

            // Indices are joined with commas and no trailing separator. An empty array gives only
            // the SeparatedRows token and a space.
            for (int i = 0; i < rowIndexes.Length; ++i) {
                query.AppendFormat($"{rowIndexes[i]}");
                if (i < rowIndexes.Length - 1) {
                    query.AppendFormat($",");
                }
            }

            return query.ToString();
        }

        /// <summary>
        /// Generates a search query for a given array of ID-based column indexes.
        /// </summary>
        /// <param name="columnIds">The array with ID based column indexes.</param>
        public string SearchColumnsById(uint[] columnIds) {
            var query = new StringBuilder($"");
            query.AppendFormat($"{SearchArgumentType.ColumnRowIdBased} ");
            query.AppendFormat($"{SearchArgumentType.SeparatedColumns} ");

            // Column ids are comma-joined in the given order with no trailing separator.
            for (int i = 0; i < columnIds.Length; ++i) {
                query.AppendFormat($"{columnIds[i]}");
                if (i < columnIds.Length - 1) {
                    query.AppendFormat($",");
                }
            }

            return query.ToString();
        }

        /// <summary>
        /// Generates a search query for a given array of (generic) column indexes.
        /// </summary>
        /// <param name="columnIndexes">The array with column indexes.</param>
        public string SearchColumnsByIndex(int[] columnIndexes) {
            var query = new StringBuilder($"");
            query.AppendFormat($"{SearchArgumentType.SeparatedColumns} ");

            // Column indices are comma-joined in the given order with no trailing separator.
            for (int i = 0; i < columnIndexes.Length; ++i) {
                query.AppendFormat($"{columnIndexes[i]}");
                if (i < columnIndexes.Length - 1) {
                    query.AppendFormat($",");
                }
            }

            return query.ToString();
        }

        /// <summary>
        /// Search specific element by index
        /// </summary>
        /// <param name="columnIndex">index of the column</param>
        /// <param name="rowIndex">index of the row</param>
        /// <returns></returns>
        public string SearchPointByIndex(int columnIndex, int rowIndex) {
            var query = new StringBuilder($"");
            query.AppendFormat($"{SearchArgumentType.Search} ");
            // A point is a one-cell rectangle. From and To both hold "column,row" in that order.
            query.AppendFormat($"{SearchArgumentType.From} {columnIndex},{rowIndex} ");
            query.AppendFormat($"{SearchArgumentType.To} {columnIndex},{rowIndex} ");

            return query.ToString();
        }

        /// <summary>
        /// Search specific element by Id
        /// </summary>
        /// <param name="columnId">Id of the column</param>
        /// <param name="rowId">Id of the row</param>
        /// <returns></returns>
        public string SearchPointById(uint columnId, uint rowId) {
            var query = new StringBuilder($"");
            query.AppendFormat($"{SearchArgumentType.ColumnRowIdBased} ");
            query.AppendFormat($"{SearchArgumentType.Search} ");
            query.AppendFormat($"{SearchArgumentType.From} {columnId},{rowId} ");
            query.AppendFormat($"{SearchArgumentType.To} {columnId},{rowId} ");

            return query.ToString();
        }

        /// <summary>
        /// Search specific rectangle by index
        /// </summary>
        /// <param name="lowerLeftColumnIndex">index of the column of the lower left corner of the rectangle</param>
        /// <param name="lowerLeftRowIndex">index of the row of the lower left corner of the rectangle</param>
        /// <param name="upperRightColumnIndex">index of the column of the upper right corner of the rectangle</param>
        /// <param name="upperRightRowIndex">index of the row of the upper right corner of the rectangle</param>
        /// <returns></returns>
        public string SearchRectangleByIndex(
            int lowerLeftColumnIndex,
            int lowerLeftRowIndex,
            int upperRightColumnIndex,
            int upperRightRowIndex) {
            var query = new StringBuilder($"");
            query.AppendFormat($"{SearchArgumentType.Search} ");
            // The lower-left corner goes to From and the upper-right corner goes to To. Each is
            // written as "column,row".
            query.AppendFormat($"{SearchArgumentType.From} {lowerLeftColumnIndex},{lowerLeftRowIndex} ");
            query.AppendFormat($"{SearchArgumentType.To} {upperRightColumnIndex},{upperRightRowIndex} ");

            return query.ToString();
        }

        /// <summary>
        /// Search specific rectangle by Id
        /// </summary>
        /// <param name="lowerLeftColumnId">Id of the column of the lower left corner of the rectangle</param>
        /// <param name="lowerLeftRowId">Id of the row of the lower left corner of the rectangle</param>
        /// <param name="upperRightColumnId">Id of the column of the upper right corner of the rectangle</param>
        /// <param name="upperRightRowId">Id of the row of the upper right corner of the rectangle</param>
        /// <returns></returns>
        public string SearchRectangleById(
            uint lowerLeftColumnId,
            uint lowerLeftRowId,
            uint upperRightColumnId,
            uint upperRightRowId) {
            var query = new StringBuilder($"");
            query.AppendFormat($"{SearchArgumentType.ColumnRowIdBased} ");
            query.AppendFormat($"{SearchArgumentType.Search} ");
            query.AppendFormat($"{SearchArgumentType.From} {lowerLeftColumnId},{lowerLeftRowId} ");
            query.AppendFormat($"{SearchArgumentType.To} {upperRightColumnId},{upperRightRowId} ");

            return query.ToString();
        }

        /// <summary>
        /// Search for a specific needle color
        /// </summary>
        /// <param name="keyOfColor">key of the color to search for</param>
        public string SearchColor(Data.Key16 keyOfColor) {
            var query = new StringBuilder($"");
            query.AppendFormat($"{SearchArgumentType.Search} ");
            query.AppendFormat($"{SearchArgumentType.Where} ");
            query.AppendFormat($"{SearchWhereArgumentType.NeedleData} ");
            // Only the key's numeric value is written, not the struct itself.
            query.AppendFormat($"{NeedleDataKind.ColorIndexFront}={keyOfColor.Key} ");

            return query.ToString();
        }

        /// <summary>
        /// Search for a specific needle color
        /// </summary>
        /// <returns></returns>
        public string SearchColorAndNeedleAction(
            Key16? keyOfColor,
            NeedleActionId? naFront,
            NeedleActionId? naRear) {
            var query = new StringBuilder($"");
            query.AppendFormat($"{SearchArgumentType.Search} ");
            query.AppendFormat($"{SearchArgumentType.Where} ");
            query.AppendFormat($"{SearchWhereArgumentType.NeedleData} ");
            // needsComma tracks whether any pair has been written, so each comma is placed only
            // between pairs. When all three arguments are null, only a single space follows
            // NeedleData.
            bool needsComma = false;
            if (keyOfColor != null) {
                query.AppendFormat($"{NeedleDataKind.ColorIndexFront}={keyOfColor.Value.Key}");
                needsComma = true;
            }
            if (naFront != null) {
                if (needsComma) {
                    query.AppendFormat($",");
                }
                query.AppendFormat($"{NeedleDataKind.NeedleActionFront}={naFront.Value}");
                needsComma = true;
            }
            // The rear action never sets needsComma because nothing is appended after it.
            if (naRear != null) {
                if (needsComma) {
                    query.AppendFormat($",");
                }
                query.AppendFormat($"{NeedleDataKind.NeedleActionRear}={naRear.Value}");
            }
            // The trailing space ends the condition list so the query matches the other builders,
            // which end in a space.
            query.AppendFormat($" ");

            return query.ToString();
        }

        /// <summary>
        /// Search for a specific needle color or needle actions
        /// </summary>
        /// <returns></returns>
        public string SearchColorOrNeedleAction(
            Key16? keyOfColor,
            NeedleActionId? naFront,
            NeedleActionId? naRear) {
            var query = new StringBuilder($"");
            query.AppendFormat($"{SearchArgumentType.Search} ");
            // The OR-logic flag comes before Where here. The selection builders place it after the
            // condition instead.
            query.AppendFormat($"{SearchArgumentType.UseOrLogic} ");
            // The leading space gives a double space after the OR flag. This is the only builder
            // that writes its separator this way.
            query.AppendFormat($" {SearchArgumentType.Where} ");
            query.AppendFormat($"{SearchWhereArgumentType.NeedleData} ");
            bool needsComma = false;
            if (keyOfColor != null) {
                query.AppendFormat($"{NeedleDataKind.ColorIndexFront}={keyOfColor.Value.Key}");
                needsComma = true;
            }
            if (naFront != null) {
                if (needsComma) {
                    query.AppendFormat($",");
                }
                query.AppendFormat($"{NeedleDataKind.NeedleActionFront}={naFront.Value}");
                needsComma = true;
            }
            if (naRear != null) {
                if (needsComma) {
                    query.AppendFormat($",");
                }
                query.AppendFormat($"{NeedleDataKind.NeedleActionRear}={naRear.Value}");
            }
            query.AppendFormat($" ");

            return query.ToString();
        }

        /// <summary>
        /// Search for KeKeys
        /// </summary>
        /// <param name="keKey">keKey to search for</param>
        /// <returns></returns>
        public string SearchKeKey(KeKey16 keKey) {
            var query = new StringBuilder($"");
            query.AppendFormat($"{SearchArgumentType.Search} ");
            query.AppendFormat($"{SearchArgumentType.Where} ");
            query.AppendFormat($"{SearchWhereArgumentType.NeedleData} ");
            query.AppendFormat($"{NeedleDataKind.KeKey}={keKey.Key} ");

            return query.ToString();
        }

        /// <summary>
        /// Search for needle actions
        /// </summary>
        /// <param name="needleActionFront">Front needle actions to search for</param>
        /// <param name="needleActionRear">rear needle actions to search for</param>
        /// <returns></returns>
        public string SearchNeedleAction(NeedleActionId needleActionFront, NeedleActionId needleActionRear) {
            var query = new StringBuilder($"");
            query.AppendFormat($"{SearchArgumentType.Search} ");
            query.AppendFormat($"{SearchArgumentType.Where} ");
            query.AppendFormat($"{SearchWhereArgumentType.NeedleData} ");

            // The single '&' is a non-short-circuit logical AND on bools. A byte value of 0 means
            // that side is left out. When both are 0, no condition follows NeedleData.
            if ((byte)(needleActionFront) != 0 & (byte)(needleActionRear) == 0) {
                // The enum value is written by its name here. The nullable overloads write
                // naFront.Value, which also formats as the name.
                query.AppendFormat($"{NeedleDataKind.NeedleActionFront}={needleActionFront} ");
            }

            if ((byte)(needleActionFront) == 0 & (byte)(needleActionRear) != 0) {
                query.AppendFormat($"{NeedleDataKind.NeedleActionRear}={needleActionRear} ");
            }

            // Both sides are set, so they go in as one comma-joined list, front before rear.
            if ((byte)(needleActionFront) != 0 & (byte)(needleActionRear) != 0) {
                query.AppendFormat($"{NeedleDataKind.NeedleActionFront}={needleActionFront},");
                query.AppendFormat($"{NeedleDataKind.NeedleActionRear}={needleActionRear} ");
            }

            return query.ToString();
        }

        /// <summary>
        /// If the given start-point is selected, the selection process starts at that 
        /// point in a first search. If the first search does not apply any changes, then, the OnFailureSearch proceeds
        /// with the search mode set (e.g. for the entire pattern, …).
        /// If the start-point is not selected, the whole pattern is subject to a search for 
        /// the selected start-point first, e.g. search for set END point. If a result is found
        /// proceed with normal selection mode efor the whole pattern. Otherwise zoom to fit and
        /// the selected start-point is added to the snackbar trace.
        /// </summary>
        /// <param name="columnIndex"></param>
        /// <param name="rowIndex"></param>
        /// <param name="useOrLogic">OR search is used</param>
        /// <param name="isRackingMode">RACKING flag is used</param>
        /// <returns></returns>
        public string SearchSelectionFromPositionByIndex(
            int columnIndex,
            int rowIndex,
            bool useOrLogic = false,
            bool isRackingMode = false
        ) {
            var query = new StringBuilder($"");
            query.AppendFormat($"{SearchArgumentType.Search} ");
            // StartPos takes "column,row". The selection condition always follows it, and the
            // optional flags come after the condition.
            query.AppendFormat($"{SearchArgumentType.StartPos} {columnIndex},{rowIndex} ");
            query.AppendFormat($"{SearchArgumentType.Where} ");
            query.AppendFormat($"{SearchWhereArgumentType.NeedleData} ");
            // This condition is always the Selection kind equal to the selected state. Only the
            // start position and the two flags vary.
            query.AppendFormat($"{NeedleDataKind.Selection}={SelectionKind.Selection} ");
            if (useOrLogic) {
                query.AppendFormat($"{SearchArgumentType.UseOrLogic} ");
            }
            if (isRackingMode) {
                query.AppendFormat($"{SearchArgumentType.InRackingMode} ");
            }

            return query.ToString();
        }

        /// <summary>
        /// If the given start-point is selected, the selection process starts at that 
        /// point in a first search. If the first search does not apply any changes, then, the OnFailureSearch proceeds
        /// with the search mode set (e.g. for the entire pattern, …).
        /// If the start-point is not selected, the whole pattern is subject to a search for 
        /// the selected start-point first, e.g. search for set END point. If a result is found
        /// proceed with normal selection mode efor the whole pattern. Otherwise zoom to fit and
        /// the selected start-point is added to the snackbar trace.
        /// </summary>
        /// <param name="columnId"></param>
        /// <param name="rowId"></param>
        /// <param name="useOrLogic">OR search is used</param>
        /// <param name="isRackingMode">RACKING flag is used</param>
        /// <returns></returns>
        public string SearchSelectionFromPositionById(
            uint columnId,
            uint rowId,
            bool useOrLogic = false,
            bool isRackingMode = false
        ) {
            var query = new StringBuilder($"");
            query.AppendFormat($"{SearchArgumentType.ColumnRowIdBased} ");
            query.AppendFormat($"{SearchArgumentType.Search} ");
            // The position is read as ids because ColumnRowIdBased leads the query.
            query.AppendFormat($"{SearchArgumentType.StartPos} {columnId},{rowId} ");
            query.AppendFormat($"{SearchArgumentType.Where} ");
            query.AppendFormat($"{SearchWhereArgumentType.NeedleData} ");
            query.AppendFormat($"{NeedleDataKind.Selection}={SelectionKind.Selection} ");
            if (useOrLogic) {
                query.AppendFormat($"{SearchArgumentType.UseOrLogic} ");
            }
            if (isRackingMode) {
                query.AppendFormat($"{SearchArgumentType.InRackingMode} ");
            }

            return query.ToString();
        }

        /// <summary>
        /// If the start-point is not selected, the whole pattern is subject to a search for 
        /// the selected start-point first, e.g. search for set END point. If a result is found
        /// proceed with normal selection mode efor the whole pattern. Otherwise zoom to fit and
        /// the selected start-point is added to the snackbar trace.
        /// </summary>
        /// <param name="useOrLogic">OR search is used</param>
        /// <param name="isRackingMode">RACKING flag is used</param>
        /// <returns></returns>
        public string SearchSelectionFromPosition(
            bool useOrLogic = false,
            bool isRackingMode = false
        ) {
            var query = new StringBuilder($"");
            query.AppendFormat($"{SearchArgumentType.Search} ");
            // No start position is given here, so the search covers the whole pattern.
            query.AppendFormat($"{SearchArgumentType.Where} ");
            query.AppendFormat($"{SearchWhereArgumentType.NeedleData} ");
            query.AppendFormat($"{NeedleDataKind.Selection}={SelectionKind.Selection} ");
            if (useOrLogic) {
                query.AppendFormat($"{SearchArgumentType.UseOrLogic} ");
            }
            if (isRackingMode) {
                query.AppendFormat($"{SearchArgumentType.InRackingMode} ");
            }

            return query.ToString();
        }

        /// <summary>
        /// Search for row(s) that contain one of the passed jacquard keys.
        /// </summary>
        /// <param name="jacKeys">jacquard keys to search for</param>
        /// <returns></returns>
        public string SearchJacquardsByIndex(HashSet<Key16> jacKeys, int startRowIndex, int endRowIndex) {
            var query = new StringBuilder($"");
            query.AppendFormat($"{SearchArgumentType.Search} ");
            query.AppendFormat($"{SearchArgumentType.Where} ");
            query.AppendFormat($"{SearchWhereArgumentType.NeedleData} ");
            // A HashSet has no index, so a counter marks the first key. Every key after it gets a
            // leading comma. Keys come out in the set's enumeration order. An empty set writes no
            // condition, and From follows NeedleData.
            int jacKeyIndex = 0;
            foreach (var jacKey in jacKeys) {
                if (jacKeyIndex == 0) {
                    query.AppendFormat($"{NeedleDataKind.JacquardKey}={jacKey.Key}");
                } else {
                    query.AppendFormat($",{NeedleDataKind.JacquardKey}={jacKey.Key}");
                }
                jacKeyIndex++;
            }
            // The leading space closes the key list, which is written without a trailing space.
            query.AppendFormat($" {SearchArgumentType.From} {startRowIndex} ");
            // There are two spaces before the end index and no trailing space, so this query ends
            // directly with the number.
            query.AppendFormat($"{SearchArgumentType.To}  {endRowIndex}");

            return query.ToString();
        }

        /// <summary>
        /// Search for row(s) that contain one of the passed jacquard keys.
        /// </summary>
        /// <param name="jacKeys">jacquard keys to search for</param>
        /// <returns></returns>
        public string SearchJacquardsById(HashSet<Key16> jacKeys, uint startRowId, uint endRowId) {
            var query = new StringBuilder($"");
            query.AppendFormat($"{SearchArgumentType.ColumnRowIdBased} ");
            query.AppendFormat($"{SearchArgumentType.Search} ");
            query.AppendFormat($"{SearchArgumentType.Where} ");
            query.AppendFormat($"{SearchWhereArgumentType.NeedleData} ");
            int jacKeyIndex = 0;
            foreach (var jacKey in jacKeys) {
                if (jacKeyIndex == 0) {
                    query.AppendFormat($"{NeedleDataKind.JacquardKey}={jacKey.Key}");
                } else {
                    query.AppendFormat($",{NeedleDataKind.JacquardKey}={jacKey.Key}");
                }
                jacKeyIndex++;
            }
            // The leading space closes the key list, which is written without a trailing space.
            query.AppendFormat($" {SearchArgumentType.From} {startRowId} ");
            // There are two spaces before the end id and no trailing space, so this query ends
            // directly with the number.
            query.AppendFormat($"{SearchArgumentType.To}  {endRowId}");

            return query.ToString();
        }

        /// <summary>
        /// Search for row(s) that contain the passed jacquard key.
        /// </summary>
        /// <param name="jacKey">jacquard key to search for</param>
        /// <returns></returns>
        public string SearchJacquardByIndex(Key16 jacKey, int startRowIndex, int endRowIndex) {
            var query = new StringBuilder($"");
            query.AppendFormat($"{SearchArgumentType.Search} ");
            query.AppendFormat($"{SearchArgumentType.Where} ");
            query.AppendFormat($"{SearchWhereArgumentType.NeedleData} ");
            query.AppendFormat($"{NeedleDataKind.JacquardKey}={jacKey.Key} ");
            query.AppendFormat($"{SearchArgumentType.From} {startRowIndex} ");
            // There is no trailing space, so the query ends with the end index.
            query.AppendFormat($"{SearchArgumentType.To} {endRowIndex}");

            return query.ToString();
        }

        /// <summary>
        /// Search for row(s) that contain the passed jacquard key.
        /// </summary>
        /// <param name="jacKey">jacquard key to search for</param>
        /// <returns></returns>
        public string SearchJacquardById(Key16 jacKey, uint startRowId, uint endRowId) {
            var query = new StringBuilder($"");
            query.AppendFormat($"{SearchArgumentType.ColumnRowIdBased} ");
            query.AppendFormat($"{SearchArgumentType.Search} ");
            query.AppendFormat($"{SearchArgumentType.Where} ");
            query.AppendFormat($"{SearchWhereArgumentType.NeedleData} ");
            query.AppendFormat($"{NeedleDataKind.JacquardKey}={jacKey.Key} ");
            query.AppendFormat($"{SearchArgumentType.From} {startRowId} ");
            // There is no trailing space, so the query ends with the end id.
            query.AppendFormat($"{SearchArgumentType.To} {endRowId}");

            return query.ToString();
        }

        public string SearchNeedleDataKindsById(List<(NeedleDataKind, object)> needleDataKinds, uint startRowId, uint endRowId) {
            var sb = new StringBuilder($"");
            sb.AppendFormat($"{SearchArgumentType.ColumnRowIdBased} ");
            sb.AppendFormat($"{SearchArgumentType.Search} ");
            sb.AppendFormat($"{SearchArgumentType.Where} ");
            sb.AppendFormat($"{SearchWhereArgumentType.NeedleData} ");

            // The comma is left out for every element equal to the first one, not only the first
            // position. Duplicate tuples therefore run together without a separator. An empty list
            // writes no pairs, so From follows NeedleData directly.
            needleDataKinds.ForEach(e => sb.AppendFormat($"{(needleDataKinds.FirstOrDefault() == e ? string.Empty : ",")}{e.Item1}={e.Item2}"));

            sb.AppendFormat($" {SearchArgumentType.From} {startRowId} ");
            // This line holds two spaces before the end id and has no trailing space, unlike the
            // single-row builders.
            sb.AppendFormat($"{SearchArgumentType.To}  {endRowId}");
            // OR logic is always appended here. Any one of the listed needle data kinds matches;
            // this method has no AND form.
            sb.AppendFormat($" {SearchArgumentType.UseOrLogic}");

            return sb.ToString();
        }

        /// <summary>
        /// Search the row with the passed id and prepare the preceding rows for setting the control data state.
        /// </summary>
        /// <param name="rowId">Row Id holding the cd to set</param>
        /// <param name="controlDataToSet">control data kind to set</param>
        /// <returns></returns>
        public string SearchControlDataToSetByRowId(uint rowId, ControlDataKind controlDataToSet) {
            // The single id and single kind are wrapped in one-element arrays so that all
            // overloads share the array builder.
            var query = SearchControlDataToSetByRowId(rowIds: new uint[] { rowId }, new ControlDataKind[] { controlDataToSet });
            return query;
        }

        /// <summary>
        /// Search the row with the passed index and prepare the preceding rows for setting the control data.
        /// </summary>
        /// <param name="rowIndex">index of the row</param>
        /// <param name="controlDataToSet">control data kind to set</param>
        /// <returns></returns>
        public string SearchControlDataToSetByRowIndex(int rowIndex, Data.PatternData.State.ControlDataKind controlDataToSet) {
            // The single index and single kind are wrapped in one-element arrays so that all
            // overloads share the array builder.
            var query = SearchControlDataToSetByRowIndex(rowIndexes: new int[] { rowIndex }, new Data.PatternData.State.ControlDataKind[] { controlDataToSet });

            return query;
        }

        /// <summary>
        /// Search the row with the passed id and prepare the preceding rows for setting the control data state.
        /// </summary>
        /// <param name="rowId">Row Id holding the cd to set</param>
        /// <param name="controlDataToSet">control data kind to set</param>
        /// <returns></returns>
        public string SearchControlDataToSetByRowId(uint rowId, ControlDataKind[] controlDataToSet) {
            var query = SearchControlDataToSetByRowId(rowIds: new uint[] { rowId }, controlDataToSet);
            return query;
        }

        /// <summary>
        /// Search the row with the passed index and prepare the preceding rows for setting the control data.
        /// </summary>
        /// <param name="rowIndex">index of the row</param>
        /// <param name="controlDataToSet">control data kind to set</param>
        /// <returns></returns>
        public string SearchControlDataToSetByRowIndex(int rowIndex, Data.PatternData.State.ControlDataKind[] controlDataToSet) {
            var query = SearchControlDataToSetByRowIndex(rowIndexes: new int[] { rowIndex }, controlDataToSet);

            return query;
        }

        /// <summary>
        ///  Search the row with the passed ids and prepare the preceeding rows for setting the control data state.
        /// </summary>
        /// <param name="rowIds">An array holding the Ids of the rows to set the control data of.</param>
        /// <param name="controlDataToSet">control data kind to set</param>
        public string SearchControlDataToSetByRowId(uint[] rowIds, Data.PatternData.State.ControlDataKind controlDataToSet) {
            var query = SearchControlDataToSetByRowId(rowIds, new Data.PatternData.State.ControlDataKind[] { controlDataToSet });

            return query;
        }

        /// <summary>
        ///  Search the row with the passed indexes and prepare the preceeding rows for setting the control data state.
        /// </summary>
        /// <param name="rowIndexes">An array holding the indexes of the rows to set the control data of.</param>
        /// <param name="controlDataToSet">control data kind to set</param>
        public string SearchControlDataToSetByRowIndex(int[] rowIndexes, Data.PatternData.State.ControlDataKind controlDataToSet) {
            var query = SearchControlDataToSetByRowIndex(rowIndexes, new Data.PatternData.State.ControlDataKind[] { controlDataToSet });

            return query;
        }

        /// <summary>
        ///  Search the row with the passed ids and prepare the preceeding rows for setting the control data state.
        /// </summary>
        /// <param name="rowIds">An array holding the Ids of the rows to set the control data of.</param>
        /// <param name="controlDataToSet">control data kind to set</param>
        public string SearchControlDataToSetByRowId(uint[] rowIds, Data.PatternData.State.ControlDataKind[] controlDataToSet) {
            var query = new StringBuilder("");
            // SearchOnlyCd comes first and ColumnRowIdBased after it. All the other id-based
            // builders put ColumnRowIdBased first.
            query.AppendFormat($"{SearchArgumentType.SearchOnlyCd} ");
            query.AppendFormat($"{SearchArgumentType.ColumnRowIdBased} ");
            query.AppendFormat($"{SearchArgumentType.SeparatedRows} ");
            for (int i = 0; i < rowIds.Length; ++i) {
                query.AppendFormat($"{rowIds[i]}");
                if (i < rowIds.Length - 1) {
                    query.AppendFormat($",");
                }
            }

            // The leading space ends the row list, which is written without a trailing space. For
            // example, ids {4, 9} and one kind give "… 4,9 ControlDataToSet Kind".
            query.AppendFormat($" {SearchArgumentType.ControlDataToSet} ");

            // Control data kinds are written by their enum names, comma-separated, with no
            // trailing space. An empty array leaves the query ending in a space.
            for (int i = 0; i < controlDataToSet.Length; ++i) {
                query.AppendFormat($"{controlDataToSet[i]}");
                if (i < controlDataToSet.Length - 1) {
                    query.AppendFormat($",");
                }
            }

            return query.ToString();
        }

        /// <summary>
        ///  Search the row with the passed indexes and prepare the preceeding rows for setting the control data state.
        /// </summary>
        /// <param name="rowIndexes">An array holding the indexes of the rows to set the control data of.</param>
        /// <param name="controlDataToSet">control data kind to set</param>
        public string SearchControlDataToSetByRowIndex(int[] rowIndexes, Data.PatternData.State.ControlDataKind[] controlDataToSet) {
            var query = new StringBuilder("");
            // Index-based variant. It is the same as the id-based one but has no ColumnRowIdBased
            // token.
            query.AppendFormat($"{SearchArgumentType.SearchOnlyCd} ");
            query.AppendFormat($"{SearchArgumentType.SeparatedRows} ");
            for (int i = 0; i < rowIndexes.Length; ++i) {
                query.AppendFormat($"{rowIndexes[i]}");
                if (i < rowIndexes.Length - 1) {
                    query.AppendFormat($",");
                }
            }

            // The leading space ends the row index list, which is written without a trailing
            // space.
            query.AppendFormat($" {SearchArgumentType.ControlDataToSet} ");

            for (int i = 0; i < controlDataToSet.Length; ++i) {
                query.AppendFormat($"{controlDataToSet[i]}");
                if (i < controlDataToSet.Length - 1) {
                    query.AppendFormat($",");
                }
            }

            return query.ToString();
        }

        /// <summary>
        /// Search for a specific form flag.
        /// </summary>
        /// <param name="formFlag"></param>
        /// <param name="useFlaggedSearch"></param>
        /// <returns></returns>
        public string SearchFormFlags(FormFlags formFlag, bool useFlaggedSearch) {
            var query = new StringBuilder($"");
            query.AppendFormat($"{SearchArgumentType.Search} ");
            query.AppendFormat($"{SearchArgumentType.Where} ");
            query.AppendFormat($"{SearchWhereArgumentType.NeedleData} ");
            // The flag is written as its integer value, so a combined flag value is sent as one
            // number.
            query.AppendFormat($"{NeedleDataKind.FormFlags}={(int)formFlag} ");
            if (useFlaggedSearch) {
                // When flagged search is requested, the FormFlags kind is named again after the
                // flagged-kinds argument. That line ends without a trailing space.
                query.AppendFormat($"{SearchArgumentType.FlaggedNeedleDataKinds} ");
                query.AppendFormat($"{NeedleDataKind.FormFlags}");
            }

            return query.ToString();
        }

        /// <summary>
        /// Search for a specific form flag in combination with a specific form module key.
        /// </summary>
        /// <param name="formModuleKey"></param>
        /// <param name="formFlag"></param>
        /// <returns></returns>
        public string SearchFormFlagsWithFormModules(KeKey16 formModuleKey, FormFlags formFlag) {
            var query = new StringBuilder($"");
            query.AppendFormat($"{SearchArgumentType.Search} ");
            query.AppendFormat($"{SearchArgumentType.Where} ");
            query.AppendFormat($"{SearchWhereArgumentType.NeedleData} ");
            // The form flag goes in as its integer value, not its enum name. The comma joins it to
            // the form module pair in the same NeedleData list.
            query.AppendFormat($"{NeedleDataKind.FormFlags}={(int)formFlag},");
            query.AppendFormat($"{NeedleDataKind.FormModuleKey}={formModuleKey.Key} ");
            query.AppendFormat($"{SearchArgumentType.UseFlaggedFormFlagsModeForFormModules} ");
            // 0xFE00 keeps bits 9 to 15 of the flag value. Any bit set outside that mask adds the
            // flagged-kinds clause. For example, 0x0200 adds nothing, while 0x0201 or 0x10000 adds
            // the clause.
            if (((int)formFlag & ~0xFE00) != 0) {
                query.AppendFormat($"{SearchArgumentType.FlaggedNeedleDataKinds} ");
                query.AppendFormat($"{NeedleDataKind.FormFlags} ");
            }

            return query.ToString();
        }
    }
}
