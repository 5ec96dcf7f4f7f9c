/*
 * Builds a KED evidence message of kind KED_ConflictFoundInControlColumn, reporting that conflicts
 * were found while evaluating control-column data from the modules. Like the other KED messages it
 * passes false as the base's third argument, and it records no named parameters. Every constructor
 * keeps the caller's context through a WeakReference and lists one or more state selection
 * queries. The overloads differ only in how pins are supplied: an optional single position, a
 * required single position or an optional sequence.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;


namespace Phx.Components.Technic.Messages
{
    public sealed class KED_ConflictFoundInControlColumnMessage
        : EvidenceMessage
    {
        #region Constructors
        /// <summary>
        /// Konstruktor
        /// </summary>
        public
        KED_ConflictFoundInControlColumnMessage(
            Object context,
            String selectionQuery,
            Position<UInt32>? pinPosition
        ) : base(
                EvidenceMessageKind.KED,
                ProcessUnitEvaluateKeDataMessageKind.KED_ConflictFoundInControlColumn,
                false
            )
        {

            // Only a supplied position produces a pin; null leaves the list as it is.
            if (pinPosition.HasValue)
            {
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, (ControlDataKind?)null));
            }

            // Plain text with no placeholder, matching the absence of AddParameter calls.
            DevelopmentMessage = "Es wurden beim Auswerten von Steuerspaltendaten aus den Modulen Konflikte gefunden.";

            // The weak reference lets the context be garbage-collected while the message still
            // exists.
            this.Context = new WeakReference<Object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }


        /// <summary>
        /// Konstruktor
        /// </summary>
        public
        KED_ConflictFoundInControlColumnMessage(
            Object context,
            IEnumerable<String> selectionQueryList,
            Position<UInt32> pinPosition
        ) : base(
                EvidenceMessageKind.KED,
                ProcessUnitEvaluateKeDataMessageKind.KED_ConflictFoundInControlColumn,
                false
            )
        {
            // The pin is added before the context and queries are set; none of these steps depends
            // on another.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Es wurden beim Auswerten von Steuerspaltendaten aus den Modulen Konflikte gefunden.";

            this.Context = new WeakReference<Object>(context);

            // The collection's Add is passed as a method group, so each query in the list is
            // added.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }


        /// <summary>
        /// Konstruktor
        /// </summary>
        public
        KED_ConflictFoundInControlColumnMessage(
            Object context,
            IEnumerable<String> selectionQueryList,
            IEnumerable<(UInt32? x, UInt32 y, ControlDataKind? controlDataKind)>? pinPositions
        ) : base(
                EvidenceMessageKind.KED,
                ProcessUnitEvaluateKeDataMessageKind.KED_ConflictFoundInControlColumn,
                false
            )
        {
            DevelopmentMessage = "Es wurden beim Auswerten von Steuerspaltendaten aus den Modulen Konflikte gefunden.";

            this.Context = new WeakReference<Object>(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // A null sequence clears PinPositions rather than throwing.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
        }


        #endregion
    }
}
