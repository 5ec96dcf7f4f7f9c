/*
 * Builds an STG evidence message saying that, by the system configuration, no system can transfer
 * from the named needle bed to the additional bed. The three constructors follow the same steps:
 * record the needle bed as a message parameter and property, attach pin back-references, set the
 * development text, keep the workspace context weakly, and attach selection queries. They differ
 * only in how many queries and pins they take and in how a missing pin is handled.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Sealed message type; the kind is fixed in each base call, so a caller only supplies the
    /// needle bed, context, queries and pins.
    /// </summary>
    public sealed class STG_NoSystemIsConfiguredForTransferToAdditionalBedMessage : EvidenceMessage
    {
        #region Lifecycle

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="STG_NoSystemIsConfiguredForTransferToAdditionalBedMessage"/> Klasse.
        /// </summary>
        /// <param name="Needlebed">Nadelbett.</param>
        /// <param name="context">Der aktive Arbeitsbereich als Kontext.</param>
        /// <param name="selectionQuery">Der optionale einzelne Selektionsausdruck.</param>
        /// <param name="pinPosition">Die optionale einzelne Pinposition.</param>
        public STG_NoSystemIsConfiguredForTransferToAdditionalBedMessage(
            string Needlebed,
            object context,
            string selectionQuery,
            Position<uint>? pinPosition)
            : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForTransferToAdditionalBed, true)
        {
            // Calling ToString on a null Needlebed throws NullReferenceException, so a needle bed
            // name is required before anything else is stored.
            this.AddParameter("Needlebed", Needlebed.ToString());
            this.Needlebed = Needlebed;

            // A missing pin position adds no pin, leaving only what the base constructor set up.
            if (pinPosition != null)
            {
                // The pin becomes a tuple of its X, Y and a null control data kind, e.g. X=3, Y=7
                // gives (3, 7, null).
                base.BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            // The {0} placeholder stays in the text here; this constructor does not format it.
            this.DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Nadelaktion Umhängen vom Nadelbett {0} auf das Zusatzbett ausführen.";
            // Held as a WeakReference so the message does not keep the workspace alive; readers
            // must allow for the target having been collected.
            this.Context = new System.WeakReference<object>(context);
            // The single query is added as given, without a null check.
            base.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="STG_NoSystemIsConfiguredForTransferToAdditionalBedMessage"/> Klasse.
        /// </summary>
        /// <param name="Needlebed">Nadelbett.</param>
        /// <param name="context">Der aktive Arbeitsbereich als Kontext.</param>
        /// <param name="selectionQueryList">Die optionale Menge der Selektionsausdrücke.</param>
        /// <param name="pinPosition">Die einzelne Pinposition.</param>
        public STG_NoSystemIsConfiguredForTransferToAdditionalBedMessage(
            string Needlebed,
            object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition)
            : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForTransferToAdditionalBed, true)
        {
            this.AddParameter("Needlebed", Needlebed.ToString());
            this.Needlebed = Needlebed;

            // Unlike the first constructor, this pin is not optional and is always added.
            base.BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Nadelaktion Umhängen vom Nadelbett {0} auf das Zusatzbett ausführen.";
            this.Context = new System.WeakReference<object>(context);
            // Every query in the list is added in order; duplicates are kept.
            selectionQueryList.ForEach(b => base.BackReferenceStateSelections.SelectionQueries.Add(b));
        }

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="STG_NoSystemIsConfiguredForTransferToAdditionalBedMessage"/> Klasse.
        /// </summary>
        /// <param name="Needlebed">Nadelbett.</param>
        /// <param name="context">Der aktive Arbeitsbereich als Kontext.</param>
        /// <param name="selectionQueryList">Die optionale Menge der Selektionsausdrücke.</param>
        /// <param name="pinPositions">Die optionale Menge der Pinpositionen.</param>
        public STG_NoSystemIsConfiguredForTransferToAdditionalBedMessage(
            string Needlebed,
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<ValueTuple<uint?, uint, ControlDataKind?>> pinPositions)
            : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForTransferToAdditionalBed, true)
        {
            this.AddParameter("Needlebed", Needlebed.ToString());
            this.Needlebed = Needlebed;

            this.DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Nadelaktion Umhängen vom Nadelbett {0} auf das Zusatzbett ausführen.";
            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(b => base.BackReferenceStateSelections.SelectionQueries.Add(b));

            // With a pin list, tuples are added as given, so the third element may carry a control
            // data kind, unlike the other constructors.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => base.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null pin list empties the pin collection, so the message ends up with no pin
                // back-references at all.
                base.BackReferencePins.PinPositions.Clear();
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Set only by the constructors; the same value also goes into the "Needlebed" message
        /// parameter.
        /// </summary>
        public string Needlebed { get; private set; }
        #endregion
    }
}
