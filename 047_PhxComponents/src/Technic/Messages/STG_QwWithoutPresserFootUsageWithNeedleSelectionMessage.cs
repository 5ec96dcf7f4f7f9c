/*
 * Builds an STG evidence message whose German developer text advises against a Qw usage in a
 * technique row that has needle selection. The three constructors set the same text and weak
 * context and pass false as the base constructor's third argument. They differ only in how
 * selection queries and pin positions arrive. No message parameters are registered, so the text is
 * fixed.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class STG_QwWithoutPresserFootUsageWithNeedleSelectionMessage : EvidenceMessage
    {
        public STG_QwWithoutPresserFootUsageWithNeedleSelectionMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_QwWithoutPresserFootUsageWithNeedleSelection, false)
        {
            // With a null position no pin is recorded. Otherwise one pin is added, so X=8, Y=1
            // becomes (8, 1, null).
            if (pinPosition != null)
            {
                base.BackReferencePins.PinPositions.Add(((uint?)pinPosition.Value.X, pinPosition.Value.Y, (ControlDataKind?)null));
            }
            // The embedded \n splits the text into two lines.
            base.DevelopmentMessage = "Der Fadenführertyp Qw wird in einer Technikreihe mit Schussfunktion ohne Schusseinstreifer aber mit Nadelauswahl verwendet.\nDies ist nicht empfohlen.";
            // A WeakReference is used, so Context may no longer have a target when the message is
            // read later.
            base.Context = new WeakReference<object>(context);
            base.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public STG_QwWithoutPresserFootUsageWithNeedleSelectionMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_QwWithoutPresserFootUsageWithNeedleSelection, false)
        {
            // The position is required here, so this overload always records one pin.
            base.BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, (ControlDataKind?)null));
            base.DevelopmentMessage = "Der Fadenführertyp Qw wird in einer Technikreihe mit Schussfunktion ohne Schusseinstreifer aber mit Nadelauswahl verwendet.\nDies ist nicht empfohlen.";
            base.Context = new WeakReference<object>(context);
            // Queries are appended one at a time in the order the sequence yields them.
            selectionQueryList.ForEach(base.BackReferenceStateSelections.SelectionQueries.Add);
        }

        public STG_QwWithoutPresserFootUsageWithNeedleSelectionMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions)
            : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_QwWithoutPresserFootUsageWithNeedleSelection, false)
        {
            base.DevelopmentMessage = "Der Fadenführertyp Qw wird in einer Technikreihe mit Schussfunktion ohne Schusseinstreifer aber mit Nadelauswahl verwendet.\nDies ist nicht empfohlen.";
            base.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(base.BackReferenceStateSelections.SelectionQueries.Add);
            // Null clears the pin list instead of adding to it. Each tuple of a non-null sequence
            // is added as given, with any ControlDataKind it holds.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a =>
                {
                    base.BackReferencePins.PinPositions.Add(a);
                });
            }
            else
            {
                base.BackReferencePins.PinPositions.Clear();
            }
        }


    }
}
