/*
 * Builds the CJA evidence message for a color that was added to a jacquard but does not occur in a
 * jacquard it surrounds. The pattern state title and the jacquard sort index are stored twice: as
 * named parameters and as read-only properties. The three constructors differ only in how back
 * references arrive. The first takes an optional single pin with one selection query, the second a
 * required pin with several queries, and the third a pin list with several queries. Each
 * constructor keeps the context behind a WeakReference and fills the inherited BackReferencePins
 * and BackReferenceStateSelections collections from its arguments.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Business.Messages
{
    public sealed class CJA_AddColorToSurroundingJacquard_CorrectSurroundedJacquardMessage : EvidenceMessage
    {
        /// <summary>
        /// Single-query form: the pin is optional, and a null pinPosition adds no pin.
        /// </summary>
        public CJA_AddColorToSurroundingJacquard_CorrectSurroundedJacquardMessage(
            string StateTitle,
            string JacquardSortIndexString,
            object context, string selectionQuery, Position<uint>? pinPosition)
            : base(
                EvidenceMessageKind.CJA,
                CreateDesignJacquardMessageKind.CJA_AddColorToSurroundingJacquard_CorrectSurroundedJacquard, false)
        {
            // Both strings must be non-null, because ToString on a null string throws a
            // NullReferenceException before any state is set.
            this.AddParameter("StateTitle", StateTitle.ToString());
            this.AddParameter("JacquardSortIndexString", JacquardSortIndexString.ToString());

            this.StateTitle = StateTitle;
            this.JacquardSortIndexString = JacquardSortIndexString;

            if (pinPosition != null)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            // The text has {0} and {1} placeholders, in the same order as the StateTitle and
            // JacquardSortIndexString parameters added above.
            this.DevelopmentMessage = "Sie haben einem Jacquard eine Farbe hinzugefügt,\ndie in einem umschlossenen Jacquard nicht vorkommt.\nBitte korrigieren Sie diesen Jacquard.\nMuster: {0}\nJacquard: #{1}";

            // The context is held weakly, so this message alone does not keep the context object
            // alive.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// Multi-query form with a non-nullable pin, so exactly one pin is always added, with a
        /// null ControlDataKind.
        /// </summary>
        public CJA_AddColorToSurroundingJacquard_CorrectSurroundedJacquardMessage(
            string StateTitle,
            string JacquardSortIndexString,
            object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(
                EvidenceMessageKind.CJA,
                CreateDesignJacquardMessageKind.CJA_AddColorToSurroundingJacquard_CorrectSurroundedJacquard, false)
        {
            this.AddParameter("StateTitle", StateTitle.ToString());
            this.AddParameter("JacquardSortIndexString", JacquardSortIndexString.ToString());

            this.StateTitle = StateTitle;
            this.JacquardSortIndexString = JacquardSortIndexString;

            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "Sie haben einem Jacquard eine Farbe hinzugefügt,\ndie in einem umschlossenen Jacquard nicht vorkommt.\nBitte korrigieren Sie diesen Jacquard.\nMuster: {0}\nJacquard: #{1}";

            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }
        /// <summary>
        /// List form: pins come as (X, Y, ControlDataKind) tuples, so X and the kind may be null,
        /// unlike the single-pin forms, which always pass null for the kind.
        /// </summary>
        public CJA_AddColorToSurroundingJacquard_CorrectSurroundedJacquardMessage(
            string StateTitle,
            string JacquardSortIndexString,
            object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions)
            : base(
                EvidenceMessageKind.CJA,
                CreateDesignJacquardMessageKind.CJA_AddColorToSurroundingJacquard_CorrectSurroundedJacquard, false)
        {
            this.AddParameter("StateTitle", StateTitle.ToString());
            this.AddParameter("JacquardSortIndexString", JacquardSortIndexString.ToString());

            this.StateTitle = StateTitle;
            this.JacquardSortIndexString = JacquardSortIndexString;

            this.DevelopmentMessage = "Sie haben einem Jacquard eine Farbe hinzugefügt,\ndie in einem umschlossenen Jacquard nicht vorkommt.\nBitte korrigieren Sie diesen Jacquard.\nMuster: {0}\nJacquard: #{1}";

            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // A null pin list clears the pin collection instead of adding to it, so the message
            // ends with no pins.
            if (pinPositions != null)
                pinPositions.ForEach(this.BackReferencePins.PinPositions.Add);
            else
                this.BackReferencePins.PinPositions.Clear();
        }

        /// <summary>
        /// Set only in the constructors and mirror the parameter values, so callers can read them
        /// without going through the parameter store.
        /// </summary>
        public string StateTitle { get; private set; }
        public string JacquardSortIndexString { get; private set; }
    }
}
