/*
 * Lets the user pick default elements for shape grading through seven combo boxes: narrowing,
 * multi-step narrowing, widening, multi-step widening, fade-out, jacquard fade-out and bind-off.
 * The constructor builds each combo box from the pattern project data reached through the grading
 * properties. InitKnittingElementSelector configures each box and subscribes its change handler,
 * and then each box is preselected from the stored default shape line values. When the user
 * changes a selection, the matching handler passes the new key or id, with
 * DefaultShapeLineValuesViewModel and IsGks, to ShapeKnittingElementChangeHelper. Cleanup
 * unsubscribes all seven handlers before it cleans up the combo boxes and then the base class.
 */
using Phx.Components.Core.Data;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.ComboBox;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.TableStitchLength;
using System;
using System.Collections.Generic;

namespace Phx.Components.UI.VmControls.Shape.ShapeGradingDefaults {
    [HelpTopic(HelpTopicId.ShapeGradingDefaults)]
    public class ShapeGradingDefaultsViewModel : ShapeGradingDefaultsBaseViewModel {
        /// <summary>
        /// Kept so the constructor can reach the shape collection and its pattern project data
        /// while it builds the combo boxes.
        /// </summary>
        private IGradingDataViewModel GradingDataViewModel { get; }
        /// <summary>
        /// isUsedInProject goes only to the base constructor. Every object in the property chain
        /// read below, from gradingPropertiesDataViewModel down to PatternProjectDataViewModel,
        /// must be non-null, or construction throws a NullReferenceException.
        /// </summary>
        public ShapeGradingDefaultsViewModel(IGradingPropertiesDataViewModel gradingPropertiesDataViewModel, bool isUsedInProject) : base(gradingPropertiesDataViewModel,isUsedInProject) {
            GradingDataViewModel = gradingPropertiesDataViewModel.GradingDataViewModel;
            // The stitch length table comes from the same project data object that every combo box
            // is built on.
            TableStitchLengthViewModel = GradingDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel.TableStitchLengthViewModel;

            // A temporary project turns off element localization in every selector, because each
            // InitKnittingElementSelector call below passes !isProjectTemporary as
            // canLocalizeKnittingElements.
            var isProjectTemporary = gradingPropertiesDataViewModel.GradingDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel.IsTemporary;

            // Each selector gets its own combo box view model, folder, allowed module types and
            // the handler that writes its choice back. Most kinds allow Undefined next to their
            // specific form module type.
            KnittingActionComboBoxNarrowingViewModel = new KnittingActionComboBoxViewModel(GradingDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel);
            InitKnittingElementSelector(KnittingActionComboBoxNarrowingViewModel, true, ConstantId.NarrowingFolderId, OnNarrowingSelectedKeChanged, new List<ModuleTypes> { ModuleTypes.NarrowingFormModule, ModuleTypes.Undefined}, !isProjectTemporary, ConstantId.NarrowingKwVisibleRootFolderId);
            KnittingActionComboBoxMultiStepNarrowingViewModel = new KnittingActionComboBoxViewModel(GradingDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel);
            InitKnittingElementSelector(KnittingActionComboBoxMultiStepNarrowingViewModel, true, ConstantId.MultiStepNarrowingFolderId, OnMultiStepNarrowingSelectedKeChanged, new List<ModuleTypes> { ModuleTypes.MultiNarrowingFormModule, ModuleTypes.Undefined }, !isProjectTemporary,ConstantId.MultiStepNarrowingKwFolderId);
            KnittingActionComboBoxWideningViewModel = new KnittingActionComboBoxViewModel(GradingDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel);
            InitKnittingElementSelector(KnittingActionComboBoxWideningViewModel, true, ConstantId.WideningFolderId, OnWideningSelectedKeChanged, new List<ModuleTypes> { ModuleTypes.WideningFormModule, ModuleTypes.Undefined }, !isProjectTemporary, ConstantId.WideningKwVisibleRootFolderId);
            KnittingActionComboBoxMultiStepWideningViewModel = new KnittingActionComboBoxViewModel(GradingDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel);
            // Unlike the other kinds, no KW folder is passed here, so defaultKwFolder stays null.
            InitKnittingElementSelector(KnittingActionComboBoxMultiStepWideningViewModel, true, ConstantId.MultiStepWideningFolderId, OnMultiStepWideningSelectedKeChanged, new List<ModuleTypes> { ModuleTypes.MultiWideningFormModule, ModuleTypes.Undefined }, !isProjectTemporary);
            // Fade-out can also list pattern elements, which OnFadeOutSelectedKeChanged later
            // tells apart from knitting elements.
            KnittingActionComboBoxFadeOutViewModel = new KnittingActionComboBoxViewModel(GradingDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel) {
                KnittingActionSelectorHelper = {ShowPatternElements = true}
            };
            InitKnittingElementSelector(KnittingActionComboBoxFadeOutViewModel, true, ConstantId.FadeOutFolderId, OnFadeOutSelectedKeChanged, new List<ModuleTypes> { /* other version: ModuleTypes.FadeOutKnittingElement (no such module type here), */ ModuleTypes.Undefined /* ,ModuleTypes.GraphicPatternModuleOrCladItem (other version) */ }, !isProjectTemporary,ConstantId.FadeOutKwFolderId);
            KnittingActionComboBoxFadeOutViewModel.KnittingActionSelectorHelper.ShowPatternElements = true;
            KnittingActionComboBoxFadeOutJacquardViewModel = new KnittingActionComboBoxViewModel(GradingDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel);
            InitKnittingElementSelector(KnittingActionComboBoxFadeOutJacquardViewModel, true, ConstantId.FadeOutJacquardFolderId, OnFadeOutJacquardSelectedKeChanged, new List<ModuleTypes> { /* other version: ModuleTypes.GraphicPatternModuleOrCladItem (no such module type here) */ }, !isProjectTemporary,ConstantId.FadeOutJacquardKwFolderId);
            KnittingActionComboBoxBindOffViewModel = new KnittingActionComboBoxViewModel(GradingDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel);  
            InitKnittingElementSelector(KnittingActionComboBoxBindOffViewModel, true, ConstantId.BindOffFolderId, OnBindOffSelectedKeChanged, new List<ModuleTypes> { ModuleTypes.BindOffFormModule,ModuleTypes.Undefined }, !isProjectTemporary,ConstantId.BindOffKwVisibleRootFolderId);
            // Runs only after every selector is configured and subscribed, so the stored defaults
            // are set into boxes that already have their folder and allowed types.
            UpdateKnittingElementHelper();
        }

