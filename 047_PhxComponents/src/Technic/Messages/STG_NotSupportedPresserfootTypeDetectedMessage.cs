/*
 * Builds an STG evidence message for an unsupported presserfoot type. Each message carries a fixed
 * German developer text, a weak link to the object that raised it, its selection queries and any
 * pin positions. The three constructors differ only in how queries and pins are passed in, and
 * each one passes true as the base constructor's third argument.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class STG_NotSupportedPresserfootTypeDetectedMessage : EvidenceMessage
    {
        public STG_NotSupportedPresserfootTypeDetectedMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_NotSupportedPresserfootTypeDetected, true)
        {
            // The pin is optional here: null leaves the pin list as it is. Otherwise one pin is
            // added with X widened to uint? and no ControlDataKind, so X=3, Y=7 is stored as (3,
            // 7, null).
            if (pinPosition != null)
            {
                base.BackReferencePins.PinPositions.Add(((uint?)pinPosition.Value.X, pinPosition.Value.Y, (ControlDataKind?)null));
            }
            base.DevelopmentMessage = "In der Konfiguration wurde ein unbekannter Einstreifer-Typ angegeben.";
            // A WeakReference keeps the message from holding the context alive, so whoever reads
            // Context must handle a target that has been collected.
            base.Context = new WeakReference<object>(context);
            base.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public STG_NotSupportedPresserfootTypeDetectedMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_NotSupportedPresserfootTypeDetected, true)
        {
            // The position is not nullable in this overload, so exactly one pin is always added.
            base.BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, (ControlDataKind?)null));
            base.DevelopmentMessage = "In der Konfiguration wurde ein unbekannter Einstreifer-Typ angegeben.";
            base.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(base.BackReferenceStateSelections.SelectionQueries.Add);
        }

        public STG_NotSupportedPresserfootTypeDetectedMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions)
            : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_NotSupportedPresserfootTypeDetected, true)
        {
            base.DevelopmentMessage = "In der Konfiguration wurde ein unbekannter Einstreifer-Typ angegeben.";
            base.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(base.BackReferenceStateSelections.SelectionQueries.Add);
            // A null sequence clears the pin list instead of adding to it, so the message ends
            // with no pins. Otherwise each tuple is copied as given, Kind included, in enumeration
            // order.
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
