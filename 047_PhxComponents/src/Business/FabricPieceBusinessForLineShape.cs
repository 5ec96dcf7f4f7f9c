using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Phx.Components.Business.Base;
using Phx.Components.Business.LineShape;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.ControlDimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using Phx.Translation;
using Direction = Phx.Components.Business.Base.IFabricPieceBusinessBase.Direction;

namespace Phx.Components.Business
{
  /// <summary>
  /// Line-shape variant of the fabric piece business. Elements are built from main lines with
  /// stepping values, and every anchor or offset change runs a full UpdateSingeShapeForLineShape of
  /// the single shape. Most builders switch IgnoreUpdate to CalculationAndRasterize while they
  /// work.
  /// </summary>
  internal class FabricPieceBusinessForLineShape : FabricPieceBusinessBase, IFabricPieceBusinessForLineShape
  {
    internal FabricPieceBusinessForLineShape(ShapingLineShape shaping)
      : base(shaping)
    {
    }

    /// <summary>
    /// Gets the parent shaping business with access to the
    /// used application based business logic.
    /// </summary>
    public new ShapingLineShape Shaping => base.Shaping as ShapingLineShape;

    #region IFabricPieceBusinessForLineShape Members

    /// <summary>
    /// Creates a new asymmetrical shape element and the corresponding shape lines.
    /// </summary>
    /// <param name="fabricPieceViewModel">The fabric piece view model of the shape element.</param>
    /// <param name="elementPosition">The position of the shape element.</param>
    /// <param name="shapeElementType">Type of the shape element.</param>
    public void CreateAsymmetricalShapeElement(ITableItemFabricPieceViewModel fabricPieceViewModel, Position<int> elementPosition, ShapeElementType shapeElementType = ShapeElementType.Base)
    {
      this.CreateShapeElementForLineShape(fabricPieceViewModel, elementPosition, shapeElementType, false);
    }

    /// <summary>
    /// Creates a new symmetrical shape element and the corresponding shape lines.
    /// </summary>
    /// <param name="fabricPieceViewModel">The fabric piece view model of the shape element.</param>
    /// <param name="elementPosition">The position of the shape element.</param>
    /// <param name="shapeElementType">Type of the shape element.</param>
    public void CreateSymmetricalShapeElement(ITableItemFabricPieceViewModel fabricPieceViewModel, Position<int> elementPosition, ShapeElementType shapeElementType = ShapeElementType.Base)
    {
      this.CreateShapeElementForLineShape(fabricPieceViewModel, elementPosition, shapeElementType, true);
    }

    /// <summary>
    /// Creates a shape element without lines for line shape.
    /// </summary>
    /// <param name="fabricPieceViewModel">The fabric piece view model in which the shape element should be created.</param>
    /// <param name="shapeElementType">The type of shape element to create.</param>
    public IShapeElementDataViewModel CreateShapeElementWithoutLines(ITableItemFabricPieceViewModel fabricPieceViewModel, ShapeElementType shapeElementType)
    {
      // Stop all updates from the table items
      var oldIgnoreUpdate = this.Shaping.IgnoreUpdate;
      // Calculation and rasterizing stay off while the element, its origin and its anchors are
      // set. The previous mode is restored at the end.
      this.Shaping.IgnoreUpdate = Ignore.CalculationAndRasterize;

      int newZIndex = this.Shaping.RearrangeBusinessInternal.GetNewFrontZIndexForShapeElement(fabricPieceViewModel, shapeElementType);

      var singleShapeDataViewModel = fabricPieceViewModel.GetSingleShapeViewModels().FirstOrDefault();
      if (singleShapeDataViewModel == null)
      {
        this.Shaping.IgnoreUpdate = oldIgnoreUpdate;
        return null;
      }

      var shapeElement = singleShapeDataViewModel.SingleShape.CreateAdditionalShapeElement(shapeElementType);
      shapeElement.Name = this.Shaping.SingleShapeBusiness.GetShapeElementName(singleShapeDataViewModel.SingleShape, shapeElementType);

      shapeElement.ShapeElementType = shapeElementType;

      shapeElement.ZIndex = newZIndex;
      shapeElement.ZIndexFadeOut = this.Shaping.RearrangeBusinessInternal.GetZIndexForShapeElementFadeOut(shapeElement);

      // Null when the single shape has no view model for the new element's key. The element then
      // gets no origin or anchors.
      var shapeElementDataViewModel = singleShapeDataViewModel.ShapeElementCollection.FirstOrDefault(se => se.Key.Key == shapeElement.Key.Key);
      if (shapeElementDataViewModel == null)
      {
        this.Shaping.IgnoreUpdate = oldIgnoreUpdate;
        return null;
      }

      // Choose the first free origin and set it.
      Key16 originKey = Key16.Empty;
      this.Shaping.SingleShapeBusinessBaseInternal.CreateOriginForAdditionalShapeElement(shapeElementDataViewModel, ref originKey);

      var gpShapeElementViewModel = shapeElementDataViewModel.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel;
      // Anchored to the piece origin with offset (0, 0) on both axes.
      this.Shaping.FabricPieceBusinessBaseInternal.SetAnchorPointsAndOffsetOfShapeElement(shapeElementDataViewModel, singleShapeDataViewModel.FabricPieceViewModel.OriginGradingPointViewModel, gpShapeElementViewModel, Position<int>.Empty);

      // Facets keep their border behaviour; every other type gets BorderOutside.
      if (shapeElement.ShapeElementType != ShapeElementType.Facet)
      {
        shapeElement.FillOptionsRef.BorderBehaviour = BorderBehaviour.BorderOutside;
      }

      // Puts the origin mark on the anchor's absolute position, so mark and anchor agree.
      shapeElementDataViewModel.OriginShapeMarkPointViewModel.AbsolutePositionInStitches = shapeElementDataViewModel.ShapeElementAnchorViewModel.PositionElementAbsoluteStitches;

      this.Shaping.IgnoreUpdate = oldIgnoreUpdate;

      return shapeElementDataViewModel;
    }

    /// <summary>
    /// Moves the shape element by the offset.
    /// </summary>
    /// <param name="shapeElementDataViewModel">The shape element data view model.</param>
    /// <param name="offset">The offset.</param>
    public void MoveShapeElement(IShapeElementDataViewModel shapeElementDataViewModel, Position<int> offset)
    {
      // The anchor's absolute position, its two offsets and the origin mark's absolute position
      // all move by the same offset. Each SetAnchorOffsetOfShapeElement call already runs a full
      // line-shape update, so one move updates the shape three times. Example: offset (5, -2) on
      // an anchor at (10, 10) with offsets (3, 4) gives position (15, 8) and offsets (8, 2).
      var shapeElementAnchorViewModel = shapeElementDataViewModel.ShapeElementAnchorViewModel;

      // Change position element absolute.
      shapeElementAnchorViewModel.PositionElementAbsoluteStitchesX = shapeElementAnchorViewModel.PositionElementAbsoluteStitchesX + offset.X;
      shapeElementAnchorViewModel.PositionElementAbsoluteStitchesY = shapeElementAnchorViewModel.PositionElementAbsoluteStitchesY + offset.Y;

      // Change horizontal offset.
      this.SetAnchorOffsetOfShapeElement(shapeElementDataViewModel, true, shapeElementDataViewModel.ShapeElementAnchorViewModel.HorizontalOffsetInStitches + offset.X);

      // Change vertical offset.
      this.SetAnchorOffsetOfShapeElement(shapeElementDataViewModel, false, shapeElementDataViewModel.ShapeElementAnchorViewModel.VerticalOffsetInStitches + offset.Y);

      // Change position element absolute.
      if (shapeElementDataViewModel.OriginShapeMarkPointViewModel != null)
      {
        // An element without an origin mark moves by its anchor alone.
        var oldAbsolutePosition = shapeElementDataViewModel.OriginShapeMarkPointViewModel.AbsolutePositionInStitches;
        shapeElementDataViewModel.OriginShapeMarkPointViewModel.AbsolutePositionInStitches = new Position<int>(oldAbsolutePosition.X + offset.X, oldAbsolutePosition.Y + offset.Y);
      }

      this.Shaping?.SingleShapeBusiness.UpdateSingeShapeForLineShape(shapeElementDataViewModel.SingleShapeDataViewModel);
    }

    /// <summary>
    /// Sets the anchor points of shape element, without updating the view model.
    /// </summary>
    /// <param name="shapeElementDataViewModel">The shape element data view model.</param>
    /// <param name="gpBaseElementViewModel">The grading point of the base element.</param>
    /// <param name="gpShapeElementViewModel">The grading point of the shape element.</param>
    /// <param name="isHorizontal">If set to <c>true</c> is horizontal; otherwise <c>false</c> .</param>
    public void SetAnchorPointsOfShapeElement(IShapeElementDataViewModel shapeElementDataViewModel, ITableItemGradingPointViewModel gpBaseElementViewModel, ITableItemGradingPointViewModel gpShapeElementViewModel, bool isHorizontal)
    {
      // The public overload always runs the trailing full update.
      this.SetAnchorPointsOfShapeElement(shapeElementDataViewModel, gpBaseElementViewModel, gpShapeElementViewModel, isHorizontal, true);
    }

