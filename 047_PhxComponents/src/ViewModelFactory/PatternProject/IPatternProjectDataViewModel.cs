/*
 * Defines the root view model of a pattern project and bundles every child view model a caller
 * needs. These include the element collections, metadata, status, the underlying project data, the
 * table view models and the control-data view models. Every property is get-only, so consumers
 * reach children through this interface but cannot replace them here. One method builds a
 * temporary Yc table view model on request. Child collection interfaces point back here through
 * their PatternProjectDataViewModel properties.
 */
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Option.FileOption;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.Status;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColumnCycleRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorSchemaRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CycleRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FournisseurIndexRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.GlobalSintralFunctionCallRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.JacquardRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.MultiSystemColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.NeedleBedDistanceRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PlatingColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PresserFootCorrection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RackingCorrectionRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ReclaimingRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RowSintralFunctionCallRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SinglePatternGroupRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SintralPrintRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthGroup;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthSecondRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnMeasureNpRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnMeasureWheelRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnToColorAssignmentRef;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CarriageDirection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CheckAreaYcOffset;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CollectionChamberMonitoring;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CollectionClamp;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Comb;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.HoldDownFront;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.HoldDownRear;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.IntarsiaBinding;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KnittingInRacking;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KnittingOut;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KnittingSystem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KwLayer;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.LockBorderFixation;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.LockRearrangeRow;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.MachineSlow;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.MachineStop;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.PresserFoot;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingAdditionalFrontValue;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingAdditionalRearValue;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingRearType;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingRearValue;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.SeparateKnitAndTransfer;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Stroke;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.SystemFunction;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownFabricSensor;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownMainAdditional;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.FournisseurAdditional;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownMainOpen;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferCastingOffCombine;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferMultiSystem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferSeparateKw;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferSurrounding;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.YcPreset;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Ylc;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.YpiAdditional;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.WarpCamElement;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SfoRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SfoInitRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YcliRef;

