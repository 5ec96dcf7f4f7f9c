/*
 * Applies the replacement side of a search-and-replace to a needle raster at the positions of
 * search hits. A caller first runs InitDrawingAttributes or InitDrawingAttributesForExchange to
 * store the pattern element attribute and the insert mode. It then calls ReplaceNeedleData or one
 * of the two exchange-step methods with a row-indexed bit grid of hits. Each of those picks a
 * drawing origin (grasper) and, in some modes, a list of element positions, and hands them to
 * CallHitPointApply, which builds a manual filling drawing, loads it into the shared raster echo
 * object and applies it through IHitPointApply. ReplaceNeedleData alone follows with
 * CallHitPointApplyFormData to delete and insert shape attributes, and failed applies are reported
 * through a translated message box.
 */
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.Dialogs.Common;
using Phx.Translation;
using System;
using System.Collections;
using System.Linq;
using JetBrains.Annotations;

namespace Phx.Components.Business
{
    internal partial class ReplaceNeedleDataHandler
    {
        /// <summary>
        /// Source of the current search-and-replace state: CurrentStatus flags and lists, the first
        /// hit positions of the search and exchange elements, the target state data the drawing is
        /// filtered to, and the hit selection calls made after drawing.
        /// </summary>
        private readonly SearchAndReplace searchAndReplace;

        /// <summary>
        /// Resolved once per handler instance and shared by every pass; each apply pass in this
        /// class sets its Drawing and drawing attributes again before computing an echo.
        /// </summary>
        public IRasterImageEchoBusinessNdArea RasterImageEchoBusinessNdArea { get; } = DependencyInjectionFactory.GetInstance<IRasterImageEchoBusinessNdArea>();

        public ReplaceNeedleDataHandler(SearchAndReplace searchAndReplace)
        {
            this.searchAndReplace = searchAndReplace;
        }

        /// <summary>
        /// Pattern element attribute of the current run, set by either Init method and read by both
        /// apply methods; CallHitPointApply skips drawing while it or DrawingAttributeInsertMode is
        /// null.
        /// </summary>
        private IDrawingAttributePatternElement DrawingAttributePatternElementSaR { get; set; }
        /// <summary>
        /// Insert mode chosen by whichever Init method ran last; CallHitPointApply and both passes
        /// of CallHitPointApplyFormData hand it on as their insert mode attributes.
        /// </summary>
        private IDrawingAttributeInsertMode DrawingAttributeInsertMode { get; set; }

        /// <summary>
        /// secondStep selects which side of the swap supplies the insert mode options: false takes
        /// the exchange element's options, true takes the search element's. The pattern element
        /// attribute is built the same way in both cases.
        /// </summary>
        internal void InitDrawingAttributesForExchange([NotNull] IPatternElementData patternElement, bool secondStep)
        {
            this.DrawingAttributePatternElementSaR = this.CreateDrawingAttributePatternElement(patternElement);
            this.DrawingAttributeInsertMode = this.CreateDrawingAttributeInsertModeForExchange(patternElement, secondStep);
        }

        /// <summary>
        /// Used for plain replacement; the insert mode follows the replace element's options only
        /// when the status marks a pattern element replace or exchange.
        /// </summary>
        internal void InitDrawingAttributes([NotNull] IPatternElementData patternElement)
        {
            this.DrawingAttributePatternElementSaR = this.CreateDrawingAttributePatternElement(patternElement);
            this.DrawingAttributeInsertMode = this.CreateDrawingAttributeInsertMode(patternElement);
        }

        /// <summary>
        /// Shape flags drawn in the second, additive pass of CallHitPointApplyFormData; while null,
        /// that pass is skipped.
        /// </summary>
        public IDrawingAttributeFormNeedleData DrawingAttributeInsertFormFlags { get; set; }
        /// <summary>
        /// Shape flags drawn in the first pass of CallHitPointApplyFormData, before the insert
        /// flags; while null, that pass is skipped. They are passed on as a plain object under
        /// DrawingAttributeKind.ShapeAttribute.
        /// </summary>
        public object DrawingAttributeDeleteFormFlags { get; set; }

