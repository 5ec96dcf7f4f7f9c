using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business.Messages;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;

namespace Phx.Components.Business;

internal partial class FormShapeElement
{
    /// <summary>
    /// IsKnitThroughNeckLeftOnOrAfter / IsKnitThroughNeckRightOnOrAfter: Die Corners werden mit der Eigenschaft markiert, ob ab diesem Corner alle FormFields KeepThroughNeck haben.
    ///
    /// Dabei gibt es zwei Unterarten (ab links / ab rechts). Es kann z.B. alle KeepThroughNeckRight ab einer bestimmten Spalte geben, aber rechts davon nicht jedes Element dann KeepThroughNeckLeft sein.
    /// Weiterhin kann zwischen zwei Punkten die Schleifenformungsaktion eines Feldes wechseln.
    /// In beiden Fällen muss dieser Corner die Markierung 'IsKnitThroughNeck...' bekommen.
    ///
    /// Wird für jedes Feld eine Verbindung hergestellt, es muss aber nicht immer ein Schleifenform- Element gezwischen zwei Punkten liegen (z.B. können die Abbindung /3/1T sowohl links wie rechts verlängern,
    /// Elemente dazwischen müssen allerdings nicht vorhanden sein) gibt es die Sonderbehandlung, dass sich die Punkte einfach berühren, wird in beiden Richtungen geprüft
    /// ob sich ein Element homogen zwischen diesen Felder fortsetzt.
    /// </summary>
    private void FillImitatedNeckElement()
    {
        var form = dataReferences.CurrentForm;
        var tableShapeLine = dataReferences.CurrentRasterizeSingleShape.TableShapeLine;
        // der zIndex des aktuellen Schleifenform- Elements.
        var zIndex = shapeElement.ZIndex;

        var distance = dataReferences.Is1x1Technic ? 2 : 1;

        //Mit EndePult- Verhalten in Schlauch und H arbeitet Form immer mit der maximalen Maschinengröße.
        // dadurch befinden sich Userelemente immer im inneren Formularbereich, daher muss hier nicht geprüft werden, dass man sich in einer ValidColumn befindet.
        for (var row = rasterFormShapeElementInfo.FirstValidRow; row <= rasterFormShapeElementInfo.LastValidRow; row++)
        {
            var shapeFlags = form.ShapeFlags(row);

            var naFront = form.NeedleActionFront(row);
            var naRear = form.NeedleActionRear(row);
            var smFront = form.SystemModificationFront(row);
            var smRear = form.SystemModificationRear(row);
            var naZIndex = form.NeedleActionZIndex(row);

            int? keptThroughNeckRight = null;
            int? keptThroughNeckLeft = null;

            var foundKtnr = false;
            //für KeptThroughNeckRight fängt die Suche ganz links mit dem ersten Rand- Element (von der erzeugten Außenkante) an
            //FirstValidColumn spiegelt zumindest in FormPcps immer diesen Wert.
            for (var col = Math.Max(1, rasterFormShapeElementInfo.FirstValidColumn); col <= rasterFormShapeElementInfo.LastValidColumn; col++)
            {
                //innerer Teil der Kante
                if (rasterFormShapeElementInfo.Matrix[row, col].isInside)
                {
                    //falls davor ausgestopfte Felder sind, abbrechen
                    if (col - 1 < 0 || naFront[col - 1] == NeedleActionId.Not || zIndex < naZIndex[col - 1])
                    {
                        break;
                    }

                    FormFlagsEncoder.AddKnitThroughNeckRight(ref shapeFlags[col - 1]);

                    keptThroughNeckRight = col;
                    foundKtnr = true;
                    break;
                }
            }

            // falls auf dem letzten Element der Kante die Suche immer noch nach einem IsKeptThroughNeckRight
            // suchen Flag sucht, kann man hier die Suche danach ist muss das aktuelle Corner einen IsKeptThroughNeckRight Flag bekommen.
            // solang kein anderes Element bisher KeptThroughNeckRight hat können hier entstandene Lücken durch das KeptThroughNexkRight aufgefüllt werden.
            //
            // Probleme: fehlender Zwischenraum wird nicht erkannt, falls sich die links/rechts KeptThroughNecks berühren
            //
            // Da dies zu uneindeutigen Ergebnissen durch die "maximalen Zwischenraum"- Algorithmen führt, muss man hier gezielt die Fälle der
            // sich berührenden KeptThroughNecks behandeln und dort den Zwischenraum setzen.
            if (!foundKtnr)
            {
                for (var col = Math.Max(1, rasterFormShapeElementInfo.FirstValidColumn); col <= rasterFormShapeElementInfo.LastValidColumn; col++)
                {
                    if (rasterFormShapeElementInfo.Matrix[row, col].leftKey != 0 && rasterFormShapeElementInfo.Matrix[row, col - 1].rightKey != 0)
                    {
                        FormFlagsEncoder.AddKnitThroughNeckRight(ref shapeFlags[col - 1]);
                        FormFlagsEncoder.AddKnitThroughNeckLeft(ref shapeFlags[col]);
                    }
                }
            }

            // Mirror of the right-hand search: scans from the right edge for the first inside
            // column and marks the column just right of it as KnitThroughNeckLeft. The check
            // against TargetWidth keeps col + 1 inside the row arrays.
            for (var col = rasterFormShapeElementInfo.LastValidColumn; col >= 0; col--)
            {
                //innerer Teil der Kante
                if (rasterFormShapeElementInfo.Matrix[row, col].isInside)
                {
                    //falls dahinter ausgestopfte Felder sind, aborechen
                    //da die Suche ganz rechts beginnt und TargetWidth == FormSize.Width == NrOfNeedles muss man hier nicht prüfen, dass es sich um ein ValidColumn handelt
                    if (col + 1 >= dataReferences.TargetWidth || naFront[col + 1] == NeedleActionId.Not || zIndex < naZIndex[col + 1])
                    {
                        break;
                    }

                    FormFlagsEncoder.AddKnitThroughNeckLeft(ref shapeFlags[col + 1]);

                    keptThroughNeckLeft = col;
                    break;
                }
            }

            // Both borders are needed to split the row. If the shape touches an outer edge, or a
            // stuffed or higher-layered field blocks either side, the row is left alone apart from
            // the flags set above.
            if (keptThroughNeckRight == null || keptThroughNeckLeft == null)
            {
                continue;
            }

            //Spalten immer doppelt, also ist der Abstand zum nächsten Element der gleichen Eigenschaft bei Patronen 2 ansonsten 1
            //dabei sicherstellen, dass man immer am gleichen Versatz innerhalb des Einer/ Zweibreit - Systems prüft
            if (dataReferences.Is1x1Technic && keptThroughNeckLeft % 2 == 0)
            {
                keptThroughNeckLeft--;
            }

            //Überprüfungszähler für die Übereinstimmung mit den davor gefundenen bzw dahinter wieder gefundenen BindingsTypen
            var innerElementCunter = 0;

            ushort firstBindingKey = 0;

            //von keptThroughNeckRight aus nach rechts suchen und bei jeder Spalte den Abbindungstyp unter dem Feld überprüfen
            int cutKeyPosRight, cutKeyPosLeft;
            // Walks from the right neck border toward the left one, one needle step at a time (two
            // under 1x1 technic). It counts how far a single binding key (the bottom key of this
            // row, or else the top key of the row below) runs unbroken. The first key found must
            // belong to a narrowing shape line; any other first key ends the walk with
            // firstBindingKey reset to 0, so no cut is made.
            for (var col = keptThroughNeckRight.Value; col < keptThroughNeckLeft; col += distance)
            {
                //zuerst Binding Eintrag unter der Spalte abfragen, falls es da einen gibt, einen ggf gefundenen Bindungseintrag im Block davor vergessen
                if (rasterFormShapeElementInfo.Matrix[row, col].bottomKey != 0)
                {
                    if (firstBindingKey == 0)
                    {
                        firstBindingKey = rasterFormShapeElementInfo.Matrix[row, col].bottomKey;
                        //es kommt auch immer wieder zu strangulierten Abnehmern, die funktionieren meist per Zufall.
                        //man kann hier abbrechen, da wie oben im Kommentar beschrieben am Ende die Punkte durch etwas verbunden werden, das wiederum den Zwischenraum schließen muss
                        if (tableShapeLine[new Key16(firstBindingKey)].ShapeLineFunctionType == ShapeLineFunctionType.Narrowing)
                        {
                            continue;
                        }

                        firstBindingKey = 0;
                        break;
                    }

                    if (firstBindingKey == rasterFormShapeElementInfo.Matrix[row, col].bottomKey)
                    {
                        innerElementCunter += distance;
                    }
                }
                else
                {
                    // This reads the row below (row - 1). It relies on FirstValidRow being at
                    // least 1 whenever a column inside the neck has no bottom key.
                    if (rasterFormShapeElementInfo.Matrix[row - 1, col].topKey == 0)
                    {
                        break;
                    }

                    if (firstBindingKey == 0)
                    {
                        firstBindingKey = rasterFormShapeElementInfo.Matrix[row - 1, col].topKey;
                        //es kommt auch immer wieder zu strangulierten Abnehmern, die funktionieren meist per Zufall.
                        //man kann hier abbrechen, da wie oben im Kommentar beschrieben am Ende die Punkte durch etwas verbunden werden, das wiederum den Zwischenraum schließen muss
                        if (tableShapeLine[new Key16(firstBindingKey)].ShapeLineFunctionType == ShapeLineFunctionType.Narrowing)
                        {
                            continue;
                        }

                        firstBindingKey = 0;
                        break;
                    }

                    if (firstBindingKey != rasterFormShapeElementInfo.Matrix[row - 1, col].topKey)
                    {
                        break;
                    }

                    innerElementCunter += distance;
                }
            }

            // The cut lands at the end of the counted run. For example, right border 10, two
            // matching steps with distance 2, innerElementCunter 4, cut at column 14. Stuffed
            // needles are never turned into Keep.
            cutKeyPosRight = -1;
            if (firstBindingKey != 0)
            {
                cutKeyPosRight = keptThroughNeckRight.Value + innerElementCunter;
                if (naFront[cutKeyPosRight] != NeedleActionId.Not)
                {
                    // other version: naFront[cutKeyPosRight] = NeedleActionId.Keep;
                    // other version: naRear[cutKeyPosRight] = NeedleActionId.Keep;
                    smFront[cutKeyPosRight] = SystemModificationKind.None;
                    smRear[cutKeyPosRight] = SystemModificationKind.None;
                }
            }

            //da FK geschnitten wird darf man hier kein break haben das den GefundenFlag links wieder zurück setzt!
            innerElementCunter = 0;
            firstBindingKey = 0;

            //falls Binding Flags eingebaut wurden beziehen diese sich immer auf den letzten Bogenwert einer Spalte.
            for (var col = keptThroughNeckLeft.Value; col > keptThroughNeckRight; col -= distance)
            {
                //zuerst Binding Eintrag unter der Spalte abfragen, falls es da einen gibt, einen ggf gefundenen Bindungseintrag im Block davor vergessen
                if (rasterFormShapeElementInfo.Matrix[row, col].bottomKey != 0)
                {
                    if (firstBindingKey == 0)
                    {
                        firstBindingKey = rasterFormShapeElementInfo.Matrix[row, col].bottomKey;
                        //es kommt auch immer wieder zu strangulierten Abnehmern, die funktionieren meist per Zufall.
                        //man kann hier abbrechen, da wie oben im Kommentar beschrieben am Ende die Punkte durch etwas verbunden werden, das wiederum den Zwischenraum schließen muss
                        if (tableShapeLine[new Key16(firstBindingKey)].ShapeLineFunctionType == ShapeLineFunctionType.Narrowing)
                        {
                            continue;
                        }

                        firstBindingKey = 0;
                        break;
                    }

                    if (firstBindingKey == rasterFormShapeElementInfo.Matrix[row, col].bottomKey)
                    {
                        innerElementCunter += distance;
                    }
                }
                else
                {
                    if (rasterFormShapeElementInfo.Matrix[row - 1, col].topKey == 0)
                    {
                        break;
                    }

                    if (firstBindingKey == 0)
                    {
                        firstBindingKey = rasterFormShapeElementInfo.Matrix[row - 1, col].topKey;
                        //es kommt auch immer wieder zu strangulierten Abnehmern, die funktionieren meist per Zufall.
                        //man kann hier abbrechen, da wie oben im Kommentar beschrieben am Ende die Punkte durch etwas verbunden werden, das wiederum den Zwischenraum schließen muss
                        if (tableShapeLine[new Key16(firstBindingKey)].ShapeLineFunctionType == ShapeLineFunctionType.Narrowing)
                        {
                            continue;
                        }

                        firstBindingKey = 0;
                        break;
                    }

                    if (firstBindingKey != rasterFormShapeElementInfo.Matrix[row - 1, col].topKey)
                    {
                        break;
                    }

                    innerElementCunter += distance;
                }
            }

            cutKeyPosLeft = -1;
            if (firstBindingKey != 0)
            {
                // Here the run counts backwards from the left border. For example, left border 21
                // with innerElementCunter 2 gives a cut at column 19.
                cutKeyPosLeft = keptThroughNeckLeft.Value - innerElementCunter;
                if (naFront[cutKeyPosLeft] != NeedleActionId.Not)
                {
                    // other version: naFront[cutKeyPosLeft] = NeedleActionId.Keep;
                    // other version: naRear[cutKeyPosLeft] = NeedleActionId.Keep;
                    smFront[cutKeyPosLeft] = SystemModificationKind.None;
                    smRear[cutKeyPosLeft] = SystemModificationKind.None;
                }
            }

            //falls sich die Punkte berühren, in der nächsten Reihe ebenfalls trennen.
            if (cutKeyPosRight == -1 || cutKeyPosLeft == -1 || row >= rasterFormShapeElementInfo.LastValidRow
                || cutKeyPosRight + distance != cutKeyPosLeft)
            {
                continue;
            }

            var naFrontNextRow = form.NeedleActionFront(row + 1);
            var naRearNextRow = form.NeedleActionRear(row + 1);
            var smFrontNextRow = form.SystemModificationFront(row + 1);
            var smRearNextRow = form.SystemModificationRear(row + 1);

            // für den im vorherigen Verfahren gefundenen cutKeyPos einen weiteren Cut aufschließen, damit die Bindung besser geht
            if (naFrontNextRow[cutKeyPosRight] != NeedleActionId.Not)
            {
                // other version: naFrontNextRow[cutKeyPosRight] = NeedleActionId.Keep;
                // other version: naRearNextRow[cutKeyPosRight] = NeedleActionId.Keep;
                smFrontNextRow[cutKeyPosRight] = SystemModificationKind.None;
                smRearNextRow[cutKeyPosRight] = SystemModificationKind.None;
            }
        }
    }

