/*
 * Builds the ribbon command lists offered for a shape mark tied to one shape element, with one
 * list for GKS mode and one for NLS mode. The abstract base binds the mark to its element data and
 * takes its point view model and z-order from that data. The two sealed subclasses, for additional
 * and base shape elements, each replace both lists with their own order. Every list is a lazy
 * iterator, so each enumeration builds fresh command objects. Null items split each list into
 * groups, so consumers must accept null elements.
 */
using System.Collections.Generic;
using System.Windows;
using GongSolutions.Wpf.DragDrop.Behaviors;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts.ShapeElements;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts.ShapeElementTemplates;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;

/// <summary>
/// Base class of a shape mark which represents a point object of a <see cref="IShapeElementDataViewModel"/>.
/// </summary>
public abstract class OriginShapeMarkViewModelBase : ShapeMarkViewModelBase
{
    #region Properties

    /// <summary>
    /// The element data this mark was built for; it is set once in the constructor and never
    /// replaced, so the mark stays bound to one element.
    /// </summary>
    public IShapeElementDataViewModel ShapeElementDataViewModel { get; }

    #endregion Properties


    #region Init ViewModel

    /// <summary>
    /// The base constructor receives the element's origin point view model, so a null element data
    /// argument throws before any base initialisation runs.
    /// </summary>
    protected OriginShapeMarkViewModelBase(GksSingleShapeViewModel gksSingleShapeViewModel, IShapeElementDataViewModel shapeElementDataViewModel) :
        base(gksSingleShapeViewModel, shapeElementDataViewModel.OriginShapeMarkPointViewModel)
    {
        this.ShapeElementDataViewModel = shapeElementDataViewModel;
        // ZIndex is taken once here, and nothing in these classes updates it afterwards when the
        // point view model's ZIndex changes.
        this.ZIndex = this.ShapeElementDataViewModel.OriginShapeMarkPointViewModel.ZIndex;
    }

    #endregion

    #region ActionCommands

    /// <summary>
    /// GKS list: the plain horizontal and vertical dimension commands, then the two
    /// control-dimension commands, giving five items with one null at index 2 between the pairs.
    /// </summary>
    protected override IEnumerable<ActionRibbonCommand> CreateActionCommands_GKS()
    {
        ActionRibbonCommand ribbonCommand;

        // One variable is reused, but each assignment creates a new object, so a command already
        // yielded is not changed by later steps; each command is built, then set up by its
        // initializer, then yielded.
        ribbonCommand = new ActionRibbonCommand(NewHorizontalDimension_Executed, NewtHorizontalDimension_CanExecute);
        ActionRibbonCommandInitializer.InitAsNewHorizontalDimensioningCommand(ribbonCommand);
        yield return ribbonCommand;

        ribbonCommand = new ActionRibbonCommand(NewVerticalDimension_Executed, NewVerticalDimension_CanExecute);
        ActionRibbonCommandInitializer.InitAsNewVerticalDimensioningCommand(ribbonCommand);
        yield return ribbonCommand;

        // This null is a real element of the sequence and separates the dimension pair from the
        // control-dimension pair.
        yield return null;

        ribbonCommand = new ActionRibbonCommand(NewHorizontalControlDimension_Executed, NewHorizontalControlDimension_CanExecute);
        ActionRibbonCommandInitializer.InitAsNewHorizontalControlDimensioningCommand(ribbonCommand);
        yield return ribbonCommand;

        ribbonCommand = new ActionRibbonCommand(NewVerticalControlDimension_Executed, NewVerticalControlDimension_CanExecute);
        ActionRibbonCommandInitializer.InitAsNewVerticalControlDimensioningCommand(ribbonCommand);
        yield return ribbonCommand;
    }

    /// <summary>
    /// The NLS list drops the plain dimension commands and uses the _NLS_ execute handlers, but it
    /// keeps the same can-execute checks as the GKS control-dimension commands.
    /// </summary>
    protected override IEnumerable<ActionRibbonCommand> CreateActionCommands_NLS()
    {
        ActionRibbonCommand ribbonCommand;

        ribbonCommand = new ActionRibbonCommand(NewHorizontalControlDimension_NLS_Executed, NewHorizontalControlDimension_CanExecute);
        ActionRibbonCommandInitializer.InitAsNewHorizontalControlDimensioningCommand(ribbonCommand);
        yield return ribbonCommand;

        ribbonCommand = new ActionRibbonCommand(NewVerticalControlDimension_NLS_Executed, NewVerticalControlDimension_CanExecute);
        ActionRibbonCommandInitializer.InitAsNewVerticalControlDimensioningCommand(ribbonCommand);
        yield return ribbonCommand;

        yield return null;

        // The two join commands get only an execute handler, while the dimension and remove-join
        // commands also pass a can-execute handler.
        ribbonCommand = new ActionRibbonCommand(NewJoinPointsHorizontal_NLS_DrawingToolCommand_Executed);
        ActionRibbonCommandInitializer.InitAsJoinPointsHorizontalCommand(ribbonCommand);
        yield return ribbonCommand;

        ribbonCommand = new ActionRibbonCommand(NewJoinPointsVertical_NLS_DrawingToolCommand_Executed);
        ActionRibbonCommandInitializer.InitAsJoinPointsVerticalCommand(ribbonCommand);
        yield return ribbonCommand;

        // The base NLS list therefore has seven items: two control dimensions, null, two join
        // commands, null, remove join.
        yield return null;

        ribbonCommand = new ActionRibbonCommand(RemoveJoinOfPointsCommand_NLS_Executed, RemoveJoinOfPointsCommand_CanExecute);
        ActionRibbonCommandInitializer.InitAsRemoveJoinOfPointsDrawingToolCommand(ribbonCommand);
        yield return ribbonCommand;
    }

