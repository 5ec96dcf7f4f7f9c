/*
 * Moves form and shape data of a single pattern out of its design rows into a separate finishing
 * state, and rebuilds start elements that sit together with pending forms.
 * ConvertMixedFormAndShape compares each design row with a merged state of design, form and
 * overlay, copies the form flags and form module keys that agree into the finishing state, and
 * then clears form data from the design rows. ConvertOutsideShape walks the design rows and writes
 * back only the needle-action, transparency and finishing-row buffers it actually made writable.
 * ConvertStartAndPendingForm either rasterizes the pending forms and removes the start while
 * keeping the rows beneath it, or removes the start and inserts placeholder rows that the pending
 * forms are re-anchored to. ConvertStartAndPendingForm2 turns the NumberInsertedRowsByStart
 * counter into per-row flags. All of them work on the shared design state, pendingForms, startData
 * and pickingUpElementKeyOrId.
 */
using Phx.Components.PatternEngine.Checking;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Translation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Data.PatternData.Pattern;

internal partial class SinglePatternData : ISinglePatternData, IDataContractRef, IDataContract, IUsedInformationPresenter, IFormDataTablePresenter, IModifyEnqueue, ICleanup, IEventAggregatorConsumer<TableItemModifyMessage>
{
    private void ConvertMixedFormAndShape()
    {
        DesignStateData dsd = this.DesignState;

        // The merged state is built before any design row is cleared, so it still holds the rows'
        // form data as loaded and serves as the reference each row is compared against.
        IPatternElementStateData overlayAndFormState = DependencyInjectionFactory.GetInstance<IStateLayerMerger>().CreateMergedState((ISinglePatternData)this, RasterImageDesignViewMode.DesignStateWithFormAndOverlay, true);

        // addFinihsingState records that the finishing state was created here, and hasForm turns
        // true once any form value is copied; together they decide at the end whether that new
        // finishing state is removed again.
        bool addFinihsingState = false;
        bool hasForm = false;
        if (dsd.FinishingState is null)
        {
            dsd.CreateFinishingState();
            addFinihsingState = true;
        }
        // The null-forgiving operator relies on CreateFinishingState having set the property in
        // the branch above.
        FinishingStateData finishingState = dsd.FinishingState!;

        foreach (RowData rd in this.designState.Rows)
        {
            // Finishing, merged and design rows are all looked up by the same RowIndex, so their
            // buffers are compared needle by needle at equal positions.
            IRowData finishingRowData = finishingState.GetRowByIndex(rd.RowIndex);
            IRowData overlayRowData = overlayAndFormState.GetRowByIndex(rd.RowIndex);

            // FormFlags
            if (!rd.IsDefaultWithBufferCheck(NeedleDataKind.FormFlags))
            {
                INeedleDataFormFlagsRw? iformFlagsWrite = null;
                // The result of TryGetInternalBuffer is not checked; the loop below indexes
                // formFlagsO with the same i as formFlags, so it assumes the merged buffer is at
                // least as long.
                overlayRowData.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).TryGetInternalBuffer(out FormFlags[] formFlagsO);

                rd.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).TryGetInternalBuffer(out FormFlags[] formFlags);

                for (int i = 0; i < formFlags.Length; ++i)
                {
                    if (false /* formFlags[i] == FormFlags.NotUsed: other version, no such member here */)
                    {
                        continue;
                    }
                    // Only needles whose flag equals the merged state's flag are copied; for
                    // example, flag A in the design row but B in the merged row leaves that
                    // finishing slot untouched.
                    if (formFlags[i] != formFlagsO[i])
                    {
                        continue;
                    }

                    // The writable copy is taken lazily on the first matching needle, so a row
                    // without matches creates no copy and skips the Set below.
                    if (iformFlagsWrite is null)
                    {
                        iformFlagsWrite = finishingRowData.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();
                    }

                    iformFlagsWrite[i] = formFlags[i];
                    hasForm = true;
                }
                if (iformFlagsWrite is { })
                {
                    finishingRowData.Set(NeedleDataKind.FormFlags, iformFlagsWrite);
                }
            }

            // FormModuleKey
            if (!rd.IsDefaultWithBufferCheck(NeedleDataKind.FormModuleKey))
            {
                INeedleDataFormModuleKeyRw? iformModuleKeyWrite = null;
                overlayRowData.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).TryGetInternalBuffer(out KeKey16[] formModuleKeysO);