    private void FillHoleElement()
    {
        // A hole is drawn as NoKnitting on front and rear with an empty colour. Because the needle
        // action is not null, the layering and flag reset in FillElementWithNeedleAction still
        // apply.
        FillElementWithNeedleAction(new FormNeedleAction(Guid.Empty, NeedleActionId.Not, NeedleActionId.Not), Key16.Empty);
    }

    private void FillInsideElement()
    {
        // This is a reference to the fill options. When keys are localized, the fill element or
        // pattern element written below changes the shape's stored options, not a copy.
        var fillOptions = shapeElement.FillOptionsRef;

        switch (fillOptions.FillKind)
        {
            case FillKind.Plane:
                // A plane fill takes a needle action or a knitting element. Only if no element is
                // set does it fall back to a colour-only fill. With neither set, the plane fill
                // does nothing.
                if (!fillOptions.FillElement.IsEmpty)
                {
                    // falls es sich um eine NA handelt, wird diese gefüllt.
                    if (dataReferences.CurrentKeAndNaTable.IsNeedleAction(fillOptions.FillElement.Id))
                    {
                        var needleAction = dataReferences.CurrentKeAndNaTable.GetNeedleAction(fillOptions.FillElement.Id);
                        FillElementWithNeedleAction(needleAction, fillOptions.FillColorKey);
                    }
                    else
                    {
                        // hier kommt der KE of NA referenzierte Key.
                        var module = dataReferences.CurrentKeAndNaTable.GetModule(fillOptions.FillElement);
                        if (module != null)
                        {
                            // prüfen ob das KE/FE typ konform ist für das aktuelle DessinModul
                            if ((dataReferences.IsKW && module.Module.MetaData.FabricType == FabricType.Kw)
                                || (!dataReferences.IsKW && module.Module.MetaData.FabricType != FabricType.Kw))
                            {
                                // Modules with ValidOfVersion 0 or less are reported as invalid
                                // instead of being used.
                                if (module.Module.MetaData.ValidOfVersion > 0)
                                {
                                    var regionizedModule = module.GetRegionizedModuleDataByRule(fillOptions.FillElement, dataReferences.Is1x1Technic, false, out _);
                                    if (regionizedModule != null)
                                    {
                                        FillWithKnittingElement(regionizedModule, fillOptions);
                                        // When localizing, a fill element given by id is replaced
                                        // by the module's key. This happens only after a
                                        // successful fill.
                                        if (dataReferences.IsLocalizeKnittingElementKeys)
                                        {
                                            if (fillOptions.FillElement.IsId)
                                            {
                                                fillOptions.FillElement = ((IRegionizedModuleData)module.Module).Key;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        var posId = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(StartPoint.X, StartPoint.Y);
                                        dataReferences.ErrorMessages.Add(new RAZ_KnittingElementNotFoundFillElementMessage(posId));
                                    }
                                }
                                else
                                {
                                    var posId = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(StartPoint.X, StartPoint.Y);
                                    dataReferences.ErrorMessages.Add(new RAZ_InvalidKnittingElementFillElementMessage(module.Module.MetaData.Name, posId));
                                }
                            }
                            else
                            {
                                var posId = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(StartPoint.X, StartPoint.Y);
                                dataReferences.ErrorMessages.Add(new RAZ_InvalidFabricTypeFillingMessage(module.Module.MetaData.Name, posId));
                            }
                        }
                        else
                        {
                            var posId = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(StartPoint.X, StartPoint.Y);
                            dataReferences.ErrorMessages.Add(new RAZ_KnittingElementNotFoundFillElementMessage(posId));
                        }
                    }
                }
                else if (fillOptions.FillColorKey.Key != 0)
                {
                    FillElementWithNeedleAction(null, fillOptions.FillColorKey);
                }

                break;

            case FillKind.Image:
                if (!fillOptions.FillPatternElement.IsEmpty)
                {
                    var patternElement = dataReferences.CurrentKeAndNaTable.GetPatternElement(fillOptions.FillPatternElement);
                    if (patternElement != null)
                    {
                        FillWithPatternElement(patternElement, fillOptions);
                        if (dataReferences.IsLocalizeKnittingElementKeys)
                        {
                            if (fillOptions.FillPatternElement.IsId)
                            {
                                fillOptions.FillPatternElement = new UnionKeyOrId(patternElement.PatternElement.Key);
                            }
                        }
                    }
                    else
                    {
                        var posId = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(StartPoint.X, StartPoint.Y);
                        dataReferences.ErrorMessages.Add(new RAZ_PatternElementNotFoundFillElementMessage(posId));
                    }
                }

                break;

            default:
                // Any FillKind other than Plane or Image is not handled and throws.
                throw new NotImplementedException();
        }
    }

    private void FillElementWithNeedleAction(FormNeedleAction needleAction, Key16 colorKey)
    {
        var form = dataReferences.CurrentForm;
        // ein Schleifenform- Element kann immer nur die bisher im Dessin vorhandene Struktur ersetzen
        // oder diese an den fehlenden Stellen ergänzen, deshalb bekommt jeder Eintrag den zIndex des aktuellen Schleifenformungselement.
        // Anschließend werden all diejenigen Corner-Patronen- Elemente genauer als Ke/NA- Patronenelemnte behandelt, deren zIndex
        // kleiner ist als der des aktuellen Schleifenformungslements. D.h. nur diejenigen, welche sich unter dem Schleifenformungslement befinden
        var zIndex = shapeElement.ZIndex;

        // With neither a needle action nor a colour there is nothing to write.
        if (needleAction == null && colorKey.Key == 0)
        {
            return;
        }

        for (var row = rasterFormShapeElementInfo.FirstValidRow; row <= rasterFormShapeElementInfo.LastValidRow; row++)
        {
            var naFront = form.NeedleActionFront(row);
            var naRear = form.NeedleActionRear(row);
            var smFront = form.SystemModificationFront(row);
            var smRear = form.SystemModificationRear(row);
            var symbolId = form.NeedleSymbolId(row);
            var koKey16 = form.NeedleKeKey(row);
            var okOffsetX = form.NeedleKeOffsetX(row);
            var okOffsetY = form.NeedleKeOffsetY(row);
            var naZIndex = form.NeedleActionZIndex(row);
            var fadeoutKey = form.RasterFadeoutKey(row);
            var borderColorKey = dataReferences.CurrentWorkingMode == FormCreationWorkingMode.ForRasterForm ? form.FormBorderColorKey(row) : null;
            var jacquards = form.JacquardKey(row);

            var shapeFlags = form.ShapeFlags(row);

            var cfFront = form.ColorIndexFront(row);
            var cfRear = form.ColorIndexRear(row);
            var cfZIndex = form.ColorZIndex(row);

            var kwLayer = form.GetRowKwLayer(row);

            for (var col = rasterFormShapeElementInfo.FirstValidColumn; col <= rasterFormShapeElementInfo.LastValidColumn; col++)
            {
                // Stuffed needles and cells outside the shape are never touched. This applies to
                // both the needle action and the colour.
                if (naFront[col] == NeedleActionId.Not || !rasterFormShapeElementInfo.Matrix[row, col].isInside)
                {
                    continue;
                }

                // Needle data is replaced only where the existing zIndex is not above this shape,
                // so elements layered above it are kept.
                if (needleAction != null && naZIndex[col] <= zIndex)
                {
                    if (dataReferences.CurrentWorkingMode != FormCreationWorkingMode.ForRasterForm || !dataReferences.IsKW)
                    {
                        // Under 1x1 technic only odd columns get the needle action and even
                        // columns are set to Keep. NoKnitting is written to every column, so a
                        // hole under 1x1 technic stays fully closed.
                        if (!dataReferences.Is1x1Technic || needleAction.Front == NeedleActionId.Not)
                        {
                            naFront[col] = needleAction.Front;
                            naRear[col] = needleAction.Rear;
                        }
                        else if (col % 2 == 0)
                        {
                            // other version: naFront[col] = NeedleActionId.Keep;
                            // other version: naRear[col] = NeedleActionId.Keep;
                        }
                        else
                        {
                            naFront[col] = needleAction.Front;
                            naRear[col] = needleAction.Rear;
                        }

                        jacquards[col] = JKey16.SpecialDontInsertFadeOutJacquardKey;

                        // set ShapeFlags fpr correct User Color Layer assignment (for bottom Layers and also for double bottom!)
                        shapeFlags[col] = FormFlags.None;

                        // set FormBorderColorKey
                        if (borderColorKey != null)
                        {
                            borderColorKey[col] = Key16.Empty;
                        }
                    }
                    else if (kwLayer.ToString() == dataReferences.RasterFormMode.ToString())
                    {
                        if (kwLayer == KwLayer.L1)
                        {
                            if (form.GetColumnKwLayer(col) != KwLayer.L1)
                            {
                                // other version: naFront[col] = needleAction.Front != NeedleActionId.Not ? NeedleActionId.Keep : NeedleActionId.Not;
                                // other version: naRear[col] = needleAction.Rear != NeedleActionId.Not ? NeedleActionId.Cut : NeedleActionId.Not;
                            }
                            else
                            {
                                naFront[col] = needleAction.Rear;
                                naRear[col] = needleAction.Front;
                            }
                        }
                        else
                        {
                            if (form.GetColumnKwLayer(col) != KwLayer.L0)
                            {
                                // other version: naFront[col] = needleAction.Front != NeedleActionId.Not ? NeedleActionId.Draw : NeedleActionId.Not;
                                // other version: naRear[col] = needleAction.Rear != NeedleActionId.Not ? NeedleActionId.Keep : NeedleActionId.Not;
                            }
                            else
                            {
                                naFront[col] = needleAction.Front;
                                naRear[col] = needleAction.Rear;
                            }
                        }
                    }

                    // remove SystemModifications
                    smFront[col] = SystemModificationKind.None;
                    smRear[col] = SystemModificationKind.None;

                    // To be a pure/real user defined shape
                    symbolId[col] = SymbolId.User_defined;
                    koKey16[col] = KeKey16.Empty;
                    fadeoutKey[col] = Key16.Empty;
                    // ushort.MaxValue in both offsets marks the cell as having no knitting element
                    // position.
                    okOffsetX[col] = okOffsetY[col] = ushort.MaxValue;

                    naZIndex[col] = zIndex;

                    shapeFlags[col] = FormFlags.None;

                    // set FormBorderColorKey
                    if (borderColorKey != null)
                    {
                        borderColorKey[col] = Key16.Empty;
                    }
                }

                // Colour is layered on its own, using the colour zIndex instead of the needle
                // action zIndex. A colour key of 0 means the shape has no colour fill.
                if (colorKey.Key == 0 || cfZIndex[col] > zIndex || colorKey.Key == 0)
                {
                    continue;
                }

                cfFront[col] = colorKey;
                cfRear[col] = colorKey;

                cfZIndex[col] = zIndex;

                shapeFlags[col] = FormFlags.None;

                // set FormBorderColorKey
                if (borderColorKey != null)
                {
                    borderColorKey[col] = Key16.Empty;
                }
            }
        }
    }

    private void FillWithKnittingElement(IRegionizedModuleData ke, IShapeElementFillOptionsRef fillOptions)
    {
        var workRows = ke.StateData.DesignRows.ToArray();
        var workRowsCount = workRows.Length;
        var workNeedles = ke.StateData.NrOfNeedles;

        var form = dataReferences.CurrentForm;
        const int INVALID_COL = -1;
        const int INVALID_ROW = -1;
        var startCol = INVALID_COL;
        var startRow = INVALID_ROW;

        // Ausgangskoordinaten bestimmen
        if (true /* other version: fillOptions.FillReferenceStartPosition != ShapeElementReferencePosition.Origin */)
        {
            // For positions other than Origin, the anchor is the first knitted needle of the whole
            // form, searched row by row from the bottom. If every needle is NoKnitting, both
            // values stay -1.
            for (var r = 0; r < dataReferences.TargetHeight; r++)
            {
                var naFront = form.NeedleActionFront(r);
                for (var c = 0; c < dataReferences.TargetWidth; c++)
                {
                    if (naFront[c] != NeedleActionId.Not)
                    {
                        startRow = r;
                        startCol = c;
                        break;
                    }
                }

                if (startCol != INVALID_COL)
                {
                    break;
                }
            }
        }
        else
        {
            startCol = rasterFormShapeElementInfo.FirstValidColumn;
            startRow = rasterFormShapeElementInfo.FirstValidRow;
        }

        // Offset is handled similar to FormNeedleAction transformation in design module space
        // <-- horizontal
        startCol += fillOptions.FillDistanceStitchesX;
        // This shifts the anchor back by whole element widths until it is at or below 0, so tiling
        // from it covers column 0. For example, start 5 with width 4 gives 1, then -3.
        while (startCol > 0)
        {
            startCol -= workNeedles;
        }

        // /\ vertical
        startRow += fillOptions.FillDistanceStitchesY;
        while (startRow > 0)
        {
            startRow -= workRowsCount;
        }

        // Determine bounds of indexed KE space for efficient index lookup
        var minRow = Math.Max(0, rasterFormShapeElementInfo.FirstValidRow - workRowsCount);
        var maxRow = Math.Min(dataReferences.TargetHeight - 1, rasterFormShapeElementInfo.LastValidRow + workRowsCount);
        var minCol = Math.Max(0, rasterFormShapeElementInfo.FirstValidColumn - workNeedles);
        var maxCol = Math.Min(dataReferences.TargetWidth - 1, rasterFormShapeElementInfo.LastValidColumn + workNeedles);

        // Create temp coordinate index for fast lookup
        var cellsByPosition = new FillCell[dataReferences.TargetHeight, dataReferences.TargetWidth];
        var coveredIndeces = new HashSet<int>();
        var uncoveredIndeces = new HashSet<int>();

        for (var r = startRow; r < dataReferences.TargetHeight + workRowsCount; r += workRowsCount)
        {
            // The upper bounds are exclusive here, so a tile whose origin lies exactly on maxRow
            // or maxCol is not placed.
            if (r < minRow || r >= maxRow)
            {
                continue;
            }

            for (var c = startCol; c < dataReferences.TargetWidth; c += workNeedles)
            {
                if (c < minCol || c >= maxCol)
                {
                    continue;
                }

                // Each tile gets an id made from its origin. Cells that keep the default Index of
                // 0 count as having no tile in every later check.
                var index = r * (dataReferences.TargetWidth / workNeedles + 1) + c + 1;
                coveredIndeces.Add(index);
                for (ushort workRow = 0; workRow < workRowsCount; workRow++)
                {
                    for (ushort workCol = 0; workCol < workNeedles; workCol++)
                    {
                        var rr = r + workRow;
                        var cc = c + workCol;
                        if (rr >= 0 && rr < dataReferences.TargetHeight && cc >= 0 && cc < dataReferences.TargetWidth)
                        {
                            cellsByPosition[rr, cc].Index = index;
                            cellsByPosition[rr, cc].KeX = workCol;
                            cellsByPosition[rr, cc].KeY = workRow;
                        }
                    }
                }
            }
        }

        // Exact keeps only the tile cells inside the shape. Jagged drops every tile that has any
        // cell outside the shape. Overlaid drops only tiles with no cell inside the shape.
        if (fillOptions.FillEdgingType == EdgingType.Exact)
        {
            // For exact lookup remove all cells not within original pattern boundaries in entire KE space
            for (var r = minRow; r <= maxRow; r++)
            {
                for (var c = 0; c < form.Width; c++)
                {
                    if (!rasterFormShapeElementInfo.Matrix[r, c].isInside)
                    {
                        cellsByPosition[r, c].Index = 0;
                    }
                }
            }
        }
        else if (false /* other version: fillOptions.FillEdgingType == EdgingType.Jagged */)
        {
            // For jagged lookup find KE elements in KE space that are not referenced within original pattern boundaries (will replace entire KE)
            for (var r = minRow; r <= maxRow; r++)
            {
                for (var c = minCol; c <= maxCol; c++)
                {
                    if (!rasterFormShapeElementInfo.Matrix[r, c].isInside)
                    {
                        uncoveredIndeces.Add(cellsByPosition[r, c].Index);
                    }
                }
            }
        }
        else if (fillOptions.FillEdgingType == EdgingType.Overlaid)
        {
            // For overlaid lookup find KE elements that are only referenced outside original pattern boundaries (will NOT fully replace entire KE)
            uncoveredIndeces = new HashSet<int>(coveredIndeces);
            for (var r = minRow; r <= maxRow; r++)
            {
                for (var c = minCol; c <= maxCol; c++)
                {
                    if (rasterFormShapeElementInfo.Matrix[r, c].isInside)
                    {
                        var i = cellsByPosition[r, c].Index;
                        uncoveredIndeces.Remove(i);
                    }
                }
            }
        }

        var zIndex = shapeElement.ZIndex;

        var color = fillOptions.FillColorKey;

        int? needleCenter = null;

        // KE patches row are determined but the exact offset within the patterns X-axis is unknown as columns (needles) might overlap with the pattern.
        for (var r = minRow; r <= maxRow; r++)
        {
            for (var c = minCol; c < maxCol; c++)
            {
                if (cellsByPosition[r, c].Index != 0)
                {
                    needleCenter = cellsByPosition[r, c].KeY;
                    break;
                }
            }

            // A null needleCenter compares as false, so rows before the first tiled cell are
            // skipped.
            if (needleCenter >= 0)
            {
                var naFront = form.NeedleActionFront(r);
                var naRear = form.NeedleActionRear(r);
                var smFront = form.SystemModificationFront(r);
                var smRear = form.SystemModificationRear(r);
                var symbolId = form.NeedleSymbolId(r);
                var fadeoutKey = form.RasterFadeoutKey(r);
                var koKey16 = form.NeedleKeKey(r);
                var okOffsetX = form.NeedleKeOffsetX(r);
                var okOffsetY = form.NeedleKeOffsetY(r);
                var naZIndex = form.NeedleActionZIndex(r);
                var formModuleKeys = form.FormModuleKey(r);
                var shapeFlags = form.ShapeFlags(r);
                var cfFront = form.ColorIndexFront(r);
                var cfRear = form.ColorIndexRear(r);
                var cfZIndex = form.ColorZIndex(r);
                var borderColorKey = dataReferences.CurrentWorkingMode == FormCreationWorkingMode.ForRasterForm ? form.FormBorderColorKey(r) : null;
                var jacquards = form.JacquardKey(r);

                workRows[needleCenter.Value].GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out var workSymbolIds);
                workRows[needleCenter.Value].GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out var workColorFronts);
                workRows[needleCenter.Value].GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out var workColorRears);
                workRows[needleCenter.Value].GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront).TryGetInternalBuffer(out var workSM1);
                workRows[needleCenter.Value].GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear).TryGetInternalBuffer(out var workSM2);

