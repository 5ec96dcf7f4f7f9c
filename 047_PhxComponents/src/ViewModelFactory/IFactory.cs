using System.Runtime.InteropServices;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.ViewModelFactory;

/// <summary>
/// Singleton factory that hands out the view models behind the settings lists.
/// </summary>
[Guid("DF39868D-C30A-4470-8E5B-3187A36DF66E"), Singleton]
public interface IFactory
{
    IBeltActionTypeViewModel GetBeltActionTypeViewModel ();

    IClampKindViewModel GetClampKindViewModel ();

    IOperationModeViewModel GetOperationModeViewModel ();

    IClampRowKindViewModel GetClampRowKindViewModel ();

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
    /// Three project view model getters take the same data; setup editor and temporary variants are
    /// separate from the default one.
    /// </summary>
    IPatternProjectDataViewModel GetPatternProjectDataViewModel (IPatternProjectData patternProjectData);

    IPowerTensionSettingsModeViewModel GetPowerTensionSettingsModeViewModel ();

    IPresserFootSystemSideKindViewModel GetPresserFootSystemSideKindViewModel ();

    IPresserFootTypeKindViewModel GetPresserFootTypeKindViewModel ();

    IRasterImageBackgroundModeViewModel GetRasterImageBackgroundModeViewModel ();

    IRasterImageControlDataKindViewModel GetRasterImageControlDataKindViewModel ();

    IRasterViewImageForegroundModeViewModel GetRasterViewImageForegroundModeViewModel ();

    IRibTypeViewModel GetRibTypeViewModel ();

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

    ITableRowRangeMarkViewModel GetTableRowRangeMarkViewModel (ITableRefRowRangeMark value);

    ITakeDownAuxiliaryOpenInstructionViewModel GetTakeDownAuxiliaryOpenInstructionViewModel ();

    IPatternProjectDataViewModel GetTemporaryPatternProjectViewModel (IPatternProjectData patternProjectData);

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
    /// Releases a view model obtained from this factory.
    /// </summary>
    void RemoveViewModel (IRepositoryBindingBase viewModel);

    /// <summary>
    /// Releases the view model belonging to the given data object.
    /// </summary>
    void RemoveViewModelToData (object data);

    IYarnRotationModelViewModel GetYarnRotationModelViewModel ();

    IPlieOrderModelViewModel GetPlieOrderModelViewModel ();

    /// <summary>
    /// Wrapper view models for existing yarn type and texture data, as passed to the yarn dialogs.
    /// </summary>
    IYarnTypeViewModel GetYarnTypeWrapperViewModel (IYarnTypeData yarnTypeData);

    IYarnTextureViewModel GetYarnTextureWrapperViewModel (IYarnTextureData yarnTextureData);

    IColorDefinitionModeViewModel GetColorDefinitionModeViewModel ();
}
