/*
 * Creates one stroke-generation evidence message of kind
 * STG_PresserfootWeaveNotCompatibleBecauseNoPresserfootConfigureAtsystem, with fixed German
 * developer text. All three constructors call EvidenceMessage with the STG kind, this message kind
 * and true, then set the text, keep the context through a weak reference and record selection
 * queries and pin positions as back-references. What varies is only the number of queries and pins
 * and how a missing pin is treated.
 */
using System.Collections.Generic;
using System.Windows;

using Phx.Components.Infrastructure;
using Phx.Components.Technic;
using Phx.Components.Technic.Messages;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    //"Die Schuss-Einstreifer Anweisung ist nicht kompatibel
    //mit der Konfiguration der Stricksysteme."
    public sealed class STG_PresserfootWeaveNotCompatibleBecauseNoPresserfootConfigureAtsystemMessage
        : Phx.Components.Infrastructure.EvidenceMessage
    {
        #region Constructors

        /// <summary>
        /// Takes a single query and, optionally, a single pin.
        /// </summary>
        public STG_PresserfootWeaveNotCompatibleBecauseNoPresserfootConfigureAtsystemMessage(
            object context,
            string? selectionQuery,
            Phx.Components.Data.Position<uint>? pinPosition)
            : base(
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatibleBecauseNoPresserfootConfigureAtsystem,
                true)
        {
            // No entry is written for a null position; a given one is stored with X and Y and a
            // default control-data slot.
            if (pinPosition is not null)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));
            this.DevelopmentMessage = "Die Schuss-Einstreifer Anweisung ist nicht kompatibel\nmit der Konfiguration der Stricksysteme.";
            // The weak reference keeps the message from holding the context alive.
            this.Context = new WeakReference<object?>(context);
            // The query is recorded even if it is null.
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// A pin must be passed; X=3, Y=14 is stored as (3, 14, default).
        /// </summary>
        public STG_PresserfootWeaveNotCompatibleBecauseNoPresserfootConfigureAtsystemMessage(
            object context,
            IEnumerable<string>? selectionQueryList,
            Phx.Components.Data.Position<uint> pinPosition)
            : base(
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatibleBecauseNoPresserfootConfigureAtsystem,
                true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));
            this.DevelopmentMessage = "Die Schuss-Einstreifer Anweisung ist nicht kompatibel\nmit der Konfiguration der Stricksysteme.";
            this.Context = new WeakReference<object?>(context);
            // Each query of the list is added in turn.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }
        /// <summary>
        /// Pin triples, with their control-data kind already set, are taken over as given.
        /// </summary>
        public STG_PresserfootWeaveNotCompatibleBecauseNoPresserfootConfigureAtsystemMessage(
            object context,
            IEnumerable<string>? selectionQueryList,
            IEnumerable<(uint? position, uint position1, Phx.Components.Data.PatternData.State.ControlDataKind? stateControlDataKind)>? pinPositions)
            : base(
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatibleBecauseNoPresserfootConfigureAtsystem,
                true)
        {
            this.DevelopmentMessage = "Die Schuss-Einstreifer Anweisung ist nicht kompatibel\nmit der Konfiguration der Stricksysteme.";
            this.Context = new WeakReference<object?>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // A missing pin sequence clears the list, so the message ends up with no pin entries.
            if (pinPositions is not null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else
                this.BackReferencePins.PinPositions.Clear();
        }

        #endregion
    }
}
