using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Kein System kann gemäß Systemkonfiguration auf dem Nadelbett {0} Fang stricken.
    /// </summary>
    public sealed class STG_NoSystemIsConfiguredForTuckMessage : EvidenceMessage
    {
        #region Lifecycle

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="STG_NoSystemIsConfiguredForTuckMessage"/> Klasse.
        /// </summary>
        /// <param name="Needlebed">Nadelbett.</param>
        /// <param name="context">Der aktive Arbeitsbereich als Kontext.</param>
        /// <param name="selectionQuery">Der optionale einzelne Selektionsausdruck.</param>
        /// <param name="pinPosition">Die optionale einzelne Pinposition.</param>
        public STG_NoSystemIsConfiguredForTuckMessage(
            string Needlebed,
            object context,
            string selectionQuery,
            Position<uint>? pinPosition)
        : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForTuck, true)
        {
            // Fills the {0} placeholder through the "Needlebed" parameter; a null bed throws on
            // ToString.
            this.AddParameter("Needlebed", Needlebed.ToString());
            this.Needlebed = Needlebed;

            // When no pin position is known, only the selection query points back into the
            // pattern.
            if (pinPosition != null)
            {
                // Control data kind stays null for this error.
                base.BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            this.DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Nadelaktion Fang auf dem Nadelbett {0} stricken.";
            // Kept weakly so that holding the message does not keep the workspace alive.
            this.Context = new System.WeakReference<object>(context);
            // The query is added as is, null included.
            base.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="STG_NoSystemIsConfiguredForTuckMessage"/> Klasse.
        /// </summary>
        /// <param name="Needlebed">Nadelbett.</param>
        /// <param name="context">Der aktive Arbeitsbereich als Kontext.</param>
        /// <param name="selectionQueryList">Die optionale Menge der Selektionsausdrücke.</param>
        /// <param name="pinPosition">Die einzelne Pinposition.</param>
        public STG_NoSystemIsConfiguredForTuckMessage(
            string Needlebed,
            object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition)
            : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForTuck, true)
        {
            this.AddParameter("Needlebed", Needlebed.ToString());
            this.Needlebed = Needlebed;

            // The position is required here, so one pin reference is always added.
            base.BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Nadelaktion Fang auf dem Nadelbett {0} stricken.";
            this.Context = new System.WeakReference<object>(context);
            // Throws for a null list; an empty list adds nothing.
            selectionQueryList.ForEach(b => base.BackReferenceStateSelections.SelectionQueries.Add(b));
        }

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="STG_NoSystemIsConfiguredForTuckMessage"/> Klasse.
        /// </summary>
        /// <param name="Needlebed">Nadelbett.</param>
        /// <param name="context">Der aktive Arbeitsbereich als Kontext.</param>
        /// <param name="selectionQueryList">Die optionale Menge der Selektionsausdrücke.</param>
        /// <param name="pinPositions">Die optionale Menge der Pinpositionen.</param>
        public STG_NoSystemIsConfiguredForTuckMessage(
            string Needlebed,
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<ValueTuple<uint?, uint, ControlDataKind?>> pinPositions)
            : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForTuck, true)
        {
            this.AddParameter("Needlebed", Needlebed.ToString());
            this.Needlebed = Needlebed;

            this.DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Nadelaktion Fang auf dem Nadelbett {0} stricken.";
            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(b => base.BackReferenceStateSelections.SelectionQueries.Add(b));

            // Only the pin collection may be null in this overload.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => base.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // Null pins leave the pin back references empty.
                base.BackReferencePins.PinPositions.Clear();
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Bed name as given, also the message parameter.
        /// </summary>
        public string Needlebed { get; private set; }
        #endregion
    }
}