        /// <summary>
        /// Replaces at one hit. Without grasperPosition, the origin is the row and needle returned
        /// by GetReplaceMinimumPositions. With it (marked-area search), the given position is the
        /// origin. After the pattern element pass, the shape delete and insert passes run on the
        /// same hits, and the search hits can be added to the selection.
        /// </summary>
        internal void ReplaceNeedleData(BitArray[] searchResult, Position<int>? grasperPosition = null)
        {
            Position<int>[] manualDrawingElementPositionsSaR = null;
            Position<int> grasperForSaR;

            // The hit grid doubles as the filling area; CreateDrawingToolFillingManual ignores it
            // whenever element positions are set below.
            var fillingAreaSaR = searchResult;

            if (!grasperPosition.HasValue)
            {
                // Normale Treffer Suche, erstes Suchergebnis wird ersetzt.

                //Ausgangs Punkt (grasper) für Zeichen Operation ist das erste Suchergebnis (obere, linke Ecke). 
                int firstItemActionRow, firstItemAction, firstItemActionLikeColor ; 
                // On false there is no hit to draw from, so the method returns before any drawing
                // or selection change.
                if (!SearchAndReplaceUtilities.GetReplaceMinimumPositions(searchResult, out firstItemActionRow, out firstItemAction, out firstItemActionLikeColor )) {
                    // No replacements found
                    return;
                }

                //Sonderlocke der LikeColor
                var replaceNeedleDataLikeColor = searchAndReplace.CurrentStatus.ReplaceListNeedleData.FirstOrDefault(itm => false /* other version: itm.Kind == NeedleDataKind.LikeColorMark (no like colour mark kind here) */);
                if(replaceNeedleDataLikeColor != null )
                {
                    // When such an entry is found, its knitting element offset moves the origin: a
                    // hit at needle 4, row 2 with offsets X = 1 and Y = -1 gives a grasper at
                    // needle 5, row 1.
                    firstItemAction += replaceNeedleDataLikeColor.KnittingElementOffsetX;
                    firstItemActionRow += replaceNeedleDataLikeColor.KnittingElementOffsetY;
                }

                // Position takes the needle as X and the row as Y; CreateDrawingToolFillingManual
                // checks Y against the number of grid rows and X against the bits in a row.
                grasperForSaR = new Position<int>(firstItemAction, firstItemActionRow);

                // Anpassung für Masche  
                // Wenn KnittingNeedles gesucht werden bezieht sich das erste Ergebnis auf eine Spalte.
                // Nun aber muss Grasper (Zeichenorigin) in den Start der Masche gesetzt werden.
                         
                if (searchAndReplace.CurrentStatus.IsPatternElementSearch && searchAndReplace.CurrentStatus.IsPatternElementReplaceExchange) {
                    // For a pattern element search with a pattern element replacement, the drawing
                    // is placed at each search element's first position instead of filling the hit
                    // grid.
                    manualDrawingElementPositionsSaR = searchAndReplace.GetSearchPatternElementFirstPositions().ToArray();
                }
                
                // Anpassung für singles Masche
                // Wenn wird auf verschiendene Koorinaten verschoben wird.
                // Also Replace it is manual drawing.

                if (!searchAndReplace.CurrentStatus.CanReplaceKnittingElementMultiple) {
                    // Runs after the step above, so when CanReplaceKnittingElementMultiple is
                    // false these knitting element positions overwrite any pattern element
                    // positions chosen just before.
                    manualDrawingElementPositionsSaR = searchAndReplace.GetSearchKnittingElementFirstPositions().ToArray();  
                }
            }
            else
            {
                // Suche und Ersetze über markierten Bereich wird das erste Temp-Ergebnis ersetzt.
                grasperForSaR = grasperPosition.Value;

                if (!searchAndReplace.CurrentStatus.IsPatternElementReplaceExchange) {
                    // Sonderlocke der LikeColor
                    var replaceNeedleDataLikeColor = searchAndReplace.CurrentStatus.ReplaceListNeedleData.FirstOrDefault(itm => false /* other version: itm.Kind == NeedleDataKind.LikeColorMark (no like colour mark kind here) */);
                    if (replaceNeedleDataLikeColor != null )
                    {
                        int x = grasperPosition.Value.X;
                        int y = grasperPosition.Value.Y;
                        
                        x += replaceNeedleDataLikeColor.KnittingElementOffsetX;
                        y += replaceNeedleDataLikeColor.KnittingElementOffsetY;

                        grasperForSaR = (new Position<int>(x, y));
                    }
                }
                else {
                    // PatternElements can only have the same offsets, so no offset calculation needed here.
                    manualDrawingElementPositionsSaR = new[] { grasperForSaR };
                }
            }

            // grasperForSaR goes by reference through both calls, so any value AddGrasper writes
            // back during the pattern element pass is the origin the shape passes start from.
            this.CallHitPointApply(fillingAreaSaR, manualDrawingElementPositionsSaR, ref grasperForSaR);
            // Builds its own drawing from DrawingAttributePatternElementSaR, so one of the Init
            // methods must have run before this method is called.
            CallHitPointApplyFormData(fillingAreaSaR, manualDrawingElementPositionsSaR, ref grasperForSaR);
            
            // The selection uses the full hit grid passed in, not just the hit that was drawn.
            if (searchAndReplace.DoAddSelectionRange)
                searchAndReplace.SelectSearchHits(searchResult, true);
        }

