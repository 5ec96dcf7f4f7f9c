/*
 * Builds the CJA evidence message for a color that was dropped from a jacquard but still occurs in
 * a jacquard it surrounds. The state title and jacquard sort index become named parameters and are
 * also exposed as read-only properties. The three constructors vary only in their back references:
 * one optional pin with one selection query, one required pin with several queries, or a pin list
 * with several queries. Each stores the context weakly and adds the given selection queries to the
 * inherited selection collection.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Business.Messages
{
    public sealed class CJA_RemoveColorFromSurroundingJacquard_CorrectSurroundedJacquardMessage : EvidenceMessage
    {
        /// <summary>
        /// Single-query form; the pin is nullable and is skipped when absent.
        /// </summary>
        public CJA_RemoveColorFromSurroundingJacquard_CorrectSurroundedJacquardMessage(
            string StateTitle,
            string JacquardSortIndexString,
            object context, string selectionQuery, Position<uint>? pinPosition)
            : base(
                EvidenceMessageKind.CJA,
                CreateDesignJacquardMessageKind.CJA_RemoveColorFromSurroundingJacquard_CorrectSurroundedJacquard, false)
        {
            // A null StateTitle or JacquardSortIndexString throws here on ToString, before any
            // property is assigned.
            this.AddParameter("StateTitle", StateTitle.ToString());
            this.AddParameter("JacquardSortIndexString", JacquardSortIndexString.ToString());

            this.StateTitle = StateTitle;
            this.JacquardSortIndexString = JacquardSortIndexString;

            if (pinPosition != null)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            // Placeholders {0} and {1} follow the order of the StateTitle and
            // JacquardSortIndexString parameters added above.
            this.DevelopmentMessage = "Es ist in einem Jacquard eine Farbe entfallen,\ndie in einem umschlossenen Jacquard noch vorkommt.\nBitte korrigieren Sie diesen Jacquard.\nMuster: {0}\nJacquard: #{1}";

            // Stored as a WeakReference, so the message does not by itself keep the context alive.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// The pin here is non-nullable, so this form always yields exactly one pin, with a null
        /// ControlDataKind.
        /// </summary>
        public CJA_RemoveColorFromSurroundingJacquard_CorrectSurroundedJacquardMessage(
            string StateTitle,
            string JacquardSortIndexString,
            object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(
                EvidenceMessageKind.CJA,
                CreateDesignJacquardMessageKind.CJA_RemoveColorFromSurroundingJacquard_CorrectSurroundedJacquard, false)
        {
            this.AddParameter("StateTitle", StateTitle.ToString());
            this.AddParameter("JacquardSortIndexString", JacquardSortIndexString.ToString());

            this.StateTitle = StateTitle;
            this.JacquardSortIndexString = JacquardSortIndexString;

            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));


            this.DevelopmentMessage = "Es ist in einem Jacquard eine Farbe entfallen,\ndie in einem umschlossenen Jacquard noch vorkommt.\nBitte korrigieren Sie diesen Jacquard.\nMuster: {0}\nJacquard: #{1}";

            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }
        /// <summary>
        /// Takes full pin tuples, which allows a null X and a specific ControlDataKind per pin.
        /// </summary>
        public CJA_RemoveColorFromSurroundingJacquard_CorrectSurroundedJacquardMessage(
            string StateTitle,
            string JacquardSortIndexString,
            object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions)
            : base(
                EvidenceMessageKind.CJA,
                CreateDesignJacquardMessageKind.CJA_RemoveColorFromSurroundingJacquard_CorrectSurroundedJacquard, false)
        {
            this.AddParameter("StateTitle", StateTitle.ToString());
            this.AddParameter("JacquardSortIndexString", JacquardSortIndexString.ToString());

            this.StateTitle = StateTitle;
            this.JacquardSortIndexString = JacquardSortIndexString;


            this.DevelopmentMessage = "Es ist in einem Jacquard eine Farbe entfallen,\ndie in einem umschlossenen Jacquard noch vorkommt.\nBitte korrigieren Sie diesen Jacquard.\nMuster: {0}\nJacquard: #{1}";

            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // A null pin list leaves the message with no pins, because the collection is cleared
            // rather than filled.
            if (pinPositions != null)
                pinPositions.ForEach(this.BackReferencePins.PinPositions.Add);
            else
                this.BackReferencePins.PinPositions.Clear();
        }
        /// <summary>
        /// Assigned only in the constructors, holding the same strings that were passed as
        /// parameters.
        /// </summary>
        public string StateTitle { get; private set; }
        public string JacquardSortIndexString { get; private set; }
    }
}
