/*
 * Wires a single-shape view model to table, grading, selection and transaction events, builds the
 * ribbon action commands for two alternative command sets, and rebuilds derived state such as
 * anchors, free marks and the body outline. The event handlers named in AttachEvents react to
 * those sources, and ConcreteDimensionItemCollectionChanged shows the pattern of marking work in
 * the shared UpdateKindAfterTransaction flags instead of acting at once. The command-set methods
 * are iterators, so commands are created only while a caller enumerates them. The Create methods
 * clean up the child view models they replace and then rebuild them from the current data view
 * model.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure.Selectable;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.Dialogs.Shape.ResizeShape;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.UI.GksViews.Views.LineShapeView;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Extensions;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SingleShape
	{
	/// <summary>
	/// A SIngleShapeViewModel contains all markers, points, lines and elements of the single shape.
	/// </summary>
	public partial class GksSingleShapeViewModel : ViewModelBase, ISelectable, IActionRibbonCommands
		{
		/// <summary>
		/// Subscribes this view model's handlers with +=, so calling it more than once on the same
		/// instance registers every handler again and each event would then run its handler several
		/// times.
		/// </summary>
		void AttachEvents()
			{
			// Changes to the line and mark tables of the underlying single shape reach this view
			// model through these two table events.
			SingleShape.TableShapeLine.TableCollectionChanged += OnShapeLineTableCollectionChanged;
			SingleShape.TableShapeMark.TableCollectionChanged += OnShapeMarkTableCollectionChanged;
			// Grading properties, control dimensions and knitting range placements are all reached
			// through the grading data view model of the owning shape collection, so those three
			// subscriptions follow that one object.
			IGradingDataViewModel gradingDataViewModel = SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel;
			gradingDataViewModel.GradingPropertiesDataViewModel.ItemChanged += GradingPropertiesDataViewModelOnItemChanged;
			gradingDataViewModel.TableControlDimensioningViewModel.Items.AddCollectionChanged(OnControlDimensionTableCollectionChanged);
			gradingDataViewModel.TableKnittingRangeViewModel.KnittingRangePlacementCollectionChanged += TableKnittingRangeViewModelOnKnittingRangePlacementCollectionChanged;
			SingleShapeDataViewModel.FabricPieceViewModel.StartDataRefViewModel.ItemChanged += StartDataRefViewModelOnItemChanged;
			SingleShapeDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel.PatternElementCollectionViewModel.PatternElementCollection.CollectionChanged += PatternElementViewModelOnItemCollectionChanged;
			// The transaction manager is fetched from the dependency injection factory, and both
			// the start and the close of a transaction are observed.
			ITransactionManager transactionManager = DependencyInjectionFactory.GetInstance<ITransactionManager>();
			transactionManager.TransactionStarted += OnTransactionStarted;
			transactionManager.TransactionClosed += OnTransactionClosed;
			// Each selection list of the global selection service gets its own handler, so a
			// selection change in any of these categories reaches this view model.
			GlobalStatus.SelectionService.SelectedShapeLineViewModels.SelectedItemsChanged += SelectedTableItemShapeLineViewModelsOnSelectedItemsChanged;
			GlobalStatus.SelectionService.SelectedShapeSubLineViewModels.SelectedItemsChanged += SelectedTableItemShapeSubLineViewModelsOnSelectedItemsChanged;
			GlobalStatus.SelectionService.SelectedShapeLinePointViewModels.SelectedItemsChanged += SelectedTableItemShapeLinePointViewModelsOnSelectedItemsChanged;
			GlobalStatus.SelectionService.SelectedOriginOrFreeShapeMarkViewModels.SelectedItemsChanged += SelectedShapeMarkViewModelsOnSelectedItemsChanged;
			GlobalStatus.SelectionService.SelectedLineDependentShapeMarkViewModels.SelectedItemsChanged += SelectedLineDependentShapeMarkViewModelsOnSelectedItemsChanged;
			GlobalStatus.SelectionService.SelectedShapeElementViewModels.SelectedItemsChanged += SelectedShapeElementViewModelsOnSelectedItemsChanged;
			GlobalStatus.SelectionService.SelectedConcreteDimensioningViewModels.SelectedItemsChanged += SelectedItemConcreteDimensioningViewModelsOnSelectedItemsChanged;
			GlobalStatus.SelectionService.SelectedControlDimensioningViewModels.SelectedItemsChanged += SelectedTableItemControlDimensionViewModelsOnSelectedItemsChanged;
			GlobalStatus.SelectionService.SelectedKnittingRangePlacementDataViewModels.SelectedItemsChanged += SelectedKnittingRangeViewModelsOnSelectedItemsChanged;
			GlobalStatus.SelectionService.SelectedShapeElementAnchorViewModels.SelectedItemsChanged += SelectedShapeAnchorViewModelsOnSelectedItemsChanged;
			GlobalStatus.SelectionService.SelectedGradingPointsGroupsViewModels.SelectedItemsChanged += SelectedGradingPointsGroupsViewModelsOnSelectedItemsChanged;
			}

		/// <summary>
		/// ORs the GradingDimensions bit into the pending update kinds instead of assigning it, so
		/// bits already set by other handlers stay pending alongside it.
		/// </summary>
		void ConcreteDimensionItemCollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
			{
			UpdateKindAfterTransaction |= UpdateKindAfterTransaction.GradingDimensions;
			}

		/// <summary>
		/// Because this is an iterator, every enumeration creates fresh ActionRibbonCommand
		/// instances. Enumerating the result twice therefore gives two separate sets of commands
		/// that share the same delegates.
		/// </summary>
		private IEnumerable<ActionRibbonCommand> CreateActionCommands_GKS()
			{
			// The same execute method backs both new-mark commands, and the boolean argument
			// chooses between them: true for the symmetrical mark point, false for the
			// asymmetrical one.
			ActionRibbonCommand actionRibbonCommand = new ActionRibbonCommand(() => NewShapeMarkPoint_Executed(true));
			ActionRibbonCommandInitializer.InitAsNewSymmetricalShapeMarkPointCommand(actionRibbonCommand);
			yield return actionRibbonCommand;
			actionRibbonCommand = new ActionRibbonCommand(() => NewShapeMarkPoint_Executed(false));
			ActionRibbonCommandInitializer.InitAsNewAsymmetricalShapeMarkPointCommand(actionRibbonCommand);
			yield return actionRibbonCommand;
			// The symmetry commands pair each execute method with its own can-execute check and
			// set only a translation key for the label, while the other commands are set up
			// through ActionRibbonCommandInitializer.
			yield return new ActionRibbonCommand(RemoveSymmetryForAllShapeLinePoints_Executed, RemoveSymmetryForAllShapeLinePoints_CanExecute)
				{
				LabelTranslationKey = "SingleShapeBox_RemoveSymmetryFromAllGradingPoints"
				};
			yield return new ActionRibbonCommand(RemoveSymmetryForAllMarkPoints_Executed, RemoveSymmetryForAllMarkPoints_CanExecuted)
				{
				LabelTranslationKey = "SingleShapeBox_RemoveSymmetryFromAllMarkPoints"
				};
			yield return new ActionRibbonCommand(RestoreSymmetryOfAllShapeLinePointsFromLeftToRight_Executed, RestoreSymmetryOfAllShapeLinePointsFromLeftToRight_CanExecute)
				{
				LabelTranslationKey = "SingleShapeBox_RestoreSymmetryFromAllGradingPointsLeftToRight"
				};
			yield return new ActionRibbonCommand(RestoreSymmetryOfAllShapeLinePointsFromRightToLeft_Executed, RestoreSymmetryOfAllShapeLinePointsFromRightToLeft_CanExecute)
				{
				LabelTranslationKey = "SingleShapeBox_RestoreSymmetryFromAllGradingPointsRightToLeft"
				};
			yield return new ActionRibbonCommand(RestoreSymmetryOfAllMarkPointsFromLeftToRight_Executed, RestoreSymmetryOfAllMarkPointsFromLeftToRight_CanExecute)
				{
				LabelTranslationKey = "SingleShapeBox_RestoreSymmetryFromAllMarkPointsLeftToRight"
				};
			yield return new ActionRibbonCommand(RestoreSymmetryOfAllMarkPointsFromRightToLeft_Executed, RestoreSymmetryOfAllMarkPointsFromRightToLeft_CanExecute)
				{
				LabelTranslationKey = "SingleShapeBox_RestoreSymmetryFromAllMarkPointsRightToLeft"
				};
			yield return new ActionRibbonCommand(RemoveSingleShapeStartupMapping_Executed, null)
				{
				LabelTranslationKey = "SingleShape_RemoveStartupMapping"
				};
			// The paste command uses the same execute and can-execute delegates as the paste
			// command in the NLS set, but each set builds its own instance.
			actionRibbonCommand = new ActionRibbonCommand(PasteShapeElement_Executed, PasteShapeElement_CanExecute);
			ActionRibbonCommandInitializer.InitAsPasteShapeElementCommand(actionRibbonCommand);
			yield return actionRibbonCommand;
			actionRibbonCommand = new ActionRibbonCommand(ShowFabricPiecePropertiesDialogCommand_Executed);
			ActionRibbonCommandInitializer.InitAsShowFabricPiecePropertiesDialogCommand(actionRibbonCommand);
			yield return actionRibbonCommand;
			}

		/// <summary>
		/// Null entries are yielded between groups of commands, so any code that enumerates this
		/// sequence has to accept null items. The first two commands follow the same true/false
		/// pattern as the GKS set but call the NLS variant of the mark-point method.
		/// </summary>
		private IEnumerable<ActionRibbonCommand> CreateActionCommands_NLS()
			{
			ActionRibbonCommand actionRibbonCommand = new ActionRibbonCommand(() => NewShapeMarkPoint_NLS_Executed(true));
			ActionRibbonCommandInitializer.InitAsNewSymmetricalShapeMarkPointCommand(actionRibbonCommand);
			yield return actionRibbonCommand;
			actionRibbonCommand = new ActionRibbonCommand(() => NewShapeMarkPoint_NLS_Executed(false));
			ActionRibbonCommandInitializer.InitAsNewAsymmetricalShapeMarkPointCommand(actionRibbonCommand);
			yield return actionRibbonCommand;
			yield return null;
			// The can-execute delegate ignores its argument and returns true, so the vertical
			// mirror command is always enabled.
			actionRibbonCommand = new ActionRibbonCommand(OnMirrorSingleShapeVerticallyExecute, _ => true);
			ActionRibbonCommandInitializer.InitAsMirrorSingleShapeVerticallyCommand(actionRibbonCommand);
			yield return actionRibbonCommand;
			yield return null;
			// Unlike the commands built here, the tooltip command is an existing instance owned by
			// GksViewViewModelBase, so every enumeration yields that same object.
			yield return GksViewViewModelBase.ShowToolTipCommand;
			yield return null;
			actionRibbonCommand = new ActionRibbonCommand(PasteShapeElement_Executed, PasteShapeElement_CanExecute);
			ActionRibbonCommandInitializer.InitAsPasteShapeElementCommand(actionRibbonCommand);
			yield return actionRibbonCommand;
			yield return null;
			// The three control-dimension commands get no can-execute delegate, so their enabled
			// state is left to how ActionRibbonCommand handles a missing one.
			actionRibbonCommand = new ActionRibbonCommand(CreateVerticalControlDimensionsOfShapeElement_Executed);
			ActionRibbonCommandInitializer.InitAsCreateVerticalControlDimensionsOfShapeElementCommand(actionRibbonCommand);
			yield return actionRibbonCommand;
			actionRibbonCommand = new ActionRibbonCommand(CreateHorizontalControlDimensionsOfShapeElement_Executed);
			ActionRibbonCommandInitializer.InitAsCreateHorizontalControlDimensionsOfShapeElementCommand(actionRibbonCommand);
			yield return actionRibbonCommand;
			actionRibbonCommand = new ActionRibbonCommand(DeleteAllControlDimensionsOfThisShapeElement_Executed);
			ActionRibbonCommandInitializer.InitAsDeleteAllControlDimensionsOfThisShapeElementCommand(actionRibbonCommand);
			yield return actionRibbonCommand;
			yield return null;

			if (false /* other version: SingleShape.ShapeInputType == ShapeInputType.Ruler (ShapeInputType holds no Ruler) */)
				{
				actionRibbonCommand = new ActionRibbonCommand(() =>
				{
				IResizeShapeDialog dialog = DependencyInjectionFactory.GetInstance<IResizeShapeDialog>();
				dialog.Init(SingleShapeDataViewModel);
				dialog.DoModal(Application.Current.MainWindow!);
				dialog.Cleanup();
				}, (obj) =>
				{
				if (SingleShape.PatternProject.ShapeCollection == null)
					{
					return false;
					}

				IEnumerable<Key16> knittingRangeTypeKeys = SingleShape.RangeAttributeItems.Select(i => i.KnittingRangeTypeKey);
				IEnumerable<Key16> usedKeys = SingleShape.PatternProject.ShapeCollection.Grading.TableKnittingRange
					.Where(r => knittingRangeTypeKeys.Contains(r.Key))
					.Select(r => r.StitchDensityKey);

				return !usedKeys.Any(k => k.Key != default && k.Key != SingleShape.TableItemFabricPiece.StitchDensityPatternKey.Key);
				});
				ActionRibbonCommandInitializer.InitAsOpenResizeShapeCommand(actionRibbonCommand);
				yield return actionRibbonCommand;
				}

			yield return null;

			// The cast through "as" with ?. yields null rather than throwing when
			// GksViewViewModelBase is not a LineShapeViewViewModel, so this last entry can also be
			// null.
			yield return ((this.GksViewViewModelBase as LineShapeViewViewModel)?.OpenSingleShapePropertiesDialogCommand);
			}

		/// <summary>
		/// Rebuilds the anchor view models from AdditionalShapeElementViewModels, which therefore
		/// have to be current before this is called.
		/// </summary>
		void CreateAnchorViewModels()
			{
			// The ?. allows AnchorViewModels to be null, as on a first call. Any existing anchors
			// are cleaned up before the list is replaced, so the old instances must not be used
			// afterwards.
			AnchorViewModels?.ForEach((item) =>
			{
			item.Cleanup();
			});

			// When this shape is not the one for the active size, the anchors become an empty list
			// rather than null, so later code can enumerate them without a null check.
			if (!IsSingleShapeForActiveSize)
				{
				AnchorViewModels = [];
				return;
				}

			// ToList materialises the helper's sequence once, so AnchorViewModels holds fixed
			// instances instead of re-running the helper on each enumeration.
			AnchorViewModels = SingleShapeHelper.CreateAnchorViewModelsOfAdditionalShapeElements(this, AdditionalShapeElementViewModels, false).ToList();
			}

		void CreateBodyGeometry()
			{
			// Replaces the geometry with a polyline built from MainShapeLineViewModelsOfBody as it
			// stands now. Later changes to those lines are reflected only after this method runs
			// again.
			BodyGeometry = GeometryHelpers.CreatePolyLineGeometryOfMainLines(MainShapeLineViewModelsOfBody);
			}

		void CreateFreeShapeMarkViewModels()
			{
			// Existing free mark view models are cleaned up before the list is rebuilt, so they
			// should not be used after this call.
			FreeShapeMarkViewModels.ForEach((item) =>
			{
			item.Cleanup();
			});

			FreeShapeMarkViewModels = SingleShapeDataViewModel.FreeTableItemShapeMarkCollection
				.Where(m => false /* other version: m.OriginPointAllSizes.Equals(OriginKind.FreeEntry) (OriginKind holds no FreeEntry) */)
				.Select(vm => new FreeShapeMarkViewModel(this, vm))
				.ToList();
			}

		/// <summary>
		/// Collects main line points of base shape elements and passes them, together with a
		/// grading point, to the shared horizontal control dimension routine.
		/// </summary>
		private void CreateHorizontalControlDimensionsOfShapeElement_Executed()
			{
			// When the base element's geometry is mirrored, only points whose current location
			// lies in the left half are kept. For example, a mirrored base with three points on
			// each half passes three points, and the same base unmirrored passes all six. In both
			// cases points of non-base shape elements are excluded.
			List<MainShapeLinePointViewModel> shapeLinePointViewModels = SingleShapeDataViewModel.BaseShapeElementDataViewModel.GeometryMirrorType == MirrorKind.Mirrored
	? MainShapeLinePointViewModelsOfAllShapeElements.Where(static m => m.IsCurrentPointLocationLeftHalf && m.TableItemShapeLineViewModel.ShapeElementDataViewModel.ShapeElementType.Equals(ShapeElementType.Base)).ToList()
	: MainShapeLinePointViewModelsOfAllShapeElements.Where(static m => m.TableItemShapeLineViewModel.ShapeElementDataViewModel.ShapeElementType.Equals(ShapeElementType.Base)).ToList();

			// The grading point comes from the first origin mark view model. It is null when there
			// are no origin marks, or when that first mark has no grading point view model.
			CreateHorizontalControlDimensionsOfShapeElement(shapeLinePointViewModels, OriginShapeMarkViewModels.FirstOrDefault()?.TableItemGradingPointViewModel);
			}
		}
	}