    /// <summary>
    /// Gets the grouped steppings for the selected single vectors from left or right
    /// </summary>
    /// <param name="singleVectorSteps">The selected single vectors.</param>
    /// <param name="isForLeftSide">True, if the steps are for the left side.</param>
    public List<IFabricPieceBusinessForLineShape.SingleStep> GetSteppings(List<IFabricPieceBusinessBase.Direction> singleVectorSteps, bool isForLeftSide)
    {
      // Turns a chain of unit moves into (x, y) steps. Top adds 1 to y and Bottom subtracts 1. On
      // the left side Left adds 1 to x and Right subtracts 1; on the right side the x signs are
      // the other way round. While a step is rising, sideways moves widen it. While it is falling,
      // a sideways move closes it.
      var singleSteps = new List<Position<int>>();

      if (!singleVectorSteps.Any())
      {
        return new List<IFabricPieceBusinessForLineShape.SingleStep>();
      }

      // Precalculate the polyline
      if (isForLeftSide)
      {
        // Only a leading Left or Top seeds a counter; a leading Right or Bottom sets just the
        // running direction. actualVectorDirection changes only on Top and Bottom, so it records
        // whether the current step is rising or falling.
        IFabricPieceBusinessBase.Direction vectorDirectionAntecessor = singleVectorSteps[0];
        var actualVectorDirection = vectorDirectionAntecessor == IFabricPieceBusinessBase.Direction.Left ? IFabricPieceBusinessBase.Direction.Bottom : IFabricPieceBusinessBase.Direction.Top;

        int stepX = vectorDirectionAntecessor == IFabricPieceBusinessBase.Direction.Left ? 1 : 0;
        int stepY = vectorDirectionAntecessor == IFabricPieceBusinessBase.Direction.Top ? 1 : 0;
        // Example on the left side: Top, Top, Left, Top, Left gives (1, 2) and then (1, 1). The
        // Left after two Tops joins the rising step, and the next Top closes it.
        for (int i = 1; i < singleVectorSteps.Count; i++)
        {
          IFabricPieceBusinessBase.Direction vectorDirection = singleVectorSteps[i];
          if (vectorDirection != vectorDirectionAntecessor)
          {
            switch (vectorDirection)
            {
              // Every turn to Top closes the current step, even a purely sideways one, and opens a
              // new rising step with y = 1.
              case IFabricPieceBusinessBase.Direction.Top:
                singleSteps.Add(new Position<int>(stepX, stepY));
                stepX = 0;
                stepY = 0;
                actualVectorDirection = IFabricPieceBusinessBase.Direction.Top;
                stepY++;
                break;
              case IFabricPieceBusinessBase.Direction.Right:
                // A sideways move after a fall closes the step; after a rise it widens the current
                // step.
                if (actualVectorDirection == IFabricPieceBusinessBase.Direction.Bottom)
                {
                  singleSteps.Add(new Position<int>(stepX, stepY));
                  stepX = 0;
                  stepY = 0;
                }

                stepX--;
                break;
              case IFabricPieceBusinessBase.Direction.Bottom:
                // A turn from rising to falling emits the rise and the sideways part as two
                // separate steps, (0, y) and then (x, 0), so a falling run never starts inside a
                // rising step.
                if (actualVectorDirection == IFabricPieceBusinessBase.Direction.Top)
                {
                  singleSteps.Add(new Position<int>(0, stepY));
                  singleSteps.Add(new Position<int>(stepX, 0));
                  stepX = 0;
                  stepY = 0;
                  actualVectorDirection = IFabricPieceBusinessBase.Direction.Bottom; // This will set the actual value for the next case
                }

                stepY--;
                break;
              case IFabricPieceBusinessBase.Direction.Left:
                if (actualVectorDirection == IFabricPieceBusinessBase.Direction.Bottom)
                {
                  singleSteps.Add(new Position<int>(stepX, stepY));
                  stepX = 0;
                  stepY = 0;
                }

                stepX++;
                break;
            }

            vectorDirectionAntecessor = vectorDirection;
          }
          else
          {
            // Repeating the previous direction extends the current step and emits nothing.
            switch (vectorDirection)
            {
              case IFabricPieceBusinessBase.Direction.Top:
                stepY++;
                break;
              case IFabricPieceBusinessBase.Direction.Right:
                stepX--;
                break;
              case IFabricPieceBusinessBase.Direction.Bottom:
                stepY--;
                break;
              case IFabricPieceBusinessBase.Direction.Left:
                stepX++;
                break;
            }
          }
        }

        // Add the last steps
        singleSteps.Add(new Position<int>(stepX, stepY));
      }
      else
      {
        IFabricPieceBusinessBase.Direction vectorDirectionAntecessor = singleVectorSteps[0];
        var actualVectorDirection = vectorDirectionAntecessor == IFabricPieceBusinessBase.Direction.Right ? IFabricPieceBusinessBase.Direction.Bottom : IFabricPieceBusinessBase.Direction.Top;

        int stepX = vectorDirectionAntecessor == IFabricPieceBusinessBase.Direction.Right ? 1 : 0;
        int stepY = vectorDirectionAntecessor == IFabricPieceBusinessBase.Direction.Top ? 1 : 0;
        for (int i = 1; i < singleVectorSteps.Count; i++)
        {
          IFabricPieceBusinessBase.Direction vectorDirection = singleVectorSteps[i];
          if (vectorDirection != vectorDirectionAntecessor)
          {
            switch (vectorDirection)
            {
              case IFabricPieceBusinessBase.Direction.Top:
                singleSteps.Add(new Position<int>(stepX, stepY));
                stepX = 0;
                stepY = 0;
                actualVectorDirection = IFabricPieceBusinessBase.Direction.Top;
                stepY++;
                break;
              case IFabricPieceBusinessBase.Direction.Right:
                if (actualVectorDirection == IFabricPieceBusinessBase.Direction.Bottom)
                {
                  singleSteps.Add(new Position<int>(stepX, stepY));
                  stepX = 0;
                  stepY = 0;
                }

                stepX++;
                break;
              case IFabricPieceBusinessBase.Direction.Bottom:
                if (actualVectorDirection == IFabricPieceBusinessBase.Direction.Top)
                {
                  singleSteps.Add(new Position<int>(0, stepY));
                  singleSteps.Add(new Position<int>(stepX, 0));
                  stepX = 0;
                  stepY = 0;
                  actualVectorDirection = IFabricPieceBusinessBase.Direction.Bottom; // This will set the actual value for the next case
                }

                stepY--;
                break;
              case IFabricPieceBusinessBase.Direction.Left:
                if (actualVectorDirection == IFabricPieceBusinessBase.Direction.Bottom)
                {
                  singleSteps.Add(new Position<int>(stepX, stepY));
                  stepX = 0;
                  stepY = 0;
                }

                stepX--;
                break;
            }

            vectorDirectionAntecessor = vectorDirection;
          }
          else
          {
            switch (vectorDirection)
            {
              case IFabricPieceBusinessBase.Direction.Top:
                stepY++;
                break;
              case IFabricPieceBusinessBase.Direction.Right:
                stepX++;
                break;
              case IFabricPieceBusinessBase.Direction.Bottom:
                stepY--;
                break;
              case IFabricPieceBusinessBase.Direction.Left:
                stepX--;
                break;
            }
          }
        }

        // Add the last steps
        singleSteps.Add(new Position<int>(stepX, stepY));
      }

      if (!singleSteps.Any())
      {
        return new List<IFabricPieceBusinessForLineShape.SingleStep>();
      }

      // Subtract near 45° bows and add to the subsequent position in vertical case
      var lastPosition = singleSteps.Last();
      // Walks backwards so each rising step is compared with the step after it. A rising step with
      // the same x that is more than 2 higher is split into a pure vertical step for the excess,
      // followed by a copy of the next step. Example: (1, 5), (1, 1) becomes (0, 4), (1, 1), (1,
      // 1), and the two equal steps can then be grouped. Inserting at i only shifts entries that
      // were already visited.
      for (int i = singleSteps.Count - 2; i >= 0; i--)
      {
        var position = singleSteps[i];
        if (position.X == lastPosition.X && position.Y > 0 && (position.Y - lastPosition.Y) > 2)
        {
          int offset = position.Y - lastPosition.Y;
          singleSteps[i] = lastPosition;
          singleSteps.Insert(i, new Position<int>(0, offset));
          // The inserted vertical step becomes the comparison base for the entry before it.
          position = singleSteps[i];
        }

        lastPosition = position;
      }

      // Subtract near 45° bows and add to the subsequent position in vertical case
      lastPosition = singleSteps.First();
      // Forward pass for falling steps. A falling step with the same x as the step before it and
      // more than 2 lower is replaced by a copy of that previous step, and the excess follows as a
      // pure vertical step. Example: (1, -1), (1, -5) becomes (1, -1), (1, -1), (0, -4).
      for (int i = 1; i < singleSteps.Count; i++)
      {
        var position = singleSteps[i];
        if (position.X == lastPosition.X && position.Y < 0 && (position.Y - lastPosition.Y) < -2)
        {
          int offset = position.Y - lastPosition.Y;
          singleSteps[i] = lastPosition;
          singleSteps.Insert(i + 1, new Position<int>(0, offset));
          // The inserted step is visited next and compared with itself, which never matches, so
          // one step is not split twice.
          position = singleSteps[i + 1];
        }

        lastPosition = position;
      }

      // The list is non-empty here, which GetGroupedSteps needs because it reads the first entry
      // without a check.
      return GetGroupedSteps(singleSteps);
    }

    #endregion

    /// <summary>
    /// Sets the anchor points of the shape element after creating it.
    /// </summary>
    /// <param name="shapeElementDataViewModel">The shape element data view model.</param>
    /// <param name="gpBaseElementViewModel">The grading point of the base element.</param>
    /// <param name="gpShapeElementViewModel">The grading point of the shape element.</param>
    /// <param name="isHorizontal">If set to <c>true</c> is horizontal; otherwise <c>false</c>.</param>
    internal void SetAnchorPointsOfShapeElement(IShapeElementDataViewModel shapeElementDataViewModel, ITableItemGradingPointViewModel gpBaseElementViewModel, ITableItemGradingPointViewModel gpShapeElementViewModel, bool isHorizontal, bool doUpdateSingleShape)
    {
      // Unlike SetAnchorOffsetOfShapeElement, this method throws on a null element instead of
      // ignoring it.
      if (shapeElementDataViewModel == null)
      {
        throw new Exception("Matching shapeelement not found, while creating anchor!");
      }

      // Set anchor for radius measurement grading points
      var baseElementPositionVm = gpBaseElementViewModel.GetRefPositionInfoBaseVm(null);
      var shapeElementPositionVm = gpShapeElementViewModel.GetRefPositionInfoBaseVm(null);

      // Each call sets one axis only. The offset is the element grading point's absolute position
      // minus the base grading point's on that axis. Example: base at X 10 and element at X 25
      // give a horizontal offset of 15.
      if (isHorizontal)
      {
        var horizontalOffset = shapeElementPositionVm.DataItem.AbsolutePositionInStitches.X - baseElementPositionVm.DataItem.AbsolutePositionInStitches.X;

        shapeElementDataViewModel.ShapeElementAnchorViewModel.HorizontalGradingPointKeyOfBaseElement = gpBaseElementViewModel.Key;
        shapeElementDataViewModel.ShapeElementAnchorViewModel.HorizontalGradingPointKey = gpShapeElementViewModel.Key;
        this.SetAnchorOffsetOfShapeElement(shapeElementDataViewModel, true, horizontalOffset);
      }
      else
      {
        var verticalOffset = shapeElementPositionVm.DataItem.AbsolutePositionInStitches.Y - baseElementPositionVm.DataItem.AbsolutePositionInStitches.Y;

        shapeElementDataViewModel.ShapeElementAnchorViewModel.VerticalGradingPointKeyOfBaseElement = gpBaseElementViewModel.Key;
        shapeElementDataViewModel.ShapeElementAnchorViewModel.VerticalGradingPointKey = gpShapeElementViewModel.Key;
        this.SetAnchorOffsetOfShapeElement(shapeElementDataViewModel, false, verticalOffset);
      }

      // SetAnchorOffsetOfShapeElement has already run a full update; doUpdateSingleShape adds one
      // more.
      if (doUpdateSingleShape)
      {
        this.Shaping?.SingleShapeBusiness.UpdateSingeShapeForLineShape(shapeElementDataViewModel.SingleShapeDataViewModel);
      }
    }

