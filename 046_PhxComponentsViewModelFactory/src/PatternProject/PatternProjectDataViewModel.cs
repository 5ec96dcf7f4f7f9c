/*
 * Builds and owns the view models for one loaded pattern project, wrapping each table, collection
 * and control-data part of an IPatternProjectData in its own view model, most of which receive
 * this object as their parent. The constructor decides what to build from the PatternProjectMode
 * and from which data collections are present. In the setup editor it builds only the shared
 * tables, the pattern collection, control data, status and metadata, while other modes also get
 * element collections, color and sintral tables and a repository collection. Non-temporary
 * projects outside the setup editor also load a file option chosen by project kind. Cleanup and
 * ChangeLanguage fan out to the same children, using null-conditional calls for parts a mode or
 * missing data may have left null. The data's ModifyChanged event is wired in the constructor and
 * removed in Cleanup, and IsModified is re-announced on each change.
 */
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CarriageDirection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CheckAreaYcOffset;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CollectionChamberMonitoring;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CollectionClamp;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Comb;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.FournisseurAdditional;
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
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.Status;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorSchemaRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColumnCycleRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CycleRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FournisseurIndexRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.GlobalSintralFunctionCallRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.JacquardRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.MultiSystemColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.NeedleBedDistanceRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PlatingColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PresserFootCorrection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PresserFootCorrectionRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RackingCorrectionRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ReclaimingRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RowSintralFunctionCallRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SfoInitRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SfoRef;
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
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YcliRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute;
using Phx.Extensions;

namespace Phx.Components.ViewModelFactory.PatternProject;

/// <summary>
/// Root parent for the project's view model tree. The table, collection, status and metadata view
/// models get this instance as their first constructor argument. Of the control-data view models,
/// only hold-down front and rear, presser foot E and W, and transfer surrounding are given it; the
/// rest are built without arguments.
/// </summary>
public class PatternProjectDataViewModel : RepositoryBindingBase, IPatternProjectDataViewModel
{
    /// <summary>
    /// Cache of Yc table view models created on demand by CreateTempTableYcViewModel, keyed by the
    /// Yc table reference they wrap. It stays null until the first request, and Cleanup cleans
    /// every entry it holds.
    /// </summary>
    private Dictionary<ITableRefYc, TableYcViewModel> temporaryYcViewModels;

