using Phx.Components.Business;
namespace Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Phx.Extensions.UI;
using BasicControls.ActionCommands;
using BasicControls.Helpers;
using Business;
using Components.UI.ApplicationService;
using Components.UI.ApplicationService.Services;
using Data;
using Data.PatternData;
using Data.PatternData.Shape;
using Data.PatternData.Tables;
using DrawingTools;
using GksViews.Common.Interfaces;
using GksViews.Common.ViewModels.SingleShape;
using IGksViews.DrawingTools;
using VmControls.Shape.CurveParameter.CurveParameterPopup;
using ViewModelFactory.Base.Table.TableItem;
using ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;

/// <summary>
/// Represents the base of the view model for shape lines displayed as either surface- or line- highlight.
/// </summary>
/// <seealso cref="SingleShapePartViewModel" />
/// <seealso cref="IZIndexed" />
public class MainShapeLineViewModelBase : SingleShapePartViewModel, IZIndexed
{
	private ActionRibbonCommand showShapeLineDetailsViewCommand;

	private ActionRibbonCommand showShapeLinePropertiesCommand;

	/// <summary>
	/// Initializes a new instance of the <see cref="MainShapeLineViewModelBase"/> class.
	/// </summary>
	/// <param name="gksSingleShapeViewModel">The GKS single shape view model.</param>
	/// <param name="tableItemShapeLineViewModel">The table item shape line view model.</param>
	public MainShapeLineViewModelBase(GksSingleShapeViewModel gksSingleShapeViewModel, ITableItemShapeLineViewModel tableItemShapeLineViewModel)
		: base(gksSingleShapeViewModel)
	{
		this.TableItemShapeLineViewModel = tableItemShapeLineViewModel;

		// When the shaping business implements both interfaces, the line-shape check below runs
		// second and its result wins.
		if (gksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness is IShapingGrading multiLineShape)
		{
			this.IsLineMirrored = multiLineShape.SingleShapeBusiness.IsShapeLineMirroredOverOrigin(this.TableItemShapeLineViewModel);
		}

		if (gksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness is IShapingLineShape)
		{
			this.IsLineMirrored = this.TableItemShapeLineViewModel.ShapeElementDataViewModel.GeometryMirrorType.Equals(MirrorKind.Mirrored);
		}

		// The positions are computed once, in the unit the view uses when the object is built.
		// They are not recomputed when the line data changes later, which only flags the shape for
		// a redraw.
		this.RasterizedInfos = gksSingleShapeViewModel.GksViewViewModelBase.IsViewInStitchUnit
			? this.ConvertZeroBasedToAbsolutePositionInStitches()
			: this.ConvertZeroBasedPositionsToAbsolutePositionInCm();

		// The handlers attached here must be detached in Cleanup, or the table item keeps this
		// view model reachable.
		this.AttachEvents();
	}

	/// <summary>
	/// Gets a value indicating whether the associated shape line instance exists and has an error.
	/// </summary>
	/// <value><c>true</c> if the shape line has an error; otherwise, <c>false</c>.</value>
	internal bool IsLineError => !(this.TableItemShapeLineViewModel?.ErrorState == ShapeLineErrorState.None);

	/// <summary>
	/// Gets a value indicating whether this shape line was mirrored at the shape.
	/// </summary>
	/// <value><c>true</c> if the shape line was mirrored; otherwise, <c>false</c>.</value>
	internal bool IsLineMirrored { get; }

	/// <summary>
	/// Gets a value indicating whether this instance is on the left hand side relative to the origin of the shape.
	/// </summary>
	/// <value><c>true</c> if this instance is on the left side; otherwise, <c>false</c>.</value>
	internal bool IsLineLocationLeftHalf => this.TableItemShapeLineViewModel.LineLocationForMainLine == LineLocation.LeftHalf;

