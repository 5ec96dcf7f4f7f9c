using ActiproSoftware.Windows.Controls.Ribbon.Input;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.GksViews.Common.DrawingTools;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.Topology;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using Phx.Components.UI.IGksViews.DrawingTools;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Extensions.UI;
using System.Linq;
using System.Windows;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts
{
    /// <summary>
    /// View model for one shape mark drawn on a single shape, wrapping its table item and offering
    /// the ribbon command handlers that derived marks wire up.
    /// </summary>
    public class ShapeMarkViewModelBase : GksGradingPointViewModel
    {
        #region Fields
        /// <summary>
        /// The _show shape mark properties command
        /// </summary>
        private ActionRibbonCommand showShapeMarkPropertiesCommand;
        #endregion

        #region Constructors
        /// <summary>Initializes a new instance of the <see cref="ShapeMarkViewModelBase"/> class.</summary>
        /// <param name="gksSingleShapeViewModel">The Gks single shape view model.</param>
        /// <param name="tableItemShapeMarkViewModel">The table item shape mark view model.</param>
        public ShapeMarkViewModelBase(GksSingleShapeViewModel gksSingleShapeViewModel,
            ITableItemShapeMarkViewModel tableItemShapeMarkViewModel)
            : base(gksSingleShapeViewModel, tableItemShapeMarkViewModel.TableItemGradingPointViewModel)
        {
            // Kept so Cleanup can detach the same ItemChanged and thumbnail handlers that
            // AttachEvents adds.
            TableItemShapeMarkViewModel = tableItemShapeMarkViewModel;

            ZIndex = tableItemShapeMarkViewModel.ZIndex;
            // The stored position follows the view's unit at construction time: stitches when the
            // view is in stitch units, otherwise centimetres. A later unit switch is not reflected
            // here.
            AbsolutePositionInCmOrStitches = GksSingleShapeViewModel.GksViewViewModelBase.IsViewInStitchUnit ? tableItemShapeMarkViewModel.AbsolutePositionInStitches.ToPoint() : tableItemShapeMarkViewModel.AbsolutePositionInCm;

            // Runs after ZIndex and position are set, and before AttachEvents, so no change
            // notification arrives while the point is half initialised.
            GradingPointHelper.InitGradingPoint(this, tableItemShapeMarkViewModel.TableItemGradingPointViewModel);
            AttachEvents();
        }
        #endregion

        #region Properties
        /// <summary>Gets the table item shape mark view model.</summary>
        public ITableItemShapeMarkViewModel TableItemShapeMarkViewModel { get; set; }

        /// <summary>Gets the show shape mark properties command.</summary>
        /// <value>The show shape mark properties command.</value>
        internal ActionRibbonCommand ShowShapeMarkPropertiesCommand
        {
            get
            {
                // Created once on first access and reused, so every ribbon binding shares one
                // command instance.
                return showShapeMarkPropertiesCommand ??= new ActionRibbonCommand(OnShowShapeMarkPropertiesCommandExecute,
                   OnShowShapeMarkPropertiesCommandCanExecute, true)
                {
                    LabelTranslationKey = "SingleShapeBox_Properties",
                    ScreenTipDescriptionTranslationKey = "ShowShapeMarkPropertiesTooltip",
                    ScreenTipHeaderTranslationKey = "ShowShapeMarkPropertiesTooltipHeader",
                    ImageSourceSmallKey = "MarkingPointProperties16",
                    ImageSourceLargeKey = "MarkingPointProperties32"
                };
            }
        }

        /// <summary>Gets the table item shape mark key.</summary>
        internal Key16 TableItemShapeMarkKey => TableItemShapeMarkViewModel.Key;

        /// <summary>Gets the tool window manager service.</summary>
        private IToolWindowManagerService ToolWindowManagerService => DependencyInjectionFactory.GetInstance<IApplicationService>().ToolWindowManagerService;
        #endregion

        #region Implementation of IDisposable

        /// <summary>
        /// Detaches the events and cleans up this instance.
        /// </summary>
        public override void Cleanup()
        {
            // Must mirror AttachEvents exactly; if the knitting action is no longer a pattern
            // element, the thumbnail handler stays attached to the old one.
            TableItemShapeMarkViewModel.ItemChanged -= OnShapeMarkItemViewModelChanged;
            if (TableItemShapeMarkViewModel.KnittingActionIdentifierViewModel.KnittingActionViewModel is IPatternElementViewModelBase patternElementViewModelBase)
            {
                patternElementViewModelBase.ThumbnailViewModel.Changed -= ThumbnailOnChanged;
            }
            // Base cleanup runs last, so the handlers are detached while the table item references
            // are still usable.
            base.Cleanup();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Handles the Executed event of the CopyPropertiesDrawingToolCommand control.
        /// </summary>
        protected void CopyPropertiesDrawingToolCommand_Executed()
        {
            ViewModelCommandHelper.SetCopyPropertiesCommandHandler(GksSingleShapeViewModel.GksViewViewModelBase.DrawingToolsController, this);
        }

        /// <summary>
        /// Handles the Executed event of the DeleteCommand_GKS control.
        /// </summary>
        protected void DeleteCommand_GKS_Executed()
        {
            // Both delete entries act on the whole selection of the shape, not on this mark alone.
            ViewModelCommandHelper.DeleteSelectedSingleShapePartsCommandHandler(GksSingleShapeViewModel);
        }

        /// <summary>
        /// Handles the Executed event of the DeleteCommand control.
        /// </summary>
        protected void DeleteCommand_Executed()
        {
            ViewModelCommandHelper.DeleteSelectedSingleShapePartsCommandHandler(GksSingleShapeViewModel);
        }
        /// <summary>
        /// Newhorizontals the control dimension can execute.
        /// </summary>
        protected bool NewHorizontalControlDimension_CanExecute(object obj)
        {
            return true;
        }

        /// <summary>
        ///Handles the Executed event of the NewHorizontalControlDimension control.
        /// </summary>
        protected void NewHorizontalControlDimension_Executed()
        {
            // Starts an interactive dimension tool anchored on this mark; see SetDrawingToolKind.
            SetDrawingToolKind(DrawingToolKind.NewHorizontalControlDimension_GKS);
        }

        /// <summary>
        ///Handles the Executed event of the NewHorizontalControlDimension_NLS control.
        /// </summary>
        protected void NewHorizontalControlDimension_NLS_Executed()
        {
            // NLS variants hand the choice to the helper instead of starting the tool directly.
            ViewModelCommandHelper.SetNewDimensionCommandHandler(GksSingleShapeViewModel.GksViewViewModelBase.DrawingToolsController, this, DrawingToolKind.NewHorizontalControlDimension_NLS);
        }

        /// <summary>
        /// Handles the Executed event of the NewHorizontalDimension control.
        /// </summary>
        protected void NewHorizontalDimension_Executed()
        {
            SetDrawingToolKind(DrawingToolKind.NewHorizontalDimension);
        }

        /// <summary>
        ///Handles the Executed event of the NewJoinPointsHorizontal_NLS_DrawingToolCommand control.
        /// </summary>
        protected void NewJoinPointsHorizontal_NLS_DrawingToolCommand_Executed()
        {
            ViewModelCommandHelper.SetNewJoinPoints_NLS(GksSingleShapeViewModel.GksViewViewModelBase.DrawingToolsController, this, DrawingToolKind.JoinPointsHorizontal_NLS);
        }


        /// <summary>
        ///Handles the Executed event of the NewJoinPointsVertical_NLS_DrawingToolCommand control.
        /// </summary>
        protected void NewJoinPointsVertical_NLS_DrawingToolCommand_Executed()
        {
            ViewModelCommandHelper.SetNewJoinPoints_NLS(GksSingleShapeViewModel.GksViewViewModelBase.DrawingToolsController, this, DrawingToolKind.JoinPointsVertical_NLS);
        }

        /// <summary>
        /// Newtls the horizontal dimension can execute.
        /// </summary>
        /// <param name="obj">The object.</param>
        protected bool NewtHorizontalDimension_CanExecute(object obj)
        {
            return true;
        }

        /// <summary>
        /// Newverticals the control dimension can execute.
        /// </summary>
        protected bool NewVerticalControlDimension_CanExecute(object obj)
        {
            return true;
        }

        /// <summary>
        /// Handles the Executed event of the NewVerticalControlDimension control.
        /// </summary>
        protected void NewVerticalControlDimension_Executed()
        {
            SetDrawingToolKind(DrawingToolKind.NewVerticalControlDimension_GKS);
        }

        /// <summary>
        ///Handles the Executed event of the NewVerticalControlDimension_NLS control.
        /// </summary>
        protected void NewVerticalControlDimension_NLS_Executed()
        {
            ViewModelCommandHelper.SetNewDimensionCommandHandler(GksSingleShapeViewModel.GksViewViewModelBase.DrawingToolsController, this, DrawingToolKind.NewVerticalControlDimension_NLS);
        }


        /// <summary>
        /// Newtls the vertical dimension can execute.
        /// </summary>
        /// <param name="obj">The object.</param>
        protected bool NewVerticalDimension_CanExecute(object obj)
        {
            return true;
        }

        /// <summary>
        /// Handles the Executed event of the NewVerticalDimension control.
        /// </summary>
        protected void NewVerticalDimension_Executed()
        {
            SetDrawingToolKind(DrawingToolKind.NewVerticalDimension);
        }

        /// <summary>
        /// Determines whether this instance [can execute show shape mark properties command] the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can execute show shape mark properties command] the specified parameter;
        ///   otherwise, <c>false</c>.
        /// </returns>
        protected bool OnShowShapeMarkPropertiesCommandCanExecute(object parameter)
        {
            // A plain call without a checkable parameter only asks whether the command can run,
            // which is always true.
            if (parameter is not ICheckableCommandParameter checkableCommandParameter) return true;
            // Reset first, so the check state is false unless an open properties window is found.
            checkableCommandParameter.IsChecked = false;
            var toolWindowViewModel = ToolWindowManagerService.ToolWindowShapeMarkPropertyViewModel;
            // A missing tool window counts as not open.
            checkableCommandParameter.IsChecked = toolWindowViewModel is { IsOpen: true };
            // Marks the parameter as handled so the ribbon button keeps the check state set here.
            checkableCommandParameter.Handled = true;
            return true;

        }

        /// <summary>
        /// Shows the shape mark properties tool window.
        /// </summary>
        protected void OnShowShapeMarkPropertiesCommandExecute()
        {
            var toolWindowViewModel = ToolWindowManagerService.ToolWindowShapeMarkPropertyViewModel;
            toolWindowViewModel.Show();
        }

        /// <summary>
        /// Handles the CanExecute event of the RemoveJoinOfPointsCommand control.
        /// </summary>
        protected bool RemoveJoinOfPointsCommand_CanExecute(object obj)
        {
            // Materialised once because the list is counted and then searched.
            var selectedGradingPoints = ViewModelCommandHelper.GetSelectedGradingPointsOfSingleShape(GksSingleShapeViewModel).ToList();

            // With zero or one selected point only this mark's own join matters; with several, one
            // joined point in the selection is enough to enable the command.
            return selectedGradingPoints.Count <= 1
                ? TableItemGradingPointViewModel.HasPositionDependency
                : selectedGradingPoints.Any(p => p.HasPositionDependency);
        }

        /// <summary>
        /// Handles the Executed event of the RemoveJoinOfPointsCommand control.
        /// </summary>
        protected void RemoveJoinOfPointsCommand_Executed()
        {
            ViewModelCommandHelper.RemoveJoinOfSelectedGradingPointsInSingleShape_GKS(GksSingleShapeViewModel);
        }

        /// <summary>
        /// Handles the Executed event of the RemoveJoinOfPointsCommand_NLS control.
        /// </summary>
        protected void RemoveJoinOfPointsCommand_NLS_Executed()
        {
            // Disposing the transaction unit at the end of the method groups every removal into
            // one transaction.
            using var transactionUnit = new TransactionUnit(TransactionId.GadingPointRemoverGetPositionDependency);
            GksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness.GradingPointBusiness.RemoveAllGradingPositionDependencies(TableItemGradingPointViewModel);
        }

        /// <summary>
        /// Removes the symmetry command can execute.
        /// </summary>
        /// <returns>true or false</returns>
        protected bool RemoveSymmetryCommand_CanExecute(object obj)
        {
            var selectedGradingPoints = ViewModelCommandHelper.GetSelectedGradingPointsOfSingleShape(GksSingleShapeViewModel).ToList();

            // Without a selection, this mark's own mirroring or axis dependency decides; otherwise
            // any selected point with one enables the command.
            return selectedGradingPoints.Any()
                 ? selectedGradingPoints.Any(gradingPoint => gradingPoint.HasMirroringDependency || gradingPoint.HasAxisDependency)
                 : HasMirroringDependency || HasAxisDependency;
        }

        /// <summary>
        /// Removes the symmetry command handler.
        /// </summary>
        protected void RemoveSymmetryCommand_Executed()
        {
            ViewModelCommandHelper.RemoveSymmetryOfSelectedGradingPointsInSingleShape(GksSingleShapeViewModel);
        }

        /// <summary>
        /// Sets as y reference executed.
        /// </summary>
        protected void SetAsYReference_Executed()
        {
            GradingPointHelper.SetVerticalReferencePosition(TableItemGradingPointViewModel);
        }
        #endregion
        #region Private methods

        /// <summary>
        /// Attaches the events.
        /// </summary>
        private void AttachEvents()
        {
            // Any change of the mark's table item may need a redraw; see
            // OnShapeMarkItemViewModelChanged.
            TableItemShapeMarkViewModel.ItemChanged += OnShapeMarkItemViewModelChanged;
            // The thumbnail event is only subscribed when the knitting action is a pattern
            // element.
            if (TableItemShapeMarkViewModel.KnittingActionIdentifierViewModel.KnittingActionViewModel is IPatternElementViewModelBase patternElementViewModelBase)
            {
                patternElementViewModelBase.ThumbnailViewModel.Changed += ThumbnailOnChanged;
            }
        }

        private void ThumbnailOnChanged(object sender, System.EventArgs<ThumbnailProperties> eventArgs)
        {
            // Only a change of the mouse-over image affects how marks are drawn; other thumbnail
            // changes are ignored.
            if (eventArgs.Argument != ThumbnailProperties.ThumbnailImage) return;
            // Flags are OR-ed so requests from several events in one transaction add up until the
            // transaction ends.
            GksSingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.ShapeMarks;
        }

        /// <summary>
        /// Called when [shape mark item view model changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="System.EventArgs{TableItemRefShapeMarkProperties}"/> instance containing the event data.</param>
        private void OnShapeMarkItemViewModelChanged(object sender, System.EventArgs<TableItemRefShapeMarkProperties> eventArgs)
        {

            // Ignores senders that are not shape mark table items.
            if (sender is not ITableItemShapeMarkViewModel) return;
            switch (eventArgs.Argument)
            {
                // A new key or reference can move the mark, so dimensions and knitting range
                // placement are refreshed as well as the marks.
                // case TableItemRefShapeMarkProperties.ShapeMarkKey: (other version: TableItemRefShapeMarkProperties holds no Reference, ShapeMarkKey)
                // case TableItemRefShapeMarkProperties.Reference:
                    // GksSingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.ShapeMarks;
                    // GksSingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.ControlDimensions;
                    // GksSingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.GradingDimensions;
                    // GksSingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.KnittingRangePlacement;
                    // break;
                // // Knitting interval and limit changes alter only how the mark is drawn.
                // case TableItemRefShapeMarkProperties.KnittNeedlesInterval: (other version: TableItemRefShapeMarkProperties holds no KnittNeedlesInterval, KnittNeedlesMax, KnittNeedlesMin, KnittNeedlesThreshold, KnittRowsInterval, KnittRowsMax, KnittRowsMin, KnittRowsThreshold)
                // case TableItemRefShapeMarkProperties.KnittRowsInterval:
                // case TableItemRefShapeMarkProperties.KnittNeedlesMax:
                // case TableItemRefShapeMarkProperties.KnittNeedlesMin:
                // case TableItemRefShapeMarkProperties.KnittNeedlesThreshold:
                // case TableItemRefShapeMarkProperties.KnittRowsMax:
                // case TableItemRefShapeMarkProperties.KnittRowsMin:
                // case TableItemRefShapeMarkProperties.KnittRowsThreshold:
                    // GksSingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.ShapeMarks;
                    // break;
                // // A ZIndex change requests no redraw. Properties not listed here are ignored.
                case TableItemRefShapeMarkProperties.ZIndex:
                    break;
            }
        }

        /// <summary>
        /// Sets the new drawing tool kind.
        /// </summary>
        /// <param name="newDrawingToolKind">Kind of the new drawing tool.</param>
        private void SetDrawingToolKind(DrawingToolKind newDrawingToolKind)
        {
            var drawingToolsController = GksSingleShapeViewModel.GksViewViewModelBase.DrawingToolsController;
            // The active kind is set before the tool is created.
            drawingToolsController.CurrentActiveDrawingToolKind = newDrawingToolKind;
            // Only dimension tools are started at once; any other tool is left waiting for user
            // input.
            if (drawingToolsController.SetDrawingTool(newDrawingToolKind) is not NewDimensionDrawingToolBase drawingTool) return;
            // A single action: the tool ends after one dimension from this mark.
            drawingTool.IsMultiAction = false;
            drawingTool.StartAction(drawingToolsController.SingleShapeVisualHostMouseButtonActioned, this);
        }
        #endregion
    }
}