    /// <summary>
    /// Builds the children in a fixed order: data and status first, then collections and tables,
    /// then the machine take-down refresh, then control data, metadata and status activation, event
    /// wiring, and finally the repository collection and file option for modes that need them.
    /// Setup editor mode returns early, before the repository collection and file option are set,
    /// so both stay null there.
    /// </summary>
    public PatternProjectDataViewModel(IPatternProjectData patternProjectData, PatternProjectMode patternProjectMode)
    {
        // Assigned before any child is built; every later step reads the data parts through this
        // property rather than through the parameter.
        this.PatternProjectData = patternProjectData;
        this.PatternProjectMode = patternProjectMode;
        // Created in every mode as the concrete StatusViewModel; the SetActive call near the end
        // of the constructor relies on that, since it casts the property back to this type.
        this.StatusViewModel = new StatusViewModel(this);
        // No pattern element collection view model in the setup editor, so the property stays null
        // there. Unlike the collections below, the data part is not checked for null before being
        // passed in, and its in-edit-mode copy is passed alongside it.
        if (patternProjectMode != PatternProjectMode.SetupEditor)
        {
            this.PatternElementCollectionViewModel = new PatternElementCollectionViewModel(this, this.PatternProjectData.PatternElementCollection, this.PatternProjectData.PatternElementCollectionInEditMode);
        }

        // Built only when the data carries a shape collection and the mode is not SetupEditor;
        // otherwise the property stays null, which is why Cleanup and ChangeLanguage reach it
        // through ?. .
        if (this.PatternProjectData.ShapeCollection != null && patternProjectMode != PatternProjectMode.SetupEditor)
        {
            this.ShapeCollectionViewModel = new ShapeCollectionViewModel(this, this.PatternProjectData.ShapeCollection);
        }

        // The color schema table is built in every mode without a null check on the data part, so
        // Cleanup and ChangeLanguage call it without ?. .
        this.TableColorSchemaViewModel = new TableColorSchemaViewModel(this, this.PatternProjectData.TableColorSchema);

        // Modules, color arrangements and module arrangements share one rule: the data part must
        // be present and the mode must not be SetupEditor. Each view model also receives the
        // matching in-edit-mode collection from the data.
        if (this.PatternProjectData.ModuleCollection != null && patternProjectMode != PatternProjectMode.SetupEditor)
        {
            this.ModuleCollectionViewModel = new ModuleCollectionViewModel(this, this.PatternProjectData.ModuleCollection, this.PatternProjectData.ModuleCollectionInEditMode);
        }

        if (this.PatternProjectData.ColorArrangementCollection != null && patternProjectMode != PatternProjectMode.SetupEditor)
        {
            this.ColorArrangementCollectionViewModel = new ColorArrangementCollectionViewModel(this, this.PatternProjectData.ColorArrangementCollection, this.PatternProjectData.ColorArrangementCollectionInEditMode);
        }

        if (this.PatternProjectData.ModuleArrangementCollection != null && patternProjectMode != PatternProjectMode.SetupEditor)
        {
            this.ModuleArrangementCollectionViewModel = new ModuleArrangementCollectionViewModel(this, this.PatternProjectData.ModuleArrangementCollection, this.PatternProjectData.ModuleArrangementCollectionInEditMode);
        }

        // The single pattern group table exists only outside the setup editor; elsewhere its
        // property stays null.
        if (patternProjectMode != PatternProjectMode.SetupEditor)
        {
            this.TableSinglePatternGroupViewModel = new TableSinglePatternGroupViewModel(this, this.PatternProjectData.TableSinglePatternGroup);
        }

        // Unlike most collections, the pattern collection is built in every mode, the setup editor
        // included, as long as the data has one. The machine take-down refresh further down
        // reaches it, so it must be assigned before that step.
        if (this.PatternProjectData.PatternCollection != null)
        {
            this.PatternCollectionViewModel = new PatternCollectionViewModel(this, this.PatternProjectData.PatternCollection);
        }

        // The tables from here to the needle bed distance table are built in every mode, with no
        // null check on the data part. That is why Cleanup and ChangeLanguage call them without ?.
        // .
        this.TableCycleViewModel = new TableCycleViewModel(this, PatternProjectData.TableCycle);
        this.TableColumnCycleViewModel = new TableColumnCycleViewModel(this, PatternProjectData.TableColumnCycle);
        this.TableTakeDownMainViewModel = new TableTakeDownMainViewModel(this, this.PatternProjectData.TableTakeDownMain);
        this.TableFournisseurIndexViewModel = new TableFournisseurIndexViewModel(this, this.PatternProjectData.TableFournisseurIndex);
        this.TableTakeDownAuxiliaryViewModel = new TableTakeDownAuxiliaryViewModel(this, this.PatternProjectData.TableTakeDownAuxiliary);
        this.TableCarriageSpeedViewModel = new TableCarriageSpeedViewModel(this, this.PatternProjectData.TableCarriageSpeed);
        this.TableStitchLengthGroupViewModel = new TableStitchLengthGroupViewModel(this, this.PatternProjectData.TableStitchLengthGroup);
        this.TableStitchLengthViewModel = new TableStitchLengthViewModel(this, this.PatternProjectData.TableStitchLength);
        this.TableRackingCorrectionViewModel = new TableRackingCorrectionViewModel(this, this.PatternProjectData.TableRackingCorrection);
        this.TablePresserFootCorrectionViewModel = new TablePresserFootCorrectionViewModel(this, this.PatternProjectData.TablePresserFootCorrection);
        this.TableStitchLengthSecondViewModel = new TableStitchLengthSecondViewModel(this, this.PatternProjectData.TableStitchLengthSecond);
        this.TableReclaimingViewModel = new TableReclaimingViewModel(this, this.PatternProjectData.TableReclaiming);
        this.TableYpiViewModel = new TableYpiViewModel(this, PatternProjectData.TableYpi);
        this.TableYdiViewModel = new TableYdiViewModel(this, PatternProjectData.TableYdi);
        this.TableYciViewModel = new TableYciViewModel(this, PatternProjectData.TableYci);
        this.TableYcliViewModel = new TableYcliViewModel(this, PatternProjectData.TableYcli);
        this.TableSfoViewModel = new TableSfoViewModel(this, PatternProjectData.TableSfo);
        this.TableSfoInitViewModel = new TableSfoInitViewModel(this, PatternProjectData.TableSfoInit);
        this.TableYarnMeasureWheelViewModel = new TableYarnMeasureWheelViewModel(this, this.PatternProjectData.TableYarnMeasureWheel);
        this.TableYarnMeasureNpViewModel = new TableYarnMeasureNpViewModel(this, this.PatternProjectData.TableYarnMeasureNp);
        this.TableYarnViewModel = new TableYarnViewModel(this, this.PatternProjectData.TableYarn);
        this.TableNeedleBedDistanceViewModel = new TableNeedleBedDistanceViewModel(this, this.PatternProjectData.TableNeedleBedDistance);

        // Sintral print, jacquard, sintral function call and all color-related tables are skipped
        // in the setup editor, so their properties stay null in that mode.
        if (patternProjectMode != PatternProjectMode.SetupEditor)
        {
            this.TableSintralPrintViewModel = new TableSintralPrintViewModel(this, this.PatternProjectData.TableSintralPrint);
            this.TableJacquardViewModel = new TableJacquardViewModel(this, this.PatternProjectData.TableJacquard);
            this.TableGlobalSintralFunctionCallViewModel = new TableGlobalSintralFunctionCallViewModel(this, this.PatternProjectData.TableGlobalSintralFunctionCall);
            this.TableRowSintralFunctionCallViewModel = new TableRowSintralFunctionCallViewModel(this, this.PatternProjectData.TableRowSintralFunctionCall);
            this.TableYarnToColorAssignmentViewModel = new TableYarnToColorAssignmentViewModel(this, this.PatternProjectData.TableYarnToColorAssignment);
            this.TableColorViewModel = new TableColorViewModel(this, this.PatternProjectData.TableColor);
            this.TableMultiSystemColorViewModel = new TableMultiSystemColorViewModel(this, this.PatternProjectData.TableMultiSystemColor);
            this.TablePlatingColorViewModel = new TablePlatingColorViewModel(this, this.PatternProjectData.TablePlatingColor);
            this.TableColorParameterViewModel = new TableColorParameterViewModel(this, this.PatternProjectData.TableColorParameter);
        }

        // Runs after every table above has been assigned. The ?. covers both a missing pattern
        // collection and one without machine data. The type test refreshes icons and text only
        // when the take-down view model is the band variant; any other variant is left unchanged.
        if (this.PatternCollectionViewModel?.MachineDataViewModel != null)
        {
              if (this.PatternCollectionViewModel.MachineDataViewModel.MachineBandTakeDownViewModel is MachineBandTakeDownViewModel machineBandTakeDownViewModel)
            {
                machineBandTakeDownViewModel.UpdateTakeDownIconsAndText();
            }
        }

        // Yarn elements follow the same rule as the other element collections: the data part must
        // be present and the mode must not be SetupEditor.
        if (this.PatternProjectData.YarnElementCollection != null && patternProjectMode != PatternProjectMode.SetupEditor)
        {
            this.YarnElementCollectionViewModel = new YarnElementCollectionViewModel(this, this.PatternProjectData.YarnElementCollection);
        }

        // Control-data view models are created in every mode and do not depend on the project
        // data, so each of these properties is always set once construction gets past this block.
        this.ControlDataCarriageDirectionViewModel = new ControlDataCarriageDirectionViewModel();
        this.ControlDataCheckAreaYcOffsetViewModel = new ControlDataCheckAreaYcOffsetViewModel();
        this.ControlDataCollectionChamberMonitoringViewModel = new ControlDataCollectionChamberMonitoringViewModel();
        this.ControlDataCollectionClampViewModel = new ControlDataCollectionClampViewModel();
        this.ControlDataCombViewModel = new ControlDataCombViewModel();
        this.ControlDataHoldDownFrontViewModel = new ControlDataHoldDownFrontViewModel(this);
        this.ControlDataHoldDownRearViewModel = new ControlDataHoldDownRearViewModel(this);
        this.ControlDataIntarsiaBindingViewModel = new ControlDataIntarsiaBindingViewModel();
        this.ControlDataKnittingInRackingViewModel = new ControlDataKnittingInRackingViewModel();
        this.ControlDataKnittingOutViewModel = new ControlDataKnittingOutViewModel();
        this.ControlDataKnittingSystemViewModel = new ControlDataKnittingSystemViewModel();
        this.ControlDataKwLayerViewModel = new ControlDataKwLayerViewModel();
        this.ControlDataLockBorderFixationViewModel = new ControlDataLockBorderFixationViewModel();
        this.ControlDataLockRearrangeRowViewModel = new ControlDataLockRearrangeRowViewModel();
        this.ControlDataMachineSlowViewModel = new ControlDataMachineSlowViewModel();
        this.ControlDataMachineStopViewModel = new ControlDataMachineStopViewModel();
        this.ControlDataPresserFootEViewModel = new ControlDataPresserFootEViewModel(this);
        this.ControlDataPresserFootSViewModel = new ControlDataPresserFootSViewModel();
        this.ControlDataPresserFootWViewModel = new ControlDataPresserFootWViewModel(this);
        this.ControlDataRackingAdditionalFrontValueViewModel = new ControlDataRackingAdditionalFrontValueViewModel();
        this.ControlDataRackingAdditionalRearValueViewModel = new ControlDataRackingAdditionalRearValueViewModel();
        this.ControlDataRackingRearTypeViewModel = new ControlDataRackingRearTypeViewModel();
        this.ControlDataRackingRearValueViewModel = new ControlDataRackingRearValueViewModel();
        this.ControlDataStrokeViewModel = new ControlDataStrokeViewModel();
        this.ControlDataSystemFunctionViewModel = new ControlDataSystemFunctionViewModel();

        this.ControlDataTakeDownFabricSensorViewModel = new ControlDataTakeDownFabricSensorViewModel();
        this.ControlDataTakeDownMainAdditionalViewModel = new ControlDataTakeDownMainAdditionalViewModel();
        this.ControlDataTakeDownMainOpenViewModel = new ControlDataTakeDownMainOpenViewModel();

        this.ControlDataTransferCastingOffCombineViewModel = new ControlDataTransferCastingOffCombineViewModel();
        this.ControlDataTransferMultiSystemViewModel = new ControlDataTransferMultiSystemViewModel();
        this.ControlDataTransferSeparateKwViewModel = new ControlDataTransferSeparateKwViewModel();
        this.ControlDataTransferSurroundingViewModel = new ControlDataTransferSurroundingViewModel(this);
        this.ControlDataYcPresetViewModel = new ControlDataYcPresetViewModel();
        this.ControlDataYlcViewModel = new ControlDataYlcViewModel();

        this.ControlDataYpiAdditionalViewModel = new ControlDataYpiAdditionalViewModel();

        this.ControlDataWarpCamElementFrontViewModel = new ControlDataWarpCamElementFrontViewModel();
        this.ControlDataWarpCamElementRearViewModel = new ControlDataWarpCamElementRearViewModel();
        this.ControlDataSeparateKnitAndTransferViewModel = new ControlDataSeparateKnitAndTransferViewModel();
        this.ControlDataFournisseurAdditionalViewModel = new ControlDataFournisseurAdditionalViewModel();

        // Metadata is built in every mode. Its Id is read in the file-option step below, so it has
        // to exist before that step, and the status view model is activated only after it.
        this.PatternProjectMetaDataViewModel = new PatternProjectMetaDataViewModel(this, this.PatternProjectData.MetaData);
        ((StatusViewModel)this.StatusViewModel).SetActive();

        // Subscribed in every mode, including the setup editor, which returns right after. Cleanup
        // detaches the handler; until then the data's event keeps a reference to this instance.
        patternProjectData.ModifyChanged += OnPatternProjectModifyChanged;

        // The setup editor stops here: RepositoryCollectionViewModel and FileOptionViewModel stay
        // null in that mode, and every later access to them uses ?. or sits behind this return.
        if (patternProjectMode == PatternProjectMode.SetupEditor)
        {
            return;
        }

        // A temporary project borrows the repository collection of the primary project when the
        // factory reports one, so both view models share one instance. Without a primary project
        // it gets its own collection.
        if (patternProjectMode == PatternProjectMode.Temporary)
        {
            // The registered IFactory is cast to the concrete Factory to reach
            // GetPrimaryPatternProjectDataViewModel; the cast throws if a different IFactory
            // implementation is registered.
            var primary = ((Factory)DependencyInjectionFactory.GetInstance<IFactory>()).GetPrimaryPatternProjectDataViewModel();
            this.RepositoryCollectionViewModel = primary == null ? new RepositoryCollectionViewModel(this) : primary.RepositoryCollectionViewModel;
        }
        else
        {
            // Outside temporary mode, each project view model always gets its own repository
            // collection built with this instance.
            this.RepositoryCollectionViewModel = new RepositoryCollectionViewModel(this);
        }

        // File options are loaded only for non-temporary projects, so a temporary project keeps
        // FileOptionViewModel null.
        if (patternProjectMode != PatternProjectMode.Temporary)
        {
            var id = this.PatternProjectMetaDataViewModel.Id;
            // Cast to the concrete options view model because the Load methods called below are
            // used on that type.
            var option = (Option.OptionManagementViewModel)ViewModel.Factory.GetOptionManagementViewModel();
            // Each project kind maps to one loader, passed this instance and the metadata Id.
            // Kinds not listed here leave FileOptionViewModel null.
            switch (this.ProjectKind)
            {
                case PatternProjectKind.Pattern:
                    this.FileOptionViewModel = option.LoadPatternFileOption(this, id);
                    break;
                case PatternProjectKind.PatternKw:
                    this.FileOptionViewModel = option.LoadKwPatternFileOption(this, id);
                    break;
                case PatternProjectKind.McJacquard:
                    this.FileOptionViewModel = option.LoadMcJacquardFileOption(this, id);
                    break;
                case PatternProjectKind.Design:
                    this.FileOptionViewModel = option.LoadDesignPatternFileOption(this, id);
                    break;
                case PatternProjectKind.GradingShapes:
                    this.FileOptionViewModel = option.LoadGradingShapeOptionViewModel(this, id);
                    break;
                case PatternProjectKind.LineShapes:
                    this.FileOptionViewModel = option.LoadLineShapeOptionViewModel(this, id);
                    break;
                case PatternProjectKind.LineShapesKw:
                    this.FileOptionViewModel = option.LoadLineShapeKwOptionViewModel(this, id);
                    break;
                // Element kinds take their option from the first item of their collection. The
                // collection view model must exist and hold at least one module, since First
                // throws on an empty sequence. IsFromDb picks the repository loader over the file
                // loader: a first module with IsFromDb true and type kind leads to
                // LoadKnittingElementRepositoryOption(this, id, kind), otherwise
                // LoadKnittingElementFileOption(this, id, kind).
                case PatternProjectKind.KnittingElement:
                    var module = this.ModuleCollectionViewModel.Collection.First();
                    var kind = module.KnittingElementType;
                    this.FileOptionViewModel = module.MetaDataViewModel.IsFromDb ?
                        option.LoadKnittingElementRepositoryOption(this, id, kind) :
                        option.LoadKnittingElementFileOption(this, id, kind);
                    break;
                // Same choice for color arrangements, driven by the first arrangement's IsFromDb;
                // this loader pair takes no element type. The collection must exist and be
                // non-empty.
                case PatternProjectKind.ColorArrangement:
                    var colorArrangement = this.ColorArrangementCollectionViewModel.Collection.First();
                    this.FileOptionViewModel = colorArrangement.MetaDataViewModel.IsFromDb ?
                        option.LoadColorArrangementRepositoryOption(this, id) :
                        option.LoadColorArrangementFileOption(this, id);
                    break;
                // Module arrangements use the knitting-arrangement loader pair, again chosen by
                // the first item's IsFromDb, and need a non-empty collection.
                case PatternProjectKind.ModuleArrangement:
                    var moduleArrangement = this.ModuleArrangementCollectionViewModel.Collection.First();
                    this.FileOptionViewModel = moduleArrangement.MetaDataViewModel.IsFromDb ?
                        option.LoadKnittingArrangementRepositoryOption(this, id) :
                        option.LoadKnittingArrangementFileOption(this, id);
                    break;
                // Pattern elements use the first element's IsFromDb. The collection view model is
                // built outside the setup editor regardless of the data part, and it must hold at
                // least one element.
                case PatternProjectKind.PatternElement:
                    var patternElement = this.PatternElementCollectionViewModel.Collection.First();
                    this.FileOptionViewModel = patternElement.MetaDataViewModel.IsFromDb ?
                        option.LoadPatternElementRepositoryOption(this, id) :
                        option.LoadPatternElementFileOption(this, id);
                    break;
            }
        }
    }

