/*
 * Presents and edits the attributes of the one selected shape line in a tool window: knitting
 * elements for bind-off, fade-out, fade-out jacquard, narrowing, widening and multi-step narrowing
 * and widening, plus widths, stitch-length borders, gore knitting, line function and main-line
 * flags. Three selection lists of the global selection service feed
 * SynchronizeSelectedShapeLineWithGlobalStatus, which picks at most one line. The private
 * SelectedTableItemShapeLineViewModel setter moves every ItemChanged subscription to that line,
 * reloads the combo boxes and selectors, and raises property changes. Edits go through wrapper
 * properties that write to the line inside a transaction and then call StartBusinessCalculation.
 * Cleanup unhooks the selection events and the line's handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Ribbon;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Business.Base;
using Phx.Components.Collections;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.MachineParameter;
using Phx.Components.Data.PatternData.MachineParameter.Base;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.PatternProject.TableRowAndColumn;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Attributes;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.Common.Base;
using Phx.Components.UI.Common.Helpers;
using Phx.Components.UI.Dialogs.Shape.GoreKnittingOptions;
using Phx.Components.UI.Dialogs.Shape.MultiStepNarrowingDistances;
using Phx.Components.UI.Dialogs.Shape.MultiStepWideningDistances;
using Phx.Components;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.ComboBox;
using Phx.Components.UI.VmControls.Common.Helpers;
using Phx.Components.UI.VmControls.Common.StitchLengthSelector;
using Phx.Components.UI.VmControls.Common.Tables.ShapeMark;
using Phx.Components.UI.VmControls.Shape.CurveParameter;
using Phx.Components.UI.VmControls.Shape.CurveParameter.CurveParameterPopup;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.MachineParameter;
using Phx.Components.ViewModelFactory.Base.PatternProject;
using Phx.Components.ViewModelFactory.DefaultItems;
using Phx.Components.ViewModelFactory.Measurement;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node;
using Phx.Components.ViewModelFactory.PatternProject.ShapeSizeCategory.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
using Phx.Components.ViewModelFactory.StaticRepositories.KnittingActions;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Extensions;

namespace Phx.Components.UI.VmControls.Shape.ShapeLineAttribute
{
    /// <summary>
    /// Panel view model for the shape line attribute tool window. The HelpTopic attribute links it
    /// to the ShapeLineAttribute help topic. Every editable value is read from and written to
    /// SelectedTableItemShapeLineViewModel. With nothing selected, the getters fall back to null,
    /// zero, false or Key16.Empty, and the setters do nothing.
    /// </summary>
    [HelpTopic(HelpTopicId.ShapeLineAttribute)]
    public class ShapeLineAttributeViewModel : ToolWindowContentViewModelBase
    {
        /// <summary>
        /// Backing field for the function-type combo. UpdateAutoShapeLineFunctionTypeViewModels
        /// writes it directly instead of through the property, so adjusting the displayed item
        /// never opens a transaction or starts a recalculation.
        /// </summary>
        private AutoShapeLineFunctionTypeItemViewModel selectedAutoShapeLineFunctionType;

        /// <summary>
        /// Resolved once in the constructor and kept, so that Cleanup unsubscribes from the same
        /// selection service it subscribed to.
        /// </summary>
        private readonly IGlobalStatus globalStatus;

        /// <summary>
        /// Built once by ShapeLineAttributeHelpers. The first item acts as the dynamic entry: when
        /// it is chosen while its ShapeLineFunctionTypeItemViewModelModel is null, the line
        /// switches to dynamic function. Every later item is expected to carry a fixed function
        /// type, because UpdateAutoShapeLineFunctionTypeViewModels reads Value on their models
        /// without a null check.
        /// </summary>
        public ObservableCollection<AutoShapeLineFunctionTypeItemViewModel>
            AutoShapeLineFunctionTypeItemViewModels { get; }


        /// <summary>
        /// Choosing an item writes to the line. An item whose model is null turns dynamic function
        /// on. Any other item turns dynamic off and stores its function type. Both paths
        /// recalculate through StartBusinessCalculation with ShapeLineFunctionType, which updates
        /// geometry in IsGks mode and otherwise updates the line function and publishes a change
        /// message.
        /// </summary>
        public AutoShapeLineFunctionTypeItemViewModel SelectedAutoShapeLineFunctionType
        {
            get => selectedAutoShapeLineFunctionType;
            set
            {
                // Reference equality guard. UpdateAutoShapeLineFunctionTypeViewModels raises this
                // property after swapping the field, and a binding that echoes the same item back
                // must not start another write.
                if (selectedAutoShapeLineFunctionType == value)
                    return;

                selectedAutoShapeLineFunctionType = value;
                // The flag write and the recalculation run inside one TransactionId.Open
                // transaction. With no line selected the body does nothing, but the field has
                // already been changed above.
                TransactionManagerHelper.UseTransaction(TransactionId.Open, () =>
                {
                    if (SelectedTableItemShapeLineViewModel is not null)
                    {
                        if (value.ShapeLineFunctionTypeItemViewModelModel is null)
                        {
                            SelectedTableItemShapeLineViewModel.IsDynamicLineFunction = true;
                        }
                        else
                        {
                            SelectedTableItemShapeLineViewModel.IsDynamicLineFunction = false;
                            SelectedTableItemShapeLineViewModel.ShapeLineFunctionType = value
                                .ShapeLineFunctionTypeItemViewModelModel!.Value;
                        }

                        StartBusinessCalculation(TableItemShapeLineViewModelProperties.ShapeLineFunctionType);
                    }
                });

                // Runs after the transaction, so the displayed item matches the line's final
                // state. Example: picking the dynamic entry sets IsDynamicLineFunction to true,
                // and this call then copies the line's current function type into that entry's
                // model and keeps it selected.
                UpdateAutoShapeLineFunctionTypeViewModels();
            }
        }

        /// <summary>
        /// Chooses which combo item represents the selected line and refreshes the dynamic entry.
        /// It searches the items after the first for the one whose function type equals the line's
        /// ShapeLineFunctionType. If the line is dynamic, the first item takes that item's model
        /// and becomes selected. Otherwise the first item's model is cleared and the matching fixed
        /// item is selected. Example: a dynamic line whose type matches the third item shows the
        /// first item carrying that type.
        /// </summary>
        private void UpdateAutoShapeLineFunctionTypeViewModels()
        {
            //dynamic
            var firstItem = AutoShapeLineFunctionTypeItemViewModels.FirstOrDefault();
            // An empty list leaves the selection and notifications untouched.
            if (firstItem == null)
                return;
            var selectedFunction =
                AutoShapeLineFunctionTypeItemViewModels.Skip(1).FirstOrDefault(a => a.ShapeLineFunctionTypeItemViewModelModel!.Value.Equals(SelectedTableItemShapeLineViewModel!.ShapeLineFunctionType));
            // When no fixed item matches the line's function type, the previous selection is kept
            // and no change is raised.
            if (selectedFunction == null) return;

            if (SelectedTableItemShapeLineViewModel != null)
            {
                if (SelectedTableItemShapeLineViewModel.IsDynamicLineFunction)
                {
                    firstItem.ShapeLineFunctionTypeItemViewModelModel =
                        selectedFunction.ShapeLineFunctionTypeItemViewModelModel;
                    selectedAutoShapeLineFunctionType = firstItem;
                }
                else
                {
                    // Clearing the model returns the dynamic entry to its plain state, so picking
                    // it later is again read as a request for dynamic function.
                    firstItem.ShapeLineFunctionTypeItemViewModelModel = null;
                    selectedAutoShapeLineFunctionType = selectedFunction;
                }
            }

            // Raised whether or not a line is selected, so the combo re-reads the field that was
            // written directly above.
            OnPropertyChanged(() => SelectedAutoShapeLineFunctionType);
        }
        /// <summary>
        /// Filled on the first call to UpdateShapeNarrowingLookItems and never cleared. After that,
        /// only the display item of its default entry follows the selected line.
        /// </summary>
        public ObservableCollection<ShapeNarrowingLookItemWrapperViewModel> ShapeNarrowingLookItems { get; } = new ObservableCollection<ShapeNarrowingLookItemWrapperViewModel>();
        /// <summary>
        /// Resolved separately from the globalStatus field at construction. It supplies the
        /// selection service whose command is exposed as
        /// CopyShapeMarkLineDependedToMirroredShapeLineCommand.
        /// </summary>
        public IGlobalStatus GlobalStatus { get; } = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
        /// <summary>
        /// Construction order matters. IsGks is derived first, because the curve parameter control
        /// and the shape mark control receive it when they are created. The combo boxes and
        /// commands are built next. The selection subscriptions are attached before the first
        /// synchronisation, so later selection changes reach the panel.
        /// </summary>
        public ShapeLineAttributeViewModel(IShapeCollectionViewModel shapeCollectionViewModel)
        {
            IsSupportedInV1 = false;
            // IsGks is true only for projects of kind GradingShapes. It decides editability in
            // CanEdit, CanEditBindOff and IsGksAndIsMainLineOrCurveTypeIsUserDefined, and which
            // shaping interface StartBusinessCalculation casts to.
            IsGks = shapeCollectionViewModel.ShapeCollection.PatternProject.ProjectKind ==
                    PatternProjectKind.GradingShapes;

            ShapeCollectionViewModel = shapeCollectionViewModel;

            // InitKnittingElementSelector configures each knitting-action combo with a
            // change-directory flag, a default folder, the handler that passes the picked element
            // on for the line, and a list of allowed element types, which is passed empty here.
            BindOffKnittingActionComboBoxViewModel = new KnittingActionComboBoxViewModel(shapeCollectionViewModel.PatternProjectDataViewModel);
            InitKnittingElementSelector(BindOffKnittingActionComboBoxViewModel, true,
                ConstantId.BindOffFolderId, OnBindOffKeChanged,
                new List<ModuleTypes>
                {
                    // ModuleTypes.RangesAllOver, ModuleTypes.Folders (other version)
                }, ConstantId.BindOffKwVisibleRootFolderId);

            FadeOutKnittingActionComboBoxViewModel = new KnittingActionComboBoxViewModel(shapeCollectionViewModel.PatternProjectDataViewModel);
            InitKnittingElementSelector(FadeOutKnittingActionComboBoxViewModel, true,
                ConstantId.FadeOutFolderId, OnFadeOutKeChanged,
                new List<ModuleTypes>
                {
                    // ModuleTypes.PatternElements, ModuleTypes.Folders (other version)
                }, ConstantId.FadeOutKwFolderId);
            // Only the fade-out combo shows pattern elements. This is why its handlers and
            // UpdateKnittingElementComboBoxViewModels treat fade-out filling as either a knitting
            // element or a pattern element.
            FadeOutKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.ShowPatternElements = true;

            FadeOutJacquardKnittingActionComboBoxViewModel = new KnittingActionComboBoxViewModel(shapeCollectionViewModel.PatternProjectDataViewModel);
            InitKnittingElementSelector(FadeOutJacquardKnittingActionComboBoxViewModel, true,
                ConstantId.FadeOutJacquardFolderId, OnFadeOutJacquardKeChanged,
                new List<ModuleTypes>
                {
                    // ModuleTypes.RangesForePartPlated (other version)
                }, ConstantId.FadeOutJacquardKwFolderId);

            // The multi-step narrowing and widening combos pass false, so they hide the
            // change-directory entry that the other five combos show.
            MultiStepNarrowingKnittingActionComboBoxViewModel = new KnittingActionComboBoxViewModel(shapeCollectionViewModel.PatternProjectDataViewModel);
            InitKnittingElementSelector(MultiStepNarrowingKnittingActionComboBoxViewModel, false,
                ConstantId.MultiStepNarrowingFolderId, OnMultiStepNarrowingKeChanged,
                new List<ModuleTypes>
                {
                    // ModuleTypes.RangesNarrowing, ModuleTypes.Folders (other version)
                }, ConstantId.MultiStepNarrowingKwFolderId);

            NarrowingKnittingActionComboBoxViewModel = new KnittingActionComboBoxViewModel(shapeCollectionViewModel.PatternProjectDataViewModel);
            InitKnittingElementSelector(NarrowingKnittingActionComboBoxViewModel, true,
                ConstantId.NarrowingFolderId, OnNarrowingKeChanged,
                new List<ModuleTypes>
                {
                    // ModuleTypes.RangesFirst, ModuleTypes.RangesNarrowing, ModuleTypes.Folders (other version)
                }, ConstantId.NarrowingKwVisibleRootFolderId);

            WideningKnittingActionComboBoxViewModel = new KnittingActionComboBoxViewModel(shapeCollectionViewModel.PatternProjectDataViewModel);
            InitKnittingElementSelector(WideningKnittingActionComboBoxViewModel, true,
                ConstantId.WideningFolderId, OnWideningKeChanged,
                new List<ModuleTypes>
                {
                    // ModuleTypes.RangesLast, ModuleTypes.Blades, ModuleTypes.Folders (other version)
                }, ConstantId.WideningKwVisibleRootFolderId);

            MultiStepWideningKnittingActionComboBoxViewModel = new KnittingActionComboBoxViewModel(shapeCollectionViewModel.PatternProjectDataViewModel);
            InitKnittingElementSelector(MultiStepWideningKnittingActionComboBoxViewModel, false,
                ConstantId.MultiStepWideningFolderId, OnMultiStepWideningKeChanged,
                new List<ModuleTypes>
                {
                    // ModuleTypes.Blades, ModuleTypes.Folders (other version)
                });

            // The project's stitch-length table feeds both stitch-length selectors created further
            // down.
            TableStitchLengthViewModel = ShapeCollectionViewModel.PatternProjectDataViewModel.TableStitchLengthViewModel;

            // Each reset command clears one attribute. Width, look and stitch-length resets set a
            // wrapper property to null. Knitting-element resets pass null to
            // ShapeKnittingElementChangeHelper.
            ResetNarrowingKnittingElementCommand = new ActionCommand(OnResetNarrowingKnittingElementCommandExecute);
            ResetNarrowingWidthCommand = new ActionCommand(OnResetNarrowingWidthCommandExecute);
            ResetNarrowingShapeNarrowingLookCommand = new ActionCommand(OnResetNarrowingShapeNarrowingLookCommandExecute);
            ResetMultiStepNarrowingKnittingElementCommand = new ActionCommand(OnResetMultiStepNarrowingKnittingElementCommandExecute);
            ResetWideningKnittingElementCommand = new ActionCommand(OnResetWideningKnittingElementCommandExecute);
            ResetWideningWidthCommand = new ActionCommand(OnResetWideningWidthCommandExecute);
            ResetMultiStepWideningKnittingElementCommand = new ActionCommand(OnResetMultiStepWideningKnittingElementCommandExecute);
            ResetBindOffKnittingElementCommand = new ActionCommand(OnResetBindOffKnittingElementCommandExecute);
            ResetFadeOutKnittingElementCommand = new ActionCommand(OnResetFadeOutKnittingElementCommandExecute);
            ResetFadeOutWidthCommand = new ActionCommand(OnResetFadeOutWidthCommandExecute);
            ResetFadeOutJacquardKnittingElementCommand = new ActionCommand(OnResetFadeOutJacquardKnittingElementCommandExecute);
            ResetFadeOutJacquardWidthCommand = new ActionCommand(OnResetFadeOutJacquardWidthCommandExecute);
            ResetStitchLengthBorderKeyRearCommand = new ActionCommand(OnResetStitchLengthBorderKeyRearCommandExecute);
            ResetStitchLengthBorderWidthRearCommand = new ActionCommand(OnResetStitchLengthBorderWidthRearCommandExecute);
            ResetStitchLengthBorderKeyFrontCommand = new ActionCommand(OnResetStitchLengthBorderKeyFrontCommandExecute);
            ResetStitchLengthBorderWidthFrontCommand = new ActionCommand(OnResetStitchLengthBorderWidthFrontCommandExecute);

            ShowMultiStepNarrowingDistancesCommand = new ActionCommand(ShowMultiStepNarrowingDistancesCommandExecute);
            ShowMultiStepWideningDistancesCommand = new ActionCommand(ShowMultiStepWideningDistancesCommandExecute);

            // The ribbon command is enabled only while the selected line has gore knitting
            // switched on, as decided by OpenGoreKnittingOptionsDialogCommandCanExecute.
            OpenGoreKnittingOptionsDialogCommand = new ActionRibbonCommand(OpenGoreKnittingOptionsDialogCommandExecute, OpenGoreKnittingOptionsDialogCommandCanExecute)
                { LabelTranslationKey = "OpenGoreKnittingOptionsDialog" };

            ChangeCurveTypeCommand = new ActionCommand(OnChangeCurveTypeCommandExecute);

            AutoShapeLineFunctionTypeItemViewModels =
                ShapeLineAttributeHelpers.CreateAutoShapeLineFunctionTypeItemViewModels();

            globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
            // All three selection lists route to the same resynchronisation, because the chosen
            // line depends on the combined content of the line, sub-line and point selections.
            globalStatus.SelectionService.SelectedShapeLineViewModels.SelectedItemsChanged += SelectedShapeLineViewModelsOnSelectedItemsChanged;
            globalStatus.SelectionService.SelectedShapeSubLineViewModels.SelectedItemsChanged += SelectedShapeSubLineViewModelsOnSelectedItemsChanged;
            globalStatus.SelectionService.SelectedShapeLinePointViewModels.SelectedItemsChanged += SelectedShapeLinePointViewModelsOnSelectedItemsChanged;
            // Both selectors share TableStitchLengthViewModel. Front and rear differ only in which
            // border key and default key they are loaded with.
            StitchLengthFrontSelectorViewModel = new StitchLengthSelectorViewModel(TableStitchLengthViewModel);
            StitchLengthRearSelectorViewModel = new StitchLengthSelectorViewModel(TableStitchLengthViewModel);

            // This runs after the stitch-length selectors are created, because the
            // SelectedTableItemShapeLineViewModel setter uses them when a line is already selected.
            SynchronizeSelectedShapeLineWithGlobalStatus();
        }

        #region StitchLength

        /// <summary>
        /// Loaded from the selected line's StitchLengthBorderViewModel with both the current and
        /// the default key. This happens in the selection setter and whenever the line reports a
        /// key change.
        /// </summary>
        public StitchLengthSelectorViewModel StitchLengthRearSelectorViewModel { get; }

        public StitchLengthSelectorViewModel StitchLengthFrontSelectorViewModel { get;}
        
        #endregion
        #region Ke - Element

        /// <summary>
        /// Each combo box below is kept in step with one part of the selected line. The line's
        /// ItemChanged handlers push keys into it, and its SelectedKnittingElementChanged handler
        /// passes the user's pick back.
        /// </summary>
        public KnittingActionComboBoxViewModel BindOffKnittingActionComboBoxViewModel { get; }

        /// <summary>
        /// Gets a value indicating whether to edit.
        /// </summary>
        public bool CanEdit
        {
            // Outside IsGks, every attribute is editable. In IsGks mode, editing requires either
            // IsGksAndIsMainLineOrCurveTypeIsUserDefined or CanEditBindOff. A line that is a
            // handknit substitution row for a sub-line is then locked unless it is also an end-row
            // compensation row. Example: a sub-line whose main line has a user-defined curve is
            // editable, unless it is such a substitution row.
            get
            {
                if (IsGks)
                {
                    var canEdit = IsGksAndIsMainLineOrCurveTypeIsUserDefined || CanEditBindOff;
                    // We "freeze" the attributes of the pattern jump fadings, as they are automatically created through the column-step attributes of the relative bulks. This is no longer the case for handknit substitution rows.
                    if (SelectedTableItemShapeLineViewModel is not null)
                    {
                        if (!SelectedTableItemShapeLineViewModel.IsEndRowCompensationRow && SelectedTableItemShapeLineViewModel.IsHandKnittingSubstitutionRowForSubLine)
                        {
                          canEdit = false;
                        }                    
                    }
                    return canEdit;
                }

                return true;
            }
        }
        /// <summary>
        /// Always false; it reads no state.
        /// </summary>
        public bool IsEqual
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether to edit bind off.
        /// </summary>
        public bool CanEditBindOff
        {
            // In IsGks mode, bind-off editing is allowed for a main line, or for a sub-line whose
            // main line has ShapeCurveTypeForMainLine set to UserDefined. With no selection it is
            // refused. Outside IsGks it is always allowed.
            get
            {
                if (IsGks)
                {

                    // beim Hauptlinienstück ist in GKS das Ränderknitting wieder #edit.

                    if (SelectedTableItemShapeLineViewModel is not null)
                    {

                        if (SelectedTableItemShapeLineViewModel.IsMainLine)
                        {
                            return true;
                        }

                        // GetMainLine can return null, in which case bind-off editing is refused.
                        var mainLineViewModel = SelectedTableItemShapeLineViewModel.GetMainLine();
                        if (mainLineViewModel is not null)
                        {
                            if (mainLineViewModel.ShapeCurveTypeForMainLine==ShapeCurveType.UserDefined)
                            {
                                return true;
                            }

                            if (true /* mainLineViewModel.ShapeLineFunctionType!=ShapeLineFunctionType.Straight (other version) */
                                 &&false /* SelectedTableItemShapeLineViewModel.ShapeLineFunctionType == ShapeLineFunctionType.Straight (other version) */)
                            {
                                return true;
                            }
                        }

                    }

                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Opens the curve parameter popup for the main line of the selection, including when a
        /// sub-line is selected.
        /// </summary>
        public ActionCommand ChangeCurveTypeCommand { get; }

        /// <summary>
        /// Null when nothing is selected. The selection setter re-announces it.
        /// </summary>
        public IShapeElementDataViewModel? CurrentShapeElementDataViewModel
        {
            get
            {
                return SelectedTableItemShapeLineViewModel?.ShapeElementDataViewModel;
            }
        }

        public KnittingActionComboBoxViewModel FadeOutKnittingActionComboBoxViewModel { get; }

        public KnittingActionComboBoxViewModel FadeOutJacquardKnittingActionComboBoxViewModel { get; }

        private bool isGks;
        /// <summary>
        /// Gets or sets a value indicating whether current pattern project GKS.
        /// </summary>
        public bool IsGks
        {
            get => isGks;
            // Changes raise a notification. The curve parameter control and the shape mark control
            // keep the value they received when they were created.
            set
            {
                if (isGks != value)
                {
                    isGks = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsGksAndIsMainLineOrCurveTypeIsUserDefined
        {
            // The same rule as CanEditBindOff, applied to the knitting-element settings. Outside
            // IsGks it is always true. In IsGks mode it is true for a main line or for a sub-line
            // whose main line uses a user-defined curve type, and false otherwise or with no
            // selection. OnTableItemShapeLineViewModelChanged re-raises it when the curve type
            // changes.
            get
            {
                if (IsGks)
                {
                    // beim Hauptlinienstück ist die Einstellung vom Strickelement wieder #edit.

                    if (SelectedTableItemShapeLineViewModel is not null)
                    {

                        if (SelectedTableItemShapeLineViewModel.IsMainLine)
                        {
                            return true;
                        }

                        var mainLineViewModel = SelectedTableItemShapeLineViewModel.GetMainLine();
                        if (mainLineViewModel is not null
                            && mainLineViewModel.ShapeCurveTypeForMainLine == ShapeCurveType.UserDefined)
                        {
                            return true;
                        }
                    }

                    return false;
                }

                return true;
            }
        }
        public bool IsSupportedInV1 { get; set; }

        public KnittingActionComboBoxViewModel MultiStepNarrowingKnittingActionComboBoxViewModel { get; }

        public KnittingActionComboBoxViewModel MultiStepWideningKnittingActionComboBoxViewModel { get; }

        public KnittingActionComboBoxViewModel NarrowingKnittingActionComboBoxViewModel { get; }

        public ActionRibbonCommand OpenGoreKnittingOptionsDialogCommand { get; }

        #region Reset commands
        public ActionCommand ResetBindOffKnittingElementCommand { get; }

        public ActionCommand ResetFadeOutKnittingElementCommand { get; }

        public ActionCommand ResetFadeOutJacquardKnittingElementCommand { get; }

        public ActionCommand ResetFadeOutWidthCommand { get; }

        public ActionCommand ResetFadeOutJacquardWidthCommand { get; }

        public ActionCommand ResetMultiStepNarrowingKnittingElementCommand { get; }

        public ActionCommand ResetMultiStepWideningKnittingElementCommand { get; }

        public ActionCommand ResetNarrowingKnittingElementCommand { get; }

        public ActionCommand ResetNarrowingShapeNarrowingLookCommand { get; }

        public ActionCommand ResetNarrowingWidthCommand { get; }

        public ActionCommand ResetStitchLengthBorderKeyFrontCommand { get; }

        public ActionCommand ResetStitchLengthBorderKeyRearCommand { get; }

        public ActionCommand ResetStitchLengthBorderWidthFrontCommand { get; }

        public ActionCommand ResetStitchLengthBorderWidthRearCommand { get; }

        public ActionCommand ResetWideningKnittingElementCommand { get; set; }

        public ActionCommand ResetWideningWidthCommand { get; set; }

        #endregion

        /// <summary>
        /// Backing field, written only by the private setter, so all handler attachment and
        /// detachment goes through that setter.
        /// </summary>
        private ITableItemShapeLineViewModel? selectedTableItemShapeLineViewModel;

        /// <summary>
        /// Private setter. It detaches every handler from the previous line and stores the new one.
        /// It then loads the combos and stitch-length selectors, attaches handlers, rebuilds the
        /// curve parameter control, retargets the shape mark control and raises notifications.
        /// Setting null, from Cleanup or when the selection is not exactly one line, only detaches
        /// and raises the editability notifications.
        /// </summary>
        [CanBeNull]
        public ITableItemShapeLineViewModel? SelectedTableItemShapeLineViewModel
        {
            get => selectedTableItemShapeLineViewModel;
            private set
            {
                // Detaching first keeps events from a deselected line from overwriting combo boxes
                // that now show another line. The same nine handlers attached further down are
                // removed here.
                if (SelectedTableItemShapeLineViewModel is not null)
                {
                    SelectedTableItemShapeLineViewModel.BindOffViewModel.ItemChanged -= OnShapeLineBindOffChanged;
                    SelectedTableItemShapeLineViewModel.FadeOutViewModel.ItemChanged -= OnShapeLineFadeOutChanged;
                    SelectedTableItemShapeLineViewModel.MultiStepNarrowingViewModel.ItemChanged -=
                        OnShapeLineMultiStepNarrowingChanged;
                    SelectedTableItemShapeLineViewModel.MultiStepWideningViewModel.ItemChanged -=
                        OnShapeLineMultiStepWideningChanged;
                    SelectedTableItemShapeLineViewModel.WideningViewModel.ItemChanged -=
                        OnShapeLineWideningChanged;
                    SelectedTableItemShapeLineViewModel.NarrowingViewModel.ItemChanged -= OnShapeLineNarrowingChanged;
                    SelectedTableItemShapeLineViewModel.StitchLengthBorderViewModel.ItemChanged -=
                        OnStitchLengthBorderChanged;
                    SelectedTableItemShapeLineViewModel.ItemChanged -= OnTableItemShapeLineViewModelChanged;
                    SelectedTableItemShapeLineViewModel.CurveParameterForMainLineViewModel.ItemChanged -=
                        OnCurveParameterChanged;
                }

                selectedTableItemShapeLineViewModel = value;

                if (SelectedTableItemShapeLineViewModel is not null)
                {
                    // A line that is not a main line always lands on the Attribute tab. A main
                    // line keeps whichever tab was open. The tab setter also fires
                    // SelectedTabIndexChanged.
                    if (SelectedTableItemShapeLineViewModel.IsMainLine == false && ShapeLineAttributeCurrentTab != ShapeLineAttributeCurrentTab.Attribute)
                    {
                        ShapeLineAttributeCurrentTab = ShapeLineAttributeCurrentTab.Attribute;
                    }
                    // Runs before the handlers are attached. It calls the handlers directly with a
                    // null sender to copy the new line's keys and defaults into the combos.
                    UpdateKnittingElementComboBoxViewModels();

                    if (SelectedTableItemShapeLineViewModel is not null)
                    { 
                        // Each selector gets both the line's key and its default key.
                        StitchLengthFrontSelectorViewModel.SetKey(SelectedTableItemShapeLineViewModel.StitchLengthBorderViewModel.KeyFront);
                        StitchLengthFrontSelectorViewModel.SetDefaultKey(SelectedTableItemShapeLineViewModel.StitchLengthBorderViewModel.DefaultKeyFront);
                        StitchLengthRearSelectorViewModel.SetKey(SelectedTableItemShapeLineViewModel.StitchLengthBorderViewModel.KeyRear);
                        StitchLengthRearSelectorViewModel.SetDefaultKey(SelectedTableItemShapeLineViewModel.StitchLengthBorderViewModel.DefaultKeyRear);
                        SelectedTableItemShapeLineViewModel.BindOffViewModel.ItemChanged += OnShapeLineBindOffChanged;
                        SelectedTableItemShapeLineViewModel.FadeOutViewModel.ItemChanged += OnShapeLineFadeOutChanged;
                        SelectedTableItemShapeLineViewModel.MultiStepNarrowingViewModel.ItemChanged +=
                            OnShapeLineMultiStepNarrowingChanged;
                        SelectedTableItemShapeLineViewModel.MultiStepWideningViewModel.ItemChanged +=
                            OnShapeLineMultiStepWideningChanged;
                        SelectedTableItemShapeLineViewModel.WideningViewModel.ItemChanged +=
                            OnShapeLineWideningChanged;
                        SelectedTableItemShapeLineViewModel.NarrowingViewModel.ItemChanged += OnShapeLineNarrowingChanged;
                        SelectedTableItemShapeLineViewModel.StitchLengthBorderViewModel.ItemChanged +=
                            OnStitchLengthBorderChanged;
                        SelectedTableItemShapeLineViewModel.ItemChanged += OnTableItemShapeLineViewModelChanged;

                        UpdateAutoShapeLineFunctionTypeViewModels();

                        var singleShapeViewModel = SelectedTableItemShapeLineViewModel.SingleShapeDataViewModel;
                        // A new curve parameter control is built for each selected line. The old
                        // one is dropped without cleanup. The ItemChanged handler on the previous
                        // line's curve parameter is removed above before the line is replaced.
                        CurveParameterControlViewModel = new CurveParameterControlViewModel(IsGks, SelectedTableItemShapeLineViewModel, singleShapeViewModel);
                        SelectedTableItemShapeLineViewModel.CurveParameterForMainLineViewModel.ItemChanged +=
                            OnCurveParameterChanged;
                    }
                }

                // Only an already created shape mark control is retargeted. If none exists yet,
                // the TableShapeMarkControlViewModel getter creates one for the current line when
                // it is first read.
                if (tableShapeMarkControlViewModel is not null && value is not null)
                {
                    tableShapeMarkControlViewModel.SetParentShapeLine(value);
                }
                // Runs on every assignment, including null. The first call fills
                // ShapeNarrowingLookItems. Later calls only update the default entry, and only
                // when a line is selected.
                UpdateShapeNarrowingLookItems();

                // These four are raised for a null selection too, so bound controls re-evaluate
                // editability when the selection clears.
                OnPropertyChanged(() => CanEdit);
                OnPropertyChanged(() => CanEditBindOff);
                OnPropertyChanged(() => IsGksAndIsMainLineOrCurveTypeIsUserDefined);
                OnPropertyChanged(() => CurrentShapeElementDataViewModel);
                // The value notifications are raised only when a line is selected.
                if (SelectedTableItemShapeLineViewModel is not null)
                {
                    OnPropertyChanged(() => IsStartForMainLine);
                    OnPropertyChanged(() => IsVerticalAlwaysToOriginForMainLine);
                    OnPropertyChanged(() => IsHorizontalAlwaysToOriginForMainLine);
                    OnPropertyChanged(() => ShapeNarrowingLookItems);
                    OnPropertyChanged(() => FadeOutWidth);
                    OnPropertyChanged(() => FadeOutJacquardWidth);
                    OnPropertyChanged(() => IsGoreKnitting);
                    OnPropertyChanged(() => MultiStepNarrowingPleatWidth);
                    OnPropertyChanged(() => MultiStepNarrowingPleatCount);
                    OnPropertyChanged(() => MultiStepNarrowingDartCount);
                    OnPropertyChanged(() => ShapeNarrowingLook);
                    OnPropertyChanged(() => NarrowingWidth);
                    OnPropertyChanged(() => StitchLengthBorderKeyFront);
                    OnPropertyChanged(() => StitchLengthBorderKeyRear);
                    OnPropertyChanged(() => StitchLengthBorderWidthFront);
                    OnPropertyChanged(() => StitchLengthBorderWidthRear);
                    OnPropertyChanged(() => WideningWidth);
                    OnPropertyChanged(() => ShapeInputType);
                    OnPropertyChanged(() => IsNoFadeOutInJacquards);

                    UpdateAutoShapeLineFunctionTypeViewModels();

                    OnPropertyChanged(() => TableShapeMarkControlViewModel);
                }
                // Announces SelectedTableItemShapeLineViewModel itself last, after all dependent
                // values are current.
                OnAutoPropertyChanged();
            }
        }

        private CurveParameterControlViewModel curveParameterControlViewModel;
        /// <summary>
        /// Replaced for each newly selected line. The equality check skips the notification when
        /// the same instance is assigned.
        /// </summary>
        public CurveParameterControlViewModel CurveParameterControlViewModel
        {
            get => curveParameterControlViewModel;
            set
            {
                if (curveParameterControlViewModel == value)
                {
                    return;
                }

                curveParameterControlViewModel = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Set in the constructor and handed to the shape mark control when that control is
        /// created.
        /// </summary>
        public IShapeCollectionViewModel? ShapeCollectionViewModel { get; set; }

        private ShapeLineAttributeCurrentTab shapeLineAttributeCurrentTab;
        /// <summary>
        /// Changing the tab raises a property change and fires SelectedTabIndexChanged with the new
        /// tab. Assigning the current tab does neither.
        /// </summary>
        public ShapeLineAttributeCurrentTab ShapeLineAttributeCurrentTab
        {
            get => shapeLineAttributeCurrentTab;
            set
            {
                if (ShapeLineAttributeCurrentTab != value)
                {
                    shapeLineAttributeCurrentTab = value;
                    OnAutoPropertyChanged();

                    this.selectedTabIndexChangedWeakEvent.FireEvent(this,
                        new EventArgs<ShapeLineAttributeCurrentTab>(value));
                }
            }
        }

        public ActionCommand ShowMultiStepNarrowingDistancesCommand { get; }

        public ActionCommand ShowMultiStepWideningDistancesCommand { get; }

        /// <summary>
        /// Derived from the selected line. StartBusinessCalculation uses its SingleShape for the
        /// change message, and the gore knitting dialog receives it.
        /// </summary>
        public ISingleShapeDataViewModel? SingleShapeDataViewModel
        {
            get { return SelectedTableItemShapeLineViewModel?.SingleShapeDataViewModel; }
        }

        private TableShapeMarkControlViewModel? tableShapeMarkControlViewModel;
        /// <summary>
        /// Created lazily on the first read while a line is selected, using
        /// ShapeCollectionViewModel, that line and the isGks value at that moment. Later selections
        /// retarget the same instance through SetParentShapeLine. Before any line has been
        /// selected, it returns null.
        /// </summary>
        public TableShapeMarkControlViewModel? TableShapeMarkControlViewModel
        {
            get
            {
                if (tableShapeMarkControlViewModel is null && SelectedTableItemShapeLineViewModel is not null)
                {
                    tableShapeMarkControlViewModel = new TableShapeMarkControlViewModel(ShapeCollectionViewModel, SelectedTableItemShapeLineViewModel, isGks);
                }

                return tableShapeMarkControlViewModel;
            }
        }

        public ITableStitchLengthViewModel TableStitchLengthViewModel { get;}

        public KnittingActionComboBoxViewModel WideningKnittingActionComboBoxViewModel { get; }

        #endregion Ke - Elements


        #region Shape line options

        /// <summary>
        /// Delegates to the selection service's command; this panel adds no logic.
        /// </summary>
        public ICommand CopyShapeMarkLineDependedToMirroredShapeLineCommand => GlobalStatus.SelectionService.CopyShapeMarkLineDependedToMirroredShapeLineCommand;
        #endregion

        /// <summary>
        /// Calls Cleanup on the shape mark control and the seven combos. It then assigns null to
        /// the selection, so the setter detaches all handlers from the last line. Finally it
        /// unsubscribes from the three selection lists, so the global status no longer calls into
        /// this instance.
        /// </summary>
        public override void Cleanup()
        {
            tableShapeMarkControlViewModel?.Cleanup();
            BindOffKnittingActionComboBoxViewModel.Cleanup();
            FadeOutKnittingActionComboBoxViewModel.Cleanup();
            FadeOutJacquardKnittingActionComboBoxViewModel.Cleanup();
            MultiStepNarrowingKnittingActionComboBoxViewModel.Cleanup();
            MultiStepWideningKnittingActionComboBoxViewModel.Cleanup();
            NarrowingKnittingActionComboBoxViewModel.Cleanup();
            WideningKnittingActionComboBoxViewModel.Cleanup();
            SelectedTableItemShapeLineViewModel = null;
            globalStatus.SelectionService.SelectedShapeLineViewModels.SelectedItemsChanged -= SelectedShapeLineViewModelsOnSelectedItemsChanged;
            globalStatus.SelectionService.SelectedShapeSubLineViewModels.SelectedItemsChanged -= SelectedShapeSubLineViewModelsOnSelectedItemsChanged;
            globalStatus.SelectionService.SelectedShapeLinePointViewModels.SelectedItemsChanged -= SelectedShapeLinePointViewModelsOnSelectedItemsChanged;
        }

        /// <summary>
        /// Relabels the function-type items and the selector helpers of all seven combos before the
        /// base class handles its own language refresh.
        /// </summary>
        public override void OnLanguageChanged()
        {
            AutoShapeLineFunctionTypeItemViewModels.ForEach(itm => itm.OnLanguageChanged());
            BindOffKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.OnLanguageChanged();
            FadeOutKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.OnLanguageChanged();
            FadeOutJacquardKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.OnLanguageChanged();
            MultiStepNarrowingKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.OnLanguageChanged();
            MultiStepWideningKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.OnLanguageChanged();
            NarrowingKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.OnLanguageChanged();
            WideningKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.OnLanguageChanged();
            base.OnLanguageChanged();
        }
        /// <summary>
        /// Does nothing without a selection. For a sub-line the popup opens on GetMainLine's
        /// result, so the curve edited is the main line's.
        /// </summary>
        private void OnChangeCurveTypeCommandExecute()
        {
            if (SelectedTableItemShapeLineViewModel is not null)
            {
                CurveParameterPopupController.Show(this.SelectedTableItemShapeLineViewModel.GetMainLine(), null);
            }
        }

        /// <summary>
        /// Subscribed only to the current line's CurveParameterForMainLineViewModel, so the control
        /// refreshed is the one built for that line in the selection setter.
        /// </summary>
        private void OnCurveParameterChanged(object sender, EventArgs<CurveParameterRefProperties> e)
        {
            CurveParameterControlViewModel.UpdateEverything();
        }

        /// <summary>
        /// Each reset goes through the wrapper property. It therefore uses the same transaction and
        /// StartBusinessCalculation call as an edit, and does nothing when the value is already
        /// null or no line is selected.
        /// </summary>
        private void OnResetFadeOutWidthCommandExecute()
        {
            FadeOutWidth = null;
        }

        private void OnResetFadeOutJacquardWidthCommandExecute()
        { 
            FadeOutJacquardWidth = null; 
        }

        private void OnResetNarrowingShapeNarrowingLookCommandExecute()
        {
            ShapeNarrowingLook = null;
        }

        private void OnResetNarrowingWidthCommandExecute()
        {
            NarrowingWidth = null;
        }

        /// <summary>
        /// Stitch-length key resets compare with Equals in the setter. Once the line reports the
        /// cleared key, OnStitchLengthBorderChanged reloads the selector with the new key and the
        /// default key.
        /// </summary>
        private void OnResetStitchLengthBorderKeyFrontCommandExecute()
        {
            StitchLengthBorderKeyFront = null;
        }

        private void OnResetStitchLengthBorderKeyRearCommandExecute()
        {
            StitchLengthBorderKeyRear = null;
        }

        private void OnResetStitchLengthBorderWidthFrontCommandExecute()
        {
            StitchLengthBorderWidthFront = null;
        }

        private void OnResetStitchLengthBorderWidthRearCommandExecute()
        {
            StitchLengthBorderWidthRear = null;
        }

        private void OnResetWideningWidthCommandExecute()
        {
            WideningWidth = null;
        }

        /// <summary>
        /// Called by the bind-off view model's ItemChanged and directly by
        /// UpdateKnittingElementComboBoxViewModels with a null sender. Only FillingUnionKeyOrId
        /// changes matter. It copies the line's current key and default key into the combo's
        /// selector helper.
        /// </summary>
        private void OnShapeLineBindOffChanged(object? sender, EventArgs<BindOffRefProperties> e)
        {
            if (e.Argument == BindOffRefProperties.FillingUnionKeyOrId)
            {
                if (SelectedTableItemShapeLineViewModel is not null)
                {
                    BindOffKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.SetKeyOrId(SelectedTableItemShapeLineViewModel.BindOffViewModel.FillingUnionKeyOrId);
                    BindOffKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.DefaultKeyOrId = SelectedTableItemShapeLineViewModel.BindOffViewModel.DefaultFillingUnionKeyOrId;                 
                }
            }
        }

        /// <summary>
        /// Routes fade-out changes. The two filling keys reload the fade-out or jacquard combo,
        /// while widths and the no-fade-out flag re-raise the matching wrapper property. Cases not
        /// listed are ignored.
        /// </summary>
        private void OnShapeLineFadeOutChanged(object? sender, EventArgs<FadeOutRefProperties> e)
        {
            switch (e.Argument)
            {
                case FadeOutRefProperties.JacquardFillingKnittingElementKeyOrId:
                    if (SelectedTableItemShapeLineViewModel is not null)
                    {
                        FadeOutJacquardKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.SetKeyOrId(SelectedTableItemShapeLineViewModel.FadeOutViewModel.JacquardFillingUnionKeyOrId);
                        // An empty default is not written, so the helper keeps whatever
                        // DefaultKeyOrId it held before.
                        if (!SelectedTableItemShapeLineViewModel.FadeOutViewModel.DefaultJacquardFillingUnionKeyOrId.IsEmpty)
                        { 
                            FadeOutJacquardKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.DefaultKeyOrId = SelectedTableItemShapeLineViewModel.FadeOutViewModel.DefaultJacquardFillingUnionKeyOrId;
                        }    
                    }
                    break;
                case FadeOutRefProperties.JacquardWidth:                    
                    OnPropertyChanged(() => FadeOutJacquardWidth);
                    break;
                case FadeOutRefProperties.FillingKnittingElementKeyOrId:
                    if (SelectedTableItemShapeLineViewModel is not null)
                    {
                        FadeOutKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.SetKeyOrId(SelectedTableItemShapeLineViewModel.FadeOutViewModel.FillingUnionKeyOrId);
                        // A default pattern element takes precedence over a default knitting
                        // element. Only one default is written, and a pattern-element default is
                        // converted with UnionKeyOrIdConverter for the pattern-element slot.
                        if (!SelectedTableItemShapeLineViewModel.FadeOutViewModel.DefaultPatternElementKeyOrId.IsEmpty)
                        {
                            FadeOutKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.DefaultPatternElementKeyOrId =
                                UnionKeyOrIdConverter.ConvertPatternElementKeyOrId(SelectedTableItemShapeLineViewModel.FadeOutViewModel.DefaultPatternElementKeyOrId);
                        }
                        else if (!SelectedTableItemShapeLineViewModel.FadeOutViewModel.DefaultFillingUnionKeyOrId.IsEmpty)
                        { 
                           FadeOutKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.DefaultKeyOrId =
                              SelectedTableItemShapeLineViewModel.FadeOutViewModel.DefaultFillingUnionKeyOrId; 
                        }
                        
                    }
                    break;
                case FadeOutRefProperties.Width:
                    OnPropertyChanged(() => FadeOutWidth);
                    break;
                case FadeOutRefProperties.IsNoFadeOutInJacquards:
                    OnPropertyChanged(() => IsNoFadeOutInJacquards);
                    break;
                // No UI shows these values, so nothing needs refreshing.
                // case FadeOutRefProperties.FactorBehindGutter: (other version)
                // case FadeOutRefProperties.FadeOuts: (other version)
                //     break;
                case FadeOutRefProperties.FillingPatternElementKeyOrId:
                    if (SelectedTableItemShapeLineViewModel is not null)
                    {
                        // Here the combo's key comes from FillingPatternElementKeyOrId rather than
                        // FillingUnionKeyOrId. The default is chosen the same way as in the
                        // knitting-element case.
                        FadeOutKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.SetKeyOrId(SelectedTableItemShapeLineViewModel.FadeOutViewModel.FillingPatternElementKeyOrId);
                        if (!SelectedTableItemShapeLineViewModel.FadeOutViewModel.DefaultPatternElementKeyOrId.IsEmpty)
                        {
                            FadeOutKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.DefaultPatternElementKeyOrId =
                                UnionKeyOrIdConverter.ConvertPatternElementKeyOrId(SelectedTableItemShapeLineViewModel.FadeOutViewModel.DefaultPatternElementKeyOrId);
                        }
                        else if (!SelectedTableItemShapeLineViewModel.FadeOutViewModel.DefaultFillingUnionKeyOrId.IsEmpty)
                        {
                            FadeOutKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.DefaultKeyOrId =
                                SelectedTableItemShapeLineViewModel.FadeOutViewModel.DefaultFillingUnionKeyOrId;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Keeps the multi-step narrowing combo and the pleat and dart counts in step with the
        /// line. Other properties are ignored.
        /// </summary>
        private void OnShapeLineMultiStepNarrowingChanged(object? sender, EventArgs<MultiStepNarrowingRefProperties> e)
        {
            switch (e.Argument)
            {
                case MultiStepNarrowingRefProperties.FillingUnionKeyOrId:
                    if (SelectedTableItemShapeLineViewModel is not null)
                    {
                        MultiStepNarrowingKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.SetKeyOrId(SelectedTableItemShapeLineViewModel.MultiStepNarrowingViewModel.FillingUnionKeyOrId);
                        MultiStepNarrowingKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.DefaultKeyOrId = SelectedTableItemShapeLineViewModel.MultiStepNarrowingViewModel.DefaultFillingUnionKeyOrId;
                    }
                    break;
                // The step count drives the pleat width shown in the panel, so it refreshes that
                // value rather than a count.
                // case MultiStepNarrowingRefProperties.MultiStepNarrowingCount: (other version)
                //     OnPropertyChanged(() => MultiStepNarrowingPleatWidth);
                //     break;
                case MultiStepNarrowingRefProperties.PleatCount:
                    OnPropertyChanged(() => MultiStepNarrowingPleatCount);
                    break;
                case MultiStepNarrowingRefProperties.DartCount:                
                    OnPropertyChanged(() => MultiStepNarrowingDartCount);
                    break;
                    
            }
        }

        /// <summary>
        /// Only a change of FillingUnionKeyOrId reloads the multi-step widening combo with the
        /// current key and the default key.
        /// </summary>
        private void OnShapeLineMultiStepWideningChanged(object? sender, EventArgs<MultiStepWideningRefProperties> e)
        {
            if (e.Argument == MultiStepWideningRefProperties.FillingUnionKeyOrId)
            {
                if (SelectedTableItemShapeLineViewModel is not null)
                {
                    MultiStepWideningKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.SetKeyOrId(SelectedTableItemShapeLineViewModel.MultiStepWideningViewModel.FillingUnionKeyOrId);
                    MultiStepWideningKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.DefaultKeyOrId = SelectedTableItemShapeLineViewModel.MultiStepWideningViewModel.DefaultFillingUnionKeyOrId;
                }
            }
        }

        /// <summary>
        /// A look change also refreshes the default entry of ShapeNarrowingLookItems from the
        /// line's DefaultShapeNarrowingLook.
        /// </summary>
        private void OnShapeLineNarrowingChanged(object? sender, EventArgs<NarrowingRefProperties> e)
        {
            switch (e.Argument)
            {
                case NarrowingRefProperties.FillingUnionKeyOrId:
                    if (SelectedTableItemShapeLineViewModel is not null)
                    {
                        NarrowingKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.SetKeyOrId(SelectedTableItemShapeLineViewModel.NarrowingViewModel.FillingUnionKeyOrId);
                        NarrowingKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.DefaultKeyOrId = SelectedTableItemShapeLineViewModel.NarrowingViewModel.DefaultFillingUnionKeyOrId;
                    }
                    break;
                case NarrowingRefProperties.ShapeNarrowingLook:
                    OnPropertyChanged(() => ShapeNarrowingLook);
                    UpdateShapeNarrowingLookItems();
                    break;
                case NarrowingRefProperties.Width:
                    OnPropertyChanged(() => NarrowingWidth);
                    break;
                // The narrowing factor has no control in this panel.
                // case NarrowingRefProperties.Factor: (other version)
                //     break;
            }
        }

        /// <summary>
        /// Widening reloads its combo on a filling change and re-raises WideningWidth on a width
        /// change.
        /// </summary>
        private void OnShapeLineWideningChanged(object? sender, EventArgs<WideningRefProperties> e)
        {
            switch (e.Argument)
            {
                case WideningRefProperties.FillingUnionKeyOrId:
                    if (SelectedTableItemShapeLineViewModel is not null)
                    {
                        WideningKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.SetKeyOrId( SelectedTableItemShapeLineViewModel.WideningViewModel.FillingUnionKeyOrId);
                        WideningKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.DefaultKeyOrId = SelectedTableItemShapeLineViewModel.WideningViewModel.DefaultFillingUnionKeyOrId;
                    }
                    break;
                case WideningRefProperties.Width:
                    OnPropertyChanged(() => WideningWidth);
                    break;
            }
        }

        /// <summary>
        /// A key change reloads the matching selector with the key and the default key. The width
        /// cases take no action here. Width notifications arrive through
        /// OnTableItemShapeLineViewModelChanged instead, where the line's own
        /// StitchLengthBorderWidthFront or Rear change re-raises the wrapper.
        /// </summary>
        private void OnStitchLengthBorderChanged(object? sender, EventArgs<StitchLengthBorderProperties> e)
        {
            switch (e.Argument)
            {
                case StitchLengthBorderProperties.StitchLengthBorderKeyFront:
                    if (this.SelectedTableItemShapeLineViewModel is not null)
                    {
                        this.StitchLengthFrontSelectorViewModel.SetKey(this.SelectedTableItemShapeLineViewModel
                            .StitchLengthBorderViewModel.KeyFront);
                        this.StitchLengthFrontSelectorViewModel.SetDefaultKey(this.SelectedTableItemShapeLineViewModel
                            .StitchLengthBorderViewModel.DefaultKeyFront);
                    }
                    break;
                case StitchLengthBorderProperties.StitchLengthBorderKeyRear:
                    if (this.SelectedTableItemShapeLineViewModel is not null)
                    {
                        this.StitchLengthRearSelectorViewModel.SetKey(this.SelectedTableItemShapeLineViewModel
                            .StitchLengthBorderViewModel.KeyRear);
                        this.StitchLengthRearSelectorViewModel.SetDefaultKey(this.SelectedTableItemShapeLineViewModel
                            .StitchLengthBorderViewModel.DefaultKeyRear);
                    }

                    break;
                // case StitchLengthBorderProperties.FactorFront: (other version)
                // case StitchLengthBorderProperties.FactorRear: (other version)
                //     break;
                case StitchLengthBorderProperties.StitchLengthBorderWidthFront:
                    break;
                case StitchLengthBorderProperties.StitchLengthBorderWidthRear:
                    break;
            }

        }

        /// <summary>
        /// Maps line-level change enums to wrapper notifications. A function type change and a
        /// dynamic flag change both resync the function combo through
        /// UpdateAutoShapeLineFunctionTypeViewModels.
        /// </summary>
        private void OnTableItemShapeLineViewModelChanged(object? sender, EventArgs<TableItemShapeLineViewModelProperties> e)
        {
            switch (e.Argument)
            {
                case TableItemShapeLineViewModelProperties.ShapeCurveTypeForMainLine:
                    OnPropertyChanged(() => IsGksAndIsMainLineOrCurveTypeIsUserDefined);
                    break;
                case TableItemShapeLineViewModelProperties.ShapeLineFunctionType:
                case TableItemShapeLineViewModelProperties.IsDynamicLineFunction:
                    UpdateAutoShapeLineFunctionTypeViewModels();
                    break;
                case TableItemShapeLineViewModelProperties.IsStartForMainLine:
                    OnPropertyChanged(() => IsStartForMainLine);
                    break;
                case TableItemShapeLineViewModelProperties.IsVerticalAlwaysToOriginForMainLine:
                    OnPropertyChanged(() => IsVerticalAlwaysToOriginForMainLine);
                    break;
                case TableItemShapeLineViewModelProperties.IsHorizontalAlwaysToOriginForMainLine:
                    OnPropertyChanged(() => IsHorizontalAlwaysToOriginForMainLine);
                    break;
                case TableItemShapeLineViewModelProperties.StitchLengthBorderKeyFront:
                    OnPropertyChanged(() => StitchLengthBorderKeyFront);
                    break;
                case TableItemShapeLineViewModelProperties.StitchLengthBorderWidthFront:
                    OnPropertyChanged(() => StitchLengthBorderWidthFront);
                    break;
                case TableItemShapeLineViewModelProperties.StitchLengthBorderKeyRear:
                    OnPropertyChanged(() => StitchLengthBorderKeyRear);
                    break;
                case TableItemShapeLineViewModelProperties.StitchLengthBorderWidthRear:
                    OnPropertyChanged(() => StitchLengthBorderWidthRear);
                    break;
            }
        }

        /// <summary>
        /// False with no selection, or when gore knitting is off on the selected line.
        /// </summary>
        private bool OpenGoreKnittingOptionsDialogCommandCanExecute(object o)
        {
            if (SelectedTableItemShapeLineViewModel is null || !SelectedTableItemShapeLineViewModel.IsGoreKnitting)
            {
                return false;
            }

            return true;

        }

        /// <summary>
        /// The dialog is resolved on each call and skipped if the container returns null. It
        /// receives IsGks, the single shape and the line, runs modally over the main window, and
        /// has Cleanup called on it after it closes.
        /// </summary>
        private void OpenGoreKnittingOptionsDialogCommandExecute()
        {
            if (DependencyInjectionFactory.GetInstance<IGoreKnittingOptionsDialog>() is { } dialog)
            {
                dialog.Init(IsGks, SingleShapeDataViewModel, this.SelectedTableItemShapeLineViewModel);
                dialog.DoModal(Application.Current.MainWindow);
                dialog.Cleanup();
            }
        }

        /// <summary>
        /// Backing store for SelectedTabIndexChanged. Handlers are added and removed through the
        /// event accessors and fired by the tab setter.
        /// </summary>
        private readonly WeakEvent selectedTabIndexChangedWeakEvent = new WeakEvent();

        /// <summary>
        /// The event arguments are ignored; the selection is recomputed from all three lists.
        /// </summary>
        private void SelectedShapeLineViewModelsOnSelectedItemsChanged(object? sender, EventArgs<IEnumerable<ITableItemShapeLineViewModel>> eventArgs)
        {
            SynchronizeSelectedShapeLineWithGlobalStatus();
        }

        private void SelectedShapeSubLineViewModelsOnSelectedItemsChanged(object? sender, EventArgs<IEnumerable<ITableItemShapeLineViewModel>> eventArgs)
        {
            SynchronizeSelectedShapeLineWithGlobalStatus();
        }

        private void SelectedShapeLinePointViewModelsOnSelectedItemsChanged(object? sender, EventArgs<IEnumerable<ITableItemShapeLineViewModel>> e)
        {
            SynchronizeSelectedShapeLineWithGlobalStatus();
        }

        /// <summary>
        /// For a sub-line the dialog edits the main line's distances, but the title is built from
        /// the selected line's size and fabric piece. The title is assembled from the translated
        /// dialog title, " - ", the translated shape-size label, a space, the size name, " - " and
        /// the fabric piece name. If GetMainLine returns null, no dialog is shown.
        /// </summary>
        private void ShowMultiStepNarrowingDistancesCommandExecute()
        {
            if (SelectedTableItemShapeLineViewModel is null)
            {
                return;
            }

            var dlg = DependencyInjectionFactory.GetInstance<IMultiStepNarrowingDistancesDialog>();
            var tableItemShapeLineViewModel = SelectedTableItemShapeLineViewModel;
            if (SelectedTableItemShapeLineViewModel.IsSubLine)
            {
                tableItemShapeLineViewModel = SelectedTableItemShapeLineViewModel.GetMainLine();
            }

            if (tableItemShapeLineViewModel is not null)
            {
                var title = this.Translation["DistancesDialog_Title_DistancesOfLine"]
                    .ToString();
                title += " - ";
                title += Translation["ShapeEditorControl_Label_ShapeSize"].ToString();
                title += " ";
                title += SelectedTableItemShapeLineViewModel.SingleShapeDataViewModel.ShapeSizeDataViewModel.Name;
                title += " - ";
                title += SelectedTableItemShapeLineViewModel.SingleShapeDataViewModel.FabricPieceViewModel.Name;
                dlg.Title = title;
                dlg.Init(tableItemShapeLineViewModel);
                dlg.DoModal(Application.Current.MainWindow);
            }
        }

        /// <summary>
        /// Same flow as the multi-step narrowing distances, with the widening dialog. The dialog is
        /// resolved only when a line is selected.
        /// </summary>
        private void ShowMultiStepWideningDistancesCommandExecute()
        {
            if (SelectedTableItemShapeLineViewModel is not null)
            {
                var dlg = DependencyInjectionFactory.GetInstance<IMultiStepWideningDistancesDialog>();
                var tableItemShapeLineViewModel = SelectedTableItemShapeLineViewModel;
                if (SelectedTableItemShapeLineViewModel.IsSubLine)
                {
                    tableItemShapeLineViewModel = SelectedTableItemShapeLineViewModel.GetMainLine();
                }

                if (tableItemShapeLineViewModel is not null)
                {
                    var title = this.Translation["DistancesDialog_Title_DistancesOfLine"]
                        .ToString();
                    title += " - ";
                    title += Translation["ShapeEditorControl_Label_ShapeSize"].ToString();
                    title += " ";
                    title += SelectedTableItemShapeLineViewModel.SingleShapeDataViewModel.ShapeSizeDataViewModel.Name;
                    title += " - ";
                    title += SelectedTableItemShapeLineViewModel.SingleShapeDataViewModel.FabricPieceViewModel.Name;
                    dlg.Title = title;
                    dlg.Init(tableItemShapeLineViewModel);
                    dlg.DoModal(Application.Current.MainWindow);
                }
            }

        }

        /// <summary>
        /// Follow-up work after an edit. In IsGks mode ShapingBase is cast to IShapingGrading: the
        /// three main-line flags update geometry with true, the function type with false, and
        /// nothing else acts or publishes. Otherwise ShapingBase is cast to IShapingLineShape:
        /// attribute edits are copied to a mirrored line, a function change updates the line
        /// function, and a change message is always published. Each explicit cast throws if
        /// ShapingBase does not implement that interface.
        /// </summary>
        private void StartBusinessCalculation(TableItemShapeLineViewModelProperties changedProperty)
        {
            if (IsGks)
            {
                var shapingBusinessGks = (IShapingGrading)DependencyInjectionFactory
                    .GetInstance<IApplicationService>()
                    .ShapeService
                    .ShapingBase;

                switch (changedProperty)
                {
                    case TableItemShapeLineViewModelProperties.IsHorizontalAlwaysToOriginForMainLine:
                    case TableItemShapeLineViewModelProperties.IsStartForMainLine:
                    case TableItemShapeLineViewModelProperties.IsVerticalAlwaysToOriginForMainLine:
                        shapingBusinessGks.SingleShapeBusiness.UpdateShapeLineGeometry(SelectedTableItemShapeLineViewModel!, true, changedProperty);
                        break;

                    case TableItemShapeLineViewModelProperties.ShapeLineFunctionType:
                        shapingBusinessGks.SingleShapeBusiness.UpdateShapeLineGeometry(this.SelectedTableItemShapeLineViewModel!, false, changedProperty);
                        break;

                    default:
                        break;
                }
            }
            else
            {
                var shapingBusiness = (IShapingLineShape)DependencyInjectionFactory.GetInstance<IApplicationService>()
                    .ShapeService
                    .ShapingBase;
                switch (changedProperty)
                {
                    case TableItemShapeLineViewModelProperties.Widening:
                    case TableItemShapeLineViewModelProperties.Narrowing:
                    case TableItemShapeLineViewModelProperties.StitchLengthBorderKeyFront:
                    case TableItemShapeLineViewModelProperties.StitchLengthBorderWidthFront:
                    case TableItemShapeLineViewModelProperties.StitchLengthBorderKeyRear:
                    case TableItemShapeLineViewModelProperties.StitchLengthBorderWidthRear:
                    case TableItemShapeLineViewModelProperties.IsGoreKnitting:
                    case TableItemShapeLineViewModelProperties.FadeOut:
                    case TableItemShapeLineViewModelProperties.MultiStepNarrowing:
                        // Copying happens only when the edited line's element has
                        // AttributesMirrorType Mirrored.
                        if (SelectedTableItemShapeLineViewModel != null && SelectedTableItemShapeLineViewModel.ShapeElementDataViewModel.AttributesMirrorType == MirrorKind.Mirrored)
                        {
                            shapingBusiness.ShapeLineBusiness.CopyAttributesToMirroredLine(SelectedTableItemShapeLineViewModel);                        
                        }
                        break;
                    case TableItemShapeLineViewModelProperties.ShapeLineFunctionType:
                        shapingBusiness.ShapeLineBusiness.UpdateLineFunction(this.SelectedTableItemShapeLineViewModel);
                        break;
                    // Outside IsGks the main-line flags need no recalculation; only the change
                    // message below is published.
                    case TableItemShapeLineViewModelProperties.IsStartForMainLine:
                        break;
                    case TableItemShapeLineViewModelProperties.IsVerticalAlwaysToOriginForMainLine:
                        break;
                    case TableItemShapeLineViewModelProperties.IsHorizontalAlwaysToOriginForMainLine:
                        break;
                    // case TableItemShapeLineViewModelProperties.MultiStepNarrowingDartCount: (other version)
                    //     break;
                    // case TableItemShapeLineViewModelProperties.IsNoFadeOutInJacquards: (other version)
                    //     break;
                }

                // Dereferences SingleShapeDataViewModel, so this method needs a selected line.
                // Every caller in this class checks for one before calling.
                EventAggregator.Publish(new ShapeEditorChangeInfoMessage(this.SingleShapeDataViewModel!.SingleShape));

            }
        }


        private void SynchronizeSelectedShapeLineWithGlobalStatus()
        {
            // Collects the selected lines and sub-lines. Only when both are empty and exactly one
            // point is selected is that point's item taken. The panel binds a line only if the
            // combined count is exactly one. Example: one line plus one sub-line gives two, so the
            // selection becomes null. No line and one point gives one, so that item is shown.
            var list = globalStatus.SelectionService.SelectedShapeLineViewModels.SelectedItems.ToList();
            list.AddRange(globalStatus.SelectionService.SelectedShapeSubLineViewModels.SelectedItems);
            // Select one point too - this is needed for the knitting ke.
            if (!list.Any() && globalStatus.SelectionService.SelectedShapeLinePointViewModels.SelectedItems.Count() == 1)
            {
                list.Add(globalStatus.SelectionService.SelectedShapeLinePointViewModels.SelectedItems.FirstOrDefault());
            }
            SelectedTableItemShapeLineViewModel = list.Count == 1 ? list.FirstOrDefault() : null;
        }
        private void UpdateShapeNarrowingLookItems()
        {
            // Fills ShapeNarrowingLookItems once. The first entry is a default with Value null and
            // IsDefaultValue true, followed by one entry per factory look, so a factory list of N
            // looks gives N+1 entries. Later calls only update which look the default entry
            // displays.
            var shapeNarrowingLookViewModel = ViewModel.Factory.GetShapeNarrowingLookViewModel();
            // If not existing add item with default value.
            if (!ShapeNarrowingLookItems.Any())
            {
                // The default entry displays the first factory look until a selected line supplies
                // its DefaultShapeNarrowingLook. Its null Value sets it apart from the real looks.
                ShapeNarrowingLookItems.Add(new ShapeNarrowingLookItemWrapperViewModel(shapeNarrowingLookViewModel.Items.First())
                {
                    Value = null, IsDefaultValue = true
                });
                // Add the other items.
                foreach (var shapeNarrowingLookItemViewModel in shapeNarrowingLookViewModel.Items)
                {
                    if (false /* shapeNarrowingLookItemViewModel.Value == global::Phx.Components.Data.PatternData.Shape.ShapeNarrowingLook.Default (other version) */ ||
                        false /* shapeNarrowingLookItemViewModel.Value == global::Phx.Components.Data.PatternData.Shape.ShapeNarrowingLook.USBNook (other version) */)
                    {
                        continue;
                    }

                    var vm = new ShapeNarrowingLookItemWrapperViewModel(shapeNarrowingLookItemViewModel)
                    {
                        Value = shapeNarrowingLookItemViewModel.Value, IsDefaultValue = false
                    };
                    ShapeNarrowingLookItems.Add(vm);
                }
            }

            // Update DefaultShapeNarrowingLook. 
            var item = ShapeNarrowingLookItems.First(itm => itm.IsDefaultValue);
            if (SelectedTableItemShapeLineViewModel != null)
            {
                // First throws when no factory look equals this default, so the line's default
                // must be one of the factory's values.
                var shapeNarrowingDefaultValue = SelectedTableItemShapeLineViewModel.NarrowingViewModel.DefaultShapeNarrowingLook;

                item.ShapeNarrowingLookItemViewModel = shapeNarrowingLookViewModel.Items.First(itm => itm.Value == shapeNarrowingDefaultValue); // No Default value is allowed.

            }
        }

        #region WeakEvent

        /// <summary>
        /// Subscribers are kept in the weak event rather than a delegate field. They are called
        /// with the new tab whenever ShapeLineAttributeCurrentTab changes.
        /// </summary>
        public event EventHandler<EventArgs<ShapeLineAttributeCurrentTab>> SelectedTabIndexChanged
        {
            add => this.selectedTabIndexChangedWeakEvent.Add(value);
            remove => this.selectedTabIndexChangedWeakEvent.Remove(value);
        }
        #endregion

        #region Private Helper


        /// <summary>
        /// Sets up one combo's selector helper: allowed types, whether the change-directory entry
        /// shows, empty and default entries, the database folder and the start folder. It then
        /// attaches the handler that receives the user's picks. The constructor calls it once per
        /// combo.
        /// </summary>
        private void InitKnittingElementSelector(KnittingActionComboBoxViewModel knittingActionComboBoxViewModel, bool showChangeDirectory, Guid defaultFolder, EventHandler knittingElementChangedHandler, IList<ModuleTypes> allowedKnittingElementTypes, Guid? defaultKwFolder = null)
        {
            var useKwProject = false /* knittingActionComboBoxViewModel.KnittingActionSelectorHelper.PatternProjectDataViewModel.ProjectKind is PatternProjectKind.KwList or PatternProjectKind.KeProject (other version) */;
            knittingActionComboBoxViewModel.KnittingActionSelectorHelper.AllowedKnittingElementTypes = allowedKnittingElementTypes;
            knittingActionComboBoxViewModel.KnittingActionSelectorHelper.ShowChangeDirectoryEntry = showChangeDirectory;
            knittingActionComboBoxViewModel.KnittingActionSelectorHelper.ShowEmptyEntry = true;
            knittingActionComboBoxViewModel.KnittingActionSelectorHelper.ShowDefaultEntry = true;
            knittingActionComboBoxViewModel.KnittingActionSelectorHelper.EmptyEntryKeyOrId =
                new UnionKeKeyOrId(Guid.Empty);
            knittingActionComboBoxViewModel.KnittingActionSelectorHelper.DefaultKeyOrIdValue = null;
            knittingActionComboBoxViewModel.KnittingActionSelectorHelper.ShowDataBaseFolder = true;
            if (useKwProject && defaultKwFolder.HasValue)
            {
                knittingActionComboBoxViewModel.KnittingActionSelectorHelper.FolderId = defaultKwFolder.Value;
            }
            else
            {
                knittingActionComboBoxViewModel.KnittingActionSelectorHelper.FolderId = defaultFolder;
            }

            knittingActionComboBoxViewModel.SelectedKnittingElementChanged += knittingElementChangedHandler;
        }

        /// <summary>
        /// Each KeChanged handler reads the combo's current KeyOrId and hands it, together with the
        /// selected line and IsGks, to ShapeKnittingElementChangeHelper.
        /// </summary>
        private void OnBindOffKeChanged(object sender, EventArgs e)
        {
            var keyOrId = BindOffKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.KeyOrId;
            ShapeKnittingElementChangeHelper.HandleShapeLineBindOffKnittingElementChange(SelectedTableItemShapeLineViewModel, keyOrId, IsGks);
        }

        /// <summary>
        /// Fade-out passes the whole selector helper instead of a key, since its combo may hold
        /// either a knitting element or a pattern element.
        /// </summary>
        private void OnFadeOutKeChanged(object sender, EventArgs e)
        {
            ShapeKnittingElementChangeHelper.HandleShapeLineFadeOutChange(SelectedTableItemShapeLineViewModel, this.FadeOutKnittingActionComboBoxViewModel.KnittingActionSelectorHelper, IsGks);
        }

        /// <summary>
        /// A selection without a value is passed as an explicit null, the same argument the
        /// jacquard reset command uses.
        /// </summary>
        private void OnFadeOutJacquardKeChanged(object sender, EventArgs e)
        {
            var keyOrId = FadeOutJacquardKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.KeyOrId;
            if (keyOrId.HasValue)
            {
                ShapeKnittingElementChangeHelper.HandleShapeLineFadeOutJacquardKnittingElementChange(
                    SelectedTableItemShapeLineViewModel, keyOrId, IsGks);
            }
            else
            {
                ShapeKnittingElementChangeHelper.HandleShapeLineFadeOutJacquardKnittingElementChange(
                    SelectedTableItemShapeLineViewModel, null, IsGks);
            }
        }

        private void OnMultiStepNarrowingKeChanged(object sender, EventArgs e)
        {
            var keyOrId = MultiStepNarrowingKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.KeyOrId;
            ShapeKnittingElementChangeHelper.HandleShapeLineMultiStepNarrowingKnittingElementChange(
                SelectedTableItemShapeLineViewModel, keyOrId, IsGks);
        }

        private void OnMultiStepWideningKeChanged(object sender, EventArgs e)
        {
            var keyOrId = MultiStepWideningKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.KeyOrId;
            ShapeKnittingElementChangeHelper.HandleShapeLineMultiStepWideningKnittingElementChange(SelectedTableItemShapeLineViewModel, keyOrId, IsGks);
        }

        private void OnNarrowingKeChanged(object sender, EventArgs e)
        {
            var keyOrId = NarrowingKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.KeyOrId;
            ShapeKnittingElementChangeHelper.HandleShapeLineNarrowingKnittingElementChange(SelectedTableItemShapeLineViewModel, keyOrId, IsGks);
        }

        /// <summary>
        /// Reset commands call the same helper methods as the combo handlers, with null in place of
        /// a key.
        /// </summary>
        private void OnResetBindOffKnittingElementCommandExecute()
        {
            ShapeKnittingElementChangeHelper.HandleShapeLineBindOffKnittingElementChange(this.SelectedTableItemShapeLineViewModel, null, IsGks);
        }

        /// <summary>
        /// Fade-out reset clears both the knitting element and the pattern element, since either
        /// can fill the fade-out.
        /// </summary>
        private void OnResetFadeOutKnittingElementCommandExecute()
        {
            ShapeKnittingElementChangeHelper.HandleShapeLineFadeOutKnittingElementChange(this.SelectedTableItemShapeLineViewModel, null, IsGks);
            ShapeKnittingElementChangeHelper.HandleShapeLineFadeOutPatternElementChange(this.SelectedTableItemShapeLineViewModel, null, IsGks);
        }

        private void OnResetFadeOutJacquardKnittingElementCommandExecute()
        {
            ShapeKnittingElementChangeHelper.HandleShapeLineFadeOutJacquardKnittingElementChange(this.SelectedTableItemShapeLineViewModel, null, IsGks);
        }

        private void OnResetMultiStepNarrowingKnittingElementCommandExecute()
        {
            ShapeKnittingElementChangeHelper.HandleShapeLineMultiStepNarrowingKnittingElementChange(SelectedTableItemShapeLineViewModel, null, IsGks);            
        }

        private void OnResetMultiStepWideningKnittingElementCommandExecute()
        {
            ShapeKnittingElementChangeHelper.HandleShapeLineMultiStepWideningKnittingElementChange(SelectedTableItemShapeLineViewModel, null, IsGks);
        }

        private void OnResetNarrowingKnittingElementCommandExecute()
        {
            ShapeKnittingElementChangeHelper.HandleShapeLineNarrowingKnittingElementChange(SelectedTableItemShapeLineViewModel, null, IsGks);
        }

        private void OnResetWideningKnittingElementCommandExecute()
        {
            ShapeKnittingElementChangeHelper.HandleShapeLineWideningKnittingElementChange(this.SelectedTableItemShapeLineViewModel, null, IsGks);
        }

        private void OnWideningKeChanged(object sender, EventArgs e)
        {
            var keyOrId = WideningKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.KeyOrId;
            ShapeKnittingElementChangeHelper.HandleShapeLineWideningKnittingElementChange(SelectedTableItemShapeLineViewModel, keyOrId, IsGks);
        }

        /// <summary>
        /// Reloads the combos from a newly selected line by calling the change handlers directly.
        /// The fade-out combo loads from whichever filling is set, with fallbacks: both fillings
        /// null with a non-empty default knitting element takes the knitting-element path; both
        /// null with a default pattern element takes the pattern path; only a pattern element set
        /// takes the pattern path; only a knitting element set takes the knitting-element path.
        /// With both set, or both null and both defaults empty, the fade-out combo is not reloaded.
        /// </summary>
        private void UpdateKnittingElementComboBoxViewModels()
        {
            OnShapeLineMultiStepNarrowingChanged(null, new EventArgs<MultiStepNarrowingRefProperties>(MultiStepNarrowingRefProperties.FillingUnionKeyOrId));
            OnShapeLineNarrowingChanged(null, new EventArgs<NarrowingRefProperties>(NarrowingRefProperties.FillingUnionKeyOrId));
            OnShapeLineMultiStepWideningChanged(null, new EventArgs<MultiStepWideningRefProperties>(MultiStepWideningRefProperties.FillingUnionKeyOrId));
            OnShapeLineWideningChanged(null, new EventArgs<WideningRefProperties>(WideningRefProperties.FillingUnionKeyOrId));
            OnShapeLineBindOffChanged(null, new EventArgs<BindOffRefProperties>(BindOffRefProperties.FillingUnionKeyOrId));
            OnShapeLineFadeOutChanged(null, new EventArgs<FadeOutRefProperties>(FadeOutRefProperties.JacquardFillingKnittingElementKeyOrId));
            if (SelectedTableItemShapeLineViewModel?.FadeOutViewModel.FillingUnionKeyOrId == null && SelectedTableItemShapeLineViewModel?.FadeOutViewModel.FillingPatternElementKeyOrId ==
                null && SelectedTableItemShapeLineViewModel?.FadeOutViewModel.DefaultFillingUnionKeyOrId.IsEmpty == false)
            {
                OnShapeLineFadeOutChanged(null, new EventArgs<FadeOutRefProperties>(FadeOutRefProperties.FillingKnittingElementKeyOrId));
            }
            else if (SelectedTableItemShapeLineViewModel?.FadeOutViewModel.FillingUnionKeyOrId == null && SelectedTableItemShapeLineViewModel?.FadeOutViewModel.FillingPatternElementKeyOrId ==
                null && SelectedTableItemShapeLineViewModel?.FadeOutViewModel.DefaultPatternElementKeyOrId.IsEmpty == false)
            {
                OnShapeLineFadeOutChanged(null, new EventArgs<FadeOutRefProperties>(FadeOutRefProperties.FillingPatternElementKeyOrId));
            }
            else if (SelectedTableItemShapeLineViewModel?.FadeOutViewModel.FillingUnionKeyOrId == null && SelectedTableItemShapeLineViewModel?.FadeOutViewModel.FillingPatternElementKeyOrId !=
                null)
            {
                OnShapeLineFadeOutChanged(null, new EventArgs<FadeOutRefProperties>(FadeOutRefProperties.FillingPatternElementKeyOrId));
            }
            else if (SelectedTableItemShapeLineViewModel?.FadeOutViewModel.FillingUnionKeyOrId != null && SelectedTableItemShapeLineViewModel?.FadeOutViewModel.FillingPatternElementKeyOrId ==
                null)
            {
                OnShapeLineFadeOutChanged(null, new EventArgs<FadeOutRefProperties>(FadeOutRefProperties.FillingKnittingElementKeyOrId));
            }
        }

        /// <summary>
        /// All editable properties below follow the same pattern. The getter reads the selected
        /// line, or returns null, zero or false when none is selected. The setter acts only on a
        /// real change with a line selected, writes inside a transaction, and then calls
        /// StartBusinessCalculation with the matching property kind. Both fade-out widths report
        /// FadeOut.
        /// </summary>
        public ushort? FadeOutWidth
        {
            get => SelectedTableItemShapeLineViewModel?.FadeOutViewModel.Width;
            set
            {
                if (FadeOutWidth != value && SelectedTableItemShapeLineViewModel is not null)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.Open, () =>
                    {
                        this.SelectedTableItemShapeLineViewModel.FadeOutViewModel.Width = value;
                        StartBusinessCalculation(TableItemShapeLineViewModelProperties.FadeOut);
                    });
                }
            }
        }

        public ushort? FadeOutJacquardWidth
        {
            get => SelectedTableItemShapeLineViewModel?.FadeOutViewModel.JacquardWidth;
            set
            {
                if (FadeOutJacquardWidth != value && SelectedTableItemShapeLineViewModel is not null)
                    TransactionManagerHelper.UseTransaction(TransactionId.Open, () =>
                    {
                        this.SelectedTableItemShapeLineViewModel.FadeOutViewModel.JacquardWidth = value;
                        StartBusinessCalculation(TableItemShapeLineViewModelProperties.FadeOut);
                    });
            }
        }
        public bool IsNoFadeOutInJacquards
        {
            get => SelectedTableItemShapeLineViewModel is not null && SelectedTableItemShapeLineViewModel.FadeOutViewModel.IsNoFadeOutInJacquards;
            set
            {
                if (IsNoFadeOutInJacquards != value && SelectedTableItemShapeLineViewModel is not null)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.Open, () =>
                    {
                        SelectedTableItemShapeLineViewModel.FadeOutViewModel.IsNoFadeOutInJacquards = value;
                        // This passes FadeOut, not a jacquard-specific property, and the
                        // FadeOut case in StartBusinessCalculation is what copies the value
                        // to a mirrored line.
                        StartBusinessCalculation(TableItemShapeLineViewModelProperties.FadeOut);
                    });
                }
            }
        }
        /// <summary>
        /// Also drives the CanExecute of OpenGoreKnittingOptionsDialogCommand, which reads the
        /// line's IsGoreKnitting directly.
        /// </summary>
        public bool IsGoreKnitting
        {
            get => SelectedTableItemShapeLineViewModel is not null && SelectedTableItemShapeLineViewModel.IsGoreKnitting;
            set
            {
                if (IsGoreKnitting != value && SelectedTableItemShapeLineViewModel is not null)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.Open, () =>
                    {
                        this.SelectedTableItemShapeLineViewModel.IsGoreKnitting = value;
                        StartBusinessCalculation(TableItemShapeLineViewModelProperties.IsGoreKnitting);
                    });
                }
            }
        }

        /// <summary>
        /// Returns 0 with no selection. Pleat width and pleat count share the
        /// SetXEShapeMultiStepNarrowingPleatWidth transaction id, while dart count uses its own.
        /// </summary>
        public ushort MultiStepNarrowingPleatWidth
        {
            get => SelectedTableItemShapeLineViewModel?.MultiStepNarrowingViewModel.PleatWidth ?? (ushort)0;
            set
            {
                if (MultiStepNarrowingPleatWidth != value && SelectedTableItemShapeLineViewModel is not null)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SetXEShapeMultiStepNarrowingPleatWidth, () =>
                    {
                        this.SelectedTableItemShapeLineViewModel.MultiStepNarrowingViewModel.PleatWidth = value;
                        StartBusinessCalculation(TableItemShapeLineViewModelProperties.MultiStepNarrowing);
                    });
                }
            }
        }
        public ushort MultiStepNarrowingPleatCount
        {
            get => SelectedTableItemShapeLineViewModel?.MultiStepNarrowingViewModel.PleatCount ?? (ushort)0;
            set
            {
                if (MultiStepNarrowingPleatCount != value && SelectedTableItemShapeLineViewModel is not null)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SetXEShapeMultiStepNarrowingPleatWidth, () =>
                    {
                        this.SelectedTableItemShapeLineViewModel.MultiStepNarrowingViewModel.PleatCount = value;
                        StartBusinessCalculation(TableItemShapeLineViewModelProperties.MultiStepNarrowing);
                    });
                }
            }
        }
        public ushort MultiStepNarrowingDartCount
        {
            get => SelectedTableItemShapeLineViewModel?.MultiStepNarrowingViewModel.DartCount ?? (ushort)0;
            set
            {
                if (MultiStepNarrowingDartCount != value && SelectedTableItemShapeLineViewModel is not null)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SetXEShapeMultiStepNarrowingDartCount, () =>
                    {
                        this.SelectedTableItemShapeLineViewModel.MultiStepNarrowingViewModel.DartCount = value;
                        // Dart count recalculates as a multi-step narrowing change, which is what
                        // copies it to a mirrored line.
                        StartBusinessCalculation(TableItemShapeLineViewModelProperties.MultiStepNarrowing);
                    });
                }
            }
        }

        /// <summary>
        /// A null look on the line matches the default entry of ShapeNarrowingLookItems, whose
        /// Value is null. A look change recalculates as Narrowing, the same as NarrowingWidth.
        /// </summary>
        public ShapeNarrowingLook? ShapeNarrowingLook
        {
            get => SelectedTableItemShapeLineViewModel?.NarrowingViewModel.ShapeNarrowingLook;
            set
            {
                if (ShapeNarrowingLook != value && SelectedTableItemShapeLineViewModel is not null)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.Open, () =>
                    {
                        this.SelectedTableItemShapeLineViewModel.NarrowingViewModel.ShapeNarrowingLook = value;
                        StartBusinessCalculation(TableItemShapeLineViewModelProperties.Narrowing);
                    });
                }
            }
        }

        public ushort? NarrowingWidth
        {
            get => SelectedTableItemShapeLineViewModel?.NarrowingViewModel.Width;
            set
            {
                if (NarrowingWidth != value && SelectedTableItemShapeLineViewModel is not null)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.Open, () =>
                    {
                        this.SelectedTableItemShapeLineViewModel.NarrowingViewModel.Width = value;
                        StartBusinessCalculation(TableItemShapeLineViewModelProperties.Narrowing);
                    });
                }
            }
        }

        /// <summary>
        /// With no selection the getter returns Key16.Empty rather than null. Equals compares the
        /// nullable keys by value, so assigning an equal key starts no transaction.
        /// </summary>
        public Key16? StitchLengthBorderKeyFront
        {
            get => SelectedTableItemShapeLineViewModel is not null ? SelectedTableItemShapeLineViewModel.StitchLengthBorderViewModel.KeyFront : Key16.Empty;
            set
            {
                if (!StitchLengthBorderKeyFront.Equals(value) && SelectedTableItemShapeLineViewModel is not null)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.Open, () =>
                    {
                        this.SelectedTableItemShapeLineViewModel.StitchLengthBorderViewModel.KeyFront = value;
                        StartBusinessCalculation(TableItemShapeLineViewModelProperties.StitchLengthBorderKeyFront);
                    });
                }
            }
        }

        public Key16? StitchLengthBorderKeyRear
        {
            get => SelectedTableItemShapeLineViewModel is not null ? SelectedTableItemShapeLineViewModel.StitchLengthBorderViewModel.KeyRear : Key16.Empty;
            set
            {
                if (!StitchLengthBorderKeyRear.Equals(value) && SelectedTableItemShapeLineViewModel is not null)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.Open, () =>
                    {
                        this.SelectedTableItemShapeLineViewModel.StitchLengthBorderViewModel.KeyRear = value;
                        StartBusinessCalculation(TableItemShapeLineViewModelProperties.StitchLengthBorderKeyRear);
                    });
                }
            }
        }

        /// <summary>
        /// Returns 0 with no selection. With a line selected, the line's value is passed through
        /// unchanged.
        /// </summary>
        public ushort? StitchLengthBorderWidthFront
        {
            get => SelectedTableItemShapeLineViewModel is not null ? SelectedTableItemShapeLineViewModel.StitchLengthBorderViewModel.WidthFront : (ushort)0;
            set
            {
                if (StitchLengthBorderWidthFront != value && SelectedTableItemShapeLineViewModel is not null)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.Open, () =>
                    {
                        this.SelectedTableItemShapeLineViewModel.StitchLengthBorderViewModel.WidthFront = value;
                        StartBusinessCalculation(TableItemShapeLineViewModelProperties.StitchLengthBorderWidthFront);
                    });
                }
            }
        }

        public ushort? StitchLengthBorderWidthRear
        {
            get => SelectedTableItemShapeLineViewModel is not null ? SelectedTableItemShapeLineViewModel.StitchLengthBorderViewModel.WidthRear : (ushort)0;
            set
            {
                if (StitchLengthBorderWidthRear != value && SelectedTableItemShapeLineViewModel is not null)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.Open, () =>
                    {
                        this.SelectedTableItemShapeLineViewModel.StitchLengthBorderViewModel.WidthRear = value;
                        StartBusinessCalculation(TableItemShapeLineViewModelProperties.StitchLengthBorderWidthRear);
                    });
                }
            }
        }

        /// <summary>
        /// Widening width recalculates as Widening. Outside IsGks this copies attributes to a
        /// mirrored line and publishes the change message.
        /// </summary>
        public ushort? WideningWidth
        {
            get => SelectedTableItemShapeLineViewModel?.WideningViewModel.Width;
            set
            {
                if (WideningWidth != value && SelectedTableItemShapeLineViewModel is not null)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.Open, () =>
                    {
                        this.SelectedTableItemShapeLineViewModel.WideningViewModel.Width = value;
                        StartBusinessCalculation(TableItemShapeLineViewModelProperties.Widening);
                    });
                }
            }
        }

        /// <summary>
        /// In IsGks mode this flag, like the horizontal and vertical origin flags, makes
        /// StartBusinessCalculation update the line geometry with true as the second argument.
        /// Outside IsGks it only publishes the change message.
        /// </summary>
        public bool IsStartForMainLine
        {
            get => SelectedTableItemShapeLineViewModel?.IsStartForMainLine ?? false;
            set
            {
                if (IsStartForMainLine != value && SelectedTableItemShapeLineViewModel is not null)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.Open, () =>
                    {
                        this.SelectedTableItemShapeLineViewModel.IsStartForMainLine = value;
                        StartBusinessCalculation(TableItemShapeLineViewModelProperties.IsStartForMainLine);
                    });
                }
            }
        }

        /// <summary>
        /// Recalculates with its own property kind, which StartBusinessCalculation groups with
        /// IsStartForMainLine.
        /// </summary>
        public bool IsHorizontalAlwaysToOriginForMainLine
        {
            get => SelectedTableItemShapeLineViewModel?.IsHorizontalAlwaysToOriginForMainLine ?? false;
            set
            {
                if (IsHorizontalAlwaysToOriginForMainLine != value && SelectedTableItemShapeLineViewModel is not null)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.Open, () =>
                    {
                        this.SelectedTableItemShapeLineViewModel.IsHorizontalAlwaysToOriginForMainLine = value;
                        StartBusinessCalculation(
                            TableItemShapeLineViewModelProperties.IsHorizontalAlwaysToOriginForMainLine);
                    });
                }
            }
        }

        /// <summary>
        /// Read-only view of the single shape's input type. The selection setter re-raises it when
        /// a line is selected.
        /// </summary>
        public ShapeInputType ShapeInputType
        {
            // Falls back to the default input type when no shape is selected.
            get => SingleShapeDataViewModel?.ShapeInputType ?? default /* ShapeInputType.WidthToWidth (other version) */;
        }

        /// <summary>
        /// The vertical counterpart of IsHorizontalAlwaysToOriginForMainLine.
        /// OnTableItemShapeLineViewModelChanged re-raises it when the line changes the flag itself.
        /// </summary>
        public bool IsVerticalAlwaysToOriginForMainLine
        {
            get => SelectedTableItemShapeLineViewModel?.IsVerticalAlwaysToOriginForMainLine ?? false;
            set
            {
                if (IsVerticalAlwaysToOriginForMainLine != value && SelectedTableItemShapeLineViewModel is not null)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.Open, () =>
                    {
                        this.SelectedTableItemShapeLineViewModel.IsVerticalAlwaysToOriginForMainLine = value;
                        StartBusinessCalculation(
                            TableItemShapeLineViewModelProperties.IsVerticalAlwaysToOriginForMainLine);
                    });
                }
            }
        }

        #endregion
    }
}