	/// <summary>
	/// Gets a value indicating whether this instance is on the right hand side relative to the origin of the shape.
	/// </summary>
	/// <value><c>true</c> if this instance is on the right side; otherwise, <c>false</c>.</value>
	internal bool IsLineLocationRightHalf => this.TableItemShapeLineViewModel.LineLocationForMainLine == LineLocation.RightHalf;

	/// <summary>
	/// Gets a value indicating whether this shape line is the starting shape line of the entire shape line set.<br/>
	/// Starting points of non-starting shape lines would redundantly duplicate existing geometry points.
	/// </summary>
	/// <value><c>true</c> if this instance is start geometry; otherwise, <c>false</c>.</value>
	internal bool IsStartGeometry => this.TableItemShapeLineViewModel?.IsStartGeometry ?? false;

	/// <summary>
	/// Gets the rasterized infos, AKA converted from zero-based model origin points, for the shape line geometry control.
	/// </summary>
	/// <value>The rasterized infos.</value>
	internal IEnumerable<SubLineRasterizedInfo> RasterizedInfos { get; }

	/// <summary>
	/// Gets the shape element data view model.
	/// </summary>
	/// <value>The shape element data view model.</value>
	internal IShapeElementDataViewModel ShapeElementDataViewModel => this.TableItemShapeLineViewModel.ShapeElementDataViewModel;

	/// <summary>
	/// Gets the show shape line details view command.
	/// </summary>
	/// <value>The show shape line details view command.</value>
	internal ActionRibbonCommand ShowShapeLineDetailsViewCommand => this.showShapeLineDetailsViewCommand
		?? (this.showShapeLineDetailsViewCommand = new ActionRibbonCommand(this.OnShowShapeLineDetailsViewCommandExecute, this.OnShowShapeLineDetailsViewCommandCanExecute, true)
		{
			LabelTranslationKey = "ShowShapeLineDetailsViewCommand",
			ScreenTipDescriptionTranslationKey = "ShowShapeLineDetailsViewCommand",
			ImageSourceSmallKey = "ShapeLineDetailView16",
			ImageSourceLargeKey = "ShapeLineDetailView32"
		});

	/// <summary>
	/// Gets the show shape line properties command.
	/// </summary>
	/// <value>The show shape line properties command.</value>
	internal ActionRibbonCommand ShowShapeLinePropertiesCommand => this.showShapeLinePropertiesCommand
		?? (this.showShapeLinePropertiesCommand = new ActionRibbonCommand(this.OnShowShapeLinePropertiesCommandExecute, this.OnShowShapeLinePropertiesCommandCanExecute, true)
		{
			LabelTranslationKey = "ShowShapeLineProperties",
			ScreenTipDescriptionTranslationKey = "ShowShapeLinePropertiesTooltip",
			ScreenTipHeaderTranslationKey = "ShowShapeLinePropertiesTooltipHeader",
			ImageSourceSmallKey = "ShapeLineProperties16",
			ImageSourceLargeKey = "ShapeLineProperties32"
		});

	/// <summary>
	/// Gets the table item grading point view model.
	/// </summary>
	/// <value>The table item grading point view model.</value>
	internal ITableItemGradingPointViewModel TableItemGradingPointViewModel => this.TableItemShapeLineViewModel.TableItemGradingPointViewModel;

	/// <summary>
	/// Gets the table item shape line key.
	/// </summary>
	/// <value>The table item shape line key.</value>
	internal Key16 TableItemShapeLineKey => this.TableItemShapeLineViewModel?.Key ?? default(Key16);

	/// <summary>
	/// Gets the table item shape line view model.
	/// </summary>
	/// <value>The table item shape line view model.</value>
	internal ITableItemShapeLineViewModel TableItemShapeLineViewModel { get; }

	/// <summary>
	/// Gets the tool window manager service.
	/// </summary>
	/// <value>The tool window manager service.</value>
	internal IToolWindowManagerService ToolWindowManagerService => DependencyInjectionFactory.GetInstance<IApplicationService>().ToolWindowManagerService;

