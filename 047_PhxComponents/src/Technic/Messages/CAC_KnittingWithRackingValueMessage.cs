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
    public sealed class CAC_KnittingWithRackingValueMessage : EvidenceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CAC_KnittingWithRackingValueMessage"/> class.
        /// Specify at least one valid position within the argument <paramref name="pinPosition"/> or one valid
        /// selectionQuery within the argument <paramref name="selectionQuery"/> if none is available please use the
        /// provided constructor which offers a collection of strings.
        /// </summary>
        /// <param name="context">The context of this instance.</param>
        /// <param name="selectionQuery">The selectionQuery pointing to the cause of this instance.</param>
        /// <param name="pinPosition">The <see cref="Position{T}"/> of this instance.</param>
        public CAC_KnittingWithRackingValueMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_KnittingWithRackingValue, false)
        {
            // All three constructors pass false as the last base argument, so keep them
            // consistent. A null position adds no pin.
            if (pinPosition is not null)
            {
                // X is widened to uint? for the tuple, and the control data kind is left null. For
                // example, X 9 and Y 44 become (9, 44, null).
                BackReferencePins.PinPositions.Add(((uint?)pinPosition.Value.X, pinPosition.Value.Y, default(ControlDataKind?)));
            }

            // The same German developer text is set in all three constructors, so change them
            // together.
            DevelopmentMessage = "Stricken im Versatz gefunden ohne VJA^V-Angabe in Steuerspalte.";
            // A weak reference keeps this message from holding the context alive. Consumers must
            // allow for the target being collected.
            Context = new WeakReference<object>(context);
            // The query is added as passed, with no null or empty check here.
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CAC_KnittingWithRackingValueMessage"/> class.
        /// Specify at least one valid position within the argument <paramref name="pinPosition"/> or one valid
        /// selectionQuery within the argument <paramref name="selectionQueryList"/> mandatory. In cases in which
        /// only the <paramref name="pinPosition"/> is valid please use another constructor.
        /// </summary>
        /// <param name="context">The context of this instance.</param>
        /// <param name="selectionQueryList">A container with strings of selectionQueries pointing to the cause of this instance.</param>
        /// <param name="pinPosition">The <see cref="Position{T}"/> of this instance.</param>
        public CAC_KnittingWithRackingValueMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_KnittingWithRackingValue, false)
        {
            // The position cannot be null here, so exactly one pin is always added.
            BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, default(ControlDataKind?)));

            DevelopmentMessage = "Stricken im Versatz gefunden ohne VJA^V-Angabe in Steuerspalte.";
            Context = new WeakReference<object>(context);
            // Appends the queries in enumeration order. An empty sequence adds nothing.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CAC_KnittingWithRackingValueMessage"/> class.
        /// At least either one ore more valid selectionQueries within the argument <paramref name="selectionQueryList"/>
        /// or one ore more valid positions within the argument <paramref name="pinPositions"/> are mandatory. In cases
        /// in which only the <paramref name="pinPositions"/> are valid please use another constructor.
        /// </summary>
        /// <param name="context">The context of this instance.</param>
        /// <param name="selectionQueryList">A container with strings of selectionQueries pointing to the cause of this instance.</param>
        /// <param name="pinPositions">An optional container with <see cref="Position{T}"/>s of this instance. To release the memory held by this container please provide null.</param>
        public CAC_KnittingWithRackingValueMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? PatternColumn, uint RowId, ControlDataKind? ControlDataKind)> pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_KnittingWithRackingValue, false)
        {
            DevelopmentMessage = "Stricken im Versatz gefunden ohne VJA^V-Angabe in Steuerspalte.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Comparing the interface-typed container with != null is a plain reference test,
            // equivalent to is not null.
            if (pinPositions != null)
            {
                // Tuples are copied unchanged, so a null pattern column or a set control data kind
                // is kept, unlike in the single-position constructors.
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null container empties the pin list, removing any pins present after the base
                // constructor.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
