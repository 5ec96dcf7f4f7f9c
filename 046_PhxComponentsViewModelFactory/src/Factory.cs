/*
 * Keeps a registry that maps objects to their view models and hands those view models out,
 * creating each one on first request. The parameterless getters share GetOrCreateViewModel, which
 * keeps one instance per view model type and registers it with itself as the key. The pattern
 * project and table row range mark getters instead key the view model by the data object passed
 * in, and AddViewModel lets callers register their own pairs. Registered view models that derive
 * from RepositoryBindingBase get ChangeLanguage when TranslationManager raises LanguageChanged,
 * and the removal methods call Cleanup on the view models they drop. The yarn wrapper getters
 * bypass the registry, and separate static helpers change any collection, optionally through
 * ThreadingHelper.SyncToUiThread.
 */
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.Infrastructure;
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
using Phx.Components.ViewModelFactory.StaticRepositories.PresserFootSystemSideKind;
using Phx.Components.ViewModelFactory.StaticRepositories.PresserFootTypeKind;
using Phx.Components.ViewModelFactory.StaticRepositories.RasterImageBackgroundMode;
using Phx.Components.ViewModelFactory.StaticRepositories.RasterImageControlDataKind;
using Phx.Components.ViewModelFactory.StaticRepositories.RasterImageForegroundMode;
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
using Phx.Components.ViewModelFactory.StaticRepositories.Symbol;
using Phx.Components.ViewModelFactory.StaticRepositories.SystemModification;
using Phx.Components.ViewModelFactory.StaticRepositories.SteppingHeight;
using Phx.Components.ViewModelFactory.StaticRepositories.TableColorTypes;
using Phx.Components.ViewModelFactory.StaticRepositories.TakeDownAuxiliaryOpenInstruction;
using Phx.Components.ViewModelFactory.StaticRepositories.WeftYarnFlags;
using Phx.Components.ViewModelFactory.StaticRepositories.WMNType;
using Phx.Components.ViewModelFactory.StaticRepositories.YarnFeedingDirection;
using Phx.Components.ViewModelFactory.StaticRepositories.YarnQualityUnit;
using Phx.Components.ViewModelFactory.StaticRepositories.YarnRotationModel;
using Phx.Components.ViewModelFactory.StaticRepositories.YcType;
using Phx.Translation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.ViewModelFactory;
#nullable enable 

/// <summary>
/// Responsible for all <see cref="IRepositoryBindingBase"/> objects used by the application.
/// </summary>
public class Factory : IFactory
{
    /// <summary>
    /// Selects how the three static collection helpers apply their change: through
    /// ThreadingHelper.SyncToUiThread when true, or directly on the calling thread when false.
    /// Being static readonly, it can be assigned only while the type is statically initialized, so
    /// the choice is fixed for the whole process.
    /// </summary>
    private static readonly bool UseSync;

    /// <summary>
    /// Adds newItem to any collection, not only ones owned by this factory; the helper touches no
    /// factory state.
    /// </summary>
    public static void AddSyncToUiThread<T>(ICollection<T> collection, T newItem)
    {
        if (UseSync)
        {
            // The lambda captures both collection and newItem, so the Add runs inside whatever
            // ThreadingHelper.SyncToUiThread does with the delegate.
            ThreadingHelper.SyncToUiThread(() =>
            {
                collection.Add(newItem);
            });
        }
        else
        {
            collection.Add(newItem);
        }
    }

    public static void ClearSyncToUiThread<T>(ICollection<T> collection)
    {
        if (UseSync)
        {
            // The Clear method group is passed directly as the delegate, so no lambda is needed
            // when no arguments have to be captured.
            ThreadingHelper.SyncToUiThread(collection.Clear);
        }
        else
        {
            collection.Clear();
        }
    }

    public static void RemoveSyncToUiThread<T>(ICollection<T> collection, T itemToRemove)
    {
        if (UseSync)
        {
            // The bool returned by Remove is dropped on both branches, so the caller cannot tell
            // whether itemToRemove was present.
            ThreadingHelper.SyncToUiThread(() => collection.Remove(itemToRemove));
        }
        else
        {
            collection.Remove(itemToRemove);
        }
    }

    #region Private

    /// <summary>
    /// Key is either a data object (pattern project data, row range mark, or whatever AddViewModel
    /// was given) or, for the types built by GetOrCreateViewModel, the view model itself. Keys are
    /// compared with the default comparer, so key identity follows the key type's Equals and
    /// GetHashCode.
    /// </summary>
    private readonly Dictionary<object, IRepositoryBindingBase> viewModels = [];

