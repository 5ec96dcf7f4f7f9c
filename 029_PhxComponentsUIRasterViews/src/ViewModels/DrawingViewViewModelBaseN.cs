/*
 * Supplies the needle-area commands of the drawing view model: lazily created ribbon commands that
 * flip tooltip and distance-control options, can-execute checks, and handlers that insert,
 * duplicate or remove needle columns and KW needle pairs. Insert and duplicate handlers first
 * compare the resulting needle count with ValueRanges.Pattern_MaxNeedles (twice that for KW
 * pairs), report an overflow through SetErrorMessage, and otherwise pass this view model to
 * StateDataBusinessHelper for the change. Removal at the mouse position goes through a shared
 * deletion drawing: graspers are reset, the state is set, two graspers mark the columns, an echo
 * is calculated and then applied with IHitPointApply inside a TransactionUnit. The KW selection
 * handlers work in two passes: a selection with incomplete pairs is only extended and a message is
 * set, so a second call performs the action. All handlers share StateData, RasterImage,
 * ErrorMessage and the actioned mouse positions.
 */
using System.Linq;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.Business;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.Native.ValidationResults;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.RasterViews.Common;
using Phx.Components.UI.VmControls.Common.MouseOverStateData;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;
using Phx.Components.Native.Drawing;
using Phx.Translation;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.UI.RasterViews.ViewModels.Options;
using static Phx.Components.ViewModelFactory.ViewModel;
using Dalranix.Cps.ShapeShared;
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.Common;
using Phx.Components.UI.RasterViews.Main;
using Phx.Components.UI.BasicControls.Common.TransactionGroups;
using Phx.Components.UI.VmControls.Common.Shared;
using TransactionId = Phx.Components.Data.TransactionId;

namespace Phx.Components.UI.RasterViews.ViewModels
{
   /// <summary>
   /// The common base viewmodel for the drawing needle area of pd view.
   /// </summary>
   public abstract partial class DrawingViewViewModelBase : RasterViewViewModel, IMouseOverStateDataDataSource
   {

      #region Commands

      #region ShowTooltipControlDataKePreviewCommand

      /// <summary>
      /// Command to toggle the control data knitting element preview of the tooltip.
      /// </summary>
      public ActionRibbonCommand ShowTooltipControlDataKePreviewCommand
      {
         get
         {
            // Created on first access and kept in the field, so every binding gets the same
            // command instance; running it flips the control-data knitting element preview flag of
            // the tooltip options.
            return showTooltipControlDataKePreviewCommand ??
                   (showTooltipControlDataKePreviewCommand =
                      new ActionRibbonCommand(OnShowTooltipControlDataKePreviewExecute, OnShowTooltipControlDataKePreviewCanExecute, true)
                      {
                         LabelTranslationKey = "SymbolView_ContextMenu_NeedleAreaShowCdTooltipWithCaMaPreview"
                      });
         }
      }

      #endregion

      #region ShowTooltipNeedleDataKePreviewCommand

      /// <summary>
      /// Command to toggle the needle data knitting element preview of the tooltip.
      /// </summary>
      public ActionRibbonCommand ShowTooltipNeedleDataKePreviewCommand
      {
         get
         {
            // Same lazy caching as the control-data command, but it flips the needle-data knitting
            // element preview flag.
            return showTooltipNeedleDataKePreviewCommand ??
                   (showTooltipNeedleDataKePreviewCommand =
                      new ActionRibbonCommand(OnShowTooltipNeedleDataKePreviewExecute, OnShowTooltipNeedleDataKePreviewCanExecute, true)
                      {
                         LabelTranslationKey = "SymbolView_ContextMenu_NeedleAreaShowNdTooltipWithKePreview"
                      });
         }
      }

      #endregion

      #region ShowDrawingToolDistanceControlCommand

      /// <summary>
      /// Command to toggle the drawing tool distance information control.
      /// </summary>
      public ActionRibbonCommand ShowDrawingToolDistanceControlCommand
      {
         get
         {
            return showDrawingToolDistanceControlCommand ??
                   (showDrawingToolDistanceControlCommand =
                      new ActionRibbonCommand(() =>
                      {
                         // Flips the option flag on the raster view options; no can-execute
                         // delegate is given to this command.
                         RasterViewOptionsViewModelBase.VmfRasterViewBaseOptionsViewModel.ShowDrawingToolDistanceInformationControl = !RasterViewOptionsViewModelBase.VmfRasterViewBaseOptionsViewModel.ShowDrawingToolDistanceInformationControl;
                      })
                      {
                         LabelTranslationKey = "SymbolView_ContextMenu_NeedleAreaShowNdTooltipWithKePreview"
                      });
         }
      }

