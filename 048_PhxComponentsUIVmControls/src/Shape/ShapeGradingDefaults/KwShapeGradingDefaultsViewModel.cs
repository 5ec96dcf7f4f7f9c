/*
 * Builds six knitting-element selectors (narrowing, multi-step narrowing, widening, multi-step
 * widening, fade-out and jacquard fade-out) for kw-machine shape grading defaults, and keeps them
 * in step with the inherited DefaultShapeLineValuesViewModel. The constructor creates each
 * selector from the pattern project data view model and configures it through
 * InitKnittingElementSelector with a start folder, allowed module types and a change handler. It
 * then loads the stored defaults into the selectors with UpdateKnittingElementHelper. When a
 * selection changes, the matching handler reads the selector's KeyOrId and passes it, with IsGks,
 * to ShapeKnittingElementChangeHelper to update the defaults. Cleanup detaches those handlers and
 * cleans up the selectors, and OnLanguageChanged refreshes their texts.
 */
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;

#pragma warning disable 108

namespace Phx.Components.UI.VmControls.Shape.ShapeGradingDefaults
{
    using System;
    using System.Collections.Generic;
    using Data;
    using Data.Models.PhxProject;
    using Phx.Components.Common.VmControls.Controls.ComboBox.ViewModel;
    using Data.PatternData;
    using Data.PatternData.KnittingElements;
    using UI.VmControls.Common.KnittingActionSelector.ComboBox;
    using ViewModelFactory;

    /// <summary>
    ///     Represents a ViewModel that contains all default knitting elements. Used for ShapeGrading options,
    ///     which are available for knitting with a kw-machine.
    /// </summary>
    [HelpTopic(HelpTopicId.KwShapeGradingDefaults)]
    public class KwShapeGradingDefaultsViewModel : ShapeGradingDefaultsBaseViewModel
    {
        /// <summary>
        /// Taken from the grading properties view model; the constructor reaches the pattern
        /// project data view model through it for the stitch length table and for every selector.
        /// </summary>
        private IGradingDataViewModel GradingDataViewModel { get; }

        #region ctor