    #endregion

    #region ctor

    /// <summary>
    /// Subscribing here means every later language switch reaches all view models registered at
    /// that moment, including those added after construction, because OnLanguageChanged walks the
    /// dictionary each time.
    /// </summary>
    public Factory()
    {
        TranslationManager.LanguageChanged += OnLanguageChanged;
    }


    #endregion

    /// <summary>
    /// Returns the single cached OptionManagementViewModel, built on first call and reused until it
    /// is removed from the registry.
    /// </summary>
    public IOptionManagementViewModel GetOptionManagementViewModel()
    {
        return GetOrCreateViewModel<OptionManagementViewModel>();
    }

    public IDrawingBusinessRepositoryViewModel GetDrawingBusinessRepositoryViewModel()
    {
        return GetOrCreateViewModel<DrawingBusinessRepositoryViewModel>();
    }

    /// <summary>
    /// Looks the entry up by value, so it works for both data-keyed and self-keyed view models.
    /// ContainsValue and the FirstOrDefault scan are both linear in the number of registered view
    /// models.
    /// </summary>
    public void RemoveViewModel(IRepositoryBindingBase viewModel)
    {
        if (viewModels.ContainsValue(viewModel))
        {
            // The first entry whose value equals viewModel supplies the key to remove; if the same
            // view model were stored under two keys, only that first entry would go.
            var viewmodelBin = viewModels.FirstOrDefault(itm => Equals(itm.Value, viewModel));
            ((viewModel as RepositoryBindingBase))?.Cleanup();
            // After removal, the next getter call for a self-keyed type builds a fresh instance,
            // and for a data-keyed one builds a new view model for the same data.
            viewModels.Remove(viewmodelBin.Key);
        }
    }

    /// <summary>
    /// The direct cast requires every registered value to implement ICleanup; the null-conditional
    /// call only skips null values.
    /// </summary>
    public void RemoveAllViewModelsForUnitTest()
    {
        foreach (var model in viewModels)
        {
            ((ICleanup)model.Value)?.Cleanup();
        }
        // Clearing afterwards means the next getter calls start from an empty registry.
        viewModels.Clear();
    }

    /// <summary>
    /// Removes the view model registered for a data object, calling Cleanup on it first when it is
    /// a RepositoryBindingBase; nothing happens when the data has no entry.
    /// </summary>
    public void RemoveViewModelToData(object data)
    {
        if (viewModels.ContainsKey(data))
        {
            // The == here compares object references, since both sides are typed as object.
            var viewmodelBin = viewModels.FirstOrDefault(itm => itm.Key == data);
            ((viewmodelBin.Value as RepositoryBindingBase))?.Cleanup();
            viewModels.Remove(viewmodelBin.Key);
        }
    }

    /// <summary>
    /// Registers a caller-built view model for a data object only when neither the key nor the view
    /// model is already present; otherwise the call is silently ignored, with no replacement and no
    /// Cleanup of either object.
    /// </summary>
    public void AddViewModel(RepositoryBindingBase viewModel, object data)
    {
        if (!viewModels.ContainsKey(data) && !viewModels.ContainsValue(viewModel))
        {
            viewModels.Add(data, viewModel);
        }
    }

    /// <summary>
    /// Only values that are RepositoryBindingBase receive ChangeLanguage; other
    /// IRepositoryBindingBase implementations are skipped without error.
    /// </summary>
    private void OnLanguageChanged(object? sender, EventArgs e)
    {
        foreach (var model in viewModels)
        {
            (model.Value as RepositoryBindingBase)?.ChangeLanguage();
        }
    }

    /// <summary>
    /// Gives one instance per view model type for this factory: the first call creates and
    /// registers it, and later calls return the same object until it is removed.
    /// </summary>
    private T GetOrCreateViewModel<T>() where T : IRepositoryBindingBase
    {
        // OfType matches derived types too, so a registered subclass of T would be returned
        // instead of a new T. The search is a linear scan over all registered values.
        var existing = viewModels.Values.OfType<T>().FirstOrDefault();
        if (existing != null) return existing;

        // Activator.CreateInstance needs T to have a public parameterless constructor, and a
        // constructor that throws propagates to the caller with nothing registered.
        var obj = (IRepositoryBindingBase)Activator.CreateInstance(typeof(T))!;

        // The instance is its own key, so RemoveViewModel finds it by value and
        // RemoveViewModelToData would need the view model itself as the data argument.
        viewModels.Add(obj, obj);

        return (T)obj;
    }

