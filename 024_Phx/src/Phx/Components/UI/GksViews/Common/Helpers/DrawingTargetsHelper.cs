/*
 * Works out, for each step of the GKS drawing tools, which shape parts of the view can be picked
 * next, and stores them in the view model's SingleShapePartDrawingTargets. Most methods flatten
 * the fabric pieces in MixedItems to their single shapes for the active size. They then either
 * filter those shapes' parts by flags or ask the grading-point business for allowed grading
 * points. SetValidGradingPointsAsTarget_GKS, or its _NLS counterpart for line-shape views, maps
 * those points back onto line points and marks. Step methods also set the notification header and
 * description from TranslationManager. Later steps take the point picked in an earlier step, and
 * the repeat copy-properties methods read the targets left by the previous call, so steps must run
 * in order.
 */
using Phx.Components.Business;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.ViewModels;
using Phx.Components.UI.GksViews.Common.ViewModels.FabricPiece;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.UI.GksViews.Views.LineShapeView;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Translation;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.UI.GksViews.Common.Helpers
{
    /// <summary>
    /// Holds no state of its own: everything is read from and written to the passed view model, and
    /// each call that gets as far as its assignment replaces SingleShapePartDrawingTargets instead
    /// of adding to it.
    /// </summary>
    internal static class DrawingTargetsHelper
    {
        #region IdentifyTargetsForCombineFabricPieces

        /// <summary>
        /// Identifies the targets for combine fabric pieces step1.
        /// </summary>
        internal static void IdentifyTargetsForCombineFabricPiecesStep1(GksViewViewModelBase gksViewViewModelBase)
        {
            // The null-conditional makes the whole chain yield null when ShapingBusiness is not
            // IShapingGrading; otherwise the business picks, from the whole shape collection, the
            // grading points that may serve as left start point of a combine, and ToList gives the
            // IList the mapper needs.
            var possibleGradingPoints = (gksViewViewModelBase.ShapingBusiness as IShapingGrading)?.GradingPointBusiness.GetPossibleGradingPointsForCombineAsLeftStartPoint(gksViewViewModelBase.ShapeCollectionViewModel).ToList();
            // Turns those grading points into the matching line points and marks of active-size
            // shapes and replaces the current targets with them.
            SetValidGradingPointsAsTarget_GKS(gksViewViewModelBase, possibleGradingPoints);

            // Combine is a four-step sequence, so the headers run from Step1of4 to Step4of4; each
            // key is looked up in TranslationManager and converted with ToString.
            gksViewViewModelBase.NotificationHeaderMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationHeader_Step1of4"].ToString();
            gksViewViewModelBase.NotificationDescriptionMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationDescription_IdentifyTargetsForCombineFabricPiecesStep1"].ToString();
        }

        /// <summary>
        /// Identifies the targets for combine fabric pieces step2.
        /// </summary>
        internal static void IdentifyTargetsForCombineFabricPiecesStep2(GksViewViewModelBase gksViewViewModelBase, IGksGradingPoint startGradingPoint)
        {
            // Unlike step 1, the candidates depend on the point the caller passes in, read through
            // its TableItemGradingPointViewModel, so startGradingPoint must not be null.
            var possibleGradingPoints = (gksViewViewModelBase.ShapingBusiness as IShapingGrading)?.GradingPointBusiness.GetPossibleGradingPointsForCombineAsRightStartPoint(startGradingPoint.TableItemGradingPointViewModel).ToList();
            // Replaces the step 1 targets, so only right-start candidates stay pickable.
            SetValidGradingPointsAsTarget_GKS(gksViewViewModelBase, possibleGradingPoints);

            // Header and description move on to the second of four steps.
            gksViewViewModelBase.NotificationHeaderMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationHeader_Step2of4"].ToString();
            gksViewViewModelBase.NotificationDescriptionMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationDescription_IdentifyTargetsForCombineFabricPiecesStep2"].ToString();
        }

        /// <summary>
        /// Identifies the targets for combine fabric pieces step3.
        /// </summary>
        internal static void IdentifyTargetsForCombineFabricPiecesStep3(GksViewViewModelBase gksViewViewModelBase, IGksGradingPoint startGradingPoint)
        {
            // Step 3 asks for points that can be the left end point relative to the passed grading
            // point; which earlier pick is passed is up to the caller.
            var possibleGradingPoints = (gksViewViewModelBase.ShapingBusiness as IShapingGrading)?.GradingPointBusiness.GetPossibleGradingPointsForCombineAsLeftEndPoint(startGradingPoint.TableItemGradingPointViewModel).ToList();
            // Replaces the previous targets with the left-end candidates that exist as parts in
            // active-size shapes.
            SetValidGradingPointsAsTarget_GKS(gksViewViewModelBase, possibleGradingPoints);

            // Step 3 of 4 messages.
            gksViewViewModelBase.NotificationHeaderMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationHeader_Step3of4"].ToString();
            gksViewViewModelBase.NotificationDescriptionMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationDescription_IdentifyTargetsForCombineFabricPiecesStep3"].ToString();
        }

        /// <summary>
        /// Identifies the targets for combine fabric pieces step4.
        /// </summary>
        internal static void IdentifyTargetsForCombineFabricPiecesStep4(GksViewViewModelBase gksViewViewModelBase, IGksGradingPoint startGradingPoint)
        {
            // The last combine step asks for right end point candidates relative to the passed
            // grading point.
            var possibleGradingPoints = (gksViewViewModelBase.ShapingBusiness as IShapingGrading)?.GradingPointBusiness.GetPossibleGradingPointsForCombineAsRightEndPoint(startGradingPoint.TableItemGradingPointViewModel).ToList();
            // After this call only right-end candidates are pickable.
            SetValidGradingPointsAsTarget_GKS(gksViewViewModelBase, possibleGradingPoints);

            // Closes the sequence with the step 4 description.
            gksViewViewModelBase.NotificationHeaderMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationHeader_Step4of4"].ToString();
            gksViewViewModelBase.NotificationDescriptionMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationDescription_IdentifyTargetsForCombineFabricPiecesStep4"].ToString();
        }

        #endregion IdentifyTargetsForCombineFabricPieces

        #region IdentifyTargetsForCopyDimension

        /// <summary>
        /// Identifies the targets for copy dimension step1.
        /// </summary>
        /// <param name="gksViewViewModelBase">The GKS view view model base.</param>
        internal static void IdentifyTargetsForCopyDimensionStep1(GksViewViewModelBase gksViewViewModelBase)
        {
            // Without a view model there is nothing to update, so the method returns and leaves
            // targets and messages untouched.
            if (gksViewViewModelBase is null)
            {
                return;
            }

            // Flattens fabric pieces to their active-size single shapes and those to every grading
            // dimension on them; the query is deferred and runs only at ToList below.
            var gradingDimensionViewModels =
                gksViewViewModelBase.MixedItems
                .OfType<GksFabricPieceViewModel>()
                .SelectMany(m => m.GksSingleShapeViewModels.Where(singleShapeViewModel => singleShapeViewModel.IsSingleShapeForActiveSize).ToList())
                .SelectMany(m => m.GradingDimensionViewModels); // All dimensining in the current display grade must be target

            // Only grading dimensions become targets, so in this step the user picks the dimension
            // to copy; points and marks are not pickable.
            gksViewViewModelBase.SingleShapePartDrawingTargets = gradingDimensionViewModels.ToList();

            // Copy dimension is a three-step sequence, so the headers run Step1of3 to Step3of3.
            gksViewViewModelBase.NotificationHeaderMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationHeader_Step1of3"].ToString();
            gksViewViewModelBase.NotificationDescriptionMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationDescription_IdentifyTargetsForCopyDimensionStep1"].ToString();
        }

        /// <summary>
        /// Identifies the targets for copy dimension step2.
        /// </summary>
        /// <param name="gksViewViewModelBase">The GKS view view model base.</param>
        /// <param name="gradingDimensionViewModel">The grading dimension view model.</param>
        internal static void IdentifyTargetsForCopyDimensionStep2(GksViewViewModelBase gksViewViewModelBase, GradingDimensionViewModel gradingDimensionViewModel)
        {
            // Returns with the previous targets and messages when no view model is given.
            if (gksViewViewModelBase is null)
            {
                return;
            }

            // Collects the parts of the allowed fabric pieces that can receive the copied
            // dimension.
            var newTargets = new List<SingleShapePartViewModel>();
            // Asks the measurement business which fabric pieces can take a copy of the
            // dimensioning behind the picked grading dimension; gradingDimensionViewModel is
            // dereferenced here, so it must not be null.
            var possibleFabricPieces = (gksViewViewModelBase.ShapingBusiness as IShapingGrading)?.MeasurementBusiness.GetPossibleFabricPiecesForInsertCopiedDimensioning(gradingDimensionViewModel.ConcreteDimensioningViewModel.TableItemDimensioningViewModel);

            // Null comes back when ShapingBusiness is not IShapingGrading or the business returns
            // null; the method then returns and the step 1 targets and messages stay in place.
            if (possibleFabricPieces is null)
            {
                return;
            }

            // Keeps only fabric pieces whose table item is in the allowed set, then their
            // active-size shapes, and materializes the result so the three AddRange calls reuse
            // one list.
            var singleShapeViewModels = gksViewViewModelBase.MixedItems.OfType<GksFabricPieceViewModel>()
                                                           .Where(vm => possibleFabricPieces.Contains(vm.TableItemFabricPieceViewModel))
                                                           .SelectMany(m => m.GksSingleShapeViewModels.Where(singleShapeViewModel => singleShapeViewModel.IsSingleShapeForActiveSize).ToList()).ToList();

            // Order is line points, then free marks, then origin marks. Example: one allowed piece
            // whose active shape has 12 line points, 2 free marks and 1 origin mark gives 15
            // targets.
            newTargets.AddRange(singleShapeViewModels.SelectMany(m => m.MainShapeLinePointViewModelsOfAllShapeElements)); // All shape line points of main lines must be target
            newTargets.AddRange(singleShapeViewModels.SelectMany(m => m.FreeShapeMarkViewModels)); // All existing free shape marks must be target,
            newTargets.AddRange(singleShapeViewModels.SelectMany(m => m.OriginShapeMarkViewModels)); // All origin shape marks must be target

            // Replaces the dimension targets from step 1 with the point and mark targets.
            gksViewViewModelBase.SingleShapePartDrawingTargets = newTargets;


            // Second of three copy-dimension steps.
            gksViewViewModelBase.NotificationHeaderMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationHeader_Step2of3"].ToString();
            gksViewViewModelBase.NotificationDescriptionMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationDescription_IdentifyTargetsForCopyDimensionStep2"].ToString();
        }

        /// <summary>
        /// Identifies the targets for copy dimension step3.
        /// </summary>
        /// <param name="gksViewViewModelBase">The GKS view view model base.</param>
        /// <param name="isHorizontal">The dimension is in horizontal direction.</param>
        /// <param name="gradingPoint">The gradingpoint of the selected target.</param>
        internal static void IdentifyTargetsForCopyDimensionStep3(GksViewViewModelBase gksViewViewModelBase, bool isHorizontal, IGksGradingPoint gradingPoint)
        {
            // Returns early with targets unchanged when no view model is given.
            if (gksViewViewModelBase is null)
            {
                return;
            }

            // Same candidate query as the second new-dimension step: grading points that can be
            // dimensioned against the given point in the given direction; gradingPoint must not be
            // null.
            var validGradingPoints = (gksViewViewModelBase.ShapingBusiness as IShapingGrading)?.GradingPointBusiness.GetPossibleGradingPointsForDimensioning(gradingPoint.TableItemGradingPointViewModel, isHorizontal).ToList();
            // Maps the candidates onto line points and marks of active-size shapes.
            SetValidGradingPointsAsTarget_GKS(gksViewViewModelBase, validGradingPoints);

            // Final copy-dimension step.
            gksViewViewModelBase.NotificationHeaderMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationHeader_Step3of3"].ToString();
            gksViewViewModelBase.NotificationDescriptionMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationDescription_IdentifyTargetsForCopyDimensionStep3"].ToString();
        }

        #endregion IdentifyTargetsForCopyDimension

        #region IdentifyTargetsForCopyProperties

        /// <summary>
        /// Identifies the targets for copy properties of main lines repeat step2.
        /// </summary>
        /// <param name="gksViewViewModelBase">The GKS view view model base.</param>
        /// <param name="sourceMainShapeLineViewModel">The source main shape line view model.</param>
        internal static void IdentifyTargetsForCopyPropertiesOfMainLinesRepeatStep2(GksViewViewModelBase gksViewViewModelBase, MainShapeLineViewModel sourceMainShapeLineViewModel)
        {
            // Returns early with the previous targets when no view model is given.
            if (gksViewViewModelBase is null)
            {
                return;
            }

            // All main shape lines of active-size shapes in the view, materialized so the filter
            // below runs over a fixed list.
            var mainShapeLineViewModels = gksViewViewModelBase.MixedItems
                .OfType<GksFabricPieceViewModel>()
                .SelectMany(m => m.GksSingleShapeViewModels.Where(singleShapeViewModel => singleShapeViewModel.IsSingleShapeForActiveSize).ToList())
                .SelectMany(m => m.MainShapeLineViewModelsOfAllShapeElements)
                .ToList();

            // Read before the assignment at the end: the targets left by the previous call form
            // the filter, so if none of them is a MainShapeLineViewModel, the filter keeps nothing
            // and the new target list is empty.
            var oldTargets = gksViewViewModelBase.SingleShapePartDrawingTargets.OfType<MainShapeLineViewModel>().ToList();

            // Keep only lines with the same grading point as an old target
            var targetMainShapeLineViewModels = mainShapeLineViewModels
                .Where(mainLineViewModel => oldTargets.Any(oldTarget => oldTarget.TableItemGradingPointViewModel.Equals(mainLineViewModel.TableItemGradingPointViewModel))).ToList();

            // The source graphical item should not be target for applying the properties
            var sourceViewModel = targetMainShapeLineViewModels.FirstOrDefault(m => m.TableItemGradingPointViewModel.Equals(sourceMainShapeLineViewModel.TableItemGradingPointViewModel));
            // When no kept line shares the source's grading point, the filtered list is assigned
            // as is and the mirror lookup is skipped.
            if (sourceViewModel is not null)
            {
                // Remove deletes only the first equal element, so a second line with the same
                // grading point would stay a target.
                targetMainShapeLineViewModels.Remove(sourceViewModel);

                // Remove mirrored grading point too, because this could be selected as target, if the source grading point is also on the origin axis
                var weirdMirroredGradingPoint = gksViewViewModelBase.ShapingBusiness.GradingPointBusiness.GetMirroredGradingPointOfVerticalOriginAxis(sourceMainShapeLineViewModel.TableItemGradingPointViewModel);
                // Null means the source has no mirrored partner, and only the source line is
                // removed.
                if (weirdMirroredGradingPoint is not null)
                {
                    // The partner is matched by Equals on the grading-point view model, the same
                    // comparison as the filter above.
                    var correspondingLineToWeirdMirroredGradingPoint = targetMainShapeLineViewModels.FirstOrDefault(m => m.TableItemGradingPointViewModel.Equals(weirdMirroredGradingPoint));
                    if (correspondingLineToWeirdMirroredGradingPoint is not null)
                    {
                        // Drops the partner line so properties are not applied back onto the
                        // mirror of the source.
                        targetMainShapeLineViewModels.Remove(correspondingLineToWeirdMirroredGradingPoint);
                    }
                }
            }
            // From now on these lines are the old targets for the next repeat call.
            gksViewViewModelBase.SingleShapePartDrawingTargets = targetMainShapeLineViewModels;

            // Both copy-properties step-2 methods share the Step2of2 header and one description
            // key.
            gksViewViewModelBase.NotificationHeaderMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationHeader_Step2of2"].ToString();
            gksViewViewModelBase.NotificationDescriptionMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationDescription_IdentifyTargetsForCopyPropertiesStep2"].ToString();
        }

        /// <summary>
        /// Sets the pool of main lines that can receive properties copied from the source line:
        /// every main line of the shapes in view except the source. The repeat variant filters its
        /// pool against the lines this assigns.
        /// </summary>
        internal static void IdentifyTargetsForCopyPropertiesOfMainLinesStep2(GksViewViewModelBase gksViewViewModelBase, MainShapeLineViewModel sourceMainShapeLineViewModel)
        {
            // Returns early with the previous targets when no view model is given.
            if (gksViewViewModelBase is null)
            {
                return;
            }

            // Deferred query; it is enumerated only in the else branch.
            var fabricPieceViewModels = gksViewViewModelBase.MixedItems.OfType<GksFabricPieceViewModel>();
            // Filled in one of the two branches below; typed as IList so the else branch can
            // replace it with a new list.
            IList<GksSingleShapeViewModel> singleShapeViewModels = new List<GksSingleShapeViewModel>();

            // A line-shape view holds one single shape directly instead of fabric pieces, so it is
            // told apart by type.
            var lineShapeViewViewModel = gksViewViewModelBase as LineShapeViewViewModel;

            // APP-1292: The LineShape has no fabric piece vm; but we want to re-use this method here.
            if (lineShapeViewViewModel is not null)
            {
                // The line-shape view's one single shape is used as is, with no active-size
                // filter.
                singleShapeViewModels.Add(lineShapeViewViewModel.TheOneAndOnlyGksSingleShapeViewModel);
            }
            else
            {
                // For other views, the active-size shapes of all fabric pieces replace the empty
                // list created above.
                singleShapeViewModels = fabricPieceViewModels.SelectMany(m => m.GksSingleShapeViewModels.Where(singleShapeViewModel => singleShapeViewModel.IsSingleShapeForActiveSize).ToList()).ToList();
            }

            // Despite the name, this holds main shape lines, not grading points.
            var allTargetDrawingGradingPoints = singleShapeViewModels
                .SelectMany(m => m.MainShapeLineViewModelsOfAllShapeElements)
                .ToList();

            // A null source means nothing is excluded and every main line is a target.
            if (sourceMainShapeLineViewModel is not null)
            {
                // Removes by List equality on the view model itself, not by grading point, and
                // does nothing if the source is not in the list.
                allTargetDrawingGradingPoints.Remove(sourceMainShapeLineViewModel);
            }

            // These lines are the old targets the repeat variant reads next.
            gksViewViewModelBase.SingleShapePartDrawingTargets = allTargetDrawingGradingPoints;

            // Same Step2of2 messages as the repeat variant.
            gksViewViewModelBase.NotificationHeaderMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationHeader_Step2of2"].ToString();
            gksViewViewModelBase.NotificationDescriptionMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationDescription_IdentifyTargetsForCopyPropertiesStep2"].ToString();
        }

        /// <summary>
        /// Identifies the targets for the copy properties of fee shape markpoints repeat step2.
        /// </summary>
        /// <param name="gksViewViewModelBase">The GKS view view model base.</param>
        /// <param name="sourceFreeShapeMarkViewModel">The source free shape mark view model.</param>
        internal static void IdentifyTargetsForCopyPropertiesOfMarkPointsRepeatStep2(GksViewViewModelBase gksViewViewModelBase, FreeShapeMarkViewModel sourceFreeShapeMarkViewModel)
        {
            // Returns early with the previous targets when no view model is given.
            if (gksViewViewModelBase is null)
            {
                return;
            }

            // Deferred query; each AddRange below enumerates it again.
            var singleShapeViewModels = gksViewViewModelBase.MixedItems
                .OfType<GksFabricPieceViewModel>()
                .SelectMany(m => m.GksSingleShapeViewModels.Where(singleShapeViewModel => singleShapeViewModel.IsSingleShapeForActiveSize).ToList());

            // The pool is free marks plus only those origin marks that belong to an additional
            // shape element; other origin marks never become targets here.
            var freeShapeMarks = new List<ShapeMarkViewModelBase>();
            // Free marks of every active-size shape come first.
            freeShapeMarks.AddRange(singleShapeViewModels.SelectMany(m => m.FreeShapeMarkViewModels));
            // OfType filters origin marks down to those of additional shape elements.
            freeShapeMarks.AddRange(singleShapeViewModels.SelectMany(m => m.OriginShapeMarkViewModels.OfType<OriginShapeMarkViewModelOfAdditionalShapeElement>()));

            // Old targets of the same two mark kinds, taken from what the previous call assigned;
            // read before the assignment below.
            var oldTargets = new List<ShapeMarkViewModelBase>();
            oldTargets.AddRange(gksViewViewModelBase.SingleShapePartDrawingTargets.OfType<FreeShapeMarkViewModel>());
            oldTargets.AddRange(gksViewViewModelBase.SingleShapePartDrawingTargets.OfType<OriginShapeMarkViewModelOfAdditionalShapeElement>());

            // Keep only mark points with the same grading point as an old target
            var targetShapeMarkViewModels = freeShapeMarks
                .Where(markPointViewModel => oldTargets.Any(oldTarget => oldTarget.TableItemGradingPointViewModel.Key.Equals(markPointViewModel.TableItemGradingPointViewModel.Key))).ToList();

            // The source graphical item should not be target for applying the properties
            var sourceShapeMarkViewModel = targetShapeMarkViewModels.FirstOrDefault(x => x.TableItemGradingPointViewModel.Key.Equals(sourceFreeShapeMarkViewModel.TableItemGradingPointViewModel.Key));
            // Only when the source mark is among the kept targets are it and its mirror partner
            // removed. If the source was not an old target, the filtered list is stored unchanged.
            if (sourceShapeMarkViewModel is not null)
            {
                // Removes only the first mark whose grading-point key equals the source's.
                targetShapeMarkViewModels.Remove(sourceShapeMarkViewModel);

                // Remove mirrored grading point too, because this could be selected as target, if the source grading point is also on the origin axis
                var weirdMirroredGradingPoint = gksViewViewModelBase.ShapingBusiness.GradingPointBusiness.GetMirroredGradingPointOfVerticalOriginAxis(sourceShapeMarkViewModel.TableItemGradingPointViewModel);
                // Null means the source grading point has no partner across the vertical origin
                // axis, and only the source mark is removed.
                if (weirdMirroredGradingPoint is not null)
                {
                    // The partner is matched by Equals on the whole grading-point view model,
                    // while the filter and source lookup above compare Key values.
                    var correspondingShapeMarkToWeirdMirroredGradingPoint = targetShapeMarkViewModels.FirstOrDefault(x => x.TableItemGradingPointViewModel.Equals(weirdMirroredGradingPoint));
                    if (correspondingShapeMarkToWeirdMirroredGradingPoint is not null)
                    {
                        // Drops the mark at the mirrored grading point so the copy is not applied
                        // back onto the source's mirror.
                        targetShapeMarkViewModels.Remove(correspondingShapeMarkToWeirdMirroredGradingPoint);
                    }
                }
            }

            // These marks become the old targets for the next repeat call.
            gksViewViewModelBase.SingleShapePartDrawingTargets = targetShapeMarkViewModels;

            // Same Step2of2 messages as the first mark step.
            gksViewViewModelBase.NotificationHeaderMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationHeader_Step2of2"].ToString();
            gksViewViewModelBase.NotificationDescriptionMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationDescription_IdentifyTargetsForCopyPropertiesStep2"].ToString();
        }

        /// <summary>
        /// Sets the first pool of marks that can receive copied properties: all free marks and
        /// additional-element origin marks of the shapes in view, minus the source mark. Works for
        /// line-shape views too; the repeat variant filters against the marks set here by
        /// grading-point key.
        /// </summary>
        internal static void IdentifyTargetsForCopyPropertiesOfMarkPointsStep2(GksViewViewModelBase gksViewViewModelBase, ShapeMarkViewModelBase sourceFreeShapeMarkViewModel)
        {
            // Returns early with the previous targets when no view model is given.
            if (gksViewViewModelBase is null)
            {
                return;
            }

            // Deferred; only enumerated when the view is not a line-shape view.
            var fabricPieceViewModels = gksViewViewModelBase.MixedItems.OfType<GksFabricPieceViewModel>();

            // Filled in one of the branches below.
            IList<GksSingleShapeViewModel> singleShapeViewModels = new List<GksSingleShapeViewModel>();

            // Detects a line-shape view, which has one single shape and no fabric pieces.
            var lineShapeViewViewModel = gksViewViewModelBase as LineShapeViewViewModel;

            // In a line-shape view the one single shape is used without the active-size filter.
            if (lineShapeViewViewModel is not null)
            {
                // APP-1292: The LineShape has no fabric piece vm; but we want to re-use this method here.
                singleShapeViewModels.Add(lineShapeViewViewModel.TheOneAndOnlyGksSingleShapeViewModel);
            }
            else
            {
                // For other views, the active-size shapes of every fabric piece.
                singleShapeViewModels = fabricPieceViewModels.SelectMany(m => m.GksSingleShapeViewModels.Where(singleShapeViewModel => singleShapeViewModel.IsSingleShapeForActiveSize).ToList()).ToList();
            }

            // Same two mark kinds as the repeat variant: free marks and additional-element origin
            // marks.
            var freeShapeMarks = new List<ShapeMarkViewModelBase>();
            freeShapeMarks.AddRange(singleShapeViewModels.SelectMany(m => m.FreeShapeMarkViewModels));
            freeShapeMarks.AddRange(singleShapeViewModels.SelectMany(m => m.OriginShapeMarkViewModels.OfType<OriginShapeMarkViewModelOfAdditionalShapeElement>()));

            // A null source excludes nothing.
            if (sourceFreeShapeMarkViewModel is not null)
            {
                // The source graphical item should not be target for applying the properties
                var sourceMarkPoint = freeShapeMarks.Find(x => x.TableItemShapeMarkViewModel.Equals(sourceFreeShapeMarkViewModel.TableItemShapeMarkViewModel));
                // The source is matched by its TableItemShapeMarkViewModel, so a different
                // view-model instance for the same mark is still found and removed.
                if (sourceMarkPoint is not null)
                {
                    // Only the first matching mark is removed.
                    freeShapeMarks.Remove(sourceMarkPoint);
                }
            }

            // These marks are the old targets the repeat variant reads next.
            gksViewViewModelBase.SingleShapePartDrawingTargets = freeShapeMarks;

            gksViewViewModelBase.NotificationHeaderMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationHeader_Step2of2"].ToString();
            gksViewViewModelBase.NotificationDescriptionMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationDescription_IdentifyTargetsForCopyPropertiesStep2"].ToString();
        }

        /// <summary>
        /// Identifies the targets for copy properties step1.
        /// </summary>
        /// <param name="gksViewViewModelBase">The GKS view view model base.</param>
        internal static void IdentifyTargetsForCopyPropertiesStep1(GksViewViewModelBase gksViewViewModelBase)
        {
            // Returns early with targets unchanged when no view model is given.
            if (gksViewViewModelBase is null)
            {
                return;
            }

            // Deferred query over active-size shapes, enumerated once per AddRange below.
            var singleShapeViewModels = gksViewViewModelBase.MixedItems
                .OfType<GksFabricPieceViewModel>()
                .SelectMany(m => m.GksSingleShapeViewModels.Where(singleShapeViewModel => singleShapeViewModel.IsSingleShapeForActiveSize).ToList());

            // Step 1 offers every item properties can be copied from: main lines, free marks and
            // additional-element origin marks.
            var allTargetSingleShapePartDrawingTargets = new List<SingleShapePartViewModel>();
            allTargetSingleShapePartDrawingTargets.AddRange(singleShapeViewModels.SelectMany(m => m.MainShapeLineViewModelsOfAllShapeElements).ToList());
            allTargetSingleShapePartDrawingTargets.AddRange(singleShapeViewModels.SelectMany(m => m.FreeShapeMarkViewModels).ToList());
            allTargetSingleShapePartDrawingTargets.AddRange(singleShapeViewModels.SelectMany(m => m.OriginShapeMarkViewModels.OfType<OriginShapeMarkViewModelOfAdditionalShapeElement>()).ToList());

            // Example: two active-size shapes, each with 4 main lines, 1 free mark and no
            // additional-element origin mark, give 10 targets.
            gksViewViewModelBase.SingleShapePartDrawingTargets = allTargetSingleShapePartDrawingTargets;

            // Copy properties is a two-step sequence, so this is Step1of2.
            gksViewViewModelBase.NotificationHeaderMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationHeader_Step1of2"].ToString();
            gksViewViewModelBase.NotificationDescriptionMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationDescription_IdentifyTargetsForCopyPropertiesStep1"].ToString();
        }

        #endregion IdentifyTargetsForCopyProperties

        #region IdentifyTargetsForEraser

        /// <summary>
        /// Identifies the targets for eraser.
        /// </summary>
        /// <param name="gksViewViewModelBase">The GKS view view model base.</param>
        internal static void IdentifyTargetsForEraser(GksViewViewModelBase gksViewViewModelBase)
        {
            // Returns early with targets unchanged when no view model is given.
            if (gksViewViewModelBase is null)
            {
                return;
            }

            // Deferred query over active-size shapes, enumerated again for each part kind below.
            var singleShapeViewModels =
                gksViewViewModelBase.MixedItems.OfType<GksFabricPieceViewModel>()
                .SelectMany(m => m.GksSingleShapeViewModels.Where(singleShapeViewModel => singleShapeViewModel.IsSingleShapeForActiveSize).ToList());

            var gksAllShapePartViewModels = new List<SingleShapePartViewModel>();
            // Materialized because the same removable points feed both the point targets and their
            // owning lines.
            var mainShapeLinePointViewModels = singleShapeViewModels
                .SelectMany(m => m.MainShapeLinePointViewModelsOfAllShapeElements) // All shape line points of main lines must be validated
                .Where(m => m.IsRemovable).ToList(); //is remobable is the limitation here which means to remove the point.

            gksAllShapePartViewModels.AddRange(mainShapeLinePointViewModels);
            // Each removable point adds its owning main line without de-duplication: three
            // removable points on two lines add three line entries, one of them twice.
            gksAllShapePartViewModels.AddRange(mainShapeLinePointViewModels.Select(m => m.MainShapeLineViewModel));
            gksAllShapePartViewModels.AddRange(singleShapeViewModels.SelectMany(m => m.GradingDimensionViewModels)); // All grading dimensioning of the current display grade must be validated
            gksAllShapePartViewModels.AddRange(singleShapeViewModels.SelectMany(m => m.ControlDimensionViewModels)); // All control dimensioning of the current display grade must be validated
            gksAllShapePartViewModels.AddRange(singleShapeViewModels.SelectMany(m => m.FreeShapeMarkViewModels)); // All free shape marks must be validated
            gksAllShapePartViewModels.AddRange(singleShapeViewModels.SelectMany(m => m.KnittingRangePlacementViewModels)); // All knitting range placements must be validated

            // The eraser sets targets only; notification messages are left as they were.
            gksViewViewModelBase.SingleShapePartDrawingTargets = gksAllShapePartViewModels;
        }

        #endregion IdentifyTargetsForEraser

        #region IdentifyTargetsForJoinPoints

        /// <summary>
        /// Identifies the targets for join points step1.
        /// </summary>
        /// <param name="gksViewViewModelBase">The GKS view view model base.</param>
        /// <param name="isHorizontal">if set to <c>true</c> [is horizontal].</param>
        internal static void IdentifyTargetsForJoinPointsStep1(GksViewViewModelBase gksViewViewModelBase, bool isHorizontal)
        {
            // Asks for every grading point in the shape collection that can be the source of a
            // join.
            var possibleGradingPoints = (gksViewViewModelBase.ShapingBusiness as IShapingGrading)?.GradingPointBusiness.GetPossibleSourceGradingPointsToJoinGradingPoint(gksViewViewModelBase.ShapeCollectionViewModel).ToList();
            // Maps the join sources onto line points and marks of active-size shapes.
            SetValidGradingPointsAsTarget_GKS(gksViewViewModelBase, possibleGradingPoints);

            // Join points is a two-step sequence.
            gksViewViewModelBase.NotificationHeaderMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationHeader_Step1of2"].ToString();
            gksViewViewModelBase.NotificationDescriptionMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationDescription_IdentifyTargetsForJoinPointsStep1"].ToString();
        }

        /// <summary>
        /// Line-shape variant of the first join step: every line point and mark of the one single
        /// shape is a target, with no business filter.
        /// </summary>
        internal static void IdentifyTargetsForJoinPointsStep1_NLS(LineShapeViewViewModel lineShapeViewViewModel, bool isHorizontal)
        {
            // Returns without changes inside the helper if the view model is null, but the message
            // assignments below then dereference it.
            SelectAllEndAndMarkPoints_NLS(lineShapeViewViewModel);

            lineShapeViewViewModel.NotificationHeaderMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationHeader_Step1of2"].ToString();
            lineShapeViewViewModel.NotificationDescriptionMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationDescription_IdentifyTargetsForJoinPointsStep1"].ToString();
        }

        /// <summary>
        /// Identifies the targets for join points step2.
        /// </summary>
        /// <param name="gksViewViewModelBase">The GKS view view model base.</param>
        /// <param name="startGradingPoint">The selected start gradingpoint.</param>
        /// <param name="isHorizontal">if set to <c>true</c> [is horizontal].</param>
        internal static void IdentifyTargetsForJoinPointsStep2(GksViewViewModelBase gksViewViewModelBase, IGksGradingPoint startGradingPoint, bool isHorizontal)
        {
            // Candidates are grading points that may get a position dependency on the picked start
            // point in the given direction; startGradingPoint must not be null.
            var joinAblePoints = (gksViewViewModelBase.ShapingBusiness as IShapingGrading)?.GradingPointBusiness.GetPossibleGradingPointsToSetGradingPointPositionDependency(startGradingPoint.TableItemGradingPointViewModel, isHorizontal).ToList();
            // Replaces the join-source targets with the join candidates.
            SetValidGradingPointsAsTarget_GKS(gksViewViewModelBase, joinAblePoints);

            gksViewViewModelBase.NotificationHeaderMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationHeader_Step2of2"].ToString();
            gksViewViewModelBase.NotificationDescriptionMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationDescription_IdentifyTargetsForJoinPointsStep2"].ToString();
        }

        /// <summary>
        /// Line-shape variant of the second join step; the business is resolved from
        /// DependencyInjectionFactory rather than from the view model's ShapingBusiness.
        /// </summary>
        internal static void IdentifyTargetsForJoinPointsStep2_NLS(GksViewViewModelBase gksViewViewModelBase, IGksGradingPoint startGradingPoint, bool isHorizontal)
        {
            // Uses the line-shape query for position-dependency candidates of the picked point in
            // the given direction.
            var joinAblePoints = DependencyInjectionFactory.GetInstance<IShapingLineShape>().GradingPointBusiness.GetPossibleGradingPointsToSetGradingPointPositionDependencyForLineShape(startGradingPoint.TableItemGradingPointViewModel, isHorizontal).ToList();
            // The _NLS mapper assigns targets only when the view model is a LineShapeViewViewModel
            // with a single shape; otherwise the previous targets stay.
            SetValidGradingPointsAsTarget_NLS(gksViewViewModelBase, joinAblePoints);

            gksViewViewModelBase.NotificationHeaderMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationHeader_Step2of2"].ToString();
            gksViewViewModelBase.NotificationDescriptionMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationDescription_IdentifyTargetsForJoinPointsStep2"].ToString();
        }

        #endregion IdentifyTargetsForJoinPoints

        /// <summary>
        /// Identifies the targets for making symmetrical.
        /// </summary>
        /// <param name="gksViewViewModelBase">The GKS view view model base.</param>
        internal static void IdentifyTargetsForMakingSymmetrical(GksViewViewModelBase gksViewViewModelBase)
        {
            // Returns early with targets unchanged when no view model is given.
            if (gksViewViewModelBase is null)
            {
                return;
            }

            // Materialized because both queries below enumerate it.
            var singleShapeViewModels =
                gksViewViewModelBase.MixedItems.OfType<GksFabricPieceViewModel>()
                .SelectMany(m => m.GksSingleShapeViewModels.Where(singleShapeViewModel => singleShapeViewModel.IsSingleShapeForActiveSize).ToList())
                .ToList();

            // When the business is not IShapingGrading, returns after building the shape list and
            // leaves targets unchanged.
            if (gksViewViewModelBase.ShapingBusiness is not IShapingGrading shapingGrading)
            {
                return;
            }

            // CanBeMirrored is called per line point, lazily, when AddRange runs.
            var mainShapeLinePointViewModels = singleShapeViewModels
                .SelectMany(singleShapeViewModel => singleShapeViewModel.MainShapeLinePointViewModelsOfAllShapeElements.Where(item => shapingGrading.GradingPointBusiness.CanBeMirrored(item.TableItemGradingPointViewModel)));

            // Free marks are filtered the same way; origin marks are never targets here.
            var freeShapeMarkViewModels = singleShapeViewModels
                .SelectMany(singleShapeViewModel => singleShapeViewModel.FreeShapeMarkViewModels.Where(item => shapingGrading.GradingPointBusiness.CanBeMirrored(item.TableItemGradingPointViewModel)));

            var allTargets = new List<SingleShapePartViewModel>(); // All shape line points and free shape marks must be targets
            allTargets.AddRange(mainShapeLinePointViewModels);
            allTargets.AddRange(freeShapeMarkViewModels);

            // No notification messages are set for making symmetrical.
            gksViewViewModelBase.SingleShapePartDrawingTargets = allTargets;
        }

        /// <summary>
        /// Identifies the targets for mirror points on any axis step1.
        /// </summary>
        /// <param name="gksViewViewModelBase">The GKS view view model base.</param>
        /// <param name="isHorizontal">The is horizontal.</param>
        internal static void IdentifyTargetsForMirrorPointsOnAnyAxisStep1(GksViewViewModelBase gksViewViewModelBase, bool isHorizontal)
        {
            // First mirror step: every grading point in the shape collection that can be a mirror
            // source in the given direction.
            var possibleGradingPoints = (gksViewViewModelBase.ShapingBusiness as IShapingGrading)?.GradingPointBusiness.GetPossibleSourceGradingPointsToSetMirrorGradingPoint(gksViewViewModelBase.ShapeCollectionViewModel, isHorizontal).ToList();
            // Maps the sources onto line points and marks of active-size shapes.
            SetValidGradingPointsAsTarget_GKS(gksViewViewModelBase, possibleGradingPoints);

            // Mirror on any axis is a three-step sequence.
            gksViewViewModelBase.NotificationHeaderMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationHeader_Step1of3"].ToString();
            gksViewViewModelBase.NotificationDescriptionMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationDescription_IdentifyTargetsForMirrorPointsOnAnyAxisStep1"].ToString();
        }

        /// <summary>
        /// Identifies the targets for mirror points on any axis step2.
        /// </summary>
        internal static void IdentifyTargetsForMirrorPointsOnAnyAxisStep2(GksViewViewModelBase gksViewViewModelBase, IGksGradingPoint startGradingPoint, bool isHorizontal)
        {
            // Axis candidates are computed over the whole shape collection for the chosen
            // direction and the source picked in step 1.
            var possibleGradingPoints = (gksViewViewModelBase.ShapingBusiness as IShapingGrading)?.GradingPointBusiness.GetPossibleAxisGradingPointsToSetMirrorGradingPoint(gksViewViewModelBase.ShapeCollectionViewModel, isHorizontal, startGradingPoint.TableItemGradingPointViewModel).ToList();
            // Replaces the source targets with axis targets.
            SetValidGradingPointsAsTarget_GKS(gksViewViewModelBase, possibleGradingPoints);

            gksViewViewModelBase.NotificationHeaderMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationHeader_Step2of3"].ToString();
            gksViewViewModelBase.NotificationDescriptionMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationDescription_IdentifyTargetsForMirrorPointsOnAnyAxisStep2"].ToString();
        }

        /// <summary>
        /// Identifies the targets for mirror points on any axis step3.
        /// </summary>
        /// <param name="gksViewViewModelBase">The GKS view view model base.</param>
        /// <param name="startGradingPoint">The start grading point.</param>
        /// <param name="axisGradingPoint">The axis grading point.</param>
        /// <param name="isHorizontal">The is horizontal.</param>
        internal static void IdentifyTargetsForMirrorPointsOnAnyAxisStep3(GksViewViewModelBase gksViewViewModelBase, IGksGradingPoint startGradingPoint, IGksGradingPoint axisGradingPoint, bool isHorizontal)
        {
            // Step 3 needs both earlier picks, the source point and the axis point; both must not
            // be null.
            var possibleGradingPoints = (gksViewViewModelBase.ShapingBusiness as IShapingGrading)?.GradingPointBusiness.GetPossibleGradingPointsToSetMirrorGradingPoint(startGradingPoint.TableItemGradingPointViewModel, axisGradingPoint.TableItemGradingPointViewModel, isHorizontal).ToList();
            // Replaces the axis targets with points that can receive the mirror.
            SetValidGradingPointsAsTarget_GKS(gksViewViewModelBase, possibleGradingPoints);

            // Final mirror step.
            gksViewViewModelBase.NotificationHeaderMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationHeader_Step3of3"].ToString();
            gksViewViewModelBase.NotificationDescriptionMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationDescription_IdentifyTargetsForMirrorPointsOnAnyAxisStep3"].ToString();
        }

        #region IdentifyTargetsForMirrorPointsVerticalOnOriginAxis

        /// <summary>
        /// Identifies the targets for mirror points vertical on origin axis step1.
        /// </summary>
        /// <param name="gksViewViewModelBase">The GKS view view model base.</param>
        internal static void IdentifyTargetsForMirrorPointsVerticalOnOriginAxisStep1(GksViewViewModelBase gksViewViewModelBase)
        {
            // Returns early with targets unchanged when no view model is given.
            if (gksViewViewModelBase is null)
            {
                return;
            }

            // Deferred query over active-size shapes.
            var singleShapeViewModels =
                  gksViewViewModelBase.MixedItems.OfType<GksFabricPieceViewModel>()
                  .SelectMany(m => m.GksSingleShapeViewModels.Where(singleShapeViewModel => singleShapeViewModel.IsSingleShapeForActiveSize).ToList());

            // Line points already mirrored on the vertical origin axis are left out, and marks are
            // never targets in this step.
            var mainShapeLinePointViewModel = singleShapeViewModels
                .SelectMany(singleShapeViewModel => singleShapeViewModel.MainShapeLinePointViewModelsOfAllShapeElements.Where(m => !m.TableItemGradingPointViewModel.IsMirroredOnVerticalOriginAxis));

            // Copies the points into a list typed as the common part base.
            var allSingleShapeParts = new List<SingleShapePartViewModel>();
            allSingleShapeParts.AddRange(mainShapeLinePointViewModel);

            // Replaces the targets with the unmirrored line points.
            gksViewViewModelBase.SingleShapePartDrawingTargets = allSingleShapeParts;

            // Vertical origin-axis mirroring is a two-step sequence.
            gksViewViewModelBase.NotificationHeaderMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationHeader_Step1of2"].ToString();
            gksViewViewModelBase.NotificationDescriptionMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationDescription_IdentifyTargetsForMirrorPointsVerticalOnOriginAxisStep1"].ToString();
        }

        /// <summary>
        /// Identifies the targets for mirror points vertical on origin axis step2.
        /// </summary>
        /// <param name="gksViewViewModelBase">The GKS view view model base.</param>
        /// <param name="gradingPoint">The selected mainShapeLinePoint for mirroring.</param>
        internal static void IdentifyTargetsForMirrorPointsVerticalOnOriginAxisStep2(GksViewViewModelBase gksViewViewModelBase, IGksGradingPoint gradingPoint)
        {
            // Returns early with the previous targets when no view model is given.
            if (gksViewViewModelBase is null)
            {
                return;
            }

            // Candidates for creating symmetry with the point picked in step 1; gradingPoint must
            // not be null.
            var validGradingPoints = (gksViewViewModelBase.ShapingBusiness as IShapingGrading)?.GradingPointBusiness.GetPossibleGradingPointsForCreateSymmetry(gradingPoint.TableItemGradingPointViewModel).ToList();
            // Maps the candidates onto line points and marks of active-size shapes.
            SetValidGradingPointsAsTarget_GKS(gksViewViewModelBase, validGradingPoints);

            // Final step of origin-axis mirroring.
            gksViewViewModelBase.NotificationHeaderMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationHeader_Step2of2"].ToString();
            gksViewViewModelBase.NotificationDescriptionMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationDescription_IdentifyTargetsForMirrorPointsVerticalOnOriginAxisStep2"].ToString();
        }

        #endregion IdentifyTargetsForMirrorPointsVerticalOnOriginAxis

        /// <summary>
        /// Identifies the targets for move shape element anchor point.
        /// </summary>
        /// <param name="gksViewViewModelBase">The GKS view view model base.</param>
        /// <param name="shapeElementDataViewModel">The shape element data view model.</param>
        /// <param name="gradingPointBaseShapeElement">The grading point base shape element.</param>
        internal static void IdentifyTargetsForMoveShapeElementAnchorPoint(GksViewViewModelBase gksViewViewModelBase, IShapeElementDataViewModel shapeElementDataViewModel, IGksGradingPoint gradingPointBaseShapeElement)
        {
            // Returns early with targets unchanged when no view model is given.
            if (gksViewViewModelBase is null)
            {
                return;
            }

            // Only a line-shape business offers anchor candidates; any other business returns with
            // the targets unchanged.
            if (gksViewViewModelBase.ShapingBusiness is not IShapingLineShape)
            {
                return;
            }

            // Candidates depend on the shape element being moved and the grading point of its
            // current anchor.
            var targetGradingPoints = (gksViewViewModelBase.ShapingBusiness as IShapingLineShape).GradingPointBusiness.GetPossibleGradingPointsForMovingAnchor(shapeElementDataViewModel, gradingPointBaseShapeElement.TableItemGradingPointViewModel).ToList();
            // With no candidates the previous targets stay, instead of being replaced by an empty
            // list.
            if (!targetGradingPoints.Any())
            {
                return;
            }

            // Anchor moves set targets only, no notification messages.
            SetValidGradingPointsAsTarget_NLS(gksViewViewModelBase, targetGradingPoints);
        }

        /// <summary>
        /// Same steps as IdentifyTargetsForMoveShapeElementAnchorPoint, using the passed grading
        /// point as the current anchor.
        /// </summary>
        internal static void IdentifyTargetsForMoveBaseShapeElementAnchorPoint(GksViewViewModelBase gksViewViewModelBase, IShapeElementDataViewModel shapeElementDataViewModel, IGksGradingPoint gksGradingPoint)
        {
            if (gksViewViewModelBase is null)
            {
                return;
            }

            // A business other than IShapingLineShape leaves targets unchanged.
            if (gksViewViewModelBase.ShapingBusiness is not IShapingLineShape)
            {
                return;
            }

            // Same anchor query as the method above.
            var targetGradingPoints = (gksViewViewModelBase.ShapingBusiness as IShapingLineShape).GradingPointBusiness.GetPossibleGradingPointsForMovingAnchor(shapeElementDataViewModel, gksGradingPoint.TableItemGradingPointViewModel).ToList();
            // No candidates means the previous targets stay.
            if (!targetGradingPoints.Any())
            {
                return;
            }

            // Maps the anchor candidates onto the single line shape.
            SetValidGradingPointsAsTarget_NLS(gksViewViewModelBase, targetGradingPoints);
        }

        /// <summary>
        /// Identifies the targets for new control dimension step1.
        /// </summary>
        /// <param name="gksViewViewModelBase">The GKS view view model base.</param>
        internal static void IdentifyTargetsForNewControlDimensionStep1(GksViewViewModelBase gksViewViewModelBase)
        {
            // Returns early with targets unchanged when no view model is given.
            if (gksViewViewModelBase is null)
            {
                return;
            }

            // Every line point and mark of active-size shapes can be the first dimensioned point.
            SelectAllEndAndMarkPoints(gksViewViewModelBase);

            // New control dimension is a two-step sequence.
            gksViewViewModelBase.NotificationHeaderMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationHeader_Step1of2"].ToString();
            gksViewViewModelBase.NotificationDescriptionMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationDescription_IdentifyTargetsForNewControlDimensionStep1"].ToString();
        }

        /// <summary>
        /// Line-shape variant of the first control-dimension step.
        /// </summary>
        internal static void IdentifyTargetsForNewControlDimensionStep1_NLS(LineShapeViewViewModel lineShapeViewViewModel)
        {
            if (lineShapeViewViewModel is null)
            {
                return;
            }

            // Every line point and mark of the one single shape becomes a target.
            SelectAllEndAndMarkPoints_NLS(lineShapeViewViewModel);

            // Same messages as the GKS variant.
            lineShapeViewViewModel.NotificationHeaderMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationHeader_Step1of2"].ToString();
            lineShapeViewViewModel.NotificationDescriptionMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationDescription_IdentifyTargetsForNewControlDimensionStep1"].ToString();
        }

        /// <summary>
        /// Identifies the targets for new control dimension step2.
        /// </summary>
        /// <param name="gksViewViewModelBase">The GKS view view model base.</param>
        /// <param name="gradingPoint">The dimensioned grading point.</param>
        /// <param name="isHorizontal">The orientation of the dimensioning line.</param>
        internal static void IdentifyTargetsForNewControlDimensionStep2(GksViewViewModelBase gksViewViewModelBase, IGksGradingPoint gradingPoint, bool isHorizontal)
        {
            // Reads GradingPointBusiness straight from ShapingBusiness without a type check;
            // gradingPoint must not be null.
            var validGradingPoints = gksViewViewModelBase.ShapingBusiness.GradingPointBusiness.GetPossibleGradingPointsForControlDimensioning(gradingPoint.TableItemGradingPointViewModel, isHorizontal).ToList();
            // Maps the candidates onto line points and marks of active-size shapes.
            SetValidGradingPointsAsTarget_GKS(gksViewViewModelBase, validGradingPoints);

            // Final control-dimension step.
            gksViewViewModelBase.NotificationHeaderMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationHeader_Step2of2"].ToString();
            gksViewViewModelBase.NotificationDescriptionMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationDescription_IdentifyTargetsForNewControlDimensionStep2"].ToString();
        }

        /// <summary>
        /// Same query as the GKS variant, but the results are mapped onto the single line shape.
        /// </summary>
        internal static void IdentifyTargetsForNewControlDimensionStep2_NLS(GksViewViewModelBase gksViewViewModelBase, IGksGradingPoint gradingPoint, bool isHorizontal)
        {
            var validGradingPoints = gksViewViewModelBase.ShapingBusiness.GradingPointBusiness.GetPossibleGradingPointsForControlDimensioning(gradingPoint.TableItemGradingPointViewModel, isHorizontal).ToList();
            // Leaves targets unchanged unless the view model is a LineShapeViewViewModel with a
            // single shape.
            SetValidGradingPointsAsTarget_NLS(gksViewViewModelBase, validGradingPoints);

            gksViewViewModelBase.NotificationHeaderMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationHeader_Step2of2"].ToString();
            gksViewViewModelBase.NotificationDescriptionMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationDescription_IdentifyTargetsForNewControlDimensionStep2"].ToString();
        }

        /// <summary>
        /// Identifies the targets for new dimension step1.
        /// </summary>
        /// <param name="gksViewViewModelBase">The GKS view view model base, which owns the SinlgeShape.</param>
        internal static void IdentifyTargetsForNewDimensionStep1(GksViewViewModelBase gksViewViewModelBase)
        {
            // Returns early with targets unchanged when no view model is given.
            if (gksViewViewModelBase is null)
            {
                return;
            }

            // Every line point and mark of active-size shapes can be the first dimensioned point.
            SelectAllEndAndMarkPoints(gksViewViewModelBase);

            // New dimension is a two-step sequence.
            gksViewViewModelBase.NotificationHeaderMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationHeader_Step1of2"].ToString();
            gksViewViewModelBase.NotificationDescriptionMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationDescription_IdentifyTargetsForNewDimensionStep1"].ToString();
        }

        /// <summary>
        /// Second new-dimension step: grading points that can be dimensioned against the picked
        /// point in the chosen direction become targets.
        /// </summary>
        internal static void IdentifyTargetsForNewDimensionStep2(GksViewViewModelBase gksViewViewModelBase, IGksGradingPoint gradingPoint, bool isHorizontal)
        {
            // Same query as the third copy-dimension step.
            var validGradingPoints = (gksViewViewModelBase.ShapingBusiness as IShapingGrading)?.GradingPointBusiness.GetPossibleGradingPointsForDimensioning(gradingPoint.TableItemGradingPointViewModel, isHorizontal).ToList();
            SetValidGradingPointsAsTarget_GKS(gksViewViewModelBase, validGradingPoints);

            // Final new-dimension step.
            gksViewViewModelBase.NotificationHeaderMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationHeader_Step2of2"].ToString();
            gksViewViewModelBase.NotificationDescriptionMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationDescription_IdentifyTargetsForNewDimensionStep2"].ToString();
        }

        /// <summary>
        /// Identifies the targets for new end point.
        /// </summary>
        /// <param name="gksViewViewModelBase">The grading view model base, which owns the SingleShape.</param>
        /// <param name="isSymmetrical">if set to <c>true</c> [is symmetrical].</param>
        internal static void IdentifyTargetsForNewEndPoint(GksViewViewModelBase gksViewViewModelBase, bool isSymmetrical)
        {
            // Returns early with targets unchanged when no view model is given.
            if (gksViewViewModelBase is null)
            {
                return;
            }

            // Materialized because it is enumerated for the points and again for the lines.
            var gksSingleShapeViewModels = gksViewViewModelBase.MixedItems.OfType<GksFabricPieceViewModel>()
                .SelectMany(m => m.GksSingleShapeViewModels.Where(singleShapeViewModel => singleShapeViewModel.IsSingleShapeForActiveSize).ToList())
                .ToList();

            var shapeLinePointViewModels = gksSingleShapeViewModels
                .SelectMany(m => m.MainShapeLinePointViewModelsOfAllShapeElements); // All shape line points of main lines of all shape elements must be target

            // A business other than IShapingGrading leaves targets unchanged.
            if (gksViewViewModelBase.ShapingBusiness is not IShapingGrading business)
            {
                return;
            }

            // Keeps line points before which another grading point may be inserted, passing
            // isSymmetrical on to the business.
            var allowedShapeLinePoints = shapeLinePointViewModels
                .Where(mainShapeLinePointViewModel => business.GradingPointBusiness.CanBeInsertAnotherGradingPointBefore(mainShapeLinePointViewModel.TableItemGradingPointViewModel, isSymmetrical)).ToList();

            // Workaround to identify grading points which match with the drawn targets
            var targetTableItemShapeLineViewModels = allowedShapeLinePoints.Select(m => m.TableItemShapeLineViewModel);
            // Targets are main lines, not points: a line qualifies if an allowed point belongs to
            // its TableItemShapeLineViewModel. Example: allowed points on lines A and B, among
            // lines A, B and C, give targets A and B.
            var targetLines = gksSingleShapeViewModels.SelectMany(m => m.MainShapeLineViewModelsOfAllShapeElements).Where(m => targetTableItemShapeLineViewModels.Contains(m.TableItemShapeLineViewModel)).ToList();

            // No notification messages are set for a new end point.
            gksViewViewModelBase.SingleShapePartDrawingTargets = targetLines.ToList();
        }

        /// <summary>
        /// Identifies the targets for new knitting range.
        /// </summary>
        /// <param name="gksViewViewModelBase">The GKS view view model base.</param>
        internal static void IdentifyTargetsForNewKnittingRange(GksViewViewModelBase gksViewViewModelBase)
        {
            // Returns early with targets unchanged when no view model is given.
            if (gksViewViewModelBase is null)
            {
                return;
            }

            // Grading points come from every fabric piece's table item with no size filter; the
            // mapper then limits the parts to active-size shapes.
            var gradingPoints = gksViewViewModelBase.MixedItems
                .OfType<GksFabricPieceViewModel>()
                .SelectMany(vm => vm.TableItemFabricPieceViewModel.GetGradingPoints()).ToList();

            // Sets targets only; messages are left as they were.
            SetValidGradingPointsAsTarget_GKS(gksViewViewModelBase, gradingPoints);
        }

        /// <summary>
        /// Identifies the targets for new mark point.
        /// </summary>
        /// <param name="gksViewViewModelBase">The grading view model base.</param>
        internal static void IdentifyTargetsForNewMarkPoint(GksViewViewModelBase gksViewViewModelBase)
        {
            // Returns early with targets unchanged when no view model is given.
            if (gksViewViewModelBase is null)
            {
                return;
            }

            // One target per active-size shape: its origin point symmetry axis; line points and
            // marks are not targets.
            var allTargetOriginPointSymmetryAxisViewModels = gksViewViewModelBase.MixedItems.OfType<GksFabricPieceViewModel>()
                .SelectMany(m => m.GksSingleShapeViewModels.Where(singleShapeViewModel => singleShapeViewModel.IsSingleShapeForActiveSize).ToList())
                .Select(m => m.OriginPointSymmetryAxisViewModel); // All inside grading origin point axis must be target

            // Materializes the deferred query into the target list.
            gksViewViewModelBase.SingleShapePartDrawingTargets = allTargetOriginPointSymmetryAxisViewModels.ToList();
        }

        #region RemoveJoinOfPoints

        /// <summary>
        /// Identifies the targets for remove join of points.
        /// </summary>
        /// <param name="gksViewViewModelBase">The GKS view view model base.</param>
        internal static void IdentifyTargetsForRemoveJoinOfPoints(GksViewViewModelBase gksViewViewModelBase)
        {
            // Returns early with targets unchanged when no view model is given.
            if (gksViewViewModelBase is null)
            {
                return;
            }

            // Materialized because three queries below enumerate it.
            var singleShapeViewModels = gksViewViewModelBase.MixedItems.OfType<GksFabricPieceViewModel>()
                .SelectMany(m => m.GksSingleShapeViewModels.Where(singleShapeViewModel => singleShapeViewModel.IsSingleShapeForActiveSize).ToList())
                .ToList();

            // Only parts that have a position dependency can have a join removed.
            var mainShapeLinePointViewModels = singleShapeViewModels
                .SelectMany(singleShapeViewModel => singleShapeViewModel.MainShapeLinePointViewModelsOfAllShapeElements.Where(item => item.HasPositionDependency));

            var freeShapeMarkViewModels = singleShapeViewModels
                .SelectMany(singleShapeViewModel => singleShapeViewModel.FreeShapeMarkViewModels.Where(item => item.HasPositionDependency));

            // This filter runs after flattening, which picks the same origin marks as filtering
            // inside each shape.
            var originShapeMarkViewModels = singleShapeViewModels
                .SelectMany(singleShapeViewModel => singleShapeViewModel.OriginShapeMarkViewModels).Where(x => x.HasPositionDependency);

            var allTargetDrawingGradingPoints = new List<SingleShapePartViewModel>(); // All shape line points and free shape marks must be targets
            allTargetDrawingGradingPoints.AddRange(mainShapeLinePointViewModels);
            allTargetDrawingGradingPoints.AddRange(freeShapeMarkViewModels);
            allTargetDrawingGradingPoints.AddRange(originShapeMarkViewModels);

            // Replaces the targets with every part that has a position dependency.
            gksViewViewModelBase.SingleShapePartDrawingTargets = allTargetDrawingGradingPoints;

            // A one-step tool, so the header is Step1of1.
            gksViewViewModelBase.NotificationHeaderMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationHeader_Step1of1"].ToString();
            gksViewViewModelBase.NotificationDescriptionMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationDescription_IdentifyTargetsForJoinOfPointsSymmetry"].ToString();
        }

        #endregion RemoveJoinOfPoints

        #region RemoveSymmetry

        /// <summary>
        /// Identifies the targets for remove symmetry.
        /// </summary>
        /// <param name="gksViewViewModelBase">The GKS view view model base.</param>
        internal static void IdentifyTargetsForRemoveSymmetry(GksViewViewModelBase gksViewViewModelBase)
        {
            // Returns early with targets unchanged when no view model is given.
            if (gksViewViewModelBase is null)
            {
                return;
            }

            // Materialized because two queries below enumerate it.
            var singleShapeViewModels = gksViewViewModelBase.MixedItems.OfType<GksFabricPieceViewModel>()
                .SelectMany(m => m.GksSingleShapeViewModels.Where(singleShapeViewModel => singleShapeViewModel.IsSingleShapeForActiveSize).ToList())
                .ToList();

            // Line points with a mirroring or an axis dependency qualify.
            var mainShapeLinePointViewModels = singleShapeViewModels
                .SelectMany(singleShapeViewModel => singleShapeViewModel.MainShapeLinePointViewModelsOfAllShapeElements.Where(m => m.HasMirroringDependency || m.HasAxisDependency));

            // Free marks use the same test; origin marks are not considered here.
            var freeShapeMarkViewModels = singleShapeViewModels
                .SelectMany(singleShapeViewModel => singleShapeViewModel.FreeShapeMarkViewModels.Where(m => m.HasMirroringDependency || m.HasAxisDependency));

            var allTargetDrawingGradingPoints = new List<SingleShapePartViewModel>(); // All shape line points and free shape marks must be targets
            allTargetDrawingGradingPoints.AddRange(mainShapeLinePointViewModels);
            allTargetDrawingGradingPoints.AddRange(freeShapeMarkViewModels);

            // Replaces the targets with every part that has a symmetry dependency.
            gksViewViewModelBase.SingleShapePartDrawingTargets = allTargetDrawingGradingPoints;

            // One-step tool with its own description key.
            gksViewViewModelBase.NotificationHeaderMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationHeader_Step1of1"].ToString();
            gksViewViewModelBase.NotificationDescriptionMessage = TranslationManager.Translation["GksDrawingToolInfoNotificationDescription_IdentifyTargetsForRemoveSymmetry"].ToString();
        }

        #endregion RemoveSymmetry

        #region SelectAllEndAndMarkPoints

        /// <summary>
        /// Selects all end and mark points.
        /// </summary>
        /// <param name="gksViewViewModelBase">The GKS view view model base.</param>
        internal static void SelectAllEndAndMarkPoints(GksViewViewModelBase gksViewViewModelBase)
        {
            // Used by the first step of new dimension and new control dimension; it has no null
            // check of its own and sets no messages.
            var allTargets = new List<SingleShapePartViewModel>();

            //Let's consider only the single shape view model for active size (e.g. L-Size)
            var singleShapeViewModels = gksViewViewModelBase.MixedItems.OfType<GksFabricPieceViewModel>()
                .SelectMany(m => m.GksSingleShapeViewModels.Where(singleShapeViewModel => singleShapeViewModel.IsSingleShapeForActiveSize).ToList())
                .ToList();

            allTargets.AddRange(singleShapeViewModels.SelectMany(m => m.MainShapeLinePointViewModelsOfAllShapeElements)); //all end and mark points for EVERY shape element (e.g. Body, Hood) must be target
            allTargets.AddRange(singleShapeViewModels.SelectMany(m => m.FreeShapeMarkViewModels)); // All free shape marks must be target
            allTargets.AddRange(singleShapeViewModels.SelectMany(m => m.OriginShapeMarkViewModels)); // All origin shape marks of shape elements must be target

            // Replaces the targets with all line points and marks of active-size shapes.
            gksViewViewModelBase.SingleShapePartDrawingTargets = allTargets;
        }

        /// <summary>
        /// Line-shape variant with no size filter: the line points, free marks and origin marks of
        /// the view's one single shape.
        /// </summary>
        internal static void SelectAllEndAndMarkPoints_NLS(LineShapeViewViewModel lineShapeViewViewModel)
        {
            // Returns early with targets unchanged when no view model is given.
            if (lineShapeViewViewModel is null)
            {
                return;
            }

            var allTargets = new List<SingleShapePartViewModel>();

            // TheOneAndOnlyGksSingleShapeViewModel must be set, since it is dereferenced for each
            // of the three part kinds.
            allTargets.AddRange(lineShapeViewViewModel.TheOneAndOnlyGksSingleShapeViewModel.MainShapeLinePointViewModelsOfAllShapeElements); //all end and mark points for EVERY shape element (e.g. Body, Hood) must be target
            allTargets.AddRange(lineShapeViewViewModel.TheOneAndOnlyGksSingleShapeViewModel.FreeShapeMarkViewModels); // All free shape marks must be target
            allTargets.AddRange(lineShapeViewViewModel.TheOneAndOnlyGksSingleShapeViewModel.OriginShapeMarkViewModels); // All origin shape marks of shape elements must be target
            // Replaces the targets of the line-shape view.
            lineShapeViewViewModel.SingleShapePartDrawingTargets = allTargets;
        }

        /// <summary>
        /// Targets only the main line points of active-size shapes, leaving marks out.
        /// </summary>
        private static void SelectAllEndPoints(GksViewViewModelBase gksViewViewModelBase)
        {
            var singleShapeViewModels = gksViewViewModelBase.MixedItems.OfType<GksFabricPieceViewModel>()
                .SelectMany(m => m.GksSingleShapeViewModels.Where(singleShapeViewModel => singleShapeViewModel.IsSingleShapeForActiveSize).ToList())
                .ToList();

            // The end points of all shape elements are the drawingtargets
            gksViewViewModelBase.SingleShapePartDrawingTargets = singleShapeViewModels.SelectMany(m => m.MainShapeLinePointViewModelsOfAllShapeElements).ToList();
        }

        #endregion SelectAllEndAndMarkPoints

        /// <summary>
        /// Sets the valid grading points as target_ GKS.
        /// </summary>
        /// <param name="gksViewViewModelBase">The GKS view view model base.</param>
        /// <param name="validGradingPoints">The valid grading points.</param>
        private static void SetValidGradingPointsAsTarget_GKS(GksViewViewModelBase gksViewViewModelBase, IList<ITableItemGradingPointViewModel> validGradingPoints)
        {
            // Filled per shape and per valid grading point, then assigned in one step.
            var allValidDrawingTargets = new List<SingleShapePartViewModel>();
            // Outer loop over active-size shapes and inner loop over valid grading points, so
            // targets are grouped by shape and, within a shape, follow the order of
            // validGradingPoints.
            foreach (var singleShapeViewModel in gksViewViewModelBase.MixedItems.OfType<GksFabricPieceViewModel>().SelectMany(fabricPieceViewModel => fabricPieceViewModel.GksSingleShapeViewModels.Where(singleShapeViewModel => singleShapeViewModel.IsSingleShapeForActiveSize).ToList()))
            {
                // validGradingPoints is enumerated directly, so it must not be null.
                foreach (var validGradingPoint in validGradingPoints)
                {
                    // Matching uses Equals on the grading-point view models. Example: 2 shapes and
                    // 3 valid points, where one point is a line point in both shapes, add that
                    // point once per shape.
                    allValidDrawingTargets.AddRange(singleShapeViewModel.MainShapeLinePointViewModelsOfAllShapeElements.Where(m => m.TableItemGradingPointViewModel.Equals(validGradingPoint)));
                    // A grading point that is both a line point and a mark adds both parts.
                    allValidDrawingTargets.AddRange(singleShapeViewModel.FreeShapeMarkViewModels.Where(m => m.TableItemGradingPointViewModel.Equals(validGradingPoint)));
                    allValidDrawingTargets.AddRange(singleShapeViewModel.OriginShapeMarkViewModels.Where(x => x.TableItemGradingPointViewModel.Equals(validGradingPoint)));
                }
            }

            // Replaces the targets even when no match was found, leaving an empty list.
            gksViewViewModelBase.SingleShapePartDrawingTargets = allValidDrawingTargets;
        }

        /// <summary>
        /// Line-shape counterpart of SetValidGradingPointsAsTarget_GKS that looks only at the
        /// view's one single shape.
        /// </summary>
        private static void SetValidGradingPointsAsTarget_NLS(GksViewViewModelBase gksViewViewModelBase, IList<ITableItemGradingPointViewModel> validGradingPoints)
        {
            var allValidDrawingTargets = new List<SingleShapePartViewModel>();
            // The cast yields null for views that are not line-shape views.
            var lineShapeViewViewModels = gksViewViewModelBase as LineShapeViewViewModel;

            var singleShapeViewModel = lineShapeViewViewModels?.TheOneAndOnlyGksSingleShapeViewModel;

            // A view that is not a line-shape view, or has no single shape, returns with targets
            // unchanged.
            if (singleShapeViewModel is null)
            {
                return;
            }

            // No size filter: the only shape checked is TheOneAndOnlyGksSingleShapeViewModel, so
            // the order follows validGradingPoints and then part kind.
            foreach (var validGradingPoint in validGradingPoints)
            {
                allValidDrawingTargets.AddRange(singleShapeViewModel.MainShapeLinePointViewModelsOfAllShapeElements.Where(m => m.TableItemGradingPointViewModel.Equals(validGradingPoint)));
                allValidDrawingTargets.AddRange(singleShapeViewModel.FreeShapeMarkViewModels.Where(m => m.TableItemGradingPointViewModel.Equals(validGradingPoint)));
                allValidDrawingTargets.AddRange(singleShapeViewModel.OriginShapeMarkViewModels.Where(x => x.TableItemGradingPointViewModel.Equals(validGradingPoint)));
            }

            // Assigns through the cast view model, which is known to be non-null here because the
            // single shape was found.
            lineShapeViewViewModels.SingleShapePartDrawingTargets = allValidDrawingTargets;
        }
    }
}
