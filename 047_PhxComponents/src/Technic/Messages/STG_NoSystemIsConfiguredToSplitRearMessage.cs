/*
 * Builds an evidence message saying that, under the system configuration, no system can knit the
 * split needle action on the rear needle bed. The text has no placeholders, so no parameters are
 * added. The three constructors pass the same kind pair and a false flag to the base. They differ
 * only in how selection queries and pins are supplied, and each stores the context as a weak
 * reference.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;

namespace Phx.Components.Technic.Messages
{
    public sealed class STG_NoSystemIsConfiguredToSplitRearMessage : EvidenceMessage
    {
        /// <summary>
        /// A single query is added as given, and the pin is added only when a position is present.
        /// </summary>
        public STG_NoSystemIsConfiguredToSplitRearMessage(
           object context,
           string selectionQuery,
           Position<uint>? pinPosition)
           : base(EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredToSplitRear,
                false)
        {
            if (pinPosition != null)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Nadelaktion Split auf dem hinteren Nadelbett stricken.";
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Required position, so exactly one pin is recorded, with a null ControlDataKind.
        /// </summary>
        public STG_NoSystemIsConfiguredToSplitRearMessage(
            object context,
            System.Collections.Generic.IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition)
            : base(EvidenceMessageKind.STG,
                 ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredToSplitRear,
                 false)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Nadelaktion Split auf dem hinteren Nadelbett stricken.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(a => BackReferenceStateSelections.SelectionQueries.Add(a));
        }


        /// <summary>
        /// Accepts complete pin tuples so callers can attach a ControlDataKind per pin.
        /// </summary>
        public STG_NoSystemIsConfiguredToSplitRearMessage(
            object context,
            System.Collections.Generic.IEnumerable<string> selectionQueryList,
            System.Collections.Generic.IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.STG,
                 ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredToSplitRear,
                 false)
        {
            DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Nadelaktion Split auf dem hinteren Nadelbett stricken.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(a => BackReferenceStateSelections.SelectionQueries.Add(a));

            // A null sequence empties the pin list, while an empty sequence leaves it as it was.
            if (pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
        }
    }
}
