using System.Collections.Generic;
using Phx.Components.Data;

namespace Phx.Components.Business
{
    /// <summary>
    /// Describes an internal tile representation by providing the top and bottom KeTileRowInfo
    /// and its type which can be used to determine the size of the tile without prior knowledge of the underlying KeTileType.
    /// </summary>
    internal class KeTileItem : IKeTileItem
    {
        /// <summary>
        /// Gets or sets the type of the tile.
        /// </summary>
        public KeTileKind KeTileKind { get; set; }

        /// <summary>
        /// Gets or sets a <see cref="IReadOnlyList{T}"/> containing all of the rows associated with the tile.
        /// </summary>
        public IReadOnlyList<KeTileRowInfo> KeTileRowInfos { get; set; }

        /// <summary>
        /// Gets or sets the row id of the first row of the tile. Mostly equal to <see cref="KeTileRowInfo.RowId"/> of the first row.
        /// </summary>
        public Position<uint> StartPositionId { get; set; }
        
        /// <summary>
        /// Gets or sets the row id of the last row of the tile. Mostly equal to <see cref="KeTileRowInfo.RowId"/> of the last row.
        /// </summary>
        public Position<uint> EndPositionId { get; set; }

        /// <summary>
        /// Runtime tile number. To find a specific tile, e.g. when scrolling of a sleeve.
        /// </summary>
        public int Number { get; set; }
    }
}
