/*
 * Rebuilds the rastered forms of the pending forms that belong to one shape, either on a
 * background task or on the caller's thread. Trigger starts DoRasterize on a task, or, when a task
 * is already set, raises a flag. That flag makes the running loop abandon its pass, wait a
 * configured delay and start over. Each pass works on a clone of the shape, creates a new form for
 * every pending form of that shape in the patterns whose knitting technology is enabled, adjusts
 * the leading start rows of the design, and keeps or replaces the previous rastered form. Only a
 * pass that completes copies the clone's fill options, shape lines, marks and metadata back to the
 * shape, and Cleanup disposes a finished task.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Native.NativeExtensions;

namespace Phx.Components.Business
{
    /// <summary>
    /// Holds one shape plus flags choosing which knitting technologies to rasterize; Trigger,
    /// DoRasterize and Cleanup share pendingTask and newTriggered.
    /// </summary>
    internal class PlannedRasterizeItem : ICleanup
    {
        private readonly ISingleShapeData singleShape;
        /// <summary>
        /// Task started by Trigger; while it is set, Trigger only raises newTriggered instead of
        /// starting another task. The finally block of every pass of DoRasterize sets it back to
        /// null.
        /// </summary>
        private Task pendingTask;
        /// <summary>
        /// Set by Trigger while a task is set. DoRasterize polls it to abandon a pass after the
        /// current pending form, and at the top of its loop clears it and waits the configured
        /// delay before the next pass.
        /// </summary>
        private bool newTriggered;

        public PlannedRasterizeItem(ISingleShapeData singleShape)
        {
            this.singleShape = singleShape;
        }

        public ISingleShapeData SingleShape => singleShape;

        /// <summary>
        /// When true, patterns with KnittingTechnology.AllNeedles are rasterized by DoRasterize.
        /// </summary>
        public bool IsAllNeedles { get; set; }

        /// <summary>
        /// When true, patterns with KnittingTechnology.OneXOne are rasterized; their forms are
        /// created with the 1x1 flag and their inserted start rows get special front needle
        /// actions.
        /// </summary>
        public bool Is1x1Technic { get; set; }

        public int ReferenceCounterAllNeedles { get; set; }

        public int ReferenceCounter1x1Technic { get; set; }

        /// <summary>
        /// Makes DoRasterize replace every rastered form even when it equals the new one; it is
        /// cleared only after a pass completes, so an abandoned or failing pass leaves it set.
        /// </summary>
        public bool IsForced { get; set; }

        public void Trigger()
        {
            if (this.pendingTask == null)
            {
                // The task calls DoRasterize(true), so it takes the write lock of
                // UpdatePendingFormService itself.
                this.pendingTask = Task.Factory.StartNew(() => { this.DoRasterize(true); });
            }
            else
            {
                this.newTriggered = true;
            }
        }


        /// <summary>
        /// Runs passes until one completes with no new trigger pending. With isAsynchron true each
        /// pass holds the write lock of UpdatePendingFormService; with false no lock is taken here.
        /// A missing pattern collection ends the loop, and the finally block still resumes
        /// transactions.
        /// </summary>
        public void DoRasterize(bool isAsynchron)
        {
            int timeout;
            try
            {
                var settingsReader = new System.Configuration.AppSettingsReader();
                // Delay in milliseconds read from the appSettings key FormUpdateTimeout; any read
                // or conversion failure falls back to 1000.
                timeout = (int)settingsReader.GetValue("FormUpdateTimeout", typeof(int));
            }
            catch
            {
                timeout = 1000;
            }
            while (true)
            {
                // True when a trigger arrived since the flag was last cleared; the delay lets
                // further triggers gather before the next pass rebuilds everything.
                if (this.newTriggered)
                {
                    this.newTriggered = false;
                    Thread.Sleep(timeout);
                }

                // Tells the finally block whether it still owes a ResumeTransaction call.
                var transactionPaused = false;
                try
                {
                    if (isAsynchron)
                    {
                        UpdatePendingFormService.ReadWriteLock.EnterWriteLock();
                    }

                    // Transactions stay paused while design rows and forms are rebuilt. They are
                    // resumed after the pattern loop, or in the finally block when the pass stops
                    // early or fails; a restart keeps them paused for the next pass.
                    TransactionManagerInstance.PauseTransaction();
                    transactionPaused = true;
                    var comparer = DependencyInjectionFactory.GetInstance<IStateComparer>();
                    EvidenceMessageDataComparer cmpEvidenceMsg = new EvidenceMessageDataComparer();
                    // Forms are built from this clone with its used flags disabled; values the
                    // builder changes in it reach the real shape only through the copy-back after
                    // a complete pass.
                    var tempClone = this.singleShape.PhxClone();
                    tempClone.DisableUsedFlags();
                   
                    if (this.singleShape.PatternProject.PatternCollection == null)
                    {
                        // Leaves the while loop; the finally block still resumes transactions,
                        // clears pendingTask and releases the lock.
                        break;
                    }

                    var restartRasterize = false;

                    foreach (var patternOrder in this.singleShape.PatternProject.PatternCollection.Orders)
                    {
                        foreach (var singlePattern in patternOrder.SinglePatterns)
                        {
                            // Only patterns whose technology matches an enabled flag are handled;
                            // with both flags false the pass changes no forms or rows but still
                            // copies the clone back.
                            if ((this.IsAllNeedles && singlePattern.KnittingTechnology == KnittingTechnology.AllNeedles)
                                || (this.Is1x1Technic && singlePattern.KnittingTechnology == KnittingTechnology.OneXOne))
                            {
                                //Ermittle den jeweiligen PendingForm
                                foreach (var pendingForm in singlePattern.PendingForms)
                                {
                                    // A pattern can hold pending forms of several shapes; only
                                    // those keyed to this shape are rebuilt.
                                    if (pendingForm.SingleShapeKey.Key == this.singleShape.Key.Key)
                                    {
                                        // A fresh element is created for every matching pending
                                        // form on each pass; CreateFormForPending fills it from
                                        // the clone, the pending form's start and pickup data, and
                                        // the pattern configuration.
                                        var newForm =
                                            this.singleShape.PatternProject.PatternElementCollection.CreatePatternElement();
                                        DependencyInjectionFactory.GetInstance<IShapeToForm>().CreateFormForPending(tempClone,
                                            pendingForm.StartDataForRasterize, pendingForm.StartDataForRasterizeSource, pendingForm.PickupAfterPressOffForRasterize, newForm,
                                            this.singleShape.PatternProject, singlePattern.Configuration,
                                            singlePattern.KnittingTechnology ==
                                            KnittingTechnology.OneXOne);

                                        // add/remove rows equal Height of Start 
                                        if (!DependencyInjectionFactory.GetInstance<ITransactionManager>()
                                                .IsUndoRedoState && newForm != null)
                                        {
                                            // A null FormInfoCenter makes the lifted comparison
                                            // false, so nothing is inserted or removed; the
                                            // enclosing check also skips all row edits while the
                                            // transaction manager is in an undo/redo state.
                                            if (newForm.FormInfoCenter?.HeightOfStart > 0)
                                            {
                                                // The anchor needs at least HeightOfStart rows above
                                                // it. For example, HeightOfStart 5 with the anchor
                                                // at index 2 gives 3 new rows.
                                                if (pendingForm.RowOfAnchor.RowIndex < newForm.FormInfoCenter.HeightOfStart)
                                                {

                                                    var RowsToInsert = new IRowData[newForm.FormInfoCenter.HeightOfStart - pendingForm.RowOfAnchor.RowIndex];
                                                    for (int i = 0; i < RowsToInsert.Length; i++)
                                                    {
                                                        RowsToInsert[i] = singlePattern.DesignState.CreateUnattachedRow(false);
                                                        // The flag marks rows added for a start, so later
                                                        // passes can count and remove them.
                                                        RowsToInsert[i].IsInsertedForStartInPendingForm = true;
                                                    }

                                                    // MissingLongJack for 1x1 waten 
                                                    if (singlePattern.KnittingTechnology == KnittingTechnology.OneXOne)
                                                    {
                                                        // In 1x1 technique every odd needle index of the
                                                        // front actions is set to NeedleActionId.Not, for
                                                        // example needles 1, 3 and 5, while even needles
                                                        // keep their action; the rear actions are written
                                                        // back unchanged.
                                                        foreach (var RowToInsert in RowsToInsert)
                                                        {
                                                            var actions = RowToInsert.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                                                            var actionsRear = RowToInsert.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();

                                                            for (int i = 0; i < actions.Length; i++)
                                                            {
                                                                if (i % 2 == 1)
                                                                {
                                                                    actions[i] = NeedleActionId.Not; // NoKnit of another version
                                                                    // other version: actionsRear[i] = NeedleActionId.MoveToFromFront;
                                                                }
                                                            }
                                                            RowToInsert.Set(NeedleDataKind.NeedleActionFront, actions);
                                                            RowToInsert.Set(NeedleDataKind.NeedleActionRear, actionsRear);
                                                        }
                                                    }

                                                    // The start rows are placed at the top of the
                                                    // design, before the existing rows.
                                                    singlePattern.DesignState.InsertRows(0, RowsToInsert, false);

                                                    //Wird durch Rows.Add des EVPhxComModule zurückgesetzt
                                                    pendingForm.SetLocation(pendingForm.ColumnOfAnchor, singlePattern.DesignState.GetRowByIndex(pendingForm.RowOfAnchor.RowIndex));
                                                    // Called after every row insertion or removal in
                                                    // this method.
                                                    singlePattern.DesignState.UpdateTransactionClient();
                                                }
                                                else if (singlePattern.PendingForms.Count == 1)
                                                {
                                                    // Surplus start rows are trimmed here only when the
                                                    // pattern has a single pending form. For example, 7
                                                    // flagged rows with HeightOfStart 4 remove the first
                                                    // 3 rows; with several pending forms the trimming
                                                    // happens after this loop.
                                                    var rowsForStart = singlePattern.DesignState.Rows.Where(row => row.IsInsertedForStartInPendingForm).ToArray();
                                                    if (rowsForStart.Length > newForm.FormInfoCenter.HeightOfStart)
                                                    {
                                                        singlePattern.DesignState.RemoveRows(0, rowsForStart.Length - newForm.FormInfoCenter.HeightOfStart);

                                                        //Wird durch Rows.Remove des EVPhxComModule zurückgesetzt
                                                        pendingForm.SetLocation(pendingForm.ColumnOfAnchor, singlePattern.DesignState.GetRowByIndex(pendingForm.RowOfAnchor.RowIndex));
                                                        singlePattern.DesignState.UpdateTransactionClient();
                                                    }
                                                }
                                            }
                                        }

                                        // raus, wenn in der Zwischenzeit rastert wieder getriggert wurde
                                        if (this.newTriggered)
                                        {
                                            // Checked after each rebuilt pending form and before
                                            // its rastered form is replaced, so the new form of an
                                            // abandoned pass is discarded; the breaks below leave
                                            // the pattern and order loops as well.
                                            restartRasterize = true;
                                            break;
                                        }

                                        // keine Änderung des vorhandenen Rastervorgangs
                                        var isEvidenceMsgEqual = (pendingForm.RasteredForm != null && pendingForm.RasteredForm.StateData.EvidenceMessages.SequenceEqual(newForm.StateData.EvidenceMessages, cmpEvidenceMsg));
                                        // The new form replaces the old one when there is none,
                                        // the pass is forced, the evidence messages differ or the
                                        // state comparer reports a difference. Otherwise the old
                                        // form stays and only its watermark moves to the shape
                                        // collection's current one.
                                        if (pendingForm.RasteredForm == null || this.IsForced || !isEvidenceMsgEqual || !comparer.Compare(pendingForm.RasteredForm.StateData, newForm.StateData))
                                        {
                                            pendingForm.RasteredForm = newForm;
                                        }
                                        else
                                        {
                                            pendingForm.RasteredForm.StateData.Watermark = this.singleShape.ShapeCollection.ModificationWatermark;
                                        }
                                    }
                                }
                                if (restartRasterize)
                                {
                                    break;
                                }
                                // With several pending forms, the limit is the smallest anchor
                                // index minus start height over the rastered forms that have a
                                // start. For example, anchors 10 and 8 with heights 4 and 5 give 6
                                // and 3, so flagged rows at indices 0 to 2 are removed and
                                // unflagged rows there stay.
                                if (singlePattern.PendingForms.Count > 1)
                                {
                                    // Bleiben noch Rows auf Design, die vom PendingForm der Grundlage waren & in keinem anderen PendingForm verwendet werden -> löschen
                                    // Beginnen mit dem größten ermittelten RowNumber, 
                                    var maxRowIndex = int.MaxValue;
                                    foreach (var pendingForm in singlePattern.PendingForms)
                                    {

                                        if (pendingForm.RasteredForm?.FormInfoCenter?.HeightOfStart > 0)
                                        {
                                            maxRowIndex = Math.Min(maxRowIndex, pendingForm.RowOfAnchor.RowIndex - pendingForm.RasteredForm.FormInfoCenter.HeightOfStart);
                                        }
                                    }

                                    // int.MaxValue means no rastered form had a start, and a limit
                                    // of zero or below leaves no rows above the topmost start.
                                    if (maxRowIndex > 0 && maxRowIndex != int.MaxValue)
                                    {
                                        var rowsToRemove = new List<IRowData>();
                                        for (int i = 0; i < maxRowIndex; i++)
                                        {
                                            var row = singlePattern.DesignState.GetRowByIndex(i);
                                            if (row.IsInsertedForStartInPendingForm)
                                            {
                                                rowsToRemove.Add(row);
                                            }
                                        }
                                        singlePattern.DesignState.RemoveRows(rowsToRemove);
                                        singlePattern.DesignState.UpdateTransactionClient();
                                    }
                                }
                            }

                        }
                        if (restartRasterize)
                        {
                            break;
                        }
                    }

                    // raus, wenn in der Zwischenzeit rastert wieder getriggert wurde
                    if (restartRasterize)
                    {
                        transactionPaused = false;
                        // The continue still runs the finally block, which releases the lock and
                        // clears pendingTask; the copy-back below is skipped for this pass.
                        continue;
                    }

                    // Transactions resume before the shape itself is written, so the copy-back
                    // below runs with transactions active.
                    TransactionManagerInstance.ResumeTransaction();
                    transactionPaused = false;

                    foreach (var rasterElement in tempClone.AllShapeElements)
                    {
                        // First throws InvalidOperationException when the shape has no element
                        // with the clone element's key.
                        var shapeElement = this.singleShape.AllShapeElements.First(_element => _element.Key.Key == rasterElement.Key.Key);

                        // Each fill option is written only when it differs from the clone's value;
                        // the same pattern is used for all the copy-back below.
                        if (rasterElement.FillOptionsRef.BorderElement != shapeElement.FillOptionsRef.BorderElement)
                            shapeElement.FillOptionsRef.BorderElement = rasterElement.FillOptionsRef.BorderElement;
                        if (rasterElement.FillOptionsRef.FillElement != shapeElement.FillOptionsRef.FillElement)
                            shapeElement.FillOptionsRef.FillElement = rasterElement.FillOptionsRef.FillElement;
                        if (rasterElement.FillOptionsRef.FillPatternElement != shapeElement.FillOptionsRef.FillPatternElement)
                            shapeElement.FillOptionsRef.FillPatternElement = rasterElement.FillOptionsRef.FillPatternElement;
                    }
                    if (tempClone.FillKnittingElementOrNeedleAction != this.singleShape.FillKnittingElementOrNeedleAction)
                    {
                        this.singleShape.FillKnittingElementOrNeedleAction = tempClone.FillKnittingElementOrNeedleAction;
                    }
                    if (tempClone.FillPatternElement != this.singleShape.FillPatternElement)
                    {
                        this.singleShape.FillPatternElement = tempClone.FillPatternElement;
                    }

                    //shape line
                    var shapeLineTableRef = this.singleShape.TableShapeLine;

                    foreach (var lineClone in tempClone.TableShapeLine)
                    {
                        // Lines of the clone whose key is absent from the shape's table are
                        // skipped.
                        if (shapeLineTableRef.ContainsKey(lineClone.Key))
                        {
                            if (lineClone.BindOffKnittingElement != shapeLineTableRef[lineClone.Key].BindOffKnittingElement)
                            {
                                shapeLineTableRef[lineClone.Key].BindOffKnittingElement = lineClone.BindOffKnittingElement;
                            }

                            if (lineClone.FadeOut.FillingKnittingElementKeyOrId != shapeLineTableRef[lineClone.Key].FadeOut.FillingKnittingElementKeyOrId)
                            {
                                shapeLineTableRef[lineClone.Key].FadeOut.FillingKnittingElementKeyOrId = lineClone.FadeOut.FillingKnittingElementKeyOrId;
                            }

                            if (lineClone.FadeOut.JacquardFillingKnittingElementKeyOrId != shapeLineTableRef[lineClone.Key].FadeOut.JacquardFillingKnittingElementKeyOrId)
                            {
                                shapeLineTableRef[lineClone.Key].FadeOut.JacquardFillingKnittingElementKeyOrId = lineClone.FadeOut.JacquardFillingKnittingElementKeyOrId;
                            }

                            if (lineClone.FadeOut.FillingPatternElementKeyOrId != shapeLineTableRef[lineClone.Key].FadeOut.FillingPatternElementKeyOrId)
                            {
                                shapeLineTableRef[lineClone.Key].FadeOut.FillingPatternElementKeyOrId = lineClone.FadeOut.FillingPatternElementKeyOrId;
                            }

                            if (lineClone.Narrowing.FillingUnionKeyOrId != shapeLineTableRef[lineClone.Key].Narrowing.FillingUnionKeyOrId)
                            {
                                shapeLineTableRef[lineClone.Key].Narrowing.FillingUnionKeyOrId = lineClone.Narrowing.FillingUnionKeyOrId;
                            }

                            if (lineClone.Widening.FillingUnionKeyOrId != shapeLineTableRef[lineClone.Key].Widening.FillingUnionKeyOrId)
                            {
                                shapeLineTableRef[lineClone.Key].Widening.FillingUnionKeyOrId = lineClone.Widening.FillingUnionKeyOrId;
                            }
                            
                            // Multi-step items are copied only when the shape's line has the
                            // matching function type and the clone holds at least one item, so an
                            // empty list in the clone leaves the shape's items in place.
                            if (shapeLineTableRef[lineClone.Key].ShapeLineFunctionType == ShapeLineFunctionType.MultiStepNarrowing  && lineClone.MultiStepNarrowing.MultiStepNarrowingItems.Count > 0)
                            {
                                lineClone.MultiStepNarrowing.CopyTo(shapeLineTableRef[lineClone.Key].MultiStepNarrowing);
                            }
                            if (shapeLineTableRef[lineClone.Key].ShapeLineFunctionType == ShapeLineFunctionType.MultiStepWidening && lineClone.MultiStepWidening.MultiStepWideningItems.Count > 0)
                            {
                                lineClone.MultiStepWidening.CopyTo(shapeLineTableRef[lineClone.Key].MultiStepWidening);
                            }
                        }
                    }

                    // shape mark
                    var shapeMarkTableRef = this.singleShape.TableShapeMark;
                    
                    foreach (var markClone in tempClone.TableShapeMark)
                    {
                        // Marks of the clone whose key is absent from the shape's table are
                        // skipped.
                        if (shapeMarkTableRef.ContainsKey(markClone.Key))
                        {
                            if (markClone.KnittingElement != shapeMarkTableRef[markClone.Key].KnittingElement)
                            {
                                shapeMarkTableRef[markClone.Key].KnittingElement = markClone.KnittingElement;
                            }

                            if (markClone.PatternElement != shapeMarkTableRef[markClone.Key].PatternElement)
                            {
                                shapeMarkTableRef[markClone.Key].PatternElement = markClone.PatternElement;
                            }
                        }
                    }
                    // Metadata is copied without a comparison.
                    tempClone.MetaData.CopyTo(this.singleShape.MetaData);
                    this.IsForced = false;
                }
                finally
                {
                    // Still true only when the pass left early, by the break above or an
                    // exception, after pausing.
                    if (transactionPaused)
                    {
                        TransactionManagerInstance.ResumeTransaction();
                    }
                    this.pendingTask = null;
                    if (isAsynchron)
                    {
                        // Released only for asynchronous calls, matching where the lock was
                        // entered.
                        UpdatePendingFormService.ReadWriteLock.ExitWriteLock();
                    }
                }
                // A trigger that arrived during the copy-back starts another pass after the delay.
                if (!this.newTriggered)
                {
                    break;
                }
            }
        }

        public void Cleanup()
        {
            // Disposes the task only if one is set and has completed.
            var task = this.pendingTask;
            if (task != null && task.IsCompleted)
            {
                task.Dispose();
            }
        }
    }
}