    /// <summary>
    /// Sets the anchor points and the anchor offset of the shape element.
    /// </summary>
    /// <param name="shapeElementDataViewModel">The shape element data view model.</param>
    /// <param name="gpBaseElement">The grading point of the base element.</param>
    /// <param name="gpShapeElement">The grading point of the shape element.</param>
    /// <param name="offset">The offset. A value of zero is the automatically calculated offset.</param>
    internal void SetAnchorPointsAndOffsetOfShapeElement(IShapeElementDataViewModel shapeElementDataViewModel, ITableItemGradingPointViewModel gpBaseElement, ITableItemGradingPointViewModel gpShapeElement, Position<int> offset)
    {
      // Set anchor points
      this.SetAnchorPointsOfShapeElement(shapeElementDataViewModel, gpBaseElement, gpShapeElement, true, false);
      // Set anchor offsets
      this.SetAnchorOffsetOfShapeElement(shapeElementDataViewModel, true, offset.X);

      // Set anchor points
      this.SetAnchorPointsOfShapeElement(shapeElementDataViewModel, gpBaseElement, gpShapeElement, false, false);
      // Set anchor offsets
      this.SetAnchorOffsetOfShapeElement(shapeElementDataViewModel, false, offset.Y);
    }

    /// <summary>
    /// Sets the horizontal and vertical offset of the shape element.
    /// </summary>
    /// <param name="shapeElementDataViewModel">The shape element data view model.</param>
    /// <param name="isHorizontal">If set to <c>true</c> is horizontal; otherwise <c>false</c> .</param>
    /// <param name="offset">The offset.</param>
    public void SetAnchorOffsetOfShapeElement(IShapeElementDataViewModel shapeElementDataViewModel, bool isHorizontal, int offset)
    {
      // A null element is ignored.
      if (shapeElementDataViewModel == null)
      {
        return;
      }

      if (isHorizontal)
      {
        shapeElementDataViewModel.ShapeElementAnchorViewModel.HorizontalOffsetInStitches = offset;
      }
      else
      {
        shapeElementDataViewModel.ShapeElementAnchorViewModel.VerticalOffsetInStitches = offset;
      }

      // Special for line shape is a complete update.
      Shaping.SingleShapeBusinessBaseInternal.UpdateSingeShapeForLineShape(shapeElementDataViewModel.SingleShapeDataViewModel);
    }

    /// <summary>
    /// Creates the single shape point and the base shape element.
    /// The next step to create the new single shape should be a function cal "AddShapeElementAndLines"
    /// </summary>
    /// <param name="fabricPieceViewModel">The fabric piece business base.</param>
    /// <param name="shapeSizeDataViewModel">The shape size business base.</param>
    /// <param name="withStart">If set to <c>true</c>, the base shape with start lines will be added; otherwise the element will be added without the lines.</param>
    /// <param name="gradingViewPosition">The grading view position.</param>
    internal void CreateSingleShapeAndBaseShapeElementForLineShape(ITableItemFabricPieceViewModel fabricPieceViewModel, IShapeSizeDataViewModel shapeSizeDataViewModel, bool withStart, Position<double> gradingViewPosition)
    {
      // Motif projects are refused with a message, and nothing is created.
      if (false /* fabricPieceViewModel.ShapeCollectionViewModel.ShapeCollection.PatternProject.ProjectKind == PatternProjectKind.Motif (other version) */)
      {
        PhxMessageBox.Show("Method CreateSingleShapeAndBaseShapeElementForLineShape() not valid in this mode!");
        return;
      }

      var shapeCollection = fabricPieceViewModel.ShapeCollectionViewModel.ShapeCollection;
      var singleShape = shapeCollection.CreateNewSingleShape(shapeSizeDataViewModel.ShapeSize);
      if (singleShape == null)
      {
        return;
      }

      singleShape.StitchDensityTo = fabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo;
      singleShape.FabricPieceKey = fabricPieceViewModel.Key;
      singleShape.MetaData.GradingViewPosition = gradingViewPosition;

      var singleShapeDataViewModel = fabricPieceViewModel.GetSingleShapeViewModel(shapeSizeDataViewModel);

      this.Shaping.SingleShapeBusinessBaseInternal.CreateEmptyShapeBaseElement(singleShapeDataViewModel, fabricPieceViewModel.OriginGradingPointViewModel.Key);
      this.Shaping.SingleShapeBusinessBaseInternal.CreateBaseShapeLinesForLineShape(singleShapeDataViewModel, true);
    }

    /// <summary>
    /// Creates the new single shape, base shape element and shape lines for line shape.
    /// </summary>
    /// <param name="shapeInputType">The input type of the shape.</param>
    /// <param name="shapeInputUnit">The input unit of the shape.</param>
    /// <param name="shapeSizeDataViewModel">The upper level shape size.</param>
    /// <param name="createLines">If set to <c>true</c> the fabric piece creation method will include base shape lines for line shapes. Otherwise these lines have to be created manually.</param>
    public ISingleShapeDataViewModel CreateNewSingleShapeForLineShape(ShapeInputType shapeInputType, ShapeInputUnit shapeInputUnit, IShapeSizeDataViewModel shapeSizeDataViewModel, bool createLines = false)
    {
      IShapeCollection shapeCollectionDataViewModel = shapeSizeDataViewModel.ShapeCollectionViewModel.ShapeCollection;
      ITableRefFabricPiece tableFabricPiece = shapeCollectionDataViewModel.Grading.TableFabricPiece;

      // Create base fabric piece
      ITableItemRefFabricPiece newFabricPieceTableItem = tableFabricPiece.CreateItem();

      // Set the new key with the next free key which is for every piece unique and not the next key in the main shape.
      newFabricPieceTableItem.Key = tableFabricPiece.GetNextFreeMainKey();

      // Find a possible good new name
      int nameCount = 0;
      // Names are numbered from 1, and the bare translated text is never used alone. Example: with
      // "<text> 1" taken, the piece gets "<text> 2".
      var names = tableFabricPiece.Select(itm => itm.Name).ToList();
      var oldName = TranslationManager.Translation["NewSingleShapeName"].ToString();
      string newName;
      do
      {
        nameCount++;
        newName = oldName + " " + nameCount;
      }
      while (names.Contains(newName));

      oldName = newName;

      newFabricPieceTableItem.Name = oldName;
      newFabricPieceTableItem.StitchDensityPatternKey = new Key16(1);
      newFabricPieceTableItem.StitchDensityStartKey = new Key16(2);
      newFabricPieceTableItem.FillKnittingElementOrNeedleAction = new UnionKeKeyOrId(ConstantId.DefaultFillKnittingElementId);
      newFabricPieceTableItem.PatternColorKey = new Key16(1);
      newFabricPieceTableItem.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = new UnionKeKeyOrId(ConstantId.DefaultProtectionRowsModuleWithComb);

      tableFabricPiece.Add(newFabricPieceTableItem);

      // Create single shape.
      var singleShape = shapeCollectionDataViewModel.CreateNewSingleShape(shapeSizeDataViewModel.ShapeSize);
      if(singleShape == null)
      {
        return null;
      }

      singleShape.FabricPieceKey = (Key16)newFabricPieceTableItem.Key;
      singleShape.MetaData.GradingViewPosition = new Position<double>(0, 0); // default
      singleShape.ShapeInputType = shapeInputType;
      // UserInputUnit belongs to the collection's grading properties, not to this shape alone.
      singleShape.ShapeCollection.Grading.GradingProperties.UserInputUnit = shapeInputUnit;
      singleShape.StitchDensityTo = shapeCollectionDataViewModel.Grading.GradingProperties.StitchDensityTo;

      // Create base shape
      singleShape.CreateBaseShapeElement();

      // Create first free grading point.
      var tableGradingPoint = (ITableRefBase<ITableItemRefGradingPoint>)shapeCollectionDataViewModel.Grading.TableGradingPoint;

      // Create base origin grading point.
      ITableItemRefGradingPoint newGradingPointTableItem = tableGradingPoint.CreateItem();
      // Same key rule as for imports: 65535 minus the piece key. Example: piece key 2 gives 65533.
      newGradingPointTableItem.Key = new Key16((ushort)(65535 - newFabricPieceTableItem.Key.Key));
      newGradingPointTableItem.FabricPieceKey = newFabricPieceTableItem.Key;
      // newGradingPointTableItem.OriginKind = OriginKind.AllSizesSame; (other version: OriginKind holds no such value)
      tableGradingPoint.Add(newGradingPointTableItem);

      // Create Origin shapemark
      ITableRefShapeMark tableShapeMark = singleShape.TableShapeMark;

      ITableItemRefShapeMark newShapeMarkTableItem = tableShapeMark.CreateItem();
      newShapeMarkTableItem.Key = tableShapeMark.GetNextFreeKey();
      newShapeMarkTableItem.ShapeMarkKind = ShapeMarkKind.Free;
      newShapeMarkTableItem.GradingPointKey = newGradingPointTableItem.Key;
      // A free origin mark valid for all sizes alike, matching the grading point's OriginKind.
      // newShapeMarkTableItem.OriginPointAllSizes = OriginKind.AllSizesSame; (other version: OriginKind holds no such value)
      singleShape.TableShapeMark.Add(newShapeMarkTableItem);

      // Create link with base element and origin grading point.
      if (singleShape.BaseShapeElement != null)
      {
        singleShape.BaseShapeElement.OriginGradingPointKey = newGradingPointTableItem.Key;
      }

      singleShape.FillKnittingElementOrNeedleAction = newFabricPieceTableItem.FillKnittingElementOrNeedleAction;

      var singleShapeDataViewModel = shapeSizeDataViewModel.SingleShapeCollection.FirstOrDefault(sin => sin.FabricPieceKey.Key == newFabricPieceTableItem.Key.Key);
      if (singleShapeDataViewModel != null)
      {
        // IsHandKnittingMethod belongs to the collection's grading properties, so the input type
        // of the newest shape sets it for all.
        singleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.IsHandKnittingMethod = shapeInputType.Equals(ShapeInputType.HandKnitting);
      }

      if (createLines)
      {
        this.Shaping.SingleShapeBusinessBaseInternal.CreateBaseShapeLinesForLineShape(singleShapeDataViewModel, true);
      }

      return singleShapeDataViewModel;
    }

