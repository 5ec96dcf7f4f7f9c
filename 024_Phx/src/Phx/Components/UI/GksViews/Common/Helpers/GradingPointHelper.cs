/*
 * Fills grading point view models with flags taken from the pattern table and the shaping
 * business, and writes the vertical reference key back to the fabric piece. InitGradingPoint first
 * calls AnalyzeDependencies to copy the dependency flags. It then asks the current view's shaping
 * business for the location, fixed-direction, last-point and removability values, using
 * GetMovingFixedDirectionTypeOfGradingPointGroup for the group direction.
 * SetVerticalReferencePosition stands apart and changes fabric piece state inside a transaction
 * unit.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Phx.Components.Business;
using Phx.Components.Business.Base;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;

namespace Phx.Components.UI.GksViews.Common.Helpers
{
  public static class GradingPointHelper
  {
    /// <summary>
    /// Setzt den Schnittmustertabellenwert VerticalReferenceGradingPointKey
    /// </summary>
    public static void SetVerticalReferencePosition(ITableItemGradingPointViewModel tableItemGradingPointViewModel)
    {
      // The key is assigned while the transaction unit is open, so the change falls under the
      // EditGradingPointDependencyVerticalReferencePosition id; the unit is disposed when the
      // block ends.
      using (var tu = new TransactionUnit(TransactionId.EditGradingPointDependencyVerticalReferencePosition, true))
      {
        //Vertikalreferenzpunkt beim FABRICPIECE einstellen
        tableItemGradingPointViewModel.FabricPieceViewModel.VerticalReferenceGradingPointKey = tableItemGradingPointViewModel.Key;
      }
    }


    /// <summary>
    /// Initialisiert einen Gradepunkt.
    /// </summary>
    public static void InitGradingPoint(GksGradingPointViewModel gradingPointViwModel, ITableItemGradingPointViewModel tableItemGradingPointViewModel)
    {
      // A null view model or table item leaves everything unchanged instead of throwing.
      if (gradingPointViwModel == null)
      {
        return;
      }
      if (tableItemGradingPointViewModel == null)
      {
        return;
      }

      // The business is tested against two interfaces. A grading shape business supplies the
      // left-half location and the relative-moving and group directions, a line shape supplies
      // only the left-half location, and any other business gets false for that flag.
      IShapingBase business = gradingPointViwModel.GksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness;
      IShapingGrading gradingShapesBusiness = business as IShapingGrading;
      IShapingLineShape lineShape = business as IShapingLineShape; // e.g. panel line

      AnalyzeDependencies(gradingPointViwModel, tableItemGradingPointViewModel);

      if (gradingShapesBusiness != null)
      {
        gradingPointViwModel.IsCurrentPointLocationLeftHalf = gradingShapesBusiness.GradingPointBusiness.IsLocationLeftHalf(tableItemGradingPointViewModel);
        gradingPointViwModel.FixedDirectionTypeOfRelativeMovingInsideGroup = gradingShapesBusiness.GradingPointBusiness.GetFixedDirectionForRelativeMovingInsideGroupInCurrentSize(tableItemGradingPointViewModel);
        // A null grouping view model yields FixedDirectionType.None for the group.
        gradingPointViwModel.FixedDirectionTypeOfGroup = GetMovingFixedDirectionTypeOfGradingPointGroup(tableItemGradingPointViewModel.GetGradingPointGroupingViewModel());
      }
      else if (lineShape != null)
      {
        gradingPointViwModel.IsCurrentPointLocationLeftHalf = lineShape.GradingPointBusiness.IsLocationLeftHalf(tableItemGradingPointViewModel);
      }
      else
      {
        gradingPointViwModel.IsCurrentPointLocationLeftHalf = false;
      }

      // These two values come from the common GradingPointBusiness of any business type.
      // Removability is true only for a grading shape business that reports the point removable.
      gradingPointViwModel.IsLastGradingPoint = business.GradingPointBusiness.IsLastGradingPoint(tableItemGradingPointViewModel);
      gradingPointViwModel.FixedDirectionTypeOfPoint = business.GradingPointBusiness.GetFixedDirectionInCurrentSize(tableItemGradingPointViewModel);
      gradingPointViwModel.IsRemovable = gradingShapesBusiness != null && gradingShapesBusiness.GradingPointBusiness.IsRemovable(tableItemGradingPointViewModel);
    }

    /// <summary>
    /// Ermittelt den zutreffenden Wert für SetMovementIfGroupIsNotAbsoluteFixedInCurrentSize.
    /// </summary>
    /// <param name="tableItemGradingPointGroupingViewModel">Gruppe zur Ermittlung der festen Bewegungsmöglichkeit</param>
    public static FixedDirectionType GetMovingFixedDirectionTypeOfGradingPointGroup(ITableItemGradingPointGroupingViewModel tableItemGradingPointGroupingViewModel)
    {
      if (tableItemGradingPointGroupingViewModel == null)
      {
        return FixedDirectionType.None;
      }
      // Trace: X and Y fixed give Both, neither fixed gives None, only Y fixed gives Horizontal,
      // and only X fixed gives Vertical.
      bool isAbsoluteFixedX = tableItemGradingPointGroupingViewModel.IsAbsolutePositionXFixedForMove;
      bool isAbsoluteFixedY = tableItemGradingPointGroupingViewModel.IsAbsolutePositionYFixedForMove;

      if (isAbsoluteFixedX && isAbsoluteFixedY)
      {
        return FixedDirectionType.Both;
      }

      if (!isAbsoluteFixedX)
      {
        if (!isAbsoluteFixedY)
        {
          return FixedDirectionType.None;
        }
        return FixedDirectionType.Horizontal;
      }
      return FixedDirectionType.Vertical;
    }

    /// <summary>
    /// Analysiert Lese- bzw. Schreibzugriffe
    /// </summary>
    /// <param name="gradingPoint">Grading Point</param>
    /// <param name="tableItemGradingPointViewModel">Grading Point aus der Tabelle</param>
    public static void AnalyzeDependencies(IGksGradingPoint gradingPoint, ITableItemGradingPointViewModel tableItemGradingPointViewModel)
    {
      // The collection is copied to a list once, so every Any call below enumerates the same
      // snapshot.
      var dependencies = tableItemGradingPointViewModel.GradingPointDependenciesCollection.ToList();

      // The three summary flags are read from the grading point's own
      // TableItemGradingPointViewModel, not from the parameter, and they are set even when no
      // dependencies exist.
      gradingPoint.HasPositionDependency = gradingPoint.TableItemGradingPointViewModel.HasPositionDependency;
      gradingPoint.HasMirroringDependency = gradingPoint.TableItemGradingPointViewModel.HasMirroringDependency;
      gradingPoint.HasAxisDependency = gradingPoint.TableItemGradingPointViewModel.HasAxisDependency;

      // With no dependencies the method returns here, so the mirror, orientation and symmetry
      // flags keep the values they already held.
      if (!dependencies.Any())
      {
        return;
      }

      // Vertical-origin mirroring counts for any dependency kind, while optional-axis mirroring
      // needs a Mirror dependency that is not on that axis.
      gradingPoint.IsMirroredOnVerticalOriginAxis = dependencies.Any(d => d.IsMirroredOnVerticalOriginAxis);
      gradingPoint.IsMirroredOnOptionalAxis = dependencies.Any(d => d.Kind == GradingPointDependendyKind.Mirror && !d.IsMirroredOnVerticalOriginAxis);
      // Position dependencies set an orientation flag only for OnHorizontalAxis or OnVerticalAxis;
      // OnBothAxis sets neither of these two flags.
      gradingPoint.HasHorizontalOrientationDependency = dependencies.Any(d => d.Kind == GradingPointDependendyKind.Position && d.Orientation == GradingPointDependencyOrientation.OnHorizontalAxis);
      gradingPoint.HasVerticalOrientationDependency = dependencies.Any(d => d.Kind == GradingPointDependendyKind.Position && d.Orientation == GradingPointDependencyOrientation.OnVerticalAxis);
      // For Axis dependencies OnBothAxis counts for both flags. For example, one Axis dependency
      // with OnBothAxis sets both HasVerticalSymmetryAxis and HasHorizontalSymmetryAxis to true.
      gradingPoint.HasVerticalSymmetryAxis = dependencies.Any(d => d.Kind == GradingPointDependendyKind.Axis && (d.Orientation.Equals(GradingPointDependencyOrientation.OnVerticalAxis) || d.Orientation.Equals(GradingPointDependencyOrientation.OnBothAxis)));
      gradingPoint.HasHorizontalSymmetryAxis = dependencies.Any(d => d.Kind == GradingPointDependendyKind.Axis && (d.Orientation.Equals(GradingPointDependencyOrientation.OnHorizontalAxis) || d.Orientation.Equals(GradingPointDependencyOrientation.OnBothAxis)));
      gradingPoint.HasPositionDependency = gradingPoint.TableItemGradingPointViewModel.HasPositionDependency;
      gradingPoint.HasMirroringDependency = gradingPoint.TableItemGradingPointViewModel.HasMirroringDependency;
      gradingPoint.HasAxisDependency = gradingPoint.TableItemGradingPointViewModel.HasAxisDependency;
    }
  }
}
