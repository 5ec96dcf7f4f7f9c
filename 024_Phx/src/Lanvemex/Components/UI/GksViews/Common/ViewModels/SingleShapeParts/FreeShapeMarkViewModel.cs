/*
 * Builds the two ribbon command lists for a free shape mark, one for the GKS view and one for the
 * NLS view, and handles the symmetry commands it owns. Each list is a lazy iterator. It pairs
 * handlers, most of them inherited from ShapeMarkViewModelBase, with an
 * ActionRibbonCommandInitializer call that sets up each command, and it yields null entries
 * between groups. The two lists share most can-execute predicates but differ in their execute
 * handlers and in which commands appear. The symmetry handlers go through ViewModelCommandHelper
 * with the view's DrawingToolsController and the grading point taken from the base class.
 */
using Phx.Components.Business;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using System.Collections.Generic;


namespace Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts
{
    public sealed class FreeShapeMarkViewModel : ShapeMarkViewModelBase
    {
        /// <summary>
        /// Hands both view models straight to the base constructor and does no further setup; the
        /// class keeps no state of its own.
        /// </summary>
        public FreeShapeMarkViewModel(GksSingleShapeViewModel gksSingleShapeViewModel, ITableItemShapeMarkViewModel tableItemShapeMarkViewModel)
              : base(gksSingleShapeViewModel, tableItemShapeMarkViewModel)
        {  }
        /// <summary>
        /// GKS command set in ribbon order: dimensioning, control dimensioning, symmetry and point
        /// joins, Y reference, eraser, then property commands. Because this is an iterator, each
        /// enumeration runs the body again and builds new objects for every command created here.
        /// </summary>
        protected override IEnumerable<ActionRibbonCommand> CreateActionCommands_GKS()
        {
            // Each command gets its handlers first and is then passed to its initializer before
            // being yielded, so it reaches the caller already set up.
            var cmd = new ActionRibbonCommand(NewHorizontalDimension_Executed, NewtHorizontalDimension_CanExecute);
            ActionRibbonCommandInitializer.InitAsNewHorizontalDimensioningCommand(cmd);
            yield return cmd;

            cmd = new ActionRibbonCommand(NewVerticalDimension_Executed, NewVerticalDimension_CanExecute);
            ActionRibbonCommandInitializer.InitAsNewVerticalDimensioningCommand(cmd);
            yield return cmd;

            yield return null; //--> Separator

            cmd = new ActionRibbonCommand(NewHorizontalControlDimension_Executed, NewHorizontalControlDimension_CanExecute);
            ActionRibbonCommandInitializer.InitAsNewHorizontalControlDimensioningCommand(cmd);
            yield return cmd;

            cmd = new ActionRibbonCommand(NewVerticalControlDimension_Executed, NewVerticalControlDimension_CanExecute);
            ActionRibbonCommandInitializer.InitAsNewVerticalControlDimensioningCommand(cmd);
            yield return cmd;

            yield return null; //--> Separator

            cmd = new ActionRibbonCommand(MakeSymmetricalCommand_Executed, MakeSymmetricalCommand_CanExecute);
            ActionRibbonCommandInitializer.InitAsMakeSymmetricalCommand(cmd);
            yield return cmd;

            cmd = new ActionRibbonCommand(RemoveSymmetryCommand_Executed, RemoveSymmetryCommand_CanExecute);
            ActionRibbonCommandInitializer.InitAsRemoveSymmetryCommand(cmd);
            yield return cmd;

            cmd = new ActionRibbonCommand(RemoveJoinOfPointsCommand_Executed, RemoveJoinOfPointsCommand_CanExecute);
            ActionRibbonCommandInitializer.InitAsRemoveJoinOfPointsDrawingToolCommand(cmd);
            yield return cmd;

            yield return null; //--> Separator

            // Y reference, eraser and copy properties are built with only an execute handler and
            // no can-execute predicate.
            cmd = new ActionRibbonCommand(SetAsYReference_Executed);
            ActionRibbonCommandInitializer.InitAsShapeMarkSetAsYReference(cmd);
            yield return cmd;

            yield return null; //--> Separator

            // The GKS list wires DeleteCommand_GKS_Executed to the eraser setup, while the NLS
            // list uses DeleteCommand_Executed with the same setup.
            cmd = new ActionRibbonCommand(DeleteCommand_GKS_Executed);
            ActionRibbonCommandInitializer.InitAsEraserCommand(cmd);
            yield return cmd;

            yield return null; //--> Separator

            cmd = new ActionRibbonCommand(CopyPropertiesDrawingToolCommand_Executed);
            ActionRibbonCommandInitializer.InitAsCopyPropertiesCommand(cmd);
            yield return cmd;

            // The properties command is read from the inherited property rather than constructed
            // here, so no initializer is called for it.
            cmd = ShowShapeMarkPropertiesCommand;
            yield return cmd;
        }

