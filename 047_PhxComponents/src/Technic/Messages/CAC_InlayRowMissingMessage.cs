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
    public sealed class CAC_InlayRowMissingMessage : EvidenceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CAC_InlayRowMissingMessage"/> class.
        /// Specify at least one valid position within the argument <paramref name="pinPosition"/> or one valid
        /// selectionQuery within the argument <paramref name="selectionQuery"/> if none is available please use the
        /// provided constructor which offers a collection of strings.
        /// </summary>
        /// <param name="context">The context of this instance.</param>
        /// <param name="selectionQuery">The selectionQuery pointing to the cause of this instance.</param>
        /// <param name="pinPosition">The <see cref="Position{T}"/> of this instance.</param>
        public CAC_InlayRowMissingMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InlayRowMissing, true)
        {
            // With a null position no pin is recorded, and the selection query alone locates the
            // enclosing row.
            if (pinPosition is not null)
            {
                // The cast to uint? matches the tuple's nullable column, and the control data kind
                // stays null. For example, X 2 and Y 30 become (2, 30, null).
                BackReferencePins.PinPositions.Add(((uint?)pinPosition.Value.X, pinPosition.Value.Y, default(ControlDataKind?)));
            }

            // This German developer text is repeated in all three constructors and should stay
            // identical.
            DevelopmentMessage = "Vor einer Umschließungs-Reihe muss eine Einlege-Reihe definiert sein!";
            // The context is referenced weakly so the message does not keep it alive. Readers must
            // allow for a collected target.
            Context = new WeakReference<object>(context);
            // The single query is added as given, with no null or empty check here.
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CAC_InlayRowMissingMessage"/> class.
        /// Specify at least one valid position within the argument <paramref name="pinPosition"/> or one valid
        /// selectionQuery within the argument <paramref name="selectionQueryList"/> mandatory. In cases in which
        /// only the <paramref name="pinPosition"/> is valid please use another constructor.
        /// </summary>
        /// <param name="context">The context of this instance.</param>
        /// <param name="selectionQueryList">A container with strings of selectionQueries pointing to the cause of this instance.</param>
        /// <param name="pinPosition">The <see cref="Position{T}"/> of this instance.</param>
        public CAC_InlayRowMissingMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InlayRowMissing, true)
        {
            // Since the position is not nullable, one pin is always added.
            BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, default(ControlDataKind?)));

            DevelopmentMessage = "Vor einer Umschließungs-Reihe muss eine Einlege-Reihe definiert sein!";
            Context = new WeakReference<object>(context);
            // Queries are added in the order enumerated, and an empty sequence adds none.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CAC_InlayRowMissingMessage"/> class.
        /// At least either one ore more valid selectionQueries within the argument <paramref name="selectionQueryList"/>
        /// or one ore more valid positions within the argument <paramref name="pinPositions"/> are mandatory. In cases
        /// in which only the <paramref name="pinPositions"/> are valid please use another constructor.
        /// </summary>
        /// <param name="context">The context of this instance.</param>
        /// <param name="selectionQueryList">A container with strings of selectionQueries pointing to the cause of this instance.</param>
        /// <param name="pinPositions">An optional container with <see cref="Position{T}"/>s of this instance. To release the memory held by this container please provide null.</param>
        public CAC_InlayRowMissingMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? PatternColumn, uint RowId, ControlDataKind? ControlDataKind)> pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InlayRowMissing, true)
        {
            DevelopmentMessage = "Vor einer Umschließungs-Reihe muss eine Einlege-Reihe definiert sein!";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Tuples are taken as they are, so a null column or a set control data kind survives,
            // which the single-position constructors never yield.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // Passing null clears the pin list, dropping any pins present after the base
                // constructor.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