      #endregion

      #region Command Handler

      /// <summary>
      /// Determines whether the delete KW needle pair command can execute.
      /// </summary>
      private bool DeleteSelectedKwNeedlePairsCommandCanExecute(object o)
      {
         // The KW size check comes first, so no other condition matters while the state size
         // cannot be changed.
         if (!CanChangeStateSizeKw())
            return false;

         // Without state data there are no columns to inspect, so the command stays disabled.
         if (StateData == null)
            return false;

         var stateKind = StateData.StateKind;
         if (false /* stateKind == StateKind.KwRearBar (other version) */ || false /* stateKind == StateKind.KwSinkerBar (other version) */)
         {
            return false;
         }

         // Enabled only when at least one column is selected and the virtual
         // CanRemoveSelectedColumns hook, which is true by default, also agrees.
         return StateData.Columns.Where(d => d.IsColumnSelected).ToArray().Any() && CanRemoveSelectedColumns();
      }

      /// <summary>
      /// Determines whether the remove needle command can execute.
      /// 
      /// A derived class can do some further checking.
      /// </summary>
      /// <returns></returns>
      protected virtual bool CanRemoveColumnOfCurrentMousePosition()
      {
         // Accepts only 0 <= X < NrOfNeedles on the unvalidated position; with 8 needles, X = 8 or
         // X = -1 disables removal because the mouse is outside the needle columns.
         if (CurrentActionedMousePositionInStateRowColumIndex_NotValidated.X < 0 || CurrentActionedMousePositionInStateRowColumIndex_NotValidated.X >= StateData.NrOfNeedles )
            return false;

         return true;
      }

      /// <summary>
      /// Determines whether the remove selected needle commands can execute.
      /// 
      /// A derived class can do some further checkings.
      /// </summary>
      protected virtual bool CanRemoveSelectedColumns()
      {
         // Base rule puts no restriction on removing selected columns; derived view models
         // override this to add their own checks.
         return true;
      }

      private void DuplicateNeedleCommandExecute()
      {
         var isYji = StateData is ISinglePatternStateDataBase singlePattern && false /* singlePattern.SinglePattern.KnittingTechnology == KnittingTechnology.YJI (other version) */;
         // The limit for a single needle insertion is the pattern's maximum needle count.
         var needleMaxCount = ValueRanges.Pattern_MaxNeedles;
         if (isYji)
         {
            needleMaxCount *= 2;
         }

         // Adding one needle must not pass the limit: with the pattern already at the maximum,
         // count + 1 exceeds it and the error is shown instead of changing the state.
         if (StateData.NrOfNeedles + 1 > needleMaxCount)
         {
            SetErrorMessage(HitPointApplyResult.InsertNeedle_Pattern_MaxNeedles);
            return;
         }

         // The actual duplication is done by the helper, which reads the current state and mouse
         // position from this view model.
         StateDataBusinessHelper.DuplicateNeedle(this);
      }

      private void DuplicateKwNeedlePairCommandExecute()
      {
         // A KW pair adds two needles and is checked against twice the pattern maximum; with a
         // limit of 2M and 2M - 1 needles, 2M - 1 + 2 > 2M, so the pair is refused even though one
         // needle would still fit.
         if (StateData.NrOfNeedles + 2 > ValueRanges.Pattern_MaxNeedles * 2)
         {
            SetErrorMessage(HitPointApplyResult.InsertNeedle_Pattern_MaxNeedles);
            return;
         }

         StateDataBusinessHelper.DuplicateKwNeedlePair(this);
      }