	/// <summary>
	/// Gets the total size of the stitch.
	/// </summary>
	/// <value>The total size of the stitch.</value>
	internal Size TotalStitchSize
	{
		// Sizes are reported as absolute values, because a line can run in the negative direction.
		// Without a table item, the result is an empty size.
		get
		{
			if (this.TableItemShapeLineViewModel != null)
			{
				return new Size(Math.Abs(this.TableItemShapeLineViewModel.LineSizeXInStitches), Math.Abs(this.TableItemShapeLineViewModel.LineSizeYInStitches));
			}

			return default(Size);
		}
	}

	/// <summary>
	/// Gets or sets the Z-index to be used for stacking.
	/// </summary>
	/// <value>
	/// The Z- order value where level 0 is the bottom. A negative value indicates that no index was set.
	/// </value>
	public int ZIndex { get; set; }

	/// <summary>
	/// Cleans up resources like event handlers.
	/// </summary>
	public override void Cleanup()
	{
		// Detaches the same two handlers that AttachEvents added, so a cleaned-up view model no
		// longer changes the shape's update flags.
		this.TableItemShapeLineViewModel.RasterizeInformationViewModel.ItemChanged -= this.RasterizeInformationOnItemChanged;
		this.TableItemShapeLineViewModel.ItemChanged -= this.MainLineTableItemShapeLineViewModelOnItemChanged;
		base.Cleanup();
	}

	/// <summary>
	/// Creates the context menu and ribbon action commands for the GKS application.
	/// </summary>
	/// <returns>All created action commands.</returns>
	/// <remarks>If a <c>null</c> value is returned (i.e. using the yield keyword) then a separator is added at the corresponding position in the resulting command array.</remarks>
	protected override IEnumerable<ActionRibbonCommand> CreateActionCommands_GKS()
	{
		var globalStatus = this.GksSingleShapeViewModel.GksViewViewModelBase.GlobalStatus;

		var newSymmetricalEndPointDrawingToolCommand = new ActionRibbonCommand(this.NewSymmetricalEndPointDrawingToolCommand_Executed, this.NewSymmetricalEndPointDrawingToolCommand_CanExecute);
		ActionRibbonCommandInitializer.InitAsNewSymmetricalEndPointCommand(newSymmetricalEndPointDrawingToolCommand);
		yield return newSymmetricalEndPointDrawingToolCommand;

		var newAsymmetricalEndPointDrawingToolCommand = new ActionRibbonCommand(this.NewAsymmetricalEndPointDrawingToolCommand_Executed, NewAsymmetricalEndPointDrawingToolCommand_CanExecute);
		ActionRibbonCommandInitializer.InitAsNewEndPointAsymmetricalCommand(newAsymmetricalEndPointDrawingToolCommand);
		yield return newAsymmetricalEndPointDrawingToolCommand;

		var copyPropertiesCommand = new ActionRibbonCommand(this.CopyPropertiesDrawingToolCommand_Executed, _ => true);
		ActionRibbonCommandInitializer.InitAsCopyPropertiesCommand(copyPropertiesCommand);
		yield return copyPropertiesCommand;

		// ------------------------------------------------------------
		yield return null;

		// These commands come from the shared selection service, so they are the same instances
		// for every line.
		yield return globalStatus.SelectionService.CopyShapeMarkLineDependedToMirroredShapeLineCommand as ActionRibbonCommand;
		yield return globalStatus.SelectionService.ApplyShapeLineCurvePropertiesInOtherSizesCommand as ActionRibbonCommand;
		yield return globalStatus.SelectionService.ApplyShapeMarkLineDependedInOtherSizesCommand as ActionRibbonCommand;

		// ------------------------------------------------------------
		yield return null;

		// A completion line cannot be deleted from here.
		var deleteLineCommand = new ActionRibbonCommand(this.DeleteLine_Executed, _ => !this.TableItemShapeLineViewModel.IsCompletionLine);
		ActionRibbonCommandInitializer.InitAsDeleteLineCommand(deleteLineCommand);
		yield return deleteLineCommand;

		// ------------------------------------------------------------
		yield return null;

		yield return this.ShowShapeLineDetailsViewCommand;

		// ------------------------------------------------------------
		yield return null;

		yield return this.ShowShapeLinePropertiesCommand;
	}

