/*
 * Collects the shape-part view models related to a selected mark, line, point, knitting range or
 * grading dimension, loads the saved zoom and scroll offset, rebuilds reference images and
 * refreshes stepping info when linked data changes. The helper overloads that take a shape list
 * build lazy LINQ queries over the given single shapes and add the grading points found by
 * GetDependencyGradingPoints. The grading-dimension overload searches every fabric piece in
 * MixedItems for dimensions that share a measurement or formula. The private change handlers walk
 * each fabric piece in MixedItems and refresh only its active single shape.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using GongSolutions.Wpf.DragDrop;
using Phx.Components.Business;
using Phx.Components.ColorProvider;
using Phx.Components.Data;
using Phx.Components.Data.GraphicalSimulation;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Infrastructure.WPF.MarkupExtensions;
using Phx.Components.UI.BasicControls;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.IntegratedModalDialog;
using Phx.Components.UI.BasicControls.ResourceBrowser;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.ViewModels.FabricPiece;
using Phx.Components.UI.GksViews.Common.ViewModels.FormulaBase;
using Phx.Components.UI.GksViews.Common.ViewModels.Options;
using Phx.Components.UI.GksViews.Common.ViewModels.ReferenceImage;
using Phx.Components.UI.GksViews.Common.ViewModels.Services;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.UI.GksViews.Common.ViewModels.ToolBar;
using Phx.Components.UI.GksViews.Interface;
using Phx.Components.UI.GksViews.Views;
using Phx.Components.UI.GksViews.Views.ViewSettings;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.Measurements;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Formula;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Measurement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.Tables;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;

namespace Phx.Components.UI.GksViews.Common.ViewModels
{
    public abstract partial class GksViewViewModelBase : ViewModelBase, IEventAggregatorConsumer<GksTemplateChangeMessage>, 
        IEventAggregatorConsumer<TransactionChangedMessage>, IFocuslessKeyboardEventReceiver, 
        IHotkeyConfigurationGksViewViewModel, IHotKeyMouseOverClient
    {
        /// <summary>空き領域にデータで追加した線を見つける</summary>
        protected abstract IEnumerable<SingleShapePartViewModel> FindRelatedViewModels(FreeShapeMarkViewModel freeShapeMarkViewModel);

        /// <summary>
        /// Derived classes choose which single shapes to search, typically by passing them to the
        /// matching protected helper overload below.
        /// </summary>
        protected abstract IEnumerable<SingleShapePartViewModel> FindRelatedViewModels(MainShapeLineViewModel mainShapeLineViewModel);

        protected abstract IEnumerable<SingleShapePartViewModel> FindRelatedViewModels(MainShapeLinePointViewModel mainShapeLinePointViewModel);

        /// <summary>選択線と空き領域にデータで追加した線を見つける</summary>
        protected IEnumerable<SingleShapePartViewModel> FindRelatedViewModels(
            FreeShapeMarkViewModel freeShapeMarkViewModel, IList<GksSingleShapeViewModel> gksSingleShapeViewModels)
        {
            // A dimension counts as related when either end uses the mark's table grading point.
            // Each dimension is tested once, so one whose start and end both match still appears
            // once.
            var gradingDimensionViewModels = gksSingleShapeViewModels.SelectMany(m => m.GradingDimensionViewModels)
                .Where(m => m.StartGradingPoint.TableItemGradingPointViewModel.Equals(freeShapeMarkViewModel.TableItemGradingPointViewModel) || 
                            m.EndGradingPoint.TableItemGradingPointViewModel.Equals(freeShapeMarkViewModel.TableItemGradingPointViewModel));
            // Control dimensions get the same start-or-end test, over the same list of shapes as
            // grading dimensions.
            var controlDimensionViewModels = gksSingleShapeViewModels.SelectMany(m => m.ControlDimensionViewModels)
                .Where(m => m.StartGradingPoint.TableItemGradingPointViewModel.Equals(freeShapeMarkViewModel.TableItemGradingPointViewModel) ||
                            m.EndGradingPoint.TableItemGradingPointViewModel.Equals(freeShapeMarkViewModel.TableItemGradingPointViewModel));
            // Concat<SingleShapePartViewModel> widens both sequences to the common base type so
            // that they can be joined into one.
            var interconnectingDimensionViewModels = gradingDimensionViewModels.Concat<SingleShapePartViewModel>(controlDimensionViewModels);
            var gksGradingPointViewModels = GetGradingPointViewModelsOfSingleShapes(gksSingleShapeViewModels);
            // Nothing runs until the caller enumerates the result, so the shape list must still be
            // current at that point.
            return interconnectingDimensionViewModels
                .Concat(GetDependencyGradingPoints(freeShapeMarkViewModel, gksGradingPointViewModels));
        }

        /// <summary>選択線を見つける（線の始点と終点）</summary>
        protected IEnumerable<SingleShapePartViewModel> FindRelatedViewModels(MainShapeLineViewModel mainShapeLineViewModel, 
            IList<GksSingleShapeViewModel> gksSingleShapeViewModels)
        {
            // Points from every shape element in every given shape are kept when their
            // TableItemShapeLineKey equals the line's key. This yields the points stored under
            // that line.
            var mainShapeLinePointViewModels = gksSingleShapeViewModels
                .SelectMany(m => m.MainShapeLinePointViewModelsOfAllShapeElements)
                .Where(m => m.TableItemShapeLineKey.Equals(mainShapeLineViewModel.TableItemShapeLineKey));
            return mainShapeLinePointViewModels;
        }

        protected virtual IEnumerable<SingleShapePartViewModel> FindRelatedViewModels(KnittingRangePlacementViewModel knittingRangeViewModel)
        {
            // The `as` cast yields null when the assigned grading point is missing or is not a
            // SingleShapePartViewModel, so the single element can be null.
            yield return knittingRangeViewModel.AssignedGradingPoint as SingleShapePartViewModel;
        }


        protected IEnumerable<SingleShapePartViewModel> FindRelatedViewModels(MainShapeLinePointViewModel mainShapeLinePointViewModel,
            IList<GksSingleShapeViewModel> gksSingleShapeViewModels)
        {
            // Only shapes that contain the point are searched, so parts with equal keys in
            // unrelated shapes are left out. ToList evaluates this filter once for the three
            // queries that follow.
            var gksSingleShapeViewModels1 = gksSingleShapeViewModels
                .Where(m => m.MainShapeLinePointViewModelsOfAllShapeElements.Contains(mainShapeLinePointViewModel)).ToList();
            var mainShapeLineViewModels = gksSingleShapeViewModels1
                .SelectMany(m => m.MainShapeLineViewModelsOfAllShapeElements);
            var gradingDimensionViewModels = gksSingleShapeViewModels1
                .SelectMany(m => m.GradingDimensionViewModels);
            // The result combines the lines that share the point's line key with the grading
            // dimensions that start or end at the point's grading point. Control dimensions are
            // not included here, unlike the free-mark overload.
            var interconnectingDimensionViewModels = mainShapeLineViewModels
                .Where(m => m.TableItemShapeLineKey.Equals(mainShapeLinePointViewModel.TableItemShapeLineKey))
                .Concat<SingleShapePartViewModel>(gradingDimensionViewModels
                                                  .Where(m => m.StartGradingPoint.TableItemGradingPointViewModel.Equals(mainShapeLinePointViewModel.TableItemGradingPointViewModel) ||
                                                              m.EndGradingPoint.TableItemGradingPointViewModel.Equals(mainShapeLinePointViewModel.TableItemGradingPointViewModel)));
            // Dependency grading points are likewise drawn only from the shapes that contain the
            // point.
            var gksGradingPointViewModels = GetGradingPointViewModelsOfSingleShapes(gksSingleShapeViewModels1);
            return interconnectingDimensionViewModels
                .Concat(GetDependencyGradingPoints(mainShapeLinePointViewModel, gksGradingPointViewModels));
        }

        /// <summary>
        /// This is an iterator, so each step runs only as the caller enumerates it, and the end
        /// points are produced before the dimension table is read.
        /// </summary>
        protected virtual IEnumerable<SingleShapePartViewModel> FindRelatedViewModels(GradingDimensionViewModel gradingDimensionViewModel)
        {
            // An end point is yielded only if it is a GksGradingPointViewModel; other point types
            // are skipped without error.
            if (gradingDimensionViewModel.StartGradingPoint is GksGradingPointViewModel startGradingPoint)
            {
                yield return startGradingPoint;
            }

            if (gradingDimensionViewModel.EndGradingPoint is GksGradingPointViewModel endGradingPoint)
            {
                yield return endGradingPoint;
            }

            // Candidates come from every single shape of every fabric piece in MixedItems, not
            // only from active shapes.
            var gradingDimensionViewModels = MixedItems.OfType<GksFabricPieceViewModel>()
                .SelectMany(m => m.GksSingleShapeViewModels).SelectMany(m => m.GradingDimensionViewModels);

            var concreteDimensioningViewModel = gradingDimensionViewModel.ConcreteDimensioningViewModel;
            ITableItemDimensioningViewModel tableItemDimensioningViewModel = 
                concreteDimensioningViewModel.TableItemDimensioningViewModel;
            ITableDimensioningViewModel tableDimensioningViewModel =
                tableItemDimensioningViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableDimensioningViewModel;
            List<IConcreteDimensioningViewModel> allConcreteDimensionsInCurrentMeasurement;
            // The table item is tied either to a measurement or to a formula, and the flag picks
            // which link to match. Table items with a null link of that kind are filtered out
            // before Equals is called.
            if (tableItemDimensioningViewModel.IsDependentOnMeasurement)
            {
                var measurementOrFormulaBaseViewModel = tableItemDimensioningViewModel.MeasurementViewModel;
                allConcreteDimensionsInCurrentMeasurement = tableDimensioningViewModel.Items
                    .Where(m => m.MeasurementViewModel != null && m.MeasurementViewModel.Equals(measurementOrFormulaBaseViewModel))
                    .SelectMany(m => m.ConcreteDimensioningCollection)
                    .ToList();
            }
            else // FormulaOrOffset
            {
                // The formula branch mirrors the measurement branch, grouping table items that
                // share the same FormulaViewModel.
                var measurementOrFormulaBaseViewModel = tableItemDimensioningViewModel.FormulaViewModel;
                allConcreteDimensionsInCurrentMeasurement = tableDimensioningViewModel.Items
                    .Where(m => m.FormulaViewModel != null && m.FormulaViewModel.Equals(measurementOrFormulaBaseViewModel))
                    .SelectMany(m => m.ConcreteDimensioningCollection)
                    .ToList();
            }
            // A grading dimension is yielded when its concrete dimensioning belongs to any table
            // item in the same group. For example, if two table items share one measurement and
            // have three concrete dimensionings in all, every drawn dimension that uses one of
            // those three is yielded.
            var sameCurrentMeasurementStartCoordinate = gradingDimensionViewModels
                .Where(m => allConcreteDimensionsInCurrentMeasurement.Contains(m.ConcreteDimensioningViewModel));
            foreach (var ssPartVm in sameCurrentMeasurementStartCoordinate)
            {
                yield return ssPartVm;
            }
        }

        /// <summary>編集の設定をロードする。</summary>
        protected virtual void LoadLastOptions()
        {
        }

        /// <summary>表示の設定をロードする。</summary>
        protected virtual void LoadLastShapeDataSettings()
        {
            if (RecentGradingViewSettings != null)
            {
                // Settings are stored per shape collection, keyed by its file path. If the
                // dictionary has no entry for this path, Zoom and the scroll offset are left
                // unchanged.
                if (RecentGradingViewSettings.TryGetValue(ShapeCollection.MetaData.FilePath, out var gradingViewSettings))
                {
                    {
                        {
                            Zoom = gradingViewSettings.Zoom;

                            // This sets only the initial offset for the scroll viewer rather than
                            // scrolling it directly.
                            ScrollViewerInitialOffset = gradingViewSettings.ScrollViewerOffset;
                        }
                    }

                    return;
                }
            }
            else
            {
                // With no stored dictionary there is nothing to restore. An empty one is created
                // so that RecentGradingViewSettings is non-null after this call.
                RecentGradingViewSettings = new Dictionary<string, GradingViewSettings>();
            }
        }

        protected virtual void OnTransactionClosed(object sender, EventArgs<TransactionId> e)
        {
        }

        /// <summary>编辑的设置被记录。</summary>
        protected virtual void SaveLastOptions()
        {
        }

        /// <summary>显示的设置被记录。</summary>
        protected virtual void SaveLastShapeDataSettings()
        {
        }

        /// <summary>
        /// Stale reference images are removed before the early returns, so they disappear even when
        /// no shape collection or shape size exists.
        /// </summary>
        protected void UpdateReferenceImages()
        {
            // The ToList snapshot lets items be removed from MixedItems inside the loop without
            // enumerating the collection being changed. Cleanup runs on each item before it is
            // removed.
            foreach (var referenceImageViewModel in MixedItems.OfType<ReferenceImageViewModel>().ToList())
            {
                referenceImageViewModel.Cleanup();
                MixedItems.Remove(referenceImageViewModel);
            }

            if (ShapeCollectionViewModel == null)
            {
                return;
            }

            // Reference images come from the current shape size, so without any shape sizes there
            // is nothing to add.
            if (!ShapeCollectionViewModel.ShapeSizeCollection.Any())
            {
                return;
            }

            var imagePool = ShapeCollection.ImagePool;
            // Only background-image entries whose SingleShapeKey equals Key16.Empty are shown
            // here.
            foreach (var tableItemBackgroundImage in CurrentSelectedShapeSizeDataViewModel.TableBackgroundImageViewModel.Items.Where(m => m.SingleShapeKey.Equals(Key16.Empty)))
            {
                // Entries whose image key does not resolve in the image pool are skipped.
                var viewModel = imagePool.GetImage(tableItemBackgroundImage.ImageKey);
                if (viewModel != null)
                {
                    var name = imagePool.GetName(tableItemBackgroundImage.ImageKey);
                    // A null or empty pool name falls back to "Image" as the label.
                    if (string.IsNullOrEmpty(name))
                    {
                        name = "Image";
                    }

                    MixedItems.Add(new ReferenceImageViewModel(tableItemBackgroundImage, viewModel, this, name));
                }
            }
        }
        
        /// <summary>
        /// Any property change on a knitting range item triggers the refresh; the property name is
        /// not checked.
        /// </summary>
        private void AnyKnittingRangeItemChanged(object sender, PropertyChangedEventArgs e)
        {
            foreach (var fabricPieceViewModel in MixedItems.OfType<GksFabricPieceViewModel>())
            {
                // For each fabric piece only the active single shape is refreshed; the
                // null-conditional call skips shapes without a placements view model.
                fabricPieceViewModel.ActiveGksSingleShapeViewModel.SteppingInfoKnittingRangePlacementsViewModel?.Refresh();
            }
        }

        private void AnyStitchDensityItemChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to the two after-knit checking values refresh the summary, and all
            // other stitch density property changes are ignored.
            if (e.PropertyName == nameof(ITableItemStitchDensityViewModel.NeedlesAfterKnitForChecking) ||
                e.PropertyName == nameof(ITableItemStitchDensityViewModel.RowsAfterKnitForChecking) )
            {
                foreach (var fabricPieceViewModel in MixedItems.OfType<GksFabricPieceViewModel>())
                {
                    fabricPieceViewModel.ActiveGksSingleShapeViewModel.SteppingInfoSummaryViewModel?.Refresh();
                }
            }
        }

        /// <summary>
        /// Yarn color or assignment changes can affect placements, start info and the summary, so
        /// all three are refreshed on each fabric piece's active shape.
        /// </summary>
        private void AnyYarnColorOrYarnAssignmentChanged(object sender, EventArgs e)
        {
            foreach (var fabricPieceViewModel in MixedItems.OfType<GksFabricPieceViewModel>())
            {
                fabricPieceViewModel.ActiveGksSingleShapeViewModel.SteppingInfoKnittingRangePlacementsViewModel?.Refresh();
                fabricPieceViewModel.ActiveGksSingleShapeViewModel.SteppingInfoStartViewModel?.Refresh();
                fabricPieceViewModel.ActiveGksSingleShapeViewModel.SteppingInfoSummaryViewModel?.Refresh();
            }
        }

        /// <summary>
        /// The collection change action is not inspected, so adds, removes, moves and resets all
        /// mark fabric pieces for update.
        /// </summary>
        private void FabricPieceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (ShapingBusiness is IShapingGrading)
            {
                // The |= adds the FabricPieces flag to any update kinds already pending for the
                // transaction instead of replacing them. The flag is set only when the shaping
                // business is a grading one.
                UpdateKindAfterTransaction |= UpdateKindAfterTransaction.FabricPieces;
            }
        }
    }
}
