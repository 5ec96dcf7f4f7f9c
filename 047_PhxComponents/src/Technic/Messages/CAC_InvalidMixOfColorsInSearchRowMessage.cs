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
    public sealed class CAC_InvalidMixOfColorsInSearchRowMessage : EvidenceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CAC_InvalidMixOfColorsInSearchRowMessage"/> class.
        /// Specify at least one valid position within the argument <paramref name="pinPosition"/> or one valid
        /// selectionQuery within the argument <paramref name="selectionQuery"/> if none is available please use the
        /// provided constructor which offers a collection of strings.
        /// </summary>
        /// <param name="context">The context of this instance.</param>
        /// <param name="selectionQuery">The selectionQuery pointing to the cause of this instance.</param>
        /// <param name="pinPosition">The <see cref="Position{T}"/> of this instance.</param>
        public CAC_InvalidMixOfColorsInSearchRowMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidMixOfColorsInSearchRow, true)
        {
            // HasValue behaves like a null test on the nullable position. Without a value no pin
            // is added, and only the selection query locates the search row.
            if (pinPosition.HasValue)
            {
                // The cast to uint? fits the tuple's nullable column slot, and the control data
                // kind stays null. For example, X 4 and Y 11 become (4, 11, null).
                BackReferencePins.PinPositions.Add(((uint?)pinPosition.Value.X, pinPosition.Value.Y, default(ControlDataKind?)));
            }

            // Keep this German developer text identical across all three constructors.
            DevelopmentMessage = "In der Suchreihe dürfen nur Platzhalterfarben oder nur Nicht-Platzhalterfarben verwendet werden.";
            // The context is held weakly so the message does not keep it alive. Readers must
            // handle a target that has been collected.
            Context = new WeakReference<object>(context);
            // The query is stored as given, with no null or empty check here.
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CAC_InvalidMixOfColorsInSearchRowMessage"/> class.
        /// Specify at least one valid position within the argument <paramref name="pinPosition"/> or one valid
        /// selectionQuery within the argument <paramref name="selectionQueryList"/> mandatory. In cases in which
        /// only the <paramref name="pinPosition"/> is valid please use another constructor.
        /// </summary>
        /// <param name="context">The context of this instance.</param>
        /// <param name="selectionQueryList">A container with strings of selectionQueries pointing to the cause of this instance.</param>
        /// <param name="pinPosition">The <see cref="Position{T}"/> of this instance.</param>
        public CAC_InvalidMixOfColorsInSearchRowMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidMixOfColorsInSearchRow, true)
        {
            // A non-nullable position means one pin is always recorded.
            BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, default(ControlDataKind?)));

            DevelopmentMessage = "In der Suchreihe dürfen nur Platzhalterfarben oder nur Nicht-Platzhalterfarben verwendet werden.";
            Context = new WeakReference<object>(context);
            // Each query is appended in enumeration order, and an empty sequence adds none.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CAC_InvalidMixOfColorsInSearchRowMessage"/> class.
        /// At least either one ore more valid selectionQueries within the argument <paramref name="selectionQueryList"/>
        /// or one ore more valid positions within the argument <paramref name="pinPositions"/> are mandatory. In cases
        /// in which only the <paramref name="pinPositions"/> are valid please use another constructor.
        /// </summary>
        /// <param name="context">The context of this instance.</param>
        /// <param name="selectionQueryList">A container with strings of selectionQueries pointing to the cause of this instance.</param>
        /// <param name="pinPositions">An optional container with <see cref="Position{T}"/>s of this instance. To release the memory held by this container please provide null.</param>
        public CAC_InvalidMixOfColorsInSearchRowMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? PatternColumn, uint RowId, ControlDataKind? ControlDataKind)> pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidMixOfColorsInSearchRow, true)
        {
            DevelopmentMessage = "In der Suchreihe dürfen nur Platzhalterfarben oder nur Nicht-Platzhalterfarben verwendet werden.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Each tuple is added as is, preserving a null column or a control data kind, which
            // the single-position constructors never set.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // Passing null clears the pin list, including any pins present after the base
                // constructor ran.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