        /// <summary>
        /// First half of an exchange. It takes its LikeColor offsets from ExchangeListNeedleData
        /// rather than the replace list and runs no shape passes. It may add the exchange hits,
        /// rather than the search hits, to the selection.
        /// </summary>
        internal void ReplaceNeedleDataForFirstExchangeStep(BitArray[] searchResult, Position<int>? grasperPosition = null)
        {
            Position<int>[] manualDrawingElementPositionsSaR = null;
            Position<int> grasperForSaR;

            var fillingAreaSaR = searchResult;

            if (!grasperPosition.HasValue)
            {
                // Normale Treffer Suche, erstes Suchergebnis wird ersetzt.

                // Ausgangs Punkt (grasper) für Zeichen Operation ist das erste Suchergebnis (obere, linke Ecke). 
                int firstItemActionRow, firstItemAction, firstItemActionLikeColor ;
                if (!SearchAndReplaceUtilities.GetReplaceMinimumPositions(searchResult, out firstItemActionRow, out firstItemAction, out firstItemActionLikeColor )) {
                    // No replacements found
                    return;
                }

                // Sonderlocke der LikeColor
                var exchangeNeedleDataLikeColor = searchAndReplace.CurrentStatus.ExchangeListNeedleData.FirstOrDefault(itm => false /* other version: itm.Kind == NeedleDataKind.LikeColorMark (no like colour mark kind here) */);

                if (exchangeNeedleDataLikeColor != null) { 
                    firstItemAction += exchangeNeedleDataLikeColor.KnittingElementOffsetX;
                    firstItemActionRow += exchangeNeedleDataLikeColor.KnittingElementOffsetY;
                }

                grasperForSaR = new Position<int>(firstItemAction, firstItemActionRow);

                // Anpassung für Masche  
                // Wenn KnittingNeedles gesucht werden bezieht sich das erste Ergebnis auf eine Spalte.
                // Nun aber muss Grasper (Zeichenorigin) in den Start der Masche gesetzt werden.

                if (searchAndReplace.CurrentStatus.IsPatternElementSearch) {
                    // Unlike ReplaceNeedleData, a pattern element search alone is enough to switch
                    // to element positions here; the replacement kind is not tested.
                    manualDrawingElementPositionsSaR = searchAndReplace.GetSearchPatternElementFirstPositions().ToArray();
                }
            
                // Anpassung für singles Masche
                // Wenn wird auf verschiendene Koorinaten verschoben wird.
                // Also Replace it is manual drawing.

                if (!searchAndReplace.CurrentStatus.CanExchangeKnittingElementMultiple)
                {
                    // As in ReplaceNeedleData, this later assignment wins over the pattern element
                    // positions when CanExchangeKnittingElementMultiple is false.
                    manualDrawingElementPositionsSaR = searchAndReplace.GetSearchKnittingElementFirstPositions().ToArray(); 
                }
            }
            else
            {
                // Suche und Ersetze unter markierten Bereich wird das erste Temp-Ergebnis ersetzt.
                grasperForSaR = grasperPosition.Value;

                if (!searchAndReplace.CurrentStatus.IsPatternElementReplaceExchange) {
                    // Sonderlocke der LikeColor
                    var exchangeNeedleDataLikeColor = searchAndReplace.CurrentStatus.ExchangeListNeedleData.FirstOrDefault(itm => false /* other version: itm.Kind == NeedleDataKind.LikeColorMark (no like colour mark kind here) */);

                    if (exchangeNeedleDataLikeColor != null) {
                            var x = grasperPosition.Value.X;
                            var y = grasperPosition.Value.Y;
                            x += exchangeNeedleDataLikeColor.KnittingElementOffsetX;
                            y += exchangeNeedleDataLikeColor.KnittingElementOffsetY; 
                            grasperForSaR = new Position<int>(x, y);
                    }
                }
                else
                {
                    // PatternElements can only have the same offsets, so no offset calculation needed here.
                    manualDrawingElementPositionsSaR = new[] { grasperForSaR };
                }
            }
            
            // Only the pattern element pass runs; DrawingAttributeInsertFormFlags and
            // DrawingAttributeDeleteFormFlags are not applied in this step.
            this.CallHitPointApply(fillingAreaSaR, manualDrawingElementPositionsSaR, ref grasperForSaR);

            // Gated by its own flag, DoAddExchangeRange, which is separate from the
            // DoAddSelectionRange flag used by ReplaceNeedleData.
            if (searchAndReplace.DoAddExchangeRange)
                searchAndReplace.SelectExchangeHits(searchResult, true);
        }
        
        
        /// <summary>
        /// Second half of an exchange. It takes element positions from the exchange side rather
        /// than the search side and adds no LikeColor offset. No selection or shape pass follows
        /// the draw.
        /// </summary>
        internal void ReplaceNeedleDataForSecondExchangeStep(BitArray[] searchResult, Position<int>? grasperPosition = null)
        {
            Position<int>[] manualDrawingElementPositionsSaR = null;
            Position<int> grasperForSaR;

            var fillingAreaSaR = searchResult;

            if (!grasperPosition.HasValue)
            {
                //Ausgangs Punkt (grasper) für Zeichen Operation ist das erste Suchergebnis (obere, linke Ecke). 
                int firstItemRow, firstItemNeedle, firstItemActionLikeColor ; 
                // Same early return as the other steps when the grid holds no hit.
                if (!SearchAndReplaceUtilities.GetReplaceMinimumPositions(searchResult, out firstItemRow, out firstItemNeedle, out firstItemActionLikeColor )) {
                    // No replacements found
                    return;
                }

                // The origin is the minimum hit itself, with no offset applied in this step.
                grasperForSaR = new Position<int>(firstItemNeedle, firstItemRow);

                // Anpassung für Masche  
                // Wenn KnittingNeedles gesucht werden bezieht sich das erste Ergebnis auf eine Spalte.
                // Nun aber muss Grasper (Zeichenorigin) in den Start der Masche gesetzt werden.         
                if (searchAndReplace.CurrentStatus.IsPatternElementReplaceExchange) {
                    // Positions come from the exchange element here, mirroring the first step,
                    // which used the search element's positions.
                    manualDrawingElementPositionsSaR = searchAndReplace.GetExchangePatternElementFirstPositions().ToArray();
                }
                
                // Anpassung für singles Masche
                // Wenn wird auf verschiendene Koorinaten verschoben wird.
                // Also Replace it is manual drawing.
                if (!searchAndReplace.CurrentStatus.CanExchangeKnittingElementMultiple)
                {
                    // This later assignment wins over the exchange pattern element positions when
                    // CanExchangeKnittingElementMultiple is false.
                    manualDrawingElementPositionsSaR = searchAndReplace.GetExchangeKnittingElementFirstPositions().ToArray();  
                }
            }
            else
            {
                // Suche und Ersetze unter markierten Bereich wird das erste Temp-Ergebnis ersetzt.
                grasperForSaR = grasperPosition.Value;

                // The test is on IsPatternElementSearch instead of
                // IsPatternElementReplaceExchange. For a pattern element search, the marked-area
                // origin becomes the single element position. Otherwise it stays the given
                // position, since the position rebuilt below keeps the same needle and row.
                if (!searchAndReplace.CurrentStatus.IsPatternElementSearch) {
                    var constraintNeedleDataLikeColor = searchAndReplace.CurrentStatus.SearchConstraintsNeedleData.FirstOrDefault(itm => false /* other version: itm.Kind == NeedleDataKind.LikeColorMark (no like colour mark kind here) */);
                    if (constraintNeedleDataLikeColor != null ) {
                        var needle = grasperPosition.Value.X;
                        var row = grasperPosition.Value.Y;
                        grasperForSaR = new Position<int>(needle, row);
                    }
                }
                else
                {
                    // PatternElements can only have the same offsets, so no offset calculation needed here.
                    manualDrawingElementPositionsSaR = new[] { grasperForSaR };
                }
            }
            
            this.CallHitPointApply(fillingAreaSaR, manualDrawingElementPositionsSaR, ref grasperForSaR);
        }

