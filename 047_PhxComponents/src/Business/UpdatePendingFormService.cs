/*
 * Keeps pending forms in step with the shapes they come from. Each registration adds a change
 * listener for the form and a planned rasterize item for the shape, with a reference count per
 * technique (1x1 or all needles). Change events mark an item forced or not and trigger it, and
 * removing the last reference on both techniques closes the listener and drops the item.
 * UpdateForm rasterizes through an existing item, or else builds the form synchronously from a
 * clone of the shape. It then pads or trims start rows, stores the result on the pending form and
 * copies narrowing, widening and metadata back to the shape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using FormsData = Phx.Components.Data.PatternData.Pattern;
using PatternData = Phx.Components.Data.PatternData;
using Shapes = Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.Business
{
    internal class UpdatePendingFormService : IUpdatePendingFormService
    {
        /// <summary>
        /// Static, so every instance shares one write gate; LockUpdate and UnlockUpdate must pair
        /// on the same thread, as ReaderWriterLockSlim ties a write lock to its owning thread.
        /// </summary>
        public static ReaderWriterLockSlim ReadWriteLock = new ReaderWriterLockSlim();
        #region field

        /// <summary>
        /// Also serves as the lock object guarding both lists and each item's flags and counters.
        /// </summary>
        private readonly List<SingleShapeListener> singleShapeListeners = new List<SingleShapeListener>();
        private readonly List<PlannedRasterizeItem> rasterizeItems = new List<PlannedRasterizeItem>();

        #endregion field

        #region method

        public void LockUpdate()
        {
            ReadWriteLock.EnterWriteLock();
        }

        public void UnlockUpdate()
        {
            ReadWriteLock.ExitWriteLock();
        }

        public void RegisterSingleShape(Shapes.ISingleShapeData singleShape, FormsData.IPendingFormData pendingForm, bool is1x1Technic)
        {
            lock (singleShapeListeners)
            {
                // Every call adds a new listener and a new item, even for a shape and form already
                // registered, so each item starts with a count of 1 for its technique.
                var shapeListener = new SingleShapeListener(pendingForm);
                shapeListener.ChangeDetected += OnChangeDetected;
                singleShapeListeners.Add(shapeListener);

                var hasToRasterize = false;
                var rasterizeItem = new PlannedRasterizeItem(singleShape);
                if (is1x1Technic is false)
                {
                    rasterizeItem.IsAllNeedles = true;
                    rasterizeItem.ReferenceCounterAllNeedles++;

                    // The rasterize is queued only when the form has never been rastered or its
                    // stored watermark lags the shape collection's; UpdateForm refreshes that
                    // watermark when the state is unchanged.
                    if (pendingForm.RasteredForm == null || pendingForm.RasteredForm.StateData.Watermark != singleShape.ShapeCollection.ModificationWatermark)
                        hasToRasterize = true;
                }
                else
                {
                    rasterizeItem.Is1x1Technic = true;
                    rasterizeItem.ReferenceCounter1x1Technic++;

                    if (pendingForm.RasteredForm == null || pendingForm.RasteredForm.StateData.Watermark != singleShape.ShapeCollection.ModificationWatermark) 
                        hasToRasterize = true;
                }
                rasterizeItems.Add(rasterizeItem);

                if (hasToRasterize) rasterizeItem.Trigger();
            }
        }

        public void UnregisterSingleShape(Shapes.ISingleShapeData singleShape, FormsData.IPendingFormData pendingForm, bool is1x1Technic)
        {
            lock (singleShapeListeners)
            {
                // Only the first item for the shape registered for this technique is decremented.
                // Returning while a count is still above zero keeps the listener and item alive
                // for the other users.
                var rasterizeItem = rasterizeItems.FirstOrDefault(rasterizeItem => rasterizeItem.SingleShape == singleShape && (is1x1Technic ? rasterizeItem.Is1x1Technic : rasterizeItem.IsAllNeedles));
                if (rasterizeItem != null)
                {
                    if (is1x1Technic)
                    {
                        rasterizeItem.ReferenceCounter1x1Technic--;
                        if (rasterizeItem.ReferenceCounter1x1Technic > 0)
                        {
                            return;
                        }
                        rasterizeItem.Is1x1Technic = false;
                    }
                    else
                    {
                        rasterizeItem.ReferenceCounterAllNeedles--;
                        if (rasterizeItem.ReferenceCounterAllNeedles > 0)
                        {
                            return;
                        }
                        rasterizeItem.IsAllNeedles = false;
                    }
                    
                    // The listener and item are removed only once neither technique still uses the
                    // item.
                    if (rasterizeItem.Is1x1Technic is false && rasterizeItem.IsAllNeedles is false)
                    {
                        var shapeListener = singleShapeListeners.FirstOrDefault(shapeListener => shapeListener.SingleShape == singleShape && shapeListener.PendingForm == pendingForm);
                        if (shapeListener != null)
                        {
                            shapeListener.ChangeDetected -= OnChangeDetected;
                            shapeListener.Close();
                            singleShapeListeners.Remove(shapeListener);

                            // Runs while the lock is held; it removes the first item for this
                            // shape with both flags cleared, normally the one just cleared.
                            CancelRasterize(singleShape);
                        }
                    }
                }
            }
        }

        public void UpdateForm(Shapes.ISingleShapeData singleShape, FormsData.IPendingFormData pendingForm, bool is1x1Technic)
        {
            lock (singleShapeListeners)
            {
                // Any item for the shape, whatever its technique, takes over; the rasterize then
                // runs through it, and the pendingForm and is1x1Technic arguments are not used on
                // this path.
                var rasterizeItem = rasterizeItems.FirstOrDefault(rasterizeItem => rasterizeItem.SingleShape == singleShape);
                if (rasterizeItem != null)
                {
                    rasterizeItem.DoRasterize(false);
                    return;
                }
            }

            // Work is done on a clone with used flags disabled, so the live shape changes only
            // through the explicit copy-backs at the end.
            var cloneShape = singleShape.PhxClone();
            cloneShape.DisableUsedFlags();

            var stateComparer = DependencyInjectionFactory.GetInstance<Native.NativeExtensions.IStateComparer>();
            // Element creation and row changes run with the transaction paused and are resumed
            // after the lock block.
            Data.TransactionManagerInstance.PauseTransaction();
            var patternElementData = singleShape.PatternProject.PatternElementCollection.CreatePatternElement();
            var shapeToForm = DependencyInjectionFactory.GetInstance<IShapeToForm>();

            // Serializes form creation and row padding across threads calling this instance.
            lock (this)
            {
                shapeToForm.CreateFormForPending(cloneShape, pendingForm.StartDataForRasterize, pendingForm.StartDataForRasterizeSource, pendingForm.PickupAfterPressOffForRasterize, patternElementData, singleShape.PatternProject, pendingForm.SinglePattern.Configuration, is1x1Technic);

                // Skipped during undo or redo, so replayed history is not changed by extra row
                // inserts or removals.
                if (DependencyInjectionFactory.GetInstance<Data.ITransactionManager>().IsUndoRedoState is false)
                {
                    // let the pendingForm start at position 0,0
                    if (patternElementData.FormInfoCenter?.HeightOfStart > 0)
                    {
                        var singlePattern = pendingForm.SinglePattern;

                        // For example, a start height of 5 with the anchor at row 2 inserts 3
                        // marked rows at index 0, then rebinds the form to the row at the anchor's
                        // index.
                        if (pendingForm.RowOfAnchor.RowIndex < patternElementData.FormInfoCenter.HeightOfStart)
                        {
                            var rows = new PatternData.State.IRowData[patternElementData.FormInfoCenter.HeightOfStart - pendingForm.RowOfAnchor.RowIndex];

                            for (int rowIndex = 0; rowIndex < rows.Length; rowIndex++)
                            {
                                rows[rowIndex] = singlePattern.DesignState.CreateUnattachedRow(false);
                                rows[rowIndex].IsInsertedForStartInPendingForm = true;
                            }

                            if (false /* singlePattern.KnittingTechnology == PatternData.KnittingTechnology.KnittingTechnologyF2F: other version */)
                            {
                                foreach (var row in rows)
                                {
                                    var needleActionFront = row.GetOrDefault<PatternData.State.INeedleDataNeedleActionFront>(PatternData.State.NeedleDataKind.NeedleActionFront).GetWriteable();
                                    var needleActionRear = row.GetOrDefault<PatternData.State.INeedleDataNeedleActionRear>(PatternData.State.NeedleDataKind.NeedleActionRear).GetWriteable();
                                    for (int i = 0; i < needleActionFront.Length; i++)
                                    {
                                        if (i % 2 == 1)
                                        {
                                            // other version: needleActionFront[i] = PatternData.State.NeedleActionId.AktionH_BFL;
                                            // other version: needleActionRear[i] = PatternData.State.NeedleActionId.AktionH_NOP;
                                        }
                                    }
                                    row.Set(PatternData.State.NeedleDataKind.NeedleActionFront, needleActionFront);
                                    row.Set(PatternData.State.NeedleDataKind.NeedleActionRear, needleActionRear);
                                }
                            }

                            // The inserted rows are marked IsInsertedForStartInPendingForm, which
                            // lets the trimming branch find them later.
                            singlePattern.DesignState.InsertRows(0, rows, false);
                            pendingForm.SetLocation(pendingForm.ColumnOfAnchor, singlePattern.DesignState.GetRowByIndex(pendingForm.RowOfAnchor.RowIndex));
                            singlePattern.DesignState.UpdateTransactionClient();
                        }
                        else
                        {
                            // Trimming runs only when this is the pattern's sole pending form, so
                            // rows another form may rely on stay. For example, 7 marked rows and a
                            // start height of 5 remove 2 rows from index 0.
                            if (singlePattern.PendingForms.Count == 1)
                            {
                                var removeRows = singlePattern.DesignState.Rows.Where(row => row.IsInsertedForStartInPendingForm).ToArray();
                                if (removeRows.Length > patternElementData.FormInfoCenter.HeightOfStart)
                                {
                                    singlePattern.DesignState.RemoveRows(0, removeRows.Length - patternElementData.FormInfoCenter.HeightOfStart);
                                    pendingForm.SetLocation(pendingForm.ColumnOfAnchor, singlePattern.DesignState.GetRowByIndex(pendingForm.RowOfAnchor.RowIndex));
                                    singlePattern.DesignState.UpdateTransactionClient();
                                }
                            }
                        }
                    }
                }
            }

            Data.TransactionManagerInstance.ResumeTransaction();

            // The result is stored only when the pending form belongs to this shape's key.
            if (pendingForm.SingleShapeKey.Key == singleShape.Key.Key)
            {
                // A differing state replaces the rastered form with a copy; an equal state keeps
                // it and only moves its watermark up, so RegisterSingleShape will not rasterize it
                // again.
                if (pendingForm.RasteredForm == null || stateComparer.Compare(pendingForm.RasteredForm.StateData, patternElementData.StateData) is false)
                {
                    pendingForm.RasteredForm = patternElementData.PhxClone();
                }
                else
                {
                    pendingForm.RasteredForm.StateData.Watermark = singleShape.ShapeCollection.ModificationWatermark;
                }
            }

            // Narrowing and widening steps computed on the clone are copied back only to lines of
            // the matching function type, and only when the clone produced at least one step.
            var tab = singleShape.TableShapeLine;
            foreach (var tabItem in cloneShape.TableShapeLine)
            {
                if (tab.ContainsKey(tabItem.Key))
                {
                    if (tab[tabItem.Key].ShapeLineFunctionType == Shapes.ShapeLineFunctionType.MultiStepNarrowing)
                    {
                        if (tabItem.MultiStepNarrowing.MultiStepNarrowingItems.Count > 0)
                        {
                            tabItem.MultiStepNarrowing.CopyTo(tab[tabItem.Key].MultiStepNarrowing);
                        }
                    }
                    if (tab[tabItem.Key].ShapeLineFunctionType == Shapes.ShapeLineFunctionType.MultiStepWidening)
                    {
                        if (tabItem.MultiStepWidening.MultiStepWideningItems.Count > 0)
                        {
                            tabItem.MultiStepWidening.CopyTo(tab[tabItem.Key].MultiStepWidening);
                        }
                    }
                }
            }
            cloneShape.MetaData.CopyTo(singleShape.MetaData);
        }

        public bool IsSingleShapeRegistered(Shapes.ISingleShapeData singleShape, bool is1x1Technic)
        {
            lock (singleShapeListeners)
            {
                // Matches on the 1x1 flag alone, so passing false matches any item without that
                // flag.
                var item = rasterizeItems.Any(_item => _item.SingleShape == singleShape && _item.Is1x1Technic == is1x1Technic);
                return item;
            }
        }

        /// <summary>
        /// Runs under the listener lock and reads the shared item list. The bool from the event
        /// sets whether the rasterize is forced.
        /// </summary>
        private void OnChangeDetected(object? sender, (Shapes.ISingleShapeData, bool) data)
        {
            lock (singleShapeListeners)
            {
                // Takes the first item for the shape whatever its technique, so other items for
                // the same shape are not triggered.
                var item = rasterizeItems.FirstOrDefault(a => a.SingleShape == data.Item1);
                if (item != null)
                {
                    item.IsForced = data.Item2;
                    item.Trigger();
                }
            }
        }

        private void CancelRasterize(Shapes.ISingleShapeData singleShape)
        {
            // Only items with both technique flags cleared are removed; items still in use by
            // either technique stay in the list.
            var item = rasterizeItems.FirstOrDefault(a => a.SingleShape == singleShape && a.Is1x1Technic is false && a.IsAllNeedles is false);
            if (item != null)
            {
                rasterizeItems.Remove(item);
            }
        }
        #endregion method
    }
}
