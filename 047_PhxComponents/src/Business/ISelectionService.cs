/*
 * Declares one access point to the selections of many editors. Each ISelectedElements property
 * holds the selection of one kind of view model or data item. The ICommand properties expose
 * actions on shape lines and shape marks and navigation between them. The interface extends
 * ICleanup, so implementations also carry that cleanup contract.
 */
using Phx.Components.Business.SelectionService;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.ControlDimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Formula;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Measurement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormBorderColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormPieceRef;
using System.Runtime.InteropServices;
using System.Windows.Input;

namespace Phx.Components.Business;

/// <summary>
/// Cross module access on all selection services (stitches, gks shape elements, jacquard bands, ...)
/// </summary>
[Guid("693cb258-d28b-4a9c-a117-59514f65b294")]
public interface ISelectionService : ICleanup
{
    /// <summary>
    /// As ICommand members these carry their own CanExecute checks; this group applies shape line
    /// or shape mark settings in other sizes.
    /// </summary>
    ICommand ApplyShapeLineAttributesInOtherSizesCommand { get; }
    ICommand ApplyShapeLineCurvePropertiesInOtherSizesCommand { get; }
    ICommand ApplyShapeMarkFreeInOtherSizesCommand { get; }
    ICommand ApplyShapeMarkLineDependedInOtherSizesCommand { get; }

    /// <summary>
    /// This group copies shape line or shape mark settings to the mirrored counterpart.
    /// </summary>
    ICommand CopyShapeLineAttributesToMirroredShapeLineCommand { get; }
    ICommand CopyShapeMarkFreeAttributesToMirroredShapeMarkCommand { get; }
    ICommand CopyShapeMarkLineDependedToMirroredShapeLineCommand { get; }

    /// <summary>
    /// Navigation steps backward, forward, or to the mirrored element.
    /// </summary>
    ICommand NavigateBackwardCommand { get; }
    ICommand NavigateForwardCommand { get; }
    ICommand NavigateMirroredCommand { get; }

    ISelectedElements<IConcreteDimensioningViewModel> SelectedConcreteDimensioningViewModels { get; }

    ISelectedElements<ITableItemControlDimensioningViewModel> SelectedControlDimensioningViewModels { get; }

    ISelectedElements<ITableItemFormulaViewModel> SelectedFormulaViewModels { get; }

    ISelectedElements<ITableItemGradingPointGroupingViewModel> SelectedGradingPointsGroupsViewModels { get; }

	ISelectedElements<IKnittingRangePlacementDataViewModel> SelectedKnittingRangePlacementDataViewModels { get; }

	/// <summary>
	/// Line-dependent and origin-or-free shape marks share one view model type but are kept as two
	/// separate selection properties.
	/// </summary>
	ISelectedElements<ITableItemShapeMarkViewModel> SelectedLineDependentShapeMarkViewModels { get; }

    ISelectedElements<ITableItemMeasurementViewModel> SelectedMeasurementViewModels { get; }

	ISelectedElements<ITableItemShapeMarkViewModel> SelectedOriginOrFreeShapeMarkViewModels { get; }

	ISelectedElements<IGksShapeElementAnchorViewModel> SelectedShapeElementAnchorViewModels { get; }

	ISelectedElements<IShapeElementDataViewModel> SelectedShapeElementViewModels { get; }

	/// <summary>
	/// Shape line points, shape lines and shape sub-lines likewise share
	/// ITableItemShapeLineViewModel across three separate selections.
	/// </summary>
	ISelectedElements<ITableItemShapeLineViewModel> SelectedShapeLinePointViewModels { get; }

    ISelectedElements<ITableItemShapeLineViewModel> SelectedShapeLineViewModels { get; }

	ISelectedElements<ITableItemShapeLineViewModel> SelectedShapeSubLineViewModels { get; }

	/// <summary>
	/// Unlike its neighbours, this selection holds FormPiecePositionInfo data items from the data
	/// layer, not view models.
	/// </summary>
	ISelectedElements<Data.PatternData.FormPiecePositionInfo> SelectedFormPiecePositionInfos { get; }

	ISelectedElements<ITableItemFormBorderColorViewModel> SelectedFormBorderColorViewModels { get; }
    ISelectedElements<ITableItemFormPieceViewModel> SelectedFormPieceViewModels { get; }

    /// <summary>
    /// getPrevious chooses the direction from currentShapeLine. Both currentShapeLine and the
    /// result are nullable, so a start without a current line and an answer of no line can both be
    /// expressed.
    /// </summary>
    ITableItemRefShapeLine? GetPreviewOrNextMainShapeLine(Data.PatternData.Shape.ISingleShapeData singleShape, ITableItemRefShapeLine? currentShapeLine, bool getPrevious);
    void PublishClearSelectionOfShapeObjects();

    void RemoveUnpassableShapeElements(ISingleShapeDataViewModel singleShapeDataViewModel);

	void UpdateCanExecuteFunctions();
}