    /// <summary>
    /// Null in the setup editor or when the data has no yarn element collection.
    /// </summary>
    public IYarnElementCollectionViewModel YarnElementCollectionViewModel { get; }

    #region Properties

    public PatternProjectMode PatternProjectMode { get; }

    /// <summary>
    /// Read from the data on every access; OnPatternProjectModifyChanged raises the change
    /// notification so bindings read the new value.
    /// </summary>
    public bool IsModified => this.PatternProjectData.IsModified;

    /// <summary>
    /// True only for PatternProjectMode.Temporary, the mode that may borrow the primary project's
    /// repository collection and never loads a file option.
    /// </summary>
    public bool IsTemporary => this.PatternProjectMode == PatternProjectMode.Temporary;

    /// <summary>
    /// Null in the setup editor or when the data has no module collection; the KnittingElement
    /// file-option branch needs it set and non-empty.
    /// </summary>
    public IModuleCollectionViewModel ModuleCollectionViewModel { get; }

    /// <summary>
    /// Null in the setup editor or when the data has no color arrangement collection.
    /// </summary>
    public IColorArrangementCollectionViewModel ColorArrangementCollectionViewModel { get; }

    /// <summary>
    /// Null in the setup editor or when the data has no module arrangement collection.
    /// </summary>
    public IModuleArrangementCollectionViewModel ModuleArrangementCollectionViewModel { get; }

