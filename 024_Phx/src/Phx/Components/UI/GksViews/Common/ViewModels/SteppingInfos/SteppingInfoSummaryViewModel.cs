/*
 * Builds the multi-line stepping summary text shown beside a single shape, and keeps that text's
 * on-screen position in step with the base shape element's stored end position. Refresh takes the
 * shape's Base element and builds the text from several parts: the filling knitting action name,
 * the largest height and width reached by the main lines, the end width, the gauge, and three
 * strings from the stepping-info business object. Position handling runs both ways. The
 * constructor and TransformDataToUiPositionRequest load the stored end position into the UI, and
 * UiPositionHasChanged writes a moved UI position back to it.
 */
namespace Phx.Components.UI.GksViews.Common.ViewModels.SteppingInfos;

using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using Phx.Extensions.UI;

using Business;
using Data.PatternData;
using Data.PatternData.Shape;
using Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;

public sealed class SteppingInfoSummaryViewModel : SteppingInfoTextViewModelBase
{
  /// <summary>
  /// The condition is the constant true, so the base always receives (-30, 70) as the default data
  /// position in cm.
  /// </summary>
  public SteppingInfoSummaryViewModel(GksSingleShapeViewModel gksSingleShapeViewModel)
    : base(
        gksSingleShapeViewModel,
        true /* other version: gksSingleShapeViewModel.SingleShapeDataViewModel.FabricPieceViewModel.ShapeKind != SingleShapeKind.Cylinder && gksSingleShapeViewModel.SingleShapeDataViewModel.FabricPieceViewModel.ShapeKind != SingleShapeKind.Bumper (SingleShapeKind holds no Cylinder, Bumper) */
          ? new Point(-30, 70)
          : new Point(-30, 25))
  {
    // Loads the stored end position right away, so the UI position starts from saved data and not
    // only from the default.
    this.TransformDataToUiPositionRequest();
  }

  public override void UiPositionHasChanged()
  {
    // A dragged text is stored as the base element's end position in data coordinates, which
    // TransformDataToUiPositionRequest later reads back.
    this.GksSingleShapeViewModel.SingleShapeDataViewModel.BaseShapeElementDataViewModel.SteppingTextPositionsRef.EndPosition
      = this.ConvertUiPositionToDataPosition(this.UiPosition);
    this.UpdateDebugOutput();
  }

  public override void TransformDataToUiPositionRequest()
  {
    this.TransformDataToUiPosition(this.GksSingleShapeViewModel.SingleShapeDataViewModel.BaseShapeElementDataViewModel.SteppingTextPositionsRef.EndPosition);
  }

  internal override void UpdateDebugOutput()
  {
    this.DataPosition4DebugOutput = this.GksSingleShapeViewModel.SingleShapeDataViewModel.BaseShapeElementDataViewModel.SteppingTextPositionsRef.EndPosition.ToPoint();
  }

  public override void Refresh()
  {
    // For a shape that is not for the active size, Text keeps its previous value.
    if (!this.GksSingleShapeViewModel.IsSingleShapeForActiveSize) return;
    // First throws if the collection holds no Base element, so Refresh needs one to exist.
    this.Text = this.GetSummaryInfo(this.GksSingleShapeViewModel.SingleShapeDataViewModel.ShapeElementCollection.First(m => m.ShapeElementType.Equals(ShapeElementType.Base)));
  }

