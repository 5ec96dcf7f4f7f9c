using ActiproSoftware.Windows.Controls.Ribbon.Input;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.ViewModels.SingleShape;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Extensions;
using Phx.Extensions.UI;
using System.Windows;
using Phx.Components.Business;
using Phx.Components.Data.PatternData;
using Phx.Components.Data;

namespace Phx.Components.UI.RasterViews.ViewModels.Models.SingleShape
{
  /// <summary>
  /// A model to represent any shape mark which is on mirror line or shape element relationship.
  /// </summary>
  public abstract class ShapeMarkModelBase : GradingPointModel
  {
    #region Fields

    /// <summary>
    /// Backing field to store shape mark properties model.
    /// </summary>
    private ActionRibbonCommand showShapeMarkPropertiesCommand;

    #endregion Fields
        
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ShapeMarkModelBase"/> class.
    /// </summary>
    /// <param name="singleShapeViewModel">View model of the single shape.</param>
    /// <param name="tableItemShapeMarkViewModel">View model of the shape mark.</param>
    protected ShapeMarkModelBase(SingleShapeViewModel singleShapeViewModel, ITableItemShapeMarkViewModel tableItemShapeMarkViewModel)
      : base(singleShapeViewModel, ((ITableItemRefPositionInfoBaseViewModel)tableItemShapeMarkViewModel).TableItemGradingPointViewModel)
    {
      this.TableItemShapeMarkViewModel = tableItemShapeMarkViewModel;

      // The value is copied into a local before scaling, so X is scaled on that copy here.
      var tempPosition = ((ITableItemRefPositionInfoBaseViewModel<ITableItemRefShapeMark>)tableItemShapeMarkViewModel).AbsolutePositionInStitches;

      //// NOTE
      //// Only one X position for the shape mark is stored in sw1 shape mark position.
      //// In sw2, each stitch will be outlined individually. Therefore twice as many values
      //// are required. For this reason, this X value has to be changed here in sw2.
      var scaleFactorSW2 = false /* SingleShapeViewModel.DesignViewViewModel.SinglePatternDataViewModel.KnittingTechnology == KnittingTechnology.TFP5 (other version) */ ? 2 : 1;
      // Example: under TFP5 a stored X of 7 becomes 14. Any other technology keeps 7.
      tempPosition.X = tempPosition.X * scaleFactorSW2;

      // The position is taken only at construction. Later changes to the mark are handled by
      // flagging an update, not by moving this model.
      this.AbsolutePositionInStitches = tempPosition.ToPoint();

      AttachEvents();
    }

    #endregion Constructors
    
    #region Properties
    
    /// <summary>
    /// Gets view model of ITableItemShapeMarkViewModel.
    /// </summary>
    public ITableItemShapeMarkViewModel TableItemShapeMarkViewModel { get; }

    /// <summary>
    /// Gets the command to show shape mark properties.
    /// </summary>
    internal ActionRibbonCommand ShowShapeMarkPropertiesCommand
    {
      get
      {
        // The command is created once and shared, so the base list and subclasses return the same
        // instance.
        if (this.showShapeMarkPropertiesCommand == null)
        {
          var command = new ActionRibbonCommand(() =>
          {
            var toolWindowModel = DependencyInjectionFactory.GetInstance<IApplicationService>().ToolWindowManagerService.ToolWindowShapeMarkPropertyViewModel;
            // Show is used together with the checkable flag, and the checked state comes from the
            // can-execute handler.
            toolWindowModel.Show();
          }, OnShowShapeMarkPropertiesCommandCanExecute, true)
          {
            ScreenTipDescriptionTranslationKey = "ShowShapeMarkPropertiesTooltip",
            ScreenTipHeaderTranslationKey = "ShowShapeMarkPropertiesTooltipHeader",
            ImageSourceSmallKey = "MarkingPointProperties16",
            ImageSourceLargeKey = "MarkingPointProperties32",
            LabelTranslationKey = "SingleShapeBox_Properties"
          };
          this.showShapeMarkPropertiesCommand = command;
        }

        return this.showShapeMarkPropertiesCommand;
      }
    }

    #endregion Properties

    #region Methods
    
