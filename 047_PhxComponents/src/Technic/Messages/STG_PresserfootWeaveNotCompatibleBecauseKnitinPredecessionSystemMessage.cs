/*
 * Creates one stroke-generation evidence message of kind
 * STG_PresserfootWeaveNotCompatibleBecauseKnitinPredecessionSystem, with fixed German developer
 * text. Each of the three constructors passes the STG kind, this message kind and true to
 * EvidenceMessage, sets the developer text, stores the context through a weak reference and fills
 * the selection-query and pin-position back-reference lists. The overloads vary only in how the
 * queries and pins are supplied and in what happens when pins are absent.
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
    //mit der Nadelauswahl 'Stricken' in der vorherigen Technikreihe."
    public sealed class STG_PresserfootWeaveNotCompatibleBecauseKnitinPredecessionSystemMessage
        : Phx.Components.Infrastructure.EvidenceMessage
    {
        #region Constructors

        /// <summary>
        /// Form for a single query with an optional pin.
        /// </summary>
        public STG_PresserfootWeaveNotCompatibleBecauseKnitinPredecessionSystemMessage(
            object context,
            string? selectionQuery,
            Phx.Components.Data.Position<uint>? pinPosition)
            : base(
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatibleBecauseKnitinPredecessionSystem,
                true)
        {
            // Skips the pin entry for a null position; otherwise the entry is built from X and Y
            // with a default third slot.
            if (pinPosition is not null)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));
            this.DevelopmentMessage = "Die Schuss-Einstreifer Anweisung ist nicht kompatibel\nmit der Nadelauswahl 'Stricken' in der vorherigen Technikreihe.";
            // Because the reference is weak, the context can be collected while this message is
            // still held.
            this.Context = new WeakReference<object?>(context);
            // The query goes in unconditionally, null included.
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// Here the pin cannot be null; X=5, Y=0 becomes the entry (5, 0, default).
        /// </summary>
        public STG_PresserfootWeaveNotCompatibleBecauseKnitinPredecessionSystemMessage(
            object context,
            IEnumerable<string>? selectionQueryList,
            Phx.Components.Data.Position<uint> pinPosition)
            : base(
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatibleBecauseKnitinPredecessionSystem,
                true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));
            this.DevelopmentMessage = "Die Schuss-Einstreifer Anweisung ist nicht kompatibel\nmit der Nadelauswahl 'Stricken' in der vorherigen Technikreihe.";
            this.Context = new WeakReference<object?>(context);
            // Queries are appended one after another in sequence order.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }
        /// <summary>
        /// Pins are given as complete triples carrying their own control-data kind and are added
        /// exactly as they come.
        /// </summary>
        public STG_PresserfootWeaveNotCompatibleBecauseKnitinPredecessionSystemMessage(
            object context,
            IEnumerable<string>? selectionQueryList,
            IEnumerable<(uint? position, uint position1, Phx.Components.Data.PatternData.State.ControlDataKind? stateControlDataKind)>? pinPositions)
            : base(
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatibleBecauseKnitinPredecessionSystem,
                true)
        {
            this.DevelopmentMessage = "Die Schuss-Einstreifer Anweisung ist nicht kompatibel\nmit der Nadelauswahl 'Stricken' in der vorherigen Technikreihe.";
            this.Context = new WeakReference<object?>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // With no pin sequence, the pin list is cleared so the message carries no pins.
            if (pinPositions is not null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else
                this.BackReferencePins.PinPositions.Clear();
        }

        #endregion
    }
}
