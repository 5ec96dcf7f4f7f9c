/*
 * Creates the collision-prevention message for a row and yarn carrier where a split is not
 * allowed, storing the row number and carrier name both as named text parameters and as
 * properties. The base flag is true in all three overloads. The overloads take one selection query
 * and an optional pin, a query list and one required pin, or a query list and a pin sequence where
 * null empties the pins. In every case the context is held through a weak reference.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class COP_SplitNotAllowedMessage : EvidenceMessage
    {
        public COP_SplitNotAllowedMessage(Int32 RowNumber, String YarnCarrier, Object context, String selectionQuery, Position<UInt32>? pinPosition)
            : base(EvidenceMessageKind.COP, ProcessUnitCollisionPreventionMessageKind.COP_SplitNotAllowed, true)
        {
            // Int32.ToString formats with the current culture, so a negative row shows that
            // culture's minus sign. The parameters are added in the same order as the {0} and {1}
            // placeholders of the development text.
            AddParameter("RowNumber", RowNumber.ToString());
            // A null carrier name throws NullReferenceException here, after the row parameter has
            // already been added.
            AddParameter("YarnCarrier", YarnCarrier.ToString());

            this.RowNumber = RowNumber;
            this.YarnCarrier = YarnCarrier;

            // A null pinPosition adds nothing. A value adds one pin without a ControlDataKind.
            if (pinPosition != null)
                BackReferencePins.PinPositions.Add(new (pinPosition.Value.X, pinPosition.Value.Y, null));
            DevelopmentMessage = @"Die Einstellung 'Schussfaden-Umschließungsreihe' oder 'Schussfaden-Einlegereihe' verhindert das Aufteilen der Technikreihe {0} und damit das Wegstellen des Fadenführers {1}";
            Context = new WeakReference<object?>(context);
            // The query is added without any check, even if it is null or empty.
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public COP_SplitNotAllowedMessage(Int32 RowNumber, String YarnCarrier, Object context, IEnumerable<String> selectionQueryList, Position<UInt32> pinPosition)
            : base(EvidenceMessageKind.COP, ProcessUnitCollisionPreventionMessageKind.COP_SplitNotAllowed, true)
        {
            AddParameter("RowNumber", RowNumber.ToString());
            AddParameter("YarnCarrier", YarnCarrier.ToString());

            this.RowNumber = RowNumber;
            this.YarnCarrier = YarnCarrier;

            // The position is not nullable, so exactly one pin is always added.
            BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = @"Die Einstellung 'Schussfaden-Umschließungsreihe' oder 'Schussfaden-Einlegereihe' verhindert das Aufteilen der Technikreihe {0} und damit das Wegstellen des Fadenführers {1}";
            Context = new WeakReference<object?>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public COP_SplitNotAllowedMessage(Int32 RowNumber, String YarnCarrier, Object context, IEnumerable<String> selectionQueryList, IEnumerable<(UInt32? x, UInt32 y, ControlDataKind? controlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.COP, ProcessUnitCollisionPreventionMessageKind.COP_SplitNotAllowed, true)
        {
            AddParameter("RowNumber", RowNumber.ToString());
            AddParameter("YarnCarrier", YarnCarrier.ToString());

            this.RowNumber = RowNumber;
            this.YarnCarrier = YarnCarrier;

            DevelopmentMessage = @"Die Einstellung 'Schussfaden-Umschließungsreihe' oder 'Schussfaden-Einlegereihe' verhindert das Aufteilen der Technikreihe {0} und damit das Wegstellen des Fadenführers {1}";
            Context = new WeakReference<object?>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Tuples are copied in enumeration order. A null sequence clears the pin list.
            if (pinPositions is {}) pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else BackReferencePins.PinPositions.Clear();
        }

        /// <summary>
        /// Kept as an Int32 for callers, while the RowNumber parameter holds its text form.
        /// </summary>
        public Int32 RowNumber {get; private set;}
        public String YarnCarrier {get; private set;}
    }
}
