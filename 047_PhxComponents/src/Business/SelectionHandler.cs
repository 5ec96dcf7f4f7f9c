using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;

#nullable enable

namespace Phx.Components.Business
{
    /// <summary>
    /// The current search hit of a search and replace (written: no file held it; its work is taken
    /// from what <see cref="SearchAndReplace"/> and its status read). A hit is one needle of the
    /// search result, or a whole course (X = NrOfNeedles) where the course's control data marker is
    /// set. Hits are walked course by course from the start the search direction gives (Up from row
    /// 0, Down from the last row), inside the searched row range; after the last hit the walk starts
    /// again at the first. The current hit is kept in the status' SelectionPosition (size one
    /// needle) and marked as SearchHit on the target's needles and searched control data.
    /// </summary>
    internal class SelectionHandler
    {
        private readonly SearchAndReplace searchAndReplace;

        public SelectionHandler(SearchAndReplace searchAndReplace)
        {
            this.searchAndReplace = searchAndReplace;
        }

        /// <summary>
        /// Gets whether the status' SelectionPosition is a hit.
        /// </summary>
        internal bool IsActualHitPositionFound { get; private set; }

        /// <summary>
        /// Gets whether the current hit is still a hit of the current search result.
        /// </summary>
        internal bool IsCurrentSelectionValid => IsActualHitPositionFound && IsHit(searchAndReplace.CurrentStatus.SelectionPosition);

        /// <summary>
        /// Goes to the first hit in search direction.
        /// </summary>
        internal void MoveToFirstHit()
        {
            SetHit(GetHits().Cast<Position<int>?>().FirstOrDefault());
        }

        /// <summary>
        /// Goes to the hit after the current one in search direction, or to the first one after the
        /// last hit or when there is no current hit.
        /// </summary>
        internal void SelectNextSearchHit()
        {
            List<Position<int>> hits = GetHits();
            int index = IsActualHitPositionFound ? hits.IndexOf(searchAndReplace.CurrentStatus.SelectionPosition) : -1;
            SetHit(hits.Count == 0 ? null : hits[(index + 1) % hits.Count]);
        }

        /// <summary>
        /// Keeps the current hit after the search result changed when it is still a hit; else there
        /// is no current hit until the next move.
        /// </summary>
        internal void UpdateSearchPosition()
        {
            SetHit(IsCurrentSelectionValid ? searchAndReplace.CurrentStatus.SelectionPosition : null);
        }

        /// <summary>
        /// Starts the search again: no current hit.
        /// </summary>
        internal void Proceed()
        {
            SetHit(null);
        }

        private bool IsHit(Position<int> position)
        {
            BitArray[] result = searchAndReplace.CreateSearchResult();
            int nrOfNeedles = searchAndReplace.SearchSourceStateData!.NrOfNeedles;

            return position.Y >= 0 && position.Y < result.Length && position.X >= 0 && position.X <= nrOfNeedles
                   && (position.X == nrOfNeedles ? result[position.Y][nrOfNeedles] : !result[position.Y][nrOfNeedles] && result[position.Y][position.X]);
        }

        private List<Position<int>> GetHits()
        {
            var hits = new List<Position<int>>();
            IStateDataBase? source = searchAndReplace.SearchSourceStateData;
            if (source == null)
            {
                return hits;
            }

            BitArray[] result = searchAndReplace.CreateSearchResult();
            int nrOfNeedles = source.NrOfNeedles;
            int from = System.Math.Max(0, searchAndReplace.CurrentStatus.SearchRowIndexFrom);
            int to = System.Math.Min(result.Length - 1, searchAndReplace.CurrentStatus.SearchRowIndexTo);

            for (int y = from; y <= to; y++)
            {
                if (result[y][nrOfNeedles])
                {
                    hits.Add(new Position<int>(nrOfNeedles, y));
                    continue;
                }

                for (int x = 0; x < nrOfNeedles; x++)
                {
                    if (result[y][x])
                    {
                        hits.Add(new Position<int>(x, y));
                    }
                }
            }

            if (searchAndReplace.SearchDirection == SearchDirection.Down)
            {
                hits.Reverse();
            }

            return hits;
        }

        private void SetHit(Position<int>? hit)
        {
            SearchAndReplaceStatus status = searchAndReplace.CurrentStatus;
            IStateDataBase? target = searchAndReplace.SearchTargetStateData;

            if (target != null)
            {
                foreach (IRowData row in target.Rows)
                {
                    row.ClearSelectedCds(SelectionKind.SearchHit);
                    INeedleDataSelectionSearchHitRw marks = row.GetOrDefault<INeedleDataSelectionSearchHit>(NeedleDataKind.SelectionSearchHit).GetWriteable();
                    for (int x = 0; x < target.NrOfNeedles; x++)
                    {
                        marks[x] &= ~SelectionKind.SearchHit;
                    }

                    if (hit.HasValue && row.RowIndex == hit.Value.Y)
                    {
                        for (int x = 0; x < target.NrOfNeedles; x++)
                        {
                            if (hit.Value.X == target.NrOfNeedles || hit.Value.X == x)
                            {
                                marks[x] |= SelectionKind.SearchHit;
                            }
                        }

                        foreach (SearchConstraintControlData constraint in status.SearchConstraintsControlData)
                        {
                            row.SelectCd(constraint.Kind, SelectionKind.SearchHit);
                        }
                    }

                    row.Set(NeedleDataKind.SelectionSearchHit, marks);
                }
            }

            IsActualHitPositionFound = hit.HasValue;
            status.SelectionPosition = hit ?? new Position<int>(-1, -1);
            status.SelectionSize = new Size(1, 1);
        }
    }
}