    #endregion ActionCommands

}

/// <summary>
/// Specific class of a shape mark which represents a point object of an additional shape element.
/// </summary>
public sealed class OriginShapeMarkViewModelOfAdditionalShapeElement : OriginShapeMarkViewModelBase
{
    #region Init ViewModel

    public OriginShapeMarkViewModelOfAdditionalShapeElement(GksSingleShapeViewModel gksSingleShapeViewModel, IShapeElementDataViewModel shapeElementDataViewModel) :
        base(gksSingleShapeViewModel, shapeElementDataViewModel)
    {
    }

    #endregion Init ViewModel

    #region ActionCommands

    /// <summary>
    /// For additional shape elements, the GKS list adds a third group to the base order, copy
    /// properties and the properties command, giving eight items with nulls at indexes 2 and 5.
    /// </summary>
    protected override IEnumerable<ActionRibbonCommand> CreateActionCommands_GKS()
    {
        ActionRibbonCommand ribbonCommand;

        ribbonCommand = new ActionRibbonCommand(NewHorizontalDimension_Executed, NewtHorizontalDimension_CanExecute);
        ActionRibbonCommandInitializer.InitAsNewHorizontalDimensioningCommand(ribbonCommand);
        yield return ribbonCommand;

        ribbonCommand = new ActionRibbonCommand(NewVerticalDimension_Executed, NewVerticalDimension_CanExecute);
        ActionRibbonCommandInitializer.InitAsNewVerticalDimensioningCommand(ribbonCommand);
        yield return ribbonCommand;

        yield return null;

        ribbonCommand = new ActionRibbonCommand(NewHorizontalControlDimension_Executed, NewHorizontalControlDimension_CanExecute);
        ActionRibbonCommandInitializer.InitAsNewHorizontalControlDimensioningCommand(ribbonCommand);
        yield return ribbonCommand;

        ribbonCommand = new ActionRibbonCommand(NewVerticalControlDimension_Executed, NewVerticalControlDimension_CanExecute);
        ActionRibbonCommandInitializer.InitAsNewVerticalControlDimensioningCommand(ribbonCommand);
        yield return ribbonCommand;

        yield return null;

        // Like the join commands, copy properties is built with no can-execute handler.
        ribbonCommand = new ActionRibbonCommand(CopyPropertiesDrawingToolCommand_Executed);
        ActionRibbonCommandInitializer.InitAsCopyPropertiesCommand(ribbonCommand);
        yield return ribbonCommand;

        // The properties command is yielded from the inherited member rather than built here, so
        // no initializer call is made for it in this list.
        yield return ShowShapeMarkPropertiesCommand;
    }


    /// <summary>
    /// The NLS list for additional elements keeps remove join in the same group as the join
    /// commands, then adds a null and the properties command: eight items, with nulls at indexes 2
    /// and 6.
    /// </summary>
    protected override IEnumerable<ActionRibbonCommand> CreateActionCommands_NLS()
    {
        ActionRibbonCommand ribbonCommand;

        ribbonCommand = new ActionRibbonCommand(NewHorizontalControlDimension_NLS_Executed, NewHorizontalControlDimension_CanExecute);
        ActionRibbonCommandInitializer.InitAsNewHorizontalControlDimensioningCommand(ribbonCommand);
        yield return ribbonCommand;

        ribbonCommand = new ActionRibbonCommand(NewVerticalControlDimension_NLS_Executed, NewVerticalControlDimension_CanExecute);
        ActionRibbonCommandInitializer.InitAsNewVerticalControlDimensioningCommand(ribbonCommand);
        yield return ribbonCommand;

        yield return null;

        ribbonCommand = new ActionRibbonCommand(NewJoinPointsHorizontal_NLS_DrawingToolCommand_Executed);
        ActionRibbonCommandInitializer.InitAsJoinPointsHorizontalCommand(ribbonCommand);
        yield return ribbonCommand;

        ribbonCommand = new ActionRibbonCommand(NewJoinPointsVertical_NLS_DrawingToolCommand_Executed);
        ActionRibbonCommandInitializer.InitAsJoinPointsVerticalCommand(ribbonCommand);
        yield return ribbonCommand;

        ribbonCommand = new ActionRibbonCommand(RemoveJoinOfPointsCommand_NLS_Executed, RemoveJoinOfPointsCommand_CanExecute);
        ActionRibbonCommandInitializer.InitAsRemoveJoinOfPointsDrawingToolCommand(ribbonCommand);
        yield return ribbonCommand;

        yield return null;

        yield return ShowShapeMarkPropertiesCommand;
    }

