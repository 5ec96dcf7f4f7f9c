using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.ViewModels.Models.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.PendingForm;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;

namespace Phx.Components.UI.RasterViews.ViewModels.SingleShape
{
    /// <summary>
    /// The single shape of a pending form as the design view edits it (written from its callers,
    /// after the GKS views' GksSingleShapeViewModel, which does the same on view models of its
    /// own): the part models of the shape, their selection (bound to the single shape visual
    /// host), the movement shown in the status, and the shape commands that the part models call.
    /// </summary>
    public class SingleShapeViewModel : ViewModelBase
    {
        private IReadOnlyCollection<AdditionalShapeElementModel> additionalShapeElementModels = Array.Empty<AdditionalShapeElementModel>();
        private bool isInSingleShapeEditMode;
        private IReadOnlyCollection<SingleShapePartModel> selectedAdditionalShapeElementModels = Array.Empty<SingleShapePartModel>();
        private IReadOnlyCollection<SingleShapePartModel> selectedControlDimensionModels = Array.Empty<SingleShapePartModel>();
        private IReadOnlyCollection<SingleShapePartModel> selectedKnittingRangeModels = Array.Empty<SingleShapePartModel>();
        private IReadOnlyCollection<SingleShapePartModel> selectedMainLineModels = Array.Empty<SingleShapePartModel>();
        private IReadOnlyCollection<SingleShapePartModel> selectedOriginOrFreeShapeMarkModels = Array.Empty<SingleShapePartModel>();
        private IReadOnlyCollection<SingleShapePartModel> selectedShapeLinePointModels = Array.Empty<SingleShapePartModel>();
        private Point statusInfoDeltaMovementRowsColumns;

        public SingleShapeViewModel(DesignViewViewModel designViewViewModel, IPendingFormDataViewModel pendingFormDataViewModel)
        {
            DesignViewViewModel = designViewViewModel;
            PendingFormDataViewModel = pendingFormDataViewModel;
            PendingFormAnchorModel = new PendingFormAnchorModel(this,
                new Position<int>(pendingFormDataViewModel.ColumnIndexOfAnchor, pendingFormDataViewModel.RowIndexOfAnchor));
        }

        /// <summary>
        /// The commands of the selected parts, in the order of the shape's selection lists (the
        /// context menu of the shape host shows them).
        /// </summary>
        public IEnumerable<ActionRibbonCommand> ActionRibbonCommands =>
            SingleShapeViewModelCommandHelper.GetCurrentSelectedSingleShapePartModels(this).SelectMany(item => item.ActionRibbonCommands);

        public IReadOnlyCollection<AdditionalShapeElementModel> AdditionalShapeElementModels
        {
            get => additionalShapeElementModels;
            private set
            {
                additionalShapeElementModels = value;
                OnAutoPropertyChanged();
            }
        }

        public DesignViewViewModel DesignViewViewModel { get; }

        public IGlobalStatus GlobalStatus => DependencyInjectionFactory.GetInstance<IGlobalStatus>();

        /// <summary>
        /// True while the layer switcher has the shape layer in edit mode; the data template
        /// selector shows the editable shape then.
        /// </summary>
        public bool IsInSingleShapeEditMode
        {
            get => isInSingleShapeEditMode;
            set
            {
                if (isInSingleShapeEditMode == value) return;
                isInSingleShapeEditMode = value;
                OnAutoPropertyChanged();
            }
        }

        public PendingFormAnchorModel PendingFormAnchorModel { get; }

        public IPendingFormDataViewModel PendingFormDataViewModel { get; }

        public IReadOnlyCollection<SingleShapePartModel> SelectedAdditionalShapeElementModels
        {
            get => selectedAdditionalShapeElementModels;
            set { selectedAdditionalShapeElementModels = value; OnAutoPropertyChanged(); }
        }

        public IReadOnlyCollection<SingleShapePartModel> SelectedControlDimensionModels
        {
            get => selectedControlDimensionModels;
            set { selectedControlDimensionModels = value; OnAutoPropertyChanged(); }
        }

        public IReadOnlyCollection<SingleShapePartModel> SelectedKnittingRangeModels
        {
            get => selectedKnittingRangeModels;
            set { selectedKnittingRangeModels = value; OnAutoPropertyChanged(); }
        }

        public IReadOnlyCollection<SingleShapePartModel> SelectedMainLineModels
        {
            get => selectedMainLineModels;
            set { selectedMainLineModels = value; OnAutoPropertyChanged(); }
        }

        public IReadOnlyCollection<SingleShapePartModel> SelectedOriginOrFreeShapeMarkModels
        {
            get => selectedOriginOrFreeShapeMarkModels;
            set { selectedOriginOrFreeShapeMarkModels = value; OnAutoPropertyChanged(); }
        }

