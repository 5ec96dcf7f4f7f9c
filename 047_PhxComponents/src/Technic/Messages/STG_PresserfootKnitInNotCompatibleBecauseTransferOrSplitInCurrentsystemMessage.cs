/*
 * Creates one stroke-generation evidence message of kind
 * STG_PresserfootKnitInNotCompatibleBecauseTransferOrSplitInCurrentsystem, with fixed German
 * developer text. Its three constructors share the same steps: they pass the STG kind, this
 * message kind and the flag true to EvidenceMessage, set the developer text, wrap the context in a
 * weak reference and record selection queries and pin positions in the inherited back-reference
 * collections. Only the shape of the query and pin arguments changes from one constructor to the
 * next.
 */
using System.Collections.Generic;
using System.Windows;

using Phx.Components.Infrastructure;
using Phx.Components.Technic;
using Phx.Components.Technic.Messages;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    //"Die Einstrick-Einstreifer Anweisung ist nicht kompatibel
    //mit der Nadelauswahl 'Umhängen oder Splitten' in dieser Technikreihe."
    public sealed class STG_PresserfootKnitInNotCompatibleBecauseTransferOrSplitInCurrentsystemMessage
        : Phx.Components.Infrastructure.EvidenceMessage
    {
        #region Constructors

        /// <summary>
        /// Single-query form, in which the pin is optional.
        /// </summary>
        public STG_PresserfootKnitInNotCompatibleBecauseTransferOrSplitInCurrentsystemMessage(
            object context,
            string? selectionQuery,
            Phx.Components.Data.Position<uint>? pinPosition)
            : base(
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_PresserfootKnitInNotCompatibleBecauseTransferOrSplitInCurrentsystem,
                true)
        {
            // Without a position no pin entry is written; with one, X and Y go into the first two
            // slots and the control-data slot stays at its default.
            if (pinPosition is not null)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));
            this.DevelopmentMessage = "Die Einstrick-Einstreifer Anweisung ist nicht kompatibel\nmit der Nadelauswahl 'Umhängen oder Splitten' in dieser Technikreihe.";
            // A weak reference lets the context be collected while the message still exists.
            this.Context = new WeakReference<object?>(context);
            // Added even when the query is null; only the pin is guarded.
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// A pin is mandatory here; for example X=7, Y=3 becomes the entry (7, 3, default).
        /// </summary>
        public STG_PresserfootKnitInNotCompatibleBecauseTransferOrSplitInCurrentsystemMessage(
            object context,
            IEnumerable<string>? selectionQueryList,
            Phx.Components.Data.Position<uint> pinPosition)
            : base(
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_PresserfootKnitInNotCompatibleBecauseTransferOrSplitInCurrentsystem,
                true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));
            this.DevelopmentMessage = "Die Einstrick-Einstreifer Anweisung ist nicht kompatibel\nmit der Nadelauswahl 'Umhängen oder Splitten' in dieser Technikreihe.";
            this.Context = new WeakReference<object?>(context);
            // Each query in the list is added in order through the ForEach extension.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }
        /// <summary>
        /// Takes ready-made pin triples, including their control-data kind, and adds them as given.
        /// </summary>
        public STG_PresserfootKnitInNotCompatibleBecauseTransferOrSplitInCurrentsystemMessage(
            object context,
            IEnumerable<string>? selectionQueryList,
            IEnumerable<(uint? position, uint position1, Phx.Components.Data.PatternData.State.ControlDataKind? stateControlDataKind)>? pinPositions)
            : base(
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_PresserfootKnitInNotCompatibleBecauseTransferOrSplitInCurrentsystem,
                true)
        {
            this.DevelopmentMessage = "Die Einstrick-Einstreifer Anweisung ist nicht kompatibel\nmit der Nadelauswahl 'Umhängen oder Splitten' in dieser Technikreihe.";
            this.Context = new WeakReference<object?>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // When no pin sequence is supplied, the pin list is cleared, leaving the message with
            // no pins.
            if (pinPositions is not null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else
                this.BackReferencePins.PinPositions.Clear();
        }

        #endregion
    }
}