    #region GetViewModel Methods

    /// <summary>
    /// Returns null for null data; otherwise reuses the view model already registered for this data
    /// object, or creates one in Project mode and registers it under the data.
    /// </summary>
    public IPatternProjectDataViewModel GetPatternProjectDataViewModel(IPatternProjectData patternProjectData)
    {
        if (patternProjectData == null)
        {
            return null;
        }

        // The lookup ignores mode: if the same data was first wrapped by the setup editor or
        // temporary getter, that view model comes back here with its original mode, not Project.
        if (viewModels.TryGetValue(patternProjectData, out IRepositoryBindingBase? viewModel))
        {
            // The cast assumes the entry was made by one of the pattern project getters; a
            // different view model registered for this data through AddViewModel would make it
            // throw InvalidCastException.
            return (PatternProjectDataViewModel)viewModel;
        }

        PatternProjectDataViewModel vm = new PatternProjectDataViewModel(patternProjectData, PatternProjectMode.Project);
        viewModels.Add(patternProjectData, vm);
        return vm;
    }

    /// <summary>
    /// Scans the registry for a PatternProjectDataViewModel in Project mode and returns null when
    /// none is registered. With several Project-mode view models, which one is returned depends on
    /// the dictionary's enumeration order.
    /// </summary>
    [JetBrains.Annotations.CanBeNull]
    public PatternProjectDataViewModel GetPrimaryPatternProjectDataViewModel()
    {
        foreach (var model in viewModels)
        {
            if (model.Value is PatternProjectDataViewModel pm && pm.PatternProjectMode == PatternProjectMode.Project)
            {
                return pm;
            }
        }

        // There is no project data view model
        return null;
    }

    /// <summary>
    /// Builds a new wrapper on every call with a null first argument and does not register it, so
    /// it gets no language-change notification and the removal methods never clean it up.
    /// </summary>
    public IYarnTypeViewModel GetYarnTypeWrapperViewModel(IYarnTypeData yarnTypeData)
    {
        return new YarnTypeViewModel(null, yarnTypeData);
    }

    /// <summary>
    /// Same unregistered, per-call pattern as the yarn type wrapper, applied to texture data.
    /// </summary>
    public IYarnTextureViewModel GetYarnTextureWrapperViewModel(IYarnTextureData yarnTextureData)
    {
        return new YarnTextureViewModel(null, yarnTextureData);
    }

    /// <summary>
    /// Same lookup-or-create flow as GetPatternProjectDataViewModel, but new view models start in
    /// SetupEditor mode. For example, calling this with data d and then
    /// GetPatternProjectDataViewModel(d) returns the SetupEditor instance both times.
    /// </summary>
    public IPatternProjectDataViewModel GetSetupEditorPatternProjectDataViewModel(IPatternProjectData patternProjectData)
    {
        if (patternProjectData == null)
        {
            return null;
        }

        if (viewModels.TryGetValue(patternProjectData, out IRepositoryBindingBase? viewModel))
        {
            return (PatternProjectDataViewModel)viewModel;
        }

        PatternProjectDataViewModel vm = new PatternProjectDataViewModel(patternProjectData, PatternProjectMode.SetupEditor);
        viewModels.Add(patternProjectData, vm);
        return vm;
    }

    /// <summary>
    /// Same lookup-or-create flow, creating in Temporary mode; because the key is the data object,
    /// a temporary project stays registered until it is removed explicitly.
    /// </summary>
    public IPatternProjectDataViewModel GetTemporaryPatternProjectViewModel(IPatternProjectData patternProjectData)
    {
        if (patternProjectData == null)
        {
            return null;
        }

        if (viewModels.TryGetValue(patternProjectData, out IRepositoryBindingBase? viewModel))
        {
            return (PatternProjectDataViewModel)viewModel;
        }

        PatternProjectDataViewModel vm = new PatternProjectDataViewModel(patternProjectData, PatternProjectMode.Temporary);
        viewModels.Add(patternProjectData, vm);
        return vm;
    }

    /// <summary>
    /// Gives one view model per row range mark object: null in, null out; a mark already seen
    /// returns its cached view model; otherwise a new one is created and registered under the mark.
    /// </summary>
    public ITableRowRangeMarkViewModel GetTableRowRangeMarkViewModel(ITableRefRowRangeMark value)
    {
        if (value is null)
        {
            return null;
        }

        if (viewModels.TryGetValue(value, out IRepositoryBindingBase viewModel))
        {
            // The cast to the interface succeeds only if the entry for this mark implements
            // ITableRowRangeMarkViewModel, which holds for entries created below.
            return (ITableRowRangeMarkViewModel)viewModel;
        }

        TableRowRangeMarkViewModel vm = new TableRowRangeMarkViewModel(value);
        viewModels.Add(value, vm);
        return vm;
    }

