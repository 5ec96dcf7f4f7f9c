using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.ViewModels.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Extensions.UI;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;

namespace Phx.Components.UI.RasterViews.ViewModels.Models.SingleShape
{
  /// <summary>
  /// Represents the most important attribute which connected shape points.
  /// </summary>
  public class MainShapeLinePointModel : GradingPointModel
  {
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="MainShapeLinePointModel"/> class.
    /// </summary>
    /// <param name="singleShapeViewModel">View model of the single shape.</param>
    /// <param name="mainShapeLineModel">Main shape line which this point belongs to.</param>
    public MainShapeLinePointModel(SingleShapeViewModel singleShapeViewModel, MainShapeLineModel mainShapeLineModel)
      : base(singleShapeViewModel, mainShapeLineModel.TableItemShapeLineViewModel.TableItemGradingPointViewModel)
    {
      MainShapeLineModel = mainShapeLineModel;

      // Only the last rasterized sub-line sets the position. With no sub-lines the position keeps
      // whatever the base class gave it.
      var lastSubLine = mainShapeLineModel.RasterizedInfos.LastOrDefault();
      if (lastSubLine != null)
        AbsolutePositionInStitches = lastSubLine.Position;      
    }

    #endregion Constructors
    
    #region Properties

    /// <summary>
    /// Gets a view model of shape element line.
    /// </summary>
    public MainShapeLineModel MainShapeLineModel { get; }

    /// <summary>
    /// Property for the following mainshapeline so that a contour line can be drawn "to the end".
    /// </summary>
    internal MainShapeLineModel NextMainShapeLineModel { get; set; }
    
    /// <summary>
    /// Gets initial line which holds style of the line.
    /// </summary>
    internal ITableItemShapeLineViewModel TableItemShapeLineViewModel => this.MainShapeLineModel.TableItemShapeLineViewModel;

    
    /// <summary>
    /// Gets shape element which holds information of this main shape line point.
    /// </summary>
    internal IShapeElementDataViewModel ShapeElementDataViewModel => this.MainShapeLineModel.TableItemShapeLineViewModel.ShapeElementDataViewModel;

    /// <summary>
    /// Curve type is read through on every access, so it follows changes to the table item without
    /// any event wiring.
    /// </summary>
    internal ShapeCurveType ShapeCurveTypeForMainLine => this.TableItemShapeLineViewModel.ShapeCurveTypeForMainLine;

    #endregion Properties

    #region Methods

    /// <inheritdoc/>
    protected override IEnumerable<ActionRibbonCommand> CreateActionCommands()
    {
      // Insert is always offered but disabled on a completion line. Delete, by contrast, is left
      // out of the list entirely.
      var insertShapeLineCommand = new ActionRibbonCommand(InsertShapeLine_Executed, _ => !TableItemShapeLineViewModel.IsCompletionLine);

      ActionRibbonCommandInitializer.InitAsInsertShapeLineCommand(insertShapeLineCommand);

      yield return insertShapeLineCommand;

      // add separator for whatever comes next
      yield return null;

      // A completion line gets no eraser command, so after the separator the menu may end with
      // nothing.
      if (this.MainShapeLineModel.TableItemShapeLineViewModel.IsCompletionLine == false)
      {
        var deleteCommand = new ActionRibbonCommand(() =>
        {
          SingleShapeViewModelCommandHelper.DeleteSelectedSingleShapePartsCommandHandler(SingleShapeViewModel);
        });
        ActionRibbonCommandInitializer.InitAsEraserCommand(deleteCommand);

        yield return deleteCommand;
      }
    }

    /// <summary>
    /// Inserts a shape line.
    /// </summary>
    private void InsertShapeLine_Executed()
    {
      SingleShapeViewModel.InsertShapeLine(TableItemShapeLineViewModel);
    }

    #endregion Methods
  }
}