        /// <summary>
        ///     Initializes a new instance of the <see cref="KwShapeGradingDefaultsViewModel" /> class.
        /// </summary>
        /// <param name="gradingPropertiesDataViewModel">The grading properties data view model.</param>
        /// <param name="isUsedInProject">True if viewModel is intent to be used in project.</param>
        public KwShapeGradingDefaultsViewModel(IGradingPropertiesDataViewModel gradingPropertiesDataViewModel, bool isUsedInProject)
            : base(gradingPropertiesDataViewModel, isUsedInProject)
        {
            // Must be assigned first, because each following statement reads the shape collection
            // and pattern project through this property.
            GradingDataViewModel = gradingPropertiesDataViewModel.GradingDataViewModel;

            TableStitchLengthViewModel = GradingDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel.TableStitchLengthViewModel;

            // Computed once and passed to every InitKnittingElementSelector call as
            // canLocalizeKnittingElements, so localizing elements is allowed only when the pattern
            // project is not temporary.
            var isUsedInProjectEdit = !gradingPropertiesDataViewModel.GradingDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel.IsTemporary;
            KnittingActionComboBoxNarrowingViewModel = new KnittingActionComboBoxViewModel(GradingDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel);
            // Each selector is created first and then configured, because
            // InitKnittingElementSelector dereferences its KnittingActionSelectorHelper. The
            // narrowing list is restricted to NarrowingFormModule and opens in its own kw folder.
            InitKnittingElementSelector(KnittingActionComboBoxNarrowingViewModel, true, ConstantId.NarrowingKwVisibleRootFolderId, OnNarrowingSelectedKeChanged, new List<ModuleTypes>() { ModuleTypes.NarrowingFormModule /* , ModuleTypes.KnittingElementRootFolder (other version) */ }, isUsedInProjectEdit);
            KnittingActionComboBoxMultiStepNarrowingViewModel = new KnittingActionComboBoxViewModel(GradingDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel);
            InitKnittingElementSelector(KnittingActionComboBoxMultiStepNarrowingViewModel, true, ConstantId.MultiStepNarrowingKwFolderId, OnMultiStepNarrowingSelectedKeChanged, new List<ModuleTypes>() { ModuleTypes.MultiNarrowingFormModule /* , ModuleTypes.KnittingElementRootFolder (other version) */ }, isUsedInProjectEdit);
            KnittingActionComboBoxWideningViewModel = new KnittingActionComboBoxViewModel(GradingDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel);
            InitKnittingElementSelector(KnittingActionComboBoxWideningViewModel, true, ConstantId.WideningKwVisibleRootFolderId, OnWideningSelectedKeChanged, new List<ModuleTypes>() { ModuleTypes.WideningFormModule /* , ModuleTypes.KnittingElementRootFolder (other version) */ }, isUsedInProjectEdit);
            KnittingActionComboBoxMultiStepWideningViewModel = new KnittingActionComboBoxViewModel(GradingDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel);
            InitKnittingElementSelector(KnittingActionComboBoxMultiStepWideningViewModel, true, ConstantId.MultiStepNarrowingKwFolderId, OnMultiStepWideningSelectedKeChanged, new List<ModuleTypes>() { ModuleTypes.MultiWideningFormModule /* , ModuleTypes.KnittingElementRootFolder (other version) */ }, isUsedInProjectEdit);
            // The fade-out selector also lists pattern elements and allows only the PatternElement
            // module type. Its handler therefore has to tell pattern elements apart from knitting
            // elements.
            KnittingActionComboBoxFadeOutViewModel = new KnittingActionComboBoxViewModel(GradingDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel) { KnittingActionSelectorHelper = { ShowPatternElements = true } };
            InitKnittingElementSelector(KnittingActionComboBoxFadeOutViewModel, true, ConstantId.FadeOutKwFolderId, OnFadeOutSelectedKeChanged, new List<ModuleTypes>() { /* other version: ModuleTypes.KnittingElementInvalid, ModuleTypes.KnittingElementRootFolder (no such module types here), */ ModuleTypes.PatternElement }, isUsedInProjectEdit);
            KnittingActionComboBoxFadeOutViewModel.KnittingActionSelectorHelper.ShowPatternElements = true;
            KnittingActionComboBoxFadeOutJacquardViewModel = new KnittingActionComboBoxViewModel(GradingDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel);
            // The jacquard fade-out selector stores a knitting element, not a pattern element, so
            // it allows knitting elements without a module type of their own.
            InitKnittingElementSelector(KnittingActionComboBoxFadeOutJacquardViewModel, true, ConstantId.FadeOutJacquardKwFolderId, OnFadeOutJacquardSelectedKeChanged, new List<ModuleTypes>() { /* other version: ModuleTypes.KnittingElementInvalid, ModuleTypes.KnittingElementRootFolder (no such module types here), */ ModuleTypes.Undefined }, isUsedInProjectEdit);

            // Runs last, after every selector exists and has its handler attached, so the
            // selectors show the defaults already stored in DefaultShapeLineValuesViewModel.
            UpdateKnittingElementHelper();
        }
        #endregion

        #region Methods
        /// <inheritdoc />
        public override void Cleanup()
        {
            // Removes exactly the six handlers added in the constructor, one per selector, so the
            // selectors no longer hold references back to this instance. Then the selectors are
            // cleaned up, and base.Cleanup runs last.
            KnittingActionComboBoxFadeOutViewModel.SelectedKnittingElementChanged -= OnFadeOutSelectedKeChanged;
            KnittingActionComboBoxFadeOutJacquardViewModel.SelectedKnittingElementChanged -= OnFadeOutJacquardSelectedKeChanged;
            KnittingActionComboBoxMultiStepWideningViewModel.SelectedKnittingElementChanged -= OnMultiStepWideningSelectedKeChanged;
            KnittingActionComboBoxWideningViewModel.SelectedKnittingElementChanged -= OnWideningSelectedKeChanged;
            KnittingActionComboBoxMultiStepNarrowingViewModel.SelectedKnittingElementChanged -= OnMultiStepNarrowingSelectedKeChanged;
            KnittingActionComboBoxNarrowingViewModel.SelectedKnittingElementChanged -= OnNarrowingSelectedKeChanged;
            KnittingActionComboBoxFadeOutViewModel.Cleanup();
            KnittingActionComboBoxFadeOutJacquardViewModel.Cleanup();
            KnittingActionComboBoxMultiStepNarrowingViewModel.Cleanup();
            KnittingActionComboBoxNarrowingViewModel.Cleanup();
            KnittingActionComboBoxWideningViewModel.Cleanup();
            KnittingActionComboBoxMultiStepWideningViewModel.Cleanup();
            base.Cleanup();
        }

