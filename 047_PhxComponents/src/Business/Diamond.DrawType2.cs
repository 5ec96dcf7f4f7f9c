using System;
using Phx.Components.Business.Drawing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Diamond;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business
{
    partial class Diamond : IDiamond
    {
        /// <summary>
        /// Draws one diamond into the rows starting at row.RowIndex + distanceHeight. Each of the
        /// five areas gets its own colour, front needle action and rear needle action, and its area
        /// marker is recorded in diamondArray. The lower and upper halves are mirror images about
        /// the middle row.
        /// </summary>
        private void DrawDiamondType2(IPatternElementData patternElement, IRowData row, int column, int height,
                                      int width, int stepWidth, int stepHeight, int distanceWidth, int distanceHeight,
                                      int additionalWidth, ISingleDiamondData singleDiamondData)
        {
            Key16 color = singleDiamondData.ColorLeftDown;
            NeedleActionId needleActionId = singleDiamondData.NaLeftDown;
            NeedleActionId needleActionIdRear = singleDiamondData.NaLeftDownRear;

            // A zero or negative distanceHeight means no vertical gap, and the diamond starts at
            // row itself.
            int actuallyDistanceHeight = 0;
            {
                // Falls ein zusätzlicher Abstand in der Y-Achse vorhanden ist
                actuallyDistanceHeight = 0 < distanceHeight ? distanceHeight : 0;
            }


            // Die aktuelle Zeile ist die 1. Zeile
            int currentRow = row.RowIndex + actuallyDistanceHeight;

            int rowIndex = currentRow;

            // Die Anzahl der Schritte, die nach oben in x-Richtung gegangen wird
            int stepSum = (width - stepWidth) / stepWidth;

            // Es muss immer eine gerade Anzahl von Schritten gegangen werden
            if ((1 & stepSum) != 0)
            {
                // Eins abziehen
                stepSum--;
            }

            // newHeight sets where the centre area starts to stretch to the right edge in the
            // later passes.
            int newHeight = height - stepHeight;

            // Der Abstand zur linken unteren Seite bereichnen
            int downSpace = stepWidth * stepSum / 2;

            // ... und gleich zu der berechneten Spalte dazurechnen
            int changedColumn = column + downSpace;

            // The right part takes what remains after the left margin and the first centre step.
            // For width 20 this is 20 - 8 - 2 = 10, so 8 + 2 + 10 covers the whole width. An odd
            // leftover step ends up on the right side.
            int c2 = width - downSpace - stepWidth;

            if (0 < distanceWidth)
            {
                // A horizontal gap is added only to the right part, so the gap columns take the
                // right-hand colour.
                c2 += distanceWidth;
            }

            // Hilfsvariable für die zusätzliche Breite einer Diamond-Liste
            int aw = 0;

            // Falls es negative ist, muss der Rand links verbreitert werden
            if (additionalWidth < 0)
            {
                aw = Math.Abs(additionalWidth);
            }

            // Linke untere Seite
            int diamondWidth = downSpace + aw;

            // A negative additionalWidth moves the start of the left parts that many columns to
            // the left of column and widens them by the same amount. The total width stays
            // unchanged.
            int rightColumn = column - aw;

            int stepCount = 0;

            // The lower half covers rows currentRow to currentRow + height / 2 - 1. For an odd
            // height the middle row is left to the loop that walks down from the top. For example,
            // with height 9 this loop draws offsets 0 to 3 and the upper loops draw 8 down to 4.
            while (rowIndex < (currentRow + height / 2))
            {
                // Den texttileditor-Zeileneintrag holen
                IRowData tmpRow = patternElement.StateData.GetRowByIndex(rowIndex);

                // Falls die Schrittanzahl erreicht worden ist
                if ((stepHeight <= stepCount) && (0 == (stepCount % stepHeight)))
                {
                    diamondWidth -= stepWidth;
                }

                CopyData(tmpRow, rightColumn, diamondWidth, color, needleActionId,
                         needleActionIdRear, null, true,
                         DiamondDataArray.DiamondLeftLower);
                rowIndex++;
                stepCount++;
            }

            // Linke obere Seite

            color = singleDiamondData.ColorLeftUp;
            needleActionId = singleDiamondData.NaLeftUp;
            needleActionIdRear = singleDiamondData.NaLeftUpRear;

            // The upper half is drawn from the top row down to the middle, so its widths mirror
            // the lower half.
            rowIndex = currentRow + height - 1;
            int center = currentRow + (height / 2);

            diamondWidth = downSpace + aw;
            rightColumn = column - aw;
            stepCount = 0;
            while (center <= rowIndex)
            {
                // Den texttileditor-Zeileneintrag holen
                IRowData tmpRow = patternElement.StateData.GetRowByIndex(rowIndex);

                // Falls die Schrittanzahl erreicht worden ist
                if ((stepHeight <= stepCount) && (0 == (stepCount % stepHeight)))
                {
                    diamondWidth -= stepWidth;
                }

                CopyData(tmpRow, rightColumn, diamondWidth, color, needleActionId,
                         needleActionIdRear, null, true,
                         DiamondDataArray.DiamondLeftUpper);
                rowIndex--;
                stepCount++;
            }

            // Rechte untere Seite
            color = singleDiamondData.ColorRightDown;
            needleActionId = singleDiamondData.NaRightDown;
            needleActionIdRear = singleDiamondData.NaRightDownRear;

            rowIndex = currentRow;

            aw = 0;
            // Only a positive additionalWidth widens the right parts. A negative one was already
            // used on the left, so it is never applied on both sides.
            if (0 < additionalWidth)
            {
                aw = additionalWidth;
            }

            diamondWidth = c2 + aw;
            // The right parts start just past the first centre step, at column + downSpace +
            // stepWidth.
            changedColumn = changedColumn + stepWidth;
            stepCount = 0;
            while (rowIndex < (currentRow + (height / 2)))
            {
                // Den texttileditor-Zeileneintrag holen
                IRowData tmpRow = patternElement.StateData.GetRowByIndex(rowIndex);

                // Falls die Schrittanzahl erreicht worden ist
                if ((stepHeight <= stepCount) && (0 == (stepCount % stepHeight)))
                {
                    diamondWidth -= stepWidth;
                    // Each narrowing of the right part moves its start column the same distance to
                    // the right, so its right edge stays fixed.
                    changedColumn += stepWidth;
                }

                CopyData(tmpRow, changedColumn, diamondWidth, color, needleActionId,
                         needleActionIdRear, null, true, DiamondDataArray.DiamondRightLower);
                rowIndex++;
                stepCount++;
            }

            // Rechte obere Seite
            color = singleDiamondData.ColorRightUp;
            needleActionId = singleDiamondData.NaRightUp;
            needleActionIdRear = singleDiamondData.NaRightUpRear;

            rowIndex = currentRow + height - 1;
            center = currentRow + (height / 2);

            diamondWidth = c2 + aw;
            changedColumn = (column + downSpace) + stepWidth;
            stepCount = 0;
            while (center <= rowIndex)
            {
                // Den texttileditor-Zeileneintrag holen
                IRowData tmpRow = patternElement.StateData.GetRowByIndex(rowIndex);

                // Falls die Schrittanzahl erreicht worden ist
                if ((stepHeight <= stepCount) && (0 == (stepCount % stepHeight)))
                {
                    diamondWidth -= stepWidth;
                    changedColumn += stepWidth;
                }

                CopyData(tmpRow, changedColumn, diamondWidth, color, needleActionId,
                         needleActionIdRear, null, true, DiamondDataArray.DiamondRightUpper);
                rowIndex--;
                stepCount++;
            }

            // Obere Seite
            color = singleDiamondData.ColorCenter;
            needleActionId = singleDiamondData.NaCenter;
            needleActionIdRear = singleDiamondData.NaCenterRear;

            rowIndex = currentRow;

            // Der erste Schritt ist nur so breit wie der angegebene Schritt
            diamondWidth = stepWidth;
            // The centre starts as a single step at the left margin, column + downSpace, in both
            // the bottom and top rows.
            changedColumn = downSpace + column;
            stepCount = 0;

            while (rowIndex < (currentRow + (height / 2)))
            {
                // Den texttileditor-Zeileneintrag holen
                IRowData tmpRow = patternElement.StateData.GetRowByIndex(rowIndex);

                // Falls die Schrittanzahl erreicht worden ist
                if ((stepHeight <= stepCount) && (0 == (stepCount % stepHeight)))
                {
                    diamondWidth += stepWidth;
                    // The centre grows by one step at each change, and its start column moves left
                    // by the same amount. A left part of the same row shrinks by that step at the
                    // same row.
                    changedColumn -= stepWidth;
                }

                CopyData(tmpRow, changedColumn, diamondWidth, color, needleActionId,
                         needleActionIdRear, null, true,
                         DiamondDataArray.DiamondCenter);
                rowIndex++;
                stepCount++;
            }

            // Untere Seite
            rowIndex = currentRow + height - 1;
            center = currentRow + (height / 2);

            // Der erste Schritt ist nur so breit wie der angegebene Schritt
            diamondWidth = stepWidth;
            changedColumn = downSpace + column;
            stepCount = 0;
            while (center <= rowIndex)
            {
                // Den texttileditor-Zeileneintrag holen
                IRowData tmpRow = patternElement.StateData.GetRowByIndex(rowIndex);

                // Falls die Schrittanzahl erreicht worden ist
                if ((stepHeight <= stepCount) && (0 == (stepCount % stepHeight)))
                {
                    diamondWidth += stepWidth;
                    changedColumn -= stepWidth;
                }

                CopyData(tmpRow, changedColumn, diamondWidth, color, needleActionId,
                         needleActionIdRear, null, true,
                         DiamondDataArray.DiamondCenter);
                rowIndex--;
                stepCount++;
            }

            // Sind die Schenkel gezeichnet, so werden die Seiten der Odd-Liste kopiert.
            // Also die ersten Schritte seitwärts bis zur Mitte der Listen

            rowIndex = currentRow;

            // Der erste Schritt ist nur so breit wie der angegebene Schritt
            diamondWidth = stepWidth;
            changedColumn = downSpace + column;
            stepCount = 0;

            while (rowIndex < (currentRow + (height / 2)))
            {
                // Den texttileditor-Zeileneintrag holen
                IRowData tmpRow = patternElement.StateData.GetRowByIndex(rowIndex);

                // Falls die Schrittanzahl erreicht worden ist
                if ((stepHeight <= stepCount) && (0 == (stepCount % stepHeight)))
                {
                    // Unlike the first centre pass, changedColumn does not move here, so the area
                    // grows only to the right.
                    diamondWidth += stepWidth;
                }

                int modColumn = 0;
                // This starts at half of height - stepHeight, not half of height. The widening
                // therefore begins stepHeight / 2 rows before the middle.
                if ((currentRow + (newHeight / 2)) <= (rowIndex))
                {
                    // Falls die aktuelle Zeile die Mitte der Diamond-Liste überschreitet, muss die Adresse versetzt werden
                    // --- x+ < -----
                    //           |
                    // -- x+ > ---
                    modColumn = ((column + width) - (changedColumn + diamondWidth));
                }

                CopyData(tmpRow, changedColumn, diamondWidth + modColumn, color, needleActionId,
                         needleActionIdRear, null, true, DiamondDataArray.DiamondCenter);
                rowIndex++;
                stepCount++;
            }

            // Die untere Hälfte der Diamond-Liste
            rowIndex = currentRow + height - 1;
            center = currentRow + (height / 2);
            // This mirrors the threshold of the lower half. Rows from the top down to (currentRow
            // + height) - newHeight / 2 - 1 stay at their normal width, and lower rows down to the
            // middle are stretched.
            int bottomCenter = (currentRow + height) - (newHeight / 2);

            // Die erste Breite muss nur den angebenen Schritten entsprechen
            diamondWidth = stepWidth;
            changedColumn = downSpace + column;
            stepCount = 0;

            while (center <= rowIndex)
            {
                // Den texttileditor-Zeileneintrag holen
                IRowData tmpRow = patternElement.StateData.GetRowByIndex(rowIndex);

                // Falls die Schrittanzahl erreicht worden ist
                if ((stepHeight <= stepCount) && (0 == (stepCount % stepHeight)))
                {
                    diamondWidth += stepWidth;
                }

                int modColumn = 0;
                if (rowIndex < bottomCenter)
                {
                    // Falls die aktuelle Zeile die Mitte der Diamond-Liste überschreitet, muss die Adresse versetzt werden
                    // --- x+ < -----
                    //           |
                    // -- x+ > ---
                    modColumn = ((column + width) - (changedColumn + diamondWidth));
                }

                CopyData(tmpRow, changedColumn, diamondWidth + modColumn, color, needleActionId,
                         needleActionIdRear, null, true, DiamondDataArray.DiamondCenter);
                rowIndex--;
                stepCount++;
            }

            // Falls ist ein Abstand zum Diamond vorhanden, so müssen die Daten kopiert werden. Denn genau nach diesem wiederholt sich der
            // Diamond
            if (0 < actuallyDistanceHeight)
            {
                // Für die Anpassung der Breite falls die Daten von außerhalb, dem Diamond, kopiert werden
                int modWidth = width;

                // With a horizontal gap the copy also covers the gap columns, which were drawn as
                // part of the right side.
                if (0 < distanceWidth)
                {
                    modWidth += distanceWidth;
                }

                // Like CopyData's runs, the copy is cut at the row's end.
                modWidth = Math.Min(modWidth, patternElement.StateData.NrOfNeedles - column);

                // Die erste Zeile auslesen
                IRowData firstRow = patternElement.StateData.GetRowByIndex(currentRow);

                // Die ersten Daten kopieren und anschließend die Diamantdaten dementsprechend kopieren
                for (int i = actuallyDistanceHeight; 0 < i; i--)
                {
                    // Die aktuelle Zeile holen
                    IRowData currentZeile = patternElement.StateData.GetRowByIndex(currentRow - i);

                    // Letztendlich die kopieren
                    firstRow.CopyNeedles(column, column, modWidth, NeedleDatasToCopy, ConsiderRacking.None,
                                         currentZeile);

                    // Die hinterlegten Daten ebenfalls an die gleiche Stelle kopieren
                    Array.Copy(diamondArray[firstRow.RowIndex], column, diamondArray[currentZeile.RowIndex], column,
                               modWidth);
                }
            }
        }

        /// <summary>
        /// This is the asymmetric variant of the method above. Several loops start stepCount at 1
        /// instead of 0, so their first width change comes one row earlier. Where the middle row is
        /// guarded, it keeps the previous width.
        /// </summary>
        private void DrawDiamondType2Asym(IPatternElementData patternElement, IRowData row, int column, int height,
                                          int width, int stepWidth, int stepHeight, int distanceWidth,
                                          int distanceHeight, int additionalWidth,
                                          ISingleDiamondData singleDiamondData)
        {
            Key16 color = singleDiamondData.ColorLeftDown;
            NeedleActionId needleActionId = singleDiamondData.NaLeftDown;
            NeedleActionId needleActionIdRear = singleDiamondData.NaLeftDownRear;

            // A zero or negative distanceHeight means no vertical gap.
            int actuallyDistanceHeight = 0;
            {
                // Falls ein zusätzlicher Abstand in der Y-Achse vorhanden ist
                actuallyDistanceHeight = 0 < distanceHeight ? distanceHeight : 0;
            }

            // Die aktuelle Zeile ist die 1. Zeile
            int currentRow = row.RowIndex + actuallyDistanceHeight;

            int rowIndex = currentRow;

            // Die Anzahl der Schritte, die nach oben in x-Richtung gegangen wird
            int stepSum = (width - stepWidth) / stepWidth;

            // Es muss immer eine gerade Anzahl von Schritten gegangen werden
            if ((1 & stepSum) != 0)
            {
                // Eins abziehen
                stepSum--;
            }

            int newHeight = height - stepHeight;

            // Der Abstand zur linken unteren Seite bereichnen
            int downSpace = stepWidth * stepSum / 2;

            // ... und gleich zu der berechneten Spalte dazurechnen
            int changedColumn = column + downSpace;

            // The right part gets the remainder after the left margin and the first centre step,
            // exactly as in the symmetric variant.
            int c2 = width - downSpace - stepWidth;

            if (0 < distanceWidth)
            {
                c2 += distanceWidth;
            }

            // Hilfsvariable für die zusätzliche Breite einer Diamond-Liste
            int aw = 0;

            // Falls es negative ist, muss der Rand links verbreitert werden
            if (additionalWidth < 0)
            {
                aw = Math.Abs(additionalWidth);
            }

            // Linke untere Seite
            int diamondWidth = downSpace + aw;

            // A negative additionalWidth moves the start of the left parts that many columns to
            // the left.
            int rightColumn = column - aw;

            int stepCount = 0;

            while (rowIndex < (currentRow + (height / 2)))
            {
                // Den texttileditor-Zeileneintrag holen
                IRowData tmpRow = patternElement.StateData.GetRowByIndex(rowIndex);

                // Falls die Schrittanzahl erreicht worden ist
                if ((stepHeight <= stepCount) && (0 == (stepCount % stepHeight)))
                {
                    diamondWidth -= stepWidth;
                }

                CopyData(tmpRow, rightColumn, diamondWidth, color, needleActionId,
                         needleActionIdRear, null, true,
                         DiamondDataArray.DiamondLeftLower);
                rowIndex++;
                stepCount++;
            }

            // Linke obere Seite

            color = singleDiamondData.ColorLeftUp;
            needleActionId = singleDiamondData.NaLeftUp;
            needleActionIdRear = singleDiamondData.NaLeftUpRear;

            rowIndex = currentRow + height - 1;
            int center = currentRow + (height / 2);

            diamondWidth = downSpace + aw;
            rightColumn = column - aw;
            // Starting at 1 moves the first narrowing of the upper left part one row closer to the
            // top edge.
            stepCount = 1;
            while (center <= rowIndex)
            {
                // Den texttileditor-Zeileneintrag holen
                IRowData tmpRow = patternElement.StateData.GetRowByIndex(rowIndex);

                // Falls die Schrittanzahl erreicht worden ist
                if ((stepHeight <= stepCount) && (0 == (stepCount % stepHeight)))
                {
                    // The middle row keeps the width of the row above it, so the upper and lower
                    // left parts meet without an extra step at the centre.
                    if (center < rowIndex)
                    {
                        diamondWidth -= stepWidth;
                    }
                }

                CopyData(tmpRow, rightColumn, diamondWidth, color, needleActionId,
                         needleActionIdRear, null, true,
                         DiamondDataArray.DiamondLeftUpper);
                rowIndex--;
                stepCount++;
            }

            // Rechte untere Seite
            color = singleDiamondData.ColorRightDown;
            needleActionId = singleDiamondData.NaRightDown;
            needleActionIdRear = singleDiamondData.NaRightDownRear;

            rowIndex = currentRow;

            aw = 0;
            if (0 < additionalWidth)
            {
                aw = additionalWidth;
            }

            diamondWidth = c2 + aw;
            changedColumn = changedColumn + stepWidth;
            // The right lower part starts counting at 1 while the left lower part starts at 0.
            // This makes the two sides step on different rows, which is what makes the shape
            // asymmetric.
            stepCount = 1;
            while (rowIndex < (currentRow + (height / 2)))
            {
                // Den texttileditor-Zeileneintrag holen
                IRowData tmpRow = patternElement.StateData.GetRowByIndex(rowIndex);

                // Falls die Schrittanzahl erreicht worden ist
                if ((stepHeight <= stepCount) && (0 == (stepCount % stepHeight)))
                {
                    diamondWidth -= stepWidth;
                    changedColumn += stepWidth;
                }

                CopyData(tmpRow, changedColumn, diamondWidth, color, needleActionId,
                         needleActionIdRear, null, true, DiamondDataArray.DiamondRightLower);
                rowIndex++;
                stepCount++;
            }

            // Rechte obere Seite
            color = singleDiamondData.ColorRightUp;
            needleActionId = singleDiamondData.NaRightUp;
            needleActionIdRear = singleDiamondData.NaRightUpRear;

            rowIndex = currentRow + height - 1;
            center = currentRow + (height / 2);

            diamondWidth = c2 + aw;
            changedColumn = (column + downSpace) + stepWidth;
            stepCount = 0;
            while (center <= rowIndex)
            {
                // Den texttileditor-Zeileneintrag holen
                IRowData tmpRow = patternElement.StateData.GetRowByIndex(rowIndex);

                // Falls die Schrittanzahl erreicht worden ist
                if ((stepHeight <= stepCount) && (0 == (stepCount % stepHeight)))
                {
                    diamondWidth -= stepWidth;
                    changedColumn += stepWidth;
                }

                CopyData(tmpRow, changedColumn, diamondWidth, color, needleActionId,
                         needleActionIdRear, null, true, DiamondDataArray.DiamondRightUpper);
                rowIndex--;
                stepCount++;
            }

            // Obere Seite
            color = singleDiamondData.ColorCenter;
            needleActionId = singleDiamondData.NaCenter;
            needleActionIdRear = singleDiamondData.NaCenterRear;

            rowIndex = currentRow;

            // Der erste Schritt ist nur so breit wie der angegebene Schritt
            diamondWidth = stepWidth;
            changedColumn = downSpace + column;
            stepCount = 0;

            while (rowIndex < (currentRow + (height / 2)))
            {
                // Den texttileditor-Zeileneintrag holen
                IRowData tmpRow = patternElement.StateData.GetRowByIndex(rowIndex);

                // Falls die Schrittanzahl erreicht worden ist
                if ((stepHeight <= stepCount) && (0 == (stepCount % stepHeight)))
                {
                    diamondWidth += stepWidth;
                    changedColumn -= stepWidth;
                }

                CopyData(tmpRow, changedColumn, diamondWidth, color, needleActionId,
                         needleActionIdRear, null, true,
                         DiamondDataArray.DiamondCenter);
                rowIndex++;
                stepCount++;
            }

            // Untere Seite
            rowIndex = currentRow + height - 1;
            center = currentRow + (height / 2);

            // Der erste Schritt ist nur so breit wie der angegebene Schritt
            diamondWidth = stepWidth;
            changedColumn = downSpace + column;
            stepCount = 1;
            while (center <= rowIndex)
            {
                // Den texttileditor-Zeileneintrag holen
                IRowData tmpRow = patternElement.StateData.GetRowByIndex(rowIndex);

                // Falls die Schrittanzahl erreicht worden ist
                if ((stepHeight <= stepCount) && (0 == (stepCount % stepHeight)))
                {
                    // Like the left upper part, the lower edge of the centre does not grow on the
                    // middle row itself.
                    if (center < rowIndex)
                    {
                        diamondWidth += stepWidth;
                        changedColumn -= stepWidth;
                    }
                }

                CopyData(tmpRow, changedColumn, diamondWidth, color, needleActionId,
                         needleActionIdRear, null, true,
                         DiamondDataArray.DiamondCenter);
                rowIndex--;
                stepCount++;
            }

            // Sind die Schenkel gezeichnet, so werden die Seiten der Odd-Liste kopiert.
            // Also die ersten Schritte seitwärts bis zur Mitte der Listen

            rowIndex = currentRow;

            // Der erste Schritt ist nur so breit wie der angegebene Schritt
            diamondWidth = stepWidth;
            changedColumn = downSpace + column;
            // Starting at 1 here, and using the - 1 threshold below, shifts this pass one row
            // earlier than in the symmetric variant.
            stepCount = 1;

            while (rowIndex < (currentRow + (height / 2)))
            {
                // Den texttileditor-Zeileneintrag holen
                IRowData tmpRow = patternElement.StateData.GetRowByIndex(rowIndex);

                // Falls die Schrittanzahl erreicht worden ist
                if ((stepHeight <= stepCount) && (0 == (stepCount % stepHeight)))
                {
                    diamondWidth += stepWidth;
                }

                int modColumn = 0;
                // The stretching starts one row earlier than the symmetric variant's currentRow +
                // newHeight / 2.
                if ((currentRow + (newHeight / 2) - 1) <= (rowIndex))
                {
                    // Falls die aktuelle Zeile die Mitte der Diamond-Liste überschreitet, muss die Adresse versetzt werden
                    // --- x+ < -----
                    //           |
                    // -- x+ > ---
                    modColumn = ((column + width) - (changedColumn + diamondWidth));
                }

                CopyData(tmpRow, changedColumn, diamondWidth + modColumn, color, needleActionId,
                         needleActionIdRear, null, true, DiamondDataArray.DiamondCenter);
                rowIndex++;
                stepCount++;
            }

            // Die untere Hälfte der Diamond-Liste
            rowIndex = currentRow + height - 1;
            center = currentRow + (height / 2);
            int bottomCenter = (currentRow + height) - (newHeight / 2);

            // Die erste Breite muss nur den angebenen Schritten entsprechen
            diamondWidth = stepWidth;
            changedColumn = downSpace + column;
            // The top-down pass keeps stepCount starting at 0, as in the symmetric variant, so
            // only the lower half of the stretched centre is shifted.
            stepCount = 0;

            while (center <= rowIndex)
            {
                // Den texttileditor-Zeileneintrag holen
                IRowData tmpRow = patternElement.StateData.GetRowByIndex(rowIndex);

                // Falls die Schrittanzahl erreicht worden ist
                if ((stepHeight <= stepCount) && (0 == (stepCount % stepHeight)))
                {
                    diamondWidth += stepWidth;
                }

                int modColumn = 0;
                if (rowIndex < bottomCenter)
                {
                    // Falls die aktuelle Zeile die Mitte der Diamond-Liste überschreitet, muss die Adresse versetzt werden
                    // --- x+ < -----
                    //           |
                    // -- x+ > ---
                    modColumn = ((column + width) - (changedColumn + diamondWidth));
                }

                CopyData(tmpRow, changedColumn, diamondWidth + modColumn, color, needleActionId,
                         needleActionIdRear, null, true, DiamondDataArray.DiamondCenter);
                rowIndex--;
                stepCount++;
            }

            // Falls ist ein Abstand zum Diamond vorhanden, so müssen die Daten kopiert werden. Denn genau nach diesem wiederholt sich der
            // Diamond
            if (0 < actuallyDistanceHeight)
            {
                // Für die Anpassung der Breite falls die Daten von außerhalb, dem Diamond, kopiert werden
                int modWidth = width;

                if (0 < distanceWidth)
                {
                    modWidth += distanceWidth;
                }

                // Like CopyData's runs, the copy is cut at the row's end.
                modWidth = Math.Min(modWidth, patternElement.StateData.NrOfNeedles - column);

                // Die erste Zeile auslesen
                IRowData firstRow = patternElement.StateData.GetRowByIndex(currentRow);

                // Die ersten Daten kopieren und anschließend die Diamantdaten dementsprechend kopieren
                for (int i = actuallyDistanceHeight; 0 < i; i--)
                {
                    // Die aktuelle Zeile holen
                    IRowData currentZeile = patternElement.StateData.GetRowByIndex(currentRow - i);

                    // Letztendlich die kopieren
                    firstRow.CopyNeedles(column, column, modWidth, NeedleDatasToCopy, ConsiderRacking.None,
                                         currentZeile);

                    // Die hinterlegten Daten ebenfalls an die gleiche Stelle kopieren
                    Array.Copy(diamondArray[firstRow.RowIndex], column, diamondArray[currentZeile.RowIndex], column,
                               modWidth);
                }
            }
        }
    }
}
