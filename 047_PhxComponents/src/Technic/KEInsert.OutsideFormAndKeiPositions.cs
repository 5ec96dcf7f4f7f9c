/*
 * Replaces transfer actions in a pattern row when the partner needle on the opposite bed lies
 * beyond the needle range or is marked outside the form. It also defines KEIPositions as a plain
 * holder for a from/to position pair and its span. ReplaceTransferToOutsideForm reads the row's
 * rack differences and takes writeable needle-action, KeKey and offset arrays from the row. It
 * edits them needle by needle and stores only the changed kinds back with Set. A true result means
 * at least one needle was rewritten.
 */
using System.Data.SqlTypes;
using System.Diagnostics.SymbolStore;
using System.Windows.Media.Animation;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Is ermittelt die KekAddXY oder KekXYAdd - Rows, welche zum Unterbinden der Einkeilwirkung eingefplegt werden müssen
    /// </summary>
    internal partial class KEInsert : IKEInsert
    {
        /// <summary>
        /// Ersetzt Transferzeile die außerhalb des Strickbereiches transferiert. (NeedleActionId = Transfer zum Knotenring -> NeedleActionId.Transfer..10, Transfer vom Knotkegel NeedleActionId.Transfer..01, Überstrickfußzug "stricken" oder "nicht stricken" = NeedleActionId.Stitch,  NeedleActionId.NotKnit
        /// </summary>
        /// <param name="iRowData">Zeile, die Betrachtet wird</param>
        /// <param name="replaceNeedleActionId">Aktion, die Übertragung ersetzen soll</param>
        /// <returns>true = Fehler ist behoben worden</returns>
        public bool ReplaceTransferToOutsideForm(IRowData iRowData, NeedleActionId replaceNeedleActionId)
        {
            // A null row, or one that is not a transfer row, has nothing to replace, so the method
            // reports no change.
            if (iRowData == null || !iRowData.IsTransferRow) return false;
            // Only Deliver, Stitch or Not are accepted as replacements; any other action returns
            // false before the row is touched.
            if (replaceNeedleActionId != NeedleActionId.Deliver
                && replaceNeedleActionId != NeedleActionId.Stitch
                && replaceNeedleActionId != NeedleActionId.Not
                && true /* other version: replaceNeedleActionId != NeedleActionId.Drop */) return false;

            var rowInfo = GetRowInfoDataI(iRowData, iRowData.State);
            // When all three rack differences are zero the beds are not shifted against each
            // other, so the method leaves the row unchanged.
            if (rowInfo.RackDifference[0] == 0 && rowInfo.RackDifference[1] == 0 && rowInfo.RackDifference[2] == 0) return false;


            var rAcFront
                = iRowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
            var rAcRear
                = iRowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
            var rKeKey = iRowData.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
            var rOffsetX = iRowData.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
            var rOffsetY = iRowData.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();

            var needles = iRowData.State.NrOfNeedles;


            // dif is the shift from a front needle to its rear partner: front needle i pairs with
            // rear needle i + dif, and rear needle i pairs with front needle i - dif.
            var dif = rowInfo.GetShiftDiff(IControlDataEnums.NeedleBed.Front, IControlDataEnums.NeedleBed.Rear);
            var modifiedFront = false;
            var modifiedRear = false;
            for (var i = 0; i < needles; i++)
            {
                if (rAcFront[i].IsDeliver() || rAcFront[i].IsReceive())
                {
                    // Example with 10 needles and dif 2: front needle 8 looks at rear needle 10,
                    // which is out of range, so its transfer becomes replaceNeedleActionId with
                    // the default KeKey and offsets.
                    if (i + dif < 0 || i + dif >= needles || rAcRear[i + dif].IsOutsideForm())
                    {
                        rAcFront[i] = replaceNeedleActionId;
                        rOffsetX[i] = iRowData.State.DefaultNeedleData.DefaultKeOffsetXValue;
                        rOffsetY[i] = iRowData.State.DefaultNeedleData.DefaultKeOffsetYValue;
                        rKeKey[i] = iRowData.State.DefaultNeedleData.DefaultKeKeyValue;
                        modifiedFront = true;
                    }
                }

                if (rAcRear[i].IsDeliver() || rAcRear[i].IsReceive())
                {
                    // This mirrors the front check; with dif 2, rear needle 1 looks at front
                    // needle -1 and is replaced. Front and rear share the KeKey and offset arrays
                    // at index i, so a replacement on either bed resets that index to the
                    // defaults.
                    if (i - dif < 0 || i - dif >= needles || rAcFront[i - dif].IsOutsideForm())
                    {
                        rAcRear[i] = replaceNeedleActionId;
                        rOffsetX[i] = iRowData.State.DefaultNeedleData.DefaultKeOffsetXValue;
                        rOffsetY[i] = iRowData.State.DefaultNeedleData.DefaultKeOffsetYValue;
                        rKeKey[i] = iRowData.State.DefaultNeedleData.DefaultKeKeyValue;
                        modifiedRear = true;
                    }
                }
            }
            // The KeKey and offset arrays are stored whenever either bed changed, but each action
            // array is stored only when its own bed changed.
            if (modifiedFront || modifiedRear)
            {
                iRowData.Set(NeedleDataKind.KeKey, rKeKey);
                iRowData.Set(NeedleDataKind.KeOffsetX, rOffsetX);
                iRowData.Set(NeedleDataKind.KeOffsetY, rOffsetY);
                if (modifiedFront) iRowData.Set(NeedleDataKind.NeedleActionFront, rAcFront);
                if (modifiedRear) iRowData.Set(NeedleDataKind.NeedleActionRear, rAcRear);
            }

            // True when any needle on either bed was replaced.
            return modifiedFront | modifiedRear;
        }

    }

    /// <summary>
    /// Holds the position an element is attached from, the position it goes to, and the span length
    /// between them, without checking that the three values agree.
    /// </summary>
    internal class KEIPositions : IKEIPositions
    {
        /// <summary>
        /// Position KEK oder KE wird angeheftet
        /// </summary>
        public Position<int> XYFrom { get; set; }
        /// <summary>
        /// Position KE oder KEK als Ziel
        /// </summary>
        public Position<int> XYTo { get; set; }
        /// <summary>
        /// Länge von XYFrom bis XYTo
        /// </summary>
        public int SpanLength { get; set; }
    }
}
