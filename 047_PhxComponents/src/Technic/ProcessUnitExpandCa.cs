/*
 * Expands the pattern's CA control data and reports the outcome as messages. Start first marks the
 * first and last rows as the update range and returns early when every row's CA control data is
 * auto. Otherwise it chooses the layers, checks the gauge, resets the per-run collections, gets
 * the shared helpers and builds the set of control data kinds the machine supports. It then
 * prepares the pattern form data, reference positions and copy masks, calls Run and collects the
 * errors. Last, it adds every message and renumbers visual rows from just before the earliest
 * affected row.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;

namespace Phx.Components.Technic
{
    public partial class ProcessUnitExpandCa : ProcessUnitExpandedBase, IProcessUnitExpandCa
    {
        private int counterIndexInternal;

        /// <summary>
        /// Is set at the beginning of the method. Holds the cache row values.
        /// </summary>
        List<CacheRow> expandedState;

        /// <summary>
        /// Keys read in Start from the state's default front and rear stitch length control data.
        /// </summary>
        private Key16? defaultStitchLengthFront;
        private Key16? defaultStitchLengthRear;
        /// <summary>
        /// This field and the three that follow are recreated in Start only when at least one row
        /// has non-auto CA. After an all-auto early return they keep what the previous run left.
        /// </summary>
        private List<int> rowIndicesProtectedMlFound;
        private List<int> rowIndicesJacMlFound;
        private HashSet<ushort> caKeysWithMessages;
        private List<CaColorsNotFound> caColorsNotFound;
        private Data.PatternData.State.ControlDataKind[] copyCaControlData;
        private bool isWarpMc;
        private Dictionary<Key16, Key16[]> substitutionColorsForMts;

        private IReadOnlyList<SrcRowData> srcRowDataList;
        
        /// <summary>
        /// IProcessUnitSharedMethods
        /// </summary>
        private IProcessUnitSharedMethods sharedMethods;

        #region private fiels

        /// <summary>
        /// Holds Front and Rear for Kw projects and only Front otherwise.
        /// </summary>
        private ExpandCaData.LayerInfo[] validLayers;
        private ITableRefJacquard tableJacquard;
        private ISearchQueryBuilder searchSyntaxGenerator;
        /// <summary>
        /// Filled in Start with each ControlDataKind value the machine data reports as available.
        /// Also passed to the destination cache row.
        /// </summary>
        private HashSet<Data.PatternData.State.ControlDataKind> availableControlData;

        private List<Key16> colorsChecked;
        private HashSet<Key16> caKeysDuplicatedForMts;

        private HashSet<ushort> startKeKeys;
        #endregion

        public List<CalculatedColorData> CalculatedColorDataList;

        HashSet<Data.PatternData.State.NeedleDataKind> copyNeedleDataKindForAdditionalRows;
        HashSet<Data.PatternData.State.NeedleDataKind> copyNeedleDataKindForAdditionalRowsAndJac;
        HashSet<Data.PatternData.State.NeedleDataKind> copyNeedleDataKindForMainRows;
        HashSet<Data.PatternData.State.NeedleDataKind> checkNeedleDataforAdditionalData;

        List<ExpandCaData.PatternFormInfo> patternFormInfo;
        Dictionary<uint, IReadOnlyList<(PhxSpan<int> span, byte selfSelectLayer, byte substLayer)>> knitAreaSpansPerRow;

        private List<ReferenzPositions> referenzPositions;
        
        /// <summary>
        /// The abbreviation is the enum name of the ECA message kind.
        /// </summary>
        public override string UnitAbbreviation => EvidenceMessageKind.ECA.ToString();

        public override void Start()
        {
            // int.MaxValue means no row has been updated yet. The Math.Min calls below and the
            // int.MaxValue check at the end depend on this starting value.
            this.FirstUpdateRowIndexAfterExpandCa = int.MaxValue;
            this.LastUpdateRowIndexAfterExpandCa = int.MaxValue;

            // First and Last need at least one row, so Start cannot run on a state without rows.
            this.FirstUpdateRow = this.State.Rows.First();
            this.LastUpdateRow = this.State.Rows.Last();

            caKeysDuplicatedForMts = new HashSet<Key16>();
            substitutionColorsForMts = new Dictionary<Key16, Key16[]>();

            // When every row is auto, nothing is expanded, no messages are added and visual rows
            // are not renumbered. The two MTS collections above are still reset.
            if (this.State.Rows.All(row => row.GetOrDefault<Data.PatternData.State.IControlDataCA>(Data.PatternData.State.ControlDataKind.CA).IsAuto))
            {
                return;
            }

            // Only PatternKw projects map to FabricType.Kw. Every other project kind gets the
            // enum's default value, so IsKw is false.
            var fabricType = PatternProject.ProjectKind == Data.PatternData.PatternProject.PatternProjectKind.PatternKw ? Data.PatternData.FabricType.Kw : default;

            this.IsKw = fabricType == Data.PatternData.FabricType.Kw;
            this.validLayers = this.IsKw
                ? new[] {ExpandCaData.LayerInfo.Front, ExpandCaData.LayerInfo.Rear}
                : new[] {ExpandCaData.LayerInfo.Front};

            var gaugeDefinition = Data.PatternData.GaugeDefinition.Find(MachineData.Attrib.Gauges.GaugeId);
            
            if (gaugeDefinition == null)
            {
                // An unknown gauge id aborts Start before Run and before any messages are added.
                throw new Exception("Invalid gauge id found!");
            }

            this.defaultStitchLengthFront = this.State.DefaultControlData.Get<Data.PatternData.State.IControlDataStitchLengthFront>(Data.PatternData.State.ControlDataKind.StitchLengthFront).Key;
            this.defaultStitchLengthRear = this.State.DefaultControlData.Get<Data.PatternData.State.IControlDataStitchLengthRear>(Data.PatternData.State.ControlDataKind.StitchLengthRear).Key;
            this.rowIndicesJacMlFound = new List<int>();
            this.rowIndicesProtectedMlFound = new List<int>();
            this.caKeysWithMessages = new HashSet<ushort>();
            this.caColorsNotFound = new List<CaColorsNotFound>();
            this.expandedState = new List<CacheRow>();

            this.SafeOriginalColorData();

            this.sharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
            // The helper is given this unit's state, so its methods work on the same rows being
            // expanded.
            this.sharedMethods.State = this.State;

            this.tableJacquard = PatternProject.TableJacquard;

            this.searchSyntaxGenerator = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();

            this.availableControlData = new HashSet<Data.PatternData.State.ControlDataKind>();
            // Checks every enum value. A kind the machine does not report is left out of the set
            // and of the destination cache row.
            foreach (Data.PatternData.State.ControlDataKind controlDataKind in Enum.GetValues(typeof(Data.PatternData.State.ControlDataKind)))
            {
                if (this.MachineData.IsControlDataAvailable(controlDataKind))
                {
                    this.availableControlData.Add(controlDataKind);
                }
            }

            this.copyCaControlData = Enum.GetValues(typeof(Data.PatternData.State.ControlDataKind)) as Data.PatternData.State.ControlDataKind[];
            if (this.copyCaControlData != null)
            {
                this.copyCaControlData = this.copyCaControlData.Where(cdk => true /* other version: cdk != Data.PatternData.State.ControlDataKind.Butt && cdk != Data.PatternData.State.ControlDataKind.CAKey && cdk != Data.PatternData.State.ControlDataKind.CALastH && cdk != Data.PatternData.State.ControlDataKind.CALastHw && cdk != Data.PatternData.State.ControlDataKind.CP && cdk != Data.PatternData.State.ControlDataKind.CPKey && cdk != Data.PatternData.State.ControlDataKind.PM && cdk != Data.PatternData.State.ControlDataKind.UseMerge */).ToArray();
            }

            // The destination row cache is sized to the state's needle count and holds only the
            // available control data kinds.
            this.CacheDestRowData = new CacheRow(null, this.State.NrOfNeedles, availableControlData);
            
            // These steps run in a fixed order: three preparation steps, then the expansion in
            // Run, then error collection.
            GetPatternFormData();
            GetReferencePositions();
            FillCopyMasks();

            Run();

            CollectErrorMessages();

            // Seeded with the first updated row index, so renumbering covers rows changed by the
            // expansion as well as rows that carry messages.
            var firstRowAffectedIndex = FirstUpdateRowIndexAfterExpandCa;
            foreach (var messageAndInfo in caExpandErrorMessages)
            {
                // Every message is added, warnings included. Warnings are skipped only when
                // working out the first affected row.
                AddMessage(messageAndInfo.Value);
                
                // The sub units do not have a correct visual row index if they are not updated
                // We determine the first row index by the pins
                if (messageAndInfo.Key == ProcessUnitExpandCaMessageKind.ECA_CaWithWarnings)
                {
                    continue;
                }
                
                // Each pin's Y is taken as a row uid and resolved to its row index. For example,
                // pins on rows with indices 12 and 7 give 7. With no pins, first stays
                // int.MaxValue and lowers nothing.
                var first = int.MaxValue;
                foreach (var pinRowIndex in messageAndInfo.Value.PinPositions.Select(message => message.Y))
                {
                    first = Math.Min(first, State.GetRowByUid(pinRowIndex).RowIndex);
                }
                firstRowAffectedIndex = Math.Min(firstRowAffectedIndex, first);
            }

            foreach (var caExpandColorNotFound in caColorsNotFound)
            {
                // One message per CA whose colors were not found, spanning its start and end
                // visual rows. These entries do not affect which rows are renumbered.
                AddMessage(new ECA_CaNoColorsFoundInPatternMessage(caExpandColorNotFound.CaName, caExpandColorNotFound.StartErrorVisRowDesignState, caExpandColorNotFound.EndErrorVisRowDesignState, null));
            }

            // For example, a first affected index of 5 renumbers from row 4, 0 renumbers every
            // row, and int.MaxValue leaves numbering unchanged.
            if (firstRowAffectedIndex != int.MaxValue)
            {
                if (firstRowAffectedIndex == 0)
                {
                    this.State.UpdateVisualRowNumbers();
                }
                else if (firstRowAffectedIndex > 0)
                {
                    this.State.UpdateVisualRowNumbers(firstRowAffectedIndex - 1);
                }
            }
        }
    }
}
