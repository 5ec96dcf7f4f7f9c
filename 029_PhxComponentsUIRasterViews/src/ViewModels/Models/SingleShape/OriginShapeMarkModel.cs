using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.RasterViews.ViewModels.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Extensions;
using Phx.Extensions.UI;
using System.Windows;

namespace Phx.Components.UI.RasterViews.ViewModels.Models.SingleShape
{
  /// <summary>
  /// Represents shape mark of form has a relationship with reference model.
  /// </summary>
  public class OriginShapeMarkModel : ShapeMarkModelBase
  {
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="OriginShapeMarkModel"/> class.
    /// </summary>
    /// <param name="singleShapeViewModel">View model of the single shape.</param>
    /// <param name="shapeElementDataViewModel">Shape element which holds the origin shape mark point.</param>
    public OriginShapeMarkModel(
      SingleShapeViewModel singleShapeViewModel,
      IShapeElementDataViewModel shapeElementDataViewModel)
      : base(singleShapeViewModel, shapeElementDataViewModel.OriginShapeMarkPointViewModel)
    {
      // The base class has already taken the shape mark point from this same element.
      ShapeElementDataViewModel = shapeElementDataViewModel;
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// Gets shape element which holds information of origin shape mark point model.
    /// </summary>
    public IShapeElementDataViewModel ShapeElementDataViewModel { get; }

    #endregion Properties

    #region Methods

    /// <inheritdoc/>
    protected override IEnumerable<ActionRibbonCommand> CreateActionCommands()
    {
      // The only command offered is properties. There is no delete, unlike the base
      // implementation.
      var command = this.ShowShapeMarkPropertiesCommand;
      yield return command;
    }

    #endregion Methods
  }
}
