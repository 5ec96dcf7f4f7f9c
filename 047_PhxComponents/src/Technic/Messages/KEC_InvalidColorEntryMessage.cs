/*
 * Creates a KEC evidence message of kind KEC_InvalidColorEntry, which points to where a color
 * entry was rejected. Each of the three constructors records a weakly held context, one or more
 * state selection queries and pin back references. Each also sets the same development text and
 * passes true to the base constructor. The overloads differ only in how many queries and pins they
 * accept and whether the single pin is optional.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;


namespace Phx.Components.Technic.Messages
{
    public sealed class KEC_InvalidColorEntryMessage : EvidenceMessage
    {
        /// <summary>
        /// With a null pinPosition, no pin is added, but the selection query is still recorded.
        /// </summary>
        public KEC_InvalidColorEntryMessage(Object context, String selectionQuery, Position<UInt32>? pinPosition) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidColorEntry, true)
        {
            if(pinPosition != null)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            DevelopmentMessage = "Unzulässiger Farbeintrag gefunden";
            Context = new WeakReference<Object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }


        public KEC_InvalidColorEntryMessage(Object context, IEnumerable<String> selectionQueryList, Position<UInt32> pinPosition) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidColorEntry, true)
        {
            // The pin gets a null ControlDataKind because a Position supplies only X and Y.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Unzulässiger Farbeintrag gefunden";
            Context = new WeakReference<Object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }


        public KEC_InvalidColorEntryMessage(Object context, IEnumerable<String> selectionQueryList, IEnumerable<(UInt32? X, UInt32 Y, ControlDataKind? ControlDataKind)> pinPositions) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidColorEntry, true)
        {
            DevelopmentMessage = "Unzulässiger Farbeintrag gefunden";
            Context = new WeakReference<Object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // Passing null for the pin list empties BackReferencePins instead of adding anything.
            if(pinPositions != null)
            {
                pinPositions.ForEach((a) => BackReferencePins.PinPositions.Add(a));
            }
            else
                BackReferencePins.PinPositions.Clear();
        }
    }
}
