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
    public sealed class CAC_EnclosingRowMissingMessage : EvidenceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CAC_EnclosingRowMissingMessage"/> class.
        /// Specify at least one valid position within the argument <paramref name="pinPosition"/> or one valid
        /// selectionQuery within the argument <paramref name="selectionQuery"/> if none is available please use the
        /// provided constructor which offers a collection of strings.
        /// </summary>
        /// <param name="context">The context of this instance.</param>
        /// <param name="selectionQuery">The selectionQuery pointing to the cause of this instance.</param>
        /// <param name="pinPosition">The <see cref="Position{T}"/> of this instance.</param>
        public CAC_EnclosingRowMissingMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_EnclosingRowMissing, true)
        {
            // A null position leaves the pin list untouched, so only the selection query points at
            // the inlay row.
            if (pinPosition is not null)
            {
                // X is widened to uint? for the tuple's column slot, and the control data kind is
                // left null. For example, X 8 and Y 15 become (8, 15, null).
                BackReferencePins.PinPositions.Add(((uint?)pinPosition.Value.X, pinPosition.Value.Y, default(ControlDataKind?)));
            }

            // All three constructors set this same German developer text, so edit them together.
            DevelopmentMessage = "Nach einer Einlege-Reihe muss eine Umschließungs-Reihe definiert sein!";
            // A weak reference avoids keeping the checked context alive through this message. Any
            // reader must handle a collected target.
            Context = new WeakReference<object>(context);
            // The query is added as passed, with no check for null or empty here.
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CAC_EnclosingRowMissingMessage"/> class.
        /// Specify at least one valid position within the argument <paramref name="pinPosition"/> or one valid
        /// selectionQuery within the argument <paramref name="selectionQueryList"/> mandatory. In cases in which
        /// only the <paramref name="pinPosition"/> is valid please use another constructor.
        /// </summary>
        /// <param name="context">The context of this instance.</param>
        /// <param name="selectionQueryList">A container with strings of selectionQueries pointing to the cause of this instance.</param>
        /// <param name="pinPosition">The <see cref="Position{T}"/> of this instance.</param>
        public CAC_EnclosingRowMissingMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_EnclosingRowMissing, true)
        {
            // This constructor always adds exactly one pin, because the position cannot be null.
            BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, default(ControlDataKind?)));

            DevelopmentMessage = "Nach einer Einlege-Reihe muss eine Umschließungs-Reihe definiert sein!";
            Context = new WeakReference<object>(context);
            // Appends the queries in enumeration order. An empty sequence adds none.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CAC_EnclosingRowMissingMessage"/> class.
        /// At least either one ore more valid selectionQueries within the argument <paramref name="selectionQueryList"/>
        /// or one ore more valid positions within the argument <paramref name="pinPositions"/> are mandatory. In cases
        /// in which only the <paramref name="pinPositions"/> are valid please use another constructor.
        /// </summary>
        /// <param name="context">The context of this instance.</param>
        /// <param name="selectionQueryList">A container with strings of selectionQueries pointing to the cause of this instance.</param>
        /// <param name="pinPositions">An optional container with <see cref="Position{T}"/>s of this instance. To release the memory held by this container please provide null.</param>
        public CAC_EnclosingRowMissingMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? PatternColumn, uint RowId, ControlDataKind? ControlDataKind)> pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_EnclosingRowMissing, true)
        {
            DevelopmentMessage = "Nach einer Einlege-Reihe muss eine Umschließungs-Reihe definiert sein!";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Each tuple is stored as given, so a null pattern column or a control data kind is
            // kept, unlike in the single-position constructors.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null container empties the pin list, including any pins present after the base
                // constructor ran.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
