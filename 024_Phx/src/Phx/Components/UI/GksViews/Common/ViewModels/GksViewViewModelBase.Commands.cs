namespace Phx.Components.UI.GksViews.Common.ViewModels
{
    using ActiproSoftware.Windows.Controls.Docking;
    using ActiproSoftware.Windows.Controls.Ribbon.Input;
    using Phx.Components.Business;
    using Phx.Components.Business.Grading;
    using Phx.Components.Data;
    using Phx.Components.UI.ApplicationService;
    using Phx.Components.UI.BasicControls;
    using Phx.Components.UI.BasicControls.ActionCommands;
    using Phx.Components.UI.BasicControls.Extensions;
    using Phx.Components.UI.BasicControls.Helpers;
    using Phx.Components.UI.BasicControls.IO.FileDialogs;
    using Phx.Components.UI.GksViews.Common.ViewModels.FabricPiece;
    using Phx.Components.UI.GksViews.Common.ViewModels.ReferenceImage;
    using Phx.Components.ViewModelFactory;
    using Phx.Components.ViewModelFactory.Option.ViewOption.Shape;
    using Phx.Components.ViewModelFactory.PatternProject;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.SingleShapeType.Elements.KnittingPoint.Yarn.StructuredYarns.SpecialYarnAreaMarking;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.SingleShapeType.Elements.KnittingPoint.Yarn.StructuredYarns.TechnicalSequence;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.WorkingRange;
    using Phx.Components.ViewModelFactory.UserCommands;
    using Phx.Components.ViewModelFactory.ViewInterface.WorkingRange;
    using Phx.Diagnostics;
    using Phx.Extensions;
    using Phx.Translation;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Resources;
    using System.Windows;
    using System.Windows.Controls;
    using Microsoft.WindowsAPICodePack.Dialogs;
    using Phx.Components.UI.BasicControls.ActionCommands;
    using Phx.Components.UI.BasicControls;
    using Phx.Components.UI.GksViews.Common.ViewModels.FabricPiece;
    using Phx.Components.UI.GksViews.Common.ViewModels.ReferenceImage;
    using ActiproSoftware.Windows.Controls.Ribbon.Input;
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using IO = System.IO;
    using UTL = Phx.Components.UI.BasicControls.Utilities;
    /// <summary>
    /// Contains the basic ViewModel of a Gks view. It should contain non-view specific features.
    /// </summary>
    public partial class GksViewViewModelBase
    {
        /// <summary>
        /// Gets the show main lines in sub colors command.
        /// </summary>
        /// <value>The show main lines in sub colors command.</value>
        public ActionRibbonCommand ShowMainLinesInSubColors
        {
            // Each toggle command is created lazily on first access and cached, so bindings always
            // get the same instance.
            get => this.showMainLineInSubColors ??= new(() => this.IsMainLinesInSubColorsVisible = !this.IsMainLinesInSubColorsVisible,
                                                         this.ShowMainLinesInSubLineColors_CanExecute, true) { Label = "Linien in Unterfarben darstellen", ImageSourceSmallKey = "ShowYarnAndSubcolors16" };
        }

        /// <summary>
        /// Gets the show mark point images command.
        /// </summary>
        /// <value>The show mark point images command.</value>
        public ActionRibbonCommand ShowMarkPointImages
        {
            get => this.showMarkPointImages ??= new(() => this.IsMarkPointImagesVisible = !this.IsMarkPointImagesVisible,
                                                     this.ShowMarkPointImages_CanExecute, true) { LabelTranslationKey = "GksView2_StatusBar_ShowMarkPointSymbols", ImageSourceSmallKey = "KnittingElement16", ImageSourceLargeKey = "KnittingElement32" };
        }

        /// <summary>
        /// Gets the show mixed item border command.
        /// </summary>
        /// <value>The show mixed item border command.</value>
        public ActionRibbonCommand ShowMixedItemBorderCommand
        {
            get => this.showMixedItemBorderCommand ??= new(() => this.IsMixedItemBorderAlwaysVisible = !this.IsMixedItemBorderAlwaysVisible,
                                                            this.ShowMixedItemBorderCommand_CanExecute, true) { LabelTranslationKey = "ShowFabricPieceBorder_ScreenTipLabel" };
        }

        /// <summary>
        /// Gets the show picture mode command.
        /// </summary>
        /// <value>The show picture mode command.</value>
        public ActionRibbonCommand ShowPictureModeCommand
        {
            get => this.showPictureModeCommand ??= new(this.ShowPictureModeCommand_Executed,
                                                       this.ShowPictureMode_CanExecute, true) { ImageSourceSmallKey = "ImageMode16", ScreenTipHeaderTranslationKey = "Phx_Components_UI_Views_ShapeGradingView_PictureMode" };
        }

        /// <summary>
        /// Gets the show raster view command.
        /// </summary>
        public ActionRibbonCommand ShowRasterViewCommand
        {
            get
            {
                // The command is created once and its ribbon appearance is applied by the shared
                // initializer instead of inline properties.
                if (this.showRasterViewCommand == null)
                {
                    this.showRasterViewCommand = new(this.ShowRasterViewCommand_Executed);
                    ActionRibbonCommandInitializer.InitAsShowRasterViewCommand(this.showRasterViewCommand);
                }

                return this.showRasterViewCommand;
            }
        }

        /// <summary>
        /// Gets the show shape line editor command.
        /// </summary>
        /// <value>The show shape line editor command.</value>
        public ActionRibbonCommand ShowShapeLineEditorCommand
        {
            get
            {
                if (this.showShapeLineEditorCommand == null)
                {
                    this.showShapeLineEditorCommand = new(this.ShowShapeLineEditorCommand_Executed);
                    ActionRibbonCommandInitializer.InitAsShowShapeLineEditorCommand(this.showShapeLineEditorCommand);
                }
                return this.showShapeLineEditorCommand;
            }
        }

        /// <summary>
        /// Gets the show stepping info command.
        /// </summary>
        /// <value>The show stepping info command.</value>
        public ActionRibbonCommand ShowSteppingInfoCommand
        {
            // Checked state comes from CanShowKnitSpecifications, which mirrors
            // IsSteppingInfoVisible.
            get => this.showSteppingInfoCommand ??= new(() => this.IsSteppingInfoVisible = !this.IsSteppingInfoVisible,
                this.CanShowKnitSpecifications, true) { ImageSourceSmallKey = "SpecialShapeView16", ScreenTipHeaderTranslationKey = "ShowKnitSpecShapeView" };
        }

        /// <summary>
        /// Gets the show stitch raster command.
        /// </summary>
        /// <value>The show stitch raster command.</value>
        public ActionRibbonCommand ShowStitchRasterCommand
        {
            get => this.showStitchRasterCommand ??= new(this.IsStitchRasterVisible_Executed,
                this.IsStichRasterVisible_CanExecute, true) { ImageSourceSmallKey = "TransparentAttribute16", ScreenTipHeaderTranslationKey = "ShapeGradingYarnView_ShowStitchDensity" };
        }

        /// <summary>
        /// Gets the show symmetry axis command.
        /// </summary>
        /// <value>The show symmetry axis command.</value>
        public ActionRibbonCommand ShowSymmetryAxisCommand
        {
            get => this.showSymmetryAxisCommand ??= new(() => this.IsSymmetryAxisVisible = !this.IsSymmetryAxisVisible,
                                                         this.ShowSymmetryAxisCommand_CanExecute, true) { ImageSourceSmallKey = "ShowSymmetryAxis16", LabelTranslationKey = "ShowSymmyetryAxis_ScreenTipLabel" };
        }
        /// <summary>
        /// Gets the show tool tip command.
        /// </summary>
        /// <value>The show tool tip command.</value>
        public ActionRibbonCommand ShowToolTipCommand
        {
            get
            {
                if (this.showToolTipCommand == null)
                {
                    // Unlike the raster and shape line editor commands, this one passes a
                    // CanExecute handler before the initializer sets its appearance.
                    this.showToolTipCommand = new(this.ShowToolTipCommand_Executed, this.ShowToolTipCommand_CanExecute, true);
                    ActionRibbonCommandInitializer.InitAsShowTooltipCommand(this.showToolTipCommand);
                }

                return this.showToolTipCommand;
            }
        }

        /// <summary>
        /// Gets the show yarn color command.
        /// </summary>
        /// <value>The show yarn color command.</value>
        public ActionRibbonCommand ShowYarnColorCommand
        {
            // This command sets the mode to YarnColor rather than toggling it, so pressing it
            // again leaves the mode unchanged.
            get => this.showYarnColorCommand ??= new(() => ShapeViewOptionViewModel.KnittingRangeShowMode = KnittingRangeShowMode.YarnColorsVisible,
                this.CanShowYarnColor, true) { ImageSourceSmall = Phx.ImageLibrary.LoadDrawingBrush("YarnColor16", false).CreateBitmap(16, 16, true), ScreenTipHeaderTranslationKey = "ShapeGradingYarnView_ShowYarnColor" };
        }

        /// <summary>
        /// Gets the view in stitch unit.
        /// </summary>
        /// <value>The view in stitch unit.</value>
        public ActionRibbonCommand ViewInStitchUnit
        {
            get => this.viewInStitchUnit ??= new(() => this.IsViewInStitchUnit = !this.IsViewInStitchUnit,
                                                  this.IsViewInStitchUnit_CanExecute, true) { Label = "Maschendarstellung", ImageSourceSmallKey = "StitchTableHeader16" };
        }

        /// <summary>
        /// Loads the image file dialog.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns><c>true</c> if a supported image file was chosen; otherwise, <c>false</c>.</returns>
        internal bool LoadImageFileDialog(out string fileName)
        {
            // The out value is empty on every false return, so callers must check the result
            // before using fileName.
            fileName = string.Empty;
            var commonOpenFileDialog = new CommonOpenFileDialog
            {
                EnsureFileExists = true,
                EnsurePathExists = true,
                EnsureValidNames = true,
                Multiselect = false,
            };
            commonOpenFileDialog.Filters.Add(new(TranslationManager.Translation["SingleShapeTypeViewModel_Pictures"].ToString(), ".bmp, .png, .jpg"));
            // Both the default and initial directory start at the last directory recorded by
            // InterProcessData.
            commonOpenFileDialog.DefaultDirectory = InterProcessData.GetLastDirectory();
            commonOpenFileDialog.InitialDirectory = InterProcessData.GetLastDirectory();
            // Only Cancel is treated as abort; any other dialog result falls through to the
            // extension check below.
            if (commonOpenFileDialog.ShowDialog(Application.Current.MainWindow) == CommonFileDialogResult.Cancel)
            {
                return false;
            }

            // The name is lowercased first so that ".PNG" or ".Jpg" match the lowercase extensions
            // in the filter string.
            var ext = Path.GetExtension(commonOpenFileDialog.FileName.ToLower());

            // The extension check runs against the filter string, so a chosen file whose extension
            // is missing or not in that list yields false even though the dialog returned a name.
            if (string.IsNullOrEmpty(ext) || !".bmp, .png, .jpg".Contains(ext))
            {
                return false;
            }

            fileName = commonOpenFileDialog.FileName;
            return true;
        }

        /// <summary>
        /// Adds the grading points to group drawing tool command_ can execute.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns><c>true</c> if the selected grading points can be added to the selected group; otherwise, <c>false</c>.</returns>
        private bool AddGradingPointsToGroupDrawingToolCommand_CanExecute(object obj)
        {
            // Only grading points that are not yet grouped count; points already in a group
            // neither enable the command nor get added.
            var gradingPoints = this.GetSelectedGradingPointViewModels().Where(m => !m.IsGrouped).ToList();
            var groups = GlobalStatusSelectionService.SelectedGradingPointsGroupsViewModels.SelectedItems.Where(m => m != null).ToList();
            
            // Exactly one target group must be selected; none or several disable the command.
            if (groups.Count != 1)
            {
                return false;
            }
            
            var shapeElements = this.GetSelectedShapeElementViewModels().ToList();
            // At least one shape element or ungrouped grading point must be selected, in any mix.
            if (shapeElements.Count + gradingPoints.Count < 1)
            {
                return false;
            }

            if (this.ShapingGrading == null)
            {
                return false;
            }

            // The final decision is left to the grouping business once the selection checks pass.
            return this.ShapingGrading.GradingPointGroupingBusiness.CanAddGradingPointsToGroup(groups.First(), gradingPoints, shapeElements);
        }

        /// <summary>
        /// Adds the grading points to group drawing tool command_ executed.
        /// </summary>
        private void AddGradingPointsToGroupDrawingToolCommand_Executed()
        {
            // Executed repeats the CanExecute selection checks, so it also returns without effect
            // when called directly with an invalid selection.
            var gradingPoints = this.GetSelectedGradingPointViewModels().Where(m => !m.IsGrouped).ToList();
            var groups = GlobalStatusSelectionService.SelectedGradingPointsGroupsViewModels.SelectedItems.Where(m => m != null).ToList();
            if (groups.Count != 1)
            {
                return;
            }

            var shapeElements = this.GetSelectedShapeElementViewModels().ToList();
            if (shapeElements.Count + gradingPoints.Count < 1)
            {
                return;
            }

            // The grouping change runs inside a transaction unit under the
            // CreateVectorizedMixedItemFabricPiece id.
            using (new TransactionUnit(TransactionId.CreateVectorizedMixedItemFabricPiece))
            {
                // With no ShapingGrading the transaction unit is still opened but nothing is
                // added.
                this.ShapingGrading?.GradingPointGroupingBusiness.AddGradingPointsToGroup(groups.First(), gradingPoints, shapeElements);
            }
        }

        /// <summary>
        /// Determines whether [can hide knitting range] [the specified parameter].
        /// </summary>
        /// <param name="o">The object.</param>
        /// <returns>
        ///   <c>true</c> if [can hide knitting range] [the specified parameter]; otherwise, <c>false</c>.
        /// </returns>
        private bool CanHideKnittingRange(object o)
        {
            // Check-state handlers like this one always return true; their real job is to set the
            // ribbon toggle's checked state from the current option and mark the parameter
            // handled.
            if (o is ICheckableCommandParameter parameter)
            {
                // The hide toggle shows as checked only while the knitting range show mode is
                // Hide.
                parameter.IsChecked = ShapeViewOptionViewModel.KnittingRangeShowMode == KnittingRangeShowMode.Hide;
                parameter.Handled = true;
            }

            return true;
        }

        /// <summary>
        /// Determines whether show all sizes can execute.
        /// </summary>
        /// <param name="o">The object.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can show all sizes] the specified parameter; otherwise, <c>false</c>.
        /// </returns>
        private bool CanShowAllSizes(object o)
        {
            if (o is ICheckableCommandParameter param)
            {
                param.IsChecked = this.IsAllSizesVisible;
                param.Handled = true;
            }

            return true;
        }

        /// <summary>
        /// Determines whether [can show control dimensionings] [the specified parameter].
        /// </summary>
        /// <param name="o">The object.</param>
        /// <returns>
        ///   <c>true</c> if [can show control dimensionings] [the specified parameter]; otherwise, <c>false</c>.
        /// </returns>
        private bool CanShowControlDimensionings(object o)
        {
            if (o is ICheckableCommandParameter parameter)
            {
                parameter.IsChecked = this.IsControlDimensionVisible;
                parameter.Handled = true;
            }

            return true;
        }

        /// <summary>
        /// Determines whether [can show dimensioning correction values] [the specified parameter].
        /// </summary>
        /// <param name="o">The object.</param>
        /// <returns>
        ///   <c>true</c> if [can show dimensioning correction values] [the specified parameter]; otherwise, <c>false</c>.
        /// </returns>
        private bool CanShowDimensioningCorrectionValues(object o)
        {
            if (o is ICheckableCommandParameter parameter)
            {
                parameter.IsChecked = this.IsGradingDimensionCorrectionValueVisible;
                parameter.Handled = true;
            }

            return true;
        }

        /// <summary>
        /// Determines whether [can show dimensioning masters] [the specified parameter].
        /// </summary>
        /// <param name="o">The object.</param>
        /// <returns>
        ///   <c>true</c> if [can show dimensioning masters] [the specified parameter]; otherwise, <c>false</c>.
        /// </returns>
        private bool CanShowDimensioningMasterSlave(object o)
        {
            if (o is ICheckableCommandParameter parameter)
            {
                parameter.IsChecked = this.IsGradingDimensionMastersVisible;
                parameter.Handled = true;
            }

            return true;
        }

        /// <summary>
        /// Determines whether [can show dimensioning values] [the specified parameter].
        /// </summary>
        /// <param name="o">The object.</param>
        /// <returns>
        ///   <c>true</c> if [can show dimensioning values] [the specified parameter]; otherwise, <c>false</c>.
        /// </returns>
        private bool CanShowDimensioningValues(object o)
        {
            if (o is ICheckableCommandParameter parameter)
            {
                parameter.IsChecked = this.IsGradingDimensionVisible;
                parameter.Handled = true;
            }

            return true;
        }

        /// <summary>
        /// Determines whether [can show knit specifications] [the specified parameter].
        /// </summary>
        /// <param name="o">The object.</param>
        /// <returns>
        ///   <c>true</c> if [can show knit specifications] [the specified parameter]; otherwise, <c>false</c>.
        /// </returns>
        private bool CanShowKnitSpecifications(object o)
        {
            if (o is ICheckableCommandParameter parameter)
            {
                parameter.IsChecked = this.IsSteppingInfoVisible;
                parameter.Handled = true;
            }

            return true;
        }

        /// <summary>
        /// Determines whether [can show yarn color] [the specified parameter].
        /// </summary>
        /// <param name="o">The object.</param>
        /// <returns>
        ///   <c>true</c> if [can show yarn color] [the specified parameter]; otherwise, <c>false</c>.
        /// </returns>
        private bool CanShowYarnColor(object o)
        {
            if (o is ICheckableCommandParameter parameter)
            {
                // The yarn color toggle shows as checked only while the knitting range show mode
                // is YarnColor.
                parameter.IsChecked = this.ShapeViewOptionViewModel.KnittingRangeShowMode.Equals(KnittingRangeShowMode.YarnColorsVisible);
                parameter.Handled = true;
            }

            return true;
        }

        /// <summary>
        /// Clears the debug output command_ executed.
        /// </summary>
        private void ClearDebugOutputCommand_Executed()
        {
            this.DebugOutput = string.Empty;
            // Besides the view's own output, the debug text of every fabric piece in MixedItems is
            // cleared too.
            foreach (var fabricPiece in this.MixedItems.OfType<GksFabricPieceViewModel>())
            {
                fabricPiece.DebugOutput = string.Empty;
            }
        }

        /// <summary>
        /// Createses the vectorized fabric piece command_ can execute.
        /// </summary>
        /// <param name="referenceImageViewModel">The reference image view model.</param>
        /// <returns><c>true</c> if the reference image is set and not rotated; otherwise, <c>false</c>.</returns>
        private bool CreateVectorizedFabricPieceCommand_CanExecute(ReferenceImageViewModel referenceImageViewModel)
        {
            // Vectorizing is offered only for an image whose angle is zero within 0.01; an image
            // rotated by even 0.02 disables the command.
            return referenceImageViewModel != null && Math.Abs(referenceImageViewModel.NegatedAngle) < 0.01;
        }

        /// <summary>
        /// Createses the vectorized fabric piece command_ executed.
        /// </summary>
        /// <param name="imageViewModel">The image view model.</param>
        private void CreateVectorizedFabricPieceCommand_Executed(ReferenceImageViewModel imageViewModel)
        {
            if (imageViewModel == null)
            {
                return;
            }
            // If the fabric piece business does not support grading, the command does nothing and
            // opens no transaction.
            if (this.ShapingBusiness.FabricPieceBusiness is not IFabricPieceBusinessForGrading fabricPieceBusinessForGrading)
            {
                return;
            }


            // The creation runs inside one transaction unit, so the new fabric piece forms a
            // single transaction.
            using (new TransactionUnit(TransactionId.CreateVectorizedMixedItemFabricPiece))
            {
                // The piece is named after the image title without its extension; a title such as
                // "front.png" gives "front".
                fabricPieceBusinessForGrading.CreateVectorizedFabricPiece(
                    imageViewModel.TableItemBackgroundImageViewModel,
                    this.ShapeCollectionViewModel,
                    Path.GetFileNameWithoutExtension(imageViewModel.Title));
            }
        }

        /// <summary>
        /// Createses the vectorized mirrored fabric piece command_ can execute.
        /// </summary>
        /// <param name="referenceImageViewModel">The reference image view model.</param>
        /// <returns><c>true</c> if the reference image is set and not rotated; otherwise, <c>false</c>.</returns>
        private bool CreateVectorizedMirroredFabricPieceCommand_CanExecute(ReferenceImageViewModel referenceImageViewModel)
        {
            // Same rule as the non-mirrored variant: the image must be set and unrotated within
            // 0.01.
            return referenceImageViewModel != null && Math.Abs(referenceImageViewModel.NegatedAngle) < 0.01;
        }

        /// <summary>
        /// Createses the vectorized mirrored fabric piece command_ executed.
        /// </summary>
        /// <param name="imageViewModel">The image view model.</param>
        private void CreateVectorizedMirroredFabricPieceCommand_Executed(ReferenceImageViewModel imageViewModel)
        {
            if (imageViewModel == null)
            {
                return;
            }
            if (this.ShapingBusiness.FabricPieceBusiness is not IFabricPieceBusinessForGrading fabricPieceBusinessForGrading)
            {
                return;
            }

            using (new TransactionUnit(TransactionId.CreateVectorizedMixedItemFabricPiece))
            {
                fabricPieceBusinessForGrading.CreateVectorizedMirroredFabricPiece(
                    imageViewModel.TableItemBackgroundImageViewModel,
                    this.ShapeCollectionViewModel,
                    Path.GetFileNameWithoutExtension(imageViewModel.Title));
            }
        }

        /// <summary>
        /// Deletes the fabric piece command_ executed.
        /// </summary>
        private void DeleteFabricPieceCommand_Executed()
        {
            // All selected pieces are deleted under one transaction unit, so the whole deletion
            // forms a single transaction.
            using (new TransactionUnit(TransactionId.DeleteMixedItemFabricPiece))
            {
                var viewManager = DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService;
                // ToList takes a snapshot of the selected pieces first, because removing pieces
                // while iterating MixedItems directly could alter the sequence being enumerated.
                foreach (var fp in this.MixedItems.OfType<GksFabricPieceViewModel>().Where(m => m.IsSelected).ToList())
                {
                    // Views showing the piece's single shape are closed before the piece itself is
                    // removed.
                    viewManager.CloseAllActiveViews(fp.ActiveGksSingleShapeViewModel.SingleShape);
                    this.ShapingBusiness.FabricPieceBusiness.RemoveFabricPiece(fp.TableItemFabricPieceViewModel);
                }

                // The selection is cleared once after all removals, still inside the same
                // transaction.
                GlobalStatusSelectionService.PublishClearSelectionOfShapeObjects();
            }
        }
    }
}
