/*
 * Applies a newly picked knitting element, pattern element or color arrangement to shape lines,
 * shape marks, shape element fill options, shape element default line values, fabric pieces and
 * knitting ranges. Each handler makes its writes inside one transaction, either through
 * TransactionManagerHelper.UseTransaction with a lambda or through a using-scoped TransactionUnit,
 * so the writes that belong together form a single step. Where a target can hold either a knitting
 * element or a pattern element, writing one resets the other, so at most one filling source is
 * set. Shape line, mark and fill handlers publish a ShapeEditorChangeInfoMessage after their
 * transaction when isGks is false, and shape line handlers also copy attributes to the mirrored
 * line inside it. Fabric piece and knitting range handlers instead pass the changed item, and
 * mostly the changed property, to the shaping business layer.
 */
#nullable disable

using System;
using System.Linq;
using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement.ShapeElementFillOptions;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

namespace Phx.Components.UI.VmControls.Shape
{
    /// <summary>
    /// Stateless static helpers. Each public method is a self-contained reaction to one selector
    /// value change, and the only shared piece is the private message publisher.
    /// </summary>
    public static class ShapeKnittingElementChangeHelper
    {
        #region HandleChange SchrägabketteknittelElement

        /// <summary>
        /// Sets the bind-off filling of a shape line. Nothing happens when the value is unchanged,
        /// so an unchanged selection opens no transaction and sends no redraw message.
        /// </summary>
        public static void HandleShapeLineBindOffKnittingElementChange(ITableItemShapeLineViewModel changedItem, UnionKeKeyOrId? newValue, bool isGks)
        {
            if (changedItem.BindOffViewModel.FillingUnionKeyOrId != newValue)
            {
                // The assignment and the mirror copy share one transaction, so undo reverts the
                // source line and its mirror together.
                TransactionManagerHelper.UseTransaction(TransactionId.ModifySchraegabkettung, () =>
                    {
                        changedItem.BindOffViewModel.FillingUnionKeyOrId = newValue;

                        if (isGks == false)
                        {
                            var shapingBase = DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase;
                            // Attributes are copied only from a line whose mirror type is
                            // Mirrored. The copy runs inside the transaction, so undo
                            // reverts both lines together.
                            if (changedItem.ShapeElementDataViewModel.AttributesMirrorType ==
                                MirrorKind.Mirrored)
                                shapingBase.ShapeLineBusiness.CopyAttributesToMirroredLine(changedItem);
                        }
                    });

                // The message is sent only after the transaction has closed, so listeners see the
                // committed value. When isGks is true, neither the mirror copy nor the message
                // runs.
                if (isGks == false)
                    FireSymbolViewChangeMessage(changedItem.SingleShapeDataViewModel.SingleShape);
            }
        }

        /// <summary>
        /// Routes a fade-out selection to the pattern element handler or to the knitting element
        /// handler, depending on the kind of the selected action.
        /// </summary>
        public static void HandleShapeLineFadeOutChange(ITableItemShapeLineViewModel changedItem, KnittingActionSelectorHelper knittingActionSelectorHelper, bool isGks)
        {
            // KeyOrId is the selected key as a nullable UnionKeKeyOrId. Null means the selection
            // was cleared.
            var newFadeOut = knittingActionSelectorHelper.KeyOrId;
            if (newFadeOut != null)
            {
                // The null-conditional operator makes a missing SelectedKnittingAction count as
                // "not a pattern element", so a non-null key without a selected action goes to the
                // knitting element branch.
                if (knittingActionSelectorHelper.SelectedKnittingAction?.Type == KnittingActionSelectionItemType.PatternElement)
                {
                    // The selector delivers a UnionKeKeyOrId, but the fade-out pattern slot stores
                    // a UnionKeyOrId, so the key is converted before it is passed on.
                    var patternElementUnionKeyOrId = UnionKeyOrIdConverter.ConvertKeKeyOrIdToPatternElementKeyOrId(newFadeOut.Value);
                    HandleShapeLineFadeOutPatternElementChange(changedItem, patternElementUnionKeyOrId, isGks);
                }
                else
                {
                    HandleShapeLineFadeOutKnittingElementChange(changedItem, newFadeOut, isGks);
                }
            }
            else
            {
                // On clear, both slots are nulled. Each call opens its own transaction and sends
                // its own message, but only when its slot was not already null. If only one slot
                // was set, only that call does work.
                HandleShapeLineFadeOutPatternElementChange(changedItem, null, isGks);
                HandleShapeLineFadeOutKnittingElementChange(changedItem, null, isGks);
            }
        }