    /// <summary>
    /// Always set; its Id selects the file option for non-temporary projects.
    /// </summary>
    public IPatternProjectMetaDataViewModel PatternProjectMetaDataViewModel { get; }

    /// <summary>
    /// Null only when the data has no pattern collection; otherwise built in every mode, the setup
    /// editor included.
    /// </summary>
    public IPatternCollectionViewModel PatternCollectionViewModel { get; }

    /// <summary>
    /// Null in the setup editor; in every other mode it is built whether or not the data part
    /// exists.
    /// </summary>
    public IPatternElementCollectionViewModel PatternElementCollectionViewModel { get; }

    public IPatternProjectData PatternProjectData { get; }

    public PatternProjectKind ProjectKind => this.PatternProjectData.ProjectKind;

    /// <summary>
    /// Null in the setup editor. For a temporary project it may be the primary project's instance,
    /// which Cleanup leaves alone.
    /// </summary>
    public IRepositoryCollectionViewModel RepositoryCollectionViewModel { get; }

    /// <summary>
    /// Null in the setup editor or when the data has no shape collection.
    /// </summary>
    public IShapeCollectionViewModel ShapeCollectionViewModel { get; }

    public ITableCarriageSpeedViewModel TableCarriageSpeedViewModel { get; }

    /// <summary>
    /// Null in the setup editor, like the other color tables.
    /// </summary>
    public ITableColorParameterViewModel TableColorParameterViewModel { get; }

