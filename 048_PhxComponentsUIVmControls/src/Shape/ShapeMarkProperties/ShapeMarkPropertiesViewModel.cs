using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using Microsoft.WindowsAPICodePack.Dialogs;
using Phx.Components.Business;
using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Grading;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.PatternElement.ImageToPatternElement;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.ComboBox;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.ComponentFactory.Controls;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeMarkLinePos;

#pragma warning disable SA1623

namespace Phx.Components.UI.VmControls.Shape.ShapeMarkProperties
{
    /// <summary>
    /// The view model associated with the ShapeMarkPropertiesView.
    /// </summary>
    [HelpTopic(HelpTopicId.ModelLine__SelectionInformation__ShapeMarkPointProperties)]
    public class ShapeMarkPropertiesViewModel : ToolWindowContentViewModelBase
    {
        /// <summary>
        /// The associated TableItemShapeMarkViewModel.
        /// </summary>
        private ITableItemShapeMarkViewModel tableItemShapeMarkViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="ShapeMarkPropertiesViewModel" /> class.
        /// </summary>
        /// <param name="shapeCollectionViewModel">The shape collection view model.</param>
        /// <param name="isGks">The value indicates wether the given view model is from a  shape mark at button marked shape.</param>
        public ShapeMarkPropertiesViewModel(IShapeCollectionViewModel shapeCollectionViewModel, bool isGks)
        {
            IsGks = isGks;
            ApplicationService = DependencyInjectionFactory.GetInstance<IApplicationService>();
            CenterContentCommand = new ActionRibbonCommand(CenterContentCommand_Executed);
            ResetOffsetYInStitchesAtShapeLineCommand = new ActionRibbonCommand<int>(ResetOffsetYInStitchesAtShapeLineCommand_Executed);
            ResetOffsetXInStitchesAtShapeLineCommand = new ActionRibbonCommand<object>(ResetOffsetXInStitchesAtShapeLineCommand_Executed);
            ShapeCollectionViewModel = shapeCollectionViewModel;
            ShapeCollectionViewModel.GradingDataViewModel.ItemChanged += OnGradingDataChanged;
            KnittingActionComboBoxViewModel = new KnittingActionComboBoxViewModel(shapeCollectionViewModel.PatternProjectDataViewModel);
            KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.ShowPatternElements = true;
            KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.ShowEmptyEntry = true;
            // Only pattern elements and an empty entry can be chosen (the plating and tolerance
            // element types it allowed are another version's).
            KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.AllowedKnittingElementTypes = new List<ModuleTypes> { /* other version: ModuleTypes.Plating, ModuleTypes.TolerancePlating, ModuleTypes.Tolerance (no such module types here) */ };
            KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.ShowChangeDirectoryEntry = true;
            KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.ShowDataBaseFolder = true;
            // The folder depends on the project kind: both knitwear kinds use the knitwear mark
            // folder.
            if (false /* other version: ShapeCollectionViewModel.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.KnitwearWithOptions ||
                ShapeCollectionViewModel.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.KnitWearWithoutOptions (no such project kinds here) */)
            {
                KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.FolderId = ConstantId.ShapeMarkKwFolderId;
            }
            else
            {
                KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.FolderId = ConstantId.ShapeMarkFolderId;
            }

            KnittingActionComboBoxViewModel.SelectedKnittingElementChanged += OnSelectedKnittingElementChanged;
            // Reads the current selection at construction so the panel opens on an already
            // selected mark.
            SynchronizeSelectionWithGlobalStatus();
            InitCommands();
            GlobalStatus.SelectionService.SelectedOriginOrFreeShapeMarkViewModels.SelectedItemsChanged += SelectedTableItemShapeMarkViewModelsOnSelectedItemsChanged;
            GlobalStatus.SelectionService.SelectedLineDependentShapeMarkViewModels.SelectedItemsChanged += SelectedLineDependentShapeMarkViewModelsOnSelectedItemsChanged;
        }

        /// <summary>
        /// Gets or sets the insert picture command.
        /// </summary>
        public ActionRibbonCommand InsertPictureCommand { get; set; }

        /// <summary>
        /// Gets or sets the mirror pattern element horizontal command.
        /// </summary>
        public ActionRibbonCommand MirrorPatternElementHorizontalCommand { get; set; }

        /// <summary>
        /// Gets or sets the mirror pattern element vertical command.
        /// </summary>
        public ActionRibbonCommand MirrorPatternElementVerticalCommand { get; set; }

        /// <summary>
        /// Gets or sets the paste pattern element command.
        /// </summary>
        public ActionRibbonCommand PastePatternElementCommand { get; set; }

        /// <summary>
        /// Gets or sets the remove picture command.
        /// </summary>
        public ActionRibbonCommand RemovePictureCommand { get; set; }