      private void DuplicateNeedleSelectionCommandExecute()
      {
         var isYji = StateData is ISinglePatternStateDataBase singlePattern && false /* singlePattern.SinglePattern.KnittingTechnology == KnittingTechnology.YJI (other version) */;
         var needleMaxCount = ValueRanges.Pattern_MaxNeedles;
         if (isYji)
         {
            needleMaxCount *= 2;
         }

         // Each selected column is duplicated, so the number of selected columns is the number of
         // needles added.
         var selectedColumns = StateData.Columns.Where(column => column.IsColumnSelected).ToArray();
         // With 10 selected columns and room for only 5 more needles the whole duplication is
         // refused; no partial duplication happens.
         if (StateData.NrOfNeedles + selectedColumns.Length > needleMaxCount)
         {
            SetErrorMessage(HitPointApplyResult.InsertNeedle_Pattern_MaxNeedles);
            return;
         }

         StateDataBusinessHelper.DuplicateNeedleSelection(this);
      }

      private void DuplicateKwNeedlePairSelectionCommandExecute()
      {
         // The selection count here is checked against twice the pattern maximum, matching the KW
         // pair limit.
         var selectedColumns = StateData.Columns.Where(column => column.IsColumnSelected).ToArray();
         if (StateData.NrOfNeedles + selectedColumns.Length > ValueRanges.Pattern_MaxNeedles * 2)
         {
            SetErrorMessage(HitPointApplyResult.InsertNeedle_Pattern_MaxNeedles);
            return;
         }

         // Clearing before the pair check keeps an old message from staying visible when the
         // duplication then succeeds.
         ClearErrorMessage();

         // Checking if selection contains two components of a KW needle pair.
         if (StateDataBusinessHelper.CheckSelectionForCompleteKwNeedlePairs(this))
         {
            // Once every selected column has its KW partner selected, the plain selection
            // duplication is used, which then copies whole pairs.
            StateDataBusinessHelper.DuplicateNeedleSelection(this);
         }
         // Try extending selection.
         else
         {
            // The selection is only extended here, nothing is duplicated; the message tells the
            // user, and invoking the command again finds complete pairs and duplicates them.
            if (StateDataBusinessHelper.ExtendColumnSelectionsForKwNeedlePairs(this))
            {
               ErrorMessage = Translation["SymbolView_ContextMenu_NeedleBarDuplicateSelectionKwNeedlePair_ErrorMessage_SelectionWasExtended"].ToString();
            }
            else
            {
               // The selection could not be completed to KW pairs, so the state stays unchanged
               // and only the message is set.
               ErrorMessage = Translation["SymbolView_ContextMenu_NeedleBarDuplicateSelectionKwNeedlePair_ErrorMessage_CannotExtendSelection"].ToString();
            }
         }
      }

      private void InsertEmptyNeedleToCommandExecute(bool toLeft)
      {
         var isYji = StateData is ISinglePatternStateDataBase singlePattern && false /* singlePattern.SinglePattern.KnittingTechnology == KnittingTechnology.YJI (other version) */;
         var needleMaxCount = ValueRanges.Pattern_MaxNeedles;
         if (isYji)
         {
            needleMaxCount *= 2;
         }

         // Same one-needle limit check as for duplication; toLeft only decides on which side the
         // helper places the empty needle.
         if (StateData.NrOfNeedles + 1 > needleMaxCount)
         {
            SetErrorMessage(HitPointApplyResult.InsertNeedle_Pattern_MaxNeedles);
            return;
         }

         StateDataBusinessHelper.InsertEmptyNeedleTo(this, toLeft);
      }

      private void InsertEmptyKwNeedlePairToCommandExecute(bool toLeft)
      {
         // An empty KW pair adds two needles and must fit under twice the pattern maximum.
         if (StateData.NrOfNeedles + 2 > ValueRanges.Pattern_MaxNeedles * 2)
         {
            SetErrorMessage(HitPointApplyResult.InsertNeedle_Pattern_MaxNeedles);
            return;
         }

         StateDataBusinessHelper.InsertEmptyKwNeedlePairTo(this, toLeft);
      }

      private void NeedleRemoveCommandExecute()
      {
         // Without a raster image there is nothing to draw on, so the command silently does
         // nothing.
         if (RasterImage == null)
            return;

         // Goes through the virtual method so derived view models can change how the column under
         // the mouse is removed.
         RemoveColumnOfCurrentActionedMousePosition();
      }

      private void DeleteKwNeedlePairCommandExecute()
      {
         if (RasterImage == null)
            return;

         RemoveKwNeedlePairOfCurrentActionedMousePosition();
      }