    public ITableColorViewModel TableColorViewModel { get; }

    public ITableCycleViewModel TableCycleViewModel { get; }    

    public ITableColumnCycleViewModel TableColumnCycleViewModel { get; }    

    public ITableGlobalSintralFunctionCallViewModel TableGlobalSintralFunctionCallViewModel { get; }

    /// <summary>
    /// Null in the setup editor.
    /// </summary>
    public ITableJacquardViewModel TableJacquardViewModel { get; }

    public ITableColorSchemaViewModel TableColorSchemaViewModel { get; }

    public ITableMultiSystemColorViewModel TableMultiSystemColorViewModel { get; }

    public ITableFournisseurIndexViewModel TableFournisseurIndexViewModel { get; }

    public ITablePlatingColorViewModel TablePlatingColorViewModel { get; }

    public ITableRackingCorrectionViewModel TableRackingCorrectionViewModel { get; }

    public ITablePresserFootCorrectionViewModel TablePresserFootCorrectionViewModel { get; }

    public ITableReclaimingViewModel TableReclaimingViewModel { get; }

    /// <summary>
    /// Null in the setup editor.
    /// </summary>
    public ITableRowSintralFunctionCallViewModel TableRowSintralFunctionCallViewModel { get; }

    public ITableRowSintralFunctionCallViewModel TableRowNeedleBedDinstanceCallViewModel { get; }

    public ITableSintralPrintViewModel TableSintralPrintViewModel { get; }

    public ITableStitchLengthSecondViewModel TableStitchLengthSecondViewModel { get; }

    public ITableYarnMeasureNpViewModel TableYarnMeasureNpViewModel { get; }

    public ITableStitchLengthViewModel TableStitchLengthViewModel { get; }

    public ITableTakeDownAuxiliaryViewModel TableTakeDownAuxiliaryViewModel { get; }

    public ITableTakeDownMainViewModel TableTakeDownMainViewModel { get; }

    public ITableYarnMeasureWheelViewModel TableYarnMeasureWheelViewModel { get; }

    public ITableYarnToColorAssignmentViewModel TableYarnToColorAssignmentViewModel { get; }

    public ITableYarnViewModel TableYarnViewModel { get; }

    public ITableNeedleBedDistanceViewModel TableNeedleBedDistanceViewModel { get; }
    public ITableYciViewModel TableYciViewModel { get; }
    public ITableYcliViewModel TableYcliViewModel { get; }
    public ITableSfoViewModel TableSfoViewModel { get; }
    public ITableSfoInitViewModel TableSfoInitViewModel { get; }
    public ITableStitchLengthGroupViewModel TableStitchLengthGroupViewModel { get; }
    public ITableYdiViewModel TableYdiViewModel { get; }
    public ITableYpiViewModel TableYpiViewModel { get; }

    /// <summary>
    /// Null in the setup editor.
    /// </summary>
    public ITableSinglePatternGroupViewModel TableSinglePatternGroupViewModel { get; }

    /// <summary>
    /// Always set and activated at the end of construction, after the metadata view model exists.
    /// </summary>
    public IStatusViewModel StatusViewModel { get; }

    /// <summary>
    /// Null in the setup editor, for temporary projects, and for project kinds without a loader in
    /// the constructor's switch.
    /// </summary>
    public Option.FileOption.IFileOptionBaseViewModel FileOptionViewModel { get; }