        /// <summary>
        /// Draws the stored pattern element at the given hits or positions. It builds the drawing,
        /// loads it and the attributes into the raster echo object, computes an echo and applies
        /// it. The apply result decides whether the user sees a message.
        /// </summary>
        private void CallHitPointApply(BitArray[] fillingAreaSaR, Position<int>[] manualDrawingElementPositionsSaR, ref Position<int> grasperForSaR)
        {    
            // Without both attributes there is nothing to draw with, so nothing is built, applied
            // or reported.
            if(this.DrawingAttributePatternElementSaR == null || this.DrawingAttributeInsertMode == null)
                return;

            var drawingSaR = this.CreateDrawingToolFillingManual(fillingAreaSaR, manualDrawingElementPositionsSaR, ref grasperForSaR, this.DrawingAttributePatternElementSaR);

            // Set before the echo is computed below from the same raster echo object.
            this.RasterImageEchoBusinessNdArea.Drawing = drawingSaR;

            // A new attribute dictionary for this call, holding only the pattern element attribute
            // under its kind.
            var attributesByKind = DependencyInjectionFactory.GetInstance<IDictionaryDrawingAttributes>();
            attributesByKind.Add(DrawingAttributeKind.PatternElement, this.DrawingAttributePatternElementSaR);

            var insertModeAttributes = this.DrawingAttributeInsertMode;

            // Both needle beds are drawn. The target state data is the same one
            // CreateDrawingToolFillingManual set as the drawing's active state or filter.
            this.RasterImageEchoBusinessNdArea.SetDrawingAttributes(attributesByKind, insertModeAttributes, InsertNeedleBedType.FrontAndRear, this.searchAndReplace.SearchTargetStateData);

            var isDrawingWithSelectionMode = DependencyInjectionFactory.GetInstance<IGlobalStatus>().IsDrawingWithSelectionModeActive;

            // Starts as success, so a null echo proxy leaves nothing applied and no message shown.
            var hitPointApplyResult = HitPointApplyResult.Sucessfull;

            using (var rasterImageEchoProxy = this.RasterImageEchoBusinessNdArea.CalculateEchoForRasterImage(InsertExtensionMode.None, insertModeAttributes, 0))
            {
                if (rasterImageEchoProxy != null)
                {
                    // The drawing's active state was set from SearchTargetStateData. A knitting
                    // element state takes the knitting element apply; any other state takes the
                    // general apply.
                    hitPointApplyResult = drawingSaR.CurrentActiveState.StateKind == StateKind.KnittingElement 
                        ? DependencyInjectionFactory.GetInstance<IHitPointApply>().ApplyInKnittingElement(rasterImageEchoProxy, InsertExtensionMode.None, false, 0, false, isDrawingWithSelectionMode) 
                        : DependencyInjectionFactory.GetInstance<IHitPointApply>().Apply(rasterImageEchoProxy, InsertExtensionMode.None, 0, false, null, isDrawingWithSelectionMode);
                                
                }
            }

            // Each listed failure gets its own translated text. Any other result, including
            // JacquardError_NoKnittingElement, gets the generic failure text with the enum name
            // appended, so that case shows the generic text followed by
            // JacquardError_NoKnittingElement.
            if (hitPointApplyResult != HitPointApplyResult.Sucessfull)
            {
                string message = string.Empty;
                switch (hitPointApplyResult)
                {
                    case HitPointApplyResult.NotSucessfull:
                        message = TranslationManager.Translation["RasterView_ErrorMessage_HitPointApplyResult_NotSucessfull"].ToString();
                        break;

                    case HitPointApplyResult.JacquardError_MinimumColors:
                        message = TranslationManager.Translation["RasterView_ErrorMessage_HitPointApplyResult_JacquardError_MinimumColors"].ToString();
                        break;

                    case HitPointApplyResult.JacquardError_MaximumColors:
                        message = TranslationManager.Translation["RasterView_ErrorMessage_HitPointApplyResult_JacquardError_MaximumColors"].ToString();
                        break;

                    // DevelopLabor
                    case HitPointApplyResult.NotSucessfull_CannotDrawInStartArea:
                        message = TranslationManager.Translation["RasterView_ErrorMessage_HitPointApplyResult_CannotDrawInStartArea"].ToString();
                        break;

                    // Design
                    case HitPointApplyResult.NotSucessfull_CanOnlyDrawColorInStartAreaInDesignProject:
                        message = TranslationManager.Translation["RasterView_ErrorMessage_HitPointApplyResult_CanOnlyDrawColorInStartAreaInDesignProject"].ToString();
                        break;

                    case HitPointApplyResult.Sucessfull:
                        break;

                    case HitPointApplyResult.JacquardError_NoKnittingElement:
                    default:
                        message = TranslationManager.Translation["RasterView_ErrorMessage_HitPointApplyResult_NotSucessfull"].ToString();
                        message += hitPointApplyResult;
                        break;
                }

                PhxMessageBox.Show(message);
            }
        }

