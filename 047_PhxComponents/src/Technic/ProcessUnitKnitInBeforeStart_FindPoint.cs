/*
 * Holds shared state and small helper types for the knit-in-before-start unit: a query builder
 * taken from the dependency injection factory, a set of Key16 keys, an enum of mark layouts, and
 * two record classes, one pairing a row id with a row index and one holding a base row and color
 * keys for each fabric piece.
 */
#nullable enable
using System.Collections.Generic;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Technic
{
    public partial class ProcessUnitKnitInBeforeStart
    {
        private readonly ISearchQueryBuilder searchSyntaxGenerator = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();

        private readonly HashSet<Key16> queryListWrongColorInKe = [];

        private enum KeMarkKind
        {
            /// <summary>
            /// MarkInvalid is pinned to zero, so a default-initialized enum value reads as invalid;
            /// the other members count up from one in declaration order.
            /// </summary>
            MarkInvalid = 0,
            Mark1Piece08,
            Mark1Piece016,
            Mark1Piece88,
            Mark1Piece1616,
            Mark2Pieces88,
            Mark2Pieces1616
        }

        private class YcBasePositionToCheck
        {
            /// <summary>
            /// for debugging
            /// </summary>
            public uint rowIdInPattern;
            public int keRowIndex;
        }

        private class DataByFabricPiece
        {
            public IRowData? baseRow;
            public int widthReducedCombHook;
            public Key16 baseDesignColorIndex;
            public Key16 baseYcColorIndex;
            public Key16 refRowKeColorIndex;
        }
    }
}