	/// <summary>
	/// Creates the context menu and ribbon action commands fpr the NLS applications.
	/// </summary>
	/// <returns>All created action commands.</returns>
	/// <remarks>If a <c>null</c> value is returned (i.e. using the yield keyword) then a separator is added at the corresponding position in the resulting command array.</remarks>
	protected override IEnumerable<ActionRibbonCommand> CreateActionCommands_NLS()
	{
		// The curve parameter popup is offered only for shapes entered as shape sizes.
		if (false /* other version: this.GksSingleShapeViewModel.SingleShapeDataViewModel.ShapeInputType.Equals(ShapeInputType.ShapeSizes) (ShapeInputType holds no ShapeSizes) */)
		{
			var lineShapeCurveParameterPopupCommand = new ActionRibbonCommand(this.OpenShapeLineCurveParameterPopupCommand_Executed,
				_ => !this.TableItemShapeLineViewModel.IsCompletionLine, true);
			ActionRibbonCommandInitializer.InitAsLineShapeCurveParameterPopupCommand(lineShapeCurveParameterPopupCommand);
			yield return lineShapeCurveParameterPopupCommand;
		}

		// ------------------------------------------------------------
		yield return null;

		var copyPropertiesCommand = new ActionRibbonCommand(this.CopyPropertiesDrawingToolCommand_Executed, _ => true);
		ActionRibbonCommandInitializer.InitAsCopyPropertiesCommand(copyPropertiesCommand);
		yield return copyPropertiesCommand;

		// ------------------------------------------------------------
		yield return null;

		var newGradingPointForShapeLineLisCommand = new ActionRibbonCommand(this.NewGradingPointForShapeLineLis_Executed, this.NewGradingPointForShapeLineLis_CanExecute);
		ActionRibbonCommandInitializer.InitAsNewEndPointAsymmetricalCommand(newGradingPointForShapeLineLisCommand);
		yield return newGradingPointForShapeLineLisCommand;

		// Inserting is likewise blocked on a completion line.
		var insertShapeLine = new ActionRibbonCommand(this.InsertShapeLine_Executed, _ => !this.TableItemShapeLineViewModel.IsCompletionLine);
		ActionRibbonCommandInitializer.InitAsInsertShapeLineCommand(insertShapeLine);
		yield return insertShapeLine;

		// Combining is offered for every input type except single shape lines.
		if (true /* other version: this.GksSingleShapeViewModel.SingleShapeDataViewModel.ShapeInputType != ShapeInputType.ShapeLine (ShapeInputType holds no ShapeLine) */)
		{
			var combineShapeLines = new ActionRibbonCommand(this.CombineShapeLines_Executed, this.CombineShapeLines_CanExecute);
			ActionRibbonCommandInitializer.InitAsCombineShapeLinesCommand(combineShapeLines);
			yield return combineShapeLines;
		}

		// ------------------------------------------------------------
		yield return null;

		var deleteLineCommand = new ActionRibbonCommand(this.DeleteLine_Executed, _ => !this.TableItemShapeLineViewModel.IsCompletionLine);
		ActionRibbonCommandInitializer.InitAsDeleteLineCommand(deleteLineCommand);
		yield return deleteLineCommand;

		// ------------------------------------------------------------
		yield return null;

		var openShapeLineAttributesCommand = new ActionRibbonCommand(this.OpenShapeLineAttributesCommand_Executed, this.OpenShapeLineAttributesCommand_CanExecute, true);
		ActionRibbonCommandInitializer.InitAsLineShapeEnironmentShapeLineAttributesCommand(openShapeLineAttributesCommand);
		yield return openShapeLineAttributesCommand;
	}

