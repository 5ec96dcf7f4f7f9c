using System;
using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
    /// <summary>
    /// No colour arrangement fits the listed blocks of rows (declared nowhere; written from its
    /// caller, as its siblings): each block is pinned at its first row and every row is a
    /// selection query.
    /// </summary>
    public sealed class ACA_NoCAForRowFoundMessage : EvidenceMessage
    {
        public ACA_NoCAForRowFoundMessage(IStateDataBase context, IEnumerable<string> selectionQueries, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions)
            : base(EvidenceMessageKind.ACA, AssignColorArrangementsMessageKind.ACA_NoCAForRowFound, true)
        {
            pinPositions.ForEach(this.BackReferencePins.PinPositions.Add);
            selectionQueries.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            this.DevelopmentMessage = "Keine Farbanordnung für die Reihen gefunden";
            // Weakly held so the message does not extend the life of the state.
            this.Context = new WeakReference<object>(context);
        }
    }
}