        /// <summary>
        /// Handlers are removed first, so that a selection change raised while or after a combo box
        /// is cleaned up no longer reaches this view model.
        /// </summary>
        public override void Cleanup() {
            KnittingActionComboBoxFadeOutViewModel.SelectedKnittingElementChanged -=  OnFadeOutSelectedKeChanged;
            KnittingActionComboBoxFadeOutJacquardViewModel.SelectedKnittingElementChanged -= OnFadeOutJacquardSelectedKeChanged;
            KnittingActionComboBoxMultiStepWideningViewModel.SelectedKnittingElementChanged -= OnMultiStepWideningSelectedKeChanged;
            KnittingActionComboBoxWideningViewModel.SelectedKnittingElementChanged -= OnWideningSelectedKeChanged;
            KnittingActionComboBoxMultiStepNarrowingViewModel.SelectedKnittingElementChanged -= OnMultiStepNarrowingSelectedKeChanged;
            KnittingActionComboBoxNarrowingViewModel.SelectedKnittingElementChanged -= OnNarrowingSelectedKeChanged;
            KnittingActionComboBoxBindOffViewModel.SelectedKnittingElementChanged -= OnBindOffSelectedKeChanged;
            KnittingActionComboBoxFadeOutViewModel.Cleanup();
            KnittingActionComboBoxFadeOutJacquardViewModel.Cleanup();
            KnittingActionComboBoxMultiStepNarrowingViewModel.Cleanup();
            KnittingActionComboBoxNarrowingViewModel.Cleanup();
            KnittingActionComboBoxWideningViewModel.Cleanup();
            KnittingActionComboBoxMultiStepWideningViewModel.Cleanup();
            KnittingActionComboBoxBindOffViewModel.Cleanup();
            base.Cleanup();
        }