    /// <summary>
    /// Read from the data on each access; this class keeps no copy of it.
    /// </summary>
    public string WorkingDirectory => this.PatternProjectData.WorkingDirectory;


    /// <summary>
    /// Returns one cached Yc table view model per ycTable, creating it on first request with this
    /// instance as parent. A later call with the same table returns the first instance unchanged,
    /// so tableTechnicColor and isTemporary take effect only on that first call. Keys use the
    /// dictionary's default equality for ITableRefYc, and a null ycTable makes the dictionary
    /// throw.
    /// </summary>
    public ITableYcViewModel CreateTempTableYcViewModel(ITableRefYc ycTable, ITableRefTechnicColor tableTechnicColor, bool isTemporary = false)
    {
        // Created lazily on the first request, so projects that never ask for a Yc view model keep
        // the field null; Cleanup allows for that with ?. .
        if (this.temporaryYcViewModels == null)
        {
            this.temporaryYcViewModels = new Dictionary<ITableRefYc, TableYcViewModel>();
        }

        // Cache hit: the stored instance is returned and the other arguments are ignored.
        if (this.temporaryYcViewModels.ContainsKey(ycTable))
        {
            return this.temporaryYcViewModels[ycTable];
        }

        // Stored before being returned, so the next call with the same ycTable finds it and
        // Cleanup can reach it.
        this.temporaryYcViewModels.Add(ycTable, new TableYcViewModel(this, ycTable, tableTechnicColor, isTemporary));
        return this.temporaryYcViewModels[ycTable];
    }

    public IControlDataYpiAdditionalViewModel ControlDataYpiAdditionalViewModel { get; }

    public IControlDataCarriageDirectionViewModel ControlDataCarriageDirectionViewModel { get; }

    public IControlDataCheckAreaYcOffsetViewModel ControlDataCheckAreaYcOffsetViewModel { get; }

    public IControlDataCollectionChamberMonitoringViewModel ControlDataCollectionChamberMonitoringViewModel { get; }

    public IControlDataCollectionClampViewModel ControlDataCollectionClampViewModel { get; }

    public IControlDataCombViewModel ControlDataCombViewModel { get; }

    public IControlDataHoldDownFrontViewModel ControlDataHoldDownFrontViewModel { get; }
    public IControlDataHoldDownRearViewModel ControlDataHoldDownRearViewModel { get; }

    public IControlDataIntarsiaBindingViewModel ControlDataIntarsiaBindingViewModel { get; }

    public IControlDataKnittingInRackingViewModel ControlDataKnittingInRackingViewModel { get; }

    public IControlDataKnittingOutViewModel ControlDataKnittingOutViewModel { get; }

    public IControlDataKnittingSystemViewModel ControlDataKnittingSystemViewModel { get; }

    public IControlDataKwLayerViewModel ControlDataKwLayerViewModel { get; }

    public IControlDataLockBorderFixationViewModel ControlDataLockBorderFixationViewModel { get; }

    public IControlDataLockRearrangeRowViewModel ControlDataLockRearrangeRowViewModel { get; }

    public IControlDataMachineSlowViewModel ControlDataMachineSlowViewModel { get; }

    public IControlDataMachineStopViewModel ControlDataMachineStopViewModel { get; }

    public IControlDataPresserFootEViewModel ControlDataPresserFootEViewModel { get; }

    public IControlDataPresserFootSViewModel ControlDataPresserFootSViewModel { get; }

    public IControlDataPresserFootWViewModel ControlDataPresserFootWViewModel { get; }

    public IControlDataRackingAdditionalFrontValueViewModel ControlDataRackingAdditionalFrontValueViewModel { get; }

    public IControlDataRackingAdditionalRearValueViewModel ControlDataRackingAdditionalRearValueViewModel { get; }

    public IControlDataRackingRearTypeViewModel ControlDataRackingRearTypeViewModel { get; }

    public IControlDataRackingRearValueViewModel ControlDataRackingRearValueViewModel { get; }

    public IControlDataSeparateKnitAndTransferViewModel ControlDataSeparateKnitAndTransferViewModel { get; }

    public IControlDataStrokeViewModel ControlDataStrokeViewModel { get; }

    public IControlDataSystemFunctionViewModel ControlDataSystemFunctionViewModel { get; }

    public IControlDataTakeDownFabricSensorViewModel ControlDataTakeDownFabricSensorViewModel { get; }

    public IControlDataTakeDownMainAdditionalViewModel ControlDataTakeDownMainAdditionalViewModel { get; }

    public IControlDataFournisseurAdditionalViewModel ControlDataFournisseurAdditionalViewModel { get; }

    public IControlDataTakeDownMainOpenViewModel ControlDataTakeDownMainOpenViewModel { get; }

    public IControlDataTransferCastingOffCombineViewModel ControlDataTransferCastingOffCombineViewModel { get; }

    public IControlDataTransferMultiSystemViewModel ControlDataTransferMultiSystemViewModel { get; }

    public IControlDataTransferSeparateKwViewModel ControlDataTransferSeparateKwViewModel { get; }

    public IControlDataTransferSurroundingViewModel ControlDataTransferSurroundingViewModel { get; }

    public IControlDataYcPresetViewModel ControlDataYcPresetViewModel { get; }

    public IControlDataYlcViewModel ControlDataYlcViewModel { get; }
    public IControlDataWarpCamElementFrontViewModel ControlDataWarpCamElementFrontViewModel { get; }

