/*
 * Creates one stroke-generation evidence message of kind
 * STG_PresserfootWeaveNotCompatibleBecauseTransferOrsSlitInPredecessionSystem, with fixed German
 * developer text. Every constructor calls EvidenceMessage with the STG kind, this message kind and
 * the flag true, then sets the developer text, stores the context only weakly and adds selection
 * queries and pin positions to the inherited back-reference lists. The three overloads differ only
 * in how queries and pins are passed in and in the handling of absent pins.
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
    //mit der Nadelauswahl 'Umhängen oder Splitten' in der vorherigen Technikreihe."
    public sealed class STG_PresserfootWeaveNotCompatibleBecauseTransferOrsSlitInPredecessionSystemMessage
        : Phx.Components.Infrastructure.EvidenceMessage
    {
        #region Constructors

        /// <summary>
        /// One query together with an optional pin.
        /// </summary>
        public STG_PresserfootWeaveNotCompatibleBecauseTransferOrsSlitInPredecessionSystemMessage(
            object context,
            string? selectionQuery,
            Phx.Components.Data.Position<uint>? pinPosition)
            : base(
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatibleBecauseTransferOrsSlitInPredecessionSystem,
                true)
        {
            // A position is turned into a pin entry from its X and Y with the control-data slot at
            // its default; a null position adds nothing.
            if (pinPosition is not null)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));
            this.DevelopmentMessage = "Die Schuss-Einstreifer Anweisung ist nicht kompatibel\nmit der Nadelauswahl 'Umhängen oder Splitten' in der vorherigen Technikreihe.";
            // Weakly held, so a collected context simply leaves the reference empty, and readers
            // must check for that.
            this.Context = new WeakReference<object?>(context);
            // The query is added with no null check.
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// A non-nullable pin; for example X=6, Y=1 is stored as (6, 1, default).
        /// </summary>
        public STG_PresserfootWeaveNotCompatibleBecauseTransferOrsSlitInPredecessionSystemMessage(
            object context,
            IEnumerable<string>? selectionQueryList,
            Phx.Components.Data.Position<uint> pinPosition)
            : base(
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatibleBecauseTransferOrsSlitInPredecessionSystem,
                true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));
            this.DevelopmentMessage = "Die Schuss-Einstreifer Anweisung ist nicht kompatibel\nmit der Nadelauswahl 'Umhängen oder Splitten' in der vorherigen Technikreihe.";
            this.Context = new WeakReference<object?>(context);
            // Appends each query in the order given.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }
        /// <summary>
        /// Each pin triple already holds its own control-data kind and is added without change.
        /// </summary>
        public STG_PresserfootWeaveNotCompatibleBecauseTransferOrsSlitInPredecessionSystemMessage(
            object context,
            IEnumerable<string>? selectionQueryList,
            IEnumerable<(uint? position, uint position1, Phx.Components.Data.PatternData.State.ControlDataKind? stateControlDataKind)>? pinPositions)
            : base(
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatibleBecauseTransferOrsSlitInPredecessionSystem,
                true)
        {
            this.DevelopmentMessage = "Die Schuss-Einstreifer Anweisung ist nicht kompatibel\nmit der Nadelauswahl 'Umhängen oder Splitten' in der vorherigen Technikreihe.";
            this.Context = new WeakReference<object?>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // When the pin sequence is null the list is cleared, so the message keeps no pins.
            if (pinPositions is not null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else
                this.BackReferencePins.PinPositions.Clear();
        }

        #endregion
    }
}