    /// <summary>
    /// Mirrors the shape element vertical.
    /// </summary>
    /// <param name="shapeElementDataViewModel">The shape element data view model.</param>
    public void MirrorShapeElementVerticalForLineShape(IShapeElementDataViewModel shapeElementDataViewModel)
    {
      // The new key order is collected before the loop flips the locations. The right-half lines
      // come first, then the loop appends the left-half lines, each group in sort index order.
      // Collecting it after the flip would pick the other half.
      var reverseLineKeys = shapeElementDataViewModel.TableItemShapeLineCollection.Where(a => a.LineLocationForMainLine == LineLocation.RightHalf).OrderBy(a => a.SortIndex).Select(a => a.Key).ToList();

      foreach (var line in shapeElementDataViewModel.TableItemShapeLineCollection.OrderBy(sl => sl.SortIndex))
      {
        if (line.LineLocationForMainLine == LineLocation.LeftHalf)
        {
          // Move left half key in new list
          reverseLineKeys.Add(line.Key);
        }

        // Any location other than LeftHalf becomes LeftHalf.
        line.LineLocationForMainLine = line.LineLocationForMainLine == LineLocation.LeftHalf ? LineLocation.RightHalf : LineLocation.LeftHalf;
      }

      // With the new order, the former right half now comes first.
      shapeElementDataViewModel.ShapeLineKeys = reverseLineKeys.ToArray();

      // Mirror steppings
      foreach (var mainLine in shapeElementDataViewModel.TableItemShapeLineCollection.Where(sl => sl.IsMainLine).OrderBy(sl => sl.SortIndex))
      {
        foreach (var mark in mainLine.TableItemShapeMarkCollection)
        {
          // Left and right swap in the alignment, while top and bottom stay. Other alignments are
          // kept.
          switch (mark.Alignment)
          {
            case ShapeSideAnchor.LeftTop:
              mark.Alignment = ShapeSideAnchor.RightTop;
              break;
            case ShapeSideAnchor.RightTop:
              mark.Alignment = ShapeSideAnchor.LeftTop;
              break;
            case ShapeSideAnchor.LeftBottom:
              mark.Alignment = ShapeSideAnchor.RightBottom;
              break;
            case ShapeSideAnchor.RightBottom:
              mark.Alignment = ShapeSideAnchor.LeftBottom;
              break;
          }

          // The mark's X offset along the line is negated to match the swapped side.
          mark.OffsetXInStitchesAtShapeLine = mark.OffsetXInStitchesAtShapeLine * -1;
        }

        // User-defined curves keep their stored geometry. All other main lines are recomputed from
        // the flipped data.
        if (mainLine.ShapeCurveTypeForMainLine != ShapeCurveType.UserDefined)
        {
          this.Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(mainLine, shapeElementDataViewModel.SingleShapeDataViewModel.ShapeInputType);
        }
      }
    }

    /// <summary>
    /// Mirrors the shape element horizontal.
    /// </summary>
    /// <param name="shapeElementDataViewModel">The shape element data view model.</param>
    public void MirrorShapeElementHorizontalForLineShape(IShapeElementDataViewModel shapeElementDataViewModel)
    {
      // Mirror steppings
      foreach (ITableItemShapeLineViewModel shapeLineViewModel in shapeElementDataViewModel.TableItemShapeLineCollection.OrderBy(sl => sl.SortIndex))
      {
        // Only Y values are negated; X values, line locations, key order and marks stay as they
        // are. Stepping, remaining stepping, stitch size and hand-knitting courses all flip, so
        // the mirror holds for whichever input type is in use.
        shapeLineViewModel.LineSteppingRemainingYInStitches = (shapeLineViewModel.LineSteppingRemainingYInStitches * -1);
        shapeLineViewModel.LineSteppingYInStitches = (shapeLineViewModel.LineSteppingYInStitches * -1);
        shapeLineViewModel.LineSizeYInStitches = (shapeLineViewModel.LineSizeYInStitches * -1);

        shapeLineViewModel.LineHandKnittingYInCourses = (shapeLineViewModel.LineHandKnittingYInCourses * -1);
      }

      foreach (var mainLine in shapeElementDataViewModel.TableItemShapeLineCollection.Where(sl => sl.IsMainLine).OrderBy(sl => sl.SortIndex))
      {
        if (mainLine.ShapeCurveTypeForMainLine != ShapeCurveType.UserDefined)
        {
          this.Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(mainLine, shapeElementDataViewModel.SingleShapeDataViewModel.ShapeInputType);
        }
      }
    }

    /// <summary>
    /// Mirrors the shape vertikal.
    /// </summary>
    /// <param name="singleShapeDataViewModel">The single shape data view model.</param>
    public void MirrorShapeVertikalForLineShape(ISingleShapeDataViewModel singleShapeDataViewModel)
    {
      // Updates are held back while every element and free mark is flipped. One full update
      // follows at the end.
      this.Shaping.SingleShapeBusiness.SetIgnore(true);

      foreach (var shapeElementDataViewModel in singleShapeDataViewModel.ShapeElementCollection)
      {
        this.MirrorShapeElementVerticalForLineShape(shapeElementDataViewModel);

        // Mirror anchor point.
        if (true /* shapeElementDataViewModel.ShapeElementType != ShapeElementType.Enclosed (other version) */)
        {
          shapeElementDataViewModel.ShapeElementAnchorViewModel.HorizontalOffsetInStitches = shapeElementDataViewModel.ShapeElementAnchorViewModel.HorizontalOffsetInStitches * -1;
        }
      }

      // Mirror free shape marks.
      foreach (var freeShapeMark in singleShapeDataViewModel.FreeTableItemShapeMarkCollection)
      {
        // Only free marks without an origin kind move; origin marks keep their position.
        if (freeShapeMark.OriginPointAllSizes == OriginKind.None)
        {
          freeShapeMark.AbsolutePositionXInStitches = freeShapeMark.AbsolutePositionXInStitches * -1;

          // Mirror alignment.
          switch (freeShapeMark.Alignment)
          {
            case ShapeSideAnchor.LeftTop:
              freeShapeMark.Alignment = ShapeSideAnchor.RightTop;
              break;
            case ShapeSideAnchor.RightTop:
              freeShapeMark.Alignment = ShapeSideAnchor.LeftTop;
              break;
            case ShapeSideAnchor.LeftBottom:
              freeShapeMark.Alignment = ShapeSideAnchor.RightBottom;
              break;
            case ShapeSideAnchor.RightBottom:
              freeShapeMark.Alignment = ShapeSideAnchor.LeftBottom;
              break;
          }

          freeShapeMark.OffsetXInStitchesAtShapeLine = freeShapeMark.OffsetXInStitchesAtShapeLine * -1;
        }
      }

      this.Shaping.SingleShapeBusiness.SetIgnore(false);
      this.Shaping.SingleShapeBusiness.UpdateSingeShapeForLineShape(singleShapeDataViewModel);
    }

    /// <summary>
    /// Duplicates a shape element. If a target exists, the element will be copied to this target.
    /// </summary>
    /// <param name="sourceShapeElementDataViewModel">The source shape element.</param>
    /// <param name="elementPosition">The element position.</param>
    /// <param name="targetFabricPiece">The target fabric piece. If null, it is the source fabric piece.</param>
    /// <returns>A dictionary with source and target grading points.</returns>
    public Dictionary<Key16, Key16> DuplicateShapeElement(IShapeElementDataViewModel sourceShapeElementDataViewModel, Position<int> elementPosition, ITableItemFabricPieceViewModel targetFabricPiece = null)
    {
      return this.DuplicateShapeElementInternal(sourceShapeElementDataViewModel, new Position<double>(elementPosition.X, elementPosition.Y), targetFabricPiece);
    }

    /// <summary>
    /// Duplicates a shape element mirrored.
    /// </summary>
    /// <param name="sourceShapeElementDataViewModel">The source shape element.</param>
    public void DuplicateShapeElementMirrored(IShapeElementDataViewModel sourceShapeElementDataViewModel)
    {
      // Updates stay off during duplication and mirroring. One full update runs at the end.
      this.Shaping.IgnoreUpdate = Ignore.CalculationAndRasterize;

      // Duplicate shape element.
      var gradingPointPairs = this.DuplicateShapeElementInternal(sourceShapeElementDataViewModel, default, null);

      if (gradingPointPairs == null || !gradingPointPairs.Any())
      {
        this.Shaping.IgnoreUpdate = Ignore.None;
        return;
      }

      // Mirror shape element vertical
      var targetShapeElementDataViewModel = sourceShapeElementDataViewModel.SingleShapeDataViewModel.ShapeElementCollection.FirstOrDefault(a => a.TableItemShapeLineCollection.Any(b => b.GradingPointKey.Key == gradingPointPairs.First().Value.Key));

      if(targetShapeElementDataViewModel == null)
      {
        this.Shaping.IgnoreUpdate = Ignore.None;
        return;
      }

      this.MirrorShapeElementVerticalForLineShape(targetShapeElementDataViewModel);

      // Only for a vertically doubled base element are the anchors moved to their mirrored grading
      // points and the horizontal offset flipped. Otherwise the copy keeps the anchors and offsets
      // it was duplicated with.
      if (false /* sourceShapeElementDataViewModel.SingleShapeDataViewModel.BaseShapeElementDataViewModel.GeometryMirrorType == MirrorKind.VerticalOriginalShapeDoubled (other version) */)
      {
        // Set the new mirrored grading points.
        if (targetShapeElementDataViewModel.ShapeElementAnchorViewModel.HorizontalGradingPointViewModelOfBaseElement.HasMirroringDependency)
        {
          var horiDependency = targetShapeElementDataViewModel.ShapeElementAnchorViewModel.HorizontalGradingPointViewModelOfBaseElement.GradingPointDependenciesCollection.FirstOrDefault(a => a.IsMirroredOnVerticalOriginAxis);
          if (horiDependency != null)
          {
            if (horiDependency.KindMirrorGradingPointMirrored.HasValue)
            {
              // The base anchor is replaced only by a dependency mirrored on the vertical origin
              // axis that has a mirrored key set; otherwise it stays.
              targetShapeElementDataViewModel.ShapeElementAnchorViewModel.HorizontalGradingPointKeyOfBaseElement = horiDependency.KindMirrorGradingPointMirrored.Value;
            }
          }
        }

        if (targetShapeElementDataViewModel.ShapeElementAnchorViewModel.VerticalGradingPointViewModelOfBaseElement.HasMirroringDependency)
        {
          var verticalDependency = targetShapeElementDataViewModel.ShapeElementAnchorViewModel.VerticalGradingPointViewModelOfBaseElement.GradingPointDependenciesCollection.FirstOrDefault(a => a.IsMirroredOnVerticalOriginAxis);
          if (verticalDependency != null)
          {
            if (verticalDependency.KindMirrorGradingPointMirrored.HasValue)
            {
              targetShapeElementDataViewModel.ShapeElementAnchorViewModel.VerticalGradingPointKeyOfBaseElement = verticalDependency.KindMirrorGradingPointMirrored.Value;
            }
          }
        }

        // The horizontal offset is the source's offset negated and the vertical one is copied, so
        // the copy sits opposite the source at the same height. Example: source offsets (12, 7)
        // give (-12, 7).
        targetShapeElementDataViewModel.ShapeElementAnchorViewModel.HorizontalOffsetInStitches = (sourceShapeElementDataViewModel.ShapeElementAnchorViewModel.HorizontalOffsetInStitches * -1);
        targetShapeElementDataViewModel.ShapeElementAnchorViewModel.VerticalOffsetInStitches = sourceShapeElementDataViewModel.ShapeElementAnchorViewModel.VerticalOffsetInStitches;
      }

      this.Shaping.IgnoreUpdate = Ignore.None;
      this.Shaping.SingleShapeBusiness.UpdateSingeShapeForLineShape(targetShapeElementDataViewModel.SingleShapeDataViewModel);
    }