    public IControlDataWarpCamElementRearViewModel ControlDataWarpCamElementRearViewModel { get; }
    #endregion

    /// <summary>
    /// Tears down the children built by the constructor. It unsubscribes from the data first, so
    /// ModifyChanged no longer reaches this instance while its children are being cleaned. Parts
    /// built in every mode are cleaned directly; parts that a mode or missing data may leave null
    /// go through ?. .
    /// </summary>
    public override void Cleanup()
    {
        this.PatternProjectData.ModifyChanged -= OnPatternProjectModifyChanged;

        // Null when the data had no pattern collection, hence ?. .
        this.PatternCollectionViewModel?.Cleanup();

        // Tables built in every mode are cleaned without ?. ; the sintral, jacquard, function
        // call, yarn-to-color, single pattern group and color tables are null in the setup editor
        // and use ?. .
        this.TableCycleViewModel.Cleanup();
        this.TableColumnCycleViewModel.Cleanup();
        this.TableTakeDownMainViewModel.Cleanup();
        this.TableFournisseurIndexViewModel.Cleanup();
        this.TableTakeDownAuxiliaryViewModel.Cleanup();
        this.TableCarriageSpeedViewModel.Cleanup();
        this.TableStitchLengthViewModel.Cleanup();
        this.TableSintralPrintViewModel?.Cleanup();
        this.TableNeedleBedDistanceViewModel.Cleanup();
        this.TableYarnMeasureWheelViewModel.Cleanup();
        this.TableJacquardViewModel?.Cleanup();
        this.TableGlobalSintralFunctionCallViewModel?.Cleanup();
        this.TableRowSintralFunctionCallViewModel?.Cleanup();
        this.TableRackingCorrectionViewModel.Cleanup();
        this.TablePresserFootCorrectionViewModel.Cleanup();
        this.TableStitchLengthSecondViewModel.Cleanup();
        this.TableReclaimingViewModel.Cleanup();
        this.TableYpiViewModel.Cleanup();
        this.TableYdiViewModel.Cleanup();
        this.TableYciViewModel.Cleanup();
        this.TableYcliViewModel.Cleanup();
        this.TableSfoViewModel.Cleanup();
        this.TableSfoInitViewModel.Cleanup();
        this.TableStitchLengthGroupViewModel.Cleanup();
        this.TableYarnToColorAssignmentViewModel?.Cleanup();
        this.TableSinglePatternGroupViewModel?.Cleanup();
        this.TableYarnMeasureNpViewModel.Cleanup();
        this.TableYarnViewModel.Cleanup();
        this.TableColorViewModel?.Cleanup();
        this.TableMultiSystemColorViewModel?.Cleanup();
        this.TablePlatingColorViewModel?.Cleanup();
        this.TableColorParameterViewModel?.Cleanup();

        // Element and arrangement collections are null in the setup editor or when their data part
        // was missing, so each is reached through ?. .
        this.ShapeCollectionViewModel?.Cleanup();
        this.ModuleCollectionViewModel?.Cleanup();
        this.ColorArrangementCollectionViewModel?.Cleanup();
        this.ModuleArrangementCollectionViewModel?.Cleanup();
        this.YarnElementCollectionViewModel?.Cleanup();
        this.PatternElementCollectionViewModel?.Cleanup();


        // Only the owner cleans the repository collection. A temporary project that borrowed the
        // primary project's collection finds a different owner here and leaves it for that
        // project's own Cleanup. The ?. covers the setup editor, where the collection is null.
        if (this.RepositoryCollectionViewModel?.PatternProjectDataViewModel == this)
        {
            this.RepositoryCollectionViewModel.Cleanup();
        }

        // The color schema table exists in every mode and is cleaned after the collections.
        this.TableColorSchemaViewModel.Cleanup();

        // Cleans every cached Yc view model; the field is null when CreateTempTableYcViewModel was
        // never called.
        this.temporaryYcViewModels?.ForEach(itm =>
        {
            itm.Value.Cleanup();
        });
    }