        /// <summary>
        /// Shape attribute passes for ReplaceNeedleData. It first draws
        /// DrawingAttributeDeleteFormFlags with no insert extension, then
        /// DrawingAttributeInsertFormFlags as additive control data, each with its own echo and
        /// apply on one shared drawing. Either pass is skipped when its flags are null; with both
        /// null, nothing is applied and no message is shown.
        /// </summary>
        private void CallHitPointApplyFormData(BitArray[] fillingAreaSaR, Position<int>[] manualDrawingElementPositionsSaR, ref Position<int> grasperForSaR)
        {
            // Built once and reused by both passes, even when both flag properties are null. It
            // reads the active element data of DrawingAttributePatternElementSaR.
            var drawingSaR = this.CreateDrawingToolFillingManual(fillingAreaSaR, manualDrawingElementPositionsSaR, ref grasperForSaR, this.DrawingAttributePatternElementSaR);

            var hitPointApplyResult = HitPointApplyResult.Sucessfull;

            if (this.DrawingAttributeDeleteFormFlags != null)
            {
                var attributesByKind = DependencyInjectionFactory.GetInstance<IDictionaryDrawingAttributes>();
                // Only the shape flags go into this dictionary; the pattern element attribute used
                // by CallHitPointApply is not passed in this pass.
                attributesByKind.Add(DrawingAttributeKind.ShapeAttribute, this.DrawingAttributeDeleteFormFlags);

                var insertModeAttributes = this.DrawingAttributeInsertMode;

                // Set again in each pass along with the attributes, since the previous pass left
                // its own attribute dictionary on the shared raster echo object.
                this.RasterImageEchoBusinessNdArea.Drawing = drawingSaR;
                this.RasterImageEchoBusinessNdArea.SetDrawingAttributes(attributesByKind, insertModeAttributes, InsertNeedleBedType.FrontAndRear, this.searchAndReplace.SearchTargetStateData);

                var isDrawingWithSelectionMode = DependencyInjectionFactory.GetInstance<IGlobalStatus>().IsDrawingWithSelectionModeActive;

                using (var rasterImageEchoProxy = this.RasterImageEchoBusinessNdArea.CalculateEchoForRasterImage(InsertExtensionMode.None, insertModeAttributes, 0))
                {
                    if (rasterImageEchoProxy != null)
                    {
                        hitPointApplyResult = drawingSaR.CurrentActiveState.StateKind == StateKind.KnittingElement 
                            ? DependencyInjectionFactory.GetInstance<IHitPointApply>().ApplyInKnittingElement(rasterImageEchoProxy, InsertExtensionMode.None, false, 0, false, isDrawingWithSelectionMode) 
                            : DependencyInjectionFactory.GetInstance<IHitPointApply>().Apply(rasterImageEchoProxy, InsertExtensionMode.None, 0, false, null, isDrawingWithSelectionMode);
                    }    
                }
            }

            if (this.DrawingAttributeInsertFormFlags != null)
            {
                var attributesByKind = DependencyInjectionFactory.GetInstance<IDictionaryDrawingAttributes>();
                attributesByKind.Add(DrawingAttributeKind.ShapeAttribute, this.DrawingAttributeInsertFormFlags);

                var insertModeAttributes = this.DrawingAttributeInsertMode;

                this.RasterImageEchoBusinessNdArea.Drawing = drawingSaR;
                this.RasterImageEchoBusinessNdArea.SetDrawingAttributes(attributesByKind, insertModeAttributes, InsertNeedleBedType.FrontAndRear, this.searchAndReplace.SearchTargetStateData);

                var isDrawingWithSelectionMode = DependencyInjectionFactory.GetInstance<IGlobalStatus>().IsDrawingWithSelectionModeActive;

                // IsAdditiveControlData is passed both to the echo calculation and to the apply,
                // where the delete pass passes None to both.
                using (var rasterImageEchoProxy = this.RasterImageEchoBusinessNdArea.CalculateEchoForRasterImage(InsertExtensionMode.IsAdditiveControlData, insertModeAttributes, 0))
                {
                    if (rasterImageEchoProxy != null)
                    {
                        hitPointApplyResult = drawingSaR.CurrentActiveState.StateKind == StateKind.KnittingElement 
                            ? DependencyInjectionFactory.GetInstance<IHitPointApply>().ApplyInKnittingElement(rasterImageEchoProxy, InsertExtensionMode.IsAdditiveControlData, false, 0, false, isDrawingWithSelectionMode) 
                            : DependencyInjectionFactory.GetInstance<IHitPointApply>().Apply(rasterImageEchoProxy, InsertExtensionMode.IsAdditiveControlData, 0, false, null, isDrawingWithSelectionMode);
                    }
                }
            }

            // The insert pass overwrites the delete pass result, so with both flags set only the
            // insert pass outcome is reported. A delete failure is shown only when no insert flags
            // are set.
            if (hitPointApplyResult != HitPointApplyResult.Sucessfull)
            {
                string message = string.Empty;
                switch (hitPointApplyResult)
                {
                    case HitPointApplyResult.NotSucessfull:
                        message = TranslationManager.Translation["RasterView_ErrorMessage_HitPointApplyResult_NotSucessfull"].ToString();
                        break;

                    case HitPointApplyResult.JacquardError_MinimumColors:
                        message = TranslationManager.Translation["RasterView_ErrorMessage_HitPointApplyResult_JacquardError_MinimumColors"].ToString();
                        break;

                    case HitPointApplyResult.JacquardError_MaximumColors:
                        message = TranslationManager.Translation["RasterView_ErrorMessage_HitPointApplyResult_JacquardError_MaximumColors"].ToString();
                        break;

                    case HitPointApplyResult.Sucessfull:
                        break;

                    // This switch has no start-area cases, so those results fall here and show the
                    // generic text plus the enum name.
                    default:
                        message = TranslationManager.Translation["RasterView_ErrorMessage_HitPointApplyResult_NotSucessfull"].ToString();
                        message += hitPointApplyResult;
                        break;
                }

                PhxMessageBox.Show(message);
            }
        }