	private void AttachEvents()
	{
		this.TableItemShapeLineViewModel.ItemChanged += this.MainLineTableItemShapeLineViewModelOnItemChanged;
		this.TableItemShapeLineViewModel.RasterizeInformationViewModel.ItemChanged += this.RasterizeInformationOnItemChanged;
	}

	/// <summary>
	/// Builds the centimetre positions by walking backwards from the line's absolute end position
	/// and subtracting each stepping. The result has one more entry than there are steppings.
	/// Example: an end at (10,20) with steppings (2,3) then (4,5) gives (10,20), then (6,15), then
	/// (4,12), which is reversed to (4,12), (6,15), (10,20).
	/// </summary>
	private IEnumerable<SubLineRasterizedInfo> ConvertZeroBasedPositionsToAbsolutePositionInCm()
	{
		var currentPosition = this.TableItemShapeLineViewModel.AbsolutePositionInCm;
		var rasterizedInfoKeys = this.TableItemShapeLineViewModel.DataItem.RasterizeInformation.ShapeLineKeys;
		var stepping = this.TableItemShapeLineViewModel.DataItem.RasterizeInformation.SteppingsInCm;
		// With no keys or no steppings there is nothing to rasterize, so the geometry control gets
		// an empty sequence instead of a lone end point.
		if (rasterizedInfoKeys == null || stepping == null)
		{
			return Enumerable.Empty<SubLineRasterizedInfo>();
		}

		// The end point is paired with the last sub-line key. Each earlier point takes the key at
		// the same index as the stepping that led back to it, so the steppings and the keys are
		// expected to have the same length.
		IList<SubLineRasterizedInfo> possibleResult = new List<SubLineRasterizedInfo>
		{
			new SubLineRasterizedInfo { Position = currentPosition, TableItemShapeLineKey = rasterizedInfoKeys.LastOrDefault() },
		};

		// The loop runs from the last stepping to the first because every position is derived from
		// the one after it.
		for (var j = stepping.Length - 1; j >= 0; j--)
		{
			currentPosition = Phx.Extensions.UI.PointExtension.Subtract(currentPosition, stepping[j].ToPoint());
			var inCm = new SubLineRasterizedInfo { Position = currentPosition, TableItemShapeLineKey = rasterizedInfoKeys[j] };
			possibleResult.Add(inCm);
		}

		// After reversing, the points run from the start of the line to its end.
		return possibleResult.Reverse();
	}

	/// <summary>
	/// Works like the centimetre variant, but it starts from the rasterized end position in
	/// stitches and subtracts the stitch steppings.
	/// </summary>
	private IEnumerable<SubLineRasterizedInfo> ConvertZeroBasedToAbsolutePositionInStitches()
	{
		var currentPosition = this.TableItemShapeLineViewModel.DataItem.RasterizeInformation.EndPosInStitches.ToPoint();
		var rasterizedInfoKeys = this.TableItemShapeLineViewModel.DataItem.RasterizeInformation.ShapeLineKeys;
		var stepping = this.TableItemShapeLineViewModel.DataItem.RasterizeInformation.SteppingsInStitches;
		if (rasterizedInfoKeys == null || stepping == null)
		{
			return Enumerable.Empty<SubLineRasterizedInfo>();
		}

		IList<SubLineRasterizedInfo> possibleResult = new List<SubLineRasterizedInfo>
		{
			new SubLineRasterizedInfo { Position = currentPosition, TableItemShapeLineKey = rasterizedInfoKeys.LastOrDefault() },
		};

		for (var j = stepping.Length - 1; j >= 0; j--)
		{
			currentPosition = Phx.Extensions.UI.PointExtension.Subtract(currentPosition, stepping[j].ToPoint());
			var inCm = new SubLineRasterizedInfo { Position = currentPosition, TableItemShapeLineKey = rasterizedInfoKeys[j] };
			possibleResult.Add(inCm);
		}

		return possibleResult.Reverse();
	}

	private void CopyPropertiesDrawingToolCommand_Executed()
	{
		ViewModelCommandHelper.SetCopyPropertiesCommandHandler(this.GksSingleShapeViewModel.GksViewViewModelBase.DrawingToolsController, this);
	}

