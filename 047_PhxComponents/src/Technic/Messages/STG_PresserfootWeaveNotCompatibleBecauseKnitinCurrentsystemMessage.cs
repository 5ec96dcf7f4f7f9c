/*
 * Creates one stroke-generation evidence message of kind
 * STG_PresserfootWeaveNotCompatibleBecauseKnitinCurrentsystem, with fixed German developer text.
 * Each constructor hands the STG kind, this message kind and the flag true to EvidenceMessage,
 * then sets the text, a weak reference to the context, and the selection-query and pin
 * back-references. The overloads differ only in whether they take one query or many, and one pin,
 * an optional pin or a sequence of pins.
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
    //mit der Nadelauswahl 'Stricken' in dieser Technikreihe."
    public sealed class STG_PresserfootWeaveNotCompatibleBecauseKnitinCurrentsystemMessage
        : Phx.Components.Infrastructure.EvidenceMessage
    {
        #region Constructors

        /// <summary>
        /// One optional query and one optional pin.
        /// </summary>
        public STG_PresserfootWeaveNotCompatibleBecauseKnitinCurrentsystemMessage(
            object context,
            string? selectionQuery,
            Phx.Components.Data.Position<uint>? pinPosition)
            : base(
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatibleBecauseKnitinCurrentsystem,
                true)
        {
            // A pin is recorded only when a position is given; its third slot, the control-data
            // kind, is left at its default.
            if (pinPosition is not null)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));
            this.DevelopmentMessage = "Die Schuss-Einstreifer Anweisung ist nicht kompatibel\nmit der Nadelauswahl 'Stricken' in dieser Technikreihe.";
            // Stored weakly so that the message does not extend the lifetime of the context.
            this.Context = new WeakReference<object?>(context);
            // Unlike the pin, the query is added without a null check.
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// The pin is required; a position of X=2, Y=9 is stored as (2, 9, default).
        /// </summary>
        public STG_PresserfootWeaveNotCompatibleBecauseKnitinCurrentsystemMessage(
            object context,
            IEnumerable<string>? selectionQueryList,
            Phx.Components.Data.Position<uint> pinPosition)
            : base(
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatibleBecauseKnitinCurrentsystem,
                true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));
            this.DevelopmentMessage = "Die Schuss-Einstreifer Anweisung ist nicht kompatibel\nmit der Nadelauswahl 'Stricken' in dieser Technikreihe.";
            this.Context = new WeakReference<object?>(context);
            // Adds every query in the order it is listed.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }
        /// <summary>
        /// Pins arrive as full triples with their own control-data kind and are added unchanged.
        /// </summary>
        public STG_PresserfootWeaveNotCompatibleBecauseKnitinCurrentsystemMessage(
            object context,
            IEnumerable<string>? selectionQueryList,
            IEnumerable<(uint? position, uint position1, Phx.Components.Data.PatternData.State.ControlDataKind? stateControlDataKind)>? pinPositions)
            : base(
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatibleBecauseKnitinCurrentsystem,
                true)
        {
            this.DevelopmentMessage = "Die Schuss-Einstreifer Anweisung ist nicht kompatibel\nmit der Nadelauswahl 'Stricken' in dieser Technikreihe.";
            this.Context = new WeakReference<object?>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // A null sequence clears the pin list rather than leaving it alone, so no pins remain.
            if (pinPositions is not null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else
                this.BackReferencePins.PinPositions.Clear();
        }

        #endregion
    }
}
