/*
 * Declares the working state of a processing unit that inserts new start rows: its region data,
 * tables, machine and configuration data, lists of row ranges to insert, and flags describing yarn
 * carrier positions. The unit reports itself with the KIS evidence abbreviation. Its parameterless
 * Start covers every row of the state by passing the range 0 to NrOfRows - 1 to the ranged Start
 * overload; with 10 rows that is rows 0 through 9.
 */
using System.Collections.Generic;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using System.Diagnostics;

namespace Phx.Components.Technic
{
    /// <summary> Inserts new start rows. </summary>
    public partial class ProcessUnitKnitInBeforeStart : ProcessUnitTechnicBase, IProcessUnitKnitInBeforeStart
    {
        /// <summary> this has all the regionized data of knitting elements.
        /// But it is the initial state (after operations in ProcessUnitImport/ ProcessUnitPrepareTechnic/ ProcessUnitTargetTry)
        /// if stage is before ProcessUnitKnitInBeforeStart and the current state if the stage is after ProcessUnitKnitInBeforeStart </summary>
        private IRegionizedModuleData ke = null!;
        /// <summary>
        /// The null! initializer only silences the nullable warning, so these references stay null
        /// until assigned and reading one earlier throws.
        /// </summary>
        private KeTile tile = null!;
        private IConfigurationData configurationData = null!;
        private IMachineData machineData = null!;
        private List<InsertInfo> insertRangeList = null!;
        private List<RowRangeInfo> insertRowList = null!;
        /// <summary>
        /// Eight row-range lists, one for each combination of Yc in or out, left or right side, and
        /// inner or outer group, as their names spell out.
        /// </summary>
        private List<RowRangeInfo> insertRowListYcInLeftInnerGroup = null!;
        private List<RowRangeInfo> insertRowListYcInLeftOuterGroup = null!;
        private List<RowRangeInfo> insertRowListYcOutLeftInnerGroup = null!;
        private List<RowRangeInfo> insertRowListYcOutLeftOuterGroup = null!;
        private List<RowRangeInfo> insertRowListYcInRightInnerGroup = null!;
        private List<RowRangeInfo> insertRowListYcInRightOuterGroup = null!;
        private List<RowRangeInfo> insertRowListYcOutRightInnerGroup = null!;
        private List<RowRangeInfo> insertRowListYcOutRightOuterGroup = null!;
        private ITableRefYc tableYc = null!;
        private ITableRefColor tableColor = null!;
        private ITableRefPlatingYarnCarrier tablePlatingYc = null!;
        private ITableRefMultiSystemYarnCarrier tableMultiSystemYc = null!;
        private List<YcInfo> ycList = null!;
        private IReadOnlyList<ShapeRangeInfo> shapeRangeList = null!;
        private List<ControlDataRange> markRowRanges = null!;
        private int baseRowRefIndex;
        private bool hasLeftYc;
        private bool hasRightYc;
        /// <summary>
        /// These flags hold per-side facts, such as an outer group, an extension or a single Yc on
        /// the track.
        /// </summary>
        private bool hasLeftOuterGroup;
        private bool hasRightOuterGroup;
        private bool hasLeftExtension;
        private bool hasRightExtension;
        private bool hasOneYcOnTrackLeft;
        private bool hasOneYcOnTrackRight;
        private IKEInsert keInsert = null!;
        /// <summary>
        /// Starts as an empty array instead of null!, so enumerating it before assignment yields no
        /// items.
        /// </summary>
        private ControlDataKind[] dataKinds = [];
        private bool keForTwoPieces;
        private IProcessUnitSharedMethods sharedMethods = null!;
        private uint firstRowIdOfPattern;
        private int rowIndexKeRef;
        private bool combThreadFromLeft;
        private int combThreadCastOffOverwriteRowIndex;

        /// <summary>
        /// Declared with null!, so it must be assigned before it is started or read.
        /// </summary>
        private Stopwatch sw = null!;

        /// <inheritdoc/>
        public override string UnitAbbreviation => EvidenceMessageKind.KIS.ToString();

        /// <inheritdoc/>
        public override void Start() => this.Start(0, this.State.NrOfRows - 1);
    }
}
