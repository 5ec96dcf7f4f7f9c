using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Message reported when a motif yarn needle symbol was found and the system function 'Devore 1 systemig' is set.
    /// </summary>
    public sealed class PRE_Devore1SysSetControlDataMessage : EvidenceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PRE_Devore1SysSetControlDataMessage"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="selectionQuery">Query to find items. See <see cref="PatternAccess"/> for a list of supported queries.</param>
        /// <param name="pinPosition">The optionally position of Pin node.</param>
        public PRE_Devore1SysSetControlDataMessage(object context, string selectionQuery, Position<uint>? pinPosition)
              : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysSetControlData, false)
        {
            // A null pin adds nothing, and the message then points back through the selection
            // query alone.
            if (pinPosition is not null)
            {
                // Control data stays null because Position has nothing but X and Y.
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            // This text is repeated in the other two constructors and must stay identical across
            // all three.
            DevelopmentMessage = "Nadelsymbol 'Motiffaden' gefunden, Systemfunktion 'Devore 1 systemig' wird gesetzt.";
            // The weak reference lets the context be collected while the message lives on, so its
            // target may be gone when read.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PRE_Devore1SysSetControlDataMessage"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="selectionQueryList">Query to find items. See <see cref="PatternAccess"/> for a list of supported queries.</param>
        /// <param name="pinPosition">The position of Pin node.</param>
        public PRE_Devore1SysSetControlDataMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
              : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysSetControlData, false)
        {
            // The pin is mandatory in this overload, so one pin entry is always added.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Nadelsymbol 'Motiffaden' gefunden, Systemfunktion 'Devore 1 systemig' wird gesetzt.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PRE_Devore1SysSetControlDataMessage"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="selectionQueryList">Query to find items. See <see cref="PatternAccess"/> for a list of supported queries.</param>
        /// <param name="pinPositions">The optional positions of Pin nodes.</param>
        public PRE_Devore1SysSetControlDataMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlData)>? pinPositions)
              : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysSetControlData, false)
        {
            DevelopmentMessage = "Nadelsymbol 'Motiffaden' gefunden, Systemfunktion 'Devore 1 systemig' wird gesetzt.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions is not null)
            {
                // Entries keep a possibly null x and their own control data, unlike the
                // single-position constructors.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null list results in a message with no pin entries, because anything already
                // in the list is removed.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
