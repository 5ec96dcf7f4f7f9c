/*
 * Models one step mark for search and replace. A mark is either a shaping mark (widening, multi
 * widening, narrowing, multi narrowing or bind off) that carries a knitting element choice and
 * shape settings, or a shape flag copied from a shape flag item. The mark-type constructor sets up
 * a KnittingActionSelectorHelper limited to one module type and a start folder. When the helper
 * reports a new selection, OnSelectedKnittingElementChanged copies its key or id into
 * UnionKeyOrId, which pushes it back to the helper and refreshes RegionizedModuleViewModel.
 * GetShapeFlag folds the chosen look, overlap width and stepping direction into FormFlags
 * according to the mark type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.Common.Enums;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeFlag;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeNarrowingLook;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeOverlapWidthNarrowing;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeOverlapWidthWidening;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeSteppingDirection;
using static Phx.Components.ViewModelFactory.ViewModel;
namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.StepMark;

public class StepMarkItemViewModel : BindingBase, IRepositoryItem
{
    private ShapeNarrowingLook shapeNarrowingLook;

    private ShapeOverlapWidthNarrowing shapeOverlapWidthNarrowing;

    private ShapeOverlapWidthWidening shapeOverlapWidthWidening;

    private ShapeSteppingDirection shapeSteppingDirection;

    private UnionKeKeyOrId unionKeyOrId;

    /// <summary>
    /// These four option view models come from the factory through field initializers, so each item
    /// gets its own set whichever constructor builds it, shape flag items included.
    /// </summary>
    public IShapeNarrowingLookViewModel ShapeNarrowingLookViewModel { get; }
        = Factory.GetShapeNarrowingLookViewModel();

    public IShapeOverlapWidthNarrowingViewModel ShapeOverlapWidthNarrowingViewModel { get; }
        = Factory.GetShapeOverlapWidthNarrowingViewModel();

    public IShapeOverlapWidthWideningViewModel ShapeOverlapWidthWideningViewModel { get; }
        = Factory.GetShapeOverlapWidthWideningViewModel();

    public IShapeSteppingDirectionViewModel ShapeSteppingDirectionViewModel { get; }
        = Factory.GetShapeSteppingDirectionViewModel();

    /// <summary>
    /// Builds a shaping mark. Only this constructor creates KnittingActionSelectorHelper, so
    /// members that use the helper without a null check need an item built here.
    /// </summary>
    public StepMarkItemViewModel(StepMarkViewModel parentViewModel, StepMarkType value)
    {
        IndicatorColor = Colors.Transparent;
        ParentViewModel = parentViewModel;
        StepMarkType = value;
        // The field is written directly, so the default stepping direction is set without raising
        // a change notification.
        this.shapeSteppingDirection = ShapeSteppingDirection.ToRight;
        KnittingActionSelectorHelper = new KnittingActionSelectorHelper(ParentViewModel.PatternProjectDataViewModel);
        // Subscribing here lets a pick made in the selector reach UnionKeyOrId through
        // OnSelectedKnittingElementChanged.
        KnittingActionSelectorHelper.SelectedKnittingElementChanged += OnSelectedKnittingElementChanged;
        // In search mode the database folder and the change-directory entry are hidden, and
        // automatic elements are never allowed in either mode.
        KnittingActionSelectorHelper.ShowDataBaseFolder = !ParentViewModel.IsSearchOption;
        KnittingActionSelectorHelper.IsAutomaticAllowed = false;
        KnittingActionSelectorHelper.ShowChangeDirectoryEntry = !ParentViewModel.IsSearchOption;
        var isKwProject = parentViewModel.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.PatternKw;
        var moduleType = ModuleTypes.Undefined;
        // Each mark type maps to one module type, and outside search mode to a start folder. For
        // example, Narrowing in a PatternKw project gets NarrowingKwVisibleRootFolderId, and in
        // any other project NarrowingFolderId. MultiWidening uses the same folder in both kinds of
        // project.
        switch (value)
        {
            case StepMarkType.Widening:
                moduleType = ModuleTypes.WideningFormModule;
                if (!ParentViewModel.IsSearchOption)
                {
                    KnittingActionSelectorHelper.FolderId =
                        isKwProject ? ConstantId.WideningKwVisibleRootFolderId : ConstantId.WideningFolderId;
                }
                break;
            case StepMarkType.MultiWidening:
                moduleType = ModuleTypes.MultiWideningFormModule;
                if (!ParentViewModel.IsSearchOption)
                {
                    KnittingActionSelectorHelper.FolderId = ConstantId.MultiStepWideningFolderId;
                }
                break;
            case StepMarkType.Narrowing:
                moduleType = ModuleTypes.NarrowingFormModule;
                if (!ParentViewModel.IsSearchOption)
                {
                    KnittingActionSelectorHelper.FolderId =
                        isKwProject ? ConstantId.NarrowingKwVisibleRootFolderId : ConstantId.NarrowingFolderId;
                }
                break;
            case StepMarkType.MultiNarrowing:
                moduleType = ModuleTypes.MultiNarrowingFormModule;
                if (!ParentViewModel.IsSearchOption)
                {
                    KnittingActionSelectorHelper.FolderId = isKwProject
                        ? ConstantId.MultiStepNarrowingKwFolderId
                        : ConstantId.MultiStepNarrowingFolderId;
                }
                break;
            case StepMarkType.BindOff:
                moduleType = ModuleTypes.BindOffFormModule;
                if (!ParentViewModel.IsSearchOption)
                {
                    KnittingActionSelectorHelper.FolderId =
                        isKwProject ? ConstantId.BindOffKwVisibleRootFolderId : ConstantId.BindOffFolderId;
                }
                break;
        }

        // A mark type with no case here leaves the list holding ModuleTypes.Undefined.
        KnittingActionSelectorHelper.AllowedKnittingElementTypes = new List<ModuleTypes> { moduleType };
        // This runs after the switch and overrides any folder set there, so a search always starts
        // at the local root.
        if (ParentViewModel.IsSearchOption)
        {
            KnittingActionSelectorHelper.FolderId = ConstantId.LocalRootId;
        }
    }

    private void SetKnittingTechnology()
    {
        if (ParentViewModel.ParentViewModel.ParentViewModel.SearchTargetStateData is ISinglePatternStateDataBase
            singlePatternStateData)
        {
            var knittingTechnology = singlePatternStateData.SinglePattern.KnittingTechnology;
            foreach (var itm in this.KnittingActionSelectorHelper.KnittingActionItems)
            {
                if (itm.Type == KnittingActionSelectionItemType.KnittingElement)
                {
                    if (itm is KnittingElementSelectionItemViewModel knittingActionItemViewModel)
                    {
                        if (knittingActionItemViewModel.KeyOrId.HasValue)
                        {
                            if (knittingActionItemViewModel.KeyOrId.Value.IsId)
                            {
                                var unionKeKeyOrId = new UnionKeKeyOrId(knittingActionItemViewModel.KeyOrId.Value.Id,
                                    knittingTechnology, MirrorKind.None);
                                knittingActionItemViewModel.UpdateKeyOrId(unionKeKeyOrId);
                            }
                            else
                            {
                                var unionKeKeyOrId = new UnionKeKeyOrId(knittingActionItemViewModel.KeyOrId.Value.Key,
                                    knittingTechnology, MirrorKind.None);
                                knittingActionItemViewModel.UpdateKeyOrId(unionKeKeyOrId);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds a shape flag mark that mirrors the flag item's display values.
    /// KnittingActionSelectorHelper stays null, and GetShapeFlag returns the flag item's own value.
    /// </summary>
    public StepMarkItemViewModel(StepMarkViewModel parentViewModel,
        IShapeFlagItemViewModel shapeFlagItemViewModel)
    {
        ParentViewModel = parentViewModel;
        ShapeFlagItemViewModel = shapeFlagItemViewModel;
        DisplayText = ShapeFlagItemViewModel.DisplayText;
        IndicatorIconResource = ShapeFlagItemViewModel.IndicatorIconResource;
        IndicatorColor = ShapeFlagItemViewModel.IndicatorColor;
        IndicatorText = ShapeFlagItemViewModel.IndicatorText;
        StepMarkType = StepMarkType.ShapeFlag;
    }

    public string DisplayText { get; set; }
    public Color IndicatorColor { get; set; }
    public string IndicatorIconResource { get; set; }
    public string IndicatorText { get; set; }
    /// <summary>
    /// True only for items built by the shape flag constructor, since only that constructor sets
    /// StepMarkType.ShapeFlag.
    /// </summary>
    public bool IsShapeFlagItem => StepMarkType == StepMarkType.ShapeFlag;
    public KnittingActionSelectorHelper KnittingActionSelectorHelper { get; }
    public StepMarkViewModel ParentViewModel { get; }

    /// <summary>
    /// Looks up the selector item whose key or id equals UnionKeyOrId and returns its current
    /// regionized module. It returns null for shape flag items, where the helper is null, and when
    /// no matching element item is found.
    /// </summary>
    public IRegionizedModuleViewModel RegionizedModuleViewModel
    {
        get
        {
            var currentKnittingElementSelectionItemViewModel = KnittingActionSelectorHelper?.KnittingActionItems
                .FirstOrDefault(itm => itm.KeyOrId == UnionKeyOrId) as KnittingElementSelectionItemViewModel;

            return currentKnittingElementSelectionItemViewModel?.CurrentRegionizedModuleViewModel;
        }
    }

    public IShapeFlagItemViewModel ShapeFlagItemViewModel { get; }

    public ShapeNarrowingLook ShapeNarrowingLook
    {
        get => shapeNarrowingLook;
        set
        {
            // Each option setter compares against the current value first, so setting an unchanged
            // value raises no PropertyChanged.
            if (ShapeNarrowingLook == value)
            {
                return;
            }

            this.shapeNarrowingLook = value;
            OnAutoPropertyChanged();
        }
    }

    public ShapeOverlapWidthNarrowing ShapeOverlapWidthNarrowing
    {
        get => shapeOverlapWidthNarrowing;
        set
        {
            if (ShapeOverlapWidthNarrowing == value)
            {
                return;
            }

            this.shapeOverlapWidthNarrowing = value;
            OnAutoPropertyChanged();
        }
    }

    public ShapeOverlapWidthWidening ShapeOverlapWidthWidening
    {
        get => shapeOverlapWidthWidening;
        set
        {
            if (ShapeOverlapWidthWidening == value)
            {
                return;
            }

            this.shapeOverlapWidthWidening = value;
            OnAutoPropertyChanged();
        }
    }

    public ShapeSteppingDirection ShapeSteppingDirection
    {
        get => shapeSteppingDirection;
        set
        {
            if (ShapeSteppingDirection == value)
            {
                return;
            }

            this.shapeSteppingDirection = value;
            OnAutoPropertyChanged();
        }
    }

    public StepMarkType StepMarkType { get; }

    public UnionKeKeyOrId UnionKeyOrId
    {
        get => unionKeyOrId;
        // There is no equality check, so every assignment is pushed to the helper and raises
        // notifications. RegionizedModuleViewModel is notified too because its value is looked up
        // from this key or id.
        set
        {
            this.unionKeyOrId = value;
            KnittingActionSelectorHelper.SetKeyOrId(value, false, false);
            OnAutoPropertyChanged();
            OnPropertyChanged(() => RegionizedModuleViewModel);
        }
    }

    public void ChangeLanguage()
    {
    }

    /// <summary>
    /// Builds the flag by starting from FormFlags.None and layering the settings in nested calls,
    /// innermost first.
    /// </summary>
    public FormFlags GetShapeFlag()
    {
        switch (StepMarkType)
        {
            case StepMarkType.ShapeFlag:
                return ShapeFlagItemViewModel.Value;
            // Both widening kinds encode only overlap width and stepping direction, so
            // ShapeNarrowingLook has no effect on them.
            case StepMarkType.Widening:
            case StepMarkType.MultiWidening:
            {
                return FormFlagsEncoder.SetWideningSteppingDirection(
                    FormFlagsEncoder.SetWideningOverlapWidth(FormFlags.None, ShapeOverlapWidthWidening),
                    ShapeSteppingDirection);
            }
            // Both narrowing kinds encode the look first, then the overlap width, then the
            // stepping direction.
            case StepMarkType.Narrowing:
            case StepMarkType.MultiNarrowing:
            {
                return FormFlagsEncoder.SetNarrowingSteppingDirection(
                    FormFlagsEncoder.SetNarrowingOverlapWidth(
                        FormFlagsEncoder.SetNarrowingLook(FormFlags.None, ShapeNarrowingLook),
                        ShapeOverlapWidthNarrowing),
                    ShapeSteppingDirection);
            }
            // Bind off marks carry no shape settings, and any other mark type also yields
            // FormFlags.None.
            case StepMarkType.BindOff:
                return FormFlags.None;
            default:
                return FormFlags.None;
        }
    }

    /// <summary>
    /// Handles a selection change in the helper by reading the helper's current KeyOrId and finding
    /// the selector item that holds it, in order to reach its regionized module.
    /// </summary>
    private void OnSelectedKnittingElementChanged(object sender, EventArgs eventArgs)
    {
        var newValue = KnittingActionSelectorHelper.KeyOrId;
        var selectedKnittingElementSelectionItemViewModel = KnittingActionSelectorHelper?.KnittingActionItems.FirstOrDefault(itm => itm.KeyOrId == newValue);
        var currentRegionizedModuleViewModel =
            (selectedKnittingElementSelectionItemViewModel as KnittingElementSelectionItemViewModel)
            ?.CurrentRegionizedModuleViewModel;

        if (currentRegionizedModuleViewModel != null &&
            !currentRegionizedModuleViewModel.ParentModuleViewModel.IsAutoKwLayerPossible &&
            (KnittingActionSelectorHelper.KeyOrId?.KnittingLayer == null))
        {
            if (newValue != null)
            {
                if (newValue.Value.IsKey)
                {
                    switch (currentRegionizedModuleViewModel.ParentModuleViewModel.ActiveRegionKind)
                    {
                        // other version: case ModuleRegionKind.MainSide:
                        // other version: case ModuleRegionKind.MainSideVisible:

                        //     newValue = new UnionKeKeyOrId(newValue.Value.Key, KwLayer.Free);
                        //     break;
                        // other version: case ModuleRegionKind.AuxiliarySide:
                        // other version: case ModuleRegionKind.AuxiliarySideVisible:

                        //     newValue = new UnionKeKeyOrId(newValue.Value.Key, KwLayer.Pattern);
                        //     break;
                    }
                }
            }

            if (newValue != null)
            {
                if (newValue.Value.IsId)
                {
                    switch (currentRegionizedModuleViewModel.ParentModuleViewModel.ActiveRegionKind)
                    {
                        // other version: case ModuleRegionKind.MainSide:
                        // other version: case ModuleRegionKind.MainSideVisible:

                        //     newValue = new UnionKeKeyOrId(newValue.Value.Id, KwLayer.Free);
                        //     break;
                        // other version: case ModuleRegionKind.AuxiliarySide:
                        // other version: case ModuleRegionKind.AuxiliarySideVisible:

                        //     newValue = new UnionKeKeyOrId(newValue.Value.Id, KwLayer.Pattern);
                        //     break;
                    }
                }
            }
        }

        // The value is copied only when it is non-null and differs from the stored one. A cleared
        // selection therefore keeps the previous key or id, and a value already held is not
        // written back to the helper again.
        if (UnionKeyOrId != newValue && newValue != null)
        {
            UnionKeyOrId = (UnionKeKeyOrId)newValue;
        }
    }
}