                rd.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).TryGetInternalBuffer(out KeKey16[] formModuleKeys);

                for (int i = 0; i < formModuleKeys.Length; ++i)
                {
                    // A key of 0 is skipped, so such needles are never copied and never make
                    // hasForm true.
                    if (formModuleKeys[i].Key == 0)
                    {
                        continue;
                    }
                    // Same rule as for form flags: a key is copied only when the merged state
                    // holds the same key at that needle.
                    if (formModuleKeys[i].Key != formModuleKeysO[i].Key)
                    {
                        continue;
                    }

                    if (iformModuleKeyWrite is null)
                    {
                        iformModuleKeyWrite = finishingRowData.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
                    }

                    iformModuleKeyWrite[i] = formModuleKeys[i];
                    hasForm = true;
                }
                if (iformModuleKeyWrite is { })
                {
                    finishingRowData.Set(NeedleDataKind.FormModuleKey, iformModuleKeyWrite);
                }
            }

            // The design row is cleared for every row after the copy, whether or not anything
            // matched, so no transparency, form flags or form module keys remain in the design
            // rows.
            rd.Set(NeedleDataKind.Transparency, null);
            rd.Set(NeedleDataKind.FormFlags, null);
            // other version: rd.Set(NeedleDataKind.FormBaseData, null); (no such kind here, so nothing to clear)
            rd.Set(NeedleDataKind.FormModuleKey, null);
            // other version: rd.Set(NeedleDataKind.FormRotation, null); (no such kind here, so nothing to clear)
            // other version: rd.Set(NeedleDataKind.ArrowDirection, null); (no such kind here, so nothing to clear)
            // other version: rd.Set(NeedleDataKind.BackgroundRearState, null); (no such kind here, so nothing to clear)
        }

        // Example: no finishing state existed and no value matched, so the state created above is
        // removed again; a finishing state that existed beforehand is kept even if nothing was
        // copied.
        if (addFinihsingState && !hasForm)
        {
            this.designState.RemoveFinishingState();
        }
    }

    private void ConvertOutsideShape()
    {
        // Whether pending forms exist is read once, before the row loop, and applies to every row.
        bool hashPendingForm = pendingForms.Count > 0;
        DesignStateData dsd = this.DesignState;
        // For each row, all writable copies start as null and are stored with Set after the scan
        // only if they were created.
        foreach (RowData rd in dsd.Rows)
        {
            INeedleDataNeedleActionFront needleActionFront = rd.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
            INeedleDataNeedleActionRear needleActionRear = rd.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
            INeedleDataNeedleActionFrontRw? natfw = null;
            INeedleDataNeedleActionRearRw? narw = null;
            INeedleDataTransparencyRw? itrw = null;
            IRowData? finishingRow = null;
            INeedleDataNeedleActionFrontRw? natfwForm = null;
            INeedleDataNeedleActionRearRw? narwForm = null;
            // A row is scanned when front or rear uses action _4 somewhere, so _4 on one bed only
            // is converted as well.
            if (false /* needleActionFront.Occurrences.Contains(NeedleActionId._4): other version, no such member here */ || false /* needleActionRear.Occurrences.Contains(NeedleActionId._4): other version, no such member here */)
            {
                for (int i = 0; i < needleActionFront.Length; ++i)
                {
                    if (false /* needleActionFront[i] == NeedleActionId._4: other version, no such member here */ || false /* needleActionRear[i] == NeedleActionId._4: other version, no such member here */)
                    {
                        natfw ??= needleActionFront.GetWriteable();
                        narw ??= needleActionRear.GetWriteable();
                        natfw[i] = dsd.DefaultNeedleData.DefaultNeedleActionFrontValue;
                        narw[i] = dsd.DefaultNeedleData.DefaultNeedleActionRearValue;

                        if (!hashPendingForm)
                        {
                            itrw ??= rd.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
                            // other version: itrw[i] = NeedleTransparency.ClawWillOpen; (no such action here; the branch runs only for action _4)
                        }
                        else
                        {
                            if (dsd.FinishingState is null)
                            {
                                dsd.CreateFinishingState();
                            }

                            if (dsd.FinishingState is { } && finishingRow is null)
                            {
                                finishingRow = dsd.FinishingState.GetRowByIndex(rd.RowIndex);
                            }

                            if (finishingRow is { } && natfwForm is null)
                            {
                                natfwForm = finishingRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                                narwForm = finishingRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                            }
                            if (natfwForm is { })
                            {
                                // other version: natfwForm[i] = NeedleActionId._4; (no such action here; the branch runs only for action _4)
                            }

                            if (narwForm is { })
                            {
                                // other version: narwForm[i] = NeedleActionId._4; (no such action here; the branch runs only for action _4)
                            }
                        }
                    }
                }
            }

            // Each changed buffer is written back once per row rather than once per needle.
            if (natfw is { })
            {
                rd.Set(NeedleDataKind.NeedleActionFront, natfw);
            }

            if (narw is { })
            {
                rd.Set(NeedleDataKind.NeedleActionRear, narw);
            }

            if (itrw is { })
            {
                rd.Set(NeedleDataKind.Transparency, itrw);
            }

            // Finishing-row buffers are stored only when both the writable copy and the finishing
            // row exist.
            if (natfwForm is { } && finishingRow is { })
            {
                finishingRow.Set(NeedleDataKind.NeedleActionFront, natfwForm);
            }

            if (narwForm is { } && finishingRow is { })
            {
                finishingRow.Set(NeedleDataKind.NeedleActionRear, narwForm);
            }
        }
    }

    private void ConvertStartAndPendingForm()
    {
        // Nothing happens unless a start element is set and at least one pending form exists.
        if (!startData.StartElementKeyOrId.IsEmpty && pendingForms.Count > 0)
        {
            IReplaceStart rs = DependencyInjectionFactory.GetInstance<IReplaceStart>();
            rs.GetFirstAndLastRowOfInsertedStart(startData.StartElementKeyOrId, DesignState, out IRowData firstRow, out IRowData lastRow);
            // HasModifiedStartInDesignState chooses between rasterizing the forms here and
            // re-anchoring them to placeholder rows in the else branch.
            if (true /* PatternProject.ProjectKind != PatternProjectKind.Needle: other version, no such kind here */ && HasModifiedStartInDesignState())
            {
                // Rows below the lowest pending form's bottom edge are saved before rasterizing, so
                // they can be put back after the start is removed; if the form sits at row 0 the
                // loop copies nothing.
                int minRowIndex = pendingForms.Min(f => f.LeftBottomFormLocation.Y);
                List<IRowData> rows = new();
                for (int i = 0; i < minRowIndex; ++i)
                {
                    RowData temp = DesignState.CreateUnattachedRow();
                    DesignState.GetRowByIndex(i).CopyTo(temp, true);
                    rows.Add(temp);
                }
                // Rasterizing rewrites design rows, which is why the rows beneath the forms were
                // copied first.
                DependencyInjectionFactory.GetInstance<IShapeToRasterform>().ConvertPendingFormOfSinglePatternToRasterform(this, null);

                // rows[i] was added for index i, so each saved row takes the transparency that
                // rasterizing produced at the same index while keeping its other data from before.
                for (int i = 0; i < minRowIndex; ++i)
                {
                    RowData dsdRow = DesignState.GetRowByIndex(i);
                    rows[i].Set(NeedleDataKind.Transparency, dsdRow.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable());
                }

                // Both branches switch off removal of columns outside the form before RemoveStart.
                rs.IsRemoveOutsideFormColumnsActive = false;
                rs.RemoveStart(DesignState, startData.StartElementKeyOrId);

                // The saved rows go back in at index 0 once the start is removed, and
                // UpdateUsedInformation then recomputes the used information over the rebuilt
                // rows.
                DesignState.InsertRows(0, [.. rows], false);
                designState.UpdateUsedInformation();

                // The translated text is used as a format string, with the pattern's
                // TranslatedName as its argument, and is added to the project's output messages.
                var message = TranslationManager.Translation["Msg_StartAndFormConvertedToNewVersion"];

                EvidenceMessageOutput msg = new(string.Format(message.ToString(), TranslatedName), false);
                PatternProject.AddOutputMessage(msg);
            }
            else
            {
                // The row number is read before RemoveStart changes the rows; for example, 12
                // means 12 placeholder rows are inserted at the top and each pending form is
                // anchored to the row at index 12, the first row after them.
                int number = lastRow.RowNumber;
                rs.IsRemoveOutsideFormColumnsActive = false;
                rs.RemoveStart(designState, startData.StartElementKeyOrId);

                if (!pickingUpElementKeyOrId.IsEmpty)
                {
                    // The key is saved before RemovePickingUp and written back afterwards, so the
                    // field still holds it when it is passed to SetStartDataForRasterize below.
                    UnionKeKeyOrId tempPickingUp = pickingUpElementKeyOrId;
                    rs.RemovePickingUp(designState, pickingUpElementKeyOrId);
                    this.pickingUpElementKeyOrId = tempPickingUp;
                }

                IRowData[] inserted = new IRowData[number];
                for (int i = 0; i < inserted.Length; ++i)
                {
                    inserted[i] = designState.CreateUnattachedRow();
                    // This flag marks the placeholder rows that stand in for the removed start;
                    // ConvertStartAndPendingForm2 sets the same flag from the counter.
                    inserted[i].IsInsertedForStartInPendingForm = true;
                }

                designState.InsertRows(0, inserted, false);

                foreach (PendingFormData item in pendingForms)
                {
                    // Each form keeps its anchor column but moves to the first row after the
                    // placeholders, gets the start data, and has its rasterized form reset to
                    // null.
                    item.SetLocation(item.ColumnOfAnchor, designState.GetRowByIndex(number));
                    item.SetStartDataForRasterize(StartDataSource.SinglePattern, startData, pickingUpElementKeyOrId);
                    item.RasteredForm = null;
                }

                var message = TranslationManager.Translation["Msg_StartConvertedToNewVersion"];

                EvidenceMessageOutput msg = new(string.Format(message.ToString(), TranslatedName), false);
                PatternProject.AddOutputMessage(msg);
            }
        }
    }

    private void ConvertStartAndPendingForm2()
    {
        // This is skipped when there are no pending forms or when the counter is already zero.
        if (pendingForms.Count > 0 && DesignState.NumberInsertedRowsByStart != 0)
        {
            // The first NumberInsertedRowsByStart rows are flagged and the counter is then reset
            // to 0, so calling this again flags nothing more.
            for (int i = 0; i < DesignState.NumberInsertedRowsByStart; ++i)
            {
                designState.GetRowByIndex(i).IsInsertedForStartInPendingForm = true;
            }
            DesignState.NumberInsertedRowsByStart = 0;
        }
    }
}