      private void SelectedNeedlesRemoveCommandExecute()
      {
         if (RasterImage == null)
            return;

         // The selection is removed as cells rather than as whole rows or columns.
         RemoveSelectionRangeKind removeSelectionRangeKind = RemoveSelectionRangeKind.Cells;
         // Whether racking is shown decides whether the removal takes racking into account.
         var isWithRackingShown = GetShowRacking();
         var rows = StateData.Rows;
         // RemoveSelectedContent runs in its own transaction of this view's transaction group and
         // returns false when it refuses the removal; that case is reported with the
         // racking-region message.
         if (!DependencyInjectionFactory.GetInstance<IStateSelection>().RemoveSelectedContent(rows,
            withTransactionHandling: true,
            transactionGroupId: TransactionGroupId,
            considerRacking: isWithRackingShown,
            rangeKind: removeSelectionRangeKind))
         {
            ErrorMessage = TranslationManager.Translation["SymbolView_ErrorPopupMessage_TextRemovingNeedlesInRackingRegion"].ToString();
            return;
         }

         // A successful removal clears any earlier error message.
         ClearErrorMessage();
      }

      private void DeleteSelectedKwNeedlePairsCommandExecute()
      {
         if (RasterImage == null)
            return;

         var removeSelectionRangeKind = RemoveSelectionRangeKind.Cells;
         // Deletion only happens when the selection already holds complete KW pairs; otherwise the
         // selection is extended first.
         if (StateDataBusinessHelper.CheckSelectionForCompleteKwNeedlePairs(this))
         {
            var rows = StateData.Rows;
            // Racking is not considered here, unlike the plain selected-needle removal, and the
            // return value is not checked.
            DependencyInjectionFactory.GetInstance<IStateSelection>().RemoveSelectedContent(rows,
               withTransactionHandling: true,
               transactionGroupId: TransactionGroupId,
               considerRacking: false,
               rangeKind: removeSelectionRangeKind);
            // After a deletion, the hint left by an earlier extension pass is no longer relevant
            // and is cleared; any other message stays.
            if (ErrorMessage.Equals(Translation["RasterView_ContextMenu_NeedleBarDeleteSelectionKwNeedlePair_ErrorMessage_SelectionWasExtended"].ToString()))
            {
               ClearErrorMessage();
            }
         }
         else
         {
            // As with duplication, this pass only extends the selection and sets a message; the
            // next call deletes the now complete pairs.
            if (StateDataBusinessHelper.ExtendColumnSelectionsForKwNeedlePairs(this))
            {
               ErrorMessage = Translation["RasterView_ContextMenu_NeedleBarDeleteSelectionKwNeedlePair_ErrorMessage_SelectionWasExtended"].ToString();
            }
            else
            {
               ErrorMessage = Translation["RasterView_ContextMenu_NeedleBarDeleteSelectionKwNeedlePair_ErrorMessage_CannotExtendSelection"].ToString();
            }
         }
      }



