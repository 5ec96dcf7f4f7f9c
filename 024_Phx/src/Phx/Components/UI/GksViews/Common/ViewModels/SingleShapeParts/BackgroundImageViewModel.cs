/*
 * Shows one background image inside a single shape and offers ribbon commands on it. The
 * constructor looks up the bitmap in the shape collection's image pool and scales its pixel size
 * by the grading stitch density over the fabric piece's needles and rows. It also subscribes to
 * change events on the image table item, the fabric piece and its stitch density pattern. Needles
 * or Rows changes mark background images for refresh after the transaction. Cleanup must run to
 * remove these subscriptions. The commands vectorize image content under the mouse into shape
 * elements, edit the offset, load a new image, or delete the image inside a transaction.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.GksViews.Common.PopupWindows.BackgroundImageOffsetEditor;
using Phx.Components.UI.GksViews.Common.ViewModels.FabricPiece;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.BackgroundImageRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using Phx.Extensions.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts
{
    public class BackgroundImageViewModel: SingleShapePartViewModel
    {
        /// <summary>
        /// Without a single shape or a fabric piece view model, Image stays null and both sizes
        /// stay 0, but events are still attached. A pooled image that is not a BitmapSource also
        /// leaves both sizes at 0.
        /// </summary>
        public BackgroundImageViewModel(GksSingleShapeViewModel gksSingleShapeViewModel, ITableItemBackgroundImageViewModel tableItemBackgroundImageViewModel)
            : base(gksSingleShapeViewModel)
        {
            TableItemBackgroundImageViewModel = tableItemBackgroundImageViewModel;
            if (GksSingleShapeViewModel.SingleShape != null && GksSingleShapeViewModel.GksFabricPieceViewModel != null)
            {
                IImagePool imagePool = GksSingleShapeViewModel.SingleShape.ShapeCollection.ImagePool;
                Image = imagePool.GetImage(TableItemBackgroundImageViewModel.ImageKey);
                if (Image is BitmapSource imageBitmapSource)
                {
                    ImageWidth = imageBitmapSource.PixelWidth;
                    ImageHeight = imageBitmapSource.PixelHeight;
                    // Example: a 400 x 300 pixel bitmap with StitchDensityTo 10, Needles 5 and
                    // Rows 8 gives factors 2 and 1.25, so ImageWidth 800 and ImageHeight 375. In
                    // double arithmetic, Needles or Rows of 0 give an infinite or NaN size rather
                    // than an exception.
                    double needles = GksSingleShapeViewModel.GksFabricPieceViewModel.TableItemFabricPieceViewModel.StitchDensityPatternViewModel.Needles;
                    double rows = GksSingleShapeViewModel.GksFabricPieceViewModel.TableItemFabricPieceViewModel.StitchDensityPatternViewModel.Rows;
                    double stitchDensityTo = GksSingleShapeViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo;
                    var widthFactor = stitchDensityTo / needles;
                    var heightFactor = stitchDensityTo / rows;
                    ImageWidth = ImageWidth * widthFactor;
                    ImageHeight = ImageHeight * heightFactor;
                }
            }
            AttachEvents();
            // Always the NLS fixed direction, whatever the image.
            FixedDirectionType = FixedDirectionType.NlsFixedDirectionType;
        }

        public FixedDirectionType FixedDirectionType { get; }

        public ImageSource Image { get; }
        public double ImageHeight { get; }
        public double ImageWidth { get; }
        public ITableItemBackgroundImageViewModel TableItemBackgroundImageViewModel { get; }
        /// <summary>
        /// Keeps the exact stitch density instance subscribed to, so DetachEvents unsubscribes from
        /// that object even if the fabric piece later points to another one.
        /// </summary>
        private ITableItemStitchDensityViewModel attachedStitchDensity;

        private void AttachEvents()
        {
            TableItemBackgroundImageViewModel.ItemChanged += TableItemBackgroundImageViewModelOnItemChanged;
            // The fabric piece and stitch density subscriptions are made only when the fabric
            // piece table item can be reached; the image table item subscription is unconditional.
            if (GksSingleShapeViewModel?.GksFabricPieceViewModel?.TableItemFabricPieceViewModel != null)
            {
                GksSingleShapeViewModel.GksFabricPieceViewModel.TableItemFabricPieceViewModel.ItemChanged += TableItemFabricPieceViewModelOnItemChanged;
                attachedStitchDensity = GksSingleShapeViewModel.GksFabricPieceViewModel.TableItemFabricPieceViewModel.StitchDensityPatternViewModel;
                attachedStitchDensity.ItemChanged += this.OnStitchDensityPatternViewModelItemChanged;
            }
        }

        /// <summary>
        /// ImageWidth and ImageHeight are computed once from Needles and Rows, so a change to
        /// either marks background images for update after the current transaction; other
        /// properties are ignored.
        /// </summary>
        private void OnStitchDensityPatternViewModelItemChanged(object sender, EventArgs<TableItemRefStitchDensityProperties> e)
        {
            switch (e.Argument)
            {
                case TableItemRefStitchDensityProperties.Rows:
                case TableItemRefStitchDensityProperties.Needles:
                    GksSingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.BackgroundImages;
                    break;
                default:
                    break;
            }
        }

        private void TableItemFabricPieceViewModelOnItemChanged(object sender, EventArgs<TableItemRefFabricPieceProperties> e)
        {
            switch (e.Argument)
            {
                // case TableItemRefFabricPieceProperties.StitchDensityID: (other version: TableItemRefFabricPieceProperties holds no StitchDensityID)
                    // GksSingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.BackgroundImages;
                    // break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs the base cleanup first, then removes this view model's own event handlers so the
        /// table items no longer reference it.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            DetachEvents();
        }

        /// <summary>
        /// Each enumeration lazily builds new command objects, in this order: two vectorize
        /// commands, offset edit, load, delete. Null entries are yielded between these groups, so
        /// consumers receive nulls as elements of the sequence.
        /// </summary>
        protected override IEnumerable<ActionRibbonCommand> CreateActionCommands_GKS()
        {
            var createShapeElementOfColorUnderMousePositionCommand = new ActionRibbonCommand(CreateShapeElementOfColorUnderMousePosition_Executed);
            ActionRibbonCommandInitializer.InitAsCreateShapeElementOfColorUnderMousePositionCommand(createShapeElementOfColorUnderMousePositionCommand);
            yield return createShapeElementOfColorUnderMousePositionCommand;
            var createShapeElementOfAreaUnderMousePositionCommand = new ActionRibbonCommand(CreateShapeElementOfAreaUnderMousePosition_Executed);
            ActionRibbonCommandInitializer.InitAsCreateShapeElementOfAreaUnderMousePositionCommand(createShapeElementOfAreaUnderMousePositionCommand);
            yield return createShapeElementOfAreaUnderMousePositionCommand;

            yield return null;
            var editBackgroundImageOffsetCommand = new ActionRibbonCommand(EditImageOffsetCommand_Executed);
            ActionRibbonCommandInitializer.InitAsEditImageOffsetCommand(editBackgroundImageOffsetCommand);
            yield return editBackgroundImageOffsetCommand;

            yield return null;
            var loadBackgroundImageCommand = new ActionRibbonCommand(LoadNewBackgroundImageCommand_Executed);
            ActionRibbonCommandInitializer.InitAsLoadBackgroundImageCommand(loadBackgroundImageCommand);
            yield return loadBackgroundImageCommand;

            yield return null;
            var deleteBackgroundImageCommand = new ActionRibbonCommand(DeleteBackgroundImageCommand_Executed);
            ActionRibbonCommandInitializer.InitAsDeleteBackgroundImageCommand(deleteBackgroundImageCommand);
            yield return deleteBackgroundImageCommand;
        }

        /// <summary>
        /// Finds the first fabric piece whose active single shape is this shape. If there is none,
        /// or the shaping is not IShapingGrading, nothing happens.
        /// </summary>
        private void CreateShapeElementOfAreaUnderMousePosition_Executed()
        {
            Point point = GksSingleShapeViewModel.GksViewViewModelBase.DrawingToolsController.SingleShapeVisualHostPositionMouseButtonActioned;
            var gksFabricPieceViewModels = GksSingleShapeViewModel.GksViewViewModelBase.MixedItems.OfType<GksFabricPieceViewModel>();
            var gksFabricPieceViewModel = gksFabricPieceViewModels.FirstOrDefault(fabricPiece => fabricPiece.ActiveGksSingleShapeViewModel.Equals(GksSingleShapeViewModel));
            if (gksFabricPieceViewModel == null)
            {
                return;
            }
            IShapingGrading shapingGrading = ShapingBase as IShapingGrading;
            if (shapingGrading != null)
            {
                using TransactionUnit transactionUnit = new(TransactionId.DrawingBackgroundImage, true);
                // The area is a 4 x 4 square centered on the clicked point: a click at (10, 10)
                // gives a rectangle from (8, 8) to (12, 12). The transaction above ends when the
                // method returns, after the call.
                shapingGrading.FabricPieceBusiness.CreateVectorizedShapeElement(TableItemBackgroundImageViewModel, gksFabricPieceViewModel.TableItemFabricPieceViewModel, new Rect(new Point(point.X - 2, point.Y - 2), new Size(4, 4)));
            }
        }

        /// <summary>
        /// Same lookup as the area variant, but the single clicked point is passed instead of a
        /// small rectangle.
        /// </summary>
        private void CreateShapeElementOfColorUnderMousePosition_Executed()
        {
            Point point = GksSingleShapeViewModel.GksViewViewModelBase.DrawingToolsController.SingleShapeVisualHostPositionMouseButtonActioned;
            var gksFabricPieceViewModels = GksSingleShapeViewModel.GksViewViewModelBase.MixedItems.OfType<GksFabricPieceViewModel>();
            var gksFabricPieceViewModel = gksFabricPieceViewModels.FirstOrDefault(fabricPiece => fabricPiece.ActiveGksSingleShapeViewModel.Equals(GksSingleShapeViewModel));
            if (gksFabricPieceViewModel == null)
            {
                return;
            }
            IShapingGrading shapingGrading = ShapingBase as IShapingGrading;
            if (shapingGrading != null)
            {
                using TransactionUnit transactionUnit = new(TransactionId.DrawingBackgroundImage, true);
                shapingGrading.FabricPieceBusiness.CreateVectorizedShapeElement(TableItemBackgroundImageViewModel, gksFabricPieceViewModel.TableItemFabricPieceViewModel, point);
            }
        }

        /// <summary>
        /// Both removals share one ImagePool transaction: the bitmap leaves the pool by its key,
        /// and the table item leaves the background image table of the currently selected shape
        /// size.
        /// </summary>
        private void DeleteBackgroundImageCommand_Executed()
        {
            using TransactionUnit transactionUnit = new(TransactionId.ImagePool, true);
            GksSingleShapeViewModel.GksViewViewModelBase.ShapeCollection.ImagePool.RemoveImage(TableItemBackgroundImageViewModel.ImageKey);
            GksSingleShapeViewModel.GksViewViewModelBase.CurrentSelectedShapeSizeDataViewModel.TableBackgroundImageViewModel.RemoveItem(TableItemBackgroundImageViewModel);
        }

        /// <summary>
        /// Mirrors AttachEvents. The stitch density handler is removed through the stored field,
        /// not by reading the fabric piece again.
        /// </summary>
        private void DetachEvents()
        {
            TableItemBackgroundImageViewModel.ItemChanged -= TableItemBackgroundImageViewModelOnItemChanged;
            if (GksSingleShapeViewModel?.GksFabricPieceViewModel?.TableItemFabricPieceViewModel != null)
            {
                GksSingleShapeViewModel.GksFabricPieceViewModel.TableItemFabricPieceViewModel.ItemChanged -= TableItemFabricPieceViewModelOnItemChanged;
            }
            if(attachedStitchDensity != null)
            {
                attachedStitchDensity.ItemChanged -= this.OnStitchDensityPatternViewModelItemChanged;
            }
        }

        private void EditImageOffsetCommand_Executed()
        {
            // Opens the offset editor on this view model, with null as the second argument.
            BackgroundImageOffsetEditorController.Show(this, null);
        }

        private void LoadNewBackgroundImageCommand_Executed()
        {
            // Loading is handled entirely by the owning single shape view model.
            GksSingleShapeViewModel.LoadBackgroundImageCommand_Executed();
        }

        private void TableItemBackgroundImageViewModelOnItemChanged(object sender, EventArgs<TableItemRefBackgroundImageProperties> e)
        {
            switch (e.Argument)
            {
                // case TableItemRefBackgroundImageProperties.PositionX: (other version: TableItemRefBackgroundImageProperties holds no PositionX)
                    // GksSingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.BackgroundImages;
                    // break;
                default:
                    break;
            }
        }
    }
}
