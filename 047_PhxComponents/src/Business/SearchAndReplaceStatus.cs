/*
 * Holds the working state of a search, replace and exchange session: control and needle data lists
 * for replace, exchange and search constraints, pattern elements, selection bounds and two result
 * caches. It keeps a reference to the owning SearchAndReplace and reads through it to detect hits
 * and to pick the search start row. The capability flags and racking offsets each look up the
 * first needle data entry of kind KeKey in the replace or exchange list. Changing those lists
 * therefore changes these results on the next read.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

#nullable enable

namespace Phx.Components.Business
{
    internal class SearchAndReplaceStatus
    {
        /// <summary>
        /// Owner supplied at construction; AnySearchHit and GetStartPosition query it on every
        /// call, so they follow its current search source and direction.
        /// </summary>
        private readonly SearchAndReplace searchAndReplace;

        public SearchAndReplaceStatus(SearchAndReplace searchAndReplace)
        {
            this.searchAndReplace = searchAndReplace;
        }

        /// <summary>
        /// These lists are created with the instance and have no setter, so callers fill and clear
        /// them in place; the KeKey lookups below read the needle data lists.
        /// </summary>
        internal List<ReplaceControlData> ReplaceListControlData { get; } = new List<ReplaceControlData>();

        internal List<ReplaceNeedleData> ReplaceListNeedleData { get; } = new List<ReplaceNeedleData>();

        internal List<ExchangeControlData> ExchangeListControlData { get; } = new List<ExchangeControlData>();

        internal List<ExchangeNeedleData> ExchangeListNeedleData { get; } = new List<ExchangeNeedleData>();

        internal List<SearchConstraintControlData> SearchConstraintsControlData { get; } = new List<SearchConstraintControlData>();

        /// <summary>
        /// Pattern element instances are created once and cannot be replaced, so callers change
        /// them in place.
        /// </summary>
        internal SearchConstraintPatternElement SearchPatternElement { get; } = new SearchConstraintPatternElement();

        internal ExchangeConstraintPatternElement ExchangePatternElement { get; } = new ExchangeConstraintPatternElement();

        internal ReplaceNeedleData ReplacePatternElement { get; } = new ReplaceNeedleData();

        internal List<SearchConstraintNeedleData> SearchConstraintsNeedleData { get; } = new List<SearchConstraintNeedleData>();

        /// <summary>
        /// Starts at (-1, -1) until a caller assigns a position.
        /// </summary>
        internal Position<int> SelectionPosition { get; set; } = new Position<int>(-1, -1);

        public SearchResultCache Cache { get; } = new();

        public ExchangeResultCache ExchangeCache { get; } = new();

        public bool AnySearchHit
        {
            get
            {
                // Builds a fresh result through the owner on each read instead of using Cache; it
                // is true once any result element holds a true value, and false for an empty
                // result.
                return this.searchAndReplace.CreateSearchResult().Any(itm => itm.Cast<bool>().Contains(true));
            }
        }

        internal bool CanReplaceKnittingElementMultiple
        {
            get
            {
                // Only the first KeKey entry counts; with no such entry the result defaults to
                // true, so an empty replace list never blocks multiple replacement.
                var rData = this.ReplaceListNeedleData.FirstOrDefault(itm => itm.Kind == NeedleDataKind.KeKey);
                return rData == null || rData.CanReplaceKnittingElementMultiple;
            }
        }

        internal bool CanExchangeKnittingElementMultiple
        {
            get
            {
                // Same rule as the replace variant, but over the exchange list, still reading the
                // exchange entry's CanReplaceKnittingElementMultiple flag.
                var rData = this.ExchangeListNeedleData.FirstOrDefault(itm => itm.Kind == NeedleDataKind.KeKey);
                return rData == null || rData.CanReplaceKnittingElementMultiple;
            }
        }

        internal bool SearchInSelection { get; set; }

        internal int SearchRowIndexFrom { get; set; }

        internal int SearchRowIndexTo { get; set; }

        internal Size SelectionSize { get; set; }

        // other version (SelectionType is declared nowhere; nothing reads or writes it): internal SelectionType SelectionType { get; set; }

        internal IModuleRegionData? WorkingModuleRegionData { get; set; }

        public bool HasRackingOffset
        {
            get
            {
                var rData = this.ReplaceListNeedleData.FirstOrDefault(itm => itm.Kind == NeedleDataKind.KeKey);
                // False without a KeKey entry; otherwise true when either offset is nonzero, e.g.
                // X = 0 and Y = 2 gives true, while X = 0 and Y = 0 gives false.
                return rData != null && (rData.KnittingElementOffsetX != 0 || rData.KnittingElementOffsetY != 0);
            }
        }

        public bool HasRackingOffsetExchange
        {
            get
            {
                var rData = this.ExchangeListNeedleData.FirstOrDefault(itm => itm.Kind == NeedleDataKind.KeKey);
                return rData != null && (rData.KnittingElementOffsetX != 0 || rData.KnittingElementOffsetY != 0);
            }
        }

        public int RackingOffsetX
        {
            get
            {
                // Falls back to 0 without a KeKey entry, which matches HasRackingOffset being
                // false in that case; the Y and exchange getters follow the same pattern.
                var rData = this.ReplaceListNeedleData.FirstOrDefault(itm => itm.Kind == NeedleDataKind.KeKey);
                if (rData != null)
                {
                    return rData.KnittingElementOffsetX;
                }
                return 0;
            }
        }

        public int RackingOffsetXExchange
        {
            get
            {
                var rData = this.ExchangeListNeedleData.FirstOrDefault(itm => itm.Kind == NeedleDataKind.KeKey);
                if (rData != null)
                {
                    return rData.KnittingElementOffsetX;
                }
                return 0;
            }
        }

        public int RackingOffsetY
        {
            get
            {
                var rData = this.ReplaceListNeedleData.FirstOrDefault(itm => itm.Kind == NeedleDataKind.KeKey);
                if (rData != null)
                {
                    return rData.KnittingElementOffsetY;
                }
                return 0;
            }
        }

        public int RackingOffsetYExchange
        {
            get
            {
                var rData = this.ExchangeListNeedleData.FirstOrDefault(itm => itm.Kind == NeedleDataKind.KeKey);
                if (rData != null)
                {
                    return rData.KnittingElementOffsetY;
                }
                return 0;
            }
        }

        internal bool IsPatternElementSearch { get; set; }

        internal bool IsPatternElementReplaceExchange { get; set; }

        internal int GetStartPosition()
        {
            // Up starts at row 0 and Down at the last row, e.g. 10 rows gives 9; any other
            // direction also starts at 0, and with zero rows Down yields -1.
            return this.searchAndReplace.SearchDirection switch
            {
                SearchDirection.Up => 0,
                SearchDirection.Down => this.searchAndReplace.SearchSourceStateData.NrOfRows - 1,
                _ => 0,
            };
        }
    }
}
