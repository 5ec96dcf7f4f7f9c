using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Der Einstreiferbefehl ist nicht kompatibel zur Maschinenkonfiguration.
    /// </summary>
    public sealed class STG_PresserFootCommandNotCompatibleWithMachineConfigurationMessage : EvidenceMessage
    {
        #region Lifecycle

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="STG_PresserFootCommandNotCompatibleWithMachineConfigurationMessage"/> Klasse.
        /// </summary>
        /// <param name="context">Der aktive Arbeitsbereich als Kontext.</param>
        /// <param name="selectionQuery">Der optionale einzelne Selektionsausdruck.</param>
        /// <param name="pinPosition">Die optionale einzelne Pinposition.</param>
        public STG_PresserFootCommandNotCompatibleWithMachineConfigurationMessage(
            object context,
            string selectionQuery,
            Position<uint>? pinPosition)
            : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_PresserFootCommandNotCompatibleWithMachineConfiguration, true)
        {
            // This message has no needle bed, so no parameter is added; a missing position adds no
            // pin reference.
            if (pinPosition != null)
            {
                // Pins carry no control data kind, leaving the third element null.
                base.BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            this.DevelopmentMessage = "Der Einstreiferbefehl ist nicht kompatibel zur Maschinenkonfiguration.";
            // Weak reference so the message does not hold the workspace after it closes.
            this.Context = new System.WeakReference<object>(context);
            // Added unchanged even when the query is null.
            base.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="STG_PresserFootCommandNotCompatibleWithMachineConfigurationMessage"/> Klasse.
        /// </summary>
        /// <param name="context">Der aktive Arbeitsbereich als Kontext.</param>
        /// <param name="selectionQueryList">Die optionale Menge der Selektionsausdrücke.</param>
        /// <param name="pinPosition">Die einzelne Pinposition.</param>
        public STG_PresserFootCommandNotCompatibleWithMachineConfigurationMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition)
            : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_PresserFootCommandNotCompatibleWithMachineConfiguration, true)
        {
            // The required position always yields exactly one pin reference.
            base.BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "Der Einstreiferbefehl ist nicht kompatibel zur Maschinenkonfiguration.";
            this.Context = new System.WeakReference<object>(context);
            // A null list throws; an empty list adds no selection references.
            selectionQueryList.ForEach(b => base.BackReferenceStateSelections.SelectionQueries.Add(b));
        }

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="STG_PresserFootCommandNotCompatibleWithMachineConfigurationMessage"/> Klasse.
        /// </summary>
        /// <param name="context">Der aktive Arbeitsbereich als Kontext.</param>
        /// <param name="selectionQueryList">Die optionale Menge der Selektionsausdrücke.</param>
        /// <param name="pinPositions">Die optionale Menge der Pinpositionen.</param>
        public STG_PresserFootCommandNotCompatibleWithMachineConfigurationMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<ValueTuple<uint?, uint, ControlDataKind?>> pinPositions)
            : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_PresserFootCommandNotCompatibleWithMachineConfiguration, true)
        {
            this.DevelopmentMessage = "Der Einstreiferbefehl ist nicht kompatibel zur Maschinenkonfiguration.";
            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(b => base.BackReferenceStateSelections.SelectionQueries.Add(b));

            // A null pin collection is accepted and results in no pin references.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => base.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // Clearing keeps the message free of pins when none are supplied.
                base.BackReferencePins.PinPositions.Clear();
            }
        }
        #endregion
   }
}
