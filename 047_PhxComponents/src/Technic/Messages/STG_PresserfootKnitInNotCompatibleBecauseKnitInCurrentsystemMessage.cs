/*
 * Creates one stroke-generation evidence message of kind
 * STG_PresserfootKnitInNotCompatibleBecauseKnitInCurrentsystem, with fixed German developer text.
 * All three constructors pass the same kind and flag to EvidenceMessage, keep the caller's context
 * only through a weak reference, and fill two inherited back-reference collections: selection
 * queries and pin positions. They differ only in how many queries and pins they take and in how a
 * missing pin is handled.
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
    //mit der Nadelauswahl 'Stricken' in dieser Technikreihe."
    public sealed class STG_PresserfootKnitInNotCompatibleBecauseKnitInCurrentsystemMessage
        : Phx.Components.Infrastructure.EvidenceMessage
    {
        #region Constructors

        /// <summary>
        /// Takes one query and an optional single pin; the pin's X and Y fill the first two slots
        /// of a pin entry and the third slot is left at its default.
        /// </summary>
        public STG_PresserfootKnitInNotCompatibleBecauseKnitInCurrentsystemMessage(
            object context,
            string? selectionQuery,
            Phx.Components.Data.Position<uint>? pinPosition)
            : base(
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_PresserfootKnitInNotCompatibleBecauseKnitInCurrentsystem,
                true)
        {
            // A null position adds no pin entry at all.
            if (pinPosition is not null)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));
            this.DevelopmentMessage = "Die Einstrick-Einstreifer Anweisung ist nicht kompatibel\nmit der Nadelauswahl 'Stricken' in dieser Technikreihe.";
            // Held weakly, so the message does not keep the context object alive; code that reads
            // it must allow for the target having been collected.
            this.Context = new WeakReference<object?>(context);
            // The query is added whether or not it is null, unlike the pin above.
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// Requires a pin, because this Position&lt;uint&gt; is not nullable; for example X=4, Y=12
        /// is stored as (4, 12, default).
        /// </summary>
        public STG_PresserfootKnitInNotCompatibleBecauseKnitInCurrentsystemMessage(
            object context,
            IEnumerable<string>? selectionQueryList,
            Phx.Components.Data.Position<uint> pinPosition)
            : base(
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_PresserfootKnitInNotCompatibleBecauseKnitInCurrentsystem,
                true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));
            this.DevelopmentMessage = "Die Einstrick-Einstreifer Anweisung ist nicht kompatibel\nmit der Nadelauswahl 'Stricken' in dieser Technikreihe.";
            this.Context = new WeakReference<object?>(context);
            // Queries are added one by one in the order the sequence yields them.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }
        /// <summary>
        /// Accepts pin entries that already carry a control-data kind, so they are added as given
        /// rather than built from X and Y.
        /// </summary>
        public STG_PresserfootKnitInNotCompatibleBecauseKnitInCurrentsystemMessage(
            object context,
            IEnumerable<string>? selectionQueryList,
            IEnumerable<(uint? position, uint position1, Phx.Components.Data.PatternData.State.ControlDataKind? stateControlDataKind)>? pinPositions)
            : base(
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_PresserfootKnitInNotCompatibleBecauseKnitInCurrentsystem,
                true)
        {
            this.DevelopmentMessage = "Die Einstrick-Einstreifer Anweisung ist nicht kompatibel\nmit der Nadelauswahl 'Stricken' in dieser Technikreihe.";
            this.Context = new WeakReference<object?>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // A null sequence clears the pin list, so the message ends with no pins instead of
            // merely adding none.
            if (pinPositions is not null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else
                this.BackReferencePins.PinPositions.Clear();
        }

        #endregion
    }
}
