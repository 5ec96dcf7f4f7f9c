/*
 * Backs one grading dimension drawn between two grading points of a single shape. It wraps a
 * concrete dimensioning model, which holds the offset, master flag and orientation, and a
 * size-specific model, which holds the length and correction. The constructor copies length,
 * correction flag, orientation and formula flag, subscribes to both models' ItemChanged events,
 * and only then computes the UI points; Cleanup removes those handlers. CreateActionCommands_GKS
 * supplies ribbon commands to edit, set master, invert, flip, copy or delete the dimension, and
 * the invert, flip and set-master commands each open a TransactionUnit before calling the grading
 * business. Offset changes set the GradingDimensions update flag so the dimension is redrawn after
 * the transaction.
 */
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using System.Collections.Generic;
using System.Windows;

using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.GksViews.Common.DrawingTools;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using Phx.Components.UI.IGksViews.DrawingTools;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts
{
	public class GradingDimensionViewModel : DimensionViewModelBase
	{
		/// <summary>
		/// Either model may be null: the length then falls back to 0, IsHorizontal and IsFormula
		/// fall back to false, and HasDimensionCorrectionValue keeps its default false.
		/// CalculateDimensionUiPointsOfGradingPoints runs last, after all of these values are
		/// assigned.
		/// </summary>
		public GradingDimensionViewModel(GksSingleShapeViewModel gksSingleShapeViewModel, IConcreteDimensioningViewModel concreteDimensioningViewModel, ISizeSpecificDimensioningViewModel sizeSpecificDimensioningViewModel, IGksGradingPoint startGradingPoint, IGksGradingPoint endGradingPoint) : base(gksSingleShapeViewModel, startGradingPoint, endGradingPoint)
		{
			ConcreteDimensioningViewModel = concreteDimensioningViewModel;
			SizeSpecificDimensioningViewModel = sizeSpecificDimensioningViewModel;
			DimensionLengthInCm = SizeSpecificDimensioningViewModel?.LengthInCm ?? 0d;
			if (SizeSpecificDimensioningViewModel != null)
				HasDimensionCorrectionValue = !SizeSpecificDimensioningViewModel.CorrectionInCm.Equals(0);
			IsHorizontal = ConcreteDimensioningViewModel?.TableItemDimensioningViewModel?.IsHorizontal ?? false;
			IsFormula = ConcreteDimensioningViewModel?.TableItemDimensioningViewModel?.IsDependentOnFormula ?? false;
			AttachEvents();
			CalculateDimensionUiPointsOfGradingPoints();
		}


		public IConcreteDimensioningViewModel ConcreteDimensioningViewModel { get; }
		public ISizeSpecificDimensioningViewModel SizeSpecificDimensioningViewModel { get; }
		/// <summary>
		/// Each handler is attached only for a non-null model, and Cleanup detaches the same pair
		/// under the same null checks, so the two methods must change together.
		/// </summary>
		private void AttachEvents()
		{
			if (ConcreteDimensioningViewModel != null)
				ConcreteDimensioningViewModel.ItemChanged += ConcreteDimensioningViewModelOnItemChanged;
			if (SizeSpecificDimensioningViewModel != null)
				SizeSpecificDimensioningViewModel.ItemChanged += SizeSpecificDimensioningViewModelOnItemChanged;
		}

		#region Overrides of NotifyDataErrorInfoVisualTypeViewModelBase

		public override void Cleanup()
		{
			if (ConcreteDimensioningViewModel != null)
				ConcreteDimensioningViewModel.ItemChanged -= ConcreteDimensioningViewModelOnItemChanged;
			if (SizeSpecificDimensioningViewModel != null)
				SizeSpecificDimensioningViewModel.ItemChanged -= SizeSpecificDimensioningViewModelOnItemChanged;
			base.Cleanup();
		}
		#endregion

		/// <summary>
		/// Only an Offset change is acted on: it ORs GradingDimensions into the shape's pending
		/// update kind, so the dimension is redrawn once the transaction ends. Every other property
		/// is ignored.
		/// </summary>
		private void ConcreteDimensioningViewModelOnItemChanged(object sender, EventArgs<ConcreteDimensioningDataProperties> eventArgs)
		{
			switch (eventArgs.Argument)
			{
				case ConcreteDimensioningDataProperties.Offset:
					GksSingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.GradingDimensions;
					break;
				// case ConcreteDimensioningDataProperties.VisualGroupingSettingsViewModels: (other version: ConcreteDimensioningDataProperties holds no VisualGroupingSettingsViewModels)
					// GksSingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.GradingDimensions;
					// break;
			}
		}

		/// <summary>
		/// Copying is always enabled.
		/// </summary>
		private bool CopyDimension_CanExecute(object obj)
		{
			return true;
		}
		/// <summary>
		/// Records CopyDimension as the active tool kind and then switches to that tool. The action
		/// starts only when the controller returns a CopyGradingDimensionDrawingTool, with
		/// IsMultiAction off, this dimension as the source, and the last mouse position in scale
		/// units.
		/// </summary>
		private void CopyDimension_Executed()
		{
			var drawingToolsController = GksSingleShapeViewModel.GksViewViewModelBase.DrawingToolsController;
			drawingToolsController.CurrentActiveDrawingToolKind = DrawingToolKind.CopyDimension;
			if (drawingToolsController.SetDrawingTool(DrawingToolKind.CopyDimension) is CopyGradingDimensionDrawingTool dimensionTool)
			{
				dimensionTool.IsMultiAction = false;
				dimensionTool.StartAction(drawingToolsController.SingleShapeVisualHostMouseButtonActioned, this, GksSingleShapeViewModel.GksViewViewModelBase.MouseButtonActionPositionInScaleUnit);
			}
		}

		#region Overrides of DimensionViewModelBase

		/// <summary>
		/// This is an iterator, so the commands are created anew each time the sequence is
		/// enumerated. The yield order (edit, set master, invert, four flips, copy, delete) is the
		/// order callers receive them in.
		/// </summary>
		protected override IEnumerable<ActionRibbonCommand> CreateActionCommands_GKS()
		{
			// Edit
			var editCommand = new ActionRibbonCommand(EditCommand_Executed);
			ActionRibbonCommandInitializer.InitAsEditCommand(editCommand);
			yield return editCommand;

			// Its CanExecute also pushes the master state into the ribbon control's check state
			// (see MasterDimension_CanExecute).
			var setMasterDimensionCommand =
				new ActionRibbonCommand(SetMasterDimension_Executed, MasterDimension_CanExecute, true)
				{ LabelTranslationKey = "SingleShapeBox_Dimension_SetMaster" };
			yield return setMasterDimensionCommand;

			var invertPointsCommand =
				new ActionRibbonCommand(InvertPoints_Executed, InvertPoints_CanExecute)
				{ LabelTranslationKey = "SingleShapeBox_Dimension_InvertPoints" };

			yield return invertPointsCommand;

			var flipUpCommand = new ActionRibbonCommand(FlipUp_Executed, FlipUp_CanExecute)
			{ LabelTranslationKey = "SingleShapeBox_Dimension_FlipDownOverUp" };
			yield return flipUpCommand;

			var flipDownCommand = new ActionRibbonCommand(FlipDown_Executed, FlipDown_CanExecute)
			{ LabelTranslationKey = "SingleShapeBox_Dimension_FlipUpOverDown" };
			yield return flipDownCommand;

			var flipRightCommand = new ActionRibbonCommand(FlipRight_Executed, FlipRight_CanExecute)
			{ LabelTranslationKey = "SingleShapeBox_Dimension_FlipLeftOverRight" };
			yield return flipRightCommand;

			var flipLeftCommand = new ActionRibbonCommand(FlipLeft_Executed, FlipLeft_CanExecute)
			{ LabelTranslationKey = "SingleShapeBox_Dimension_FlipRightOverLeft" };
			yield return flipLeftCommand;

			// Copy
			var copyDimensionCommand = new ActionRibbonCommand(CopyDimension_Executed, CopyDimension_CanExecute);
			ActionRibbonCommandInitializer.InitAsCopyDimensionCommand(copyDimensionCommand);
			yield return copyDimensionCommand;

			// Delete
			var deleteCommand = new ActionRibbonCommand(DeleteCommand_Executed);
			ActionRibbonCommandInitializer.InitAsEraserCommand(deleteCommand);
			yield return deleteCommand;
		}

		/// <summary>
		/// Passes the owning shape view model, not this dimension, to the shared delete handler.
		/// </summary>
		private void DeleteCommand_Executed()
		{
			ViewModelCommandHelper.DeleteSelectedSingleShapePartsCommandHandler(GksSingleShapeViewModel);
		}

		/// <summary>
		/// The measurement editor opens only when the active tool is the pointer tool; with any
		/// other tool this command does nothing.
		/// </summary>
		private void EditCommand_Executed()
		{
			if (GksSingleShapeViewModel.GksViewViewModelBase.DrawingToolsController.CurrentActiveDrawingTool is PointerDrawingTool pointerDrawingTool)
				pointerDrawingTool.OpenMeasurementEditor(this);
		}

		/// <summary>
		/// Enabled for vertical dimensions only, since FlipRight and FlipLeft cover horizontal
		/// ones. The grading point business then decides from the two table items whether the flip
		/// is possible.
		/// </summary>
		private bool FlipDown_CanExecute(object obj)
		{
			if (IsHorizontal)
				return false;
			// All four flips return false when the shaping business is not IShapingGrading.
			if (GksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness is not IShapingGrading shapingGrading)
				return false;
			var canMove = shapingGrading.GradingPointBusiness.CanFlipDimensioning(StartGradingPoint.TableItemGradingPointViewModel, EndGradingPoint.TableItemGradingPointViewModel, IsHorizontal);
			return canMove;
		}

		private void FlipDown_Executed()
		{
			var startPosition = StartGradingPoint.AbsolutePositionInCmOrStitches;
			var endPosition = EndGradingPoint.AbsolutePositionInCmOrStitches;
			IGksGradingPoint pointToMirror, gradingPointToFlip;
			// The endpoint with the larger Y becomes pointToMirror. For example, start Y=12 and
			// end Y=5 mirror on start and flip end; with equal Y, end is pointToMirror.
			if (startPosition.Y > endPosition.Y)
			{
				pointToMirror = StartGradingPoint;
				gradingPointToFlip = EndGradingPoint;
			}
			else
			{
				pointToMirror = EndGradingPoint;
				gradingPointToFlip = StartGradingPoint;
			}

			// The unit is opened before the business is fetched, so the mirror call runs inside
			// the flip transaction; the unit is disposed at method end, including on the early
			// return.
			using var transactionUnit = new TransactionUnit(TransactionId.GradingDimension_Flip);
			// The command is enabled only when ShapingBusiness is IShapingGrading (see
			// FlipDown_CanExecute); the null check returns early when no business is set.
			var shapingGrading = (IShapingGrading)GksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness;
			if (shapingGrading == null)
				return;
			// pointToMirror is passed first here. FlipUp_Executed uses the same selection but
			// swaps the two arguments, which is the only difference between the two methods.
			shapingGrading.GradingPointBusiness.MirrorOnGradingPoint(pointToMirror.TableItemGradingPointViewModel, gradingPointToFlip.TableItemGradingPointViewModel, IsHorizontal);
		}

		private bool FlipRight_CanExecute(object obj)
		{
			if(!IsHorizontal)
				return false;

			if (GksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness is not IShapingGrading shapingGrading)
				return false;
			var canMove = shapingGrading.GradingPointBusiness.CanFlipDimensioning(StartGradingPoint.TableItemGradingPointViewModel, EndGradingPoint.TableItemGradingPointViewModel, IsHorizontal);
			return canMove;
		}
		private void FlipRight_Executed()
		{
			var startPosition = StartGradingPoint.AbsolutePositionInCmOrStitches;
			var endPosition = EndGradingPoint.AbsolutePositionInCmOrStitches;
			IGksGradingPoint pointToMirror, gradingPointToFlip;
			// Here the endpoint with the smaller X becomes pointToMirror. For example, start X=3
			// and end X=9 mirror on start and flip end; with equal X, end is pointToMirror.
			if (startPosition.X < endPosition.X)
			{
				pointToMirror = StartGradingPoint;
				gradingPointToFlip = EndGradingPoint;
			}
			else
			{
				pointToMirror = EndGradingPoint;
				gradingPointToFlip = StartGradingPoint;
			}

			using var transactionUnit = new TransactionUnit(TransactionId.GradingDimension_Flip);
			var shapingGrading = (IShapingGrading)GksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness;
			if (shapingGrading == null)
				return;
			// pointToMirror is passed first; FlipLeft_Executed makes the same selection but passes
			// the two points in reverse order.
			shapingGrading.GradingPointBusiness.MirrorOnGradingPoint(pointToMirror.TableItemGradingPointViewModel, gradingPointToFlip.TableItemGradingPointViewModel, IsHorizontal);
		}

		private bool FlipUp_CanExecute(object obj)
		{
			if (IsHorizontal)
				return false;

			if (GksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness is not IShapingGrading shapingGrading)
				return false;
			var canMove = shapingGrading.GradingPointBusiness.CanFlipDimensioning(StartGradingPoint.TableItemGradingPointViewModel, EndGradingPoint.TableItemGradingPointViewModel, IsHorizontal);
			return canMove;
		}

		private void FlipUp_Executed()
		{
			var startPosition = StartGradingPoint.AbsolutePositionInCmOrStitches;
			var endPosition = EndGradingPoint.AbsolutePositionInCmOrStitches;
			IGksGradingPoint pointToMirror, gradingPointToFlip;
			if (startPosition.Y > endPosition.Y)
			{
				pointToMirror = StartGradingPoint;
				gradingPointToFlip = EndGradingPoint;
			}
			else
			{
				pointToMirror = EndGradingPoint;
				gradingPointToFlip = StartGradingPoint;
			}

			using var transactionUnit = new TransactionUnit(TransactionId.GradingDimension_Flip);
			var shapingGrading = (IShapingGrading)GksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness;
			if (shapingGrading == null)
				return;
			// The arguments are reversed compared with FlipDown_Executed: the point to flip comes
			// first.
			shapingGrading.GradingPointBusiness.MirrorOnGradingPoint(gradingPointToFlip.TableItemGradingPointViewModel, pointToMirror.TableItemGradingPointViewModel, IsHorizontal);
		}

		private bool FlipLeft_CanExecute(object obj)
		{
			if (!IsHorizontal)
				return false;
			if (GksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness is not IShapingGrading shapingGrading)
				return false;
			var canMove = shapingGrading.GradingPointBusiness.CanFlipDimensioning(StartGradingPoint.TableItemGradingPointViewModel, EndGradingPoint.TableItemGradingPointViewModel, IsHorizontal);
			return canMove;
		}

		private void FlipLeft_Executed()
		{
			var startPosition = StartGradingPoint.AbsolutePositionInCmOrStitches;
			var endPosition = EndGradingPoint.AbsolutePositionInCmOrStitches;
			IGksGradingPoint pointToMirror, gradingPointToFlip;
			if (startPosition.X < endPosition.X)
			{
				pointToMirror = StartGradingPoint;
				gradingPointToFlip = EndGradingPoint;
			}
			else
			{
				pointToMirror = EndGradingPoint;
				gradingPointToFlip = StartGradingPoint;
			}

			using var transactionUnit = new TransactionUnit(TransactionId.GradingDimension_Flip);
			var shapingGrading = (IShapingGrading)GksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness;
			if (shapingGrading == null)
				return;
			// The arguments are reversed compared with FlipRight_Executed: the point to flip comes
			// first.
			shapingGrading.GradingPointBusiness.MirrorOnGradingPoint(gradingPointToFlip.TableItemGradingPointViewModel, pointToMirror.TableItemGradingPointViewModel, IsHorizontal);
		}
		/// <summary>
		/// Unlike the flips, this is offered for both orientations; the business decides from the
		/// two table items and IsHorizontal.
		/// </summary>
		private bool InvertPoints_CanExecute(object obj)
		{
			if (GksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness is not IShapingGrading shapingGrading)
				return false;
			var canInvert = shapingGrading.GradingPointBusiness.CanGradingPointsBeInverted(StartGradingPoint.TableItemGradingPointViewModel, EndGradingPoint.TableItemGradingPointViewModel, IsHorizontal);
			return canInvert;
		}

		private void InvertPoints_Executed()
		{
			var startPoint = StartGradingPoint.TableItemGradingPointViewModel;
			var endPoint = EndGradingPoint.TableItemGradingPointViewModel;

			// Inversion is recorded under the GradingDimension_Flip transaction id rather than an
			// id of its own.
			using var transactionUnit = new TransactionUnit(TransactionId.GradingDimension_Flip);
			var shapingGrading = (IShapingGrading)GksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness;
			if (shapingGrading == null)
				return;
			shapingGrading.GradingPointBusiness.InvertToGradingPoint(startPoint, endPoint, IsHorizontal);
		}

		/// <summary>
		/// Copies IsMasterDimension into the ribbon's checkable parameter and marks it handled. The
		/// command is disabled when the dimension is already master, or when there is no concrete
		/// model, because IsMasterDimension then yields true. Without a checkable parameter the
		/// command stays enabled.
		/// </summary>
		private bool MasterDimension_CanExecute(object obj)
		{
			if (obj is ICheckableCommandParameter checkableCommandParameter)
			{
				checkableCommandParameter.IsChecked = IsMasterDimension;
				checkableCommandParameter.Handled = true;
				if (checkableCommandParameter.IsChecked == true)
					return false;
			}

			return true;
		}
		private void SetMasterDimension_Executed()
		{
			using var transactionUnit = new TransactionUnit(TransactionId.GradingDimension_SetMaster);
			var shapingGrading = (IShapingGrading)GksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness;
			if (shapingGrading == null)
				return;
			// IsMasterDimension later reads the resulting flag back from this same concrete model.
			shapingGrading.MeasurementBusiness.SetMasterDimensioning(ConcreteDimensioningViewModel);
		}

		#endregion

		/// <summary>
		/// Unlike IsFormula and IsHorizontal, which are fixed at construction, this flag has a
		/// public setter.
		/// </summary>
		public bool HasDimensionCorrectionValue { get; set; }
		internal bool IsFormula { get; }
		internal override sealed bool IsHorizontal { get; }
		/// <summary>
		/// The getter falls back to true when there is no concrete model. The setter writes
		/// straight through to that model and has no null check.
		/// </summary>
		internal bool IsMasterDimension { get => ConcreteDimensioningViewModel?.IsMasterDimension ?? true;
			set => ConcreteDimensioningViewModel.IsMasterDimension = value; }

		/// <summary>
		/// The getter yields 0 when there is no concrete model. The setter returns early on an
		/// equal value, so no transaction is opened for a no-op; otherwise the write happens inside
		/// a GradingDimension_SetOffset transaction.
		/// </summary>
		internal override sealed double OffsetToStartPoint
		{
			get => ConcreteDimensioningViewModel?.Offset ?? 0d;
			set
			{
				if (ConcreteDimensioningViewModel.Offset.Equals(value))
					return;
				using var transactionUnit = new TransactionUnit(TransactionId.GradingDimension_SetOffset);
				ConcreteDimensioningViewModel.Offset = value;
			}
		}

		private void SizeSpecificDimensioningViewModelOnItemChanged(object sender, EventArgs<SizeSpecificDimensioningViewModelProperties> eventArgs)
		{
			switch (eventArgs.Argument)
			{
				// Only changes to the reference point positions trigger a redraw. Length and
				// CorrectionInCm are ignored here, so DimensionLengthInCm and
				// HasDimensionCorrectionValue keep their constructor values.
				// case SizeSpecificDimensioningViewModelProperties.RefPointPositionParameterOne: (other version: SizeSpecificDimensioningViewModelProperties holds no RefPointPositionParameterOne)
					// GksSingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.GradingDimensions;
					// break;
				// case SizeSpecificDimensioningViewModelProperties.Length: (other version: SizeSpecificDimensioningViewModelProperties holds no Length)
					// break;
				// case SizeSpecificDimensioningViewModelProperties.RefPointPositionParameterTwo: (other version: SizeSpecificDimensioningViewModelProperties holds no RefPointPositionParameterTwo)
					// GksSingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.GradingDimensions;
					// break;
				case SizeSpecificDimensioningViewModelProperties.CorrectionInCm:
					break;

			}
		}
	}
}
