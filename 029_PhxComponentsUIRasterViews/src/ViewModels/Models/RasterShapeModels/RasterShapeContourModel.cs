using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.RasterViews.ViewModels.RasterShape;
using Phx.Components.UI.RasterViews.ViewModels.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormPieceRef;
using System.Windows;
using System.Xml.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Extensions;
using Phx.Extensions.UI;
using PositionExtension = Phx.Extensions.UI.PositionExtension;

namespace Phx.Components.UI.RasterViews.ViewModels.Models.RasterShapeModels;

/// <summary>
/// Represents a outline of the form piece.
/// </summary>
public class RasterShapeContourModel : RasterShapePartModel
{
  #region Constructors

  /// <summary>
  /// Initializes a new instance of the <see cref="RasterShapeContourModel"/> class.
  /// </summary>
  /// <param name="rasterShapeViewModel">View model of the raster shape.</param>
  /// <param name="formPiecePositionInfo">Position info of the form piece.</param>
  public RasterShapeContourModel(RasterShapeViewModel rasterShapeViewModel, FormPiecePositionInfo formPiecePositionInfo)
    : base(rasterShapeViewModel)
  {
    this.FormPiecePositionInfo = formPiecePositionInfo;

    var formPieceViewModels = RasterShapeViewModel.DesignViewViewModel.SinglePatternDataViewModel.TableFormPieceViewModel.Items;

    // This is null when no form piece carries the key. Code reading this property has to allow for
    // that.
    this.TableItemFormPieceViewModel = formPieceViewModels.FirstOrDefault(d => d.Key.Equals(formPiecePositionInfo.FormPieceKey));

    // The enumeration is lazy and is not materialized. Every enumeration of ContourPoints runs the
    // conversion again over the source that GetFormPieceGeometryPoints returned.
    this.ContourPoints = this.ConvertRasterizedPositionsIntoContourPoints(this.KwFormPiecePatternHanding.GetFormPieceGeometryPoints(formPiecePositionInfo));

    // AttachEvents subscribes to nothing, so the contour does not update when the form piece
    // changes.
    AttachEvents();

    // This always resolves to Unknown, whatever the geometry.
    IdentifyFixedDirectionType();
  }

  #endregion Constructors

  #region Properties

  /// <summary>
  /// Gets form piece view model model that is on raster shape.
  /// </summary>
  public ITableItemFormPieceViewModel TableItemFormPieceViewModel { get; }

  /// <summary>
  /// Gets the form piece pattern handling.
  /// </summary>
  public IKwFormPiecePatternHanding KwFormPiecePatternHanding => DependencyInjectionFactory.GetInstance<IKwFormPiecePatternHanding>();

  /// <summary>
  /// Gets or sets the form piece position info.
  /// </summary>
  public FormPiecePositionInfo FormPiecePositionInfo { get; set; }

  /// <summary>
  /// Gets the countour points.
  /// </summary>
  public IEnumerable<Point> ContourPoints { get; }
  
  internal FixedDirectionType FixedDirectionType { get; set; }


  #endregion Properties

  #region Methods

  /// <summary>
  /// Cleans up the model after removing it from the raster shape.
  /// </summary>
  public void Cleanup()
  {
  }

  /// <inheritdoc />
  protected override IEnumerable<ActionRibbonCommand> CreateActionCommands()
  {
    // This yields a single null entry, which is a separator with no commands around it.
    yield return null;
  }

  /// <summary>
  /// Attaches event handlers.
  /// </summary>
  private void AttachEvents()
  {
  }

  /// <summary>
  /// Converts rasterized positions into contour points.
  /// </summary>
  /// <param name="rasterizedPositions">Rasterized positions of the form piece.</param>
  /// <returns>The contour points.</returns>
  private IEnumerable<Point> ConvertRasterizedPositionsIntoContourPoints(IEnumerable<Position<int>> rasterizedPositions)
  {
    foreach (var rasterizedPosition in rasterizedPositions)
      yield return rasterizedPosition.ToPoint();
  }

  /// <summary>
  /// Identifies the fixed direction type.
  /// </summary>
  private void IdentifyFixedDirectionType()
  {
    // this.FixedDirectionType = FixedDirectionType.Unknown; (other version: FixedDirectionType holds no Unknown; the type keeps its value)
  }

  #endregion Methods
}
