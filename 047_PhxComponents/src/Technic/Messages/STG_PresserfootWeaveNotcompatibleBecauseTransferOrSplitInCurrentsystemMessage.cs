/*
 * Creates one stroke-generation evidence message of kind
 * STG_PresserfootWeaveNotcompatibleBecauseTransferOrSplitInCurrentsystem, with fixed German
 * developer text. Its three constructors each pass the STG kind, this message kind and true to
 * EvidenceMessage, set the developer text, hold the context through a weak reference and fill the
 * selection-query and pin-position back-reference collections. They differ only in whether they
 * take one query or a list, and a single, optional or sequence-based pin input.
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
    //mit der Nadelauswahl 'Umhängen' oder 'Splitten' in dieser Technikreihe."
    public sealed class STG_PresserfootWeaveNotcompatibleBecauseTransferOrSplitInCurrentsystemMessage
        : Phx.Components.Infrastructure.EvidenceMessage
    {
        #region Constructors

        /// <summary>
        /// Accepts one query and a pin that may be null.
        /// </summary>
        public STG_PresserfootWeaveNotcompatibleBecauseTransferOrSplitInCurrentsystemMessage(
            object context,
            string? selectionQuery,
            Phx.Components.Data.Position<uint>? pinPosition)
            : base(
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotcompatibleBecauseTransferOrSplitInCurrentsystem,
                true)
        {
            // A null position writes no pin; otherwise X and Y fill the first two slots and the
            // third stays at its default.
            if (pinPosition is not null)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));
            this.DevelopmentMessage = "Die Schuss-Einstreifer Anweisung ist nicht kompatibel\nmit der Nadelauswahl 'Umhängen' oder 'Splitten' in dieser Technikreihe.";
            // Kept as a weak reference so that the message does not prevent the context from being
            // collected.
            this.Context = new WeakReference<object?>(context);
            // The query is added even when null, while the pin above is checked.
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// The pin is required; for example X=8, Y=2 becomes the entry (8, 2, default).
        /// </summary>
        public STG_PresserfootWeaveNotcompatibleBecauseTransferOrSplitInCurrentsystemMessage(
            object context,
            IEnumerable<string>? selectionQueryList,
            Phx.Components.Data.Position<uint> pinPosition)
            : base(
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotcompatibleBecauseTransferOrSplitInCurrentsystem,
                true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));
            this.DevelopmentMessage = "Die Schuss-Einstreifer Anweisung ist nicht kompatibel\nmit der Nadelauswahl 'Umhängen' oder 'Splitten' in dieser Technikreihe.";
            this.Context = new WeakReference<object?>(context);
            // Each query is added in the order of the list.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }
        /// <summary>
        /// Pins come as whole triples with their control-data kind and are added as they are.
        /// </summary>
        public STG_PresserfootWeaveNotcompatibleBecauseTransferOrSplitInCurrentsystemMessage(
            object context,
            IEnumerable<string>? selectionQueryList,
            IEnumerable<(uint? position, uint position1, Phx.Components.Data.PatternData.State.ControlDataKind? stateControlDataKind)>? pinPositions)
            : base(
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotcompatibleBecauseTransferOrSplitInCurrentsystem,
                true)
        {
            this.DevelopmentMessage = "Die Schuss-Einstreifer Anweisung ist nicht kompatibel\nmit der Nadelauswahl 'Umhängen' oder 'Splitten' in dieser Technikreihe.";
            this.Context = new WeakReference<object?>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // If no pin sequence is given, the pin list is cleared and the message holds no pins.
            if (pinPositions is not null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else
                this.BackReferencePins.PinPositions.Clear();
        }

        #endregion
    }
}
