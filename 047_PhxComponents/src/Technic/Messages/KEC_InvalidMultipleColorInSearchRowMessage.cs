/*
 * Produces a KEC evidence message of kind KEC_InvalidMultipleColorInSearchRow. The message is tied
 * to a caller-supplied context, to state selection queries and to pattern pins. Every constructor
 * stores the context as a WeakReference, so the message does not keep that object alive. Every
 * constructor also appends the given queries to BackReferenceStateSelections. For pins, the first
 * overload takes an optional single position, the second a required single position, and the third
 * a list of full pin tuples.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;


namespace Phx.Components.Technic.Messages
{
    public sealed class KEC_InvalidMultipleColorInSearchRowMessage : EvidenceMessage
    {
        /// <summary>
        /// The pin is optional here: pinPosition.Value is read only after the null check, so a
        /// missing pin just leaves BackReferencePins unchanged.
        /// </summary>
        public KEC_InvalidMultipleColorInSearchRowMessage(Object context, String selectionQuery, Position<UInt32>? pinPosition) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidMultipleColorInSearchRow, true)
        {
            if(pinPosition != null)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            DevelopmentMessage = "Mehrfacher Eintrag derselben Suchfarbe innerhalb eines Formteils ist nicht zulässig";
            // The context is wrapped before the query is added, but the two steps share no state,
            // so their order carries no meaning.
            Context = new WeakReference<Object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }


        public KEC_InvalidMultipleColorInSearchRowMessage(Object context, IEnumerable<String> selectionQueryList, Position<UInt32> pinPosition) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidMultipleColorInSearchRow, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Mehrfacher Eintrag derselben Suchfarbe innerhalb eines Formteils ist nicht zulässig";
            Context = new WeakReference<Object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }


        /// <summary>
        /// Here the caller supplies complete tuples, including an X that may be null and a
        /// ControlDataKind, which the single-position overloads cannot express.
        /// </summary>
        public KEC_InvalidMultipleColorInSearchRowMessage(Object context, IEnumerable<String> selectionQueryList, IEnumerable<(UInt32? X, UInt32 Y, ControlDataKind? ControlDataKind)> pinPositions) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidMultipleColorInSearchRow, true)
        {
            DevelopmentMessage = "Mehrfacher Eintrag derselben Suchfarbe innerhalb eines Formteils ist nicht zulässig";
            Context = new WeakReference<Object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // A null pin list clears BackReferencePins.
            if(pinPositions != null)
            {
                pinPositions.ForEach((a) => BackReferencePins.PinPositions.Add(a));
            }
            else
                BackReferencePins.PinPositions.Clear();
        }
    }
}
