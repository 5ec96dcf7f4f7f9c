/*
 * Manages groups of grading points inside one fabric piece during grading: it checks, creates,
 * dissolves, extends and shrinks groups, moves them, and stretches them with grasper handles. Each
 * group is a row in the grading-point-grouping table, and that row's GradingPointKeys array lists
 * the members. After membership changes, SetPercentageValuesForGroupMembers stores each member's
 * relative place inside the group's bounding rectangle, and the fabric piece's single shapes are
 * refreshed through the Shaping object. Scaling reads those stored percentages, so they must be
 * set before ScaleGradingPointGroupInternal runs. Overloads that take shape elements first add the
 * elements' points to the list, then call the plain overload.
 */
namespace Phx.Components.Business
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using Phx.Components.Business.Extensions;
    using Phx.Components.Business.Grading;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.Shape;
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.ViewModelFactory;
    using Phx.Components.ViewModelFactory.Base.Table.TableItem;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
    using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;

    /// <summary>
    /// Grading-mode implementation of the grouping rules. Every model change goes through the
    /// ShapingGrading given to the constructor, using its single-shape and grading-point business
    /// objects.
    /// </summary>
    internal class GradingPointGroupingBusinessForGrading : GradingPointGroupingBusinessBase, IGradingPointGroupingBusinessForGrading
    {
        /// <summary>
        /// Passes the grading shaping to the base, which lets the Shaping property below cast it
        /// back to its grading type.
        /// </summary>
        internal GradingPointGroupingBusinessForGrading(ShapingGrading shaping)
            : base(shaping)
        {
        }

        /// <summary>
        /// Hides the base property with the grading type. Because the constructor only accepts a
        /// ShapingGrading, the 'as' cast returns that same instance and not null.
        /// </summary>
        public new ShapingGrading Shaping => base.Shaping as ShapingGrading;

        public bool CanGradingPointsBeGrouped(IReadOnlyList<ITableItemGradingPointViewModel> gradingPointViewModelsToGroup)
        {
            // Passes null as the existing group, so the internal check rejects any point that
            // already belongs to a group. The full rule set lives in
            // CanGradingPointsBeGroupedInternal.
            return this.CanGradingPointsBeGroupedInternal(gradingPointViewModelsToGroup, null);
        }

        public bool CanGradingPointsBeGrouped(IReadOnlyList<ITableItemGradingPointViewModel> gradingPointViewModelsToGroup, IReadOnlyList<IShapeElementDataViewModel> shapeElementDataViewModelsToGroup)
        {
            // Adds points from the chosen shape elements to the selection, then runs the same
            // check. A null list in either argument gives false rather than an exception.
            if (shapeElementDataViewModelsToGroup == null)
            {
                return false;
            }

            if (gradingPointViewModelsToGroup == null)
            {
                return false;
            }

            // Copied into a new list so that points added from shape elements do not change the
            // caller's list, and so that Contains can filter out duplicates.
            var allGradingPointsToGroup = gradingPointViewModelsToGroup.ToList();

            // Each element contributes every grading point on its shape lines. Lines without a
            // grading point are skipped, and points already in the list are not added twice.
            foreach (var shapeElementDataVm in shapeElementDataViewModelsToGroup)
            {
                foreach (var shapeLineGradingPoint in shapeElementDataVm.TableItemShapeLineCollection
                    .Where(sl => sl.TableItemGradingPointViewModel != null)
                    .Select(l => l.TableItemGradingPointViewModel))
                {
                    if (!allGradingPointsToGroup.Contains(shapeLineGradingPoint))
                    {
                        allGradingPointsToGroup.Add(shapeLineGradingPoint);
                    }
                }

                // When the element has lines marked LeftHalf and also lines marked RightHalf for
                // its main line, the grading point of its origin mark point is added too, unless
                // it is already present.
                if (shapeElementDataVm.TableItemShapeLineCollection.Any(sl => sl.LineLocationForMainLine == LineLocation.LeftHalf))
                {
                    if (shapeElementDataVm.TableItemShapeLineCollection.Any(sl => sl.LineLocationForMainLine == LineLocation.RightHalf)
                        && !allGradingPointsToGroup.Contains(shapeElementDataVm.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel))
                    {
                        allGradingPointsToGroup.Add(shapeElementDataVm.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel);
                    }
                }
            }

            // Null again for the existing group, so the widened set must consist only of ungrouped
            // points.
            return this.CanGradingPointsBeGroupedInternal(allGradingPointsToGroup, null);
        }

        /// <summary>
        /// Creates a new group row that holds all given points and returns its view model. It
        /// returns null when the input is empty or when any point is already grouped. It does not
        /// run CanGradingPointsBeGroupedInternal; the only rule it enforces itself is the IsGrouped
        /// check.
        /// </summary>
        public ITableItemGradingPointGroupingViewModel GroupGradingPoints(IEnumerable<ITableItemGradingPointViewModel> gradingPointViewModelsToGroup)
        {
            // Materialised once because the sequence is read several times below.
            var allGradingPointsToGroup = gradingPointViewModelsToGroup.ToList();
            if (!allGradingPointsToGroup.Any())
            {
                return null;
            }

            var firstGradingPointViewModelToGroup = allGradingPointsToGroup.First();
            // The grouping table is reached through the first point's shape collection and is used
            // for the whole group.
            var tableGradingPointGroupingViewModel = allGradingPointsToGroup.First().ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointGroupingViewModel;
            var newItem = tableGradingPointGroupingViewModel.CreateItem();
            // The new row takes the next free main key from the table data before any member is
            // checked.
            newItem.Key = tableGradingPointGroupingViewModel.DataTable.GetNextFreeMainKey();

            var newKeys = new List<Key16>();
            // Member keys are collected in input order. A single already grouped point ends the
            // call with null before AddItem, so the created item is never added to the table.
            foreach (var gradingPoint in allGradingPointsToGroup)
            {
                if (gradingPoint.IsGrouped)
                {
                    return null;
                }

                newKeys.Add(gradingPoint.Key);
            }

            // The keys are written before AddItem, so the row enters the table with its full
            // member list.
            newItem.GradingPointKeys = newKeys.ToArray();
            tableGradingPointGroupingViewModel.AddItem(newItem);
            // Percentages are computed once the row is in the table, on the group view model
            // fetched through the first point. This gives every member its relative position in
            // each single shape of the piece.
            this.SetPercentageValuesForGroupMembers(firstGradingPointViewModelToGroup.GetGradingPointGroupingViewModel());
            // Every single shape of the first point's fabric piece is refreshed after the
            // membership change, using the same flag pattern as the other membership operations.
            foreach (var singleShapeVm in firstGradingPointViewModelToGroup.FabricPieceViewModel.GetSingleShapeViewModels())
            {
                this.Shaping.SingleShapeBusinessBaseInternal.UpdateSingleShapeForGrading(singleShapeVm, false, true, false);
            }

            // The returned view model is looked up again through the first point rather than taken
            // from newItem.
            return allGradingPointsToGroup.First().GetGradingPointGroupingViewModel();
        }

        public ITableItemGradingPointGroupingViewModel GroupGradingPoints(IEnumerable<ITableItemGradingPointViewModel> gradingPointViewModelsToGroup, IEnumerable<IShapeElementDataViewModel> shapeElementViewModelsToGroup)
        {
            // Same widening as the shape-element overload of CanGradingPointsBeGrouped, with no
            // IsGrouped filter. A grouped point pulled in from an element therefore makes the
            // plain overload return null.
            var allGradingPointsToGroup = gradingPointViewModelsToGroup.ToList();

            foreach (var shapeElementDataVm in shapeElementViewModelsToGroup)
            {
                foreach (var shapeLineGradingPoint in shapeElementDataVm.TableItemShapeLineCollection
                    .Where(sl => sl.TableItemGradingPointViewModel != null)
                    .Select(l => l.TableItemGradingPointViewModel))
                {
                    if (!allGradingPointsToGroup.Contains(shapeLineGradingPoint))
                    {
                        allGradingPointsToGroup.Add(shapeLineGradingPoint);
                    }
                }

                if (shapeElementDataVm.TableItemShapeLineCollection.Any(sl => sl.LineLocationForMainLine == LineLocation.LeftHalf))
                {
                    if (shapeElementDataVm.TableItemShapeLineCollection.Any(sl => sl.LineLocationForMainLine == LineLocation.RightHalf)
                        && !allGradingPointsToGroup.Contains(shapeElementDataVm.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel))
                    {
                        allGradingPointsToGroup.Add(shapeElementDataVm.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel);
                    }
                }
            }

            return this.GroupGradingPoints(allGradingPointsToGroup);
        }

        /// <summary>
        /// Dissolves whole groups. Each listed row has its key array emptied and is then removed.
        /// Afterwards each single shape of every affected fabric piece is refreshed once.
        /// </summary>
        public void UnGroupGradingPoints(IEnumerable<ITableItemGradingPointGroupingViewModel> gradingPointGroupingViewModelsToUnGroup)
        {
            if (gradingPointGroupingViewModelsToUnGroup == null)
            {
                return;
            }

            // Null or empty input returns before anything is read or changed.
            var gradingPointGroupingVmsToUnGroup = gradingPointGroupingViewModelsToUnGroup.ToList();
            if (!gradingPointGroupingVmsToUnGroup.Any())
            {
                return;
            }

            var singleShapeVmsToUpdate = new List<ISingleShapeDataViewModel>();
            // Shapes to refresh are gathered from each group's first member while the rows still
            // exist. The list keeps each single shape only once, even when two groups share a
            // fabric piece.
            foreach (var groupVm in gradingPointGroupingVmsToUnGroup)
            {
                foreach (var singleShapeVm in groupVm.GradingPointCollection.First().FabricPieceViewModel.GetSingleShapeViewModels())
                {
                    if (!singleShapeVmsToUpdate.Contains(singleShapeVm))
                    {
                        singleShapeVmsToUpdate.Add(singleShapeVm);
                    }
                }
            }

            var gradingPointGroupingViewModel = gradingPointGroupingVmsToUnGroup.First();

            // An empty first group ends the call before any row is removed, because the table is
            // reached through that group's first member.
            if (!gradingPointGroupingViewModel.GradingPointCollection.Any())
            {
                return;
            }

            // One table, taken from the first group, serves every group in the list.
            var tableGradingPointGrouping = gradingPointGroupingViewModel.GradingPointCollection.First().ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointGroupingViewModel.DataTable;
            foreach (var gradingPointGroupingVm in gradingPointGroupingVmsToUnGroup)
            {
                // The member keys on the row are cleared before the row leaves the table, so the
                // row holds no members at the moment it is removed.
                tableGradingPointGrouping[gradingPointGroupingVm.Key].GradingPointKeys = Array.Empty<Key16>();
                tableGradingPointGrouping.Remove(gradingPointGroupingVm.Key);
            }

            // The refresh runs once per distinct single shape, after all rows are gone.
            foreach (var singleShapeVm in singleShapeVmsToUpdate)
            {
                this.Shaping.SingleShapeBusinessBaseInternal.UpdateSingleShapeForGrading(singleShapeVm, false, true, false);
            }
        }

        /// <summary>
        /// Moves the members of several groups by one offset in cm on the given single shape. It
        /// returns false without moving anything when the list is empty, or when any member's
        /// position is fixed in all sizes on an axis that has a non-zero delta.
        /// </summary>
        public bool MoveGradingPointGroupings(IEnumerable<ITableItemGradingPointGroupingViewModel> gradingPointGroupingViewModelsToMove, ISingleShapeDataViewModel singleShapeVm, double deltaInCmX, double deltaInCmY)
        {
            if (!gradingPointGroupingViewModelsToMove.Any())
            {
                return false;
            }

            var gradingPointsToMove = new List<ITableItemGradingPointViewModel>();
            foreach (var gradingPointGroupingVmToMove in gradingPointGroupingViewModelsToMove.ToList())
            {
                foreach (var gradingPointViewModel in gradingPointGroupingVmToMove.GradingPointCollection.ToList())
                {
                    // An axis whose delta is exactly zero is not checked, so a point fixed only in
                    // X can still be moved purely in Y. Example: deltaX 0 and deltaY 1.5 with an
                    // X-fixed member passes; deltaX 0.2 with the same member returns false.
                    if (!deltaInCmX.Equals(0) && gradingPointViewModel.GetRefPositionInfoBaseVm(singleShapeVm.ShapeSizeDataViewModel).IsAbsolutePositionXFixedAllSizes)
                    {
                        return false;
                    }

                    if (!deltaInCmY.Equals(0) && gradingPointViewModel.GetRefPositionInfoBaseVm(singleShapeVm.ShapeSizeDataViewModel).IsAbsolutePositionYFixedAllSizes)
                    {
                        return false;
                    }

                    gradingPointsToMove.Add(gradingPointViewModel);
                }
            }

            // All collected points move in a single call after every check has passed, so a
            // rejection above leaves every group where it was.
            this.Shaping.SingleShapeBusiness.MoveGradingPointsForGrading(singleShapeVm, gradingPointsToMove, deltaInCmX, deltaInCmY, null);

            return true;
        }

        /// <summary>
        /// Moves one group by a point offset. It has no fixed-axis check of its own and returns
        /// false only for a null group or one without members.
        /// </summary>
        public bool MoveGradingPointGrouping(ITableItemGradingPointGroupingViewModel gradingPointGroupingViewModelToMove, ISingleShapeDataViewModel singleShapeVm, Point offset)
        {
            if (gradingPointGroupingViewModelToMove == null)
            {
                return false;
            }

            // GetGradingPointsToMove returns every member of the group as a new list.
            var gradingPointsToMove = GetGradingPointsToMove(offset.X, offset.Y, gradingPointGroupingViewModelToMove);

            if (gradingPointsToMove == null || !gradingPointsToMove.Any())
            {
                return false;
            }

            this.Shaping.SingleShapeBusiness.MoveGradingPointsForGrading(singleShapeVm, gradingPointsToMove, offset.X, offset.Y, null);
            return true;
        }

        /// <summary>
        /// Returns the grasper handles with which the group may be stretched on this single shape.
        /// Starting from All, handles are removed when members are fixed, when a dimension joins
        /// two members, or when a single leading fixed point lies on an edge of the group's
        /// rectangle. An empty group gives None.
        /// </summary>
        public GradingPointGroupingGrasperPositions GetGradingPointGroupScalingDirections(ISingleShapeDataViewModel singeShapeVm, ITableItemGradingPointGroupingViewModel group)
        {
            if (!group.GradingPointCollection.Any())
            {
                return GradingPointGroupingGrasperPositions.None;
            }

            var res = GradingPointGroupingGrasperPositions.All;

            // The dimensioning table is used below to find dimensions that join two members of
            // this group.
            var dimTableVm = singeShapeVm.ShapeCollectionViewModel.GradingDataViewModel.TableDimensioningViewModel;

            // check for every gp if his x or y is fixed in any size
            // if yes check his connected dependent gp's
            // if there is only one gp with a fixed x or y position in a group, he is the leading gp and there is no limitation in stretching direction
            var isFixedXPositionInAnyForGroup = false;
            var isFixedYPositionInAnyForGroup = false;
            // Set when a dimension joins two members of the same group. As the loop below assigns
            // them, a horizontal dimension sets the vertical-axis flag and a non-horizontal one
            // sets the horizontal-axis flag.
            var isDimensionedOnVerticalAxis = false;
            var isDimensionedOnHorizontalAxis = false;

            // The first member found with X fixed in all sizes becomes the leading point for X,
            // and likewise for Y. Its position later decides which side's handles are dropped.
            var firstLeadingGradingPointXPositionFixed = (ITableItemGradingPointViewModel)null;
            var firstLeadingGradingPointYPositionFixed = (ITableItemGradingPointViewModel)null;

            foreach (var gpVm in group.GradingPointCollection.ToList())
            {
                var gpPositionProperties = gpVm.GetRefPositionInfoBaseVm(singeShapeVm.ShapeSizeDataViewModel);
                if (gpPositionProperties.IsAbsolutePositionXFixedAllSizes)
                {
                    // A second X-fixed member makes the whole group count as X-fixed. The
                    // exception is when both it and the leading point are last grading points and
                    // both come from a shape element base; that pair is tolerated.
                    if (firstLeadingGradingPointXPositionFixed != null)
                    {
                        if (!this.Shaping.GradingPointBusinessInternal.IsLastGradingPoint(gpVm)
                            || !this.Shaping.GradingPointBusinessInternal.IsLastGradingPoint(firstLeadingGradingPointXPositionFixed)
                            || !this.Shaping.GradingPointBusinessInternal.IsFromShapeElementBase(gpVm)
                            || !this.Shaping.GradingPointBusinessInternal.IsFromShapeElementBase(firstLeadingGradingPointXPositionFixed))
                        {
                            isFixedXPositionInAnyForGroup = true;
                        }
                    }
                    else
                    {
                        firstLeadingGradingPointXPositionFixed = gpVm;
                    }
                }

                if (gpPositionProperties.IsAbsolutePositionYFixedAllSizes)
                {
                    if (firstLeadingGradingPointYPositionFixed != null)
                    {
                        if (!this.Shaping.GradingPointBusinessInternal.IsLastGradingPoint(gpVm)
                            || !this.Shaping.GradingPointBusinessInternal.IsLastGradingPoint(firstLeadingGradingPointYPositionFixed)
                            || !this.Shaping.GradingPointBusinessInternal.IsFromShapeElementBase(gpVm)
                            || !this.Shaping.GradingPointBusinessInternal.IsFromShapeElementBase(firstLeadingGradingPointYPositionFixed))
                        {
                            isFixedYPositionInAnyForGroup = true;
                        }
                    }
                    else
                    {
                        firstLeadingGradingPointYPositionFixed = gpVm;
                    }
                }

                // First collects the dimensioning rows that have at least one concrete dimension
                // starting or ending at this member. Then it scans those rows again for the
                // matching concrete dimensions.
                var dimTableItems = new List<ITableItemDimensioningViewModel>();
                foreach (var dimTableItem in dimTableVm.Items)
                {
                    if (dimTableItem.ConcreteDimensioningCollection.Any(
                        itm => itm.StartGradingPointKey.Key == gpVm.Key.Key || itm.EndGradingPointKey.Key == gpVm.Key.Key))
                    {
                        dimTableItems.Add(dimTableItem);
                    }
                }

                foreach (var dimTableItem in dimTableItems)
                {
                    var dimIsHorizontal = dimTableItem.IsHorizontal;

                    foreach (var concreteDimesioningVm in dimTableItem.ConcreteDimensioningCollection)
                    {
                        if (concreteDimesioningVm.StartGradingPointKey.Key == gpVm.Key.Key ||
                            concreteDimesioningVm.EndGradingPointKey.Key == gpVm.Key.Key)
                        {
                            // Picks the end of the dimension that is not this member. Only
                            // dimensions whose other end lies in the same group restrict the
                            // group.
                            var otherEndPoint = concreteDimesioningVm.StartGradingPointKey.Key == gpVm.Key.Key ? concreteDimesioningVm.EndGradingPointViewModel : concreteDimesioningVm.StartGradingPointViewModel;
                            if (otherEndPoint.GetGradingPointGroupingViewModel() == gpVm.GetGradingPointGroupingViewModel())
                            {
                                if (dimIsHorizontal)
                                {
                                    isDimensionedOnVerticalAxis = true;
                                }
                                else
                                {
                                    isDimensionedOnHorizontalAxis = true;
                                }
                            }
                        }
                    }
                }
            }

            // Each mask below is all eight handles minus one. Applied in turn they remove
            // MiddleRight, MiddleLeft, TopRight, TopLeft, BottomRight and BottomLeft, so of the
            // eight handles only TopMiddle and BottomMiddle remain.
            if (isFixedXPositionInAnyForGroup || isDimensionedOnVerticalAxis)
            {
                res &= GradingPointGroupingGrasperPositions.BottomLeft | GradingPointGroupingGrasperPositions.BottomMiddle | GradingPointGroupingGrasperPositions.BottomRight | GradingPointGroupingGrasperPositions.MiddleLeft | GradingPointGroupingGrasperPositions.TopLeft | GradingPointGroupingGrasperPositions.TopMiddle | GradingPointGroupingGrasperPositions.TopRight;
                res &= GradingPointGroupingGrasperPositions.BottomLeft | GradingPointGroupingGrasperPositions.BottomMiddle | GradingPointGroupingGrasperPositions.BottomRight | GradingPointGroupingGrasperPositions.MiddleRight | GradingPointGroupingGrasperPositions.TopLeft | GradingPointGroupingGrasperPositions.TopMiddle | GradingPointGroupingGrasperPositions.TopRight;
                res &= GradingPointGroupingGrasperPositions.BottomLeft | GradingPointGroupingGrasperPositions.BottomMiddle | GradingPointGroupingGrasperPositions.BottomRight | GradingPointGroupingGrasperPositions.MiddleLeft | GradingPointGroupingGrasperPositions.MiddleRight | GradingPointGroupingGrasperPositions.TopLeft | GradingPointGroupingGrasperPositions.TopMiddle;
                res &= GradingPointGroupingGrasperPositions.BottomLeft | GradingPointGroupingGrasperPositions.BottomMiddle | GradingPointGroupingGrasperPositions.BottomRight | GradingPointGroupingGrasperPositions.MiddleLeft | GradingPointGroupingGrasperPositions.MiddleRight | GradingPointGroupingGrasperPositions.TopMiddle | GradingPointGroupingGrasperPositions.TopRight;
                res &= GradingPointGroupingGrasperPositions.BottomLeft | GradingPointGroupingGrasperPositions.BottomMiddle | GradingPointGroupingGrasperPositions.MiddleLeft | GradingPointGroupingGrasperPositions.MiddleRight | GradingPointGroupingGrasperPositions.TopLeft | GradingPointGroupingGrasperPositions.TopMiddle | GradingPointGroupingGrasperPositions.TopRight;
                res &= GradingPointGroupingGrasperPositions.BottomMiddle | GradingPointGroupingGrasperPositions.BottomRight | GradingPointGroupingGrasperPositions.MiddleLeft | GradingPointGroupingGrasperPositions.MiddleRight | GradingPointGroupingGrasperPositions.TopLeft | GradingPointGroupingGrasperPositions.TopMiddle | GradingPointGroupingGrasperPositions.TopRight;
            }

            // Same pattern for Y: the masks remove TopMiddle, BottomMiddle and the four corners,
            // leaving MiddleLeft and MiddleRight. If both this block and the one above run, none
            // of the eight handles is left.
            if (isFixedYPositionInAnyForGroup || isDimensionedOnHorizontalAxis)
            {
                res &= GradingPointGroupingGrasperPositions.BottomLeft | GradingPointGroupingGrasperPositions.BottomMiddle | GradingPointGroupingGrasperPositions.BottomRight | GradingPointGroupingGrasperPositions.MiddleLeft | GradingPointGroupingGrasperPositions.MiddleRight | GradingPointGroupingGrasperPositions.TopLeft | GradingPointGroupingGrasperPositions.TopRight;
                res &= GradingPointGroupingGrasperPositions.BottomLeft | GradingPointGroupingGrasperPositions.BottomRight | GradingPointGroupingGrasperPositions.MiddleLeft | GradingPointGroupingGrasperPositions.MiddleRight | GradingPointGroupingGrasperPositions.TopLeft | GradingPointGroupingGrasperPositions.TopMiddle | GradingPointGroupingGrasperPositions.TopRight;
                res &= GradingPointGroupingGrasperPositions.BottomLeft | GradingPointGroupingGrasperPositions.BottomMiddle | GradingPointGroupingGrasperPositions.BottomRight | GradingPointGroupingGrasperPositions.MiddleLeft | GradingPointGroupingGrasperPositions.MiddleRight | GradingPointGroupingGrasperPositions.TopLeft | GradingPointGroupingGrasperPositions.TopMiddle;
                res &= GradingPointGroupingGrasperPositions.BottomLeft | GradingPointGroupingGrasperPositions.BottomMiddle | GradingPointGroupingGrasperPositions.BottomRight | GradingPointGroupingGrasperPositions.MiddleLeft | GradingPointGroupingGrasperPositions.MiddleRight | GradingPointGroupingGrasperPositions.TopMiddle | GradingPointGroupingGrasperPositions.TopRight;
                res &= GradingPointGroupingGrasperPositions.BottomLeft | GradingPointGroupingGrasperPositions.BottomMiddle | GradingPointGroupingGrasperPositions.MiddleLeft | GradingPointGroupingGrasperPositions.MiddleRight | GradingPointGroupingGrasperPositions.TopLeft | GradingPointGroupingGrasperPositions.TopMiddle | GradingPointGroupingGrasperPositions.TopRight;
                res &= GradingPointGroupingGrasperPositions.BottomMiddle | GradingPointGroupingGrasperPositions.BottomRight | GradingPointGroupingGrasperPositions.MiddleLeft | GradingPointGroupingGrasperPositions.MiddleRight | GradingPointGroupingGrasperPositions.TopLeft | GradingPointGroupingGrasperPositions.TopMiddle | GradingPointGroupingGrasperPositions.TopRight;
            }

            // A single leading fixed point does not block its axis. Instead, the handles on the
            // side where that point sits are dropped. The rectangle here is built from target
            // positions.
            if (firstLeadingGradingPointXPositionFixed != null || firstLeadingGradingPointYPositionFixed != null)
            {
                var surRect = this.GetSurroundingRectangleForSize(singeShapeVm, group, true);
                if (firstLeadingGradingPointXPositionFixed != null && !isFixedXPositionInAnyForGroup)
                {
                    var gpProp = firstLeadingGradingPointXPositionFixed.GetRefPositionInfoBaseVm(singeShapeVm.ShapeSizeDataViewModel);
                    // A leading point on the minimum-X edge removes BottomLeft, MiddleLeft and
                    // TopLeft. A point on the maximum-X edge removes BottomRight, MiddleRight and
                    // TopRight in the else branch. A point strictly inside removes nothing.
                    if (HelpingMethods.EqualPosition(surRect.Item1.X, gpProp.TargetPositionInCm.X))
                    {
                        res &= GradingPointGroupingGrasperPositions.BottomMiddle | GradingPointGroupingGrasperPositions.BottomRight | GradingPointGroupingGrasperPositions.MiddleLeft | GradingPointGroupingGrasperPositions.MiddleRight | GradingPointGroupingGrasperPositions.TopLeft | GradingPointGroupingGrasperPositions.TopMiddle | GradingPointGroupingGrasperPositions.TopRight;
                        res &= GradingPointGroupingGrasperPositions.BottomLeft | GradingPointGroupingGrasperPositions.BottomMiddle | GradingPointGroupingGrasperPositions.BottomRight | GradingPointGroupingGrasperPositions.MiddleRight | GradingPointGroupingGrasperPositions.TopLeft | GradingPointGroupingGrasperPositions.TopMiddle | GradingPointGroupingGrasperPositions.TopRight;
                        res &= GradingPointGroupingGrasperPositions.BottomLeft | GradingPointGroupingGrasperPositions.BottomMiddle | GradingPointGroupingGrasperPositions.BottomRight | GradingPointGroupingGrasperPositions.MiddleLeft | GradingPointGroupingGrasperPositions.MiddleRight | GradingPointGroupingGrasperPositions.TopMiddle | GradingPointGroupingGrasperPositions.TopRight;
                    }
                    else if (HelpingMethods.EqualPosition(surRect.Item2.X, gpProp.TargetPositionInCm.X))
                    {
                        res &= GradingPointGroupingGrasperPositions.BottomLeft | GradingPointGroupingGrasperPositions.BottomMiddle | GradingPointGroupingGrasperPositions.MiddleLeft | GradingPointGroupingGrasperPositions.MiddleRight | GradingPointGroupingGrasperPositions.TopLeft | GradingPointGroupingGrasperPositions.TopMiddle | GradingPointGroupingGrasperPositions.TopRight;
                        res &= GradingPointGroupingGrasperPositions.BottomLeft | GradingPointGroupingGrasperPositions.BottomMiddle | GradingPointGroupingGrasperPositions.BottomRight | GradingPointGroupingGrasperPositions.MiddleLeft | GradingPointGroupingGrasperPositions.TopLeft | GradingPointGroupingGrasperPositions.TopMiddle | GradingPointGroupingGrasperPositions.TopRight;
                        res &= GradingPointGroupingGrasperPositions.BottomLeft | GradingPointGroupingGrasperPositions.BottomMiddle | GradingPointGroupingGrasperPositions.BottomRight | GradingPointGroupingGrasperPositions.MiddleLeft | GradingPointGroupingGrasperPositions.MiddleRight | GradingPointGroupingGrasperPositions.TopLeft | GradingPointGroupingGrasperPositions.TopMiddle;
                    }
                }

                if (firstLeadingGradingPointYPositionFixed != null && !isFixedYPositionInAnyForGroup)
                {
                    var gpProp = firstLeadingGradingPointYPositionFixed.GetRefPositionInfoBaseVm(singeShapeVm.ShapeSizeDataViewModel);
                    // A leading point at minimum Y removes the bottom row (BottomLeft,
                    // BottomRight, BottomMiddle). A point at maximum Y removes the top row
                    // (TopLeft, TopRight, TopMiddle).
                    if (HelpingMethods.EqualPosition(surRect.Item1.Y, gpProp.TargetPositionInCm.Y))
                    {
                        res &= GradingPointGroupingGrasperPositions.BottomMiddle | GradingPointGroupingGrasperPositions.BottomRight | GradingPointGroupingGrasperPositions.MiddleLeft | GradingPointGroupingGrasperPositions.MiddleRight | GradingPointGroupingGrasperPositions.TopLeft | GradingPointGroupingGrasperPositions.TopMiddle | GradingPointGroupingGrasperPositions.TopRight;
                        res &= GradingPointGroupingGrasperPositions.BottomLeft | GradingPointGroupingGrasperPositions.BottomMiddle | GradingPointGroupingGrasperPositions.MiddleLeft | GradingPointGroupingGrasperPositions.MiddleRight | GradingPointGroupingGrasperPositions.TopLeft | GradingPointGroupingGrasperPositions.TopMiddle | GradingPointGroupingGrasperPositions.TopRight;
                        res &= GradingPointGroupingGrasperPositions.BottomLeft | GradingPointGroupingGrasperPositions.BottomRight | GradingPointGroupingGrasperPositions.MiddleLeft | GradingPointGroupingGrasperPositions.MiddleRight | GradingPointGroupingGrasperPositions.TopLeft | GradingPointGroupingGrasperPositions.TopMiddle | GradingPointGroupingGrasperPositions.TopRight;
                    }
                    else if (HelpingMethods.EqualPosition(surRect.Item2.Y, gpProp.TargetPositionInCm.Y))
                    {
                        res &= GradingPointGroupingGrasperPositions.BottomLeft | GradingPointGroupingGrasperPositions.BottomMiddle | GradingPointGroupingGrasperPositions.BottomRight | GradingPointGroupingGrasperPositions.MiddleLeft | GradingPointGroupingGrasperPositions.MiddleRight | GradingPointGroupingGrasperPositions.TopMiddle | GradingPointGroupingGrasperPositions.TopRight;
                        res &= GradingPointGroupingGrasperPositions.BottomLeft | GradingPointGroupingGrasperPositions.BottomMiddle | GradingPointGroupingGrasperPositions.BottomRight | GradingPointGroupingGrasperPositions.MiddleLeft | GradingPointGroupingGrasperPositions.MiddleRight | GradingPointGroupingGrasperPositions.TopLeft | GradingPointGroupingGrasperPositions.TopMiddle;
                        res &= GradingPointGroupingGrasperPositions.BottomLeft | GradingPointGroupingGrasperPositions.BottomMiddle | GradingPointGroupingGrasperPositions.BottomRight | GradingPointGroupingGrasperPositions.MiddleLeft | GradingPointGroupingGrasperPositions.MiddleRight | GradingPointGroupingGrasperPositions.TopLeft | GradingPointGroupingGrasperPositions.TopRight;
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Stretches a group by dragging one grasper handle. It returns false for a null group or
        /// None. Otherwise it scales, recomputes percentages, refreshes the single shape and
        /// returns true.
        /// </summary>
        public bool ScaleGradingPointGroup(ISingleShapeDataViewModel singeShapeVm, ITableItemGradingPointGroupingViewModel group, GradingPointGroupingGrasperPositions grasperPositions, double deltaInCmX, double deltaInCmY)
        {
            if (group == null || grasperPositions == GradingPointGroupingGrasperPositions.None)
            {
                return false;
            }

            // A value carrying every one of the eight handles is refused with false rather than
            // scaled.
            if (grasperPositions.HasFlag(GradingPointGroupingGrasperPositions.BottomLeft) &&
                grasperPositions.HasFlag(GradingPointGroupingGrasperPositions.BottomMiddle) &&
                grasperPositions.HasFlag(GradingPointGroupingGrasperPositions.BottomRight) &&
                grasperPositions.HasFlag(GradingPointGroupingGrasperPositions.MiddleLeft) &&
                grasperPositions.HasFlag(GradingPointGroupingGrasperPositions.MiddleRight) &&
                grasperPositions.HasFlag(GradingPointGroupingGrasperPositions.TopLeft) &&
                grasperPositions.HasFlag(GradingPointGroupingGrasperPositions.TopMiddle) &&
                grasperPositions.HasFlag(GradingPointGroupingGrasperPositions.TopRight))
            {
                return false;
            }

            // The switch matches single handle values only. Right handles scale X with the left
            // edge as anchor, and left handles scale X with the right edge as anchor. A corner
            // matches one case here and one in the Y switch below, so it scales both axes; a
            // middle handle scales one axis.
            switch (grasperPositions)
            {
                case GradingPointGroupingGrasperPositions.BottomRight:
                case GradingPointGroupingGrasperPositions.MiddleRight:
                case GradingPointGroupingGrasperPositions.TopRight:
                    {
                        this.ScaleGradingPointGroupInternal(singeShapeVm, group, true, deltaInCmX, GradingPointGroupingGrasperPositions.MiddleRight);
                        break;
                    }

                case GradingPointGroupingGrasperPositions.BottomLeft:
                case GradingPointGroupingGrasperPositions.MiddleLeft:
                case GradingPointGroupingGrasperPositions.TopLeft:
                    {
                        this.ScaleGradingPointGroupInternal(singeShapeVm, group, true, deltaInCmX, GradingPointGroupingGrasperPositions.MiddleLeft);
                        break;
                    }
            }

            // Top handles pass TopMiddle and bottom handles pass BottomMiddle. That choice decides
            // how each member's Y percentage turns the delta into its own shift.
            switch (grasperPositions)
            {
                case GradingPointGroupingGrasperPositions.TopLeft:
                case GradingPointGroupingGrasperPositions.TopMiddle:
                case GradingPointGroupingGrasperPositions.TopRight:
                    {
                        this.ScaleGradingPointGroupInternal(singeShapeVm, group, false, deltaInCmY, GradingPointGroupingGrasperPositions.TopMiddle);
                        break;
                    }

                case GradingPointGroupingGrasperPositions.BottomLeft:
                case GradingPointGroupingGrasperPositions.BottomMiddle:
                case GradingPointGroupingGrasperPositions.BottomRight:
                    {
                        this.ScaleGradingPointGroupInternal(singeShapeVm, group, false, deltaInCmY, GradingPointGroupingGrasperPositions.BottomMiddle);
                        break;
                    }
            }

            // Percentages are rebuilt after the move, because stretched members now sit at new
            // relative positions in the rectangle.
            this.SetPercentageValuesForGroupMembers(group);
            this.Shaping.SingleShapeBusinessBaseInternal.UpdateSingleShapeForGrading(singeShapeVm, true, false, false);
            return true;
        }

        /// <summary>
        /// Checks whether points can be added to an existing group. The group's current members
        /// plus the new points must pass the internal rules, with this group accepted as the
        /// existing one. It gives false when nothing new would be added.
        /// </summary>
        public bool CanAddGradingPointsToGroup(ITableItemGradingPointGroupingViewModel group, IReadOnlyList<ITableItemGradingPointViewModel> gradingPointViewModelsToAddToGroup)
        {
            if (group == null || gradingPointViewModelsToAddToGroup == null)
            {
                return false;
            }

            var newGroupingGradingPointVms = group.GradingPointCollection.ToList();

            // Counts the points not yet in the group. A selection made only of current members
            // leaves counter at 0 and gives false.
            var counter = 0;
            foreach (var gradingPointToAdd in gradingPointViewModelsToAddToGroup)
            {
                if (!newGroupingGradingPointVms.Contains(gradingPointToAdd))
                {
                    counter++;
                    newGroupingGradingPointVms.Add(gradingPointToAdd);
                }
            }

            if (!newGroupingGradingPointVms.Any() || counter == 0)
            {
                return false;
            }

            return this.CanGradingPointsBeGroupedInternal(newGroupingGradingPointVms, group);
        }

        /// <summary>
        /// Appends the points' keys to the group's key array. It returns false without writing when
        /// the input is null or empty, or when any point is already grouped, because the array is
        /// replaced only after the loop.
        /// </summary>
        public bool AddGradingPointsToGroup(ITableItemGradingPointGroupingViewModel group, IEnumerable<ITableItemGradingPointViewModel> gradingPointViewModelsToAddToGroup)
        {
            if (group == null || gradingPointViewModelsToAddToGroup == null)
            {
                return false;
            }

            var gradingPointsToAdd = gradingPointViewModelsToAddToGroup.ToList();

            if (!gradingPointsToAdd.Any())
            {
                return false;
            }

            // Starts from the stored key array, so existing members keep their order and the new
            // keys follow them.
            var newKeys = new List<Key16>(group.DataItem.GradingPointKeys.ToList());
            foreach (var gradingPoint in gradingPointsToAdd)
            {
                if (gradingPoint.IsGrouped)
                {
                    return false;
                }

                newKeys.Add(gradingPoint.Key);
            }

            // Replacing the array in one assignment makes the new points members before the
            // percentages are rebuilt for the enlarged group.
            group.DataItem.GradingPointKeys = newKeys.ToArray();

            this.SetPercentageValuesForGroupMembers(group);
            // The single shapes of the first added point's fabric piece are refreshed.
            foreach (var singleShapeVm in gradingPointsToAdd.First().FabricPieceViewModel.GetSingleShapeViewModels())
            {
                this.Shaping.SingleShapeBusinessBaseInternal.UpdateSingleShapeForGrading(singleShapeVm, false, true, false);
            }

            return true;
        }

        public bool AddGradingPointsToGroup(ITableItemGradingPointGroupingViewModel group, IEnumerable<ITableItemGradingPointViewModel> gradingPointViewModelsToAddToGroup, IEnumerable<IShapeElementDataViewModel> shapeElementViewModelsToAddToGroup)
        {
            // Adds the points of the shape elements. Line points that are already grouped are
            // skipped here, so members of other groups on the element are left out. The origin
            // mark point is added without that filter, and the called overload's IsGrouped check
            // decides on it.
            var allGradingPointsToGroup = gradingPointViewModelsToAddToGroup.ToList();

            foreach (var shapeElementDataVm in shapeElementViewModelsToAddToGroup)
            {
                foreach (var shapeLineGradingPoint in shapeElementDataVm.TableItemShapeLineCollection
                    .Where(sl => sl.TableItemGradingPointViewModel != null)
                    .Select(l => l.TableItemGradingPointViewModel))
                {
                    if (!shapeLineGradingPoint.IsGrouped && !allGradingPointsToGroup.Contains(shapeLineGradingPoint))
                    {
                        allGradingPointsToGroup.Add(shapeLineGradingPoint);
                    }
                }

                if (shapeElementDataVm.TableItemShapeLineCollection.Any(sl => sl.LineLocationForMainLine == LineLocation.LeftHalf))
                {
                    if (shapeElementDataVm.TableItemShapeLineCollection.Any(sl => sl.LineLocationForMainLine == LineLocation.RightHalf)
                        && !allGradingPointsToGroup.Contains(shapeElementDataVm.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel))
                    {
                        allGradingPointsToGroup.Add(shapeElementDataVm.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel);
                    }
                }
            }

            return this.AddGradingPointsToGroup(group, allGradingPointsToGroup);
        }

        /// <summary>
        /// Removes points from their groups; the points may belong to different groups, and each
        /// group is handled on its own. A group left with fewer than two members is deleted from
        /// the table; otherwise its percentages are rebuilt. The shapes of every affected fabric
        /// piece are refreshed at the end.
        /// </summary>
        public bool RemoveGradingPointsFromGroup(IEnumerable<ITableItemGradingPointViewModel> gradingPointViewModelsToRemoveFromGroup)
        {
            var allGradingPointsVmsToRemove = gradingPointViewModelsToRemoveFromGroup.ToList();

            // Holds fabric pieces, each only once, whose single shapes are refreshed after all
            // groups are handled.
            var singleShapeVmsToUpdate = new HashSet<ITableItemFabricPieceViewModel>();

            var gpGroupsViewModels = new List<ITableItemGradingPointGroupingViewModel>();
            // Distinct groups of the given points. An ungrouped point contributes null, which the
            // loop below skips.
            foreach (var gradingPointViewModelToRemoveFromGroup in allGradingPointsVmsToRemove)
            {
                if (!gpGroupsViewModels.Contains(gradingPointViewModelToRemoveFromGroup.GetGradingPointGroupingViewModel()))
                {
                    gpGroupsViewModels.Add(gradingPointViewModelToRemoveFromGroup.GetGradingPointGroupingViewModel());
                }
            }

            if (!gpGroupsViewModels.Any())
            {
                return false;
            }

            var itemWasUngrouped = false;
            foreach (var group in gpGroupsViewModels)
            {
                if (group == null)
                {
                    continue;
                }

                // Only the given points that belong to this group are removed from this group.
                var gradingPointVmsOfGroup = allGradingPointsVmsToRemove.Where(gp => gp.GetGradingPointGroupingViewModel() == group).ToList();

                if (!gradingPointVmsOfGroup.Any())
                {
                    continue;
                }

                var itemsToUngroup = gradingPointVmsOfGroup.ToList();

                var fabricPieceVm = gradingPointVmsOfGroup.First().FabricPieceViewModel;
                singleShapeVmsToUpdate.Add(fabricPieceVm);

                // The stored key array is copied, so removals happen on a working list and each
                // group's array is written once.
                var newKeys = new List<Key16>(group.DataItem.GradingPointKeys.ToList());
                foreach (var gpVmToRemoveFromGroup in itemsToUngroup)
                {
                    if (!gpVmToRemoveFromGroup.IsGrouped)
                    {
                        // item was not grouped return false
                        return false;
                    }

                    // A point whose key is not in this group's array also ends the call with
                    // false.
                    if (!newKeys.Contains(gpVmToRemoveFromGroup.Key))
                    {
                        return false;
                    }

                    newKeys.Remove(gpVmToRemoveFromGroup.Key);
                    itemWasUngrouped = true;
                }

                // Example: a group of three that loses two members keeps one key, so its row is
                // emptied and removed. If it loses one member, two keys remain, and the group
                // stays with new percentages.
                group.DataItem.GradingPointKeys = newKeys.ToArray();
                if (group.DataItem.GradingPointKeys.Length < 2)
                {
                    // The row is fetched by key, emptied and removed, as in UnGroupGradingPoints.
                    var itemsToUnGroup = fabricPieceVm.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointGroupingViewModel.DataTable;
                    itemsToUnGroup[group.Key].GradingPointKeys = Array.Empty<Key16>();
                    itemsToUnGroup.Remove(group.Key);
                }
                else
                {
                    this.SetPercentageValuesForGroupMembers(group);
                }
            }

            // If none of the selected points was grouped, nothing changed, so no shape is
            // refreshed and false is returned.
            if (!itemWasUngrouped)
            {
                return false;
            }

            foreach (var fabricPieceVm in singleShapeVmsToUpdate)
            {
                foreach (var singleShapeVm in fabricPieceVm.GetSingleShapeViewModels())
                {
                    this.Shaping.SingleShapeBusinessBaseInternal.UpdateSingleShapeForGrading(singleShapeVm, false, true, false);
                }
            }

            return true;
        }

        public bool RemoveGradingPointsFromGroup(IEnumerable<ITableItemGradingPointViewModel> gradingPointViewModelsToRemoveFromGroup, IEnumerable<IShapeElementDataViewModel> shapeElementViewModelsToRemoveFromGroup)
        {
            // Adds the shape elements' points in the same way as the grouping overloads, with no
            // IsGrouped filter, then delegates.
            var allGradingPointsToRemove = gradingPointViewModelsToRemoveFromGroup.ToList();

            foreach (var shapeElementDataVm in shapeElementViewModelsToRemoveFromGroup)
            {
                foreach (var shapeLineGradingPoint in shapeElementDataVm.TableItemShapeLineCollection
                    .Where(sl => sl.TableItemGradingPointViewModel != null)
                    .Select(l => l.TableItemGradingPointViewModel))
                {
                    if (!allGradingPointsToRemove.Contains(shapeLineGradingPoint))
                    {
                        allGradingPointsToRemove.Add(shapeLineGradingPoint);
                    }
                }

                if (shapeElementDataVm.TableItemShapeLineCollection.Any(sl => sl.LineLocationForMainLine == LineLocation.LeftHalf))
                {
                    if (shapeElementDataVm.TableItemShapeLineCollection.Any(sl => sl.LineLocationForMainLine == LineLocation.RightHalf)
                        && !allGradingPointsToRemove.Contains(shapeElementDataVm.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel))
                    {
                        allGradingPointsToRemove.Add(shapeElementDataVm.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel);
                    }
                }
            }

            return this.RemoveGradingPointsFromGroup(allGradingPointsToRemove);
        }

        /// <summary>
        /// Returns the group's bounding rectangle in the fabric piece's rotated frame, as (minX,
        /// minY) and (maxX, maxY). It uses each member's target or absolute position in this
        /// shape's size. A group without members gives null.
        /// </summary>
        public Tuple<Position<double>, Position<double>> GetSurroundingRectangleForSize(ISingleShapeDataViewModel singeShapeVm, ITableItemGradingPointGroupingViewModel group, bool calculateFromTargetpoint = false)
        {
            var gradingPointsOfGroup = group.GradingPointCollection.ToList();
            if (!gradingPointsOfGroup.Any())
            {
                return null;
            }

            var itemListPositions = new List<ITableItemRefPositionInfoBaseViewModel>();
            // Members without position data for this size are left out of the rectangle.
            foreach (var gradingPoint in gradingPointsOfGroup)
            {
                var gradingPointPositionItem = gradingPoint.GetRefPositionInfoBaseVm(singeShapeVm.ShapeSizeDataViewModel);
                if (gradingPointPositionItem != null)
                {
                    itemListPositions.Add(gradingPointPositionItem);
                }
            }

            // Each position is measured as angled distances to the vertical and horizontal axes at
            // the piece's rotation angle, so the box follows the rotated piece.
            var angle = singeShapeVm.FabricPieceViewModel.RotationAngle;
            double minX, maxX, minY, maxY;
            if (calculateFromTargetpoint)
            {
                // if calculateFromTargetpoint is true then 'GetSurroundingRectangleForSize()' determines the size of the grasp circle depending on the target-positions of the dependent grading-points;
                // if calculateFromTargetpoint is false then the absolute-positions are taken into account
                minX = itemListPositions.Select(gpPos => gpPos.DataItem.TargetPositionInCm.GetAngledDistanceToVerticalAxis(angle)).Concat(new[] { double.MaxValue }).Min();
                maxX = itemListPositions.Select(gpPos => gpPos.DataItem.TargetPositionInCm.GetAngledDistanceToVerticalAxis(angle)).Concat(new[] { double.MinValue }).Max();
                minY = itemListPositions.Select(gpPos => gpPos.DataItem.TargetPositionInCm.GetAngledDistanceToHorizontalAxis(angle)).Concat(new[] { double.MaxValue }).Min();
                maxY = itemListPositions.Select(gpPos => gpPos.DataItem.TargetPositionInCm.GetAngledDistanceToHorizontalAxis(angle)).Concat(new[] { double.MinValue }).Max();
            }
            else
            {
                // Appending MaxValue to the minimum and MinValue to the maximum keeps Min and Max
                // from throwing when no member has position data. In that case the rectangle runs
                // from MaxValue to MinValue.
                minX = itemListPositions.Select(gpPos => gpPos.DataItem.AbsolutePositionInCm.GetAngledDistanceToVerticalAxis(angle)).Concat(new[] { double.MaxValue }).Min();
                maxX = itemListPositions.Select(gpPos => gpPos.DataItem.AbsolutePositionInCm.GetAngledDistanceToVerticalAxis(angle)).Concat(new[] { double.MinValue }).Max();
                minY = itemListPositions.Select(gpPos => gpPos.DataItem.AbsolutePositionInCm.GetAngledDistanceToHorizontalAxis(angle)).Concat(new[] { double.MaxValue }).Min();
                maxY = itemListPositions.Select(gpPos => gpPos.DataItem.AbsolutePositionInCm.GetAngledDistanceToHorizontalAxis(angle)).Concat(new[] { double.MinValue }).Max();
            }

            // Example: angled points (10, 5), (30, 5) and (15, 20) give Item1 (10, 5) and Item2
            // (30, 20).
            return new Tuple<Position<double>, Position<double>>(new Position<double>(minX, minY), new Position<double>(maxX, maxY));
        }

        /// <summary>
        /// Allows removal only when every point is a member of the group and at least two members
        /// would stay. Example: four keys minus two leaves two and passes; four minus three leaves
        /// one and gives false.
        /// </summary>
        public bool CanRemoveGradingPointsFromGroup(ITableItemGradingPointGroupingViewModel group, IReadOnlyList<ITableItemGradingPointViewModel> gradingPointViewModelsToRemoveFromGroup)
        {
            if (group == null || gradingPointViewModelsToRemoveFromGroup == null)
            {
                return false;
            }

            var allGradingPointVmsToRemoveFromGroup = gradingPointViewModelsToRemoveFromGroup.ToList();

            if (!allGradingPointVmsToRemoveFromGroup.Any())
            {
                return false;
            }

            var newKeys = new List<Key16>(group.DataItem.GradingPointKeys.ToList());
            // The count uses the list length, so a point listed twice counts twice.
            if (newKeys.Count - allGradingPointVmsToRemoveFromGroup.Count < 2)
            {
                return false;
            }

            // Membership is tested by key against the stored array, not through the points' own
            // grouping view models.
            foreach (var gradingPointVmToUngroup in allGradingPointVmsToRemoveFromGroup)
            {
                if (!newKeys.Contains(gradingPointVmToUngroup.Key))
                {
                    return false;
                }
            }

            return true;
        }

        public bool CanAddGradingPointsToGroup(ITableItemGradingPointGroupingViewModel group, IReadOnlyList<ITableItemGradingPointViewModel> gradingPointViewModelsToAddToGroup, IReadOnlyList<IShapeElementDataViewModel> shapeElementViewModelsToGroup)
        {
            var allGradingPointsToGroup = gradingPointViewModelsToAddToGroup.ToList();

            foreach (var shapeElementDataVm in shapeElementViewModelsToGroup)
            {
                foreach (var shapeLineGradingPoint in shapeElementDataVm.TableItemShapeLineCollection
                    .Where(sl => sl.TableItemGradingPointViewModel != null)
                    .Select(l => l.TableItemGradingPointViewModel))
                {
                    if (!allGradingPointsToGroup.Contains(shapeLineGradingPoint))
                    {
                        allGradingPointsToGroup.Add(shapeLineGradingPoint);
                    }
                }

                if (shapeElementDataVm.TableItemShapeLineCollection.Any(sl => sl.LineLocationForMainLine == LineLocation.LeftHalf))
                {
                    if (shapeElementDataVm.TableItemShapeLineCollection.Any(sl => sl.LineLocationForMainLine == LineLocation.RightHalf)
                        && !allGradingPointsToGroup.Contains(shapeElementDataVm.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel))
                    {
                        allGradingPointsToGroup.Add(shapeElementDataVm.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel);
                    }
                }
            }

            return this.CanAddGradingPointsToGroup(group, allGradingPointsToGroup);
        }

        /// <summary>
        /// Scales one axis of a group. Each member moves by the delta times its stored percentage,
        /// or times one minus that percentage, together with its dependent points outside the
        /// group.
        /// </summary>
        internal void ScaleGradingPointGroupInternal(ISingleShapeDataViewModel singeShapeVm, ITableItemGradingPointGroupingViewModel group, bool movedHorizontal, double deltaInCm, GradingPointGroupingGrasperPositions reducedGrasperPositions)
        {
            var gradingPointsOfGroup = group.GradingPointCollection.ToList();
            // Runs first, so percentages that no longer match the rectangle's orientation are
            // rebuilt before they are read.
            this.CheckAndCorrectOrientationOfGroupPositionInPercentag(singeShapeVm, group, gradingPointsOfGroup, movedHorizontal);
            if (movedHorizontal)
            {
                foreach (var gradingPointViewModel in gradingPointsOfGroup)
                {
                    var gpPositionProperties = gradingPointViewModel.GetRefPositionInfoBaseVm(singeShapeVm.ShapeSizeDataViewModel);
                    double deltaInCmX;
                    // MiddleRight anchors the left edge: a member at percentage 0 stays put and a
                    // member at 1 moves by the full delta. Example: a delta of 2 cm and a
                    // percentage of 0.25 give 0.5 cm; for MiddleLeft the same member moves 2 *
                    // 0.75 = 1.5 cm.
                    if (reducedGrasperPositions == GradingPointGroupingGrasperPositions.MiddleRight)
                    {
                        deltaInCmX = deltaInCm * gpPositionProperties.GroupPositionInPercentage.X;
                    }
                    else
                    {
                        deltaInCmX = deltaInCm * (1.0 - gpPositionProperties.GroupPositionInPercentage.X);
                    }

                    var gradingPointsToMove = new List<ITableItemGradingPointViewModel>();
                    gradingPointsToMove.Add(gradingPointViewModel);
                    // The list starts with the member and is passed to GetDependentGpsForGrading
                    // together with this group. Other members of the same group are then taken
                    // out, so each member moves only by its own share, in its own iteration.
                    this.Shaping.SingleShapeBusinessBaseInternal.GetDependentGpsForGrading(singeShapeVm, gradingPointsToMove, true, null, false, group);
                    foreach (var gpToMove in gradingPointsToMove.ToList())
                    {
                        if (gpToMove != gradingPointViewModel && gpToMove.GetGradingPointGroupingViewModel() == gradingPointViewModel.GetGradingPointGroupingViewModel())
                        {
                            gradingPointsToMove.Remove(gpToMove);
                        }
                    }

                    // Only the X component is applied; Y stays 0.
                    this.Shaping.SingleShapeBusinessBaseInternal.MoveGpsInternal(singeShapeVm, gradingPointsToMove, deltaInCmX, 0, false);
                }
            }
            else
            {
                foreach (var gradingPointViewModel in gradingPointsOfGroup)
                {
                    var gpPositionProperties = gradingPointViewModel.GetRefPositionInfoBaseVm(singeShapeVm.ShapeSizeDataViewModel);
                    double deltaInCmY;
                    // With TopMiddle the shift scales with the Y percentage, so the member at 1
                    // (maximum Y) follows the full delta. With BottomMiddle it uses one minus the
                    // percentage, so the member at 0 moves most.
                    if (reducedGrasperPositions == GradingPointGroupingGrasperPositions.TopMiddle)
                    {
                        deltaInCmY = deltaInCm * gpPositionProperties.GroupPositionInPercentage.Y;
                    }
                    else
                    {
                        deltaInCmY = deltaInCm * (1.0 - gpPositionProperties.GroupPositionInPercentage.Y);
                    }

                    var gradingPointsToMove = new List<ITableItemGradingPointViewModel>();
                    gradingPointsToMove.Add(gradingPointViewModel);
                    // The vertical pass collects dependent points the same way, with the
                    // horizontal flag set to false.
                    this.Shaping.SingleShapeBusinessBaseInternal.GetDependentGpsForGrading(singeShapeVm, gradingPointsToMove, false, null, false, group);
                    foreach (var gpToMove in gradingPointsToMove.ToList())
                    {
                        if (gpToMove != gradingPointViewModel && gpToMove.GetGradingPointGroupingViewModel() == gradingPointViewModel.GetGradingPointGroupingViewModel())
                        {
                            gradingPointsToMove.Remove(gpToMove);
                        }
                    }

                    // Only the Y component is applied; X stays 0.
                    this.Shaping.SingleShapeBusinessBaseInternal.MoveGpsInternal(singeShapeVm, gradingPointsToMove, 0, deltaInCmY, false);
                }
            }
        }

        /// <summary>
        /// For each member, in every single shape of its fabric piece, stores its relative place in
        /// the group's target-position rectangle as GroupPositionInPercentage, from 0 to 1 on each
        /// axis. With adjustTargetPosToAbsPos, the targets of members that share an absolute
        /// coordinate are aligned first.
        /// </summary>
        internal void SetPercentageValuesForGroupMembers(ITableItemGradingPointGroupingViewModel groupVm, bool adjustTargetPosToAbsPos = true)
        {
            var allGradingPointsOfGroup = groupVm.GradingPointCollection.ToList();
            // An empty group leaves all percentages untouched.
            if (!allGradingPointsOfGroup.Any())
            {
                return;
            }

            // One pass per single shape of the first member's fabric piece, because each shape
            // reads its own position rows through its ShapeSizeDataViewModel.
            foreach (var singeShapeVm in allGradingPointsOfGroup.First().FabricPieceViewModel.GetSingleShapeViewModels().ToList())
            {
                var gradingPointsPositions = new Dictionary<ITableItemGradingPointViewModel, ITableItemRefPositionInfoBaseViewModel>();
                foreach (var gpVm in allGradingPointsOfGroup)
                {
                    var gpPositionVm = gpVm.GetRefPositionInfoBaseVm(singeShapeVm.ShapeSizeDataViewModel);
                    if (gpPositionVm != null)
                    {
                        gradingPointsPositions.Add(gpVm, gpPositionVm);
                    }
                }

                if (adjustTargetPosToAbsPos)
                {
                    this.AdjustTargetPositionsInsideGroup(gradingPointsPositions, groupVm, singeShapeVm);
                }

                // The rectangle is built after the optional alignment, so it reflects the adjusted
                // target positions. A null rectangle ends the whole method, leaving later shapes
                // unchanged.
                var surroundingTuple = this.GetSurroundingRectangleForSize(singeShapeVm, groupVm, true);
                if (surroundingTuple == null)
                {
                    return;
                }

                foreach (var kvp in gradingPointsPositions)
                {
                    // Members on the minimum or maximum edge get exactly 0 or 1, and only interior
                    // members divide, so a zero-width rectangle never reaches the division.
                    // Example: minX 10, maxX 30 and X 15 give (15 - 10) / 20 = 0.25.
                    if (kvp.Value.TargetPositionInCm.X.Equals(surroundingTuple.Item1.X))
                    {
                        kvp.Value.GroupPositionInPercentage = new Position<double>(0, kvp.Value.GroupPositionInPercentage.Y);
                    }
                    else if (kvp.Value.TargetPositionInCm.X.Equals(surroundingTuple.Item2.X))
                    {
                        kvp.Value.GroupPositionInPercentage = new Position<double>(1, kvp.Value.GroupPositionInPercentage.Y);
                    }
                    else
                    {
                        var percentageVal = (kvp.Value.TargetPositionInCm.X - surroundingTuple.Item1.X) / (surroundingTuple.Item2.X - surroundingTuple.Item1.X);
                        kvp.Value.GroupPositionInPercentage = new Position<double>(percentageVal, kvp.Value.GroupPositionInPercentage.Y);
                    }

                    // Y is handled the same way and written while keeping the X percentage just
                    // set.
                    if (kvp.Value.TargetPositionInCm.Y.Equals(surroundingTuple.Item1.Y))
                    {
                        kvp.Value.GroupPositionInPercentage = new Position<double>(kvp.Value.GroupPositionInPercentage.X, 0);
                    }
                    else if (kvp.Value.TargetPositionInCm.Y.Equals(surroundingTuple.Item2.Y))
                    {
                        kvp.Value.GroupPositionInPercentage = new Position<double>(kvp.Value.GroupPositionInPercentage.X, 1);
                    }
                    else
                    {
                        var percentageVal = (kvp.Value.TargetPositionInCm.Y - surroundingTuple.Item1.Y) / (surroundingTuple.Item2.Y - surroundingTuple.Item1.Y);
                        kvp.Value.GroupPositionInPercentage = new Position<double>(kvp.Value.GroupPositionInPercentage.X, percentageVal);
                    }
                }
            }
        }

        /// <summary>
        /// Within one size, clusters members by equal absolute X and gives each cluster one shared
        /// target X, then repeats the process for Y. This keeps members that lie on one line on
        /// that line after grading.
        /// </summary>
        private void AdjustTargetPositionsInsideGroup(Dictionary<ITableItemGradingPointViewModel, ITableItemRefPositionInfoBaseViewModel> gpPositionsInCurrentSize, ITableItemGradingPointGroupingViewModel group, ISingleShapeDataViewModel singeShapeVm)
        {
            // Rectangle built from absolute positions; it tells whether a cluster sits on the
            // minimum edge.
            var surroundingTuple = this.GetSurroundingRectangleForSize(singeShapeVm, group);

            // grasping gp-group into col, row uniqness store and group index to avoid by grasping created rise/run because of different target positions inside a group
            var currGroupIndex = 0;
            // Maps a cluster index to its member count, while pointToGroupMap maps each member's
            // entry to its cluster index.
            var groupCheckUniqnessStorage = new Dictionary<int, int>();

            var pointToGroupMap = new Dictionary<KeyValuePair<ITableItemGradingPointViewModel, ITableItemRefPositionInfoBaseViewModel>, int>();
            // A member joins the first cluster found that holds an entry with an equal absolute X
            // under EqualPosition; otherwise it opens a new cluster. Example: absolute X values
            // 10, 10 and 25 give cluster 0 with two members and cluster 1 with one.
            foreach (var kvpPos in gpPositionsInCurrentSize)
            {
                var foundGroup = false;
                foreach (var groupInfo in pointToGroupMap.ToList())
                {
                    if (HelpingMethods.EqualPosition(kvpPos.Value.AbsolutePositionXInCm, groupInfo.Key.Value.AbsolutePositionXInCm))
                    {
                        pointToGroupMap.Add(kvpPos, groupInfo.Value);
                        groupCheckUniqnessStorage[groupInfo.Value]++;
                        foundGroup = true;
                        break;
                    }
                }

                if (!foundGroup)
                {
                    pointToGroupMap.Add(kvpPos, currGroupIndex);
                    groupCheckUniqnessStorage.Add(currGroupIndex, 1);
                    currGroupIndex++;
                }
            }

            foreach (var groupId in groupCheckUniqnessStorage.Keys)
            {
                if (groupCheckUniqnessStorage[groupId] < 2)
                {
                    // adjusting target positions of group members not necessary because there is only on member of this group
                    continue;
                }

                var pointsOfGroup = pointToGroupMap.Where(entry => entry.Value == groupId).Select(gpPos => gpPos.Key).ToList();
                var someGp = pointsOfGroup.First();
                double newXPos;
                // A cluster on the minimum edge takes its smallest target X; any other cluster
                // takes its largest. Example: two members at absolute X 10 on the minimum edge,
                // with targets 9.5 and 9.8, both become 9.5.
                if (HelpingMethods.EqualPosition(someGp.Value.AbsolutePositionXInCm, surroundingTuple.Item1.X))
                {
                    // take min target position of this group and set all equal points of the group to this position
                    newXPos = pointsOfGroup.Select(gpPos => gpPos.Value.TargetPositionInCm.X).Concat(new[] { double.MaxValue }).Min();
                }
                else
                {
                    // take max target position of this group and set all equal points of the grupp to this position
                    newXPos = pointsOfGroup.Select(gpPos => gpPos.Value.TargetPositionInCm.X).Concat(new[] { double.MinValue }).Max();
                }

                // check if group has a dimension on horizontal axis, if there is such a dimension, adapt new x position to old position
                foreach (var gpPoint in pointsOfGroup)
                {
                    // GetDimensionings is asked per member, and the scan stops at the first member
                    // that matches. When several members match, their order decides whose current
                    // target X is kept.
                    var dimensioningsForGp = this.Shaping.GradingPointBusiness.GetDimensionings(gpPoint.Key);
                    if (dimensioningsForGp.Any() && dimensioningsForGp.FirstOrDefault((dim) => dim.IsHorizontal) != null)
                    {
                        newXPos = gpPoint.Value.TargetPositionInCm.X;
                        break;
                    }

                    // if gp is dependend of axis or mirror axis, adapt new x position to old position
                    if (gpPoint.Key.GradingPointDependenciesCollection.Any(a =>
                        (a.Kind == GradingPointDependendyKind.Position && a.Orientation == GradingPointDependencyOrientation.OnHorizontalAxis)))
                    {
                        newXPos = gpPoint.Value.TargetPositionInCm.X;
                        break;
                    }
                }

                // Only X is replaced; each target keeps its Y.
                foreach (var groupMemberToSetTargetPos in pointsOfGroup)
                {
                    groupMemberToSetTargetPos.Value.TargetPositionInCm = new Point(newXPos, groupMemberToSetTargetPos.Value.TargetPositionInCm.Y);
                }
            }

            // change of y position
            var currGroupIndex2 = 0;
            var groupCheckUniqnessStorage2 = new Dictionary<int, int>();

            var pointToGroupMap2 = new Dictionary<KeyValuePair<ITableItemGradingPointViewModel, ITableItemRefPositionInfoBaseViewModel>, int>();
            // The second clustering uses absolute Y. It runs after the X pass, so the targets
            // rebuilt here already carry the aligned X.
            foreach (var kvpPos in gpPositionsInCurrentSize)
            {
                var foundGroup = false;
                foreach (var groupInfo in pointToGroupMap2.ToList())
                {
                    if (HelpingMethods.EqualPosition(kvpPos.Value.AbsolutePositionYInCm, groupInfo.Key.Value.AbsolutePositionYInCm))
                    {
                        pointToGroupMap2.Add(kvpPos, groupInfo.Value);
                        groupCheckUniqnessStorage2[groupInfo.Value]++;
                        foundGroup = true;
                        break;
                    }
                }

                if (!foundGroup)
                {
                    pointToGroupMap2.Add(kvpPos, currGroupIndex2);
                    groupCheckUniqnessStorage2.Add(currGroupIndex2, 1);
                    currGroupIndex2++;
                }
            }

            foreach (var groupId in groupCheckUniqnessStorage2.Keys)
            {
                if (groupCheckUniqnessStorage2[groupId] < 2)
                {
                    // adjusting target positions of group members not necessary because there is only on member of this group
                    continue;
                }

                var pointsOfGroup = pointToGroupMap2.Where(entry => entry.Value == groupId).Select(gpPos => gpPos.Key).ToList();
                var someGp = pointsOfGroup.First();
                double newYPos;
                // Clusters on the minimum edge take their smallest target Y; all others take their
                // largest.
                if (HelpingMethods.EqualPosition(someGp.Value.AbsolutePositionYInCm, surroundingTuple.Item1.Y))
                {
                    // take min target position of this group and set all equal points of the group to this position
                    newYPos = pointsOfGroup.Select(gpPos => gpPos.Value.TargetPositionInCm.Y).Concat(new[] { double.MaxValue }).Min();
                }
                else
                {
                    // take max target position of this group and set all equal points of the grupp to this position
                    newYPos = pointsOfGroup.Select(gpPos => gpPos.Value.TargetPositionInCm.Y).Concat(new[] { double.MinValue }).Max();
                }

                // A dimensioning that is not horizontal, or a position dependency OnVerticalAxis,
                // keeps that member's current target Y for the whole cluster. The first match
                // stops the scan.
                foreach (var gpPoint in pointsOfGroup)
                {
                    var dimensioningsForGp = this.Shaping.GradingPointBusiness.GetDimensionings(gpPoint.Key);
                    if (dimensioningsForGp.Any() && dimensioningsForGp.FirstOrDefault((dim) => !dim.IsHorizontal) != null)
                    {
                        newYPos = gpPoint.Value.TargetPositionInCm.Y;
                        break;
                    }

                    if (gpPoint.Key.GradingPointDependenciesCollection.Any(a =>
                        (a.Kind == GradingPointDependendyKind.Position && a.Orientation == GradingPointDependencyOrientation.OnVerticalAxis)))
                    {
                        newYPos = gpPoint.Value.TargetPositionInCm.Y;
                        break;
                    }
                }

                foreach (var groupMemberToSetTargetPos in pointsOfGroup)
                {
                    groupMemberToSetTargetPos.Value.TargetPositionInCm = new Point(groupMemberToSetTargetPos.Value.TargetPositionInCm.X, newYPos);
                }
            }
        }

        /// <summary>
        /// Decides whether the points may form one group, or join existingGroup. The rules are: at
        /// least two points, one fabric piece, no member of another group, limited fixed and
        /// dependent points per axis, no axis or mirroring dependency, and no conflicting
        /// dependencies on other groups. The checks run in order, and the first failure returns
        /// false.
        /// </summary>
        private bool CanGradingPointsBeGroupedInternal(IReadOnlyList<ITableItemGradingPointViewModel> gradingPointViewModelsToGroup, ITableItemGradingPointGroupingViewModel existingGroup)
        {
            var allGradingPoints = gradingPointViewModelsToGroup.ToList();

            // Zero or one point can never form a group.
            if (allGradingPoints.Count < 2)
            {
                return false;
            }

            // grouping is possible inside one fabricpiece, so every gp should have the same fabric piece key
            var firstFabricKey = allGradingPoints[0].FabricPieceKey.Key;

            for (var i = 1; i < allGradingPoints.Count; i++)
            {
                if (allGradingPoints[i].FabricPieceKey.Key != firstFabricKey)
                {
                    return false;
                }
            }

            // positioning and asignment checking for each gp to be grouped
            var selectedSize = allGradingPoints.First().ShapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeDataViewModel;
            foreach (var gpVmToGroup in allGradingPoints)
            {
                // A point already in a group passes only if that group is existingGroup. With
                // null, as in the plain grouping path, any grouped point fails.
                if (gpVmToGroup.GetGradingPointGroupingViewModel() != null && gpVmToGroup.GetGradingPointGroupingViewModel() != existingGroup)
                {
                    return false;
                }
            }

            // cannot group gp's when there are x and y position dependent and if there are middle gp's (middle gp's have no x position)
            var possibleFixedX = allGradingPoints.Where((gp) => !gp.IsGrouped && gp.GetRefPositionInfoBaseVm(selectedSize).IsAbsolutePositionXFixedAllSizes).ToList();
            var possibleFixedY = allGradingPoints.Where((gp) => !gp.IsGrouped && gp.GetRefPositionInfoBaseVm(selectedSize).IsAbsolutePositionYFixedAllSizes).ToList();

            foreach (var gp in possibleFixedX.ToList())
            {
                var gpRefInfo = gp.GetRefPositionInfoBaseVm(selectedSize);
                // For a shape-line point that is a last grading point, the other end of its shape
                // element is dropped from the list, so both ends of one element are not counted as
                // separate fixed points.
                if (gpRefInfo.IsShapeLine && this.Shaping.GradingPointBusinessInternal.IsLastGradingPoint(gp))
                {
                    var shapeLineViewModel = (ITableItemShapeLineViewModel)gpRefInfo;
                    var otherEnd = this.Shaping.SingleShapeBusinessBaseInternal.GetOtherEndPoint(shapeLineViewModel.ShapeElementDataViewModel, gp);
                    if (otherEnd != null && possibleFixedX.Contains(otherEnd))
                    {
                        possibleFixedX.Remove(otherEnd);
                    }
                }
            }

            foreach (var gp in possibleFixedY.ToList())
            {
                var gpRefInfo = gp.GetRefPositionInfoBaseVm(selectedSize);
                if (gpRefInfo.IsShapeLine && this.Shaping.GradingPointBusinessInternal.IsLastGradingPoint(gp))
                {
                    var shapeLineViewModel = (ITableItemShapeLineViewModel)gpRefInfo;
                    var otherEnd = this.Shaping.SingleShapeBusinessBaseInternal.GetOtherEndPoint(shapeLineViewModel.ShapeElementDataViewModel, gp);
                    if (otherEnd != null && possibleFixedY.Contains(otherEnd))
                    {
                        possibleFixedY.Remove(otherEnd);
                    }
                }
            }

            // More than two remaining fixed points on either axis rejects the set. Example: three
            // X-fixed points, none of them dropped above, give a count of 3 and false.
            if (possibleFixedX.Count > 2 || possibleFixedY.Count > 2)
            {
                return false;
            }

            var xDependenciesForAdding = new HashSet<int>();
            var yDepenciesForAdding = new HashSet<int>();

            // gp's depending on an axis or a mirror axis cannot be grouped
            foreach (var gpVm in allGradingPoints)
            {
                // Any point with an axis or mirroring dependency rules out the whole set.
                if (gpVm.HasAxisDependency || gpVm.HasMirroringDependency)
                {
                    return false;
                }
            }

            // For each point not fixed on an axis, the dependent points that are also in the set
            // form a pair. At most one distinct pair per axis is allowed.
            foreach (var gpVm in allGradingPoints)
            {
                if (!gpVm.GetRefPositionInfoBaseVm(selectedSize).IsAbsolutePositionXFixedAllSizes)
                {
                    var dependentGps = this.Shaping.GradingPointBusinessInternal.GetAllDependentGradingPoints(gpVm, true);
                    foreach (var dependentGp in dependentGps)
                    {
                        if (allGradingPoints.Contains(dependentGp))
                        {
                            // The pair is encoded order-free as the smaller key shifted left by 16
                            // bits, OR the larger key, so A depending on B and B depending on A
                            // give one entry. Example: keys 3 and 7 give 3 << 16 | 7 = 196615.
                            var x = Math.Min(gpVm.Key.Key, dependentGp.Key.Key);
                            var y = Math.Max(gpVm.Key.Key, dependentGp.Key.Key);
                            xDependenciesForAdding.Add(x << 16 | y);

                            if (xDependenciesForAdding.Count > 1)
                            {
                                // more than one dependency on x axis found
                                return false;
                            }
                        }
                    }
                }

                if (!gpVm.GetRefPositionInfoBaseVm(selectedSize).IsAbsolutePositionYFixedAllSizes)
                {
                    // The Y pass uses the lookup overload without the true argument.
                    var dependentGps = this.Shaping.GradingPointBusinessInternal.GetAllDependentGradingPoints(gpVm);
                    foreach (var dependentGp in dependentGps)
                    {
                        if (allGradingPoints.Contains(dependentGp))
                        {
                            var x = Math.Min(gpVm.Key.Key, dependentGp.Key.Key);
                            var y = Math.Max(gpVm.Key.Key, dependentGp.Key.Key);
                            yDepenciesForAdding.Add(x << 16 | y);

                            if (yDepenciesForAdding.Count > 1)
                            {
                                // more than one dependency on y axis found
                                return false;
                            }
                        }
                    }
                }
            }

            // A dependency pair on an axis combined with two fixed points on the same axis is
            // rejected.
            if ((yDepenciesForAdding.Count > 0 && possibleFixedY.Count >= 2) || (xDependenciesForAdding.Count > 0 && possibleFixedX.Count >= 2))
            {
                return false;
            }

            // check if members have dependencies between, if there are dependencies return false;
            foreach (var gpVm in allGradingPoints)
            {
                // Any dependency whose position grading point is itself in the set rejects the
                // grouping.
                foreach (var gpDependency in gpVm.GradingPointDependenciesCollection)
                {
                    if (allGradingPoints.Contains(gpDependency.KindPositionGradingPointViewModel))
                    {
                        return false;
                    }
                }
            }

            // Maps a dependent group's key to the key of the point that first reached it through
            // the lookup with false. Points of one existing group are examined through a single
            // member only.
            var checkDictionaryYDependency = new Dictionary<ushort, ushort>();
            var alreadyTestedFordependenciyGroups = new List<ushort>();
            foreach (var gpVm in allGradingPoints)
            {
                var gpGroupVm = gpVm.GetGradingPointGroupingViewModel();
                if (gpGroupVm != null)
                {
                    if (alreadyTestedFordependenciyGroups.Contains(gpGroupVm.Key.Key))
                    {
                        continue;
                    }
                    else
                    {
                        alreadyTestedFordependenciyGroups.Add(gpGroupVm.Key.Key);
                    }
                }

                var itemList = this.Shaping.GradingPointBusinessInternal.GetAllDependentGradingPointsWithGrouping(gpVm, false);
                foreach (var dependentGpVm in itemList)
                {
                    var dependentGroupVm = dependentGpVm.GetGradingPointGroupingViewModel();
                    if (dependentGroupVm != null)
                    {
                        // A group already reached from a different point is a conflict, unless the
                        // current point is grouped or is that same source point.
                        if (checkDictionaryYDependency.ContainsKey(dependentGroupVm.Key.Key))
                        {
                            if (checkDictionaryYDependency[dependentGroupVm.Key.Key] == gpVm.Key.Key || gpVm.IsGrouped)
                            {
                                continue;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            checkDictionaryYDependency.Add(dependentGroupVm.Key.Key, gpVm.Key.Key);
                        }
                    }
                }
            }

            // The same check again, using the lookup with true.
            var checkDictionaryXDependency = new Dictionary<ushort, ushort>();
            alreadyTestedFordependenciyGroups = new List<ushort>();
            foreach (var gpVm in allGradingPoints)
            {
                var gpGroupVm = gpVm.GetGradingPointGroupingViewModel();
                if (gpGroupVm != null)
                {
                    if (alreadyTestedFordependenciyGroups.Contains(gpGroupVm.Key.Key))
                    {
                        continue;
                    }
                    else
                    {
                        alreadyTestedFordependenciyGroups.Add(gpGroupVm.Key.Key);
                    }
                }

                var itemList = this.Shaping.GradingPointBusinessInternal.GetAllDependentGradingPointsWithGrouping(gpVm, true);
                foreach (var dependentGpVm in itemList)
                {
                    var dependentGroupVm = dependentGpVm.GetGradingPointGroupingViewModel();
                    if (dependentGroupVm != null)
                    {
                        if (checkDictionaryXDependency.ContainsKey(dependentGroupVm.Key.Key))
                        {
                            if (checkDictionaryXDependency[dependentGroupVm.Key.Key] == gpVm.Key.Key || gpVm.IsGrouped)
                            {
                                continue;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            checkDictionaryXDependency.Add(dependentGroupVm.Key.Key, gpVm.Key.Key);
                        }
                    }
                }
            }

            // After the membership check above, this finds existingGroup when any point already
            // belongs to it, and null otherwise.
            var existingGroupVm = allGradingPoints.FirstOrDefault((gp) => gp.GetGradingPointGroupingViewModel() != null)?.GetGradingPointGroupingViewModel();

            // The single shape of the selected size, used to ask which handles the existing group
            // allows.
            var singleShapeVm = allGradingPoints[0].FabricPieceViewModel.GetSingleShapeViewModel(selectedSize);
            var gradingPointGroupScalable = allGradingPoints.Where((gp) => !gp.IsGrouped);
            // Applies only when two or more new points join an existing group. If one new point
            // depends on another, the group must still allow stretching along the related axis.
            if (existingGroupVm != null && gradingPointGroupScalable.Count() > 1)
            {
                bool allDependentOfOtherMembers = false;
                foreach (var gradingPointToAdd in gradingPointGroupScalable)
                {
                    foreach (var dependedGradingPoint in this.Shaping.GradingPointBusinessInternal.GetAllDependentGradingPoints(gradingPointToAdd, true))
                    {
                        if (gradingPointGroupScalable.Contains(dependedGradingPoint))
                        {
                            allDependentOfOtherMembers = true;
                            break;
                        }
                    }

                    if (allDependentOfOtherMembers)
                    {
                        break;
                    }
                }

                // The handles are computed for the group as it is now, before the points are
                // added.
                var gradedPointGroupScalingDirections = this.GetGradingPointGroupScalingDirections(singleShapeVm, existingGroupVm);

                // check if direction add would be possible, y position follows x position
                if ((!gradedPointGroupScalingDirections.HasFlag(GradingPointGroupingGrasperPositions.MiddleLeft) && !gradedPointGroupScalingDirections.HasFlag(GradingPointGroupingGrasperPositions.MiddleRight)) && allDependentOfOtherMembers)
                {
                    return false;
                }
                else
                {
                    // If the true lookup found a dependency among the new points and the group
                    // allows neither MiddleLeft nor MiddleRight, false was returned above. Here
                    // the flag is reset, and the default lookup is checked against TopMiddle and
                    // BottomMiddle.
                    allDependentOfOtherMembers = false;
                    foreach (var gradingPointToAdd in gradingPointGroupScalable)
                    {
                        foreach (var dependedGradingPoint in this.Shaping.GradingPointBusinessInternal.GetAllDependentGradingPoints(gradingPointToAdd))
                        {
                            if (gradingPointGroupScalable.Contains(dependedGradingPoint))
                            {
                                allDependentOfOtherMembers = true;
                                break;
                            }
                        }

                        if (allDependentOfOtherMembers)
                        {
                            break;
                        }
                    }

                    // check if direction add would be possible, x position follows y position
                    if ((!gradedPointGroupScalingDirections.HasFlag(GradingPointGroupingGrasperPositions.BottomMiddle) && !gradedPointGroupScalingDirections.HasFlag(GradingPointGroupingGrasperPositions.TopMiddle)) && allDependentOfOtherMembers)
                    {
                        return false;
                    }
                }
            }

            // Reached only when every check above has passed.
            return true;
        }

        /// <summary>
        /// Before one axis is scaled, finds the first member lying on the rectangle's minimum edge.
        /// If that member's stored percentage on the axis is 1, the stored percentages are mirrored
        /// against the rectangle, so they are recomputed without touching target positions. A zero
        /// width or height skips the test.
        /// </summary>
        private void CheckAndCorrectOrientationOfGroupPositionInPercentag(ISingleShapeDataViewModel singeShapeVm, ITableItemGradingPointGroupingViewModel group, List<ITableItemGradingPointViewModel> gradingPointsOfGroup, bool movedHorizontal)
        {
            var surroundingTuple = this.GetSurroundingRectangleForSize(singeShapeVm, group, true);
            bool newSurroundingRecatangledNeeded = false;
            if (movedHorizontal)
            {
                if (!HelpingMethods.EqualPosition(surroundingTuple.Item2.X - surroundingTuple.Item1.X, 0))
                {
                    foreach (var gradingPointViewModel in gradingPointsOfGroup)
                    {
                        var gpPositionProperties = gradingPointViewModel.GetRefPositionInfoBaseVm(singeShapeVm.ShapeSizeDataViewModel);
                        // The first member on the minimum edge decides: a value other than 1 ends
                        // the search without any change.
                        if (HelpingMethods.EqualPosition(gpPositionProperties.DataItem.TargetPositionInCm.GetAngledDistanceToVerticalAxis(singeShapeVm.FabricPieceViewModel.RotationAngle), surroundingTuple.Item1.X))
                        {
                            if (!HelpingMethods.EqualPosition(gpPositionProperties.GroupPositionInPercentage.X, 1))
                            {
                                break;
                            }
                            else
                            {
                                newSurroundingRecatangledNeeded = true;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                if (!HelpingMethods.EqualPosition(surroundingTuple.Item2.Y - surroundingTuple.Item1.Y, 0))
                {
                    foreach (var gradingPointViewModel in gradingPointsOfGroup)
                    {
                        var gpPositionProperties = gradingPointViewModel.GetRefPositionInfoBaseVm(singeShapeVm.ShapeSizeDataViewModel);
                        if (HelpingMethods.EqualPosition(gpPositionProperties.DataItem.TargetPositionInCm.GetAngledDistanceToHorizontalAxis(singeShapeVm.FabricPieceViewModel.RotationAngle), surroundingTuple.Item1.Y))
                        {
                            if (!HelpingMethods.EqualPosition(gpPositionProperties.GroupPositionInPercentage.Y, 1))
                            {
                                break;
                            }
                            else
                            {
                                newSurroundingRecatangledNeeded = true;
                                break;
                            }
                        }
                    }
                }
            }

            // if it is needed recalculate position in percentage for all group members
            if (newSurroundingRecatangledNeeded)
            {
                // False keeps the target positions as they are; only the percentages are rebuilt.
                this.SetPercentageValuesForGroupMembers(group, false);
            }
        }

        /// <summary>
        /// Copies the group's members into a new list, so the mover receives a list separate from
        /// the group's collection.
        /// </summary>
        private static IList<ITableItemGradingPointViewModel> GetGradingPointsToMove(double deltaInCmX, double deltaInCmY, ITableItemGradingPointGroupingViewModel group)
        {
            var gradingPointsToMove = new List<ITableItemGradingPointViewModel>();

            foreach (var gradingPoint in group.GradingPointCollection.ToList())
            {
                gradingPointsToMove.Add(gradingPoint);
            }

            return gradingPointsToMove;
        }
    }
}