        /// <inheritdoc/>
        public override void OnLanguageChanged()
        {
            // Raises a change for DefaultShapeLineValuesViewModel so bindings re-read it. The
            // null-conditional calls then refresh each selector's texts and skip any selector or
            // helper that is null.
            OnPropertyChanged(() => DefaultShapeLineValuesViewModel);
            KnittingActionComboBoxNarrowingViewModel?.KnittingActionSelectorHelper?.OnLanguageChanged();
            KnittingActionComboBoxMultiStepNarrowingViewModel?.KnittingActionSelectorHelper?.OnLanguageChanged();
            KnittingActionComboBoxWideningViewModel?.KnittingActionSelectorHelper?.OnLanguageChanged();
            KnittingActionComboBoxFadeOutViewModel?.KnittingActionSelectorHelper?.OnLanguageChanged();
            KnittingActionComboBoxFadeOutJacquardViewModel?.KnittingActionSelectorHelper?.OnLanguageChanged();
            KnittingActionComboBoxMultiStepWideningViewModel?.KnittingActionSelectorHelper?.OnLanguageChanged();

            base.OnLanguageChanged();
        }

        /// <summary>
        /// Shared setup for all six selectors. It hides the empty and default entries, clears the
        /// default value and sets the allowed module types, start folder and localization flag.
        /// Last, it subscribes the given handler to SelectedKnittingElementChanged, which Cleanup
        /// must unsubscribe again. Every call in the constructor passes true for
        /// showChangeDirectory.
        /// </summary>
        private static void InitKnittingElementSelector(KnittingActionComboBoxViewModel knittingActionComboBoxViewModel,
                                                        bool showChangeDirectory,
                                                        Guid defaultFolder,
                                                        EventHandler knittingElementChangedHandler,
                                                        IList<ModuleTypes> allowedKnittingElementTypes,
                                                        bool canLocalizeKnittingElements)
        {
            knittingActionComboBoxViewModel.KnittingActionSelectorHelper.AllowedKnittingElementTypes = allowedKnittingElementTypes;
            knittingActionComboBoxViewModel.KnittingActionSelectorHelper.ShowChangeDirectoryEntry = showChangeDirectory;
            knittingActionComboBoxViewModel.KnittingActionSelectorHelper.ShowEmptyEntry = false;
            knittingActionComboBoxViewModel.KnittingActionSelectorHelper.ShowDefaultEntry = false;
            knittingActionComboBoxViewModel.KnittingActionSelectorHelper.EmptyEntryKeyOrId = new UnionKeKeyOrId(Guid.Empty);
            knittingActionComboBoxViewModel.KnittingActionSelectorHelper.DefaultKeyOrIdValue = null;
            knittingActionComboBoxViewModel.KnittingActionSelectorHelper.FolderId = defaultFolder;
            knittingActionComboBoxViewModel.KnittingActionSelectorHelper.CanLocalizeElements = canLocalizeKnittingElements;
            knittingActionComboBoxViewModel.SelectedKnittingElementChanged += knittingElementChangedHandler;
        }

