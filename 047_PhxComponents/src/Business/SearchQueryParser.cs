/*
 * Both search entry points end in Evaluate, which rebuilds the two result arrays from SourceRows.
 * The string form first parses its words into flags, number lists and conditions and maps ids to
 * indexes. The SearchParameter form passes only conditions, so it searches every row and needle
 * with AND logic. SourceRows must be set before a search, and every row is taken to have as many
 * needles as the first one. SearchNd and SearchCd each run a full search and return one array; the
 * other array is refreshed as well, and the next search replaces both rather than merging into
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business
{
    /// <summary>
    /// Reads the search queries <see cref="SearchQueryBuilder"/> writes (words of
    /// <see cref="SearchArgumentType"/> separated by spaces) and finds the needles and control data
    /// they name in <see cref="SourceRows"/>. Rows and columns are indexes into the rows and needles,
    /// or ids where the query starts with <see cref="SearchArgumentType.ColumnRowIdBased"/>. A range
    /// (From/To, SeparatedRows/SeparatedColumns) and the conditions after Where must all hold for a
    /// needle (any one condition with UseOrLogic).
    /// </summary>
    internal class SearchQueryParser : ISearchQueryParser
    {
        /// <summary>
        /// Rows to search; the result arrays get one entry per row, in the same order.
        /// </summary>
        public IRowData[] SourceRows { get; set; } = Array.Empty<IRowData>();

        /// <summary>
        /// One bit per needle for each source row, set where the needle met the conditions; it
        /// stays all false for rows outside the searched set and in SearchOnlyCd mode.
        /// </summary>
        public BitArray[] ResultNeedleArea { get; private set; } = Array.Empty<BitArray>();

        /// <summary>
        /// Per source row, the control data kinds that a SearchOnlyCd query assigned; empty for
        /// other rows and other queries.
        /// </summary>
        public HashSet<ControlDataKind>[] ResultControlData { get; private set; } = Array.Empty<HashSet<ControlDataKind>>();

        public BitArray[] SearchNd(string searchCommand)
        {
            Search(searchCommand);
            return ResultNeedleArea;
        }

        public BitArray[] SearchNd(SearchParameter param)
        {
            Search(param);
            return ResultNeedleArea;
        }

        public HashSet<ControlDataKind>[] SearchCd(string searchCommand)
        {
            Search(searchCommand);
            return ResultControlData;
        }

        public HashSet<ControlDataKind>[] SearchCd(SearchParameter param)
        {
            Search(param);
            return ResultControlData;
        }

        public void Search(SearchParameter param)
        {
            // Values stay as given rather than as text, so Holds compares them through Number
            // instead of parsing them.
            var conditions = param.NeedleDataSearchCriteria.Select(c => (c.Key, (object)c.Value)).ToList();
            // No row or column list means every row and every needle; no control data is set,
            // because onlyCd is false.
            Evaluate(null, null, conditions, false, new HashSet<NeedleDataKind>(), false, null);
        }

        public void Search(string searchCommand)
        {
            string[] words = searchCommand.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            bool idBased = false, onlyCd = false, orLogic = false;
            long[] from = null, to = null;
            List<long> rows = null, columns = null;
            var conditions = new List<(NeedleDataKind kind, object value)>();
            var flagged = new HashSet<NeedleDataKind>();
            var controlDataToSet = new List<ControlDataKind>();

            for (int i = 0; i < words.Length; i++)
            {
                // Words are matched by exact enum name, so a number or list where no argument is
                // taken, such as after ColumnRowIdBased, ends the parse with this exception.
                if (!IsWord(words[i]))
                    throw new FormatException($"Unknown word '{words[i]}' in search query '{searchCommand}'");
                var argument = Enum.Parse<SearchArgumentType>(words[i]);

                // The argument of a word is the next word, unless that is a word of the query itself
                // (an empty list).
                string next = i + 1 < words.Length && !IsWord(words[i + 1]) ? words[i + 1] : null;
                // Flag words continue without taking the next word; words with an argument break,
                // and the step after the switch skips that argument.
                switch (argument)
                {
                    case SearchArgumentType.ColumnRowIdBased:
                        idBased = true;
                        continue;
                    case SearchArgumentType.SearchOnlyCd:
                        onlyCd = true;
                        continue;
                    case SearchArgumentType.UseOrLogic:
                        orLogic = true;
                        continue;
                    case SearchArgumentType.Search:
                    case SearchArgumentType.InRackingMode:
                        continue;
                    case SearchArgumentType.Where:
                        // The condition kind (NeedleData) is the next word; its pairs follow it.
                        i++;
                        // After the kind word is skipped, the following word counts as the pair
                        // list only if it contains '='. Pairs are 'Kind=Value' separated by
                        // commas, and each value is kept as text for Holds to parse.
                        next = i + 1 < words.Length && words[i + 1].Contains('=') ? words[i + 1] : null;
                        foreach (string pair in List(next))
                        {
                            string[] parts = pair.Split('=');
                            conditions.Add((Enum.Parse<NeedleDataKind>(parts[0]), parts[1]));
                        }
                        break;
                    case SearchArgumentType.From:
                        from = Numbers(next);
                        break;
                    case SearchArgumentType.To:
                        to = Numbers(next);
                        break;
                    case SearchArgumentType.StartPos:
                        // Only the selection search, which no caller runs, starts at it; the whole
                        // range is searched.
                        break;
                    case SearchArgumentType.SeparatedRows:
                        rows = Numbers(next).ToList();
                        break;
                    case SearchArgumentType.SeparatedColumns:
                        columns = Numbers(next).ToList();
                        break;
                    case SearchArgumentType.ControlDataToSet:
                        // Names that are not ControlDataKind values make Enum.Parse throw.
                        controlDataToSet.AddRange(List(next).Select(Enum.Parse<ControlDataKind>));
                        break;
                    case SearchArgumentType.FlaggedNeedleDataKinds:
                        // Kinds flagged here are compared bitwise in Holds instead of by equality.
                        flagged.UnionWith(List(next).Select(Enum.Parse<NeedleDataKind>));
                        break;
                    case SearchArgumentType.UseFlaggedFormFlagsModeForFormModules:
                        flagged.Add(NeedleDataKind.FormFlags);
                        continue;
                }

                // Skip the argument just read so it is not parsed as a word.
                if (next != null)
                    i++;
            }

            // From/To with one number each name rows; with "column,row" they name a rectangle.
            if (from != null && to != null)
            {
                // The last number is the row and the first the column. For example, From 2,5 To
                // 4,8 gives rows 5 to 8 and columns 2 to 4, and replaces any SeparatedRows list.
                rows = Range(Index(from[^1], idBased, true), Index(to[^1], idBased, true));
                // With a single number on either side, the columns stay as SeparatedColumns gave
                // them.
                if (from.Length > 1 && to.Length > 1)
                    columns = Range(Index(from[0], idBased, false), Index(to[0], idBased, false));
            }
            else
            {
                // Without both From and To, a lone From or To is ignored and the separate lists
                // are mapped to indexes one by one.
                rows = rows?.Select(r => Index(r, idBased, true)).ToList();
                columns = columns?.Select(c => Index(c, idBased, false)).ToList();
            }

            Evaluate(rows, columns, conditions, orLogic, flagged, onlyCd, controlDataToSet);
        }

        private void Evaluate(List<long> rows, List<long> columns, List<(NeedleDataKind kind, object value)> conditions,
            bool orLogic, HashSet<NeedleDataKind> flagged, bool onlyCd, List<ControlDataKind> controlDataToSet)
        {
            // The needle count comes from the first row's state; no rows means no needles and
            // empty results.
            int nrOfNeedles = SourceRows.Length > 0 ? SourceRows[0].State.NrOfNeedles : 0;
            ResultNeedleArea = SourceRows.Select(_ => new BitArray(nrOfNeedles)).ToArray();
            ResultControlData = SourceRows.Select(_ => new HashSet<ControlDataKind>()).ToArray();

            var searchedColumns = columns == null ? null : new HashSet<long>(columns);
            // Indexes outside SourceRows, such as -1 for an unknown id, are dropped, duplicates
            // are searched once, and no row list means all rows.
            foreach (int rowIndex in rows?.Where(r => r >= 0 && r < SourceRows.Length).Select(r => (int)r).Distinct() ?? Enumerable.Range(0, SourceRows.Length))
            {
                if (onlyCd)
                {
                    // Only the control data is assigned; the needle bits of this row stay false.
                    ResultControlData[rowIndex].UnionWith(controlDataToSet);
                    continue;
                }

                IRowData row = SourceRows[rowIndex];
                // Each condition's needle values are read once per row, not once per needle.
                var values = conditions.Select(c => NeedleValues(row, c.kind)).ToList();
                for (int needle = 0; needle < nrOfNeedles; needle++)
                {
                    if (searchedColumns != null && !searchedColumns.Contains(needle))
                        continue;

                    // AND starts true and OR starts false, except that with no conditions every
                    // searched needle is found. For example, with OR, a false condition then a
                    // true one give false and then true.
                    bool found = !orLogic || conditions.Count == 0;
                    for (int c = 0; c < conditions.Count; c++)
                    {
                        // A needle past the end of a condition's value list fails that condition.
                        bool holds = needle < values[c].Count && Holds(values[c][needle], conditions[c].value, flagged.Contains(conditions[c].kind));
                        found = orLogic ? found || holds : found && holds;
                    }

                    ResultNeedleArea[rowIndex][needle] = found;
                }
            }
        }

        /// <summary>
        /// Whether a needle's value meets the searched one: equal, or for a flagged kind, all bits of
        /// the searched value set.
        /// </summary>
        private static bool Holds(object needleValue, object searched, bool flagged)
        {
            long value = Number(needleValue);
            // Text is parsed as the needle value's own enum type when the value is an enum, and
            // otherwise as an invariant integer.
            long wanted = searched is string text
                ? (needleValue is Enum ? Number(Enum.Parse(needleValue.GetType(), text)) : long.Parse(text, CultureInfo.InvariantCulture))
                : Number(searched);
            // A flagged kind needs every wanted bit to be set. For example, value 11 (1011) holds
            // for wanted 3 (0011) but not for wanted 4 (0100), and a wanted 0 always holds.
            return flagged ? (value & wanted) == wanted : value == wanted;
        }

        /// <summary>
        /// Key types compare by their Key number; everything else goes through Convert.ToInt64, so
        /// enums compare by their underlying number.
        /// </summary>
        private static long Number(object value) => value switch
        {
            Key16 key => key.Key,
            KeKey16 key => key.Key,
            JKey16 key => key.Key,
            FKey32 key => key.Key,
            _ => Convert.ToInt64(value, CultureInfo.InvariantCulture)
        };

        /// <summary>
        /// The row's data for the kind is read as a sequence indexed by needle, with each value
        /// boxed for Holds.
        /// </summary>
        private static List<object> NeedleValues(IRowData row, NeedleDataKind kind) => ((IEnumerable)row.GetOrDefault(kind)).Cast<object>().ToList();

        /// <summary>
        /// The row or column index an index or id of the query names (-1 for an id no row or column holds).
        /// </summary>
        private long Index(long number, bool idBased, bool isRow)
        {
            if (!idBased || SourceRows.Length == 0)
                return number;
            if (isRow)
                return Array.FindIndex(SourceRows, row => row.RowId == number);
            // Column ids are looked up only in the first row's state.
            return SourceRows[0].State.Columns.FirstOrDefault(column => column.ColumnId == number)?.ColumnIndex ?? -1;
        }

        /// <summary>
        /// The order of the ends does not matter: Range(8, 5) gives 5, 6, 7, 8. A negative end, as
        /// from an unknown id, gives no rows or columns.
        /// </summary>
        private static List<long> Range(long first, long last) =>
            first < 0 || last < 0 ? new List<long>() : Enumerable.Range((int)Math.Min(first, last), (int)Math.Abs(last - first) + 1).Select(n => (long)n).ToList();

        private static bool IsWord(string text) => Enum.IsDefined(typeof(SearchArgumentType), text);

        /// <summary>
        /// Null gives an empty list, and empty entries, such as in '1,,2', are dropped.
        /// </summary>
        private static IEnumerable<string> List(string text) => text?.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries) ?? Enumerable.Empty<string>();

        /// <summary>
        /// Numbers are parsed with the invariant culture; a non-number throws FormatException.
        /// </summary>
        private static long[] Numbers(string text) => List(text).Select(n => long.Parse(n, CultureInfo.InvariantCulture)).ToArray();
    }
}
