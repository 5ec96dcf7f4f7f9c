using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.RasterViews.ViewModels.SingleShape;
using Phx.Extensions;
using Phx.Extensions.UI;
using PositionExtension = Phx.Extensions.UI.PositionExtension;
using System.Windows;
using Phx.Components.Data;

namespace Phx.Components.UI.RasterViews.ViewModels.Models.SingleShape
{
  /// <summary>
  /// Represents the form anchor address while creating a new form.
  /// </summary>
  public class PendingFormAnchorModel : SingleShapePartModel
  {
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="PendingFormAnchorModel"/> class.
    /// </summary>
    /// <param name="singleShapeViewModel">View model of the single shape.</param>
    /// <param name="anchorPointInStitches">Anchor point of the new form in stitches.</param>
    public PendingFormAnchorModel(SingleShapeViewModel singleShapeViewModel, Position<int> anchorPointInStitches)
      : base(singleShapeViewModel)
    {
      // The integer stitch position becomes a WPF Point for canvas binding, and it is fixed for
      // the model's lifetime.
      this.AnchorPointInStitches = anchorPointInStitches.ToPoint();
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// Gets anchor point in stitches which is shown on canvas.
    /// </summary>
    public Point AnchorPointInStitches { get; }

    #endregion Properties
  }
}