        /// <summary>
        /// Raises a change for DefaultShapeLineValuesViewModel so that bound texts refresh, then
        /// lets each selector helper relocalize. The null-conditional calls skip any combo box or
        /// helper that is null.
        /// </summary>
        public override void OnLanguageChanged() {
            OnPropertyChanged(() => DefaultShapeLineValuesViewModel);
            KnittingActionComboBoxNarrowingViewModel?.KnittingActionSelectorHelper?.OnLanguageChanged();
            KnittingActionComboBoxMultiStepNarrowingViewModel?.KnittingActionSelectorHelper?.OnLanguageChanged();
            KnittingActionComboBoxWideningViewModel?.KnittingActionSelectorHelper?.OnLanguageChanged();
            KnittingActionComboBoxFadeOutViewModel?.KnittingActionSelectorHelper?.OnLanguageChanged();
            KnittingActionComboBoxFadeOutJacquardViewModel?.KnittingActionSelectorHelper?.OnLanguageChanged();
            KnittingActionComboBoxBindOffViewModel?.KnittingActionSelectorHelper?.OnLanguageChanged();
            KnittingActionComboBoxMultiStepWideningViewModel?.KnittingActionSelectorHelper?.OnLanguageChanged();
            base.OnLanguageChanged();
        }

        /// <summary>
        /// Gives one selector the shared setup: it shows the database folder and the
        /// change-directory entry as requested, and hides the empty and default entries. It then
        /// applies the given allowed types, folder and localization flag. The handler is subscribed
        /// last, so changes made during this setup do not reach it.
        /// </summary>
        private static void InitKnittingElementSelector(KnittingActionComboBoxViewModel knittingActionComboBoxViewModel,
                                                        Boolean showChangeDirectory,
                                                        Guid defaultFolder,
                                                        EventHandler knittingElementChangedHandler,
                                                        IList<ModuleTypes> allowedKnittingElementTypes,
                                                        Boolean canLocalizeKnittingElements,
                                                        Guid? defaultKwFolder = null) {
            var isPrep = false /* other version: knittingActionComboBoxViewModel.KnittingActionSelectorHelper.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Prep || knittingActionComboBoxViewModel.KnittingActionSelectorHelper.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.LinkToNextPatternProject (no such project kinds here) */;
            knittingActionComboBoxViewModel.KnittingActionSelectorHelper.AllowedKnittingElementTypes = allowedKnittingElementTypes;
            knittingActionComboBoxViewModel.KnittingActionSelectorHelper.ShowChangeDirectoryEntry = showChangeDirectory;
            knittingActionComboBoxViewModel.KnittingActionSelectorHelper.ShowEmptyEntry = false;
            knittingActionComboBoxViewModel.KnittingActionSelectorHelper.ShowDefaultEntry = false;
            knittingActionComboBoxViewModel.KnittingActionSelectorHelper.EmptyEntryKeyOrId = new UnionKeKeyOrId(Guid.Empty);
            knittingActionComboBoxViewModel.KnittingActionSelectorHelper.DefaultKeyOrIdValue = null;
            knittingActionComboBoxViewModel.KnittingActionSelectorHelper.ShowDataBaseFolder = true;
            //Isprep has a default Kw folder, because it is always in KW. Only in KW
            if (isPrep && defaultKwFolder.HasValue) {
                knittingActionComboBoxViewModel.KnittingActionSelectorHelper.FolderId = defaultKwFolder.Value;
            }
            else {
                knittingActionComboBoxViewModel.KnittingActionSelectorHelper.FolderId = defaultFolder;
            }

            knittingActionComboBoxViewModel.KnittingActionSelectorHelper.CanLocalizeElements = canLocalizeKnittingElements;
            // Cleanup can later remove this handler because delegates built from the same method
            // and target compare equal.
            knittingActionComboBoxViewModel.SelectedKnittingElementChanged += knittingElementChangedHandler;
        }

        /// <summary>
        /// Every change handler works the same way. It reads its helper's KeyOrId and acts only
        /// when that has a value, so a selection with no key or id leaves the stored default
        /// unchanged. It then passes the value, DefaultShapeLineValuesViewModel and IsGks to the
        /// matching ShapeKnittingElementChangeHelper method.
        /// </summary>
        private void OnBindOffSelectedKeChanged(object sender, EventArgs e) {
            if (KnittingActionComboBoxBindOffViewModel.KnittingActionSelectorHelper.KeyOrId.HasValue) {
                var val = KnittingActionComboBoxBindOffViewModel.KnittingActionSelectorHelper.KeyOrId.Value;
                ShapeKnittingElementChangeHelper.HandleShapeElementDefaultBindOffKnittingElementChange(DefaultShapeLineValuesViewModel, val,
                        IsGks);
            }
        }

