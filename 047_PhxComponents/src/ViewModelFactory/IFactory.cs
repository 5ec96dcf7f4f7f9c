/*
 * Declares a factory that hands out view models. Most methods take no argument and return the view
 * model for one of the static repositories imported above. A few build view models around data
 * passed in: pattern project data in three variants, a row range mark reference, a yarn type and a
 * yarn texture. Two Remove methods accept either a view model or a data object.
 */
using System.Runtime.InteropServices;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Drawing;
using Phx.Components.ViewModelFactory.Option;
using Phx.Components.ViewModelFactory.Option.SymbolViewToolTip.Category;
using Phx.Components.ViewModelFactory.Option.SymbolViewToolTip.ControlKind;
using Phx.Components.ViewModelFactory.Option.SymbolViewToolTip.DrawingType;
using Phx.Components.ViewModelFactory.Option.SymbolViewToolTip.NeedleKind;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection.RowRangeMarkRef;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;
using Phx.Components.ViewModelFactory.StaticRepositories.BeltActionType;
using Phx.Components.ViewModelFactory.StaticRepositories.ClampKind;
using Phx.Components.ViewModelFactory.StaticRepositories.ClampRowKind;
using Phx.Components.ViewModelFactory.StaticRepositories.ColorDefinitionMode;
using Phx.Components.ViewModelFactory.StaticRepositories.ColumnCycleBehaviorType;
using Phx.Components.ViewModelFactory.StaticRepositories.ControlDataGroup;
using Phx.Components.ViewModelFactory.StaticRepositories.CycleBehaviorType;
using Phx.Components.ViewModelFactory.StaticRepositories.DirectionType;
using Phx.Components.ViewModelFactory.StaticRepositories.FabricType;
using Phx.Components.ViewModelFactory.StaticRepositories.FancyStitchMode;
using Phx.Components.ViewModelFactory.StaticRepositories.GradientModeKind;
using Phx.Components.ViewModelFactory.StaticRepositories.HeightCalculationKind;
using Phx.Components.ViewModelFactory.StaticRepositories.JacquardPictureSide;
using Phx.Components.ViewModelFactory.StaticRepositories.JacquardUseColors;
using Phx.Components.ViewModelFactory.StaticRepositories.JacquardUseOfStitchLength;
using Phx.Components.ViewModelFactory.StaticRepositories.KnitInSetting;
using Phx.Components.ViewModelFactory.StaticRepositories.KnittingElementRegionKind;
using Phx.Components.ViewModelFactory.StaticRepositories.KnittingElementSubTypes;
using Phx.Components.ViewModelFactory.StaticRepositories.KnittingElementTypes;
using Phx.Components.ViewModelFactory.StaticRepositories.KnittingRangeEnd;
using Phx.Components.ViewModelFactory.StaticRepositories.KnittingTechnology;
using Phx.Components.ViewModelFactory.StaticRepositories.KwLayer;
using Phx.Components.ViewModelFactory.StaticRepositories.LinkingRowPositionKind;
using Phx.Components.ViewModelFactory.StaticRepositories.MirrorKind;
using Phx.Components.ViewModelFactory.StaticRepositories.ModuleTypes;
using Phx.Components.ViewModelFactory.StaticRepositories.NeedleAction;
using Phx.Components.ViewModelFactory.StaticRepositories.OperationMode;
using Phx.Components.ViewModelFactory.StaticRepositories.PlieModelKind;
using Phx.Components.ViewModelFactory.StaticRepositories.PlieOrderModel;
using Phx.Components.ViewModelFactory.StaticRepositories.PowerTensionSettingsMode;
using Phx.Components.ViewModelFactory.StaticRepositories.PresserFootTypeKind;
using Phx.Components.ViewModelFactory.StaticRepositories.RasterImageBackgroundMode;
using Phx.Components.ViewModelFactory.StaticRepositories.RasterImageControlDataKind;
using Phx.Components.ViewModelFactory.StaticRepositories.RibType;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeCurveType;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeElementType;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeFlag;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeInputType;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeInputUnit;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeMainLineType;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeMarkAlignment;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeMarkLinePos;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeMultiStepJagType;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeNarrowingLook;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeOverlapWidthNarrowing;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeOverlapWidthWidening;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeSide;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeSteppingDirection;
using Phx.Components.ViewModelFactory.StaticRepositories.SingleShapeKind;
using Phx.Components.ViewModelFactory.StaticRepositories.SingleShapePositionAtBody;
using Phx.Components.ViewModelFactory.StaticRepositories.SintralExecutionDefinitionType;
using Phx.Components.ViewModelFactory.StaticRepositories.SintralInstructionPosition;
using Phx.Components.ViewModelFactory.StaticRepositories.SteppingHeight;
using Phx.Components.ViewModelFactory.StaticRepositories.Symbol;
using Phx.Components.ViewModelFactory.StaticRepositories.SystemModification;
using Phx.Components.ViewModelFactory.StaticRepositories.TableColorTypes;
using Phx.Components.ViewModelFactory.StaticRepositories.TakeDownAuxiliaryOpenInstruction;
using Phx.Components.ViewModelFactory.StaticRepositories.WMNType;
using Phx.Components.ViewModelFactory.StaticRepositories.WeftYarnFlags;
using Phx.Components.ViewModelFactory.StaticRepositories.YarnFeedingDirection;
using Phx.Components.ViewModelFactory.StaticRepositories.YarnQualityUnit;
using Phx.Components.ViewModelFactory.StaticRepositories.YarnRotationModel;
using Phx.Components.ViewModelFactory.StaticRepositories.YcType;
using Phx.Components.ViewModelFactory.StaticRepositories.RasterImageForegroundMode;

