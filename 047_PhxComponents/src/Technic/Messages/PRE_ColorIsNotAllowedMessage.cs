/*
 * Builds the PRE-kind evidence message that reports a color key which is not allowed. The
 * offending key is kept twice: as a string parameter added through AddParameter, and as the
 * ColorKey property. Each of the three constructors does the same parameter and property step
 * first, then sets the development text, wraps the context and fills the pin and selection-query
 * back-reference lists. The overloads differ only in how queries and pins are supplied.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_ColorIsNotAllowedMessage : Phx.Components.Infrastructure.EvidenceMessage
    {
        /// <summary>
        /// For example, ColorKey 7 is stored as the parameter "7" to fill the {0} slot of the
        /// development text, and as the number 7.
        /// </summary>
        public PRE_ColorIsNotAllowedMessage(ushort ColorKey, object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_ColorIsNotAllowed, true)
        {
            // The constructor parameter shares the property's name, so nameof yields "ColorKey",
            // and this. is needed on the next line to reach the property rather than the
            // parameter.
            AddParameter(nameof(ColorKey), ColorKey.ToString());
            this.ColorKey = ColorKey;
            if (pinPosition.HasValue)
            {
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            this.DevelopmentMessage = "ColorId {0} not allowed";
            Context = new(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public PRE_ColorIsNotAllowedMessage(ushort ColorKey, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_ColorIsNotAllowed, true)
        {
            AddParameter(nameof(ColorKey), ColorKey.ToString());
            this.ColorKey = ColorKey;
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "ColorId {0} not allowed";
            Context = new(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Pins come as tuples whose nullable X and kind are kept as given.
        /// </summary>
        public PRE_ColorIsNotAllowedMessage(ushort ColorKey, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_ColorIsNotAllowed, true)
        {
            AddParameter(nameof(ColorKey), ColorKey.ToString());
            this.ColorKey = ColorKey;
            this.DevelopmentMessage = "ColorId {0} not allowed";
            Context = new(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            if (pinPositions is not null)
            {
                pinPositions.ForEach(this.BackReferencePins.PinPositions.Add);
            }
            else
            {
                // With no pin sequence, the pin list is cleared and stays empty.
                this.BackReferencePins.PinPositions.Clear();
            }
        }


        /// <summary>
        /// The private setter means the key is fixed once the constructor has run.
        /// </summary>
        public ushort ColorKey { get; private set; }

    }
}