    /// <summary>
    /// Sets the control dimensioning in a single shape. If a middle point is marked, two new markings will be created.
    /// </summary>
    /// <param name="targetSingleShapeDataViewModel">The single shape data view model.</param>
    /// <param name="startGradingPoint">The start grading point.</param>
    /// <param name="endGradingPoint">The end grading point. Start and end need the same grading point to create a (curved) line through one point.</param>
    /// <param name="isHorizontal">if set to <c>true</c> the control dimensioning is horizontal.</param>
    /// <param name="offset">The offset if 0 an automatically offset is calculated. Default 0.</param>
    public ITableItemControlDimensioningViewModel SetControlDimensioning(ISingleShapeDataViewModel targetSingleShapeDataViewModel, ITableItemGradingPointViewModel startGradingPoint, ITableItemGradingPointViewModel endGradingPoint, bool isHorizontal, double offset = 0.0d)
    {
      // Change an automatically calculated offset.
      if (offset.Equals(0.0d))
      {
        // Only exactly 0.0 asks for an automatic offset. Any other value, however small, is used
        // as given.
        offset = this.Shaping.SingleShapeBusinessBaseInternal.GetViewOffsetForNewDimensioning(targetSingleShapeDataViewModel, startGradingPoint, endGradingPoint, isHorizontal, true);
      }

      var tableItemControlDimensioningViewModel = this.SetControlDimensioningInternal(targetSingleShapeDataViewModel.FabricPieceViewModel, startGradingPoint, endGradingPoint, isHorizontal, offset);

      // The dimension is calculated right after it is set, so the returned view model already
      // holds its value.
      this.Shaping.ControlDimensioningBusinessInternal.CalculateControlDimensioning(tableItemControlDimensioningViewModel);
      return tableItemControlDimensioningViewModel;
    }

    /// <summary>
    /// Creates a dxf import fabric piece for the line shape.
    /// </summary>
    /// <param name="shapeCollectionViewModel">The shape collection view model.</param>
    /// <param name="name">The name of the fabric piece.</param>
    /// <param name="mirror">The mirror option of the fabric piece.</param>
    /// <param name="leftEndPoints">The left side points.</param>
    /// <param name="rightEndPoints">The right side points.</param>
    /// <param name="quantity">The quantity.</param>
    /// <param name="stitchDensity">The stitch density.</param>
    public ITableItemFabricPieceViewModel CreateDxfImportFabricPieceForLineShape(IShapeCollectionViewModel shapeCollectionViewModel, string name, bool mirror, List<Position<double>> leftEndPoints, List<Position<double>> rightEndPoints, int quantity, ITableItemStitchDensityViewModel stitchDensity)
    {
      // Calculation and rasterizing stay off while the piece, its grading point and all imported
      // lines are built. One update runs at the end.
      this.Shaping.IgnoreUpdate = Ignore.CalculationAndRasterize;

      // Create fabric piece and base element based on selected size
      var tableFabricPiece = shapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.DataTable;
      ITableItemRefFabricPiece newFabricPieceTableItem = tableFabricPiece.CreateItem();
      newFabricPieceTableItem.Key = tableFabricPiece.GetNextFreeMainKey();

      // An empty key means no main key was free. The piece is then not added.
      if (newFabricPieceTableItem.Key.Key == Key16.Empty.Key)
      {
        this.Shaping.IgnoreUpdate = Ignore.None;
        return null;
      }

      // Create unique name for fabric piece.
      StringBuilder stringBuilder = new StringBuilder(string.Empty);
      stringBuilder.Append(name);

      var suffix = string.Empty;
      // Tries name, then name_1, name_2 and so on, compared against translated names. Example:
      // with Front and Front_1 taken, the piece becomes Front_2. If every suffix up to 65534 is
      // taken, the loop ends without appending and the bare name is used.
      for (ushort i = 1; i < ushort.MaxValue; i++)
      {
        if (tableFabricPiece.Any(fp => TranslationManager.GetTextByGID(fp.Name) == stringBuilder.ToString() + suffix))
        {
          suffix = "_" + i;
        }
        else
        {
          stringBuilder.Append(suffix);
          break;
        }
      }

      newFabricPieceTableItem.Name = stringBuilder.ToString();

      newFabricPieceTableItem.ShapeKind = SingleShapeKind.LineShape;
      // One stitch density serves as both the pattern density and the start density.
      newFabricPieceTableItem.StitchDensityPatternKey = stitchDensity.Key;
      newFabricPieceTableItem.StitchDensityStartKey = stitchDensity.Key;
      // quantity is cast to ushort. In an unchecked context, values outside 0 to 65535 wrap
      // around.
      newFabricPieceTableItem.CountOfPiecesToKnit = (ushort)quantity;

      tableFabricPiece.Add(newFabricPieceTableItem);
      // The view model is looked up by key after the add. Null ends the import with no grading
      // point and no shape.
      var fabricPieceViewModel = shapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.Items.FirstOrDefault(fp => fp.Key.Key == newFabricPieceTableItem.Key.Key);

      if (fabricPieceViewModel == null)
      {
        this.Shaping.IgnoreUpdate = Ignore.None;
        return null;
      }

      // BaseShapeElement: Create origin grading point
      var tableGradingPoint = (ITableRefBase<ITableItemRefGradingPoint>)fabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel.DataTable;
      ITableItemRefGradingPoint newGradingPointTableItem = tableGradingPoint.CreateItem();
      // The origin grading point key counts down from 65535 by the piece key. Example: piece key 4
      // gives 65531. Pieces with different keys therefore get different origin keys.
      newGradingPointTableItem.Key = new Key16((ushort)(65535 - fabricPieceViewModel.Key.Key));
      newGradingPointTableItem.FabricPieceKey = fabricPieceViewModel.Key;
      // newGradingPointTableItem.OriginKind = OriginKind.AllSizesSame; (other version: OriginKind holds no such value)
      newGradingPointTableItem.ShapeTypeControlId = Guid.Empty;
      tableGradingPoint.Add(newGradingPointTableItem);

      // BaseShapeElement: Create base shape from import points
      var singleShape = this.CreateDxfImportBaseShapeElement(fabricPieceViewModel, leftEndPoints, rightEndPoints, mirror);
      this.SetSingleShapesValues(fabricPieceViewModel, SingleShapesChanges.Everything);

      this.Shaping.IgnoreUpdate = Ignore.None;
      this.Shaping.SingleShapeBusiness.UpdateSingeShapeForLineShape(singleShape);

      return fabricPieceViewModel;
    }

    /// <summary>
    /// Creates a new dxf shape element for the line shape.
    /// </summary>
    /// <param name="fabricPieceViewModel">The fabric piece view model of the shape element.</param>
    /// <param name="endPointList">The end points of the containing lines.</param>
    /// <param name="isClockwiseTurning">True if the shape will be shaped clockwise.</param>
    public void CreateDxfImportShapeElementForLineShape(ITableItemFabricPieceViewModel fabricPieceViewModel, List<Position<double>> endPointList, bool isClockwiseTurning)
    {
      var oldIgnoreState = this.Shaping.IgnoreUpdate;

      this.Shaping.IgnoreUpdate = Ignore.CalculationAndRasterize;

      // Create the shape element with base lines and origin
      var shapeElement = this.CreateShapeElementWithoutLines(fabricPieceViewModel, ShapeElementType.Facet);
      if (shapeElement == null)
      {
        this.Shaping.IgnoreUpdate = oldIgnoreState;
        return;
      }

      // Imported facets are drawn in full on one side, so mirroring is off.
      shapeElement.GeometryMirrorType = MirrorKind.None;

      double rows = fabricPieceViewModel.StitchDensityPatternViewModel.Rows;
      double needles = fabricPieceViewModel.StitchDensityPatternViewModel.Needles;
      double stitchDensityTo = fabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo;

      // An empty point list throws here from Last().
      var lastPosition = endPointList.Last();
      // Import coordinates become stitches as needles * x / StitchDensityTo and rows * y /
      // StitchDensityTo, rounded half away from zero. Example: needles 7, StitchDensityTo 10 and x
      // 25 give 17.5, which becomes 18. The anchor moves to the last point. The lines then run
      // from there through every point and back to it, so the outline always closes.
      int oldX = (int)Math.Round((needles * lastPosition.X) / stitchDensityTo, MidpointRounding.AwayFromZero);
      int oldY = (int)Math.Round((rows * lastPosition.Y) / stitchDensityTo, MidpointRounding.AwayFromZero);

      // Move the anchor position
      this.MoveShapeElement(shapeElement, new Position<int>(oldX, oldY));

      // Add lines
      var lastShapeLine = (ITableItemShapeLineViewModel)null;
      // Clockwise outlines are built in the left half, counter-clockwise ones in the right half.
      var lineLocation = isClockwiseTurning ? LineLocation.LeftHalf : LineLocation.RightHalf;
      for (int i = 0; i < endPointList.Count; i++)
      {
        var position = endPointList[i];

        int nextX = (int)Math.Round((needles * position.X) / stitchDensityTo, MidpointRounding.AwayFromZero);
        int nextY = (int)Math.Round((rows * position.Y) / stitchDensityTo, MidpointRounding.AwayFromZero);

        // Each line is the difference between two rounded absolute positions, not a rounded
        // difference. The rounding of one point therefore never carries into the next.
        int factorX = nextX - oldX;
        if (isClockwiseTurning)
        {
          // Clockwise outlines go into the left half, where lines take X with the opposite sign,
          // as in CreateDxfImportBaseShapeElement.
          factorX *= -1;
        }

        int factorY = nextY - oldY;

        // Depending on where the line should be located create a new main line.
        if (factorX != 0 || factorY != 0)
        {
          lastShapeLine = this.Shaping.ShapeLineBusiness.InsertMainLine(shapeElement, lastShapeLine, true, lineLocation, factorX, factorY);

          // Set shape line curve type to line
          if (factorX != 0 && factorY != 0)
          {
            this.Shaping.ShapeLineBusiness.CalculateCurve(lastShapeLine, ShapeCurveType.Line);
          }

          this.Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(lastShapeLine, shapeElement.SingleShapeDataViewModel.ShapeInputType);

          oldX = nextX;
          oldY = nextY;
        }
      }

      this.Shaping.IgnoreUpdate = oldIgnoreState;
    }

    /// <summary>
    /// Sets the type. Additional booleans will flip the form in the corresponding direction.
    /// </summary>
    /// <param name="shapeElementDataViewModel">The shape element data view model.</param>
    /// <param name="shapeElementType">Type of the shape element.</param>
    /// <param name="increasingChanged">If set to <c>true</c> the horizontal steppings of all shape lines are inverted.</param>
    /// <exception cref="System.Exception">Internal error in SetShapeElementType</exception>
    public void SetShapeElementType(IShapeElementDataViewModel shapeElementDataViewModel, ShapeElementType shapeElementType, bool increasingChanged)
    {
      if (shapeElementDataViewModel == null)
      {
        throw new Exception("Internal error in SetShapeElementType");
      }

      // Inverting X on every line flips the element horizontally. Updates are held back during the
      // inversion and then restored to the previous mode.
      if (increasingChanged)
      {
        var oldIgnoreUpdate = this.Shaping.IgnoreUpdate;
        this.Shaping.IgnoreUpdate = Ignore.CalculationAndRasterize;

        foreach (var shapeLineViewModel in shapeElementDataViewModel.TableItemShapeLineCollection)
        {
          InvertXSteppingValues(shapeLineViewModel);
        }

        this.Shaping.IgnoreUpdate = oldIgnoreUpdate;
      }

      // The element moves to the front z position for the given type.
      int newZIndex = this.Shaping.RearrangeBusinessInternal.GetNewFrontZIndexForShapeElement(shapeElementDataViewModel.SingleShapeDataViewModel.FabricPieceViewModel, shapeElementType);
      shapeElementDataViewModel.ZIndex = newZIndex;

      // Facets have no fade-out. Main lines get width 0, and completion lines only where a width
      // is already set.
      if (shapeElementType == ShapeElementType.Facet)
      {
        foreach (var shapeLine in shapeElementDataViewModel.TableItemShapeLineCollection.Where(sl => sl.IsMainLine))
        {
          shapeLine.FadeOutViewModel.Width = 0;
          foreach(var completionShapeLine in shapeLine.SubTableItemShapeLineCollection.Where(sl => sl.FadeOutViewModel.Width.HasValue))
          {
            completionShapeLine.FadeOutViewModel.Width = 0;
          }
        }
      }

      this.Shaping.SingleShapeBusinessBaseInternal.UpdateSingeShapeForLineShape(shapeElementDataViewModel.SingleShapeDataViewModel);
    }
    #region Private Methods