      /// <summary>
      /// Remove column of current actioned mouse position.
      /// </summary>
      protected virtual void RemoveColumnOfCurrentActionedMousePosition()
      {
         // Reading RasterImage once keeps the null check and the later HorizontalStateOffset reads
         // on the same instance.
         var rasterImage = RasterImage;
         if (rasterImage == null)
            return;

         // The column lookup uses the unvalidated X, so a mouse position outside the columns finds
         // no column and nothing is removed.
         if (StateData.GetColumnByIndex(CurrentActionedMousePositionInStateRowColumIndex_NotValidated.X) != null)
         {
            // The echo business object is disposed when the using block ends, after the drawing
            // has been used.
            using (var rasterImageEchoBusiness = DependencyInjectionFactory.GetInstance<IRasterImageEchoBusinessNdArea>())
            {
               // The deletion drawing is shared through the business repository, so its graspers
               // are reset before use to drop points left from an earlier operation.
               var pdDrawing = Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaDeleteNeedlesViewModel.Drawing;
               pdDrawing.ResetAllGraspers();
               pdDrawing.SetCurrentActiveStateOrFilter(StateData);
               // The grasp points are given in state columns, so the drawing itself gets no
               // horizontal offset; the raster image offset is passed to the echo calculation
               // instead.
               pdDrawing.HorizontalStateOffset = 0;
               var graspPoint = new Position<int>(CurrentActionedMousePositionInStateRowColumIndex_Validated.X, 0);
               // Both graspers sit on the same column, so the drawing spans exactly the one column
               // under the mouse.
               pdDrawing.AddGrasper(ref graspPoint);
               pdDrawing.AddGrasper(ref graspPoint);
               rasterImageEchoBusiness.Drawing = pdDrawing;
               // The echo describes what the drawing would change in the raster image; a null
               // proxy means no change, so nothing is applied.
               using (
                  var rasterImageEchoProxy = rasterImageEchoBusiness.CalculateEchoForRasterImage(insertExtensionMode: InsertExtensionMode.Auto, insertMode: GlobalStatus.DrawingAttributeInsertMode,
                     horizontalStateOffset: rasterImage.HorizontalStateOffset)
                  )
               {
                  if (rasterImageEchoProxy != null)
                  {
                     var isWithRackingShown = VmfRasterViewOptionsBaseViewModel.ShowRacking;
                     var isDrawingWithSelectionModeActive = DependencyInjectionFactory.GetInstance<IGlobalStatus>().IsDrawingWithSelectionModeActive;
                     HitPointApplyResult result;

                     // Applying inside a TransactionUnit records the hit-point change as one
                     // transaction in this view's transaction group.
                     using (new TransactionUnit(TransactionId.RasterImageHitPointChanged, true, TransactionGroupId))
                     {
                        result = DependencyInjectionFactory.GetInstance<IHitPointApply>().Apply(rasterImageEchoProxy, InsertExtensionMode.Auto, rasterImage.HorizontalStateOffset, isWithRackingShown,null,  isDrawingWithSelectionModeActive);
                     }

                     // Anything other than Sucessfull is shown as an error message; the state
                     // change depends on what Apply did.
                     if (result != HitPointApplyResult.Sucessfull)
                     {
                        SetErrorMessage(result);
                     }
                  }
               }
               // Resetting again leaves the shared drawing without graspers for the next user.
               pdDrawing.ResetAllGraspers();
            }
         }
      }

      /// <summary>
      /// Remove a KW needle pair of current actioned mouse position.
      /// </summary>
      protected virtual void RemoveKwNeedlePairOfCurrentActionedMousePosition()
      {
         var rasterImage = RasterImage;
         if (rasterImage == null)
            return;

         // The validated X becomes the grasper position, while the unvalidated X is used to find
         // the column data.
         var mousePositionX = CurrentActionedMousePositionInStateRowColumIndex_Validated.X;
         var mousePositionXForNotValidated = CurrentActionedMousePositionInStateRowColumIndex_NotValidated.X;

         if (StateData is IDesignStateData { DesignFilterState: not null } stateData)
         {
            switch (stateData.DesignFilterState.DesignFilterStateKind /* & ~(the marker-display flags | Kw00NeedleCrash): other version, never set here */)
            {
               // case DesignFilterStateKind.Kw45NeedleCrash: (other version)
                  // // In this filter a shown column maps to the odd state column. For example,
                  // // column 3 becomes 7.
                  // mousePositionX = mousePositionX * 2 + 1;
                  // mousePositionXForNotValidated =  mousePositionXForNotValidated * 2 + 1;
                  // break;
               // case DesignFilterStateKind.KwI3NeedleCrash: (other version)
                  // // In this filter a shown column maps to the even state column. For example,
                  // // column 3 becomes 6.
                  // mousePositionX = mousePositionX * 2;
                  // mousePositionXForNotValidated = mousePositionXForNotValidated * 2;
                  // break;
            }
         } 

         // A missing column, for example with the mouse right of the last needle, ends the removal
         // before the shared drawing is touched.
         var columnData = StateData.GetColumnByIndex(mousePositionXForNotValidated);
         if (columnData == null)
         {
            return;
         }

         var pdRasterImageEchoBusiness = DependencyInjectionFactory.GetInstance<IRasterImageEchoBusinessNdArea>();
         var pdDrawing = Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaDeleteNeedlesViewModel.Drawing;
         // The shared drawing is reset first so graspers from an earlier operation do not become
         // part of this deletion.
         pdDrawing.ResetAllGraspers();
         pdDrawing.SetCurrentActiveStateOrFilter(StateData);
         var firstGrasperPoint = new Position<int>(mousePositionX, 0);
         var secondGrasperPoint = Position<int>.Empty;

         // The first grasper always marks the column under the mouse; the second one decides
         // whether one or two columns are removed.
         pdDrawing.AddGrasper(ref firstGrasperPoint);

         // Default delete KW needle pair: Choosing a partner which could be deleted this way...
         var controlDataColumnKwLayer = columnData.GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer);