    /// <summary>
    /// This and the following parameterless getters each delegate to GetOrCreateViewModel, so every
    /// call for a given type returns the same cached instance until it is removed.
    /// </summary>
    public IShapeInputUnitViewModel GetShapeInputUnitViewModel()
    {
        return GetOrCreateViewModel<ShapeInputUnitViewModel>();
    }
    public ITakeDownAuxiliaryOpenInstructionViewModel GetTakeDownAuxiliaryOpenInstructionViewModel()
    {
        return GetOrCreateViewModel<TakeDownAuxiliaryOpenInstructionViewModel>();
    }
    public IControlDataGroupKindViewModel GetControlDataGroupViewModel()
    {
        return GetOrCreateViewModel<ControlDataGroupKindViewModel>();
    }
    public IToolTipConfigurationCategoryViewModel GetToolTipConfigurationCategoryViewModel()
    {
        return GetOrCreateViewModel<ToolTipConfigurationCategoryViewModel>();
    }
    public IModuleSubTypesViewModel GetModuleSubTypesViewModel()
    {
        return GetOrCreateViewModel<ModuleSubTypesViewModel>();
    }
    public IToolTipConfigurationControlKindViewModel GetToolTipConfigurationControlKindViewModel()
    {
        return GetOrCreateViewModel<ToolTipConfigurationControlKindViewModel>();
    }
    public IToolTipConfigurationDrawingTypeViewModel GetToolTipConfigurationDrawingTypeViewModel()
    {
        return GetOrCreateViewModel<ToolTipConfigurationDrawingTypeViewModel>();
    }
    public IToolTipConfigurationNeedleKindViewModel GetToolTipConfigurationNeedleKindViewModel()
    {
        return GetOrCreateViewModel<ToolTipConfigurationNeedleKindViewModel>();
    }
    public IPlieModelKindViewModel GetPlieModelKindViewModel()
    {
        return GetOrCreateViewModel<PlieModelKindViewModel>();
    }
    public IDirectionTypeViewModel GetDirectionTypeViewModel()
    {
        return GetOrCreateViewModel<DirectionTypeViewModel>();
    }
    public IFabricTypeViewModel GetFabricTypeViewModel()
    {
        return GetOrCreateViewModel<FabricTypeViewModel>();
    }
    public IFancyStitchModeViewModel GetFancyStitchModeViewModel()
    {
        return GetOrCreateViewModel<FancyStitchModeViewModel>();
    }
    public IGradientModeKindViewModel GetGradientModeKindViewModel()
    {
        return GetOrCreateViewModel<GradientModeKindViewModel>();
    }
    public ISintralExecutionDefinitionTypeViewModel GetSintralExecutionDefinitionTypeViewModel()
    {
        return GetOrCreateViewModel<SintralExecutionDefinitionTypeViewModel>();
    }
    public ISintralInstructionPositionViewModel GetSintralInstructionPositionViewModel()
    {
        return GetOrCreateViewModel<SintralInstructionPositionViewModel>();
    }
    public IRasterImageBackgroundModeViewModel GetRasterImageBackgroundModeViewModel()
    {
        return GetOrCreateViewModel<RasterImageBackgroundModeViewModel>();
    }
    public IRasterImageControlDataKindViewModel GetRasterImageControlDataKindViewModel()
    {
        return GetOrCreateViewModel<RasterImageControlDataKindViewModel>();
    }
    public IRasterViewImageForegroundModeViewModel GetRasterViewImageForegroundModeViewModel()
    {
        return GetOrCreateViewModel<RasterViewImageForegroundModeViewModel>();
    }
    public ILinkingRowPositionKindViewModel GetLinkingRowPositionKindViewModel()
    {
        return GetOrCreateViewModel<LinkingRowPositionKindViewModel>();
    }
    public ISteppingHeightViewModel GetSteppingHeightViewModel()
    {
        return GetOrCreateViewModel<SteppingHeightViewModel>();
    }
    public ICycleBehaviorTypeViewModel GetCycleBehaviorTypeViewModel()
    {
        return GetOrCreateViewModel<CycleBehaviorTypeViewModel>();
    }
    public IColumnCycleBehaviorTypeViewModel GetColumnCycleBehaviorTypeViewModel()
    {
        return GetOrCreateViewModel<ColumnCycleBehaviorTypeViewModel>();
    }
    /// <summary>
    /// Each shape-related getter gets its own cache entry, because instances are matched by type
    /// and not by interface.
    /// </summary>
    public IShapeCurveTypeViewModel GetShapeCurveTypeViewModel()
    {
        return GetOrCreateViewModel<ShapeCurveTypeViewModel>();
    }
    public IShapeMultiStepJagTypeViewModel GetShapeMultiStepJagTypeViewModel()
    {
        return GetOrCreateViewModel<ShapeMultiStepJagTypeViewModel>();
    }
    public IShapeLineFunctionTypeViewModel GetShapeLineFunctionTypeViewModel()
    {
        return GetOrCreateViewModel<ShapeLineFunctionTypeViewModel>();
    }