        /// <summary>
        /// Gets the global status.
        /// </summary>
        public IGlobalStatus GlobalStatus { get; } = DependencyInjectionFactory.GetInstance<IGlobalStatus>();

        /// <summary>
        /// Gets a value indicating wether the shape mark is at button marked shape.
        /// </summary>
        public bool IsGks { get; }

        /// <summary>
        /// Gets or sets the reset offset x in stitches at shape line command.
        /// </summary>
        /// <value>
        /// The reset offset x in stitches at shape line command.
        /// </value>
        public ActionRibbonCommand<object> ResetOffsetXInStitchesAtShapeLineCommand { get; set; }

        /// <summary>
        /// Gets or sets the reset offset YI n stitches at shape line command.
        /// </summary>
        /// <value>
        /// The reset offset YI n stitches at shape line command.
        /// </value>
        public ActionRibbonCommand<int> ResetOffsetYInStitchesAtShapeLineCommand { get; set; }

        /// <summary>
        /// Gets the application service.
        /// </summary>
        public IApplicationService ApplicationService { get; }

        /// <summary>
        /// Gets the apply shape mark free in other sizes command.
        /// </summary>
        public ActionRibbonCommand ApplyShapeMarkFreeInOtherSizesCommand => GlobalStatus.SelectionService.ApplyShapeMarkFreeInOtherSizesCommand as ActionRibbonCommand;

        /// <summary>
        /// Gets the copy shape mark free attributes to mirrored shape mark command.
        /// </summary>
        public ActionRibbonCommand CopyShapeMarkFreeAttributesToMirroredShapeMarkCommand => GlobalStatus.SelectionService.CopyShapeMarkFreeAttributesToMirroredShapeMarkCommand as ActionRibbonCommand;

        /// <summary>
        /// Gets or sets the center content command.
        /// </summary>
        /// <value>
        /// The center content command.
        /// </value>
        public ICommand CenterContentCommand { get; set; }

        /// <summary>
        /// Gets a value indicating whether ShapeMarkIsSet.
        /// </summary>
        public bool IsShapeMarkIsSet => TableItemShapeMarkViewModel != null;

        /// <summary>
        /// Gets the knitting action combo box view model.
        /// </summary>
        public KnittingActionComboBoxViewModel KnittingActionComboBoxViewModel { get; }

        /// <summary>
        /// Gets the navigate backward command.
        /// </summary>
        public ICommand NavigateBackwardCommand => GlobalStatus.SelectionService.NavigateBackwardCommand;

        /// <summary>
        /// Gets the navigate forward command.
        /// </summary>
        public ICommand NavigateForwardCommand => GlobalStatus.SelectionService.NavigateForwardCommand;

        /// <summary>
        /// Gets the navigate mirrored command.
        /// </summary>
        public ICommand NavigateMirroredCommand => GlobalStatus.SelectionService.NavigateMirroredCommand;