        /// <summary>
        /// Does nothing while the selector has no KeyOrId. If the selected action is a pattern
        /// element, the union key is converted to a pattern element key and stored as the fade-out
        /// pattern element. Otherwise the key is stored as a fade-out knitting element, which also
        /// happens when SelectedKnittingAction is null, because the null-conditional comparison is
        /// then false.
        /// </summary>
        private void OnFadeOutSelectedKeChanged(object sender, EventArgs e)
        {
            if (KnittingActionComboBoxFadeOutViewModel.KnittingActionSelectorHelper.KeyOrId.HasValue)
            {
                var keyOrId = KnittingActionComboBoxFadeOutViewModel.KnittingActionSelectorHelper.KeyOrId.Value;
                if (KnittingActionComboBoxFadeOutViewModel.KnittingActionSelectorHelper.SelectedKnittingAction?.Type == Common.KnittingActionSelector.Helper.KnittingActionSelectionItemType.PatternElement)
                {
                    ShapeKnittingElementChangeHelper.HandleShapeElementDefaultFadeOutPatternElementChange(DefaultShapeLineValuesViewModel, UnionKeyOrIdConverter.ConvertKeKeyOrIdToPatternElementKeyOrId(keyOrId), IsGks);
                }
                else
                {
                    ShapeKnittingElementChangeHelper.HandleShapeElementDefaultFadeOutKnittingElementChange(DefaultShapeLineValuesViewModel, keyOrId, IsGks);
                }
            }
        }

        /// <summary>
        /// Forwards the jacquard fade-out selection only when a KeyOrId is present, so clearing the
        /// selector leaves the stored default unchanged.
        /// </summary>
        private void OnFadeOutJacquardSelectedKeChanged(object sender, EventArgs e)
        {
            if (KnittingActionComboBoxFadeOutJacquardViewModel.KnittingActionSelectorHelper.KeyOrId.HasValue)
            {
                var keyOrId = KnittingActionComboBoxFadeOutJacquardViewModel.KnittingActionSelectorHelper.KeyOrId.Value;
                ShapeKnittingElementChangeHelper.HandleShapeElementDefaultFadeOutJacquardKnittingElementChange(DefaultShapeLineValuesViewModel, keyOrId, IsGks);
            }
        }

        /// <summary>
        /// The same pattern as the other handlers: with no KeyOrId nothing is written, otherwise
        /// the key goes to the multi-step narrowing default.
        /// </summary>
        private void OnMultiStepNarrowingSelectedKeChanged(object sender, EventArgs e)
        {
            if (KnittingActionComboBoxMultiStepNarrowingViewModel.KnittingActionSelectorHelper.KeyOrId.HasValue)
            {
                var keyOrId = KnittingActionComboBoxMultiStepNarrowingViewModel.KnittingActionSelectorHelper.KeyOrId.Value;
                ShapeKnittingElementChangeHelper.HandleShapeElementDefaultMultiStepNarrowingKnittingElementChange(DefaultShapeLineValuesViewModel, keyOrId, IsGks);
            }
        }

        /// <summary>
        /// Writes the selected key to the narrowing default; a selector without a KeyOrId leaves it
        /// as it was.
        /// </summary>
        private void OnNarrowingSelectedKeChanged(object sender, EventArgs e)
        {
            if (KnittingActionComboBoxNarrowingViewModel.KnittingActionSelectorHelper.KeyOrId.HasValue)
            {
                var keyOrId = KnittingActionComboBoxNarrowingViewModel.KnittingActionSelectorHelper.KeyOrId.Value;
                ShapeKnittingElementChangeHelper.HandleShapeElementDefaultNarrowingKnittingElementChange(DefaultShapeLineValuesViewModel, keyOrId, IsGks);
            }
        }

        /// <summary>
        /// Writes the selected key to the multi-step widening default only when the selector holds
        /// a KeyOrId.
        /// </summary>
        private void OnMultiStepWideningSelectedKeChanged(object sender, EventArgs e)
        {
            if (KnittingActionComboBoxMultiStepWideningViewModel.KnittingActionSelectorHelper.KeyOrId.HasValue)
            {
                var keyOrId = KnittingActionComboBoxMultiStepWideningViewModel.KnittingActionSelectorHelper.KeyOrId.Value;
                ShapeKnittingElementChangeHelper.HandleShapeElementDefaultMultiStepWideningKnittingElementChange(DefaultShapeLineValuesViewModel, keyOrId, IsGks);
            }
        }