    /// <summary>
    /// Creates a new shape element for fabric piece for a line shape.
    /// </summary>
    /// <param name="fabricPieceViewModel">The fabric piece view model of the shape element.</param>
    /// <param name="elementPosition">The element position.</param>
    /// <param name="shapeElementType">Type of the shape element.</param>
    /// <param name="symmetric">if set to <c>true</c> the new shape element is symmetrical.</param>
    internal void CreateShapeElementForLineShape(ITableItemFabricPieceViewModel fabricPieceViewModel, Position<int> elementPosition, ShapeElementType shapeElementType, bool symmetric = false)
    {
      // Stop all updates from table items.
      var oldIgnoreUpdate = this.Shaping.IgnoreUpdate;
      // Updates stay off while the element and its lines are built. The previous mode is restored
      // and one update runs before the anchors are set.
      this.Shaping.IgnoreUpdate = Ignore.CalculationAndRasterize;

      int newZIndex = this.Shaping.RearrangeBusinessInternal.GetNewFrontZIndexForShapeElement(fabricPieceViewModel, shapeElementType);

      var singleShapeDataViewModel = fabricPieceViewModel.GetSingleShapeViewModels().FirstOrDefault();
      if (singleShapeDataViewModel == null)
      {
        return;
      }

      var shapeElementDataViewModel = this.CreateAdditionalShapeElementForLineShape(singleShapeDataViewModel, shapeElementType, newZIndex, elementPosition, symmetric);

      // Restore updates.
      this.Shaping.IgnoreUpdate = oldIgnoreUpdate;
      this.Shaping.SingleShapeBusinessBaseInternal.UpdateSingeShapeForLineShape(singleShapeDataViewModel);

      // Set the new anchor point.
      if (false /* shapeElementDataViewModel.ShapeElementType == ShapeElementType.Nose (other version) */ || false /* shapeElementDataViewModel.ShapeElementType == ShapeElementType.Partial (other version) */)
      {
        // Take the previous element as target for the anchor. This leads a line shape in the shape path.
        var prevSingleShapeDataViewModel = fabricPieceViewModel.GetSingleShapeViewModels().FirstOrDefault();
        if (prevSingleShapeDataViewModel == null)
        {
          return;
        }

        // Nose and partial elements hang off the base element's last main line by sort index.
        // Last() throws if the base element has no main lines.
        var lastAddedShapeLine = prevSingleShapeDataViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection.Where(sl => sl.IsMainLine).OrderBy(sl => sl.SortIndex).Last();
        var completionShapeLine = shapeElementDataViewModel.TableItemShapeLineCollection.FirstOrDefault(sl => sl.IsCompletionLine);
        // A symmetric element with a completion line anchors through that line. Every other
        // element anchors through its origin mark.
        var gpShapeElementViewModel = symmetric && completionShapeLine != null ? completionShapeLine.TableItemGradingPointViewModel : shapeElementDataViewModel.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel;

        // Both offsets are set to 0.
        this.SetAnchorPointsAndOffsetOfShapeElement(shapeElementDataViewModel, lastAddedShapeLine.TableItemGradingPointViewModel, gpShapeElementViewModel, default);
      }
      else
      {
        // Replace anchor (for internals additional staying at the old position).
        this.SetAnchorPointsAndOffsetOfShapeElement(shapeElementDataViewModel, fabricPieceViewModel.OriginGradingPointViewModel, shapeElementDataViewModel.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel, elementPosition);

      }
    }