        /// <summary>
        /// Gets or sets the position in stitches to shape line.
        /// </summary>
        /// <value>
        /// The position in stitches to shape line.
        /// </value>
        public int OffsetXInStitchesAtShapeLine
        {
            get => TableItemShapeMarkViewModel?.OffsetXInStitchesAtShapeLine ?? 0;

            set
            {
                // Comparing through the getter means that with no mark the getter returns 0 and
                // setting 0 does nothing; any other value is dropped by the null check below.
                if (OffsetXInStitchesAtShapeLine != value)
                {
                    if (TableItemShapeMarkViewModel != null)
                    {
                        // The offset write and the recalculation share one transaction so they are
                        // undone as one step.
                        TransactionManagerHelper.UseTransaction(
                            TransactionId.ModifyShapeMarkStartingPoint,
                            () =>
                            {
                                TableItemShapeMarkViewModel.OffsetXInStitchesAtShapeLine = value;
                                // Recalculates the absolute position of the line-dependent mark
                                // from the new offset; without it the drawn mark stays at its old
                                // place.
                                StartBusinessCalculation();
                            });
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the position in stitches to shape line.
        /// </summary>
        /// <value>
        /// The position in stitches to shape line.
        /// </value>
        public double OffsetXInUnitAtShapeLine
        {
            get => TableItemShapeMarkViewModel?.OffsetXInUnitAtShapeLine ?? 0.0;

            set
            {
                // Equals is used on doubles, so any bitwise difference, however small, counts as a
                // change and starts a transaction.
                if (!OffsetXInUnitAtShapeLine.Equals(value))
                {
                    if (TableItemShapeMarkViewModel != null)
                    {
                        TransactionManagerHelper.UseTransaction(
                            TransactionId.ModifyShapeMarkStartingPoint,
                            () =>
                            {
                                TableItemShapeMarkViewModel.OffsetXInUnitAtShapeLine = value;
                                StartBusinessCalculation();
                            });
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the position in stitches to shape line.
        /// </summary>
        /// <value>
        /// The position in stitches to shape line.
        /// </value>
        public int OffsetYInStitchesAtShapeLine
        {
            get => TableItemShapeMarkViewModel?.OffsetYInStitchesAtShapeLine ?? 0;

            set
            {
                if (OffsetYInStitchesAtShapeLine != value)
                {
                    if (TableItemShapeMarkViewModel != null)
                    {
                        TransactionManagerHelper.UseTransaction(
                            TransactionId.ModifyShapeMarkStartingPoint,
                            () =>
                            {
                                TableItemShapeMarkViewModel.OffsetYInStitchesAtShapeLine = value;
                                StartBusinessCalculation();
                            });
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the position in stitches to shape line.
        /// </summary>
        /// <value>
        /// The position in stitches to shape line.
        /// </value>
        public double OffsetYInUnitAtShapeLine
        {
            get => TableItemShapeMarkViewModel?.OffsetYInUnitAtShapeLine ?? 0.0;

            set
            {
                if (!OffsetYInUnitAtShapeLine.Equals(value))
                {
                    if (TableItemShapeMarkViewModel != null)
                    {
                        TransactionManagerHelper.UseTransaction(
                            TransactionId.ModifyShapeMarkStartingPoint,
                            () =>
                            {
                                TableItemShapeMarkViewModel.OffsetYInUnitAtShapeLine = value;
                                StartBusinessCalculation();
                            });
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the data of the mark anchored to shape line.
        /// </summary>
        /// <value>
        /// The data of the start mark anchored to shape line.
        /// </value>
        public ShapeMarkLinePos PositionAtShapeLine
        {
            // With no mark selected the position reads as EndMark, so the view shows the end
            // option rather than an empty choice.
            get => TableItemShapeMarkViewModel?.PositionAtShapeLine ?? ShapeMarkLinePos.AtEndPosition;

            set
            {
                if (PositionAtShapeLine != value)
                {
                    if (TableItemShapeMarkViewModel != null)
                    {
                        TransactionManagerHelper.UseTransaction(
                            TransactionId.ModifyShapeMarkStartingPoint,
                            () =>
                            {
                                TableItemShapeMarkViewModel.PositionAtShapeLine = value;
                                StartBusinessCalculation();
                            });
                    }
                }
            }
        }

        /// <summary>
        /// Gets the shape collection view model.
        /// </summary>
        public IShapeCollectionViewModel ShapeCollectionViewModel { get; }

        /// <summary>
        /// Gets or sets the single shape data view model.
        /// </summary>
        public ISingleShapeDataViewModel SingleShapeDataViewModel { get; set; }

        /// <summary>
        /// Gets the shape mark linear position view model.
        /// </summary>
        public static IShapeMarkLinePosViewModel ShapeMarkLinePosViewModel =>
            ViewModel.Factory.GetShapeMarkLinePosViewModel();

        /// <summary>
        /// Gets the shape mark start position view model.
        /// </summary>
        public IShapeMarkLinePosItemViewModel ShapeMarkStartPositionViewModel => ShapeMarkLinePosViewModel.Items.FirstOrDefault(itm => itm.Value == ShapeMarkLinePos.AtStartPosition);

        /// <summary>
        /// Gets the shape mark end position view model.
        /// </summary>
        public IShapeMarkLinePosItemViewModel ShapeMarkEndPositionViewModel => ShapeMarkLinePosViewModel.Items.FirstOrDefault(itm => itm.Value == ShapeMarkLinePos.AtEndPosition);

        /// <summary>
        /// Gets the associated TableItemShapeMarkViewModel.
        /// </summary>
        public ITableItemShapeMarkViewModel TableItemShapeMarkViewModel
        {
            get => tableItemShapeMarkViewModel;

            set
            {
                // Reference comparison; assigning the same mark again raises no notifications and
                // does not reset the combo box.
                if (TableItemShapeMarkViewModel != value)
                {
                    tableItemShapeMarkViewModel = value;
                    // This setter does not attach or detach ItemChanged; callers (Update and
                    // SynchronizeSelectionWithGlobalStatus) do that around the assignment, so
                    // setting the property directly elsewhere would leave a handler attached or
                    // missing.
                    OnAutoPropertyChanged();
                    OnPropertyChanged(() => IsShapeMarkIsSet);
                    if (value != null)
                    {
                        // A mark carries either a knitting element or a pattern element; the
                        // knitting element is used unless it is empty, then the pattern element
                        // key is converted into the same union type so the combo box can show it.
                        UnionKeKeyOrId unionKeKeyOrId = value.KnittingElement;
                        var isPatternElementOrId = false;
                        // When both are empty the converted empty pattern key is passed on with
                        // isPatternElementOrId false, so the combo box shows its empty entry.
                        if (value.KnittingElement.IsEmpty)
                        {
                            unionKeKeyOrId = value.PatternElement.ConvertPatternElementKeyOrId();
                            if (!value.PatternElement.IsEmpty)
                            {
                                isPatternElementOrId = true;
                            }
                        }

                        // The folder is set again here, not only in the constructor, because the
                        // project kind is read each time a mark is selected and the combo box must
                        // browse the matching folder before the key is applied.
                        if (false /* other version: ShapeCollectionViewModel.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.KnitwearWithOptions ||
                           ShapeCollectionViewModel.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.KnitWearWithoutOptions (no such project kinds here) */)
                        {
                            KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.FolderId = ConstantId.ShapeMarkKwFolderId;
                        }
                        else
                        {
                            KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.FolderId = ConstantId.ShapeMarkFolderId;
                        }

                        // The folder id must be set before SetKeyOrId so the key is resolved
                        // against the right folder.
                        KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.SetKeyOrId(unionKeKeyOrId, isPatternElementOrId, false);
                        // The offsets and position getters all read through the mark, so every one
                        // of them is raised once the mark is replaced; the early return skips the
                        // reset below.
                        OnPropertyChanged(() => OffsetYInStitchesAtShapeLine);
                        OnPropertyChanged(() => OffsetXInStitchesAtShapeLine);
                        OnPropertyChanged(() => OffsetYInUnitAtShapeLine);
                        OnPropertyChanged(() => OffsetXInUnitAtShapeLine);
                        OnPropertyChanged(() => PositionAtShapeLine);
                        return;
                    }

                    // Reached only when the selection is cleared; the combo box is emptied so it
                    // does not keep showing the previous mark's element.
                    KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.SetKeyOrId(null, false, false);
                }
            }
        }

        /// <summary>
        /// Gets the tool caption.
        /// </summary>
        public string Title
        {
            get
            {
                string result;
                // The title starts with the kind of mark, then appends size name, fabric piece and
                // side, e.g. "<line title> <size> - <piece> - <left/right>".
                result = (TableItemShapeMarkViewModel?.ShapeMarkKind == ShapeMarkKind.LineDependend
                    ? Translation["Toolwindow_Title_LineMarkingProperties"]
                    : Translation["Toolwindow_Title_ShapeMarkPointProperties"]) + " ";
                if (ShapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeDataViewModel != null)
                {
                    result += ShapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeDataViewModel.Name;
                }

                if (SingleShapeDataViewModel != null)
                {
                    result = result + " - " + SingleShapeDataViewModel.FabricPieceViewModel.Name;
                    if (TableItemShapeMarkViewModel != null)
                    {
                        var gradingBusiness = ApplicationService.ShapeService.ShapingBase as IShapingGrading;
                        var lineShapeBusiness = ApplicationService.ShapeService.ShapingBase as IShapingLineShape;
                        var isLeft = false;

                        var gradingPoint = TableItemShapeMarkViewModel.TableItemGradingPointViewModel;
                        if (gradingPoint != null && gradingBusiness != null)
                        {
                            isLeft = gradingBusiness.GradingPointBusiness.IsLocationLeftHalf(gradingPoint);
                        }

                        // When ShapingBase implements both interfaces the line shape result
                        // overrides the grading result; when neither applies isLeft stays false
                        // and the title says right.
                        if (gradingPoint != null && lineShapeBusiness != null)
                        {
                            isLeft = lineShapeBusiness.GradingPointBusiness.IsLocationLeftHalf(gradingPoint);
                        }

                        if (isLeft)
                        {
                            result = result + " - " + Translation["ShapeLineProperties_Title_Part_Left"]; 
                        }
                        else
                        {
                            result = result + " - " + Translation["ShapeLineProperties_Title_Part_Right"]; 
                        }
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Executed on event "ResetOffsetYInStitchesAtShapeLineCommand".
        /// </summary>
        private void ResetOffsetYInStitchesAtShapeLineCommand_Executed(int value)
        {
            OffsetYInStitchesAtShapeLine = 0;
        }

        /// <summary>
        /// Executed on event "ResetOffsetXInStitchesAtShapeLineCommand".
        /// </summary>
        private void ResetOffsetXInStitchesAtShapeLineCommand_Executed(object obj)
        {
            OffsetXInStitchesAtShapeLine = 0;
        }

        /// <summary>
        /// Handles the given HotKey.
        /// </summary>
        /// <param name="e">The event args describing the HotKey.</param>
        /// <returns>
        /// A value indicating whether the key was handled.
        /// </returns>
        public override bool HandleHotKey(KeyEventArgs e)
        {
            var hotkeyAction = HotkeyConfiguration.GetHotKeyAction(this, e);
            if (hotkeyAction == HotkeyActions.Help)
            {
                OnShowToolWindowHelpCommandExecute();
                return true;
            }

            return base.HandleHotKey(e);
        }

        /// <summary>
        /// Cleans up this instance.
        /// </summary>
        public override void Cleanup()
        {
            // Every subscription made in the constructor and in Update is undone here; the fabric
            // piece handler is detached only when the selection changes in Update.
            KnittingActionComboBoxViewModel.SelectedKnittingElementChanged -= OnSelectedKnittingElementChanged;
            ShapeCollectionViewModel.GradingDataViewModel.ItemChanged -= OnGradingDataChanged;
            if (TableItemShapeMarkViewModel != null)
            {
                TableItemShapeMarkViewModel.ItemChanged -= OnTableItemShapeMarkViewModelChanged;
            }

            GlobalStatus.SelectionService.SelectedOriginOrFreeShapeMarkViewModels.SelectedItemsChanged -= SelectedTableItemShapeMarkViewModelsOnSelectedItemsChanged;
            GlobalStatus.SelectionService.SelectedLineDependentShapeMarkViewModels.SelectedItemsChanged -= SelectedLineDependentShapeMarkViewModelsOnSelectedItemsChanged;
            KnittingActionComboBoxViewModel.Cleanup();
            base.Cleanup();
        }

        /// <summary>
        /// Respond to a language change.
        /// </summary>
        public override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            // Null-conditional because this may run while the combo box is not fully set up.
            KnittingActionComboBoxViewModel?.KnittingActionSelectorHelper?.OnLanguageChanged();
            OnTitleChanged();
        }

        /// <summary>
        /// Called when the title changed.
        /// </summary>
        protected virtual void OnTitleChanged()
        {
            OnPropertyChanged(() => Title);
        }

        /// <summary>
        /// Called when the data of the grading object changed.
        /// </summary>
        private void OnGradingDataChanged(object sender, System.EventArgs<GradingDataProperties> e)
        {
            OnTitleChanged();
        }

        /// <summary>
        /// Called when the data of the selected knitting element changed.
        /// </summary>
        private void OnSelectedKnittingElementChanged(object sender, System.EventArgs eventArgs)
        {
            // A null key means the empty entry was chosen, and nothing is written to the mark.
            if (KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.KeyOrId != null)
            {
                // The selector item type decides whether the key is stored as pattern element or
                // knitting element; the key is converted because the selector keeps both as the
                // knitting-element union.
                if (KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.SelectedKnittingAction?.Type == KnittingActionSelectionItemType.PatternElement)
                {
                    var key = KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.KeyOrId.Value.ConvertKeKeyOrIdToPatternElementKeyOrId();
                    ShapeKnittingElementChangeHelper.HandleShapeMarkPatternElementChange(TableItemShapeMarkViewModel, key, IsGks);
                }
                else
                {
                    var unionKeKeyOrId = KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.KeyOrId.Value;
                    ShapeKnittingElementChangeHelper.HandleShapeMarkKnittingElementChange(TableItemShapeMarkViewModel, unionKeKeyOrId, IsGks);
                }
            }
        }

        /// <summary>
        /// Called when the data of the fabric piece changed.
        /// </summary>
        private void OnFabricPieceViewModelChanged(object sender, System.EventArgs<TableItemRefFabricPieceProperties> e)
        {
            if (e.Argument == TableItemRefFabricPieceProperties.Name)
            {
                OnTitleChanged();
            }
        }

        /// <summary>
        /// The shape mark item viewm model changed.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void OnTableItemShapeMarkViewModelChanged(object sender, System.EventArgs<TableItemRefShapeMarkProperties> e)
        {
            switch (e.Argument)
            {
                case TableItemRefShapeMarkProperties.PatternElement:
                    if (TableItemShapeMarkViewModel != null)
                    {
                        KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.SetKeyOrId(TableItemShapeMarkViewModel.PatternElement);
                    }

                    break;
                case TableItemRefShapeMarkProperties.KnittingElement:
                    if (TableItemShapeMarkViewModel != null)
                    {
                        KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.SetKeyOrId(TableItemShapeMarkViewModel.KnittingElement, false, false);
                    }

                    break;
                // The X and Y stitch offsets are raised together for a Y change, since the
                // business update may move both.
                case TableItemRefShapeMarkProperties.OffsetInStitchesAtShapeLine:
                    OnPropertyChanged(() => OffsetYInStitchesAtShapeLine);
                    OnPropertyChanged(() => OffsetXInStitchesAtShapeLine);
                    break;
                // Likewise the unit offsets are raised as a pair.
                case TableItemRefShapeMarkProperties.OffsetInUnitAtShapeLine:
                    OnPropertyChanged(() => OffsetYInUnitAtShapeLine);
                    OnPropertyChanged(() => OffsetXInUnitAtShapeLine);
                    break;
                case TableItemRefShapeMarkProperties.PositionAtShapeLine:
                    OnPropertyChanged(() => PositionAtShapeLine);
                    break;
            }
        }

        /// <summary>
        /// Called when the selected object changed.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="eventArgs">The event arguments.</param>
        private void SelectedTableItemShapeMarkViewModelsOnSelectedItemsChanged(object sender, System.EventArgs<IEnumerable<ITableItemShapeMarkViewModel>> eventArgs)
        {
            SynchronizeSelectionWithGlobalStatus();
        }

        /// <summary>
        /// Called when the selected io objscts changed.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="eventArgs">The event arguments.</param>
        private void SelectedLineDependentShapeMarkViewModelsOnSelectedItemsChanged(object sender, System.EventArgs<IEnumerable<ITableItemShapeMarkViewModel>> eventArgs)
        {
            SynchronizeSelectionWithGlobalStatus();
        }

        /// <summary>
        /// The start business calculation.
        /// </summary>
        private void StartBusinessCalculation()
        {
            // ShapingBase is tested against both interfaces and each matching one is updated, in
            // cm for grading and in stitches for line shape.
            var gradingBusiness = ApplicationService.ShapeService.ShapingBase as IShapingGrading;
            var lineShapeBusiness = ApplicationService.ShapeService.ShapingBase as IShapingLineShape;

            if (gradingBusiness != null)
            {
                gradingBusiness.ShapeMarkBusiness.UpdateLineDependentAbsolutePositionInCm(TableItemShapeMarkViewModel);
            }

            // Returns when the shaping is not a line shape; the grading update above has already
            // run.
            if (lineShapeBusiness == null)
            {
                return;
            }

            lineShapeBusiness.ShapeMarkBusiness.UpdateLineDependentAbsolutePosition(TableItemShapeMarkViewModel);
        }

        /// <summary>
        /// Synchronizes the selection with global status.
        /// </summary>
        private void SynchronizeSelectionWithGlobalStatus()
        {
            // Both selection lists are merged because a mark can be selected through either; the
            // panel only shows a mark when exactly one is selected across both, e.g. one origin
            // mark and one line-dependent mark count as two and clear the panel.
            var selectedOriginAndFreeShapeMark = GlobalStatus.SelectionService.SelectedOriginOrFreeShapeMarkViewModels.SelectedItems.ToList();
            var selectedLineDependentShapeMark = GlobalStatus.SelectionService.SelectedLineDependentShapeMarkViewModels.SelectedItems.ToList();
            selectedOriginAndFreeShapeMark.AddRange(selectedLineDependentShapeMark);
            // Zero or several selected marks clear the panel; the handler is detached before the
            // field is nulled so the old mark no longer pushes changes here.
            if (selectedOriginAndFreeShapeMark.Count != 1)
            {
                if (TableItemShapeMarkViewModel != null)
                {
                    TableItemShapeMarkViewModel.ItemChanged -= OnTableItemShapeMarkViewModelChanged;
                }

                TableItemShapeMarkViewModel = null;
                return;
            }

            if (selectedOriginAndFreeShapeMark.Count == 1)
            {
                var selectedTableItemShapeMarkViewModel = selectedOriginAndFreeShapeMark.FirstOrDefault();
                var singleShapeDataViewModel = selectedTableItemShapeMarkViewModel?.SingleShapeDataViewModel;
                // A mark with no single shape is ignored and the previous mark stays shown,
                // because Update needs the shape for the fabric piece title.
                if (singleShapeDataViewModel != null)
                {
                    this.Update(singleShapeDataViewModel, selectedTableItemShapeMarkViewModel);
                }
            }
        }

        /// <summary>
        /// Updates the specified single shape data view model.
        /// </summary>
        /// <param name="singleShapeDataViewModel">The single shape data view model.</param>
        /// <param name="selectedTableItemShapeMarkViewModel">The selected table item shape mark view model.</param>
        private void Update(ISingleShapeDataViewModel singleShapeDataViewModel, ITableItemShapeMarkViewModel selectedTableItemShapeMarkViewModel)
        {
            // Handlers are moved from the old objects to the new ones in this order so each object
            // is subscribed at most once; skipping the detach would keep the old fabric piece or
            // mark raising events into this panel.
            if (SingleShapeDataViewModel != null)
            {
                SingleShapeDataViewModel.FabricPieceViewModel.ItemChanged -= OnFabricPieceViewModelChanged;
            }

            SingleShapeDataViewModel = singleShapeDataViewModel;
            if (SingleShapeDataViewModel != null)
            {
                SingleShapeDataViewModel.FabricPieceViewModel.ItemChanged += OnFabricPieceViewModelChanged;
            }

            if (TableItemShapeMarkViewModel != null)
            {
                TableItemShapeMarkViewModel.ItemChanged -= OnTableItemShapeMarkViewModelChanged;
            }

            TableItemShapeMarkViewModel = selectedTableItemShapeMarkViewModel;
            if (TableItemShapeMarkViewModel != null)
            {
                TableItemShapeMarkViewModel.ItemChanged += OnTableItemShapeMarkViewModelChanged;
            }

            // Raised last because the title reads both the shape and the mark set above.
            OnTitleChanged();
        }

        /// <summary>
        /// The center content command.
        /// </summary>
        private void CenterContentCommand_Executed()
        {
            TransactionManagerHelper.UseTransaction(
                TransactionId.CenterPatternElement,
                () =>
                {
                    this.ApplicationService.ShapeService.ShapingBase?.ShapeMarkBusiness.CenterMarkContentToGradingPoint(TableItemShapeMarkViewModel);
                });
        }

        /// <summary>
        /// Executed on event "ShowToolWindowHelpCommand".
        /// </summary>
        private void OnShowToolWindowHelpCommandExecute()
        {
            var helpSystem = DependencyInjectionFactory.GetInstance<IHelpSystem>();
            helpSystem.PrepareLocalHelp();

            try
            {
                // Only KnitWearWithOptions gets the knitwear help topic; every other kind opens
                // the general topic.
                if (false /* other version: ShapeCollectionViewModel.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.KnitWearWithOptions (no such project kind here) */)
                {
                    ProcessStarter.StartBrowser(HelpUriBuilder.ToTopic(HelpTopicId.Calculating_ShapeKW__ShapeEditor__ShapeMarkPointProperties));
                }
                else
                {
                    ProcessStarter.StartBrowser(HelpUriBuilder.ToTopic(HelpTopicId.ModelLine__SelectionInformation__ShapeMarkPointProperties));
                }
            }
            catch
            {
                ProcessStarter.StartBrowser(HelpUriBuilder.ToTopic(HelpTopicId.Start));
            }
        }

        /// <summary>
        /// Initializes the commands.
        /// </summary>
        private void InitCommands()
        {
            InsertPictureCommand = new ActionRibbonCommand(this.OnInsertPictureCommandExecute)
            {
                LabelTranslationKey = "ShapeMarkPointProperties_ImageImport",
                ImageSourceSmallKey = "ImageImport16",
            };

            // Remove and both mirror commands share one can-execute check, so all three are
            // enabled only while the mark has a pattern element.
            RemovePictureCommand = new ActionRibbonCommand(this.OnRemovePictureCommandExecute, this.OnRemovePictureCommandCanExecute, true)
            {
                LabelTranslationKey = "ShapeMarkPointProperties_RemoveImport",
                ImageSourceSmallKey = "DeleteAttribute16",
            };

            PastePatternElementCommand = new ActionRibbonCommand(this.OnPastePatternElementCommandExecute, this.OnPastePatternElementCommandCanExecute, true)
            {
                LabelTranslationKey = "ShapeMarkPointProperties_PasteImport",
                ImageSourceSmallKey = "Paste16",
            };

            MirrorPatternElementHorizontalCommand = new ActionRibbonCommand(this.OnMirrorPatternElementHorizontalCommandExecute, this.OnRemovePictureCommandCanExecute, true)
            {
                LabelTranslationKey = "ShapeMarkPointProperties_MirrorPatternElementHorizontal",
                ImageSourceSmallKey = "MirrorHorizontalToolOption16",
            };

            MirrorPatternElementVerticalCommand = new ActionRibbonCommand(this.OnMirrorPatternElementVerticalCommandExecute, this.OnRemovePictureCommandCanExecute, true)
            {
                LabelTranslationKey = "ShapeMarkPointProperties_MirrorPatternElementVertical",
                ImageSourceSmallKey = "DrawingToolSetMirroring16",
            };
        }

        /// <summary>
        /// Handles the <see cref="InsertPictureCommand"/> command.
        /// </summary>
        private void OnInsertPictureCommandExecute()
        {
            var commonOpenFileDialog = new CommonOpenFileDialog();
            // Filters the dialog to bitmap, JPEG, PNG and TIFF files.
            commonOpenFileDialog.Filters.Add(new CommonFileDialogFilter(this.Translation["Properties_Pictures"].ToString(), "*.bmp; *.jpg; *.png; *.tif"));
            var dlgResult = commonOpenFileDialog.ShowDialog();

            // if user presses "open" and a shape is loaded then start the import
            if (dlgResult == CommonFileDialogResult.Ok && SingleShapeDataViewModel != null)
            {
                // One transaction covers the whole import so an imported element and its
                // assignment to the mark are undone together; it is disposed when the block ends.
                using var transactionUnit = new TransactionUnit(TransactionId.ModifyShapeMarkContent);
                var projectDataViewModel = this.SingleShapeDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel;

                // prepare dialog class
                var dialog = DependencyInjectionFactory.GetInstance<IImageToPatternElementDialog>();
                // When Init fails no dialog is shown and the mark is left unchanged, but Cleanup
                // still runs.
                if (dialog.Init(new Uri(commonOpenFileDialog.FileName), projectDataViewModel))
                {
                    dialog.DoModal(Application.Current.MainWindow, true);

                    // No key means the import was cancelled or produced nothing, so the mark keeps
                    // its current content.
                    if (dialog.ImportedPatternElementKey.HasValue)
                    {
                        this.TableItemShapeMarkViewModel.PatternElement = new UnionKeyOrId(
                            dialog.ImportedPatternElementKey.Value);
                    }
                }

                dialog.Cleanup();
            }
        }

        /// <summary>
        /// Mirrors the pattern element horizontal.
        /// </summary>
        private void OnMirrorPatternElementHorizontalCommandExecute()
        {
            if (this.SingleShapeDataViewModel != null)
            {
                using var transactionUnit = new TransactionUnit(TransactionId.MirrorPatternElement);

                // false mirrors horizontally and true vertically; the mirror acts on the mark's
                // grading point.
                this.ApplicationService.ShapeService.ShapingBase.FabricPieceBusiness.MirrorShapeMarkDesignElementContent(this.TableItemShapeMarkViewModel.TableItemGradingPointViewModel, false);
            }
        }

        /// <summary>
        /// Mirrors the pattern element vertical.
        /// </summary>
        private void OnMirrorPatternElementVerticalCommandExecute()
        {
            if (this.SingleShapeDataViewModel != null)
            {
                using var transactionUnit = new TransactionUnit(TransactionId.MirrorPatternElement);

                this.ApplicationService.ShapeService.ShapingBase.FabricPieceBusiness.MirrorShapeMarkDesignElementContent(this.TableItemShapeMarkViewModel.TableItemGradingPointViewModel, true);
            }
        }

        /// <summary>
        /// Determines whether [can execute] [the specified object] to paste a pattern element.
        /// </summary>
        private bool OnPastePatternElementCommandCanExecute(object obj) => Clipboard.ContainsData("PatternElement");

        /// <summary>
        /// Executes the paste action.
        /// </summary>
        private void OnPastePatternElementCommandExecute()
        {
            // Checked again because the clipboard can change between CanExecute and execution.
            if (Clipboard.ContainsData("PatternElement"))
            {
                // Only string data is accepted; other formats under this name are ignored.
                if (Clipboard.GetData("PatternElement") is string data)
                {
                    var xmlData = YElement.Parse(data);
                    IPatternElementData newPatternElement = DependencyInjectionFactory.GetInstance<IPatternElementData>();
                    // A failed load shows an error and leaves the mark unchanged.
                    if (!newPatternElement.PatternProject.Load(xmlData))
                    {
                        PhxMessageBox.Show(Translation["ComponentControls_MsgBox_ErrorPastePatternElement"].ToString(), Translation["Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    // An element with the same id already in the project is reused instead of
                    // adding a copy.
                    var outerPatternElement = this.ShapeCollectionViewModel.PatternProjectDataViewModel.PatternElementCollectionViewModel.Collection.FirstOrDefault(itm => itm.Id == newPatternElement.Id);
                    if (outerPatternElement == null)
                    {
                        // Copy the pattern element and add it to the PECollection to have the same behavior like the FETeleport
                        IPatternElementData newCopiedPatternElement = newPatternElement.PhxClone();
                        // The pasted element is cloned and added to the project's collection
                        // through the localizer; the key of the added copy is what the mark
                        // stores.
                        DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizePatternElement(
                                                newCopiedPatternElement,
                                                ShapeCollectionViewModel.PatternProjectDataViewModel.PatternElementCollectionViewModel.PatternElementCollection,
                                                out var tmpCopy, addToCollection: true);

                        this.TableItemShapeMarkViewModel.PatternElement = (UnionKeyOrId)tmpCopy.Key;
                    }
                    else
                    {
                        this.TableItemShapeMarkViewModel.PatternElement = (UnionKeyOrId)outerPatternElement.Key;
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether [can execute] [the specified object] for a remove command.
        /// </summary>
        private bool OnRemovePictureCommandCanExecute(object obj) => this.TableItemShapeMarkViewModel != null && !TableItemShapeMarkViewModel.PatternElement.IsEmpty;

        /// <summary>
        /// Executes the "remove" attempt.
        /// </summary>
        private void OnRemovePictureCommandExecute()
        {
            // default sets an empty pattern element, which disables the remove and mirror
            // commands.
            using var transactionUnit = new TransactionUnit(TransactionId.ModifyShapeMarkContent);
            this.TableItemShapeMarkViewModel.PatternElement = default;
        }
    }
}
#pragma warning restore SA1623