                for (var c = 0; c < dataReferences.TargetWidth; c++)
                {
                    if (naFront[c] == NeedleActionId.Not)
                    {
                        // do not change a column that cannot be knitted.
                        continue;
                    }

                    // Only cells of tiles that were kept get the element's needle data. The needle
                    // data is written only where this shape is not layered below existing content.
                    if (cellsByPosition[r, c].Index > 0 && !uncoveredIndeces.Contains(cellsByPosition[r, c].Index))
                    {
                        //das entsprechende Ke innerhalb des Moduls finden
                        var workX = cellsByPosition[r, c].KeX;

                        if (zIndex >= naZIndex[c])
                        {
                            symbolId[c] = workSymbolIds[workX];
                            naFront[c] = NeedleActionId.Stitch;
                            naRear[c] = NeedleActionId.Stitch;

                            // The front system modification of the element goes to the front of the
                            // form, and the rear one to the rear.
                            smFront[c] = workSM1[workX];
                            smRear[c] = workSM2[workX];

                            naZIndex[c] = zIndex;

                            fadeoutKey[c] = Key16.Empty;

                            koKey16[c] = ke.Key;
                            okOffsetX[c] = workX;
                            okOffsetY[c] = (ushort)needleCenter;

                            formModuleKeys[c] = KeKey16.Empty;

                            // To be a pure/real user defined knitting element
                            jacquards[c] = JKey16.SpecialDontInsertFadeOutJacquardKey;

                            // set ShapeFlags fpr correct User Color Layer assignment (for bottom Layers and also for double bottom!)
                            shapeFlags[c] = FormFlags.None;

                            // set FormBorderColorKey
                            if (borderColorKey != null)
                            {
                                borderColorKey[c] = Key16.Empty;
                            }
                        }

                        // A fill colour in the options takes the place of the element's own
                        // colours. Without one, the element's colours are used only where it has
                        // any.
                        if (color.Key != 0)
                        {
                            // Color per Element overides internal Color information
                            if (cfZIndex[c] <= zIndex)
                            {
                                cfFront[c] = color;
                                cfRear[c] = color;

                                cfZIndex[c] = zIndex;

                                shapeFlags[c] = FormFlags.None;

                                if (borderColorKey != null)
                                {
                                    borderColorKey[c] = Key16.Empty;
                                }
                            }
                        }
                        else if ((workColorFronts[workX].Key != 0 || workColorRears[workX].Key != 0) && cfZIndex[c] <= zIndex)
                        {
                            cfFront[c] = workColorFronts[workX];
                            cfRear[c] = workColorRears[workX];

                            cfZIndex[c] = zIndex;

                            shapeFlags[c] = FormFlags.None;

                            if (borderColorKey != null)
                            {
                                borderColorKey[c] = Key16.Empty;
                            }
                        }
                    }
                    else if (color.Key != 0 && (rasterFormShapeElementInfo.Matrix[r, c].isInside && cfZIndex[c] <= zIndex))
                    {
                        // Color per Element in edge region overide internal Color information
                        cfFront[c] = color;
                        cfRear[c] = color;

                        cfZIndex[c] = zIndex;

                        shapeFlags[c] = FormFlags.None;

                        if (borderColorKey != null)
                        {
                            borderColorKey[c] = Key16.Empty;
                        }
                    }
                }
            }
        }
    }
}