    /// <summary>
    /// Adds a shape element and lines to the single shape.
    /// </summary>
    /// <param name="singleShapeDataViewModel">The fabric piece data view model.</param>
    /// <param name="shapeElementType">The shape element type.</param>
    /// <param name="newZIndex">The new z index depending on black or white anchor.</param>
    /// <param name="elementPosition">The current element position.</param>
    /// <param name="symmetric">if set to <c>true</c> the new shape element is symmetrical.</param>
    internal IShapeElementDataViewModel CreateAdditionalShapeElementForLineShape(ISingleShapeDataViewModel singleShapeDataViewModel, ShapeElementType shapeElementType, int newZIndex, Position<int> elementPosition = default, bool symmetric = false)
    {
      var shapeElement = singleShapeDataViewModel.SingleShape.CreateAdditionalShapeElement(shapeElementType);
      shapeElement.Name = this.Shaping.SingleShapeBusiness.GetShapeElementName(singleShapeDataViewModel.SingleShape, shapeElementType);

      shapeElement.ShapeElementType = shapeElementType;
      // Symmetric elements are drawn as one half and doubled on the vertical axis; asymmetric ones
      // are drawn in full.
      shapeElement.GeometryMirrorType = symmetric ? MirrorKind.VerticalOriginalShapeDoubled : MirrorKind.None;

      shapeElement.ZIndex = newZIndex;
      shapeElement.ZIndexFadeOut = this.Shaping.RearrangeBusinessInternal.GetZIndexForShapeElementFadeOut(shapeElement);

      var shapeElementDataViewModel = singleShapeDataViewModel.ShapeElementCollection.FirstOrDefault(se => se.Key.Key == shapeElement.Key.Key);
      if (shapeElementDataViewModel == null)
      {
        return null;
      }

      ITableItemShapeLineViewModel shapeLine;
      if (symmetric)
      {
        // Add new line.
        Key16 keyOfNewShapeLine = this.Shaping.ShapeLineBusiness.InsertMainLine(shapeElementDataViewModel, null, true, LineLocation.LeftHalf);
        shapeLine = shapeElementDataViewModel.TableItemShapeLineCollection.FirstOrDefault(a => a.Key.Key == keyOfNewShapeLine.Key);
        if (shapeLine != null)
        {
          // Calculate new points.
          if (singleShapeDataViewModel.ShapeInputType == ShapeInputType.Stitches)
          {
            // The symmetric default is one diagonal line of 20 by 20 stitches in each input type.
            // Machine knitting reaches it as 2 by 2 steps times 10. Hand knitting reaches it as 2
            // stitches per course times 10, which is 20 stitches over 10 courses. Facets and
            // any-border elements get positive X, all others negative X.
            shapeLine.LineSizeXInStitches = shapeElementDataViewModel.ShapeElementType == ShapeElementType.Facet || shapeElementDataViewModel.ShapeElementType == ShapeElementType.AnyBorder ? 20 : -20;
            shapeLine.LineSizeYInStitches = 20;
          }
          else if (false /* singleShapeDataViewModel.ShapeInputType == ShapeInputType.MachineKnitting (other version) */)
          {
            shapeLine.LineSteppingXInStitches = shapeElementDataViewModel.ShapeElementType == ShapeElementType.Facet || shapeElementDataViewModel.ShapeElementType == ShapeElementType.AnyBorder ? 2 : -2;
            shapeLine.LineSteppingYInStitches = 2;
            shapeLine.SteppingFactor = 10;
          }
          else
          {
            shapeLine.LineHandKnittingXInStitches = shapeElementDataViewModel.ShapeElementType == ShapeElementType.Facet || shapeElementDataViewModel.ShapeElementType == ShapeElementType.AnyBorder ? 2 : -2;
            shapeLine.LineHandKnittingYInCourses = 1;
            shapeLine.SteppingFactorHandKnitting = 10;
          }

          // Special handling
          if (false /* shapeElementType == ShapeElementType.Partial (other version) */)
          {
            // Partial elements get fade-out and narrowing width 1 with the
            // PetinetAsNarrowingModule filling, also on the mirrored line when one exists.
            shapeLine.FadeOutViewModel.Width = 1;
            shapeLine.NarrowingViewModel.Width = 1;
            shapeLine.NarrowingViewModel.FillingUnionKeyOrId = new UnionKeKeyOrId(ConstantId.PetinetAsNarrowingModule);

            var mirroredLine = shapeLine.ShapeLineMirroredViewModel;
            if (mirroredLine != null)
            {
              mirroredLine.FadeOutViewModel.Width = 1;
              mirroredLine.NarrowingViewModel.Width = 1;
              mirroredLine.NarrowingViewModel.FillingUnionKeyOrId = new UnionKeKeyOrId(ConstantId.PetinetAsNarrowingModule);
            }
          }

          this.Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(shapeLine, singleShapeDataViewModel.ShapeInputType);
        }
      }
      else
      {
        // Any-border elements left of the origin (X < 0) and internal elements right of it (X > 0)
        // are drawn in the right half. Everything else, including X = 0, goes in the left half.
        LineLocation firstLocation = LineLocation.LeftHalf;
        if (shapeElementType == ShapeElementType.AnyBorder)
        {
          if (elementPosition.X < 0)
          { 
            firstLocation = LineLocation.RightHalf;
          }
        }
        else if (shapeElementType == ShapeElementType.Internal)
        {
          if (elementPosition.X > 0)
          {
            firstLocation = LineLocation.RightHalf;
          }
        }

        // Add new line.
        Key16 keyOfNewShapeLine = this.Shaping.ShapeLineBusiness.InsertMainLine(shapeElementDataViewModel, null, true, firstLocation);
        shapeLine = shapeElementDataViewModel.TableItemShapeLineCollection.FirstOrDefault(a => a.Key.Key == keyOfNewShapeLine.Key);
        if (shapeLine != null)
        {
          // Calculate new points.
          if (singleShapeDataViewModel.ShapeInputType == ShapeInputType.Stitches)
          {
            // The three default lines form a closed triangle. Their X values always sum to 0, e.g.
            // internal -5, 5, 0. For internal elements Y sums to 0 too (20 + 20 - 40). For the
            // other types the second and third Y values cancel, e.g. -20 and 20.
            switch (shapeElementType)
            {
              case ShapeElementType.Internal:
                shapeLine.LineSizeXInStitches = -5;
                shapeLine.LineSizeYInStitches = 20;
                break;
              case ShapeElementType.Facet:
                shapeLine.LineSizeXInStitches = 20;
                break;
              case ShapeElementType.AnyBorder:
                shapeLine.LineSizeXInStitches = 20;
                break;
              default:
                shapeLine.LineSizeXInStitches = -20;
                break;
            }
          }
          else if (false /* singleShapeDataViewModel.ShapeInputType == ShapeInputType.MachineKnitting (other version) */)
          {
            if (shapeElementDataViewModel.ShapeElementType == ShapeElementType.Internal)
            {
              // Internal, machine knitting: -1 by 4 times 5 equals the stitch input's -5 by 20.
              shapeLine.LineSteppingXInStitches = -1;
              shapeLine.LineSteppingYInStitches = 4;
              shapeLine.SteppingFactor = 5;
            }
            else
            {
              switch (shapeElementDataViewModel.ShapeElementType)
              {
                case ShapeElementType.Facet:
                  shapeLine.LineSteppingXInStitches = 20;
                  break;
                case ShapeElementType.AnyBorder:
                  shapeLine.LineSteppingXInStitches = 20;
                  break;
                default:
                  shapeLine.LineSteppingXInStitches = -20;
                  break;
              }
            }
          }
          else
          {
            switch (shapeElementDataViewModel.ShapeElementType)
            {
              case ShapeElementType.Internal:
                // Hand knitting counts courses. -1 stitch by 2 courses times 5 gives -5 stitches
                // over 10 courses, and the closing line goes down 20 courses.
                shapeLine.LineHandKnittingXInStitches = -1;
                shapeLine.LineHandKnittingYInCourses = 2;
                shapeLine.SteppingFactorHandKnitting = 5;
                break;
              case ShapeElementType.Facet:
                shapeLine.LineHandKnittingXInStitches = 20;
                break;
              case ShapeElementType.AnyBorder:
                shapeLine.LineHandKnittingXInStitches = 20;
                break;
              default:
                shapeLine.LineHandKnittingXInStitches = -20;
                break;
            }
          }

          // Special handling
          if (false /* shapeElementType == ShapeElementType.Partial (other version) */)
          {
            shapeLine.FadeOutViewModel.Width = 1;
            shapeLine.NarrowingViewModel.Width = 1;
            shapeLine.NarrowingViewModel.FillingUnionKeyOrId = new UnionKeKeyOrId(ConstantId.PetinetAsNarrowingModule);
          }

          this.Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(shapeLine, singleShapeDataViewModel.ShapeInputType);
        }

        // Add new line.
        keyOfNewShapeLine = this.Shaping.ShapeLineBusiness.InsertMainLine(shapeElementDataViewModel, shapeLine, true, firstLocation);
        shapeLine = shapeElementDataViewModel.TableItemShapeLineCollection.FirstOrDefault(a => a.Key.Key == keyOfNewShapeLine.Key);
        if (shapeLine != null)
        {
          // Calculate new points.
          if (singleShapeDataViewModel.ShapeInputType == ShapeInputType.Stitches)
          {
            switch (shapeElementType)
            {
              case ShapeElementType.Internal:
                shapeLine.LineSizeXInStitches = 5;
                shapeLine.LineSizeYInStitches = 20;
                break;
              case ShapeElementType.Facet:
                shapeLine.LineSizeXInStitches = -20;
                shapeLine.LineSizeYInStitches = -20;
                break;
              case ShapeElementType.AnyBorder:
                shapeLine.LineSizeXInStitches = -20;
                shapeLine.LineSizeYInStitches = 20;
                break;
              default:
                shapeLine.LineSizeXInStitches = 20;
                shapeLine.LineSizeYInStitches = -20;
                break;
            }
          }
          else if (false /* singleShapeDataViewModel.ShapeInputType == ShapeInputType.MachineKnitting (other version) */)
          {
            switch (shapeElementType)
            {
              case ShapeElementType.Internal:
                shapeLine.LineSteppingXInStitches = 1;
                shapeLine.LineSteppingYInStitches = 4;
                shapeLine.SteppingFactor = 5;
                break;
              case ShapeElementType.Facet:
                // -2 by -2 times 10 equals the stitch input's -20 by -20.
                shapeLine.LineSteppingXInStitches = -2;
                shapeLine.LineSteppingYInStitches = -2;
                shapeLine.SteppingFactor = 10;
                break;
              case ShapeElementType.AnyBorder:
                shapeLine.LineSteppingXInStitches = -2;
                shapeLine.LineSteppingYInStitches = 2;
                shapeLine.SteppingFactor = 10;
                break;
              default:
                shapeLine.LineSteppingXInStitches = 2;
                shapeLine.LineSteppingYInStitches = -2;
                shapeLine.SteppingFactor = 10;
                break;
            }
          }
          else
          {
            switch (shapeElementType)
            {
              case ShapeElementType.Internal:
                shapeLine.LineHandKnittingXInStitches = 1;
                shapeLine.LineHandKnittingYInCourses = 2;
                shapeLine.SteppingFactorHandKnitting = 5;
                break;
              case ShapeElementType.Facet:
                shapeLine.LineHandKnittingXInStitches = -2;
                shapeLine.LineHandKnittingYInCourses = -1;
                shapeLine.SteppingFactorHandKnitting = 10;
                break;
              case ShapeElementType.AnyBorder:
                shapeLine.LineHandKnittingXInStitches = -2;
                shapeLine.LineHandKnittingYInCourses = 1;
                shapeLine.SteppingFactorHandKnitting = 10;
                break;
              default:
                shapeLine.LineHandKnittingXInStitches = 2;
                shapeLine.LineHandKnittingYInCourses = -1;
                shapeLine.SteppingFactorHandKnitting = 10;
                break;
            }
          }

          // Special handling
          if (false /* shapeElementType == ShapeElementType.Partial (other version) */)
          {
            shapeLine.FadeOutViewModel.Width = 1;
            shapeLine.NarrowingViewModel.Width = 1;
            shapeLine.NarrowingViewModel.FillingUnionKeyOrId = new UnionKeKeyOrId(ConstantId.PetinetAsNarrowingModule);
          }

          this.Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(shapeLine, singleShapeDataViewModel.ShapeInputType);
        }

        // Add new line.
        keyOfNewShapeLine = this.Shaping.ShapeLineBusiness.InsertMainLine(shapeElementDataViewModel, shapeLine, true, firstLocation);
        shapeLine = shapeElementDataViewModel.TableItemShapeLineCollection.FirstOrDefault(a => a.Key.Key == keyOfNewShapeLine.Key);
        if (shapeLine != null)
        {
          // Calculate new points.
          if (singleShapeDataViewModel.ShapeInputType == ShapeInputType.Stitches)
          {
            // The third line is vertical and closes the triangle: down 20 for any-border, down 40
            // for internal, up 20 for the rest.
            if (shapeElementType == ShapeElementType.AnyBorder)
            {
              shapeLine.LineSizeXInStitches = 0;
              shapeLine.LineSizeYInStitches = -20;
            }
            else if (shapeElementType == ShapeElementType.Internal)
            {
              shapeLine.LineSizeXInStitches = 0;
              shapeLine.LineSizeYInStitches = -40;
            }
            else
            {
              shapeLine.LineSizeXInStitches = 0;
              shapeLine.LineSizeYInStitches = 20;
            }
          }
          else if (false /* singleShapeDataViewModel.ShapeInputType == ShapeInputType.MachineKnitting (other version) */)
          {
            if (shapeElementType == ShapeElementType.AnyBorder)
            {
              shapeLine.LineSteppingXInStitches = 0;
              shapeLine.LineSteppingYInStitches = -20;
            }
            else if (shapeElementType == ShapeElementType.Internal)
            {
              shapeLine.LineSteppingXInStitches = 0;
              shapeLine.LineSteppingYInStitches = -40;
              // A stepping factor of 1 makes the single step the whole line.
              shapeLine.SteppingFactor = 1;
            }
            else
            {
              shapeLine.LineSteppingXInStitches = 0;
              shapeLine.LineSteppingYInStitches = 20;
              shapeLine.SteppingFactor = 1;
            }
          }
          else
          {
            if (shapeElementType == ShapeElementType.AnyBorder)
            {
              shapeLine.LineHandKnittingXInStitches = 0;
              shapeLine.LineHandKnittingYInCourses = -10;
            }
            else if (shapeElementType == ShapeElementType.Internal)
            {
              shapeLine.LineHandKnittingXInStitches = 0;
              shapeLine.LineHandKnittingYInCourses = -20;
              shapeLine.SteppingFactorHandKnitting = 1;
            }
            else
            {
              shapeLine.LineHandKnittingXInStitches = 0;
              shapeLine.LineHandKnittingYInCourses = 10;
              shapeLine.SteppingFactorHandKnitting = 1;
            }
          }

          // Special handling
          if (false /* shapeElementType == ShapeElementType.Partial (other version) */)
          {
            shapeLine.FadeOutViewModel.Width = 1;
            shapeLine.NarrowingViewModel.Width = 1;
            shapeLine.NarrowingViewModel.FillingUnionKeyOrId = new UnionKeKeyOrId(ConstantId.PetinetAsNarrowingModule);
          }

          this.Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(shapeLine, singleShapeDataViewModel.ShapeInputType);
        }
      }

      // Insert origin if this is necessary.
      Key16 originKey = Key16.Empty;
      this.Shaping.SingleShapeBusinessBaseInternal.CreateOriginForAdditionalShapeElement(shapeElementDataViewModel, ref originKey);

      // If this is a symmetrical nose, further changes are needed for starting from center.
      if (false /* shapeElementDataViewModel.ShapeElementType == ShapeElementType.Nose (other version) */ && symmetric)
      {
        var originMark = shapeElementDataViewModel.OriginShapeMarkPointViewModel;

        if (originMark != null)
        {
          // Symmetric noses start from the centre. The piece's odd or even width is passed on for
          // the start module.
          this.GetVStartModule(singleShapeDataViewModel, originMark, singleShapeDataViewModel.FabricPieceViewModel.IsUnevenNumberedWidth);
        }
      }

      var shapeElementGradingPoint = shapeElementDataViewModel.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel;
      // For noses, both anchors first go to the base element's origin with zero offsets. The
      // vertical anchor is then re-pointed from the base element's last non-completion main line
      // to this element's last inserted line, with the offset taken from their positions.
      if (false /* shapeElementType.Equals(ShapeElementType.Nose) (other version) */ && shapeLine != null)
      {
        // Last() throws if the base element has no main line that is not a completion line.
        var lastLine = singleShapeDataViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection.Where(a => a.IsMainLine && !a.IsCompletionLine).OrderBy(a => a.SortIndex).Last();
        var gradingPointOfBaseShape = lastLine.TableItemGradingPointViewModel;

        this.Shaping.FabricPieceBusinessBaseInternal.SetAnchorPointsAndOffsetOfShapeElement(shapeElementDataViewModel, singleShapeDataViewModel.BaseShapeElementDataViewModel.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel, shapeElementGradingPoint, default);
        this.Shaping.FabricPieceBusinessBaseInternal.SetAnchorPointsOfShapeElement(shapeElementDataViewModel, gradingPointOfBaseShape, shapeLine.TableItemGradingPointViewModel, false);
      }
      else
      {
        // Set and update grading points of the shapeElement.          
        this.Shaping.FabricPieceBusinessBaseInternal.SetAnchorPointsAndOffsetOfShapeElement(shapeElementDataViewModel, singleShapeDataViewModel.FabricPieceViewModel.OriginGradingPointViewModel, shapeElementGradingPoint, elementPosition);
      }

      // As in CreateShapeElementWithoutLines, only facets keep their border behaviour.
      if (shapeElement.ShapeElementType != ShapeElementType.Facet)
      {
        shapeElement.FillOptionsRef.BorderBehaviour = BorderBehaviour.BorderOutside;
      }

      if (shapeElementType == ShapeElementType.Internal)
      {
        // Set value for filling all loop holes.
        foreach (var shapeLineRef in shapeElement.ShapeLinesRef)
        {
          // Internal elements get no fade-out, narrowing width 1 and a fixed tubular-knitting
          // widening module on every line of the data element.
          shapeLineRef.FadeOut.Width = 0;
          shapeLineRef.Narrowing.Width = 1;
          // shapeLineRef.Widening.FillingUnionKeyOrId = new UnionKeKeyOrId(Guid.Parse("03164d71-d96d-4fde-91c4-7497713a542f"), KnittingTechnology.TubularKnitting, MirrorKind.None); (other version: internal elements)
        }
      }

      // Restore absolute position for anchor position
      shapeElementDataViewModel.OriginShapeMarkPointViewModel.AbsolutePositionInStitches = shapeElementDataViewModel.ShapeElementAnchorViewModel.PositionElementAbsoluteStitches;

      return shapeElementDataViewModel;
    }