        /// <summary>
        /// Starts from the plain insert mode, then, for pattern element exchange, takes its options
        /// from the other side of the swap. The first step uses the exchange element options, and
        /// the second step uses the search element options.
        /// </summary>
        /// <summary>
        /// The insert mode of a replacement (written: no file held it): a new insert mode draws
        /// everything; a pattern element replacement draws what the replace element's options
        /// choose, as the exchange steps below do for their sides.
        /// </summary>
        private IDrawingAttributeInsertMode CreateDrawingAttributeInsertMode(IPatternElementData patternElement)
        {
            // Outside a pattern element replace or exchange, the insert mode keeps whatever flags
            // it has when GetInstance returns it.
            var drawingAttributeInsertMode = DependencyInjectionFactory.GetInstance<IDrawingAttributeInsertMode>();

            if (searchAndReplace.CurrentStatus.IsPatternElementReplaceExchange)
            {
                var options = searchAndReplace.CurrentStatus.ReplacePatternElement.PatternElementOptions;
                drawingAttributeInsertMode.IsInsertModeColors = options.IsOptionColor;
                // Needle actions are drawn when either the needle action or the not-sunken option
                // is on; IsOptionNeedleAction false with IsOptionNotSunken true still gives true.
                drawingAttributeInsertMode.IsInsertModeNeedleActions = options.IsOptionNeedleAction || options.IsOptionNotSunken;
                drawingAttributeInsertMode.IsInsertModeStitchLength = options.IsOptionStitchLength;
                drawingAttributeInsertMode.IsInsertModeShapeSymbols = options.IsOptionShapeForm;
            }

            return drawingAttributeInsertMode;
        }

