/*
 * Builds a warning evidence message saying that a wrong carriage-direction setting was ignored in
 * a technique row with additional bed transfers, and attaches whatever back-references the caller
 * supplies. All three constructors pass the same kind pair and a false flag to the EvidenceMessage
 * base. Each then sets the fixed German development text, wraps the context in a weak reference,
 * and fills the selection-query and pin lists. They differ only in how those lists arrive. The
 * text has no placeholders, so no AddParameter call is made.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;

namespace Phx.Components.Technic.Messages
{
    public sealed class STG_CarriageDirectionInRowWithAdditionalTransferIgnoredWarningMessage : EvidenceMessage
    {
        /// <summary>
        /// Single-query form. A null position leaves the pin list untouched, and a present one
        /// becomes a single pin whose ControlDataKind is null.
        /// </summary>
        public STG_CarriageDirectionInRowWithAdditionalTransferIgnoredWarningMessage(
            object context,
            string selectionQuery,
            Position<uint>? pinPosition)
            : base(EvidenceMessageKind.STG,
                 ProcessUnitStrokeGenerationMessageKind.STG_CarriageDirectionInRowWithAdditionalTransferIgnoredWarning,
                 false)
        {
            if (pinPosition != null)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            DevelopmentMessage = "Eine falsche Schlittenrichtungsvorgabe wurde in einer Technikreihe mit Zusatzbettumhängen ignoriert.";
            // The weak reference lets the context object be garbage-collected while this message
            // lives on, so readers of Context must expect a target that is gone.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// List form with a required position: exactly one pin is always added, and the queries are
        /// copied in enumeration order.
        /// </summary>
        public STG_CarriageDirectionInRowWithAdditionalTransferIgnoredWarningMessage(
            object context,
            System.Collections.Generic.IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition)
            : base(EvidenceMessageKind.STG,
                 ProcessUnitStrokeGenerationMessageKind.STG_CarriageDirectionInRowWithAdditionalTransferIgnoredWarning,
                 false)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Eine falsche Schlittenrichtungsvorgabe wurde in einer Technikreihe mit Zusatzbettumhängen ignoriert.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(a => BackReferenceStateSelections.SelectionQueries.Add(a));
        }


        /// <summary>
        /// Form for callers that already hold pin tuples, each of which may carry its own
        /// ControlDataKind.
        /// </summary>
        public STG_CarriageDirectionInRowWithAdditionalTransferIgnoredWarningMessage(
            object context,
            System.Collections.Generic.IEnumerable<string> selectionQueryList,
            System.Collections.Generic.IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.STG,
                 ProcessUnitStrokeGenerationMessageKind.STG_CarriageDirectionInRowWithAdditionalTransferIgnoredWarning,
                 false)
        {
            DevelopmentMessage = "Eine falsche Schlittenrichtungsvorgabe wurde in einer Technikreihe mit Zusatzbettumhängen ignoriert.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(a => BackReferenceStateSelections.SelectionQueries.Add(a));

            // A null sequence clears the pin list rather than skipping, so any pins present at
            // this point are dropped. An empty sequence adds nothing and keeps them.
            if (pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
        }
    }
}