    /// <summary>
    /// Pushes a language change to every child: tables, collections, repository collection, color
    /// schema and control data. It uses ?. wherever a mode or missing data may have left the child
    /// null, then raises Translation on this instance.
    /// </summary>
    public override void ChangeLanguage()
    {
        // Null when the data had no pattern collection.
        this.PatternCollectionViewModel?.ChangeLanguage();
        this.TableCycleViewModel.ChangeLanguage();
        this.TableColumnCycleViewModel.ChangeLanguage();
        this.TableTakeDownMainViewModel.ChangeLanguage();
        this.TableFournisseurIndexViewModel.ChangeLanguage();
        this.TableTakeDownAuxiliaryViewModel.ChangeLanguage();
        this.TableCarriageSpeedViewModel.ChangeLanguage();
        this.TableStitchLengthViewModel.ChangeLanguage();
        this.TableSintralPrintViewModel?.ChangeLanguage();
        this.TableYarnViewModel.ChangeLanguage();
        this.TableYarnMeasureWheelViewModel.ChangeLanguage();
        this.TableJacquardViewModel?.ChangeLanguage();
        this.TableGlobalSintralFunctionCallViewModel?.ChangeLanguage();
        this.TableRowSintralFunctionCallViewModel?.ChangeLanguage();
        this.TableRackingCorrectionViewModel.ChangeLanguage();
        this.TablePresserFootCorrectionViewModel.ChangeLanguage();
        this.TableStitchLengthSecondViewModel.ChangeLanguage();
        this.TableReclaimingViewModel.ChangeLanguage();
        this.TableYpiViewModel.ChangeLanguage();
        this.TableYdiViewModel.ChangeLanguage();
        this.TableYciViewModel.ChangeLanguage();
        this.TableYcliViewModel.ChangeLanguage();
        this.TableSfoViewModel.ChangeLanguage();
        this.TableSfoInitViewModel.ChangeLanguage();
        this.TableStitchLengthGroupViewModel.ChangeLanguage();
        this.TableYarnToColorAssignmentViewModel?.ChangeLanguage();
        this.TableColorViewModel?.ChangeLanguage();
        this.TableMultiSystemColorViewModel?.ChangeLanguage();
        this.TablePlatingColorViewModel?.ChangeLanguage();
        this.TableColorParameterViewModel?.ChangeLanguage();
        this.TableSinglePatternGroupViewModel?.ChangeLanguage();
        this.TableNeedleBedDistanceViewModel.ChangeLanguage();

        // Collections and the repository collection may be null depending on mode and data, hence
        // ?. ; the color schema and yarn measure NP tables always exist.
        this.ShapeCollectionViewModel?.ChangeLanguage();
        this.ModuleCollectionViewModel?.ChangeLanguage();
        this.ColorArrangementCollectionViewModel?.ChangeLanguage();
        this.ModuleArrangementCollectionViewModel?.ChangeLanguage();
        this.YarnElementCollectionViewModel?.ChangeLanguage();
        this.PatternElementCollectionViewModel?.ChangeLanguage();
        this.RepositoryCollectionViewModel?.ChangeLanguage();
        this.TableColorSchemaViewModel.ChangeLanguage();
        this.TableYarnMeasureNpViewModel.ChangeLanguage();

        // The control-data view models are assigned in every mode once construction completes, so
        // the ?. here only matters if this runs before the constructor has reached them.
        this.ControlDataCarriageDirectionViewModel?.ChangeLanguage();
        this.ControlDataCheckAreaYcOffsetViewModel?.ChangeLanguage();
        this.ControlDataCollectionChamberMonitoringViewModel?.ChangeLanguage();
        this.ControlDataCollectionClampViewModel?.ChangeLanguage();
        this.ControlDataCombViewModel?.ChangeLanguage();
        this.ControlDataHoldDownFrontViewModel?.ChangeLanguage();
        this.ControlDataHoldDownRearViewModel?.ChangeLanguage();
        this.ControlDataIntarsiaBindingViewModel?.ChangeLanguage();
        this.ControlDataKnittingInRackingViewModel?.ChangeLanguage();
        this.ControlDataKnittingOutViewModel?.ChangeLanguage();
        this.ControlDataKnittingSystemViewModel?.ChangeLanguage();
        this.ControlDataKwLayerViewModel?.ChangeLanguage();
        this.ControlDataLockBorderFixationViewModel?.ChangeLanguage();
        this.ControlDataLockRearrangeRowViewModel?.ChangeLanguage();
        this.ControlDataMachineSlowViewModel?.ChangeLanguage();
        this.ControlDataMachineStopViewModel?.ChangeLanguage();
        this.ControlDataPresserFootEViewModel?.ChangeLanguage();
        this.ControlDataPresserFootSViewModel?.ChangeLanguage();
        this.ControlDataPresserFootWViewModel?.ChangeLanguage();
        this.ControlDataRackingAdditionalFrontValueViewModel?.ChangeLanguage();
        this.ControlDataRackingAdditionalRearValueViewModel?.ChangeLanguage();
        this.ControlDataRackingRearTypeViewModel?.ChangeLanguage();
        this.ControlDataRackingRearValueViewModel?.ChangeLanguage();
        this.ControlDataStrokeViewModel?.ChangeLanguage();
        this.ControlDataSystemFunctionViewModel?.ChangeLanguage();
        this.ControlDataTakeDownFabricSensorViewModel?.ChangeLanguage();
        this.ControlDataTakeDownMainAdditionalViewModel?.ChangeLanguage();
        this.ControlDataTakeDownMainOpenViewModel?.ChangeLanguage();
        this.ControlDataTransferCastingOffCombineViewModel?.ChangeLanguage();
        this.ControlDataTransferMultiSystemViewModel?.ChangeLanguage();
        this.ControlDataTransferSeparateKwViewModel?.ChangeLanguage();
        this.ControlDataTransferSurroundingViewModel?.ChangeLanguage();
        this.ControlDataYcPresetViewModel?.ChangeLanguage();
        this.ControlDataYlcViewModel?.ChangeLanguage();
        this.ControlDataYpiAdditionalViewModel?.ChangeLanguage();
        this.ControlDataWarpCamElementFrontViewModel?.ChangeLanguage();
        this.ControlDataWarpCamElementRearViewModel?.ChangeLanguage();
        this.ControlDataSeparateKnitAndTransferViewModel?.ChangeLanguage();
        this.ControlDataFournisseurAdditionalViewModel?.ChangeLanguage();

        // Raised after all children have been told of the change.
        this.OnPropertyChanged(() => this.Translation);

        // Runs last, after the Translation notification, on every language change.
        EventAggregator.Unsubscribe(this);
    }

    #region Methods

    /// <summary>
    /// Handler for the data's ModifyChanged event, attached in the constructor and detached in
    /// Cleanup. It ignores the bool carried by the event and raises a change for IsModified, which
    /// reads the current state from the data.
    /// </summary>
    public void OnPatternProjectModifyChanged(object sender, EventArgs<bool> e)
    {
        this.OnPropertyChanged(() => this.IsModified);
    }

    #endregion
}
