/*
 * Builds fabric pieces and their shape elements for grading-mode pattern projects. The DXF import
 * path pairs each imported end point with a stepping height and turns off shaping calculation and
 * rasterizing through Shaping.IgnoreUpdate. It then adds a fabric piece row, its base grading
 * point and a vectorized base element, turns updates back on, and refreshes the piece properties
 * and every single shape. Other methods add an element or a base element to each size of a piece,
 * mirror an element using the piece's rotation, or duplicate a piece and keep only one side's
 * grading points.
 */
using Phx.Components.Business.Base;
using Phx.Components.Business.Grading;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using Phx.Translation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Phx.Components.Business
{
  /// <summary>
  /// Manipulation operations of Fabric Piece specialized for Grading mode.
  /// </summary>
  internal partial class FabricPieceBusinessForGrading : FabricPieceBusinessBase, IFabricPieceBusinessForGrading
  {
    /// <summary>
    /// Create a Fabric Piece with several related objects and NestingTools data.
    /// </summary>
    /// <param name="name">Designated name.</param>
    public ITableItemFabricPieceViewModel CreateDxfImportFabricPieceForGrading(IShapeCollectionViewModel shapeCollectionViewModel,
                                                                               String name,
                                                                               Boolean mirror,
                                                                               List<Position<Double>> leftEndPoints,
                                                                               List<Position<Double>> rightEndPoints,
                                                                               Int32 quantity,
                                                                               ITableItemStitchDensityViewModel tableItemStitchDensityViewModel)
    {
      // Each end point is copied into a new Position and paired with
      // SteppingHeight.OnEvenNumberedRows, the form CreateVectorizedBaseShapeElement takes, so the
      // caller's lists are left as they are.
      List<Tuple<Position<Double>, SteppingHeight>> vectorizedLeftEndPoints = [];
      List<Tuple<Position<Double>, SteppingHeight>> vectorizedRightEndPoints = [];
      foreach (Position<Double> position in leftEndPoints)
      {
        vectorizedLeftEndPoints.Add(new Tuple<Position<Double>, SteppingHeight>(new Position<Double>(position.X, position.Y), SteppingHeight.OnEvenNumberedRows));
      }
      foreach (Position<Double> position in rightEndPoints)
      {
        vectorizedRightEndPoints.Add(new Tuple<Position<Double>, SteppingHeight>(new Position<Double>(position.X, position.Y), SteppingHeight.OnEvenNumberedRows));
      }
      // Calculation and rasterizing stay off while the piece is assembled step by step; they are
      // turned back on before the property updates below and on the missing-view-model exit.
      Shaping.IgnoreUpdate = Ignore.CalculationAndRasterize;
      //
      // Create the Fabric Piece itself.
      //
      ITableRefFabricPiece temp_tableFabricPiece = shapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.DataTable;
      ITableItemRefFabricPiece newFabricPiece = (ITableItemRefFabricPiece)temp_tableFabricPiece.CreateItem();
      // GetNextFreeMainKey reports an exhausted key range as Key16.Empty, and the method then
      // returns null without creating anything.
      newFabricPiece.Key = temp_tableFabricPiece.GetNextFreeMainKey();
      if (newFabricPiece.Key.Key == Key16.Empty.Key)
      {
        return null;// This exit should never be used.
      }
      // The name is made unique against the translated names of existing rows, e.g. if "Front" and
      // "Front_1" exist, the result is "Front_2".
      StringBuilder actualNewFabricPieceName = new StringBuilder(String.Empty);
      actualNewFabricPieceName.Append(name);
      String suffix = String.Empty;
      for (ushort i = 1; i < UInt16.MaxValue; i++)// This exit should never be used.
      {
        // The suffix lags the counter by one: pass i tests the suffix set in pass i-1, and the
        // first pass tests the bare name.
        if (temp_tableFabricPiece.Any((fp) => TranslationManager.GetTextByGID(fp.Name) == actualNewFabricPieceName?.ToString() + suffix))
        {
          suffix = "_" + i.ToString();
        }
        else
        {
          actualNewFabricPieceName.Append(suffix);
          break;
        }
      }
      newFabricPiece.Name = actualNewFabricPieceName.ToString();
      newFabricPiece.ShapeKind = SingleShapeKind.ShapeGroup;
      newFabricPiece.StitchDensityPatternKey = tableItemStitchDensityViewModel.Key;
      newFabricPiece.StitchDensityStartKey = tableItemStitchDensityViewModel.Key;
      // In C#'s default unchecked context the cast keeps only the low 16 bits, so a quantity above
      // 65535 wraps.
      newFabricPiece.CountOfPiecesToKnit = (UInt16)quantity;
      // Both stitch density keys point to the same chosen table item before the row is added.
      temp_tableFabricPiece.Add(newFabricPiece);
      // The view-model wrapper for the new row is looked up by key in the table view model's items
      // after the row is added.
      ITableItemFabricPieceViewModel newFabricPieceViewModel = shapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.Items.FirstOrDefault((fp) => fp.Key.Key == newFabricPiece.Key.Key);
      if (newFabricPieceViewModel == null)
      {
        Shaping.IgnoreUpdate = Ignore.None;
        return null;// This exit should never be used.
      }
      //
      // Create GradingPoint Base.
      //
      ITableRefGradingPoint temp_tableGradingPoint = newFabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel.DataTable;
      ITableItemRefGradingPoint newGradingPointBase = (ITableItemRefGradingPoint)temp_tableGradingPoint.CreateItem();
      // The base grading point key is mirrored from the top of the key range, e.g. fabric piece
      // key 3 gives grading point key 65532, so each piece gets its own base point key.
      newGradingPointBase.Key = new Key16((UInt16)(UInt16.MaxValue - newFabricPieceViewModel.Key.Key));
      newGradingPointBase.FabricPieceKey = newFabricPieceViewModel.Key;
      // newGradingPointBase.OriginKind = OriginKind.Lower; (other version: OriginKind holds no such value)
      newGradingPointBase.ShapeTypeControlId = Guid.Empty;
      temp_tableGradingPoint.Add(newGradingPointBase);
      //
      // Create vectorized Base shape element.
      //
      CreateVectorizedBaseShapeElement(newFabricPieceViewModel, vectorizedLeftEndPoints, vectorizedRightEndPoints, mirror);
      //
      // Set default properties for uninitialized SingleShapes.
      //
      SetSingleShapesValues(newFabricPieceViewModel, SingleShapesChanges.Everything);
      // Updates are turned back on first, so the property updates and the single-shape loop below
      // run with calculation and rasterizing.
      Shaping.IgnoreUpdate = Ignore.None;
      UpdateFabricPieceProperty(newFabricPieceViewModel, TableItemRefFabricPieceProperties.Description);
      UpdateFabricPieceProperty(newFabricPieceViewModel, TableItemRefFabricPieceProperties.FillKnittingElementOrNeedleAction);
      UpdateFabricPieceProperty(newFabricPieceViewModel, TableItemRefFabricPieceProperties.PatternColorKey);
      //
      // Update all SingleShapes.
      //
      foreach (ISingleShapeDataViewModel singleShapeViewModel in newFabricPieceViewModel.GetSingleShapeViewModels())
      {
        // Every size's single shape of the new piece is recalculated once its base element and
        // default values are in place.
        Shaping.SingleShapeBusinessBaseInternal.UpdateSingleShapeForGrading(singleShapeViewModel, true, true, false, null);
      }
      return newFabricPieceViewModel;
    }

    /// <summary>
    /// A symmetric element asks for four new grading points instead of three. The single list is
    /// passed to every size's single shape, so all sizes share the same grading points. The front z
    /// index is computed once, so the new element sits at the same depth in each size. After
    /// creation, every single shape is recalculated.
    /// </summary>
    internal void CreateShapeElementForGrading(ITableItemFabricPieceViewModel fabricPieceViewModel,
                                               Position<Double> elementPosition,
                                               ShapeElementType shapeElementType,
                                               Boolean symmetric = false)
    {
      Int32 maximumCountOfGradingPoints = symmetric ? 4 : 3;
      List<ITableItemRefGradingPoint> gradingPoints = CreateGradingPointsForAdditionalShapeElement(fabricPieceViewModel, maximumCountOfGradingPoints);

      Int32 zIndexForNewShapeElement = Shaping.RearrangeBusinessInternal.GetNewFrontZIndexForShapeElement(fabricPieceViewModel, shapeElementType);

      foreach (ISingleShapeDataViewModel singleShapeDataViewModel in fabricPieceViewModel.GetSingleShapeViewModels())
      {
        Shaping.SingleShapeBusinessBaseInternal.CreateShapeElement(singleShapeDataViewModel, shapeElementType, false, zIndexForNewShapeElement, gradingPoints, elementPosition, symmetric);
      }

      if (symmetric)
      {
        // The view models of the first two new points are found by key among the piece's grading
        // points; if either is missing, the join is skipped and the points stay separate.
        ITableItemGradingPointViewModel gp1 = fabricPieceViewModel.GetGradingPoints().FirstOrDefault((gp) => gp.Key.Key == gradingPoints[0].Key.Key);
        ITableItemGradingPointViewModel gp2 = fabricPieceViewModel.GetGradingPoints().FirstOrDefault((gp) => gp.Key.Key == gradingPoints[1].Key.Key);

        if (gp1 != null && gp2 != null)
        {
          Shaping.GradingPointBusiness.JoinGradingPoints(gp1, gp2, true, true);
        }
      }
      foreach (ISingleShapeDataViewModel singleShapeViewModel in fabricPieceViewModel.GetSingleShapeViewModels())
      {
        Shaping.SingleShapeBusinessBaseInternal.UpdateSingleShapeForGrading(singleShapeViewModel, true, false, false, null);
      }
    }
    /// <summary>
    /// Only valid for GradingShapes projects; in any other project kind it shows an untranslated
    /// message and does nothing. For each shape size it creates a new single shape for the piece
    /// and sets grading defaults on it. It then either builds a base element with no grading points
    /// and z index 0, or an empty base element tied to the piece's origin grading point.
    /// </summary>
    internal void CreateBaseShapeElementForGrading(ITableItemFabricPieceViewModel fabricPieceViewModel,
                                                   Boolean withStart, Position<Double> gradingViewPosition,
                                                   Boolean createGradingPoints = true)
    {
      if (fabricPieceViewModel.ShapeCollectionViewModel.ShapeCollection.PatternProject.ProjectKind != PatternProjectKind.GradingShapes)
      {
        PhxMessageBox.Show("Method CreateBaseShapeElementForGrading() not valid in this mode!");// this message is not translatable
        return;
      }
      IShapeCollectionViewModel shapeCollectionViewModel = fabricPieceViewModel.ShapeCollectionViewModel;
      foreach (IShapeSizeDataViewModel shapeSizeViewModel in shapeCollectionViewModel.ShapeSizeCollection)
      {
        // A null result stops the loop, so single shapes already created for earlier sizes remain.
        ISingleShapeData newSingleShape = shapeCollectionViewModel.ShapeCollection.CreateNewSingleShape(shapeSizeViewModel.ShapeSize);
        if (newSingleShape == null)
        {
          return;// This exit should never be used.
        }
        newSingleShape.FabricPieceKey = fabricPieceViewModel.Key;
        newSingleShape.MetaData.GradingViewPosition = gradingViewPosition;
        // The stitch density comes from the project's grading properties, not from the fabric
        // piece.
        newSingleShape.StitchDensityTo = fabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo;
        newSingleShape.ShapeInputType = ShapeInputType.Grading;
        newSingleShape.FirstWideningAfterStartSteppingLogic = FirstWideningAfterStartSteppingLogic.Vertical;
        // The view model is fetched after the data fields are set, so the element calls below act
        // on the configured shape.
        ISingleShapeDataViewModel singleShapeViewModel = fabricPieceViewModel.GetSingleShapeViewModel(shapeSizeViewModel);
        if (createGradingPoints)
        {
          newSingleShape.CreateBaseShapeElement();
          Shaping.SingleShapeBusinessBaseInternal.CreateShapeElement(singleShapeViewModel, ShapeElementType.Base, withStart, 0, null, default, false);
        }
        else
        {
          Shaping.SingleShapeBusinessBaseInternal.CreateEmptyShapeBaseElement(singleShapeViewModel, fabricPieceViewModel.OriginGradingPointViewModel.Key);
        }
      }
    }
    /// <summary>
    /// Passes the owning piece's rotation angle, together with the axis choice, to the shared
    /// mirror routine.
    /// </summary>
    internal void MirrorShapeElement(IShapeElementDataViewModel sourceShapeElementDataViewModel, Boolean onHorizontalAxis)
    {
      Int32 rotationAngle = sourceShapeElementDataViewModel.SingleShapeDataViewModel.FabricPieceViewModel.RotationAngle;
      Shaping.SingleShapeBusinessBaseInternal.MirrorShapeElement(sourceShapeElementDataViewModel, onHorizontalAxis, rotationAngle);
    }

    /// <summary>
    /// Duplicates a piece under the name "&lt;translated name&gt; &lt;side label&gt;", made unique
    /// with the same "_n" suffix scheme as the import. DuplicateInternal fills the old-to-new key
    /// dictionary, which the dimensioning updates then use to point the copies at the duplicate.
    /// The grading points of the opposite side are then removed, and single-shape values and stitch
    /// densities are reset.
    /// </summary>
    private ITableItemFabricPieceViewModel DivideFabricPieceForOneSide(ITableItemFabricPieceViewModel fabricPieceViewModelToDivide, Boolean isForLeftSide)
    {
      ITableFabricPieceViewModel tableFabricPieceViewModel = fabricPieceViewModelToDivide.ShapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel;
      Dictionary<Key16, Key16> oldToNewFabricPieceKeyDictionary = [];

      StringBuilder actualNewFabricPieceName = new StringBuilder();
      actualNewFabricPieceName.Append(TranslationManager.GetTextByGID(fabricPieceViewModelToDivide.Name));
      actualNewFabricPieceName.Append(" ");
      ResourceString sideName = isForLeftSide ? TranslationManager.Translation["ShapeMainLineMasterControlView_LeftLine"] : TranslationManager.Translation["ShapeMainLineMasterControlView_RightLine"];
      actualNewFabricPieceName.Append(sideName);
      String suffix = String.Empty;
      for (ushort i = 1; i < UInt16.MaxValue; i++)
      {
        if (tableFabricPieceViewModel.Items.Any((fp) => TranslationManager.GetTextByGID(fp.Name) == actualNewFabricPieceName?.ToString() + suffix))
        {
          suffix = "_" + i.ToString();
        }
        else
        {
          actualNewFabricPieceName.Append(suffix);
          break;
        }
      }
      ITableItemFabricPieceViewModel duplicatedFabricPiece = DuplicateInternal(fabricPieceViewModelToDivide, actualNewFabricPieceName.ToString(), oldToNewFabricPieceKeyDictionary, null);
      // The left-right distance is set to zero because the duplicate now holds only one side.
      duplicatedFabricPiece.DistanceLeftRight = 0;
      UpdateDimensionings(fabricPieceViewModelToDivide, duplicatedFabricPiece, oldToNewFabricPieceKeyDictionary);
      UpdateControlDimensionings(fabricPieceViewModelToDivide, duplicatedFabricPiece, oldToNewFabricPieceKeyDictionary);
      // Passing !isForLeftSide removes the side that is not kept, e.g. dividing for the left side
      // removes the right-side grading points.
      RemoveGradingPointsOfOneSide(duplicatedFabricPiece, !isForLeftSide, false);
      SetSingleShapesValues(duplicatedFabricPiece, SingleShapesChanges.Everything);
      SetSingleShapesStitchDensityToValues(duplicatedFabricPiece.ShapeCollectionViewModel);
      return duplicatedFabricPiece;
    }
  }
}