        private IDrawingAttributeInsertMode CreateDrawingAttributeInsertModeForExchange(IPatternElementData patternElement, bool secondStep)
        {
            // Outside any pattern element search or replacement, the result is exactly what
            // CreateDrawingAttributeInsertMode returns.
            var drawingAttributeInsertMode = this.CreateDrawingAttributeInsertMode(patternElement);

            // Entered when either side is a pattern element. The block then reads options from
            // ExchangePatternElement or SearchPatternElement, and from ReplacePatternElement.
            if (searchAndReplace.CurrentStatus.IsPatternElementSearch || searchAndReplace.CurrentStatus.IsPatternElementReplaceExchange) {
                
                if (!secondStep) {
                    drawingAttributeInsertMode.IsInsertModeColors = searchAndReplace.CurrentStatus.ExchangePatternElement.PatternElementOptions.IsOptionColor;
                    // The not-sunken part still comes from the replace element in both steps, so
                    // NeedleActions is true when either that option or the chosen side's needle
                    // action option is on.
                    drawingAttributeInsertMode.IsInsertModeNeedleActions = searchAndReplace.CurrentStatus.ExchangePatternElement.PatternElementOptions.IsOptionNeedleAction || searchAndReplace.CurrentStatus.ReplacePatternElement.PatternElementOptions.IsOptionNotSunken;
                    drawingAttributeInsertMode.IsInsertModeStitchLength = searchAndReplace.CurrentStatus.ExchangePatternElement.PatternElementOptions.IsOptionStitchLength;
                    drawingAttributeInsertMode.IsInsertModeShapeSymbols = searchAndReplace.CurrentStatus.ExchangePatternElement.PatternElementOptions.IsOptionShapeForm;
                    // Control data is switched off in both steps, whatever the options say.
                    drawingAttributeInsertMode.IsInsertModeControlData = false;
                }
                else
                {
                    drawingAttributeInsertMode.IsInsertModeColors = searchAndReplace.CurrentStatus.SearchPatternElement.PatternElementOptions.IsOptionColor;
                    drawingAttributeInsertMode.IsInsertModeNeedleActions = searchAndReplace.CurrentStatus.SearchPatternElement.PatternElementOptions.IsOptionNeedleAction || searchAndReplace.CurrentStatus.ReplacePatternElement.PatternElementOptions.IsOptionNotSunken;
                    drawingAttributeInsertMode.IsInsertModeStitchLength = searchAndReplace.CurrentStatus.SearchPatternElement.PatternElementOptions.IsOptionStitchLength;
                    drawingAttributeInsertMode.IsInsertModeShapeSymbols = searchAndReplace.CurrentStatus.SearchPatternElement.PatternElementOptions.IsOptionShapeForm;
                    drawingAttributeInsertMode.IsInsertModeControlData = false;
                }
            }
           
            return drawingAttributeInsertMode;
        }

