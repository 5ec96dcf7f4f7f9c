namespace Phx.Components.Technic.Messages
{
    using Data;
    using Data.PatternData.State;
    using Extensions;
    using Infrastructure;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Provides an <see cref="EvidenceMessage"/>...
    /// </summary>
    public sealed class CAC_S0RowContainsDataMessage : EvidenceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CAC_S0RowContainsDataMessage"/> class.
        /// Specify at least one valid position within the argument <paramref name="pinPosition"/> or one valid
        /// selectionQuery within the argument <paramref name="selectionQuery"/> if none is available please use the
        /// provided constructor which offers a collection of strings.
        /// </summary>
        /// <param name="context">The context of this instance.</param>
        /// <param name="selectionQuery">The selectionQuery pointing to the cause of this instance.</param>
        /// <param name="pinPosition">The <see cref="Position{T}"/> of this instance.</param>
        public CAC_S0RowContainsDataMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_S0RowContainsData, true)
        {
            // When the position is null, no pin is added and the selection query alone locates the
            // row.
            if (pinPosition is not null)
            {
                // Casting X to uint? fits the tuple's nullable column, and the control data kind
                // is left null. For example, X 5 and Y 21 become (5, 21, null).
                BackReferencePins.PinPositions.Add(((uint?)pinPosition.Value.X, pinPosition.Value.Y, default(ControlDataKind?)));
            }

            // Keep this German developer text the same in all three constructors.
            DevelopmentMessage = "S0-Reihen dürfen keine Strick- und Umhängedaten enthalten!";
            // The context is kept only weakly, so the message does not extend its lifetime. A
            // reader may find the target already collected.
            Context = new WeakReference<object>(context);
            // The single query is added as given, with no null or empty check here.
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CAC_S0RowContainsDataMessage"/> class.
        /// Specify at least one valid position within the argument <paramref name="pinPosition"/> or one valid
        /// selectionQuery within the argument <paramref name="selectionQueryList"/> mandatory. In cases in which
        /// only the <paramref name="pinPosition"/> is valid please use another constructor.
        /// </summary>
        /// <param name="context">The context of this instance.</param>
        /// <param name="selectionQueryList">A container with strings of selectionQueries pointing to the cause of this instance.</param>
        /// <param name="pinPosition">The <see cref="Position{T}"/> of this instance.</param>
        public CAC_S0RowContainsDataMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_S0RowContainsData, true)
        {
            // A non-nullable position means this constructor always adds one pin.
            BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, default(ControlDataKind?)));

            DevelopmentMessage = "S0-Reihen dürfen keine Strick- und Umhängedaten enthalten!";
            Context = new WeakReference<object>(context);
            // Queries are appended in enumeration order, and an empty sequence leaves the list
            // unchanged.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CAC_S0RowContainsDataMessage"/> class.
        /// At least either one ore more valid selectionQueries within the argument <paramref name="selectionQueryList"/>
        /// or one ore more valid positions within the argument <paramref name="pinPositions"/> are mandatory. In cases
        /// in which only the <paramref name="pinPositions"/> are valid please use another constructor.
        /// </summary>
        /// <param name="context">The context of this instance.</param>
        /// <param name="selectionQueryList">A container with strings of selectionQueries pointing to the cause of this instance.</param>
        /// <param name="pinPositions">An optional container with <see cref="Position{T}"/>s of this instance. To release the memory held by this container please provide null.</param>
        public CAC_S0RowContainsDataMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? PatternColumn, uint RowId, ControlDataKind? ControlDataKind)> pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_S0RowContainsData, true)
        {
            DevelopmentMessage = "S0-Reihen dürfen keine Strick- und Umhängedaten enthalten!";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Tuples go in unchanged, so a null pattern column and a set control data kind are
            // preserved, which the single-position constructors never produce.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null container clears the pin list, which also removes any pins present after
                // the base constructor.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