        /// <summary>
        /// Fade-out can store either kind of item. When the selected action is a pattern element,
        /// the key is converted to a pattern element key or id and stored as the fade-out pattern
        /// element. Otherwise, including when SelectedKnittingAction is null, it is stored as a
        /// fade-out knitting element.
        /// </summary>
        private void OnFadeOutSelectedKeChanged(object sender, EventArgs e) {
            if (KnittingActionComboBoxFadeOutViewModel.KnittingActionSelectorHelper.KeyOrId.HasValue) {
                var val = KnittingActionComboBoxFadeOutViewModel.KnittingActionSelectorHelper.KeyOrId.Value;
                if (KnittingActionComboBoxFadeOutViewModel.KnittingActionSelectorHelper.SelectedKnittingAction?.Type ==
                    Common.KnittingActionSelector.Helper.KnittingActionSelectionItemType.PatternElement) {
                    ShapeKnittingElementChangeHelper.HandleShapeElementDefaultFadeOutPatternElementChange(DefaultShapeLineValuesViewModel, val.ConvertKeKeyOrIdToPatternElementKeyOrId(), IsGks);
                }
                else {
                    ShapeKnittingElementChangeHelper.HandleShapeElementDefaultFadeOutKnittingElementChange(DefaultShapeLineValuesViewModel, val, IsGks);
                }

            }
        }
        /// <summary>
        /// Writes the jacquard fade-out default, following the same pattern as the bind-off
        /// handler.
        /// </summary>
        private void OnFadeOutJacquardSelectedKeChanged(object sender, EventArgs e) {
            if (KnittingActionComboBoxFadeOutJacquardViewModel.KnittingActionSelectorHelper.KeyOrId.HasValue) {
                var val = KnittingActionComboBoxFadeOutJacquardViewModel.KnittingActionSelectorHelper.KeyOrId.Value;
                ShapeKnittingElementChangeHelper.HandleShapeElementDefaultFadeOutJacquardKnittingElementChange(DefaultShapeLineValuesViewModel, val, IsGks);
            }
        }
        /// <summary>
        /// Writes the multi-step narrowing default, and only when the selection carries a key or
        /// id.
        /// </summary>
        private void OnMultiStepNarrowingSelectedKeChanged(object sender, EventArgs e) {
            if (KnittingActionComboBoxMultiStepNarrowingViewModel.KnittingActionSelectorHelper.KeyOrId.HasValue) {
                var val = KnittingActionComboBoxMultiStepNarrowingViewModel.KnittingActionSelectorHelper.KeyOrId.Value;
                ShapeKnittingElementChangeHelper.HandleShapeElementDefaultMultiStepNarrowingKnittingElementChange(DefaultShapeLineValuesViewModel, val, IsGks);
            }
        }
        /// <summary>
        /// Writes the single-step narrowing default, and only when the selection carries a key or
        /// id.
        /// </summary>
        private void OnNarrowingSelectedKeChanged(object sender, EventArgs e) {
            if (KnittingActionComboBoxNarrowingViewModel.KnittingActionSelectorHelper.KeyOrId.HasValue) {
                var val = KnittingActionComboBoxNarrowingViewModel.KnittingActionSelectorHelper.KeyOrId.Value;
                ShapeKnittingElementChangeHelper.HandleShapeElementDefaultNarrowingKnittingElementChange(DefaultShapeLineValuesViewModel, val, IsGks);
            }
        }
        /// <summary>
        /// Writes the multi-step widening default, and only when the selection carries a key or id.
        /// </summary>
        private void OnMultiStepWideningSelectedKeChanged(object sender, EventArgs e) {
            if (KnittingActionComboBoxMultiStepWideningViewModel.KnittingActionSelectorHelper.KeyOrId.HasValue) {
                var val = KnittingActionComboBoxMultiStepWideningViewModel.KnittingActionSelectorHelper.KeyOrId.Value;
                ShapeKnittingElementChangeHelper.HandleShapeElementDefaultMultiStepWideningKnittingElementChange(DefaultShapeLineValuesViewModel, val, IsGks);
            }
        }
        /// <summary>
        /// Writes the single-step widening default, and only when the selection carries a key or
        /// id.
        /// </summary>
        private void OnWideningSelectedKeChanged(object sender, EventArgs e) {
            if (KnittingActionComboBoxWideningViewModel.KnittingActionSelectorHelper.KeyOrId.HasValue) {
                var val = KnittingActionComboBoxWideningViewModel.KnittingActionSelectorHelper.KeyOrId.Value;
                ShapeKnittingElementChangeHelper.HandleShapeElementDefaultWideningKnittingElementChange(DefaultShapeLineValuesViewModel, val, IsGks);
            }
        }

