/*
 * Creates, adds, duplicates and removes fabric pieces and their shape elements, and keeps grading
 * points, mirror and position dependencies, groupings, dimensionings and control dimensionings in
 * step with each change. Every copy first builds a map from source grading point keys to new keys,
 * through CreateSingleShape or CreateNewGp. DuplicateMirrorings, the dimensioning copies and the
 * grouping copies then translate their references through that map. Bulk edits set
 * Shaping.IgnoreUpdate to CalculationAndRasterize while tables change, then run the grading or
 * line-shape update on each single shape, depending on which business Shaping holds. A second part
 * traces a shape outline in a bitmap: it picks an outside colour, labels the largest non-outside
 * region in a byte grid padded by one cell, and walks that region's border clockwise and
 * anticlockwise into lists of directions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Business.Grading;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Technic;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.ControlDimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.BackgroundImageRef;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using Phx.Components.Business.Localizing;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Business.Base;
using Phx.Components.Business.LineShape;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Translation;
using System.Windows.Media.Imaging;
using System.Windows.Media;

namespace Phx.Components.Business
{
    /// <summary>
    /// Works only through the ShapingBase given at construction; type tests on Shaping and on its
    /// businesses decide whether the grading update, the line-shape update, or neither runs after a
    /// change.
    /// </summary>
    internal abstract class FabricPieceBusinessBase : IFabricPieceBusinessBase
    {
        /// <summary>
        /// Bit flags telling SetSingleShapesValues which fabric-piece values to push into the
        /// single shapes; values start at bit 1, bit 8 is not assigned, and Everything is the union
        /// of all named flags so a HasFlag test succeeds for each of them.
        /// </summary>
        [Flags]
        internal enum SingleShapesChanges
        {
            Name = 1 << 1,
            FillElement = 1 << 2,
            Color = 1 << 3,
            StartData = 1 << 4,
            StitchDensity = 1 << 5,
            UnevenNumberedWidth = 1 << 6,
            DistanceLeftRight = 1 << 7,
            ProtectionRowsModuleWithComb = 1 << 9,
            ProtectionRowsModuleWithoutComb = 1 << 10,
            IsProtectionRowsUsed = 1 << 11,
            Everything = Name | FillElement | Color | StartData | StitchDensity | UnevenNumberedWidth |
                         DistanceLeftRight | ProtectionRowsModuleWithComb | ProtectionRowsModuleWithoutComb |
                         IsProtectionRowsUsed
        }

        /// <summary>
        /// Removes the element at the same list position from every single shape of the fabric
        /// piece, so it relies on all those single shapes listing their elements in the same order.
        /// </summary>
        public void RemoveShapeElement(IShapeElementDataViewModel shapeElementDataViewModel)
        {
            // The base element cannot be removed; the exception is thrown before anything is
            // changed.
            if (shapeElementDataViewModel.ShapeElementType == ShapeElementType.Base)
            {
                throw new Exception("Bad type to remove! (base element not allowed to remove)");
            }

            var fabricPiece = shapeElementDataViewModel.SingleShapeDataViewModel.FabricPieceViewModel;
            // The element is identified by its index in the source single shape's
            // AllShapeElements, not by reference, so the same index can be applied to the sibling
            // single shapes; if the element is not in that list the index is -1 and is passed on
            // as is.
            var shapeElement = shapeElementDataViewModel.SingleShapeDataViewModel.SingleShape.AllShapeElements.ToList()
                .IndexOf(shapeElementDataViewModel.ShapeElementData);
            // Collects keys of pattern elements referenced by the removed elements; each
            // RemoveShapeElement call adds to it through the ref parameter, and the set form keeps
            // a key referenced in several sizes only once.
            var refPatternElementsForDeletion = new HashSet<Key16>();

            foreach (var singleShape in fabricPiece.GetSingleShapeViewModels())
            {
                Shaping.SingleShapeBusinessBaseInternal.RemoveShapeElement(singleShape, shapeElement,
                    ref refPatternElementsForDeletion);
            }

            // Deletion of referenced pattern elements is attempted once, after every single shape
            // has dropped the element, and skipped entirely when no keys were collected.
            if (refPatternElementsForDeletion.Any())
            {
                Shaping.ShapeSizeBusinessInternal.CheckAndDeletePatternElements(
                    shapeElementDataViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel,
                    refPatternElementsForDeletion);
            }

            // Recalculation runs in a second pass, so each single shape is updated only after all
            // removals and pattern element deletions are done.
            foreach (var singleShape in fabricPiece.GetSingleShapeViewModels())
            {
                // Shaping may be ShapingGrading, ShapingLineShape or neither; each match triggers
                // its own update, and a shaping that matches neither leaves the shapes without
                // recalculation here.
                if (Shaping is ShapingGrading shapingGrading)
                {
                    shapingGrading.SingleShapeBusinessBaseInternal.UpdateSingleShapeForGrading(singleShape, false, false,
                        false);
                }

                if (Shaping is ShapingLineShape shapingLineShape)
                {
                    shapingLineShape.SingleShapeBusinessBaseInternal.UpdateSingeShapeForLineShape(singleShape);
                }
            }

            DependencyInjectionFactory.GetInstance<IGlobalStatus>().SelectionService.PublishClearSelectionOfShapeObjects();
        }

        /// <summary>
        /// The shaping instance is fixed for the object's lifetime and supplies every other
        /// business this class calls.
        /// </summary>
        internal FabricPieceBusinessBase(ShapingBase shaping)
        {
            Shaping = shaping;
        }

        public ShapingBase Shaping { get; }

        /// <summary>
        /// Deletes a fabric piece and everything that points at it, in an order where referencing
        /// rows (dimensionings, control dimensionings, placements, background images, groupings) go
        /// before the grading points and the piece row itself; a null argument returns without
        /// doing anything.
        /// </summary>
        public void RemoveFabricPiece(ITableItemFabricPieceViewModel fabricPieceViewModel)
        {
            if (fabricPieceViewModel == null)
            {
                return;
            }

            // Dimensionings of the piece are matched by fabric piece key; ToList snapshots are
            // taken because the loops remove items from the collections they enumerate. Concrete
            // dimensionings are only removed when the measurement business is
            // MeasurementBusinessForGrading; otherwise the cast yields null and the call is
            // skipped.
            foreach (var dimensioning in fabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableDimensioningViewModel.Items.Where(dim => (dim.FabricPieceKey.Key == fabricPieceViewModel.Key.Key)).ToList())
            {
                foreach (var concreteDimensioning in dimensioning.ConcreteDimensioningCollection.ToList())
                {
                    (Shaping.MeasurementBusinessInternal as MeasurementBusinessForGrading)?.RemoveConcreteDimensioningInternal(concreteDimensioning, true, false);
                }
            }
            // Control dimensionings are selected by the fabric piece of their start grading point
            // only.
            foreach (var controlDimensioning in fabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableControlDimensioningViewModel.Items.Where(cd => cd.StartGradingPointViewModel.FabricPieceKey.Key == fabricPieceViewModel.Key.Key).ToList())
            {
                fabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableControlDimensioningViewModel.RemoveItem(controlDimensioning);
            }

            // The snapshot keeps the loop independent of RemoveSingleShape changing what
            // GetSingleShapeViewModels returns while the loop runs.
            foreach (var singleShapeViewModel in fabricPieceViewModel.GetSingleShapeViewModels().ToList())
            {
                foreach (var refShapeLine in singleShapeViewModel.TableShapeLineViewModel.DataTable)
                {
                    // Knitting range placements are cleared only on top-level shape lines that
                    // hold any; sub-items are skipped.
                    if (!refShapeLine.IsSubItem && refShapeLine.KnittingRangePlacementCollection.Any())
                    {
                        refShapeLine.ClearAllKnittingRangePlacementData();
                    }
                }

                // Background images are matched by single shape key within the table of that
                // single shape's size.
                foreach (var backgroundImage in singleShapeViewModel.ShapeSizeDataViewModel.TableBackgroundImageViewModel.Items.Where(bi => (bi.SingleShapeKey.Key == singleShapeViewModel.Key.Key)).ToList())
                {
                    singleShapeViewModel.ShapeSizeDataViewModel.TableBackgroundImageViewModel.RemoveItem(backgroundImage);
                }

                singleShapeViewModel.ShapeSizeDataViewModel.ShapeSize.RemoveSingleShape(singleShapeViewModel.SingleShape);
            }

            // Grading points are read before ungrouping so the groupings they belong to can still
            // be found through them.
            var itemsAll = fabricPieceViewModel.GetGradingPoints().ToList();
            var gpgb = Shaping.GradingPointGroupingBusinessInternal as GradingPointGroupingBusinessForGrading;
            // Ungrouping only happens with the grading variant of the grouping business; Distinct
            // keeps a grouping shared by several of the piece's points from being passed more than
            // once.
            if (gpgb != null)
            {
                // Collect unique non-null groupings from the items
                var uniqueGroupings = itemsAll
                    .Where(itm => itm.GetGradingPointGroupingViewModel() != null)
                    .Select(itm => itm.GetGradingPointGroupingViewModel())
                    .Distinct()
                    .ToList();

                // The current IgnoreUpdate value is saved, CalculationAndRasterize is set for the
                // ungroup call, and the saved value is put back, so a caller that already
                // suppresses updates keeps its setting.
                var viewParameter = Shaping.IgnoreUpdate;
                Shaping.IgnoreUpdate = Ignore.CalculationAndRasterize;

                gpgb.UnGroupGradingPoints(uniqueGroupings);

                // Set ViewProcesspart back to intial value
                Shaping.IgnoreUpdate = viewParameter;
            }

            // Grading points are removed only after ungrouping and after all dimensionings and
            // control dimensionings that name them are gone.
            foreach (var gradingPoint in fabricPieceViewModel.GetGradingPoints().ToList())
            {
                fabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel.RemoveItem(gradingPoint);
            }


            // The fabric piece row is removed last among the table removals, once nothing else in
            // the grading data refers to it.
            fabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.RemoveItem(fabricPieceViewModel);

            // When the whole shape collection holds no single shape any more, the pattern project
            // data is passed to MakeIndependent.
            if (!fabricPieceViewModel.ShapeCollectionViewModel.GetAllSingleShapeViewModels().Any())
            {
                DependencyInjectionFactory.GetInstance<IIndependency>().MakeIndependent(fabricPieceViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel.PatternProjectData);
            }

            DependencyInjectionFactory.GetInstance<IGlobalStatus>().SelectionService.PublishClearSelectionOfShapeObjects();
        }

        /// <summary>
        /// Copies a fabric piece under a free name, rebuilds dimensionings, control dimensionings
        /// and single-shape values for the copy, recalculates its single shapes and returns the
        /// copy.
        /// </summary>
        public ITableItemFabricPieceViewModel Duplicate(ITableItemFabricPieceViewModel sourceFabricPieceViewModel)
        {
            // Updates are suppressed during copying and set to None afterwards, not to the value
            // held before the call.
            Shaping.IgnoreUpdate = Ignore.CalculationAndRasterize;
            var baseName = sourceFabricPieceViewModel.Name;
            // Name search: with base name Front and an existing Front (1), the loop tries Front
            // (1), finds it taken and settles on Front (2); numbering starts at 1, so the bare
            // base name is never produced.
            var number = 0;
            var existingNames = sourceFabricPieceViewModel.TableFabricPieceViewModel.Items.Select(itm => itm.Name).ToList();
            string newName;
            do
            {
                number++;
                newName = baseName + " (" + number + ")";
            } while (existingNames.Contains(newName));

            // Filled during DuplicateInternal, then read by the following updates as a map from
            // source grading point keys to the keys of their copies.
            var oldNewKeyPairs = new Dictionary<Key16, Key16>();
            // The dimensioning update after this call runs only when the internal fabric piece
            // business is FabricPieceBusinessForGrading; otherwise the cast is null and it is
            // skipped.
            var newFabric = DuplicateInternal(sourceFabricPieceViewModel, newName, oldNewKeyPairs, null);
            (Shaping.FabricPieceBusinessBaseInternal as FabricPieceBusinessForGrading)?.UpdateDimensionings(sourceFabricPieceViewModel, newFabric, oldNewKeyPairs);
            // Control dimensionings are recreated for each source control dimensioning whose two
            // end points both have copies in the map.
            Shaping.FabricPieceBusinessBaseInternal.UpdateControlDimensionings(sourceFabricPieceViewModel, newFabric, oldNewKeyPairs);
            // clear datatable if fabricpiece is new, because the needed data table values are internal part of the shape
            SetSingleShapesValues(newFabric, SingleShapesChanges.Everything);

            // The collection-wide StitchDensityTo is pushed into every single shape of the
            // collection, which now includes the copy's shapes.
            SetSingleShapesStitchDensityToValues(sourceFabricPieceViewModel.ShapeCollectionViewModel);

            Shaping.IgnoreUpdate = Ignore.None;

            // The final recalculation runs with IgnoreUpdate back at None; each cast is null when
            // Shaping holds the other kind of single-shape business, and that update is then
            // skipped.
            var securityEmitterGrading = Shaping.SingleShapeBusinessBaseInternal as SingleShapeBusinessForGrading;
            var securityEmitterLineShape = Shaping.SingleShapeBusinessBaseInternal as ISingleShapeBusinessForLineShape;
            foreach (var singleShapeViewModel in newFabric.GetSingleShapeViewModels())
            {
                securityEmitterGrading?.UpdateSingleShapeForGrading(singleShapeViewModel, true, false, false);
                if (securityEmitterLineShape != null)
                {
                    securityEmitterLineShape.UpdateSingeShapeForLineShape(singleShapeViewModel);
                }
            }

            return newFabric;
        }

        /// <summary>
        /// Turns a bitmap into two direction lists tracing the shape outline: one clockwise from
        /// the bottom start pixel to the top end pixel, one anticlockwise from the start back to
        /// that end. startPixel is in padded-grid coordinates, one cell right of and one cell below
        /// the bitmap pixel.
        /// </summary>
        public void GetSingleStepVectorsFromBitmap(WriteableBitmap bitmap,
            out List<IFabricPieceBusinessBase.Direction> leftSingleStepVectors,
            out Position<int> startPixel,
            out List<IFabricPieceBusinessBase.Direction> rightSingleStepVectors,
            Color? outsideShapeColor = null)
        {
            if (outsideShapeColor is null)
            {
                // Without a given colour the outside colour is guessed from the bitmap edge; the
                // guess can still be null, in which case the whole bitmap is treated as shape.
                outsideShapeColor = FindMostUsedBorderColor(bitmap);
            }

            // The grid is padded by one cell on each side so every shape cell has neighbours
            // inside the array and the outside frame forms one connected area; a 10 x 6 bitmap
            // gives a 12 x 8 grid.
            var enlargedWidth = bitmap.PixelWidth + 2;
            var enlargedHeight = bitmap.PixelHeight + 2;
            // Starts at 1 for the case where the whole bitmap becomes shape; DetectOutsideFormArea
            // replaces it with the label of the largest region otherwise.
            byte targetIndex = 1;
            var enlargedByteArray = DetectOutsideFormArea(enlargedWidth, enlargedHeight, bitmap, outsideShapeColor,
                ref targetIndex);
            // The left trace fixes both start and end pixel; the right trace reuses them so both
            // lists meet at the same two points.
            leftSingleStepVectors = GetLeftSingleStepVectorsInStitches(enlargedByteArray, enlargedWidth, targetIndex,
                out startPixel, out var endPixel, true);
            rightSingleStepVectors = GetRightSingleStepVectorsInStitches(enlargedByteArray, enlargedWidth, targetIndex,
                startPixel, endPixel);
        }

        /// <summary>
        /// Every control dimensioning of the collection is considered, not only the source piece's;
        /// one is recreated on the target's table when both of its end points were copied, keeping
        /// orientation and offset.
        /// </summary>
        internal void UpdateControlDimensionings(ITableItemFabricPieceViewModel sourceFabricPiece, ITableItemFabricPieceViewModel targetFabricPiece, Dictionary<Key16, Key16> oldNewKeyPairs)
        {
            var gradingPointTable = sourceFabricPiece.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel;
            foreach (var controlDimensioning in sourceFabricPiece.ShapeCollectionViewModel.GradingDataViewModel.TableControlDimensioningViewModel.Items.ToList())
            {
                // Only control dimensionings whose start and end points were copied are recreated.
                // The start and end points are looked up by their new keys.
                if (!oldNewKeyPairs.Keys.Contains(controlDimensioning.StartGradingPointKey) ||
                    !oldNewKeyPairs.Keys.Contains(controlDimensioning.EndGradingPointKey))
                {
                    continue;
                }
                // Both keys are known to be in the map at this point; the table lookups use the
                // new keys, so start and end are the copied points.
                var startKey = oldNewKeyPairs[controlDimensioning.StartGradingPointKey];
                var endKey = oldNewKeyPairs[controlDimensioning.EndGradingPointKey];
                var start = gradingPointTable.Items.FirstOrDefault(itm => itm.Key.Equals(startKey));
                var end = gradingPointTable.Items.FirstOrDefault(itm => itm.Key.Equals(endKey));
                SetControlDimensioningInternal(targetFabricPiece, start, end, controlDimensioning.IsHorizontal,
                    controlDimensioning.Offset);
            }
        }

        /// <summary>
        /// Creates the copy row, its single shapes and groupings, remaps the vertical reference
        /// point and mirror links, and returns the view model of the added row; oldNewKeyPairs
        /// collects grading point key pairs for the caller, and targetShapeSize is handed to
        /// CreateSingleShape.
        /// </summary>
        internal ITableItemFabricPieceViewModel DuplicateInternal(
            ITableItemFabricPieceViewModel sourceFabricPieceViewModel, string name,
            Dictionary<Key16, Key16> oldNewKeyPairs, IShapeSizeDataViewModel targetShapeSize = null)
        {
            var fabricTable = sourceFabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel
                .TableFabricPieceViewModel;
            var tableItemFabricPiece = fabricTable.CreateItem();
            // Source data is copied first and key and name are overwritten afterwards, so the copy
            // gets a free main key instead of the source's.
            sourceFabricPieceViewModel.DataItem.CopyTo(tableItemFabricPiece, false);
            tableItemFabricPiece.Key = sourceFabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel
                .TableFabricPieceViewModel.DataTable.GetNextFreeMainKey();
            tableItemFabricPiece.Name = name;
            var newFabricPieceInTable = fabricTable.AddItem(tableItemFabricPiece);
            
            // CreateSingleShape receives the new table item and the shared key map; when it
            // returns a shape, the copy is moved by 5 on both axes in the grading view, so (100,
            // 40) becomes (105, 45) and the copy is offset from the source.
            foreach (var sourceSingleShapeViewModel in sourceFabricPieceViewModel.GetSingleShapeViewModels())
            {
                var newSingleShapeCreate = Shaping.SingleShapeBusinessBaseInternal.CreateSingleShape(
                    tableItemFabricPiece, sourceSingleShapeViewModel, oldNewKeyPairs, targetShapeSize);
                if (newSingleShapeCreate != null)
                {
                    var oldPosition = newSingleShapeCreate.MetaDataViewModel.GradingViewPosition;
                    var newPosition = new Position<double>(oldPosition.X + 5, oldPosition.Y + 5);
                    newSingleShapeCreate.MetaDataViewModel.GradingViewPosition = newPosition;
                }
            }

            var groupSrcTable = sourceFabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointGroupingViewModel;
            // Each grouping with at least one point of the source piece gets a new grouping
            // holding the copies of those of its points that were copied; uncopied points are left
            // out. The ToList snapshot keeps the groupings added here out of this loop.
            foreach (var group in groupSrcTable.Items.Where(gr =>
                         gr.GradingPointCollection.Any(gp => gp.FabricPieceKey.Key == sourceFabricPieceViewModel.Key.Key)).ToList())
            {
                var newTableItem = groupSrcTable.CreateItem();
                newTableItem.Key = groupSrcTable.DataTable.GetNextFreeMainKey();
                List<Key16> newKeys = new();
                foreach (var gp in group.GradingPointCollection)
                {
                    if (oldNewKeyPairs.TryGetValue(gp.Key, out var newKey))
                    {
                        newKeys.Add(newKey);
                    }
                }

                newTableItem.GradingPointKeys = newKeys.ToArray();
                groupSrcTable.AddItem(newTableItem);
            }
            // The vertical reference point is remapped only when the source has one and its copy
            // exists; otherwise the key copied with the source data stays.
            if (sourceFabricPieceViewModel.VerticalReferenceGradingPointViewModel != null)
            {
                if (oldNewKeyPairs.TryGetValue(sourceFabricPieceViewModel.VerticalReferenceGradingPointKey, out var value))
                {
                    tableItemFabricPiece.VerticalReferenceGradingPointKey = value;
                }
            }

            var gradingPointTable = sourceFabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel
                .TableGradingPointViewModel;
            // For each copied point mirrored on the vertical origin axis, the mirror is rebuilt
            // between its copy and the copy of its partner. First throws when a key or the
            // partner's copy is missing, so each such partner must have been copied too.
            foreach (var key in oldNewKeyPairs.Keys)
            {
                var oldGradingPoint = gradingPointTable.Items.First(s => s.Key.Equals(key));

                if (oldGradingPoint.IsMirroredOnVerticalOriginAxis)
                {
                    var mirroredGradingPoint =
                        gradingPointTable.Items.First(s => s.Key.Equals(oldNewKeyPairs[oldGradingPoint.Key]));
                    var mirroredGp =
                        Shaping.GradingPointBusinessInternal.GetMirroredOnVerticalOriginAxisGradingPoint(
                            oldGradingPoint);
                    var mirroredNewGp =
                        gradingPointTable.Items.First(itm => itm.Key.Equals(oldNewKeyPairs[mirroredGp.Key]));
                    Shaping.GradingPointBusinessInternal.SetGradingPointMirroring(mirroredGradingPoint,
                        mirroredNewGp, false, GradingPointDependencyOrientation.OnVerticalAxis, null);
                }
            }

            // Remaining mirror and position dependencies are copied with updates enabled.
            DuplicateMirrorings(sourceFabricPieceViewModel, oldNewKeyPairs);

            return newFabricPieceInTable;
        }

        /// <summary>
        /// Recreates the mirror and position dependencies of each source grading point on its copy,
        /// pointing them at copies of the related points where those exist. Pairs whose old or new
        /// point is not in the table are skipped, and withUpdate reaches only the position joins.
        /// </summary>
        internal void DuplicateMirrorings(ITableItemFabricPieceViewModel sourceFabricPiece,
            Dictionary<Key16, Key16> existingNewGpKeyPairs, bool withUpdate = true)
        {
            var gradingPointTable = sourceFabricPiece.ShapeCollectionViewModel.GradingDataViewModel
                .TableGradingPointViewModel;
            foreach (var oldNewGpPair in existingNewGpKeyPairs)
            {
                var oldGradingPoint = gradingPointTable.Items.FirstOrDefault(itm => itm.Key.Equals(oldNewGpPair.Key));
                var newGradingPoint =
                    gradingPointTable.Items.FirstOrDefault(itm => itm.Key.Equals(oldNewGpPair.Value));
                if (oldGradingPoint is null || newGradingPoint is null)
                {
                    continue;
                }

                foreach (var gpDepedency in oldGradingPoint.GradingPointDependenciesCollection.Where(itm =>
                             itm.Kind == GradingPointDependendyKind.Mirror))
                {
                    if (gpDepedency.IsMirroredOnVerticalOriginAxis &&
                        false /* sourceFabricPiece.ShapeCollectionViewModel.ShapeCollection.PatternProject.ProjectKind ==
                        PatternProjectKind.ManualLayouting (other version) */)
                    {
                        continue;
                    }

                    Key16 mirroredTargetGpKey;
                    ITableItemGradingPointViewModel mirroredtargetGp;
                    // A mirror link prefers the copy of the mirrored point and falls back to the
                    // original point; a dependency without a mirrored key, or with neither copy
                    // nor original available, is skipped.
                    if (gpDepedency.KindMirrorGradingPointMirrored.HasValue)
                    {
                        mirroredtargetGp = existingNewGpKeyPairs.TryGetValue(gpDepedency.KindMirrorGradingPointMirrored.Value, out mirroredTargetGpKey)
                            ? gradingPointTable.Items.FirstOrDefault(itm => itm.Key.Equals(mirroredTargetGpKey))
                            : null;

                        if (mirroredtargetGp is null)
                        {
                            mirroredtargetGp = gpDepedency.KindMirrorGradingPointMirroredViewModel;
                        }

                        if (mirroredtargetGp is null)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        continue;
                    }

                    // The axis point stays null when the dependency has no axis key or an empty
                    // one; otherwise the axis copy is used, falling back to the original axis
                    // point when no table item has the looked-up key.
                    ITableItemGradingPointViewModel axisGp = null;
                    if (gpDepedency.KindMirrorGradingPointAxis.HasValue)
                    {
                        if (gpDepedency.KindMirrorGradingPointAxis.Value.Key != Key16.Empty.Key)
                        {
                            var axisGpKey = Key16.Empty;
                            if (gpDepedency.KindMirrorGradingPointAxis.HasValue)
                            {
                                if (existingNewGpKeyPairs.TryGetValue(gpDepedency.KindMirrorGradingPointAxis.Value,
                                        out var pair))
                                {
                                    axisGpKey = pair;
                                }
                            }

                            axisGp = gradingPointTable.Items.FirstOrDefault(itm => itm.Key.Equals(axisGpKey));
                            if (axisGp is null)
                            {
                                axisGp = gpDepedency.KindMirrorGradingPointAxisViewModel;
                            }
                        }
                    }

                    // Skipped when the copy already has a mirror dependency to the same target,
                    // for example one set by the vertical origin axis pass in DuplicateInternal,
                    // so no mirror dependency is doubled.
                    if (!newGradingPoint.GradingPointDependenciesCollection.Any(dp =>
                            dp.KindMirrorGradingPointMirrored.HasValue &&
                            dp.KindMirrorGradingPointMirrored.Value.Key == mirroredtargetGp.Key.Key))
                    {
                        Shaping.GradingPointBusinessInternal.SetGradingPointMirroring(newGradingPoint,
                            mirroredtargetGp, false, gpDepedency.Orientation, axisGp);
                    }
                }

                // Position dependencies are copied only when the referenced point has a copy;
                // OnHorizontalAxis joins with the flag true, OnVerticalAxis with false, and
                // OnBothAxis makes both calls.
                foreach (var gpDepedency in oldGradingPoint.GradingPointDependenciesCollection.Where(itm =>
                             itm.Kind == GradingPointDependendyKind.Position))
                {
                    Key16 pair;
                    ITableItemGradingPointViewModel positionGradingPoint = null;
                    if (gpDepedency.KindPositionGradingPoint.HasValue)
                    {
                        if (existingNewGpKeyPairs.TryGetValue(gpDepedency.KindPositionGradingPoint.Value, out pair))
                        {
                            positionGradingPoint =
                                gradingPointTable.Items.FirstOrDefault(itm => itm.Key.Equals(pair));
                        }
                    }

                    if (positionGradingPoint != null)
                    {
                        if (gpDepedency.Orientation == GradingPointDependencyOrientation.OnBothAxis ||
                            gpDepedency.Orientation == GradingPointDependencyOrientation.OnHorizontalAxis)
                        {
                            Shaping.GradingPointBusinessInternal.JoinGradingPoints(newGradingPoint,
                                positionGradingPoint, true, withUpdate);
                        }

                        if (gpDepedency.Orientation == GradingPointDependencyOrientation.OnBothAxis ||
                            gpDepedency.Orientation == GradingPointDependencyOrientation.OnVerticalAxis)
                        {
                            Shaping.GradingPointBusinessInternal.JoinGradingPoints(newGradingPoint,
                                positionGradingPoint, false, withUpdate);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a control dimensioning between two points to the control dimensioning table of the
        /// target piece's shape collection and returns the view model AddItem gives back; both
        /// points are dereferenced for their keys, so neither may be null.
        /// </summary>
        internal ITableItemControlDimensioningViewModel SetControlDimensioningInternal(
            ITableItemFabricPieceViewModel targetFabricPiece, ITableItemGradingPointViewModel startGradingPoint,
            ITableItemGradingPointViewModel endGradingPoint, bool isHorizontal, double offset)
        {
            var dimensioning = targetFabricPiece.ShapeCollectionViewModel.GradingDataViewModel
                .TableControlDimensioningViewModel;
            var tableItemControlDimensioning = dimensioning.CreateItem();
            tableItemControlDimensioning.StartGradingPointKey = startGradingPoint.Key;
            tableItemControlDimensioning.EndGradingPointKey = endGradingPoint.Key;
            tableItemControlDimensioning.IsHorizontal = isHorizontal;
            tableItemControlDimensioning.Offset = offset;
            return dimensioning.AddItem(tableItemControlDimensioning);
        }

        /// <summary>
        /// For each single shape of the point's fabric piece, replaces the pattern element shown by
        /// the shape mark at that point with a mirrored copy added to the project's pattern element
        /// collection; each single shape gets its own mirrored copy.
        /// </summary>
        public void MirrorShapeMarkDesignElementContent(ITableItemGradingPointViewModel gradingPointViewModel, bool horizontal)
        {
            foreach (var singleShapeDataViewModel in gradingPointViewModel.FabricPieceViewModel.GetSingleShapeViewModels())
            {
                var refPos = gradingPointViewModel.GetRefPositionInfoBaseVm(singleShapeDataViewModel.ShapeSizeDataViewModel);
                // A point with no reference position in a size, or one positioned on a shape line,
                // raises an exception, so only shape mark points are accepted.
                if (refPos == null || refPos.IsShapeLine)
                {
                    throw new NullReferenceException("Method MirrorShapeMarkDesignElement() is only usable for shapemarks!");
                }
                var shapeMarkViewModel = singleShapeDataViewModel.TableShapeMarkViewModel.Items.FirstOrDefault(sm => sm.GradingPointKey.Key == gradingPointViewModel.Key.Key);
                // A missing shape mark, a mark without a pattern element, missing pattern data or
                // a failed mirror return from the whole method, so later single shapes are left
                // unchanged.
                if (shapeMarkViewModel == null)
                {
                    return;
                }

                if (shapeMarkViewModel.KnittingActionIdentifierViewModel.KnittingActionViewModel is not IPatternElementViewModelBase patternElementViewModel)
                {
                    return;
                }

                var patternElementCollection = singleShapeDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel.PatternElementCollectionViewModel;
                var pelData = patternElementViewModel.PatternElementData;
                var peMirroring = DependencyInjectionFactory.GetInstance<IPEMirroring>();
                if (pelData == null)
                {
                    return;
                }

                // The horizontal argument picks which axis is passed as true: true gives (true,
                // false), false gives (false, true), and the third argument is always false.
                var mirroredElement = peMirroring.Mirror(pelData, horizontal, !horizontal, false);
                if (mirroredElement == null)
                {
                    return;
                }

                // The mirrored element is added to the collection before the mark is pointed at
                // its key.
                patternElementCollection.AddPatternElement(mirroredElement);
                shapeMarkViewModel.PatternElement = (UnionKeyOrId)mirroredElement.Key;
            }
        }

        /// <summary>
        /// Maps a changed fabric-piece property to the SingleShapesChanges flag to push; both fill
        /// properties share FillElement and both stitch density keys share StitchDensity.
        /// </summary>
        public void UpdateFabricPieceProperty(ITableItemFabricPieceViewModel fabricPieceViewModel,
            TableItemRefFabricPieceProperties changedValue)
        {
            switch (changedValue)
            {
                case TableItemRefFabricPieceProperties.Name:
                    SetSingleShapesValues(fabricPieceViewModel, SingleShapesChanges.Name);
                    break;
                case TableItemRefFabricPieceProperties.FillKnittingElementOrNeedleAction:
                    SetSingleShapesValues(fabricPieceViewModel, SingleShapesChanges.FillElement);
                    break;
                case TableItemRefFabricPieceProperties.FillPatternElement:
                    SetSingleShapesValues(fabricPieceViewModel, SingleShapesChanges.FillElement);
                    break;
                case TableItemRefFabricPieceProperties.PatternColorKey:
                    SetSingleShapesValues(fabricPieceViewModel, SingleShapesChanges.Color);
                    break;
                case TableItemRefFabricPieceProperties.StitchDensityStartKey:
                    SetSingleShapesValues(fabricPieceViewModel, SingleShapesChanges.StitchDensity);
                    break;
                case TableItemRefFabricPieceProperties.StitchDensityPatternKey:
                    SetSingleShapesValues(fabricPieceViewModel, SingleShapesChanges.StitchDensity);
                    break;
                case TableItemRefFabricPieceProperties.IsUnevenNumberedWidth:
                    SetSingleShapesValues(fabricPieceViewModel, SingleShapesChanges.UnevenNumberedWidth);
                    break;
                case TableItemRefFabricPieceProperties.DistanceOfShapePartsInNeedles:
                    SetSingleShapesValues(fabricPieceViewModel, SingleShapesChanges.DistanceLeftRight);
                    break;
                // LinkingRowPosition makes three separate passes, one per protection-rows flag.
                case TableItemRefFabricPieceProperties.LinkingRowPosition:
                    SetSingleShapesValues(fabricPieceViewModel, SingleShapesChanges.IsProtectionRowsUsed);
                    SetSingleShapesValues(fabricPieceViewModel, SingleShapesChanges.ProtectionRowsModuleWithComb);
                    SetSingleShapesValues(fabricPieceViewModel, SingleShapesChanges.ProtectionRowsModuleWithoutComb);
                    break;
                // Rotation angle changes are rejected here with an exception instead of being
                // pushed.
                case TableItemRefFabricPieceProperties.RotationAngle:
                    throw new Exception("Use UpdateFabricPieceRotationAngle");
                // These properties, and any value not listed at all, need no push to the single
                // shapes.
                case TableItemRefFabricPieceProperties.ShapeKind:
                case TableItemRefFabricPieceProperties.Description:
                case TableItemRefFabricPieceProperties.PositionAtBody:
                case TableItemRefFabricPieceProperties.ShapeTypeControlId:
                case TableItemRefFabricPieceProperties.KnittingTechnology:
                case TableItemRefFabricPieceProperties.GaugeId:
                case TableItemRefFabricPieceProperties.CountOfPiecesToKnit:
                case TableItemRefFabricPieceProperties.IsShapeWithSeparation:
                case TableItemRefFabricPieceProperties.IsShowAndUseShape:
                case TableItemRefFabricPieceProperties.IsPrintShape:
                case TableItemRefFabricPieceProperties.IsUnevenWidthAvailable:
                case TableItemRefFabricPieceProperties.IsUnevenFor1x1:
                case TableItemRefFabricPieceProperties.VerticalReferenceGradingPointKey:
                case TableItemRefFabricPieceProperties.LinkingRowStitchLengthKey:
                    break;
            }
        }

        /// <summary>
        /// Triggers the grading or line-shape recalculation of each single shape of the piece
        /// without copying any value.
        /// </summary>
        public void UpdateFabricPieceStartData(ITableItemFabricPieceViewModel fabricPieceViewModel)
        {
            SetSingleShapesValues(fabricPieceViewModel, SingleShapesChanges.StartData);
        }

        /// <summary>
        /// Protection-rows module changes map to the with-comb or without-comb flag; any other
        /// value does nothing.
        /// </summary>
        public void UpdateFabricPieceProperty(ITableItemFabricPieceViewModel fabricPieceViewModel,
            ProtectionRowsRefProperties changedValue)
        {
            switch (changedValue)
            {
                case ProtectionRowsRefProperties.WithCombKnittingElementOrNeedleAction:
                    SetSingleShapesValues(fabricPieceViewModel, SingleShapesChanges.ProtectionRowsModuleWithComb);
                    break;
                case ProtectionRowsRefProperties.WithoutCombKnittingElementOrNeedleAction:
                    SetSingleShapesValues(fabricPieceViewModel, SingleShapesChanges.ProtectionRowsModuleWithoutComb);
                    break;
            }
        }

        /// <summary>
        /// Copies a shape element into every size, together with the grading points of its main
        /// lines and origin and the dimensionings, mirrorings, groupings and control dimensionings
        /// among those points; returns the map from source to new grading point keys. The target
        /// defaults to the source's own piece.
        /// </summary>
        internal Dictionary<Key16, Key16> DuplicateShapeElementInternal(
            IShapeElementDataViewModel sourceShapeElementDataViewModel, Position<double> elementPosition, ITableItemFabricPieceViewModel? targetFabricPiece = null)
        {
            targetFabricPiece ??= sourceShapeElementDataViewModel.SingleShapeDataViewModel.FabricPieceViewModel;
            // IgnoreUpdate is saved and set to CalculationAndRasterize for the copying, then
            // restored before the final per-shape updates.
            var viewProcessing = Shaping.IgnoreUpdate;
            Shaping.IgnoreUpdate = Ignore.CalculationAndRasterize;
            // The z index is taken once, so every size's copy of the element gets the same sort
            // index.
            int sortIndex = Shaping.RearrangeBusinessInternal.GetNewFrontZIndexForShapeElement(targetFabricPiece,
                sourceShapeElementDataViewModel.ShapeElementType);
            var existingNewGpPairs = new Dictionary<Key16, Key16>();
            bool first = true;
            foreach (var singleShapeItem in sourceShapeElementDataViewModel.SingleShapeDataViewModel.FabricPieceViewModel
                         .GetSingleShapeViewModels())
            {
                // Each source single shape must hold an element with the source element's key;
                // otherwise a NullReferenceException ends the copy partway, with IgnoreUpdate
                // still set to CalculationAndRasterize.
                var sourceShapeElementDVM =
                    singleShapeItem.ShapeElementCollection.FirstOrDefault(se =>
                        se.Key.Key == sourceShapeElementDataViewModel.Key.Key);
                if (sourceShapeElementDVM == null)
                {
                    throw new NullReferenceException("Source shapeelement not found");
                }

                ISingleShapeDataViewModel targetSingleShape;
                if (false /* targetFabricPiece.ShapeCollectionViewModel.ShapeCollection.PatternProject.ProjectKind == PatternProjectKind.ManualLayouting (other version) */)
                {
                    targetSingleShape = targetFabricPiece.GetSingleShapeViewModels().FirstOrDefault(ssh => ReferenceEquals(ssh.ShapeSizeDataViewModel, singleShapeItem.ShapeSizeDataViewModel));
                    if (targetSingleShape == null)
                    {
                        throw new NullReferenceException("Target singleshapeitem not found");
                    }
                }
                else
                {
                    // The copy is placed into the first single shape of the target piece.
                    targetSingleShape = targetFabricPiece.GetSingleShapeViewModels().FirstOrDefault();
                }

                // Grading points, dimensionings and mirrorings are created only on the first pass;
                // later passes copy only the element itself, reusing the filled key map.
                if (first)
                {
                    var sourceGradingPointTable =
                        sourceShapeElementDataViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel
                            .GradingDataViewModel
                            .TableGradingPointViewModel;

                    // Main lines are visited in sort order, and each grading point is copied once
                    // even when several lines use it.
                    foreach (var sourceShapeLine in sourceShapeElementDataViewModel.TableItemShapeLineCollection
                                 .Where(itm => itm.IsMainLine).OrderBy(itm => itm.SortIndex))
                    {
                        var sgp = sourceShapeElementDataViewModel.SingleShapeDataViewModel.FabricPieceViewModel
                            .GetGradingPoints().FirstOrDefault(gp => gp.Key.Key == sourceShapeLine.GradingPointKey.Key);
                        if (sgp != null && !existingNewGpPairs.ContainsKey(sgp.Key))
                        {
                            CreateNewGp(sourceGradingPointTable, sgp, targetFabricPiece, existingNewGpPairs);
                        }
                    }

                    // CreateNewGp adds to the map with Dictionary.Add, which throws if this point
                    // was already copied as a main line point.
                    if (sourceShapeElementDataViewModel.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel !=
                        null)
                    {
                        // origin point is not a mainline point
                        CreateNewGp(sourceGradingPointTable,
                            sourceShapeElementDataViewModel.OriginShapeMarkPointViewModel
                                .TableItemGradingPointViewModel, targetFabricPiece, existingNewGpPairs);
                    }

                    // copy all dimensionings where start and end shapelinegp is part on new copied element
                    foreach (var dimensioning in sourceShapeElementDataViewModel.SingleShapeDataViewModel
                                 .ShapeCollectionViewModel.GradingDataViewModel.TableDimensioningViewModel.Items
                                 .ToList())
                    {
                        // Concrete dimensionings qualify only when both end points were copied;
                        // the new dimensioning keeps measurement, factor and offset, takes its
                        // orientation from the parent dimensioning, and uses the copied points.
                        var measurement = dimensioning.MeasurementOrFormulaBaseViewModel;
                        // check if the source element contains the copied gps for the measurement of the current dimensioning
                        foreach (var concreteDimensioning in dimensioning.ConcreteDimensioningCollection.Where(cd =>
                                         existingNewGpPairs.ContainsKey(cd.StartGradingPointKey) &&
                                         existingNewGpPairs.ContainsKey(cd.EndGradingPointKey)).ToList())
                        {
                            var start = existingNewGpPairs[concreteDimensioning.StartGradingPointKey];
                            var end = existingNewGpPairs[concreteDimensioning.EndGradingPointKey];
                            var startGradingPoint =
                                sourceGradingPointTable.Items.FirstOrDefault(itm => itm.Key.Equals(start));
                            var endGradingPoint =
                                sourceGradingPointTable.Items.FirstOrDefault(itm => itm.Key.Equals(end));
                            var dim = dimensioning.IsHorizontal;
                            var newDimeData = new NewDimensioningParameter
                            {
                                TableItemMeasurementOrFormulaViewModel = measurement,
                                StartGradingPointViewModel = startGradingPoint,
                                EndGradingPointViewModel = endGradingPoint,
                                IsDimensioningHorizontal = dim,
                                DimensioningFactor = concreteDimensioning.Factor,
                                DimensioningOffsetInView = concreteDimensioning.Offset
                            };
                            // Without the grading measurement business the cast is null,
                            // AddDimensioning is never called and every entry is skipped.
                            var measurementForGrading =
                                Shaping.MeasurementBusinessInternal as MeasurementBusinessForGrading;
                            var newDimensioning = measurementForGrading?.AddDimensioning(newDimeData);
                            if (newDimensioning == null)
                            {
                                continue;
                            }

                            // Per-size corrections are copied only where the new dimensioning's
                            // value for that size differs; First expects the new dimensioning to
                            // have an entry for every size the source has.
                            foreach (var newConcreteDimensioning in dimensioning.SizeSpecificDimensioningCollection)
                            {
                                var shapeSizeViewModel = newConcreteDimensioning.ShapeSizeDataViewModel;
                                if (!newDimensioning.SizeSpecificDimensioningCollection.First(itm => itm.ShapeSizeDataViewModel == shapeSizeViewModel)
                                        .CorrectionInCm.Equals(newConcreteDimensioning.CorrectionInCm))
                                {
                                    var correction = newConcreteDimensioning.CorrectionInCm;
                                    measurementForGrading.SetCorrectionInCm(newDimensioning, shapeSizeViewModel,
                                        correction);
                                }
                            }
                        }
                    }

                    // Mirror and position dependencies among the copied points are rebuilt with
                    // withUpdate false, in line with the suppressed update state.
                    Shaping.FabricPieceBusinessBaseInternal.DuplicateMirrorings(
                        sourceShapeElementDataViewModel.SingleShapeDataViewModel.FabricPieceViewModel,
                        existingNewGpPairs, false);
                    first = false;
                }

                // Runs for every size with the same sort index, key map and element position.
                Shaping.SingleShapeBusinessBaseInternal.DuplicateShapeElement(sourceShapeElementDVM,
                    targetSingleShape, sortIndex, existingNewGpPairs, elementPosition);
            }

            var sgpgSrcTable = sourceShapeElementDataViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel
                .GradingDataViewModel.TableGradingPointGroupingViewModel;
            var gpgDstTable = targetFabricPiece.ShapeCollectionViewModel.GradingDataViewModel
                .TableGradingPointGroupingViewModel;
            // A grouping is reproduced only when more than two of its points were copied: a
            // grouping of five with three copied gives a new grouping of three, one with two
            // copied gives none.
            foreach (var oldGroup in sgpgSrcTable.Items.ToList())
            {
                var groupVmItems = oldGroup.GradingPointCollection.Where(gp => existingNewGpPairs.ContainsKey(gp.Key))
                    .ToList();
                if (groupVmItems.Count > 2)
                {
                    var newGroup = gpgDstTable.CreateItem();
                    newGroup.Key = gpgDstTable.DataTable.GetNextFreeMainKey();
                    var newKeys = new List<Key16>();
                    foreach (var gpVM in groupVmItems)
                    {
                        newKeys.Add(existingNewGpPairs[gpVM.Key]);
                    }

                    newGroup.GradingPointKeys = newKeys.ToArray();
                    gpgDstTable.AddItem(newGroup);
                    // When only part of a grouping was copied, the grading grouping business
                    // recalculates the percentage values of the new grouping's members.
                    if (oldGroup.GradingPointCollection.Count != groupVmItems.Count)
                    {
                        if (Shaping.GradingPointGroupingBusiness is GradingPointGroupingBusinessForGrading gpgbg)
                        {
                            var newGroupVm = gpgDstTable.Items.First(gr => gr.Key.Key == newGroup.Key.Key);
                            gpgbg.SetPercentageValuesForGroupMembers(newGroupVm, true);
                        }
                    }
                }
            }

            Shaping.IgnoreUpdate = viewProcessing;

            // Each cast is null when Shaping holds the other kind of single-shape business, and
            // that update is then skipped for every target single shape.
            var gpgb = Shaping.SingleShapeBusinessBaseInternal as SingleShapeBusinessForGrading;
            var se = Shaping.SingleShapeBusinessBaseInternal as ISingleShapeBusinessForLineShape;
            foreach (var singleShapeViewModel in targetFabricPiece.GetSingleShapeViewModels())
            {
                gpgb?.UpdateSingleShapeForGrading(singleShapeViewModel, true, false, false);
                if (se != null)
                {
                    se.UpdateSingeShapeForLineShape(singleShapeViewModel);
                }
            }

            // Control dimensionings between two copied points are recreated after the updates;
            // they are added through the source piece's collection, with start and end looked up
            // by the copies' keys.
            foreach (var controlDimensioning in sourceShapeElementDataViewModel.SingleShapeDataViewModel
                         .ShapeCollectionViewModel.GradingDataViewModel.TableControlDimensioningViewModel.Items
                         .ToList())
            {
                var sourceControlDimensioningsCollection = sourceShapeElementDataViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel;

                if (existingNewGpPairs.ContainsKey(controlDimensioning.StartGradingPointKey) && existingNewGpPairs.ContainsKey(controlDimensioning.EndGradingPointKey))
                {
                    var start = sourceControlDimensioningsCollection.Items.FirstOrDefault(itm => itm.Key.Key == existingNewGpPairs[controlDimensioning.StartGradingPointKey].Key);
                    var end = sourceControlDimensioningsCollection.Items.FirstOrDefault(itm => itm.Key.Key == existingNewGpPairs[controlDimensioning.EndGradingPointKey].Key);
                    SetControlDimensioningInternal(sourceShapeElementDataViewModel.SingleShapeDataViewModel.FabricPieceViewModel, start, end,
                        controlDimensioning.IsHorizontal, controlDimensioning.Offset);
                }
            }

            return existingNewGpPairs;
        }

        /// <summary>
        /// Inserts a fabric piece from another item with its grading points and one copy of
        /// newSingleShape per size, keeping the incoming keys; key clashes throw ArgumentException,
        /// and the piece row is already added when a grading point clash is found.
        /// </summary>
        internal ITableItemFabricPieceViewModel AddNewFabricPiece(IShapeCollectionViewModel shapeCollectionViewModel,
            ITableItemFabricPieceViewModel tableItemFabricPiece, ISingleShapeData newSingleShape)
        {
            if (shapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.Items.Any(itm =>
                    itm.Key.Equals(tableItemFabricPiece.Key)))
            {
                throw new ArgumentException($"FabricPiece Key '{tableItemFabricPiece.Key}' already exists !");
            }

            var newTableItemFabricPiece =
                shapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.CreateItem();
            tableItemFabricPiece.DataItem.CopyTo(newTableItemFabricPiece, true);
            var newTableItemFabricPieceViewModel =
                shapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.AddItem(
                    newTableItemFabricPiece);

            foreach (var sourceGradingPoint in tableItemFabricPiece.GetGradingPoints())
            {
                if (shapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel.Items.Any(itm =>
                        itm.Key.Equals(sourceGradingPoint.Key)))
                {
                    throw new ArgumentException($"GradingPoint Key '{sourceGradingPoint.Key}' already exists !");
                }

                var newGradingPoint =
                    shapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel.CreateItem();
                sourceGradingPoint.DataItem.CopyTo(newGradingPoint, true);
                shapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel.AddItem(newGradingPoint);
            }

            // The single shape is saved once with the latest schema and loaded into a fresh single
            // shape for each size, so the sizes never share one instance.
            IStorageSchema storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
            storageSchema.LoadLatestSchema();
            var singleShapeData = newSingleShape.Save(storageSchema, new YElement("SingleShape"));
            // Stitch density keys are chosen from the collection's stitch density table instead of
            // taken over from the incoming item.
            newTableItemFabricPieceViewModel.StitchDensityStartKey =
                GetDensityKey(newTableItemFabricPieceViewModel, true);
            newTableItemFabricPieceViewModel.StitchDensityPatternKey =
                GetDensityKey(newTableItemFabricPieceViewModel, false);
            foreach (var sizeViewModel in shapeCollectionViewModel.ShapeSizeCollection)
            {
                // When Save returns null, no single shapes are added in any size.
                if (singleShapeData != null)
                {
                    var singleShapeCloned = shapeCollectionViewModel.ShapeCollection.CreateNewSingleShape();
                    singleShapeCloned.Load(singleShapeData);
                    // Each clone gets a unique single shape key and a new identity guid, so it
                    // differs from the saved source and from the other sizes' clones.
                    singleShapeCloned.Key = shapeCollectionViewModel.ShapeCollection.GetUniqueSingleShapeKey();
                    singleShapeCloned.ChangeIdentity(Guid.NewGuid());
                    sizeViewModel.ShapeSize.AddSingleShape(singleShapeCloned);
                    // The base element's origin is tied to the new piece's origin grading point,
                    // and shape lines are prepared only when a view model exists for this size.
                    if (singleShapeCloned.BaseShapeElement != null)
                    {
                        singleShapeCloned.BaseShapeElement.OriginGradingPointKey =
                            newTableItemFabricPieceViewModel.OriginGradingPointViewModel.Key;
                        var singleShapeViewModel =
                            newTableItemFabricPieceViewModel.GetSingleShapeViewModel(sizeViewModel);

                        if (singleShapeViewModel != null)
                        {
                            Shaping.SingleShapeBusinessBaseInternal.PrepareShapeLinesForUpdateForSingleShape(
                                singleShapeViewModel, true);
                        }
                    }
                }
            }

            // clear datatable if fabricpiece is new, because the needed data table values are internal part of the shape
            SetSingleShapesValues(newTableItemFabricPieceViewModel, SingleShapesChanges.Everything);

            SetSingleShapesStitchDensityToValues(shapeCollectionViewModel);
            return newTableItemFabricPieceViewModel;
        }

        /// <summary>
        /// creates a new fabric piece with new gp which set to default value 
        /// </summary>
        /// <param name="shapeCollectionViewModel"> The shapecollection</param>
        /// <param name="withStart">is the new fabricpiece between start mirrored gps</param>
        /// <param name="gradingViewPosition"></param>
        /// <returns></returns>
        internal ITableItemFabricPieceViewModel CreateFabricPieceInternal(IShapeCollectionViewModel shapeCollectionViewModel, bool withStart, Position<double> gradingViewPosition)
        {
            // The row is added straight to the data table and its view model is then found by key;
            // null is returned when no view model with that key appears.
            var fabricPieceTable = shapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.DataTable;
            var newFabricPieceTableItem = fabricPieceTable.CreateItem();
            newFabricPieceTableItem.Key = fabricPieceTable.GetNextFreeMainKey();
            // With translated text T and two existing names starting with T, the new name is T 3;
            // any name with that prefix counts, copies such as T 1 (1) included.
            newFabricPieceTableItem.Name = TranslationManager.Translation["NewSingleShapeType"].ToString();
            var existingFabricPieceViewModels = shapeCollectionViewModel.GradingDataViewModel
                .TableFabricPieceViewModel.Items.Where(item =>
                    item.Name.StartsWith(newFabricPieceTableItem.Name));
            newFabricPieceTableItem.Name = newFabricPieceTableItem.Name + " " +
                                           (existingFabricPieceViewModels.Count() + 1);
            // set needed values;
            newFabricPieceTableItem.StitchDensityPatternKey = new Key16(1);
            // Default densities are pattern key 1 and start key 2; a pattern colour key of 1 is
            // set only when the default fill is not empty.
            newFabricPieceTableItem.StitchDensityStartKey = new Key16(2);
            newFabricPieceTableItem.FillKnittingElementOrNeedleAction = new UnionKeKeyOrId(ConstantId.DefaultNeedleActionId);
            if (!newFabricPieceTableItem.FillKnittingElementOrNeedleAction.IsEmpty)
            {
                newFabricPieceTableItem.PatternColorKey = new Key16(1);
            }

            fabricPieceTable.Add(newFabricPieceTableItem);
            var fabricPiece = shapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.Items
                .FirstOrDefault(fp => fp.Key.Key == newFabricPieceTableItem.Key.Key);
            if (fabricPiece == null)
            {
                return null;
            }

            // Grading points are created once the view model exists; the vertical reference key is
            // then set to 1 on the data item.
            CreateGradingPointsForSingleShape(fabricPiece, withStart);
            fabricPiece.DataItem.VerticalReferenceGradingPointKey = new Key16(1);
            return fabricPiece;
        }

        /// <summary>
        /// True when a dimensioning of gp1 with the requested orientation has a concrete
        /// dimensioning starting or ending at gp2; keys are compared by their Key values, so
        /// separate Key16 instances with equal values match.
        /// </summary>
        internal bool IsDimensioningBetweenGps(ITableItemGradingPointViewModel gp1,
            ITableItemGradingPointViewModel gp2, bool isHorizontal)
        {
            foreach (var dim in Shaping.GradingPointBusinessInternal.GetDimensionings(gp1)
                         .Where(d => d.IsHorizontal == isHorizontal))
            {
                if (dim.ConcreteDimensioningCollection.Any(points =>
                        points.StartGradingPointKey.Key == gp2.Key.Key || points.EndGradingPointKey.Key == gp2.Key.Key))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Copies the collection-wide StitchDensityTo into every single shape of every size, not
        /// only those of one fabric piece.
        /// </summary>
        internal static void SetSingleShapesStitchDensityToValues(
            IShapeCollectionViewModel shapeCollectionViewModel)
        {
            var density = shapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel
                .StitchDensityTo;
            foreach (var singleShapeViewModel in shapeCollectionViewModel.ShapeSizeCollection.SelectMany(ss =>
                         ss.SingleShapeCollection))
            {
                singleShapeViewModel.StitchDensityTo = density;
            }
        }

        /// <summary>
        /// Pushes the selected fabric-piece values into each single shape of the piece; only
        /// FillElement, Color, StartData, StitchDensity and UnevenNumberedWidth are acted on here.
        /// Fills and colour are written only when they differ, while the last three also run the
        /// grading or line-shape update.
        /// </summary>
        internal void SetSingleShapesValues(ITableItemFabricPieceViewModel fabricPieceViewModel,
            SingleShapesChanges singleShapesChanges)
        {
            var gradingBusx = Shaping.SingleShapeBusinessBaseInternal as SingleShapeBusinessForGrading;
            var lineShapeBus = Shaping.SingleShapeBusinessBaseInternal as ISingleShapeBusinessForLineShape;
            foreach (var singleShapeViewModel in fabricPieceViewModel.GetSingleShapeViewModels())
            {
                // Fills
                if (singleShapesChanges.HasFlag(SingleShapesChanges.FillElement))
                {
                    if (singleShapeViewModel.FillKnittingElementOrNeedleAction !=
                        fabricPieceViewModel.FillKnittingElementOrNeedleAction)
                    {
                        singleShapeViewModel.FillKnittingElementOrNeedleAction =
                            fabricPieceViewModel.FillKnittingElementOrNeedleAction;
                    }

                    if (singleShapeViewModel.FillPatternElement != fabricPieceViewModel.FillPatternElement)
                    {
                        singleShapeViewModel.FillPatternElement = fabricPieceViewModel.FillPatternElement;
                    }
                }

                // Color
                if (singleShapesChanges.HasFlag(SingleShapesChanges.Color))
                {
                    if (singleShapeViewModel.SingleShape.FillColorKey.Key !=
                        fabricPieceViewModel.PatternColorKey.Key)
                    {
                        singleShapeViewModel.SingleShape.FillColorKey = fabricPieceViewModel.PatternColorKey;
                    }
                }

                // Startdata
                if (singleShapesChanges.HasFlag(SingleShapesChanges.StartData))
                {
                    gradingBusx?.UpdateSingleShapeForGrading(singleShapeViewModel, true, false, false);
                    if (lineShapeBus != null)
                    {
                        lineShapeBus.UpdateSingeShapeForLineShape(singleShapeViewModel);
                    }
                }

                // StitchDensity
                if (singleShapesChanges.HasFlag(SingleShapesChanges.StitchDensity))
                {
                    // Needles of the pattern density become X and rows become Y, and knitting
                    // ranges are adjusted to the new base density before the recalculation.
                    singleShapeViewModel.SingleShape.StitchDensityX =
                        fabricPieceViewModel.StitchDensityPatternViewModel.Needles;
                    singleShapeViewModel.SingleShape.StitchDensityY =
                        fabricPieceViewModel.StitchDensityPatternViewModel.Rows;
                    Shaping.SingleShapeBusinessBaseInternal.UpdateKnittingRangesForBaseStitchDensityChange(
                        singleShapeViewModel);
                    gradingBusx?.UpdateSingleShapeForGrading(singleShapeViewModel, true, false, false);
                    if (lineShapeBus != null)
                    {
                        lineShapeBus.UpdateSingeShapeForLineShape(singleShapeViewModel);
                    }
                }

                if (singleShapesChanges.HasFlag(SingleShapesChanges.UnevenNumberedWidth))
                {
                    // The flag is stored as 1 for true and 0 for false.
                    singleShapeViewModel.SingleShape.UnevenNumberedWidth =
                        (short)(fabricPieceViewModel.IsUnevenNumberedWidth ? 1 : 0);
                    gradingBusx?.UpdateSingleShapeForGrading(singleShapeViewModel, true, false, false);
                    if (lineShapeBus != null)
                    {
                        lineShapeBus.UpdateSingeShapeForLineShape(singleShapeViewModel);
                    }
                }
            }
        }

        /// <summary>
        /// Sets a shape mark to show the V-start knitting element for even or uneven processing,
        /// using the module from the project's module collection or localizing it from the
        /// repository first; if neither yields a key the mark is left unchanged.
        /// </summary>
        internal void GetVStartModule(ISingleShapeDataViewModel singleShapeDataViewModel, ITableItemShapeMarkViewModel shapeMarkViewModel,
            bool isForUnevenProcessing)
        {
            Guid keGuid;
            if (false /* singleShapeDataViewModel.ShapeData.PatternProject.ProjectKind == PatternProjectKind.IntarsiaShapingShape (other version) */ || false /* singleShapeDataViewModel.ShapeData.PatternProject.ProjectKind == PatternProjectKind.IntarsiaShapingPattern (other version) */)
            {
                keGuid = isForUnevenProcessing
                    ? ConstantId.StartVNeckUnevenNumberedKw
                    : ConstantId.StartVNeckEvenNumberedKw;
            }
            else
            {
                keGuid = isForUnevenProcessing
                    ? ConstantId.StartVNeckUnevenNumbered
                    : ConstantId.StartVNeckEvenNumbered;
            }

            IModuleCollection moduleCollection =
                singleShapeDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel
                    .ModuleCollectionViewModel
                    .ModuleCollection;
            // An existing module host with the chosen id is reused; otherwise the repository item
            // must be a knitting element with module data, and the key comes from the localized
            // module.
            var existingModule =
                moduleCollection.ModuleRegionHosts.FirstOrDefault(mod => mod.Module.Id == keGuid);
            KeKey16 moduleKey = KeKey16.Empty;
            if (existingModule == null)
            {
                var unknownModule = DependencyInjectionFactory.GetInstance<IRepositoryProvider>().GetItem(keGuid);
                if (unknownModule != null && unknownModule.RepositoryItemType == RepositoryItemType.KnittingElement)
                {
                    var moduleData = ((IRepositoryModule)unknownModule).ModuleData;
                    if (moduleData != null)
                    {
                        DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeKnittingElement(moduleData, moduleCollection, out var localizedModule, true);
                        if (localizedModule != null)
                        {
                            moduleKey = localizedModule.Key;
                        }
                    }
                }
            }
            else
            {
                moduleKey = existingModule.Module.Key;
            }

            // Still Empty means no module was found or localized, so nothing on the mark is
            // changed.
            if (moduleKey.Key == KeKey16.Empty.Key)
            {
                return;
            }

            // Offset X is 0 for uneven and -1 for even processing, with the mark anchored at the
            // left top.
            shapeMarkViewModel.MarkContentKind = MarkContentKind.KnittingElement;
            shapeMarkViewModel.KnittingElement = new UnionKeKeyOrId(moduleKey.UnFlaggedKey);
            shapeMarkViewModel.OffsetXInStitchesAtShapeLine = isForUnevenProcessing ? 0 : -1;
            shapeMarkViewModel.OffsetYInStitchesAtShapeLine = 0;
            shapeMarkViewModel.Alignment = ShapeSideAnchor.LeftTop;
        }

        /// <summary>
        /// Flood fills the 4-connected area of sourceIndex that contains (x, y) with targetIndex,
        /// using an explicit stack instead of recursion so large areas cannot overflow the call
        /// stack. Neighbours outside the grid read as -1 and stop the fill. sourceIndex and
        /// targetIndex must differ, otherwise filled cells keep matching and are pushed again
        /// without end.
        /// </summary>
        internal int Fill4Stack(int x,
            int y,
            byte sourceIndex,
            byte targetIndex,
            byte[] pixels,
            int width,
            int height)
        {
            // The count starts at 1 and grows per filled cell, so filling 10 cells returns 11 and
            // a non-matching start returns 1; size comparisons between regions are unaffected.
            var filledPixels = 1;
            var pixelStack = new Stack<Tuple<int, int>>();
            pixelStack.Push(new Tuple<int, int>(x, y));

            while (pixelStack.Count > 0)
            {
                var tuple = pixelStack.Pop();
                // Cells are checked when popped, not when pushed, so a cell may sit on the stack
                // several times but is filled only once.
                if (GetIndex(tuple.Item1, tuple.Item2, pixels, width, height) != sourceIndex)
                {
                    continue;
                }

                var xx = tuple.Item1;
                var yy = tuple.Item2;
                pixels[yy * width + xx] = targetIndex;
                pixelStack.Push(new Tuple<int, int>(xx, yy + 1));
                pixelStack.Push(new Tuple<int, int>(xx, yy - 1));
                pixelStack.Push(new Tuple<int, int>(xx + 1, yy));
                pixelStack.Push(new Tuple<int, int>(xx - 1, yy));
                filledPixels++;
            }

            return filledPixels;
        }

        /// <summary>
        /// Creates the fabric piece's origin grading point in the grading point data table.
        /// </summary>
        private void CreateGradingPointsForSingleShape(
            ITableItemFabricPieceViewModel fabricPieceViewModel, bool withStart)
        {
            var gpTable = fabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel
                .TableGradingPointViewModel.DataTable;
            var origGradingPoint = gpTable.CreateItem();
            // The origin key counts down from the top of the ushort range by fabric piece key:
            // piece key 3 gives 65532, so each piece gets its own origin key.
            origGradingPoint.Key = new Key16((ushort)(ushort.MaxValue - fabricPieceViewModel.Key.Key));
            origGradingPoint.FabricPieceKey = fabricPieceViewModel.Key;
            // origGradingPoint.OriginKind = OriginKind.OriginPoint; (other version: OriginKind holds no such value)
            origGradingPoint.ShapeTypeControlId = Guid.Empty;
            gpTable.Add(origGradingPoint);
            if (true /* fabricPieceViewModel.ShapeCollectionViewModel.ShapeCollection.PatternProject.ProjectKind !=
                PatternProjectKind.ManualLayouting (other version) */)
            {
                return;
            }

            var iter = withStart ? 4 : 3;
            for (int i = 0; i < iter; i++)
            {
                var gradingPoint1 = gpTable.CreateItem();
                gradingPoint1.Key = gpTable.GetNextFreeMainKey();
                gradingPoint1.FabricPieceKey = fabricPieceViewModel.Key;
                gpTable.Add(gradingPoint1);
                var gradingPoint2 = gpTable.CreateItem();
                gradingPoint2.Key = gpTable.GetNextFreeMainKey();
                gradingPoint2.FabricPieceKey = fabricPieceViewModel.Key;
                gpTable.Add(gradingPoint2);
                // create and set the needed gradingpointdependency for the link
                var linkdependency1 = gradingPoint1.CreateDependency(GradingPointDependendyKind.Mirror);
                linkdependency1.KindMirrorGradingPointMirrored = gradingPoint2.Key;
                linkdependency1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                gradingPoint1.AddDependency(linkdependency1);
                var linkdependency2 = gradingPoint2.CreateDependency(GradingPointDependendyKind.Mirror);
                linkdependency2.KindMirrorGradingPointMirrored = gradingPoint1.Key;
                linkdependency2.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                gradingPoint2.AddDependency(linkdependency2);
            }
        }

        /// <summary>
        /// Start density defaults to key 2 and pattern density to key 1; if the stitch density
        /// table has no item with that key the first item's key is used, and First throws when the
        /// table is empty.
        /// </summary>
        private Key16 GetDensityKey(ITableItemFabricPieceViewModel fabricPiece, bool isStart)
        {
            Key16 densityKey;
            if (isStart)
            {
                switch (fabricPiece.ShapeKind)
                {
                    // case SingleShapeKind.TwoEnclosedTwolevel: (other version)
                    // case SingleShapeKind.TwoGradedBordered: (other version)
                    // case SingleShapeKind.TwoEnclosedBordered: (other version)
                    //     densityKey = new Key16(3);
                    //     break;
                    // case SingleShapeKind.FourFree2x2: (other version)
                    // case SingleShapeKind.FourFree2x1: (other version)
                    //     densityKey = new Key16(5);
                    //     break;
                    default:
                        densityKey = new Key16(2);
                        break;
                }
            }
            else
            {
                densityKey = false /* fabricPiece.ShapeKind == SingleShapeKind.TwoEnclosedTwolevel (other version) */ ||
                             false /* fabricPiece.ShapeKind == SingleShapeKind.TwoGradedBordered (other version) */ ||
                             false /* fabricPiece.ShapeKind == SingleShapeKind.TwoEnclosedBordered (other version) */
                                ? new Key16(4)
                                : new Key16(1);
            }

            if (fabricPiece.ShapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel.Items.All(it =>
                    it.Key.Key != densityKey.Key))
            {
                densityKey = fabricPiece.ShapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel
                    .Items.First().Key;
            }

            return densityKey;
        }

        /// <summary>
        /// Copies a grading point into the target piece under a new free key with all dependencies
        /// removed, and records the pair; Dictionary.Add throws if the source key is already in the
        /// map, so callers check ContainsKey first.
        /// </summary>
        private void CreateNewGp(ITableGradingPointViewModel gradingPointTable,
            ITableItemGradingPointViewModel sourceGradingPointViewModel,
            ITableItemFabricPieceViewModel targetFabricPiece, Dictionary<Key16, Key16> existingNewGpPairs)
        {
            var newGradingPointE = gradingPointTable.CreateItem();
            newGradingPointE.Key = gradingPointTable.DataTable.GetNextFreeMainKey();
            sourceGradingPointViewModel.DataItem.CopyTo(newGradingPointE, false);
            newGradingPointE.RemoveAllDependencies();
            newGradingPointE.FabricPieceKey = targetFabricPiece.Key;
            gradingPointTable.AddItem(newGradingPointE);
            existingNewGpPairs.Add(sourceGradingPointViewModel.Key, newGradingPointE.Key);
        }

        /// <summary>
        /// Guesses the outside colour from the bitmap's edge pixels: the full top and bottom rows
        /// plus the left and right pixel of every other row.
        /// </summary>
        private Color? FindMostUsedBorderColor(WriteableBitmap bitmap)
        {
            var colorDictionary = new Dictionary<Color, int>();
            var blackColor = Color.FromRgb(102, 102, 102);
            var whiteColor = Color.FromRgb(192, 192, 192);
            for (int y = 0; y < bitmap.PixelHeight; y++)
            {
                for (int x = 0; x < bitmap.PixelWidth; x++)
                {
                    var color = bitmap.GetPixel(x, y);
                    // Two fixed grey values end the search at once when met on the edge, before
                    // any counting decides.
                    if (color.Equals(blackColor))
                    {
                        return blackColor;
                    }

                    if (color.Equals(whiteColor))
                    {
                        return whiteColor;
                    }

                    var newCount = colorDictionary.TryGetValue(color, out var foundCount) ? foundCount + 1 : 1;
                    colorDictionary[color] = newCount;
                    // if only the border must be insides
                    if (y != 0 && y != bitmap.PixelHeight - 1)
                    {
                        // In inner rows this jump moves x from the left edge to the last column:
                        // with width 10, x goes 0, then 8, the loop increment gives 9, and the
                        // next jump ends the row.
                        x += bitmap.PixelWidth - 2;
                    }
                }
            }

            // Ties keep the colour met first, since only a strictly larger count replaces it.
            var mostUsedColor = colorDictionary.First().Key;
            var mostUsedCount = colorDictionary[mostUsedColor];
            foreach (var keyValuePair in colorDictionary)
            {
                if (keyValuePair.Value > colorDictionary[mostUsedColor])
                {
                    mostUsedColor = keyValuePair.Key;
                    mostUsedCount = keyValuePair.Value;
                }
            }

            var sum = colorDictionary.Values.Sum();
            // The winner must cover at least 50.5 percent of the counted edge pixels: 60 of 100
            // returns it, 50 of 100 returns null.
            if ((mostUsedCount * 100.0 / sum) < 50.5) // in case two colors are used equaly
            {
                return null;
            }

            return mostUsedColor;
        }

        /// <summary>
        /// Builds the padded label grid and returns it holding two values: 3 for cells reachable
        /// from the outside frame, and targetIndex for the shape, including any holes enclosed by
        /// it.
        /// </summary>
        private byte[] DetectOutsideFormArea(int enlargedWidth, int enlargedHeight, WriteableBitmap bitmap,
            Color? color, ref byte targetIndex)
        {
            var enlargedByteArray = new byte[enlargedWidth * enlargedHeight];

            var sourceIndex = (byte)2;
            var obenIndex = (byte)3;
            var isNull = false;

            // With a black frame, black pixels are left unmarked like outside-colour pixels; only
            // other colours are marked as shape candidates.
            if (HasBlackM1Frame(bitmap))
            {
                var black = Color.FromRgb(0, 0, 0);
                for (var y = enlargedHeight - 2; y > 0; y--)
                {
                    for (var x = 1; x < enlargedWidth - 1; x++)
                    {
                        var col = bitmap.GetPixel(x - 1, y - 1);
                        if (col != color && col != black)
                        {
                            enlargedByteArray[y * enlargedWidth + x] = sourceIndex;
                            isNull = true;
                        }
                    }
                }
            }
            else
            {
                // Without a black frame only the outside colour is left unmarked; a null colour
                // compares unequal to every pixel, so all of them are marked.
                for (var y = enlargedHeight - 2; y > 0; y--)
                {
                    for (var x = 1; x < enlargedWidth - 1; x++)
                    {
                        var col = bitmap.GetPixel(x - 1, y - 1);
                        if (col != color)
                        {
                            enlargedByteArray[y * enlargedWidth + x] = sourceIndex;
                            isNull = true;
                        }
                    }
                }
            }

            // When no pixel was marked, or no outside colour is known, the whole inner area
            // becomes shape and targetIndex keeps the value passed in.
            if (!isNull || color == null)
            {
                for (var y = 1; y < enlargedHeight - 1; y++)
                {
                    for (var x = 1; x < enlargedWidth - 1; x++)
                    {
                        enlargedByteArray[y * enlargedWidth + x] = targetIndex;
                    }
                }
            }
            else
            {
                // Each marked region is flood filled with its own label starting at 4, and the
                // label of the largest region becomes targetIndex; labelling stops at 255 so byte
                // labels do not wrap, leaving any later regions unlabelled.
                var pixelCount = 0;
                var largestIndex = obenIndex;
                for (var y = 1; y < enlargedHeight - 1; y++)
                {
                    for (var x = 1; x < enlargedWidth - 1; x++)
                    {
                        if (enlargedByteArray[y * enlargedWidth + x] == sourceIndex)
                        {
                            obenIndex++;
                            var filledPixel =
                                Fill4Stack(x, y, sourceIndex, obenIndex, enlargedByteArray, enlargedWidth,
                                    enlargedHeight);
                            if (filledPixel > pixelCount)
                            {
                                pixelCount = filledPixel;
                                largestIndex = obenIndex;
                            }

                            if (obenIndex == 255)
                            {
                                break;
                            }
                        }
                    }

                    if (obenIndex == 255)
                    {
                        break;
                    }
                }

                targetIndex = largestIndex;
            }

            // Every cell but the chosen region is cleared to 0, so smaller regions join the
            // outside.
            for (var i = 0; i < enlargedByteArray.Length; i++)
            {
                if (enlargedByteArray[i] != targetIndex)
                {
                    enlargedByteArray[i] = 0;
                }
            }

            // Filling from the frame corner with 3 marks all outside cells connected to the frame;
            // every cell still not 3 becomes targetIndex, which closes holes enclosed by the
            // shape. targetIndex is 1 or at least 4 here, so it never collides with 3.
            Fill4Stack(0, 0, 0, 3, enlargedByteArray, enlargedWidth, enlargedHeight);
            for (var i = 0; i < enlargedByteArray.Length; i++)
            {
                if (enlargedByteArray[i] != 3)
                {
                    enlargedByteArray[i] = targetIndex;
                }
            }

            return enlargedByteArray;
        }

        /// <summary>
        /// Returns -1 for coordinates outside the grid, a value no byte label can equal.
        /// </summary>
        private static int GetIndex(int x, int y, byte[] pixels, int width, int height)
        {
            if (x < 0 || x >= width || y < 0 || y >= height)
            {
                return -1;
            }

            return pixels[y * width + x];
        }

        /// <summary>
        /// True when the whole top row or the whole rightmost column is pure black; the first
        /// non-black pixel found ends each scan.
        /// </summary>
        private static bool HasBlackM1Frame(WriteableBitmap bitmap)
        {
            var black = Color.FromRgb(0, 0, 0);

            var nonBlackFound = true;
            var nonBlackFound2 = true;
            for (var x = 0; x < bitmap.PixelWidth; x++)
            {
                if (bitmap.GetPixel(x, 0) != black)
                {
                    nonBlackFound = false;
                    break;
                }
            }

            for (var y = 0; y < bitmap.PixelHeight; y++)
            {
                if (bitmap.GetPixel(bitmap.PixelWidth - 1, y) != black)
                {
                    nonBlackFound2 = false;
                    break;
                }
            }

            if (nonBlackFound2 || nonBlackFound)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Traces the outline clockwise and returns the direction held at each step; a step either
        /// moves or only turns in place, so turns are listed too. With endsOnTop the walk starts
        /// heading Left and ends after the entry made at endPixel heading Right; otherwise it
        /// starts heading Top and ends after the entry made back at the start heading Left.
        /// </summary>
        internal static List<IFabricPieceBusinessBase.Direction> GetLeftSingleStepVectorsInStitches(
            byte[] enlargedByteArray, int width,
            byte targetIndex, out Position<int> startPixel, out Position<int> endPixel, bool endsOnTop = false)
        {
            startPixel = GetStartPixel(targetIndex, enlargedByteArray, width, endsOnTop);
            endPixel = endsOnTop
                ? GetEndPixel(targetIndex, enlargedByteArray, width, startPixel.X)
                : startPixel;

            var actPixel = startPixel;
            var direction = endsOnTop
                ? IFabricPieceBusinessBase.Direction.Left
                : IFabricPieceBusinessBase.Direction.Top;

            var singleStepVectors = new List<IFabricPieceBusinessBase.Direction>();
            bool search;
            do
            {
                // The stop test is evaluated before adding, so the entry at the stopping pixel is
                // still recorded.
                if (endsOnTop)
                {
                    search = actPixel.Equals(endPixel) &&
                             direction == IFabricPieceBusinessBase.Direction.Right;
                }
                else
                {
                    search = actPixel.Equals(startPixel) &&
                             direction == IFabricPieceBusinessBase.Direction.Left;
                }

                singleStepVectors.Add(direction);
                actPixel = GetNextPixelCoordinateClockwise(actPixel, ref direction, enlargedByteArray, width,
                    targetIndex);
            } while (!search);

            return singleStepVectors;
        }

        /// <summary>
        /// Traces anticlockwise from the start pixel to endPixel. If the cell right of the start
        /// belongs to the shape, the walk begins there heading Right, otherwise at the start
        /// heading Top; it stops as soon as endPixel is reached, so no entry is recorded at
        /// endPixel itself.
        /// </summary>
        internal static List<IFabricPieceBusinessBase.Direction> GetRightSingleStepVectorsInStitches(
            byte[] enlargedByteArray, int width,
            byte targetIndex, Position<int> startPixel, Position<int> endPixel)
        {
            var direction = IFabricPieceBusinessBase.Direction.Left;
            if (enlargedByteArray[startPixel.Y * width + (startPixel.X + 1)] == targetIndex)
            {
                direction = IFabricPieceBusinessBase.Direction.Right;
                startPixel = new Position<int>(startPixel.X + 1, startPixel.Y);
            }
            else
            {
                direction = IFabricPieceBusinessBase.Direction.Top;
            }

            var actPixel = startPixel;
            var singleStepVectors = new List<IFabricPieceBusinessBase.Direction>();
            do
            {
                singleStepVectors.Add(direction);
                actPixel = GetNextPixelCoordinateAntiClockwise(actPixel, ref direction, enlargedByteArray, width,
                    targetIndex);
            } while (actPixel != endPixel);

            return singleStepVectors;
        }

        /// <summary>
        /// Finds the lowest row holding a shape cell. Without endsOnTop it returns that row's
        /// leftmost shape cell; with it, the middle of the run starting there, so a run over x 3 to
        /// 8 gives x 5. (-1, -1) means the grid holds no shape cell.
        /// </summary>
        private static Position<int> GetStartPixel(byte targetIndex, byte[] enlargedByteArray,
            int enlargedWidth, bool endsOnTop = true)
        {
            var enlargedHeight = enlargedByteArray.Length / enlargedWidth;
            var startPixel = new Position<int>(-1, -1);
            var searchEnd = false;
            for (var y = enlargedHeight - 1; y >= 0; y--)
            {
                for (var x = 0; x < enlargedWidth; x++)
                {
                    if (enlargedByteArray[y * enlargedWidth + x] == targetIndex)
                    {
                        if (endsOnTop == false)
                        {
                            return new Position<int>(x, y);
                        }

                        startPixel = new Position<int>(x, y);
                        searchEnd = true;
                        break;
                    }
                }

                if (searchEnd)
                {
                    break;
                }
            }

            if (!searchEnd)
            {
                return new Position<int>(-1, -1);
            }

            var endX = startPixel.X;
            for (var x = startPixel.X + 1; x < enlargedWidth; x++)
            {
                if (enlargedByteArray[startPixel.Y * enlargedWidth + x] != targetIndex)
                {
                    break;
                }

                endX = x;
            }

            return new Position<int>((startPixel.X + endX) / 2, startPixel.Y);
        }

        /// <summary>
        /// Finds the top row holding a shape cell and the leftmost and rightmost shape cells in it;
        /// (-1, -1) means no shape cell exists.
        /// </summary>
        private static Position<int> GetEndPixel(byte targetIndex, byte[] enlargedByteArray,
            int enlargedWidth, int startX)
        {
            var enlargedHeight = enlargedByteArray.Length / enlargedWidth;
            var stackPixel = new Position<int>(-1, -1);
            var searchEnd = false;
            for (var y = 0; y < enlargedHeight; y++)
            {
                for (var x = 0; x < enlargedWidth; x++)
                {
                    if (enlargedByteArray[y * enlargedWidth + x] == targetIndex)
                    {
                        stackPixel = new Position<int>(x, y);
                        searchEnd = true;
                        break;
                    }
                }

                if (searchEnd)
                {
                    break;
                }
            }

            if (!searchEnd)
            {
                return new Position<int>(-1, -1);
            }

            var endX = stackPixel.X;
            for (var x = enlargedWidth - 1; x >= stackPixel.X; x--)
            {
                if (enlargedByteArray[stackPixel.Y * enlargedWidth + x] == targetIndex)
                {
                    endX = x;
                    break;
                }
            }

            // When startX lies within that span, start and end share a column: with span 4 to 20
            // and startX 10 the result is the first shape cell found scanning down column 10;
            // otherwise the middle of the run starting at the leftmost cell is used.
            if (startX >= stackPixel.X && startX <= endX)
            {
                for (var y = stackPixel.Y; y < enlargedByteArray.Length / enlargedWidth; y++)
                {
                    if (enlargedByteArray[y * enlargedWidth + startX] == targetIndex)
                    {
                        return new Position<int>(startX, y);
                    }
                }
            }

            endX = stackPixel.X;
            for (var x = stackPixel.X + 1; x < enlargedWidth; x++)
            {
                if (enlargedByteArray[stackPixel.Y * enlargedWidth + x] != targetIndex)
                {
                    break;
                }

                endX = x;
            }

            return new Position<int>((stackPixel.X + endX) / 2, stackPixel.Y);
        }

        /// <summary>
        /// Moves one step along the outline. Item1 and Item2 hold the diagonal offset, Item3 and
        /// Item4 the straight one; for Left these are up-left and up. A diagonal shape cell is
        /// taken with the direction value lowered by one; else a straight shape cell is taken
        /// keeping the direction; else the position stays and the value rises by one. The padding
        /// keeps every neighbour of a shape cell inside the array.
        /// </summary>
        private static Position<int> GetNextPixelCoordinateClockwise(Position<int> actPosition,
            ref IFabricPieceBusinessBase.Direction direction,
            byte[] enlargedByteArray, int width, byte targetIndex)
        {
            var directionDictionary1 = new Dictionary<IFabricPieceBusinessBase.Direction, Tuple<int, int, int, int>>
            {
                {IFabricPieceBusinessBase.Direction.Left, new Tuple<int, int, int, int>(-1, -1, 0, -1)},
                {IFabricPieceBusinessBase.Direction.Top, new Tuple<int, int, int, int>(1, -1, 1, 0)},
                {IFabricPieceBusinessBase.Direction.Right, new Tuple<int, int, int, int>(1, 1, 0, 1)},
                {IFabricPieceBusinessBase.Direction.Bottom, new Tuple<int, int, int, int>(-1, 1, -1, 0)}
            };
            var coordinates = directionDictionary1[direction];

            //first
            {
                var newX = actPosition.X + coordinates.Item1;
                var newY = actPosition.Y + coordinates.Item2;
                if (enlargedByteArray[newY * width + newX] == targetIndex)
                {
                    // The byte cast turns 0 - 1 into 255, and 255 % 4 is 3, so the turn wraps
                    // around the four values.
                    direction = (IFabricPieceBusinessBase.Direction)((byte)((byte)direction - 1) % 4);
                    return new Position<int>(newX, newY);
                }
            }

            //second
            {
                var newX = actPosition.X + coordinates.Item3;
                var newY = actPosition.Y + coordinates.Item4;
                if (enlargedByteArray[newY * width + newX] == targetIndex)
                {
                    return new Position<int>(newX, newY);
                }
            }

            direction = (IFabricPieceBusinessBase.Direction)((byte)((byte)direction + 1) % 4);
            return actPosition;
        }

        /// <summary>
        /// Mirror image of the clockwise step: a diagonal hit raises the direction value by one and
        /// no hit lowers it by one; for Left the diagonal is up-right and the straight offset is
        /// up.
        /// </summary>
        private static Position<int> GetNextPixelCoordinateAntiClockwise(Position<int> actPosition,
            ref IFabricPieceBusinessBase.Direction direction,
            byte[] enlargedByteArray, int width, byte targetIndex)
        {
            var directionDictionary = new Dictionary<IFabricPieceBusinessBase.Direction, Tuple<int, int, int, int>>
            {
                {IFabricPieceBusinessBase.Direction.Left, new Tuple<int, int, int, int>(1, -1, 0, -1)},
                {IFabricPieceBusinessBase.Direction.Bottom, new Tuple<int, int, int, int>(-1, -1, -1, 0)},
                {IFabricPieceBusinessBase.Direction.Right, new Tuple<int, int, int, int>(-1, 1, 0, 1)},
                {IFabricPieceBusinessBase.Direction.Top, new Tuple<int, int, int, int>(1, 1, 1, 0)}
            };
            var coordinates = directionDictionary[direction];

            //first
            {
                var newX = actPosition.X + coordinates.Item1;
                var newY = actPosition.Y + coordinates.Item2;
                if (enlargedByteArray[newY * width + newX] == targetIndex)
                {
                    direction = (IFabricPieceBusinessBase.Direction)((byte)((byte)direction + 1) % 4);
                    return new Position<int>(newX, newY);
                }
            }

            //second
            {
                var newX = actPosition.X + coordinates.Item3;
                var newY = actPosition.Y + coordinates.Item4;
                if (enlargedByteArray[newY * width + newX] == targetIndex)
                {
                    return new Position<int>(newX, newY);
                }
            }

            // As in the clockwise step, the byte cast makes 0 - 1 wrap to 3.
            direction = (IFabricPieceBusinessBase.Direction)((byte)((byte)direction - 1) % 4);
            return actPosition;
        }
    }
}