namespace Phx.Components.ViewModelFactory.PatternProject
{
    public interface IPatternProjectDataViewModel
        : IRepositoryBindingBase
    {
        /// <summary>
        /// File-option settings for this project, exposed as a view model alongside the data view
        /// models.
        /// </summary>
        IFileOptionBaseViewModel FileOptionViewModel { get; }
        
        /// <summary>
        /// Read-only through this interface, so clearing or setting the modified state has to
        /// happen in the implementation.
        /// </summary>
        bool IsModified { get; }
        /// <summary>
        /// The module, color arrangement and module arrangement collections each expose a
        /// PatternProjectDataViewModel property that leads back to this object.
        /// </summary>
        IModuleCollectionViewModel ModuleCollectionViewModel { get; }
        IColorArrangementCollectionViewModel ColorArrangementCollectionViewModel { get; }
        IModuleArrangementCollectionViewModel ModuleArrangementCollectionViewModel { get; }
        IPatternProjectMetaDataViewModel PatternProjectMetaDataViewModel { get; }
        /// <summary>
        /// Declared nullable, unlike the other children, so callers must check for null before use.
        /// </summary>
        IPatternCollectionViewModel? PatternCollectionViewModel { get; }
        IYarnElementCollectionViewModel YarnElementCollectionViewModel { get; }
        IPatternElementCollectionViewModel PatternElementCollectionViewModel { get; }
        /// <summary>
        /// The raw project data underneath the view models, for callers that need the data layer
        /// directly.
        /// </summary>
        IPatternProjectData PatternProjectData { get; }
        /// <summary>
        /// The project's PatternProjectKind, available to callers that treat kinds differently.
        /// </summary>
        PatternProjectKind ProjectKind { get; }
        IRepositoryCollectionViewModel RepositoryCollectionViewModel { get; }
        IShapeCollectionViewModel ShapeCollectionViewModel { get; }
        IStatusViewModel StatusViewModel { get; }
        /// <summary>
        /// A plain string path; the interface attaches no validation to it.
        /// </summary>
        string WorkingDirectory { get; }

        /// <summary>
        /// Table view models follow, one property per table reference type imported above; each is
        /// a fixed getter.
        /// </summary>
        ITableCarriageSpeedViewModel TableCarriageSpeedViewModel { get; }
        ITableColorParameterViewModel TableColorParameterViewModel { get; }
        ITableColorViewModel TableColorViewModel { get; }
        ITableCycleViewModel TableCycleViewModel { get; }
        ITableColumnCycleViewModel TableColumnCycleViewModel { get; }
        ITableGlobalSintralFunctionCallViewModel TableGlobalSintralFunctionCallViewModel { get; }
        ITableJacquardViewModel TableJacquardViewModel { get; }
        ITableColorSchemaViewModel TableColorSchemaViewModel { get; }
        ITableMultiSystemColorViewModel TableMultiSystemColorViewModel { get; }
        ITablePlatingColorViewModel TablePlatingColorViewModel { get; }
        ITablePresserFootCorrectionViewModel TablePresserFootCorrectionViewModel { get; }
        ITableNeedleBedDistanceViewModel TableNeedleBedDistanceViewModel { get; }
        ITableRackingCorrectionViewModel TableRackingCorrectionViewModel { get; }
        ITableReclaimingViewModel TableReclaimingViewModel { get; }
        ITableRowSintralFunctionCallViewModel TableRowSintralFunctionCallViewModel { get; }
        ITableSintralPrintViewModel TableSintralPrintViewModel { get; }
        ITableStitchLengthGroupViewModel TableStitchLengthGroupViewModel { get; }
        ITableStitchLengthSecondViewModel TableStitchLengthSecondViewModel { get; }
        ITableYarnMeasureNpViewModel TableYarnMeasureNpViewModel { get; }
        ITableStitchLengthViewModel TableStitchLengthViewModel { get; }
        ITableTakeDownAuxiliaryViewModel TableTakeDownAuxiliaryViewModel { get; }
        ITableTakeDownMainViewModel TableTakeDownMainViewModel { get; }
        ITableYarnMeasureWheelViewModel TableYarnMeasureWheelViewModel { get; }
        ITableYarnToColorAssignmentViewModel TableYarnToColorAssignmentViewModel { get; }
        ITableYarnViewModel TableYarnViewModel { get; }
        ITableYciViewModel TableYciViewModel { get; }
        ITableYcliViewModel TableYcliViewModel { get; }
        ITableSfoViewModel TableSfoViewModel { get; }
        ITableSfoInitViewModel TableSfoInitViewModel { get; }
        ITableYdiViewModel TableYdiViewModel { get; }
        ITableYpiViewModel TableYpiViewModel { get; }
        ITableSinglePatternGroupViewModel TableSinglePatternGroupViewModel { get; }
        /// <summary>
        /// Unlike the Table properties, this method builds a Yc table view model from the given
        /// ycTable and tableTechnicColor on each call. When isTemporaryTable is omitted, it is
        /// false.
        /// </summary>
        ITableYcViewModel CreateTempTableYcViewModel(ITableRefYc ycTable, ITableRefTechnicColor tableTechnicColor
            , bool isTemporaryTable = false);
        /// <summary>
        /// Belongs to the table group even though it is declared after the method.
        /// </summary>
        ITableFournisseurIndexViewModel TableFournisseurIndexViewModel { get; }

        /// <summary>
        /// Control-data view models follow, one get-only property per control-data repository.
        /// </summary>
        IControlDataCarriageDirectionViewModel ControlDataCarriageDirectionViewModel { get; }
        IControlDataCheckAreaYcOffsetViewModel ControlDataCheckAreaYcOffsetViewModel { get; }
        IControlDataCollectionChamberMonitoringViewModel ControlDataCollectionChamberMonitoringViewModel { get; }
        IControlDataCollectionClampViewModel ControlDataCollectionClampViewModel { get; }
        IControlDataCombViewModel ControlDataCombViewModel { get; }
        IControlDataHoldDownFrontViewModel ControlDataHoldDownFrontViewModel { get; }
        IControlDataHoldDownRearViewModel ControlDataHoldDownRearViewModel { get; }
        IControlDataIntarsiaBindingViewModel ControlDataIntarsiaBindingViewModel { get; }
        IControlDataKnittingInRackingViewModel ControlDataKnittingInRackingViewModel { get; }
        IControlDataKnittingOutViewModel ControlDataKnittingOutViewModel { get; }
        IControlDataKnittingSystemViewModel ControlDataKnittingSystemViewModel { get; }
        IControlDataKwLayerViewModel ControlDataKwLayerViewModel { get; }
        IControlDataLockBorderFixationViewModel ControlDataLockBorderFixationViewModel { get; }
        IControlDataLockRearrangeRowViewModel ControlDataLockRearrangeRowViewModel { get; }
        IControlDataMachineSlowViewModel ControlDataMachineSlowViewModel { get; }
        IControlDataMachineStopViewModel ControlDataMachineStopViewModel { get; }
        /// <summary>
        /// Presser foot control data is split into three separate view models with the suffixes E,
        /// S and W.
        /// </summary>
        IControlDataPresserFootEViewModel ControlDataPresserFootEViewModel { get; }
        IControlDataPresserFootSViewModel ControlDataPresserFootSViewModel { get; }
        IControlDataPresserFootWViewModel ControlDataPresserFootWViewModel { get; }
        /// <summary>
        /// Racking control data spans additional front, additional rear, rear type and rear value,
        /// each with its own view model.
        /// </summary>
        IControlDataRackingAdditionalFrontValueViewModel ControlDataRackingAdditionalFrontValueViewModel { get; }
        IControlDataRackingAdditionalRearValueViewModel ControlDataRackingAdditionalRearValueViewModel { get; }
        IControlDataRackingRearTypeViewModel ControlDataRackingRearTypeViewModel { get; }
        IControlDataRackingRearValueViewModel ControlDataRackingRearValueViewModel { get; }
        IControlDataSeparateKnitAndTransferViewModel ControlDataSeparateKnitAndTransferViewModel { get; }
        IControlDataTransferCastingOffCombineViewModel ControlDataTransferCastingOffCombineViewModel { get; }
        IControlDataStrokeViewModel ControlDataStrokeViewModel { get; }
        IControlDataSystemFunctionViewModel ControlDataSystemFunctionViewModel { get; }
        IControlDataTakeDownFabricSensorViewModel ControlDataTakeDownFabricSensorViewModel { get; }
        IControlDataTakeDownMainAdditionalViewModel ControlDataTakeDownMainAdditionalViewModel { get; }
        IControlDataFournisseurAdditionalViewModel ControlDataFournisseurAdditionalViewModel { get; }
        IControlDataTakeDownMainOpenViewModel ControlDataTakeDownMainOpenViewModel { get; }
        IControlDataTransferMultiSystemViewModel ControlDataTransferMultiSystemViewModel { get; }
        IControlDataTransferSeparateKwViewModel ControlDataTransferSeparateKwViewModel { get; }
        IControlDataTransferSurroundingViewModel ControlDataTransferSurroundingViewModel { get; }
        IControlDataYcPresetViewModel ControlDataYcPresetViewModel { get; }
        IControlDataYlcViewModel ControlDataYlcViewModel { get; }
        IControlDataYpiAdditionalViewModel ControlDataYpiAdditionalViewModel { get; }
        /// <summary>
        /// The warp cam element has separate front and rear view models.
        /// </summary>
        IControlDataWarpCamElementFrontViewModel ControlDataWarpCamElementFrontViewModel { get; }
        IControlDataWarpCamElementRearViewModel ControlDataWarpCamElementRearViewModel { get; }
        /// <summary>
        /// Gets if the current PatternProject is a temporary<br/>
        /// Temporary Projects are needed e.g. while importing POS Files, without asking the User if he wants to save unsaved data.<br/>
        /// When IsTemporary == false it is a "Real" Project visible for the User
        /// </summary>
        bool IsTemporary { get; }
    }
}
