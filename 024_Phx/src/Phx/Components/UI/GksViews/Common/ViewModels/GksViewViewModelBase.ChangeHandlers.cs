/*
 * Change handlers and helpers for the view model, reacting to selection changes, grading property
 * changes, transaction starts and table collection changes by raising property notifications,
 * setting derived values or collecting flags in UpdateKindAfterTransaction. OnTransactionStarted
 * resets those flags to Ignore, and handlers such as ShapeSizeCollectionChanged then OR flags into
 * them, so flags gathered during one transaction don't leak into the next. The four table
 * collection handlers attach and detach item event handlers as rows are added or removed.
 * RepositionFabricPieces writes new grading view positions for the visible fabric pieces,
 * optionally inside one transaction unit.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Data;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Grading;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.GksViews.Common.HotkeyConfiguration;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.Resources.ShapeElementsControl;
using Phx.Components.UI.GksViews.Common.ViewModels.FabricPiece;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnToColorAssignmentRef;

namespace Phx.Components.UI.GksViews.Common.ViewModels;

public abstract partial class GksViewViewModelBase :
	ViewModelBase,
	IEventAggregatorConsumer<GksTemplateChangeMessage>,
	IEventAggregatorConsumer<TransactionChangedMessage>,
	IFocuslessKeyboardEventReceiver,
	IHotkeyConfigurationGksViewViewModel
    , IHotKeyMouseOverClient
{
	#region Properties

	public ListCollectionView ShapeElementItemsView
	{
		get { return shapeElementItemsView; }
		set
		{
			// The setter stores and notifies on every assignment, even when the same view is
			// assigned again.
			shapeElementItemsView = value;
			OnAutoPropertyChanged();
		}
	}

	[CanBeNull]
	public ISingleShapeDataViewModel CurrentActiveSingleShapeDataViewModel
	{
		get { return currentActiveSingleShapeDataViewModel; }
		set
		{
			// The reference check stops a re-assignment of the same instance from raising change
			// notifications.
			if (ReferenceEquals(currentActiveSingleShapeDataViewModel, value))
			{
				return;
			}
			currentActiveSingleShapeDataViewModel = value;
			OnAutoPropertyChanged();

			// Update dependency property
			if (CurrentActiveSingleShapeDataViewModel != null)
			{
				OnPropertyChanged(() => ShapeElementListTitle);
			}
		}
	}

	#endregion

    #region Methods

    /// <summary>
    ///     Helper, get dependency grading points
    /// </summary>
    /// <param name="gradingPointViewModelBase"></param>
    /// <param name="gradingPointViewModels"></param>
    /// <returns>
    ///     Enumerable of grading points <see cref="GksGradingPointViewModel" />
    /// </returns>
    IEnumerable<GksGradingPointViewModel> GetDependencyGradingPoints(
        IGksGradingPoint gradingPointViewModelBase,
        List<GksGradingPointViewModel> gradingPointViewModels)
    {
        // The dependencies are copied once into a list so both passes below walk the same
        // snapshot. As an iterator, this method runs only when the caller enumerates it.
        var dependencies = gradingPointViewModelBase.TableItemGradingPointViewModel
            .GradingPointDependenciesCollection.ToList();
        foreach (var gradingPointDependencyViewModel in dependencies)
        {
            if (gradingPointDependencyViewModel.IsMirroredOnVerticalOriginAxis)
                yield return
                    gradingPointViewModels.FirstOrDefault(m => false /* other version: m.TableItemGradingPointViewModel.OriginKind.Equals(OriginKind.Vertical) (OriginKind holds no Vertical) */);
        }

        // For each dependency, each non-null referenced grading point is mapped back to its view
        // model in this fixed order: axis point 1, axis point 2, mirror axis, mirrored point,
        // position point. A reference with no matching view model yields null, and a point
        // referenced twice is yielded twice, so callers must cope with nulls and duplicates.
        foreach (var gradingPointDependencyViewModel in dependencies)
        {
            if (gradingPointDependencyViewModel.KindAxisGradingPoint1ViewModel != null)
                yield return
                    gradingPointViewModels.FirstOrDefault(m =>
                        m.TableItemGradingPointViewModel.Equals(gradingPointDependencyViewModel.KindAxisGradingPoint1ViewModel));
            if (gradingPointDependencyViewModel.KindAxisGradingPoint2ViewModel != null)
                yield return
                    gradingPointViewModels.FirstOrDefault(m =>
                        m.TableItemGradingPointViewModel.Equals(gradingPointDependencyViewModel.KindAxisGradingPoint2ViewModel));
            if (gradingPointDependencyViewModel.KindMirrorGradingPointAxisViewModel != null)
                yield return
                    gradingPointViewModels.FirstOrDefault(m =>
                        m.TableItemGradingPointViewModel.Equals(gradingPointDependencyViewModel
                            .KindMirrorGradingPointAxisViewModel));
            if (gradingPointDependencyViewModel.KindMirrorGradingPointMirroredViewModel != null)
                yield return
                    gradingPointViewModels.FirstOrDefault(m =>
                        m.TableItemGradingPointViewModel.Equals(gradingPointDependencyViewModel
                            .KindMirrorGradingPointMirroredViewModel));
            if (gradingPointDependencyViewModel.KindPositionGradingPointViewModel != null)
                yield return
                    gradingPointViewModels.FirstOrDefault(m =>
                        m.TableItemGradingPointViewModel.Equals(gradingPointDependencyViewModel
                            .KindPositionGradingPointViewModel));
        }
    }


    /// <summary>
    /// Flattens the grading points of all given shapes into one list: for each shape its free
    /// marks, then its origin marks, then the main line points of all its shape elements. Nothing
    /// is deduplicated, and an empty input gives an empty list.
    /// </summary>
    List<GksGradingPointViewModel> GetGradingPointViewModelsOfSingleShapes(
        IEnumerable<GksSingleShapeViewModel> singleShapeViewModels)
    {
        var items = new List<GksGradingPointViewModel>();
        foreach (var gksSingleShapeViewModel in singleShapeViewModels)
        {
            items.AddRange(gksSingleShapeViewModel.FreeShapeMarkViewModels);
            items.AddRange(gksSingleShapeViewModel.OriginShapeMarkViewModels);
            items.AddRange(gksSingleShapeViewModel.MainShapeLinePointViewModelsOfAllShapeElements);
        }

        return items;
    }

    void GradingDataViewModelOnItemChanged(object sender, EventArgs<GradingDataProperties> eventArgs)
    {
        if (false /* other version: eventArgs.Argument == GradingDataProperties.QualifyLastPointTolerance (GradingDataProperties holds no QualifyLastPointTolerance) */)
        {
            UpdateKindAfterTransaction |= UpdateKindAfterTransaction.ShapeSizes;
        }
    }

    void GradingPropertiesDataViewModelOnItemChanged(object sender, EventArgs<GradingPropertiesDataProperties> eventArgs)
    {
        // Only a change of the user input unit matters here; every other grading property is
        // ignored.
        switch (eventArgs.Argument)
        {
            case GradingPropertiesDataProperties.UserInputUnit:
                // Both the unit flag and the shape line length summary are announced so that bound
                // views redraw unit-dependent values.
                OnPropertyChanged(() => IsInputInCm);
                OnPropertyChanged(() => SelectedShapeLineLengthSummary);
                break;
        }
    }

    void OnTransactionStarted(object sender, EventArgs<TransactionId> e)
    {
        // Plain assignment, not OR, clears any flags left from the previous transaction; handlers
        // that run during the transaction then add their flags on top of Ignore.
        UpdateKindAfterTransaction = UpdateKindAfterTransaction.Ignore;
    }

    /// <param name="withTransaction"> reposition fabric pieces with transaction </param>
    void RepositionFabricPieces(IEnumerable<GksFabricPieceViewModel> fabricPieceViewModels
        , bool withTransaction = true)
    {
        // A null sequence is a no-op; no transaction unit is opened.
        if (fabricPieceViewModels == null)
        {
            return;
        }

        var origins = new List<GksFabricPieceViewModel>();
        var menders = new List<GksFabricPieceViewModel>();

        // Only pieces marked to show and use their shape are placed, and sorting by key keeps the
        // left-to-right order the same from one call to the next.
        foreach (var fabricPieceViewModel in fabricPieceViewModels
                     .Where(fabricPieceViewModel => fabricPieceViewModel.TableItemFabricPieceViewModel
                         .IsShowAndUseShape)
                     .OrderBy(fp => fp.TableItemFabricPieceViewModel.Key.Key))
        {
            if (false /* other version: fabricPieceViewModel.TableItemFabricPieceViewModel.ShapeKind == SingleShapeKind.Origin ||
                fabricPieceViewModel.TableItemFabricPieceViewModel.ShapeKind == SingleShapeKind.Blade ||
                fabricPieceViewModel.TableItemFabricPieceViewModel.ShapeKind == SingleShapeKind.Pocket (SingleShapeKind holds no Origin, Blade, Pocket) */)
            {
                origins.Add(fabricPieceViewModel);
            }
            else
            {
                menders.Add(fabricPieceViewModel);
            }
        }

        // Margin and spacing values are in the same units as Size and FabricPieceContainerOffset.
        const double margin = 10;
        var yPosition = margin; // separate process to position origins and menders
        // With withTransaction set, all the position writes below share one transaction unit that
        // is closed after the last piece; with it cleared, the writes happen without one.
        var transactionUnit = withTransaction ? new TransactionUnit(TransactionId.RepositionFabricPieces, true, default(Guid)) : null;
        // When the first row has entries, yPosition moves from the margin down by the tallest
        // piece in that row plus 2 * margin + 10, so the second row starts below it.
        if (origins.Any())
        {
            double height = 0;
            yPosition += origins.Max(m => m.Size.Height);
            yPosition += height + (2 * margin) + 10;
            var x = 5.0;
            foreach (var origin in origins)
            {
                // Absolute container offsets are added so that a piece whose content sits at a
                // negative offset still lands at x and margin on screen.
                origin.ActiveGksSingleShapeViewModel.SingleShapeDataViewModel.MetaDataViewModel
                    .GradingViewPosition = new Position<double>(Math.Abs(origin.FabricPieceContainerOffset.X) + x,
                    Math.Abs(origin.FabricPieceContainerOffset.Y) + margin);
                x += origin.Size.Width + 20;
            }
        }

        if (menders.Any())
        {
            // Each piece is placed at the running x plus its absolute offset, then x advances by
            // its width plus a 20 gap. Example with an empty first row, zero offsets and widths
            // 100 and 80: yPosition stays 10, so the pieces land at (5, 10) and (125, 10).
            var x = 5.0;
            foreach (var mender in menders)
            {
                mender.ActiveGksSingleShapeViewModel.SingleShapeDataViewModel.MetaDataViewModel
                    .GradingViewPosition = new Position<double>(
                    Math.Abs(mender.FabricPieceContainerOffset.X) + x,
                    Math.Abs(mender.FabricPieceContainerOffset.Y) + yPosition);
                x += mender.Size.Width + 20;
            }
        }

        transactionUnit?.Close();
    }

    void SelectedShapeElementViewModelsOnSelectedItemsChanged(object sender,
        EventArgs<IEnumerable<IShapeElementDataViewModel>> e)
    {
        // The selection is turned into an array once so that the emptiness check and the Contains
        // lookups don't enumerate the source again.
        var globalStatusShapeElements = (e.Argument as IShapeElementDataViewModel[] ?? e.Argument.ToArray());
        if (!globalStatusShapeElements.Any())
        {
            // An empty selection clears the current wrapper.
            CurrentSelectedShapeElementDataWrapperViewModel = null;
            return;
        }
        // The first wrapper whose shape element is in the selection wins; if none matches, the
        // current wrapper becomes null.
        CurrentSelectedShapeElementDataWrapperViewModel =
            ShapeElementDataWrapperViewModels.FirstOrDefault(m =>
                globalStatusShapeElements.Contains(m.ShapeElementDataViewModel));
    }

    void SelectedTableItemShapeLineViewModelsOnSelectedItemsChanged(object sender,
        EventArgs<IEnumerable<ITableItemShapeLineViewModel>> eventArgs)
    {
        // Arrayed once for the same reason as the shape element selection above.
        var shapeLines = (eventArgs.Argument as ITableItemShapeLineViewModel[] ?? eventArgs.Argument.ToArray());
        if (!shapeLines.Any())
        {
            SelectedShapeLineLengthSummary = 0;
            return;
        }

        // The summary is the sum of EffectiveCurveLengthInCm over the selected lines; for example,
        // lines of 12.5 and 7.5 give 20.
        SelectedShapeLineLengthSummary = shapeLines.Sum(value => value.EffectiveCurveLengthInCm);
    }

    void ShapeSizeCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // OR keeps any flags already gathered since the transaction started; each change in the
        // shape size collection only adds ShapeSizes.
        UpdateKindAfterTransaction |= UpdateKindAfterTransaction.ShapeSizes;
    }

    void TableKnittingRangeViewModelCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Only Add and Remove are handled; Replace, Move and Reset leave item subscriptions
        // unchanged.
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                // When NewItems is null, the null-conditional gives null, the pattern fails and
                // nothing is subscribed. OfType drops items of any other type.
                if (e.NewItems?.OfType<ITableItemKnittingRangeViewModel>().ToList() is not IList<ITableItemKnittingRangeViewModel> addedKnittingRangeViewModels)
                {
                    break;
                }

                foreach (var addedKnittingRangeViewModel in addedKnittingRangeViewModels)
                {
                    addedKnittingRangeViewModel.PropertyChanged += AnyKnittingRangeItemChanged;
                }

                break;
            case NotifyCollectionChangedAction.Remove:
                // Removed rows are unsubscribed so that AnyKnittingRangeItemChanged no longer runs
                // for rows that left the table.
                if (e.OldItems?.OfType<ITableItemKnittingRangeViewModel>().ToList() is not IList<ITableItemKnittingRangeViewModel> removedKnittingRangeViewModels)
                {
                    break;
                }

                foreach (var removedKnittingRangeViewModel in removedKnittingRangeViewModels)
                {
                    removedKnittingRangeViewModel.PropertyChanged -= AnyKnittingRangeItemChanged;
                }

                break;
        }
    }

    void TableStitchDensityViewModelCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Same pattern as the knitting range handler, but wired to AnyStitchDensityItemChanged;
        // only Add and Remove are handled.
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                if (e.NewItems?.OfType<ITableItemStitchDensityViewModel>().ToList() is not IList<ITableItemStitchDensityViewModel> addedStitchDensityViewModels)
                {
                    break;
                }

                foreach (var addedStitchDensityViewModel in addedStitchDensityViewModels)
                {
                    addedStitchDensityViewModel.PropertyChanged += AnyStitchDensityItemChanged;
                }

                break;
            case NotifyCollectionChangedAction.Remove:
                if (e.OldItems?.OfType<ITableItemStitchDensityViewModel>().ToList() is not IList<ITableItemStitchDensityViewModel> removedStitchDensityViewModels)
                {
                    break;
                }

                foreach (var removedKnittingRangeViewModel in removedStitchDensityViewModels)
                {
                    removedKnittingRangeViewModel.PropertyChanged -= AnyStitchDensityItemChanged;
                }

                break;
        }
    }

    void TableYarnColorViewModelCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Yarn rows are watched through ItemChanged rather than PropertyChanged, and share
        // AnyYarnColorOrYarnAssignmentChanged with the assignment table below.
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                if (e.NewItems?.OfType<ITableItemYarnViewModel>().ToList() is not IList<ITableItemYarnViewModel> addedYarnColorViewModels)
                {
                    break;
                }

                foreach (var addedYarnColorViewModel in addedYarnColorViewModels)
                {
                    // Each added yarn row gets one subscription per Add event, so a row added
                    // twice without being removed would be subscribed twice.
                    addedYarnColorViewModel.ItemChanged += AnyYarnColorOrYarnAssignmentChanged;
                }

                break;
            case NotifyCollectionChangedAction.Remove:
                if (e.OldItems?.OfType<ITableItemYarnViewModel>().ToList() is not IList<ITableItemYarnViewModel> removedYarnColorViewModels)
                {
                    break;
                }

                foreach (var removedYarnColorViewModel in removedYarnColorViewModels)
                {
                    removedYarnColorViewModel.ItemChanged -= AnyYarnColorOrYarnAssignmentChanged;
                }

                break;
        }
    }

    void TableYarnToColorAssignmentViewModelCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Assignment rows feed the same AnyYarnColorOrYarnAssignmentChanged handler as yarn rows,
        // so a change in either table goes through one path.
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                if (e.NewItems?.OfType<ITableItemYarnToColorAssignmentViewModel>().ToList() is not IList<ITableItemYarnToColorAssignmentViewModel> addedYarnToColorAssignmentViewModels)
                {
                    break;
                }

                foreach (var addedYarnToColorAssignmentViewModel in addedYarnToColorAssignmentViewModels)
                {
                    addedYarnToColorAssignmentViewModel.ItemChanged += AnyYarnColorOrYarnAssignmentChanged;
                }

                break;
            case NotifyCollectionChangedAction.Remove:
                if (e.OldItems?.OfType<ITableItemYarnToColorAssignmentViewModel>().ToList() is not IList<ITableItemYarnToColorAssignmentViewModel> removedYarnToColorAssignmentViewModels)
                {
                    break;
                }

                foreach (var removedYarnToColorAssignmentViewModel in removedYarnToColorAssignmentViewModels)
                {
                    // Unsubscribing on Remove mirrors the Add branch; null OldItems or items of
                    // other types are skipped.
                    removedYarnToColorAssignmentViewModel.ItemChanged -= AnyYarnColorOrYarnAssignmentChanged;
                }

                break;
        }
    }

    #endregion
}
