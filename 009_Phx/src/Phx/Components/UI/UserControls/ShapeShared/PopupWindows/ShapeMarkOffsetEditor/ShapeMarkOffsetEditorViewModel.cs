/*
 * Drives the shape mark editor: a combo box for the mark's knitting or pattern element, horizontal
 * and vertical offsets in stitches, the mark's position at the shape line, and a command that
 * centres the mark content. Offset and position changes run inside a transaction and then ask the
 * current shaping service to recompute the mark's absolute position, in stitches for a line shape
 * and in centimetres for grading. A combo selection reaches the mark through
 * ShapeKnittingElementChangeHelper, while the mark's ItemChanged flows back to the combo box and
 * offset bindings. Close detaches both handlers before the controller closes the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.ComboBox;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;
using Phx.Components.UI.VmControls.Shape;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeMarkLinePos;
using PatternProject = Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.UI.UserControls.ShapeShared.PopupWindows.ShapeMarkOffsetEditor
{
    //*********************************************************************************************

    #region Class ShapeMarkOffsetEditorViewModel

    public class ShapeMarkOffsetEditorViewModel : PopupViewModelBase
    {
        //*****************************************************************************************

        #region Variables

        private ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark.ITableItemShapeMarkViewModel? tableItemShapeMarkViewModel;

        #endregion Variables

        //*****************************************************************************************

        #region Constructor

        public ShapeMarkOffsetEditorViewModel(ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark.ITableItemShapeMarkViewModel tableItemShapeMarkViewModel)
        {
            // The selector lists pattern elements and an empty entry, allows only the
            // PatternElement module type, and offers a change-directory entry and the database
            // folder.
            KnittingActionComboBoxViewModel = new KnittingActionComboBoxViewModel(tableItemShapeMarkViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel)
            {
                KnittingActionSelectorHelper =
                {
                    ShowPatternElements = true,
                    ShowEmptyEntry = true,

                    AllowedKnittingElementTypes = new List<ModuleTypes>() {
                                                                ModuleTypes.PatternElement },
                                                                // (other version: ModuleTypes.PatternElementMesh,
                                                                // ModuleTypes.PatternElementPosition,
                                                                // ModuleTypes.PatternElementPositionList)
                    ShowChangeDirectoryEntry = true,
                    ShowDataBaseFolder = true,
                }
            };

            if (false /* tableItemShapeMarkViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel.ProjectKind is PatternProject.PatternProjectKind.Knit or PatternProject.PatternProjectKind.KampKnit (other version) */)
            {
                KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.FolderId = ConstantId.ShapeMarkKwFolderId;
            }
            else
            {
                KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.FolderId = ConstantId.ShapeMarkFolderId;
            }

            // Selections in the combo box are applied to the mark by this handler; removed in
            // Close.
            KnittingActionComboBoxViewModel.SelectedKnittingElementChanged += OnSelectedKnittingElementChanged;

            // Assigned after the combo box exists, because the property setter writes the mark's
            // element key into the combo box.
            TableItemShapeMarkViewModel = tableItemShapeMarkViewModel;
            // Keeps the combo box and offset fields in step with changes made to the mark
            // elsewhere; removed in Close.
            TableItemShapeMarkViewModel.ItemChanged += OnTableItemShapeMarkViewModelItemChanged;
            CloseCommand = new(Close, null, true);
            CenterContentCommand = new ActionRibbonCommand(CenterContentCommand_Executed);

        }

        #endregion Constructor

        //*****************************************************************************************

        #region Properties

        public ActionCommand CloseCommand { get; }
        public ActionRibbonCommand CenterContentCommand { get; set; }

        /// <summary>
        /// The setter keeps the current vertical offset and replaces only X, so with an offset of
        /// (4, 7), entering 9 stores (9, 7).
        /// </summary>
        public int HorizontalOffsetInStitches
        {
            get => TableItemShapeMarkViewModel.OffsetXInStitchesAtShapeLine;
            set
            {
                if (HorizontalOffsetInStitches == value)
                {
                    return;
                }

                var offset = new Point(value, TableItemShapeMarkViewModel.OffsetYInStitchesAtShapeLine);
                SetLineDependentDataAndTriggerBusiness(offset);

                // Raised after SetLineDependentDataAndTriggerBusiness has written the offset and
                // recalculated the position.
                OnAutoPropertyChanged();
            }
        }

        public KnittingActionComboBoxViewModel KnittingActionComboBoxViewModel { get; }

        /// <summary>
        /// Static and fetched from the factory on every access; the two properties below pick its
        /// start and end entries, giving null when an entry is missing.
        /// </summary>
        public static IShapeMarkLinePosViewModel ShapeMarkLinePosViewModel => ViewModel.Factory.GetShapeMarkLinePosViewModel();

        public IShapeMarkLinePosItemViewModel ShapeMarkStartPositionViewModel =>
            ShapeMarkLinePosViewModel.Items.FirstOrDefault(itm => itm.Value == ShapeMarkLinePos.AtStartPosition);

        public IShapeMarkLinePosItemViewModel ShapeMarkEndPositionViewModel =>
            ShapeMarkLinePosViewModel.Items.FirstOrDefault(itm => itm.Value == ShapeMarkLinePos.AtEndPosition);

        /// <summary>
        /// Without a mark, the getter reports AtEndPosition and the setter does nothing, and an
        /// equal value is also ignored. Otherwise the new position and the recalculation of the
        /// absolute position share one transaction.
        /// </summary>
        public ShapeMarkLinePos PositionAtShapeLine
        {
            get => TableItemShapeMarkViewModel?.PositionAtShapeLine ?? ShapeMarkLinePos.AtEndPosition;
            set
            {
                if (PositionAtShapeLine == value || TableItemShapeMarkViewModel == null)
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.ModRulerMarkChangeShapeMarkLinePos,
                                                        () =>
                                                        {
                                                            TableItemShapeMarkViewModel.PositionAtShapeLine = value;

                                                            // Runs after the assignment, so the recalculation is
                                                            // handed the mark with its new line position.
                                                            StartBusinessCalculation();
                                                        });
            }
        }

        /// <summary>
        /// Reassigning the same instance returns early. Otherwise the change is announced and, for
        /// a non-null mark, the combo box is set to the mark's element.
        /// </summary>
        public ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark.ITableItemShapeMarkViewModel TableItemShapeMarkViewModel
        {
            get => tableItemShapeMarkViewModel;
            set
            {
                if (ReferenceEquals(tableItemShapeMarkViewModel, value))
                {
                    return;
                }

                tableItemShapeMarkViewModel = value;
                OnAutoPropertyChanged();

                if (value != null)
                {
                    // The knitting element takes precedence. When it is empty, the converted
                    // pattern element key is used, and isPatternElement becomes true only if that
                    // pattern element is not empty; with both empty, the converted empty key is
                    // passed with false.
                    UnionKeKeyOrId keOrPsIt = value.KnittingElement;
                    bool isPatternElement = false;

                    if (value.KnittingElement.IsEmpty)
                    {
                        keOrPsIt = UnionKeyOrIdConverter.ConvertPatternElementKeyOrId(value.PatternElement);
                        if (!value.PatternElement.IsEmpty)
                        {
                            isPatternElement = true;
                        }
                    }

                    if (false /* TableItemShapeMarkViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel.ProjectKind is PatternProject.PatternProjectKind.Knit or PatternProject.PatternProjectKind.KampKnit (other version) */)
                    {
                        KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.FolderId = ConstantId.ShapeMarkKwFolderId;
                    }
                    else
                    {
                        KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.FolderId = ConstantId.ShapeMarkFolderId;
                    }

                    KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.SetKeyOrId(keOrPsIt, isPatternElement);
                }
            }
        }

        /// <summary>
        /// Mirrors HorizontalOffsetInStitches: the current X is kept and only Y is replaced, so (4,
        /// 7) with 2 entered becomes (4, 2).
        /// </summary>
        public int VerticalOffsetInStitches
        {
            get => TableItemShapeMarkViewModel.OffsetYInStitchesAtShapeLine;
            set
            {
                if (VerticalOffsetInStitches == value)
                {
                    return;
                }

                var offset = new Point(TableItemShapeMarkViewModel.OffsetXInStitchesAtShapeLine, value);
                SetLineDependentDataAndTriggerBusiness(offset);

                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// True only for projects of kind GradingShapes; passed to the change helpers when a combo
        /// selection is applied.
        /// </summary>
        private bool IsGks => TableItemShapeMarkViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.ShapeCollection.PatternProject.ProjectKind == PatternProject.PatternProjectKind.GradingShapes;

        #endregion Properties

        //*****************************************************************************************

        #region Methods

        public override void OnLanguageChanged()
        {
            base.OnLanguageChanged();

            // The null-conditional calls skip the selector update when the combo box or its helper
            // is absent.
            KnittingActionComboBoxViewModel?.KnittingActionSelectorHelper?.OnLanguageChanged();
        }

        private void Close()
        {
            // Both handlers are detached before the controller closes the window, so later changes
            // to the mark or the combo box no longer reach this view model.
            TableItemShapeMarkViewModel.ItemChanged -= OnTableItemShapeMarkViewModelItemChanged;
            KnittingActionComboBoxViewModel.SelectedKnittingElementChanged -= OnSelectedKnittingElementChanged;

            // Close window
            ShapeMarkOffsetEditorController.Close();
        }

        private void CenterContentCommand_Executed()
        {
            // When ShapingBase is null, the transaction still runs but nothing is centred.
            TransactionManagerHelper.UseTransaction(TransactionId.CenterShapeMarkContentToGradingPoint, () =>
            {
                var shapingService = DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase;

                shapingService?.ShapeMarkBusiness.CenterMarkContentToGradingPoint(TableItemShapeMarkViewModel);
            });
        }

        /// <summary>
        /// ShapingBase may match IShapingLineShape, IShapingGrading, both or neither. Each match
        /// updates its own absolute position, in stitches or in centimetres, and no match does
        /// nothing. Unlike SetLineDependentDataAndTriggerBusiness, this opens no transaction of its
        /// own and relies on the caller's.
        /// </summary>
        private void StartBusinessCalculation()
        {
            var shapeService = DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService;

            var shapingLine = shapeService.ShapingBase as IShapingLineShape;
            var shapingGrading = shapeService.ShapingBase as IShapingGrading;

            shapingLine?.ShapeMarkBusiness.UpdateLineDependentAbsolutePosition(TableItemShapeMarkViewModel);
            shapingGrading?.ShapeMarkBusiness.UpdateLineDependentAbsolutePositionInCm(TableItemShapeMarkViewModel);
        }

        private void OnSelectedKnittingElementChanged(object? sender, EventArgs eventArgs)
        {
            // Returns when the selector holds no key.
            if (KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.KeyOrId is not {} keyOrId)
            {
                return;
            }

            // A pattern element selection has its key converted to a pattern element key; any
            // other selection, including none recorded, is applied as a knitting element.
            if (KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.SelectedKnittingAction?.Type == KnittingActionSelectionItemType.PatternElement)
            {
                UnionKeyOrId patternElementId = UnionKeyOrIdConverter.ConvertKeKeyOrIdToPatternElementKeyOrId(keyOrId);
                ShapeKnittingElementChangeHelper.HandleShapeMarkPatternElementChange(TableItemShapeMarkViewModel, patternElementId, IsGks);
            }
            else
            {
                ShapeKnittingElementChangeHelper.HandleShapeMarkKnittingElementChange(TableItemShapeMarkViewModel, keyOrId, IsGks);
            }
        }

        /// <summary>
        /// Only the knitting element and the combined offset are handled; the switch has no
        /// default, so other properties of the mark are ignored.
        /// </summary>
        private void OnTableItemShapeMarkViewModelItemChanged(object? sender, EventArgs<TableItemRefShapeMarkProperties> eventArgs)
        {
            switch (eventArgs.Argument)
            {
                case TableItemRefShapeMarkProperties.KnittingElement:
                    if (TableItemShapeMarkViewModel != null)
                    {
                        // As in the setter, the knitting element is preferred and the pattern
                        // element is shown only when no knitting element is set.
                        if (TableItemShapeMarkViewModel.KnittingElement.IsEmpty && !TableItemShapeMarkViewModel.PatternElement.IsEmpty)
                        {
                            KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.SetKeyOrId(UnionKeyOrIdConverter.ConvertPatternElementKeyOrId(TableItemShapeMarkViewModel.PatternElement), true);
                        }
                        else
                        {
                            // When both the knitting element and the pattern element are empty,
                            // this passes the empty knitting element with false, whereas the
                            // setter passes the converted empty pattern element key.
                            KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.SetKeyOrId(TableItemShapeMarkViewModel.KnittingElement, false);
                        }
                    }
                    break;
                // other version: case TableItemRefShapeMarkProperties.OffsetXInStitchesAtShapeLine:
                case TableItemRefShapeMarkProperties.OffsetInStitchesAtShapeLine:
                    // Both offsets live in one Point, so a change to it can alter either field and
                    // both are refreshed.
                    OnPropertyChanged(() => VerticalOffsetInStitches);
                    OnPropertyChanged(() => HorizontalOffsetInStitches);
                    break;

                // other version: case TableItemRefShapeMarkProperties.OffsetYInStitchesAtShapeLine:
                    // OnPropertyChanged(() => VerticalOffsetInStitches);
                    // OnPropertyChanged(() => HorizontalOffsetInStitches);
                    // break;
            }
        }

        /// <summary>
        /// Writes the full offset point and recalculates the absolute position under one
        /// transaction id. These are the same steps as StartBusinessCalculation, but with its own
        /// transaction unit.
        /// </summary>
        private void SetLineDependentDataAndTriggerBusiness(Point offset)
        {
            using (new TransactionUnit(TransactionId.SetShapeMarkOffsetInStitchesWithPosition))
            {
                // The offset is stored before the business update, so the recalculation is handed
                // a mark that already holds the new point.
                TableItemShapeMarkViewModel.OffsetInStitchesAtShapeLine = offset;

                var shapeService = DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService;

                var shapingLine = shapeService.ShapingBase as IShapingLineShape;
                var shapingGrading = shapeService.ShapingBase as IShapingGrading;

                shapingLine?.ShapeMarkBusiness.UpdateLineDependentAbsolutePosition(TableItemShapeMarkViewModel);
                shapingGrading?.ShapeMarkBusiness.UpdateLineDependentAbsolutePositionInCm(TableItemShapeMarkViewModel);
            }
        }

        #endregion Methods
    }

    #endregion Class ShapeMarkOffsetEditorViewModel
}