        /// <summary>
        /// NLS command set: control dimensioning with _NLS_ handlers but the same can-execute
        /// predicates as GKS, then point joins, symmetry and join removal, eraser, copy properties
        /// and properties. It has no plain dimensioning, make-symmetrical or Y reference entries,
        /// and it puts a separator before the properties command, which the GKS list does not.
        /// </summary>
        protected override IEnumerable<ActionRibbonCommand> CreateActionCommands_NLS()
        {
            var cmd = new ActionRibbonCommand(NewHorizontalControlDimension_NLS_Executed, NewHorizontalControlDimension_CanExecute);
            ActionRibbonCommandInitializer.InitAsNewHorizontalControlDimensioningCommand(cmd);
            yield return cmd;

            cmd = new ActionRibbonCommand(NewVerticalControlDimension_NLS_Executed, NewVerticalControlDimension_CanExecute);
            ActionRibbonCommandInitializer.InitAsNewVerticalControlDimensioningCommand(cmd);
            yield return cmd;

            yield return null; //--> Separator

            cmd = new ActionRibbonCommand(NewJoinPointsHorizontal_NLS_DrawingToolCommand_Executed);
            ActionRibbonCommandInitializer.InitAsJoinPointsHorizontalCommand(cmd);
            yield return cmd;

            cmd = new ActionRibbonCommand(NewJoinPointsVertical_NLS_DrawingToolCommand_Executed);
            ActionRibbonCommandInitializer.InitAsJoinPointsVerticalCommand(cmd);
            yield return cmd;

            // Null marks a group break here, as at the other separators.
            yield return null;

            // Symmetry removal and copy properties use the same execute handlers in both lists.
            cmd = new ActionRibbonCommand(RemoveSymmetryCommand_Executed, RemoveSymmetryCommand_CanExecute);
            ActionRibbonCommandInitializer.InitAsRemoveSymmetryCommand(cmd);
            yield return cmd;

            cmd = new ActionRibbonCommand(RemoveJoinOfPointsCommand_NLS_Executed, RemoveJoinOfPointsCommand_CanExecute);
            ActionRibbonCommandInitializer.InitAsRemoveJoinOfPointsDrawingToolCommand(cmd);
            yield return cmd;

            yield return null; //--> Separator

            cmd = new ActionRibbonCommand(DeleteCommand_Executed);
            ActionRibbonCommandInitializer.InitAsEraserCommand(cmd);
            yield return cmd;

            yield return null; //--> Separator

            cmd = new ActionRibbonCommand(CopyPropertiesDrawingToolCommand_Executed);
            ActionRibbonCommandInitializer.InitAsCopyPropertiesCommand(cmd);
            yield return cmd;

            yield return null; //--> Separator

            cmd = ShowShapeMarkPropertiesCommand;
            yield return cmd;
        }
        #region --- MakeSymmetricalCommand ------------------------------------------------------
        /// <summary>
        /// Enabled only when a shaping business is present and its grading point business says the
        /// point can be mirrored. A null ShapingBusiness makes the expression evaluate to false
        /// instead of throwing.
        /// </summary>
        bool MakeSymmetricalCommand_CanExecute(object obj) => GksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness?.GradingPointBusiness.CanBeMirrored(TableItemGradingPointViewModel) ?? false;

        void MakeSymmetricalCommand_Executed() 
        {
            // Passes the table grading point, whereas the two-point variant passes this view model
            // itself.
            ViewModelCommandHelper.MakeSymmetricalCommandHandler(GksSingleShapeViewModel.GksViewViewModelBase.DrawingToolsController, TableItemGradingPointViewModel);
        }
        #endregion

        #region --- MakeTwoPointsSymmetricalCommand ------------------------------------------------------

        /// <summary>
        /// Enabled only while the grading point is not already mirrored on the vertical origin
        /// axis; the argument is ignored.
        /// </summary>
        bool MakeTwoPointsSymmetricalCommand_CanExecute(object obj) => !TableItemGradingPointViewModel.IsMirroredOnVerticalOriginAxis;

        void MakeTwoPointsSymmetricalCommand_Executed() 
        {
            ViewModelCommandHelper.MakeTwoPointSymmetricalCommandHandler(GksSingleShapeViewModel.GksViewViewModelBase.DrawingToolsController, this);
        }


        #endregion
    }
}
