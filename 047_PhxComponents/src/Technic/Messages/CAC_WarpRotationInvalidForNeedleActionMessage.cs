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
    public sealed class CAC_WarpRotationInvalidForNeedleActionMessage : EvidenceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CAC_WarpRotationInvalidForNeedleActionMessage"/> class.
        /// Specify at least one valid position within the argument <paramref name="pinPosition"/> or one valid
        /// selectionQuery within the argument <paramref name="selectionQuery"/> if none is available please use the
        /// provided constructor which offers a collection of strings.
        /// </summary>
        /// <param name="context">The context of this instance.</param>
        /// <param name="selectionQuery">The selectionQuery pointing to the cause of this instance.</param>
        /// <param name="pinPosition">The <see cref="Position{T}"/> of this instance.</param>
        public CAC_WarpRotationInvalidForNeedleActionMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_WarpRotationInvalidForNeedleAction, true)
        {
            // With no position, no pin is added, and the cause is located only through the
            // selection query.
            if (pinPosition is not null)
            {
                // Widens X to uint? to fit the pin tuple and leaves the control data kind null.
                // For example, X 12 and Y 40 become (12, 40, null).
                BackReferencePins.PinPositions.Add(((uint?)pinPosition.Value.X, pinPosition.Value.Y, default(ControlDataKind?)));
            }

            // The same German developer text appears in all three constructors, so change them
            // together.
            DevelopmentMessage = "Kettfaden-Technik: Drehbewegung passt nicht zur ausgetriebenen Nadel.";
            // The context is held weakly so this message does not keep it alive. Readers must
            // handle a target that has been collected.
            Context = new WeakReference<object>(context);
            // The query is added as passed, with no null or empty check here.
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CAC_WarpRotationInvalidForNeedleActionMessage"/> class.
        /// Specify at least one valid position within the argument <paramref name="pinPosition"/> or one valid
        /// selectionQuery within the argument <paramref name="selectionQueryList"/> mandatory. In cases in which
        /// only the <paramref name="pinPosition"/> is valid please use another constructor.
        /// </summary>
        /// <param name="context">The context of this instance.</param>
        /// <param name="selectionQueryList">A container with strings of selectionQueries pointing to the cause of this instance.</param>
        /// <param name="pinPosition">The <see cref="Position{T}"/> of this instance.</param>
        public CAC_WarpRotationInvalidForNeedleActionMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_WarpRotationInvalidForNeedleAction, true)
        {
            // The position cannot be null here, so this constructor always adds exactly one pin.
            BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, default(ControlDataKind?)));

            DevelopmentMessage = "Kettfaden-Technik: Drehbewegung passt nicht zur ausgetriebenen Nadel.";
            Context = new WeakReference<object>(context);
            // Appends every query in enumeration order. An empty sequence adds none.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CAC_WarpRotationInvalidForNeedleActionMessage"/> class.
        /// At least either one ore more valid selectionQueries within the argument <paramref name="selectionQueryList"/>
        /// or one ore more valid positions within the argument <paramref name="pinPositions"/> are mandatory. In cases
        /// in which only the <paramref name="pinPositions"/> are valid please use another constructor.
        /// </summary>
        /// <param name="context">The context of this instance.</param>
        /// <param name="selectionQueryList">A container with strings of selectionQueries pointing to the cause of this instance.</param>
        /// <param name="pinPositions">An optional container with <see cref="Position{T}"/>s of this instance. To release the memory held by this container please provide null.</param>
        public CAC_WarpRotationInvalidForNeedleActionMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? PatternColumn, uint RowId, ControlDataKind? ControlDataKind)> pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_WarpRotationInvalidForNeedleAction, true)
        {
            DevelopmentMessage = "Kettfaden-Technik: Drehbewegung passt nicht zur ausgetriebenen Nadel.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Tuples are copied as given, so a null pattern column and a set control data kind are
            // kept, unlike in the single-position constructors.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null container empties the pin list, removing any pins present after the base
                // constructor ran.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
