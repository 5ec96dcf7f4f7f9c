/*
 * Backs a properties tool window for one shape element. It works out which single element the
 * global selection points at, either directly or through the selected shape lines or line points.
 * It then exposes that element's type, start-row stepping and fill options as bindable properties.
 * Getters read through the element and its fill options and fall back to zero or the enum default
 * when nothing is selected. Fill-option setters write the value and publish a
 * ShapeEditorChangeInfoMessage, while type and start-row setters run inside a TransactionUnit and
 * pass the change to the grading or line-shape business. Changes reported by the element come back
 * as ItemChanged events and become property notifications or selector updates, and Cleanup must
 * detach every handler that the constructor and the element setter attached.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.PatternElement.ImageToPatternElement;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.ComboBox;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;
using Phx.Components.UI.VmControls.Common.NewColorSelection;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeElementType;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Phx.Components.UI.VmControls.Shape.ShapeElementProperties
{
    using ShapeElementProperties = Phx.Components.Data.PatternData.Shape.ShapeElementProperties;

    /// <summary>
    /// View model for the shape element properties window. It keeps no copy of the element's data,
    /// so every shown value is read live from the current IShapeElementDataViewModel, and every
    /// edit goes straight to that element or to its fill options.
    /// </summary>
    [SuppressMessage("Critical Code Smell", "S107:Methods should not have too many parameters", Justification = "<Pending>")]
    public class ShapeElementPropertiesViewModel : ToolWindowContentViewModelBase
    {
        /// <summary>
        /// Gives access to the selection service whose three selection lists decide which element
        /// is shown. It is subscribed in the constructor and detached in Cleanup.
        /// </summary>
        private readonly IGlobalStatus globalStatus;

        /// <summary>
        /// Backing field of ShapeElementDataViewModel. It is null whenever the selection does not
        /// resolve to exactly one element.
        /// </summary>
        private IShapeElementDataViewModel shapeElementDataViewModel;

        public ShapeElementPropertiesViewModel(IPatternProjectDataViewModel patternProjectDataViewModel)
        {
            // The runtime type of the shaping business decides the later edit paths: an
            // IShapingGrading spreads changes over all sizes, and an IShapingLineShape updates a
            // single shape.
            this.ShapingBusiness = DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase;
            // IsGks is fixed for the life of this view model. When it is true, colour and picture
            // edits skip publishing the ShapeEditorChangeInfoMessage, and the selector change
            // helpers are told that grading is active.
            this.IsGks = this.ShapingBusiness is IShapingGrading;

            // Selector for the fill element. Unlike the border selector it also lists pattern
            // elements, so a selection here can be either a knitting element or a pattern element,
            // and FillingKnittingElementChanged tells the two apart.
            this.FillingKnittingActionSelectorViewModel = new KnittingActionComboBoxViewModel(patternProjectDataViewModel)
            {
                KnittingActionSelectorHelper =
                {
                    ShowPatternElements = true,
                    ShowChangeDirectoryEntry = true,
                    AllowedKnittingElementTypes =
                        new List<ModuleTypes>
                        {
                        /* other version: ModuleTypes.Stitch, ModuleTypes.Tuck (no such module types here) */
                        },
                    ShowEmptyEntry = true
                }
            };

            if (true /* other version: patternProjectDataViewModel.ProjectKind != PatternProjectKind.KwTwoColourP1PlattingJacquards &&
                patternProjectDataViewModel.ProjectKind != PatternProjectKind.KwMono2System (no such project kinds here) */)
            {
                // The fill selector opens in the filling element folder.
                this.FillingKnittingActionSelectorViewModel.KnittingActionSelectorHelper.FolderId = ConstantId.FillingElementFolderId;
            }
            else
            {
                this.FillingKnittingActionSelectorViewModel.KnittingActionSelectorHelper.FolderId = ConstantId.FillingElementKwFolderId;
            }

            // A fill entry picked in the combo box reaches the fill options only through
            // FillingKnittingElementChanged.
            this.FillingKnittingActionSelectorViewModel.SelectedKnittingElementChanged += this.FillingKnittingElementChanged;

            // Selector for the border element. Pattern elements are hidden here, and
            // BorderFillingKnittingElementChanged treats every selection as a knitting element.
            this.BorderFillingKnittingActionSelectorViewModel = new KnittingActionComboBoxViewModel(patternProjectDataViewModel)
            {
                KnittingActionSelectorHelper =
                {
                    ShowPatternElements = false,
                    ShowChangeDirectoryEntry = true,
                    AllowedKnittingElementTypes =
                        new List<ModuleTypes>
                        {
                        /* other version: ModuleTypes.Stitch, ModuleTypes.Tuck (no such module types here) */
                        },
                    ShowEmptyEntry = true
                }
            };

            if (true /* other version: patternProjectDataViewModel.ProjectKind != PatternProjectKind.KwTwoColourP1PlattingJacquards &&
                patternProjectDataViewModel.ProjectKind != PatternProjectKind.KwMono2System (no such project kinds here) */)
            {
                // The border selector opens in the same filling element folder as the fill
                // selector.
                this.BorderFillingKnittingActionSelectorViewModel.KnittingActionSelectorHelper.FolderId = ConstantId.FillingElementFolderId;
            }
            else
            {
                this.BorderFillingKnittingActionSelectorViewModel.KnittingActionSelectorHelper.FolderId = ConstantId.FillingElementKwFolderId;
            }

            // A border entry picked in the combo box is written to the fill options by
            // BorderFillingKnittingElementChanged.
            this.BorderFillingKnittingActionSelectorViewModel.SelectedKnittingElementChanged += this.BorderFillingKnittingElementChanged;

            // Colour picker for the fill. It is set up exactly like the border picker, with every
            // colour source shown, sub colours allowed and palette commands hidden.
            this.FillingColorSelection = new ColorSelectionViewModel
            {
                CanCreateSubColors = true,
                ShowEmptyColor = true,
                ShowYarnColor = true,
                ShowPlatingColor = true,
                ShowMagazineColor = true,
                ShowYarnCarrierColor = true,
                ShowMultiSystemColor = true,
                ShowTechnicalColor = true,
                ShowColorPaletteCommands = false
            };
            // Init runs before the change handler is attached, so any selection that Init itself
            // makes does not reach the fill options.
            this.FillingColorSelection.Init(patternProjectDataViewModel);
            this.FillingColorSelection.SelectedColorChanged += this.OnFillingColorSelectionChanged;
            // One-item list holding the fill picker. Cleanup empties it.
            this.FillingColorTypes = new List<ColorSelectionViewModel> { this.FillingColorSelection };

            this.FillingBorderColorSelection = new ColorSelectionViewModel
            {
                CanCreateSubColors = true,
                ShowEmptyColor = true,
                ShowYarnColor = true,
                ShowPlatingColor = true,
                ShowMagazineColor = true,
                ShowYarnCarrierColor = true,
                ShowMultiSystemColor = true,
                ShowTechnicalColor = true,
                ShowColorPaletteCommands = false
            };
            // As with the fill picker, Init comes before the change handler is attached.
            this.FillingBorderColorSelection.Init(patternProjectDataViewModel);
            this.FillingBorderColorSelection.SelectedColorChanged += this.OnFillingBorderColorSelectionChanged;
            this.FillingBorderColorTypes = new List<ColorSelectionViewModel> { this.FillingBorderColorSelection };

            // Insert picture is built without a CanExecute delegate, unlike the other three
            // commands.
            this.InsertPictureCommand = new ActionRibbonCommand(this.OnInsertPictureCommandExecute)
            {
                LabelTranslationKey = "ShapeMarkPointProperties_ImageImport", ImageSourceSmallKey = "ImageImport16",
            };

            // Remove picture is enabled only while the selected element has a non-empty fill
            // pattern element.
            this.RemovePictureCommand = new ActionRibbonCommand(this.OnRemovePictureCommandExecute, this.OnRemovePictureCommandCanExecute, true)
            {
                LabelTranslationKey = "ShapeMarkPointProperties_RemoveImport", ImageSourceSmallKey = "DeleteAttribute16",
            };

            // Paste is enabled only while the clipboard holds data in the "PatternElement" format.
            // Its CanExecute is static because it reads nothing from this instance.
            this.PastePatternElementCommand = new ActionRibbonCommand(this.OnPastePatternElementCommandExecute, OnPastePatternElementCommandCanExecute, true)
            {
                LabelTranslationKey = "ShapeMarkPointProperties_PasteImport", ImageSourceSmallKey = "Paste16",
            };

            // Applying properties to other sizes needs a selected element whose shape collection
            // has more than one size.
            this.ApplyShapeElementPropertiesInOtherSizesCommand = new ActionRibbonCommand(
                this.OnApplyShapeElementPropertiesInOtherSizesCommandExecute,
                this.OnApplyShapeElementPropertiesInOtherSizesCommandCanExecute,
                true)
            {
                LabelTranslationKey = "ApplyShapeMarkPointsInOtherSizes"
            };

            this.ShapeElementDataViewModel = shapeElementDataViewModel;
            if (this.ShapeElementDataViewModel is { })
            {
                this.ShapeElementDataViewModel.ItemChanged += this.OnShapeElementViewModelChanged;
                this.ShapeElementDataViewModel.ShapeElementFillOptionsViewModel.ItemChanged += this.OnFillOptionChanged;
            }

            // The selection service supplies element, line and line-point selections. A change to
            // any of the three triggers a full re-resolution of the shown element.
            this.globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
            this.globalStatus.SelectionService.SelectedShapeElementViewModels.SelectedItemsChanged += this.SelectedShapeElementViewModelsOnSelectedItemsChanged;
            this.globalStatus.SelectionService.SelectedShapeLinePointViewModels.SelectedItemsChanged += this.SelectedShapeLinePointViewModelsOnSelectedItemsChanged;
            this.globalStatus.SelectionService.SelectedShapeLineViewModels.SelectedItemsChanged += this.SelectedShapeLineViewModelsOnSelectedItemsChanged;
            // The initial sync shows whatever was already selected when the window was created.
            // Without it, the window stays empty until the selection next changes.
            this.SynchronizeSelectedShapeElementWithGlobalStatus();
        }

        /// <summary>
        /// Resolved once in the constructor. Its type picks the branch in every setter and command
        /// that calls into business code.
        /// </summary>
        public IShapingBase ShapingBusiness { get; }

        public ActionRibbonCommand ApplyShapeElementPropertiesInOtherSizesCommand { get; }

        /// <summary>
        /// Reads the fill options of the selected element, or the enum default when nothing is
        /// selected. The setter ignores an unchanged value, writes the fill options and then
        /// publishes a ShapeEditorChangeInfoMessage for the element's single shape, tagged with the
        /// property name. It opens no TransactionUnit and expects an element to be selected.
        /// </summary>
        public BorderBehaviour BorderBehaviour
        {
            get => this.ShapeElementDataViewModel?.ShapeElementFillOptionsViewModel.BorderBehaviour ?? default(BorderBehaviour) /* other version: BorderBehaviour.NoBorder */;
            set
            {
                // The comparison goes through the getter, so with no element selected the new
                // value is compared against the default.
                if (this.BorderBehaviour == value)
                {
                    return;
                }

                this.ShapeElementDataViewModel.ShapeElementFillOptionsViewModel.BorderBehaviour = value;
                // Publishing after the write means a message is sent only for a real change, and
                // it already carries the updated single shape.
                EventAggregator.Publish(new ShapeEditorChangeInfoMessage(this.ShapeElementDataViewModel.SingleShapeDataViewModel.SingleShape), false, nameof(this.BorderBehaviour));
            }
        }

        public KnittingActionComboBoxViewModel BorderFillingKnittingActionSelectorViewModel { get; }

        /// <summary>
        /// Border height at the bottom, as a short. It reads 0 with no selection and follows the
        /// same compare, write and publish steps as BorderBehaviour.
        /// </summary>
        public short BorderHeightBottom
        {
            get => this.ShapeElementDataViewModel?.ShapeElementFillOptionsViewModel.BorderHeightBottom ?? 0;
            set
            {
                if (this.BorderHeightBottom == value)
                {
                    return;
                }

                this.ShapeElementDataViewModel.ShapeElementFillOptionsViewModel.BorderHeightBottom = value;
                EventAggregator.Publish(new ShapeEditorChangeInfoMessage(this.ShapeElementDataViewModel.SingleShapeDataViewModel.SingleShape), false, nameof(this.BorderHeightBottom));
            }
        }

        /// <summary>
        /// Border height at the top. It reads 0 with no selection, and its setter publishes only
        /// when the value changes.
        /// </summary>
        public short BorderHeightTop
        {
            get => this.ShapeElementDataViewModel?.ShapeElementFillOptionsViewModel.BorderHeightTop ?? 0;
            set
            {
                if (this.BorderHeightTop == value)
                {
                    return;
                }

                this.ShapeElementDataViewModel.ShapeElementFillOptionsViewModel.BorderHeightTop = value;
                EventAggregator.Publish(new ShapeEditorChangeInfoMessage(this.ShapeElementDataViewModel.SingleShapeDataViewModel.SingleShape), false, nameof(this.BorderHeightTop));
            }
        }

        /// <summary>
        /// Left border width. It reads 0 with no selection and follows the same compare, write and
        /// publish steps as the other border values.
        /// </summary>
        public short BorderWidthLeft
        {
            get => this.ShapeElementDataViewModel?.ShapeElementFillOptionsViewModel.BorderWidthLeft ?? 0;
            set
            {
                if (this.BorderWidthLeft == value)
                {
                    return;
                }

                this.ShapeElementDataViewModel.ShapeElementFillOptionsViewModel.BorderWidthLeft = value;
                EventAggregator.Publish(new ShapeEditorChangeInfoMessage(this.ShapeElementDataViewModel.SingleShapeDataViewModel.SingleShape), false, nameof(this.BorderWidthLeft));
            }
        }

        /// <summary>
        /// Right border width. It reads 0 with no selection and follows the same compare, write and
        /// publish steps as the other border values.
        /// </summary>
        public short BorderWidthRight
        {
            get => this.ShapeElementDataViewModel?.ShapeElementFillOptionsViewModel.BorderWidthRight ?? 0;
            set
            {
                if (this.BorderWidthRight == value)
                {
                    return;
                }

                this.ShapeElementDataViewModel.ShapeElementFillOptionsViewModel.BorderWidthRight = value;
                EventAggregator.Publish(new ShapeEditorChangeInfoMessage(this.ShapeElementDataViewModel.SingleShapeDataViewModel.SingleShape), false, nameof(this.BorderWidthRight));
            }
        }

        /// <summary>
        /// Horizontal fill distance in stitches. It reads 0 with no element selected and is written
        /// and published like the border values.
        /// </summary>
        public short FillDistanceStitchesX
        {
            get => this.ShapeElementDataViewModel?.ShapeElementFillOptionsViewModel.FillDistanceStitchesX ?? 0;
            set
            {
                if (this.FillDistanceStitchesX == value)
                {
                    return;
                }

                this.ShapeElementDataViewModel.ShapeElementFillOptionsViewModel.FillDistanceStitchesX = value;
                EventAggregator.Publish(new ShapeEditorChangeInfoMessage(this.ShapeElementDataViewModel.SingleShapeDataViewModel.SingleShape), false, nameof(this.FillDistanceStitchesX));
            }
        }

        /// <summary>
        /// Vertical fill distance in stitches. It is written and published like
        /// FillDistanceStitchesX.
        /// </summary>
        public short FillDistanceStitchesY
        {
            get => this.ShapeElementDataViewModel?.ShapeElementFillOptionsViewModel.FillDistanceStitchesY ?? 0;
            set
            {
                if (this.FillDistanceStitchesY == value)
                {
                    return;
                }

                this.ShapeElementDataViewModel.ShapeElementFillOptionsViewModel.FillDistanceStitchesY = value;
                EventAggregator.Publish(new ShapeEditorChangeInfoMessage(this.ShapeElementDataViewModel.SingleShapeDataViewModel.SingleShape), false, nameof(this.FillDistanceStitchesY));
            }
        }

        /// <summary>
        /// Another version's fill kinds (machine function, knitting program) could edit the fill
        /// edging; this version's fill kinds cannot, so it is false.
        /// </summary>
        public bool CanEditFillEdgingType
        {
            get
            {
                if (false /* other version: this.FillKind == FillKind.MachineFunction (no such fill kind here) */)
                {
                    return true;
                }

                if (true /* other version: this.FillKind != FillKind.KnittingProgram (no such fill kind here) */ || this.ShapeElementDataViewModel is null)
                {
                    return false;
                }

                var fillKnittingEl = this.ShapeElementDataViewModel.SingleShapeDataViewModel.ShapeSizeDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel.RepositoryCollectionViewModel.GetKnittingActionItemViewModel(this.ShapeElementDataViewModel.ShapeElementFillOptionsViewModel.FillKnittingElement);
                if (fillKnittingEl is null)
                {
                    return false;
                }

                var shapingThreadRepoLinkViewModel = fillKnittingEl as IKnittingActionRepositoryLinkViewModel;
                if (shapingThreadRepoLinkViewModel is { })
                {
                    fillKnittingEl = shapingThreadRepoLinkViewModel.RealAction;
                }

                // (other version: the arms name another version's knitting action kinds)
                // switch (fillKnittingEl.KnittingActionKind)
                // {
                //     case KnittingActionKind.ShapingThread:
                //         return false;
                //     case KnittingActionKind.ModuleAction:
                //     case KnittingActionKind.SelectableModuleAction:
                //         if (fillKnittingEl is IModuleViewModelBase moduleViewModelBase)
                //         {
                //             var module = moduleViewModelBase.ModuleData;
                //             // Example: a module of 1 row by 1 needle returns false; 2 rows by 1
                //             // needle returns true.
                //             if (module.StateData.NrOfRows > 1 || module.StateData.NrOfNeedles > 1)
                //             {
                //                 return true;
                //             }
                //         }

                //         return false;
                //     case KnittingActionKind.KnittingFunctionAction:
                //     case KnittingActionKind.LineAction:
                //     case KnittingActionKind.SelectableKnittingFunctionAction:
                //         return false;
                // }

                return false;
            }
        }

        /// <summary>
        /// Edging type of the fill. CanEditFillEdgingType is raised alongside it for the view, but
        /// this setter does not check it before writing.
        /// </summary>
        public EdgingType FillEdgingType
        {
            get => this.ShapeElementDataViewModel?.ShapeElementFillOptionsViewModel.FillEdgingType ?? default(EdgingType) /* other version: EdgingType.Default */;
            set
            {
                if (this.FillEdgingType == value)
                {
                    return;
                }

                this.ShapeElementDataViewModel.ShapeElementFillOptionsViewModel.FillEdgingType = value;
                EventAggregator.Publish(new ShapeEditorChangeInfoMessage(this.ShapeElementDataViewModel.SingleShapeDataViewModel.SingleShape), false, nameof(this.FillEdgingType));
            }
        }

        /// <summary>
        /// Picker for the border colour. Its SelectedKey is copied from BorderColorKey whenever a
        /// new element is shown, and it is refreshed through SetSelectedKey when the fill options
        /// report a change.
        /// </summary>
        public ColorSelectionViewModel FillingBorderColorSelection { get; set; }

        public IList<ColorSelectionViewModel> FillingBorderColorTypes { get; }

        /// <summary>
        /// Picker for the fill colour. It is loaded from FillColorKey in the same way as the border
        /// picker.
        /// </summary>
        public ColorSelectionViewModel FillingColorSelection { get; set; }

        public IList<ColorSelectionViewModel> FillingColorTypes { get; }

        /// <summary>
        /// Combo box view model that shows the current fill knitting element or fill pattern
        /// element. UpdateFillingKnittingElementSelector keeps it in sync.
        /// </summary>
        public KnittingActionComboBoxViewModel FillingKnittingActionSelectorViewModel { get; }

        /// <summary>
        /// Reads 0, cast to FillKind, when nothing is selected. The setter writes and publishes
        /// only on a change, like the other fill values.
        /// </summary>
        public FillKind FillKind
        {
            get => this.ShapeElementDataViewModel?.ShapeElementFillOptionsViewModel.FillKind ?? 0;
            set
            {
                if (this.FillKind != value)
                {
                    this.ShapeElementDataViewModel.ShapeElementFillOptionsViewModel.FillKind = value;
                    EventAggregator.Publish(new ShapeEditorChangeInfoMessage(this.ShapeElementDataViewModel.SingleShapeDataViewModel.SingleShape), false, nameof(this.FillKind));
                }

                // This notification runs for an equal value too, so a binding that pushed an
                // unchanged value is still told to re-read it.
                this.OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Reference start position of the fill. It is handled like the other fill values: compare,
        /// write, then publish.
        /// </summary>
        public ShapeElementReferencePosition FillReferenceStartPosition
        {
            get => this.ShapeElementDataViewModel?.ShapeElementFillOptionsViewModel.FillReferenceStartPosition ?? default(ShapeElementReferencePosition) /* other version: ShapeElementReferencePosition.Left */;
            set
            {
                if (this.FillReferenceStartPosition == value)
                {
                    return;
                }

                this.ShapeElementDataViewModel.ShapeElementFillOptionsViewModel.FillReferenceStartPosition = value;
                EventAggregator.Publish(new ShapeEditorChangeInfoMessage(this.ShapeElementDataViewModel.SingleShapeDataViewModel.SingleShape), false, nameof(this.FillReferenceStartPosition));
            }
        }

        /// <summary>
        /// Opens an image file, turns it into a pattern element through the image import dialog,
        /// and sets that element as the fill pattern element.
        /// </summary>
        public ActionRibbonCommand InsertPictureCommand { get; }

        /// <summary>
        /// True when the shaping business implements IShapingGrading.
        /// </summary>
        public bool IsGks { get; }

        /// <summary>
        /// Pastes a pattern element from the clipboard and uses it as the fill.
        /// </summary>
        public ActionRibbonCommand PastePatternElementCommand { get; }

        /// <summary>
        /// Clears the fill pattern element.
        /// </summary>
        public ActionRibbonCommand RemovePictureCommand { get; }

        /// <summary>
        /// Reads the element's type. The setter raises no notification itself; the ShapeElementType
        /// case of OnShapeElementViewModelChanged does that when the element reports the change.
        /// </summary>
        public ShapeElementType ShapeElementType
        {
            get => this.ShapeElementDataViewModel?.ShapeElementType ?? default(ShapeElementType) /* other version: ShapeElementType.KnittingFunctionFill */;
            set
            {
                if (this.ShapeElementType != value)
                {
                    // One transaction covers both the type change on the element and the business
                    // update that follows it.
                    using var transactionUnit = new TransactionUnit(TransactionId.ShapeMarkPointsChanged);
                    // IsIncreasing is captured before the change so the flag can be compared
                    // afterwards. For example, a type switch that turns IsIncreasing from true to
                    // false gives refresh = true, while two types with the same IsIncreasing give
                    // false.
                    var isIncreasing = this.ShapeElementDataViewModel.IsIncreasing;
                    this.ShapeElementDataViewModel.ShapeElementType = value;
                    var refresh = isIncreasing != this.ShapeElementDataViewModel.IsIncreasing;
                    // (other version: the border reset to BorderBehaviour.NoBorder of every type
                    // but KnittingFunctionFill; neither exists here)
                    // if (value != ShapeElementType.KnittingFunctionFill)
                    // {
                    //     this.ShapeElementDataViewModel.ShapeElementFillOptionsViewModel.BorderBehaviour = BorderBehaviour.NoBorder;
                    // }

                    if (this.ShapingBusiness is IShapingGrading shapingGrading)
                    {
                        // With grading, the new type is written to the matching element in all
                        // sizes. The refresh flag is not used on this path.
                        shapingGrading.FabricPieceBusiness.SetShapeElementTypeToAllSizes(this.ShapeElementDataViewModel, value);
                    }

                    if (this.ShapingBusiness is IShapingLineShape shapingLineShape)
                    {
                        // With a line shape, only this element's single shape is updated, and
                        // refresh tells the business whether IsIncreasing changed.
                        shapingLineShape.FabricPieceBusiness.SetShapeElementType(this.ShapeElementDataViewModel, value, refresh);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a lazy query over the element's type items, so it is evaluated again each time a
        /// binding enumerates it. The element setter raises its notification whenever the shown
        /// element changes.
        /// </summary>
        public IEnumerable<IShapeElementTypeItemViewModel> ShapeElementTypeItems
        {
            get
            {
                if (this.ShapeElementDataViewModel == null)
                {
                    return null;
                }

                // A null result means no element is selected.
                return from itm in this.ShapeElementDataViewModel.ShapeElementTypeViewModel.Items
                       where true /* other version: itm.Value != ShapeElementType.None && itm.Value != ShapeElementType.Ignore (ShapeElementType holds neither) */
                       select itm;
            }
        }

        /// <summary>
        /// The element being edited. It is assigned privately, from the constructor and from
        /// SynchronizeSelectedShapeElementWithGlobalStatus.
        /// </summary>
        public IShapeElementDataViewModel ShapeElementDataViewModel
        {
            get => this.shapeElementDataViewModel;
            private set
            {
                // Interface equality here is reference equality. Re-selecting the same element
                // therefore changes nothing and never attaches the handlers twice.
                if (this.shapeElementDataViewModel == value)
                {
                    return;
                }

                // The old element's handlers are detached while the field still points at it,
                // because the property reads through the field.
                if (this.shapeElementDataViewModel != null)
                {
                    this.ShapeElementDataViewModel.ItemChanged -= this.OnShapeElementViewModelChanged;
                    this.ShapeElementDataViewModel.ShapeElementFillOptionsViewModel.ItemChanged -= this.OnFillOptionChanged;
                }

                this.shapeElementDataViewModel = value;
                if (this.shapeElementDataViewModel != null)
                {
                    // The selectors and colour pickers are loaded from the new element before its
                    // ItemChanged handlers are attached. Any fill-option change set off while
                    // loading is therefore not echoed back through OnFillOptionChanged. With null,
                    // the selectors keep the previous element's values.
                    this.UpdateFillingKnittingElementSelector();
                    this.BorderFillingKnittingActionSelectorViewModel.KnittingActionSelectorHelper.SetKeyOrId(this.shapeElementDataViewModel.ShapeElementFillOptionsViewModel.BorderElement);
                    this.FillingColorSelection.SelectedKey = this.shapeElementDataViewModel.ShapeElementFillOptionsViewModel.FillColorKey;
                    this.FillingBorderColorSelection.SelectedKey = this.shapeElementDataViewModel.ShapeElementFillOptionsViewModel.BorderColorKey;

                    this.ShapeElementDataViewModel.ItemChanged += this.OnShapeElementViewModelChanged;
                    this.ShapeElementDataViewModel.ShapeElementFillOptionsViewModel.ItemChanged += this.OnFillOptionChanged;
                }

                // Every dependent property is announced afterwards, because each getter reads
                // through the new element. When the value is null, they all fall back to zero or
                // default values.
                this.OnAutoPropertyChanged();
                this.OnPropertyChanged(() => this.FillKind);
                this.OnPropertyChanged(() => this.BorderBehaviour);
                this.OnPropertyChanged(() => this.BorderFillingKnittingActionSelectorViewModel);
                this.OnPropertyChanged(() => this.BorderHeightBottom);
                this.OnPropertyChanged(() => this.BorderHeightTop);
                this.OnPropertyChanged(() => this.BorderWidthLeft);
                this.OnPropertyChanged(() => this.BorderWidthRight);
                this.OnPropertyChanged(() => this.CanEditFillEdgingType);
                this.OnPropertyChanged(() => this.FillDistanceStitchesX);
                this.OnPropertyChanged(() => this.FillDistanceStitchesY);
                this.OnPropertyChanged(() => this.FillReferenceStartPosition);
                this.OnPropertyChanged(() => this.FillEdgingType);
                this.OnPropertyChanged(() => this.ShapeElementType);
                this.OnPropertyChanged(() => this.ShapeElementTypeItems);
                this.OnPropertyChanged(() => this.StartHeightSteppingCalculation);
                this.OnPropertyChanged(() => this.MaxStartRowHeightFactorOffset);
                this.OnPropertyChanged(() => this.StartRowHeightFactor);
                this.OnPropertyChanged(() => this.StartRowHeightFactorOffset);
            }
        }

        /// <summary>
        /// Reads the element's StartHeightSteppingCalculation. The setter writes it in its own
        /// transaction in either business mode. Grading then passes it to
        /// SetShapeElementReferencePosition, while a line shape rebuilds its single shape through
        /// UpdateSingeShapeForLineShape.
        /// </summary>
        public ShapeElementReferencePosition StartHeightSteppingCalculation
        {
            get => this.ShapeElementDataViewModel?.StartHeightSteppingCalculation ?? default(ShapeElementReferencePosition) /* other version: ShapeElementReferencePosition.Left */;
            set
            {
                // With no element selected this compares against the default. Notification comes
                // from OnShapeElementViewModelChanged, not from this setter.
                if (this.StartHeightSteppingCalculation == value)
                {
                    return;
                }

                if (this.ShapingBusiness is IShapingGrading shapingGrading)
                {
                    using var transactionUnit = new TransactionUnit(TransactionId.ShapeMarkPointsChanged);
                    this.ShapeElementDataViewModel.StartHeightSteppingCalculation = value;
                    shapingGrading.FabricPieceBusiness.SetShapeElementReferencePosition(this.ShapeElementDataViewModel, value);
                }

                if (this.ShapingBusiness is IShapingLineShape shapingLineShape)
                {
                    using var transactionUnit = new TransactionUnit(TransactionId.ShapeMarkPointsChanged);
                    this.ShapeElementDataViewModel.StartHeightSteppingCalculation = value;
                    shapingLineShape.SingleShapeBusiness.UpdateSingeShapeForLineShape(this.shapeElementDataViewModel.SingleShapeDataViewModel);
                }
            }
        }

        /// <summary>
        /// One less than the start row height factor, computed as int. A factor of 4 gives 3, 1
        /// gives 0, and 0 gives -1. It is 0 with no element selected.
        /// </summary>
        public int MaxStartRowHeightFactorOffset =>
            this.ShapeElementDataViewModel == null
                ? 0
                : this.ShapeElementDataViewModel.StartRowHeightFactor - 1;

        /// <summary>
        /// Only the grading business applies this value. After writing it,
        /// SetShapeElementReferencePosition runs with the current stepping calculation. With a
        /// line-shape business the setter leaves the element unchanged.
        /// </summary>
        public ushort StartRowHeightFactor
        {
            get => this.ShapeElementDataViewModel?.StartRowHeightFactor ?? 0;
            set
            {
                // The comparison reads the element directly rather than the getter, so this setter
                // needs a selected element.
                if (this.ShapeElementDataViewModel.StartRowHeightFactor == value)
                {
                    return;
                }

                if (this.ShapingBusiness is IShapingGrading shapingGrading)
                {
                    using var transactionUnit = new TransactionUnit(TransactionId.ShapeMarkPointsChanged);
                    this.ShapeElementDataViewModel.StartRowHeightFactor = value;
                    shapingGrading.FabricPieceBusiness.SetShapeElementReferencePosition(this.ShapeElementDataViewModel, this.StartHeightSteppingCalculation);
                }
            }
        }

        /// <summary>
        /// Handled like StartRowHeightFactor, and again only with grading. The setter does not
        /// check the value against MaxStartRowHeightFactorOffset.
        /// </summary>
        public ushort StartRowHeightFactorOffset
        {
            get => this.ShapeElementDataViewModel?.StartRowHeightFactorOffset ?? 0;
            set
            {
                if (this.ShapeElementDataViewModel.StartRowHeightFactorOffset == value)
                {
                    return;
                }

                if (this.ShapingBusiness is IShapingGrading shapingGrading)
                {
                    using var transactionUnit = new TransactionUnit(TransactionId.ShapeMarkPointsChanged);
                    this.ShapeElementDataViewModel.StartRowHeightFactorOffset = value;
                    shapingGrading.FabricPieceBusiness.SetShapeElementReferencePosition(this.ShapeElementDataViewModel, this.StartHeightSteppingCalculation);
                    // Its own binding is re-notified while the transaction is still open.
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Only the ShowHelp action is handled here, and returning true marks the key as consumed.
        /// Every other key goes to the base class.
        /// </summary>
        public override bool HandleHotKey(KeyEventArgs e)
        {
            var hotkeyAction = HotkeyConfiguration.GetHotKeyAction(this, e);

            switch (hotkeyAction)
            {
                case HotkeyActions.ShowHelp:
                    this.OnShowToolWindowHelpCommandExecute();
                    return true;

                default:
                    return base.HandleHotKey(e);
            }
        }

        /// <summary>
        /// Detaches every handler attached by the constructor and the element setter, and cleans up
        /// both selectors and both colour pickers. It empties the colour lists and then runs the
        /// base cleanup.
        /// </summary>
        [SuppressMessage("Performance", "HAA0502:Explicit new reference type allocation", Justification = "we need that")]
        public override void Cleanup()
        {
            // Only the handlers are removed; the element itself stays referenced.
            if (this.ShapeElementDataViewModel is { })
            {
                this.ShapeElementDataViewModel.ItemChanged -= this.OnShapeElementViewModelChanged;
                this.ShapeElementDataViewModel.ShapeElementFillOptionsViewModel.ItemChanged -= this.OnFillOptionChanged;
            }

            this.FillingColorSelection.SelectedColorChanged -= this.OnFillingColorSelectionChanged;
            this.FillingBorderColorSelection.SelectedColorChanged -= this.OnFillingBorderColorSelectionChanged;

            this.BorderFillingKnittingActionSelectorViewModel.SelectedKnittingElementChanged -= this.BorderFillingKnittingElementChanged;
            this.FillingKnittingActionSelectorViewModel.SelectedKnittingElementChanged -= this.FillingKnittingElementChanged;
            // The selectors are cleaned up only after their change handlers are gone, so nothing
            // they raise while tearing down reaches the fill options.
            this.FillingKnittingActionSelectorViewModel.Cleanup();
            this.BorderFillingKnittingActionSelectorViewModel.Cleanup();

            this.FillingBorderColorSelection.Cleanup();
            this.FillingBorderColorTypes.Clear();

            this.FillingColorSelection.Cleanup();
            this.FillingColorTypes.Clear();

            this.globalStatus.SelectionService.SelectedShapeElementViewModels.SelectedItemsChanged -= this.SelectedShapeElementViewModelsOnSelectedItemsChanged;
            this.globalStatus.SelectionService.SelectedShapeLinePointViewModels.SelectedItemsChanged -= this.SelectedShapeLinePointViewModelsOnSelectedItemsChanged;
            this.globalStatus.SelectionService.SelectedShapeLineViewModels.SelectedItemsChanged -= this.SelectedShapeLineViewModelsOnSelectedItemsChanged;

            base.Cleanup();
        }

        /// <summary>
        /// The filling edge selection, from selection in the control was changed.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event args</param>
        private void BorderFillingKnittingElementChanged(object sender, EventArgs e)
        {
            // Without a value the border element is left unchanged. Otherwise the helper writes
            // the key to the fill options and is told whether grading is active.
            var keyOrId = this.BorderFillingKnittingActionSelectorViewModel.KnittingActionSelectorHelper.KeyOrId;
            if (keyOrId.HasValue)
            {
                ShapeKnittingElementChangeHelper.HandleShapeElementBorderKnittingElementChange(
                    this.ShapeElementDataViewModel.ShapeElementFillOptionsViewModel,
                    keyOrId.Value,
                    this.IsGks);
            }
        }

        /// <summary>
        /// The filling knitting element selection in the control was changed.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="eventArgs">Event args</param>
        private void FillingKnittingElementChanged(object sender, EventArgs eventArgs)
        {
            // The helper's key is read after the combo box raised its change, so it holds the new
            // selection.
            var keyOrId = this.FillingKnittingActionSelectorViewModel.KnittingActionSelectorHelper.KeyOrId;

            if (keyOrId.HasValue)
            {
                // The type of the selected entry picks the target. A pattern-element entry is
                // converted to a pattern element key and stored as the fill pattern element, and
                // the return keeps it from also being stored as the fill knitting element.
                if (this.FillingKnittingActionSelectorViewModel.KnittingActionSelectorHelper.SelectedKnittingAction?.Type == KnittingActionSelectionItemType.PatternElement)
                {
                    var newShapeFillPatternElement = UnionKeyOrIdConverter.ConvertKeKeyOrIdToPatternElementKeyOrId(keyOrId.Value);
                    ShapeKnittingElementChangeHelper.HandleShapeElementFillingPatternElementChange(
                        this.ShapeElementDataViewModel.ShapeElementFillOptionsViewModel,
                        newShapeFillPatternElement,
                        this.IsGks);
                    return;
                }

                // Every other entry with a key is stored as the fill knitting element.
                ShapeKnittingElementChangeHelper.HandleShapeElementFillingKnittingElementChange(
                    this.ShapeElementDataViewModel.ShapeElementFillOptionsViewModel,
                    keyOrId.Value,
                    this.IsGks);
            }
        }

        /// <summary>
        /// The ?. operator makes the comparison null-lifted. With no element selected the
        /// expression is null &gt; 1, which is false, so the command is disabled. One size also
        /// gives false; two or more give true.
        /// </summary>
        private bool OnApplyShapeElementPropertiesInOtherSizesCommandCanExecute(object p)
        {
            return this.ShapeElementDataViewModel?.SingleShapeDataViewModel.ShapeCollectionViewModel.ShapeSizeCollection.Count > 1;
        }

        /// <summary>
        /// Only grading copies the element's properties to the other sizes, in one transaction.
        /// With a line-shape business the command does nothing.
        /// </summary>
        private void OnApplyShapeElementPropertiesInOtherSizesCommandExecute()
        {
            if (this.ShapingBusiness is IShapingGrading shapingGrading)
            {
                using var transactionUnit = new TransactionUnit(TransactionId.ShapeMarkPointsChanged);
                shapingGrading.FabricPieceBusiness.SetShapeElementPropertiesInOtherSizes(this.ShapeElementDataViewModel);
            }
        }

        /// <summary>
        /// Only the Key parts of the two Key16 values are compared. A selection equal to the stored
        /// key writes and publishes nothing, which also ends a round trip when OnFillOptionChanged
        /// pushes the stored key back into the picker.
        /// </summary>
        private void OnFillingBorderColorSelectionChanged(object sender, EventArgs<Key16> e)
        {
            if (this.ShapeElementDataViewModel.ShapeElementFillOptionsViewModel.BorderColorKey.Key != e.Argument.Key)
            {
                // The transaction closes before the message is published.
                using (var transactionUnit = new TransactionUnit(TransactionId.ShapeMarkPointsChanged))
                {
                    this.ShapeElementDataViewModel.ShapeElementFillOptionsViewModel.BorderColorKey = e.Argument;
                }

                if (!this.IsGks)
                {
                    EventAggregator.Publish(new ShapeEditorChangeInfoMessage(this.ShapeElementDataViewModel.SingleShapeDataViewModel.SingleShape), false, nameof(this.OnFillingBorderColorSelectionChanged));
                }
            }
        }

        /// <summary>
        /// Same steps as the border colour handler, applied to FillColorKey: compare the key, write
        /// it in a transaction, and publish only when grading is off.
        /// </summary>
        private void OnFillingColorSelectionChanged(object sender, EventArgs<Key16> e)
        {
            if (this.ShapeElementDataViewModel.ShapeElementFillOptionsViewModel.FillColorKey.Key != e.Argument.Key)
            {
                using (var transactionUnit = new TransactionUnit(TransactionId.ShapeMarkPointsChanged))
                {
                    this.ShapeElementDataViewModel.ShapeElementFillOptionsViewModel.FillColorKey = e.Argument;
                }

                if (!this.IsGks)
                {
                    EventAggregator.Publish(new ShapeEditorChangeInfoMessage(this.ShapeElementDataViewModel.SingleShapeDataViewModel.SingleShape), false, nameof(this.OnFillingColorSelectionChanged));
                }
            }
        }

        /// <summary>
        /// Maps each change reported by the fill options to what displays it. Plain values raise
        /// their property notification, while colour keys and border or fill elements are pushed
        /// into their pickers and selectors. Unlisted values are ignored.
        /// </summary>
        private void OnFillOptionChanged(object sender, EventArgs<ShapeElementFillOptionsRefProperties> e)
        {
            switch (e.Argument)
            {
                case ShapeElementFillOptionsRefProperties.BorderBehaviour:
                    this.OnPropertyChanged(() => this.BorderBehaviour);
                    break;

                case ShapeElementFillOptionsRefProperties.BorderColorKey:
                    this.FillingBorderColorSelection.SetSelectedKey(this.ShapeElementDataViewModel.ShapeElementFillOptionsViewModel.BorderColorKey);
                    break;

                case ShapeElementFillOptionsRefProperties.BorderElement:
                    this.BorderFillingKnittingActionSelectorViewModel.KnittingActionSelectorHelper.SetKeyOrId(this.ShapeElementDataViewModel.ShapeElementFillOptionsViewModel.BorderElement);
                    break;

                case ShapeElementFillOptionsRefProperties.BorderWidthLeft:
                    this.OnPropertyChanged(() => this.BorderWidthLeft);
                    break;

                case ShapeElementFillOptionsRefProperties.BorderWidthRight:
                    this.OnPropertyChanged(() => this.BorderWidthRight);
                    break;

                case ShapeElementFillOptionsRefProperties.BorderHeightBottom:
                    this.OnPropertyChanged(() => this.BorderHeightBottom);
                    break;

                case ShapeElementFillOptionsRefProperties.BorderHeightTop:
                    this.OnPropertyChanged(() => this.BorderHeightTop);
                    break;

                case ShapeElementFillOptionsRefProperties.FillColorKey:
                    this.FillingColorSelection.SetSelectedKey(this.ShapeElementDataViewModel.ShapeElementFillOptionsViewModel.FillColorKey);
                    break;

                // A changed fill element and a changed fill pattern element both reload the fill
                // selector, since it shows whichever of the two is set. Both may also change
                // CanEditFillEdgingType.
                case ShapeElementFillOptionsRefProperties.FillElement:
                    this.UpdateFillingKnittingElementSelector();
                    this.OnPropertyChanged(() => this.CanEditFillEdgingType);
                    break;

                case ShapeElementFillOptionsRefProperties.FillPatternElement:
                    this.UpdateFillingKnittingElementSelector();
                    this.OnPropertyChanged(() => this.CanEditFillEdgingType);
                    break;

                case ShapeElementFillOptionsRefProperties.FillReferenceStartPosition:
                    this.OnPropertyChanged(() => this.FillReferenceStartPosition);
                    break;

                case ShapeElementFillOptionsRefProperties.FillDistanceStitchesX:
                    this.OnPropertyChanged(() => this.FillDistanceStitchesX);
                    break;

                case ShapeElementFillOptionsRefProperties.FillDistanceStitchesY:
                    this.OnPropertyChanged(() => this.FillDistanceStitchesY);
                    break;

                // FillKind is read by CanEditFillEdgingType as well, so both are announced.
                case ShapeElementFillOptionsRefProperties.FillKind:
                    this.OnPropertyChanged(() => this.FillKind);
                    this.OnPropertyChanged(() => this.CanEditFillEdgingType);
                    break;

                case ShapeElementFillOptionsRefProperties.FillEdgingType:
                    this.OnPropertyChanged(() => this.FillEdgingType);
                    break;
            }
        }

        private void OnInsertPictureCommandExecute()
        {
            var dialog = new CommonOpenFileDialog();
            // The filter admits bmp, jpg, png and tif files under a translated label.
            dialog.Filters.Add(new CommonFileDialogFilter(this.Translation["Properties_Pictures"].ToString(), "*.bmp; *.jpg; *.png; *.tif"));
            var dlg = dialog;
            if (dlg.ShowDialog() == CommonFileDialogResult.Ok)
            {
                var patternProjectDataViewModel = this.ShapeElementDataViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel;
                var imageToPatternElementDialog = DependencyInjectionFactory.GetInstance<IImageToPatternElementDialog>();
                // Init receives the file as a Uri together with the project. If it returns false,
                // the import dialog is not shown and the fill stays unchanged.
                if (imageToPatternElementDialog.Init(new Uri(dlg.FileName), patternProjectDataViewModel))
                {
                    // Open Dialog
                    imageToPatternElementDialog.DoModal(Application.Current.MainWindow, true);

                    // Set import pattern element
                    if (imageToPatternElementDialog.ImportedPatternElementKey.HasValue)
                    {
                        // The fill pattern element changes only when the import produced a key,
                        // and it does so inside its own transaction.
                        using (var transactionUnit = new TransactionUnit(TransactionId.ShapeElementFillPatternElementChanged, true))
                        {
                            this.ShapeElementDataViewModel.ShapeElementFillOptionsViewModel.FillPatternElement = imageToPatternElementDialog.ImportedPatternElementKey.Value;
                        }

                        if (!this.IsGks)
                        {
                            EventAggregator.Publish(new ShapeEditorChangeInfoMessage(this.ShapeElementDataViewModel.SingleShapeDataViewModel.SingleShape), false, nameof(this.OnInsertPictureCommandExecute));
                        }
                    }
                }

                // The import dialog is cleaned up after any confirmed file choice, whether or not
                // Init succeeded or anything was imported.
                imageToPatternElementDialog.Cleanup();
            }
        }

        private static bool OnPastePatternElementCommandCanExecute(object obj)
        {
            return Clipboard.ContainsData("PatternElement");
        }

        private void OnPastePatternElementCommandExecute()
        {
            // The format is checked again because the clipboard may have changed since CanExecute
            // last ran.
            if (!Clipboard.ContainsData("PatternElement"))
            {
                return;
            }

            // The clipboard data must be a string holding the pattern element as XML. Any other
            // object type makes the paste do nothing.
            if (Clipboard.GetData("PatternElement") is string patternElementInString)
            {
                var elementInXml = YElement.Parse(patternElementInString);

                var newPatternElement = DependencyInjectionFactory.GetInstance<IPatternElementData>();
                // When Load returns false, a translated error box is shown and the fill is left
                // untouched.
                if (!newPatternElement.PatternProject.Load(elementInXml))
                {
                    PhxMessageBox.Show(this.Translation["ComponentControls_MsgBox_ErrorPastePatternElement"].ToString(), this.Translation["Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);

                    return;
                }

                var shapeCollection = this.ShapeElementDataViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel;

                // The pasted element is matched to the project by Id. An existing element is
                // reused by key instead of being added twice, and a new one becomes the fill only
                // if AddPatternElement accepts it.
                var patternElement = shapeCollection.PatternProjectDataViewModel.PatternElementCollectionViewModel.Collection.FirstOrDefault(itm => itm.Id == newPatternElement.Id);
                if (patternElement == null)
                {
                    if (shapeCollection.PatternProjectDataViewModel.PatternElementCollectionViewModel.AddPatternElement(newPatternElement))
                    {
                        this.ShapeElementDataViewModel.ShapeElementFillOptionsViewModel.FillPatternElement = newPatternElement.Key;
                    }
                }
                else
                {
                    this.ShapeElementDataViewModel.ShapeElementFillOptionsViewModel.FillPatternElement = patternElement.Key;
                }
            }
        }

        private bool OnRemovePictureCommandCanExecute(object obj)
        {
            if (this.ShapeElementDataViewModel != null)
            {
                return !this.ShapeElementDataViewModel.ShapeElementFillOptionsViewModel.FillPatternElement.IsEmpty;
            }

            return false;
        }

        private void OnRemovePictureCommandExecute()
        {
            // Assigning Guid.Empty clears the fill pattern element, which then disables this
            // command through its CanExecute.
            this.ShapeElementDataViewModel.ShapeElementFillOptionsViewModel.FillPatternElement = Guid.Empty;
        }

        private void OnShapeElementViewModelChanged(object sender, EventArgs<ShapeElementProperties> e)
        {
            // Maps the element's own change reports to property notifications. Reports not listed
            // here are ignored.
            switch (e.Argument)
            {
                case ShapeElementProperties.ShapeElementType:
                    this.OnPropertyChanged(() => this.ShapeElementType);
                    break;

                case ShapeElementProperties.StartHeightSteppingCalculation:
                    this.OnPropertyChanged(() => this.StartHeightSteppingCalculation);
                    break;

                case ShapeElementProperties.StartRowHeightFactor:
                    this.OnPropertyChanged(() => this.StartRowHeightFactor);
                    this.OnPropertyChanged(() => this.MaxStartRowHeightFactorOffset); // This is also raised because the change might have affected this property
                    break;

                case ShapeElementProperties.StartRowHeightFactorOffset:
                    this.OnPropertyChanged(() => this.StartRowHeightFactorOffset);
                    this.OnPropertyChanged(() => this.MaxStartRowHeightFactorOffset); // This is also raised because the change might have affected this property
                    break;
            }
        }

        private void SelectedShapeLineViewModelsOnSelectedItemsChanged(
            object sender,
            EventArgs<IEnumerable<ITableItemShapeLineViewModel>> e)
        {
            // All three selection handlers ignore their event arguments and re-read all three
            // selection lists.
            this.SynchronizeSelectedShapeElementWithGlobalStatus();
        }

        private void SelectedShapeLinePointViewModelsOnSelectedItemsChanged(
            object sender,
            EventArgs<IEnumerable<ITableItemShapeLineViewModel>> e)
        {
            this.SynchronizeSelectedShapeElementWithGlobalStatus();
        }

        /// <summary>
        /// Resolves the shown element in priority order: directly selected elements first, then the
        /// elements behind selected lines, then the elements behind selected line points. The
        /// result is null unless exactly one element comes out.
        /// </summary>
        private void SynchronizeSelectedShapeElementWithGlobalStatus()
        {
            var selectionService = this.globalStatus.SelectionService;

            // Direct selections win. With any element selected, the result is that element if it
            // is the only one and null otherwise, and lines and points are never consulted.
            var selectedShapeElements = selectionService.SelectedShapeElementViewModels.SelectedItems.ToList();
            if (selectedShapeElements.Any())
            {
                this.ShapeElementDataViewModel = selectedShapeElements.Count == 1 ? selectedShapeElements.FirstOrDefault() : null;
                return;
            }

            var selectedShapeLines = selectionService.SelectedShapeLineViewModels.SelectedItems.ToList();
            // Collects the distinct elements behind the selected lines. For example, three lines
            // all on element A give a set of one, so A is taken; lines on A and B give a set of
            // two, so no element comes from the lines.
            var shapeElementViewModelsForShapeLines = selectedShapeLines.Select(shapeLine => shapeLine.ShapeElementDataViewModel).ToHashSet();
            if (shapeElementViewModelsForShapeLines.Count == 1)
            {
                var shapeElementDataViewModel = selectedShapeLines[0].ShapeElementDataViewModel;
                if (true /* other version: shapeElementDataViewModel.ShapeElementType != ShapeElementType.None (ShapeElementType holds no None) */)
                {
                    selectedShapeElements.Add(shapeElementDataViewModel);
                }
            }

            // Line points are consulted only when the lines gave no element, which includes the
            // case of lines spread over several elements.
            if (!selectedShapeElements.Any())
            {
                var selectedShapeLinePoints = selectionService.SelectedShapeLinePointViewModels.SelectedItems.ToList();
                var shapeElementViewModelsForShapeLinePoints = selectedShapeLinePoints.Select(shapeLinePoint => shapeLinePoint.ShapeElementDataViewModel).ToHashSet();
                if (shapeElementViewModelsForShapeLinePoints.Count == 1)
                {
                    var shapeElementDataViewModel = selectedShapeLinePoints[0].ShapeElementDataViewModel;
                    if (true /* other version: shapeElementDataViewModel.ShapeElementType != ShapeElementType.None (ShapeElementType holds no None) */)
                    {
                        selectedShapeElements.Add(shapeElementDataViewModel);
                    }
                }
            }

            // The list holds at most one element here, so the result is either that element or
            // null.
            this.ShapeElementDataViewModel = selectedShapeElements.Count == 1 ? selectedShapeElements.FirstOrDefault() : null;
        }

        private void SelectedShapeElementViewModelsOnSelectedItemsChanged(
            object sender,
            EventArgs<IEnumerable<IShapeElementDataViewModel>> e)
        {
            this.SynchronizeSelectedShapeElementWithGlobalStatus();
        }

        /// <summary>
        /// Shows the fill knitting element in the fill selector. When that is empty, it shows the
        /// fill pattern element instead, converted to the selector's key type and passed with
        /// forceId set.
        /// </summary>
        private void UpdateFillingKnittingElementSelector()
        {
            if (this.shapeElementDataViewModel != null)
            {
                // During update in case loading preset project old stuff might be set and we also need to update id
                // and pattern element at the same time, as both properties are raised at the same time.

                var keKeyOrId = this.shapeElementDataViewModel.ShapeElementFillOptionsViewModel.FillKnittingElement;

                bool forceId = false;
                if (keKeyOrId.IsEmpty)
                {
                    // For sure the property FillPatternElement was raised
                    keKeyOrId = UnionKeyOrIdConverter.ConvertPatternElementKeyOrId(this.shapeElementDataViewModel.ShapeElementFillOptionsViewModel.FillPatternElement);
                    forceId = true;
                }

                // The same helper call serves both cases; forceId is the only thing that tells
                // them apart.
                this.FillingKnittingActionSelectorViewModel.KnittingActionSelectorHelper.SetKeyOrId(keKeyOrId, forceId);
            }
        }

        private void OnShowToolWindowHelpCommandExecute()
        {
            // Local help is prepared before the browser opens the freeform elements topic.
            var helpSystem = DependencyInjectionFactory.GetInstance<IHelpSystem>();
            helpSystem.PrepareLocalHelp();
            try
            {
                if (false /* other version: this.ShapeElementDataViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.HomeCollection (no such project kind here) */)
                {
                    ProcessStarter.StartBrowser(HelpUriBuilder.ToTopic(HelpTopicId.DesignerFreeformElementsHomecollection));
                }
                else
                {
                    ProcessStarter.StartBrowser(HelpUriBuilder.ToTopic(HelpTopicId.DesignerFreeformElements));
                }
            }
            catch (Exception)
            {
                // If anything in the try block throws, the top help topic opens instead. An
                // exception from this fallback is not caught here.
                ProcessStarter.StartBrowser(HelpUriBuilder.ToTopic(HelpTopicId.Top));
            }
        }
    }
}
