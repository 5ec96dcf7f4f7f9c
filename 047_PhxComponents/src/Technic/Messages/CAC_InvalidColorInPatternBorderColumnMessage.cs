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
    public sealed class CAC_InvalidColorInPatternBorderColumnMessage : EvidenceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CAC_InvalidColorInPatternBorderColumnMessage"/> class.
        /// Specify at least one valid position within the argument <paramref name="pinPosition"/> or one valid
        /// selectionQuery within the argument <paramref name="selectionQuery"/> if none is available please use the
        /// provided constructor which offers a collection of strings.
        /// </summary>
        /// <param name="context">The context of this instance.</param>
        /// <param name="selectionQuery">The selectionQuery pointing to the cause of this instance.</param>
        /// <param name="pinPosition">The <see cref="Position{T}"/> of this instance.</param>
        public CAC_InvalidColorInPatternBorderColumnMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidColorInPatternBorderColumn, true)
        {
            // A null position adds no pin, leaving only the selection query to point at the border
            // column.
            if (pinPosition is not null)
            {
                // X is widened to uint? to fit the pin tuple, and the control data kind is left
                // null. For example, X 0 and Y 18 become (0, 18, null).
                BackReferencePins.PinPositions.Add(((uint?)pinPosition.Value.X, pinPosition.Value.Y, default(ControlDataKind?)));
            }

            // All three constructors set this German developer text, so edit it in every one.
            DevelopmentMessage = "Unzulässige Farbe in Gestrickrandspalte.";
            // A weak reference means this message does not keep the context alive. Readers must
            // cope with a collected target.
            Context = new WeakReference<object>(context);
            // The single query is added as passed, with no null or empty check here.
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CAC_InvalidColorInPatternBorderColumnMessage"/> class.
        /// Specify at least one valid position within the argument <paramref name="pinPosition"/> or one valid
        /// selectionQuery within the argument <paramref name="selectionQueryList"/> mandatory. In cases in which
        /// only the <paramref name="pinPosition"/> is valid please use another constructor.
        /// </summary>
        /// <param name="context">The context of this instance.</param>
        /// <param name="selectionQueryList">A container with strings of selectionQueries pointing to the cause of this instance.</param>
        /// <param name="pinPosition">The <see cref="Position{T}"/> of this instance.</param>
        public CAC_InvalidColorInPatternBorderColumnMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidColorInPatternBorderColumn, true)
        {
            // Because the position is not nullable, exactly one pin is always added.
            BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, default(ControlDataKind?)));

            DevelopmentMessage = "Unzulässige Farbe in Gestrickrandspalte.";
            Context = new WeakReference<object>(context);
            // Queries are appended in the order enumerated. An empty sequence adds none.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CAC_InvalidColorInPatternBorderColumnMessage"/> class.
        /// At least either one ore more valid selectionQueries within the argument <paramref name="selectionQueryList"/>
        /// or one ore more valid positions within the argument <paramref name="pinPositions"/> are mandatory. In cases
        /// in which only the <paramref name="pinPositions"/> are valid please use another constructor.
        /// </summary>
        /// <param name="context">The context of this instance.</param>
        /// <param name="selectionQueryList">A container with strings of selectionQueries pointing to the cause of this instance.</param>
        /// <param name="pinPositions">An optional container with <see cref="Position{T}"/>s of this instance. To release the memory held by this container please provide null.</param>
        public CAC_InvalidColorInPatternBorderColumnMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? PatternColumn, uint RowId, ControlDataKind? ControlDataKind)> pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidColorInPatternBorderColumn, true)
        {
            DevelopmentMessage = "Unzulässige Farbe in Gestrickrandspalte.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Tuples are stored unchanged, so a null pattern column or a set control data kind is
            // kept, unlike in the single-position constructors.
            if (pinPositions is not null)
            {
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