        /// <summary>
        /// Sets the fade-out knitting element and nulls the fade-out pattern element in the same
        /// transaction, so the two fade-out fillings never both hold a value.
        /// </summary>
        public static void HandleShapeLineFadeOutKnittingElementChange(ITableItemShapeLineViewModel changedItem, UnionKeKeyOrId? newValue, bool isGks)
        {
            if (changedItem.FadeOutViewModel.FillingUnionKeyOrId != newValue)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ModifySchraegabkettung, () =>
                {
                    // The pattern slot is cleared before the new element is written. Both writes
                    // happen in the one transaction, so a single undo step restores the previous
                    // pair.
                    changedItem.FadeOutViewModel.FillingPatternElementKeyOrId = null;
                    changedItem.FadeOutViewModel.FillingUnionKeyOrId = newValue;

                    if (isGks == false)
                    {
                        var shapingBase = DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase;
                        if (changedItem.ShapeElementDataViewModel.AttributesMirrorType == MirrorKind.Mirrored)
                            shapingBase.ShapeLineBusiness.CopyAttributesToMirroredLine(changedItem);
                    }
                });

                if (isGks == false)
                    FireSymbolViewChangeMessage(changedItem.SingleShapeDataViewModel.SingleShape);
            }
        }

        /// <summary>
        /// The Jacquard fade-out filling is a separate slot. It does not clear the plain fade-out
        /// fillings, and they do not clear it, so a line can carry both.
        /// </summary>
        public static void HandleShapeLineFadeOutJacquardKnittingElementChange(ITableItemShapeLineViewModel changedItem, UnionKeKeyOrId? newValue, bool isGks)
        {
            if (changedItem.FadeOutViewModel.JacquardFillingUnionKeyOrId != newValue)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ModifySchraegabkettung, () =>
                {
                    changedItem.FadeOutViewModel.JacquardFillingUnionKeyOrId = newValue;

                    if (isGks == false)
                    {
                        var shapingBase = DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase;
                        if (changedItem.ShapeElementDataViewModel.AttributesMirrorType == MirrorKind.Mirrored)
                            shapingBase.ShapeLineBusiness.CopyAttributesToMirroredLine(changedItem);
                    }
                });

                if (isGks == false)
                    FireSymbolViewChangeMessage(changedItem.SingleShapeDataViewModel.SingleShape);
            }
        }

        /// <summary>
        /// The counterpart of the fade-out knitting element handler. It nulls FillingUnionKeyOrId
        /// and then writes the pattern element. The guard compares only the pattern slot, so
        /// passing the value already stored does nothing, even if the knitting slot is also set.
        /// </summary>
        public static void HandleShapeLineFadeOutPatternElementChange(ITableItemShapeLineViewModel changedItem, UnionKeyOrId? newValue, bool isGks)
        {
            if (changedItem.FadeOutViewModel.FillingPatternElementKeyOrId != newValue)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ModifySchraegabkettung, () =>
                {
                    changedItem.FadeOutViewModel.FillingUnionKeyOrId = null;
                    changedItem.FadeOutViewModel.FillingPatternElementKeyOrId = newValue;

                    if (isGks == false)
                    {
                        var shapingBase = DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase;
                        if (changedItem.ShapeElementDataViewModel.AttributesMirrorType == MirrorKind.Mirrored)
                            shapingBase.ShapeLineBusiness.CopyAttributesToMirroredLine(changedItem);
                    }
                });

                if (isGks == false)
                    FireSymbolViewChangeMessage(changedItem.SingleShapeDataViewModel.SingleShape);
            }
        }

        /// <summary>
        /// Same pattern as the other shape line handlers, but recorded under the
        /// ModifyMultiStepNarrowingLine transaction id instead of ModifySchraegabkettung.
        /// </summary>
        public static void HandleShapeLineMultiStepNarrowingKnittingElementChange(ITableItemShapeLineViewModel changedItem, UnionKeKeyOrId? newValue, bool isGks)
        {
            if (changedItem.MultiStepNarrowingViewModel.FillingUnionKeyOrId != newValue)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ModifyMultiStepNarrowingLine, () =>
                {
                    changedItem.MultiStepNarrowingViewModel.FillingUnionKeyOrId = newValue;

                    if (isGks == false)
                    {
                        var shapingBase = DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase;
                        if (changedItem.ShapeElementDataViewModel.AttributesMirrorType == MirrorKind.Mirrored)
                            shapingBase.ShapeLineBusiness.CopyAttributesToMirroredLine(changedItem);
                    }
                });

                if (isGks == false)
                    FireSymbolViewChangeMessage(changedItem.SingleShapeDataViewModel.SingleShape);
            }
        }

        /// <summary>
        /// Sets the multi-step widening filling, mirrors the attributes when required, and redraws
        /// when isGks is false. It has no other side effects.
        /// </summary>
        public static void HandleShapeLineMultiStepWideningKnittingElementChange(ITableItemShapeLineViewModel changedItem, UnionKeKeyOrId? newValue, bool isGks)
        {
            if (changedItem.MultiStepWideningViewModel.FillingUnionKeyOrId != newValue)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ModifySchraegabkettung, () =>
                    {
                        changedItem.MultiStepWideningViewModel.FillingUnionKeyOrId = newValue;

                        if (isGks == false)
                        {
                            var shapingBase = DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase;
                            if (changedItem.ShapeElementDataViewModel.AttributesMirrorType == MirrorKind.Mirrored)
                                shapingBase.ShapeLineBusiness.CopyAttributesToMirroredLine(changedItem);
                        }
                    });

                if (isGks == false)
                    FireSymbolViewChangeMessage(changedItem.SingleShapeDataViewModel.SingleShape);
            }
        }

        /// <summary>
        /// Sets the single-step narrowing filling and follows the same guard, transaction, mirror
        /// copy and message order as the bind-off handler.
        /// </summary>
        public static void HandleShapeLineNarrowingKnittingElementChange(ITableItemShapeLineViewModel changedItem, UnionKeKeyOrId? newValue, bool isGks)
        {
            if (changedItem.NarrowingViewModel.FillingUnionKeyOrId != newValue)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ModifySchraegabkettung, () =>
                {
                    changedItem.NarrowingViewModel.FillingUnionKeyOrId = newValue;

                    if (isGks == false)
                    {
                        var shapingBase = DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase;
                        if (changedItem.ShapeElementDataViewModel.AttributesMirrorType == MirrorKind.Mirrored)
                            shapingBase.ShapeLineBusiness.CopyAttributesToMirroredLine(changedItem);
                    }
                });

                if (isGks == false)
                    FireSymbolViewChangeMessage(changedItem.SingleShapeDataViewModel.SingleShape);
            }
        }

        /// <summary>
        /// Sets the single-step widening filling, with the same guard and ordering as its siblings.
        /// </summary>
        public static void HandleShapeLineWideningKnittingElementChange(ITableItemShapeLineViewModel changedItem, UnionKeKeyOrId? newValue, bool isGks)
        {
            if (changedItem.WideningViewModel.FillingUnionKeyOrId != newValue)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ModifySchraegabkettung, () =>
                {
                    changedItem.WideningViewModel.FillingUnionKeyOrId = newValue;

                    if (isGks == false)
                    {
                        var shapingBase = DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase;
                        if (changedItem.ShapeElementDataViewModel.AttributesMirrorType == MirrorKind.Mirrored)
                            shapingBase.ShapeLineBusiness.CopyAttributesToMirroredLine(changedItem);
                    }
                });

                if (isGks == false)
                    FireSymbolViewChangeMessage(changedItem.SingleShapeDataViewModel.SingleShape);
            }
        }

        #endregion HandleChange SchrägabketteknittelElement

        #region HandleChange Symbol

        /// <summary>
        /// Switches a shape mark to pattern element content. There is no equality guard, so every
        /// call opens a transaction and, when isGks is false, sends a message.
        /// </summary>
        public static void HandleShapeMarkPatternElementChange(ITableItemShapeMarkViewModel changedItem, UnionKeyOrId newValue, bool isGks)
        {
            TransactionManagerHelper.UseTransaction(TransactionId.ModifySchraegabkettung, () =>
            {
                // The knitting element is reset to a key built from Guid.Empty rather than to
                // null, and the content kind is set before the new pattern element, all in one
                // transaction.
                changedItem.KnittingElement = new UnionKeKeyOrId(Guid.Empty);
                changedItem.MarkContentKind = MarkContentKind.PatternElement;
                changedItem.PatternElement = newValue;
            });

            if (isGks == false)
                FireSymbolViewChangeMessage(changedItem.SingleShapeDataViewModel.SingleShape);
        }

        /// <summary>
        /// Switches a shape mark to knitting element content. It then asks the mark business layer
        /// to update the mirror kind of the element, which it can do only after KnittingElement
        /// holds the new value.
        /// </summary>
        public static void HandleShapeMarkKnittingElementChange(ITableItemShapeMarkViewModel changedItem, UnionKeKeyOrId newValue, bool isGks)
        {
            TransactionManagerHelper.UseTransaction(TransactionId.ModifySchraegabkettung, () =>
            {
                // A Guid is assigned to a UnionKeyOrId property here, so this relies on an
                // implicit conversion from Guid. The result is the empty pattern reference that
                // marks the knitting element as the active content.
                changedItem.PatternElement = Guid.Empty;
                changedItem.MarkContentKind = MarkContentKind.KnittingElement;
                changedItem.KnittingElement = newValue;
                DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase.ShapeMarkBusiness.UpdateKnittingElementMirrorKind(changedItem);
            });

            if (isGks == false)
                FireSymbolViewChangeMessage(changedItem.SingleShapeDataViewModel.SingleShape);
        }

        #endregion HandleChange Symbol

        #region HandleChange ShapeElement

        #region HandleChange ShapeElement FillOptions

        /// <summary>
        /// Changes only the border element of a shape element's fill options. The fill element
        /// fields are left as they are. The guard skips the transaction and the message when the
        /// value is unchanged.
        /// </summary>
        public static void HandleShapeElementBorderKnittingElementChange(IShapeElementFillOptionsViewModel changedItem, UnionKeKeyOrId newValue, bool isGks)
        {
            if (changedItem.BorderElement != newValue)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ModifySchraegabkettung, () => changedItem.BorderElement = newValue);

                if (isGks == false)
                    FireSymbolViewChangeMessage(changedItem.ShapeElementDataViewModel.SingleShapeDataViewModel.SingleShape);
            }
        }

        /// <summary>
        /// Has no equality guard. The knitting element is written first and the pattern element is
        /// then reset to Guid.Empty, so only the knitting element stays active.
        /// </summary>
        public static void HandleShapeElementFillingKnittingElementChange(IShapeElementFillOptionsViewModel changedItem, UnionKeKeyOrId newValue, bool isGks)
        {
            TransactionManagerHelper.UseTransaction(TransactionId.ModifySchraegabkettung, () =>
            {
                changedItem.FillKnittingElement = newValue;
                changedItem.FillPatternElement = Guid.Empty;
                // changedItem.FillKind = FillKind.KnittingElement; (other version: FillKind here is plane or image)
            });

            if (isGks == false)
                FireSymbolViewChangeMessage(changedItem.ShapeElementDataViewModel.SingleShapeDataViewModel.SingleShape);
        }

        /// <summary>
        /// Mirror image of the knitting element fill handler. It writes the pattern element and
        /// resets the knitting element to an empty key built from Guid.Empty, both in one
        /// transaction.
        /// </summary>
        public static void HandleShapeElementFillingPatternElementChange(IShapeElementFillOptionsViewModel changedItem, UnionKeyOrId newValue, bool isGks)
        {
            TransactionManagerHelper.UseTransaction(TransactionId.ModifySchraegabkettung, () =>
            {
                changedItem.FillPatternElement = newValue;
                changedItem.FillKnittingElement = new UnionKeKeyOrId(Guid.Empty);
                // changedItem.FillKind = FillKind.PatternElement; (other version: FillKind here is plane or image)
            });

            if (isGks == false)
                FireSymbolViewChangeMessage(changedItem.ShapeElementDataViewModel.SingleShapeDataViewModel.SingleShape);
        }

        #endregion HandleChange ShapeElement FillOptions

        #region HandleChange ShapeElement DefaultShapeLineSettings

        /// <summary>
        /// Default-value handlers change only the shape element's default line settings. They
        /// publish no editor message and copy nothing to a mirrored line, and each uses a
        /// transaction id specific to the setting it changes.
        /// </summary>
        public static void HandleShapeElementDefaultBindOffKnittingElementChange(IDefaultShapeLineValuesViewModel changedItem, UnionKeKeyOrId newValue, bool isGks)
        {
            if (changedItem.BindOffKnittingElement != newValue)
                TransactionManagerHelper.UseTransaction(TransactionId.ModifyShapeElementDefaultValuesConnecting, () => changedItem.BindOffKnittingElement = newValue);
        }

        public static void HandleShapeElementDefaultFadeOutKnittingElementChange(IDefaultShapeLineValuesViewModel changedItem, UnionKeKeyOrId newValue, bool isGks)
        {
            // The guard compares only the knitting slot. A change there resets the default
            // fade-out pattern slot to default(UnionKeyOrId) in the same transaction.
            if (changedItem.FadeOutFillingUnionKeyOrId != newValue)
                TransactionManagerHelper.UseTransaction(TransactionId.ModifyShapeElementDefaultValuesFadeout, () =>
                    {
                        changedItem.FadeOutFillingPatternElementKeyOrId = default(UnionKeyOrId);
                        changedItem.FadeOutFillingUnionKeyOrId = newValue;
                    });
        }

        public static void HandleShapeElementDefaultFadeOutPatternElementChange(IDefaultShapeLineValuesViewModel changedItem, UnionKeyOrId newValue, bool isGks)
        {
            // Reverse of the previous handler: a changed pattern element resets the default
            // fade-out knitting slot to default(UnionKeKeyOrId) first.
            if (changedItem.FadeOutFillingPatternElementKeyOrId != newValue)
                TransactionManagerHelper.UseTransaction(TransactionId.ModifyShapeElementDefaultValuesFadeout, () =>
                    {
                        changedItem.FadeOutFillingUnionKeyOrId = default(UnionKeKeyOrId);
                        changedItem.FadeOutFillingPatternElementKeyOrId = newValue;
                    });
        }

        public static void HandleShapeElementDefaultFadeOutJacquardKnittingElementChange(IDefaultShapeLineValuesViewModel changedItem, UnionKeKeyOrId newValue, bool isGks)
        {
            // The default Jacquard filling is independent of the two fade-out slots and clears
            // neither.
            if (changedItem.JacquardFillingUnionKeyOrId != newValue)
                TransactionManagerHelper.UseTransaction(TransactionId.ModifyShapeElementDefaultValuesJacquard, () => changedItem.JacquardFillingUnionKeyOrId = newValue);
        }

        /// <summary>
        /// Besides storing the new multi-step narrowing element, this checks that the stored
        /// overlap width is still one the new element's module allows, all within one transaction.
        /// </summary>
        public static void HandleShapeElementDefaultMultiStepNarrowingKnittingElementChange(IDefaultShapeLineValuesViewModel changedItem, UnionKeKeyOrId newValue, bool isGks)
        {
            if (changedItem.MultiStepNarrowingFillingUnionKeyOrId != newValue)
                TransactionManagerHelper.UseTransaction(TransactionId.ModifyShapeElementDefaultValuesMultiStepNarrowing, () =>
                {
                    changedItem.MultiStepNarrowingFillingUnionKeyOrId = newValue;
                    // The check applies only when the knitting action of the new element is an
                    // IModuleViewModelBase, and only the first regionized module is consulted.
                    // Without a module, the width stays as it is.
                    if (changedItem.MultiStepNarrowingKnittingElementIdentifierViewModel.KnittingActionViewModel is IModuleViewModelBase multiStepNarrowingModuleViewModelBase)
                    {
                        var moduleViewModelBase = multiStepNarrowingModuleViewModelBase.RegionizedModuleViewModels.FirstOrDefault();
                        if (moduleViewModelBase != null)
                        {
                            var possibleValues = moduleViewModelBase.ModuleNarrowingInfoViewModel.PossibleShapeOverlapWidthNarrowing;
                            // Example: the module allows the widths {2, 4} and the current width
                            // is 3. Contains is false, so the width becomes 2. If the current
                            // width is 4, it is kept. If the list is empty, FirstOrDefault gives
                            // the element type's default value.
                            if (possibleValues.Contains(changedItem.MultiStepNarrowingShapeOverlapWidthNarrowing) == false)
                            {
                                changedItem.MultiStepNarrowingShapeOverlapWidthNarrowing = possibleValues.FirstOrDefault();
                            }
                        }
                    }
                });
        }

        public static void HandleShapeElementDefaultNarrowingKnittingElementChange(IDefaultShapeLineValuesViewModel changedItem, UnionKeKeyOrId newValue, bool isGks)
        {
            // Single-step narrowing default. Unlike the multi-step handler, it does not revalidate
            // any related value.
            if (changedItem.NarrowingFillingUnionKeyOrId != newValue)
                TransactionManagerHelper.UseTransaction(TransactionId.ModifyShapeElementDefaultValuesNarrowing, () => changedItem.NarrowingFillingUnionKeyOrId = newValue);
        }

        public static void HandleShapeElementDefaultWideningKnittingElementChange(IDefaultShapeLineValuesViewModel changedItem, UnionKeKeyOrId newValue, bool isGks)
        {
            // Single-step widening default. It has a plain guarded assignment under its own
            // transaction id.
            if (changedItem.WideningFillingUnionKeyOrId != newValue)
                TransactionManagerHelper.UseTransaction(TransactionId.ModifyShapeElementDefaultValuesWidening, () => changedItem.WideningFillingUnionKeyOrId = newValue);
        }

        public static void HandleShapeElementDefaultMultiStepWideningKnittingElementChange(IDefaultShapeLineValuesViewModel changedItem, UnionKeKeyOrId newValue, bool isGks)
        {
            // Multi-step widening default. Unlike multi-step narrowing, it does not check any
            // overlap width.
            if (changedItem.MultiStepWideningFillingUnionKeyOrId != newValue)
                TransactionManagerHelper.UseTransaction(TransactionId.ModifyShapeElementDefaultValuesMultiStepWidening, () => changedItem.MultiStepWideningFillingUnionKeyOrId = newValue);
        }

        #endregion HandleChange ShapeElement DefaultShapeLineSettings

        #endregion HandleChange ShapeElement

        #region Private Methods

        /// <summary>
        /// Shared by the shape line, mark and fill handlers. It publishes a
        /// ShapeEditorChangeInfoMessage for the whole single shape, so subscribers refresh that
        /// shape as one unit and not just the changed item.
        /// </summary>
        private static void FireSymbolViewChangeMessage(ISingleShapeData singleShape)
        {
            EventAggregator.Publish(new ShapeEditorChangeInfoMessage(singleShape));
        }

        #endregion Private Methods

        #region HandleChange FabricPiece

        /// <summary>
        /// Fabric piece handlers take no isGks flag and publish no editor message. The using block
        /// ends the TransactionUnit when the block exits, including when an exception is thrown.
        /// </summary>
        public static void HandleFabricPieceDoublingKnittingElementChange(ITableItemFabricPieceViewModel changedItem, UnionKeKeyOrId newValue)
        {
            if (changedItem.StartDataRefViewModel.DoublingElementKeyOrId != newValue)
            {
                using (new TransactionUnit(TransactionId.RemodifyFabricPieceStart, true))
                {
                    changedItem.StartDataRefViewModel.DoublingElementKeyOrId = newValue;
                    // UpdateFabricPieceStartData is called after the assignment, so it works from
                    // the new doubling element.
                    DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase.FabricPieceBusiness.UpdateFabricPieceStartData(changedItem);
                }
            }
        }

        /// <summary>
        /// Same flow as the doubling handler, but for the inverse doubling element. Both pass
        /// through the same start data update.
        /// </summary>
        public static void HandleFabricPieceInverseDoublingKnittingElementChange(ITableItemFabricPieceViewModel changedItem, UnionKeKeyOrId newValue)
        {
            if (changedItem.StartDataRefViewModel.InverseDoublingElementKeyOrId != newValue)
            {
                using (new TransactionUnit(TransactionId.RemodifyFabricPieceStart, true))
                {
                    changedItem.StartDataRefViewModel.InverseDoublingElementKeyOrId = newValue;
                    DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase.FabricPieceBusiness.UpdateFabricPieceStartData(changedItem);
                }
            }
        }

        /// <summary>
        /// For protection rows, the business call names the single property that changed, rather
        /// than updating the whole start data.
        /// </summary>
        public static void HandleFabricPieceProtectionRowsWithoutCombKnittingElementChange(ITableItemFabricPieceViewModel changedItem, UnionKeKeyOrId newValue)
        {
            if (changedItem.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction != newValue)
            {
                using (new TransactionUnit(TransactionId.RemodifyFabricPieceProtectionRows, true))
                {
                    changedItem.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction = newValue;
                    DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase.FabricPieceBusiness.UpdateFabricPieceProperty(changedItem, ProtectionRowsRefProperties.WithoutCombKnittingElementOrNeedleAction);
                }
            }
        }

        /// <summary>
        /// Same flow as the without-comb handler, but for the with-comb knitting element or needle
        /// action.
        /// </summary>
        public static void HandleFabricPieceProtectionRowsWithCombKnittingElementChange(ITableItemFabricPieceViewModel changedItem, UnionKeKeyOrId newValue)
        {
            if (changedItem.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction != newValue)
            {
                using (new TransactionUnit(TransactionId.RemodifyFabricPieceProtectionRows, true))
                {
                    changedItem.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = newValue;
                    DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase.FabricPieceBusiness.UpdateFabricPieceProperty(changedItem, ProtectionRowsRefProperties.WithCombKnittingElementOrNeedleAction);
                }
            }
        }

        /// <summary>
        /// Has no equality guard. The knitting element or needle action is written, the pattern
        /// element is reset to Guid.Empty, and then only the knitting element property is reported
        /// to the business layer.
        /// </summary>
        public static void HandleFabricPieceFillKnittingElementChange(ITableItemFabricPieceViewModel changedItem, UnionKeKeyOrId newValue)
        {
            using (new TransactionUnit(TransactionId.ModifySchraegabkettung, true))
            {
                changedItem.FillKnittingElementOrNeedleAction = newValue;
                changedItem.FillPatternElement = Guid.Empty;
                DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase.FabricPieceBusiness.UpdateFabricPieceProperty(changedItem, TableItemRefFabricPieceProperties.FillKnittingElementOrNeedleAction);
            }
        }

        /// <summary>
        /// Writes the pattern element and resets the knitting element to an empty key. Only
        /// FillPatternElement is reported to the business layer.
        /// </summary>
        public static void HandleFabricPieceFillPatternElementChange(ITableItemFabricPieceViewModel changedItem, UnionKeyOrId newValue)
        {
            using (new TransactionUnit(TransactionId.ModifySchraegabkettung, true))
            {
                changedItem.FillPatternElement = newValue;
                changedItem.FillKnittingElementOrNeedleAction = new UnionKeKeyOrId(Guid.Empty);
                DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase.FabricPieceBusiness.UpdateFabricPieceProperty(changedItem, TableItemRefFabricPieceProperties.FillPatternElement);
            }
        }

        #endregion HandleChange FabricPiece

        #region HandleChange KnittingRange

        public static void HandleKnittingRangeFillKnittingElementChange(ITableItemKnittingRangeViewModel changedItem, UnionKeKeyOrId newValue)
        {
            using (new TransactionUnit(TransactionId.ModifyKnittingRangeFill, true))
            {
                // Setting FillId clears the pattern element, so a knitting range holds at most one
                // fill kind. The update names only the FillId property.
                changedItem.FillId = newValue;
                changedItem.FillPatternElementKeyOrId = Guid.Empty;
                DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase.KnittingRangeBusiness.UpdateKnittingRange(changedItem, TableItemRefKnittingRangeProperties.FillId);
            }
        }

        /// <summary>
        /// Reverse of the previous handler: the pattern element is written, FillId is reset to an
        /// empty key, and only FillPatternElementKeyOrId is reported.
        /// </summary>
        public static void HandleKnittingRangeFillPatternElementChange(ITableItemKnittingRangeViewModel changedItem, UnionKeyOrId newValue)
        {
            using (new TransactionUnit(TransactionId.ModifyKnittingRangeFill, true))
            {
                changedItem.FillPatternElementKeyOrId = newValue;
                changedItem.FillId = new UnionKeKeyOrId(Guid.Empty);
                DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase.KnittingRangeBusiness.UpdateKnittingRange(changedItem, TableItemRefKnittingRangeProperties.FillPatternElementKeyOrId);
            }
        }

        /// <summary>
        /// ColorArrangementKey is cast to UnionKeKeyOrId so that it can be compared with the new
        /// value. An equal value opens no transaction.
        /// </summary>
        public static void HandleKnittingRangeColorArrangementKnittingElementChange(ITableItemKnittingRangeViewModel changedItem, UnionKeKeyOrId newValue)
        {
            if ((UnionKeKeyOrId)changedItem.ColorArrangementKey != newValue)
            {
                using (new TransactionUnit(TransactionId.ModifyKnittingRangeFill, true))
                {
                    // An id is resolved through the repository collection. If it does not resolve
                    // to an IColorArrangementRepositoryViewModel, the cast yields null and the key
                    // stays as it was.
                    if (newValue.IsId)
                    {
                        var item = changedItem.TableKnittingRangeViewModel.PatternProjectDataViewModel
                            .RepositoryCollectionViewModel.GetKnittingActionItemViewModel(newValue)
                            as IColorArrangementRepositoryViewModel;

                        if (item is not null)
                        {
                            IColorArrangementData editingColorArrangementData = item.RepositoryColorArrangement.ColorArrangementData;

                            // Sicherstellung, dass die Standard-Farbordnung gefunden wird, auch wenn diese nicht über einen Rohteil in den Arbeitsbereich geholt wurde
                            var colorArrangeElementCollectionViewModel = changedItem.ShapeCollectionViewModel.PatternProjectDataViewModel.ColorArrangementCollectionViewModel;
                            // The repository arrangement is localized against the project's color
                            // arrangement collection. If localization yields null, the key is not
                            // changed, even though the transaction was opened.
                            DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeColorArrangement(editingColorArrangementData, colorArrangeElementCollectionViewModel.ColorArrangementCollection, out var localizedColorArrangement, true);

                            if (localizedColorArrangement != null)
                            {
                                // Keys built from a localized repository arrangement always use
                                // AllNeedles technology and Original mirroring, whatever the repository
                                // item carries.
                                KnittingTechnology knittingTechnology = KnittingTechnology.AllNeedles;
                                MirrorKind mirrorKind = MirrorKind.Original;

                                // The new key is built from the key of the localized arrangement,
                                // not from the repository id that was passed in.
                                changedItem.ColorArrangementKey = new KeKey16(localizedColorArrangement.Key, knittingTechnology, mirrorKind);
                            }
                        }
                    }
                    else
                    {
                        // A plain key keeps its own technology and mirror kind where it has them.
                        // Missing parts fall back to AllNeedles and Original, the same defaults as in
                        // the id branch.
                        KnittingTechnology knittingTechnology = KnittingTechnology.AllNeedles;
                        if (newValue.KnittingTechnology.HasValue)
                        {
                            knittingTechnology = newValue.KnittingTechnology.Value;
                        }

                        MirrorKind mirrorKind = MirrorKind.Original;
                        if (newValue.MirrorKind.HasValue)
                        {
                            mirrorKind = newValue.MirrorKind.Value;
                        }

                        changedItem.ColorArrangementKey = new KeKey16(newValue.Key, knittingTechnology, mirrorKind);
                    }

                    // (other version: TableItemRefKnittingRangeProperties holds no ColorArrangementKey, and UpdateKnittingRange has no arm for it)
                    // DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase.KnittingRangeBusiness.UpdateKnittingRange(changedItem, TableItemRefKnittingRangeProperties.ColorArrangementKey);
                }
            }
        }

        #endregion HandleChange KnittingRange
    }
}
