/*
 * Builds two preconditions-check messages for a warp action without a needle action. The first
 * says that the control column 'System' must hold the value 'Y' without overrun travel. The second
 * says that the carriage-direction control column must hold the value for the yarn carrier in
 * knitting position. Both classes pass the PRE kind, their own check kind and true to
 * EvidenceMessage, set a fixed German text and wrap the caller's context. Each class has three
 * constructors of the same shape that record selection queries and pin positions as
 * back-references into the pattern.
 */
#region Using Directives

using System.Collections.Generic;

using Phx.Components.Infrastructure;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

#endregion


namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Its message concerns the value in the 'System' control column.
    /// </summary>
    public sealed class PRE_WarpWrongSystemWithNoNeedleActionMessage : EvidenceMessage
    {
        #region Constructor

        /// <summary>
        /// Takes one selection query and an optional position. A null position adds no pin.
        /// </summary>
        public PRE_WarpWrongSystemWithNoNeedleActionMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WarpWrongSystemWithNoNeedleAction, true)
        {
            if ( pinPosition != null ) {
                // The control data kind is always null here, so position (8, 3) becomes (8, 3,
                // null).
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default(ControlDataKind?)));
            }
            DevelopmentMessage = "Bei einer Kett-Aktion ohne Nadelaktion muss in der Steuerspalte 'System' der Wert 'Y' ohne Überfahrweg verwendet werden.";

            Context = new(context);

            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Several selection queries share the one required position, which becomes a single pin
        /// tuple.
        /// </summary>
        public PRE_WarpWrongSystemWithNoNeedleActionMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WarpWrongSystemWithNoNeedleAction, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default(ControlDataKind?)));
            DevelopmentMessage = "Bei einer Kett-Aktion ohne Nadelaktion muss in der Steuerspalte 'System' der Wert 'Y' ohne Überfahrweg verwendet werden.";

            Context = new(context);

            // Each query in the sequence is appended in order through the Add method group.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Takes pins as ready tuples, whose X may be null and whose third element may carry a
        /// control data kind.
        /// </summary>
        public PRE_WarpWrongSystemWithNoNeedleActionMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WarpWrongSystemWithNoNeedleAction, true)
        {
            DevelopmentMessage = "Bei einer Kett-Aktion ohne Nadelaktion muss in der Steuerspalte 'System' der Wert 'Y' ohne Überfahrweg verwendet werden.";

            Context = new(context);

            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // A null sequence clears the pin list instead of appending. Otherwise every tuple is
            // added unchanged.
            if ( pinPositions != null ) { pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a)); } else { BackReferencePins.PinPositions.Clear(); }
        }

        #endregion
    }


    /// <summary>
    /// Its message concerns the carriage-direction control column. It is built the same way as the
    /// class above, with its own check kind and text.
    /// </summary>
    public sealed class PRE_WarpWrongDirectionWithNoNeedleActionMessage : EvidenceMessage
    {
        #region Constructor

        /// <summary>
        /// A null position adds no pin, so the single selection query is the only back-reference.
        /// </summary>
        public PRE_WarpWrongDirectionWithNoNeedleActionMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WarpWrongDirectionWithNoNeedleAction, true)
        {
            // Only a non-null position is unwrapped. Reading Value on a null Position would throw.
            if ( pinPosition != null ) {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default(ControlDataKind?)));
            }
            DevelopmentMessage = "Bei einer Kett-Aktion ohne Nadelaktion muss in der Steuerspalte 'Schlittenrichtung' der Wert 'Y- Fadenführer in Strickposition' eintragen werden.";

            Context = new(context);

            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public PRE_WarpWrongDirectionWithNoNeedleActionMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WarpWrongDirectionWithNoNeedleAction, true)
        {
            // The one Position becomes a single tuple with a null control data kind, so (1, 12) is
            // stored as (1, 12, null).
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default(ControlDataKind?)));
            DevelopmentMessage = "Bei einer Kett-Aktion ohne Nadelaktion muss in der Steuerspalte 'Schlittenrichtung' der Wert 'Y- Fadenführer in Strickposition' eintragen werden.";

            Context = new(context);

            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public PRE_WarpWrongDirectionWithNoNeedleActionMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WarpWrongDirectionWithNoNeedleAction, true)
        {
            DevelopmentMessage = "Bei einer Kett-Aktion ohne Nadelaktion muss in der Steuerspalte 'Schlittenrichtung' der Wert 'Y- Fadenführer in Strickposition' eintragen werden.";

            Context = new(context);

            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // A null pinPositions clears the pin list. A non-null one appends each tuple as
            // passed, including a null X.
            if ( pinPositions != null ) { pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a)); } else { BackReferencePins.PinPositions.Clear(); }
        }

        #endregion
    }
}
