/*
 * Builds the shared context that stroke generation reads for one pattern region. The
 * StrokeGenGlobAccessor constructor collects the configuration, the project and order tables and
 * several injected services, and builds a StrokeGenMcConfigData from the machine data.
 * StrokeGenMcConfigData turns machine attributes into system counts, tandem flags, end switches,
 * knit system offsets and cam tables. Its InitYcData then uses the overrun calculator's clamp
 * positions to fill per-carrier parameters and a YcClampReachability for each carrier. Callers
 * then run InitPatternCacheAndOptimization and InitEndRowData on the finished accessor, and
 * Cleanup drops the State and Region references at the end. MultiSystemGlobalYcInfo holds one
 * carrier's key, base position and track and compares them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic;
using Phx.Framework;

namespace Phx.Components.TechnicStrokeGeneration
{
    /// <summary>
    /// Holds everything one stroke-generation run on a region needs: tables, machine configuration,
    /// services and caches. The constructor stops early when configuration data or carrier data
    /// cannot be set up. The Init methods must run after a complete construction, because they read
    /// McConfigData.
    /// </summary>
    internal class StrokeGenGlobAccessor: ICleanup
    {
        internal ProcessUnitStrokeGeneration PuStrokeGeneration;

        /// <summary>
        /// Cast to ITechnicStateData in the constructor, so the object must implement both
        /// interfaces or the cast throws InvalidCastException.
        /// </summary>
        internal ISinglePatternStateDataBase State;

        internal IProcessUnitSharedMethods SharedMethods;

        internal IProcessUnitOverrunCalculator OverrunCalc;

        internal IConfigurationData TechnicConfigData;

        /// <summary>
        /// Stays null when the constructor ends early because InitYcData rejects the clamp setup.
        /// </summary>
        internal StrokeGenMcConfigData McConfigData;

        internal NeedlePositionConverter ConverterNeedlePos;

        internal ITableRefCarriageSpeed TableRefCarrSpeed;

        internal ITableRefCycle TableCycle;

        internal ITableRefStitchLength TableStitchLength;

        internal ITableRefSintralPrint TableRefSinPrint;

        internal ITableRefYc YcTable;

        internal ITableRefYci YciTable;

        internal ITableRefColorParameter TableColorparameter;

        internal ITableRefMultiSystemColor TableMsYarnColor;

        internal ITableRefPlatingColor TablePlatingYarnColor;

        internal ITableRefMultiSystemYarnCarrier TableMsYcColor;

        internal ITableRefPlatingYarnCarrier TablePlatingYcColor;

        internal ITableRefPresserFootCorrection TablePresserFootCorrection;

        /// <summary>
        /// Supplies the order tables for carriers (YcTable, TableMsYcColor, TablePlatingYcColor);
        /// the other tables come from the state's pattern project.
        /// </summary>
        internal ISinglePatternData Region;

        /// <summary>
        /// Created and filled only by InitPatternCacheAndOptimization.
        /// </summary>
        internal List<MultiSystemRangeInfo> MultiSystemRangeList;

        internal IYarnCarrierCommonFunctions YcCommonFunc;

        internal OptimData OptData;

        /// <summary>
        /// EndRow and EndRowIndex are set only by InitEndRowData. The index is copied once and does
        /// not follow later row changes.
        /// </summary>
        internal IRowData EndRow;

        internal int EndRowIndex;

        internal PatternDataCache PatternCache;

        internal bool UseOptimizedMode;

        internal GaugeElement Gauge;

        /// <summary>
        /// Handed to NeedlePositionConverter as its first argument, together with the gauge's
        /// needles per inch.
        /// </summary>
        internal int FirstNeedleIndexOfPatternAtMaschine;

        internal StrokeGenGlobAccessor(ProcessUnitStrokeGeneration puStrokGeneration , ISinglePatternData region, bool useOptimizedMode)
        {
            UseOptimizedMode = useOptimizedMode;
            PuStrokeGeneration = puStrokGeneration;
            State = puStrokGeneration.State;
            Region = region;
            // When the state has no configuration data, the constructor returns here and leaves
            // every table, McConfigData, the converter and the services null.
            TechnicConfigData = State.FindConfigurationData();
            if (TechnicConfigData == null)
            {
                return;
            }
            TableRefCarrSpeed = State.PatternProject.TableCarriageSpeed;
            TableCycle = State.PatternProject.TableCycle;
            TableRefSinPrint = State.PatternProject.TableSintralPrint;
            TableStitchLength = State.PatternProject.TableStitchLength;
            YcTable = region.Order.TableYc;
            YciTable = State.PatternProject.TableYci;
            TableMsYcColor = region.Order.TableMultiSystemYarnCarrier;
            TablePlatingYcColor = region.Order.TablePlatingYarnCarrier;
            TableColorparameter = State.PatternProject.TableColorParameter;
            TableMsYarnColor = State.PatternProject.TableMultiSystemColor;
            TablePlatingYarnColor = State.PatternProject.TablePlatingColor;
            TablePresserFootCorrection = State.PatternProject.TablePresserFootCorrection;
            // Building the machine configuration first matters, because the needle offset, gauge,
            // converter and carrier data below all read McConfigData.MachineData.
            McConfigData = new StrokeGenMcConfigData(State.FindMachineData(), TechnicConfigData.CombUsage, TechnicConfigData.UseClamp);
            FirstNeedleIndexOfPatternAtMaschine = McConfigData.GetSenStartNeedle(TechnicConfigData, State);
            if (true /* other version: TechnicConfigData.CombUsage != CombUsage.SinglePositioning */ || TechnicConfigData.UseClamp == true ||  State.SinglePattern.TechnicState.NrOfNeedles == McConfigData.MachineData.Attrib.Gauges.NeedleCount)
            {
                FirstNeedleIndexOfPatternAtMaschine = 0;
            }
            else
            {
                    FirstNeedleIndexOfPatternAtMaschine = McConfigData.GetSenStartNeedle(TechnicConfigData, State);
            }
            Gauge = GaugeDefinition.Find(McConfigData.MachineData.Attrib.Gauges.GaugeId);
            ConverterNeedlePos = new NeedlePositionConverter(FirstNeedleIndexOfPatternAtMaschine, Gauge.NeedlesPerInch);
            // The overrun calculator goes through Init, Initialize and Start before its absolute
            // carrier start positions or clamp positions are read.
            OverrunCalc = DependencyInjectionFactory.GetInstance<IProcessUnitOverrunCalculator>();
            OverrunCalc.Init(State);
            OverrunCalc.Initialize();
            OverrunCalc.Start();
            foreach (var pair in OverrunCalc.GetAbsoluteYcStartPositions())
            {
                // Adding 0.5 and truncating rounds non-negative positions half up, for example
                // 100.5 gives 101 and 100.4 gives 100. For negative values the truncation goes
                // toward zero, for example -1.3 gives 0. Dictionary.Add throws if a key repeats.
                McConfigData.YcStartPositions.Add(pair.Key, (int)(pair.Value + 0.5));
            }
            var state =(ITechnicStateData)State;
            // This runs before state.UsedYarnCarriers is read in InitYcData on the next step.
            DependencyInjectionFactory.GetInstance<IUsedFlagChecker>().DetermineUsedYcForTechnicState(state, YcTable, true);
            // If InitYcData fails, McConfigData is set to null and SharedMethods, the racking
            // limits and YcCommonFunc stay unset.
            if (!McConfigData.InitYcData(ConverterNeedlePos, YcTable, Region.Key, TechnicConfigData.UseClamp, state.UsedYarnCarriers, puStrokGeneration, OverrunCalc))
            {
                McConfigData = null;
                return;
            }
            SharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
            // State must be assigned before GetMaxRackingValueForClamp is called on the shared
            // methods.
            SharedMethods.State = State;
            // Item1 is stored as the left clamp racking limit and Item2 as the right one.
            var racking = SharedMethods.GetMaxRackingValueForClamp(McConfigData.MachineData);
            McConfigData.MaxRackingValForRowsWithClampLeft = racking.Item1;
            McConfigData.MaxRackingValForRowsWithClampRight = racking.Item2;
            YcCommonFunc = DependencyInjectionFactory.GetInstance<IYarnCarrierCommonFunctions>();
        }

        /// <summary>
        /// Needs a fully constructed accessor: with a null McConfigData the read of
        /// YcStartPositions throws NullReferenceException.
        /// </summary>
        internal void InitPatternCacheAndOptimization()
        {
            // Runs first so that OptData is already set when this accessor is handed to
            // PatternDataCache. The second call below then replaces OptData with a fresh OptimData
            // once the multi-system ranges are known.
            InitOptimizazionData();
            PatternCache = new PatternDataCache(this, McConfigData.YcStartPositions);
            MultiSystemRangeList = new List<MultiSystemRangeInfo>();
            // Fills the new MultiSystemRangeList in place from the cache, the state and the
            // carrier and color tables.
            MultiSystemProcessing.GetMultiSystemRanges(PatternCache, MultiSystemRangeList, State, YcTable, TableMsYcColor, TablePlatingYarnColor, TablePlatingYcColor);
            InitOptimizazionData();
        }

        /// <summary>
        /// Each call builds a new carriage info, needle bed info and move-time calculation from
        /// McConfigData and bundles them into a new OptData. The needle bed info and move-time
        /// calculation both depend on the carriage info.
        /// </summary>
        internal void InitOptimizazionData()
        {
            var optimCarrierageInfo = new OptimCarrierageInfo(McConfigData);
            var optimNeedleBedInfo = new OptimNeedleBedInfo(optimCarrierageInfo, McConfigData);
            var carriageMoveTimeCalculation = new OptimCarriageMoveTimeCalculation(McConfigData, optimCarrierageInfo.UmkehrverlaengerungNadelauswahlDeziNic);
            OptData = new OptimData(optimNeedleBedInfo, optimCarrierageInfo, carriageMoveTimeCalculation);
        }

        /// <summary>
        /// Looks the row up by its uid and keeps both the row and its index at the time of the
        /// call.
        /// </summary>
        internal void InitEndRowData(uint endRowId)
        {
            EndRow = State.GetRowByUid(endRowId);
            EndRowIndex = EndRow.RowIndex;
        }

        /// <summary>
        /// Only State and Region are released. After this, members that read State (InitEndRowData,
        /// CheckRowIndices, the Init methods) would fail.
        /// </summary>
        public void Cleanup()
        {
            State = null;
            Region = null;
        }

        /// <summary>
        /// Verifies that every row reports its own position as RowIndex. It throws at the first
        /// mismatch, for example when row 3 is removed without renumbering and the row now at
        /// position 3 still reports 4. With zero rows nothing is checked.
        /// </summary>
        public void CheckRowIndices()
        {
            for (int i = 0; i < State.NrOfRows; i++)
            {
                if (State.GetRowByIndex(i).RowIndex != i)
                {
                    throw new IndexOutOfRangeException("Fehler bei Remove Row: Row Index nicht konsistent");
                }
            }
        }
    }

    internal partial class StrokeGenMcConfigData
    {
        internal DalranixMachineGeneration MachineGeneration;
       
        internal IMachineData MachineData;

        /// <summary>
        /// Starts as the machine's system count and bounds the cam table loops and the systems
        /// tested for clamp reachability.
        /// </summary>
        internal int MaxUsableKnitSys;

        /// <summary>
        /// Has MaxSystem slots and is filled by StrokeGenMcConfigDataExtension.
        /// </summary>
        internal double[] KnitSystemOffset;

        /// <summary>
        /// Set only when plush is available and enabled, and 0 otherwise.
        /// </summary>
        internal int Devoree2SystemLeft;

        internal int Devoree2SystemRight;

        internal int EndSwitchLeftNic;

        /// <summary>
        /// Starts from the servo's software end switch and may be reduced for tandem in
        /// InitKnitSystemOffset.
        /// </summary>
        internal int EndSwitchRightNic;

        /// <summary>
        /// Filled by the accessor constructor from the shared methods after InitYcData succeeds.
        /// </summary>
        internal int MaxRackingValForRowsWithClampLeft;

        internal int MaxRackingValForRowsWithClampRight;

        internal bool IsPreSetNeedleSelectionRequired;

        internal bool IsRRNeedleSelectionWithTransferRackingPossibe;

        internal bool IsNeedleBedDistanceAdjustable;

        /// <summary>Gibt an, ob eine asynchrone Tandem 1 Konfiguration vorliegt</summary>
        public bool IsAsyncTandem;

        internal double TotalDistanceCmForAdfBetweenSystemsCm;

        public const double AdfMaxGeschwindigkeit = 2.0;

        public const double AdfMaxGeschwindigkeitCmPerSec = 200.0;

        public const double AdfDistanceBetweenSystemsCm = 9.0;

        public const double AdfMaxSpeedBeschleunigung = 100;

        /// <summary>
        /// Traced with the constants: 0.3 - 2 * 0.02 = 0.26, 200 * 0.26 = 52 and 2 * 2 + 52 = 56.
        /// Because 56 is not below 8.0, the result is 8.0.
        /// </summary>
        public double CalcAdfMaxDistanceMovementCm()
        {
            var maxSecondsForMoving = 2.0; // Constant.
            var maxDecSpeedBeforeEndOfMove = 0.3 - 2 * 0.02; // Constant.
            var max = AdfMaxGeschwindigkeitCmPerSec * maxDecSpeedBeforeEndOfMove;
            var maxDistance = (maxSecondsForMoving * 2) + max;
            if (maxDistance < 8.0)
            {
                return maxDistance;   
            }
            else
            {
                return 8.0;
            }
        }

        /// <summary>
        /// Minimale Durchschnittsdesschwindigkeit an autarker Kette sorgt dafür
        /// dass das StitchLengthOnTareDriveCorrectionTest Verfahren fehlerfrei durchläuft
        /// </summary>
        public const ushort MinSchlittenGeschwindigkeitBeiAutarkeFahrt = 30;

        /// <summary>
        /// Sizes the first dimension of the cam tables and is the highest system index the
        /// reachability arrays and their searches use.
        /// </summary>
        internal const int MaxSystem = 6;

        private const int MainNeedleBeds = 2;

        private const int NumberCarrDirections = 2;

        private const int SystemFunctionCount = 20;

        /// <summary>
        /// Carrier start positions from the overrun calculator, rounded to int by the accessor
        /// constructor and handed on to PatternDataCache.
        /// </summary>
        internal Dictionary<Key16, int> YcStartPositions = new Dictionary<Key16, int>();

        /// <summary>
        /// Indexed as [system - 1, needle bed - 1, direction, function]. An entry is true where the
        /// machine lists that cam function.
        /// </summary>
        internal bool[,,,] CamFunctions = new bool[MaxSystem, MainNeedleBeds, NumberCarrDirections, SystemFunctionCount];

        /// <summary>
        /// Same layout as CamFunctions, but the last dimension holds only modification values 0 to
        /// 3.
        /// </summary>
        internal bool[,,,] CamModifications = new bool[MaxSystem, MainNeedleBeds, NumberCarrDirections, 4];

        /// <summary>
        /// Keyed by carrier key and filled by InitYcData for every used carrier found in the
        /// carrier table.
        /// </summary>
        internal Dictionary<Key16, YcClampReachability> YcClampAndParkSystemReachabilityDict = new Dictionary<Key16, YcClampReachability>();

        internal Dictionary<Key16, YcParameter> YcStaticPara = new Dictionary<Key16, YcParameter>();

        /// <summary>indicates Y/CI-carrier of 4 lead and Y/CI-carrier positioning on both side of V-Needlebed</summary>
        internal bool LeftSideDoublePositioningYc;

        /// <summary>indicates Y/CI-carrier of 4 lead and Y/CI-carrier positioning on both side of V-Needlebed</summary>
        internal bool RightSideDoublePositioningYc;

        /// <summary>
        /// This flag and IsAnyYcTypeQtUsed are only ever set to true with |=, so a second
        /// InitYcData call cannot clear them.
        /// </summary>
        internal bool IsAnyYcTypeQwUsed;

        internal bool IsAnyYcTypeQtUsed;

        internal StrokeGenMcConfigData(IMachineData machineData, CombUsage combUsage, bool useClamp)
        {
            MachineData = machineData;
            InitMachineData(combUsage, useClamp);
        }

        /// <summary>
        /// With no machine data, every derived field keeps its default: KnitSystemOffset stays null
        /// and the cam tables stay all false.
        /// </summary>
        private void InitMachineData(CombUsage combUsage, bool useClamp)
        {
            if (MachineData == null)
            {
                return;
            }

            // Only this exact CPU string selects the first generation value; any other value,
            // including an empty or unknown one, selects the second.
            if (MachineData.Attrib.BaseData.CPU == "OKC")
            {
                MachineGeneration = DalranixMachineGeneration.Dalranix_OKC;
            }
            else
            {
                MachineGeneration = DalranixMachineGeneration.Dalranix_EKC_OrNewer;
            }

            IsRRNeedleSelectionWithTransferRackingPossibe = MachineData.Attrib.NeedleBed.HasRRTransferRacking;
            IsNeedleBedDistanceAdjustable = MachineData.Attrib.BaseData.IsNeedleBedGapAdjustable;

            // Above a density of 19 this overrides the machine's transfer racking flag, so this
            // step must come after the flag is read.
            if (MachineData.Attrib.Gauges.Density > 19d)
            {
                IsRRNeedleSelectionWithTransferRackingPossibe = false;
            }

            MaxUsableKnitSys = MachineData.Attrib.System.SysCount;

            // Async Tandem checken:
            if (MachineData.Attrib.Tandem.IsAvailable == true && MachineData.Attrib.Tandem.IsEnabled && ((true /* other version: combUsage != CombUsage.SinglePositioning */) || useClamp))
            {
                this.IsAsyncTandem = true;
            }

            if (MachineData.Attrib.Tandem.IsAvailable == true && MachineData.Attrib.Tandem.IsEnabled && this.IsAsyncTandem == false)
            {
                MaxUsableKnitSys = MaxUsableKnitSys / 2;
            }

            if (MachineData.Attrib.Plush.IsAvailable == true && MachineData.Attrib.Plush.IsEnabled)
            {
                // Chooses between the plain and the tandem plush system numbers according to
                // Tandem.IsEnabled, not Tandem.IsAvailable.
                if (MachineData.Attrib.Tandem.IsEnabled == false)
                {
                    this.Devoree2SystemLeft = (int)MachineData.Attrib.Plush.System1;
                    this.Devoree2SystemRight = (int)MachineData.Attrib.Plush.System2;
                }
                else
                {
                    this.Devoree2SystemLeft = (int)MachineData.Attrib.Plush.TandemSystem1;
                    this.Devoree2SystemRight = (int)MachineData.Attrib.Plush.TandemSystem2;
                }
            }

            IsPreSetNeedleSelectionRequired = MachineData.Attrib.BaseData.NeedleSelection == NeedleSelectionType.WithPreSelection;

            // Runs after MaxUsableKnitSys and IsAsyncTandem are final, because both are passed
            // into the offset calculation.
            InitKnitSystemOffset();
            InitCamFunctions();
        }

        private void InitKnitSystemOffset()
        {
            this.EndSwitchLeftNic = MachineData.Attrib.Servo.SWEndSwitchLeft;
            this.EndSwitchRightNic = MachineData.Attrib.Servo.SWEndSwitchRight;

            KnitSystemOffset = new double[MaxSystem];
            new StrokeGenMcConfigDataExtension().InitKnitSystemOffset(KnitSystemOffset, MachineData.Attrib.System.SysDistance, (int)MachineData.Attrib.Tandem.SysDistance, MaxUsableKnitSys, IsAsyncTandem, MachineData.Attrib.Tandem.CouplingWidth, MachineData.Attrib.Tandem.IsEnabled);

            int SysCount = MachineData.Attrib.System.SysCount;
            double SysDistance = MachineData.Attrib.System.SysDistance;
            double TandemSysDistance = MachineData.Attrib.Tandem.SysDistance;

            // The right end switch is adjusted only when tandem is enabled and the tandem system
            // distance is at least the normal one.
            if (TandemSysDistance >= SysDistance && MachineData.Attrib.Tandem.IsEnabled)
            {
                double TandemOffset;
                if (this.IsAsyncTandem)
                {
                    TandemOffset = MachineData.Attrib.Tandem.CouplingWidth;
                }
                else
                {
                    TandemOffset = MachineData.Attrib.Tandem.CouplingWidth;
                }
                // The cast truncates the difference before it is multiplied by 16. For example,
                // SysCount 4, SysDistance 10, TandemSysDistance 12 and CouplingWidth 30 give
                // Round(2 * 10 + 2) = 22 and 30 - 22 = 8, so the right end switch drops by 128.
                this.EndSwitchRightNic = this.EndSwitchRightNic - (int)(TandemOffset - (int)Math.Round(((double)SysCount / 2d) * SysDistance + (TandemSysDistance - SysDistance))) * 16;
            }
        }

        private void InitCamFunctions()
        {
            // If the cam function lists are not built yet (the S1, front, right-to-left query
            // gives null), they are initialized before the loops read them.
            if (MachineData.Attrib.CamFunction.PossibleCamFunctions(IControlDataEnums.KnittingSystem.S1, IControlDataEnums.NeedleBed.Front, CarriageDirection.RightToLeft) == null)
            {
                MachineData.Attrib.CamFunction.InitCamFunctions();
            }
            for (int i = 0; i < MaxUsableKnitSys; i++)
            {
                for (int needleBedIndex = 0; needleBedIndex < MainNeedleBeds; needleBedIndex++)
                {
                    for (int directionIndex = 0; directionIndex < 2; directionIndex++)
                    {
                        // Zero-based loop indices map to one-based system and needle bed enum
                        // values, while the direction index is cast unchanged. Each SysFunction
                        // value becomes an index into the 20-wide last dimension.
                        IReadOnlyList<SysFunction> possibleCamFunctions = MachineData.Attrib.CamFunction.PossibleCamFunctions((IControlDataEnums.KnittingSystem)(i + 1), (IControlDataEnums.NeedleBed)(needleBedIndex + 1), (CarriageDirection)directionIndex);
                        foreach (SysFunction camFunction in possibleCamFunctions)
                        {
                            CamFunctions[i, needleBedIndex, directionIndex, (int)camFunction] = true;
                        }
                    }
                }
            }
            for (int k = 0; k < MaxUsableKnitSys; k++)
            {
                for (int needleBedIndex = 0; needleBedIndex < MainNeedleBeds; needleBedIndex++)
                {
                    for (int carriageDirectionIndex = 0; carriageDirectionIndex < 2; carriageDirectionIndex++)
                    {
                        IReadOnlyList<CamModification> usedCamModifications = MachineData.Attrib.CamModification.UsedCamModifications((IControlDataEnums.KnittingSystem)(k + 1), (IControlDataEnums.NeedleBed)(needleBedIndex + 1), (CarriageDirection)carriageDirectionIndex);
                        // A missing modification list for a system, bed and direction is skipped
                        // and leaves its entries false.
                        if (usedCamModifications == null)
                        {
                            continue;
                        }
                        foreach (CamModification usedCamModification in usedCamModifications)
                        {
                            // Modification values above 3 do not fit the 4-wide last dimension and
                            // are dropped.
                            if ((int)usedCamModification <= 3)
                            {  
                                CamModifications[k, needleBedIndex, carriageDirectionIndex, (int)usedCamModification] = true;
                            }
                        }
                    }
                }
            }
        }

        internal int GetSenStartNeedle(IConfigurationData technicConfigData, IStateDataBase stateData)
        {
            if (true /* other version: technicConfigData.CombUsage != CombUsage.SinglePositioning */)
            {
                return 0;
            }

            Sen1StartPosition sen1StartPosition = technicConfigData.Sen1StartPosition;

            if (MachineData.Attrib.Tandem.IsAvailable == true && MachineData.Attrib.Tandem.IsEnabled && IsAsyncTandem == false)
            {
                switch (sen1StartPosition) // synchrone tandem2 bzw. colorTronic2 Maschine
                {
                    case Sen1StartPosition.AtLastNeedle:
                        return MachineData.Attrib.Tandem.NeedleCount - stateData.NrOfNeedles;

                    case Sen1StartPosition.AtNeedleBedCenter:
                        return (MachineData.Attrib.Tandem.NeedleCount - stateData.NrOfNeedles) / 2;

                    case Sen1StartPosition.AtNeedle:
                        return (int)technicConfigData.Sen1StartAtNeedleIndex;

                    default:
                        //Sen1StartPosition.AtFirstNeedle
                        return 0;
                }
            }

            switch (sen1StartPosition)
            {
                case Sen1StartPosition.AtLastNeedle:
                    return MachineData.Attrib.Gauges.NeedleCount - stateData.NrOfNeedles;

                case Sen1StartPosition.AtNeedleBedCenter:
                    return (MachineData.Attrib.Gauges.NeedleCount - stateData.NrOfNeedles) / 2;

                case Sen1StartPosition.AtNeedle:
                    return (int)technicConfigData.Sen1StartAtNeedleIndex;

                default:
                    return 0;
            }
        }
        /// <summary>
        /// Byte-backed machine generation, chosen in InitMachineData from the CPU string.
        /// </summary>
        internal enum DalranixMachineGeneration : byte
        {
            Dalranix_OKC = 0,
            Dalranix_EKC_OrNewer = 1,
        }

        /// <summary>
        /// Fills the static data of every used yarn carrier (engaging widths, base side and inner
        /// position as the overrun calculator reads them, cabinet widths, clamp exclusion), its
        /// clamp position and the systems that can bring it to the clamp or take it out of the
        /// clamp (the systems that reach the clamp position within the end switches, as
        /// ProcessingOfOneRow.CanSysReachCarriagePosition tests a stroke), the double positioning
        /// of each side and the Qw/Qt inlay types in use. Returns false where the clamp is to be
        /// used but cannot be: the machine has no clamp, or a carrier that is not excluded from
        /// clamping has no system to clamp it or to take it out of the clamp.
        /// </summary>
        internal bool InitYcData(NeedlePositionConverter converter, ITableRefYc ycTable, Key16 regionKey, bool useClamp, Key16[] usedYarnCarriers, ProcessUnitStrokeGeneration puStrokeGeneration, IProcessUnitOverrunCalculator overrunCalc)
        {
            // When useClamp is false, clampPossible is false, the clamp reachability stays at its
            // defaults and the method can only return true.
            bool clampPossible = useClamp && MachineData.Attrib.Clamp.IsClampPossible;
            if (useClamp && !clampPossible)
            {
                return false;
            }

            bool leftInner = false, leftOuter = false, rightInner = false, rightOuter = false;
            // A null carrier array is treated as empty. The result is then true with both double
            // positioning flags false.
            foreach (Key16 key in usedYarnCarriers ?? new Key16[0])
            {
                // A carrier key missing from the table gets no entry in either dictionary.
                ITableItemRefYc ycItem = ycTable[key];
                if (ycItem == null)
                {
                    continue;
                }

                var ycType = ycItem.YarnCarrierType;
                IsAnyYcTypeQwUsed |= ycType == YcType.InlayThreadQw;
                IsAnyYcTypeQtUsed |= ycType == YcType.InlayThreadQt1 || ycType == YcType.InlayThreadQt2 || ycType == YcType.InlayThreadQt3;

                var basePosition = ycItem.BasePosition;
                // L to LLLL count as left and every other base position as right. Only L and R
                // count as inner. So a left side that uses both L and LL carriers gets
                // LeftSideDoublePositioningYc.
                bool isLeft = basePosition == Phx.Components.Data.PatternData.Tables.BasePosition.L || basePosition == Phx.Components.Data.PatternData.Tables.BasePosition.LL
                    || basePosition == Phx.Components.Data.PatternData.Tables.BasePosition.LLL || basePosition == Phx.Components.Data.PatternData.Tables.BasePosition.LLLL;
                bool isInner = basePosition == Phx.Components.Data.PatternData.Tables.BasePosition.L || basePosition == Phx.Components.Data.PatternData.Tables.BasePosition.R;
                if (isLeft)
                {
                    leftInner |= isInner;
                    leftOuter |= !isInner;
                }
                else
                {
                    rightInner |= isInner;
                    rightOuter |= !isInner;
                }

                var engagingWidth = GetEngagingWidth(ycItem, out int differenceLeft, out int differenceRight);
                // Falls back to the machine's first supported type. If the machine lists none,
                // supportedType is null and CabinetWidthNic becomes 0.
                IMcAttribSupportedYcItem supportedType = MachineData.Attrib.SupportedYc.PossibleYcTypes.FirstOrDefault(item => item.YcType == ycType)
                    ?? MachineData.Attrib.SupportedYc.PossibleYcTypes.FirstOrDefault();
                var parameter = new YcParameter
                {
                    EngagingWidthLeftNic32 = engagingWidth.Item1,
                    EngagingWidthRightNic32 = engagingWidth.Item2,
                    DifferenceToDefaultEngagingWidthLeftNic32 = differenceLeft,
                    DifferenceToDefaultEngagingWidthRightNic32 = differenceRight,
                    IsBasePositionIsLeft = isLeft,
                    IsInnerPositionToNeedleBed = isInner,
                    // No file holds the weft correction of a carrier: it stays 0.
                    CorrectionIfYcIsUsedAsWeftNic32 = 0,
                    // The machine type's width, as the overrun calculator gives it to its engine.
                    CabinetWidthNic = supportedType != null ? (int)Math.Ceiling(supportedType.Width) : 0,
                    // The table keeps the cabinet width in Nic32 (1/32 inch).
                    CabinetWidthMM = (int)Math.Round(ycItem.CabinetWidth * 25.4 / 32d),
                    IsExcludingYcForClamping = ycItem.IsExcludingYcForClamping,
                };
                // The indexer overwrites an earlier entry for the same key instead of throwing.
                YcStaticPara[key] = parameter;

                var reachability = new YcClampReachability();
                if (clampPossible)
                {
                    reachability.ClampPosInNic32 = GetClampPosOfTrack(ycItem.Track, ycItem, overrunCalc);
                    // The clamp position is also turned into a needle, which is passed as both
                    // needle arguments of each reachability test.
                    int clampNeedle = converter.Nic32PositionToNeedle(reachability.ClampPosInNic32);
                    int needleCount = puStrokeGeneration.State.NrOfNeedles;
                    // Systems are one-based and capped at MaxSystem, so index 0 of the seven-slot
                    // reachability arrays stays unused.
                    for (int systemNo = 1; systemNo <= Math.Min(MaxUsableKnitSys, MaxSystem); systemNo++)
                    {
                        // A carrier is clamped at the end of a stroke towards its side and leaves the
                        // clamp at the start of a stroke away from it; the system must reach the clamp.
                        if (isLeft)
                        {
                            // Left carriers pass the clamp position as the first position argument
                            // and 0 as the second. Right carriers below swap the two.
                            reachability.LogicSystemsToClamp[systemNo] = ProcessingOfOneRow.CanSysReachCarriagePosition(systemNo, CarriageDirection.RightToLeft, reachability.ClampPosInNic32, 0, clampNeedle, clampNeedle, needleCount, this);
                            reachability.LogicSystemsToGetOutClamp[systemNo] = ProcessingOfOneRow.CanSysReachCarriagePosition(systemNo, CarriageDirection.LeftToRight, reachability.ClampPosInNic32, 0, clampNeedle, clampNeedle, needleCount, this);
                        }
                        else
                        {
                            reachability.LogicSystemsToClamp[systemNo] = ProcessingOfOneRow.CanSysReachCarriagePosition(systemNo, CarriageDirection.LeftToRight, 0, reachability.ClampPosInNic32, clampNeedle, clampNeedle, needleCount, this);
                            reachability.LogicSystemsToGetOutClamp[systemNo] = ProcessingOfOneRow.CanSysReachCarriagePosition(systemNo, CarriageDirection.RightToLeft, 0, reachability.ClampPosInNic32, clampNeedle, clampNeedle, needleCount, this);
                        }

                        // The loop runs upward, so LastSystemToClamp ends as the highest system
                        // that can clamp and FirstSystemToGetOutOfclamp as the lowest that can
                        // release. For example, clamp flags on 2 and 3 and release flags on 1 and
                        // 3 give 3 and 1.
                        if (reachability.LogicSystemsToClamp[systemNo])
                        {
                            reachability.LastSystemToClamp = systemNo;
                        }

                        if (reachability.LogicSystemsToGetOutClamp[systemNo] && reachability.FirstSystemToGetOutOfclamp == 0)
                        {
                            reachability.FirstSystemToGetOutOfclamp = systemNo;
                        }
                    }

                    // With no weft correction (see above) a weft carrier leaves the clamp from the
                    // same first system.
                    reachability.FirstSystemToGetOutOfclampInKnittingWeft = reachability.FirstSystemToGetOutOfclamp;
                    // A carrier excluded from clamping never causes a failure. Returning false
                    // here leaves the dictionaries filled only up to this carrier and the double
                    // positioning flags unset.
                    if (!parameter.IsExcludingYcForClamping && (reachability.LastSystemToClamp == 0 || reachability.FirstSystemToGetOutOfclamp == 0))
                    {
                        return false;
                    }
                }

                YcClampAndParkSystemReachabilityDict[key] = reachability;
            }

            LeftSideDoublePositioningYc = leftInner && leftOuter;
            RightSideDoublePositioningYc = rightInner && rightOuter;
            return true;
        }

        /// <summary>
        /// Ergibt die Clampposition in Nadeln auf dem gegebenen Y/CI-Track
        /// </summary>
        private int GetClampPosOfTrack(int trackNumber, ITableItemRefYc ycItem, IProcessUnitOverrunCalculator overrunCalc)
        {
            // The key of the first carrier slot in this track's block of Pattern_MaxCntYcPerTrack
            // keys.
            int key = 65 + (trackNumber - 1) * ValueRanges.Pattern_MaxCntYcPerTrack;

            // Scan pattern table for the number of YCs assigned to this track
            if (ycItem.Table == null)
            {
                // Without a table, the result is 0 and the overrun calculator is not asked.
                return 0;
            }

            int ycNumber = 0;
            // Counts the used carriers that come before this carrier in its track, which gives its
            // zero-based slot among the used ones. For example, if the first two keys are used and
            // the third is this carrier, ycNumber is 2. If the carrier is not in the block, every
            // used key in the block is counted.
            for (int i = key; i < key + ValueRanges.Pattern_MaxCntYcPerTrack; i++)
            {
                // Check all YC elements of the current track
                if (ycItem.Table[(Key16)i].IsUsed && ycItem.Key.Key != ((Key16)i).Key)
                {
                    // Count the number of active YC columns in this track
                    ycNumber++;
                }
                if (ycItem.Key.Key == ((Key16)i).Key)
                {
                    break;
                }
            }
            // The track is passed zero-based, so track 1 is queried as 0.
            return overrunCalc.GetClampPosNIC32(trackNumber - 1, ycNumber);
        }
        /// <summary>
        /// Liefert die Von- und Bisdeckung für den zu übergebenen YcYci. Falls der Typ nicht definiert ist wird ein YC Standard Wert von der Maschine geliefert.
        /// </summary>
        private Tuple<int, int> GetEngagingWidth(ITableItemRefYc tableItemYc, out int differencetoDefaultEngagingWidthLeftNic32,out int differencetoDefaultEngagingWidthRightNic32)
        {
            differencetoDefaultEngagingWidthLeftNic32 = 0;
            differencetoDefaultEngagingWidthRightNic32 = 0;
            int effectiveEngagingWidthLeft ;
            int effectiveEngagingWidthRight ;

            // Only UPlusMinus carriers can use their own widths from the table. For every other
            // type, each side takes the machine type's width and the differences stay 0.
            bool isUplusMinusCarrier = tableItemYc.YarnCarrierType == YcType.UPlusMinus;

            IMcAttribSupportedYcItem ycType = MachineData.Attrib.SupportedYc.PossibleYcTypes.FirstOrDefault(
                item => item.YcType == tableItemYc.YarnCarrierType);

            int ycWidth = 0;
            if (ycType == null)
            {
                // Falls der Ycyci Typ nicht gefunden wird wird der default YCYCi Typ genommen.
                ycType = MachineData.Attrib.SupportedYc.PossibleYcTypes.FirstOrDefault();
            }

            // A null EngagingWidth, or no supported type at all, gives a width of 0.
            if(ycType!=null)
                ycWidth = ycType.EngagingWidth ?? 0;

            if (tableItemYc.EngagingWidthLeft == 0 || !isUplusMinusCarrier)
            {
                //wenn engaging (Von) 0 ist oder kein uplus-minus ist wird er aus dem Maschinentyp geholt
                effectiveEngagingWidthLeft = (int)(ycWidth/7.9375 + 0.5);
            }
            else
            {
                // Adding 0.5 and truncating rounds half up. For example, a table width of 56 gives
                // 7.06 and then 7. A machine width of 40 gives 5.04 and then 5, so the recorded
                // difference is 2.
                effectiveEngagingWidthLeft = (int)(tableItemYc.EngagingWidthLeft/7.9375 + 0.5);
                differencetoDefaultEngagingWidthLeftNic32 = effectiveEngagingWidthLeft - (int)(ycWidth / 7.9375 + 0.5);
            }

            if (tableItemYc.EngagingWidthRight == 0 || !isUplusMinusCarrier)
            {
                //wenn engaging (Bis) 0 ist oder kein uplus-minus ist wird er aus dem Maschinentyp geholt
                effectiveEngagingWidthRight = (int)(ycWidth/7.9375 + 0.5);
            }
            else
            {
                effectiveEngagingWidthRight = (int)(tableItemYc.EngagingWidthRight/7.9375 + 0.5);
                differencetoDefaultEngagingWidthRightNic32 = effectiveEngagingWidthRight - (int)(ycWidth / 7.9375 + 0.5);
            }
            
            return new Tuple<int, int>(effectiveEngagingWidthLeft, effectiveEngagingWidthRight);

        }
    }

    /// <summary>
    /// Per-carrier clamp data from InitYcData. The two flag arrays are indexed by one-based system
    /// number 1 to 6.
    /// </summary>
    internal class YcClampReachability
    {
        public int LastSystemToClamp;
        public int FirstSystemToGetOutOfclamp;
        public int ClampPosInNic32;
        public int FirstSystemToGetOutOfclampInKnittingWeft;
        public bool[] LogicSystemsToClamp = new bool[7];
        public bool[] LogicSystemsToGetOutClamp = new bool[7];

        /// <summary>
        /// Returns the lowest flagged system. When no system is flagged, it falls back to
        /// LastSystemToClamp cast to the enum.
        /// </summary>
        public IControlDataEnums.KnittingSystem GetFirstSystemToClamp()
        {
            for (int i = 1; i <= StrokeGenMcConfigData.MaxSystem; i++)
            {
                if (LogicSystemsToClamp[i])
                {
                    return (IControlDataEnums.KnittingSystem)i;
                }
            }

            return (IControlDataEnums.KnittingSystem)LastSystemToClamp;
        }

        /// <summary>
        /// Chained with GetFirstSystemToClamp, this visits the flagged systems in ascending order.
        /// For example, with flags on 2 and 5: the first call gives 2, the next after 2 gives 5,
        /// and the next after 5 gives None.
        /// </summary>
        public IControlDataEnums.KnittingSystem GetNextFollowingSystemToClamp(IControlDataEnums.KnittingSystem currentSystem)
        {
            // The search starts after currentSystem. None is returned when no later system is
            // flagged.
            for (int i = (int)currentSystem + 1; i <= StrokeGenMcConfigData.MaxSystem; i++)
            {
                if (LogicSystemsToClamp[i])
                {
                    return (IControlDataEnums.KnittingSystem)i;
                }
            }

            return IControlDataEnums.KnittingSystem.None;
        }
    }

    /// <summary>
    /// Identifies a carrier for multi-system processing by its key (or the master carrier key from
    /// a plating color), its base position and its track.
    /// </summary>
    public class MultiSystemGlobalYcInfo
    {
        public Key16 ycOrMasterYcFromPlatingColorKey;
        public Phx.Components.Data.PatternData.Tables.BasePosition basePosition;
        public byte track;

        /// <summary>
        /// Compares the numeric key, the base position and the track. This is an overload, not an
        /// override of object.Equals, so GetHashCode, == and default collection equality do not use
        /// it. other must not be null.
        /// </summary>
        public bool Equals(MultiSystemGlobalYcInfo other)
        {
            if (ycOrMasterYcFromPlatingColorKey.Key != other.ycOrMasterYcFromPlatingColorKey.Key ||
                basePosition != other.basePosition ||
                track != other.track)
            {
                return false;
            }
            return true;
        }
    }
}