         // ...XOR or needle not to be deleted.
         if (controlDataColumnKwLayer.KnittingLayer == null || false /* controlDataColumnKwLayer.KnittingLayer == KwLayer.XOR (other version) */)
         {
            // A column without a knitting layer has no partner, so both graspers sit on it and
            // only this column is removed.
            secondGrasperPoint = firstGrasperPoint;
         }
         // ...or its partner on the right.
         else if (false /* controlDataColumnKwLayer.KnittingLayer == KwLayer.Right (other version) */)
         {
            if (StateData.GetColumnByIndex(firstGrasperPoint.X + 1) == null || StateData.NrOfNeedles == 2)
            {
               return;
            }
            secondGrasperPoint = new Position<int>(firstGrasperPoint.X + 1, firstGrasperPoint.Y);
         }
         // ...or its partner on the left.
         else if (false /* controlDataColumnKwLayer.KnittingLayer == KwLayer.Left (other version) */)
         {
            if (StateData.GetColumnByIndex(firstGrasperPoint.X - 1) == null || StateData.NrOfNeedles == 2)
            {
               return;
            }
            secondGrasperPoint = new Position<int>(firstGrasperPoint.X - 1, firstGrasperPoint.Y);
         }

         pdDrawing.AddGrasper(ref secondGrasperPoint);
         // The echo is calculated from this drawing with the current insert mode and the raster
         // image's horizontal offset.
         pdRasterImageEchoBusiness.Drawing = pdDrawing;
         using (
            var rasterImageEchoProxy = pdRasterImageEchoBusiness.CalculateEchoForRasterImage(insertExtensionMode: InsertExtensionMode.Auto, insertMode: GlobalStatus.DrawingAttributeInsertMode,
               horizontalStateOffset: rasterImage.HorizontalStateOffset)
            )
         {
            if (rasterImageEchoProxy != null)
            {
               var isWithRackingShown = VmfRasterViewOptionsBaseViewModel.ShowRacking;
               var isDrawingWithSelectionModeActive = DependencyInjectionFactory.GetInstance<IGlobalStatus>().IsDrawingWithSelectionModeActive;
               HitPointApplyResult result;

               // The change is recorded as one transaction in this view's transaction group, as
               // for the single column removal.
               using (new TransactionUnit(TransactionId.RasterImageHitPointChanged, true, TransactionGroupId))
               {
                  result = DependencyInjectionFactory.GetInstance<IHitPointApply>().Apply(rasterImageEchoProxy, InsertExtensionMode.Auto,  rasterImage.HorizontalStateOffset, isWithRackingShown,null, isDrawingWithSelectionModeActive);
               }

               // A failed apply is reported through the shared error message mechanism.
               if (result != HitPointApplyResult.Sucessfull)
               {
                  SetErrorMessage(result);
               }
            }
         }
         // The shared deletion drawing is left without graspers after the operation.
         pdDrawing.ResetAllGraspers();
      }


      protected void OnShowTooltipControlDataKePreviewExecute()
      {
         // Flips the tooltip's control-data knitting element preview flag in the general tooltip
         // options.
         RasterViewOptionsViewModelBase.GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.IsControlDataKnittingElementPreviewActive
            = !RasterViewOptionsViewModelBase.GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.IsControlDataKnittingElementPreviewActive;
      }

      protected void OnShowTooltipNeedleDataKePreviewExecute()
      {
         // Flips the tooltip's needle-data knitting element preview flag in the general tooltip
         // options.
         RasterViewOptionsViewModelBase.GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.IsKnittingElementPreviewActive
            = !RasterViewOptionsViewModelBase.GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.IsKnittingElementPreviewActive;
      }

      #endregion

      #endregion

   }
}
