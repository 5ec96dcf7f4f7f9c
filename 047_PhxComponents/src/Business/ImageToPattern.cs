/*
 * Copies a pattern element's needle data into a design, in one of two ways. Insert merges the
 * element row by row into the design, starting just after an inserted start, and shifts it right
 * by the left doubling width when doubling is on. Insert also lets empty source values leave the
 * design's values in place. InsertColorToPosition overwrites front and rear colors in a rectangle
 * placed at a 1-based needle and row, clipped to the design. It then asks the jacquard service to
 * refresh every jacquard key found under that rectangle. Both methods end with a single
 * UpdateTransactionClient call on the design state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business
{
    class ImageToPattern : IImageToPattern
    {
        public void Insert(IDesignStateData designState, IPatternElementData pe)
        {
            IStartData startData = designState.SinglePattern.StartData;

            int firstRowIndex = 0;
            // Element rows start at design row 0 unless a start is inserted and its rows are
            // found, in which case they begin on the row after the start's last row.
            if (!startData.StartElementKeyOrId.IsEmpty)
            {
                if (DependencyInjectionFactory.GetInstance<IReplaceStart>().GetFirstAndLastRowOfInsertedStart(startData.StartElementKeyOrId, designState, out _, out IRowData startLastRow))
                    firstRowIndex = startLastRow.RowIndex + 1;
            }

            // With doubling, target needle k runs ahead of source needle i by DoublingWidthLeft;
            // with a width of 4, source needle 0 lands on design needle 4.
            int startComponentRepetition = 0;
            if (startData.UseDoubling)
                startComponentRepetition = startData.DoublingWidthLeft;

            bool isDesignSchaftMode = false; // other version: designState.PatternProject.ProjectKind == PatternProjectKind.Tubular
            
            foreach (IRowData sourceStatePeData in pe.StateData.Rows)
            {
                // The index advances even when no design row exists, so element rows past the
                // design's end are dropped without shifting the rows that follow.
                IRowData targetRowData = designState.GetRowByIndex(firstRowIndex++);
                if (targetRowData == null)
                    continue;

                INeedleDataColorIndexFront kfront = sourceStatePeData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
                INeedleDataColorIndexRear krear = sourceStatePeData.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear);
                INeedleDataNeedleActionFront af = sourceStatePeData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                INeedleDataNeedleActionRear ar = sourceStatePeData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
                INeedleDataTransparency transp = sourceStatePeData.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency);

                // These are writable copies of the design row's data, so nothing changes in the
                // design until the Set calls after the needle loop.
                INeedleDataColorIndexFrontRw kfrontRw = targetRowData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                INeedleDataColorIndexRearRw krearRw = targetRowData.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                INeedleDataNeedleActionFrontRw afRw = targetRowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                INeedleDataNeedleActionRearRw arRw = targetRowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                INeedleDataTransparencyRw transpRw = targetRowData.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();

                // The bound clips the merge to the design width after the shift; a 100-needle
                // source row, an 80-needle design row and an offset of 4 copy 76 needles.
                for (int i = 0, k = startComponentRepetition; i < Math.Min(kfront.Length, kfrontRw.Length - startComponentRepetition); i++, k++)
                {
                    // AFnotCon1 transparency (another version's) was carried into the design only
                    // outside tubular projects.
                    if (false /* other version: transp[i] == NeedleTransparency.AFnotCon1 && !isDesignSchaftMode */)
                    {
                        // other version: transpRw[k] = NeedleTransparency.AFnotCon1;
                    }
                    else if ((byte)transp[i] == 0)
                    {
                        if (false /* other version: af[i] == NeedleActionId.C && ar[i] == NeedleActionId.C */)
                        {
                            afRw[k] = af[i];
                            arRw[k] = ar[i];
                            kfrontRw[k] = Key16.Empty;
                            krearRw[k] = Key16.Empty;
                        }
                        else
                        {
                            // An empty action (another version's A) and color key 0 count as empty here, so they leave the
                            // design's existing value in place instead of overwriting it.
                            if (af[i] != NeedleActionId.Undefined) // other version: A (empty)
                                afRw[k] = af[i];
                            if (ar[i] != NeedleActionId.Undefined)
                                arRw[k] = ar[i];
                            // A color key of 0 counts as empty here, so the design keeps its own
                            // color on that needle.
                            if(kfront[i].Key != 0)
                                kfrontRw[k] = kfront[i];
                            if (krear[i].Key != 0)
                                krearRw[k] = krear[i];
                        }
                    }
                }
                // All four planes are written back, even when no needle in the row changed.
                targetRowData.Set(NeedleDataKind.NeedleActionFront, afRw);
                targetRowData.Set(NeedleDataKind.NeedleActionRear, arRw);
                targetRowData.Set(NeedleDataKind.ColorIndexFront, kfrontRw);
                targetRowData.Set(NeedleDataKind.ColorIndexRear, krearRw);

                // Transparency is written back only when its writable copy reports a change.
                if (transpRw.IsModified)
                    targetRowData.Set(NeedleDataKind.Transparency, transpRw);
            }
            // One update after all rows notifies the transaction client once for the whole insert.
            designState.UpdateTransactionClient();
        }

        /// <summary>
        /// targetNeedleNr and targetRowNr are 1-based; a position beyond the design's needle or row
        /// count returns with no change and no update.
        /// </summary>
        public void InsertColorToPosition(IDesignStateData designState, IPatternElementData pe, int targetNeedleNr, int targetRowNr)
        {
            int rows = pe.StateData.NrOfRows;
            int needle = pe.StateData.NrOfNeedles;
            int tRows = designState.NrOfRows;
            int tNeedles = designState.NrOfNeedles;

            if(targetRowNr > tRows || targetNeedleNr > tNeedles)
                return;

            // Clipping keeps the block inside the design; with 100 design needles, a start at
            // needle 95 and a 10-needle element, min(10, 100 - 95 + 1) = 6 needles cover 95 to
            // 100.
            int min_needle = Math.Min(needle, (tNeedles - targetNeedleNr) + 1);
            int min_row = Math.Min(rows, (tRows - targetRowNr) + 1);

            HashSet<Key16> keysToUpdate = new HashSet<Key16>();

            for (int h = 0; h < min_row; h++)
            {
                int targetRow = targetRowNr + h;
                // Subtracting 1 turns the 1-based row number into the design's 0-based row index.
                IRowData targetRowData = designState.GetRowByIndex(targetRow - 1);

                INeedleDataColorIndexFrontRw kfront = targetRowData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                INeedleDataColorIndexRearRw krear = targetRowData.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                var j = targetRowData.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey);
                // The jacquard keys are only read, to learn which jacquards the recolored needles
                // belong to.
                j.TryGetInternalBuffer(out JKey16[] json);

                IRowData sourceRowData = pe.StateData.GetRowByIndex(h);

                sourceRowData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[] skfront);
                sourceRowData.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out Key16[] skrear);

                for (int i = 0; i < min_needle; i++)
                {
                    // Unlike Insert, colors are copied unconditionally, so empty source keys also
                    // overwrite the design.
                    kfront[i + targetNeedleNr - 1] = skfront[i];
                    krear[i + targetNeedleNr - 1] = skrear[i];
                    // Each non-empty jacquard key under a recolored needle is stored without its
                    // flags, and the set keeps each key once however many needles carry it.
                    if (json[i + targetNeedleNr - 1].Key != Key16.Empty.Key)
                        keysToUpdate.Add(json[i + targetNeedleNr - 1].UnFlaggedKey);
                }

                targetRowData.Set(NeedleDataKind.ColorIndexFront, kfront);
                targetRowData.Set(NeedleDataKind.ColorIndexRear, krear);
            }

            if (keysToUpdate.Any())
            {
                // The service is initialised with the design before any key is updated, and only
                // when at least one jacquard was touched.
                var ICreateDesignJacquard = DependencyInjectionFactory.GetInstance<ICreateDesignJacquard>();
                ICreateDesignJacquard.Init(designState);
                foreach (Key16 key in keysToUpdate)
                {
                    ICreateDesignJacquard.UpdateJacquardInPattern(key);
                }
            }
            designState.UpdateTransactionClient();
        }
    }
}
