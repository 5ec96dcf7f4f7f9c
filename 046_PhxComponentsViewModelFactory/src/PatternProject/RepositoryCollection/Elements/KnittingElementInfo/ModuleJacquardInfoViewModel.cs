/*
 * Works out, once in the constructor, facts about a jacquard module's tiles: which picture sides
 * occur, the lowest and highest colour count per side, and, for colour counts 1 to 9, the index of
 * the relief colour. Afterwards the public getters only read two dictionaries and return -1 when a
 * key is missing. Cleanup empties both dictionaries. Every later lookup then returns -1, while
 * PossiblePictureSides keeps its list.
 */
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements.KnittingElementInfo
{
    public class ModuleJacquardInfoViewModel : IModuleJacquardInfoViewModel, ICleanup
    {
        private readonly IRegionizedModuleData regionizedModule;

        /// <summary>
        /// Maps a picture side to (lowest, highest) ColorCount among the tiles of that side: Item1
        /// holds the minimum, Item2 the maximum.
        /// </summary>
        private readonly Dictionary<JacquardPictureSide, Tuple<int, int>> minMaxCache = new Dictionary<JacquardPictureSide, Tuple<int, int>>();

        /// <summary>
        /// Key is (picture side, colour count); value is the zero-based position of the first
        /// search row range whose start column holds FMAufLochplatine in the relief start row.
        /// </summary>
        private readonly Dictionary<Tuple<JacquardPictureSide, int>, int> reliefCache = new Dictionary<Tuple<JacquardPictureSide, int>, int>();

        public IList<JacquardPictureSide> PossiblePictureSides { get; private set; } = new List<JacquardPictureSide>();

        public ModuleJacquardInfoViewModel(IRegionizedModuleData regionizedModule)
        {
            this.regionizedModule = regionizedModule;
            LoadInformation();
        }

        public void Cleanup()
        {
            minMaxCache.Clear();
            reliefCache.Clear();
        }

        public int GetMaximumColorCountForPictureSide(JacquardPictureSide jacquardPictureSide)
        {
            if (minMaxCache.ContainsKey(jacquardPictureSide))
            {
                return minMaxCache[jacquardPictureSide].Item2;
            }

            // -1 stands for "unknown": the side does not occur, the module is null or not a
            // jacquard element, or Cleanup has run.
            return -1;
        }

        public int GetMinimalColorCountForPictureSide(JacquardPictureSide jacquardPictureSide)
        {
            if (minMaxCache.ContainsKey(jacquardPictureSide))
            {
                return minMaxCache[jacquardPictureSide].Item1;
            }

            return -1;
        }

        /// <summary>
        /// The argument order is (colorsCount, pictureSide), but the cache key is built as
        /// (pictureSide, colorsCount), matching how LoadInformation stores it.
        /// </summary>
        public int GetIndexOfReliefColor(int colorsCount, JacquardPictureSide pictureSide)
        {
            var key = new Tuple<JacquardPictureSide, int>(pictureSide, colorsCount);
            if (reliefCache.ContainsKey(key))
            {
                return reliefCache[key];
            }

            return -1;
        }

        private void LoadInformation()
        {
            // For a null or non-jacquard module nothing is loaded, so PossiblePictureSides stays
            // an empty list and every getter returns -1.
            if (regionizedModule == null || regionizedModule.ModuleType != ModuleTypes.JacquardElement)
            {
                return;
            }

            // Requests tiles from row 0 up to the last row index. The list is materialised because
            // it is filtered several times below and passed to GetActTile.
            var tiles = regionizedModule.GetTilesOfKe(0, regionizedModule.StateData.NrOfRows - 1).ToList();

            // Determine possible picture sides
            PossiblePictureSides = tiles
                .Where(
                    tile => tile?.AttribValues != null && tile.AttribValues.JacquardPictureSide.HasValue
                )
                .Select(
                    tile => tile.AttribValues.JacquardPictureSide.Value
                )
                .Distinct()
                .ToList();

            foreach (JacquardPictureSide possiblePictureSide in PossiblePictureSides)
            {
                // Tiles with null attributes drop out here too, because the filter below skips
                // null entries and null attributes.
                var data = tiles.FindAll(
                        entry => entry?.AttribValues != null && entry.AttribValues.JacquardPictureSide == possiblePictureSide
                    );

                if (!data.Any())
                {
                    continue;
                }

                // Example: tiles of one side with colour counts 2, 4 and 3 store (2, 4).
                int min = data.Min(itm => itm.AttribValues.ColorCount);
                int max = data.Max(itm => itm.AttribValues.ColorCount);

                minMaxCache.Add(possiblePictureSide, new Tuple<int, int>(min, max));
            }

            // Load relief information
            foreach (JacquardPictureSide pictureSide in PossiblePictureSides)
            {
                // Tries colour counts 1 through 9. For each count only the first tile with that
                // count and side is examined.
                for (int j = 1; j < 10; j++)
                {
                    var tile = GetActTile(j, pictureSide, tiles);
                    // A tile is treated as a relief start tile when one of its rows carries
                    // FMAufgepasst; a null tile yields a null row, so the count is skipped.
                    var row = tile?.RowList.FirstOrDefault(e => e.SymbolId == SymbolId.FMAufgepasst);
                    if (row != null)
                    {
                        // it is a relief start tile
                        var colTile = regionizedModule.StateData.GetRowByIndex(row.RowIndex).GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
                        int indexInTile = 0;
                        // Ranges are checked in order, testing only each range's start column.
                        // Example: if the ranges start at columns 10, 20 and 30 and only column 20
                        // holds FMAufLochplatine, index 1 is stored. With no match, no entry is
                        // added and lookups return -1.
                        foreach (var searchRowRange in tile.SearchRowRanges)
                        {
                            if (colTile[searchRowRange.Span.Start] == SymbolId.FMAufLochplatine)
                            {
                                // Each (side, count) pair is visited once and the loop breaks
                                // after adding, so Dictionary.Add never meets a duplicate key
                                // here.
                                reliefCache.Add(new Tuple<JacquardPictureSide, int>(pictureSide, j), indexInTile);
                                break;
                            }

                            indexInTile++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first tile whose attributes match both colour count and picture side, or
        /// null when none matches or the list is null.
        /// </summary>
        private static KeTile GetActTile(int jacquardColors, JacquardPictureSide pictureSide, List<KeTile> tiles)
        {
            return tiles?.Find(
                entry => entry.AttribValues != null
                         && entry.AttribValues.ColorCount == jacquardColors
                         && entry.AttribValues.JacquardPictureSide.HasValue
                         && entry.AttribValues.JacquardPictureSide == pictureSide
            );
        }
    }
}