    #endregion ActionCommands
}

/// <summary>
/// Specific class of a shape mark which represents a point object of a base shape element.
/// </summary>
public sealed class OriginShapeMarkViewModelOfBaseShapeElement : OriginShapeMarkViewModelBase
{
    #region Init ViewModel

    public OriginShapeMarkViewModelOfBaseShapeElement(GksSingleShapeViewModel gksSingleShapeViewModel, IShapeElementDataViewModel shapeElementDataViewModel) :
        base(gksSingleShapeViewModel, shapeElementDataViewModel)
    {
    }

    #endregion Init ViewModel

    #region ActionCommands

    /// <summary>
    /// The GKS list for base shape elements matches the base class list item for item: five items,
    /// one null at index 2, and no copy or properties command.
    /// </summary>
    protected override IEnumerable<ActionRibbonCommand> CreateActionCommands_GKS()
    {
        ActionRibbonCommand ribbonCommand;

        ribbonCommand = new ActionRibbonCommand(NewHorizontalDimension_Executed, NewtHorizontalDimension_CanExecute);
        ActionRibbonCommandInitializer.InitAsNewHorizontalDimensioningCommand(ribbonCommand);
        yield return ribbonCommand;

        ribbonCommand = new ActionRibbonCommand(NewVerticalDimension_Executed, NewVerticalDimension_CanExecute);
        ActionRibbonCommandInitializer.InitAsNewVerticalDimensioningCommand(ribbonCommand);
        yield return ribbonCommand;

        yield return null;
   
        ribbonCommand = new ActionRibbonCommand(NewHorizontalControlDimension_Executed, NewHorizontalControlDimension_CanExecute);
        ActionRibbonCommandInitializer.InitAsNewHorizontalControlDimensioningCommand(ribbonCommand);
        yield return ribbonCommand;

        ribbonCommand = new ActionRibbonCommand(NewVerticalControlDimension_Executed, NewVerticalControlDimension_CanExecute);
        ActionRibbonCommandInitializer.InitAsNewVerticalControlDimensioningCommand(ribbonCommand);
        yield return ribbonCommand;
    }

    /// <summary>
    /// The NLS list for base shape elements follows the base order without the null before remove
    /// join and ends without a properties command: six items, with one null at index 2.
    /// </summary>
    protected override IEnumerable<ActionRibbonCommand> CreateActionCommands_NLS()
    {
        ActionRibbonCommand ribbonCommand;

        ribbonCommand = new ActionRibbonCommand(NewHorizontalControlDimension_NLS_Executed, NewHorizontalControlDimension_CanExecute);
        ActionRibbonCommandInitializer.InitAsNewHorizontalControlDimensioningCommand(ribbonCommand);
        yield return ribbonCommand;

        ribbonCommand = new ActionRibbonCommand(NewVerticalControlDimension_NLS_Executed, NewVerticalControlDimension_CanExecute);
        ActionRibbonCommandInitializer.InitAsNewVerticalControlDimensioningCommand(ribbonCommand);
        yield return ribbonCommand;

        yield return null;

        ribbonCommand = new ActionRibbonCommand(NewJoinPointsHorizontal_NLS_DrawingToolCommand_Executed);
        ActionRibbonCommandInitializer.InitAsJoinPointsHorizontalCommand(ribbonCommand);
        yield return ribbonCommand;

        ribbonCommand = new ActionRibbonCommand(NewJoinPointsVertical_NLS_DrawingToolCommand_Executed);
        ActionRibbonCommandInitializer.InitAsJoinPointsVerticalCommand(ribbonCommand);
        yield return ribbonCommand;

        // Remove join follows the join commands directly, in the same group, and is the last item
        // of the list.
        ribbonCommand = new ActionRibbonCommand(RemoveJoinOfPointsCommand_NLS_Executed, RemoveJoinOfPointsCommand_CanExecute);
        ActionRibbonCommandInitializer.InitAsRemoveJoinOfPointsDrawingToolCommand(ribbonCommand);
        yield return ribbonCommand;
    }

    #endregion ActionCommands
}