        /// <summary>
        /// Writes the selected key to the widening default only when the selector holds a KeyOrId.
        /// </summary>
        private void OnWideningSelectedKeChanged(object sender, EventArgs e)
        {
            if (KnittingActionComboBoxWideningViewModel.KnittingActionSelectorHelper.KeyOrId.HasValue)
            {
                var keyOrId = KnittingActionComboBoxWideningViewModel.KnittingActionSelectorHelper.KeyOrId.Value;
                ShapeKnittingElementChangeHelper.HandleShapeElementDefaultWideningKnittingElementChange(DefaultShapeLineValuesViewModel, keyOrId, IsGks);
            }
        }

        /// <summary>
        /// Pushes a stored default into a selector. A null assignment leaves the selector's current
        /// state untouched, and the key is set with both flags false.
        /// </summary>
        private static void UpdateKeHelper(KnittingActionComboBoxViewModel keComboBoxHelper, UnionKeKeyOrId? keAssignment)
        {
            if (keAssignment.HasValue)
            {
                keComboBoxHelper.KnittingActionSelectorHelper.SetKeyOrId(keAssignment.Value, false, false);
            }
        }

        /// <summary>
        /// Differs from UpdateKeHelper only in passing true as the second SetKeyOrId argument; it
        /// is used for a fade-out default that is stored as a pattern element.
        /// </summary>
        private static void UpdateKeHelperPatternElement(KnittingActionComboBoxViewModel keComboBoxHelper, UnionKeKeyOrId? keAssignment)
        {
            if (keAssignment.HasValue)
            {
                keComboBoxHelper.KnittingActionSelectorHelper.SetKeyOrId(keAssignment.Value, true, false);
            }
        }

        /// <summary>
        /// Loads each selector from its stored default. The fade-out selector is handled
        /// separately, because its default can be held in either of two keys.
        /// </summary>
        private void UpdateKnittingElementHelper()
        {
            UpdateFadeOutIntarsiaKeHelper();
            UpdateKeHelper(KnittingActionComboBoxFadeOutJacquardViewModel, DefaultShapeLineValuesViewModel.JacquardFillingUnionKeyOrId);
            UpdateKeHelper(KnittingActionComboBoxMultiStepNarrowingViewModel, DefaultShapeLineValuesViewModel.MultiStepNarrowingFillingUnionKeyOrId);
            UpdateKeHelper(KnittingActionComboBoxMultiStepWideningViewModel, DefaultShapeLineValuesViewModel.MultiStepWideningFillingUnionKeyOrId);
            UpdateKeHelper(KnittingActionComboBoxNarrowingViewModel, DefaultShapeLineValuesViewModel.NarrowingFillingUnionKeyOrId);
            UpdateKeHelper(KnittingActionComboBoxWideningViewModel, DefaultShapeLineValuesViewModel.WideningFillingUnionKeyOrId);
        }

        /// <summary>
        /// Picks the fade-out key from two stored values. If only the union key is set, it is shown
        /// as a knitting element; if only the pattern element key is set, it is converted and shown
        /// as a pattern element. If both are set or both are empty, the selector is not changed.
        /// </summary>
        private void UpdateFadeOutIntarsiaKeHelper()
        {
            if (!DefaultShapeLineValuesViewModel.FadeOutFillingUnionKeyOrId.IsEmpty)
            {
                if (DefaultShapeLineValuesViewModel.FadeOutFillingPatternElementKeyOrId.IsEmpty)
                {
                    UpdateKeHelper(KnittingActionComboBoxFadeOutViewModel, DefaultShapeLineValuesViewModel.FadeOutFillingUnionKeyOrId);
                }
            }
            if (DefaultShapeLineValuesViewModel.FadeOutFillingUnionKeyOrId.IsEmpty && !DefaultShapeLineValuesViewModel.FadeOutFillingPatternElementKeyOrId.IsEmpty)
            {
                // Converts the stored pattern element key into the union key type the selector
                // accepts before setting it with the pattern-element flag.
                UpdateKeHelperPatternElement(KnittingActionComboBoxFadeOutViewModel, UnionKeyOrIdConverter.ConvertPatternElementKeyOrId(DefaultShapeLineValuesViewModel.FadeOutFillingPatternElementKeyOrId));
            }
        }
        #endregion
    }
}