    public IShapeSideViewModel GetShapeSideViewModel()
    {
        return GetOrCreateViewModel<ShapeSideViewModel>();
    }
    public IShapeSteppingDirectionViewModel GetShapeSteppingDirectionViewModel()
    {
        return GetOrCreateViewModel<ShapeSteppingDirectionViewModel>();
    }
    public ITableColorTypesViewModel GetTableColorTypesViewModel()
    {
        return GetOrCreateViewModel<TableColorTypesViewModel>();
    }
    public IKnittingElementTypesViewModel GetKnittingElementTypesViewModel()
    {
        return GetOrCreateViewModel<KnittingElementTypesViewModel>();
    }
    public IModuleTypesViewModel GetModuleTypesViewModel()
    {
        return GetOrCreateViewModel<ModuleTypesViewModel>();
    }
    public IKnittingElementRegionKindViewModel GetKnittingElementRegionKindViewModel()
    {
        return GetOrCreateViewModel<KnittingElementRegionKindViewModel>();
    }
    public IShapeFlagViewModel GetShapeFlagViewModel()
    {
        return GetOrCreateViewModel<ShapeFlagViewModel>();
    }
    public ISystemModificationViewModel GetSystemModificationViewModel()
    {
        return GetOrCreateViewModel<SystemModificationViewModel>();
    }
    public IKnittingTechnologyViewModel GetKnittingTechnologyViewModel()
    {
        return GetOrCreateViewModel<KnittingTechnologyViewModel>();
    }
    public IKwLayerViewModel GetKwLayerViewModel()
    {
        return GetOrCreateViewModel<KwLayerViewModel>();
    }
    public IMirrorKindViewModel GetMirrorKindViewModel()
    {
        return GetOrCreateViewModel<MirrorKindViewModel>();
    }
    public IPowerTensionSettingsModeViewModel GetPowerTensionSettingsModeViewModel()
    {
        return GetOrCreateViewModel<PowerTensionSettingsModeViewModel>();
    }
    public IYcTypeViewModel GetYcTypeViewModel()
    {
        return GetOrCreateViewModel<YcTypeViewModel>();
    }
    public IShapeInputTypeViewModel GetShapeInputTypeViewModel()
    {
        return GetOrCreateViewModel<ShapeInputTypeViewModel>();
    }
    public IShapeOverlapWidthWideningViewModel GetShapeOverlapWidthWideningViewModel()
    {
        return GetOrCreateViewModel<ShapeOverlapWidthWideningViewModel>();
    }
    public IShapeOverlapWidthNarrowingViewModel GetShapeOverlapWidthNarrowingViewModel()
    {
        return GetOrCreateViewModel<ShapeOverlapWidthNarrowingViewModel>();
    }
    public IShapeNarrowingLookViewModel GetShapeNarrowingLookViewModel()
    {
        return GetOrCreateViewModel<ShapeNarrowingLookViewModel>();
    }
    public IKnittingRangeEndViewModel GetKnittingRangeEndViewModel()
    {
        return GetOrCreateViewModel<KnittingRangeEndViewModel>();
    }
    public IShapeElementTypeViewModel GetShapeElementTypeViewModel()
    {
        return GetOrCreateViewModel<ShapeElementTypeViewModel>();
    }
    public IHeightCalculationKindViewModel GetHeightCalculationKindViewModel()
    {
        return GetOrCreateViewModel<HeightCalculationKindViewModel>();
    }
    public IYarnRotationModelViewModel GetYarnRotationModelViewModel()
    {
        return GetOrCreateViewModel<YarnRotationModelViewModel>();
    }
    public IPlieOrderModelViewModel GetPlieOrderModelViewModel()
    {
        return GetOrCreateViewModel<PlieOrderModelViewModel>();
    }
    public IClampKindViewModel GetClampKindViewModel()
    {
        return GetOrCreateViewModel<ClampKindViewModel>();
    }
    public IOperationModeViewModel GetOperationModeViewModel()
    {
        return GetOrCreateViewModel<OperationModeViewModel>();
    }
    public IClampRowKindViewModel GetClampRowKindViewModel()
    {
        return GetOrCreateViewModel<ClampRowKindViewModel>();
    }
    public IColorDefinitionModeViewModel GetColorDefinitionModeViewModel()
    {
        return GetOrCreateViewModel<ColorDefinitionModeViewModel>();
    }
    public IJacquardPictureSideViewModel GetJacquardPictureSideViewModel()
    {
        return GetOrCreateViewModel<JacquardPictureSideViewModel>();
    }
    public IJacquardUseColorsViewModel GetJacquardUseColorsViewModel()
    {
        return GetOrCreateViewModel<JacquardUseColorsViewModel>();
    }
    public IKnitInSettingViewModel GetKnitInSettingViewModel()
    {
        return GetOrCreateViewModel<KnitInSettingViewModel>();
    }
    public IJacquardUseOfStitchLengthViewModel GetJacquardUseOfStitchLengthViewModel()
    {
        return GetOrCreateViewModel<JacquardUseOfStitchLengthViewModel>();
    }
    public INeedleActionViewModel GetNeedleActionViewModel()
    {
        return GetOrCreateViewModel<NeedleActionViewModel>();
    }
    /// <summary>
    /// A caller that passes this instance to RemoveViewModel triggers its Cleanup; any later call
    /// here builds and registers a new instance instead.
    /// </summary>
    public ISymbolViewModel GetSymbolViewModel()
    {
        return GetOrCreateViewModel<SymbolViewModel>();
    }
    public IYarnQualityUnitViewModel GetYarnQualityUnitViewModel()
    {
        return GetOrCreateViewModel<YarnQualityUnitViewModel>();
    }
    public IYarnFeedingDirectionViewModel GetYarnFeedingDirectionViewModel()
    {
        return GetOrCreateViewModel<YarnFeedingDirectionViewModel>();
    }
    public IShapeMarkLinePosViewModel GetShapeMarkLinePosViewModel()
    {
        return GetOrCreateViewModel<ShapeMarkLinePosViewModel>();
    }
    public IBeltActionTypeViewModel GetBeltActionTypeViewModel()
    {
        return GetOrCreateViewModel<BeltActionTypeViewModel>();
    }
    public IShapeMarkAlignmentViewModel GetShapeMarkAlignmentViewModel()
    {
        return GetOrCreateViewModel<ShapeMarkAlignmentViewModel>();
    }
    public IRibTypeViewModel GetRibTypeViewModel()
    {
        return GetOrCreateViewModel<RibTypeViewModel>();
    }
    public IPresserFootTypeKindViewModel GetPresserFootTypeKindViewModel()
    {
        return GetOrCreateViewModel<PresserFootTypeKindViewModel>();
    }
    public IPresserFootSystemSideKindViewModel GetPresserFootSystemSideKindViewModel()
    {
        // The type is named with its full namespace, so the instance created and cached is the one
        // declared in the PresserFootTypeKind namespace, whatever the imported namespaces would
        // bind the short name to.
        return GetOrCreateViewModel<Phx.Components.ViewModelFactory.StaticRepositories.PresserFootTypeKind.PresserFootSystemSideKindViewModel>();
    }
    public IWeftYarnFlagsViewModel GetWeftYarnFlagsViewModel()
    {
        return GetOrCreateViewModel<WeftYarnFlagsViewModel>();
    }
    public ISingleShapeKindViewModel GetSingleShapeKindViewModel()
    {
        return GetOrCreateViewModel<SingleShapeKindViewModel>();
    }
    public ISingleShapePositionAtBodyViewModel GetSingleShapePositionAtBodyViewModel()
    {
        return GetOrCreateViewModel<SingleShapePositionAtBodyViewModel>();
    }
    /// <summary>
    /// Like the other parameterless getters, the first call registers the instance, so from then on
    /// it receives ChangeLanguage on every language switch.
    /// </summary>
    public IWmnTypeViewModel GetWmnTypeViewModel()
    {
        return GetOrCreateViewModel<WmnTypeViewModel>();
    }
    #endregion
}