  private string GetSummaryInfo(IShapeElementDataViewModel shapeElementDataViewModel)
  {
    // With no fabric piece in reach, the summary is empty.
    if (shapeElementDataViewModel?.SingleShapeDataViewModel?.FabricPieceViewModel is null) return string.Empty;

    var fabricPiece = shapeElementDataViewModel.SingleShapeDataViewModel.FabricPieceViewModel;
    var stringBuilder = new StringBuilder();
    var knittingActionName = string.Empty;

    if (fabricPiece.FillingKnittingActionIdentifierViewModel.KnittingActionViewModel is not null)
    {
      knittingActionName = fabricPiece.FillingKnittingActionIdentifierViewModel.KnittingActionViewModel.Name;
    }

    if (!string.IsNullOrEmpty(knittingActionName))
    {
      stringBuilder.AppendLine(knittingActionName);
    }

    // Each half keeps a running sum of LineSizeYInStitches over non-start main lines in SortIndex
    // order and records the highest value seen; for example, left-half Y sizes 10, -4, 6 give
    // running sums 10, 6, 12, so the upper count is 12. Any location other than LeftHalf counts as
    // lower.
    int upperWaveCount = 0;
    int lowerWaveCount = 0;
    int currentUpperWaveCount = 0;
    int currentLowerWaveCount = 0;
    foreach (var item in shapeElementDataViewModel.TableItemShapeLineCollection.OrderBy(itm => itm.SortIndex))
    {
      if (item.IsMainLine && !item.IsStartForMainLine)
      {
        if (item.LineLocationForMainLine == LineLocation.LeftHalf)
        {
          currentUpperWaveCount += item.LineSizeYInStitches;
          upperWaveCount = Math.Max(upperWaveCount, currentUpperWaveCount);
        }
        else
        {
          currentLowerWaveCount += item.LineSizeYInStitches;
          lowerWaveCount = Math.Max(lowerWaveCount, currentLowerWaveCount);
        }
      }
    }

    int maxHeight = Math.Max(upperWaveCount, lowerWaveCount);

    var isHandKnit = shapeElementDataViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.IsHandKnittingMethod;
    string heightUnit = isHandKnit ? this.Translation["SingleShapeViewModel_Touren"].ToString() : this.Translation["ShapeGradingProperties_RadioBttn_Stitch"].ToString();
    // Hand knitting halves the stitch height by integer division, so 25 becomes 12, and the unit
    // switches to the Touren translation.
    maxHeight = isHandKnit ? (maxHeight / 2) : maxHeight;
    stringBuilder.AppendLine(string.Format(this.Translation["SingleShapeViewModel_Stepping_Info_Height"].ToString(), maxHeight, heightUnit));

    // Width starts from the doubling widths, negated when doubling is used. For example, a left
    // doubling of 3 starts at -3; X sizes 10 and -2 then give running values 7 and 5, so left ends
    // at 7. Unlike the height loop, start lines are included here.
    int left = shapeElementDataViewModel.SingleShapeDataViewModel.FabricPieceViewModel.StartDataRefViewModel.DoublingWidthLeft;
    int right = shapeElementDataViewModel.SingleShapeDataViewModel.FabricPieceViewModel.StartDataRefViewModel.DoublingWidthRight;
    if (shapeElementDataViewModel.SingleShapeDataViewModel.FabricPieceViewModel.StartDataRefViewModel.UseDoubling)
    {
      left = -left;
      right = -right;
    }

    var currentLeft = left;
    var currentRight = right;
    foreach (var shapeLine in shapeElementDataViewModel.TableItemShapeLineCollection.OrderBy(itm => itm.SortIndex))
    {
      if (shapeLine.IsMainLine)
      {
        if (shapeLine.LineLocationForMainLine == LineLocation.LeftHalf)
        {
          currentLeft = currentLeft + shapeLine.LineSizeXInStitches;
          left = Math.Max(left, currentLeft);
        }
        else
        {
          currentRight = currentRight + shapeLine.LineSizeXInStitches;
          right = Math.Max(right, currentRight);
        }
      }
    }

    var width = left + right;
    stringBuilder.AppendLine(string.Format(this.Translation["SingleShapeViewModel_Stepping_Info_Width"].ToString(), width, this.Translation["ShapeGradingProperties_RadioBttn_Stitch"]));

    var endWidthInStitches = GetEndWidthInStitches(shapeElementDataViewModel);
    stringBuilder.AppendLine(string.Format(this.Translation["SingleShapeViewModel_Stepping_Info_EndWidth"].ToString(), endWidthInStitches, this.Translation["ShapeGradingProperties_RadioBttn_Stitch"]));

    // A GaugeId of 0 leaves the gauge line out.
    if (fabricPiece.GaugeId != 0)
    {
      stringBuilder.Append(this.Translation["ShapeGradingDescription_Label_GaugeId"]);
      stringBuilder.Append(": E");
      stringBuilder.AppendLine(GaugeDefinitionForOwnModulesAndTemplates.FindGaugeElement(fabricPiece.GaugeId).Gauge);
    }

    var shapingBusiness = this.GksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness;

    // Each business string is added only when it is not empty. The last one uses Append, so the
    // text has no trailing line break when it is present.
    var yarnTypeInfoString = shapingBusiness.SteppingInfoBusiness.GetYarnString(shapeElementDataViewModel, shapeElementDataViewModel.SingleShapeDataViewModel.FabricPieceViewModel.PatternColorKey, null);
    if (yarnTypeInfoString != string.Empty) stringBuilder.AppendLine(yarnTypeInfoString);

    var totalWidthInfoString = shapingBusiness.SteppingInfoBusiness.GetTotalWidth(shapeElementDataViewModel);
    if (totalWidthInfoString != string.Empty) stringBuilder.AppendLine(totalWidthInfoString);

    var totalHeightInfoString = shapingBusiness.SteppingInfoBusiness.GetTotalHeight(shapeElementDataViewModel);
    if (totalHeightInfoString != string.Empty) stringBuilder.Append(totalHeightInfoString);

    return stringBuilder.ToString();
  }

