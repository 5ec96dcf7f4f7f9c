using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Implementation of the <see cref="IProcessUnitKnitInOut"/> interface.
    /// </summary>
    public partial class ProcessUnitKnitInOut : ProcessUnitTechnicBase, IProcessUnitKnitInOut
    {
        /// <summary>
        /// Factor for packing a row index with a second value into one int key; a row index above
        /// about 2147 would overflow when multiplied by it.
        /// </summary>
        private const int ROWFACTOR = 1000000;

        #region private fields

        /// <summary>
        /// The color tables of the pattern data.
        /// </summary>
        private ITableRefColorParameter tableColorParameter;
        /// <summary>
        /// The pattern project of the pattern data.
        /// </summary>
        private IPatternProjectData patternProjectData;
        /// <summary>
        /// The y-c-table.
        /// </summary>
        private ITableRefYc tableYc;
        /// <summary>
        /// The yarn carrier index table.
        /// </summary>
        private ITableRefYci tableYci;
        private IKEInsert keInsert;
        private IKEMatching matcher; // to find the reference KE in the KE at kickback level
        private IProcessUnitSharedMethods sharedMethods = default!;
        private Range<int>[] visualRowRanges = Array.Empty<Range<int>>();
        private IRegionizedModuleData regionizedKe = default!; // ke instance for reference ke preparation and knit in pattern
        private KeTile currTile = default!;
        private IPatternElementData matchingPe = default!;
        private IRegionizedModuleData keForKickBack = default!;
        private int shiftValue;
        /// <summary>
        /// Where a knit element is inserted between two reference elements, this single index marks
        /// both the end of the prior one and the start of the following one.
        /// </summary>
        private int rowIndexInsert; // this index refers to the start of the prior and the start of the following reference KE
        private INeedleAllocationCalculator allocCalc = default!;
        private ITableRefPlatingColor tablePlatingColors = default!;
        private ITableRefMultiSystemColor tableMultiSystemColors = default!;
        private IMcAttrib mcAttrib = default!;
        private ICollectedRowData collectedRowData = default!;
        private IProcessUnitOverrunCalculator overrunCalculator = default!;
        private Dictionary<Key16, TrackAssignmentMetaData> basePosDict = default!;
        /// <summary>
        /// Once set, remaining processing stops without finishing the other rows.
        /// </summary>
        private bool abort;
        private IRowData savedRefRow = default!;
        private bool knotsWithOffsetFound;
        private bool displayKnotWarning;
        /// <summary>
        /// Each edge pairs a start-to-end row span with the switch track and offset that apply over
        /// it; it starts empty so it can be looped over before any edges are collected.
        /// </summary>
        private (PhxSpan<int> Span, byte FabricPiece, byte YarnCarrierTrackAssignment)[] shapeEdges = Array.Empty<(PhxSpan<int>, byte, byte)>(); // edge definition by switch track, start and end row
        private bool leftBorderWithTracking;
        private bool rightBorderWithTracking;
        private PhxSpan<int> completePieceShapeSpan;
        /// <summary>
        /// Count of rows added during insertion; later row indexes have to be shifted by it.
        /// </summary>
        private int knitRowsInserted;

        #endregion

        #region properties

        /// <summary>
        /// The evidence message kind is used as the short name of this unit.
        /// </summary>
        public override string UnitAbbreviation => EvidenceMessageKind.KIO.ToString();

        #endregion

        #region IProcessUnitBase

        /// <summary>
        /// Starts the process unit
        /// </summary>
        public override void Start()
        {
            // Runs over every row of the current state, from row 0 to NrOfRows - 1; with zero rows
            // the end index is -1, so the range is empty.
            Start(0, State.NrOfRows - 1);
        }
        #endregion
    }
}
