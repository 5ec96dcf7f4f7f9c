using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Kein System kann gemäß Systemkonfiguration vom Zusatzbett auf das Nadelbett {0} umhängen.
    /// </summary>
    public sealed class STG_NoSystemIsConfiguredForTransferFromAdditionalBedMessage : EvidenceMessage
    {
        #region Lifecycle

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="STG_NoSystemIsConfiguredForTransferFromAdditionalBedMessage"/> Klasse.
        /// </summary>
        /// <param name="Needlebed">Nadelbett.</param>
        /// <param name="context">Der aktive Arbeitsbereich als Kontext.</param>
        /// <param name="selectionQuery">Der optionale einzelne Selektionsausdruck.</param>
        /// <param name="pinPosition">Die optionale einzelne Pinposition.</param>
        public STG_NoSystemIsConfiguredForTransferFromAdditionalBedMessage(
            string Needlebed,
            object context,
            string selectionQuery,
            Position<uint>? pinPosition)
            : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForTransferFromAdditionalBed, true)
        {
            // The parameter name "Needlebed" feeds the {0} placeholder of the text; a null bed
            // throws on ToString before anything else is set.
            this.AddParameter("Needlebed", Needlebed.ToString());
            this.Needlebed = Needlebed;

            // Without a pin position no pin reference is added, and only the selection query links
            // back to the pattern.
            if (pinPosition != null)
            {
                // The control data kind stays null because this error is tied to a position alone.
                base.BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            // Direction is from the additional bed to the named bed, the reverse of the
            // transfer-to message.
            this.DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Nadelaktion Umhängen vom Zusatzbett auf das Nadelbett {0} ausführen.";
            // A weak reference keeps the message from holding the workspace in memory after it is
            // closed.
            this.Context = new System.WeakReference<object>(context);
            // The query is stored unchanged, null included.
            base.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="STG_NoSystemIsConfiguredForTransferFromAdditionalBedMessage"/> Klasse.
        /// </summary>
        /// <param name="Needlebed">Nadelbett.</param>
        /// <param name="context">Der aktive Arbeitsbereich als Kontext.</param>
        /// <param name="selectionQueryList">Die optionale Menge der Selektionsausdrücke.</param>
        /// <param name="pinPosition">Die einzelne Pinposition.</param>
        public STG_NoSystemIsConfiguredForTransferFromAdditionalBedMessage(
            string Needlebed,
            object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition)
            : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForTransferFromAdditionalBed, true)
        {
            this.AddParameter("Needlebed", Needlebed.ToString());
            this.Needlebed = Needlebed;

            // The position is not nullable here, so one pin reference is always recorded.
            base.BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Nadelaktion Umhängen vom Zusatzbett auf das Nadelbett {0} ausführen.";
            this.Context = new System.WeakReference<object>(context);
            // The list must not be null or this throws; an empty list records no selection.
            selectionQueryList.ForEach(b => base.BackReferenceStateSelections.SelectionQueries.Add(b));
        }

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="STG_NoSystemIsConfiguredForTransferFromAdditionalBedMessage"/> Klasse.
        /// </summary>
        /// <param name="Needlebed">Nadelbett.</param>
        /// <param name="context">Der aktive Arbeitsbereich als Kontext.</param>
        /// <param name="selectionQueryList">Die optionale Menge der Selektionsausdrücke.</param>
        /// <param name="pinPositions">Die optionale Menge der Pinpositionen.</param>
        public STG_NoSystemIsConfiguredForTransferFromAdditionalBedMessage(
            string Needlebed,
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<ValueTuple<uint?, uint, ControlDataKind?>> pinPositions)
            : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForTransferFromAdditionalBed, true)
        {
            this.AddParameter("Needlebed", Needlebed.ToString());
            this.Needlebed = Needlebed;

            this.DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Nadelaktion Umhängen vom Zusatzbett auf das Nadelbett {0} ausführen.";
            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(b => base.BackReferenceStateSelections.SelectionQueries.Add(b));

            // A null pin collection is tolerated, whereas a null selection list above is not.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => base.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // No pins given means the pin back references are left empty.
                base.BackReferencePins.PinPositions.Clear();
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Bed name exactly as passed, also used as the message parameter.
        /// </summary>
        public string Needlebed { get; private set; }
        #endregion
    }
}