	private void DeleteLine_Executed()
	{
		ViewModelCommandHelper.DeleteSelectedSingleShapePartsCommandHandler(this.GksSingleShapeViewModel);
	}

	private void InsertShapeLine_Executed()
	{
		this.GksSingleShapeViewModel.InsertShapeLine(this.TableItemShapeLineViewModel);
	}

	private void CombineShapeLines_Executed()
	{
		this.GksSingleShapeViewModel.CombineShapeLines(this.GksSingleShapeViewModel.GlobalStatus.SelectionService.SelectedShapeLineViewModels.SelectedItems);
	}

	/// <summary>
	/// Combining needs at least two selected main lines. They must all lie on the same side, belong
	/// to the same shape element, and form an unbroken run by sort index. Example: with main lines
	/// of sort index 1 to 4, selecting 1 and 3 fails because line 2 also falls in that range, while
	/// selecting 2 and 3 passes.
	/// </summary>
	private bool CombineShapeLines_CanExecute(object obj)
	{
		var selectedMainLines = this.GksSingleShapeViewModel.GlobalStatus.SelectionService.SelectedShapeLineViewModels.SelectedItems.Where(x => x.IsMainLine).ToList();
		if (selectedMainLines.DistinctBy(x => x.LineLocationForMainLine).Count() > 1)
		{
			return false;
		}

		if (selectedMainLines.DistinctBy(e => e.ShapeElementDataViewModel).Count() > 1)
		{
			return false;
		}

		if (selectedMainLines.Count < 2)
		{
			return false;
		}

		var first = selectedMainLines.First();
		var mainLines = first.ShapeElementDataViewModel!.TableItemShapeLineCollection.Where(ml => ml.IsMainLine).OrderBy(l => l.SortIndex).ToList();
		// When the count of main lines within the selected sort-index range equals the selection
		// count, no unselected line sits between the chosen ones.
		if (mainLines.Where(ml => ml.SortIndex >= selectedMainLines.Min(min => min.SortIndex) && ml.SortIndex <= selectedMainLines.Max(max => max.SortIndex)).Count() != selectedMainLines.Count)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Marks which parts of the shape need redrawing after the current transaction. Flags are ORed
	/// in so that several changes within one transaction add up.
	/// </summary>
	private void MainLineTableItemShapeLineViewModelOnItemChanged(object sender, EventArgs<TableItemShapeLineViewModelProperties> eventArgs)
	{
		switch (eventArgs.Argument)
		{
			// A change in geometry points can move lines, dimensions and the knitting range
			// placement, so all four are flagged.
			// case TableItemShapeLineViewModelProperties.GeometryPointBuilder: (other version: TableItemShapeLineViewModelProperties holds no GeometryPointBuilder)
				// {
					// this.GksSingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.ShapeLines;
					// this.GksSingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.ControlDimensions;
					// this.GksSingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.GradingDimensions;
					// this.GksSingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.KnittingRangePlacement;
					// break;
				// }

			// case TableItemShapeLineViewModelProperties.ControlSizeX: (other version: TableItemShapeLineViewModelProperties holds no ControlSizeX, ControlSizeY)
			// case TableItemShapeLineViewModelProperties.ControlSizeY:
				// {
					// this.GksSingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.ShapeLines;
					// break;
				// }

			// case TableItemShapeLineViewModelProperties.TableItemGradingPointViewModel: (other version: TableItemShapeLineViewModelProperties holds no TableItemGradingPointViewModel)
				// {
					// this.GksSingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.ShapeLines;
					// break;
				// }

			// // Assigns a copied list back to the property, so that the property's setter runs and
			// // refreshes the main line view models.
			// case TableItemShapeLineViewModelProperties.ShapeLineExtensionStart: (other version: TableItemShapeLineViewModelProperties holds no ShapeLineExtensionStart)
				// {
					// var mainShapeLineViewModelsOfAllShapeElements = this.GksSingleShapeViewModel.MainShapeLineViewModelsOfAllShapeElements.ToList();
					// this.GksSingleShapeViewModel.MainShapeLineViewModelsOfAllShapeElements = mainShapeLineViewModelsOfAllShapeElements;
					// break;
				// }

			case TableItemShapeLineViewModelProperties.ShapeCurveTypeForMainLine:
				{
					this.GksSingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.ShapeLines;
					break;
				}

			// case TableItemShapeLineViewModelProperties.ShapeLineSpaceRelativeToRight: (other version: TableItemShapeLineViewModelProperties holds no ShapeLineSpaceRelativeToRight)
				// {
					// this.GksSingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.ShapeLines;
					// break;
				// }

			// case TableItemShapeLineViewModelProperties.ShapeCurvePropertiesViewModel: (other version: TableItemShapeLineViewModelProperties holds no ShapeCurvePropertiesViewModel)
				// {
					// this.GksSingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.ShapeLines;
					// break;
				// }
		}
	}

	private static bool NewAsymmetricalEndPointDrawingToolCommand_CanExecute(object obj) => true;

	private void NewAsymmetricalEndPointDrawingToolCommand_Executed()
	{
		this.NewEndPointAction(DrawingToolKind.NewAsymmetricalShapeLinePoint);
	}

	/// <summary>
	/// Does nothing if the controller does not hand back a new-shape-line-point tool for the
	/// requested kind.
	/// </summary>
	private void NewEndPointAction(DrawingToolKind newDrawingToolKind)
	{
		var drawingToolsController = this.GksSingleShapeViewModel.GksViewViewModelBase.DrawingToolsController;
		if (drawingToolsController.SetDrawingTool(newDrawingToolKind) is not NewShapeLinePointDrawingTool drawingTool)
		{
			return;
		}

		drawingTool.IsSymmetrical = newDrawingToolKind == DrawingToolKind.NewSymmetricalShapeLinePoint;
		// The tool performs a single action and then stops instead of staying active.
		drawingTool.IsMultiAction = false;
		drawingTool.NewGradingPointAction(this, drawingToolsController.SingleShapeVisualHostPositionMouseButtonActioned);
	}

	private bool NewGradingPointForShapeLineLis_CanExecute(object obj)
	{
		if (false /* other version: this.GksSingleShapeViewModel.SingleShapeDataViewModel.ShapeInputType.Equals(ShapeInputType.ShapeSizes) (ShapeInputType holds no ShapeSizes) */ && true /* other version: this.TableItemShapeLineViewModel.ShapeCurveTypeForMainLine != ShapeCurveType.Spiral (ShapeCurveType holds no Spiral) */)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// The mouse position is converted to an offset from this line's absolute stitch position. The
	/// fraction is cut off before subtracting. Example: a mouse X of 15.7 with a line at X 10 gives
	/// 5.
	/// </summary>
	private void NewGradingPointForShapeLineLis_Executed()
	{
		if (this.GksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness is IShapingLineShape shapingLine)
		{
			var x = (int)this.GksSingleShapeViewModel.GksViewViewModelBase.MousePositionRelatedToActiveSingleShapeOriginPoint.X - this.TableItemShapeLineViewModel.AbsolutePositionXInStitches;
			var y = (int)this.GksSingleShapeViewModel.GksViewViewModelBase.MousePositionRelatedToActiveSingleShapeOriginPoint.Y - this.TableItemShapeLineViewModel.AbsolutePositionYInStitches;
			// The new grading point is created inside one transaction so it is applied as a single
			// unit.
			using (new TransactionUnit(TransactionId.NewGradingPoint))
			{
				shapingLine.SingleShapeBusiness.CreateGradingPointForShapeLineLis(this.TableItemShapeLineViewModel, x, y);
			}
		}
	}

	/// <summary>
	/// Allowed only for grading shapes, only when a point view model exists for this line's grading
	/// point, and only when another grading point may be inserted before it.
	/// </summary>
	private bool NewSymmetricalEndPointDrawingToolCommand_CanExecute(object obj)
	{
		if (this.GksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness is not IShapingGrading multiLineShape)
		{
			return false;
		}

		var mainShapeLinePointViewModelBase = this.GksSingleShapeViewModel.MainShapeLinePointViewModelsOfAllShapeElements?.FirstOrDefault(m => m.TableItemGradingPointViewModel.Equals(this.TableItemShapeLineViewModel.TableItemGradingPointViewModel));
		return mainShapeLinePointViewModelBase != null && multiLineShape.GradingPointBusiness.CanBeInsertAnotherGradingPointBefore(this.TableItemShapeLineViewModel.TableItemGradingPointViewModel, true);
	}

	private void NewSymmetricalEndPointDrawingToolCommand_Executed()
	{
		this.NewEndPointAction(DrawingToolKind.NewSymmetricalShapeLinePoint);
	}

	/// <summary>
	/// Besides enabling the command, this sets the ribbon button's checked state to show whether
	/// the detail tool window is open. The state falls back to unchecked when that window is
	/// missing.
	/// </summary>
	private bool OnShowShapeLineDetailsViewCommandCanExecute(object obj)
	{
		if (obj is ActiproSoftware.Windows.Controls.Ribbon.Input.ICheckableCommandParameter commandParameter)
		{
			commandParameter.IsChecked = false;
			var shapeLineDetailViewModel = this.ToolWindowManagerService.ToolWindowShapeLineDetailViewModel;
			commandParameter.IsChecked = shapeLineDetailViewModel != null && shapeLineDetailViewModel.IsOpen;
			commandParameter.Handled = true;
		}

		return true;
	}

	private void OnShowShapeLineDetailsViewCommandExecute()
	{
		this.ToolWindowManagerService.ToolWindowShapeLineDetailViewModel?.Toggle();
	}

	/// <summary>
	/// Plain callers get true straight away. For a checkable ribbon parameter, the checked state
	/// follows the properties window's open state.
	/// </summary>
	private bool OnShowShapeLinePropertiesCommandCanExecute(object obj)
	{
		if (obj is not ActiproSoftware.Windows.Controls.Ribbon.Input.ICheckableCommandParameter commandParameter)
		{
			return true;
		}

		commandParameter.IsChecked = false;
		var shapeLinePropertyViewModel = this.ToolWindowManagerService.ToolWindowShapeLinePropertyViewModel;
		commandParameter.IsChecked = shapeLinePropertyViewModel != null && shapeLinePropertyViewModel.IsOpen;
		commandParameter.Handled = true;
		return true;
	}

	private void OnShowShapeLinePropertiesCommandExecute()
	{
		this.ToolWindowManagerService.ToolWindowShapeLinePropertyViewModel.Show();
	}

	/// <summary>
	/// The checked state follows the attributes window's open state.
	/// </summary>
	private bool OpenShapeLineAttributesCommand_CanExecute(object obj)
	{
		if (obj is ActiproSoftware.Windows.Controls.Ribbon.Input.ICheckableCommandParameter commandParameter)
		{
			commandParameter.IsChecked = DependencyInjectionFactory.GetInstance<IApplicationService>().ToolWindowManagerService.ToolWindowShapeLineAttributesViewModel.IsOpen;
			commandParameter.Handled = true;
		}

		return true;
	}

	private void OpenShapeLineAttributesCommand_Executed()
	{
		this.ToolWindowManagerService.ToolWindowShapeLineAttributesViewModel.Show();
	}

	private void OpenShapeLineCurveParameterPopupCommand_Executed()
	{
		CurveParameterPopupController.Show(this.TableItemShapeLineViewModel, null);
	}

	private void RasterizeInformationOnItemChanged(object sender, EventArgs<RasterizeInformationProperties> eventArgs)
	{
		switch (eventArgs.Argument)
		{
			case RasterizeInformationProperties.EndPosInStitches:
				{
					this.GksSingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.ShapeLines;
					break;
				}
		}
	}
}