    /// <summary>
    /// Creates the dxf import base shape element.
    /// </summary>
    /// <param name="fabricPieceViewModel">The fabric piece view model.</param>
    /// <param name="leftPointPositions">The point positions on left side.</param>
    /// <param name="rightPointPositions">The point positions on right side.</param>
    /// <param name="mirrorPoints">If set to <c>true</c> mirror both points list, and only add the left ones.</param>
    internal ISingleShapeDataViewModel CreateDxfImportBaseShapeElement(ITableItemFabricPieceViewModel fabricPieceViewModel, List<Position<double>> leftPointPositions, List<Position<double>> rightPointPositions, bool mirrorPoints)
    {
      // Shape size fallback: the selected size, else the first size, else a new size named M with
      // sort index 1, which also becomes the selected size.
      var selectedShapeSizeDataViewModel = fabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeDataViewModel;
      if(selectedShapeSizeDataViewModel == null)
      {
        if (fabricPieceViewModel.ShapeCollectionViewModel.ShapeSizeCollection.Any())
        {
          selectedShapeSizeDataViewModel = fabricPieceViewModel.ShapeCollectionViewModel.ShapeSizeCollection.First();
        }
        else
        {
          // Create Size M
          var newShapeSizeParameter = new NewShapeSizeParameter();
          newShapeSizeParameter.Name = "M";

          var shapeSize = fabricPieceViewModel.ShapeCollectionViewModel.ShapeCollection.CreateShapeSize(newShapeSizeParameter.Name);
          var oldShapeSizeId = shapeSize.Id;
          shapeSize.SortIndex = 1;
          fabricPieceViewModel.ShapeCollectionViewModel.ShapeCollection.Grading.SelectedShapeSizeId = oldShapeSizeId;

          // Access only to the data model of the shape size, so that the view model properties can be ignored
          selectedShapeSizeDataViewModel = fabricPieceViewModel.ShapeCollectionViewModel.ShapeSizeCollection.First();
        }
      }

      var singleShape = fabricPieceViewModel.ShapeCollectionViewModel.ShapeCollection.CreateNewSingleShape(selectedShapeSizeDataViewModel.ShapeSize);
      if (singleShape == null)
      {
        return null;
      }

      singleShape.FabricPieceKey = fabricPieceViewModel.Key;
      singleShape.MetaData.GradingViewPosition = new Position<double>(0, 0);
      // The import values are converted to stitches below, so the input type is fixed to Stitches.
      singleShape.ShapeInputType = ShapeInputType.Stitches;
      singleShape.CreateBaseShapeElement();

      singleShape.StitchDensityTo = fabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo;

      // Create origin shapemark
      ITableRefShapeMark tableShapeMark = singleShape.TableShapeMark;

      ITableItemRefShapeMark newShapeMarkTableItem = tableShapeMark.CreateItem();
      newShapeMarkTableItem.Key = tableShapeMark.GetNextFreeKey();
      newShapeMarkTableItem.ShapeMarkKind = ShapeMarkKind.Free;
      // CreateDxfImportFabricPieceForLineShape adds an origin grading point for the piece before
      // it calls this method.
      newShapeMarkTableItem.GradingPointKey = fabricPieceViewModel.OriginGradingPointViewModel.Key;
      // newShapeMarkTableItem.OriginPointAllSizes = OriginKind.AllSizesSame; (other version: OriginKind holds no such value)
      singleShape.TableShapeMark.Add(newShapeMarkTableItem);

      // Create link with base element and origin grading point.
      if (singleShape.BaseShapeElement != null)
      {
        singleShape.BaseShapeElement.OriginGradingPointKey = fabricPieceViewModel.OriginGradingPointViewModel.Key;
      }

      // The view model is found by piece key. Null ends the import with no lines.
      var singleShapeDataViewModel = fabricPieceViewModel.ShapeCollectionViewModel.GetAllSingleShapeViewModels().FirstOrDefault(sin => sin.FabricPieceKey.Key == fabricPieceViewModel.Key.Key);
      if (singleShapeDataViewModel == null)
      {
        return null;
      }

      // Without mirroring, both halves are drawn explicitly, so the mirror type is cleared.
      if (!mirrorPoints)
      {
        singleShapeDataViewModel.BaseShapeElementDataViewModel.GeometryMirrorType = MirrorKind.None;
      }

      double rows = fabricPieceViewModel.StitchDensityPatternViewModel.Rows;
      double needles = fabricPieceViewModel.StitchDensityPatternViewModel.Needles;
      double stitchDensityTo = fabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo;

      // Set left side lines.
      int totalOldX = 0;
      int totalOldY = 0;
      var lastShapeLine = (ITableItemShapeLineViewModel)null;
      for (int i = 0; i < leftPointPositions.Count; i++)
      {
        var position = leftPointPositions[i];

        // Same stitch conversion as the shape-element import. Each side starts from the origin (0,
        // 0), and each line is the difference of rounded positions.
        int nextX = (int)Math.Round((needles * position.X) / stitchDensityTo, MidpointRounding.AwayFromZero);
        int nextY = (int)Math.Round((rows * position.Y) / stitchDensityTo, MidpointRounding.AwayFromZero);

        // Left-half lines take X with the opposite sign. Example: a left point at -30 stitches
        // from the origin gives factorX 30.
        int factorX = (nextX - totalOldX) * -1;
        int factorY = nextY - totalOldY;

        // Depending on where the line should be located create a new main line.
        if (factorX != 0 || factorY != 0)
        {
          lastShapeLine = this.Shaping.ShapeLineBusiness.InsertMainLine(singleShapeDataViewModel.BaseShapeElementDataViewModel, lastShapeLine, true, LineLocation.LeftHalf, factorX, factorY);

          // Set shape line curve type to line
          if (factorX != 0 && factorY != 0)
          {
            this.Shaping.ShapeLineBusiness.CalculateCurve(lastShapeLine, ShapeCurveType.Line);
          }

          this.Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(lastShapeLine, singleShapeDataViewModel.ShapeInputType);

          totalOldX = nextX;
          totalOldY = nextY;
        }
      }

      // With mirroring, the right-side points are ignored. The left half alone describes the
      // shape, and the mirror type set by CreateBaseShapeElement is not reset.
      if (mirrorPoints)
      {
        return singleShapeDataViewModel;
      }

      // Set right side lines.
      totalOldX = 0;
      totalOldY = 0;
      lastShapeLine = null;
      for (int i = 0; i < rightPointPositions.Count; i++)
      {
        var position = rightPointPositions[i];

        int nextX = (int)Math.Round((needles * position.X) / stitchDensityTo, MidpointRounding.AwayFromZero);
        int nextY = (int)Math.Round((rows * position.Y) / stitchDensityTo, MidpointRounding.AwayFromZero);

        int factorX = nextX - totalOldX;
        int factorY = nextY - totalOldY;

        // Depending on where the line should be located create a new main line.
        if (factorX != 0 || factorY != 0)
        {
          lastShapeLine = this.Shaping.ShapeLineBusiness.InsertMainLine(singleShapeDataViewModel.BaseShapeElementDataViewModel, lastShapeLine, true, LineLocation.RightHalf, factorX, factorY);

          // Set shape line curve type to line
          if (factorX != 0 && factorY != 0)
          {
            this.Shaping.ShapeLineBusiness.CalculateCurve(lastShapeLine, ShapeCurveType.Line);
          }

          this.Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(lastShapeLine, singleShapeDataViewModel.ShapeInputType);

          totalOldX = nextX;
          totalOldY = nextY;
        }
      }

      return singleShapeDataViewModel;
    }

    /// <summary>
    /// Negates every X value a line carries, so the line flips whatever its input type.
    /// </summary>
    private static void InvertXSteppingValues(ITableItemShapeLineViewModel tableItemShapeLineViewModel)
    {
      tableItemShapeLineViewModel.LineSteppingXInStitches = (tableItemShapeLineViewModel.LineSteppingXInStitches * -1);
      tableItemShapeLineViewModel.LineSizeXInStitches = (tableItemShapeLineViewModel.LineSizeXInStitches * -1);
      tableItemShapeLineViewModel.LineSteppingRemainingXInStitches = (tableItemShapeLineViewModel.LineSteppingRemainingXInStitches * -1);
      tableItemShapeLineViewModel.LineHandKnittingXInStitches = (tableItemShapeLineViewModel.LineHandKnittingXInStitches * -1);
    }

    /// <summary>
    /// Collapses runs of consecutive equal steps into one step with a stepping factor. Example: (1,
    /// 2), (1, 2), (1, 2), (0, -1) gives 1/2 times 3 and 0/-1 times 1. Equal steps that are not
    /// adjacent stay separate groups. An empty list throws on the first index.
    /// </summary>
    private static List<IFabricPieceBusinessForLineShape.SingleStep> GetGroupedSteps(List<Position<int>> steppings)
    {
      var steps = new List<IFabricPieceBusinessForLineShape.SingleStep>();

      var oldStep = steppings[0];
      // The counter is a ushort. In an unchecked context, a run of more than 65535 equal steps
      // wraps around.
      ushort count = 1;

      for (int i = 1; i < steppings.Count; i++)
      {
        var position = steppings[i];
        if (position == oldStep)
        {
          count++;
        }
        else
        {
          steps.Add(new IFabricPieceBusinessForLineShape.SingleStep() { StepX = oldStep.X, StepY = oldStep.Y, SteppingFactor = count });
          oldStep = position;
          count = 1;
        }
      }

      // The last run is never closed inside the loop, so it is added here.
      steps.Add(new IFabricPieceBusinessForLineShape.SingleStep() { StepX = oldStep.X, StepY = oldStep.Y, SteppingFactor = count });

      return steps;
    }

    #endregion
  }
}