        private IDrawingAttributePatternElement CreateDrawingAttributePatternElement(IPatternElementData patternElement)
        {
            var drawingAttributePatternElement = DependencyInjectionFactory.GetInstance<IDrawingAttributePatternElement>();
            
            // CreateDrawingToolFillingManual later sizes the drawing from this attribute's
            // ActivePatternElementData.StateData.
            drawingAttributePatternElement.SourcePatternElementData = patternElement;

            return drawingAttributePatternElement;
        }

        /// <summary>
        /// Builds a manual filling drawing between BeginInit and EndInit. With element positions,
        /// it places one element per position and ignores the hit grid. Without them, it fills the
        /// hit grid and adds the grasper when it lies inside the grid. grasperForSaR is passed by
        /// reference on to AddGrasper.
        /// </summary>
        private IDrawing2FillingManual CreateDrawingToolFillingManual(BitArray[] fillingAreaSaR, Position<int>[] manualDrawingElementPositionsSaR, ref Position<int> grasperForSaR, IDrawingAttributePatternElement attributePatternElementSaR)
        {
            var drawingSaR = DependencyInjectionFactory.GetInstance<IDrawing2FillingManual>();

            drawingSaR.BeginInit();

            var drawingTool = (IDrawing2)drawingSaR;

            // Sets the active state or filter that CallHitPointApply and CallHitPointApplyFormData
            // later test for StateKind.KnittingElement.
            drawingTool.SetCurrentActiveStateOrFilter(this.searchAndReplace.SearchTargetStateData);

            // Each drawn element spans the active element's needles as width and its rows as
            // height; an element of 4 needles and 2 rows gives a Dimension of 4 by 2.
            drawingSaR.SizeOfDrawingElement = new Dimension<int>(attributePatternElementSaR.ActivePatternElementData.StateData.NrOfNeedles, attributePatternElementSaR.ActivePatternElementData.StateData.NrOfRows);

            if (manualDrawingElementPositionsSaR != null)
            {
                // Clearing the local copy makes the filling branch below skip, so element
                // positions and a filling area are never both set on one drawing.
                fillingAreaSaR = null; // Wird durch drawingElement gesteuert!
                drawingSaR.SetDrawingElementsAreas(manualDrawingElementPositionsSaR);
            }

            if (fillingAreaSaR != null)
            {
                drawingSaR.EdgingMode = DependencyInjectionFactory.GetInstance<IGlobalStatus>().CurrentEdgingType;
                drawingSaR.FillingArea = fillingAreaSaR;
                
                // Y is checked against the row count and X against the first row's bit count only.
                // With 10 rows of 20 bits, (5, 3) is added but (20, 3) is not. An empty grid fails
                // the Y test before fillingAreaSaR[0] is read.
                if (grasperForSaR.Y >= 0 && grasperForSaR.Y < fillingAreaSaR.Length && grasperForSaR.X >= 0 && grasperForSaR.X < fillingAreaSaR[0].Count)
                {
                    // A grasper outside the grid is not added, but the filling area and edging
                    // mode stay set.
                    drawingSaR.AddGrasper(ref grasperForSaR);
                }
            }

            // Closes the BeginInit above; every setting of the drawing is made between the two
            // calls.
            drawingSaR.EndInit();

            return drawingSaR;
        }

    }
}