  /// <summary>
  /// For each half, takes the main lines and stitch-density-transition sub lines in SortIndex order
  /// and finds the first one with the greatest AbsolutePositionYInCm. The comparison is strict, so
  /// on a tie the earliest line wins. It then sums X stitches up to that line.
  /// </summary>
  private static int GetEndWidthInStitches(IShapeElementDataViewModel shapeElementDataViewModel)
  {
    if (shapeElementDataViewModel?.SingleShapeDataViewModel?.FabricPieceViewModel is null) return 0;

    var leftLines =
      shapeElementDataViewModel.TableItemShapeLineCollection
        .Where(m => m.LineLocationForMainLine.Equals(LineLocation.LeftHalf) && (m.IsMainLine || m.IsStitchDensityTransitionForSubLine))
        .OrderBy(m => m.SortIndex)
        .ToList();

    var rightLines =
      shapeElementDataViewModel.TableItemShapeLineCollection
        .Where(m => m.LineLocationForMainLine.Equals(LineLocation.RightHalf) && (m.IsMainLine || m.IsStitchDensityTransitionForSubLine))
        .OrderBy(m => m.SortIndex)
        .ToList();

    var maxLeftLine = leftLines.FirstOrDefault();
    foreach (var shapeLine in leftLines)
    {
      if (maxLeftLine != null && shapeLine.AbsolutePositionYInCm > maxLeftLine.AbsolutePositionYInCm) maxLeftLine = shapeLine;
    }

    var maxRightLine = rightLines.FirstOrDefault();
    foreach (var shapeLine in rightLines)
    {
      if (maxRightLine != null && shapeLine.AbsolutePositionYInCm > maxRightLine.AbsolutePositionYInCm) maxRightLine = shapeLine;
    }

    var leftStitches = SumXStitches(leftLines, maxLeftLine);
    var rightStitches = SumXStitches(rightLines, maxRightLine);
    return leftStitches + rightStitches;
  }

  /// <summary>
  /// Adds LineSizeXInStitches in list order up to and including maxLine; for example, sizes 4, 6, 2
  /// with maxLine second give 10. An empty list or a null maxLine gives 0.
  /// </summary>
  private static int SumXStitches(List<ITableItemShapeLineViewModel> lines, ITableItemShapeLineViewModel? maxLine)
  {
    if (!lines.Any() || maxLine is null) return 0;

    var sum = 0;
    foreach (var line in lines)
    {
      sum += line.LineSizeXInStitches;
      if (line.Equals(maxLine)) break;
    }

    return sum;
  }
}
