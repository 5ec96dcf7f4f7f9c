/*
 * Checks and maintains a single pattern's design data around its start area and its pending forms,
 * and replays recorded changes for undo and redo. HasModifiedStartInDesignState rebuilds the start
 * on a temporary pattern and compares it row by row with the live design, and
 * CheckSingleShapeCanBeAdded scans the rows after the start for data that blocks another shape.
 * The attach and detach methods change the shared pendingForms list, record a transaction task
 * through AddTransactionTask, fire the collection-changed event, publish a message when
 * data-change events are enabled, and update used information and out-of-date flags. Process takes
 * those recorded tasks back for undo and redo, routing property values to setters and pending form
 * or knitting width start type changes to the add and remove methods.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.UsedFlags;
using Phx.Components.Infrastructure;
using static Phx.Components.Infrastructure.ApplicationSettings;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Pattern
{
    internal partial class SinglePatternData : ISinglePatternData, IDataContractRef, IDataContract, IUsedInformationPresenter, IFormDataTablePresenter, IModifyEnqueue, ICleanup, IEventAggregatorConsumer<TableItemModifyMessage>
    {
        /// <summary>
        /// Returns true when the start stored in DesignState differs from what inserting StartData
        /// afresh would produce, and false at once when no start element is set. It copies the
        /// first row after the start into a temporary pattern, inserts picking up and start there,
        /// then compares the start row range, element keys, front colours and used control data. If
        /// the live design's start rows cannot be found, the result is also true.
        /// </summary>
        public bool HasModifiedStartInDesignState()
        {
            var modified = false;
            if (!startData.StartElementKeyOrId.IsEmpty)
            {
                // Transaction recording is paused so that creating, editing and removing the
                // temporary pattern does not add undo tasks; the matching resume runs after both
                // branches below.
                TransactionManagerInstance.PauseTransaction();
                var replStart = DependencyInjectionFactory.GetInstance<IReplaceStart>();
                // firstRow and lastRow bound the start rows in the live design; when either is
                // null the start cannot be located and the else branch reports it as modified.
                replStart.GetFirstAndLastRowOfInsertedStart(startData.StartElementKeyOrId, DesignState, out var firstRow, out var lastRow);
                if (firstRow != null && lastRow != null)
                {
                    // The temporary pattern has this pattern's needle count and is the target of
                    // the fresh start insertion; it is removed from order again once the
                    // comparison ends.
                    var singlePatternCopy = order.CreateSinglePattern(DesignState.NrOfNeedles, 1 /* needlesLeft: 5: another version's parameter; the copy needs only its base row */);
                    singlePatternCopy.Key = new Key16(ushort.MaxValue);
                    // The copy must use this pattern's technology, because the element keys
                    // compared below are looked up with this.KnittingTechnology.
                    singlePatternCopy.KnittingTechnology = this.KnittingTechnology;
                    // The row right after the last start row is the first body row, so the fresh
                    // start is built on the same body the live start sits on. Example: start rows
                    // at indexes 0 to 11 mean row 12 is copied into the copy's first row.
                    DesignState.GetRowByIndex(lastRow.RowIndex + 1).CopyTo(singlePatternCopy.DesignState.FirstRow);
                    singlePatternCopy.DesignState.FirstRow.RowNumber = 1;
                    // With doubling, the copied row is trimmed so the needles outside the shape
                    // spans are no fewer than the doubling widths would need; the trims happen
                    // before InsertStart sees the row.
                    if (StartData.UseDoubling)
                    {
                        var shapeSpans = singlePatternCopy.DesignState.Rows.First().GetInsideShapeSpans();
                        var shapeSpanFirst = shapeSpans.FirstOrDefault();
                        var shapeSpanLast = shapeSpans.LastOrDefault();

                        // firstCount is the number of needles left of the first inside-shape span,
                        // i.e. the span's start index.
                        var firstCount = shapeSpanFirst.Start;
                        // lastCount counts needles right of the last span, measured against this
                        // pattern's needle count. Example: 200 needles and a last span starting at
                        // 190 with 8 needles give 200 - 198 = 2.
                        var lastCount = DesignState.NrOfNeedles - (shapeSpanLast.Start + shapeSpanLast.Count);

                        if (firstCount < StartData.DoublingWidthLeft)
                        {
                            // Example: DoublingWidthLeft 4 and a first span starting at needle 1
                            // remove 3 needles from index 0.
                            var countToDelete = StartData.DoublingWidthLeft - firstCount;
                            singlePatternCopy.DesignState.RemoveNeedles(0, countToDelete);
                        }

                        if (lastCount < StartData.DoublingWidthRight)
                        {
                            var countToDelete = StartData.DoublingWidthRight - lastCount;
                            // Removal on the right uses the copy's current needle count, which is
                            // already smaller if the left trim ran, so the last countToDelete
                            // needles are always the ones removed.
                            singlePatternCopy.DesignState.RemoveNeedles(singlePatternCopy.DesignState.NrOfNeedles - countToDelete, countToDelete);
                        }
                    }
                    // Picking up is inserted before the start, so the start is built on a row that
                    // already carries it, as in the live design.
                    if (!this.PickingUpElementKeyOrId.IsEmpty)
                    {
                        replStart.InsertPickingUp(singlePatternCopy.DesignState, PickingUpElementKeyOrId);
                    }

                    replStart.InsertStart(singlePatternCopy.DesignState, StartData);

                    // The start's row range in the copy is found the same way as in the live
                    // design, so the two ranges can be compared directly.
                    replStart.GetFirstAndLastRowOfInsertedStart(startData.StartElementKeyOrId, singlePatternCopy.DesignState, out var firstRowRepl, out var lastRowRepl);

                    // A different first or last row index is enough to call the start modified;
                    // only when both ranges coincide are rows with the same index compared one to
                    // one.
                    if (firstRow.RowIndex != firstRowRepl.RowIndex || lastRow.RowIndex != lastRowRepl.RowIndex)
                    {
                        modified = true;
                    }
                    else
                    {
                        // The loop stops at the first row that shows a difference, since modified
                        // is part of its condition.
                        for (var iRowIndex = firstRow.RowIndex; iRowIndex <= lastRow.RowIndex && !modified; iRowIndex++)
                        {
                            var rowSource = DesignState.GetRowByIndex(iRowIndex);
                            var rowMod = singlePatternCopy.DesignState.GetRowByIndex(iRowIndex);

                            // The raw element key buffers of the live row and the rebuilt row are
                            // compared needle by needle below.
                            rowSource.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out var elementBufferSource);
                            rowMod.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out var elementBufferMod);

                            // A live row with fewer element entries than the rebuilt row counts as
                            // a change without looking at single needles.
                            if (elementBufferSource.Length < elementBufferMod.Length)
                            {
                                modified = true;
                                break;
                            }

                            rowSource.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out var colorIndexFrontBufferSource);
                            rowMod.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out var colorIndexFrontBufferMod);

                            // The compared needle span starts at the first needle in the live row
                            // carrying the start's unmirrored key; a live row without that key at
                            // all counts as modified.
                            var startIndex = Array.IndexOf(elementBufferSource, startData.StartElementKeyOrId.GetKeKey(this.KnittingTechnology, MirrorKind.NotMirrored));
                            if (startIndex == -1)
                            {
                                modified = true;
                                break;
                            }
                            var endIndex = Array.LastIndexOf(elementBufferSource, startData.StartElementKeyOrId.GetKeKey(this.KnittingTechnology, MirrorKind.NotMirrored));

                            var endIndexMod = Array.LastIndexOf(elementBufferMod, startData.StartElementKeyOrId.GetKeKey(this.KnittingTechnology, MirrorKind.NotMirrored));
                            // Comparison ends at the smaller of the two last occurrences. Example:
                            // last key at needle 40 in the live row and 38 in the copy compares up
                            // to needle 38; if the copy lacks the key, endIndexMod is -1 and no
                            // needle is compared.
                            var minEnd = Math.Min(endIndex, endIndexMod);
                            for (var needleIndex = startIndex; needleIndex <= minEnd; needleIndex++)
                            {
                                // A front colour difference counts only when the live colour is
                                // not the default front colour, so needles still at the default
                                // colour in the live design never mark the start as modified.
                                if (colorIndexFrontBufferSource[needleIndex].Key != colorIndexFrontBufferMod[needleIndex].Key &&
                                    colorIndexFrontBufferSource[needleIndex].Key != designState.DefaultNeedleData.DefaultColorIndexFrontValue.Key)
                                {
                                    modified = true;
                                    break;
                                }
                                // Element keys must match exactly on every compared needle.
                                if (elementBufferSource[needleIndex].Key != elementBufferMod[needleIndex].Key)
                                {
                                    modified = true;
                                    break;
                                }
                            }
                            // Control data is compared only when keys and colours matched; the
                            // loop uses the kinds used in the live row, so kinds used only in the
                            // copy are not checked.
                            if (!modified)
                            {
                                foreach (var controlDataKind in rowSource.UsedControlData)
                                {
                                    if (!rowSource.GetOrDefault(controlDataKind).IsEqual(rowMod.GetOrDefault(controlDataKind)))
                                    {
                                        modified = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // The temporary pattern is removed from order before transaction recording
                    // resumes, so its removal is not recorded either.
                    order.RemoveSinglePattern(singlePatternCopy);
                }
                else
                {
                    // The start element is set but its rows are not found in the live design,
                    // which is reported as modified.
                    modified = true;
                }

                TransactionManagerInstance.ResumeTransaction();
            }

            return modified;
        }

        /// <summary>
        /// Handlers are kept in pendingFormsCollectionChangedEvent and are called through
        /// FirePendingFormItemsCollectionChangedEvent on each add and remove of a pending form,
        /// including those replayed by Process.
        /// </summary>
        public event EventHandler<EventArgs<PendingFormsChangeType, IPendingFormData>> PendingFormsCollectionChanged
        {
            add
            {
                this.pendingFormsCollectionChangedEvent.Add(value);
            }
            remove
            {
                this.pendingFormsCollectionChangedEvent.Remove(value);
            }
        }

        /// <summary>
        /// Returns false as soon as a scanned row carries data that rules out adding another single
        /// shape, and true when no row does. The scan starts after the inserted start when its rows
        /// are found, and the needle range narrows by the doubling widths when a doubling element
        /// and a positive width are set. Any non-zero form module key in FormModuleKey or
        /// FormModuleKeyL1 of a scanned row makes the result false.
        /// </summary>
        public bool CheckSingleShapeCanBeAdded()
        {
            DesignStateData designStateData = DesignState;
            // collect constraintdata
            int firstRowIndex = 0;
            int lastRowIndex = designStateData.NrOfRows - 1;
            int firstNeedleIndex = 0;
            // lastNeedleIndex is exclusive: the needle loop runs while the index is below it, so
            // NrOfNeedles covers every needle.
            int lastNeedleIndex = designStateData.NrOfNeedles;

            if (!startData.StartElementKeyOrId.IsEmpty)
            {
                IRowData endRow;
                // When the start rows cannot be found, firstRowIndex stays 0 and the whole design
                // is scanned.
                if (DependencyInjectionFactory.GetInstance<IReplaceStart>().GetFirstAndLastRowOfInsertedStart(startData.StartElementKeyOrId, designStateData, out _, out endRow))
                {
                    firstRowIndex = endRow.RowIndex + 1;
                }

                if (!startData.DoublingElementKeyOrId.IsEmpty)
                {
                    if (startData.DoublingWidthLeft > 0 || startData.DoublingWidthRight > 0)
                    {
                        int multiplier = false /* designStateData.SinglePattern.knittingTechnology == KnittingTechnology.Bht: other version, no such member here */ ? 2 : 1;
                        // Example: 400 needles with doubling widths 5 and 7 limit the scanned
                        // needles to indexes 5 through 392, since lastNeedleIndex becomes 393 and
                        // is exclusive.
                        firstNeedleIndex = startData.DoublingWidthLeft * multiplier;
                        lastNeedleIndex = designStateData.NrOfNeedles - startData.DoublingWidthRight * multiplier;
                    }
                }
            }

            for (int iRowIndex = firstRowIndex; iRowIndex <= lastRowIndex; iRowIndex++)
            {
                RowData iRow = designStateData.GetRowByIndex(iRowIndex);
                bool hasTailData = !(true /* iRow.IsDefaultWithBufferCheck(NeedleDataKind.ModuleKeL1): other version, no such member here */ && true /* iRow.IsDefaultWithBufferCheck(NeedleDataKind.ModuleKeL2): other version, no such member here */);
                bool hasSubElementData = !(true /* iRow.IsDefaultWithBufferCheck(NeedleDataKind.L1SubElementKey): other version, no such member here */ && true /* iRow.IsDefaultWithBufferCheck(NeedleDataKind.L2SubElementKey): other version, no such member here */);
                bool hasFbLoopData = !true /* iRow.IsDefaultWithBufferCheck(NeedleDataKind.ActivateFBLoop): other version, no such member here */;
                bool hasSBKFlagData = !true /* iRow.IsDefaultWithBufferCheck(NeedleDataKind.FlagSBK): other version, no such member here */;
                // IsDefaultWithBufferCheck decides whether the row holds module keys at all, so
                // the per-key scans below only run for rows that have them.
                bool hasModuleData = !iRow.IsDefaultWithBufferCheck(NeedleDataKind.FormModuleKey);
                bool hasModuleDataL1 = !iRow.IsDefaultWithBufferCheck(NeedleDataKind.FormModuleKeyL1);

                if (!iRow.IsDefault(NeedleDataKind.Transparency))
                {
                    iRow.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).TryGetInternalBuffer(out var transparencyBuffer);
                    for (int iNeedleIndex = firstNeedleIndex; iNeedleIndex < lastNeedleIndex; iNeedleIndex++)
                    {
                        // When the start uses repeat and end areas, the last needle of the row is
                        // left out of the transparency check.
                        if(iNeedleIndex == designStateData.NrOfNeedles-1 && (false /* designStateData.SinglePattern.KnittingTechnology == KnittingTechnology.Bht: other version, no such member here */ || startData.UseStartRepeatAndEndArea))
                        {   //for Bht only the left side is relevant
                            continue;
                        }
                        if (false /* transparencyBuffer[iNeedleIndex] == NeedleTransparency.TransparentSlack: other version, no such member here */)
                        {
                            return false;
                        }
                    }
                }

                if (hasTailData || hasSubElementData || hasFbLoopData || hasSBKFlagData)
                {
                    return false;
                }

                if (hasModuleData)
                {
                    // Occurrences gives the module keys present in the row; a key of 0 is skipped
                    // and any other key makes the method return false.
                    var moduleKeyBufferData = iRow.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).Occurrences;
                    foreach (var key in moduleKeyBufferData)
                    {
                        if (key.Key != 0 && true /* this.PatternProject.ModuleCollection.GetModuleType(key) != ModuleTypes.WideStitchModule: other version, no such member here */) // ModuleWideStitch
                        {
                            return false;
                        }
                    }
                }

                if (hasModuleDataL1)
                {
                    // Same rule as for FormModuleKey, applied to the L1 module keys.
                    var moduleKeyBufferDataL1 = iRow.GetOrDefault<INeedleDataFormModuleKeyL1>(NeedleDataKind.FormModuleKeyL1).Occurrences;
                    foreach (var key in moduleKeyBufferDataL1)
                    {
                        if (key.Key != 0 && true /* this.PatternProject.ModuleCollection.GetModuleType(key) != ModuleTypes.WideStitchModule: other version, no such member here */) // ModuleWideStitch
                        {
                            return false;
                        }
                    }
                }
            }

            //no constraint was found
            return true;
        }

        #region PendingForms

        /// <summary>
        /// The interface view and the internal typed view return the same pendingForms list, so
        /// callers of either see additions and removals at once.
        /// </summary>
        IReadOnlyList<IPendingFormData> ISinglePatternData.PendingForms
        {
            get { return this.pendingForms; }
        }

        internal IReadOnlyList<PendingFormData> PendingForms
        {
            get { return this.pendingForms; }
        }

        /// <summary>
        /// Creates a pending form for the given single shape and adds it, then copies the shape's
        /// fabric piece count of pieces to knit onto this pattern, so the most recently attached
        /// form sets that count. Unlike the overload with anchor indexes, it adds the rastered
        /// form's used information without checking for an existing child and does not call
        /// SetModified.
        /// </summary>
        public IPendingFormData AttachFormForPending(Key16 singleShapeKey)
        {
            var singlePatternPendingForm = new PendingFormData(this, singleShapeKey);
            this.pendingForms.Add(singlePatternPendingForm);
            this.CountOfPiecesToKnit = singlePatternPendingForm.SingleShape.TableItemFabricPiece.CountOfPiecesToKnit;
            // The task holds null as old value and the form as new value; Process reads NewValue
            // of an Added task to detach the form on undo and re-add it on redo.
            AddTransactionTask(oldValue: (PendingFormData)null, singlePatternPendingForm, PendingFormsChangeType.Added);
            FirePendingFormItemsCollectionChangedEvent(PendingFormsChangeType.Added, singlePatternPendingForm);
            if (ApplicationConfiguration.IsDataChangeEventEnabled)
            {
                // The message carries the current transaction's id when it is opened, and 0 when
                // there is no manager, no current transaction or it is not opened.
                TransactionId transactionId = (TransactionId)(TransactionManagerAccess.Instance?.Current?.IsOpened == true ? TransactionManagerAccess.Instance.Current.TransactionId : 0);
                EventAggregator.Publish(new PendingFormDataChangedMessage(singlePatternPendingForm, PendingFormDataChangedMessage.ChangeKind.PendingFormAdded, transactionId));
            }

            // TechnicState may be null; the knit program is marked out of date in every case.
            if (TechnicState != null)
            {
                TechnicState.IsOutOfDate = true;
            }
            KnitProgram.IsKnitProgramOutOfDate = true;
            // The shape reference registered here is removed again by DetachPendingForm.
            this.usedInformation.AddSingleShapeReference(singleShapeKey, this);
            if (singlePatternPendingForm.RasteredForm != null)
            {
                this.usedInformation.AddChild(singlePatternPendingForm.RasteredForm.UsedInformation);
            }

            // DesignState.RemoveEvidenceMessages(EvidenceMessageKind.OtherErrors | EvidenceMessageKind.RunOutErrors); (other version: no message has these kinds here)
            return singlePatternPendingForm;
        }
        /// <summary>
        /// Builds a pending form that copies the source's shape key and anchor position and carries
        /// the given form as its temporary form. It is not added to pendingForms, records no
        /// transaction task and raises no event. The cast requires form to be a PatternElementData.
        /// </summary>
        IPendingFormData ISinglePatternData.CreateTemporaryPendingForm(IPendingFormData soucePendingForm, IPatternElementData form)
        {
            PendingFormData pfd = new PendingFormData(this, soucePendingForm.SingleShape.Key, soucePendingForm.ColumnIndexOfAnchor, soucePendingForm.RowIndexOfAnchor);
            pfd.SetTemporaryForm((PatternElementData)form);
            return pfd;
        }
        /// <summary>
        /// Runs the same steps as the shorter overload, passing the anchor column and row and the
        /// start source and data to the new pending form. The rastered form's used information is
        /// added only if it is not already a child, and SetModified is called at the end.
        /// </summary>
        public IPendingFormData AttachFormForPending(Key16 singleShapeKey, int indexColmumOfAnchor, int indexRowOfAnchor, StartDataSource startSource, IStartData startDataForPending)
        {
            var singlePatternPendingForm = new PendingFormData(this, singleShapeKey, indexColmumOfAnchor, indexRowOfAnchor, startSource, startDataForPending);
            this.pendingForms.Add(singlePatternPendingForm);
            this.CountOfPiecesToKnit = singlePatternPendingForm.SingleShape.TableItemFabricPiece.CountOfPiecesToKnit;
            AddTransactionTask(oldValue: (PendingFormData)null, singlePatternPendingForm, PendingFormsChangeType.Added);
            FirePendingFormItemsCollectionChangedEvent(PendingFormsChangeType.Added, singlePatternPendingForm);
            if (ApplicationConfiguration.IsDataChangeEventEnabled)
            {
                TransactionId transactionId = (TransactionId)(TransactionManagerAccess.Instance?.Current?.IsOpened == true ? TransactionManagerAccess.Instance.Current.TransactionId : 0);
                EventAggregator.Publish(new PendingFormDataChangedMessage(singlePatternPendingForm, PendingFormDataChangedMessage.ChangeKind.PendingFormAdded, transactionId));
            }

            if (TechnicState != null)
            {
                TechnicState.IsOutOfDate = true;
            }
            KnitProgram.IsKnitProgramOutOfDate = true;
            this.usedInformation.AddSingleShapeReference(singleShapeKey, this);
            if ((singlePatternPendingForm.RasteredForm != null) && !this.usedInformation.Children.Contains(singlePatternPendingForm.RasteredForm.UsedInformation))
            {
                this.usedInformation.AddChild(singlePatternPendingForm.RasteredForm.UsedInformation);
            }
            SetModified();
            // DesignState.RemoveEvidenceMessages(EvidenceMessageKind.OtherErrors | EvidenceMessageKind.RunOutErrors); (other version: no message has these kinds here)
            return singlePatternPendingForm;
        }

        /// <summary>
        /// The direct cast means a non-null argument of another IPendingFormData type throws
        /// InvalidCastException; null reaches DetachPendingForm, which ignores it because the list
        /// does not contain it.
        /// </summary>
        void ISinglePatternData.DetachPendingForm(IPendingFormData pendingFormData)
        {
            DetachPendingForm((PendingFormData)pendingFormData);
        }

        /// <summary>
        /// Does nothing for a form that is not in the list, so detaching the same form twice has no
        /// further effect. Otherwise the Removed task is recorded before removal with the form as
        /// old value, so undo can re-add this same object.
        /// </summary>
        internal void DetachPendingForm(PendingFormData pendingFormData)
        {
            if (this.pendingForms.Contains(pendingFormData))
            {
                AddTransactionTask(pendingFormData, (PendingFormData)null, PendingFormsChangeType.Removed);
                this.pendingForms.Remove(pendingFormData);
                FirePendingFormItemsCollectionChangedEvent(PendingFormsChangeType.Removed, pendingFormData);
                // When the last pending form is gone, the finishing state no longer applies.
                if (this.pendingForms.Count == 0)
                {
                    DesignState.RemoveFinishingState();
                    // DesignState.RemoveEvidenceMessages(EvidenceMessageKind.OtherErrors); (other version: no message has this kind here)
                }
                if (ApplicationConfiguration.IsDataChangeEventEnabled)
                {
                    TransactionId transactionId = (TransactionId)(TransactionManagerAccess.Instance?.Current?.IsOpened == true ? TransactionManagerAccess.Instance.Current.TransactionId : 0);
                    EventAggregator.Publish(new PendingFormDataChangedMessage(pendingFormData, PendingFormDataChangedMessage.ChangeKind.PendingFormRemoved, transactionId));
                }
                if (TechnicState != null)
                {
                    TechnicState.IsOutOfDate = true;
                }
                KnitProgram.IsKnitProgramOutOfDate = true;
                // Reverses the shape reference that the attach methods and AddPendingFormItem
                // register.
                this.usedInformation.RemoveSingleShapeReference(pendingFormData.SingleShapeKey, this);
                // RasteredForm is cleared before Cleanup; the form object itself stays referenced
                // by the Removed task.
                pendingFormData.RasteredForm = null;
                pendingFormData.Cleanup();
                SetModified();
            }
        }
        /// <summary>
        /// Re-adds a form while Process replays a task. Unlike the attach methods it records no
        /// transaction task and leaves CountOfPiecesToKnit, the out-of-date flags and the modified
        /// state untouched.
        /// </summary>
        private void AddPendingFormItem(PendingFormData pendingFormData)
        {
            this.pendingForms.Add(pendingFormData);
            FirePendingFormItemsCollectionChangedEvent(PendingFormsChangeType.Added, pendingFormData);
            if (ApplicationConfiguration.IsDataChangeEventEnabled)
            {
                TransactionId transactionId = (TransactionId)(TransactionManagerAccess.Instance?.Current?.IsOpened == true ? TransactionManagerAccess.Instance.Current.TransactionId : 0);

                EventAggregator.Publish(new PendingFormDataChangedMessage(pendingFormData, PendingFormDataChangedMessage.ChangeKind.PendingFormAdded, transactionId));
            }
            this.usedInformation.AddSingleShapeReference(pendingFormData.SingleShapeKey, this);
            if ((pendingFormData.RasteredForm != null) && !this.usedInformation.Children.Contains(pendingFormData.RasteredForm.UsedInformation))
            {
                this.usedInformation.AddChild(pendingFormData.RasteredForm.UsedInformation);
            }
            // DesignState.RemoveEvidenceMessages(EvidenceMessageKind.OtherErrors | EvidenceMessageKind.RunOutErrors); (other version: no message has these kinds here)
        }

        /// <summary>
        /// The thumbnail is marked dirty before the event fires, so every add and remove, including
        /// replayed ones, invalidates it.
        /// </summary>
        private void FirePendingFormItemsCollectionChangedEvent(PendingFormsChangeType changeType, IPendingFormData item)
        {
            DesignStateThumbnail.SetDirty();
            this.pendingFormsCollectionChangedEvent.FireEvent(this, new EventArgs<PendingFormsChangeType, IPendingFormData>(changeType, item));
        }
        #endregion

        #region Modify

        /// <summary>
        /// Applies a recorded task for undo or redo. Property is tried as SinglePatternProperties,
        /// where undo sets OldValue and any other processType sets NewValue, then as
        /// PendingFormsChangeType, then as KwStartTypesChangeType, where undo reverses the recorded
        /// add or remove. A Property of none of these enums is ignored, and an unhandled member of
        /// any of them throws ArgumentOutOfRangeException.
        /// </summary>
        public void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            SinglePatternProperties? codeResult;
            // The nullable cast yields null when Property is boxed as another type, which moves
            // the check on to the next enum.
            codeResult = dataTaskRef.Property as SinglePatternProperties?;

            if (codeResult != null)
            {
                switch ((SinglePatternProperties)codeResult)
                {
                    case SinglePatternProperties.Key:
                        // Each case casts to the task type of its property's value; a task
                        // recorded with another value type throws InvalidCastException.
                        Key = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;
                    case SinglePatternProperties.Name:
                        Name = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                        break;
                    case SinglePatternProperties.SintralName:
                        SintralName = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                        break;
                    case SinglePatternProperties.Description:
                        Description = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                        break;
                    case SinglePatternProperties.SortIndexInOrder:
                        SortIndexInOrder = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                        break;
                    case SinglePatternProperties.SortIndexInGroup:
                        SortIndexInGroup = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
                        break;
                    case SinglePatternProperties.Runtime:
                        Runtime = processType == ProcessType.Undo ? ((IDataTaskRef<TimeSpan?>)dataTaskRef).OldValue : ((IDataTaskRef<TimeSpan?>)dataTaskRef).NewValue;
                        break;
                    case SinglePatternProperties.KnittingTechnology:
                        this.KnittingTechnology = processType == ProcessType.Undo ? ((IDataTaskRef<KnittingTechnology>)dataTaskRef).OldValue : ((IDataTaskRef<KnittingTechnology>)dataTaskRef).NewValue;
                        break;
                    case SinglePatternProperties.CountOfPiecesToKnit:
                        CountOfPiecesToKnit = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
                        break;
                    case SinglePatternProperties.StitchDensityKey:
                        StitchDensityKey = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;
                    case SinglePatternProperties.IsMasterSetup:
                        IsMasterSetup = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    case SinglePatternProperties.PickingUpElementKeyOrId:
                        PickingUpElementKeyOrId = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                        break;
                    case SinglePatternProperties.TechnicalProcessingWorkflowCurrentPUName:
                        TechnicalProcessingWorkflowCurrentPUName = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            else
            {
                PendingFormsChangeType? pendingFormsChangeType;
                pendingFormsChangeType = dataTaskRef.Property as PendingFormsChangeType?;

                if (pendingFormsChangeType != null)
                {
                    switch ((PendingFormsChangeType)pendingFormsChangeType)
                    {
                        case PendingFormsChangeType.Added:
                            // A task that is not an IDataTaskRef<PendingFormData>, or has no new
                            // value, is skipped without error.
                            var addTaskRef = dataTaskRef as IDataTaskRef<PendingFormData>;
                            if (addTaskRef?.NewValue != null)
                            {
                                // Undo detaches through DetachPendingForm, which also cleans up
                                // the form and calls SetModified; redo re-adds the same object
                                // through AddPendingFormItem.
                                if (processType == ProcessType.Undo)
                                {
                                    // remove pending form
                                    DetachPendingForm(addTaskRef.NewValue);
                                }
                                else
                                {
                                    // add pending form again
                                    AddPendingFormItem(addTaskRef.NewValue);
                                }
                            }
                            break;
                        case PendingFormsChangeType.Removed:
                            var removeTaskRef = dataTaskRef as IDataTaskRef<PendingFormData>;
                            if (removeTaskRef?.OldValue != null)
                            {
                                // Here the direction is reversed: undo of a removal re-adds the
                                // old value and redo removes it again.
                                if (processType == ProcessType.Undo)
                                {
                                    // re-add pending form
                                    AddPendingFormItem(removeTaskRef.OldValue);
                                }
                                else
                                {
                                    // remove pending form again
                                    DetachPendingForm(removeTaskRef.OldValue);
                                }
                            }
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
                else
                {
                    KwStartTypesChangeType? kwStarttypesChangeType;
                    kwStarttypesChangeType = dataTaskRef.Property as KwStartTypesChangeType?;

                    if (kwStarttypesChangeType != null)
                    {
                        switch ((KwStartTypesChangeType)kwStarttypesChangeType)
                        {
                            case KwStartTypesChangeType.Added:
                                // Knitting width start types follow the same scheme as pending
                                // forms, using AddKwStartType and DeleteKwStartType.
                                var addTaskRef = dataTaskRef as IDataTaskRef<KwStartTypeData>;
                                if (addTaskRef?.NewValue != null)
                                {
                                    if (processType == ProcessType.Undo)
                                    {
                                        // remove knitting widths
                                        DeleteKwStartType(addTaskRef.NewValue);
                                    }
                                    else
                                    {
                                        // re-add knitting widths
                                        AddKwStartType(addTaskRef.NewValue);
                                    }
                                }
                                break;

                            case KwStartTypesChangeType.Removed:
                                var removeTaskRef = dataTaskRef as IDataTaskRef<KwStartTypeData>;
                                if (removeTaskRef?.OldValue != null)
                                {
                                    if (processType == ProcessType.Undo)
                                    {
                                        // re-add knitting widths
                                        AddKwStartType(removeTaskRef.OldValue);
                                    }
                                    else
                                    {
                                        // remove knitting widths
                                        DeleteKwStartType(removeTaskRef.OldValue);
                                    }
                                }
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                }
            }
        }
        #endregion

        #region AddTransactionTask

        /// <summary>
        /// Forwards the task to the transaction manager with this pattern as owner; when no manager
        /// instance exists, the null-conditional call does nothing. The property enum recorded here
        /// is what Process later switches on, and the old and new values are what it restores.
        /// </summary>
        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }
        #endregion AddTransactionTask
    }
}