        public IReadOnlyCollection<SingleShapePartModel> SelectedShapeLinePointModels
        {
            get => selectedShapeLinePointModels;
            set { selectedShapeLinePointModels = value; OnAutoPropertyChanged(); }
        }

        public IShapingBase ShapingBase => DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase;

        public ISingleShapeDataViewModel SingleShapeDataViewModel => PendingFormDataViewModel.SingleShapeDataViewModel;

        /// <summary>
        /// The rows and columns the parts are being moved by (shown in the status while moving).
        /// </summary>
        public Point StatusInfoDeltaMovementRowsColumns
        {
            get => statusInfoDeltaMovementRowsColumns;
            set
            {
                if (statusInfoDeltaMovementRowsColumns == value) return;
                statusInfoDeltaMovementRowsColumns = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// The parts to update once the running transaction ends; the part models add their kinds.
        /// </summary>
        public UpdateKindAfterTransaction UpdateKindAfterTransaction { get; set; }

        public override void Cleanup()
        {
            AdditionalShapeElementModels.ToList().ForEach(item => item.Cleanup());
            AdditionalShapeElementModels = Array.Empty<AdditionalShapeElementModel>();
            base.Cleanup();
        }

        /// <summary>
        /// Clears the shared shape selection, then the local one (as the raster shape view model
        /// does).
        /// </summary>
        public void ClearSingleShapePartSelection()
        {
            GlobalStatus.SelectionService.PublishClearSelectionOfShapeObjects();
            SelectedAdditionalShapeElementModels = Array.Empty<SingleShapePartModel>();
            SelectedControlDimensionModels = Array.Empty<SingleShapePartModel>();
            SelectedKnittingRangeModels = Array.Empty<SingleShapePartModel>();
            SelectedMainLineModels = Array.Empty<SingleShapePartModel>();
            SelectedOriginOrFreeShapeMarkModels = Array.Empty<SingleShapePartModel>();
            SelectedShapeLinePointModels = Array.Empty<SingleShapePartModel>();
        }

        public void CombineShapeLines(IEnumerable<ITableItemShapeLineViewModel> selectedItems)
        {
            using (new TransactionUnit(TransactionId.CombineShapeLine))
            {
                DependencyInjectionFactory.GetInstance<IShapingLineShape>().SingleShapeBusiness.CombineShapeLines(selectedItems);
            }
        }

        /// <summary>
        /// Builds the models of the shape elements other than the body: the points of each
        /// element's main lines (left half up, right half down, each point linked to the next line
        /// of its element), elements without main lines get none; the old models are cleaned up.
        /// </summary>
        public void CreateAdditionalShapeElementModels()
        {
            AdditionalShapeElementModels.ToList().ForEach(item => item.Cleanup());

            var models = new List<AdditionalShapeElementModel>();
            foreach (var shapeElement in SingleShapeDataViewModel.ShapeElementCollection.Where(item => !item.ShapeElementType.Equals(ShapeElementType.Base)))
            {
                var mainLines = shapeElement.TableItemShapeLineCollection.Where(item => item.IsMainLine).ToList();
                var points = mainLines.Where(item => item.LineLocationForMainLine == LineLocation.LeftHalf).OrderBy(item => item.SortIndex)
                    .Concat(mainLines.Where(item => item.LineLocationForMainLine == LineLocation.RightHalf).OrderBy(item => item.SortIndex).Reverse())
                    .Select(item => new MainShapeLinePointModel(this, new MainShapeLineModel(this, item)))
                    .ToList();
                if (points.Count == 0)
                {
                    continue;
                }

                for (var index = 0; index < points.Count; index++)
                {
                    var next = points.ElementAtOrDefault(points[index].MainShapeLineModel.IsLineLocationLeftHalf ? index + 1 : index - 1);
                    points[index].NextMainShapeLineModel = next?.MainShapeLineModel;
                }

                models.Add(new AdditionalShapeElementModel(this, points, shapeElement));
            }

            AdditionalShapeElementModels = models;
        }

        /// <summary>
        /// Adds the horizontal control dimensions of a shape element: from the origin point to the
        /// first main line point, then between each point and the next line, in one transaction;
        /// a dimension that already stands (either way round) is not added again.
        /// </summary>
        internal void CreateHorizontalControlDimensionsOfShapeElement(List<MainShapeLinePointModel> mainShapeLinePoints, ITableItemGradingPointViewModel originPointViewModel)
        {
            CreateControlDimensionsOfShapeElement(mainShapeLinePoints, originPointViewModel, true);
        }

        /// <summary>
        /// As <see cref="CreateHorizontalControlDimensionsOfShapeElement"/> for the vertical
        /// dimensions (lines of any non-zero height).
        /// </summary>
        internal void CreateVerticalControlDimensionsOfShapeElement(List<MainShapeLinePointModel> mainShapeLinePoints, ITableItemGradingPointViewModel originPointViewModel)
        {
            CreateControlDimensionsOfShapeElement(mainShapeLinePoints, originPointViewModel, false);
        }

        /// <summary>
        /// Removes every control dimension between grading points of this shape's lines.
        /// </summary>
        internal void DeleteAllControlDimensionsOfThisShapeElement_Executed()
        {
            if (ShapingBase is not IShapingLineShape shapingLineShape)
            {
                return;
            }

            var gradingPointKeys = SingleShapeDataViewModel.ShapeElementCollection
                .SelectMany(item => item.TableItemShapeLineCollection)
                .Select(item => item.TableItemGradingPointViewModel.Key).ToList();
            var controlDimensions = SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableControlDimensioningViewModel.Items
                .Where(item => gradingPointKeys.Contains(item.StartGradingPointKey) && gradingPointKeys.Contains(item.EndGradingPointKey)).ToList();
            if (controlDimensions.Count == 0)
            {
                return;
            }

            ClearSingleShapePartSelection();
            using (new TransactionUnit(TransactionId.DeleteSingleShapePartsCommand))
            {
                controlDimensions.ForEach(item => shapingLineShape.ControlDimensioningBusiness.RemoveControlDimensioning(item));
            }
        }

        /// <summary>
        /// Inserts a main line after the given one (as the GKS views do), 10 stitches high, its
        /// geometry worked out for the shape's input type; it becomes the selected line and point.
        /// </summary>
        public void InsertShapeLine(ITableItemShapeLineViewModel shapeLineViewModel)
        {
            if (ShapingBase is not IShapingLineShape shapingLineShape)
            {
                return;
            }

            using (new TransactionUnit(TransactionId.InsertShapeLine))
            {
                Key16 newKey = shapingLineShape.ShapeLineBusiness.InsertMainLine(shapeLineViewModel.ShapeElementDataViewModel, shapeLineViewModel, true, shapeLineViewModel.LineLocationForMainLine);
                var newShapeLineViewModel = shapeLineViewModel.ShapeElementDataViewModel.TableItemShapeLineCollection.FirstOrDefault(item => item.Key.Equals(newKey));
                if (newShapeLineViewModel == null)
                {
                    return;
                }

                newShapeLineViewModel.LineSizeYInStitches = 10;
                shapingLineShape.ShapeLineBusiness.UpdateShapeLineGeometry(newShapeLineViewModel, shapeLineViewModel.SingleShapeDataViewModel.ShapeInputType);

                GlobalStatus.SelectionService.SelectedShapeLinePointViewModels.SelectedItems = [newShapeLineViewModel];
                GlobalStatus.SelectionService.SelectedShapeLineViewModels.SelectedItems = [newShapeLineViewModel];
            }
        }

        private void CreateControlDimensionsOfShapeElement(List<MainShapeLinePointModel> mainShapeLinePoints, ITableItemGradingPointViewModel originPointViewModel, bool isHorizontal)
        {
            if (ShapingBase is not IShapingLineShape shapingLineShape)
            {
                return;
            }

            var controlDimensions = SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableControlDimensioningViewModel.Items;
            void Add(ITableItemGradingPointViewModel start, ITableItemGradingPointViewModel end)
            {
                if (!controlDimensions.Any(item => item.IsHorizontal == isHorizontal &&
                        ((item.StartGradingPointKey.Equals(start.Key) && item.EndGradingPointKey.Equals(end.Key)) ||
                         (item.StartGradingPointKey.Equals(end.Key) && item.EndGradingPointKey.Equals(start.Key)))))
                {
                    shapingLineShape.FabricPieceBusiness.SetControlDimensioning(SingleShapeDataViewModel, start, end, isHorizontal, 0);
                }
            }

            using (new TransactionUnit(TransactionId.CreateSingleShapeControlDimensions))
            {
                var first = mainShapeLinePoints.FirstOrDefault();
                if (originPointViewModel != null && first != null &&
                    (isHorizontal ? first.TableItemShapeLineViewModel.LineSizeXInStitches > 0 : first.TableItemShapeLineViewModel.LineSizeYInStitches != 0))
                {
                    Add(originPointViewModel, first.TableItemGradingPointViewModel);
                }

                foreach (var point in mainShapeLinePoints)
                {
                    var next = point.NextMainShapeLineModel?.TableItemShapeLineViewModel;
                    if (!point.TableItemShapeLineViewModel.IsCompletionLine && next != null &&
                        (isHorizontal ? next.LineSizeXInStitches : next.LineSizeYInStitches) != 0)
                    {
                        Add(point.TableItemGradingPointViewModel, next.TableItemGradingPointViewModel);
                    }
                }
            }
        }
    }
}