    /// <inheritdoc />
    public override void Cleanup()
    {
      // Unsubscribing is required because the table item outlives this model. Without it the model
      // would stay referenced and keep setting update flags.
      this.TableItemShapeMarkViewModel.ItemChanged -= OnShapeMarkItemViewModelChanged;

      base.Cleanup();
    }

    /// <inheritdoc />
    protected override IEnumerable<ActionRibbonCommand> CreateActionCommands()
    {
      // Only true counts. Both false and null skip the delete command and its separator.
      if (TableItemShapeMarkViewModel.IsShapeMark == true)
      {
        var deleteCommand = new ActionRibbonCommand(() =>
        {
          SingleShapeViewModelCommandHelper.DeleteSelectedSingleShapePartsCommandHandler(SingleShapeViewModel); 
        });
        ActionRibbonCommandInitializer.InitAsEraserCommand(deleteCommand);

        yield return deleteCommand;

        // add separator for whatever comes next
        yield return null;
      }

      var command = this.ShowShapeMarkPropertiesCommand;
      yield return command;
    }

    /// <summary>
    /// Updates the checked state of the show shape mark properties command from the tool window state.
    /// </summary>
    /// <param name="obj">The command parameter.</param>
    /// <returns>Always true.</returns>
    protected bool OnShowShapeMarkPropertiesCommandCanExecute(object obj)
    {
      // The parameter is null when the drop-down closes, and then only true is returned.
      if (obj is ICheckableCommandParameter checkableParameter) // NOTE gets null if this is called by closing the drop down menu
      {
        // Cleared first so that a missing tool window leaves the item unchecked.
        checkableParameter.IsChecked = false;

        var toolWindowModel = DependencyInjectionFactory.GetInstance<IApplicationService>().ToolWindowManagerService.ToolWindowShapeMarkPropertyViewModel;
        checkableParameter.IsChecked = toolWindowModel?.IsOpen ?? false;
        // Setting Handled stops the ribbon from applying its own can-execute logic, which would
        // overwrite IsChecked.
        checkableParameter.Handled = true; // Prevent default canexecute logic is being executed.
      }

      return true;
    }

    /// <summary>
    /// Attaches the item changed event handler of the shape mark view model.
    /// </summary>
    private void AttachEvents()
    {
      TableItemShapeMarkViewModel.ItemChanged += OnShapeMarkItemViewModelChanged;
    }    

    /// <summary>
    /// Called when a property of the shape mark item has changed.
    /// </summary>
    private void OnShapeMarkItemViewModelChanged(object sender, EventArgs<TableItemRefShapeMarkProperties> e)
    {
      // Events from any other sender type are ignored.
      if (sender is not ITableItemShapeMarkViewModel itemShapeMarkViewModel)
        return;

      switch (e.Argument)
      {
        // case TableItemRefShapeMarkProperties.ShapeMarkType: (other version)
        // // Type and distance changes also flag dimensions and range placement, not just the marks.
        // case TableItemRefShapeMarkProperties.ShapeMarkDistanceInStitches: (other version)
          // // shape marks are not shifted along with shape mark points (bug #126418)
          // this.SingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.ShapeMarks | UpdateKindAfterTransaction.ControlDimensions | UpdateKindAfterTransaction.KnittingRangePlacement;
          // break;
        // These properties affect only how the marks are drawn, so only ShapeMarks is flagged.
        // case TableItemRefShapeMarkProperties.RepetitionCount: (other version)
        // case TableItemRefShapeMarkProperties.MarkFirstStitch: (other version)
        // case TableItemRefShapeMarkProperties.MarkLastStitch: (other version)
        // case TableItemRefShapeMarkProperties.MarkingRepetitionCount: (other version)
        // case TableItemRefShapeMarkProperties.RepeatStitchesOnBorderline: (other version)
        // case TableItemRefShapeMarkProperties.RepeatWidthBack: (other version)
        // case TableItemRefShapeMarkProperties.RepeatWidthFront: (other version)
        // case TableItemRefShapeMarkProperties.FixRangeBoundary: (other version)
          // // Flags are OR-ed so that changes within one transaction add up. Unlisted properties add
          // // no flag.
          // this.SingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.ShapeMarks;
          // break;
      }
    }

    #endregion Methods
  }
}
