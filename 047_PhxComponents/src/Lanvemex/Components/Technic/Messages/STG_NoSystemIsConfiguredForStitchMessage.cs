using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Kein System kann gemäß Systemkonfiguration auf dem Nadelbett {0} Masche stricken.
    /// </summary>
    public sealed class STG_NoSystemIsConfiguredForStitchMessage : EvidenceMessage
    {
        #region Lifecycle

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="STG_NoSystemIsConfiguredForStitchMessage"/> Klasse.
        /// </summary>
        /// <param name="Needlebed">Nadelbett.</param>
        /// <param name="context">Der aktive Arbeitsbereich als Kontext.</param>
        /// <param name="selectionQuery">Der optionale einzelne Selektionsausdruck.</param>
        /// <param name="pinPosition">Die optionale einzelne Pinposition.</param>
        public STG_NoSystemIsConfiguredForStitchMessage(
            string Needlebed,
            object context,
            string selectionQuery,
            Position<uint>? pinPosition)
            : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForStitch, true)
        {
            // The "Needlebed" parameter supplies the {0} placeholder; a null bed fails here on
            // ToString.
            this.AddParameter("Needlebed", Needlebed.ToString());
            this.Needlebed = Needlebed;

            // A null position simply skips the pin reference.
            if (pinPosition != null)
            {
                // Only X and Y are known here; the control data kind is left null.
                base.BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            this.DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Nadelaktion Masche auf dem Nadelbett {0} stricken.";
            // Weakly held so the message does not extend the life of the workspace.
            this.Context = new System.WeakReference<object>(context);
            // Added even when null.
            base.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="STG_NoSystemIsConfiguredForStitchMessage"/> Klasse.
        /// </summary>
        /// <param name="Needlebed">Nadelbett.</param>
        /// <param name="context">Der aktive Arbeitsbereich als Kontext.</param>
        /// <param name="selectionQueryList">Die optionale Menge der Selektionsausdrücke.</param>
        /// <param name="pinPosition">Die einzelne Pinposition.</param>
        public STG_NoSystemIsConfiguredForStitchMessage(
            string Needlebed,
            object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition)
            : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForStitch, true)
        {
            this.AddParameter("Needlebed", Needlebed.ToString());
            this.Needlebed = Needlebed;

            // Always exactly one pin reference, since the position cannot be null in this
            // overload.
            base.BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Nadelaktion Masche auf dem Nadelbett {0} stricken.";
            this.Context = new System.WeakReference<object>(context);
            // Throws on a null list; an empty one adds no selections.
            selectionQueryList.ForEach(b => base.BackReferenceStateSelections.SelectionQueries.Add(b));
        }

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="STG_NoSystemIsConfiguredForStitchMessage"/> Klasse.
        /// </summary>
        /// <param name="Needlebed">Nadelbett.</param>
        /// <param name="context">Der aktive Arbeitsbereich als Kontext.</param>
        /// <param name="selectionQueryList">Die optionale Menge der Selektionsausdrücke.</param>
        /// <param name="pinPositions">Die optionale Menge der Pinpositionen.</param>
        public STG_NoSystemIsConfiguredForStitchMessage(
            string Needlebed,
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<ValueTuple<uint?, uint, ControlDataKind?>> pinPositions)
            : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForStitch, true)
        {
            this.AddParameter("Needlebed", Needlebed.ToString());
            this.Needlebed = Needlebed;

            this.DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Nadelaktion Masche auf dem Nadelbett {0} stricken.";
            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(b => base.BackReferenceStateSelections.SelectionQueries.Add(b));

            // Null pin collections are allowed here, unlike a null selection list.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => base.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // Without pin positions the message keeps no pin references.
                base.BackReferencePins.PinPositions.Clear();
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// The bed as passed, shown in place of {0}.
        /// </summary>
        public string Needlebed { get; private set; }
        #endregion
    }
}
