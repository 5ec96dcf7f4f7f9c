using System.Windows;
using Phx.Components.UI.RasterViews.ViewModels.SingleShape;

namespace Phx.Components.UI.RasterViews.ViewModels.Models.SingleShape
{
  /// <summary>
  /// Symmetry axis given by two points in stitches. Neither point can change after construction.
  /// </summary>
  public class SymmetryAxisModel : SingleShapePartModel
  {
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="SymmetryAxisModel"/> class.
    /// </summary>
    /// <param name="singleShapeViewModel">View model of the single shape.</param>
    /// <param name="startPointInStitches">Start point of the axis in stitches.</param>
    /// <param name="endPointInStitches">End point of the axis in stitches.</param>
    public SymmetryAxisModel(SingleShapeViewModel singleShapeViewModel, Point startPointInStitches, Point endPointInStitches)
      : base(singleShapeViewModel)
    {
      this.StartPointInStitches = startPointInStitches;
      this.EndPointInStitches = endPointInStitches;
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// Gets end point of the line point in stitches.
    /// </summary>
    public Point EndPointInStitches { get; }

    /// <summary>
    /// Gets start point of the line point in stitches.
    /// </summary>
    public Point StartPointInStitches { get; }

    #endregion Properties
  }
}