namespace Phx.Components.ViewModelFactory;

/// <summary>
/// Type.GUID reports this fixed value, so the interface keeps the same identity even if it is
/// renamed or moved.
/// </summary>
[Guid("DF39868D-C30A-4470-8E5B-3187A36DF66E"), Singleton]
public interface IFactory
{
    /// <summary>
    /// Each parameterless getter returns one repository view model; the interface does not say
    /// whether repeated calls return the same instance.
    /// </summary>
    IBeltActionTypeViewModel GetBeltActionTypeViewModel ();

    IClampKindViewModel GetClampKindViewModel ();

    IOperationModeViewModel GetOperationModeViewModel ();

    IClampRowKindViewModel GetClampRowKindViewModel ();

    /// <summary>
    /// The method name leaves out Kind, while its return type is IControlDataGroupKindViewModel;
    /// search for it under the shorter name.
    /// </summary>
    IControlDataGroupKindViewModel GetControlDataGroupViewModel ();

    ICycleBehaviorTypeViewModel GetCycleBehaviorTypeViewModel ();

    IColumnCycleBehaviorTypeViewModel GetColumnCycleBehaviorTypeViewModel ();

    IPlieModelKindViewModel GetPlieModelKindViewModel ();

    IDirectionTypeViewModel GetDirectionTypeViewModel ();

    IFabricTypeViewModel GetFabricTypeViewModel ();

    IDrawingBusinessRepositoryViewModel GetDrawingBusinessRepositoryViewModel ();

    IFancyStitchModeViewModel GetFancyStitchModeViewModel ();

    IGradientModeKindViewModel GetGradientModeKindViewModel ();

    IHeightCalculationKindViewModel GetHeightCalculationKindViewModel ();

    IJacquardPictureSideViewModel GetJacquardPictureSideViewModel ();

    IJacquardUseColorsViewModel GetJacquardUseColorsViewModel ();

    IJacquardUseOfStitchLengthViewModel GetJacquardUseOfStitchLengthViewModel ();

    IKnitInSettingViewModel GetKnitInSettingViewModel ();

    IModuleSubTypesViewModel GetModuleSubTypesViewModel ();

    IKnittingElementTypesViewModel GetKnittingElementTypesViewModel ();

    IModuleTypesViewModel GetModuleTypesViewModel ();

    IKnittingElementRegionKindViewModel GetKnittingElementRegionKindViewModel ();

    IKnittingRangeEndViewModel GetKnittingRangeEndViewModel ();

    IKnittingTechnologyViewModel GetKnittingTechnologyViewModel ();

    IKwLayerViewModel GetKwLayerViewModel ();

    ILinkingRowPositionKindViewModel GetLinkingRowPositionKindViewModel ();

    IMirrorKindViewModel GetMirrorKindViewModel ();

    INeedleActionViewModel GetNeedleActionViewModel ();

    IOptionManagementViewModel GetOptionManagementViewModel ();

    /// <summary>
    /// Wraps the given IPatternProjectData. GetSetupEditorPatternProjectDataViewModel and
    /// GetTemporaryPatternProjectViewModel take the same input and return the same interface, so
    /// only the method name selects the variant.
    /// </summary>
    IPatternProjectDataViewModel GetPatternProjectDataViewModel (IPatternProjectData patternProjectData);

    IPowerTensionSettingsModeViewModel GetPowerTensionSettingsModeViewModel ();

    IPresserFootSystemSideKindViewModel GetPresserFootSystemSideKindViewModel ();

    IPresserFootTypeKindViewModel GetPresserFootTypeKindViewModel ();

    IRasterImageBackgroundModeViewModel GetRasterImageBackgroundModeViewModel ();

    IRasterImageControlDataKindViewModel GetRasterImageControlDataKindViewModel ();

    IRasterViewImageForegroundModeViewModel GetRasterViewImageForegroundModeViewModel ();

    IRibTypeViewModel GetRibTypeViewModel ();