        /// <summary>
        /// Preselects a combo box from a stored default without writing the stored value back. A
        /// null assignment leaves the box as it is. Knitting elements pass false as the second
        /// argument to SetKeyOrId.
        /// </summary>
        private static void UpdateKeHelper(KnittingActionComboBoxViewModel keComboBoxHelper, UnionKeKeyOrId? keAssignment) {
            if (keAssignment.HasValue) {
                keComboBoxHelper.KnittingActionSelectorHelper.SetKeyOrId(new UnionKeKeyOrId(keAssignment.Value), false, false);
            }
        }
        /// <summary>
        /// Differs from UpdateKeHelper only by passing true as the second argument to SetKeyOrId,
        /// the form used here for a fade-out pattern element.
        /// </summary>
        private static void UpdateKeHelperPatternElement(KnittingActionComboBoxViewModel keComboBoxHelper, UnionKeKeyOrId? keAssignment) {
            if (keAssignment.HasValue) {
                keComboBoxHelper.KnittingActionSelectorHelper.SetKeyOrId(new UnionKeKeyOrId(keAssignment.Value),true, false);
            }
        }
        /// <summary>
        /// Fade-out has its own method because its preselection depends on two stored values. Each
        /// other box maps one stored key or id to its combo box.
        /// </summary>
        private void UpdateKnittingElementHelper() {
            UpdateFadeOutIntarsiaKeHelper();
            UpdateKeHelper(KnittingActionComboBoxFadeOutJacquardViewModel, DefaultShapeLineValuesViewModel.JacquardFillingUnionKeyOrId);
            UpdateKeHelper(KnittingActionComboBoxMultiStepNarrowingViewModel, DefaultShapeLineValuesViewModel.MultiStepNarrowingFillingUnionKeyOrId);
            UpdateKeHelper(KnittingActionComboBoxMultiStepWideningViewModel, DefaultShapeLineValuesViewModel.MultiStepWideningFillingUnionKeyOrId);
            UpdateKeHelper(KnittingActionComboBoxNarrowingViewModel, DefaultShapeLineValuesViewModel.NarrowingFillingUnionKeyOrId);
            UpdateKeHelper(KnittingActionComboBoxWideningViewModel, DefaultShapeLineValuesViewModel.WideningFillingUnionKeyOrId);
            // Bind-off reads BindOffKnittingElement rather than a filling key or id property.
            UpdateKeHelper(KnittingActionComboBoxBindOffViewModel, DefaultShapeLineValuesViewModel.BindOffKnittingElement);
        }

        /// <summary>
        /// Chooses the fade-out preselection from two stored values. If the union key is set and
        /// the pattern element is empty, a knitting element is preselected. If the union key is
        /// empty and the pattern element is set, a pattern element is preselected. If both are set
        /// or both are empty, the box is left unchanged.
        /// </summary>
        private void UpdateFadeOutIntarsiaKeHelper() {
            if (!DefaultShapeLineValuesViewModel.FadeOutFillingUnionKeyOrId.IsEmpty) {
                if (DefaultShapeLineValuesViewModel.FadeOutFillingPatternElementKeyOrId.IsEmpty) {
                    UpdateKeHelper(KnittingActionComboBoxFadeOutViewModel, DefaultShapeLineValuesViewModel.FadeOutFillingUnionKeyOrId);
                }
            }
            if (DefaultShapeLineValuesViewModel.FadeOutFillingUnionKeyOrId.IsEmpty) {
                if (!DefaultShapeLineValuesViewModel.FadeOutFillingPatternElementKeyOrId.IsEmpty) {
                    // The pattern element key or id is converted to the union form the combo box
                    // takes, then set with the pattern element flag.
                    UpdateKeHelperPatternElement(KnittingActionComboBoxFadeOutViewModel, DefaultShapeLineValuesViewModel.FadeOutFillingPatternElementKeyOrId.ConvertPatternElementKeyOrId());
                }
            }
        }
    }
}
