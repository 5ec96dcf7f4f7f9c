/*
 * Builds an STG evidence message whose German developer text flags a Qw usage as not recommended.
 * No parameters are registered: each constructor only sets the text, a weak context link, the
 * selection queries and the pins. All three constructors pass false as the base constructor's
 * third argument, whereas the presserfoot-type messages pass true.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class STG_QwWithWeftFunctionWithoutPresserFootUsageMessage : EvidenceMessage
    {
        public STG_QwWithWeftFunctionWithoutPresserFootUsageMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_QwWithWeftFunctionWithoutPresserFootUsage, false)
        {
            // The pin is optional. For X=2, Y=6 the stored tuple is (2, 6, null), and null adds no
            // pin at all.
            if (pinPosition != null)
            {
                base.BackReferencePins.PinPositions.Add(((uint?)pinPosition.Value.X, pinPosition.Value.Y, (ControlDataKind?)null));
            }
            // The text contains a \n, so it shows as two lines when displayed verbatim.
            base.DevelopmentMessage = "Der Fadenführertyp Qw wird mit Schussfunktion ohne Schusseinstreifer verwendet.\nDies ist nicht empfohlen.";
            // The context is referenced weakly, so the message never keeps it from being
            // collected.
            base.Context = new WeakReference<object>(context);
            base.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public STG_QwWithWeftFunctionWithoutPresserFootUsageMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_QwWithWeftFunctionWithoutPresserFootUsage, false)
        {
            // A non-nullable position means exactly one pin is always stored by this overload.
            base.BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, (ControlDataKind?)null));
            base.DevelopmentMessage = "Der Fadenführertyp Qw wird mit Schussfunktion ohne Schusseinstreifer verwendet.\nDies ist nicht empfohlen.";
            base.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(base.BackReferenceStateSelections.SelectionQueries.Add);
        }

        public STG_QwWithWeftFunctionWithoutPresserFootUsageMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions)
            : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_QwWithWeftFunctionWithoutPresserFootUsage, false)
        {
            base.DevelopmentMessage = "Der Fadenführertyp Qw wird mit Schussfunktion ohne Schusseinstreifer verwendet.\nDies ist nicht empfohlen.";
            base.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(base.BackReferenceStateSelections.SelectionQueries.Add);
            // If pinPositions is null the pin list is cleared. Otherwise each supplied tuple is
            // added in order, including its Kind.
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