    /// <summary>
    /// Has the same signature as GetPatternProjectDataViewModel, so the compiler cannot catch a
    /// call to the wrong one of these variants.
    /// </summary>
    IPatternProjectDataViewModel GetSetupEditorPatternProjectDataViewModel (IPatternProjectData patternProjectData);

    IShapeCurveTypeViewModel GetShapeCurveTypeViewModel ();

    IShapeMultiStepJagTypeViewModel GetShapeMultiStepJagTypeViewModel ();

    IShapeElementTypeViewModel GetShapeElementTypeViewModel ();

    IShapeFlagViewModel GetShapeFlagViewModel ();

    ISystemModificationViewModel GetSystemModificationViewModel ();

    IShapeInputTypeViewModel GetShapeInputTypeViewModel ();

    IShapeInputUnitViewModel GetShapeInputUnitViewModel ();

    IShapeLineFunctionTypeViewModel GetShapeLineFunctionTypeViewModel ();

    IShapeMarkAlignmentViewModel GetShapeMarkAlignmentViewModel ();

    IShapeMarkLinePosViewModel GetShapeMarkLinePosViewModel ();

    IShapeNarrowingLookViewModel GetShapeNarrowingLookViewModel ();

    IShapeOverlapWidthNarrowingViewModel GetShapeOverlapWidthNarrowingViewModel ();

    IShapeOverlapWidthWideningViewModel GetShapeOverlapWidthWideningViewModel ();

    IShapeSideViewModel GetShapeSideViewModel ();

    IShapeSteppingDirectionViewModel GetShapeSteppingDirectionViewModel ();

    ITableColorTypesViewModel GetTableColorTypesViewModel ();

    ISingleShapeKindViewModel GetSingleShapeKindViewModel ();

    ISingleShapePositionAtBodyViewModel GetSingleShapePositionAtBodyViewModel ();

    ISintralExecutionDefinitionTypeViewModel GetSintralExecutionDefinitionTypeViewModel ();

    ISintralInstructionPositionViewModel GetSintralInstructionPositionViewModel ();

    ISteppingHeightViewModel GetSteppingHeightViewModel ();

    ISymbolViewModel GetSymbolViewModel ();

    /// <summary>
    /// The only getter keyed by a table reference: it takes an ITableRefRowRangeMark and returns an
    /// ITableRowRangeMarkViewModel.
    /// </summary>
    ITableRowRangeMarkViewModel GetTableRowRangeMarkViewModel (ITableRefRowRangeMark value);

    ITakeDownAuxiliaryOpenInstructionViewModel GetTakeDownAuxiliaryOpenInstructionViewModel ();

    /// <summary>
    /// The third variant of the pattern project view model getter, again taking an
    /// IPatternProjectData and returning IPatternProjectDataViewModel.
    /// </summary>
    IPatternProjectDataViewModel GetTemporaryPatternProjectViewModel (IPatternProjectData patternProjectData);

    /// <summary>
    /// The four tooltip configuration getters return the category, control kind, drawing type and
    /// needle kind view models from the Option.SymbolViewToolTip namespaces imported above.
    /// </summary>
    IToolTipConfigurationCategoryViewModel GetToolTipConfigurationCategoryViewModel ();

    IToolTipConfigurationControlKindViewModel GetToolTipConfigurationControlKindViewModel ();

    IToolTipConfigurationDrawingTypeViewModel GetToolTipConfigurationDrawingTypeViewModel ();

    IToolTipConfigurationNeedleKindViewModel GetToolTipConfigurationNeedleKindViewModel ();

    IWeftYarnFlagsViewModel GetWeftYarnFlagsViewModel ();

    IWmnTypeViewModel GetWmnTypeViewModel ();

    IYarnQualityUnitViewModel GetYarnQualityUnitViewModel ();

    IYarnFeedingDirectionViewModel GetYarnFeedingDirectionViewModel ();

    IYcTypeViewModel GetYcTypeViewModel ();

    /// <summary>
    /// Takes the view model typed as IRepositoryBindingBase, the only place this interface names
    /// that base type.
    /// </summary>
    void RemoveViewModel (IRepositoryBindingBase viewModel);

    /// <summary>
    /// Takes its argument as object, so any instance compiles here and any type check is left to
    /// the implementation.
    /// </summary>
    void RemoveViewModelToData (object data);

    IYarnRotationModelViewModel GetYarnRotationModelViewModel ();

    IPlieOrderModelViewModel GetPlieOrderModelViewModel ();

    /// <summary>
    /// Wraps a given IYarnTypeData; the texture method below does the same for IYarnTextureData.
    /// The yarn type and yarn texture dialogs' Init methods take these two returned view model
    /// types.
    /// </summary>
    IYarnTypeViewModel GetYarnTypeWrapperViewModel (IYarnTypeData yarnTypeData);

    IYarnTextureViewModel GetYarnTextureWrapperViewModel (IYarnTextureData yarnTextureData);

    IColorDefinitionModeViewModel GetColorDefinitionModeViewModel ();
}
