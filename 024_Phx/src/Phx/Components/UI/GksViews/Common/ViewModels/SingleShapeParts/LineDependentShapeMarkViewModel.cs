/*
 * Represents a shape mark that sits on a shape line, as one part of a single shape view. Its
 * absolute position is computed once in the constructor, in stitches or centimetres according to
 * the view's unit. The computation starts from the line's position and, unless the mark is at the
 * end position, subtracts every stepping of the line. A subscription to the mark's ItemChanged
 * event flags ShapeMarks for update when the mark's position on the line changes, and Cleanup
 * removes that subscription.
 */
using System.Collections.Generic;
using System.Windows;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Extensions.UI;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts
{
    public sealed class LineDependentShapeMarkViewModel : ShapeMarkViewModelBase
    {
        #region Constructors
        public LineDependentShapeMarkViewModel(GksSingleShapeViewModel gksSingleShapeViewModel, ITableItemShapeMarkViewModel tableItemShapeMarkViewModel)
            : base(gksSingleShapeViewModel, tableItemShapeMarkViewModel)
        {
            TableItemShapeMarkViewModel = tableItemShapeMarkViewModel;
            AttachEvents();

            // The position is fixed at construction in the view's unit at that moment. Later
            // changes reach this part only as the ShapeMarks update flag raised by the ItemChanged
            // handler.
            AbsolutePositionInCmOrStitches = gksSingleShapeViewModel.GksViewViewModelBase.IsViewInStitchUnit ? CalcAbsolutePositionInStitches(tableItemShapeMarkViewModel) : CalcAbsolutePositionInCm(tableItemShapeMarkViewModel);
        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// Reads the line through the mark each time it is called, so it always follows the mark's
        /// current line reference.
        /// </summary>
        public ITableItemShapeLineViewModel TableItemShapeLineViewModel => TableItemShapeMarkViewModel.TableItemShapeLineViewModel;
        #endregion Properties

        #region Methods
        /// <summary>
        /// Removes the single handler added in AttachEvents before the base cleanup runs.
        /// </summary>
        public override void Cleanup()
        {
            TableItemShapeMarkViewModel.ItemChanged -= TableItemShapeMarkViewModelOnItemChanged;
            base.Cleanup();
        }

        protected override IEnumerable<ActionRibbonCommand> CreateActionCommands_GKS()
        {
            var DeleteCommand = new ActionRibbonCommand(DeleteCommand_Executed);
            ActionRibbonCommandInitializer.InitAsEraserCommand(DeleteCommand);
            yield return DeleteCommand;
            // The sequence therefore holds a null between the two commands, so whatever consumes
            // it must accept null entries.
            yield return null; //Add certain space between commands

            // The properties command comes from the base and is reused as it is, not created anew
            // like the delete command.
            var comnamd = ShowShapeMarkPropertiesCommand;
            yield return comnamd;
        }

        protected override IEnumerable<ActionRibbonCommand> CreateActionCommands_NLS()
        {
            // In NLS views, delete goes through the generic handler for the selected single shape
            // parts. It skips the dedicated line-dependent delete and the explicit transaction
            // that the GKS command uses.
            var DeleteCommand = new ActionRibbonCommand(() => { ViewModelCommandHelper.DeleteSelectedSingleShapePartsCommandHandler(GksSingleShapeViewModel); });
            ActionRibbonCommandInitializer.InitAsEraserCommand(DeleteCommand);
            yield return DeleteCommand;
            yield return null; //Add certain space between commands

            var comnamd = ShowShapeMarkPropertiesCommand;
            yield return comnamd;
        }

        private void AttachEvents()
        {
            TableItemShapeMarkViewModel.ItemChanged += TableItemShapeMarkViewModelOnItemChanged;
        }

        /// <summary>
        /// The line's position is its end point, where a mark at the end sits. Otherwise each
        /// stepping is subtracted back to the line's start. Example: end (10, 20) with steppings
        /// (2, 3) and (1, 1) gives (7, 16).
        /// </summary>
        private static Point CalcAbsolutePositionInCm(ITableItemShapeMarkViewModel tableItemShapeMarkViewModel)
        {
            if(tableItemShapeMarkViewModel.PositionAtShapeLine == ShapeMarkLinePos.AtEndPosition)
            {
                return tableItemShapeMarkViewModel.TableItemShapeLineViewModel.AbsolutePositionInCm;
            }

            // The line position is a System.Windows.Point struct held in a local variable, so
            // subtracting from it below never changes the line's own stored position.
            var absolutePositionInCm = tableItemShapeMarkViewModel.TableItemShapeLineViewModel.AbsolutePositionInCm;
            var steppings = tableItemShapeMarkViewModel.TableItemShapeLineViewModel.DataItem.RasterizeInformation.SteppingsInCm;
            // Null steppings leave the position at the line's end.
            if(steppings != null)
            {
                foreach(var point in steppings)
                {
                    absolutePositionInCm.X -= point.X;
                    absolutePositionInCm.Y -= point.Y;
                }
            }

            return absolutePositionInCm;
        }

        /// <summary>
        /// Works like the centimetre version but on stitch coordinates. For example, an end point
        /// of (40, 60) with steppings (5, 10) and (5, 10) gives (30, 40).
        /// </summary>
        private static Point CalcAbsolutePositionInStitches(ITableItemShapeMarkViewModel tableItemShapeMarkViewModel)
        {
            if(tableItemShapeMarkViewModel.PositionAtShapeLine == ShapeMarkLinePos.AtEndPosition)
            {
                // The line's stitch position is converted with ToPoint so that both unit paths
                // return the same Point type.
                return tableItemShapeMarkViewModel.TableItemShapeLineViewModel.AbsolutePositionInStitches.ToPoint();
            }

            var absolutePositionInStitches = tableItemShapeMarkViewModel.TableItemShapeLineViewModel.AbsolutePositionInStitches.ToPoint();
            var steppings = tableItemShapeMarkViewModel.TableItemShapeLineViewModel.DataItem.RasterizeInformation.SteppingsInStitches;
            // As in the centimetre path, null steppings return the line's own position unchanged.
            if(steppings != null)
            {
                foreach(var point in steppings)
                {
                    absolutePositionInStitches.X -= point.X;
                    absolutePositionInStitches.Y -= point.Y;
                }
            }

            return absolutePositionInStitches;
        }

        private void DeleteCommand_Executed()
        {
            // The delete and the selection clear run inside one transaction under the
            // RemoveShapeMarkDependentLine id, with the selection cleared after the mark is
            // removed.
            TransactionManagerHelper.UseTransaction(TransactionId.RemoveShapeMarkDependentLine, () =>
            {
                // The business call takes an array, and here it is given only this mark.
                GksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness.ShapeMarkBusiness.DeleteLineDependentShapeMarks(new[]{ TableItemShapeMarkViewModel });
                DependencyInjectionFactory.GetInstance<IGlobalStatus>().SelectionService.PublishClearSelectionOfShapeObjects();
            });
        }

        private void TableItemShapeMarkViewModelOnItemChanged(object sender, System.EventArgs<TableItemRefShapeMarkProperties> eventArgs)
        {
            // Events from any sender that is not a shape mark table item are ignored.
            if(!(sender is ITableItemShapeMarkViewModel))
            {
                return;
            }

            // Only a change of PositionAtShapeLine sets the ShapeMarks flag. The stored position
            // is not recalculated here, even though it depends on that property.
            switch(eventArgs.Argument)
            {
                // case TableItemRefShapeMarkProperties.PositionInCm: (other version: TableItemRefShapeMarkProperties holds no PositionInCm)
                // case TableItemRefShapeMarkProperties.Position: (other version: TableItemRefShapeMarkProperties holds no Position)
                // case TableItemRefShapeMarkProperties.PositionInStitches: (other version: TableItemRefShapeMarkProperties holds no PositionInStitches)
                // case TableItemRefShapeMarkProperties.ShapeLineRef: (other version: TableItemRefShapeMarkProperties holds no ShapeLineRef)
                case TableItemRefShapeMarkProperties.PositionAtShapeLine:
                // case TableItemRefShapeMarkProperties.UpdateNecessary: (other version: TableItemRefShapeMarkProperties holds no UpdateNecessary)
                    GksSingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.ShapeMarks;
                    break;
            }
        }
        #endregion Methods
    }
}
